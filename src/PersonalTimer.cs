/*
 * A repeating countdown: the first upTimer call returns true, then it returns true each time
 * speed-scaled fixed steps use up the rate.
 */
using UnityEngine;

public class PersonalTimer
{
    private float timerDuration;
    private float timer;

    public PersonalTimer(float rate)
    {
        timerDuration = rate;
        timer = 0f;
    }

    public bool upTimer(float speed)
    {
        timer -= Time.fixedDeltaTime * speed;

        if (timer <= 0f)
        {
            timer = timerDuration;
            return true;
        }
        else
        {
            return false;
        }
    }
}
