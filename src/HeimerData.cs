/*
 * A plain data holder for one character's stats, level-up points, relations with factions and
 * modifiers, with no logic and no starting values beyond the C# defaults.
 */
using System.Collections.Generic;

public class HeimerData {
    public int leadership;
    public int tactics;
    public int empathy;
    public int management;
    public int selfControl;
    public int anger;
    public int drunkenness;
    public int drunkStatus;
    public int luck;
    public int experience;
    public int experienceToNext;
    public int rank;
    public int maxPointsToDistribute;
    public int pointsToDistribute;
    public bool levelUp;
    public int pointsToLeadership;
    public int pointsToTactics;
    public int pointsToEmpathy;
    public int pointsToSelfControl;
    public int pointsToManagement;
    /// <summary>
    /// This class leaves it null, so code must assign a dictionary before adding or looking up
    /// ability names.
    /// </summary>
    public Dictionary<string, bool> cooldownAbilities;
    public int randomEventModifier;
    public int governorsLoyaltyModifier;
    public int relationsWithFolks;
    public int relationsWithArmy;
    public int relationsWithChurch;
    public int relationsWithCrown;
    public int relationsWithKrovan;
    public int randomEventModifierRE;
    public int governorsLoyaltyModifierRE;
    public int luckModifierRE;
    public int maxOfficers;
}
