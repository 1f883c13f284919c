/*
 * Loads, holds, applies and saves the game's user settings through one static class. LoadSettings
 * starts a coroutine that reads config.ini through the platform file layer, parses each INI value
 * into the shared sCurrentSettings object and pushes the audio and video values into Unity. When
 * no file comes back, it instead reads the running engine state and writes a fresh config.ini. The
 * Save methods write sections of sCurrentSettings into the one cached INIParser and can flush it
 * to disk, so LoadSettings is expected to run first. Video edits can be snapshotted into a second
 * SettingFields and rolled back, and the Apply methods map the stored values onto QualitySettings,
 * the audio mixer and scene objects.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;
using MovementEffects;

public class SettingsData
{
    /// <summary>
    /// Axis inversion choice for each input group; the INI stores the member name as text, which
    /// AxisModeStringToEnum maps back.
    /// </summary>
    public enum AxisMode
    {
        Normal,
        HInverted,
        VInverted,
        BothInverted,
    }

    /// <summary>
    /// Key names inside the INI sections; renaming one makes values in existing config.ini files
    /// unreadable, so they fall back to the defaults passed to ReadValue.
    /// </summary>
    private const string cINIResolutionHKey = "ResolutionHorizontal";
    private const string cINIResolutionVKey = "ResolutionVertical";
    private const string cINIDisplayKey = "Display";
    private const string cINIFullScreenKey = "FullScreen";
    private const string cINIVSyncKey = "VSync";

    private const string cINITextureResKey = "TextureResolution";
    private const string cINIShadowQualityKey = "ShadowQuality";
    private const string cINIPostFXKey = "PostEffects";
    private const string cINIAntialiasingKey = "Antialiasing";
    private const string cINIAnisotropicKey = "AnisotropicFilter";
    private const string cINIGammaKey = "GammaCorrection";

    /// <summary>
    /// The master and music keys double as the exposed parameter names on the audio mixer in
    /// ApplyAudioSettings and FetchCurrentSettings, so renaming them also changes which mixer
    /// parameter is read and set.
    /// </summary>
    private const string cINIMasterVolumeKey = "MasterVolume";
    private const string cINIMusicVolumeKey = "MusicVolume";
    private const string cINIEffectsVolumeKey = "EffectsVolume";

    private const string cINIUIPaddingKey = "UIPadding";
    private const string cINIVibrationOneKey = "VibrationPlayerOne";
    private const string cINIVibrationTwoKey = "VibrationPlayerTwo";
    
    private const string cINICursorModeKey = "CursorMode";
    private const string cINICursorConfinedKey = "ConfinedCursor";
    private const string cINIDownUnderKey = "DownUnder";

    private const string cINIMoveAxes = "MoveAxes";
    private const string cINIAimAxes = "AimAxes";
    private const string cINIMenuAxes = "MenuAxes";

    private const string cINISteeringMode = "SteeringMode";

    #region Variables

    // Default Settings
    public class SettingFields
{
        /// <summary>
        /// Starts from the current window size and the monitor's refresh rate, captured when each
        /// SettingFields instance is constructed, so the static instances take the screen size at
        /// class initialization.
        /// </summary>
        public Resolution Resolution = new Resolution
        {
            width = Screen.width,
            refreshRate = Screen.currentResolution.refreshRate,
            height = Screen.height
        };
        public int Display = 0;
        public bool FullScreen = true;
        public bool VSync = true;
    
        /// <summary>
        /// Stored as 2 minus QualitySettings.masterTextureLimit, so 2 means full-size textures, 1
        /// half size and 0 quarter size.
        /// </summary>
        public int TextureResolution = 2;
        /// <summary>
        /// When applied, this value is passed to QualitySettings.SetQualityLevel as the quality
        /// level index.
        /// </summary>
        public int ShadowQuality = 3;
        public bool PostFX = true;
        /// <summary>
        /// 0 turns anti-aliasing off; any positive value enables it and is also passed on as the
        /// method number to PostFxSwitch.
        /// </summary>
        public int AntiAliasing = 2;
        public bool AnisoFilter = true;
        public float GammaCorrection = 1f;
        public int CursorMode = 0;
        public bool CursorConfined = true;
        public bool DownUnder = false;
    
        /// <summary>
        /// Volumes are 0..1 slider positions, mapped to decibels only when written to the mixer.
        /// </summary>
        public float MasterVolume = 0.8666667f;
        public float MusicVolume = 0.8666667f;
        public float EffectsVolume = 0.8666667f;

        public float UIPadding = 0f;
        public bool VibrationOne = true;
        public bool VibrationTwo = true;

        public AxisMode AimAxes = AxisMode.Normal;
        public AxisMode MoveAxes = AxisMode.Normal;
        public AxisMode MenuAxes = AxisMode.Normal;

        public int SteeringMode = 0;

        /// <summary>
        /// Copies the video-menu fields, including cursor, gamma and UI padding, but leaves the
        /// audio, vibration, axis and steering fields alone. Resolution is a struct, so it is
        /// copied by value and later edits to either object do not reach the other.
        /// </summary>
        public void CopyVideoSettingsFrom(SettingFields fromFields)
        {
            Resolution = fromFields.Resolution;
            Display = fromFields.Display;
            FullScreen = fromFields.FullScreen;
            VSync = fromFields.VSync;
            TextureResolution = fromFields.TextureResolution;
            ShadowQuality = fromFields.ShadowQuality;
            PostFX = fromFields.PostFX;
            AntiAliasing = fromFields.AntiAliasing;
            AnisoFilter = fromFields.AnisoFilter;
            GammaCorrection = fromFields.GammaCorrection;
            CursorMode = fromFields.CursorMode;
            CursorConfined = fromFields.CursorConfined;
            DownUnder = fromFields.DownUnder;
            UIPadding = fromFields.UIPadding;
        }
    }

    /// <summary>
    /// The live settings object that every load, save and apply method reads or writes; it holds
    /// the constructor defaults until loading finishes.
    /// </summary>
    public static SettingFields sCurrentSettings = new SettingFields();

    // Cached settings
    private static SettingFields sTemporarySettings = new SettingFields();
    // Cached audio mixer
    private static AudioMixer sMixer;

    #endregion //Variables

    /// <summary>
    /// Single parser holding the whole config text in memory; loads and saves both go through it,
    /// and SaveSettingsIniToFile writes its full text out.
    /// </summary>
    static INIParser sConfigINI;

    static readonly string cINIVideoSection = "Video";
    static readonly string cINIAudioSection = "Audio";
    static readonly string cINIUISection = "UI";
    static readonly string cINIInputSection = "Input";

    /// <summary>
    /// Set true at the end of the load coroutine on both the file and the no-file path.
    /// </summary>
    static bool settingsLoaded = false;
    /// <summary>
    /// Case-sensitive name match; any other text, including a null string, takes the default label
    /// and gives Normal.
    /// </summary>
    static private AxisMode AxisModeStringToEnum(string modeString)
    {
        switch (modeString)
        {
            default:
            case "Normal":
                return AxisMode.Normal;
            case "HInverted":
                return AxisMode.HInverted;
            case "VInverted":
                return AxisMode.VInverted;
            case "BothInverted":
                return AxisMode.BothInverted;
        }
    }

    /// <summary>
    /// Lets callers poll for the end of the asynchronous load, since LoadSettings returns before
    /// any value is read.
    /// </summary>
    public static bool SettingsLoaded { get { return settingsLoaded; } }

    /// <summary>
    /// Returns at once; values arrive in sCurrentSettings over later frames through the coroutine,
    /// so check SettingsLoaded before relying on them.
    /// </summary>
    public static void LoadSettings()
    {
        Timing.RunCoroutine(LoadSettingsCoroutine());
    }

    /// <summary>
    /// Waits for the platform file callback, then takes one of two paths: parse an existing file
    /// and apply it, or build a new file from the running engine state.
    /// </summary>
    private static IEnumerator<float> LoadSettingsCoroutine()
    {
        // Both the success and error callbacks set this flag, so the wait loop ends whichever way
        // the load goes; on error the buffer stays null.
        bool loadingFinished = false;

        byte[] fileBuffer = null;
        PlatformPC.PlatformFileAccess.LoadDataFile("config.ini",
                delegate (byte[] buffer)
                {
                    fileBuffer = buffer;
                    loadingFinished = true;
                },
                delegate () //error handler
                {
                    loadingFinished = true;
                });


        // Yields once per pass until a callback has fired; if the callbacks ran synchronously, the
        // loop is skipped.
        while (!loadingFinished)
        {
            yield return 0;
        }

        if(fileBuffer != null)
        {
            // ASCII decoding turns any non-ASCII byte into a question mark, so the file is
            // expected to hold plain ASCII text.
            string iniStr = System.Text.Encoding.ASCII.GetString(fileBuffer);

            if (null == sConfigINI)
            {
                sConfigINI = new INIParser();
            }
            sConfigINI.OpenFromString(iniStr);

            #region Video Settings
            // Each ReadValue supplies the text used when the key is absent; these mirror the
            // SettingFields defaults, except that the resolution falls back to 800x600 instead of
            // the screen size.
            string resH = sConfigINI.ReadValue(cINIVideoSection, cINIResolutionHKey, "800");
            string resV = sConfigINI.ReadValue(cINIVideoSection, cINIResolutionVKey, "600");
            string display = sConfigINI.ReadValue(cINIVideoSection, cINIDisplayKey, "0");
            string fullscr = sConfigINI.ReadValue(cINIVideoSection, cINIFullScreenKey, "true");
            string vsync = sConfigINI.ReadValue(cINIVideoSection, cINIVSyncKey, "true");

            string texres = sConfigINI.ReadValue(cINIVideoSection, cINITextureResKey, "2");
            string shadows = sConfigINI.ReadValue(cINIVideoSection, cINIShadowQualityKey, "3");
            string postFx = sConfigINI.ReadValue(cINIVideoSection, cINIPostFXKey, "true");
            string antialias = sConfigINI.ReadValue(cINIVideoSection, cINIAntialiasingKey, "2");
            string aniso = sConfigINI.ReadValue(cINIVideoSection, cINIAnisotropicKey, "true");
            string gamma = sConfigINI.ReadValue(cINIVideoSection, cINIGammaKey, "1");
            string cursor = sConfigINI.ReadValue(cINIVideoSection, cINICursorModeKey, "0");
            string confined = sConfigINI.ReadValue(cINIVideoSection, cINICursorConfinedKey, "true");
            string downunder = sConfigINI.ReadValue(cINIVideoSection, cINIDownUnderKey, "false");
            #endregion Video Settings

            #region Audio Settings
            string masterVol = sConfigINI.ReadValue(cINIAudioSection, cINIMasterVolumeKey, "0.8666667");
            string musicVol = sConfigINI.ReadValue(cINIAudioSection, cINIMusicVolumeKey, "0.8666667");
            string fxVol = sConfigINI.ReadValue(cINIAudioSection, cINIEffectsVolumeKey, "0.8666667");
            #endregion Audio Settings

            #region UI Settings
            string uiPadding = sConfigINI.ReadValue(cINIUISection, cINIUIPaddingKey, "0");
            string uiVibOne = sConfigINI.ReadValue(cINIUISection, cINIVibrationOneKey, "true");
            string uiVibTwo = sConfigINI.ReadValue(cINIUISection, cINIVibrationTwoKey, "true");
            #endregion UI Settings

            #region Input Settings
            // Axis modes are read as enum names rather than numbers.
            string aimAxis = sConfigINI.ReadValue(cINIInputSection, cINIAimAxes, "Normal" ); 
            string moveAxis = sConfigINI.ReadValue(cINIInputSection, cINIMoveAxes, "Normal");
            string menuAxis = sConfigINI.ReadValue(cINIInputSection, cINIMenuAxes, "Normal");
            string steeringMode = sConfigINI.ReadValue(cINIInputSection, cINISteeringMode, "0");
            #endregion Input Settings

            // Video Settings
            ParseResolution(resH, resV);
            // int.TryParse and bool.TryParse write 0 or false on failure, so a present but
            // malformed value becomes 0 or false rather than the default; for example
            // FullScreen=yes yields false. Bool parsing ignores case, so the "True" written by
            // bool.ToString reads back.
            int.TryParse(display, out sCurrentSettings.Display);
            bool.TryParse(fullscr, out sCurrentSettings.FullScreen);
            bool.TryParse(vsync, out sCurrentSettings.VSync);

            int.TryParse(texres, out sCurrentSettings.TextureResolution);
            int.TryParse(shadows, out sCurrentSettings.ShadowQuality);
            bool.TryParse(postFx, out sCurrentSettings.PostFX);
            int.TryParse(antialias, out sCurrentSettings.AntiAliasing);

            // A malformed value yields 1 here, and the same holds for the volumes and UI padding
            // below.
            ParseStringToFloat(gamma, out sCurrentSettings.GammaCorrection);
            
            bool.TryParse(aniso, out sCurrentSettings.AnisoFilter);

            int.TryParse(cursor, out sCurrentSettings.CursorMode);

            bool.TryParse(confined, out sCurrentSettings.CursorConfined);

            bool.TryParse(downunder, out sCurrentSettings.DownUnder);

            // Audio Settings
            ParseStringToFloat(masterVol, out sCurrentSettings.MasterVolume);
            ParseStringToFloat(musicVol, out sCurrentSettings.MusicVolume);
            ParseStringToFloat(fxVol, out sCurrentSettings.EffectsVolume);

            // UI settings
            ParseStringToFloat(uiPadding, out sCurrentSettings.UIPadding);
            bool.TryParse(uiVibOne, out sCurrentSettings.VibrationOne);
            bool.TryParse(uiVibTwo, out sCurrentSettings.VibrationTwo);

            // Input settings
            sCurrentSettings.AimAxes = AxisModeStringToEnum(aimAxis);
            sCurrentSettings.MoveAxes = AxisModeStringToEnum(moveAxis);
            sCurrentSettings.MenuAxes = AxisModeStringToEnum(menuAxis);

            int.TryParse(steeringMode, out sCurrentSettings.SteeringMode);
            // Apply settings to Unity
            ApplyAudioSettings();
            ApplyVideoSettings();
        }
        else
        {
            // No file or a failed read: an empty parser gives the Save calls below somewhere to
            // write.
            if (null == sConfigINI)
            {
                sConfigINI = new INIParser();
            }
            sConfigINI.OpenFromString(string.Empty);

            //Fetch current runtime settings
            FetchCurrentSettings();

            //save the default settings to file
            SaveVideoSettings(false);
            // Each section is written to the parser with alsoSaveToFile false, so the file is
            // written once, by SaveSettingsIniToFile below.
            SaveUISettings(false);
            SaveAudioSettings(false);

            SaveSettingsIniToFile();
        }

        // Reached on both branches, after the settings are applied or after the new file has been
        // requested.
        settingsLoaded = true;
    }

    /// <summary>
    /// Accepts comma or dot decimals and parses with the invariant culture. Example: "0,75" becomes
    /// "0.75" and yields 0.75; "1,234.5" becomes "1.234.5", fails and yields 1.
    /// </summary>
    private static void ParseStringToFloat(string floatString, out float floatValue)
    {
        //Normalize the inputString, some configs can have comma as a decimal seperator
        string normalizedFloat = floatString.Replace(',', '.');

        float defaultFloat = 1f;

        // TryParse leaves 0 on failure, so an unreadable value gets the default back.
        if (!float.TryParse(normalizedFloat, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out defaultFloat))
        {
            defaultFloat = 1f;
        }

        floatValue = defaultFloat;
    }

    /// <summary>
    /// Writes width and height directly into the Resolution struct held by sCurrentSettings,
    /// leaving its refreshRate unchanged. Example: "1920" and "abc" give 1920x600.
    /// </summary>
    private static void ParseResolution(string width, string height)
    {
        int horizontalDefault = 800;
        int verticalDefault = 600;

        // As above: an unreadable size falls back to 800x600, not 0.
        if (!int.TryParse(width, out horizontalDefault))
        {
            horizontalDefault = 800;
        }
        if (!int.TryParse(height, out verticalDefault))
        {
            verticalDefault = 600;
        }

        sCurrentSettings.Resolution.width = horizontalDefault;
        sCurrentSettings.Resolution.height = verticalDefault;
    }

    /// <summary>
    /// Encodes the parser's whole text as ASCII and saves it as config.ini from offset 0 for its
    /// full length; does nothing if no parser exists yet.
    /// </summary>
    static void SaveSettingsIniToFile()
    {
        if (null != sConfigINI)
        {
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(sConfigINI.iniString);
            PlatformPC.PlatformFileAccess.SaveDataFile(buffer, "config.ini", 0, buffer.Length);
        }
    }

    /// <summary>
    /// Copies the video fields into the parser's Video section; pass false to batch several
    /// sections before a single SaveSettingsIniToFile.
    /// </summary>
    public static void SaveVideoSettings(bool alsoSaveToFile = true)
    {
        // Reached when called before LoadSettings; the fresh empty parser then holds only the
        // sections saved from this point on.
        if (null == sConfigINI)
        {
            Debug.LogWarning("There should always be a INIParser. Have you first called LoadSettings?");
            sConfigINI = new INIParser();
            sConfigINI.OpenFromString(string.Empty);
        }

        sConfigINI.WriteValue(cINIVideoSection, cINIResolutionHKey, sCurrentSettings.Resolution.width.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIResolutionVKey, sCurrentSettings.Resolution.height.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIDisplayKey, sCurrentSettings.Display.ToString());
        // bool.ToString writes "True" or "False", which the case-insensitive bool.TryParse in the
        // load path reads back.
        sConfigINI.WriteValue(cINIVideoSection, cINIFullScreenKey, sCurrentSettings.FullScreen.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIVSyncKey, sCurrentSettings.VSync.ToString());
            
        sConfigINI.WriteValue(cINIVideoSection, cINITextureResKey, sCurrentSettings.TextureResolution.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIShadowQualityKey, sCurrentSettings.ShadowQuality.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIPostFXKey, sCurrentSettings.PostFX.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIAntialiasingKey, sCurrentSettings.AntiAliasing.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIAnisotropicKey, sCurrentSettings.AnisoFilter.ToString());
        // Gamma is formatted with the current culture, unlike the volumes; the comma replacement
        // in ParseStringToFloat still lets a value such as "1,2" load as 1.2.
        sConfigINI.WriteValue(cINIVideoSection, cINIGammaKey, sCurrentSettings.GammaCorrection.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINICursorModeKey, sCurrentSettings.CursorMode.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINICursorConfinedKey, sCurrentSettings.CursorConfined.ToString());
        sConfigINI.WriteValue(cINIVideoSection, cINIDownUnderKey, sCurrentSettings.DownUnder.ToString());

        if (alsoSaveToFile)
        {
            SaveSettingsIniToFile();
        }
    }

    public static void SaveAudioSettings(bool alsoSaveToFile = true)
    {
        if (null == sConfigINI)
        {
            Debug.LogWarning("There should always be a INIParser. Have you first called LoadSettings?");

            sConfigINI = new INIParser();
            sConfigINI.OpenFromString(string.Empty);
        }

        // Fixed seven-decimal invariant format, so the default 0.8666667 is written as "0.8666667"
        // and reads back unchanged.
        sConfigINI.WriteValue(cINIAudioSection, cINIMasterVolumeKey, sCurrentSettings.MasterVolume.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture));
        sConfigINI.WriteValue(cINIAudioSection, cINIMusicVolumeKey, sCurrentSettings.MusicVolume.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture));
        sConfigINI.WriteValue(cINIAudioSection, cINIEffectsVolumeKey, sCurrentSettings.EffectsVolume.ToString("0.0000000", System.Globalization.CultureInfo.InvariantCulture));
        
        if (alsoSaveToFile)
        {
            SaveSettingsIniToFile();
        }
    }

    /// <summary>
    /// Writes the UI section and also stores the steering mode in the Input section.
    /// </summary>
    public static void SaveUISettings(bool alsoSaveToFile = true)
    {
        if (null == sConfigINI)
        {
            Debug.LogWarning("There should always be a INIParser. Have you first called LoadSettings?");

            sConfigINI = new INIParser();
            sConfigINI.OpenFromString(string.Empty);
        }

        sConfigINI.WriteValue(cINIUISection, cINIUIPaddingKey, sCurrentSettings.UIPadding.ToString());
        sConfigINI.WriteValue(cINIUISection, cINIVibrationOneKey, sCurrentSettings.VibrationOne.ToString());
        sConfigINI.WriteValue(cINIUISection, cINIVibrationTwoKey, sCurrentSettings.VibrationTwo.ToString());
        sConfigINI.WriteValue(cINIInputSection, cINISteeringMode, sCurrentSettings.SteeringMode.ToString());
        if (alsoSaveToFile)
        {
            SaveSettingsIniToFile();
        }
    }

    /// <summary>
    /// Rebuilds sCurrentSettings from the engine's live state, as the load path does when no config
    /// file arrives; fields without a live source keep their current values.
    /// </summary>
    public static void FetchCurrentSettings()
    {
        // Video settings
        sCurrentSettings.Resolution = new Resolution
        {
            width = Screen.width,
            refreshRate = Screen.currentResolution.refreshRate,
            height = Screen.height
        };
        // Unity's stored monitor choice; PlayerPrefs.GetInt returns 0 when the key is missing.
        sCurrentSettings.Display = PlayerPrefs.GetInt("UnitySelectMonitor");
        sCurrentSettings.FullScreen = Screen.fullScreen;
        sCurrentSettings.VSync = QualitySettings.vSyncCount > 0;

        // Inverse of the mapping in ApplyVideoSettingsFromSavedData: a masterTextureLimit of 0
        // gives 2, and one of 2 gives 0.
        sCurrentSettings.TextureResolution = 2 - QualitySettings.masterTextureLimit;
        sCurrentSettings.ShadowQuality = (int)QualitySettings.shadowResolution;
        // AnisotropicFiltering.Disable is 0, so Enable and ForceEnable both count as on.
        sCurrentSettings.AnisoFilter = (int)QualitySettings.anisotropicFiltering > 0;

        // Audio settings
        if (null == sMixer)
        {
            // Loaded once from a Resources asset named "Main" and cached; if it is missing, the
            // volumes keep their current values.
            sMixer = Resources.Load("Main") as AudioMixer;
        }

        if (null != sMixer)
        {
            float master;
            float music;
            float sfx;
            sMixer.GetFloat(cINIMasterVolumeKey, out master);
            sMixer.GetFloat(cINIMusicVolumeKey, out music);
            // The effects volume uses the mixer parameter "FXVolume", not its INI key name.
            sMixer.GetFloat("FXVolume", out sfx);

            // Maps a mixer value in decibels back to the 0..1 slider range over the same
            // [sMinDbValue, sMaxDbValue] that ApplyAudioSettings uses, clamped.
            sCurrentSettings.MasterVolume = Mathf.InverseLerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, master);
            sCurrentSettings.MusicVolume = Mathf.InverseLerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, music);
            sCurrentSettings.EffectsVolume = Mathf.InverseLerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, sfx);
        }

        // leave the rest at default values
        // leave gamma as is
    }

    /// <summary>
    /// Call before the player edits video options; DiscardVideoSettingChanges restores this
    /// snapshot. Without a prior call, the restore goes back to the values sTemporarySettings was
    /// constructed with.
    /// </summary>
    public static void CachePreviousVideoSettings()
    {
        sTemporarySettings.CopyVideoSettingsFrom(sCurrentSettings);
    }

    /// <summary>
    /// Rolls back the video fields, then pushes them to the engine so the screen matches the
    /// restored values.
    /// </summary>
    public static void DiscardVideoSettingChanges()
    {
        sCurrentSettings.CopyVideoSettingsFrom(sTemporarySettings);

        ApplyVideoSettings();
    }

    public static void ApplyVideoSettings()
    {
        ApplyVideoSettingsFromSavedData();
    }

    /// <summary>
    /// Pushes the stored quality, texture, vsync, anisotropy, post-processing and gamma values to
    /// Unity and to scene objects. Each scene object is skipped when absent, so a call made before
    /// the scene loads leaves those parts unset until a later call.
    /// </summary>
    private static void ApplyVideoSettingsFromSavedData()
    {
        // The quality level and the texture limit are only set when they differ from the current
        // ones.
        if(sCurrentSettings.ShadowQuality != QualitySettings.GetQualityLevel())
        {
            QualitySettings.SetQualityLevel(sCurrentSettings.ShadowQuality);
        }

        // Example: TextureResolution 1 gives masterTextureLimit 1, the half-size mip level.
        if(2 - sCurrentSettings.TextureResolution != QualitySettings.masterTextureLimit)
        {
            QualitySettings.masterTextureLimit = 2 - sCurrentSettings.TextureResolution;
            Debug.Log("TEX RES: " + QualitySettings.masterTextureLimit);
        }

        // One vertical blank per frame when on, none when off.
        QualitySettings.vSyncCount = sCurrentSettings.VSync ? 1 : 0;

        QualitySettings.anisotropicFiltering = sCurrentSettings.AnisoFilter ? AnisotropicFiltering.ForceEnable : AnisotropicFiltering.Disable;
        // Scene search for the post-processing switch; if none exists, the post-processing and
        // anti-aliasing choices are not applied on this call.
        PostFxSwitch postFx = Object.FindObjectOfType<PostFxSwitch>();
        
        if (null != postFx)
        {
            postFx.SetPostFxActive(sCurrentSettings.PostFX);
            postFx.SetAnitAliasingActive((sCurrentSettings.AntiAliasing > 0));
            postFx.SetAnitAliasingMethod(sCurrentSettings.AntiAliasing);
        }

        if (KeyTipManager.hasInstance)
        {
            KeyTipManager.RefreshCursorState();
        }

        // Gamma goes to the color correction component; without an instance it stays unapplied
        // until a later call.
        if(null != ColorCorrectionValue.Instance)
        {
            ColorCorrectionValue.Instance.BrightnessSettingChangeCallback(sCurrentSettings.GammaCorrection);
        }
    }

#region WiiU
    /// <summary>
    /// Fixed profile that overrides the stored values: post-processing and anti-aliasing off, vsync
    /// on. It writes AntiAliasing, AnisoFilter and VSync back into sCurrentSettings, so a following
    /// SaveVideoSettings stores them.
    /// </summary>
    private static void ApplyVideoSettingsWiiU()
    {
        PostFxSwitch postFx = Object.FindObjectOfType<PostFxSwitch>();
        if (null != postFx)
        {
            postFx.SetPostFxActive(false);
            postFx.SetAnitAliasingActive(false);
        }

        sCurrentSettings.AntiAliasing = 0;
        sCurrentSettings.AnisoFilter = true;
        sCurrentSettings.VSync = true;

        QualitySettings.vSyncCount = 1;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;

        if (KeyTipManager.hasInstance)
        {
            KeyTipManager.RefreshCursorState();
        }

        if (null != ColorCorrectionValue.Instance)
        {
            ColorCorrectionValue.Instance.BrightnessSettingChangeCallback(sCurrentSettings.GammaCorrection);
        }
    }
#endregion

    /// <summary>
    /// Same pattern as the profile above, but post-processing stays on and anisotropic filtering is
    /// stored as off.
    /// </summary>
    private static void ApplyVideoSettingsConsoles()
    {
        // Disable anti-aliasing on consoles
        PostFxSwitch postFx = Object.FindObjectOfType<PostFxSwitch>();

        if (null != postFx)
        {
            postFx.SetPostFxActive(true);
            postFx.SetAnitAliasingActive(false);
        }
        sCurrentSettings.AntiAliasing = 0;
        sCurrentSettings.AnisoFilter = false;
        sCurrentSettings.VSync = true;

        QualitySettings.vSyncCount = 1;
        QualitySettings.anisotropicFiltering = AnisotropicFiltering.Disable;

        if (KeyTipManager.hasInstance)
        {
            KeyTipManager.RefreshCursorState();
        }

        if (null != ColorCorrectionValue.Instance)
        {
            ColorCorrectionValue.Instance.BrightnessSettingChangeCallback(sCurrentSettings.GammaCorrection);
        }
    }

    /// <summary>
    /// Maps each 0..1 slider value linearly into the VolumeSetting decibel range and sets the
    /// matching exposed mixer parameter. For a range of -80 to 0 dB, 0.5 gives -40. Mathf.Lerp
    /// clamps its fraction, so 1.5 read from the file sets the maximum.
    /// </summary>
    public static void ApplyAudioSettings()
    {
        if (null == sMixer)
        {
            sMixer = Resources.Load("Main") as AudioMixer;
        }

        if (null != sMixer)
        {
            float master = Mathf.Lerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, sCurrentSettings.MasterVolume);
            float music = Mathf.Lerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, sCurrentSettings.MusicVolume);
            float sfx = Mathf.Lerp(VolumeSetting.sMinDbValue, VolumeSetting.sMaxDbValue, sCurrentSettings.EffectsVolume);

            sMixer.SetFloat(cINIMasterVolumeKey, master);
            sMixer.SetFloat(cINIMusicVolumeKey, music);
            sMixer.SetFloat("FXVolume", sfx);
        }
    }
}
