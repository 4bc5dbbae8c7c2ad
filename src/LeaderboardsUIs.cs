/*
 * Drives a leaderboard panel that persists across scenes. The open methods choose a board and
 * type, then start ShowBoard. ShowBoard waits for LeaderboardsManager._lm to download entries and
 * lays them into eleven rows of rank, user name and score. Rows 0–4 hold the topFive entries; if
 * the local Steam user is not among them, row 5 shows an ellipsis and the aroundUser entries
 * follow. The type and board buttons step currentType and currentBoard, update the localized
 * labels and rerun ShowBoard. Without an initialized Steam connection, only the error message is
 * shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LeaderboardsUIs : MonoBehaviour
{
    /// <summary>
    /// Board whose entries ShowBoard fetches; NextBoard and PrevBoard step it through a fixed
    /// order.
    /// </summary>
    public BOARD currentBoard;
    /// <summary>
    /// Either GLOBAL or FRIENDS as far as this class sets it; NextType flips between them.
    /// </summary>
    public TYPE currentType;
    public int playerRank;
    public int playerValue;
    /// <summary>
    /// Container that is activated only on the Steam-initialized path of the open methods.
    /// </summary>
    public GameObject allPanel;
    public TextMeshProUGUI boardValue;
    public Button nextBoard;
    public Button prevBoard;
    public TextMeshProUGUI boardType;
    public Button nextType;
    public Button prevType;

    /// <summary>
    /// These three objects are toggled to show loading while ShowBoard runs, the boards once it has
    /// filled them, and the error when Steam is not initialized.
    /// </summary>
    public GameObject errorMessage;
    public GameObject loadMessage;
    public GameObject boards;
    public Button closeBoards;
    /// <summary>
    /// Parallel row lists: the same index across ranks, users and values forms one row. ShowBoard
    /// indexes 0 through 10, so each list needs at least eleven entries.
    /// </summary>
    public List<TextMeshProUGUI> ranks;
    public List<TextMeshProUGUI> users;
    public List<TextMeshProUGUI> values;

    public Animator canvasAnimator;

    /// <summary>
    /// Shown on rows 0, 1 and 2 when those top rows are filled.
    /// </summary>
    public GameObject goldMedal, silverMedal, bronzeMedal;

    /// <summary>
    /// Localization keys indexed by the number in BOARD.M_n, so provinceNames[7] labels M_7. Filled
    /// in Start, which must have run before NextBoard or PrevBoard reads it.
    /// </summary>
    public List<string> provinceNames;

    private void Awake() {
        // Keeps this object alive when scenes change, so the same panel and its state carry over.
        DontDestroyOnLoad(this.gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
        
        // Wire the buttons to their handlers; the type and board handlers each end by rerunning
        // ShowBoard.
        closeBoards.onClick.AddListener(() =>
        {
            CloseLeaderboards();
        });

        nextType.onClick.AddListener(() =>
        {
            NextType();
        });

         // The previous-type button also calls NextType. Because NextType toggles between two
         // types, stepping either way gives the same result.
         prevType.onClick.AddListener(() =>
        {
            NextType();
        });

         nextBoard.onClick.AddListener(() =>
        {
            NextBoard();
        });

         prevBoard.onClick.AddListener(() =>
        {
            PrevBoard();
        });

        // Twenty-eight keys, indices 0 to 27, one per province board. Index 26 is never reached by
        // NextBoard or PrevBoard.
        provinceNames = new List<string>{"Kalamheir","Pfralz","Konnenberg","Heim","Velbert","Dronningen","Giessen","Hratzt","Ingberg","Noihausen","Holzstin","Krebt","Schroisel","Braz","Matutia","Nithausen","Volmja","Flaggov","Hinzdorf","Krottberg","Kreet","Rumpiltz","Schlasja","Batchka","Narvja","Stiplitz","Beta Map","Laurye"};
    }

   
    /// <summary>
    /// Resets to the global campaign board and starts loading it. Without Steam it shows the error
    /// instead. The animator's open flag is set in both cases, so the panel still animates in.
    /// </summary>
    public void OpenLeaderboards()
    {
        // Hide medals left from the previous board so they do not show while the new one loads.
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        if (SteamManager.Initialized)
        {
            currentBoard = BOARD.CAMPAIGN;
            currentType = TYPE.GLOBAL;
            boardType.text = I2.Loc.LocalizationManager.GetTranslation("Global");
            boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Campaign");
            loadMessage.SetActive(true);
            boards.SetActive(false);
            allPanel.SetActive(true);
            StartCoroutine(ShowBoard(currentBoard, currentType));
        }
        else
        {
            boards.SetActive(false);
            loadMessage.SetActive(false);
            errorMessage.SetActive(true);
        }
        this.canvasAnimator.SetBool("open", true);
    }

    /// <summary>
    /// Same flow as OpenLeaderboards, but it starts on the given board. mapName is used directly as
    /// the localization key for the label, not as a provinceNames index.
    /// </summary>
    public void OpenLeaderboardsOnMap(BOARD map, string mapName)
    {
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        if (SteamManager.Initialized)
        {
            currentBoard = map;
            currentType = TYPE.GLOBAL;
            boardType.text = I2.Loc.LocalizationManager.GetTranslation("Global");
            boardValue.text = I2.Loc.LocalizationManager.GetTranslation(mapName);
            loadMessage.SetActive(true);
            boards.SetActive(false);
            allPanel.SetActive(true);
            StartCoroutine(ShowBoard(currentBoard, currentType));
        }
        else
        {
            boards.SetActive(false);
            loadMessage.SetActive(false);
            errorMessage.SetActive(true);
        }
        this.canvasAnimator.SetBool("open", true);
    }

    /// <summary>
    /// Coroutine that fills the rows. It runs DownloadLeaderboard to completion first, so topFive
    /// and aroundUser are read only after the download. It then waits one more second before
    /// touching the rows.
    /// </summary>
    public IEnumerator ShowBoard(BOARD board, TYPE type)
    {
        yield return StartCoroutine(LeaderboardsManager._lm.DownloadLeaderboard(board, type));
        goldMedal.SetActive(false);
        silverMedal.SetActive(false);
        bronzeMedal.SetActive(false);
        // Set when the local user appears in topFive; in that case the separator and around-user
        // rows stay hidden.
        bool isTop5 = false;

        yield return new WaitForSeconds(1);
        int fillCount = 0;
        // Compared with each entry's user id to pick out the local player's rows.
        Steamworks.CSteamID steamIdSelf = Steamworks.SteamUser.GetSteamID();

        // Hide all eleven rows first, so rows from a previous board never remain when the new one
        // has fewer entries.
        for (int boardIndex = 0; boardIndex < 11; boardIndex++){
            ranks[boardIndex].gameObject.SetActive(false);
            users[boardIndex].gameObject.SetActive(false);
            values[boardIndex].gameObject.SetActive(false);
        }
        if (LeaderboardsManager._lm.topFive.Count != 0)
        {
            for (int boardIndex = 0; boardIndex < LeaderboardsManager._lm.topFive.Count; boardIndex++){
                Steamworks.LeaderboardEntry_t entry = LeaderboardsManager._lm.topFive[boardIndex];

                // The player's own row is tinted (255,202,88). Other rows are reset to white
                // because these text objects are reused between boards.
                if (entry.m_steamIDUser == steamIdSelf){
                    ranks[boardIndex].color = users[boardIndex].color = values[boardIndex].color = new Color32(255,202,88,255);
                    isTop5 = true;
                } else{
                    ranks[boardIndex].color = users[boardIndex].color = values[boardIndex].color = Color.white;
                }
                ranks[boardIndex].gameObject.SetActive(true);
                users[boardIndex].gameObject.SetActive(true);
                values[boardIndex].gameObject.SetActive(true);
                // Shows Steam's global rank for the entry, not the row position.
                ranks[boardIndex].text = entry.m_nGlobalRank.ToString();
                users[boardIndex].text = Steamworks.SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                values[boardIndex].text = entry.m_nScore.ToString();
                fillCount += 1;

                // Medals follow row position: rows 0, 1 and 2 get gold, silver and bronze. With
                // two entries, only gold and silver appear.
                if (boardIndex == 0){
                    goldMedal.SetActive(true);
                }

                if (boardIndex == 1){
                    silverMedal.SetActive(true);
                }

                if (boardIndex == 2){
                    bronzeMedal.SetActive(true);
                }
            }

            // With fewer than four filled rows, the rest of the rows up to index 4 are hidden. For
            // example, fillCount 2 hides rows 2, 3 and 4.
            if (fillCount < 4){
                for (int boardIndex = fillCount; boardIndex < 5; boardIndex++){
                    ranks[boardIndex].gameObject.SetActive(false);
                    users[boardIndex].gameObject.SetActive(false);
                    values[boardIndex].gameObject.SetActive(false);
                }
            }
        }
        // When the player is not in the top list, row 5 becomes a "..." separator and the
        // aroundUser entries follow from row 6.
        if (!isTop5){
            if (LeaderboardsManager._lm.aroundUser.Count > 0){
                ranks[5].gameObject.SetActive(true);
                users[5].gameObject.SetActive(true);
                values[5].gameObject.SetActive(true);
                ranks[5].text = "...";
                users[5].text = "...";
                values[5].text = "...";
                // fillCount restarts at 6, counting the top rows and the separator, so after the
                // loop it equals the next free row index.
                fillCount = 6;
                // aroundUser[i] goes to row i + 6. For example, three entries fill rows 6, 7 and 8
                // and leave fillCount at 9.
                for (int boardIndex = 6; boardIndex < LeaderboardsManager._lm.aroundUser.Count + 6; boardIndex++){
                    Steamworks.LeaderboardEntry_t entry = LeaderboardsManager._lm.aroundUser[boardIndex - 6];
                    if (entry.m_steamIDUser == steamIdSelf){
                        ranks[boardIndex].color = users[boardIndex].color = values[boardIndex].color = new Color32(255,202,88,255);
                    } else{
                        ranks[boardIndex].color = users[boardIndex].color = values[boardIndex].color = Color.white;
                    }
                    ranks[boardIndex].gameObject.SetActive(true);
                    users[boardIndex].gameObject.SetActive(true);
                    values[boardIndex].gameObject.SetActive(true);
                    ranks[boardIndex].text = entry.m_nGlobalRank.ToString();
                    users[boardIndex].text = Steamworks.SteamFriends.GetFriendPersonaName(entry.m_steamIDUser);
                    values[boardIndex].text = entry.m_nScore.ToString();
                    fillCount += 1;
                }
                // Hide rows after the last around-user entry; with fillCount 9, rows 9 and 10 are
                // hidden.
                if (fillCount < 11){
                    for (int boardIndex = fillCount; boardIndex < 11; boardIndex++){
                        ranks[boardIndex].gameObject.SetActive(false);
                        users[boardIndex].gameObject.SetActive(false);
                        values[boardIndex].gameObject.SetActive(false);
                    }
                }
            }else{
                // No around-user data: rows 5 through 10 stay hidden, leaving only the top rows.
                for (int boardIndex = 5; boardIndex < 11; boardIndex++){
                    ranks[boardIndex].gameObject.SetActive(false);
                    users[boardIndex].gameObject.SetActive(false);
                    values[boardIndex].gameObject.SetActive(false);
                }
            }
        }
        
        // Swap the loading message for the boards only after every row has been set.
        loadMessage.SetActive(false);
        boards.SetActive(true);
    }

    /// <summary>
    /// Plays the click sound and clears the animator's open flag; currentBoard and currentType keep
    /// their values for the next opening.
    /// </summary>
    public void CloseLeaderboards(){
        AudioController.Play("UIClick");
        this.canvasAnimator.SetBool("open", false);
    }
    /// <summary>
    /// Any type other than FRIENDS becomes FRIENDS, and FRIENDS becomes GLOBAL. The label is
    /// updated and the current board is reloaded with the new type.
    /// </summary>
    public void NextType()
    {
        if (currentType == TYPE.FRIENDS){
            currentType = TYPE.GLOBAL;
            boardType.text = I2.Loc.LocalizationManager.GetTranslation("Global");
        } else{
            currentType = TYPE.FRIENDS;
            boardType.text = I2.Loc.LocalizationManager.GetTranslation("Friends");
        }
        AudioController.Play("UIClick");
        boards.SetActive(false);
        loadMessage.SetActive(true);
        StartCoroutine(ShowBoard(currentBoard, currentType));
    }
    /// <summary>
    /// Steps forward through Campaign, Sandbox, Arcade, then the province boards M_0 to M_25 and
    /// M_27, and reloads. From M_27 it wraps to M_0, not to Campaign.
    /// </summary>
    public void NextBoard()
    {
        switch (currentBoard)
        {
            case BOARD.CAMPAIGN:
                this.currentBoard = BOARD.SANDBOX;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Sandbox");
                break;
            case BOARD.SANDBOX:
                this.currentBoard = BOARD.ARCADE;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Arcade");
                break;
            case BOARD.ARCADE:
                this.currentBoard = BOARD.M_0;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[0]);
                break;
            // Each province case moves to M_(n+1) and labels it with provinceNames[n+1].
            case BOARD.M_0:
                this.currentBoard = BOARD.M_1;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[1]);
                break;
            case BOARD.M_1:
                this.currentBoard = BOARD.M_2;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[2]);
                break;
            case BOARD.M_2:
                this.currentBoard = BOARD.M_3;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[3]);
                break;
            case BOARD.M_3:
                this.currentBoard = BOARD.M_4;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[4]);
                break;
            case BOARD.M_4:
                this.currentBoard = BOARD.M_5;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[5]);
                break;
            case BOARD.M_5:
                this.currentBoard = BOARD.M_6;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[6]);
                break;
            case BOARD.M_6:
                this.currentBoard = BOARD.M_7;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[7]);
                break;
            case BOARD.M_7:
                this.currentBoard = BOARD.M_8;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[8]);
                break;
            case BOARD.M_8:
                this.currentBoard = BOARD.M_9;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[9]);
                break;
            case BOARD.M_9:
                this.currentBoard = BOARD.M_10;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[10]);
                break;
            case BOARD.M_10:
                this.currentBoard = BOARD.M_11;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[11]);
                break;
            case BOARD.M_11:
                this.currentBoard = BOARD.M_12;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[12]);
                break;
            case BOARD.M_12:
                this.currentBoard = BOARD.M_13;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[13]);
                break;
            case BOARD.M_13:
                this.currentBoard = BOARD.M_14;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[14]);
                break;
            case BOARD.M_14:
                this.currentBoard = BOARD.M_15;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[15]);
                break;
            case BOARD.M_15:
                this.currentBoard = BOARD.M_16;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[16]);
                break;
            case BOARD.M_16:
                this.currentBoard = BOARD.M_17;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[17]);
                break;
            case BOARD.M_17:
                this.currentBoard = BOARD.M_18;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[18]);
                break;
            case BOARD.M_18:
                this.currentBoard = BOARD.M_19;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[19]);
                break;
            case BOARD.M_19:
                this.currentBoard = BOARD.M_20;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[20]);
                break;
            case BOARD.M_20:
                this.currentBoard = BOARD.M_21;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[21]);
                break;
            case BOARD.M_21:
                this.currentBoard = BOARD.M_22;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[22]);
                break;
            case BOARD.M_22:
                this.currentBoard = BOARD.M_23;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[23]);
                break;
            case BOARD.M_23:
                this.currentBoard = BOARD.M_24;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[24]);
                break;
            case BOARD.M_24:
                this.currentBoard = BOARD.M_25;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[25]);
                break;
            case BOARD.M_25:
                // M_25 jumps straight to M_27, so provinceNames[26] is passed over.
                this.currentBoard = BOARD.M_27;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[27]);
                break;
            case BOARD.M_27:
                // Wraps within the province boards rather than back to Campaign.
                this.currentBoard = BOARD.M_0;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[0]);
                break;



            // A board without a case keeps its value, but the code below still reloads it.
            default:
                break;
        }
        // Every call ends with the same reload: click sound, hide the boards, show loading, then a
        // fresh ShowBoard run.
        AudioController.Play("UIClick");
        boards.SetActive(false);
        loadMessage.SetActive(true);
        StartCoroutine(ShowBoard(currentBoard, currentType));
    }
    /// <summary>
    /// Reverse of NextBoard over the same sequence, except that Campaign wraps back to M_27.
    /// </summary>
    public void PrevBoard()
    {
        switch (currentBoard)
        {
            case BOARD.CAMPAIGN:
                // Campaign wraps backward to the last province board.
                this.currentBoard = BOARD.M_27;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[27]);
                break;
            case BOARD.SANDBOX:
                this.currentBoard = BOARD.CAMPAIGN;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Campaign");
                break;
            case BOARD.ARCADE:
                this.currentBoard = BOARD.SANDBOX;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Sandbox");
                break;
            case BOARD.M_0:
                // Stepping back out of the provinces returns to Arcade.
                this.currentBoard = BOARD.ARCADE;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation("Arcade");
                break;
            case BOARD.M_1:
                this.currentBoard = BOARD.M_0;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[0]);
                break;
            case BOARD.M_2:
                this.currentBoard = BOARD.M_1;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[1]);
                break;
            case BOARD.M_3:
                this.currentBoard = BOARD.M_2;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[2]);
                break;
            case BOARD.M_4:
                this.currentBoard = BOARD.M_3;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[3]);
                break;
            case BOARD.M_5:
                this.currentBoard = BOARD.M_4;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[4]);
                break;
            case BOARD.M_6:
                this.currentBoard = BOARD.M_5;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[5]);
                break;
            case BOARD.M_7:
                this.currentBoard = BOARD.M_6;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[6]);
                break;
            case BOARD.M_8:
                this.currentBoard = BOARD.M_7;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[7]);
                break;
            case BOARD.M_9:
                this.currentBoard = BOARD.M_8;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[8]);
                break;
            case BOARD.M_10:
                this.currentBoard = BOARD.M_9;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[9]);
                break;
            case BOARD.M_11:
                this.currentBoard = BOARD.M_10;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[10]);
                break;
            case BOARD.M_12:
                this.currentBoard = BOARD.M_11;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[11]);
                break;
            case BOARD.M_13:
                this.currentBoard = BOARD.M_12;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[12]);
                break;
            case BOARD.M_14:
                this.currentBoard = BOARD.M_13;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[13]);
                break;
            case BOARD.M_15:
                this.currentBoard = BOARD.M_14;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[14]);
                break;
            case BOARD.M_16:
                this.currentBoard = BOARD.M_15;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[15]);
                break;
            case BOARD.M_17:
                this.currentBoard = BOARD.M_16;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[16]);
                break;
            case BOARD.M_18:
                this.currentBoard = BOARD.M_17;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[17]);
                break;
            case BOARD.M_19:
                this.currentBoard = BOARD.M_18;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[18]);
                break;
            case BOARD.M_20:
                this.currentBoard = BOARD.M_19;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[19]);
                break;
            case BOARD.M_21:
                this.currentBoard = BOARD.M_20;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[20]);
                break;
            case BOARD.M_22:
                this.currentBoard = BOARD.M_21;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[21]);
                break;
            case BOARD.M_23:
                this.currentBoard = BOARD.M_22;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[22]);
                break;
            case BOARD.M_24:
                this.currentBoard = BOARD.M_23;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[23]);
                break;
            case BOARD.M_25:
                this.currentBoard = BOARD.M_24;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[24]);
                break;
            case BOARD.M_27:
                // M_27 steps back to M_25, matching the forward skip over index 26.
                this.currentBoard = BOARD.M_25;
                this.boardValue.text = I2.Loc.LocalizationManager.GetTranslation(provinceNames[25]);
                break;



            // Boards without a case are reloaded unchanged.
            default:
                break;
        }
        AudioController.Play("UIClick");
        boards.SetActive(false);
        loadMessage.SetActive(true);
        StartCoroutine(ShowBoard(currentBoard, currentType));
    }

}
