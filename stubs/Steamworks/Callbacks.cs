// Stand-in for Steamworks.NET's Callback<T>, CallResult<T> and SteamAPI.RunCallbacks: results that the
// stand-in service queues are handed to the registered handlers when RunCallbacks runs (SteamManager
// calls it every frame).
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public class Callback<T>
    {
        internal static readonly List<Callback<T>> registered = new List<Callback<T>>();
        readonly Action<T> func;

        static Callback()
        {
            SteamAPI.resets += registered.Clear;
        }

        Callback(Action<T> func)
        {
            this.func = func;
        }

        public static Callback<T> Create(Action<T> func)
        {
            Callback<T> callback = new Callback<T>(func);
            registered.Add(callback);
            return callback;
        }

        internal static void Deliver(T result)
        {
            foreach (Callback<T> callback in registered.ToArray())
                callback.func(result);
        }
    }

    public class CallResult<T>
    {
        readonly Action<T, bool> func;
        ulong call;

        CallResult(Action<T, bool> func)
        {
            this.func = func;
        }

        public static CallResult<T> Create(Action<T, bool> func)
        {
            return new CallResult<T>(func);
        }

        /// <summary>Waits for the result of this call; a call still awaited is dropped.</summary>
        public void Set(SteamAPICall_t hAPICall)
        {
            SteamAPI.waiting.Remove(call);
            call = hAPICall.m_SteamAPICall;
            // The handler always gets false for the I/O-failure flag, unlike Steamworks.NET, where
            // that flag is true when the call failed and its result is not valid.
            if (call != 0)
                SteamAPI.waiting[call] = result => { call = 0; func((T)result, false); };
        }

        /// <summary>Whether a call's result is still awaited.</summary>
        public bool IsActive()
        {
            return call != 0 && SteamAPI.waiting.ContainsKey(call);
        }
    }

    public static class SteamAPI
    {
        internal static readonly Dictionary<ulong, Action<object>> waiting = new Dictionary<ulong, Action<object>>();
        internal static event Action resets;
        static readonly List<Action> queued = new List<Action>();
        static ulong lastCall;

        /// <summary>Hands every queued result to its handlers.</summary>
        public static void RunCallbacks()
        {
            Action[] due = queued.ToArray();
            queued.Clear();
            foreach (Action deliver in due)
                deliver();
        }

        internal static void Post<T>(T result)
        {
            queued.Add(() => Callback<T>.Deliver(result));
        }

        internal static SteamAPICall_t Call<T>(T result)
        {
            ulong call = ++lastCall;
            queued.Add(() =>
            {
                Action<object> handler;
                if (waiting.TryGetValue(call, out handler))
                {
                    waiting.Remove(call);
                    handler(result);
                }
            });
            return new SteamAPICall_t(call);
        }

        internal static void Reset()
        {
            queued.Clear();
            waiting.Clear();
            if (resets != null)
                resets();
        }
    }
}
