/*
 * One button in the province panel's build list; clicking it adds its asset to the building queue
 * of the province currently open. UpdateAsset records the current and maximum tier and calls
 * Enabled. Enabled decides whether the button is usable from the tier, the province's natural
 * resources, the queue length and where the HQ is. Hover shows a details panel for the relevant
 * tier and a tooltip saying what a click will do or why the button is disabled. Init must run once
 * to register the hover tracker and the click listener.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class AssetToEnqueue : MonoBehaviour
{
    public string asset;
    public int tier;
    public int maxTier;
    public TextMeshProUGUI tierText;
    public CanvasGroup canvasGroup;
    public Button thisButton;
    public bool showAbove;
    /// <summary>
    /// Result of the last queue-length test in Enabled; it starts true and keeps its old value
    /// whenever canUpdate was false during that test.
    /// </summary>
    bool queueFree = true;
    /// <summary>
    /// True when the tier is below the maximum and the province has the natural resource the asset
    /// needs.
    /// </summary>
    bool canUpdate;

    private void Start()
    {
    }

    public void Init()
    {
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);
        thisButton.onClick.AddListener(() => { Enqueue(); });
    }

    //Enqueue the asset in the queue of the province currently opened in the province panel
    public void Enqueue()
    {
        // EnqueueAsset reports success; the panel, queue and status are refreshed and the tooltip
        // hidden only when it returns true.
        if (ProvinceAccess.pa.EnqueueAsset(TacticalGUIManager.tgm.provinceGUI.provinceID, asset))
        {
            AudioController.Play("UIClick");
            TacticalGUIManager.tgm.provinceGUI.OpenPanel(TacticalGUIManager.tgm.provinceGUI.provinceID);
            TacticalGUIManager.tgm.provinceGUI.queuePanel.UpdatePanel();
            TacticalGUIManager.tgm.provinceGUI.queuePanel.UpdateQueue();
            TacticalGUIManager.tgm.provinceGUI.queuePanel.UpdateStatus();
            TacticalGUIManager.tgm.mmttp.HideTooltip();
        }
    }

    public void UpdateAsset(int tier, int maxTier)
    {
        // The tier is capped at the maximum, so tier 4 with maximum 3 shows "3/3" and disables the
        // button.
        this.tier = Mathf.Min(tier, maxTier);
        this.maxTier = maxTier;

        tierText.text = this.tier + "/" + this.maxTier;

        Enabled(this.tier < this.maxTier);
    }

    public void Enabled(bool val)
    {
        canUpdate = val;

        // Six resource-bound assets are matched by name. When the province lacks the needed
        // resource, the label becomes "0/0" and the button is disabled whatever the tier; other
        // asset names skip this check.
        if (asset == "Pastures")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasGreenland)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }
        else if (asset == "Hunter's Lodge")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasForests)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }
        else if (asset == "Logging Camp")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasForests)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }
        else if (asset == "Fisherman")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasWaterBodies)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }
        else if (asset == "Quarry")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasStones)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }
        else if (asset == "Iron Mine")
        {
            if (!GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasOreDeposits)
            {
                tierText.text = "0/0";
                canUpdate = false;
            }
        }

        // Because of short-circuit evaluation, queueFree is reassigned only when canUpdate is
        // true. The button is usable only with fewer than five queued entries and the HQ in this
        // province; otherwise it is dimmed to half alpha.
        if (canUpdate && (queueFree = ProvinceAccess.pa.CurrentQueue(TacticalGUIManager.tgm.provinceGUI.provinceID) < 5) 
            && ProvinceAccess.pa.HasHQ(TacticalGUIManager.tgm.provinceGUI.provinceID))
        {
            canvasGroup.alpha = 1f;
            thisButton.interactable = true;
        }
        else
        {
            canvasGroup.alpha = 0.5f;
            thisButton.interactable = false;
        }
            
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // Without the HQ in the province, only the general restriction tooltip appears and no
        // asset details are shown.
        if (ProvinceAccess.pa.HasHQ(TacticalGUIManager.tgm.provinceGUI.provinceID))
        {
            if (canUpdate)
            {
                // An upgradable asset shows details for its current tier value. The tooltip says
                // whether the queue is full, whether nothing is under construction yet, or whether
                // the asset will wait in the queue.
                TacticalGUIManager.tgm.provinceGUI.queuePanel.ShowAssetPanel(showAbove, GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).AssetFromClass(TacticalMapManager.tmm.am.assets[asset], tier));
                if (!queueFree)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Building queue already full: 55");
                else
                {
                    if (ProvinceAccess.pa.BeingBuilt(TacticalGUIManager.tgm.provinceGUI.provinceID) == null)
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Start building.");
                    else
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Enqueue building.");
                }
            }
            else
            {
                // A disabled asset at tier 0 shows tier 0; otherwise it shows tier - 1, and an
                // out-of-range lookup is logged instead of thrown.
                if(tier == 0)
                    TacticalGUIManager.tgm.provinceGUI.queuePanel.ShowAssetPanel(showAbove, GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).AssetFromClass(TacticalMapManager.tmm.am.assets[asset], tier));
                else
                {
                    try
                    {
                        TacticalGUIManager.tgm.provinceGUI.queuePanel.ShowAssetPanel(showAbove, GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).AssetFromClass(TacticalMapManager.tmm.am.assets[asset], tier - 1));
                    }
                    catch(System.IndexOutOfRangeException)
                    {
                        Debug.Log(asset + " - " + (tier - 1));
                    }
                }

                // These checks match those in Enabled, so a disabled asset whose resource is
                // present falls through to the maximum-tier message.
                if (asset == "Pastures" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasGreenland)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Pastures can only be built in provinces with the Grassland natural resource.");
                else if (asset == "Hunter's Lodge" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasForests)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Hunter's Lodge can only be built in provinces with the Forests natural resource.");
                else if (asset == "Logging Camp" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasForests)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Logging Camp can only be built in provinces with the Forests natural resource.");
                else if (asset == "Fisherman" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasWaterBodies)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Fisherman can only be built in provinces with the Water Bodies natural resource.");
                else if (asset == "Quarry" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasStones)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Quarry can only be built in provinces with the Rocks natural resource.");
                else if (asset == "Iron Mine" && !GameDataManager._gm.GetProvince(TacticalGUIManager.tgm.provinceGUI.provinceID).hasOreDeposits)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The Iron Mine can only be built in provinces with the Ore Deposits natural resource.");
                else TacticalGUIManager.tgm.mmttp.SetTooltip("Maximum building tier reached.");
            }
        }
        else TacticalGUIManager.tgm.mmttp.SetTooltip("You can only give direct building orders in the province where you currently stationed your Headquarters");
    }

    /// <summary>
    /// Closes both the details panel and the tooltip opened on enter.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.provinceGUI.queuePanel.HideAssetPanel();
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
