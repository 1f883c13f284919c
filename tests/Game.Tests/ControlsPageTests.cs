using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The settings panel's controls page as the host builds it: the device picker and the
    // key-rebinding rows.
    public class ControlsPageTests
    {
        /// <summary>
        /// Icons, key tips and English localization are set up before the panel is instantiated.
        /// One frame after instantiating and two after ChangePage(2) let the controls page build
        /// before its rows are read.
        /// </summary>
        private static SettingsPanel OpenControlsPage()
        {
            InputRig.Icons();
            InputRig.KeyTips();
            InputRig.Localization(Languages.en);
            SettingsMenuInput menu = Object.Instantiate(MenuPrefabs.MakeSettingsPanel()).GetComponent<SettingsMenuInput>();
            EngineDriver.RunFrame();
            menu.ChangePage(2);
            EngineDriver.RunFrames(2);
            return menu.MenuPanels[2].GetComponent<SettingsPanel>();
        }

        /// <summary>
        /// Holds the key down for exactly one frame, which is enough for a single press to
        /// register.
        /// </summary>
        private static void Tap(KeyCode key)
        {
            EngineDriver.PressKey(key);
            EngineDriver.RunFrame();
            EngineDriver.ReleaseKey(key);
        }

        [Fact]
        public void TheDevicePickerListsTheConnectedDevicesAndShowsThePickedOnesRows()
        {
            InputRig.Boot();
            Joystick pad = ReInputDriver.ConnectJoystick("XInput Gamepad");
            SettingsPanel page = OpenControlsPage();
            InputDeviceSetting picker = page.GetComponentInChildren<InputDeviceSetting>();
            // Mouse and keyboard comes first, as its localization key. Each connected joystick
            // follows under its own name.
            Assert.Equal(new[] { "Settings_MouseAndKeyboard", "XInput Gamepad" }, picker.Settings);
            Assert.True(page.transform.Find("KeyboardRows").gameObject.activeSelf);
            Assert.False(page.transform.Find("GamepadRows").gameObject.activeSelf);

            // Moving to the pad's entry makes it the configured controller and swaps the keyboard
            // rows for the gamepad rows.
            picker.NextSetting();
            Assert.Equal(pad.id, ControllerSettingFunctions.ControllerID);
            Assert.True(page.transform.Find("GamepadRows").gameObject.activeSelf);
            Assert.False(page.transform.Find("KeyboardRows").gameObject.activeSelf);
            Assert.Equal("Right Trigger", page.transform.Find("GamepadRows/Accelerate/Value").GetComponent<UnityEngine.UI.Text>().text);
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AKeyReboundOnThePageDrivesTheGameAndIsStillBoundAfterARestart()
        {
            string data = InputRig.NewDataFolder();
            InputRig.Boot(data);
            SettingsPanel page = OpenControlsPage();
            ControllerSetting accelerate = page.transform.Find("KeyboardRows/Accelerate").GetComponent<ControllerSetting>();
            Assert.Equal("W", accelerate.ButtonDescription.text);
            // The two frames let the row start listening before T is tapped. The 0.3 seconds let
            // the row show the new key.
            accelerate.Activate();
            EngineDriver.RunFrames(2);
            Tap(KeyCode.T);
            EngineDriver.RunSeconds(0.3f);
            Assert.Equal("T", accelerate.ButtonDescription.text);

            // Booting again on the same data folder reads the stored bindings back. T now drives
            // Accelerate and W no longer does.
            InputRig.Boot(data);
            EngineDriver.PressKey(KeyCode.T);
            EngineDriver.RunFrame();
            Assert.True(PressureInputManager.PlayerOne.GetButton("Accelerate"));
            EngineDriver.ReleaseKey(KeyCode.T);
            EngineDriver.PressKey(KeyCode.W);
            EngineDriver.RunFrame();
            Assert.False(PressureInputManager.PlayerOne.GetButton("Accelerate"));
            Assert.Empty(EngineDriver.Exceptions);
        }

        [Fact]
        public void AbortingARebindKeepsTheActionsMouseButton()
        {
            InputRig.Boot(InputRig.NewDataFolder());
            SettingsPanel page = OpenControlsPage();
            ControllerSetting shoot = page.transform.Find("KeyboardRows/Shoot").GetComponent<ControllerSetting>();
            Assert.Equal("Left Mouse Button", shoot.ButtonDescription.text);
            shoot.Activate();
            EngineDriver.RunFrames(2);
            // Escape aborts the rebind rather than binding Escape. The mouse binding survives both
            // on the row and in play.
            Tap(KeyCode.Escape);
            EngineDriver.RunSeconds(0.3f);

            Assert.Equal("Left Mouse Button", shoot.ButtonDescription.text);
            EngineDriver.PressKey(KeyCode.Mouse0);
            EngineDriver.RunFrame();
            Assert.True(PressureInputManager.PlayerOne.GetButton("Shoot"));
            EngineDriver.ReleaseKey(KeyCode.Mouse0);
            Assert.Empty(EngineDriver.Exceptions);
        }
    }
}
