// Stand-in for Unity: the frame loop, coroutines, scenes, time, input and the screen.
// Engine is the host's side of it: the program that plays Unity's part registers scenes,
// sets the input and runs frames through it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static long tick;
        static float fixedTime;
        static bool loading;
        internal static string pendingScene;
        public const float FixedStep = 0.02f;

        /// <summary>Scene builders by name, for SceneManager.LoadScene.</summary>
        public static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        public static string CurrentScene { get; private set; }
        public static readonly HashSet<KeyCode> Held = new HashSet<KeyCode>();
        public static readonly HashSet<KeyCode> Down = new HashSet<KeyCode>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        /// <summary>What GUI.Label drew in the last frame.</summary>
        public static readonly List<string> Labels = new List<string>();
        public static bool Quit { get; internal set; }
        public static IEnumerable<GameObject> Objects => objects.ToArray();

        /// <summary>Forgets every object and all state, for a new run.</summary>
        public static void Reset()
        {
            foreach (var go in objects) go.destroyed = true;
            foreach (var list in new IList[] { objects, behaviours, coroutines, invokes, destroyQueue, Labels }) list.Clear();
            Scenes.Clear(); Held.Clear(); Down.Clear(); Axes.Clear();
            Time.time = fixedTime = 0; Time.timeScale = 1;
            // Every reset seeds UnityEngine.Random with 1, so each run gives the same numbers in
            // the same order.
            Random.rng = new System.Random(1);
            Quit = false; pendingScene = CurrentScene = null;
        }

        public static void Frame(float dt)
        {
            if (pendingScene != null) Load();
            Time.unscaledDeltaTime = dt;
            Time.deltaTime = dt * Time.timeScale;
            Each("Start");
            float frameDelta = Time.deltaTime;
            for (fixedTime += frameDelta; fixedTime >= FixedStep - 1e-5f; fixedTime -= FixedStep)
            {
                Time.deltaTime = FixedStep;
                Each("FixedUpdate");
                Physics.Simulate(FixedStep);
            }
            Time.deltaTime = frameDelta;
            Time.time += frameDelta;
            Each("Update");
            tick++;
            foreach (var inv in invokes.Where(i => i.time <= Time.time).ToArray())
            {
                invokes.Remove(inv);
                if (!inv.owner.Dead) Call(inv.owner, inv.method);
            }
            Resume(c => c.wait is null || c.wait is WaitForSeconds && Time.time >= c.until
                || c.wait is WaitUntil u && u.predicate());
            Each("LateUpdate");
            Labels.Clear();
            // OnGUI runs once per frame here. Unity calls it once per GUI event, with at least a
            // layout pass and a repaint pass each frame.
            Each("OnGUI");
            FlushDestroyed();
            tick++;
            Resume(c => c.wait is WaitForEndOfFrame);
            FlushDestroyed();
            Down.Clear();
        }

        static void Load()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.Where(o => o.transform.parent is null && !o.kept).ToArray()) DestroyNow(go);
            int first = objects.Count;
            loading = true;
            // A name with no builder in Scenes throws KeyNotFoundException here. Unity instead
            // logs an error for a scene it cannot load and carries on.
            try { Scenes[name](); }
            finally { loading = false; }
            CurrentScene = name;
            foreach (var go in objects.Skip(first).Where(o => o.transform.parent is null).ToArray()) Refresh(go);
        }

        static void Each(string method)
        {
            foreach (var b in behaviours.ToArray())
            {
                if (!b.live || b.Dead) continue;
                if (method == "Start") { if (b.started) continue; b.started = true; }
                else if (!b.started) continue;
                Call(b, method);
            }
        }

        internal static object Call(Component target, string method, params object[] args)
        {
            var key = (target.GetType(), method);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = target.GetType(); m == null && t != null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == args.Length);
                methods[key] = m;
            }
            try { return m?.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Console.WriteLine("error: {0}.{1}: {2}", target.GetType().Name, method, e.InnerException);
                return null;
            }
        }

        /// <summary>Sends a message to every script on the object, as SendMessage does.</summary>
        internal static void Send(GameObject go, string method, params object[] args)
        {
            foreach (var c in go.components.OfType<MonoBehaviour>().ToArray()) Call(c, method, args);
        }

        /// <summary>Awake, OnEnable and OnDisable after a change of activeInHierarchy, children too.</summary>
        internal static void Refresh(GameObject go)
        {
            foreach (var b in go.components.OfType<Behaviour>().ToArray()) Sync(b);
            foreach (var child in go.transform.children.ToArray()) Refresh(child.gameObject);
        }
        internal static void Sync(Behaviour b)
        {
            if (b.Dead) return;
            bool on = b.gameObject.activeInHierarchy && !loading;
            if (on && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            on = b.gameObject.activeInHierarchy && !loading;
            if (on && b.isEnabled && !b.live) { b.live = true; Call(b, "OnEnable"); }
            else if (!(on && b.isEnabled) && b.live) { b.live = false; Call(b, "OnDisable"); }
            if (!b.gameObject.activeInHierarchy) coroutines.RemoveAll(c => c.owner == b);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.WriteLine("error: {0}: coroutine not started, the object is inactive", owner.GetType().Name);
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (var c in coroutines.ToArray())
                if (coroutines.Contains(c) && c.tick < tick && ready(c)) Step(c);
        }
        static void Step(Coroutine c)
        {
            while (c.stack.Count > 0)
            {
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Console.WriteLine("error: {0} coroutine: {1}", c.owner.GetType().Name, e);
                    more = false;
                    c.stack.Clear();
                }
                if (!coroutines.Contains(c)) return;
                if (!more) { c.stack.TryPop(out _); continue; }
                if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = top.Current;
                c.tick = tick;
                if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
            coroutines.Remove(c);
        }

        internal static void Destroy(GameObject go) => destroyQueue.Add(go);
        static void FlushDestroyed()
        {
            foreach (var go in destroyQueue.ToArray()) DestroyNow(go);
            destroyQueue.Clear();
        }
        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            go.transform.Attach(null);
            go.active = false;
            Refresh(go);
            Kill(go);
        }
        static void Kill(GameObject go)
        {
            go.destroyed = true;
            objects.Remove(go);
            behaviours.RemoveAll(b => b.gameObject == go);
            invokes.RemoveAll(i => i.owner.gameObject == go);
            foreach (var child in go.transform.children) Kill(child.gameObject);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        internal static float time;
    }

    public enum KeyCode { Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Escape, E, F, R, W, Space, LeftShift, Mouse0, Mouse1 }

    public static class Input
    {
        public static bool GetKey(KeyCode key) => Engine.Held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => Engine.Down.Contains(key);
        /// <summary>
        /// The stored value comes back unchanged. Unity eases keyboard axes towards their target
        /// over several frames.
        /// </summary>
        public static float GetAxis(string axisName) => Engine.Axes.TryGetValue(axisName, out var v) ? v : 0;
    }

    public static class Application
    {
        /// <summary>
        /// This only sets Engine.Quit for the host to read, where Unity's Quit closes the player.
        /// </summary>
        public static void Quit() => Engine.Quit = true;
    }

    public enum CursorLockMode { None, Locked }
    public static class Cursor
    {
        /// <summary>
        /// The value is stored and nothing acts on it. Locking here neither hides nor holds a
        /// pointer, as it does in Unity.
        /// </summary>
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Screen
    {
        /// <summary>
        /// These are a fixed 1920 by 1080, where Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum TextAnchor { UpperLeft }
    public class GUIStyleState { public Color textColor; }
    public class GUIStyle
    {
        public TextAnchor alignment;
        public int fontSize;
        public GUIStyleState normal = new GUIStyleState();
    }
    public static class GUI
    {
        /// <summary>
        /// Nothing is drawn, and position and style are ignored: only the text is kept, in
        /// Engine.Labels. Unity's Label renders the text.
        /// </summary>
        public static void Label(Rect position, string text, GUIStyle style) => Engine.Labels.Add(text);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Loads the scene at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.pendingScene = sceneName;
    }
}
