// Stand-in for the Unity engine's core services: simulated time, input, logging, the application
// and its folders, device and screen, player preferences, Resources, JSON and the math types.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;

        public RequireComponent(Type type)
        {
            this.type = type;
        }
    }

    public enum RuntimePlatform { WindowsPlayer, LinuxPlayer, Android, IPhonePlayer }

    public enum DeviceType { Unknown, Handheld, Console, Desktop }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum KeyCode { Space, Period, Escape, Alpha1, Alpha2, Alpha3, Alpha4 }

    public static class Time
    {
        internal static double timeExact;

        /// <summary>
        /// Fixed at 0.05 s, so each Step is one frame at 20 frames per second; in Unity it is the
        /// measured length of the last frame.
        /// </summary>
        public static float deltaTime { get { return 0.05f; } }

        public static float time { get { return (float)timeExact; } }

        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            timeExact += 0.05;
        }
    }

    /// <summary>
    /// Keys the host presses for one frame or holds until released; "Cancel" is Escape.
    /// </summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key) || pressed.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return pressed.Contains(key);
        }

        public static bool GetButtonDown(string buttonName)
        {
            // Any other button name gives false; Unity throws an ArgumentException for a name not
            // set up in its Input Manager.
            return buttonName == "Cancel" && GetKeyDown(KeyCode.Escape);
        }

        public static void Press(KeyCode key)
        {
            pressed.Add(key);
        }

        public static void Hold(KeyCode key, bool down)
        {
            if (down)
            {
                pressed.Add(key);
                held.Add(key);
            }
            else
            {
                held.Remove(key);
            }
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always false here; in Unity it is true in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild { get { return false; } }

        public static void Log(object message)
        {
            Application.Report(message, LogType.Log);
        }

        public static void LogWarning(object message)
        {
            Application.Report(message, LogType.Warning);
        }

        public static void LogError(object message)
        {
            Application.Report(message, LogType.Error);
        }

        public static void LogException(Exception exception)
        {
            Application.Report(exception.GetType().Name + ": " + exception.Message + "\n" + exception.StackTrace, LogType.Error);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        public static string version { get; set; } = "1.0";

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        /// <summary>
        /// The folder that holds the game's data folders; the host or a test may point it elsewhere.
        /// </summary>
        public static string dataRoot { get; set; } = Path.Combine(Path.GetTempPath(), "game-data");

        public static string persistentDataPath { get { return Folder("persistent"); } }

        public static string temporaryCachePath { get { return Folder("cache"); } }

        static string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(dataRoot, name)).FullName;
        }

        public static void OpenURL(string url)
        {
            // Only logged; Unity opens the URL.
            Debug.Log("Application.OpenURL: " + url);
        }

        internal static void Report(object message, LogType type)
        {
            // The stackTrace argument is always empty, while Unity fills it; LogException puts its
            // trace into the message text instead.
            logMessageReceived?.Invoke(message?.ToString() ?? "Null", string.Empty, type);
        }
    }

    public static class SystemInfo
    {
        public static DeviceType deviceType { get; set; } = DeviceType.Handheld;

        public static string deviceUniqueIdentifier { get; set; } = Environment.MachineName;
    }

    public static class Screen
    {
        public static int width { get; set; } = 720;

        public static int height { get; set; } = 1280;

        public static Rect safeArea { get; set; } = new Rect(0, 0, 720, 1280);

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            // fullscreen is ignored and safeArea keeps its old size.
            Screen.width = width;
            Screen.height = height;
        }
    }

    /// <summary>
    /// Kept in a file under persistentDataPath, written on Save.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, int> values;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

        static Dictionary<string, int> Values
        {
            get
            {
                return values ?? (values = File.Exists(FilePath)
                    ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(FilePath))
                    : new Dictionary<string, int>());
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            // Kept in memory until Save; Unity also writes the values when the application quits,
            // this stub does not.
            Values[key] = value;
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
    }

    /// <summary>
    /// Loads from the Resources folder beside the game: text and JSON as TextAsset, PNG as
    /// Texture2D, OGG and WAV as AudioClip; null when absent.
    /// </summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            var basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var file = new[] { ".txt", ".json", ".png", ".ogg", ".wav" }.Select(ext => basePath + ext).FirstOrDefault(File.Exists);
            switch (Path.GetExtension(file))
            {
                case ".txt":
                case ".json":
                    return new TextAsset(File.ReadAllText(file));
                case ".png":
                    var texture = new Texture2D(1, 1);
                    texture.LoadImage(File.ReadAllBytes(file));
                    return texture;
                case null:
                    return null;
                default:
                    return new AudioClip(Path.GetFileNameWithoutExtension(file));
            }
        }
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            // Newtonsoft also fills public properties and dictionaries, which Unity's JsonUtility
            // leaves empty, so data that loads here may not load in Unity.
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    public static class Mathf
    {
        public static int Max(int a, int b)
        {
            return Math.Max(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }

        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        /// <summary>
        /// Equal within a millionth of the larger magnitude.
        /// </summary>
        public static bool Approximately(float a, float b)
        {
            // Near zero this is looser than Unity, whose tolerance has no floor of 1e-6: here
            // 0.0000005 equals 0, in Unity it does not.
            return Math.Abs(a - b) <= 1e-6f * Math.Max(1f, Math.Max(Math.Abs(a), Math.Abs(b)));
        }

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public float yMax { get { return y + height; } }
    }

    public struct Color : IEquatable<Color>
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public bool Equals(Color other)
        {
            return r == other.r && g == other.g && b == other.b && a == other.a;
        }

        public override bool Equals(object other)
        {
            return other is Color c && Equals(c);
        }

        public override int GetHashCode()
        {
            return (r, g, b, a).GetHashCode();
        }

        /// <summary>
        /// Exact per channel here; Unity's == counts colours within a tiny distance of each other
        /// as equal.
        /// </summary>
        public static bool operator ==(Color x, Color y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Color x, Color y)
        {
            return !x.Equals(y);
        }
    }

    public static class ColorUtility
    {
        static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "red", "#FF0000" }, { "cyan", "#00FFFF" }, { "blue", "#0000FF" }, { "darkblue", "#0000A0" },
            { "lightblue", "#ADD8E6" }, { "purple", "#800080" }, { "yellow", "#FFFF00" }, { "lime", "#00FF00" },
            { "fuchsia", "#FF00FF" }, { "magenta", "#FF00FF" }, { "white", "#FFFFFF" }, { "silver", "#C0C0C0" },
            { "grey", "#808080" }, { "gray", "#808080" }, { "black", "#000000" }, { "orange", "#FFA500" },
            { "brown", "#A52A2A" }, { "maroon", "#800000" }, { "green", "#008000" }, { "olive", "#808000" },
            { "navy", "#000080" }, { "teal", "#008080" }, { "aqua", "#00FFFF" },
        };

        /// <summary>
        /// #RGB, #RGBA, #RRGGBB, #RRGGBBAA or a colour name.
        /// </summary>
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default(Color);
            var text = htmlString == null ? null : names.TryGetValue(htmlString.ToLowerInvariant(), out var hex) ? hex : htmlString;
            if (text == null || !text.StartsWith("#") || !text.Skip(1).All(Uri.IsHexDigit))
            {
                return false;
            }
            var digits = text.Substring(1);
            if (digits.Length == 3 || digits.Length == 4)
            {
                digits = string.Concat(digits.Select(d => new string(d, 2)));
            }
            if (digits.Length == 6)
            {
                digits += "FF";
            }
            if (digits.Length != 8)
            {
                return false;
            }
            var c = Enumerable.Range(0, 4).Select(i => Convert.ToInt32(digits.Substring(i * 2, 2), 16) / 255f).ToArray();
            color = new Color(c[0], c[1], c[2], c[3]);
            return true;
        }
    }
}
