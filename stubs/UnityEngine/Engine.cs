// Stand-in for Unity's player loop, Time, Input and Debug. A host builds objects, then calls
// Engine.Step for each frame of a fixed 0.02 s: Start, FixedUpdate, physics, Update, Invokes,
// coroutines, tweens, then the objects destroyed in the frame go. An exception in a script's
// callback is written to standard error and the frame goes on.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Every frame here lasts exactly this long, so Time.deltaTime never changes. In Unity it
        /// is the measured length of each frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        internal static int frame;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly HashSet<GameObject> dying = new HashSet<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float time)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            frame++;
            foreach (MonoBehaviour b in Live(Behaviours(), false)) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in Live(Behaviours(), true)) Call(b, "FixedUpdate");
            Physics.Step();
            foreach (MonoBehaviour b in Live(Behaviours(), true)) Call(b, "Update");
            foreach (var due in invokes.Where(i => Time.time >= i.time - 0.0001f).ToList())
            {
                invokes.Remove(due);
                if (due.owner != null) Call(due.owner, due.method);
            }
            foreach (Coroutine c in coroutines.ToList())
            {
                if (c.owner == null || !c.owner.gameObject.activeInHierarchy) c.done = true;
                else if (!c.done && c.Ready) c.Run();
            }
            coroutines.RemoveAll(c => c.done);
            DG.Tweening.Tweener.Tick();
            Flush();
            Input.Clear();
        }

        public static void Step(float seconds)
        {
            for (int i = (int)Math.Round(seconds / deltaTime); i > 0; i--) Step();
        }

        /// <summary>Destroys every scene object but those kept by DontDestroyOnLoad; with everything,
        /// those and the prefabs too, and all timers, for a new world.</summary>
        public static void LoadScene(bool everything = false)
        {
            foreach (GameObject o in objects.Where(o => o.transform.parent == null && (everything || !o.kept && !o.asset)))
                dying.Add(o);
            Flush();
            if (!everything) return;
            coroutines.Clear();
            invokes.Clear();
            DG.Tweening.Tweener.all.Clear();
            Resources.prefabs.Clear();
            PlayerPrefs.data = null;
            frame = 0;
        }

        static List<MonoBehaviour> Behaviours() =>
            objects.Where(o => o.activeInHierarchy && !dying.Contains(o)).SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();

        static IEnumerable<MonoBehaviour> Live(List<MonoBehaviour> list, bool started) =>
            list.Where(b => b.started == started && !b.destroyed && b.gameObject.activeInHierarchy);

        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.components.ToList()) Activate(c);
            foreach (Transform child in go.transform.kids.ToList())
                if (child.gameObject.active) Activate(child.gameObject);
        }

        internal static void Activate(Component c)
        {
            if (c is not MonoBehaviour b) return;
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        static void Flush()
        {
            while (dying.Count > 0)
            {
                var list = dying.ToList();
                dying.Clear();
                list.ForEach(Kill);
            }
        }

        static void Kill(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform.kids.ToList()) Kill(child.gameObject);
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
            go.transform.parent?.kids.Remove(go.transform);
        }

        internal static MethodInfo Method(Type type, string name, params object[] args)
        {
            var key = (type, name, args.Length);
            if (!methods.TryGetValue(key, out MethodInfo m))
            {
                Type[] types = args.Select(a => a.GetType()).ToArray();
                for (Type t = type; m == null && t != null; t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                methods[key] = m;
            }
            return m;
        }

        /// <summary>Calls a script's method by name, private ones too; false when it has none.</summary>
        internal static bool Call(Component target, string name, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), name, args);
            if (m == null) return false;
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.deltaTime;
        public static float time => Engine.frame * Engine.deltaTime;
    }

    public static class Debug
    {
        /// <summary>
        /// Log and LogError both write plainly to standard error here, with nothing to tell them
        /// apart. Unity records each in its console and log with its level.
        /// </summary>
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    /// <summary>
    /// Only None and the letters exist here, numbered on from None at 0. Unity's KeyCode has many
    /// more keys and gives the letters their lowercase ASCII codes.
    /// </summary>
    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    /// <summary>A host sets keys and the mouse for the next frame; they clear after it.</summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static string mouse;

        public static void KeyDown(KeyCode key) => keysDown.Add(key);
        /// <summary>state: "down", "hold" or "up", for the left button.</summary>
        public static void Mouse(float x, float y, string state)
        {
            mousePosition = new Vector3(x, y, 0);
            mouse = state;
        }

        internal static void Clear() { keysDown.Clear(); mouse = null; }

        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only the left button, 0, is tracked here, and any other button always reads false. Unity
        /// reports the right and middle buttons too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && mouse == "down";
        public static bool GetMouseButton(int button) => button == 0 && (mouse == "down" || mouse == "hold");
        public static bool GetMouseButtonUp(int button) => button == 0 && mouse == "up";
    }
}
