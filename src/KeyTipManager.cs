/*
 * Tracks which kind of input device each of up to three Rewired players last used, and keeps
 * on-screen key hints and the mouse cursor in line with it. Update polls keyboard, mouse,
 * joysticks and custom controllers every frame and passes the detected category to
 * SetCurrentKeyCategory. On a change, that method tells StringToIconManager, rebuilds the dynamic
 * icons through UpdateDynamicKeys and raises OnUpdateKeyTips. UpdateDynamicKeys reads each
 * player's current bindings, feeds their element names to StringToIconDB and writes sprite tags
 * into the player HUDs. The static cursor methods and OnGUI share the cursor fields and read
 * SettingsData to choose between a hardware cursor and one drawn in OnGUI.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Rewired;
using Steamworks;

/// <summary>
/// This class is responsible for swapping the hint text and images for
/// the keys the player should press for certain actions.  For example,
/// in the main menu, it will usually switch between displaying B on the
/// screen and Esc on the screen, depending on whether the B button or 
/// the ESC key took us back to the menu, respectively.
/// </summary>
public sealed class KeyTipManager : GenericSingletonBehaviour<KeyTipManager> {
	// Dynamic Content
	[System.Serializable]
	public struct KeyTriplet {
		public string KeyIdentifier;			// The ID of the key we're using this triplet for
		public Sprite KeyboardIcon;				// Image of the icon to use for this key on a keyboard
		public Sprite XBoxIcon;					// Image of the icon to use for this key on a XBox
		public Sprite PSIcon;					// Image of the icon to use for this key on a PlayStation
		public Sprite Wii;						// Image of the icon to use for this key if using the Wiimote
	}

    [System.Serializable]
    public struct SteamKeyEntry {
        public string KeyIdentifier;			// The action name we're using this key for
        public Sprite KeySprite;                // The sprite for the key
    }
    /// <summary>
    /// Exact joystick name that GetKeyCategoryByJoystickName maps to Steam; Update also passes it
    /// for every custom controller, whatever that controller's real name is.
    /// </summary>
    public const string kSteamControllerName = "SteamController";

    /// <summary>
    /// Keyboard comes first, so it is the default value: unset entries of mCurrentKeyCategory read
    /// as Keyboard.
    /// </summary>
    public enum KeyCategory { Keyboard, XBox, PlayStation, Wii, Steam };

    // live references
    [HeaderAttribute("Mouse Cursor")]
    public Texture2D pointerTextureSoftware;
    public Texture2D crosshairTextureSoftware;
    /// <summary>
    /// Software cursor sizes in pixels, picked by CursorMode minus one and clamped to the array's
    /// range. The array needs at least one entry whenever a software mode is active, or the lookup
    /// fails.
    /// </summary>
    public int[] softwarePointerSizes;
    public Texture2D pointerTextureHardware;
    public Texture2D crosshairTextureHardware;
    /// <summary>
    /// Size and draw offset of the software cursor. RefreshCursorState sets the offset to half the
    /// size so the crosshair is centred on the mouse. Both change only when CursorMode is above
    /// zero.
    /// </summary>
    private Vector2 currentCursorSize = new Vector2(64, 64);
    private Vector2 currentCursorOffset = new Vector2(32, 32);
    /// <summary>
    /// Texture that OnGUI draws; RefreshCursorState switches it between the software pointer and
    /// the software crosshair.
    /// </summary>
    private Texture2D currentCursorTexture;
    /// <summary>
    /// Hotspot used only for the hardware crosshair in CursorMode 0, so the crosshair's middle sits
    /// on the click point; the hardware pointer keeps its top-left corner as the hotspot.
    /// </summary>
    static readonly Vector2 hardwareCursorHotspot = new Vector2(16, 16);
    private bool crosshairEnabled;

    /// <summary>
    /// HUD panels for players one and two, filled lazily from PlayerInfoGUI inside
    /// UpdateDynamicKeys.
    /// </summary>
    private PlayerInfoGUI[] playerInfos = new PlayerInfoGUI[2];
    private bool mCursorVisible=true;

    /// <summary>
    /// Last detected device category per player: entries 0 and 1 are the two players and entry 2 is
    /// the Rewired system player. All three start as Keyboard.
    /// </summary>
    private KeyCategory[] mCurrentKeyCategory = new KeyCategory[3];
    /// <summary>
    /// Substrings searched, case-sensitively, in joystick names; the three arrays are checked in
    /// the order XBox, PlayStation, Wii.
    /// </summary>
    private readonly string[] XBoxNames = new string[] { "XInput", "XBox" };
    private readonly string[] PlayStationNames = new string[] { "Sony", "PS3" };
    private readonly string[] WiiNames = new string[] { "Wii" };

	[SerializeField]
    [HeaderAttribute("Sprite Entries")]
    public KeyTriplet[] KeyFields;
    /// <summary>
    /// Steam key sprites, indexed by the value the Steam input adapter returns in GetKeyIcon.
    /// </summary>
    public Sprite[] SteamKeys;

    /// <summary>
    /// Kept in a field so the Steam callback object stays referenced for as long as the manager
    /// exists.
    /// </summary>
    Callback<GameOverlayActivated_t> _gameOverlayActivatedCallback;

    // The events that will be called externally from here
    public delegate void UpdateKeyTipsEvent(int playerId);
    /// <summary>
    /// Raised with a player index whenever that player's hints should be redrawn.
    /// </summary>
    public UpdateKeyTipsEvent OnUpdateKeyTips;

    /// <summary>
    /// Each of these strings must match a Rewired action name exactly, because bindings are looked
    /// up by name in UpdateDynamicKeys.
    /// </summary>
    [HeaderAttribute("Rewired Action Names")]
    public string RewiredActionNameFront = "Front Slot";
    public string RewiredActionNameRear = "Rear Slot";
    public string RewiredActionNameTop = "Top Slot";
    public string RewiredActionNameBottom = "Bottom Slot";
    public string RewiredActionNameShoot = "Shoot";
    public string RewiredActionNameAim = "Aim Horizontal";
    public string RewiredActionNameMove1 = "Move Horizontal";
    public string RewiredActionNameMove2 = "Move Vertical";
    public string RewiredActionNamePressureTransfer = "Pressure Transfer";

    /// <summary>
    /// Maps the key IDs passed to GetKeyIcon to action names for the Steam sprite lookup. The _inv
    /// entries swap Submit and Cancel. The slot IDs ending in 0 and 1 map to the same action,
    /// because the player is passed to GetKeyIcon separately.
    /// </summary>
    static Dictionary<string, string> KeyIdToActionLookup = new Dictionary<string, string>{
        {"Submit","Submit"},
        {"Cancel","Cancel"},
        {"Primary","Primary Menu"},
        {"Secondary","Secondary Menu"},
        {"Start","Start"},
        {"Select","Select"},
        {"LeftTrigger","Left Trigger"},
        {"RightTrigger","Right Trigger"},
        {"Left", "Move Horizontal Menu-"},
        {"Right", "Move Horizontal Menu+"},
        {"Submit_inv","Cancel"},
        {"Cancel_inv","Submit"},
        {"SlotFront0","Front Slot"},
        {"SlotRear0","Rear Slot"},
        {"SlotTop0","Top Slot"},
        {"SlotBottom0","Bottom Slot"},
        {"SlotFront1","Front Slot"},
        {"SlotRear1","Rear Slot"},
        {"SlotTop1","Top Slot"},
        {"SlotBottom1","Bottom Slot"},
        {"Up", "Move Vertical Menu+"},
        {"Down", "Move Vertical Menu-"},
        {"StartLevel", "StartLevel"}
    };

    public override string GetName() {
        return "KeyTipManager";
    }

    /// <summary>
    /// Read-only here; it changes through SetCursorVisibility or SetCursorState.
    /// </summary>
    public bool CursorVisible {
        get {
            return mCursorVisible;
        }
    }
    #region public methods

    /// <summary>
    /// Picks a category from a joystick name. An exact Steam name is tested first, then substrings
    /// in a fixed order, so a name containing both an XBox and a PlayStation marker counts as XBox.
    /// For example, "Sony DualShock" matches "Sony" and gives PlayStation.
    /// </summary>
    public KeyCategory GetKeyCategoryByJoystickName(string name) {
        if (name == kSteamControllerName) {
            return KeyCategory.Steam;
        }
        foreach (var nameFound in XBoxNames) {
            if (name.Contains(nameFound))
                return KeyCategory.XBox;
        }
        foreach (var nameFound in PlayStationNames) {
            if (name.Contains(nameFound))
                return KeyCategory.PlayStation;
        }
        foreach (var nameFound in WiiNames) {
            if (name.Contains(nameFound))
                return KeyCategory.Wii;
        }

        // Any name that matches nothing falls back to XBox icons, with a warning.
        Debug.LogWarning(string.Format("The Controler {0} is not conected to a KeyTipManager KeyCategory using KeyCategory.XBox as default!", name));
        return KeyCategory.XBox;
    }

    /// <summary>
    /// Valid indexes are 0 to 2, the same slots Update writes.
    /// </summary>
    public KeyCategory GetCurrentKeyCategory(int index) {
        return mCurrentKeyCategory[index];
    }

    private void SetCurrentKeyCategory(int playerID, KeyCategory value) {
        // The comparison is made before the store, so the expensive refresh below runs only on a
        // real change, even though Update calls this every frame while input continues.
        bool categoryChanged = mCurrentKeyCategory[playerID] != value;
        mCurrentKeyCategory[playerID] = value;
        if (categoryChanged) {
            // StringToIconManager is told only about the two real players; the system player at
            // index 2 only triggers the key-tip refresh.
            if (playerID == 0 || playerID == 1) {
                StringToIconManager.Instance.InputDeviceChanged(mCurrentKeyCategory[playerID], false);
            }
            UpdateAllKeyTips(playerID);
        }

        // Runs on every call, changed or not, because cursor visibility depends on whether the
        // keyboard is the current input.
        RefreshCursorState();
    }

    /// <summary>
    /// When the Steam overlay opens or closes, icons are rebuilt and both players' listeners are
    /// raised so hints follow any binding changes made there.
    /// </summary>
    private void OnSteamOverlayActivated(GameOverlayActivated_t pCallback) {
        UpdateDynamicKeys();
        OnUpdateKeyTips(0);
        OnUpdateKeyTips(1);
    }

	protected override void Awake() {
        base.Awake();
        // Only the surviving singleton persists across scenes and pushes the initial Keyboard
        // category for both players; this starts the software cursor as the pointer.
        if (KeyTipManager.Instance == this) {
            DontDestroyOnLoad(this.gameObject);
            currentCursorTexture = pointerTextureSoftware;
            Debug.Log("KeyTipManager awake change inputdevices");
            StringToIconManager.Instance.InputDeviceChanged(mCurrentKeyCategory[0], false);
            UpdateAllKeyTips(0);
            StringToIconManager.Instance.InputDeviceChanged(mCurrentKeyCategory[1], false);
            UpdateAllKeyTips(1);
        }

        _gameOverlayActivatedCallback = Callback<GameOverlayActivated_t>.Create(OnSteamOverlayActivated);
	}

    /// <summary>
    /// The hasInstance guard keeps Instance from being read when no manager exists, as the log
    /// message states. Pass refreshState false to batch several changes before one refresh.
    /// </summary>
    public static void SetCursorVisibility(bool visible, bool refreshState = true) {
        if (!hasInstance) {
            Debug.LogError("Cannot create an instance of KeyTipmanager to change cursor - would lead to missing references!");
            return;
        }
        Instance.mCursorVisible = visible;
        if (refreshState) {
            RefreshCursorState();
        }
    }

    public static void SetCursorUseCrosshair(bool useCrosshair, bool refreshState = true) {
        if (!hasInstance) {
            Debug.LogError("Cannot create an instance of KeyTipmanager to change cursor - would lead to missing references!");
            return;
        }
        Instance.crosshairEnabled = useCrosshair;
        if (refreshState) {
            RefreshCursorState();
        }
    }

    public static void SetCursorState(bool visible, bool useCrosshair) {
        if (!hasInstance) {
            Debug.LogError("Cannot create an instance of KeyTipmanager to change cursor - would lead to missing references!");
            return;
        }
        // Both setters skip their own refresh so the cursor state is applied once, after both
        // values are set.
        SetCursorVisibility(visible, false);
        SetCursorUseCrosshair(useCrosshair, false);
        RefreshCursorState();
    }

    /// <summary>
    /// Applies the current crosshair flag, visibility and SettingsData cursor options to the
    /// hardware cursor, and the sizes used by OnGUI. CursorMode 0 uses the hardware cursor; any
    /// higher value hides it and leaves drawing to OnGUI.
    /// </summary>
    public static void RefreshCursorState() {
        if (!hasInstance) {
            Debug.LogError("Cannot create an instance of KeyTipmanager to change cursor - would lead to missing references!");
            return;
        }

        if (Instance.crosshairEnabled) {
            Instance.currentCursorTexture = Instance.crosshairTextureSoftware;
            // In software modes the hardware crosshair is still assigned, with a zero hotspot,
            // while the cursor itself is hidden by the visibility rule below.
            if (SettingsData.sCurrentSettings.CursorMode == 0)
                Cursor.SetCursor(Instance.crosshairTextureHardware, hardwareCursorHotspot, CursorMode.Auto);
            else
                Cursor.SetCursor(Instance.crosshairTextureHardware, Vector2.zero, CursorMode.Auto);
        } else {
            Instance.currentCursorTexture = Instance.pointerTextureSoftware;
            // In software modes the hardware pointer is left as it was.
            if (SettingsData.sCurrentSettings.CursorMode == 0)
                Cursor.SetCursor(Instance.pointerTextureHardware, Vector2.zero, CursorMode.Auto);
        }

        if (SettingsData.sCurrentSettings.CursorMode > 0) {
            // Example: CursorMode 2 with sizes {32, 48, 64} gives index 1, a 48 by 48 cursor and
            // an offset of 24 by 24. CursorMode 9 clamps to index 2 and gives 64.
            int scaleIndex = Mathf.Clamp(SettingsData.sCurrentSettings.CursorMode - 1, 0, Instance.softwarePointerSizes.Length - 1);
            int softwareCursorSize = Instance.softwarePointerSizes[scaleIndex];
            Instance.currentCursorSize = new Vector2(softwareCursorSize, softwareCursorSize);
            Instance.currentCursorOffset = Instance.currentCursorSize * 0.5f;
        }

        // Confinement follows the setting whatever the cursor mode is.
        Cursor.lockState = !SettingsData.sCurrentSettings.CursorConfined ? CursorLockMode.None : CursorLockMode.Confined;
        // The hardware cursor shows only in CursorMode 0, only when visibility is on, and only
        // while the keyboard is the active input.
        Cursor.visible = Instance.mCursorVisible && PressureInputManager.KeyboardUsedAsInput() && SettingsData.sCurrentSettings.CursorMode == 0;
    }

    void OnGUI() {
        // Mirrors the visibility rule for the hardware cursor, but for the drawn cursor in
        // software modes.
        if (SettingsData.sCurrentSettings.CursorMode > 0 && mCursorVisible && PressureInputManager.KeyboardUsedAsInput()) {
            GUI.depth = 0;
            // The pointer is drawn with its top-left corner at the mouse, while the crosshair is
            // shifted by half its size to centre on it.
            GUI.DrawTexture(new Rect(!Instance.crosshairEnabled ? Event.current.mousePosition : Event.current.mousePosition - Instance.currentCursorOffset,
                currentCursorSize), currentCursorTexture);
        }
    }

    /// <summary>
    /// Collects the element names of every binding of the named action for this player. It hands
    /// the list to StringToIconDB under the player's current category and returns the first name,
    /// or an empty string when the action has no binding.
    /// </summary>
    string UpdateSingleDynamicKey(Player rewiredPlayer, StringToIconDB.Action action, string actionName) {
        List<ActionElementMap> allKeysOnMap = new List<ActionElementMap>(rewiredPlayer.controllers.maps.ElementMapsWithAction(actionName, false));
        if (allKeysOnMap != null && allKeysOnMap.Count > 0) {
            string[] sprites = new string[allKeysOnMap.Count];
            for (int i = 0; i < allKeysOnMap.Count; ++i) {
                sprites[i] = allKeysOnMap[i].elementIdentifierName;
            }
            // The player's Rewired id indexes mCurrentKeyCategory, so it must be 0, 1 or 2.
            StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[rewiredPlayer.id], sprites, action);
            return sprites[0];
        }
        return string.Empty;
    }

    /// <summary>
    /// Turns a game action into a Steam icon name: the action is mapped to a Steam action name, or
    /// an empty string when it has no mapping. The adapter then resolves that name to an input
    /// origin for the controller, and the origin picks the icon name.
    /// </summary>
    string GetSteamIconNameForAction(StringToIconDB.Action action, CustomController controller) {
        var actionName = string.Empty;
        if (StringToIconDB.GameInputToSteamKeyInput.ContainsKey(action)) {
            actionName = StringToIconDB.GameInputToSteamKeyInput[action];
        }
        var origin = PlatformPC.InputAdapterSteamController.GetSteamOriginFromAction(actionName, controller);
        return PlatformPC.InputAdapterSteamController.ActionOriginKeyIcons[origin];
    }

	// Update the key icons that can dynamically change
	public void UpdateDynamicKeys() {
        // Rebuilds the HUD key icons for both players. Steam custom controllers get sprite tags
        // straight from the Steam adapter; other devices go through their Rewired bindings and
        // StringToIconManager.
        for (int playerIndex = 0; playerIndex < 2; playerIndex++) {
            Player player;
            if (playerIndex == 0) {
                player = PressureInputManager.PlayerOne;
            } else {
                player = PressureInputManager.PlayerTwo;
            }

            // A missing player or map ends the whole method, so a null player one also leaves
            // player two without an update.
            if (player == null || player.controllers == null || player.controllers.maps == null) {
                Debug.LogWarning("Rewired player null! id " + playerIndex + " (UpdateDynamicKeyTips)");
                return;
            }

            // This branch writes only when the HUD slot is already filled. playerInfos is filled
            // only in the Rewired branch below, so at least one Rewired pass must have run first.
            if (player.controllers.customControllerCount > 0 && playerInfos[playerIndex] != null){
                var spriteGroupName = StringToIconManager.Instance.Steam.name;
                var controller = player.controllers.CustomControllers[0];
                var iconName = string.Empty;

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.ActivateFront, controller);
                // HUD slots 0 to 4 hold front, rear, top, bottom and aim; the health transfer tip
                // has its own field.
                playerInfos[playerIndex].AttachmentControls[0].text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.ActivateRear, controller);
                playerInfos[playerIndex].AttachmentControls[1].text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.ActivateTop, controller);
                playerInfos[playerIndex].AttachmentControls[2].text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.ActivateBottom, controller);
                playerInfos[playerIndex].AttachmentControls[3].text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.Aim, controller);
                playerInfos[playerIndex].AttachmentControls[4].text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

                iconName = GetSteamIconNameForAction(StringToIconDB.Action.PressureTransfer, controller);
                playerInfos[playerIndex].HealthTransferKeyTip.text = string.Format("<sprite=\"{0}\" name=\"{1}\">", spriteGroupName, iconName);

            } else {
                // Each call also updates StringToIconDB for that action; the returned first
                // binding names feed the HUD tags further down.
                var rearRewiredKey = UpdateSingleDynamicKey(player, StringToIconDB.Action.ActivateRear, RewiredActionNameRear);
                var topRewiredKey = UpdateSingleDynamicKey(player, StringToIconDB.Action.ActivateTop, RewiredActionNameTop);
                var bottomRewiredKey = UpdateSingleDynamicKey(player, StringToIconDB.Action.ActivateBottom, RewiredActionNameBottom);
                var frontRewiredKey = UpdateSingleDynamicKey(player, StringToIconDB.Action.ActivateFront, RewiredActionNameFront);
                var healthTransferRewiredKey = UpdateSingleDynamicKey(player, StringToIconDB.Action.PressureTransfer, RewiredActionNamePressureTransfer);
                // Stays empty for a keyboard player with no Shoot binding, and that blocks the
                // whole HUD update below.
                var aimRewiredKey = string.Empty;


                // The Shoot action's bindings are looked up first, and their names are stored for
                // both the Shoot and Aim icons.
                List<ActionElementMap> aimKeys = new List<ActionElementMap>(player.controllers.maps.ElementMapsWithAction(RewiredActionNameShoot, false));
                if (aimKeys != null && aimKeys.Count > 0) {
                    string[] aimSprites = new string[aimKeys.Count];
                    for (int i = 0; i < aimKeys.Count; ++i) {
                        aimSprites[i] = aimKeys[i].elementIdentifierName;
                    }

                    aimRewiredKey = aimSprites[0];
                    StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[playerIndex], aimSprites, StringToIconDB.Action.Shoot);
                    StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[playerIndex], aimSprites, StringToIconDB.Action.Aim);

                } else if (mCurrentKeyCategory[playerIndex] != KeyCategory.Keyboard) {
                    // With no Shoot binding on a non-keyboard device, the aim axis decides which
                    // stick is shown: a first binding whose name contains "left" or "Left" gives
                    // Left Stick, and any other result gives Right Stick.
                    aimKeys = new List<ActionElementMap>(player.controllers.maps.ElementMapsWithAction(RewiredActionNameAim, false));

                    var shootStick = false;
                    if (aimKeys != null && aimKeys.Count > 0) {
                        if (aimKeys[0].elementIdentifierName.Contains("left") || aimKeys[0].elementIdentifierName.Contains("Left")) { shootStick = true; }
                    }
                    string[] aimSprites;
                    if (shootStick) {
                        aimRewiredKey = "Left Stick";
                        aimSprites = new string[] { "Left Stick" };
                    } else {
                        aimRewiredKey = "Right Stick";
                        aimSprites = new string[] { "Right Stick" };
                    }

                    StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[playerIndex], aimSprites, StringToIconDB.Action.Shoot);
                    StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[playerIndex], aimSprites, StringToIconDB.Action.Aim);
                }

                // Move icons are set only when both movement axes have bindings, so one unbound
                // axis leaves the previous Move icons in place.
                List<ActionElementMap> allKeysOnMapOne = new List<ActionElementMap>(player.controllers.maps.ElementMapsWithAction(RewiredActionNameMove1, false));
                List<ActionElementMap> allKeysOnMapTwo = new List<ActionElementMap>(player.controllers.maps.ElementMapsWithAction(RewiredActionNameMove2, false));
                if (allKeysOnMapOne != null && allKeysOnMapOne.Count > 0 &&
                    allKeysOnMapTwo != null && allKeysOnMapTwo.Count > 0
                    ) {
                    // Horizontal names come first, then vertical. For example, 2 horizontal and 2
                    // vertical bindings give 4 entries: indexes 0 and 1 are horizontal, 2 and 3
                    // are vertical.
                    string[] sprites = new string[allKeysOnMapOne.Count + allKeysOnMapTwo.Count];
                    for (int i = 0; i < allKeysOnMapOne.Count; ++i) {
                        sprites[i] = allKeysOnMapOne[i].elementIdentifierName;
                    }
                    for (int j = allKeysOnMapOne.Count; j < allKeysOnMapOne.Count + allKeysOnMapTwo.Count; ++j) {
                        sprites[j] = allKeysOnMapTwo[j - allKeysOnMapOne.Count].elementIdentifierName;
                    }
                    StringToIconDB.UpdateDynamicInputs(mCurrentKeyCategory[playerIndex], sprites, StringToIconDB.Action.Move);
                }

                // Both slots are filled together from PlayerInfoGUI, whichever player found its
                // slot empty.
                if (playerInfos[playerIndex] == null) {
                    playerInfos[0] = PlayerInfoGUI.playerOne;
                    playerInfos[1] = PlayerInfoGUI.playerTwo;
                }
                // The HUD is updated only if the four slot keys and the aim key all resolved; the
                // health transfer key is not part of this check.
                if (playerInfos[playerIndex] != null && frontRewiredKey != string.Empty && rearRewiredKey != string.Empty &&
                topRewiredKey != string.Empty && bottomRewiredKey != string.Empty && aimRewiredKey != string.Empty) {
                    if (StringToIconManager.Instance == null) {
                        Debug.LogError("StringToIconManager.Instance not set!");
                    } else {
                        string tag;
                        // front
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(frontRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        // Only a result starting with '<' is taken as a sprite tag. Anything else
                        // leaves the old HUD text in place and logs a warning.
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].AttachmentControls[0].text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player attachment hotkey icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }

                        // rear
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(rearRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].AttachmentControls[1].text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player attachment hotkey icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }

                        // top
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(topRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].AttachmentControls[2].text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player attachment hotkey icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }

                        // bottom
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(bottomRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].AttachmentControls[3].text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player attachment hotkey icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }

                        // aim
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(aimRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].AttachmentControls[4].text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player attachment hotkey icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }

                        // health transfer
                        tag = StringToIconManager.Instance.TranslateRewiredToIconTag(healthTransferRewiredKey, false, mCurrentKeyCategory[playerIndex]);
                        // An empty health transfer key reaches this point too, and then depends on
                        // this same check.
                        if (tag.Length > 0 && tag[0] == '<') {
                            playerInfos[playerIndex].HealthTransferKeyTip.text = tag;
                        } else {
                            Debug.LogWarning("Didn't update player health transfer icon because no valid sprite tag was generated (KeyTipManager.cs).");
                        }
                    }
                }
            }
        }  // for players
    }  // method

    /// <summary>
    /// Polls three players in turn, with the system player at index 2. Checks run in the order
    /// keyboard, joysticks, custom controllers, system mouse, and each can call
    /// SetCurrentKeyCategory, so the last device found active in a frame wins.
    /// </summary>
    public void Update() {
        //detect keypresses
        for (int i = 0; i < 3; ++i){
            Player player;
            if (i == 0) {
                player = PressureInputManager.PlayerOne;
            }
            else if (i == 1) {
                player = PressureInputManager.PlayerTwo;
            }
            else {
                player = ReInput.players.SystemPlayer;
            }

            // Keyboard or mouse activity counts only when the player has at least one enabled
            // keyboard map. It is tested once per such map, with the same result each time.
            foreach (ControllerMap map in player.controllers.maps.GetAllMaps(ControllerType.Keyboard)) {
                if (map.enabled) {
                    // A held keyboard key counts, but a mouse button counts only on the frame it
                    // is pressed.
                    if (player.controllers.Keyboard.GetAnyButton() || player.controllers.Mouse.GetAnyButtonDown()) {
                        GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, KeyCategory.Keyboard);
                    }
                }
            }
            foreach (Joystick joystick in player.controllers.Joysticks) {
                for (int axisIndex = 0; axisIndex < joystick.axisCount; ++axisIndex) {
                    // Any non-zero axis counts as use. The break leaves only the axis loop, so the
                    // button check below still runs for this joystick.
                    if (Mathf.Abs(joystick.GetAxis(axisIndex)) > 0f) {
                        KeyCategory joystickCategory = GetKeyCategoryByJoystickName(joystick.name);
                        GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, joystickCategory);
                        break;
                    }
                }

                if (joystick.GetAnyButton()) {
                    KeyCategory joystickCategory = GetKeyCategoryByJoystickName(joystick.name);
                    GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, joystickCategory);
                }
            }
            // Every custom controller is treated as a Steam controller.
            foreach (CustomController controller in player.controllers.CustomControllers) {
                for (int axisIndex = 0; axisIndex < controller.axisCount; ++axisIndex) {
                    if (Mathf.Abs(controller.GetAxis(axisIndex)) > 0f) {
                        KeyCategory joystickCategory = GetKeyCategoryByJoystickName(kSteamControllerName);
                        GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, joystickCategory);
                        break;
                    }
                }

                if (controller.GetAnyButton()) {
                    KeyCategory joystickCategory = GetKeyCategoryByJoystickName(kSteamControllerName);
                    GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, joystickCategory);
                }
            }
            // For the system player, a mouse click or motion on the mouse's first axis above a
            // magnitude of 3 switches to Keyboard; the threshold ignores small movement.
            if (i == 2) {
                if (ReInput.players.SystemPlayer.controllers.Mouse.GetAnyButtonDown()) {
                    GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, KeyCategory.Keyboard);
                } else if (Mathf.Abs(ReInput.players.SystemPlayer.controllers.Mouse.GetAxis(0)) > 3f) {
                    GenericSingletonBehaviour<KeyTipManager>.Instance.SetCurrentKeyCategory(i, KeyCategory.Keyboard);
                }
            }
        }  // for players
    }  // method

    #endregion

    #region private methods

    /// <summary>
    /// Returns the sprite for a key ID in the player's current category. It returns null when no
    /// sprites are assigned, when the ID has no entry, or when the category has no icon field.
    /// </summary>
    public Sprite GetKeyIcon(string keyId, int playerID) {
        if (KeyFields == null) {
			Debug.LogWarning(GetName() + ": No sprites defined. are you running the game from editor?");
			return null;
		}

        if (mCurrentKeyCategory[playerID] == KeyCategory.Steam) {
            // An unknown key ID is looked up as an empty action name; the adapter's index is used
            // to read SteamKeys directly.
            var action = KeyIdToActionLookup.ContainsKey(keyId) ? KeyIdToActionLookup[keyId] : string.Empty;
            int index = PlatformPC.InputAdapter.GetSteamKeySpriteIndexForAction(playerID, action);
            return SteamKeys[index];
        } else {
            // The first entry whose identifier matches is used. For example, "Cancel" for a
            // PlayStation player returns that entry's PSIcon.
            for (int i = 0; i < KeyFields.Length; ++i) {
                if (KeyFields[i].KeyIdentifier == keyId) {
                    switch (mCurrentKeyCategory[playerID]) {
                        case KeyCategory.Keyboard:
                            return KeyFields[i].KeyboardIcon;
                        case KeyCategory.XBox:
                            return KeyFields[i].XBoxIcon;
                        case KeyCategory.PlayStation:
                            return KeyFields[i].PSIcon;
                        case KeyCategory.Wii:
                            return KeyFields[i].Wii;
                        default:
                            break;
                    }
                }
            }
            return null;
        }
	}
    #endregion

    #region eventHandlers

    /// <summary>
    /// UpdateDynamicKeys refreshes both players' icons, but only the listeners of the given player
    /// index are raised, and only if any are attached.
    /// </summary>
    private void UpdateAllKeyTips(int playerID) {
        UpdateDynamicKeys();

        if(OnUpdateKeyTips != null)
            OnUpdateKeyTips(playerID);
	}
    #endregion
}
