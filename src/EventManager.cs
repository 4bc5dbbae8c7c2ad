using System;
using System.Collections.Generic;

/// <summary>
/// Event bus behind the managers' register, init and dependencies passes. A listener added with
/// AddListenerOnce is called once, at the next TriggerEvent of its event type, and then dropped.
/// </summary>
public class EventManager
{
    public delegate void EventDelegate<T>(T e) where T : GameEvent;

    private static EventManager instance;

    public static EventManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new EventManager();
            }
            return instance;
        }
    }

    // Listeners waiting per event type, in the order they were added, each kept with the handler
    // it calls so the same handler is not queued twice.
    private Dictionary<Type, List<KeyValuePair<Delegate, Action<GameEvent>>>> onceListeners = new Dictionary<Type, List<KeyValuePair<Delegate, Action<GameEvent>>>>();

    public void AddListenerOnce<T>(EventDelegate<T> del) where T : GameEvent
    {
        List<KeyValuePair<Delegate, Action<GameEvent>>> listeners;
        if (!onceListeners.TryGetValue(typeof(T), out listeners))
        {
            listeners = new List<KeyValuePair<Delegate, Action<GameEvent>>>();
            onceListeners.Add(typeof(T), listeners);
        }

        // A handler already waiting for this event is not added again, so it still runs once.
        if (listeners.Exists(l => l.Key.Equals(del)))
        {
            return;
        }
        listeners.Add(new KeyValuePair<Delegate, Action<GameEvent>>(del, e => del((T)e)));
    }

    public void TriggerEvent(GameEvent e)
    {
        List<KeyValuePair<Delegate, Action<GameEvent>>> listeners;
        if (!onceListeners.TryGetValue(e.GetType(), out listeners))
        {
            return;
        }

        // The waiting list is taken out before the calls, so listeners added while this event
        // runs wait for its next trigger.
        onceListeners.Remove(e.GetType());
        foreach (KeyValuePair<Delegate, Action<GameEvent>> listener in listeners)
        {
            listener.Value(e);
        }
    }
}
