/*
 * One news entry, local to a province or global, optionally tied to a rebellious or random event
 * and carrying effect modifiers.
 */
using System.Collections.Generic;
using UnityEngine;

public class  News
{
    public string newsTitle = "";
    /// <summary>
    /// -1 leaves the entry with no province.
    /// </summary>
    public int province = -1;
    public bool global;
    public int category;

    public string newsText = "";
    public RebelliousEvent rebEv;
    public RandomEvent ranEv;

    public List<EffectModifier> modifiers;


    public News()
    {
        modifiers = new List<EffectModifier>();
    }
}
