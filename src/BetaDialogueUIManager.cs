/*
 * Runs a two-sided conversation screen. A dialogue is read from an XML resource into a Dialogue of
 * numbered entries, then shown one entry at a time, with the speaker's portrait on the left or
 * right panel. OpenDialogue loads the dialogue and draws the first entry. NextEntry draws each
 * later entry and swaps sides whenever the speaker changes, while Update feeds clicks, Return and
 * number keys into NextEntry or PickOption. Picking an option gathers its consequences into flags
 * and lists, moves to the chosen entry, then applies and reports the gathered effects and clears
 * them. CloseDialogue hides the panels and loads the battle map scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Xml;
using System;
using TMPro;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene component reached through the static _manager. Its public fields are UI references plus
/// per-dialogue state that the methods below read and overwrite, so opening a new dialogue replaces
/// the state of the one before it.
/// </summary>
public class BetaDialogueUIManager : MonoBehaviour
{

    /// <summary>
    /// Claimed by the first instance to wake. Any later instance destroys itself, so other scripts
    /// reach the live manager through this field.
    /// </summary>
    public static BetaDialogueUIManager _manager;

    /// <summary>
    /// Root object of the whole dialogue UI. Start and CloseDialogue hide it; OpenDialogue and
    /// ShowDialog show it.
    /// </summary>
    public GameObject content;
    /// <summary>
    /// OpenDialogue stores the mode passed in. Mode 1 can open the battle results panel, and mode 3
    /// makes PickOption register event prevention through CheckAction.
    /// </summary>
    public int dialogueMode; // 0: any mode, 1: battle result, 2: rest result, 3: rebellious event try, 4: rebellious event happened action result.

    /// <summary>
    /// Province whose stats CheckIfChangeStats edits. Nothing in this class assigns it, so it must
    /// be set before an option with province stat consequences is picked.
    /// </summary>
    public int provinceID;
    public string dialogName;

    /// <summary>
    /// Target entry for the next click or Return on a linear entry. NextEntry copies it from the
    /// shown entry's next value, and Update passes it back to NextEntry.
    /// </summary>
    public int next;
    /// <summary>
    /// Gates all dialogue input in Update. CloseDialogue clears it, so once the dialogue is closed
    /// no further clicks or keys are acted on.
    /// </summary>
    public bool dialogueOpen;
    /// <summary>
    /// Raised when the entry now on screen has next -1. That entry is still shown, and the
    /// following NextEntry call closes the dialogue instead of drawing anything.
    /// </summary>
    public bool dialogueOver;


    //Dialogue update info.
    public List<DialogueEntry> dialogueEntries;
    /// <summary>
    /// The number given to the latest NextEntry call, used as the index into thisDialogue.entries.
    /// Update uses it to fetch the shown entry again when a number key picks an option.
    /// </summary>
    public int currentEntry;
    /// <summary>
    /// Position in dialogueEntries of the entry shown last. It starts at -1 and NextEntry
    /// increments it at the end of each call, so while a new entry is being added it still points
    /// at the previous one.
    /// </summary>
    public int currentEntryIndex;
    /// <summary>
    /// 0 puts the current speaker on the left panel and 1 on the right. It starts at the dialogue's
    /// startingSide and flips each time the speaker changes.
    /// </summary>
    public int currentSide;
    /// <summary>
    /// Dialogue built by LoadDialogue for the conversation now open; NextEntry and Update read
    /// entries from it.
    /// </summary>
    public Dialogue thisDialogue;
    public DialogueEntry current;
    public DialogueEntry previous;

    /// <summary>
    /// Copied from the dialogue's own skippable flag. When true, the skip control is shown and
    /// Update closes the dialogue on Escape.
    /// </summary>
    public bool skippable;
    public GameObject skipDialog;

    //Left UI objects.
    public Canvas leftCanvas;
    /// <summary>
    /// The Animator bools "in" and "speaking" slide the portrait in and mark the active speaker;
    /// OpenDialogue, NextEntry and CloseDialogue set them.
    /// </summary>
    public Animator leftAnimator;
    public Image speakerLeft;
    public TextMeshProUGUI leftMain;
    public TextMeshProUGUI leftOpt1;
    public TextMeshProUGUI leftOpt2;
    public TextMeshProUGUI leftOpt3;
    public TextMeshProUGUI leftOpt4;
    /// <summary>
    /// NextEntry sets the content panel's height from the measured text and compares it with the
    /// mask's height to decide whether the scrollbar and scroll hint appear.
    /// </summary>
    public RectTransform leftMaskPanel;
    public RectTransform leftContentPanel;
    public Scrollbar leftBar;
    public TextMeshProUGUI leftScrollForMore;
    public TextMeshProUGUI leftClickForNext;

    //Right UI Objects.
    public Canvas rightCanvas;
    /// <summary>
    /// Right-panel counterparts of the left fields above, driven the same way when currentSide is
    /// 1.
    /// </summary>
    public Animator rightAnimator;
    public Image speakerRight;
    public TextMeshProUGUI rightMain;
    public TextMeshProUGUI rightOpt1;
    public TextMeshProUGUI rightOpt2;
    public TextMeshProUGUI rightOpt3;
    public TextMeshProUGUI rightOpt4;
    public RectTransform rightMaskPanel;
    public RectTransform rightContentPanel;
    public Scrollbar rightBar;
    public TextMeshProUGUI rightScrollForMore;
    public TextMeshProUGUI rightClickForNext;

    /// <summary>
    /// True while the shown entry offers options. Update then reads number keys instead of clicks
    /// and Return.
    /// </summary>
    public bool multipleChoice;
    /// <summary>
    /// Entry numbers reached by options 1 to 4 of the last choice entry drawn. Update ignores a
    /// number key whose stored value is -1.
    /// </summary>
    public int opt1Next;
    public int opt2Next;
    public int opt3Next;
    public int opt4Next;

    //General variables.
    public RebelliousEvent rebEv;
    /// <summary>
    /// Event id that CheckAction hands to AddEventPrevention.
    /// </summary>
    public int rebEvID;
    /// <summary>
    /// Province whose name replaces *§* in prediction text and which receives the event prevention.
    /// </summary>
    public int rebEvProvince;
    /// <summary>
    /// Key into an entry's conditionalFixedEntry that chooses which text variant of a prediction
    /// entry is shown.
    /// </summary>
    public int detectionState;

    //Battle results. For speed purposes it is there and only opened, closed, and updated when needed.
    public BattleResultsUI battleResults;
    /// <summary>
    /// Mirrors dialogueOpen: set in OpenDialogue and cleared in CloseDialogue.
    /// </summary>
    public bool isDialogOpen;

    /// <summary>
    /// Holds the XML document most recently parsed by LoadDialogue.
    /// </summary>
    XmlDocument dialogueDiagram;

    //Action to do after the dialogue is closed.
    public bool takeAction;
    public bool takeEmpathyAction;
    public bool takeTacticsAction;
    public bool takeLeadershipAction;
    public bool takeBattleAction;
    public bool takeNoAction;

    /// <summary>
    /// Raised by ChoiceConsequences when an option carries the matching consequence. CheckTutorial
    /// and CheckPlunder lower their own flag after acting, and takeTutorial and plunderProvince
    /// hold the yes or no value.
    /// </summary>
    bool isTutorialChoice;
    bool takeTutorial;
    bool isPlunderChoice;
    bool plunderProvince;
    bool isIncreaseStats;
    bool isChangeRelations;
    bool isChangeProvinceStat;

    //TEXT SPECIAL CHARACTERS
    // *§* = #name of the province.
    // *@* = (tomorrow night) 


    private void Awake()
    {
        // Singleton guard. The first instance claims _manager, and any other instance that wakes
        // later destroys its whole GameObject, so one manager handles dialogues.
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        // The UI stays hidden until OpenDialogue. The three consequence lists are created here
        // because ChoiceConsequences adds to them and PickOption clears them, and both need the
        // lists to exist.
        content.SetActive(false);
        statsToIncrease = new List<KeyValuePair<string, int>>();
        relationsToChange = new List<KeyValuePair<string, int>>();
        statsToChange = new List<KeyValuePair<string, int>>();
    }

    #region Scene loading for battles.
    /// <summary>
    /// Coroutine that saves the camera state, yields once, shows a loading screen when a
    /// LoadingScreensManager exists, then asks ScenesManager to load the battle map and stops the
    /// tactical map audio.
    /// </summary>
    public IEnumerator LaunchBattle()
    {
        GameDataManager._gm.StoreCameraData();
        yield return new WaitForSeconds(0f);
        if(LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Loading riot in Kalamheir");
        }
        ScenesManager._sm.Load("04_BattleMap", 2f);
        TacticalMapManager.tmm.audioManager.ExitAnyPlayMode();
    }
    #endregion

    #region Create dialogues.
    /// <summary>
    /// Reads Resources/TacticalMap/DataFiles/Dialogues/&lt;name&gt; as text and builds a Dialogue
    /// from the children of the document's first node: speakers, skippable, startingSide and
    /// entries. Unknown element names are ignored. A missing asset leaves the cast null, so the
    /// .text read throws. A malformed number or boolean makes Parse throw, which stops the whole
    /// load.
    /// </summary>
    public Dialogue LoadDialogue(string dialogue)
    {
        TextAsset diagramAsset = (TextAsset)Resources.Load("TacticalMap/DataFiles/Dialogues/" + dialogue);
        dialogueDiagram = new XmlDocument();
        dialogueDiagram.LoadXml(diagramAsset.text);
        XmlNodeList dialoguePropierties = dialogueDiagram.FirstChild.ChildNodes;
        Dialogue newDialogue = new Dialogue();
        foreach (XmlNode element in dialoguePropierties)
        {
            switch (element.Name)
            {
                case "speakers":
                    // Speakers are a comma-separated list keyed by position, so "X,Y" gives key 0
                    // to X and key 1 to Y. Spaces around the commas stay part of the names.
                    string[] speaker1 = element.InnerText.Split(',');
                    int i = 0;
                    foreach (string speaker in speaker1)
                    {
                        newDialogue.speakers.Add(i, speaker);
                        i++;
                    }
                    break;
                case "skippable":
                    // bool.Parse accepts true or false in any letter case and throws on anything
                    // else.
                    newDialogue.skippable = bool.Parse(element.InnerText);
                    break;
                case "startingSide":
                    newDialogue.startingSide = Int32.Parse(element.InnerText);
                    break;
                case "entries":
                    // Each child of the entries element becomes one DialogueEntry. It is added in
                    // file order, paired with its id attribute as the key.
                    foreach (XmlNode entry in element.ChildNodes)
                    {
                        DialogueEntry newEntry = new DialogueEntry();

                        foreach (XmlAttribute entryProperty in entry.Attributes)
                        {
                            switch (entryProperty.Name)
                            {
                                case "id":
                                    newEntry.ID = Int32.Parse(entryProperty.Value);
                                    break;
                                case "bound":
                                    // A bound is two integers joined by a hyphen, so "3-7" gives
                                    // the pair (3, 7). A value with no hyphen leaves limits with
                                    // one element, and reading the second element throws.
                                    string[] limits = (entryProperty.Value.Split('-'));
                                    newEntry.boundSource = new KeyValuePair<int, int>(Int32.Parse(limits[0]), Int32.Parse(limits[1]));
                                    break;
                            }
                        }
                        
                        foreach (XmlNode entryInfo in entry.ChildNodes)
                        {
                            switch (entryInfo.Name)
                            {
                                case "speaker":
                                    newEntry.speaker = entryInfo.InnerText;
                                    break;
                                case "attitude":
                                    newEntry.attitude = entryInfo.InnerText;
                                    break;
                                case "next":
                                    newEntry.next = Int32.Parse(entryInfo.InnerText);
                                    break;
                                // An entry element that has a full attribute is one text variant
                                // of a prediction entry, stored under its full number and later
                                // chosen by detectionState. Without that attribute, the text
                                // becomes the entry's single fixed text. In both cases a backslash
                                // followed by n in the XML text becomes a real line break.
                                case "entry":
                                    XmlAttributeCollection properties = entryInfo.Attributes;
                                    bool isFull = false;
                                    int fullID = -1;
                                    foreach (XmlAttribute property in properties)
                                    {
                                        switch (property.Name)
                                        {
                                            case "full":
                                                isFull = true;
                                                fullID = Int32.Parse(property.Value);
                                                break;
                                        }
                                    }
                                    if (isFull)
                                    {
                                        // An entry with several full variants ends with
                                        // predictionLevel holding the number of the last variant
                                        // read.
                                        newEntry.prediction = true;
                                        newEntry.predictionLevel = fullID;
                                        newEntry.conditionalFixedEntry.Add(fullID,entryInfo.InnerText.Replace("\\n","\n"));
                                    }
                                    else
                                    {
                                        newEntry.fixedEntry = entryInfo.InnerText.Replace("\\n", "\n");
                                    }
                                    break;
                                // Each opt element is one choice. Its attributes are read in file
                                // order and tempID starts at 0, so id must come first; otherwise
                                // next, action and consequence attributes read before it are filed
                                // under choice 0. Any attribute other than id, next and action is
                                // read as a consequence name with an integer amount, so
                                // happiness="-5" becomes (happiness, -5) for that choice.
                                case "opt":
                                    newEntry.multiChoice = true;
                                    XmlAttributeCollection options = entryInfo.Attributes;
                                    int tempID = 0;

                                    foreach (XmlAttribute option in options)
                                    {
                                        switch (option.Name)
                                        {
                                            case "id":
                                                tempID = Int32.Parse(option.Value);
                                                break;
                                            case "next":
                                                newEntry.nextForChoices.Add(tempID, Int32.Parse(option.Value));
                                                break;
                                            case "action":
                                                // The pair's key is always the literal "action"; its
                                                // value is the action name that ActionConsequences
                                                // switches on.
                                                newEntry.AddActionType(tempID, new KeyValuePair<string, string>(option.Name, option.Value));
                                                break;
                                            default:
                                                newEntry.AddChoiceConsequence(tempID, new KeyValuePair<string, int>(option.Name, Int32.Parse(option.Value)));
                                                break;
                                        }
                                        
                                    }
                                    // The choice text is stored with its id. NextEntry uses that
                                    // id, 1 to 4, to pick which option button shows the text.
                                    newEntry.possibleChoices.Add(new KeyValuePair<string, int>(entryInfo.InnerText.Replace("\\n", "\n"), tempID));
                                    break;
                            }
                        }
                        newDialogue.entries.Add(new KeyValuePair<int, DialogueEntry>(newEntry.ID, newEntry));
                    }
                    break;
            }
        }
        return newDialogue;
    }
    #endregion

    #region Dialogue start.
    /// <summary>
    /// Resets the per-dialogue state, loads the named dialogue, sets up the skip control and the
    /// starting panel, then draws entry 0 through NextEntry. It must run before any NextEntry or
    /// PickOption call, since both read thisDialogue and dialogueEntries.
    /// </summary>
    public void OpenDialogue(string dialogueName, int mode)
    {
        content.SetActive(true);
        isDialogOpen = true;
        dialogName = dialogueName;
        // With a fresh history list, the first NextEntry has no previous entry to compare with and
        // keeps startingSide.
        dialogueEntries = new List<DialogueEntry>();

        thisDialogue = LoadDialogue(dialogueName);
        currentSide = thisDialogue.startingSide;

        dialogueMode = mode;
        if (thisDialogue.skippable)
        {
            skippable = true;
            skipDialog.SetActive(true);
        }
        else
        {
            skippable = false;
            skipDialog.SetActive(false);
        }
        // In battle-result mode, the results panel opens for the current battle unless that battle
        // was a riot.
        if (dialogueMode == 1)
        {
            if (!GameDataManager._gm.CurrentBattle().riot)
            {
                battleResults.OpenResultsPanel(GameDataManager._gm.CurrentBattle());
            }
        }
        // Slides in the starting side's portrait and puts its canvas above the other. A
        // startingSide other than 0 or 1 matches neither case and leaves both panels as they were.
        switch (currentSide)
        {
            case 0:
                leftAnimator.SetBool("speaking", true);
                leftAnimator.SetBool("in", true);
                leftCanvas.sortingOrder = 1;
                rightCanvas.sortingOrder = 0;
                break;
            case 1:
                rightAnimator.SetBool("in", true);
                rightAnimator.SetBool("speaking", true);
                leftCanvas.sortingOrder = 0;
                rightCanvas.sortingOrder = 1;
                break;
        }
        dialogueOpen = true;
        dialogueOver = false;
        // Set to -1 so that NextEntry's increment leaves it at 0, the index of the first entry in
        // dialogueEntries.
        currentEntryIndex = -1;
        NextEntry(0);
    }
    #endregion

    /// <summary>
    /// Slides both portraits out, stops dialogue input, hides the skip control, switches the audio
    /// to the riot ambience and loads the battle map scene by name. Unity completes LoadScene on a
    /// later frame, so the content.SetActive(false) after it still runs in this call.
    /// </summary>
    public void CloseDialogue()
    {
        leftAnimator.SetBool("in", false);
        leftAnimator.SetBool("speaking", false);
        rightAnimator.SetBool("in", false);
        rightAnimator.SetBool("speaking", false);
        dialogueOpen = false;
        skipDialog.SetActive(false);
        isDialogOpen = false;

        BetaStarter._starter.audioManager.ExitAnyPlayMode();
        AudioController.Play("RiotAmbient");
        SceneManager.LoadScene("04_BattleMap");

        content.SetActive(false);
    }

    /// <summary>
    /// Shows or hides the UI without touching the dialogue state. A hidden dialogue keeps
    /// dialogueOpen and still takes input in Update.
    /// </summary>
    public void ShowDialog(bool value)
    {
        content.SetActive(value);
    }
    #region Dialogue soft-flow.
    /// <summary>
    /// Draws the entry at position entry of thisDialogue.entries on the current speaker's side, or
    /// closes the dialogue if the entry on screen ended it. It lays out the text and options, sizes
    /// the scroll content, and leaves next or the option targets set for Update. For example, with
    /// startingSide 0 and speakers X, X, Y, X, the entries appear left, left, right, left.
    /// </summary>
    public void NextEntry(int entry)
    {
        currentEntry = entry;
        // dialogueOver was raised by the entry now on screen, so this call, made by the click or
        // choice after it, closes the dialogue instead of drawing.
        if (dialogueOver)
        {
            CloseDialogue();
        }
        else
        {
            // The number is used as the index into thisDialogue.entries, and the pair's Value is
            // the entry. The id kept in the pair's key plays no part in this lookup.
            var cuE = thisDialogue.entries[currentEntry];
            DialogueEntry de = cuE.Value;
            dialogueEntries.Add(de);
            // The last entry is still drawn in full below; the close waits for the next call.
            if (de.next == -1)
            {
                dialogueOver = true;
            }
            // Sides flip only when the speaker differs from the previous entry, which
            // currentEntryIndex still points at here. A speaker can therefore return on the other
            // panel: speakers X, Y, Z, X appear left, right, left, right.
            if (dialogueEntries.Count > 1)
            {
                if (de.speaker != dialogueEntries[currentEntryIndex].speaker)
                {
                    if (currentSide == 0 )
                    {
                        currentSide = 1;
                    }
                    else
                    {
                        currentSide = 0;
                    }
                }
            }
            float totalAmount = 0;
            // Both cases do the same work for their own panel: quiet the other side, disable its
            // option buttons, raise this canvas, set the portrait and text, lay out the options
            // and size the scroll area.
            switch (currentSide)
            {
                case 0:
                    rightAnimator.SetBool("speaking", false);
                    // The other panel's option buttons are disabled so choices left there from an
                    // earlier entry cannot be clicked while that panel sits behind.
                    rightOpt1.GetComponent<Button>().enabled = false;
                    rightOpt2.GetComponent<Button>().enabled = false;
                    rightOpt3.GetComponent<Button>().enabled = false;
                    rightOpt4.GetComponent<Button>().enabled = false;
                    leftCanvas.sortingOrder = 1;
                    rightCanvas.sortingOrder = 0;
                    // The portrait is loaded by speaker name from Resources/Characters. A missing
                    // sprite leaves the image without one.
                    speakerLeft.sprite = Resources.Load<Sprite>("Characters/" + de.speaker );
                    // Each new entry starts scrolled to the top.
                    leftContentPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
                    // Prediction entries pick their text by detectionState and fill placeholders.
                    // *§* becomes the name of rebEvProvince. *@* becomes tomorrow when IsDay is
                    // false and tonight when it is true. *#* becomes a phrase for
                    // rebEv.seriousness 0 to 3. *+* becomes the event name and *¤* its effects
                    // description. A seriousness outside 0 to 3 leaves *#* in the text.
                    if (de.prediction)
                    {
                        string x = de.conditionalFixedEntry[detectionState];
                        x = x.Replace("*§*", ProvinceAccess.pa.GetName(rebEvProvince));
                        if (!GameDataManager._gm.IsDay())
                        {
                            x = x.Replace("*@*", "tomorrow");
                        }
                        else
                        {
                            x = x.Replace("*@*", "tonight");
                        }
                        switch (rebEv.seriousness)
                        {
                            case 0:
                                x = x.Replace("*#*", "something not so serious");
                                break;
                            case 1:
                                x = x.Replace("*#*", "something quite serious");
                                break;
                            case 2:
                                x = x.Replace("*#*", "extremely serious");
                                break;
                            case 3:
                                x = x.Replace("*#*", "catastrophic");
                                break;
                        }
                        x = x.Replace("*+*", rebEv.name);
                        x = x.Replace("*¤*", rebEv.effectsDescription);
                        leftMain.text = x;
                    }
                    else
                    {
                        leftMain.text = de.fixedEntry;
                    }
                    // The main text's height is its distance from the top plus its preferred
                    // height; text at y -20 with a preferred height of 180 measures 200.
                    totalAmount = -leftMain.rectTransform.anchoredPosition.y + leftMain.preferredHeight;
                    if (de.multiChoice)
                    {
                        leftOpt1.gameObject.SetActive(false);
                        leftOpt2.gameObject.SetActive(false);
                        leftOpt3.gameObject.SetActive(false);
                        leftOpt4.gameObject.SetActive(false);
                        // Options are placed by their id, not by list order, and ids outside 1 to
                        // 4 are not shown. Each button's old listeners are removed before the new
                        // one is added, so a click fires only this entry's PickOption.
                        foreach (KeyValuePair<string,int> choice in de.possibleChoices)
                        {
                            switch (choice.Value)
                            {
                                case 1:
                                    leftOpt1.gameObject.SetActive(true);
                                    leftOpt1.GetComponent<Button>().enabled = true;
                                    leftOpt1.text = choice.Key;
                                    leftOpt1.GetComponent<Button>().onClick.RemoveAllListeners();
                                    // The lambda captures this entry, so a click applies the
                                    // option to the entry that drew it.
                                    leftOpt1.GetComponent<Button>().onClick.AddListener(() => PickOption(1, de));
                                    opt1Next = de.nextForChoices[1];
                                    totalAmount += -leftOpt1.rectTransform.anchoredPosition.y + leftOpt1.preferredHeight;
                                    break;
                                case 2:
                                    leftOpt2.gameObject.SetActive(true);
                                    leftOpt2.GetComponent<Button>().enabled = true;
                                    leftOpt2.text = choice.Key;
                                    leftOpt2.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt2.GetComponent<Button>().onClick.AddListener(() => PickOption(2, de));
                                    opt2Next = de.nextForChoices[2];
                                    // Each later option is placed 15 units below the bottom of the
                                    // one above it. With option 1 at y -120 and height 30, option
                                    // 2 goes to y -(120 + 30 + 15) = -165. Because this reads the
                                    // option above, options listed in id order get positions based
                                    // on that option's current text.
                                    leftOpt2.rectTransform.anchoredPosition = new Vector2(leftOpt2.rectTransform.anchoredPosition.x, -(-leftOpt1.rectTransform.anchoredPosition.y + leftOpt1.preferredHeight + 15));
                                    // Options after the first add their preferred height plus 20
                                    // to the content height, rather than their position.
                                    totalAmount += 20 + leftOpt2.preferredHeight;
                                    break;
                                case 3:
                                    leftOpt3.gameObject.SetActive(true);
                                    leftOpt3.GetComponent<Button>().enabled = true;
                                    leftOpt3.text = choice.Key;
                                    leftOpt3.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt3.GetComponent<Button>().onClick.AddListener(() => PickOption(3, de));
                                    opt3Next = de.nextForChoices[3];
                                    leftOpt3.rectTransform.anchoredPosition = new Vector2(leftOpt3.rectTransform.anchoredPosition.x, -(-leftOpt2.rectTransform.anchoredPosition.y + leftOpt2.preferredHeight + 15));
                                    totalAmount += 20 + leftOpt3.preferredHeight;
                                    break;
                                case 4:
                                    leftOpt4.gameObject.SetActive(true);
                                    leftOpt4.GetComponent<Button>().enabled = true;
                                    leftOpt4.text = choice.Key;
                                    leftOpt4.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt4.GetComponent<Button>().onClick.AddListener(() => PickOption(4, de));
                                    opt4Next = de.nextForChoices[4];
                                    leftOpt4.rectTransform.anchoredPosition = new Vector2(leftOpt4.rectTransform.anchoredPosition.x, -(-leftOpt3.rectTransform.anchoredPosition.y + leftOpt3.preferredHeight + 15));
                                    totalAmount += 20 + leftOpt4.preferredHeight;
                                    break;
                            }
                        }
                        // The content panel takes the measured height. If it fits the mask, say
                        // 300 in a 400-high mask, the scrollbar and scroll hint are hidden;
                        // otherwise both are shown.
                        leftContentPanel.sizeDelta = new Vector2(leftContentPanel.sizeDelta.x, totalAmount);
                        if (totalAmount <= leftMaskPanel.sizeDelta.y)
                        {
                            leftBar.gameObject.SetActive(false);
                            leftScrollForMore.gameObject.SetActive(false);
                        }
                        else
                        {
                            leftBar.gameObject.SetActive(true);
                            leftScrollForMore.gameObject.SetActive(true);
                        }

                        // A choice entry shows no click-for-next hint, because Update then waits
                        // for a number key or an option button instead.
                        leftClickForNext.gameObject.SetActive(false);
                        multipleChoice = true;
                    }
                    else
                    {
                        // A linear entry hides every option and measures the main text alone.
                        // Update then advances to next on a left click or Return.
                        leftOpt1.gameObject.SetActive(false);
                        leftOpt2.gameObject.SetActive(false);
                        leftOpt3.gameObject.SetActive(false);
                        leftOpt4.gameObject.SetActive(false);
                        totalAmount = -leftMain.rectTransform.anchoredPosition.y + leftMain.preferredHeight;

                        leftContentPanel.sizeDelta = new Vector2(leftContentPanel.sizeDelta.x, totalAmount);
                        if (totalAmount <= leftMaskPanel.sizeDelta.y)
                        {
                            leftBar.gameObject.SetActive(false);
                            leftScrollForMore.gameObject.SetActive(false);
                        }
                        else
                        {
                            leftBar.gameObject.SetActive(true);
                            leftScrollForMore.gameObject.SetActive(true);
                        }
                        leftClickForNext.gameObject.SetActive(true);
                        multipleChoice = false;
                        next = de.next;
                    }
                    // The portrait is animated in and set to speaking only after its content is
                    // ready.
                    leftAnimator.SetBool("speaking", true);
                    leftAnimator.SetBool("in", true);
                    break;
                // Right-panel counterpart of the left case, with the canvases, buttons and
                // animators swapped.
                case 1:
                    leftAnimator.SetBool("speaking", false);
                    leftOpt1.GetComponent<Button>().enabled = false;
                    leftOpt2.GetComponent<Button>().enabled = false;
                    leftOpt3.GetComponent<Button>().enabled = false;
                    leftOpt4.GetComponent<Button>().enabled = false;
                    leftCanvas.sortingOrder = 0;
                    rightCanvas.sortingOrder = 1;
                    speakerRight.sprite = Resources.Load<Sprite>("Characters/" + de.speaker );
                    rightContentPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
                    if (de.prediction)
                    {
                        string x = de.conditionalFixedEntry[detectionState];
                        x = x.Replace("*§*", ProvinceAccess.pa.GetName(rebEvProvince));
                        if (!GameDataManager._gm.IsDay())
                        {
                            x = x.Replace("*@*", "tomorrow");
                        }
                        else
                        {
                            x = x.Replace("*@*", "tonight");
                        }
                        switch (rebEv.seriousness)
                        {
                            case 0:
                                x = x.Replace("*#*", "something not so serious");
                                break;
                            case 1:
                                x = x.Replace("*#*", "something quite serious");
                                break;
                            case 2:
                                x = x.Replace("*#*", "extremely serious");
                                break;
                            case 3:
                                x = x.Replace("*#*", "catastrophic");
                                break;
                        }
                        x = x.Replace("*+*", rebEv.name);
                        x = x.Replace("¤", rebEv.effectsDescription);
                        rightMain.text = x;
                    }
                    else
                    {
                        rightMain.text = de.fixedEntry;
                    }
                    totalAmount = -rightMain.rectTransform.anchoredPosition.y + rightMain.preferredHeight;
                    if (de.multiChoice)
                    {
                        rightOpt1.gameObject.SetActive(false);
                        rightOpt2.gameObject.SetActive(false);
                        rightOpt3.gameObject.SetActive(false);
                        rightOpt4.gameObject.SetActive(false);
                        foreach (KeyValuePair<string, int> choice in de.possibleChoices)
                        {
                            switch (choice.Value)
                            {
                                case 1:
                                    rightOpt1.gameObject.SetActive(true);
                                    rightOpt1.GetComponent<Button>().enabled = true;
                                    rightOpt1.text = choice.Key;
                                    rightOpt1.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt1.GetComponent<Button>().onClick.AddListener(() => PickOption(1, de));
                                    opt1Next = de.nextForChoices[1];
                                    totalAmount += -rightOpt1.rectTransform.anchoredPosition.y + rightOpt1.preferredHeight;
                                    break;
                                case 2:
                                    rightOpt2.gameObject.SetActive(true);
                                    rightOpt2.GetComponent<Button>().enabled = true;
                                    rightOpt2.text = choice.Key;
                                    rightOpt2.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt2.GetComponent<Button>().onClick.AddListener(() => PickOption(2, de));
                                    opt2Next = de.nextForChoices[2];
                                    rightOpt2.rectTransform.anchoredPosition = new Vector2(rightOpt2.rectTransform.anchoredPosition.x, -(-rightOpt1.rectTransform.anchoredPosition.y + rightOpt1.preferredHeight + 15));
                                    totalAmount += 20 + rightOpt2.preferredHeight;
                                    break;
                                case 3:
                                    rightOpt3.gameObject.SetActive(true);
                                    rightOpt3.GetComponent<Button>().enabled = true;
                                    rightOpt3.text = choice.Key;
                                    rightOpt3.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt3.GetComponent<Button>().onClick.AddListener(() => PickOption(3, de));
                                    opt3Next = de.nextForChoices[3];
                                    rightOpt3.rectTransform.anchoredPosition = new Vector2(rightOpt3.rectTransform.anchoredPosition.x, -(-rightOpt2.rectTransform.anchoredPosition.y + rightOpt2.preferredHeight + 15));
                                    totalAmount += 20 + rightOpt3.preferredHeight;
                                    break;
                                case 4:
                                    rightOpt4.gameObject.SetActive(true);
                                    rightOpt4.GetComponent<Button>().enabled = true;
                                    rightOpt4.text = choice.Key;
                                    rightOpt4.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt4.GetComponent<Button>().onClick.AddListener(() => PickOption(4, de));
                                    opt4Next = de.nextForChoices[4];
                                    rightOpt4.rectTransform.anchoredPosition = new Vector2(rightOpt4.rectTransform.anchoredPosition.x, -(-rightOpt3.rectTransform.anchoredPosition.y + rightOpt3.preferredHeight + 15));
                                    totalAmount += 20 + rightOpt4.preferredHeight;
                                    break;
                            }
                        }
                        
                        rightContentPanel.sizeDelta = new Vector2(rightContentPanel.sizeDelta.x, totalAmount);
                        if (totalAmount <= rightMaskPanel.sizeDelta.y)
                        {
                            rightBar.gameObject.SetActive(false);
                            rightScrollForMore.gameObject.SetActive(false);
                        }
                        else
                        {
                            rightBar.gameObject.SetActive(true);
                            rightScrollForMore.gameObject.SetActive(true);
                        }
                        rightClickForNext.gameObject.SetActive(false);
                        multipleChoice = true;
                    }
                    else
                    {
                        rightOpt1.gameObject.SetActive(false);
                        rightOpt2.gameObject.SetActive(false);
                        rightOpt3.gameObject.SetActive(false);
                        rightOpt4.gameObject.SetActive(false);
                        totalAmount = -rightMain.rectTransform.anchoredPosition.y + rightMain.preferredHeight;

                        rightContentPanel.sizeDelta = new Vector2(rightContentPanel.sizeDelta.x, totalAmount);
                        if (totalAmount <= rightMaskPanel.sizeDelta.y)
                        {
                            rightBar.gameObject.SetActive(false);
                            rightScrollForMore.gameObject.SetActive(false);
                        }
                        else
                        {
                            rightBar.gameObject.SetActive(true);
                            rightScrollForMore.gameObject.SetActive(true);
                        }
                        rightClickForNext.gameObject.SetActive(true);
                        multipleChoice = false;
                        next = de.next;
                    }
                    rightAnimator.SetBool("speaking", true);
                    rightAnimator.SetBool("in", true);
                    break;
            }
        }
        currentEntryIndex++;
    }
    #endregion

    #region Dialogue events
    /// <summary>
    /// Handles one chosen option. Its consequences and actions are gathered first, then the
    /// dialogue moves to the option's target entry, then the gathered effects are applied and
    /// reported. A goTo consequence acts during gathering, so it closes the dialogue and starts
    /// another scene load before NextEntry runs.
    /// </summary>
    public void PickOption(int opt, DialogueEntry de)
    {

        ChoiceConsequences(opt, de);
        ActionConsequences(opt, de);

        // All four cases run the same steps and differ only in which stored option target they
        // follow.
        switch (opt)
        {
            case 1:
                NextEntry(opt1Next);
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                if (dialogueMode == 3)//Prediction of an event with a selection before the next day is reached.
                {
                    CheckAction();
                }
                break;
            case 2:
                NextEntry(opt2Next);
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                if (dialogueMode == 3)//Prediction of an event with a selection before the next day is reached.
                {
                    CheckAction();
                }
                break;
            case 3:
                NextEntry(opt3Next);
                CheckTutorial();//Block to check if dialogue affects the tutorial status setup.
                CheckPlunder();//Block to check if the province was pillaged.
                CheckIfIncreaseStat();//Block to check if player will increase a character stat.
                CheckIfChangeRelations();//Block to check if relations will be changed.
                CheckIfChangeStats();//Block to check if stats will be changed.
                if (dialogueMode == 3)//Prediction of an event with a selection before the next day is reached.
                {
                    CheckAction();
                }
                break;
            case 4:
                NextEntry(opt4Next);
                CheckTutorial();//Block to check if dialogue affects the tutorial status setup.
                CheckPlunder();//Block to check if province will be pillaged.
                CheckIfIncreaseStat(); //Block to check if player will increase a character stat.
                CheckIfChangeRelations(); //Block to check if player will change relations.
                CheckIfChangeStats(); //Block to check if stats will be changed.
                if (dialogueMode == 3)//Prediction of an event with a selection before the next day is reached.
                {
                    CheckAction();
                }
                break;
        }

        // Emptying the lists and lowering the action flags keeps one choice's effects from being
        // applied again by the next choice. The is* flags are not touched here.
        statsToIncrease.Clear();
        relationsToChange.Clear();
        statsToChange.Clear();
        takeAction = false;
        takeEmpathyAction = false;
        takeTacticsAction = false;
        takeLeadershipAction = false;
        takeBattleAction = false;
        takeNoAction = false;
    }
    #endregion

    #region Dialogue Consequences
    #region Actions
    /// <summary>
    /// Turns the option's action names into flags. Empathy, leadership, tactics, battle and none
    /// each raise their own flag, and all five also raise takeAction. Other names are ignored, and
    /// an option with no action entry leaves every flag unchanged.
    /// </summary>
    public void ActionConsequences(int opt, DialogueEntry de)
    {
        if (de.actionChoices.ContainsKey(opt))
        {
            foreach (KeyValuePair<string,string> act in de.actionChoices[opt])
            {
                switch (act.Value)
                {
                    case "empathy":
                        takeEmpathyAction = true;
                        takeAction = true;
                        break;
                    case "leadership":
                        takeLeadershipAction = true;
                        takeAction = true;
                        break;
                    case "tactics":
                        takeTacticsAction = true;
                        takeAction = true;
                        break;
                    case "battle":
                        takeAction = true;
                        takeBattleAction = true;
                        break;
                    case "none":
                        takeAction = true;
                        takeNoAction = true;
                        break;
                }
            }
        }
    }
    
    #endregion
    /// <summary>
    /// Sorts each consequence of the chosen option by name. tut and plunder record yes for value 1
    /// and no for any other value. Character stat names go to statsToIncrease, relation names to
    /// relationsToChange and province stat names to statsToChange, each raising its matching flag.
    /// Amounts are kept as read, and unrecognised names are skipped.
    /// </summary>
    public void ChoiceConsequences(int opt, DialogueEntry de)
    {
        if(de.choicesConsequences.ContainsKey(opt))
        {
            foreach(KeyValuePair<string,int> keyvp in de.choicesConsequences[opt])
            {
                switch (keyvp.Key)
                {
                    case "tut":
                        isTutorialChoice = true;
                        if (keyvp.Value == 1)
                        {
                            takeTutorial = true;
                        }
                        else
                        {
                            takeTutorial = false;
                        }
                        break;
                    // goTo acts at once instead of waiting for the Check step. Value 5 closes this
                    // dialogue, shows a loading screen if one exists and loads the research scene;
                    // other values do nothing.
                    case "goTo":
                        switch (keyvp.Value)
                        {
                            case 5:
                                //CLOSE
                                CloseDialogue();
                                if (LoadingScreensManager.lsm != null){LoadingScreensManager.lsm.ScreenOn("Research center");}
                                ScenesManager._sm.Load("05_Research", 1f);
                                break;
                        }
                        break;
                    case "plunder":
                        isPlunderChoice = true;
                        if (keyvp.Value == 1)
                        {
                            plunderProvince = true;
                        }
                        else
                        {
                            plunderProvince = false;
                        }
                        break;
                    #region CharacterStats
                    case "management":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "empathy":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "tactics":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "leadership":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "selfControl":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "anger":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    case "drunkenness":
                        isIncreaseStats = true;
                        statsToIncrease.Add(keyvp);
                        break;
                    #endregion
                    #region Relations
                    case "relationsWithArmy":
                        isChangeRelations = true;
                        relationsToChange.Add(keyvp);
                        break;
                    case "relationsWithFolks":
                        isChangeRelations = true;
                        relationsToChange.Add(keyvp);
                        break;
                    case "relationsWithChurch":
                        isChangeRelations = true;
                        relationsToChange.Add(keyvp);
                        break;
                    case "relationsWithCrown":
                        isChangeRelations = true;
                        relationsToChange.Add(keyvp);
                        break;
                    case "relationsWithKrovan":
                        isChangeRelations = true;
                        relationsToChange.Add(keyvp);
                        break;
                    #endregion
                    #region Location's stats
                    case "rebelliousActivity":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "happiness":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "authority":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "attack":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "defense":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "espionage":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                    case "research":
                        isChangeProvinceStat = true;
                        statsToChange.Add(keyvp);
                        break;
                        #endregion
                }
            }
        }
    }
    #region Consequences

    #region Tutorial
    /// <summary>
    /// Applies a pending tutorial choice to GameDataManager, posts a notification and lowers the
    /// flag so the choice is applied only once.
    /// </summary>
    public void CheckTutorial()
    {
        if (isTutorialChoice)
        {
            if (takeTutorial)
            {
                Notification("Tutorial activated");
                GameDataManager._gm.TutorialActivated(true);
            }
            else
            {
                Notification("Tutorial deactivated");
                GameDataManager._gm.TutorialActivated(false);
            }
            isTutorialChoice = false;
        }
    }
    #endregion

    #region Plunder
    /// <summary>
    /// Applies a pending plunder choice. Pillaging posts loss notifications, each -10 scaled up by
    /// the difficulty's impact percentage (positiveImpact for rebellious activity, negativeImpact
    /// for the others), and files a news item for the current battle's defending province. Sparing
    /// the province files an occupation news item instead. CeilToInt rounds toward positive
    /// infinity, so -12.5 is shown as -12.
    /// </summary>
    public void CheckPlunder()
    {
        if (isPlunderChoice)
        {
            if (plunderProvince)
            {
                Notification(Resources.Load<Sprite>("UI/Authority"), "Authority in the province: "+Mathf.CeilToInt(-10 * (1+(Difficulty.diff.mods.negativeImpact/100)))+"%");
                Notification(Resources.Load<Sprite>("UI/Happiness"), "Happiness in the province: " + Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
                Notification(Resources.Load<Sprite>("UI/RebelliousActivity"), "Rebellious activity in the province: " + Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");
                Notification(Resources.Load<Sprite>("UI/Population"), "Population in the province: " + Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
                Notification(Resources.Load<Sprite>("UI/DestroyedAssets"), "1-3 levels of assets destroyed in the province");
                Notification(Resources.Load<Sprite>("UI/Logos/Population"), "Relations with the Population: " + Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");

                TacticalMapManager.tmm.AddNews(3, "Province pillaged", "The province of #A has been pillaged and will be occupied in a few turns.", GameDataManager._gm.CurrentBattle().defendingProvince, ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));
            }
            else
            {
                Notification("Province occupied without bloodshed");

                TacticalMapManager.tmm.AddNews(3, "Province occupied", "The province of #A has been occupied without further bloodshed.", GameDataManager._gm.CurrentBattle().defendingProvince, ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));
            }
            isPlunderChoice = false;
        }
    }
    #endregion

    #region CharacterStats
    /// <summary>
    /// Registers event prevention for rebEvID in rebEvProvince using the first of empathy,
    /// leadership or tactics that was chosen, checked in that order. Battle and none actions raise
    /// takeAction but register nothing here. PickOption calls this only in dialogue mode 3.
    /// </summary>
    public void CheckAction()
    {
        if (takeAction)
        {
            if (takeEmpathyAction)
            {
                Debug.Log("Take emp");
                GameDataManager._gm.AddEventPrevention(rebEvProvince, new KeyValuePairStringInt("empathy",rebEvID));
            }
            else if (takeLeadershipAction)
            {
                Debug.Log("Take lead");
                GameDataManager._gm.AddEventPrevention(rebEvProvince, new KeyValuePairStringInt("leadership",rebEvID));
            }
            else if (takeTacticsAction)
            {
                Debug.Log("Take tact");
                GameDataManager._gm.AddEventPrevention(rebEvProvince, new KeyValuePairStringInt("tactics", rebEvID));
            }
        }
    }

    #endregion
    /// <summary>
    /// Applies the gathered character stat changes through MainCharacterManager and reports each
    /// one. Positive amounts get a plus sign and negative ones already carry a minus, so 5 reads
    /// Management: +5% and -3 reads Management: -3%; zero shows as 0%.
    /// </summary>
    public void CheckIfIncreaseStat()
    {
        string amount = "";
        if (isIncreaseStats)
        {
            foreach (KeyValuePair<string,int> conseq in statsToIncrease)
            {
                if(conseq.Value > 0)
                {
                    amount = "+";
                }
                else
                {
                    amount = "";
                }
                switch (conseq.Key)
                {
                    
                    case "management":
                        MainCharacterManager._mcm.AddToManagement(conseq.Value);
                        Notification("Management: " + amount + conseq.Value + "%");
                        break;
                    case "empathy":
                        MainCharacterManager._mcm.AddToEmpathy(conseq.Value);
                        Notification("Empathy: " + amount + conseq.Value + "%");
                        break;
                    case "tactics":
                        MainCharacterManager._mcm.AddToTactics(conseq.Value);
                        Notification("Tactics: " + amount + conseq.Value + "%");
                        break;
                    case "leadership":
                        MainCharacterManager._mcm.AddToLeadership(conseq.Value);
                        Notification("Leadership: " + amount + conseq.Value + "%");
                        break;
                }

            }
            isIncreaseStats = false;
        }
    }

    /// <summary>
    /// Same pattern for relation changes, each reported with the matching logo from
    /// Resources/UI/Logos.
    /// </summary>
    public void CheckIfChangeRelations()
    {
        string amount = "";
        Sprite relationSprite = null;
        if (isChangeRelations)
        {
            foreach(KeyValuePair<string,int> conseq in relationsToChange)
            {
                if (conseq.Value > 0)
                {
                    amount = "+";
                }
                else
                {
                    amount = "";
                }
                switch (conseq.Key)
                {
                    case "relationsWithArmy":
                        MainCharacterManager._mcm.ModifyRelationsArmy(conseq.Value);
                        relationSprite = Resources.Load<Sprite>("UI/Logos/Army");
                        Notification(relationSprite,"Relations with the Army: " + amount + conseq.Value + "%");
                        break;
                    case "relationsWithFolks":
                        MainCharacterManager._mcm.ModifyRelationsFolks(conseq.Value);
                        relationSprite = Resources.Load<Sprite>("UI/Logos/Population");
                        Notification(relationSprite, "Relations with the Population: " + amount + conseq.Value + "%");
                        break;
                    case "relationsWithChurch":
                        MainCharacterManager._mcm.ModifyRelationsChurch(conseq.Value);
                        relationSprite = Resources.Load<Sprite>("UI/Logos/Church");
                        Notification(relationSprite, "Relations with the Church: " + amount + conseq.Value + "%");
                        break;
                    case "relationsWithCrown":
                        MainCharacterManager._mcm.ModifyRelationsCrown(conseq.Value);
                        relationSprite = Resources.Load<Sprite>("UI/Logos/Crown");
                        Notification(relationSprite, "Relations with the Crown: " + amount + conseq.Value + "%");
                        break;
                    case "relationsWithKrovan":
                        MainCharacterManager._mcm.ModifyRelationsKrovan(conseq.Value);
                        relationSprite = Resources.Load<Sprite>("UI/Logos/Krovan");
                        Notification(relationSprite, "Relations with the Krovans: " + amount + conseq.Value + "%");
                        break;
                }
                
            }
            isIncreaseStats = false;
        }
    }
    /// <summary>
    /// Same pattern for province stats, applied to provinceID and reported with icons from
    /// Resources/UI/Stats. Research is reported with its own suffix instead of a percent sign.
    /// </summary>
    public void CheckIfChangeStats()
    {
        string amount = "";
        Sprite statSprite = null;
        if (isChangeProvinceStat)
        {
            foreach (KeyValuePair<string, int> conseq in statsToChange)
            {
                if (conseq.Value > 0)
                {
                    amount = "+";
                }
                else
                {
                    amount = "";
                }
                switch (conseq.Key)
                {
                    case "rebelliousActivity":
                        ProvinceAccess.pa.AddToRebelliousActivity(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/RebelliousActivity");
                        Notification(statSprite, "Rebellious Activity: " + amount+conseq.Value+"%");
                        break;
                    case "happiness":
                        ProvinceAccess.pa.AddToHappiness(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Happiness");
                        Notification(statSprite, "Happiness: " + amount + conseq.Value + "%");
                        break;
                    case "authority":
                        ProvinceAccess.pa.AddToAuthority(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Authority");
                        Notification(statSprite, "Authority: " + amount + conseq.Value + "%");
                        break;
                    case "attack":
                        ProvinceAccess.pa.AddToAttack(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Attack");
                        Notification(statSprite, "Attack: " + amount + conseq.Value + "%");
                        break;
                    case "defense":
                        ProvinceAccess.pa.AddToDefense(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Defense");
                        Notification(statSprite, "Defense: " + amount + conseq.Value + "%");
                        break;
                    case "espionage":
                        ProvinceAccess.pa.AddToEspionage(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Espionage");
                        Notification(statSprite, "Espionage: " + amount + conseq.Value + "%");
                        break;
                    case "research":
                        ProvinceAccess.pa.AddToResearch(provinceID, conseq.Value);
                        statSprite = Resources.Load<Sprite>("UI/Stats/Research");
                        Notification(statSprite, "Research: " + amount + conseq.Value + "/t.");
                        break;
                }

            }
        }
    }
    #endregion

    #region Notifications
    /// <summary>
    /// Both overloads start a NewNotification coroutine; the text-only one passes no image.
    /// </summary>
    public void Notification(string text)
    {
        StartCoroutine(NewNotification(null, text));
    }
    public void Notification(Sprite img, string text)
    {
        StartCoroutine(NewNotification(img, text));
    }
    /// <summary>
    /// Staggers notifications by counting them. While the count is 1 it waits only for the end of
    /// the frame; at count n it waits n × 0.5 seconds, so the third notification waits 1.5 seconds.
    /// </summary>
    public IEnumerator NewNotification(Sprite img, string text)
    {
        activeNotifications++;
        if(activeNotifications > 1)
        {
            yield return new WaitForSeconds((float)activeNotifications * 0.5f);
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }
        
    }

    #endregion
    #endregion

    #region Update
    /// <summary>
    /// Consequence lists that ChoiceConsequences fills, the Check methods read and PickOption
    /// empties at its end. They are created in Start.
    /// </summary>
    List<KeyValuePair<string, int>> statsToIncrease;
    List<KeyValuePair<string, int>> relationsToChange;
    List<KeyValuePair<string, int>> statsToChange;

    /// <summary>
    /// Incremented by NewNotification each time it starts, and used to space out the waits.
    /// </summary>
    public int activeNotifications;
    /// <summary>
    /// Polls input once per frame. While a dialogue is open, Escape closes a skippable dialogue, a
    /// left click or Return advances a linear entry, and keys 1 to 4 pick an option of a choice
    /// entry.
    /// </summary>
    private void Update()
    {
        // Checked before the advance checks. CloseDialogue clears dialogueOpen, so the block below
        // is skipped in the same frame.
        if(dialogueOpen && skippable && Input.GetKeyDown(KeyCode.Escape)) //Fast close.
        {
            CloseDialogue();
        }
        if (dialogueOpen)
        {
            if (!multipleChoice)
            {
                if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
                {
                    NextEntry(next);
                }
            }
            else
            {
                // Number keys fetch the shown entry again through currentEntry and skip an option
                // whose stored target is -1.
                if(Input.GetKeyDown(KeyCode.Alpha1))
                {
                    if(opt1Next!=-1)
                    {
                        PickOption(1, thisDialogue.entries[currentEntry].Value);
                    }
                }
                if (Input.GetKeyDown(KeyCode.Alpha2))
                {
                    if (opt2Next != -1)
                    {
                        PickOption(2, thisDialogue.entries[currentEntry].Value);
                    }
                }
                if (Input.GetKeyDown(KeyCode.Alpha3))
                {
                    if (opt3Next != -1)
                    {
                        PickOption(3, thisDialogue.entries[currentEntry].Value);
                    }
                }
                if (Input.GetKeyDown(KeyCode.Alpha4))
                {
                    if (opt4Next != -1)
                    {
                        PickOption(4, thisDialogue.entries[currentEntry].Value);
                    }
                }
            }
        }
        // P opens a fixed dialogue in mode 0 at any time, even while another is open, replacing
        // that dialogue's state.
        if(Input.GetKeyDown(KeyCode.P))
        {
            OpenDialogue("HeimerTurg_01",0);
        }
    }
    #endregion

}
