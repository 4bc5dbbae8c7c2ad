using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Data class for a mission, with its texts, bounds, rewards and dialogues
/// </summary>
public class Mission
{
    //Editor atributes
    public bool primary;
    public bool tutorial;

    // Id of the mission
    public int missionID;
    public string missionName;
    /// <summary>
    /// Mission texts are keyed by an integer index, as are dialoguesNames below.
    /// </summary>
    public Dictionary<int, string> missionTexts;

    // Province that should be selected on mission start
    public string missionSource;

    // Bound conditions at which mission should stop appearing
    public bool conquestBound;
    /// <summary>
    /// Collections here are never created in this class, so a new Mission has them null.
    /// </summary>
    public bool turnBound;

    // Result of the mission
    public int result;

    // Rewards
    public List<KeyValuePair<string, int>> rewards;

    // Dialogu name
    public Dictionary<int, string> dialoguesNames;

}
