/*
 * Drives a burning effect. Start randomizes the black smoke and places the smoke and fire particle
 * systems around the object. Update makes the point light flicker by ramping its intensity up and
 * down. NightTime and DayTime are empty.
 */
using System;
using UnityEngine;

public class FireAndSmokeManager : MonoBehaviour
{
    /// <summary>
    /// Counts frames, not seconds: the first direction change comes after 20 frames, and each later
    /// one after 10.
    /// </summary>
    float timer = 20;

    public ParticleSystem blackSmoke;
    public ParticleSystem whiteSmoke;
    public ParticleSystem fire1;
    public ParticleSystem fire2;
    public ParticleSystem fire3;
    public Light pointLight;

    public bool init;
    public int turnLife;
    private bool dir;


    // Start is called before the first frame update
    void Start()
    {
        gameObject.transform.localScale = Vector3.one;
        // Each instance gets its own smoke: lifetime 50 to 75, size 10 to 15, and emission 5 to 9
        // per second.
        blackSmoke.startLifetime = UnityEngine.Random.Range(50.0f, 75.0f);
        blackSmoke.startSize  = UnityEngine.Random.Range(10.0f, 15.0f);
        blackSmoke.emissionRate = UnityEngine.Random.Range(5.0f, 9.0f);
        
        fire2.gameObject.transform.localScale = Vector3.one;
        fire2.gameObject.transform.localPosition = new Vector3(-1.0f, 0.0f, 0.0f);

        fire3.gameObject.transform.localScale = Vector3.one;
        fire3.gameObject.transform.localPosition = new Vector3(1.5f, -1.0f, 0.0f);

        blackSmoke.transform.localPosition = new Vector3(0.0f, 1.0f, -15.0f);
        whiteSmoke.transform.localPosition = new Vector3(0.0f, -1.0f, -18.0f);
        gameObject.transform.localPosition = new Vector3(0.5f, 2.0f, -1.0f);
    }

    public void Destroy()
    {
        Destroy(gameObject);
    }

    public void NightTime()
    {
        
    }

    public void DayTime()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        timer--;
        if (timer <= 0)
        {
            // The integer Random.Range excludes its upper bound, so this is a 50/50 choice between
            // rising and falling.
            if (UnityEngine.Random.Range(0, 2) == 1)
            {
                dir = true;
            }

            else
            {
                dir = false;
            }
            
            timer = 10;
        }

        // Intensity moves 0.1 per frame and bounces between about 1.5 and 3. For example, when
        // rising at 3.05 it flips direction and drops to 2.95.
        if(dir)
        {
            if(pointLight.intensity <= 3)
            {
                pointLight.intensity += 0.1f;
            }
            
            else
            {
                dir = !dir;
                pointLight.intensity -= 0.1f;
            }
            
        }

        else
        {
            if(pointLight.intensity >= 1.5f)
            {
                pointLight.intensity -= 0.1f;
            }
            
            else
            {
                dir = !dir;
                pointLight.intensity += 0.1f;
            }
        }
    }
}
