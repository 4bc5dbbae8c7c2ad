/*
 * One row in an officer's trait list showing a localized trait name and an info button. Init must
 * run first: it registers hover tracking, wires the button and hides the row. Activate then binds
 * a trait and its index and shows the row. The button toggles trait details in the officer UI and
 * refreshes the hover tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using I2.Loc;

public class TraitUIElement : MonoBehaviour
{
    public TextMeshProUGUI traitName;
    public Button infoButton;

    private int index;

    private OfficerFeat trait;

    public void Init()
    {
        // Hover callbacks are registered once here. Calling Init again would register them a
        // second time.
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);

        infoButton.onClick.AddListener(delegate {Trait(); });
        gameObject.SetActive(false);
    }

    public void Activate(OfficerFeat newTrait, int index)
    {
        this.index = index;
        trait = newTrait;
        // trait.name is used as the localization key for the displayed name.
        traitName.text = LocalizationManager.GetTranslation(trait.name);

        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Trait()
    {
        TacticalGUIManager.tgm.officerUI.ToggleTrait(trait, index);
        // The tooltip is refreshed right after toggling, because the pointer is still over the
        // button and traitOpen has just changed.
        OnPointerEnter(infoButton.gameObject);
    }

    void OnPointerEnter(GameObject hovered)
    {
        // The tooltip offers the opposite of the current state: hide while details are open, show
        // otherwise.
        if(TacticalGUIManager.tgm.officerUI.traitOpen)
        {
            TacticalGUIManager.tgm.mmttp.SetTooltip("Hide trait details");
            return;
        }

        TacticalGUIManager.tgm.mmttp.SetTooltip("Show trait details");
    }

    void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

}
