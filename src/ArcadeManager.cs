using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Persistent arcade manager: holds the arcade save (_data), the map being played and its
/// results, and records each finished battle. A map with three stars on a difficulty has that
/// difficulty's medal (bronze easy, silver intermediate, gold hard).
/// </summary>
public class ArcadeManager : MonoBehaviour
{
    public static ArcadeManager _manager;

    public ArcadeData _data = new ArcadeData();
    //map being played and its entry in _data
    public MapInfo mapInfo;
    public MapResults mapResults;
    public DateTime startedPlayingMap;

    /// <summary>
    /// First instance persists across scenes and later copies destroy themselves.
    /// </summary>
    private void Awake()
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Reads the arcade save, or writes the current data as the first one.
    /// </summary>
    public IEnumerator InitArcadeData()
    {
        yield return StartCoroutine(SaveLoadManager._slm.InitArcadeSave());
    }

    public void SaveArcadeData()
    {
        SaveLoadManager._slm.SaveArcadeData();
    }

    public void SelfDestroy()
    {
        Destroy(gameObject);
    }

    #region MAPS
    public bool IsMapUnlocked(int mapID)
    {
        return _data.unlockedMaps.Contains(mapID);
    }

    public bool IsMapWon(int mapID)
    {
        MapResults results = MapResults(mapID);
        return results.victoriesEasy + results.victoriesIntermediate + results.victoriesHard > 0;
    }

    public void UnlockAllMaps()
    {
        foreach (int mapID in AssetsBundleManager._abm.ListAllMaps())
        {
            _data.unlockedMaps.Add(mapID);
        }
    }

    /// <summary>
    /// The stored results of the map; a map never played gets an empty entry.
    /// </summary>
    public MapResults MapResults(int mapID)
    {
        if (!_data.mapsResults.ContainsKey(mapID))
        {
            _data.mapsResults.Add(mapID, new MapResults(mapID));
        }
        return _data.mapsResults[mapID];
    }

    public void ReplaceMapResult(int mapID, MapResults results)
    {
        _data.mapsResults[mapID] = results;
    }
    #endregion

    #region RESULTS
    /// <summary>
    /// Adds the time since startedPlayingMap to the map's play time and restarts the count.
    /// </summary>
    public void UpdatePlayingTime()
    {
        TimeSpan total = new TimeSpan(mapResults.hoursPlayed, mapResults.minutesPlayed, mapResults.secondsPlayed).Add(DateTime.Now - startedPlayingMap);
        mapResults.hoursPlayed = (int)total.TotalHours;
        mapResults.minutesPlayed = total.Minutes;
        mapResults.secondsPlayed = total.Seconds;
        startedPlayingMap = DateTime.Now;
    }

    /// <summary>
    /// Records a run of the current map. Every star above the best one so far on that difficulty
    /// gives a research point; the points gained are returned. For example, 3 stars on a
    /// difficulty whose best was 1 gives 2 points.
    /// </summary>
    public int UpdateResultsScores(int difficulty, int score, int stars, bool victory)
    {
        int newStars = 0;
        mapResults.totalRuns++;
        mapResults.totalScore += score;
        if (score > mapResults.maxScore || mapResults.maxScoreDifficulty == -1)
        {
            mapResults.maxScore = score;
            mapResults.maxScoreDifficulty = difficulty;
        }

        switch (difficulty)
        {
            case 0:
                mapResults.easyRuns++;
                if (victory)
                    mapResults.victoriesEasy++;
                newStars = Mathf.Max(stars - mapResults.maxStarsEasy, 0);
                mapResults.maxStarsEasy = Mathf.Max(stars, mapResults.maxStarsEasy);
                break;
            case 1:
                mapResults.intermediateRuns++;
                if (victory)
                    mapResults.victoriesIntermediate++;
                newStars = Mathf.Max(stars - mapResults.maxStarsIntermediate, 0);
                mapResults.maxStarsIntermediate = Mathf.Max(stars, mapResults.maxStarsIntermediate);
                break;
            case 2:
                mapResults.hardRuns++;
                if (victory)
                    mapResults.victoriesHard++;
                newStars = Mathf.Max(stars - mapResults.maxStarsHard, 0);
                mapResults.maxStarsHard = Mathf.Max(stars, mapResults.maxStarsHard);
                break;
        }
        _data.researchPoints += newStars;

        if (LeaderboardsManager._lm != null)
        {
            StartCoroutine(LeaderboardsManager._lm.UpdateMapScore("M_" + mapResults.mapID, score));
        }
        UpdateTotalArcadeScore();

        return newStars;
    }

    public void UpdateStats(int experience, int totalKills, int damageToTowers, int damageRepaired, int killedWorkers, int killedSoldiers)
    {
        mapResults.experience += experience;
        mapResults.totalKills += totalKills;
        mapResults.totalDamageToTowers += damageToTowers;
        mapResults.totalDamageRepaired += damageRepaired;
        mapResults.killedWorkers += killedWorkers;
        mapResults.killedSoldiers += killedSoldiers;
    }

    /// <summary>
    /// The arcade score is the sum of the best score of every map.
    /// </summary>
    public void UpdateTotalArcadeScore()
    {
        int total = 0;
        foreach (MapResults results in _data.mapsResults.Values)
        {
            total += results.maxScore;
        }

        if (LeaderboardsManager._lm != null && SteamManager.Initialized)
        {
            LeaderboardsManager._lm.UpdateArcadeScore(total);
        }
    }
    #endregion

    #region ACHIEVEMENTS
    public void GoldMedals()
    {
        int medals = 0;
        foreach (MapResults results in _data.mapsResults.Values)
        {
            if (results.maxStarsHard >= 3)
                medals++;
        }
        AchievementsManager._manager.GoldMedals(medals);
    }

    /// <summary>
    /// Reports how many maps have been won on each difficulty.
    /// </summary>
    public void AllArcadeMapsWon()
    {
        int easy = 0, intermediate = 0, hard = 0;
        foreach (MapResults results in _data.mapsResults.Values)
        {
            if (results.victoriesEasy > 0)
                easy++;
            if (results.victoriesIntermediate > 0)
                intermediate++;
            if (results.victoriesHard > 0)
                hard++;
        }
        AchievementsManager._manager.ArcadeVictories(easy, intermediate, hard);
    }
    #endregion
}
