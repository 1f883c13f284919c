using Rewired;
using Rewired.Data;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PlatformPC
{
    /// <summary>
    /// The PC input layer over Rewired: which controllers players one and two use, player two's
    /// drop-in and drop-out, lost controllers, rumble and the Steam action sets. Player one keeps
    /// the keyboard and mouse and at most one joystick; player two reads nothing until it drops in.
    /// Rebinding works on the system player's maps, which are copied to the players.
    /// </summary>
    public static class InputAdapter
    {
        /// <summary>
        /// Pressed on a free joystick while a join prompt shows, it drops player two in; player
        /// two's press while the leave prompt shows drops it out. In a level player two's leave
        /// button opens the leave prompt, which Submit confirms and Cancel closes.
        /// </summary>
        const string cJoinAction = "Submit";
        const string cLeaveAction = "Cancel";
        const string cIngameLeaveAction = "Select";

        static readonly Controller[] mCurrentController = new Controller[2];
        static readonly bool[] mMissingJoystick = new bool[2];
        static bool mLostMessageShown;
        static InputAdapterSteamController.ActionSets? mActionSet;

        /// <summary>
        /// Watches the devices each frame; made by Init, started by Run.
        /// </summary>
        public class Runner : MonoBehaviour
        {
            Vector3 mLastMousePosition;

            /// <summary>
            /// Gives the system player every joystick, the players the system player's maps, and
            /// sets up the menu action set and the join prompts.
            /// </summary>
            public void Run()
            {
                mLastMousePosition = Input.mousePosition;
                foreach (Joystick joystick in ReInput.controllers.Joysticks)
                {
                    ReInput.players.SystemPlayer.controllers.AddController(joystick, false);
                }
                UpdateInputKeyMaps();
                SetActionSetForAllControllers(InputAdapterSteamController.ActionSets.MenuControls, true);
                UpdateJoinInfo();
            }

            void Update()
            {
                PressureInputManager.MousePosChanged = Input.mousePosition != mLastMousePosition;
                mLastMousePosition = Input.mousePosition;
                PressureInputManager.PlayerTwo.isPlaying = PressureInputManager.PlayerTwoActive;

                if (InLevel())
                {
                    UpdateLevel(GameMenuInput.instance);
                }
                else if (!PressureInputManager.PlayerTwoActive && PromptShown(true))
                {
                    foreach (Joystick joystick in ReInput.controllers.Joysticks)
                    {
                        if (!PressureInputManager.PlayerOne.controllers.ContainsController(joystick) && PressedOn(joystick, cJoinAction))
                        {
                            PlayerTwoDropIn(joystick);
                            TellScreens(true);
                            break;
                        }
                    }
                }
                else if (PressureInputManager.PlayerTwoActive && PromptShown(false) && PressureInputManager.PlayerTwo.GetButtonDown(cLeaveAction))
                {
                    PlayerTwoDropOut();
                    TellScreens(false);
                }

                TrackDevice(0);
                if (PressureInputManager.PlayerTwoActive)
                {
                    TrackDevice(1);
                }
            }

            // In a level player two comes and goes with its buggy (GameConsole), leaving through
            // the leave prompt.
            static void UpdateLevel(GameMenuInput menu)
            {
                Player two = PressureInputManager.PlayerTwo;
                if (menu.LeavePromptOpen)
                {
                    if (!PressureInputManager.PlayerTwoActive || two.GetButtonDown(cLeaveAction))
                    {
                        menu.ShowLeavePrompt(false);
                    }
                    else if (two.GetButtonDown(cJoinAction))
                    {
                        menu.ShowLeavePrompt(false);
                        GameConsole.instance.DropOutPlayer();
                    }
                }
                else if (PressureInputManager.PlayerTwoActive)
                {
                    if (!GameMenu.Open && two.GetButtonDown(cIngameLeaveAction))
                    {
                        menu.ShowLeavePrompt(true);
                    }
                }
                else if (PromptShown(true))
                {
                    foreach (Joystick joystick in ReInput.controllers.Joysticks)
                    {
                        if (!PressureInputManager.PlayerOne.controllers.ContainsController(joystick) && PressedOn(joystick, cJoinAction))
                        {
                            GameConsole.instance.DropInPlayer(joystick);
                            break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Assigns the players, hooks the controller events and makes the runner; Run starts it.
        /// </summary>
        public static Runner Init()
        {
            Player playerOne = ReInput.players.GetPlayer(0);
            Player playerTwo = ReInput.players.GetPlayer(1);
            PressureInputManager.PlayerOne = playerOne;
            PressureInputManager.PlayerTwo = playerTwo;
            PressureInputManager.AnyPlayer = new PressureInputManager.FakePlayer(playerOne, playerTwo);
            PressureInputManager.MousePosChanged = false;
            PressureInputManager.PlayerTwoActive = false;
            playerTwo.isPlaying = false;

            mCurrentController[0] = mCurrentController[1] = null;
            mMissingJoystick[0] = mMissingJoystick[1] = false;
            mLostMessageShown = false;
            mActionSet = null;

            ReInput.ControllerConnectedEvent -= OnControllerConnected;
            ReInput.ControllerConnectedEvent += OnControllerConnected;
            ReInput.ControllerPreDisconnectEvent -= OnControllerPreDisconnect;
            ReInput.ControllerPreDisconnectEvent += OnControllerPreDisconnect;
            ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
            ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;

            Steamworks.SteamController.Init();

            GameObject go = new GameObject("InputAdapter");
            Object.DontDestroyOnLoad(go);
            return go.AddComponent<Runner>();
        }

        public static void SetActionSetForAllControllers(InputAdapterSteamController.ActionSets set, bool force = false)
        {
            if (!force && mActionSet == set)
            {
                return;
            }
            mActionSet = set;
            InputAdapterSteamController.ActivateActionSet(set);
        }

        public static void UpdateControllerShakeLevels(int player, float leftMotor, float rightMotor)
        {
            Player p = PressureInputManager.GetPlayer(player);
            if (p == null)
            {
                return;
            }
            foreach (Joystick joystick in p.controllers.Joysticks)
            {
                if (joystick.supportsVibration)
                {
                    joystick.SetVibration(0, leftMotor);
                    joystick.SetVibration(1, rightMotor);
                }
            }
        }

        public static void StopShakeController(int player)
        {
            Player p = PressureInputManager.GetPlayer(player);
            if (p == null)
            {
                return;
            }
            foreach (Joystick joystick in p.controllers.Joysticks)
            {
                joystick.StopVibration();
            }
        }

        /// <summary>
        /// Gives a player whose joystick was unplugged a free joystick; once no player misses one,
        /// the lost-controller message closes.
        /// </summary>
        public static void TryToResolveMissingControllerAssignments()
        {
            for (int i = 0; i < 2; i++)
            {
                if (!mMissingJoystick[i])
                {
                    continue;
                }
                Player player = PressureInputManager.GetPlayer(i);
                Player other = PressureInputManager.GetPlayer(1 - i);
                bool otherActive = i == 1 || PressureInputManager.PlayerTwoActive;
                foreach (Joystick joystick in ReInput.controllers.Joysticks)
                {
                    if (!(otherActive && other.controllers.ContainsController(joystick)))
                    {
                        player.controllers.AddController(joystick, true);
                        mCurrentController[i] = joystick;
                        mMissingJoystick[i] = false;
                        InputIndicationPanel.PlayerChangedDevice(i, ControllerType.Joystick);
                        break;
                    }
                }
            }

            if (mLostMessageShown && !mMissingJoystick[0] && !mMissingJoystick[1])
            {
                mLostMessageShown = false;
                LostControllerCanvas.Instance.HideOverlayDialogue();
            }
            UpdateInputKeyMaps();
        }

        /// <summary>
        /// The kind of device the player last used; the mouse counts as keyboard.
        /// </summary>
        public static ControllerType GetPlayerInputType(int player)
        {
            Player p = PressureInputManager.GetPlayer(player);
            if (p == null)
            {
                return ControllerType.Keyboard;
            }
            Controller current = mCurrentController[player];
            if (current != null && current.isConnected && p.controllers.ContainsController(current))
            {
                return TypeOf(current);
            }
            if (p.controllers.hasKeyboard)
            {
                return ControllerType.Keyboard;
            }
            if (p.controllers.joystickCount > 0)
            {
                return ControllerType.Joystick;
            }
            return p.controllers.customControllerCount > 0 ? ControllerType.Custom : ControllerType.Keyboard;
        }

        /// <summary>
        /// Copies the system player's maps, where rebinding happens, onto the same controllers'
        /// maps of both players.
        /// </summary>
        public static void UpdateInputKeyMaps()
        {
            Player system = ReInput.players.SystemPlayer;
            for (int i = 0; i < 2; i++)
            {
                foreach (ControllerMap target in PressureInputManager.GetPlayer(i).controllers.maps.GetAllMaps())
                {
                    ControllerMap source = system.controllers.maps.GetMap(target.controllerType, target.controllerId, target.categoryId, target.layoutId);
                    if (source == null)
                    {
                        continue;
                    }
                    target.ClearElementMaps();
                    foreach (ActionElementMap aem in source.GetElementMaps())
                    {
                        target.CreateElementMap(new ElementAssignment(target.controllerType, aem.elementType, aem.elementIdentifierId, aem.axisRange,
                            aem.keyCode, aem.modifierKeyFlags, aem.actionId, aem.axisContribution, aem.invert, -1));
                    }
                }
            }
        }

        public static bool KeyboardUsedAsInput()
        {
            return GetPlayerInputType(0) == ControllerType.Keyboard
                || (PressureInputManager.PlayerTwoActive && GetPlayerInputType(1) == ControllerType.Keyboard);
        }

        /// <summary>
        /// Player two's joystick goes back to player one when it has none and may hold one; the
        /// keyboard and mouse always go back.
        /// </summary>
        public static void PlayerTwoDropOut()
        {
            Player one = PressureInputManager.PlayerOne;
            Player two = PressureInputManager.PlayerTwo;
            bool wasActive = PressureInputManager.PlayerTwoActive;
            PressureInputManager.PlayerTwoActive = false;
            two.isPlaying = false;
            mMissingJoystick[1] = false;

            if (two.controllers.hasKeyboard || two.controllers.hasMouse)
            {
                two.controllers.hasKeyboard = false;
                two.controllers.hasMouse = false;
                one.controllers.hasKeyboard = true;
                one.controllers.hasMouse = true;
            }
            Joystick device = mCurrentController[1] as Joystick;
            if (device != null && one.controllers.joystickCount == 0 && !KeepsJoysticksFree())
            {
                one.controllers.AddController(device, true);
            }
            mCurrentController[1] = null;
            UpdateInputKeyMaps();
            UpdateJoinInfo();

            if (wasActive)
            {
                JoinInfo.ShowJoinText();
                MenueJoinInfo.ShowJoinText();
            }
        }

        /// <summary>
        /// Sets the join prompts to the device player two can join with (a joystick player one
        /// does not hold; none shows the connect-controller prompt) and the leave prompts to
        /// player two's device.
        /// </summary>
        public static void UpdateJoinInfo()
        {
            KeyTipManager.KeyCategory? joinDevice = null;
            foreach (Joystick joystick in ReInput.controllers.Joysticks)
            {
                if (!PressureInputManager.PlayerOne.controllers.ContainsController(joystick))
                {
                    joinDevice = CategoryOf(joystick);
                    break;
                }
            }

            if (JoinInfo.Instance != null)
            {
                JoinInfo.Instance.SetJoinInfo(joinDevice);
            }
            if (MenueJoinInfo.instance != null)
            {
                MenueJoinInfo.instance.SetIngameJoinInfo(joinDevice);
            }

            if (PressureInputManager.PlayerTwoActive && mCurrentController[1] != null)
            {
                KeyTipManager.KeyCategory leaveDevice = CategoryOf(mCurrentController[1]);
                if (JoinInfo.Instance != null)
                {
                    JoinInfo.Instance.SetLeaveInfo(leaveDevice);
                }
                if (MenueJoinInfo.instance != null)
                {
                    MenueJoinInfo.instance.SetIngameLeaveInfo(leaveDevice);
                }
            }
        }

        /// <summary>
        /// Moves the controller (null: the last used joystick player one does not hold) to player
        /// two and makes player two play.
        /// </summary>
        public static void PlayerTwoDropIn(Controller controller)
        {
            Player one = PressureInputManager.PlayerOne;
            Player two = PressureInputManager.PlayerTwo;
            if (controller == null)
            {
                foreach (Joystick joystick in ReInput.controllers.Joysticks)
                {
                    if (!one.controllers.ContainsController(joystick) && (controller == null || joystick.GetLastTimeActive() > controller.GetLastTimeActive()))
                    {
                        controller = joystick;
                    }
                }
            }

            if (controller is Keyboard || controller is Mouse)
            {
                one.controllers.hasKeyboard = false;
                one.controllers.hasMouse = false;
                two.controllers.hasKeyboard = true;
                two.controllers.hasMouse = true;
            }
            else if (controller != null)
            {
                one.controllers.RemoveController(controller);
                two.controllers.AddController(controller, true);
            }

            PressureInputManager.PlayerTwoActive = true;
            two.isPlaying = true;
            mCurrentController[1] = controller;
            if (controller != null)
            {
                InputIndicationPanel.PlayerChangedDevice(1, TypeOf(controller));
            }
            UpdateInputKeyMaps();
            UpdateJoinInfo();

            ShowLeaveText();
            MenueJoinInfo.ShowLeaveText();
        }

        static void ShowLeaveText()
        {
            JoinInfo.Hide();
            if (JoinInfo.Instance != null && JoinInfo.Instance.LeaveText != null)
            {
                JoinInfo.Instance.LeaveText.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// The controller last used becomes player one's: a joystick replaces player one's other
        /// joysticks (they go to player two's pool), the keyboard or mouse leaves player one only
        /// them. Player two's device stays while it plays.
        /// </summary>
        public static void AssignLastActiveControllerToPlayerOne()
        {
            Player one = PressureInputManager.PlayerOne;
            Player two = PressureInputManager.PlayerTwo;
            Controller last = ReInput.controllers.GetLastActiveController();
            if (last == null || (PressureInputManager.PlayerTwoActive && two.controllers.ContainsController(last)))
            {
                UpdateJoinInfo();
                return;
            }

            foreach (Joystick joystick in new System.Collections.Generic.List<Joystick>(one.controllers.Joysticks))
            {
                if (joystick != last)
                {
                    two.controllers.AddController(joystick, true);
                }
            }
            if (last is Joystick)
            {
                one.controllers.AddController(last, true);
            }
            else if (!one.controllers.hasKeyboard)
            {
                two.controllers.hasKeyboard = false;
                two.controllers.hasMouse = false;
                one.controllers.hasKeyboard = true;
                one.controllers.hasMouse = true;
            }

            mCurrentController[0] = last;
            InputIndicationPanel.PlayerChangedDevice(0, TypeOf(last));
            UpdateInputKeyMaps();
            UpdateJoinInfo();
        }

        /// <summary>
        /// The Steam origin of the action on the player's Steam controller (2: the system
        /// player), as an index into the Steam key sprites.
        /// </summary>
        public static int GetSteamKeySpriteIndexForAction(int player, string action)
        {
            Player p = player == 2 ? ReInput.players.SystemPlayer : ReInput.players.GetPlayer(player);
            CustomController controller = p != null && p.controllers.customControllerCount > 0 ? p.controllers.CustomControllers[0] : null;
            return (int)InputAdapterSteamController.GetSteamOriginFromAction(action, controller);
        }

        static ControllerType TypeOf(Controller controller)
        {
            return controller.type == ControllerType.Mouse ? ControllerType.Keyboard : controller.type;
        }

        static KeyTipManager.KeyCategory CategoryOf(Controller controller)
        {
            if (controller.type == ControllerType.Keyboard || controller.type == ControllerType.Mouse)
            {
                return KeyTipManager.KeyCategory.Keyboard;
            }
            string name = controller.type == ControllerType.Custom ? KeyTipManager.kSteamControllerName : controller.name;
            return GenericSingletonBehaviour<KeyTipManager>.Instance.GetKeyCategoryByJoystickName(name);
        }

        // Whether the join (or leave) prompt of a menu or level is on screen.
        static bool PromptShown(bool join)
        {
            if (JoinInfo.Instance != null)
            {
                LocalizedText text = join ? JoinInfo.Instance.JoinText : JoinInfo.Instance.LeaveText;
                if (text != null && text.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }
            if (MenueJoinInfo.instance != null)
            {
                LocalizedText text = join ? MenueJoinInfo.instance.JoinText : MenueJoinInfo.instance.LeaveText;
                return text != null && text.gameObject.activeInHierarchy;
            }
            return false;
        }

        // A button the system player binds to the action went down on that controller this frame.
        static bool PressedOn(Controller controller, string action)
        {
            foreach (ActionElementMap aem in ReInput.players.SystemPlayer.controllers.maps.ButtonMapsWithAction(action, true))
            {
                if (aem.controllerMap.controller == controller && controller.GetButtonDown(aem.elementIndex))
                {
                    return true;
                }
            }
            return false;
        }

        // The screens that show player two's slot (profile and mode selection) take the join or leave.
        static void TellScreens(bool joining)
        {
            foreach (GameObject root in SceneManager.GetActiveScene().GetRootGameObjects())
            {
                root.BroadcastMessage("PlayerTwoJoinsGame", joining, SendMessageOptions.DontRequireReceiver);
            }
        }

        // The device a player uses is the one of its controllers it touched last.
        static void TrackDevice(int player)
        {
            Controller last = PressureInputManager.GetPlayer(player).controllers.GetLastActiveController();
            Controller current = mCurrentController[player];
            if (last == null || last == current || (current != null && current.GetLastTimeActive() >= last.GetLastTimeActive()))
            {
                return;
            }
            mCurrentController[player] = last;
            if (current == null || TypeOf(current) != TypeOf(last))
            {
                InputIndicationPanel.PlayerChangedDevice(player, TypeOf(last));
                // Player one taking up another kind of device in a level shows the switch prompt.
                if (player == 0 && current != null && InLevel() && !GameMenu.Open)
                {
                    GameMenuInput.instance.ShowSwitchPrompt(true);
                }
            }
        }

        static bool InLevel()
        {
            return GameMenuInput.instance != null && GameConsole.instance != null;
        }

        // Where player two can join (a join prompt is in the scene), player one playing on the
        // keyboard holds no joystick: they are free for player two.
        static bool KeepsJoysticksFree()
        {
            Controller current = mCurrentController[0];
            return (JoinInfo.Instance != null || MenueJoinInfo.instance != null) && current != null && TypeOf(current) == ControllerType.Keyboard;
        }

        static void OnControllerConnected(ControllerStatusChangedEventArgs args)
        {
            if (args.controllerType != ControllerType.Joystick)
            {
                return;
            }
            Player system = ReInput.players.SystemPlayer;
            system.controllers.AddController(args.controller, false);
            UserDataStore_PlayerPrefs store = Object.FindObjectOfType<UserDataStore_PlayerPrefs>();
            if (store != null)
            {
                store.LoadControllerData(system.id, ControllerType.Joystick, args.controllerId);
            }
            TryToResolveMissingControllerAssignments();
            // Rewired gives a new joystick to player one when it has none.
            if (KeepsJoysticksFree())
            {
                PressureInputManager.PlayerOne.controllers.RemoveController(args.controller);
            }
            UpdateJoinPrompt();
        }

        // A player that was using the joystick now misses one.
        static void OnControllerPreDisconnect(ControllerStatusChangedEventArgs args)
        {
            for (int i = 0; i < 2; i++)
            {
                Controller current = mCurrentController[i];
                if (current != null && current.type == args.controllerType && current.id == args.controllerId && (i == 0 || PressureInputManager.PlayerTwoActive))
                {
                    mCurrentController[i] = null;
                    mMissingJoystick[i] = true;
                }
            }
        }

        // Pauses with the lost-controller message when no other joystick can take over.
        static void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
        {
            TryToResolveMissingControllerAssignments();
            for (int i = 0; i < 2; i++)
            {
                if (mMissingJoystick[i] && !mLostMessageShown && Object.FindObjectOfType<LostControllerCanvas>() != null)
                {
                    mLostMessageShown = true;
                    LostControllerCanvas.Instance.ShowLostControllerMessage(i + 1);
                }
            }
            UpdateJoinPrompt();
        }

        // A join prompt on screen turns to "press to join" when a joystick is free to join with,
        // else to "connect a controller", or to the leave text while player two plays (a level's
        // JoinInfo asks when it registers).
        public static void UpdateJoinPrompt()
        {
            JoinInfo join = JoinInfo.Instance;
            bool shown = join != null && (join.JoinText.gameObject.activeSelf
                || (join.ConnectControllerText != null && join.ConnectControllerText.gameObject.activeSelf));
            UpdateJoinInfo();
            if (shown && PressureInputManager.PlayerTwoActive)
            {
                ShowLeaveText();
            }
            else if (shown)
            {
                JoinInfo.ShowJoinText();
            }
        }
    }
}
