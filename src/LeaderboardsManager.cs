/*
 * Keeps a single persistent object that finds the game's Steam leaderboards, uploads scores to
 * them and downloads entries into public lists for other code to read. Awake issues asynchronous
 * find calls, and each find callback stores a leaderboard handle in a field. The upload methods
 * and download coroutines then use whatever handle those fields hold when they run. Download
 * results arrive through Steamworks call results that rebuild topFive, aroundUser or one of the
 * four three-entry summary lists. Every map board shares the single mapLeaderboard handle, so each
 * map operation first re-finds its board by name and waits before using the handle.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

public class LeaderboardsManager : MonoBehaviour
{
    /// <summary>
    /// Set only by the first instance to reach Awake. A later copy that finds this already set
    /// destroys its own game object.
    /// </summary>
    public static LeaderboardsManager _lm;
    /// <summary>
    /// Filled once by InitLeaderboards through UserName, and only when Steam is initialized;
    /// otherwise it stays null.
    /// </summary>
    public string thisUserName;
    /// <summary>
    /// These handles keep their default value until a find callback reports that the board was
    /// found, and a failed find leaves them unchanged.
    /// </summary>
    private SteamLeaderboard_t campaignLeaderboard;
    private SteamLeaderboard_t sandboxLeaderboard;
    private SteamLeaderboard_t arcadeLeaderboard;
    /// <summary>
    /// Shared by every map board. Each map operation resets it and then re-finds it by name, so the
    /// board whose find returned last is the one it refers to.
    /// </summary>
    private SteamLeaderboard_t mapLeaderboard;
    /// <summary>
    /// Overwritten by each download callback with the handle of the batch it is reading, and read
    /// only inside that same callback.
    /// </summary>
    private SteamLeaderboardEntries_t m_SteamLeaderboardEntries;
    /// <summary>
    /// All call result fields are created in InitLeaderboards only when Steam is initialized;
    /// otherwise they stay null and the methods that Set them would fail.
    /// </summary>
    private CallResult<LeaderboardFindResult_t> OnCampaignLeaderboardFindResultCallResult;
    private CallResult<LeaderboardFindResult_t> OnSandboxLeaderboardFindResultCallResult;
    private CallResult<LeaderboardFindResult_t> OnArcadeLeaderboardFindResultCallResult;
    private CallResult<LeaderboardFindResult_t> OnMapLeaderboardFindResultCallResult;
    private CallResult<LeaderboardScoreUploaded_t> OnLeaderboardCampaignUploadedCallResult;
    private CallResult<LeaderboardScoreUploaded_t> OnLeaderboardSandboxUploadedCallResult;
    private CallResult<LeaderboardScoreUploaded_t> OnLeaderboardArcadeUploadedCallResult;
    private CallResult<LeaderboardScoreUploaded_t> OnLeaderboardMapUploadedCallResult;
    /// <summary>
    /// Tracks both global and friends top-five downloads for every board, so a second request set
    /// here replaces the one it was tracking.
    /// </summary>
    private CallResult<LeaderboardScoresDownloaded_t> OnLeaderboardTop5Result;
    private CallResult<LeaderboardScoresDownloaded_t> OnLeaderboardAroundPlayerResult;
    private CallResult<LeaderboardScoresDownloaded_t> OnFriendsLeaderboardAroundPlayerResult;
    /// <summary>
    /// Not created or set anywhere in this class; the four board-specific fields below are the ones
    /// used.
    /// </summary>
    private CallResult<LeaderboardScoresDownloaded_t> OnThreeFriendsLeaderboardResult;
    private CallResult<LeaderboardScoresDownloaded_t> OnThreeFriendsLeaderboardCampaignResult;
    private CallResult<LeaderboardScoresDownloaded_t> OnThreeFriendsLeaderboardSandboxResult;
    private CallResult<LeaderboardScoresDownloaded_t> OnThreeFriendsLeaderboardArcadeResult;
    private CallResult<LeaderboardScoresDownloaded_t> OnThreeFriendsLeaderboardMapResult;


    /// <summary>
    /// Rebuilt by OnTop5Downloaded and read by IsInTopFive, which the friends around-player handler
    /// uses to leave out rows already shown here.
    /// </summary>
    public List<LeaderboardEntry_t> topFive;
    public LeaderboardEntry_t playerEntry;
    /// <summary>
    /// Holds the rows shown around the player, and is empty when the player is already in the top
    /// five.
    /// </summary>
    public List<LeaderboardEntry_t> aroundUser;


    /// <summary>
    /// Each list stays null until the matching summary download returns, and after that it holds at
    /// most three entries centred on the player.
    /// </summary>
    public List<LeaderboardEntry_t> threeCampaign;
    public List<LeaderboardEntry_t> threeSandbox;
    public List<LeaderboardEntry_t> threeArcade;
    public List<LeaderboardEntry_t> threeMap;


    /// <summary>
    /// Only the first instance survives scene loads; it runs InitLeaderboards before assigning _lm,
    /// so the find calls are issued exactly once for the process.
    /// </summary>
    public void Awake()
    {
        if (!_lm)
        {
            DontDestroyOnLoad(gameObject);
            InitLeaderboards();
            _lm = this;
        }
        else if (_lm != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Both lists start empty so readers never see null before the first download returns. The zero
    /// uploads use KeepBest, so a better stored score stays in place; they use whatever handles the
    /// find callbacks from Awake have stored by this point.
    /// </summary>
    void Start()
    {
        topFive = new List<LeaderboardEntry_t>();
        aroundUser = new List<LeaderboardEntry_t>();
        if (SteamManager.Initialized)
        {
            UpdateCampaignScore(0);
            UpdateArcadeScore(0);
            UpdateSandboxScore(0);
        }
    }

    /// <summary>
    /// Takes the Steam persona name of the local user. A name shorter than 3 characters shows as
    /// "You", and one longer than 19 is cut to its first 19, so a 25-character name keeps
    /// characters 0 through 18.
    /// </summary>
    public string UserName()
    {
        string userName = SteamFriends.GetFriendPersonaName(SteamUser.GetSteamID());
        if (userName.Length < 3)
            return "You";
        return userName.Length > 19 ? userName.Substring(0, 19) : userName;
    }

    /// <summary>
    /// The call results have to be created before any find is issued, because Set binds each
    /// pending API call to the handler created here.
    /// </summary>
    private void InitLeaderboards()
    {
        if (SteamManager.Initialized)
        {
            OnCampaignLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnCampaignLeaderboardFindResult);
            OnSandboxLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnSandboxLeaderboardFindResult);
            OnArcadeLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnArcadeLeaderboardFindResult);
            OnMapLeaderboardFindResultCallResult = CallResult<LeaderboardFindResult_t>.Create(OnMapLeaderboardFindResult);
            OnLeaderboardCampaignUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardCampaignUploaded);
            OnLeaderboardSandboxUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardSandboxUploaded);
            OnLeaderboardArcadeUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardArcadeUploaded);
            OnLeaderboardMapUploadedCallResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnLeaderboardMapUploaded);
            OnLeaderboardTop5Result = CallResult<LeaderboardScoresDownloaded_t>.Create(OnTop5Downloaded);
            OnLeaderboardAroundPlayerResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnAroundPlayerDownloaded);
            OnFriendsLeaderboardAroundPlayerResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnFriendsAroundPlayerDownloaded);
            OnThreeFriendsLeaderboardCampaignResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnThreeFriendsAroundCampaign);
            OnThreeFriendsLeaderboardSandboxResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnThreeFriendsAroundSandbox);
            OnThreeFriendsLeaderboardArcadeResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnThreeFriendsAroundArcade);
            OnThreeFriendsLeaderboardMapResult = CallResult<LeaderboardScoresDownloaded_t>.Create(OnThreeFriendsAroundMap);

            // Each find returns at once with a call handle, and the board handle only arrives
            // later in the matching OnXLeaderboardFindResult callback.
            SteamAPICall_t campaignLeaderboardFindCall = SteamUserStats.FindLeaderboard("CAMPAIGN_LDB");
            OnCampaignLeaderboardFindResultCallResult.Set(campaignLeaderboardFindCall);

            SteamAPICall_t sandboxLeaderboardFindCall = SteamUserStats.FindLeaderboard("SANDBOX_LDB");
            OnSandboxLeaderboardFindResultCallResult.Set(sandboxLeaderboardFindCall);

            SteamAPICall_t arcadeLeaderboardFindCall = SteamUserStats.FindLeaderboard("ARCADE_LDB");
            OnArcadeLeaderboardFindResultCallResult.Set(arcadeLeaderboardFindCall);

            // The map board starts on "M_0"; UpdateMapScore and the download coroutines re-find it
            // under other names later.
            SteamAPICall_t mapLeaderboardFindCall = SteamUserStats.FindLeaderboard("M_0");
            OnMapLeaderboardFindResultCallResult.Set(mapLeaderboardFindCall);
            thisUserName = UserName();
        }
    }

    /// <summary>
    /// ForceUpdate overwrites the stored arcade score with 0 even when the existing score is
    /// better, unlike the KeepBest uploads below.
    /// </summary>
    public void ClearArcadeScore()
    {
        SteamUserStats.UploadLeaderboardScore(arcadeLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodForceUpdate, 0, null, 0);

    }

    /// <summary>
    /// KeepBest stores the new score only if it beats the user's current entry. It needs
    /// campaignLeaderboard to have been found, and the upload result is not tracked here.
    /// </summary>
    public void UpdateCampaignScore(int score)
    {
        SteamUserStats.UploadLeaderboardScore(campaignLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
    }

    public void UpdateSandboxScore(int score)
    {
        SteamUserStats.UploadLeaderboardScore(sandboxLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
    }

    public void UpdateArcadeScore(int score)
    {
        SteamUserStats.UploadLeaderboardScore(arcadeLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
    }

    /// <summary>
    /// Must be run through StartCoroutine. The board argument is the leaderboard name, for example
    /// "M_3", and the score is uploaded with KeepBest once the find call result is no longer
    /// active.
    /// </summary>
    public IEnumerator UpdateMapScore(string board, int score)
    {
        if (SteamManager.Initialized)
        {
            mapLeaderboard = new SteamLeaderboard_t();
            SteamAPICall_t mapLeaderboardFindCall = SteamUserStats.FindLeaderboard(board);
            OnMapLeaderboardFindResultCallResult.Set(mapLeaderboardFindCall);
            // The handle is reset first, then the upload waits until the pending find has returned.
            // The upload goes to whatever mapLeaderboard holds when the wait ends.
            yield return new WaitForSeconds(0.2f);
            // IsActive stays true while the find is pending, so this loop polls once per frame
            // until the callback has run.
            while (OnMapLeaderboardFindResultCallResult.IsActive())
                yield return null;
            SteamUserStats.UploadLeaderboardScore(mapLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
        }

    }

    /// <summary>
    /// Only a nonzero found flag updates the handle, so a missing board keeps the previous value.
    /// The IO failure flag does not affect the result.
    /// </summary>
    private void OnCampaignLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        if (pCallback.m_bLeaderboardFound != 0)
            campaignLeaderboard = pCallback.m_hSteamLeaderboard;

    }

    private void OnSandboxLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        if (pCallback.m_bLeaderboardFound != 0)
            sandboxLeaderboard = pCallback.m_hSteamLeaderboard;
    }

    private void OnArcadeLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        if (pCallback.m_bLeaderboardFound != 0)
            arcadeLeaderboard = pCallback.m_hSteamLeaderboard;
    }

    /// <summary>
    /// Init, UpdateMapScore, DownloadLeaderboard and DownloadSummaryLeaderboard all route their
    /// finds through this one callback.
    /// </summary>
    private void OnMapLeaderboardFindResult(LeaderboardFindResult_t pCallback, bool bIOFailure)
    {
        if (pCallback.m_bLeaderboardFound != 0)
            mapLeaderboard = pCallback.m_hSteamLeaderboard;
    }

    private void OnLeaderboardCampaignUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {

    }

    private void OnLeaderboardSandboxUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {

    }

    private void OnLeaderboardArcadeUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {

    }

    private void OnLeaderboardMapUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure)
    {

    }

    /// <summary>
    /// Must be started as a coroutine. For each board it sends two downloads, a top-five request
    /// and a request for the rows around the player, whose callbacks fill topFive and aroundUser.
    /// TYPE.FRIENDS picks friends-only requests, and any other TYPE picks global requests.
    /// </summary>
    public IEnumerator DownloadLeaderboard(BOARD board, TYPE type)
    {
        if (type == TYPE.FRIENDS)
        {
            switch (board)
            {
                case BOARD.CAMPAIGN:
                    {
                        // The rank range 1 to 5 asks for the first five rows. A friends request
                        // returns the user's friends on the board, and OnTop5Downloaded caps the
                        // result at five.
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(campaignLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        // The fixed 0.2 second gap lets the top-five result come back first,
                        // because the friends around-player handler filters its rows against
                        // topFive.
                        yield return new WaitForSeconds(0.2f);
                        // The range 0,0 is passed with a friends request, and
                        // OnFriendsAroundPlayerDownloaded then picks the window around the player
                        // out of whatever rows it receives.
                        SteamAPICall_t AroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(campaignLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 0, 0);
                        OnFriendsLeaderboardAroundPlayerResult.Set(AroundPlayerDownloadCall);
                        break;
                    }

                case BOARD.SANDBOX:
                    {
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(sandboxLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t AroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(sandboxLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 0, 0);
                        OnFriendsLeaderboardAroundPlayerResult.Set(AroundPlayerDownloadCall);
                        break;
                    }

                case BOARD.ARCADE:
                    {
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(arcadeLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t AroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(arcadeLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 0, 0);
                        OnFriendsLeaderboardAroundPlayerResult.Set(AroundPlayerDownloadCall);
                        break;
                    }

                // Every listed map shares one branch. The enum name becomes the leaderboard name
                // through ToString, so BOARD.M_3 looks up "M_3".
                case BOARD.M_0:
                case BOARD.M_1:
                case BOARD.M_2:
                case BOARD.M_3:
                case BOARD.M_4:
                case BOARD.M_5:
                case BOARD.M_6:
                case BOARD.M_7:
                case BOARD.M_8:
                case BOARD.M_9:
                case BOARD.M_10:
                case BOARD.M_11:
                case BOARD.M_12:
                case BOARD.M_13:
                case BOARD.M_14:
                case BOARD.M_15:
                case BOARD.M_16:
                case BOARD.M_17:
                case BOARD.M_18:
                case BOARD.M_19:
                case BOARD.M_20:
                case BOARD.M_21:
                case BOARD.M_22:
                case BOARD.M_23:
                case BOARD.M_24:
                case BOARD.M_25:
                case BOARD.M_27:
                    {
                        // The handle is reset before the find so a handle left by another map
                        // cannot be used. After the fixed 0.8 second wait, the downloads use
                        // whatever mapLeaderboard holds, which is the reset value if the find has
                        // not returned.
                        mapLeaderboard = new SteamLeaderboard_t();
                        SteamAPICall_t mapLeaderboardFindCall = SteamUserStats.FindLeaderboard(board.ToString());
                        OnMapLeaderboardFindResultCallResult.Set(mapLeaderboardFindCall);
                        yield return new WaitForSeconds(0.8f);
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(mapLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t AroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(mapLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, 0, 0);
                        OnFriendsLeaderboardAroundPlayerResult.Set(AroundPlayerDownloadCall);
                        break;
                    }
            }
        }
        else
        {
            switch (board)
            {
                case BOARD.CAMPAIGN:
                    {
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(campaignLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        // GlobalAroundUser with -2 to 2 asks for up to five rows: two above the
                        // player, the player, and two below. For a player ranked 40 that is ranks
                        // 38 to 42.
                        SteamAPICall_t aroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(campaignLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -2, 2);
                        OnLeaderboardAroundPlayerResult.Set(aroundPlayerDownloadCall);
                        break;
                    }

                case BOARD.SANDBOX:
                    {
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(sandboxLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t aroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(sandboxLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -2, 2);
                        OnLeaderboardAroundPlayerResult.Set(aroundPlayerDownloadCall);
                        break;
                    }

                case BOARD.ARCADE:
                    {
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(arcadeLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t aroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(arcadeLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -2, 2);
                        OnLeaderboardAroundPlayerResult.Set(aroundPlayerDownloadCall);
                        break;
                    }

                // This branch finds the board by enum name and waits 0.8 seconds like the friends
                // branch, then sends the global top-five and around-user requests.
                case BOARD.M_0:
                case BOARD.M_1:
                case BOARD.M_2:
                case BOARD.M_3:
                case BOARD.M_4:
                case BOARD.M_5:
                case BOARD.M_6:
                case BOARD.M_7:
                case BOARD.M_8:
                case BOARD.M_9:
                case BOARD.M_10:
                case BOARD.M_11:
                case BOARD.M_12:
                case BOARD.M_13:
                case BOARD.M_14:
                case BOARD.M_15:
                case BOARD.M_16:
                case BOARD.M_17:
                case BOARD.M_18:
                case BOARD.M_19:
                case BOARD.M_20:
                case BOARD.M_21:
                case BOARD.M_22:
                case BOARD.M_23:
                case BOARD.M_24:
                case BOARD.M_25:
                case BOARD.M_27:
                    {
                        mapLeaderboard = new SteamLeaderboard_t();
                        SteamAPICall_t mapLeaderboardFindCall = SteamUserStats.FindLeaderboard(board.ToString());
                        OnMapLeaderboardFindResultCallResult.Set(mapLeaderboardFindCall);
                        yield return new WaitForSeconds(0.8f);
                        SteamAPICall_t topFiveDownloadCall = SteamUserStats.DownloadLeaderboardEntries(mapLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobal, 1, 5);
                        OnLeaderboardTop5Result.Set(topFiveDownloadCall);
                        yield return new WaitForSeconds(0.2f);
                        SteamAPICall_t aroundPlayerDownloadCall = SteamUserStats.DownloadLeaderboardEntries(mapLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -2, 2);
                        OnLeaderboardAroundPlayerResult.Set(aroundPlayerDownloadCall);
                        break;
                    }
            }
        }

    }

    /// <summary>
    /// Must be started as a coroutine. It sends one download per call, and the board-specific
    /// callback turns it into a three-entry list for that board. Campaign, sandbox and arcade use
    /// friends requests, while map boards use a global around-user request with -2 to 2.
    /// </summary>
    public IEnumerator DownloadSummaryLeaderboard(BOARD board)
    {
        switch (board)
        {
            case BOARD.CAMPAIGN:
                {
                    // This fixed delay comes before the request, so the download starts 0.2
                    // seconds after the coroutine starts.
                    yield return new WaitForSeconds(0.2f);
                    SteamAPICall_t threeFriendsDownloadCall = SteamUserStats.DownloadLeaderboardEntries(campaignLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, -2,2 );
                    OnThreeFriendsLeaderboardCampaignResult.Set(threeFriendsDownloadCall);
                    break;
                }

            case BOARD.SANDBOX:
                {

                    yield return new WaitForSeconds(0.2f);
                    SteamAPICall_t threeFriendsDownloadCall = SteamUserStats.DownloadLeaderboardEntries(sandboxLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, -2, 2);
                    OnThreeFriendsLeaderboardSandboxResult.Set(threeFriendsDownloadCall);
                    break;
                }

            case BOARD.ARCADE:
                {
                    yield return new WaitForSeconds(0.2f);
                    SteamAPICall_t threeFriendsDownloadCall = SteamUserStats.DownloadLeaderboardEntries(arcadeLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestFriends, -2, 2);
                    OnThreeFriendsLeaderboardArcadeResult.Set(threeFriendsDownloadCall);
                    break;
                }

            case BOARD.M_0:
            case BOARD.M_1:
            case BOARD.M_2:
            case BOARD.M_3:
            case BOARD.M_4:
            case BOARD.M_5:
            case BOARD.M_6:
            case BOARD.M_7:
            case BOARD.M_8:
            case BOARD.M_9:
            case BOARD.M_10:
            case BOARD.M_11:
            case BOARD.M_12:
            case BOARD.M_13:
            case BOARD.M_14:
            case BOARD.M_15:
            case BOARD.M_16:
            case BOARD.M_17:
            case BOARD.M_18:
            case BOARD.M_19:
            case BOARD.M_20:
            case BOARD.M_21:
            case BOARD.M_22:
            case BOARD.M_23:
            case BOARD.M_24:
            case BOARD.M_25:
            case BOARD.M_27:
                {
                    // The handle is reset and re-found by enum name as in DownloadLeaderboard,
                    // with a 0.7 second wait here before the handle is used.
                    mapLeaderboard = new SteamLeaderboard_t();
                    SteamAPICall_t mapLeaderboardFindCall = SteamUserStats.FindLeaderboard(board.ToString());
                    OnMapLeaderboardFindResultCallResult.Set(mapLeaderboardFindCall);
                    yield return new WaitForSeconds(0.7f);
                    // This map request is global around the user, so the callback sees up to five
                    // rows with the player normally in the middle, rather than a friends list.
                    SteamAPICall_t threeFriendsDownloadCall = SteamUserStats.DownloadLeaderboardEntries(mapLeaderboard, ELeaderboardDataRequest.k_ELeaderboardDataRequestGlobalAroundUser, -2, 2);
                    OnThreeFriendsLeaderboardMapResult.Set(threeFriendsDownloadCall);
                    break;
                }
        }
    }


    /// <summary>
    /// Replaces topFive with a new list instead of clearing the old one, so a reference taken
    /// earlier keeps the old rows. It reads at most min(5, entry count) rows, skipping any row
    /// whose read fails; for 3 entries it reads indices 0 to 2.
    /// </summary>
    private void OnTop5Downloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        topFive = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t current = new LeaderboardEntry_t();
        for (int index = 0; index < Mathf.Min(5, pCallback.m_cEntryCount); index++)
        {
            bool entry = SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out current, null, 0);
            if (entry)
            {
                topFive.Add(current);
            }
        }
    }

    /// <summary>
    /// Rebuilds aroundUser from a global around-user download. As soon as the local user's row
    /// shows a global rank of 5 or better, the list is emptied and the method returns, because
    /// topFive already shows that player. For a player ranked 40 the list holds ranks 38 to 42, or
    /// fewer near the end of the board.
    /// </summary>
    private void OnAroundPlayerDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        aroundUser = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t current = new LeaderboardEntry_t();
        CSteamID id = SteamUser.GetSteamID();
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            bool entry = SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out current, null, 0);

            if (id == current.m_steamIDUser && current.m_nGlobalRank <= 5) //if user is in the top 5, clear the around list
            {
                aroundUser = new List<LeaderboardEntry_t>();
                return;
            }

            if (entry)
            {
                aroundUser.Add(current);
            }
        }
    }

    /// <summary>
    /// Matches on Steam ID alone, so a row for the same user from another download counts as
    /// present. A null topFive counts as not present.
    /// </summary>
    public bool IsInTopFive(LeaderboardEntry_t entry)
    {
        if (topFive == null)
            return false;
        foreach (LeaderboardEntry_t t in topFive)
        {
            if (entry.m_steamIDUser == t.m_steamIDUser)
                return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a window from a friends download, whose rows are all friends in rank order: up to two
    /// rows before the player that are not in topFive, the player, and up to two rows after. It
    /// depends on topFive already holding the matching top-five result, which DownloadLeaderboard
    /// requests 0.2 seconds earlier.
    /// </summary>
    private void OnFriendsAroundPlayerDownloaded(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        aroundUser = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t currentEntry;
        List<LeaderboardEntry_t> allEntries = new List<LeaderboardEntry_t>();
        List<LeaderboardEntry_t> rearrangedEntries = new List<LeaderboardEntry_t>();
        CSteamID id = SteamUser.GetSteamID();
        int userIndex = -1, allIndex = -1;
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            currentEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out currentEntry, null, 0);
            // allEntries collects only rows outside the top five, and allIndex is always the index
            // of its last element, so the two rows before the player skip anything already shown
            // in topFive.
            if (!IsInTopFive(currentEntry))
            {
                allEntries.Add(currentEntry);
                allIndex++;
            }
            if (currentEntry.m_steamIDUser == id)
            {
                // If the player's own row is in topFive, the around list is emptied and the method
                // returns, because that player is already shown.
                if (IsInTopFive(currentEntry)) //if user is in top 5, clear around list
                {
                    aroundUser = new List<LeaderboardEntry_t>();
                    return;
                }
                userIndex = index;
                // Example: 10 friends, top five at indices 0 to 4, player at index 8. allEntries
                // holds indices 5 to 8, so allIndex is 3, and entries [1] and [2] give indices 6
                // and 7.
                if (allIndex >= 2)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 2]);
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                }
                else if (allIndex >= 1)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                }
                rearrangedEntries.Add(currentEntry);
            }
            // Rows after the player are taken while index is at most userIndex + 2. With the
            // player at 8, index 9 is added and the loop ends, giving indices 6, 7, 8 and 9.
            // Reaching index userIndex + 3 returns early.
            if (userIndex != -1 && index != userIndex)
            {
                if (index <= userIndex + 2)
                {
                    rearrangedEntries.Add(currentEntry);
                }
                else
                {
                    aroundUser = rearrangedEntries;
                    return;
                }
            }
        }
        // When the player never appears in the download, this list is empty.
        aroundUser = rearrangedEntries;
    }

    /// <summary>
    /// Builds up to three campaign rows from the friends download, centred on the player where
    /// possible. Player at index 0 gives indices 0, 1 and 2, index 1 also gives 0, 1 and 2, and
    /// index 5 gives 3, 4 and 5. If the player is missing, threeCampaign ends empty.
    /// </summary>
    private void OnThreeFriendsAroundCampaign(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        threeCampaign = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t currentEntry;
        List<LeaderboardEntry_t> allEntries = new List<LeaderboardEntry_t>();
        List<LeaderboardEntry_t> rearrangedEntries = new List<LeaderboardEntry_t>();
        CSteamID id = SteamUser.GetSteamID();
        int userIndex = -1, allIndex = -1;
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            currentEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out currentEntry, null, 0);
            allEntries.Add(currentEntry);
            allIndex++;
            if (currentEntry.m_steamIDUser == id)
            {
                userIndex = index;
                // With no rows above, the two rows below are read straight from the download at
                // index + 1 and index + 2, but only if the entry count shows they exist.
                if (index == 0)
                {
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                    if (pCallback.m_cEntryCount > index + 2)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 2, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else if (index == 1)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else
                {
                    // From index 2 on, both rows above are already in allEntries, at allIndex - 2
                    // and allIndex - 1.
                    rearrangedEntries.Add(allEntries[allIndex - 2]);
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                }
            }
            if (userIndex != -1 && index != userIndex)
            {
                // The loop stops once it reaches two rows past the player, so no further rows are
                // read. Rows below were already added by the branches above, so nothing more is
                // added here.
                if (index >= userIndex + 2)
                {
                    threeCampaign = rearrangedEntries;
                    return;
                }
            }
        }
        threeCampaign = rearrangedEntries;
    }

    /// <summary>
    /// Same three-row window as the campaign handler, built from the sandbox friends download and
    /// stored in threeSandbox, which is empty if the player is missing.
    /// </summary>
    private void OnThreeFriendsAroundSandbox(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        threeSandbox = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t currentEntry;
        List<LeaderboardEntry_t> allEntries = new List<LeaderboardEntry_t>();
        List<LeaderboardEntry_t> rearrangedEntries = new List<LeaderboardEntry_t>();
        CSteamID id = SteamUser.GetSteamID();
        int userIndex = -1, allIndex = -1;
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            currentEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out currentEntry, null, 0);
            allEntries.Add(currentEntry);
            allIndex++;
            // The window depends on the player's position: index 0 takes the two rows below, index
            // 1 takes one row above and one below, and any later index takes the two rows above.
            if (currentEntry.m_steamIDUser == id)
            {
                userIndex = index;
                if (index == 0)
                {
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                    if (pCallback.m_cEntryCount > index + 2)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 2, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else if (index == 1)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else
                {
                    rearrangedEntries.Add(allEntries[allIndex - 2]);
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                }
            }
            // Returns as soon as the index is two past the player, so at most three rows are kept.
            if (userIndex != -1 && index != userIndex)
            {
                if (index >= userIndex + 2)
                {
                    threeSandbox = rearrangedEntries;
                    return;
                }
            }
        }
        threeSandbox = rearrangedEntries;
    }

    /// <summary>
    /// Same three-row window built from the arcade friends download and stored in threeArcade; with
    /// fewer than three rows, it keeps only the rows that exist.
    /// </summary>
    private void OnThreeFriendsAroundArcade(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        threeArcade = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t currentEntry;
        List<LeaderboardEntry_t> allEntries = new List<LeaderboardEntry_t>();
        List<LeaderboardEntry_t> rearrangedEntries = new List<LeaderboardEntry_t>();
        CSteamID id = SteamUser.GetSteamID();
        int userIndex = -1, allIndex = -1;
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            currentEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out currentEntry, null, 0);
            allEntries.Add(currentEntry);
            allIndex++;
            // Example with 2 rows and the player at index 0: the check for index + 2 fails, so the
            // list holds indices 0 and 1.
            if (currentEntry.m_steamIDUser == id)
            {
                userIndex = index;
                if (index == 0)
                {
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                    if (pCallback.m_cEntryCount > index + 2)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 2, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else if (index == 1)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else
                {
                    rearrangedEntries.Add(allEntries[allIndex - 2]);
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                }
            }
            if (userIndex != -1 && index != userIndex)
            {
                if (index >= userIndex + 2)
                {
                    threeArcade = rearrangedEntries;
                    return;
                }
            }
        }
        threeArcade = rearrangedEntries;
    }

    /// <summary>
    /// Same three-row window, but fed by the global around-user map download of up to five rows.
    /// With the player in the middle at index 2, threeMap holds indices 0, 1 and 2, that is, the
    /// two players ranked just above and the player.
    /// </summary>
    private void OnThreeFriendsAroundMap(LeaderboardScoresDownloaded_t pCallback, bool bIOFailure)
    {
        m_SteamLeaderboardEntries = pCallback.m_hSteamLeaderboardEntries;
        threeMap = new List<LeaderboardEntry_t>();
        LeaderboardEntry_t currentEntry;
        List<LeaderboardEntry_t> allEntries = new List<LeaderboardEntry_t>();
        List<LeaderboardEntry_t> rearrangedEntries = new List<LeaderboardEntry_t>();
        CSteamID id = SteamUser.GetSteamID();
        int userIndex = -1, allIndex = -1;
        for (int index = 0; index < pCallback.m_cEntryCount; index++)
        {
            currentEntry = new LeaderboardEntry_t();
            SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index, out currentEntry, null, 0);
            allEntries.Add(currentEntry);
            allIndex++;
            // A player ranked first globally arrives at index 0, so this takes the player and the
            // two rows below, as in the campaign example.
            if (currentEntry.m_steamIDUser == id)
            {
                userIndex = index;
                if (index == 0)
                {
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                    if (pCallback.m_cEntryCount > index + 2)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 2, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else if (index == 1)
                {
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                    if (pCallback.m_cEntryCount > index + 1)
                    {
                        currentEntry = new LeaderboardEntry_t();
                        if (SteamUserStats.GetDownloadedLeaderboardEntry(m_SteamLeaderboardEntries, index + 1, out currentEntry, null, 0))
                            rearrangedEntries.Add(currentEntry);
                    }
                }
                else
                {
                    rearrangedEntries.Add(allEntries[allIndex - 2]);
                    rearrangedEntries.Add(allEntries[allIndex - 1]);
                    rearrangedEntries.Add(currentEntry);
                }
            }
            // Once the index reaches two past the player the method returns. If the player is not
            // in the downloaded rows, threeMap ends empty.
            if (userIndex != -1 && index != userIndex)
            {
                if (index >= userIndex + 2)
                {
                    threeMap = rearrangedEntries;
                    return;
                }
            }
        }
        threeMap = rearrangedEntries;
    }
}
