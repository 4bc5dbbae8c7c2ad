/*
 * A single-instance tutorial panel with three pages that opens in main-map mode on the first page,
 * or otherwise on the third page with the game paused through SpeedManager. Open records the mode
 * so Close releases the pause only when Open set it. The disclaimer shows only on a first opening
 * and has its own dismiss button.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class MicroTutorial : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance destroys its own GameObject.
    /// </summary>
    public static MicroTutorial mt;

    public GameObject content;
    public GameObject page0;
    public GameObject page1;
    public GameObject page2;
    public Button closeButton;
    public Button nextPageButton;
    public Button previousPageButton;
    public GameObject disclaimer;
    public Button confirmDisclaimer;

    /// <summary>
    /// Kept from Open so Close knows whether a system pause must be released.
    /// </summary>
    private bool mainMap;
    
    [HideInInspector] public bool isOpen;

    private void Awake()
    {
        if (mt == null)
        {
            mt = this;
        }
        else if (mt != this)
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        nextPageButton.onClick.AddListener(() => { NextPage(); });
        previousPageButton.onClick.AddListener(() => { PreviousPage(); });
        closeButton.onClick.AddListener(() => { Close(); });
        confirmDisclaimer.onClick.AddListener(() => { CloseDisclaimer(); });
    }

    public void Open(bool firstOpening, bool mainMap = false)
    {
        isOpen = true;
        this.mainMap = mainMap;
        if (mainMap)
        {
            page0.SetActive(true);
            page1.SetActive(false);
            page2.SetActive(false);
        }
        else
        {
            page0.SetActive(false);
            page1.SetActive(false);
            page2.SetActive(true);

            // The tutorial flag is set before SystemPause, and Close clears it before
            // SystemUnpause, so the two calls stay paired.
            SpeedManager._sm.tutorialPanelOpen = true;
            SpeedManager._sm.SystemPause();
        }
        
        content.SetActive(true);
        
        if (firstOpening)
        {
            disclaimer.SetActive(true);
        }
        else
        {
            disclaimer.SetActive(false);
        }
    }

    /// <summary>
    /// NextPage and PreviousPage only switch between the first two pages; either one hides the
    /// third page that non-main-map mode opens on.
    /// </summary>
    public void NextPage()
    {
        page0.SetActive(false);
        page1.SetActive(true);
        page2.SetActive(false);
    }

    public void PreviousPage()
    {
        page0.SetActive(true);
        page1.SetActive(false);
        page2.SetActive(false);
    }

    public void Close()
    {
        isOpen = false;
        if (!mainMap)
        {
            SpeedManager._sm.tutorialPanelOpen = false;
            SpeedManager._sm.SystemUnpause();
        }
        
        
        content.SetActive(false);
    }

    public void CloseDisclaimer()
    {
        disclaimer.SetActive(false);
    }
}
