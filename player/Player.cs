using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The engine's part: boots the game in the boot scene, runs frames and feeds the player's input from a script.
/// Script lines (one command each, '#' starts a comment):
///   wait N | seconds S | scene NAME (waits until it is active) | key K (pressed for one frame) | hold K | release K
///   mouse X Y | click NAME (the active object of that name, as a click on it) | call Type.Method [args] (what a button
///   wired in the scene calls) | type NAME text | set NAME value (a slider, toggle, dropdown or scrollbar) | quit
/// </summary>
public static class Player
{
    static string lastScene = "";

    /// <summary>Boots into the boot scene (or the show build's, Scenes.ShowBoot) with the saves and settings under dataFolder.</summary>
    public static void Start(string dataFolder, string boot = Scenes.Boot)
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dataFolder);
        EngineHost.PersistentDataPath = Path.GetFullPath(dataFolder);
        EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        lastScene = "";
        Scenes.Register();
        EngineHost.LoadScene(boot);
        ReportScene();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Frame();
            ReportScene();
        }
    }

    static void ReportScene()
    {
        string name = SceneManager.GetActiveScene().name;
        if (name != lastScene)
            Console.WriteLine("[scene] " + (lastScene = name));
    }

    /// <summary>Runs the frames until the scene is active; false when it isn't after a minute of frames.</summary>
    public static bool WaitForScene(string name)
    {
        for (int i = 0; i < 3600 && SceneManager.GetActiveScene().name != name && !EngineHost.QuitRequested; i++)
            Frames(1);
        return SceneManager.GetActiveScene().name == name;
    }

    public static void Run(IEnumerable<string> script)
    {
        foreach (string raw in script)
        {
            string line = raw.Split('#')[0].Trim();
            if (line.Length == 0)
                continue;
            if (EngineHost.QuitRequested)
                break;
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "wait": Frames(int.Parse(words[1])); break;
                case "seconds": Frames((int)Math.Ceiling(float.Parse(words[1], CultureInfo.InvariantCulture) * 60)); break;
                case "scene": if (!WaitForScene(words[1])) Console.WriteLine("[player] scene " + words[1] + " was not reached"); break;
                case "key": Input.SetKey(Key(words[1]), true); Frames(1); Input.SetKey(Key(words[1]), false); Frames(1); break;
                case "hold": Input.SetKey(Key(words[1]), true); Frames(1); break;
                case "release": Input.SetKey(Key(words[1]), false); Frames(1); break;
                case "mouse": Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0); Frames(1); break;
                case "click": Click(Find(rest)); Frames(1); break;
                case "call": Call(words[1], words.Skip(2).ToArray()); Frames(1); break;
                case "type": Type(Find(words[1]), rest.Substring(words[1].Length).Trim()); Frames(1); break;
                case "set": Set(Find(words[1]), words[2]); Frames(1); break;
                case "quit": EngineHost.QuitRequested = true; break;
                default: Console.WriteLine("[player] unknown command: " + line); break;
            }
        }
    }

    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);

    /// <summary>The active object of that name.</summary>
    public static GameObject Find(string name)
    {
        var found = GameObject.Find(name);
        if (found == null)
            Console.WriteLine("[player] no active object named " + name);
        return found;
    }

    /// <summary>What a click on the object does: a button's or toggle's click, else its click handlers.</summary>
    public static void Click(GameObject target)
    {
        if (target == null)
            return;
        var data = new PointerEventData(EventSystem.current);
        foreach (var handler in target.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.gameObject == target).OfType<IPointerClickHandler>())
            handler.OnPointerClick(data);
    }

    public static void Type(GameObject target, string text)
    {
        if (target == null)
            return;
        if (target.GetComponent<TMP_InputField>() is TMP_InputField field)
            field.text = text;
    }

    public static void Set(GameObject target, string value)
    {
        if (target == null)
            return;
        if (target.GetComponent<Slider>() is Slider slider)
            slider.value = Number(value);
        else if (target.GetComponent<Toggle>() is Toggle toggle)
            toggle.isOn = value == "on" || value == "true" || value == "1";
        else if (target.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown)
            dropdown.value = int.Parse(value);
        else if (target.GetComponent<Scrollbar>() is Scrollbar bar)
            bar.value = Number(value);
    }

    /// <summary>Calls a method of the scene's component of that type, as a button wired to it in the scene does.</summary>
    public static object Call(string typeAndMethod, params string[] args)
    {
        int dot = typeAndMethod.LastIndexOf('.');
        var type = typeof(MainMenuManager).Assembly.GetType(typeAndMethod.Substring(0, dot));
        var target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        var method = type?.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == typeAndMethod.Substring(dot + 1) && m.GetParameters().Length == args.Length);
        if (method == null || (target == null && !method.IsStatic))
        {
            Console.WriteLine("[player] nothing to call for " + typeAndMethod);
            return null;
        }
        var values = method.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i])
            : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        return method.Invoke(method.IsStatic ? null : target, values);
    }
}
