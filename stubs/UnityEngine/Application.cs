// Stand-in for the Unity engine's Application, Debug, Gizmos, Screen, Cursor, QualitySettings,
// RenderSettings and PlayerPrefs: the folders come from EngineHost, logs go to standard output, the
// settings keep the values set on them, and PlayerPrefs are kept in a file in the persistent folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath => EngineHost.PersistentDataPath;
        public static string streamingAssetsPath => EngineHost.StreamingAssetsPath;
        public static string loadedLevelName => EngineHost.sceneName;
        public static int targetFrameRate { get; set; } = -1;

        // Records the address for the host and logs it; nothing is opened.
        public static void OpenURL(string url)
        {
            EngineHost.OpenedUrls.Add(url);
            Debug.Log("OpenURL: " + url);
        }

        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Debug
    {
        // The start runs as a release player.
        public static bool isDebugBuild => false;
        public static void Log(object message) => Console.Out.WriteLine(message ?? "Null");
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + (message ?? "Null"));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + (message ?? "Null"));
    }

    // Draws nothing.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static Resolution currentResolution => new Resolution { width = width, height = height };

        /// <summary>
        /// A fixed list, where Unity lists the modes the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 },
            new Resolution { width = 1920, height = 1080 }, new Resolution { width = 2560, height = 1440 }
        };

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode)
        {
            // The size changes at once, where Unity applies a new resolution when the current
            // frame ends.
            Screen.width = width;
            Screen.height = height;
            fullScreenMode = fullscreenMode;
        }

        internal static void Reset() => SetResolution(1920, 1080, FullScreenMode.FullScreenWindow);
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }

        public static int GetQualityLevel() => 0;
    }

    public sealed class RenderSettings : Object
    {
        public static Color ambientLight { get; set; } = Color.white;
        public static float ambientIntensity { get; set; } = 1f;
    }

    public static class PlayerPrefs
    {
        internal static string loadedFrom;
        private static Dictionary<string, int> ints = new Dictionary<string, int>();

        private static string FilePath => Path.Combine(EngineHost.PersistentDataPath, "PlayerPrefs.json");

        public static int GetInt(string key, int defaultValue = 0)
        {
            Load();
            return ints.TryGetValue(key, out int value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Load();
            ints[key] = value;
            Directory.CreateDirectory(EngineHost.PersistentDataPath);
            // Every SetInt writes the whole file at once, where Unity keeps changes in memory
            // until PlayerPrefs.Save or quitting.
            File.WriteAllText(FilePath, JsonSerializer.Serialize(ints));
        }

        private static void Load()
        {
            if (loadedFrom == FilePath)
                return;
            loadedFrom = FilePath;
            ints = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath)) : new Dictionary<string, int>();
        }
    }
}
