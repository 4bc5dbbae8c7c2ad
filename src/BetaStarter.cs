/*
 * Finds the tagged AudioManager, starts the main map playlist, and shows the continue prompt after
 * one second. The first key press after that hides the intro, stops music through ExitAnyPlayMode,
 * plays an ambient sound and loads the battle map. Awake keeps the first instance in _starter and
 * destroys any later one's GameObject.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class BetaStarter : MonoBehaviour
{
    public static BetaStarter _starter;
    public AudioManager audioManager;
    public TextMeshProUGUI clickToContinue;
    public GameObject canvasIntro;

    private bool canStart;
    private bool dialogOpen;

    private void Awake()
    {
        if (_starter == null)
        {
            _starter = this;
        }
        else if (_starter != this)
        {
            Destroy(this.gameObject);
        }
    }
    void Start()
    {
        // A GameObject tagged "AudioManager" must exist with that component, or this lookup
        // throws.
        GameObject soundManager = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = soundManager.GetComponent<AudioManager>();
        audioManager.StartMainMapMusic();

        StartCoroutine(startable());
    }

    IEnumerator startable()
    {
        yield return new WaitForSeconds(1f);
        canStart = true;
        clickToContinue.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if(canStart && !dialogOpen && Input.anyKeyDown)
        {
            // Set first so later frames skip this block and the scene load is requested once.
            dialogOpen = true;
            clickToContinue.gameObject.SetActive(false);
            canvasIntro.SetActive(false);
            audioManager.ExitAnyPlayMode();
            AudioController.Play("RiotAmbient");
            SceneManager.LoadScene("04_BattleMap");
        }
    }
}
