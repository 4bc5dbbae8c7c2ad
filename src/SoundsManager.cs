/*
 * Keeps the single sound manager, the music and effects volumes, and a list of registered effect
 * sources. The awaken handler keeps the first instance as sm and destroys later ones. The init
 * handler sets defaults, applies the saved on and off states and registers a click sound. Volume
 * steps are ignored while a channel is off. A toggle saves the current volume, zeroes it, restores
 * it when switched back on, and copies the new state into TempPlayerManager when that exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundsManager : MonoBehaviour
{
    public static SoundsManager sm;
    public List<AudioSource> towerSounds;
    public AudioSource OST;
    
    public float SFXVolume, OSTVolume;
    public float bckpSFX, bckpOST;
    public AudioSource buttonClick;

    public bool musicOn, sfxOn;


    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (sm == null)
        {
            sm = this;
        }
        else if (sm != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        SFXVolume = bckpSFX = 0.7f;
        OSTVolume = bckpOST = 0.4f;
        // A new list is created here, so any sources registered before this handler runs are not
        // kept.
        towerSounds = new List<AudioSource>();
        if (TempPlayerManager.tPM != null)
        {
            musicOn = TempPlayerManager.tPM.musicOn;
            sfxOn = TempPlayerManager.tPM.sfxOn;
            // A muted channel keeps its default in the backup, so switching it on later restores
            // 0.7 or 0.4.
            SetInitialMusicAndSFX();
        }
        else
        {
            musicOn = sfxOn = true;
        }

        buttonClick = gameObject.AddComponent<AudioSource>();
        buttonClick.clip = Resources.Load<AudioClip>("Sounds/Click");
        AddSFXTrack(buttonClick);
    }

    public void AddSFXTrack(AudioSource newSource)
    {
        // New sources take the current effects volume, which is 0 while effects are off.
        newSource.volume = SFXVolume;
        towerSounds.Add(newSource);
    }

    public void RemoveSFXTrack(AudioSource oldSource)
    {
        towerSounds.Remove(oldSource);
        towerSounds.TrimExcess();
    }

    public void ChangeSFXVolume(float mod)
    {
        if (sfxOn)
        {
            if (mod > 0f)
            {
                // A step that would leave the range 0 to 0.7 is rejected rather than clamped. At
                // 0.65, for example, a step of 0.1 leaves the volume at 0.65.
                if (SFXVolume + mod <= 0.7f)
                {
                    SFXVolume += mod;
                    foreach (AudioSource source in towerSounds)
                    {
                        source.volume = SFXVolume;
                    }
                }
            }
            else
            {
                if (SFXVolume + mod >= 0f)
                {
                    SFXVolume += mod;
                    foreach (AudioSource source in towerSounds)
                    {
                        source.volume = SFXVolume;
                    }
                }
            }
        }
    }

    public void ChangeOSTVolume(float mod)
    {
        if (musicOn)
        {
            if (mod > 0f)
            {
                // Music volume is capped at 0.4 the same way, and this method changes only the
                // stored value.
                if (OSTVolume + mod <= 0.4f)
                {
                    OSTVolume += mod;
                }
            }
            else
            {
                if (OSTVolume + mod >= 0f)
                {
                    OSTVolume += mod;
                }
            }
        }
    }

    public void SetInitialMusicAndSFX()
    {
        if (!musicOn)
        {
            bckpOST = OSTVolume;
            OSTVolume = 0f;
        }

        if (!sfxOn)
        {
            bckpSFX = SFXVolume;
            SFXVolume = 0f;
        }
    }

    public void ToggleMusic()
    {
        if (musicOn)
        {
            musicOn = false;
            bckpOST = OSTVolume;
            OSTVolume = 0f;
            if (TempPlayerManager.tPM != null) TempPlayerManager.tPM.musicOn = false;
        }
        else
        {
            musicOn = true;
            OSTVolume = bckpOST;
            if (TempPlayerManager.tPM != null) TempPlayerManager.tPM.musicOn = true;
        }
    }

    public void ToggleSFX()
    {
        if (sfxOn)
        {
            sfxOn = false;
            // Every registered source is set to the new volume, so muting also reaches sources
            // that are already playing.
            bckpSFX = SFXVolume;
            SFXVolume = 0f;
            foreach (AudioSource source in towerSounds)
            {
                source.volume = SFXVolume;
            }

            if (TempPlayerManager.tPM != null) TempPlayerManager.tPM.sfxOn = false;
        }
        else
        {
            sfxOn = true;
            SFXVolume = bckpSFX;
            foreach (AudioSource source in towerSounds)
            {
                source.volume = SFXVolume;
            }

            if (TempPlayerManager.tPM != null) TempPlayerManager.tPM.sfxOn = true;
        }
    }

    void Update()
    {
        
    }
} // class
