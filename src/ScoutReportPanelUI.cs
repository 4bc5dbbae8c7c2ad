/*
 * Shows a scouting report for one province and, optionally, the outcome of the scouting action
 * that produced it. Start registers the panel with TacticalGUIManager, wires its buttons,
 * registers hover tooltips, then hides the panel. OpenPanel reads the province's scoutingResults
 * and fills every field: the real value from ProvinceAccess or GameDataManager where the matching
 * flag is set, and "?" or a hidden icon otherwise. When a result message is shown, the finished
 * action is also removed from the game data, the map and its source province. Hover callbacks pick
 * tooltip text by object name, and ClosePanel or GoToProvince hide the panel and clear
 * TacticalGUIManager.scoutReportOpen.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScoutReportPanelUI : MonoBehaviour
{
    /// <summary>
    /// Value labels for the nine province stats; OpenPanel fills them in statsScouted index order,
    /// and Start registers each one's parent object for tooltips.
    /// </summary>
    public TextMeshProUGUI attack;
    public TextMeshProUGUI defense;
    public TextMeshProUGUI espionage;
    public TextMeshProUGUI authority;
    public TextMeshProUGUI rebelliousActivity;
    public TextMeshProUGUI happiness;
    public TextMeshProUGUI population;
    public TextMeshProUGUI food;
    public TextMeshProUGUI research;
    /// <summary>
    /// Production and loot labels in gold, wood, stone, iron order; each group of four is revealed
    /// or set to "?" as a whole.
    /// </summary>
    public TextMeshProUGUI goldProd;
    public TextMeshProUGUI woodProd;
    public TextMeshProUGUI stoneProd;
    public TextMeshProUGUI ironProd;
    public TextMeshProUGUI goldLoot;
    public TextMeshProUGUI woodLoot;
    public TextMeshProUGUI stoneLoot;
    public TextMeshProUGUI ironLoot;
    /// <summary>
    /// Resource icons are shown or hidden, never given new sprites; OnPointerEnter finds their
    /// tooltip text by GameObject name, so the scene object names must match its cases.
    /// </summary>
    public Image grassLand;
    public Image forests;
    public Image waterBodies;
    public Image stones;
    public Image oreDeposits;
    /// <summary>
    /// Shown instead of the five resource icons when resources have not been scouted.
    /// </summary>
    public Image unscoutedResources;
    public Image settlementSprite;
    public Button closeButton;
    public Button goToProvince;
    public Image scoutedStatus;
    public TextMeshProUGUI reportTitle;
    public Button nextReport;
    public Button previousReport;
    public Image ownerLogo;
    /// <summary>
    /// Dimming overlay behind the report, opened in OpenPanel and closed in ClosePanel.
    /// </summary>
    public DarkPanelManager darkPanel;    
    public Image governorIcon;

    /// <summary>
    /// Assigned in OpenPanel from the province's scoutingResults; OnPointerEnter reads
    /// settlementScouted from it for the owner tooltip.
    /// </summary>
    public ScoutingResults provinceData;
    /// <summary>
    /// Province shown by the current report; used by the owner tooltip and by GoToProvince.
    /// </summary>
    private int provinceID;

    
    /// <summary>
    /// Message overlay for a scouting outcome; only OpenPanel with message set to true shows it.
    /// </summary>
    public RectTransform messagePanel;
    public Animator miniDarkPanel;
    public Button closeMessage;    
    public TextMeshProUGUI resultMessage;
    public TextMeshProUGUI provinceAffected;
    public Image effectIcon;
    public TextMeshProUGUI effect;
    /// <summary>
    /// Blood background, shown only when the scouting attempt failed.
    /// </summary>
    public Image bloodyBg;
   

    // Start is called before the first frame update
    void Start()
    {        
        // Other UI code reaches this panel through this reference. Start only runs once the object
        // is active, so the panel must begin active in the scene for this assignment to happen.
        TacticalGUIManager.tgm.scoutUI = this;
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        goToProvince.onClick.AddListener(delegate { GoToProvince(); });
        closeMessage.onClick.AddListener(delegate { CloseMessage(); });

        // Enter and exit callbacks for every tracked object. OnPointerEnter picks text by the
        // hovered object's name, and an object whose name matches no case gets no new tooltip.
        MouserPointerHandler.mph.AddMouseTracker(closeMessage.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(goToProvince.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(effectIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(ownerLogo.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(scoutedStatus.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(nextReport.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(previousReport.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(grassLand.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(forests.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(waterBodies.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(stones.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(oreDeposits.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(unscoutedResources.gameObject, OnPointerEnter, OnPointerExit);
        // The stat rows are tracked through the label's parent object, so the tooltip covers the
        // whole row rather than just the number text.
        MouserPointerHandler.mph.AddMouseTracker(attack.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(defense.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(espionage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(authority.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rebelliousActivity.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(happiness.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(population.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(food.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(research.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(governorIcon.gameObject, OnPointerEnter, OnPointerExit);


        // Sets the resting position first, then deactivates. Later OpenPanel calls only toggle
        // active state and never move the panel.
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 40);
        gameObject.SetActive(false);  

    }


 
    public void OnPointerEnter(GameObject hovered)
    {
        // Tooltips appear only when the game setting allows them, but OnPointerExit hides the
        // tooltip regardless of that setting.
        if (GameSettings.settings.GetTooltipActive())
        {
            switch (hovered.name)
            {
                case "Grasslands":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("There are grasslands in the province");
                    break;
                case "WaterBodies":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("There are water bodies in the province");
                    break;
                case "Forests":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("There are forests in the province");
                    break;
                case "Stones":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("There are stone deposits in the province");
                    break;
                case "OreDeposits":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("There are ore deposits in the province");
                    break;
                case "UnscoutedResources":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("You have no information about the natural resources of the province");
                    break;
                case "Attack":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Attack");
                    break;
                case "Defense":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Defense");
                    break;
                case "Espionage":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Espionage");
                    break;
                case "Authority":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Authority");
                    break;
                case "RebelliousActivity":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Rebellion");
                    break;
                case "Happiness":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Happiness");
                    break;
                case "Population":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Population");
                    break;
                case "Food":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Food");
                    break;
                case "Research":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Research points");
                    break;
                case "Governor":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("The province has a governor");
                    break;
                case "OwnerBubble":
                    // The owner is named only if the settlement was scouted. An owner other than
                    // rebels or Krovan matches no case, so no tooltip text is set for it.
                    if (provinceData.settlementScouted)
                    {
                        switch (ProvinceAccess.pa.GetOwner(provinceID))
                        {
                            case (int)Faction.REBELS:
                                TacticalGUIManager.tgm.mmttp.SetTooltip("Rebels");
                                break;
                            case (int)Faction.KROVAN:
                                TacticalGUIManager.tgm.mmttp.SetTooltip("Krovan");
                                break;
                        }
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("You have no information about who is in control of the province");
                    }
                    break;
                case "GoToProvince":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Go to target province");
                    break;
                case "CloseButton":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                    break;
                case "CloseNews":
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                    break;
            }
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        // Called for every tracked object, so leaving any of them clears whatever tooltip is
        // showing.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

    // Open the panel and update its info
    public void OpenPanel(int province, bool message, AttackScoutAction thisAction)
    {
        // thisAction is read only inside the message branches, so callers passing message as false
        // never touch it.
        AudioController.Play("GenericReport");
        TacticalGUIManager.tgm.scoutReportOpen = true;
        provinceID = province;
        // Stored for the hover and navigation handlers, which run after this call returns.
        provinceData = GameDataManager._gm.GetProvince(province).scoutingResults;        
        // The translated template has #A replaced by the translated province name, so word order
        // follows each language's template.
        reportTitle.text = I2.Loc.LocalizationManager.GetTranslation("Scouts report on #A").Replace("#A", I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));

        if (message)
        {
            miniDarkPanel.gameObject.SetActive(true);
            miniDarkPanel.SetBool("open", true);          
            messagePanel.gameObject.SetActive(true);
                        
            // scoutingSuccess picks the message. For 0 (failure) with percentage 20, the effect
            // text is "-20%". For 1 it is "20%". For 2 it is always "100%" and the province name
            // is put into the text. Any other value leaves the texts and blood background from the
            // previous report.
            if(thisAction.scoutingSuccess == 0)
            {
                bloodyBg.gameObject.SetActive(true);
                provinceAffected.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province));
                effect.text = "-" + thisAction.percentage.ToString() + "%";
                resultMessage.text = I2.Loc.LocalizationManager.GetTranslation("Failure! Sir, our scouts have been butchered and no new information has been made available about the province, Sir.");                
            }
            else if(thisAction.scoutingSuccess == 1)
            {
                bloodyBg.gameObject.SetActive(false);
                provinceAffected.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province));
                effect.text = thisAction.percentage.ToString() + "%";
                resultMessage.text = I2.Loc.LocalizationManager.GetTranslation("Partial success, Sir. Unfortunately our scouts were routed before gathering the full information, but still managed to come back with some data, Sir.");                
            }
            else if (thisAction.scoutingSuccess == 2)
            {
                bloodyBg.gameObject.SetActive(false);
                provinceAffected.text = I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province));
                effect.text = "100%";
                resultMessage.text = I2.Loc.LocalizationManager.GetTranslation("Brilliant success Sir! Everything there is to know about #A is on the report on your table, Sir.").Replace("#A", I2.Loc.LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province)));                
            }
        }
        else
        {
            // Without a message, both the message panel and its small dim overlay are deactivated
            // outright rather than animated closed.
            miniDarkPanel.gameObject.SetActive(false);
            messagePanel.gameObject.SetActive(false);
        }
        gameObject.SetActive(true);
        darkPanel.Open();

       
        // Index i selects the stat: 0 to 5 get a "%" suffix, 6 and 7 are plain numbers, and 8 gets
        // "/t.". Indices past 8 match no case. If the list has fewer than nine entries, the
        // remaining labels keep their previous text. For example, [true, false, ...] with attack
        // 45 gives "45%" and "?".
        for(int i = 0; i < provinceData.statsScouted.Count; i++)
        {
            switch (i)
            {
                case 0: // Attack
                    if (provinceData.statsScouted[i])
                    {
                        attack.text = ProvinceAccess.pa.GetAttack(provinceID).ToString() + "%";
                    }
                    else
                    {
                        attack.text = "?";
                    }
                    break;
                case 1: // Defense
                    if (provinceData.statsScouted[i])
                    {
                        defense.text = ProvinceAccess.pa.GetDefense(provinceID).ToString() + "%";
                    }
                    else
                    {
                        defense.text = "?";
                    }
                    break;
                case 2: // Espionage
                    if (provinceData.statsScouted[i])
                    {
                        espionage.text = ProvinceAccess.pa.GetEspionage(provinceID).ToString() + "%";
                    }
                    else
                    {
                        espionage.text = "?";
                    }
                    break;
                case 3: // Authority
                    if (provinceData.statsScouted[i])
                    {
                        authority.text = ProvinceAccess.pa.GetAuthority(provinceID).ToString() + "%";
                    }
                    else
                    {
                        authority.text = "?";
                    }
                    break;
                case 4: // Rebellious Activity
                    if (provinceData.statsScouted[i])
                    {
                        rebelliousActivity.text = ProvinceAccess.pa.GetRebelliousActivity(provinceID).ToString() + "%";
                    }
                    else
                    {
                        rebelliousActivity.text = "?";
                    }
                    break;
                case 5: // Happiness
                    if (provinceData.statsScouted[i])
                    {
                        happiness.text = ProvinceAccess.pa.GetHappiness(provinceID).ToString() + "%";
                    }
                    else
                    {
                        happiness.text = "?";
                    }
                    break;
                case 6: // Population
                    if (provinceData.statsScouted[i])
                    {
                        population.text = ProvinceAccess.pa.GetPopulation(provinceID).ToString();
                    }
                    else
                    {
                        population.text = "?";
                    }
                    break;
                case 7: // Food
                    if (provinceData.statsScouted[i])
                    {
                        food.text = ProvinceAccess.pa.GetFoodProduction(provinceID).ToString();
                    }
                    else
                    {
                        food.text = "?";
                    }
                    break;
                case 8: // Research
                    if (provinceData.statsScouted[i])
                    {
                        research.text = ProvinceAccess.pa.GetResearch(provinceID).ToString() + "/t.";
                    }
                    else
                    {
                        research.text = "?";
                    }
                    break;

            }
        }

        // Settlements scouted?
        if (provinceData.settlementScouted)
        {            
            settlementSprite.gameObject.SetActive(true);
            // Loads the settlement sprite by the path ProvinceAccess returns for the province.
            settlementSprite.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(province));
            ownerLogo.sprite = Ico._i.Faction(ProvinceAccess.pa.GetOwner(province));            
        }
        else
        {
            settlementSprite.gameObject.SetActive(false);
            // With the settlement unscouted, the logo shows the unknown faction, and the
            // settlement image is hidden instead of cleared.
            ownerLogo.sprite = Ico._i.Faction(Faction.UNKOWN);            
        }

        // Production scouted?
        if (provinceData.productionScouted)
        {
            // All four production values come from ProvinceAccess and appear together once
            // productionScouted is set.
            goldProd.text = ProvinceAccess.pa.GetGoldProduction(provinceID).ToString();
            woodProd.text = ProvinceAccess.pa.GetWoodProduction(provinceID).ToString();
            stoneProd.text = ProvinceAccess.pa.GetStoneProduction(provinceID).ToString();
            ironProd.text = ProvinceAccess.pa.GetIronProduction(provinceID).ToString();
        }
        else
        {
            goldProd.text = "?";
            woodProd.text = "?";
            stoneProd.text = "?";
            ironProd.text = "?";
        }

        // Loot scouted?
        if (provinceData.lootScouted)
        {
            // Loot(false) returns an array read as gold, wood, stone and iron at indices 0 to 3.
            int[] thisLoot = GameDataManager._gm.GetProvince(provinceID).provinceResources.Loot(false);
            goldLoot.text = thisLoot[0].ToString();
            woodLoot.text = thisLoot[1].ToString();
            stoneLoot.text = thisLoot[2].ToString();
            ironLoot.text = thisLoot[3].ToString();
        }
        else
        {
            goldLoot.text = "?";
            woodLoot.text = "?";
            stoneLoot.text = "?";
            ironLoot.text = "?";
        }

        // Resources scouted?
        if (provinceData.resourcesScouted)
        {
            // Once resources are scouted, each icon simply mirrors its flag on the province, so a
            // province with none of the five shows no resource icons at all.
            unscoutedResources.gameObject.SetActive(false);
            if (GameDataManager._gm.GetProvince(province).hasGreenland)
            {
                grassLand.gameObject.SetActive(true);
            }
            else
            {
                grassLand.gameObject.SetActive(false);
            }

            if (GameDataManager._gm.GetProvince(province).hasForests)
            {
                forests.gameObject.SetActive(true);
            }
            else
            {
                forests.gameObject.SetActive(false);
            }

            if (GameDataManager._gm.GetProvince(province).hasWaterBodies)
            {
                waterBodies.gameObject.SetActive(true);
            }
            else
            {
                waterBodies.gameObject.SetActive(false);
            }

            if (GameDataManager._gm.GetProvince(province).hasStones)
            {
                stones.gameObject.SetActive(true);
            }
            else
            {
                stones.gameObject.SetActive(false);
            }

            if (GameDataManager._gm.GetProvince(province).hasOreDeposits)
            {
                oreDeposits.gameObject.SetActive(true);
            }
            else
            {
                oreDeposits.gameObject.SetActive(false);
            }
        }
        else
        {
            // Without scouted resources every resource icon is hidden and the unscouted icon is
            // shown.
            unscoutedResources.gameObject.SetActive(true);
            grassLand.gameObject.SetActive(false);
            forests.gameObject.SetActive(false);
            waterBodies.gameObject.SetActive(false);
            stones.gameObject.SetActive(false);
            oreDeposits.gameObject.SetActive(false);
        }

        // The status icon is chosen from scoutedStatus by Ico, separately from the governor logic
        // below.
        scoutedStatus.sprite = Ico._i.ScoutedStatus(provinceData.scoutedStatus);               
        
        // The governor icon can only appear at status 2, and only when the province has a
        // governor. A status outside 0 to 2 leaves the icon as the last report set it.
        switch (provinceData.scoutedStatus)
        {
            case 0:
            case 1:
                governorIcon.gameObject.SetActive(false);
                break;
            case 2:
                if (ProvinceAccess.pa.GetGovernor(province) != null)
                {
                    governorIcon.gameObject.SetActive(true);
                }
                else
                {
                    governorIcon.gameObject.SetActive(false);
                }
                break;
        }

        // The action is removed only after the report has been filled from province data, so the
        // displayed values do not depend on the action still existing. It is cleared from the game
        // data, the map marker and the source province's action list.
        if (message)
        {
            // Remove action and marker
            GameDataManager._gm.RemoveAction(thisAction.actionID);
            TacticalMapManager.tmm.RemoveActionReady(thisAction.actionID);
            // Remove form list of actions in 'from'            
            GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);

            // If the ongoing actions UI is open, refresh
            if (TacticalGUIManager.tgm.ongoingUIOpen)
            {
                // The count is taken from the ongoing actions UI's own list; the existing comments
                // state what each branch is for.
                if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1) // Refresh items in UI if more than one
                {
                    TacticalGUIManager.tgm.ongoingUI.RefreshElements();                    
                }
                else  // Close UI, no more elements to show
                {
                    TacticalGUIManager.tgm.ongoingUI.ClosePanel();
                }
            }

            // The coroutine runs on this panel, and Unity stops coroutines on a deactivated
            // GameObject, so closing the panel before RefreshLabels ends stops it.
            StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
        }
    }

    /// <summary>
    /// Also called by GoToProvince. It deactivates the panel, hides the tooltip and dim overlay,
    /// and clears the open flag OpenPanel set.
    /// </summary>
    public void ClosePanel()
    {
        gameObject.SetActive(false);
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        darkPanel.Close();       
        TacticalGUIManager.tgm.scoutReportOpen = false;        
    }

    /// <summary>
    /// Only animates the small dim overlay closed and leaves its object active; OpenPanel
    /// deactivates it directly when the next report has no message.
    /// </summary>
    public void CloseMessage()
    {        
        messagePanel.gameObject.SetActive(false);     
        miniDarkPanel.SetBool("open", false);
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }

    /// <summary>
    /// Closes the report first, then opens the province panel for provinceID, the province from the
    /// last OpenPanel call.
    /// </summary>
    public void GoToProvince()
    {
        ClosePanel();
        TacticalGUIManager.tgm.provincePanelUI.OpenPanel(provinceID);
    }


    private void Update()
    {
        
    }
}
