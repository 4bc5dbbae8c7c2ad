using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Fills what a scene's inspector would have set: each serialized field of a game component that is still unset
/// gets that scene's component of its type (made in the scene when it has none), a blank placeholder for an engine
/// object, an empty array or list, or a new serializable object. A component's panel (its field "panel", or the one that
/// Panels names) holds its controls (or a form of its own that Within names holds them) and starts closed, as the code opens it.
/// </summary>
public static class SceneFiller
{
    static readonly Assembly game = typeof(MainMenuManager).Assembly;

    /// <summary>Lists and arrays that a scene holds with a fixed number of entries ("Type.field"), made as placeholders.</summary>
    public static readonly Dictionary<string, int> Sizes = new Dictionary<string, int>();

    /// <summary>Fields that the scene leaves unset ("Type.field"), for the code sets them at run time.</summary>
    public static readonly HashSet<string> Unset = new HashSet<string>();

    /// <summary>Game component types that the scenes hold only in prefabs (units, towers, sites): a scene's field of one is set at run time.</summary>
    public static readonly HashSet<Type> Prefabs = new HashSet<Type>();

    /// <summary>Controls that a scene keeps outside their component's panel ("Type.field"), as the button that opens it.</summary>
    public static readonly HashSet<string> Outside = new HashSet<string> { "SocialPanel.socialButton" };

    /// <summary>A component's panel under another name than "panel" ("Type.field"): the object (or the component's) that the code shows.</summary>
    public static readonly HashSet<string> Panels = new HashSet<string>();

    /// <summary>Controls that a scene keeps in another panel of their component ("Type.field" to that panel's "Type.field", a field
    /// before theirs): a form of its own beside the component's panel, which starts closed too until the code opens it.</summary>
    public static readonly Dictionary<string, string> Within = new Dictionary<string, string>();

    static readonly HashSet<GameObject> placeholders = new HashSet<GameObject>();

    /// <summary>A placeholder stands for a scene object whose engine components are unknown: it has each one the code asks for.</summary>
    public static Component MissingComponent(GameObject go, Type type)
    {
        if (!placeholders.Contains(go) || type.Assembly == game || type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type))
            return null;
        if (typeof(UnityEngine.UI.Selectable).IsAssignableFrom(type) && go.GetComponent<UnityEngine.UI.Image>() == null)
            go.AddComponent<UnityEngine.UI.Image>();
        return go.AddComponent(type);
    }

    public static void Fill(IList<GameObject> roots)
    {
        placeholders.RemoveWhere(go => go == null);
        var queue = new Queue<MonoBehaviour>(roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)));
        var seen = new HashSet<MonoBehaviour>();
        while (queue.Count > 0)
        {
            var component = queue.Dequeue();
            if (component == null || !seen.Add(component))
                continue;
            FillObject(component, component.gameObject, queue, 0);
        }
    }

    static GameObject prefab;

    /// <summary>Fills a prefab as a scene is filled, but its references to game components stay within it, else unset.</summary>
    public static void FillPrefab(GameObject root)
    {
        var outer = prefab;
        prefab = root;
        try
        {
            Fill(new[] { root });
        }
        finally
        {
            prefab = outer;
        }
    }

    static IEnumerable<FieldInfo> SerializedFields(Type type)
    {
        for (var t = type; t != null && t.Assembly == game; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(HideInInspector)))
                    yield return f;
    }

    static void FillObject(object target, GameObject owner, Queue<MonoBehaviour> queue, int depth)
    {
        // A component's panel (its field "panel", or the one that Panels names) holds the component's controls, so that closing it hides them.
        // The scene's own controls beside the panel go into it when the panel is a placeholder, which starts closed
        // (the code opens it).
        var panelField = target is MonoBehaviour ? SerializedFields(target.GetType()).FirstOrDefault(f => f.Name == "panel" && f.FieldType == typeof(GameObject)
            || Panels.Contains(f.DeclaringType.Name + "." + f.Name)) : null;
        bool madePanel = panelField != null && panelField.GetValue(target) as UnityEngine.Object == null;
        if (madePanel)
        {
            panelField.SetValue(target, Make(panelField.FieldType, panelField.Name, owner, queue, depth));
            Shown(panelField.GetValue(target)).SetActive(false);
        }
        var panel = Shown(panelField?.GetValue(target));
        var forms = new Dictionary<string, GameObject>();
        foreach (var field in SerializedFields(target.GetType()))
        {
            var value = field.GetValue(target);
            string key = field.DeclaringType.Name + "." + field.Name;
            bool form = Within.ContainsValue(key);
            // Its animators stay beside it: the one that brings it on the screen is not disabled with it.
            bool inside = panel != null && field != panelField && !Outside.Contains(key) && !form && field.FieldType != typeof(Animator);
            if (madePanel && inside && Shown(value) is GameObject control && control != null
                && control.transform.parent == owner.transform && value.GetType().Assembly != game)
                control.transform.SetParent(panel.transform, false);
            if (value is UnityEngine.Object o ? o != null : value != null)
            {
                if (value is not UnityEngine.Object && value is not string && field.FieldType.IsClass && IsSerializable(field.FieldType) && depth < 4)
                    FillObject(value, owner, queue, depth + 1);
                continue;
            }
            if (Unset.Contains(field.DeclaringType.Name + "." + field.Name))
                continue;
            Sizes.TryGetValue(field.DeclaringType.Name + "." + field.Name, out int size);
            var made = Make(field.FieldType, field.Name, Within.TryGetValue(key, out string within) ? forms[within] : inside ? panel : owner, queue, depth, size);
            if (made != null)
                field.SetValue(target, made);
            if (form)
                (forms[key] = Shown(made)).SetActive(false);
        }
    }

    /// <summary>The object of a scene reference: the object itself, or a component's.</summary>
    static GameObject Shown(object value) => value as GameObject ?? (value as Component)?.gameObject;

    static bool IsSerializable(Type type) => type.Assembly == game && type.IsSerializable && !typeof(UnityEngine.Object).IsAssignableFrom(type);

    static object Make(Type type, string name, GameObject owner, Queue<MonoBehaviour> queue, int depth, int size = 0)
    {
        if (type == typeof(string))
            return "";
        if (type.IsArray && type.GetArrayRank() > 1)
            return null; // not serialized
        if (type.IsArray || type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
        {
            var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var items = Array.CreateInstance(element, size);
            // Each entry of a list of game components is an object of its own, in the owner's panel.
            bool entries = prefab == null && typeof(MonoBehaviour).IsAssignableFrom(element) && element.Assembly == game && !element.IsAbstract && !Prefabs.Contains(element);
            for (int i = 0; i < size; i++)
            {
                var item = entries ? Element(name + "_" + i, owner).AddComponent(element) : Make(element, name + "_" + i, owner, queue, depth);
                if (entries)
                    queue.Enqueue((MonoBehaviour)item);
                items.SetValue(item, i);
            }
            return type.IsArray ? items : Activator.CreateInstance(type, items);
        }
        if (type == typeof(GameObject))
            return Element(name, owner);
        if (typeof(MonoBehaviour).IsAssignableFrom(type) && type.Assembly == game)
        {
            if (type.IsAbstract)
                return null;
            if (prefab != null)
                return prefab.GetComponentsInChildren<MonoBehaviour>(true).FirstOrDefault(type.IsInstanceOfType);
            if (Prefabs.Contains(type))
                return null;
            var found = UnityEngine.Object.FindObjectOfType(type);
            if (found != null)
                return found;
            var go = new GameObject(type.Name);
            // A singleton (a static field of its own type) stays a root object, as it may be kept across scenes;
            // the rest are made under a canvas and a panel, where a scene keeps its UI, since the code reaches up to both.
            if (!type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Any(f => f.FieldType == type))
            {
                var canvas = new GameObject(type.Name + "Canvas");
                canvas.AddComponent<Canvas>();
                placeholders.Add(canvas);
                go.AddComponent<RectTransform>();
                go.transform.SetParent(Placeholder(type.Name + "Panel", canvas).transform, false);
            }
            var made = (MonoBehaviour)go.AddComponent(type);
            queue.Enqueue(made);
            return made;
        }
        if (type == typeof(Transform))
            return Element(name, owner).transform;
        if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            return MissingComponent(Element(name, owner), type);
        if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            return ScriptableObject.CreateInstance(type);
        if (typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var asset = (UnityEngine.Object)Activator.CreateInstance(type);
            asset.name = name;
            return asset;
        }
        if (IsSerializable(type) && type.IsClass && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null && depth < 4)
        {
            var made = Activator.CreateInstance(type);
            FillObject(made, owner, queue, depth + 1);
            return made;
        }
        return null;
    }

    /// <summary>A scene element the code refers to sits in a frame of its own (a label in its button, an icon in its slot), which code reaches through its parent.</summary>
    static GameObject Element(string name, GameObject owner) => Placeholder(name, Placeholder(name + "Frame", owner));

    static GameObject Placeholder(string name, GameObject owner)
    {
        var placeholder = new GameObject(name);
        placeholder.AddComponent<RectTransform>();
        placeholder.transform.SetParent(owner.transform, false);
        placeholders.Add(placeholder);
        return placeholder;
    }
}
