using System.Collections.Generic;

/// <summary>
/// Data class for a whole dialogue, with its speakers and entries
/// </summary>
public class Dialogue
{
    // Speakers, by order of appearance
    public Dictionary<int, string> speakers;

    // Side of the first speaker
    public int startingSide;
    /// <summary>
    /// Set only when the file has a skippable node; otherwise false.
    /// </summary>
    public bool skippable;

    // Entries of the dialogue, with their id
    public List<KeyValuePair<int, DialogueEntry>> entries;

    public Dialogue()
    {
        speakers = new Dictionary<int, string>();
        // Entries keep file order and allow repeated ids, unlike speakers.
        entries = new List<KeyValuePair<int, DialogueEntry>>();
    }
}
