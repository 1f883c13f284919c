// Stand-in for Steamworks.NET SteamController and its handle types: action sets and actions by name; no Steam controller is ever connected.
using System.Collections.Generic;

namespace Steamworks
{
    public struct ControllerHandle_t
    {
    }

    public struct ControllerActionSetHandle_t
    {
        public ulong m_ControllerActionSetHandle;
        public ControllerActionSetHandle_t(ulong value) { m_ControllerActionSetHandle = value; }
    }

    public struct ControllerDigitalActionHandle_t
    {
        public ulong m_ControllerDigitalActionHandle;
        public ControllerDigitalActionHandle_t(ulong value) { m_ControllerDigitalActionHandle = value; }
    }

    public struct ControllerAnalogActionHandle_t
    {
        public ulong m_ControllerAnalogActionHandle;
        public ControllerAnalogActionHandle_t(ulong value) { m_ControllerAnalogActionHandle = value; }
    }

    public static class SteamController
    {
        // Handles are numbered from 1 in the order names are first asked for; 0 is the invalid handle.
        static readonly Dictionary<string, ulong> sHandles = new Dictionary<string, ulong>();

        static ulong Handle(string kind, string name)
        {
            if (!SteamAPI.sInitialized || string.IsNullOrEmpty(name)) return 0;
            ulong h;
            if (!sHandles.TryGetValue(kind + name, out h)) sHandles[kind + name] = h = (ulong)sHandles.Count + 1;
            return h;
        }

        public static bool Init() { return SteamAPI.sInitialized; }

        // Fills the array with the connected controllers' handles and returns their count: none here.
        public static int GetConnectedControllers(ControllerHandle_t[] handlesOut) { return 0; }

        public static ControllerActionSetHandle_t GetActionSetHandle(string pszActionSetName) { return new ControllerActionSetHandle_t(Handle("set:", pszActionSetName)); }

        public static ControllerDigitalActionHandle_t GetDigitalActionHandle(string pszActionName) { return new ControllerDigitalActionHandle_t(Handle("digital:", pszActionName)); }

        public static ControllerAnalogActionHandle_t GetAnalogActionHandle(string pszActionName) { return new ControllerAnalogActionHandle_t(Handle("analog:", pszActionName)); }

        // Only a connected controller has an active set.
        public static void ActivateActionSet(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle) { }

        // The origins bound to the action on that controller; a controller that is not connected has none.
        public static int GetDigitalActionOrigins(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle, ControllerDigitalActionHandle_t digitalActionHandle, EControllerActionOrigin[] originsOut) { return 0; }

        public static int GetAnalogActionOrigins(ControllerHandle_t controllerHandle, ControllerActionSetHandle_t actionSetHandle, ControllerAnalogActionHandle_t analogActionHandle, EControllerActionOrigin[] originsOut) { return 0; }
    }
}
