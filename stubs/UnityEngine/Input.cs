// Stand-in for the Unity engine's Input: a state that the host and the tests set through the stand-in-only
// setters below (SetKey, SetMouseButton, SetAxis, mousePosition). Down flags hold until the end of the
// next frame that EngineHost runs.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        private static readonly HashSet<int> mouseHeld = new HashSet<int>(), mouseDown = new HashSet<int>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButton(int button) => mouseHeld.Contains(button);
        public static bool GetMouseButtonDown(int button) => mouseDown.Contains(button);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool anyKey => held.Count > 0 || mouseHeld.Count > 0;
        public static bool anyKeyDown => down.Count > 0 || mouseDown.Count > 0;

        // Stand-in only: presses or releases a key.
        public static void SetKey(KeyCode key, bool pressed) => Set(held, down, key, pressed);

        // Stand-in only: presses or releases a mouse button (0 left, 1 right, 2 middle).
        public static void SetMouseButton(int button, bool pressed) => Set(mouseHeld, mouseDown, button, pressed);

        // Stand-in only: sets the value GetAxis returns for the named axis until it is set again.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        private static void Set<T>(HashSet<T> heldSet, HashSet<T> downSet, T key, bool pressed)
        {
            if (pressed && heldSet.Add(key))
                downSet.Add(key);
            else if (!pressed)
                heldSet.Remove(key);
        }

        internal static void EndFrame()
        {
            down.Clear();
            mouseDown.Clear();
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mouseHeld.Clear();
            axes.Clear();
            mousePosition = Vector3.zero;
        }
    }
}
