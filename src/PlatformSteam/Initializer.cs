/*
 * Loads settings, then creates a SteamManager object and starts Steam if Steam is not already
 * initialized. IsInitialized reports ready only when both the settings and Steam are ready.
 */
using UnityEngine;

namespace PlatformSteam
{
    public class Initializer
    {
        public static void InitPlatform()
        {
            SettingsData.LoadSettings();

            if (!SteamManager.Initialized)
            {
                GameObject go = new GameObject("SteamManager");
                SteamManager steamStartup = go.AddComponent<SteamManager>();

                steamStartup.InitializeSteam();
            }        
        }

        public static bool IsInitialized
        {
            get
            {
                return SettingsData.SettingsLoaded && SteamManager.Initialized;
            }
        }
    }
}
