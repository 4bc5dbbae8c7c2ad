// Stand-in for the Unity engine's coroutine types (YieldInstruction, Coroutine, WaitForSeconds,
// WaitForSecondsRealtime, WaitForEndOfFrame, WaitForFixedUpdate, CustomYieldInstruction, AsyncOperation).
// EngineHost resumes the coroutines.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal double until;
        internal bool done;
    }

    // Waits in scaled time.
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public void Reset()
        {
        }
    }

    // Waits in unscaled time.
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float seconds;
        private double until = -1;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (until < 0)
                    until = Time.unscaledNow + seconds;
                if (Time.unscaledNow < until)
                    return true;
                until = -1;
                return false;
            }
        }
    }

    /// <summary>
    /// Unity's AsyncOperation also has a completed event, a priority and allowSceneActivation,
    /// which this one lacks.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool done;

        public bool isDone => done;

        public float progress => done ? 1f : 0.9f;

        internal void Finish() => done = true;
    }
}
