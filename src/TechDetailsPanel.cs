/*
 * Drives the detail panel for one technology of the tech tree. OpenPanel fills its texts and icons
 * from TechnologyManager data and chooses whether the research button or a status line is shown.
 * AddTechToResearch either starts the research, enqueues it or, in arcade mode, sets it directly.
 * ClosePanel hides the panel together with the dark overlay and the tooltip. Setup is deferred to
 * ResearchScriptsManager's OnStart event, which wires the buttons and hover trackers and hides the
 * panel. The ID field set by OpenPanel, and the cached thisTech, are the state the click and hover
 * handlers share.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

//Serve alla gestire il pannello di dettaglio con descrizione della specifica tecnologia. Vengono associate due funzioni ai pulsanti di questo pannello (Start).
//Aggiunge un eventuale comportamento di chiusura riferito al pannello background oscurato dal dark panel.
public class TechDetailsPanel : MonoBehaviour {

    public GameObject panel;
    /// <summary>
    /// Cached entry of the tech last opened; OnPointerEnter reads its techClass, so it stays null
    /// until OpenPanel has run once.
    /// </summary>
    Technology thisTech;
    public Button infoButton;
    public Button researchButton;
    public Button closeButton;
    public TextMeshProUGUI status;
    public TextMeshProUGUI techName;
    public TextMeshProUGUI techDescription;
    public TextMeshProUGUI researchValue;
    public TextMeshProUGUI researchCost;
    public Image techImage;
    public Image skillLevel;
    public Image researchIcon;
    public Image benefitIcon;

    /// <summary>
    /// Key of the technology currently shown. The research button lambda reads this field at click
    /// time rather than capturing a value during setup, so it always acts on the tech last passed
    /// to OpenPanel.
    /// </summary>
    public string ID;

    private void Start(){

        // Nothing is wired here; all setup waits until the shared OnStart event invokes
        // ManagedStart.
        ResearchScriptsManager._rsm.OnStart += ManagedStart;

    }

    //assegnazione dei comportamenti ai bottoni
    void ManagedStart(){
        // Listeners are only added, never removed, so each invocation of ManagedStart stacks
        // another copy of both click handlers.
        closeButton.onClick.AddListener(() => { ClosePanel(); });
        researchButton.onClick.AddListener(() => { AddTechToResearch(ID); });

        //assegnazione comportamenti al mouse
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);
        // Every tracked object shares the same two handlers, and OnPointerEnter tells them apart
        // only by GameObject name, so renaming one in the scene silently drops its tooltip.
        MouserPointerHandler.mph.AddMouseTracker(researchButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(benefitIcon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(researchIcon.gameObject, OnPointerEnter, OnPointerExit);

        // The panel starts at world origin and hidden until OpenPanel shows it.
        panel.transform.position = Vector2.zero;
        panel.SetActive(false);

    }

    //viene aperta la descrizione della tecnologia. Viene impedito che sia possibile ricercare più di una tecnologia in contemporanea oppure se la tecnologia è già stata ricercata. Vengono assegnati graficamente i valori del testo e delle figure all'interno del pannello di descrizione.
    public void OpenPanel(string ID) {

        // Stored first so that the research button lambda and the SkillLevel tooltip refer to this
        // tech.
        this.ID = ID;

        AudioController.Play("GenericReport");

        // The checks run in priority order and the first match wins: missing requisites, then
        // current research, then queued, then researched. Each blocking case hides the research
        // button and shows a translated status line in its place; the button is shown only when
        // none applies.
        if (TechnologyManager.techCtrl != null){
            //se la tecnologia non ha le dipendenze tecnologiche necessarie
            if (TechnologyManager.techCtrl.HasRequisites(ID) == false){
                researchButton.gameObject.SetActive(false);
                status.gameObject.SetActive(true);
                status.text = I2.Loc.LocalizationManager.GetTranslation("Requirements not fullfilled.");
                //se la tecnologia è in ricerca
            }
            else if (ID == TechnologyManager.techCtrl.CurrentResearch()){
                researchButton.gameObject.SetActive(false);
                status.gameObject.SetActive(true);
                status.text = I2.Loc.LocalizationManager.GetTranslation("Currently researching...");
            }
            else if (GameDataManager._gm.data.researchQueue.Contains(ID)){
                researchButton.gameObject.SetActive(false);
                status.gameObject.SetActive(true);
                status.text = I2.Loc.LocalizationManager.GetTranslation("Enqueued");
                //se la tecnologia è già stata ricercata
            }
            else if (TechnologyManager.techCtrl.IsResearched(ID)){
                // A researched tech without levels is finished, while a levelled one stays
                // researchable until CurrentTowerAbilityLevel reaches 3; for example, at level 2
                // the last branch re-enables the button.
                if(TechnologyManager.techCtrl.allTechs[ID].hasLevels == false){
                    researchButton.gameObject.SetActive(false);
                    status.gameObject.SetActive(true);
                    status.text = I2.Loc.LocalizationManager.GetTranslation("Already researched");
                }else if(TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ID)>=3){
                    researchButton.gameObject.SetActive(false);
                    status.gameObject.SetActive(true);
                    status.text = I2.Loc.LocalizationManager.GetTranslation("Already researched");
                }else{
                    status.gameObject.SetActive(false);
                    researchButton.gameObject.SetActive(true);
                }
            }
            else{
                status.gameObject.SetActive(false);
                researchButton.gameObject.SetActive(true);
            }
        }

        // From here on the tech is read from allTechs, and its sprite comes from the TechElement
        // registered under allTechElements[category][ID]. OpenPanel therefore needs that element's
        // ManagedAwake to have run; a missing key throws KeyNotFoundException.
        thisTech = TechnologyManager.techCtrl.allTechs[ID];
        techImage.sprite = TechTreeUIManager._ttUI.allTechElements[TechnologyManager.techCtrl.allTechs[ID].category][ID].thisButton.image.sprite;
        techName.text = I2.Loc.LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName);
        // The #A placeholder in the translated description is replaced with the translated tech
        // name.
        techDescription.text = I2.Loc.LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].description).Replace("#A",
                               I2.Loc.LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName));
        // Levelled techs show the first entry of rpCosts whatever level has been reached; the
        // others show their single rpCost.
        if(thisTech.hasLevels){
            researchCost.text = TechnologyManager.techCtrl.allTechs[ID].rpCosts[0].ToString();
        }else{
            researchCost.text = TechnologyManager.techCtrl.allTechs[ID].rpCost.ToString();
        }
        //La tecnologia fornisce un beneficio
        if (TechnologyManager.techCtrl.allTechs[ID].value != -100){
            infoButton.gameObject.SetActive(false);
            benefitIcon.enabled = true;
            //viene assegnato il simbolo giusto come beneficio all'icona apposita
            benefitIcon.sprite = TechTreeUIManager._ttUI.icons[TechnologyManager.techCtrl.allTechs[ID].techClass];
            //vengono assegnati i numeri ai dati di tecnologia
            if (TechnologyManager.techCtrl.allTechs[ID].value < 1 && TechnologyManager.techCtrl.allTechs[ID].value > -1){
                // Values strictly between -1 and 1 are fractions shown as percentages: 0.15 gives
                // RoundToInt(15) and "+15%", -0.2 gives "-20%", and 0 gives "+0%". Values outside
                // that range, including exactly 1 or -1, are printed as they are, so 2 gives "+2".
                // Negatives carry their own minus sign, so only non-negative values get a '+'.
                if(TechnologyManager.techCtrl.allTechs[ID].value<0){
                    researchValue.text = Mathf.RoundToInt(TechnologyManager.techCtrl.allTechs[ID].value * 100).ToString() + "%";
                }else{
                    researchValue.text = "+" + Mathf.RoundToInt(TechnologyManager.techCtrl.allTechs[ID].value * 100).ToString() + "%";
                }
            }
            else{
                if (TechnologyManager.techCtrl.allTechs[ID].value < 0)
                    researchValue.text = TechnologyManager.techCtrl.allTechs[ID].value.ToString();
                else
                    researchValue.text = "+" + TechnologyManager.techCtrl.allTechs[ID].value.ToString();
            }
        }
        //la tecnologia fornisce uno sblocco
        else{
            // The info button is hidden on both branches, so OpenPanel never leaves it visible.
            benefitIcon.enabled = false;
            infoButton.gameObject.SetActive(false);
            //allora viene assegnata la stringa di sblocco
            researchValue.text = I2.Loc.LocalizationManager.GetTranslation("Unlock #A").Replace("#A", I2.Loc.LocalizationManager.GetTranslation(TechnologyManager.techCtrl.allTechs[ID].techName));
        }
        panel.SetActive(true);

    }

    /// <summary>
    /// Also closes the tech tree's dark overlay and hides the tooltip, so neither outlives the
    /// panel.
    /// </summary>
    public void ClosePanel(){
        //spegne il pannello oscurante
        TechTreeUIManager._ttUI.darkPanel.Close();
        TechTreeUIManager._ttUI.ttp.HideTooltip();
        panel.SetActive(false);
    }
    //se non viene effettuata alcuna ricerca in quel momento, allora viene iniziata la ricerca della tecnologia. In ogni caso viene chiuso il pannello descrittivo una volta aggiunte nell'elenco queue la ricerca (a meno che sia già in ricerca quella specifica tecnologia).
    public void AddTechToResearch(string ID){
        AudioController.Play("UIClick");
        // Outside arcade mode a new tech either starts at once or joins the queue only while the
        // queue holds fewer than 5 entries. With 5 already queued, nothing is added. Arcade mode
        // skips both checks and sets the tech directly.
        if (ArcadeManager._manager == null){
            if (TechnologyManager.techCtrl.CurrentResearch() == ""){
                // techElements is filled by each TechElement's ManagedStart, so the ID must
                // already be registered there. UpdateHalo(true) gives the element the same
                // translucent dark halo used for queued techs.
                TechTreeUIManager._ttUI.techElements[ID].UpdateHalo(true);
                TechTreeUIManager._ttUI.SetTechForResearch(ID);
                TechTreeUIManager._ttUI.ttp.HideTooltip();
            }
            else if (GameDataManager._gm.data.researchQueue.Count < 5){
                ResearchQueueManager._rqm.AddResearchToQueue(ID);
            }
        }else{
            //se la ricerca è arcade non c'è un vero e proprio limite di tecnologie max che si possono avere in ricerca
            TechTreeUIManager._ttUI.SetTechForResearch(ID);
            TechTreeUIManager._ttUI.ttp.HideTooltip();
        }

        // Runs on every path, including a full queue where nothing was added.
        ClosePanel();
    }

    public void OnPointerEnter(GameObject hovered){
        switch (hovered.name){
            case "Benefit":
                // The benefit tooltip appears only when OpenPanel enabled the icon, that is, for
                // techs with a numeric value. techClass is mapped to a fixed label, and a class
                // matching no case leaves the label at its initial value.
                if (benefitIcon.enabled == true){
                    string translatedString = "";
                    switch (thisTech.techClass){
                        case "damage":
                            translatedString = "Towers Damage";
                            break;
                        case "range":
                            translatedString = "Towers Range";
                            break;
                        case "firerate":
                            translatedString = "Towers Fire rate";
                            break;
                        case "towerArmor":
                            translatedString = "Towers Armor";
                            break;
                        case "towerHealth":
                            translatedString = "Towers Health";
                            break;
                        case "towerBuildingCosts":
                            translatedString = "Towers Building Cost";
                            break;
                        case "soldiersDamage":
                            translatedString = "Soldiers Damage";
                            break;
                        case "menHealth":
                            translatedString = "Soldiers and Builders Health";
                            break;
                        case "speed":
                            translatedString = "Soldiers and Builders Speed";
                            break;
                        case "buildingSpeed":
                            translatedString = "Building Speed";
                            break;
                        case "resourcesTimerUpgrades":
                            translatedString = "Resources Production Timer";
                            break;
                        case "buildersNumber":
                            translatedString = "Available Builders";
                            break;
                        case "buildersRespawn":
                            translatedString = "Builders Respawn Time";
                            break;
                        case "woodProduction":
                            translatedString = "Wood Production";
                            break;
                        case "stoneProduction":
                            translatedString = "Stone Production";
                            break;
                        case "ironProduction":
                            translatedString = "Iron Production";
                            break;
                        case "castleHealth":
                            translatedString = "Castle Health";
                            break;
                        case "buildingsBuildingCosts":
                            translatedString = "Buildings Cost";
                            break;
                        case "maxBarracks":
                            translatedString = "Maximum Barracks Number";
                            break;
                        case "castleArmor":
                            translatedString = "Castle Armor";
                            break;
                    }
                    TechTreeUIManager._ttUI.ttp.SetTooltip(translatedString);
                }
                break;
            case "Info":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Open Encyclopedia");
                break;
            case "CloseButton":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Close");
                break;
            // Mirrors the conditions of AddTechToResearch, so the tooltip announces what a click
            // will do; the two must change together.
            case "ResearchButton":
                if (ArcadeManager._manager == null){
                    if (TechnologyManager.techCtrl.CurrentResearch() == ""){
                        TechTreeUIManager._ttUI.ttp.SetTooltip("Research this technology");
                    }
                    else{
                        if (GameDataManager._gm.data.researchQueue.Count < 5){
                            TechTreeUIManager._ttUI.ttp.SetTooltip("Add to Research Queue");
                        }
                        else{
                            TechTreeUIManager._ttUI.ttp.SetTooltip("The Research Queue is full");
                        }
                    }
                }
                else{
                    TechTreeUIManager._ttUI.ttp.SetTooltip("Research this technology");
                }
                break;
            case "ResearchPoints":
                TechTreeUIManager._ttUI.ttp.SetTooltip("Research points cost");
                break;
            case "SkillLevel":
                // Reports the level of the tech last opened, passed as the argument for the #A
                // placeholder.
                TechTreeUIManager._ttUI.ttp.SetTooltip("Currently researched level: #A", new string[]{TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ID).ToString()});
            break;
        }
    }

    /// <summary>
    /// Leaving any tracked object hides the tooltip, whichever object it was.
    /// </summary>
    public void OnPointerExit(GameObject hovered){
        TechTreeUIManager._ttUI.ttp.HideTooltip();
    }

}
