// Stand-in for Unity's UnityEngine.Events (UnityAction delegates, UnityEvent, UnityEvent<T0>):
// persistent-call-free events that call their runtime listeners in the order they were added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    // Serializable so that a copied component gets its own event, without the runtime listeners.
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            calls.Add(call);
        }

        public void RemoveAllListeners()
        {
            calls.Clear();
        }

        // Listeners added while the event runs are called from the next Invoke on.
        public void Invoke()
        {
            foreach (UnityAction call in calls.ToArray())
                call();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            calls.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in calls.ToArray())
                call(arg0);
        }
    }
}
