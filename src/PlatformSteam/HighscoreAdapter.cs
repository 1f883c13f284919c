/*
 * Connects the game's highscore requests to Steam leaderboards through coroutines. The static send
 * and get methods build a leaderboard name from mode, level, difficulty and coop. They then run a
 * cached find-or-create of that board, followed by either a score upload or an entry download, on
 * the single instance created by Init. Each Steam request goes through a CallResult whose handler
 * stores the outcome in instance fields and clears an in-progress flag. The waiting coroutine
 * polls that flag each step before passing the result to the caller's callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace PlatformSteam
{
    public class HighscoreAdapter
    {
        /// <summary>
        /// Private, so only Init creates the instance. The three CallResult objects are built once
        /// here and reused for every request, which is why each coroutine waits for the previous
        /// request of its kind to finish before issuing a new one.
        /// </summary>
        private HighscoreAdapter()
        {
            LeaderboardFindCallback = Steamworks.CallResult<Steamworks.LeaderboardFindResult_t>.Create(OnLeaderboardFound);
            LeaderboardEntriesDownloadedCallback = Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t>.Create(OnLeaderboardEntriesDownloaded);
            LeaderboardScoreUploadedCallback = Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t>.Create(OnLeaderboardScoreUploaded);
            initialized = true;
        }

        /// <summary>
        /// Set only by Init, so the send and get methods require Init to have completed before they
        /// run.
        /// </summary>
        static HighscoreAdapter Instance = null;

        /// <summary>
        /// Set by GetLeaderboard before a find and cleared by OnLeaderboardFound; the error flag
        /// and foundLeaderboard are only meaningful after this turns false.
        /// </summary>
        private bool leaderboardSearchInProgress = false;
        private bool leaderboardSearchEndedInError = false;
        private Steamworks.SteamLeaderboard_t foundLeaderboard;
        private Steamworks.CallResult<Steamworks.LeaderboardFindResult_t> LeaderboardFindCallback;

        private bool initialized = false;

        private Steamworks.CallResult<Steamworks.LeaderboardScoresDownloaded_t> LeaderboardEntriesDownloadedCallback;
        /// <summary>
        /// Filled by OnLeaderboardEntriesDownloaded and read by DownloadLeaderboard once
        /// leaderboardDownloadInProgress clears; it is replaced on each successful download.
        /// </summary>
        private HighscoreRetrievalData lastDownloadedLeaderboard;
        private bool leaderboardDownloadInProgress = false;
        private bool leaderboardDownloadEndedInError = false;

        private Steamworks.CallResult<Steamworks.LeaderboardScoreUploaded_t> LeaderboardScoreUploadedCallback;
        /// <summary>
        /// Holds the new global rank after an upload, or -1 when the upload failed;
        /// UploadLeaderboardScore uses -1 to choose the error path.
        /// </summary>
        private int uploadScoreNewRank;
        private bool leaderboardScoreUploadInProgress = false;

        /// <summary>
        /// Maps board names to handles from successful finds only, so a failed find is retried on
        /// the next request for that name.
        /// </summary>
        private Dictionary<string, Steamworks.SteamLeaderboard_t> LeaderboardCache = new Dictionary<string, Steamworks.SteamLeaderboard_t>();

        private static bool _networkCheckDone = true;
        private static bool mAgeRatingSuccessful = true;
        private static bool mConnectionSuccessful = true;

        public static bool AllChecksDone => _networkCheckDone;
        public static bool AgeRatingSuccessful => mAgeRatingSuccessful;
        public static bool ConnectionSuccessful => mConnectionSuccessful;

        public static void CheckNetworkAvailability()
        {
        }

        /// <summary>
        /// Waits for the platform, then for initialized, which the constructor sets once its call
        /// results exist.
        /// </summary>
        public static IEnumerator<float> Init()
        {
            while (!SteamManager.Initialized)
            {
                yield return 0f;
            }
            Instance = new HighscoreAdapter();

            while (!Instance.initialized)
            {
                yield return 0f;
            }
        }

        /// <summary>
        /// Names the board per level, difficulty and coop, then uploads; NewRankCallback receives
        /// the new rank or -1.
        /// </summary>
        public static IEnumerator<float> SendLevelHighscore(int score, int level, int difficulty, bool coop, UnityAction<int> NewRankCallback)
        {
            string leaderboardName = GetFreeplayLeaderboardName(level, difficulty, coop);
            return SendBoardHighscore(leaderboardName, score, NewRankCallback);
        }

        public static IEnumerator<float> SendCampaignHighscore(int score, int difficulty, bool coop, UnityAction<int> NewRankCallback)
        {
            string leaderboardName = GetCampaignLeaderboardName(difficulty, coop);
            return SendBoardHighscore(leaderboardName, score, NewRankCallback);
        }

        public static IEnumerator<float> SendEndlessHighscore(int score, bool coop, UnityAction<int> NewRankCallback)
        {
            // Yields "endlesscoop" or "endlesssingle", the same names GetHighscoresEndlessMode
            // reads from.
            string leaderboardName = $"endless{(coop?"coop":"single")}";
            return SendBoardHighscore(leaderboardName, score, NewRankCallback);
        }

        static IEnumerator<float> SendBoardHighscore(string leaderboardName, int score, UnityAction<int> NewRankCallback)
        {
            // Placeholder handle, overwritten by the find callback and used only when error stays
            // false.
            Steamworks.SteamLeaderboard_t leaderboard = new Steamworks.SteamLeaderboard_t();
            bool error = false;

            // The find must finish before the upload starts, because the upload needs the handle
            // that the success delegate stores in the local variable.
            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(
                Instance.GetLeaderboard(leaderboardName, delegate (Steamworks.SteamLeaderboard_t foundLeaderboard) { leaderboard = foundLeaderboard; }, delegate ()
                {
                    Debug.LogError($"Error while finding leaderboard {leaderboardName}");
                    error = true;
                })
            ));

            if(!error)
                yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(
                    Instance.UploadLeaderboardScore(leaderboard, score, (int newRank) => { NewRankCallback.Invoke(newRank); }, delegate ()
                    {
                        Debug.LogError($"Error while uploading score to leaderboard {leaderboardName} score:{score}");
                        error = true;
                    })
                ));
            // Every path invokes NewRankCallback once: with the rank on success, or with -1 if
            // either the find or the upload failed.
            if (error)
                NewRankCallback.Invoke(-1);
        }

        public static IEnumerator<float> GetHighscoresEndlessMode(HighscoreRetrievalMode retrievalMode, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
        {
            string leaderboardName = $"endless{(coop ? "coop" : "single")}";

            return GetBoardHighscores(retrievalMode, leaderboardName, start, end, GotHighscoresCallback);
        }

        public static IEnumerator<float> GetLevelHighscores(HighscoreRetrievalMode retrievalMode, int level, int difficulty, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
        {
            string leaderboardName = GetFreeplayLeaderboardName(level, difficulty, coop);

            return GetBoardHighscores(retrievalMode, leaderboardName, start, end, GotHighscoresCallback);
        }

        public static IEnumerator<float> GetCampaignHighscores(HighscoreRetrievalMode retrievalMode, int difficulty, bool coop, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
        {
            string leaderboardName = GetCampaignLeaderboardName(difficulty, coop);

            return GetBoardHighscores(retrievalMode, leaderboardName, start, end, GotHighscoresCallback);
        }

        public static bool CanShowUserProfiles()
        {
            return false;
        }

        /// <summary>
        /// Invokes backFromProfile at once, so a caller waiting on this coroutine resumes at its
        /// first step.
        /// </summary>
        public static IEnumerator<float> ShowUserProfile(string username, UnityAction backFromProfile)
        {
            backFromProfile.Invoke();
            yield break;
        }

        /// <summary>
        /// Same find-then-act sequence as SendBoardHighscore, but it downloads entries from start
        /// to end using the requested mode.
        /// </summary>
        static IEnumerator<float> GetBoardHighscores(HighscoreRetrievalMode retrievalMode, string leaderboardName, int start, int end, UnityAction<HighscoreRetrievalData> GotHighscoresCallback)
        {
            Steamworks.SteamLeaderboard_t leaderboard = new Steamworks.SteamLeaderboard_t();
            bool error = false;

            yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(
                Instance.GetLeaderboard(leaderboardName, delegate (Steamworks.SteamLeaderboard_t foundLeaderboard) { leaderboard = foundLeaderboard; }, delegate ()
                {
                    Debug.LogError($"Error while finding leaderboard {leaderboardName}");
                    error = true;
                })
            ));

            if (!error)
                yield return MovementEffects.Timing.WaitUntilDone(MovementEffects.Timing.RunCoroutine(
                    Instance.DownloadLeaderboard(leaderboard, retrievalMode, start, end, (HighscoreRetrievalData retrievalData) => { GotHighscoresCallback.Invoke(retrievalData); }, delegate ()
                    {
                        Debug.LogError($"Error while downloading leaderboard {leaderboardName} start:{start} end:{end} mode:{retrievalMode}");
                        error = true;
                    })
                ));
            // On failure the caller still gets one callback, carrying zero counts and an empty
            // entry array rather than null.
            if (error)
                GotHighscoresCallback(new HighscoreRetrievalData() { TotalNumberOfEntries = 0, NumberOfEntriesInBatch = 0, Entries = new HighscoreEntry[0] });
        }

        /// <summary>
        /// Indexed by difficulty, so only 0 to 2 are valid; any other value throws
        /// IndexOutOfRangeException when a name is built.
        /// </summary>
        static string[] DifficultyStrings = new string[] { "easy", "normal", "hard"};

        /// <summary>
        /// Example: level 3, difficulty 1, coop false gives "lvl3normalsingle"; campaign difficulty
        /// 2 with coop gives "campaignhardcoop".
        /// </summary>
        static string GetFreeplayLeaderboardName(int level, int difficulty, bool coop) { return $"lvl{level}{DifficultyStrings[difficulty]}{(coop ? "coop" : "single")}"; }
        static string GetCampaignLeaderboardName(int difficulty, bool coop) { return $"campaign{DifficultyStrings[difficulty]}{(coop ? "coop" : "single")}"; }

        /// <summary>
        /// True while a find or a download is pending; uploads are not counted.
        /// </summary>
        public bool LeaderboardDownloadInProgress
        {
            get
            {
                return leaderboardSearchInProgress || leaderboardDownloadInProgress;
            }
        }

        IEnumerator<float> GetLeaderboard(string leaderboardName, UnityAction<Steamworks.SteamLeaderboard_t> leaderboardFoundCallback, UnityAction errorCallback)
        {
            // Check if leaderboard already cached
            Steamworks.SteamLeaderboard_t cachedLeaderboard;
            // A cache hit reports the handle without waiting on or contacting Steam.
            if (LeaderboardCache.TryGetValue(leaderboardName, out cachedLeaderboard))
            {
                leaderboardFoundCallback.Invoke(cachedLeaderboard);
                yield break;
            }

            // Waits out any find already pending, since foundLeaderboard and the shared CallResult
            // can serve only one search at a time.
            while (leaderboardSearchInProgress)
            {
                yield return 0f;
            }

            leaderboardSearchInProgress = true;
            leaderboardSearchEndedInError = false;
            // Creates the board if it does not exist; it is sorted descending, so higher scores
            // rank first.
            Steamworks.SteamAPICall_t steamAPICall = Steamworks.SteamUserStats.FindOrCreateLeaderboard(leaderboardName, Steamworks.ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending, Steamworks.ELeaderboardDisplayType.k_ELeaderboardDisplayTypeNumeric);
            LeaderboardFindCallback.Set(steamAPICall);

            while (leaderboardSearchInProgress)
            {
                yield return 0f;
            }

            // Reads the outcome only after OnLeaderboardFound has cleared the in-progress flag;
            // only successful results are cached.
            if (!leaderboardSearchEndedInError)
            {
                LeaderboardCache[leaderboardName] = foundLeaderboard;
                leaderboardFoundCallback.Invoke(foundLeaderboard);
            }
            else
                errorCallback.Invoke();
        }

        void OnLeaderboardFound(Steamworks.LeaderboardFindResult_t findResult, bool bIOFailure)
        {
            // m_bLeaderboardFound is a byte, and any nonzero value counts as found; an I/O failure
            // or a zero value counts as an error.
            if (!bIOFailure && findResult.m_bLeaderboardFound != 0)
            {
                foundLeaderboard = findResult.m_hSteamLeaderboard;
                leaderboardSearchEndedInError = false;
                leaderboardSearchInProgress = false;
            }
            else
            {
                leaderboardSearchEndedInError = true;
                leaderboardSearchInProgress = false;
            }
        }

        IEnumerator<float> DownloadLeaderboard(Steamworks.SteamLeaderboard_t leaderboard, HighscoreRetrievalMode retrievalMode, int start, int end, UnityAction<HighscoreRetrievalData> leaderboardDownloadedCallback, UnityAction errorCallback)
        {
            // Serializes downloads, because lastDownloadedLeaderboard and the CallResult are
            // shared by all callers.
            while (leaderboardDownloadInProgress)
            {
                yield return 0f;
            }

            leaderboardDownloadInProgress = true;
            leaderboardDownloadEndedInError = false;
            Steamworks.ELeaderboardDataRequest dataRequestType = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal;
            
            // Global is the default. AroundUser asks Steam for a range relative to the current
            // user's rank, and FriendsOnly asks for the friends list.
            if (retrievalMode == HighscoreRetrievalMode.AroundUser)
                dataRequestType = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser;
            else if (retrievalMode == HighscoreRetrievalMode.FriendsOnly)
                dataRequestType = Steamworks.ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends;

            Steamworks.SteamAPICall_t steamAPICall = Steamworks.SteamUserStats.DownloadLeaderboardEntries(leaderboard, dataRequestType, start, end);
            LeaderboardEntriesDownloadedCallback.Set(steamAPICall);

            while (leaderboardDownloadInProgress)
            {
                yield return 0f;
            }

            if (!leaderboardDownloadEndedInError)
            {
                // Steam returns every friend for a friends request regardless of range, so the
                // batch is cut here. Example: 10 entries with start 0 and end 5 gives a maximum of
                // 5; since 10 > 5, indices 0 to 4 are kept and NumberOfEntriesInBatch becomes 5.
                // If the batch is no larger than end - start, it is passed through untouched.
                if (retrievalMode == HighscoreRetrievalMode.FriendsOnly)
                {
                    int maxNumberOfEntries = Mathf.Min(lastDownloadedLeaderboard.NumberOfEntriesInBatch, end - start);
                    if (lastDownloadedLeaderboard.NumberOfEntriesInBatch > maxNumberOfEntries)
                    {
                        List<HighscoreEntry> newEntries = new List<HighscoreEntry>();

                        for (int i = start; i < end; i++)
                        {
                            if (i >= lastDownloadedLeaderboard.NumberOfEntriesInBatch)
                                break;
                            else
                                newEntries.Add(lastDownloadedLeaderboard.Entries[i]);
                        }

                        lastDownloadedLeaderboard.Entries = newEntries.ToArray();
                        lastDownloadedLeaderboard.NumberOfEntriesInBatch = newEntries.Count;
                    }
                }

                leaderboardDownloadedCallback.Invoke(lastDownloadedLeaderboard);
            }
            else
                errorCallback.Invoke();
        }

        /// <summary>
        /// Converts the Steam download into HighscoreRetrievalData. TotalNumberOfEntries is the
        /// board's full size, while NumberOfEntriesInBatch is only the entries returned in this
        /// download.
        /// </summary>
        void OnLeaderboardEntriesDownloaded(Steamworks.LeaderboardScoresDownloaded_t downloadResult, bool bIOFailure)
        {
            if (!bIOFailure)
            {
                lastDownloadedLeaderboard = new HighscoreRetrievalData
                {
                    Entries = new HighscoreEntry[downloadResult.m_cEntryCount],
                    NumberOfEntriesInBatch = downloadResult.m_cEntryCount,
                    TotalNumberOfEntries = Steamworks.SteamUserStats.GetLeaderboardEntryCount(downloadResult.m_hSteamLeaderboard)
                };

                for (int i = 0; i < downloadResult.m_cEntryCount; i++)
                {
                    Steamworks.LeaderboardEntry_t leaderboardEntry;
                    // Buffer for up to three detail integers per entry; the values are read into
                    // it but not copied into HighscoreEntry.
                    int[] details = new int[3];
                    if(!Steamworks.SteamUserStats.GetDownloadedLeaderboardEntry(downloadResult.m_hSteamLeaderboardEntries, i, out leaderboardEntry, details, 3))
                    {
                        Debug.LogError("SteamUserStats.GetDownloadedLeaderboardEntry returned false!");
                    }

                    // The name is looked up by Steam ID, the rank is the global rank even for
                    // friends or around-user requests, and the score is stored as text.
                    lastDownloadedLeaderboard.Entries[i] = new HighscoreEntry()
                    {
                        Name = Steamworks.SteamFriends.GetFriendPersonaName(leaderboardEntry.m_steamIDUser),
                        Rank = leaderboardEntry.m_nGlobalRank,
                        Score =  leaderboardEntry.m_nScore.ToString()
                    };
                }

                // The result is stored before the flag is cleared, so the waiting coroutine never
                // sees a finished state without data.
                leaderboardDownloadInProgress = false;
                leaderboardDownloadEndedInError = false;
            }
            else
            {
                leaderboardDownloadInProgress = false;
                leaderboardDownloadEndedInError = true;
            }
        }

        IEnumerator<float> UploadLeaderboardScore(Steamworks.SteamLeaderboard_t leaderboard, int score, UnityAction<int> uploadSuccessfulCallback, UnityAction errorCallback)
        {
            // Serializes uploads for the same reason as downloads: one CallResult and one shared
            // uploadScoreNewRank.
            while (leaderboardScoreUploadInProgress)
            {
                yield return 0f;
            }

            leaderboardScoreUploadInProgress = true;
            // KeepBest makes Steam retain the better of the stored and submitted scores; no detail
            // integers are sent.
            Steamworks.SteamAPICall_t steamAPICall = Steamworks.SteamUserStats.UploadLeaderboardScore(leaderboard, Steamworks.ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, new int[0], 0);
            LeaderboardScoreUploadedCallback.Set(steamAPICall);

            while (leaderboardScoreUploadInProgress)
            {
                yield return 0f;
            }

            // -1 is the failure marker written by OnLeaderboardScoreUploaded.
            if (uploadScoreNewRank != -1)
            {
                // Success
                uploadSuccessfulCallback(uploadScoreNewRank);
            }
            else
                errorCallback();
        }
        /// <summary>
        /// Success requires both a nonzero m_bSuccess and no I/O failure; otherwise the rank is set
        /// to -1 so the waiting coroutine takes its error path.
        /// </summary>
        void OnLeaderboardScoreUploaded(Steamworks.LeaderboardScoreUploaded_t result, bool bIOFailure)
        {
            if (result.m_bSuccess > 0 && !bIOFailure)
            {
                uploadScoreNewRank = result.m_nGlobalRankNew;
                leaderboardScoreUploadInProgress = false;
            }
            else
            {
                leaderboardScoreUploadInProgress = false;
                uploadScoreNewRank = -1;
            }
        }

    }
}
