/*
 * Holds a settlement's type, civilian flag and population range, plus seven resource and combat
 * modifiers that all default to -0.15.
 */
using UnityEngine;

public class Settlement
{
    public int type;
    public bool civilian;
    public int minPopulation;
    public int maxPopulation;

    public float settlementGoldModifier = -0.15f;
    public float settlementWoodModifier = -0.15f;
    public float settlementStoneModifier = -0.15f;
    public float settlementIronModifier = -0.15f;
    public float settlementAuthorityModifier = -0.15f;
    public float settlementAttackModifier = -0.15f;
    public float settlementDefenseModifier = -0.15f;
}
