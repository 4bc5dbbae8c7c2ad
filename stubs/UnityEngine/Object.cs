// Stand-in for the Unity engine's object model (UnityEngine.Object, Component, Behaviour, MonoBehaviour,
// GameObject): names, instance IDs, "destroyed equals null", the component lists, Instantiate/Destroy and
// the MonoBehaviour calls (coroutines, Invoke). EngineHost runs the lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int nextId;
        [NonSerialized] internal int id = ++nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private string objName;

        public virtual string name
        {
            get => objName;
            set => objName = value;
        }

        public int GetInstanceID() => id;

        public override string ToString() => name + " (" + GetType().FullName + ")";

        public override int GetHashCode() => id;

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object x, Object y)
        {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) => !(x == y);

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;

        internal Object CloneAsset()
        {
            Object copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            copy.name = name + "(Clone)";
            return copy;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)EngineHost.Clone(original, null, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)EngineHost.Clone(original, parent, null, Quaternion.identity);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => (T)EngineHost.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => (T)EngineHost.Clone(original, parent, position, rotation);

        // Destroyed at the end of the frame (or after the delay, in scaled time).
        public static void Destroy(Object obj, float t = 0f)
        {
            if (obj is null || obj.destroyed)
                return;
            EngineHost.pendingDestroys.Add((obj, Time.timeAsDouble + t));
        }

        public static void DestroyImmediate(Object obj) => EngineHost.DestroyNow(obj);

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null)
                return;
            if (go.transform.parent != null)
            {
                Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
                return;
            }
            go.scene = 0;
        }

        // The first component of the type on an active object.
        public static Object FindObjectOfType(Type type)
        {
            foreach (GameObject go in EngineHost.objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                            return c;
            return null;
        }
    }

    public class Component : Object
    {
        [NonSerialized] private GameObject go;

        public GameObject gameObject
        {
            get => go;
            internal set => go = value;
        }

        public Transform transform => go != null ? go.transform : null;

        public override string name
        {
            get => go != null ? go.name : base.name;
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public string tag
        {
            get => go.tag;
            set => go.tag = value;
        }

        public bool CompareTag(string tag) => go.tag == tag;
        public T GetComponent<T>() => go.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        private bool on = true;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                    return;
                on = value;
                if (this is MonoBehaviour m)
                    EngineHost.UpdateEnabled(m);
            }
        }

        public bool isActiveAndEnabled => on && gameObject != null && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake called, Start called, OnEnable called (and no OnDisable since), waiting for a deferred Awake.
        [NonSerialized] internal bool awoken, started, onEnabled, pending;

        public Coroutine StartCoroutine(IEnumerator routine) => EngineHost.StartCoroutine(this, routine);

        // These stop the routine only when this behaviour started it, as in Unity.
        public void StopCoroutine(IEnumerator routine) => EngineHost.StopCoroutines(c => c.owner == this && c.routine == routine);
        public void StopCoroutine(Coroutine routine) => EngineHost.StopCoroutines(c => c.owner == this && c == routine);

        public void Invoke(string methodName, float time) => EngineHost.invokes.Add((this, methodName, Time.timeAsDouble + time));

        public static void print(object message) => Debug.Log(message);
    }

    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] private bool active = true;
        // Handle of the scene of a root object: -1 for a prefab or asset, 0 for DontDestroyOnLoad.
        [NonSerialized] internal int scene;

        public Transform transform { get; internal set; }
        /// <summary>
        /// Any string is kept here, unlike Unity, which throws when the tag is not defined in the
        /// project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored here, while Unity accepts only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            scene = EngineHost.newObjectScene;
            transform = rectTransform ? new RectTransform() : new Transform();
            transform.gameObject = this;
            components.Add(transform);
            EngineHost.objects.Add(this);
        }

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy => active && !destroyed && (transform.parent == null ? scene >= 0 : transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (was != activeInHierarchy)
                EngineHost.ActivationChanged(this, !was);
        }

        /// <summary>
        /// An undefined tag simply gives false here, where Unity also logs an error.
        /// </summary>
        public bool CompareTag(string tag) => this.tag == tag;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type) => EngineHost.AddComponent(this, type);

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed)
                    return t;
            // When no component matches, Unity returns null, while this stub first asks
            // EngineHost.MissingComponent, which may return a made component.
            return EngineHost.MissingComponent?.Invoke(this, typeof(T)) is T made ? made : default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed)
                    return c;
            return null;
        }


        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            CollectInChildren(this, includeInactive, found);
            return found.ToArray();
        }

        private static void CollectInChildren<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed)
                    found.Add(t);
            foreach (Transform child in go.transform.children.ToArray())
                CollectInChildren(child.gameObject, includeInactive, found);
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!t.gameObject.activeInHierarchy)
                    continue;
                T found = t.gameObject.GetComponent<T>();
                if (found != null)
                    return found;
            }
            return default;
        }

        // Active objects only, as in Unity; a name with '/' is a path from a parent.
        public static GameObject Find(string name)
        {
            string[] path = name.Trim('/').Split('/');
            foreach (GameObject go in EngineHost.objects)
            {
                if (!go.activeInHierarchy)
                    continue;
                Transform t = go.transform;
                int i = path.Length - 1;
                while (i >= 0 && t != null && t.name == path[i])
                {
                    t = t.parent;
                    i--;
                }
                if (i < 0 && (!name.StartsWith("/") || t == null))
                    return go;
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            GameObject[] found = FindGameObjectsWithTag(tag);
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// An undefined tag gives an empty array here, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag) => EngineHost.objects.FindAll(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }
}
