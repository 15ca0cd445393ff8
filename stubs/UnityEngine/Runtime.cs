// Stand-in for the Unity engine: Time, Input (set by the host), Screen, Application, SystemInfo,
// Debug, PlayerPrefs (kept in a JSON file that UnityStandIn.Engine.PrefsPath names), Resources
// (text files beside the program) and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    /// <summary>Not a Unity API: how the host sets the keys and the pointer for the next frame.</summary>
    public static class InputDriver
    {
        public static void SetKey(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
        /// <summary>The object the pointer is held down on (a held Selectable reads IsPressed).</summary>
        public static GameObject Pressed;
        /// <summary>The pointer (mouse button 0 and the first touch) down or up at a screen position.</summary>
        public static void SetPointer(bool down, Vector2 position)
        {
            bool was = Input.lastMouse;
            Vector2 last = Input.mousePosition;
            Input.mouse = down;
            Input.mousePosition = position;
            if (!down && !was) { Input.touchArray = new Touch[0]; return; }
            var phase = down && !was ? TouchPhase.Began : !down ? TouchPhase.Ended : last == position ? TouchPhase.Stationary : TouchPhase.Moved;
            Input.touchArray = new[] { new Touch { fingerId = 0, position = position, deltaPosition = position - last, phase = phase, tapCount = 1 } };
        }
    }

    public class UnityException : Exception { public UnityException(string message) : base(message) { } }

    public static class Time
    {
        internal const float FrameTime = 1f / 60f;
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
        public int tapCount;
    }

    public class Gyroscope
    {
        public bool enabled;
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        Mouse0 = 323, Mouse1, Mouse2
    }

    /// <summary>The player's input for the current frame, as the host sets it.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
        internal static bool mouse, lastMouse;
        internal static Touch[] touchArray = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }
        public static Touch[] touches { get { return (Touch[])touchArray.Clone(); } }
        public static int touchCount { get { return touchArray.Length; } }
        public static Gyroscope gyro { get; } = new Gyroscope();
        public static bool GetKey(KeyCode key) { return keys.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
        /// <summary>
        /// Only button 0 can ever read as held in this stub, so buttons 1 and 2 always give false;
        /// Unity reports all three mouse buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !lastMouse; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && lastMouse; }
    }

    public static class Screen
    {
        /// <summary>
        /// The screen size is fixed at 1920 by 1080 in this stub, while Unity reports the real
        /// screen or window size.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
    }

    public enum SystemLanguage { English = 10, Russian = 30 }

    public static class Application
    {
        public static int targetFrameRate = -1;
        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LC_ALL");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LC_MESSAGES");
                if (string.IsNullOrEmpty(lang)) lang = Environment.GetEnvironmentVariable("LANG");
                if (string.IsNullOrEmpty(lang)) lang = System.Globalization.CultureInfo.CurrentUICulture.Name;
                // Every language other than Russian reads as English in this stub, while Unity
                // reports the device's own language from its full list.
                return lang.StartsWith("ru", StringComparison.OrdinalIgnoreCase) ? SystemLanguage.Russian : SystemLanguage.English;
            }
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// This is a fixed string in this stub, while Unity gives the model of the device it runs
        /// on.
        /// </summary>
        public static string deviceModel { get { return "Stand-in device"; } }
    }

    public static class Debug
    {
        /// <summary>
        /// Log only records the message in Engine.Log and prints nothing, while Unity writes it to
        /// the console and the player log.
        /// </summary>
        public static void Log(object message) { Engine.Log.Add(message?.ToString()); }
        public static void LogError(object message) { Engine.Log.Add(message?.ToString()); Console.Error.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, JsonElement> values;
        static string loadedFrom;

        static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (values == null || loadedFrom != Engine.PrefsPath)
                {
                    loadedFrom = Engine.PrefsPath;
                    values = loadedFrom != null && File.Exists(loadedFrom)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(loadedFrom))
                        : new Dictionary<string, JsonElement>();
                }
                return values;
            }
        }
        internal static void Reload() { values = null; }
        static void Put(string key, object value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
            // Every set writes the whole file at once in this stub, while Unity keeps changes in
            // memory until Save is called or the application quits.
            Save();
        }
        public static void Save()
        {
            if (loadedFrom != null) File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
        }
        public static bool HasKey(string key) { return Values.ContainsKey(key); }
        public static void SetInt(string key, int value) { Put(key, value); }
        public static void SetString(string key, string value) { Put(key, value); }
        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
        }
        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            // Only a .txt file in a Resources folder beside the program is found, and it always
            // loads as a TextAsset; Unity loads any asset type from its Resources folders.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
}
