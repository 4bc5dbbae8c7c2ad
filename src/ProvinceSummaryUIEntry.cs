/*
 * Fills one row of a province summary list and reacts to clicks and hovers on it. Init reads the
 * province through ProvinceAccess.pa and GameDataManager._gm. For a player-owned province it shows
 * every value and up to four event icons; for any other province it shows only what the stored
 * scouting results reveal and puts "?" elsewhere. Start wires the button and the hover trackers
 * and hides the row until Init shows it. Init stores pID and playerProvince, and OnEnable, Click
 * and the pointer handlers all read them, so those handlers rely on Init having run first.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;

public class ProvinceSummaryUIEntry : MonoBehaviour
{
    /// <summary>
    /// Shows the HQ icon or the player faction icon for the player's provinces; for other provinces
    /// it shows the owner faction only once scouting has begun, otherwise the unknown-faction icon.
    /// </summary>
    public Image      ownerLogo;
    /// <summary>
    /// Shown only when the province has a governor and is either the player's own or fully scouted.
    /// </summary>
    public GameObject governorLogo;
    /// <summary>
    /// Serves two purposes: for the player's provinces it shows production on or off, and for
    /// others it shows how far the province has been scouted; its hover tooltip follows the same
    /// split.
    /// </summary>
    public Image      scoutedStatus;
    public Image      settlementLogo;

    public TextMeshProUGUI provinceName;

    /// <summary>
    /// Resource labels read as "amount/" followed by the translation of the "t." key.
    /// </summary>
    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;

    /// <summary>
    /// Stat labels carry a percent sign; for unscouted stats on other provinces they read "?".
    /// </summary>
    public TextMeshProUGUI attack;
    public TextMeshProUGUI defense;
    public TextMeshProUGUI espionage;
    public TextMeshProUGUI authority;
    public TextMeshProUGUI rebellion;
    public TextMeshProUGUI happiness;
    public TextMeshProUGUI population;
    public TextMeshProUGUI food;
    public TextMeshProUGUI research;

    /// <summary>
    /// Four event icon slots, filled in order from ev1; unused slots stay hidden.
    /// </summary>
    public Image ev1;
    public Image ev2;
    public Image ev3;
    public Image ev4;
    /// <summary>
    /// Shown when three or more slots end up used.
    /// </summary>
    public GameObject moreEvents;

    /// <summary>
    /// Assigned only in Init's non-player branch; the ScoutedStatus tooltip reads scoutedStatus
    /// from it for non-player provinces.
    /// </summary>
    public ScoutingResults provinceData;

    public Animator villageAnimator;

    public Button clickable;

    /// <summary>
    /// Mirrors visibility: Init sets it true and Hide sets it false.
    /// </summary>
    public  bool active = false;
    private int  pID;
    /// <summary>
    /// Chooses the branch in OnEnable and Click, and which panel a click opens.
    /// </summary>
    private bool playerProvince;

    void Start()
    {
        // Clicking anywhere on the button routes to Click, which uses the pID stored by the latest
        // Init.
        clickable.onClick.AddListener(delegate { Click(); });
        // OnPointerEnter switches on the hovered object's name, so these objects must be named
        // "Settlement", "ScoutedStatus" and "Governor" for a tooltip to show.
        MouserPointerHandler.mph.AddMouseTracker(settlementLogo.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(scoutedStatus.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(governorLogo.gameObject, OnPointerEnter, OnPointerExit);
        // Keeps the row hidden until Init activates it.
        Hide();
    }

    /// <summary>
    /// Rebuilds every label and icon for provinceID and then shows the row. The whole layout is
    /// rebuilt on each call, so one entry can be reused for another province.
    /// </summary>
    public void Init(int provinceID)
    {
        pID = provinceID;
        // Ownership alone decides whether values are shown in full or filtered through scouting
        // results.
        if (ProvinceAccess.pa.GetOwner(provinceID) == (int)Faction.PLAYER)
        {
            playerProvince = true;
            if (ProvinceAccess.pa.GetGovernor(provinceID) != null) { governorLogo.SetActive(true); }
            else { governorLogo.SetActive(false); }
            settlementLogo.gameObject.SetActive(true);
            // The settlement type is an int cast to SettlementType; any failure of the lookup,
            // such as a type with no icon, falls back to the NONE icon.
            try
            {
                settlementLogo.sprite = Ico._i.settlementIcon[(SettlementType)ProvinceAccess.pa.GetSettlementType(provinceID)];
            }
            catch (Exception)
            {
                settlementLogo.sprite = Ico._i.settlementIcon[SettlementType.NONE];
            }

            // The stored name is a localization key, not display text.
            provinceName.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(provinceID));

            if (ProvinceAccess.pa.HasHQ(provinceID))
            {
                ownerLogo.sprite = Ico._i.variousMainMap["HQ"];
            }
            else
            {
                ownerLogo.sprite = Ico._i.Faction((int)Faction.PLAYER);
            }

            // Here the scouted-status image shows whether production is paused, not scouting.
            if (ProvinceAccess.pa.ProductionStopped(provinceID))
            {
                scoutedStatus.sprite = Ico._i.variousMainMap["BuildingOff"];
            }
            else { scoutedStatus.sprite = Ico._i.variousMainMap["BuildingOn"]; }

            // For example, a gold production of 12 gives "12/" plus the translated "t." suffix.
            gold.text  = ProvinceAccess.pa.GetGoldProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
            wood.text  = ProvinceAccess.pa.GetWoodProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
            stone.text = ProvinceAccess.pa.GetStoneProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
            iron.text  = ProvinceAccess.pa.GetIronProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");

            attack.text       = ProvinceAccess.pa.GetAttack(provinceID) + "%";
            defense.text      = ProvinceAccess.pa.GetDefense(provinceID) + "%";
            espionage.text    = ProvinceAccess.pa.GetEspionage(provinceID) + "%";
            authority.text    = ProvinceAccess.pa.GetAuthority(provinceID) + "%";
            rebellion.text    = ProvinceAccess.pa.GetRebelliousActivity(provinceID) + "%";
            happiness.text    = ProvinceAccess.pa.GetHappiness(provinceID) + "%";
            // Player provinces show population as current over maximum, for example "340/500".
            population.text   = ProvinceAccess.pa.GetPopulation(provinceID) + "/" + ProvinceAccess.pa.GetMaxPopulation(provinceID);
            // Food turns dark red when production falls short of what is required; production 8
            // against 10 required gives red text "8 (10)", while 10 or more gives black.
            food.color        = ProvinceAccess.pa.GetFoodProduction(provinceID) < ProvinceAccess.pa.GetRequiredFoodProduction(provinceID) ? new Color32(150, 0, 0, 255) : new Color32(0, 0, 0, 255);
            food.text         = ProvinceAccess.pa.GetFoodProduction(provinceID) + " (" + ProvinceAccess.pa.GetRequiredFoodProduction(provinceID) + ")";
            research.text     = ProvinceAccess.pa.GetResearch(provinceID).ToString();

            // All slots are hidden first so icons from an earlier Init on this entry do not
            // remain.
            ev1.gameObject.SetActive(false);
            ev2.gameObject.SetActive(false);
            ev3.gameObject.SetActive(false);
            ev4.gameObject.SetActive(false);
            moreEvents.SetActive(false);

            // Rebellious events are considered only inside this block, so the sum of activeEvents
            // and the random-event count must be above zero before any icon shows.
            if (GameDataManager._gm.GetProvince(provinceID).activeEvents +
                GameDataManager._gm.GetProvince(provinceID).activeRandomEvents.Count > 0)
            {
                int currentlyActiveEvents = 0;
                if (GameDataManager._gm.GetProvince(provinceID).activeRandomEvents.Count > 0)
                {
                    // Caps the loop at four slots; with 6 random events only ev1 to ev4 are
                    // filled.
                    for (int i = 0; i < Mathf.Min(Mathf.Min(4, GameDataManager._gm.GetProvince(provinceID).activeRandomEvents.Count), 4); i++)
                    {
                        try
                        {
                            switch (i)
                            {
                                case 0:
                                    ev1.gameObject.SetActive(true);
                                    // The slot's sprite is found by looking up the event by its id
                                    // in Events(false) and casting its positive field to
                                    // RandomEventType.
                                    ev1.sprite = Ico._i.randomEvents[(RandomEventType) GameDataManager._gm.Events(false)[GameDataManager._gm.GetProvince(provinceID).activeRandomEvents[i]].positive];
                                    break;
                                case 1:
                                    ev2.gameObject.SetActive(true);
                                    ev2.sprite = Ico._i.randomEvents[(RandomEventType)GameDataManager._gm.Events(false)[GameDataManager._gm.GetProvince(provinceID).activeRandomEvents[i]].positive];
                                    break;
                                case 2:
                                    ev3.gameObject.SetActive(true);
                                    ev3.sprite = Ico._i.randomEvents[(RandomEventType)GameDataManager._gm.Events(false)[GameDataManager._gm.GetProvince(provinceID).activeRandomEvents[i]].positive];
                                    break;
                                case 3:
                                    ev4.gameObject.SetActive(true);
                                    ev4.sprite = Ico._i.randomEvents[(RandomEventType)GameDataManager._gm.Events(false)[GameDataManager._gm.GetProvince(provinceID).activeRandomEvents[i]].positive];
                                    break;
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.Log("Use F11 to report this minor bug to the developer");
                            Debug.Log(" 1 " + e);
                        }
                        // Counts the slot even when filling it threw, so a failed slot still uses
                        // up a position.
                        currentlyActiveEvents++;
                    }
                }

                // With three or more random events, moreEvents is shown and rebellious events are
                // not listed at all.
                if (currentlyActiveEvents >= 3)
                {
                    moreEvents.SetActive(true);
                }
                else if (GameDataManager._gm.GetProvince(provinceID).rebelliousEvents.Count > 0)
                {
                    // Collects only activated rebellious events; an entry that throws is logged
                    // and skipped.
                    List<RebelliousEvent> list = new List<RebelliousEvent>();

                    foreach (int i in GameDataManager._gm.GetProvince(provinceID).rebelliousEvents.Keys)
                    {
                        try
                        {
                            RebelliousEvent re = GameDataManager._gm.GetProvince(provinceID).rebelliousEvents[i].rebEvent;
                            if (re.activated)
                            {
                                list.Add(re);
                            }
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Use F11 to report this minor bug to the developer");
                            Debug.Log(" 2 " + e);
                        }
                    }
                    // Fixes the offset so list index equals slot minus firstRebelliousSlot. For
                    // example, with 1 random event and 5 activated rebellious events, slots 1 to 3
                    // take list[0] to list[2] into ev2 to ev4.
                    int firstRebelliousSlot = currentlyActiveEvents;
                    for (int i = currentlyActiveEvents; i < Mathf.Min(Mathf.Min(4, firstRebelliousSlot + list.Count), 4); i++)
                    {
                        try
                        {
                            switch (i)
                            {
                                case 0:
                                    ev1.gameObject.SetActive(true);
                                    // The seriousness value indexes eventsSeriousness, and the
                                    // sprite is the Value of that element.
                                    ev1.sprite = Ico._i.eventsSeriousness[list[i - firstRebelliousSlot].seriousness].Value;
                                    break;
                                case 1:
                                    ev2.gameObject.SetActive(true);
                                    ev2.sprite = Ico._i.eventsSeriousness[list[i - firstRebelliousSlot].seriousness].Value;
                                    break;
                                case 2:
                                    ev3.gameObject.SetActive(true);
                                    ev3.sprite = Ico._i.eventsSeriousness[list[i - firstRebelliousSlot].seriousness].Value;
                                    break;
                                case 3:
                                    ev4.gameObject.SetActive(true);
                                    ev4.sprite = Ico._i.eventsSeriousness[list[i - firstRebelliousSlot].seriousness].Value;
                                    break;
                            }
                            // Unlike the random-event loop, the count rises here only when the
                            // slot was filled without an exception.
                            currentlyActiveEvents++;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("Use F11 to report this minor bug to the developer");
                            Debug.Log(" 3 " + e);
                        }
                    }
                }

                // Checked again after rebellious events are added; 1 random plus 2 rebellious
                // events makes 3 and shows moreEvents.
                if (currentlyActiveEvents >= 3)
                {
                    moreEvents.SetActive(true);
                }
            }

        }
        else
        {
            playerProvince = false;
            // Stored so the ScoutedStatus tooltip can read the same scouting results later.
            provinceData = GameDataManager._gm.GetProvince(provinceID).scoutingResults;
            provinceName.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(provinceID));
            scoutedStatus.gameObject.SetActive(true);
            scoutedStatus.sprite = Ico._i.ScoutedStatus(provinceData.scoutedStatus);
            // Any scouted status above zero reveals the real owner's faction.
            if (provinceData.scoutedStatus > 0) { ownerLogo.sprite = Ico._i.Faction(ProvinceAccess.pa.GetOwner(provinceID)); }
            else { ownerLogo.sprite = Ico._i.Faction(Faction.UNKOWN); }

            // Production figures are shown all together or not at all, depending on one flag.
            if (provinceData.productionScouted)
            {
                gold.text  = ProvinceAccess.pa.GetGoldProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
                wood.text  = ProvinceAccess.pa.GetWoodProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
                stone.text = ProvinceAccess.pa.GetStoneProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
                iron.text  = ProvinceAccess.pa.GetIronProduction(provinceID) + "/" + LocalizationManager.GetTranslation("t.");
            }
            else
            {
                gold.text  = "?";
                wood.text  = "?";
                stone.text = "?";
                iron.text  = "?";
            }

            if (provinceData.settlementScouted)
            {
                try
                {
                    settlementLogo.sprite = Ico._i.settlementIcon[(SettlementType)ProvinceAccess.pa.GetSettlementType(provinceID)];
                }
                catch (Exception)
                {
                    settlementLogo.sprite = Ico._i.settlementIcon[SettlementType.NONE];
                }
                settlementLogo.gameObject.SetActive(true);
            }
            else { settlementLogo.gameObject.SetActive(false); }

            // The governor icon can appear only at full SCOUTED status; a status matching none of
            // the cases leaves it as it was.
            switch (provinceData.scoutedStatus)
            {
                case (int)ProvinceScoutingStatus.UNSCOUTED:
                    governorLogo.SetActive(false);
                    break;
                case (int)ProvinceScoutingStatus.PARTIALLY_SCOUTED:
                    governorLogo.SetActive(false);
                    break;
                case (int)ProvinceScoutingStatus.SCOUTED:
                    if (ProvinceAccess.pa.GetGovernor(provinceID) != null) { governorLogo.SetActive(true); }
                    else { governorLogo.SetActive(false); }
                    break;
            }

            // statsScouted holds one flag per ProvinceScouting value, indexed by that value.
            // Labels whose index is not covered by the list keep whatever text they had before.
            for (int i = 0; i < provinceData.statsScouted.Count; i++)
            {
                switch (i)
                {
                    case (int)ProvinceScouting.ATTACK:
                        if (provinceData.statsScouted[i]) { attack.text = ProvinceAccess.pa.GetAttack(provinceID) + "%"; }
                        else {attack.text = "?";}
                        break;
                    case (int)ProvinceScouting.DEFENSE:
                        if (provinceData.statsScouted[i]) { defense.text = ProvinceAccess.pa.GetDefense(provinceID) + "%"; }
                        else { defense.text = "?"; }
                        break;
                    case (int)ProvinceScouting.ESPIONAGE:
                        if (provinceData.statsScouted[i]) { espionage.text = ProvinceAccess.pa.GetEspionage(provinceID) + "%"; }
                        else { espionage.text = "?"; }
                        break;
                    case (int)ProvinceScouting.AUTHORITY:
                        if (provinceData.statsScouted[i]) { authority.text = ProvinceAccess.pa.GetAuthority(provinceID) + "%"; }
                        else { authority.text = "?"; }
                        break;
                    case (int)ProvinceScouting.REBELLIOUSACTIVITY:
                        if (provinceData.statsScouted[i]) { rebellion.text = ProvinceAccess.pa.GetRebelliousActivity(provinceID) + "%"; }
                        else { rebellion.text = "?"; }
                        break;
                    case (int)ProvinceScouting.HAPPINESS:
                        if (provinceData.statsScouted[i]) { happiness.text = ProvinceAccess.pa.GetHappiness(provinceID) + "%"; }
                        else { happiness.text = "?"; }
                        break;
                    case (int)ProvinceScouting.POPULATION:
                        // Unlike player provinces, only the current population is shown, without
                        // the maximum.
                        if (provinceData.statsScouted[i]) { population.text = ProvinceAccess.pa.GetPopulation(provinceID).ToString(); }
                        else { population.text = "?"; }
                        break;
                    case (int)ProvinceScouting.FOOD:
                        // Only the production figure is shown; the colour set for a player
                        // province earlier is not reset here.
                        if (provinceData.statsScouted[i]) { food.text = ProvinceAccess.pa.GetFoodProduction(provinceID).ToString(); }
                        else { food.text = "?"; }
                        break;
                    case (int)ProvinceScouting.RESEARCH:
                        // The "/t." suffix is written as a literal here rather than translated.
                        if (provinceData.statsScouted[i]) { research.text = ProvinceAccess.pa.GetResearch(provinceID) + "/t."; }
                        else { research.text = "?"; }
                        break;
                }
            }

            // Provinces not owned by the player never show event icons.
            ev1.gameObject.SetActive(false);
            ev2.gameObject.SetActive(false);
            ev3.gameObject.SetActive(false);
            ev4.gameObject.SetActive(false);
            moreEvents.SetActive(false);
        }

        // Fields are set before activation because activating the object runs OnEnable, which
        // reads pID and playerProvince.
        gameObject.SetActive(true);
        active = true;
    }

    public void Hide()
    {
        // Deactivates the row; the stored province and scouting data stay in place for the next
        // Init.
        gameObject.SetActive(false);
        active = false;
    }

    /// <summary>
    /// Runs each time the row becomes active, including from Init, and drives the village animation
    /// from whether the settlement can be upgraded now.
    /// </summary>
    private void OnEnable()
    {
        if (playerProvince) { villageAnimator.SetBool("active", ProvinceAccess.pa.CanUpgradeSettlement(pID)); }
    }


    /// <summary>
    /// Closes the summary list before opening the detailed panel for this province. The player's
    /// provinces open provinceGUI and other provinces open provincePanelUI.
    /// </summary>
    private void Click()
    {
        if (playerProvince)
        {
            ProvinceSummaryUI._manager.Close();
            TacticalGUIManager.tgm.provinceGUI.OpenPanel(pID);
        }
        else
        {
            ProvinceSummaryUI._manager.Close();
            TacticalGUIManager.tgm.provincePanelUI.OpenPanel(pID);
        }
        // Clears any tooltip left over from hovering this entry's icons.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }


    /// <summary>
    /// Chooses tooltip text from the name of the hovered object; names not listed set no tooltip.
    /// </summary>
    void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Governor":
                TacticalGUIManager.tgm.mmttp.SetTooltip("The province has a governor");
                return;

            case "Settlement":
                // Tooltip labels are fixed English strings; a settlement type with no case sets no
                // tooltip.
                switch (ProvinceAccess.pa.GetSettlementType(pID))
                {
                    case (int)SettlementType.NONE:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("No settlement");
                        return;
                    case (int)SettlementType.HAMLET:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Hamlet");
                        return;
                    case (int)SettlementType.VILLAGE:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Village");
                        return;
                    case (int)SettlementType.TOWN:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Town");
                        return;
                    case (int)SettlementType.CAMP:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Camp");
                        return;
                    case (int)SettlementType.FORT:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Fort");
                        return;
                    case (int)SettlementType.FORTRESS:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Fortress");
                        return;
                }
                return;

            case "ScoutedStatus":
                // Non-player provinces describe scouting progress, using the results stored by
                // Init.
                if (ProvinceAccess.pa.GetOwner(pID) != (int)Faction.PLAYER)
                {
                    switch (provinceData.scoutedStatus)
                    {
                        case (int)ProvinceScoutingStatus.UNSCOUTED:
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Unscouted");
                            return;
                        case (int)ProvinceScoutingStatus.PARTIALLY_SCOUTED:
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Partially Scouted");
                            return;
                        case (int)ProvinceScoutingStatus.SCOUTED:
                            TacticalGUIManager.tgm.mmttp.SetTooltip("Scouted");
                            return;
                    }
                    return;
                }
                // Any exception while reading the build state leaves the current tooltip
                // unchanged.
                try
                {
                    if (ProvinceAccess.pa.ProductionStopped(pID)) {
                        // The queued count adds one for an asset being built to the queue length;
                        // one in progress with two queued gives "3", passed in for #A.
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Production Paused Queued assets: #A", new string[] { ((ProvinceAccess.pa.BeingBuilt(pID) == null ? 0 : 1) + ProvinceAccess.pa.BuildingQueue(pID).Count).ToString() });
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Production Active Queued assets: #A", new string[] { ((ProvinceAccess.pa.BeingBuilt(pID) == null ? 0 : 1) + ProvinceAccess.pa.BuildingQueue(pID).Count).ToString() });
                    }
                }
                catch (Exception)
                {
                }
                return;
        }
    }


    /// <summary>
    /// Every tracked icon hides the same shared tooltip on exit.
    /// </summary>
    void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
