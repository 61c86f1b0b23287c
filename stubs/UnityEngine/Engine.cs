// Stand-in for the Unity engine's player loop, its message calls, coroutines, input, time and
// application statics. The start calls Engine.Load to build a scene and Engine.Frame to run it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly MainThreadContext context = new MainThreadContext();
        static bool loading;
        static double time;
        static int frame;

        // Starts a new scene: clears the old one and every static that points at an object, builds
        // the new one, then wakes it, as a scene load does.
        public static void Load(string sceneName, Action build)
        {
            // Every GameObject is destroyed here, DontDestroyOnLoad ones included, unlike Unity,
            // which keeps those across a scene load.
            foreach (var go in GameObject.all.ToList()) go.DestroyTree();
            foreach (var field in typeof(Engine).Assembly.GetTypes().SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)))
                if (typeof(Object).IsAssignableFrom(field.FieldType) && !field.IsLiteral && !field.IsInitOnly) field.SetValue(null, null);
            coroutines.Clear();
            // Time.time restarts at zero on each load here, while in Unity it counts from the
            // start of the game.
            time = frame = 0;
            Time.time = 0;
            Time.deltaTime = 0.02f;
            Input.SetKeys();
            Input.NextFrame();
            Input.NextFrame();
            Cursor.lockState = CursorLockMode.None;
            Application.quitting = null;
            SceneManagement.SceneManager.active = sceneName;
            SynchronizationContext.SetSynchronizationContext(context);
            loading = true;
            try { build(); } finally { loading = false; }
            foreach (var go in GameObject.all.ToList()) Wake(go);
        }

        public static void Frame(float deltaTime = 0.02f)
        {
            frame++;
            time += deltaTime;
            Time.deltaTime = deltaTime;
            Time.time = (float)time;
            Input.NextFrame();
            var scripts = Scripts();
            foreach (var c in scripts) if (Alive(c) && !c.started) { c.started = true; Call(c, "Start"); }
            foreach (var c in scripts) if (Alive(c)) Call(c, "Update");
            context.Run();
            foreach (var co in coroutines.ToList())
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) coroutines.Remove(co);
                else if (co.frame < frame && Time.time >= co.resumeAt && !Step(co)) coroutines.Remove(co);
            foreach (var c in Scripts()) if (Alive(c)) Call(c, "LateUpdate");
            // Trigger handling runs after LateUpdate here, while Unity runs physics and its
            // trigger messages before Update.
            Physics.Triggers();
        }

        internal static Component[] Scripts() => Object.FindObjectsOfType<Component>();

        static bool Alive(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);

        internal static void Wake(GameObject go)
        {
            if (loading || !go.activeInHierarchy) return;
            foreach (var c in go.components.ToList()) Awake(c);
            foreach (Transform child in go.transform) Wake(child.gameObject);
        }

        internal static void Awake(Component c)
        {
            if (loading || c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        // Unity calls its messages by name, private and async void ones included; an exception is
        // logged and the frame goes on.
        internal static void Call(Component target, string message, params object[] args)
        {
            if (target.destroyed) return;
            MethodInfo method = null;
            for (Type t = target.GetType(); method == null && t != null; t = t.BaseType)
                method = t.GetMethods(AnyInstance | BindingFlags.DeclaredOnly).FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
            try { method?.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException.GetType().Name + ": " + e.InnerException.Message); }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner, routine = routine };
            if (Step(co)) coroutines.Add(co);
            return co;
        }

        // The frame loop drops a coroutine that has no owner.
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in coroutines) if (ReferenceEquals(co.owner, owner)) co.owner = null;
        }

        static bool Step(Coroutine co)
        {
            if (!co.routine.MoveNext()) return false;
            co.frame = frame;
            // Only WaitForSeconds delays a coroutine here. Any other yielded value, a nested
            // IEnumerator or Coroutine included, waits one frame, whereas Unity waits for a nested
            // routine to finish.
            co.resumeAt = Time.time + ((co.routine.Current as WaitForSeconds)?.seconds ?? 0);
            return true;
        }

        // Runs the continuations of async methods on the frame loop and logs what they throw.
        class MainThreadContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            public override void Post(SendOrPostCallback d, object state) { lock (queue) queue.Enqueue((d, state)); }

            public void Run()
            {
                while (true)
                {
                    (SendOrPostCallback d, object state) item;
                    lock (queue) { if (queue.Count == 0) return; item = queue.Dequeue(); }
                    try { item.d(item.state); } catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); }
                }
            }
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float resumeAt;
        internal int frame;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time;
    }

    public enum KeyCode { Space, Tab, LeftShift, LeftControl, E, F, W, A, S, D, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>(), next = new HashSet<KeyCode>();
        static float mouseX, mouseY, nextMouseX, nextMouseY;

        // The keys held from the next frame on; all others are released.
        public static void SetKeys(params KeyCode[] keys) => next = new HashSet<KeyCode>(keys);

        // Mouse movement during the next frame.
        public static void MoveMouse(float dx, float dy) { nextMouseX = dx; nextMouseY = dy; }

        internal static void NextFrame()
        {
            previous = held;
            held = new HashSet<KeyCode>(next);
            mouseX = nextMouseX;
            mouseY = nextMouseY;
            nextMouseX = nextMouseY = 0;
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);

        /// <summary>
        /// Keyboard axes jump straight to -1, 0 or 1 here, unlike Unity's GetAxis, which smooths
        /// them toward the target with the input manager's gravity and sensitivity.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => Pair(KeyCode.D, KeyCode.RightArrow) - Pair(KeyCode.A, KeyCode.LeftArrow),
            "Vertical" => Pair(KeyCode.W, KeyCode.UpArrow) - Pair(KeyCode.S, KeyCode.DownArrow),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup"),
        };

        static float Pair(KeyCode key, KeyCode arrow) => GetKey(key) || GetKey(arrow) ? 1 : 0;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine("[Log] " + message);
        public static void LogWarning(object message) => Console.WriteLine("[Warning] " + message);
        public static void LogError(object message) => Console.WriteLine("[Error] " + message);
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        static string bundleVersion;
        public static Action quitting;

        public static string version => bundleVersion ??= Setting("ProjectSettings.asset", "bundleVersion:").FirstOrDefault();

        public static void Quit()
        {
            foreach (var c in Engine.Scripts()) Engine.Call(c, "OnApplicationQuit");
            quitting?.Invoke();
        }

        // Reads the values of one key of the project's settings, or the list items under it.
        internal static IEnumerable<string> Setting(string file, string key)
        {
            var lines = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", file));
            int at = Array.FindIndex(lines, l => l.Trim().StartsWith(key));
            string inline = lines[at].Trim().Substring(key.Length).Trim();
            return inline != "" ? new[] { inline } : lines.Skip(at + 1).TakeWhile(l => l.TrimStart().StartsWith("-")).Select(l => l.Trim().Substring(1).Trim());
        }
    }
}
