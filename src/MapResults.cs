/// <summary>
/// Arcade record of one map: runs, victories and best stars per difficulty, scores, play time and
/// the battle stats summed over every run.
/// </summary>
[System.Serializable]
public class MapResults
{
    public int mapID;
    //scores
    public int totalScore;
    public int maxScore;
    //difficulty of maxScore; -1 until the map is played
    public int maxScoreDifficulty;
    //play time
    public int hoursPlayed;
    public int minutesPlayed;
    public int secondsPlayed;
    //runs and victories
    public int totalRuns;
    public int easyRuns;
    public int intermediateRuns;
    public int hardRuns;
    public int victoriesEasy;
    public int victoriesIntermediate;
    public int victoriesHard;
    //best stars (0 to 3) per difficulty
    public int maxStarsEasy;
    public int maxStarsIntermediate;
    public int maxStarsHard;
    //stats
    public int experience;
    public int totalKills;
    public int totalDamageToTowers;
    public int totalDamageRepaired;
    public int killedWorkers;
    public int killedSoldiers;

    public MapResults()
    {
        maxScoreDifficulty = -1;
    }

    public MapResults(int mapID)
    {
        this.mapID = mapID;
        maxScoreDifficulty = -1;
    }
}
