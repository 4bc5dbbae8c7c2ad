/*
 * Shows one row in the espionage panel and forwards clicks on it to the owning EspionagePanelUI. A
 * row is either a warning about an upcoming rebel event or the result of an espionage action or
 * investigation. Init wires the button and hover tooltip once, then hides the row. One of the two
 * Activate overloads fills in the localized text, records which mode the row is in and shows it.
 * Toggle picks a selection path by that mode and calls the matching Selected overload on the
 * panel, usually tinting the row cyan, and Deselect turns it white again.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
public class EventNewsUIElement : MonoBehaviour
{
    public TextMeshProUGUI newsText;
    public Image thisElement;
    public Image buttonImage;
    /// <summary>
    /// Panel that owns this row; set by each Activate and used by the toggle methods to report the
    /// selection.
    /// </summary>
    EspionagePanelUI epUI;
    public Button actionButton;
    int province;
    /// <summary>
    /// Set only by the rebel-event Activate; the news Activate leaves eventID and detectionState as
    /// they were, and both are passed to the panel when the row is selected.
    /// </summary>
    int eventID;
    int detectionState;
    string textToDisplay;
    /// <summary>
    /// Position of the row in the panel, compared with epUI.selectedElement to tell whether this
    /// row is the current selection.
    /// </summary>
    public int thisIndex;
    bool selected;
    public int type;
    public string approach;
    public string eventName;
    public bool success;
    /// <summary>
    /// True for rebel warnings, which show the action button, and false for news rows; forwarded to
    /// the panel along with the selection.
    /// </summary>
    public bool hasAction;
    bool isActive;
    /// <summary>
    /// Chooses which path Toggle takes; newsEl is only set when this is true.
    /// </summary>
    bool isNews;
    EspionageNews newsEl;

    public void Init()
    {
        actionButton.onClick.AddListener(delegate { Toggle(); });
        // Hovering the button shows a fixed tooltip, and leaving it hides the tooltip again.
        MouserPointerHandler.mph.AddMouseTracker(actionButton.gameObject,
            new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        // Rows stay hidden until one of the Activate overloads is called.
        Deactivate();
    }

    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Builds the warning text from how much is known about the event. Detection state 0 names only
    /// the province, 1 adds the event's seriousness, and 2 names the event and when it happens. Any
    /// other state leaves the text empty.
    /// </summary>
    public void Activate(int prov, int eventID, int state, EspionagePanelUI epUI, int index)
    {
        isActive = true;
        actionButton.gameObject.SetActive(true);
        hasAction = true;
        thisIndex = index;
        this.epUI = epUI;
        province = prov;
        this.eventID = eventID;
        detectionState = state;
        textToDisplay = "";

        if(state == 0)
        {
            textToDisplay = LocalizationManager.GetTranslation("Rebels ready to strike in #A.").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(prov)));
        }

        else if(state == 1)
        {
            textToDisplay = LocalizationManager.GetTranslation("Rebels ready to strike in #A. Event seriousness:").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(prov)));
            // The event may no longer be in the province's rebelliousEvents, and then its
            // seriousness is reported as unknown.
            if (GameDataManager._gm.GetProvince(prov).rebelliousEvents.ContainsKey(eventID))
            {
                // Seriousness values 0 to 3 map to Low, Average, High and Extreme. Any other value
                // appends nothing, so the text ends at the seriousness label.
                switch (GameDataManager._gm.GetProvince(prov).rebelliousEvents[eventID].rebEvent.seriousness)
                {
                    case 0:
                        {
                            textToDisplay = textToDisplay + LocalizationManager.GetTranslation("Low") + ".";
                            break;
                        }
                    case 1:
                        {
                            textToDisplay = textToDisplay + LocalizationManager.GetTranslation("Average") + ".";
                            break;
                        }
                    case 2:
                        {
                            textToDisplay = textToDisplay + LocalizationManager.GetTranslation("High") + ".";
                            break;
                        }
                    case 3:
                        {
                            textToDisplay = textToDisplay + LocalizationManager.GetTranslation("Extreme") + ".";
                            break;
                        }
                }
            }
            else
            {
                textToDisplay = textToDisplay + LocalizationManager.GetTranslation("Unknown") + ".";
            }
        }

        else if(state == 2)
        {
            // If eventID is not in the province's rebelliousEvents, the dictionary lookup throws.
            // The exception is logged and the row keeps only the "Rebels ready to strike." prefix,
            // because the append never completes.
            try
            {
                textToDisplay = LocalizationManager.GetTranslation("Rebels ready to strike.") + " ";
                // If it is not day, the event is announced for tomorrow; during the day it is
                // announced for tonight.
                if (!GameDataManager._gm.IsDay())
                {
                    textToDisplay = textToDisplay += LocalizationManager.GetTranslation("#A will happen tomorrow in #B").Replace("#A", LocalizationManager.GetTranslation(GameDataManager._gm.GetProvince(prov).rebelliousEvents[eventID].rebEvent.name)).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(prov)));
                }

                else
                {
                    textToDisplay = textToDisplay += LocalizationManager.GetTranslation("#A will happen tonight in #B").Replace("#A", LocalizationManager.GetTranslation(GameDataManager._gm.GetProvince(prov).rebelliousEvents[eventID].rebEvent.name)).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(prov)));
                }
            }

            catch (Exception classExc)
            {
                Debug.Log(classExc);
            }        
        }
        
        newsText.text = textToDisplay;
        // Clearing the news reference means later clicks go through ToggleOther with a null
        // EspionageNews.
        isNews = false;
        newsEl = null;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Fills the row from a finished espionage result and hides the action button, since there is
    /// nothing to act on.
    /// </summary>
    public void Activate(EspionageNews esNew, EspionagePanelUI epUI, int index)
    {
        actionButton.gameObject.SetActive(false);
        newsEl = esNew;
        isNews = true;
        isActive = true;
        hasAction = false;
        thisIndex = index;
        this.epUI = epUI;
        province = esNew.province;
        textToDisplay = "";
        
        // A result with an officer is an investigation outcome. Without an officer, it reports
        // whether a rebel event was prevented in the province.
        if(esNew.officer != null)
        {
            // Activating the row with this result also clears the officer's underInvestigation
            // flag in the game data.
            esNew.officer.underInvestigation = false;
            if(esNew.investigationSuccess)
            {
                textToDisplay = LocalizationManager.GetTranslation("Investigation on #A successful").Replace("#A", LocalizationManager.GetTranslation(esNew.officer.familyName));
            }

            else
            {
                textToDisplay = LocalizationManager.GetTranslation("Investigation on #A failed.").Replace("#A", LocalizationManager.GetTranslation(esNew.officer.familyName));
            }
        }

        else
        {
            if(esNew.success)
            {
                textToDisplay = LocalizationManager.GetTranslation("#A was successfully prevented in #B.").Replace("#A", LocalizationManager.GetTranslation(esNew.eventName)).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
            }
            
            else
            {
                textToDisplay = LocalizationManager.GetTranslation("You failed to prevent #A in #B.").Replace("#A", LocalizationManager.GetTranslation(esNew.eventName)).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));
            }
        }

        newsText.text = textToDisplay;
        gameObject.SetActive(true);
    }

    public void Toggle()
    {
        // Rows without news pass the null newsEl on to ToggleOther.
        if(isNews)
        {
            ToggleNews(newsEl);
            return;
        }

        else
        {
            ToggleOther(newsEl);
            return;
        }
    }

    /// <summary>
    /// Officer investigations use the two-argument Selected and leave the row's color unchanged.
    /// All other results use the full overload and tint the row cyan. The branches make the same
    /// calls, except that an extra panel Deselect is made when a different row was selected.
    /// </summary>
    public void ToggleNews(EspionageNews esNew)
    {
        epUI.Deselect();
        if (epUI.oneIsSelected)
        {
            if (epUI.selectedElement != thisIndex)
            {
                epUI.Deselect();
                if(esNew.officer != null)
                {
                    epUI.Selected(esNew, thisIndex);
                }

                else
                {
                    epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
                    thisElement.color = Color.cyan;
                }
                
            }
            else
            {
                if(esNew.officer != null)
                {
                    epUI.Selected(esNew, thisIndex);
                }

                else
                {
                    epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
                    thisElement.color = Color.cyan;
                }              
            }
        }
        else
        {
            if(esNew.officer != null)
            {
                epUI.Selected(esNew, thisIndex);
            }

            else
            {
                epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
                thisElement.color = Color.cyan;
            }
            
        }
        
    }

    public void ToggleOther(EspionageNews esNew)
    {
        // Every branch selects this row in the panel and tints it cyan. Only when a different row
        // is currently selected does the panel's Deselect run first.
        if (epUI.oneIsSelected)
        {
            if (epUI.selectedElement != thisIndex)
            {
                epUI.Deselect();
                epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
                thisElement.color = Color.cyan;
            }
            else
            {
                epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
                thisElement.color = Color.cyan;
            }
        }
        else
        {
            epUI.Selected(esNew, province, eventID, detectionState, thisIndex, hasAction);
            thisElement.color = Color.cyan;
        }
    }

    public void Deselect()
    {
        // Restores the unselected color that the toggle methods replace with cyan.
        thisElement.color = Color.white;
    }

    public void Destroy()
    {
        // Unity's overloaded null check skips rows whose GameObject has already been destroyed.
        if (gameObject != null)
        {
            Destroy(gameObject);
        }
    }

    public void OnPointerEnter(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.SetTooltip("Click for more information");
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
