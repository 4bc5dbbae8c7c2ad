/*
 * Gives the rest of the game one entry point for reading and changing a province, addressed by its
 * index into the province list held by GameDataManager._gm. Getters read Province fields directly
 * or combine them into derived stats clamped to 0..100, production figures and a food balance.
 * Mutators clamp a stat and add the requested change to a per-turn counter, while the turn-trend
 * methods compare stored old values with current ones and return 1, 0 or 2. Building-queue,
 * guard/fighter and quelling helpers forward to Province or keep its counters. The static pa must
 * be set through RegisterToManager and AwakeCall before any code that goes through pa runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Linq;
public class ProvinceAccess : MonoBehaviour
{
    /// <summary>
    /// Single live instance, assigned in AwakeCall. Several methods below call through pa rather
    /// than this, so they need it assigned first.
    /// </summary>
    public static ProvinceAccess pa;

    /// <summary>
    /// Hooks AwakeCall to AwakenCompletedEvent; pa stays null until that event reaches this
    /// listener.
    /// </summary>
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }


    /// <summary>
    /// The first instance to receive the event becomes pa. Any other instance destroys its whole
    /// GameObject, not just this component, so sibling components on that object go with it.
    /// </summary>
    void AwakeCall(AwakenCompletedEvent e)
    {
        if (pa == null)
        {
            pa = this;
        }
        else if (pa != this)
        {
            Destroy(gameObject);
        }
    }
    
    /** INFORMATION:

    * Every method has the int province
    * that value is the index of the List<Province> on the GameDataManager
    * which has all the provinces.
     ***/
    #region ACESS VALUE FUNCTIONS

    #region GENERAL INFO

    public string GetName(int province)
    {
        // Every accessor fetches the Province afresh through GetProvince and caches nothing, so
        // each call reads the current shared data.
        return GameDataManager._gm.GetProvince(province).provinceName;
    }

    public int GetOwner(int province)
    {
        return GameDataManager._gm.GetProvince(province).provinceOwner;
    }

    public void SetOwner(int province, int val)
    {
        // Writes only the owner field. Sprites, the player province list and tribute modifiers are
        // left as they are; LoseProvinceToEnemy updates those.
        GameDataManager._gm.GetProvince(province).provinceOwner = val;
    }

    public string GetDescription(int province)
    {
        return GameDataManager._gm.GetProvince(province).provinceDescription;
    }

    public int GetSettlementType(int province)
    {
        return (GameDataManager._gm.GetProvince(province).settlementType);
    }

    public SettlementClass GetSettlementClass(int province)
    {
        return (GameDataManager._gm.GetProvince(province).settlementClass);
    }

    public string GetSettlementName(int province)
    {
        return GameDataManager._gm.GetProvince(province).settlementName;
    }

    /// <summary>
    /// Builds the sprite path from a folder chosen by settlementType followed by
    /// settlementSpriteName. For type 2 and sprite name s the result is Settlements/Town/s. A type
    /// outside -1..5 hits default, so the folder stays empty and the result is the bare sprite
    /// name.
    /// </summary>
    public string GetSettlementSpriteFullPath(int province)
    {
        string path = "";
        switch (GameDataManager._gm.GetProvince(province).settlementType)
        {
            case -1:
                path = "Settlements/NoSettlement/";
                break;
            case 0:
                path = "Settlements/Hamlet/";
                break;
            case 1:
                path = "Settlements/Village/";
                break;
            case 2:
                path = "Settlements/Town/";
                break;
            case 3:
                path = "Settlements/Camp/";
                break;
            case 4:
                path = "Settlements/Fort/";
                break;
            case 5:
                path = "Settlements/Fortress/";
                break;
            default:
                break;
        }

        return path + GameDataManager._gm.GetProvince(province).settlementSpriteName;
    }


    public string GetSettlementSpriteName(int province)
    {
        return GameDataManager._gm.GetProvince(province).settlementSpriteName;
    }

    public List<int> GetNeighbors(int province)
    {
        return GameDataManager._gm.GetProvince(province).neighbors;
    }

    public bool IsExposed(int province)
    {
        return GameDataManager._gm.GetProvince(province).exposed;
    }

    public void Expose(int province, bool val)
    {
        GameDataManager._gm.GetProvince(province).exposed = val;
    }

    /// <summary>
    /// Owner id 1 is treated as the player; every other owner value returns false. Goes through pa,
    /// so the singleton must be set.
    /// </summary>
    public bool BelongsToPlayer(int province)
    {
        if (pa.GetOwner(province) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }


    public List<string> GetNaturalResources(int province)
    {
        return GameDataManager._gm.GetProvince(province).naturalResources;
    }

    /// <summary>
    /// Returns true at the first neighbor index that GameDataManager reports as a player province.
    /// An empty neighbor list returns false.
    /// </summary>
    public bool ProvinceHasPlayerNeighbor(int province)
    {
        foreach (int neighbour in GameDataManager._gm.GetProvince(province).neighbors)
        {
            if (GameDataManager._gm.IsPlayerProvince(neighbour))
            {
                return true;
            }
        }

        return false;
    }

    public bool ProvinceDefenseScouted(int province)
    {
        // statsScouted is indexed by the Stats enum cast to int, so that list must reach the
        // position of Stats.defense.
        return GameDataManager._gm.GetProvince(province).scoutingResults.statsScouted[(int) Stats.defense];
    }

    public bool HasSnow(int province)
    {
        return GameDataManager._gm.GetProvince(province).snow;
    }

    public bool CanUpgradeSettlement(int province)
    {
        return GameDataManager._gm.GetProvince(province).canUpgradeSettlement;
    }

    public bool SettlementUnderConstruction(int province)
    {
        return GameDataManager._gm.GetProvince(province).settlementUnderConstruction;
    }

    public int BuildingTimeLeft(int province)
    {
        return GameDataManager._gm.GetProvince(province).buildingTime;
    }

    public bool IsUnlocked(int province)
    {
        return GameDataManager._gm.GetProvince(province).unlocked;
    }

    public void Unlock(int province)
    {
        GameDataManager._gm.GetProvince(province).unlocked = true;
    }


    #endregion

    #region CONFLICT INFO
    public bool IsBurning(int province)
    {
        return GameDataManager._gm.GetProvince(province).blackBurning;
    }
    
    public void Burn(int province, bool val)
    {
        GameDataManager._gm.GetProvince(province).blackBurning = val;
    }
    
    public bool HasHQ(int province)
    {
        return GameDataManager._gm.GetProvince(province).hasHeadQuarter;
    }
    
    public void SetHQ(int province, bool val)
    {
        GameDataManager._gm.GetProvince(province).hasHeadQuarter = val;
    }
    #endregion

    #region OFFICER INFO
    public int GetGovernorID(int province)
    {
        return GameDataManager._gm.GetProvince(province).governorID;
    }

    /// <summary>
    /// governorID -1 marks a province without a governor. Any other id is resolved through
    /// GetOfficer, so a null from this method means no governor is assigned.
    /// </summary>
    public Officer GetGovernor(int province)
    {
        if (GetGovernorID(province) != -1)
        {
            return GameDataManager._gm.GetOfficer(GetGovernorID(province));
        }
        else
            return null;
    }

    public int GetGovernorAttackModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).governorAttack;
    }

    public int GetGovernorDefenseModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).governorDefense;
    }

    public int GetGovernorEspionageModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).governorEspionage;
    }

    #endregion

    #region DERIVED INFO
    
    public int GetBaseAttack(int province)
    {
        return GameDataManager._gm.GetProvince(province).attackValue;
    }

    /// <summary>
    /// Adds the province's own attack modifier to the fighters modifier written by SetGuards. The
    /// sum itself is not clamped; only GetAttack clamps.
    /// </summary>
    public int GetAttackModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).attackModifier + GameDataManager._gm.GetProvince(province).fightersModifier;
    }

    /// <summary>
    /// Base, governor and combined modifier, clamped to 0..100. Example: base 60, governor 10,
    /// attackModifier 5 and fighters 30 sum to 105 and return 100; with fighters -80 the sum is -5
    /// and returns 0.
    /// </summary>
    public int GetAttack(int province)
    {
        return Mathf.Clamp(GetBaseAttack(province) + GetGovernorAttackModifier(province) +
                           GetAttackModifier(province), 0, 100);
    }

    /// <summary>
    /// Same as GetAttack but leaves out fightersModifier. CheckValidityGuards uses this to judge
    /// attack before the guard/fighter split is applied.
    /// </summary>
    public int GetAttackNoGuards(int province)
    {
        return Mathf.Clamp(GetBaseAttack(province) + GetGovernorAttackModifier(province) +
                           GameDataManager._gm.GetProvince(province).attackModifier, 0, 100);
    }

    /// <summary>
    /// Keeps the fighters modifier but drops the governor's contribution.
    /// </summary>
    public int GetAttackWithoutGovernor(int province)
    {
        return Mathf.Clamp(GetBaseAttack(province) + GetAttackModifier(province), 0, 100);
    }

    public int GetBaseDefense(int province)
    {
        return GameDataManager._gm.GetProvince(province).defenseValue;
    }

    /// <summary>
    /// Defense mirrors attack: its own modifier plus the shared fightersModifier, so one SetGuards
    /// call moves attack and defense together.
    /// </summary>
    public int GetDefenseModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).defenseModifier + GameDataManager._gm.GetProvince(province).fightersModifier;
    }

    public int GetDefense(int province)
    {
        return Mathf.Clamp(GetBaseDefense(province) + GetGovernorDefenseModifier(province) +
                           GetDefenseModifier(province), 0, 100);
    }

    /// <summary>
    /// Defense without fightersModifier, used with GetAttackNoGuards in CheckValidityGuards.
    /// </summary>
    public int GetDefenseNoGuards(int province)
    {
        return Mathf.Clamp(GetBaseDefense(province) + GetGovernorDefenseModifier(province) +
                           GameDataManager._gm.GetProvince(province).defenseModifier, 0, 100);
    }

    public int GetDefenseWithoutGovernor(int province)
    {
        return Mathf.Clamp(GetBaseDefense(province) + GetDefenseModifier(province), 0, 100);
    }
    
    public int GetBaseEspionage(int province)
    {
        return GameDataManager._gm.GetProvince(province).espionage;
    }

    public int GetEspionageModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).espionageModifier;
    }

    /// <summary>
    /// Espionage has no guard or fighter part; only base, governor and the espionage modifier are
    /// summed before the 0..100 clamp.
    /// </summary>
    public int GetEspionage(int province)
    {
        return Mathf.Clamp(GameDataManager._gm.GetProvince(province).espionage + pa.GetGovernorEspionageModifier(province) +
            GameDataManager._gm.GetProvince(province).espionageModifier, 0, 100);
    }
    
    public int GetEspionageWithoutGovernor(int province)
    {
        return Mathf.Clamp(GameDataManager._gm.GetProvince(province).espionage + GameDataManager._gm.GetProvince(province).espionageModifier, 0, 100);
    }

    public int GetBaseAuthority(int province)
    {
        return GameDataManager._gm.GetProvince(province).authorityValue;
    }

    /// <summary>
    /// Authority takes guardsModifier where attack and defense take fightersModifier. SetGuards
    /// shifts points between these two, which is why raising one stat can lower the others.
    /// </summary>
    public int GetAuthorityModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).authorityModifier + GameDataManager._gm.GetProvince(province).guardsModifier;
    }

    public int GetAuthority(int province)
    {
        return Mathf.Clamp(GetBaseAuthority(province) + GetAuthorityModifier(province), 0, 100);
    }

    /// <summary>
    /// Authority before guards, clamped 0..100, so it is never negative. CheckValidityGuards relies
    /// on that.
    /// </summary>
    public int GetAuthorityNoGuards(int province)
    {
        return Mathf.Clamp(GetBaseAuthority(province) + GameDataManager._gm.GetProvince(province).authorityModifier, 0, 100);
    }
    
    /// <summary>
    /// Averages guard-free authority over player provinces and rounds up. Example: values 50 and 51
    /// sum to 101, and 101 / 2 = 50.5 becomes 51.
    /// </summary>
    public int GetAveragePlayerAuthority()
    {
        // The float cast below keeps the fractional part so CeilToInt can round it up instead of
        // it being lost to integer division.
        int playerProvinces = GameDataManager._gm.PlayerProvinces().Count;
        int totalAuthorityValue = 0;
        foreach (int provinceID in GameDataManager._gm.PlayerProvinces())
        {
            totalAuthorityValue += GetAuthorityNoGuards(provinceID);
        }

        return Mathf.CeilToInt((float) totalAuthorityValue / playerProvinces);
    }

    public int GetBaseRebelliousActivity(int province)
    {
        return GameDataManager._gm.GetProvince(province).rebelliousActivity;
    }
    
    public int GetModifierRebelliousActivityWithoutCorruption(int province)
    {
        return GameDataManager._gm.GetProvince(province).rebelliousModifier;
    }

    /// <summary>
    /// The corruption part is the governor's modifierToRebellion, added on top of the province's
    /// own modifier. Without a governor only the province modifier counts.
    /// </summary>
    public int GetModifierRebelliousActivityWithCorruption(int province)
    {
        if (pa.GetGovernor(province) == null)
        {
            return GameDataManager._gm.GetProvince(province).rebelliousModifier;
        }
        else
        {
            return GameDataManager._gm.GetProvince(province).rebelliousModifier + pa.GetGovernor(province).modifierToRebellion;
        }
    }
    
    /// <summary>
    /// Takes the final clamped rebellious value, subtracts the governor's part, then clamps again.
    /// GetGovernor is dereferenced without a null test, so call this only for provinces with a
    /// governor. Since the first clamp comes before the subtraction, base 95, modifier 5 and
    /// governor 10 clamp to 100 and then give 90.
    /// </summary>
    public int GetRebelliousActivityFakeBase(int province)
    {
        return Mathf.Clamp(Mathf.CeilToInt(GetRebelliousActivity(province) - pa.GetGovernor(province).modifierToRebellion), 0, 100);
    }

    /// <summary>
    /// Base plus the corruption-inclusive modifier, clamped to 0..100.
    /// </summary>
    public int GetRebelliousActivity(int province)
    {
        return Mathf.Clamp(Mathf.CeilToInt( GetBaseRebelliousActivity(province) + GetModifierRebelliousActivityWithCorruption(province)), 0
            , 100);
    }
    
    /// <summary>
    /// Same rounding-up average as authority but over the full rebellious value, corruption
    /// included. Example: 10, 11 and 11 sum to 32, and 32 / 3 = 10.67 becomes 11.
    /// </summary>
    public int GetAverageRebelliousActivity()
    {
        int playerProvinces = GameDataManager._gm.PlayerProvinces().Count;
        int totalRebelliousActivity = 0;
        foreach (int provinceID in GameDataManager._gm.PlayerProvinces())
        {
            totalRebelliousActivity += GetRebelliousActivity(provinceID);
        }

        return Mathf.CeilToInt((float) totalRebelliousActivity / playerProvinces);
    }

    public int GetBaseHappiness(int province)
    {
        return GameDataManager._gm.GetProvince(province).happiness;
    }

    public int GetHappinessModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).happinessModifier;
    }

    /// <summary>
    /// Base happiness plus its modifier, clamped to 0..100, with no governor part.
    /// </summary>
    public int GetHappiness(int province)
    {
        return Mathf.Clamp(GameDataManager._gm.GetProvince(province).happiness + GameDataManager._gm.GetProvince(province).happinessModifier, 0, 100);
    }

    /// <summary>
    /// Rounds the average up the same way as the other player averages.
    /// </summary>
    public int GetAveragePlayerHappiness()
    {
        int playerProvinces = GameDataManager._gm.PlayerProvinces().Count;
        int totalHappiness = 0;
        foreach (int provinceID in GameDataManager._gm.PlayerProvinces())
        {
            totalHappiness += GetHappiness(provinceID);
        }

        return Mathf.CeilToInt((float) totalHappiness / playerProvinces);
    }

    public int GetPopulation(int province)
    {
        return GameDataManager._gm.GetProvince(province).population;
    }

    public int GetMinPopulation(int province)
    {
        return GameDataManager._gm.GetProvince(province).populationMin;
    }

    public int GetMaxPopulation(int province)
    {
        return GameDataManager._gm.GetProvince(province).populationMax;
    }

    /// <summary>
    /// Starts from a flat 7. Adds 3 for greenland and 2 for water bodies. Each food building then
    /// counts only up to its settlement-class cap, at 3 per farm or pasture level and 2 per
    /// fisherman or hunters level. Example: greenland only, farm level 4 with cap 2, pastures 1,
    /// hunters 1 gives 7+3+6+3+2 = 21.
    /// </summary>
    public int GetBaseFoodProduction(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        int food = 7;

        if (p.hasGreenland)
            food += 3;

        if (p.hasWaterBodies)
            food += 2;

        food += Mathf.Min(p.farmLvl, p.settlementClass.maxFarm) * 3;
        food += Mathf.Min(p.pasturesLvl, p.settlementClass.maxPastures) * 3;
        food += Mathf.Min(p.fishermanLvl, p.settlementClass.maxFisherman) * 2;
        food += Mathf.Min(p.huntersLvl, p.settlementClass.maxHuntersLodge) * 2;

        return food;
    }

    /// <summary>
    /// Only the terrain part of GetBaseFoodProduction, so the result is 0, 2, 3 or 5.
    /// </summary>
    public int GetFoodFromResources(int province)
    {
        int food = 0;

        if (GameDataManager._gm.GetProvince(province).hasGreenland)
            food += 3;

        if (GameDataManager._gm.GetProvince(province).hasWaterBodies)
            food += 2;

        return food;
    }

    public int GetFoodModifierPercentage(int province)
    {
        return GameDataManager._gm.GetProvince(province).foodModifier;
    }

    /// <summary>
    /// Converts the percentage modifier into whole food units and returns only the difference from
    /// base. The cast truncates toward zero. Example: base 20 at +15% gives (int)23.0 - 20 = 3, and
    /// at -15% gives 17 - 20 = -3.
    /// </summary>
    public int GetEffectiveFoodModifier(int province)
    {
        return (int) (GetBaseFoodProduction(province) * ((100 + GetFoodModifierPercentage(province)) / 100f)) -
               GetBaseFoodProduction(province);
    }

    /// <summary>
    /// Base plus the effective modifier, so the percentage is applied once with the same
    /// truncation.
    /// </summary>
    public int GetFoodProduction(int province)
    {
        return GetBaseFoodProduction(province) + GetEffectiveFoodModifier(province);
    }

    /// <summary>
    /// population / 2 is integer division that happens before FloorToInt, so 25 people need 12
    /// food.
    /// </summary>
    public int GetRequiredFoodProduction(int province)
    {
        return Mathf.FloorToInt(GameDataManager._gm.GetProvince(province).population / 2);
    }

    /// <summary>
    /// Negative when production is below need. Example: production 21 and population 50 gives 21 -
    /// 25 = -4.
    /// </summary>
    public int GetFoodSurplus(int province)
    {
        return GetFoodProduction(province) - GetRequiredFoodProduction(province);
    }

    public int GetBaseResearch(int province)
    {
        return GameDataManager._gm.GetProvince(province).researchPointsProduction;
    }

    public int GetResearchModifierPercentage(int province)
    {
        return GameDataManager._gm.GetProvince(province).researchModifier;
    }

    public int GetEffectiveResearchModifier(int province)
    {
        return GetBaseResearch(province) * GetResearchModifierPercentage(province);
    }

    public int GetResearch(int province)
    {
        return GetBaseResearch(province) + GetEffectiveResearchModifier(province);
    }

    /// <summary>
    /// Each of wood, stone and iron is taken before building costs and integer-divided by 10 before
    /// doubling, so the RoundToInt calls only ever see whole numbers. Example: 25 wood gives 25/10
    /// = 2, times 2 = 4 gold, and 9 wood gives 0.
    /// </summary>
    public int GetGoldFromResources(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        return Mathf.RoundToInt(GetWoodProductionWithoutBuilding(province) / 10 * 2) + Mathf.RoundToInt(GetStoneProductionWithoutBuilding(province) / 10 * 2) + Mathf.RoundToInt(GetIronProductionWithoutBuilding(province) / 10 * 2);
    }

    /// <summary>
    /// Flat basic gold plus the gold derived from wood, stone and iron output.
    /// </summary>
    public int GetBaseGold(int province)
    {
        return GameDataManager._gm.GetProvince(province).basicGoldProduction + GetGoldFromResources(province);
    }

    public int GetModifierGoldWithoutCorruption(int province)
    {
        return GameDataManager._gm.GetProvince(province).goldModifier;
    }

    /// <summary>
    /// Corruption lowers the gold modifier by the governor's GoldModifierFromLoyalty. With no
    /// governor the plain modifier is returned.
    /// </summary>
    public int GetModifierGoldWithCorruption(int province)
    {
        if (pa.GetGovernor(province) == null)
        {
            return GameDataManager._gm.GetProvince(province).goldModifier;
        }
        else
        {
            return GameDataManager._gm.GetProvince(province).goldModifier - pa.GetGovernor(province).GoldModifierFromLoyalty();
        }
    }
    
    /// <summary>
    /// Recovers a pre-modifier base from the final production by undoing only the uncorrupted
    /// modifier. Example: production 22 with goldModifier 10 gives ceil(2200 / 110) = 20.
    /// Corruption and building costs stay folded into the result, and negative results clamp to 0.
    /// </summary>
    public int GetGoldFakeBase(int province)
    {
        return Mathf.Clamp(Mathf.CeilToInt((GetGoldProduction(province) * 100) / (float) (100 + GetModifierGoldWithoutCorruption(province))), 0, int.MaxValue);
    }
    
    /// <summary>
    /// Applies the corrupted percentage to base gold and rounds up, then removes the building share
    /// and rounds up again. Example: base 20 at +10% gives 22, and a building cost of 0.25 gives
    /// 16.5, which becomes 17.
    /// </summary>
    public int GetGoldProduction(int province)
    {
        return Mathf.CeilToInt(Mathf.CeilToInt(GetBaseGold(province) * (1 + (GetModifierGoldWithCorruption(province) / 100f))) * (1f - BuildingGold(province)));
    }

    /// <summary>
    /// Gold after modifiers with no building share removed. Turns uses it to estimate construction
    /// time.
    /// </summary>
    public int GetGoldProductionWithoutBuilding(int province)
    {
        return Mathf.CeilToInt(GetBaseGold(province) * (1 + (GetModifierGoldWithCorruption(province) / 100f)));
    }

    public int GetBaseWoodProduction(int province)
    {
        return GameDataManager._gm.GetProvince(province).basicWoodProduction;
    }

    /// <summary>
    /// Returns the same woodModifier field as GetWoodProductionModifier below; the stone and iron
    /// pairs repeat this.
    /// </summary>
    public int GetWoodProductionModifierAsPercentage(int province)
    {
        return GameDataManager._gm.GetProvince(province).woodModifier;
    }

    public int GetWoodProductionModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).woodModifier;
    }

    /// <summary>
    /// Scales base wood by the percentage modifier and by the share left after building costs, then
    /// rounds. Mathf.RoundToInt rounds halves to even. Example: base 10 at +15% is 11.5 and rounds
    /// to 12; with cost 0.5 it is 5.75 and rounds to 6. Negatives clamp to 0.
    /// </summary>
    public int GetWoodProduction(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseWoodProduction(province) * ((100 + GetWoodProductionModifierAsPercentage(province))/100f) * (1f - BuildingWood(province))), 0, int.MaxValue);
    }

    /// <summary>
    /// Wood without the building share. Both GetGoldFromResources and Turns read this form.
    /// </summary>
    public int GetWoodProductionWithoutBuilding(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseWoodProduction(province) * ((100 + GetWoodProductionModifierAsPercentage(province))/100f)), 0, int.MaxValue);
    }

    public int GetBaseStoneProduction(int province)
    {
        return GameDataManager._gm.GetProvince(province).basicStoneProduction;
    }

    public int GetStoneProductionModifierAsPercentage(int province)
    {
        return GameDataManager._gm.GetProvince(province).stoneModifier;
    }

    public int GetStoneProductionModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).stoneModifier;
    }

    /// <summary>
    /// Same formula as wood, applied to stone fields and buildingStoneCost.
    /// </summary>
    public int GetStoneProduction(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseStoneProduction(province) * ((100 + GetStoneProductionModifierAsPercentage(province))/100f) * (1f - BuildingStone(province))), 0, int.MaxValue);
    }

    public int GetStoneProductionWithoutBuilding(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseStoneProduction(province) * ((100 + GetStoneProductionModifierAsPercentage(province))/100f)), 0, int.MaxValue);
    }

    public int GetBaseIronProduction(int province)
    {
        return GameDataManager._gm.GetProvince(province).basicIronProduction;
    }

    public int GetIronProductionModifierAsPercentage(int province)
    {
        return GameDataManager._gm.GetProvince(province).ironModifier;
    }

    public int GetIronProductionModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).ironModifier;
    }

    /// <summary>
    /// Same formula as wood, applied to iron fields and buildingIronCost.
    /// </summary>
    public int GetIronProduction(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseIronProduction(province) * ((100 + GetIronProductionModifierAsPercentage(province))/100f) * (1f - BuildingIron(province))), 0, int.MaxValue);
    }

    public int GetIronProductionWithoutBuilding(int province)
    {
        return Mathf.Clamp(Mathf.RoundToInt(GetBaseIronProduction(province) * ((100 + GetIronProductionModifierAsPercentage(province))/100f)), 0, int.MaxValue);
    }

    #endregion


    #endregion

    #region MUTATING VALUE FUNCTIONS

    /// <summary>
    /// The attack value is clamped to 0..100, but turnAttMod gets the full requested change.
    /// Example: attack 95 plus 10 stores 100 while turnAttMod grows by 10. The guard split is
    /// rechecked afterwards because a lower attack can make the fighters balance negative.
    /// </summary>
    public void AddToAttack(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.attackValue = Mathf.Clamp(p.attackValue + value, 0, 100);
        p.turnAttMod = p.turnAttMod + value;
        pa.CheckValidityGuards(province);
    }

    /// <summary>
    /// Same pattern as AddToAttack for defense, including the guard recheck.
    /// </summary>
    public void AddToDefense(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.defenseValue = Mathf.Clamp(p.defenseValue + value, 0, 100);
        p.turnDefMod = p.turnDefMod + value;
        pa.CheckValidityGuards(province);
    }
    
    /// <summary>
    /// No guard recheck here, because espionage plays no part in CheckValidityGuards.
    /// </summary>
    public void AddToEspionage(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.espionage = Mathf.Clamp(p.espionage + value, 0, 100);
        p.turnEspMod = p.turnEspMod + value;
    }

    /// <summary>
    /// Authority feeds the first balance in CheckValidityGuards, so a drop here can move points
    /// from fighters to guards.
    /// </summary>
    public void AddToAuthority(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.authorityValue = Mathf.Clamp(p.authorityValue + value, 0, 100);
        p.turnAuthMod = p.turnAuthMod + value;
        CheckValidityGuards(province);
    }

    /// <summary>
    /// Clamps to 0..100 and records no per-turn change counter.
    /// </summary>
    public void AddToRebelliousActivity(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.rebelliousActivity = Mathf.Clamp(p.rebelliousActivity + value, 0, 100);
    }

    public void AddToHappiness(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.happiness = Mathf.Clamp(p.happiness + value, 0, 100);
        p.turnHapMod = p.turnHapMod + value;
    }

    /// <summary>
    /// Treats value as a percentage of the current population and rounds up. Example: 200 at +10
    /// gives 220, and 7 at +10 gives ceil(7.7) = 8. The floor is 0 rather than populationMin, and
    /// turnPopMod receives the percentage, not the head count.
    /// </summary>
    public void AddToPopulation(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.population = Mathf.Clamp(Mathf.CeilToInt(p.population * (1 + (value / 100f))), 0, p.populationMax);
        p.turnPopMod += value;
    }

    public void AddToFood(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.food = Mathf.Clamp(p.food + value, 0, 100);
        p.turnFooMod = p.turnFooMod + value;
    }

    public void AddToResearch(int province, int value)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        p.researchPointsProduction = Mathf.Clamp(p.researchPointsProduction + value, 0, 100);
        p.turnResMod = p.turnResMod + value;
    }

    /// <summary>
    /// Absolute change, unlike AddToPopulation, and note the argument order is (incr, province).
    /// The population is held inside populationMin..populationMax, and turnPopMod records the
    /// change actually applied. Example: population 95, max 100 and incr 10 sets 100 and adds 5.
    /// </summary>
    public void ModifyPopulation(int incr, int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (incr > 0)
        {
            if (p.population + incr <= p.populationMax)
            {
                p.population += incr;
                p.turnPopMod += incr;
            }
            else
            {
                p.turnPopMod += p.populationMax - p.population;
                p.population = p.populationMax;
            }
        }
        else
        {
            // An incr of 0 also takes this branch and adds 0 whenever population is at or above
            // the minimum.
            if (p.population + incr >= p.populationMin)
            {
                p.population += incr;
                p.turnPopMod += incr;
            }
            else
            {
                p.turnPopMod += p.populationMin - p.population;
                p.population = p.populationMin;
            }
        }
    }

    public int GetRebellionIncreasingChance(int province)
    {
        return GameDataManager._gm.GetProvince(province).chanceRebellionIncreasing;
    }

    public void SetRebellionIncreasingChance(int province, int newChance)
    {
        // The stored chance is kept within 5..90 on this path.
        GameDataManager._gm.GetProvince(province).chanceRebellionIncreasing = Mathf.Clamp(newChance, 5, 90);
    }

    public void ChangeRebellionIncreasingChance(int province, int newChance)
    {
        // Adds the value with no clamp, so this path can leave the chance outside the 5..90 range
        // that SetRebellionIncreasingChance keeps.
        GameDataManager._gm.GetProvince(province).chanceRebellionIncreasing += newChance;
    }
    
    public int GetRebellionChanceModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).rebellionChanceModifier;
    }

    public void SetRebellionIncrease(int province, int value)
    {
        GameDataManager._gm.GetProvince(province).rebellionIncrease = value;
    }

    public int GetRebellionIncrease(int province)
    {
        return GameDataManager._gm.GetProvince(province).rebellionIncrease;
    }

    public int GetMaxRebellionIncrease(int province)
    {
        return GameDataManager._gm.GetProvince(province).maxRebellionIncrease;
    }
    #endregion

    #region INFO ON TURN CHANGES

    /// <summary>
    /// Trend code for the UI: 1 when the current stored value plus modifier is above last turn's, 0
    /// when below, and 2 when equal or during turn 0. This reads the stored goldProduction field,
    /// not the computed GetGoldProduction. The methods that follow repeat this for other stats.
    /// </summary>
    public int GetGoldUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldGold + p.oldgoldModifier <
                p.goldProduction +
                p.goldModifier)
            {
                return 1;
            }
            else if (p.oldGold + p.oldgoldModifier >
                     p.goldProduction +
                     p.goldModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetWoodUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldWood + p.oldwoodModifier <
                p.woodProduction +
                p.woodModifier)
            {
                return 1;
            }
            else if (p.oldWood + p.oldwoodModifier >
                     p.woodProduction +
                     p.woodModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetStoneUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldStone + p.oldstoneModifier <
                p.stoneProduction +
                p.stoneModifier)
            {
                return 1;
            }
            else if (p.oldStone + p.oldstoneModifier >
                     p.stoneProduction +
                     p.stoneModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetIronUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldIron + p.oldironModifier <
                p.ironProduction +
                p.ironModifier)
            {
                return 1;
            }
            else if (p.oldIron + p.oldironModifier >
                     p.ironProduction +
                     p.ironModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    /// <summary>
    /// Compares attackValue plus attackModifier only; governor and fighters contributions do not
    /// affect the trend.
    /// </summary>
    public int GetAttackUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldAttack + p.oldattackModifier <
                p.attackValue +
                p.attackModifier)
            {
                return 1;
            }
            else if (p.oldAttack + p.oldattackModifier >
                     p.attackValue +
                     p.attackModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetDefenseUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldDefense + p.olddefenseModifier <
                p.defenseValue +
                p.defenseModifier)
            {
                return 1;
            }
            else if (p.oldDefense + p.olddefenseModifier >
                     p.defenseValue +
                     p.defenseModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetEspionageUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldEspionage + p.oldespionageModifier <
                p.espionage +
                p.espionageModifier)
            {
                return 1;
            }
            else if (p.oldEspionage + p.oldespionageModifier >
                     p.espionage +
                     p.espionageModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    /// <summary>
    /// Uses authorityModifier alone, so changes to guardsModifier do not show as a trend.
    /// </summary>
    public int GetAuthorityUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldAuthority + p.oldauthorityModifier <
                p.authorityValue + p.authorityModifier)
            {
                return 1;
            }
            else if (p.oldAuthority + p.oldauthorityModifier >
                     p.authorityValue + p.authorityModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetRebellionUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldRebellious + p.oldrebelliousModifier <
                p.rebelliousActivity + p.rebelliousModifier)
            {
                return 1;
            }
            else if (p.oldRebellious + p.oldrebelliousModifier >
                     p.rebelliousActivity + p.rebelliousModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetHappinessUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldHappiness + p.oldhappinessModifier <
                p.happiness + p.happinessModifier)
            {
                return 1;
            }
            else if (p.oldHappiness + p.oldhappinessModifier >
                     p.happiness + p.happinessModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    /// <summary>
    /// Population compares this turn's recorded change with last turn's. It returns 1 only when the
    /// current change is positive and at least the old one, and 0 only when it is negative and at
    /// most the old one. Example: old +5 and now +3 gives 2.
    /// </summary>
    public int GetPopulationUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.turnPopMod >= p.oldTurnPopMod && p.turnPopMod > 0)
            {
                return 1;
            }
            else if (p.turnPopMod <= p.oldTurnPopMod
                     && p.turnPopMod < 0)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    /// <summary>
    /// Compares the stored food field plus foodModifier, not GetFoodProduction.
    /// </summary>
    public int GetFoodUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldFood + p.oldfoodModifier <
                p.food + p.foodModifier)
            {
                return 1;
            }
            else if (p.oldFood + p.oldfoodModifier >
                     p.food + p.foodModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    public int GetResearchUp(int province)
    {
        Province p = GameDataManager._gm.GetProvince(province);
        if (GameDataManager._gm.GetCurrentTurn() > 0)
        {
            if (p.oldResearch + p.oldresearchModifier <
                p.researchPointsProduction + p.researchModifier)
            {
                return 1;
            }
            else if (p.oldResearch + p.oldresearchModifier >
                     p.researchPointsProduction + p.researchModifier)
            {
                return 0;
            }
            else
            {
                return 2;
            }
        }
        else return 2;
    }

    #endregion
    
    /// <summary>
    /// Each building accessor returns the built level capped by the settlement class maximum, so a
    /// stored level above the cap counts only up to the cap. Example: farmLvl 4 with maxFarm 2
    /// returns 2.
    /// </summary>
    public int ScoutsPost(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).scoutsPostLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxScoutsPost);
    }
    
    public int HuntingLodge(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).huntersLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxHuntersLodge);
    }

    public int Pastures(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).pasturesLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxPastures);
    }

    public int Farm(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).farmLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxFarm);
    }

    public int Mine(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).mineLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxIronMine);
    }

    public int CommandPost(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).commandPostLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxCommandPost);
    }

    public int Temple(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).templeLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxTemple);
    }

    public int Quarry(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).quarryLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxQuarry);
    }

    public int LoggingCamp(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).loggingCampLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxLoggingCamp);
    }

    public int Fisherman(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).fishermanLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxFisherman);
    }

    public int Laboratory(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).laboratoryLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxLaboratory);
    }

    public int TaxOffice(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).taxOfficeLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxTaxOffice);
    }

    public int Fortification(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).fortificationLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxFortifications);
    }

    public int Barracks(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).barracksLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxBarracks);
    }

    public int GuardsPost(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).guardsPostLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxGuardsPost);
    }

    public int Market(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).marketLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxMarket);
    }
    
    public int Infrastructures(int ID)
    {
        return Mathf.Min(GameDataManager._gm.GetProvince(ID).infrastructuresLvl, GameDataManager._gm.GetProvince(ID).settlementClass.maxInfrastructures);
    }

    public Asset BeingBuilt(int ID)
    {
        return GameDataManager._gm.GetProvince(ID).beingBuilt;
    }
    
    public Queue<Asset> BuildingQueue(int ID)
    {
        return GameDataManager._gm.GetProvince(ID).buildingQueue;
    }

    /// <summary>
    /// The asset's maximum tier as reported by Province.AssetMax for the given asset name.
    /// </summary>
    public int MaxTier(int ID, string asset)
    {
        return GameDataManager._gm.GetProvince(ID).AssetMax(asset);
    }

    /// <summary>
    /// Key is the current tier and Value is the maximum tier.
    /// </summary>
    public KeyValuePair<int, int> GetAssetCurrentAndMax(int ID, string asset)
    {
        int c = GameDataManager._gm.GetProvince(ID).AssetCurrent(asset);
        int m = GameDataManager._gm.GetProvince(ID).AssetMax(asset);
        
        return new KeyValuePair<int, int>(c,m);
    }

    /// <summary>
    /// Resolves the asset class by name in the tactical map's asset table, then asks the province
    /// to build an Asset for that tier.
    /// </summary>
    public Asset AssetFromClass(int provinceID, string assetName, int tier)
    {
        return GameDataManager._gm.GetProvince(provinceID).AssetFromClass(TacticalMapManager.tmm.am.assets[assetName], tier);
    }

    public int MaxTierInQueue(int provinceID, string assetName)
    {
        return (GameDataManager._gm.GetProvince(provinceID).MaxTierInQueue(assetName));
    }

    /// <summary>
    /// The next tier to queue starts from the higher of the highest tier already queued and the
    /// built level. A new entry is added only while that is below the maximum, and that same number
    /// is passed as the tier. Example: built 1, queued up to 2, max 3 enqueues with tier argument
    /// 2. At max it returns false and nothing changes.
    /// </summary>
    public bool EnqueueAsset(int provinceID, string assetName)
    {
        int currentMaximumTierInQueueForAsset = Mathf.Max(GameDataManager._gm.GetProvince(provinceID).MaxTierInQueue(assetName), (GameDataManager._gm.GetProvince(provinceID).AssetCurrent(assetName)));
        if (currentMaximumTierInQueueForAsset < GameDataManager._gm.GetProvince(provinceID).AssetMax(assetName))
        {
            Asset asset = GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).AssetFromClass(TacticalMapManager.tmm.am.assets[assetName], currentMaximumTierInQueueForAsset);
            GameDataManager._gm.GetProvince(provinceID).EnqueueAsset(asset);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Positions at or beyond the queue length are ignored.
    /// </summary>
    public void DequeueAssetAt(int provinceID, int position)
    {
        if (GameDataManager._gm.GetProvince(provinceID).buildingQueue.Count > position)
        {
            GameDataManager._gm.GetProvince(provinceID).DequeueAsset(position);
        }
    }

    public void AbortBuilding(int provinceID)
    {
        GameDataManager._gm.GetProvince(provinceID).AbortBuildingAsset();
    }
    
    /// <summary>
    /// Building costs are read as fractions of output. The production methods multiply by (1 -
    /// cost), so 0.25 leaves 75% of the resource for other use.
    /// </summary>
    public float BuildingGold(int provinceID)
    {
        return GameDataManager._gm.GetProvince(provinceID).buildingGoldCost;
    }

    public float BuildingWood(int provinceID)
    {
        return GameDataManager._gm.GetProvince(provinceID).buildingWoodCost;
    }

    public float BuildingStone(int provinceID)
    {
        return GameDataManager._gm.GetProvince(provinceID).buildingStoneCost;
    }

    public float BuildingIron(int provinceID)
    {
        return GameDataManager._gm.GetProvince(provinceID).buildingIronCost;
    }

    /// <summary>
    /// Does nothing when nothing is under construction. Otherwise it completes the current asset
    /// and starts the next one, in that order.
    /// </summary>
    public void InstantBuildAsset(int province) {
        if (GameDataManager._gm.GetProvince(province).beingBuilt != null) {
            GameDataManager._gm.GetProvince(province).FinishBuildingAsset(false);
            GameDataManager._gm.GetProvince(province).BuildNext();
        }
    }

    public void SetBuildingCosts(int provinceID, float gold, float wood, float stone, float iron)
    {
        GameDataManager._gm.GetProvince(provinceID).SetBuildingCosts(gold, wood, stone, iron);
    }

    public void ResetBuildingCosts(int provinceID)
    {
        GameDataManager._gm.GetProvince(provinceID).ResetBuildingCosts();
    }

    public void FinishBuilding(int provinceID)
    {   
        GameDataManager._gm.GetProvince(provinceID).FinishBuilding();
    }

    /// <summary>
    /// Returns -1 when the asset still needs a resource whose production without building costs is
    /// 0, since no number of turns would cover it.
    /// </summary>
    public int Turns(int provinceID, Asset asset)
    {
        if (asset.goldLeft > 0 && GetGoldProductionWithoutBuilding(provinceID) == 0)
        {
            return -1;
        }
        if (asset.woodLeft > 0 && GetWoodProductionWithoutBuilding(provinceID) == 0)
        {
            return -1;
        }        
        if (asset.stoneLeft > 0 && GetStoneProductionWithoutBuilding(provinceID) == 0)
        {
            return -1;
        }        
        if (asset.ironLeft > 0 && GetIronProductionWithoutBuilding(provinceID) == 0)
        {
            return -1;
        }
        
        // Turns needed per resource, rounded up from remaining cost over production without
        // building costs. Example: 30 gold left at 7 per turn gives ceil(4.29) = 5.
        int[] array = {Mathf.CeilToInt(asset.goldLeft / (float) GetGoldProductionWithoutBuilding(provinceID)),
            Mathf.CeilToInt(asset.woodLeft / (float) GetWoodProductionWithoutBuilding(provinceID)),
            Mathf.CeilToInt(asset.stoneLeft / (float) GetStoneProductionWithoutBuilding(provinceID)),
            Mathf.CeilToInt(asset.ironLeft / (float) GetIronProductionWithoutBuilding(provinceID))};
        // The slowest resource sets the count, each unit counts as two turns, and one is taken off
        // when it is currently not day. Example: a maximum of 5 gives 10 by day and 9 by night.
        int isNight = GameDataManager._gm.IsDay() ? 0 : -1;
        // Holding Left Alt logs each resource's division for inspection.
        if (Input.GetKey(KeyCode.LeftAlt))
        {
            Debug.Log(array[0] + "=" + asset.goldLeft + "/" + GetGoldProductionWithoutBuilding(provinceID));
            Debug.Log(array[1] + "=" + asset.woodLeft + "/" + GetWoodProductionWithoutBuilding(provinceID));
            Debug.Log(array[2] + "=" + asset.stoneLeft + "/" + GetStoneProductionWithoutBuilding(provinceID));
            Debug.Log(array[3] + "=" + asset.ironLeft + "/" + GetIronProductionWithoutBuilding(provinceID));
        }
        return (Mathf.Max(array) * 2) + isNight;
    }

    public int CurrentQueue(int provinceID)
    {
        return GameDataManager._gm.GetProvince(provinceID).buildingQueue.Count;
    }

    /// <summary>
    /// Sums the turns for the asset under construction and for every queue entry from the front up
    /// to and including positionInQueue. Example: current 4, queue entries 2 and 6, and position 1
    /// gives 12.
    /// </summary>
    public int TurnsInQueue(int province, int positionInQueue)
    {
        int turns = 0;
        if (BeingBuilt(province) != null) {
            int ifBuildingInProgress = Turns(province, BeingBuilt(province));
            if (ifBuildingInProgress > -1)
            {
                turns += ifBuildingInProgress;
            }
            else
            {
                // Once any step yields -1 the total is set to -1 and stays there. A -1 followed
                // by a 4 therefore ends as -1.
                turns = -1;
            }
        }
        for (int i = 0; i <= positionInQueue; i++)
        {
            // positionInQueue must be below the queue length. Each pass copies the queue to an
            // array to reach index i.
            int ifBuildingInQueue = Turns(province, BuildingQueue(province).ToArray()[i]);
            if (ifBuildingInQueue > -1 && turns > -1)
            {
                turns += ifBuildingInQueue;
            }
            else
            {
                turns = -1;
            }
        }

        return turns;
    }
    
    public bool ProductionStopped(int province)
    {
        return GameDataManager._gm.GetProvince(province).productionStopped;
    }

    public bool ToggleProduction(int province)
    {
        return GameDataManager._gm.GetProvince(province).ToggleBuilding();
    }

    public List<int> PriorityQueue(int province)
    {
        return GameDataManager._gm.GetProvince(province).buildingPriorities;
    }
    
    /// <summary>
    /// Copies the first four entries into the existing list rather than replacing it. Both lists
    /// need at least four elements.
    /// </summary>
    public void PriorityQueue(int province, List<int> newPriorities)
    {
        GameDataManager._gm.GetProvince(province).buildingPriorities[0] = newPriorities[0];
        GameDataManager._gm.GetProvince(province).buildingPriorities[1] = newPriorities[1];
        GameDataManager._gm.GetProvince(province).buildingPriorities[2] = newPriorities[2];
        GameDataManager._gm.GetProvince(province).buildingPriorities[3] = newPriorities[3];
    }

    /// <summary>
    /// Arguments go to BuildingPriorities as (category, oldIndex, index), an order different from
    /// this method's parameters.
    /// </summary>
    public void UpdatePriorityQueue(int province, int index, int oldIndex, int category)
    {
        GameDataManager._gm.GetProvince(province).BuildingPriorities(category, oldIndex, index);
    }

    public void LoweredAssetsCap(int province)
    {
        GameDataManager._gm.GetProvince(province).LoweredAssetsCap();
    }

    public void DestroyAssetTiers(int province, string assetName, int tiersToDestroy)
    {
        GameDataManager._gm.GetProvince(province).DestroyAsset(assetName, tiersToDestroy);
    }

    public void DestroyRandomAssets(int province, int tiersToDestroy)
    {
        GameDataManager._gm.GetProvince(province).DestroyRandomAssets(tiersToDestroy);
    }

    /// <summary>
    /// Keeps both balances non-negative by moving points between guards and fighters. Example:
    /// guard-free authority 5 and guards -15 give a balance of -10, so guards become -5 and
    /// fighters drop by 10. The military check runs second and reads the modifiers as the first
    /// SetGuards left them.
    /// </summary>
    public void CheckValidityGuards(int province)
    {
        int authorityBalance = GetAuthorityNoGuards(province) + GuardsModifier(province);

        if (authorityBalance < 0)
        {
            SetGuards(province, GuardsModifier(province) - authorityBalance,
                MilitaryModifier(province) + authorityBalance);
        }

        // Uses the weaker of guard-free attack and defense. If fighters push it below 0, guards
        // absorb the deficit and fighters are raised by the same amount.
        int militaryBalance =
            Mathf.Min(GetAttackNoGuards(province), GetDefenseNoGuards(province)) + MilitaryModifier(province);

        if (militaryBalance < 0)
        {
            SetGuards(province, GuardsModifier(province) + militaryBalance,
                MilitaryModifier(province) - militaryBalance);
        }
    }

    /// <summary>
    /// Each modifier is clamped to -25..25 on its own, so a shift beyond that range is not balanced
    /// one-for-one. Every call, including those from CheckValidityGuards, restarts the cooldown and
    /// locks further changes.
    /// </summary>
    public void SetGuards(int province, int guards, int fighters)
    {
        GameDataManager._gm.GetProvince(province).guardsModifier = Mathf.Clamp(guards, -25, 25);
        GameDataManager._gm.GetProvince(province).fightersModifier = Mathf.Clamp(fighters, -25, 25);
        GameDataManager._gm.GetProvince(province).counterChangingGuardsModifier = 
            GameDataManager._gm.GetProvince(province).timeBeforeChangingGuardsModifier;
        GameDataManager._gm.GetProvince(province).guardsChanged = true;
    }
    
    public bool CanChangeGuards(int province)
    {
        return !GameDataManager._gm.GetProvince(province).guardsChanged;
    }
    
    /// <summary>
    /// Counts the cooldown down once per call while guards are locked. At 0 it reloads the counter
    /// and unlocks. Example: a cooldown of 3 needs three calls.
    /// </summary>
    public void UpdateGuardCounter(int province)
    {
        if (GameDataManager._gm.GetProvince(province).guardsChanged)
        {
            GameDataManager._gm.GetProvince(province).counterChangingGuardsModifier--;
            if (GameDataManager._gm.GetProvince(province).counterChangingGuardsModifier <= 0)
            {
                GameDataManager._gm.GetProvince(province).counterChangingGuardsModifier = 
                    GameDataManager._gm.GetProvince(province).timeBeforeChangingGuardsModifier;
                GameDataManager._gm.GetProvince(province).guardsChanged = false;
            }
        }
    }

    public int GuardsCounter(int province)
    {
        return GameDataManager._gm.GetProvince(province).counterChangingGuardsModifier;
    }

    public int GuardsModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).guardsModifier;
    }

    public int MilitaryModifier(int province)
    {
        return GameDataManager._gm.GetProvince(province).fightersModifier;
    }

    public void SetTaxes(int province, int taxes)
    {
        GameDataManager._gm.GetProvince(province).taxPercentage = taxes;
    }

    public int GetTaxes(int province)
    {
        return GameDataManager._gm.GetProvince(province).taxPercentage;
    }
    
    public bool WasQuelled(int province)
    {
        return GameDataManager._gm.Provinces()[province].wasQuelled;
    }
    
    public void SetWasQuelled(int province, bool quelled)
    {
        GameDataManager._gm.Provinces()[province].wasQuelled = quelled;
    }

    public int TurnsToQuell(int province)
    {
        return GameDataManager._gm.Provinces()[province].turnsToQuell;
    }

    /// <summary>
    /// Counts down once per call and stops at 0. Reaching 0 clears wasQuelled, which ends the
    /// quelled state started by SetTurnsToQuell.
    /// </summary>
    public void UpdateTurnsToQuell(int province)
    {
        GameDataManager._gm.Provinces()[province].turnsToQuell--;
        if (GameDataManager._gm.Provinces()[province].turnsToQuell <= 0)
        {
            GameDataManager._gm.Provinces()[province].turnsToQuell = 0;
            SetWasQuelled(province, false);
        }
    }
    
    /// <summary>
    /// Marks the province quelled and starts the countdown that UpdateTurnsToQuell runs.
    /// </summary>
    public void SetTurnsToQuell(int province, int turnsToQuell)
    {
        GameDataManager._gm.Provinces()[province].wasQuelled = true;
        GameDataManager._gm.Provinces()[province].turnsToQuell = turnsToQuell;
    }
    
    /// <summary>
    /// Setter overload; the bool-returning overload below reads the same flag.
    /// </summary>
    public void InstantBuy(int province, bool buy)
    {
        GameDataManager._gm.GetProvince(province).instaboughtThisTurn = buy;
    }
    
    public bool InstantBuy(int province)
    {
        return GameDataManager._gm.GetProvince(province).instaboughtThisTurn;
    }

    public void RemoveProvinceTributeModifiers(int province)
    {
        // Removes only the rebellious modifier of event type that carries the fixed identifier
        // passed here.
        GameDataManager._gm.Provinces()[province].RemoveModifier((int)Stats.rebellious, (int)ModifierType.EventType, 25051982);
    }

    /// <summary>
    /// Hands the province to an enemy. It sets the owner, drops the tribute modifier and removes
    /// the province from the player list. It then marks the province as scouted status 2, records
    /// the conquest in scouting results and switches the 2D and 3D sprite animators to the new
    /// owner.
    /// </summary>
    public void LoseProvinceToEnemy(int province, int enemy)
    {
        SetOwner(province, enemy);
        pa.RemoveProvinceTributeModifiers(province);
        GameDataManager._gm.RemovePlayerProvince(province);
        GameDataManager._gm.GetProvince(province).scoutedStatus = 2;
        GameDataManager._gm.GetProvince(province).scoutingResults.Conquered();
        ProvinceSpritesManager._manager.provincesSpritesAnimators[province].SetInteger("owner", enemy);
        ProvinceSpritesManager._manager.provincesSpritesAnimators[province].SetTrigger("changeOwner");
        ProvinceSpritesManager._manager.provincesSpritesAnimators3D[province].SetInteger("owner", enemy);
        // The label refresh runs as a coroutine on this component, so it needs this GameObject
        // active.
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
        // After removal, an empty player province list only logs a game-over message.
        if (GameDataManager._gm.PlayerProvinces().Count <= 0)
        {
            Debug.Log("GAME OVER");
        }
        else
        {
            HasHQ(province);
        }
    }

}
