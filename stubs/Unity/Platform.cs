// Stand-in for the Unity engine: application, screen, system, quality, logging, attributes, social and analytics.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            // The message goes to the standard error stream, while in Unity it lands in the
            // console and the player log.
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// This is a fixed value that any code can change; in Unity it is read-only and comes from
        /// the player settings.
        /// </summary>
        public static string version = "1.0.0";
        public static int targetFrameRate = -1;

        /// <summary>Prints the address; there is no browser here.</summary>
        public static void OpenURL(string url)
        {
            Console.WriteLine("open " + url);
        }

        /// <summary>The host ends once the current frame is done.</summary>
        public static void Quit()
        {
            Engine.quitRequested = true;
        }
    }

    public struct RefreshRate
    {
        public double value;
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public RefreshRate refreshRateRatio;
    }

    public static class Screen
    {
        public static bool fullScreen = true;

        /// <summary>
        /// This stub always reports 1920 by 1080 at 60 Hz, while Unity reports the display's actual
        /// mode.
        /// </summary>
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080, refreshRateRatio = new RefreshRate { value = 60 } };

        /// <summary>
        /// Width and height are ignored and only the full-screen flag is kept, whereas Unity
        /// changes the resolution.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            fullScreen = fullscreen;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    /// <summary>The machine's own memory and cores; no graphics card or clock speed is known here.</summary>
    public static class SystemInfo
    {
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));

        public static int graphicsMemorySize => 0;

        public static int processorCount => Environment.ProcessorCount;

        public static int processorFrequency => 0;
    }

    public static class QualitySettings
    {
        static int _level;

        public static void SetQualityLevel(int index)
        {
            _level = index;
        }

        public static int GetQualityLevel()
        {
            return _level;
        }
    }

    public class Sprite : Object
    {
    }

    public class AudioClip : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public readonly string header;

        public HeaderAttribute(string header)
        {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ColorUsageAttribute : Attribute
    {
        public ColorUsageAttribute(bool showAlpha, bool hdr)
        {
        }
    }

    /// <summary>No platform user signs in here: authentication and reports answer false.</summary>
    public static class Social
    {
        sealed class LocalUser : SocialPlatforms.ILocalUser
        {
            public string userName => "";
            public string id => "";
            public bool underage => false;
            public bool authenticated => false;

            public void Authenticate(Action<bool> callback)
            {
                callback(false);
            }
        }

        public static SocialPlatforms.ILocalUser localUser { get; } = new LocalUser();

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            callback(false);
        }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            callback(false);
        }

        public static void LoadAchievements(Action<SocialPlatforms.IAchievement[]> callback)
        {
            callback(new SocialPlatforms.IAchievement[0]);
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
        string id { get; }
        bool underage { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        double percentCompleted { get; }
        DateTime lastReportedDate { get; }
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsSessionInfo
    {
        /// <summary>Made once and kept in the prefs file.</summary>
        public static string userId
        {
            get
            {
                if (!PlayerPrefs.HasKey("unity.userId"))
                {
                    PlayerPrefs.SetString("unity.userId", Guid.NewGuid().ToString("N"));
                    PlayerPrefs.Save();
                }
                return PlayerPrefs.GetString("unity.userId");
            }
        }
    }
}
