/*
 * Shows a modal dialog with localized text and reports the player's choice to a callback supplied
 * by the caller. Setup runs through one of two paths: Init with InitCompletedEvent, or Start with
 * ManagedStart. Either path wires the buttons, places the panel and hides it, and hover tooltips
 * are registered through the mouse tracker. Each InitDialog overload and InitNotificationDialog
 * fills the text, stores the callback, shows the panel and optional dark overlay, and sets
 * TacticalGUIManager.tgm.dialogOpen. CloseDialog undoes these steps, and Confirm and Cancel call
 * it before invoking the stored callback with true or false.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using TMPro;

using System.Text.RegularExpressions;

using I2.Loc;

public class DialogBoxUI : MonoBehaviour
{
    public TextMeshProUGUI dialogText;
    public Button confirm;
    public Button cancel;

    /// <summary>
    /// Optional dimming overlay; every open and close path checks it for null before calling Open
    /// or Close.
    /// </summary>
    public DarkPanelManager darkPanelScript;

    /// <summary>
    /// Set by the InitDialog overloads and read by Confirm and Cancel. InitNotificationDialog
    /// clears it.
    /// </summary>
    UnityAction<bool> cancelConfirmCallback;
    UnityAction<bool, int> cancelConfirmGovernorCallback;

    /// <summary>
    /// Set true by each open method and false by CloseDialog.
    /// </summary>
    public bool isOpen;

    public RectTransform panelTransform;

    public bool isTutorial = false;

    /// <summary>
    /// Button wiring and hiding wait until InitCompletedEvent fires and InitCall runs.
    /// </summary>
    public void Init() {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e) {
        confirm.onClick.AddListener(() => Confirm());
        cancel.onClick.AddListener(() => Cancel());

        // The panel sits 55 units above its anchor and starts hidden until an open method
        // activates it.
        panelTransform.anchoredPosition = new Vector2(0, 55);
        gameObject.SetActive(false);
    }

    public void InitDependencies() {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// On a first load with no active campaign, the sandbox tutorial starts once this box is
    /// registered as the tactical GUI's dialog box.
    /// </summary>
    private void InitDependencies(InitDependenciesEvent e) {
        MouserPointerHandler.mph.AddMouseTracker(confirm.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancel.gameObject, OnPointerEnter, OnPointerExit);
        if (TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogBox = this;
        }
        if ((GameDataManager._gm != null) && (CampaignManager.campaign != null)) {
            if (GameDataManager._gm.FirstLoading() && !CampaignManager.campaign.IsCampaignActive()) {
                TacticalMapManager.tmm.SandboxTutorial();
            }
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // Outside the tutorial, setup waits for the research scripts manager's OnStart. If that
        // manager is null and isTutorial is false, Start never calls ManagedStart.
        if(ResearchScriptsManager._rsm != null && !isTutorial) {
            ResearchScriptsManager._rsm.OnStart += ManagedStart;
        }
        if(isTutorial) {
            ManagedStart();
        }
    }

    public void ManagedStart() {
        confirm.onClick.AddListener(() => Confirm());
        cancel.onClick.AddListener(() => Cancel());
        if(!isTutorial) {
            panelTransform.anchoredPosition = new Vector2(0, 55);
        } else {
            // Tutorial dialogs are centred on the anchor rather than raised by 55.
            panelTransform.anchoredPosition = new Vector2(0,0);
        }

        MouserPointerHandler.mph.AddMouseTracker(confirm.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancel.gameObject, OnPointerEnter, OnPointerExit);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Re-enables the confirm button, which InitNotificationDialog may have hidden.
    /// </summary>
    public void InitDialog(string text, UnityAction<bool> callback) {
        dialogText.text = LocalizationManager.GetTranslation(text);

        cancelConfirmCallback = callback;
        confirm.gameObject.SetActive(true);

        gameObject.SetActive(true);
        if(darkPanelScript != null) {
            darkPanelScript.Open();
        }

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogOpen = true;
        }

        isOpen = true;
    }

    /// <summary>
    /// Replaces #A, #B, #C and #D with the translations of values[0] to values[3], so any entries
    /// after the fourth are ignored. Example: text "Build #A for #B?" with two values gives "Build
    /// " + translation of values[0] + " for " + translation of values[1] + "?".
    /// </summary>
    public void InitDialog(string text, string[] values, UnityAction<bool> callback) {
        string temp = LocalizationManager.GetTranslation(text);
        if(values.Length > 0) {
            for(int i = 0; i < values.Length; i++) {
                if(i == 0) {
                    temp = Regex.Replace(temp, "#A", LocalizationManager.GetTranslation(values[0]));
                }
                if(i == 1) {
                    temp = Regex.Replace(temp, "#B", LocalizationManager.GetTranslation(values[1]));
                }
                if(i == 2) {
                    temp = Regex.Replace(temp, "#C", LocalizationManager.GetTranslation(values[2]));
                }
                if(i == 3) {
                    temp = Regex.Replace(temp, "#D", LocalizationManager.GetTranslation(values[3]));
                }
            }
        }
        dialogText.text = temp;

        cancelConfirmCallback = callback;
        confirm.gameObject.SetActive(true);

        gameObject.SetActive(true);
        if(darkPanelScript != null) {
            darkPanelScript.Open();
        }

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogOpen = true;
        }

        isOpen = true;
    }

    /// <summary>
    /// Each texts entry is translated and appended to the result. The values are used untranslated.
    /// j counts the placeholders filled so far, in the order #A, #B, #C, #D, and it carries over
    /// from one text to the next.
    /// </summary>
    public void InitDialog(string[] texts, string[] values, bool[] translate,  UnityAction<bool> callback) {
        string temp = "";
        string temp2 = "";
        int j = 0;
        for(int i = 0; i < texts.Length; i++) {
            temp = LocalizationManager.GetTranslation(texts[i]);
            if(values.Length > 0 && j < values.Length) {
                // Each text scans from k = j, and a matching placeholder takes values[k]. Example:
                // texts whose translations are "Cost #A" and " in #B turns", with values
                // {"5","3"}. Text 0 fills #A with "5" and j becomes 1. Text 1 starts at k = 1 and
                // fills #B with "3", giving "Cost 5 in 3 turns". A #B that appears before #A has
                // been filled is left unchanged.
                for(int k = j; k < values.Length; k++) {
                    if(k < values.Length) {
                        if(j == 0 && temp.Contains("#A")) {
                            temp = Regex.Replace(temp, "#A", values[k]);
                            j = j + 1;
                        } else if(j == 1 && temp.Contains("#B")) {
                            temp = Regex.Replace(temp, "#B", values[k]);
                            j = j + 1;
                        } else if(j == 2 && temp.Contains("#C")) {
                            temp = Regex.Replace(temp, "#C", values[k]);
                            j = j + 1;
                        } else if(j == 3 && temp.Contains("#D")) {
                            temp = Regex.Replace(temp, "#D", values[k]);
                            j = j + 1;
                        }
                    }
                }
            }
            temp2 += temp;
        }
        dialogText.text = temp2;

        cancelConfirmCallback = callback;
        confirm.gameObject.SetActive(true);

        gameObject.SetActive(true);
        if(darkPanelScript != null) {
            darkPanelScript.Open();
        }

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogOpen = true;
        }

        isOpen = true;
    }

    /// <summary>
    /// Shows only the cancel button and clears the callback, so Cancel just closes because of its
    /// null check.
    /// </summary>
    public void InitNotificationDialog(string text) {
        dialogText.text = I2.Loc.LocalizationManager.GetTranslation(text);

        cancelConfirmCallback = null;
        confirm.gameObject.SetActive(false);

        gameObject.SetActive(true);
        if(darkPanelScript != null) {
            darkPanelScript.Open();
        }

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogOpen = true;
        }

        isOpen = true;
    }

    /// <summary>
    /// Hides any tooltip that OnPointerEnter set in the tactical or tech tree UI, then clears the
    /// open flags and the overlay.
    /// </summary>
    public void CloseDialog() {
        gameObject.SetActive(false);

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.mmttp.HideTooltip();
        }

        if(TechTreeUIManager._ttUI != null) {
            TechTreeUIManager._ttUI.ttp.HideTooltip();
        }

        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.dialogOpen = false;
        }

        if(darkPanelScript != null) {
            darkPanelScript.Close();
        }

        isOpen = false;
    }

    /// <summary>
    /// The dialog closes before the callback runs. If the callback opens another dialog,
    /// CloseDialog therefore does not hide the new one.
    /// </summary>
    public void Confirm() {
        AudioController.Play("UIClick");
        CloseDialog();
        cancelConfirmCallback(true);
    }

    public void Cancel() {
        AudioController.Play("UIClick");
        CloseDialog();
        if(cancelConfirmCallback != null) {
            cancelConfirmCallback(false);
        }
    }
    /// <summary>
    /// Matches on the GameObject name. Tooltips appear only for buttons named ConfirmButton and
    /// CancelButton, and any other name sets nothing.
    /// </summary>
    public void OnPointerEnter(GameObject hovered) {
        switch(hovered.name) {
            case "ConfirmButton": {
                if(TacticalGUIManager.tgm != null) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Confirm");
                }
                if(TechTreeUIManager._ttUI != null) {
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Confirm");
                }
                break;
            }
            case "CancelButton": {
                if(TacticalGUIManager.tgm != null) {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Cancel");
                }
                if(TechTreeUIManager._ttUI != null) {
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Cancel");
                }
                break;
            }
        }
    }

    public void OnPointerExit(GameObject hovered) {
        if(TacticalGUIManager.tgm != null) {
            TacticalGUIManager.tgm.mmttp.HideTooltip();
        }
        if(TechTreeUIManager._ttUI != null) {
            TechTreeUIManager._ttUI.ttp.HideTooltip();
        }
    }
}
