/*
 * Controls game speed and pausing through Time.timeScale, tracking two pause sources: a manual
 * pause from the player and a system pause from code. isPaused is the combined state, and
 * backupSpeed holds the speed to restore when a pause ends. Panel flags set by other code block
 * both speed changes and ordinary system unpausing while any listed panel or the dialogue is open.
 * Every change refreshes the speed UI, and a manual pause also shows the pause message and locks
 * the fight or next button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SpeedManager : MonoBehaviour
{

	public static SpeedManager _sm;
	// 0 = slow, 1 = normal, 2 = faster, 3 = very fast
	public int speedCategory = 1;
	public float backupSpeed = 1f;
	public float currentSpeed = 1f;
	
	public bool isPaused = false;
	public bool isManuallyPaused = false;
	public bool isSystemPaused = false;
	

	// Panels flags
	public bool towerSettingsPanelOpen;
	public bool towerEncyclopediaPanelOpen;
	public bool enemyInfoPanelOpen;
	public bool resourcesBuildingPanelOpen;
	public bool scoutingPanelOpen;
	public bool mainMenuOpen;
	public bool officerBoardPanelOpen;
	public bool socialPanelOpen;
	public bool exitPanelOpen;
	public bool dialogPanelOpen;

	public bool tutorialPanelOpen;
    
    // Pause Message
	public GameObject canvasPauseMessage;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // Singleton
        if (_sm == null)
        {
            _sm = this;
        }
        else if (_sm != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        canvasPauseMessage.SetActive(false);
    }

    public bool CanSystemUnpause()
    {
	    // True only when no tracked panel is open and DialogueUIManager either does not exist or
	    // has no dialogue open.
	    return !tutorialPanelOpen && !exitPanelOpen &&!towerSettingsPanelOpen && !towerEncyclopediaPanelOpen && !enemyInfoPanelOpen && !resourcesBuildingPanelOpen 
	           && !scoutingPanelOpen && !mainMenuOpen && !officerBoardPanelOpen && !dialogPanelOpen && !socialPanelOpen && !(DialogueUIManager._manager != null && DialogueUIManager._manager.dialogueOpen);
    }

    // Change speed
    public void ChangeSpeed(int newSpeed)
    {
	    if (CanSystemUnpause())
	    {
		    speedCategory = newSpeed;

		    // Category 0 also halves fixedDeltaTime to 0.008, so at timeScale 0.5 physics still
		    // steps every 0.016 seconds of real time; the other categories keep 0.016. A value
		    // outside 0 to 3 updates speedCategory but leaves currentSpeed unchanged.
		    switch (newSpeed)
		    {
			    // SLOW
			    case 0:
				    currentSpeed = 0.5f;
				    Time.fixedDeltaTime = 0.016f * currentSpeed;
				    break;
			    // NORMAL
			    case 1:
				    currentSpeed = 1f;
				    Time.fixedDeltaTime = 0.016f;
				    break;
			    // FAST
			    case 2:
				    currentSpeed = 3f;
				    Time.fixedDeltaTime = 0.016f;
				    break;
			    // VERY FAST
			    case 3:
				    currentSpeed = 8f;
				    Time.fixedDeltaTime = 0.016f;
				    break;
		    }


		    // While paused, the new speed goes to backupSpeed and TogglePause calls Unpause, which
		    // restores it only for a manual pause with no system pause.
		    if (isPaused == false)
		    {
			    Time.timeScale = currentSpeed;
		    }
		    else
		    {
			    backupSpeed = currentSpeed;
			    TogglePause();
		    }


		    GUIManager.GUIMain.speedUI.UpdateSpeedButtons();
	    }
    }

    public void SystemPause()
    {
	    isSystemPaused = true;
	    // The system flag is set even if the game is already paused, so a manual Unpause will not
	    // resume until the system pause is lifted.
	    if(isPaused) return;
	    
	    isPaused = true;
	    backupSpeed = currentSpeed;
	    currentSpeed = 0;
	    Time.timeScale = currentSpeed;
	    GUIManager.GUIMain.speedUI.UpdatePauseButton();
    }

    public void SystemUnpause()
    {
	    if (!isPaused)return;
	    
	    if (!CanSystemUnpause()) return;

	    isSystemPaused = false;
	    // A manual pause that is still in force keeps the game paused after the system flag is
	    // cleared.
	    if (isManuallyPaused) return;
	    
	    isPaused = false;
	    currentSpeed = backupSpeed;
	    Time.timeScale = currentSpeed;

	    GUIManager.GUIMain.speedUI.UpdatePauseButton();
    }
    
    public void PowerSystemUnpause()
    {
	    // Same steps as SystemUnpause but without the panel check, so this can lift a system pause
	    // while a panel is open.
	    if (!isPaused)return;

	    isSystemPaused = false;
	    if (isManuallyPaused) return;
	    
	    isPaused = false;
	    currentSpeed = backupSpeed;
	    Time.timeScale = currentSpeed;

	    GUIManager.GUIMain.speedUI.UpdatePauseButton();
    }

    public void TogglePause()
    {
	    if (isPaused)
	    {
		    Unpause();
	    }
	    else
	    {
		    Pause();
	    }
    }

    // Pause
    public void Pause()
    {
        if (isPaused == false)
        {
            isPaused = true;
	        isManuallyPaused = true;
            // At speed 3, pausing stores 3 in backupSpeed and sets timeScale to 0; Unpause later
            // puts 3 back.
            backupSpeed = currentSpeed;
            currentSpeed = 0;
            PauseTowers();
            Time.timeScale = currentSpeed;
            GUIManager.GUIMain.speedUI.UpdatePauseButton();
			canvasPauseMessage.SetActive(true);
            StartCoroutine(PlayBlinking());
            // Before the map starts the fight button is locked, afterwards the next button;
            // Unpause re-enables the same one by the same test.
            if (MapManager.mm.mapStarted == false)
            {
	            GUIManager.GUIMain.lowerRightUI.fightButton.interactable = false;
            }
            else
            {
	            GUIManager.GUIMain.lowerRightUI.nextButton.interactable = false;
            }
        }
    }

    // Unpause
    public void Unpause()
    {
        if (isPaused && isManuallyPaused && !isSystemPaused)
        {
            isPaused = false;
	        isManuallyPaused = false;
            currentSpeed = backupSpeed;
            // Towers are notified on unpause through the same PauseTowers call used on pause.
            PauseTowers();
            Time.timeScale = currentSpeed;
            GUIManager.GUIMain.speedUI.UpdatePauseButton();
			canvasPauseMessage.SetActive(false);
            if (MapManager.mm.mapStarted == false)
            {
            	GUIManager.GUIMain.lowerRightUI.fightButton.interactable = true;
            }
            else
            {
	            GUIManager.GUIMain.lowerRightUI.nextButton.interactable = true;
            }
        }
    }

    public IEnumerator PlayBlinking()
    {
        yield return new WaitForSeconds(0.15f);
        canvasPauseMessage.GetComponent<Animator>().SetBool("blinking", true);
    }

    public void PauseTowers()
    {
	    foreach (TowerManager towerManager in MapManager.mm.towersInMap)
	    {
		    towerManager.OnPausedMap();
	    }
    }
}
