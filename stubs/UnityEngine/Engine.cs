// Stand-in for the Unity player loop: scenes built by host-registered builders, the messages Unity
// sends by reflection (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, SendMessage), coroutines,
// deferred Destroy and a fixed-step clock. The host (player/, tests) drives it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly List<GameObject> all = new List<GameObject>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static AsyncOperation pendingLoad;
        public const float FrameTime = 1f / 60f;
        public static int frame;
        public static string activeScene = "";
        /// <summary>Exceptions thrown by the scripts' messages and coroutines (Unity logs them and goes on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Ticked once a frame after the coroutines (LeanTween and other frame-driven stand-ins).</summary>
        public static event Action AfterUpdate;

        public static void RegisterScene(string name, Action builder) => builders[name] = builder;

        /// <summary>Marks a GameObject hierarchy as an asset (a prefab): no messages, no scene search.</summary>
        public static GameObject MarkPrefab(GameObject go) { go.asset = true; return go; }

        internal static void Register(GameObject go) => all.Add(go);
        internal static IEnumerable<GameObject> SceneObjects() => all.Where(g => !g.destroyed && !g.isAsset).ToList();

        /// <summary>Unloads the current scene (all but DontDestroyOnLoad objects) and builds the named one now.</summary>
        public static void LoadSceneNow(string name)
        {
            if (!builders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            foreach (var go in SceneObjects().Where(g => g.transform.parent == null && !g.dontDestroyOnLoad)) DestroyNow(go);
            all.RemoveAll(g => g.destroyed);
            activeScene = name;
            Time.levelLoadTime = Time.time;
            build();
        }

        internal static AsyncOperation RequestLoad(string name)
        {
            pendingLoad = new AsyncOperation { sceneName = name };
            return pendingLoad;
        }

        /// <summary>Runs one frame: Start, Update, coroutines, tweens, end of frame.</summary>
        public static void Step()
        {
            frame++;
            // Time advances a fixed 1/60 s each step whatever the real elapsed time, unlike
            // Unity's measured frame time.
            Time.time += FrameTime;
            Time.deltaTime = FrameTime;
            var behaviours = SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList();
            foreach (var b in behaviours)
                if (isLiveEnabledOf(b) && !b.started) { b.started = true; Invoke(b, "Start", null, false); }
            // Only Start and Update are sent each frame; FixedUpdate and LateUpdate, which Unity
            // also calls, are never sent here.
            foreach (var b in behaviours)
                if (isLiveEnabledOf(b) && b.started) Invoke(b, "Update", null, false);
            foreach (var c in coroutines.ToList())
                if (c.ReadyForFrame()) Advance(c);
            AfterUpdate?.Invoke();
            foreach (var c in coroutines.ToList())
                if (!c.done && c.wait is WaitForEndOfFrame && c.lastFrame < frame) Advance(c);
            var due = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (var o in due) DestroyNow(o);
            all.RemoveAll(g => g.destroyed);
            if (pendingLoad != null && pendingLoad.allowSceneActivation)
            {
                var op = pendingLoad;
                pendingLoad = null;
                LoadSceneNow(op.sceneName);
                op.isDone = true;
            }
            Input.EndFrame();
        }

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        /// <summary>Sends OnApplicationQuit to every live behaviour, as Unity does when the player stops.</summary>
        public static void Quit()
        {
            // Only OnApplicationQuit is sent; the OnDisable and OnDestroy that Unity sends
            // afterwards as the scene unloads are not, and no object is destroyed.
            foreach (var b in SceneObjects().SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
                Invoke(b, "OnApplicationQuit", null, false);
            Application.isPlaying = false;
        }

        // ---------- lifetime
        static bool isLiveEnabledOf(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject.live;

        internal static void Wake(Component c)
        {
            if (!(c is MonoBehaviour b) || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; Invoke(b, "Awake", null, false); }
            if (b.enabled && !b.onEnableSent && !b.destroyed && b.gameObject.live) { b.onEnableSent = true; Invoke(b, "OnEnable", null, false); }
        }

        static void Sleep(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            StopCoroutines(b);
            if (b.onEnableSent) { b.onEnableSent = false; Invoke(b, "OnDisable", null, false); }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled) Wake(b);
            else if (b is MonoBehaviour mb && mb.onEnableSent) { mb.onEnableSent = false; Invoke(mb, "OnDisable", null, false); }
        }

        internal static void HierarchyActivityChanged(GameObject go, bool wasLive)
        {
            Propagate(go, wasLive, go.live);
        }

        static void Propagate(GameObject go, bool was, bool now)
        {
            if (was == now) return;
            foreach (var c in go.components.ToList()) { if (now) Wake(c); else Sleep(c); }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) Propagate(child.gameObject, was, now);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!(obj is null) && !obj.destroyed) pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c, go.live);
                go.destroyed = true;
                go.transform.SetParentSilently(null);
                go.transform.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.live);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool live)
        {
            if (c.destroyed || c is Transform) return;
            if (live) Sleep(c);
            else if (c is MonoBehaviour mb) StopCoroutines(mb);
            if (c is MonoBehaviour b && b.awoken) Invoke(b, "OnDestroy", null, false);
            c.destroyed = true;
        }

        // ---------- messages
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methods[(type, name)] = m;
            return m;
        }

        internal static bool Invoke(object target, string name, object arg, bool hasArg)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            try
            {
                var result = m.Invoke(target, ps.Length == 0 ? null : new[] { hasArg ? arg : null });
                if (result is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e);
            }
            catch (TargetInvocationException ex) { Report(ex.InnerException); }
            return true;
        }

        internal static void Report(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogError(ex.GetType().Name + ": " + ex.Message + "\n" + ex.StackTrace);
        }

        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
        {
            if (!go.activeInHierarchy) return;
            foreach (var c in go.components.ToList())
                if (c is MonoBehaviour && !c.destroyed) Invoke(c, name, arg, hasArg);
        }

        // ---------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            if (!owner.gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!"); c.done = true; return c; }
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var c in coroutines.Where(c => c.owner == (object)owner).ToList()) { c.done = true; coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            c.lastFrame = frame;
            c.wait = null;
            try
            {
                while (c.stack.Count > 0)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    var cur = top.Current;
                    if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                    if (cur is WaitForSeconds w) w.until = Time.time + w.seconds;
                    c.wait = cur;
                    return;
                }
            }
            catch (Exception ex) { Report(ex); }
            c.done = true;
            coroutines.Remove(c);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal bool done;
        internal int lastFrame;

        internal bool ReadyForFrame()
        {
            if (done || lastFrame >= Engine.frame) return false;
            switch (wait)
            {
                case null: return true;
                case WaitForSeconds w: return Time.time >= w.until - 1e-5f;
                case WaitForEndOfFrame _: return false;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string sceneName;
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        internal static float levelLoadTime;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = Engine.FrameTime;
        public static float timeSinceLevelLoad => time - levelLoadTime;
        /// <summary>
        /// Equal to the simulated time, so it moves only when Step runs, whereas Unity's reads the
        /// real clock.
        /// </summary>
        public static float realtimeSinceStartup => time;
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; } = true;
        public static string persistentDataPath
        {
            get
            {
                // Read from the GAME_DATA_DIR environment variable, else a fixed folder under the
                // user's home, and the folder is created on each read; Unity derives the path from
                // the company and product names.
                var dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                    dir = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "GridHack");
                System.IO.Directory.CreateDirectory(dir);
                return dir;
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        /// <summary>
        /// Behaves exactly as LoadScene: the scene is built whole when a Step reaches its end,
        /// unlike Unity, where async loading may take several frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(sceneName);
    }
}
