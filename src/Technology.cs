/*
 * Holds one technology's data: descriptors decoded from the ID, names, stat value, costs and
 * requirement, filled in through the setter methods.
 */
using System.Collections.Generic;
using UnityEngine;

public class Technology
{
    /// <summary>
    /// Indexed by tier - 1, so tier must be 1 to 5: tier 3 gives 55 here and 2 in the arcade list,
    /// and any other tier throws.
    /// </summary>
    private List<int> costsPerTier = new List<int>()
    {
        6,
        28,
        55,
        105,
        155,
    };

    private List<int> arcadeCostsPerTier = new List<int>()
    {
        1,
        2,
        2,
        3,
        3,
    };

    public string ID;
    public int category;
    public int type;
    public int stat;
    public int tier;
    public string techName;
    public string description;
    public string techClass;
    public float value;
    public int rpCost;
    public int starCost;
    public bool hasLevels;
    public int[] rpCosts;
    public int[] starCosts;
    public string required;

    /// <summary>
    /// Reads the first four characters of ID as single digits; the cost comes from costsPerTier,
    /// while AddArcadeID uses arcadeCostsPerTier.
    /// </summary>
    public void AddID(string ID)
    {
        this.ID = ID;
        category = int.Parse(ID[0].ToString());
        type = int.Parse(ID[1].ToString());
        stat = int.Parse(ID[2].ToString());
        tier = int.Parse(ID[3].ToString());
        rpCost = costsPerTier[tier - 1];
    }

    public void AddArcadeID(string ID)
    {
        this.ID = ID;
        category = int.Parse(ID[0].ToString());
        type = int.Parse(ID[1].ToString());
        stat = int.Parse(ID[2].ToString());
        tier = int.Parse(ID[3].ToString());
        rpCost = arcadeCostsPerTier[tier - 1];
    }

    public void SetDescriptors(string techName, string description, string techClass)
    {
        this.techName = techName;
        this.description = description;
        this.techClass = techClass;
    }

    /// <summary>
    /// The single-cost form stores only value; the per-level form also keeps the cost arrays.
    /// </summary>
    public void SetValues(float value, int rpCost, int starCost)
    {
        this.value = value;
    }

    /// <summary>
    /// The details panel shows rpCosts[0] as the cost of levelled techs.
    /// </summary>
    public void SetValues(float value, int[] rpCosts, int[] starCosts)
    {
        this.value = value;
        this.rpCosts = rpCosts;
        this.starCosts = starCosts;
    }

    public void SetRequisite(string req)
    {
        required = req;
    }
}
