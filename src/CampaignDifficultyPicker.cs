/*
 * Runs the new-game flow for a save slot in two steps. OpenPanel records the sandbox flag and slot
 * and shows the difficulty panel. A difficulty button stores its value and opens the optional
 * challenges panel, where the riots toggle can be changed only in sandbox. The start button then
 * calls StartGame, which writes the difficulty, slot data and riot and tribute choices, saves, and
 * loads the main map scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using I2.Loc;

public class CampaignDifficultyPicker : MonoBehaviour
{
    /// <summary>
    /// Both flags start true and follow their toggles through the listeners added in Start.
    /// </summary>
    public bool riotsOn = true;
    public Toggle optionalRiots;
    public bool tributesOn = true;
    public Toggle optionalTributes;
    public Button diff0;
    public Button diff1;
    public Button diff2;
    public Button close;
    public Button startButton;
    public Button closeOptional;
    public AudioManager audioManager;
    public GameObject panel;
    public TextMeshProUGUI panelTitle;
    bool isSandbox;
    int slot;

    public GameObject optionalChallengesPanel;

    public GameObject riotsTextSandbox;
    public GameObject riotsTextCampaign;
    public Image tickerColor;

    /// <summary>
    /// Holds the difficulty picked in the first step; it is read when the start button is clicked.
    /// </summary>
    int storeDiff = 0;

    public void OnRiotsToggled(Toggle change) 
    {
            riotsOn = change.isOn;
            AudioController.Play("UIClick");
    }

    public void OnTributesToggled(Toggle change) 
    {
            tributesOn = change.isOn;
            AudioController.Play("UIClick");
    }

    public void CloseOptionalChallenges()
    {
        AudioController.Play("UIClick");
        optionalChallengesPanel.SetActive(false);
    }

    private void Start()
    {
        diff0.onClick.AddListener(() => ClickToStartGame(0));
        diff1.onClick.AddListener(() => ClickToStartGame(1));
        diff2.onClick.AddListener(() => ClickToStartGame(2));

        GameObject audioManagers = GameObject.FindGameObjectWithTag("AudioManager");
        audioManager = audioManagers.GetComponent<AudioManager>();
        close.onClick.AddListener(() => ClosePanel());
        optionalRiots.onValueChanged.AddListener((bool _) => OnRiotsToggled(optionalRiots));
        optionalTributes.onValueChanged.AddListener((bool _) => OnTributesToggled(optionalTributes));
        // The lambda reads storeDiff at click time, so after a click on diff2, StartGame receives
        // 2.
        startButton.onClick.AddListener(() => StartGame(storeDiff));
        closeOptional.onClick.AddListener(() => CloseOptionalChallenges());
    }

    public void OpenPanel(bool isSandbox, int slot)
    {
        this.isSandbox = isSandbox;
        this.slot = slot;
        // The title comes from GlobalGameManager._manager.isSandbox and stays as it was when that
        // manager is absent.
        if(GlobalGameManager._manager != null)
        {
            if (GlobalGameManager._manager.isSandbox)
            {
                panelTitle.text = LocalizationManager.GetTranslation("Sandbox");
            }
            else
            {
                panelTitle.text = LocalizationManager.GetTranslation("Campaign");
            }
        }
        panel.SetActive(true);
    }

    public void ClosePanel()
    {
        AudioController.Play("UIClick");
        panel.SetActive(false);
    }

    public void OpenOptions(bool isSandbox)
    {
        AudioController.Play("UIClick");
        optionalChallengesPanel.SetActive(true);
    }

    /// <summary>
    /// Only the riots controls differ by mode. In campaign the toggle is locked and its ticker
    /// greyed, so riotsOn keeps the value the toggle last reported.
    /// </summary>
    public void ClickToStartGame(int diff)
    {
        if (isSandbox)
        {
            storeDiff = diff;
            OpenOptions(isSandbox);
            riotsTextCampaign.SetActive(false);
            riotsTextSandbox.SetActive(true);
            optionalRiots.interactable = true;
            tickerColor.color = Color.black;
        }
        else
        {
            storeDiff = diff;
            OpenOptions(isSandbox);
            riotsTextCampaign.SetActive(true);
            riotsTextSandbox.SetActive(false);
            optionalRiots.interactable = false;
            tickerColor.color = new Color32(123,123,123,255);
        }
    }
    
    public void StartGame(int diff)
    {
        AudioController.StopMusic(1f);
        Difficulty.diff.chosenDifficulty = diff;
        Difficulty.diff.SelectDifficulty(diff);
        // SelectSlot must come first, because the following writes go to selectedSlot.
        SaveLoadManager._slm.SelectSlot(slot);
        SaveLoadManager._slm.selectedSlot.difficulty = diff;
        SaveLoadManager._slm.selectedSlot.hasData = true;
        SaveLoadManager._slm.selectedSlot.isSandbox = isSandbox;        
        // If reading the current time throws, the slot is flagged with hasDateIssues and the start
        // still goes ahead.
        try
        {
            SaveLoadManager._slm.selectedSlot.startToPlay = System.DateTime.Now;
        }
        catch (System.Exception e)
        {
            SaveLoadManager._slm.selectedSlot.hasDateIssues = true;
            Debug.Log(e);
        }
        GlobalGameManager._manager.hasRiots = riotsOn;
        GlobalGameManager._manager.hasTributes = tributesOn;
        SaveLoadManager._slm.selectedSlot.riotsActive = riotsOn;
        SaveLoadManager._slm.selectedSlot.tributesActive = tributesOn;
        // SaveSavesManager writes all the slot changes before the main map scene is loaded.
        SaveLoadManager._slm.SaveSavesManager();
        AudioController.Play("UIClick");
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Starting new campaign");
        }

        ScenesManager._sm.Load("03_MainMap", 1f);
    }
}
