using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Boot object of the full game: starts the settings and the main menu music, then loads the main
/// menu.
/// </summary>
public class AlphaStarter : MonoBehaviour
{
    public AudioManager audioManager;
    // Start is called before the first frame update
    void Start()
    {
        GameSettings.settings.ExternalInit();
#if UNITY_EDITOR
        Debug.Log("Initializing Main Menu Music");
#endif
        audioManager.onMainMapLoad();
        AudioController.PlayMusicPlaylist("MainMenu");
        StartCoroutine(StartGame());
    }

    public IEnumerator StartGame()
    {
        yield return new WaitForSeconds(1.0f);

        SceneManager.LoadScene("01_MainMenu");
    }
}
