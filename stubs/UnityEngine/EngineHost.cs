// Stand-in only (no Unity counterpart): the host side of the Unity engine stand-in. The start program and
// the tests set the folders, register the scene builders and the asset hooks here, and drive the frames.
// It also holds the engine's run-time state: objects, lifecycle calls, coroutines, Invoke, destroys and
// scene loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class EngineHost
    {
        /// <summary>Folder returned by Application.persistentDataPath; PlayerPrefs are kept there too.</summary>
        public static string PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin");
        /// <summary>Folder returned by Application.streamingAssetsPath.</summary>
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        /// <summary>Folder that Resources.Load reads files from.</summary>
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        /// <summary>Registered scene names, in registration (build index) order.</summary>
        public static readonly List<string> SceneNames = new List<string>();
        /// <summary>Called with the new scene's root objects after its builder ran and before the deferred Awake calls.</summary>
        public static Action<IList<GameObject>> SceneBuilt;
        /// <summary>Asked first by Resources.Load(path, type); a null answer falls back to files and placeholders.</summary>
        public static Func<string, Type, Object> ResourceProvider;
        /// <summary>Gives the asset named (bundle file path, asset name, type) of an AssetBundle; unset or null means a blank placeholder.</summary>
        public static Func<string, string, Type, Object> BundleAsset;
        /// <summary>Gives the asset names in the AssetBundle at a file path (for LoadAllAssetsAsync).</summary>
        public static Func<string, string[]> BundleAssetNames;
        /// <summary>Asked by GetComponent&lt;T&gt; when the object has no such component (a scene's placeholder object may make it).</summary>
        public static Func<GameObject, Type, Component> MissingComponent;
        /// <summary>The seed that Reset gives Random: a fixed one makes a run repeat itself; null (the default) draws a new one.</summary>
        public static int? RandomSeed;
        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested;
        /// <summary>Addresses passed to Application.OpenURL, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        /// <summary>Exceptions thrown by game code inside engine calls (logged and swallowed, as Unity does).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(Object obj, double due)> pendingDestroys = new List<(Object, double)>();
        internal static readonly List<(MonoBehaviour owner, string method, double due)> invokes = new List<(MonoBehaviour, string, double)>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        private static int deferDepth, prefabDepth, lastHandle = 1;
        private static string pendingLoad;
        private static AsyncOperation pendingLoadOp;
        internal static string sceneName = "";
        internal static int sceneHandle = 1;

        internal static int newObjectScene => prefabDepth > 0 ? -1 : sceneHandle;

        /// <summary>Registers the code that builds a scene (adds the name to SceneNames if new).</summary>
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
            if (!SceneNames.Contains(name))
                SceneNames.Add(name);
        }

        /// <summary>A new GameObject that belongs to no scene (a prefab): its components never run; Instantiate copies it.</summary>
        public static GameObject CreatePrefab(string name, Transform parent = null)
        {
            prefabDepth++;
            try
            {
                GameObject go = new GameObject(name);
                if (parent != null)
                    go.transform.SetParent(parent, false);
                return go;
            }
            finally
            {
                prefabDepth--;
            }
        }

        /// <summary>Runs one frame: time, fixed steps (FixedUpdate, triggers), Start, Update, coroutines, Invoke, LateUpdate, end of frame, destroys, scene load.</summary>
        public static void Frame(float deltaTime = 1f / 60f)
        {
            try
            {
                Time.BeginFrame(deltaTime);
                RunStarts();
                while (Time.NextFixedStep())
                {
                    Time.inFixed = true;
                    SendAll("FixedUpdate");
                    Collider.Step();
                    ResumeCoroutines(2);
                    Time.inFixed = false;
                }
                RunStarts();
                SendAll("Update");
                Video.VideoPlayer.EndVideos();
                ResumeCoroutines(1);
                RunInvokes();
                SendAll("LateUpdate");
                ResumeCoroutines(3);
                RunDestroys();
                if (pendingLoad != null)
                {
                    string name = pendingLoad;
                    AsyncOperation op = pendingLoadOp;
                    pendingLoad = null;
                    pendingLoadOp = null;
                    LoadNow(name);
                    op?.Finish();
                }
                objects.RemoveAll(go => go.destroyed);
                behaviours.RemoveAll(m => m.destroyed);
                coroutines.RemoveAll(c => c.done);
            }
            finally
            {
                Time.inFixed = false;
                Input.EndFrame();
            }
        }

        /// <summary>Runs the given number of frames.</summary>
        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
                Frame(deltaTime);
        }

        /// <summary>Runs frames until the given unscaled time has passed.</summary>
        public static void RunSeconds(float seconds, float deltaTime = 1f / 60f) => Run((int)Math.Ceiling(seconds / deltaTime - 1e-4), deltaTime);

        /// <summary>Sends OnApplicationFocus(hasFocus) to the active MonoBehaviours.</summary>
        public static void SetFocus(bool hasFocus)
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (!m.destroyed && m.gameObject.activeInHierarchy)
                    Send(m, "OnApplicationFocus", hasFocus);
        }

        /// <summary>Drops every object, the scene state, coroutines, Invoke calls, Time, Input, Screen and the request records.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                    c.destroyed = true;
            }
            objects.Clear();
            behaviours.Clear();
            pendingDestroys.Clear();
            invokes.Clear();
            coroutines.Clear();
            pendingAwake.Clear();
            deferDepth = prefabDepth = 0;
            pendingLoad = null;
            pendingLoadOp = null;
            sceneName = "";
            sceneHandle = ++lastHandle;
            Time.Reset();
            Random.Seed(RandomSeed);
            Input.Reset();
            Screen.Reset();
            Collider.Reset();
            Camera.all.Clear();
            Video.VideoPlayer.Reset();
            Resources.cache.Clear();
            PlayerPrefs.loadedFrom = null;
            QuitRequested = false;
            OpenedUrls.Clear();
            Exceptions.Clear();
        }

        // ---- scenes ----

        // Game code's loads happen at the end of the frame.
        internal static void RequestLoad(string name, AsyncOperation op)
        {
            pendingLoad = name;
            pendingLoadOp = op;
        }

        /// <summary>Loads a scene at once (for the start program): ends the old scene's objects, runs the builder, then SceneBuilt and the deferred Awake/OnEnable calls.</summary>
        public static void LoadScene(string name) => LoadNow(name);

        private static void LoadNow(string name)
        {
            builders.TryGetValue(name, out Action build);
            if (build == null)
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            // An unknown name only logs the error here and still goes on: the old scene's root
            // objects are destroyed and an empty scene takes its place. Unity's
            // SceneManager.LoadScene instead logs the error and leaves the current scene loaded.
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent == null && go.scene == sceneHandle)
                    DestroyNow(go);
            sceneName = name;
            sceneHandle = ++lastHandle;
            Time.levelStart = Time.now;
            deferDepth++;
            try
            {
                build?.Invoke();
                SceneBuilt?.Invoke(objects.FindAll(go => !go.destroyed && go.transform.parent == null && go.scene == sceneHandle));
            }
            catch (Exception e)
            {
                Report(e);
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
                FlushAwake();
        }

        // ---- components and lifecycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(go.transform is RectTransform))
                    ToRectTransform(go);
                return go.transform;
            }
            foreach (Attribute attr in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (FieldInfo f in attr.GetType().GetFields())
                    if (f.GetValue(attr) is Type required && !required.IsAbstract && go.GetComponent(required) == null)
                        AddComponent(go, required);
            Component c = (Component)Activator.CreateInstance(type, true);
            Register(go, c);
            if (c is MonoBehaviour m)
                Wake(m);
            return c;
        }

        private static void Register(GameObject go, Component c)
        {
            c.gameObject = go;
            go.components.Add(c);
            if (c is MonoBehaviour m)
                behaviours.Add(m);
        }

        private static void ToRectTransform(GameObject go)
        {
            Transform old = go.transform;
            RectTransform rt = new RectTransform { gameObject = go, parentT = old.parentT, children = old.children, localPos = old.localPos, localRot = old.localRot, localScl = old.localScl };
            if (old.parentT != null)
                old.parentT.children[old.parentT.children.IndexOf(old)] = rt;
            foreach (Transform child in rt.children)
                child.parentT = rt;
            go.components[go.components.IndexOf(old)] = rt;
            go.transform = rt;
            old.destroyed = true;
        }

        private static void Wake(MonoBehaviour m)
        {
            if (m.destroyed || m.awoken)
                return;
            if (deferDepth > 0)
            {
                if (!m.pending)
                {
                    m.pending = true;
                    pendingAwake.Add(m);
                }
                return;
            }
            if (!m.gameObject.activeInHierarchy)
                return;
            m.awoken = true;
            Send(m, "Awake");
            UpdateEnabled(m);
        }

        private static void FlushAwake()
        {
            while (pendingAwake.Count > 0)
            {
                MonoBehaviour[] list = pendingAwake.ToArray();
                pendingAwake.Clear();
                foreach (MonoBehaviour m in list)
                {
                    m.pending = false;
                    Wake(m);
                }
            }
        }

        // Calls OnEnable or OnDisable when the behaviour's enabled-and-active state changed.
        internal static void UpdateEnabled(MonoBehaviour m)
        {
            if (!m.awoken || m.destroyed)
                return;
            bool on = m.enabled && m.gameObject.activeInHierarchy;
            if (on == m.onEnabled)
                return;
            m.onEnabled = on;
            Send(m, on ? "OnEnable" : "OnDisable");
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                // Every ParticleSystem on an object that becomes active is started here. In Unity,
                // a system starts on activation only when its Play On Awake setting is on.
                if (nowActive && c is ParticleSystem particles)
                    particles.Play();
                if (nowActive && c is Animator animator)
                    animator.parameters.Clear();
                if (!(c is MonoBehaviour m))
                    continue;
                if (nowActive && !m.awoken)
                    Wake(m);
                else
                    UpdateEnabled(m);
                if (!nowActive)
                    StopCoroutines(co => co.owner == m);
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf)
                    ActivationChanged(child.gameObject, nowActive);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
                return;
            if (obj is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + obj.name + "'.");
                return;
            }
            List<Component> dying = new List<Component>();
            GameObject go = obj as GameObject;
            if (go != null)
                CollectTree(go, dying);
            else if (obj is Component comp)
                dying.Add(comp);
            foreach (Component c in dying)
                if (c is MonoBehaviour m && m.onEnabled)
                {
                    m.onEnabled = false;
                    Send(m, "OnDisable");
                }
            foreach (Component c in dying)
                if (c is MonoBehaviour m && m.awoken)
                    Send(m, "OnDestroy");
            foreach (Component c in dying)
            {
                c.destroyed = true;
                c.gameObject.destroyed |= go != null;
                if (go == null)
                    c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
            if (go != null)
                go.transform.parentT?.children.Remove(go.transform);
            StopCoroutines(co => co.owner.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
        }

        private static void CollectTree(GameObject go, List<Component> into)
        {
            into.AddRange(go.components);
            foreach (Transform child in go.transform.children)
                CollectTree(child.gameObject, into);
        }

        private static void RunDestroys()
        {
            double now = Time.timeAsDouble + 1e-9;
            List<(Object obj, double due)> due = pendingDestroys.FindAll(d => d.due <= now);
            pendingDestroys.RemoveAll(d => d.due <= now);
            foreach ((Object obj, double _) in due)
                DestroyNow(obj);
        }

        // ---- messages ----

        // The method of that name on the type or its bases (public or not), preferring the given parameter count.
        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out MethodInfo found))
                return found;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (m.Name == name && !m.IsGenericMethod && (m.GetParameters().Length == argCount || (found == null && m.GetParameters().Length == 0)))
                        found = m;
            methods[(type, name, argCount)] = found;
            return found;
        }

        internal static object Send(MonoBehaviour m, string message, params object[] args)
        {
            MethodInfo method = FindMethod(m.GetType(), message, args.Length);
            if (method == null)
                return null;
            try
            {
                return method.Invoke(m, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
                return null;
            }
        }

        // Runs game code the way the engine does: an exception is logged and swallowed.
        public static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            string[] frames = (e.StackTrace ?? "").Split(Environment.NewLine);
            Console.Out.WriteLine(e.GetType().FullName + ": " + e.Message + Environment.NewLine + string.Join(Environment.NewLine, Array.FindAll(frames, f => !f.Contains(" System.Reflection.") && !f.Contains("InvokeStub_"))));
        }

        private static void SendAll(string message)
        {
            foreach (MonoBehaviour m in behaviours.ToArray())
                if (m.started && !m.destroyed && m.isActiveAndEnabled)
                    Send(m, message);
        }

        private static void RunStarts()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (MonoBehaviour m in behaviours.ToArray())
                {
                    if (m.started || !m.awoken || m.destroyed || !m.isActiveAndEnabled)
                        continue;
                    m.started = any = true;
                    if (Send(m, "Start") is IEnumerator routine)
                        StartCoroutine(m, routine);
                }
            }
        }

        private static void RunInvokes()
        {
            foreach ((MonoBehaviour owner, string method, double due) i in invokes.ToArray())
            {
                if (Time.timeAsDouble < i.due || !invokes.Remove(i))
                    continue;
                MethodInfo method = FindMethod(i.owner.GetType(), i.method, 0);
                if (method == null)
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else
                {
                    try
                    {
                        method.Invoke(i.owner, null);
                    }
                    catch (TargetInvocationException e)
                    {
                        Report(e.InnerException);
                    }
                }
            }
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine co in coroutines)
                if (match(co))
                    co.done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested.
        private static void Step(Coroutine co)
        {
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Report(e);
                    co.done = true;
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    co.done = co.stack.Count == 0;
                    if (co.done)
                        foreach (Coroutine waiting in coroutines.ToArray())
                            if (!waiting.done && waiting.wait == co && waiting.frame < Time.frameCount)
                                Step(waiting);
                    continue;
                }
                object wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.wait = wait;
                co.frame = Time.frameCount;
                if (wait is WaitForSeconds seconds)
                    co.until = Time.timeAsDouble + seconds.seconds;
                return;
            }
        }

        // phase 1: after Update, 2: after a fixed step, 3: end of frame.
        private static void ResumeCoroutines(int phase)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    continue;
                }
                bool ready;
                switch (co.wait)
                {
                    case WaitForEndOfFrame _:
                        ready = phase == 3;
                        break;
                    case WaitForFixedUpdate _:
                        ready = phase == 2;
                        break;
                    default:
                        ready = phase == 1 && co.frame < Time.frameCount && Ready(co);
                        break;
                }
                if (ready)
                    Step(co);
            }
        }

        private static bool Ready(Coroutine co)
        {
            switch (co.wait)
            {
                case WaitForSeconds _:
                    return Time.timeAsDouble >= co.until;
                case AsyncOperation op:
                    return op.isDone;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, Vector3? position, Quaternion rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
                return original.CloneAsset();
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            deferDepth++;
            try
            {
                GameObject copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                Transform t = copy.transform;
                if (source.transform.parent != null)
                {
                    t.localPos = source.transform.position;
                    t.localRot = source.transform.rotation;
                    t.localScl = source.transform.lossyScale;
                }
                foreach (KeyValuePair<Object, Object> pair in map)
                    if (pair.Key is Component from)
                        CopyFields(from, pair.Value, map, 0);
                if (position.HasValue)
                {
                    t.SetParent(parent, false);
                    t.position = position.Value;
                    t.rotation = rotation;
                }
                else if (parent != null)
                    t.SetParent(parent, false);
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth == 0)
                FlushAwake();
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, source.transform is RectTransform);
            go.tag = source.tag;
            go.layer = source.layer;
            go.SetActive(source.activeSelf);
            map[source] = go;
            map[source.transform] = go.transform;
            Transform t = go.transform, from = source.transform;
            t.localPos = from.localPos;
            t.localRot = from.localRot;
            t.localScl = from.localScl;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                Register(go, n);
                map[c] = n;
                if (n is MonoBehaviour m)
                    Wake(m);
            }
            foreach (Transform child in from.children)
                CopyTree(child.gameObject, map).transform.SetParent(t, false);
            return go;
        }

        // Copies the fields Unity would serialize (all fields of engine types), remapping references into the copy.
        private static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType()))
                if (TryCopy(f.GetValue(from), map, depth, f.DeclaringType.Assembly == typeof(Object).Assembly, out object value))
                    f.SetValue(to, value);
        }

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out FieldInfo[] fields))
                return fields;
            List<FieldInfo> list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (!f.IsNotSerialized && !f.IsInitOnly && (t.Assembly == typeof(Object).Assembly || f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
                        list.Add(f);
            return serializedFields[type] = list.ToArray();
        }

        private static bool TryCopy(object value, Dictionary<Object, Object> map, int depth, bool engine, out object copy)
        {
            copy = value;
            if (value == null)
                return true;
            if (value is Object o)
            {
                if (map.TryGetValue(o, out Object mapped))
                    copy = mapped;
                return true;
            }
            Type type = value.GetType();
            if (type.IsValueType || value is string)
                return true;
            if (value is Delegate || depth > 7)
                return engine;
            if (value is Array array)
            {
                Array a = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                    if (TryCopy(array.GetValue(i), map, depth + 1, engine, out object item))
                        a.SetValue(item, i);
                copy = a;
                return true;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                    list.Add(TryCopy(item, map, depth + 1, engine, out object c) ? c : null);
                copy = list;
                return true;
            }
            if (engine && value is IDictionary dict)
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dict)
                    d[e.Key] = e.Value;
                copy = d;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace?.StartsWith("System") != true)
            {
                copy = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map, depth + 1);
                return true;
            }
            return engine;
        }
    }
}
