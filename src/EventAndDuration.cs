/*
 * Pairs a rebellious event with a duration in turns. The parameterless constructor leaves both at
 * their defaults.
 */
using UnityEngine;

public class EventAndDuration {

    public RebelliousEvent rebEvent;
    public int duration;

    public EventAndDuration(int duration, RebelliousEvent rebEv)
    {
        this.duration = duration;
        this.rebEvent = rebEv;
    }

    public EventAndDuration()
    {

    }
}
