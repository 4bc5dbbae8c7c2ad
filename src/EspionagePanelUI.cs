/*
 * Runs the espionage report panel. OpenPanel fills a reused pool of news rows, first with detected
 * rebellious events still held by their province and then with stored espionage news, and plays
 * the opening animation. The rows receive this panel in Activate, and the two Selected overloads
 * fill one shared detail area. That area shows either province statistics with an action to
 * prevent the event or to visit the province, or an officer's portrait and revealed loyalty
 * figures. The action button's listeners are rebuilt on every selection, the hover tooltips read
 * the officer field to pick their wording, and ClosePanel deactivates every row and clears the
 * open flag on the tactical GUI manager.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using TMPro;

public class EspionagePanelUI : MonoBehaviour
{
    public Animator panelAnimator;
    public DarkPanelManager darkPanel;
    public RectTransform contentPanel;
    public Scrollbar bar;

    public Button closeButton;

    /// <summary>
    /// Set by either Selected overload; Deselect and ClosePanel clear oneIsSelected but leave
    /// selectedElement at the last index passed as elemID.
    /// </summary>
    public bool oneIsSelected;
    public int selectedElement;


    public TextMeshProUGUI descriptionText;
    public RectTransform provinceInfo;
    public TextMeshProUGUI provinceName;
    public TextMeshProUGUI provinceAuthority;
    public TextMeshProUGUI provinceRebelliousActivity;
    public TextMeshProUGUI provinceHappiness;
    public Image authorityLoyalty;
    public RectTransform authUnknown;
    public Image rebelliousActivity;
    public RectTransform rebUnknown;
    public Image happinessCorruption;
    public RectTransform corruptUnknown;
    public Image settlementSprite;
    public OfficerPortraitManager officerPortrait;
    public Button actionButton;


    /// <summary>
    /// Fixed pool of rows reused on every opening; OpenPanel indexes it directly, so it must hold
    /// at least as many rows as listed events plus espionage news, or the list indexer throws.
    /// </summary>
    public List<EventNewsUIElement> newsElements;

    /// <summary>
    /// Copy of the interactive flag from the last province selection; only the ActionButton tooltip
    /// reads it, and only while no officer is shown.
    /// </summary>
    public bool hasAction;

    EventNewsUIElement selectedNews;


    /// <summary>
    /// Officer shown by the officer overload of Selected; the province overload resets it to null,
    /// and the tooltips treat null as "a province is shown".
    /// </summary>
    public Officer officer;

    /// <summary>
    /// Must run once before the panel is used, to register each row, the close button and hover
    /// tracking; each call adds the listeners again.
    /// </summary>
    public void Init()
    {
        foreach(EventNewsUIElement news in newsElements)
        {
            news.Init();
        }
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        // OnPointerEnter switches on the hovered object's name, so these GameObjects must keep the
        // names ActionButton, Authority, RebelliousActivity and Happiness.
        MouserPointerHandler.mph.AddMouseTracker(actionButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(authorityLoyalty.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rebelliousActivity.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(happinessCorruption.gameObject, OnPointerEnter, OnPointerExit);
    }

    public void OpenPanel()
    {
        AudioController.Play("GenericReport");
        // Stops the spy icon blinking and marks the panel as open on the tactical GUI manager;
        // ClosePanel clears the same flag.
        TacticalGUIManager.tgm.BlinkingSpy(false);
        TacticalGUIManager.tgm.espionageOpen = true;
        darkPanel.Open();
        // newsIndex is shared by both loops, so espionage news rows follow directly after event
        // rows; e.g. 2 listed events and 3 news items fill rows 0 to 4.
        int newsIndex = 0;
        //Go through the detected events
        //Fill the news list with them
        foreach(KeyValuePair<int, KeyValuePairIntInt> detected in GameDataManager._gm.GetDetectedEvents())
        {
            // An event is listed only while its province still holds that event ID; the pair's Key
            // is the event ID and its Value the state handed to the row.
            if (GameDataManager._gm.GetProvince(detected.Key).rebelliousEvents.ContainsKey(detected.Value.Key))
            {
                newsElements[newsIndex].Activate(detected.Key, detected.Value.Key, detected.Value.Value, this, newsIndex);
                newsIndex ++;
            }
        }
        foreach(EspionageNews news in MainMapData._dataStorage.espionageNews)
        {
            newsElements[newsIndex].Activate(news, this, newsIndex);
            newsIndex ++;
        }
        // The detail widgets stay hidden until a row is selected.
        descriptionText.gameObject.SetActive(false);
        provinceInfo.gameObject.SetActive(false);
        actionButton.gameObject.SetActive(false);
        panelAnimator.SetBool("open", true);
        // The first-meeting flag is marked done before the dialogue is opened.
        if (CampaignManager.campaign.IsCampaignActive() && CampaignManager.campaign.FirstMeetingWithVunstemberg())
        {
            CampaignManager.campaign.FirstMeetingWithVunstembergDone(); 
            DialogueUIManager._manager.OpenDialogue("Mathias/1_4", 0);
        }

    }

    /// <summary>
    /// The same three stat icons stand for loyalty, rebellion modifier and corruption when an
    /// officer is shown, so the tooltip text depends on both the hovered name and the officer
    /// field.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        switch(hovered.name)
        {
            case "ActionButton":
                // Matches the listeners wired in Selected: the dossier for an officer, prevention
                // for an interactive province row, and otherwise the province report.
                if (officer != null)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Open the officer's dossier.");
                }   
                else
                {
                    if (hasAction)
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Mmph, tell me more about that.");
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Show me the province report");
                    }
                    
                }
                break;
            
            case "Authority":
                if (officer != null)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officer loyalty");
                }   
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Authority over the province");
                }
                break;
            case "RebelliousActivity":
                if (officer != null)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Officers stirring up troubles");
                }   
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Rebellious activity in the province");
                }  
                break;
            case "Happiness":
                if (officer != null)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Gold lost to officer corruption");
                }  
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Province happiness");
                }
                break;
        }
    }
    /// <summary>
    /// Clears the highlight on every row but, unlike Deselect, leaves the detail area visible.
    /// </summary>
    public void DeselectAllNews()
    {
        foreach (EventNewsUIElement news in newsElements)
        {
            news.Deselect();
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

    /// <summary>
    /// Shows a province row. It resets officer, rebuilds the action button and then fills the
    /// description, the settlement picture and the three percentages. When interactive is false,
    /// the button only opens the province panel and descriptionText keeps its previous text.
    /// </summary>
    public void Selected(EspionageNews news, int province, int eventID, int state, int elemID, bool interactive)
    {
        AudioController.Play("GenericReport");
        officer = null;
        descriptionText.gameObject.SetActive(true);
        provinceInfo.gameObject.SetActive(true);
        actionButton.gameObject.SetActive(true);
        
        // Cleared first so that a click never also runs the action of an earlier selection.
        actionButton.onClick.RemoveAllListeners();
        
       
        hasAction = interactive;
        if (interactive)
        {
            if (GameDataManager._gm.GetProvince(province).rebelliousEvents.ContainsKey(eventID))
            {
                // Prevention was already ordered, so the button is hidden and the text reports the
                // outcome; when there is no news, or the news is not completed, the order is
                // reported as in progress.
                if (GameDataManager._gm.GetProvince(province).rebelliousEvents[eventID].rebEvent.atteptingPrevention)
                {
                    actionButton.gameObject.SetActive(false);
                    if (news != null)
                    {
                        if (news.completed)
                        {
                            if (news.success)
                            {
                                // The #A and #B markers are replaced after translation, so
                                // translated strings must keep them; the event name and province
                                // name are themselves translation keys.
                                descriptionText.text = LocalizationManager.GetTranslation("#A was successfully prevented in #B.")
                                                                .Replace("#A", LocalizationManager.GetTranslation(GameDataManager._gm.GetProvince(province).rebelliousEvents[eventID].rebEvent.name))
                                                                .Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
                            }
                            else
                            {
                                descriptionText.text = LocalizationManager.GetTranslation("You failed to prevent the rebels actions in #A.")
                                                                .Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
                            }
                        }
                        else
                        {
                            descriptionText.text = LocalizationManager.GetTranslation("Actions are being taken in #A according to your orders")
                                                                .Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
                       }
                    }
                    else
                    {
                        descriptionText.text = LocalizationManager.GetTranslation("Actions are being taken in #A according to your orders")
                                                                .Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
                    }
                }
                else
                {
                    // state is passed on as the detection argument of ResolveEvent.
                    actionButton.gameObject.SetActive(true);
                    actionButton.onClick.AddListener(delegate { ResolveEvent(province, eventID, state); });
                    descriptionText.text = LocalizationManager.GetTranslation("The secret police sent notice of imminent hostile actions in #A. If we act quickly, we might still be in time to prevent further damage to the province...").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
                }
            }
        }
        else
        {
            actionButton.onClick.AddListener(delegate { GoToProvince(province); });
         
        }

        selectedElement = elemID;
        oneIsSelected = true;
        
        // Restores the province icons, because the officer overload swaps the first and third
        // icons for loyalty and gold.
        authorityLoyalty.sprite = Ico._i.provinceStats["Authority"];
        rebelliousActivity.sprite = Ico._i.provinceStats["Rebellion"];
        happinessCorruption.sprite = Ico._i.provinceStats["Happiness"];

        provinceName.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province));
        officerPortrait.gameObject.SetActive(false);
        settlementSprite.gameObject.SetActive(true);
        // The sprite path is Settlements/<type folder>/<sprite name>; a settlement type outside
        // these seven cases leaves the previous sprite in place.
        switch (ProvinceAccess.pa.GetSettlementType(province))
        {
            case (int)SettlementType.NoSettlement:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/NoSettlement/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Hamlet:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Hamlet/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Village:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Village/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Town:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Town/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Camp:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Camp/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Fort:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Fort/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
            case (int)SettlementType.Fortress:
                settlementSprite.sprite = Resources.Load<Sprite>("Settlements/Fortress/" + ProvinceAccess.pa.GetSettlementSpriteName(province));
            break;
        }

        // Values are shown as returned, with a % suffix, e.g. an authority of 45 shows 45%.
        provinceAuthority.text = ProvinceAccess.pa.GetAuthority(province) + "%";
        provinceRebelliousActivity.text = ProvinceAccess.pa.GetRebelliousActivity(province) + "%";
        provinceHappiness.text = ProvinceAccess.pa.GetHappiness(province) + "%";

    }

    /// <summary>
    /// Shows an officer investigation and needs a news item with an officer. It wires the button to
    /// the dossier, swaps in the loyalty, rebellion and gold icons, and shows the portrait in place
    /// of the settlement picture.
    /// </summary>
    public void Selected(EspionageNews news, int elemID)
    {
        // The previous portrait is closed before InitOfficer builds the new one.
        officerPortrait.CloseOfficer();
        officer = news.officer;
        descriptionText.gameObject.SetActive(true);
        provinceInfo.gameObject.SetActive(true);
        actionButton.gameObject.SetActive(true);

        actionButton.onClick.RemoveAllListeners();
        // The delegate reads the officer field when clicked, not the value it had when wired.
        actionButton.onClick.AddListener(delegate { OpenOfficer(officer); });

        selectedElement = elemID;
        oneIsSelected = true;

        authorityLoyalty.sprite = Ico._i.variousMainMap["Loyalty"];
        rebelliousActivity.sprite = Ico._i.provinceStats["Rebellion"];
        happinessCorruption.sprite = Ico._i.resources["Gold"];

        provinceName.text = LocalizationManager.GetTranslation(officer.name) + " " + LocalizationManager.GetTranslation(officer.familyName);
        officerPortrait.gameObject.SetActive(true);
        settlementSprite.gameObject.SetActive(false);
        officerPortrait.InitOfficer(officer.portraitElements);

        if (news.investigationSuccess)
        {
            descriptionText.text = LocalizationManager.GetTranslation("My men did put together a full dossier about Officer #A. It's on your desk already...").Replace("#A", LocalizationManager.GetTranslation(officer.familyName));
        }
        else
        {
            // #B gets the raw loyaltyDecrease value after a literal minus sign, e.g. 5 reads -5%.
            descriptionText.text = LocalizationManager.GetTranslation("Investigations on officer #A failed. The loyalty of the officer decreased by -#B% when he found out about it.").Replace("#A", LocalizationManager.GetTranslation(officer.familyName)).Replace("#B", news.loyaltyDecrease.ToString());
        }
        // All three figures stay "?" until the officer's loyalty is revealed.
        if (officer.loyaltyRevealed)
        {
            provinceAuthority.text = officer.GetLoyalty() + "%";
            // The sign is added by hand for zero and positive values: 5 shows +5%, 0 shows +0%,
            // and -3 shows -3% through its own minus.
            if (officer.modifierToRebellion >= 0)
            {
                provinceRebelliousActivity.text = "+" + officer.modifierToRebellion + "%";
            }
            else
            {
                provinceRebelliousActivity.text = officer.modifierToRebellion + "%";
            }
            // A minus sign is always prepended, so a gold modifier of 10 shows -10%.
            provinceHappiness.text = "-" + officer.GoldModifierFromLoyalty() + "%";       
        }
        else
        {
            provinceAuthority.text = "?";
            provinceRebelliousActivity.text = "?";
            provinceHappiness.text = "?";
        }
    }

    /// <summary>
    /// Hides the detail area and clears every row's selection; the action button keeps its
    /// listeners until the next Selected call.
    /// </summary>
    public void Deselect()
    {
        descriptionText.gameObject.SetActive(false);
        provinceInfo.gameObject.SetActive(false);
        actionButton.gameObject.SetActive(false);

        foreach(EventNewsUIElement element in newsElements)
        {
            element.Deselect();
        }
        oneIsSelected = false;
    }

    /// <summary>
    /// Reverses OpenPanel. Deactivating every row lets the next opening refill the pool from index
    /// 0.
    /// </summary>
    public void ClosePanel()
    {
        TacticalGUIManager.tgm.espionageOpen = false;
        darkPanel.Close();
        panelAnimator.SetBool("open", false);
        oneIsSelected = false;
        for(int i = 0; i < newsElements.Count; i++)
        {
            newsElements[i].Deactivate();
        }
    }

    /// <summary>
    /// Flags the event as being prevented before handing it to the tactical map manager, so
    /// reselecting its row shows the in-progress text instead of the button; the first prevention
    /// is also recorded.
    /// </summary>
    public void ResolveEvent(int province, int eventID, int detection)
    {
        actionButton.gameObject.SetActive(false);
        GameDataManager._gm.GetProvince(province).rebelliousEvents[eventID].rebEvent.atteptingPrevention = true;
        TacticalMapManager.tmm.PreventRebelliousEventUI(GameDataManager._gm.GetProvince(province).rebelliousEvents[eventID].rebEvent, eventID, province, detection);      
        GameDataManager._gm.FirstPreventionDone(true);
    }

    /// <summary>
    /// Closes this panel before opening the province panel for the same province index.
    /// </summary>
    public void GoToProvince(int province)
    {
        ClosePanel();
        TacticalGUIManager.tgm.provinceGUI.OpenPanel(province);
    }

    /// <summary>
    /// Closes this panel and then opens the officer panel with the officer field.
    /// </summary>
    public void OpenOfficer(Officer off)
    {
        ClosePanel();
        TacticalGUIManager.tgm.officerUI.OpenPanel(false, officer);
    }

}
