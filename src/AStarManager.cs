/*
 * Finds A* paths over MapManager's integer grid for builder units, from a single departure cell or
 * from two candidate departures toward the same arrival, then hands a chosen path to a builder and
 * can draw paths with marker prefabs. Each search keeps its state in shared fields: an open and a
 * closed list with matching cellId sets, g and f score dictionaries and a parent dictionary, plus
 * a second copy suffixed B for the second departure. SeekPath, GetNeighbors and BestPathFirst do
 * not reset that state, so DestroyPath, or the partial clearing inside GetShortestPath, has to run
 * between searches. The manager is a singleton set up through EventManager events or through the
 * Dynamically methods, which also load the grid bounds that neighbour lookups depend on.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A new instance is built for every lookup, and Equals and GetHashCode are not overridden, so the
/// score and parent dictionaries key on the instance while cellId is how the searches tell that two
/// instances are the same cell.
/// </summary>
public class CellGrid {

    public int Y;
    public int X;
    /// <summary>
    /// Terrain value read from grid at (Y, X); the searches test it against walkableTerrains.
    /// </summary>
    public int value;
    /// <summary>
    /// Multiplies the f score when GetBestNode ranks open cells.
    /// </summary>
    public float mod;
    public int cellId;

    public CellGrid(int y, int x, int val) {
        Y = y;
        X = x;
        value = val;

        // Only a value-0 cell gets 1.01, and only while the singleton's worker flag is true, so
        // AStarManager.asm must be assigned before such a cell is built. With f = 10 that cell
        // rates 10.1 and loses to another cell rated 10.05.
        if (value == 0) {
            if (AStarManager.asm.worker) {
                mod = 1.01f;
            } else {
                mod = 1.0f;
            }
        } else {
            mod = 1.0f;
        }

        // The id pairs Y and X into one number that differs for every pair of non-negative Y and
        // X. The open and closed id sets rely on this number.
        cellId = (y + x) * (y + x + 1) / 2 + x;
    }
}

public class AStarManager : MonoBehaviour
{
    /// <summary>
    /// Singleton instance, assigned by AwakeCall or AwakeDynamically.
    /// </summary>
    public static AStarManager asm;
    /// <summary>
    /// Read by every CellGrid constructor to choose its mod.
    /// </summary>
    public bool worker = false;

    /// <summary>
    /// Indexed [row, column], matching CellGrid(Y, X).
    /// </summary>
    int[,] grid;
    public int[] gridPos;

    int minRowsGrid;
    int minColsGrid;
    /// <summary>
    /// Upper bounds used by the neighbour bound checks; the lower checks there compare against 0.
    /// </summary>
    int maxRowsGrid;
    int maxColsGrid;

    public GameObject pathVis;

    /// <summary>
    /// Each path request replaces this with the caller's set, so it is the same object the caller
    /// passed.
    /// </summary>
    HashSet<int> walkableTerrains;
    public List<CellGrid> pathToTarget;

    /// <summary>
    /// ReconstructPath stops when it reaches the departure instance by reference, so these must be
    /// the instances the search started from.
    /// </summary>
    public CellGrid startPoint;
    public CellGrid startPointB;
    CellGrid arrivalPoint;

    /// <summary>
    /// The list is scanned to rank cells; the id set tests membership by cellId.
    /// </summary>
    List<CellGrid> closedSet;   
    HashSet<int> closedSetIds;
    List<CellGrid> openSet;   
    HashSet<int> openSetIds;
    Dictionary < CellGrid, float> gScore;
    Dictionary < CellGrid, float> fScore;
    Dictionary < CellGrid, CellGrid> comeFrom;

    float[] snappedCoords;

    /// <summary>
    /// Second copy of the search state, used by BestPathFirst's search from the second departure.
    /// </summary>
    List<CellGrid> closedSetB;
    HashSet<int> closedSetBIds;
    List<CellGrid> openSetB;
    HashSet<int> openSetBIds;
    Dictionary<CellGrid, float> gScoreB;
    Dictionary<CellGrid, float> fScoreB;
    Dictionary<CellGrid, CellGrid> comeFromB;

    /// <summary>
    /// The manager's own grid cell, copied at initialisation.
    /// </summary>
    public int[] startBuilders;

    List<int> builderTerrains;
    /// <summary>
    /// 0 when the returned path starts from the first departure, 1 when from the second; left
    /// unchanged when no path is found.
    /// </summary>
    public int bestPath;
    float safetyTimer = 0.0f;

    /// <summary>
    /// When true, GetNeighbors lets the search enter the arrival cell whatever its terrain.
    /// </summary>
    bool toLumberjack = false;
    /// <summary>
    /// Stays true until DestroyPath, so tower cells remain enterable for any search run before
    /// then.
    /// </summary>
    public bool toTower = false;
    public List<CellGrid> towerCells;

    /// <summary>
    /// Chooses whether castle cells or tent cells count as enterable in the neighbour searches.
    /// </summary>
    public bool isFromCastle = false;

    /// <summary>
    /// Defers singleton assignment until EventManager raises AwakenCompletedEvent.
    /// </summary>
    public void RegisterToManager() {

        // EventManager.Instance is the EventManager Singleton. We can use it to access the different functions of the EventManager.
        // Method 'AddListener' will let us add a function as a listener, linked to one event type.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// The first instance to handle the event becomes asm; any other instance destroys its own
    /// GameObject.
    /// </summary>
    void AwakeCall(AwakenCompletedEvent e) {
        if (asm == null) {
            asm = this;
        }
        else if (asm != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Same singleton rule as AwakeCall, called directly for a manager created after the awaken
    /// event.
    /// </summary>
    public void AwakeDynamically() {
        if (asm == null) {
            asm = this;
        }
        else if (asm != this) {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Defers collection setup until InitCompletedEvent.
    /// </summary>
    public void Init() {

        // EventManager.Instance is the EventManager Singleton. We can use it to access the different functions of the EventManager.
        // Method 'AddListener' will let us add a function as a listener, linked to one event type.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    /// <summary>
    /// Allocates every search collection and records this object's grid cell; it does not load the
    /// grid, which InitDependencies does on a separate event.
    /// </summary>
    void InitCall(InitCompletedEvent e) {
       
        snappedCoords = new float[2];
        gridPos = new int[2];

        walkableTerrains = new HashSet<int>();
        pathToTarget = new List<CellGrid>();
        closedSet = new List<CellGrid>();
        openSet = new List<CellGrid>();
        closedSetIds = new HashSet<int>();
        openSetIds = new HashSet<int>();
        gScore = new Dictionary<CellGrid, float>();
        fScore = new Dictionary<CellGrid, float>();
        comeFrom = new Dictionary<CellGrid, CellGrid>();

        closedSetB = new List<CellGrid>();
        openSetB = new List<CellGrid>();
        closedSetBIds = new HashSet<int>();
        openSetBIds = new HashSet<int>();
        gScoreB = new Dictionary<CellGrid, float>();
        fScoreB = new Dictionary<CellGrid, float>();
        comeFromB = new Dictionary<CellGrid, CellGrid>();

        // The world position goes to GridManager to fill gridPos, and gridPos goes back to fill
        // snappedCoords; y is passed first in both calls, matching [row, column].
        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPos);
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], snappedCoords);

        // Replaces the empty set made above with the default terrain values; path requests swap in
        // their own set anyway.
        walkableTerrains = new HashSet<int> { 0, 1, 3, 4 };
        startBuilders = new int[2];
        startBuilders[0] = gridPos[0];
        startBuilders[1] = gridPos[1];
        builderTerrains = new List<int> { 0, 1, 3, 4 };
    }

    /// <summary>
    /// Defers grid loading until InitDependenciesEvent.
    /// </summary>
    public void InitDependencies() {

        // EventManager.Instance is the EventManager Singleton. We can use it to access the different functions of the EventManager.
        // Method 'AddListener' will let us add a function as a listener, linked to one event type.
        EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
    }

    /// <summary>
    /// Must run before any neighbour lookup, since those index grid and test against the max bounds
    /// read here.
    /// </summary>
    void InitDependencies(InitDependenciesEvent e) {
        grid = MapManager.mm.grid;
        minRowsGrid = grid.GetLowerBound(0);
        minColsGrid = grid.GetLowerBound(1);
        maxRowsGrid = grid.GetUpperBound(0);
        maxColsGrid = grid.GetUpperBound(1);

    }

    /// <summary>
    /// Does the work of InitCall and InitDependencies in one step; MapManager.mm.grid must already
    /// exist.
    /// </summary>
    public void InitDynamically() {
        grid = MapManager.mm.grid;

        snappedCoords = new float[2];
        gridPos = new int[2];

        walkableTerrains = new HashSet<int>();
        pathToTarget = new List<CellGrid>();
        closedSet = new List<CellGrid>();
        openSet = new List<CellGrid>();
        closedSetIds = new HashSet<int>();
        openSetIds = new HashSet<int>();
        gScore = new Dictionary<CellGrid, float>();
        fScore = new Dictionary<CellGrid, float>();
        comeFrom = new Dictionary<CellGrid, CellGrid>();

        closedSetB = new List<CellGrid>();
        openSetB = new List<CellGrid>();
        closedSetBIds = new HashSet<int>();
        openSetBIds = new HashSet<int>();
        gScoreB = new Dictionary<CellGrid, float>();
        fScoreB = new Dictionary<CellGrid, float>();
        comeFromB = new Dictionary<CellGrid, CellGrid>();

        minRowsGrid = grid.GetLowerBound(0);
        minColsGrid = grid.GetLowerBound(1);
        maxRowsGrid = grid.GetUpperBound(0);
        maxColsGrid = grid.GetUpperBound(1);

        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPos);
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], snappedCoords);

        walkableTerrains = new HashSet<int> { 0, 1, 3, 4 };
        startBuilders = new int[2];
        startBuilders[0] = gridPos[0];
        startBuilders[1] = gridPos[1];
        builderTerrains = new List<int> { 0, 1, 3, 4 };
    }

    /// <summary>
    /// Walks from the last element back toward index 1, removing each trailing cell that matches a
    /// site cell and stopping at the first one outside it; index 0 is never removed. A 5-cell path
    /// whose last two cells lie in the site loses indices 4 and 3. An empty or one-cell list is
    /// left as it is.
    /// </summary>
    public void GetIdealBuildingPoint(List<CellGrid> BuilderPath, List<int[]> buildingSite) {
        for (int i = BuilderPath.Count - 1;i>0; i--) {
            int[] testCell = new int[2];
            testCell[0] = BuilderPath[i].Y;
            testCell[1] = BuilderPath[i].X;
            // Site cells are matched as [Y, X] pairs.
            if (buildingSite.Exists(c => c[0] == testCell[0] && c[1] == testCell[1])) {
                BuilderPath.RemoveAt(i);
            } else {break;}
        }
    }

    /// <summary>
    /// Marks the given cells as enterable through toTower, then runs the two-departure comparison
    /// with the lumberjack rule off.
    /// </summary>
    public List<CellGrid> GetShortestPathToUpgradeRepairSite(int[] startA, int[] startB, int[] arrival, HashSet<int> okTerrains, List<int[]> tCells) {
        toTower = true;
        towerCells = new List<CellGrid>();
        foreach(int[] cell in tCells) {
            towerCells.Add(new CellGrid(cell[0], cell[1], grid[cell[0], cell[1]]));
        }
        return GetShortestPath(startA, startB, arrival, okTerrains, false);
    }

    /// <summary>
    /// Runs two full A* searches to the same arrival, the first with fromCastle true and the second
    /// with it false, and returns the shorter by cell count. The passed flag is stored in the field
    /// so GetNeighbors sees it.
    /// </summary>
    public List<CellGrid> GetShortestPath(int[] startA, int[] startB, int[] arrival, HashSet<int> okTerrains, bool toLumberjack) {
        this.toLumberjack = toLumberjack;
        List<CellGrid> pathA = new List<CellGrid>();
        List<CellGrid> pathB = new List<CellGrid>();

        CellGrid departureGridA = new CellGrid(startA[0], startA[1], MapManager.mm.grid[startA[0], startA[1]]);
        CellGrid departureGridB = new CellGrid(startB[0], startB[1], MapManager.mm.grid[startB[0], startB[1]]);
        CellGrid arrivalGrid = new CellGrid(arrival[0], arrival[1], MapManager.mm.grid[arrival[0], arrival[1]]);

        arrivalPoint = arrivalGrid;
        walkableTerrains = okTerrains;
        pathA = SeekPath(departureGridA, arrivalGrid, 1000, true);

        // Open, closed and parent state is cleared so the second search starts empty; the score
        // dictionaries keep their entries, but they are keyed by earlier instances that never
        // equal the fresh ones built next.
        openSet.Clear();
        openSetIds.Clear();
        closedSet.Clear();
        closedSetIds.Clear();
        comeFrom.Clear();

        pathB = SeekPath(departureGridB, arrivalGrid, 1000, false);

        // With both searches failing, bestPath keeps its previous value.
        if(pathA == null && pathB == null) {
            return null;
        }
        else if(pathA == null) {
            bestPath = 1;
            return pathB;
        }
        else if(pathB == null) {
            bestPath = 0;
            return pathA;
        }
        else {
            // Paths of 12 and 9 cells give the second path and bestPath 1; 9 and 9 give the first,
            // since only a strictly longer first path loses.
            if(pathA.Count > pathB.Count) {
                bestPath = 1;
                return pathB;
            } else {
                bestPath = 0;
                return pathA;
            }
        }
    }

    /// <summary>
    /// Takes a free builder from SoldierUnitsManager, starts it along newPath toward this
    /// construction site, links it as the site's worker and sets its status in MapManager to 2.
    /// </summary>
    public void GenerateBuilder(int[] start, int[] end, List<CellGrid> newPath, ConstructionSiteManager site) {
        CellGrid builderSpawnPoint = new CellGrid(start[0], start[1], grid[start[0], start[1]]);
        CellGrid targetPoint = new CellGrid(end[0], end[1], grid[end[0], end[1]]);

        Builder builderInstance = SoldierUnitsManager._sum.GetFreeBuilder();
        builderInstance.Activate(builderSpawnPoint, targetPoint, newPath, site, null);

        int builderID = builderInstance.builderID;
        site.worker = builderInstance;
        BuilderRespawnTimer builderRes = new BuilderRespawnTimer(MapManager.mm.buildersRespawnTime);

        MapManager.mm.SetBuilderStatus(builderID, 2);
    }

    /// <summary>
    /// Same as the construction-site overload, with the site passed in Activate's last argument
    /// instead.
    /// </summary>
    public void GenerateBuilder(int[] start, int[] end, List<CellGrid> newPath, UpgradeRepairSiteManager site) {
        CellGrid builderSpawnPoint = new CellGrid(start[0], start[1], grid[start[0], start[1]]);
        CellGrid targetPoint = new CellGrid(end[0], end[1], grid[end[0], end[1]]);

        Builder builderInstance = SoldierUnitsManager._sum.GetFreeBuilder();
        builderInstance.Activate(builderSpawnPoint, targetPoint, newPath, null, site);

        int builderID = builderInstance.builderID;
        BuilderRespawnTimer builderRes = new BuilderRespawnTimer(MapManager.mm.buildersRespawnTime);
        site.worker = builderInstance;
        MapManager.mm.SetBuilderStatus(builderID, 2);
    }


    /// <summary>
    /// Runs both searches in lockstep: each loop iteration expands one cell for the first
    /// departure, then one for the second, and returns whichever first picks the arrival as its
    /// best node, the first winning if both could in the same iteration. All search state must be
    /// empty on entry, and isFromCastle keeps whatever value the last SeekPath left.
    /// </summary>
    public List<CellGrid> BestPathFirst(int[] departurePointA, int[] departurePointB, int[] endPoint, HashSet<int> okTerrains) {
        startPoint = new CellGrid(departurePointA[0], departurePointA[1], grid[departurePointA[0], departurePointA[1]]);
        startPointB = new CellGrid(departurePointB[0], departurePointB[1], grid[departurePointB[0], departurePointB[1]]);
        arrivalPoint = new CellGrid(endPoint[0], endPoint[1], grid[endPoint[0], endPoint[1]]);
        walkableTerrains = okTerrains;
        openSet.Add(startPoint);
        openSetIds.Add(startPoint.cellId);
        openSetB.Add(startPointB);
        openSetBIds.Add(startPointB.cellId);
        gScore[startPoint] = 0.0f;

        fScore[startPoint] = gScore[startPoint] + DistanceNodes(startPoint, arrivalPoint);
        gScoreB[startPointB] = 0.0f;
        fScoreB[startPointB] = gScoreB[startPointB] + DistanceNodes(startPointB, arrivalPoint);

        // Counts loop iterations rather than expansions: on the 1000th it returns null after at
        // most 999 expansions on each side.
        int safety = 0;
        while (openSet.Count > 0 || openSetB.Count > 0) {
            safety++;
            if(safety >= 1000) {
                return null;
            }
            if(openSet.Count > 0) {
                CellGrid currentA = GetBestNode(openSet, arrivalPoint);
                if (currentA.X == arrivalPoint.X && currentA.Y == arrivalPoint.Y) {
                    bestPath = 0;
                    // The path runs from the arrival back and leaves out the departure instance.
                    return ReconstructPath(currentA, startPoint);
                }
                openSet.Remove(currentA);
                openSetIds.Remove(currentA.cellId);
                closedSet.Add(currentA);
                closedSetIds.Add(currentA.cellId);



                // A neighbour reached once keeps its first cost and parent; cells already open are
                // not offered again by GetNeighbors.
                foreach (CellGrid neighbor in GetNeighbors(currentA)) {
                    if (!closedSetIds.Contains(neighbor.cellId)) {
                        float tentativeGScore = gScore[currentA] + DistanceNodes(neighbor, currentA);
                        if (!openSetIds.Contains(neighbor.cellId)) {
                            openSet.Add(neighbor);
                            openSetIds.Add(neighbor.cellId);
                            // Each neighbour is a fresh instance, so Add here never meets an
                            // existing key.
                            comeFrom.Add(neighbor, currentA);

                            // The neighbour's gScore was first set in GetNeighbors to its step
                            // length from current, so it is replaced here with the full cost
                            // from the start.
                            gScore[neighbor] = tentativeGScore;
                            fScore[neighbor] = gScore[neighbor] + DistanceNodes(neighbor, arrivalPoint);
                        }
                    }
                }
            }

            if(openSetB.Count > 0) {
                // Ranks by fScoreB and the cell's mod.
                CellGrid currentB = GetBestNodeB(openSetB);
                if (currentB.X == arrivalPoint.X && currentB.Y == arrivalPoint.Y) {
                    bestPath = 1;
                    return ReconstructPathB(currentB, startPointB);
                }
                openSetB.Remove(currentB);
                openSetBIds.Remove(currentB.cellId);
                closedSetB.Add(currentB);
                closedSetBIds.Add(currentB.cellId);

                // Unlike GetNeighbors, this has no lumberjack arrival rule and accepts castle or
                // tent cells whatever their value.
                foreach (CellGrid neighbor in GetNeighborsB(currentB)) {
                    if (!closedSetBIds.Contains(neighbor.cellId)) {
                        float tentativeGScore = gScoreB[currentB] + DistanceNodes(neighbor, currentB);
                        if (!openSetBIds.Contains(neighbor.cellId)) {
                            openSetB.Add(neighbor);
                            openSetBIds.Add(neighbor.cellId);
                            comeFromB.Add(neighbor, currentB);

                            gScoreB[neighbor] = tentativeGScore;
                            fScoreB[neighbor] = gScoreB[neighbor] + DistanceNodes(neighbor, arrivalPoint);
                        }
                    }
                }
            }

        }
        // Reached only when both open sets are empty.
        Debug.Log("Target Unreachable after : " + safety);
        return null;
    }




    /// <summary>
    /// Single A* search from the departure with fromCastle true; needs empty search state.
    /// </summary>
    public List<CellGrid> BuildPath(int[] departurePoint, int[] endPoint, HashSet<int> okTerrains) {

        startPoint = new CellGrid(departurePoint[0], departurePoint[1], grid[departurePoint[0], departurePoint[1]]);
        arrivalPoint = new CellGrid(endPoint[0], endPoint[1], grid[endPoint[0], endPoint[1]]);
        walkableTerrains = okTerrains;
        // Because walkableTerrains is the caller's set, the start cell's terrain is added to that
        // set too, and the start check below then passes.
        walkableTerrains.Add(startPoint.value);

        // Cleared so a flag left by an earlier lumberjack request does not open the arrival cell.
        toLumberjack = false;

        if (walkableTerrains.Contains(startPoint.value)) {      
            if (walkableTerrains.Contains(arrivalPoint.value)) {
                safetyTimer = Time.realtimeSinceStartup;
                return SeekPath(startPoint, arrivalPoint, 1000, true);
            }
            else {
                Debug.Log("Arrival unreachable cause arrival is " + arrivalPoint.value);
            }
        } else {
            Debug.Log("Problem start cause value is " + startPoint.value);
        }
        return null;
    }

    /// <summary>
    /// Like BuildPath, but without adding the start terrain and with the lumberjack rule on.
    /// </summary>
    public List<CellGrid> BuildPathToLumberjack(int[] departurePoint, int[] endPoint, HashSet<int> okTerrains) {

        startPoint = new CellGrid(departurePoint[0], departurePoint[1], grid[departurePoint[0], departurePoint[1]]);
        arrivalPoint = new CellGrid(endPoint[0], endPoint[1], grid[endPoint[0], endPoint[1]]);
        walkableTerrains = okTerrains;

        toLumberjack = true;

        if (walkableTerrains.Contains(startPoint.value)) {
            // An arrival whose value is 10 is accepted even when it is not in the set.
            if (walkableTerrains.Contains(arrivalPoint.value)  || arrivalPoint.value == 10) {
                safetyTimer = Time.realtimeSinceStartup;
                return SeekPath(startPoint, arrivalPoint, 1000, true);
            }
            else {
                Debug.Log("Arrival unreachable cause arrival is " + arrivalPoint.value);
            }
        } else {
            Debug.Log("Problem start cause value is " + startPoint.value);
        }
        return null;
    }

    /// <summary>
    /// Loads tower cells as enterable, then searches like BuildPath without adding the start
    /// terrain.
    /// </summary>
    public List<CellGrid> BuildPathToUpgradeRepairSite(int[] departurePoint, int[] endPoint, HashSet<int> okTerrains, List<int[]> tCells) {

        toTower = true;

        towerCells = new List<CellGrid>();
        foreach (int[] cell in tCells) {
            towerCells.Add(new CellGrid(cell[0], cell[1], grid[cell[0], cell[1]]));
        }

        startPoint = new CellGrid(departurePoint[0], departurePoint[1], grid[departurePoint[0], departurePoint[1]]);
        arrivalPoint = new CellGrid(endPoint[0], endPoint[1], grid[endPoint[0], endPoint[1]]);
        walkableTerrains = okTerrains;

        if (walkableTerrains.Contains(startPoint.value)) {
            // toTower was just set, so the tower test always runs and an arrival among the tower
            // cells is accepted.
            if (walkableTerrains.Contains(arrivalPoint.value) || (toTower ? ListContainsCell(towerCells, arrivalPoint) : false)) {
                safetyTimer = Time.realtimeSinceStartup;
                return SeekPath(startPoint, arrivalPoint, 1000, true);
            }
            else {
                Debug.Log("Arrival unreachable cause arrival is " + arrivalPoint.value);
            }
        } else {
            Debug.Log("Problem start cause value is " + startPoint.value);
        }
        return null;
    }

    /// <summary>
    /// Linear scan for the lowest fScore times mod; strict less-than keeps the earlier index on a
    /// tie, so ratings 5.0, 4.2, 4.2 give index 1. The start value of 1000 means index 0 is
    /// returned when every rating is 1000 or more. Callers only pass a non-empty list.
    /// </summary>
    public CellGrid GetBestNode(List<CellGrid> setA, CellGrid arrival) {
        
        float lastRating = 1000;
        int best = 0;

        for (int i = 0; i<setA.Count; i++) {
            float rating = fScore[setA[i]] * setA[i].mod;
            if (rating < lastRating) {
                lastRating = rating;
                best = i;
            }
        }

        return setA[best];
    }

    /// <summary>
    /// Same scan over fScoreB, for the second search.
    /// </summary>
    public CellGrid GetBestNodeB(List<CellGrid> set) {
        float lastRating = 1000;
        int best = 0;

        for (int i = 0; i < set.Count; i++) {
            float rating = fScoreB[set[i]] * set[i].mod;
            if (rating < lastRating) {
                lastRating = rating;
                best = i;
            }
        }
        return set[best];
    }

    /// <summary>
    /// Euclidean distance on absolute coordinates, which for grid indices is plain distance: a
    /// straight step costs 1, a diagonal about 1.414, and (0,0) to (3,4) gives 5.
    /// </summary>
    public float DistanceNodes(CellGrid nodeA, CellGrid nodeB) {

        return Mathf.Sqrt(Mathf.Pow(Mathf.Abs(nodeB.Y) - Mathf.Abs(nodeA.Y), 2) + Mathf.Pow(Mathf.Abs(nodeB.X) - Mathf.Abs(nodeA.X), 2));

    }

    /// <summary>
    /// Matches by coordinates rather than reference, since every lookup builds a new instance.
    /// </summary>
    public bool ListContainsCell(List<CellGrid> list, CellGrid cell) {

        foreach(CellGrid c in list) {
            if(c.X == cell.X && c.Y == cell.Y) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Checks the eight surrounding cells, skips any outside 0 to the max bounds and accepts a cell
    /// by terrain, the lumberjack arrival rule, castle or tent membership, or tower membership.
    /// Each accepted cell gets a provisional f of its distance to the arrival and g of its step
    /// length, which SeekPath overwrites for cells it opens. Cells already in openSetIds are left
    /// out; closed cells can still be returned and are filtered by the caller.
    /// </summary>
    public List<CellGrid> GetNeighbors(CellGrid current) {
        List <CellGrid> neighbors = new List<CellGrid>();
        int tempX = current.X;
        int tempY = current.Y;

        for (int z = -1; z <= 1; z++) {
            for (int k = -1; k <= 1; k++) {
                if(!((k == 0) && (z == 0))) {
                    if(!(tempX + k < 0 || tempX + k > maxColsGrid || tempY+z < 0 || tempY + z > maxRowsGrid)) { 
                        CellGrid nextCell = new CellGrid(tempY + z, tempX + k, grid[tempY + z, tempX + k]);
                        // Walkable terrain, or the arrival cell itself while the lumberjack rule
                        // is on, whatever its value.
                        bool test = walkableTerrains.Contains(nextCell.value) || (toLumberjack && ((nextCell.X == arrivalPoint.X && nextCell.Y == arrivalPoint.Y)));
                        bool tentCheck = false;
                        // Castle or tent membership depends on isFromCastle, and a value-2 cell
                        // never qualifies this way.
                        if (isFromCastle) {
                            tentCheck = ListContainsCell(MapManager.mm.castleCellGrids, nextCell) && nextCell.value != 2;
                        } else {
                            tentCheck = ListContainsCell(MapManager.mm.tentCellGrids, nextCell) && nextCell.value != 2;
                        }
                        bool towerCheck = false;
                        if (toTower) {
                            towerCheck = ListContainsCell(towerCells, nextCell);
                        }
                        if (nextCell.value == 2 && tentCheck) {
                            Debug.Log("JESUS FUCKING CHRIST");
                        }
                        if (test || tentCheck || towerCheck) {
                            float dist = DistanceNodes(nextCell, arrivalPoint);
                            // Every accepted cell gets score entries, even ones filtered out
                            // later; the fresh instance key keeps Add from throwing when the same
                            // cell is seen again.
                            fScore.Add(nextCell, dist);
                            gScore.Add(nextCell, DistanceNodes(nextCell, current));
                            if( !openSetIds.Contains(nextCell.cellId)) {
                                neighbors.Add(nextCell);
                            }
                        }
                    }
                }
            }
        }
        return neighbors;
    }

    /// <summary>
    /// Neighbour search for the second departure, writing fScoreB and gScoreB and testing
    /// openSetBIds; each rejected neighbour is logged.
    /// </summary>
    public List<CellGrid> GetNeighborsB(CellGrid current) {
        List<CellGrid> neighbors = new List<CellGrid>();
        int tempX = current.X;
        int tempY = current.Y;

        for (int z = -1; z <= 1; z++) {
            for (int k = -1; k <= 1; k++) {
                if (!((k == 0) && (z == 0))) {
                    if (!(tempX + k < 0 || tempX + k > maxColsGrid || tempY + z < 0 || tempY + z > maxRowsGrid)) {
                        CellGrid nextCell = new CellGrid(tempY + z, tempX + k, grid[tempY + z, tempX + k]);
                        if (walkableTerrains.Contains(nextCell.value) || (isFromCastle ? ListContainsCell(MapManager.mm.castleCellGrids, nextCell) : ListContainsCell(MapManager.mm.tentCellGrids, nextCell)) || (toTower ? ListContainsCell( towerCells, nextCell) : false)) {
                            float dist = DistanceNodes(nextCell, arrivalPoint);
                            fScoreB.Add(nextCell, dist);
                            gScoreB.Add(nextCell, DistanceNodes(nextCell, current));

                            if (!openSetBIds.Contains(nextCell.cellId)) {
                                neighbors.Add(nextCell);
                            }
                        }
                        else {
                            Debug.Log("Not valid 2" + nextCell.value);
                        }
                    }
                }
            }
        }
        return neighbors;
    }

    /// <summary>
    /// A* over the first set of search state, which it does not reset first. The path comes back
    /// from the arrival, leaving out the start instance. isFromCastle is stored so GetNeighbors
    /// picks castle or tent cells.
    /// </summary>
    public List<CellGrid> SeekPath(CellGrid start, CellGrid arrival, int maxAttempts, bool fromCastle) {
        isFromCastle = fromCastle;

        openSet.Add(start);
        openSetIds.Add(start.cellId);
        gScore[start] = 0.0f;

        fScore[start] = gScore[start] + DistanceNodes(start, arrival);

        int safety = 0;
        while(openSet.Count > 0) {
            safety++;

            CellGrid currentA = GetBestNode(openSet, arrival);
            // The limit is tested before the arrival test, so with 1000 at most 999 cells are
            // expanded, and an arrival picked on the 1000th iteration still returns null.
            if (safety >= maxAttempts) {
                return null;
            }
            else
            if (currentA.X == arrival.X && currentA.Y == arrival.Y) {
                return ReconstructPath(currentA, start);
            }
            openSet.Remove(currentA);
            openSetIds.Remove(currentA.cellId);
            closedSet.Add(currentA);
            closedSetIds.Add(currentA.cellId);




            // Cost and parent are fixed when a cell is first discovered.
            foreach (CellGrid neighbor in GetNeighbors(currentA)) {
                if(!closedSetIds.Contains(neighbor.cellId)) {
                    float tentativeGScore = gScore[currentA] + DistanceNodes(neighbor, currentA);
                    if (!openSetIds.Contains(neighbor.cellId)) {
                        openSet.Add(neighbor);
                        openSetIds.Add(neighbor.cellId);
                        comeFrom.Add(neighbor, currentA);

                        gScore[neighbor] = tentativeGScore;
                        fScore[neighbor] = gScore[neighbor] + DistanceNodes(neighbor, arrival); 
                    }
                }
            }
        }
        // Reached when the open set runs empty before the arrival is picked.
        Debug.Log("Target Unreachable after : " + safety);
        return null;
    }

    /// <summary>
    /// Same coordinate match as ListContainsCell, with the arguments reversed.
    /// </summary>
    public bool SetContains(CellGrid elemToCheck, List<CellGrid> set) {
        foreach (CellGrid elem in set) {
            if((elem.Y == elemToCheck.Y) && (elem.X == elemToCheck.X)) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a parent GameObject holding one PathElem marker per cell and stores it in pathVis;
    /// the prefab is loaded from Resources for each cell.
    /// </summary>
    public void DisplayPath(List<CellGrid> pathToVis) {
        pathVis = new GameObject();
        foreach (CellGrid cell in pathToVis) {
            GameObject pathElem = (GameObject)Resources.Load("Special/PathElem");

            // snappedCoords is reused as the output buffer for every cell; index 1 feeds the
            // marker's x and index 0 its y, each shifted by a fixed offset.
            GridManager.gm.swapGridToCoor(cell.Y, cell.X, snappedCoords);

            pathElem = Instantiate(pathElem, new Vector3(snappedCoords[1] + 8f, snappedCoords[0] - 4f, 0.8f), Quaternion.identity);
            pathElem.transform.parent = pathVis.transform;
        }
    }

    /// <summary>
    /// Same markers as DisplayPath, but the parent is returned and pathVis is left untouched.
    /// </summary>
    public GameObject HiddenDisplayPath(List<CellGrid> pathToVis) {
        GameObject currentPath = new GameObject();

        foreach (CellGrid cell in pathToVis) {
            GameObject pathElem = (GameObject)Resources.Load("Special/PathElem");

            GridManager.gm.swapGridToCoor(cell.Y, cell.X, snappedCoords);

            pathElem = Instantiate(pathElem, new Vector3(snappedCoords[1] + 8f, snappedCoords[0] - 4f, 0.8f), Quaternion.identity);
            pathElem.transform.parent = currentPath.transform;
        }
        return currentPath;
    }

    /// <summary>
    /// Copies the marker object under the site, then destroys pathVis and the source object; a null
    /// argument does nothing.
    /// </summary>
    public void AssignPathToSite(GameObject pathVisObj, ConstructionSiteManager site) {
        if(pathVisObj != null) {
            site.pathVis = Instantiate(pathVisObj, Vector3.zero, Quaternion.identity);
            site.pathVis.transform.parent = site.gameObject.transform;
            if (pathVis != null) {
                Destroy(pathVis);
            }
            Destroy(pathVisObj);
        }
    }

    /// <summary>
    /// Follows comeFrom back from the goal. The list begins with the goal and excludes the start
    /// instance, and it stops early at any cell with no recorded parent. A goal with no parent
    /// entry, such as the start itself, gives a list holding only the goal.
    /// </summary>
    public List<CellGrid> ReconstructPath(CellGrid lastElem, CellGrid startElem) {

        List<CellGrid> reversePath = new List<CellGrid>();
        reversePath.Add(lastElem);
        if (!comeFrom.ContainsKey(lastElem)) {
            return reversePath;
        }
        CellGrid current = comeFrom[lastElem];

        // With parents start to a, a to b, and b to goal, the result is [goal, b, a].
        while(true) {
            if(current == startElem || !comeFrom.ContainsKey(current)) {
                break;
            }
            reversePath.Add(current);
            current = comeFrom[current];
        }            
        return reversePath;
    }


    /// <summary>
    /// Version of ReconstructPath over comeFromB for the second search, with the same order and
    /// stopping rules.
    /// </summary>
    public List<CellGrid> ReconstructPathB(CellGrid lastElem, CellGrid startElem) {

        List<CellGrid> reversePath = new List<CellGrid>();
        reversePath.Add(lastElem);
        if (!comeFromB.ContainsKey(lastElem)) {
            return reversePath;
        }
        CellGrid current = comeFromB[lastElem];

        while (true) {
            if (current == startElem || !comeFromB.ContainsKey(current)) {
                break;
            }
            reversePath.Add(current);
            current = comeFromB[current];
        }
        return reversePath;
    }


    /// <summary>
    /// Resets the open and closed sets, the score and parent dictionaries for both searches and
    /// clears toTower.
    /// </summary>
    public void DestroyPath() {
        // SeekPath and BestPathFirst expect empty state, so this runs between independent path
        // requests.
        pathToTarget.Clear();
        openSet.Clear();
        openSetIds.Clear();
        closedSet.Clear();
        closedSetIds.Clear();
        openSetB.Clear();
        openSetBIds.Clear();
        closedSetB.Clear();
        closedSetBIds.Clear();
        gScore.Clear();
        fScore.Clear();
        comeFrom.Clear();
        gScoreB.Clear();
        fScoreB.Clear();
        comeFromB.Clear();
        // Also removes the marker parent made by DisplayPath, if there is one.
        if(pathVis != null) {
            Destroy(pathVis);
        }
        toTower = false;

    }
}
