// Stand-in for Steamworks.NET's handle, callback and enum types (namespace Steamworks), as the game uses them.
namespace Steamworks
{
    /// <summary>
    /// Only two of the many result codes of Steamworks.NET are defined in this stub.
    /// </summary>
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 8
    }

    public enum ELeaderboardDataRequest
    {
        k_ELeaderboardDataRequestGlobal = 0,
        k_ELeaderboardDataRequestGlobalAroundUser = 1,
        k_ELeaderboardDataRequestFriends = 2
    }

    public enum ELeaderboardUploadScoreMethod
    {
        k_ELeaderboardUploadScoreMethodKeepBest = 1,
        k_ELeaderboardUploadScoreMethodForceUpdate = 2
    }

    public struct CSteamID : System.IEquatable<CSteamID>
    {
        public ulong m_SteamID;

        public CSteamID(ulong steamID)
        {
            m_SteamID = steamID;
        }

        public bool Equals(CSteamID other) => m_SteamID == other.m_SteamID;
        public override bool Equals(object other) => other is CSteamID && Equals((CSteamID)other);
        public override int GetHashCode() => m_SteamID.GetHashCode();
        public override string ToString() => m_SteamID.ToString();
        public static bool operator ==(CSteamID x, CSteamID y) => x.m_SteamID == y.m_SteamID;
        public static bool operator !=(CSteamID x, CSteamID y) => x.m_SteamID != y.m_SteamID;
    }

    public struct AppId_t
    {
        public uint m_AppId;

        public AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        public ulong m_GameID;

        public CGameID(AppId_t nAppID)
        {
            m_GameID = nAppID.m_AppId;
        }

        public static explicit operator ulong(CGameID that) => that.m_GameID;
    }

    public struct SteamAPICall_t
    {
        public ulong m_SteamAPICall;

        public SteamAPICall_t(ulong value)
        {
            m_SteamAPICall = value;
        }
    }

    public struct SteamLeaderboard_t
    {
        public ulong m_SteamLeaderboard;

        public SteamLeaderboard_t(ulong value)
        {
            m_SteamLeaderboard = value;
        }
    }

    public struct SteamLeaderboardEntries_t
    {
        public ulong m_SteamLeaderboardEntries;

        public SteamLeaderboardEntries_t(ulong value)
        {
            m_SteamLeaderboardEntries = value;
        }
    }

    /// <summary>
    /// This stub lacks the m_cDetails and m_hUGC fields that the Steamworks.NET entry also carries.
    /// </summary>
    public struct LeaderboardEntry_t
    {
        public CSteamID m_steamIDUser;
        public int m_nGlobalRank;
        public int m_nScore;
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    /// <summary>
    /// Empty in this stub, whereas the Steamworks.NET struct carries the game ID and the
    /// achievement's name and progress.
    /// </summary>
    public struct UserAchievementStored_t
    {
    }

    public struct LeaderboardFindResult_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public byte m_bLeaderboardFound;
    }

    /// <summary>
    /// Empty in this stub, while the Steamworks.NET struct carries the success flag, the score, the
    /// leaderboard handle and the rank changes.
    /// </summary>
    public struct LeaderboardScoreUploaded_t
    {
    }

    public struct LeaderboardScoresDownloaded_t
    {
        public SteamLeaderboard_t m_hSteamLeaderboard;
        public SteamLeaderboardEntries_t m_hSteamLeaderboardEntries;
        public int m_cEntryCount;
    }
}
