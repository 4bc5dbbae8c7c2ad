using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Represents a province in the game, encapsulating its attributes, resources, and management logic.
/// Each province has unique properties such as owner, resources, buildings, events, and governance.
/// </summary>
public class Province
{
    /// <summary>
    /// The maximum number of turns before the guard's morale impact times out. 
    /// </summary>
    public int timeBeforeChangingGuardsModifier = 6;

    /// <summary>
    /// The maximum increase in rebelliousness for this province per turn.
    /// </summary>
    public int maxRebellionIncrease = 4;

    /// <summary>
    /// The maximum population of the province.
    /// </summary>
    public int populationMax = 50;

    /// <summary>
    /// The minimum population of the province.
    /// </summary>
    public int populationMin = 5;

    /// <summary>
    /// A multiplier for how much the province produces gold.
    /// </summary>
    public float settlementGoldModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much the province produces wood.
    /// </summary>
    public float settlementWoodModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much the province produces stone.
    /// </summary>
    public float settlementStoneModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much the province produces iron.
    /// </summary>
    public float settlementIronModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much authority the settlement generates.
    /// </summary>
    public float settlementAuthorityModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much attack the settlement generates.
    /// </summary>
    public float settlementAttackModifier = -0.15f;

    /// <summary>
    /// A multiplier for how much defense the settlement generates.
    /// </summary>
    public float settlementDefenseModifier = -0.15f;


    /// <summary>
    /// Unique identifier for the province.
    /// </summary>
    public int provinceID;

    /// <summary>
    /// Identifier for the province's owner: 0 for neutral; 1 for player; 2 for Krovan.
    /// </summary>
    public int provinceOwner;

    /// <summary>
    /// Identifies whether a building has been bought instantly this turn
    /// </summary>
    public bool instaboughtThisTurn;

    /// <summary>
    /// Identifies whether the province is exposed to the hyperborea
    /// </summary>
    public bool exposed;

    /// <summary>
    /// Influences the chance of soldiers rebelling in a given province. A positive number increases that chance. A negative number decreases that chance.
    /// </summary>
    public int guardsModifier;

    /// <summary>
    /// Influences the chance of winning battles in a given province. A positive number increases that chance. A negative number decreases that chance.
    /// </summary>
    public int fightersModifier;

    /// <summary>
    /// Signifies that a given province has seen changes in their guards that will influence their morale.
    /// </summary>
    public bool guardsChanged;

    /// <summary>
    /// Signifies whether the counter to changes in guards has started running or not.
    /// </summary>
    public int counterChangingGuardsModifier;


    /// <summary>
    /// Unique name for the province.
    /// </summary>
    public string provinceName;

    /// <summary>
    /// ID of the cluster to which the province belongs.
    /// </summary>
    public int cluster;

    /// <summary>
    /// Indicates if the province has been recently quelled.
    /// </summary>
    public bool wasQuelled = false;

    /// <summary>
    /// Number of turns to leave a recently quelled state.
    /// </summary>
    public int turnsToQuell;

    /// <summary>
    /// Description of the province.
    /// </summary>
    public string provinceDescription;

    /// <summary>
    /// Resources available in the province.
    /// </summary>
    public ProvinceResources resourcesStack;

    /// <summary>
    /// List of neighboring provinces.
    /// </summary>
    public List<int> neighbors;

    /// <summary>
    /// Determines if the safehold needs to play snow animation
    /// </summary>
    public bool snow;

    /// <summary>
    /// Whether the settlement is being upgraded
    /// </summary>
    public bool settlementUnderConstruction = false;

    /// <summary>
    /// Time left to finish settlement upgrade
    /// </summary>
    public int buildingTime = 0;

    /// <summary>
    /// Settlement type being built
    /// </summary>
    public int settlementTypeUnderConstruction = 0;

    /// <summary>
    /// Whether the settlement is a new self-built one
    /// </summary>
    public bool newSettlement = false;

    /// <summary>
    /// Whether the province is taking resources from plundering and has been taken by force by krovan or the player. Same as newSettlement, its for the AI.
    /// </summary>
    public bool underControl = false;

    /// <summary>
    /// Determines if a province is discoverable, i.e. whether it can be found in the tactical map or not.
    /// </summary>
    public bool unlocked = false;

    /// <summary>
    /// Flag indicating if the province has been blackburned.
    /// </summary>
    public bool blackBurning;

    /// <summary>
    /// Remaining turns for the blackburn condition.
    /// </summary>
    public int burningDuration;

    /// <summary>
    /// Indicates if the province contains an HQ.
    /// </summary>
    public bool hasHeadQuarter;

    /// <summary>
    /// Probability of rebellion increasing.
    /// </summary>
    public int chanceRebellionIncreasing;

    /// <summary>
    /// Modifier to the rebellion chance.
    /// </summary>
    public int rebellionChanceModifier;

    /// <summary>
    /// Current rebellion level.
    /// </summary>
    public int rebellionIncrease;

    /// <summary>
    /// Name of the settlement in the province.
    /// </summary>
    public string settlementName;

    /// <summary>
    /// Can it upgrade to the next settlement stage?
    /// </summary>
    public bool canUpgradeSettlement;

    /// <summary>
    /// Settlement class detail. Attributes are set in EvaluateSettlement
    /// </summary>
    public SettlementClass settlementClass;

    /// <summary>
    /// Holds in numbers which settlement type the given settlement started out as
    /// 0-2 for Metropolis, 3-5 for Military Base. 0 and 3 for capital, 1 and 4 for core and 2 and 5 for frontier.
    /// </summary>
    public int settlementType;

    /// <summary>
    /// Name of the settlement sprite
    /// </summary>
    public string settlementSpriteName;

    public int governorAttack;
    public int governorDefense;
    public int governorEspionage;

    /// <summary>
    /// Ranks the provinceID from 0 to +infinity of attack probability
    /// </summary>
    public int attackValue;
    /// <summary>
    /// Ranks the provinceID from 0 to +infinity of defense probability
    /// </summary>
    public int defenseValue;

    // uses: high authority reduces rebel chance in province - unless rebelliousActivity is high.
    // basically, numerical representation of a provinces demands for rights
    /// <summary>
    /// Ranks the provinceID from 0 to +infinity of happiness score (influences authority value and rebelliousness)
    /// </summary>
    public int authorityValue;

    /// <summary>
    /// Current production level of the building in the given province
    /// </summary>
    public int farmLvl, fishermanLvl, huntersLvl, pasturesLvl,
        commandPostLvl, fortificationLvl, guardsPostLvl, barracksLvl, scoutsPostLvl,
        laboratoryLvl, templeLvl,
        quarryLvl, loggingCampLvl, mineLvl, marketLvl, taxOfficeLvl, infrastructuresLvl;

    /// <summary>
    /// Id of the currently assigned governor
    /// </summary>
    public int governorID = -1;

    /// <summary>
    /// Contains the production stats of the province.
    /// </summary>
    public ProvinceResources provinceResources;

    /// <summary>
    /// Gold production - based on economic value, base value and debuffs
    /// </summary>
    public int goldProduction;

    /// <summary>
    /// Percentage of bonus resources when raiding the province (multiplier)
    /// </summary>
    public float taxBonus;

    /// <summary>
    /// Modifier to happiness global value
    /// </summary>
    public int taxHappinessModifier;

    /// <summary>
    /// Wood production - based on economic value, base value and debuffs
    /// </summary>
    public int woodProduction;

    /// <summary>
    /// Stone production - based on economic value, base value and debuffs
    /// </summary>
    public int stoneProduction;

    /// <summary>
    /// Iron production - based on economic value, base value and debuffs
    /// </summary>
    public int ironProduction;

    /// <summary>
    /// Espionage base value, between 0 and 100 
    /// </summary>
    public int espionage = 10;
    private int turnGoldCost;
    private int turnWoodCost;
    private int turnStoneCost;
    private int turnIronCost;
    /// <summary>
    /// Set buildings cost for when we begin constructing the asset
    /// </summary>
    public float buildingGoldCost;
    public float buildingWoodCost;
    public float buildingStoneCost;
    public float buildingIronCost;

    /// <summary>
    /// Decreases chance that a citizen might rebel, and increases the happiness value from 0 to 100
    /// </summary>
    public int rebelliousActivity = 50;

    /// <summary>
    /// From 0 to 100, impacts rebelliousness and authority
    /// </summary>
    public int happiness = 20;

    /// <summary>
    /// Base population (in thousands), between 0 and 1000 
    /// </summary>
    public int population = 1;

    /// <summary>
    /// Food value, increases defense. Base starting value is 35 for player; for others its 35% + natural ressources food value.
    /// </summary>
    public int food = 35;

    /// <summary>
    /// Research base points production - each province produces that base amount of research
    /// </summary>
    public int researchPointsProduction = 1;

    /// <summary>
    /// Base gold production, used to calculate goldProduction
    /// </summary>
    public int basicGoldProduction = 10;

    /// <summary>
    /// Current taxation rate of the province
    /// </summary>
    public int taxPercentage = 25;

    /// <summary>
    /// Base wood production, used to calculate woodProduction
    /// </summary>
    public int basicWoodProduction = 10;

    /// <summary>
    /// Base stone production, used to calculate stoneProduction
    /// </summary>
    public int basicStoneProduction = 10;

    /// <summary>
    /// Base iron production, used to calculate ironProduction
    /// </summary>
    public int basicIronProduction = 10;

    /// <summary>
    /// Availability of natural resources in the province.
    /// </summary>
    public List<string> naturalResources;

    /// <summary>
    /// Does the province have forest resources?
    /// </summary>
    public bool hasForests;

    /// <summary>
    /// Does the province have land-based food resources?
    /// </summary>
    public bool hasGreenland;

    /// <summary>
    /// Does the province have stone resources?
    /// </summary>
    public bool hasStones;

    /// <summary>
    /// Does the province have iron resources?
    /// </summary>
    public bool hasOreDeposits;

    /// <summary>
    /// Does the province have water-based food resources?
    /// </summary>
    public bool hasWaterBodies;

    //ScoutedStatus is set to 0 when we conquer (or are born) in a province
    //ScoutedStatus is set to 4 when we are attacking the province
    //ScoutedStatus is set to 3 when we launch a scout on the province
    //ScoutedStatus is set to 2 when we have visibility in the province
    //ScoutedStatus is set to 1 when we had visibility in the province - but lost it because a scout left the province or we lost the province
    /// <summary>
    /// Whether the information has been obtained.
    /// </summary>
    public int scoutedStatus;

    /// <summary>
    /// Multiplier for production based on available resources.
    /// </summary>
    public float populationProductionModifier;

    /// <summary>
    /// Multiplier for research based on availability.
    /// </summary>
    public float populationResearchModifier;

    /// <summary>
    /// Results of scouting the province
    /// </summary>
    public ScoutingResults scoutingResults;

    /// <summary>
    /// Indicates if the province is being attacked.
    /// </summary>
    public bool attacking;

    /// <summary>
    /// The time left to launch an attack on the province.
    /// </summary>
    public int turnsToAttack;

    /// <summary>
    /// Indicates if the province is being scouted.
    /// </summary>
    public bool scouting;

    /// <summary>
    /// Time left to finish the scouting report.
    /// </summary>
    public int turnsToScoutReport;

    /// <summary>
    /// All action attacks and scouts related to our province
    /// </summary>
    public List<int> ongoingActions;

    /// <summary>
    /// All attacks that are impacting our province
    /// </summary>
    public List<int> incomingAttack;

    /// <summary>
    /// All attacks that we are launching from our province
    /// </summary>
    public List<int> outgoingAttack;

    /// <summary>
    /// All scout reports for our province
    /// </summary>
    public List<int> incomingScout;

    /// <summary>
    /// All scout actions we are doing from our province
    /// </summary>
    public List<int> outgoingScout;

    /// <summary>
    /// Initial damage taken in province from scouting
    /// </summary>
    public int initialScoutingDamage;

    /// <summary>
    /// Damage sustained by units during scouting.
    /// </summary>
    public int scoutingDamage;

    /// <summary>
    /// Whether the province has received scouting damage.
    /// </summary>
    public bool hasScoutingDamage;

    public int defenseModFromAttacking;

    /// <summary>
    /// Damage sustained by units during attacking.
    /// </summary>
    public int attackTempDamage;

    /// <summary>
    /// Damage sustained by units during defending.
    /// </summary>
    public int defenseTempDamage;

    /// <summary>
    /// Whether the province has troops out.
    /// </summary>
    public bool hasTroopsOut;

    /// <summary>
    /// A bit to one if there is a rebellion in the province, or a punishment for a given part of the turn, etc.
    /// </summary>
    public int activeEvents;

    /// <summary>
    /// Whether a new event has apear in the province.
    /// </summary>
    public bool newEvent;

    /// <summary>
    /// Most recently revealed event in the province
    /// </summary>
    public int lastEventID;

    /// <summary>
    /// Set of events related to rebellion in this province
    /// </summary>
    public Dictionary<int, EventAndDuration> rebelliousEvents;

    /// <summary>
    /// List of random events related to the province.
    /// </summary>
    public List<int> activeRandomEvents;

    public HashSet<int> eventsHappening = new HashSet<int>();

    /// <summary>
    /// Booleans that help determine whether a certain  
    /// event happens every turn in this province
    /// </summary>
    public bool goldEv;
    public bool woodEv;
    public bool stoneEv;
    public bool ironEv;
    public bool attackEv;
    public bool defenseEv;
    public bool espionageEv;
    public bool authorityEv;
    public bool rebellionEv;
    public bool happinessEv;
    public bool populationEv;
    public bool foodEv;
    public bool researchEv;

    /// <summary>
    /// Indicates if scouting damage has been applied to the province's espionage.
    /// </summary>
    public int espionageTempDamage;

    /// <summary>
    /// Indicates if scouts have been sent out.
    /// </summary>
    public bool hasScoutsOut;

    public bool hasReinforcements = false;

    public int provinceReinforced = -1;

    public Dictionary<int,int> reinforcementIDs;

    public ProvinceModifiers modifiers;

    public int attackModifier;
    public int defenseModifier;
    public int espionageModifier;
    public int authorityModifier;
    public int happinessModifier;
    public int foodModifier;
    public int populationModifier;
    public int productionModifier;
    public int woodModifier;
    public int stoneModifier;
    public int ironModifier;

    /// <summary>
    /// Whether the province is being governed or not by anyone.
    /// </summary>
    public bool noGovern;

    /// <summary>
    /// Research modifier
    /// </summary>
    public int researchModifier;

    /// <summary>
    /// Resources modifier - for enemies
    /// </summary>
    public int resourcesModifier;

    /// <summary>
    /// Gold modifier
    /// </summary>
    public int goldModifier;

    /// <summary>
    /// Rebellious modifier
    /// </summary>
    public int rebelliousModifier;

    public int oldattackModifier;
    public int olddefenseModifier;
    public int oldespionageModifier;
    public int oldauthorityModifier;
    public int oldhappinessModifier;
    public int oldfoodModifier;
    public int oldproductionModifier;
    public int oldwoodModifier;
    public int oldstoneModifier;
    public int oldironModifier;
    public int oldresearchModifier;
    public int oldresourcesModifier;
    public int oldgoldModifier;
    public int oldrebelliousModifier;
    public int oldAttack;
    public int oldDefense;
    public int oldEspionage;
    public int oldAuthority;
    public int oldHappiness;
    public int oldFood;
    public int oldWood;
    public int oldStone;
    public int oldIron;
    public int oldResearch;
    public int oldGold;
    public int oldRebellious;

    public int turnAuthMod;
    public int turnHapMod;
    public int turnAttMod;
    public int turnDefMod;
    public int turnRebMod;
    public int turnEspMod;
    public int turnPopMod;
    public int turnFooMod;
    public int turnResMod;

    public int turnResourcesMod;
    public int turnWoodMod;
    public int turnStoneMod;
    public int turnGoldMod;
    public int turnIronMod;

    public int oldTurnAuthMod;
    public int oldTurnHapMod;
    public int oldTurnAttMod;
    public int oldTurnDefMod;
    public int oldTurnRebMod;
    public int oldTurnEspMod;
    public int oldTurnPopMod;
    public int oldTurnFooMod;
    public int oldTurnResMod;
    public int oldTurnResourcesMod;
    public int oldTurnWoodMod;
    public int oldTurnStoneMod;
    public int oldTurnGoldMod;
    public int oldTurnIronMod;

    /// <summary>
    /// Asset currently under construction
    /// </summary>
    public Asset beingBuilt;

    /// <summary>
    /// Assets waiting to be built
    /// </summary>
    public Queue<Asset> buildingQueue;

    public bool isBuilding;

    public bool productionStopped;

    /// <summary>
    /// Current tier of each asset, by asset name
    /// </summary>
    public Dictionary<string, int> assetsLevels;

    /// <summary>
    /// Whether each asset can still be built, by asset name
    /// </summary>
    public Dictionary<string, bool> availableAssets;

    /// <summary>
    /// Order in which building categories are chosen
    /// </summary>
    public List<int> buildingPriorities;

    public int availableMilitaryAssets;
    public List<string> militaryAssets;
    public int availableEconomyAssets;
    public List<string> economyAssets;
    public int availableFoodAssets;
    public List<string> foodAssets;
    public int availableGenericAssets;
    public List<string> genericAssets;

    public int percentageResourcesIntoBuilding = 50;

    /// <summary>
    /// Installs an officer as governor. Any current governor is removed first, because every
    /// governor modifier is keyed by the officer's ID and would otherwise stay on the stats.
    /// </summary>
    public void AssignGovernor(Officer governor)
    {
        // -1 means the province has no governor; RemoveGovernor resets governorID to this value.
        if (governorID != -1)
        {
            RemoveGovernor();
        }
        governorID = governor.ID;
        governor.isGovernor = true;
        governor.province = this.provinceID;

        // Type 5 holds the governor's own bonuses and type 6 holds the penalty rows. Categories
        // run 0 to 12 as used below. Every (category, type) pair added here has to be removed in
        // RemoveGovernor.
        AddModifier(provinceID, 0, 5, governor.ID, governor.economyModifier + governor.goldModifier.Value, "Governor", 1);
        //if the governor corrupted the taxed gold
        bool governorCorrupted = false;
        if (governor.loyaltyRevealed)
            governorCorrupted = true;

        // The loyalty-based gold loss is stored as a negative value, so a larger
        // GoldModifierFromLoyalty lowers gold.
        AddModifier(provinceID, 0, 6, governor.ID, -(governor.GoldModifierFromLoyalty()), "Governor corruption", 1, governorCorrupted);

        // Categories 1, 2 and 3 all get the same economy-plus-resources bonus.
        AddModifier(provinceID, 1, 5, governor.ID, governor.economyModifier + governor.resourcesProduction.Value, "Governor", 1);
        AddModifier(provinceID, 2, 5, governor.ID, governor.economyModifier + governor.resourcesProduction.Value, "Governor", 1);
        AddModifier(provinceID, 3, 5, governor.ID, governor.economyModifier + governor.resourcesProduction.Value, "Governor", 1);

        AddModifier(provinceID, 4, 5, governor.ID, governor.militaryModifier + governor.bonusAllStats.Value, "Governor", 1);
        AddModifier(provinceID, 5, 5, governor.ID, governor.militaryModifier + governor.bonusAllStats.Value, "Governor", 1);
        // Category 6 also adds the officer's espionage bonus on top of the military bonus shared
        // with categories 4 and 5.
        AddModifier(provinceID, 6, 5, governor.ID, governor.militaryModifier + governor.bonusAllStats.Value + governor.espionageModifier.Value, "Governor", 1);

        AddModifier(provinceID, 7, 5, governor.ID, (governor.socialModifier + governor.bonusAllStats.Value + governor.authorityModifier.Value), "Governor", 1);
        // Category 8 gets the social bonus negated, so a stronger governor lowers it, and the
        // officer's rebellious modifier is then added unchanged.
        AddModifier(provinceID, 8, 5, governor.ID, (-(governor.socialModifier + governor.bonusAllStats.Value)) + governor.rebelliousModifier.Value, "Governor", 1);
        AddModifier(provinceID, 9, 5, governor.ID, (governor.socialModifier + governor.bonusAllStats.Value + governor.happinessModifier.Value), "Governor", 1);

        AddModifier(provinceID, 12, 5, governor.ID, (governor.bonusAllStats.Value + governor.researchModifier.Value), "Governor", 1);

        // This entry starts at zero and is only a slot; ModifyModifier can change it later under
        // the same ID.
        AddModifier(provinceID, 8, 6, governor.ID, 0, "Disloyal governor", 1);
    }

    /// <summary>
    /// Undoes AssignGovernor. The list of (category, type) pairs here must stay in step with the
    /// pairs added there, or stale governor rows remain.
    /// </summary>
    public void RemoveGovernor()
    {
        RemoveModifier(0, 5, governorID);
        RemoveModifier(0, 6, governorID);

        RemoveModifier(1, 5, governorID);
        RemoveModifier(2, 5, governorID);
        RemoveModifier(3, 5, governorID);

        RemoveModifier(4, 5, governorID);
        RemoveModifier(5, 5, governorID);
        RemoveModifier(6, 5, governorID);

        RemoveModifier(7, 5, governorID);
        RemoveModifier(8, 5, governorID);
        RemoveModifier(9, 5, governorID);

        RemoveModifier(12, 5, governorID);

        RemoveModifier(8, 6, governorID);

        // The officer is looked up before governorID is cleared, because the lookup uses that ID.
        if (GameDataManager._gm.GetOfficer(this.governorID) != null)
        {
            GameDataManager._gm.GetOfficer(this.governorID).isGovernor = false;
            GameDataManager._gm.GetOfficer(this.governorID).province = -1;
        }
        // The province is marked as having no governor even when the officer is not found.
        governorID = -1;
    }

    /// <summary>
    /// Gives neutral or enemy provinces a random governor, with a chance set by the difficulty.
    /// </summary>
    public void RandomizeNewGovernor()
    {
        // Random.Range with ints excludes the upper bound, so the roll is 1..100 and the chance
        // works as a percentage.
        if (UnityEngine.Random.Range(1, 101) <= Difficulty.diff.mods.chanceEnemyGovernors)
        {
            // The +1 lets the rank reach maxRankEnemyGovernors itself, because the upper bound is
            // exclusive.
            Officer tempOfficer = TacticalMapManager.tmm.officerManager.GenerateRandomOfficer(UnityEngine.Random.Range(0, Difficulty.diff.mods.maxRankEnemyGovernors + 1));
            if (provinceOwner == 0)
                tempOfficer.faction = "People";
            else if (provinceOwner == 2)
                tempOfficer.faction = "Krovan";
            // The governor is assigned before the officer is registered with the game data.
            this.AssignGovernor(tempOfficer);
            GameDataManager._gm.AddOfficer(tempOfficer);
        }
    }

    /// <summary>
    /// Forwards the turn tick to the governor. It does nothing when the province has no governor.
    /// </summary>
    public void TurnForGovernor()
    {
        if (this.governorID != -1)
        {
            GameDataManager._gm.GetOfficer(this.governorID).CheckTurn();
        }
    }

    /// <summary>
    /// Sets the cost of buildings in gold, wood, stone, and iron.
    /// </summary>
    public void SetBuildingCosts(float gold, float wood, float stone, float iron)
    {
        buildingGoldCost = gold;
        buildingWoodCost = wood;
        buildingStoneCost = stone;
        buildingIronCost = iron;
    }

    /// <summary>
    /// Resets all building costs to zero.
    /// </summary>
    public void ResetBuildingCosts()
    {
        buildingGoldCost = 0;
        buildingWoodCost = 0;
        buildingStoneCost = 0;
        buildingIronCost = 0;
    }

    /// <summary>
    /// Calculates food from food buildings
    /// </summary>
    public int RefreshFoodProduction()
    {
        // Base food is 7. Greenland adds 3 and water adds 2, and then each food building adds per
        // level. Example: greenland, water, farm 2 and fisherman 1 give 7+3+2+6+2 = 20.
        int foodProduced = 7;

        if (hasGreenland)
            foodProduced += 3;
        if (hasWaterBodies)
            foodProduced += 2;
        if (settlementClass != null)
        {
            // Building levels are capped by the settlement's maximums, so levels above the cap add
            // no food.
            int withFarms = foodProduced + Mathf.Min(farmLvl, settlementClass.maxFarm) * 3;
            int withPastures = withFarms + Mathf.Min(pasturesLvl, settlementClass.maxPastures) * 3;
            int withFisherman = withPastures + Mathf.Min(fishermanLvl, settlementClass.maxFisherman) * 2;
            return withFisherman + Mathf.Min(huntersLvl, settlementClass.maxHuntersLodge) * 2;
        }

        // With no settlement class yet, as during InitProvince, each building counts for at most 3
        // levels.
        int baseWithFarms = foodProduced + Mathf.Min(farmLvl, 3) * 3;
        int baseWithPastures = baseWithFarms + Mathf.Min(pasturesLvl, 3) * 3;
        int baseWithFisherman = baseWithPastures + Mathf.Min(fishermanLvl, 3) * 2;
        return baseWithFisherman + Mathf.Min(huntersLvl, 3) * 2;
    }

    /// <summary>
    /// Add action to province based on passed SO
    /// </summary>
    public void AddAction(AttackScoutAction input)
    {
        // Type 1 is an attack and any other type is a scout. When this province is the source the
        // target is recorded; otherwise the attacker or scouter is recorded.
        ongoingActions.Add(input.actionID);
        if (input.sourceProvince == this.provinceID)
        {
            if (input.type == ScoutModel.ActionType.MILITARY)
            {
                outgoingAttack.Add(input.targetProvince);
            }
            else
            {
                outgoingScout.Add(input.targetProvince);
            }
        }
        else
        {
            if (input.type == ScoutModel.ActionType.MILITARY)
            {
                incomingAttack.Add(input.sourceProvince);
            }
            else
            {
                incomingScout.Add(input.sourceProvince);
            }
        }
    }

    /// <summary>
    /// Remove action to province based on passed SO
    /// </summary>
    public void RemoveAction(AttackScoutAction input)
    {
        // Removal tolerates actions that were never added. List.Remove only drops the first
        // matching province ID.
        if (ongoingActions.Contains(input.actionID))
        {
            ongoingActions.Remove(input.actionID);
        }

        if (input.sourceProvince == this.provinceID)
        {
            if (input.type == ScoutModel.ActionType.MILITARY)
            {
                outgoingAttack.Remove(input.targetProvince);
            }
            else
            {
                outgoingScout.Remove(input.targetProvince);
                // Only an outgoing scout clears the scouting flag. Ending an outgoing attack
                // leaves attacking untouched.
                scouting = false;

            }
        }
        else
        {
            if (input.type == ScoutModel.ActionType.MILITARY)
            {
                incomingAttack.Remove(input.sourceProvince);
            }
            else
            {
                incomingScout.Remove(input.sourceProvince);
            }
        }
    }
    //Modifiers

    /// <summary>
    /// Halves the military strength of the province.
    /// </summary>
    public void SetHalvedMilitary(AttackScoutAction attSA)
    {
        hasTroopsOut = true;
        // The division is done on ints before the cast, so odd values round down. Example: attack
        // 15 gives a penalty of 7.
        attackTempDamage = Mathf.CeilToInt((float)(ProvinceAccess.pa.GetAttackWithoutGovernor(this.provinceID) / 2));
        defenseTempDamage = Mathf.CeilToInt((float)(ProvinceAccess.pa.GetDefenseWithoutGovernor(this.provinceID) / 2));

        // Type 2 rows are keyed by the action ID, so RestoreMilitary must be called with the same
        // action to remove them.
        AddModifier(provinceID, 4, 2, attSA.actionID, -attackTempDamage, "Troops out of the province", 1);
        AddModifier(provinceID, 5, 2, attSA.actionID, -defenseTempDamage, "Troops out of the province", 1);
    }

    /// <summary>
    /// Halves the scout strength of the province.
    /// </summary>
    public void SetHalvedScouts(AttackScoutAction attSA)
    {
        hasScoutsOut = true;
        // This uses the same int division as above. Example: espionage 9 gives a penalty of 4.
        espionageTempDamage = Mathf.CeilToInt((float)(ProvinceAccess.pa.GetEspionageWithoutGovernor(this.provinceID) / 2));
        AddModifier(provinceID, 6, 2, attSA.actionID, -espionageTempDamage, "Scouts out of the province", 1);
    }

    /// <summary>
    /// Restores the military strength of the province based on received attack and defense scores.
    /// </summary>
    public void RestoreMilitary(AttackScoutAction attSA)
    {
        hasTroopsOut = false;
        RemoveModifier(4, 2, attSA.actionID);
        RemoveModifier(5, 2, attSA.actionID);
    }

    /// <summary>
    /// Restores the military strength of the province based on received attack and defense scores.
    /// </summary>
    public void RestoreMilitaryEmergency()
    {
        // Clears every troops-out row at once, without needing the action ID.
        hasTroopsOut = false;
        attacking = false;
        RemoveTroopsOutModifier();
    }

    /// <summary>
    /// Restores the espionage strength of the province based on received espionage score.
    /// </summary>
    public void RestoreScoutsEmergency()
    {
        // Clears every scouts-out row at once, without needing the action ID.
        hasScoutsOut = false;
        scouting = false;
        RemoveScoutsOutModifier();
    }

    /// <summary>
    /// Restores the military strength of the province based on received attack and defense scores.
    /// </summary>
    public void RestoreMilitary(int attSAID)
    {
        hasTroopsOut = false;
        RemoveModifier(4, 2, attSAID);
        RemoveModifier(5, 2, attSAID);
    }

    /// <summary>
    /// Restores the military strength of the province based on received attack and defense scores.
    /// </summary>
    public void RestoreTroopsOut()
    {
        // Removes rows by their text. The string must match the one used in SetHalvedMilitary
        // exactly.
        provinceReinforced = -1;
        hasTroopsOut = false;
        RemoveModifier(4, "Troops out of the province");
        RemoveModifier(5, "Troops out of the province");

    }
    /// <summary>
    /// Restores the espionage strength of the province based on received espionage score.
    /// </summary>
    public void RestoreEspionage(AttackScoutAction attSA)
    {
        hasScoutsOut = false;
        scouting = false;
        RemoveModifier(6, 2, attSA.actionID);
    }

    /// <summary>
    /// Used to debug reinforcements.
    /// </summary>
    public void DebugReinforcements()
    {
    }
    /// <summary>
    /// Checks if there are problematic reinforcements in the province.
    /// </summary>
    public void HasProblematicReinforcements()
    {
        // Keys are collected first and removed after the loop, because a Dictionary cannot be
        // changed while it is being enumerated.
        List<int> teamsToRemove = new List<int>();
        if (hasReinforcements)
        {
            foreach (KeyValuePair<int, int> kvp in reinforcementIDs)
            {
                // A reinforcement counts as over once the sending province is neither attacking
                // nor has troops out.
                if (!GameDataManager._gm.Provinces()[kvp.Key].attacking && !GameDataManager._gm.Provinces()[kvp.Key].hasTroopsOut)
                {
                    try
                    {
                        teamsToRemove.Add(kvp.Key);
                        // The row names must match the ones used when the reinforcement modifiers
                        // were added, or nothing is removed.
                        RemoveModifier(PropertyType.LandAttackPercentModifier, "Reinforcements from " + ProvinceAccess.pa.GetName(kvp.Key));
                        RemoveModifier(PropertyType.LandDefensePercentModifier, "Reinforcements from " + ProvinceAccess.pa.GetName(kvp.Key));
                        GameDataManager._gm.Provinces()[kvp.Key].RestoreTroopsOut();
                    }
                    catch (System.Exception)
                    {
                        Debug.Log("Problem with restoring reinforcements");
                    }
                }
            }
            foreach (int kvp in teamsToRemove)
                reinforcementIDs.Remove(kvp);
            // The flag is cleared only once no reinforcements remain.
            if (reinforcementIDs.Count <= 0)
                hasReinforcements = false;
    
        }
    }


    /// <summary>
    /// Initializes the province with its ID and sets up modifier dictionaries.
    /// </summary>
    /// <param name="id">The province identifier.</param>
    /// <returns>void</returns>
    public void InitProvince(int id)
    {
        // Every collection is created here. AddAction, the modifier helpers and the reinforcement
        // code all assume InitProvince has already run.
        provinceID = id;
        modifiers = new ProvinceModifiers();
        rebelliousEvents = new Dictionary<int, EventAndDuration>();
        activeRandomEvents = new List<int>();
        reinforcementIDs = new Dictionary<int, int>();
        neighbors = new List<int>();
        naturalResources = new List<string>();
        ongoingActions = new List<int>();
        outgoingScout = new List<int>();
        incomingScout = new List<int>();
        outgoingAttack = new List<int>();
        incomingAttack = new List<int>();

        attackValue = defenseValue = 10;
        int startProvince = 0;
        // && binds tighter than ||. The start province is read from the manager when there is no
        // manager and no active campaign, or when the manager is in sandbox mode; otherwise it
        // stays 0.
        if (GlobalGameManager._manager == null && !CampaignManager.campaign.IsCampaignActive() || GlobalGameManager._manager != null && GlobalGameManager._manager.isSandbox)
            startProvince = GlobalGameManager._manager == null ? 0 : GlobalGameManager._manager.startProvince;

        // The start province becomes the player's HQ, fully scouted, with its stats taken from the
        // difficulty.
        if (provinceID == startProvince)
        {
            this.hasHeadQuarter = true;
            GameDataManager._gm.SetHQProvince(provinceID);
            this.provinceOwner = 1;
            this.scoutedStatus = 2;
            attackValue = Difficulty.diff.mods.attack;
            defenseValue = Difficulty.diff.mods.defense;
            espionage = Difficulty.diff.mods.espionage;
            authorityValue = Difficulty.diff.mods.authority;
            rebelliousActivity = Difficulty.diff.mods.rebelliousActivity;
            happiness = Difficulty.diff.mods.happiness;
            exposed = true;
            underControl = true;
            GameDataManager._gm.AddPlayerProvince(provinceID);
        }
        else if (provinceID == 18 || provinceID == 19 || provinceID == 20 || provinceID == 21 || provinceID == 24)
        {
            this.provinceOwner = 2;
            // Int Random.Range excludes the upper bound, so these values fall in 15..34. Range(0,
            // 0) always returns 0.
            attackValue = UnityEngine.Random.Range(15, 35);
            defenseValue = UnityEngine.Random.Range(15, 35);
            espionage = UnityEngine.Random.Range(15, 35);
            authorityValue = UnityEngine.Random.Range(0, 20);
            rebelliousActivity = UnityEngine.Random.Range(0, 0);
            happiness = UnityEngine.Random.Range(0, 20);
        }
        else if (provinceID == 25)
        {
            this.provinceOwner = 2;
            // Province 25 gets a wider stat range (15..44) and lower authority and happiness
            // (0..9) than the other enemy provinces.
            attackValue = UnityEngine.Random.Range(15, 45);
            defenseValue = UnityEngine.Random.Range(15, 45);
            espionage = UnityEngine.Random.Range(15, 45);
            authorityValue = UnityEngine.Random.Range(0, 10);
            rebelliousActivity = UnityEngine.Random.Range(0, 0);
            happiness = UnityEngine.Random.Range(0, 10);
        }
        else
        {
            provinceOwner = 0;
            // Neutral provinces get stats in 5..19 and rebelliousness in 5..24.
            this.attackValue = UnityEngine.Random.Range(5, 20);
            this.defenseValue = UnityEngine.Random.Range(5, 20);
            this.espionage = UnityEngine.Random.Range(5, 20);
            this.authorityValue = UnityEngine.Random.Range(5, 20);
            rebelliousActivity = UnityEngine.Random.Range(5, 25);
            happiness = UnityEngine.Random.Range(0, 25);
        }
        this.scoutingResults = new ScoutingResults(this.provinceOwner);


        // settlementClass may not be set yet here, in which case the fallback cap of 3 per food
        // building applies.
        food = RefreshFoodProduction();
    }

    /// <summary>
    /// Late initialization for adding modifiers and building assets.
    /// </summary>
    public IEnumerator LateInit()
    {
        // The tax row starts at 25, the same as the default taxPercentage. The happiness row for
        // taxes starts at zero.
        AddModifier(provinceID, 0, 6, 0, 25, "Taxes", 1);
        AddModifier(provinceID, 9, 6, 0, 0, "Taxes", 1);

        AddModifier(provinceID, 8, 6, 2, rebellionChanceModifier, "Province modifier", 3);

        // The building system has to exist before InstantBuildAsset, which writes into
        // assetsLevels. Building also needs settlementClass to be set.
        InitBuildingSystem();
        if (this.provinceOwner != 1)
        {
            // Non-player provinces get a chance of a governor, a first Farm, and a random number
            // of extra assets by settlement type.
            RandomizeNewGovernor();
            InstantBuildAsset("Farm", 1);
            InitProvinceAssets();
        }
        else
        {
            // The player's start always gets a Farm and a Command Post at tier 1.
            InstantBuildAsset("Farm", 1);
            InstantBuildAsset("Command Post", 1);
        }
        yield return null;
    }
    /// <summary>
    /// Resets the turn modifiers to their default values.
    /// </summary>
    /// <returns>void</returns>
    public void ResetTurnMods()
    {
        // Current values are copied into the old* fields before the turn counters are zeroed, so
        // the change from last turn can still be shown.
        oldAttack = attackValue;
        oldDefense = defenseValue;
        oldEspionage = espionage;
        oldAuthority = authorityValue;
        oldHappiness = happiness;
        oldFood = food;
        oldWood = woodProduction;
        oldStone = stoneProduction;
        oldIron = ironProduction;
        oldResearch = researchPointsProduction;
        oldGold = goldProduction;
        oldRebellious = rebelliousActivity;

        oldattackModifier = attackModifier;
        olddefenseModifier = defenseModifier;
        oldespionageModifier = espionageModifier;
        oldauthorityModifier = authorityModifier;
        oldhappinessModifier = happinessModifier;
        oldfoodModifier = foodModifier;
        oldproductionModifier = productionModifier;
        oldwoodModifier = woodModifier;
        oldstoneModifier = stoneModifier;
        oldironModifier = ironModifier;
        oldresearchModifier = researchModifier;
        oldgoldModifier = goldModifier;
        oldrebelliousModifier = rebelliousModifier;

        oldTurnGoldMod = turnGoldMod;
        oldTurnWoodMod = turnWoodMod;
        oldTurnStoneMod = turnStoneMod;
        oldTurnIronMod = turnIronMod;

        // Every per-turn counter is zeroed, but only the gold, wood, stone and iron ones are kept
        // in the old* fields.
        turnAuthMod = turnHapMod = turnAttMod = turnDefMod = turnRebMod = turnEspMod = turnPopMod = turnFooMod = turnResMod = 0;
        turnResourcesMod = turnWoodMod = turnStoneMod = turnGoldMod = turnIronMod = 0;
    }

    /// <summary>
    /// Adds a modifier to a specific stat category.
    /// </summary>
    /// <param name="category">The category type (e.g., population, resources).</param>
    /// <param name="type">The modifier type.</param>
    /// <param name="ID">Modifier ID.</param>
    /// <param name="modifier">The value of the modifier.</param>
    /// <param name="modifierText">Description for tooltips</param>
    /// <param name="durationMode"></param>
    /// <returns>void</returns>
    public void AddModifier(int provinceID, int category, int type, int ID, int modifier, string modifierText, int durationMode)
    {
        ModifierToStatistic modTS = new ModifierToStatistic(provinceID, category, type, ID);
        modTS.InitModifier(modifier, modifierText, durationMode);

        modifiers.AddModifier(category, type, ID, modTS);

    }
    public void AddModifier(int provinceID, int category, int type, int ID, int modifier, string modifierText, int durationMode, bool secret)
    {
        ModifierToStatistic modTS = new ModifierToStatistic(provinceID, category, type, ID);
        modTS.InitModifier(modifier, modifierText, durationMode);
        // The row is always marked secret, whatever value is passed in.
        modTS.secret = true;
        modifiers.AddModifier(category, type, ID, modTS);
    }
    /// <summary>
    /// This overload passes durationData through for modifiers that need a duration value.
    /// </summary>
    public void AddModifier(int provinceID, int category, int type, int ID, int modifier, string modifierText, int durationMode, int durationData)
    {
        ModifierToStatistic modTS = new ModifierToStatistic(provinceID, category, type, ID);
        modTS.InitModifier(modifier, modifierText, durationMode, durationData);

        modifiers.AddModifier(category, type, ID, modTS);

    }

    public void ModifyModifier(int category, int type, int ID, int newValue)
    {
        modifiers.ModifyModifier(category, type, ID, newValue);
    }

    public void AddToModifier(int category, int type, int ID, int newValue)
    {
        modifiers.AddToModifier(category, type, ID, newValue);
    }

    public void ModifyModifier(int category, int type, int ID, int newValue, string newText)
    {
        modifiers.ModifyModifier(category, type, ID, newValue, newText);
    }

    public void RemoveModifier(int category, int type, int modifierID)
    {
        modifiers.RemoveModifier(category, type, modifierID);
    }
    public void RemoveModifier(int category, string name)
    {
        modifiers.RemoveModifierByName(category, name);
    }

    public void RemoveTroopsOutModifier()
    {
        modifiers.RemoveTroopsOutModifier();
    }
    public void RemoveScoutsOutModifier()
    {
        modifiers.RemoveScoutsOutModifier();
    }

    public void CheckTimedModifiers()
    {
        modifiers.CheckTimedModifiers();
    }

    /// <summary>
    /// Calculates the effect of tax changes on happiness
    /// </summary>
    /// <returns>void</returns>
    public void HappinessModifierFromTaxes()
    {
        int currentTax = this.taxPercentage;
        // Integer division in 5-point steps. Examples: tax 10 gives +3, tax 0 gives +5, 25 gives
        // 0, 26–29 give -1, and 30 gives -2.
        int difffFromDefault = currentTax / 5;
        if (currentTax < 25)
        {
            this.taxHappinessModifier = 5 - difffFromDefault;
        }
        else if (currentTax > 25)
        {
            this.taxHappinessModifier = -(difffFromDefault - 4);
        }
        else
        {
            this.taxHappinessModifier = 0;
        }
    }

    //building system

    /// <summary>
    /// Initializes assets for a province based on its settlement type.
    /// </summary>
    /// <returns>void</returns>
    public void InitProvinceAssets()
    {
        int amountOfAssets = 0;
        // Types 0 and 3 (capitals) get 1–3 assets, 1 and 4 get 2–5, and 2 and 5 get 3–7. Any other
        // type gets none.
        switch (settlementType)
        {
            case 0:
                amountOfAssets = UnityEngine.Random.Range(1, 4);
                break;
            case 1:
                amountOfAssets = UnityEngine.Random.Range(2, 6);
                break;
            case 2:
                amountOfAssets = UnityEngine.Random.Range(3, 8);
                break;
            case 3:
                amountOfAssets = UnityEngine.Random.Range(1, 4);
                break;
            case 4:
                amountOfAssets = UnityEngine.Random.Range(2, 6);
                break;
            case 5:
                amountOfAssets = UnityEngine.Random.Range(3, 8);
                break;
        }

        this.PreliminaryBuilding(amountOfAssets);
    }

    /// <summary>
    /// Preliminary building process for new settlements.
    /// </summary>
    public void PreliminaryBuilding(int amountOfAssets)
    {
        List<int> categories = new List<int>();
        bool searching = true;
        int maxAttempts = 4;
        for (int i = 0; i < amountOfAssets; i++)
        {
            categories = new List<int>();
            // The roll is 0..99. The branches cover 51%, 25%, 15% and 9% of rolls and pick which
            // category is tried first.
            int roll = UnityEngine.Random.Range(0, 100);
            if (settlementClass.category == "Military")
            {
                if (roll <= 50)
                {
                    categories.Add(0);

                    categories.Add(2);

                    categories.Add(1);

                    categories.Add(3);
                }
                else if (roll <= 75)
                {
                    categories.Add(2);

                    categories.Add(0);

                    categories.Add(1);

                    categories.Add(3);
                }
                else if (roll <= 90)
                {
                    categories.Add(1);

                    categories.Add(2);

                    categories.Add(0);

                    categories.Add(3);
                }
                else
                {
                    categories.Add(3);

                    categories.Add(1);

                    categories.Add(2);

                    categories.Add(0);
                }
            }
            else if (roll <= 50)
            {
                categories.Add(2);

                categories.Add(3);

                categories.Add(0);

                categories.Add(1);
            }
            else if (roll <= 75)
            {
                categories.Add(3);

                categories.Add(2);

                categories.Add(0);

                categories.Add(1);
            }
            else if (roll <= 90)
            {
                categories.Add(0);

                categories.Add(2);

                categories.Add(3);

                categories.Add(1);
            }
            else
            {
                categories.Add(1);

                categories.Add(2);

                categories.Add(3);

                categories.Add(0);
            }
            // Availability is recomputed on every pass, because FinishBuildingAsset has just
            // raised a level.
            CheckAvailableAssets(0);
            CheckAvailableAssets(1);
            CheckAvailableAssets(2);
            CheckAvailableAssets(3);
            searching = true;
            int categoryIndex = 0;
            int attempts = 0;
            while (searching)
            {
                Asset asset = null;
                asset = this.PickNextAsset(categories[categoryIndex]);
                searching = asset == null;
                if (searching)
                {
                    categoryIndex++;
                    // maxAttempts matches the four categories, so each is tried once before the
                    // asset is skipped.
                    if (categoryIndex >= maxAttempts)
                    {
                        searching = false;
                    }
                }
                else
                {
                    this.beingBuilt = asset;
                    // The asset is built instantly, so no resources are spent.
                    this.FinishBuildingAsset(true);
                    searching = false;
                }
                attempts++;
                // An extra guard that always ends the loop.
                if (attempts >= 20)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Initializes building system parameters.
    /// </summary>
    /// <returns>void</returns>
    public void InitBuildingSystem()
    {
        buildingQueue = new Queue<Asset>();
        assetsLevels = new Dictionary<string, int>();
        availableAssets = new Dictionary<string, bool>();
        InitBuildingData();
        buildingPriorities = new List<int>();
        // The default order is food (2), economy (3), military (0), then generic (1).
        buildingPriorities.Add(2);
        buildingPriorities.Add(3);
        buildingPriorities.Add(0);
        buildingPriorities.Add(1);

        militaryAssets = new List<string>();
        militaryAssets.Add("Command Post");
        militaryAssets.Add("Guards Post");
        militaryAssets.Add("Barracks");
        militaryAssets.Add("Fortifications");
        militaryAssets.Add("Scouts Post");

        genericAssets = new List<string>();
        genericAssets.Add("Laboratory");
        genericAssets.Add("Infrastructures");
        genericAssets.Add("Temple");

        foodAssets = new List<string>();
        foodAssets.Add("Farm");
        foodAssets.Add("Pastures");
        foodAssets.Add("Hunter's Lodge");
        foodAssets.Add("Fisherman");

        economyAssets = new List<string>();
        economyAssets.Add("Logging Camp");
        economyAssets.Add("Quarry");
        economyAssets.Add("Iron Mine");
        economyAssets.Add("Market");
        economyAssets.Add("Tax Office");
    }

    //managing assets
    /// <summary>
    /// Checks nad sets what assets can be constructed based on the province's settlement class
    /// </summary>
    /// <returns>int</returns>
    public int CheckAvailableAssets(int category)
    {
        int remaining = 0;
        switch (category)
        {
            case 0: // Military Assets
                availableMilitaryAssets = 0;
                // Military caps count the highest tier already queued or in progress as well as
                // built levels, so the same tier cannot be queued twice. The other categories
                // count built levels only.
                availableMilitaryAssets += remaining = settlementClass.maxCommandPost - Mathf.Max(this.assetsLevels["Command Post"], MaxTierInQueue("Command Post"));
                availableAssets["Command Post"] = remaining > 0;
                availableMilitaryAssets += remaining = settlementClass.maxGuardsPost - Mathf.Max(this.assetsLevels["Guards Post"], MaxTierInQueue("Guards Post"));
                availableAssets["Guards Post"] = remaining > 0;
                availableMilitaryAssets += remaining = settlementClass.maxBarracks - Mathf.Max(this.assetsLevels["Barracks"], MaxTierInQueue("Barracks"));
                availableAssets["Barracks"] = remaining > 0;
                availableMilitaryAssets += remaining = settlementClass.maxFortifications - Mathf.Max(this.assetsLevels["Fortifications"], MaxTierInQueue("Fortifications"));
                availableAssets["Fortifications"] = remaining > 0;
                availableMilitaryAssets += remaining = settlementClass.maxScoutsPost - Mathf.Max(this.assetsLevels["Scouts Post"], MaxTierInQueue("Scouts Post"));
                availableAssets["Scouts Post"] = remaining > 0;
                return availableMilitaryAssets;
            case 1: // Generic Assets
                availableGenericAssets = 0;
                availableGenericAssets += remaining = settlementClass.maxLaboratory - this.assetsLevels["Laboratory"];
                availableAssets["Laboratory"] = remaining > 0;
                availableGenericAssets += remaining = settlementClass.maxInfrastructures - this.assetsLevels["Infrastructures"];
                availableAssets["Infrastructures"] = remaining > 0;
                availableGenericAssets += remaining = settlementClass.maxTemple - this.assetsLevels["Temple"];
                availableAssets["Temple"] = remaining > 0;
                return availableGenericAssets;
            case 2: // Food Assets
                availableFoodAssets = 0;
                availableFoodAssets += remaining = settlementClass.maxFarm - this.assetsLevels["Farm"];
                availableAssets["Farm"] = remaining > 0;
                // Resource-bound buildings are marked unavailable and left out of the count when
                // the province lacks the matching terrain.
                if (hasGreenland)
                {
                    availableFoodAssets += remaining = settlementClass.maxPastures - this.assetsLevels["Pastures"];
                    availableAssets["Pastures"] = remaining > 0;
                }
                else
                    availableAssets["Pastures"] = false;
                if (hasForests)
                {
                    availableFoodAssets += remaining = settlementClass.maxHuntersLodge - this.assetsLevels["Hunter's Lodge"];
                    availableAssets["Hunter's Lodge"] = remaining > 0;
                }
                else
                    availableAssets["Hunter's Lodge"] = false;
                if (hasWaterBodies)
                {
                    availableFoodAssets += remaining = settlementClass.maxFisherman - this.assetsLevels["Fisherman"];
                    availableAssets["Fisherman"] = remaining > 0;
                }
                else
                    availableAssets["Fisherman"] = false;
                return availableFoodAssets;
            case 3: // Economy Assets
                availableEconomyAssets = 0;
                availableEconomyAssets += remaining = settlementClass.maxMarket - this.assetsLevels["Market"];
                availableAssets["Market"] = remaining > 0;
                availableEconomyAssets += remaining = settlementClass.maxTaxOffice - this.assetsLevels["Tax Office"];
                availableAssets["Tax Office"] = remaining > 0;
                if (hasForests)
                {
                    availableEconomyAssets += remaining = settlementClass.maxLoggingCamp - this.assetsLevels["Logging Camp"];
                    availableAssets["Logging Camp"] = remaining > 0;
                }
                else
                    availableAssets["Logging Camp"] = false;
                if (hasOreDeposits)
                {
                    availableEconomyAssets += remaining = settlementClass.maxIronMine - this.assetsLevels["Iron Mine"];
                    availableAssets["Iron Mine"] = remaining > 0;
                }
                else
                    availableAssets["Iron Mine"] = false;
                if (hasStones)
                {
                    availableEconomyAssets += remaining = settlementClass.maxQuarry - this.assetsLevels["Quarry"];
                    availableAssets["Quarry"] = remaining > 0;
                }
                else
                    availableAssets["Quarry"] = false;
                return availableEconomyAssets;
        }
        // Categories outside 0..3 report nothing available.
        return 0;
    }

    /// <summary>
    /// Executes the building process for the province this turn.
    /// </summary>
    public void CheckTurnBuilding()
    {
        // The instant-buy flag is reset at the start of every turn.
        instaboughtThisTurn = false;
        if (!productionStopped)
        {
            if (isBuilding)
            {
                // Construction only advances during the day phase.
                if (GameDataManager._gm.IsDay())
                {
                    BuildingAsset();
                }
            }
            else
            {
                // Auto-picking only happens when the province has a governor. Queued items are
                // picked by CheckNextToBuild only when something is still available.
                if (this.beingBuilt == null && ProvinceAccess.pa.GetGovernor(provinceID) != null)
                {
                    CheckAvailableAssets(0);

                    CheckAvailableAssets(1);

                    CheckAvailableAssets(2);

                    CheckAvailableAssets(3);

                    if (availableGenericAssets + availableFoodAssets + availableEconomyAssets + availableMilitaryAssets > 0)
                    {
                        CheckNextToBuild();
                    }
                }
                if (beingBuilt != null)
                {
                    StartBuildingAsset();
                }
            }
        }

    }
    /// <summary>
    /// Executes the building process for the enemy province this turn.
    /// </summary>
    public IEnumerator CheckEnemyProvinceTurnBuilding()
    {
        List<int> categories = new List<int>();
        bool searching = true;
        int maxAttempts = 4;

        // Small chance to build something
        if (UnityEngine.Random.Range(0, 100) <= 3)
        {
            int roll = UnityEngine.Random.Range(0, 100);
            if (settlementClass.category == "Military")
            {
                if (roll <= 50)
                {
                    categories.Add(0);
                    categories.Add(2);
                    categories.Add(1);
                    categories.Add(3);
                }
                else if (roll <= 75)
                {
                    categories.Add(2);
                    categories.Add(0);
                    categories.Add(1);
                    categories.Add(3);
                }
                else if (roll <= 90)
                {
                    categories.Add(1);
                    categories.Add(2);
                    categories.Add(0);
                    categories.Add(3);
                }
                else
                {
                    categories.Add(3);
                    categories.Add(1);
                    categories.Add(2);
                    categories.Add(0);
                }
            }
            else
            {
                if (roll <= 50)
                {
                    categories.Add(2);
                    categories.Add(3);
                    categories.Add(0);
                    categories.Add(1);
                }
                else if (roll <= 75)
                {
                    categories.Add(3);
                    categories.Add(2);
                    categories.Add(0);
                    categories.Add(1);
                }
                else if (roll <= 90)
                {
                    categories.Add(0);
                    categories.Add(2);
                    categories.Add(3);
                    categories.Add(1);
                }
                else
                {
                    categories.Add(1);
                    categories.Add(2);
                    categories.Add(3);
                    categories.Add(0);
                }
            }

            CheckAvailableAssets(0);
            CheckAvailableAssets(1);
            CheckAvailableAssets(2);
            CheckAvailableAssets(3);
            searching = true;
            int categoryIndex = 0;
            int attempts = 0;
            while (searching)
            {
                // An enemy's pick is finished at once, with no cost and no build time.
                Asset asset = null;
                asset = this.PickNextAsset(categories[categoryIndex]);
                searching = asset == null;
                if (searching)
                {
                    categoryIndex++;
                    if (categoryIndex >= maxAttempts)
                    {
                        searching = false;
                    }
                }
                else
                {
                    this.beingBuilt = asset;
                    this.FinishBuildingAsset(true);
                    searching = false;
                }
                attempts++;
                if (attempts >= 20)
                {
                    break;
                }
            }
        }
        yield return null;
    }




    /// <summary>
    /// Initializes building data, asset levels, and availability.
    /// </summary>
    /// <returns>void</returns>
    public void InitBuildingData()
    {
        // Every asset name used elsewhere must be a key here, because lookups index the
        // dictionaries directly and throw on a missing name.
        this.assetsLevels.Add("Command Post", 0);
        this.assetsLevels.Add("Guards Post", 0);
        this.assetsLevels.Add("Barracks", 0);
        this.assetsLevels.Add("Fortifications", 0);
        this.assetsLevels.Add("Scouts Post", 0);

        this.assetsLevels.Add("Laboratory", 0);
        this.assetsLevels.Add("Infrastructures", 0);
        this.assetsLevels.Add("Temple", 0);

        this.assetsLevels.Add("Farm", 0);
        this.assetsLevels.Add("Pastures", 0);
        this.assetsLevels.Add("Hunter's Lodge", 0);
        this.assetsLevels.Add("Fisherman", 0);

        this.assetsLevels.Add("Logging Camp", 0);
        this.assetsLevels.Add("Quarry", 0);
        this.assetsLevels.Add("Iron Mine", 0);
        this.assetsLevels.Add("Market", 0);
        this.assetsLevels.Add("Tax Office", 0);

        this.availableAssets.Add("Command Post", true);
        this.availableAssets.Add("Guards Post", true);
        this.availableAssets.Add("Barracks", true);
        this.availableAssets.Add("Fortifications", true);
        this.availableAssets.Add("Scouts Post", true);

        this.availableAssets.Add("Laboratory", true);
        this.availableAssets.Add("Infrastructures", true);
        this.availableAssets.Add("Temple", true);

        this.availableAssets.Add("Farm", true);
        this.availableAssets.Add("Pastures", true);
        this.availableAssets.Add("Hunter's Lodge", true);
        this.availableAssets.Add("Fisherman", true);

        this.availableAssets.Add("Logging Camp", true);
        this.availableAssets.Add("Quarry", true);
        this.availableAssets.Add("Iron Mine", true);
        this.availableAssets.Add("Market", true);
        this.availableAssets.Add("Tax Office", true);
    }

    /// <summary>
    /// Adjusts priorities of building categories for the province.
    /// </summary>
    /// <returns>void</returns>
    public void BuildingPriorities(int newCat, int oldPosition, int newPosition)
    {
        // Moves a category within the list. newCat must be the entry at oldPosition, because that
        // entry is removed and newCat is inserted in its place.
        if (newPosition <= 3 && newPosition >= 0)
        {
            if (oldPosition > newPosition)
            {
                this.buildingPriorities.RemoveAt(oldPosition);
                this.buildingPriorities.Insert(newPosition, newCat);
            } else if (oldPosition < newPosition)
            {
                this.buildingPriorities.RemoveAt(oldPosition);
                this.buildingPriorities.Insert(newPosition, newCat);
            }
        }
    }

    /// <summary>
    /// Determines the next asset to build for the province. Either player's or random enemy provinces.
    /// </summary>
    /// <returns>void</returns>
    public void CheckNextToBuild()
    {
        bool searching = true;
        int maxAttempts = 3;
        int i = 0;
        List<int> categories = new List<int>();
        // Queued items always come before automatic picks.
        if (buildingQueue.Count > 0)
        {
            beingBuilt = buildingQueue.First();
            buildingQueue.Dequeue();
        }
        else if (GameDataManager._gm.GetOfficer(this.governorID) != null && !ProvinceAccess.pa.HasHQ(provinceID))
        {
            // Leadership lowers the roll by up to 20, which makes the top priority more likely.
            // Example: leadership 50 gives 10, and a roll of 98 becomes 88, taking the first
            // branch.
            int leadership = Mathf.Clamp(Mathf.CeilToInt(MainCharacterManager._mcm.GetLeadership() / 5), 0, 20);
            int roll = UnityEngine.Random.Range(1, 101) - leadership;
            // A roll at or below 0 also takes the first branch.
            if (roll <= 92)
            {
                categories.Add(this.buildingPriorities[0]);
                categories.Add(this.buildingPriorities[1]);
                categories.Add(this.buildingPriorities[2]);
                categories.Add(this.buildingPriorities[3]);
            }
            else if (roll <= 95)
            {
                categories.Add(this.buildingPriorities[1]);
                categories.Add(this.buildingPriorities[0]);
                categories.Add(this.buildingPriorities[2]);
                categories.Add(this.buildingPriorities[3]);
            }
            else if (roll <= 100)
            {
                categories.Add(this.buildingPriorities[2]);
                categories.Add(this.buildingPriorities[0]);
                categories.Add(this.buildingPriorities[1]);
                categories.Add(this.buildingPriorities[3]);
            }
            int attempts = 0;
            while (searching)
            {
                Asset asset = null;
                asset = this.PickNextAsset(categories[i]);
                searching = asset == null;
                if (searching)
                {
                    i++;
                    // With maxAttempts at 3, the fourth category in the order is never tried.
                    if (i >= maxAttempts)
                    {
                        searching = false;
                        break;
                    }
                }
                else
                {
                    this.beingBuilt = asset;
                    break;
                }
                attempts++;
                if (attempts >= 50)
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Toggles the production status of the province (whether it pauses the building project or not)
    /// </summary>
    /// <returns>bool</returns>
    public bool ToggleBuilding()
    {
        this.productionStopped = !this.productionStopped;
        // Pausing clears the shown costs; resuming pays one turn's share right away.
        if (productionStopped)
        {
            ResetBuildingCosts();
        }
        else
        {
            if (beingBuilt != null)
            {
                // Each resource pays at most what the province produces without building. Example:
                // 30 gold left with a production of 10 pays 10.
                this.turnGoldCost = Mathf.Min(beingBuilt.goldLeft, ProvinceAccess.pa.GetGoldProductionWithoutBuilding(provinceID));
                this.turnWoodCost = Mathf.Min(beingBuilt.woodLeft, ProvinceAccess.pa.GetWoodProductionWithoutBuilding(provinceID));
                this.turnStoneCost = Mathf.Min(beingBuilt.stoneLeft, ProvinceAccess.pa.GetStoneProductionWithoutBuilding(provinceID));
                this.turnIronCost = Mathf.Min(beingBuilt.ironLeft, ProvinceAccess.pa.GetIronProductionWithoutBuilding(provinceID));

                beingBuilt.goldLeft = Mathf.Clamp(beingBuilt.goldLeft - turnGoldCost, 0, int.MaxValue);
                beingBuilt.woodLeft = Mathf.Clamp(beingBuilt.woodLeft - turnWoodCost, 0, int.MaxValue);
                beingBuilt.stoneLeft = Mathf.Clamp(beingBuilt.stoneLeft - turnStoneCost, 0, int.MaxValue);
                beingBuilt.ironLeft = Mathf.Clamp(beingBuilt.ironLeft - turnIronCost, 0, int.MaxValue);
                float goldLeft = 0f;
                float woodLeft = 0f;
                float stoneLeft = 0f;
                float ironLeft = 0f;
                // The fraction is the share of production that goes to building: 1 when the cost
                // uses it all, otherwise cost divided by production.
                if (turnGoldCost >= ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID))
                {
                    goldLeft = 1;
                }
                else
                {
                    goldLeft = Mathf.Clamp((float)turnGoldCost / ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnWoodCost >= ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID))
                {
                    woodLeft = 1;
                }
                else
                {
                    woodLeft = Mathf.Clamp((float)turnWoodCost / ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnStoneCost >= ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID))
                {
                    stoneLeft = 1;
                }
                else
                {
                    stoneLeft = Mathf.Clamp((float)turnStoneCost / ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnIronCost >= ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID))
                {
                    ironLeft = 1;
                }
                else
                {
                    ironLeft = Mathf.Clamp((float)turnIronCost / ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }
                ProvinceAccess.pa.SetBuildingCosts(provinceID, goldLeft, woodLeft, stoneLeft, ironLeft);
            }

        }
        return productionStopped;
    }

    /// <summary>
    /// Chooses the next building asset based on the category and availability.
    /// </summary>
    /// <param name="category">Category of the building.</param>
    /// <returns>Asset</returns>
    public Asset PickNextAsset(int category)
    {
        string nextAssetName = "";
        // tier stays 0, so every pick is the tier-1 version of the asset.
        int tier = 0;
        bool available = false;
        int i;
        switch (category)
        {
            case 0:
                if (availableMilitaryAssets <= 0)
                {
                    return null;
                }
                available = false;
                // Names are drawn at random with replacement. The search stops after available+1
                // draws and then returns null, even if an available name was never drawn.
                i = availableMilitaryAssets;
                while (!available)
                {
                    available = availableAssets[nextAssetName = militaryAssets[UnityEngine.Random.Range(0, militaryAssets.Count)]];
                    i--;
                    if (i < 0)
                    {
                        return null;
                    }
                }
                return AssetFromClass(TacticalMapManager.tmm.am.assets[nextAssetName], tier);
            case 1:
                if (availableGenericAssets <= 0)
                {
                    return null;
                }
                available = false;
                i = availableGenericAssets;
                while (!available)
                {
                    available = availableAssets[nextAssetName = genericAssets[UnityEngine.Random.Range(0, genericAssets.Count)]];
                    i--;
                    if (i < 0)
                    {
                        return null;
                    }
                }
                return AssetFromClass(TacticalMapManager.tmm.am.assets[nextAssetName], tier);
            case 2:
                if (availableFoodAssets <= 0)
                {
                    return null;
                }
                available = false;
                i = availableFoodAssets;
                while (!available)
                {
                    available = availableAssets[nextAssetName = foodAssets[UnityEngine.Random.Range(0, foodAssets.Count)]];
                    i--;
                    if (i < 0)
                    {
                        return null;
                    }
                }
                return AssetFromClass(TacticalMapManager.tmm.am.assets[nextAssetName], tier);
            case 3:
                if (availableEconomyAssets <= 0)
                {
                    return null;
                }
                available = false;
                i = availableEconomyAssets;
                while (!available)
                {
                    available = availableAssets[nextAssetName = economyAssets[UnityEngine.Random.Range(0, economyAssets.Count)]];
                    i--;
                    if (i < 0)
                    {
                        return null;
                    }
                }
                return AssetFromClass(TacticalMapManager.tmm.am.assets[nextAssetName], tier);
        }
        return null;
    }

    /// <summary>
    /// Adds an asset to the building queue.
    /// </summary>
    /// <param name="asset">The asset to be built.</param>
    /// <returns>void</returns>
    public void EnqueueAsset(Asset asset)
    {
        // An asset only waits in the queue while something is being built or already queued;
        // otherwise it starts at once.
        if (this.beingBuilt != null || this.buildingQueue.Count > 0)
        {
            this.buildingQueue.Enqueue(asset);
        }
        else
        {
            this.beingBuilt = asset;
            StartBuildingAsset();
        }
    }

    /// <summary>
    /// Removes an asset from the building queue at a specific index.
    /// </summary>
    /// <param name="position">The index of the asset to remove.</param>
    /// <returns>void</returns>
    public void DequeueAsset(int position)
    {
        if (this.buildingQueue.Count > 0)
        {
            RemoveAt(buildingQueue, position);
        }
    }
    /// <summary>
    /// Removes an asset from the building queue at a specific index.
    /// </summary>
    /// <param name="queue">The queue.</param>
    /// <param name="itemIndex">The index of the asset to remove.</param>
    /// <returns>void</returns>
    public void RemoveAt(Queue<Asset> queue, int itemIndex)
    {
        // Queue has no indexed removal, so the queue is rebuilt without the item. An index out of
        // range leaves it unchanged.
        List<Asset> list = queue.ToList();
        queue.Clear();

        for (int i = 0; i < list.Count; i++)
        {
            if (i != itemIndex)
                queue.Enqueue(list[i]);
        }
    }

    /// <summary>
    /// Creates an asset based on its class and tier.
    /// </summary>
    /// <param name="asCl">The asset class.</param>
    /// <param name="level">The tier level.</param>
    /// <returns>Asset</returns>
    public Asset AssetFromClass(AssetClass asCl, int level)
    {
        // level is a 0-based index into the cost arrays (0..3), and the asset's tier is level+1
        // (1..4).
        level = Mathf.Clamp(level, 0, 3);
        Asset asset = new Asset(asCl.ID, asCl.category, asCl.name, level + 1, asCl.bonusToStats);
        asset.Init(asCl.gold[level], asCl.wood[level], asCl.stone[level], asCl.iron[level]);
        return asset;
    }

    /// <summary>
    /// Determines the maximum tier for a given asset name that exists in the building queue.
    /// </summary>
    public int MaxTierInQueue(string name)
    {
        // Returns 0 when the queue is empty and the name is not being built, but -1 when the queue
        // is non-empty and holds no match. Callers take the Max with the built level, so both
        // count as nothing queued.
        int result = -1;
        
        if (buildingQueue.Count() == 0)
        {
            if (beingBuilt != null && beingBuilt.name == name)
                return beingBuilt.tier;
            else
                return 0;
        }
        
        else  
        {
            if (beingBuilt != null && beingBuilt.name == name)
                result = beingBuilt.tier;
            foreach (Asset asset in buildingQueue)
            {
                if (asset.name == name)
                {
                    if (asset.tier >= result)
                        result = asset.tier;
                }
            }
            return result;
        }
    }
    
    /// <summary>
    /// Returns the previous tier of asset with <c>name</c> in the province's building.
    /// </summary>
    /// <returns>int</returns>
    public int AssetCurrent(string name)
    {
        switch (name)
        {
            // Military
            case "Command Post":
                return commandPostLvl;
            case "Guards Post":
                return guardsPostLvl;
            case "Scouts Post":
                return scoutsPostLvl;
            case "Barracks":
                return barracksLvl;
            case "Fortifications":
                return fortificationLvl;
            // Food
            case "Farm":
                return farmLvl;
            case "Pastures":
                return pasturesLvl;
            case "Fisherman":
                return fishermanLvl;
            case "Hunter's Lodge":
                return huntersLvl;
            // Generic
            case "Laboratory":
                return laboratoryLvl;
            case "Temple":
                return templeLvl;
            case "Infrastructures":
                return infrastructuresLvl;
            // Economy
            case "Tax Office":
                return taxOfficeLvl;
            case "Market":
                return marketLvl;
            case "Iron Mine":
                return mineLvl;
            case "Quarry":
                return quarryLvl;
            case "Logging Camp":
                return loggingCampLvl;
            default:
                return 0;
        }

    }

    /// <summary>
    /// Returns the max tier availability of asset with <c>name</c> in the province's building.
    /// </summary>
    /// <returns>int</returns>
    public int AssetMax(string name)
    {
        switch (name)
        {
            // Military
            case "Command Post":
                return settlementClass.maxCommandPost;
            case "Guards Post":
                return settlementClass.maxGuardsPost;
            case "Scouts Post":
                return settlementClass.maxScoutsPost;
            case "Barracks":
                return settlementClass.maxBarracks;
            case "Fortifications":
                return settlementClass.maxFortifications;
            // Food
            case "Farm":
                return settlementClass.maxFarm;
            case "Pastures":
                return settlementClass.maxPastures;
            case "Fisherman":
                return settlementClass.maxFisherman;
            case "Hunter's Lodge":
                return settlementClass.maxHuntersLodge;
            // Generic
            case "Laboratory":
                return settlementClass.maxLaboratory;
            case "Temple":
                return settlementClass.maxTemple;
            case "Infrastructures":
                return settlementClass.maxInfrastructures;
            // Economy
            case "Tax Office":
                return settlementClass.maxTaxOffice;
            case "Market":
                return settlementClass.maxMarket;
            case "Iron Mine":
                return settlementClass.maxIronMine;
            case "Quarry":
                return settlementClass.maxQuarry;
            case "Logging Camp":
                return settlementClass.maxLoggingCamp;
            default:
                return 0;
        }

    }

    /// <summary>
    /// Picks the first asset from the building queue.
    /// </summary>
    /// <returns>void</returns>
    public void PickFirstFromQueue()
    {
        this.beingBuilt = buildingQueue.First();
        buildingQueue.Dequeue();
    }

    /// <summary>
    /// Starts building the asset and updates resource costs.
    /// </summary>
    /// <returns>void</returns>
    public void StartBuildingAsset()
    {
        // Only the costs for the coming turn are set here. Resources are first deducted by
        // BuildingAsset.
        this.turnGoldCost = Mathf.Min(beingBuilt.goldLeft, ProvinceAccess.pa.GetGoldProductionWithoutBuilding(provinceID));
        this.turnWoodCost = Mathf.Min(beingBuilt.woodLeft, ProvinceAccess.pa.GetWoodProductionWithoutBuilding(provinceID));
        this.turnStoneCost = Mathf.Min(beingBuilt.stoneLeft, ProvinceAccess.pa.GetStoneProductionWithoutBuilding(provinceID));
        this.turnIronCost = Mathf.Min(beingBuilt.ironLeft, ProvinceAccess.pa.GetIronProductionWithoutBuilding(provinceID));
        float goldLeft = 0f;
        float woodLeft = 0f;
        float stoneLeft = 0f;
        float ironLeft = 0f;
        if (turnGoldCost > ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID))
        {
            goldLeft = 1;
        }
        else
            goldLeft = Mathf.Clamp((float)turnGoldCost / ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID), 0f, 1f);

        if (turnWoodCost > ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID))
        {
            woodLeft = 1;
        }
        else
            woodLeft = Mathf.Clamp((float)turnWoodCost / ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID), 0f, 1f);

        if (turnStoneCost > ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID))
        {
            stoneLeft = 1;
        }
        else
            stoneLeft = Mathf.Clamp((float)turnStoneCost / ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID), 0f, 1f);

        if (turnIronCost > ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID))
        {
            ironLeft = 1;
        }
        else
            ironLeft = Mathf.Clamp((float)turnIronCost / ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID), 0f, 1f);
        ProvinceAccess.pa.SetBuildingCosts(provinceID, goldLeft, woodLeft, stoneLeft, ironLeft);

        isBuilding = true;
    }
    /// <summary>
    /// Finishes the current building process.
    /// </summary>
    /// <returns>void</returns>
    public void FinishBuilding()
    {
        ProvinceAccess.pa.ResetBuildingCosts(this.provinceID);
        this.isBuilding = false;
        this.beingBuilt = null;
    }

    /// <summary>
    /// Begins building the next asset in the building queue.
    /// </summary>
    /// <returns>void</returns>
    public void BuildNext()
    {
        if (this.buildingQueue.Count > 0)
        {
            this.beingBuilt = this.buildingQueue.Dequeue();
            StartBuildingAsset();
        }
    }

    /// <summary>
    /// Processes the ongoing asset building each turn; when completed, finalizes the process, otherwise, updates costs.
    /// </summary>
    /// <returns>void</returns>
    public void BuildingAsset()
    {
        if (this.isBuilding && beingBuilt != null)
        {
            // Completion is checked before paying, so an asset that is already paid does not take
            // another turn.
            if (beingBuilt.goldLeft <= 0 && beingBuilt.woodLeft <= 0 && beingBuilt.stoneLeft <= 0 && beingBuilt.ironLeft <= 0)
            {
                TacticalMapManager.tmm.AddNews(4, "Building completed", "#A completed in #B", beingBuilt.name, this.provinceName);
                this.FinishBuildingAsset(false);
                if (this.buildingQueue.Count > 0)
                {
                    this.beingBuilt = this.buildingQueue.Dequeue();
                    this.StartBuildingAsset();
                }
            }
            else
            {
                this.turnGoldCost = Mathf.Min(beingBuilt.goldLeft, ProvinceAccess.pa.GetGoldProductionWithoutBuilding(provinceID));
                this.turnWoodCost = Mathf.Min(beingBuilt.woodLeft, ProvinceAccess.pa.GetWoodProductionWithoutBuilding(provinceID));
                this.turnStoneCost = Mathf.Min(beingBuilt.stoneLeft, ProvinceAccess.pa.GetStoneProductionWithoutBuilding(provinceID));
                this.turnIronCost = Mathf.Min(beingBuilt.ironLeft, ProvinceAccess.pa.GetIronProductionWithoutBuilding(provinceID));

                // Costs never go below zero.
                beingBuilt.goldLeft = Mathf.Clamp(beingBuilt.goldLeft - turnGoldCost, 0, int.MaxValue);
                beingBuilt.woodLeft = Mathf.Clamp(beingBuilt.woodLeft - turnWoodCost, 0, int.MaxValue);
                beingBuilt.stoneLeft = Mathf.Clamp(beingBuilt.stoneLeft - turnStoneCost, 0, int.MaxValue);
                beingBuilt.ironLeft = Mathf.Clamp(beingBuilt.ironLeft - turnIronCost, 0, int.MaxValue);
                float goldLeft = 0f;
                float woodLeft = 0f;
                float stoneLeft = 0f;
                float ironLeft = 0f;
                if (turnGoldCost >= ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID))
                {
                    goldLeft = 1;
                }
                else
                {
                    goldLeft = Mathf.Clamp((float)turnGoldCost / ProvinceAccess.pa.GetGoldProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnWoodCost >= ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID))
                {
                    woodLeft = 1;
                }
                else
                {
                    woodLeft = Mathf.Clamp((float)turnWoodCost / ProvinceAccess.pa.GetWoodProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnStoneCost >= ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID))
                {
                    stoneLeft = 1;
                }
                else
                {
                    stoneLeft = Mathf.Clamp((float)turnStoneCost / ProvinceAccess.pa.GetStoneProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }

                if (turnIronCost >= ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID))
                {
                    ironLeft = 1;
                }
                else
                {
                    ironLeft = Mathf.Clamp((float)turnIronCost / ProvinceAccess.pa.GetIronProductionWithoutBuilding(this.provinceID), 0f, 1f);
                }
                ProvinceAccess.pa.SetBuildingCosts(provinceID, goldLeft, woodLeft, stoneLeft, ironLeft);
                // Completion is checked again after paying, so an asset finishes on the turn its
                // last resources are paid.
                if (beingBuilt.goldLeft <= 0 && beingBuilt.woodLeft <= 0 && beingBuilt.stoneLeft <= 0 && beingBuilt.ironLeft <= 0)
                {

                    TacticalMapManager.tmm.AddNews(4, "Building completed", "#A completed in #B", beingBuilt.name, this.provinceName);
                    this.FinishBuildingAsset(false);

                    if (this.buildingQueue.Count > 0)
                    {
                        this.beingBuilt = this.buildingQueue.Dequeue();
                        this.StartBuildingAsset();
                    }
                    else
                    {
                        // Once the queue is empty, a governor lets the next asset be picked
                        // automatically, as in CheckTurnBuilding.
                        if (GameDataManager._gm.GetOfficer(ProvinceAccess.pa.GetGovernorID(provinceID)) != null)
                        {
                            CheckAvailableAssets(0);

                            CheckAvailableAssets(1);

                            CheckAvailableAssets(2);

                            CheckAvailableAssets(3);

                            if (availableGenericAssets + availableFoodAssets + availableEconomyAssets + availableMilitaryAssets > 0)
                            {

                                CheckNextToBuild();
                            }
                            if (beingBuilt != null)
                            {
                                StartBuildingAsset();
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Aborts the ongoing asset construction and begins next asset in queue if possible.
    /// </summary>
    /// <returns>void</returns>
    public void AbortBuildingAsset()
    {
        if (beingBuilt != null)
        {
            // The resources already paid for the aborted asset are not returned.
            ProvinceAccess.pa.ResetBuildingCosts(this.provinceID);
            this.isBuilding = false;
            this.beingBuilt = null;

            if (this.buildingQueue.Count > 0)
            {
                this.beingBuilt = this.buildingQueue.Dequeue();
                this.StartBuildingAsset();
            }
        }

    }

    /// <summary>
    /// Speeds up the building process if it possible to do, usually by paying increased upcosts.
    /// </summary>
    /// <returns>void</returns>
    public void SpeedUpBuilding()
    {
    }
    //instant build

    /// <summary>
    /// Instantly constructs an asset.
    /// </summary>
    /// <param name="assetName">The asset name.</param>
    /// <param name="tier">The tier level.</param>
    /// <returns>void</returns>
    public void InstantBuildAsset(string assetName, int tier)
    {
        this.beingBuilt = AssetFromClass(TacticalMapManager.tmm.am.assets[assetName], tier);
        FinishBuildingAsset(true);
    }

    /// <summary>
    /// Finalizes the construction of an asset.
    /// </summary>
    /// <param name="instant">Whether the building was instant.</param>
    /// <returns>void</returns>
    public void FinishBuildingAsset(bool instant)
    {
        // Instant builds never set building costs, so there is nothing to reset.
        if (!instant)
        {
            ProvinceAccess.pa.ResetBuildingCosts(this.provinceID);
        }

        string name = beingBuilt.name;
        switch (name)
        {
            //Military
            case "Command Post":
                // The stored level never goes above the settlement cap. Reaching the cap leaves
                // stats unchanged.
                if (this.commandPostLvl < settlementClass.maxCommandPost)
                {
                    this.commandPostLvl++;
                    // Level 1 creates the type 7 rows keyed by asset ID. Higher levels overwrite
                    // them with level × base value. Example: base 4 at level 3 gives 12.
                    if (this.commandPostLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.commandPostLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Guards Post":
                if (this.guardsPostLvl < settlementClass.maxGuardsPost)
                {
                    this.guardsPostLvl++;
                    if (this.guardsPostLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.guardsPostLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Scouts Post":
                if (this.scoutsPostLvl < settlementClass.maxScoutsPost)
                {
                    this.scoutsPostLvl++;
                    if (this.scoutsPostLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.scoutsPostLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Barracks":
                if (this.barracksLvl < settlementClass.maxBarracks)
                {
                    this.barracksLvl++;
                    if (this.barracksLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.barracksLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Fortifications":
                if (this.fortificationLvl < settlementClass.maxFortifications)
                {
                    this.fortificationLvl++;
                    if (this.fortificationLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.fortificationLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            //Food
            case "Farm":
                // Food buildings add no modifiers; their effect comes from RefreshFoodProduction.
                if (this.farmLvl < settlementClass.maxFarm)
                {
                    this.farmLvl++;
                }
                break;
            case "Pastures":
                if (this.pasturesLvl < settlementClass.maxPastures)
                {
                    this.pasturesLvl++;
                }
                break;
            case "Fisherman":
                if (this.fishermanLvl < settlementClass.maxFisherman)
                {
                    this.fishermanLvl++;
                }
                break;
            case "Hunter's Lodge":
                if (this.huntersLvl < settlementClass.maxHuntersLodge)
                {
                    this.huntersLvl++;
                }
                break;
            case "Laboratory":
                if (this.laboratoryLvl < settlementClass.maxLaboratory)
                {
                    this.laboratoryLvl++;
                    if (this.laboratoryLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.laboratoryLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Temple":
                if (this.templeLvl < settlementClass.maxTemple)
                {
                    this.templeLvl++;
                    if (this.templeLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.templeLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Infrastructures":
                if (this.infrastructuresLvl < settlementClass.maxInfrastructures)
                {
                    this.infrastructuresLvl++;
                    if (this.infrastructuresLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.infrastructuresLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Tax Office":
                if (this.taxOfficeLvl < settlementClass.maxTaxOffice)
                {
                    this.taxOfficeLvl++;
                    if (this.taxOfficeLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.taxOfficeLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Market":
                if (this.marketLvl < settlementClass.maxMarket)
                {
                    this.marketLvl++;
                    if (this.marketLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.marketLvl * bonusToStat.Value);
                        }
                    }
                }
                // The marketplace button is refreshed even when the cap blocked the upgrade.
                TacticalGUIManager.tgm.MarketplaceButtonUpdate();
                break;
            case "Iron Mine":
                if (this.mineLvl < settlementClass.maxIronMine)
                {
                    this.mineLvl++;
                    // Only player provinces add to the campaign's mine count.
                    if (this.provinceOwner == 1)
                        CampaignManager.campaign.AddMine(1);
                    if (this.mineLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.mineLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Quarry":
                if (this.quarryLvl < settlementClass.maxQuarry)
                {
                    this.quarryLvl++;
                    if (this.provinceOwner == 1)
                        CampaignManager.campaign.AddQuarry(1);
                    if (this.quarryLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.quarryLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            case "Logging Camp":
                if (this.loggingCampLvl < settlementClass.maxLoggingCamp)
                {
                    this.loggingCampLvl++;
                    if (this.loggingCampLvl == 1)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.AddModifier(provinceID, bonusToStat.Key, 7, beingBuilt.ID, bonusToStat.Value, beingBuilt.name, 1);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in beingBuilt.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, beingBuilt.ID, this.loggingCampLvl * bonusToStat.Value);
                        }
                    }
                }
                break;
            default:
                break;
        }
        // assetsLevels is raised even when the level field was capped, so the two can differ.
        this.assetsLevels[name]++;
        this.beingBuilt = null;
        this.isBuilding = false;
    }
    /// <summary>
    /// Executes the event after the change in the maximum limit in the settlementClass
    /// </summary>
    /// <returns>void</returns>
    public void LoweredAssetsCap()
    {
        // The keys are copied because DestroyAsset writes to assetsLevels during the loop.
        List<string> keys = assetsLevels.Keys.ToList();
        foreach (string key in keys)
        {
            if (assetsLevels[key] > AssetMax(key))
            {
                // At most 3 tiers are removed per asset.
                DestroyAsset(key, Mathf.Clamp((assetsLevels[key] - AssetMax(key)), 0, 3));
            }
        }
        CleanUpBuildingQueue();
    }
    /// <summary>
    /// Destroys an asset for the province.
    /// </summary>
    public void DestroyAsset(string assetName, int tiersDestroyed)
    {
        Asset asset = null;
        if (this.assetsLevels[assetName] > 0)
        {
            if (this.assetsLevels[assetName] >= 1 && this.assetsLevels[assetName] <= 3)
            {
                // The asset is rebuilt from the current tier only to get its ID and bonus values,
                // which are needed to fix its modifiers.
                asset = AssetFromClass(TacticalMapManager.tmm.am.assets[assetName], this.assetsLevels[assetName] - 1);

                // Example: level 3 with 2 tiers destroyed leaves tier 1 and sends a "declassed"
                // notice; reaching 0 sends a "destroyed" notice.
                int newLevel = Mathf.Clamp(this.assetsLevels[assetName] - tiersDestroyed, 0, 3);
                if (newLevel == 0)
                {
                    this.assetsLevels[assetName] = 0;
                    TacticalMapManager.tmm.AddNews(4, "Asset destroyed", "#A completely destroyed in #B", asset.name, this.provinceName);
                }
                else
                {
                    this.assetsLevels[assetName] = newLevel;
                    TacticalMapManager.tmm.AddNews(4, "Asset declassed", "#A declassed to tier #B in #C", asset.name, this.assetsLevels[assetName].ToString(), this.provinceName);
                }
            }
            else
            {
                // Levels above 3 are not handled. asset stays null, so the level fields and
                // modifiers below are left unchanged.
                Debug.Log("Tried to destroy level " + (this.assetsLevels[assetName]-1));
            }
        }
        else
        {
            Debug.Log("Tried to destroy level " + this.assetsLevels[assetName]);
        }
        if (asset != null)
        {
            switch (assetName)
            {
                // Military
                case "Command Post":
                    // The level field is synced from assetsLevels. At 0 the modifiers are removed;
                    // otherwise they are rescaled to level × base value.
                    this.commandPostLvl = this.assetsLevels[assetName];
                    if (this.commandPostLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.commandPostLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Guards Post":
                    this.guardsPostLvl = this.assetsLevels[assetName];
                    if (this.guardsPostLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.guardsPostLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Scouts Post":
                    this.scoutsPostLvl = this.assetsLevels[assetName];
                    if (this.scoutsPostLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.scoutsPostLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Barracks":
                    this.barracksLvl = this.assetsLevels[assetName];
                    if (this.barracksLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.barracksLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Fortifications":
                    this.fortificationLvl = this.assetsLevels[assetName];
                    if (this.fortificationLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.fortificationLvl * bonusToStat.Value);
                        }
                    }
                    break;
                // Food
                case "Farm":
                    this.farmLvl = this.assetsLevels[assetName];
                    break;
                case "Pastures":
                    this.pasturesLvl = this.assetsLevels[assetName];
                    break;
                case "Fisherman":
                    this.fishermanLvl = this.assetsLevels[assetName];
                    break;
                case "Hunter's Lodge":
                    this.huntersLvl = this.assetsLevels[assetName];
                    break;
                // Generic
                case "Laboratory":
                    this.laboratoryLvl = this.assetsLevels[assetName];
                    if (this.laboratoryLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.laboratoryLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Temple":
                    this.templeLvl = this.assetsLevels[assetName];
                    if (this.templeLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.templeLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Infrastructures":
                    this.infrastructuresLvl = this.assetsLevels[assetName];
                    if (this.infrastructuresLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.infrastructuresLvl * bonusToStat.Value);
                        }
                    }
                    break;
                // Economy
                case "Tax Office":
                    this.taxOfficeLvl = this.assetsLevels[assetName];
                    if (this.taxOfficeLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.taxOfficeLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Market":
                    this.marketLvl = this.assetsLevels[assetName];
                    if (this.marketLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.marketLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Iron Mine":
                    this.mineLvl = this.assetsLevels[assetName];
                    if (this.provinceOwner == 1)
                        CampaignManager.campaign.AddMine(-tiersDestroyed);
                    if (this.mineLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.mineLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Quarry":
                    this.quarryLvl = this.assetsLevels[assetName];
                    if (this.provinceOwner == 1)
                        CampaignManager.campaign.AddQuarry(-tiersDestroyed);
                    if (this.quarryLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.quarryLvl * bonusToStat.Value);
                        }
                    }
                    break;
                case "Logging Camp":
                    this.loggingCampLvl = this.assetsLevels[assetName];
                    if (this.loggingCampLvl == 0)
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.RemoveModifier(bonusToStat.Key, 7, asset.ID);
                        }
                    }
                    else
                    {
                        foreach (KeyValuePairIntInt bonusToStat in asset.values)
                        {
                            this.ModifyModifier(bonusToStat.Key, 7, asset.ID, this.loggingCampLvl * bonusToStat.Value);
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }

    public int AmountOfAssets()
    {
        int sum = 0;
        foreach (KeyValuePair<string, int> kvp in assetsLevels)
        {
            sum += kvp.Value;
        }
        return sum;
    }

    /// <summary>
    /// Destroys a given number of tiers of a specific asset in the province (-1 destroys it completely).
    /// </summary>
    public void DestroySpecificAsset(string name, int tiers)
    {
        if (assetsLevels.ContainsKey(name))
            if (assetsLevels[name] > 0)
            {
                if (tiers == -1)
                    DestroyAsset(name, assetsLevels[name]);
                else
                    DestroyAsset(name, Mathf.Min(assetsLevels[name], tiers));
            }
    }

    /// <summary>
    /// Destroys a given amount of random assets that are in the province.
    /// </summary>
    public void DestroyRandomAssets(int tiersToDestroy)
    {
        List<KeyValuePair<string, int>> keyValuePairsList = new List<KeyValuePair<string, int>>();
        Dictionary<string, int> destroyList = new Dictionary<string, int>();
        int count;

        foreach (KeyValuePair<string, int> kvp in assetsLevels)
        {
            if (kvp.Value > 0)
                keyValuePairsList.Add(kvp);
        }
        {
            count = AmountOfAssets();
            int tiersToDraw = Mathf.Min(tiersToDestroy, count);
            // Each tier is drawn on its own, and never more than the total number of built tiers.
            for (int i = 0; i < tiersToDraw; i++)
            {
                if (count > 0)
                {
                    // Each building with tiers left has the same chance, whatever its level. Its
                    // entry is dropped once its last tier has been drawn.
                    int index = UnityEngine.Random.Range(0, keyValuePairsList.Count);
                    if (destroyList.ContainsKey(keyValuePairsList[index].Key))
                    {
                        destroyList[keyValuePairsList[index].Key] += 1;
                        count--;
                    }
                    else
                    {
                        destroyList.Add(keyValuePairsList[index].Key, 1);
                        count--;
                    }
                    if (keyValuePairsList[index].Value > 1)
                    {
                        keyValuePairsList[index] = new KeyValuePair<string, int>(keyValuePairsList[index].Key, keyValuePairsList[index].Value - 1);
                    }
                    else
                    {
                        keyValuePairsList.RemoveAt(index);
                        keyValuePairsList.TrimExcess();
                    }
                }
            }
        }

        foreach (string name in destroyList.Keys.ToList())
        {
            DestroyAsset(name, destroyList[name]);
        }
        // Queued upgrades that now skip a tier or exceed the cap are removed.
        CleanUpBuildingQueue();
    }

    public void CleanUpBuildingQueue()
    {
        while (beingBuilt != null)
        {
            try
            {
                // Aborts the current build while it exceeds the cap or is more than one tier above
                // the built level. Each abort pulls the next item from the queue, so the loop runs
                // until the current item is valid or nothing is left.
                if (beingBuilt.tier > AssetMax(beingBuilt.name) || (beingBuilt.tier - assetsLevels[beingBuilt.name]) > 1 )
                {
                    AbortBuildingAsset();
                }
                else break;
            }
            catch(System.ArgumentOutOfRangeException e)
            {
                Debug.Log(e);
                Debug.Log("1");
            }
        }

        if (buildingQueue.Count() > 0)
        {
            List<Asset> queue = buildingQueue.ToList();
            for (int i = 0; i < queue.Count(); i++)
            {
                try
                {
                    if (beingBuilt != null && beingBuilt.name == queue[i].name)
                    {
                        try
                        {
                            // A queued item may be at most one tier above the asset being built.
                            if (queue[i].tier - beingBuilt.tier > 1)
                            {
                                DequeueAsset(i);
                                // After a removal the snapshot is taken again and i is stepped
                                // back, so the item that moved into slot i is checked next.
                                queue = buildingQueue.ToList();
                                i--;
                            }
                        }
                        catch (System.ArgumentOutOfRangeException ex)
                        {
                            Debug.Log(ex);
                            Debug.Log("2");
                        }
                    }
                }
                catch (System.Exception e)
                {
                    Debug.Log("Problem with cleaning queue");
                    Debug.Log(e);
                }
                if (queue.Count >= i)
                    try
                    {
                        // Queued items must be at most one tier above the built level and within
                        // the cap.
                        if ((queue[i].tier - assetsLevels[queue[i].name]) > 1 || queue[i].tier > AssetMax(queue[i].name))
                        {
                            DequeueAsset(i);
                            queue = buildingQueue.ToList();
                            i--;
                        }
                    }
                    catch (System.ArgumentOutOfRangeException e)
                    {
                        Debug.Log(e);
                        Debug.Log("3");
                    }
            }
        }
    }
}
