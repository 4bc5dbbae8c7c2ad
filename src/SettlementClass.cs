/*
 * Definition of a settlement type with its build cost and time, population bounds, the maximum
 * count of each building kind, and percentage modifiers to production, authority and combat.
 */
using UnityEngine;
using I2.Loc;

public class SettlementClass
{
    public int type;
    public string name;
    public string category;
    public string description;

    public int buildingTime;
    public int goldCost;
    public int woodCost;
    public int stoneCost;
    public int ironCost;
    public int minPopulation;

    public int maxPopulation;
    public int maxFarm;
    public int maxPastures;
    public int maxFisherman;
    public int maxHuntersLodge;
    public int maxCommandPost;
    public int maxFortifications;
    public int maxGuardsPost;
    public int maxBarracks;
    public int maxScoutsPost;
    public int maxLaboratory;
    public int maxQuarry;
    public int maxLoggingCamp;
    public int maxIronMine;
    public int maxMarket;
    public int maxInfrastructures;
    public int maxTaxOffice;
    public int maxTemple;

    /// <summary>
    /// Every modifier defaults to -15 unless it is assigned after construction.
    /// </summary>
    public int settlementGoldModifier = -15;
    public int settlementWoodModifier = -15;
    public int settlementStoneModifier = -15;
    public int settlementIronModifier = -15;
    public int settlementAuthorityModifier = -15;
    public int settlementAttackModifier = -15;
    public int settlementDefenseModifier = -15;




}
