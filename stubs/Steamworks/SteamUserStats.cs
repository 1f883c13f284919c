// Stand-in for Steamworks.NET SteamUserStats: stats, achievements and leaderboards of the local user, kept in JSON files in the data folder.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Steamworks
{
    public static class SteamUserStats
    {
        private const string StatsFile = "steam_stats.json";
        private const string BoardsFile = "steam_leaderboards.json";

        private sealed class StatsData
        {
            public Dictionary<string, int> Stats { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, bool> Achievements { get; set; } = new Dictionary<string, bool>();
        }

        private sealed class BoardEntry
        {
            public ulong SteamId { get; set; }
            public string Name { get; set; }
            public int Score { get; set; }
            public int[] Details { get; set; } = new int[0];
        }

        private sealed class Board
        {
            public string Name { get; set; }
            public ELeaderboardSortMethod SortMethod { get; set; }
            public ELeaderboardDisplayType DisplayType { get; set; }
            // In upload order, so equal scores rank by who set them first.
            public List<BoardEntry> Entries { get; set; } = new List<BoardEntry>();
        }

        private sealed class BoardsData
        {
            public List<Board> Boards { get; set; } = new List<Board>();
        }

        // Null until RequestCurrentStats; changes live here until StoreStats writes them.
        private static StatsData sStats;
        private static readonly List<string> sUnlockedSinceStore = new List<string>();
        private static readonly Dictionary<ulong, List<(LeaderboardEntry_t Entry, int[] Details)>> sDownloads = new Dictionary<ulong, List<(LeaderboardEntry_t, int[])>>();
        private static ulong sNextDownload = 1;

        internal static void Reset()
        {
            sStats = null;
            sUnlockedSinceStore.Clear();
            sDownloads.Clear();
        }

        private static ulong GameId { get { return (ulong)new CGameID(SteamLocalClient.AppId); } }

        public static bool RequestCurrentStats()
        {
            if (!SteamAPI.sInitialized)
            {
                return false;
            }
            if (sStats == null)
            {
                sStats = SteamLocalClient.LoadJson<StatsData>(StatsFile);
            }
            SteamLocalClient.QueueCallback(new UserStatsReceived_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK, m_steamIDUser = SteamLocalClient.LocalUser });
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            if (sStats == null || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            sStats.Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        public static bool SetAchievement(string pchName)
        {
            if (sStats == null || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            if (!sStats.Achievements.TryGetValue(pchName, out bool achieved) || !achieved)
            {
                sStats.Achievements[pchName] = true;
                sUnlockedSinceStore.Add(pchName);
            }
            return true;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            if (sStats == null || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            sStats.Stats.TryGetValue(pchName, out pData);
            return true;
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (sStats == null || string.IsNullOrEmpty(pchName))
            {
                return false;
            }
            sStats.Stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            if (sStats == null)
            {
                return false;
            }
            SteamLocalClient.SaveJson(StatsFile, sStats);
            SteamLocalClient.QueueCallback(new UserStatsStored_t { m_nGameID = GameId, m_eResult = EResult.k_EResultOK });
            foreach (string name in sUnlockedSinceStore)
            {
                SteamLocalClient.QueueCallback(new UserAchievementStored_t { m_nGameID = GameId, m_rgchAchievementName = name });
            }
            sUnlockedSinceStore.Clear();
            return true;
        }

        public static SteamAPICall_t FindOrCreateLeaderboard(string pchLeaderboardName, ELeaderboardSortMethod eLeaderboardSortMethod, ELeaderboardDisplayType eLeaderboardDisplayType)
        {
            LeaderboardFindResult_t result = new LeaderboardFindResult_t();
            if (!string.IsNullOrEmpty(pchLeaderboardName) && pchLeaderboardName.Length <= 128)
            {
                BoardsData data = SteamLocalClient.LoadJson<BoardsData>(BoardsFile);
                int index = data.Boards.FindIndex(b => b.Name == pchLeaderboardName);
                if (index < 0)
                {
                    data.Boards.Add(new Board { Name = pchLeaderboardName, SortMethod = eLeaderboardSortMethod, DisplayType = eLeaderboardDisplayType });
                    SteamLocalClient.SaveJson(BoardsFile, data);
                    index = data.Boards.Count - 1;
                }
                result.m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1);
                result.m_bLeaderboardFound = 1;
            }
            return SteamLocalClient.QueueCallResult(result);
        }

        private static Board BoardOf(BoardsData data, SteamLeaderboard_t hSteamLeaderboard)
        {
            ulong handle = hSteamLeaderboard.m_SteamLeaderboard;
            return handle >= 1 && handle <= (ulong)data.Boards.Count ? data.Boards[(int)handle - 1] : null;
        }

        // Best first by the board's sort method; rank = index + 1.
        private static List<BoardEntry> Ranked(Board board)
        {
            switch (board.SortMethod)
            {
                case ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending:
                    return board.Entries.OrderBy(e => e.Score).ToList();
                case ELeaderboardSortMethod.k_ELeaderboardSortMethodDescending:
                    return board.Entries.OrderByDescending(e => e.Score).ToList();
                default:
                    return board.Entries.ToList();
            }
        }

        private static int RankOf(Board board, ulong steamId)
        {
            return Ranked(board).FindIndex(e => e.SteamId == steamId) + 1;
        }

        private static bool IsBetter(Board board, int score, int than)
        {
            return board.SortMethod == ELeaderboardSortMethod.k_ELeaderboardSortMethodAscending ? score < than : score > than;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            LeaderboardScoreUploaded_t result = new LeaderboardScoreUploaded_t { m_hSteamLeaderboard = hSteamLeaderboard, m_nScore = nScore };
            BoardsData data = SteamLocalClient.LoadJson<BoardsData>(BoardsFile);
            Board board = BoardOf(data, hSteamLeaderboard);
            if (board != null)
            {
                ulong user = SteamLocalClient.LocalUser.m_SteamID;
                BoardEntry old = board.Entries.Find(e => e.SteamId == user);
                result.m_nGlobalRankPrevious = RankOf(board, user);
                bool keepOld = old != null && eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest && !IsBetter(board, nScore, old.Score);
                if (!keepOld)
                {
                    board.Entries.Remove(old);
                    int count = Math.Max(0, Math.Min(Math.Min(cScoreDetailsCount, 64), pScoreDetails == null ? 0 : pScoreDetails.Length));
                    board.Entries.Add(new BoardEntry { SteamId = user, Name = SteamLocalClient.LocalPersonaName, Score = nScore, Details = pScoreDetails == null ? new int[0] : pScoreDetails.Take(count).ToArray() });
                    SteamLocalClient.SaveJson(BoardsFile, data);
                    result.m_bScoreChanged = 1;
                }
                result.m_nGlobalRankNew = RankOf(board, user);
                result.m_bSuccess = 1;
            }
            return SteamLocalClient.QueueCallResult(result);
        }

        // Global: ranks nRangeStart..nRangeEnd; GlobalAroundUser: offsets from the user's rank; Friends: the user (no friends), range ignored.
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            Board board = BoardOf(SteamLocalClient.LoadJson<BoardsData>(BoardsFile), hSteamLeaderboard);
            List<(LeaderboardEntry_t, int[])> entries = new List<(LeaderboardEntry_t, int[])>();
            if (board != null)
            {
                List<BoardEntry> ranked = Ranked(board);
                ulong user = SteamLocalClient.LocalUser.m_SteamID;
                int first = nRangeStart, last = nRangeEnd;
                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                {
                    int userRank = RankOf(board, user);
                    first = userRank == 0 ? 1 : userRank + nRangeStart;
                    last = userRank == 0 ? 0 : userRank + nRangeEnd;
                }
                else if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
                {
                    first = 1;
                    last = ranked.Count;
                }
                for (int rank = Math.Max(1, first); rank <= Math.Min(last, ranked.Count); rank++)
                {
                    BoardEntry e = ranked[rank - 1];
                    if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends && e.SteamId != user)
                    {
                        continue;
                    }
                    entries.Add((new LeaderboardEntry_t { m_steamIDUser = new CSteamID(e.SteamId), m_nGlobalRank = rank, m_nScore = e.Score, m_cDetails = e.Details.Length }, e.Details));
                }
            }
            ulong handle = sNextDownload++;
            sDownloads[handle] = entries;
            return SteamLocalClient.QueueCallResult(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t(handle),
                m_cEntryCount = entries.Count
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            if (!sDownloads.TryGetValue(hSteamLeaderboardEntries.m_SteamLeaderboardEntries, out List<(LeaderboardEntry_t Entry, int[] Details)> entries) || index < 0 || index >= entries.Count)
            {
                return false;
            }
            pLeaderboardEntry = entries[index].Entry;
            int[] details = entries[index].Details;
            if (pDetails != null)
            {
                Array.Copy(details, pDetails, Math.Max(0, Math.Min(Math.Min(cDetailsMax, pDetails.Length), details.Length)));
            }
            return true;
        }

        public static int GetLeaderboardEntryCount(SteamLeaderboard_t hSteamLeaderboard)
        {
            Board board = BoardOf(SteamLocalClient.LoadJson<BoardsData>(BoardsFile), hSteamLeaderboard);
            return board == null ? 0 : board.Entries.Count;
        }

        // The name a user left on any leaderboard, or null.
        internal static string FindPersonaName(CSteamID steamId)
        {
            foreach (Board board in SteamLocalClient.LoadJson<BoardsData>(BoardsFile).Boards)
            {
                BoardEntry entry = board.Entries.Find(e => e.SteamId == steamId.m_SteamID);
                if (entry != null)
                {
                    return entry.Name;
                }
            }
            return null;
        }
    }
}
