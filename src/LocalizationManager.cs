/*
 * Keeps the active language and turns it into localized strings, fonts and font size factors for
 * the rest of the game. On Awake the singleton picks the language in this order: a recognised
 * "--lang=" command-line argument, then the inspector OverrideLanguage if OverrideFetchOSLanguage
 * is set, otherwise the Steam client language. Strings come from LocalizationDB.LocalizedStrings,
 * indexed first by language and then by string id, and icon tags in them are rewritten by
 * StringToIconManager when it exists. Callers such as LocalizedText read the current language
 * through the GetCurrent methods, so SetLanguage affects only later lookups and does not refresh
 * text already shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LocalizationManager : GenericSingletonBehaviour<LocalizationManager>
{
    [Header("Fonts")]
    public Font WesternFont;
    public TMPro.TMP_FontAsset WesternFontTMP;

    /// <summary>
    /// The floating variants are used only by the western group; every other language returns its
    /// single font whatever the useFloatingTextFont flag says.
    /// </summary>
    public Font WesternFontFloating;
    public TMPro.TMP_FontAsset WesternFontFloatingTMP;

    public Font JapaneseFont;
    public TMPro.TMP_FontAsset JapaneseFontTMP;

    public Font KoreanFont;
    public TMPro.TMP_FontAsset KoreanFontTMP;

    public Font ChineseFont;
    public TMPro.TMP_FontAsset ChineseFontTMP;

    public Font RussianFont;
    public TMPro.TMP_FontAsset RussianFontTMP;

    [Header("Font Scaling")]
    public float WesternFontSizeFactor = 1;
    public float JapaneseFontSizeFactor = 1;
    public float KoreanFontSizeFactor = 1;
    public float ChineseFontSizeFactor = 1;
    public float RussianFontSizeFactor = 1;

    [Header("Language")]
    public bool OverrideFetchOSLanguage;
    public Languages OverrideLanguage;

    /// <summary>
    /// Until Awake sets it, this holds the enum's zero value.
    /// </summary>
    private Languages mLanguage;

    public override string GetName()
    {
        return "LocalizationManager";
    }

    protected override void Awake()
    {
        DontDestroyOnLoad(gameObject);

        base.Awake();        

        // Only the registered instance resolves the language, so a duplicate manager leaves the
        // current choice untouched.
        if (Instance != this) return;

        bool useDebugLanguageOverride = false;

        string[] commandLineArgs = System.Environment.GetCommandLineArgs();
        foreach (string arg in commandLineArgs)
        {
            // The match ignores case, so "--LANG=DE" yields "de". The loop stops at the first
            // --lang argument even when its value is not recognised; in that case
            // useDebugLanguageOverride stays false and the fallback below applies.
            if (arg.ToLower().StartsWith("--lang="))
            {
                string language = arg.ToLower().Replace("--lang=", string.Empty).ToLower();
                switch (language)
                {
                    case "en":
                        SetLanguage(Languages.en);
                        useDebugLanguageOverride = true;
                        break;
                    case "de":
                        SetLanguage(Languages.de);
                        useDebugLanguageOverride = true;
                        break;
                    case "fr":
                        SetLanguage(Languages.fr);
                        useDebugLanguageOverride = true;
                        break;
                    case "es":
                        SetLanguage(Languages.es);
                        useDebugLanguageOverride = true;
                        break;
                    case "it":
                        SetLanguage(Languages.it);
                        useDebugLanguageOverride = true;
                        break;
                    // The argument value "jp" maps to Languages.ja; "ja" itself matches no case.
                    case "jp":
                        SetLanguage(Languages.ja);
                        useDebugLanguageOverride = true;
                        break;
                    case "ko":
                        SetLanguage(Languages.ko);
                        useDebugLanguageOverride = true;
                        break;
                    case "pt":
                        SetLanguage(Languages.pt);
                        useDebugLanguageOverride = true;
                        break;
                    case "ru":
                        SetLanguage(Languages.ru);
                        useDebugLanguageOverride = true;
                        break;
                    case "zh":
                        SetLanguage(Languages.zh);
                        useDebugLanguageOverride = true;
                        break;
                }

                break;
            }
        }

        // Reached when there is no --lang argument or its value matched no case.
        if (!useDebugLanguageOverride)
        {
            if (OverrideFetchOSLanguage)
                SetLanguage(OverrideLanguage);
            else
                FetchOSLanguage();
        }
    }

    /// <summary>
    /// Casts language to an index into the LocalizedStrings array and stringID to the dictionary
    /// key. On a hit, icon tags are rewritten in place using keyCategory; on a miss an error is
    /// logged and the literal "INVALID" is returned, so callers never receive null.
    /// </summary>
    public string GetLocalizedString(StringIdentifier stringID, Languages language, KeyTipManager.KeyCategory? keyCategory = null)
    {
        string result = null;

        if (LocalizationDB.LocalizedStrings[(int)language].TryGetValue((int)stringID, out result) == true)
        {
            // Without a StringToIconManager instance the string is returned with its tags
            // untranslated, and only a warning is logged.
            if (StringToIconManager.Instance != null)
                StringToIconManager.Instance.TranslateIconTags(ref result, keyCategory);
            else
                Debug.LogWarning(String.Format("LocalizationManager GetLocalizedString was called to translate {0} but StringToIconManager is not initialized! To cahnge this got to Project Settings > Script Execution Order and put StringToIconManager bevore LocalizationManager.", stringID));

            return result;
        }
        else
        {
            Debug.LogError("LocalizedString with the ID " + stringID + " not found!");
            return "INVALID";
        }
    }

    public string GetLocalizedString(StringIdentifier identifier, KeyTipManager.KeyCategory? keyCategory = null)
    {
        return GetLocalizedString(identifier, mLanguage, keyCategory);
    }

    /// <summary>
    /// Maps Steam's language name onto the enum. Both "portuguese" and "brazilian" give pt, and any
    /// name not listed falls back to English.
    /// </summary>
    private void FetchOSLanguage()
    {
        Debug.Log("STEAM Language: " + Steamworks.SteamApps.GetCurrentGameLanguage());
        Debug.Log("STEAM LANGUAGES: " + Steamworks.SteamApps.GetAvailableGameLanguages());

        switch (Steamworks.SteamApps.GetCurrentGameLanguage())
        {
            case "english":
                SetLanguage(Languages.en);
                break;
            case "german":
                SetLanguage(Languages.de);
                break;
            case "french":
                SetLanguage(Languages.fr);
                break;
            case "italian":
                SetLanguage(Languages.it);
                break;
            case "spanish":
                SetLanguage(Languages.es);
                break;
            case "japanese":
                SetLanguage(Languages.ja);
                break;
            case "koreana":
                SetLanguage(Languages.ko);
                break;
            case "russian":
                SetLanguage(Languages.ru);
                break;
            case "schinese":
                SetLanguage(Languages.zh);
                break;
            case "portuguese":
            case "brazilian":
                SetLanguage(Languages.pt);
                break;
            default:
                SetLanguage(Languages.en);
                break;
        }
    }

    public void SetLanguage(Languages language)
    {
        mLanguage = language;
    }

    /// <summary>
    /// Any language not listed, pt for example, takes the default branch and gets the western font.
    /// The western group is the only one where useFloatingTextFont chooses between two fonts.
    /// </summary>
    public Font GetLanguageFont(Languages language, bool useFloatingTextFont)
    {
        switch (language)
        {
            case Languages.en:
            case Languages.de:
            case Languages.fr:
            case Languages.it:
            case Languages.es:
            default:
                return useFloatingTextFont ? WesternFontFloating : WesternFont;
            case Languages.ja:
                return JapaneseFont;
            case Languages.ko:
                return KoreanFont;
            case Languages.ru:
                return RussianFont;
            case Languages.zh:
                return ChineseFont;
        }
    }

    public TMPro.TMP_FontAsset GetLanguageFontTMP(Languages language, bool useFloatingTextFont)
    {
        switch (language)
        {
            case Languages.en:
            case Languages.de:
            case Languages.fr:
            case Languages.it:
            case Languages.es:
            default:
                return useFloatingTextFont ? WesternFontFloatingTMP : WesternFontTMP;
            case Languages.ja:
                return JapaneseFontTMP;
            case Languages.ko:
                return KoreanFontTMP;
            case Languages.ru:
                return RussianFontTMP;
            case Languages.zh:
                return ChineseFontTMP;
        }
    }

    public Font GetCurrentLanguageFont(bool useFloatingTextFont = false)
    {
        return GetLanguageFont(mLanguage, useFloatingTextFont);
    }

    public TMPro.TMP_FontAsset GetCurrentLanguageFontTMP(bool useFloatingTextFont = false)
    {
        return GetLanguageFontTMP(mLanguage, useFloatingTextFont);
    }

    /// <summary>
    /// Unlike the font lookups, a language not listed here (pt, for example) gets a neutral factor
    /// of 1 rather than the western factor.
    /// </summary>
    public float GetLanguageFontSize(Languages language)
    {
        switch (language)
        {
            case Languages.en:
            case Languages.de:
            case Languages.fr:
            case Languages.it:
            case Languages.es:
                return WesternFontSizeFactor;
            case Languages.ja:
                return JapaneseFontSizeFactor;
            case Languages.ko:
                return KoreanFontSizeFactor;
            case Languages.ru:
                return RussianFontSizeFactor;
            case Languages.zh:
                return ChineseFontSizeFactor;
            default:
                return 1;
        }
    }

    public float GetCurrentLanguageFontSize()
    {
        return GetLanguageFontSize(mLanguage);
    }
}
