/*
 * Runs a pop-up build menu for four towers and five resource buildings, with repair and close
 * buttons. Init wires each button's click to StartBuilding, StartRepairingTool or CloseMenu,
 * registers hover callbacks with MouserPointerHandler, caches the panel size and hides the panel.
 * OpenMenu later clamps the panel inside the UI camera view, shows it and calls
 * UpdateBuildability. UpdateBuildability tints and enables the buttons first by affordability and
 * then by unlock state. Hover callbacks pick a tooltip from the hovered object's name, and each
 * click ends by closing the menu or clearing the tooltips. Init is expected to run first, since
 * the click and hover wiring and the size used by RepositionMenu are set only there.
 */
using Quavirel.GUI.Mouse;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

/// <summary>
/// None of the public references are assigned in this class, so every one must be set before Init,
/// which dereferences all of them.
/// </summary>
public class DynamicBuildingMenu : MonoBehaviour
{
    /// <summary>
    /// Each buildingsN or towersN index must agree with the bN or tN GameObject name read in
    /// OnPointerEnter and with the buildingN_image or towerN_image tinted in UpdateBuildability.
    /// Swapping one reference without the others shows the wrong tooltip or tint.
    /// </summary>
    public Button buildings0;       //Lumberjack
    public Button buildings1;       //Quarry
    public Button buildings2;       //Iron Mine
    public Button buildings3;       //Barracks
    public Button buildings4;       //Builder's Tent
    public Button towers0;          //Scouts
    public Button towers1;          //Guards
    public Button towers2;          //Catapult
    public Button towers3;          //Shrine
    /// <summary>
    /// Each Image is a second graphic that UpdateBuildability tints with the same colour as the
    /// matching button's own image, so the two always change together.
    /// </summary>
    public Image tower0_image;      
    public Image tower1_image;      
    public Image tower2_image;      
    public Image tower3_image;      
    public Image building0_image;   
    public Image building1_image;   
    public Image building2_image;   
    public Image building3_image;   
    public Image building4_image;   
    public Button repairButton;
    public Button closeButton;
    /// <summary>
    /// Holds the panel's RectTransform sizeDelta, cached in Init and used by RepositionMenu as the
    /// panel's extent when clamping. It is overwritten on every Init call.
    /// </summary>
    public float width;
    public float height;

    // Info Buttons
    public Button infoTower0;
    public Button infoTower1;
    public Button infoTower2;
    public Button infoTower3;
    public Button infoBuilding0;
    public Button infoBuilding1;
    public Button infoBuilding2;
    public Button infoBuilding3;
    public Button infoBuilding4;

    public void Init()
    {
        // Each lambda fixes the item name and the flag that sends StartBuilding down the tower or
        // building path. AddListener appends, so calling Init twice would run StartBuilding twice
        // per click.
        towers0.onClick.AddListener(() => StartBuilding("Scouts", true));
        towers1.onClick.AddListener(() => StartBuilding("Guards", true));
        towers2.onClick.AddListener(() => StartBuilding("Catapult", true));
        towers3.onClick.AddListener(() => StartBuilding("Shrine", true));
        buildings0.onClick.AddListener(() => StartBuilding("Lumberjack", false));
        buildings1.onClick.AddListener(() => StartBuilding("Quarry", false));
        buildings2.onClick.AddListener(() => StartBuilding("Iron Mine", false));
        buildings3.onClick.AddListener(() => StartBuilding("Barracks", false));
        buildings4.onClick.AddListener(() => StartBuilding("Builder's Tent", false));
        closeButton.onClick.AddListener(() => CloseMenu());
        repairButton.onClick.AddListener(() => StartRepairingTool());

        //Do this at the end to avoid errors in the check methods
        MouserPointerHandler.mph.AddMouseTracker(repairButton.gameObject, OnPointerEnter, OnPointerExit);
        // The same two handlers serve every tracked button, and OnPointerEnter tells them apart
        // only by GameObject name, so a renamed button silently loses its tooltip.
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(towers0.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(towers1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(towers2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(towers3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildings0.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildings1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildings2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildings3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildings4.gameObject, OnPointerEnter, OnPointerExit);

        // Wires the nine info buttons the same way, before the panel is hidden below.
        InitInfoButtons();
        // Index 0 of sizeDelta is the x size and index 1 is the y size.
        width = this.GetComponent<RectTransform>().sizeDelta[0];
        height = this.GetComponent<RectTransform>().sizeDelta[1];
        // The panel starts hidden, and within this class only OpenMenu shows it again.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Checks if the building menu needs to be open or closed and allows to open it on a specific position.
    /// </summary>
    /// <param name="position">Vector representing the new center position of the building menu.</param>
    public void OpenMenu(Vector3 position)
    {
        // When CanSystemUnpause returns false, the call does nothing: the menu is not moved, shown
        // or refreshed.
        if (SpeedManager._sm.CanSystemUnpause())
        {
            // The panel is moved before it is shown. Button states are refreshed on every opening,
            // so affordability and unlocks reflect the moment of opening rather than the previous
            // visit.
            RepositionMenu(position);
            gameObject.SetActive(true);
            UpdateBuildability();
            // GUIManager is told last, after the panel is visible and refreshed.
            GUIManager.GUIMain.OpenBuildingMenu();
        }
    }

    /// <summary>
    /// Closes the Building Menu and hides all related tooltips.
    /// </summary>
    public void CloseMenu()
    {
        // GUIManager is told first, and then the panel and all three tooltip objects are hidden.
        // Any of the three may still be showing from a hover when a click closes the menu.
        GUIManager.GUIMain.CloseBuildingMenu();
        this.gameObject.SetActive(false);
        GUIManager.GUIMain.BCttp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    /// <summary>
    /// Reposition the dynamic building menu so that it's not shown over an invalid position.
    /// </summary>
    /// <param name="newPosition">Requested position of the spawned menu.</param>
    public void RepositionMenu(Vector3 newPosition)
    {
        // newPosition is treated as a screen position and converted to UI-camera world space.
        // Storing the result in a Vector2 drops z.
        Vector2 aux = GUIManager.GUIMain.UICamera.ScreenToWorldPoint(newPosition);
        // Each axis is clamped so the centre stays half the width or height away from the viewport
        // edges, with bottom and left taken from viewport (0,0), right from (1,0) and top from
        // (0,1). Example: with a left edge at x = -10, a right edge at x = 10 and width 4, the
        // range is [-8, 8], so a click at x = 9.5 moves to 8.
        Vector2 cout = new Vector3
            (Mathf.Clamp(aux.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).x + width / 2,
            GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(1, 0, 0)).x - width / 2),
            Mathf.Clamp(aux.y, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(0, 0, 0)).y + height / 2,
            GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(0, 1, 0)).y - height / 2));
        // Assigning the Vector2 result to transform.position sets z to 0.
        transform.position = cout;
    }

    /// <summary>
    /// Shows an specific tooltip depending on the hovered button.
    /// </summary>
    /// <param name="hovered">Hovered GameObject.</param>
    public void OnPointerEnter(GameObject hovered)
    {
        // Dispatch is purely on GameObject name, so tracked objects must be named exactly Repair,
        // Close, t0 to t3, b0 to b4, Info_t0 to Info_t3 or Info_b0 to Info_b4. Any other name
        // matches no case and shows nothing.
        string buttonName = hovered.name;

        switch (buttonName)
        {
            case "Repair":
                // Every case checks tooltipsEnabled first, so hovering has no visible effect while
                // tooltips are off.
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Repair tool");
                break;
            case "Close":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
            case "t0":
                // Tower unlocks are read from TechnologyManager.techCtrl when it exists and from
                // ArcadeTechManager._atm otherwise. An unlocked item gets the Tttp tooltip called
                // with false, and a locked one gets a plain ttp text.
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Scouts") : ArcadeTechManager._atm.IsTowerUnlocked("Scouts"))
                        GUIManager.GUIMain.Tttp.SetTooltip("Scouts", false);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "t1":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Guards") : ArcadeTechManager._atm.IsTowerUnlocked("Guards"))
                        GUIManager.GUIMain.Tttp.SetTooltip("Guards", false);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "t2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Catapult") : ArcadeTechManager._atm.IsTowerUnlocked("Catapult"))
                        GUIManager.GUIMain.Tttp.SetTooltip("Catapult", false);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                break;
            case "t3":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked("Shrine") : ArcadeTechManager._atm.IsTowerUnlocked("Shrine"))
                        GUIManager.GUIMain.Tttp.SetTooltip("Shrine", false);
                    else if (ArcadeManager._manager != null || (CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive()))
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Religious buildings not yet available");
                break;
            case "b0":
                // Building unlocks use the reverse order from towers: ArcadeTechManager._atm when
                // it exists, and TechnologyManager.techCtrl otherwise. An unlocked building gets
                // the BCttp tooltip called with true.
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsBuildingUnlocked("Lumberjack") : ArcadeTechManager._atm.IsBuildingUnlocked("Lumberjack"))
                        GUIManager.GUIMain.BCttp.SetTooltip("Lumberjack", true);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "b1":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsBuildingUnlocked("Quarry") : ArcadeTechManager._atm.IsBuildingUnlocked("Quarry"))
                        GUIManager.GUIMain.BCttp.SetTooltip("Quarry", true);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "b2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsBuildingUnlocked("Iron Mine") : ArcadeTechManager._atm.IsBuildingUnlocked("Iron Mine"))
                        GUIManager.GUIMain.BCttp.SetTooltip("Iron Mine", true);
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "b3":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsBuildingUnlocked("Barracks") : ArcadeTechManager._atm.IsBuildingUnlocked("Barracks"))
                        if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap :
                            ArcadeTechManager._atm.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap)
                            GUIManager.GUIMain.BCttp.SetTooltip("Barracks", true);
                        else
                            GUIManager.GUIMain.ttp.SetTooltip("Visit Research to build more Barracks");
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            case "b4":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    if (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.IsBuildingUnlocked("Builder's Tent") : ArcadeTechManager._atm.IsBuildingUnlocked("Builder's Tent"))
                        if (!MapManager.mm.hasBuildersTent)
                            GUIManager.GUIMain.BCttp.SetTooltip("Builder's Tent", true);
                        else
                            GUIManager.GUIMain.ttp.SetTooltip("Only one Builder's Tent allowed");
                    else
                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this building");
                break;
            // Info buttons show a fixed encyclopedia text whatever the item's unlock state.
            case "Info_t0":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Scouts Tower");
                break;
            case "Info_t1":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Guards Tower");
                break;
            case "Info_t2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Catapult Tower");
                break;
            case "Info_t3":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Shrine");
                break;
            case "Info_b0":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Lumberjack");
                break;
            case "Info_b1":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Quarry");
                break;
            case "Info_b2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Iron Mine");
                break;
            case "Info_b3":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Barracks");
                break;
            case "Info_b4":
                if (GUIManager.GUIMain.tooltipsEnabled)
                    GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Builder's Tent");
                break;
        }
    }


    /// <summary>
    /// Hides the tooltip when the mouse exits the hovered button.
    /// </summary>
    /// <param name="hovered">Hovered GameObject.</param>
    public void OnPointerExit(GameObject hovered)
    {
        // CleanTempCosts runs only when neither buildingResources nor buildingTower is set, so
        // leaving a button while either flag is set keeps those costs.
        if (!MapManager.mm.buildingResources && !MapManager.mm.buildingTower)
            ResourcesPanelUI._ui.CleanTempCosts();
        // hovered is never read, so the encyclopedia methods can pass null just to clear the
        // tooltips.
        GUIManager.GUIMain.BCttp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    /// <summary>
    /// Method called when one of the buildings buttons is pressed. Decides the proper method to call.
    /// </summary>
    /// <param name="building">Name of the building.</param>
    /// <param name="tower">Boolean that checks if it's a tower.</param>
    public void StartBuilding(string building, bool tower)
    {
        // Both placement flags are checked, and any placement already under way is dropped before
        // the new one starts. Starting a tower while a building is being placed therefore cancels
        // the building first.
        AudioController.Play("UIClick");
        if (MapManager.mm.buildingTower)
            MouseManager.mm.DropConstruction();
        if (MapManager.mm.buildingResources)
            MouseManager.mm.DropBuildingConstruction();
        // The name is passed through unchanged to InitTowerBuilding or InitBuilding, so it must
        // match what those calls expect, including the space in "Iron Mine".
        if (tower)
            MapManager.mm.InitTowerBuilding(building);
        else
            MapManager.mm.InitBuilding(building);
        // The menu closes after placement starts, which also hides any tooltip left over from the
        // hover.
        CloseMenu();
    }


    /// <summary>
    /// Starts the repairing tool. Called when the repair tool button is pressed.
    /// </summary>
    public void StartRepairingTool()
    {
        AudioController.Play("UIClick");
        // If the repair tool is already active, nothing is toggled off; the click only plays the
        // sound and closes the menu.
        if (!LowerLeftUI._ui.repairIsActive)
        {
            // Activation shows the marker and raises repairIsActive, so a later click does not
            // activate it again. It also closes the separate buildings and towers menus if either
            // is open.
            MainBuildingManager._mbm.repairToolMarker.ActivateRepairMarker();
            LowerLeftUI._ui.repairIsActive = true;
            if (LowerLeftUI._ui.buildingsMenuScript.isOpen)
                LowerLeftUI._ui.CloseBuildings();
            if (LowerLeftUI._ui.towersMenuScript.isOpen)
                LowerLeftUI._ui.CloseTowers();
        }
        CloseMenu();
    }

    /// <summary>
    /// Checks which buildings are build-able with the current resources and set their UI sprite color to red or white depending on it.
    /// </summary>
    public void UpdateBuildability()
    {
        // The first pass checks affordability. A passing item is white (1,1,1,1) and enabled; a
        // failing one is red (0.8,0,0,1) and disabled, and a disabled Button component stops
        // reacting to clicks.
        if (MapManager.mm.CheckResourcesResBuilding("Lumberjack"))
        {
            buildings0.image.color = new Color(1, 1, 1, 1);
            building0_image.color = new Color(1, 1, 1, 1);
            buildings0.enabled = true;
        }
        else
        {
            buildings0.image.color = new Color(0.8f, 0, 0, 1);
            building0_image.color = new Color(0.8f, 0, 0, 1);
            buildings0.enabled = false;
        }

        if (MapManager.mm.CheckResourcesResBuilding("Quarry"))
        {
            buildings1.image.color = new Color(1, 1, 1, 1);
            building1_image.color = new Color(1, 1, 1, 1);
            buildings1.enabled = true;
        }
        else
        {
            buildings1.image.color = new Color(0.8f, 0, 0, 1);
            building1_image.color = new Color(0.8f, 0, 0, 1);
            buildings1.enabled = false;
        }

        if (MapManager.mm.CheckResourcesResBuilding("Iron Mine"))
        {
            buildings2.image.color = new Color(1, 1, 1, 1);
            building2_image.color = new Color(1, 1, 1, 1);
            buildings2.enabled = true;

        }
        else
        {
            buildings2.image.color = new Color(0.8f, 0, 0, 1);
            building2_image.color = new Color(0.8f, 0, 0, 1);
            buildings2.enabled = false;
        }

        // Barracks also needs MaxBarracksModifier to be at least barracksInMap, as in
        // OnPointerEnter. With enough resources but a modifier of 1 and 2 barracks on the map, the
        // button stays red and disabled.
        if (MapManager.mm.CheckResourcesResBuilding("Barracks") && (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap :
                            ArcadeTechManager._atm.MaxBarracksModifier() >= MainBuildingManager._mbm.barracksInMap))
        {
            buildings3.image.color = new Color(1, 1, 1, 1);
            building3_image.color = new Color(1, 1, 1, 1);
            buildings3.enabled = true;
        }
        else
        {
            buildings3.image.color = new Color(0.8f, 0, 0, 1);
            building3_image.color = new Color(0.8f, 0, 0, 1);
            buildings3.enabled = false;
        }

        // Builder's Tent is red and disabled whenever hasBuildersTent is already true, even if
        // resources suffice.
        if (!MapManager.mm.hasBuildersTent && MapManager.mm.CheckResourcesResBuilding("Builder's Tent"))
        {
            buildings4.image.color = new Color(1, 1, 1, 1);
            building4_image.color = new Color(1, 1, 1, 1);
            buildings4.enabled = true;
        }
        else
        {
            buildings4.image.color = new Color(0.8f, 0, 0, 1);
            building4_image.color = new Color(0.8f, 0, 0, 1);
            buildings4.enabled = false;
        }

        // Towers are checked with CheckResources rather than CheckResourcesResBuilding.
        if (MapManager.mm.CheckResources("Scouts"))
        {
            towers0.image.color = new Color(1, 1, 1, 1);
            tower0_image.color = new Color(1, 1, 1, 1);
            towers0.enabled = true;
        }
        else
        {
            towers0.image.color = new Color(0.8f, 0, 0, 1);
            tower0_image.color = new Color(0.8f, 0, 0, 1);
            towers0.enabled = false;
        }

        if (MapManager.mm.CheckResources("Guards"))
        {
            towers1.image.color = new Color(1, 1, 1, 1);
            tower1_image.color = new Color(1, 1, 1, 1);
            towers1.enabled = true;
        }
        else
        {
            towers1.image.color = new Color(0.8f, 0, 0, 1);
            tower1_image.color = new Color(0.8f, 0, 0, 1);
            towers1.enabled = false;
        }

        if (MapManager.mm.CheckResources("Catapult"))
        {
            towers2.image.color = new Color(1, 1, 1, 1);
            tower2_image.color = new Color(1, 1, 1, 1);
            towers2.enabled = true;
        }
        else
        {
            towers2.image.color = new Color(0.8f, 0, 0, 1);
            tower2_image.color = new Color(0.8f, 0, 0, 1);
            towers2.enabled = false;
        }

        if (MapManager.mm.CheckResources("Shrine"))
        {
            towers3.image.color = new Color(1, 1, 1, 1);
            tower3_image.color = new Color(1, 1, 1, 1);
            towers3.enabled = true;
        }
        else
        {
            towers3.image.color = new Color(0.8f, 0, 0, 1);
            tower3_image.color = new Color(0.8f, 0, 0, 1);
            towers3.enabled = false;
        }

        // The second pass applies unlock state after affordability, so a locked item ends grey
        // (0.4) and disabled even when affordable, and its info button is hidden. Unlocked items
        // keep the first pass's colour and enabled state; only their button and info GameObjects
        // are set active. Moving this block above the first pass would let affordability overwrite
        // the grey.
        if (ArcadeTechManager._atm == null ? !TechnologyManager.techCtrl.IsBuildingUnlocked("Lumberjack") : !ArcadeTechManager._atm.IsBuildingUnlocked("Lumberjack"))
        {
            buildings0.enabled = false;
            buildings0.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            building0_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoBuilding0.gameObject.SetActive(false);
        }
        else
        {
            buildings0.gameObject.SetActive(true);
            infoBuilding0.gameObject.SetActive(true);
        }
        if (ArcadeTechManager._atm == null ? !TechnologyManager.techCtrl.IsBuildingUnlocked("Quarry") : !ArcadeTechManager._atm.IsBuildingUnlocked("Quarry"))
        {
            buildings1.enabled = false;
            buildings1.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            building1_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoBuilding1.gameObject.SetActive(false);
        }
        else
        {
            buildings1.gameObject.SetActive(true);
            infoBuilding1.gameObject.SetActive(true);
        }

        if (ArcadeTechManager._atm == null ? !TechnologyManager.techCtrl.IsBuildingUnlocked("Iron Mine") : !ArcadeTechManager._atm.IsBuildingUnlocked("Iron Mine"))
        {
            buildings2.enabled = false;
            buildings2.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            building2_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoBuilding2.gameObject.SetActive(false);

        }
        else
        {
            buildings2.gameObject.SetActive(true);
            infoBuilding2.gameObject.SetActive(true);
        }

        if (ArcadeTechManager._atm == null ? !TechnologyManager.techCtrl.IsBuildingUnlocked("Barracks") : !ArcadeTechManager._atm.IsBuildingUnlocked("Barracks"))
        {
            buildings3.enabled = false;
            buildings3.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            building3_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoBuilding3.gameObject.SetActive(false);
        }
        else
        {
            buildings3.gameObject.SetActive(true);
            infoBuilding3.gameObject.SetActive(true);
        }

        if (ArcadeTechManager._atm == null ? !TechnologyManager.techCtrl.IsBuildingUnlocked("Builder's Tent") : !ArcadeTechManager._atm.IsBuildingUnlocked("Builder's Tent"))
        {
            buildings4.enabled = false;
            buildings4.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            building4_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoBuilding4.gameObject.SetActive(false);
        }
        else
        {
            buildings4.gameObject.SetActive(true);
            infoBuilding4.gameObject.SetActive(true);
        }

        // Towers again ask TechnologyManager.techCtrl first and ArcadeTechManager._atm only when
        // techCtrl is null, the reverse of the building checks above and the same as
        // OnPointerEnter.
        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Scouts") : !ArcadeTechManager._atm.IsTowerUnlocked("Scouts"))
        {
            towers0.enabled = false;
            towers0.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            tower0_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoTower0.gameObject.SetActive(false);
        }
        else
        {
            towers0.gameObject.SetActive(true);
            infoTower0.gameObject.SetActive(true);
        }

        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Guards") : !ArcadeTechManager._atm.IsTowerUnlocked("Guards"))
        {
            towers1.enabled = false;
            towers1.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            tower1_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoTower1.gameObject.SetActive(false);
        }
        else
        {
            towers1.gameObject.SetActive(true);
            infoTower1.gameObject.SetActive(true);
        }

        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Catapult") : !ArcadeTechManager._atm.IsTowerUnlocked("Catapult"))
        {
            towers2.enabled = false;
            towers2.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            tower2_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoTower2.gameObject.SetActive(false);
        }
        else
        {
            towers2.gameObject.SetActive(true);
            infoTower2.gameObject.SetActive(true);
        }

        if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked("Shrine") : !ArcadeTechManager._atm.IsTowerUnlocked("Shrine"))
        {
            towers3.enabled = false;
            towers3.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            tower3_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
            infoTower3.gameObject.SetActive(false);
        }
        else
        {
            towers3.gameObject.SetActive(true);
            infoTower3.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Called from Init. The info buttons share OnPointerEnter and OnPointerExit with the main
    /// buttons and are told apart by their Info_ names.
    /// </summary>
    private void InitInfoButtons()
    {
        // Building info buttons open the buildings encyclopedia by name, and tower info buttons
        // open the tower encyclopedia.
        infoBuilding0.onClick.AddListener(() => OpenBuildingEncyclopedia("Lumberjack"));
        infoBuilding1.onClick.AddListener(() => OpenBuildingEncyclopedia("Quarry"));
        infoBuilding2.onClick.AddListener(() => OpenBuildingEncyclopedia("Iron Mine"));
        infoBuilding3.onClick.AddListener(() => OpenBuildingEncyclopedia("Barracks"));
        infoBuilding4.onClick.AddListener(() => OpenBuildingEncyclopedia("Builder's Tent"));

        infoTower0.onClick.AddListener(() => OpenTowerEncyclopedia("Scouts"));
        infoTower1.onClick.AddListener(() => OpenTowerEncyclopedia("Guards"));
        infoTower2.onClick.AddListener(() => OpenTowerEncyclopedia("Catapult"));
        infoTower3.onClick.AddListener(() => OpenTowerEncyclopedia("Shrine"));

        MouserPointerHandler.mph.AddMouseTracker(infoTower0.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoTower1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoTower2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoTower3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoBuilding0.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoBuilding1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoBuilding2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoBuilding3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoBuilding4.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// Opens the resources encyclopedia panel for the selected building. Called when a building info button is pressed.
    /// </summary>
    /// <param name="building">Name of the selected building.</param>
    public void OpenBuildingEncyclopedia(string building)
    {
        // An info click drops any placement in progress, as StartBuilding does, but leaves the
        // build menu open.
        AudioController.Play("UIClick");
        if (MapManager.mm.buildingTower)
            MouseManager.mm.DropConstruction();
        if (MapManager.mm.buildingResources)
            MouseManager.mm.DropBuildingConstruction();
        GUIManager.GUIMain.buildingsEnGUI.OpenResourcesPanel(building);
        // Reusing OnPointerExit with null hides every tooltip. It also clears temporary costs when
        // neither placement flag is still set.
        OnPointerExit(null);
    }

    /// <summary>
    /// Opens the tower encyclopedia panel for the selected tower. Called when a tower info button is pressed.
    /// </summary>
    /// <param name="tower">Name of the selected tower.</param>
    public void OpenTowerEncyclopedia(string tower)
    {
        AudioController.Play("UIClick");
        if (MapManager.mm.buildingTower)
            MouseManager.mm.DropConstruction();
        if (MapManager.mm.buildingResources)
            MouseManager.mm.DropBuildingConstruction();
        // The tower panel gets the towerStatistics entry looked up by tower name, so each name
        // wired in InitInfoButtons must be a key there.
        GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[tower]);
        OnPointerExit(null);
    }
}
