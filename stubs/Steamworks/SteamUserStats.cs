// Stand-in for Steamworks.NET's SteamUserStats, SteamUser, SteamFriends and SteamUtils (Steam is a
// sign-in service, not rebuilt): stats, achievements and leaderboards are held in memory by
// SteamBackend, and asynchronous calls answer through SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            SteamAPI.Post(new UserStatsReceived_t { m_nGameID = SteamBackend.AppId, m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>
        /// Unknown stat names give 0 and true here, where Steam's GetStat returns false for a stat
        /// that is not defined for the game or before the stats have arrived.
        /// </summary>
        public static bool GetStat(string pchName, out int pData)
        {
            SteamBackend.Stats.TryGetValue(pchName, out pData);
            return true;
        }

        /// <summary>
        /// Any name is stored and true is returned, where Steam's SetStat returns false for a stat
        /// the game does not define.
        /// </summary>
        public static bool SetStat(string pchName, int nData)
        {
            SteamBackend.Stats[pchName] = nData;
            return true;
        }

        public static bool StoreStats()
        {
            SteamBackend.StoreCount++;
            SteamAPI.Post(new UserStatsStored_t { m_nGameID = SteamBackend.AppId, m_eResult = EResult.k_EResultOK });
            foreach (string name in SteamBackend.unstoredAchievements)
                SteamAPI.Post(new UserAchievementStored_t());
            SteamBackend.unstoredAchievements.Clear();
            return true;
        }

        public static bool ResetAllStats(bool bAchievementsToo)
        {
            SteamBackend.Stats.Clear();
            if (bAchievementsToo)
                SteamBackend.Achievements.Clear();
            return true;
        }

        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            SteamBackend.Achievements.TryGetValue(pchName, out pbAchieved);
            return true;
        }

        /// <summary>
        /// Any name becomes an achievement here, where Steam's SetAchievement returns false for a
        /// name the game does not define.
        /// </summary>
        public static bool SetAchievement(string pchName)
        {
            if (!SteamBackend.Achievements.ContainsKey(pchName) || !SteamBackend.Achievements[pchName])
                SteamBackend.unstoredAchievements.Add(pchName);
            SteamBackend.Achievements[pchName] = true;
            return true;
        }

        /// <summary>The achievement's "name" or "desc" as set in SteamBackend.AchievementAttributes ("" when not set).</summary>
        public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
        {
            string value;
            return SteamBackend.AchievementAttributes.TryGetValue(pchName + "/" + pchKey, out value) ? value : "";
        }

        /// <summary>Finds the board by name; the stand-in service has every board the game asks for.</summary>
        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            int index = SteamBackend.boardNames.IndexOf(pchLeaderboardName);
            if (index < 0)
            {
                SteamBackend.boardNames.Add(pchLeaderboardName);
                index = SteamBackend.boardNames.Count - 1;
            }
            return SteamAPI.Call(new LeaderboardFindResult_t { m_hSteamLeaderboard = new SteamLeaderboard_t((ulong)index + 1), m_bLeaderboardFound = 1 });
        }

        /// <summary>An unknown board handle gives an invalid call (0), whose result never comes.</summary>
        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            string board = SteamBackend.BoardName(hSteamLeaderboard);
            if (board == null)
                return new SteamAPICall_t(0);
            SteamBackend.Upload(board, SteamBackend.User, nScore, eLeaderboardUploadScoreMethod == ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest);
            // The result struct is left empty, so m_bSuccess reads 0, unlike Steam, which reports
            // success, the score and the new rank.
            return SteamAPI.Call(new LeaderboardScoreUploaded_t());
        }

        /// <summary>
        /// Global: ranks nRangeStart to nRangeEnd; GlobalAroundUser: the user's rank plus nRangeStart to
        /// nRangeEnd (nothing when the user has no score); Friends: the user and SteamBackend.Friends.
        /// </summary>
        public static SteamAPICall_t DownloadLeaderboardEntries(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardDataRequest eLeaderboardDataRequest, int nRangeStart, int nRangeEnd)
        {
            string board = SteamBackend.BoardName(hSteamLeaderboard);
            if (board == null)
                return new SteamAPICall_t(0);
            List<LeaderboardEntry_t> all = SteamBackend.Leaderboard(board);
            List<LeaderboardEntry_t> rows;
            if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends)
                rows = all.FindAll(e => e.m_steamIDUser == SteamBackend.User || SteamBackend.Friends.Contains(e.m_steamIDUser));
            else
            {
                int first = nRangeStart, last = nRangeEnd;
                if (eLeaderboardDataRequest == ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser)
                {
                    int user = all.FindIndex(e => e.m_steamIDUser == SteamBackend.User) + 1;
                    first = user == 0 ? 1 : user + nRangeStart;
                    last = user == 0 ? 0 : user + nRangeEnd;
                }
                rows = all.FindAll(e => e.m_nGlobalRank >= first && e.m_nGlobalRank <= last);
            }
            SteamBackend.downloads.Add(rows);
            return SteamAPI.Call(new LeaderboardScoresDownloaded_t
            {
                m_hSteamLeaderboard = hSteamLeaderboard,
                m_hSteamLeaderboardEntries = new SteamLeaderboardEntries_t((ulong)SteamBackend.downloads.Count),
                m_cEntryCount = rows.Count
            });
        }

        public static bool GetDownloadedLeaderboardEntry(SteamLeaderboardEntries_t hSteamLeaderboardEntries, int index, out LeaderboardEntry_t pLeaderboardEntry, int[] pDetails, int cDetailsMax)
        {
            pLeaderboardEntry = new LeaderboardEntry_t();
            ulong handle = hSteamLeaderboardEntries.m_SteamLeaderboardEntries;
            if (handle == 0 || handle > (ulong)SteamBackend.downloads.Count)
                return false;
            List<LeaderboardEntry_t> rows = SteamBackend.downloads[(int)handle - 1];
            if (index < 0 || index >= rows.Count)
                return false;
            // pDetails is never written, unlike Steam, which copies up to cDetailsMax details of
            // the entry into it.
            pLeaderboardEntry = rows[index];
            return true;
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            return SteamBackend.User;
        }
    }

    public static class SteamFriends
    {
        /// <summary>The name in SteamBackend.PersonaNames; the signed-in user is the system's user name by default.</summary>
        public static string GetFriendPersonaName(CSteamID steamIDFriend)
        {
            string name;
            if (SteamBackend.PersonaNames.TryGetValue(steamIDFriend, out name))
                return name;
            return steamIDFriend == SteamBackend.User ? Environment.UserName : "[unknown]";
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(SteamBackend.AppId);
        }
    }

    /// <summary>
    /// The in-memory service behind the stand-in (no Steamworks.NET type): the signed-in user, friends,
    /// stats, achievements and leaderboards, for tests to read, seed and Reset.
    /// </summary>
    public static class SteamBackend
    {
        public static uint AppId;
        public static CSteamID User = new CSteamID(76561197960265729UL);
        public static readonly HashSet<CSteamID> Friends = new HashSet<CSteamID>();
        public static readonly Dictionary<CSteamID, string> PersonaNames = new Dictionary<CSteamID, string>();
        public static readonly Dictionary<string, int> Stats = new Dictionary<string, int>();
        public static readonly Dictionary<string, bool> Achievements = new Dictionary<string, bool>();
        /// <summary>Keys "&lt;achievement&gt;/name" and "&lt;achievement&gt;/desc".</summary>
        public static readonly Dictionary<string, string> AchievementAttributes = new Dictionary<string, string>();
        /// <summary>How many times StoreStats was called.</summary>
        public static int StoreCount;

        internal static readonly List<string> unstoredAchievements = new List<string>();
        internal static readonly List<string> boardNames = new List<string>();
        internal static readonly List<List<LeaderboardEntry_t>> downloads = new List<List<LeaderboardEntry_t>>();
        static readonly Dictionary<string, List<LeaderboardEntry_t>> boards = new Dictionary<string, List<LeaderboardEntry_t>>();

        /// <summary>The board's entries, best score first, ranked from 1 (a copy).</summary>
        public static List<LeaderboardEntry_t> Leaderboard(string name)
        {
            List<LeaderboardEntry_t> entries;
            return boards.TryGetValue(name, out entries) ? new List<LeaderboardEntry_t>(entries) : new List<LeaderboardEntry_t>();
        }

        /// <summary>
        /// Sets the user's score on the board (kept only when higher if keepBest); an entry that moves
        /// goes below those with the same score.
        /// </summary>
        public static void Upload(string board, CSteamID user, int score, bool keepBest)
        {
            List<LeaderboardEntry_t> entries;
            if (!boards.TryGetValue(board, out entries))
                boards[board] = entries = new List<LeaderboardEntry_t>();
            int old = entries.FindIndex(e => e.m_steamIDUser == user);
            if (old >= 0)
            {
                if (entries[old].m_nScore == score || keepBest && entries[old].m_nScore > score)
                    return;
                entries.RemoveAt(old);
            }
            // Higher scores always rank first here; a Steam board can also be sorted ascending.
            int place = entries.FindIndex(e => e.m_nScore < score);
            entries.Insert(place < 0 ? entries.Count : place, new LeaderboardEntry_t { m_steamIDUser = user, m_nScore = score });
            for (int i = 0; i < entries.Count; i++)
            {
                LeaderboardEntry_t entry = entries[i];
                entry.m_nGlobalRank = i + 1;
                entries[i] = entry;
            }
        }

        public static void Reset()
        {
            SteamAPI.Reset();
            Friends.Clear();
            PersonaNames.Clear();
            Stats.Clear();
            Achievements.Clear();
            AchievementAttributes.Clear();
            StoreCount = 0;
            unstoredAchievements.Clear();
            boardNames.Clear();
            downloads.Clear();
            boards.Clear();
        }

        internal static string BoardName(SteamLeaderboard_t board)
        {
            ulong handle = board.m_SteamLeaderboard;
            return handle == 0 || handle > (ulong)boardNames.Count ? null : boardNames[(int)handle - 1];
        }
    }
}
