/*
 * Drives a flying enemy that bombs targets from the air and, once killed, crashes and explodes.
 * FrameLoop is the per-step entry: it runs the bomb reload countdown, then in states 0 and 1 walks
 * the shared EnemyUnit and checks for targets, while in state 2 it steps the crash. Targets enter
 * and leave through the Add and Remove methods. BombingCheck only starts the attack animation, and
 * DropBomb spawns a bomb from the baseEnemy bullet prefab at the first live target, clearing
 * bombingReady until BombReloadTimer restores it four seconds later. Die switches to state 2,
 * CrashTowards and CrashAndDie fly the wreck and resize sprite and shadow, then Explosion replaces
 * the object with a blast and a corpse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Glider : MonoBehaviour
{
	public Animator shadowAnimator;

	public Animator spriteAnimator;

	public Transform shadowTransform;

	public Transform spriteTransform;

	/// <summary>
	/// Scale that both sprite and shadow converge on during the crash; it is also passed to the
	/// corpse as its size.
	/// </summary>
	public float targetSize = 8f;

	public Vector3 targetVector = new Vector3(8f, 8f, 8f);

	/// <summary>
	/// 0 and 1 both walk and bomb in FrameLoop, and 2 is the crash state set by Die; any other
	/// value leaves FrameLoop running only the reload timer.
	/// </summary>
	public int gliderState;

	/// <summary>
	/// Set once the sprite and shadow scales have both reached targetSize; it stops CrashTowards,
	/// CrashAndDie and the crash step in FrameLoop, so Explosion runs only once.
	/// </summary>
	public bool finishedCrash;

	/// <summary>
	/// Local position the sprite slides to during the crash: x and y are zero and z is the sprite's
	/// own, as set in Die.
	/// </summary>
	public Vector3 targetPositionVector;

	public EnemyUnit baseEnemy;

	public List<SoldierManager> defenderTargets;

	public List<Builder> builderTargets;

	public List<TowerManager> towerTargets;

	public List<ResourceBuildingManager> buildingTargets;

	public List<BombardierManager> balloonTargets;

	/// <summary>
	/// Seconds left before bombing is ready again; it only counts down while bombingReady is false.
	/// </summary>
	public float bombTimer;

	public bool bombingReady;

	/// <summary>
	/// True from PerformAttack until ChangeSpriteDirection sees that a bomb was thrown; while true,
	/// BombingCheck cannot restart the attack animation.
	/// </summary>
	public bool attacking;

	public bool hasThrown;

	/// <summary>
	/// Unit vector from the unit toward its next waypoint, fixed at the moment of death.
	/// </summary>
	private Vector3 crashDirection;

	public bool crashing;

	public bool spriteScaleReached;

	public bool shadowScaleReached;

	public bool zeroReached;

	public GameObject bomb;

	public Sprite deadSprite;

	public float backupSpeed;

	/// <summary>
	/// Resets the bombing and crash-size values and gives every target list except balloonTargets a
	/// fresh empty list, dropping any targets held before.
	/// </summary>
	public void InitGlider()
	{
		this.targetVector = new Vector3(8f, 8f, 8f);
		this.targetSize = 8f;
		this.bombTimer = 4f;
		this.bombingReady = true;
		this.attacking = false;
		this.hasThrown = false;
		this.defenderTargets = new List<SoldierManager>();
		this.builderTargets = new List<Builder>();
		this.towerTargets = new List<TowerManager>();
		this.buildingTargets = new List<ResourceBuildingManager>();
	}

	/// <summary>
	/// Called every fixed step from FrameLoop and counts down by the fixed timestep, e.g. 4 s at
	/// 0.02 s per step takes 200 steps. It then marks bombing ready and rearms the 4 s timer.
	/// </summary>
	public void BombReloadTimer()
	{
		if (!this.bombingReady)
		{
			this.bombTimer -= Time.fixedDeltaTime;
			if (this.bombTimer <= 0f)
			{
				this.bombingReady = true;
				this.bombTimer = 4f;
			}
		}
	}

	/// <summary>
	/// Starts an attack when bombing is ready, no attack is running and the defender, builder,
	/// tower or balloon list holds an entry. Every branch calls the same action.
	/// </summary>
	public void BombingCheck()
	{
		if (this.bombingReady && this.defenderTargets.Count >= 1 && !this.attacking)
		{
			this.PerformAttack();
		}
		else if (this.bombingReady && this.builderTargets.Count >= 1 && !this.attacking)
		{
			this.PerformAttack();
		}
		else if (this.bombingReady && this.towerTargets.Count >= 1 && !this.attacking)
		{
			this.PerformAttack();
		}
		else if (this.bombingReady && this.balloonTargets.Count >= 1 && !this.attacking)
		{
			this.PerformAttack();
		}
	}

	public void AddRangedTarget(SoldierManager target)
	{
		this.defenderTargets.Add(target);
	}

	public void AddTowerTarget(TowerManager target)
	{
		this.towerTargets.Add(target);
	}

	public void AddBalloonTarget(BombardierManager balloon)
	{
		this.balloonTargets.Add(balloon);
	}

	public void RemoveBalloonTarget(BombardierManager balloon)
	{
		this.balloonTargets.Remove(balloon);
	}

	public void AddBuildingTarget(ResourceBuildingManager target)
	{
		this.buildingTargets.Add(target);
	}

	public void AddRangedTarget(Builder target)
	{
		this.builderTargets.Add(target);
	}

	public void RemoveRangedTarget(SoldierManager target)
	{
		this.defenderTargets.Remove(target);
	}

	public void RemoveRangedTarget(Builder target)
	{
		this.builderTargets.Remove(target);
	}

	public void RemoveRangedTarget(TowerManager target)
	{
		this.towerTargets.Remove(target);
	}

	public void RemoveRangedTarget(ResourceBuildingManager target)
	{
		this.buildingTargets.Remove(target);
	}

	/// <summary>
	/// Fires the attack trigger and flag on both animators so the sprite and shadow stay in step;
	/// the bomb itself is spawned by DropBomb, not here.
	/// </summary>
	public void PerformAttack()
	{
		this.attacking = true;
		this.spriteAnimator.SetTrigger("attack");
		this.shadowAnimator.SetTrigger("attack");
		this.spriteAnimator.SetBool("isAttacking", true);
		this.shadowAnimator.SetBool("isAttacking", true);
	}

	/// <summary>
	/// Aims at index 0 of the first non-empty list, in the order defenders, builders, towers,
	/// balloons, which is the same order BombingCheck uses. A live first target gets one bomb and
	/// clears bombingReady. A dead or inactive first target (a tower in the inactive state, or a
	/// balloon in state 6) is removed instead and no bomb is thrown on this call, so the next
	/// target is only reached on a later call.
	/// </summary>
	public void DropBomb()
	{
		if (this.defenderTargets.Count <= 0)
		{
			if (this.builderTargets.Count <= 0)
			{
				if (this.towerTargets.Count <= 0)
				{
					if (this.balloonTargets.Count > 0)
					{
						if (this.balloonTargets[0] != null)
						{
							if (this.balloonTargets[0].balloonState != 6)
							{
								this.bombingReady = false;
								this.hasThrown = true;
								GameObject thrownBomb = UnityEngine.Object.Instantiate<GameObject>(this.baseEnemy.bullet, this.spriteTransform.position, Quaternion.identity);
								// The balloon aim point takes x from the holder and y from the
								// balloon sprite, with z flattened to 0.
								Vector3 targetPosition = new Vector3(this.balloonTargets[0].ballonHolder.position.x, this.balloonTargets[0].spriteTransform.position.y, 0f);
								thrownBomb.GetComponent<UnitBomb>().InitBalloonTarget(this.baseEnemy, this.balloonTargets[0], targetPosition, this.baseEnemy.unitDamage, this.baseEnemy.unitDamageType, this.baseEnemy.unitDirection);
							}
							else
							{
								this.balloonTargets.RemoveAt(0);
								this.balloonTargets.TrimExcess();
							}
						}
					}
				}
				else if (this.towerTargets[0] != null)
				{
					if (this.towerTargets[0].towerState != TowerStates.TOWERSTATE_INACTIVE)
					{
						this.bombingReady = false;
						this.hasThrown = true;
						UnityEngine.Object.Instantiate<GameObject>(this.baseEnemy.bullet, this.spriteTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this.baseEnemy, this.towerTargets[0].towerTransform.position, this.baseEnemy.unitDamage, this.baseEnemy.unitDamageType, this.baseEnemy.unitDirection, false, false);
					}
					else
					{
						this.towerTargets.RemoveAt(0);
						this.towerTargets.TrimExcess();
					}
				}
			}
			else if (this.builderTargets[0] != null)
			{
				if (!this.builderTargets[0].isDead)
				{
					this.bombingReady = false;
					this.hasThrown = true;
					UnityEngine.Object.Instantiate<GameObject>(this.baseEnemy.bullet, this.spriteTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this.baseEnemy, this.builderTargets[0].gameObject.transform.position, this.baseEnemy.unitDamage, this.baseEnemy.unitDamageType, this.baseEnemy.unitDirection, false, false);
				}
				else
				{
					this.builderTargets.RemoveAt(0);
					this.builderTargets.TrimExcess();
				}
			}
		}
		else if (this.defenderTargets[0] != null)
		{
			if (!this.defenderTargets[0].isDead)
			{
				this.bombingReady = false;
				this.hasThrown = true;
				UnityEngine.Object.Instantiate<GameObject>(this.baseEnemy.bullet, this.spriteTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this.baseEnemy, this.defenderTargets[0].soldierTransform.position, this.baseEnemy.unitDamage, this.baseEnemy.unitDamageType, this.baseEnemy.unitDirection, false, false);
			}
			else
			{
				this.defenderTargets.RemoveAt(0);
				this.defenderTargets.TrimExcess();
			}
		}
	}

	/// <summary>
	/// Marks the unit dead and takes it off its wave at most once, because unitInWave is cleared
	/// first; CrashAndDie repeats the same guarded check. It then sets up state 2 with the crash
	/// direction toward the next waypoint. If the unit sits on that waypoint, the difference is
	/// zero and Normalize leaves it zero, so the wreck does not drift.
	/// </summary>
	public void Die()
	{
		this.baseEnemy.isDead = true;
		if (this.baseEnemy.unitInWave)
		{
			this.baseEnemy.unitInWave = false;
			EnemiesManager._enemiesManager.RemoveUnitFromWave(this.baseEnemy.wave);
		}
		this.targetPositionVector = new Vector3(0f, 0f, this.spriteTransform.localPosition.z);
		this.crashing = true;
		this.gliderState = 2;
		this.spriteAnimator.SetTrigger("death");
		this.shadowAnimator.SetTrigger("death");
		this.crashDirection = this.baseEnemy.nextWaypointPosition - this.baseEnemy.unitTransform.position;
		this.crashDirection.Normalize();
	}

	public void CrashTowards()
	{
		if (!this.finishedCrash)
		{
			// Moves the whole unit along crashDirection at 40 times its speed, e.g. speed 1 at
			// 0.02 s per step moves it 0.8 units per step.
			this.baseEnemy.unitTransform.position += this.crashDirection * this.baseEnemy.GetSpeed() * Time.fixedDeltaTime * 40f;
			this.CrashAndDie();
		}
	}

	/// <summary>
	/// Each call advances three separate animations: the shadow grows, the sprite shrinks toward
	/// targetSize, and the sprite and shadow slide together. Only the two scale flags end the
	/// crash, so the slide can be cut short when Explosion runs.
	/// </summary>
	public void CrashAndDie()
	{
		if (!this.finishedCrash)
		{
			if (!this.shadowScaleReached)
			{
				// The shadow is expected to start below targetSize. Lerp closes 2.5 times the
				// timestep of the gap per call, e.g. 5% at 0.02 s, so a shadow at scale 1 needs
				// about 130 calls to come within 0.01 of 8. A shadow already at or above 8 counts
				// as reached at once.
				if (this.targetSize - this.shadowTransform.localScale.x >= 0.01f)
				{
					this.shadowTransform.localScale = Vector3.Lerp(this.shadowTransform.localScale, this.targetVector, Time.fixedDeltaTime * 2.5f);
				}
				else
				{
					this.shadowScaleReached = true;
				}
			}
			if (!this.spriteScaleReached)
			{
				// Mirror case: the sprite is expected to start above targetSize and shrinks toward
				// it; a sprite at or below 8 counts as reached at once.
				if (this.spriteTransform.localScale.x - this.targetSize >= 0.01f)
				{
					this.spriteTransform.localScale = Vector3.Lerp(this.spriteTransform.localScale, this.targetVector, Time.fixedDeltaTime * 2.5f);
				}
				else
				{
					this.spriteScaleReached = true;
				}
			}
			if (!this.zeroReached)
			{
				// Compares the shadow with a point one unit further along z than the sprite, while
				// the shadow is moved toward the sprite position itself.
				if (Vector3.Distance(this.shadowTransform.localPosition, new Vector3(this.spriteTransform.localPosition.x, this.spriteTransform.localPosition.y, this.spriteTransform.localPosition.z + 1f)) >= 0.1f)
				{
					this.spriteTransform.localPosition = Vector3.MoveTowards(this.spriteTransform.localPosition, this.targetPositionVector, Time.fixedDeltaTime * 30f);
					this.shadowTransform.localPosition = Vector3.MoveTowards(this.shadowTransform.localPosition, new Vector3(this.spriteTransform.localPosition.x, this.spriteTransform.localPosition.y, this.spriteTransform.localPosition.z), Time.fixedDeltaTime * 35f);
				}
				else
				{
					this.zeroReached = true;
				}
			}
			// Unity defers Destroy to the end of the frame, so the wave check after Explosion
			// still runs in this call.
			if (this.spriteScaleReached && this.shadowScaleReached)
			{
				this.finishedCrash = true;
				this.Explosion();
				if (this.baseEnemy.unitInWave)
				{
					this.baseEnemy.unitInWave = false;
					EnemiesManager._enemiesManager.RemoveUnitFromWave(this.baseEnemy.wave);
				}
			}
		}
	}

	public void FrameLoop()
	{
		this.BombReloadTimer();
		switch (this.gliderState)
		{
		case 0:
			this.baseEnemy.Walk();
			this.BombingCheck();
			break;
		case 1:
			this.baseEnemy.Walk();
			this.BombingCheck();
			break;
		case 2:
			if (!this.finishedCrash)
			{
				this.CrashTowards();
			}
			break;
		}
	}

	/// <summary>
	/// Ends an attack only after a bomb was thrown, so turning during the windup keeps the attack
	/// running. The direction is sent only to the sprite animator.
	/// </summary>
	public void ChangeSpriteDirection(int direction)
	{
		if (this.attacking && this.hasThrown)
		{
			this.spriteAnimator.SetBool("isAttacking", false);
			this.shadowAnimator.SetBool("isAttacking", false);
			this.attacking = false;
			this.hasThrown = false;
		}
		this.spriteAnimator.SetInteger("Direction", direction);
	}

	public void SpriteDepthPosition()
	{
		// Depth comes from the grid cell for the unit's world y, e.g. cell 10 gives z = -10 - 154
		// = -164, so higher cell numbers get smaller z.
		this.spriteTransform.localPosition = new Vector3(this.spriteTransform.localPosition.x, this.spriteTransform.localPosition.y, (float)(-(float)GridManager.gm.GetCellByY(this.baseEnemy.unitTransform.position.y)) - 154f);
	}

	public void Explosion()
	{
		// The blast is a UnitBomb built from the bomb prefab at the unit's position, with a zero
		// target and its last flag set to true, unlike the thrown bombs. The corpse gets the dead
		// sprite at targetSize.
		UnityEngine.Object.Instantiate<GameObject>(this.bomb, this.baseEnemy.unitTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this.baseEnemy, Vector3.zero, this.baseEnemy.unitDamage, this.baseEnemy.unitDamageType, this.baseEnemy.unitDirection, false, true);
		AudioController.Play("SapperBomb", this.baseEnemy.unitTransform.position, null);
		UnityEngine.Object.Instantiate<GameObject>(this.baseEnemy.corpsePrefab, this.spriteTransform.position, Quaternion.identity).GetComponent<CorpseManager>().InitCorpse(this.deadSprite, this.targetSize, true);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Places the target marker for each facing: directions 0, 2, 4 and 6 get fixed offsets, and
	/// any other direction leaves the marker where it is.
	/// </summary>
	public void PositionTargetItem()
	{
		switch (this.baseEnemy.unitDirection)
		{
		case 0:
			this.baseEnemy.targetItem.localPosition = new Vector3(45f, 65f, 0f);
			return;
		case 2:
			this.baseEnemy.targetItem.localPosition = new Vector3(0f, 105f, 0f);
			return;
		case 4:
			this.baseEnemy.targetItem.localPosition = new Vector3(-45f, 65f, 0f);
			return;
		case 6:
			break;
		default:
			return;
		}
		this.baseEnemy.targetItem.localPosition = new Vector3(0f, 25f, 0f);
	}

	public void PauseGlider()
	{
	}

	public void UnpauseGlider()
	{
	}
}
