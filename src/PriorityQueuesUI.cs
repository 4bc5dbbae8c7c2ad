/*
 * Shows a province panel with the province name, its governor and loyalty, a production on/off
 * switch, and four priority rows ordered to follow the province's priority queue. Init wires the
 * buttons and hover trackers and hides the panel, so it must run before Open. Open stores the
 * province and governor in fields that UpdatePanel, ToggleBuilding and the Loyalty tooltip read
 * later. Hover callbacks choose a tooltip by the hovered object's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using TMPro;
using I2.Loc;


public class PriorityQueuesUI : MonoBehaviour
{
    public OfficerPortraitManager officerPortrait;
    public DarkPanelManager darkPanel;

    public GameObject panel;
    public RectTransform prioritiesPanel;
    public Button closeButton;

    public TextMeshProUGUI provinceName;
    public TextMeshProUGUI governorName;
    public TextMeshProUGUI loyalty;

    public TextMeshProUGUI productionStatus;
    public Button activateProduction;
    public Button deactivateProduction;

    public RectTransform militaryPriority;
    public RectTransform genericPriority;
    public RectTransform foodPriority;
    public RectTransform economyPriority;

    public PriorityQueueElement militaryPriorityUI;
    public PriorityQueueElement genericPriorityUI;
    public PriorityQueueElement foodPriorityUI;
    public PriorityQueueElement economyPriorityUI;

    /// <summary>
    /// Filled by UpdatePanel. Only its first four entries are read, and each one holds a row code
    /// from 0 to 3.
    /// </summary>
    List<int> priorities;

    public int province;
    /// <summary>
    /// Cached by Open so the Loyalty tooltip describes the governor of the province last opened. It
    /// stays null when that province has none.
    /// </summary>
    Officer governor;

    public void Init(){
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        activateProduction.onClick.AddListener(delegate { ToggleBuilding(); });
        deactivateProduction.onClick.AddListener(delegate { ToggleBuilding(); });

        militaryPriorityUI.Init();
        genericPriorityUI.Init();
        foodPriorityUI.Init();
        economyPriorityUI.Init();


        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(activateProduction.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(deactivateProduction.gameObject, OnPointerEnter, OnPointerExit);
        // The parent of the loyalty text is tracked, not the text itself, so OnPointerEnter
        // matches on the parent's name, which must be "Loyalty".
        MouserPointerHandler.mph.AddMouseTracker(loyalty.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

        panel.SetActive(false);
        panel.transform.position = Vector2.zero;
    }

    public void Open(int province){
        this.province = province;
        provinceName.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province));

        // The province's production state decides which button is visible: activate when stopped,
        // suspend otherwise. ToggleBuilding repeats this same mapping.
        if (ProvinceAccess.pa.ProductionStopped(province)){
            productionStatus.text = LocalizationManager.GetTranslation("Production: Suspended");
            activateProduction.gameObject.SetActive(true);
            deactivateProduction.gameObject.SetActive(false);
        }
        else{
            productionStatus.text = LocalizationManager.GetTranslation("Production: Active");
            activateProduction.gameObject.SetActive(false);
            deactivateProduction.gameObject.SetActive(true);
        }

        UpdatePanel();

        // When the province has no governor, the portrait is hidden and the name and loyalty
        // fields are cleared.
        governor = ProvinceAccess.pa.GetGovernor(province);
        if (governor != null){
            officerPortrait.gameObject.SetActive(true);
            officerPortrait.Init(ProvinceAccess.pa.GetGovernor(province));
            governorName.text = LocalizationManager.GetTranslation( governor.familyName );

            if(governor.loyaltyRevealed)
                loyalty.text = governor.GetLoyalty() + "%";
            else
                loyalty.text = "?";
        }
        else{
            officerPortrait.gameObject.SetActive(false);
            governorName.text = "";
            loyalty.text = "";
        }
        
        panel.SetActive(true);
        darkPanel.Open();
    }


    /// <summary>
    /// Reorders the four row transforms to match the queue, where 0 is military, 1 generic, 2 food
    /// and 3 economy. For example, [2,0,3,1] puts food at 0, military at 1, economy at 2 and
    /// generic at 3. Rows are placed at ascending indices, so earlier placements stay put when the
    /// list is a permutation of 0 to 3. The list needs at least four entries, and codes outside 0
    /// to 3 are skipped.
    /// </summary>
    public void UpdatePanel(){
        priorities = ProvinceAccess.pa.PriorityQueue(province);

        for(int i=0; i<4; ++i){
            switch( priorities[i] ){
                case 0: militaryPriority.SetSiblingIndex(i); militaryPriorityUI.UpdatePosition(i); break;
                case 1: genericPriority.SetSiblingIndex(i); genericPriorityUI.UpdatePosition(i); break;
                case 2: foodPriority.SetSiblingIndex(i); foodPriorityUI.UpdatePosition(i); break;
                case 3: economyPriority.SetSiblingIndex(i); economyPriorityUI.UpdatePosition(i); break;
            }
        }
    }


    public void ClosePanel(){
      panel.SetActive(false);
      darkPanel.Close();
      // OnPointerExit ignores its argument, so passing null just hides the tooltip.
      OnPointerExit(null);
    }

    public void ToggleBuilding(){
        // A true result is treated as production now suspended, matching Open. The tooltip is
        // switched to the button that becomes visible after this click.
        if( ProvinceAccess.pa.ToggleProduction(province) ){
            OnPointerEnter(activateProduction.gameObject);
            productionStatus.text = LocalizationManager.GetTranslation("Production: Suspended");
            activateProduction.gameObject.SetActive(true);
            deactivateProduction.gameObject.SetActive(false);
        }
        else{
            OnPointerEnter(deactivateProduction.gameObject);
            productionStatus.text = LocalizationManager.GetTranslation("Production: Active");
            activateProduction.gameObject.SetActive(false);
            deactivateProduction.gameObject.SetActive(true);
        }

        TacticalGUIManager.tgm.provinceGUI.UpdateResources();
    }


    /// <summary>
    /// Scene objects must be named to match these cases. Any other name leaves the current tooltip
    /// unchanged.
    /// </summary>
    public void OnPointerEnter(GameObject hovered){
        switch (hovered.name){
            case "ActivateBuilding":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Activate production");
                break;

            case "DeactivateBuilding":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Suspend production");
                break;

            case "CloseButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                break;

            // No tooltip is shown when the province has no governor.
            case "Loyalty":
                if(governor == null)
                    break;
                // #A and #B are filled in order from the array: the loyalty number, then its
                // descriptor.
                if(governor.loyaltyRevealed)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Governor loyalty: #A% (#B)", new string[]{ governor.GetLoyalty().ToString(), governor.loyaltyDescriptor} );
                else
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Governor loyalty unknown");
                break;
        }
    }

    public void OnPointerExit(GameObject hovered){
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

}
