// Stand-in for the Unity engine (UnityEngine): the player loop. Sends the messages (Awake, OnEnable,
// Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy), runs coroutines, destroys objects
// at the end of the frame and switches scenes. EngineHost is the small face the host program uses.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The members only the host calls: the scene table, one frame, the pointer.</summary>
    public static class EngineHost
    {
        /// <summary>Frame step in seconds (before Time.timeScale).</summary>
        public static float FrameStep = 1f / 30f;

        /// <summary>Scene name to the layout files (paths) it starts with, in build order.</summary>
        public static void RegisterScene(string name, params string[] layoutFiles) => Engine.scenes[name] = layoutFiles;

        /// <summary>Loads a scene at once, as the player does with build index 0.</summary>
        public static void StartScene(string name) => Engine.SwitchScene(name);

        public static void RunFrame() => Engine.Step();

        public static bool QuitRequested => Engine.quitRequested;

        public static string ActiveSceneName => SceneManagement.SceneManager.GetActiveScene().name;

        /// <summary>Active live objects, roots first, each followed by its children.</summary>
        public static IEnumerable<GameObject> ActiveObjects()
            => Engine.LiveObjects().Where(o => o.transform.parent == null).SelectMany(Engine.Walk).Where(o => o.activeInHierarchy);

        public static string PathOf(GameObject go) => go.transform.parent == null ? go.name : PathOf(go.transform.parent.gameObject) + "/" + go.name;

        /// <summary>The active objects a host name picks: NAME or a path tail "A/NAME", and "NAME#N"
        /// for the N-th (from 0) of several.</summary>
        public static List<GameObject> Find(string name)
        {
            int index = -1;
            int hash = name.LastIndexOf('#');
            if (hash > 0 && int.TryParse(name.Substring(hash + 1), out int n)) { index = n; name = name.Substring(0, hash); }
            var found = ActiveObjects().Where(o => { string p = PathOf(o); return p == name || p.EndsWith("/" + name); }).ToList();
            if (index >= 0) return index < found.Count ? new List<GameObject> { found[index] } : new List<GameObject>();
            return found;
        }

        static readonly HashSet<GameObject> dragging = new HashSet<GameObject>();

        /// <summary>The pointer on an on-screen control: "down" presses it (and holds the mouse
        /// button), "drag" moves the pressed pointer to (x, y) from where the drag began, "up" lets
        /// go and ends a drag.</summary>
        public static bool Pointer(string name, string kind, Vector2 position)
        {
            GameObject go = Find(name).FirstOrDefault();
            if (go == null) return false;
            if (kind != "drag") Input.SetPointer(kind == "down", position);
            var data = new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = position };
            List<Component> handlers = go.components.ToList();
            if (kind == "drag" && dragging.Add(go))
            {
                var start = new EventSystems.PointerEventData(EventSystems.EventSystem.current);
                foreach (var h in handlers.OfType<EventSystems.IBeginDragHandler>()) h.OnBeginDrag(start);
            }
            foreach (Component c in handlers)
            {
                if (kind == "down" && c is EventSystems.IPointerDownHandler d) d.OnPointerDown(data);
                if (kind == "up" && c is EventSystems.IPointerUpHandler u) u.OnPointerUp(data);
                if (kind == "drag" && c is EventSystems.IDragHandler g) g.OnDrag(data);
            }
            if (kind == "up" && dragging.Remove(go))
            {
                foreach (var e in handlers.OfType<EventSystems.IEndDragHandler>()) e.OnEndDrag(data);
            }
            return true;
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour, as the player does on exit.</summary>
        public static void Shutdown()
        {
            foreach (Behaviour b in Engine.LiveBehaviours()) Engine.Send(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Drops a pending scene load, the quit request and the time scale (for a fresh
        /// StartScene in one process; objects kept with DontDestroyOnLoad stay).</summary>
        public static void Reset()
        {
            Engine.destroyQueue.Clear();
            Engine.pendingLoad = null;
            Engine.quitRequested = false;
            Time.timeScale = 1;
        }
    }

    internal static class Engine
    {
        internal static readonly Dictionary<string, string[]> scenes = new Dictionary<string, string[]>();
        static readonly List<GameObject> live = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> delayedDestroy = new List<(Object, float)>();
        internal static SceneManagement.AsyncOperationLoad pendingLoad;
        internal static bool quitRequested;
        internal static string activeScene = "";
        internal static int suspended;
        internal static bool BuildingTemplate;
        internal static string[] LayerNames = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };

        /// <summary>Per-frame hooks of other stand-ins (tweens, physics), run after Update.</summary>
        internal static event Action AfterUpdate;
        internal static event Action BeforeFixedUpdate;

        internal static int LayerOf(string name)
        {
            int i = Array.IndexOf(LayerNames, name);
            if (i >= 0 || string.IsNullOrEmpty(name)) return i;
            // A user layer named for the first time gets the next free slot (Unity's project settings).
            LayerNames = LayerNames.Concat(new[] { name }).ToArray();
            return LayerNames.Length - 1;
        }

        internal static void Register(GameObject go) => live.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => live.Where(o => !o.isDestroyed).ToList();
        internal static IEnumerable<GameObject> Walk(GameObject go)
            => new[] { go }.Concat(go.transform.children.ToList().SelectMany(c => Walk(c.gameObject)));
        internal static IEnumerable<Behaviour> LiveBehaviours()
            => live.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Behaviour>().ToList());

        #region messages
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                     .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            }
            return methodCache[(type, name)] = m;
        }

        internal static object Send(Component c, string message, object arg = null)
        {
            MethodInfo m = Find(c.GetType(), message);
            if (m == null) return null;
            try
            {
                return m.Invoke(c, m.GetParameters().Length == 1 ? new[] { arg } : null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Activate(GameObject go)
        {
            if (suspended > 0 || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToList()) Activate(c);
            foreach (Transform child in go.transform.children.ToList()) Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (suspended > 0 || !(c is Behaviour b) || c.isDestroyed || !c.gameObject.activeInHierarchy) return;
            if (!b.awoken) { b.awoken = true; Send(b, "Awake"); }
            if (b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnEnable");
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToList())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
            foreach (Behaviour b in go.components.OfType<Behaviour>().ToList())
            {
                if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                if (b.awoken && b.enabled) Send(b, "OnDisable");
            }
        }
        #endregion

        #region frame
        internal static void Step()
        {
            Physics2D.Hook();
            // Every frame advances by the same FrameStep, unlike Unity, where the frame time is
            // measured on the real clock.
            float dt = EngineHost.FrameStep;
            Time.Advance(dt);

            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; Send(b, "Start"); }
            }
            BeforeFixedUpdate?.Invoke();
            // FixedUpdate runs exactly once per frame here, where Unity runs it zero or more times
            // per frame on its own fixed timestep.
            Run("FixedUpdate");
            Run("Update");
            foreach (MonoBehaviour mb in LiveBehaviours().OfType<MonoBehaviour>())
            {
                foreach (Coroutine co in mb.coroutines.ToList())
                {
                    // A coroutine is skipped while its behaviour is disabled, so it pauses; in
                    // Unity, disabling the behaviour leaves its coroutines running, and only
                    // deactivating the GameObject stops them.
                    if (!co.done && mb.isActiveAndEnabled && co.startFrame != Time.frameCount) co.Step();
                }
                mb.coroutines.RemoveAll(co => co.done);
            }
            AfterUpdate?.Invoke();
            Run("LateUpdate");

            for (int i = delayedDestroy.Count - 1; i >= 0; i--)
            {
                if (Time.time >= delayedDestroy[i].at) { destroyQueue.Add(delayedDestroy[i].obj); delayedDestroy.RemoveAt(i); }
            }
            foreach (Object o in destroyQueue.ToList()) DestroyNow(o);
            destroyQueue.Clear();

            if (pendingLoad != null && pendingLoad.ReadyToSwitch())
            {
                var op = pendingLoad;
                pendingLoad = null;
                SwitchScene(op.sceneName);
                op.Finish();
            }
            else pendingLoad?.Tick();
        }

        static void Run(string message)
        {
            foreach (Behaviour b in LiveBehaviours())
            {
                if (b.started && b.isActiveAndEnabled) Send(b, message);
            }
        }

        internal static void DestroyLater(Object o, float t) => delayedDestroy.Add((o, Time.time + t));

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (GameObject g in Walk(go).ToList())
                {
                    foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                    {
                        if (b.awoken) Send(b, "OnDestroy");
                    }
                }
                go.transform.parent?.children.Remove(go.transform);
                foreach (GameObject g in Walk(go).ToList())
                {
                    g.isDestroyed = true;
                    foreach (Component c in g.components) c.isDestroyed = true;
                    live.Remove(g);
                }
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c is Behaviour b)
                {
                    if (b is MonoBehaviour mb) mb.StopAllCoroutines();
                    if (b.awoken && b.enabled && c.gameObject.activeInHierarchy) Send(b, "OnDisable");
                    if (b.awoken) Send(b, "OnDestroy");
                }
                c.gameObject.components.Remove(c);
                c.isDestroyed = true;
            }
            else o.isDestroyed = true;
        }
        #endregion

        #region scenes
        internal static void SwitchScene(string name)
        {
            if (!scenes.TryGetValue(name, out string[] files)) throw new ArgumentException($"Scene '{name}' is not in the host's scene table.");
            foreach (GameObject go in LiveObjects().Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) DestroyNow(go);
            activeScene = name;
            Debug.Log($"[Scene] {name}");
            suspended++;
            var roots = new List<GameObject>();
            try
            {
                // A scene whose layout is not written yet starts empty.
                foreach (string file in files.Where(File.Exists)) roots.AddRange(Layout.Build(File.ReadAllText(file), false));
            }
            finally { suspended--; }
            foreach (GameObject root in roots) Activate(root);
        }
        #endregion

        /// <summary>Missing art: a blank object of the asked-for type carrying the asked-for name.</summary>
        internal static Object Placeholder(Type type, string name)
        {
            if (type == typeof(Object) || type.IsAbstract || !typeof(Object).IsAssignableFrom(type)) type = typeof(Object);
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }
    }

    public class YieldInstruction { }

    public class CustomYieldInstruction : IEnumerator
    {
        public virtual bool keepWaiting => false;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }


    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>A running coroutine: a stack of nested enumerators and what the top one waits on.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        readonly MonoBehaviour owner;
        object waitingOn;
        float resumeAt;
        internal bool done;
        // As in Unity: a coroutine goes on from its first yield in a later frame, never the one it began in.
        internal readonly int startFrame = Time.frameCount;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        bool Waiting()
        {
            switch (waitingOn)
            {
                case null: return false;
                case WaitForSeconds _: return Time.time < resumeAt;
                case Coroutine co: return !co.done;
                case AsyncOperation op: return !op.isDone;
                // Any other yielded value resumes at the next frame's coroutine pass; in Unity,
                // WaitForEndOfFrame resumes at the end of the same frame and WaitForFixedUpdate
                // after the next physics step.
                default: return false;
            }
        }

        internal void Step()
        {
            if (done || Waiting()) return;
            waitingOn = null;
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    // As in Unity: the error is logged and the coroutine ends.
                    Debug.LogException(e);
                    stack.Clear();
                    break;
                }
                if (!more)
                {
                    stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is WaitForSeconds w) resumeAt = Time.time + w.seconds;
                waitingOn = y;
                if (!Waiting()) { if (y is Coroutine || y is AsyncOperation) { waitingOn = null; continue; } }
                return;
            }
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; protected set; }
        public virtual float progress { get; protected set; }
        public bool allowSceneActivation = true;
        protected void Complete() { isDone = true; progress = 1; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    /// <summary>An asynchronous scene load: ready (progress 0.9) one frame after the request, switched
    /// at the end of the first frame that allows activation.</summary>
    internal class AsyncOperationLoad : AsyncOperation
    {
        internal readonly string sceneName;
        int frames;
        internal AsyncOperationLoad(string name) { sceneName = name; }
        /// <summary>
        /// Progress jumps to 0.9 on the first tick whatever the scene holds, where Unity's progress
        /// rises as the load goes on.
        /// </summary>
        internal void Tick() { if (++frames >= 1) progress = 0.9f; }
        internal bool ReadyToSwitch() => progress >= 0.9f && allowSceneActivation;
        internal void Finish() => Complete();
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>
        /// The mode is ignored, so Additive still replaces the current scene, and a later call
        /// replaces a pending load; an unknown scene throws here, where Unity logs an error and
        /// returns null.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Engine.scenes.ContainsKey(sceneName)) throw new ArgumentException($"Scene '{sceneName}' is not in the host's scene table.");
            var op = new AsyncOperationLoad(sceneName);
            Engine.pendingLoad = op;
            return op;
        }
    }
}
