/*
 * Drives one arrow sprite of the path preview: it fades in, fades out, then destroys its own
 * object. PathsShower creates it and calls Init, after which FixedUpdate steps the fade. While
 * visible is false the sprite is drawn fully transparent, but the timers still run.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PathDisplayElement: MonoBehaviour
{
    private SpriteRenderer element;

    private PathsShower pathShower;

    private float timerIn;
    private bool fadingIn;
    private float timerOut;
    private bool fadingOut;

    public bool visible;

    private Color elemColor;

    private int path;

    public void Init(Color color, PathsShower ps, int path)
    {
        element = gameObject.GetComponent<SpriteRenderer>();
        elemColor = color;
        timerIn =  0;
        fadingIn = true;
        fadingOut = false;
        pathShower = ps;
        this.path = path;
    }

    /// <summary>
    /// Flags this element's path in the owning PathsShower's detectedPaths, which later decides
    /// markers and the wave report.
    /// </summary>
    public void PathDetected()
    {
        pathShower.detectedPaths[path] = true;
    }

    private void FixedUpdate()
    {
        if (fadingIn)
        {
            PathElementIn();
        }
        // Not an else: on the step that ends the fade-in, the first fade-out step runs too.
        if (fadingOut)
        {
            PathElementOut();
        }
    }

    public void PathElementIn()
    {
        if (timerIn < 0.8f)
        {
            if (fadingIn)
            {
                // Alpha equals elapsed seconds. With a 0.02 fixed step, alpha climbs to about 0.8
                // over 40 steps, and fading out from 0.7 then takes 35 steps before Destroy.
                timerIn += Time.fixedDeltaTime;
                if (visible)
                {
                    element.color = new Color(elemColor.r, elemColor.g, elemColor.b, timerIn);
                }
                else
                {
                    element.color = new Color(0, 0, 0, 0);
                }
            }
            else
            {
                fadingIn = false;
                timerOut = 0.7f;
                fadingOut = true;
            }
        }
        else
        {
            fadingIn = false;
            timerOut = 0.7f;
            fadingOut = true;
        }
    }
    public void PathElementOut()
    {
        if (timerOut > 0)
        {
            if (fadingOut)
            {
                timerOut -= Time.fixedDeltaTime;

                if (visible)
                {
                    element.color = new Color(elemColor.r, elemColor.g, elemColor.b, timerOut);
                }
                else
                {
                    element.color = new Color(0, 0, 0, 0);
                }
            }
            else
            {
                Destroy(gameObject);
            }
        }
        else
        {
            Destroy(gameObject);
        }

    }
}
