/*
 * Drives the main menu scene. Start sets the logos for the current language and drops the
 * visual-effects canvas at low quality levels. It also wires each menu button to its handler, sets
 * up the three save slots and shows the demo-only UI. The static _manager gives save slots and
 * other scripts access to the menu's tooltip, audio manager and dialog box. Opening New or Load
 * sets the animator's "newgame" flag and fills the slots from the save manager's three games. A
 * chosen slot is stored in selectedSlot and then passed, with the sandbox choice, to the
 * difficulty picker.
 */
using System.Collections.Generic;
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class MainMenuManager : MonoBehaviour
{
    public Button newCampaignButton;
    public Button loadCampaignButton;
    public Button arcadeModeButton;
    public Button settingsButton;
    public Button extraAndCreditsButton;
    public Button exitGameButton;


    public LeaderboardsUIs leaderboardsUIs;

    // discord button
    public Button discordButton;
    public Button steamButton;


    public AudioManager audioManager;
    public CampaignDifficultyPicker cdp;
    public MainMapTooltip ttp;
    /// <summary>
    /// Set to false when the new or load view opens; while it is false, Update sends Escape to
    /// BackToMain.
    /// </summary>
    private bool onMain = true;


    /// <summary>
    /// Set to the first instance in Awake. SaveSlotUIElement and NewGameDemoCheck reach the menu
    /// through this field.
    /// </summary>
    public static MainMenuManager _manager;
    /// <summary>
    /// OpenNewGame and OpenLoadGame index entries 0 to 2 directly, so the list needs at least three
    /// elements. Start gives each element its list position as its index.
    /// </summary>
    public List<SaveSlotUIElement> saveSlots;
    public DialogBoxUI dialogBox;

    public GameObject VFXCanvas;
    public Image bigPlank_0, bigPlank_1, bigPlank_2;
    /// <summary>
    /// The second logo is shown for Chinese, Japanese and Korean; LogoUpdate and TelneVoLogo both
    /// toggle it, and the later call wins.
    /// </summary>
    public Image eirLogo; public GameObject telneVoLogo;
    public Sprite classicLogo; public Sprite chineseLogo;
    public GameObject russianSubtitleLogo;

    public DemoUIMainMenu demoUI;
    public GameObject demoText;

    public bool sandboxMode;

    // animator
    public Animator mainMenuAnimator;
    public Button backButton;

    // New Game Menu:
    public Animator newGamePanel, darkPanel_0, darkPanel_1;
    public Button campaignButton;
    public Button sandboxButton, newGameCloseButton;

    /// <summary>
    /// Index of the slot whose button opened the new-game options. NewCampaign and NewSandboxMode
    /// pass it to the difficulty picker.
    /// </summary>
    public int selectedSlot;

    public GameObject demoScreen;

    public void LogoUpdate(bool isChinese)
    {
        // Start passes true only when the language name is exactly "Chinese (Simplified)".
        if(isChinese == true)
        {
            eirLogo.sprite = chineseLogo;

            telneVoLogo.SetActive(true);
        }
        else
        {
            eirLogo.sprite = classicLogo;
            telneVoLogo.SetActive(false);
        }
    }

    public void TelneVoLogo()
    {
        

        // Only the exact codes "ja", "zh-CN" and "ko" show the second logo; any other code hides
        // it.
        if (I2.Loc.LocalizationManager.CurrentLanguageCode == "ja" || I2.Loc.LocalizationManager.CurrentLanguageCode == "zh-CN" || I2.Loc.LocalizationManager.CurrentLanguageCode == "ko")
        {
            telneVoLogo.SetActive(true);
        }
        else
        {
            telneVoLogo.SetActive(false);
        }
    }

    public void RussianLogoUpdate(bool isRussian)
    {
        if (isRussian == true)
        {
            russianSubtitleLogo.SetActive(true);
        }
        else
        {
            russianSubtitleLogo.SetActive(false);
        }
    }

    void Awake()
    {
        // The first instance becomes the shared manager, and any later copy destroys its whole
        // GameObject.
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }

    }

    public void CleanUpLocfile()
    {
        // GetFiles without a search option lists only top-level files of the persistent data
        // folder, not subfolders.
        string[] locfiles = System.IO.Directory.GetFiles(Application.persistentDataPath);

        foreach(string f in locfiles)
        {
    
            string extension = Path.GetExtension(f).TrimStart('.');

            // The comparison is case-sensitive after the dot is stripped, so "a.loc" is deleted
            // but "a.LOC" is kept. An exception from File.Delete is not caught here.
            if (extension == "loc")
            {
                Debug.Log("The file existed.");
                File.Delete(f);
            }
        }
    }

     // Start is called before the first frame update
     void Start()
    {
        ScenesManager._sm.currentScene = "01_MainMenu";

        Application.targetFrameRate = 60;

        LogoUpdate(I2.Loc.LocalizationManager.CurrentLanguage == "Chinese (Simplified)");

        // Runs after LogoUpdate, so its language-code check decides the final state of
        // telneVoLogo.
        _manager.TelneVoLogo();


        RussianLogoUpdate(I2.Loc.LocalizationManager.CurrentLanguageCode == "ru");

        // Quality levels 0 to 2 destroy the effects canvas outright; higher levels switch it on.
        if(QualitySettings.GetQualityLevel() <= 2)
        {
            Destroy(VFXCanvas);
        }
        else
        {
            VFXCanvas.SetActive(true);
        }

        // Clicks on parts of the plank images with alpha below 0.5 pass through. Unity needs the
        // sprite textures to be readable for this to work.
        bigPlank_0.alphaHitTestMinimumThreshold = 0.5f;
        bigPlank_1.alphaHitTestMinimumThreshold = 0.5f;
        bigPlank_2.alphaHitTestMinimumThreshold = 0.5f;

        // The loading-screen manager may be absent, so its screen is only prepared when it exists.
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.PrepareScreenOff();
        }

        newCampaignButton.onClick.AddListener(() => OpenNewGame());


        loadCampaignButton.onClick.AddListener(() => OpenLoadGame());

        arcadeModeButton.onClick.AddListener(() => ArcadeMode());

        settingsButton.onClick.AddListener(() => GameSettingsPanelUI._UI.OpenSettings());

        extraAndCreditsButton.onClick.AddListener(() => OpenLeaderboards());

        exitGameButton.onClick.AddListener(() => ExitGame());

        backButton.onClick.AddListener(() => BackToMain());

        discordButton.onClick.AddListener(() => OpenDiscord());
        steamButton.onClick.AddListener(() => OpenSteam());


        // Needs an object tagged "AudioManager" in the scene; otherwise aux is null and
        // GetComponent throws.
        GameObject aux = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = aux.GetComponent<AudioManager>();

        AudioController.PlayMusicPlaylist("MainMenu");

        // With two or more objects tagged "persistent", every one of them is destroyed, counting
        // down from the end. With zero or one, nothing is destroyed.
        GameObject[] persistanceObjects = GameObject.FindGameObjectsWithTag("persistent");
        if (persistanceObjects.Length > 1)
        {
            for (int i = persistanceObjects.Length - 1; i >= 0; i--)
            {
                Destroy(persistanceObjects[i]);
            }
        }

        newCampaignButton.image.alphaHitTestMinimumThreshold = 0.5f;
        loadCampaignButton.image.alphaHitTestMinimumThreshold = 0.5f;
        arcadeModeButton.image.alphaHitTestMinimumThreshold = 0.5f;
        settingsButton.image.alphaHitTestMinimumThreshold = 0.5f;
        extraAndCreditsButton.image.alphaHitTestMinimumThreshold = 0.5f;

        exitGameButton.image.alphaHitTestMinimumThreshold = 0.5f;

        // Only the back and sandbox buttons get hover tracking, and OnPointerEnter shows text only
        // for "BackButton".
        MouserPointerHandler.mph.AddMouseTracker(backButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sandboxButton.gameObject, OnPointerEnter, OnPointerExit);
        newGameCloseButton.onClick.AddListener(() => CloseNewGameOptions());
        campaignButton.onClick.AddListener(() => NewCampaign());
        sandboxButton.onClick.AddListener(() => NewSandboxMode());


        // Gives the slots indices 0, 1 and 2 in list order. StartNew later hands this index back
        // through OpenNewGameOptions.
        int cs = 0;
        foreach (SaveSlotUIElement s in saveSlots)
        {
            s.InitElement(cs);
            cs++;
        }

        dialogBox.ManagedStart();

        ttp.InitScreenSpace();

        if (GlobalGameManager._manager != null)
        {
            GlobalGameManager._manager.isSandbox = false;
        }

        // In demo builds the demo text and store button show. The justOpened flag makes the demo
        // panel open only on the first main menu visit.
        if (DemoManager.demo != null)
        {
            demoText.SetActive(true);

            if (DemoManager.demo.justOpened == true)
            {
                DemoManager.demo.justOpened = false;
                demoUI.OpenPanel();
            }

            steamButton.gameObject.SetActive(true);
        }
        else
        {
            demoText.SetActive(false);
            steamButton.gameObject.SetActive(false);
        }

        GameSettings.settings.UpdateVideoSettings();

        CleanUpLocfile();
    }

    public void OpenLeaderboards()
    {
        leaderboardsUIs.OpenLeaderboards();
    }

    public void OpenDiscord()
    {
        Application.OpenURL("https://discord.gg/example");
        AudioController.Play("UIClick");
    }

    public void OpenSteam()
    {
        Application.OpenURL("http://bit.ly/example");
        AudioController.Play("UIClick");
        // Logs a "Wishlist" analytics event with no parameters.
        Analytics.CustomEvent("Wishlist", new Dictionary<string, object> { });
    }

    public void OpenNewGame()
    {
        onMain = false;
        AudioController.Play("UIClick");
        // The parameter is unused by OnPointerExit, so null only hides the tooltip.
        OnPointerExit(null);

        mainMenuAnimator.SetBool("newgame", true);

        // All three buttons are enabled first. InitSave then disables filled slots and
        // InitEmpty(false) keeps empty ones enabled, so only empty slots can start a new game.
        saveSlots[0].slotButton.enabled = true;
        saveSlots[1].slotButton.enabled = true;
        saveSlots[2].slotButton.enabled = true;

        if (SaveLoadManager._slm.savesManager.slot1_game.hasData)
        {
            saveSlots[0].InitSave(SaveLoadManager._slm.savesManager.slot1_game, false);
        }
        else
        {
            saveSlots[0].InitEmpty(false);
        }

        if (SaveLoadManager._slm.savesManager.slot2_game.hasData)
        {
            saveSlots[1].InitSave(SaveLoadManager._slm.savesManager.slot2_game, false);
        }
        else
        {
            saveSlots[1].InitEmpty(false);
        }

        if (SaveLoadManager._slm.savesManager.slot3_game.hasData)
        {
            saveSlots[2].InitSave(SaveLoadManager._slm.savesManager.slot3_game, false);
        }
        else
        {
            saveSlots[2].InitEmpty(false);
        }

        CleanUpLocfile();
    }

    public void OpenLoadGame()
    {
        onMain = false;
        AudioController.Play("UIClick");
        OnPointerExit(null);


        mainMenuAnimator.SetBool("newgame", true);

        if (SaveLoadManager._slm.savesManager.slot1_game.hasData)
        {
            saveSlots[0].InitSave(SaveLoadManager._slm.savesManager.slot1_game, true);
            // Enabled after InitSave, which disables the button, so filled slots stay clickable;
            // empty slots are disabled.
            saveSlots[0].slotButton.enabled = true;
        }
        else
        {
            saveSlots[0].InitEmpty(true);
            saveSlots[0].slotButton.enabled = false;
        }

        if (SaveLoadManager._slm.savesManager.slot2_game.hasData)
        {
            saveSlots[1].InitSave(SaveLoadManager._slm.savesManager.slot2_game, true);
            saveSlots[1].slotButton.enabled = true;
        }
        else
        {
            saveSlots[1].InitEmpty(true);
            saveSlots[1].slotButton.enabled = false;
        }

        if (SaveLoadManager._slm.savesManager.slot3_game.hasData)
        {
            saveSlots[2].InitSave(SaveLoadManager._slm.savesManager.slot3_game, true);
            saveSlots[2].slotButton.enabled = true;
        }
        else
        {
            saveSlots[2].InitEmpty(true);
            saveSlots[2].slotButton.enabled = false;
        }

        // Requires GlobalGameManager._manager; unlike Start, this handler does not check for null.
        GlobalGameManager._manager.isArcade = false;

        CleanUpLocfile();
    }

    public void OpenNewGameOptions(int slot)
    {
        // Stored for the later NewCampaign or NewSandboxMode click.
        selectedSlot = slot;

        newGamePanel.SetBool("open", true);
    }

    public void CloseNewGameOptions()
    {
        newGamePanel.SetBool("open", false);
    }

    public void CheckDemo()
    {
    }

    public void NewCampaign()
    {
        Analytics.CustomEvent("PlayCampaign", new Dictionary<string, object> { });
        AudioController.Play("UIClick");
        sandboxMode = false;

        // Both mode flags are cleared before the difficulty picker opens with false, meaning not
        // sandbox.
        GlobalGameManager._manager.isSandbox = false;
        GlobalGameManager._manager.isArcade = false;

        cdp.OpenPanel(false, selectedSlot);
        OnPointerExit(null);
        CleanUpLocfile();
    }

    public void NewSandboxMode()
    {
        Analytics.CustomEvent("PlaySandbox", new Dictionary<string, object> { });
        AudioController.Play("UIClick");
        sandboxMode = true;
        // Sandbox is recorded both here and on the global manager, and the picker receives true.
        GlobalGameManager._manager.isSandbox = true;
        GlobalGameManager._manager.isArcade = false;

        cdp.OpenPanel(true, selectedSlot);
        OnPointerExit(null);
        CleanUpLocfile();
    }

    public void ArcadeMode()
    {
        AudioController.Play("UIClick");
        GlobalGameManager._manager.isArcade = true;

        // The loading screen is optional, but the arcade scene load runs either way.
        if(LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Loading arcade mode");
        }
        
        ScenesManager._sm.Load("02_ArcadeMenu", 2f);
        OnPointerExit(null);
        CleanUpLocfile();
    }

    public void ExitGame()
    {
        AudioController.Play("UIClick");
        OnPointerExit(null);
        Application.Quit();
    }

    public void BackToMain()
    {
        OnPointerExit(null);
        mainMenuAnimator.SetBool("newgame", false);
    }

    public void OnPointerEnter(GameObject hovered)
    {
        string hName = hovered.name;

        // Matches the hovered GameObject's name; the sandbox button is tracked but has no case, so
        // hovering it shows nothing.
        switch (hName)
        {
            case "BackButton":
                ttp.SetTooltip("Back to main menu");
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        ttp.HideTooltip();
    }


    private void Update()
    {
        if (onMain == false)
        {

            // Checked each frame, but only while a sub-view is open.
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                BackToMain();
            }
        }
    }
}
