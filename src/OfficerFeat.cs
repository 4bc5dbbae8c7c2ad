/*
 * Holds a named feat whose descriptor list adjusts an officer's stat modifiers. The constructor
 * gives each feat a numeric ID and an empty descriptor list. ApplyModifiers walks that list in
 * order. For each descriptor it picks the Officer field named by its modName string, adds modValue
 * onto it and stamps the field's Key with the descriptor's featName. The officer is changed in
 * place and nothing here undoes it, so each call stacks on whatever values the officer already
 * holds.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class OfficerFeat
{
    /// <summary>
    /// Derived in the constructor from the whole seconds since the level loaded plus a random
    /// offset; nothing here compares it with other feats' IDs.
    /// </summary>
    public int featID;
    public string name;
    public string description = "";
    /// <summary>
    /// ApplyModifiers applies each entry in list order; an empty list leaves the officer untouched.
    /// </summary>
    public List<FeatDescriptor> intModifiers;

    public OfficerFeat()
    {
        // Created here so ApplyModifiers can iterate even when no descriptor is ever added.
        intModifiers = new List<FeatDescriptor>();
        // The int cast truncates Time.timeSinceLevelLoad toward zero, and Random.Range with int
        // arguments excludes the upper bound, so the offset runs from 0 to 999999; for example,
        // 12.7 seconds and a roll of 4051 give 4063.
        featID = (int)Time.timeSinceLevelLoad + Random.Range(0, 1000000);
    }

    /// <summary>
    /// Each matching descriptor adds to the owner's existing value for that stat, so calling this
    /// again with the same feat adds its values a second time. A null owner throws on the first
    /// descriptor whose modName matches a case. A null modName, or any string not listed, matches
    /// no case and is skipped without error.
    /// </summary>
    public void ApplyModifiers(Officer owner)
    {
        foreach (FeatDescriptor f in intModifiers) {
            // Built before the switch for every descriptor, even one whose modName matches
            // nothing; Key carries the feat's name and Value its amount.
            KeyValuePairStringInt f2 = new KeyValuePairStringInt(f.featName, f.modValue);
            // Matching is exact and case-sensitive on the whole string. Every case follows one
            // pattern: if the target's Value is 0 the pair is replaced by f2; otherwise it becomes
            // a new pair with f2's Key and the summed Value. Both branches leave the latest feat's
            // name as Key, so the Key names only the last feat applied, not every contributor.
            switch (f.modName)
            {
                case "lowerMagic":
                    // Example: with lowerMagic at 0, a feat "A" with modValue 5 gives ("A", 5); a
                    // later feat "B" with 3 then gives ("B", 8).
                    if(owner.lowerMagic.Value == 0)
                    {
                        owner.lowerMagic = f2;
                    }
                    else
                    {
                        // The sum is plain int addition, unchecked by default, so totals past
                        // int.MaxValue wrap to negative values. A negative modValue can bring the
                        // total back to 0, after which the next feat takes the replace branch,
                        // which gives the same result as adding.
                        owner.lowerMagic = new KeyValuePairStringInt(f2.Key, owner.lowerMagic.Value + f2.Value);
                    }
                break;

                // The label with a trailing space and the one without it both feed
                // scoutsRangeModifier, so data written either way is accepted.
                case "scoutsRange ":
                case "scoutsRange":
                    if (owner.scoutsRangeModifier.Value == 0)
                    {
                        owner.scoutsRangeModifier = f2;
                    }
                    else
                    {
                        owner.scoutsRangeModifier = new KeyValuePairStringInt(f2.Key, owner.scoutsRangeModifier.Value + f2.Value);
                    }
                    break;

                // Descriptor keys and Officer field names differ here and in many cases below
                // (towerUpgradeAndRepairs feeds towerBuildingBonus), so a data key cannot be
                // assumed to equal its field; this switch is where each key is tied to its field.
                case "towerUpgradeAndRepairs":
                    if (owner.towerBuildingBonus.Value == 0)
                    {
                        owner.towerBuildingBonus = f2;
                    }
                    else
                    {
                        owner.towerBuildingBonus = new KeyValuePairStringInt(f2.Key, owner.towerBuildingBonus.Value + f2.Value);
                    }
                    break;

                case "provinceAssetsCosts":
                    if (owner.assetsCosts.Value == 0)
                    {
                        owner.assetsCosts = f2;
                    }
                    else
                    {
                        owner.assetsCosts = new KeyValuePairStringInt(f2.Key, owner.assetsCosts.Value + f2.Value);
                    }
                    break;
                
                case "towerDamage":
                    if (owner.towerDamageModifier.Value == 0)
                    {
                        owner.towerDamageModifier = f2;
                    }
                    else
                    {
                        owner.towerDamageModifier = new KeyValuePairStringInt(f2.Key, owner.towerDamageModifier.Value + f2.Value);
                    }
                    break;

                case "towerDefense":
                    if (owner.towerDefenseModifier.Value == 0)
                    {
                        owner.towerDefenseModifier = f2;
                    }
                    else
                    {
                        owner.towerDefenseModifier = new KeyValuePairStringInt(f2.Key, owner.towerDefenseModifier.Value + f2.Value);
                    }
                    break;
                
                // Fire damage and fire-event chance are separate totals, so a feat meant to affect
                // both needs one descriptor per key.
                case "fireDamage":
                    if (owner.bonusFireDamage.Value == 0)
                    {
                        owner.bonusFireDamage = f2;
                    }
                    else
                    {
                        owner.bonusFireDamage = new KeyValuePairStringInt(f2.Key, owner.bonusFireDamage.Value + f2.Value);
                    }
                    break;

                case "chanceOfFireEvents":
                    if (owner.chanceOfFireRelatedEvents.Value == 0)
                    {
                        owner.chanceOfFireRelatedEvents = f2;
                    }
                    else
                    {
                        owner.chanceOfFireRelatedEvents = new KeyValuePairStringInt(f2.Key, owner.chanceOfFireRelatedEvents.Value + f2.Value);
                    }
                    break;

                case "relationsWithChurch":
                    if (owner.relationsChurch.Value == 0)
                    {
                        owner.relationsChurch = f2;
                    }
                    else
                    {
                        owner.relationsChurch = new KeyValuePairStringInt(f2.Key, owner.relationsChurch.Value + f2.Value);
                    }
                    break;

                case "espionageModifier":
                    if (owner.espionageModifier.Value == 0)
                    {
                        owner.espionageModifier = f2;
                    }
                    else
                    {
                        owner.espionageModifier = new KeyValuePairStringInt(f2.Key, owner.espionageModifier.Value + f2.Value);
                    }
                    break;

                // The cost keys for wood, stone and iron are singular while their fields end in
                // Modifiers; data must use the exact case label.
                case "woodCostModifier":
                    if (owner.woodCostModifiers.Value == 0)
                    {
                        owner.woodCostModifiers = f2;
                    }
                    else
                    {
                        owner.woodCostModifiers = new KeyValuePairStringInt(f2.Key, owner.woodCostModifiers.Value + f2.Value);
                    }
                    break;

                // Each resource has two separate totals: a site productivity (logging camp,
                // quarry, mine) and an overall production figure (woodModifier, stoneModifier,
                // ironModifier). A descriptor adds only to the one its key names.
                case "loggingCampProductivity":
                    if (owner.loggingCampModifier.Value == 0)
                    {
                        owner.loggingCampModifier = f2;
                    }
                    else
                    {
                        owner.loggingCampModifier = new KeyValuePairStringInt(f2.Key, owner.loggingCampModifier.Value + f2.Value);
                    }
                    break;
                
                // rangeOfModifier adds to bonusRange, while rangeModifier further down adds to
                // towerRangeModifier and scoutsRange to scoutsRangeModifier; the three keys never
                // share a total.
                case "rangeOfModifier":
                    if (owner.bonusRange.Value == 0)
                    {
                        owner.bonusRange = f2;
                    }
                    else
                    {
                        owner.bonusRange = new KeyValuePairStringInt(f2.Key, owner.bonusRange.Value + f2.Value);
                    }
                    break;

                case "woodProduction":
                    if(owner.woodModifier.Value == 0)
                    {
                        owner.woodModifier = f2;
                    }
                    else
                    {
                        owner.woodModifier = new KeyValuePairStringInt(f2.Key, owner.woodModifier.Value + f2.Value);
                    }
                    break;

                case "stoneCostModifier":
                    if(owner.stoneCostModifiers.Value == 0)
                    {
                        owner.stoneCostModifiers = f2;
                    }
                    else
                    {
                        owner.stoneCostModifiers = new KeyValuePairStringInt(f2.Key, owner.stoneCostModifiers.Value + f2.Value);
                    }
                    break;

                case "quarryProductivity":
                    if (owner.quarryModifier.Value == 0)
                    {
                        owner.quarryModifier = f2;
                    }
                    else
                    {
                        owner.quarryModifier = new KeyValuePairStringInt(f2.Key, owner.quarryModifier.Value + f2.Value);
                    }
                    break;

                case "stoneProduction":
                    if (owner.stoneModifier.Value == 0)
                    {
                        owner.stoneModifier = f2;
                    }
                    else
                    {
                        owner.stoneModifier = new KeyValuePairStringInt(f2.Key, owner.stoneModifier.Value + f2.Value);
                    }
                    break;

                case "ironCostModifier":
                    if (owner.ironCostModifiers.Value == 0)
                    {
                        owner.ironCostModifiers = f2;
                    }
                    else
                    {
                        owner.ironCostModifiers = new KeyValuePairStringInt(f2.Key, owner.ironCostModifiers.Value + f2.Value);
                    }
                    break;

                case "mineProductivity":
                    if (owner.mineModifier.Value == 0)
                    {
                        owner.mineModifier = f2;
                    }
                    else
                    {
                        owner.mineModifier = new KeyValuePairStringInt(f2.Key, owner.mineModifier.Value + f2.Value);
                    }
                    break;

                case "ironProduction":
                    if (owner.ironModifier.Value == 0)
                    {
                        owner.ironModifier = f2;
                    }
                    else
                    {
                        owner.ironModifier = new KeyValuePairStringInt(f2.Key, owner.ironModifier.Value + f2.Value);
                    }
                    break;

                // moralModifier is stored on modifierToMoral, while the authority, happiness,
                // rebellious and loyalty keys below keep the same name as their fields.
                case "moralModifier":
                    if(owner.modifierToMoral.Value == 0)
                    {
                        owner.modifierToMoral = f2;
                    }
                    else
                    {
                        owner.modifierToMoral = new KeyValuePairStringInt(f2.Key, owner.modifierToMoral.Value + f2.Value);
                    }
                    break;

                case "authorityModifier":
                    if (owner.authorityModifier.Value == 0)
                    {
                        owner.authorityModifier = f2;
                    }
                    else
                    {
                        owner.authorityModifier = new KeyValuePairStringInt(f2.Key, owner.authorityModifier.Value + f2.Value);
                    }
                    break;

                case "happinessModifier":
                    if(owner.happinessModifier.Value == 0)
                    {
                        owner.happinessModifier = f2;
                    }
                    else
                    {
                        owner.happinessModifier = new KeyValuePairStringInt(f2.Key, owner.happinessModifier.Value + f2.Value);
                    }
                    break;

                case "rebelliousModifier":
                    if(owner.rebelliousModifier.Value == 0)
                    {
                        owner.rebelliousModifier = f2;
                    }
                    else
                    {
                        owner.rebelliousModifier = new KeyValuePairStringInt(f2.Key, owner.rebelliousModifier.Value + f2.Value);
                    }
                    break;

                // fireRateModifier is stored as towerFireRateModifier; criticalChangeModifier,
                // spelled exactly as in its label, is stored as modifierToCriticalChance.
                case "fireRateModifier":
                    if(owner.towerFireRateModifier.Value == 0)
                    {
                        owner.towerFireRateModifier = f2;
                    }
                    else
                    {
                        owner.towerFireRateModifier = new KeyValuePairStringInt(f2.Key, owner.towerFireRateModifier.Value + f2.Value);
                    }
                    break;

                case "criticalChangeModifier":
                    if(owner.modifierToCriticalChance.Value == 0)
                    {
                        owner.modifierToCriticalChance = f2;
                    }
                    else
                    {
                        owner.modifierToCriticalChance = new KeyValuePairStringInt(f2.Key, owner.modifierToCriticalChance.Value + f2.Value);
                    }
                    break;

                case "poisonDamageModifier":
                    if(owner.bonusPoisonDamage.Value == 0)
                    {
                        owner.bonusPoisonDamage = f2;
                    }
                    else
                    {
                        owner.bonusPoisonDamage = new KeyValuePairStringInt(f2.Key, owner.bonusPoisonDamage.Value + f2.Value);
                    }
                    break;

                // bonusToOthers is accumulated on the owner like every other stat; nothing in this
                // method passes it on to other officers.
                case "bonusToOthers":
                    if (owner.bonusToOthers.Value == 0)
                    {
                        owner.bonusToOthers = f2;
                    }
                    else
                    {
                        owner.bonusToOthers = new KeyValuePairStringInt(f2.Key, owner.bonusToOthers.Value + f2.Value);
                    }
                    break;

                case "rangeModifier":
                    if(owner.towerRangeModifier.Value == 0)
                    {
                        owner.towerRangeModifier = f2;
                    }
                    else
                    {
                        owner.towerRangeModifier = new KeyValuePairStringInt(f2.Key, owner.towerRangeModifier.Value + f2.Value);
                    }
                    break;

                case "loyaltyModifier":
                    if(owner.loyaltyModifier.Value == 0)
                    {
                        owner.loyaltyModifier = f2;
                    }
                    else
                    {
                        owner.loyaltyModifier = new KeyValuePairStringInt(f2.Key, owner.loyaltyModifier.Value + f2.Value);
                    }
                    break;

                // Gold from kills and gold production are separate totals, so a feat granting both
                // needs two descriptors.
                case "goldKillsModifier":
                    if (owner.goldFromKillsModifier.Value == 0)
                    {
                        owner.goldFromKillsModifier = f2;
                    }
                    else
                    {
                        owner.goldFromKillsModifier = new KeyValuePairStringInt(f2.Key, owner.goldFromKillsModifier.Value + f2.Value);
                    }
                    break;

                case "goldProduction":
                    if (owner.goldModifier.Value == 0)
                    {
                        owner.goldModifier = f2;
                    }
                    else
                    {
                        owner.goldModifier = new KeyValuePairStringInt(f2.Key, owner.goldModifier.Value + f2.Value);
                    }
                    break;

                case "peacefulEventsSolvingChance":
                    if (owner.peacefulEventsSolvingChance.Value == 0)
                    {
                        owner.peacefulEventsSolvingChance = f2;
                    }
                    else
                    {
                        owner.peacefulEventsSolvingChance = new KeyValuePairStringInt(f2.Key, owner.peacefulEventsSolvingChance.Value + f2.Value);
                    }
                    break;

                case "researchModifier":
                    if (owner.researchModifier.Value == 0)
                    {
                        owner.researchModifier = f2;
                    }
                    else
                    {
                        owner.researchModifier = new KeyValuePairStringInt(f2.Key, owner.researchModifier.Value + f2.Value);
                    }
                    break;

                // allResourcesProduction and allProvincesStat each add to one combined total
                // (resourcesProduction, bonusAllStats); this method does not also add them to the
                // per-resource or per-stat fields above.
                case "allResourcesProduction":
                    if (owner.resourcesProduction.Value == 0)
                    {
                        owner.resourcesProduction = f2;
                    }
                    else
                    {
                        owner.resourcesProduction = new KeyValuePairStringInt(f2.Key, owner.resourcesProduction.Value + f2.Value);
                    }
                    break;

                case "allProvincesStat":
                    if (owner.bonusAllStats.Value == 0)
                    {
                        owner.bonusAllStats = f2;
                    }
                    else
                    {
                        owner.bonusAllStats = new KeyValuePairStringInt(f2.Key, owner.bonusAllStats.Value + f2.Value);
                    }
                    break;

                // The critical multiplier total is kept apart from the critical chance total set
                // by criticalChangeModifier.
                case "criticalMultiplier":
                    if (owner.modifierToCriticalMultiplier.Value == 0)
                    {
                        owner.modifierToCriticalMultiplier = f2;
                    }
                    else
                    {
                        owner.modifierToCriticalMultiplier = new KeyValuePairStringInt(f2.Key, owner.modifierToCriticalMultiplier.Value + f2.Value);
                    }
                    break;

                // towerAbilitiesCost feeds specialAbilitiesCost. A key with no case here,
                // including a misspelt one, is dropped without any message.
                case "towerAbilitiesCost":
                    if (owner.specialAbilitiesCost.Value == 0)
                    {
                        owner.specialAbilitiesCost = f2;
                    }
                    else
                    {
                        owner.specialAbilitiesCost = new KeyValuePairStringInt(f2.Key, owner.specialAbilitiesCost.Value + f2.Value);
                    }
                    break;
            }
        }
    }
}
