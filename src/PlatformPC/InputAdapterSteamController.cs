using System.Collections.Generic;
using Steamworks;

namespace PlatformPC
{
    /// <summary>
    /// Steam Controller glyphs and action sets. A Steam controller shows in Rewired as a custom
    /// controller; its id is the index of its handle among Steam's connected controllers.
    /// </summary>
    public static class InputAdapterSteamController
    {
        public enum ActionSets { MenuControls, InGameControls }

        // Actions read as sticks or pads; the rest are buttons.
        static readonly string[] sAnalogActions = { "Move", "Aim" };

        /// <summary>
        /// Sprite name of each origin in the Steam icon sheet; None shows the empty key.
        /// </summary>
        public static IDictionary<EControllerActionOrigin, string> ActionOriginKeyIcons = new Dictionary<EControllerActionOrigin, string>
        {
            { EControllerActionOrigin.k_EControllerActionOrigin_None, "steam_none" },
            { EControllerActionOrigin.k_EControllerActionOrigin_A, "steam_a" },
            { EControllerActionOrigin.k_EControllerActionOrigin_B, "steam_b" },
            { EControllerActionOrigin.k_EControllerActionOrigin_X, "steam_x" },
            { EControllerActionOrigin.k_EControllerActionOrigin_Y, "steam_y" },
            { EControllerActionOrigin.k_EControllerActionOrigin_LeftBumper, "steam_lb" },
            { EControllerActionOrigin.k_EControllerActionOrigin_RightBumper, "steam_rb" },
            { EControllerActionOrigin.k_EControllerActionOrigin_LeftGrip, "steam_lg" },
            { EControllerActionOrigin.k_EControllerActionOrigin_RightGrip, "steam_rg" },
            { EControllerActionOrigin.k_EControllerActionOrigin_Start, "steam_start" },
            { EControllerActionOrigin.k_EControllerActionOrigin_Back, "steam_back" },
            { EControllerActionOrigin.k_EControllerActionOrigin_LeftTrigger_Pull, "steam_lt" },
            { EControllerActionOrigin.k_EControllerActionOrigin_RightTrigger_Pull, "steam_rt" },
            { EControllerActionOrigin.k_EControllerActionOrigin_LeftStick_Move, "steam_stick" },
            { EControllerActionOrigin.k_EControllerActionOrigin_RightPad_Swipe, "steam_rpad" },
        };

        static ActionSets mCurrentSet = ActionSets.MenuControls;

        public static ActionSets CurrentSet { get { return mCurrentSet; } }

        /// <summary>
        /// The Steam handles of the connected controllers, in Steam's order.
        /// </summary>
        public static ControllerHandle_t[] GetConnectedControllers()
        {
            ControllerHandle_t[] handles = new ControllerHandle_t[16];
            int count = SteamController.GetConnectedControllers(handles);
            System.Array.Resize(ref handles, count);
            return handles;
        }

        public static void ActivateActionSet(ActionSets set)
        {
            mCurrentSet = set;
            ControllerActionSetHandle_t setHandle = SteamController.GetActionSetHandle(set.ToString());
            foreach (ControllerHandle_t handle in GetConnectedControllers())
            {
                SteamController.ActivateActionSet(handle, setHandle);
            }
        }

        /// <summary>
        /// The first origin bound to the action in the current set on that controller; None when
        /// there is no controller, no such action or no binding.
        /// </summary>
        public static EControllerActionOrigin GetSteamOriginFromAction(string actionName, Rewired.CustomController controller)
        {
            ControllerHandle_t[] handles = GetConnectedControllers();
            if (controller == null || string.IsNullOrEmpty(actionName) || controller.id < 0 || controller.id >= handles.Length)
            {
                return EControllerActionOrigin.k_EControllerActionOrigin_None;
            }

            ControllerActionSetHandle_t setHandle = SteamController.GetActionSetHandle(mCurrentSet.ToString());
            EControllerActionOrigin[] origins = new EControllerActionOrigin[8];
            int count;
            if (System.Array.IndexOf(sAnalogActions, actionName) >= 0)
            {
                count = SteamController.GetAnalogActionOrigins(handles[controller.id], setHandle, SteamController.GetAnalogActionHandle(actionName), origins);
            }
            else
            {
                count = SteamController.GetDigitalActionOrigins(handles[controller.id], setHandle, SteamController.GetDigitalActionHandle(actionName), origins);
            }
            return count > 0 ? origins[0] : EControllerActionOrigin.k_EControllerActionOrigin_None;
        }
    }
}
