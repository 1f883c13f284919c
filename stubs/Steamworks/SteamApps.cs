// Stand-in for Steamworks.NET SteamApps, SteamUtils and SteamFriends: language from env STEAM_LANGUAGE, the local user's name.
using System;

namespace Steamworks
{
    public static class SteamApps
    {
        public static string GetCurrentGameLanguage()
        {
            string language = Environment.GetEnvironmentVariable("STEAM_LANGUAGE");
            return string.IsNullOrEmpty(language) ? "english" : language;
        }

        // The installed language is the only one available.
        public static string GetAvailableGameLanguages()
        {
            return GetCurrentGameLanguage();
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return SteamLocalClient.AppId;
        }
    }

    public static class SteamFriends
    {
        // Other users' names are known only from the leaderboard entries they left.
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            if (steamIDFriend == SteamLocalClient.LocalUser)
            {
                return SteamLocalClient.LocalPersonaName;
            }
            return SteamUserStats.FindPersonaName(steamIDFriend) ?? "[unknown]";
        }
    }
}
