/*
 * Holds scouting flags for a province and a record of one battle. ScoutingResults keeps nine stat
 * entries plus production, loot, resources and settlement flags. The owner constructor sets every
 * flag true for owner 1 and false for any other owner, and Conquered sets them all true. The
 * parameterless constructor leaves statsScouted null. Battle stores the two sides, the outcome and
 * kills, damage and stars, and BattleExperience turns stars into experience.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using TMPro;

public class ScoutingResults
{
    public int scoutedStatus;

    //stats
    public Dictionary<int, bool> statsScouted;

    //production
    public bool productionScouted;

    //loot (animalHeads, eyeBalls, skins)
    public bool lootScouted;

    //resources
    public bool resourcesScouted;

    //castle values
    public bool settlementScouted;

    public ScoutingResults()
    { 

    }

    public ScoutingResults(int owner)
    {
        if (owner == 1)
        {
            statsScouted = new Dictionary<int, bool>();
            // The keys run from 0 through 8.
            for (int i = 0; i < 9; i++)
            {
                statsScouted.Add(i, true);
            }

            productionScouted = true;
            lootScouted = true;
            resourcesScouted = true;
            settlementScouted = true;
        }
        else
        {
            statsScouted = new Dictionary<int, bool>();
            for (int i = 0; i < 9; i++)
            {
                statsScouted.Add(i, false);
            }

            productionScouted = false;
            lootScouted = false;
            resourcesScouted = false;
            settlementScouted = false;
        }
        
    }

    public void Conquered()
    {
        // statsScouted must not be null here. The indexer adds or overwrites keys 0 to 8.
        for (int i = 0; i < 9; i++)
        {
            statsScouted[i] = true;
        }
        productionScouted = true;
        lootScouted = true;
        resourcesScouted = true;
        settlementScouted = true;
    }
}

public class Battle
{
    public bool riot;
    public bool hostile;
    public int modifier;
    public int surrenderChance;

    public bool scouted = false;

    public int attackingProvince;
    public int defendingProvince;

    public int victory;

    public bool voluntary;

    public bool toPreventEvent = false;

    public int kills;
    public int damageTaken;
    public int stars;

    public int BattleExperience()
    {
        int exp = 0;
        // The base value is scaled by the difficulty multiplier and rounded up. For example, 1
        // star with a multiplier of 1.5 gives 5 × 1.5 = 7.5, which becomes 8. A star count outside
        // 0 to 3 gives 0.
        switch (stars)
        {
            case 0:
                exp = Mathf.CeilToInt(2f * Difficulty.diff.mods.expMultiplier);
                break;
            case 1:
                exp = Mathf.CeilToInt(5f * Difficulty.diff.mods.expMultiplier);
                break;
            case 2:
                exp = Mathf.CeilToInt(6f * Difficulty.diff.mods.expMultiplier);
                break;
            case 3:
                exp = Mathf.CeilToInt(8f * Difficulty.diff.mods.expMultiplier);
                break;
        }
        return exp;
    }

    public AttackScoutAction asa = new AttackScoutAction();

    public int[] costs = new int[4];

    public bool heimerIsLeading = true;

    public Battle()
    {
        stars = 0;
    }
}
