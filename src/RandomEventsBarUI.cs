/*
 * Keeps a fixed row of RandomEventButton slots matching the events listed by
 * TacticalMapManager.tmm.rem; Init prepares each button once, then fills the row.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class RandomEventsBarUI : MonoBehaviour
{
    public List<RandomEventButton> activeEvents;

    public void UpdateEvents()
    {
        int num = 0;
        foreach (RandomEventButton activeEvent in activeEvents)
        {
            activeEvent.Deactivate();
        }
        // Fills slots in list order; with 4 buttons and 6 events, the last 2 events get no button.
        foreach (RandomEvent item in TacticalMapManager.tmm.rem.AllRandomEvents())
        {
            if (num >= activeEvents.Count)
            {
                break;
            }
            activeEvents[num].Activate(item);
            num++;
        }
    }

    public void Init()
    {
        foreach (RandomEventButton activeEvent in activeEvents)
        {
            activeEvent.Init();
        }
        UpdateEvents();
    }
    
    IEnumerator DelayedInit()
    {
        yield return new WaitForSeconds(1f);

        UpdateEvents();
    }
}
