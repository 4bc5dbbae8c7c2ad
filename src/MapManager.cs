/*
 * Runs one battle map: it holds the player's gold, wood, stone and iron, castle health, builder
 * slots, the current selection and the cost and ability tables. Three public methods each
 * subscribe a private handler once to an EventManager event; the InitCompletedEvent handler calls
 * InitMap, which runs InitBaseMap to load text-asset tables and then sets the starting stock for
 * the difficulty. FixedUpdate rebuilds resource labels, ticks builder respawn timers and gives the
 * oldest queued site to a free builder. Placement helpers build [row, column] cell lists that are
 * checked against GridManager.gm.grid before a Build method instantiates a site and either starts
 * a builder through AStarManager or queues it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using System;
using System.Text;

// MapManager class controls the uppermost aspects of our map
public class MapManager : MonoBehaviour
{
    /// <summary>
    /// Static instance set by AwakeCall to the first MapManager that handles AwakenCompletedEvent;
    /// several instance methods below reach fields through mm rather than this, so both must refer
    /// to the same object.
    /// </summary>
    public static MapManager mm;

    /// <summary>
    /// Header only groups the following flags in the Unity Inspector. buildingTower is set by
    /// InitTowerBuilding and cleared when BuildConstructionSite accepts a tower site.
    /// </summary>
    [Header("States of Interaction")]
    //the buildingTower is Only for ui feedback
    public bool buildingTower;
    /// <summary>
    /// Set by InitBuilding and cleared only when BuildConstructionSite accepts a non-tower site; a
    /// rejected site leaves it set.
    /// </summary>
    public bool buildingResources;
    public bool hasBalloonSelected;
    public bool isPlacingFixedFire;
    public bool hasRepairTool;
    public bool isShouting;

    //Difficult level in game
    public int diffLevel = 1;
    public int builtTowers;

    /// <summary>
    /// Passed with diffLevel to EnemiesManager.InitEnemiesSystem in InitBaseMap. AwakeCall gives it
    /// a first value, and InitMap overwrites it with its wavePseudoRandom argument before that
    /// call.
    /// </summary>
    public bool isPseudoRandom;
    //variable to keep track of any open feedback form window
    public bool feedbackFormOpen;
    public bool surrenderToKrovans;
    //for representation of the grid structure in integer values
	public int[,] grid;

    /// <summary>
    /// Reset to zero by the InitDependenciesEvent handler.
    /// </summary>
    public int scoutTowersInMap;

    //in order to compare and put only 1 LJ there
    public List<int[]> lumberJackBuilding;
    /// <summary>
    /// Created empty in InitBaseMap next to lumberJackBuilding. The mine and quarry rule in
    /// checkPlacementResources looks cells up in GridManager.gm.mineQuarryCells.
    /// </summary>
    public List<int[]> ironMineQuarryBuilding;

    // First key is the TOWER NAME, then the KEY -> UPGRADE ID, then the lists of values per level (GOLD, WOOD, STONE, IRON, EXP)
	public Dictionary<string, Dictionary<char, List<List<int>>>> upgradesCosts;
    public Dictionary<string, List<List<int>>> resourcesBuildingsCosts;

    public bool showHealthBars = true;

    /// <summary>
    /// mapEnded is set by GameEnded; once it is true, FixedUpdate still rebuilds the labels but
    /// stops ticking builder timers and dispatching queued sites.
    /// </summary>
    public bool mapStarted, mapEnded;

    /// <summary>
    /// The Gold, Wood, Stone and Iron methods change these with a floor of zero and refresh the
    /// panel; InitMap and the InitDependenciesEvent handler assign them directly.
    /// </summary>
    public int gold, wood, stone, iron;

    /// <summary>
    /// Read by CalculateTotalScore: experience is scaled by the castle and kill ratios, each killed
    /// worker subtracts two points and each point of totalDamageRepaired adds two.
    /// </summary>
    public int experience, totalKills, totalEnemies, totalDamageToTowers, totalDamageRepaired, killedWorkers, killedSoldiers;

    /// <summary>
    /// Both are set together from the difficulty in InitMap; their ratio gives the castle part of
    /// the score.
    /// </summary>
    public int	castleHealth, currentCastleHealth;

    /// <summary>
    /// Rebuilt in InitMap from objects tagged "Tower" at that moment; PauseTowers and GameEnded
    /// walk it.
    /// </summary>
    public List<TowerManager> towersInMap;

    /// <summary>
    /// Current selection; SelectTower, SelectSite and SelectURSite decide which of the other
    /// selections are cleared or kept, as described at each method.
    /// </summary>
    public TowerManager selectedTower;
    public BombardierManager selectedBombardier;
    public ConstructionSiteManager selectedConstructionSite;
    public ResourceBuildingManager selectedResourcesBuilding;

    /// <summary>
    /// Name set by InitBuilding; checkPlacementResources picks its cell rule from it.
    /// </summary>
    public string resBuildingInConstruction;

    public List<CellGrid> castleCellGrids;
    //For the Tent
    public List<CellGrid> tentCellGrids;

	/// <summary>
	/// Set true in InitBaseMap; while it is true, a tower losing its selection also has its area
	/// hidden.
	/// </summary>
	public bool showOnlySelectedArea;
    /// <summary>
    /// Ability letter to three Ability entries, one per level, filled from '%' lines by
    /// ReadSpecialAbilities. CheckAbilityCost reads only the goldCost of the first entry, which the
    /// reader sets to the same value on all three.
    /// </summary>
    public Dictionary<char, List<Ability>> specialAbilitiesDesc;
    /// <summary>
    /// All twelve letters A to L start at level 0 in InitBaseMap.
    /// </summary>
    public Dictionary<char, int> abilitiesLevels;
    /// <summary>
    /// Tower type to the ability letters listed on its '@' line.
    /// </summary>
    public Dictionary<string, List<char>> abilitiesPerTowerType;
    public Dictionary<char, string> abilitiesNames;

	public float arrowSize;

    public bool ThorMode, TowersThorMode, hiringSoldier;

    //Flags for tech things
    public bool barracksBuilt;
    public int barracksLevel;

    public float 
        speedModifierBuilders, 
        buildersWorkingModifier, 
        globalFireRateModifier, 
        goldLootModifier;

    //reference ranged
    public Vector3 rangeReference;

    //soldier variables
    public Dictionary<string, Soldier> soldierStats;
    public AStarManager pathfinderManager;
    /// <summary>
    /// Starting builder count, 2 plus the builders bonus, set in InitMap and copied to allBuilders.
    /// The number free at any moment comes from buildersStatus through FreeBuildersCount.
    /// </summary>
    public int freeBuilders;
    /// <summary>
    /// Five seconds scaled by the respawn modifier in InitMap; each timer in buildersRespawnTimers
    /// is built with this value.
    /// </summary>
    public float buildersRespawnTime;
    public int currBuilder, allBuilders;
    public int[] BuilderStart;
    /// <summary>
    /// Builder index 0 to 4 mapped to a status code. FirstFreeBuilder, FreeBuilders and
    /// FreeBuildersCount treat only 1 as free; SetBuilderStatus shows the working icon for 2 and
    /// hides it for any other code.
    /// </summary>
    public Dictionary<int, int> buildersStatus;

    public ConstructionSiteManager selectedSite;
    public UpgradeRepairSiteManager selectedURSite;

    /// <summary>
    /// One timer per builder index 0 to 4, created in InitMap; UpdateBuilderRespawnTimers advances
    /// only those flagged respawning.
    /// </summary>
    public Dictionary<int, BuilderRespawnTimer> buildersRespawnTimers;

    /// <summary>
    /// First-in, first-out list of upgrade, repair and construction sites that found no free
    /// builder. FixedUpdate hands the head to a builder, at most one per fixed step, and the site's
    /// pathNumber decides where that builder starts.
    /// </summary>
    public List<Site> queuesSites;
	
    //To generate new Builders Tent
    public bool hasBuildersTent;
    /// <summary>
    /// When a site's pathNumber is nonzero, builders start here; its Y becomes index 0 and its X
    /// index 1 of the start coordinates, matching the [row, column] order of grid cells.
    /// </summary>
    public CellGrid tentStartingPoint;

	/// <summary>
	/// Found by tag in InitCall.
	/// </summary>
	public AudioManager audioManager;

    //To check the modifiers
    public float resourcesTimerModifier;
    /// <summary>
    /// Per resource: Timer is the payout period, Subtimer the countdown to the next payout, Amount
    /// the base payout and MapBonus an extra added to it. InitMap sets Amount to 5 and MapBonus to
    /// 0.
    /// </summary>
    public float woodTimer, woodSubtimer, woodAmount, woodMapBonus;
    public float stoneTimer, stoneSubtimer, stoneAmount, stoneMapBonus;
    public float ironTimer, ironSubtimer, ironAmount, ironMapBonus;

    //ui
    public bool showTowersArea;

    //Place Holders and towers
    public GameObject towerPlaceHolder, areaPlaceHolder, gridTowerHolder;
    public GameObject resBuildingPlaceHolder;
    /// <summary>
    /// Carry the chosen name from InitTowerBuilding or InitBuilding to BuildConstructionSite, which
    /// reads them for costs and clears the matching one when a site is accepted.
    /// </summary>
    public string tempTowerName, tempBuildingName;
    /// <summary>
    /// Last site object instantiated by BuildRepairSite, BuildUpgradeSite or BuildConstructionSite;
    /// each call overwrites it.
    /// </summary>
    public GameObject site;

    //UI
    public string goldLabel, goldCostLabel;
    /// <summary>
    /// Resource labels are rebuilt by UpdateUIResources as the amount followed by the cost label,
    /// so gold 200 with goldCostLabel "(-80)" shows "200(-80)"; cost labels are empty outside
    /// placement.
    /// </summary>
    public string woodLabel,woodCostLabel, stoneLabel, stoneCostLabel, ironLabel, ironCostLabel, expLabel, healthLabel;

    /// <summary>
    /// Adds value, which may be negative, and clamps the result at zero, so gold 30 after Gold(-50)
    /// becomes 0; the gold panel is refreshed after every call.
    /// </summary>
    public void Gold(int value)
    {
        gold = Mathf.Clamp(gold + value, 0, int.MaxValue);
        GUIManager.GUIMain.resourcesPanel.GoldUI();
    }
    /// <summary>
    /// Same floor-at-zero rule as Gold, refreshing only the wood panel; Stone and Iron below follow
    /// the same pattern.
    /// </summary>
    public void Wood(int value)
    {
        wood = Mathf.Clamp(wood + value, 0, int.MaxValue);

        GUIManager.GUIMain.resourcesPanel.WoodUI();

    }
    public void Stone(int value)
    {
        stone = Mathf.Clamp(stone + value, 0, int.MaxValue);

        GUIManager.GUIMain.resourcesPanel.StoneUI();
    }
    public void Iron(int value)
    {
        iron = Mathf.Clamp(iron + value, 0, int.MaxValue);
        
        GUIManager.GUIMain.resourcesPanel.IronUI();
    }

	/// <summary>
	/// Subscribes AwakeCall once to AwakenCompletedEvent; that handler sets the singleton and the
	/// first difficulty and pseudo-random values.
	/// </summary>
	public void RegisterToManager()
    {
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent> (AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // The first MapManager to handle the event becomes mm; any other instance destroys its own
        // GameObject.
        if (mm == null)
        {
            mm = this as MapManager;
        }
        else if (mm != this)
        {
            Destroy(gameObject);
        }

        // The pseudo-random flag starts from the temporary player data, until InitMap sets it. It is then forced off
        // whenever a persistent player controller exists, so the order of these two checks
        // matters.
        if (TempPlayerManager.tPM != null)
        {
            isPseudoRandom = TempPlayerManager.tPM.pseudoRandom;
        }

        if (PlayerManager.playerControl != null)
        {
            isPseudoRandom = false;
        }

		// Reset to 1 here. InitMap receives the chosen difficulty as a parameter and stores it in
		// this field.
		diffLevel = 1;
    }

    /// <summary>
    /// Subscribes InitCall once to InitCompletedEvent.
    /// </summary>
    public void Init()
    {
		EventManager.Instance.AddListenerOnce<InitCompletedEvent> (InitCall);
    }

    /// <summary>
    /// Hooks up audio and starts the battle music, then calls InitMap, so the map tables and the
    /// starting stock are set up from this handler.
    /// </summary>
    private void InitCall (InitCompletedEvent e)
    {
        // An object tagged "AudioManager" with an AudioManager component must exist in the scene;
        // FindGameObjectWithTag returns null when none does, and the next line would then fail.
        GameObject audioManagerObj = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = audioManagerObj.GetComponent<AudioManager>();

        // The battle music picks from the track list; an arcade battle comes from no campaign map that loaded it.
        audioManager.onGameLoad();
        // When TestMap._tm exists, fixed volumes are loaded: master, SFX and UI at 1 and music at
        // 0.3.
        if (TestMap._tm != null)
        {
            ItemAudioSlider mv = new ItemAudioSlider(1f);
            ItemAudioSlider muv = new ItemAudioSlider(0.3f);
            ItemAudioSlider sfxv = new ItemAudioSlider(1f);
            ItemAudioSlider uiv = new ItemAudioSlider(1f);
            Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> audioSettings = new Dictionary<AudioEnums.AudioOptions, ItemAudioSlider>
            {
                { AudioEnums.AudioOptions.Master, mv },
                { AudioEnums.AudioOptions.Music, muv },
                { AudioEnums.AudioOptions.SFX, sfxv },
                { AudioEnums.AudioOptions.UI, uiv }
            };
            audioManager.LoadSettings(audioSettings);
        }

        audioManager.onBattleMapLoad();
        audioManager.StartBattleMapMusic(AudioManager.MusicMode.BSlow);
        // With a Difficulty object, its chosen difficulty is used with pseudo-random waves off;
        // without one, difficulty 1 is used with pseudo-random waves on.
        if (Difficulty.diff != null)
        {
            InitMap(Difficulty.diff.chosenDifficulty, false);
        }
        else
        {
            InitMap(1, true);
        }
    }

    /// <summary>
    /// Subscribes the private overload below once to InitDependenciesEvent; the two methods differ
    /// only by parameter list.
    /// </summary>
    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// Applies difficulty modifiers to wave timing and to the current stock, sets up the HQ, sends
    /// an analytics event, opens the battle tutorial once and adds decoration towers to the
    /// unlocked list.
    /// </summary>
    private void InitDependencies (InitDependenciesEvent e)
    {
        scoutTowersInMap = 0;
        rangeReference = new Vector3(130f, 40f, 100f);
        if (Difficulty.diff != null)
        {
            // The float wave interval is cast to int, which drops the fraction: 12.7 becomes 12.
            EnemiesManager._enemiesManager.wavesTotalController.timeBetweenWaves = (int) Difficulty.diff.mods.timeBetweenWaves;
            EnemiesManager._enemiesManager.wavesTotalController.bonusToSkipWaves = Difficulty.diff.mods.bonusToSkipWaves;
            // Scales whatever stock is held at this moment. Gold uses the start multiplier plus
            // the battle gold modifier: 200 gold with 1.2 and 0.1 gives 200 × 1.3 = 260, while
            // wood 120 × 1.2 gives 144. Mathf.RoundToInt rounds to the nearest integer and sends
            // halves to the even neighbour.
            gold = Mathf.RoundToInt((float)gold * (Difficulty.diff.mods.battleStartResources + BattleModifiersManager._bmm.goldModifier));
            wood = Mathf.RoundToInt((float)wood * Difficulty.diff.mods.battleStartResources);
            stone = Mathf.RoundToInt((float)stone * Difficulty.diff.mods.battleStartResources);
            iron = Mathf.RoundToInt((float)iron * Difficulty.diff.mods.battleStartResources);
        }
        GUIManager.GUIMain.resourcesPanel.GoldUI();

        // The HQ is set up with the castle tier unlocked in ArcadeTechManager when it exists,
        // otherwise in TechnologyManager; on map 26 the tier is fixed at 2.
        if (LevelManager._manager.mapToLoad != 26) StartCoroutine(HQManager._manager.LoadAndSetupHQ(true, ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.CastleTierUnlocked() : ArcadeTechManager._atm.CastleTierUnlocked()));
        else StartCoroutine(HQManager._manager.LoadAndSetupHQ(true, 2));

        // Arcade battles record a start time and report "ArcadeBattle"; other battles report
        // "Battle". Both events carry an empty payload, and any exception from setting the start
        // time is caught so the report still goes out.
        if (ArcadeManager._manager != null) //Battle Custom Analytics Ping
        {
            try { ArcadeManager._manager.startedPlayingMap = System.DateTime.Now; } catch (Exception e1) { }
            Dictionary<string, object> reportData1 = new Dictionary<string, object>();
            Analytics.CustomEvent("ArcadeBattle", reportData1);
        }
        else
        {
            Dictionary<string, object> reportData2 = new Dictionary<string, object>();
            Analytics.CustomEvent("Battle", reportData2);
        }

		// Campaign battles open the micro tutorial while the tutorial is active; setting
		// battleTutorialShowed keeps later battles from opening it again.
		if (CampaignManager.campaign != null && ArcadeManager._manager == null && GameDataManager._gm.data.tutorialActive && !GameDataManager._gm.data.battleTutorialShowed)
        {
            MicroTutorial.mt.Open(true);
			GameDataManager._gm.data.battleTutorialShowed = true;
        }

        // Arcade battles keep their own flag, tutorialDone, so the tutorial opens once per arcade
        // data set.
        if (ArcadeManager._manager != null && !ArcadeManager._manager._data.tutorialDone)
        {
            MicroTutorial.mt.Open(true);
            ArcadeManager._manager._data.tutorialDone = true;
        }

        #region Adding Tower for Decoration Only (Shrine, Temple, Battle Temple)

        // Outside arcade mode each of three technology IDs unlocks one decoration tower; the
        // Contains check keeps a tower from being added twice when this handler runs again with
        // the same data.
        if (ArcadeManager._manager == null)
        {
            if (TechnologyManager.techCtrl._res.unlockedTechnologies.Contains("1201") && !TechnologyManager.techCtrl._res.unlockedTowers.Contains("Shrine"))
            {
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
            }

            if (TechnologyManager.techCtrl._res.unlockedTechnologies.Contains("1203") && !TechnologyManager.techCtrl._res.unlockedTowers.Contains("Temple"))
            {
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
            }

            if (TechnologyManager.techCtrl._res.unlockedTechnologies.Contains("1204") && !TechnologyManager.techCtrl._res.unlockedTowers.Contains("Battle Temple"))
            {
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Battle Temple");
            }

            #endregion
        }
    }

    /// <summary>
    /// Unity calls this when the window gains or loses focus; the game pauses through SpeedManager
    /// on loss and resumes on return.
    /// </summary>
    private void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            SpeedManager._sm.SystemUnpause();
        }
        else
        {
            SpeedManager._sm.SystemPause();
        }
    }

    //Init Map Level
    private void InitBaseMap()
    {

        //here we take the grid from the grid manager
        grid = GridManager.gm.grid;
        // grid now refers to the same array object as GridManager.gm.grid, since arrays are
        // reference types; the placement checks below read GridManager.gm.grid directly.
        GridManager.gm.BuildMineQuarryCells();
        // Each table is recreated here, so a second call starts from empty ones. The readers use
        // Dictionary.Add, which throws ArgumentException on a repeated key, so each asset must
        // list every key once.
        upgradesCosts = new Dictionary<string, Dictionary<char, List<List<int>>>>();
        resourcesBuildingsCosts = new Dictionary<string, List<List<int>>>();
        specialAbilitiesDesc = new Dictionary<char, List<Ability>>();
        abilitiesLevels = new Dictionary<char, int>{
            {'A', 0},
            {'B', 0},
            {'C', 0},
            {'D', 0},
            {'E', 0},
            {'F', 0},
            {'G', 0},
            {'H', 0},
            {'I', 0},
            {'J', 0},
            {'K', 0},
            {'L', 0}
        };
        abilitiesPerTowerType = new Dictionary<string, List<char>>();
        abilitiesNames = new Dictionary<char, string>{
            {'A', "Critical"},
            {'B', "Caltrops"},
            {'C', "Nets"},
            {'D', "Hunter"},
            {'E', "Harpoon"},
            {'F', "Barrage Fire"},
            {'G', "Cloud of Smoke"},
            {'H', "Boiling Oil"},
            {'I', "Poison Arrows"},
            {'J', "Flaming Arrows"},
            {'K', "Dog Kennels"},
            {'L', "Iron Discipline"}
        };

        //Soldiers Related
        soldierStats = new Dictionary<string, Soldier>();

        // The cost readers run after the ability and soldier readers; ReadResourcesBuildingCosts
        // asks ArcadeTechManager or TechnologyManager for a cost modifier, so one of them must
        // exist before this point.
        LoadSpecialAbilities("SpecialTowersAbilities");
        LoadSoldierStats("SoldiersStats");

        //Upgrade Dictionary is Loaded from a txt file
        LoadUpgradeCosts("UpgradesCosts");
        LoadBuildingsCosts("ResourcesCampsCosts");

        showOnlySelectedArea = true;
	
		arrowSize = 1.5f;

        lumberJackBuilding = new List<int[]>();
        ironMineQuarryBuilding = new List<int[]>();

        //Init of Enemies before initiating the battle - ALWAYS BEFORE TO BE BEFORE THE TOWERS
        EnemiesManager._enemiesManager.InitEnemiesSystem(diffLevel, isPseudoRandom);

        // Five builder slots, the first initBuilders of them with status 1. With a bonus of 1,
        // initBuilders is 3 and the statuses are {0:1, 1:1, 2:1, 3:0, 4:0}. A bonus of 3 or more
        // makes all five free, and the loop never adds more than five slots.
        buildersStatus = new Dictionary<int, int>();
        int initBuilders = 2 + (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.BuildersNumberBonus() : ArcadeTechManager._atm.BuildersNumberBonus());
		for (int i = 0; i < 5; i++)
        {
            if (i < initBuilders)
            {
                buildersStatus.Add(i, 1);
            }
            else
            {
                buildersStatus.Add(i, 0);
            }
        }
    }

    /// <summary>
    /// Returns the key of the first status-1 entry in the dictionary's enumeration order, or -1
    /// when no builder is free.
    /// </summary>
    public int FirstFreeBuilder()
    {
        foreach (KeyValuePair<int, int> entry in buildersStatus)
        {
            if (entry.Value == 1)
            {
                return entry.Key;
            }
        }

        return -1;
    }

    /// <summary>
    /// Stops at the first status-1 entry, so it answers without counting all slots.
    /// </summary>
    public bool FreeBuilders()
    {
        foreach (KeyValuePair<int, int> entry in buildersStatus)
        {
            if (entry.Value == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// The local freeBuilders hides the field of the same name; this count leaves the field
    /// unchanged.
    /// </summary>
    public int FreeBuildersCount()
    {
        int freeBuilders = 0;

        foreach (KeyValuePair<int, int> entry in buildersStatus)
        {
            if (entry.Value == 1)
            {
                freeBuilders++;
            }
        }

        return freeBuilders;
    }

    /// <summary>
    /// The indexer sets the status, or adds the key if it is missing. Status 2 requires
    /// GUIManager.GUIMain and an icon at this builder index; other statuses skip the icon when
    /// GUIMain is null.
    /// </summary>
    public void SetBuilderStatus(int builder, int status)
    {
        buildersStatus[builder] = status;

        if (status == 2)
        {
            GUIManager.GUIMain.bpm.buildersIcons[builder].workingIcon.SetActive(true);
        }
        else
        {
            if (GUIManager.GUIMain != null) 
                GUIManager.GUIMain.bpm.buildersIcons[builder].workingIcon.SetActive(false);
        }
    }

    public int GetDifficultLevel()
    {
        return diffLevel;
    }

    /// <summary>
    /// Cost is the level-0 goldCost raised by the battle modifier and rounded up: goldCost 30 with
    /// modifier 0.25 gives 37.5, so 38 gold is needed, and holding exactly that passes. An unknown
    /// letter throws KeyNotFoundException.
    /// </summary>
    public bool CheckAbilityCost(char ability)
    {
		if (Mathf.CeilToInt((float)specialAbilitiesDesc[ability][0].goldCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)) <= gold)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule, with the base cost taken from TowerAbilitiesManager, whose abilitiesStats is
    /// indexed by the enum's integer value.
    /// </summary>
    public bool CheckAbilityCost(TowerAbilityIDs ability)
    {
        if (Mathf.CeilToInt((float)TowerAbilitiesManager._manager.abilitiesStats[(int)ability].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)) <= gold)
        {
            return true;
        }

        return false;
    }

    //the main init
    public void InitMap(int diffLevel, bool wavePseudoRandom)
    {
        // The parameter hides the field, so this. is needed; both fields must be set before
        // InitBaseMap, which passes diffLevel and isPseudoRandom to the enemy system.
        this.diffLevel = diffLevel;
        isPseudoRandom = wavePseudoRandom;
        InitBaseMap();

        //Init the towers and set them the actualValues from linkedList
        towersInMap = new List<TowerManager>();

        //here we check for towers!
        GameObject[] towers = GameObject.FindGameObjectsWithTag("Tower");
        // Only towers already in the scene when this runs are gathered here.
        for (int i = 0; i < towers.Length; i++)
        {
            GameObject tower = towers[i];
            towersInMap.Add(tower.GetComponent<TowerManager>());
        }

        // A persistent PlayerManager decides through GameDataManager; TempPlayerManager is
        // consulted only when no PlayerManager exists.
        bool isFirstTutorial = false;
        if (PlayerManager.playerControl != null)
        {
            if (GameDataManager._gm.IsFirstTutorial())
            {
                isFirstTutorial = true;
            }
        }
        else if (TempPlayerManager.tPM != null)
        {
            if (TempPlayerManager.tPM.isFirstTutorialMap)
            {
                isFirstTutorial = true;
            }
        }

        //and then we put the things needed for any difficult..
        if (isFirstTutorial)
        {
            // The first tutorial map ignores the difficulty and uses its own stock and castle
            // health.
            gold = 150;
            wood = iron = stone = 100;
            castleHealth = currentCastleHealth = 100;
        }
        else
        {
            // Higher difficulty gives less stock and castle health: level 0 starts with 250 gold,
            // 160 of each other resource and 150 castle health, level 2 with 170, 100 and 80.
            switch (diffLevel)
            {
                case 0:

                    //init resources for the map!
                    gold = 250;
                    wood = iron = stone = 160;
                    castleHealth = currentCastleHealth = 150;
                    break;

                case 1:

                    //init resources for the map!
                    gold = 200;
                    wood = iron = stone = 120;
                    castleHealth = currentCastleHealth = 100;
                    break;

                case 2:

                    //init resources for the map!
                    gold = 170;
                    wood = iron = stone = 100;
                    castleHealth = currentCastleHealth = 80;
                    break;

                // Any other level leaves the stock and castle health as they were before this
                // call.
                default:
                    break;
            }
        }

        //Resources Begin
        float time = 4f;

        // ArcadeTechManager is used when it exists, otherwise TechnologyManager; the builder
        // values below make the same choice.
        resourcesTimerModifier = ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.ResourcesTimerModifier() : ArcadeTechManager._atm.ResourcesTimerModifier();

        // The period is 4 s × (1 + modifier), so a modifier of 0.5 gives 6 s. The countdown starts
        // at the full period, so the first payout comes one full period after ticking begins.
        woodSubtimer = woodTimer = time * (1f + resourcesTimerModifier);
        woodMapBonus = 0;

        stoneSubtimer = stoneTimer = time * (1f + resourcesTimerModifier);
        stoneMapBonus = 0;

        ironSubtimer = ironTimer = time * (1f +  resourcesTimerModifier);
        ironMapBonus = 0;

        woodAmount = stoneAmount = ironAmount = 5;

        // A respawn modifier of -0.2 gives 5 × 0.8 = 4 s.
        buildersRespawnTime = 5f * (1f + (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.BuildersRespawnModifier() : ArcadeTechManager._atm.BuildersRespawnModifier()));
        // Same formula as initBuilders in InitBaseMap, but here the result is not limited to five.
        freeBuilders = 2 + (ArcadeTechManager._atm == null ? TechnologyManager.techCtrl.BuildersNumberBonus() : ArcadeTechManager._atm.BuildersNumberBonus());

        buildersRespawnTimers = new Dictionary<int, BuilderRespawnTimer>();

        // Must follow the respawn time above, since each timer receives it when built; the five
        // indices match the builder slots.
        for (int i = 0; i < 5; i++)
        {
            BuilderRespawnTimer timer = new BuilderRespawnTimer(buildersRespawnTime);
            buildersRespawnTimers.Add(i, timer);
        }

        // A fresh queue drops any sites left from an earlier map.
        queuesSites = new List<Site>();

        //Builders
        allBuilders = freeBuilders;

        // Called last, once counts, timers and statuses are in place.
        GUIManager.GUIMain.bpm.Init();
        //Resources End

    }

    /// <summary>
    /// Each call counts every resource down by Time.fixedDeltaTime, so the periods hold in seconds
    /// when this is called once per fixed step.
    /// </summary>
    public void ResourcesUpdate()
    {
        WoodUpdate();
        StoneUpdate();
        IronUpdate();
    }

    public void WoodUpdate()
    {
        // The payout step does not count down, so one cycle lasts the decrement steps plus one.
        // The amount is truncated to int: base 5, battle bonus 1.5 and tech bonus 2 give 8.5, and
        // 8 wood is added. The tech bonus comes from TechnologyManager when it exists, otherwise
        // from ArcadeTechManager.
        if (woodSubtimer <= 0)
        {
            // The subtimer resets to woodTimer, which already holds the timer modifier applied
            // in InitMap. For example, with time 4 and modifier -0.25 every payout comes after 3 s.
            woodSubtimer = woodTimer;

            int woodIncrease = 0;

            if (TechnologyManager.techCtrl != null)
            {
                woodIncrease = TechnologyManager.techCtrl.WoodProductionBonus();
            }
            else
            {
                woodIncrease = ArcadeTechManager._atm.WoodProductionBonus();
            }
            Wood((int)(woodAmount + BattleModifiersManager._bmm.woodBonus + woodIncrease + woodMapBonus));
        }
        else
        {
            woodSubtimer -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Same cycle as WoodUpdate, with the stone timer, base amount and bonuses.
    /// </summary>
    public void StoneUpdate()
    {
        if (stoneSubtimer <= 0)
        {
            stoneSubtimer = stoneTimer;

            int stoneIncrease = 0;

            if (TechnologyManager.techCtrl != null)
            {
                stoneIncrease = TechnologyManager.techCtrl.StoneProductionBonus();
            }
            else
            {
                stoneIncrease = ArcadeTechManager._atm.StoneProductionBonus();
            }

            Stone((int)(stoneAmount + BattleModifiersManager._bmm.stoneBonus + stoneIncrease + stoneMapBonus));
        }
        else
        {
            stoneSubtimer -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Same cycle again for iron.
    /// </summary>
    public void IronUpdate()
    {
        if (ironSubtimer <= 0)
        {
            ironSubtimer = ironTimer;

            int ironIncrease = 0;

            if (TechnologyManager.techCtrl != null)
            {
                ironIncrease = TechnologyManager.techCtrl.IronProductionBonus();
            }
            else
            {
                ironIncrease = ArcadeTechManager._atm.IronProductionBonus();
            }

            Iron((int)(ironAmount + BattleModifiersManager._bmm.ironBonus + ironIncrease + ironMapBonus));
        }
        else
        {
            ironSubtimer -= Time.fixedDeltaTime;
        }
    }

    /// <summary>
    /// Lets each tower in towersInMap react to the paused map.
    /// </summary>
    public void PauseTowers()
    {
        foreach (TowerManager tower in towersInMap)
        {
            tower.OnPausedMap();
        }
    }

    /// <summary>
    /// Only timers flagged respawning advance.
    /// </summary>
    public void UpdateBuilderRespawnTimers()
    {
        foreach (KeyValuePair<int, BuilderRespawnTimer> entry in buildersRespawnTimers)
        {
            if (entry.Value.respawning)
            {
                entry.Value.UpdateTimer();
            }
        }
    }

    /// <summary>
    /// Does nothing until the battle map data is initialised. Labels are rebuilt on every step,
    /// even while paused or after the map ends, but builder timers and the site queue only move
    /// while the game runs.
    /// </summary>
    void FixedUpdate()
    {
		if (BattleMapScriptsManager._battleMapScriptsManager.mapDataInitialized)
        {
            UpdateUIResources();

            if (!SpeedManager._sm.isPaused && !mapEnded)
            {
                UpdateBuilderRespawnTimers();

                // This is located here because this class is awake Always.
                if (queuesSites.Count > 0 && FreeBuilders())
                {
                    int pathNumber = 0;
                    // The head is tried first as a construction site, then as an upgrade or repair
                    // site; the match supplies pathNumber and target. A pathNumber of 0 starts the
                    // builder at AStarManager's builder start, any other value at the tent.
                    ConstructionSiteManager site = queuesSites[0] as ConstructionSiteManager;
                    UpgradeRepairSiteManager URsite = null;
                    bool isCSite = true;

                    if (site != null)
                    {
                        pathNumber = site.pathNumber;
                        isCSite = true;
                    }
                    else
                    {
                        URsite = queuesSites[0] as UpgradeRepairSiteManager;

                        if (URsite != null)
                        {
                            pathNumber = URsite.pathNumber;
                            isCSite = false;
                        }
                    }

                    if (pathNumber == 0)
                    {
                        if (isCSite)
                        {
                            AStarManager.asm.GenerateBuilder(AStarManager.asm.startBuilders, site.coords, site.pathToSite, site);
                        }
                        else
                        {
                            AStarManager.asm.GenerateBuilder(AStarManager.asm.startBuilders, URsite.coords, URsite.pathToSite, URsite);
                        }
                    }
                    else
                    {
                        // Start coordinates in [row, column] order, built from the tent cell's Y
                        // and X.
                        int[] coords = new int[2];
                        coords[0] = mm.tentStartingPoint.Y;
                        coords[1] = mm.tentStartingPoint.X;

                        if (isCSite)
                        {
                            AStarManager.asm.GenerateBuilder(coords, site.coords, site.pathToSite, site);
                        }
                        else
                        {
                            AStarManager.asm.GenerateBuilder(coords, URsite.coords, URsite.pathToSite, URsite);
                        }
                    }

                    // The head leaves the queue only after its builder is generated; the next site
                    // waits for a later fixed step.
                    queuesSites.RemoveAt(0);
                }
            }
        }
    }

    //utility method
	public List<int[]> generatePlacement(int[] gridIndex){
		// Offsets run from -2 to 1 in rows and -1 to 1 in columns, 12 cells: centre (10, 20)
		// covers rows 8 to 11 and columns 19 to 21.
		List<int[]> placement= new List<int[]>();

        int[] index;

        // width-4 and height-3
        for (int i = -2; i < 2; i++){
			for (int j = -1; j < 2; j++){
				index = new int[2];
				index[0] = gridIndex[0]+i;
				index[1] = gridIndex[1]+j;

				placement.Add(index);
			}
		}

        return placement;
	}

    /// <summary>
    /// Centres a height × width block on gridIndex. Odd sizes extend equally both ways; even sizes
    /// extend one more cell toward negative offsets. Width 4 and height 3 at (10, 20) give left 1,
    /// right 2, top 1, bot 1, so rows 9 to 11 and columns 18 to 21, 12 cells; a 3 × 3 block is the
    /// centre plus one ring.
    /// </summary>
    public List<int[]> generateFlexiblePlacement(int[] gridIndex, int width, int height, List<int[]> gridPlacement)
    {
        List<int[]> placement = new List<int[]>();

        int[] index, topGrid, botGrid;

        int heightMod = height % 2;
        int widthMod = width % 2;

        int left, right, top, bot;

        if (widthMod == 0)
        {
            left = (width / 2) - 1;
            right = width / 2;
        }
        else
        {
            left = width / 2;
            right = width / 2;
        }

        if (heightMod == 0)
        {
            bot = (height / 2) - 1;
            top = height / 2;
        }
        else
        {
            bot = height / 2;
            top = height / 2;
        }

        topGrid = new int[2];
        topGrid[0] = gridIndex[0] + bot;
        topGrid[1] = gridIndex[1] + right;

        botGrid = new int[2];
        botGrid[0] = gridIndex[0] + top;
        botGrid[1] = gridIndex[1] + left;

        // Two extra arrays built from the offsets are appended to the caller's gridPlacement
        // before the block is generated, so that list grows on every call.
        gridPlacement.Add(topGrid);
        gridPlacement.Add(botGrid);

        for (int i = -top; i <= bot; i++)
        {
            for (int j = -right; j <= left; j++)
            {
                index = new int[2];
                index[0] = gridIndex[0] + i;
                index[1] = gridIndex[1] + j;

                placement.Add(index);
            }
        }

        return placement;
    }

    /// <summary>
    /// Every cell must lie within 0 to 63 on both axes and hold 1 in GridManager.gm.grid; the
    /// bounds test comes first so out-of-range cells never index the array. An empty list returns
    /// true.
    /// </summary>
    public bool checkPlacement(List<int[]> occupiedCells)
    {
        foreach (int[] cell in occupiedCells)
        {
			if (cell[0] < 0 || cell[0] > 63 || cell[1] < 0 || cell[1] > 63)
            {
                return false;
            }

            if (GridManager.gm.grid[cell[0], cell[1]] != 1)
            {   
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Applies the bounds test to every cell, then a rule picked by resBuildingInConstruction: a
    /// Lumberjack cell must be in lumberJackBuilding and not hold 5 or 6, an Iron Mine or Quarry
    /// cell must be in GridManager.gm.mineQuarryCells and hold 1, and a Barracks or Builder's Tent
    /// cell must hold 1. Any other name needs only the bounds test.
    /// </summary>
    public bool checkPlacementResources(List<int[]> occupiedCells)
    {
        foreach (int[] cell in occupiedCells)
        {
            if (cell[0] < 0 || cell[0] > 63 || cell[1] < 0 || cell[1] > 63)
            {
                return false;
            }

			if (resBuildingInConstruction == "Lumberjack")
            {
                if (!CheckResListContains(cell) || GridManager.gm.grid[cell[0], cell[1]] == 5 || GridManager.gm.grid[cell[0], cell[1]] == 6)
                {
                    return false;
                }
            }

            if (resBuildingInConstruction == "Iron Mine" || resBuildingInConstruction == "Quarry")
            {
                if (!CheckMineQuarryListContains(cell) || GridManager.gm.grid[cell[0], cell[1]] != 1 || GridManager.gm.grid[cell[0], cell[1]] == 5)
                {
                    return false;
                }
            }

			if (resBuildingInConstruction == "Barracks" || resBuildingInConstruction == "Builder's Tent")
            {
                if (GridManager.gm.grid[cell[0], cell[1]] != 1)
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Compares coordinates by value; List.Contains on int[] would compare array references and
    /// miss equal coordinates.
    /// </summary>
    public bool CheckResListContains(int[] newElement)
    {
        foreach (int[] element in lumberJackBuilding)
        {
            if (element[0] == newElement[0] && element[1] == newElement[1])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Same value comparison over GridManager.gm.mineQuarryCells.
    /// </summary>
    public bool CheckMineQuarryListContains(int[] newElement)
    {
        foreach (int[] element in GridManager.gm.mineQuarryCells)
        {
            if (element[0] == newElement[0] && element[1] == newElement[1])
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Starts placement of a resource building: remembers the name for the placement rule and for
    /// BuildConstructionSite, draws the valid land, shows the placeholder and cost labels, and
    /// hides props until a site is accepted. Barracks has a placeholder of its own; other names
    /// share one that is set up with the name.
    /// </summary>
    public void InitBuilding(string name)
    {
        resBuildingInConstruction = name;

        tempBuildingName = name;

        GridManager.gm.DrawGridResourcesPositionLand(name);

        GridManager.gm.gridMap.enabled = true;

		if (name == "Barracks") {
			MainBuildingManager._mbm.barracksPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
		} else {
			MainBuildingManager._mbm.buildingPlaceHolder.GetComponent<BuildPlaceHolder>().SetBuildingPlaceHolder (name);
			MainBuildingManager._mbm.buildingPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
		}

        buildingResources = true;

        PropsManager.pm.ToggleProps(false);

        setResBuildingCostLabels(name);
    }

    //for the construction of buildings 
    //First part until buildings spawned
    public void InitTowerBuilding(string name)
    {
        // Starts tower placement the same way; only Guards, Scouts, Catapult and Shrine show a
        // placeholder, and other names still set the flag, name and labels.
        GridManager.gm.DrawGridPositionsLand();

        GridManager.gm.gridMap.enabled = true;

        tempTowerName = name;

        switch (tempTowerName)
        {
            case "Guards":
				MainBuildingManager._mbm.guardsPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
                break;
            case "Scouts":
                MainBuildingManager._mbm.scoutsPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
                break;
            case "Catapult":
                MainBuildingManager._mbm.catapultPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
                break;
            case "Shrine":
                MainBuildingManager._mbm.magicPlaceHolder.GetComponent<BuildPlaceHolder>().Show();
                break;
        }
            
		buildingTower = true;
		PropsManager.pm.ToggleProps(false);
        setCostLabels(name);
    }

    /// <summary>
    /// name must be one of the five cases; any other leaves building null and the GetComponent call
    /// throws NullReferenceException. The building's ResourceBuildingManager is initialised with
    /// the coordinates and cells before it is returned.
    /// </summary>
    public ResourceBuildingManager BuildResBuilding(string name, float x, float y, int[] coords, List<int[]> occupiedCells)
    {
        GameObject building = null;

        switch (name)
        {
            case "Barracks":
				building = Instantiate (MainBuildingManager._mbm.barracksPrefab, new Vector2(x, y), Quaternion.identity);
                break;

            case "Lumberjack":
                building = Instantiate (MainBuildingManager._mbm.lumberjackPrefab, new Vector2(x, y), Quaternion.identity);
                break;

            case "Iron Mine":
                building = Instantiate (MainBuildingManager._mbm.minePrefab, new Vector2(x, y), Quaternion.identity);
                break;

		    case "Quarry":
                building = Instantiate (MainBuildingManager._mbm.quarryPrefab, new Vector2(x, y), Quaternion.identity);
                break;

            case "Builder's Tent":
                building = Instantiate (MainBuildingManager._mbm.tentPrefab, new Vector2(x, y), Quaternion.identity);
                break;
        }

        ResourceBuildingManager res = building.GetComponent<ResourceBuildingManager>();
        res.Init(name, coords, occupiedCells);
        return res;
    }

    /// <summary>
    /// Returns false at the first resource that falls short and true otherwise, names not listed
    /// included. Lumberjack checks only gold.
    /// </summary>
    public bool CheckResourcesResBuilding(string name)
    {
        switch (name)
        {
            case "Lumberjack":

			if (gold < resourcesBuildingsCosts[name][0][0])
				return false;
			
			break;

            case "Quarry":
            
			if (gold < resourcesBuildingsCosts[name][0][0])
				return false;
			else if (wood < resourcesBuildingsCosts[name][0][1])
				return false;
			else if (stone < resourcesBuildingsCosts[name][0][2])
				return false;
			else if (iron < resourcesBuildingsCosts[name][0][3])
				return false;
            
                break;
		case "Iron Mine":
		
			if (gold < resourcesBuildingsCosts[name][0][0])
				return false;
			else if (wood < resourcesBuildingsCosts[name][0][1])
				return false;
			else if (stone < resourcesBuildingsCosts[name][0][2])
				return false;
			else if (iron < resourcesBuildingsCosts[name][0][3])
				return false;

			break;
		
		case "Barracks":

		if (gold < resourcesBuildingsCosts[name][0][0])
			return false;
		else if (wood < resourcesBuildingsCosts[name][0][1])
			return false;
		else if (stone < resourcesBuildingsCosts[name][0][2])
			return false;
		else if (iron < resourcesBuildingsCosts[name][0][3])
			return false;

			break;

        case "Builder's Tent":

			if (gold < resourcesBuildingsCosts[name][0][0])
				return false;
			else if (wood < resourcesBuildingsCosts[name][0][1])
				return false;
			else if (stone < resourcesBuildingsCosts[name][0][2])
				return false;
			else if (iron < resourcesBuildingsCosts[name][0][3])
				return false;

			break;
		}    

        return true;
    }

    //before path
    public void BuildRepairSite(TowerManager ownerTower, Vector3 position, GameObject pathVis, List<CellGrid> pathVal, int pathNumber)
    {
        // The prefab follows the tower category; for a category outside the four cases, site keeps
        // the object from the previous call.
        switch (ownerTower.category)
        {
            case "Archery":
				site = Instantiate (MainBuildingManager._mbm.archeryUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Scout":
				site = Instantiate (MainBuildingManager._mbm.scoutUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Artillery":
				site = Instantiate (MainBuildingManager._mbm.artilleryUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Magic":
				site = Instantiate (MainBuildingManager._mbm.magicUpdateRepairSite, position, Quaternion.identity);
                break;
        }

        UpgradeRepairSiteManager urSite = site.GetComponent<UpgradeRepairSiteManager>();
        urSite.SetRepairSite(ownerTower, ownerTower.towerCoordinates);
        urSite.pathVis = pathVis;
        urSite.pathToSite = pathVal;

        // With a free builder one starts at once, from AStarManager's gridPos when pathNumber is 0
        // or from the tent otherwise; without one the site stores pathNumber and waits in
        // queuesSites for FixedUpdate. The preview path is destroyed in both cases.
        if (mm.FreeBuilders())
        {
            if (pathNumber == 0)
            {
                AStarManager.asm.GenerateBuilder(AStarManager.asm.gridPos, ownerTower.towerCoordinates, pathVal, urSite);
            }
            else
            {
                int[] coords = new int[2];
                coords[0] = mm.tentStartingPoint.Y;
                coords[1] = mm.tentStartingPoint.X;

                AStarManager.asm.GenerateBuilder(coords, ownerTower.towerCoordinates, pathVal, urSite);
            }  
        }
        else
        {
            urSite.pathNumber = pathNumber;
            mm.queuesSites.Add(urSite);
        }

        AStarManager.asm.DestroyPath();
    }

    /// <summary>
    /// Works like BuildRepairSite, but the site is set up as an upgrade to targetTower, looked up
    /// in MainBuildingManager's towerStatistics; a name missing there throws KeyNotFoundException.
    /// </summary>
    public void BuildUpgradeSite(TowerManager ownerTower, string targetTower, Vector3 position, GameObject pathVis, List<CellGrid> pathVal, int pathNumber)
    {
        switch (ownerTower.category)
        {
            case "Archery":
                site = Instantiate (MainBuildingManager._mbm.archeryUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Scout":
                site = Instantiate (MainBuildingManager._mbm.scoutUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Artillery":
                site = Instantiate (MainBuildingManager._mbm.artilleryUpdateRepairSite, position, Quaternion.identity);
                break;

            case "Magic":
                site = Instantiate (MainBuildingManager._mbm.magicUpdateRepairSite, position, Quaternion.identity);
                break;
        }

        UpgradeRepairSiteManager urSite = site.GetComponent<UpgradeRepairSiteManager>();
        urSite.pathVis = pathVis;
        urSite.pathToSite = pathVal;
        urSite.SetUpgradeSite(ownerTower, MainBuildingManager._mbm.towerStatistics[targetTower], ownerTower.towerCoordinates);

        if (mm.FreeBuilders())
        {
            if (pathNumber == 0)
            {
                AStarManager.asm.GenerateBuilder(AStarManager.asm.gridPos, ownerTower.towerCoordinates, pathVal, urSite);
            }
            else
            {
                int[] coords = new int[2];
                coords[0] = mm.tentStartingPoint.Y;
                coords[1] = mm.tentStartingPoint.X;

                AStarManager.asm.GenerateBuilder(coords, ownerTower.towerCoordinates, pathVal, urSite);
            }
        }
        else
        {
            urSite.pathNumber = pathNumber;
            mm.queuesSites.Add(urSite);
        }

        AStarManager.asm.DestroyPath();
    }

    //second part of building constuction after path
    //And link with different places of building
    public bool BuildConstructionSite(string name, float x, float y, int[] coord, List<int[]> occupiedCells, GameObject pathVis, List<CellGrid> pathVal, bool isTower)
    {
        // Names not listed fall back to the generic buildings site prefab.
        switch (name)
        {
            case "Guards":
                site = Instantiate (MainBuildingManager._mbm.constructionSite, new Vector2(x, y), Quaternion.identity);
                break;

            case "Scouts":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteScouts, new Vector2(x, y), Quaternion.identity);
                break;

            case "Catapult":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteArtilleries, new Vector2(x, y), Quaternion.identity);
                break;

            case "Shrine":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteMagic, new Vector2(x, y), Quaternion.identity);
                break;

            case "Lumberjack":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteBuildings, new Vector2(x, y), Quaternion.identity);
                break;

            case "Quarry":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteQuarry, new Vector2(x, y), Quaternion.identity);
                break;

            case "Iron Mine":
                site = Instantiate (MainBuildingManager._mbm.constructionSiteIronMine, new Vector2(x, y), Quaternion.identity);
                break;

            case "Barracks":
				site = Instantiate (MainBuildingManager._mbm.constructionSiteBarracks, new Vector2(x, y), Quaternion.identity);
                break;

            case "Builder's Tent":
				site = Instantiate (MainBuildingManager._mbm.constructionSiteBuildersTent, new Vector2(x, y), Quaternion.identity);
                break;

            default:
                site = Instantiate (MainBuildingManager._mbm.constructionSiteBuildings, new Vector2(x, y), Quaternion.identity);
                break;
        }

        ConstructionSiteManager cSite = site.GetComponent<ConstructionSiteManager>();

        // Tower costs come from tempTowerName, set by InitTowerBuilding, not from the name
        // parameter.
        if (isTower)
        {
            int[] towerCosts = MainBuildingManager._mbm.TowerCost(tempTowerName);

            // InitSite returns whether the site was accepted. On acceptance the grid overlay
            // returns to the player's setting, props come back, the placeholder hides and the site
            // marks its cells; on rejection the site object is destroyed, the cost labels cleared
            // and false returned, while the placement flag and name stay set.
            if (cSite.InitSite(coord, occupiedCells, pathVis, pathVal, towerCosts[0], towerCosts[1], towerCosts[2], towerCosts[3], x, y, true))
            {
                GridManager.gm.HideGridPositions();
                GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();

                PropsManager.pm.ToggleProps(true);

				MainBuildingManager._mbm.placeHolderScript.Hide();

                PropsManager.pm.ToggleProps(true);

                buildingTower = false;

                cSite.PlaceOnGrid(occupiedCells);

                // If a tower is selected it loses its selection state, but selectedTower keeps
                // pointing at it and the new site is not selected; otherwise the new site replaces
                // any selected site.
                if (selectedTower != null)
                {
                    if (showOnlySelectedArea)
                    {
                        selectedTower.HideArea();
                    }

                    selectedTower.towerSelected = false;
                }
                else
                {
                    if (selectedSite != null)
                    {
                        selectedSite.selected = false;
                        selectedSite.HidePath();
                    }
                    selectedSite = cSite;
                    selectedSite.selected = true;
                }

				tempTowerName = "";
                resetCostLabels();

                return true;
            }
            else
            {
				Destroy (site);
                resetCostLabels();
                return false;
            }
        }
        else 
        {
            // Resource building costs come from the table entry for tempBuildingName.
            if (cSite.InitSite(coord, occupiedCells, pathVis, pathVal, resourcesBuildingsCosts[tempBuildingName][0][0], resourcesBuildingsCosts[tempBuildingName][0][1], resourcesBuildingsCosts[tempBuildingName][0][2], resourcesBuildingsCosts[tempBuildingName][0][3], x, y, false))
            {
                GridManager.gm.HideGridPositions();
                GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();

                PropsManager.pm.ToggleProps(true);

                MainBuildingManager._mbm.placeHolderScript.Hide();

                buildingResources = false;
                PropsManager.pm.ToggleProps(true);

                cSite.PlaceOnGrid(occupiedCells);

                tempBuildingName = "";
                resetCostLabels();
                return true;
            }
            else
            {
				Destroy (site);
                resetCostLabels();
                return false;
            }
        }
    }

    /// <summary>
    /// Clears the previous tower's selection and any selected site before selecting the new tower;
    /// a Bombardier with a bombardierManager also shows its areas of effect.
    /// </summary>
    public void SelectTower(TowerManager selTower)
    {
        if (selectedTower != null)
        {
            if (showOnlySelectedArea)
            {
                selectedTower.HideArea();
            }

            selectedTower.towerSelected = false;
        }

        if (selectedSite != null)
        {
            DeselectSite();
        }

        selectedTower = selTower;
        selTower.SelectTower();

        if (mm.selectedTower != null && mm.selectedTower.towerName == "Bombardier" && 
                mm.selectedTower.bombardierManager != null)
        {
            mm.selectedTower.bombardierManager.ShowAreasOfEffect();
        }
    }

    /// <summary>
    /// Hides a Bombardier's areas before deselecting, then clears selectedTower.
    /// </summary>
    public void DeselectTower()
    {
        if (selectedTower != null)
        {
            if (mm.selectedTower.towerName == "Bombardier" && 
                mm.selectedTower.bombardierManager != null)
            {
                mm.selectedTower.bombardierManager.HideAreasOfEffect();
            }

            selectedTower.DeselectTower();
            selectedTower.towerSelected = false;
            selectedTower = null;
        }
    }

    /// <summary>
    /// Both branches end with the new bombardier selected; the first also deselects the previous
    /// one, even when it is the same bombardier.
    /// </summary>
    public void SelectBombardier(BombardierManager bombardier)
    {
        if (selectedBombardier != null)
        {
            selectedBombardier.DeselectBombardier();
            selectedBombardier = bombardier;
            selectedBombardier.SelectBombardier();
        }
        else
        {
            selectedBombardier = bombardier;
            selectedBombardier.SelectBombardier();
        }
    }

    public void DeselectBombardier()
    {
        if (selectedBombardier != null)
        {
            selectedBombardier.DeselectBombardier();
            selectedBombardier = null;
        }
    }

    /// <summary>
    /// A click while a tower or an upgrade/repair site is selected only clears that selection and
    /// returns without selecting this site. Clicking the selected site again does nothing; a new
    /// site shows its path and opens the construction site panel.
    /// </summary>
    public void SelectSite(ConstructionSiteManager site)
    {
        if (selectedTower != null)
        {
            if (showOnlySelectedArea)
            {
                selectedTower.HideArea();
            }

            selectedTower.towerSelected = false;
            return;
        }

        if (selectedURSite != null)
        {
            DeselectURSite();
            return;
        }

        if (selectedSite != site)
        {
            if (selectedSite != null)
            {
                DeselectSite();
            }

            selectedSite = site;
            selectedSite.DisplayPath();
            selectedSite.selected = true;

            GUIManager.GUIMain.constructionSiteUIPanel.OpenPanel(site);
        }
    }

    /// <summary>
    /// A tower that owns this site stays selected. A selected construction site is cleared and the
    /// method returns without selecting; reselecting the same site does nothing, and a new one
    /// replaces the previous upgrade/repair site and shows its path.
    /// </summary>
    public void SelectURSite(UpgradeRepairSiteManager site)
    {   
        // A selected tower other than the site's tower loses its selection, and the method returns.
        if (selectedTower != null && selectedTower != site.tower)
        {
            if (showOnlySelectedArea)
            {
                selectedTower.HideArea();
            }

            selectedTower.towerSelected = false;
            return;
        }

        if (selectedSite != null)
        {
            DeselectSite();
            return;
        }

        if (selectedURSite != site)
        {
            if (selectedURSite != null)
            {
                DeselectURSite();
            }

            selectedURSite = site;
            selectedURSite.DisplayPath();
            selectedURSite.selected = true;
        }
    }

    /// <summary>
    /// Also closes the construction site panel opened by SelectSite.
    /// </summary>
    public void DeselectSite()
    {
        if (selectedSite != null)
        {
            selectedSite.Dehighlight();
            selectedSite.selected = false;
            selectedSite.HidePath();
            selectedSite = null;
            GUIManager.GUIMain.constructionSiteUIPanel.ClosePanel();
        }
    }

    /// <summary>
    /// Unlike DeselectSite, no panel is closed here.
    /// </summary>
    public void DeselectURSite()
    {
        if (selectedURSite != null)
        {
            selectedURSite.Dehighlight();
            selectedURSite.selected = false;
            selectedURSite.HidePath();
            selectedURSite = null;
        }
    }

    // Useful for controlling more than 1 tower
    public bool CheckResources(string name)
    {
        // TowerCost returns gold, wood, stone and iron in that order, the same order setCostLabels
        // shows. Checks stop at the first shortfall; holding exactly the cost is enough.
        int[] goldCost = MainBuildingManager._mbm.TowerCost(name);
        if (gold < goldCost[0])
        {
            return false;
        }
        else if (wood < goldCost[1])
        {
            return false;
        }
        else if (stone < goldCost[2])
        {
            return false;
        }
        else if (iron < goldCost[3])
        {
            return false;
        }

        return true;
    }

    public bool CheckResourcesUpgrade(char cat)
    {
        // With no tower selected nothing is affordable. 'D', 'F' and 'R' use the damage, fire-rate
        // and range levels, and any other letter returns true. Costs are multiplied by 1 plus the
        // tower building cost modifier without rounding, so a cost of 100 with modifier 0.5 needs
        // 150.
        if (selectedTower == null)	return false;
        switch(cat)
        {
            case 'D':
                if (selectedTower.damageUpgradeLevel >= selectedTower.maxDamageUpgradeLevel)
                    return false;
                if (ArcadeTechManager._atm == null)
                {
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][0] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][1] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][2] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][3] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                } else
                {
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][0] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][1] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][2] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.damageUpgradeLevel][3] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                }
                break;

            case 'F':
                if (ArcadeTechManager._atm == null)
                {
                    if (selectedTower.firerateUpgradeLevel >= selectedTower.maxFirerateUpgradeLevel)
                        return false;
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][0] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][1] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][2] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][3] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                } else
                {
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][0] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][1] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][2] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.firerateUpgradeLevel][3] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                }
                break;
                
            case 'R':
                if (ArcadeTechManager._atm == null)
                {
                    if (selectedTower.rangeUpgradeLevel >= selectedTower.maxRangeUpgradeLevel)
                        return false;
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][0] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][1] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][2] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][3] * (1f + TechnologyManager.techCtrl.TowerBuildingCostsModifier()))
                        return false;
                } else
                {
                    if (gold < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][0] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (wood < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][1] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (stone < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][2] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                    if (iron < upgradesCosts[selectedTower.category][cat][selectedTower.rangeUpgradeLevel][3] * (1f + ArcadeTechManager._atm.TowerBuildingCostsModifier()))
                        return false;
                }
                break;

            default: break;
        }
        return true;
    }

    /// <summary>
    /// Empties the four cost labels so UpdateUIResources shows plain amounts.
    /// </summary>
    public void resetCostLabels()
    {
        goldCostLabel = woodCostLabel = stoneCostLabel = ironCostLabel = "";
    }

    /// <summary>
    /// Each label reads "(-cost)": a gold cost of 80 gives "(-80)".
    /// </summary>
    public void setCostLabels(string name)
    {
        int[] goldCost = MainBuildingManager._mbm.TowerCost(name);
        goldCostLabel = "(-" + goldCost[0] + ")";
        woodCostLabel = "(-" + goldCost[1] + ")";
        stoneCostLabel = "(-" + goldCost[2] + ")";
        ironCostLabel = "(-" + goldCost[3] + ")";
    }

    /// <summary>
    /// Sets labels for the four listed names from the resource building table; any other name
    /// leaves the previous labels in place.
    /// </summary>
    public void setResBuildingCostLabels(string name)
    {
        switch (name)
        {
            case "Lumberjack":

			goldCostLabel = "(-" + resourcesBuildingsCosts[name][0][0] + ")";
			woodCostLabel = "(-" + resourcesBuildingsCosts[name][0][1] + ")";
			stoneCostLabel = "(-" + resourcesBuildingsCosts[name][0][2] + ")";
			ironCostLabel = "(-" + resourcesBuildingsCosts[name][0][3] + ")";

            break;

            case "Quarry":
            
                goldCostLabel = "(-" + resourcesBuildingsCosts[name][0][0] + ")";
                woodCostLabel = "(-" + resourcesBuildingsCosts[name][0][1] + ")";
                stoneCostLabel = "(-" + resourcesBuildingsCosts[name][0][2] + ")";
                ironCostLabel = "(-" + resourcesBuildingsCosts[name][0][3] + ")";
                break;

            case "Iron Mine":
                goldCostLabel = "(-" + resourcesBuildingsCosts[name][0][0] + ")";
                woodCostLabel = "(-" + resourcesBuildingsCosts[name][0][1] + ")";
                stoneCostLabel = "(-" + resourcesBuildingsCosts[name][0][2] + ")";
                ironCostLabel = "(-" + resourcesBuildingsCosts[name][0][3] + ")";
                break;

            case "Barracks":
                goldCostLabel = "(-" + resourcesBuildingsCosts[name][0][0] + ")";
                woodCostLabel = "(-" + resourcesBuildingsCosts[name][0][1] + ")";
                stoneCostLabel = "(-" + resourcesBuildingsCosts[name][0][2] + ")";
                ironCostLabel = "(-" + resourcesBuildingsCosts[name][0][3] + ")";
                break;
        }
    }

	public void UpdateUIResources()
	{
        // A new StringBuilder per label; FixedUpdate rebuilds all four on every step once map data
        // is initialised.
        StringBuilder builder = new StringBuilder();
		builder.Append(gold);
        builder.Append(goldCostLabel);
        goldLabel = builder.ToString();

        builder = new StringBuilder();
		builder.Append(wood);
        builder.Append(woodCostLabel);
        woodLabel = builder.ToString();

        builder = new StringBuilder();
		builder.Append(stone);
        builder.Append(stoneCostLabel);
        stoneLabel = builder.ToString();

        builder = new StringBuilder();
		builder.Append(iron);
        builder.Append(ironCostLabel);
        ironLabel = builder.ToString();
    }

    /// <summary>
    /// mapEnded is set first, which stops timer and queue work in FixedUpdate. Both lists are
    /// walked from the end so the remaining indices stay valid if a call removes its element.
    /// </summary>
    public void GameEnded()
    {
        mapEnded = true;
        for (int i = SoldierUnitsManager._sum.buildersPool.Count - 1; i >= 0; i--)
        {
            SoldierUnitsManager._sum.buildersPool[i].Deactivate();
        }

        for (int i = towersInMap.Count - 1; i >= 0; i--)   
        {
            towersInMap[i].RemoveTower();
        }      
    }

    /// <summary>
    /// Castle part: health ratio, plus 0.2 when it reaches 1, or 0.1 once the castle is down. Kill
    /// part: kills over enemies, plus 0.2 when it reaches 1, or 0.1 when either count is zero.
    /// Example: 75/100 health gives 0.75 and 25/50 kills 0.5; 400 experience gives 500, minus 6 for
    /// 3 workers, plus 20 for 10 repaired, and 514 × 1.5 rounds up to 771. Difficulty.diff must
    /// exist.
    /// </summary>
    public int CalculateTotalScore()
    {
        float castleHealthScore;

        if (currentCastleHealth > 0)
        {
            castleHealthScore = (float)currentCastleHealth / (float)castleHealth;

            if (castleHealthScore >= 1f)
            {
                castleHealthScore += 0.2f;
            }
        }
        else
        {
            castleHealthScore = 0.1f;
        }

        float killsScore;

        if (totalKills == 0 || totalEnemies == 0)
        {
            killsScore = 0.1f;
        }
        else
        {
            killsScore = (float)totalKills / (float)totalEnemies;
            if (killsScore >= 1f)
            {
                killsScore += 0.2f;
            }
        }

        return Mathf.CeilToInt((experience * (castleHealthScore + killsScore) - (killedWorkers * 2) + (totalDamageRepaired * 2)) * Difficulty.diff.mods.scoreModifier);
    }

    /// <summary>
    /// Loads Buildings/&lt;fileName&gt; from Resources and splits on '\n', so a '\r' from Windows
    /// line endings stays at the end of each line. Lines starting with '#' are skipped; because
    /// l[0] is read, the asset must contain no empty line, a trailing one included.
    /// </summary>
    private bool LoadUpgradeCosts(string fileName)
    {
        TextAsset data = Resources.Load("Buildings/" + fileName, typeof(TextAsset)) as TextAsset;
        string[] lines = data.text.Split("\n"[0]);
        foreach (string l in lines)
        {
            if (l [0] != '#')
            {
                ReadUpgradeCosts (l);
            }
        }

        return true;
    }

    /// <summary>
    /// Expects tower|letter|gold|wood|stone|iron|exp, each value field holding four '-'-separated
    /// levels such as 10-20-30-40. The entry stores five lists in that order, each indexed by
    /// level; char.Parse needs the letter field to be exactly one character, and a repeated tower
    /// and letter pair throws.
    /// </summary>
    private void ReadUpgradeCosts(string line)
    {
        string[] words = line.Split('|');
        if (words.Length == 0)
            return;

        string towerName = "";
        char ability = 'J';

        List<List<int>> abilityValues = new List<List<int>>();
        towerName = words[0];
        ability = char.Parse(words[1]);

        string[] goldValues = words[2].Split('-');
        string[] woodValues = words[3].Split('-');
        string[] stoneValues = words[4].Split('-');
        string[] ironValues = words[5].Split('-');
        string[] expLevels = words[6].Split('-');

        List<int> goldCosts = new List<int>();
        List<int> woodCosts = new List<int>();
        List<int> stoneCosts = new List<int>();
        List<int> ironCosts = new List<int>();
        List<int> expLevelsV = new List<int>();

        for (int i = 0; i < 4; ++i)
        {
            goldCosts.Add(int.Parse(goldValues[i]));
            woodCosts.Add(int.Parse(woodValues[i]));
            stoneCosts.Add(int.Parse(stoneValues[i]));
            ironCosts.Add(int.Parse(ironValues[i]));
            expLevelsV.Add(int.Parse(expLevels[i]));
        }
            
        abilityValues.Add(goldCosts);
        abilityValues.Add(woodCosts);
        abilityValues.Add(stoneCosts);
        abilityValues.Add(ironCosts);
        abilityValues.Add(expLevelsV);

        if (upgradesCosts.ContainsKey(towerName))
        {
            upgradesCosts[towerName].Add(ability, abilityValues);
        }
        else
        {
            Dictionary<char, List<List<int>>> abilityDict = new Dictionary<char, List<List<int>>>();
            abilityDict.Add(ability, abilityValues);
            upgradesCosts.Add(towerName, abilityDict);
        }
    }

    /// <summary>
    /// '@' lines map tower types to ability letters and '%' lines describe abilities; any other
    /// non-comment line is ignored.
    /// </summary>
    private bool LoadSpecialAbilities(string fileName)
    {
        TextAsset data = Resources.Load("Buildings/" + fileName, typeof(TextAsset)) as TextAsset;
        string[] lines = data.text.Split("\n"[0]);
        foreach (string l in lines)
        {
            if (l[0] != '#')
            {
                if (l[0] == '@')
                {
                    ReadAbilitiesToTowers(l);
                }
                else if (l[0] == '%')
                {
                    ReadSpecialAbilities(l);
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Field 0 holds the marker, field 1 the tower type and every later field one letter; trailing
    /// '\n' and '\r' are trimmed so the last letter parses.
    /// </summary>
    private void ReadAbilitiesToTowers(string line)
    {
        string[] words = line.Split('|');
        if (words.Length == 0)
            return;

        List<char> abilitiesPerTower = new List<char>();

        for (int i = 2; i < words.Length; i++)
        {
            abilitiesPerTower.Add(char.Parse(words[i].TrimEnd('\n', '\r')));
        }

		abilitiesPerTowerType.Add(words[1].TrimEnd('\n', '\r'), abilitiesPerTower);
    }

    /// <summary>
    /// Field 1 picks the letter and field 2 is a bool passed to every level. Most letters read
    /// three '-'-separated values per field, one per level, then one cooldown flag and one gold
    /// cost shared by all three levels; where those two fields sit depends on the letter. Letters
    /// not listed add nothing. float.Parse follows the current culture's decimal separator.
    /// </summary>
    private void ReadSpecialAbilities(string line)
    {
        string[] words = line.Split('|');
        if (words.Length == 0)
            return;

        List<Ability> abilityData = new List<Ability>();
        Ability abilityImproved, abilityImprovedI, abilityImprovedII;

        switch (words[1])
        {
            case "A":

                // For A, field 3 gives int values, field 4 float values, field 5 the cooldown and
                // field 6 the gold cost.
                string[] valuesA = words[3].Split('-');
                string[] valuesAI = words[4].Split('-');
                abilityImproved = new Ability(int.Parse(valuesA[0]), float.Parse(valuesAI[0]), bool.Parse(words[2]));
                abilityImprovedI = new Ability(int.Parse(valuesA[1]), float.Parse(valuesAI[1]), bool.Parse(words[2]));
                abilityImprovedII = new Ability(int.Parse(valuesA[2]), float.Parse(valuesAI[2]), bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[5]);
                abilityImproved.goldCost = int.Parse(words[6]);
                abilityImprovedI.coolDown = bool.Parse(words[5]);
                abilityImprovedI.goldCost = int.Parse(words[6]);
                abilityImprovedII.coolDown = bool.Parse(words[5]);
                abilityImprovedII.goldCost = int.Parse(words[6]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('A', abilityData);

            break;

            case "B":

                string[] typesB = words[3].Split('-');
                string[] valuesB = words[4].Split('-');
                string[] valuesBI = words[5].Split('-');
                string[] valuesBII = words[6].Split('-');

                // For B, fields 3 to 6 give one value per level each, the third of them parsed as
                // int; fields 7 and 8 hold cooldown and gold cost.
                abilityImproved = new Ability(float.Parse(typesB[0]), float.Parse(valuesB[0]), int.Parse(valuesBI[0]), float.Parse(valuesBII[0]), bool.Parse(words[2]));
                abilityImprovedI = new Ability(float.Parse(typesB[1]), float.Parse(valuesB[1]), int.Parse(valuesBI[1]), float.Parse(valuesBII[1]), bool.Parse(words[2]));
                abilityImprovedII = new Ability(float.Parse(typesB[2]), float.Parse(valuesB[2]), int.Parse(valuesBI[2]), float.Parse(valuesBII[2]), bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[7]);
                abilityImproved.goldCost = int.Parse(words[8]);
                abilityImprovedI.coolDown = bool.Parse(words[7]);
                abilityImprovedI.goldCost = int.Parse(words[8]);
                abilityImprovedII.coolDown = bool.Parse(words[7]);
                abilityImprovedII.goldCost = int.Parse(words[8]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('B', abilityData);

            break;

            case "C":
               
                    string[] typesC = words[3].Split('-');
                    string[] valuesC = words[4].Split('-');
                    string[] valuesCI = words[5].Split('-');
                    string[] valuesCII = words[6].Split('-');

                    // C reads the same fields as E but passes an extra constant 1 to the
                    // constructor.
                    abilityImproved = new Ability(float.Parse(typesC[0]), float.Parse(valuesC[0]), float.Parse(valuesCI[0]), float.Parse(valuesCII[0]), bool.Parse(words[2]), 1);
                    abilityImprovedI = new Ability(float.Parse(typesC[1]), float.Parse(valuesC[1]), float.Parse(valuesCI[1]), float.Parse(valuesCII[1]), bool.Parse(words[2]), 1);
                    abilityImprovedII = new Ability(float.Parse(typesC[2]), float.Parse(valuesC[2]), float.Parse(valuesCI[2]), float.Parse(valuesCII[2]), bool.Parse(words[2]), 1);

                    abilityImproved.coolDown = bool.Parse(words[7]);
                    abilityImproved.goldCost = int.Parse(words[8]);
                    abilityImprovedI.coolDown = bool.Parse(words[7]);
                    abilityImprovedI.goldCost = int.Parse(words[8]);
                    abilityImprovedII.coolDown = bool.Parse(words[7]);
                    abilityImprovedII.goldCost = int.Parse(words[8]);

                    abilityData.Add(abilityImproved);
                    abilityData.Add(abilityImprovedI);
                    abilityData.Add(abilityImprovedII);

                    specialAbilitiesDesc.Add('C', abilityData);
    	    break;

            case "D":
                // The if (true) block only scopes its local. One Ability built from the bool, the
                // cooldown in field 3 and the gold cost in field 4 fills all three level slots; K
                // and L use the same layout.
                if (true)
                {
                    Ability HunterAbility = new Ability(bool.Parse(words[2]));

                    HunterAbility.coolDown = bool.Parse(words[3]);
                    HunterAbility.goldCost = int.Parse(words[4]);
                    
                    abilityData.Add(HunterAbility);
                    abilityData.Add(HunterAbility);
                    abilityData.Add(HunterAbility);

                    specialAbilitiesDesc.Add('D', abilityData);
                }
            break;

            case "E":

                string[] typesE = words[3].Split('-');
                string[] valuesE = words[4].Split('-');
                string[] valuesEI = words[5].Split('-');
                string[] valuesEII = words[6].Split('-');

                abilityImproved = new Ability(float.Parse(typesE[0]), float.Parse(valuesE[0]), float.Parse(valuesEI[0]), float.Parse(valuesEII[0]), bool.Parse(words[2]));
                abilityImprovedI = new Ability(float.Parse(typesE[1]), float.Parse(valuesE[1]), float.Parse(valuesEI[1]), float.Parse(valuesEII[1]), bool.Parse(words[2]));
                abilityImprovedII = new Ability(float.Parse(typesE[2]), float.Parse(valuesE[2]), float.Parse(valuesEI[2]), float.Parse(valuesEII[2]), bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[7]);
                abilityImproved.goldCost = int.Parse(words[8]);
                abilityImprovedI.coolDown = bool.Parse(words[7]);
                abilityImprovedI.goldCost = int.Parse(words[8]);
                abilityImprovedII.coolDown = bool.Parse(words[7]);
                abilityImprovedII.goldCost = int.Parse(words[8]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('E', abilityData);

            break;

            case "F":
                if (true)
                {
                    string[] valuesF = words[4].Split('-');

                    string[] fireType = words[3].Split('-');

                    // For F, field 4 gives float values and field 3 int values per level; cooldown
                    // and gold cost are fields 5 and 6.
                    abilityImproved = new Ability(float.Parse(valuesF[0]), int.Parse(fireType[0]), bool.Parse(words[2]));
                    abilityImprovedI = new Ability(float.Parse(valuesF[1]), int.Parse(fireType[1]), bool.Parse(words[2]));
                    abilityImprovedII = new Ability(float.Parse(valuesF[2]), int.Parse(fireType[2]), bool.Parse(words[2]));

                    abilityImproved.coolDown = bool.Parse(words[5]);
                    abilityImproved.goldCost = int.Parse(words[6]);
                    abilityImprovedI.coolDown = bool.Parse(words[5]);
                    abilityImprovedI.goldCost = int.Parse(words[6]);
                    abilityImprovedII.coolDown = bool.Parse(words[5]);
                    abilityImprovedII.goldCost = int.Parse(words[6]);

                    abilityData.Add(abilityImproved);
                    abilityData.Add(abilityImprovedI);
                    abilityData.Add(abilityImprovedII);

                    specialAbilitiesDesc.Add('F', abilityData);
                }
                break;

            case "G":

                string[] valuesG = words[3].Split('-');
                string[] valuesGI = words[4].Split('-');
                string[] valuesGII = words[5].Split('-');
                string[] valuesGIII = words[6].Split('-');
                string[] valuesGIV = words[7].Split('-');
                string[] valuesGV = words[8].Split('-');

                // G reads six per-level fields, 3 to 8, and passes the sixth after the bool;
                // cooldown and gold cost sit in fields 9 and 10.
                abilityImproved = new Ability(float.Parse(valuesG[0]), float.Parse(valuesGI[0]), float.Parse(valuesGII[0]), float.Parse(valuesGIII[0]), float.Parse(valuesGIV[0]), bool.Parse(words[2]), float.Parse(valuesGV[0]));
                abilityImprovedI = new Ability(float.Parse(valuesG[1]), float.Parse(valuesGI[1]), float.Parse(valuesGII[1]), float.Parse(valuesGIII[1]), float.Parse(valuesGIV[1]), bool.Parse(words[2]), float.Parse(valuesGV[1]));
                abilityImprovedII = new Ability(float.Parse(valuesG[2]), float.Parse(valuesGI[2]), float.Parse(valuesGII[2]), float.Parse(valuesGIII[2]), float.Parse(valuesGIV[2]), bool.Parse(words[2]), float.Parse(valuesGV[2]));

                abilityImproved.coolDown = bool.Parse(words[9]);
                abilityImproved.goldCost = int.Parse(words[10]);
                abilityImprovedI.coolDown = bool.Parse(words[9]);
                abilityImprovedI.goldCost = int.Parse(words[10]);
                abilityImprovedII.coolDown = bool.Parse(words[9]);
                abilityImprovedII.goldCost = int.Parse(words[10]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('G', abilityData);

            break;

            case "H":

                string[] valuesH = words[3].Split('-');
                string[] valuesHI = words[4].Split('-');
                string[] valuesHII = words[5].Split('-');
                string[] valuesHIII = words[6].Split('-');
                string[] valuesHIV = words[7].Split('-');
                string[] valuesHV = words[8].Split('-');

                // H also reads six per-level fields, the fourth parsed as a bool per level;
                // cooldown and gold cost are fields 9 and 10.
                abilityImproved = new Ability(float.Parse(valuesH[0]), float.Parse(valuesHI[0]), float.Parse(valuesHII[0]), bool.Parse(valuesHIII[0]), float.Parse(valuesHIV[0]), float.Parse(valuesHV[0]), bool.Parse(words[2]));
                abilityImprovedI = new Ability(float.Parse(valuesH[1]), float.Parse(valuesHI[1]), float.Parse(valuesHII[1]), bool.Parse(valuesHIII[1]), float.Parse(valuesHIV[1]), float.Parse(valuesHV[1]), bool.Parse(words[2]));
                abilityImprovedII = new Ability(float.Parse(valuesH[2]), float.Parse(valuesHI[2]), float.Parse(valuesHII[2]), bool.Parse(valuesHIII[2]), float.Parse(valuesHIV[2]), float.Parse(valuesHV[2]), bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[9]);
                abilityImproved.goldCost = int.Parse(words[10]);
                abilityImprovedI.coolDown = bool.Parse(words[9]);
                abilityImprovedI.goldCost = int.Parse(words[10]);
                abilityImprovedII.coolDown = bool.Parse(words[9]);
                abilityImprovedII.goldCost = int.Parse(words[10]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('H', abilityData);

            break;

            case "I":
               
                string[] valuesI = words[3].Split('-');
                string[] valuesII = words[4].Split('-');
                string[] valuesIII = words[5].Split('-');

                abilityImproved = new Ability(float.Parse(valuesI[0]), float.Parse(valuesII[0]), float.Parse(valuesIII[0]), bool.Parse(words[2]));
                abilityImprovedI = new Ability(float.Parse(valuesI[1]), float.Parse(valuesII[1]), float.Parse(valuesIII[1]), bool.Parse(words[2]));
                abilityImprovedII = new Ability(float.Parse(valuesI[2]), float.Parse(valuesII[2]), float.Parse(valuesIII[2]), bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[6]);
                abilityImproved.goldCost = int.Parse(words[7]);
                abilityImprovedI.coolDown = bool.Parse(words[6]);
                abilityImprovedI.goldCost = int.Parse(words[7]);
                abilityImprovedII.coolDown = bool.Parse(words[6]);
                abilityImprovedII.goldCost = int.Parse(words[7]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('I', abilityData);

            break;

            case "J":

                string[] valuesJ = words[3].Split('-');
                string[] valuesJI = words[4].Split('-');
                string[] valuesJII = words[5].Split('-');
                string[] valuesJIII = words[6].Split('-');

                // J reads four per-level fields and passes a constant 0 before the bool; cooldown
                // and gold cost are fields 7 and 8.
                abilityImproved = new Ability(float.Parse(valuesJ[0]), float.Parse(valuesJI[0]), float.Parse(valuesJII[0]), float.Parse(valuesJIII[0]), 0, bool.Parse(words[2]));
                abilityImprovedI = new Ability(float.Parse(valuesJ[1]), float.Parse(valuesJI[1]), float.Parse(valuesJII[1]), float.Parse(valuesJIII[1]), 0, bool.Parse(words[2]));
                abilityImprovedII = new Ability(float.Parse(valuesJ[2]), float.Parse(valuesJI[2]), float.Parse(valuesJII[2]), float.Parse(valuesJIII[2]), 0, bool.Parse(words[2]));

                abilityImproved.coolDown = bool.Parse(words[7]);
                abilityImproved.goldCost = int.Parse(words[8]);
                abilityImprovedI.coolDown = bool.Parse(words[7]);
                abilityImprovedI.goldCost = int.Parse(words[8]);
                abilityImprovedII.coolDown = bool.Parse(words[7]);
                abilityImprovedII.goldCost = int.Parse(words[8]);

                abilityData.Add(abilityImproved);
                abilityData.Add(abilityImprovedI);
                abilityData.Add(abilityImprovedII);

                specialAbilitiesDesc.Add('J', abilityData);

            break;

            case "K":
                if (true)
                {
                    Ability kennelsAbility = new Ability(bool.Parse(words[2]));

                    kennelsAbility.coolDown = bool.Parse(words[3]);
                    kennelsAbility.goldCost = int.Parse(words[4]);

                    abilityData.Add(kennelsAbility);
                    abilityData.Add(kennelsAbility);
                    abilityData.Add(kennelsAbility);

                    specialAbilitiesDesc.Add('K', abilityData);
                }
                break;

            case "L":
                if (true)
                {
                    Ability disciplineAbility = new Ability(bool.Parse(words[2]));

                    disciplineAbility.coolDown = bool.Parse(words[3]);
                    disciplineAbility.goldCost = int.Parse(words[4]);

                    abilityData.Add(disciplineAbility);
                    abilityData.Add(disciplineAbility);
                    abilityData.Add(disciplineAbility);

                    specialAbilitiesDesc.Add('L', abilityData);
                }
            break;
        }
    }

    /// <summary>
    /// Same loading and comment-skipping rules as LoadUpgradeCosts.
    /// </summary>
    private bool LoadBuildingsCosts(string fileName)
    {
        TextAsset data = Resources.Load("Buildings/" + fileName, typeof(TextAsset)) as TextAsset;
        string[] lines = data.text.Split("\n"[0]);
        foreach (string l in lines)
        {
            if (l[0] != '#')
            {
                ReadResourcesBuildingCosts(l);
            }
        }

        return true;
    }

    private void ReadResourcesBuildingCosts(string line)
    {
        string[] words = line.Split('|');
        if (words.Length == 0)
            return;

        // 0 - TYPE, 1 - BUILDING NAME, 2 - GOLD, 3 - WOOD, 4 - STONE, 5 - IRON
        switch (words[0])
        {
            case "L":
            case "I":
            case "Q":
            

                List<List<int>> buildingType = new List<List<int>>();
                //tempX-Y reference
                List<int> temp = new List<int>();
                string buildingName = words[1];
                string[] goldValues = words[2].Split('-');
                string[] woodValues = words[3].Split('-');
                string[] stoneValues = words[4].Split('-');
                string[] ironValues = words[5].Split('-');
                string[] timeValues = words[6].Split('-');
                string[] hpValues = words[7].Split('-');

                List<int> gold = new List<int>();
                List<int> wood = new List<int>();
                List<int> stone = new List<int>();
                List<int> iron = new List<int>();
                List<int> time = new List<int>();
                List<int> HP = new List<int>();

                for (int i = 0; i < 4; ++i)
                {
                    int gAux = int.Parse(goldValues[i]);
                    int wAux = int.Parse(woodValues[i]);
                    int sAux = int.Parse(stoneValues[i]);
                    int iAux = int.Parse(ironValues[i]);
                    int tAux = int.Parse(timeValues[i]);
                    int hAux = int.Parse(hpValues[i]);

                    if (ArcadeTechManager._atm != null)
                    {
                        gold.Add(Mathf.CeilToInt(gAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                        wood.Add(Mathf.CeilToInt(wAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                        stone.Add(Mathf.CeilToInt(sAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                        iron.Add(Mathf.CeilToInt(iAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                        time.Add(Mathf.CeilToInt(tAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                        HP.Add(Mathf.CeilToInt(hAux * (1f + ArcadeTechManager._atm.BuildingsCostModifier())));
                    }
                    else
                    {
                        gold.Add(Mathf.CeilToInt(gAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                        wood.Add(Mathf.CeilToInt(wAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                        stone.Add(Mathf.CeilToInt(sAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                        iron.Add(Mathf.CeilToInt(iAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                        time.Add(Mathf.CeilToInt(tAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                        HP.Add(Mathf.CeilToInt(hAux * (1f + TechnologyManager.techCtrl.BuildingsCostModifier())));
                    }

                }

                buildingType.Add(gold);
                buildingType.Add(wood);
                buildingType.Add(stone);
                buildingType.Add(iron);
                buildingType.Add(time);

                resourcesBuildingsCosts.Add(buildingName, buildingType);
            break;

		    // B lines are stored unscaled, as gold, wood and stone lists.
		    case "B":


			    List<List<int>> buildingType2 = new List<List<int>>();
			    //tempX-Y reference
			    List<int> temp2 = new List<int>();
			    string buildingName2 = words[1];
			    string[] goldValues2 = words[2].Split('-');
			    string[] woodValues2 = words[3].Split('-');
			    string[] stoneValues2 = words[4].Split('-');
			    string[] ironValues2 = words[5].Split('-');

			    List<int> gold2 = new List<int>();
			    List<int> wood2 = new List<int>();
			    List<int> stone2 = new List<int>();
			    List<int> iron2 = new List<int>();

			    for (int i = 0; i < 4; ++i)
			    {
                    gold2.Add(int.Parse(goldValues2[i]));
				    wood2.Add(int.Parse(woodValues2[i]));
				    stone2.Add(int.Parse(stoneValues2[i]));
				    iron2.Add(int.Parse(ironValues2[i]));
			    }

			    buildingType2.Add(gold2);
			    buildingType2.Add(wood2);
			    buildingType2.Add(stone2);

			    resourcesBuildingsCosts.Add(buildingName2, buildingType2);

		        break;

		    // T lines are stored unscaled, with the gold list only.
		    case "T":
		
			    List<List<int>> buildingType3 = new List<List<int>>();
			    //tempX-Y reference

			    List<int> temp3 = new List<int>();
			    string buildingName3 = words[1];
			    string[] goldValues3 = words[2].Split('-');
			    string[] woodValues3 = words[3].Split('-');

			    List<int> gold3 = new List<int>();
			    List<int> wood3 = new List<int>();

			    for (int i = 0; i < 4; ++i)
			    {
                    gold3.Add(int.Parse(goldValues3[i]));
				    wood3.Add(int.Parse(woodValues3[i]));
			    }

			    buildingType3.Add(gold3);

			    resourcesBuildingsCosts.Add(buildingName3, buildingType3);
			    break;
       }
    }

    /// <summary>
    /// Same loading and comment-skipping rules as LoadUpgradeCosts.
    /// </summary>
    private bool LoadSoldierStats(string fileName)
    {
        TextAsset data = Resources.Load("Buildings/" + fileName, typeof(TextAsset)) as TextAsset;
        string[] lines = data.text.Split("\n"[0]);
        foreach (string l in lines)
        {
            if (l[0] != '#')
            {
                ReadSoldiersStats(l);
            }
        }

        return true;
    }

    /// <summary>
    /// Expects name|value|value|value|h-h-h-h: three floats and four int health values, keyed by
    /// name; a repeated name throws.
    /// </summary>
    private void ReadSoldiersStats(string line)
    {
        string[] words = line.Split('|');
        if (words.Length == 0)
            return;

		Soldier stat;
		string[] healths = words[4].Split('-');
        stat = new Soldier(words[0], float.Parse(words[1]), float.Parse(words[2]), float.Parse(words[3]), int.Parse(healths[0]), int.Parse(healths[1]), int.Parse(healths[2]), int.Parse(healths[3]));
        soldierStats.Add(words[0], stat);
    }
}
