using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Task = U3D.Threading.Tasks.Task;

public class SettingsTests
{
    /// <summary>
    /// Parses the config.ini that the settings wrote into the given data folder.
    /// </summary>
    static INIParser ReadConfig(string dir)
    {
        // The settings may still be writing config.ini on a worker, so this waits for them first;
        // otherwise the read could find the file missing or only partly written.
        Task.WaitForWorkers();
        INIParser ini = new INIParser();
        ini.OpenFromString(File.ReadAllText(Path.Combine(dir, "config.ini")));
        return ini;
    }

    static void LoadSettings()
    {
        SettingsData.LoadSettings();
        // Loading runs on a worker, so frames are driven until the loaded flag is set. The assert
        // fails the test if the flag never comes.
        SavesFixture.RunUntil(() => SettingsData.SettingsLoaded);
        Assert.True(SettingsData.SettingsLoaded);
    }

    [Fact]
    public void WithoutConfigTheLiveStateIsWritten()
    {
        string dir = SavesFixture.FreshEngine(typeof(SettingsData));
        // With no config.ini, the file that gets written is taken from this live screen and sync
        // state, so that state must be set before loading.
        Screen.SetResolution(1280, 720, false);
        QualitySettings.vSyncCount = 0;

        LoadSettings();

        INIParser ini = ReadConfig(dir);
        Assert.Equal("1280", ini.ReadValue("Video", "ResolutionHorizontal", ""));
        Assert.Equal("720", ini.ReadValue("Video", "ResolutionVertical", ""));
        Assert.Equal("False", ini.ReadValue("Video", "FullScreen", ""));
        Assert.Equal("False", ini.ReadValue("Video", "VSync", ""));
        // The mixer's 0 dB is the top of the volume range.
        Assert.Equal("1.0000000", ini.ReadValue("Audio", "MasterVolume", ""));
        Assert.Equal("True", ini.ReadValue("UI", "VibrationPlayerOne", ""));
    }

    [Fact]
    public void ConfigIsReadAndApplied()
    {
        string dir = SavesFixture.FreshEngine(typeof(SettingsData));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "config.ini"),
            "[Video]\nResolutionHorizontal=1280\nResolutionVertical=720\nFullScreen=False\nVSync=False\n" +
            "TextureResolution=1\nShadowQuality=2\nGammaCorrection=1.4\n" +
            "[Audio]\nMasterVolume=0.5\nMusicVolume=0\nEffectsVolume=1\n");
        // The gamma value lands on this component, so it has to exist before loading or the gamma
        // check has nothing to read.
        ColorCorrectionValue gamma = new GameObject("Main Camera").AddComponent<ColorCorrectionValue>();

        LoadSettings();

        SettingsData.SettingFields s = SettingsData.sCurrentSettings;
        Assert.Equal(1280, s.Resolution.width);
        Assert.Equal(720, s.Resolution.height);
        Assert.False(s.FullScreen);
        Assert.Equal(1.4f, gamma.GammaValue);
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        Assert.Equal(1, QualitySettings.masterTextureLimit);
        Assert.Equal(0, QualitySettings.vSyncCount);
        AudioMixer mixer = Resources.Load("Main") as AudioMixer;
        float master, music, fx;
        mixer.GetFloat("MasterVolume", out master);
        mixer.GetFloat("MusicVolume", out music);
        mixer.GetFloat("FXVolume", out fx);
        // Master 0.5 maps to -17 dB and music 0 maps to -30 dB. Effects at 1 reads -4 dB, not the
        // master's 0 dB.
        Assert.Equal(-17f, master, 3);
        Assert.Equal(-30f, music, 3);
        Assert.Equal(-4f, fx, 3);
    }

    [Fact]
    public void SavedSettingsAreReadBackAndDiscardRestores()
    {
        string dir = SavesFixture.FreshEngine(typeof(SettingsData));
        LoadSettings();
        SettingsData.SettingFields s = SettingsData.sCurrentSettings;
        s.Resolution = new Resolution { width = 800, height = 600 };
        s.FullScreen = false;
        s.DownUnder = true;
        s.ShadowQuality = 1;
        s.MasterVolume = 0.2f;
        s.UIPadding = 0.5f;
        s.VibrationTwo = false;
        s.SteeringMode = 1;
        SettingsData.SaveVideoSettings();
        SettingsData.SaveAudioSettings();
        SettingsData.SaveUISettings();
        // The saves finish on workers, and they must be done before the engine is reset below.
        Task.WaitForWorkers();

        SavesFixture.FreshEngine(typeof(SettingsData));
        // The new engine starts on its own folder. Pointing it back at the first folder makes this
        // load read the files just saved.
        EngineDriver.SetDataFolder(dir);
        LoadSettings();
        s = SettingsData.sCurrentSettings;
        Assert.Equal(800, s.Resolution.width);
        Assert.Equal(600, s.Resolution.height);
        Assert.False(s.FullScreen);
        Assert.True(s.DownUnder);
        Assert.Equal(1, s.ShadowQuality);
        Assert.Equal(0.2f, s.MasterVolume, 5);
        Assert.Equal(0.5f, s.UIPadding);
        Assert.False(s.VibrationTwo);
        Assert.Equal(1, s.SteeringMode);

        // The cache has to be taken before the edits, so that the discard restores 800×600 and
        // quality 1 from the saved file.
        SettingsData.CachePreviousVideoSettings();
        s.Resolution = new Resolution { width = 1280, height = 720 };
        s.ShadowQuality = 4;
        SettingsData.ApplyVideoSettings();
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        SettingsData.DiscardVideoSettingChanges();
        Assert.Equal(800, s.Resolution.width);
        Assert.Equal(1, QualitySettings.GetQualityLevel());
    }

    [Fact]
    public void SteamPlatformStartsWithSettingsAndSteam()
    {
        string dir = SavesFixture.FreshEngine(typeof(SettingsData), typeof(SteamManager));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "config.ini"), "[Video]\nShadowQuality=3\n");

        PlatformSteam.Initializer.InitPlatform();
        // The settings are still being read on a worker.
        Assert.False(PlatformSteam.Initializer.IsInitialized);
        SavesFixture.RunUntil(() => PlatformSteam.Initializer.IsInitialized);
        Assert.True(PlatformSteam.Initializer.IsInitialized);
        GameObject steam = GameObject.Find("SteamManager");
        Assert.NotNull(steam);

        SteamManager duplicate = new GameObject("SteamManager").AddComponent<SteamManager>();
        duplicate.InitializeSteam();
        EngineDriver.RunFrame();
        // The second SteamManager destroys itself by the next frame and the first is kept. A
        // destroyed Unity object compares equal to null, hence the == checks.
        Assert.True(duplicate == null);
        Assert.True(steam != null);
        Assert.True(SteamManager.Initialized);
    }

    [Fact]
    public void UnreadableValuesFallBackToDefaults()
    {
        string dir = SavesFixture.FreshEngine(typeof(SettingsData));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "config.ini"), "[Video]\nResolutionHorizontal=wide\nResolutionVertical=\nGammaCorrection=bright\n");

        LoadSettings();

        // An unparseable width and an empty height fall back to 800×600, and an unparseable gamma
        // falls back to 1.
        Assert.Equal(800, SettingsData.sCurrentSettings.Resolution.width);
        Assert.Equal(600, SettingsData.sCurrentSettings.Resolution.height);
        Assert.Equal(1f, SettingsData.sCurrentSettings.GammaCorrection);
    }
}
