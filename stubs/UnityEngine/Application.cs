// Stand-in for the Unity engine (UnityEngine): Application, Screen, Debug, GUI, Gizmos.
using System;
using System.Globalization;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
        Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean,
        Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
        Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public class Application
    {
        // ISO 639-1 codes in SystemLanguage order, Afrikaans to Vietnamese.
        private static readonly string[] _languageCodes =
        {
            "af", "ar", "eu", "be", "bg", "ca", "zh", "cs", "da", "nl", "en", "et", "fo", "fi", "fr", "de", "el", "he", "hu",
            "is", "id", "it", "ja", "ko", "lv", "lt", "no", "pl", "pt", "ro", "ru", "sh", "sk", "sl", "es", "sv", "th", "tr",
            "uk", "vi"
        };

        public static bool runInBackground { get; set; }
        public static int targetFrameRate { get; set; } = -1;

        // A Linux player; a host or test may pretend to be another platform.
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        // From CultureInfo.CurrentUICulture; English when the language is not one of Unity's.
        public static SystemLanguage systemLanguage
        {
            get
            {
                CultureInfo culture = CultureInfo.CurrentUICulture;
                string code = culture.TwoLetterISOLanguageName;
                if (code == "zh")
                {
                    string n = culture.Name;
                    bool traditional = n.Contains("Hant") || n.EndsWith("TW") || n.EndsWith("HK") || n.EndsWith("MO");
                    return traditional ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                }
                code = code == "nb" || code == "nn" ? "no" : code == "sr" || code == "hr" || code == "bs" ? "sh" : code;
                int index = Array.IndexOf(_languageCodes, code);
                return index < 0 ? SystemLanguage.English : (SystemLanguage)index;
            }
        }

        // The output folder, without a trailing slash.
        internal static string dataPath
        {
            get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); }
        }

        public static string streamingAssetsPath
        {
            get { return dataPath + "/StreamingAssets"; }
        }

        public static string persistentDataPath
        {
            get
            {
                string path = dataPath + "/PersistentData";
                Directory.CreateDirectory(path);
                return path;
            }
        }

        [Obsolete("Use SceneManager.LoadScene")]
        public static void LoadLevel(string name)
        {
            SceneManager.LoadScene(name, LoadSceneMode.Single);
        }
    }

    public enum ScreenOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4,
        AutoRotation = 5
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public sealed class Screen
    {
        /// <summary>
        /// Width and height are fixed at 1920 by 1080 in this stub, and orientation at
        /// LandscapeLeft, whereas Unity reports the device's current screen size and orientation.
        /// </summary>
        public static int width
        {
            get { return 1920; }
        }

        public static int height
        {
            get { return 1080; }
        }

        public static ScreenOrientation orientation
        {
            get { return ScreenOrientation.LandscapeLeft; }
        }

        /// <summary>
        /// Only stored in this stub. In Unity, setting it to SleepTimeout.NeverSleep keeps the
        /// device's screen from dimming.
        /// </summary>
        public static int sleepTimeout { get; set; }
    }

    // One line per message on the console.
    public sealed class Debug
    {
        public static void Log(object message)
        {
            Console.Out.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Out.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Out.WriteLine("Error: " + message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        // For exceptions thrown by the game's scripts inside the player loop.
        internal static void LogException(Exception exception)
        {
            string where = exception.StackTrace == null ? string.Empty : " " + exception.StackTrace.Split('\n')[0].Trim();
            LogError(exception.GetType().FullName + ": " + exception.Message + where);
        }
    }

    // Immediate-mode GUI. The host clicks with Click, a point in GUI coordinates (pixels from the screen's top-left):
    // during the next frame's OnGUI pass the first Button or Toggle whose rect holds the point takes it once; a click
    // that no control takes is dropped at the end of that frame.
    public class GUI
    {
        private static Vector2? _nextClick;
        private static Vector2? _click;

        public static void Click(Vector2 point)
        {
            _nextClick = point;
        }

        public static bool Button(Rect position, string text)
        {
            return TakeClick(position);
        }

        public static bool Toggle(Rect position, bool value, string text)
        {
            return TakeClick(position) ? !value : value;
        }

        internal static void BeginFrame()
        {
            _click = _nextClick;
            _nextClick = null;
        }

        internal static void EndFrame()
        {
            _click = null;
        }

        private static bool TakeClick(Rect position)
        {
            if (_click == null || !position.Contains(_click.Value))
            {
                return false;
            }
            _click = null;
            return true;
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the text in the rect.
        /// </summary>
        public static void Label(Rect position, string text)
        {
        }
    }

    public sealed class Gizmos
    {
        public static Color color { get; set; }

        /// <summary>
        /// Draws nothing here, unlike Unity, which draws a solid sphere as a gizmo.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius)
        {
        }
    }
}
