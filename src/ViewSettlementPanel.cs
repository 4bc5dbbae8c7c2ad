/*
 * Shows a settlement's translated name and image in a modal panel. Setup is split across two
 * one-shot events. InitCompletedEvent centres and hides the panel and wires its close button.
 * InitDependenciesEvent registers the panel with TacticalGUIManager and adds the close-button
 * tooltip. OpenPanel and ClosePanel toggle the panel, the dark backdrop and TacticalGUIManager's
 * viewSettlementPanelOpen flag together.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;
using I2.Loc;


public class ViewSettlementPanel: MonoBehaviour
{

    public TextMeshProUGUI settlement;
    public Image settlementImage;
    public Button closeButton;

    public DarkPanelManager darkPanel;


    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    public void InitDependencies()
    {
        // Subscribes the private overload taking InitDependenciesEvent, not this method, so it
        // does not recurse.
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    void InitCall(InitCompletedEvent e)
    {
        GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        // Starts hidden until OpenPanel.
        this.gameObject.SetActive(false);
    }

    void InitDependencies(InitDependenciesEvent e)
    {
        TacticalGUIManager.tgm.viewSettlementPanel = this;

        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
    }



    public void OpenPanel(string settlementName,int province)
    {
        this.gameObject.SetActive(true);
        TacticalGUIManager.tgm.viewSettlementPanelOpen = true;
        settlement.text = LocalizationManager.GetTranslation(settlementName);
        // The sprite is loaded from Resources at the path ProvinceAccess gives for the province.
        settlementImage.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(province));
        darkPanel.Open();

    }

    public void ClosePanel()
    {
        // Clears the open flag that OpenPanel set, and hides any close-button tooltip.
        TacticalGUIManager.tgm.viewSettlementPanelOpen = false;
        darkPanel.Close();
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        this.gameObject.SetActive(false);
    }

    #region TOOLTIPS
    public void OnPointerEnter(GameObject obj)
    {
        TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
    }

    public void OnPointerExit(GameObject obj)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
    #endregion

}
