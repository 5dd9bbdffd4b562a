// Stand-in for Unity's runtime services (UnityEngine): simulated Time, Debug to the console,
// PlayerPrefs kept in a file, Application and Screen, Resources read from Resources/ beside the
// binaries (art is a blank placeholder named after its path), and the inspector attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static partial class Time
    {
        private static float _timeScale = 1;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float fixedDeltaTime { get; set; } = Engine.Step30;
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => _timeScale;
            set { if (value < 0) throw new ArgumentException("timeScale"); _timeScale = value; }
        }

        internal static void Advance(float step)
        {
            frameCount++;
            deltaTime = step * _timeScale;
            time += deltaTime;
            unscaledDeltaTime = step;
            unscaledTime += step;
            // All of these clocks only move when Advance is called, by the given step. In Unity,
            // realtimeSinceStartup and the unscaled times follow the real wall clock.
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = deltaTime = unscaledDeltaTime = 0;
            frameCount = 0; _timeScale = 1;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static partial class Debug
    {
        /// <summary>Every logged line also goes here (the host and tests listen).</summary>
        public static event Action<string, LogType> logged;
        private static void Write(object message, LogType type)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : type + ": " + text);
            logged?.Invoke(text, type);
        }
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void LogException(Exception e) => Write(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace, LogType.Exception);
        /// <summary>
        /// DrawLine and DrawRay draw nothing in this stub. Unity draws these lines in the editor's
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0) { }
        public static void DrawRay(Vector3 a, Vector3 dir, Color c = default, float duration = 0) { }
    }

    /// <summary>Kept in PlayerPrefs.txt under Application.persistentDataPath, one key a line.</summary>
    public static partial class PlayerPrefs
    {
        private static Dictionary<string, string> values;
        private static string loadedFrom;
        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null || loadedFrom != FilePath)
                {
                    values = new Dictionary<string, string>();
                    loadedFrom = FilePath;
                    if (File.Exists(FilePath))
                        foreach (var line in File.ReadAllLines(FilePath))
                        {
                            int i = line.IndexOf('\t');
                            if (i > 0) values[Unescape(line.Substring(0, i))] = Unescape(line.Substring(i + 1));
                        }
                }
                return values;
            }
        }
        private static string Escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        private static string Unescape(string s)
        {
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    char n = s[++i];
                    sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        /// <summary>Drops the cached values, so the next read comes from the file (a restart).</summary>
        public static void Reload() { values = null; }

        public static void SetInt(string key, int value) => Values[key] = "i" + value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Values[key] = "f" + value.ToString("R", CultureInfo.InvariantCulture);
        public static void SetString(string key, string value) => Values[key] = "s" + value;
        public static int GetInt(string key, int defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v[0] == 'i' && int.TryParse(v.Substring(1), NumberStyles.Integer, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0)
            => Values.TryGetValue(key, out var v) && v[0] == 'f' && float.TryParse(v.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out var r) ? r : defaultValue;
        public static string GetString(string key, string defaultValue = "")
            => Values.TryGetValue(key, out var v) && v[0] == 's' ? v.Substring(1) : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        /// <summary>
        /// Values reach the file only when Save is called. Unity also writes PlayerPrefs to disk
        /// when the application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllLines(FilePath, Values.Select(kv => Escape(kv.Key) + "\t" + Escape(kv.Value)));
        }
    }

    public enum RuntimePlatform { WindowsEditor, LinuxPlayer }

    public static partial class Application
    {
        private static string _data;
        /// <summary>Set by the host: env PROGRAM_DATA, else data/ in the working directory.</summary>
        public static string persistentDataPath
        {
            get => _data ??= Environment.GetEnvironmentVariable("PROGRAM_DATA") is string d && d.Length > 0 ? d : Path.Combine(Directory.GetCurrentDirectory(), "data");
            set => _data = value;
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string dataPath => AppContext.BaseDirectory;
        public static int targetFrameRate { get; set; } = -1;
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static string version { get; set; } = "1.0";
        public static string identifier { get; set; } = "com.program.game";
        public static string productName { get; set; } = "Program";
        /// <summary>Every URL opened is recorded here; nothing is launched, but as on a phone the app loses
        /// the focus on the next frame (the browser opens) and gets it back (the player returns).</summary>
        public static readonly List<string> openedUrls = new List<string>();
        public static void OpenURL(string url) { openedUrls.Add(url); Debug.Log("OpenURL " + url); Engine.focusAway = true; }
        /// <summary>
        /// Quit does nothing in this stub. Unity's Application.Quit closes the player.
        /// </summary>
        public static void Quit() { }
    }


    public static class SleepTimeout { public const int NeverSleep = -1; }

    public static partial class Screen
    {
        /// <summary>
        /// Here the screen size is a fixed value that can be set. In Unity, Screen.width and height
        /// are read-only and report the real window.
        /// </summary>
        public static int width { get; set; } = 1920;
        public static int height { get; set; } = 1080;
        public static int sleepTimeout { get; set; }
    }

    public partial class TextAsset : Object
    {
        private readonly string _text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text; }
        public string text => _text;
    }

    /// <summary>Blank art: textures, sprites, meshes, materials, clips carry only their name.</summary>
    public partial class Texture : Object { public int width { get; set; } public int height { get; set; } }
    public partial class Texture2D : Texture
    {
        public Texture2D() { }
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }
    public partial class Sprite : Object
    {
        public Texture2D texture { get; set; }
    }
    public partial class Mesh : Object { }
    public partial class Material : Object
    {
        public Material() { }
        public Material(Material source) { name = source?.name; color = source?.color ?? Color.white; CopyProps(source); }
        public Color color { get; set; } = Color.white;
    }
    public partial class AudioClip : Object { public float length { get; set; } }

    public static partial class Resources
    {
        private static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        private static readonly string[] textExt = { ".xml", ".txt", ".csv", ".json", ".bytes" };
        /// <summary>Folder the text assets are read from: Resources/ beside the binaries.</summary>
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>The host registers prefabs (and any asset) under their Resources path.</summary>
        public static void Register(string path, Object asset) => prefabs[path] = asset;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
            if (type == typeof(TextAsset) || type == typeof(Object))
            {
                foreach (var ext in textExt)
                {
                    var file = Path.Combine(root, path + ext);
                    if (File.Exists(file)) return new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
                }
                if (type == typeof(TextAsset)) return null;
            }
            if (type == typeof(GameObject) || type == typeof(Object) || typeof(Component).IsAssignableFrom(type)) return null;
            if (type.IsAbstract) return null;
            // For any other concrete type, a blank object named after the path is always returned,
            // even if no asset exists there. Unity's Resources.Load returns null when nothing is
            // found at the path.
            var art = (Object)Activator.CreateInstance(type, true);
            art.name = Path.GetFileName(path);
            return art;
        }
        /// <summary>
        /// Nothing is freed in this stub. Unity unloads assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AsyncOperation : YieldInstruction
    {
    }

    /// <summary>
    /// These attributes ignore their arguments. Unity's editor uses them to lay out and limit the
    /// inspector.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}
