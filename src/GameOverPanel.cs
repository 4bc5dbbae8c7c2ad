/*
 * Shows the defeat screen and handles its three exits. Start registers the panel with GUIMain and
 * wires the restart, map-selection and main-map buttons. GameOver, called from GUIManager's
 * Update, begins unloading asset bundles and then runs DoGameOver. DoGameOver fills in the
 * statistics, picks which buttons to show, sends an analytics event and saves arcade or campaign
 * results. The over flag, cleared in Start, keeps that sequence from running twice, and each exit
 * restores normal time scale before loading another scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.Analytics;


public class GameOverPanel : MonoBehaviour {

	public RectTransform panelTransform;
	public Button restartButton;

	public Button pickAnotherMap;

	public Button backToMainMapButton;

	public Animator animator;
	public TextMeshProUGUI kills;
	public TextMeshProUGUI experience;
	public TextMeshProUGUI health;
	public TextMeshProUGUI total;
    public TextMeshProUGUI damageTaken;
    public TextMeshProUGUI damageRepaired;
    public TextMeshProUGUI deadWorkers;
    public TextMeshProUGUI deadSoldiers;
    public TextMeshProUGUI difficultyLevel;
    public TextMeshProUGUI wavesSurvived;
    
    public TextMeshProUGUI battlefield;
	private bool over;

    public SocialPanel socialPanel;
    // Use this for initialization
    void Start () {
		// GUIMain must already be set when this runs, or this line throws.
		GUIManager.GUIMain.gameOver = this;

		over = false;
		restartButton.onClick.AddListener (() => {
			Restart ();
		});
        backToMainMapButton.onClick.AddListener(() => {
			BackToMainMap();
        });
        pickAnotherMap.onClick.AddListener(() => {
			ReturnToMapSelection();
        });
        restartButton.gameObject.SetActive(true);
    }

	/// <summary>
	/// Both the asset unload coroutine and DoGameOver run only on the first call.
	/// </summary>
	public void GameOver() {
        if (!over)
        {
            StartCoroutine(AssetsBundleManager._abm.UnloadAllAssets());
            DoGameOver();
        }
    }

	private void DoGameOver(){
        if (!over)
        {
            over = true;
            Time.timeScale = 1f;
            // Stops every SFX category so battle sounds do not carry on under the defeat screen.
            AudioController.StopCategory("SFX");
            AudioController.StopCategory("SFX2D");
            AudioController.StopCategory("SFXBig3D");
            AudioController.StopCategory("SFXSmall3D");

            SpeedManager._sm.SystemPause();
            panelTransform.position = new Vector2(0, 0);

            // Kills are clamped to 0..totalEnemies, so 57 kills of 50 enemies shows "50/50";
            // health is clamped at 0, so -20 of 100 reads "0/100".
            kills.text = (Mathf.Clamp(MapManager.mm.totalKills, 0, MapManager.mm.totalEnemies)) + "/" + MapManager.mm.totalEnemies;
            experience.text = MapManager.mm.experience.ToString();
            health.text = Mathf.Clamp(MapManager.mm.currentCastleHealth, 0, int.MaxValue) + "/" + MapManager.mm.castleHealth;
            int totalScore = MapManager.mm.CalculateTotalScore();
            total.text = totalScore.ToString();
            damageTaken.text = MapManager.mm.totalDamageToTowers.ToString();
            damageRepaired.text = MapManager.mm.totalDamageRepaired.ToString();
            deadWorkers.text = MapManager.mm.killedWorkers.ToString();
            deadSoldiers.text = MapManager.mm.killedSoldiers.ToString();
            wavesSurvived.text = EnemiesManager._enemiesManager.currWave + "/" + EnemiesManager._enemiesManager.numberOfWaves;

            // Difficulty values outside 0 to 2 leave the label's existing text.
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
            }


            animator.SetBool("gameOver", true);

            // With a main character manager present only the main-map exit is offered; otherwise
            // restart and map selection are offered instead.
            if (MainCharacterManager._mcm != null)
            {
                restartButton.gameObject.SetActive(false);
                pickAnotherMap.gameObject.SetActive(false);
                backToMainMapButton.gameObject.SetActive(true);
            }
            else
            {
                restartButton.gameObject.SetActive(true);
                pickAnotherMap.gameObject.SetActive(true);
                backToMainMapButton.gameObject.SetActive(false);
            }
            //analytics
            try { 
              if(ArcadeManager._manager != null)
                {
                battlefield.text = LocalizationManager.GetTranslation("Battlefield:") + " " + LocalizationManager.GetTranslation(ArcadeManager._manager.mapInfo.mapName);
                Analytics.CustomEvent("Defeat", new Dictionary<string, object>
                     {
                         { "Map", ArcadeManager._manager.mapResults.mapID },
                         { "Campaign", 1 },
                         { "Difficulty", Difficulty.diff.mods.difficulty }
                    });
                }
              else
                {
                battlefield.text = "";
                Analytics.CustomEvent("Defeat", new Dictionary<string, object>
                     {
                        { "Map", LevelManager._manager.mapToLoad },
                        { "Arcade", 1 },
                        { "Difficulty", Difficulty.diff.mods.difficulty }
                    });
                }
            }
            catch(System.Exception e)
            {
                Debug.Log("Problem with analytics: " + e);
            }

            GUIManager.GUIMain.ttp.HideTooltip();
            //update stats
            if (ArcadeManager._manager != null)
                {
                // Records the playing time, a result with the total score and the run's kill,
                // damage and loss counts, then saves the arcade data.
                ArcadeManager._manager.UpdatePlayingTime();
                ArcadeManager._manager.UpdateResultsScores(Difficulty.diff.chosenDifficulty, totalScore, 0, false);
                ArcadeManager._manager.UpdateStats(MapManager.mm.experience, MapManager.mm.totalKills,
                    MapManager.mm.totalDamageToTowers, MapManager.mm.totalDamageRepaired, MapManager.mm.killedWorkers, MapManager.mm.killedSoldiers);
                    if(ArcadeUIManager._manager != null)
                    {
                       // The map result is written back only when an arcade UI manager exists and
                       // mapResults is set.
                       if( ArcadeManager._manager.mapResults != null)
                      ArcadeManager._manager.ReplaceMapResult(ArcadeManager._manager.mapResults.mapID, ArcadeManager._manager.mapResults);
                    }
               
                    ArcadeManager._manager.SaveArcadeData();
            }
            else if (CampaignManager.campaign != null && CampaignManager.campaign.IsCampaignActive())
            {
                // In an active campaign a defeat clears the invictus mark.
                CampaignManager.campaign._data.invictus = false;
             }
            if(AchievementsManager._manager != null)
                {
                AchievementsManager._manager.AddBattleFought();
              }
        }
        // Sits outside the over check, so each DoGameOver run takes 1000 points off when both the
        // campaign and score managers exist.
        if (CampaignManager.campaign != null)
        {
            //Reduce campaign score on defeat
            if (CampaignScoreManager._csm != null)
                {
                CampaignScoreManager._csm.AddBattleScore(-1000);
                }
        }


    }

	/// <summary>
	/// Restores normal time, hides two exit buttons and shows the loading screen if there is one.
	/// It then reloads the battle scene through ScenesManager, or through ReloadScene when no
	/// ScenesManager exists.
	/// </summary>
	public void Restart(){
        Time.timeScale = 1.0f;
        MapManager.mm.audioManager.ExitAnyPlayMode();
        backToMainMapButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Restarting battle");
        }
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
    /// Time scale is reset before the wait because WaitForSeconds uses scaled time and would not
    /// finish while time is stopped; passing false keeps already loaded assets when the bundles
    /// unload.
    /// </summary>
    public IEnumerator ReloadScene()
    {
        AssetBundle.UnloadAllAssetBundles(false);

        Time.timeScale = 1;
        yield return new WaitForSeconds(1f);
        SceneManager.LoadScene("04_BattleMap");
    }

    /// <summary>
    /// Loads through ScenesManager only when an arcade manager exists; otherwise ReturnToStarter
    /// loads a starter scene after one second.
    /// </summary>
    public void ReturnToMapSelection()
    {
        MapManager.mm.audioManager.ExitAnyPlayMode();
        AssetBundle.UnloadAllAssetBundles(false);
        Time.timeScale = 1;
        AudioController.Play("UIClick");
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Loading arcade mode");
        }
        if (ArcadeManager._manager != null)
        {
            ScenesManager._sm.Load("02_ArcadeMenu", 2f);
        }
        else
        {
            StartCoroutine(ReturnToStarter());
        }
    }

    /// <summary>
    /// The scene is chosen by Difficulty.diff.isEGXBuild; the one-second wait uses scaled time,
    /// which ReturnToMapSelection has just set to 1.
    /// </summary>
    public IEnumerator ReturnToStarter()
    {
        yield return new WaitForSeconds(1f);

        if (Difficulty.diff.isEGXBuild)
        {
            SceneManager.LoadSceneAsync("EGXBetaStarter");
        }
        else
        {
            SceneManager.LoadSceneAsync("NewBetaStarter");
        }
    }

    /// <summary>
    /// When a player manager exists, the current battle is marked as coming from battle with
    /// victory 0 and stars -1 before the main map loads.
    /// </summary>
    public void BackToMainMap()
    {
        Time.timeScale = 1.0f;
        if (PlayerManager.playerControl != null)
        {
            GameDataManager._gm.ComingFromBattle(true);
            GameDataManager._gm.CurrentBattle().victory = 0;
            GameDataManager._gm.CurrentBattle().stars = -1;
        }
        MapManager.mm.audioManager.ExitAnyPlayMode();
        backToMainMapButton.gameObject.SetActive(false);
        restartButton.gameObject.SetActive(false);
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Returning to main map");
        }
        ScenesManager._sm.Load("03_MainMap", 1f);
    }


    /// <summary>
    /// WaitForSecondsRealtime ignores time scale, so the five-second delay passes even while the
    /// game is paused.
    /// </summary>
    public IEnumerator EGXWin()
    {
        yield return new WaitForSecondsRealtime(5f);
        socialPanel.OpenEGXPanel();
    }

}
