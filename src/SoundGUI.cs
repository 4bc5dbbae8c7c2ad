/*
 * Two buttons toggle audio: one switches sound effects through SoundsManager and shows the xSound
 * cross while they are off; the other toggles muting of the music channel.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundGUI : MonoBehaviour {

    public Image xSound;
    public Image xMusic;
    public Button sound;
    public Button music;

    // Use this for initialization
    void Start () {
        music.onClick.AddListener(() => { SilenceOST(); });
        sound.onClick.AddListener(() => { SilenceSFX(); });

    }

    public void SilenceSFX()
    {
        SoundsManager.sm.ToggleSFX();

		// Reads the state after the toggle, so the cross tracks the current setting.
		if (SoundsManager.sm.sfxOn) 
		{
            xSound.enabled = false;
        } 
		else 
		{
            xSound.enabled = true;
        }
    }

    public void SilenceOST()
    {
        MapManager.mm.audioManager.ToggleMuteChannel(AudioEnums.AudioOptions.Music, true);
    }

    // Update is called once per frame
    void Update () {
		
	}
}
