/*
 * Keeps one persistent campaign-state object for the session and drives the story campaign from
 * it: which chapter is unlocked, which dialogs have played, and on which turns booked dialogs
 * open. The static campaign reference holds a single instance across scene loads; Awake,
 * ExternalAwake and AwakeCall enforce that. Init or ExternalInit then builds a fresh Campaign in
 * _data and, for active campaigns, loads each chapter's provinces from XML. Each turn, CheckTurn
 * reads _data and the province and game managers, opens dialogs, tests chapter goals and books
 * follow-up dialog turns. The Finish methods advance unlockedChapter, store the chapter's starting
 * turn in chapterTurnZero so later chapters count turns from zero, and save.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Xml.Serialization;
using System.IO;
using Assets.Scripts.Achievements;
using LitJson;
using UnityEngine.Analytics;

/// <summary>
/// Every public accessor below reads or writes a field of _data directly. An init path must
/// therefore have created the Campaign before any of them runs, since none of them checks _data for
/// null.
/// </summary>
public class CampaignManager : MonoBehaviour {

	/// <summary>
	/// Static singleton set by the first instance that runs an awake path; any later instance
	/// compares itself against it and destroys its own GameObject.
	/// </summary>
	public static CampaignManager campaign;
    /// <summary>
    /// Set by ExternalInit and InitCall. Once true, InitCall skips building a Campaign, so
    /// whichever init path runs first decides the campaign state.
    /// </summary>
    public bool alreadyInitialized = false;

    /// <summary>
    /// Chapter definitions from XML, filled only by LoadChaptersData.
    /// </summary>
    public List<Chapter> chapters;
    /// <summary>
    /// Entry i holds the province ids of chapter i+1, in XML order. ProvinceUnlocked scans entries
    /// 0 to unlockedChapter-1, so LoadChaptersData must have filled at least that many.
    /// </summary>
    public List<List<int>> clustersForChapters;
    /// <summary>
    /// Chapter subtitles, index-aligned with chapters and clustersForChapters.
    /// </summary>
    public List<string> chaptersNames; 

    /// <summary>
    /// All campaign progress lives here: flags, counters, averages and dialog turn bookings. Each
    /// init path that starts a campaign replaces it with a new Campaign.
    /// </summary>
    public Campaign _data;

    /// <summary>
    /// Decides whether the campaign is on only when InitCall handles a first load and no
    /// GlobalGameManager exists.
    /// </summary>
    public bool manuallyActive;

	// Use this for initialization
	public void Awake () {

		// The first instance claims the singleton and is kept across scene loads with
		// DontDestroyOnLoad. Any later instance destroys its own GameObject, so only one campaign
		// state survives.
		if (campaign == null) {
			DontDestroyOnLoad (gameObject);
			campaign = this;
		} else if (campaign != this) {
			Destroy (gameObject);
		}
	}

    //Used to manually call campaign's awake
    //Used by save progress
	public void ExternalAwake () {
		// Same singleton check as Awake, callable on demand; running it again on the kept instance
		// changes nothing.
		if (campaign == null) {
			DontDestroyOnLoad (gameObject);
			campaign = this;
		} else if (campaign != this) {
			Destroy (gameObject);
		}
	}

    public void ExternalInit() {

        // Marked before the load check, even when that check fails, so a later InitCall will not
        // build its own campaign.
        alreadyInitialized = true;

        // A new Campaign is built here only when both managers exist and a load is pending;
        // otherwise _data is left as it was.
        if(GameDataManager._gm != null && GlobalGameManager._manager != null && GlobalGameManager._manager.isLoading) {
            //it was already initialized, we now need a new campaign
            _data = new Campaign();
            // Clearing isLoading consumes the pending load, so no later call treats it as pending
            // again.
            GlobalGameManager._manager.isLoading = false;

            if (GlobalGameManager._manager != null) {
                // Sandbox games run with the campaign off. The riot and tribute options are copied
                // into GameDataManager in the same step.
                this.CampaignActive(!GlobalGameManager._manager.isSandbox);
                GameDataManager._gm.hasRiots = GlobalGameManager._manager.hasRiots;
                GameDataManager._gm.hasTributes = GlobalGameManager._manager.hasTributes;
            }

            if (this.IsCampaignActive()) {
                // Chapter data is loaded only when the campaign is on; otherwise the chapter lists
                // are left as they were.
                LoadChaptersData();
            }
        }
        
    }

    //Puts the awake function in the list of things to load
	public void RegisterToManager () {
		// AddListenerOnce subscribes AwakeCall for a single AwakenCompletedEvent, so the singleton
		// check runs once, when that event is raised.
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent> (AwakeCall);	
	}

    /// <summary>
    /// Same singleton logic as Awake, run from the event instead of by Unity.
    /// </summary>
    private void AwakeCall(AwakenCompletedEvent e) {
        if (campaign == null)
        {
            DontDestroyOnLoad(gameObject);
            campaign = this;
        }
        else if (campaign != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init() {
        // Defers setup until InitCompletedEvent; InitCall handles that event once.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e) {

        // There are three cases. A first load builds a new campaign whose mode comes from
        // GlobalGameManager, or from manuallyActive when that manager is absent. A pending load
        // behaves like ExternalInit. With no GameDataManager at all, a new campaign is built for
        // scene testing. If GameDataManager exists but the call is neither a first load nor a
        // pending load, _data is kept unchanged.
        if (!alreadyInitialized)
        {
            alreadyInitialized = true;

            if (GameDataManager._gm != null)
            {
                if (GameDataManager._gm.FirstLoading())
                {
                    _data = new Campaign();
                    if (GlobalGameManager._manager != null)
                    {
                        this.CampaignActive(!GlobalGameManager._manager.isSandbox);
                        GameDataManager._gm.hasRiots = GlobalGameManager._manager.hasRiots;
                        GameDataManager._gm.hasTributes = GlobalGameManager._manager.hasTributes;
                    }
                    else
                    {
                        // Without GlobalGameManager the inspector flag decides the mode, and the
                        // riot and tribute settings are not touched.
                        this.CampaignActive(manuallyActive);
                    }

                    if (this.IsCampaignActive())
                    {
                        LoadChaptersData();
                    }
                }
                else if (GlobalGameManager._manager != null && GlobalGameManager._manager.isLoading)
                {
                    //it was already initialized, we now need a new campaign
                    _data = new Campaign();
                    GlobalGameManager._manager.isLoading = false;

                    if (GlobalGameManager._manager != null)
                    {
                        this.CampaignActive(!GlobalGameManager._manager.isSandbox);
                        GameDataManager._gm.hasRiots = GlobalGameManager._manager.hasRiots;
                        GameDataManager._gm.hasTributes = GlobalGameManager._manager.hasTributes;
                    }

                    if (this.IsCampaignActive())
                    {
                        LoadChaptersData();
                    }
                }
            }
            else
            {
                // No GameDataManager: a fresh state is made. campaignActive is set only when
                // GlobalGameManager exists; otherwise it keeps the value a new Campaign starts
                // with.
                _data = new Campaign();
                //To test in SampleScene and StartScene
                if (GlobalGameManager._manager != null)
                {
                    this.CampaignActive(!GlobalGameManager._manager.isSandbox);
                }


                if (this.IsCampaignActive())
                {
                    LoadChaptersData();
                }
            }
        }

        // Runs on every InitCompletedEvent handled here, including when initialization was skipped
        // because alreadyInitialized was true.
        CleanUpLocfile();

    }

    /// <summary>
    /// Deletes each file directly inside persistentDataPath whose extension is exactly ".loc",
    /// logging each one. Directory.GetFiles without a search option does not descend into
    /// subfolders. The == comparison is case-sensitive, so a file ending in ".LOC" stays.
    /// </summary>
    public  void CleanUpLocfile() {

        string[] filesArray = Directory.GetFiles(Application.persistentDataPath);

        foreach(string filename in filesArray) {

            if (Path.GetExtension(filename) == ".loc")
            {
                Debug.Log("The file existed.");
                File.Delete(filename);
            }

        }

    }

    #region Campaign Data

    //Campaign managing

    public bool IsCampaignActive() {
        // Reads _data directly, so it throws if no init path has created the Campaign yet.
        return _data.campaignActive;
    }

    public void CampaignActive(bool value) {
        _data.campaignActive = value;
    }

    ///Chapter1
    
    public bool FirstVisitToResearch() {
        // The First and Second flags in this chapter-one group read true while their event is
        // still pending, and their Done methods clear them. CheckTurn tests a flag before opening
        // the matching dialog, so each of these dialogs plays once.
        return _data.firstVisitToResearch;
    }

    public void FirstVisitToResearchDone() {
        _data.firstVisitToResearch = false;
    }

    public bool FirstMeetingWithVunstemberg() {
        return _data.firstMeetingWithVunstemberg;
    }
    public void FirstMeetingWithVunstembergDone() {
        _data.firstMeetingWithVunstemberg = false;
    }

    public bool SecondMeetingWithVunstemberg() {
        return _data.secondMeetingWithVunstemberg;
    }
    public void SecondMeetingWithVunstembergDone() {
        _data.secondMeetingWithVunstemberg = false;
    }


    public bool FirstBattle() {
        return _data.firstBattle;
    }

    public void FirstBattleDone() {
        _data.firstBattle = false;
    }



    public bool FirstDefeat() {
        return _data.firstDefeat;
    }

    public void FirstDefeatDone() {
        _data.firstDefeat = false;
    }

    public bool FirstPrevention() {
        return _data.firstEventPrevention;
    }
    public void FirstPreventionDone() {
        _data.firstEventPrevention = false;
    }

    public bool FirstDialogBaron() {
        return _data.firstDialogBaron;
    }
    public void FirstDialogBaronDone() {
        _data.firstDialogBaron = false;
    }

    public bool SecondDialogBaron() {
        return _data.secondDialogBaron;
    }
    public void SecondDialogBaronDone() {
        _data.secondDialogBaron = false;
    }

    public bool FirstTaskCompleted() {
        return _data.firstTaskCompleted;
    }
    public void FirstTaskCompletedDone() {
        // Unlike the pending flags above, this sets its flag to true, so FirstTaskCompleted reads
        // true once task one is met. CheckTaskOne calls this itself when it passes.
        _data.firstTaskCompleted = true;
    }

    public int ChapterOneLastDialogTurn() {
        return _data.chapterOneLastDialogTurn;
    }

    /// <summary>
    /// Books the first turn at or after the given absolute turn that has no chapter-one dialog yet,
    /// adds it to the taken list, and stores it for CheckChapterOneLastDialog. Example: turn 30
    /// with 30 and 31 already taken stores 32.
    /// </summary>
    public void ChapterOneLastDialogTurn(int turn) {

        int off = turn;

        while (_data.turnsWithDialogs_ChapterOne.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterOne.Add(off);

        _data.chapterOneLastDialogTurn = off;
    }


    public bool ChapterOneLastDialog() {
        return _data.chapterOneLastDialog;
    }

    public void ChapterOneLastDialogDone() {
        // Set to true once Mathias/1_9 has opened, so CheckChapterOneLastDialog opens it only
        // once.
        _data.chapterOneLastDialog = true;
    }

    /////Chapter2

    public bool FirstDialogWithGriselda() {
        return _data.firstDialogWithGriselda;
    }

    public void FirstDialogWithGriseldaDone() {
        // From here on, most Done methods set their flag to true, so those flags read false while
        // pending. DialogAboutTanksDone is the exception.
        _data.firstDialogWithGriselda = true;
    }

    public bool DialogAboutGriselda() {
        return _data.dialogAboutGriselda;
    }
    public void DialogAboutGriseldaDone() {
        _data.dialogAboutGriselda = true;
    }

    public int TurnDialogAboutGriselda() {
        return _data.turnDialogAboutGriselda;
    }

    /// <summary>
    /// Takes an absolute turn and converts it to a chapter-two turn by subtracting
    /// chapterTurnZero[1], so that list needs at least two entries. A turn already taken by a
    /// chapter-two dialog is skipped by a random step of 1 or 2, because Random.Range excludes its
    /// int maximum. Example: turn 60 with chapter start 50 gives 10; if 10 is taken, 11 or 12 is
    /// tried next.
    /// </summary>
    public void TurnDialogAboutGriselda(int turn) {

        int off = turn - _data.chapterTurnZero[1];

        while(_data.turnsWithDialogs_ChapterTwo.Contains(off)) {
            off += UnityEngine.Random.Range(1, 3);
        }
        _data.turnsWithDialogs_ChapterTwo.Add(off);

        _data.turnDialogAboutGriselda = off;
    }

    public bool DialogWithGeneral() {
        return _data.dialogWithGeneral;
    }

    public void DialogWithGeneralDone() {
        _data.dialogWithGeneral = true;
    }

    public int TurnDialogWithGeneral() {
        return _data.turnDialogWithGeneral;
    }

    /// <summary>
    /// Same conversion as the Griselda booking, but it steps one turn at a time. The result is the
    /// lowest free chapter-two turn at or after turn minus chapter start.
    /// </summary>
    public void TurnDialogWithGeneral(int turn) {
        int off = turn - _data.chapterTurnZero[1];

        while (_data.turnsWithDialogs_ChapterTwo.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterTwo.Add(off);

        _data.turnDialogWithGeneral = off;
    }

    public bool DialogAboutGliders() {
        return _data.dialogAboutGliders;
    }
    public void DialogAboutGlidersDone() {
        _data.dialogAboutGliders = true;
    }

    public bool SecondTaskCompleted() {
        return _data.secondTaskCompleted;
    }
    public void SecondTaskCompletedDone() {
        _data.secondTaskCompleted = true;
    }

    public int EndOfChapter2Dialog() {
        return _data.chapter2LastDialog;
    }

    /// <summary>
    /// Unlike the two bookings above, the turn is used as given. CheckTurn passes its
    /// chapter-relative turn plus one, so the stored value compares directly with the relative turn
    /// there.
    /// </summary>
    public void EndOfChapter2Dialog(int turn) {
        int off = turn;

        

        while (_data.turnsWithDialogs_ChapterTwo.Contains(off))
        {
            off += 1;
        }
    
        _data.turnsWithDialogs_ChapterTwo.Add(off);
        _data.chapter2LastDialog = off;

    }

    public bool VolmjaTakenWithAuthority() {
        return _data.volmjaTakenWithAuthority;
    }

    /// <summary>
    /// Records how Volmja was taken. The achievements manager is told first, when present. Then
    /// both authority fields get val and controlVolmjaHappiness gets its opposite, so exactly one
    /// of the two control flags ends up true.
    /// </summary>
    public void VolmjaTakenWithAuthority(bool val) {

        if (AchievementsManager._manager != null)
        {
            AchievementsManager._manager.ControlVolmja(val);
        }

        
        _data.volmjaTakenWithAuthority = val;
        _data.controlVolmjaAuthority = val;
        _data.controlVolmjaHappiness = !val;
    }

    public int Mines() {
        return _data.builtMines;
    }

    public void AddMine(int val) {
        // Adds a signed change and clamps the total at zero, so removals cannot make the count
        // negative. Example: 2 mines with val -5 gives 0.
        _data.builtMines = Mathf.Clamp(_data.builtMines + val, 0, Int32.MaxValue);
    }

    public int Quarries() {
        return _data.builtQuarries;
    }

    public void AddQuarry(int val) {
        // Same signed add and zero floor as AddMine, for quarries.
        _data.builtQuarries = Mathf.Clamp(_data.builtQuarries + val, 0, Int32.MaxValue);
    }

    public int PastureLevels()
    {
        //we only check the levels for taken provinces
        int sum = 0;
        // Sums pasture levels over every province in the player's list; an empty list gives 0.
        // CheckTaskThree needs 5 or more.
        List<int> provinces = GameDataManager._gm.PlayerProvinces();
        foreach (int p in provinces)
        {
            sum += ProvinceAccess.pa.Pastures(p);
        }
        return sum;
    }

    public int FarmLevels()
    {
        //we only check the levels for taken provinces
        int sum = 0;
        // Same sum for farm levels; CheckTaskThree also needs 5 or more here.
        List<int> provinces = GameDataManager._gm.PlayerProvinces();
        foreach (int p in provinces)
        {
            sum += ProvinceAccess.pa.Farm(p);
        }
        return sum;
    }

    public int MaxCommandPostLevel()
    {
        // Highest command post level among provinces 10 to 14 whose owner is 1, or 0 when none of
        // them is. CheckTaskThree needs at least 3.
        int max = 0;
        //province causes problem cause starting at 10 in a list
        for(int i = 10; i < 15; i++) {
            if (ProvinceAccess.pa.GetOwner(i) == 1) {
                max = Mathf.Max(max, ProvinceAccess.pa.CommandPost(i));
            }
        }
        return max;
    }

    //we only store the averages for once, because dialogs can be triggered passing the turn
    public int AverageAuthority()
    {
        return _data.averageAuthority;
    }

    public void SetAverageAuthority(int val)
    { 
        // Stored rather than recomputed, so readers see the value from when it was set, not the
        // current province state.
        _data.averageAuthority = val;
    }

    public int AverageHappiness()
    {
        return _data.averageHappiness;
    }

    public void SetAverageHappiness(int val)
    {
        _data.averageHappiness = val;
    }
    /////


    public bool DecitionWithRebelTaken() {

        return _data.decisionWithRebelsTaken;
    }

    public void TakeDecisionWithRebels() {
        // One-way flag; nothing in this class sets it back to false.
        _data.decisionWithRebelsTaken = true;
    }

    public bool RuleThroughAuthority() {
        return _data.ruleThroughAuthority;
    }

    public void SetRuleThroughAuthority(bool val) {
        // Writes both flags together, so againstRebels always matches ruleThroughAuthority after
        // this call. Tasks three and four, and two chapter-four dialogs, choose their authority or
        // happiness branch from ruleThroughAuthority.
        _data.ruleThroughAuthority = val;
        _data.againstRebels = val;
    }

    /////Chapter3

    public int TurnDialogWithArchbishop() {
        return _data.turnDialogWithArchbishop;
    }

    /// <summary>
    /// Converts an absolute turn to a chapter-three turn using chapterTurnZero[2], then takes the
    /// next free chapter-three turn. ConditionsDialogArchbishop passes the current turn plus two.
    /// Example: with chapter three starting at 80 and a current turn of 90, the booking is 12.
    /// </summary>
    public void TurnDialogWithArchbishop(int turn) {
        int off = turn - _data.chapterTurnZero[2];

        while (_data.turnsWithDialogs_ChapterThree.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterThree.Add(off);

        _data.turnDialogWithArchbishop = off;
    }

    /// <summary>
    /// Reads the flag that CheckTurn sets when Archbishop/3_7 opens; CheckTaskThree requires it to
    /// be true.
    /// </summary>
    public bool DialogWithArchBishopDone() {
        return _data.dialogWithArchbishopDone;
    }

    public bool ThirdTaskCompleted() {
        return _data.thirdTaskCompleted;
    }
    public void ThirdTaskCompletedDone() {
        _data.thirdTaskCompleted = true;
    }

    public int EndOfChapter3Dialog()
    {
        return _data.chapter3LastDialog;
    }

    public void EndOfChapter3Dialog(int turn)
    {

        // The turn is used as given; CheckTurn passes its chapter-relative turn plus one.
        int off = turn ;
        while (_data.turnsWithDialogs_ChapterThree.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterThree.Add(off);
        _data.chapter3LastDialog = off;

    }

    /////Chapter4

    public bool LastDialogWithRebels() {
        return _data.lastDialogWithRebelsDone;
    }
    public void LastDialogWithRebelsDone() {
        _data.lastDialogWithRebelsDone = true;
    }

    public int TurnLastDialogWithRebels() {
        return _data.turnLastDialogWithRebels;
    }

    public void TurnLastDialogWithRebels(int turn) {
        // Converts an absolute turn to a chapter-four turn using chapterTurnZero[3], then takes
        // the first free chapter-four turn. CheckTurn compares the result with its relative turn.
        int off = turn - _data.chapterTurnZero[3];

        while (_data.turnsWithDialogs_ChapterFour.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterFour.Add(off);

        _data.turnLastDialogWithRebels = off;
    }

    public int LastDialogChapterFour()
    {
        return _data.chapter4LastDialog;
    }

    public void LastDialogChapterFour(int turn)
    {

        // The turn is used as given, again the chapter-relative turn plus one from CheckTurn.
        int off = turn ;
        while (_data.turnsWithDialogs_ChapterFour.Contains(off))
        {
            off += 1;
        }
        _data.turnsWithDialogs_ChapterFour.Add(off);
        _data.chapter4LastDialog = off;

    }

    public int FortificationLevelsInBlockFour() {
        // Sums fortification levels of provinces 8, 15, 22, 23 and 24, counting only those whose
        // owner is 1. Example: four provinces owned at levels 2, 2, 1 and 1, with the fifth not
        // owned, gives 6, the CheckTaskFour threshold.
        int sum = 0;

        if(ProvinceAccess.pa.GetOwner(8) == 1) {
            sum += ProvinceAccess.pa.Fortification(8);
        }

        if (ProvinceAccess.pa.GetOwner(15) == 1)
        {
            sum += ProvinceAccess.pa.Fortification(15);
        }

        if (ProvinceAccess.pa.GetOwner(22) == 1)
        {
            sum += ProvinceAccess.pa.Fortification(22);
        }

        if (ProvinceAccess.pa.GetOwner(23) == 1)
        {
            sum += ProvinceAccess.pa.Fortification(23);
        }

        if (ProvinceAccess.pa.GetOwner(24) == 1)
        {
            sum += ProvinceAccess.pa.Fortification(24);
        }

        return sum;
    }

    public bool FourthTaskCompleted() {
        return _data.fourthTaskCompleted;
    }

    public void FourthTaskCompletedDone() {
        _data.fourthTaskCompleted = true;
    }

    ///Chapter5

    public bool DialogAboutTanks() {
        return _data.dialogAboutTanks;
    }

    public void DialogAboutTanksDone() {
        // Clears the flag, so DialogAboutTanks reads true while the tank dialog is still pending.
        _data.dialogAboutTanks = false;
    }

    public bool RumpiltzOccupied() {
        return _data.rumpiltzOccupied;
    }

    public void RumpiltzOccupiedDone()
    {
        _data.rumpiltzOccupied = true;
    }

    public bool IsTankSabotaged() {
        return _data.tankSabotaged;
    }

    public void SabotageTank(bool val) {
        // Stores the given value as is, so sabotage can also be set back to false.
        _data.tankSabotaged = val;
    }

    public void UnlockStiplitz() {
        _data.stiplitzUnlocked = true;
    }

    public bool IsStiplitzUnlocked() {
        return _data.stiplitzUnlocked;
    }

    public void MetTank() {
        _data.tankMet = true;
    }

    public bool TankMet() {
        return _data.tankMet;
    }

    public bool LastDialogWithGeneral() {
        return _data.lastDialogWithGeneral;
    }
    public void LastDialogWithGeneralDone() {
        _data.lastDialogWithGeneral = true;
    }

    //Register final decision
    public bool KillArchbishop() {
        return _data.killTheArchbishop;
    }
    public void KillArchbishop(bool val) {
        // Final decision; when true, chapter five opens Mathias/5_5 on its turn 9.
        _data.killTheArchbishop = val;
    }

    public bool KrovansWin() {
        return _data.letKrovansWin;
    }
    public void KrovansWin(bool val) {
        _data.letKrovansWin = val;
    }


    // Final battle conditions : 25 provinces taken, Infra lvl 2 in block 5, defense avg lvl 50 in block 5
    public  bool CanFightFinalBattle() {

        // Fails as soon as any of provinces 0 to 24 has an owner other than 1. It then needs
        // infrastructure level 2 or more on entry 21 of GameDataManager's province list, and an
        // average block-five defense of at least 50. Each call queries up to 25 owners, and
        // CheckTurn and ProvinceUnlocked can call it more than once per turn.
        for (int i = 0; i < 25; i++) {
            if (ProvinceAccess.pa.GetOwner(i) != 1) {
                return false;
            }
        }

        if(GameDataManager._gm.Provinces()[21].infrastructuresLvl < 2) {
            return false;
        }
        if (GetAverageDefenseBlockFive() < 50)
        {
            return false;
        }

        return true;
    }

    public int GetAverageDefenseBlockFive() {

        // Sums the defense of provinces 18 to 21 whose owner is 1, but always divides by 4, so a
        // province with another owner counts as zero. The result is rounded up. Example: 60 and 40
        // owned and the other two not gives 100/4 = 25; 50, 50, 50 and 51 gives 50.25, rounded to
        // 51.
        int sum = 0;
        if(ProvinceAccess.pa.GetOwner(18) == 1) {
            sum += ProvinceAccess.pa.GetDefense(18);
        }
        if (ProvinceAccess.pa.GetOwner(19) == 1)
        {
            sum += ProvinceAccess.pa.GetDefense(19);
        }
        if (ProvinceAccess.pa.GetOwner(20) == 1)
        {
            sum += ProvinceAccess.pa.GetDefense(20);
        }
        if (ProvinceAccess.pa.GetOwner(21) == 1)
        {
            sum += ProvinceAccess.pa.GetDefense(21);
        }

        return Mathf.CeilToInt(sum / 4f);

    }

    //Win/lose first riot
    public void LostFirstRiot() {
        // The first-riot outcome flags are only ever set to true in this class.
        _data.lostFirstRiot = true;
    }

    public bool FirstRiotDefeat() {
        return _data.lostFirstRiot;
    }

    public void WonFirstRiot() {
        _data.wonFirstRiot = true;
    }

    public bool FirstRiotVictory() {
        return _data.wonFirstRiot;
    }

    #endregion

    /// <summary>
    /// Runs once per new turn with the absolute turn number. Chapter one uses that number as is.
    /// Chapters two to five first make sure chapterTurnZero has an entry for their chapter, then
    /// subtract that start turn, so their fixed dialogs fire on turns counted from the chapter's
    /// start. Within each chapter, fixed turns are tested first in an else-if chain. The dynamic
    /// checks for bookings and goals run only on turns that match none of the fixed ones.
    /// </summary>
    public void CheckTurn (int newTurn)
    {

        if (_data.unlockedChapter == 1)
        {

            // Unless the chosen difficulty is 2, chapter one gives scheduled relief to every
            // player province. Turns 40 and 60 lower rebellious activity by 1 and raise authority
            // by 1. Turns 80, 120, 150, 200 and 230 lower rebellious activity by 5, 10, 10, 15 and
            // 25.
            if (Difficulty.diff.chosenDifficulty != 2)
            {
                if ( newTurn == 40)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -1);
                        ProvinceAccess.pa.AddToAuthority(i, 1);
                    }
                }
                else if (newTurn == 60)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -1);
                        ProvinceAccess.pa.AddToAuthority(i, 1);
                    }
                }
                else if (newTurn == 80)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -5);
                    }
                }
                else if (newTurn == 120)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -10);
                    }
                }
                else if (newTurn == 150)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -10);
                    }
                }
                else if (newTurn == 200)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -15);
                    }
                }
                else if (newTurn == 230)
                {
                    foreach (int i in GameDataManager._gm.PlayerProvinces())
                    {
                        ProvinceAccess.pa.AddToRebelliousActivity(i, -25);
                    }
                }
            }
            
            //Blinking alert / check objectives
            if (newTurn % 20 == 0) {
                // Every twentieth turn (20, 40, 60 and so on) makes the objectives panel blink.
                TacticalGUIManager.tgm.BlinkingObjectives(true);
            }


        }

        ////Dialog openings
        if (_data.unlockedChapter == 1)
        {
            // With a demo manager present, the demo ends once turn 25 is reached or the player
            // holds 5 or more provinces. That test comes first, so no later dialog in this chain
            // fires on those turns.
            if (DemoManager.demo != null) {

                if (newTurn >= 25 || GameDataManager._gm.PlayerProvinces().Count >= 5) {
                    DemoUI.demo.DemoOver();
                }
                else if (newTurn == 2) {
                    if (FirstMeetingWithVunstemberg())
                    {
                        FirstMeetingWithVunstembergDone();
                        DialogueUIManager._manager.OpenDialogue("Mathias/1_4");
                    }
                }
                else if (newTurn == 4)
                {
                    if (SecondMeetingWithVunstemberg())
                    {
                        SecondMeetingWithVunstembergDone();
                        DialogueUIManager._manager.OpenDialogue("Mathias/1_5");
                    }
                }
                else if (newTurn == 5)
                {
                    DialogueUIManager._manager.OpenDialogue("Mathias/RiotTimer_0");
                }
                else if (newTurn == 9)
                {
                    if (GameDataManager._gm.hasTributes)
                    {
                        Debug.Log(GameDataManager._gm.hasTributes);
                        DialogueUIManager._manager.OpenDialogue("Mathias/Tributes_0");
                    }
                }
                else if (newTurn == 12)
                {
                    // Demo only: turn 12 sends an analytics event with no parameters.
                    Analytics.CustomEvent("CampaignMiddle", new Dictionary<string, object>() { });
                }
                else if (newTurn == 16)
                {
                    if (FirstDialogBaron())
                    {
                        FirstDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_6");
                    }
                }
                else if (newTurn == 27)
                {
                    if (SecondDialogBaron())
                    {
                        SecondDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_7");
                    }
                }
                //check chapter1 task1
                else if (_data.unlockedChapter == 1)
                {
                    // Dynamic check, reached only on turns with no fixed dialog. The first Baron
                    // dialog also opens when 3 or 4 provinces are tamed. The second opens when the
                    // first has played and exactly 5 are tamed. A player ahead of schedule
                    // therefore sees them before turns 16 and 27.
                    int val = ChapterOneTamedProvinces();
                    if (FirstDialogBaron() && val >= 3 && val <= 4)
                    {
                        FirstDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_6");
                    }
                    else if (!FirstDialogBaron() && SecondDialogBaron() && val == 5)
                    {
                        SecondDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_7");
                    }

                    // CheckTaskOne marks task one complete when it passes, so Turg/1_8 opens once.
                    // The closing dialog is then booked from the next turn, and later turns only
                    // check that booking. Example: goal met on turn 33 books 34, where Mathias/1_9
                    // opens.
                    if (!FirstTaskCompleted())
                    {
                        if (CheckTaskOne())
                        {
                            DialogueUIManager._manager.OpenDialogue("Turg/1_8");
                            ChapterOneLastDialogTurn(newTurn + 1);
                        }
                    }
                    else
                    {
                        CheckChapterOneLastDialog(newTurn);
                    }
                }
            }

            else
            {

                //First meeting with vunstemberg
                if (newTurn == 2)
                {
                    // Outside the demo, the fixed chapter-one dialogs match the demo branch,
                    // without the demo-end test and the analytics event.
                    if (FirstMeetingWithVunstemberg())
                    {
                        FirstMeetingWithVunstembergDone();
                        DialogueUIManager._manager.OpenDialogue("Mathias/1_4");
                    }
                }
                //second meeting
                else if (newTurn == 4)
                {
                    if (SecondMeetingWithVunstemberg())
                    {
                        SecondMeetingWithVunstembergDone();
                        DialogueUIManager._manager.OpenDialogue("Mathias/1_5");
                    }
                }
                else if (newTurn == 5) {
                    DialogueUIManager._manager.OpenDialogue("Mathias/RiotTimer_0");
                }
                else if (newTurn == 9)
                {
                    if (GameDataManager._gm.hasTributes)
                    {
                        DialogueUIManager._manager.OpenDialogue("Mathias/Tributes_0");
                    }
                }
                //first dialog with baron
                else if (newTurn == 16)
                {
                    if (FirstDialogBaron())
                    {
                        FirstDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_6");
                    }
                }
                //second dialog
                else if (newTurn == 27)
                {
                    if (SecondDialogBaron())
                    {
                        SecondDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_7");
                    }
                }

                //check chapter1 task1
                else if (_data.unlockedChapter == 1)
                {
                    // Same dynamic Baron checks as the demo branch. A goal met on fixed turn 16 is
                    // first detected on turn 17, because fixed turns skip this block.
                    int val = ChapterOneTamedProvinces();
                    if (FirstDialogBaron() && val >= 3 && val <= 4)
                    {
                        FirstDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_6");
                    }
                    else if (!FirstDialogBaron() && SecondDialogBaron() && val == 5)
                    {
                        SecondDialogBaronDone();
                        DialogueUIManager._manager.OpenDialogue("Baron/1_7");
                    }

                    if (!FirstTaskCompleted())
                    {
                        if (CheckTaskOne())
                        {
                            DialogueUIManager._manager.OpenDialogue("Turg/1_8");
                            ChapterOneLastDialogTurn(newTurn + 1);
                        }
                    }
                    else
                    {
                        CheckChapterOneLastDialog(newTurn);
                    }


                }
            }
        }

        else if (_data.unlockedChapter == 2)
        {
            //for chapter 2, we recalculate the game turn to keep the sequence when passing previous chapter
            if(_data.chapterTurnZero.Count < 2) {
                // On an empty list this gives [0, currentTurn], making the current turn chapter
                // two's turn zero. FinishChapterOne normally stores that entry already.
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
            }
            // Example: chapter two started at absolute turn 50, so absolute turn 59 becomes 9 and
            // opens Turg/2_2.
            newTurn = newTurn - _data.chapterTurnZero[1];

            if (newTurn == 1)
            {
                DialogueUIManager._manager.OpenDialogue("Turg/2_0");
            }
            else if (newTurn == 4)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/2_1");
            }
            else if (newTurn == 9)
            {
                DialogueUIManager._manager.OpenDialogue("Turg/2_2");
            }
            else if (newTurn == 17)
            {
                DialogueUIManager._manager.OpenDialogue("Baron/2_5");
            }
            else if (newTurn == 19)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/2_7");
            }
            else
            {
                //checking dialogs dynamically
                if (newTurn == TurnDialogAboutGriselda() && !DialogAboutGriselda())
                {
                    // The Griselda and General dialogs each open on their booked chapter-two turn
                    // and set their done flag, so each plays once. Both flags are needed for
                    // CheckTaskTwo to pass.
                    DialogueUIManager._manager.OpenDialogue("Mathias/2_4");
                    DialogAboutGriseldaDone();
                }
                else if (newTurn == TurnDialogWithGeneral() && !DialogWithGeneral())
                {
                    DialogueUIManager._manager.OpenDialogue("General/2_6");
                    DialogWithGeneralDone();
                }
                else if (newTurn == EndOfChapter2Dialog())
                {
                    // The end dialog has no done flag; it opens when the relative turn equals the
                    // stored booking.
                    DialogueUIManager._manager.OpenDialogue("Turg/2_8");
                }
                //Checking second task
                if (!SecondTaskCompleted())
                {
                    // When CheckTaskTwo passes, it marks task two complete and records the Volmja
                    // outcome. The end dialog is therefore booked once, for the next free
                    // chapter-two turn from one turn later.
                    if(CheckTaskTwo()) {
                        EndOfChapter2Dialog(newTurn + 1);
                    }
                }
            }
        }

        else if (_data.unlockedChapter == 3)
        {
            if (_data.chapterTurnZero.Count < 3)
            {
                // On an empty list this gives [0, 0, currentTurn]. FinishChapterTwo normally
                // stores index 2.
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
            }
            newTurn = newTurn - _data.chapterTurnZero[2];

            if (newTurn == 1)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/3_0");
            }
            else if (newTurn == 6)
            {
                DialogueUIManager._manager.OpenDialogue("Major/3_1");
            }
            else if (newTurn == 7)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/3_2");
            }
            else if (newTurn == 13)
            {
                DialogueUIManager._manager.OpenDialogue("General/3_3");
            }
            else if (newTurn == 18)
            {
                // The turn-18 dialog depends on how Volmja was taken in chapter two.
                if(VolmjaTakenWithAuthority()) {
                    DialogueUIManager._manager.OpenDialogue("Ludolf/3_4");
                }
                else {
                    DialogueUIManager._manager.OpenDialogue("Griselda/3_5");
                }
                
            }
            else if (newTurn == 23)
            {
                DialogueUIManager._manager.OpenDialogue("Turg/3_6");
            }
            else
            {
                // Books the archbishop dialog once 3 of provinces 10 to 14 are held. The dialog
                // below opens as soon as the booking flag is set and the dialog has not played. It
                // does not compare against the booked turn, so it can open on the same turn the
                // booking is made.
                ConditionsDialogArchbishop();

                if (_data.turnDialogWithArchbishopSet && !_data.dialogWithArchbishopDone)
                {
                    DialogueUIManager._manager.OpenDialogue("Archbishop/3_7");
                    _data.dialogWithArchbishopDone = true;
                }
                else if (newTurn == EndOfChapter3Dialog())
                {
                    // Opens on the turn booked by EndOfChapter3Dialog(int), only on a turn where
                    // the archbishop dialog did not open.
                    DialogueUIManager._manager.OpenDialogue("Mathias/3_8");
                }

                // As in chapter 4, thirdTaskCompleted is set here once CheckTaskThree passes, so
                // the end dialog is booked once.
                if (!ThirdTaskCompleted())
                {
                    if (CheckTaskThree())
                    {
                        EndOfChapter3Dialog(newTurn + 1);
                        ThirdTaskCompletedDone();
                    }
                }
            }

        }

        else if (_data.unlockedChapter == 4)
        {
            if (_data.chapterTurnZero.Count < 4)
            {
                // On an empty list this gives three zeros and then the current turn as chapter
                // four's start.
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
            }
            newTurn = newTurn - _data.chapterTurnZero[3];

            if (newTurn == 1)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/4_0");
            }
            else if (newTurn == 3)
            {
                DialogueUIManager._manager.OpenDialogue("General/4_1");
            }
            else if (newTurn == 7)
            {
                // Ruling through authority picks Megler/4_3; otherwise Ludolf/4_2 opens.
                if(!RuleThroughAuthority()) {
                    DialogueUIManager._manager.OpenDialogue("Ludolf/4_2");
                }
                else {
                    DialogueUIManager._manager.OpenDialogue("Megler/4_3");
                }
               
            }
            else if (newTurn == 12)
            {
                DialogueUIManager._manager.OpenDialogue("Major/4_5");
            }
            else if (newTurn == 15)
            {
                DialogueUIManager._manager.OpenDialogue("Turg/4_6");
            }
            else if (newTurn == 18)
            {
                DialogueUIManager._manager.OpenDialogue("Archbishop/4_7");
            }
            else
            {
                // Books the rebels dialog once 4 of provinces 8, 15, 22, 23 and 24 are held.
                // Unlike the chapter-three archbishop dialog, it fires only on the exact booked
                // relative turn.
                ConditionsDialogRebels();

                //condition dialogs
                if (_data.lastDialogWithRebelsSet && !_data.lastDialogWithRebelsDone && (newTurn == TurnLastDialogWithRebels()))
                {
                    if (!RuleThroughAuthority())
                    {
                        // Without rule through authority, this dialog also ends the riots:
                        // riotsAreOver is set, the riot timer panel is hidden and a news item is
                        // posted.
                        DialogueUIManager._manager.OpenDialogue("Griselda/4_8");
                        //riots are over now
                        _data.riotsAreOver = true;
                        TacticalGUIManager.tgm.riotTimerUI.ShowTimerPanel(false);
                        TacticalMapManager.tmm.AddNews(1, "Riots are over", "The recurring riots are now over");
                    }
                    else
                    {
                        DialogueUIManager._manager.OpenDialogue("Ludolf/4_9");
                    }
                    // Marked after either branch; CheckTaskFour requires it.
                    _data.lastDialogWithRebelsDone = true;
                }

                else if (newTurn == LastDialogChapterFour())
                {
                    DialogueUIManager._manager.OpenDialogue("Mathias/4_10");
                }

                if (!FourthTaskCompleted())
                {
                    if (CheckTaskFour())
                    {
                        // Booked one turn later and flagged complete in the same step, so the
                        // chapter-four end dialog is booked once.
                        LastDialogChapterFour(newTurn + 1);
                        FourthTaskCompletedDone();
                    }
                }
            }

        }

        else if (_data.unlockedChapter == 5)
        {
            if (_data.chapterTurnZero.Count < 5)
            {
                // On an empty list this gives four zeros and then the current turn as chapter
                // five's start.
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(0);
                _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
            }
            newTurn = newTurn - _data.chapterTurnZero[4];

            if (newTurn == 1)
            {
                DialogueUIManager._manager.OpenDialogue("Mathias/5_0");
            }
            //we do the dialogs depending on the tank xml, beucauyz we need something dynamic
            else if (newTurn == 3)
            {
                DialogueUIManager._manager.OpenDialogue("Major/5_3");
            }
            else if (newTurn == 6)
            {
                DialogueUIManager._manager.OpenDialogue("Archbishop/5_2");
            }
            else if (newTurn == 9)
            {
                // Turn 9 opens Mathias/5_5 only when the final decision was to kill the
                // archbishop.
                if (KillArchbishop())
                {
                    DialogueUIManager._manager.OpenDialogue("Mathias/5_5");
                }
            }
            else
            {
                //dialogs are dynamic if dependant on events
                if (_data.turnDialogAboutTanks == newTurn && DialogAboutTanks())
                {
                    // The tank dialog runs on the turn stored in turnDialogAboutTanks while its
                    // pending flag is true. Clearing that flag keeps it to one showing.
                    DialogueUIManager._manager.OpenDialogue("Mathias/5_1");
                    DialogAboutTanksDone();
                }
                else if (_data.turnDialogAboutSabotage == newTurn && RumpiltzOccupied())
                {
                    DialogueUIManager._manager.OpenDialogue("Mathias/5_1_bis");
                    // After the sabotage dialog, the tank is marked met and a news item points to
                    // the new objective.
                    RumpiltzOccupiedDone();
                    MetTank();
                    TacticalMapManager.tmm.AddNews(3, "New Chapter objective added", "Look at the objectives panel for more details");
                }
                else if (CanFightFinalBattle() && !LastDialogWithGeneral()) {
                    // Once the final-battle conditions hold, the General's dialog plays once,
                    // guarded by its done flag.
                    DialogueUIManager._manager.OpenDialogue("General/5_4");
                    LastDialogWithGeneralDone();
                }

                // Independent of the chain above. When the final battle becomes possible, borders
                // and labels are refreshed and Stiplitz is flagged unlocked. The flag stops this
                // block from repeating.
                if(!IsStiplitzUnlocked() && CanFightFinalBattle()) {
                    TacticalMapManager.tmm.RefreshBorders();
                    StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
                    UnlockStiplitz();
                }
            }
         
        }

        
    }

    //Conditions for chapter dialogs
    //chapter 1
    //Condition to take into account the first task
    public bool CheckTaskOne()
    {
        //at least 6 provinces taken, each with a rebellious activity of 10 or below
        List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

        // Fewer than 6 provinces, including none, fails. Otherwise any province above 10
        // rebellious activity fails. On success the goal is marked complete here, so the check has
        // a side effect. Example: 6 provinces all at 10 or less passes; 7 with one at 11 fails.
        if (playerEmpries.Count < 6)
        {
            return false;
        }
        else {
            foreach (int i in playerEmpries)
            {
                if (ProvinceAccess.pa.GetRebelliousActivity(i) > 10)
                {
                    return false;
                }
            }
        }


        FirstTaskCompletedDone();

        return true;
    }

    public int ChapterOneTamedProvinces()
    {
        // Counts held provinces with rebellious activity of 10 or less, by starting from the total
        // and subtracting each province above 10. Example: 5 held with 2 above 10 gives 3, enough
        // for the first Baron dialog.
        List<int> playerEnpries = GameDataManager._gm.PlayerProvinces();

        int playerProv = playerEnpries.Count;

        foreach (int i in playerEnpries)
        {
            if (ProvinceAccess.pa.GetRebelliousActivity(i) > 10)
            {
                playerProv-=1;
            }
        }

        return playerProv;

    }

    //Chapter 2

    //Condition for task two
    public bool CheckTaskTwo() {
        //reveal / control (lvl) / provinces built / first dialogs
        List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

        // Needs all of provinces 5, 7, 9, 16 and 17 held, 3 or more mines and 3 or more quarries,
        // authority or happiness of 50 or more in province 16, and both the Griselda and General
        // dialogs played. Any unmet condition returns false with nothing changed.
        if (playerEmpries.Contains(5) && playerEmpries.Contains(7) && playerEmpries.Contains(9) && playerEmpries.Contains(16) && playerEmpries.Contains(17))
        {
            if (Mines() >= 3 && Quarries() >= 3)
            {
                if (ProvinceAccess.pa.GetAuthority(16) >= 50 || ProvinceAccess.pa.GetHappiness(16) >= 50)
                {

                    if (DialogAboutGriselda() && DialogWithGeneral())
                    {
                        // On success, Volmja counts as taken with authority only when province
                        // 16's authority is strictly higher than its happiness. A tie, such as 50
                        // and 50, records happiness.
                        SecondTaskCompletedDone();
                        //takenWithAuthority if provGreiy.auth > prov.happ
                        VolmjaTakenWithAuthority((ProvinceAccess.pa.GetAuthority(16) > ProvinceAccess.pa.GetHappiness(16)));
                        return true;
                    }

                    return false;

                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }
    //Setting Turn for dialog in chapter3 on arrival on prov 11 (first monastery)
    public void ConditionsDialogArchbishop() {
        // Runs until the booking is made, then does nothing. It counts held provinces among 10 to
        // 14; at 3 or more it sets the flag and books the dialog two turns from now, converted to
        // a chapter-three turn.
        if (!_data.turnDialogWithArchbishopSet) {
            List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

            int provincesCount = 0;
            if (playerEmpries.Contains(10))
            {
                provincesCount += 1;
            }
            if (playerEmpries.Contains(11))
            {
                provincesCount += 1;
            }
            if (playerEmpries.Contains(12))
            {
                provincesCount += 1;
            }
            if (playerEmpries.Contains(13))
            {
                provincesCount += 1;
            }
            if (playerEmpries.Contains(14))
            {
                provincesCount += 1;
            }
            if (provincesCount >= 3)
            {
                _data.turnDialogWithArchbishopSet = true;
                TurnDialogWithArchbishop(GameDataManager._gm.GetCurrentTurn() + 2);
            }
        }
    }

    //chapter4 dialog
    public void ConditionsDialogRebels()
    {
        // Same pattern for chapter four, using provinces 8, 15, 22, 23 and 24 and a threshold of
        // 4. The booking is made once, two turns ahead or on the next free chapter-four turn.
        if (!_data.lastDialogWithRebelsSet)
        {
            List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

            int provinces = 0;
            if (playerEmpries.Contains(8))
            {
                provinces += 1;
            }
            if (playerEmpries.Contains(15))
            {
                provinces += 1;
            }
            if (playerEmpries.Contains(22))
            {
                provinces += 1;
            }
            if (playerEmpries.Contains(23))
            {
                provinces += 1;
            }
            if (playerEmpries.Contains(24))
            {
                provinces += 1;
            }

            if (provinces >= 4)
            {
                _data.lastDialogWithRebelsSet = true;
                TurnLastDialogWithRebels(GameDataManager._gm.GetCurrentTurn() + 2);
            }

        }

    }

    ///Conditions for chapter task3
    public bool CheckTaskThree() {
        //- pasture lvls >= 5
        //- farm lvls >= 5
        // - command posts max >= lvl 3

        List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

        // Requires all of provinces 10 to 14 held, pasture and farm totals of 5 or more each, and
        // a command post of level 3 or more. When ruling through authority it also needs average
        // player authority of 50 or more; otherwise average happiness of 40 or more. The
        // archbishop dialog must have played. Unlike tasks one and two, this check does not mark
        // the goal complete; CheckTurn does that.
        if (playerEmpries.Contains(10) && playerEmpries.Contains(11) && playerEmpries.Contains(12) && playerEmpries.Contains(13) && playerEmpries.Contains(14))
        {
            if (PastureLevels() >= 5 && FarmLevels() >= 5 && MaxCommandPostLevel() >= 3)
            {
                //av auth >= 50 or av happ >= 40 in conquered provinces
                if (_data.ruleThroughAuthority)
                {
                    if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 50 && DialogWithArchBishopDone())
                    {
                        return true;
                    }
                    return false;

                }
                else
                {
                    if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 40 && DialogWithArchBishopDone())
                    {
                        return true;
                    }
                    return false;

                }
             

            }
            else{
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public void DebugTaskFour() {

        // Diagnostic helper. It adds province 23 to the player, which changes game state, then
        // logs the ownership tests, fortification sum, rule choice, averages and rebels-dialog
        // flag that CheckTaskFour evaluates.
        List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();
        GameDataManager._gm.AddPlayerProvince(23);

        Debug.Log(playerEmpries.Contains(8));
        Debug.Log(playerEmpries.Contains(15));
        Debug.Log(playerEmpries.Contains(22));
        Debug.Log(playerEmpries.Contains(23));
        Debug.Log(playerEmpries.Contains(24));
        Debug.Log(FortificationLevelsInBlockFour());
        Debug.Log(_data.ruleThroughAuthority);
        Debug.Log(ProvinceAccess.pa.GetAveragePlayerAuthority());
        Debug.Log(ProvinceAccess.pa.GetAveragePlayerHappiness());
        Debug.Log(ProvinceAccess.pa.GetAverageRebelliousActivity());
        Debug.Log(LastDialogWithRebels());


    }


    ///Conditions for chapter task4
    public bool CheckTaskFour()
    {
        //- fortifications block 04 >= 6
        // - average authority >= 50 or happiness >= 40
        // - average revolt <= 10
        List<int> playerEmpries = GameDataManager._gm.PlayerProvinces();

        // Requires all of provinces 8, 15, 22, 23 and 24 held, a block-four fortification sum of 6
        // or more, average rebellious activity of 10 or less, and the rebels dialog played. It
        // also needs average authority of 50 or more when ruling through authority, or average
        // happiness of 40 or more otherwise. It does not mark the goal complete.
        if (playerEmpries.Contains(8) && playerEmpries.Contains(15) && playerEmpries.Contains(22) && playerEmpries.Contains(23) && playerEmpries.Contains(24))
        {
            if (FortificationLevelsInBlockFour() >= 6)
            {
                //av rebellious in provinces <= 10
                if (_data.ruleThroughAuthority)
                {
                    if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 50 && ProvinceAccess.pa.GetAverageRebelliousActivity() <= 10 && LastDialogWithRebels())
                    {
                        return true;
                    }
                    return false;

                }
                else
                {
                    if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 40 && ProvinceAccess.pa.GetAverageRebelliousActivity() <= 10 && LastDialogWithRebels())
                    {
                        return true;
                    }
                    return false;

                }


            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
    }

    public void CheckChapterOneLastDialog(int turn) {
        // Opens Mathias/1_9 on the exact booked turn and marks it done, so it plays once; on any
        // other turn nothing happens.
        if (!ChapterOneLastDialog() && ChapterOneLastDialogTurn() == turn)
        {
            DialogueUIManager._manager.OpenDialogue("Mathias/1_9");
            ChapterOneLastDialogDone();
        }
    }

    /// <summary>
    /// Moves the campaign into chapter two. It unlocks the chapter, stores the current turn as
    /// chapter two's turn zero, opens the chapter panel, refreshes map visuals, grants 10
    /// experience, saves, and adds 1000 score when a score manager exists. The turn zero is written
    /// before the save, so the saved progress counts chapter-two turns from here.
    /// </summary>
    public void FinishChapterOne() {

        Analytics.CustomEvent("Chapter Two", new Dictionary<string, object>() { });
        //unlock chapter2
        UnlockChapter(2);
        //record time for chapter2
        if (_data.chapterTurnZero.Count < 2)
        {
            // A list shorter than two is replaced, not padded, giving [0, currentTurn]; a longer
            // list keeps its other entries.
            _data.chapterTurnZero = new List<int>();
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
        }
        else
        {
            _data.chapterTurnZero[1] = GameDataManager._gm.GetCurrentTurn();
        }
        
        // The panel index is one less than the chapter just unlocked.
        NewChapterPanel._panel.OpenChapter(1);

        ProvinceSpritesManager._manager.RefreshProvinces();
        TacticalMapManager.tmm.RefreshBorders();
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());

        MainCharacterManager._mcm.AddExperience(10);
        //we save chapter one progression. This call will also save the day/riots/time played
        GameDataManager._gm.SaveGameDataWithBackup();

        if(CampaignScoreManager._csm != null) {
            CampaignScoreManager._csm.AddToScore(1000);
        }

    }

    /// <summary>
    /// Same steps for chapter three, with its turn zero in index 2 and 20 experience.
    /// </summary>
    public void FinishChapterTwo() {

        Analytics.CustomEvent("Chapter Three", new Dictionary<string, object>() { });
        //unlock chapter3
        UnlockChapter(3);
        //record time for chapter3
        if (_data.chapterTurnZero.Count < 3)
        {
            _data.chapterTurnZero = new List<int>();
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
        }
        else
        {
            _data.chapterTurnZero[2] = GameDataManager._gm.GetCurrentTurn();
        }
        NewChapterPanel._panel.OpenChapter(2);

        ProvinceSpritesManager._manager.RefreshProvinces();
        TacticalMapManager.tmm.RefreshBorders();
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
        MainCharacterManager._mcm.AddExperience(20);
        //we save chapter progression. This call will also save the day/riots/time played
        GameDataManager._gm.SaveGameDataWithBackup();

        if (CampaignScoreManager._csm != null) {
            CampaignScoreManager._csm.AddToScore(1000);
        }

    }

    /// <summary>
    /// Same steps for chapter four, with its turn zero in index 3 and 30 experience.
    /// </summary>
    public void FinishChapterThree() {
        Analytics.CustomEvent("Chapter Four", new Dictionary<string, object>() { });
        //unlock chapter4
        UnlockChapter(4);
        //record time for chapter4
        if (_data.chapterTurnZero.Count < 4)
        {
            _data.chapterTurnZero = new List<int>();
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
        }
        else
        {
            _data.chapterTurnZero[3] = GameDataManager._gm.GetCurrentTurn();
        }
        NewChapterPanel._panel.OpenChapter(3);

        ProvinceSpritesManager._manager.RefreshProvinces();
        TacticalMapManager.tmm.RefreshBorders();
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
        MainCharacterManager._mcm.AddExperience(30);
        //we save chapter progression. This call will also save the day/riots/time played
        GameDataManager._gm.SaveGameDataWithBackup();

        if (CampaignScoreManager._csm != null) {
            CampaignScoreManager._csm.AddToScore(1000);
        }

    }

    /// <summary>
    /// Same steps for chapter five, with its turn zero in index 4 and 40 experience.
    /// </summary>
    public void FinishChapterFour() {
        Analytics.CustomEvent("Chapter Five", new Dictionary<string, object>() { });
        //unlock chapter5
        UnlockChapter(5);
        //record time for chapter5
        if (_data.chapterTurnZero.Count < 5)
        {
            _data.chapterTurnZero = new List<int>();
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(0);
            _data.chapterTurnZero.Add(GameDataManager._gm.GetCurrentTurn());
        }
        else
        {
            _data.chapterTurnZero[4] = GameDataManager._gm.GetCurrentTurn();
        }
        NewChapterPanel._panel.OpenChapter(4);
        ProvinceSpritesManager._manager.RefreshProvinces();
        TacticalMapManager.tmm.RefreshBorders();
        StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());

        MainCharacterManager._mcm.AddExperience(40);

        //we save chapter progression. This call will also save the day/riots/time played
        GameDataManager._gm.SaveGameDataWithBackup();

        if (CampaignScoreManager._csm != null) {
            CampaignScoreManager._csm.AddToScore(1000);
        }

    }

    //Chapter 3 : rebels rises call x3 at start
    public void SpawnThreeRiots() {
        // Picks three different held provinces at random by removing each pick from the list
        // before the next draw, then starts a riot and posts a news item for each. It needs at
        // least three held provinces: with fewer, the draw reads index 0 of an empty list and
        // throws.
        List<int> emps = GameDataManager._gm.PlayerProvinces();
        List<int> slots = new List<int>();

        for(int i = 0; i < 3; i++) {
            int randProvIndex = UnityEngine.Random.Range(0, emps.Count);
            int foo = emps[randProvIndex];
            emps.RemoveAt(randProvIndex);
            slots.Add(foo);
        }

        foreach(int p in slots) {
            TacticalMapManager.tmm.asm.StartRiot(p);
            TacticalMapManager.tmm.AddNews(1, "Riots in #A.", new string[] { ProvinceAccess.pa.GetName(p) }, "The rebels are burning everything! Riots began in #A.", new string[] { ProvinceAccess.pa.GetName(p) });
        }

    }

    #region ChapterManagement
    /// Chapters functions 
    
    //unlocking chapters
    public int UnlockedChapter() {
        return _data.unlockedChapter;
    }

    public void UnlockChapter(int chapterToUnlock) {
        // Chapter n is stored at index n-1, so chapter 1 is index 0. n must be at least 1 and
        // within the array. The unlocked chapter then becomes the current one.
        _data.unlockedChapters[chapterToUnlock - 1] = true;
        _data.unlockedChapter = chapterToUnlock;
    }

    //Check if the province is accessible to the player
    public bool ProvinceUnlocked(int province)
    {
        // A province is open when it appears in the list of any chapter up to the current one.
        // Province 25 is the exception in campaign mode, where it also needs CanFightFinalBattle.
        // Example: with chapter 3 unlocked, lists 0, 1 and 2 are searched.
        for (int i = 0; i < _data.unlockedChapter; i++) {
            if (province != 25) {
                if (clustersForChapters[i].Contains(province)) {
                    return true;
                }
            } else {
                if (!IsCampaignActive()) {
                    if (clustersForChapters[i].Contains(province)) {
                        return true;
                    }
                } else {
                    if (clustersForChapters[i].Contains(province) && CanFightFinalBattle()) {
                    
                        return true;
                    }
                }

            }
        }
        return false;
    }

    //Check if  smething is availble in demo
    public bool IsProvinceAvailable(int province) {
        // Only outside the campaign with a demo manager present is the map limited, to provinces 0
        // to 4 and 6. In every other case each province counts as available.
        if(!IsCampaignActive() && DemoManager.demo != null) {
            if(province == 0 || province == 1 || province == 2 || province == 3 || province == 4 || province == 6) {
                return true;
            }
            else {
                return false;
            }
        }

        return true;
    }

    void Update() {
    }

    public void LoadChaptersData() {
        // Rebuilds both lists from scratch in XML order, so names and province lists share indexes
        // with chapters. Each added province list is the Chapter's own List object, not a copy.
        // Without XMLsManager, the earlier lists stay.
        if (XMLsManager._manager != null) {

            chaptersNames = new List<string>();
            clustersForChapters = new List<List<int>>();

            chapters = XMLsManager._manager.LoadXMLChapters();


            foreach (Chapter c in chapters) {
                chaptersNames.Add(c.chapterSubtitle);
                clustersForChapters.Add(c.provinces);
            }
        }
    }

    #endregion




}
