using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class PreStarter : MonoBehaviour
{
    public AudioManager audioManager;
    public Button d1, d2, d3;
    // Start is called before the first frame update
    void Start()
    {
        GameSettings.settings.ExternalInit();
#if UNITY_EDITOR
        Debug.Log("Initializing Main Menu Music");
#endif
        audioManager.onMainMapLoad();
        audioManager.StartMainMapMusic();
        StartCoroutine(StartBeta());
    }

    public IEnumerator StartBeta()
    {
        yield return new WaitForSeconds(1.0f);

        if (Difficulty.diff.isEGXBuild)
        {
            SceneManager.LoadScene("EGXBetaStarter");
        }
        else
        {
            SceneManager.LoadScene("NewBetaStarter");
        }
            
    }

    
}
