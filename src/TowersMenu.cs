/*
 * Runs a four-slot tower build menu for the Scouts, Guards, Catapult and Shrine towers. Each slot
 * has a build button that starts placing its tower and an info button that opens that tower's
 * encyclopedia entry. Init must run once to attach the click and hover handlers, and OpenMenu and
 * CloseMenu toggle the GameObject and isOpen. UpdateBuildability recolours and enables the slots
 * from MapManager's resource check and the unlock state. The unlock state comes from
 * TechnologyManager.techCtrl when it exists and from ArcadeTechManager._atm otherwise. The hover
 * handlers show tower or plain tooltips and clear the cost preview held by ResourcesPanelUI.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class TowersMenu : MonoBehaviour
{
    public Button towers0;
    public Button towers1;
    public Button towers2;
    public Button towers3;

    public Button infoT0;
    public Button infoT1;
    public Button infoT2;
    public Button infoT3;

    /// <summary>
    /// Tracks whether OpenMenu or CloseMenu ran last, and is set after the GameObject's active
    /// state changes.
    /// </summary>
    public bool isOpen;

    public void Init()
    {
        // Each lambda captures a fixed tower name. These strings are passed to MapManager, the
        // tech managers and towerStatistics, so they must match the names those use.
        towers0.onClick.AddListener(() => { StartBuilding("Scouts");});
        towers1.onClick.AddListener(() => { StartBuilding("Guards"); });
        towers2.onClick.AddListener(() => { StartBuilding("Catapult"); });
        towers3.onClick.AddListener(() => { StartBuilding("Shrine"); });
        infoT0.onClick.AddListener(() => { OpenEncyclopedia("Scouts"); });
        infoT1.onClick.AddListener(() => { OpenEncyclopedia("Guards"); });
        infoT2.onClick.AddListener(() => { OpenEncyclopedia("Catapult"); });
        infoT3.onClick.AddListener(() => { OpenEncyclopedia("Shrine"); });

        MouserPointerHandler.mph.AddMouseTracker(towers0.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(towers1.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(towers2.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(towers3.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(infoT0.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(infoT1.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(infoT2.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(infoT3.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));

        // Runs here so the slots reflect current resources and unlocks even before OpenMenu is
        // first called.
        UpdateBuildability();
        
    }

    public void OpenMenu()
    {
        this.gameObject.SetActive(true);
        // Rechecked on every open because resources or unlocks may have changed while the menu was
        // hidden.
        UpdateBuildability();
        isOpen = true;
    }

    public void CloseMenu()
    {
        // OnPointerExit ignores its argument, so passing null works. It clears any tooltip and
        // unused cost preview so neither stays on screen after the menu hides.
        OnPointerExit(null);
        this.gameObject.SetActive(false);
        isOpen = false;
    }

    public void StartBuilding(string tower)
    {
        AudioController.Play("UIClick");
        // Any placement already in progress, whether a tower or a resource building, is dropped
        // before the new tower placement starts, and the same happens before opening the
        // encyclopedia.
        if (MapManager.mm.buildingTower)
        {
            MouseManager.mm.DropConstruction();
        }
        if (MapManager.mm.buildingResources)
        {
            MouseManager.mm.DropBuildingConstruction();
        }
        MapManager.mm.InitTowerBuilding(tower);
        CloseMenu();
    }

    public void OpenEncyclopedia(string tower)
    {
        AudioController.Play("UIClick");
        if (MapManager.mm.buildingTower)
        {
            MouseManager.mm.DropConstruction();
        }
        if (MapManager.mm.buildingResources)
        {
            MouseManager.mm.DropBuildingConstruction();
        }
        // The tower name is used as the index into towerStatistics, so it must be present there.
        GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[tower]);
        // Hides the tooltip of the info button that was just clicked.
        OnPointerExit(null);
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // Names "0" to "3" are the build buttons and "Info0" to "Info3" are the info buttons.
        // Every case does nothing while tooltipsEnabled is off.
        switch (hovered.name)
        {
            case "0":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    // An unlocked tower gets the tower tooltip through Tttp with false as its
                    // second argument. A locked one gets a plain hint through ttp.
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Scouts") : ArcadeTechManager._atm.IsTowerUnlocked("Scouts"))
                    {
                        GUIManager.GUIMain.Tttp.SetTooltip("Scouts", false);
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                    }
                }
                break;

            case "1":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Guards") : ArcadeTechManager._atm.IsTowerUnlocked("Guards"))
                    {
                        GUIManager.GUIMain.Tttp.SetTooltip("Guards", false);
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                    }
                }
                break;

            case "2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Catapult") : ArcadeTechManager._atm.IsTowerUnlocked("Catapult"))
                    {
                        GUIManager.GUIMain.Tttp.SetTooltip("Catapult", false);
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                    }
                }
                break;

            case "3":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    // For a locked Shrine the hint depends on the mode. If ArcadeManager._manager
                    // exists, or a CampaignManager exists whose campaign is not active, the hint
                    // points to Research. In every other case, including an active campaign or
                    // neither manager present, it says religious buildings are not yet available.
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Shrine") : ArcadeTechManager._atm.IsTowerUnlocked("Shrine"))
                    {
                        GUIManager.GUIMain.Tttp.SetTooltip("Shrine", false);
                    }
                    else if (ArcadeManager._manager != null || (CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive()))
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                    }
                    else GUIManager.GUIMain.ttp.SetTooltip("Religious buildings not yet available");
                }
                break;
            case "Info0":

                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Scouts Tower");
                }
                break;

            case "Info1":

                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Guards Tower");
                }
                break;

            case "Info2":

                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Catapult Tower");
                }
                break;

            case "Info3":

                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Shrine");
                }
                break;

            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        // While a tower is being placed, its cost preview stays on the resource panel; otherwise
        // the preview is cleared. Both tooltip kinds are hidden because either one may be showing.
        if (!MapManager.mm.buildingTower)
        {
            ResourcesPanelUI._ui.CleanTempCosts();
        }
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    /// <summary>
    /// Works in two passes in a fixed order. First, each slot is white and enabled if MapManager
    /// can pay for it, and red-tinted and disabled if not. Then each locked tower is disabled,
    /// greyed and loses its info button. Because the lock pass runs second, a locked tower shows
    /// grey even when affordable. For example, Guards with enough resources but not yet researched
    /// ends up disabled and grey.
    /// </summary>
    public void UpdateBuildability()
    {
        if (MapManager.mm.CheckResources("Scouts")) 
        { 
            towers0.image.color = new Color(1f, 1f, 1f, 1f);
            // Disabling the Button component stops onClick from firing while its image stays
            // visible.
            towers0.enabled = true;
        }
        else 
        {
            towers0.image.color = new Color(0.8f, 0f, 0f, 0.8f);
            towers0.enabled = false;
        }
        if (MapManager.mm.CheckResources("Guards")) 
        { 
            towers1.image.color = new Color(1f, 1f, 1f, 1f);
            towers1.enabled = true;
        }
        else 
        { 
            towers1.image.color = new Color(0.8f, 0f, 0f, 0.8f);
            towers1.enabled = false;
        }
        if (MapManager.mm.CheckResources("Catapult")) 
        { 
            towers2.image.color = new Color(1f, 1f, 1f, 1f);
            towers2.enabled = true;
        }
        else 
        { 
            towers2.image.color = new Color(0.8f, 0f, 0f, 0.8f);
            towers2.enabled = false;
        }
        if (MapManager.mm.CheckResources("Shrine")) 
        { 
            towers3.image.color = new Color(1f, 1f, 1f, 1f);
            towers3.enabled = true;
        }
        else 
        { 
            towers3.image.color = new Color(0.8f, 0f, 0f, 0.8f);
            towers3.enabled = false;
        }

        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Scouts") : !ArcadeTechManager._atm.IsTowerUnlocked("Scouts"))
        {
            towers0.enabled = false;
            towers0.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
            infoT0.gameObject.SetActive(false);
        }
        else
        {
            // The unlocked branch only reactivates GameObjects and leaves the enabled state and
            // colour from the resource pass as they were.
            towers0.gameObject.SetActive(true);
            infoT0.gameObject.SetActive(true);
        }
        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Guards") : !ArcadeTechManager._atm.IsTowerUnlocked("Guards"))
        {
            towers1.enabled = false;
            towers1.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
            infoT1.gameObject.SetActive(false);
        }
        else
        {
            towers1.gameObject.SetActive(true);
            infoT1.gameObject.SetActive(true);
        }
        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Catapult") : !ArcadeTechManager._atm.IsTowerUnlocked("Catapult"))
        {
            towers2.enabled = false;
            towers2.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
            infoT2.gameObject.SetActive(false);
        }
        else
        {
            towers0.gameObject.SetActive(true);
            infoT2.gameObject.SetActive(true);
        }
        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Shrine") : !ArcadeTechManager._atm.IsTowerUnlocked("Shrine"))
        {
            towers3.enabled = false;
            towers3.image.color = new Color(0.4f, 0.4f, 0.4f, 0.8f);
            infoT3.gameObject.SetActive(false);
        }
        else
        {
            towers3.gameObject.SetActive(true);
            infoT3.gameObject.SetActive(true);
        }
    }
}
