/*
 * Stat block for the Heimer character. It holds four base stats taken from the difficulty
 * settings, bonuses derived from them in steps of ten, an officer cap chosen by leadership
 * bracket, and experience and rank with skill unlocks at fixed ranks. Derived values are not
 * recomputed automatically: after changing a base stat, the matching Refresh method must be
 * called. The constructor runs every Refresh except the management one. LevelUp reads back through
 * GameDataManager._gm.Heimer() and calls TacticalGUIManager.tgm, so both singletons must exist
 * when experience crosses the threshold.
 */
using UnityEngine;

public class Heimer {
    public int leadership;
    public int tactics;
    public int empathy;
    public int management;

    // Bonuses
    public int leadershipMod;
    public int tacticsMod;
    public int empathyMod;
    public int managementMod;

    // Leadership
    public int maxOfficers;
    public int authorityMod;
    public int shoutingMod;
    public int loyaltyModLeadership;

    /// <summary>
    /// The constructor overwrites this 2 with leadership / 10 through RefreshLeadershipBonuses.
    /// </summary>
    public int knightsNumber = 2;

    // Tactics
    public int knightsDamageMod;
    public int throwEverythingMod;
    public int damageMod;
    public int militaryMod;

    // Empathy
    public int loyaltyModEmpathy;
    public int rebellionMod;

    // Management
    public int doubleShiftsDurationMod;
    public int doubleShiftsProductionMod;
    public int pocketMoneyMod;
    public int HQProduction;
    public int HQFood;

    // Skills to unlock for level up
    public int luck;
    public int experience = 0;
    public int experienceToNext = 0;
    public int rank = 0;
    public int maxPointsToDistribute = 0;
    public int pointsToDistribute = 0;
    public int pointsToLeadership = 0;
    public int pointsToTactics = 0;
    public int pointsToEmpathy = 0;
    public int pointsToSelfControl = 0;
    public int pointsToManagement = 0;

    public bool levelUp;

    // Leadership
    public bool hasDoubleShifts = false;
    public bool hasShouting = false;

    // Management
    public bool hasPocketMoney = false;

    // Tactics
    public bool hasLootingTheCorpses = false;
    public bool hasThrowEverything = false;
    public bool hasCallTheCharge = false;

    // Random Event
    public int randomEventModifier;
    public int governorsLoyaltyModifier;
    public int relationsWithFolks;
    public int relationsWithArmy;
    public int relationsWithChurch;
    public int relationsWithCrown ;
    public int relationsWithKrovan;
    public int randomEventModifierRE;
    public int governorsLoyaltyModifierRE;
    public int luckModifierRE;

    /// <summary>
    /// Requires Difficulty.diff. Starting at 8 experience against a threshold of 10, two more
    /// points reach rank 1. Management bonuses stay 0 until RefreshManagementBonuses is called.
    /// </summary>
    public Heimer() 
    {
        leadership = Difficulty.diff.mods.baseStats;
        tactics = Difficulty.diff.mods.baseStats;
        empathy = Difficulty.diff.mods.baseStats;
        management = Difficulty.diff.mods.baseStats;

        luck = Difficulty.diff.mods.luck;

        relationsWithArmy = 50;
        relationsWithChurch = 50;
        relationsWithCrown = 50;
        relationsWithKrovan = 15;
        relationsWithFolks = 25;

        rank = 0;
        experience = 8;
        experienceToNext = (rank + 1) * 10;

        RefreshMaxOfficers();
        RefreshLeadershipBonuses();
        RefreshTacticsBonuses();
        RefreshEmpathyBonuses();
    }

    /// <summary>
    /// Integer division in tiers of ten: leadership 37 gives 3 to knightsNumber and the three mods.
    /// The officer cap is then recomputed from the same stat.
    /// </summary>
    public void RefreshLeadershipBonuses()
    {
        int bonus = leadership / 10;

        knightsNumber = bonus;
        authorityMod = shoutingMod = loyaltyModLeadership = bonus;

        RefreshMaxOfficers();
    }

    /// <summary>
    /// Tactics 25 gives bonus 2, so knightsDamageMod is 4 and the other three mods are 2.
    /// </summary>
    public void RefreshTacticsBonuses()
    {
        int bonus = tactics / 10;

        knightsDamageMod = 2 * bonus;
        throwEverythingMod = damageMod = militaryMod = bonus;
    }

    public void RefreshEmpathyBonuses()
    {
        int bonus = empathy / 10;

        loyaltyModEmpathy = rebellionMod = bonus;
    }

    /// <summary>
    /// Three separate tiers: management 45 gives 4 for duration, pocket money and HQ production, 2
    /// for HQFood, and 0 for production, which first reaches 1 at 50.
    /// </summary>
    public void RefreshManagementBonuses()
    {
        int bonus = management / 10;
        doubleShiftsDurationMod = pocketMoneyMod = HQProduction = bonus;

        bonus = management / 20;
        HQFood = bonus;

        bonus = management / 50;
        doubleShiftsProductionMod = bonus;
    }

    /// <summary>
    /// Upper bounds are inclusive: leadership 15 gives 4, 16 gives 8, 46 gives 23, and anything
    /// above 75 gives 35.
    /// </summary>
    public void RefreshMaxOfficers()
    {
        if (leadership <= 15)
            maxOfficers = 4;
        else if (leadership <= 25)
            maxOfficers = 8;
        else if (leadership <= 45)
            maxOfficers = 14;
        else if (leadership <= 60)
            maxOfficers = 23;
        else if (leadership <= 75)
            maxOfficers = 28;
        else
            maxOfficers = 35;
    }

    /// <summary>
    /// At most one rank per call, and LevelUp resets experience to 0, so surplus is not carried
    /// over. For example, 8 + 15 = 23 reaches 10, gives rank 1 and ends at experience 0.
    /// </summary>
    public void AddExperience(int exp)
    {
        experience += exp;
        if (experience >= experienceToNext)
        {
            LevelUp();
        }
    }

    /// <summary>
    /// rank and pointsToDistribute are re-read through GameDataManager._gm.Heimer(); they match
    /// this object's values only when that call returns this same instance.
    /// </summary>
    public void LevelUp()
    {
        rank++;
        experience = 0;
        experienceToNext = (GameDataManager._gm.Heimer().rank + 1) * 10;
        // Points accumulate across levels; maxPointsToDistribute records the running total.
        pointsToDistribute += Difficulty.diff.mods.pointsPerLevel;
        maxPointsToDistribute = GameDataManager._gm.Heimer().pointsToDistribute;
        levelUp = true;
        // Unlocks trigger only on these exact ranks. Because rank rises by one per call, each case
        // is reached once per climb.
        switch (rank)
        {
            case 2:
                // Lohn Pt. 1
                hasDoubleShifts = true;
                break;
            case 4:
                // Schrei
                hasShouting = true;
                break;
            case 7:
                // Taschengeld anstelle von Lohn
                hasPocketMoney = true;
                break;
            case 9:
                // Plündern
                hasLootingTheCorpses = true;
                break;
            case 12:
                // Wir werfen alles ein
                hasThrowEverything = true;
                break;
            case 15:
                // Angriffsbefehl
                hasCallTheCharge = true;
                break;
        }
        // Requires TacticalGUIManager.tgm to be non-null when a level-up happens.
        TacticalGUIManager.tgm.BlinkingHeimer(true);
    }
}
