/*
 * Holds the data of one asset type as parsed from XML: its name, its category, its resource costs
 * per tier and its stat bonuses. The four cost arrays run in parallel by tier, so gold[1],
 * wood[1], stone[1] and iron[1] together make the tier 1 price.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class AssetClass {

    public string name;
    public int category;
    public int ID;
    public int[] gold;
    public int[] wood;
    public int[] stone;
    public int[] iron;
    public List<KeyValuePairIntInt> bonusToStats;
    public int value;

    public AssetClass(string name, int category)
    {
        this.name = name;
        this.category = category;
    }

    public void InitCosts(int[] gold, int[] wood, int[] stone, int[] iron)
    {
        this.gold = gold;
        this.wood = wood;
        this.stone = stone;
        this.iron = iron;
    }

    public void BonusToStats(List<KeyValuePairIntInt> bonuses)
    {
        bonusToStats = bonuses;
    }

    /// <summary>
    /// Reads tiers 0 to 2 and every bonus, so each cost array needs at least three entries and
    /// bonusToStats must be set first. Each bonus prints its Value as a percentage added to its
    /// Key.
    /// </summary>
    public void DebugAsset()
    {
        Debug.Log(name + " - " + category);
        Debug.Log("Tier 0 : " + gold[0] + "," + wood[0] + "," + stone[0] + "," + iron[0]);
        Debug.Log("Tier 1 : " + gold[1] + "," + wood[1] + "," + stone[1] + "," + iron[1]);
        Debug.Log("Tier 2 : " + gold[2] + "," + wood[2] + "," + stone[2] + "," + iron[2]);

        foreach (KeyValuePairIntInt kvp in bonusToStats) {
            Debug.Log("+" + kvp.Value + "% to " + kvp.Key);
        }
    }
}
