/*
 * Drives the main-map and governor tutorials. It starts a TutorialMaster sequence and shows a
 * tutorial camera matched to the main camera's size and position. The singleton reference is set
 * only in AwakeCall, after AwakenCompletedEvent, so _mmt is null until then. CloseTutorial hides
 * the camera and advances the saved tutorial step through GameDataManager.
 */
using UnityEngine;

public class MainMapTutorial : MonoBehaviour {

    public static MainMapTutorial _mmt;
    public bool tutorialActive = false;
    public int tutorialPart = 0;
    public GameObject runtimeObject;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_mmt == null)
        {
            _mmt = this;
        }
        else
        {
            if (_mmt != this)
            {
                Destroy(gameObject);
            }
        }
    }

    private void InitCall(InitCompletedEvent e)
    {

    }

    /// <summary>
    /// Size and position are copied only when enabling, so the overlay camera lines up with the
    /// main view at the moment it appears.
    /// </summary>
    public void ToggleTutorialCamera(bool val)
    {
        CameraEffects._cameraEffects.tutorialCamera.gameObject.SetActive(val);
        if(val == true)
        {
            CameraEffects._cameraEffects.tutorialCamera.orthographicSize = CameraEffects._cameraEffects.mainCamera.orthographicSize;
            CameraEffects._cameraEffects.tutorialCamera.transform.position = CameraEffects._cameraEffects.mainCamera.transform.position;
        }
    }

    void Update () {

	}

    /// <summary>
    /// Camera.main is repositioned before the tutorial camera is enabled; if that camera is
    /// CameraEffects.mainCamera, the copy in ToggleTutorialCamera picks up these values.
    /// </summary>
    public void StartTutorial()
    {
        Camera.main.orthographicSize = 175;
        Camera.main.transform.position = new Vector3(240,-40,-570);
        
        bool cs = CameraEffects._cameraEffects.isColorMap;
        
        ToggleTutorialCamera(true);

        // Sequence 0 here and 1 for the governor tutorial.
        HardCodeLab.TutorialMaster.TutorialMaster.tutorial.Start(0, false);

        tutorialActive = true;
    }

    /// <summary>
    /// Marks the governor tutorial as started in game data before showing it.
    /// </summary>
    public void StartGovernorTutorial()
    {
        GameDataManager._gm.GovernorTutorialStarted(true);

        ToggleTutorialCamera(true);

        HardCodeLab.TutorialMaster.TutorialMaster.tutorial.Start(1, false);

        tutorialActive = true;
    }

    /// <summary>
    /// Each close advances the stored tutorial step by calling IncreaseTutorialStep, whichever
    /// tutorial was open.
    /// </summary>
    public void CloseTutorial()
    {
        tutorialActive = false;
        ToggleTutorialCamera(false);

        GameDataManager._gm.IncreaseTutorialStep();
    }

    /// <summary>
    /// Guarded so it does nothing outside the tactical scene or when the stats panel is already
    /// closed.
    /// </summary>
    public void CloseStatsDetailWindow()
    {
        if(TacticalGUIManager.tgm != null && TacticalGUIManager.tgm.statDetailsPanelOpen)
        TacticalGUIManager.tgm.statDetailsUI.ClosePanel();
    }
}
