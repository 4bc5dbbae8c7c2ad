/*
 * Keeps a province's modifiers in twelve string-keyed dictionaries plus a list of timed modifiers.
 * Each dictionary stands for one statistic category, numbered 0 to 12, with index 10 having no
 * store. Every modifier is filed under a key made from its type and id joined by an underscore,
 * and the add, remove and modify methods pick the dictionary through the same category switch.
 * Removing or changing a stored modifier calls its RemoveEffects before the change, and changing
 * it calls ApplyEffects afterwards, so the old effect is withdrawn before a new value takes hold.
 * CheckTimedModifiers walks the timed list and forwards each entry's list index to the matching
 * stored modifier's CheckTurn. Two sweep methods clear type-2 modifiers with a value of zero or
 * below from the attack, defense and espionage stores.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A plain class that derives from nothing, so instances are made with new rather than attached to
/// a GameObject.
/// </summary>
public class ProvinceModifiers
{
    /// <summary>
    /// Category 0. In this dictionary and every one below, keys take the form type_id, so type 3
    /// with id 12 gives "3_12". Both parts are ints and an int's text never holds an underscore, so
    /// different pairs always give different keys.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> goldProductionModifiers;
    /// <summary>
    /// Categories 1, 2 and 3 in every switch below, in the order declared here.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> woodProductionModifiers;
    public Dictionary<string, ModifierToStatistic> stoneProductionModifiers;
    public Dictionary<string, ModifierToStatistic> ironProductionModifiers;

    /// <summary>
    /// Categories 4 and 5. RemoveTroopsOutModifier takes keys found in attackModifiers and also
    /// removes the entries with those same keys from defenseModifiers.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> attackModifiers;
    public Dictionary<string, ModifierToStatistic> defenseModifiers;

    /// <summary>
    /// Category 6, also swept by RemoveScoutsOutModifier.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> espionageModifiers;

    /// <summary>
    /// Categories 7, 8 and 9.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> authorityModifiers;
    public Dictionary<string, ModifierToStatistic> rebellionModifiers;
    public Dictionary<string, ModifierToStatistic> happinessModifiers;

    /// <summary>
    /// Categories 11 and 12. Index 10 sits between them with no dictionary, so a category number is
    /// not the position of a field in this list.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> foodProductionModifiers;
    public Dictionary<string, ModifierToStatistic> researchProductionModifiers;

    /// <summary>
    /// Each entry carries a category, type and id that CheckTimedModifiers uses to find the stored
    /// modifier in one of the dictionaries. Within this class the list changes only through
    /// AddTimedModifier and RemovedTimedModifier.
    /// </summary>
    public List<TimedModifier> timedModifiers;



    /// <summary>
    /// Creates every store empty, so the methods below can call ContainsKey or foreach on them
    /// without null checks. Nothing is filled in here.
    /// </summary>
    public ProvinceModifiers()
    {
        goldProductionModifiers = new Dictionary<string, ModifierToStatistic>();
        woodProductionModifiers = new Dictionary<string, ModifierToStatistic>();
        stoneProductionModifiers = new Dictionary<string, ModifierToStatistic>();
        ironProductionModifiers = new Dictionary<string, ModifierToStatistic>();

        attackModifiers = new Dictionary<string, ModifierToStatistic>();
        defenseModifiers = new Dictionary<string, ModifierToStatistic>();

        espionageModifiers = new Dictionary<string, ModifierToStatistic>();

        authorityModifiers = new Dictionary<string, ModifierToStatistic>();
        rebellionModifiers = new Dictionary<string, ModifierToStatistic>();
        happinessModifiers = new Dictionary<string, ModifierToStatistic>();

        foodProductionModifiers = new Dictionary<string, ModifierToStatistic>();
        researchProductionModifiers = new Dictionary<string, ModifierToStatistic>();

        timedModifiers = new List<TimedModifier>();
    }

    /// <summary>
    /// Stores modifier under key type_id in the dictionary for category; category 9, type 1, id 4
    /// puts it in happinessModifiers as "1_4". If the key already exists, the new modifier is
    /// dropped and the old one stays. It does not call ApplyEffects, unlike the modify methods.
    /// Category 10, or any number outside 0 to 12, stores nothing.
    /// </summary>
    public void AddModifier(int category, int type, int id, ModifierToStatistic modifier)
    {
        switch (category)
        {
            case 0: //GoldProduction
                // The ContainsKey check keeps Dictionary.Add from throwing ArgumentException on a
                // repeated key, so a second add with the same type and id is silently ignored.
                if (!goldProductionModifiers.ContainsKey(type + "_" + id))
                    goldProductionModifiers.Add(type + "_" + id, modifier);
                break;
            case 1: //WoodProduction
                if (!woodProductionModifiers.ContainsKey(type + "_" + id))
                    woodProductionModifiers.Add(type + "_" + id, modifier);
                break;
            case 2: //StoneProduction
                if (!stoneProductionModifiers.ContainsKey(type + "_" + id))
                    stoneProductionModifiers.Add(type + "_" + id, modifier);
                break;
            case 3: //IronProduction
                if (!ironProductionModifiers.ContainsKey(type + "_" + id))
                    ironProductionModifiers.Add(type + "_" + id, modifier);
                break;
            // Attack entries are later scanned by RemoveTroopsOutModifier, whose removals reach
            // defenseModifiers as well.
            case 4: //Attack
                if (!attackModifiers.ContainsKey(type + "_" + id))
                    attackModifiers.Add(type + "_" + id, modifier);
                break;
            case 5: //Defence
                if (!defenseModifiers.ContainsKey(type + "_" + id))
                    defenseModifiers.Add(type + "_" + id, modifier);
                break;
            // Espionage entries whose type field is 2 and whose value falls to zero or below are
            // later cleared by RemoveScoutsOutModifier.
            case 6: //Espionage
                if (!espionageModifiers.ContainsKey(type + "_" + id))
                    espionageModifiers.Add(type + "_" + id, modifier);
                break;
            case 7: //Authority
                if (!authorityModifiers.ContainsKey(type + "_" + id))
                    authorityModifiers.Add(type + "_" + id, modifier);
                break;
            case 8: //Rebellion
                if (!rebellionModifiers.ContainsKey(type + "_" + id))
                    rebellionModifiers.Add(type + "_" + id, modifier);
                break;
            case 9: //Happiness
                if (!happinessModifiers.ContainsKey(type + "_" + id))
                    happinessModifiers.Add(type + "_" + id, modifier);
                break;
            // Category 10 has no store. It is accepted and ignored here, as in every other switch
            // in this class.
            case 10: //CurrentTurn
                break;
            case 11: //FoodProduction
                if (!foodProductionModifiers.ContainsKey(type + "_" + id))
                    foodProductionModifiers.Add(type + "_" + id, modifier);
                break;
            case 12: //ResearchProduction
                if (!researchProductionModifiers.ContainsKey(type + "_" + id))
                    researchProductionModifiers.Add(type + "_" + id, modifier);
                break;
        }
    }

    /// <summary>
    /// Withdraws the effects of the modifier at type_id in the category's dictionary and then drops
    /// it from the store. A missing key, category 10 or an unknown category does nothing and raises
    /// no error.
    /// </summary>
    public void RemoveModifier(int category, int type, int id)
    {
        switch (category)
        {
            case 0: //GoldProduction
                if (goldProductionModifiers.ContainsKey(type + "_" + id))
                {
                    // RemoveEffects runs before Remove, because once the entry is removed this
                    // class no longer holds the object to call it on.
                    goldProductionModifiers[type + "_" + id].RemoveEffects();
                    goldProductionModifiers.Remove(type + "_" + id);
                }
                break;
            case 1: //WoodProduction
                if (woodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    woodProductionModifiers[type + "_" + id].RemoveEffects();
                    woodProductionModifiers.Remove(type + "_" + id);
                }
                break;
            case 2: //StoneProduction
                if (stoneProductionModifiers.ContainsKey(type + "_" + id))
                {
                    stoneProductionModifiers[type + "_" + id].RemoveEffects();
                    stoneProductionModifiers.Remove(type + "_" + id);
                }
                break;
            case 3: //IronProduction
                if (ironProductionModifiers.ContainsKey(type + "_" + id))
                {
                    ironProductionModifiers[type + "_" + id].RemoveEffects();
                    ironProductionModifiers.Remove(type + "_" + id);
                }
                break;
            case 4: //Attack
                if (attackModifiers.ContainsKey(type + "_" + id))
                {
                    attackModifiers[type + "_" + id].RemoveEffects();
                    attackModifiers.Remove(type + "_" + id);
                }
                break;
            case 5: //Defence
                if (defenseModifiers.ContainsKey(type + "_" + id))
                {
                    defenseModifiers[type + "_" + id].RemoveEffects();
                    defenseModifiers.Remove(type + "_" + id);
                }
                break;
            case 6: //Espionage
                if (espionageModifiers.ContainsKey(type + "_" + id))
                {
                    espionageModifiers[type + "_" + id].RemoveEffects();
                    espionageModifiers.Remove(type + "_" + id);
                }
                break;
            case 7: //Authority
                if (authorityModifiers.ContainsKey(type + "_" + id))
                {
                    authorityModifiers[type + "_" + id].RemoveEffects();
                    authorityModifiers.Remove(type + "_" + id);
                }
                break;
            case 8: //Rebellion
                if (rebellionModifiers.ContainsKey(type + "_" + id))
                {
                    rebellionModifiers[type + "_" + id].RemoveEffects();
                    rebellionModifiers.Remove(type + "_" + id);
                }
                break;
            case 9: //Happiness
                if (happinessModifiers.ContainsKey(type + "_" + id))
                {
                    happinessModifiers[type + "_" + id].RemoveEffects();
                    happinessModifiers.Remove(type + "_" + id);
                }
                break;
            case 10: //CurrentTurn
                break;
            case 11: //FoodProduction
                if (foodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    foodProductionModifiers[type + "_" + id].RemoveEffects();
                    foodProductionModifiers.Remove(type + "_" + id);
                }
                break;
            case 12: //ResearchProduction
                if (researchProductionModifiers.ContainsKey(type + "_" + id))
                {
                    researchProductionModifiers[type + "_" + id].RemoveEffects();
                    researchProductionModifiers.Remove(type + "_" + id);
                }
                break;
        }
    }

    /// <summary>
    /// Removes every modifier in one category whose modifierText equals name, whatever its key.
    /// Several entries can share a text, so more than one may go in a single call. The comparison
    /// is C# string equality, which is case-sensitive and ordinal.
    /// </summary>
    public void RemoveModifierByName(int category, string name)
    {
        // Matching keys are gathered first and removed only after the scan, because changing a
        // Dictionary while a foreach walks it can make the enumerator throw
        // InvalidOperationException.
        List<string> mods = new List<string>();
        switch (category)
        {
            case 0: //GoldProduction
                foreach(KeyValuePair<string, ModifierToStatistic> mod in goldProductionModifiers)
                {
                    // Each match has its effects withdrawn during the scan, before any entry is
                    // taken out of the dictionary.
                    if (mod.Value.modifierText == name)
                    {
                        goldProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if(mods.Count > 0)
                    foreach (string s in mods)
                        goldProductionModifiers.Remove(s);
                break;
            case 1: //WoodProduction
                foreach (KeyValuePair<string, ModifierToStatistic> mod in woodProductionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        woodProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        woodProductionModifiers.Remove(s);
                break;
            case 2: //StoneProduction
                foreach (KeyValuePair<string, ModifierToStatistic> mod in stoneProductionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        stoneProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        stoneProductionModifiers.Remove(s);
                break;
            case 3: //IronProduction
                foreach (KeyValuePair<string, ModifierToStatistic> mod in ironProductionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        ironProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        ironProductionModifiers.Remove(s);
                break;
            case 4: //Attack
                foreach (KeyValuePair<string, ModifierToStatistic> mod in attackModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        attackModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        attackModifiers.Remove(s);
                break;
            case 5: //Defence
                foreach (KeyValuePair<string, ModifierToStatistic> mod in defenseModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        defenseModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        defenseModifiers.Remove(s);
                break;
            case 6: //Espionage
                foreach (KeyValuePair<string, ModifierToStatistic> mod in espionageModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        espionageModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        espionageModifiers.Remove(s);
                break;
            case 7: //Authority
                foreach (KeyValuePair<string, ModifierToStatistic> mod in authorityModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        authorityModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        authorityModifiers.Remove(s);
                break;
            case 8: //Rebellion
                foreach (KeyValuePair<string, ModifierToStatistic> mod in rebellionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        rebellionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        rebellionModifiers.Remove(s);
                break;
            case 9: //Happiness
                foreach (KeyValuePair<string, ModifierToStatistic> mod in happinessModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        happinessModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        happinessModifiers.Remove(s);
                break;
            // Category 10 leaves mods empty and changes nothing.
            case 10: //CurrentTurn
                break;
            case 11: //FoodProduction
                foreach (KeyValuePair<string, ModifierToStatistic> mod in foodProductionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        foodProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        foodProductionModifiers.Remove(s);
                break;
            case 12: //ResearchProduction
                foreach (KeyValuePair<string, ModifierToStatistic> mod in researchProductionModifiers)
                {
                    if (mod.Value.modifierText == name)
                    {
                        researchProductionModifiers[mod.Key].RemoveEffects();
                        mods.Add(mod.Key);
                    }
                }
                if (mods.Count > 0)
                    foreach (string s in mods)
                        researchProductionModifiers.Remove(s);
                break;
        }
    }

    /// <summary>
    /// Replaces the stored value of one modifier in three steps: RemoveEffects, assign newValue,
    /// then ApplyEffects. A value of 5 changed to 8 is first withdrawn at 5, then stored and
    /// applied at 8. A missing key, category 10 or an unknown category leaves everything untouched.
    /// </summary>
    public void ModifyModifier(int category, int type, int id, int newValue)
    {
        switch (category)
        {
            case 0: //GoldProduction
                if (goldProductionModifiers.ContainsKey(type + "_" + id))
                {
                    // The three steps act on the same stored object, so between RemoveEffects and
                    // ApplyEffects no effect from this modifier is in force.
                    goldProductionModifiers[type + "_" + id].RemoveEffects();
                    goldProductionModifiers[type + "_" + id].modifier = newValue;
                    goldProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 1: //WoodProduction
                if (woodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    woodProductionModifiers[type + "_" + id].RemoveEffects();
                    woodProductionModifiers[type + "_" + id].modifier = newValue;
                    woodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 2: //StoneProduction
                if (stoneProductionModifiers.ContainsKey(type + "_" + id))
                {
                    stoneProductionModifiers[type + "_" + id].RemoveEffects();
                    stoneProductionModifiers[type + "_" + id].modifier = newValue;
                    stoneProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 3: //IronProduction
                if (ironProductionModifiers.ContainsKey(type + "_" + id))
                {
                    ironProductionModifiers[type + "_" + id].RemoveEffects();
                    ironProductionModifiers[type + "_" + id].modifier = newValue;
                    ironProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 4: //Attack
                if (attackModifiers.ContainsKey(type + "_" + id))
                {
                    attackModifiers[type + "_" + id].RemoveEffects();
                    attackModifiers[type + "_" + id].modifier = newValue;
                    attackModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 5: //Defence
                if (defenseModifiers.ContainsKey(type + "_" + id))
                {
                    defenseModifiers[type + "_" + id].RemoveEffects();
                    defenseModifiers[type + "_" + id].modifier = newValue;
                    defenseModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 6: //Espionage
                if (espionageModifiers.ContainsKey(type + "_" + id))
                {
                    espionageModifiers[type + "_" + id].RemoveEffects();
                    espionageModifiers[type + "_" + id].modifier = newValue;
                    espionageModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 7: //Authority
                if (authorityModifiers.ContainsKey(type + "_" + id))
                {
                    authorityModifiers[type + "_" + id].RemoveEffects();
                    authorityModifiers[type + "_" + id].modifier = newValue;
                    authorityModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 8: //Rebellion
                if (rebellionModifiers.ContainsKey(type + "_" + id))
                {
                    rebellionModifiers[type + "_" + id].RemoveEffects();
                    rebellionModifiers[type + "_" + id].modifier = newValue;
                    rebellionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 9: //Happiness
                if (happinessModifiers.ContainsKey(type + "_" + id))
                {
                    happinessModifiers[type + "_" + id].RemoveEffects();
                    happinessModifiers[type + "_" + id].modifier = newValue;
                    happinessModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 10: //CurrentTurn
                break;
            case 11: //FoodProduction
                if (foodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    foodProductionModifiers[type + "_" + id].RemoveEffects();
                    foodProductionModifiers[type + "_" + id].modifier = newValue;
                    foodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 12: //ResearchProduction
                if (researchProductionModifiers.ContainsKey(type + "_" + id))
                {
                    researchProductionModifiers[type + "_" + id].RemoveEffects();
                    researchProductionModifiers[type + "_" + id].modifier = newValue;
                    researchProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
        }
    }

    /// <summary>
    /// Adds newValue to modifier and follows the same remove, set and apply order as
    /// ModifyModifier. The stored value is increased by newValue.
    /// </summary>
    public void AddToModifier(int category, int type, int id, int newValue)
    {
        // A stored value of 3 with newValue -2 is withdrawn at 3, stored as 1 and applied at 1. A
        // negative newValue lowers the value, and the int addition wraps silently on overflow
        // because C# arithmetic is unchecked by default.
        switch (category)
        {
            case 0: //GoldProduction
                if (goldProductionModifiers.ContainsKey(type + "_" + id))
                {
                    goldProductionModifiers[type + "_" + id].RemoveEffects();
                    // += builds on the current value instead of replacing it, so two calls with 2
                    // raise the value by 4.
                    goldProductionModifiers[type + "_" + id].modifier += newValue;
                    goldProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 1: //WoodProduction
                if (woodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    woodProductionModifiers[type + "_" + id].RemoveEffects();
                    woodProductionModifiers[type + "_" + id].modifier += newValue;
                    woodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 2: //StoneProduction
                if (stoneProductionModifiers.ContainsKey(type + "_" + id))
                {
                    stoneProductionModifiers[type + "_" + id].RemoveEffects();
                    stoneProductionModifiers[type + "_" + id].modifier += newValue;
                    stoneProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 3: //IronProduction
                if (ironProductionModifiers.ContainsKey(type + "_" + id))
                {
                    ironProductionModifiers[type + "_" + id].RemoveEffects();
                    ironProductionModifiers[type + "_" + id].modifier += newValue;
                    ironProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 4: //Attack
                if (attackModifiers.ContainsKey(type + "_" + id))
                {
                    attackModifiers[type + "_" + id].RemoveEffects();
                    attackModifiers[type + "_" + id].modifier += newValue;
                    attackModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 5: //Defence
                if (defenseModifiers.ContainsKey(type + "_" + id))
                {
                    defenseModifiers[type + "_" + id].RemoveEffects();
                    defenseModifiers[type + "_" + id].modifier += newValue;
                    defenseModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 6: //Espionage
                if (espionageModifiers.ContainsKey(type + "_" + id))
                {
                    espionageModifiers[type + "_" + id].RemoveEffects();
                    espionageModifiers[type + "_" + id].modifier += newValue;
                    espionageModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 7: //Authority
                if (authorityModifiers.ContainsKey(type + "_" + id))
                {
                    authorityModifiers[type + "_" + id].RemoveEffects();
                    authorityModifiers[type + "_" + id].modifier += newValue;
                    authorityModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 8: //Rebellion
                if (rebellionModifiers.ContainsKey(type + "_" + id))
                {
                    rebellionModifiers[type + "_" + id].RemoveEffects();
                    rebellionModifiers[type + "_" + id].modifier += newValue;
                    rebellionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 9: //Happiness
                if (happinessModifiers.ContainsKey(type + "_" + id))
                {
                    happinessModifiers[type + "_" + id].RemoveEffects();
                    happinessModifiers[type + "_" + id].modifier += newValue;
                    happinessModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 10: //CurrentTurn
                break;
            case 11: //FoodProduction
                if (foodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    foodProductionModifiers[type + "_" + id].RemoveEffects();
                    foodProductionModifiers[type + "_" + id].modifier += newValue;
                    foodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 12: //ResearchProduction
                if (researchProductionModifiers.ContainsKey(type + "_" + id))
                {
                    researchProductionModifiers[type + "_" + id].RemoveEffects();
                    researchProductionModifiers[type + "_" + id].modifier += newValue;
                    researchProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
        }
    }

    /// <summary>
    /// Works like the four-argument ModifyModifier but also replaces modifierText between
    /// RemoveEffects and ApplyEffects, so ApplyEffects sees both new values. The new text also
    /// changes which entries a later RemoveModifierByName call will match.
    /// </summary>
    public void ModifyModifier(int category, int type, int id, int newValue, string newText)
    {
        switch (category)
        {
            case 0: //GoldProduction
                if (goldProductionModifiers.ContainsKey(type + "_" + id))
                {
                    goldProductionModifiers[type + "_" + id].RemoveEffects();
                    goldProductionModifiers[type + "_" + id].modifier = newValue;
                    goldProductionModifiers[type + "_" + id].modifierText = newText;
                    goldProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 1: //WoodProduction
                if (woodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    woodProductionModifiers[type + "_" + id].RemoveEffects();
                    woodProductionModifiers[type + "_" + id].modifier = newValue;
                    woodProductionModifiers[type + "_" + id].modifierText = newText;
                    woodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 2: //StoneProduction
                if (stoneProductionModifiers.ContainsKey(type + "_" + id))
                {
                    stoneProductionModifiers[type + "_" + id].RemoveEffects();
                    stoneProductionModifiers[type + "_" + id].modifier = newValue;
                    stoneProductionModifiers[type + "_" + id].modifierText = newText;
                    stoneProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 3: //IronProduction
                if (ironProductionModifiers.ContainsKey(type + "_" + id))
                {
                    ironProductionModifiers[type + "_" + id].RemoveEffects();
                    ironProductionModifiers[type + "_" + id].modifier = newValue;
                    ironProductionModifiers[type + "_" + id].modifierText = newText;
                    ironProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 4: //Attack
                if (attackModifiers.ContainsKey(type + "_" + id))
                {
                    // Writes a fixed message to the Unity console each time an attack modifier is
                    // changed through this overload. No other category logs here.
                    Debug.Log("mod here");
                    attackModifiers[type + "_" + id].RemoveEffects();
                    attackModifiers[type + "_" + id].modifier = newValue;
                    attackModifiers[type + "_" + id].modifierText = newText;
                    attackModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 5: //Defence
                if (defenseModifiers.ContainsKey(type + "_" + id))
                {
                    defenseModifiers[type + "_" + id].RemoveEffects();
                    defenseModifiers[type + "_" + id].modifier = newValue;
                    defenseModifiers[type + "_" + id].modifierText = newText;
                    defenseModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 6: //Espionage
                if (espionageModifiers.ContainsKey(type + "_" + id))
                {
                    espionageModifiers[type + "_" + id].RemoveEffects();
                    espionageModifiers[type + "_" + id].modifier = newValue;
                    espionageModifiers[type + "_" + id].modifierText = newText;
                    espionageModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 7: //Authority
                if (authorityModifiers.ContainsKey(type + "_" + id))
                {
                    authorityModifiers[type + "_" + id].RemoveEffects();
                    authorityModifiers[type + "_" + id].modifier = newValue;
                    authorityModifiers[type + "_" + id].modifierText = newText;

                    authorityModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 8: //Rebellion
                if (rebellionModifiers.ContainsKey(type + "_" + id))
                {
                    rebellionModifiers[type + "_" + id].RemoveEffects();
                    rebellionModifiers[type + "_" + id].modifier = newValue;
                    rebellionModifiers[type + "_" + id].modifierText = newText;

                    rebellionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 9: //Happiness
                if (happinessModifiers.ContainsKey(type + "_" + id))
                {
                    happinessModifiers[type + "_" + id].RemoveEffects();
                    happinessModifiers[type + "_" + id].modifier = newValue;
                    happinessModifiers[type + "_" + id].modifierText = newText;

                    happinessModifiers[type + "_" + id].ApplyEffects();
                }
                break;
            case 10: //CurrentTurn
                break;

            case 11: //FoodProduction
                if (foodProductionModifiers.ContainsKey(type + "_" + id))
                {
                    foodProductionModifiers[type + "_" + id].RemoveEffects();
                    foodProductionModifiers[type + "_" + id].modifier = newValue;
                    foodProductionModifiers[type + "_" + id].modifierText = newText;
                    foodProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;

            case 12: //ResearchProduction
                if (researchProductionModifiers.ContainsKey(type + "_" + id))
                {
                    researchProductionModifiers[type + "_" + id].RemoveEffects();
                    researchProductionModifiers[type + "_" + id].modifier = newValue;
                    researchProductionModifiers[type + "_" + id].modifierText = newText;
                    researchProductionModifiers[type + "_" + id].ApplyEffects();
                }
                break;
        }
    }

    /// <summary>
    /// Runs the turn check for each timed modifier. For every entry it looks up the stored modifier
    /// by the entry's category and type_id key and calls CheckTurn with the entry's position in
    /// timedModifiers. Unlike the other methods, the lookup uses the indexer with no ContainsKey
    /// guard, so an entry whose key is absent from its dictionary throws KeyNotFoundException and
    /// stops the walk.
    /// </summary>
    public void CheckTimedModifiers()
    {
        // Walking from the last index down means that if a check removes the entry at i, the
        // entries still to be visited, all below i, keep their indices. With three entries the
        // order is 2, 1, 0.
        for(int i = timedModifiers.Count-1; i >= 0; i --)
        {
            // Categories with no case here, 10 included, are skipped without error.
            switch(timedModifiers[i].category)
            {
                case 0: //GoldProduction
                    // The i passed to CheckTurn is a position in timedModifiers, not a dictionary
                    // key, so it stays valid only until that list changes.
                    goldProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 1: //WoodProduction
                    woodProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 2: //StoneProduction
                    stoneProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 3: //IronProduction
                    ironProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 4: //Attack
                    attackModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 5: //Defence
                    defenseModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 6: //Espionage
                    espionageModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 7: //Authority
                    authorityModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 8: //Rebellion
                    rebellionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i); 
                    break;
                case 9: //Happiness
                    happinessModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i); 
                    break;
                case 11: //FoodProduction
                    foodProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
                case 12: //ResearchProduction
                    researchProductionModifiers[timedModifiers[i].type + "_" + timedModifiers[i].id].CheckTurn(i);
                    break;
            }
        }
    }

    /// <summary>
    /// Appends without checking for duplicates and leaves the dictionaries alone. The matching
    /// modifier must therefore already be stored under the same category and type_id before
    /// CheckTimedModifiers runs, or that walk throws.
    /// </summary>
    public void AddTimedModifier(TimedModifier newTM)
    {
        timedModifiers.Add(newTM);
    }

    /// <summary>
    /// Removes by position; an index outside 0 to Count-1 throws ArgumentOutOfRangeException. Later
    /// entries shift down by one, which the backward walk in CheckTimedModifiers tolerates.
    /// </summary>
    public void RemovedTimedModifier(int index)
    {
        timedModifiers.RemoveAt(index);
    }

    /// <summary>
    /// Maps a category index to its dictionary, using the same numbering as the other methods.
    /// Category 10 and anything outside 0 to 12 return null, so callers must check for null before
    /// use. The live dictionary is returned, not a copy, so entries added or removed through it
    /// skip RemoveEffects and ApplyEffects.
    /// </summary>
    public Dictionary<string, ModifierToStatistic> GetModifiers(int statIndex)
    {
        switch (statIndex)
        {
            case 0:
                return goldProductionModifiers;
            case 1:
                return woodProductionModifiers;
            case 2:
                return stoneProductionModifiers;
            case 3:
                return ironProductionModifiers;
            case 4:
                return attackModifiers;
            case 5:
                return defenseModifiers;
            case 6:
                return espionageModifiers;            
            case 7:
                return authorityModifiers;                
            case 8:
                return rebellionModifiers;
            case 9:
                return happinessModifiers;
            case 10: //CurrentTurn
                return null;
            case 11: //FoodProduction
                return foodProductionModifiers;
            case 12: //ResearchProduction
                return researchProductionModifiers;
            default:
                return null;
        }
    }

    /// <summary>
    /// Collects attack modifiers whose type field is 2 and whose value is zero or below. For each
    /// of those keys it withdraws effects and removes the entry from both attackModifiers and
    /// defenseModifiers. The defense entry goes whatever its own type or value, since only the
    /// attack entry is tested. An attack key "2_7" holding 0 removes "2_7" from both stores, while
    /// a defense entry with no attack twin is never swept.
    /// </summary>
    public void RemoveTroopsOutModifier()
    {
        // Keys are gathered before any removal so that attackModifiers is not changed while it is
        // enumerated.
        List<string> keysToRemove = new List<string>();
        foreach (KeyValuePair<string, ModifierToStatistic> mod in attackModifiers)
        {
            // The test reads the modifier's own type field, not the first part of the key string.
            if (mod.Value.type == 2 && mod.Value.modifier <= 0)
            {
                keysToRemove.Add(mod.Key);
            }
        }

        foreach (string s in keysToRemove)
        {
            // Each key has its own try, so an exception from RemoveEffects or a removal is logged
            // and the sweep moves on to the next key. An exception in the attack step skips the
            // defense step for that same key.
            try
            {
                if (attackModifiers.ContainsKey(s))
                {
                    attackModifiers[s].RemoveEffects();
                    attackModifiers.Remove(s);
                }
               
                // This second lookup uses a key taken from attackModifiers, so it only removes a
                // defense entry filed under exactly the same type_id.
                if (defenseModifiers.ContainsKey(s))
                {
                    defenseModifiers[s].RemoveEffects();
                    defenseModifiers.Remove(s);
                }
                   
            }
            catch(System.Exception e)
            {
                Debug.Log(e);
            }
        }
    }
    /// <summary>
    /// The same sweep as RemoveTroopsOutModifier, but over espionageModifiers only. Entries whose
    /// type field is 2 and whose value is at most zero have their effects withdrawn and are
    /// removed.
    /// </summary>
    public void RemoveScoutsOutModifier()
    {
        List<string> keysToRemove = new List<string>();
        foreach (KeyValuePair<string, ModifierToStatistic> mod in espionageModifiers)
        {
            if (mod.Value.type == 2 && mod.Value.modifier <= 0)
            {
                keysToRemove.Add(mod.Key);
            }
        }

        // As in the troop sweep, the keys were gathered first, and an exception for one key is
        // logged while the remaining keys are still processed.
        foreach (string s in keysToRemove)
        {
            try
            {
                if (espionageModifiers.ContainsKey(s))
                {
                    espionageModifiers[s].RemoveEffects();
                    espionageModifiers.Remove(s);
                }

            }
            catch (System.Exception e)
            {
                Debug.Log(e);
            }
        }
    }
}
