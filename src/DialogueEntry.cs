/*
 * Holds the data for one dialogue entry: its text, the next entry's id, prediction flags, speaker
 * and attitude, plus tables keyed by choice id for choice targets, consequences and actions. The
 * constructor creates all six collections, so loaders such as MissionManager.LoadDialogue can add
 * to them without null checks. The two Add helpers group several values under one choice id by
 * creating that id's list on first use.
 */
using System.Collections.Generic;

/// <summary>
/// Helper class for Dialogues that has its speaker, text to say, etc
/// </summary>
public class DialogueEntry
{
    // Text to say
    public string fixedEntry;
    /// <summary>
    /// LoadDialogue keys this by condition: 0 holds province_name text, and a prediction level
    /// holds text from a "full" attribute.
    /// </summary>
    public Dictionary<int, string> conditionalFixedEntry;

    public int ID;
    public KeyValuePair<int, int> boundSource;
    public int next;

    // Prediction data
    public int predictionLevel;
    public bool prediction;
    public bool provinceName;

    public string speaker;
    public string attitude;

    // Choices data
    public bool multiChoice;
    public List<KeyValuePair<string, int>> possibleChoices;
    public List<KeyValuePair<int, int>> moodsChoices;
    public Dictionary<int, int> nextForChoices;
    public Dictionary<int, List<KeyValuePair<string, int>>> choicesConsequences;
    public Dictionary<int, List<KeyValuePair<string, string>>> actionChoices;

    public DialogueEntry()
    {
        possibleChoices = new List<KeyValuePair<string, int>>();
        moodsChoices = new List<KeyValuePair<int, int>>();
        nextForChoices = new Dictionary<int, int>();
        conditionalFixedEntry = new Dictionary<int, string>();
        choicesConsequences = new Dictionary<int, List<KeyValuePair<string, int>>>();
        actionChoices = new Dictionary<int, List<KeyValuePair<string, string>>>();
    }

    /// <summary>
    /// Adds a consequence to the given choice
    /// </summary>
    public void AddChoiceConsequence(int opt, KeyValuePair<string, int> newKvp)
    {
        // Example: the first call for opt 2 creates its list and adds one pair. A later call for
        // opt 2 only appends.
        if (choicesConsequences.ContainsKey(opt))
        {
            choicesConsequences[opt].Add(newKvp);
            return;
        }

        choicesConsequences.Add(opt, new List<KeyValuePair<string, int>>());
        choicesConsequences[opt].Add(newKvp);
    }

    /// <summary>
    /// Adds an action to the given choice
    /// </summary>
    public void AddActionType(int opt, KeyValuePair<string, string> newKvp)
    {
        if (actionChoices.ContainsKey(opt))
        {
            actionChoices[opt].Add(newKvp);
            return;
        }

        actionChoices.Add(opt, new List<KeyValuePair<string, string>>());
        actionChoices[opt].Add(newKvp);
    }
}
