/*
 * Puts the manager's current string, font and scaled font size on whichever Text, TextMeshPro and
 * TextMeshProUGUI components share this object, each time it is enabled or UpdateLocalization is
 * called. The first font size found is kept as the base, so repeated updates scale from it and
 * don't compound. A key category set through SetDeviceForKeyTranslation reaches only the
 * TextMeshProUGUI lookup, where it steers icon tag translation.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    [HideInInspector]
    public string SearchStringID;

    public StringIdentifier stringIDEnum;
    public bool OnlyLocalizeFont;

    public bool IsFloatingText;

    private Text textComponent;
    private TMPro.TextMeshPro textMeshProComponent;
    private TMPro.TextMeshProUGUI textMeshProGUIComponent;
    /// <summary>
    /// A value of -1 means no size has been recorded yet. One value is shared by all three
    /// component types, so the first one found sets the base for all of them; e.g. a Text of size
    /// 30 with factor 1.2 gets 36 on every call, not 43 on the second.
    /// </summary>
    private float originalFontSize = -1;
    private KeyTipManager.KeyCategory? deviceForKeyIconTranslation = null;

    public void UpdateLocalization()
    {
        // A text named by SearchStringID (MainMenuInput's title) is looked up by that name.
        if (stringIDEnum == StringIdentifier.INVALID && !string.IsNullOrEmpty(SearchStringID))
            stringIDEnum = LocalizationDB.FindStringIdentifier(SearchStringID);

        // With OnlyLocalizeFont set, an invalid id raises no error, because the text itself is
        // never replaced.
        if (stringIDEnum == StringIdentifier.INVALID && !OnlyLocalizeFont)
            Debug.LogException(new System.Exception("LocalizedText has invalid StringID!"), this);

        if (GenericSingletonBehaviour<LocalizationManager>.hasInstance == true)
        {
            // Component references are cached after the first GetComponent, so later calls skip
            // the lookup.
            if (textComponent == null)
                textComponent = GetComponent<Text>();
            if (textComponent != null)
            {
                if (originalFontSize < 0)
                    originalFontSize = textComponent.fontSize;

                if (!OnlyLocalizeFont)
                    textComponent.text = LocalizationManager.Instance.GetLocalizedString(stringIDEnum);

                textComponent.font = LocalizationManager.Instance.GetCurrentLanguageFont(IsFloatingText);
                // The product is floored, e.g. 25 * 0.9 = 22.5 becomes 22.
                textComponent.fontSize = Mathf.FloorToInt(originalFontSize * LocalizationManager.Instance.GetCurrentLanguageFontSize());
            }

            if (textMeshProComponent == null)
                textMeshProComponent = GetComponent<TMPro.TextMeshPro>();
            if (textMeshProComponent != null)
            {
                if (originalFontSize < 0)
                    originalFontSize = textMeshProComponent.fontSize;

                if (!OnlyLocalizeFont)
                    textMeshProComponent.text = LocalizationManager.Instance.GetLocalizedString(stringIDEnum);

                textMeshProComponent.font = LocalizationManager.Instance.GetCurrentLanguageFontTMP(IsFloatingText);
                textMeshProComponent.fontSize = Mathf.FloorToInt(originalFontSize * LocalizationManager.Instance.GetCurrentLanguageFontSize());
            }

            if (textMeshProGUIComponent == null)
                textMeshProGUIComponent = GetComponent<TMPro.TextMeshProUGUI>();
            if (textMeshProGUIComponent != null)
            {
                if (originalFontSize < 0)
                    originalFontSize = textMeshProGUIComponent.fontSize;

                // This is the only lookup that passes deviceForKeyIconTranslation, so key icons
                // follow the chosen device only on TextMeshProUGUI.
                if (!OnlyLocalizeFont)
                    textMeshProGUIComponent.text = LocalizationManager.Instance.GetLocalizedString(stringIDEnum, deviceForKeyIconTranslation);

                textMeshProGUIComponent.font = LocalizationManager.Instance.GetCurrentLanguageFontTMP(IsFloatingText);
                textMeshProGUIComponent.fontSize = Mathf.FloorToInt(originalFontSize * LocalizationManager.Instance.GetCurrentLanguageFontSize());
            }

            if(textMeshProGUIComponent == null && textComponent == null)
            {
                Debug.LogError("LocalizedText Component is without Text or TextMeshProUGUI component");
            }

        }
        else if (GameManager.applicationQuit == false)
        {
            Debug.LogError("Localization Manager not initialized!");
        }
    }

    /// <summary>
    /// Stores the category without refreshing the text. It takes effect at the next
    /// UpdateLocalization call or OnEnable, and it is stored even when the error below is logged.
    /// </summary>
    public void SetDeviceForKeyTranslation(KeyTipManager.KeyCategory? keyCategory)
    {
        this.deviceForKeyIconTranslation = keyCategory;

        if(this.GetComponent<TMPro.TextMeshProUGUI>() == null)
        {
            Debug.LogError("Can't set SetDeviceForKeyTranslation if the attached text component is not TextMeshProUGUI");
        }
    }

    private void OnEnable()
    {
        // do this here to ensure that the component's properties are initialized
        // before this method is ever called
        UpdateLocalization();
    }
}
