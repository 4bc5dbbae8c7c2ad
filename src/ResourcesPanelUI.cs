/*
 * Shows the four resource totals read from MapManager.mm, with a signed preview of a pending cost
 * or sale beside each one. Code that changes a resource calls GoldUI, WoodUI, StoneUI or IronUI,
 * and each of these only raises a dirty flag. LateUpdate then rewrites the totals once and asks
 * the other open panels to recheck what the player can afford. InitResourcesUI registers the hover
 * handlers for the resource tooltips through MouserPointerHandler.mph, so that object must exist
 * before it runs.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



public class ResourcesPanelUI : MonoBehaviour
{
    /// <summary>
    /// Single instance used by other panels, claimed in Awake by the first component to wake.
    /// </summary>
    public static ResourcesPanelUI _ui;

    public TextMeshProUGUI goldVal;
    public TextMeshProUGUI goldValMod;

    public TextMeshProUGUI woodVal;
    public TextMeshProUGUI woodValMod;

    public TextMeshProUGUI stoneVal;
    public TextMeshProUGUI stoneValMod;

    public TextMeshProUGUI ironVal;
    public TextMeshProUGUI ironValMod;

    private bool updatedResources;

    void Awake()
    {
        if (_ui == null)
        {
            _ui = this;
        }
        else
        {
            // A second instance removes only this component, not its GameObject, and _ui keeps
            // pointing at the first one.
            Destroy(this);
        }
    }

    public void InitResourcesUI()
    {
        UpdateResources();
        CleanTempCosts();
        // The hover targets are the parents of the value texts, so OnPointerEnter switches on the
        // parent's name, such as "Gold".
        MouserPointerHandler.mph.AddMouseTracker(goldVal.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(woodVal.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(stoneVal.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ironVal.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
    }

    public void GoldUI()
    {
        // Only marks the totals as stale, so several changes in one frame lead to a single refresh
        // in LateUpdate.
        updatedResources = true;
    }

    public void WoodUI()
    {
        updatedResources = true;
    }

    public void StoneUI()
    {
        updatedResources = true;
    }

    public void IronUI()
    {
        updatedResources = true;
    }

    public void UpdateResources()
    {
        goldVal.text = MapManager.mm.gold.ToString();
        woodVal.text = MapManager.mm.wood.ToString();
        stoneVal.text = MapManager.mm.stone.ToString();
        ironVal.text = MapManager.mm.iron.ToString();
        // Clearing the flag here means a direct call also cancels the refresh LateUpdate would
        // otherwise do.
        updatedResources = false;
    }

    /// <summary>
    /// The optional parameters let a gold-only price be passed as UpdateTempCosts(50), which shows
    /// "(-50)" for gold and "(-0)" for the other three. Nothing is written while a tower is being
    /// placed, so the preview already on screen stays.
    /// </summary>
    public void UpdateTempCosts(int gold, int wood = 0, int stone = 0, int iron = 0)
    {
        if (!MapManager.mm.buildingTower)
        {
            goldValMod.text = "(-" + gold.ToString() + ")";
            woodValMod.text = "(-" + wood.ToString() + ")";
            stoneValMod.text = "(-" + stone.ToString() + ")";
            ironValMod.text = "(-" + iron.ToString() + ")";
        }
    }

    public void UpdateTempSale(int gold, int wood, int stone, int iron)
    {
        goldValMod.text = "(+" + gold.ToString() + ")";
        woodValMod.text = "(+" + wood.ToString() + ")";
        stoneValMod.text = "(+" + stone.ToString() + ")";
        ironValMod.text = "(+" + iron.ToString() + ")";
    }

    public void CleanTempCosts()
    {
        goldValMod.text = "";
        woodValMod.text = "";
        stoneValMod.text = "";
        ironValMod.text = "";
    }

    /// <summary>
    /// LateUpdate runs after every Update in the frame, so all resource changes from that frame are
    /// in place before the panels recheck affordability. The barracks, build menu and tower panels
    /// are refreshed only while they are open.
    /// </summary>
    public void LateUpdate()
    {
        if (updatedResources)
        {
            UpdateResources();
            LowerLeftUI._ui.UpdateMenus();

            if (GUIManager.GUIMain.barracksUIOpen)
            {
                GUIManager.GUIMain._barracksUI.UpdateHirability();
            }

            if (GUIManager.GUIMain.buildingMenuPanel_open)
            {
                GUIManager.GUIMain.dynBuildMenu.UpdateBuildability();
            }

            GUIManager.GUIMain.cooldownAbilitiesUI.UpdatePocketMoney();


            if (GUIManager.GUIMain.towerUIOpen)
            {
                GUIManager.GUIMain.towerUI.UpdateData();
            }
        }
    }

    public void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Gold":
                GUIManager.GUIMain.ttp.SetTooltip("Gold");
                break;
            case "Wood":
                GUIManager.GUIMain.Pttp.SetTooltip("Wood");
                break;

            case "Stone":
                GUIManager.GUIMain.Pttp.SetTooltip("Stone");
                break;
            case "Iron":
                GUIManager.GUIMain.Pttp.SetTooltip("Iron");
                break;

            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.Pttp.HideTooltip();
        GUIManager.GUIMain.ttp.HideTooltip();
    }
}
