/*
 * Runs one ability attached to a tower. InitTowerAbility reads the ability's TowerAbilityStats,
 * sets flags on the owning TowerManager or spawns props, effects and visual pools, and then
 * parents itself under the tower. AddTarget and RemoveTarget keep enemiesInArea up to date, and
 * each ability type reacts to entries and exits in its own switch case. Readiness is shared state:
 * using an ability clears isReady, and Cooldown, driven from FixedUpdate through FrameLoop,
 * restores it after cooldownTime and fires again at once if enemies remain. Every stat getter
 * reads its per-level array at index level-1, so levels start at 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerAbility : MonoBehaviour {
	public int ID;
	public int level, instanceID;
	public TowerAbilityStats core;
	public TowerManager ownerTower;
	/// <summary>
	/// Cleared whenever the ability is used and set back by Cooldown; abilities whose cases never
	/// clear it stay ready.
	/// </summary>
	public bool isReady = true;
	
	public GameObject areaCollider, areaOfEffect;
	public SpriteRenderer areaRenderer;
	
	/// <summary>
	/// cooldownTime is taken from core.cooldown at init and stays 0 when the stats have no
	/// cooldown; timer adds up fixed steps in Cooldown.
	/// </summary>
	float cooldownTime, timer;
	
	/// <summary>
	/// Filled by AddTarget with no duplicates. The attach and detach helpers loop over this list,
	/// so it must still hold the enemies when they run.
	/// </summary>
	public List<EnemyUnit> enemiesInArea = new List<EnemyUnit>();
	
	public GameObject abilityProp, abilityEffect;
	 
	public List<FlamePoisonVisuals> poisonPool;
	public List<FlamePoisonVisuals> flamesPool;
	public List<FlamePoisonVisuals> oilPool;
	public List<TowerNet> netsPool;
	
	/// <summary>
	/// True for the four seconds of OilSplash; enemies entering during that time are oiled at once
	/// instead of waiting for the next splash.
	/// </summary>
	bool oilActivate;
	
	/// <summary>
	/// smokeDuration is cached from Duration() at init. smokeTimer counts up while isSmokeActive is
	/// set and is reset by DeactivateCloud.
	/// </summary>
	float smokeTimer, smokeDuration;
	bool isSmokeActive;
	
	public List<EnemyUnit> barrageFireTargets;
	
	/// <summary>
	/// level must be set before any stat getter runs, because the getters read index level-1 (level
	/// 1 reads element 0). Abilities without areaEffect lose their collider and visual first;
	/// BARRAGE_FIRE then turns only its collider back on, so enemies are still tracked while no
	/// area is shown.
	/// </summary>
	public void InitTowerAbility(TowerManager tower, TowerAbilityStats ability,int level) {
		ID = ability.ID;
		instanceID = this.GetInstanceID();
		this.level = level;
		
		ownerTower = tower;
		
		core = ability;
		
		if(!core.areaEffect) {
			RemoveAreaOfEffect();
		}
		
		if(core.hasCooldown) {
			cooldownTime = core.cooldown[level-1];
		}
		
		switch((TowerAbilityIDs)ID) {
			case TowerAbilityIDs.POISON_ARROW:
				ownerTower.hasPoisonArrows = true;
				GeneratePoisonPool();
				break;
			case TowerAbilityIDs.FLAMING_ARROW:
				ownerTower.hasFlamingArrows = true;
				GenerateFlamingPool();
				break;
			case TowerAbilityIDs.BOILING_OIL:
				abilityEffect = Instantiate(TowerAbilitiesManager._manager.BO_Prefab);
				abilityEffect.transform.SetParent(this.transform);
				abilityEffect.transform.localPosition = new Vector3(0, 42f, tower.towerSprite.localPosition.z - 1);
				GenerateOilPool();
				break;
			case TowerAbilityIDs.AIMING_HIGH:
				ownerTower.hasBonusVsFlying = true;
				break;
			case TowerAbilityIDs.CALTROPS:
				abilityEffect = Instantiate(TowerAbilitiesManager._manager.C_Prefab);
				abilityEffect.transform.SetParent(this.transform);
				abilityEffect.transform.localPosition = new Vector3(-7, -17, 0);
				break;
			case TowerAbilityIDs.CLOUD_OF_SMOKE:
				abilityProp = Instantiate(TowerAbilitiesManager._manager.COS_Chimney_Prefab);
				abilityProp.transform.SetParent(this.transform);
				abilityProp.transform.localPosition = new Vector3(-15f, 37f, tower.towerSprite.localPosition.z - 1);
				abilityEffect = Instantiate(TowerAbilitiesManager._manager.COS_Prefab);
				abilityEffect.transform.SetParent(this.transform);
				abilityEffect.transform.localPosition = new Vector3(0, 100f, tower.towerSprite.localPosition.z - 150);
				// The smoke scale follows range: range 2 gives 11 x 14 x 5.
				abilityEffect.transform.localScale = new Vector3(5.5f*Range(), 7f*Range(), 5f);
				smokeDuration = Duration();
				break;
			case TowerAbilityIDs.BARRAGE_FIRE:
				areaCollider.gameObject.SetActive(true);
				ownerTower.GrowArrowsPool(BarrageShots());
				break;
			case TowerAbilityIDs.IRON_DISCIPLINE:
				tower.hasMoralProtection = true;
				break;
			case TowerAbilityIDs.NETS:
				GenerateNetsPool();
				break;
			case TowerAbilityIDs.HARPOON:
				abilityProp = Instantiate(TowerAbilitiesManager._manager.H_HarpoonThrower_Prefab);
				abilityProp.transform.SetParent(this.transform);
				abilityProp.transform.localPosition = new Vector3(-3f, 95f, tower.towerSprite.localPosition.z-2);
				// InitHarpoon reads abilityProp's position, so it has to come after the thrower is
				// created.
				InitHarpoon();
				break;
			case TowerAbilityIDs.CRITICAL_HIT:
				ownerTower.hasCriticalHit = true;
				abilityEffect = Instantiate(TowerAbilitiesManager._manager.CH_Prefab);
				break;
		}
		
		// Runs after the switch so that abilities which turned their collider on are scaled too.
		UpdateAreaOfEffect();
		
		this.transform.SetParent(ownerTower.towerTransform);
		this.transform.localPosition = new Vector3(-14, -37, 0);
	}
	
	public void RemoveTowerAbility() {
	}
	
	/// <summary>
	/// Undoes Suspend for props, effects and area. Suspend emptied enemiesInArea, and only later
	/// AddTarget calls refill it.
	/// </summary>
	public void Reactivate() {
		if(abilityProp!=null) {
			abilityProp.SetActive(true);
		}
		if(abilityEffect!=null) {
			abilityEffect.SetActive(true);
		}
		if(core.areaEffect) {
			ActivateAreaOfEffect();
		}
	}
	
	public void Suspend() {
		if(abilityProp!=null) {
			abilityProp.SetActive(false);
		}
		if(abilityEffect!=null) {
			abilityEffect.SetActive(false);
		}
		if(core.areaEffect) {
			RemoveAreaOfEffect();
		}
		// Detaching must run before enemiesInArea.Clear(), because DetachAllCaltrops and
		// DetachAllCloudEffects walk that list; clearing first would leave the effects on the
		// enemies.
		switch((TowerAbilityIDs)ID) {
			case TowerAbilityIDs.CALTROPS:
				DetachAllCaltrops();
				break;
			case TowerAbilityIDs.CLOUD_OF_SMOKE:
				DetachAllCloudEffects();
				break;
		}
		enemiesInArea.Clear();
	}
	
	public void FrameLoop() {
		// The cooldown pauses while the tower is inactive, but the smoke timer below keeps
		// running.
		if(ownerTower.towerState!=TowerStates.TOWERSTATE_INACTIVE) {
			Cooldown();
		}
		
		// Only CLOUD_OF_SMOKE needs per-step work here.
		switch((TowerAbilityIDs)ID) {
			case TowerAbilityIDs.POISON_ARROW: // Nothing
				break;
			case TowerAbilityIDs.FLAMING_ARROW: // Nothing
				break;
			case TowerAbilityIDs.BOILING_OIL: // Nothing
				break;
			case TowerAbilityIDs.AIMING_HIGH: // Nothing
				break;
			case TowerAbilityIDs.IRON_DISCIPLINE: // Nothing
				break;
			case TowerAbilityIDs.CALTROPS: // Nothing
				break;
			case TowerAbilityIDs.CLOUD_OF_SMOKE:
				CloudofSmokeTimer();
				break;
			case TowerAbilityIDs.BARRAGE_FIRE: // Nothing
				break;
			case TowerAbilityIDs.NETS: // Nothing
				break;
			case TowerAbilityIDs.HARPOON: // Nothing
				break;
			case TowerAbilityIDs.CRITICAL_HIT: // Nothing
				break;
		}
	}
	
	/// <summary>
	/// FixedUpdate drives the loop, so every timer in this class counts Time.fixedDeltaTime.
	/// </summary>
	void FixedUpdate() {
		FrameLoop();
	}
	
	private void OnDestroy() {
		if(abilityProp!=null) {
			Destroy(abilityProp);
		}
		if(abilityEffect!=null) {
			Destroy(abilityEffect);
		}
	}
	
	/// <summary>
	/// Ignores enemies already in the list, and every enemy while MapManager.mm.surrenderToKrovans
	/// is set. Otherwise it records the enemy. Abilities that trigger on entry fire only when
	/// isReady is true; caltrops are the exception and attach to every new enemy.
	/// </summary>
	public void AddTarget(EnemyUnit enemy) {
		if(!enemiesInArea.Contains(enemy)) {
			if(!MapManager.mm.surrenderToKrovans) {
				enemiesInArea.Add(enemy);
				switch((TowerAbilityIDs)ID) {
					case TowerAbilityIDs.AIMING_HIGH: // Nothing
						break;
					case TowerAbilityIDs.BOILING_OIL:
						// While a splash is running, the new enemy is oiled straight away;
						// otherwise a ready ability starts a new splash.
						if(oilActivate) {
							if(abilityEffect.activeInHierarchy) {
								AttachOil(enemy);
							}
						} else {
							if(isReady) {
								StartCoroutine(OilSplash());
							}
						}
						break;
					case TowerAbilityIDs.IRON_DISCIPLINE: // Nothing
						break;
					case TowerAbilityIDs.BARRAGE_FIRE:
						if(isReady) {
							// On entry the barrage waits 1 s before it picks targets, so enemies
							// that arrive in that time are included.
							StartCoroutine(PickBarrageTargets(1f));
						}
						break;
					case TowerAbilityIDs.NETS:
						if(isReady) {
							PickNetTarget();
						}
						break;
					case TowerAbilityIDs.HARPOON:
						if(isReady) {
							ShootHarpoon(enemy);
						}
						break;
					
					case TowerAbilityIDs.CALTROPS:
						AttachCaltrops(enemy);
						break;
					
					case TowerAbilityIDs.CLOUD_OF_SMOKE:
						// With no cloud up, a ready ability raises a cloud that covers everyone
						// listed; with a cloud up, only the newcomer gets the effect.
						if(!isSmokeActive) {
							if(isReady) {
								ActivateCloud();
							}
						} else {
							AttachCloudEffect(enemy);
						}
						break;
				}
			}
		}
	}
	
	/// <summary>
	/// CALTROPS and CLOUD_OF_SMOKE are the only abilities here whose effects last while an enemy
	/// stays in the area, so they are the only ones that detach on exit.
	/// </summary>
	public void RemoveTarget(EnemyUnit enemy) {
		if(enemiesInArea.Contains(enemy)) {
			enemiesInArea.Remove(enemy);
			switch((TowerAbilityIDs)ID) {
				case TowerAbilityIDs.CALTROPS:
					DetachCaltrops(enemy);
					break;
				
				case TowerAbilityIDs.CLOUD_OF_SMOKE:
					DetachCloudEffect(enemy);
					break;
			}
		}
	}
	
	/// <summary>
	/// Does nothing while ready. A CLOUD_OF_SMOKE cooldown starts only after its cloud ends, and no
	/// ability counts down during surrender. Example: a 5 s cooldown at a 0.02 s fixed step becomes
	/// ready after 250 steps.
	/// </summary>
	public void Cooldown() {
		if(!isReady) {
			if(ID!=(int)TowerAbilityIDs.CLOUD_OF_SMOKE || !isSmokeActive) {
				if(!MapManager.mm.surrenderToKrovans) {
					timer += Time.fixedDeltaTime;
					if(timer>=cooldownTime) {
						timer = 0;
						isReady = true;
						// Enemies that stayed in range get the next use at once, without waiting
						// for a new AddTarget.
						if(enemiesInArea.Count>0) {
							switch((TowerAbilityIDs)ID) {
								case TowerAbilityIDs.AIMING_HIGH: // Nothing
									break;
								case TowerAbilityIDs.BOILING_OIL:
									StartCoroutine(OilSplash());
									break;
								case TowerAbilityIDs.IRON_DISCIPLINE: // Nothing
									break;
								case TowerAbilityIDs.CLOUD_OF_SMOKE:
									ActivateCloud();
									break;
								case TowerAbilityIDs.NETS:
									PickNetTarget();
									break;
								case TowerAbilityIDs.HARPOON:
									ShootHarpoon(enemiesInArea[0]);
									break;
								case TowerAbilityIDs.CALTROPS: // Nothing
									
									break;
								case TowerAbilityIDs.BARRAGE_FIRE:
									// When several enemies are already present, the barrage starts
									// without delay; a single enemy gets the same 1 s wait as on
									// entry.
									if(enemiesInArea.Count>1) {
										StartCoroutine(PickBarrageTargets(0));
									} else {
										StartCoroutine(PickBarrageTargets(1f));
									}
									break;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Each getter needs the matching array to have been filled by the TowerAbilityStats setup
	/// method for this ability.
	/// </summary>
	public int Damage() {
		return core.damage[level-1];
	}
	
	public int DamagePerSecond() {
		return core.damagePerSecond[level-1];
	}
	
	public float Duration() {
		return core.duration[level-1];
	}
	
	/// <summary>
	/// Negates the stored value, so a speedMod of 0.3 is applied as -0.3.
	/// </summary>
	public float ModifierToSpeed() {
		return -core.speedMod[level-1];
	}
	
	public float Range() {
		return core.range[level-1];
	}
	
	public int CriticalChance() {
		return core.criticalChance[level-1];
	}
	
	public float CriticalMultiplier() {
		return core.criticalDamageModifier[level-1];
	}
	
	public int BarrageShots() {
		return core.shots[level-1];
	}
	
	public float BonusDamage() {
		return core.bonusDamage[level-1];
	}
	
	/// <summary>
	/// CRITICAL_HIT copies the tower's own collider scale. Area abilities scale with range: range
	/// 1.5 gives a 19.5 x 19.5 visual and a 195 x 40 x 150 collider.
	/// </summary>
	public void UpdateAreaOfEffect() {
		if(ID==(int)TowerAbilityIDs.CRITICAL_HIT) {
			areaCollider.transform.localScale = ownerTower.areaOfEffectColliderTransform.localScale;
		} else {
			if(core.areaEffect) {
				areaOfEffect.transform.localScale = new Vector3(13*Range(), 13*Range(), 1);
				areaCollider.transform.localScale = new Vector3(130*Range(),40, 100*Range());
			}
		}
	}
	
	public void RemoveAreaOfEffect() {
		areaCollider.SetActive(false);
		areaOfEffect.SetActive(false);
	}
	
	public void ActivateAreaOfEffect() {
		areaCollider.SetActive(true);
		areaOfEffect.SetActive(true);
	}
	
	/// <summary>
	/// Works only for area abilities, and toggles both the area object and its renderer.
	/// </summary>
	public void ShowArea() {
		if(core.areaEffect) {
			areaOfEffect.SetActive(true);
			areaRenderer.enabled = true;
		}
	}
	
	public void HideArea() {
		if(core.areaEffect) {
			areaOfEffect.SetActive(false);
			areaRenderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Random.Range(0, 100) returns 0 to 99. A chance of 20 plus a modifier of 5 is true for 25 of
	/// the 100 values, and a total of 100 or more always hits.
	/// </summary>
	public bool IsCritical() {
		if(UnityEngine.Random.Range(0, 100)<core.criticalChance[level-1]+(int)BattleModifiersManager._bmm.modifierToCriticalChance) {
			return true;
		} else {
			return false;
		}
	}
	
	/// <summary>
	/// The battle modifier is cast to int before it is added: damage 10, multiplier 1.5 and
	/// modifier 0.7 give (int)(10 * 1.5) = 15.
	/// </summary>
	public int CriticalDamage(int damage) {
		return (int)((float)damage*(CriticalMultiplier()+(int)BattleModifiersManager._bmm.modifierToCriticalMultiplier));
	}
	
	public void ShowCriticalHitIcon(Vector3 pos) {
		// Expects abilityEffect to hold a CriticalSkull, as created in the CRITICAL_HIT case.
		StartCoroutine(abilityEffect.GetComponent<CriticalSkull>().Activate(pos));
	}
	
	
	// CALTROPS
	
	public void AttachCaltrops(EnemyUnit enemy) {
		// Skips dead enemies and the unit named Krovan Steam Carriage. Each effect is stored in
		// enemy.caltropsEffects under this ability's instanceID, so several caltrop abilities can
		// affect one enemy and each removes only its own. Dictionary.Add throws if the key is
		// already present.
		if(!enemy.isDead && enemy != null && enemy.unitName!="Krovan Steam Carriage") {
			GameObject g_effect = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, enemy.unitTransform.position, Quaternion.identity);
			g_effect.transform.SetParent(enemy.unitTransform);
			EffectOnUnit effect = g_effect.GetComponent<EffectOnUnit>();
			
			effect.InitEffect(enemy, ownerTower, TowerAbilityIDs.CALTROPS);
			effect.sourceAbilityID = instanceID;
			
			enemy.caltropsEffects.Add(instanceID, effect);
			
			effect.continuousDamage = true;
			effect.hasDuration = false;
			effect.noSource = false;
			effect.castingTower = ownerTower;
			effect.damage = DamagePerSecond();
			effect.damageType = 0;
			effect.ApplyModifiers();
		}
	}
	
	/// <summary>
	/// The lookup by instanceID leaves another caltrop ability's effect on the same enemy in place.
	/// </summary>
	public void DetachCaltrops(EnemyUnit enemy) {
		if(enemy.caltropsEffects.ContainsKey(instanceID)) {
			EffectOnUnit effect = enemy.caltropsEffects[instanceID];
			if(effect!=null) {
				effect.RemoveModifiers();
				effect.RemoveEffect();
				enemy.caltropsEffects.Remove(instanceID);
			}
		}
	}
	
	public void DetachAllCaltrops() {
		foreach(EnemyUnit enemy in enemiesInArea) {
			DetachCaltrops(enemy);
		}
	}
	
	
	// POISON ARROWS

	public void GeneratePoisonPool() {
		// The pool starts with five instances. GetPoisonFromPool hands out the first inactive one
		// and adds one new instance when all are in use, so the pool only grows.
		poisonPool = new List<FlamePoisonVisuals>();
		
		for(int i=0;i<5;i++) {
			GameObject g_arrow = GameObject.Instantiate(TowerAbilitiesManager._manager.PA_Prefab);
			poisonPool.Add(g_arrow.GetComponent<FlamePoisonVisuals>());
		}
	}
	
	public FlamePoisonVisuals GetPoisonFromPool() {
		for(int i=0;i<poisonPool.Count;i++) {
			if(!poisonPool[i].isActive) {
				return poisonPool[i];
			}
		}
		
		GameObject g_arrow = Instantiate(TowerAbilitiesManager._manager.PA_Prefab);
		FlamePoisonVisuals poisonVisual = g_arrow.GetComponent<FlamePoisonVisuals>();
		poisonPool.Add(poisonVisual);
		
		return poisonVisual;
	}
	
	// FLAMING ARROWS
	
	public void GenerateFlamingPool() {
		flamesPool = new List<FlamePoisonVisuals>();
		
		for(int i=0;i<5;i++) {
			GameObject g_arrow = GameObject.Instantiate(TowerAbilitiesManager._manager.FA_Prefab);
			flamesPool.Add(g_arrow.GetComponent<FlamePoisonVisuals>());
		}
	}
	
	public FlamePoisonVisuals GetFlameFromPool() {
		for(int i=0;i<flamesPool.Count;i++) {
			if(!flamesPool[i].isActive) {
				return flamesPool[i];
			}
		}
		
		GameObject g_arrow = Instantiate(TowerAbilitiesManager._manager.FA_Prefab);
		FlamePoisonVisuals flameVisual = g_arrow.GetComponent<FlamePoisonVisuals>();
		flamesPool.Add(flameVisual);
		
		return flameVisual;
	}
	
	// NETS
	
	public void GenerateNetsPool() {
		// Uses the same scheme as the poison pool: five nets up front, and one more for each
		// request made while all are active.
		netsPool = new List<TowerNet>();
		
		for(int i=0;i<5;i++) {
			GameObject g_net = GameObject.Instantiate(TowerAbilitiesManager._manager.N_Prefab);
			netsPool.Add(g_net.GetComponent<TowerNet>());
		}
	}
	
	public TowerNet GetNetFromPool() {
		for(int i=0;i<netsPool.Count;i++) {
			if(!netsPool[i].isActive) {
				return netsPool[i];
			}
		}
		
		GameObject g_net = Instantiate(TowerAbilitiesManager._manager.N_Prefab);
		TowerNet towerNet = g_net.GetComponent<TowerNet>();
		netsPool.Add(towerNet);
		
		return towerNet;
	}
	
	public void PickNetTarget() {
		if(enemiesInArea.Count>0) {
			foreach(EnemyUnit enemy in enemiesInArea) {
				// Nets the first listed enemy that is not already entangled and is not one of the
				// two named units. If no enemy qualifies, nothing is thrown and isReady stays
				// true.
				if(!enemy.isEntangled && enemy.unitName!="Krovan Steam Carriage" && enemy.unitName!="Krovan Paddle Boat") {
					ThrowNet(enemy);
					return;
				}
			}
		}
	}
	
	public void ThrowNet(EnemyUnit target) {
		// isReady is cleared before the net launches, which starts the cooldown.
		isReady = false;
		
		TowerNet newNet = GetNetFromPool();
		newNet.Activate(ownerTower, target, TowerAbilityIDs.NETS);
	}
	
	// BOILING OIL
	
	public void GenerateOilPool() {
		// Starts with ten oil visuals and grows like the other pools.
		oilPool = new List<FlamePoisonVisuals>();
		
		for(int i=0;i<10;i++) {
			GameObject g_arrow = GameObject.Instantiate(TowerAbilitiesManager._manager.BO_Effect_Prefab);
			oilPool.Add(g_arrow.GetComponent<FlamePoisonVisuals>());
		}
	}
	
	public FlamePoisonVisuals GetOilFromPool() {
		for(int i=0;i<oilPool.Count;i++) {
			if(!oilPool[i].isActive) {
				return oilPool[i];
			}
		}
		
		GameObject g_arrow = Instantiate(TowerAbilitiesManager._manager.BO_Effect_Prefab);
		FlamePoisonVisuals oilVisual = g_arrow.GetComponent<FlamePoisonVisuals>();
		oilPool.Add(oilVisual);
		
		return oilVisual;
	}
	
	/// <summary>
	/// Timeline: the effect turns on and the cooldown starts at once; enemies present after 1 s are
	/// oiled; the effect turns off 3 s later.
	/// </summary>
	public IEnumerator OilSplash() {
		abilityEffect.SetActive(true);
		oilActivate = true;
		isReady = false;
		
		yield return new WaitForSeconds(1f);

		foreach(EnemyUnit enemy in enemiesInArea) {
			AttachOil(enemy);
		}
		
		yield return new WaitForSeconds(3f);
		abilityEffect.SetActive(false);
		oilActivate = false;
	}
	
	public void AttachOil(EnemyUnit enemy) {
		// An enemy without oil gets a new effect plus instant damage. An enemy already oiled only
		// has its existing oiledEffect refreshed and takes no further damage.
		if(!enemy.isDead && enemy !=null) {
			if(!enemy.isOiled) {
				GameObject g_effect = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, enemy.unitTransform.position, Quaternion.identity);
				g_effect.transform.SetParent(enemy.unitTransform);
				EffectOnUnit effect = g_effect.GetComponent<EffectOnUnit>();

				effect.InitEffect(enemy, ownerTower, TowerAbilityIDs.BOILING_OIL);
			
				effect.continuousDamage = false;
				effect.hasDuration = true;
				effect.noSource = true;
				effect.speedModifier = ModifierToSpeed();
				effect.duration = Duration();
				effect.ApplyModifiers();
				
				// The fire bonus scales the hit and rounds up: damage 20 with bonusFireDamage 0.1
				// gives 22.
				enemy.DealDamage(Mathf.CeilToInt(Damage()*(1f+BattleModifiersManager._bmm.bonusFireDamage)),1,0);
			} else {
				if(enemy.oiledEffect != null) {
					enemy.oiledEffect.UpdateEffect(ownerTower, TowerAbilityIDs.BOILING_OIL);
				}
			}
		}
	}
	
	// CLOUD OF SMOKE
	
	void CloudofSmokeTimer() {
		// Runs whatever the tower's state is. Once the duration has passed the cloud is removed,
		// and Cooldown can start counting.
		if(isSmokeActive) {
			smokeTimer+=Time.fixedDeltaTime;
			if(smokeTimer>=smokeDuration) {
				DeactivateCloud();
			}
		}
	}
	
	/// <summary>
	/// Because isReady is cleared while isSmokeActive is set, Cooldown stays paused until
	/// DeactivateCloud.
	/// </summary>
	public void ActivateCloud() {
		abilityEffect.SetActive(true);
		
		isReady = false;
		isSmokeActive = true;
		
		foreach(EnemyUnit enemy in enemiesInArea) {
			AttachCloudEffect(enemy);
		}
	}
	
	public void DeactivateCloud() {
		abilityEffect.SetActive(false);
		isSmokeActive = false;
		smokeTimer = 0;
		
		foreach(EnemyUnit enemy in enemiesInArea) {
			DetachCloudEffect(enemy);
		}
	}
	
	public void AttachCloudEffect(EnemyUnit enemy) {
		// An enemy already in smoke does not get a second effect.
		if(!enemy.isDead && enemy != null && !enemy.isInSmoke) {
			GameObject g_effect = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, enemy.unitTransform.position, Quaternion.identity);
			g_effect.transform.SetParent(enemy.unitTransform);
			EffectOnUnit effect = g_effect.GetComponent<EffectOnUnit>();

			effect.InitEffect(enemy, ownerTower, TowerAbilityIDs.CLOUD_OF_SMOKE);
			
			effect.continuousDamage = true;
			effect.castingTower = ownerTower;
			effect.speedModifier = ModifierToSpeed();
			effect.damage = DamagePerSecond();
			effect.ApplyModifiers();
		}
	}
	
	public void DetachCloudEffect(EnemyUnit enemy) {
		// Works from the enemy's own isInSmoke flag and smokeEffect, not from this ability's
		// instanceID, so it removes whatever smoke effect the enemy carries.
		if(enemy.isInSmoke) {
			EffectOnUnit effect = enemy.smokeEffect;
			if(effect!=null) {
				effect.RemoveModifiers();
				effect.RemoveEffect();
				enemy.isInSmoke = false;
				enemy.smokeEffect = null;
			}
		}
	}
	
	public void DetachAllCloudEffects() {
		foreach(EnemyUnit enemy in enemiesInArea) {
			DetachCloudEffect(enemy);
		}
	}
	
	// BARRAGE FIRE
	
	public IEnumerator PickBarrageTargets(float delay) {
		isReady = false;
		while(SpeedManager._sm.isPaused) {
			yield return null;
		}
		yield return new WaitForSeconds(delay);
		barrageFireTargets = new List<EnemyUnit>();
		
		int shots = BarrageShots();
		int loopCount = 0;
		
		for(int i=0;i<BarrageShots();i++) {
			loopCount++;
			// loopCount caps the loop at 100 passes. This also ends the loop when enemiesInArea is
			// empty, where the index reset would otherwise repeat forever.
			if(loopCount>=100 || shots<=0) {
				break;
			}
			
			// Once the list runs out, the index restarts at 0 so targets repeat. With 5 shots and
			// enemies A and B the result is A, B, A, B, A.
			if(i<enemiesInArea.Count) {
				barrageFireTargets.Add(enemiesInArea[i]);
				shots--;
			} else {
				i = -1;
			}
		}
		
		ShootBarrageShots();
	}
	
	public void ShootBarrageShots() {
		float delay = 0;
		// Each live target is shot 0.2 s after the one before: five targets fire at 0, 0.2, 0.4,
		// 0.6 and 0.8 s. Dead or destroyed targets are skipped and add no delay.
		foreach(EnemyUnit enemy in barrageFireTargets) {
			if(enemy!=null && !enemy.isDead) {
				StartCoroutine(ShootBarrageTarget(enemy, delay));
				delay += 0.2f;
			}
		}
		
		isReady = false;
	}
	
	public IEnumerator ShootBarrageTarget(EnemyUnit enemy, float delay) {
		// Pause, surrender and the target's state are checked again after the wait, since any of
		// them may have changed.
		while(SpeedManager._sm.isPaused) {
			yield return null;
		}
		yield return new WaitForSeconds(delay);
		if(!MapManager.mm.surrenderToKrovans) {
			if(enemy!=null && !enemy.isDead) {
				ownerTower.Shoot(enemy);
			}
		}
	}
	
	// HARPOON
	
	public void InitHarpoon() {
		GameObject g_thrower = GameObject.Instantiate(TowerAbilitiesManager._manager.H_Harpoon_Prefab);
		harpoonScript = g_thrower.GetComponent<Harpoon>();
		
		harpoonScript.InitHarpoon(ownerTower, abilityProp.transform.position, Damage());
	}
	
	public void ShootHarpoon(EnemyUnit target) {
		// Only targets whose unitType is 'F' are harpooned; this ability ignores all others.
		if(target.unitType=='F') {
			harpoonScript.ShootHarpoon(target);
		}
	}
	
	public Harpoon harpoonScript;
}
