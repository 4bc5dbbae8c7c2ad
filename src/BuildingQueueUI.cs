/*
 * Shows one province's building queue in a modal panel. OpenPanel stores the province ID, fills
 * the enqueue options, queue slots and production status from ProvinceAccess, then opens the dark
 * backdrop and animator. The production buttons call ToggleBuilding, which flips production and
 * redraws resources and status. Queue slots and options call ShowAssetPanel and HideAssetPanel to
 * pop a detail card above or below them; the shared open flag and a short delayed close keep the
 * card up while the pointer moves between items. Init must run once before use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class BuildingQueueUI : MonoBehaviour
{
    [Header("Manager")]
    public DarkPanelManager darkPanel;
    public Animator panelAnimator;

    public Button activateProductionButton;
    public Button deactivateProductionButton;
    /// <summary>
    /// Anchored positions for the asset detail card, chosen by the above flag in ShowAssetPanel.
    /// </summary>
    public Vector2 abovePosition = new Vector2 (0f, 25f);
    public Vector2 belowPosition = new Vector2 (0f, -256f);

    public Button closeButton;

    public TextMeshProUGUI buildingStatus;
    public TextMeshProUGUI queueStatus;
    public TextMeshProUGUI beingBuildtStatus;

    /// <summary>
    /// Filled in order by UpdateQueue with the asset under construction followed by the queued
    /// assets, so there must be enough slots for both.
    /// </summary>
    [Header("Building")]
    public List<AssetInQueue> assetsInQueue;
    /// <summary>
    /// One entry per buildable asset, refreshed by UpdatePanel with the tier to show and the
    /// maximum.
    /// </summary>
    public List<AssetToEnqueue> assetsToEnqueue;

    /// <summary>
    /// Province read by every ProvinceAccess call here; OpenPanel sets it before anything is
    /// refreshed.
    /// </summary>
    public int provinceID;
    public bool isInteractable = false;
    private bool placeInQueue = true;

    [Header("AssetPanel")]
    public Animator assetPanelAnimator;
    public RectTransform assetPanelTransform;

    public Asset asset;

    public Image assetPicture;
    public Image assetLogo;
    public TextMeshProUGUI assetNameAndTier;

    public List<Image> mods;
    public List<TextMeshProUGUI> modsValues;

    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;
    public TextMeshProUGUI turns;
    /// <summary>
    /// True while the detail card should stay shown; ShowAssetPanel sets it, HideAssetPanel clears
    /// it, and the Hide coroutine reads it after its delay.
    /// </summary>
    private bool open = false;

    private void Update()
    {
        
    }

    /// <summary>
    /// Wires the close and production buttons, initializes each child entry and registers hover
    /// tracking for tooltips; each call adds the listeners again, so it runs once.
    /// </summary>
    public void Init()
    {
        closeButton.onClick.AddListener(() =>
        {
            ClosePanel();
        });

        foreach (var asset in assetsToEnqueue)
        {
            asset.Init();
        }

        foreach (var slot in assetsInQueue)
        {
            slot.Init();
        }

        MouserPointerHandler.mph.AddMouseTracker(activateProductionButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(deactivateProductionButton.gameObject, OnPointerEnter, OnPointerExit);

        activateProductionButton.onClick.AddListener(() =>
        {
            ToggleBuilding();
        });
        deactivateProductionButton.onClick.AddListener(() =>
        {
            ToggleBuilding();
        });
    }

    /// <summary>
    /// The result of ToggleProduction picks the tooltip text for the button that UpdateStatus makes
    /// visible in place of the one clicked; then province resources and status texts are redrawn.
    /// </summary>
    public void ToggleBuilding ()
    {
        if (ProvinceAccess.pa.ToggleProduction(provinceID))
        {
            OnPointerEnter(activateProductionButton.gameObject);
        } else
        {
            OnPointerEnter(deactivateProductionButton.gameObject);
        }
        TacticalGUIManager.tgm.provinceGUI.UpdateResources();
        UpdateStatus();
    }

    public void OpenPanel (int province)
    {
        // Stored first because the three update methods below read it.
        provinceID = province;
        isInteractable = ProvinceAccess.pa.HasHQ(province);
        UpdatePanel();
        UpdateQueue();
        UpdateStatus();

        AudioController.Play("BattleReport");
        darkPanel.Open();
        panelAnimator.SetBool("open", true);
    }

    public void ClosePanel()
    {
        AudioController.Play("UIClick");
        AudioController.Play("BattleReport");

        darkPanel.Close();
        panelAnimator.SetBool("open", false);
    }

    /// <summary>
    /// Each option gets the higher of the current tier and the highest tier already queued, so
    /// current tier 2 with tier 3 queued shows 3; the second value from GetAssetCurrentAndMax is
    /// passed as the maximum.
    /// </summary>
    public void UpdatePanel ()
    {
        foreach (var asset in assetsToEnqueue)
        {
            KeyValuePair<int, int> current = ProvinceAccess.pa.GetAssetCurrentAndMax(provinceID, asset.asset);
            asset.UpdateAsset(Mathf.Max(ProvinceAccess.pa.MaxTierInQueue(provinceID, asset.asset), current.Key), current.Value);
        }
    }

    public void UpdateStatus()
    {
        // A suspended province shows only the activate button; otherwise the deactivate button
        // shows with the name and tier of the asset being built, or "-" when none is. The queue
        // count is written in both cases.
        Asset current = ProvinceAccess.pa.BeingBuilt(provinceID);
        if (ProvinceAccess.pa.ProductionStopped(provinceID))
        {
            beingBuildtStatus.text = LocalizationManager.GetTranslation("Production: Suspended");
            buildingStatus.text = LocalizationManager.GetTranslation("Production: Suspended");
            deactivateProductionButton.gameObject.SetActive(false);
            activateProductionButton.gameObject.SetActive(true);
        } else
        {
            if (current != null)
            {
                beingBuildtStatus.text = LocalizationManager.GetTranslation("#A, Tier #B").Replace("#A", LocalizationManager.GetTranslation(current.name)).Replace("#B", current.tier.ToString());
            } else
            {
                beingBuildtStatus.text = "-";
            }
            buildingStatus.text = LocalizationManager.GetTranslation("Production: Active");
            deactivateProductionButton.gameObject.SetActive(true);
            activateProductionButton.gameObject.SetActive(false);
        }
        queueStatus.text = ProvinceAccess.pa.BuildingQueue(provinceID).Count + "/5";
    }

    /// <summary>
    /// Every slot is cleared first so slots left from a longer earlier queue stay hidden. The asset
    /// being built takes slot 0 with the current flag set and index -1; queued assets follow with
    /// indices from 0, so one being built and two queued fill slots 0, 1, 2 with indices -1, 0, 1.
    /// </summary>
    public void UpdateQueue ()
    {
        foreach (var asset in assetsInQueue)
        {
            asset.Deactivate();
        }

        int placedIndex = 0;
        int index = -1;

        // Activating active asset (being constructed)
        if (ProvinceAccess.pa.BeingBuilt(provinceID) != null)
        {
            Asset current = ProvinceAccess.pa.BeingBuilt(provinceID);
            assetsInQueue[placedIndex].Activate(current, current.name, current.tier, ProvinceAccess.pa.MaxTier(provinceID, current.name), true, provinceID, -1);

            placedIndex++;
        }

        // Activating enqueued assets
        foreach (var asset in ProvinceAccess.pa.BuildingQueue(provinceID))
        {
            index++;
            assetsInQueue[placedIndex].Activate(asset, asset.name, asset.tier, ProvinceAccess.pa.MaxTier(provinceID, asset.name), false, provinceID, index);
            placedIndex++;
        }
    }

    /// <summary>
    /// Loads the asset into the card before moving it; the open animation fires only when the card
    /// is not already marked open.
    /// </summary>
    public void ShowAssetPanel (bool above, Asset asset)
    {
        UpdateAssetPanelInfo(asset);
        if (above)
        {
            assetPanelTransform.anchoredPosition = abovePosition;
        } else
        {
            assetPanelTransform.anchoredPosition = belowPosition;
        }

        if (!open)
        {
            assetPanelAnimator.SetBool("open", true);
            open = true;
        }
    }

    /// <summary>
    /// Closing is deferred: if ShowAssetPanel runs within 0.3 seconds, for example on moving to a
    /// neighbouring slot, open is true again and Hide leaves the card up.
    /// </summary>
    public void HideAssetPanel()
    {
        open = false;
        StartCoroutine(Hide());
    }

    IEnumerator Hide ()
    {
        yield return new WaitForSeconds(0.3f);
        if (!open)
        {
            assetPanelAnimator.SetBool("open", false);
        }
    }

    /// <summary>
    /// All modifier icons are hidden, then one is shown per entry in asset.values, so mods and
    /// modsValues need at least that many entries.
    /// </summary>
    public void UpdateAssetPanelInfo(Asset assetToLoad)
    {
        foreach (var mod in mods)
        {
            mod.gameObject.SetActive(false);
        }

        asset = assetToLoad;

        // The sprite path is name plus "_0" plus tier, so tier 2 ends in "_02".
        assetPicture.sprite = Resources.Load<Sprite>("ProvinceAssets/" + asset.name + "_0" + asset.tier);
        assetLogo.sprite = Ico._i.provinceAssets[asset.name];
        assetNameAndTier.text = LocalizationManager.GetTranslation("#A, Tier #B").Replace("#A", LocalizationManager.GetTranslation(asset.name)).Replace("#B", asset.tier.ToString());

        gold.text = asset.goldCost.ToString();
        wood.text = asset.woodCost.ToString();
        stone.text = asset.stoneCost.ToString();
        iron.text = asset.ironCost.ToString();

        // A turn count below zero is shown as "inf.".
        int newTurns = ProvinceAccess.pa.Turns(provinceID, asset);
        if (newTurns > -1)
        {
            turns.text = newTurns.ToString();
        } else {
            turns.text = "inf.";
        }

        for (int i = 0; i < asset.values.Count; i++)
        {
            mods[i].gameObject.SetActive(true);
            // 0 to 3 use resource icons and 4 to 7 and 9 province stat icons, all shown as a
            // percentage; 11 shows a plain amount and 12 a per-turn amount. Other keys leave the
            // slot active with its previous sprite and text.
            switch (asset.values[i].Key)
            {
                case 0:
                    mods[i].sprite = Ico._i.resources["Gold"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 1:
                    mods[i].sprite = Ico._i.resources["Wood"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 2:
                    mods[i].sprite = Ico._i.resources["Stone"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 3:
                    mods[i].sprite = Ico._i.resources["Iron"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 4:
                    mods[i].sprite = Ico._i.provinceStats["Attack"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 5:
                    mods[i].sprite = Ico._i.provinceStats["Defense"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 6:
                    mods[i].sprite = Ico._i.provinceStats["Espionage"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 7:
                    mods[i].sprite = Ico._i.provinceStats["Authority"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 9:
                    mods[i].sprite = Ico._i.provinceStats["Happiness"];
                    modsValues[i].text = "+" + asset.values[i].Value + "%";
                    break;
                case 11:
                    mods[i].sprite = Ico._i.provinceStats["Food"];
                    modsValues[i].text = "+" + asset.values[i].Value;
                    break;
                case 12:
                    mods[i].sprite = Ico._i.provinceStats["Research"];
                    modsValues[i].text = "+" + asset.values[i].Value + "/t.";
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Tooltips are chosen by the hovered object's name, so renaming the ActivateBuilding or
    /// DeactivateBuilding objects stops their tooltips.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name) {
            case "ActivateBuilding":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Activate production");
                break;
            case "DeactivateBuilding":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Suspend production");
                break;
            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
