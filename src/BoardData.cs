/*
 * Holds the board's running totals as floats: the officers' base damage, range, fire rate and
 * morale, plus one field per named perk bonus. BoardManager adds to these fields and subtracts
 * from them as officers join or leave the board.
 */
using UnityEngine;

public class BoardData
{
    public float damageModifier;
    public float rangeModifier;
    public float firerateModifier;
    public float moraleModifier;

    /// <summary>
    /// From here down, each field is reached by exactly one perk name string in BoardManager's
    /// AddPerkModifier and RemovePerkModifier.
    /// </summary>
    public float lowerMagicModifier;
    public float scoutsRangeModifier;

    public float towerBuildingBonus;
    public float towerDamageModifier;
    public float towerDefenseModifier;
    public float bonusFireDamage;

    public float woodCostModifiers;
    public float loggingCampModifier;
    public float stoneCostModifiers;
    public float quarryModifier;
    public float ironCostModifiers;
    public float mineModifier;

    public float towerFireRateModifier;
    public float modifierToCriticalChance;
    public float bonusPoisonDamage;
    public float towerRangeModifier;
    public float goldFromKillsModifier;

    public float modifierToCriticalMultiplier;
    public float specialAbilitiesCost;
    public float modifierToMorale;
}
