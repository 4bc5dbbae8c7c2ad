/*
 * Lower-right HUD showing the wave counter, the countdown between waves, the fight and skip
 * buttons, scouting controls and the castle health bar. ShowNext starts the countdown by setting
 * the animator flag and timerOn. Update then refreshes the timer text and fill from EnemiesManager
 * every tenth frame. The skip button runs NextWave, which asks GUIManager for a new wave and then
 * resets the timer through HideNext; the fight button runs StartBattle, which triggers the
 * animator and GUIManager.StartBattle. While the pointer is over the skip button during a
 * countdown, onTimer makes Update refresh the gold-to-skip tooltip every frame.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class LowerRightUI : MonoBehaviour
{
    public TextMeshProUGUI wavesCounter;
    public Image timerOverlay;
    public TextMeshProUGUI timerValue;
    public Animator timerAnimator;
    public Button fightButton;
    public Button nextButton;
    /// <summary>
    /// True from ShowNext until ResetTimer; Update does nothing while it is false.
    /// </summary>
    public bool timerOn;

    //Scouting
    public GameObject scoutingIcon;
    public Button scoutingButton;

    //Heart        
    //UI Health
    public Image barImage;
    public TextMeshProUGUI healthValue;

    /// <summary>
    /// Frame counter that throttles timer refreshes; ShowNext zeroes it so the first refresh comes
    /// ten frames after the countdown starts.
    /// </summary>
    public int framesToUpdate;

    //update waves
    public void UpdateCounter(int wave, int totalWaves)
    {
        // Wave 3 of 10, for example, shows "3/10".
        wavesCounter.text = wave + "/" + totalWaves;
    }
    //Transition button -> gear window
    public void StartNext()
    {
        timerAnimator.SetTrigger("fight");
        GUIManager.GUIMain.StartBattle();
    }
    //Transition gear -> Button window
    public void HideNext()
    {
        timerAnimator.SetBool("nextWave", false);
        // EnemiesManager's newWaveUp is kept in step with the animator's nextWave flag in both
        // HideNext and ShowNext.
        EnemiesManager._enemiesManager.newWaveUp = false;
        ResetTimer();
    }

    public void ShowNext()
    {
        timerAnimator.SetBool("nextWave", true);
        EnemiesManager._enemiesManager.newWaveUp = true;
        timerOn = true;
        framesToUpdate = 0;
    }

    public void ResetTimer()
    {
        // Rounded up, so a wait of 29.2 seconds shows "30".
        timerValue.text = Mathf.CeilToInt(EnemiesManager._enemiesManager.timeBetweenWaves).ToString();
        timerOverlay.fillAmount = 1;
        timerOn = false;
    }

    public void StartBattle()
    {
        // Unlike ResetTimer, the raw value is written without rounding, so 30.5 shows "30.5".
        timerValue.text = EnemiesManager._enemiesManager.timeBetweenWaves.ToString();
        AudioController.Play("UIClick");
        GUIManager.GUIMain.ttp.HideTooltip();
        StartNext();
    }

    public void NextWave()
    {
        GUIManager.GUIMain.NewWave();
        GUIManager.GUIMain.ttp.HideTooltip();
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");
        HideNext();
    }


    //This is when the scoutings are meant to be disabled
    public void ToggleScoutingIcon(bool val)
    {
        if (val)
        {
            scoutingIcon.SetActive(true);
        }
        else
        {
            scoutingIcon.SetActive(false);
        }
    }

    public void ToggleScoutingButton(bool val)
    {
        if (val)
        {
            scoutingButton.gameObject.SetActive(true);
        }
        else
        {
            scoutingButton.gameObject.SetActive(false);
        }
    }

    public void OpenScoutingReport()
    {
        AudioController.Play("UIClick");
        AudioController.Play("GenericReport");
        ScoutingReportUI._srUI.OpenPanel();
    }
    //Update health UI
    public void UpdateHealthBar(float ratio)
    {
        barImage.fillAmount = ratio;

        // Three tint bands: 0.75 and above, from 0.35 up to 0.75, and below 0.35; a ratio of
        // exactly 0.35 takes the middle tint.
        if (ratio >= 0.75)
        {
            barImage.color = new Color(0.23921569f, 0.5882353f, 0.37254903f, 0.79607844f);
        }
        else if (ratio >= 0.35f)
        {
            barImage.color = new Color(0.93333334f, 0.84705883f, 0.5647059f, 0.79607844f);
        }
        else
        {
            barImage.color = new Color(0.67058825f, 0.33333334f, 0.33333334f, 0.79607844f);
        }

        // The text comes from MapManager rather than from ratio, so callers must pass a ratio that
        // matches those two values.
        healthValue.text = MapManager.mm.currentCastleHealth + "/" + MapManager.mm.castleHealth;
    }

    void Start()
    {
        fightButton.onClick.AddListener(() =>
        {
            StartBattle();
        });

        nextButton.onClick.AddListener(() =>
        {
            NextWave();
        });

        scoutingButton.onClick.AddListener(() =>
         {
             OpenScoutingReport();
         });

        // Pixels of these images with alpha below 0.4 do not register clicks or hovers.
        timerOverlay.alphaHitTestMinimumThreshold = 0.4f;
        fightButton.image.alphaHitTestMinimumThreshold = 0.4f;
        nextButton.image.alphaHitTestMinimumThreshold = 0.4f;

        MouserPointerHandler.mph.AddMouseTracker(scoutingIcon, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(fightButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(nextButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(scoutingButton.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// True only while the pointer is over the skip button during a countdown; cleared when the
    /// pointer leaves it.
    /// </summary>
    public bool onTimer;

    // Update is called once per frame
    void Update()
    {
        if (timerOn)
        {
            framesToUpdate++;

            // With waveTimer at 12.3 of 30 seconds, the text shows "13" and the fill is 0.41.
            if (framesToUpdate >= 10)
            {
                timerValue.text = Mathf.CeilToInt(EnemiesManager._enemiesManager.waveTimer).ToString();

                timerOverlay.fillAmount = (float)(EnemiesManager._enemiesManager.waveTimer / EnemiesManager._enemiesManager.timeBetweenWaves);

                framesToUpdate = 0;
            }

            if (onTimer)
            {
                // Refreshed every frame, not every tenth, so the gold amount follows the timer
                // while the pointer stays on the button.
                GUIManager.GUIMain.ttp.UpdateText("Skip wait to earn: #A gold", new int[] { EnemiesManager._enemiesManager.GoldToSkip() });
            }
        }


    }

    public void InitUI()
    {
        // Shows currWave plus one, so a currWave of 0 displays "1/" followed by numberOfWaves.
        UpdateCounter(EnemiesManager._enemiesManager.currWave + 1, EnemiesManager._enemiesManager.numberOfWaves);
    }

    private void OnPointerEnter(GameObject hovered)
    {
        // Any exception raised while building a tooltip is caught and discarded, so the hover
        // callback never throws.
        try
        {
            switch (hovered.name)
            {
                case "ScoutingIcon":
                    if (GUIManager.GUIMain.tooltipsEnabled)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Scouting in progress");
                    }
                    break;

                case "ScoutingButton":
                    if (GUIManager.GUIMain.tooltipsEnabled)
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Open Scouts report");

                    }
                    break;

                case "Next":
                    // The skip tooltip appears only while the countdown runs, and setting onTimer
                    // here hands later text updates to Update.
                    if (GUIManager.GUIMain.tooltipsEnabled && timerOn)
                    {
                        onTimer = true;
                        if (SpeedManager._sm.isPaused)
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("You can't do that the game's paused");
                        }
                        else
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("Skip wait to earn: #A gold", new string[] { EnemiesManager._enemiesManager.GoldToSkip().ToString() });
                        }
                    }
                    break;

                case "Fight":
                    if (GUIManager.GUIMain.tooltipsEnabled)
                    {
                        if (SpeedManager._sm.isPaused)
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("Hey genius, the game's paused...");

                        }
                        else
                        {
                            GUIManager.GUIMain.ttp.SetTooltip("Stop talking, start fighting!");
                        }
                    }
                    break;
            }
        }catch (System.Exception)
        {
            
        }
    }

    private void OnPointerExit(GameObject hovered)
    {
        try
        {
            GUIManager.GUIMain.ttp.HideTooltip();

            // Only leaving the skip button clears onTimer; other elements just hide the tooltip.
            if (hovered.name == "Next")
            {
                onTimer = false;
            }
        }catch (System.Exception)
        {
            
        }
    }
}
