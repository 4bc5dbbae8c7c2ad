/*
 * Keeps the officer board and the shared BoardData totals in step. Adding an officer to a slot
 * records it in GameDataManager, in the local slot-to-ID map and on the officer itself, then adds
 * its base stats and every feat modifier to BoardData. Removing an officer undoes each of those
 * steps with the same values negated, so the two calls must see the same officer stats for the
 * totals to return to where they were. BoardData is fetched from GameDataManager on every access,
 * and this class keeps no copy of the totals. After each add or remove, the board UI is refreshed
 * if it is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoardManager : MonoBehaviour
{

    /// <summary>
    /// Static instance, assigned by the first BoardManager to run Awake.
    /// </summary>
    public static BoardManager _bm;

    public OfficersBoardManagerUI _ui;

    // <int, int> <slot, offID>
    public Dictionary<int, int> slotsPerID = new Dictionary<int, int>();


    void Awake()
    {
        // The first instance claims the static slot; any later instance destroys its whole
        // GameObject, not just this component.
        if (_bm == null)
        {
            _bm = this;
        }
        else
            Destroy(this.gameObject);
    }

    void Start()
    {

        // Rebuilt here so the map reflects only the saved board and not any earlier contents.
        slotsPerID = new Dictionary<int, int>();

        List<int> oh = GameDataManager._gm.GetBoardOfficers();

        // A null or empty board list leaves the map empty.
        if (oh == null || oh.Count <= 0)
            return;

        // The list index is used as the slot key. Positions holding -1 are stored as well (AllMods
        // treats -1 as empty), so a board of [7, -1, 3] gives {0:7, 1:-1, 2:3}.
        for(int i = 0; i < oh.Count; i++)
        {
            slotsPerID.Add(i, oh[i]);
        }
    }

    #region Add/Remove Officers

    public void AddOfficer(Officer off, int slot)
    {


        // Acts only if the officer is not already on the board; otherwise nothing changes, but the
        // UI is still refreshed below.
        if (!GameDataManager._gm.IsBoardOfficer(off.ID))
        {
            GameDataManager._gm.AddOfficerToBoardInPosition(slot, off.ID);
            off.isBoard = true;
            off.slotInBoard = slot;
            
            // Dictionary of slot index per ID
            //0 1 2 3(*) 4 5(*) 6 7 8
            //{3, offID}, {5, offID}
            if (slotsPerID.ContainsKey(slot))
            {
                // The key may already exist, for example slot 1 loaded as -1 in Start, so it is
                // overwritten; calling Add on an existing key would throw.
                slotsPerID[slot] = off.ID;
            }
            else
            {
                slotsPerID.Add(slot, off.ID);
            }

            // Base stats go into the fields summed by the GetTotal methods. Feat modifiers below
            // are routed by name into the perk fields.
            ModifierToDamage(off.damageModifier);
            ModifierToRange(off.rangeModifier);
            ModifierToFireRate(off.fireRateModifier);
            ModifierToMorale(off.moralModifier);

            // Each effect of each feat is applied by its name. A name that AddPerkModifier does
            // not list changes nothing.
            foreach (OfficerFeat feat in off.officerFeats.Values)
            {
                foreach (FeatDescriptor effect in feat.intModifiers)
                {
                    AddPerkModifier(effect.modName, effect.modValue);

                }
            }

        }



        UpdateUI();
    }

    /// <summary>
    /// The slot is passed separately from the ID and is the one cleared in both game data and the
    /// local map, so it must be the officer's own slot.
    /// </summary>
    public void RemoveOfficer(int offId, int slot)
    {

        

        // Acts only for an officer currently on the board; otherwise just refreshes the UI.
        if (GameDataManager._gm.IsBoardOfficer(offId))
        {
            GameDataManager._gm.RemoveOfficerFromBoard(slot);
            GameDataManager._gm.GetOfficer(offId).isBoard = false;
            GameDataManager._gm.GetOfficer(offId).slotInBoard = -1;

            // Removing a key that is absent simply returns false and does not throw.
            slotsPerID.Remove(slot);

            // The officer's preview in the scroll list is reset with Highlight(0); this is skipped
            // while the list has no ID-to-index entries.
            if (TacticalGUIManager.tgm.officersScrollUI.IDsToIndices.Count > 0)
            {
                TacticalGUIManager.tgm.officersScrollUI.officersPreviews[TacticalGUIManager.tgm.officersScrollUI.IDsToIndices[offId]].Highlight(0);

            }


            // These are the exact negations of the values AddOfficer applied. For example, a
            // damageModifier of 5 took the total from 10 to 15, and subtracting 5 brings it back
            // to 10, as long as the officer's stats and feats have not changed in between.
            ModifierToDamage(-GameDataManager._gm.GetOfficer(offId).damageModifier);
            ModifierToRange(-GameDataManager._gm.GetOfficer(offId).rangeModifier);
            ModifierToFireRate(-GameDataManager._gm.GetOfficer(offId).fireRateModifier);
            ModifierToMorale(-GameDataManager._gm.GetOfficer(offId).moralModifier);

            // Feat effects are undone by name with the same values, mirroring AddOfficer.
            foreach (OfficerFeat feat in GameDataManager._gm.GetOfficer(offId).officerFeats.Values)
            {
                foreach (FeatDescriptor effect in feat.intModifiers)
                {
                    RemovePerkModifier(effect.modName, effect.modValue);

                }
            }

        }



        UpdateUI();
    }

    #endregion

    #region general methods

    public int GetTotalDamage()
    {
        // Adds the base board damage to the "towerDamage" perk total and truncates toward zero, so
        // 3.0 + 2.5 gives 5 and -1.5 gives -1.
        return (int)(GameDataManager._gm.GetBoardData().damageModifier + GameDataManager._gm.GetBoardData().towerDamageModifier);
    }

    public int GetTotalRange()
    {
        return (int)(GameDataManager._gm.GetBoardData().rangeModifier + GameDataManager._gm.GetBoardData().towerRangeModifier);
    }

    public int GetTotalFireRate()
    {
        // Adds the base fire rate to the "fireRateModifier" perk field (towerFireRateModifier).
        return (int)(GameDataManager._gm.GetBoardData().firerateModifier + GameDataManager._gm.GetBoardData().towerFireRateModifier);
    }

    public int GetTotalMorale()
    {
        // Morale has two separate sources. moraleModifier comes from officers' base stats, and
        // modifierToMorale comes from the "moralModifier" perk.
        return (int)(GameDataManager._gm.GetBoardData().moraleModifier + GameDataManager._gm.GetBoardData().modifierToMorale);
    }

    /// <summary>
    /// The int argument is added to a float field, and a negative value subtracts, which is how
    /// RemoveOfficer reverses an add.
    /// </summary>
    public void ModifierToDamage(int modifier)
    {
        GameDataManager._gm.GetBoardData().damageModifier += modifier;
    }
    public void ModifierToRange(int modifier)
    {
        GameDataManager._gm.GetBoardData().rangeModifier += modifier;
    }
    public void ModifierToFireRate(int modifier)
    {
        GameDataManager._gm.GetBoardData().firerateModifier += modifier;
    }
    public void ModifierToMorale(int modifier)
    {
        GameDataManager._gm.GetBoardData().moraleModifier += modifier;
    }

    #endregion

    //Description for other officers perks
    public List<KeyValuePairStringInt> AllMods()
    {

        List<KeyValuePairStringInt> perks = new List<KeyValuePairStringInt>();

        // -1 marks an empty board position and is skipped. Pairs are appended in board order, and
        // the same name from two officers stays as two entries rather than being summed.
        foreach (int id in GameDataManager._gm.GetBoardOfficers())
        {
            if (id == -1)
                continue;

            perks.AddRange(OfficerPerksModifiers(id));

        }

        return perks;
    }

    public List<KeyValuePairStringInt> OfficerPerksModifiers(int offID)
    {
        List<KeyValuePairStringInt> perks = new List<KeyValuePairStringInt>();
        // Lists an officer's raw feat effects as name/value pairs, whether or not the officer is
        // on the board.
        foreach (OfficerFeat feat in GameDataManager._gm.GetOfficer(offID).officerFeats.Values)
        {
            foreach (FeatDescriptor effect in feat.intModifiers)
            {
                perks.Add(new KeyValuePairStringInt(effect.modName, effect.modValue));

            }
        }

        return perks;
    }

    public List<KeyValuePairStringInt> ReturnAllPerks() 
    {
        List<KeyValuePairStringInt> perks = new List<KeyValuePairStringInt>();

        // Reads the summed totals, unlike AllMods, which lists each officer's raw values. Base
        // damage, range, fire rate and morale are not included here.
        BoardData bd = GameDataManager._gm.GetBoardData();

        //Magic Resistance
        if (bd.lowerMagicModifier != 0)
            perks.Add(new KeyValuePairStringInt("magicResMod", (int)bd.lowerMagicModifier));

        //Scouts Range 
        if (bd.scoutsRangeModifier != 0)
            perks.Add(new KeyValuePairStringInt("scoutsRange", (int)bd.scoutsRangeModifier));

        //Towers repairing and upgrading 
        if (bd.towerBuildingBonus != 0)
            perks.Add(new KeyValuePairStringInt("towerUpgradeAndRepairs", (int)bd.towerBuildingBonus));

        //Towers' damage
        if (bd.towerDamageModifier != 0)
            perks.Add(new KeyValuePairStringInt("towerDamage", (int)bd.towerDamageModifier));

        //Towers' defense
        if (bd.towerDefenseModifier != 0)
            perks.Add(new KeyValuePairStringInt("towerDefense", (int)bd.towerDefenseModifier));

        //Towers' Burning Damage
        if (bd.bonusFireDamage != 0)
            perks.Add(new KeyValuePairStringInt("fireDamage", (int)bd.bonusFireDamage));

        //Economy Wood
        if (bd.woodCostModifiers != 0)
            perks.Add(new KeyValuePairStringInt("woodCostModifier", (int)bd.woodCostModifiers));

        //Logging camps productivity
        if (bd.loggingCampModifier != 0)
            perks.Add(new KeyValuePairStringInt("loggingCampProductivity", (int)bd.loggingCampModifier));

        //Stones cost
        if (bd.stoneCostModifiers != 0)
            perks.Add(new KeyValuePairStringInt("stoneCostModifier", (int)bd.stoneCostModifiers));
        
        //Stone quarry productivity
        if (bd.quarryModifier != 0)
            perks.Add(new KeyValuePairStringInt("quarryProductivity", (int)bd.quarryModifier));

        //Economy iron
        if (bd.ironCostModifiers != 0)
            perks.Add(new KeyValuePairStringInt("ironCostModifier", (int)bd.ironCostModifiers));

        //Economy Iron mine productivity
        if (bd.mineModifier != 0)
            perks.Add(new KeyValuePairStringInt("mineProductivity", (int)bd.mineModifier));

        //Towers' firerate
        if (bd.towerFireRateModifier != 0)
            perks.Add(new KeyValuePairStringInt("fireRateModifier", (int)bd.towerFireRateModifier));

        //Critical chance
        if (bd.modifierToCriticalChance != 0)
            perks.Add(new KeyValuePairStringInt("criticalChangeModifier", (int)bd.modifierToCriticalChance));

        //Towers' poison
        if (bd.bonusPoisonDamage != 0)
            perks.Add(new KeyValuePairStringInt("poisonDamageModifier", (int)bd.bonusPoisonDamage));

        //Towers' range
        if (bd.towerRangeModifier != 0)
            perks.Add(new KeyValuePairStringInt("rangeModifier", (int)bd.towerRangeModifier));

        //Gold from kills
        if (bd.goldFromKillsModifier != 0)
            perks.Add(new KeyValuePairStringInt("goldKillsModifier", (int)bd.goldFromKillsModifier));

        //Critical extra
        if (bd.modifierToCriticalMultiplier != 0)
            perks.Add(new KeyValuePairStringInt("criticalMultiplier", (int)bd.modifierToCriticalMultiplier));

        //Abilities cost on towers
        if (bd.specialAbilitiesCost != 0)
            perks.Add(new KeyValuePairStringInt("towerAbilitiesCost", (int)bd.specialAbilitiesCost));

        //Moral bonus
        if (bd.modifierToMorale != 0)
            perks.Add(new KeyValuePairStringInt("moralModifier", (int)bd.modifierToMorale));


        // Only non-zero fields appear, in this fixed order, with names matching the
        // AddPerkModifier keys. Values are truncated, so a field of 0.4 is listed with a value of
        // 0.
        return perks;
    }

    public void AddPerkModifier(string name, float mod) 
    {
        // No default case: an unrecognised name is ignored silently. RemovePerkModifier must keep
        // the same set of names, or an add would have no matching undo.
        switch (name) 
        {
            case "magicResMod":
                GameDataManager._gm.GetBoardData().lowerMagicModifier += mod;
                break;
            case "scoutsRange":
                GameDataManager._gm.GetBoardData().scoutsRangeModifier += mod;
                break;
            case "towerUpgradeAndRepairs":
                GameDataManager._gm.GetBoardData().towerBuildingBonus += mod;
                break;
            case "towerDamage":
                GameDataManager._gm.GetBoardData().towerDamageModifier += mod;
                break;
            case "towerDefense":
                GameDataManager._gm.GetBoardData().towerDefenseModifier += mod;
                break;
            case "fireDamage":
                GameDataManager._gm.GetBoardData().bonusFireDamage += mod;
                break;
            case "woodCostModifier":
                GameDataManager._gm.GetBoardData().woodCostModifiers += mod;
                break;
            case "loggingCampProductivity":
                GameDataManager._gm.GetBoardData().loggingCampModifier += mod;
                break;
            case "stoneCostModifier":
                GameDataManager._gm.GetBoardData().stoneCostModifiers += mod;
                break;
            case "quarryProductivity":
                GameDataManager._gm.GetBoardData().quarryModifier += mod;
                break;
            case "ironCostModifier":
                GameDataManager._gm.GetBoardData().ironCostModifiers += mod;
                break;
            case "mineProductivity":
                GameDataManager._gm.GetBoardData().mineModifier += mod;
                break;
            // This perk targets modifierToMorale, not the base moraleModifier; GetTotalMorale sums
            // the two.
            case "moralModifier":
                GameDataManager._gm.GetBoardData().modifierToMorale += mod;
                break;
            // This perk targets the tower fire-rate field, not the base firerateModifier that
            // ModifierToFireRate changes.
            case "fireRateModifier":
                GameDataManager._gm.GetBoardData().towerFireRateModifier += mod;
                break;
            case "criticalChangeModifier":
                GameDataManager._gm.GetBoardData().modifierToCriticalChance += mod;
                break;
            case "poisonDamageModifier":
                GameDataManager._gm.GetBoardData().bonusPoisonDamage += mod;
                break;
            // Likewise, this perk targets towerRangeModifier, not the base rangeModifier.
            case "rangeModifier":
                GameDataManager._gm.GetBoardData().towerRangeModifier += mod;
                break;
            case "goldKillsModifier":
                GameDataManager._gm.GetBoardData().goldFromKillsModifier += mod;
                break;
            case "criticalMultiplier":
                GameDataManager._gm.GetBoardData().modifierToCriticalMultiplier += mod;
                break;
            case "towerAbilitiesCost":
                GameDataManager._gm.GetBoardData().specialAbilitiesCost += mod;
                break;
        }
    }

    public void RemovePerkModifier(string name, float mod) 
    {
        // Mirrors AddPerkModifier case for case. Subtracting the same value restores the earlier
        // sum, up to float rounding.
        switch (name)
        {
            case "magicResMod":
                GameDataManager._gm.GetBoardData().lowerMagicModifier -= mod;
                break;
            case "scoutsRange":
                GameDataManager._gm.GetBoardData().scoutsRangeModifier -= mod;
                break;
            case "towerUpgradeAndRepairs":
                GameDataManager._gm.GetBoardData().towerBuildingBonus -= mod;
                break;
            case "towerDamage":
                GameDataManager._gm.GetBoardData().towerDamageModifier -= mod;
                break;
            case "towerDefense":
                GameDataManager._gm.GetBoardData().towerDefenseModifier -= mod;
                break;
            case "fireDamage":
                GameDataManager._gm.GetBoardData().bonusFireDamage -= mod;
                break;
            case "woodCostModifier":
                GameDataManager._gm.GetBoardData().woodCostModifiers -= mod;
                break;
            case "loggingCampProductivity":
                GameDataManager._gm.GetBoardData().loggingCampModifier -= mod;
                break;
            case "stoneCostModifier":
                GameDataManager._gm.GetBoardData().stoneCostModifiers -= mod;
                break;
            case "quarryProductivity":
                GameDataManager._gm.GetBoardData().quarryModifier -= mod;
                break;
            case "ironCostModifier":
                GameDataManager._gm.GetBoardData().ironCostModifiers -= mod;
                break;
            case "mineProductivity":
                GameDataManager._gm.GetBoardData().mineModifier -= mod;
                break;
            case "moralModifier":
                GameDataManager._gm.GetBoardData().modifierToMorale -= mod;
                break;
            case "fireRateModifier":
                GameDataManager._gm.GetBoardData().towerFireRateModifier -= mod;
                break;
            case "criticalChangeModifier":
                GameDataManager._gm.GetBoardData().modifierToCriticalChance -= mod;
                break;
            case "poisonDamageModifier":
                GameDataManager._gm.GetBoardData().bonusPoisonDamage -= mod;
                break;
            case "rangeModifier":
                GameDataManager._gm.GetBoardData().towerRangeModifier -= mod;
                break;
            case "goldKillsModifier":
                GameDataManager._gm.GetBoardData().goldFromKillsModifier -= mod;
                break;
            case "criticalMultiplier":
                GameDataManager._gm.GetBoardData().modifierToCriticalMultiplier -= mod;
                break;
            case "towerAbilitiesCost":
                GameDataManager._gm.GetBoardData().specialAbilitiesCost -= mod;
                break;
        }
    }

    public void UpdateUI() 
    {
        // Pushes to the UI only while the board panel is open. Perks come from ReturnAllPerks and
        // totals from the GetTotal methods.
        if (TacticalGUIManager.tgm.boardUIOpen)
        {
            _ui.UpdatePerks(ReturnAllPerks());
            _ui.UpdateTotals(GetTotalDamage(), GetTotalRange(), GetTotalFireRate(), GetTotalMorale());
            _ui.UpdateOfficers();
        }
    }
}
