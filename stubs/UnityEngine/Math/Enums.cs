// Stand-in for the Unity engine's enums and small setting types used by the game: KeyCode,
// Resolution, FullScreenMode, RenderMode and TextureFormat.
namespace UnityEngine
{
    /// <summary>
    /// Keyboard keys. The settings panel scans all of them, in this order, to catch a key to bind.
    /// </summary>
    public enum KeyCode
    {
        None,
        Backspace, Tab, Return, Escape, Space, Delete, Insert, Home, End, PageUp, PageDown,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Comma, Minus, Period, Slash, Semicolon, Equals, LeftBracket, Backslash, RightBracket, BackQuote, Quote,
        CapsLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt
    }

    public struct Resolution
    {
        public int width;
        public int height;
    }

    public enum FullScreenMode
    {
        FullScreenWindow,
        Windowed
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public enum TextureFormat
    {
        ARGB32
    }
}
