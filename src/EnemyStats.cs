/*
 * Plain data holders for tower, balloon and unit stats, filled through constructors with no logic
 * beyond copying values. TowerStats is built in stages: the constructor sets combat, cost and
 * timing values, while text, upgrades, feats, abilities and upgrade caps stay null or zero until
 * the matching Add method is called. Lists handed to these methods are stored as the same list
 * objects, so later changes by the caller show up here.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class that saves the characteristic stats of the towers
/// </summary>
public class TowerStats
{
    public string name;
    public int damage;
    public float range;
    public float fireRate;
    public int towerHealth;
    public int moral;
    public int armor;
    public int fireResistance;
    public int magicResistance;
    public int penetration;
    public int gold;
    public int wood;
    public int stone;
    public int iron;
    public int maxLevel;
    public int damageType;
    public bool attackFlying;
    public string category;
    public char towerType;
    public float constructionTime;
    public List<TowerAbilityIDs> abilities;
    public List<string> upgrades;
    public string description;
    public List<string> notes;
    public List<string> feats;

    /// <summary>
    /// The three upgrade caps are written only by AddMaxUpgrades; until it runs they read 0.
    /// </summary>
    public int maxDamageUpgrade;
    public int maxRangeUpgrade;
    public int maxFireRateUpgrade;

    //constructor
    public TowerStats(string name, int damage, float range, float fireRate, int armor, int health, int moral, int fireResistance, int magicResistance, int penetration, float constructionTime, int gold, int wood, int stone, int iron, int maxLevel, int attackType, bool attackFlying, string category, char type)
    {
        // Set values
        this.name = name;
        // Constructor arguments come in a different order than the fields: armor precedes health,
        // attackType is stored in damageType and type in towerType, so callers must follow the
        // parameter list rather than the field layout.
        this.damage = damage;
        this.range = range;
        this.fireRate = fireRate;
        this.gold = gold;
        this.wood = wood;
        this.stone = stone;
        this.iron = iron;
        this.maxLevel = maxLevel;
        this.damageType = attackType;
        this.attackFlying = attackFlying;
        this.category = category;
        towerType = type;
        this.constructionTime = constructionTime;
        this.armor = armor;
        this.towerHealth = health;
        this.moral = moral;
        this.fireResistance = fireResistance;
        this.magicResistance = magicResistance;
        this.penetration = penetration;
    }

    /// <summary>
    /// Description and notes are replaced together; a second call overwrites both.
    /// </summary>
    public void AddText(string description, List<string> notes)
    {
        this.description = description;
        this.notes = notes;
    }

    public void AddUpgradesAndFeats(List<string> upgrades, List<string> feats)
    {
        this.upgrades = upgrades;
        this.feats = feats;
    }

    public void AddAbilities(List<TowerAbilityIDs> abilities)
    {
        this.abilities = abilities;
    }

    /// <summary>
    /// Arguments map in order, so AddMaxUpgrades(3, 2, 1) sets maxDamageUpgrade 3, maxRangeUpgrade
    /// 2 and maxFireRateUpgrade 1.
    /// </summary>
    public void AddMaxUpgrades(int d, int r, int f)
    {
        maxDamageUpgrade = d;
        maxRangeUpgrade = r;
        maxFireRateUpgrade = f;
    }

    /// <summary>
    /// The cost getters return the stored amounts as they are, with no modifier applied.
    /// </summary>
    public int GoldCost()
    {
        return gold;
    }

    public int WoodCost()
    {
        return wood;
    }

    public int StoneCost()
    {
        return stone;
    }

    public int IronCost()
    {
        return iron;
    }

    /// <summary>
    /// Returns constructionTime unchanged; nothing here scales it.
    /// </summary>
    public float ConstructionTimeModifier()
    {
        return constructionTime;
    }
}

/// <summary>
/// Class that holds the stats of the balloons (enemies)
/// </summary>
public class BalloonStats
{
    public float bombingRange;
    public float bombingDamage;
    public int bombPenetration;
    public int availableBombs;
    public float speed;
    public float shootingRange;
    public int arrowDamage;
    public int arrowPenetration;
    public int armor;
    public int health;
    public int fireResistance;
    public float bombingFireRate;
    public float arrowFireRate;

    /// <summary>
    /// Parameters follow the field declaration order one for one, so each argument lands in the
    /// field of the same name.
    /// </summary>
    public BalloonStats(float bombingRange, float bombingDamage, int bombPenetration, int availableBombs, float speed, float shootingRange, int arrowDamage, int arrowPenetration, int armor, int health, int fireResistance, float bombingFireRate, float arrowFireRate)
    {
        this.bombingRange = bombingRange;
        this.bombingDamage = bombingDamage;
        this.bombPenetration = bombPenetration;
        this.availableBombs = availableBombs;
        this.speed = speed;
        this.shootingRange = shootingRange;
        this.arrowDamage = arrowDamage;
        this.arrowPenetration = arrowPenetration;
        this.armor = armor;
        this.health = health;
        this.fireResistance = fireResistance;
        this.bombingFireRate = bombingFireRate;
        this.arrowFireRate = arrowFireRate;
    }

}

/// <summary>
/// Class with useful collections of Units and their stats
/// </summary>
public class UnitStats
{    
    public string name;
    public int health;
    public int damage;
    public int damageType;
    public char attackType;
    public float range;
    public float speed;
    public float armor;
    public float magicResistance;
    public int goldValue;
    public int expValue;
    public string description;

    public char unitType;

    /// <summary>
    /// The initializer gives an empty list, but the constructor replaces it with its argument, so
    /// passing null leaves specialAbilities null.
    /// </summary>
    public List<string> specialAbilities = new List<string>();


    //For walkers
    public UnitStats(string name, int health, int damage, int damageType, char attackType, float range, float speed, float armor, float magicResistance, int expValue, int goldValue, string description, char unitType, List<string> specialAbilities)
    {
        this.name = name;
        this.health = health;
        this.damage = damage;
        this.damageType = damageType;
        this.attackType = attackType;
        this.range = range;
        this.speed = speed;
        this.armor = armor;
        this.magicResistance = magicResistance;
        this.goldValue = goldValue;
        this.expValue = expValue;
        this.description = description;
        this.unitType = unitType;
        this.specialAbilities = specialAbilities;
    }

}
