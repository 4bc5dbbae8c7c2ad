/*
 * Tracks the lootable stock of one province in two parts. The regular stock starts at a tenth of
 * production and grows by a thirtieth each turn. A separate battle stock collects 20% of battle
 * booty. Loot turns both into a four-element array ordered gold, wood, stone, iron without
 * changing them, and EmptyProvinceStock is the separate step that zeroes everything.
 */
using UnityEngine;

public class ProvinceResources  {

    public int gold;
    public int wood;
    public int stone;
    public int iron;

    public int battleGold;
    public int battleWood;
    public int battleStone;
    public int battleIron;

    //Id of the province
    public int provinceID;
    
    public ProvinceResources()
    {
    }

    /// <summary>
    /// The starting stock is a tenth of each production rounded up; for example, gold production 95
    /// gives 10.
    /// </summary>
    public ProvinceResources (int id)
    {
        provinceID = id;
        gold =  Mathf.CeilToInt(ProvinceAccess.pa.GetGoldProduction(provinceID) / 10.0f);
        wood =  Mathf.CeilToInt(ProvinceAccess.pa.GetWoodProduction(provinceID) / 10.0f);
        stone = Mathf.CeilToInt(ProvinceAccess.pa.GetStoneProduction(provinceID) / 10.0f);
        iron =  Mathf.CeilToInt(ProvinceAccess.pa.GetIronProduction(provinceID) / 10.0f);

        battleGold = battleWood = battleStone = battleIron = 0;
    }

    //New Turn, regain 1 turn of resources for the stock
    public void NewTurn()
    {
        // Each turn adds a thirtieth of production rounded up, so production 95 adds 4 (95 / 30 ≈
        // 3.17).
        gold += Mathf.CeilToInt(ProvinceAccess.pa.GetGoldProduction(provinceID) / 30f);
        wood += Mathf.CeilToInt(ProvinceAccess.pa.GetWoodProduction(provinceID) / 30f);
        stone += Mathf.CeilToInt(ProvinceAccess.pa.GetStoneProduction(provinceID) / 30f);
        iron += Mathf.CeilToInt(ProvinceAccess.pa.GetIronProduction(provinceID) / 30f);
    }

    //Add battle loot in the stock
    public void AddBattleLoot(int[] booty)
    {
        // booty must have at least four entries in gold, wood, stone, iron order; each contributes
        // 20% rounded up, so 12 gold adds 3.
        battleGold += Mathf.CeilToInt(booty[0] * 0.2f);
        battleWood += Mathf.CeilToInt(booty[1] * 0.2f);
        battleStone += Mathf.CeilToInt(booty[2] * 0.2f);
        battleIron += Mathf.CeilToInt(booty[3] * 0.2f);
    }

    //Compute the loot of the province :   stock in the province + stock gathered during battle
    public int[] Loot(bool plunder)
    {
        int[] booty = new int[4];

        float plunderMod = 0;
        if (plunder) {
            plunderMod = 0.5f;
        }

        // The multiplier is 1 plus the difficulty loot percentage, plus 0.5 when plundering.
        // Example: gold 40 plus battleGold 10, loot 10, plunder gives 50 × 1.6 = 80.
        booty[0] = Mathf.CeilToInt((gold + battleGold) * (1 + Difficulty.diff.mods.loot / 100f + plunderMod));
        booty[1] = Mathf.CeilToInt((wood + battleWood) * (1 + Difficulty.diff.mods.loot / 100f + plunderMod));
        booty[2] = Mathf.CeilToInt((stone + battleStone) * (1 + Difficulty.diff.mods.loot / 100f + plunderMod));
        booty[3] = Mathf.CeilToInt((iron + battleIron) * (1 + Difficulty.diff.mods.loot / 100f + plunderMod));
        return booty;
    }

    public void EmptyProvinceStock()
    {
        gold = wood = stone = iron = battleGold = battleIron = battleWood = battleStone = 0;
    }

    public void DebugStock()
    {
        // Logs the combined stock and the non-plunder loot figures for the province.
        Debug.Log("Province " + ProvinceAccess.pa.GetName(provinceID));
        Debug.Log("  Gold stock: " + (gold + battleGold));
        Debug.Log("  Wood stock: " + (wood + battleWood));
        Debug.Log("  Stone stock: " + (stone + battleStone));
        Debug.Log("  Iron stock: " + (iron + battleIron));
        int[] loot = Loot(false);
        Debug.Log("Loot : ");
        Debug.Log("  Gold " + loot[0]);
        Debug.Log("  Wood " + loot[1]);
        Debug.Log("  Stone " + loot[2]);
        Debug.Log("  Iron " + loot[3]);

    }
}
