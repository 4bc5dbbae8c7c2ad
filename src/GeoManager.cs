/*
 * Controls day and night lighting. It builds a gradient from day through dusk to night for the
 * scene's ambient light, snaps to the current time of day at init, and fades between the two when
 * ChangeDayTime flips the game's day flag. RegisterToManager, Init and InitDependencies each add a
 * one-time EventManager listener, so the singleton setup and the gradient build run only when
 * those events fire. Day and Night set the fade flags and the start index, and Update advances
 * whichever fade is active. While it is night, Update also moves the night light to follow the
 * mouse.
 */
using UnityEngine;

public class GeoManager : MonoBehaviour
{
    /// <summary>
    /// First instance to receive AwakenCompletedEvent; used as the global access point.
    /// </summary>
    public static GeoManager _gm;

    Gradient dayGradient;
    GradientColorKey[] dayToNightGradient = new GradientColorKey[3];
    GradientAlphaKey[] dayToNightAlpha = new GradientAlphaKey[3];

    public Color dayColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    public float dayIntensity = 1.0f;

    public Color duskColor = new Color(1.0f, 0.91f, 0.83f);

    public Color nightColor = new Color(0.02f, 0.09f, 0.325f);
    public float nightIntensity = 0.4f;

    /// <summary>
    /// Position on dayGradient; the fades move it between 0 and 1.
    /// </summary>
    float dayToNightIndex; 	// 0 is day
                            // 1 is night

    public bool fadingNightToDay;
    public bool fadingDayToNight;

    public Light sun;
    public Animator sunAnimator;
    public Animator sunUIAnimator;

    public Light nightLight;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    void AwakeCall(AwakenCompletedEvent e)
    {
        // Later duplicates destroy themselves, so only one manager drives the lighting.
        if (_gm == null)
        {
            _gm = this;
        }
        else if (_gm != this)
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// SetDay, SetNight and the fades all evaluate dayGradient, so they depend on this having run
    /// first.
    /// </summary>
    void InitCall(InitCompletedEvent e)
    {
        dayGradient = new Gradient();

        // Blend color from day through dusk to night
        dayToNightGradient[0].color = dayColor;
        dayToNightGradient[0].time = 0.0f;

        dayToNightGradient[1].color = duskColor;
        // With dusk at 0.6, the first 60% of the fade blends day into dusk and the rest blends
        // dusk into night.
        dayToNightGradient[1].time = 0.6f;

        dayToNightGradient[2].color = nightColor;
        dayToNightGradient[2].time = 1.0f;

        dayToNightAlpha[0].alpha = 1.0f;
        dayToNightAlpha[0].time = 0.0f;
        
        dayToNightAlpha[1].alpha = 0.5f;
        dayToNightAlpha[1].time = 0.6f;

        dayToNightAlpha[2].alpha = 1.0f;
        dayToNightAlpha[2].time = 1.0f;

        dayGradient.SetKeys(dayToNightGradient, dayToNightAlpha);

        if (GameDataManager._gm.IsDay())
        {
            SetDay();
        }

        else
        {
            SetNight();
        }
    }

    /// <summary>
    /// Registered by the parameterless InitDependencies but does nothing.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e)
    {

    }

    public void SetDay()
    {
        RenderSettings.ambientLight = dayGradient.Evaluate(0.0f);
        RenderSettings.ambientIntensity = dayIntensity;
        
        sunAnimator.SetBool("day", true);
        
        // The night light is only toggled when the game setting enables it.
        if (GameSettings.settings.IsNightLightActive())
        {
            nightLight.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Starts the night-to-day fade from the night end of the gradient; NightToDay then moves the
    /// ambient color back toward day over the following frames.
    /// </summary>
    public void Day()
    {
        GameDataManager._gm.SetDay(true);

        fadingNightToDay = true;
        fadingDayToNight = false;

        dayToNightIndex = 1.0f;

        sunUIAnimator.SetBool("day", true);

        TacticalMapManager.tmm.LightsToggle(false);
        if(GameSettings.settings.IsNightLightActive())
        {
            nightLight.gameObject.SetActive(false);
        }

    }

    public void NightToDay()
    {
        // Intensity rises by one unit per second while it is at or below dayIntensity.
        if (RenderSettings.ambientIntensity <= dayIntensity)
            RenderSettings.ambientIntensity += Time.deltaTime;

        if (dayToNightIndex > 0)
        {
            // fade night and day
            dayToNightIndex -= Time.deltaTime * 0.3f;
            RenderSettings.ambientLight = dayGradient.Evaluate(dayToNightIndex);
        }
        else
        {
            // The fade ends once the index passes 0, and the color snaps to the exact day end of
            // the gradient.
            fadingNightToDay = false;
            RenderSettings.ambientLight = dayGradient.Evaluate(0);
        }
    }

    public void SetNight()
    {
        RenderSettings.ambientLight = dayGradient.Evaluate(1.0f);
        // Uses a fixed 0.2 here rather than nightIntensity.
        RenderSettings.ambientIntensity = .2f;

        sunAnimator.SetBool("day", false);
        
        if(GameSettings.settings.IsNightLightActive())
        {
            nightLight.gameObject.SetActive(true);
        }
    }

    public void Night()
    {
        GameDataManager._gm.SetDay(false);

        fadingDayToNight = true;
        fadingNightToDay = false;

        dayToNightIndex = 0;

        sunUIAnimator.SetBool("day", false);
        
        

        TacticalMapManager.tmm.LightsToggle(true);
        if (GameSettings.settings.IsNightLightActive())
        {
            nightLight.gameObject.SetActive(true);
        }

    }

    public void DayToNight()
    {       
        if (RenderSettings.ambientIntensity >= nightIntensity)
            RenderSettings.ambientIntensity -= Time.deltaTime;

        if (dayToNightIndex <= 1)
        {
            // fade night and day
            dayToNightIndex += Time.deltaTime * 1;
            RenderSettings.ambientLight = dayGradient.Evaluate(dayToNightIndex);
        }
        else
        {
            fadingDayToNight = false;
            RenderSettings.ambientLight = dayGradient.Evaluate(1);
        }

    }

    public void ChangeDayTime()
    {
        // Flips according to the stored day flag; Day and Night update that flag themselves.
        if(!GameDataManager._gm.IsDay())
        {
            Day();
        }

        else
        {
            Night();
        }
    }
    
    void Update()
    {
        // Only one fade runs per frame; Day and Night each clear the other fade's flag.
        if (fadingDayToNight)
        {
            DayToNight();
        }
        else if (fadingNightToDay)
        {
            NightToDay();
        }

        if(!GameDataManager._gm.IsDay())
        {
            // At night the light follows the mouse in screen-to-world space while keeping its own
            // depth.
            Vector3 castLocation = CameraEffects._cameraEffects.mainCamera.ScreenToWorldPoint(Input.mousePosition);
            nightLight.transform.position = new Vector3(castLocation.x, castLocation.y, nightLight.transform.position.z);
        }
    }
}
