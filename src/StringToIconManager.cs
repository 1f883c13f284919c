/*
 * Turns placeholder text into TextMesh Pro sprite tags that show input and general icons. Awake
 * caches the names of the assigned sprite assets. Two devices are kept, each with its asset name:
 * a current device for in-game text and an options device for the controls menu. TranslateIconTags
 * rewrites {input_...} and {icon_...} placeholders using the current device.
 * TranslateRewiredToIconTag uses the options device, and both accept a category that overrides the
 * stored one.
 */
using UnityEngine;
using TMPro;
using Rewired;

public class StringToIconManager : GenericSingletonBehaviour<StringToIconManager>
{
	/// <summary>
	/// Rich text sprite tag: {0} is the sprite asset name and {1} the sprite name inside it.
	/// Several tags can be concatenated to show more than one icon.
	/// </summary>
	private const string cSpriteTags = "<sprite=\"{0}\" name=\"{1}\">";

	public Sprite NoIconFoundSprite;

	// useable dynamic icons
	public TMP_SpriteAsset KeyBoardIcons;
	public TMP_SpriteAsset XboxIcons;
	public TMP_SpriteAsset PSIcons;
	public TMP_SpriteAsset Wii;
	public TMP_SpriteAsset Steam;
	public KeyTipManager.KeyCategory StartInputdevice;

	// useable general icons
	public TMP_SpriteAsset IconsGeneral;

	private string keyBoardIconsName;
	private string xboxIconsName;
	private string psIconsName;
	private string wiiIconsName;
	private string steamIconsName;

	private string iconsGeneralName;

	/// <summary>
	/// Current device pair, read by TranslateIconTags and set by InputDeviceChanged when inOptions
	/// is false.
	/// </summary>
	private KeyTipManager.KeyCategory inputdevice;
	private string inputDeviceSpriteAssetName;

	/// <summary>
	/// Options device pair, read by TranslateRewiredToIconTag and set by InputDeviceChanged with
	/// inOptions true, including through SetCurrentOptionsKeyCategory.
	/// </summary>
	private KeyTipManager.KeyCategory optionsInputdevice;
	private string optionsInputDeviceSpriteAssetName;
	

	public override string GetName()
	{
		return "StringToIconManager";
	}


	protected  override void Awake()
	{
		DontDestroyOnLoad(gameObject);
		base.Awake();

		if (GenericSingletonBehaviour<StringToIconManager>.Instance == this)
		{
			// Only the keyboard asset is checked. When it is unassigned the component removes
			// itself at once and no names are cached.
			if (KeyBoardIcons == null)
			{
				Debug.LogWarning(GetName() + ": Reference missing. are you running the game from editor?");
				DestroyImmediate(this);
				return;
			}

			keyBoardIconsName = KeyBoardIcons.name;
			xboxIconsName = XboxIcons.name;
			psIconsName = PSIcons.name;
			wiiIconsName = Wii.name;
			steamIconsName = Steam.name;

			iconsGeneralName = IconsGeneral.name;

			// setup default
			InputDeviceChanged(StartInputdevice);
			InputDeviceChanged(StartInputdevice, true);
		}
	}

	/// <summary>
	/// Stores the asset name for the category in the current pair, or in the options pair when
	/// inOptions is set. Unknown categories fall back to the XBox asset without a warning. The
	/// category itself is stored unchanged, so StringToIconDB lookups still receive it.
	/// </summary>
	public void InputDeviceChanged(KeyTipManager.KeyCategory inputdevice, bool inOptions = false)
	{
		string inputdeviceIconsName;
		switch (inputdevice)
		{
			case KeyTipManager.KeyCategory.Keyboard:
				inputdeviceIconsName = keyBoardIconsName;
				break;
			case KeyTipManager.KeyCategory.XBox:
				inputdeviceIconsName = xboxIconsName;
				break;
			case KeyTipManager.KeyCategory.PlayStation:
				inputdeviceIconsName = psIconsName;
				break;
			case KeyTipManager.KeyCategory.Wii:
				inputdeviceIconsName = wiiIconsName;
				break;
			case KeyTipManager.KeyCategory.Steam:
				inputdeviceIconsName = steamIconsName;
				break;
			default:
				inputdeviceIconsName = xboxIconsName;
				break;
		}


		if (inOptions)
		{
			optionsInputDeviceSpriteAssetName = inputdeviceIconsName;
			optionsInputdevice = inputdevice;
		}
		else
		{
			inputDeviceSpriteAssetName = inputdeviceIconsName;
			this.inputdevice = inputdevice;
		}
	}

	/// <summary>
	/// Uses the same mapping as InputDeviceChanged but stores nothing, and logs a warning before
	/// the XBox fallback. Both switches need the same cases.
	/// </summary>
	public string GetInputDeviceSpriteAssetName(KeyTipManager.KeyCategory inputdevice)
	{
		string inputdeviceIconsName;
		switch (inputdevice)
		{
			case KeyTipManager.KeyCategory.Keyboard:
				inputdeviceIconsName = keyBoardIconsName;
				break;
			case KeyTipManager.KeyCategory.XBox:
				inputdeviceIconsName = xboxIconsName;
				break;
			case KeyTipManager.KeyCategory.PlayStation:
				inputdeviceIconsName = psIconsName;
				break;
			case KeyTipManager.KeyCategory.Wii:
				inputdeviceIconsName = wiiIconsName;
				break;
			case KeyTipManager.KeyCategory.Steam:
				inputdeviceIconsName = steamIconsName;
				break;
			default:
				Debug.LogWarning(string.Format("StringToIconManager InputDeviceCahnged unsupported inputdevice: {0} using XBox as failsafe.", inputdevice));
				inputdeviceIconsName = xboxIconsName;
				break;
		}

		return inputdeviceIconsName;
	}

	/// <summary>
	/// Replaces placeholders one by one, searching from the start each time. Example: "Press
	/// {input_jump}" gives keyTagName "input_jump". Each sprite name StringToIconDB returns becomes
	/// &lt;sprite="asset" name="sprite"&gt;, and the joined tags replace "{input_jump}".
	/// </summary>
	public void TranslateIconTags(ref string locaString, KeyTipManager.KeyCategory? keyCategory = null)
	{
		int iconStartOf = locaString.IndexOf('{');
		int iconEndOf = locaString.IndexOf('}');

		KeyTipManager.KeyCategory usedKeyCategory = inputdevice;
		string usedInputDeviceSpriteAssetName = inputDeviceSpriteAssetName;

		if (keyCategory.HasValue)
		{
			usedKeyCategory = keyCategory.Value;
			usedInputDeviceSpriteAssetName = GetInputDeviceSpriteAssetName(usedKeyCategory);
		}

		// Stops once either brace is missing, or when the first '}' sits at index 0.
		while (iconStartOf >= 0 && iconEndOf > 0)
		{
			// defaul is missing icon icon
			string iconSpriteName = "Icon identifier not found";
			string[] spriteNames = { "Icon identifier not found" };

			// A '}' before the first '{' logs an error and returns. Placeholders replaced earlier
			// stay replaced.
			if (iconStartOf > iconEndOf)
			{
				Debug.LogError(string.Format("TranslateIconTags Formating error in locaString. Probably forgotten to ad a {0}", '{'));
				return;
			}

			// the identifier name is everything inbetween the genericIconTags.TagStart '{' and genericIconTags.TagEnd '}'
			string keyTagName = locaString.Substring(iconStartOf + 1, iconEndOf - iconStartOf - 1);

			// A tag with neither prefix keeps the fallback text as both asset and sprite name, so
			// it still becomes a sprite tag.
			if (keyTagName.StartsWith("input_"))
			{
                iconSpriteName = usedInputDeviceSpriteAssetName;
				spriteNames = StringToIconDB.GetInputIconNames(usedKeyCategory, keyTagName);
            }
			else if (keyTagName.StartsWith("icon_"))
			{
				iconSpriteName = iconsGeneralName;
				spriteNames = StringToIconDB.GetIconName(keyTagName);
			}

			string spriteTags = string.Empty;
			foreach (string spriteName in spriteNames)
			{
				spriteTags += string.Format(cSpriteTags, iconSpriteName, spriteName);
			}

			// Replace swaps every copy of this placeholder in one pass, and the tag format adds no
			// braces of its own.
			locaString = locaString.Replace('{' + keyTagName + '}', spriteTags);

			//get next icons
			iconStartOf = locaString.IndexOf('{');
			iconEndOf = locaString.IndexOf('}');
		}
	}
	
	/// <summary>
	/// Keyboard maps straight to its category. KeyTipManager looks up a Custom controller as
	/// "SteamController" and any other type by the name passed in. The result then refreshes the
	/// options asset name.
	/// </summary>
	public void SetCurrentOptionsKeyCategory(ControllerType type, string name)
	{
		if (type == ControllerType.Keyboard)
        {
            optionsInputdevice = KeyTipManager.KeyCategory.Keyboard;				
		}
        else
        {
            string keyCategoryName = (type == ControllerType.Custom) ? "SteamController" : name;
            optionsInputdevice = GenericSingletonBehaviour<KeyTipManager>.Instance.GetKeyCategoryByJoystickName(keyCategoryName);
        }           

		InputDeviceChanged(optionsInputdevice, true);
	}

	/// <summary>
	/// Defaults to the options device rather than the current one. Without multipleIcons the whole
	/// string names one element; with it, only the two stick layout strings are recognised.
	/// Unmatched input comes back as given, with a warning.
	/// </summary>
	public string TranslateRewiredToIconTag(string rewiredString, bool multipleIcons = false, KeyTipManager.KeyCategory? keyCategory = null)
	{
		string translatedRewiredString = rewiredString;

		KeyTipManager.KeyCategory usedKeyCategory = optionsInputdevice;
		string usedInputDeviceSpriteAssetName = optionsInputDeviceSpriteAssetName;
		if (keyCategory.HasValue)
		{
			usedKeyCategory = keyCategory.Value;
			usedInputDeviceSpriteAssetName = GetInputDeviceSpriteAssetName(usedKeyCategory);
		}

		if (!multipleIcons)
		{
			// Strips every " +", so "A +" is looked up as "A".
			if (translatedRewiredString.Contains(" +"))
			{
				translatedRewiredString = translatedRewiredString.Replace(" +", string.Empty);
			}

			string iconName = string.Empty;
			iconName = StringToIconDB.GetRewiredIconName(usedKeyCategory, translatedRewiredString);

			if (!string.IsNullOrEmpty(iconName))
			{
				translatedRewiredString = string.Format(cSpriteTags, usedInputDeviceSpriteAssetName, iconName);
			}
			else
			{
				Debug.LogWarning(string.Format("RewiredString identifier \"{0}\" not found, input device: {1})", translatedRewiredString, usedKeyCategory));
			}
		}
		else
		{
			if (translatedRewiredString == "Left: Move / Right: Aim" || translatedRewiredString == "Left: Aim / Right: Move")
			{
				string leftStickIconName = string.Empty;
				string rightStickIconName = string.Empty;

				leftStickIconName = StringToIconDB.GetRewiredIconName(usedKeyCategory, "Left Stick");
				rightStickIconName = StringToIconDB.GetRewiredIconName(usedKeyCategory, "Right Stick");

				if (!string.IsNullOrEmpty(leftStickIconName) &&
					!string.IsNullOrEmpty(rightStickIconName))
				{
					if (translatedRewiredString == "Left: Move / Right: Aim")
					{
						string leftStickIconTag = string.Format(cSpriteTags, usedInputDeviceSpriteAssetName, leftStickIconName);
						translatedRewiredString = translatedRewiredString.Replace("Left: Move", leftStickIconTag);

						string rightStickIconTag = string.Format(cSpriteTags, usedInputDeviceSpriteAssetName, rightStickIconName);
						translatedRewiredString = translatedRewiredString.Replace("Right: Aim", rightStickIconTag);
					}
					else if (translatedRewiredString == "Left: Aim / Right: Move")
					{
						string leftStickIconTag = string.Format(cSpriteTags, usedInputDeviceSpriteAssetName, leftStickIconName);
						translatedRewiredString = translatedRewiredString.Replace("Right: Move", leftStickIconTag);

						string rightStickIconTag = string.Format(cSpriteTags, usedInputDeviceSpriteAssetName, rightStickIconName);
						translatedRewiredString = translatedRewiredString.Replace("Left: Aim", rightStickIconTag);
					}
				}
				else
				{
					Debug.LogWarning(string.Format("Left Stick or Right Stick icon missing for translateing rewiredString {0})", rewiredString));
				}
			}
			else
			{
				Debug.LogWarning(string.Format("RewiredString identifier \"{0}\" with multipleIcons not found)", rewiredString));
			}
		}
		return translatedRewiredString;
	}
}
