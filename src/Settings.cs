/*
 * Asset type holding values for audio, display, key bindings and gameplay options, created from
 * the Unity Create menu under Settings. It has no logic; the Header attributes only group the
 * fields in the inspector.
 */
using System.Xml.Serialization;
using UnityEngine;

[CreateAssetMenu(fileName = "New Settings", menuName = "Settings/Create settings", order = 1)]
public class Settings : ScriptableObject
{
    /// <summary>
    /// Each audio channel pairs an on/off flag with its own volume field.
    /// </summary>
    [Header("Audio")]
    public bool masterOn;
    public float masterVolume;

    public bool musicOn;
    public float musicVolume;

    public bool UISFXOn;
    public float uiSFXVolume;

    public bool SFXOn;
    public float sfxVolume;

    [Header("Visuals")]
    public Resolution resolution;
    public int qualitySettings;
    public bool fullScreen;
    public bool vSync;
    [Header("Controls")]

    public KeyCode mapUp;
    public KeyCode mapDown;
    public KeyCode mapLeft;
    public KeyCode mapRight;
    public KeyCode pauseGame;
    public KeyCode buildScouts;
    public KeyCode buildGuards;
    public KeyCode buildCatapult;
    public KeyCode buildShrine;
    public KeyCode speed0;
    public KeyCode speed1;
    public KeyCode speed2;
    public KeyCode speed3;

    /// <summary>
    /// Six separate key fields, cooldown0 to cooldown5, one binding each.
    /// </summary>
    public KeyCode cooldown0;
    public KeyCode cooldown1;
    public KeyCode cooldown2;
    public KeyCode cooldown3;
    public KeyCode cooldown4;
    public KeyCode cooldown5;

    public KeyCode zoomIn;
    public KeyCode zoomOut;
    public float mapPanSpeed;
    public float mouseZoomSpeed;

    [Header("Settings")]
    //set to true to shake the camera at the end of battles (depending on the ratings)
    public bool camShake;
    public bool tooltipActive;
    //heatlh bar settings

    public bool healthBarAlwaysOnTowers;
    public bool healthBarAlwaysOnUnits;
    public bool restoreSpeedEndOfWave;

}
