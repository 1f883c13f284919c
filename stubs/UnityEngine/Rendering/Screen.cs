// Stand-in for UnityEngine.Screen, Resolution, Display, Cursor and QualitySettings (Unity engine): one stand-in monitor, kept state (the screen mode in PlayerPrefs, as the player keeps it).
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        // The stand-in monitor: the modes it offers, lowest first as Unity lists them; the last is its desktop mode.
        static readonly Resolution[] sModes =
        {
            new Resolution { width = 800, height = 600, refreshRate = 60 },
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 }
        };

        // The player keeps the last screen mode in its preferences and starts in it: here in PlayerPrefs, in the data folder.
        const string WidthKey = "Screenmanager Resolution Width";
        const string HeightKey = "Screenmanager Resolution Height";
        const string FullScreenKey = "Screenmanager Is Fullscreen mode";

        public static int width { get { return PlayerPrefs.GetInt(WidthKey, 1920); } }
        public static int height { get { return PlayerPrefs.GetInt(HeightKey, 1080); } }

        public static bool fullScreen
        {
            get { return PlayerPrefs.GetInt(FullScreenKey, 1) != 0; }
            set { PlayerPrefs.SetInt(FullScreenKey, value ? 1 : 0); }
        }

        public static Resolution[] resolutions { get { return (Resolution[])sModes.Clone(); } }

        public static Resolution currentResolution { get { return sModes[sModes.Length - 1]; } }

        public static void SetResolution(int width, int height, bool fullscreen) { SetResolution(width, height, fullscreen, 0); }

        public static void SetResolution(int width, int height, bool fullscreen, int preferredRefreshRate)
        {
            // Screen.width and height change at once here, where Unity applies a resolution switch
            // only when the frame ends; the refresh rate is ignored.
            PlayerPrefs.SetInt(WidthKey, width);
            PlayerPrefs.SetInt(HeightKey, height);
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display[] displays { get; } = { new Display() };
    }

    public enum CursorLockMode
    {
        None = 0,
        Locked = 1,
        Confined = 2
    }

    public enum CursorMode
    {
        Auto = 0,
        ForceSoftware = 1
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }

        // There is no pointer to draw here.
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }

        internal static void Reset()
        {
            visible = true;
            lockState = CursorLockMode.None;
        }
    }

    public enum AnisotropicFiltering
    {
        Disable = 0,
        Enable = 1,
        ForceEnable = 2
    }

    public enum ShadowResolution
    {
        Low = 0,
        Medium = 1,
        High = 2,
        VeryHigh = 3
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
        All = 2
    }

    public static class QualitySettings
    {
        static int sLevel = 5;

        public static string[] names { get; } = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int vSyncCount { get; set; } = 1;
        public static int masterTextureLimit { get; set; }
        public static AnisotropicFiltering anisotropicFiltering { get; set; } = AnisotropicFiltering.Enable;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.VeryHigh;
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static int antiAliasing { get; set; }

        public static int GetQualityLevel() { return sLevel; }

        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

        public static void SetQualityLevel(int index, bool applyExpensiveChanges)
        {
            // Only the index changes: vSyncCount, shadows and the rest keep their values, where
            // Unity loads the chosen level's settings.
            sLevel = Mathf.Clamp(index, 0, names.Length - 1);
        }

        internal static void Reset()
        {
            sLevel = 5;
            vSyncCount = 1;
            masterTextureLimit = 0;
            anisotropicFiltering = AnisotropicFiltering.Enable;
            shadowResolution = ShadowResolution.VeryHigh;
            shadows = ShadowQuality.All;
            antiAliasing = 0;
        }
    }
}
