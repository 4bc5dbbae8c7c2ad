/*
 * Drives an area bomb from launch to damage. An enemy unit's bomb either flies along a quadratic
 * curve to its target or, when planted, counts down bombTimer; a tower bomb explodes at once from
 * Init. Explode shows the effect and enables colliderObject, whose trigger fills the area lists
 * for about 0.1 seconds, and a later FixedUpdate damages the collected targets once and destroys
 * the bomb. A balloon bomb skips the collider and damages its BombardierManager directly.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitBomb : MonoBehaviour
{
	int damage;
	int damageType;
	int direction;
	public GameObject colliderObject;
	public float bombTimer = 2.0f;
	public GameObject explosionlessImpact;
	public Animator bombAnimator;
	public bool isPlanted = false;
	public Transform thisTransform;
	public Transform thisSpriteTransform;
	Transform enemyTransform;
	float areaEffectMod;
	EnemyUnit sourceUnit;
	SoldierManager targetEnemy;
	public float speed;
	public bool shrinking = false;
	public TowerManager sourceTower;
	public bool fromTower = false;
	bool targetIsBalloon;
	BombardierManager balloonTarget;
	public bool exploded = false;
	float bulletSpeed;
	public Vector3 targetPosition;
	public Vector3 myProjection;
	public Vector3 launchPosition;
	public Vector3 tempDir;
	float timeVal;
	/// <summary>
	/// Distance the arc's control point is pushed down in z; the Init overloads set it to 30 or 120
	/// depending on the launching unit.
	/// </summary>
	float arcHeightInt = 120;

	bool causingDamage = false;

	/// <summary>
	/// Tower overload: scales the trigger area by areaRange and explodes immediately, so target
	/// collection starts right away. Example: areaRange 1.5 gives a collider scale of (24, 15, 18).
	/// </summary>
	public void Init(TowerManager sourceTower, int damage, int damageType, float areaRange)
	{
		fromTower = true;
		this.sourceTower = sourceTower;
		areaEffectMod = areaRange;
		this.damage = damage;
		this.damageType = damageType;
		colliderObject.transform.localScale = new Vector3(16.0f * areaRange, 10.0f * areaRange, 12.0f * areaRange);	
		enemiesInArea = new List<EnemyUnit>();
		instancesAdded = new HashSet<int>();
		buildersInArea = new List<Builder>();
		towersInArea = new List<TowerManager>();
		buildingsInArea = new List<ResourceBuildingManager>();
		Explode();
	}

	/// <summary>
	/// Sets up a bomb thrown at a BombardierManager; the curve's start point, speed and arc height
	/// depend on whether the thrower is a Krovan Glider.
	/// </summary>
	public void InitBalloonTarget(EnemyUnit sourceUnit, BombardierManager balloon, Vector3 targetPosition, int damage, int damageType , int direction)
	{
		this.sourceUnit = sourceUnit;
		this.balloonTarget = balloon;
		this.targetPosition = targetPosition;
		if(sourceUnit.unitName == "Krovan Glider")
		{
			launchPosition = sourceUnit.targetItem.position;
			bulletSpeed = 1f;
			arcHeightInt = 30;
			shrinking = false;
		}
		else
		{
			launchPosition = sourceUnit.unitTransform.position;
			bulletSpeed = 1.7f;
			arcHeightInt = 120;
			shrinking = false;
		}
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		targetIsBalloon = true;
		bombAnimator.SetInteger("direction", direction);
		bombAnimator.SetBool("planted", false);
		bombAnimator.SetTrigger("bomb");
	}

	/// <summary>
	/// After an explosion, the bomb collects trigger hits until addingTime drops below zero, then
	/// switches to dealing damage.
	/// </summary>
	bool addingTargets = true;
	float addingTime = 0.1f;

	public void Init(EnemyUnit sourceUnit, Vector3 targetPosition, int damage, int damageType, int direction, bool planted, bool instant)
	{
		this.sourceUnit = sourceUnit;
		this.targetPosition = targetPosition;
		if(sourceUnit != null)
		{
			if(sourceUnit.unitName == "Krovan Glider")
			{
				launchPosition = sourceUnit.targetItem.position;
				bulletSpeed = 1f;
				arcHeightInt = 30;
				shrinking = true;
			}
			else
			{
				launchPosition = sourceUnit.unitTransform.position;
				bulletSpeed = 1.7f;
				arcHeightInt = 120;
				shrinking = false;
			}	
		}
		else
		{
			// With no source unit the trigger area is set to a fixed size.
			colliderObject.transform.localScale = new Vector3(16.0f, 10.0f, 10f);
		}	
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		enemiesInArea = new List<EnemyUnit>();
		instancesAdded = new HashSet<int>();
		isPlanted = planted;
		if(bombAnimator != null)
		{
			if(isPlanted)
			{
				bombAnimator.SetBool("planted", true);
			}
			else
			{
				bombAnimator.SetInteger("direction", direction);
				bombAnimator.SetBool("planted", false);	
			}
		}
		bombAnimator.SetTrigger("bomb");
		// An instant bomb also plays an explosion effect at the source unit's sprite; it still
		// flies or counts down as usual afterwards.
		if(instant)
		{
			InstantExplode();
		}
	}

	public void InstantExplode()
	{
		VFX explosion = VFXManager._manager.GetE1Explosion();
		explosion.SetVFX(sourceUnit.unitSpriteTransform.position);
		explosion.Activate();
	}

	public void Explode()
	{
		if(sourceTower != null)
		{
			if(sourceTower.towerName == "Catapult")
			{
				VFX towerExplosion = VFXManager._manager.GetI1Explosion();
				towerExplosion.SetVFX(thisSpriteTransform.position);
				towerExplosion.Activate();	
			}
			else
			{
				VFX towerExplosion = VFXManager._manager.GetE1Explosion();
				towerExplosion.SetVFX(thisSpriteTransform.position);
				towerExplosion.Activate();	
			}
		}
		else 
		{
			if(targetIsBalloon)
			{
				VFX explosion = VFXManager._manager.GetE1Explosion();
				explosion.SetVFX(thisSpriteTransform.position);
				explosion.Activate();
			}
			else
			{
				VFX explosion = VFXManager._manager.GetE1Explosion();
				explosion.SetVFX(thisSpriteTransform.position);
				explosion.Activate();
			}
			if(sourceUnit != null)
			{
				AudioController.Play("SapperBomb", sourceUnit.unitTransform.position);
			}
		}
		// Balloon bombs leave the collider off because their damage goes straight to
		// balloonTarget.
		if(!targetIsBalloon)
		{
			colliderObject.SetActive(true);	
		}
		// Hiding the sprite and setting exploded moves FixedUpdate into its target-collection and
		// damage branch.
		thisSpriteTransform.gameObject.SetActive(false);
		exploded = true;
		if(isPlanted)
		{
			sourceUnit.sapperScript.BombExploded();
		}
	}

	public List<EnemyUnit> enemiesInArea;
	public HashSet<int> instancesAdded;
	public List<SoldierManager> defendersInArea;
	public List<Builder> buildersInArea;
	public List<TowerManager> towersInArea;
	public List<ResourceBuildingManager> buildingsInArea; 

	/// <summary>
	/// Quadratic Bezier point at t between p0 and p1 with control point c0. At t = 0.5 it weights
	/// them 0.25, 0.5 and 0.25.
	/// </summary>
	Vector3 GetQuadraticCoordinates(float t, Vector3 p0, Vector3 c0, Vector3 p1)
	{
	    return (Mathf.Pow((1f-t),2)) * p0 + 2 * t * (1f - t) * c0 + (Mathf.Pow(t, 2)) * p1;
	}

	/// <summary>
	/// Midpoint of a and b lowered in z by arcHeightInt; with both ends at z = 0 and arcHeightInt
	/// 120 the control point sits at z = -120, giving z = -60 at mid-flight.
	/// </summary>
	Vector3 middlePoint(Vector3 a, Vector3 b)
	{
		return new Vector3((a.x + b.x) /2, (a.y + b.y) /2, ((a.z + b.z) /2) - arcHeightInt);
	}

	void Timer()
	{
		// Counts down on the fixed step; with the default 2.0 seconds and a 0.02 step the planted
		// bomb explodes on the hundredth call.
		bombTimer -= Time.fixedDeltaTime;
		if(bombTimer <= 0.0f)
		{
			Explode();
		}
	}

	void FixedUpdate()
	{
		if(SpeedManager._sm.isPaused)
			return;
		
		if(!exploded)
		{
			if(!isPlanted)
			{
				// The curve lands exactly on targetPosition once its parameter reaches 1, so this
				// check fires on the step after arrival.
				if(Vector3.Distance(myProjection, targetPosition) <= 0.1f)
				{
					Explode();
					return;
				}
				if(!SpeedManager._sm.isPaused)
				{
					if(timeVal < 1)
					{
						timeVal +=  Time.fixedDeltaTime;
					}
					// Lerp clamps timeVal * bulletSpeed to 1, so with bulletSpeed 1.7 the flight
					// lasts about 0.59 seconds of accumulated time.
					myProjection = GetQuadraticCoordinates( Mathf.Lerp(0, 1, timeVal * bulletSpeed), launchPosition, middlePoint(launchPosition, targetPosition), targetPosition);
					// Projects the curve point to the screen by raising y by half of the negative
					// z; a point at z = -60 is drawn 30 units higher.
					thisTransform.position = new Vector3(myProjection.x, myProjection.y - (myProjection.z/2));
					if(!targetIsBalloon)
					{
						// The sprite's local z follows world y, with a larger offset for balloon
						// bombs.
						thisSpriteTransform.localPosition = new Vector3(0, 0, ((thisTransform.position.y - 18.5f) - 256f));
					}
					else
					{
						thisSpriteTransform.localPosition = new Vector3(0, 0, ((thisTransform.position.y - 550f)));
					}					
				}
			}
			else
			{
				Timer();
			}			
		}
		else
		{
			if(!targetIsBalloon)
			{
				if(addingTargets)
				{
					if(addingTime >= 0)
					{
						addingTime -= Time.deltaTime;
					}
					else
					{
						addingTargets = false;
						causingDamage = true;
					}
				}
				else if(causingDamage)
				{
					// A unit's bomb always hurts the player's side and hurts enemies only with the
					// friendlyFireEnemies mod; a tower's bomb always hurts enemies and hurts the
					// player's side only with friendlyFirePlayer.
					bool affectsAllies = false;
					bool affectsEnemies = false;
					if(!fromTower)
					{
						if(Difficulty.diff.mods.friendlyFireEnemies)
						{
							affectsEnemies = true;
						}
						affectsAllies = true;
					}
					else
					{
						if(Difficulty.diff.mods.friendlyFirePlayer)
						{
							affectsAllies = true;
						}
						affectsEnemies = true;
					}

					if(affectsEnemies)
					{
						foreach (EnemyUnit unit in enemiesInArea)
						{
							try{
							// A false return from DealDamage is treated as a kill: the source
							// tower gets kill, artillery-kill and experience credit and drops the
							// unit from its range list and target.
							if(!unit.DealDamage(damage, 1, 0))
							{
								if(sourceTower != null)
								{
									sourceTower.AddKill();	
									sourceTower.AddArtilleryKill();
									sourceTower.GetExperience(unit.unitExpValue);
									sourceTower.enemiesInRange.Remove(unit);
									if(sourceTower.targetEnemy == unit)
									{
										sourceTower.targetEnemy = null;
									}
								}
							}
							}
							catch(System.Exception)
							{
								// Any exception while damaging enemies ends the damage phase and
								// destroys the bomb.
								causingDamage = false;
								Destroy(gameObject);
							}
						}
					}
					if(affectsAllies)
					{
						foreach (SoldierManager unit in defendersInArea)
						{
							unit.TakeDamage(damage, 1);
						}
						foreach (Builder unit in buildersInArea)
						{
							if(unit != null)
							{
								unit.DealDamage(damage, 1);
							}
						}
						foreach (TowerManager unit in towersInArea)
						{
							unit.TakeDamage(damage, damageType);
						}
					}
					// Damage is applied in a single step, then the bomb is destroyed.
					causingDamage = false;
					Destroy(gameObject);
				}
			}
			else
			{
				balloonTarget.TakeDamage(damage, 1);
				causingDamage = false;
				addingTargets = false;
				Destroy(gameObject);
			}
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		// Only hits during the collection window count; terrain, path elements and objects named
		// RangeCollider are ignored.
		if(addingTargets)
		{
			if(collider.gameObject.tag != "Terrain")
			{
				if(collider.gameObject.tag != "pathElement")
				{
					if(collider.gameObject.name != "RangeCollider")
					{
						if(collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "UnderwaterEnemy")
						{
							// instancesAdded keeps an enemy or defender from being listed twice
							// when several of its colliders enter; builders and towers are added
							// without this check.
							if(!instancesAdded.Contains(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<EnemyUnit>().instanceID))	
							{
								// Both branches skip units with unitType 'F' and dead units; a
								// unit's bomb also skips enemies whose parent is named Sapper.
								if(fromTower)
								{
									if(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<EnemyUnit>().unitType != 'F')
									{
										EnemyUnit unit = collider.gameObject.transform.parent.gameObject.GetComponentInChildren<EnemyUnit>();
										if(!unit.isDead)
										{
											enemiesInArea.Add(unit);
											instancesAdded.Add(unit.instanceID);
										}
									}		
								}
								else
								{
									if(collider.gameObject.transform.parent.name != "Sapper")
									{	
										if(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<EnemyUnit>().unitType != 'F')
										{
											EnemyUnit unit = collider.gameObject.transform.parent.gameObject.GetComponentInChildren<EnemyUnit>();
											if(!unit.isDead)
											{
												enemiesInArea.Add(unit);
												instancesAdded.Add(unit.instanceID);
											}
										}		
									}
								}												
							}
						}
						else if(collider.gameObject.tag == "Defender")
						{
							if(!instancesAdded.Contains(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<SoldierManager>().instanceID))	
							{
								defendersInArea.Add(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<SoldierManager>());
								instancesAdded.Add(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<SoldierManager>().instanceID);
							}
						}
						else if(collider.gameObject.tag == "Builder")
						{
							buildersInArea.Add(collider.gameObject.transform.parent.gameObject.GetComponentInChildren<Builder>());
						}
						else if(collider.gameObject.tag == "buildingCollider")
						{
							towersInArea.Add(collider.transform.parent.GetComponent<TowerManager>());
						}
					}
				}
			}
		}
	}
}
