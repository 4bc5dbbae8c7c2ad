using System.Collections.Generic;

/// <summary>
/// Arcade save, stored whole under the key "ArcadeData": map unlocks and results, and the arcade's
/// research (points, technologies and the modifiers they grant), kept as the campaign's Research is.
/// </summary>
[System.Serializable]
public class ArcadeData : Research
{
    //MAPS
    public HashSet<int> unlockedMaps;
    public Dictionary<int, MapResults> mapsResults;
    public HashSet<string> unitsAlreadyMet;
    public bool tutorialDone;
    //RESEARCH
    public HashSet<string> unlockedCooldownAbilities;

    /// <summary>
    /// A new save has only the first map unlocked and the research starting state of
    /// ArcadeTechManager.CleanUpResearch: the campaign's starting unlocks plus the Catapult and the
    /// Lumberjack.
    /// </summary>
    public ArcadeData()
    {
        unlockedMaps = new HashSet<int> { 0 };
        mapsResults = new Dictionary<int, MapResults>();
        unitsAlreadyMet = new HashSet<string>();
        tutorialDone = false;

        unlockedCooldownAbilities = new HashSet<string>();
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
