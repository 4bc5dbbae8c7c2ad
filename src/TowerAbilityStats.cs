/// <summary>
/// Holds the stats for one tower ability; TowerAbilitiesManager loads a list of these from XML. The
/// constructor sets identity and cost. A single per-ability method then stores the per-level arrays
/// that ability uses and sets its targeting and behavior flags. TowerAbility reads each array at
/// index level-1. It checks areaEffect to decide whether to keep its collider, and hasCooldown to
/// decide whether to load cooldown times. Arrays that a method does not set stay null.
/// </summary>
public class TowerAbilityStats {
    public int ID;
    public string abilityName;
    public string abilityDescription;
    public int abilityCost;
    public bool onShooting;
    public bool affectsVehicles;
    public bool affectsGround;
    public bool affectsFlying;
    public bool areaEffect;
    public bool hasCooldown;
    public float cooldownTimer;
    public int[] damagePerSecond;
    public float[] duration;
    public int[] damage;
    public float[] range;
    public float[] cooldown;
    public float[] speedMod;
    public int[] dogsNumber;
    public int[] shots;
    public int[] criticalChance;
    public float[] criticalDamageModifier;
    public float[] bonusDamage;
    public TowerAbilityStats(int ID, string name, string description, int cost) {
        this.ID = ID;
        abilityName = name;
        abilityDescription = description;
        abilityCost = cost;
    }
    /// <summary>
    /// Sets only bonusDamage. Every flag keeps its default of false, so TowerAbility treats this
    /// ability as having no area and no cooldown.
    /// </summary>
    public void AimHigh(float[] bonusDamage) {
        this.bonusDamage = bonusDamage;
    }
    public void PoisonArrows(int[] damagePerSecond, float[] duration) {
        this.damagePerSecond = damagePerSecond;
        this.duration = duration;
        onShooting = true;
        affectsFlying = true;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = false;
        hasCooldown = false;
    }
    public void FlamingArrows(int[] damagePerSecond, float[] duration) {
        this.damagePerSecond = damagePerSecond;
        this.duration = duration;
        onShooting = true;
        affectsFlying = true;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = false;
        hasCooldown = false;
    }
    /// <summary>
    /// Each array needs one entry per level, because TowerAbility indexes them with level-1;
    /// cooldown in particular must cover every level whenever hasCooldown is true.
    /// </summary>
    public void BoilingOil(int[] damage, float[] duration, float[] range, float[] speedMod, float[] cooldown) {
        this.damage = damage;
        this.range = range;
        this.duration = duration;
        this.cooldown = cooldown;
        this.speedMod = speedMod;
        affectsFlying = false;
        affectsGround = true;
        affectsVehicles = true;
        areaEffect = true;
        hasCooldown = true;
    }
    /// <summary>
    /// This is the only method that sets dogsNumber.
    /// </summary>
    public void DogKennels(int[] numbers, float[] range, int[] damage, float[] cooldown) {
        dogsNumber = numbers;
        this.damage = damage;
        this.range = range;
        this.cooldown = cooldown;
        affectsFlying = false;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = true;
        hasCooldown = true;
    }
    /// <summary>
    /// Has an area but no cooldown, so caltrops attach to every enemy that enters.
    /// </summary>
    public void Caltrops(float[] range, int[] damagePerSecond) {
        this.range = range;
        this.damagePerSecond = damagePerSecond;
        affectsFlying = false;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = true;
        hasCooldown = false;
    }
    public void CloudOfSmoke(float[] range, float[] duration, int[] damagePerSecond, float[] speedMod, float[] cooldown) {
        this.range = range;
        this.duration = duration;
        this.damagePerSecond = damagePerSecond;
        this.speedMod = speedMod;
        this.cooldown = cooldown;
        affectsFlying = true;
        affectsGround = false;
        affectsVehicles = false;
        areaEffect = true;
        hasCooldown = true;
    }
    /// <summary>
    /// areaEffect is false here, yet TowerAbility turns the collider back on for BARRAGE_FIRE so it
    /// can track targets.
    /// </summary>
    public void BarrageFire(int[] shots, float[] cooldown) {
        this.shots = shots;
        this.cooldown = cooldown;
        affectsFlying = true;
        affectsGround = true;
        affectsVehicles = true;
        areaEffect = false;
        hasCooldown = true;
    }
    public void Nets(float[] range, float[] duration, float[] cooldown, float[] speedMod) {
        this.range = range;
        this.duration = duration;
        this.cooldown = cooldown;
        this.speedMod = speedMod;
        affectsFlying = false;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = true;
        hasCooldown = true;
    }
    public void Harpoon(float[] range, int[] damage, float[] duration, float[] cooldown) {
        this.range = range;
        this.damage = damage;
        this.duration = duration;
        this.cooldown = cooldown;
        affectsFlying = true;
        affectsGround = false;
        affectsVehicles = true;
        areaEffect = true;
        hasCooldown = true;
    }
    /// <summary>
    /// Sets no range; TowerAbility copies the tower's collider scale for this ability instead.
    /// </summary>
    public void CriticalHit(int[] criticalChance, float[] criticalDamageModifier) {
        this.criticalChance = criticalChance;
        this.criticalDamageModifier = criticalDamageModifier;
        onShooting = true;
        affectsFlying = true;
        affectsGround = true;
        affectsVehicles = false;
        areaEffect = false;
        hasCooldown = false;
    }
}
