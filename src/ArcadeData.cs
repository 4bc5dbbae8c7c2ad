using System.Collections.Generic;

/// <summary>
/// Arcade save, stored whole under the key "ArcadeData": map unlocks and results, research points
/// and the arcade technologies with the modifiers they grant.
/// </summary>
[System.Serializable]
public class ArcadeData
{
    //MAPS
    public HashSet<int> unlockedMaps;
    public Dictionary<int, MapResults> mapsResults;
    public HashSet<string> unitsAlreadyMet;
    public bool tutorialDone;

    //RESEARCH
    public int researchPoints;
    public int unlocksToNextTier;
    public List<int> categoryOneUnlocked;
    public int unlockedTierCatOne;
    public List<int> categoryTwoUnlocked;
    public int unlockedTierCatTwo;
    public List<int> categoryThreeUnlocked;
    public int unlockedTierCatThree;
    public HashSet<string> unlockedTechnologies;
    public Dictionary<string, int> unlockedAbilities;
    public HashSet<string> unlockedCooldownAbilities;
    public HashSet<string> unlockedTowers;
    public HashSet<string> unlockedTowerAbilities;
    //TOWER UPGRADES
    public int damageUpgrades;
    public float totalDamageMod;
    public int fireRateUpgrades;
    public float totalFireRateMod;
    public int rangeUpgrades;
    public float totalRangeMod;
    public int armorUpgrades;
    public int totalArmorMod;
    public int healthUpgrades;
    public float totalHealthMod;
    public int buildingCostsUpgrades;
    public float totalBuildingCostsMod;
    //MEN UPGRADES
    public int menDamageUpgrades;
    public float menTotalDamageMod;
    public int menHealthUpgrades;
    public float menTotalHealthMod;
    public int menSpeedUpgrades;
    public float menTotalSpeedMod;
    public int menArmorUpgrades;
    public int menTotalArmorMod;
    public int menBuildingSpeedUpgrades;
    public float menTotalBuildingSpeedMod;
    public int buildersNumbersUpgrades;
    public int buildersNumbersMod;
    public int buildersRespawnTimerUpgrades;
    public float buildersRespawnTimerMod;
    // BUILDINGS UPGRADES
    public HashSet<string> unlockedBuildings;
    public HashSet<string> unlockedCastle;
    public HashSet<string> unlockedCastleAbilities;
    public int woodProductionUpgrades;
    public int totalWoodProductionMod;
    public int stoneProductionUpgrades;
    public int totalStoneProductionMod;
    public int ironProductionUpgrades;
    public int totalIronProductionMod;
    public int resourcesTimerUpgrades;
    public float totalResourcesTimerMod;
    public int buildingsBuildingCostsUpgrades;
    public float totalbuildingsBuildingCostsMod;
    public int barracksMaxNumberUpgrades;
    public int totalbarracksMaxNumbeMod;
    public int castleHealthUpgrades;
    public float totalCastleHealthMod;
    public int castleArmorUpgrades;
    public int totalCastleArmorMod;

    /// <summary>
    /// A new save has only the first map unlocked and the research starting state of
    /// ArcadeTechManager.CleanUpResearch.
    /// </summary>
    public ArcadeData()
    {
        unlockedMaps = new HashSet<int> { 0 };
        mapsResults = new Dictionary<int, MapResults>();
        unitsAlreadyMet = new HashSet<string>();
        tutorialDone = false;

        // A tier opens after 2 upgrades in the tier below it, as in the campaign research.
        researchPoints = 0;
        unlocksToNextTier = 2;
        categoryOneUnlocked = new List<int>(5) { 0, 0, 0, 0, 0 };
        unlockedTierCatOne = 1;
        categoryTwoUnlocked = new List<int>(5) { 0, 0, 0, 0, 0 };
        unlockedTierCatTwo = 1;
        categoryThreeUnlocked = new List<int>(5) { 0, 0, 0, 0, 0 };
        unlockedTierCatThree = 1;

        unlockedTechnologies = new HashSet<string>();
        unlockedAbilities = new Dictionary<string, int>();
        unlockedCooldownAbilities = new HashSet<string>();
        unlockedTowers = new HashSet<string>();
        unlockedTowerAbilities = new HashSet<string>();
        unlockedBuildings = new HashSet<string>();
        unlockedCastle = new HashSet<string>();
        unlockedCastleAbilities = new HashSet<string>();

        unlockedTechnologies.Add("2201");
        unlockedCastle.Add("Village");
        unlockedTechnologies.Add("0131");
        unlockedTowers.Add("Scouts");
        unlockedTechnologies.Add("0201");
        unlockedTowers.Add("Guards");
        unlockedTechnologies.Add("0101");
        unlockedTowers.Add("Catapult");
        unlockedTechnologies.Add("2101");
        unlockedBuildings.Add("Lumberjack");
    }

    /// <summary>
    /// Clears every upgrade count and the modifier it added.
    /// </summary>
    public void ResetAllModifiers()
    {
        damageUpgrades = fireRateUpgrades = rangeUpgrades = armorUpgrades = healthUpgrades = buildingCostsUpgrades = 0;
        totalDamageMod = totalFireRateMod = totalRangeMod = totalHealthMod = totalBuildingCostsMod = 0;
        totalArmorMod = 0;

        menDamageUpgrades = menHealthUpgrades = menSpeedUpgrades = menArmorUpgrades = menBuildingSpeedUpgrades = 0;
        menTotalDamageMod = menTotalHealthMod = menTotalSpeedMod = menTotalBuildingSpeedMod = 0;
        menTotalArmorMod = 0;
        buildersNumbersUpgrades = buildersNumbersMod = buildersRespawnTimerUpgrades = 0;
        buildersRespawnTimerMod = 0;

        woodProductionUpgrades = stoneProductionUpgrades = ironProductionUpgrades = resourcesTimerUpgrades = 0;
        totalWoodProductionMod = totalStoneProductionMod = totalIronProductionMod = 0;
        totalResourcesTimerMod = 0;
        buildingsBuildingCostsUpgrades = barracksMaxNumberUpgrades = castleHealthUpgrades = castleArmorUpgrades = 0;
        totalbuildingsBuildingCostsMod = totalCastleHealthMod = 0;
        totalbarracksMaxNumbeMod = totalCastleArmorMod = 0;
    }
}
