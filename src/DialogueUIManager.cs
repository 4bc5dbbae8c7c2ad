/*
 * Runs the two-sided conversation window. OpenDialogue loads a Dialogue by name through
 * MissionManager, and NextEntry shows one entry at a time on the left or right panel. The player
 * advances with a click or Return, or answers a multiple-choice entry with the option buttons or
 * the number keys. PickOption first turns the picked option's consequences into flags and queued
 * lists, then applies them through the Check methods, which change campaign, province and
 * character state and queue staggered notifications, before it shows the next entry or closes.
 * CloseDialogue then runs follow-up logic chosen by dialogue name and by dialogueMode, such as
 * chapter transitions and battle outcomes. The component becomes the shared instance and builds
 * its lists only when the event manager raises the awaken and init events it subscribes to.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

[SuppressMessage("ReSharper", "RedundantCheckBeforeAssignment")]
[SuppressMessage("ReSharper", "RedundantJumpStatement")]
[SuppressMessage("ReSharper", "RedundantDelegateCreation")]
[SuppressMessage("ReSharper", "RedundantLogicalConditionalExpressionOperand")]
public class DialogueUIManager : MonoBehaviour
{
    #region singleton
    /// <summary>
    /// Shared instance, assigned only in AwakeCall, so it stays null until AwakenCompletedEvent has
    /// been raised after RegisterToManager.
    /// </summary>
    public static DialogueUIManager _manager;

    // ============================================
    // REGISTRING COMPONENT TO THE MANAGER
    // ============================================
    public void RegisterToManager()
    {
        // Subscribes once; the singleton is assigned when the awaken event is raised, not by
        // Unity's own Awake.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    void AwakeCall(AwakenCompletedEvent e)
    {
        // The first instance to receive the event becomes _manager; any later, different instance
        // destroys its whole GameObject, not just this component.
        if (_manager == null) _manager = this;
        else if (_manager != this) Destroy(this.gameObject);
    }

    // ============================================
    // INIT
    // ============================================
    public void Init()
    {
        // InitCall must have run before any option is picked, because ChoiceConsequences adds to
        // the lists it creates and PickOption clears two of them.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    void InitCall(InitCompletedEvent e)
    {
        // Starts hidden; OpenDialogue shows content and CloseDialogue hides it again.
        content.SetActive(false);
        // statsToIncrease and relationsToChange live for the whole session and are emptied at the
        // end of each PickOption. statsToChange is replaced with a fresh list on every NextEntry,
        // so this first allocation only covers calls made before the first entry is shown.
        statsToIncrease = new List<KeyValuePair<string, int>>();
        relationsToChange = new List<KeyValuePair<string, int>>();
        statsToChange = new List<KeyValuePair<string, int>>();
    }

    // ============================================
    // INIT DEPENDENCIES
    // ============================================

    public void InitDependencies()
    {
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// The handler does nothing, so raising this event has no effect on this component.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e)
    {
    }

    #endregion

    /// <summary>
    /// Coroutine started by CloseDialogue in dialogueMode 5, after it has stored a preset tutorial
    /// Battle as the current battle. It stores camera data, sets the battle map to no snow and map
    /// 0, saves, then loads the battle scene. The zero-second wait defers everything after the
    /// camera capture until the coroutine resumes in a later frame.
    /// </summary>
    public IEnumerator LaunchIntroBattle()
    {
        GameDataManager._gm.StoreCameraData();
        yield return new WaitForSeconds(0f);
        // The loading screen manager may be absent, so the screen is only shown when an instance
        // exists.
        if (LoadingScreensManager.lsm != null)
        {
            LoadingScreensManager.lsm.ScreenOn("Loading riot in Kalamheir");
        }

        BattleModifiersManager._bmm.hasSnow = false;
        BattleModifiersManager._bmm.chosenMap = 0;
        GameDataManager._gm.SaveGameData();
        ScenesManager._sm.Load("04_BattleMap", 2f);
        TacticalMapManager.tmm.audioManager.ExitAnyPlayMode();
    }

    public DarkPanelManager darkPanel;
    public GameObject content;
    public GameObject notificationPrefab;
    /// <summary>
    /// Set from OpenDialogue's mode argument: 1 battle results, 2 interact, 3 rebellious event
    /// answer, 4 rebellious event detection, 5 intro battle launched from CloseDialogue. The
    /// default 0 triggers none of these branches.
    /// </summary>
    public int dialogueMode;
    /// <summary>
    /// Province that CheckIfChangeStats applies province stat changes to; OpenDialogue does not set
    /// it, so it has to be assigned before a dialogue with such consequences runs.
    /// </summary>
    public int provinceID;
    public string dialogName;
    /// <summary>
    /// Entry key that Update passes to NextEntry on click or Return; NextEntry sets it only for
    /// entries without options.
    /// </summary>
    public int next;
    /// <summary>
    /// True from OpenDialogue until the end of the frame in which CloseDialogue runs; Update
    /// handles input only while it is true.
    /// </summary>
    public bool dialogueOpen;
    /// <summary>
    /// Set by NextEntry when the shown entry has next == -1; the following NextEntry call then
    /// closes the dialogue instead of showing anything.
    /// </summary>
    public bool dialogueOver;

    /// <summary>
    /// Every entry shown in this session, in order; NextEntry compares the newest with the one
    /// before it to decide when the speaker switches sides.
    /// </summary>
    public List<DialogueEntry> dialogueEntries;
    /// <summary>
    /// Key of the entry on screen, used to index thisDialogue.entries; Update uses it to fetch that
    /// entry when a number key picks an option.
    /// </summary>
    public int currentEntry;
    /// <summary>
    /// Index into dialogueEntries of the entry shown last; it starts at -1 so the first NextEntry
    /// leaves it at 0.
    /// </summary>
    public int currentEntryIndex;
    /// <summary>
    /// 0 puts the speaker on the left panel, 1 on the right; any other value makes NextEntry show
    /// nothing.
    /// </summary>
    public int currentSide;

    public Dialogue thisDialogue;
    public DialogueEntry current, previous;

    /// <summary>
    /// Copied from the loaded dialogue; Update lets Escape close the dialogue only when it is true.
    /// </summary>
    public bool skippable;
    public GameObject skipDialog;

    // DIALOGUE COMPONENTS
    public Canvas leftCanvas;
    public Animator leftAnimator;
    public Image speakerLeft;
    public TMPro.TextMeshProUGUI leftMain;
    public TMPro.TextMeshProUGUI leftOpt1;
    public TMPro.TextMeshProUGUI leftOpt2;
    public TMPro.TextMeshProUGUI leftOpt3;
    public TMPro.TextMeshProUGUI leftOpt4;
    public RectTransform leftMaskPanel;
    public RectTransform leftContentPanel;
    public Scrollbar leftBar;
    public TMPro.TextMeshProUGUI leftScrollForMore;
    public TMPro.TextMeshProUGUI leftClickForNext;

    public Canvas rightCanvas;
    public Animator rightAnimator;
    public Image speakerRight;
    public TMPro.TextMeshProUGUI rightMain;
    public TMPro.TextMeshProUGUI rightOpt1;
    public TMPro.TextMeshProUGUI rightOpt2;
    public TMPro.TextMeshProUGUI rightOpt3;
    public TMPro.TextMeshProUGUI rightOpt4;
    public RectTransform rightMaskPanel;
    public RectTransform rightContentPanel;
    public Scrollbar rightBar;
    public TMPro.TextMeshProUGUI rightScrollForMore;
    public TMPro.TextMeshProUGUI rightClickForNext;

    /// <summary>
    /// True while the shown entry offers options; it switches Update from click or Return advancing
    /// to the number keys.
    /// </summary>
    public bool multipleChoice;
    /// <summary>
    /// Entry key each option leads to, or -1 when the option is hidden or ends the dialogue.
    /// PickOption closes on -1, and Update ignores a number key whose target is -1.
    /// </summary>
    public int opt1Next, opt2Next, opt3Next, opt4Next;

    // Battle results
    public RebelliousEvent rebEv;
    /// <summary>
    /// Event ID stored with the prevention that CheckAction registers.
    /// </summary>
    public int rebEvID;
    /// <summary>
    /// Province whose name fills the placeholders of prediction and province-name entries, and the
    /// province CheckAction targets.
    /// </summary>
    public int rebEvProvince;
    /// <summary>
    /// Index into an entry's conditionalFixedEntry that selects which prediction text is shown.
    /// </summary>
    public int detectionState;

    // Battle results dialog
    public BattleResultsUI battleResults;

    // Dialogues
    public bool isDialogOpen;

    // Player choice
    public bool takeAction;
    /// <summary>
    /// Set by ActionConsequences from the picked option and read by CheckAction; NextEntry clears
    /// them all for each entry.
    /// </summary>
    public bool takeEmpathyAction, takeTacticsAction, takeLeadershipAction, takeBattleAction, takeNoAction;

    // Tutorial choice
    bool isTutorialChoice, takeTutorial;

    // Plunder choice
    bool isPlunderChoice, plunderProvince;

    // Stats
    bool isIncreaseStats, isDrinking;
    /// <summary>
    /// Pairs of stat name and amount queued by ChoiceConsequences and applied by
    /// CheckIfIncreaseStat.
    /// </summary>
    List<KeyValuePair<string, int>> statsToIncrease;

    bool isChangeRelations;
    /// <summary>
    /// Pairs of relation key and amount queued by ChoiceConsequences and applied by
    /// CheckIfChangeRelations.
    /// </summary>
    List<KeyValuePair<string, int>> relationsToChange;

    // Province stats
    bool isChangeProvinceStat;
    /// <summary>
    /// Pairs of province stat key and amount queued by ChoiceConsequences and applied to provinceID
    /// by CheckIfChangeStats.
    /// </summary>
    List<KeyValuePair<string, int>> statsToChange;

    // Authority Choice
    bool ruleByAuthorityChoice;
    /// <summary>
    /// A value of 1 selects the iron-fist branch in CheckIfAuthorityDecision; any other value
    /// selects the milder one.
    /// </summary>
    int ruleByAuthorityChoiceValue;

    // Against the chuch Choice
    bool againstTheChurchChoice;
    /// <summary>
    /// A value of 1 turns the campaign against the Church in CheckIfAgainstChurch; any other value
    /// unlocks the Battle Temple instead.
    /// </summary>
    int againstTheChurchChoiceValue;

    // Against the Krovans Choice
    bool againstTheKrovansChoice;
    /// <summary>
    /// A value of 1 turns the campaign against the Krovans in CheckIfAgainstKrovans; any other
    /// value clears both flags.
    /// </summary>
    int againstTheKrovansChoiceValue;

    // Kill the archbishop Choice
    bool killTheArchbishopChoice;
    /// <summary>
    /// A value of 1 records that the Archbishop is killed in CheckIfKillTheArchbishop; any other
    /// value records mercy.
    /// </summary>
    int killTheArchbishopValue;

    // Decide about krovans Choice
    bool letKrovansWinChoice;
    /// <summary>
    /// The meaning is inverted here: in CheckIfLetKrovansWin a value of 0 lets the Krovans win and
    /// any other value does not.
    /// </summary>
    int letKrovansWinValue;

    /// <summary>
    /// Counter that spaces notifications out: each new one waits 0.8 s times the count at the
    /// moment it starts, and callers reset it to 0 before a burst.
    /// </summary>
    public int activeNotifications;
    public void OpenDialogue(string dialogueName, int mode = 0)
    {
        content.SetActive(true);
        // The main-map tooltip is hidden only when the tactical GUI manager exists here, while
        // NextEntry calls it without that check.
        if (TacticalGUIManager.tgm != null) TacticalGUIManager.tgm.mmttp.HideTooltip();
        isDialogOpen = true;
        dialogName = dialogueName;
        // The entry history is replaced for every dialogue, and the dialogue itself is fetched
        // from MissionManager by name.
        dialogueEntries = new List<DialogueEntry>();
        thisDialogue = MissionManager.mm.LoadDialogue(dialogueName);
        // The starting side is set before the animator switch below reads it.
        currentSide = thisDialogue.startingSide;
        darkPanel.Open();

        dialogueMode = mode;

        // The skip prompt follows the dialogue's own flag, and Update reads skippable to allow
        // Escape.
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

        switch (dialogueMode)
        {
            case 1: // BATTLE RESULTS
                // The results panel opens only for non-riot battles.
                if (!GameDataManager._gm.CurrentBattle().riot)
                    battleResults.OpenResultsPanel(GameDataManager._gm.CurrentBattle());
                break;
            case 2: // INTERACT
                break;
            case 3: // REBELLIOUS EVENT ANSWER
                break;
            case 4: // REBELLIOUS EVENT DETECTION
                break;
        }

        // Brings the starting speaker's panel in and puts its canvas in front; NextEntry repeats
        // this for every entry.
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
            default:
                break;
        }
        // Both flags are reset before the first entry, so a dialogueOver left true by the previous
        // session cannot make the first NextEntry close this one at once.
        dialogueOpen = true;
        dialogueOver = false;

        // -1 so that the first NextEntry, which compares speakers only when more than one entry
        // exists, ends by moving the index to 0.
        currentEntryIndex = -1;

        // Entry key 0 is the first entry shown.
        NextEntry(0);
        // These effects run as the dialogue opens, right after the first entry is shown. The
        // notification figures are computed here from the difficulty modifiers, while the amounts
        // actually applied go through PositiveEffect and NegativeEffect; with a modifier of 0 the
        // first line reads "Authority: +10%".
        if (dialogueName == "BattleToQuell")
        {
            // Resets the stagger so the seven notifications follow each other 0.8 s apart, the
            // first after 0.8 s.
            activeNotifications = 0;
            Notification(Ico._i.provinceStats["Authority"],
                LocalizationManager.GetTranslation("Authority", true) + ": +" +
                 Mathf.CeilToInt(10 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");
            Notification(Ico._i.provinceStats["Happiness"],
                LocalizationManager.GetTranslation("Happiness", true) + ": " +
                 Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
            Notification(Ico._i.provinceStats["Rebellion"],
                LocalizationManager.GetTranslation("Rebellious", true) + ": " +
                 Mathf.CeilToInt(-15 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");
            Notification(Ico._i.provinceStats["Population"],
                LocalizationManager.GetTranslation("Population", true) + ": " +
                 Mathf.CeilToInt(-5 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
            Notification(Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS],
                LocalizationManager.GetTranslation("Relations with the Population", true) + ": " +
                 Mathf.CeilToInt(-5 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
            Notification(Ico._i.diplomacyLogos[DiplomacyFaction.ARMY],
                LocalizationManager.GetTranslation("Relations with the Army", true) + ": +" +
                 Mathf.CeilToInt(8 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");
            Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CROWN],
                LocalizationManager.GetTranslation("Relations with the Crown", true) + ": +" +
                 Mathf.CeilToInt(8 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");

            // News is posted for the defending province of the current battle, with its name
            // passed alongside its ID.
            TacticalMapManager.tmm.AddNews(3, "Lesson taught!",
                "The rebellion in #A has been temporarily drown in blood.",
                GameDataManager._gm.CurrentBattle().defendingProvince,
                ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));

            // The drop in rebellious activity and the gains in authority and with Army and Crown
            // go through PositiveEffect, while the losses in happiness, population and relations
            // with the population go through NegativeEffect.
            ProvinceAccess.pa.AddToRebelliousActivity(GameDataManager._gm.CurrentBattle().defendingProvince,
                TacticalMapManager.tmm.PositiveEffect(-15));
            ProvinceAccess.pa.AddToHappiness(GameDataManager._gm.CurrentBattle().defendingProvince,
                TacticalMapManager.tmm.NegativeEffect(-10));
            ProvinceAccess.pa.AddToAuthority(GameDataManager._gm.CurrentBattle().defendingProvince,
                TacticalMapManager.tmm.PositiveEffect(10));
            ProvinceAccess.pa.AddToPopulation(GameDataManager._gm.CurrentBattle().defendingProvince,
                TacticalMapManager.tmm.NegativeEffect(-5));

            MainCharacterManager._mcm.ModifyRelationsArmy(TacticalMapManager.tmm.PositiveEffect(8));
            MainCharacterManager._mcm.ModifyRelationsCrown(TacticalMapManager.tmm.PositiveEffect(8));
            MainCharacterManager._mcm.ModifyRelationsFolks(TacticalMapManager.tmm.NegativeEffect(-5));
        }
        else if (dialogueName == "BattleToQuell_defeat")
        {
            // The defeat case shows three notifications, posts news, lowers relations with the
            // population and happiness, and destroys asset levels in the defending province.
            activeNotifications = 0;
            Notification(Ico._i.provinceStats["Happiness"],
                LocalizationManager.GetTranslation("Happiness", true) + ": " +
                 Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
            Notification(Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS],
                LocalizationManager.GetTranslation("Relations with the Population", true) + ": " +
                 Mathf.CeilToInt(-5 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
            Notification(Ico._i.variousMainMap["DestroyAssets"],
                LocalizationManager.GetTranslation("1-3 levels of assets destroyed in the province", true));

            TacticalMapManager.tmm.AddNews(3, "Punitive raid failed!",
                "Our punitive raid in #A failed miserably.",
                GameDataManager._gm.CurrentBattle().defendingProvince,
                ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));

            MainCharacterManager._mcm.ModifyRelationsFolks(TacticalMapManager.tmm.NegativeEffect(-5));
            ProvinceAccess.pa.AddToHappiness(GameDataManager._gm.CurrentBattle().defendingProvince,
                TacticalMapManager.tmm.NegativeEffect(-10));
            // Random.Range with int bounds excludes the upper bound, so the argument is 1, 2 or 3.
            TacticalMapManager.tmm.Province(GameDataManager._gm.CurrentBattle().defendingProvince)
                .DestroyRandomAssets(UnityEngine.Random.Range(1, 4));
        }
    }
    /// <summary>
    /// Clears dialogueOpen only once the current frame has finished, so code that checks it later
    /// in the same frame still sees the dialogue as open.
    /// </summary>
    public IEnumerator DelayedCloseDialog()
    {
        yield return new WaitForEndOfFrame();
        dialogueOpen = false;
    }
    public void CloseDialogue()
    {
        // Both panels are sent out, whichever one was speaking.
        leftAnimator.SetBool("in", false);
        leftAnimator.SetBool("speaking", false);
        rightAnimator.SetBool("in", false);
        rightAnimator.SetBool("speaking", false);
        darkPanel.Close();
        // isDialogOpen below changes at once, while dialogueOpen waits for the end of the frame.
        StartCoroutine(DelayedCloseDialog());
        skipDialog.SetActive(false);
        isDialogOpen = false;

        // CHAPTER COMPLETED MODIFIERS
        if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Turg/1_2" ||
            dialogName == "Turg/1_2_lost") // END CHAPTER ONE
        {
            // Because && binds tighter than ||, the condition above matches "Turg/1_2_lost"
            // whether or not a campaign is active, while "Turg/1_2" needs an active campaign. Only
            // one branch of this chain runs per close.
            StartCoroutine(TacticalMapManager.tmm.IntroduceMegler_Dialog());
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/1_9") // START CHAPTER 2 AFTER THIS DIALOG
        {
            CampaignManager.campaign.FinishChapterOne();
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Turg/2_8") // START CHAPTER 3 AFTER THIS DIALOG
        {
            CampaignManager.campaign.FinishChapterTwo();
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/3_8") // START CHAPTER 4 AFTER THIS DIALOG
        {
            CampaignManager.campaign.FinishChapterThree();
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/4_10") // START CHAPTER 5 AFTER THIS DIALOG
        {
            CampaignManager.campaign.FinishChapterFour();
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 (dialogName == "General/5_7" || dialogName == "General/5_8")) // TALK TO VUNSTENBERG
        {
            StartCoroutine(TacticalMapManager.tmm.FinalTalkVunstenberg());
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/5_9") // TALK TO TURG and to KROVANS
        {
            StartCoroutine(TacticalMapManager.tmm.FinalTalkTurg());

        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Turg/5_10") // END GAME, CREDITS
        {
            // Score work is skipped when no score manager exists, but the game is still marked
            // finished, the final cutscene still starts and the analytics event is still sent.
            if (CampaignScoreManager._csm != null)
            {
                CampaignScoreManager._csm.AddToScore(1000);
                CampaignScoreManager._csm.FinalScore();

                // UPDATE STEAM LEADERBOARD
                try
                {
                    // The try/catch keeps a leaderboard failure from stopping the rest of the
                    // finish sequence; the exception is only logged.
                    if (SteamManager.Initialized)
                    {
                        LeaderboardsManager._lm.UpdateCampaignScore(CampaignScoreManager._csm.Score());
                    }
                }
                catch (Exception e)
                {
                    Debug.Log(e);
                }
            }

            CampaignManager.campaign._data.finishedGame = true;
            StartCoroutine(TacticalMapManager.tmm.FinalCutscene());
            Analytics.CustomEvent("Finished Game", new Dictionary<string, object>());
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Major/5_3") // KROVAN ATTACK
        {
            
            // Runs in this order: attacks are activated, a source and a target are picked, the
            // first attack is launched, then the timer for the next one is set.
            GameDataManager._gm.ActivateKrovanAttacks();
            int source = GameDataManager._gm.DetermineKrovanAttackSource();
            int target = GameDataManager._gm.DetermineKrovanAttackTarget();
            GameDataManager._gm.LaunchKrovanAttack(source, target);
            GameDataManager._gm.KrovanAttacksSetTimerToNext();
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Baron/2_5") // ACTIVATE TENGRIVERK
        {
            // Adds the tower to the unlocked list and posts news of it.
            TechnologyManager.techCtrl._res.unlockedTowers.Add("Shrine");
            TacticalMapManager.tmm.AddNews(6, "Shrines available", "You can now build Shrines in battle");
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Mathias/4") // ADD NEW CHAPTER OBJECTIVE
        {
            TacticalMapManager.tmm.AddNews(2, "New Chapter objective added", "Look at the objectives panel for more details");
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "General/2_6")
        {
            CampaignManager.campaign.DialogWithGeneralDone();
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Major/5_6")
        {
            // HERE THE BATTLE STARTS
            dialogueOpen = false;
            // Unlike the other branches, this one clears dialogueOpen immediately rather than at
            // the end of the frame, then unpauses and starts the next wave.
            SpeedManager._sm.SystemUnpause();
            GUIManager.GUIMain.NewWave();
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Turg/1_3")
        {
            // Unlocks two technologies with a tower and a building. It then reads the option
            // picked last: option 2 may start the main-map tutorial now, and any other option sets
            // openWhenBackFromMegler instead.
            TechnologyManager.techCtrl._res.unlockedTechnologies.Add("0101");
            TechnologyManager.techCtrl._res.unlockedTowers.Add("Catapult");
            TacticalMapManager.tmm.AddNews(6, "Catapult towers available", "You can now build Catapult Towers in battle");

            TechnologyManager.techCtrl._res.unlockedTechnologies.Add("2101");
            TechnologyManager.techCtrl._res.unlockedBuildings.Add("Lumberjack");
            TacticalMapManager.tmm.AddNews(6, "Lumberjack available", "You can now build lumberjacks in battle to increase wood production");

            if (lastPickedOption == 2)
            {
                // The tutorial starts only if the player activated it, while the flag below is set
                // either way.
                if (GameDataManager._gm.TutorialActivated())
                {
                    MainMapTutorial._mmt.StartTutorial();
                }

                GameDataManager._gm.data.mainMapTutorialShowed = true; // the tutorial of the main map was already seem;
            }
            else
            {
                GameDataManager._gm.data.openWhenBackFromMegler = true;
            }
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/Tributes_0") // ACTIVATE TRIBUTES
        {
            GameDataManager._gm.ActivateTribute();
            TacticalGUIManager.tgm.tributeTimerUI.ShowTributesCounter(true);
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Mathias/RiotTimer_0") // ACTIVATE RIOT TIMER
        {
            // Riot timer length by difficulty: 15, 12 or 8 turns for 0, 1 and 2. Any other
            // difficulty value skips TimerTurns before the timer is activated.
            switch (Difficulty.diff.chosenDifficulty)
            {
                case 0: // COMFY
                    GameDataManager._gm.TimerTurns(15);
                    break;
                case 1: // NORMAL
                    GameDataManager._gm.TimerTurns(12);
                    break;
                case 2: // HARDK
                    GameDataManager._gm.TimerTurns(8);
                    break;
            }

            // The timer is activated and its modifier calculated before the UI is given turns left
            // and total turns.
            GameDataManager._gm.ActivateRiotTimer();
            TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(true);
            TacticalMapManager.tmm.riotTimerManager.CalculateModifier();
            TacticalGUIManager.tgm.riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(),
                GameDataManager._gm.TotalTimerTurns());
        }
        else if (CampaignManager.campaign.IsCampaignActive() &&
                 dialogName == "Archbishop/3_7") // ACTIVATE TENGRIVERK TEMPLES
        {
            TechnologyManager.techCtrl._res.unlockedTowers.Add("Temple");
            TacticalMapManager.tmm.AddNews(6, "Temple available", "You can now build Temples in battle");
        }
        else if (CampaignManager.campaign.IsCampaignActive() && dialogName == "Ludolf/4_9")
        {
            CampaignManager.campaign.SpawnThreeRiots();
        }

        // This second chain runs independently of the one above. While the first-dialog flag is
        // set, this branch takes priority, clears the flag and chains to the second dialogue, so
        // battle resolution for mode 1 is skipped on that close.
        if (CampaignManager.campaign.IsCampaignActive() && GameDataManager._gm.IsFirstdialog()) // DGE FIRST MAIN MAP DIALOG
        {
            GameDataManager._gm.IsFirstdialog(false);
            StartCoroutine(TacticalMapManager.tmm.SecondDialogue());
        }
        else if (dialogueMode == 1)
        {
            battleResults.panelAnimator.SetBool("open", false);

            // RESOLVE "TACTIC MAP" ACTION
            if (!GameDataManager._gm.CurrentBattle().riot) // CHECK IF BATTLE IS A RIOT
            {
                if (!GameDataManager._gm.CurrentBattle().hostile)
                {
                    if (GameDataManager._gm.CurrentBattle().victory >= 1)
                    {
                        TacticalMapManager.tmm.asm.Conquer(GameDataManager._gm.CurrentBattle().defendingProvince, plunderProvince);
                    }
                }
                else
                {
                    if (GameDataManager._gm.CurrentBattle().victory < 1)
                    {
                        TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince,
                            ProvinceAccess.pa.GetOwner(GameDataManager._gm.CurrentBattle().attackingProvince));
                    }
                }
            }
            else
            {
                if (GameDataManager._gm.CurrentBattle().victory < 1)
                {
                    TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, 0);
                }
            }
        }
        else if (dialogueMode == 2) // INTERACT
        {
        }
        else if (dialogueMode == 3) // REBELLIOUS EVENT ANSWER
        {
        }
        else if (dialogueMode == 4) // REBELLIOUS EVENT DETECTION
        {
        }
        else if (dialogueMode == 5)
        {
            // Builds a preset battle for the first tutorial fight, stores it as the current battle
            // and flags the first tutorial before starting LaunchIntroBattle.
            Battle newBattle = new Battle();
            newBattle.heimerIsLeading = BattleModifiersManager._bmm.isHeimerInCommand;
            newBattle.attackingProvince = 0; // PRESET VALUE FOR TUTORIAL OF FIRST BATTLE
            newBattle.defendingProvince = 0; // PRESET VALUE FOR TUTORIAL OF FIRST BATTLE
            newBattle.hostile = true; // PRESET VALUE FOR TUTORIAL OF FIRST BATTLE
            newBattle.riot = true; // PRESET VALUE FOR TUTORIAL OF FIRST BATTLE
            newBattle.modifier = 0; // PRESET VALUE FOR TUTORIAL OF FIRST BATTLE

            GameDataManager._gm.CurrentBattle(newBattle);
            GameDataManager._gm.IsFirstTutorial(true);
            StartCoroutine(LaunchIntroBattle());
        }

        // Hides the dialogue UI after all follow-up logic has been started.
        content.SetActive(false);
    }
    /// <summary>
    /// Only toggles visibility and leaves dialogueOpen alone, so Update keeps handling input while
    /// the UI is hidden.
    /// </summary>
    public void ShowDialog(bool value)
    {
        content.SetActive(value);
    }
    /// <summary>
    /// Shows the entry with key entry on the current speaker's panel, or closes the dialogue when
    /// the previous entry was the last. It fills the text, lays out the options, sizes the scroll
    /// area and sets next or the opt*Next fields that Update and PickOption use to move on.
    /// </summary>
    public void NextEntry(int entry)
    {
        currentEntry = entry;

        // These choice and action flags are cleared for every new entry. PickOption must therefore
        // run all the Check* methods before it calls NextEntry, or the flags set by
        // ChoiceConsequences and ActionConsequences would be wiped before they are applied.
        isTutorialChoice = false;
        isPlunderChoice = false;
        isIncreaseStats = false;
        isChangeRelations = false;
        ruleByAuthorityChoice = false;
        againstTheChurchChoice = false;
        againstTheKrovansChoice = false;
        isChangeProvinceStat = false;
        killTheArchbishopChoice = false;
        letKrovansWinChoice = false;
        takeAction = false;
        takeEmpathyAction = takeTacticsAction = takeLeadershipAction = takeBattleAction = takeNoAction = false;

        // Resets the notification stagger for the new entry.
        activeNotifications = 0;

        // A fresh list for each entry; PickOption has already applied the previous entry's
        // province changes before it calls here.
        statsToChange = new List<KeyValuePair<string, int>>();

        // dialogueOver was set because the previous entry had next == -1, so this call closes
        // instead of reading an entry, and the index is not advanced on this path.
        if (dialogueOver)
        {
            CloseDialogue();
            return;
        }
        else
        {
            // entries is indexed by entry key, and each item's Value holds the DialogueEntry.
            KeyValuePair<int, DialogueEntry> kp = thisDialogue.entries[currentEntry];
            DialogueEntry de = kp.Value;

            dialogueEntries.Add(de);

            // A next of -1 marks this entry as the last: it is still shown, and the following
            // advance closes.
            if (de.next == -1)
            {
                dialogueOver = true;
            }

            // currentEntryIndex still points at the previous entry here, because it is advanced at
            // the end. Example: after entries by speakers X then Y, Count is 2 and index 0 holds
            // X, so the side flips; two entries in a row by X keep the side.
            if (dialogueEntries.Count > 1 && de.speaker != dialogueEntries[currentEntryIndex].speaker)
            {
                if (currentSide == 0)
                {
                    currentSide = 1;
                }
                else
                {
                    currentSide = 0;
                }
            }

            switch (currentSide)
            {
                case 0: // THE SPEAKER IS ON THE LEFT SIDE
                    // Animations
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    rightAnimator.SetBool("speaking", false);
                    rightOpt1.GetComponent<Button>().enabled = false;
                    rightOpt2.GetComponent<Button>().enabled = false;
                    rightOpt3.GetComponent<Button>().enabled = false;
                    rightOpt4.GetComponent<Button>().enabled = false;

                    MouserPointerHandler.mph.RemoveMouseTracker(rightOpt1.gameObject);
                    MouserPointerHandler.mph.RemoveMouseTracker(rightOpt2.gameObject);
                    MouserPointerHandler.mph.AddMouseTracker(leftOpt1.gameObject, OnPointerEnter, OnPointerExit);
                    MouserPointerHandler.mph.AddMouseTracker(leftOpt2.gameObject, OnPointerEnter, OnPointerExit);

                    // The speaking side's canvas is drawn in front.
                    leftCanvas.sortingOrder = 1;
                    rightCanvas.sortingOrder = 0;

                    // The portrait is loaded from Resources under Characters, by the speaker name.
                    speakerLeft.sprite = Resources.Load<Sprite>("Characters/" + de.speaker);
                    // Scrolls the text area back to the top for each new entry.
                    leftContentPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

                    // Prediction entries choose their text by detectionState and fill tokens: *§*
                    // with the event province name, *@* with "tomorrow" when it is not day and
                    // "tonight" when it is, *#* by rebEv.seriousness 0 to 3, *+* with the event
                    // name and *¤* with its effects text. A seriousness outside 0 to 3 leaves *#*
                    // in the text.
                    if (de.prediction)
                    {
                        string conditional = de.conditionalFixedEntry[detectionState];

                        conditional = conditional.Replace("*§*", ProvinceAccess.pa.GetName(rebEvProvince));
                        if (!GameDataManager._gm.IsDay())
                        {
                            conditional = conditional.Replace("*@*", "tomorrow");
                        }
                        else
                        {
                            conditional = conditional.Replace("*@*", "tonight");
                        }

                        switch (rebEv.seriousness)
                        {
                            case 0:
                                conditional = conditional.Replace("*#*", "something not so serious");
                                break;
                            case 1:
                                conditional = conditional.Replace("*#*", "something quite serious");
                                break;
                            case 2:
                                conditional = conditional.Replace("*#*", "extremely serious");
                                break;
                            case 3:
                                conditional = conditional.Replace("*#*", "catastrophic");
                                break;
                        }

                        conditional = conditional.Replace("*+*", rebEv.name);
                        conditional = conditional.Replace("*¤*", rebEv.effectsDescription);
                        // Turns the two-character sequence backslash-n stored in the text into a
                        // real line break.
                        conditional = conditional.Replace("\\n", "\n");
                        leftMain.text = conditional;
                    }
                    else if (de.provinceName)
                    {
                        // Province-name entries use the first conditional text and replace ***
                        // with the event province name.
                        string conditional = de.conditionalFixedEntry[0];
                        conditional = conditional.Replace("***", ProvinceAccess.pa.GetName(rebEvProvince));
                        conditional = conditional.Replace("\\n", "\n");
                        leftMain.text = conditional;
                    }
                    else
                    {
                        // Plain entries are shown as stored, with no token replacement or
                        // line-break conversion.
                        leftMain.text = de.fixedEntry;
                    }

                    // Bottom edge of the main text: the text sits below the panel top at a
                    // negative y, so -y is its top offset. Example: y = -20 and a preferred height
                    // of 100 give 120.
                    float height = -leftMain.rectTransform.anchoredPosition.y + leftMain.preferredHeight;

                    if (de.multiChoice)
                    {
                        // All four options are hidden and their targets set to -1 first, so only
                        // slots listed in possibleChoices become visible and selectable.
                        leftOpt1.gameObject.SetActive(false);
                        leftOpt2.gameObject.SetActive(false);
                        leftOpt3.gameObject.SetActive(false);
                        leftOpt4.gameObject.SetActive(false);
                        opt1Next = opt2Next = opt3Next = opt4Next = -1;

                        // Each choice's Key is the button label and its Value the slot 1 to 4;
                        // values outside that range are ignored.
                        foreach (KeyValuePair<string, int> choice in de.possibleChoices)
                        {
                            switch (choice.Value)
                            {
                                case 1:
                                    leftOpt1.gameObject.SetActive(true);
                                    leftOpt1.GetComponent<Button>().enabled = true;
                                    leftOpt1.text = choice.Key;
                                    // Listeners are cleared before adding because the same buttons
                                    // are reused for every entry and would otherwise call
                                    // PickOption once per earlier binding.
                                    leftOpt1.GetComponent<Button>().onClick.RemoveAllListeners();
                                    // The delegate captures this entry, so the click applies this
                                    // entry's consequences.
                                    leftOpt1.GetComponent<Button>().onClick.AddListener(delegate { PickOption(1, de ); });
                                    // nextForChoices is indexed by slot number.
                                    opt1Next = de.nextForChoices[1];

                                    // Option 1 keeps its placed position, and its top offset plus
                                    // its height is added to the running height.
                                    height += -leftOpt1.rectTransform.anchoredPosition.y + leftOpt1.preferredHeight;
                                    break;
                                case 2:
                                    leftOpt2.gameObject.SetActive(true);
                                    leftOpt2.GetComponent<Button>().enabled = true;
                                    leftOpt2.text = choice.Key;
                                    leftOpt2.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt2.GetComponent<Button>().onClick.AddListener(delegate { PickOption(2, de); });
                                    opt2Next = de.nextForChoices[2];

                                    // Option 2 is placed 15 units below option 1's bottom, using
                                    // option 1's current rect whether or not option 1 is shown.
                                    // Example: option 1 at y = -150 with a height of 40 puts
                                    // option 2 at y = -205.
                                    leftOpt2.rectTransform.anchoredPosition = new Vector2(
                                        leftOpt2.rectTransform.anchoredPosition.x,
                                        -(-leftOpt1.rectTransform.anchoredPosition.y + leftOpt1.preferredHeight + 15f));

                                    // Height grows by the option's own height plus 20, a little
                                    // more than the 15 gap used for placing it.
                                    height += 20f + leftOpt2.preferredHeight;
                                    break;
                                case 3:
                                    leftOpt3.gameObject.SetActive(true);
                                    leftOpt3.GetComponent<Button>().enabled = true;
                                    leftOpt3.text = choice.Key;
                                    leftOpt3.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt3.GetComponent<Button>().onClick.AddListener(delegate { PickOption(3, de); });
                                    opt3Next = de.nextForChoices[3];

                                    // Same stacking rule against option 2; each slot is placed
                                    // relative to the slot numbered before it, not to the last
                                    // visible option.
                                    leftOpt3.rectTransform.anchoredPosition = new Vector2(
                                        leftOpt3.rectTransform.anchoredPosition.x,
                                        -(-leftOpt2.rectTransform.anchoredPosition.y + leftOpt2.preferredHeight +
                                          15f));

                                    height += 20f + leftOpt3.preferredHeight;
                                    break;
                                case 4:
                                    leftOpt4.gameObject.SetActive(true);
                                    leftOpt4.GetComponent<Button>().enabled = true;
                                    leftOpt4.text = choice.Key;
                                    leftOpt4.GetComponent<Button>().onClick.RemoveAllListeners();
                                    leftOpt4.GetComponent<Button>().onClick.AddListener(delegate { PickOption(4, de); });
                                    opt4Next = de.nextForChoices[4];

                                    leftOpt4.rectTransform.anchoredPosition = new Vector2(
                                        leftOpt4.rectTransform.anchoredPosition.x,
                                        -(-leftOpt3.rectTransform.anchoredPosition.y + leftOpt3.preferredHeight +
                                          15f));

                                    height += 20f + leftOpt4.preferredHeight;
                                    break;
                            }
                        }

                        // The content panel takes the summed height so the scroll rect can scroll
                        // through it.
                        leftContentPanel.sizeDelta = new Vector2(leftContentPanel.sizeDelta.x, height);

                        // The scrollbar and scroll hint appear only when the content is taller
                        // than the mask. Example: a mask of 300 and content of 420 show them;
                        // content of 300 or less hides them.
                        if (height <= leftMaskPanel.sizeDelta.y)
                        {
                            leftBar.gameObject.SetActive(false);
                            leftScrollForMore.gameObject.SetActive(false);
                        }
                        else
                        {
                            leftBar.gameObject.SetActive(true);
                            leftScrollForMore.gameObject.SetActive(true);
                        }

                        // No click-for-next prompt, because the player has to pick an option.
                        leftClickForNext.gameObject.SetActive(false);
                        multipleChoice = true;
                    }
                    else
                    {
                        leftOpt1.gameObject.SetActive(false);
                        leftOpt2.gameObject.SetActive(false);
                        leftOpt3.gameObject.SetActive(false);
                        leftOpt4.gameObject.SetActive(false);

                        // Recomputes the main-text height with the same formula, since no options
                        // are added.
                        height = -leftMain.rectTransform.anchoredPosition.y + leftMain.preferredHeight;

                        leftContentPanel.sizeDelta = new Vector2(leftContentPanel.sizeDelta.x, height);

                        if (height <= leftMaskPanel.sizeDelta.y)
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
                        // Stored for Update, which advances to it on click or Return.
                        next = de.next;
                    }

                    // Animations
                    leftAnimator.SetBool("speaking", true);
                    leftAnimator.SetBool("in", true);

                    break;
                case 1: // THE SPEAKER IS ON THE RIGHT SIDE
                    // Mirror of the left side with the panels swapped: left option buttons are
                    // disabled and hover tracking moves to right options 1 and 2.
                    TacticalGUIManager.tgm.mmttp.HideTooltip();
                    leftAnimator.SetBool("speaking", false);
                    leftOpt1.GetComponent<Button>().enabled = false;
                    leftOpt2.GetComponent<Button>().enabled = false;
                    leftOpt3.GetComponent<Button>().enabled = false;
                    leftOpt4.GetComponent<Button>().enabled = false;

                    MouserPointerHandler.mph.RemoveMouseTracker(leftOpt1.gameObject);
                    MouserPointerHandler.mph.RemoveMouseTracker(leftOpt2.gameObject);
                    MouserPointerHandler.mph.AddMouseTracker(rightOpt1.gameObject, OnPointerEnter, OnPointerExit);
                    MouserPointerHandler.mph.AddMouseTracker(rightOpt2.gameObject, OnPointerEnter, OnPointerExit);

                    leftCanvas.sortingOrder = 0;
                    rightCanvas.sortingOrder = 1;

                    speakerRight.sprite = Resources.Load<Sprite>("Characters/" + de.speaker);
                    rightContentPanel.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;

                    // Same token replacement as on the left side.
                    if (de.prediction)
                    {
                        string conditional = de.conditionalFixedEntry[detectionState];
                        conditional = conditional.Replace("*§*", ProvinceAccess.pa.GetName(rebEvProvince));

                        if (!GameDataManager._gm.IsDay())
                        {
                            conditional = conditional.Replace("*@*", "tomorrow");
                        }
                        else
                        {
                            conditional = conditional.Replace("*@*", "tonight");
                        }

                        switch (rebEv.seriousness)
                        {
                            case 0:
                                conditional = conditional.Replace("*#*", "something not so serious");
                                break;
                            case 1:
                                conditional = conditional.Replace("*#*", "something quite serious");
                                break;
                            case 2:
                                conditional = conditional.Replace("*#*", "extremely serious");
                                break;
                            case 3:
                                conditional = conditional.Replace("*#*", "catastrophic");
                                break;
                        }

                        conditional = conditional.Replace("*+*", rebEv.name);
                        conditional = conditional.Replace("*¤*", rebEv.effectsDescription);
                        conditional = conditional.Replace("\\n", "\n");

                        rightMain.text = conditional;
                    }
                    else if (de.provinceName)
                    {
                        string conditional = de.conditionalFixedEntry[0];
                        conditional = conditional.Replace("***", ProvinceAccess.pa.GetName(rebEvProvince));
                        conditional = conditional.Replace("\\n", "\n");
                        rightMain.text = conditional;
                    }
                    else
                    {
                        rightMain.text = de.fixedEntry;
                    }

                    // height is the variable declared in the left-side section; C# switch sections
                    // share one scope, and it is assigned here before any use.
                    height = -rightMain.rectTransform.anchoredPosition.y + rightMain.preferredHeight;

                    if (de.multiChoice)
                    {
                        rightOpt1.gameObject.SetActive(false);
                        rightOpt2.gameObject.SetActive(false);
                        rightOpt3.gameObject.SetActive(false);
                        rightOpt4.gameObject.SetActive(false);
                        opt1Next = opt2Next = opt3Next = opt4Next = -1;

                        foreach (KeyValuePair<string, int> choice in de.possibleChoices)
                        {
                            switch (choice.Value)
                            {
                                case 1:
                                    rightOpt1.gameObject.SetActive(true);
                                    rightOpt1.GetComponent<Button>().enabled = true;
                                    rightOpt1.text = choice.Key;
                                    rightOpt1.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt1.GetComponent<Button>().onClick.AddListener(delegate { PickOption(1, de); });
                                    opt1Next = de.nextForChoices[1];

                                    height += -rightOpt1.rectTransform.anchoredPosition.y + rightOpt1.preferredHeight;
                                    break;
                                case 2:
                                    rightOpt2.gameObject.SetActive(true);
                                    rightOpt2.GetComponent<Button>().enabled = true;
                                    rightOpt2.text = choice.Key;
                                    rightOpt2.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt2.GetComponent<Button>().onClick.AddListener(delegate { PickOption(2, de); });
                                    opt2Next = de.nextForChoices[2];

                                    rightOpt2.rectTransform.anchoredPosition = new Vector2(
                                        rightOpt2.rectTransform.anchoredPosition.x,
                                        -(-rightOpt1.rectTransform.anchoredPosition.y + rightOpt1.preferredHeight +
                                          15f));

                                    height += 20f + rightOpt2.preferredHeight;
                                    break;
                                case 3:
                                    rightOpt3.gameObject.SetActive(true);
                                    rightOpt3.GetComponent<Button>().enabled = true;
                                    rightOpt3.text = choice.Key;
                                    rightOpt3.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt3.GetComponent<Button>().onClick.AddListener(delegate { PickOption(3, de); });
                                    opt3Next = de.nextForChoices[3];

                                    rightOpt3.rectTransform.anchoredPosition = new Vector2(
                                        rightOpt3.rectTransform.anchoredPosition.x,
                                        -(-rightOpt2.rectTransform.anchoredPosition.y + rightOpt2.preferredHeight +
                                          15f));

                                    height += 20f + rightOpt3.preferredHeight;
                                    break;
                                case 4:
                                    rightOpt4.gameObject.SetActive(true);
                                    rightOpt4.GetComponent<Button>().enabled = true;
                                    rightOpt4.text = choice.Key;
                                    rightOpt4.GetComponent<Button>().onClick.RemoveAllListeners();
                                    rightOpt4.GetComponent<Button>().onClick.AddListener(delegate { PickOption(4, de); });
                                    opt4Next = de.nextForChoices[4];

                                    rightOpt4.rectTransform.anchoredPosition = new Vector2(
                                        rightOpt4.rectTransform.anchoredPosition.x,
                                        -(-rightOpt3.rectTransform.anchoredPosition.y + rightOpt3.preferredHeight +
                                          15f));

                                    height += 20f + rightOpt4.preferredHeight;
                                    break;
                            }
                        }

                        rightContentPanel.sizeDelta = new Vector2(rightContentPanel.sizeDelta.x, height);

                        if (height <= rightMaskPanel.sizeDelta.y)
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

                        height = -rightMain.rectTransform.anchoredPosition.y + rightMain.preferredHeight;

                        rightContentPanel.sizeDelta = new Vector2(rightContentPanel.sizeDelta.x, height);

                        if (height <= rightMaskPanel.sizeDelta.y)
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

                    // Animations
                    rightAnimator.SetBool("speaking", true);
                    rightAnimator.SetBool("in", true);

                    break;
                default:
                    break;
            }
        }
        // Moves the index onto the entry just added, for the speaker comparison on the next call.
        currentEntryIndex++;
    }

    /// <summary>
    /// Option picked last, read by CloseDialogue for "Turg/1_3"; OpenDialogue does not reset it, so
    /// it keeps the previous pick until a new one is made.
    /// </summary>
    private int lastPickedOption = -1;

    /// <summary>
    /// Handles a choice made by button or number key. ChoiceConsequences and ActionConsequences
    /// first turn the option's data into flags and lists; each case then resets the notification
    /// stagger, applies them through the Check methods and either closes (target -1) or shows the
    /// target entry.
    /// </summary>
    public void PickOption(int opt, DialogueEntry de)
    {
        lastPickedOption = opt;
        // ChoiceConsequences can already close the dialogue and load the research scene for a goTo
        // consequence; the rest of this method still runs afterwards.
        ChoiceConsequences(opt, de);
        ActionConsequences(opt, de);

        switch (opt)
        {
            case 1:
                activeNotifications = 0;
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                CheckIfAuthorityDecision();
                CheckIfAgainstChurch();
                CheckIfAgainstKrovans();
                CheckIfKillTheArchbishop();
                CheckIfLetKrovansWin();
                // The mode switch lists every mode, but only mode 3 does anything: it applies the
                // rebellious-event action.
                switch (dialogueMode)
                {
                    case 1: // BATTLE RESULTS
                        if (!GameDataManager._gm.CurrentBattle().riot)
                        {
                        }

                        break;
                    case 2: // INTERACT
                        break;
                    case 3: // REBELLIOUS EVENT ANSWER
                        CheckAction();
                        break;
                    case 4: // REBELLIOUS EVENT DETECTION
                        break;
                }

                // opt1Next was set when this entry was shown; -1 ends the dialogue here without
                // going through NextEntry.
                if (opt1Next == -1)
                {
                    CloseDialogue();
                }
                else
                {
                    NextEntry(opt1Next);
                }

                break;
            case 2:
                activeNotifications = 0;
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                CheckIfAuthorityDecision();
                CheckIfAgainstChurch();
                CheckIfAgainstKrovans();
                CheckIfKillTheArchbishop();
                CheckIfLetKrovansWin();
                switch (dialogueMode)
                {
                    case 1: // BATTLE RESULTS
                        if (!GameDataManager._gm.CurrentBattle().riot)
                        {
                        }

                        break;
                    case 2: // INTERACT
                        break;
                    case 3: // REBELLIOUS EVENT ANSWER
                        CheckAction();
                        break;
                    case 4: // REBELLIOUS EVENT DETECTION
                        break;
                }

                if (opt2Next == -1)
                {
                    CloseDialogue();
                }
                else
                {
                    NextEntry(opt2Next);
                }

                break;
            case 3:
                activeNotifications = 0;
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                CheckIfAuthorityDecision();
                CheckIfAgainstChurch();
                CheckIfAgainstKrovans();
                CheckIfKillTheArchbishop();
                CheckIfLetKrovansWin();
                // Options 3 and 4 check only mode 3, with the same effect as for options 1 and 2.
                switch (dialogueMode)
                {
                    case 3: // REBELLIOUS EVENT ANSWER
                        CheckAction();
                        break;
                }

                if (opt3Next == -1)
                {
                    CloseDialogue();
                }
                else
                {
                    NextEntry(opt3Next);
                }

                break;
            case 4:
                activeNotifications = 0;
                CheckTutorial();
                CheckPlunder();
                CheckIfIncreaseStat();
                CheckIfChangeRelations();
                CheckIfChangeStats();
                CheckIfAuthorityDecision();
                CheckIfAgainstChurch();
                CheckIfAgainstKrovans();
                CheckIfKillTheArchbishop();
                CheckIfLetKrovansWin();
                switch (dialogueMode)
                {
                    case 3: // REBELLIOUS EVENT ANSWER
                        CheckAction();
                        break;
                }

                if (opt4Next == -1)
                {
                    CloseDialogue();
                }
                else
                {
                    NextEntry(opt4Next);
                }

                break;
        }

        // These two lists are emptied for the next choice, while statsToChange is replaced by
        // NextEntry instead. This runs after the Check methods have read them.
        statsToIncrease.Clear();
        relationsToChange.Clear();
    }
    /// <summary>
    /// Reads the picked option's action list, if there is one. Every known value sets takeAction
    /// plus one specific flag, and unknown values are ignored. Several flags can be set at once,
    /// but CheckAction acts on only one of them, by its priority order.
    /// </summary>
    public void ActionConsequences(int opt, DialogueEntry de)
    {
        // ACTIONS
        if (de.actionChoices.ContainsKey(opt))
        {
            foreach (var kvp in de.actionChoices[opt])
            {
                switch (kvp.Value)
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

    /// <summary>
    /// Sorts each key and value consequence of the picked option into a flag with a stored value or
    /// into a queued list; nothing is applied here except the goTo case. Options without an entry
    /// in choicesConsequences do nothing.
    /// </summary>
    public void ChoiceConsequences(int opt, DialogueEntry de)
    {
        // THE CHOICES THE PLAYER PICKS
        if (de.choicesConsequences.ContainsKey(opt))
        {
            foreach (var kvp in de.choicesConsequences[opt])
            {
                switch (kvp.Key)
                {
                    case "tut":
                        isTutorialChoice = true;
                        // Value 1 means take the tutorial; any other value declines it.
                        takeTutorial = kvp.Value == 1;
                        break;
                    case "goTo":
                        // Only goTo value 5 does something: it closes the dialogue, shows the
                        // loading screen if present and loads the research scene.
                        switch (kvp.Value)
                        {
                            case 5:
                                CloseDialogue();
                                if (LoadingScreensManager.lsm != null)
                                {
                                    LoadingScreensManager.lsm.ScreenOn("Research center");
                                }

                                ScenesManager._sm.Load("05_Research", 1f);
                                break;
                        }

                        break;
                    case "plunder":
                        isPlunderChoice = true;
                        // plunderProvince outlives this entry because NextEntry resets only
                        // isPlunderChoice; CloseDialogue later passes it to Conquer.
                        plunderProvince = kvp.Value == 1;
                        break;
                    case "management": // INCREASE MANAGEMENT
                        isIncreaseStats = true;
                        // Stat keys keep their name and amount in statsToIncrease for
                        // CheckIfIncreaseStat.
                        statsToIncrease.Add(kvp);
                        break;
                    case "empathy": // INCREASE EMPATHY
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "tactics": // INCREASE TACTICS
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "leadership": // INCREASE LEADERSHIP
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "selfControl": // INCREASE SELF-CONTROL
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "anger": // INCREASE ANGER
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "drunkenness": // INCREASE DRUNKENNESS
                        isIncreaseStats = true;
                        statsToIncrease.Add(kvp);
                        break;
                    case "relationsWithArmy":
                        isChangeRelations = true;
                        // Relation keys keep their name and amount in relationsToChange for
                        // CheckIfChangeRelations.
                        relationsToChange.Add(kvp);
                        break;
                    case "relationsWithFolks":
                        isChangeRelations = true;
                        relationsToChange.Add(kvp);
                        break;
                    case "relationsWithChurch":
                        isChangeRelations = true;
                        relationsToChange.Add(kvp);
                        break;
                    case "relationsWithCrown":
                        isChangeRelations = true;
                        relationsToChange.Add(kvp);
                        break;
                    case "relationsWithKrovan":
                        isChangeRelations = true;
                        relationsToChange.Add(kvp);
                        break;
                    case "rebelliousActivity":
                        isChangeProvinceStat = true;
                        // Province stat keys go to statsToChange, which CheckIfChangeStats applies
                        // to provinceID.
                        statsToChange.Add(kvp);
                        break;
                    case "happiness":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "authority":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "attack":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "defense":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "espionage":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "research":
                        isChangeProvinceStat = true;
                        statsToChange.Add(kvp);
                        break;
                    case "ruleByAuthority": // AUTHORITY DECISION FOR REBELLIONS
                        ruleByAuthorityChoice = true;
                        // Decision choices keep their raw value; the matching Check method decides
                        // what each value means.
                        ruleByAuthorityChoiceValue = kvp.Value;
                        break;
                    case "againstTheChurch": // DECISION TO BOMBARD THE ARCHIVES
                        againstTheChurchChoice = true;
                        againstTheChurchChoiceValue = kvp.Value;
                        break;
                    case "againstTheKrovans": // DECISION TO KILL THE KROVANS
                        againstTheKrovansChoice = true;
                        againstTheKrovansChoiceValue = kvp.Value;
                        break;
                    case "killTheArchbishop": // DECISION TO KILL THE ARCHBISHOP ALTOGETHER
                        killTheArchbishopChoice = true;
                        killTheArchbishopValue = kvp.Value;
                        break;
                    case "letTheKrovansThrough": // DECISION TO KILL THE KROVANS ALTOGETHER
                        letKrovansWinChoice = true;
                        letKrovansWinValue = kvp.Value;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Applies a tutorial choice: shows a notification, passes the choice to TutorialActivated and
    /// sends an analytics event. The flag is cleared so a second call does nothing.
    /// </summary>
    public void CheckTutorial()
    {
        if (isTutorialChoice)
        {
            if (takeTutorial)
            {
                Notification(LocalizationManager.GetTranslation("Tutorial activated", true));

                GameDataManager._gm.data.tutorialActive = true;
                GameDataManager._gm.TutorialActivated(true);
                Analytics.CustomEvent("Take Tutorial", new Dictionary<string, object>());
            }
            else
            {
                GameDataManager._gm.data.tutorialActive = true;
                Notification(LocalizationManager.GetTranslation("Tutorial deactivated", true));

                GameDataManager._gm.TutorialActivated(false);
                Analytics.CustomEvent("Don't Take Tutorial", new Dictionary<string, object>());
            }

            isTutorialChoice = false;
        }
    }
    /// <summary>
    /// Only announces the plunder choice, with notifications and a news item; the conquest itself,
    /// with or without plunder, happens in CloseDialogue through plunderProvince.
    /// </summary>
    public void CheckPlunder()
    {
        if (isPlunderChoice)
        {
            if (plunderProvince)
            {
                // Displayed figures with a difficulty modifier of 0: Authority +10%, Happiness
                // -10%, Rebellion -10 %, Population -10%, relations with the population -10% and
                // with the Army +5%.
                Notification(Ico._i.provinceStats["Authority"],
                    LocalizationManager.GetTranslation("Authority", true) + ": +" +
                     Mathf.CeilToInt(10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
                Notification(Ico._i.provinceStats["Happiness"],
                    LocalizationManager.GetTranslation("Happiness", true) + ": " +
                     Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
                Notification(Ico._i.provinceStats["Rebellion"],
                    LocalizationManager.GetTranslation("Rebellion", true) + ": " +
                     Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + " %");
                Notification(Ico._i.provinceStats["Population"],
                    LocalizationManager.GetTranslation("Population", true) + ": " +
                     Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");
                Notification(Ico._i.variousMainMap["DestroyAssets"],
                    LocalizationManager.GetTranslation("1-3 levels of assets destroyed in the province", true));
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS],
                    LocalizationManager.GetTranslation("Relations with the Population", true) + ": " +
                     Mathf.CeilToInt(-10 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) +
                     "%");
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.ARMY],
                    LocalizationManager.GetTranslation("Relations with the Army", true) + ": +" +
                     Mathf.CeilToInt(5 * (1 + (Difficulty.diff.mods.positiveImpact / 100))) + "%");

                TacticalMapManager.tmm.AddNews(3, "Province pillaged",
                    "The province of #A has been pillaged and will be occupied in a few turns.",
                    GameDataManager._gm.CurrentBattle().defendingProvince,
                    ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));
            }
            else
            {
                // Peaceful occupation shows a +5% figure for relations with the population at
                // modifier 0, and a different news item.
                Notification(LocalizationManager.GetTranslation("Province occupied without bloodshed", true));
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS],
                    LocalizationManager.GetTranslation("Relations with the Population", true) + ": +" +
                     Mathf.CeilToInt(5 * (1 + (Difficulty.diff.mods.negativeImpact / 100))) + "%");

                TacticalMapManager.tmm.AddNews(3, "Province occupied",
                    "The province of #A has been occupied without further bloodshed.",
                    GameDataManager._gm.CurrentBattle().defendingProvince,
                    ProvinceAccess.pa.GetName(GameDataManager._gm.CurrentBattle().defendingProvince));
            }

            isPlunderChoice = false;
        }
    }
    /// <summary>
    /// Applies at most one rebellious-event action, in the order empathy, leadership, tactics,
    /// none, battle. The three stat actions register an event prevention for rebEvProvince with
    /// rebEvID, battle attacks that province, and none does nothing.
    /// </summary>
    public void CheckAction()
    {
        if (takeAction)
        {
            if (takeEmpathyAction)
            {
                GameDataManager._gm.AddEventPrevention(rebEvProvince,
                    new KeyValuePairStringInt("empathy", rebEvID));
            }
            else if (takeLeadershipAction)
            {
                GameDataManager._gm.AddEventPrevention(rebEvProvince,
                    new KeyValuePairStringInt("leadership", rebEvID));
            }
            else if (takeTacticsAction)
            {
                GameDataManager._gm.AddEventPrevention(rebEvProvince,
                    new KeyValuePairStringInt("tactics", rebEvID));
            }
            else if (takeNoAction)
            {
            }
            else if (takeBattleAction)
            {
                TacticalMapManager.tmm.asm.AttackYourOwnProvince(rebEvProvince, false);
            }
        }
    }
    /// <summary>
    /// Applies queued character stat changes through the main character manager and announces each
    /// one.
    /// </summary>
    public void CheckIfIncreaseStat()
    {
        string sign = "";

        if (isIncreaseStats)
        {
            foreach (KeyValuePair<string, int> kvp in statsToIncrease)
            {
                // Only positive values get an explicit "+", negative values carry their own minus,
                // and zero shows no sign. Example: 5 reads "Empathy: +5%" and -3 reads "Empathy:
                // -3%".
                if (kvp.Value > 0)
                {
                    sign = "+";
                }
                else
                {
                    sign = "";
                }

                switch (kvp.Key)
                {
                    case "management":
                        MainCharacterManager._mcm.AddToManagement(kvp.Value);
                        Notification(Ico._i.heimerStats[HeimerStats.MANAGEMENT],
                            LocalizationManager.GetTranslation("Management", true) + ": " + sign + kvp.Value +
                            "%");
                        break;
                    case "empathy":
                        MainCharacterManager._mcm.AddToEmpathy(kvp.Value);
                        Notification(Ico._i.heimerStats[HeimerStats.EMPATHY],
                            LocalizationManager.GetTranslation("Empathy", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "tactics":
                        MainCharacterManager._mcm.AddToTactics(kvp.Value);
                        Notification(Ico._i.heimerStats[HeimerStats.TACTICS],
                            LocalizationManager.GetTranslation("Tactics", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "leadership":
                        MainCharacterManager._mcm.AddToLeadership(kvp.Value);
                        Notification(Ico._i.heimerStats[HeimerStats.LEADERSHIP],
                            LocalizationManager.GetTranslation("Leadership", true) + ": " + sign + kvp.Value + "%");
                        break;
                    default:
                        break;
                }
            }

            isIncreaseStats = false;
        }
    }
    /// <summary>
    /// Applies queued relation changes to the five factions, using the same sign rule as
    /// CheckIfIncreaseStat.
    /// </summary>
    public void CheckIfChangeRelations()
    {
        string sign = "";

        if (isChangeRelations)
        {
            foreach (KeyValuePair<string, int> kvp in relationsToChange)
            {
                if (kvp.Value > 0)
                {
                    sign = "+";
                }
                else
                {
                    sign = "";
                }

                switch (kvp.Key)
                {
                    case "relationsWithArmy":
                        MainCharacterManager._mcm.ModifyRelationsArmy(kvp.Value);
                        Notification(Ico._i.diplomacyLogos[DiplomacyFaction.ARMY],
                            LocalizationManager.GetTranslation("Relations with the Army", true) + ": " + sign +
                            kvp.Value + "%");
                        break;
                    case "relationsWithFolks":
                        MainCharacterManager._mcm.ModifyRelationsFolks(kvp.Value);
                        Notification(Ico._i.diplomacyLogos[DiplomacyFaction.FOLKS],
                            LocalizationManager.GetTranslation("Relations with the Population", true) + ": " + sign +
                            kvp.Value + "%");
                        break;
                    case "relationsWithChurch":
                        MainCharacterManager._mcm.ModifyRelationsChurch(kvp.Value);
                        Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH],
                            LocalizationManager.GetTranslation("Relations with the Church", true) + ": " + sign +
                            kvp.Value + "%");
                        break;
                    case "relationsWithCrown":
                        MainCharacterManager._mcm.ModifyRelationsCrown(kvp.Value);
                        Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CROWN],
                            LocalizationManager.GetTranslation("Relations with the Crown", true) + ": " + sign +
                            kvp.Value + "%");
                        break;
                    case "relationsWithKrovan":
                        MainCharacterManager._mcm.ModifyRelationsKrovan(kvp.Value);
                        Notification(Ico._i.diplomacyLogos[DiplomacyFaction.KROVAN],
                            LocalizationManager.GetTranslation("Relations with the Krovans", true) + ": " + sign +
                            kvp.Value + "%");
                        break;
                }
            }

            isIncreaseStats = false;
        }
    }

    /// <summary>
    /// Applies queued province stat changes to provinceID with the same sign rule; research is
    /// shown as a per-turn amount ending in "/t." instead of a percentage.
    /// </summary>
    public void CheckIfChangeStats()
    {
        string sign = "";

        if (isChangeProvinceStat)
        {
            foreach (KeyValuePair<string, int> kvp in statsToChange)
            {
                if (kvp.Value > 0)
                {
                    sign = "+";
                }
                else
                {
                    sign = "";
                }

                switch (kvp.Key)
                {
                    case "rebelliousActivity":
                        ProvinceAccess.pa.AddToRebelliousActivity(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Rebellion"],
                            LocalizationManager.GetTranslation("Rebellion", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "happiness":
                        ProvinceAccess.pa.AddToHappiness(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Happiness"],
                            LocalizationManager.GetTranslation("Happiness", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "authority":
                        ProvinceAccess.pa.AddToAuthority(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Authority"],
                            LocalizationManager.GetTranslation("Authority", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "attack":
                        ProvinceAccess.pa.AddToAttack(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Attack"],
                            LocalizationManager.GetTranslation("Attack", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "defense":
                        ProvinceAccess.pa.AddToDefense(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Defense"],
                            LocalizationManager.GetTranslation("Defense", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "espionage":
                        ProvinceAccess.pa.AddToEspionage(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Espionage"],
                            LocalizationManager.GetTranslation("Espionage", true) + ": " + sign + kvp.Value + "%");
                        break;
                    case "research":
                        ProvinceAccess.pa.AddToResearch(provinceID, kvp.Value);
                        Notification(Ico._i.provinceStats["Research"],
                            LocalizationManager.GetTranslation("Research", true) + ": " + sign + kvp.Value + "/t.");
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Value 1 sets rule through authority and calls the population-relations achievement hook when
    /// the achievements manager exists; any other value picks the milder rule. Either way
    /// TakeDecisionWithRebels is then called.
    /// </summary>
    public void CheckIfAuthorityDecision()
    {
        if (ruleByAuthorityChoice)
        {
            if (ruleByAuthorityChoiceValue == 1)
            {
                CampaignManager.campaign.SetRuleThroughAuthority(true);
                Notification(Ico._i.provinceStats["Authority"],
                    LocalizationManager.GetTranslation("Tame the rebellion with a Iron fist", true));

                if (AchievementsManager._manager != null)
                {
                    AchievementsManager._manager.RuinRelationsPopulation();
                }
            }
            else
            {
                CampaignManager.campaign.SetRuleThroughAuthority(false);
                Notification(Ico._i.provinceStats["Happiness"],
                    LocalizationManager.GetTranslation("Tame the rebellion less brutally", true));
            }

            CampaignManager.campaign.TakeDecisionWithRebels();
        }
    }

    /// <summary>
    /// Value 1 marks the campaign as against the Church in both data fields and calls the
    /// achievement hook; any other value clears both fields and unlocks the Battle Temple tower
    /// with a news item.
    /// </summary>
    public void CheckIfAgainstChurch()
    {
        if (againstTheChurchChoice)
        {
            if (againstTheChurchChoiceValue == 1)
            {
                CampaignManager.campaign._data.againstTheChurch = true;
               
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH],
                    LocalizationManager.GetTranslation("Relations with the Church damaged forever", true));
                CampaignManager.campaign._data.againstChurch = true;
                if (AchievementsManager._manager != null)
                {
                    AchievementsManager._manager.RuinRelationsChurch();
                }
            }
            else
            {
                CampaignManager.campaign._data.againstTheChurch = false;
                CampaignManager.campaign._data.againstChurch = false;
                TechnologyManager.techCtrl._res.unlockedTowers.Add("Battle Temple");
                TacticalMapManager.tmm.AddNews(6, "Battle Temple available",
                    "You can now build Battle Temples in battle");
            }
        }
    }

    /// <summary>
    /// Value 1 marks the campaign as against the Krovans in both data fields, notifies and calls
    /// the achievement hook; any other value clears both fields.
    /// </summary>
    public void CheckIfAgainstKrovans()
    {
        if (againstTheKrovansChoice)
        {
            if (againstTheKrovansChoiceValue == 1)
            {
                CampaignManager.campaign._data.againstTheKrovan = true;
                CampaignManager.campaign._data.againstKrovans = true;
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.KROVAN],
                    LocalizationManager.GetTranslation("Relations with the Krovans damaged forever", true));
                if (AchievementsManager._manager != null)
                {
                    AchievementsManager._manager.RuinRelationsKrovans();
                }
            }
            else
            {
                CampaignManager.campaign._data.againstTheKrovan = false;
                CampaignManager.campaign._data.againstKrovans = false;
            }
        }
    }

    /// <summary>
    /// Value 1 records the kill in both data fields and calls the achievement hook; any other value
    /// clears both and shows the mercy notification.
    /// </summary>
    public void CheckIfKillTheArchbishop()
    {
        if (killTheArchbishopChoice)
        {
            if (killTheArchbishopValue == 1)
            {
                CampaignManager.campaign._data.killTheArchbishop = true;
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH],
                    LocalizationManager.GetTranslation("You decided the fate of the Archbishop and the Baron", true));
                CampaignManager.campaign._data.killedTheArchbishop = true;
                if (AchievementsManager._manager != null)
                {
                    AchievementsManager._manager.KillTheArchbishop();
                }
            }
            else
            {
                CampaignManager.campaign._data.killTheArchbishop = false;
                Notification(Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH],
                    LocalizationManager.GetTranslation("You showed mercy for the Archbishop and the Baron", true));
                CampaignManager.campaign._data.killedTheArchbishop = false;
            }
        }
    }

    /// <summary>
    /// Here 0 is the choice that lets the Krovans win: it sets both campaign fields and the battle
    /// map's surrender flag and calls the achievement hook. Any other value clears all three.
    /// </summary>
    public void CheckIfLetKrovansWin()
    {
        if (letKrovansWinChoice)
        {
            if (letKrovansWinValue == 0)
            {
                CampaignManager.campaign._data.letKrovansWin = true;
                MapManager.mm.surrenderToKrovans = true;
                CampaignManager.campaign._data.lettheKrovansWin = true;
                if (AchievementsManager._manager != null)
                {
                    AchievementsManager._manager.LetKrovanWin();
                }
            }
            else
            {
                CampaignManager.campaign._data.letKrovansWin = false;
                MapManager.mm.surrenderToKrovans = false;
                CampaignManager.campaign._data.lettheKrovansWin = false;
            }
        }
    }

    /// <summary>
    /// Text-only notification; a null sprite is passed on to the element.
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
    /// The counter is raised before the first yield, which StartCoroutine reaches synchronously, so
    /// back-to-back calls each see a higher count. Example: three calls after a reset wait 0.8 s,
    /// 1.6 s and 2.4 s.
    /// </summary>
    public IEnumerator NewNotification(Sprite img, string text)
    {
        activeNotifications++;
        if (activeNotifications >= 1)
        {
            yield return new WaitForSeconds(activeNotifications * 0.8f);
        }
        else
        {
            yield return new WaitForEndOfFrame();
        }

        // Each notification is a new instance parented to this object, and InitNotification
        // receives this manager.
        GameObject notifInst = Instantiate(notificationPrefab, transform);

        notifInst.GetComponent<NotificationElement>().InitNotification(img, text, this);
    }
    /// <summary>
    /// Blocks all dialogue input while a feedback form is open in the main-map or battle-map scene,
    /// or while the loading screen reports itself active.
    /// </summary>
    private void Update()
    {
        bool canRun = true;

        switch (ScenesManager._sm.currentScene)
        {
            case "03_MainMap":
                canRun = !TacticalMapManager.tmm.feedbackFormOpen;
                break;
            case "04_BattleMap":
                canRun = !MapManager.mm.feedbackFormOpen;
                break;
        }

        if (LoadingScreensManager.lsm != null) canRun = canRun && !LoadingScreensManager.lsm.screenActive;

        if (canRun)
        {
            // SKIP DIALOG
            if (dialogueOpen && skippable && Input.GetKeyDown(KeyCode.Escape))
            {
                // Skipping with Escape clears the campaign's unskipped flag when a campaign
                // exists, then closes.
                if (CampaignManager.campaign != null)
                {
                    CampaignManager.campaign._data.unskipped = false;
                }
                CloseDialogue();
            }
            // CONTROLS FOR NEXT DIALOG
            if (dialogueOpen && !multipleChoice)
            {
                // && binds tighter than ||, so a left click advances only when no active loading
                // screen object is present, while Return advances whenever this block is reached.
                // On the last entry next is -1, but dialogueOver is already set, so NextEntry
                // closes before using it as a key.
                if ((LoadingScreensManager.lsm == null ||
                     LoadingScreensManager.lsm != null && !LoadingScreensManager.lsm.gameObject.activeSelf) &&
                    Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.Return))
                {
                    NextEntry(next);
                }
            }
            // MULTIPLE CHOICE CONTROL
            if (dialogueOpen && multipleChoice)
            {
                // Number keys pick the matching option of the entry on screen, only when that
                // option has a target other than -1.
                if (Input.GetKeyDown(KeyCode.Alpha1) && opt1Next != -1)
                {
                    PickOption(1, thisDialogue.entries[currentEntry].Value);
                }

                if (Input.GetKeyDown(KeyCode.Alpha2) && opt2Next != -1)
                {
                    PickOption(2, thisDialogue.entries[currentEntry].Value);
                }

                if (Input.GetKeyDown(KeyCode.Alpha3) && opt3Next != -1)
                {
                    PickOption(3, thisDialogue.entries[currentEntry].Value);
                }

                if (Input.GetKeyDown(KeyCode.Alpha4) && opt4Next != -1)
                {
                    PickOption(4, thisDialogue.entries[currentEntry].Value);
                }
            }
        }
    }
    /// <summary>
    /// Hover handlers that NextEntry registers on the option 1 and 2 objects; they match by
    /// GameObject name. Only "Opt1" in battle-results mode does something: it previews plunder when
    /// the current battle is not a riot and has victory &gt;= 2.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        string name = hovered.name;
        switch (name)
        {
            case "Opt1":
                switch (dialogueMode)
                {
                    case 1: // BATTLE RESULTS
                        if (GameDataManager._gm.CurrentBattle().victory >= 2 &&
                            !GameDataManager._gm.CurrentBattle().riot)
                            battleResults.ShowPlunder();
                        break;
                    default:
                        break;
                }

                break;
            case "Opt2":
                break;
            case "Opt3":
                break;
            case "Opt4":
                break;
            default:
                break;
        }
    }
    /// <summary>
    /// Hides the main-map tooltip first, then hides the plunder preview under the same conditions
    /// as OnPointerEnter.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        string name = hovered.name;
        switch (name)
        {
            case "Opt1":
                switch (dialogueMode)
                {
                    case 1: // BATTLE RESULTS
                        if (GameDataManager._gm.CurrentBattle().victory >= 2 &&
                            !GameDataManager._gm.CurrentBattle().riot)
                            battleResults.HidePlunder();
                        break;
                    default:
                        break;
                }

                break;
            case "Opt2":
                break;
            case "Opt3":
                break;
            case "Opt4":
                break;
            default:
                break;
        }
    }
}
