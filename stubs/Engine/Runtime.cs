// Stand-in for the engine's runtime services: Time, Screen, Application (an Android player with a
// real data folder), Debug (to the console), Input (set by the driver for the next frame),
// PlayerPrefs (a file in the data folder), SceneManager, the script attributes, and the Android
// java bridge, whose calls are recorded.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 screen that the driver may overwrite; in Unity these report the
        /// device and cannot be set.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }
    public enum SystemLanguage { English = 10, Russian = 30, Unknown = 42 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum StackTraceLogType { None, ScriptOnly, Full }

    public static class Application
    {
        private static string dataPath;

        /// <summary>
        /// Always Android and never the editor, whatever machine runs this.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        public static int targetFrameRate { get; set; } = -1;

        public static SystemLanguage systemLanguage
        {
            get
            {
                // Only Russian and English are told apart; any other culture gives Unknown, where
                // Unity would name the language.
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName)
                {
                    case "ru": return SystemLanguage.Russian;
                    case "en": return SystemLanguage.English;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static string persistentDataPath
        {
            get
            {
                // First use picks a .game-data folder in the user's home, creating it and clearing
                // the PlayerPrefs cache, rather than an app-specific folder as in Unity.
                if (dataPath == null) DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-data");
                return dataPath;
            }
        }

        /// <summary>The driver's setting: where PlayerPrefs and the data folder live.</summary>
        public static string DataPath
        {
            set
            {
                Directory.CreateDirectory(value);
                dataPath = value;
                PlayerPrefs.Reload();
            }
        }

        /// <summary>
        /// Ignored in this stub.
        /// </summary>
        public static void SetStackTraceLogType(LogType logType, StackTraceLogType stackTraceType) { }
        /// <summary>
        /// Nothing opens; the URL is only logged, and ExternalCall below logs the function name and
        /// drops its arguments.
        /// </summary>
        public static void OpenURL(string url) => Engine.Log("url", url);
        public static void ExternalCall(string functionName, params object[] args) => Engine.Log("external", functionName);
        public static void Quit()
        {
            Engine.Log("app", "quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Log("log", message?.ToString());
        public static void LogWarning(object message) => Engine.Log("warning", message?.ToString());
        public static void LogError(object message) => Engine.Log("error", message?.ToString());
        public static void LogException(Exception exception) => Engine.Log("exception", exception.ToString());
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        private static bool held, wasHeld, nextHeld;
        private static Vector3 nextPosition;
        private static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), nextKeys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// Only the left button (0) is tracked; any other button always reads false.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && held && !wasHeld;
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key);

        /// <summary>The driver's setting: the pointer for the next frame.</summary>
        public static void SetMouse(Vector3 position, bool pressed)
        {
            nextPosition = position;
            nextHeld = pressed;
        }

        /// <summary>The driver's setting: a key that goes down in the next frame.</summary>
        public static void PressKey(KeyCode key) => nextKeys.Add(key);

        internal static void BeginFrame()
        {
            wasHeld = held;
            held = nextHeld;
            mousePosition = nextPosition;
            keys.Clear();
            keys.UnionWith(nextKeys);
            nextKeys.Clear();
        }

        internal static void Clear()
        {
            held = wasHeld = nextHeld = false;
            keys.Clear();
            nextKeys.Clear();
        }
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, string>();
                if (File.Exists(FilePath))
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        int tab = line.IndexOf('\t');
                        if (tab > 0) values[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
                    }
                return values;
            }
        }

        internal static void Reload() => values = null;

        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n");
        private static string Unescape(string s) => s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\");

        private static bool TryGet(string key, char type, out string value)
        {
            value = null;
            if (!Values.TryGetValue(key, out string stored) || stored.Length == 0 || stored[0] != type) return false;
            value = stored.Substring(1);
            return true;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);
        public static void SetInt(string key, int value) => Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s" + value;
        public static int GetInt(string key, int defaultValue = 0) => TryGet(key, 'i', out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => TryGet(key, 'f', out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static string GetString(string key, string defaultValue = "") => TryGet(key, 's', out string v) ? v : defaultValue;

        public static void Save()
            => File.WriteAllLines(FilePath, Values.Select(pair => Escape(pair.Key) + "\t" + Escape(pair.Value)));
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    public abstract class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class CreateAssetMenuAttribute : Attribute { public string menuName { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    /// <summary>Records every call made on it: the Android side is not here.</summary>
    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Engine.Log("android", "new " + className);
        }

        /// <summary>
        /// No Java runs: a string result is the call's own name, an object result is a new recorder
        /// named after the call, and every other type gets its default, such as 0 or false.
        /// </summary>
        private static T Answer<T>(string name)
        {
            if (typeof(T) == typeof(string)) return (T)(object)name;
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(name);
            return default;
        }

        public void Call(string methodName, params object[] args) => Engine.Log("android", className + "." + methodName);

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(className + "." + methodName);
        }

        public T CallStatic<T>(string methodName, params object[] args) => Call<T>(methodName, args);

        public T GetStatic<T>(string fieldName)
        {
            Engine.Log("android", className + "." + fieldName);
            return Answer<T>(fieldName);
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneName);

        /// <summary>Loads at the end of the frame, through the builder registered for the name.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestScene(sceneName);

        /// <summary>
        /// Always reports Single mode.
        /// </summary>
        internal static void RaiseLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearHandlers() => sceneLoaded = null;
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, AnalyticsDisabled }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            Engine.Log("analytics", "custom event " + customEventName);
            // Nothing is sent; every event is logged and reported as Ok.
            return AnalyticsResult.Ok;
        }
    }
}
