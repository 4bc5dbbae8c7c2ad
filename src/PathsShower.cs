/*
 * Plays the scouting preview of enemy paths and builds the report that follows. DisplayPaths
 * resets every per-path dictionary and seeds each path through StartDisplayPath. Each FixedUpdate
 * then moves one point per path along its waypoints and spawns a fading arrow behind it at fixed
 * intervals; spawned PathDisplayElements call back to set detectedPaths. When every path has
 * reached its last waypoint, FixedUpdate ends the scouting phase in GUIManager, counts paths per
 * type, totals wave units by detection and places markers for detected paths. Init must follow
 * DisplayPaths, because FixedUpdate reads the dictionaries DisplayPaths creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PathsShower : MonoBehaviour
{
    PathsTotalManager pathsController;
    WavesTotalManager wavesController;

    //Managing variables

    //Display elements

    public Sprite sapperPath;
    public Sprite groundPath;
    public Sprite airPath;
    public Sprite amphibianPath;

    public GameObject pathShowerArrowPrefab;
    public GameObject pathMarkerPrefab;


    public bool initialized = false;

    public Dictionary<int, int> indices; // For each path, keeps track of which pathpoint should the instances of the animations should be going to
    public Dictionary<int, KeyValuePair<int, List<Vector3>>> pathsToDisplay; //The paths waypoints each with a pathtype
    public Dictionary<int, Vector3> elementPositions; // Path index - current position
    /// <summary>
    /// Seconds left, per path, until the next arrow is spawned; reset to 0.04 after each spawn.
    /// </summary>
    public Dictionary<int, float> timers;
    public Dictionary<int, int> pathTypes;
    /// <summary>
    /// Set true by UpdateDisplayElements once a path's index passes its last waypoint.
    /// </summary>
    public Dictionary<int, bool> finishedPaths;
    /// <summary>
    /// Starts false per path in StartDisplayPath, and PathDisplayElement.PathDetected sets it true.
    /// It decides which paths get markers and whose units are counted by type.
    /// </summary>
    public Dictionary<int, bool> detectedPaths;
    public Dictionary<int, Vector3> startingPoints;
    public List<GameObject> pathArrowsPool;
    public GameObject arrowsContainer;
    /// <summary>
    /// Guards FixedUpdate so the end-of-scouting report runs once per DisplayPaths or
    /// RedisplayPaths call.
    /// </summary>
    public bool allFinished = false;

    public int MAX_ARROWS;


    /// <summary>
    /// Path ids from the last DisplayPaths call, replayed by RedisplayPaths.
    /// </summary>
    public List<int> pathsCurrUsed;

    public int pathStarted = 0;
    public int pathFinished = 0;


    //UI reference
    

    public RectTransform markersCanvas;

    Dictionary<int, RectTransform> pathMarkers;

    public float timer;
    /// <summary>
    /// Running total of arrows spawned by DisplayElement.
    /// </summary>
    private int counter = 0;
    /// <summary>
    /// Report counts from path type to number of paths. Key 1 stands for detected paths of types 1
    /// to 3, and -1 for undetected paths that found no existing key.
    /// </summary>
    public Dictionary<int, int> typesAmounts;
    /// <summary>
    /// Same keys as typesAmounts, listing the path ids counted under each key.
    /// </summary>
    public Dictionary<int, List<int>> pathIndicesPerType;
    public Dictionary<int, Dictionary<string, int>> amountOfUnitsPerPath;
    /// <summary>
    /// Unit type name to count across the wave, with the units of undetected paths pooled under
    /// "Unknown".
    /// </summary>
    public Dictionary<string, int> totalWaveUnits;

    /// <summary>
    /// Waits one frame, then instantiates total arrow copies under arrowsContainer, inactive, and
    /// appends them to pathArrowsPool. Both must already be set.
    /// </summary>
    public IEnumerator InitArrowsPool(int total)
    {
        yield return null;
        for (int i = 0; i < total; i++)
        {
            GameObject newArrow = Instantiate(pathShowerArrowPrefab, arrowsContainer.transform);
            newArrow.SetActive(false);
            pathArrowsPool.Add(newArrow);
        }
    }

    public void Init()
    {
        initialized = true;
    }

    public void DisplayPaths(List<int> pathsUsed)
    {
        // New dictionaries replace the old ones, so each run starts from empty state. Clearing
        // allFinished lets the report fire again.
        allFinished = false;
        indices = new Dictionary<int, int>();
        pathsToDisplay = new Dictionary<int, KeyValuePair<int, List<Vector3>>>();
        elementPositions = new Dictionary<int, Vector3>();
        timers = new Dictionary<int, float>();
        pathTypes = new Dictionary<int, int>();
        finishedPaths = new Dictionary<int, bool>();
        detectedPaths = new Dictionary<int, bool>();
        timer = 0;
        pathsCurrUsed = pathsUsed;
        // For each path, create a list of steps to follow, based upon the pathpoints vectors
        foreach (int path in pathsUsed)
        {
            // Type and waypoints come from EnemiesManager.paths, so every id in pathsUsed must
            // index a path there. A repeated id would throw on the second Add.
            pathTypes.Add(path, EnemiesManager._enemiesManager.paths[path].type);
            StartDisplayPath(EnemiesManager._enemiesManager.paths[path].type, path, EnemiesManager._enemiesManager.paths[path].waypoints);
        }
    }

    public void RedisplayPaths()
    {
        // Replays the preview for the ids kept by the last DisplayPaths call. Detection flags are
        // reset along with the rest.
        HideMarkers();
        allFinished = false;
        indices = new Dictionary<int, int>();
        pathsToDisplay = new Dictionary<int, KeyValuePair<int, List<Vector3>>>();
        elementPositions = new Dictionary<int, Vector3>();
        timers = new Dictionary<int, float>();
        pathTypes = new Dictionary<int, int>();
        finishedPaths = new Dictionary<int, bool>();
        detectedPaths = new Dictionary<int, bool>();
        timer = 0;
        // For each path, create a list of steps to follow, based upon the pathpoints vectors
        foreach (int path in pathsCurrUsed)
        {
            pathTypes.Add(path, EnemiesManager._enemiesManager.paths[path].type);
            StartDisplayPath(EnemiesManager._enemiesManager.paths[path].type, path, EnemiesManager._enemiesManager.paths[path].waypoints);
        }
    }

    public void DisplayMarkers()
    {
        // A fresh dictionary per call; each detected path's coroutine adds its marker here when
        // its delay ends.
        pathMarkers = new Dictionary<int, RectTransform>();

        foreach (int pathNum in detectedPaths.Keys)
        {
            // One coroutine per path, including undetected ones; the check after the delay filters
            // them out.
            StartCoroutine(DisplayOneMarker(pathNum));
        }
    }

    public IEnumerator DisplayOneMarker(int path)
    {
        // A random delay of 0.2 to 3 seconds staggers the markers' appearance.
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.2f, 3f));
        if (detectedPaths[path])
        {

            GameObject marker = GameObject.Instantiate(pathMarkerPrefab);

            marker.name = "PathMarker_" + path;

            Vector3 Q = EnemiesManager._enemiesManager.paths[path].spawnPoint;
            Vector3 P = EnemiesManager._enemiesManager.paths[path].waypoints[1];

            // Direction of the first leg, from spawn point to waypoint 1, in degrees, so the path
            // needs at least two waypoints. Example: spawn (0,0) to (0,5) gives 90, and rotating
            // by angle - 90 carries the local +y axis onto that leg.
            float angle = Mathf.Atan2(P.y - Q.y, P.x - Q.x) * Mathf.Rad2Deg;

            foreach (RectTransform rt in marker.GetComponentsInChildren<RectTransform>())
            {
                if (rt.name == "Marker")
                {
                    // Marker sprite: type 0 uses groundPath, 6 uses airPath and 1 to 5 use
                    // sapperPath; any other type keeps the prefab's sprite.
                    switch (pathTypes[path])
                    {
                        case 0:
                            rt.GetComponent<Image>().sprite = groundPath;
                            break;
                        case 1:
                            rt.GetComponent<Image>().sprite = sapperPath;
                            break;
                        case 2:
                            rt.GetComponent<Image>().sprite = sapperPath;
                            break;
                        case 3:
                            rt.GetComponent<Image>().sprite = sapperPath;
                            break;
                        case 4:
                            rt.GetComponent<Image>().sprite = sapperPath;
                            break;
                        case 5:
                            rt.GetComponent<Image>().sprite = sapperPath;
                            break;
                        case 6:
                            rt.GetComponent<Image>().sprite = airPath;
                            break;
                        default:
                            break;
                    }
                }

                if (rt.name == "ArrowEngine")
                {
                    rt.localRotation = Quaternion.AngleAxis(angle - 90, new Vector3(0, 0, 1));
                }
                else if (rt.name == "Arrow")
                {
                    // Arrow tint matches the preview colors: yellow for types 1 to 3, blue for 6,
                    // red for 0, 4 and 5.
                    switch (pathTypes[path])
                    {
                        case 0:
                            rt.GetComponent<Image>().color = Color.red;
                            break;
                        case 1:
                            rt.GetComponent<Image>().color = Color.yellow;
                            break;
                        case 2:
                            rt.GetComponent<Image>().color = Color.yellow;
                            break;
                        case 3:
                            rt.GetComponent<Image>().color = Color.yellow;
                            break;
                        case 4:
                            rt.GetComponent<Image>().color = Color.red;
                            break;
                        case 5:
                            rt.GetComponent<Image>().color = Color.red;
                            break;
                        case 6:
                            rt.GetComponent<Image>().color = Color.blue;
                            break;
                        default:
                            break;
                    }

                }
                else if (rt.name == "PathNum")
                {
                    rt.GetComponent<Text>().text = path.ToString();
                }

            }

            // Parented without keeping world position; the world position is then set to the spawn
            // point's x and y with z 0.
            marker.GetComponent<RectTransform>().SetParent(markersCanvas, false);
            marker.GetComponent<RectTransform>().position = new Vector3(Q.x, Q.y, 0);

            // Runs before the Add below, so the marker is not compared with itself.
            OrderMarkerPosition(marker.GetComponent<RectTransform>());
            pathMarkers.Add(path, marker.GetComponent<RectTransform>());
        }
    }

    public void OrderMarkerPosition(RectTransform marker)
    {
        if (pathMarkers.Count > 0)
        {
            foreach (RectTransform rt in pathMarkers.Values)
            {
                if (Vector3.Distance(marker.position, rt.position) < 20f)
                {
                    // A negative step makes MoveTowards move away, pushing a marker 25 units off
                    // any earlier marker within 20 units. Example: a new marker at (10,0) next to
                    // one at (0,0) ends at (35,0). Each check uses the position left by the
                    // previous one.
                    marker.position = Vector3.MoveTowards(marker.position, rt.position, -25f);
                }
            }
        }
    }

    public void HideMarkers()
    {

    }

    private void Start()
    {

    }

    /// <summary>
    /// Each path starts with its moving point on waypoint 0, heading to index 1, with 0.04 seconds
    /// before its first arrow. Every dictionary uses Add, so the id must not already be present.
    /// </summary>
    public void StartDisplayPath(int type, int index, List<Vector3> waypoints)
    {
        detectedPaths.Add(index, false);
        finishedPaths.Add(index, false);
        indices.Add(index, 1);
        timers.Add(index, 0.04f);
        pathsToDisplay.Add(index,new KeyValuePair<int, List<Vector3>>(type, waypoints));
        elementPositions.Add(index, waypoints[0]);
    }

    public void UpdateDisplayElements()
    {
        foreach (int i in pathsToDisplay.Keys)
        {
            // A path is finished once its index passes the last waypoint; a one-waypoint path
            // finishes on the first step.
            if (indices[i] < pathsToDisplay[i].Value.Count)
            {
                timers[i] -= Time.fixedDeltaTime;
                // The point moves at 300 units per second and snaps to the waypoint once within
                // 0.5 units. Example: with a 0.02 fixed step it moves 6 units per step and spawns
                // an arrow about every second step, so arrows land about 12 units apart.
                if (Vector3.Distance(elementPositions[i], pathsToDisplay[i].Value[indices[i]]) > 0.5f)
                {
                    elementPositions[i] = Vector3.MoveTowards(elementPositions[i], pathsToDisplay[i].Value[indices[i]], Time.fixedDeltaTime * 300f);
                    if (timers[i] <= 0)
                    {
                        if (pathTypes[i] == 6)
                        {
                            // The arrow angle comes from the current leg, waypoint index-1 to
                            // index, minus 90 degrees so its local +y axis points along the leg.
                            // Only the color differs between the three branches.
                            Vector3 from = pathsToDisplay[i].Value[indices[i] - 1];
                            Vector3 to = pathsToDisplay[i].Value[indices[i]];
                            float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;

                            DisplayElement(elementPositions[i], Color.blue, Quaternion.AngleAxis(angle - 90, new Vector3(0, 0, 1)), i);
                        }
                        else if (pathTypes[i] == 1 || pathTypes[i] == 2 || pathTypes[i] == 3)
                        {
                            Vector3 from = pathsToDisplay[i].Value[indices[i] - 1];
                            Vector3 to = pathsToDisplay[i].Value[indices[i]];
                            float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;

                            DisplayElement(elementPositions[i], Color.yellow, Quaternion.AngleAxis(angle - 90, new Vector3(0, 0, 1)), i);
                        }
                        else
                        {
                            Vector3 from = pathsToDisplay[i].Value[indices[i] - 1];
                            Vector3 to = pathsToDisplay[i].Value[indices[i]];
                            float angle = Mathf.Atan2(to.y - from.y, to.x - from.x) * Mathf.Rad2Deg;

                            DisplayElement(elementPositions[i], Color.red, Quaternion.AngleAxis(angle - 90, new Vector3(0, 0, 1)), i);
                        }
                        timers[i] = 0.04f;
                    }

                }
                else
                {
                    elementPositions[i] = pathsToDisplay[i].Value[indices[i]];
                    indices[i]++;
                }
            }
            else
            {
                finishedPaths[i] = true;
            }
        }
    }

    public void DisplayElement(Vector3 position, Color color, Quaternion angle, int pathIndex)
    {
        GameObject line = Instantiate(pathShowerArrowPrefab, position, angle);
        line.GetComponent<PathDisplayElement>().Init(color, this, pathIndex);
        counter++;
    }

    /// <summary>
    /// Returns true when finishedPaths is empty, so with no paths the report fires on the first
    /// step.
    /// </summary>
    public bool CheckAllFinished()
    {
        foreach (bool finished in finishedPaths.Values)
        {
            if (!finished)
            {
                return false;
            }
        }
        return true;
    }

    public void BuildTotalWaveUnits()
    {
        // Example: path 0 detected with {A:3} and path 1 undetected with {A:2, B:1} give
        // {Unknown:3, A:3}. Every path id in amountOfUnitsPerPath must also be in detectedPaths.
        totalWaveUnits = new Dictionary<string, int>();
        totalWaveUnits.Add("Unknown", 0);
        foreach (int path in amountOfUnitsPerPath.Keys)
        {
            foreach (string unittype in amountOfUnitsPerPath[path].Keys)
            {
                if (detectedPaths[path])
                {
                    if (totalWaveUnits.ContainsKey(unittype))
                    {
                        totalWaveUnits[unittype] += amountOfUnitsPerPath[path][unittype];
                    }
                    else
                    {
                        totalWaveUnits.Add(unittype, amountOfUnitsPerPath[path][unittype]);
                    }
                }
                else
                {
                    totalWaveUnits["Unknown"] += amountOfUnitsPerPath[path][unittype];
                }
            }
        }
    }

    public void BuildReport()
    {
        typesAmounts = new Dictionary<int, int>();
        pathIndicesPerType = new Dictionary<int, List<int>>();
        amountOfUnitsPerPath = EnemiesManager._enemiesManager.amountOfUnitsPerPath;
        // Detected paths of types 1 to 3 share key 1, and other detected types keep their own key.
        // An undetected path joins its type's key only if an earlier path already created it, and
        // otherwise goes to -1, so the split follows iteration order. Example: path 0 (type 2,
        // detected) then path 1 (type 0, undetected) gives {1:1, -1:1}.
        foreach (int pID in detectedPaths.Keys)
        {
            if (!detectedPaths[pID])
            {
                if (typesAmounts.ContainsKey(pathTypes[pID]))
                {
                    typesAmounts[pathTypes[pID]]++;
                    pathIndicesPerType[pathTypes[pID]].Add(pID);
                }
                else if (typesAmounts.ContainsKey(-1))
                {
                    typesAmounts[-1]++;
                    pathIndicesPerType[-1].Add(pID);
                }
                else
                {
                    typesAmounts.Add(-1, 1);
                    pathIndicesPerType.Add(-1, new List<int> { pID });
                }
            }
            else if (pathTypes[pID] == 1 || pathTypes[pID] == 2 || pathTypes[pID] == 3)
            {
                if (typesAmounts.ContainsKey(1))
                {
                    typesAmounts[1]++;
                    pathIndicesPerType[1].Add(pID);
                }
                else
                {
                    typesAmounts.Add(1, 1);
                    pathIndicesPerType.Add(1, new List<int> { pID });
                }
            }
            else
            {
                if (typesAmounts.ContainsKey(pathTypes[pID]))
                {
                    typesAmounts[pathTypes[pID]]++;
                    pathIndicesPerType[pathTypes[pID]].Add(pID);
                }
                else
                {
                    typesAmounts.Add(pathTypes[pID], 1);
                    pathIndicesPerType.Add(pathTypes[pID], new List<int> { pID });
                }
            }
        }
        // Must follow the assignment of amountOfUnitsPerPath above, which BuildTotalWaveUnits
        // reads.
        BuildTotalWaveUnits();
        DisplayMarkers();
    }

    private void FixedUpdate()
    {
        if(initialized)
        {
            UpdateDisplayElements();
            // Finished paths do nothing in UpdateDisplayElements, and allFinished keeps the report
            // from repeating on later steps.
            if (!allFinished && CheckAllFinished())
            {
                allFinished = true;
                GUIManager.GUIMain.scoutingPhase = false;
                BuildReport();
                GUIManager.GUIMain.EnableScouts();
            }
        }
    }
}
