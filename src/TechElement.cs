/*
 * Represents one technology button in the tech tree and keeps its look in step with research
 * state. Two ResearchScriptsManager events drive it. OnElementsAwake runs ManagedAwake, which
 * decodes category, type, stat and tier from the ID's digits and registers the element in
 * allTechElements. OnStart runs ManagedStart, which registers it in techElements, sets the halo
 * and stars from TechnologyManager, and decides availability from the campaign chapter and the
 * unlocked tier. Clicks open the detail panel through TechTreeUIManager, and hovering shows a
 * tooltip chosen from available and necessaryChapterReached.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

//gestisce gli elementi della techtree, ha necessità di attivarsi per forza tramite il manager
public class TechElement : MonoBehaviour{

    /// <summary>
    /// The first four characters must be digits: "1203" gives category 1, type 2, stat 0, tier 3. A
    /// shorter ID or a non-digit character makes ManagedAwake throw.
    /// </summary>
    public string ID;
    public int category;
    public int stat;
    public int tier;
    public int type;
    public GameObject starsContainer;
    public GameObject star1;
    public GameObject star2;
    public GameObject star3;
    public Button thisButton;
    public Image buttonHalo;
    /// <summary>
    /// Overwritten in ManagedStart and read by OnPointerEnter to pick the tooltip; stays true until
    /// then.
    /// </summary>
    public bool available = true;

    public TechElement nextInLine;
    public List<TechElement> nextOnesInLine;
    public Vector3 layoutPosition;

    private bool toShow = true;
    /// <summary>
    /// Both flags are written only when CampaignManager.campaign exists. Otherwise they keep their
    /// default false while available is true.
    /// </summary>
    [HideInInspector]
    public bool necessaryChapterReached;
    [HideInInspector]
    public bool previousTierUnlockAchieved;

    // Use this for initialization
    void Start(){

        // Registration is split over two events. The per-category dictionary filled in
        // ManagedAwake is what the detail panel reads for this tech's sprite, while ManagedStart
        // fills techElements, which AddTechToResearch uses.
        ResearchScriptsManager._rsm.OnElementsAwake += ManagedAwake;
        ResearchScriptsManager._rsm.OnStart += ManagedStart;

    }
    //add itself to the technology manager dictionary and assign a button listener and mouse trackers for tooltip behaviours
    void ManagedAwake(){
        // In an active campaign, IDs listed in religiousBuildings are deactivated and never
        // registered. All other IDs, and every ID outside a campaign, go through the same
        // registration.
        if (CampaignManager.campaign != null && CampaignManager.campaign.IsCampaignActive()){
            if (TechTreeUIManager._ttUI.religiousBuildings.Contains(ID) == false){
                category = int.Parse(ID[0].ToString());
                type = int.Parse(ID[1].ToString());
                stat = int.Parse(ID[2].ToString());
                tier = int.Parse(ID[3].ToString());
                // Dictionary.Add throws on a duplicate key, so an ID must belong to one element
                // only.
                TechTreeUIManager._ttUI.allTechElements[category].Add(ID, this);
                thisButton.onClick.AddListener(() => { ClickOnTech(); });
                layoutPosition = transform.position;

                MouserPointerHandler.mph.AddMouseTracker(thisButton.gameObject, OnPointerEnter, OnPointerExit);
            }else{
                gameObject.SetActive(false);
            }
        }else{
            category = int.Parse(ID[0].ToString());
            type = int.Parse(ID[1].ToString());
            stat = int.Parse(ID[2].ToString());
            tier = int.Parse(ID[3].ToString());
            TechTreeUIManager._ttUI.allTechElements[category].Add(ID, this);
            thisButton.onClick.AddListener(() => { ClickOnTech(); });
            layoutPosition = transform.position;

            MouserPointerHandler.mph.AddMouseTracker(thisButton.gameObject, OnPointerEnter, OnPointerExit);
        }
    }

    //farà una cosa se sarà stata ricercata, una cosa se sarà disponibile e una cosa se sarà in ricerca duplicata
    void ManagedStart(){

        // Added unconditionally, so a duplicate ID throws here as well.
        TechTreeUIManager._ttUI.techElements.Add(ID, this);

        if (TechnologyManager.techCtrl != null){

            // A finished tech, meaning one without levels or one at level 3, shows an opaque white
            // halo; the tech without levels also gets a random sprite from tickedHalos. Levelled
            // techs below 3, and untouched techs, hide the halo. A queued tech shows the
            // translucent black tint that UpdateHalo(true) also applies. In arcade mode an
            // unresearched tech gets a sprite while staying hidden.
            if (TechnologyManager.techCtrl.IsResearched(ID)){
                if (TechnologyManager.techCtrl.allTechs[ID].hasLevels == false){
                    buttonHalo.sprite = TechTreeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeUIManager._ttUI.tickedHalos.Count)];
                    buttonHalo.gameObject.SetActive(true);
                    buttonHalo.color = new Color(1f, 1f, 1f, 1f);
                }else if (TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ID) == 3){
                    buttonHalo.gameObject.SetActive(true);
                    buttonHalo.color = new Color(1f, 1f, 1f, 1f);
                }else{
                    buttonHalo.gameObject.SetActive(false);
                }
            }else if(ArcadeManager._manager!=null){
                buttonHalo.gameObject.SetActive(false);
                buttonHalo.sprite = TechTreeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeUIManager._ttUI.tickedHalos.Count)];
            }else if (GameDataManager._gm.data.researchQueue.Contains(ID)){
                buttonHalo.gameObject.SetActive(true);
                buttonHalo.color = new Color(0, 0, 0, 0.4f);
                buttonHalo.sprite = TechTreeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeUIManager._ttUI.tickedHalos.Count)];
            }else{
                buttonHalo.gameObject.SetActive(false);
            }

            //abbiamo stabilito che, se la tecnologia ha dei progressi, allora volta per volta vanno illuminate le stelle interessate evidenziando il range raggiunto
            if (TechnologyManager.techCtrl.allTechs[ID].hasLevels){
                // Stars count the reached level: level 2 lights star1 and star2. Levels outside 0
                // to 3 match no case and leave the stars as they were set in the scene.
                switch (TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ID)){
                    case 0:
                        starsContainer.SetActive(false);
                        star1.gameObject.SetActive(false);
                        star2.gameObject.SetActive(false);
                        star3.gameObject.SetActive(false);
                        break;
                    case 1:
                        starsContainer.SetActive(true);
                        star1.gameObject.SetActive(true);
                        star2.gameObject.SetActive(false);
                        star3.gameObject.SetActive(false);
                        break;
                    case 2:
                        starsContainer.SetActive(true);
                        star1.gameObject.SetActive(true);
                        star2.gameObject.SetActive(true);
                        star3.gameObject.SetActive(false);
                        break;
                    case 3:
                        starsContainer.SetActive(true);
                        star1.gameObject.SetActive(true);
                        star2.gameObject.SetActive(true);
                        star3.gameObject.SetActive(true);
                        break;
                }
            }else{
                // Only this branch checks starsContainer for null, so levelled techs need every
                // star object assigned.
                if (starsContainer != null){
                    starsContainer.gameObject.SetActive(false);
                }
            }
            //imposta il fatto che la tecnologia può essere ricercata (true) oppure che c'è un capitolo della campagna che lo vieta (false)
            //viene messo in cascata con la verifica che il tier di appartenenza sia stato abilitato dalla ricerca nella categoria
            if (CampaignManager.campaign != null){
                // The chapter gate passes in three cases. In an active campaign, the unlocked
                // chapter must be at least the tier. In arcade or sandbox without a demo, it
                // always passes. In a demo with the campaign inactive, the tier must be 2 or
                // lower. Example: an active campaign at chapter 2 with a tier 3 tech fails, and
                // the button is disabled. Passing techs also need UnlockedTier(category) to be at
                // least their tier.
                if (((CampaignManager.campaign.IsCampaignActive()) && tier <=CampaignManager.campaign.UnlockedChapter()) ||
                   (GlobalGameManager._manager!=null && 
                   (GlobalGameManager._manager.isArcade || GlobalGameManager._manager.isSandbox)
                   && (DemoManager.demo==null || (DemoManager.demo!=null && !CampaignManager.campaign.IsCampaignActive() && tier <=2)))) {
                    necessaryChapterReached = true;
                    if (TechnologyManager.techCtrl.UnlockedTier(category) >= tier){
                        // Removes the material that locked techs receive.
                        thisButton.image.material = null;
                        previousTierUnlockAchieved = true;
                        available = true;
                        thisButton.enabled = true;
                    }
                    else{
                        previousTierUnlockAchieved = false;
                        available = false;
                        thisButton.enabled = false;
                        thisButton.image.material = TechTreeUIManager._ttUI.techsMaterials[1];
                        thisButton.image.color = new Color32(188, 136, 25, 255);
                    }
                }
                else{
                    necessaryChapterReached = false;
                    available = false;
                    thisButton.enabled = false;
                    thisButton.image.material = TechTreeUIManager._ttUI.techsMaterials[1];
                    thisButton.image.color = new Color32(188, 136, 25, 255);
                }
            }else{
                // Without a campaign manager every tech is clickable, but the material is not
                // reset on this path.
                available = true;
                thisButton.enabled = true;
                thisButton.image.color = Color.white;
            }
        }
    }
    //viene chiamata quando viene ricercata la tecnologia
    public void UpdateHalo(bool isInQueue){

        // true shows a translucent dark halo with a random ticked sprite; false hides the halo and
        // restores opaque white.
        if (isInQueue){
            buttonHalo.gameObject.SetActive(true);
            buttonHalo.color = new Color(0, 0, 0, 0.4f);
            buttonHalo.sprite = TechTreeUIManager._ttUI.tickedHalos[Random.Range(0, TechTreeUIManager._ttUI.tickedHalos.Count)];
        }else{
            buttonHalo.gameObject.SetActive(false);
            buttonHalo.color = new Color(1f, 1f, 1f, 1f);
        }

    }
    //chiamata quando viene premuto il tech button
    void ClickOnTech(){
        AudioController.Play("UIClick");
        TechTreeUIManager._ttUI.OpenTechDetails(ID);
    }

    public void OnPointerEnter(GameObject hovered){
        // Locked techs in arcade or sandbox always get the previous-tier message. Elsewhere
        // necessaryChapterReached chooses between the chapter message and the tier message.
        if (available){
            TechTreeUIManager._ttUI.ttp.SetTooltip(new string[] { TechnologyManager.techCtrl.allTechs[ID].techName, "(Click for details)" }, new bool[] { true, true });
        } else {
            if (GlobalGameManager._manager != null && (GlobalGameManager._manager.isArcade || GlobalGameManager._manager.isSandbox)){
                TechTreeUIManager._ttUI.ttp.SetTooltip(new string[] { TechnologyManager.techCtrl.allTechs[ID].techName, "(Unlock first the previous tier with at least two core technologies)" }, new bool[] { true, true });
            }else{
                if (necessaryChapterReached == false){
                    TechTreeUIManager._ttUI.ttp.SetTooltip(new string[] { TechnologyManager.techCtrl.allTechs[ID].techName, "(Not available in this chapter)" }, new bool[] { true, true });
                }else{
                    TechTreeUIManager._ttUI.ttp.SetTooltip(new string[] { TechnologyManager.techCtrl.allTechs[ID].techName, "(Unlock first the previous tier with at least two core technologies)" }, new bool[] { true, true });
                }
            }
        }
    }

    public void OnPointerExit(GameObject hovered){
        TechTreeUIManager._ttUI.ttp.HideTooltip();
    }

}
