/*
 * Keeps one province's map label in step with game data: owner logo, event marker, settlement icon
 * and scouting-status icon, each with a hover tooltip. InitLabel reads the province ID from the
 * object's name and fills every icon. The Update and Toggle methods let callers refresh parts
 * later. The real owner and settlement are shown only when the province is scouted or its owner is
 * 1.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ProvinceLabelUI: MonoBehaviour {
    public int ID;
    public Image ownerLogo;
    public GameObject eventIcon;
    public Image settlementIcon;
    public Image scoutedStatus;


    public Animator settlementAnimator;

    public void InitLabel(){
        // The object name must be a plain integer, since int.Parse throws otherwise.
        ID = int.Parse(gameObject.name);

        MouserPointerHandler.mph.AddMouseTracker(ownerLogo.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(eventIcon, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(settlementIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(scoutedStatus.gameObject, OnPointerEnter, OnPointerExit);

        ToggleEvent(GameDataManager._gm.GetProvince(ID).activeEvents > 0);
        // A scoutedStatus above 0 counts as scouted for the logo.
        UpdateLogo(ProvinceAccess.pa.GetOwner(ID), GameDataManager._gm.GetProvince(ID).scoutedStatus > 0);
        UpdateScoutedStatus(GameDataManager._gm.GetProvince(ID).scoutedStatus);
        UpdateSettlementType(ProvinceAccess.pa.GetSettlementType(ID));
    }


    public void ToggleLabel(bool val){
        gameObject.SetActive(val);
    }

    public void ToggleEvent(bool val){
        eventIcon.SetActive(val);
    }

    public void UpdateLogo(int owner, bool scouted){
        // When the owner is masked, faction icon 3 is shown instead.
        if(scouted || owner == 1)
            ownerLogo.sprite = Ico._i.Faction(owner);
        else
            ownerLogo.sprite = Ico._i.Faction(3);
    }

    public void UpdateScoutedStatus(int status){
        scoutedStatus.sprite = Ico._i.ScoutedStatus(status);
    }

    public void UpdateSettlementType(int type){
        // Uses the same masking rule as UpdateLogo. It reads the province data again rather than
        // taking a scouted flag as an argument.
        if(GameDataManager._gm.GetProvince(ID).scoutedStatus > 0 || ProvinceAccess.pa.GetOwner(ID) == 1){
            settlementIcon.gameObject.SetActive(true);
            settlementIcon.sprite = Ico._i.SettlementType(type);
        }else
            settlementIcon.gameObject.SetActive(false);

    }

    public void BlinkSettlement(bool val){
        settlementAnimator.SetBool("settlementReady", val);
    }

    void OnPointerEnter(GameObject hovered){
        // When the tooltip setting is off, no label tooltip is shown at all.
        if(!GameSettings.settings.GetTooltipActive())
            return;

        switch(hovered.name){
            case "OwnerLogo":
                // The tooltip follows the same masking as the logo.
                int owner = ProvinceAccess.pa.GetOwner(ID);
                if(GameDataManager._gm.GetProvince(ID).scoutedStatus <= 0 && owner != 1)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Unknown");
                else
                    TacticalGUIManager.tgm.mmttp.SetTooltip(Ico._i.factionToName[owner]);
                break;

            case "Settlement":
                TacticalGUIManager.tgm.mmttp.SetTooltip(ProvinceAccess.pa.GetSettlementName(ID));
                break;

            case "ScoutedStatus":
                // Status values other than 1 and 2 keep this default text.
                string status = "Unscouted";

                switch(GameDataManager._gm.GetProvince(ID).scoutedStatus){
                    case 1: status = "Partially Scouted"; break;
                    case 2: status = "Scouted"; break;
                }
                TacticalGUIManager.tgm.mmttp.SetTooltip(status);
                break;

            case "Event":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Rebellious events active in the province");
                break;

        }
    }

    void OnPointerExit(GameObject hovered){
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
