using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Rendering;
using System.Linq;


//This control the builders. The path it has to follow, the speed it moves at, their health, and their role in building things.
public class Builder : MonoBehaviour
{
	public List<CellGrid> path;
	public List<EffectOnBuilders> effects = new List<EffectOnBuilders>();
	public CellGrid startPoint;
	public CellGrid arrivalPoint;
	public CellGrid currentCell;
	
	// Our waypoints
	public Vector3 thisPos;
	public Vector3 nextDest;
	//The position of the unit so they won't interfere in other's pathways
	public Vector3 builderPosition;

	public SpriteRenderer spriteRenderer;
	public HealthBar healthBarScript;
	public int health;
	public int currHealth;
	private float speed;
	private float workingMod;

	public bool cursed;
	public float armor;
	public float magicResistance;

	public float moral = 30f;

	public float speedModifier; //Changes speed of man march (real variable)
	public float healthModifier; //Changes healt of man march (applies to health and currHealth)
	public float moralModifier; //Changes moral of man march(real variable)

	public float armorModifier; //Changes MEN Armor (same logic as other warchief abilities modifiers)
	public float magicModifier; //Changes MEN Magic resistance (same logic as other warchief abilities modifiers)

	public float armorBonus;
	public float magicResistanceBonus;

	public float initialHealthBar = 1485f;

	public bool isActive;
	public int builderID;
	public bool busyOnSite;

	//Getting different characteristic of our units, to define their path
	public Transform builderTransform;
	public Transform spriteTransform;
	public Animator builderAnimator;
	public GameObject colliderObject;
	//Call in gameobject of the construction site
	public ConstructionSiteManager constructionSite;
	public UpgradeRepairSiteManager upgradeRepairSite;
	//Variables to determine the role of the unit... Do you have to walk to work? Are you walking back to your home base?  Are you still on site?  How many builders are already on site?
	public bool towardsTarget;
	public bool backwardsHome;
	public bool walking;
	public bool working;
	public bool nextReached;
	private int currentCellIndex;
	private float[] snappedCoords;
	private float[] nextSnappedCoords;

	//Combat and health
	public List<EnemyUnit> attackingEnemies;
	public bool hasTempleAura;
	public bool hasMagicProtection;
	public bool hasMoralProtection;
	public bool respawing;

	public bool finished;  //works, built or reapaired... whatever the task, is it done?
	public bool workInterrupted;
	public bool isDead;
	public ParticleSystem blood;

	//Once the building has been selcted to be built, and the units have been assigned, activate them and initialize their main parameters
	public void Activate()
	{
		isActive = true;
		gameObject.SetActive(true);
		ResetBuilder();
	}
	/// <summary>
	/// Counterpart to Activate: strips every effect's modifiers and the effect itself before the
	/// list is cleared, walking backwards so entries that drop out of the list mid-loop are not
	/// skipped.
	/// </summary>
	public void Deactivate()
	{
		if (this.effects.Count > 0)
		{
			for (int i = this.effects.Count - 1; i >= 0; i--)
			{
				if (this.effects[i] != null)
				{
					this.effects[i].RemoveModifiers();
					this.effects[i].RemoveEffect();
				}
			}
		}
		this.effects.Clear();
		// Deactivating the object fires OnDisable, which requeues an unfinished site and updates
		// the builder status, so this must come before ResetBuilder clears the site references.
		gameObject.SetActive(false);
		isActive = false;
		ResetBuilder();
	}

	//Upon death, deactivate the unit to be re-used later
	public IEnumerator DeactivateOnDeath()
	{
		colliderObject.gameObject.SetActive(false);
		// Waits out a pause so the death sequence is not counted down while the game is frozen.
		while (SpeedManager._sm.isPaused)
		{
			yield return null;
		}
		ResetBuilder();
		//Stay down for some time, then be deactivated
		yield return new WaitForSeconds(1);
		gameObject.SetActive(false);
		isActive = false;
	}
	//Set unit to default, ready to be pooled for later
	public void ResetBuilder()
	{
		cursed = false;
		walking = false;
		working = false;
		towardsTarget = false;
		backwardsHome = false;
		nextReached = false;
		busyOnSite = false;
		path = null;
		startPoint = null;
		arrivalPoint = null;
		currentCell = null;
		constructionSite = null;
		upgradeRepairSite = null;
		hasTempleAura = false;
		hasMagicProtection = false;
		hasMoralProtection = false;
		finished = false;
		workInterrupted = false;
		isDead = false;
		currentCellIndex = 0;
		// Base speed is always 1; the effective speed comes from GetSpeed through the modifiers.
		speed = 1f;
		colliderObject.gameObject.SetActive(true);
	}

	public float GetSpeed()
	{
		// Modifiers add up before multiplying: with speedModifier 0.2, map 0.1 and tech 0.1 the
		// result is 1 * 1.4 = 1.4.
		if (ArcadeTechManager._atm == null)
			return speed * (1 + speedModifier + MapManager.mm.speedModifierBuilders + TechnologyManager.techCtrl.MenSpeedModifier());
		else
			return speed * (1 + speedModifier + MapManager.mm.speedModifierBuilders + ArcadeTechManager._atm.MenSpeedModifier());
	}
	public int GetCurrentHealth()
	{
		return this.currHealth;
	}

	public int GetHealth()
	{
		return this.health;
	}
	//Returns the moral a builder should have, duplicate and left over from planned selectable unit moral 
	public float GetMoral()
	{
		return moral * (1 + moralModifier);
	}
	//Returns armor but considers that some technology may be there to increase the armor
	public int GetArmor()
	{
		if (ArcadeTechManager._atm == null)
			return Mathf.CeilToInt(armor * (1 + armorModifier) + armorBonus) + TechnologyManager.techCtrl.MenArmorBonus();
		else
			return Mathf.CeilToInt(armor * (1 + armorModifier) + armorBonus) + ArcadeTechManager._atm.MenArmorBonus();
	}
	//Returns magic resistance including modifiers and bonus
	public float GetMagicResistance()
	{
		return magicResistance * (1 + magicModifier) + magicResistanceBonus;
	}

	public void SetSpeedModifier(float mod)
	{
		// Modifiers accumulate, so every effect that adds one must subtract the same amount on
		// removal or the unit keeps it.
		this.speedModifier	+= mod;

	}
	public void SetHealthModifier(float mod)
	{
		this.healthModifier += mod;
	}
	public void SetMoralModifier(float mod)
	{
		this.moralModifier += mod;
	}
	public void SetArmorModifier(float mod)
	{
		this.armorModifier += mod;

	}
	public void SetMagicModifier(float mod)
	{
		this.magicModifier += mod;
	}

	public void SetArmorBonus(float mod)
	{
		this.armorBonus += mod;
	}
	public void SetMagicBonus(float mod)
	{
		this.magicResistanceBonus += mod;
	}

	public void GenerateID(int newID)
	{
		builderID = newID;
	}
	//Use this to set the unit up for combat and building
	public void Activate(CellGrid startingPoint, CellGrid endPoint, List<CellGrid> pathToWalk, ConstructionSiteManager yard, UpgradeRepairSiteManager repairYard)
	{

		Activate();
		//We have coordinate for waypoints so the units know where to build orientate themselves
		snappedCoords = new float[2];
		constructionSite = yard;
		upgradeRepairSite = repairYard;
		//Wherever the construction starts, and wherever it ends, we get the path to assign it and the final destination
		path = pathToWalk;
		// Reverses the caller's list in place, so the same list object is also changed for the
		// caller; it is reversed again for the way home.
		path.Reverse();
		//This is the starting Point
		startPoint = currentCell = startingPoint;
		arrivalPoint = endPoint;
		//Initial builder position
		snappedCoords = GridToCoord(startPoint);
		// GridToCoord returns [row-based, column-based] values, so index 1 is x and index 0 is y
		// here.
		builderTransform.position = new Vector3(snappedCoords[1], snappedCoords[0], 0);
		spriteTransform.position = new Vector3(builderTransform.position.x, builderTransform.position.y, -GridManager.gm.GetCellByY(builderTransform.position.y) * 2f - 4f);

		//Determine where the builder should be walking first
		walking = true;
		working = false;
		towardsTarget = true;
		backwardsHome = false;
		nextReached = false;
		respawing = false;
		busyOnSite = true;
		currentCellIndex = 0;
		speed = 1;

		nextSnappedCoords = new float[2];
		// A path of one cell means the builder already stands at the site, so that cell is both
		// start and target.
		if(path.Count>1)
			nextSnappedCoords = GridToCoord(path[1]);
		else
			nextSnappedCoords = GridToCoord(path[0]);
		// Unlike nextDest, this keeps the coordinates in [0],[1] order.
		thisPos = new Vector3(snappedCoords[0], snappedCoords[1], 0);
		nextDest = new Vector3(nextSnappedCoords[1], nextSnappedCoords[0], 0);


		//Make sure the unit is walking on top of the town building, to prevent vehicles from passige on that cells and avoiding enemies from
		//hitting buildings when they are in process of being built
		currentCell = path[currentCellIndex];
		if (MapManager.mm.buildingTower)
		{
			GridManager.gm.DrawGridPositionsLand();
		}

		// Health is reset to 10 and only then scaled, so UpdateHealth must run after this
		// assignment or modifiers are lost; with a total modifier of 0.25 both become ceil(12.5) =
		// 13.
		health = currHealth = 10;
		UpdateHealth();
		finished = false;
		workInterrupted = false;
		healthBarScript.InitPlayerUnit(initialHealthBar);

		//Adde the builer to the solson manager so he can be healed or hurted by techmech and enemy attacks of various types
		SoldierUnitsManager._sum.AddBuilder(this);
		//Determine direction for animation
		if (path.Count > 1)
		{
			builderAnimator.SetInteger("Dir", EvaluateDirection(startPoint, path[1]));
		}
		else
		{
			builderAnimator.SetInteger("Dir", EvaluateDirection(startPoint, endPoint));
			walking = false;
			working = true;
			builderAnimator.SetBool("Working", true);
			towardsTarget = false;
			if (constructionSite != null)
			{
				constructionSite.InitBuilding(5.0f);

			} //we may be doing repairing and upgrading
			else if (upgradeRepairSite != null)
			{
				// A site that already has work running is joined; otherwise this builder starts
				// it.
				if (upgradeRepairSite.workStarted)
				{
					upgradeRepairSite.ActivateWork(this);
				}
				else
				{
					upgradeRepairSite.StartWorking(this);
				}
			}
		}
	}

	/// <summary>
	/// Forces the finish branch in FixedUpdate next tick; workInterrupted keeps the site's state
	/// from overwriting finished.
	/// </summary>
	public void WorkCancelled()
	{
		walking = false;
		working = true;
		finished = true;
		workInterrupted = true;
	}
	//Update the health status according to battlefield conditions
	public void UpdateHealth()
	{
		if (ArcadeTechManager._atm == null)
		{
			// Each call multiplies the current values again, so calling it twice on the same unit
			// compounds the modifier.
			health = Mathf.CeilToInt(health * (1 + healthModifier + TechnologyManager.techCtrl.MenHealthModifier()));
			currHealth = Mathf.CeilToInt(currHealth * (1 + healthModifier + TechnologyManager.techCtrl.MenHealthModifier()));
		}
		else
		{
			health = Mathf.CeilToInt(health * (1 + healthModifier + ArcadeTechManager._atm.MenHealthModifier()));
			currHealth = Mathf.CeilToInt(currHealth * (1 + healthModifier + ArcadeTechManager._atm.MenHealthModifier()));
		}

	}
	private void FixedUpdate()
	{
		if (isActive && !SpeedManager._sm.isPaused && !isDead)
		{
			if (walking)
			{
				// A path too short to walk ends the trip at once and returns the builder to the
				// free count.
				if (path is null || path.Count <= 1)
				{
					this.Deactivate();
					MapManager.mm.freeBuilders += 1;
				}
				else
				{
					////Position and depth rendering in relation to other objects
					spriteTransform.position = new Vector3(builderTransform.position.x, builderTransform.position.y, -GridManager.gm.GetCellByY(builderTransform.position.y) * 2f - 4f);
					//Get the direction, and path to follow
					if (Vector3.Distance(builderTransform.position, nextDest) < 2)
					{
						CellGrid previousCell = path[currentCellIndex];
						if (currentCellIndex < path.Count - 1)
						{
							currentCellIndex += 1;
							nextSnappedCoords = GridToCoord(path[currentCellIndex]);
							nextDest = new Vector3(nextSnappedCoords[1], nextSnappedCoords[0], 0);
							builderAnimator.SetInteger("Dir", EvaluateDirection(previousCell, path[currentCellIndex]));
						}
						if (MapManager.mm.buildingTower)
						{
							GridManager.gm.DrawGridPositionsLand();
						}
					}
					// Step per physics tick is fixedDeltaTime * 25 * speed: at 0.02 s and speed 1
					// that is 0.5 units.
					builderTransform.position = Vector3.MoveTowards(builderTransform.position, nextDest, Time.fixedDeltaTime * 25 * GetSpeed());
					//if the man is just starting, get him towards his job and start working
					if (currentCellIndex == path.Count - 2 && towardsTarget && !working && !workInterrupted)
					{
						walking = false;
						working = true;
						builderAnimator.SetBool("Working", true);
						towardsTarget = false;
						if (constructionSite != null)
						{
							constructionSite.InitBuilding(5.0f);
						}
						else if (upgradeRepairSite != null)
						{
							if (upgradeRepairSite.workStarted)
							{
								upgradeRepairSite.ActivateWork(this);
							}
							else
							{
								upgradeRepairSite.StartWorking(this);
							}
						}
					}
					//send him back to her barracks, hes finished for today... dead or alive
					else if (currentCellIndex == path.Count - 1 && backwardsHome)
					{
						walking = false;
						this.Deactivate();
						MapManager.mm.freeBuilders += 1;
					}
				}
			}
			if (working)
			{
				//Do it in the back during processing to change the layering position
				spriteTransform.position = new Vector3(builderTransform.position.x, builderTransform.position.y, -GridManager.gm.GetCellByY(builderTransform.position.y) * 2f - 4f);
				if (!workInterrupted) //the dude has been killed, no need to keep him on site, just finish him
				{
					// A finished site destroys itself, so its flag is read even once it is gone.
					if ((object)constructionSite != null)
					{
						finished = constructionSite.buildingFinished;
					}
					else if (upgradeRepairSite != null)
					{
						finished = upgradeRepairSite.workingFinished;
					}
				}
				//Job finished, get him back to his barracks
				if (finished)
				{
					// The path is reversed and the index mirrored so the walk back starts near
					// where the builder stopped: with 6 cells and index 4, the new index is 6 - 4
					// = 2.
					if (currentCellIndex < path.Count)
					{
						//Since he'll walk back on the same path, put upgrade animation back to normal
						CellGrid currentCell = path[currentCellIndex];
						builderAnimator.SetBool("Working", false);
						path.Reverse();
						if (path.Count > 1)
						{
							currentCellIndex = path.Count - currentCellIndex;
						}
						else
						{
							currentCellIndex = path.Count - 1;
						}
						if (currentCellIndex < path.Count)
						{
							nextSnappedCoords = GridToCoord(path[currentCellIndex]);
							nextDest = new Vector3(nextSnappedCoords[1], nextSnappedCoords[0], 0);
							builderAnimator.SetInteger("Dir", EvaluateDirection(currentCell, path[currentCellIndex]));
							backwardsHome = true;
							walking = true;
							working = false;
						}
					}
					else
					{
						walking = false;
						Deactivate();
						MapManager.mm.freeBuilders += 1;
					}
				}
			}
		}
	}

	//Basic use of direction to assign sprite
	public int EvaluateDirection(CellGrid A, CellGrid B)
	{
		if (B.X > A.X)
		{
			if (B.Y < A.Y) //RIGHT BOTTOM
			{
				return 1;
			}
			else if (B.Y > A.Y) //RIGHT TOP
			{
				return 7;
			}
			else //RIGHT
			{
				return 0;
			}
		}
		else if (B.X < A.X)
		{
			if (B.Y < A.Y) //LEFT BOTTOM
			{
				return 3;
			}
			else if (B.Y > A.Y) //LEFT TOP
			{
				return 5;
			}
			else //LEFT
			{
				return 4;
			}
		}
		else
		{
			if (B.Y < A.Y) //BOTTOM
			{
				return 2;
			}
			else if (B.Y > A.Y) //TOP
			{
				return 6;
			}
		}
		return 0;
	}
	//Coordinate from row and column of grid transformed into floats
	public float[] GridToCoord(CellGrid val)
	{
		float[] newCoords = new float[2];
		// The grid call takes row then column, so Y is passed before X.
		GridManager.gm.swapGridToCoor(val.Y, val.X, newCoords);
		return newCoords;


	}

	/// <summary>
	/// Runs on every disable, including Deactivate and death; an unfinished site is released and
	/// queued again for another builder.
	/// </summary>
	private void OnDisable()
	{

		GUIManager.GUIMain.bpm.buildersIcons[builderID].UpdateBar(1f);

		if (constructionSite != null)
		{
			if (!constructionSite.buildingFinished)
			{
				constructionSite.RemoveBuilder();
				MapManager.mm.queuesSites.Add(constructionSite);
			}
		}
		if (upgradeRepairSite != null)
		{
			if (!upgradeRepairSite.workingFinished)
			{
				upgradeRepairSite.worker = null;
				upgradeRepairSite.workingOn = false;
				MapManager.mm.queuesSites.Add(upgradeRepairSite);
			}
		}
		// A living builder is marked free; a dead one starts its respawn timer and has its path
		// reversed back.
		if (!isDead)
		{
			MapManager.mm.SetBuilderStatus(builderID, 1);
		}
		else
		{
			MapManager.mm.buildersRespawnTimers[builderID].StartRespawning(builderID);
			path.Reverse();
		}
		SoldierUnitsManager._sum.RemoveBuilder(this);
		ResetBuilder();

	}
	public bool HitWouldKill(int damage, int type)
	{
		if (GetCurrentHealth() - damage <= 0)
			return true;
		return false;
	}
	public void PlayBloodSplash()
	{
		// Blood is shown only when zoomed in closer than the size 180 camera.
		if (CameraEffects._cameraEffects.mainCamera.orthographicSize < 180f)
		{
			blood.Play();
		}
	}

	public void DealDamage(int damage, int damageType)
	{
		if (!isDead)
		{
			int definitiveDam = 0;

			// Type 0 is reduced by armor and type 2 by rounded-up magic resistance, both floored
			// at 0; any other type hits in full.
			switch (damageType)
			{
				case 0:
					definitiveDam = Mathf.Clamp(damage - GetArmor(), 0, int.MaxValue);

					break;

				case 2:
					definitiveDam = Mathf.Clamp(damage - Mathf.CeilToInt( GetMagicResistance()), 0, int.MaxValue);

					break;
				default:
					definitiveDam = damage;
					break;
			}
			if (definitiveDam > 0)
			{
				if (spriteTransform != null)
				{
					PlayBloodSplash();
				}

				currHealth -= definitiveDam;
				healthBarScript.UpdateBar((float)GetCurrentHealth() / (float)GetHealth());
				GUIManager.GUIMain.bpm.buildersIcons[builderID].UpdateBar((float)GetCurrentHealth() / (float)GetHealth());
				// Death here only sets the flag and animation; the animation event calls Death,
				// which frees the unit.
				if (GetCurrentHealth() <= 0)
				{
					MapManager.mm.killedWorkers++;
					isDead = true;
					if (builderAnimator != null)
					{
						builderAnimator.SetTrigger("death");
						colliderObject.gameObject.SetActive(false);
						if (builderTransform.gameObject.activeInHierarchy)
							AudioController.Play("UnitDeath", builderTransform);
					}
				}
				else
				{
					if (builderTransform.gameObject.activeInHierarchy)
						AudioController.Play("UnitGrunt", builderTransform);
				}
			}
		}
	}

	/// <summary>
	/// Called from the death animation through BuilderActions, so the unit leaves a corpse and
	/// deactivates only after the animation reaches that event.
	/// </summary>
	public void Death()
	{
		GUIManager.GUIMain.bpm.buildersIcons[builderID].redOverlay.fillAmount = 1;
		SoldierUnitsManager._sum.GetCorpseFromPool().Activate(spriteRenderer.sprite, transform.position, false);
		Deactivate();
		//Start Respawining
		respawing = true;
	}
}
