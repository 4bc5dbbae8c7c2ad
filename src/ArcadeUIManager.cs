/*
 * Drives the arcade menu scene: the map list, the selected map's side panel and stats, the
 * difficulty selector and the launch of a battle. Awake claims the static _manager slot and
 * initialises the pooled map elements. Start then runs InitMenu, which wires the buttons, starts
 * ArcadeMenuManager's list build and shows map 0's stats. Clicking an element calls SelectMap,
 * which fills the panel and leaderboards. Fight opens the difficulty selector, whose buttons call
 * StartBeta to record the choice in Difficulty and ArcadeManager, save, and load the battle scene.
 */
using I2.Loc;
using Steamworks;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ArcadeUIManager : MonoBehaviour
{
    /// <summary>
    /// The single active instance; ArcadeMenuManager reaches the map elements through it.
    /// </summary>
    public static ArcadeUIManager _manager;
    public Button closeArcadeButton;
    public Button researchButton;
    public Image eirLogo;
    public Sprite classicLogo;
    public Sprite chineseLogo;

    public ArcadeMenuManager arcadeMenuManager;
    public List<ArcadeMapUIElement> mapElements;
    public Transform contentPanelTransform;
    public GameObject mapElementPrefab;
    public MapInfo selectedMapInfo;
    public AudioManager audioManager;

    /// <summary>
    /// Found by GameObject name in Start, so OpenLeaderboards depends on that canvas existing in
    /// the scene.
    /// </summary>
    LeaderboardsUIs leaderboardsUI;

    public LeaderboardSummaryUI _ldbSummary;

    public GameObject blinkingResearch;
    /// <summary>
    /// Waits half a second, then shows the blinking research marker only if some research is
    /// affordable.
    /// </summary>
    public IEnumerator CheckResearch()
    {
        yield return new WaitForSeconds(0.5f);
        blinkingResearch.SetActive(ArcadeTechManager._atm.CheckAffordableResearch());
    }

    [Header("Small Panel")]
    public Button fightButton;
    public Button leaderboardsButton;
    public TextMeshProUGUI mapName;
    public Image mapImage;

    [Header("DifficultySelector")]
    public GameObject selector;
    public TextMeshProUGUI mapNameHeader;
    public Button closeDifficultyButton;
    public Button easyButton;
    public Button intermediateButton;
    public Button hardButton;

    [Header("Stats Panel")]
    public GameObject statsContentPanel;
    /// <summary>
    /// Maps a map ID to its number of waves and is filled by PopulateWavesMaps. DisplayMapResults
    /// throws KeyNotFoundException for an ID not listed here.
    /// </summary>
    public Dictionary<int, int> wavesPerMap;
    public TextMeshProUGUI mapWaves;
    public TextMeshProUGUI totalScore;
    public TextMeshProUGUI bestScore;
    public TextMeshProUGUI bestScoreDifficulty;
    public TextMeshProUGUI playingTime;
    public TextMeshProUGUI totalVictories;
    public TextMeshProUGUI totalFights;
    public TextMeshProUGUI easyVictories;
    public TextMeshProUGUI easyFights;
    public TextMeshProUGUI intermediateVictories;
    public TextMeshProUGUI intermediateFights;
    public TextMeshProUGUI hardcoreVictories;
    public TextMeshProUGUI hardcoreFights;
    public TextMeshProUGUI experience;
    public TextMeshProUGUI kills;
    public TextMeshProUGUI damageTaken;
    public TextMeshProUGUI damageRepaired;
    public TextMeshProUGUI workersKilled;
    public TextMeshProUGUI soldiersKilled;

    public List<GameObject> easyStars;
    public List<GameObject> intermediateStars;
    public List<GameObject> hardcoreStars;

    public GameObject goldMedal;
    public GameObject silverMedal;
    public GameObject bronzeMedal;

    /// <summary>
    /// Holds -1 until a map is selected.
    /// </summary>
    public int selectedMap = -1;
    public AssetsBundleManager abManager;

    private void Awake()
    {
        // A second instance destroys its own GameObject and leaves the first one's pool and
        // listeners in place.
        if(_manager == null)
        {
            _manager = this;
            abManager.AwakeABM();
            // Pooled elements are initialised here, before Start builds the list, so every one is
            // hidden and inactive when ActivateMapElement first scans them.
            foreach(ArcadeMapUIElement map in mapElements)
            {
                map.Init(this);
            }
            // The side panel buttons stay hidden until SelectMap has a map to act on.
            fightButton.gameObject.SetActive(false);
            leaderboardsButton.gameObject.SetActive(false);
        }
        else if(_manager != this)
        {
            Destroy(gameObject);
        }
    }

    private void Start()
    {
        // The logo switches to the Chinese sprite only for the exact language name "Chinese
        // (Simplified)".
        LogoUpdate(LocalizationManager.CurrentLanguage == "Chinese (Simplified)");
        InitMenu();
        researchButton.onClick.AddListener(() => OpenResearch());
        leaderboardsUI = GameObject.Find("LeaderboardsCanvas").GetComponent<LeaderboardsUIs>();
    }

    public void LogoUpdate(bool isChinese)
    {
        if (isChinese)
        {
            eirLogo.sprite = chineseLogo;
        }
        else
        {
            eirLogo.sprite = classicLogo;
        }
    }

    public void OpenResearch()
    {
        if (TechTreeArcadeUIManager._ttUI != null)
        {
            TechTreeArcadeUIManager._ttUI.OpenArcadeResearch();
        }
    }

    /// <summary>
    /// Reuses the first inactive element in list order. Otherwise it instantiates one under the
    /// content panel and appends it, so the pool grows by one. Either way it returns the map's ID,
    /// not the element's index.
    /// </summary>
    public int ActivateMapElement(MapInfo mapInfo)
    {
        for (int i = 0; i < mapElements.Count; i++)
        {
            if (!mapElements[i].isActive)
            {
                mapElements[i].Activate(mapInfo);
                return mapInfo.mapID;
            }
        }

        GameObject mElement = Instantiate(mapElementPrefab, contentPanelTransform);
        ArcadeMapUIElement mapElementNew = mElement.GetComponent<ArcadeMapUIElement>();
        // Elements created here get the same Init as the pooled ones.
        mapElementNew.Init(this);
        mapElements.Add(mapElementNew);
        mapElementNew.Activate(mapInfo);

        return mapInfo.mapID;
    }

    /// <summary>
    /// Each call adds another set of button listeners; here it runs once, from Start.
    /// </summary>
    public void InitMenu()
    {
        PopulateWavesMaps();
        // Starts the list build as a coroutine, so the lines after it run before the maps are
        // listed.
        arcadeMenuManager.Init();
        easyButton.onClick.AddListener(() => StartBeta(0));
        intermediateButton.onClick.AddListener(() => StartBeta(1));
        hardButton.onClick.AddListener(() => StartBeta(2));
        closeDifficultyButton.onClick.AddListener(() => CloseDifficulty());
        selector.SetActive(false);
        fightButton.onClick.AddListener(() => FightMap());
        leaderboardsButton.onClick.AddListener(() => OpenLeaderboards());
        closeArcadeButton.onClick.AddListener(() => CloseArcade());
        GameObject audioManagers = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = audioManagers.GetComponent<AudioManager>();
        if (!AudioController.IsPlaylistPlaying())
        {
            AudioController.PlayMusicPlaylist("MainMenu");
        }

        if (TempLoadingScreen._manager != null)
        {
            TempLoadingScreen._manager.LoadingFinished();
        }

        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.PrepareScreenOff();
        }

        // The medal and all-maps checks run only when the achievements manager exists.
        if (AchievementsManager._manager != null)
        {
            ArcadeManager._manager.GoldMedals();
            ArcadeManager._manager.AllArcadeMapsWon();
        }

        // PopulateWavesMaps above must run first, because DisplayMapResults reads wavesPerMap.
        DisplayMapResults(0, ArcadeManager._manager.MapResults(0));
        ArcadeManager._manager.UpdateTotalArcadeScore();
    }

    public void UnlockMapElement(int mapElement, bool value)
    {
        mapElements[mapElement].Unlock(value);
    }

    public void CloseArcade()
    {
        StartCoroutine(AssetsBundleManager._abm.UnloadAllAssetsWithoutDeleting());
        ArcadeManager._manager.SelfDestroy();
        ArcadeTechManager._atm.SelfDestroy();
        ScenesManager._sm.Load("01_MainMenu");
    }

    public void FightMap()
    {
        OpenDifficulty(selectedMapInfo);
    }

    public void OpenLeaderboards()
    {
        BOARD board;
        // When parsing fails, TryParse leaves board at the enum's default value, so an unknown map
        // opens that board.
        Enum.TryParse("M_"+selectedMapInfo.mapID, out board);
        leaderboardsUI.OpenLeaderboardsOnMap(board, selectedMapInfo.mapName);
    }

    public void SelectMap(MapInfo mInfo)
    {
        mapName.text = LocalizationManager.GetTranslation(mInfo.mapName);
        selectedMap = mInfo.mapID;
        selectedMapInfo = mInfo;
        // Requires a loaded preview for the map; the dictionary indexer throws
        // KeyNotFoundException otherwise.
        mapImage.sprite = AssetsBundleManager._abm.mapPreviews[selectedMap];
        mapImage.gameObject.SetActive(true);
        fightButton.gameObject.SetActive(true);
        // The leaderboards button is shown only while the summary panel is active. If the panel is
        // inactive, the button keeps its previous state.
        if (_ldbSummary.isActiveAndEnabled)
        {
            leaderboardsButton.gameObject.SetActive(true);
        }

        DisplayMapResults(selectedMap, ArcadeManager._manager.MapResults(selectedMap));

        try
        {
            // Stops the summary's previous board routine before the new map's request starts. Any
            // exception here is logged and the selection continues.
            if (_ldbSummary._showBoardsRoutine != null)
            {
                StopCoroutine(_ldbSummary._showBoardsRoutine);
            }
        }
        catch (System.Exception e)
        {
            Debug.Log(e);
        }

        // The map's leaderboard name is "M_" plus its ID, the same form OpenLeaderboards parses
        // into BOARD.
        StartCoroutine(LeaderboardsManager._lm.UpdateMapScore("M_" + mInfo.mapID, (int) ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal));
        if (_ldbSummary.isActiveAndEnabled)
        {
            StartCoroutine(_ldbSummary.ObtainMapLeaderboards(mInfo.mapID, mInfo.mapName));
        }
    }

    public void OpenDifficulty(MapInfo mapInfo)
    {
        mapNameHeader.text = LocalizationManager.GetTranslation(mapInfo.mapName);
        selector.SetActive(true);
    }

    public void CloseDifficulty()
    {
        selector.SetActive(false);
    }

    /// <summary>
    /// i is the difficulty: 0 easy, 1 intermediate, 2 hard, matching the three selector buttons.
    /// </summary>
    public void StartBeta(int i)
    {
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn(LocalizationManager.GetTranslation("Preparing battle in") + " " + LocalizationManager.GetTranslation(selectedMapInfo.mapName));
        }

        // The choice is written to Difficulty and ArcadeManager and saved before StartBattle
        // begins the scene change.
        Difficulty.diff.chosenDifficulty = i;
        Difficulty.diff.chosenMap = selectedMap;
        Difficulty.diff.SelectDifficulty(i);
        ArcadeManager._manager.mapInfo = selectedMapInfo;
        ArcadeManager._manager.mapResults = ArcadeManager._manager.MapResults(selectedMapInfo.mapID);
        ArcadeManager._manager.SaveArcadeData();
        StartCoroutine(StartBattle());
    }

    public IEnumerator StartBattle()
    {
        // Bundle assets are unloaded, then one second passes before the battle scene is loaded.
        AudioController.StopMusic(3.0f);
        arcadeMenuManager.CleanManager();
        yield return new WaitForSeconds(1f);
        ScenesManager._sm.Load("04_BattleMap");
    }

    private void Update()
    {
        // Escape leaves the arcade from anywhere in this scene.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            CloseArcade();
        }

        // Holding Left Arrow and pressing P hides the elements, unloads assets, calls
        // UnlockAllMaps, rebuilds the list and saves. ReInit is a coroutine, so SaveArcadeData
        // runs before the rebuild finishes.
        if (Input.GetKey(KeyCode.LeftArrow) && Input.GetKeyDown(KeyCode.P))
        {
            arcadeMenuManager.CleanArcadeMode();
            ArcadeManager._manager.UnlockAllMaps();
            arcadeMenuManager.ReInit();
            ArcadeManager._manager.SaveArcadeData();
        }
    }

    public void PopulateWavesMaps()
    {
        wavesPerMap = new Dictionary<int, int>();
        wavesPerMap.Add(0, 7);
        wavesPerMap.Add(1, 11);
        wavesPerMap.Add(2, 18);
        wavesPerMap.Add(3, 17);
        wavesPerMap.Add(4, 12);
        wavesPerMap.Add(5, 20);
        wavesPerMap.Add(6, 14);
        wavesPerMap.Add(7, 15);
        wavesPerMap.Add(8, 22);
        wavesPerMap.Add(9, 16);
        wavesPerMap.Add(10, 21);
        wavesPerMap.Add(11, 19);
        wavesPerMap.Add(12, 18);
        wavesPerMap.Add(13, 24);
        wavesPerMap.Add(14, 19);
        wavesPerMap.Add(15, 25);
        wavesPerMap.Add(16, 21);
        wavesPerMap.Add(17, 19);
        wavesPerMap.Add(18, 20);
        wavesPerMap.Add(19, 20);
        wavesPerMap.Add(20, 22);
        wavesPerMap.Add(21, 24);
        wavesPerMap.Add(22, 20);
        wavesPerMap.Add(23, 22);
        wavesPerMap.Add(24, 23);
        wavesPerMap.Add(25, 26);
        wavesPerMap.Add(26, 26);
        wavesPerMap.Add(27, 16);
    }

    public void DisplayMapResults(int mapID, MapResults results)
    {
        mapWaves.text = wavesPerMap[mapID].ToString();
        totalScore.text = results.totalScore.ToString();
        bestScore.text = results.maxScore.ToString();
        // Each part is padded to two digits: 1 h 5 min 9 s shows as 01:05:09.
        playingTime.text = results.hoursPlayed.ToString("00") + ":" + results.minutesPlayed.ToString("00") + ":" + results.secondsPlayed.ToString("00");
        totalVictories.text = (results.victoriesEasy + results.victoriesIntermediate + results.victoriesHard).ToString();
        totalFights.text = results.totalRuns.ToString();
        easyVictories.text = results.victoriesEasy.ToString();
        intermediateVictories.text = results.victoriesIntermediate.ToString();
        hardcoreVictories.text = results.victoriesHard.ToString();
        easyFights.text = results.easyRuns.ToString();
        intermediateFights.text = results.intermediateRuns.ToString();
        hardcoreFights.text = results.hardRuns.ToString();
        experience.text = results.experience.ToString();
        kills.text = results.totalKills.ToString();
        damageTaken.text = results.totalDamageToTowers.ToString();
        damageRepaired.text = results.totalDamageRepaired.ToString();
        soldiersKilled.text = results.killedSoldiers.ToString();
        workersKilled.text = results.killedWorkers.ToString();

        // A value outside 0–2 leaves the previous label unchanged.
        switch (results.maxScoreDifficulty)
        {
            case 0:
                bestScoreDifficulty.text = "(" + LocalizationManager.GetTranslation("Easy") + ")";
                break;
            case 1:
                bestScoreDifficulty.text = "(" + LocalizationManager.GetTranslation("Intermediate") + ")";
                break;
            case 2:
                bestScoreDifficulty.text = "(" + LocalizationManager.GetTranslation("Hardcore") + ")";
                break;
            default:
                break;
        }

        // Star i is lit when i < maxStars. With maxStarsEasy = 2, easy stars 0 and 1 show and star
        // 2 hides. Values above 3 light all three, and each star list needs at least three
        // objects.
        for (int i = 0; i < 3; i ++)
        {
            if (i <= results.maxStarsEasy - 1)
                easyStars[i].SetActive(true);
            else
                easyStars[i].SetActive(false);

            if (i <= results.maxStarsIntermediate - 1)
                intermediateStars[i].SetActive(true);
            else
                intermediateStars[i].SetActive(false);

            if (i <= results.maxStarsHard - 1)
                hardcoreStars[i].SetActive(true);
            else
                hardcoreStars[i].SetActive(false);
        }

        // Here a medal needs exactly three stars on its difficulty: bronze for easy, silver for
        // intermediate, gold for hard.
        if (results.maxStarsEasy == 3)
            bronzeMedal.SetActive(true);
        else
            bronzeMedal.SetActive(false);

        if (results.maxStarsIntermediate == 3)
            silverMedal.SetActive(true);
        else
            silverMedal.SetActive(false);

        if (results.maxStarsHard == 3)
            goldMedal.SetActive(true);
        else
            goldMedal.SetActive(false);

        // Showing results reopens the stats panel that HideStatsPanel closes.
        statsContentPanel.SetActive(true);
    }

    public void HideStatsPanel()
    {
        statsContentPanel.SetActive(false);
    }
}
