/*
 * Coordinates the battle-screen interface. It listens for two event-manager phases. On the awaken
 * event it becomes the shared GUIMain instance. On the init event it computes canvas scale
 * factors, loads the tower, building and ability text tables from Resources, wires the settings
 * and tutorial buttons and initialises child panels. The Open methods keep the side panels apart
 * by closing each other panel whose open flag is set, while the matching Close methods only clear
 * their own flag. Battle buttons start the first wave or force the next one through
 * EnemiesManager, and Update raises the game-over panel once castle health runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using System;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;

using UnityEngine.Analytics;

/// <summary>
/// Non-generic subclass of the string-to-sprite dictionary, since Unity does not serialize generic
/// types directly; the two classes below do the same for ability and temple icons.
/// </summary>
[System.Serializable]
public class TowerIconsDict : SerializableDictionary<string, Sprite> { }

[System.Serializable]
public class AbilitiesIconsDict : SerializableDictionary<string, Sprite> { }

[System.Serializable]
public class TempleAbilitiesDict : SerializableDictionary<string, Sprite> { }
/// <summary>
/// Scene-level UI coordinator reached through the static GUIMain; other scripts, such as
/// GameOverPanel in its Start, store themselves in its fields or call its methods.
/// </summary>
public class GUIManager : MonoBehaviour {
    /// <summary>
    /// Set by AwakeCall to the first instance that handles the awaken event, and null until then.
    /// </summary>
    public static GUIManager GUIMain;

    public bool tooltipsEnabled = true;

    public TowerIconsDict towerIconsSprites = new TowerIconsDict();
    public AbilitiesIconsDict abilitiesIconsSprites = new AbilitiesIconsDict();

    public TempleAbilitiesDict templeIconSprites = new TempleAbilitiesDict();

    public BarracksUIPanel _barracksUI;
    public bool barracksUIOpen;

    public Camera UICamera;


    /// <summary>
    /// Ratios of screen size to the canvas scaler's reference resolution, set in InitCall; a
    /// 1920x1080 screen with a 1280x720 reference gives 1.5 for both.
    /// </summary>
    public float currentYScaleFactor;
    public float currentXScaleFactor;

    public BuilderPanelManager bpm;

    public MapManager mainMapController;

    public ScreamingHeimerManager screamingHeimer;


    public LowerLeftUI lowerLeftUI;
    public LowerRightUI lowerRightUI;
    public CooldownAbilitiesPanelUI cooldownAbilitiesUI;

    public Button settingsButton;
    public Button tutorialButton;

    public TowerStatsPanel towerStatsGUI;
    public bool towerStatsPanelOpen;

    public TowerTooltip Tttp;
    public ProductionTooltip Pttp;
    public CostsTooltip Cttp;
    public BuildingsCostTooltip BCttp;
    public ScoutTooltip scTtp;

    /// <summary>
    /// Filled by LoadAbilitiesDetails, keyed by the single character in the first field of each
    /// line.
    /// </summary>
    public Dictionary<char, AbilityDetails> abilityDetails;

    public GameOverPanel gameOver;
    public WinPanel victoryPanel;

    public SoundGUI soundPanel;
    public LowerBarManager lowerGUI;

    public TowersEncyclopediaGUI towerEnGUI;
    public ResourcesBuildingPanelGUI buildingsEnGUI;

    public ResourcesUIPanel resourcesUI;

    public TowerStackSelector towerStackSelector;
    public bool towerStackSelectorOpen;

    public DialogBoxUI dialogBox;
    /// <summary>
    /// Keyed by the first pipe-separated field of each line in the description files; both tables
    /// are created fresh in InitCall before loading.
    /// </summary>
    public Dictionary<string, string> towersDescriptions;
    public Dictionary<string, string> resourcesDescriptions;

    public SpeedUI speedUI;
    public Button startBattle;
    public Animator startBattleAnimator;
    public Button newWave;
    public Animator newWaveAnimator;

    public MainMapTooltip ttp;
    public AbilitiesTooltip attp;

    public bool scoutingPhase;

    public List<Sprite> rankIcons;

    public TowerUI towerUI;
    /// <summary>
    /// Each open flag is set by its Open method and cleared by its Close method, and the Open
    /// methods read the other flags to decide which panels to close.
    /// </summary>
    public bool towerUIOpen;

    public ResourcesUIPanel resourcesUIPanel;
    public bool resourcesUIPanel_open;

    public ConstructionSitePanel constructionSiteUIPanel;
    public bool constructionSiteUIPanel_open;

    public BarracksUIPanel barracksUIPanel;
    public bool barracksUIPanel_open;

    public DynamicBuildingMenu dynBuildMenu;
    public bool buildingMenuPanel_open;

    public NewUnitsUIManager newUnitsNotificationsUI;

    public ResourcesPanelUI resourcesPanel;

    /// <summary>
    /// ScoutsTowersInMap sets this to -1 or 0 and EnableScouts sets it to 1; the ScoutsButton
    /// tooltip text is picked from it.
    /// </summary>
    public int reportState; //-1 No Scouts, 0 not ready, 1 ready     
    /// <summary>
    /// Toggles the temporary exit panel, using the speed manager's exitPanelOpen flag to tell
    /// whether it is showing.
    /// </summary>
    public void OpenSettings()
    {
        if (!SpeedManager._sm.exitPanelOpen)
        {
            TempExitPanel._tep.OpenPanel();
        }
        else
        {
            TempExitPanel._tep.ClosePanel();
        }
    }

    public void OpenTutorial()
    {
        MicroTutorial.mt.Open(false, false);
    }

    /// <summary>
    /// Marks the tower panel open, closes the resources, construction site, barracks and building
    /// menu panels if their flags are set, then collapses both lower-left lists; the tower stack
    /// selector is not closed here.
    /// </summary>
    public void OpenTowerMenu()
    {
        towerUIOpen = true;
        //we close whatever is visible
        if (resourcesUIPanel_open)
        {
            resourcesUIPanel.ClosePanel();
        }
        if (constructionSiteUIPanel_open)
        {
            constructionSiteUIPanel.ClosePanel();
        }
        if (barracksUIOpen)
        {
            barracksUIPanel.ClosePanel();
        }
        if (buildingMenuPanel_open)
        {
            dynBuildMenu.CloseMenu();
        }

        lowerLeftUI.CloseBuildings();
        lowerLeftUI.CloseTowers();

    }

    /// <summary>
    /// Clears the flag only and hides nothing itself.
    /// </summary>
    public void CloseTowerMenu()
    {
        towerUIOpen = false;
    }

    /// <summary>
    /// Same closing pattern as OpenTowerMenu, but it also closes the tower panel and the tower
    /// stack selector when they are open.
    /// </summary>
    public void OpenResourcesPanel()
    {
        resourcesUIPanel_open = true;
        //we close whatever is visible
        if (constructionSiteUIPanel_open)
        {
            constructionSiteUIPanel.ClosePanel();
        }
        if (barracksUIOpen)
        {
            barracksUIPanel.ClosePanel();
        }
        if (buildingMenuPanel_open)
        {
            dynBuildMenu.CloseMenu();
        }
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
        if (towerStackSelectorOpen)
        {
            towerStackSelector.ClosePanel();
        }
        lowerLeftUI.CloseBuildings();
        lowerLeftUI.CloseTowers();
    }


    public void CloseResourcesPanel()
    {
        resourcesUIPanel_open = false;
    }


    /// <summary>
    /// Closes the resources, barracks, building menu, tower and stack selector panels, the same set
    /// used by OpenBarracksPanel below with barracks swapped for construction site.
    /// </summary>
    public void OpenConstructionSitePanel()
    {
        constructionSiteUIPanel_open = true;
        if (resourcesUIPanel_open)
        {
            resourcesUIPanel.ClosePanel();
        }
        if (barracksUIOpen)
        {
            barracksUIPanel.ClosePanel();
        }
        if (buildingMenuPanel_open)
        {
            dynBuildMenu.CloseMenu();
        }
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
        if (towerStackSelectorOpen)
        {
            towerStackSelector.ClosePanel();
        }
        lowerLeftUI.CloseBuildings();
        lowerLeftUI.CloseTowers();
    }

    public void CloseConstructionSitePanel()
    {
        constructionSiteUIPanel_open = false;
    }

    public void OpenBarracksPanel()
    {
        barracksUIOpen = true;
        if (resourcesUIPanel_open)
        {
            resourcesUIPanel.ClosePanel();
        }
        if (constructionSiteUIPanel_open)
        {
            constructionSiteUIPanel.ClosePanel();
        }
        if (buildingMenuPanel_open)
        {
            dynBuildMenu.CloseMenu();
        }
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
        if (towerStackSelectorOpen)
        {
            towerStackSelector.ClosePanel();
        }
        lowerLeftUI.CloseBuildings();
        lowerLeftUI.CloseTowers();
    }

    public void CloseBarracksPanel()
    {
        barracksUIOpen = false;
    }

    /// <summary>
    /// Besides closing the other panels, this deselects any tower currently selected on the map
    /// before the tower panel is closed.
    /// </summary>
    public void OpenBuildingMenu()
    {
        buildingMenuPanel_open = true;
        if (resourcesUIPanel_open)
        {
            resourcesUIPanel.ClosePanel();
        }
        if (constructionSiteUIPanel_open)
        {
            constructionSiteUIPanel.ClosePanel();
        }
        if (barracksUIOpen)
        {
            barracksUIPanel.ClosePanel();
        }
        if (MapManager.mm.selectedTower != null)
        {
            MapManager.mm.selectedTower.DeselectTower();
        }
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
        if (towerStackSelectorOpen)
        {
            towerStackSelector.ClosePanel();
        }
        lowerLeftUI.CloseBuildings();
        lowerLeftUI.CloseTowers();
    }

    public void CloseBuildingMenu()
    {
        buildingMenuPanel_open = false;
    }

    /// <summary>
    /// Closes each side panel whose flag is set, without changing any flag itself and without
    /// collapsing the lower-left lists.
    /// </summary>
    public void CloseAllMenus()
    {
        if (resourcesUIPanel_open)
        {
            resourcesUIPanel.ClosePanel();
        }
        if (constructionSiteUIPanel_open)
        {
            constructionSiteUIPanel.ClosePanel();
        }
        if (barracksUIOpen)
        {
            barracksUIPanel.ClosePanel();
        }
        if (buildingMenuPanel_open)
        {
            dynBuildMenu.CloseMenu();
        }
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
        if (towerStackSelectorOpen)
        {
            towerStackSelector.ClosePanel();
        }
    }
    /// <summary>
    /// Hooks AwakeCall to the awaken-completed event; without this call this instance never claims
    /// GUIMain.
    /// </summary>
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// Keeps one GUIMain: the first instance to get here claims it, and any later, different
    /// instance destroys its own game object.
    /// </summary>
    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (GUIMain == null)
        {
            GUIMain = this;
        }
        else if (GUIMain != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Hooks InitCall to the init-completed event, so the lookups and child initialisation wait for
    /// that event.
    /// </summary>
    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    /// <summary>
    /// GameObject.Find returns null when no object named "MapManager" or "TowerStatsPanel" exists,
    /// and the chained GetComponent would then throw. The child Init calls come last, after the
    /// tables and references they may use are ready.
    /// </summary>
    private void InitCall(InitCompletedEvent e)
    {
        //get the current scaling factor to proper handle resized GUI


        currentYScaleFactor = Screen.height / transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
        currentXScaleFactor = Screen.width / transform.root.GetComponent<CanvasScaler>().referenceResolution.x;

        // Each table must exist before its loader runs, because the Read methods add straight into
        // it.
        towersDescriptions = new Dictionary<string, string>();
        LoadTowersDescriptions("TowersDescriptions");

        resourcesDescriptions = new Dictionary<string, string>();
        LoadResourcesDescriptions("BuildingsDescriptions");


        mainMapController = GameObject.Find("MapManager").GetComponent<MapManager>();
        towerStatsGUI = GameObject.Find("TowerStatsPanel").GetComponent<TowerStatsPanel>();
        towerStatsGUI.InitPanel();

        abilityDetails = new Dictionary<char, AbilityDetails>();
        LoadAbilitiesDetails("SpecialAbilitiesDetails");

        settingsButton.onClick.AddListener(() => { OpenSettings(); });
        tutorialButton.onClick.AddListener(() => { OpenTutorial(); });

        dynBuildMenu.Init();
        lowerLeftUI.InitUI();
        lowerRightUI.InitUI();
        cooldownAbilitiesUI.Init();

    }

    public void NewUnitsNewWave()
    {
        newUnitsNotificationsUI.NewWave();
    }

    /// <summary>
    /// Forwards the unit name to the new-units notification panel.
    /// </summary>
    public void ShowNewUnit(string unit)
    {
        newUnitsNotificationsUI.NewUnit(unit);
    }

    public void CloseTowerPanel()
    {
        if (towerUIOpen)
        {
            towerUI.ClosePanel();
        }
    }

    /// <summary>
    /// Refreshes the tower panel's data only while it is open, so callers need no check of their
    /// own.
    /// </summary>
    public void UpdateTowerPanel()
    {
        if (towerUIOpen)
        {
            towerUI.UpdateData();
        }
    }


    /// <summary>
    /// mapStarted guards the block, so only the first click starts the battle. That click enables
    /// spawning, resets the spawn timer, ends the waiting state, switches to fast battle music and
    /// sounds the horn.
    /// </summary>
    public void StartBattle()
    {
        if (!mainMapController.mapStarted)
        {
            EnemiesManager._enemiesManager.Shower();
            mainMapController.mapStarted = true;
            EnemiesManager._enemiesManager.spawning = true;
            EnemiesManager._enemiesManager.FirstResetTimerAndSpawning();
            EnemiesManager._enemiesManager.waitingTime = false;

            MapManager.mm.audioManager.SwapMusicTo(AudioManager.MusicMode.BFast);
            AudioController.Play("WarHorn");
        }
    }

    /// <summary>
    /// Forces the next wave at once: it skips the wait and prepares wave currWave + 1 if that wave
    /// is not ready. It then restarts spawning and the wave timer, fades corpses and updates the
    /// counter. With currWave 2 and numberOfWaves 10, the counter receives 3 and 10.
    /// </summary>
    public void NewWave()
    {
        EnemiesManager._enemiesManager.SkipWaitingTime();
        if (!EnemiesManager._enemiesManager.IsNextWavePrepared())
        {
            EnemiesManager._enemiesManager.PrepareWave(EnemiesManager._enemiesManager.currWave + 1);
        }
        
        EnemiesManager._enemiesManager.ResetTimerAndSpawning();
        EnemiesManager._enemiesManager.waitingTime = false;
        EnemiesManager._enemiesManager.spawning = true;
        CombatMapManager.cmm.FadeCorpses();
        lowerRightUI.UpdateCounter(EnemiesManager._enemiesManager.currWave + 1, EnemiesManager._enemiesManager.numberOfWaves);
        EnemiesManager._enemiesManager.ResetWavesTimer();
        AudioController.Play("WarHorn");
    }

    /// <summary>
    /// Shows the next-wave control; NewWaveDown hides it again after sounding the horn, fading
    /// corpses and refreshing the counter as NewWave does.
    /// </summary>
    public void NewWaveUp()
    {
        lowerRightUI.ShowNext();
    }

    public void NewWaveDown()
    {
        AudioController.Play("WarHorn");
        CombatMapManager.cmm.FadeCorpses();
        lowerRightUI.UpdateCounter(EnemiesManager._enemiesManager.currWave + 1, EnemiesManager._enemiesManager.numberOfWaves);
        lowerRightUI.HideNext();
    }

    /// <summary>
    /// true means scout towers exist but no report is ready yet (0); false means there are none
    /// (-1).
    /// </summary>
    public void ScoutsTowersInMap(bool val)
    {
        reportState = val ? 0 : -1;
    }

    public void EnableScouts()
    {
        reportState = 1;
    }



    public void OpenScoutsReport()
    {
        lowerRightUI.OpenScoutingReport();
    }



    /// Update is called once per frame
    void Update()
    {
        // Nothing is checked until battle map data is initialised. Game over fires when castle
        // health is zero or below, the map has not ended and ThorMode is off.
        // GameOverPanel.GameOver ignores repeat calls through its own over flag.
        if (BattleMapScriptsManager._battleMapScriptsManager.mapDataInitialized)
        {
            if (mainMapController.currentCastleHealth <= 0 && !mainMapController.mapEnded && !mainMapController.ThorMode)
            {
                mainMapController.GameEnded();
                gameOver.GameOver();
            }
        }

        // Pressing F7 activates the marker on the screaming heimer manager.
        if (Input.GetKeyDown(KeyCode.F7))
        {
            screamingHeimer.ActivateMarker();
        }
    }

    public bool LoadResourcesDescriptions(string file)
    {

        TextAsset descriptions = (TextAsset)Resources.Load(string.Concat("Buildings/", file), typeof(TextAsset));
        string[] lines = descriptions.text.Split('\n');
        foreach (string line in lines)
        {
            if (line.TrimEnd('\r').Length > 0 && line[0] != '#')
            {
                ReadResourcesDescription(line);
            }
        }
        return true;
    }


    /// <summary>
    /// Splits on '|' and stores field 0 as the key and field 1 as the text, so "Farm|Grows food"
    /// stores "Grows food" under "Farm". Extra fields are ignored. A line without '|' throws
    /// IndexOutOfRangeException, and a repeated key makes Dictionary.Add throw ArgumentException.
    /// </summary>
    public void ReadResourcesDescription(string line)
    {
        string[] splitedLine = line.Split('|');
        resourcesDescriptions.Add(splitedLine[0], splitedLine[1]);


    }

    /// <summary>
    /// Same path and line filtering as LoadResourcesDescriptions, feeding towersDescriptions
    /// instead.
    /// </summary>
    public bool LoadTowersDescriptions(string file)
    {

        TextAsset descriptions = (TextAsset)Resources.Load(string.Concat("Buildings/", file), typeof(TextAsset));
        string[] lines = descriptions.text.Split('\n');
        foreach (string line in lines)
        {
            if (line.TrimEnd('\r').Length > 0 && line[0] != '#')
            {
                ReadTowerDescription(line);
            }

        }

        return true;
    }

    /// <summary>
    /// Same format and failures as ReadResourcesDescription: the key comes before the first '|' and
    /// the text after it.
    /// </summary>
    public void ReadTowerDescription(string line)
    {
        string[] splitedLine = line.Split('|');
        towersDescriptions.Add(splitedLine[0],splitedLine[1]);


    }

    /// <summary>
    /// Same line filtering as the description loaders, feeding abilityDetails.
    /// </summary>
    public bool LoadAbilitiesDetails(string file)
    {
        TextAsset descriptions = (TextAsset)Resources.Load(string.Concat("Buildings/",file), typeof(TextAsset));
        string[] lines = descriptions.text.Split('\n');
        foreach (string line in lines)
        {
            if (line.TrimEnd('\r').Length > 0 && line[0] != '#')
            {
                ReadAbilityDetail(line);
            }

        }

        return true;
    }

    /// <summary>
    /// Field 0 must be exactly one character, or char.Parse throws. Field 1 is the description and
    /// every later field becomes a descriptor. "F|Freezes|slow|area" yields code 'F', description
    /// "Freezes" and descriptors "slow" and "area", while a two-field line yields an empty list. A
    /// repeated code makes Add throw.
    /// </summary>
    public void ReadAbilityDetail(string line)
    {
        string[] splitedLine = line.Split('|');
        char code;
        string description;
        List<string> descriptors = new List<string>();


        code = char.Parse(splitedLine[0]);
        description = splitedLine[1];
        if (splitedLine.Length > 2)
        {
            //This means it has more descriptors...
            for (int i = 2; i < splitedLine.Length; i++)
            {
                descriptors.Add(splitedLine[i]);
            }
        }

        AbilityDetails detail = new AbilityDetails(code, description, descriptors);

        abilityDetails.Add(code, detail);


    }

    /// <summary>
    /// Matches on the hovered object's name: "RepairButton" shows the repair tooltip, and the
    /// GameObject overload of OnPointerExit hides it for the same name.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        string theName = hovered.name;

        if (theName == "RepairButton")
        {
            ttp.SetTooltip("Repair tool");
        }
    }

    private void OnPointerExit(GameObject hovered)
    {
        string theName = hovered.name;
        if (theName == "RepairButton")
        {
            ttp.HideTooltip();
        }
    }

    private void OnPointerEnter(BaseEventData dataObject)
    {

    }

    /// <summary>
    /// For the object named "ScoutsButton", the tooltip text follows reportState; any value other
    /// than -1, 0 or 1 leaves the tooltip as it is.
    /// </summary>
    private void OnPointerEnter(BaseEventData dataObject, GameObject hovered)
    {
        string theName = hovered.name;

        if (theName == "ScoutsButton")
        {
            switch (reportState)
            {
                case -1:
                    ttp.SetTooltip("No Scouts towers available");
                    break;
                case 0:
                    ttp.SetTooltip("No Scouts report available yet");
                    break;
                case 1:
                    ttp.SetTooltip("Scouts report ready for analysis");
                    break;
                default:

                    break;
            }
        }


    }

    /// <summary>
    /// Hides the tooltip whatever was hovered, and does nothing when ttp is unassigned.
    /// </summary>
    private void OnPointerExit()
    {
        if (ttp != null)
            ttp.HideTooltip();
    }

}

/// <summary>
/// Holds one parsed ability line; descriptors refers to the list passed to the constructor rather
/// than to a copy.
/// </summary>
public class AbilityDetails
{


    public char code;
    public string description;
    public List<string> descriptors;

    public AbilityDetails(char code, string desc, List<string>descriptors)
    {
        this.code = code;
        this.description = desc;
        this.descriptors = descriptors;
    }
}
