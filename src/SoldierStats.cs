/// <summary>
/// Stores a unit's combat, resistance and reward values, all set by the constructor. The parameter
/// order differs from the field order: description comes before the last parameter, moral, which
/// fills morale, so positional calls must follow the constructor signature.
/// </summary>
public class SoldierStats {
    public int health, damage, damageType;
    public float speed, armor, morale, magicResistance, fireResistance;
    public int goldValue;
    public string name = "";
    public string description = "";
    public SoldierStats(string name, int health, int damage, int damageType, float speed, float armor, float magicResistance, float fireResistance, int goldValue, string description, float moral)
    {
        this.name = name;
        this.health = health;
        this.damage = damage;
        this.damageType = damageType;
        this.speed = speed;
        this.armor = armor;
        this.morale = moral;
        this.magicResistance = magicResistance;
        this.fireResistance = fireResistance;
        this.goldValue = goldValue;
        this.description = description;
    }
}
