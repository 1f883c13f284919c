// Stand-in for Steamworks.NET SteamAPI, SteamClient, Packsize and DllCheck: a running Steam client with a signed-in user.
using System.Text;

namespace Steamworks
{
    public delegate void SteamAPIWarningMessageHook_t(int nSeverity, StringBuilder pchDebugText);

    public static class SteamAPI
    {
        internal static bool sInitialized;

        public static bool RestartAppIfNecessary(AppId_t unOwnAppID)
        {
            return false;
        }

        public static bool Init()
        {
            sInitialized = true;
            return true;
        }

        public static void RunCallbacks()
        {
            if (sInitialized)
            {
                SteamLocalClient.Dispatch();
            }
        }

        public static void Shutdown()
        {
            sInitialized = false;
            SteamLocalClient.Clear();
            SteamUserStats.Reset();
        }
    }

    public static class SteamClient
    {
        internal static SteamAPIWarningMessageHook_t sWarningHook;

        public static void SetWarningMessageHook(SteamAPIWarningMessageHook_t pFunction)
        {
            sWarningHook = pFunction;
        }
    }

    public static class Packsize
    {
        public static bool Test()
        {
            return true;
        }
    }

    public static class DllCheck
    {
        public static bool Test()
        {
            return true;
        }
    }
}
