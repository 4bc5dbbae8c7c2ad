/*
 * Makes a point light flicker by stepping its intensity and range up or down every frame. A new
 * random direction is drawn every 30 frames, and the direction reverses at the bounds, which keeps
 * the intensity roughly between 6 and 8.
 */
using UnityEngine;

public class TempLightFlicker : MonoBehaviour
{

    public Light pointLight;

    /// <summary>
    /// Counted in frames, not seconds, so the flicker speed depends on the frame rate.
    /// </summary>
    private float timer = 30;
    private bool dir= false;


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        timer--;
        if(timer <= 0)
        {
            // Random.Range(0, 2) returns 0 or 1, so each direction has an even chance.
            if(Random.Range(0,2) == 1)
            {
                dir = true;
            }
            else
            {
                dir = false;
            }

            timer = 30;
        }

        if(dir)
        {
            // At 0.05 per frame, going from 6 to 8 takes about 40 frames, longer than one 30-frame
            // period.
            if(pointLight.intensity <= 8f)
            {
                pointLight.intensity += 0.05f;
                pointLight.range += 0.003f;
            }
            else
            {
                // At the bound the direction flips and the step is applied the other way in the
                // same frame, so the value never stays past the limit.
                dir = !dir;
                pointLight.intensity -= 0.05f;
                pointLight.range -= 0.003f;
            }
        }
        else
        {
            if(pointLight.intensity >= 6f)
            {
                pointLight.intensity -= 0.05f;
                pointLight.range -= 0.003f;
            }
            else
            {
                dir = !dir;
                pointLight.intensity += 0.05f;
                pointLight.range += 0.003f;
            }

        }
    }
}
