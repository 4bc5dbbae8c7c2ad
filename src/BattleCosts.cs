/*
 * Holds a base amount of gold, wood, stone and iron for a battle. It scales these by battle
 * length, by side and by the difficulty's battleCosts percentage into a four-element cost array
 * ordered gold, wood, stone, iron.
 */
using UnityEngine;

public class BattleCosts {

    public int gold;
    public int wood;
    public int stone;
    public int iron;


    public BattleCosts(int gold, int wood, int stone, int iron)
    {
        this.gold = gold;
        this.wood = wood;
        this.stone = stone;
        this.iron = iron;
    }

    /// <summary>
    /// Each entry grows 10% per turn of duration, then by the difficulty percentage, and is rounded
    /// up. Example attacking: gold 100, duration 5, battleCosts 20 gives 100 × 1.5 × 1.2 = 180.
    /// </summary>
    public int[] CostsPerDuration(int duration, bool attacking)
    {
        int[] costs = new int[4];

        if (attacking) {
            costs[0] = Mathf.CeilToInt(gold * (1 + duration / 10f) * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[1] = Mathf.CeilToInt(wood  * (1 + duration / 10f) * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[2] = Mathf.CeilToInt(stone * (1 + duration / 10f) * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[3] = Mathf.CeilToInt(iron  * (1 + duration / 10f) * (1 + Difficulty.diff.mods.battleCosts / 100f));
        }
        else
        {
            // The defending side pays a fraction of the attacker's cost: gold is divided by 5,
            // wood by 20, and stone and iron by 25. Example: gold 100, duration 5, battleCosts 20
            // gives 100 × 1.5 / 5 × 1.2 = 36.
            costs[0] = Mathf.CeilToInt(gold * (1 + duration / 10f) / 5f * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[1] = Mathf.CeilToInt(wood * (1 + duration / 10f) / 20f * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[2] = Mathf.CeilToInt(stone * (1 + duration / 10f) / 25f * (1 + Difficulty.diff.mods.battleCosts / 100f));
            costs[3] = Mathf.CeilToInt(iron * (1 + duration / 10f) / 25f * (1 + Difficulty.diff.mods.battleCosts / 100f));
        }
        return costs;
    }


}
