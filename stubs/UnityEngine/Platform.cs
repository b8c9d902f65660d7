// Stand-in for the engine's platform services: simulated Time, host-fed Input, Screen, Application, PlayerPrefs (a file), Debug, Handheld, GUI and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    // A simulated clock: it moves only when the host steps a frame (1/60 s).
    public static class Time
    {
        internal static double scaled, unscaled;
        static float dt, udt, scale = 1f;
        static int frames;
        internal static void ResetStandIn() { scaled = unscaled = 0; dt = udt = 0; scale = 1f; frames = 0; }
        internal static void Advance()
        {
            frames++;
            udt = 1f / 60f;
            unscaled = frames / 60.0;
            dt = udt * scale;
            scaled += scale / 60.0;
        }
        public static float time { get { return (float)scaled; } }
        public static float deltaTime { get { return dt; } }
        public static float realtimeSinceStartup { get { return (float)unscaled; } }
        public static float timeScale { get { return scale; } set { scale = Math.Max(0f, value); } }
        public static int frameCount { get { return frames; } }
    }

    public enum KeyCode { Escape = 27, Mouse0 = 323, Mouse1, Mouse2 }

    // Fed by the host between frames; presses and releases count for the next frame.
    public static class Input
    {
        static Vector3 pos;
        static bool[] held = new bool[3], down = new bool[3], up = new bool[3];
        static HashSet<KeyCode> keys = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
        static bool multi = true;

        internal static void ResetStandIn()
        {
            pos = Vector3.zero;
            held = new bool[3]; down = new bool[3]; up = new bool[3];
            keys.Clear(); keysDown.Clear();
            multi = true;
        }

        internal static void EndFrame()
        {
            down = new bool[3]; up = new bool[3];
            keysDown.Clear();
        }

        public static void SetPointer(Vector3 screenPos, bool held, int button = 0) { pos = screenPos; SetButton(button, held); }
        public static void SetButton(int button, bool h)
        {
            if (button < 0 || button > 2) return;
            if (h && !held[button]) down[button] = true;
            if (!h && held[button]) up[button] = true;
            held[button] = h;
        }
        public static void SetKey(KeyCode key, bool h)
        {
            if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) { SetButton(key - KeyCode.Mouse0, h); return; }
            if (h && keys.Add(key)) keysDown.Add(key);
            if (!h) keys.Remove(key);
        }

        public static Vector3 mousePosition { get { return pos; } }
        public static bool multiTouchEnabled { get { return multi; } set { multi = value; } }
        public static bool GetMouseButton(int button) { return button >= 0 && button < 3 && held[button]; }
        public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && down[button]; }
        public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && up[button]; }
        static int Mouse(KeyCode k) { return k >= KeyCode.Mouse0 && k <= KeyCode.Mouse2 ? k - KeyCode.Mouse0 : -1; }
        public static bool GetKey(KeyCode k) { int b = Mouse(k); return b >= 0 ? held[b] : keys.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { int b = Mouse(k); return b >= 0 ? down[b] : keysDown.Contains(k); }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed portrait 720 by 1280, set again by ResetStandIn. The engine reports
        /// the real display size.
        /// </summary>
        static int w = 720, h = 1280;
        static bool full = true;
        internal static void ResetStandIn() { w = 720; h = 1280; full = true; }
        public static int width { get { return w; } }
        public static int height { get { return h; } }
        public static bool fullScreen { get { return full; } set { full = value; } }
    }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }
    public enum SystemLanguage { Korean, Unknown }

    public class AsyncOperation : YieldInstruction
    {
        internal float prog;
        internal bool done;
        public float progress { get { return prog; } }
        public bool isDone { get { return done; } }
        public bool allowSceneActivation = true;
    }

    public static class Application
    {
        static int frameRate = -1;
        public static string loadedLevelName = "";
        internal static void ResetStandIn() { loadedLevelName = ""; frameRate = -1; }

        /// <summary>
        /// The value is only stored: Time advances by 1/60 s each frame whatever it holds. The
        /// engine uses it to pace frames.
        /// </summary>
        public static int targetFrameRate { get { return frameRate; } set { frameRate = value; } }
        /// <summary>
        /// This always reports a local network. The engine reports the device's actual connection
        /// state, which can be NotReachable.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Any culture other than Korean gives Unknown here. The engine names each system
                // language, such as English.
                return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.Unknown;
            }
        }

        // Progress climbs over a few frames, reaches 1, and the scene loads on the frame after.
        public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, true); }
        public static void Quit() { Host.Quit(); }
    }

    // Kept in a file in $GAME_SAVE_DIR (default ./save), written on every change, read again after a reset.
    public static class PlayerPrefs
    {
        static Dictionary<string, string[]> d;
        internal static void ResetStandIn() { d = null; }
        internal static string Folder
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : dir;
            }
        }
        static string FilePath { get { return Path.Combine(Folder, "PlayerPrefs.json"); } }

        static Dictionary<string, string[]> D
        {
            get
            {
                if (d != null) return d;
                try { d = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(FilePath)) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable " + FilePath + ": " + e.Message); }
                if (d == null) d = new Dictionary<string, string[]>();
                return d;
            }
        }

        static void Write()
        {
            Directory.CreateDirectory(Folder);
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(D));
            File.Move(tmp, FilePath, true);
        }

        static void Set(string key, string type, string value)
        {
            string[] old;
            if (D.TryGetValue(key, out old) && old[0] == type && old[1] == value) return;
            D[key] = new[] { type, value };
            Write();
        }
        static string Get(string key, string type)
        {
            string[] v;
            return D.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        public static void SetInt(string key, int value) { Set(key, "i", value.ToString(CultureInfo.InvariantCulture)); }
        public static void SetString(string key, string value) { Set(key, "s", value ?? ""); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, "i"); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, "s") ?? defaultValue; }
        public static bool HasKey(string key) { return D.ContainsKey(key); }
        public static void Save() { }   // every change is already written
    }

    public static class Debug
    {
        static string S(object m) { return m == null ? "Null" : m.ToString(); }
        public static void Log(object message) { Console.Out.WriteLine(S(message)); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + S(message)); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + S(message)); }
        public static void LogException(Exception exception) { Host.Errors.Add(exception); Console.Error.WriteLine("Exception: " + exception); }
    }

    public static class Handheld
    {
        /// <summary>
        /// Both methods do nothing here. On handhelds the engine shows and hides an activity
        /// indicator.
        /// </summary>
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public static class GUI
    {
        /// <summary>
        /// This draws nothing here. The engine draws the text when called within OnGUI.
        /// </summary>
        public static void Label(Rect position, string text) { }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute { public float height; public SpaceAttribute(float height) { this.height = height; } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
