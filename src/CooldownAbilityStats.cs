using UnityEngine;

/// <summary>
/// Per-ability values loaded from XML. Each ability uses only the fields relevant to it.
/// </summary>
public class CooldownAbilityStats
{
    public string abilityName; //Name of the ability
    public string abilityDescription; //Description of the ability
    public float coolDownTime; //Time after which the ability is usable again

    public bool hasDuration; //Does the ability have a duration of effect? If false the effect is instantaneous.
    public float duration; //How many seconds the effect lasts

    public bool isLocal;

    public bool requiresHeimer;

    public int numberOfKnights; //How many knights the charge calls

    public int damage; //How much damage the ability deals

    public float rangeEffect;

    public float damageModifier;
    public float fireRateModifier;
    public float moralModifier;

    public int productionBonus;

    public float speedModifier;
    public float buildingTimeModifier;

    public int goldCost;
    public float bonusLoot;
}
