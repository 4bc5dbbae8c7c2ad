/*
 * Runs a scouting pass over a wave's paths in two stages, then builds the report data.
 * ProbeScouting resets state, and SpawnProbes sends one fast probe down each used path, counting
 * them in totalProbes. A probe reaching the scouting area adds a newly detected path and is
 * counted off; one reaching its path's end is counted off directly. When the count hits zero,
 * FixedUpdate spawns visible arrows for each detected path. Once an arrow of every detected path
 * has reached its end, the markers are shown and PrepareData aggregates units and path types for
 * ScoutingReportUI. With nothing detected, empty tables are built after five seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ScoutingManager : MonoBehaviour
{ 
    public static ScoutingManager _sm;
    public Dictionary<string, int> totalUnitsDetected;
    public Dictionary<int, int> totalPathsDetected;
    public bool reportReady;
    public bool allDetected;
    public bool scoutingDone;
    public Transform arrowsRoot;
    /// <summary>
    /// pathsFullyScouted holds detected paths whose arrows have not yet reached the end; scouting
    /// completes when it empties.
    /// </summary>
    private List<int> pathsUsed, pathsFullyScouted;
    public List<int> pathsDetected;
    private int arrowsPerPath = 15; // arrows spawned from each path
    private int totalArrowsNeeded = 100; // number of instances in pool
    public GameObject arrowPrefab;
    private List<PathArrow> arrowsPool;
    private float spawningGap = 0.1f; // time between arrows from same path spawning
    public GameObject markerPrefab;
    public Transform markersRoot;
    public List<PathStartMarker> markersPool;
    public List<Sprite> pathIcons;
    public bool repathingPause;
    public List<int> spawningPaths;
    public Dictionary<int, int> leftToSpawnPerPath;
    public bool isSpawning;
    private float spawningTimer;
    public bool scoutingFinished;
    private int totalProbes;
    
    // Register to the System Manager
    public void RegisterToManager() 
    {
               
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);

    }

    // Startup function
    void AwakeCall(AwakenCompletedEvent e)
    {
                
        // Keeps the first instance as the singleton and destroys any later one.
        if (_sm == null)
        {
            _sm = this;
        }
        else if (_sm != this)
        {
            Destroy(gameObject);
        }
    }

    //Initialization of values
    public void Init()
    {
                
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);

    }

    void InitCall(InitCompletedEvent e)
    {
        StartCoroutine(InitMarkersPool());
        InitArrowsPool();
    }


    /// <summary>
    /// Both dictionaries are recreated so a previous pass's totals do not carry over; the two
    /// passes finish in order before the tables are built.
    /// </summary>
    public IEnumerator PrepareData()
    {
        totalUnitsDetected = new Dictionary<string, int>();
        totalPathsDetected = new Dictionary<int, int>();

        yield return StartCoroutine(PrepareUnitsData());
        yield return StartCoroutine(PreparePathsData());
        
        ScoutingReportUI._srUI.BuildUpTables(allDetected);
        GUIManager.GUIMain.lowerRightUI.ToggleScoutingButton(true);
    }

    public IEnumerator PrepareUnitsData()
    {
        // Sums unit counts across detected paths: 3 of a unit on one path and 2 on another give 5.
        // Paths with no entry in amountOfUnitsPerPath add nothing.
        foreach(int keyPath in pathsDetected)
        {
            if (EnemiesManager._enemiesManager.amountOfUnitsPerPath.ContainsKey(keyPath))
            {
                foreach (KeyValuePair<string, int> unit in EnemiesManager._enemiesManager.amountOfUnitsPerPath[keyPath])
                {
                    if (totalUnitsDetected.ContainsKey(unit.Key))
                    {
                        totalUnitsDetected[unit.Key] += unit.Value;
                    }
                    else
                    {
                        totalUnitsDetected.Add(unit.Key, unit.Value);
                    }
                }
            }
        }

        yield return null;
    }

    public IEnumerator PreparePathsData()
    {
        foreach (int path in pathsDetected)
        {
            int pathType = EnemiesManager._enemiesManager.paths[path].type;
            // Example: detected paths of tunnel, forest and blow types give a single BLOW_PATH
            // count of 3.
            if (pathType == PathsTotalManager.TUNNEL_PATH || pathType == PathsTotalManager.FOREST_PATH)
            {
                pathType = PathsTotalManager.BLOW_PATH; // sides and ground are the same for scouting report
            }
            if (totalPathsDetected.ContainsKey(pathType))
            {
                totalPathsDetected[pathType]++;
            }
            else
            {
                totalPathsDetected.Add(pathType, 1);
            }
        }

        yield return null;
    }
    
    public void PathFullyScouted(int path)
    {
        // Only the first arriving arrow of a path finds it here; later arrivals for that path do
        // nothing.
        if (pathsFullyScouted.Contains(path))
        {
            pathsFullyScouted.Remove(path);
            ShowMarker(path);
            if (pathsFullyScouted.Count <= 0)
            {
                scoutingDone = true;
                EnemiesManager._enemiesManager.scoutedWave.Add(
                    EnemiesManager._enemiesManager.currWave);
                // True only when the probes detected as many paths as the wave uses.
                allDetected = (pathsUsed.Count == pathsDetected.Count);
                GUIManager.GUIMain.lowerRightUI.ToggleScoutingIcon(false);
                GUIManager.GUIMain.lowerRightUI.ToggleScoutingButton(true);
                GUIManager.GUIMain.ttp.HideTooltip();
                StartCoroutine(PrepareData());
            }
        }
    }

    public void AddDetectedPath(int path)
    {
        // A path detected a second time is ignored, and its probe is then not counted off here.
        if (!pathsDetected.Contains((path)))
        {
            pathsDetected.Add(path);
            pathsFullyScouted.Add(path);
            spawningPaths.Add(path);
            // This entry and spawningPaths together drive the spawning in FixedUpdate.
            leftToSpawnPerPath.Add(path, arrowsPerPath);

            DeactivateProbe();
        }
    }

    public void InitArrowsPool()
    {
        arrowsPool = new List<PathArrow>();
        
        // Initialize a pool of arrows
        for (int i = 0; i < totalArrowsNeeded; i++)
        {
            GameObject arrow = Instantiate(arrowPrefab, arrowsRoot);
            arrowsPool.Add(arrow.GetComponent<PathArrow>());
        }
    }

    public PathArrow GetArrowFromPool()
    {
        GameObject aux = null;

        // Scans the first totalArrowsNeeded entries, which matches the list length because both
        // grow together below.
        for (int i = 0; i < totalArrowsNeeded; i++)
        {
            if (arrowsPool[i].isActive == false)
            {
                return arrowsPool[i];
            }
        }

        // Instantiate a new one if all are busy
        for (int i = 0; i < arrowsPerPath; i++)
        {
            // When all arrows are busy the pool grows by arrowsPerPath at once, for example from
            // 100 to 115, and the last new arrow is returned.
            aux = Instantiate(arrowPrefab, arrowsRoot);
            arrowsPool.Add(aux.GetComponent<PathArrow>());
            totalArrowsNeeded++;
        }
        return aux.GetComponent<PathArrow>();
    }

    private IEnumerator InitMarkersPool()
    {
        // One marker per path, so a marker's index in markersPool equals its path index, which
        // ShowMarker and HideMarker rely on.
        for (int i = 0; i < EnemiesManager._enemiesManager.paths.Count; i++)
        {
            GameObject marker = Instantiate(markerPrefab, markersRoot);
            markersPool.Add(marker.GetComponent<PathStartMarker>());
        }

        yield return null;
    }

    public void ShowMarker(int path)
    {
        markersPool[path].SetMarker(path);
    }

    public void HideAllMarkers()
    {
        foreach (PathStartMarker marker in markersPool)
        {
            if (marker.gameObject.activeInHierarchy)
            {
                marker.Deactivate();
            }
        }
    }

    public void HideMarker(int path)
    {
        markersPool[path].Deactivate();
    }

    public void ZoomMarkers()
    {
        foreach (PathStartMarker marker in markersPool)
        {
            if (marker.gameObject.activeInHierarchy)
            {
                marker.SetScale();
            }
        }
    }

    private void FixedUpdate()
    {
        if (SpeedManager._sm.isPaused)
        {
            return;
        }
        if (isSpawning)
        {
            // Spawning stops once every path has been removed by the loop below.
            if (spawningPaths.Count <= 0)
            {
                isSpawning = false;
                spawningTimer = 0f;
                return;
            }
            spawningTimer += Time.fixedDeltaTime;
            if (spawningTimer >= spawningGap)
            {
                // Runs backwards so RemoveAt does not skip an entry. Each 0.1 s tick spawns one
                // arrow per path; a path with 15 left spawns for 15 ticks and is removed on the
                // 16th.
                for (int i = spawningPaths.Count-1; i >= 0; i--)
                {
                    if (leftToSpawnPerPath[spawningPaths[i]] > 0)
                    {
                        SpawnArrow(spawningPaths[i]);
                        leftToSpawnPerPath[spawningPaths[i]]--;
                    }
                    else
                    {
                        leftToSpawnPerPath.Remove(spawningPaths[i]);
                        spawningPaths.RemoveAt(i);
                    }
                }
                
                spawningTimer = 0f;

            }
        }
    }

    public void SpawnArrow(int path)
    {
        PathArrow arrow = GetArrowFromPool();

        // Checked before FixedUpdate decrements the count, so a value of 1 marks the path's final
        // arrow.
        if (leftToSpawnPerPath[path] == 1)
        {
            arrow.isLast = true;
        }
        
        arrow.StartArrow(path, EnemiesManager._enemiesManager.paths[path].waypoints[0], 
            EnemiesManager._enemiesManager.paths[path].type);
    }

    public void DeactivateProbe()
    {
        totalProbes--;
        // Reached when the last outstanding probe is counted off.
        if (totalProbes <= 0)
        {
            if (pathsDetected.Count > 0)
            {
                isSpawning = true;
            }
            else
            {
                StartCoroutine(StartSpawningUnits());
            }
        }
    }

    private IEnumerator StartSpawningUnits()
    {
        // With no detected path, the report is built empty after this delay and allDetected ends
        // false.
        yield return new WaitForSeconds(5f);
        totalUnitsDetected = new Dictionary<string, int>();
        totalPathsDetected = new Dictionary<int, int>();
        ScoutingReportUI._srUI.BuildUpTables(allDetected);
        GUIManager.GUIMain.lowerRightUI.ToggleScoutingIcon(false);
        GUIManager.GUIMain.lowerRightUI.ToggleScoutingButton(true);
        allDetected = false;
        scoutingDone = true;
    }
    
    public IEnumerator ProbeScouting(List<int> pathsUsed)
    {
        // The per-pass lists are recreated here, so this must run before SpawnProbes and before
        // any arrow reports back.
        pathsDetected = new List<int>();
        pathsFullyScouted = new List<int>();
        spawningPaths = new List<int>();
        leftToSpawnPerPath = new Dictionary<int, int>();
        
        GUIManager.GUIMain.lowerRightUI.ToggleScoutingButton(false);

        ScoutingReportUI._srUI.scoutingOver = false;
        this.allDetected = false;
        this.scoutingDone = false;
        GUIManager.GUIMain.lowerRightUI.ToggleScoutingIcon(true);

        this.pathsUsed = pathsUsed;
        yield return SpawnProbes();
    }

    public IEnumerator SpawnProbes()
    {
        // One probe per frame; totalProbes counts up here and DeactivateProbe counts it down.
        for (int i = 0; i < pathsUsed.Count; i++)
        {
            GetArrowFromPool().StartAsProbe(pathsUsed[i],
                EnemiesManager._enemiesManager.paths[pathsUsed[i]].waypoints[0]);
            totalProbes++;
            
            yield return null;
        }
    }

}
