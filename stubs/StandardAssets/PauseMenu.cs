// Stand-in for the Unity Standard Assets' PauseMenu: a menu that pauses the game (time scale 0) while on.
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    float timeScaleBefore = 1f;

    public bool IsOn { get; private set; }

    public void MenuOn()
    {
        if (IsOn)
            return;
        timeScaleBefore = Time.timeScale;
        Time.timeScale = 0f;
        IsOn = true;
    }

    public void MenuOff()
    {
        if (!IsOn)
            return;
        Time.timeScale = timeScaleBefore;
        IsOn = false;
    }
}
