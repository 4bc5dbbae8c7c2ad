// Stand-in for the ClockStone Audio Toolkit's AudioObject: one silent playing audio item on its own
// GameObject, keeping its ID, category, play position (audioTime, on the unscaled clock) and state.
using UnityEngine;

public class AudioObject : MonoBehaviour
{
    float length;
    bool loop;
    float position;
    float clock;
    bool paused;
    bool stopped;
    float stopAt = float.MaxValue;

    public string audioID { get; private set; }

    /// <summary>The category given by the audio data ("" for an item it does not list).</summary>
    public string category { get; private set; }

    /// <summary>Seconds into the item (from its start time), not moving while paused or delayed.</summary>
    public float audioTime
    {
        get
        {
            float t = paused || stopped ? position : position + Mathf.Max(0f, Now - clock);
            return loop && length > 0f ? t % length : t;
        }
    }

    /// <summary>Seconds left until the item's end; infinite when its length is not known.</summary>
    public float timeUntilEnd
    {
        get { return length > 0f ? Mathf.Max(0f, length - audioTime) : float.PositiveInfinity; }
    }

    static float Now
    {
        get { return Time.unscaledTime; }
    }

    internal bool RanOut
    {
        get { return !loop && length > 0f && !paused && audioTime >= length; }
    }

    internal bool Ended
    {
        get { return !stopped && (RanOut || Now >= stopAt); }
    }

    internal void Begin(string id, string itemCategory, float itemLength, bool itemLoop, float delay, float startTime)
    {
        audioID = id;
        category = itemCategory;
        length = itemLength;
        loop = itemLoop;
        position = startTime;
        clock = Now + delay;
    }

    public bool IsPlaying()
    {
        return !stopped && !paused && !Ended;
    }

    public void Stop()
    {
        if (stopped)
            return;
        position = audioTime;
        stopped = true;
        AudioController.Remove(this);
        Destroy(gameObject);
    }

    public void Stop(float fadeOutLength)
    {
        if (fadeOutLength <= 0f)
            Stop();
        else if (!stopped)
            stopAt = Mathf.Min(stopAt, Now + fadeOutLength);
    }

    public void FadeOut(float fadeOutLength)
    {
        Stop(fadeOutLength);
    }

    public void Pause()
    {
        if (stopped || paused)
            return;
        position = audioTime;
        paused = true;
    }

    public void Unpause()
    {
        if (stopped || !paused)
            return;
        clock = Now;
        paused = false;
    }
}
