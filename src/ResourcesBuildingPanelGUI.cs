/*
 * Drives a Unity info panel that shows one building's portrait, its localized name and
 * description, and its gold, wood, stone and iron build cost. For the three producer buildings it
 * also shows a per-building yield and a map-wide production rate. Start wires the close button and
 * hover tooltips, registers the panel with GUIManager, then hides it. OpenResourcesPanel fills the
 * widgets for a building name, pauses the game and opens the dark overlay; ClosePanel undoes all
 * three. While the Builder's Tent is shown, Update keeps its free/total worker count current.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using I2.Loc;
using TMPro;
public class ResourcesBuildingPanelGUI : MonoBehaviour {
    /// <summary>
    /// Fetched again from GUIManager on every open rather than cached in Start; only the cost table
    /// is read from it.
    /// </summary>
    private MapManager mainMapController;
    private RectTransform mainPanel;
    public Image portrait;
    public TextMeshProUGUI buildingName;
    public TextMeshProUGUI description;
    public RectTransform resPanel;
    public Image gold;
    public TextMeshProUGUI goldVar;
    public Image wood;
    public TextMeshProUGUI woodVar;
    public Image stone;
    public TextMeshProUGUI stoneVar;
    public Image iron;
    public TextMeshProUGUI ironVar;
    public Image health;
    public Image armor;
    public RectTransform productionPanel;
    public RectTransform workersPanel;
    public RectTransform mapTotalsPanel;
    public Image production;
    public TextMeshProUGUI productionVar;
    public Image totalProduction;
    public TextMeshProUGUI totalProductionVar;
    public Image totalNumberOnMap;
    public TextMeshProUGUI totalNumberOnMapVar;
    public Image workers;
    public TextMeshProUGUI workersVar;
    public Button closePanel;
    public DarkPanelManager darkPanel;
    /// <summary>
    /// Set by OpenResourcesPanel and cleared by ClosePanel, so a second open while already showing
    /// does not call SystemPause again.
    /// </summary>
    public bool enPanelOpen = false;

    /// <summary>
    /// Undoes what OpenResourcesPanel set up: tooltip, open flag, overlay, visibility, the
    /// SpeedManager flag, and the pause taken on the first open.
    /// </summary>
    public void ClosePanel() {
        GUIManager.GUIMain.ttp.HideTooltip();
        enPanelOpen = false;
        darkPanel.Close();
        gameObject.SetActive(false);
        SpeedManager._sm.resourcesBuildingPanelOpen = false;
        SpeedManager._sm.SystemUnpause();
    }

    // Use this for initialization
    void Start() {
        // Pins the panel 35 units above its anchor point each time Start runs.
        mainPanel = gameObject.GetComponent<RectTransform>();
        mainPanel.anchoredPosition = new Vector2(0, 35f);

        ///////////////////assigLiteners
        closePanel.onClick.AddListener(() => ClosePanel());

        // Publishes this instance through GUIManager.GUIMain.buildingsEnGUI so other code can
        // reach it.
        GUIManager.GUIMain.buildingsEnGUI = this;
        // Every tracked object reports itself to OnPointerEnter, which switches on the
        // GameObject's name, so these objects must be named to match its case labels.
        MouserPointerHandler.mph.AddMouseTracker(closePanel.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(gold.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(wood.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(stone.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(iron.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(health.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(armor.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(production.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalNumberOnMap.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(totalProduction.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(workers.gameObject, OnPointerEnter, OnPointerExit);


        // Setup needs the object active for Start to run; hiding it at the end leaves the panel
        // closed until OpenResourcesPanel is called.
        gameObject.SetActive(false);

    }

    /// <summary>
    /// The name serves as switch key, localization key, sprite path under Resources/UIBuildings and
    /// key into resourcesBuildingsCosts. A name matching no case still pauses the game and opens
    /// the overlay, but the widgets keep their previous contents.
    /// </summary>
    public void OpenResourcesPanel(string name) {
        SpeedManager._sm.resourcesBuildingPanelOpen = true;

        if (!enPanelOpen) {
            SpeedManager._sm.SystemPause(); // pause just once in case of reopen panel
        }

        enPanelOpen = true;
        gameObject.SetActive(true);

        // Must be assigned before the switch, because every case indexes its cost table.
        mainMapController = GUIManager.GUIMain.mainMapController;

        // Each case chooses which sub-panels are visible: producers show production and map
        // totals, the Builder's Tent shows workers, and Barracks shows only cost and description.
        switch (name) {
            case "Lumberjack":
                buildingName.text = LocalizationManager.GetTranslation(name);

                workersPanel.gameObject.SetActive(false);
                portrait.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                productionPanel.gameObject.SetActive(true);
                mapTotalsPanel.gameObject.SetActive(true);

                production.sprite = Ico._i.resources["Wood"];
                // The per-building yield is always the fixed text "+1", whatever bonuses apply.
                productionVar.text = "+1";

                totalNumberOnMap.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                // The count of this building type comes from MainBuildingManager; the other
                // producers read quarriesInMap and minesInMap the same way.
                totalNumberOnMapVar.text = "x" + MainBuildingManager._mbm.lumberjacksInMap;
                totalProduction.sprite = Ico._i.resources["Wood"];

                // Declared here but scoped to the whole switch block, so the Quarry and Iron Mine
                // cases reuse it with a plain assignment.
                int techBonus = 0;
                // Takes the bonus from TechnologyManager when that instance exists, otherwise from
                // ArcadeTechManager.
                if (TechnologyManager.techCtrl != null)
                    techBonus = TechnologyManager.techCtrl.WoodProductionBonus();
                else
                    techBonus = ArcadeTechManager._atm.WoodProductionBonus();

                // The rate is base amount plus battle modifier, tech bonus and map bonus, over the
                // timer. Example: woodAmount 2, woodBonus 1, techBonus 1, woodMapBonus 0 and
                // woodTimer 2.5 give "+4/2.5" followed by the translated "s.". The "#.#" format
                // drops a leading zero and a zero fraction, so 0.5 shows ".5" and 2.0 shows "2".
                totalProductionVar.text = "+" + (MapManager.mm.woodAmount + BattleModifiersManager._bmm.woodBonus + techBonus + MapManager.mm.woodMapBonus) + "/" + MapManager.mm.woodTimer.ToString("#.#") + " " + LocalizationManager.GetTranslation("s.");

                // Only the first entry of the cost table is read; its four values are shown in the
                // order gold, wood, stone, iron.
                goldVar.text = mainMapController.resourcesBuildingsCosts[name][0][0].ToString();
                woodVar.text = mainMapController.resourcesBuildingsCosts[name][0][1].ToString();
                stoneVar.text = mainMapController.resourcesBuildingsCosts[name][0][2].ToString();
                ironVar.text = mainMapController.resourcesBuildingsCosts[name][0][3].ToString();

                description.text = LocalizationManager.GetTranslation(name + "_DESC");
                break;

            case "Quarry":
                buildingName.text = LocalizationManager.GetTranslation(name);

                workersPanel.gameObject.SetActive(false);
                portrait.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                productionPanel.gameObject.SetActive(true);
                mapTotalsPanel.gameObject.SetActive(true);

                // Same layout as the Lumberjack case, with stone icons, quarriesInMap and the
                // stone fields of MapManager.
                production.sprite = Ico._i.resources["Stone"];
                productionVar.text = "+1";

                totalNumberOnMap.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                totalNumberOnMapVar.text = "x" + MainBuildingManager._mbm.quarriesInMap;
                totalProduction.sprite = Ico._i.resources["Stone"];

                techBonus = 0;
                if (TechnologyManager.techCtrl != null)
                    techBonus = TechnologyManager.techCtrl.StoneProductionBonus();
                else
                    techBonus = ArcadeTechManager._atm.StoneProductionBonus();

                totalProductionVar.text = "+" + (MapManager.mm.stoneAmount + BattleModifiersManager._bmm.stoneBonus + techBonus + MapManager.mm.stoneMapBonus) + "/" + MapManager.mm.stoneTimer.ToString("#.#") + " " + LocalizationManager.GetTranslation("s.");

                goldVar.text = mainMapController.resourcesBuildingsCosts[name][0][0].ToString();
                woodVar.text = mainMapController.resourcesBuildingsCosts[name][0][1].ToString();
                stoneVar.text = mainMapController.resourcesBuildingsCosts[name][0][2].ToString();
                ironVar.text = mainMapController.resourcesBuildingsCosts[name][0][3].ToString();

                description.text = LocalizationManager.GetTranslation(name + "_DESC");
                break;

            case "Iron Mine":
                buildingName.text = LocalizationManager.GetTranslation(name);

                workersPanel.gameObject.SetActive(false);
                portrait.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                productionPanel.gameObject.SetActive(true);
                mapTotalsPanel.gameObject.SetActive(true);

                // Same layout again, with iron icons, minesInMap and the iron fields of
                // MapManager.
                production.sprite = Ico._i.resources["Iron"];
                productionVar.text = "+1";

                totalNumberOnMap.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                totalNumberOnMapVar.text = "x" + MainBuildingManager._mbm.minesInMap;
                totalProduction.sprite = Ico._i.resources["Iron"];

                techBonus = 0;
                if (TechnologyManager.techCtrl != null)
                    techBonus = TechnologyManager.techCtrl.IronProductionBonus();
                else
                    techBonus = ArcadeTechManager._atm.IronProductionBonus();

                totalProductionVar.text = "+" + (MapManager.mm.ironAmount + BattleModifiersManager._bmm.ironBonus + techBonus + MapManager.mm.ironMapBonus) + "/" + MapManager.mm.ironTimer.ToString("#.#") + " " + LocalizationManager.GetTranslation("s.");

                goldVar.text = mainMapController.resourcesBuildingsCosts[name][0][0].ToString();
                woodVar.text = mainMapController.resourcesBuildingsCosts[name][0][1].ToString();
                stoneVar.text = mainMapController.resourcesBuildingsCosts[name][0][2].ToString();
                ironVar.text = mainMapController.resourcesBuildingsCosts[name][0][3].ToString();

                description.text = LocalizationManager.GetTranslation(name + "_DESC");
                break;

            case "Builder's Tent":
                buildingName.text = LocalizationManager.GetTranslation(name);

                // The Builder's Tent hides both production rows and shows the worker row instead.
                workersPanel.gameObject.SetActive(true);
                portrait.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                productionPanel.gameObject.SetActive(false);
                mapTotalsPanel.gameObject.SetActive(false);

                // Shows only the total here; the next Update replaces it with the free/total form.
                workersVar.text = MapManager.mm.allBuilders.ToString();

                goldVar.text = mainMapController.resourcesBuildingsCosts[name][0][0].ToString();
                woodVar.text = mainMapController.resourcesBuildingsCosts[name][0][1].ToString();
                stoneVar.text = mainMapController.resourcesBuildingsCosts[name][0][2].ToString();
                ironVar.text = mainMapController.resourcesBuildingsCosts[name][0][3].ToString();

                description.text = LocalizationManager.GetTranslation(name + "_DESC");
                break;

            // Barracks hides the production, map totals and worker rows, so only cost and
            // description are shown.
            case "Barracks":

                buildingName.text = LocalizationManager.GetTranslation(name);

                workersPanel.gameObject.SetActive(false);
                portrait.sprite = Resources.Load<Sprite>("UIBuildings/" + name);
                productionPanel.gameObject.SetActive(false);
                mapTotalsPanel.gameObject.SetActive(false);

                goldVar.text = mainMapController.resourcesBuildingsCosts[name][0][0].ToString();
                woodVar.text = mainMapController.resourcesBuildingsCosts[name][0][1].ToString();
                stoneVar.text = mainMapController.resourcesBuildingsCosts[name][0][2].ToString();
                ironVar.text = mainMapController.resourcesBuildingsCosts[name][0][3].ToString();

                description.text = LocalizationManager.GetTranslation(name + "_DESC");
                break;
        }

        // The overlay opens after the content is filled; ClosePanel closes it again.
        darkPanel.Open();
    }

    /// <summary>
    /// Picks the tooltip text from the hovered object's name. A name that matches no case leaves
    /// the current tooltip as it is.
    /// </summary>
    private void OnPointerEnter(GameObject hovered) {
        string tag = hovered.name;

        switch (tag) {

            case "CloseButton":
                GUIManager.GUIMain.ttp.SetTooltip("Close (Unpause game)");
                break;

            case "Stone":
                GUIManager.GUIMain.ttp.SetTooltip("Stone cost");
                break;

            case "Iron":
                GUIManager.GUIMain.ttp.SetTooltip("Iron cost");
                break;

            case "Wood":
                GUIManager.GUIMain.ttp.SetTooltip("Wood cost");
                break;

            case "Gold":
                GUIManager.GUIMain.ttp.SetTooltip("Gold cost");
                break;

            case "AmountInMap":
                // The #A placeholder receives the localized building name shown in the title.
                GUIManager.GUIMain.ttp.SetTooltip("Number of #A in map", buildingName.text);
                break;

            case "Worker":
                GUIManager.GUIMain.ttp.SetTooltip("Available workers");
                break;

            case "Production":
                GUIManager.GUIMain.ttp.SetTooltip("Production bonus");
                break;

            case "MapProduction":
                GUIManager.GUIMain.ttp.SetTooltip("Overall production");
                break;

            case "Health":
                GUIManager.GUIMain.ttp.SetTooltip("Building health");
                break;

            case "Armor":
                GUIManager.GUIMain.ttp.SetTooltip("Building armor");
                break;
        }
    }

    void Update() {
        // Detects the Builder's Tent by comparing the displayed title with its translation, which
        // is fetched every frame while the panel is active. Other buildings leave workersVar
        // untouched.
        if (buildingName.text == LocalizationManager.GetTranslation("Builder's Tent"))
            workersVar.text = MapManager.mm.FreeBuildersCount() + "/" + MapManager.mm.allBuilders;
    }

    private void OnPointerExit(GameObject hovered) {
        // Any tracked object losing the pointer hides the tooltip, whichever one was shown.
        GUIManager.GUIMain.ttp.HideTooltip();
    }
}
