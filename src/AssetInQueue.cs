/*
 * Shows one entry of a province's building queue, either the asset under construction or one still
 * waiting, and lets the player cancel it or finish it at once for resources. Init must run first
 * to hook up hover tracking and button clicks. Activate then copies in the entry's data, computes
 * the instant-buy price and decides which buttons are usable. Cancelling goes through a
 * confirmation dialog whose answer arrives in ConfirmAbort; a confirmed cancel and an instant buy
 * both end by reopening the province panel and refreshing the owning BuildingQueueUI. Hover
 * handlers fill tooltips and preview the instant-buy price as temporary costs, which the exit
 * handler resets.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AssetInQueue : MonoBehaviour
{
    public string assetName;
    public int assetTier;
    public int maxAssetTier;
    public Image assetImage;
    public Image progressBar;
    public TextMeshProUGUI tier;
    bool beingBuilt;
    public int indexInQueue;
    public int province;
    public Button cancelBuildingButton;
    public Button instantBuyButton;

    public GameObject frame;

    public BuildingQueueUI queuePanel;

    /// <summary>
    /// Instant-buy price for the asset under construction, set in Activate and reused by the hover
    /// preview, CheckResources and DoInstantBuy.
    /// </summary>
    int goldCost, woodCost, stoneCost, ironCost;

    /// <summary>
    /// Each call adds another set of trackers and click listeners, so it should run once per
    /// instance.
    /// </summary>
    public void Init()
    {
        MouserPointerHandler.mph.AddMouseTracker(assetImage.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelBuildingButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(instantBuyButton.gameObject, OnPointerEnter, OnPointerExit);

        cancelBuildingButton.onClick.AddListener(() => { CancelConstruction(); });
        instantBuyButton.onClick.AddListener(() => { DoInstantBuy(); }) ;
    }

    //Activate display of this
    public void Activate(Asset thisAsset, string asset, int tier, int maxTier, bool beingBuilt, int province, int indexInQueue)
    {
        //init values
        assetName = asset;
        assetTier = tier;
        maxAssetTier = maxTier;
        this.beingBuilt = beingBuilt;
        this.province = province;
        this.indexInQueue = indexInQueue;

        //set visuals
        assetImage.sprite = Ico._i.provinceAssets[asset];
        this.tier.text = assetTier + "/" + maxAssetTier;

        // Waiting entries hide the frame, the progress bar and the instant-buy button; only the
        // entry under construction shows them, with the bar filled from Completed().
        if (!beingBuilt)
        {
            frame.SetActive(false);
            progressBar.gameObject.SetActive(false);
            instantBuyButton.gameObject.SetActive(false);
        }
        else
        {
            frame.SetActive(true);
            progressBar.gameObject.SetActive(true);
            progressBar.fillAmount = thisAsset.Completed();
            instantBuyButton.gameObject.SetActive(true);

            // The instant-buy price is five times what is still owed of each resource: the
            // left/cost fraction times the full cost, rounded, then multiplied by 5. For example a
            // gold cost of 40 with 10 left gives 0.25, 40 × 0.25 = 10, so the price is 50 gold.
            // The figures come from the province's beingBuilt, not from the thisAsset argument.
            float goldLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.goldLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.goldCost;
            float woodLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.woodLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.woodCost;
            float stoneLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.stoneLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.stoneCost;
            float ironLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.ironLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.ironCost;

            goldCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.goldCost * goldLeft) * 5;
            woodCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.woodCost * woodLeft) * 5;
            stoneCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.stoneCost * stoneLeft) * 5;
            ironCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.ironCost * ironLeft) * 5;

            // Instant buy is enabled only if the province has not used one this turn and all four
            // prices can be paid.
            if(!CheckTurnInstabuy(province) && CheckResources())
                instantBuyButton.interactable = true;
            else instantBuyButton.interactable = false;
        }

        // Cancelling or removing is allowed only in the province that holds the player's HQ.
        if(ProvinceAccess.pa.HasHQ(province))
            cancelBuildingButton.interactable = true;
        else cancelBuildingButton.interactable = false;

        this.gameObject.SetActive(true);
    }

    //Deactivate display of this
    public void Deactivate()
    {
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens the confirmation dialog with a warning that depends on whether the asset is already
    /// under construction; the answer comes back through ConfirmAbort.
    /// </summary>
    public void CancelConstruction()
    {
        AudioController.Play("UIClick");
        
        if (beingBuilt)
            TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, the asset is currently being built. If we do cancel it, all the resources spent until now will be lost, Sir!", ConfirmAbort);
        else TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you want to remove this asset from the queue, Sir?", ConfirmAbort);
    }

    /// <summary>
    /// A running construction is aborted as a whole, while a waiting entry is removed by
    /// indexInQueue, so that index must match the province's current queue. The refresh afterwards
    /// rebuilds the entries.
    /// </summary>
    public void ConfirmAbort(bool confirm)
    {
        AudioController.Play("UIClick");

        if (confirm)
        {
            if (beingBuilt)
                ProvinceAccess.pa.AbortBuilding(province);
            else ProvinceAccess.pa.DequeueAssetAt(province, indexInQueue);

            TacticalGUIManager.tgm.provinceGUI.OpenPanel(TacticalGUIManager.tgm.provinceGUI.provinceID);
            queuePanel.UpdateQueue();
            queuePanel.UpdatePanel();
            queuePanel.UpdateStatus();
        }
    }

    /// <summary>
    /// Dispatches on the hovered object's name, so the objects registered in Init must be named
    /// "Asset", "AbortButton" and "InstantBuyButton" for a tooltip to appear.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        switch(hovered.name)
        {
            case "Asset":
                int x = ProvinceAccess.pa.TurnsInQueue(province, indexInQueue);
                
                // A negative count from TurnsInQueue means the entry will not finish and selects a
                // different tooltip; the placeholders #A onward are filled from the string array
                // in order.
                if(x > -1)
                    TacticalGUIManager.tgm.mmttp.SetTooltip("#A, Tier: #B#C Turns left: #D", new string[] { assetName, assetTier.ToString(), maxAssetTier.ToString(), x.ToString() });
                else TacticalGUIManager.tgm.mmttp.SetTooltip("#A, Tier: #B#C This asset will never be finished.", new string[] { assetName, assetTier.ToString(), maxAssetTier.ToString() });
                break;

            case "AbortButton":
                if(ProvinceAccess.pa.HasHQ(province))
                {
                    if (beingBuilt)
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Abort construction");
                    else TacticalGUIManager.tgm.mmttp.SetTooltip("Remove from queue");
                }
                else TacticalGUIManager.tgm.mmttp.SetTooltip("Only allowed if your Headquarters are in the province.");
                break;

            case "InstantBuyButton":
                {
                    if (instantBuyButton.interactable)
                    {
                        // Hovering an enabled instant-buy button previews its price as negated
                        // temporary costs, which OnPointerExit resets.
                        TacticalGUIManager.tgm.SetTempCosts(-goldCost, -woodCost, -stoneCost, -ironCost);
                        TacticalGUIManager.tgm.mmcttp.SetTooltip("Complete the asset instantly.", goldCost, woodCost, stoneCost, ironCost);
                    }
                    else if (CheckTurnInstabuy(province))
                        TacticalGUIManager.tgm.mmttp.SetTooltip("You can only buy one asset per turn in a province.");
                    else if (!CheckResources())
                        TacticalGUIManager.tgm.mmcttp.SetTooltip("You don't have enough resources to buy the asset.", goldCost, woodCost, stoneCost, ironCost);
                    break;
                }

            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        TacticalGUIManager.tgm.mmcttp.HideTooltip();
        TacticalGUIManager.tgm.ResetTempCosts();
    }

    public bool CheckTurnInstabuy(int province)
    {
        return ProvinceAccess.pa.InstantBuy(province);
    }

    public void SetTurnInstabuy(int province, bool value)
    {
        ProvinceAccess.pa.InstantBuy(province, value);
    }

    /// <summary>
    /// Tests the prices stored by the last Activate call, not freshly computed ones.
    /// </summary>
    public bool CheckResources()
    {
        if (TacticalMapManager.tmm.CheckGold(goldCost) && TacticalMapManager.tmm.CheckWood(woodCost) && TacticalMapManager.tmm.CheckStone(stoneCost) && TacticalMapManager.tmm.CheckIron(ironCost))
            return true;
        else return false;
    }

    /// <summary>
    /// Computes the same price as Activate for any province, but in locals that shadow the fields,
    /// so the stored prices stay unchanged; returns false when nothing is being built.
    /// </summary>
    public bool CheckResourcesInstabuy(int province)
    {
        if (GameDataManager._gm.GetProvince(province).beingBuilt != null)
        {
            float goldLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.goldLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.goldCost;
            float woodLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.woodLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.woodCost;
            float stoneLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.stoneLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.stoneCost;
            float ironLeft = (float)GameDataManager._gm.GetProvince(province).beingBuilt.ironLeft / (float)GameDataManager._gm.GetProvince(province).beingBuilt.ironCost;
                
            int goldCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.goldCost * goldLeft) * 5;
            int woodCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.woodCost * woodLeft) * 5;
            int stoneCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.stoneCost * stoneLeft) * 5;
            int ironCost = Mathf.RoundToInt(GameDataManager._gm.GetProvince(province).beingBuilt.ironCost * ironLeft) * 5;

            if (TacticalMapManager.tmm.CheckGold(goldCost) && TacticalMapManager.tmm.CheckWood(woodCost) && TacticalMapManager.tmm.CheckStone(stoneCost) && TacticalMapManager.tmm.CheckIron(ironCost))
                return true;
            else return false;
        }
        else return false;
    }

    /// <summary>
    /// Rechecks resources against the stored prices before acting. The province's per-turn flag is
    /// set before the asset is completed and the resources are spent; then the preview is cleared
    /// and the panels are rebuilt.
    /// </summary>
    public void DoInstantBuy()
    {
        if (GameDataManager._gm.GetProvince(province).beingBuilt != null && TacticalMapManager.tmm.CheckGold(goldCost) && TacticalMapManager.tmm.CheckWood(woodCost) && TacticalMapManager.tmm.CheckStone(stoneCost) && TacticalMapManager.tmm.CheckIron(ironCost))
        {
            AudioController.Play("UIClick");
            AudioController.Play("BuyCoins");

            ProvinceAccess.pa.InstantBuy(province, true);
            ProvinceAccess.pa.InstantBuildAsset(province);
            TacticalMapManager.tmm.SpendResources(goldCost, woodCost, stoneCost, ironCost);

            TacticalGUIManager.tgm.ResetTempCosts();
            TacticalGUIManager.tgm.provinceGUI.OpenPanel(TacticalGUIManager.tgm.provinceGUI.provinceID);
            queuePanel.UpdateQueue();
            queuePanel.UpdatePanel();
            queuePanel.UpdateStatus();
            TacticalGUIManager.tgm.mmcttp.HideTooltip();
        }
    }
}
