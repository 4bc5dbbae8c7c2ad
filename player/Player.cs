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
///   press B (mouse button B pressed for one frame) | mousedown B | mouseup B | mouse X Y (a screen point) | point X Y
///   (the screen point over world point X Y; the pointer enters the map object there) | click [NAME] (the active object
///   of that name, or the one under the pointer: the pointer enters it and clicks; A/B is B under A, NAME@N the N-th
///   of the name) | call Type.Method
///   [args] (what a button wired in the scene calls) | type NAME text | set NAME value (a slider, toggle, dropdown or
///   scrollbar) | show [NAME] (what the screen shows) | quit
/// </summary>
public static class Player
{
    static string lastScene = "";

    /// <summary>The object under the pointer: the last one clicked, until the mouse moves.</summary>
    static GameObject hovered;

    /// <summary>Boots into the boot scene (or the show build's, Scenes.ShowBoot) with the saves and settings under dataFolder.</summary>
    public static void Start(string dataFolder, string boot = Scenes.Boot)
    {
        EngineHost.Reset();
        Directory.CreateDirectory(dataFolder);
        EngineHost.PersistentDataPath = Path.GetFullPath(dataFolder);
        EngineHost.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        EngineHost.StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        lastScene = "";
        hovered = null;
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
                case "press": Input.SetMouseButton(int.Parse(words[1]), true); Frames(1); Input.SetMouseButton(int.Parse(words[1]), false); Frames(1); break;
                case "mousedown": Input.SetMouseButton(int.Parse(words[1]), true); Frames(1); break;
                case "mouseup": Input.SetMouseButton(int.Parse(words[1]), false); Frames(1); break;
                case "mouse": Move(new Vector3(Number(words[1]), Number(words[2]), 0)); Frames(1); break;
                case "point": Move(Camera.main.WorldToScreenPoint(new Vector3(Number(words[1]), Number(words[2]), 0))); Frames(1); break;
                case "click": Click(rest.Length == 0 ? hovered : Find(rest)); Frames(1); break;
                case "show": Show(rest); break;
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

    /// <summary>The active object of that name; A/B, the object B under A (at any depth); NAME@N, the N-th of them in the
    /// order of the hierarchy.</summary>
    public static GameObject Find(string name)
    {
        int at = name.LastIndexOf('@');
        string[] path = (at < 0 ? name : name.Substring(0, at)).Trim('/').Split('/');
        var found = at < 0 && path.Length == 1 ? GameObject.Find(name) : Active<Transform>(null).Where(t => IsAt(t, path))
            .Skip(at < 0 ? 0 : int.Parse(name.Substring(at + 1)) - 1).FirstOrDefault()?.gameObject;
        if (found == null)
            Console.WriteLine("[player] no active object named " + name);
        return found;
    }

    static bool IsAt(Transform t, string[] path)
    {
        if (t.name != path[path.Length - 1])
            return false;
        int i = path.Length - 2;
        for (t = t.parent; t != null && i >= 0; t = t.parent)
            if (t.name == path[i])
                i--;
        return i < 0;
    }

    /// <summary>The active objects' components of the type under the root, or in all the scenes, in the order of the hierarchy.</summary>
    static IEnumerable<T> Active<T>(GameObject root)
    {
        // Every root holds an untagged object (the tagged ones are few, and have untagged parts).
        var roots = root != null ? new[] { root } : GameObject.FindGameObjectsWithTag("Untagged").Select(go => go.transform.root.gameObject).Distinct();
        return roots.SelectMany(r => r.GetComponentsInChildren<T>());
    }

    /// <summary>A mouse's pointer events: the object that the pointer leaves gets an exit, the one it reaches an enter.</summary>
    static void Hover(GameObject target)
    {
        if (target == hovered)
            return;
        var data = new PointerEventData(EventSystem.current);
        if (hovered != null && hovered.activeInHierarchy)
            foreach (var handler in Handlers<IPointerExitHandler>(hovered))
                handler.OnPointerExit(data);
        hovered = target;
        if (target != null)
            foreach (var handler in Handlers<IPointerEnterHandler>(target))
                handler.OnPointerEnter(data);
    }

    static IEnumerable<T> Handlers<T>(GameObject target) =>
        target.GetComponentsInChildren<MonoBehaviour>(true).Where(m => m.gameObject == target && m.enabled).OfType<T>().ToArray();

    /// <summary>The mouse moves to the screen point: off the object it was on, onto the map object whose 2D collider is there,
    /// the nearest to the camera (the lowest z) where they overlap, as the event system's 2D raycaster sorts them.</summary>
    public static void Move(Vector3 screen)
    {
        Input.mousePosition = screen;
        var hits = Camera.main == null ? new RaycastHit2D[0] : Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(screen), Vector2.zero);
        Hover(hits.Length > 0 ? hits.OrderBy(h => h.collider.transform.position.z).First().collider.gameObject : null);
    }

    /// <summary>What a click on the object does: the pointer enters it, then a button's or toggle's click, else its click handlers.</summary>
    public static void Click(GameObject target)
    {
        if (target == null || !target.activeInHierarchy)
            return;
        Hover(target);
        var data = new PointerEventData(EventSystem.current);
        // The event system logs what a handler throws and goes on, as the engine does.
        foreach (var handler in Handlers<IPointerClickHandler>(target))
            EngineHost.Guard(() => handler.OnPointerClick(data));
    }

    /// <summary>Prints what the screen shows under the object (or everywhere): the texts, input fields, toggles, sliders and dropdowns that are active.</summary>
    public static void Show(string name)
    {
        var root = name.Length == 0 ? null : Find(name);
        if (name.Length > 0 && root == null)
            return;
        foreach (var c in Active<Behaviour>(root).Where(b => b.enabled))
        {
            string shown = c switch
            {
                Text text => text.text,
                // A dropdown's caption is shown as the dropdown's.
                TMP_Text text => (text.transform.parent?.gameObject.GetComponent(typeof(TMP_Dropdown)) as TMP_Dropdown)?.captionText == text ? null : text.text,
                TMP_InputField field => field.text,
                Toggle toggle => toggle.isOn ? "on" : "off",
                Slider slider => slider.value.ToString(CultureInfo.InvariantCulture),
                TMP_Dropdown dropdown => dropdown.options.Count > dropdown.value ? dropdown.options[dropdown.value].text : null,
                _ => null
            };
            if (!string.IsNullOrEmpty(shown))
                Console.WriteLine("[show] " + c.name + ": " + shown.Replace("\n", " | "));
        }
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
        if (target.GetComponent(typeof(Slider)) is Slider slider)
            slider.value = Number(value);
        else if (target.GetComponent(typeof(Toggle)) is Toggle toggle)
            toggle.isOn = value == "on" || value == "true" || value == "1";
        else if (target.GetComponent(typeof(TMP_Dropdown)) is TMP_Dropdown dropdown)
            dropdown.value = int.Parse(value);
        else if (target.GetComponent(typeof(Scrollbar)) is Scrollbar bar)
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
