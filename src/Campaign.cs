/*
 * Holds a campaign's progress as plain public fields: which chapters are open, a starting turn per
 * chapter, and per-chapter flags, counters and turn markers that other code reads and sets. The
 * constructor fills the chapter lists and the sets of turns on which each chapter has dialogs.
 * Every other field keeps its initializer or the C# default (false, 0 or null). Nothing here
 * enforces order or ranges, so callers decide what each flag or turn means and when it changes.
 */
using System.Collections.Generic;

public class Campaign
{
	// list of bools representing whether we have unlocked nth chapter
	public List<bool> unlockedChapters;

	// turn zero for nth chapter
	public List<int> chapterTurnZero;

	/// <summary>
	/// Starts at 1 and is stored apart from unlockedChapters; nothing in this class keeps the two
	/// in step.
	/// </summary>
	public int unlockedChapter = 1;

	public bool campaignActive;

	// Campaign achievement requirement variables
		// Chapter 1
			public bool firstVisitToResearch = true;
			/// <summary>
			/// Like the field above, this starts true in a new Campaign, while chapter fields
			/// written without an initializer start false.
			/// </summary>
			public bool firstMeetingWithVunstemberg = true;
			public bool secondMeetingWithVunstemberg = true;
			public bool firstBattle = true;
			public bool firstDefeat = true;
			public bool wonFirstRiot;
			public bool lostFirstRiot;
			public bool firstEventPrevention = true;
			public bool firstDialogBaron = true;
			public bool secondDialogBaron = true;
			public bool unskipped = true;
			public bool invictus = true;
			/// <summary>
			/// Filled by the constructor with chapter one's dialog turns; as a HashSet it ignores a
			/// repeated turn and answers Contains checks without scanning.
			/// </summary>
			public HashSet<int> turnsWithDialogs_ChapterOne;
			public bool firstTaskCompleted;
			/// <summary>
			/// Starts at -1, below every turn in the dialog sets, which hold only positive numbers.
			/// </summary>
			public int chapterOneLastDialogTurn = -1;
			public bool chapterOneLastDialog;
		// Chapter 2
			public HashSet<int> turnsWithDialogs_ChapterTwo;
			public bool firstDialogWithGriselda;
			public int turnDialogAboutGriselda = -1;
			public bool dialogAboutGriselda;
			public bool dialogAboutGliders;
			public int turnDialogWithGeneral = -1;
			public bool dialogWithGeneral;
			public bool secondTaskCompleted;
			public int chapter2LastDialog = -1;
		// Chapter 3
			public int builtMines;
			public int builtQuarries;
			public HashSet<int> turnsWithDialogs_ChapterThree;
			public int buildFarmLevels;
			public int buildPastureLevels;
			public int maxCommandPostLevel;
			public int turnArrivalArchbishop;
			public bool dialogWithArchbishopDone;
			public bool decisionWithRebelsTaken;
			public int averageAuthority;
			public int averageHappiness;
			public bool volmjaTakenWithAuthority = true;
			public bool ruleThroughAuthority = true;
			public bool dialogWithArchbishop = true;
			public bool turnDialogWithArchbishopSet;
			public int turnDialogWithArchbishop;
			public int closingDialogTurn;
			public bool closingChapterDialog = true;
			public bool thirdTaskCompleted;
			public int chapter3LastDialog;
		// Chapter 4
			public HashSet<int> turnsWithDialogs_ChapterFour;
			public int turnLastDialogWithRebels = -1;
			public bool lastDialogWithRebelsSet = false;
			public bool lastDialogWithRebelsDone = false;
			public bool riotsAreOver;
			public bool fourthTaskCompleted;
			public bool chapter4LastDialogSet;
			public int chapter4LastDialog;
		// Chapter 5
			public bool againstTheChurch;
			public bool againstTheKrovan;
			public HashSet<int> turnsWithDialogs_ChapterFive;
			public bool rumpiltzOccupied;
			public bool tankMet = false;
			public bool dialogAboutTanks = true;
			public int turnDialogAboutTanks = -1;
			public int turnDialogAboutSabotage = -1;
			public bool tankSabotaged;
			public bool stiplitzUnlocked;
			public bool lastDialogWithGeneral;
			public bool killTheArchbishop;
			public bool letKrovansWin;
			public bool controlVolmjaAuthority;
			public bool controlVolmjaHappiness;
			public bool againstRebels;
			public bool againstKrovans;
			public bool againstChurch;
			public bool killedTheArchbishop;
			public bool lettheKrovansWin;
			public bool finishedGame;

	public Campaign() {
		// Five entries with only index 0 true, so a new campaign has exactly one open chapter.
		unlockedChapters = new List<bool>();
		unlockedChapters.Add(true);
		unlockedChapters.Add(false);
		unlockedChapters.Add(false);
		unlockedChapters.Add(false);
		unlockedChapters.Add(false);

		// Six entries, all 0; reading an index past the last entry of either list throws
		// ArgumentOutOfRangeException.
		chapterTurnZero = new List<int>();
		chapterTurnZero.Add(0);
		chapterTurnZero.Add(0);
		chapterTurnZero.Add(0);
		chapterTurnZero.Add(0);
		chapterTurnZero.Add(0);
		chapterTurnZero.Add(0);

		// Each chapter gets its own set so it can list its own turns; chapter one holds six turns,
		// from 2 up to 27.
		turnsWithDialogs_ChapterOne = new HashSet<int>();
		turnsWithDialogs_ChapterOne.Add(2);
		turnsWithDialogs_ChapterOne.Add(4);
		turnsWithDialogs_ChapterOne.Add(5);
		turnsWithDialogs_ChapterOne.Add(9);
		turnsWithDialogs_ChapterOne.Add(16);
		turnsWithDialogs_ChapterOne.Add(27);

		turnsWithDialogs_ChapterTwo = new HashSet<int>();
		turnsWithDialogs_ChapterTwo.Add(1);
		turnsWithDialogs_ChapterTwo.Add(4);
		turnsWithDialogs_ChapterTwo.Add(9);
		turnsWithDialogs_ChapterTwo.Add(17);
		turnsWithDialogs_ChapterTwo.Add(19);

		turnsWithDialogs_ChapterThree = new HashSet<int>();
		turnsWithDialogs_ChapterThree.Add(1);
		turnsWithDialogs_ChapterThree.Add(6);
		turnsWithDialogs_ChapterThree.Add(7);
		turnsWithDialogs_ChapterThree.Add(13);
		turnsWithDialogs_ChapterThree.Add(18);
		turnsWithDialogs_ChapterThree.Add(23);

		turnsWithDialogs_ChapterFour = new HashSet<int>();
		turnsWithDialogs_ChapterFour.Add(1);
		turnsWithDialogs_ChapterFour.Add(3);
		turnsWithDialogs_ChapterFour.Add(7);
		turnsWithDialogs_ChapterFour.Add(8);
		turnsWithDialogs_ChapterFour.Add(12);
		turnsWithDialogs_ChapterFour.Add(15);
		turnsWithDialogs_ChapterFour.Add(18);

		// Chapter five lists four turns, the fewest of any chapter, ending at 9.
		turnsWithDialogs_ChapterFive = new HashSet<int>();
		turnsWithDialogs_ChapterFive.Add(1);
		turnsWithDialogs_ChapterFive.Add(5);
		turnsWithDialogs_ChapterFive.Add(7);
		turnsWithDialogs_ChapterFive.Add(9);
	}
}
