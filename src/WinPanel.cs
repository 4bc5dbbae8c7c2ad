/*
 * End-of-battle victory screen. Start registers the panel with GUIManager.GUIMain, wires the four
 * buttons and hides it until Victory is called, which pauses the game, computes a one-to-three
 * star rating from castle health, fills the statistics texts, records results and analytics for
 * arcade or campaign play, and picks which navigation buttons to show. The star rule appears in
 * both Victory and FinalStars, and the two must agree. The remaining methods leave the battle:
 * they reset Time.timeScale to 1, stop play mode audio and load the next scene, some behind a
 * loading screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Analytics;
using EZCameraShake;
using I2.Loc;
using UnityEngine.SceneManagement;

public class WinPanel : MonoBehaviour
{
    public RectTransform panelPosition;
    public Button restartButton;
    public Button toMainMapButton;
    public Button backToMenuButton;
    public Button anotherMapButton;
    public Image st1;
    public Image st2;
    public Image st3;

    public TextMeshProUGUI difficultyLevel;
    public TextMeshProUGUI kills;
    public TextMeshProUGUI experience;
    public TextMeshProUGUI health;
    public TextMeshProUGUI damageTaken;
    public TextMeshProUGUI damageRepaired;
    public TextMeshProUGUI deadWorkers;
    public TextMeshProUGUI deadSoldiers;
    public TextMeshProUGUI total;
    public TextMeshProUGUI battlefield;

    public int stars;

    public GameObject researchPoints;
    public List<GameObject> rps;

    public SocialPanel socialPanel;

    /// <summary>
    /// Sets the button listeners
    /// </summary>
    void Start()
    {
        GUIManager.GUIMain.victoryPanel = this;
        restartButton.onClick.AddListener(delegate { RestartLevel(); });
        toMainMapButton.onClick.AddListener(delegate { ReturnToMainMap(); });
        backToMenuButton.onClick.AddListener(delegate { ReturnToMenu(); });
        anotherMapButton.onClick.AddListener(delegate { ReturnToMapSelection(); });
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Reveals the stars one by one with real-time waits, which keep running whatever
    /// Time.timeScale is set to.
    /// </summary>
    public IEnumerator FinalStars()
    {
        float cH = GUIManager.GUIMain.mainMapController.currentCastleHealth;
        float tH = GUIManager.GUIMain.mainMapController.castleHealth;

        // Full health gives three stars, half or more two, anything lower one: with castleHealth
        // 100, 60 gives two and 49 gives one.
        if (cH == tH)
        {
            
            st1.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(.3f);
            st2.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(.3f);
            st3.gameObject.SetActive(true);
        }
        else if (cH >= (tH / 2))
        {
            st1.gameObject.SetActive(true);
            yield return new WaitForSecondsRealtime(.3f);
            st2.gameObject.SetActive(true);
        }
        else
        {
            st1.gameObject.SetActive(true);
        }
    }

    public IEnumerator ShowResearchPoints(int newStars)
    {
        researchPoints.SetActive(true);

        // At most ten points are shown, and only the first newStars entries of rps light up, 0.16
        // seconds apart; a newStars of 0 shows the panel empty.
        for(int i = 0; i < 10; i ++)
        {
            if (i < newStars)
            {
                rps[i].SetActive(true);
                yield return new WaitForSecondsRealtime(.16f);
            }                
        }  
    }

    /// <summary>
    /// Launches the Victory Panel
    /// Activate Buttons 
    /// </summary>
    public void Victory()
    {
        AudioController.StopCategory("SFX", 0);
        AudioController.StopCategory("SFX2D", 0);
        AudioController.StopCategory("SFXBig3D", 0);
        AudioController.StopCategory("SFXSmall3D", 0);
        MapManager.mm.audioManager.PlayVictoryMusic();
        // The time scale is reset to 1 before SystemPause, so pausing starts from normal speed.
        Time.timeScale = 1;
        SpeedManager._sm.SystemPause();
        gameObject.SetActive(true);
        panelPosition.position = new Vector2(0, 0);

        float cH = GUIManager.GUIMain.mainMapController.currentCastleHealth;
        float tH = GUIManager.GUIMain.mainMapController.castleHealth;

        // Same rule as FinalStars; stars is kept for ReturnToMainMap, which writes it into the
        // current battle.
        if (cH == tH)
        {
            stars = 3;
        }
        else if (cH >= (tH / 2))
        {
            stars = 2;
        }
        else
        {
            stars = 1;
        }

        StartCoroutine(FinalStars());

        // Kills are clamped to 0..totalEnemies and health below zero shows as 0, so the texts
        // never read 12/10 or -5/100.
        kills.text = Mathf.Clamp(MapManager.mm.totalKills, 0, MapManager.mm.totalEnemies) + "/" + MapManager.mm.totalEnemies;
        experience.text = MapManager.mm.experience.ToString();
        health.text = Mathf.Clamp(MapManager.mm.currentCastleHealth, 0, Int32.MaxValue) + "/" + MapManager.mm.castleHealth;
        damageTaken.text = MapManager.mm.totalDamageToTowers.ToString();
        damageRepaired.text = MapManager.mm.totalDamageRepaired.ToString();
        deadWorkers.text = MapManager.mm.killedWorkers.ToString();
        deadSoldiers.text = MapManager.mm.killedSoldiers.ToString();
        int totalScore = MapManager.mm.CalculateTotalScore();

        // The battle score goes into the campaign score only when both a campaign and its score
        // manager exist.
        if (CampaignManager.campaign != null && CampaignScoreManager._csm != null)
        {
            CampaignScoreManager._csm.AddBattleScore(totalScore);

        } 
        total.text = totalScore.ToString();
      

        if (ArcadeManager._manager != null)
        {
            ArcadeManager._manager.UpdatePlayingTime();
            // The value returned here sets how many research points ShowResearchPoints reveals.
            int pointGained = ArcadeManager._manager.UpdateResultsScores(Difficulty.diff.chosenDifficulty, totalScore, stars, true);
            ArcadeManager._manager.UpdateStats(MapManager.mm.experience, MapManager.mm.totalKills, MapManager.mm.totalDamageToTowers, MapManager.mm.totalDamageRepaired, MapManager.mm.killedWorkers, MapManager.mm.killedSoldiers);

            // The map result is replaced only when an arcade UI manager exists and mapResults is
            // set; saving follows in both cases.
            if(ArcadeUIManager._manager != null)
            {
                if(ArcadeManager._manager.mapResults != null)
                    ArcadeManager._manager.ReplaceMapResult(ArcadeManager._manager.mapResults.mapID, ArcadeManager._manager.mapResults);
            }

            ArcadeManager._manager.SaveArcadeData();
            StartCoroutine(ShowResearchPoints(pointGained));
            Analytics.CustomEvent("Victory", new Dictionary<string, object>
            {
                { "Map", ArcadeManager._manager.mapResults.mapID },
                { "Arcade", 1 },
                { "Health left", MapManager.mm.currentCastleHealth },
                { "Difficulty", Difficulty.diff.mods.difficulty },
            });
        }
        else
        {
            // Outside arcade play no research points are shown and analytics report
            // LevelManager._manager.mapToLoad as the map.
            researchPoints.SetActive(false);
            Analytics.CustomEvent("Victory", new Dictionary<string, object>
            {
                { "Map", LevelManager._manager.mapToLoad },
                { "Campaign", 1 },
                { "Health left", MapManager.mm.currentCastleHealth },
                { "Difficulty", Difficulty.diff.mods.difficulty },
            });
        }

        // Difficulty values 0, 1 and 2 get a translated label; any other value leaves the text as
        // it was.
        switch (Difficulty.diff.mods.difficulty)
        {
            case 0:
                difficultyLevel.text = LocalizationManager.GetTranslation("No comment...");
                break;
            case 1:
                difficultyLevel.text = LocalizationManager.GetTranslation("As average as you are");
                break;
            case 2:
                difficultyLevel.text = LocalizationManager.GetTranslation("Between hell and a hard place");
                break;
            default:
                break;
        }

        // With MainCharacterManager._mcm present only the return-to-main-map button shows;
        // otherwise restart and map selection show instead.
        if(MainCharacterManager._mcm != null)
        {
            restartButton.gameObject.SetActive(false);
            anotherMapButton.gameObject.SetActive(false);
            toMainMapButton.gameObject.SetActive(true);
        }
        else
        {
            restartButton.gameObject.SetActive(true);
            anotherMapButton.gameObject.SetActive(true);
            toMainMapButton.gameObject.SetActive(false);
        }

        if (ArcadeManager._manager != null)
        {
            battlefield.text = LocalizationManager.GetTranslation("Battlefield:") + " " + LocalizationManager.GetTranslation(ArcadeManager._manager.mapInfo.mapName);
        }
        else
        {
            battlefield.text = "";
        }

        GUIManager.GUIMain.ttp.HideTooltip();
        GUIManager.GUIMain.scTtp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.attp.HideTooltip();

        // IronMan is called when two or fewer towers were built, and every victory also counts a
        // battle fought, each only if the achievements manager exists.
        if(MapManager.mm.builtTowers <= 2 && AchievementsManager._manager != null)
        {
            AchievementsManager._manager.IronMan();
        }

        if(AchievementsManager._manager != null)
            AchievementsManager._manager.AddBattleFought();
    }

    /// <summary>
    /// Returns to map selection
    /// </summary>
    public void ReturnToMapSelection()
    {
        MapManager.mm.audioManager.ExitAnyPlayMode();
        // Passing false unloads the bundle files but keeps objects already loaded from them.
        AssetBundle.UnloadAllAssetBundles(false);
        Time.timeScale = 1;
        AudioController.Play("UIClick");
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Loading arcade mode");
        }
        // Arcade play goes back to the arcade menu; other play waits one second in ReturnToStarter
        // and loads a starter scene chosen by Difficulty.diff.isEGXBuild.
        if (ArcadeManager._manager != null)
        {
            ScenesManager._sm.Load("02_ArcadeMenu", 2f);
        }
        else
        {
            StartCoroutine(ReturnToStarter());
        }
    }

    public IEnumerator ReturnToStarter()
    {
        // A scaled wait; it lasts a real second because the caller sets Time.timeScale to 1 first.
        yield return new WaitForSeconds(1);

        if (Difficulty.diff.isEGXBuild)
            ScenesManager._sm.Load("EGXBetaStarter");
        else
            ScenesManager._sm.Load("NewBetaStarter");
    }

    /// <summary>
    /// Reloads the scene
    /// </summary>
    public void RestartLevel()
    {
        Time.timeScale = 1;
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Restarting battle");
        }
        MapManager.mm.audioManager.ExitAnyPlayMode();
        backToMenuButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        // Without ScenesManager._sm the scene is reloaded directly through ReloadScene after a
        // one-second delay.
        if (ScenesManager._sm != null)
        {
            ScenesManager._sm.Load("04_BattleMap", 1f);
        }
        else
        {
            StartCoroutine(ReloadScene());
        }
    }

    /// <summary>
    /// Reloads the scene
    /// </summary>
    public IEnumerator ReloadScene()
    {
        AssetBundle.UnloadAllAssetBundles(false);
        Time.timeScale = 1;
        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("04_BattleMap");
    }

    /// <summary>
    /// Quits the application
    /// </summary>
    public void ReturnToMenu()
    {
        Application.Quit();
        
    }

    /// <summary>
    /// Back to the corresponding world
    /// </summary>
    public void ReturnToMainMap()
    {

        Time.timeScale = 1;

        // The battle is flagged and its victory value and stars stored before 03_MainMap loads.
        GameDataManager._gm.ComingFromBattle(true);
        GameDataManager._gm.CurrentBattle().victory = 2;
        GameDataManager._gm.CurrentBattle().stars = stars;
        MapManager.mm.audioManager.ExitAnyPlayMode();
        backToMenuButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Returning to main map");
        }
        ScenesManager._sm.Load("03_MainMap", 1);
    }

    public IEnumerator EGXWin()
    {
        // Waits five real seconds after being started, then opens the EGX panel on socialPanel.
        yield return new WaitForSecondsRealtime(5);
        socialPanel.OpenEGXPanel();
    }
}
