/*
 * Shows a rotating friends-leaderboard summary panel driven by Steam data. ObtainLeaderboards
 * starts the summary downloads through LeaderboardsManager._lm, waits one second, copies up to
 * three entries per mode into the text rows with FillBoards, and then picks a display chain from
 * the current scene name. Each Show coroutine raises an Animator's "Show" bool, waits, lowers it
 * and starts the next step, storing that step in _showBoardsRoutine, so the chains keep running
 * until stopped. ObtainMapLeaderboards feeds the map-specific board through selectedMapName,
 * thisBoard and mapSelected, which ShowSingleBoard and ShowMap read.
 */
using I2.Loc;
using Steamworks;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardSummaryUI : MonoBehaviour {
    [Header("Texts")]
    [Header("Campaign")]
    public TextMeshProUGUI titleCampaign;
    /// <summary>
    /// The fill methods index each row list from 0 to 2, so every list needs at least three
    /// elements. A shorter list throws inside the try block, which logs the error and leaves the
    /// later rows unfilled.
    /// </summary>
    public List<TextMeshProUGUI> ranksCampaign;
    public List<TextMeshProUGUI> namesCampaign;
    public List<TextMeshProUGUI> scoresCampaign;
    [Header("Sandbox")]
    public TextMeshProUGUI titleSandbox;
    public List<TextMeshProUGUI> ranksSandbox;
    public List<TextMeshProUGUI> namesSandbox;
    public List<TextMeshProUGUI> scoresSandbox;
    [Header("[Arcade]")]
    public TextMeshProUGUI titleArcade;
    public List<TextMeshProUGUI> ranksArcade;
    public List<TextMeshProUGUI> namesArcade;
    public List<TextMeshProUGUI> scoresArcade;
    [Header("Map specific arcade")]
    public TextMeshProUGUI titleMap;
    public List<TextMeshProUGUI> ranksMap;
    public List<TextMeshProUGUI> namesMap;
    public List<TextMeshProUGUI> scoresMap;

    [Header("Animators")]
    public Animator campaignAnimator;
    public Animator sandboxAnimator;
    public Animator arcadeAnimator;
    public Animator mapAnimator;
    [Header("CanvasGroups")]
    public CanvasGroup campaignCanvasGroup;
    public CanvasGroup sandboxCanvasGroup;
    public CanvasGroup arcadeCanvasGroup;
    public CanvasGroup mapCanvasGroup;

    [Header("Medals")]
    public List<Image> campaignMedals;
    public List<Image> sandboxMedals;
    public List<Image> arcadeMedals;
    public List<Image> mapMedals;

    public Sprite goldMedal;
    public Sprite silverMedal;
    public Sprite bronzeMedal;

    /// <summary>
    /// Holds the single live instance, set in Awake. A second component of this type destroys its
    /// whole GameObject.
    /// </summary>
    public static LeaderboardSummaryUI _ldb;

    /// <summary>
    /// Holds the most recently started step of whichever display chain is running. Each step
    /// replaces it just before ending, so stopping this reference during a wait halts the chain.
    /// </summary>
    public IEnumerator _showBoardsRoutine;
    /// <summary>
    /// ObtainMapLeaderboards sets this once the map board download has had its second, and
    /// ShowSingleBoard polls it each frame.
    /// </summary>
    public bool mapSelected;

    /// <summary>
    /// ObtainMapLeaderboards parses this board from the map ID, and ShowSingleBoard passes it to
    /// ShowMap.
    /// </summary>
    public BOARD thisBoard;

    private void Awake() {
        if (_ldb == null) {
            _ldb = this;
        } else if (_ldb != this) {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start() {
        StartCoroutine(ObtainLeaderboards());

        // The coroutine has already been started, and deactivating the object stops it. It would
        // do nothing here anyway, because ObtainLeaderboards checks the same flag.
        if (!SteamManager.Initialized) {
            gameObject.SetActive(false);
        }
    }

    public IEnumerator ShowBoard(BOARD board) {
        // When the object is inactive, this yields a single frame and then carries on; it does not
        // keep waiting for activation.
        if (!gameObject.activeInHierarchy) {
            yield return null;
        }

        // The main menu cycle runs campaign, sandbox, arcade, then campaign again, showing each
        // board for four seconds. Every case ends by starting the next step as a new coroutine, so
        // this instance finishes instead of looping itself. A board value outside these three
        // shows nothing and ends the chain.
        switch(board) {
            case BOARD.CAMPAIGN:
                campaignAnimator.SetBool("Show", true);

                yield return new WaitForSeconds(4);

                campaignAnimator.SetBool("Show", false);

                StartCoroutine(_showBoardsRoutine = ShowBoard(BOARD.SANDBOX));

                break;
            case BOARD.SANDBOX:
                sandboxAnimator.SetBool("Show", true);

                yield return new WaitForSeconds(4);

                sandboxAnimator.SetBool("Show", false);

                StartCoroutine(_showBoardsRoutine = ShowBoard(BOARD.ARCADE));

                break;
            case BOARD.ARCADE:
                arcadeAnimator.SetBool("Show", true);

                yield return new WaitForSeconds(4);

                arcadeAnimator.SetBool("Show", false);

                StartCoroutine(_showBoardsRoutine = ShowBoard(BOARD.CAMPAIGN));

                break;
        }
    }

    public IEnumerator ShowSingleBoard(BOARD board) {
        if (!gameObject.activeInHierarchy) {
            yield return null;
        }

        // Raises the chosen board with no timer; it stays shown while the loop below waits.
        switch (board) {
            case BOARD.CAMPAIGN:
                campaignAnimator.SetBool("Show", true);

                break;
            case BOARD.SANDBOX:
                sandboxAnimator.SetBool("Show", true);

                break;
            case BOARD.ARCADE:
                arcadeAnimator.SetBool("Show", true);

                break;
        }

        // Polls once per frame until ObtainMapLeaderboards reports the map board ready.
        while(mapSelected == false) {
            yield return null;
        }

        // Lowers the arcade board and hands over to the map/arcade alternation, passing the board
        // parsed from the selected map.
        arcadeAnimator.SetBool("Show", false);


        StartCoroutine(_showBoardsRoutine = ShowMap(thisBoard));
    }

    /// <summary>
    /// Forms one half of an endless alternation with ShowMap: the arcade board shows for three
    /// seconds, then the map board for four. mapBoard is not used for display here; it is only
    /// forwarded to ShowMap, which forwards it back.
    /// </summary>
    public IEnumerator ShowArcade(BOARD mapBoard) {
        if (!gameObject.activeInHierarchy) {
            yield return null;
        }

        arcadeAnimator.SetBool("Show", true);

        yield return new WaitForSeconds(3);

        arcadeAnimator.SetBool("Show", false);

        StartCoroutine(_showBoardsRoutine = ShowMap(mapBoard));
    }

    public IEnumerator ShowMap(BOARD board) {
        if (!gameObject.activeInHierarchy) {
            yield return null;
        }

        // Refills from threeMap and selectedMapName on every pass, so a newly downloaded map board
        // appears the next time this step runs.
        FillBoardSpecificArcadeMap(selectedMapName);

        mapAnimator.SetBool("Show", true);

        yield return new WaitForSeconds(4);

        mapAnimator.SetBool("Show", false);

        StartCoroutine(_showBoardsRoutine = ShowArcade(board));
    }

    /// <summary>
    /// Holds the localization term used as the map board title. It stays empty until
    /// ObtainMapLeaderboards sets it.
    /// </summary>
    public string selectedMapName = "";

    public void FillBoards() {
        try {
            // Titles read like "Leaderboards - Campaign (Friends)" in the current language, built
            // from separate translated terms.
            titleCampaign.text = LocalizationManager.GetTranslation("Leaderboards") + " - " + LocalizationManager.GetTranslation("Campaign") + " (" + LocalizationManager.GetTranslation("Friends") + ")";
            titleSandbox.text = LocalizationManager.GetTranslation("Leaderboards") + " - " + LocalizationManager.GetTranslation("Sandbox") + " (" + LocalizationManager.GetTranslation("Friends") + ")";
            titleArcade.text = LocalizationManager.GetTranslation("Leaderboards") + " - " + LocalizationManager.GetTranslation("Arcade") + " (" + LocalizationManager.GetTranslation("Friends") + ")";

            // Each mode always gets three rows. Row i shows the ith entry of the manager's list
            // when it exists; otherwise it shows dashes with the medal hidden. With two campaign
            // entries, rows 0 and 1 are filled and row 2 shows "-".
            for (int i = 0; i < 3; i++) {
                if (i < LeaderboardsManager._lm.threeCampaign.Count) {
                    ranksCampaign[i].text = LeaderboardsManager._lm.threeCampaign[i].m_nGlobalRank + "";
                    namesCampaign[i].text = SteamFriends.GetFriendPersonaName(LeaderboardsManager._lm.threeCampaign[i].m_steamIDUser);
                    scoresCampaign[i].text = LeaderboardsManager._lm.threeCampaign[i].m_nScore + "";

                    // The medal follows the global rank, not the row: a friend ranked 2 globally
                    // in row 0 gets silver, and one ranked 57 gets none.
                    switch(LeaderboardsManager._lm.threeCampaign[i].m_nGlobalRank) {
                        case 1:
                            campaignMedals[i].sprite = goldMedal;
                            campaignMedals[i].gameObject.SetActive(true);
                            break;
                        case 2:
                            campaignMedals[i].sprite = silverMedal;
                            campaignMedals[i].gameObject.SetActive(true);
                            break;
                        case 3:
                            campaignMedals[i].sprite = bronzeMedal;
                            campaignMedals[i].gameObject.SetActive(true);
                            break;
                        default:
                            campaignMedals[i].gameObject.SetActive(false);
                            break;
                    }
                } else {
                    ranksCampaign[i].text = "-";
                    namesCampaign[i].text = "-";
                    scoresCampaign[i].text = "-";
                    campaignMedals[i].gameObject.SetActive(false);
                }

                if (i < LeaderboardsManager._lm.threeSandbox.Count) {
                    ranksSandbox[i].text = LeaderboardsManager._lm.threeSandbox[i].m_nGlobalRank + "";
                    namesSandbox[i].text = SteamFriends.GetFriendPersonaName(LeaderboardsManager._lm.threeSandbox[i].m_steamIDUser);
                    scoresSandbox[i].text = LeaderboardsManager._lm.threeSandbox[i].m_nScore + "";

                    switch (LeaderboardsManager._lm.threeSandbox[i].m_nGlobalRank) {
                        case 1:
                            sandboxMedals[i].sprite = goldMedal;
                            sandboxMedals[i].gameObject.SetActive(true);
                            break;
                        case 2:
                            sandboxMedals[i].sprite = silverMedal;
                            sandboxMedals[i].gameObject.SetActive(true);
                            break;
                        case 3:
                            sandboxMedals[i].sprite = bronzeMedal;
                            sandboxMedals[i].gameObject.SetActive(true);
                            break;
                        default:
                            sandboxMedals[i].gameObject.SetActive(false);
                            break;
                    }
                } else {
                    ranksSandbox[i].text = "-";
                    namesSandbox[i].text = "-";
                    scoresSandbox[i].text = "-";
                    sandboxMedals[i].gameObject.SetActive(false);
                }

                if (i < LeaderboardsManager._lm.threeArcade.Count) {
                    ranksArcade[i].text = LeaderboardsManager._lm.threeArcade[i].m_nGlobalRank + "";
                    namesArcade[i].text = SteamFriends.GetFriendPersonaName(LeaderboardsManager._lm.threeArcade[i].m_steamIDUser);
                    scoresArcade[i].text = LeaderboardsManager._lm.threeArcade[i].m_nScore + "";

                    switch (LeaderboardsManager._lm.threeArcade[i].m_nGlobalRank) {
                        case 1:
                            arcadeMedals[i].sprite = goldMedal;
                            arcadeMedals[i].gameObject.SetActive(true);
                            break;
                        case 2:
                            arcadeMedals[i].sprite = silverMedal;
                            arcadeMedals[i].gameObject.SetActive(true);
                            break;
                        case 3:
                            arcadeMedals[i].sprite = bronzeMedal;
                            arcadeMedals[i].gameObject.SetActive(true);
                            break;
                        default:
                            arcadeMedals[i].gameObject.SetActive(false);
                            break;
                    }
                } else {
                    ranksArcade[i].text = "-";
                    namesArcade[i].text = "-";
                    scoresArcade[i].text = "-";
                    arcadeMedals[i].gameObject.SetActive(false);
                }
            }
        } catch (System.Exception e) {
            // Any failure, such as a missing list element, is only logged. Rows already written
            // keep their new values, and the rest keep their old ones.
            Debug.Log("Problem in filling leaderboards: " + e);
        }
    }

    public void FillBoardSpecificArcadeMap(string map) {
        try {
            // The map name itself is looked up as a translation term, and this title has no
            // friends suffix.
            titleMap.text = LocalizationManager.GetTranslation("Leaderboards") + " - " + LocalizationManager.GetTranslation(map);

            for (int i = 0; i < 3; i++) {

                // Applies the same three-row rule and rank-based medal as FillBoards, using the
                // map-specific list.
                if (i < LeaderboardsManager._lm.threeMap.Count) {
                    ranksMap[i].text = LeaderboardsManager._lm.threeMap[i].m_nGlobalRank + "";
                    namesMap[i].text = SteamFriends.GetFriendPersonaName(LeaderboardsManager._lm.threeMap[i].m_steamIDUser);
                    scoresMap[i].text = LeaderboardsManager._lm.threeMap[i].m_nScore + "";

                    switch (LeaderboardsManager._lm.threeMap[i].m_nGlobalRank) {
                        case 1:
                            mapMedals[i].sprite = goldMedal;
                            mapMedals[i].gameObject.SetActive(true);
                            break;
                        case 2:
                            mapMedals[i].sprite = silverMedal;
                            mapMedals[i].gameObject.SetActive(true);
                            break;
                        case 3:
                            mapMedals[i].sprite = bronzeMedal;
                            mapMedals[i].gameObject.SetActive(true);
                            break;
                        default:
                            mapMedals[i].gameObject.SetActive(false);
                            break;
                    }
                } else {
                    ranksMap[i].text = "-";
                    namesMap[i].text = "-";
                    scoresMap[i].text = "-";
                    mapMedals[i].gameObject.SetActive(false);
                }
            }
        }
        catch (System.Exception e) {
            Debug.Log("Problem in filling: " + e);
        }
    }

    public IEnumerator ObtainLeaderboards() {
        if (SteamManager.Initialized) {
            // The three downloads run side by side as separate coroutines on this component.
            StartCoroutine(LeaderboardsManager._lm.DownloadSummaryLeaderboard(BOARD.CAMPAIGN));
            StartCoroutine(LeaderboardsManager._lm.DownloadSummaryLeaderboard(BOARD.SANDBOX));
            StartCoroutine(LeaderboardsManager._lm.DownloadSummaryLeaderboard(BOARD.ARCADE));

            // The fill follows a fixed one-second wait rather than the downloads' completion, so
            // FillBoards uses whatever the lists hold at that moment.
            yield return new WaitForSeconds(1);

            FillBoards();

            // Chooses the display chain by scene name; any other scene gets filled boards but no
            // chain.
            if (ScenesManager._sm.currentScene == "01_MainMenu") {
                StartCoroutine(_showBoardsRoutine = ShowBoard(BOARD.CAMPAIGN));
            } else if (ScenesManager._sm.currentScene == "02_ArcadeMenu") {
                // With a map already selected, the arcade/map alternation starts straight away.
                // Otherwise the arcade board waits in ShowSingleBoard for mapSelected.
                if(ArcadeUIManager._manager.selectedMapInfo != null) {
                    StartCoroutine(_showBoardsRoutine = ShowArcade(BOARD.ARCADE));
                } else {
                    StartCoroutine(_showBoardsRoutine = ShowSingleBoard(BOARD.ARCADE));
                }
                
            } else if (ScenesManager._sm.currentScene == "03_MainMap") {
                // If there is no campaign object, nothing is shown on the main map.
                if(CampaignManager.campaign != null) {
                    if(CampaignManager.campaign.IsCampaignActive()) {
                        //if in a campaign then show the boards of the campaign
                        StartCoroutine(_showBoardsRoutine = ShowSingleBoard(BOARD.CAMPAIGN));
                    } else {
                        //show the sandbox summary
                        StartCoroutine(_showBoardsRoutine = ShowSingleBoard(BOARD.SANDBOX));
                    }
                }                
            }
            
        }
    }

    public IEnumerator ObtainMapLeaderboards(int mapID, string mapName) {
        selectedMapName = mapName;
        // Builds the enum name from the ID, so mapID 3 gives "M_3". If no BOARD member has that
        // name, TryParse fails and thisBoard becomes the enum's default value.
        System.Enum.TryParse("M_" +  mapID, out thisBoard);

        StartCoroutine(LeaderboardsManager._lm.DownloadSummaryLeaderboard(thisBoard));

        // Uses the same fixed one-second allowance as ObtainLeaderboards before flagging the map
        // board as ready.
        yield return new WaitForSeconds(1);

        mapSelected = true;
    }
}
