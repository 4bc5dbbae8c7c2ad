using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using I2.Loc;

public class TempExitPanel : MonoBehaviour
{
    public static TempExitPanel _tep;
    public GameObject content;
    public DarkPanelManager darkPanel;
    public Button reboot, resume, restart, settings, quit;
    public TextMeshProUGUI leaveButtonText;

    private void Awake()
    {      // If there is not already an instance of TempExitPanel, set it to this.
        if (_tep == null)
        {
            _tep = this;
        }
        //If an instace already exists, destory whatever this object is to enforce the singleton.
        else if (_tep != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        reboot.image.alphaHitTestMinimumThreshold = 0.1f;
        resume.image.alphaHitTestMinimumThreshold = 0.1f;
        restart.image.alphaHitTestMinimumThreshold = 0.1f;
        quit.image.alphaHitTestMinimumThreshold = 0.1f;
        settings.image.alphaHitTestMinimumThreshold = 0.1f;



        reboot.onClick.AddListener(() => { Leave(); });
        resume.onClick.AddListener(() => { Resume(); });
        restart.onClick.AddListener(() => { Restart(); });
        quit.onClick.AddListener(() => { Quit(); });
        settings.onClick.AddListener(() => { OpenSettings(); });

        if (CampaignManager.campaign != null)
        {
            leaveButtonText.text = LocalizationManager.GetTranslation("Surrender");
            restart.interactable = false;
        }
        else
        {
            leaveButtonText.text = LocalizationManager.GetTranslation("Pick another battlefield");
            restart.interactable = true;
        }
    }

    public void OpenPanel()
    {
        if (DialogueUIManager._manager == null)
        {
            darkPanel.Open();
            SpeedManager._sm.SystemPause();
            content.SetActive(true);
            SpeedManager._sm.exitPanelOpen = true;
        }
        else if (!DialogueUIManager._manager.isDialogOpen)
        {
            darkPanel.Open();
            SpeedManager._sm.SystemPause();
            content.SetActive(true);
            SpeedManager._sm.exitPanelOpen = true;
        }
    }

    public void ClosePanel()
    {
        darkPanel.Close();
        SpeedManager._sm.exitPanelOpen = false;
        SpeedManager._sm.SystemUnpause();
        content.SetActive(false);
    }

    public void OpenSettings()
    {
        AudioController.Play("UIClick");
        GameSettingsPanelUI._UI.OpenSettings();
    }

    public void Leave()
    {
        if (CampaignManager.campaign != null)
        {
            if (CampaignManager.campaign.IsCampaignActive())
            {
                if (LevelManager._manager.mapToLoad == 25)
                {
                    GUIManager.GUIMain.dialogBox.InitDialog(
                        "If we surrender now, the Krovans will take Stiplitz for good. Are you sure, Sir!?", ConfirmLeave);
                }
                else
                {
                    GUIManager.GUIMain.dialogBox.InitDialog(
                    "Are we really gonna surrender, Sir!?", ConfirmLeave);
                }
            }
            else
            {
                GUIManager.GUIMain.dialogBox.InitDialog(
                "Are we really gonna surrender, Sir!?", ConfirmLeave);
            }
        }
        else
        {
            GUIManager.GUIMain.dialogBox.InitDialog(
            "Are we really gonna surrender, Sir!?", ConfirmLeave);
        }
    }

    public void ConfirmLeave(bool confirm)
    {
        if (confirm)
        {
            RebootBeta();
        }
    }

    private void Resume()
    {
#if UNITY_EDITOR
        Debug.Log("Someone clicked the Resume Button");
#endif
        AudioController.Play("UIClick");
        ClosePanel();
    }

    private void Restart()
    {
#if UNITY_EDITOR
        Debug.Log("Someone clicked the Restart LevelMap Button");
#endif
        AudioController.Play("UIClick");

        MapManager.mm.audioManager.ExitAnyPlayMode();
        AssetBundle.UnloadAllAssetBundles(false);
        Time.timeScale = 1;

        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Restarting battle");
        }

        ScenesManager._sm.Load("04_BattleMap", 1.0f);
    }

    public void RebootBeta()
    {
#if UNITY_EDITOR
        Debug.Log("Someone clicked the Reboot Beta Button");
#endif
        AudioController.Play("UIClick");

        MapManager.mm.audioManager.ExitAnyPlayMode();
        AssetBundle.UnloadAllAssetBundles(false);
        Time.timeScale = 1;

        if (CampaignManager.campaign != null)
        {
            if (PlayerManager.playerControl != null)
            {
                GameDataManager._gm.ComingFromBattle(true);
                GameDataManager._gm.CurrentBattle().victory = 0;
            }

            if (LoadingScreensManager.lsm != null)
            {
                LoadingScreensManager.lsm.ScreenOn("Returning to main map");
            }

            ScenesManager._sm.Load("03_MainMap", 1.0f);
        }
        else
        {
            if (LoadingScreensManager.lsm != null)
            {
                LoadingScreensManager.lsm.ScreenOn("Loading arcade mode");
            }

            ScenesManager._sm.Load("02_ArcadeMenu", 2.0f);
        }

        //Analytics
        if (ArcadeManager._manager != null)
        {
            // A CustomEvent with a parameter Dictionary
            string someCustomEvent = "AbandonBattle";
            var parameters = new Dictionary<string, object>();
            parameters.Add("Map", ArcadeManager._manager.mapResults.mapID);
            parameters.Add("Arcade", 1);
            parameters.Add("Health left", MapManager.mm.currentCastleHealth);
            parameters.Add("Wave reached", EnemiesManager._enemiesManager.currWave);
            parameters.Add("Difficulty", Difficulty.diff.mods.difficulty);
            UnityEngine.Analytics.Analytics.CustomEvent(someCustomEvent, parameters);
        }
        else
        {
            // A CustomEvent with a parameter Dictionary
            string someCustomEvent = "AbandonBattle";
            var parameters = new Dictionary<string, object>();
            parameters.Add("Map", LevelManager._manager.mapToLoad);
            parameters.Add("Campaign", 1);
            parameters.Add("Health left", MapManager.mm.currentCastleHealth);
            parameters.Add("Wave reached", EnemiesManager._enemiesManager.currWave);
            parameters.Add("Difficulty", Difficulty.diff.mods.difficulty);
            UnityEngine.Analytics.Analytics.CustomEvent(someCustomEvent, parameters);
        }
        
    }

    private void Quit()
    {
#if UNITY_EDITOR
        Debug.Log("Someone clicked the Quit Button");
#endif
        Application.Quit();
    }
}
