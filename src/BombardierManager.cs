/*
 * Runs one balloon that shoots pooled arrows at the in-range enemy with the least totalDist and
 * drops bombs when more than one enemy is in bomb range. Init copies stats from the main
 * building's balloonStatistics, and the getters scale them by the owner tower's modifiers.
 * FixedUpdate drives FrameLoop, which dispatches on balloonState: attack in 0, attack while moving
 * in 1 and 9, refill and repair in 3, wander in 6. With no bombs left it flies to spawnPosition,
 * lands, refills, repairs, takes off and returns to lastPosition; losing its tower sends it
 * wandering until it leaves the map.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class BombardierManager : MonoBehaviour
{
	/// <summary>
	/// Needs a non-null tower, because SetAreaOfEffect dereferences ownerTower, which is why
	/// ownerTower is assigned first. Health starts equal to maxHealth and the bomb count starts
	/// full. spawnPosition records where the balloon lands when it later returns to refill. Inflate
	/// puts the balloon in state 8, so it only starts attacking once InflationCompleted moves it to
	/// state 0.
	/// </summary>
	public void Init(TowerManager tower)
	{
		ownerTower = tower;
		this.bombingRange = MainBuildingManager._mbm.balloonStatistics.bombingRange;
		this.bombingDamage = MainBuildingManager._mbm.balloonStatistics.bombingDamage;
		this.bombPenetration = MainBuildingManager._mbm.balloonStatistics.bombPenetration;
		this.shootingRange = MainBuildingManager._mbm.balloonStatistics.shootingRange;
		this.arrowDamage = MainBuildingManager._mbm.balloonStatistics.arrowDamage;
		this.arrowPenetration = MainBuildingManager._mbm.balloonStatistics.arrowPenetration;
		this.balloonArmor = MainBuildingManager._mbm.balloonStatistics.armor;
		this.balloonHealth = (this.maxHealth = MainBuildingManager._mbm.balloonStatistics.health);
		this.balloonFireResistance = MainBuildingManager._mbm.balloonStatistics.fireResistance;
		this.speed = MainBuildingManager._mbm.balloonStatistics.speed;
		this.maxBombs = MainBuildingManager._mbm.balloonStatistics.availableBombs;
		this.arrowsFireRate = MainBuildingManager._mbm.balloonStatistics.arrowFireRate;
		this.bombingFireRate = MainBuildingManager._mbm.balloonStatistics.bombingFireRate;
		this.remainingBombs = this.maxBombs;
		this.spawnPosition = this.balloonTransform.position;
		this.SetAreaOfEffect();
		this.Inflate();
		this.arrowsReloadTimer = this.GetArrowsFireRate();
		// lastPosition stays zero until InitReturnToTower stores the balloon's position, and
		// InitMovingBackToPosition later flies back to it.
		this.lastPosition = Vector3.zero;
		this.ReplenishBombsUI();
		// StartCoroutine runs the body up to its first yield at once, so both pooled arrows exist
		// before Init returns.
		base.StartCoroutine(this.InitProjectilesPool());
		this.FX_Outline.ActiveChange = true;
		this.FX_Outline.enabled = false;
		this.FX_Outline._Alpha = 0f;
		this.balloonHealthBar.Init(-2f);
	}

	/// <summary>
	/// Scales the float base by one plus the tower's damageModifier and rounds it: base 10 with
	/// modifier 0.3 gives 13.
	/// </summary>
	public int GetBombDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt(this.bombingDamage * (1f + this.ownerTower.damageModifier));
		}
		return Mathf.RoundToInt(this.bombingDamage);
	}

	/// <summary>
	/// Adds one unscaled base on top of the scaled damage rather than doubling the scaled value:
	/// base 10 with modifier 0.3 gives 13 + 10 = 23, and with no tower it gives 20.
	/// </summary>
	public int GetDoubleBombDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt(this.bombingDamage * (1f + this.ownerTower.damageModifier) + this.bombingDamage);
		}
		return Mathf.RoundToInt(this.bombingDamage * 2f);
	}

	/// <summary>
	/// With a tower, this subtracts half the base amount from the scaled damage. Example: 10 with a
	/// 0.25 modifier gives 12.5 - 5 = 7.5, rounded to 8. With no tower, it is half of base.
	/// </summary>
	public int GetHalvedBombDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt(this.bombingDamage * (1f + this.ownerTower.damageModifier) - this.bombingDamage / 2f);
		}
		return Mathf.RoundToInt(this.bombingDamage / 2f);
	}

	/// <summary>
	/// The result is rounded to a whole number: shootingRange 2.4 with rangeModifier 0.1 gives
	/// 2.64, which is returned as 3.
	/// </summary>
	public float GetArrowsRange()
	{
		if (this.ownerTower != null)
		{
			return (float)Mathf.RoundToInt(this.shootingRange * (1f + this.ownerTower.rangeModifier));
		}
		return (float)Mathf.RoundToInt(this.shootingRange);
	}

	public int GetArrowDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt((float)this.arrowDamage * (1f + this.ownerTower.damageModifier));
		}
		return Mathf.RoundToInt((float)this.arrowDamage);
	}

	/// <summary>
	/// Follows the same pattern as GetDoubleBombDamage: arrowDamage 8 with modifier 0.5 gives 12 +
	/// 8 = 20.
	/// </summary>
	public int GetDoubledArrowDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt((float)this.arrowDamage * (1f + this.ownerTower.damageModifier) + (float)this.arrowDamage);
		}
		return Mathf.RoundToInt((float)(this.arrowDamage * 2));
	}

	/// <summary>
	/// arrowDamage is an int, so the subtracted half truncates: arrowDamage 7 with modifier 0 gives
	/// 7 - 3 = 4, and with no tower it gives 7 / 2 = 3.
	/// </summary>
	public int GetHalvedArrowDamage()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt((float)this.arrowDamage * (1f + this.ownerTower.damageModifier) - (float)(this.arrowDamage / 2));
		}
		return Mathf.RoundToInt((float)(this.arrowDamage / 2));
	}

	/// <summary>
	/// Returns a reload interval in seconds, so a higher fireRateModifier shortens it: 1.5 with
	/// modifier 0.5 gives 1.0.
	/// </summary>
	public float GetArrowsFireRate()
	{
		if (this.ownerTower != null)
		{
			return this.arrowsFireRate / (1f + this.ownerTower.fireRateModifier);
		}
		return this.arrowsFireRate;
	}

	/// <summary>
	/// Applies the same division as GetArrowsFireRate to the bomb interval that BombsReloadTimer
	/// counts down.
	/// </summary>
	public float GetBombsFireRate()
	{
		if (this.ownerTower != null)
		{
			return this.bombingFireRate / (1f + this.ownerTower.fireRateModifier);
		}
		return this.bombingFireRate;
	}

	/// <summary>
	/// TakeDamage subtracts this value, and GetFireResistance's, from incoming damage.
	/// </summary>
	public int GetArmor()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt((float)this.balloonArmor * (1f + this.ownerTower.armorModifier));
		}
		return Mathf.RoundToInt((float)this.balloonArmor);
	}

	public int GetFireResistance()
	{
		if (this.ownerTower != null)
		{
			return Mathf.RoundToInt((float)this.balloonFireResistance * (1f + this.ownerTower.fireResistanceModifier));
		}
		return Mathf.RoundToInt((float)this.balloonFireResistance);
	}

	/// <summary>
	/// Changes only the z of the holder's local position; SpritePosition supplies the value.
	/// </summary>
	public void BalloonHolderDepthBuffer(float z)
	{
		this.ballonHolder.localPosition = new Vector3(this.ballonHolder.localPosition.x, this.ballonHolder.localPosition.y, z);
	}

	/// <summary>
	/// The sprite circles are scaled by the tower's baseRangeAreaSpriteRadius times the range. The
	/// trigger boxes use the map's rangeReference x and z times the range, with a fixed height of
	/// 40. Arrow range includes the tower's rangeModifier, while bombingRange is used unmodified.
	/// Both previews are tinted and then hidden.
	/// </summary>
	public void SetAreaOfEffect()
	{
		float x = MapManager.mm.rangeReference.x;
		float z = MapManager.mm.rangeReference.z;
		this.arrowsAreaOfEffectPreview.localScale = new Vector3(this.ownerTower.baseRangeAreaSpriteRadius * this.GetArrowsRange(), this.ownerTower.baseRangeAreaSpriteRadius * this.GetArrowsRange(), 1f);
		this.arrowsAreaOfEffectSprite.localScale = new Vector3(this.ownerTower.baseRangeAreaSpriteRadius * this.GetArrowsRange(), this.ownerTower.baseRangeAreaSpriteRadius * this.GetArrowsRange(), 1f);
		this.arrowsAreaOfEffectCollider.localScale = new Vector3(x * this.GetArrowsRange(), 40f, z * this.GetArrowsRange());
		this.bombsAreaOfEffectPreview.localScale = new Vector3(this.ownerTower.baseRangeAreaSpriteRadius * this.bombingRange, this.ownerTower.baseRangeAreaSpriteRadius * this.bombingRange, 1f);
		this.bombsAreaOfEffectSprite.localScale = new Vector3(this.ownerTower.baseRangeAreaSpriteRadius * this.bombingRange, this.ownerTower.baseRangeAreaSpriteRadius * this.bombingRange, 1f);
		this.bombsAreaOfEffectCollider.localScale = new Vector3(x * this.bombingRange, 40f, z * this.bombingRange);
		this.arrowsAreaOfEffectPreview.GetComponent<SpriteRenderer>().color = new Color(0.4117647f, 0.8f, 0f, 0.7f);
		this.arrowsAreaOfEffectPreview.gameObject.SetActive(false);
		this.bombsAreaOfEffectPreview.GetComponent<SpriteRenderer>().color = new Color(0.4117647f, 0.8f, 0f, 0.7f);
		this.bombsAreaOfEffectPreview.gameObject.SetActive(false);
	}

	/// <summary>
	/// Toggles both attack trigger areas, the body collider and both attack flags together;
	/// DeactivateBalloon does the exact reverse.
	/// </summary>
	public void ActivateBalloon()
	{
		this.bombsAreaOfEffectCollider.gameObject.SetActive(true);
		this.arrowsAreaOfEffectCollider.gameObject.SetActive(true);
		this.balloonCollider.gameObject.SetActive(true);
		this.canShootArrows = true;
		this.canDropBombs = true;
	}

	public void DeactivateBalloon()
	{
		this.bombsAreaOfEffectCollider.gameObject.SetActive(false);
		this.arrowsAreaOfEffectCollider.gameObject.SetActive(false);
		this.balloonCollider.gameObject.SetActive(false);
		this.canShootArrows = false;
		this.canDropBombs = false;
	}

	/// <summary>
	/// Shows the first remainingBombs of ten icon slots and hides the rest, so availableBombsUI
	/// needs at least ten entries. With 3 bombs, slots 0 to 2 show.
	/// </summary>
	public void ReplenishBombsUI()
	{
		for (int i = 0; i < 10; i++)
		{
			if (i < this.remainingBombs)
			{
				this.availableBombsUI[i].gameObject.SetActive(true);
			}
			else
			{
				this.availableBombsUI[i].gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Depth follows the grid row. In states 7 and 8 it uses the tower's row with an offset of -11;
	/// otherwise it uses the holder's own row with -104. For row 5 that gives -21 and -114.
	/// </summary>
	public void SpritePosition()
	{
		if (this.balloonState == 7 || this.balloonState == 8)
		{
			this.BalloonHolderDepthBuffer((float)(-(float)GridManager.gm.GetCellByY(this.ownerTower.towerPosition.y)) * 2f - 11f);
			return;
		}
		this.BalloonHolderDepthBuffer((float)(-(float)GridManager.gm.GetCellByY(this.ballonHolder.position.y)) * 2f - 104f);
	}

	/// <summary>
	/// Runs each fixed step while landed and adds one bomb per refillTimePerBomb seconds. The icon
	/// is shown before the count is incremented, so its index is the slot of the new bomb.
	/// Refilling from 0 of 4 bombs takes about 4 seconds. refilling clears only on the step after
	/// the count is full.
	/// </summary>
	public void RefillBombs()
	{
		if (this.refilling)
		{
			if (this.remainingBombs < this.maxBombs)
			{
				this.refillTimer -= Time.fixedDeltaTime;
				if (this.refillTimer <= 0f)
				{
					this.availableBombsUI[this.remainingBombs].gameObject.SetActive(true);
					this.remainingBombs++;
					this.refillTimer = this.refillTimePerBomb;
					return;
				}
			}
			else
			{
				this.refilling = false;
			}
		}
	}

	/// <summary>
	/// Restores 5 health per second, clamped to maxHealth: from 83 of 100 it goes 88, 93, 98, 100.
	/// As in RefillBombs, repairing clears on the step after health is full.
	/// </summary>
	public void RepairBalloon()
	{
		if (this.repairing)
		{
			if (this.balloonHealth < this.maxHealth)
			{
				this.repairTimer -= Time.fixedDeltaTime;
				if (this.repairTimer <= 0f)
				{
					this.balloonHealth = Mathf.Clamp(this.balloonHealth + 5, 0, this.maxHealth);
					this.balloonHealthBar.UpdateBar((float)this.balloonHealth / (float)this.maxHealth);
					this.repairTimer = 1f;
					return;
				}
			}
			else
			{
				this.repairing = false;
			}
		}
	}

	/// <summary>
	/// Takes off again only once both the refill and the repair have finished.
	/// </summary>
	public void HangarCheck()
	{
		if (!this.repairing && !this.refilling)
		{
			this.InitReturnToPosition();
		}
	}

	/// <summary>
	/// Chooses the outcome by state. In 0, 1 and 9 the balloon gets lost and wanders. States 3 and
	/// 7 go to CrashCompleted. In state 8 it only sets isRogueMode, and TakeOffFinished then calls
	/// GetLost.
	/// </summary>
	public void TowerDestroyed()
	{
		this.DeselectBombardier();
		switch (this.balloonState)
		{
		case 0:
		case 1:
		case 9:
			this.GetLost();
			return;
		case 3:
		case 7:
			this.CrashCompleted();
			return;
		case 8:
			this.isRogueMode = true;
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Moves at speed * 20 units per second, toward spawnPosition when returning and toward
	/// targetPosition otherwise. Arriving within 0.5 units either lands the balloon (state 7, with
	/// attacks off) or sets state 0 so it attacks in place. It does nothing once ownerTower is
	/// null.
	/// </summary>
	public void MoveToPosition(bool backToTower)
	{
		if (this.ownerTower != null)
		{
			if (backToTower)
			{
				if (this.PositionReached(backToTower))
				{
					this.balloonState = 7;
					backToTower = false;
					this.DeactivateBalloon();
					this.LandOnTower();
					return;
				}
				this.balloonTransform.position = Vector3.MoveTowards(this.balloonTransform.position, this.spawnPosition, Time.fixedDeltaTime * this.speed * 20f);
				return;
			}
			else
			{
				if (this.PositionReached(backToTower))
				{
					this.balloonState = 0;
					return;
				}
				this.balloonTransform.position = Vector3.MoveTowards(this.balloonTransform.position, this.targetPosition, Time.fixedDeltaTime * this.speed * 20f);
			}
		}
	}

	public bool PositionReached(bool movingBack)
	{
		if (movingBack)
		{
			if (Vector3.Distance(this.balloonTransform.position, this.spawnPosition) <= 0.5f)
			{
				return true;
			}
		}
		else if (Vector3.Distance(this.balloonTransform.position, this.targetPosition) <= 0.5f)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Plays the first launch: the sound, the takeoff and inflate animations, then state 8.
	/// FrameLoop does nothing in state 8 until InflationCompleted sets state 0. The tower UI
	/// refreshes only while the tower is selected.
	/// </summary>
	public void Inflate()
	{
		AudioController.Play("BalloonStart", this.balloonTransform, null);
		this.mainAnimator.SetTrigger("takeOff");
		this.spriteAnimator.SetTrigger("inflate");
		this.shadowAnimator.SetTrigger("inflate");
		this.balloonState = 8;
		if (this.ownerTower != null && this.ownerTower.towerSelected)
		{
			GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
		}
	}

	/// <summary>
	/// Relaunches after a landing; it works like Inflate but uses the simple takeoff triggers and
	/// plays no sound, and TakeOffFinished ends it.
	/// </summary>
	public void TakeOff()
	{
		this.mainAnimator.SetTrigger("takeOffSimple");
		this.spriteAnimator.SetTrigger("simpleTakeOff");
		this.balloonState = 8;
		if (this.ownerTower != null && this.ownerTower.towerSelected)
		{
			GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
		}
	}

	/// <summary>
	/// Ends a relaunch by re-enabling selection, the body collider and both attacks; ownerTower
	/// must be non-null here. An inactive tower goes to TowerDestroyed, which in state 8 sets
	/// isRogueMode. Without rogue mode the balloon flies back to lastPosition; with it, the balloon
	/// gets lost instead.
	/// </summary>
	public void TakeOffFinished()
	{
		this.balloonHealthBar.gameObject.SetActive(true);
		this.selectionCollider.enabled = true;
		this.balloonCollider.gameObject.SetActive(true);
		this.canShootArrows = true;
		this.canDropBombs = true;
		if (this.ownerTower.towerState == TowerStates.TOWERSTATE_INACTIVE)
		{
			this.TowerDestroyed();
		}
		if (!this.isRogueMode)
		{
			this.ActivateBalloon();
			this.InitMovingBackToPosition();
			return;
		}
		this.GetLost();
	}

	/// <summary>
	/// Ends the first launch by enabling the balloon, setting state 0 and fixing its depth. If the
	/// tower is gone or inactive, TowerDestroyed in state 0 sends the balloon off to wander.
	/// </summary>
	public void InflationCompleted()
	{
		this.balloonHealthBar.gameObject.SetActive(true);
		this.selectionCollider.enabled = true;
		this.balloonCollider.gameObject.SetActive(true);
		this.ActivateBalloon();
		this.balloonState = 0;
		this.SpritePosition();
		if (this.ownerTower != null)
		{
			if (this.ownerTower.towerState == TowerStates.TOWERSTATE_INACTIVE)
			{
				this.TowerDestroyed();
				return;
			}
			if (this.ownerTower.towerSelected)
			{
				GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
				return;
			}
		}
		else
		{
			this.TowerDestroyed();
		}
	}

	/// <summary>
	/// Spawns a bomb at the holder, offset 100 units toward lower z, and explodes it on the spot.
	/// The tower then starts a replacement balloon, and this object is destroyed.
	/// </summary>
	public void CrashAndDestroy()
	{
		GameObject bomb = UnityEngine.Object.Instantiate<GameObject>(this.bombPrefab_01, this.ballonHolder.position - new Vector3(0f, 0f, 100f), Quaternion.identity);
		bomb.GetComponent<BombardierBomb>().InstantExplosion(this, this.ballonHolder.position);
		bomb.GetComponent<BombardierBomb>().Explode();
		if (this.ownerTower != null)
		{
			this.ownerTower.StartRespawnBalloon();
			if (this.ownerTower.towerSelected)
			{
				GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
			}
		}
		UnityEngine.Object.Destroy(base.gameObject);
	}

	public void CrashCompleted()
	{
	}

	/// <summary>
	/// Detaches from the tower by clearing its bombardierManager, so the tower can respawn a
	/// balloon unless it is inactive. The wander heading starts at a random whole angle from 0 to
	/// 359 degrees, rotating the +x axis about z.
	/// </summary>
	public void GetLost()
	{
		this.balloonState = 6;
		this.selectionCollider.enabled = false;
		if (this.ownerTower != null)
		{
			this.ownerTower.bombardierManager = null;
			if (this.ownerTower.towerState != TowerStates.TOWERSTATE_INACTIVE)
			{
				this.ownerTower.StartRespawnBalloon();
			}
			if (this.ownerTower.towerSelected)
			{
				GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
			}
		}
		this.currentWanderingAngle = UnityEngine.Random.Range(0, 360);
		this.wanderingDirection = Quaternion.AngleAxis((float)this.currentWanderingAngle, new Vector3(0f, 0f, 1f)) * new Vector3(1f, 0f, 0f);
	}

	/// <summary>
	/// The balloon is destroyed once it is outside x -780 to 780 or y -630 to 360. Every 5 seconds
	/// the heading turns by a random -25 to 25 degrees, because the int Range excludes 26. The
	/// balloon does not move on the step when it turns.
	/// </summary>
	public void Wandering()
	{
		if (base.transform.position.x > 780f || base.transform.position.x < -780f || base.transform.position.y > 360f || base.transform.position.y < -630f)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		this.wanderingTimer -= Time.fixedDeltaTime;
		if (this.wanderingTimer <= 0f)
		{
			int angle = UnityEngine.Random.Range(-25, 26);
			this.wanderingDirection = Quaternion.AngleAxis((float)angle, new Vector3(0f, 0f, 1f)) * this.wanderingDirection;
			this.wanderingTimer = 5f;
			return;
		}
		base.transform.position += this.wanderingDirection * Time.fixedDeltaTime * this.speed * 20f;
	}

	/// <summary>
	/// Saves the current spot so the balloon can come back after refilling. State 9 keeps arrows
	/// firing while the balloon flies home with bombs off.
	/// </summary>
	public void InitReturnToTower()
	{
		this.lastPosition = this.balloonTransform.position;
		this.balloonState = 9;
		this.canDropBombs = false;
		this.backToTower = true;
	}

	/// <summary>
	/// Starts the landing animations and state 7; LandingCompleted later sets state 3 to refill and
	/// repair. manuallySentToRefill is cleared through the tower's bombardierManager reference,
	/// which must be non-null.
	/// </summary>
	public void LandOnTower()
	{
		this.mainAnimator.SetTrigger("landToTower");
		this.spriteAnimator.SetTrigger("land");
		this.shadowAnimator.SetTrigger("land");
		this.selectionCollider.enabled = false;
		this.balloonState = 7;
		if (this.ownerTower != null)
		{
			this.ownerTower.bombardierManager.manuallySentToRefill = false;
			if (this.ownerTower.towerSelected)
			{
				GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
			}
		}
	}

	/// <summary>
	/// HangarCheck calls this; it clears the return flag and relaunches the balloon through
	/// TakeOff.
	/// </summary>
	public void InitReturnToPosition()
	{
		this.backToTower = false;
		this.balloonState = 8;
		this.TakeOff();
		if (this.ownerTower != null && this.ownerTower.towerSelected)
		{
			GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
		}
	}

	/// <summary>
	/// Targets the position saved by InitReturnToTower; state 1 then moves the balloon there and
	/// attacks on the way.
	/// </summary>
	public void InitMovingBackToPosition()
	{
		this.backToTower = false;
		this.targetPosition = this.lastPosition;
		this.balloonState = 1;
		if (this.ownerTower != null && this.ownerTower.towerSelected)
		{
			GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
		}
	}

	/// <summary>
	/// State 1 moves the balloon to position while it attacks, and MoveToPosition switches to state
	/// 0 on arrival.
	/// </summary>
	public void InitMovingToPosition(Vector3 position)
	{
		this.targetPosition = position;
		this.balloonState = 1;
		if (this.ownerTower != null && this.ownerTower.towerSelected)
		{
			GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
		}
	}

	/// <summary>
	/// Enters state 3, so FrameLoop runs refill and repair each step until HangarCheck relaunches
	/// the balloon.
	/// </summary>
	public void LandingCompleted()
	{
		this.balloonState = 3;
		this.refilling = true;
		this.repairing = true;
	}

	/// <summary>
	/// Nudges the balloon 0.5 units: 0 is +x, 2 is +y, 4 is -x and 6 is -y. Any other value only
	/// refreshes the depth.
	/// </summary>
	public void Move(int dir)
	{
		switch (dir)
		{
		case 0:
			this.balloonTransform.transform.position += new Vector3(0.5f, 0f, 0f);
			break;
		case 2:
			this.balloonTransform.transform.position += new Vector3(0f, 0.5f, 0f);
			break;
		case 4:
			this.balloonTransform.transform.position += new Vector3(-0.5f, 0f, 0f);
			break;
		case 6:
			this.balloonTransform.transform.position += new Vector3(0f, -0.5f, 0f);
			break;
		}
		this.SpritePosition();
	}

	/// <summary>
	/// Skips the shot if ShootFromPool returns null, which happens once both pooled arrows are in
	/// flight. Penetration uses ownerTower without a null check.
	/// </summary>
	public void Shoot(EnemyUnit target)
	{
		AudioController.Play("BowShot", this.balloonTransform, null);
		Vector3 position = new Vector3(this.balloonTransform.position.x - 35f, this.balloonTransform.position.y + 26f, this.balloonTransform.position.z);
		Vector3 direction = position - target.targetItem.position;
		Arrow arrow = this.ShootFromPool();
		if (arrow == null)
		{
			return;
		}
		// Arrows launch from 80 units above the balloon.
		arrow.DynamicShootingPosition(new Vector3(this.balloonTransform.position.x, this.balloonTransform.position.y + 80f, this.balloonTransform.position.z));
		int damage = 0;
		// The tower's MoralDoubleDamage picks halved (-1), normal (0) or doubled (1) damage; any
		// other value leaves damage at 0.
		if (this.ownerTower != null)
		{
			switch (this.ownerTower.MoralDoubleDamage())
			{
			case -1:
				damage = this.GetHalvedArrowDamage();
				break;
			case 0:
				damage = this.GetArrowDamage();
				break;
			case 1:
				damage = this.GetDoubledArrowDamage();
				break;
			}
		}
		else
		{
			damage = this.GetArrowDamage();
		}
		// A target that this hit will kill is removed from both lists at once, so later shots and
		// bombs skip it before it dies.
		if (!target.isDead)
		{
			arrow.ShootArrow(target, damage, (int)((float)this.arrowPenetration * (1f + this.ownerTower.penetrationModifier)));
			if (target.HitWouldKill(damage, 0, (int)((float)this.arrowPenetration * (1f + this.ownerTower.penetrationModifier))))
			{
				this.RemoveTargetFromArrows(target);
				this.RemoveTargetFromBombs(target);
			}
		}
	}

	/// <summary>
	/// Each drop picks one of two bomb prefabs with even odds and aims at bombTarget's world
	/// position. The icon at the new count is hidden, so going from 3 bombs to 2 hides slot 2.
	/// Dropping the last bomb starts the return to refill through CheckIfRefillNeeded.
	/// </summary>
	public void DropBomb(Vector3 target)
	{
		if (this.remainingBombs > 0)
		{
			GameObject bomb = null;
			if (UnityEngine.Random.Range(0, 2) == 0)
			{
				bomb = UnityEngine.Object.Instantiate<GameObject>(this.bombPrefab_01, this.balloonTransform.position, Quaternion.identity);
			}
			else
			{
				bomb = UnityEngine.Object.Instantiate<GameObject>(this.bombPrefab_02, this.balloonTransform.position, Quaternion.identity);
			}
			bomb.GetComponent<BombardierBomb>().Init(this);
			bomb.GetComponent<BombardierBomb>().DropBomb(this.bombTarget.TransformPoint(Vector3.zero));
			AudioController.Play("BalloonShot", this.balloonTransform.position, null);
			this.remainingBombs--;
			this.availableBombsUI[this.remainingBombs].gameObject.SetActive(false);
			this.CheckIfRefillNeeded();
		}
	}

	/// <summary>
	/// Type 0 damage is reduced by armor and type 1 by fire resistance, each floored at 0; any
	/// other type does nothing. For example, 20 damage against armor 8 removes 12 health. At 0
	/// health or below the balloon crashes and is destroyed.
	/// </summary>
	public void TakeDamage(int damage, int damageType)
	{
		int finalDamage = 0;
		if (damageType != 0)
		{
			if (damageType == 1)
			{
				finalDamage = Mathf.Clamp(damage - this.GetFireResistance(), 0, int.MaxValue);
			}
		}
		else
		{
			finalDamage = Mathf.Clamp(damage - this.GetArmor(), 0, int.MaxValue);
		}
		if (finalDamage > 0)
		{
			this.balloonHealth -= finalDamage;
			this.balloonHealthBar.UpdateBar((float)this.balloonHealth / (float)this.maxHealth);
			if (this.balloonTransform != null)
			{
				AudioController.Play("HitShield", this.balloonTransform, null);
			}
			if (this.balloonHealth <= 0)
			{
				this.CrashAndDestroy();
			}
		}
	}

	/// <summary>
	/// Each target list holds a target at most once, and the Remove methods also trim capacity.
	/// </summary>
	public void AddTargetToArrows(EnemyUnit target)
	{
		if (!this.targetsInArrowRange.Contains(target))
		{
			this.targetsInArrowRange.Add(target);
		}
	}

	public void RemoveTargetFromArrows(EnemyUnit target)
	{
		if (this.targetsInArrowRange.Contains(target))
		{
			this.targetsInArrowRange.Remove(target);
			this.targetsInArrowRange.TrimExcess();
		}
	}

	public void AddTargetToBombs(EnemyUnit target)
	{
		if (!this.targetsInBombRange.Contains(target))
		{
			this.targetsInBombRange.Add(target);
		}
	}

	public void RemoveTargetFromBombs(EnemyUnit target)
	{
		if (this.targetsInBombRange.Contains(target))
		{
			this.targetsInBombRange.Remove(target);
			this.targetsInBombRange.TrimExcess();
		}
	}

	/// <summary>
	/// Counts down only while reloading. When the timer expires the interval is read again, so a
	/// changed fireRateModifier applies from the next cycle.
	/// </summary>
	public void ArrowReloadTimer()
	{
		if (this.arrowReloading)
		{
			this.arrowsReloadTimer -= Time.fixedDeltaTime;
			if (this.arrowsReloadTimer <= 0f)
			{
				this.arrowsReloadTimer = this.GetArrowsFireRate();
				this.arrowReloading = false;
			}
		}
	}

	/// <summary>
	/// Pauses while no bombs remain, so the countdown resumes after a refill.
	/// </summary>
	public void BombsReloadTimer()
	{
		if (this.bombReloading && this.remainingBombs > 0)
		{
			this.bombReloadTimer -= Time.fixedDeltaTime;
			if (this.bombReloadTimer <= 0f)
			{
				this.bombReloadTimer = this.GetBombsFireRate();
				this.bombReloading = false;
			}
		}
	}

	/// <summary>
	/// Picks the target with the smallest totalDist, scanning backward so null entries can be
	/// removed in place. A removal at i shifts every later index down by one, so a best index above
	/// i is decremented: with the best at 4 and a null at 2, it becomes 3. Returns null when no
	/// live targets remain.
	/// </summary>
	private EnemyUnit PickFirstInPaths()
	{
		float minDist = 100000f;
		int modIndex = 0;
		for (int i = this.targetsInArrowRange.Count - 1; i >= 0; i--)
		{
			if (this.targetsInArrowRange[i] != null)
			{
				float dist = this.targetsInArrowRange[i].totalDist;
				if (dist < minDist)
				{
					minDist = dist;
					modIndex = i;
				}
			}
			else
			{
				Debug.Log("Not found, removed");
				this.targetsInArrowRange.RemoveAt(i);
				this.targetsInArrowRange.TrimExcess();
				if (modIndex > i)
				{
					modIndex--;
				}
			}
		}
		if (this.targetsInArrowRange.Count > 0)
		{
			return this.targetsInArrowRange[modIndex];
		}
		return null;
	}

	/// <summary>
	/// A lost balloon (state 6), or one with no tower, never returns to refill.
	/// </summary>
	public void CheckIfRefillNeeded()
	{
		if (this.remainingBombs <= 0 && this.balloonState != 6 && this.ownerTower != null)
		{
			this.InitReturnToTower();
			if (this.ownerTower.towerSelected)
			{
				GUIManager.GUIMain.towerUI.BalloonTowerUpdates();
			}
		}
	}

	/// <summary>
	/// Creates two inactive arrows, which caps arrows in flight at two.
	/// </summary>
	public IEnumerator InitProjectilesPool()
	{
		this.pooledArrows = new List<Arrow>();
		for (int i = 0; i < 2; i++)
		{
			GameObject obj = UnityEngine.Object.Instantiate<GameObject>(this.arrowPrefab);
			obj.SetActive(false);
			this.pooledArrows.Add(obj.GetComponent<Arrow>());
			this.pooledArrows[i].InitArrow(this.ownerTower);
		}
		yield return null;
		yield break;
	}

	/// <summary>
	/// Each arrow is destroyed after a 2-second delay.
	/// </summary>
	public void DestroyProjectilesPools()
	{
		if (this.pooledArrows.Count > 0)
		{
			foreach (Arrow arrow in this.pooledArrows)
			{
				UnityEngine.Object.Destroy(arrow.gameObject, 2f);
			}
			this.pooledArrows.Clear();
		}
	}

	/// <summary>
	/// An arrow counts as free while it is inactive.
	/// </summary>
	public Arrow ShootFromPool()
	{
		foreach (Arrow arrow in this.pooledArrows)
		{
			if (!arrow.gameObject.activeInHierarchy)
			{
				return arrow;
			}
		}
		return null;
	}

	/// <summary>
	/// Needs a non-null ownerTower, unlike DeselectBombardier, which checks it.
	/// </summary>
	public void SelectBombardier()
	{
		this.isSelected = true;
		this.ShowAreasOfEffect();
		MainBuildingManager._mbm.balloonMarker.ActivateMarker(this);
		MapManager.mm.hasBalloonSelected = true;
		this.ownerTower.ShowArea();
	}

	public void DeselectBombardier()
	{
		this.isSelected = false;
		this.DeHighlight();
		this.HideAreasOfEffect();
		MainBuildingManager._mbm.balloonMarker.DeactivateMarker();
		MapManager.mm.hasBalloonSelected = false;
		if (this.ownerTower != null)
		{
			this.ownerTower.HideArea();
		}
	}

	public void Highlight()
	{
		this.FX_Outline.enabled = true;
		this.FX_Outline._OutLineSpread = 0.0005f;
		this.FX_Outline._Alpha = 1f;
	}

	/// <summary>
	/// true halves the outline alpha; false restores it to full.
	/// </summary>
	public void SetTransparency(bool val)
	{
		if (val)
		{
			this.FX_Outline._Alpha = 0.5f;
			return;
		}
		this.FX_Outline._Alpha = 1f;
	}

	public void DeHighlight()
	{
		this.FX_Outline.enabled = false;
		this.FX_Outline._Alpha = 0f;
	}

	public void ShowAreasOfEffect()
	{
		this.arrowsAreaOfEffectSprite.gameObject.SetActive(true);
		this.bombsAreaOfEffectSprite.gameObject.SetActive(true);
		this.groundMarker.SetActive(true);
	}

	public void HideAreasOfEffect()
	{
		this.arrowsAreaOfEffectSprite.gameObject.SetActive(false);
		this.bombsAreaOfEffectSprite.gameObject.SetActive(false);
		this.groundMarker.SetActive(false);
	}

	/// <summary>
	/// Shows the arrow range as it would be with rangeModifier 0.01 higher, unrounded: radius r,
	/// shootingRange 3 and modifier 0.1 give a scale of 3.33r.
	/// </summary>
	public void PreviewAreaUpdate()
	{
		this.arrowsAreaOfEffectPreview.localScale = new Vector3(this.ownerTower.baseRangeAreaSpriteRadius * this.shootingRange * (1f + this.ownerTower.rangeModifier + 0.01f), this.ownerTower.baseRangeAreaSpriteRadius * this.shootingRange * (1f + this.ownerTower.rangeModifier + 0.01f), 1f);
		this.arrowsAreaOfEffectPreview.gameObject.SetActive(true);
	}

	public void StopPreviewAreaUpdate()
	{
		this.arrowsAreaOfEffectPreview.gameObject.SetActive(false);
	}

	/// <summary>
	/// States 7 and 8 fall to default, so only InflationCompleted, TakeOffFinished and
	/// LandingCompleted move the balloon on from them.
	/// </summary>
	public void FrameLoop()
	{
		switch (this.balloonState)
		{
		case 0:
			this.AttackLoops();
			return;
		case 1:
		case 9:
			this.AttackLoops();
			this.MoveToPosition(this.backToTower);
			this.SpritePosition();
			return;
		case 3:
			this.RefillBombs();
			this.RepairBalloon();
			this.HangarCheck();
			return;
		case 6:
			this.AttackLoops();
			this.Wandering();
			this.SpritePosition();
			return;
		default:
			return;
		}
	}

	/// <summary>
	/// Arrows fire at any single target, but bombs need more than one target in bomb range. Each
	/// shot restarts its reload timer from the current fire rate.
	/// </summary>
	public void AttackLoops()
	{
		this.targetsInArrowRange.TrimExcess();
		this.ArrowReloadTimer();
		if (!this.arrowReloading && this.canShootArrows && this.targetsInArrowRange.Count > 0)
		{
			EnemyUnit enemyUnit = this.PickFirstInPaths();
			if (enemyUnit != null)
			{
				this.Shoot(enemyUnit);
				this.arrowReloading = true;
				this.arrowsReloadTimer = this.GetArrowsFireRate();
			}
		}
		this.BombsReloadTimer();
		if (!this.bombReloading && this.canDropBombs && this.targetsInBombRange.Count > 1)
		{
			this.DropBomb(new Vector3(0f, 0f, 0f));
			this.bombReloading = true;
			this.bombReloadTimer = this.GetBombsFireRate();
		}
	}

	/// <summary>
	/// Nothing advances while the game is paused; every timer here counts down by fixedDeltaTime.
	/// </summary>
	private void FixedUpdate()
	{
		if (!SpeedManager._sm.isPaused)
		{
			this.FrameLoop();
		}
	}

	/// <summary>
	/// Left Shift with A deals 5 type-0 damage, which armor reduces.
	/// </summary>
	private void Update()
	{
		if (UnityEngine.Input.GetKey(KeyCode.LeftShift) && UnityEngine.Input.GetKeyDown(KeyCode.A))
		{
			this.TakeDamage(5, 0);
		}
	}

	public bool isRogueMode;
	public TowerManager ownerTower;
	public Animator mainAnimator;
	public Animator spriteAnimator;
	public Animator shadowAnimator;
	public Animator selectionAnimator;
	public Transform ballonHolder;
	public Transform arrowsAreaOfEffectCollider;
	public Transform arrowsAreaOfEffectSprite;
	public Transform arrowsAreaOfEffectPreview;
	public Transform bombsAreaOfEffectCollider;
	public Transform bombsAreaOfEffectSprite;
	public Transform bombsAreaOfEffectPreview;
	public PolygonCollider2D selectionCollider;
	public BoxCollider balloonCollider;
	public HealthBar balloonHealthBar;
	public GameObject arrowPrefab;
	public GameObject bombPrefab_01;
	public GameObject bombPrefab_02;
	public GameObject bulletInstance;
	public Transform balloonTransform;
	public Transform spriteHolderTransform;
	public Transform spriteTransform;
	public Transform shadowHolderTransform;
	public Transform shadowTransform;
	/// <summary>
	/// Holds one icon per bomb slot, indexed by bomb count.
	/// </summary>
	public List<GameObject> availableBombsUI;
	public Transform bombTarget;
	public GameObject groundMarker;
	public bool canShootArrows;
	public bool canDropBombs;
	public bool backToTower;
	public bool isSelected;
	public int maxHealth;
	public float speed;
	public int maxBombs;
	public float bombingRange;
	public float bombingDamage;
	public int bombPenetration;
	public float bombingFireRate;
	public float shootingRange;
	public int arrowDamage;
	public int arrowPenetration;
	public float arrowsFireRate;
	public int balloonArmor;
	public int balloonHealth;
	public int balloonFireResistance;
	public Vector3 hoveringOnTowerPosition;
	/// <summary>
	/// 0 attacks in place, 1 moves to targetPosition, 3 refills and repairs, 6 is lost, 7 is
	/// landing, 8 is taking off, and 9 is returning to spawnPosition.
	/// </summary>
	public int balloonState;
	public bool refilling;
	public bool repairing;
	public bool manuallySentToRefill;
	public Vector3 spawnPosition;
	public Vector3 targetPosition;
	public Vector3 lastPosition;
	public Vector3 wanderingDirection;
	private int currentWanderingAngle;
	/// <summary>
	/// Filled through AddTargetToArrows; it can hold null entries, which PickFirstInPaths removes.
	/// </summary>
	public List<EnemyUnit> targetsInArrowRange;
	public bool arrowReloading;
	private float arrowsReloadTimer;
	public List<EnemyUnit> targetsInBombRange;
	public bool bombReloading;
	private float bombReloadTimer;
	/// <summary>
	/// Seconds per bomb during a refill.
	/// </summary>
	private float refillTimePerBomb = 1f;
	private float refillTimer = 1f;
	private float repairTimer = 1f;
	public float wanderingTimer = 5f;
	public int remainingBombs;
	private List<Arrow> pooledArrows;
	public _2dxFX_Outline FX_Outline;
}
