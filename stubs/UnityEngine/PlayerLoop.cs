// A stand-in for the Unity engine: its player loop, Input, Time, Application, Screen and QualitySettings.
// The start drives it: it sets the input, runs one frame, and reads that frame's record.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        static List<string> record = new List<string>();
        static readonly Stopwatch clock = new Stopwatch();
        public static GameObject selected;

        public static void Record(string line) => record.Add(line);

        // Empties the scene and the engine's state, as loading a new scene does.
        public static void Reset()
        {
            GameObject.scene.Clear();
            record.Clear();
            selected = null;
            Time.frameCount = 0;
            Time.time = Time.deltaTime = 0;
            Application.targetFrameRate = -1;
            Input.Reset();
            Input.axes.Clear();
            Input.mousePosition = new Vector3();
            clock.Restart();
        }

        // Runs one frame and returns its record. `events` runs as the engine's UI events do, before Update.
        public static List<string> Frame(Action events = null)
        {
            if (Application.targetFrameRate > 0)
                Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, Time.time + 1.0 / Application.targetFrameRate - clock.Elapsed.TotalSeconds)));
            float now = (float)clock.Elapsed.TotalSeconds;
            Time.deltaTime = now - Time.time;
            Time.time = now;
            // Awake and Start reach only the components present at the first frame; in Unity,
            // components added later still get them.
            if (Time.frameCount++ == 0)
            {
                Send("Awake");
                Send("Start");
            }
            if (events != null) Run(events);
            // FixedUpdate and LateUpdate are never sent, unlike in Unity.
            Send("Update");
            // Moves each body once per rendered frame with no gravity, whereas Unity steps physics
            // at a fixed time step and applies gravity by default.
            foreach (Rigidbody rb in Active().OfType<Rigidbody>())
                rb.transform.position += rb.velocity * Time.deltaTime;
            RenderTexture source = new RenderTexture(Screen.width, Screen.height, 24) { name = "screen" };
            foreach (Component c in Active().Where(c => Method(c, "OnRenderImage") != null))
            {
                RenderTexture destination = new RenderTexture(Screen.width, Screen.height, 24) { name = "screen after " + c.GetType().Name };
                Run(() => Method(c, "OnRenderImage").Invoke(c, new object[] { source, destination }));
                source = destination;
            }
            Send("OnGUI");
            Gizmos.color = Color.white;
            if (selected != null) Send("OnDrawGizmosSelected", selected.components);
            foreach (Rigidbody rb in Active().OfType<Rigidbody>())
                Record($"Rigidbody {rb.name} position {rb.transform.position} velocity {rb.velocity}");
            Input.Reset();
            List<string> frame = record;
            record = new List<string>();
            return frame;
        }

        static IEnumerable<Component> Active() => GameObject.scene.Where(o => o.activeSelf).SelectMany(o => o.components).ToList();

        static MethodInfo Method(Component c, string name) =>
            c.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        static void Send(string message, IEnumerable<Component> components = null)
        {
            foreach (Component c in components ?? Active())
                if (Method(c, message) is MethodInfo m) Run(() => m.Invoke(c, null));
        }

        // As the engine does, an exception is logged and the frame goes on.
        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                if (e is TargetInvocationException t) e = t.InnerException;
                Record($"Exception {e.GetType().Name}: {e.Message}");
            }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { R = 114, I = 105, U = 117, Space = 32, LeftShift = 304, LeftControl = 306 }

    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> buttonsDown = new HashSet<int>();
        static string[] defined;

        public static Vector3 mousePosition { get; set; }
        public static Vector2 mouseScrollDelta { get; set; }
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressMouseButton(int button) => buttonsDown.Add(button);

        // The virtual axes and buttons are those that ProjectSettings/InputManager.asset defines.
        public static float GetAxisRaw(string axisName) => axes.GetValueOrDefault(Defined(axisName));
        public static bool GetButton(string buttonName) => GetAxisRaw(buttonName) != 0;
        public static void SetAxis(string axisName, float value) => axes[Defined(axisName)] = value;

        static string Defined(string name)
        {
            defined ??= Regex.Matches(File.ReadAllText(Path.Combine(Application.dataPath, "..", "ProjectSettings", "InputManager.asset")),
                @"m_Name: (.+?)\r?$", RegexOptions.Multiline).Select(m => m.Groups[1].Value).ToArray();
            return defined.Contains(name) ? name : throw new ArgumentException($"Input Axis {name} is not setup.");
        }

        internal static void Reset()
        {
            keysDown.Clear();
            buttonsDown.Clear();
            mouseScrollDelta = new Vector2();
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        // The engine's Assets folder: the project's src/, found upward from the current directory.
        public static string dataPath { get; } = FindDataPath(Directory.GetCurrentDirectory());

        static string FindDataPath(string dir) => File.Exists(Path.Combine(dir, "src", "WaterWays.csproj"))
            ? Path.Combine(dir, "src") : FindDataPath(Path.GetDirectoryName(dir) ?? throw new DirectoryNotFoundException("src/WaterWays.csproj"));
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed size, unlike Unity, which reports the actual screen or window.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class QualitySettings
    {
        /// <summary>
        /// Never read here; in Unity a nonzero vSyncCount makes targetFrameRate be ignored, but
        /// Frame waits on targetFrameRate alone.
        /// </summary>
        public static int vSyncCount;
    }
}
