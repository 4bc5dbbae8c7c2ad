/*
 * Runs the enemy side of a match. InitEnemiesSystem loads unit stats, paths and wave data and
 * builds the first wave; FixedUpdate then alternates between a countdown phase and a spawning
 * phase. Each wave arrives from WavesTotalManager as a flat list of (round, path, unit) entries.
 * RestructurateWave regroups that list into rounds of per-path queues, which SpawnEnemies drains
 * one unit per path per tick. Per-wave counters of pending and on-path enemies decide when the
 * next wave is prepared and when victory fires. The class also pools death coins, tracks sappers
 * working on paths and places tunnel props.
 */
using System;
using System.Linq;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Debug = UnityEngine.Debug;

public class EnemiesManager : MonoBehaviour {
    /// <summary>
    /// Set by AwakeCall after the awaken-completed event and used as the single instance;
    /// SpawnEnemy reads the prefabs through it.
    /// </summary>
    public static EnemiesManager _enemiesManager;
    public Dictionary<string, List<EnemyUnit>> unitPools;
    /// <summary>
    /// Live unit count per wave index, kept by the one-argument AddUnitToWave and by
    /// RemoveUnitFromWave, and sized to numberOfWaves in InitEnemiesSystem.
    /// </summary>
    public List<int> unitsInMapPerWave;
    /// <summary>
    /// Per wave, true once RemoveUnitFromWave drops its live count to one or less. FixedUpdate and
    /// SpawnEnemies read the previous wave's flag to allow the next-wave button.
    /// </summary>
    public List<bool> emptiedWaves;
    
    public Dictionary<int, Dictionary<string, int>> unitsPerWave = new Dictionary<int, Dictionary<string, int>>();
    /// <summary>
    /// Accumulates planned amounts per wave and unit name: calls (3, "X", 2) and then (3, "X", 5)
    /// leave 7 stored for unit "X" in wave 3.
    /// </summary>
    public void AddUnitToWave(int wave, string unit, int amount) {
        if (!unitsPerWave.ContainsKey(wave))
            unitsPerWave.Add(wave, new Dictionary<string, int>());
        if (!unitsPerWave[wave].ContainsKey(unit))
            unitsPerWave[wave].Add(unit, amount);
        else
            unitsPerWave[wave][unit] += amount;
    }

    /// <summary>
    /// Counts one more live unit and clears the wave's emptied flag. The wave index must be below
    /// numberOfWaves, because both lists are sized in InitEnemiesSystem.
    /// </summary>
    public void AddUnitToWave(int wave) {
        unitsInMapPerWave[wave]++;
        emptiedWaves[wave] = false;
    }

    public void RemoveUnitFromWave(int wave) {
        unitsInMapPerWave[wave]--;
        // The flag is already set when one unit remains, so a count going from 2 to 1 marks the
        // wave emptied while that last unit is still alive.
        if (unitsInMapPerWave[wave] <= 1) emptiedWaves[wave] = true;
        if (unitsInMapPerWave[wave] <= 0) {
            emptiedWaves[wave] = true;
            // At zero, in an active campaign on map number 25 and only for the second-to-last
            // wave, the game pauses and opens a dialogue. FixedUpdate keeps the next-wave button
            // hidden for that same case.
            if (CampaignManager.campaign != null && CampaignManager.campaign.IsCampaignActive() && 
                LevelManager._manager.mapToLoad == 25 && wave == numberOfWaves - 2) {
                SpeedManager._sm.SystemPause();
                DialogueUIManager._manager.OpenDialogue("Major/5_6", 0);
            }
        }
    }

    public Transform moneyOnDeathRoot;
    public int totalCoins = 20;
    public GameObject coinOnDeathPrefab;
    /// <summary>
    /// Coins are created by InitPooledDeathCoints and reused by CoinOnDeath. The list length stays
    /// equal to totalCoins, because CoinOnDeath grows both together.
    /// </summary>
    private List<MoneyOnDeath> pooledDeathCoins;

    /// <summary>
    /// Must run before CoinOnDeath, which indexes this list; InitEnemiesSystem calls it as its last
    /// step.
    /// </summary>
    public void InitPooledDeathCoints() {
        pooledDeathCoins = new List<MoneyOnDeath>();
        for (int i = 0; i < totalCoins; i++) {
            GameObject coin = Instantiate(coinOnDeathPrefab, moneyOnDeathRoot);
            pooledDeathCoins.Add(coin.GetComponent<MoneyOnDeath>());
        }
    }

    /// <summary>
    /// Reuses the first coin whose GameObject is inactive in the hierarchy. When every coin is
    /// active, it grows the pool by one instead of skipping the coin.
    /// </summary>
    public void CoinOnDeath(Vector3 position, int value) {
        for (int i = 0; i < totalCoins; i++) {
            if (!pooledDeathCoins[i].gameObject.activeInHierarchy) {
                pooledDeathCoins[i].InitMoneyOnDeath(position, value);
                return;
            }
        }
        MoneyOnDeath coin = Instantiate(coinOnDeathPrefab, moneyOnDeathRoot).GetComponent<MoneyOnDeath>();
        // Raising totalCoins keeps the search loop's bound equal to the list length, so later
        // calls also check the new coin. With 20 coins all active, the new coin becomes index 20
        // and totalCoins becomes 21.
        totalCoins++;
        pooledDeathCoins.Add(coin);
        coin.InitMoneyOnDeath(position, value);
    }

    /// <summary>
    /// Wave indices whose spawn data has been built; IsNextWavePrepared looks up currWave + 1 here.
    /// </summary>
    public HashSet<int> preparedWave;
    public HashSet<int> scoutedWave;

    /// <summary>
    /// Flat data from ElaborateSubRounds: each entry is ((round, path), unit name), kept in the
    /// order RestructurateWave groups it.
    /// </summary>
    private List<KeyValuePair<KeyValuePair<int, int>, string>> newWave;
    /// <summary>
    /// Regrouped form of newWave: one list per round, each holding pairs of path number and unit
    /// names in spawn order.
    /// </summary>
    private List<List<KeyValuePair<int, List<string>>>> wave;

    /// <summary>
    /// Position inside each path's queue for the current round; on every tick the unit at this
    /// index is spawned on each path of the round.
    /// </summary>
    private int currSpawnIndex;
    /// <summary>
    /// Seconds between spawn ticks within a round, counted down by subTimer in fixed steps.
    /// </summary>
    private float timerValue = 1.1f;

    /// <summary>
    /// Maps a round's list position to the queue length of each path entry in that round;
    /// SpawnEnemies uses the largest length to know when the round ends.
    /// </summary>
    private Dictionary<int, List<int>> roundPathsLengths;
    public int currWave;
    private int currRound;
    private int roundsOfWave;
    private int currWaveLength;
    public int numberOfWaves;
    public float timeBetweenWaves;
    public float bonusToSkipWaves;

    public WavesTotalManager wavesTotalController;
    /// <summary>
    /// True while the current wave is being drained. FixedUpdate sets it when the countdown reaches
    /// zero, and SpawnEnemies clears it after the last round.
    /// </summary>
    public bool spawning;
    public int stillToBeSpawned;
    public int stillOnThePath;
    /// <summary>
    /// Per wave, units still to spawn and units spawned but not yet gone; both reaching zero for
    /// currWave ends that wave in FixedUpdate.
    /// </summary>
    public List<int> stillToBeSpawnedPerWave;
    public List<int> stillOnThePathPerWave;
    //Pseudo-random + predefined = 0, Predefined = 1
    int wavesMode;
    private List<int> usedPaths;
    /// <summary>
    /// Filled by RestructurateWave for the latest built wave: the unit names per path, and the
    /// counts per path and unit.
    /// </summary>
    public Dictionary<int, HashSet<string>> unitsPerPath;
    private HashSet<string> pathApp;
    public Dictionary<int, Dictionary<string, int>> amountOfUnitsPerPath;

    public EnemiesPrefabs enemiesPrefabs;
    public EnemiesSpritesDict enemiesSprites = new EnemiesSpritesDict();
    /// <summary>
    /// Spawned enemies keyed by their instanceID; SetHealthBars iterates over it.
    /// </summary>
    public Dictionary<int, EnemyUnit> enemiesInMap = new Dictionary<int, EnemyUnit>();
    public int numberEnemiesInMap;
    public Dictionary<string, UnitStats> unitsStatistics;
    private Dictionary<string, int> killedUnits;
    
    private float subTimer;
    /// <summary>
    /// Re-armed on every spawning step, so the end-of-wave block in FixedUpdate runs once per wave
    /// and is then cleared there.
    /// </summary>
    bool resetSpeed = true;
    public float waveTimer;
    /// <summary>
    /// One counter per base-type path, incremented in SpawnEnemy for each unit spawned on such a
    /// path.
    /// </summary>
    public Dictionary<int,int> enemiesTotalOnStandardPaths;
    PathsTotalManager pathsTotalController;

    public Dictionary<int, BasePathClass> paths;
    //Sappers
    public Dictionary<int, Sapper> workingSappers;
    /// <summary>
    /// Only blow, tunnel and forest paths get a list here, so AddSapperToPath and firstSapperInPath
    /// need one of those path numbers. workingSappers holds at most one sapper per path.
    /// </summary>
    public Dictionary<int, List<Sapper>> sappersOnPaths;
    //Tunnels
    GameObject tunnel00;
    GameObject tunnel02;
    GameObject tunnel04;
    GameObject tunnel06;
    
    /// <summary>
    /// newWaveCanGoUp asks FixedUpdate to show the next-wave button; newWaveUp makes FixedUpdate
    /// count waveTimer down.
    /// </summary>
    public bool newWaveCanGoUp;
    public bool newWaveUp;
    /// <summary>
    /// While safetyOn is set, UpdateSafetyTimer counts safetyTimer down from 60 seconds.
    /// </summary>
    public bool safetyOn;
    public float safetyTimer = 60f;
    public int goldEarned;
    /// <summary>
    /// While true, FixedUpdate skips ResourcesUpdate. It is cleared when a wave starts spawning and
    /// set again when the wave is cleared.
    /// </summary>
    public bool waitingTime = true;

    public void RegisterToManager() {
        // The singleton is assigned only when the awaken-completed event fires, not in Unity's own
        // Awake.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    void AwakeCall(AwakenCompletedEvent e) {
        if (EnemiesManager._enemiesManager == null)
            EnemiesManager._enemiesManager = this;
        else if (EnemiesManager._enemiesManager != this) Destroy(gameObject);
    }

    /// <summary>
    /// The order matters. Stats and paths must exist before the wave data, the per-wave lists must
    /// be sized before stillToBeSpawnedPerWave[0] is written, and GenerateTotalWave must fill
    /// newWave before RestructurateWave reads it.
    /// </summary>
    public void InitEnemiesSystem(int diffLevel, bool wavePseudoRandom) {
        unitsStatistics = new Dictionary<string, UnitStats>();
        XMLsManager._manager.LoadXMLUnitsStats();
        workingSappers = new Dictionary<int, Sapper>();
        sappersOnPaths = new Dictionary<int, List<Sapper>>();
        killedUnits = new Dictionary<string, int>();

        if (wavePseudoRandom) wavesMode = 0;
        else wavesMode = 1;

        pathsTotalController = gameObject.AddComponent<PathsTotalManager>();
        pathsTotalController.InitPaths();
        paths = new Dictionary<int, BasePathClass>();
        enemiesTotalOnStandardPaths = new Dictionary<int, int>();
        foreach (BasePathClass path in pathsTotalController.paths) {
            paths.Add(path.number, path);
            // Sapper lists are created only for blow, tunnel and forest paths, and enemy counters
            // only for base paths.
            if(path.type == PathsTotalManager.BLOW_PATH || path.type == PathsTotalManager.TUNNEL_PATH || path.type == PathsTotalManager.FOREST_PATH) sappersOnPaths.Add(path.number, new List<Sapper>());
            if (path.type == PathsTotalManager.BASE_PATH) enemiesTotalOnStandardPaths.Add(path.number, 0);
        }

        wavesTotalController = gameObject.AddComponent<WavesTotalManager>();
        wavesTotalController.InitWaves(diffLevel, wavesMode);
        wavesTotalController.InitPathsData(paths.Values.ToList());
        scoutedWave = new HashSet<int>();
        preparedWave = new HashSet<int>();
        if (Difficulty.diff.isEGXBuild) {
            if (Input.GetKey(KeyCode.I)) {
                numberOfWaves = wavesTotalController.NumberOfWaves(wavesMode);
            }
            else {
                numberOfWaves = Mathf.Min(10, wavesTotalController.NumberOfWaves(wavesMode));
            }
        }
        else {
            numberOfWaves = wavesTotalController.NumberOfWaves(wavesMode);
            
        }
        // waveTimer starts full, so the first countdown lasts the whole timeBetweenWaves.
        waveTimer = timeBetweenWaves = wavesTotalController.timeBetweenWaves;
        bonusToSkipWaves = wavesTotalController.bonusToSkipWaves;
        newWave = new List<KeyValuePair<KeyValuePair<int, int>, string>>();
        // Both per-wave lists get numberOfWaves zero entries, so every wave index used later must
        // be below numberOfWaves.
        stillToBeSpawnedPerWave = new List<int>(new int[numberOfWaves]);
        stillOnThePathPerWave = new List<int>(new int[numberOfWaves]);
        for (int i = 0; i < numberOfWaves; i++) {
            stillToBeSpawnedPerWave[i] = 0;
            stillOnThePathPerWave[i] = 0;
        }
        
        GenerateTotalWave(0);
        roundsOfWave = wavesTotalController.roundsPerWaves[0];
        preparedWave.Add(0);
        
        currSpawnIndex = 0;
        currWave = 0;
        currRound = 0;
        // Wave 0's pending count is the number of flat entries, one per unit.
        stillToBeSpawnedPerWave[currWave] = newWave.Count();
        
        roundPathsLengths = new Dictionary<int, List<int>>();
        
        //Load tunnels
        tunnel00 = (GameObject)Resources.Load("Maps/Props/Assets/tunnel00");
        tunnel02 = (GameObject)Resources.Load("Maps/Props/Assets/tunnel02");
        tunnel04 = (GameObject)Resources.Load("Maps/Props/Assets/tunnel04");
        tunnel06 = (GameObject)Resources.Load("Maps/Props/Assets/tunnel06");
        
        // Each round's per-path lengths are stored under its list position, which is the currRound
        // value SpawnEnemies uses.
        wave = RestructurateWave();
        int c = 0;
        foreach (var ws in wave) {
            List<int> totPath = new List<int>();
            foreach (var wave in ws) {
                int tot = wave.Value.Count();
                totPath.Add(tot);
            }
            roundPathsLengths.Add(c, totPath);
            c++;
        }
        
        unitsInMapPerWave = new List<int>();
        emptiedWaves = new List<bool>();
        for (int i = 0; i < numberOfWaves; i++) {
            unitsInMapPerWave.Add(0);
            emptiedWaves.Add(false);
        }
        InitPooledDeathCoints();
    }

    public void Shower() {
        // Starts the scouting probe over the paths collected by the most recent RestructurateWave.
        StartCoroutine(ScoutingManager._sm.ProbeScouting(usedPaths));
    }

    public void OpenNewPath(int path) {
        wavesTotalController.openPaths[path] = true;
    }

    public bool IsPathOpen(int path) {
        return wavesTotalController.openPaths[path];
    }

    public void GenerateTotalWave(int waveNumber) {
        newWave = wavesTotalController.ElaborateSubRounds(waveNumber, wavesMode);
    }

    /// <summary>
    /// The path must already be a key of amountOfUnitsPerPath; RestructurateWave adds it before
    /// every call.
    /// </summary>
    public void AddUnitsToPath(int path, string unit) {
        if (amountOfUnitsPerPath[path].ContainsKey(unit))
            amountOfUnitsPerPath[path][unit] += 1;
        else amountOfUnitsPerPath[path].Add(unit, 1);
    }

    /// <summary>
    /// Walks newWave once and splits it into runs. A change of round closes the current round, a
    /// change of path closes the current path queue, and one entry can do both. Grouping follows
    /// adjacency, so a path that reappears later in the same round gets a second entry. Example:
    /// (0,1,A),(0,1,B),(0,3,C),(1,3,D) gives [[(1,[A,B]),(3,[C])],[(3,[D])]]. newWave must hold at
    /// least one entry, because its first entry is read directly.
    /// </summary>
    public List<List<KeyValuePair<int, List<string>>>> RestructurateWave() {
        usedPaths = new List<int>();
        unitsPerPath = new Dictionary<int, HashSet<string>>();
        amountOfUnitsPerPath = new Dictionary<int, Dictionary<string, int>>();
        int c = 0;
        var waves = new List<List<KeyValuePair<int, List<string>>>>();
        // The first entry seeds the current round and path; it then matches the first branch
        // below, which adds its unit.
        int waveVal = newWave[0].Key.Key;
        int pathVal = newWave[0].Key.Value;
        if (!usedPaths.Contains(pathVal)) {
            usedPaths.Add(pathVal);
            pathApp = new HashSet<string>();
            unitsPerPath.Add(pathVal, pathApp);
            amountOfUnitsPerPath.Add(pathVal, new Dictionary<string, int>());
        }

        var round = new List<KeyValuePair<int, List<string>>>();
        var path = new List<string>();
        // c follows the index of enemy, so newWave[c] is the same entry.
        foreach (var enemy in newWave) {
            if (enemy.Key.Key == waveVal && enemy.Key.Value == pathVal) {
                path.Add(newWave[c].Value);
                AddUnitsToPath(pathVal, newWave[c].Value);
                if (!pathApp.Contains(newWave[c].Value)) pathApp.Add(newWave[c].Value);
            }
            else if (enemy.Key.Key != waveVal && enemy.Key.Value != pathVal) {
                var temp = new KeyValuePair<int, List<string>>(pathVal, path);
                round.Add(temp);
                waves.Add(round);
                round = new List<KeyValuePair<int, List<string>>>();
                path = new List<string>();
                pathVal = enemy.Key.Value;
                if (!usedPaths.Contains(pathVal)) {
                    usedPaths.Add(pathVal);
                    unitsPerPath.Add(pathVal, new HashSet<string>());
                    amountOfUnitsPerPath.Add(pathVal, new Dictionary<string, int>());
                }
                pathApp = unitsPerPath[pathVal];
                path.Add(newWave[c].Value);
                AddUnitsToPath(pathVal, newWave[c].Value);
                if (!pathApp.Contains(newWave[c].Value)) pathApp.Add(newWave[c].Value);
                waveVal = enemy.Key.Key;
            }
            else if (enemy.Key.Key == waveVal) {
                var temp = new KeyValuePair<int, List<string>>(pathVal, path);
                round.Add(temp);
                path = new List<string>();
                pathVal = enemy.Key.Value;
                if (!usedPaths.Contains(pathVal)) {
                    usedPaths.Add(pathVal);
                    unitsPerPath.Add(pathVal, new HashSet<string>());
                    amountOfUnitsPerPath.Add(pathVal, new Dictionary<string, int>());
                }
                pathApp = unitsPerPath[pathVal];
                path.Add(newWave[c].Value);
                AddUnitsToPath(pathVal, newWave[c].Value);
                if (!pathApp.Contains(newWave[c].Value)) pathApp.Add(newWave[c].Value);
            }
            else {
                var temp = new KeyValuePair<int, List<string>>(pathVal, path);
                round.Add(temp);
                waves.Add(round);
                round = new List<KeyValuePair<int, List<string>>>();
                path = new List<string>();
                pathVal = enemy.Key.Value;
                waveVal = enemy.Key.Key;
                if (!usedPaths.Contains(pathVal)) {
                    usedPaths.Add(pathVal);
                    unitsPerPath.Add(pathVal, new HashSet<string>());
                    amountOfUnitsPerPath.Add(pathVal, new Dictionary<string, int>());
                }
                pathApp = unitsPerPath[pathVal];
                path.Add(newWave[c].Value);
                AddUnitsToPath(pathVal, newWave[c].Value);
                if (!pathApp.Contains(newWave[c].Value)) pathApp.Add(newWave[c].Value);
            }

            c++;
        }
        // The last open queue and round are never closed inside the loop, so they are added here.
        var temp2 = new KeyValuePair<int, List<string>>(pathVal, path);
        round.Add(temp2);
        waves.Add(round);
        return waves;
    }

    /// <summary>
    /// If currWave is not the last wave, builds the spawn data for currWave itself; at the last
    /// wave it ends the game with victory instead.
    /// </summary>
    public void PrepareNextWave() {
        if (currWave < numberOfWaves - 1) {
            GUIManager.GUIMain.NewUnitsNewWave();
            TempPlayerManager.tPM.newUnitsThisRound = new HashSet<string>();
            GenerateTotalWave(this.currWave);
            wave = RestructurateWave();
            StartCoroutine(ScoutingManager._sm.ProbeScouting(usedPaths));
            roundsOfWave = wavesTotalController.roundsPerWaves[currWave];
            // Round positions restart at zero for the new wave, so the old lengths are dropped
            // first.
            roundPathsLengths.Clear();
            int c = 0;
            foreach (var ws in wave) {
                List<int> totPath = new List<int>();
                foreach (var wave in ws) {
                    int tot = wave.Value.Count();
                    // Adds to any count already stored for that wave rather than replacing it.
                    stillToBeSpawnedPerWave[currWave] += tot;
                    totPath.Add(tot);
                }

                roundPathsLengths.Add(c, totPath);
                c++;
            }

            preparedWave.Add(this.currWave);
        }
        else {
            GUIManager.GUIMain.NewWaveDown();
            GUIManager.GUIMain.victoryPanel.Victory();
            StartCoroutine(AssetsBundleManager._abm.UnloadAllAssets());
            MapManager.mm.GameEnded();
        }
    }

    /// <summary>
    /// Does what PrepareNextWave does in its non-final branch, but for a given wave. FixedUpdate
    /// calls it with currWave + 1 once the current wave is cleared, and the data waits in newWave
    /// and wave until the countdown starts it.
    /// </summary>
    public void PrepareWave(int waveToPrepare) {
        GUIManager.GUIMain.NewUnitsNewWave();
        TempPlayerManager.tPM.newUnitsThisRound = new HashSet<string>();
        GenerateTotalWave(waveToPrepare);
        wave = RestructurateWave();
        StartCoroutine(ScoutingManager._sm.ProbeScouting(usedPaths));
        roundsOfWave = wavesTotalController.roundsPerWaves[waveToPrepare];
        roundPathsLengths.Clear();
        int c = 0;
        foreach (var ws in wave) {
            List<int> totPath = new List<int>();
            foreach (var wave in ws) {
                int tot = wave.Value.Count();
                stillToBeSpawnedPerWave[waveToPrepare] += tot;
                totPath.Add(tot);
            }
            roundPathsLengths.Add(c, totPath);
            c++;
        }
        preparedWave.Add(waveToPrepare);
    }

    public void IncreaseStillOnPathPerWave(int wave) {
        stillOnThePathPerWave[wave] += 1;
    }

    public void DecreaseStillOnPathPerWave(int wave) {
        stillOnThePathPerWave[wave] -= 1;
    }

    public void SetStillOnPathPerWave(int value, int wave) {
        stillOnThePathPerWave[wave] = value;
    }

    /// <summary>
    /// Starts the wave built by PrepareWave: advances currWave, overwrites its pending count with
    /// the number of units in newWave, and rewinds the round and spawn position. It reads newWave
    /// as that next wave, so it belongs after PrepareWave(currWave + 1).
    /// </summary>
    public void ResetTimerAndSpawning() {
        currWave += 1;
        currWaveLength = newWave.Count();
        waveTimer = timeBetweenWaves;
        stillToBeSpawnedPerWave[currWave] = currWaveLength;
        currSpawnIndex = 0;
        currRound = 0;
        
    }

    /// <summary>
    /// Same reset without advancing currWave, for the wave already held in newWave.
    /// </summary>
    public void FirstResetTimerAndSpawning() {
        currWaveLength = newWave.Count();
        waveTimer = timeBetweenWaves;
        stillToBeSpawnedPerWave[currWave] = currWaveLength;
        currSpawnIndex = 0;
        currRound = 0;
    }

    /// <summary>
    /// Checks currWave itself, whereas IsNextWavePrepared checks currWave + 1.
    /// </summary>
    public bool IsNextWaveScouted() {
        return scoutedWave.Contains(currWave);
    }

    public bool IsNextWavePrepared() {
        return preparedWave.Contains(currWave+1);
    }

    /// <summary>
    /// Called on every fixed step while spawning. Every timerValue seconds, the round spawns the
    /// unit at currSpawnIndex on each of its paths at once, and the round ends when the index
    /// reaches the longest queue. Example: a round with queues of 2 and 3 units takes three ticks
    /// and spawns 2, 2, then 1 unit.
    /// </summary>
    public void SpawnEnemies() {
        if (currRound < roundsOfWave) {
            // A round position with no recorded lengths is skipped, and the tick timer is reset.
            if (!roundPathsLengths.ContainsKey(currRound)) {
                subTimer = timerValue;
                currRound += 1;
                currSpawnIndex = 0;
                return;
            }
            if (currSpawnIndex < roundPathsLengths[currRound].Max()) {
                if (subTimer <= 0) {
                    foreach (var pair in wave[currRound]) {
                        if (currSpawnIndex < pair.Value.Count()) {
                            int k = pair.Key;
                            string s = pair.Value[currSpawnIndex];
                            StartCoroutine(SpawnEnemy(s, k, currWave));
                        }

                        // Only after the last pair does the timer restart and the index move on,
                        // so all paths of the round share one tick.
                        if (wave[currRound].Last().Equals(pair)) {
                            subTimer = timerValue;
                            currSpawnIndex += 1;
                        }
                    }
                }
                else {
                    subTimer -= Time.fixedDeltaTime;
                }
            }
            else {
                subTimer = timerValue;
                currRound += 1;
                currSpawnIndex = 0;
            }
        }
        else {
            // All rounds are done. The next-wave button is allowed unless this is the last wave,
            // provided it is the first wave, the previous wave has emptied, or no enemies remain
            // on the map.
            spawning = false;
            ScoutingManager._sm.HideAllMarkers();
            if (currWave < numberOfWaves - 1) {
                if (currWave > 0) {
                    if (emptiedWaves[currWave - 1] || (numberEnemiesInMap == 0)) newWaveCanGoUp = true;
                }
                else newWaveCanGoUp = true;
            }
            else newWaveCanGoUp = false;
        }
    }

    /// <summary>
    /// Waits one frame, then moves one unit from the wave's pending count to its on-path count and
    /// creates it at the path's spawn point. In an active campaign whose tank is not sabotaged,
    /// "Steam Carriage" gets boosted stats from OverpoweredTank; every other case uses the loaded
    /// stats. enemiesInMap.Add throws if an instanceID repeats.
    /// </summary>
    private IEnumerator SpawnEnemy(string unit, int path, int wave) {
        yield return null;
        stillToBeSpawnedPerWave[wave]--;
        stillOnThePathPerWave[wave]++;
        EnemyUnit toSpawn = Instantiate(_enemiesManager.enemiesPrefabs[unit],
            paths[path].spawnPoint, Quaternion.identity).GetComponentInChildren<EnemyUnit>();
        if (unit == "Steam Carriage") {
            if (CampaignManager.campaign != null) {
                if (CampaignManager.campaign.IsCampaignActive()) {
                    if (!CampaignManager.campaign.IsTankSabotaged()) {
                        toSpawn.InitEnemy(path, wave, OverpoweredTank(Difficulty.diff.chosenDifficulty, unitsStatistics[unit]));
                    }
                    else {
                        toSpawn.InitEnemy(path, wave, unitsStatistics[unit]);
                    }
                }
                else {
                    toSpawn.InitEnemy(path, wave, unitsStatistics[unit]);
                }
            }
            else {
                toSpawn.InitEnemy(path, wave, unitsStatistics[unit]);
            }
        }
        else 
            toSpawn.InitEnemy(path, wave, unitsStatistics[unit]);
        
        enemiesInMap.Add(toSpawn.instanceID, toSpawn);
        if (paths[path].type == PathsTotalManager.BASE_PATH) {
            enemiesTotalOnStandardPaths[path]++;
        }
    }

    /// <summary>
    /// Each unpaused fixed step runs, in order: the countdown and next-wave button, the wave start,
    /// spawning, and the end-of-wave and victory checks.
    /// </summary>
    private void FixedUpdate() {
        if (!SpeedManager._sm.isPaused) {
            if (MapManager.mm.mapStarted && !spawning && !MapManager.mm.mapEnded) {
                if (newWaveUp) {
                    waveTimer -= Time.fixedDeltaTime;
                }
                // The expression equals waveTimer times bonusToSkipWaves, truncated: 12.5 seconds
                // left with a bonus of 2 gives 25 gold.
                goldEarned =
                    (int) ((timeBetweenWaves - (timeBetweenWaves - waveTimer)) * bonusToSkipWaves);
                if (!newWaveUp) {
                    if (newWaveCanGoUp) {
                        if (CampaignManager.campaign != null) {
                            if (CampaignManager.campaign.IsCampaignActive()) {
                                // On campaign map 25, the button stays hidden while currWave is
                                // the second-to-last wave, matching the dialogue in
                                // RemoveUnitFromWave.
                                if (LevelManager._manager.mapToLoad == 25) {
                                    if (currWave != (numberOfWaves - 2)) {
                                        newWaveCanGoUp = false;
                                        GUIManager.GUIMain.NewWaveUp();
                                    }
                                }
                                else {
                                    newWaveCanGoUp = false;
                                    GUIManager.GUIMain.NewWaveUp();
                                }
                            }
                            else {
                                newWaveCanGoUp = false;
                                GUIManager.GUIMain.NewWaveUp();
                            }
                        } 
                        else {
                            newWaveCanGoUp = false;
                            GUIManager.GUIMain.NewWaveUp();
                        }
                            
                    }
                    else if (currWave < numberOfWaves - 1 && currWave > 0) {
                        if (emptiedWaves[currWave - 1]) newWaveCanGoUp = true;
                    }
                }
            }
            // The countdown reaching zero starts the next wave, but only once scouting is done;
            // ResetTimerAndSpawning advances currWave here.
            if (MapManager.mm.mapStarted && !spawning && waveTimer <= 0 && ScoutingManager._sm.scoutingDone &&
                !MapManager.mm.mapEnded) {
                MapManager.mm.audioManager.SwapMusicTo(AudioManager.MusicMode.BFast);
                spawning = true;
                EnemiesManager._enemiesManager.ResetTimerAndSpawning();
                GUIManager.GUIMain.NewWaveDown();
                waitingTime = false;
                CombatMapManager.cmm.FadeCorpses();
            }
            if (spawning && ScoutingManager._sm.scoutingDone && !MapManager.mm.mapEnded) {
                SpawnEnemies();
                resetSpeed = true;
            }

            if (MapManager.mm.mapStarted && !MapManager.mm.mapEnded) {
                if (!waitingTime) MapManager.mm.ResourcesUpdate();
                // When currWave has nothing left to spawn or on the path and is not the last wave,
                // the next wave is prepared once; clearing resetSpeed prevents a repeat on later
                // steps.
                if (stillToBeSpawnedPerWave[currWave] <= 0 && stillOnThePathPerWave[currWave] <= 0 && resetSpeed &&
                    currWave != numberOfWaves - 1) {
                    MapManager.mm.audioManager.SwapMusicTo(AudioManager.MusicMode.BSlow);
                    // Game speed returns to 1 only if the player's setting asks for it.
                    if (GameSettings.settings.GetResetSpeed()) {
                        SpeedManager._sm.ChangeSpeed(1);
                    }
                    resetSpeed = false;
                    PrepareWave(currWave + 1);
                    waitingTime = true;
                }

                // Victory requires both the last wave and the one before it to be fully cleared,
                // because the two can be on the map at the same time.
                if (currWave == numberOfWaves - 1 && !MapManager.mm.mapEnded) {
                    if ((stillToBeSpawnedPerWave[currWave] <= 0 && stillOnThePathPerWave[currWave] <= 0) &&
                        (stillToBeSpawnedPerWave[currWave - 1] <= 0 &&
                         stillOnThePathPerWave[currWave - 1] <= 0)) {
                        MapManager.mm.GameEnded();
                        GUIManager.GUIMain.NewWaveDown();
                        SpeedManager._sm.SystemPause();
                        GUIManager.GUIMain.victoryPanel.Victory();
                        StartCoroutine(AssetsBundleManager._abm.UnloadAllAssets());
                    }
                }
            }
        }
    }

    /// <summary>
    /// Each call subtracts one fixed step. After 60 seconds' worth of calls, it resets to 60 and,
    /// if the match is still running and not on its last wave, re-enables the next-wave button.
    /// </summary>
    public void UpdateSafetyTimer() {
        if (safetyOn) {
            safetyTimer -= Time.fixedDeltaTime;
            if (safetyTimer <= 0) {
                safetyOn = false;
                safetyTimer = 60f;
                if (!MapManager.mm.mapEnded && currWave < numberOfWaves - 1) {
                    newWaveUp = false;
                    newWaveCanGoUp = true;
                    Debug.Log("Safety kicking in");
                }
            }
        }
    }

    public void SetHealthBars(bool val) {
        foreach (EnemyUnit enemy in enemiesInMap.Values) {
            enemy.healthBarScript.SetVisible(val);
        }
    }
    
    public void ResetWavesTimer() {
        waveTimer = timeBetweenWaves;
    }

    /// <summary>
    /// Rounds up rather than truncating: 12.2 seconds left with a bonus of 2 gives 24.4, reported
    /// as 25, while FixedUpdate's goldEarned would show 24.
    /// </summary>
    public int GoldToSkip() => Mathf.CeilToInt((timeBetweenWaves - (timeBetweenWaves - waveTimer)) * bonusToSkipWaves);

    /// <summary>
    /// Pays the same rounded-up reward as GoldToSkip without changing waveTimer. Fast music starts
    /// only if the current wave is already cleared.
    /// </summary>
    public void SkipWaitingTime() {
        goldEarned = Mathf.CeilToInt((timeBetweenWaves - (timeBetweenWaves - waveTimer)) * bonusToSkipWaves);
        MapManager.mm.Gold(goldEarned);
        GUIManager.GUIMain.UpdateTowerPanel();
        if (stillOnThePathPerWave[currWave] <= 0 && stillToBeSpawnedPerWave[currWave] <= 0) {
            MapManager.mm.audioManager.SwapMusicTo(AudioManager.MusicMode.BFast);
        }
    }

    /// <summary>
    /// Counts kills per unit name and passes experience, kill count and gold on to MapManager.
    /// </summary>
    public void AddKill(string name, int exp, int gold) {
        if (killedUnits.ContainsKey(name))
            killedUnits[name] += 1;
        else killedUnits.Add(name, 1);
        MapManager.mm.experience += exp;
        MapManager.mm.totalKills++;
        MapManager.mm.Gold(gold);
        GUIManager.GUIMain.UpdateTowerPanel();
        if (AchievementsManager._manager != null) {
            AchievementsManager._manager.AddKill();
        }
    }

    /// <summary>
    /// Directions 0 and 2 share one prefab pair, and 4 and 6 share another. Entrance and exit swap
    /// the prefab, so an exit at 0 uses the same prefab as an entrance at 2. Any other direction
    /// places nothing.
    /// </summary>
    public void BuildTunnelAccess(Vector3 position, int direction, bool entrance) {
        switch (direction) {
            case 0 : if (entrance) Instantiate(tunnel02, position, Quaternion.identity);
                else Instantiate(tunnel00, position, Quaternion.identity);
                break;
            case 2 : if (entrance) Instantiate(tunnel00, position, Quaternion.identity);
                else Instantiate(tunnel02, position, Quaternion.identity);
                break;
            case 4 : if (entrance) Instantiate(tunnel04, position, Quaternion.identity);
                else Instantiate(tunnel06, position, Quaternion.identity);
                break;
            case 6 : if (entrance) Instantiate(tunnel06, position, Quaternion.identity);
                else Instantiate(tunnel04, position, Quaternion.identity);
                break;
            default: break;
        }
    }

    //Working checks
    public bool WorkingCheck(int path) {
        // A path is busy while any sapper holds its slot in workingSappers.
        return workingSappers.ContainsKey(path);
    }

    // Only the slot's own holder frees it.
    public void FreeWorkingSlot(int path, Sapper sapper) {
        if (workingSappers.ContainsKey(path) && workingSappers[path] == sapper) {
            workingSappers.Remove(path);
        }
    }

    /// <summary>
    /// Throws for a path without a sapper list, that is, any path that is not a blow, tunnel or
    /// forest path.
    /// </summary>
    public void AddSapperToPath(int path, Sapper sapper) {
        sappersOnPaths[path].Add(sapper);
    }

    /// <summary>
    /// Unlike AddSapperToPath, ignores unknown paths and sappers that are not in the list.
    /// </summary>
    public void RemoveSapperFromPath(int path, Sapper sapper) {
        if (sappersOnPaths.ContainsKey(path)) {
            if (sappersOnPaths[path].Contains(sapper)) {
                sappersOnPaths[path].Remove(sapper);
            }
        }
    }

    /// <summary>
    /// Returns the earliest non-null sapper in insertion order, or null if there is none.
    /// </summary>
    public Sapper firstSapperInPath(int path) {
        if (sappersOnPaths[path].Count > 0) {
            foreach (Sapper sapper in sappersOnPaths[path]) {
                if (sapper != null)
                    return sapper;
            }
        }

        return null;
    }

    /// <summary>
    /// Adds difficulty-based bonuses to the given stats; any difficulty other than 0, 1 or 2 leaves
    /// them unchanged. At difficulty 1, a unit with 100 health gets 160, plus 0.1 speed and 3
    /// armor.
    /// </summary>
    public UnitStats OverpoweredTank(int difficulty, UnitStats uS) {
        UnitStats newUnit = uS;
        switch (difficulty) {
            case 0 : 
                newUnit.health += 40;
                newUnit.speed += .1f;
                newUnit.armor += 1f;
                break;
            case 1 : 
                newUnit.health += 60;
                newUnit.speed += .1f;
                newUnit.armor += 3f;
                break;
            case 2 : 
                newUnit.health += 90;
                newUnit.speed += .2f;
                newUnit.armor += 4f;
                break;
        }

        return newUnit;
    }
}
