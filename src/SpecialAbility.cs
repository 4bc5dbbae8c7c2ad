/*
 * Runs one special ability for its tower. InitAbility picks the behavior from a letter and copies
 * the matching Ability values. It either scales the trigger and area transforms to the ability's
 * range or destroys them. Trigger callbacks keep enemiesInSpecialArea current, and for Caltrops
 * and Cloud of Smoke they also keep a PersonalTimer list aligned with it by index. FixedUpdate
 * drives Caltrops, Smoke, Oil, Nets and Barrage Fire each physics step by comparing abilityName to
 * fixed strings. Critical works only through IsCritical, CriticalDamage and ShowCriticalHitIcon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class SpecialAbility : MonoBehaviour
{
	public string abilityName;
	public char code;
	public TowerManager ownerTower;

	/// <summary>
	/// Countdown between Boiling Oil splashes, refilled to oilFireRate.
	/// </summary>
	public float timer;
	/// <summary>
	/// Shared by Boiling Oil, Nets and Barrage Fire: true while that ability waits on its own
	/// countdown before acting again.
	/// </summary>
	public bool reloading;

	/// <summary>
	/// Range indicator. SetRange scales and hides it, ShowArea and HideArea toggle it, and
	/// DropAreaOfEffect destroys it.
	/// </summary>
	public Transform areaTransform;
	/// <summary>
	/// Trigger volume whose enter and exit calls feed enemiesInSpecialArea. For Cloud of Smoke it
	/// is switched off whenever the cloud is not fully visible.
	/// </summary>
	public Transform colliderTransform;

	//InitAbility
	bool coolDown; //do ability just one tiem per tower or set COOLDOWN after use each ability
	int goldCost = 0;
	public bool onShootingOnly;

	//Caltrops
	GameObject areaCollider;
	GameObject areaGraphics;
	GameObject oilSprite;
	GameObject caltropsSprite;

	//Critical
	float criticalChance;
	public float criticalDamageModifier;
	GameObject criticalGraphics;

	//Caltrops
	float rangeCaltrops;
	float damageCaltrops;
	int numberCaltrops;
	float damageCaltropsTime;
	GameObject caltropsGraphics;

	//Nets
	float rangeNets;
	float netsSpeedMod;
	float netsDuration;
	float netsFireRate;
	GameObject netObject;
	GameObject netInst;
	float netTimer;

	//Harpoon
	float harpoonDamage;
	float harpoonRange;
	float harpoonDuration;
	float harpoonReload;

	//Barrage Fire
	int barrageShots;
	float barrageReloadTimer;
	/// <summary>
	/// Full Barrage Fire reload period; barrageReloadTimer counts down from it.
	/// </summary>
	float barrageRate;
	float damageBarrage;

	int damageTypeBarrage;

	GameObject arrow;
	/// <summary>
	/// Gap in seconds between arrows of one volley, copied into burstTimer after each arrow.
	/// </summary>
	float timerBetweenArrows;
	float burstTimer;
	bool reloadingBetweenArrows;
	/// <summary>
	/// Barrage phases: loadingTargets while the queue is filled, shootingPhase while it is fired.
	/// When both are false, a new volley starts by counting targets.
	/// </summary>
	bool loadingTargets;
	bool shootingPhase;
	int currentArrow;

	/// <summary>
	/// Enemies queued for a volley. One enemy appears several times when fewer enemies than shots
	/// are in range.
	/// </summary>
	List<GameObject> enemyTargets;
	public List<GameObject> barrageArrows;
	List<Arrow> arrowsScripts;

	/// <summary>
	/// Volley loading counts: targets is the number of enemies in range, tempShots the shots still
	/// to assign or fire, and rest the shots left after a pass.
	/// </summary>
	int targets;
	int rest;
	int tempShots;

	//Cloud of Smoke
	float smokeDuration;
	float smokeDurationTimer;
	float smokeSpeedMod;
	float smokeDamage;
	/// <summary>
	/// Period of each enemy's PersonalTimer in the cloud, filled from setSmoke's rate argument.
	/// </summary>
	float smokeDamageTimer;
	/// <summary>
	/// Hidden time between clouds, filled from setSmoke's reload argument.
	/// </summary>
	float smokeRate;
	float smokeReloadTimer;
	float smokeRange;

	/// <summary>
	/// smokeVisible changes only when a fade ends, while smokeActive flips as soon as a fade
	/// starts. SmokeUpdate uses the pair to tell the phases apart.
	/// </summary>
	bool smokeActive;
	bool smokeVisible;
	bool fadingInSmoke;
	bool fadingOutSmoke;
	/// <summary>
	/// Runs from 1 to 0 during either fade and drives the sprite alpha.
	/// </summary>
	float smokeFadeTimer;

	GameObject smokeGraphics;
	GameObject instSmokeGraphics;

	//Boiling Oil
	float oilDamage;
	float oilRange;
	float oilFireRate;
	bool oilSetFire;
	float fireDamage;
	float fireDuration;

	//Poison Arrows
	public float poisonDamage;
	public float poisonDuration;
	public float poisonDamageRate;

	//Flaming Arrows
	public float flamingDamage;
	public float flamingDuration;
	public float flamingDamageRate;
	public float diminishingRate;

	//Lists
	public List<GameObject> enemiesInSpecialArea;
	/// <summary>
	/// For Caltrops and Cloud of Smoke, entry i is the damage timer of enemiesInSpecialArea[i].
	/// Every add and removal touches both lists at the same index.
	/// </summary>
	public List<PersonalTimer> enemiesTimers;

	public char spAbId;

	//Critical Skill
	public void setCritical(int chance, float modifier){
		criticalChance = chance;
		criticalDamageModifier = modifier;
		DropAreaOfEffect();
		criticalGraphics = Resources.Load ("Buildings/Critical") as GameObject;
		onShootingOnly = true;
	}

	/// <summary>
	/// Random.Range with int bounds returns 0 to 99, so chance 20 plus modifier 5 succeeds on 25 of
	/// 100 values; a total of 100 or more always hits.
	/// </summary>
	public bool IsCritical(){
		if (UnityEngine.Random.Range (0, 100) < criticalChance + BattleModifiersManager._bmm.modifierToCriticalChance) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Multiplies and truncates: damage 30 with 1.5 plus 0.25 gives 52.5, returned as 52.
	/// </summary>
	public int CriticalDamage(int damage){
		return (int)(damage * (criticalDamageModifier + BattleModifiersManager._bmm.modifierToCriticalMultiplier));
	}

	public void ShowCriticalHitIcon(Vector3 pos){
		// The icon is destroyed after one second.
		Destroy (Instantiate (criticalGraphics, pos, Quaternion.identity),1f);
	}

	//Caltrops
	public void setCaltrops(float range, float damage, int number, float restoreTime){
		rangeCaltrops = range;
		damageCaltrops = damage;
		numberCaltrops = number;
		damageCaltropsTime = restoreTime;
		SetRange (rangeCaltrops);
		caltropsSprite = Resources.Load ("Buildings/SpecialAbilities/CaltropsArea") as GameObject;
		GameObject ins = Instantiate (caltropsSprite, this.transform.position, Quaternion.identity);
		ins.transform.parent = this.transform;
		ins.transform.localPosition = new Vector3 (-7f, -17f, 0f);
		enemiesTimers = new List<PersonalTimer> ();
		onShootingOnly = false;
	}

	//Nets
	public void setNets(float range, float speedMod, float duration, float rate){
		rangeNets = range;
		netsSpeedMod = speedMod;
		netsDuration = duration;
		netsFireRate = rate;
		SetRange (rangeNets);
		netObject = Resources.Load ("Buildings/SpecialAbilities/Net") as GameObject;
		netTimer = netsFireRate;
		onShootingOnly = false;
	}

	//Harpoon
	public void setHarpoon(float damage, float range, float duration, float reload){
		harpoonRange = range;
		DropAreaOfEffect ();
		harpoonDamage = damage;
		harpoonDuration = duration;
		harpoonReload = reload;
		onShootingOnly = false;
	}

	//Barrage Fire
	public void setBarrage(int shots, float reloadTimer, int type){
		barrageShots = shots;
		barrageRate = reloadTimer;
		barrageReloadTimer = barrageRate;
		damageTypeBarrage = type;
		onShootingOnly = false;
		reloading = false;
		DropAreaOfEffect ();
		arrow = Resources.Load ("BattleMaps/Projectiles/Arrow") as GameObject;
		timerBetweenArrows = 0.15f;
		reloadingBetweenArrows = false;
		loadingTargets = false;
		shootingPhase = false;
		enemyTargets = new List<GameObject> ();
		barrageArrows = new List<GameObject> ();
		arrowsScripts = new List<Arrow> ();
		currentArrow = 0;
		burstTimer = timerBetweenArrows;
		targets = 0;
	}

	//Cloud of Smoke
	public void setSmoke(float duration, float speedMod, float rate, float reload, float range, float damage){
		smokeDuration = duration;
		smokeSpeedMod = speedMod;
		smokeDamageTimer = rate;
		smokeDamage = damage;
		smokeRate = reload;
		smokeRange = range;
		SetRange (smokeRange);
		smokeGraphics = Resources.Load ("Buildings/SpecialAbilities/" + "CloudSmoke") as GameObject;
		instSmokeGraphics = Instantiate (smokeGraphics, this.transform.position, Quaternion.identity);
		instSmokeGraphics.transform.parent = this.transform;
		instSmokeGraphics.transform.localPosition = new Vector3 (0f, 70f, ownerTower.towerSprite.transform.position.y-20f-286f);
		reloading = false;
		smokeActive = true;
		smokeVisible = false;
		fadingInSmoke = true;
		fadingOutSmoke = false;
		smokeFadeTimer = 1f;
		smokeReloadTimer = smokeRate;
		smokeDurationTimer = smokeDuration;
		colliderTransform.gameObject.SetActive (false);
		enemiesTimers = new List<PersonalTimer> ();
	}

	/// <summary>
	/// The timer falls at 0.7 per second, so a fade-in takes about 1.43 s. At zero the cloud is
	/// visible, its collider turns on and the duration countdown restarts.
	/// </summary>
	public void FadeInSmoke()
	{
		smokeActive = true;
		if (!smokeVisible) {
			smokeFadeTimer -= Time.fixedDeltaTime*0.7f;
			if (smokeFadeTimer <= 0f) {
				smokeVisible = true;
				fadingInSmoke = false;
				colliderTransform.gameObject.SetActive (true);
				smokeDurationTimer = smokeDuration;
			}
			// Mathf.Lerp clamps its third argument to 0..1, so newAlpha equals the clamped timer,
			// and alpha 1 minus it rises from 0 to 1.
			float newAlpha = Mathf.Lerp (0f, 1f, smokeFadeTimer);
			SpriteRenderer tempSprite = instSmokeGraphics.GetComponent<SpriteRenderer> ();
			Color color = new Color (1f,1f,1f,1f-newAlpha);
			tempSprite.color = color;
		}
	}
	/// <summary>
	/// Fades over one second. Clearing smokeActive first stops SmokeUpdate from counting duration
	/// during the fade.
	/// </summary>
	public void FadeOutSmoke()
	{
		smokeActive = false;	
		if (smokeVisible) {
			smokeFadeTimer -= Time.fixedDeltaTime;
			if (smokeFadeTimer <= 0f) {
				smokeVisible = false;
				fadingOutSmoke = false;
				// Disabling the collider does not fire OnTriggerExit in Unity, so enemies listed
				// when the cloud vanishes get their speed back and are dropped here.
				colliderTransform.gameObject.SetActive (false);
				for (int i = 0; i < enemiesInSpecialArea.Count; i++) {
					if (enemiesInSpecialArea [i] != null) {
						enemiesInSpecialArea [i].GetComponent<EnemyUnit> ().modSpeed += smokeSpeedMod;
					}
				}
				enemiesInSpecialArea.Clear ();
				enemiesTimers.Clear ();
				// Starts the hidden period that SmokeUpdate counts before the next fade-in.
				smokeReloadTimer = smokeRate;
			}
			float newAlpha = Mathf.Lerp (0f, 1f, smokeFadeTimer);
			SpriteRenderer tempSprite = instSmokeGraphics.GetComponent<SpriteRenderer> ();
			Color color = new Color (1f,1f,1f,newAlpha); //descreases towards zero
			tempSprite.color = color;
		}
	}

	/// <summary>
	/// Visible and active counts the duration, then starts a fade-out; hidden and inactive counts
	/// the reload, then starts a fade-in; during either fade neither runs. With duration 5 and
	/// reload 8, a cycle is about 1.43 s in, 5 s up, 1 s out and 8 s hidden.
	/// </summary>
	public void SmokeUpdate()
	{
		if (smokeVisible) {
			if (smokeActive) {
				if (SmokeDurationTimer()) {
					fadingOutSmoke = true;
					fadingInSmoke = false;
					smokeFadeTimer = 1f;
				}
			}
		} else {
			if (!smokeActive) {
				if (SmokeReloadTimer()) {
					fadingInSmoke = true;
					fadingOutSmoke = false;
					smokeFadeTimer = 1f;
				}
			}
		}
	}

	/// <summary>
	/// Does not refill itself; FadeInSmoke refills it when the next cloud appears.
	/// </summary>
	public bool SmokeDurationTimer()
	{
		smokeDurationTimer -= Time.fixedDeltaTime;
		if (smokeDurationTimer <= 0f)
			return true;
		return false;
	}

	/// <summary>
	/// Refilled by FadeOutSmoke when a cloud disappears.
	/// </summary>
	public bool SmokeReloadTimer()
	{
		smokeReloadTimer -= Time.fixedDeltaTime;
		if (smokeReloadTimer <= 0f)
			return true;
		return false;
	}

	//Boiling Oil
	public void setOil(float damage, float range, float rate, bool setFire, float fireDamage, float duration){
		oilDamage = damage;
		oilRange = range;
		oilFireRate = rate;
		oilSetFire = setFire;
		this.fireDamage = fireDamage;
		fireDuration = duration;
		SetRange (oilRange);
		oilSprite = Resources.Load ("Buildings/SpecialAbilities/BoilingOil") as GameObject;
		timer = oilFireRate;
		reloading = false;
	}

	//Poison Arrows
	public void setPoison(float damage, float duration, float rate){
		poisonDamage = damage;
		poisonDuration = duration;
		poisonDamageRate = rate;
		DropAreaOfEffect ();
	}

	//Flaming Arrows
	public void setFlaming(float damage, float duration, float rate, float dim){
		flamingDamage = damage;
		flamingDuration = duration;
		flamingDamageRate = rate;
		diminishingRate = dim;
		DropAreaOfEffect ();
	}

	/// <summary>
	/// Multiplies the current scales, so range 3 on unit scale gives 3, and a second call with 3
	/// would give 9; the area starts hidden.
	/// </summary>
	public void SetRange(float range){
		colliderTransform.localScale *= range;
		areaTransform.localScale *= range;
		HideArea ();
	}

	/// <summary>
	/// After Destroy takes effect, Unity's null comparison makes both transforms test as null,
	/// which the trigger callbacks and ShowArea/HideArea check.
	/// </summary>
	public void DropAreaOfEffect(){
		Destroy (areaTransform.gameObject);
		Destroy (colliderTransform.gameObject);
	}

	/// <summary>
	/// The names set here must match the strings compared in the trigger callbacks and FixedUpdate
	/// exactly. Letters D, K and L set only a name or the tower's moral protection flag, and
	/// unknown letters leave abilityName as it was. Barrage Fire grows the tower's arrow pool by
	/// its shot count because volleys use ShootFromPool.
	/// </summary>
	public void InitAbility(char ability, TowerManager tower, Ability spAb){
		coolDown = spAb.coolDown;
		goldCost = spAb.goldCost;

		ownerTower = tower;
		spAbId = ability;
		enemiesInSpecialArea = new List<GameObject> ();
		switch (ability) {
			//case for every ability
		case 'A':
			abilityName = "Critical";
			setCritical (spAb.criticalChance, spAb.criticalDamageModifier);
			break;
		case 'B':
			abilityName = "Caltrops";
			setCaltrops (spAb.rangeCaltrops, spAb.damageCaltrops, spAb.numberCaltrops, spAb.damageCaltropsTime);
			break;
		case 'C':
			abilityName = "Nets";
			setNets (spAb.rangeNets, spAb.netsSpeedMod, spAb.netsDuration, spAb.netsFireRate);
			break;
		case 'D':
			abilityName = "Hunter";
			break;
		case 'E':
			abilityName = "Harpoon";
			setHarpoon (spAb.harpoonDamage, spAb.harpoonRange, spAb.harpoonDuration, spAb.harpoonReload);
			break;
		case 'F':
			abilityName = "Barrage Fire";
			setBarrage (spAb.barrageShots, spAb.barrageReloadTimer,tower.damageType);
			tower.GrowArrowsPool (spAb.barrageShots);
			break;
		case 'G':
			abilityName = "Cloud of Smoke";
			setSmoke (spAb.smokeDuration, spAb.smokeSpeedMod, spAb.smokeDamageRate, spAb.smokeReloadTimer, spAb.smokeRange, spAb.smokeDamage);
			break;
		case 'H':
			abilityName = "Boiling Oil";
			setOil (spAb.oilDamage, spAb.oilRange, spAb.oilFireRate, spAb.oilSetFire, spAb.fireDamage, spAb.fireDuration);
			break;
		case 'I':
			abilityName = "Poison Arrows";
			setPoison (spAb.poisonDamage, spAb.poisonDuration, spAb.poisonDamageRate);
			break;
		case 'J':
			abilityName = "Flaming Arrows";
			setFlaming (spAb.flamingDamage, spAb.flamingDuration, spAb.flamingDamageRate, spAb.diminishingRate);
			break;
		case 'K':
			abilityName = "Dog Kennels";
			break;
		case 'L':
			abilityName = "Iron Discipline";
			tower.hasMoralProtection = true;
			break;
		default:
			break;
		}
	}

	public void ShowArea()
	{
		if (areaTransform != null) {
			areaTransform.gameObject.SetActive(true);
		}
	}

	public void HideArea()
	{
		if (areaTransform != null) {
			areaTransform.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Ignored once colliderTransform is destroyed. Caltrops takes only Enemy, Smoke only
	/// FlyingEnemy, Oil Enemy and WaterEnemy, and Nets all three tags. Contains keeps an enemy from
	/// being listed or timed twice.
	/// </summary>
	public void OnTriggerEnter(Collider col) {

		if (colliderTransform != null) {
			var tag = col.gameObject.tag;

			if (abilityName == "Caltrops") {
				if (tag == "Enemy") {
					if (!enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Add (col.transform.root.gameObject);
						PersonalTimer newTimer = new PersonalTimer (damageCaltropsTime);
						enemiesTimers.Add (newTimer);
					}
				}
			}

			if (abilityName == "Cloud of Smoke") {
				if (tag == "FlyingEnemy") {
					if (!enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Add (col.transform.root.gameObject);
						//instance new enemies timer for that enemy
						PersonalTimer newTimer = new PersonalTimer (smokeDamageTimer);
						enemiesTimers.Add (newTimer);
						// The slow is undone on exit or when the cloud fades out.
						col.transform.root.gameObject.GetComponent<EnemyUnit> ().modSpeed -= smokeSpeedMod;
					}
				}
			}

			if (abilityName == "Boiling Oil") {
				if (tag == "Enemy" || tag == "WaterEnemy") {
					if (!enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Add (col.transform.root.gameObject);
					}
				}
			}

			if (abilityName == "Nets") {
				if (tag == "Enemy" || tag == "WaterEnemy" || tag == "FlyingEnemy") {
					if (!enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Add (col.transform.root.gameObject);
					}
				}
			}
		}
	}

	public void OnTriggerExit(Collider col) {

		if (colliderTransform != null) {
			var tag = col.gameObject.tag;

			if (abilityName == "Caltrops") {
				if (tag == "Enemy" && enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
					// The index is read before Remove so the timer at the same position goes with
					// its enemy.
					int index = enemiesInSpecialArea.IndexOf (col.transform.root.gameObject);
					enemiesTimers.RemoveAt (index);
					enemiesTimers.TrimExcess ();
					enemiesInSpecialArea.Remove (col.transform.root.gameObject);
					enemiesInSpecialArea.TrimExcess ();
				}
			}

			if (abilityName == "Cloud of Smoke") {
				if (tag == "FlyingEnemy" && enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
					//Remove enemies timer for that enemy
					int index = enemiesInSpecialArea.IndexOf (col.transform.root.gameObject);
					col.transform.root.gameObject.GetComponent<EnemyUnit> ().modSpeed += smokeSpeedMod;

					enemiesTimers.RemoveAt (index);
					enemiesTimers.TrimExcess ();
					enemiesInSpecialArea.Remove (col.transform.root.gameObject);
					enemiesInSpecialArea.TrimExcess ();
				}
			}

			if (abilityName == "Boiling Oil") {
				if (tag == "Enemy" || tag == "WaterEnemy") {
					if (enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Remove (col.transform.root.gameObject);
						enemiesInSpecialArea.TrimExcess ();
					}
				}
			}

			if (abilityName == "Nets") {
				if (tag == "Enemy" || tag == "WaterEnemy" || tag == "FlyingEnemy") {
					if (enemiesInSpecialArea.Contains (col.transform.root.gameObject)) {
						enemiesInSpecialArea.Remove (col.transform.root.gameObject);
						enemiesInSpecialArea.TrimExcess ();
					}
				}
			}
		}
	}

	/// <summary>
	/// Abilities flagged onShootingOnly, such as Critical, do nothing here.
	/// </summary>
	void FixedUpdate() {

		if (onShootingOnly != true) {

			//Caltrops
			if (abilityName == "Caltrops") {
				if (enemiesInSpecialArea.Count > 0) {
					for (int i = 0; i < enemiesInSpecialArea.Count; i++) {
						GameObject enemy = enemiesInSpecialArea [i];
						if (enemy != null) {
							// Damage comes only when this enemy's own timer reports ready. A false
							// return from DealDamage counts as a kill and credits the tower with
							// the kill and the enemy's experience value.
							if (enemiesTimers [i].upTimer (1f)) {
								if (!enemy.GetComponent<EnemyUnit> ().DealDamage (damageCaltrops, 0,0f)) {
									ownerTower.AddKill ();
									ownerTower.experience += enemy.GetComponent<EnemyUnit>().unitExpValue;
									enemiesInSpecialArea.Remove (enemy.transform.root.gameObject);
									enemiesTimers.RemoveAt (i);
									enemiesTimers.TrimExcess ();
									enemiesInSpecialArea.TrimExcess ();
								}
							}
						} else {
							// An entry that tests null, such as a destroyed enemy, is dropped from
							// both lists at the same index.
							enemiesTimers.RemoveAt (i);
							enemiesTimers.TrimExcess ();
							enemiesInSpecialArea.RemoveAt (i);
							enemiesInSpecialArea.TrimExcess ();
						}
					}
				}
			}
			//Cloud of Smoke

			if (abilityName == "Cloud of Smoke") {
				SmokeUpdate ();
				if (fadingInSmoke)
					FadeInSmoke ();
				if (fadingOutSmoke)
					FadeOutSmoke ();
				if (enemiesInSpecialArea.Count > 0) {
					for (int i = 0; i < enemiesInSpecialArea.Count; i++) {
						GameObject enemy = enemiesInSpecialArea [i];
						if (enemy != null) {
							// Same per-enemy pattern as Caltrops, using smokeDamage.
							if (enemiesTimers [i].upTimer (1f)) {
								if (!enemy.GetComponent<EnemyUnit> ().DealDamage (smokeDamage, 0,0f)) {
									ownerTower.AddKill ();
									ownerTower.experience += enemy.GetComponent<EnemyUnit>().unitExpValue;
									enemiesInSpecialArea.Remove (enemy.transform.root.gameObject);
									enemiesTimers.RemoveAt (i);
									enemiesTimers.TrimExcess ();
									enemiesInSpecialArea.TrimExcess ();
								}
							}
						} else {
							enemiesTimers.RemoveAt (i);
							enemiesTimers.TrimExcess ();
							enemiesInSpecialArea.RemoveAt (i);
							enemiesInSpecialArea.TrimExcess ();
						}
					}
				}
			}

			//Boiling Oil
			if (abilityName == "Boiling Oil") {
				if (!reloading) {
					if (enemiesInSpecialArea.Count > 0) {
						// The splash sprite lives 2 s; reloading is set before the loop, so one
						// splash hits each listed enemy once.
						Destroy (Instantiate (oilSprite, this.transform.position, Quaternion.identity), 2f);
						reloading = true;
						// Walks backwards so removing the current entry does not shift entries not
						// yet visited.
						for (int i = enemiesInSpecialArea.Count - 1; i >= 0; i--) {
							GameObject enemy = enemiesInSpecialArea [i];
							if (enemy != null) {
								if (!enemy.GetComponent<EnemyUnit> ().DealDamage (oilDamage, 0,0f)) {
									ownerTower.AddKill ();
									ownerTower.experience += enemy.GetComponent<EnemyUnit>().unitExpValue;
									enemiesInSpecialArea.Remove (enemy.transform.root.gameObject);
									enemiesInSpecialArea.TrimExcess ();
								}

							} else {
								enemiesInSpecialArea.RemoveAt (i);
								enemiesInSpecialArea.TrimExcess ();
							}

						}
					}
				} else {
					// With oilFireRate 3, the next splash comes at least 3 s after this one.
					timer -= Time.fixedDeltaTime;
					if (timer <= 0) {
						reloading = false;
						timer = oilFireRate;
					}
				}
			}

			//Nets
			if (abilityName == "Nets") {
				if (!reloading) {
					// Each throw nets only the first listed enemy.
					if (enemiesInSpecialArea.Count > 0 && enemiesInSpecialArea [0] != null) {
						GameObject target = enemiesInSpecialArea [0];
						Transform targetTransform = null;
						SpriteRenderer targetSprite = target.GetComponentInChildren<SpriteRenderer> ();
						// The net attaches to the child named Target; if several match, the last
						// one found wins.
						Transform[] transList = target.GetComponentsInChildren<Transform> ();
						foreach (Transform trans in transList) {
							if (trans.name == "Target") {
								targetTransform = trans;
							}
						}
						netInst = Instantiate (netObject, new Vector3 (this.transform.position.x, this.transform.position.y + 10f, 0f), Quaternion.identity);
						netInst.GetComponent<Net> ().AttachToEnemy (targetTransform, targetSprite.gameObject.transform, target.GetComponent<EnemyUnit> (), 1f, 150f, netsDuration, netsSpeedMod);
						// Removal keeps the target from being netted again until it leaves and
						// re-enters the trigger.
						enemiesInSpecialArea.RemoveAt (0);
						enemiesInSpecialArea.TrimExcess ();
						reloading = true;
					}
				} else {
					netTimer -= Time.fixedDeltaTime;
					if (netTimer <= 0) {
						reloading = false;
						netTimer = netsFireRate;
					}
				}
			}

			//Barrage Fire
			if (abilityName == "Barrage Fire") {
				// Phases run only while not reloading and the tower has enemies in range.
				if (!reloading && ownerTower.enemiesInRange.Count > 0) {
					if (!loadingTargets && !shootingPhase) {
						//targets
						targets = ownerTower.enemiesInRange.Count;
						tempShots = barrageShots;
						loadingTargets = true;
					} else {
						if (!shootingPhase) {
							//fill decks
							targets = ownerTower.enemiesInRange.Count;
							if (targets > 0) {
								// With at least as many enemies as shots, the first barrageShots
								// enemies in range get one arrow each.
								if (targets >= barrageShots) {
									for (int i = 0; i < barrageShots; i++) {
										if (ownerTower.enemiesInRange [i] != null) {
											enemyTargets.Add (ownerTower.enemiesInRange [i].gameObject);
										}
									}
									loadingTargets = false;
									shootingPhase = true;
									tempShots = barrageShots;
								} else {
									// Each pass queues every enemy once. With 4 shots and 2
									// enemies: rest 2, tempShots 2; next step rest 0, tempShots 0,
									// the queue holds 4 entries, and shooting begins with
									// tempShots back at 4.
									rest = tempShots - targets;
									if (rest < 0) {
										rest = 0;
									}
									for (int i = 0; i < targets; i++) {
										enemyTargets.Add (ownerTower.enemiesInRange [i].gameObject);
									}
									// Same as setting tempShots to rest.
									tempShots -= tempShots - rest;
									if (tempShots == 0) {
										loadingTargets = false;
										shootingPhase = true;
										tempShots = barrageShots;
									}
								}
							}

						} else {
							if (!reloadingBetweenArrows) {
								// Counting from the end walks the last barrageShots queued entries
								// in order: 0, 1, 2, 3 in the example above.
								currentArrow = enemyTargets.Count - tempShots;
								GameObject target = enemyTargets [currentArrow];
								if (target != null) {
									EnemyUnit enemyScript = target.GetComponentInChildren<EnemyUnit> ();

									// Uses the tower's pooled arrows and its normal damage and
									// penetration.
									ownerTower.ShootFromPool ().ShootArrow (enemyScript, ownerTower.GetDamage (), ownerTower.GetPenetration ());
								}
								reloadingBetweenArrows = true;
								tempShots--;
								if (tempShots == 0) {
									// After the last arrow the ability reloads, and the next
									// volley starts again from target counting.
									shootingPhase = false;
									reloading = true;
								}
							} else {
								burstTimer -= Time.fixedDeltaTime;
								if (burstTimer <= 0) {
									reloadingBetweenArrows = false;
									burstTimer = timerBetweenArrows;
								}
							}
						}
					}
				} else {
					// Also runs whenever no enemy is in range, so the countdown keeps ticking and
					// refilling while idle. An unfinished loading or shooting phase resumes when
					// enemies return.
					barrageReloadTimer -= Time.fixedDeltaTime;
					if (barrageReloadTimer <= 0) {
						reloading = false;
						barrageReloadTimer = barrageRate;
					}
				}
			}
		}

	}
}
