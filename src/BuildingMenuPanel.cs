/*
 * Drives a collapsible build menu whose two sub-panels, one for towers and one for resource
 * buildings, start placement on a map controller or open encyclopedia panels. Start walks the
 * child UI objects by name, caches their buttons, animators and images, and attaches click and
 * hover handlers. The open and close methods toggle animator bools and share the menuOpen,
 * towersOpen, buildingsOpen and lastOpen flags, so only one sub-panel is expanded at a time and
 * the last one is restored when the menu reopens. Each frame, Update tints and enables the build
 * buttons of the expanded sub-panel according to whether the map controller reports enough
 * resources.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The button, animator and image fields are found by child name in Start, so values assigned to
/// them in the Inspector are replaced when a matching child exists.
/// </summary>
public class BuildingMenuPanel : MonoBehaviour
{
    /// <summary>
    /// Looked up in Start and used by almost every method, so none of them should run before Start.
    /// </summary>
    private MapManager mainMapController;
    public Button openMenu;
    public Animator openMenuAnimator;
    /// <summary>
    /// True while the whole build menu is shown; it also controls whether Update rescales the menu
    /// animators.
    /// </summary>
    public bool menuOpen;
    public Button buildTowers;
    public Animator towersAnimator;
    /// <summary>
    /// Set to true in Start, so the tower buttons are refreshed by Update from the first frame, and
    /// the first OpenTowers call collapses the tower panel instead of expanding it.
    /// </summary>
    public bool towersOpen;
    public Image towerLine;
    public Button buildBuildings;
    public Animator buildingsAnimator;
    public bool buildingsOpen;
    public Image buildingsLine;
    public Button buildGuardsTower;
    public Animator guardsAnimator;
    public Button infoGuardsTower;
    public Image archery;
    public Button buildCatapult;
    public Animator catapultAnimator;
    public Button infoCatapult;
    public Image artillery;
    public Button buildScouts;
    public Animator scoutsAnimator;
    public Button infoScouts;
    public Image scouts;
    public Button buildLumberjack;
    public Animator lumberjackAnimator;
    public Button infoLumberjack;
    public Image lumberjack;
    public Button buildIronMine;
    public Animator mineAnimator;
    public Button infoMine;
    public Image ironMine;
    public Button buildQuarry;
    public Animator quarryAnimator;
    public Button infoQuarry;
    public Image quarry;
    public Button buildBuildersTent;
    public Animator buildersAnimator;
    public Button infoBuilders;
    public Image buildersTent;
    public Animator towersMenu;
    public Animator buildingsMenu;
    /// <summary>
    /// Records which sub-panel was expanded when the menu last closed: 0 for none, 1 for towers, 2
    /// for buildings. OpenBuildMenu reads it to expand that panel again.
    /// </summary>
    public int lastOpen;
    public float standardMenuSpeed = 5f;

    /// <summary>
    /// Wires the whole panel in a single pass over the child hierarchy, matching each child's
    /// GameObject name against a fixed set of strings.
    /// </summary>
    void Start()
    {
        // Requires a scene object named exactly "MapManager" that carries a MapManager component.
        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();
        towersOpen = true;
        // Without the includeInactive argument, GetComponentsInChildren skips inactive objects, so
        // only children active at Start get wired. The panel's own RectTransform is included in
        // the list.
        RectTransform[] list = gameObject.GetComponentsInChildren<RectTransform>();
        foreach (RectTransform rt in list)
        {
            // These names must match the names tested in the hover handler's switch, because both
            // switches identify buttons only by GameObject name. Each named child is expected to
            // carry an EventTrigger component.
            switch (rt.name)
            {
                case "TowersMenu":
                    towersMenu = rt.GetComponent<Animator>();
                    break;
                case "BuildingsMenu":
                    buildingsMenu = rt.GetComponent<Animator>();
                    break;
                case "InfoT1":
                    infoGuardsTower = rt.GetComponent<Button>();
                    infoGuardsTower.onClick.AddListener(() => TowerEncyclopedia("Guards"));
                    EventTrigger buttonT1Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    // Each interactive child gets the same pair of handlers: enter is dispatched
                    // by the hovered object's name, and exit resets every button.
                    AddPointerEnterTrigger(buttonT1Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonT1Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoT2":
                    infoCatapult = rt.GetComponent<Button>();
                    infoCatapult.onClick.AddListener(() => TowerEncyclopedia("Catapult"));
                    EventTrigger buttonT2Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonT2Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonT2Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoT3":
                    infoScouts = rt.GetComponent<Button>();
                    infoScouts.onClick.AddListener(() => TowerEncyclopedia("Scouts"));
                    EventTrigger buttonT3Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonT3Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonT3Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoB1":
                    infoLumberjack = rt.GetComponent<Button>();
                    infoLumberjack.onClick.AddListener(() => BuildingEncyclopedia("Lumberjack"));
                    EventTrigger buttonB1Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonB1Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonB1Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoB2":
                    infoQuarry = rt.GetComponent<Button>();
                    infoQuarry.onClick.AddListener(() => BuildingEncyclopedia("Quarry"));
                    EventTrigger buttonB2Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonB2Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonB2Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoB3":
                    infoMine = rt.GetComponent<Button>();
                    infoMine.onClick.AddListener(() => BuildingEncyclopedia("Iron Mine"));
                    EventTrigger buttonB3Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonB3Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonB3Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "InfoB4":
                    infoBuilders = rt.GetComponent<Button>();
                    infoBuilders.onClick.AddListener(() => BuildingEncyclopedia("Builder's Tent"));
                    EventTrigger buttonB4Trigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buttonB4Trigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buttonB4Trigger, OnPointerExit, EventTriggerType.PointerExit);
                    break;
                case "Build":
                    openMenu = rt.GetComponent<Button>();
                    openMenuAnimator = rt.GetComponent<Animator>();
                    EventTrigger buildButtonTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buildButtonTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buildButtonTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    openMenu.onClick.AddListener(() => OpenBuildMenu());
                    break;
                case "Towers":
                    buildTowers = rt.GetComponent<Button>();
                    towersAnimator = rt.GetComponent<Animator>();
                    EventTrigger towerButtonTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(towerButtonTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(towerButtonTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildTowers.onClick.AddListener(() => OpenTowers());
                    break;
                case "Buildings":
                    buildBuildings = rt.GetComponent<Button>();
                    buildingsAnimator = rt.GetComponent<Animator>();
                    EventTrigger buildingsButtonTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(buildingsButtonTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(buildingsButtonTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildBuildings.onClick.AddListener(() => OpenBuildings());
                    break;
                case "GuardsTower":
                    buildGuardsTower = rt.GetComponent<Button>();
                    guardsAnimator = rt.GetComponent<Animator>();
                    EventTrigger towerGuardsTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(towerGuardsTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(towerGuardsTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    // Tower buttons pass a one-letter code that BuildTower turns into a tower
                    // name, while the building buttons further down pass the building name
                    // directly.
                    buildGuardsTower.onClick.AddListener(() => BuildTower('A'));
                    archery = rt.GetComponent<Image>();
                    break;
                case "Catapult":
                    buildCatapult = rt.GetComponent<Button>();
                    catapultAnimator = rt.GetComponent<Animator>();
                    EventTrigger towerCatapultTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(towerCatapultTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(towerCatapultTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildCatapult.onClick.AddListener(() => BuildTower('T'));
                    artillery = rt.GetComponent<Image>();
                    break;
                case "Scouts":
                    buildScouts = rt.GetComponent<Button>();
                    scoutsAnimator = rt.GetComponent<Animator>();
                    EventTrigger towerScoutsTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(towerScoutsTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(towerScoutsTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildScouts.onClick.AddListener(() => BuildTower('S'));
                    scouts = rt.GetComponent<Image>();
                    break;
                case "Lumberjack":
                    buildLumberjack = rt.GetComponent<Button>();
                    lumberjackAnimator = rt.GetComponent<Animator>();
                    EventTrigger resLumberjackTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(resLumberjackTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(resLumberjackTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildLumberjack.onClick.AddListener(() => BuildBuilding("Lumberjack"));
                    lumberjack = rt.GetComponent<Image>();
                    break;
                case "IronMine":
                    buildIronMine = rt.GetComponent<Button>();
                    mineAnimator = rt.GetComponent<Animator>();
                    EventTrigger resIronMineTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(resIronMineTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(resIronMineTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildIronMine.onClick.AddListener(() => BuildBuilding("Iron Mine"));
                    ironMine = rt.GetComponent<Image>();
                    break;
                case "Quarry":
                    buildQuarry = rt.GetComponent<Button>();
                    quarryAnimator = rt.GetComponent<Animator>();
                    EventTrigger resQuarryTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(resQuarryTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(resQuarryTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildQuarry.onClick.AddListener(() => BuildBuilding("Quarry"));
                    quarry = rt.GetComponent<Image>();
                    break;
                case "BuildersTent":
                    buildBuildersTent = rt.GetComponent<Button>();
                    buildersAnimator = rt.GetComponent<Animator>();
                    EventTrigger resBuildersTrigger = rt.gameObject.GetComponent<EventTrigger>();
                    AddPointerEnterTrigger(resBuildersTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
                    AddEventTrigger(resBuildersTrigger, OnPointerExit, EventTriggerType.PointerExit);
                    buildBuildersTent.onClick.AddListener(() => BuildBuilding("Builder's Tent"));
                    buildersTent = rt.GetComponent<Image>();
                    break;
            }
        }
    }

    /// <summary>
    /// Clears any current tower selection and closes the tower-related panels, so that opening a
    /// menu or starting a build never leaves a stale selection on screen.
    /// </summary>
    public void Clicking()
    {
        mainMapController.DeselectTower();
        GUIManager.GUIMain.CloseTowerPanel();
        if (GUIManager.GUIMain.towerStackSelectorOpen)
            GUIManager.GUIMain.towerStackSelector.ClosePanel();
    }

    /// <summary>
    /// Toggles the whole menu. Any placement already in progress is dropped first, so the cursor
    /// never keeps carrying a tower or building while the menu changes state.
    /// </summary>
    public void OpenBuildMenu()
    {
        Clicking();
        if (mainMapController.buildingTower) { MouseManager.mm.DropConstruction(); }
        if (mainMapController.buildingResources) { MouseManager.mm.DropBuildingConstruction(); }
        // On opening, both sub-panels slide in, and the one recorded in lastOpen is expanded
        // again. For example, if towers were expanded when the menu closed, lastOpen is 1 and
        // OpenTowers flips towersOpen from false back to true.
        if (!menuOpen)
        {
            menuOpen = true;
            towersMenu.SetBool("openMenu", true);
            buildingsMenu.SetBool("openMenu", true);
            if (lastOpen == 1) OpenTowers();
            else if (lastOpen == 2) OpenBuildings();
        }
        else
        {
            CloseMenu();
        }
        // The tooltip is set after the toggle, so it already describes what the next click will
        // do.
        if (!menuOpen) GUIManager.GUIMain.ttp.SetTooltip("Open building menu");
        else GUIManager.GUIMain.ttp.SetTooltip("Close");
    }

    /// <summary>
    /// Resets lastOpen to 0 first; the two Close calls then write 1 or 2 only if their panel was
    /// still expanded, so the value ends up naming the panel that was open.
    /// </summary>
    public void CloseMenu()
    {
        menuOpen = false;
        lastOpen = 0;
        // Because each Open method collapses the other panel, at most one of these calls changes
        // lastOpen.
        CloseBuildings();
        CloseTowers();
        towersMenu.SetBool("openMenu", false);
        buildingsMenu.SetBool("openMenu", false);
    }

    /// <summary>
    /// Toggles the tower sub-panel, collapsing the buildings panel whenever towers expand so the
    /// two are never expanded together.
    /// </summary>
    public void OpenTowers()
    {
        Clicking();
        // Collapsing through this branch does not touch lastOpen; only CloseTowers records it, so
        // a panel the user collapsed by hand is not restored when the menu reopens.
        if (!towersOpen)
        {
            CloseBuildings();
            towersOpen = true;
            towersMenu.SetBool("expandMenu", true);
        }
        else
        {
            towersOpen = false;
            towersMenu.SetBool("expandMenu", false);
        }
        if (!towersOpen) GUIManager.GUIMain.ttp.SetTooltip("Open Towers building menu");
        else GUIManager.GUIMain.ttp.SetTooltip("Close");
    }

    /// <summary>
    /// Does nothing when towers are already collapsed, which lets CloseMenu call it
    /// unconditionally.
    /// </summary>
    public void CloseTowers()
    {
        if (towersOpen)
        {
            lastOpen = 1;
            towersOpen = false;
            towersMenu.SetBool("expandMenu", false);
        }
    }

    /// <summary>
    /// Mirrors OpenTowers for the resource-building sub-panel, collapsing the tower panel when this
    /// one expands.
    /// </summary>
    public void OpenBuildings()
    {
        Clicking();
        if (!buildingsOpen)
        {
            CloseTowers();
            buildingsOpen = true;
            buildingsMenu.SetBool("expandMenu", true);
        }
        else
        {
            buildingsOpen = false;
            buildingsMenu.SetBool("expandMenu", false);
        }
        if (!buildingsOpen) GUIManager.GUIMain.ttp.SetTooltip("Open Buildings menu");
        else GUIManager.GUIMain.ttp.SetTooltip("Close");
    }

    /// <summary>
    /// Does nothing when the buildings panel is already collapsed; otherwise it records lastOpen as
    /// 2 before collapsing.
    /// </summary>
    public void CloseBuildings()
    {
        if (buildingsOpen)
        {
            lastOpen = 2;
            buildingsOpen = false;
            buildingsMenu.SetBool("expandMenu", false);
        }
    }

    private void OnPointerEnter(BaseEventData dataObject)
    {
    }

    /// <summary>
    /// Receives the GameObject captured when the trigger was registered, so one handler serves
    /// every button. It starts that button's "grows" animation and chooses the tooltip component
    /// and its text.
    /// </summary>
    private void OnPointerEnter(BaseEventData dataObject, GameObject hovered)
    {
        // Names with no case fall through silently, so a renamed child loses its hover tooltip and
        // animation without any error.
        switch (hovered.name)
        {
            case "Build":
                openMenuAnimator.SetBool("grows", true);
                if (!menuOpen) GUIManager.GUIMain.ttp.SetTooltip("Open building menu");
                else GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
            case "Towers":
                towersAnimator.SetBool("grows", true);
                if (!towersOpen) GUIManager.GUIMain.ttp.SetTooltip("Open Towers building menu");
                else GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
            case "Buildings":
                buildingsAnimator.SetBool("grows", true);
                if (!buildingsOpen) GUIManager.GUIMain.ttp.SetTooltip("Open Buildings menu");
                else GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;

            case "GuardsTower":
                guardsAnimator.SetBool("grows", true);
                GUIManager.GUIMain.Tttp.SetTooltip("Guards", false);
                break;
            case "Catapult":
                catapultAnimator.SetBool("grows", true);
                GUIManager.GUIMain.Tttp.SetTooltip("Catapult", false);
                break;
            case "Scouts":
                scoutsAnimator.SetBool("grows", true);
                GUIManager.GUIMain.Tttp.SetTooltip("Scouts", false);
                break;

            case "Lumberjack":
                lumberjackAnimator.SetBool("grows", true);
                GUIManager.GUIMain.BCttp.SetTooltip("Lumberjack", true);
                break;
            case "Quarry":
                quarryAnimator.SetBool("grows", true);
                GUIManager.GUIMain.BCttp.SetTooltip("Quarry", true);
                break;
            case "IronMine":
                mineAnimator.SetBool("grows", true);
                GUIManager.GUIMain.BCttp.SetTooltip("Iron Mine", true);
                break;
            case "BuildersTent":
                buildersAnimator.SetBool("grows", true);
                // Once a Builder's Tent exists, the cost tooltip is replaced by a notice, matching
                // the one-tent rule that Update enforces on the button.
                if (!mainMapController.hasBuildersTent)
                    GUIManager.GUIMain.BCttp.SetTooltip("Builder's Tent", true);
                else GUIManager.GUIMain.ttp.SetTooltip("Only one tent per map can be built");
                break;
            
            case "InfoT1": 
                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Guards Tower");
                break;
            case "InfoT2":
                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Catapult Tower");
                break;
            case "InfoT3":
                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: Scouts Tower");
                break;

            case "InfoB1":
                GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Lumberjack");
                break;
            case "InfoB2":
                GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Quarry");
                break;
            case "InfoB3":
                GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Iron Mine");
                break;
            case "InfoB4":
                GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Builder's Tent");
                break;

        }
    }

    /// <summary>
    /// Closes the menu and drops any placement already in progress before asking the map controller
    /// to start placing the named building, so only one placement is ever active at a time.
    /// </summary>
    public void BuildBuilding(string name)
    {
        Clicking();
        CloseMenu();
        if (mainMapController.buildingTower) { MouseManager.mm.DropConstruction(); }
        if (mainMapController.buildingResources) { MouseManager.mm.DropBuildingConstruction(); }
        // The name must be one the map controller understands, such as "Lumberjack" or "Iron
        // Mine", the same strings that Update passes to CheckResourcesResBuilding.
        mainMapController.InitBuilding(name);
    }

    /// <summary>
    /// Drops any placement in progress and opens the tower encyclopedia with the statistics entry
    /// stored under this name, such as "Guards".
    /// </summary>
    public void TowerEncyclopedia(string name)
    {
        if (mainMapController.buildingTower) { MouseManager.mm.DropConstruction(); }
        if (mainMapController.buildingResources) { MouseManager.mm.DropBuildingConstruction(); }
        // The name is used as a key into the shared building manager's towerStatistics, so it must
        // match a key stored there.
        GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[name]);
    }

    /// <summary>
    /// Works like TowerEncyclopedia but passes the building name straight to the resources panel
    /// instead of looking up statistics.
    /// </summary>
    public void BuildingEncyclopedia(string name)
    {
        if (mainMapController.buildingTower) { MouseManager.mm.DropConstruction(); }
        if (mainMapController.buildingResources) { MouseManager.mm.DropBuildingConstruction(); }
        GUIManager.GUIMain.buildingsEnGUI.OpenResourcesPanel(name);
    }

    /// <summary>
    /// Closes the menu, clears the current selection and drops any placement in progress before
    /// starting tower placement from a one-letter code.
    /// </summary>
    public void BuildTower(char type)
    {
        CloseMenu();
        Clicking();
        if (mainMapController.buildingTower) { MouseManager.mm.DropConstruction(); }
        if (mainMapController.buildingResources) { MouseManager.mm.DropBuildingConstruction(); }
        // Maps 'A' to Guards, 'T' to Catapult and 'S' to Scouts; any other character starts no
        // placement, but the menu has already been closed.
        switch (type)
        {
            case 'A': mainMapController.InitTowerBuilding("Guards"); break;
            case 'T': mainMapController.InitTowerBuilding("Catapult"); break;
            case 'S': mainMapController.InitTowerBuilding("Scouts"); break;
        }
    }

    /// <summary>
    /// Runs every frame: it keeps the menu animations independent of game speed, and it refreshes
    /// the affordability of the buttons in whichever sub-panel is expanded.
    /// </summary>
    void Update()
    {
        if (menuOpen)
        {
            // Inverting timeScale makes the animators run at real-time speed. For example, at
            // timeScale 0.5 the speed becomes 2, which cancels the slowdown.
            openMenuAnimator.speed = 1f / Time.timeScale;
            buildingsMenu.speed = 1f / Time.timeScale;
            towersMenu.speed = 1f / Time.timeScale;
        }
        // Buttons in a collapsed panel are not refreshed, so their tint can be out of date until
        // that panel is expanded again.
        if (towersOpen)
        {
            // Checks the current resources again on every frame, so buttons re-enable as soon as
            // the resources arrive.
            if (mainMapController.CheckResources("Guards"))
            {
                archery.color = new Color(1f, 1f, 1f, 1f);
                buildGuardsTower.enabled = true;
            }
            else
            {
                // An unaffordable button is tinted red at 0.8 alpha and its Button component is
                // disabled, so it stops responding to clicks while its hover handlers still fire.
                archery.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildGuardsTower.enabled = false;
            }
            if (mainMapController.CheckResources("Catapult"))
            {
                artillery.color = new Color(1f, 1f, 1f, 1f);
                buildCatapult.enabled = true;
            }
            else
            {
                artillery.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildCatapult.enabled = false;
            }
            if (mainMapController.CheckResources("Scouts"))
            {
                scouts.color = new Color(1f, 1f, 1f, 1f);
                buildScouts.enabled = true;
            }
            else
            {
                scouts.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildScouts.enabled = false;
            }
        }
        // Resource buildings are checked through CheckResourcesResBuilding rather than the tower
        // check, using the same display names that BuildBuilding sends.
        if (buildingsOpen)
        {
            if (mainMapController.CheckResourcesResBuilding("Lumberjack"))
            {
                lumberjack.color = new Color(1f, 1f, 1f, 1f);
                buildLumberjack.enabled = true;
            }
            else
            {
                lumberjack.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildLumberjack.enabled = false;
            }
            if (mainMapController.CheckResourcesResBuilding("Iron Mine"))
            {
                ironMine.color = new Color(1f, 1f, 1f, 1f);
                buildIronMine.enabled = true;
            }
            else
            {
                ironMine.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildIronMine.enabled = false;
            }
            if (mainMapController.CheckResourcesResBuilding("Quarry"))
            {
                quarry.color = new Color(1f, 1f, 1f, 1f);
                buildQuarry.enabled = true;
            }
            else
            {
                quarry.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildQuarry.enabled = false;
            }
            // The Builder's Tent stays disabled once one exists on the map, whatever resources are
            // available.
            if (!mainMapController.hasBuildersTent && mainMapController.CheckResourcesResBuilding("Builder's Tent"))
            {
                buildersTent.color = new Color(1f, 1f, 1f, 1f);
                buildBuildersTent.enabled = true;
            }
            else
            {
                buildersTent.color = new Color(0.8f, 0f, 0f, 0.8f);
                buildBuildersTent.enabled = false;
            }
        }
    }

    /// <summary>
    /// Resets all three tooltips and every "grows" flag instead of only the one for the hovered
    /// button, so the handler needs no argument and cannot leave a button enlarged.
    /// </summary>
    private void OnPointerExit()
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.BCttp.HideTooltip();
        openMenuAnimator.SetBool("grows", false);
        towersAnimator.SetBool("grows", false);
        buildingsAnimator.SetBool("grows", false);
        guardsAnimator.SetBool("grows", false);
        catapultAnimator.SetBool("grows", false);
        scoutsAnimator.SetBool("grows", false);
        lumberjackAnimator.SetBool("grows", false);
        quarryAnimator.SetBool("grows", false);
        mineAnimator.SetBool("grows", false);
        buildersAnimator.SetBool("grows", false);
    }

    /// <summary>
    /// Wraps a handler in a new TriggerEvent and appends it as an entry for the given event type.
    /// Entries already on the EventTrigger are kept, so calling this again adds another handler
    /// rather than replacing one.
    /// </summary>
    private void AddEventTrigger(EventTrigger evTrig, UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // The handler receives the BaseEventData that the EventSystem passes when it raises the
        // trigger.
        trigger.AddListener(eventData => action.Invoke((BaseEventData)eventData));
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        evTrig.triggers.Add(entry);
    }

    /// <summary>
    /// Registers the two-argument hover handler for this button, binding the EventTrigger's own
    /// GameObject so OnPointerEnter can tell which button was entered.
    /// </summary>
    private void AddPointerEnterTrigger(EventTrigger evTrig, UnityEngine.Events.UnityAction<BaseEventData> action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        // The lambda captures evTrig, so each button's entry keeps a reference to its own
        // GameObject.
        AddEventTrigger(evTrig, (BaseEventData d) => OnPointerEnter(d, evTrig.gameObject), EventTriggerType.PointerEnter);
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        evTrig.triggers.Add(entry);
    }

    /// <summary>
    /// This overload takes a parameterless action and discards the event data, which lets
    /// OnPointerExit be registered directly.
    /// </summary>
    private void AddEventTrigger(EventTrigger evTrig, UnityEngine.Events.UnityAction action, EventTriggerType triggerType)
    {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener(eventData => action.Invoke());
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
        evTrig.triggers.Add(entry);
    }
}
