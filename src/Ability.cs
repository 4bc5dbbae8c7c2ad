/// <summary>
/// Serializable parameter set for one tower ability. Each constructor fills only one ability's
/// field group plus onShootingOnly, and every other field keeps its default.
/// SpecialAbility.InitAbility then reads the group that matches the ability letter. No constructor
/// sets coolDown, goldCost, id or name.
/// </summary>
[System.Serializable]
public class Ability
{
	public char id;
	public string name;
	public bool onShootingOnly;
	public bool coolDown = false; //do ability just one tiem per tower or set COOLDOWN after use each ability
	public int goldCost = 0;
	//letters to abilities
	// A to Z

	//Critical
	public int criticalChance;
	public float criticalDamageModifier;

	/// <summary>
	/// Binds when the first argument is an int: new Ability(25, 1.5f, true) lands here, while new
	/// Ability(2f, 5, true) binds to the Barrage Fire constructor.
	/// </summary>
	public Ability (int cha, float critical, bool onShooting){
		criticalChance = cha;
		criticalDamageModifier = critical;
		onShootingOnly = onShooting;
	}

	//Caltrops
	public float rangeCaltrops;
	public float damageCaltrops;
	public int numberCaltrops;
	public float damageCaltropsTime;

	/// <summary>
	/// restore becomes damageCaltropsTime, which SpecialAbility passes to each enemy's
	/// PersonalTimer.
	/// </summary>
	public Ability (float range, float damage, int number, float restore, bool onShooting){
		rangeCaltrops = range;
		damageCaltrops = damage;
		numberCaltrops = number;
		damageCaltropsTime = restore;
		onShootingOnly = onShooting;
	}

	//Nets
	public float rangeNets;
	public float netsSpeedMod;
	public float netsDuration;
	public float netsFireRate;

	/// <summary>
	/// The trailing int is not stored. It only sets this signature apart from the Harpoon one,
	/// which takes the same four floats and a bool.
	/// </summary>
	public Ability (float range, float nets, float duration, float fireRate, bool onShooting, int net){
		rangeNets = range;
		netsSpeedMod = nets;
		netsDuration = duration;
		netsFireRate = fireRate;
		onShootingOnly = onShooting;
	}

	//Harpoon
	public float harpoonDamage;
	public float harpoonRange;
	public float harpoonDuration;
	public float harpoonReload;

	public Ability (float damage, float range, float duration, float reload, bool onShooting){
		harpoonDamage = damage;
		harpoonRange = range;
		harpoonDuration = duration;
		harpoonReload = reload;
		onShootingOnly = onShooting;
	}

	//Barrage Fire
	public int barrageShots;
	public float barrageReloadTimer;

	/// <summary>
	/// reload comes before shots here, while SpecialAbility.setBarrage takes shots first;
	/// InitAbility passes them by field name.
	/// </summary>
	public Ability (float reload, int shots, bool onShooting){
		barrageShots = shots;
		barrageReloadTimer = reload;
		onShootingOnly = onShooting;
	}

	//Cloud of Smoke
	public float smokeDuration;
	public float smokeSpeedMod;
	public float smokeDamageRate;
	public float smokeDamage;
	public float smokeReloadTimer;
	public float smokeRange;

	/// <summary>
	/// damPerSec is stored as smokeDamageRate, which InitAbility passes as setSmoke's rate, the
	/// per-enemy damage period; damage is the amount per tick.
	/// </summary>
	public Ability (float duration, float speedMod, float damPerSec, float reload, float range, bool onShooting, float damage){
		smokeDuration = duration;
		smokeSpeedMod = speedMod;
		smokeDamageRate = damPerSec;
		smokeDamage = damage;
		smokeReloadTimer = reload;
		smokeRange = range;
		onShootingOnly = onShooting;
	}

	//Boiling Oil
	public float oilDamage;
	public float oilRange;
	public float oilFireRate;
	public bool oilSetFire = false;
	public float fireDamage;
	public float fireDuration;

	public Ability (float damage, float range, float rate, bool setFire, float fireDamage, float duration, bool onShooting){
		oilDamage = damage;
		oilRange = range;
		oilFireRate = rate;
		oilSetFire = setFire;
		this.fireDamage = fireDamage;
		fireDuration = duration;
		onShootingOnly = onShooting;
	}

	//Poison Arrows
	public float poisonDamage;
	public float poisonDuration;
	public float poisonDamageRate;

	public Ability (float damage, float duration, float rate, bool onShooting){
		poisonDamage = damage;
		poisonDuration = duration;
		poisonDamageRate = rate;
		onShootingOnly = onShooting;
	}

	//Flaming Arrows
	public float flamingDamage;
	public float flamingDuration;
	public float flamingDamageRate;
	public float diminishingRate;

	/// <summary>
	/// tz is not stored. An int before the bool separates this signature from Nets (bool, then int)
	/// and from Harpoon.
	/// </summary>
	public Ability (float damage, float duration, float rate, float dimRate, int tz, bool onShooting){
		flamingDamage = damage;
		flamingDuration = duration;
		flamingDamageRate = rate;
		diminishingRate = dimRate;
		onShootingOnly = onShooting;
	}

	public Ability (bool onShooting){
		onShootingOnly = onShooting;
	}
}
