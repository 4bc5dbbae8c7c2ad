/*
 * Holds session-only player options and two sets of unit names, those seen so far and those new
 * this round, under a single static instance claimed on the awaken event. Both sets are created
 * empty on the init event, so they are null before it fires.
 */
using System.Collections.Generic;
using UnityEngine;

// Temporary static player data which is not saved to server (for example: music off)
public class TempPlayerManager : MonoBehaviour
{
    public int diffLevel;
	public bool isFirstTutorialMap;
    
    // Options
    public bool sfxOn = true;
    public bool musicOn = true;
    public bool pseudoRandom = true;

    public HashSet<string> unitsAlreadyAppeared;
    public HashSet<string> newUnitsThisRound;
    public static TempPlayerManager tPM;
    
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // Singleton
        if (tPM == null)
        {
            tPM = this;
        }
        else if (tPM != this)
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
        unitsAlreadyAppeared = new HashSet<string>();
        newUnitsThisRound = new HashSet<string>();
    }
}
