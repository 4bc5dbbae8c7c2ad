/*
 * Makes a point light flicker while it is switched on. Each frame its intensity moves 0.01 up or
 * down, bouncing between about 1 and 2.5, and every 30 frames a random direction is drawn.
 * SwitchOn and SwitchOff toggle both the light object and the flicker, and the context menu
 * entries let them run from the editor.
 */
using UnityEngine;

public class SettlementLight : MonoBehaviour
{
    public Light pointLight;

    /// <summary>
    /// Counts frames, not seconds, so the flicker speed follows the frame rate.
    /// </summary>
    float timer = 30f;
    bool lightOn = false;
    bool dir = false;

    [ContextMenu("SwitchOn")]
    public void SwitchOn()
    {
        pointLight.gameObject.SetActive(true);
        lightOn = true;
    }

    [ContextMenu("SwitchOff")]
    public void SwitchOff()
    {
        pointLight.gameObject.SetActive(false);
        lightOn = false;
    }

    [ContextMenu("Destroy")]
    public void RemoveLight()
    {
        Destroy(this.gameObject);
    }

    private void Update()
    {
        if (lightOn)
        {
            timer--;
            if (timer <= 0)
            {
                // The upper bound of the integer Random.Range is exclusive, so this gives 0 or 1
                // with even odds.
                if (Random.Range(0, 2) == 1)
                    dir = true;
                else
                    dir = false;

                timer = 30f;
            }

            if (dir)
            {
                // On reaching either limit the direction flips and the step goes back, keeping
                // intensity near the range.
                if (pointLight.intensity <= 2.5f)
                    pointLight.intensity += 0.01f;
                else
                {
                    dir = !dir;
                    pointLight.intensity -= 0.01f;
                }
            }
            else
            {
                if (pointLight.intensity >= 1)
                    pointLight.intensity -= 0.01f;
                else
                {
                    dir = !dir;
                    pointLight.intensity += 0.01f;
                }      
            }
        }
    }

}
