/*
 * A scene-persistent singleton that wraps one SettingsData record, plus a separate Settings object
 * `s` for health bars, quality and tooltips, behind getters and setters. The audio setters write
 * both the matching slider in soundSettings and the field in data, then push the whole dictionary
 * to the AudioManager. The video methods reconcile the stored resolution, display mode, texture
 * limit and VSync with Unity's Screen and QualitySettings. Call order matters. `data` exists only
 * after InitCall, triggered by InitCompletedEvent, or after ExternalInit. soundSettings and
 * audioManager exist only after UpdateAudioSettings. Any accessor used earlier dereferences null.
 * Loading and saving are delegated to SaveLoadManager._slm.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// holds the player settings and applies the audio and video ones
/// </summary>
public class GameSettings : MonoBehaviour
{
    /// <summary>
    /// The surviving instance, set by Awake or AwakeCall; DisplayMode reads through this rather
    /// than through `this`.
    /// </summary>
    public static GameSettings settings;
    /// <summary>
    /// The bar, quality and tooltip accessors read and write this object, not the same-named fields
    /// in SettingsData.
    /// </summary>
    public Settings s;
    public SettingsData data;
    public AudioManager audioManager;
    /// <summary>
    /// Set true by both Init and ExternalInit before data is necessarily created.
    /// </summary>
    public bool alreadyInitialized= false;


    /// <summary>
    /// Index-to-language-code table; null until InitLanguages runs.
    /// </summary>
    public Dictionary<int, string> availableLanguages;
    /// <summary>
    /// One slider per audio channel; null until UpdateAudioSettings builds it, so the audio setters
    /// need that call first.
    /// </summary>
    public Dictionary<AudioEnums.AudioOptions, ItemAudioSlider> soundSettings;
    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its own GameObject, leaving
    /// the static reference unchanged.
    /// </summary>
    private void Awake()
    {
        // only one instance is created, others are destroyed
        if (settings == null)
        {
            DontDestroyOnLoad(gameObject);
            settings = this;
        }
        else if (settings != this)
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Queues the same singleton check for AwakenCompletedEvent; if Awake already made this the
    /// instance, AwakeCall falls through both branches and does nothing.
    /// </summary>
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // only one instance is created, others are destroyed
        if (settings == null)
        {
            DontDestroyOnLoad(gameObject);
            settings = this;
        }
        else if (settings != this)
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// The flag is set at once, but data is only created when InitCompletedEvent is handled, so
    /// settings reads in between see a null data.
    /// </summary>
    public void Init()
    {
        alreadyInitialized = true;
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        data = new SettingsData();
        InitLanguages();
    }

    /// <summary>
    /// Does synchronously what Init defers; it also replaces data with fresh defaults, so any
    /// values loaded into the previous data are dropped.
    /// </summary>
    public void ExternalInit(){
        alreadyInitialized = true;
        data = new SettingsData();
        InitLanguages();
    }


    public bool IsMasterOn()
    {
        return data.masterOn;
    }

    public bool IsMusicOn()
    {
        return data.musicOn;
    }

    public bool IsUISFXOn()
    {
        return data.UISFXOn;
    }

    public bool IsSFXOn()
    {
        return data.SFXOn;
    }

    /// <summary>
    /// Mute is stored as the inverse of "on"; after updating the slider and data, the whole
    /// dictionary is resent so the AudioManager applies every channel again.
    /// </summary>
    public void SetMasterOn(bool val)
    {
        soundSettings[AudioEnums.AudioOptions.Master].isMute = !val;
        data.masterOn = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetMusicOn(bool val)
    {
        soundSettings[AudioEnums.AudioOptions.Music].isMute = !val;
        data.musicOn = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetUISFXOn(bool val)
    {
        soundSettings[AudioEnums.AudioOptions.UI].isMute = !val;
        data.UISFXOn = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetSFXOn(bool val)
    {
        soundSettings[AudioEnums.AudioOptions.SFX].isMute = !val;
        data.SFXOn = val;
        audioManager.LoadSettings(soundSettings);
    }

    public float MasterVolume()
    {
        return data.masterVolume;
    }

    public float MusicVolume()
    {
        return data.musicVolume;
    }

    public float UISFXVolume()
    {
        return data.UISFXVolume;
    }

    public float SFXVolume()
    {
        return data.SFXVolume;
    }

    /// <summary>
    /// The value is stored as given; no range is enforced here.
    /// </summary>
    public void SetMasterVolume(float val)
    {
        soundSettings[AudioEnums.AudioOptions.Master].myLinearValue = val;
        data.masterVolume = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetMusicVolume(float val)
    {
        soundSettings[AudioEnums.AudioOptions.Music].myLinearValue = val;
        data.musicVolume = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetUISFXVolume(float val)
    {
        soundSettings[AudioEnums.AudioOptions.UI].myLinearValue = val;
        data.UISFXVolume = val;
        audioManager.LoadSettings(soundSettings);
    }

    public void SetSFXVolume(float val)
    {
        soundSettings[AudioEnums.AudioOptions.SFX].myLinearValue = val;
        data.SFXVolume = val;
        audioManager.LoadSettings(soundSettings);
    }

    /// <summary>
    /// Steps by 0.1 with no upper limit here: 0.9 becomes about 1.0, and a second call gives about
    /// 1.1. data copies the slider so both stay equal.
    /// </summary>
    public void IncreaseMasterVolume()
    {
        soundSettings[AudioEnums.AudioOptions.Master].myLinearValue += 0.1f;
        data.masterVolume = soundSettings[AudioEnums.AudioOptions.Master].myLinearValue;
        audioManager.LoadSettings(soundSettings);
    }

    /// <summary>
    /// Same as above in the other direction; nothing stops the value going below zero.
    /// </summary>
    public void DecreaseMasterVolume()
    {
        soundSettings[AudioEnums.AudioOptions.Master].myLinearValue -= 0.1f;
        data.masterVolume = soundSettings[AudioEnums.AudioOptions.Master].myLinearValue;
        audioManager.LoadSettings(soundSettings);
    }

    public bool GetCamshake()
    {
        return data.hasCamshake;
    }

    public void SetCamshake(bool var)
    {
        data.hasCamshake = var;
    }

    public bool GetResetSpeed()
    {
        return data.restoreSpeedEndWave;
    }

    public void SetResetSpeed(bool var)
    {
        data.restoreSpeedEndWave = var;
    }

    public bool GetEdgePan()
    {
        return data.mouseNearEdgePans;
    }

    public void SetEdgePan(bool var)
    {
        data.mouseNearEdgePans = var;
    }

    public bool GetGridOn()
    {
        return data.gridAlwaysOn;
    }

    public void SetGridOn(bool var)
    {
        data.gridAlwaysOn = var;
    }

    /// <summary>
    /// Only width and height come from data; every other Resolution field keeps its default. A
    /// width of 0 means nothing has been stored yet.
    /// </summary>
    public Resolution GetResolution()
    {
        Resolution res = new Resolution();
        res.width = data.resolutionWidth;
        res.height = data.resolutionHeight;
        return res;
    }

    /// <summary>
    /// Only width and height are kept; the rest of the passed Resolution is discarded.
    /// </summary>
    public void SetResolution(Resolution res)
    {
        data.resolutionWidth = res.width;
        data.resolutionHeight = res.height;
    }

    public int GetDisplayMode()
    {
        return data.displayMode;
    }

    public void SetDisplayMode(int mode)
    {
        data.displayMode = mode;
    }

    public bool GetVSync()
    {
        return data.isVSyncOn;
    }

    public void SetVSync(bool mode)
    {
        data.isVSyncOn = mode;
    }

    public bool GetFullResTextures()
    {
        return data.fullResTextures;
    }

    public void SetFullResTextures(bool mode)
    {
        data.fullResTextures = mode;
    }

    public bool GetPostProcessing()
    {
        return data.isPostProcessingOn;
    }

    public void SetPostProcessing(bool mode)
    {
        data.isPostProcessingOn = mode;
    }

    public bool IsProvincesUIVisible()
    {
        return data.provincesUIVisible;
    }

    public bool IsProvincesBordersVisible()
    {
        return data.provinceBordersVisible;
    }

    public bool IsNightLightActive()
    {
        return data.nightLightActive;
    }

    public bool IsSmokeActive()
    {
        return data.smokeActive;
    }

    public void SetProvincesUIVisible(bool val)
    {
        data.provincesUIVisible = val;
    }

    public void SetProvincesBordersVisible(bool val)
    {
        data.provinceBordersVisible = val;
    }

    public void SetNightLightActive(bool val)
    {
        data.nightLightActive = val;
    }

    public void SetSmokeActive(bool val)
    {
        data.smokeActive = val;
    }

    /// <summary>
    /// Getter and setter share this name as overloads and use `s`, not
    /// SettingsData.alwaysDisplayUnitsBars.
    /// </summary>
    public bool AlwaysDisplayUnitsBars()
    {
        return s.healthBarAlwaysOnUnits;
    }

    public void AlwaysDisplayUnitsBars(bool val)
    {
        s.healthBarAlwaysOnUnits = val;
    }

    public bool AlwaysDisplayTowersBars()
    {
        return s.healthBarAlwaysOnTowers;
    }

    public void AlwaysDisplayTowersBars(bool val)
    {
        s.healthBarAlwaysOnTowers = val;
    }

    public int GetQualitySettings()
    {
        return s.qualitySettings;
    }

    /// <summary>
    /// Stored in `s` only; this method does not change Unity's QualitySettings.
    /// </summary>
    public void SetQualitySettings(int val)
    {
        s.qualitySettings = val;
    }

    public bool GetTooltipActive()
    {
        return s.tooltipActive;
    }

    public void SetTooltipActive(bool val)
    {
        s.tooltipActive = val;
    }

    public KeyCode MapUp()
    {
        return data.upMovement;
    }

    public KeyCode MapDown()
    {
        return data.downMovement;
    }

    public KeyCode MapLeft()
    {
        return data.leftMovement;
    }

    public KeyCode MapRight ()
    {
        return data.rightMovement;
    }

    public KeyCode ZoomIn()
    {
        return data.zoomIn;
    }

    public KeyCode ZoomOut()
    {
        return data.zoomOut;
    }

    /// <summary>
    /// The method index is one below the field's: Speed0 returns speed1, Speed1 returns speed2,
    /// Speed2 returns speed3.
    /// </summary>
    public KeyCode Speed0()
    {
        return data.speed1;
    }

    public KeyCode Speed1()
    {
        return data.speed2;
    }

    public KeyCode Speed2()
    {
        return data.speed3;
    }

    public KeyCode PauseGame()
    {
        return data.pause;
    }

    /// <summary>
    /// Rebuilt from scratch on each call, so repeated calls cannot hit duplicate-key errors. The
    /// index order is what LanguageValue and LanguageName translate through, so reordering changes
    /// which index means which language.
    /// </summary>
    public void InitLanguages()
    {
        availableLanguages = new Dictionary<int, string>();
        availableLanguages.Add(0, "en");
        availableLanguages.Add(1, "zh-CN");
        availableLanguages.Add(2, "it-IT");
        availableLanguages.Add(3, "ru");
        availableLanguages.Add(4, "es-ES");
        availableLanguages.Add(5, "pt-BR");
        availableLanguages.Add(6, "de");
        availableLanguages.Add(7, "ja");
        availableLanguages.Add(8, "ko");
    }

    /// <summary>
    /// Linear scan with exact, case-sensitive matching. "ru" gives 3; an unknown code such as "fr",
    /// or null, falls through to 0, the index of "en".
    /// </summary>
    public int LanguageValue(string language)
    {
        foreach (KeyValuePair<int, string> n in availableLanguages)
        {
            if (n.Value == language)
            {
                return n.Key;
            }
        }
        return 0;
    }

    /// <summary>
    /// Inverse of LanguageValue: 2 gives "it-IT"; a missing index such as 9 gives "en" instead of
    /// throwing.
    /// </summary>
    public string LanguageName(int value)
    {
        if (availableLanguages.ContainsKey(value))
        {
            return availableLanguages[value];
        }
        return "en";
    }

    public void SetLanguage(string language)
    {
        data.language = language;
    }

    public string GetCurrentLanguage()
    {
        return data.language;
    }

    public void LoadSettings()
    {
        SaveLoadManager._slm.LoadSettings();
    }

    public void SaveSettings()
    {
        SaveLoadManager._slm.SaveSettings();
    }

    /// <summary>
    /// Keeps the passed manager for the later setters. It builds one slider per channel from data,
    /// with mute set to the inverse of the "on" flag, and sends them all at once. The dictionary is
    /// replaced, so slider objects held from an earlier call are no longer the ones sent.
    /// </summary>
    public void UpdateAudioSettings(AudioManager audioManager)
    {
        this.audioManager = audioManager;
        ItemAudioSlider masterSlider = new ItemAudioSlider(MasterVolume(), !IsMasterOn());
        ItemAudioSlider musicSlider = new ItemAudioSlider(MusicVolume(), !IsMusicOn());
        ItemAudioSlider sfxSlider = new ItemAudioSlider(SFXVolume(), !IsSFXOn());
        ItemAudioSlider uisfxSlider = new ItemAudioSlider(UISFXVolume(), !IsUISFXOn());

        soundSettings = new Dictionary<AudioEnums.AudioOptions, ItemAudioSlider>();
        soundSettings.Add(AudioEnums.AudioOptions.Master, masterSlider);
        soundSettings.Add(AudioEnums.AudioOptions.Music, musicSlider);
        soundSettings.Add(AudioEnums.AudioOptions.SFX, sfxSlider);
        soundSettings.Add(AudioEnums.AudioOptions.UI, uisfxSlider);

        audioManager.LoadSettings(soundSettings);
    }

    /// <summary>
    /// A stored width of 0, the SettingsData default, is treated as unset and replaced by the
    /// current screen resolution before comparing.
    /// </summary>
    public void UpdateVideoSettings()
    {
        if (GetResolution().width == 0)
        {
            SetResolution(Screen.currentResolution);
        }

        // Applies the stored size only when something differs. For example, stored 1920x1080 with
        // mode 1 on a 2560x1440 screen calls Screen.SetResolution(1920, 1080, Windowed).
        if (Screen.currentResolution.width != GetResolution().width || Screen.currentResolution.height != GetResolution().height || Screen.fullScreenMode != DisplayMode())
        {
            if (GetResolution().width != 0)
                Screen.SetResolution(GetResolution().width, GetResolution().height, DisplayMode());
        }

        // masterTextureLimit 0 uses full-resolution textures; 1 drops to the next mip level, half
        // size.
        if (GetFullResTextures())
            QualitySettings.masterTextureLimit = 0;
        else
            QualitySettings.masterTextureLimit = 1;

        if (GetVSync())
            QualitySettings.vSyncCount = 1;
        else
            QualitySettings.vSyncCount = 0;
    }

    /// <summary>
    /// Copies the live screen state into data rather than applying it. A borderless fullscreen
    /// window stores the monitor's current resolution and mode 0. Any other mode stores the window
    /// size and mode 1.
    /// </summary>
    public void SetVideoSettings()
    {
        if (Screen.fullScreenMode == FullScreenMode.FullScreenWindow)
        {
            SetResolution(Screen.currentResolution);
            SetDisplayMode(0);
        }
        else
        {
            Resolution res = new Resolution();
            res.width = Screen.width;
            res.height = Screen.height;
            SetResolution(res);
            SetDisplayMode(1);
        }
        // Turns VSync on in Unity directly; data.isVSyncOn is not updated here.
        QualitySettings.vSyncCount = 1;
    }

    /// <summary>
    /// Only 0 maps to borderless fullscreen; every other stored value, for example 2, gives
    /// Windowed.
    /// </summary>
    public FullScreenMode DisplayMode()
    {
        int mode = settings.GetDisplayMode();
        if(mode == 0)
        {
            return FullScreenMode.FullScreenWindow;
        }
        else
        {
            return FullScreenMode.Windowed;
        }
    }
}
