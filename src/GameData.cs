/*
 * A save-slot snapshot: plain public fields cover resources, officers, provinces, random events,
 * tribute timing, tutorial flags, camera state and the research queue. Other code reads and writes
 * these fields directly. ActivateTributes is the only behaviour. The constructor rebuilds the
 * collections, so a new instance starts with empty, non-null containers. It also creates a fresh
 * Heimer, whose constructor reads Difficulty.diff.mods. Difficulty.diff must therefore be set
 * before any GameData is constructed, and the new Heimer's starting stats come from whatever
 * difficulty is active at that moment.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Used to save all the data of the hall before switching to the campaign and then stored back into gamedatamanager
/// This is used instead of the prefs as user can have multiple save slots
/// </summary>
public class GameData
{
    public int saveSlot = 0;
    public int difficulty;
    public int currentTurn;
    public int HQProvince;
    public int score;


    // Hall
    public int gold = 0;
    public int wood = 0;
    public int stone = 0;
    public int iron = 0;

    // board
    public List<int> battleBoardIDs = new List<int> {-1, -1, -1};

    // main map
    public int turnLastOfficer;

    // governor
    public Dictionary<int, Officer> officers = new Dictionary<int, Officer> ();
    /// <summary>
    /// These officer lists hold int ids only; the Officer objects live in the officers dictionary
    /// above.
    /// </summary>
    public List<int> playerOfficersIDs = new List<int>();
    public HashSet<int> enemyOfficersIDs = new HashSet<int>();
    public List<int> officersUnderInvestigationsIDs = new List<int>();

    // battle
    public Battle currentBattle = new Battle ();
    /// <summary>
    /// Only currentBattle and boardData among the reference fields are left to their field
    /// initializers or rebuilt once; currentBattle is not recreated by the constructor.
    /// </summary>
    public BoardData boardData = new BoardData();

    // Notifications in General Prompt
    public List <KeyValuePairIntNews> turnNews = new List<KeyValuePairIntNews> ();

    // Tactical Encyclopedia
    public HashSet <string> unitsAlreadyAppeared = new HashSet<string>();
    public HashSet <string> newUnitsThisRound = new HashSet<string>();
    public bool allActionsSolved = true;

    // provinces
    public Dictionary<int, Province> provinces;
    /// <summary>
    /// Province ids owned by the player; the Province objects are stored in the provinces
    /// dictionary, which has no field initializer and is created only in the constructor.
    /// </summary>
    public List<int> playerProvinces = new List<int>() { };
    public bool isFirstTutorialBattle;
    public bool tutorialActivated = false;
    public int tutorialStep;
    public bool governorTutorialStarted = false;
    public bool isFirstDialogue;

    // Random Events
    public Dictionary<int, RandomEvent> globalRandomEvents;
    /// <summary>
    /// The two event dictionaries, the two occurred-event lists, detectedIncomingEvents and
    /// eventsPrevention get no field initializer; the constructor alone creates them.
    /// </summary>
    public Dictionary<int, RandomEvent> localRandomEvents;

    public List<int> alreadyOccurredPositiveEvents;
    public List<int> alreadyOccurredNegativeEvents;
    public int turnToNext;
    public int turnOfNextEvent = 0;
    public bool randomEventReady = false;
    public int randomEventModifierRE;
    public int governorsLoyaltyModifierRE;
    public int luckModifierRE;
    public int leadershipModifierRE;
    public int empathyModifierRE;
    public int selfControlModifierRE;
    public int managementModifierRE;
    public Dictionary<int, KeyValuePairIntInt> detectedIncomingEvents;
    public Dictionary<int, KeyValuePairStringInt> eventsPrevention;

    // Attack Scout Action
    public Dictionary<int, AttackScoutAction> attackScoutActions = new Dictionary<int, AttackScoutAction>();
    /// <summary>
    /// Recreated empty by the constructor together with attackScoutActions.
    /// </summary>
    public HashSet<int> readyActions = new HashSet<int>();

    // time and tutorials
    public Vector3 cameraPosition;
    public float orthographicSize;
    public bool isDay = true;
    public bool tutorialActive = false;
    public bool battleTutorialShowed = false;
    public bool mainMapTutorialShowed = false;
    public bool firstLoading = true;
    public bool openWhenBackFromMegler = false;
    public bool firstPreventionDone = false;
    public bool comingFromBattle;

    // timer
    public int timerDuration = 12;
    /// <summary>
    /// Stored alongside timerDuration with its own default of 6.
    /// </summary>
    public int krovanTimerDuration = 6;

    // Data Manager instance
    public Heimer heimerData;

    // risePopup
    public bool riotTimerActive = false;
    public int turnsToRiot;
    public int modifierToTurns; 

    // krovan
    public bool krovanAttacksActive = false;

    // evangeline
    public bool isFirstScouting = true;
    /// <summary>
    /// The constructor sets this to 3 again, as well as isFirstScouting to true.
    /// </summary>
    public int easyScoutingsLeft = 3;

    // tribute
    public int currentTotalTributeIndex;
    public int failedTributePayments = 0;
    public int successfullTributePayments = 0;
    public bool firstPaymentMade;
    public bool lastTributePaid;
    public float currentAuthorityModifier;
    public float currentMoraleModifier;
    public bool tributesActive = false;
    public int turnNextTribute;
    public int turnsToNextTribute;
    public bool tributeTurnBlockOn = false;

    // unit movement battle start
    public Dictionary<int, List<int>> battleResults = new Dictionary<int, List<int>>();

    // Research Queue
    public Queue<string> researchQueue = new Queue<string> ();

    /// <summary>
    /// Starts the tribute schedule 30 turns ahead. For example, with currentTurn 12,
    /// turnNextTribute becomes 42, the countdown turnsToNextTribute becomes 30, and the
    /// total-tribute index restarts at 1. The parameter shadows the currentTurn field, which this
    /// method leaves unchanged.
    /// </summary>
    public void ActivateTributes (int currentTurn)
    {
        tributesActive = true;
        turnNextTribute = currentTurn + 30;
        turnsToNextTribute = 30;
        currentTotalTributeIndex = 1;
    }

    /// <summary>
    /// Replaces the collections built by the field initializers with new empty ones and creates
    /// those that have none, so nothing from a previous slot can leak in through a shared
    /// container.
    /// </summary>
    public GameData ()
    {
        gold = wood = stone = iron = 0;
        isFirstScouting = true;
        easyScoutingsLeft = 3;

        officers = new Dictionary<int, Officer> ();
        playerOfficersIDs = new List<int> ();
        enemyOfficersIDs = new HashSet<int> ();
        battleBoardIDs = new List<int> { -1, -1, -1 };
        officersUnderInvestigationsIDs = new List<int>();
        turnNews = new List<KeyValuePairIntNews> ();

        unitsAlreadyAppeared = new HashSet<string> ();
        newUnitsThisRound = new HashSet<string>();

        provinces = new Dictionary<int, Province> ();
        playerProvinces = new List<int> ();

        globalRandomEvents = new Dictionary<int, RandomEvent> ();
        localRandomEvents = new Dictionary<int, RandomEvent> ();
        alreadyOccurredNegativeEvents = new List<int>();
        alreadyOccurredPositiveEvents = new List<int>();

        attackScoutActions = new Dictionary<int, AttackScoutAction> ();
        readyActions = new HashSet<int> ();

        // Constructing Heimer reads Difficulty.diff.mods for its base stats and luck, so this line
        // needs Difficulty.diff to exist.
        heimerData = new Heimer ();
        detectedIncomingEvents = new Dictionary<int, KeyValuePairIntInt> ();
        eventsPrevention = new Dictionary<int, KeyValuePairStringInt> ();

        boardData = new BoardData();

        // Starts with no entries; values are lists of ints keyed by int.
        battleResults = new Dictionary<int, List<int>> ();

        researchQueue = new Queue<string> ();
    }
}
