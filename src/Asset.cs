/*
 * Tracks a buildable asset's four resource costs (gold, wood, stone, iron) and how much of each is
 * still owed. It reports progress as the share paid of its least-finished resource. Init sets each
 * cost and its remaining amount together, and Completed divides the paid amount by the cost for
 * each resource.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Asset
{
    public string name = "";
    public int tier;
    public int ID; // id must be unique (can't have 2 dmg modifiers id 5)
    public int category; // is the type of asset that it is (defense, culture, etc)
    public int goldCost;
    public int woodCost;
    public int stoneCost;
    public int ironCost;
    public int goldLeft;
    public int woodLeft;
    public int stoneLeft;
    public int ironLeft;
    public int lastTurnGoldCost;
    public int lastTurnWoodCost;
    public int lastTurnStoneCost;
    public int lastTurnIronCost;
    public List<KeyValuePairIntInt> values;


    public Asset()
    {
    }

    public Asset(int ID, int category, string name, int tier, List<KeyValuePairIntInt> values)
    {
        this.ID = ID;
        this.name = name;
        this.category = category;
            this.tier = tier;
        this.values = values;
    }

    /// <summary>
    /// Gives each cost and its remaining amount the same value, so with nonzero costs a freshly
    /// initialised asset reports 0 from Completed.
    /// </summary>
    public void Init(int gold, int wood, int stone, int iron)
    {
        goldLeft = goldCost = gold;
        woodLeft = woodCost = wood;
        stoneLeft = stoneCost = stone;
        ironLeft = ironCost = iron;

    }
    
    public float Completed()
    {
        float completedGold = (float) (goldCost-goldLeft) / (float) goldCost;
        float completedWood = (float) (woodCost - woodLeft) / (float) woodCost;
        float completedStone = (float) (stoneCost - stoneLeft) / (float) stoneCost;
        float completedIron = (float) (ironCost - ironLeft) / (float) ironCost;


        // Example: gold cost 100 with 40 left gives 0.6, and wood cost 50 with 10 left gives 0.8.
        // The asset reports 0.6, held back by its slowest resource.
        return Mathf.Min(completedGold, completedWood, completedStone, completedIron);
    }
}
