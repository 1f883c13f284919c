/*
 * Bridges the game's achievements to Steam user stats through static methods backed by a private
 * singleton. Init waits until SteamManager reports it is initialized and then builds the instance,
 * whose constructor registers three Steam callbacks. GetAchievements waits for that instance,
 * requests the current stats, then waits on the UserStatsReceived flag that OnUserStatsReceived
 * sets before reading 24 achievement flags and two counters. AchievementTriggered and
 * IncrementAchievementCounter write values by their Steam API names, and StoreStats uploads
 * pending changes, whose results come back through OnUserStatsStored and OnAchievementStored. Each
 * callback ignores results that carry a different game ID.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using Steamworks;

namespace PlatformSteam
{
    public class AchievementAdapter
    {
        /// <summary>
        /// Set true only by OnUserStatsReceived after an OK result for this game's ID.
        /// GetAchievements waits on it, so no achievement data is read before the first successful
        /// fetch.
        /// </summary>
        public bool UserStatsReceived { get; private set; }

        /// <summary>
        /// Stays null until Init finishes. GetAchievements waits on it, and the callbacks are
        /// registered by its constructor, so Init must be started before any stats can be read or
        /// reported back.
        /// </summary>
        private static AchievementAdapter Instance = null;

        /// <summary>
        /// Built from SteamUtils.GetAppID, so it only becomes valid once Steam is running; each
        /// callback casts it to ulong and compares it with the callback's m_nGameID.
        /// </summary>
        private CGameID gameID;

        /// <summary>
        /// Handles returned by Callback.Create, kept in fields so the registrations stay referenced
        /// for as long as the instance exists.
        /// </summary>
        private Callback<UserStatsReceived_t> m_UserStatsReceived;
        private Callback<UserStatsStored_t> m_UserStatsStored;
        private Callback<UserAchievementStored_t> m_UserAchievementStored;

        /// <summary>
        /// Private so that only Init creates it. It reads the app ID and registers the handlers, so
        /// Steam must already be initialized when it runs.
        /// </summary>
        private AchievementAdapter()
        {
            gameID = new CGameID(SteamUtils.GetAppID());

            m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
            m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
            m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

            UserStatsReceived = false;
        }

        /// <summary>
        /// Coroutine that yields one frame at a time until SteamManager.Initialized is true, then
        /// creates the singleton. Running it again replaces Instance and registers a new set of
        /// callbacks.
        /// </summary>
        public static IEnumerator Init()
        {
            while (!SteamManager.Initialized)
                yield return null;

            Instance = new AchievementAdapter();
        }

        /// <summary>
        /// Coroutine that passes a 24-entry snapshot to AchievementsCallback once stats are
        /// available. If the stats request cannot be sent, it logs a warning and ends without ever
        /// calling the callback.
        /// </summary>
        public static IEnumerator GetAchievements(UnityAction<AchievementData[]> AchievementsCallback)
        {
            bool bSuccess;
            while (Instance == null)
            {
                yield return null;
            }

            // This only starts an asynchronous fetch; the answer arrives later in
            // OnUserStatsReceived.
            bSuccess = SteamUserStats.RequestCurrentStats();
            if (!bSuccess)
            {
                Debug.LogWarning("SteamUserStats.RequestCurrentStats returned false!!");
                yield break;
            }
            
            // If the fetch fails, OnUserStatsReceived only logs and the flag stays false, so this
            // loop keeps waiting. If the flag is already true from an earlier call, the loop
            // passes at once without waiting for the new request.
            while (!Instance.UserStatsReceived)
            {
                yield return null;
            }                

            // Slots are fixed by position: 0 and 1 also carry the kills and ram_kills counters,
            // and the others only carry Triggered. PopThePinata fills slot 17 and GottaCatchemAll
            // fills slot 16, so anyone reading the array has to use this same layout.
            AchievementData[] achievements = new AchievementData[24];
            bSuccess = true;

            bSuccess &= SteamUserStats.GetAchievement("AlltimeKills", out achievements[0].Triggered);
            bSuccess &= SteamUserStats.GetStat("kills", out achievements[0].Counter);
            bSuccess &= SteamUserStats.GetAchievement("Ramalamadingdong", out achievements[1].Triggered);
            bSuccess &= SteamUserStats.GetStat("ram_kills", out achievements[1].Counter);
            bSuccess &= SteamUserStats.GetAchievement("WallOfLove", out achievements[2].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("DemolitionMaster", out achievements[3].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("Untouchable", out achievements[4].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("LetsFlyAKite", out achievements[5].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("BFFs", out achievements[6].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("SpaRodeo", out achievements[7].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("MakeItCount", out achievements[8].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("TheEndless20", out achievements[9].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("UnderPressure", out achievements[10].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("Hitman", out achievements[11].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("MuffledUp", out achievements[12].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("FullPressure", out achievements[13].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("TeslasMemorial", out achievements[14].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("SplosionBuggy", out achievements[15].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("PopThePinata", out achievements[17].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("GottaCatchemAll", out achievements[16].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("FinishedLayingPipes", out achievements[18].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("FinalDestination", out achievements[19].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("PlanBalked", out achievements[20].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("EasyNow", out achievements[21].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("Respectable", out achievements[22].Triggered);
            bSuccess &= SteamUserStats.GetAchievement("TheHardWay", out achievements[23].Triggered);

            // The callback runs whatever the individual reads returned.
            AchievementsCallback(achievements);
        }

        /// <summary>
        /// Maps each enum value to the Steam API name with the same spelling and sets it, then
        /// calls StoreStats so the unlock is uploaded right away. A value not listed in the switch
        /// sets nothing but still triggers a store.
        /// </summary>
        public static void AchievementTriggered(AchievementTypes achievement)
        {
            switch (achievement)
            {
                case AchievementTypes.AlltimeKills:
                    SteamUserStats.SetAchievement("AlltimeKills");
                    break;
                case AchievementTypes.Ramalamadingdong:
                    SteamUserStats.SetAchievement("Ramalamadingdong");
                    break;
                case AchievementTypes.WallOfLove:
                    SteamUserStats.SetAchievement("WallOfLove");
                    break;
                case AchievementTypes.DemolitionMaster:
                    SteamUserStats.SetAchievement("DemolitionMaster");
                    break;
                case AchievementTypes.Untouchable:
                    SteamUserStats.SetAchievement("Untouchable");
                    break;
                case AchievementTypes.LetsFlyAKite:
                    SteamUserStats.SetAchievement("LetsFlyAKite");
                    break;
                case AchievementTypes.BFFs:
                    SteamUserStats.SetAchievement("BFFs");
                    break;
                case AchievementTypes.SpaRodeo:
                    SteamUserStats.SetAchievement("SpaRodeo");
                    break;
                case AchievementTypes.MakeItCount:
                    SteamUserStats.SetAchievement("MakeItCount");
                    break;
                case AchievementTypes.TheEndless20:
                    SteamUserStats.SetAchievement("TheEndless20");
                    break;
                case AchievementTypes.UnderPressure:
                    SteamUserStats.SetAchievement("UnderPressure");
                    break;
                case AchievementTypes.Hitman:
                    SteamUserStats.SetAchievement("Hitman");
                    break;
                case AchievementTypes.MuffledUp:
                    SteamUserStats.SetAchievement("MuffledUp");
                    break;
                case AchievementTypes.FullPressure:
                    SteamUserStats.SetAchievement("FullPressure");
                    break;
                case AchievementTypes.TeslasMemorial:
                    SteamUserStats.SetAchievement("TeslasMemorial");
                    break;
                case AchievementTypes.SplosionBuggy:
                    SteamUserStats.SetAchievement("SplosionBuggy");
                    break;
                case AchievementTypes.PopThePinata:
                    SteamUserStats.SetAchievement("PopThePinata");
                    break;
                case AchievementTypes.GottaCatchemAll:
                    SteamUserStats.SetAchievement("GottaCatchemAll");
                    break;
                case AchievementTypes.FinishedLayingPipes:
                    SteamUserStats.SetAchievement("FinishedLayingPipes");
                    break;
                case AchievementTypes.FinalDestination:
                    SteamUserStats.SetAchievement("FinalDestination");
                    break;
                case AchievementTypes.PlanBalked:
                    SteamUserStats.SetAchievement("PlanBalked");
                    break;
                case AchievementTypes.EasyNow:
                    SteamUserStats.SetAchievement("EasyNow");
                    break;
                case AchievementTypes.Respectable:
                    SteamUserStats.SetAchievement("Respectable");
                    break;
                case AchievementTypes.TheHardWay:
                    SteamUserStats.SetAchievement("TheHardWay");
                    break;
            }
            StoreStats();
        }

        /// <summary>
        /// Writes newCounterValue as an absolute value, not as a delta, and only for AlltimeKills
        /// and Ramalamadingdong; any other value does nothing. Nothing is stored here, so the new
        /// stat reaches Steam on the next StoreStats, for example one made through
        /// AchievementTriggered.
        /// </summary>
        public static void IncrementAchievementCounter(AchievementTypes achievement, int newCounterValue, int increment = 1)
        {
            switch (achievement)
            {
                case AchievementTypes.AlltimeKills:
                    SteamUserStats.SetStat("kills", newCounterValue);
                    break;
                case AchievementTypes.Ramalamadingdong:
                    SteamUserStats.SetStat("ram_kills", newCounterValue);
                    break;
            }
        }

        /// <summary>
        /// Uploads all pending stat and achievement changes. The results come back asynchronously
        /// to OnUserStatsStored and, per achievement, to OnAchievementStored.
        /// </summary>
        public static void StoreStats()
        {
            SteamUserStats.StoreStats();
        }

        /// <summary>
        /// Returns early if SteamManager no longer reports itself initialized. A non-OK result is
        /// only logged and leaves UserStatsReceived unchanged.
        /// </summary>
        private void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
                return;

            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("Received stats and achievements from Steam\n");
                    UserStatsReceived = true;
                }
                else
                {
                    Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        /// <summary>
        /// Only the InvalidParam branch changes any state. It passes an OK result for this game to
        /// OnUserStatsReceived, so UserStatsReceived ends up true again.
        /// </summary>
        private void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                if (EResult.k_EResultOK == pCallback.m_eResult)
                {
                    Debug.Log("StoreStats - success");
                }
                else if (EResult.k_EResultInvalidParam == pCallback.m_eResult)
                {
                    // One or more stats we set broke a constraint. They've been reverted,
                    // and we should re-iterate the values now to keep in sync.
                    Debug.Log("StoreStats - some failed to validate");
                    // Fake up a callback here so that we re-load the values.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    // Both fields are needed, because OnUserStatsReceived checks the game ID and
                    // the OK result before it sets the flag.
                    callback.m_eResult = EResult.k_EResultOK;
                    callback.m_nGameID = (ulong)gameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
                }
            }
        }

        /// <summary>
        /// Only logs. A max progress of 0 is treated as a full unlock, and anything else is logged
        /// as a progress report such as (5,10).
        /// </summary>
        private void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            // we may get callbacks for other games' stats arriving, ignore them
            if ((ulong)gameID == pCallback.m_nGameID)
            {
                if (0 == pCallback.m_nMaxProgress)
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
                }
                else
                {
                    Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
                }
            }
        }
    }
}
