/*
 * Drives a single persistent settings window with three tabs (audio, video, gameplay), each
 * filling its widgets from GameSettings.settings when shown and writing user changes back through
 * listeners wired once in Start. Most handlers save at once, but a resolution change is applied
 * first and only stored after the player confirms within a countdown, else it is reverted. Update
 * polls two per-frame tasks: that countdown and the capture of a new key for the control being
 * remapped. Localization events rebuild the translated dropdown lists, and a language change also
 * updates logos, the main menu and leaderboards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

using I2.Loc;

public class GameSettingsPanelUI : MonoBehaviour
{
    /// <summary>
    /// Single shared instance, set by the first Awake; later copies destroy themselves.
    /// </summary>
    public static GameSettingsPanelUI _UI;
    public Image eirLogo;
    /// <summary>
    /// Sprites swapped into eirLogo by LogoUpdate: chineseLogo for "zh-CN", classicLogo for every
    /// other language.
    /// </summary>
    public Sprite classicLogo, chineseLogo;

    public GameObject panel;

    /// <summary>
    /// Tab buttons; SelectSettings gives the active one a white normal colour and enabled outline,
    /// the others gray and no outline.
    /// </summary>
    public Button audioSettingsButton;
    public Button videoSettingsButton;
    public Button gameplaySettingsButton;
    public Outline audioOutline;
    public Outline videoOutline;
    public Outline gameplayOutline;

    public GameObject audioPanel;
    public GameObject videoPanel;
    public GameObject gameplayPanel;

    public Button closeSettingsButton;

    [Header("Audio")]
    public Slider globalVolumeSlider;
    public Toggle globalVolumeToggle;
    public TextMeshProUGUI globalVolumeValueText;

    public Slider musicSlider;
    public Toggle musicToggle;
    public TextMeshProUGUI musicValueText;

    public Slider UISFXSlider;
    public Toggle UISFXToggle;
    public TextMeshProUGUI UISFXValueText;

    public Slider SFXSlider;
    public Toggle SFXToggle;
    public TextMeshProUGUI SFXValueText;

    [Header("Video")]
    public TMP_Dropdown resolutionDropDown;
    public TMP_Dropdown displayModeDropDown;
    public TMP_Dropdown texturesResolutionDropDown;
    public Toggle vsyncToggle;
    /// <summary>
    /// Dialog shown after a resolution change; it stays until ConfirmChanges or
    /// CancelConfirmChanges runs, the latter also when the countdown ends.
    /// </summary>
    public GameObject confirmDialog;
    public Button confirmChangesButton, cancelChangesButton;
    public TextMeshProUGUI timer;
    /// <summary>
    /// timerChanges starts the countdown in CheckConfirmTimer; only ChangeResolution sets it, and
    /// both confirm and cancel clear it.
    /// </summary>
    bool timerChanges, changesConfirmed;
    /// <summary>
    /// Seconds left before an unconfirmed resolution is reverted; every path that ends the
    /// countdown resets it to 60.
    /// </summary>
    float confirmTimer = 60f;
    /// <summary>
    /// Resolution restored on cancel; taken from the saved setting, or from the window size when
    /// none is saved.
    /// </summary>
    public Resolution previousResolution;
    /// <summary>
    /// Resolution just applied but not yet stored; ConfirmChanges saves it.
    /// </summary>
    public Resolution tempResolution;
    int indexPrevious;
    /// <summary>
    /// Distinct width×height pairs from Screen.resolutions; list index equals the resolution
    /// dropdown index.
    /// </summary>
    public List<Resolution> sortedResolutions;
    public List<Resolution> sortedRightRatioResolutions;
    /// <summary>
    /// When false, the next resolution dropdown change is ignored, so setting the value from code
    /// does not start the confirm flow.
    /// </summary>
    bool isManualChange = true;
    /// <summary>
    /// English source strings, translated into the dropdowns; their order must match the index
    /// meaning used by DisplayMode (0 fullscreen window, 1 windowed).
    /// </summary>
    public List<string> originalDisplayModeOptions = new List<string>() { "Fullscreen", "Windowed" };
    /// <summary>
    /// Index 0 means full-size textures and 1 halved, and ChangeTextureResolution writes the index
    /// directly as the texture limit.
    /// </summary>
    public List<string> originalTexturesOptions = new List<string>() { "High Resolution", "Halved Resolution" };

    [Header("Gameplay")]
    public TMP_Dropdown languageDropdown;
    bool manualLanguageDropdownRefresh;
    public Toggle camshakeToggle;
    public Toggle speedDownToggle;
    public Toggle gridToggle;
    public Toggle mouseNearEdgeToggle;

    public Button upKey, leftKey, downKey, rightKey, zoomInKey, zoomOutKey, pauseKey, speed1Key, speed2Key, speed3Key;
    public GameObject enterKey, keyInUse;
    /// <summary>
    /// True between a remap button click and the next non-mouse key press handled in
    /// CheckRemapping.
    /// </summary>
    public bool waitingForKey = false;
    /// <summary>
    /// Slot being rebound, 0 to 9 in the order up, left, down, right, zoom in, zoom out, pause,
    /// speed 1, 2, 3.
    /// </summary>
    public int toBeRemapped;
    /// <summary>
    /// The ten current bindings, rebuilt by InitRemap; a key already here is rejected as a new
    /// binding.
    /// </summary>
    public List<KeyCode> keysInUse;


    void Awake()
    {
        // The first instance survives scene loads; any later instance in a loaded scene removes
        // itself so only one panel exists.
        if (_UI == null)
        {
            DontDestroyOnLoad(gameObject);
            _UI = this;
        }
        else if (_UI != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Deletes every file whose extension is exactly ".loc" in the top level of persistentDataPath;
    /// subfolders are not searched, and the comparison is case-sensitive.
    /// </summary>
    public void CleanUpLocfile()
    {
        string path = Application.persistentDataPath;
        string[] files = Directory.GetFiles(path);

        foreach (var s in files)
        {
            if (Path.GetExtension(s) == ".loc")
            {
                File.Delete(s);
            }
        }
    }

    private void Start()
    {
        // Sets the logo for the language already active at startup.
        LogoUpdate(LocalizationManager.CurrentLanguageCode == "zh-CN");

        // Clicks on pixels of the tab images with alpha below 0.1 pass through, so only the
        // visible shape of each tab reacts.
        audioSettingsButton.image.alphaHitTestMinimumThreshold = 00.1f;
        videoSettingsButton.image.alphaHitTestMinimumThreshold = 00.1f;
        gameplaySettingsButton.image.alphaHitTestMinimumThreshold = 00.1f;
        
        //Listeners added to sliders and toggles in the Settings
        globalVolumeSlider.onValueChanged.AddListener((a) => { GlobalVolumeValueChanged(); });
        // Each lambda ignores the new value and reads the widget itself in the handler.
        globalVolumeToggle.onValueChanged.AddListener((a) => { ToggleGlobalVolume(globalVolumeToggle); });

        musicSlider.onValueChanged.AddListener((a) => { MusicValueChanged();});
        musicToggle.onValueChanged.AddListener((a) => { ToggleMusic(musicToggle); });

        UISFXSlider.onValueChanged.AddListener((a) => { UISFXValueChanged(); });
        UISFXToggle.onValueChanged.AddListener((a) => { ToggleUISFX(UISFXToggle); });

        SFXSlider.onValueChanged.AddListener((a) => { SFXValueChanged(); });
        SFXToggle.onValueChanged.AddListener((a) => { SFXMusic(SFXToggle); });

        confirmChangesButton.onClick.AddListener(() => { ConfirmChanges(); });
        cancelChangesButton.onClick.AddListener(() => { CancelConfirmChanges(); });

        resolutionDropDown.onValueChanged.AddListener((a) => { ChangeResolution(resolutionDropDown); });
        vsyncToggle.onValueChanged.AddListener((a) => { OnVsyncToggled(vsyncToggle); });
        camshakeToggle.onValueChanged.AddListener((a) => { OnCamshakeToggled(camshakeToggle); });
        mouseNearEdgeToggle.onValueChanged.AddListener((a) => { OnMousePanToggled(mouseNearEdgeToggle); });
        gridToggle.onValueChanged.AddListener((a) => { OnGridToggled(gridToggle); });
        speedDownToggle.onValueChanged.AddListener((a) => { OnSpeeddownToggled(speedDownToggle); });

        // The indexes passed to Remap must match the slot order in InitRemap and the switch in
        // CheckRemapping.
        upKey.onClick.AddListener(() => { Remap(0); });
        leftKey.onClick.AddListener(() => { Remap(1); });
        downKey.onClick.AddListener(() => { Remap(2); });
        rightKey.onClick.AddListener(() => { Remap(3); });
        zoomInKey.onClick.AddListener(() => { Remap(4); });
        zoomOutKey.onClick.AddListener(() => { Remap(5); });
        pauseKey.onClick.AddListener(() => { Remap(6); });
        speed1Key.onClick.AddListener(() => { Remap(7); });
        speed2Key.onClick.AddListener(() => { Remap(8); });
        speed3Key.onClick.AddListener(() => { Remap(9); });

        closeSettingsButton.onClick.AddListener(() => { CloseSettings(); });
        audioSettingsButton.onClick.AddListener(() => { OpenAudioSettings(); });
        videoSettingsButton.onClick.AddListener(() => { OpenVideoSettings(); });
        gameplaySettingsButton.onClick.AddListener(() => { OpenGameplaySettings(); });  

        // Moves the panel onto its anchor point before hiding it, so it opens centred wherever it
        // sat in the editor.
        panel.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);

        panel.SetActive(false);

        // Retranslates the display-mode and texture lists whenever the language changes.
        LocalizationManager.OnLocalizeEvent += LocalizeListDisplayMode;
        LocalizationManager.OnLocalizeEvent += LocalizeListTextures;
        // Filled before the language listener is added, so selecting the current language here
        // does not run ChangeLanguage.
        LanguagesList();
        languageDropdown.onValueChanged.AddListener((a) => { ChangeLanguage(languageDropdown); });
    }

    /// <summary>
    /// Refreshes logo, translated lists and audio values before showing the panel, then opens the
    /// audio tab.
    /// </summary>
    public void OpenSettings()
    {
        CleanUpLocfile();
        LogoUpdate(LocalizationManager.CurrentLanguageCode == "zh-CN");
        LocalizeListDisplayMode();
        LocalizeListTextures();
        InitAudioSettings();

        panel.SetActive(true);
        SelectSettings(0);
    }

    /// <summary>
    /// Persists all settings through SaveLoadManager before hiding the panel.
    /// </summary>
    public void CloseSettings()
    {
        AudioController.Play("UIClick");
        SaveLoadManager._slm.SaveSettings();
        panel.SetActive(false);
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

    /// <summary>
    /// Switches tabs by index (0 audio, 1 video, 2 gameplay); other values change nothing but still
    /// play the click.
    /// </summary>
    public void SelectSettings(int selected)
    {
        AudioController.Play("UIClick");
        // ColorBlock is a struct, so each button's block is copied, edited and assigned back for
        // the change to take effect.
        ColorBlock cb;

        switch (selected)
        {
            case 0:
                audioOutline.enabled = true;
                videoOutline.enabled = false;
                gameplayOutline.enabled = false;
                cb = audioSettingsButton.colors; cb.normalColor = Color.white; audioSettingsButton.colors = cb;
                cb = videoSettingsButton.colors; cb.normalColor = Color.gray; videoSettingsButton.colors = cb;
                cb = gameplaySettingsButton.colors; cb.normalColor = Color.gray; gameplaySettingsButton.colors = cb;
                audioPanel.SetActive(true);
                videoPanel.SetActive(false);
                gameplayPanel.SetActive(false);
                break;

            case 1:
                audioOutline.enabled = false;
                videoOutline.enabled = true;
                gameplayOutline.enabled = false;
                cb = audioSettingsButton.colors; cb.normalColor = Color.gray; audioSettingsButton.colors = cb;
                cb = videoSettingsButton.colors; cb.normalColor = Color.white; videoSettingsButton.colors = cb;
                cb = gameplaySettingsButton.colors; cb.normalColor = Color.gray; gameplaySettingsButton.colors = cb;
                audioPanel.SetActive(false);
                videoPanel.SetActive(true);
                gameplayPanel.SetActive(false);
                // The resolution list is rebuilt every time the video tab opens, then the dropdown
                // is filled from it.
                AllSortedResolutions();
                InitResolution();
                InitDisplayModeDropDown();
                InitTextureResolutionDropDown();
                InitVSync();
                break;

            case 2:
                audioOutline.enabled = false;
                videoOutline.enabled = false;
                gameplayOutline.enabled = true;
                // Rebuilding the language list selects the current language again each time the
                // tab opens.
                LanguagesList();
                cb = audioSettingsButton.colors; cb.normalColor = Color.gray; audioSettingsButton.colors = cb;
                cb = videoSettingsButton.colors; cb.normalColor = Color.gray; videoSettingsButton.colors = cb;
                cb = gameplaySettingsButton.colors; cb.normalColor = Color.white; gameplaySettingsButton.colors = cb;
                audioPanel.SetActive(false);
                videoPanel.SetActive(false);
                gameplayPanel.SetActive(true);
                InitRemap();
                InitCamshake();
                InitSpeedDown();
                InitGrid();
                InitMousePan();
                break;

            default:
                break;
        }
    }

    public void OpenAudioSettings()
    {
        SelectSettings(0);
    }

    public void OpenVideoSettings()
    {
        SelectSettings(1);
    }

    public void OpenGameplaySettings()
    {
        SelectSettings(2);
    }

    #region AudioSettings

    /// <summary>
    /// INITIALIZE THE SAVED AUDIO SETTINGS
    /// </summary>
    public void InitAudioSettings()
    {
        // Setting a slider value fires its listener when the value differs, which writes the same
        // value back and sets the label with CeilToInt; the label line below then overwrites it
        // with rounding.
        globalVolumeSlider.value = GameSettings.settings.MasterVolume();
        // Assigning isOn fires ToggleGlobalVolume when the state differs, which plays a click and
        // stores the flag again.
        globalVolumeToggle.isOn = GameSettings.settings.IsMasterOn();
        // Volume is 0 to 1 shown as a percentage; 0.504 becomes 50.4 and rounds to "50%".
        globalVolumeValueText.text = Mathf.RoundToInt(globalVolumeSlider.value * 100) + "%";

        musicSlider.value = GameSettings.settings.MusicVolume();
        musicToggle.isOn = GameSettings.settings.IsMusicOn();
        musicValueText.text = Mathf.RoundToInt(musicSlider.value * 100) + "%";

        UISFXSlider.value = GameSettings.settings.UISFXVolume();
        UISFXToggle.isOn = GameSettings.settings.IsUISFXOn();
        UISFXValueText.text = Mathf.RoundToInt(UISFXSlider.value * 100) + "%";

        SFXSlider.value = GameSettings.settings.SFXVolume();
        SFXToggle.isOn = GameSettings.settings.IsSFXOn();
        SFXValueText.text = Mathf.RoundToInt(SFXSlider.value * 100) + "%";
    }

    /// <summary>
    /// SLIDER AND TOGGLE FUNCTIONS FROM THE AUDIO SETTINGS
    /// </summary>
    public void GlobalVolumeValueChanged()
    {
        GameSettings.settings.SetMasterVolume(globalVolumeSlider.value);
        // CeilToInt rounds up, so 0.501 shows "51%".
        globalVolumeValueText.text = Mathf.CeilToInt(globalVolumeSlider.value * 100) + "%";
    }

    public void ToggleGlobalVolume(Toggle toggle)
    {
        AudioController.Play("UIClick");
        GameSettings.settings.SetMasterOn(toggle.isOn);
    }

    public void MusicValueChanged()
    {
        GameSettings.settings.SetMusicVolume(musicSlider.value);
        musicValueText.text = Mathf.CeilToInt(musicSlider.value * 100) + "%";
    }

    public void ToggleMusic(Toggle toggle)
    {
        AudioController.Play("UIClick");
        GameSettings.settings.SetMusicOn(toggle.isOn);
    }

    public void UISFXValueChanged()
    {
        GameSettings.settings.SetUISFXVolume(UISFXSlider.value);
        UISFXValueText.text = Mathf.CeilToInt(UISFXSlider.value * 100) + "%";
    }

    public void ToggleUISFX(Toggle toggle)
    {
        AudioController.Play("UIClick");
        GameSettings.settings.SetUISFXOn(toggle.isOn);
    }

    public void SFXValueChanged()
    {
        GameSettings.settings.SetSFXVolume(SFXSlider.value);
        SFXValueText.text = Mathf.CeilToInt(SFXSlider.value * 100) + "%";
    }

    public void SFXMusic(Toggle toggle)
    {
        AudioController.Play("UIClick");
        GameSettings.settings.SetSFXOn(toggle.isOn);
    }

    /// <summary>
    /// KEYBOARD AUDIO SETTINGS
    /// </summary>

    public void GlobalVolume(bool up)
    {
        // Steps by 0.01 and clamps to [0, 1]; 0.995 up gives 1.005, stored as 1. These keyboard
        // steps do not move the sliders or labels.
        if(up)
            GameSettings.settings.SetMasterVolume(Mathf.Clamp(GameSettings.settings.MasterVolume() + 0.01f, 0F, 1F));
        else
            GameSettings.settings.SetMasterVolume(Mathf.Clamp(GameSettings.settings.MasterVolume() - 0.01f, 0F, 1F));
    }

    public void MusicVolume(bool up)
    {
        if (up)
            GameSettings.settings.SetMusicVolume(Mathf.Clamp(GameSettings.settings.MusicVolume() + 0.01f, 0F, 1F));
        else
            GameSettings.settings.SetMusicVolume(Mathf.Clamp(GameSettings.settings.MusicVolume() - 0.01f, 0F, 1F));
    }

    public void UISFXVolume(bool up)
    {
        if (up)
            GameSettings.settings.SetUISFXVolume(Mathf.Clamp(GameSettings.settings.UISFXVolume() + 0.01f, 0F, 1F));
        else
            GameSettings.settings.SetUISFXVolume(Mathf.Clamp(GameSettings.settings.UISFXVolume() - 0.01f, 0F, 1F));
    }

    public void SFXVolume(bool up)
    {
        if (up)
            GameSettings.settings.SetSFXVolume(Mathf.Clamp(GameSettings.settings.SFXVolume() + 0.01f, 0F, 1F));
        else
            GameSettings.settings.SetSFXVolume(Mathf.Clamp(GameSettings.settings.SFXVolume() - 0.01f, 0F, 1F));
    }

    #endregion

    #region VideoSettings

    /// <summary>
    /// SORT RESOLUTIONS
    /// </summary>

    public void AllSortedResolutions()
    {
        // Reset on every call so the list reflects the monitor's current modes.
        sortedResolutions = new List<Resolution>();
        sortedRightRatioResolutions = new List<Resolution>();

        Resolution[] resolutions = Screen.resolutions;

        // Walks Screen.resolutions from last to first, so the list keeps the reverse of Unity's
        // order; only the first entry of each size is kept, so 1920×1080 at 60 Hz and at 144 Hz
        // give one item.
        for (int i = resolutions.Length - 1; i >= 0; i--)
        {
            if (!IsDuplicateResolution(resolutions[i]))
                sortedResolutions.Add(resolutions[i]);
        }
    }

    /// <summary>
    /// Matches on width and height only, ignoring refresh rate; a linear scan over the list built
    /// so far.
    /// </summary>
    private bool IsDuplicateResolution(Resolution res)
    {
        for (int i = 0; i < sortedResolutions.Count; i++)
        {
            if (res.width == sortedResolutions[i].width)
            {
                if (res.height == sortedResolutions[i].height)
                    return true;
            }
        }
        return false;
    }

    /// <summary>
    /// INITIALIZE THE SAVED VIDEO SETTINGS
    /// </summary>
    /// 

    public void InitResolution()
    {
        List<string> optionsResolution = new List<string>();

        // Options are built from sortedResolutions in the same order so dropdown index and list
        // index agree.
        resolutionDropDown.ClearOptions();

        foreach (var res in sortedResolutions)
        {
            optionsResolution.Add(res.width + " x " + res.height);
        }

        resolutionDropDown.AddOptions(optionsResolution);

        // A saved width of 0 means no resolution was stored, so the current screen is shown
        // instead.
        if (GameSettings.settings.GetResolution().width != 0)
        {
            resolutionDropDown.captionText.text = GameSettings.settings.GetResolution().width + " x " + GameSettings.settings.GetResolution().height;
            indexPrevious = IndexOfResolution(GameSettings.settings.GetResolution());
            // Guarded so this selection from code does not trigger ChangeResolution;
            // RefreshShownValue then redraws the caption from the selected option.
            isManualChange = false;
            resolutionDropDown.value = indexPrevious;
            resolutionDropDown.RefreshShownValue();
            isManualChange = true;
        }
        else
        {
            // Outside windowed mode the monitor's current resolution is used; in windowed mode the
            // window size is.
            if (DisplayMode() != FullScreenMode.Windowed)
            {
                resolutionDropDown.captionText.text = Screen.currentResolution.width + " x " + Screen.currentResolution.height;
                indexPrevious = IndexOfResolution(Screen.currentResolution);
                isManualChange = false;
                resolutionDropDown.value = indexPrevious;
                resolutionDropDown.RefreshShownValue();
                isManualChange = true;
            }
            else
            {
                resolutionDropDown.captionText.text = Screen.width + " x " + Screen.height;
                // If the size is not in the list, IndexOfResolution returns 0 and the first entry
                // is selected.
                indexPrevious = IndexOfResolution(new Resolution { width = Screen.width, height = Screen.height });
                isManualChange = false;
                resolutionDropDown.value = indexPrevious;
                resolutionDropDown.RefreshShownValue();
                isManualChange = true;
            }
        }
    }

    /// <summary>
    /// Parses each "W x H" option back to numbers; "1920 x 1080" splits on 'x' into "1920 " and "
    /// 1080", and int.Parse accepts the surrounding spaces. Returns 0 when nothing matches, the
    /// same as the first option.
    /// </summary>
    public int IndexOfResolution(Resolution res)
    {
        int i = 0;

        foreach (var item in resolutionDropDown.options)
        {
            string[] cut;

            cut = item.text.Split('x');

            int width = int.Parse(cut[0]);
            int height = int.Parse(cut[1]);

            if (width == res.width && height == res.height)
                return i;

            i++;
        }
        return 0;
    }

    /// <summary>
    /// VIDEO SETTINGS FUNCTIONS
    /// </summary>

    public void ChangeResolution(TMP_Dropdown change)
    {
        if (isManualChange)
        {
            // Relies on dropdown index equalling the sortedResolutions index built in
            // InitResolution.
            Resolution newResolution = sortedResolutions[change.value];
            previousResolution = GameSettings.settings.GetResolution();
            if (previousResolution.width == 0)
                previousResolution = new Resolution { width = Screen.width, height = Screen.height };
            indexPrevious = IndexOfResolution(previousResolution);
            tempResolution = newResolution;

            // Applied at once in the current display mode; it is stored only when the player
            // confirms.
            Screen.SetResolution(newResolution.width, newResolution.height, DisplayMode());

            timerChanges = true;
            changesConfirmed = false;
            ConfirmChangesDialog();
        }
        // Resets the guard whether or not this change was handled.
        isManualChange = true;
    }

    /// <summary>
    /// Runs every frame from Update; while a change awaits confirmation it counts down and updates
    /// the dialog text.
    /// </summary>
    public void CheckConfirmTimer()
    {
        if(timerChanges && !changesConfirmed)
        {
            confirmTimer -= Time.deltaTime;
            string s = "Confirm the new Settings? Restoring the old ones in #N seconds.";
            // The English sentence is the translation key; "#N" in the translated text is replaced
            // by the rounded seconds left, so 59.6 shows "60".
            timer.text = Regex.Replace(LocalizationManager.GetTranslation(s), "#N", Mathf.RoundToInt(confirmTimer).ToString());

            // When time runs out the old resolution is restored as if Cancel was pressed.
            if (confirmTimer <= 0)
            {
                confirmTimer = 60f;
                CancelConfirmChanges();
            }
        }
    }

    public void ConfirmChangesDialog()
    {
        confirmDialog.SetActive(true);
    }

    /// <summary>
    /// Stores the pending resolution, saves, and ends the countdown.
    /// </summary>
    public void ConfirmChanges()
    {
        resolutionDropDown.captionText.text = tempResolution.width + " x " + tempResolution.height;
        GameSettings.settings.SetResolution(tempResolution);
        GameSettings.settings.SaveSettings();

        confirmTimer = 60f;
        timerChanges = false;
        changesConfirmed = false;
        confirmDialog.SetActive(false);
    }

    public void CancelConfirmChanges()
    {
        confirmTimer = 60f;
        timerChanges = false;
        changesConfirmed = false;
        // Restores the earlier resolution in the settings and on screen; unlike ConfirmChanges it
        // does not call SaveSettings.
        GameSettings.settings.SetResolution(previousResolution);
        Screen.SetResolution(previousResolution.width, previousResolution.height, DisplayMode());

        confirmDialog.SetActive(false);
        // For any saved display mode other than 2 the caption shows the window size, otherwise the
        // monitor's resolution.
        if(GameSettings.settings.GetDisplayMode() != 2)
            resolutionDropDown.captionText.text = Screen.width + " x " + Screen.height;
        else
            resolutionDropDown.captionText.text = Screen.currentResolution.width + " x " + Screen.currentResolution.height;
    }

    /// <summary>
    /// Translates from the English originals each time, so repeated language changes never
    /// translate an already translated label; order is kept so indexes keep their meaning.
    /// </summary>
    public void LocalizeListDisplayMode()
    {
        List<string> translatedOptions = new List<string>();

        for (int i = 0; i < originalDisplayModeOptions.Count; i++)
        {
            translatedOptions.Add(LocalizationManager.GetTranslation(originalDisplayModeOptions[i]));
        }

        displayModeDropDown.ClearOptions();

        foreach (var option in translatedOptions)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData { text = option };
            displayModeDropDown.options.Add(optionData);
        }

        displayModeDropDown.RefreshShownValue();
    }

    public void InitDisplayModeDropDown()
    {
        // Selects the saved mode; the listener is added after, so this assignment does not call
        // ChangeDisplayMode.
        displayModeDropDown.value = GameSettings.settings.GetDisplayMode();
        displayModeDropDown.onValueChanged.AddListener((a) => { ChangeDisplayMode(displayModeDropDown); });
    }

    public void LocalizeListTextures()
    {
        List<string> translatedOptions = new List<string>();

        for (int i = 0; i < originalTexturesOptions.Count; i++)
        {
            translatedOptions.Add(LocalizationManager.GetTranslation(originalTexturesOptions[i]));
        }

        texturesResolutionDropDown.ClearOptions();

        foreach (var option in translatedOptions)
        {
            TMP_Dropdown.OptionData optionData = new TMP_Dropdown.OptionData { text = option };
            texturesResolutionDropDown.options.Add(optionData);
        }

        texturesResolutionDropDown.RefreshShownValue();
    }


    /// <summary>
    /// Texture limit 0 uses full-size textures, 1 drops the top mip level to halve them; the
    /// dropdown index and the limit carry the same number.
    /// </summary>
    public void InitTextureResolutionDropDown()
    {
        if (GameSettings.settings.GetFullResTextures())
        {
            texturesResolutionDropDown.value = 0;
            QualitySettings.masterTextureLimit = 0;
        }
        else
        {
            texturesResolutionDropDown.value = 1;
            QualitySettings.masterTextureLimit = 1;
        }

        texturesResolutionDropDown.onValueChanged.AddListener((a) => { ChangeTextureResolution(texturesResolutionDropDown); });
    }

    /// <summary>
    /// Saves the mode at once; with a stored resolution the screen is reset to it in the new mode,
    /// otherwise only the mode changes and the current size stays.
    /// </summary>
    public void ChangeDisplayMode(TMP_Dropdown change)
    {
        GameSettings.settings.SetDisplayMode(change.value);
        GameSettings.settings.SaveSettings();

        if (GameSettings.settings.GetResolution().width != 0)
        {
            Screen.SetResolution(GameSettings.settings.GetResolution().width, GameSettings.settings.GetResolution().height, DisplayMode());
        }
        else
        {
            Screen.fullScreenMode = DisplayMode();
        }
    }

    public void ChangeTextureResolution(TMP_Dropdown change)
    {
        // Any index other than 1 counts as full-resolution textures.
        GameSettings.settings.SetFullResTextures(!(change.value == 1));
        GameSettings.settings.SaveSettings();
        QualitySettings.masterTextureLimit = change.value;
    }

    /// <summary>
    /// Applies the saved vsync to QualitySettings here; setting isOn may fire OnVsyncToggled, which
    /// saves the flag.
    /// </summary>
    public void InitVSync()
    {
        if (GameSettings.settings.GetVSync())
        {
            QualitySettings.vSyncCount = 1;
            vsyncToggle.isOn = true;
        }
        else
        {
            QualitySettings.vSyncCount = 0;
            vsyncToggle.isOn = false;
        }
    }

    /// <summary>
    /// Stores and saves the flag only; QualitySettings.vSyncCount is set in InitVSync.
    /// </summary>
    private void OnVsyncToggled(Toggle change)
    {
        GameSettings.settings.SetVSync(change.isOn);
        AudioController.Play("UIClick");
        GameSettings.settings.SaveSettings();
    }

    /// <summary>
    /// Maps the saved index: 0 gives a borderless full-screen window, any other value gives a
    /// window.
    /// </summary>
    public FullScreenMode DisplayMode()
    {
        int i = GameSettings.settings.GetDisplayMode();
        if (i == 0)
        {
            return FullScreenMode.FullScreenWindow;
        }
        else //i == 1
            return FullScreenMode.Windowed;
    }

    #endregion

    #region GameplaySettings

    public void LanguagesList()
    {

        // Fixed language order; the dropdown index is turned into a code by LanguageName and back
        // by LanguageValue, so this list must follow that mapping.
        List<string> languages = new List<string>() { "English", "简体中文", "Italiano", "Русский" ,"Español", "Português (BR)", "Deutsch", "日本語", "한국어" };
        
        languageDropdown.ClearOptions();
        languageDropdown.AddOptions(languages);
    
        languageDropdown.value = GameSettings.settings.LanguageValue(LocalizationManager.CurrentLanguageCode);
    }


    /// <summary>
    /// Switches the active language, removes ".loc" files, stores the code, and refreshes logos,
    /// main-menu art and leaderboards before saving.
    /// </summary>
    public void ChangeLanguage(TMP_Dropdown change)
    {
        LocalizationManager.CurrentLanguageCode = GameSettings.settings.LanguageName(change.value);

        CleanUpLocfile();

        GameSettings.settings.data.language = LocalizationManager.CurrentLanguageCode;
        LogoUpdate(LocalizationManager.CurrentLanguageCode == "zh-CN");
        // Main menu logos exist only in that scene, so they are updated only when it is loaded.
        if(ScenesManager._sm.currentScene == "01_MainMenu")
        {
            MainMenuManager._manager.LogoUpdate(LocalizationManager.CurrentLanguageCode == "zh-CN");
            MainMenuManager._manager.TelneVoLogo();
            MainMenuManager._manager.RussianLogoUpdate(LocalizationManager.CurrentLanguageCode == "ru");

        }
        GameSettings.settings.SaveSettings();
        // Leaderboards are refilled only when that panel exists.
        if (LeaderboardSummaryUI._ldb != null)
        {
            LeaderboardSummaryUI._ldb.FillBoards();
        }
        StartCoroutine(UpdateCaption());
    }


    /// <summary>
    /// Waits 0.1 s of scaled time before copying the selected option's text into the caption, so it
    /// stalls while Time.timeScale is 0.
    /// </summary>
    public IEnumerator UpdateCaption()
    {
        yield return new WaitForSeconds(0.1f);
        languageDropdown.captionText.text = languageDropdown.options[languageDropdown.value].text;
    }


    /// <summary>
    /// Shows each binding's KeyCode name on its button and rebuilds keysInUse in the same slot
    /// order used by Remap.
    /// </summary>
    public void InitRemap()
    {
        upKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.upMovement.ToString();
        leftKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.leftMovement.ToString();
        downKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.downMovement.ToString();
        rightKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.rightMovement.ToString();
        zoomInKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.zoomIn.ToString();
        zoomOutKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.zoomOut.ToString();
        pauseKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.pause.ToString();
        speed1Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed1.ToString();
        speed2Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed2.ToString();
        speed3Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed3.ToString();

        keysInUse = new List<KeyCode>() {GameSettings.settings.data.upMovement, GameSettings.settings.data.leftMovement, GameSettings.settings.data.downMovement,
            GameSettings.settings.data.rightMovement, GameSettings.settings.data.zoomIn, GameSettings.settings.data.zoomOut, GameSettings.settings.data.pause,
            GameSettings.settings.data.speed1, GameSettings.settings.data.speed2, GameSettings.settings.data.speed3};
    }

    /// <summary>
    /// Only arms capture; the key itself is read on a later frame in CheckRemapping.
    /// </summary>
    public void Remap(int key)
    {
        AudioController.Play("UIClick");
        keyInUse.SetActive(false);
        toBeRemapped = key;
        enterKey.SetActive(true);
        waitingForKey = true;
        toBeRemapped = key;
    }

    private void DeactivateKeyInUse()
    {
        keyInUse.SetActive(false);
    }

    public void CheckRemapping()
    {
        // Reacts only to a key press on the frame it happens, skipping left, right and middle
        // mouse clicks, and only while a remap is pending.
        if (Input.anyKeyDown && (!Input.GetMouseButtonDown(0) && !Input.GetMouseButtonDown(1) && !Input.GetMouseButtonDown(2)) && waitingForKey) {
            KeyCode tempKey = DetectKey();

            // A key already bound, including the slot's own current key, is refused; the warning
            // hides itself after 1.2 s through Invoke, which finds the method by its name string.
            if (keysInUse.Contains(tempKey))
            {
                keyInUse.SetActive(true);
                Invoke("DeactivateKeyInUse", 1.2f);
            }
            else
            {
                switch (toBeRemapped)
                {
                    case 0:
                        // Each case swaps the old key for the new one in keysInUse so later
                        // duplicate checks stay correct, then updates the binding and its label.
                        keysInUse.Remove(GameSettings.settings.data.upMovement);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.upMovement = tempKey;
                        upKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.upMovement.ToString();
                        break;
                    case 1:
                        keysInUse.Remove(GameSettings.settings.data.leftMovement);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.leftMovement = tempKey;
                        leftKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.leftMovement.ToString();
                        break;
                    case 2:
                        keysInUse.Remove(GameSettings.settings.data.downMovement);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.downMovement = tempKey;
                        downKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.downMovement.ToString();
                        break;
                    case 3:
                        keysInUse.Remove(GameSettings.settings.data.rightMovement);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.rightMovement = tempKey;
                        rightKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.rightMovement.ToString();
                        break;
                    case 4:
                        keysInUse.Remove(GameSettings.settings.data.zoomIn);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.zoomIn = tempKey;
                        zoomInKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.zoomIn.ToString();
                        break;
                    case 5:
                        keysInUse.Remove(GameSettings.settings.data.zoomOut);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.zoomOut = tempKey;
                        zoomOutKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.zoomOut.ToString();
                        break;
                    case 6:
                        keysInUse.Remove(GameSettings.settings.data.pause);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.pause = tempKey;
                        pauseKey.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.pause.ToString();
                        break;
                    case 7:
                        keysInUse.Remove(GameSettings.settings.data.speed1);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.speed1 = tempKey;
                        speed1Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed1.ToString();
                        break;
                    case 8:
                        keysInUse.Remove(GameSettings.settings.data.speed2);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.speed2 = tempKey;
                        speed2Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed2.ToString();
                        break;
                    case 9:
                        keysInUse.Remove(GameSettings.settings.data.speed3);
                        keysInUse.Add(tempKey);
                        GameSettings.settings.data.speed3 = tempKey;
                        speed3Key.GetComponentInChildren<TextMeshProUGUI>().text = GameSettings.settings.data.speed3.ToString();
                        break;
                    default:
                        break;
                }
                // Saved only when a binding actually changed.
                GameSettings.settings.SaveSettings();
            }
            // Capture ends after any key, accepted or refused, so a refused key needs a new click
            // on the button.
            AudioController.Play("UIClick");
            enterKey.SetActive(false);
            waitingForKey = false;
        }
    }

    public void InitCamshake()
    {
        if (GameSettings.settings.GetCamshake())
        {
            camshakeToggle.isOn = true;
        }
        else
        {
            camshakeToggle.isOn = false;
        }
    }

    private void OnCamshakeToggled(Toggle change)
    {
        GameSettings.settings.SetCamshake(change.isOn);
        AudioController.Play("UIClick");
        GameSettings.settings.SaveSettings();
    }

    public void InitSpeedDown()
    {
        if (GameSettings.settings.GetResetSpeed())
        {
            speedDownToggle.isOn = true;
        }
        else
        {
            speedDownToggle.isOn = false;
        }
    }

    private void OnSpeeddownToggled(Toggle change)
    {
        GameSettings.settings.SetResetSpeed(change.isOn);
        AudioController.Play("UIClick");
        GameSettings.settings.SaveSettings();
    }

    public void InitGrid()
    {
        if (GameSettings.settings.GetGridOn())
        {
            gridToggle.isOn = true;
        }
        else
        {
            gridToggle.isOn = false;
        }
    }

    private void OnGridToggled(Toggle change)
    {
        GameSettings.settings.SetGridOn(change.isOn);
        AudioController.Play("UIClick");
        GameSettings.settings.SaveSettings();
        if(GridManager.gm != null)
            GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();
    }

    public void InitMousePan()
    {
        if (GameSettings.settings.GetEdgePan())
        {
            mouseNearEdgeToggle.isOn = true;
        }
        else
        {
            mouseNearEdgeToggle.isOn = false;
        }
    }

    private void OnMousePanToggled(Toggle change)
    {
        GameSettings.settings.SetEdgePan(change.isOn);
        AudioController.Play("UIClick");
        GameSettings.settings.SaveSettings();
    }

    #endregion GameplaySettings

    /// <summary>
    /// Checks every KeyCode in enum order and returns the first one pressed this frame; with
    /// several keys pressed together the earliest in the enum wins, and Alpha0 is returned if none
    /// matches.
    /// </summary>
    private KeyCode DetectKey()
    {
        foreach (KeyCode code in Enum.GetValues(typeof(KeyCode)))
        {
            if (Input.GetKeyDown(code))
            {
                return code;
            }
        }

        return KeyCode.Alpha0;
    }

    /// <summary>
    /// Both checks run every frame; each does nothing unless its flag is set.
    /// </summary>
    void Update()
    {
        CheckConfirmTimer();
        CheckRemapping();
    }

}
