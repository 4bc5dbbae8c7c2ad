/*
 * Plain record of player settings with their default values, held by GameSettings.data.
 */
using UnityEngine;

/// <summary>
/// The data used to store settings
/// </summary>
public class SettingsData
{
    public string language;

    /// <summary>
    /// GameSettings reads resolutionWidth and resolutionHeight, not this struct; the constructor
    /// zeroes its width and height.
    /// </summary>
    public Resolution resolution;
    /// <summary>
    /// Defaults to 0, which UpdateVideoSettings treats as "not set" and replaces with the current
    /// screen resolution.
    /// </summary>
    public int resolutionWidth;
    public int resolutionHeight;
    public bool gridAlwaysOn;
    public bool mouseNearEdgePans;
    public bool provincesUIVisible = true;
    public bool nightLightActive = true;
    public bool provinceBordersVisible = true;
    public bool smokeActive = true;
    public bool alwaysDisplayUnitsBars = true;
    public bool alwaysDisplayTowersBars = true;
    public bool restoreSpeedEndWave = true;

    public float masterVolume = 0.9f;
    /// <summary>
    /// Music starts quieter than the other channels; UpdateAudioSettings turns these into sliders.
    /// </summary>
    public float musicVolume = 0.3f;
    public float UISFXVolume = 0.9f;
    public float SFXVolume = 0.9f;
    public bool masterOn = true;
    public bool UISFXOn = true;
    public bool SFXOn = true;
    public bool musicOn = true;

    public int qualitySettings = 1;
    public bool tooltipActive = true;
    /// <summary>
    /// GameSettings.DisplayMode treats any value other than 0 as windowed.
    /// </summary>
    public int displayMode = 1; // 0 is fullscreen 1 is windowed
    public bool isVSyncOn = true;
    public bool fullResTextures = true;
    public bool isPostProcessingOn = true;

    // gameplay settings
    public bool hasCamshake = true;
    public bool restoreSpeed = true;

    // settings
    public KeyCode upMovement = KeyCode.W;
    public KeyCode downMovement = KeyCode.S;
    public KeyCode leftMovement = KeyCode.A;
    public KeyCode rightMovement = KeyCode.D;
    public KeyCode zoomIn = KeyCode.Q;
    public KeyCode zoomOut = KeyCode.E;
    public KeyCode pause = KeyCode.Space;
    /// <summary>
    /// Returned by GameSettings.Speed0, Speed1 and Speed2 respectively.
    /// </summary>
    public KeyCode speed1 = KeyCode.F1;
    public KeyCode speed2 = KeyCode.F2;
    public KeyCode speed3 = KeyCode.F3;

    /// <summary>
    /// language starts as "en", which matches index 0 in GameSettings' language table.
    /// </summary>
    public SettingsData()
    {
        resolution.height = 0;
        resolution.width = 0;
        language = "en";
    }
}
