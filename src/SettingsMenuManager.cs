/*
 * Runs the in-game settings menu: Start gives the settings button focus and wires the continue,
 * settings and three option buttons to their handlers. Opening the battle settings panel first
 * sets each ticker object from the current GameSettings value. Each toggle reads that value, flips
 * it and shows the matching ticker state, so the panel and GameSettings stay in step. Closing
 * hides the whole menu object and clears settingsOpen.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsMenuManager : MonoBehaviour
{
    public static SettingsMenuManager _smm;
    public bool settingsOpen;

    public GameObject battleSettings;


    public Button continueButton;
    public Button modifiersButton;
    public Button encyclopediaButton;

    public Button loadButton;
    
    public Button soundMusicButton;
    
    public Button settingsButton;
    public Button leaveButton;

    public int currentScene;

    //UI for options

    //the list of buttons (in order)
    public Button b1;
    public GameObject b1_ticker;
    public Button b2;
    public GameObject b2_ticker;
    public Button b3;
    public GameObject b3_ticker;
    public Button b4;
    public GameObject b4_ticker;

    private void Start()
    {
       
        settingsButton.Select();
        continueButton.onClick.AddListener(delegate { CloseSettingsMenu(); });

        settingsButton.onClick.AddListener(delegate { OpenBattleSettings(); });

        b1.onClick.AddListener(delegate { ToggleTowersHealthBars(); });
        b2.onClick.AddListener(delegate { ToggleUnitsHealthBars(); });
        b3.onClick.AddListener(delegate { ToggleResetSpeedWave(); });
    }
    //we need this because it could be in the campaign map, the battle scene, or the battle intro screen
    public void InitManager(int currentScene)
    {
    }

    public void OpenBattleSettings()
    {
        // The tickers are set from GameSettings each time the panel opens rather than once in
        // Start, so they match the current values.
        if (GameSettings.settings.AlwaysDisplayTowersBars())
        {
            b1_ticker.SetActive(true);
        }
        else
        {
            b1_ticker.SetActive(false);
        }

        if (GameSettings.settings.AlwaysDisplayUnitsBars())
        {
            b2_ticker.SetActive(true);
        }
        else
        {
            b2_ticker.SetActive(false);
        }

        if (GameSettings.settings.GetResetSpeed())
        {
            b3_ticker.SetActive(true);
        }
        else
        {
            b3_ticker.SetActive(false);
        }
        //the action part was done in the inspector
        battleSettings.gameObject.SetActive(true);
    }

    public void CloseBattleSettings()
    {
        battleSettings.gameObject.SetActive(false);
    }

    public void ToggleTowersHealthBars()
    {
        // Reads the current value and writes its opposite, so one click on b1 turns an enabled
        // setting off and hides its ticker.
        if (GameSettings.settings.AlwaysDisplayTowersBars())
        {
            b1_ticker.SetActive(false);
            GameSettings.settings.AlwaysDisplayTowersBars(false);
        }
        else
        {
            b1_ticker.SetActive(true);
            GameSettings.settings.AlwaysDisplayTowersBars(true);
        }
    }

    public void ToggleUnitsHealthBars()
    {
        if (GameSettings.settings.AlwaysDisplayUnitsBars())
        {
            b2_ticker.SetActive(false);
            GameSettings.settings.AlwaysDisplayUnitsBars(false);
        }
        else
        {
            b2_ticker.SetActive(true);
            GameSettings.settings.AlwaysDisplayUnitsBars(true);
        }
    }

    public void ToggleResetSpeedWave()
    {
        if (GameSettings.settings.GetResetSpeed())
        {

            b3_ticker.SetActive(false);
            GameSettings.settings.SetResetSpeed(false);
        }
        else
        {
            b3_ticker.SetActive(true);
            GameSettings.settings.SetResetSpeed(true);
        }
    }

    /// <summary>
    /// No listener is attached in Start.
    /// </summary>
    public void ToggleCamshake()
    {
        if (GameSettings.settings.GetCamshake())
        {

            b4_ticker.SetActive(false);
            GameSettings.settings.SetCamshake(false);
        }
        else
        {
            b4_ticker.SetActive(true);
            GameSettings.settings.SetCamshake(true);
        }
    }

    /// <summary>
    /// Does not call CloseBattleSettings, so battleSettings keeps whatever active state it had.
    /// </summary>
    public void CloseSettingsMenu()
    {
        this.gameObject.SetActive(false);
        settingsOpen = false;
    }

    public void PlayClick()
    {
        AudioController.Play("UIClick");
    }
}
