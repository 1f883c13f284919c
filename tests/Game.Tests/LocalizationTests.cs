using System;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// LocalizationManager's choice of language, font and size factor, and LocalizedText's lookups.
    /// </summary>
    public class LocalizationTests
    {
        // The launch argument (--lang=xx) is read straight from Environment.GetCommandLineArgs,
        // which a test cannot set; the inspector override and the Steam language are tested.
        static LocalizationManager Manager(bool overrideLanguage, Languages language)
        {
            GameObject go = new GameObject("LocalizationManager");
            // Built inactive so the component's Awake and OnEnable run only on SetActive(true),
            // after the fields below are set.
            go.SetActive(false);
            LocalizationManager loc = go.AddComponent<LocalizationManager>();
            loc.OverrideFetchOSLanguage = overrideLanguage;
            loc.OverrideLanguage = language;
            loc.WesternFont = new Font("Western");
            loc.JapaneseFont = new Font("Japanese");
            loc.KoreanFont = new Font("Korean");
            loc.WesternFontTMP = ScriptableObject.CreateInstance<TMP_FontAsset>();
            loc.JapaneseFontTMP = ScriptableObject.CreateInstance<TMP_FontAsset>();
            // The factors scale a text's own size: 20 becomes 30 in Japanese and 25 with the
            // western font.
            loc.WesternFontSizeFactor = 1.25f;
            loc.JapaneseFontSizeFactor = 1.5f;
            go.SetActive(true);
            return loc;
        }

        static void Start()
        {
            // Each case starts from a reset engine and a new data folder, so one case's manager
            // does not carry into the next.
            EngineDriver.Reset();
            EngineDriver.SetDataFolder(InputRig.NewDataFolder());
        }

        [Fact]
        public void TheLanguageComesFromTheInspectorOverrideElseFromSteam()
        {
            // The variable is process-wide; finally puts the old value back for other tests.
            string steam = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            try
            {
                Start();
                Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "koreana");
                // The override wins over the Steam language.
                Assert.Equal("Japanese", Manager(true, Languages.ja).GetCurrentLanguageFont().name);

                Start();
                // Without the override Steam's "koreana" picks the Korean font; the variable kept
                // its value across Start().
                Assert.Equal("Korean", Manager(false, Languages.ja).GetCurrentLanguageFont().name);

                Start();
                Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "brazilian");
                // Steam's "brazilian" gives a size factor of 1.
                Assert.Equal(1f, Manager(false, Languages.ja).GetCurrentLanguageFontSize());

                Start();
                Environment.SetEnvironmentVariable("STEAM_LANGUAGE", "klingon");
                // An unknown Steam language name ends on the western factor 1.25.
                Assert.Equal(1.25f, Manager(false, Languages.ja).GetCurrentLanguageFontSize());
            }
            finally
            {
                Environment.SetEnvironmentVariable("STEAM_LANGUAGE", steam);
            }
        }

        [Fact]
        public void ALocalizedTextShowsItsStringWithTheLanguagesFontAndSizeAndTheDevicesIcons()
        {
            Start();
            InputRig.Icons();
            LocalizationManager loc = Manager(true, Languages.ja);
            Assert.Equal("ja", LocalizationDB.LanguageNames[(int)Languages.ja]);

            GameObject legacyGo = new GameObject("Legacy");
            // Inactive again so stringIDEnum is set before LocalizedText first runs.
            legacyGo.SetActive(false);
            Text legacy = legacyGo.AddComponent<Text>();
            legacy.fontSize = 20;
            LocalizedText legacyText = legacyGo.AddComponent<LocalizedText>();
            legacyText.stringIDEnum = StringIdentifier.MainMenu_Continue;
            legacyGo.SetActive(true);
            Assert.Equal("MainMenu_Continue", legacy.text);
            Assert.Same(loc.JapaneseFont, legacy.font);
            Assert.Equal(30, legacy.fontSize);

            LocalizedText tmpText = InputRig.Text(StringIdentifier.MainMenu_NewGame);
            TextMeshProUGUI tmp = tmpText.GetComponent<TextMeshProUGUI>();
            tmp.fontSize = 20f;
            tmpText.gameObject.SetActive(true);
            Assert.Equal("MainMenu_NewGame", tmp.text);
            Assert.Same(loc.JapaneseFontTMP, tmp.font);
            Assert.Equal(30f, tmp.fontSize);

            // The shipped strings hold no tags; one is put in for this text to show the icons.
            string shipped = LocalizationDB.LocalizedStrings[(int)Languages.ja][(int)StringIdentifier.MainMenu_NewGame];
            try
            {
                // The table is static and shared; finally puts the shipped string back.
                LocalizationDB.LocalizedStrings[(int)Languages.ja][(int)StringIdentifier.MainMenu_NewGame] = "{input_join}";
                // The PlayStation category turns the input tag into a PSIcons sprite.
                tmpText.SetDeviceForKeyTranslation(KeyTipManager.KeyCategory.PlayStation);
                tmpText.UpdateLocalization();
                Assert.StartsWith("<sprite=\"PSIcons\" name=", tmp.text);
            }
            finally
            {
                LocalizationDB.LocalizedStrings[(int)Languages.ja][(int)StringIdentifier.MainMenu_NewGame] = shipped;
            }

            // The factor applies to the base size, not the current one: 25 is 20 × 1.25, not 30 ×
            // 1.25.
            loc.SetLanguage(Languages.en);
            legacyText.UpdateLocalization();
            Assert.Same(loc.WesternFont, legacy.font);
            Assert.Equal(25, legacy.fontSize);
            Assert.Equal("MainMenu_Continue", legacy.text);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void IdentifiersAreFoundByNameAndAnUnknownIdShowsInvalid()
        {
            Start();
            LocalizationManager loc = Manager(true, Languages.en);

            Assert.Equal(StringIdentifier.MainMenu_Continue, LocalizationDB.FindStringIdentifier("MainMenu_Continue"));
            Assert.Equal(StringIdentifier.INVALID, LocalizationDB.FindStringIdentifier("MainMenu_Cont"));
            // The search ignores case.
            StringIdentifier[] found = LocalizationDB.FindStringIdentifiers("mainmenu_");
            Assert.Contains(StringIdentifier.MainMenu_Continue, found);
            Assert.Contains(StringIdentifier.MainMenu_NewGame, found);
            Assert.All(found, id => Assert.Contains("MainMenu_", id.ToString()));
            // An empty query finds nothing rather than everything.
            Assert.Empty(LocalizationDB.FindStringIdentifiers(""));

            // A text named only by SearchStringID (the main menu's title) finds its identifier.
            LocalizedText title = InputRig.Text(StringIdentifier.INVALID);
            title.SearchStringID = "MainMenu_NewGame";
            title.gameObject.SetActive(true);
            Assert.Equal("MainMenu_NewGame", title.GetComponent<TextMeshProUGUI>().text);

            // The missing-id error goes to the console, captured here and restored in finally.
            TextWriter console = Console.Out;
            StringWriter log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // An unknown id returns the text "INVALID" and logs an error instead of throwing.
                Assert.Equal("INVALID", loc.GetLocalizedString((StringIdentifier)9999));
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("[Error] LocalizedString with the ID 9999 not found!", log.ToString());
        }
    }
}
