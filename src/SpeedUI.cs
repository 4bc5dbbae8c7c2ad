/*
 * Connects the pause button and three game-speed buttons to SpeedManager._sm, and keeps their
 * sprites and tints matched to its isPaused and speedCategory state. The active button gets its
 * _pressed sprite and a grey tint, and the others get the plain sprite and white. Hovering a
 * button shows a tooltip. Each click runs the hover handler again so the tooltip text follows the
 * new state without the pointer moving. UpdatePauseButton and UpdateSpeedButtons only repaint, and
 * this class's click handlers do not call them.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeedUI : MonoBehaviour
{
    public Button pauseButton;
    public Button sp0Button;
    public Button sp1Button;
    public Button sp2Button;

    public Sprite pause;
    public Sprite pause_pressed;
    public Sprite sp0;
    public Sprite sp0_pressed;
    public Sprite sp1;
    public Sprite sp1_pressed;
    public Sprite sp2;
    public Sprite sp2_pressed;

    void Start()
    {
        // With a threshold of 0.2, a click registers only where the sprite's alpha is at least
        // 0.2, so clicks on transparent parts of the button art pass through. Unity needs the
        // sprite texture to be readable for this test.
        pauseButton.image.alphaHitTestMinimumThreshold = 0.2f;
        sp0Button.image.alphaHitTestMinimumThreshold = 0.2f;
        sp1Button.image.alphaHitTestMinimumThreshold = 0.2f;
        sp2Button.image.alphaHitTestMinimumThreshold = 0.2f;
        pauseButton.onClick.AddListener(() => { Pause(); });
        sp0Button.onClick.AddListener(() => { ChangeSpeed(0); });
        sp1Button.onClick.AddListener(() => { ChangeSpeed(1); });
        sp2Button.onClick.AddListener(() => { ChangeSpeed(2); });
        // Paints the speed buttons from the current speedCategory so the starting state shows
        // before any click.
        UpdateSpeedButtons();
        MouserPointerHandler.mph.AddMouseTracker(pauseButton.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(sp0Button.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(sp1Button.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
        MouserPointerHandler.mph.AddMouseTracker(sp2Button.gameObject, new UnityEngine.Events.UnityAction<GameObject>(OnPointerEnter), new UnityEngine.Events.UnityAction<GameObject>(OnPointerExit));
    }

    public void Pause()
    {
        // Toggling first lets the tooltip refresh below read the new isPaused. For example, right
        // after pausing, the tooltip reads "Unpause".
        SpeedManager._sm.TogglePause();
        OnPointerEnter(pauseButton.gameObject);
        // The value -1 matches no speed case. Afterwards ChangeSpeed's inequality test passes for
        // any of 0, 1 or 2, and UpdateSpeedButtons leaves the speed sprites unchanged.
        SpeedManager._sm.speedCategory = -1;
    }

    /// <summary>
    /// When paused, only the pause button looks pressed and all three speed buttons are reset to
    /// plain white. On unpause, the speed buttons are repainted from speedCategory.
    /// </summary>
    public void UpdatePauseButton()
    {
        if (SpeedManager._sm.isPaused)
        {
            pauseButton.image.sprite = pause_pressed;
            pauseButton.image.color = Color.grey;

            sp0Button.image.sprite = sp0;
            sp1Button.image.sprite = sp1;
            sp2Button.image.sprite = sp2;

            sp0Button.image.color = Color.white;
            sp1Button.image.color = Color.white;
            sp2Button.image.color = Color.white;

        }
        else
        {
            pauseButton.image.sprite = pause;
            pauseButton.image.color = Color.white;
            UpdateSpeedButtons();
        }
    }

    public void ChangeSpeed(int speed)
    {
        // Clicking the speed that is already selected does nothing, including no tooltip refresh.
        // After Pause has set -1, every speed button passes this test.
        if (speed != SpeedManager._sm.speedCategory)
        {
            SpeedManager._sm.ChangeSpeed(speed);
            switch (speed)
            {
                case 0:
                    OnPointerEnter(sp0Button.gameObject);
                    break;
                case 1:
                    OnPointerEnter(sp1Button.gameObject);
                    break;
                case 2:
                    OnPointerEnter(sp2Button.gameObject);
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Only categories 0, 1 and 2 repaint. Any other value, such as the -1 set by Pause, leaves the
    /// sprites and colours as they were.
    /// </summary>
    public void UpdateSpeedButtons()
    {
        switch (SpeedManager._sm.speedCategory)
        {
            case 0:
                sp0Button.image.sprite = sp0_pressed;
                sp1Button.image.sprite = sp1;
                sp2Button.image.sprite = sp2;

                sp0Button.image.color = Color.grey;
                sp1Button.image.color = Color.white;
                sp2Button.image.color = Color.white;
                break;

            case 1:
                sp0Button.image.sprite = sp0;
                sp1Button.image.sprite = sp1_pressed;
                sp2Button.image.sprite = sp2;

                sp0Button.image.color = Color.white;
                sp1Button.image.color = Color.grey;
                sp2Button.image.color = Color.white;
                break;

            case 2:
                sp0Button.image.sprite = sp0;
                sp1Button.image.sprite = sp1;
                sp2Button.image.sprite = sp2_pressed;

                sp0Button.image.color = Color.white;
                sp1Button.image.color = Color.white;
                sp2Button.image.color = Color.grey;
                break;

            default:
                break;
        }

    }




    public void OnPointerEnter(GameObject hovered)
    {
        // The cases match the buttons' GameObject names, so renaming one in the scene drops its
        // tooltip without any error. Category 0 is labelled x0.5, category 1 x1 and category 2 x3.
        switch (hovered.name)
        {
            case "Pause":
                if (SpeedManager._sm.isPaused)
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Unpause");
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Pause");
                }
                break;

            case "Sp0":
                GUIManager.GUIMain.ttp.SetTooltip("Game speed x0.5");
                break;

            case "Sp1":
                GUIManager.GUIMain.ttp.SetTooltip("Game speed x1");
                break;

            case "Sp2":
                GUIManager.GUIMain.ttp.SetTooltip("Game speed x3");
                break;

            default:
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
    }
}
