/*
 * Shows the details of one technology in a modal panel and lets the player research it. OpenPanel
 * is the entry point. It stores the ID and reads the Technology from ArcadeTechManager's allTechs.
 * From requisites, research state and level it decides whether the research button or a status
 * text is shown, then fills name, description, benefit and cost, and makes the button clickable
 * only when stored points cover the cost. Research hands the ID to TechTreeArcadeUIManager, lights
 * the matching element's halo and closes the panel. Hover handlers choose a tooltip by the hovered
 * object's name, using the tech and cost that OpenPanel stored.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

/// <summary>
/// OpenPanel must run before Research or the Benefit and ResearchButton tooltips, because they read
/// thisTech, rpCost and category, which OpenPanel sets.
/// </summary>
public class ArcadeTechDetailsPanel : MonoBehaviour
{
    // Canvas
    public GameObject panel;

    // Technology to assign info
    private Technology thisTech;

    // Buttons
    public Button infoButton;
    public Button researchButton;
    public Button closeButton;

    // Texts
    public TextMeshProUGUI status;
    public TextMeshProUGUI techName;
    public TextMeshProUGUI techDescription;
    public TextMeshProUGUI researchValue;
    public TextMeshProUGUI researchCost;

    // Images
    public Image techImage;
    public Image skillLevel;
    public Image researchIcon;
    public Image benefitIcon;

    // Needed to switch on/off the tech halo when researched
    private int category;

    /// <summary>
    /// Cost shown and checked for the open tech: rpCost for single techs, the first entry of
    /// rpCosts for levelled ones.
    /// </summary>
    private int rpCost;
    /// <summary>
    /// Set by OpenPanel; the research button's listener reads this field at click time, so it
    /// targets the tech last opened.
    /// </summary>
    public string ID;

    // Start is called before the first frame update
    void Start()
    {
        closeButton.onClick.AddListener(() => ClosePanel());
        // The lambda reads the ID field when clicked, not when Start runs, so this one listener
        // serves every tech opened later.
        researchButton.onClick.AddListener(() => Research(ID));

        // Hover on each tracked object goes to OnPointerEnter, which branches on the object's
        // name, so a tracked object only gets a tooltip if its name matches one of those cases.
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(benefitIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchIcon.gameObject, OnPointerEnter, OnPointerExit);

        // Centres the panel and keeps it hidden until OpenPanel activates it.
        panel.GetComponent<RectTransform>().localPosition = Vector2.zero;
        panel.SetActive(false);
    }

    /// <summary>
    /// Called through TechTreeArcadeUIManager.OpenTechDetails, which also opens the dark panel that
    /// ClosePanel later closes.
    /// </summary>
    public void OpenPanel(string ID)
    {  
        this.ID = ID;
        AudioController.Play("GenericReport");
        // When the manager is missing, the button and status text keep whatever state the
        // previously opened tech left.
        if (ArcadeTechManager._atm != null)
        {
            // Unmet requisites take precedence over research state: the button is hidden and the
            // status explains why.
            if (!ArcadeTechManager._atm.HasRequisites(ID))
            {
                researchButton.gameObject.SetActive(false);

                status.gameObject.SetActive(true);
                status.text = LocalizationManager.GetTranslation("Requirements not fullfilled.");
            }
            else if (ArcadeTechManager._atm.IsResearched(ID))
            {
                // Case alrealdy researched but with levels
                if (ArcadeTechManager._atm.allTechs[ID].hasLevels)
                {
                    // Level 3, no more upgrades
                    if (ArcadeTechManager._atm.CurrentTowerAbilityLevel(ID) >= 3)
                    {
                        // Levelled techs stop at level 3, so at 3 or more the button is hidden and
                        // the status reads as researched; below 3 the button stays available to
                        // buy the next level.
                        researchButton.gameObject.SetActive(false);

                        status.gameObject.SetActive(true);
                        status.text = LocalizationManager.GetTranslation("Already researched");
                    }
                    else
                    {
                        status.gameObject.SetActive(false);
                        researchButton.gameObject.SetActive(true);
                    }
                }
                // Case alrealdy researched without level
                else
                {
                    researchButton.gameObject.SetActive(false);

                    status.gameObject.SetActive(true);
                    status.text = LocalizationManager.GetTranslation("Already researched");
                }                
            }
            else
            {
                // Requisites met and not yet researched: research is offered.
                status.gameObject.SetActive(false);
                researchButton.gameObject.SetActive(true);
            }
        }

        // The image is copied from the tree element's button, so the element must already be
        // registered in allTechElements under its category, or the lookup throws.
        thisTech = ArcadeTechManager._atm.allTechs[ID];

        techImage.sprite = TechTreeArcadeUIManager._ttUI.allTechElements[ArcadeTechManager._atm.allTechs[ID].category][ID].thisButton.image.sprite;
        techName.text = LocalizationManager.GetTranslation(ArcadeTechManager._atm.allTechs[ID].techName);
        // The '#A' placeholder in the translated description is replaced with the translated tech
        // name.
        techDescription.text = LocalizationManager.GetTranslation(ArcadeTechManager._atm.allTechs[ID].description).Replace("#A", LocalizationManager.GetTranslation(ArcadeTechManager._atm.allTechs[ID].techName));

        if (thisTech.hasLevels)
        {
            // Levelled techs show rpCosts[0], the first entry, regardless of the level already
            // researched.
            rpCost = ArcadeTechManager._atm.allTechs[ID].rpCosts[0];
            researchCost.text = rpCost.ToString();
        }
        else
        {
            rpCost = ArcadeTechManager._atm.allTechs[ID].rpCost;
            researchCost.text = rpCost.ToString();
        }

        category = ArcadeTechManager._atm.allTechs[ID].category;
        if (ArcadeTechManager._atm.allTechs[ID].value != -100) // There is an actual benefit on the tower stat
        {
            infoButton.gameObject.SetActive(false);
            // The icon is looked up by techClass in the UI manager's icons, so every class that
            // has a value needs an entry there.
            benefitIcon.enabled = true;
            
            // Icon
            benefitIcon.sprite = TechTreeArcadeUIManager._ttUI.icons[ArcadeTechManager._atm.allTechs[ID].techClass];

            // Value
            if (ArcadeTechManager._atm.allTechs[ID].value < 1 && ArcadeTechManager._atm.allTechs[ID].value > -1)
            {
                // Values strictly between -1 and 1 are fractions shown as whole percentages: 0.15
                // gives "+15%", and -0.1 gives "-10%" with the minus coming from the number
                // itself.
                if (ArcadeTechManager._atm.allTechs[ID].value < 0)
                {
                    researchValue.text = Mathf.RoundToInt(ArcadeTechManager._atm.allTechs[ID].value * 100f) + "%";
                }
                else
                {
                    researchValue.text = "+" + Mathf.RoundToInt(ArcadeTechManager._atm.allTechs[ID].value * 100) + "%";
                }
            }
            else
            {
                // Values of magnitude 1 or more are printed as they are, with a sign: 2 gives "+2"
                // and -3 gives "-3"; exactly 1 falls here and shows "+1".
                if (ArcadeTechManager._atm.allTechs[ID].value < 0)
                {
                    researchValue.text = ArcadeTechManager._atm.allTechs[ID].value.ToString();
                }
                else
                {
                    researchValue.text = "+" + ArcadeTechManager._atm.allTechs[ID].value.ToString();
                }
            }
        }
        else
        {
            // Techs without a stat bonus show an "Unlock" line naming the tech instead of a
            // number; the info button is hidden in both branches.
            benefitIcon.enabled = false;
            infoButton.gameObject.SetActive(false);

            researchValue.text = LocalizationManager.GetTranslation("Unlock #A").Replace("#A", LocalizationManager.GetTranslation(ArcadeTechManager._atm.allTechs[ID].techName));
        }

        // Check research points
        if (ArcadeTechManager._atm.ResearchPointsStorage() >= rpCost)
        {
            // The button is clickable only when stored points reach the cost shown; for example, 2
            // stored against a cost of 3 leaves it visible but disabled.
            researchButton.interactable = true;
        }
        else
        {
            researchButton.interactable = false;
        }

        // Activated last, so the panel appears already filled.
        panel.SetActive(true);
    }

    /// <summary>
    /// Closes the dark panel opened by OpenTechDetails and hides any tooltip left by a hovered
    /// button before hiding the panel.
    /// </summary>
    public void ClosePanel()
    {
        TechTreeArcadeUIManager._ttUI.darkPanel.Close();
        TechTreeArcadeUIManager._ttUI.ttp.HideTooltip();
        panel.SetActive(false);
    }

    /// <summary>
    /// Research is delegated to TechTreeArcadeUIManager, which calls the tech manager and refreshes
    /// the points counter; the halo is then lit on the element found through the category stored by
    /// OpenPanel.
    /// </summary>
    public void Research(string ID)
    {
        AudioController.Play("UIClick");
        TechTreeArcadeUIManager._ttUI.ResearchTech(ID);
        TechTreeArcadeUIManager._ttUI.allTechElements[category][ID].ActivateHalo();
        ClosePanel();
    }

    /// <summary>
    /// Branches on the hovered GameObject's name, not on which field it was tracked through.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Benefit":
                // When the tech has no stat bonus the icon is disabled, and no tooltip is set.
                if (benefitIcon.enabled)
                {
                    string tooltip = "";
                    // Maps techClass to a tooltip text; a class not listed here keeps the initial
                    // empty text.
                    switch (thisTech.techClass)
                    {
                        case "damage":
                            tooltip = "Towers Damage";
                            break;
                        case "range":
                            tooltip = "Towers Range";
                            break;
                        case "firerate":
                            tooltip = "Towers Fire rate";
                            break;
                        case "towerArmor":
                            tooltip = "Towers Armor";
                            break;
                        case "towerHealth":
                            tooltip = "Towers Health";
                            break;
                        case "towerBuildingCosts":
                            tooltip = "Towers Building Cost";
                            break;
                        case "soldiersDamage":
                            tooltip = "Soldiers Damage";
                            break;
                        case "menHealth":
                            tooltip = "Soldiers and Builders Health";
                            break;
                        case "speed":
                            tooltip = "Soldiers and Builders Speed";
                            break;
                        case "buildingSpeed":
                            tooltip = "Building Speed";
                            break;
                        case "resourcesTimerUpgrades":
                            tooltip = "Resources Production Timer";
                            break;
                        case "buildersNumber":
                            tooltip = "Available Builders";
                            break;
                        case "buildersRespawn":
                            tooltip = "Builders Respawn Time";
                            break;
                        case "woodProduction":
                            tooltip = "Wood Production";
                            break;
                        case "stoneProduction":
                            tooltip = "Stone Production";
                            break;
                        case "ironProduction":
                            tooltip = "Iron Production";
                            break;
                        case "castleHealth":
                            tooltip = "Castle Health";
                            break;
                        case "buildingsBuildingCosts":
                            tooltip = "Buildings Cost";
                            break;
                        case "maxBarracks":
                            tooltip = "Maximum Barracks Number";
                            break;
                        case "castleArmor":
                            tooltip = "Castle Armor";
                            break;
                    }
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip(tooltip);
                }
                break;
            case "Info":
                TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Open Encyclopedia");
                break;
            case "CloseButton":
                TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Close");
                break;
            case "ResearchButton":              
                // Points are checked again at hover time, so the tooltip matches the current
                // storage rather than the state when the panel opened.
                if(ArcadeTechManager._atm.ResearchPointsStorage() >= rpCost)
                {
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Research this technology");
                }
                else
                {
                    TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Not enough research points");
                }
                break;
            case "ResearchPoints":
                TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Research points cost");
                break;
            case "SkillLevel":
                // The current level is passed as a separate argument next to the text that holds
                // the '#A' placeholder.
                TechTreeArcadeUIManager._ttUI.ttp.SetTooltip("Currently researched level: #A", new string[] { ArcadeTechManager._atm.CurrentTowerAbilityLevel(ID).ToString() });
                break;
        }
    }
    public void OnPointerExit(GameObject hovered)
    {
        // Leaving any tracked object hides the tooltip, whichever object it was.
        TechTreeArcadeUIManager._ttUI.ttp.HideTooltip();
    }
}
