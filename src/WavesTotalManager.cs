using System.Collections.Generic;
using UnityEngine;
using System.IO;
using System.Linq;

public class WavesTotalManager : MonoBehaviour
{
    //Lista auxiliar para generar la oleada final
    private List<TotalPseudoWave> pseudoWaves;

    //Oleadas en crudo, tal y como se cargan y solo se usan si la partida tiene oleadas fijas
    public List<TotalFixedWave> fixedWaves;

    //DATOS DE LOS CAMINOS DE ESTA OLEADA

    public List<int> openingRounds;

    public List<bool> openPaths;

    public List<int> pathTypes;

    public Dictionary<string, Unit> unitStats;

    //CONTROL DE LA OLEADA EN EJECUCIÓN

    //Número de oleada
    private int waveIndex;

    //número de subrondas
    private int subRounds;

    public Dictionary<int, int> roundsPerWaves;

    //Tiempo de descanso entre las oleadas
    public int timeBetweenWaves;

    //Bonificación por saltarse oleadas
    public float bonusToSkipWaves;

    //Modificador de las probabilidades
    private int modProb;

    //Archivo con las oleadas para cargar
    private string fileName;


    // Use this for initialization
    void Start()
    {

    }

    //Inicializar 
    public void InitWaves(int diffLevel, int waveMode)
    {
        // Inicializar diccionario
        roundsPerWaves = new Dictionary<int, int>();
        /* Oleadas aleatorias */
        if (waveMode == 0)
        {
            //Elegir oleadas en función de la dificultad
            fileName = Application.loadedLevelName + "_PR_newWavesSystem";
            //Inicializar estructura de datos para las oleadas aleatorias
            pseudoWaves = new List<TotalPseudoWave>();
            // Only levels 0 to 3 set these; any other value keeps the previous modProb,
            // timeBetweenWaves and bonusToSkipWaves.
            switch (diffLevel)
            {
                //Muy fácil
                case 0:
                    // modProb is added to every cumulative threshold, so +10 makes earlier table
                    // entries win more often and -20 makes later entries win more often.
                    modProb = 10;
                    timeBetweenWaves = 120;
                    bonusToSkipWaves = 0.5f;
                    break;
                //Fácil
                case 1:
                    modProb = 0;
                    timeBetweenWaves = 90;
                    bonusToSkipWaves = 0.65f;
                    break;
                //Normal
                case 2:
                    modProb = -10;
                    timeBetweenWaves = 60;
                    bonusToSkipWaves = 0.8f;
                    break;
                //Dificil
                case 3:
                    modProb = -20;
                    timeBetweenWaves = 30;
                    bonusToSkipWaves = 1f;
                    break;
            }
        }
        /* Oleadas fijas */
        else
        {
            // Stays empty when neither GameDataManager._gm nor TempPlayerManager.tPM exists, so
            // LoadXMLWaves gets an empty name.
            fileName = "";
            if (GameDataManager._gm != null)
            {
                //Si estamos ejecutando videotutorial, cargar el videotutorial
                if (GameDataManager._gm.IsFirstTutorial())
                {
                    fileName = Application.loadedLevelName + "_training";
                }
                //Cargar las oleadas fijas
                else
                {
                    fileName = Application.loadedLevelName ?? "";
                }
            }
            else if (TempPlayerManager.tPM != null)
            {
                //Si estamos ejecutando videotutorial, cargar el videotutorial
                if (TempPlayerManager.tPM.isFirstTutorialMap)
                {
                    fileName = Application.loadedLevelName + "_training";
                }
                //Cargar las oleadas fijas
                else
                {
                    fileName = Application.loadedLevelName ?? "";
                }
            }
            //Inicializar estructura de datos para las oleadas fijas
            fixedWaves = new List<TotalFixedWave>();
            // Example: a base of 60 seconds with a modifier of 0.25 gives RoundToInt(60 * 1.25) =
            // 75.
            timeBetweenWaves = Mathf.RoundToInt(Difficulty.diff.mods.timeBetweenWaves * (1 + BattleModifiersManager._bmm.timeBetweenWavesModifier));
            bonusToSkipWaves = Difficulty.diff.mods.bonusToSkipWaves;
        }

        // The path lists are rebuilt empty here, so InitPathsData must run after InitWaves or its
        // data is lost.
        waveIndex = 0;

        pathTypes = new List<int>();
        openingRounds = new List<int>();
        openPaths = new List<bool>();

        // The loader is expected to fill pseudoWaves or fixedWaves, which ElaborateSubRounds then
        // indexes by wave number.
        XMLsManager._manager.LoadXMLWaves(fileName);
    }

    /// <summary>
    /// Always counts fixedWaves whatever the mode; in random mode fixedWaves is not created by
    /// InitWaves and may be null.
    /// </summary>
    public int NumberOfWaves(int mode)
    {
        return fixedWaves.Count;
    }
    /// <summary>
    /// Returns (subround, path) to enemy id pairs sorted by subround and then path, remapping each
    /// enemy to a path its movement type can use.
    /// </summary>
    public List<KeyValuePair<KeyValuePair<int, int>, string>> ElaborateSubRounds(int waveNumber, int mode)
    {
        //Lista de enemigos para hacer la oleada            KeyPair<Subround, path>  - string (enemy)
        List<KeyValuePair<KeyValuePair<int, int>, string>> enemiesForWave = new List<KeyValuePair<KeyValuePair<int, int>, string>>();
        // Oleadas por diccionario                          KeyPair<Subround, path> - List = Unidades
        Dictionary<KeyValuePair<int, int>, List<string>> dictionary;
        int totalSubrounds = 0;
        //Oleada aleatoria
        if (mode == 0)
        {
            //Generar la oleada aleatoria
            dictionary = pseudoWaves[waveNumber].finalizedWaves;
            // Dictionary.Add throws if the same wave number is elaborated twice, so each wave must
            // be built only once per InitWaves.
            roundsPerWaves.Add(waveNumber, pseudoWaves[waveNumber].subRounds);
            totalSubrounds = pseudoWaves[waveNumber].subRounds;
        }
        //Oleada fija
        else
        {
            //Cargar los datos de una oleada fija
            dictionary = fixedWaves[waveNumber].roundPathsList;
            roundsPerWaves.Add(waveNumber, fixedWaves[waveNumber].subRounds);
            totalSubrounds = fixedWaves[waveNumber].subRounds;
        }
        //Iterar todas las subrondas de la oleada
        foreach(KeyValuePair<int,int> subRound in dictionary.Keys)
        {
            //Limitar la subronda a las rondas de la oleada
            int subRoundAux = subRound.Key;
            //Compara la ronda de la oleada con las rondas totales
            if (subRoundAux >= totalSubrounds )
            {
                // Clamps out-of-range subrounds to the last one; example: with 4 subrounds a key
                // of 6 becomes 3. Only remapped entries use this value; entries kept with their
                // original key are not clamped.
                subRoundAux = totalSubrounds - 1;
            }
            int idPath = subRound.Value;
            //El camino no está abierto: los sappers serán atraídos en función de su prioridad
            if (openPaths[idPath] == false)
            {
                //DEBUG
                if(EnemiesManager._enemiesManager.unitsStatistics.ContainsKey(dictionary[subRound][0]) == false)
                {
                    Debug.Log("Wrong naming: " + dictionary[subRound][0]);
                }
                // The whole block is routed by its first unit's type, so a mixed block is placed
                // on the path suited to that first unit.
                char unitType = EnemiesManager._enemiesManager.unitsStatistics[dictionary[subRound][0]].unitType;
                //Desecharmos el sapper
                if (unitType == 'S')
                {
                    // Sappers are routed as ground units here, so the block goes to a ground path
                    // (types 0 to 3).
                    unitType = 'G';
                }
                int pathType = FirstPathValid(unitType);
                //Recoger todos los enemigos
                foreach(string id in dictionary[subRound])
                {
                    //Los sappers no se distribuyen en la oleada en función del tipo de terreno
                    if (EnemiesManager._enemiesManager.unitsStatistics[id].unitType != 'S')
                    {
                        //Comprobar que hay algun camino abierto válido
                        if (pathType != -1)
                        {
                            //Añadir el enemigo para el pathType
                            KeyValuePair<int, int> subRoundNewPath = new KeyValuePair<int, int>(subRoundAux, pathType);
                            KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(subRoundNewPath, id);
                            enemiesForWave.Add(item);
                        }
                        else
                        {
                            // When no open path suits the type, the enemy is dropped from the
                            // wave, not queued elsewhere.
                            Debug.Log("Can't be used this round");
                        }
                    }
                    //Sappers
                    else
                    {
                        //Añadir el sapper en el camino cerrado
                        KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                        // Sappers keep their original closed path and unclamped subround so they
                        // can walk it.
                        enemiesForWave.Add(item);
                    }
                }
            }
            //Camino abierto: generar un camino y los sappers en función de lo que haya
            else
            {
                foreach (string id in dictionary[subRound])
                {
                    if (!EnemiesManager._enemiesManager.unitsStatistics.ContainsKey(id))
                    {
                        Debug.Log(id);
                    }
                    char unitType = EnemiesManager._enemiesManager.unitsStatistics[id].unitType;
                    switch (unitType)
                    {
                        case 'S':
                            //Buscar un camino cerrado para el sapper cuya ronda ya haya llegado
                            int indexOpen = FindPathForSapper(waveNumber);
                            if (indexOpen != -1)
                            {
                                KeyValuePair<int, int> newSubroundIndex = new KeyValuePair<int, int>(subRoundAux, indexOpen);
                                KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(newSubroundIndex, id);
                                enemiesForWave.Add(item);
                            }
                            //Cualquiera que no esté abierto
                            else
                            {
                                KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                                enemiesForWave.Add(item);
                            }
                            break;
                    //Todas estas unidades no son afectadas por el tipo de terreno
                    case 'G':
                            KeyValuePair<KeyValuePair<int, int>, string> item1 = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                            enemiesForWave.Add(item1);
                        break;
                    case 'M':
                    case 'V':
                            KeyValuePair<KeyValuePair<int, int>, string> item2 = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                            enemiesForWave.Add(item2);
                        break;

                        //Todas estas unidades comprueban el tipo de terreno
                    case 'F':
                            KeyValuePair<KeyValuePair<int, int>, string> item3 = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                            // Flying units stay put only on a type 6 path; otherwise they move to
                            // the first open type 6 path, or are dropped if none exists.
                            if (pathTypes[item3.Key.Value] == 6)
                            {
                                enemiesForWave.Add(item3);
                            }
                            else
                            {
                                int indexOpenFound = FirstPathValid('F');
                                if (indexOpenFound != -1)
                                {
                                    
                                    KeyValuePair<int, int> newSubroundIndex = new KeyValuePair<int, int>(subRoundAux, indexOpenFound);
                                    KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(newSubroundIndex, id);
                                    enemiesForWave.Add(item);
                                }
                            }
                        
                        break;
                    case 'W':
                            KeyValuePair<KeyValuePair<int, int>, string> item4 = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                            // Type W units need a type 4 path, with the same fallback and drop
                            // rule as above.
                            if (pathTypes[item4.Key.Value] == 4)
                            {
                                enemiesForWave.Add(item4);
                            }
                            else
                            {
                                int indexOpenFound = FirstPathValid('W');
                                if (indexOpenFound != -1)
                                {
                                    KeyValuePair<int, int> newSubroundIndex = new KeyValuePair<int, int>(subRoundAux, indexOpenFound);
                                    KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(newSubroundIndex, id);
                                    enemiesForWave.Add(item);
                                }
                            }
                        
                        break;
                    case 'A':
                        KeyValuePair<KeyValuePair<int, int>, string> item5 = new KeyValuePair<KeyValuePair<int, int>, string>(subRound, id);
                        // Type A units need a type 5 path, with the same fallback and drop rule as
                        // above.
                        if (pathTypes[item5.Key.Value] == 5)
                        {
                            enemiesForWave.Add(item5);
                        }
                        else
                        {
                            int indexOpenFound = FirstPathValid('A');
                            if (indexOpenFound != -1)
                            {
                                KeyValuePair<int, int> newSubroundIndex = new KeyValuePair<int, int>(subRoundAux, indexOpenFound);
                                KeyValuePair<KeyValuePair<int, int>, string> item = new KeyValuePair<KeyValuePair<int, int>, string>(newSubroundIndex, id);
                                enemiesForWave.Add(item);
                            }
                        }

                        break;
                        }
                }
            }
        }

        // Any unit type not handled above is silently skipped. Ordering by subround first keeps
        // spawn order; path order only breaks ties.
        enemiesForWave = enemiesForWave.OrderBy(s => s.Key.Key).ThenBy(p => p.Key.Value).ToList<KeyValuePair<KeyValuePair<int, int>, string>>();

        return enemiesForWave;
    }

    //Pillar el primer camino libre sin tener en cuenta el spawner de la oleada, devolver id
    public int FirstPathValid(char unitType)
    {
        // Scans in path index order, so the lowest-indexed suitable open path always wins and
        // takes the whole load.
        for (int i = 0; i < openPaths.Count; i++)
        {
            //Spawner que está abierto
            if (openPaths[i])
            {
                //Distribuir enemigos en el primer camino que haya
                switch (unitType)
                {
                    case 'G':
                    case 'S':
                        if (pathTypes[i] == 0 || pathTypes[i] == 1 || pathTypes[i] == 2 || pathTypes[i] == 3)
                        {
                            return i;
                        }
                        break;
                    case 'A':
                        if(pathTypes[i] == 5)
                        {
                            return i;
                        }
                        break;
                    case 'F':
                        if (pathTypes[i] == 6)
                        {
                            return i;
                        }
                        break;
                    case 'M':
                    case 'V':
                        // M and V accept only type 0 paths, narrower than G and S, which take
                        // types 0 to 3.
                        if (pathTypes[i] == 0)
                        {
                            return i;
                        }
                        break;
                    case 'W':
                        if (pathTypes[i] == 4)
                        {
                            return i;
                        }
                        break;
                }
            }
        }
        return -1;
    }

    //Pillar el primer camino cerrado de sapper cuya ronda de apertura ya ha llegado, devolver id
    public int FindPathForSapper(int waveNumber)
    {
        for (int i = 0; i < openPaths.Count; i++)
        {
            //Spawner que NO está abierto
            if (!openPaths[i])
            {
                //Camino que no está abierto y perteneciente a un sapper, ya ha llegado su ronda
                if (pathTypes[i] == 3 || pathTypes[i] == 4)
                {
                    // A path qualifies once its opening round is at or before this wave; example:
                    // opening round 2 is usable from wave 2.
                    if (openingRounds[i] <= waveNumber)
                    {
                        return i;
                    }
                }
            }
        }
        return -1;
    }

    //Adquiere los datos de los caminos de la partida para este mapa
    public void InitPathsData(List<BasePathClass> paths)
    {
        // The three lists stay parallel by index with the path list; the wave code indexes them by
        // path id.
        foreach(BasePathClass path in paths)
        {
            openingRounds.Add(path.openingRound);
            pathTypes.Add(path.type);
            openPaths.Add(path.open);
        }
    }
}

//Oleada totalmente instanciada y ya alineada en rondas para el spawneo, todavía no aplica al camino
public class TotalPseudoWave
{
    //Número de subrondas
    public int subRounds;

    //Lista de unidades con sus probabilidades
    public List<KeyValuePair<int,string>> waveProbs;
    //Diccionario con los bloques existentes
    //Bloque [fila][sr] - Número de enemigos
    public Dictionary<KeyValuePair<int,int>,int> enemiesPerBlock;
    //Bloque [fila][sr] - Unidad/prob
    public Dictionary<KeyValuePair<int, int>,List<KeyValuePair<int,string>>> probsPerBlock;
    //Bloque [fila][sr] - Unidad/prob - Unidades forzadas para banners del minimapa
    public Dictionary<KeyValuePair<int, int>, List<KeyValuePair<int, string>>> fixedEnemies;

    //Oleada finalmente generada tras la consulta de las diversas probabilidades - Se emplea para generar la oleada final
    public Dictionary<KeyValuePair<int, int>, List<string>> finalizedWaves;

    public TotalPseudoWave(int sR)
    {
        subRounds = sR;
        enemiesPerBlock = new Dictionary<KeyValuePair<int, int>, int>();
        probsPerBlock = new Dictionary<KeyValuePair<int, int>, List<KeyValuePair<int, string>>>();
        fixedEnemies = new Dictionary<KeyValuePair<int, int>, List<KeyValuePair<int, string>>>();
        waveProbs = new List<KeyValuePair<int, string>>();
        finalizedWaves = new Dictionary<KeyValuePair<int, int>, List<string>>();
    }

    /// <summary>
    /// Builds finalizedWaves by drawing a random unit for each slot in a block and then appending
    /// the forced units; the input dictionaries are cleared afterwards.
    /// </summary>
    public void RestructurateWave(int modProb)
    {
        //Para cada bloque: devuelve el número de enemigos en base al bloque y la probabilidad
        //bloque es un par ordenado [camino,subRonda], el [camino] no se aplica todavía aquí pq falta el spawneo de la cola
        //KeyPair<Row,SubRound,Number of enemies>
        foreach (KeyValuePair<int,int> block in enemiesPerBlock.Keys)
        {
            //El bloque contiene las siguientes unidades, iterar por el número de unidades del bloque para generar aleatoriamente
            List<string> enemiesForBlock = new List<string>();
            //Asociar: lista de enemigos para la cola actual
            KeyValuePair<int, int> keyBlock = block;
            int enemiesLeft = enemiesPerBlock[keyBlock];
            for(int i = 0; i < enemiesLeft; i++)
            {
                //Obtener el id de la unidad que toca en la oleade
                string idUnit = GenerateRandomEnemy(keyBlock, modProb);
                if(idUnit == null)
                {
                    Debug.Log(idUnit);
                }
                enemiesForBlock.Add(idUnit);
            }
            //Meter las unidades forzadas
            foreach(KeyValuePair<int,string> enemy in fixedEnemies[keyBlock])
            {
                int time = enemy.Key;
                for (int i = 0; i < time; i++)
                {
                    string id = enemy.Value;
                    enemiesForBlock.Add(id);
                }
            }

            // Add throws if this runs twice without clearing finalizedWaves.
            finalizedWaves.Add(keyBlock, enemiesForBlock);
        }
        //Removetodos
        enemiesPerBlock.Clear();
        probsPerBlock.Clear();
        fixedEnemies.Clear();
        waveProbs.Clear();
    }

    /// <summary>
    /// Tables hold cumulative thresholds in ascending order; example: (30,a),(70,b),(100,c) with
    /// roll 50 and modProb -10 checks 40 then 60, so it picks b.
    /// </summary>
    public string GenerateRandomEnemy(KeyValuePair<int,int> block, int modProb)
    {
        //Número random de [0,100] para decidir el enemigo
        int random = UnityEngine.Random.Range(0, 100);
        int enemiesForBlock = enemiesPerBlock[block];
        int enemiesToAdd = 0;
        // The loop body always returns on its first pass; null comes back only when the block has
        // zero enemies.
        while (enemiesToAdd < enemiesForBlock)
        {
            //Bloque ya preexistente con probabilidades locales: reinterpretar probabilidades sumatorias
            if (probsPerBlock.ContainsKey(block))
            {
                foreach(KeyValuePair<int,string> probEnemy in probsPerBlock[block])
                {
                    if(random <= (probEnemy.Key + modProb))
                    {
                        return probEnemy.Value;
                    }
                }
                // If no threshold is reached, the last entry is used, so the table must not be
                // empty.
                return probsPerBlock[block].Last().Value;
            }
            //Bloque nuevo: tiene la probabilidad base, mirar tabla de RUSH/RAIDERS
            else
            {
                foreach(KeyValuePair<int,string> enemyProb in waveProbs)
                {
                    {
                        if (random <= (enemyProb.Key + modProb))
                        {
                            return enemyProb.Value;
                        }
                    }
                }
                return waveProbs.Last().Value;
            }
        }
        return null;
    }

    //Debug
    public void DebugWave()
    {
        Debug.Log("Wave : ");
        Debug.Log("Subrounds : " + subRounds);
        foreach(KeyValuePair<int,int> block in finalizedWaves.Keys)
        {
            Debug.Log(block);
            foreach (string id in finalizedWaves[block])
            {
                Debug.Log(id);
            }
        }
    }
}

//Oleada totalmente instanciada y ya alineada en rondas para el spawneo
public class TotalFixedWave
{
    //Número de subrondas
    public int subRounds;

    //KeyPair<Row, Subround> - List<KeyPair<Number of units, idEnemy>>
    public Dictionary<KeyValuePair<int,int>, List<KeyValuePair<int,string>>> enemiesForBlocks;

    //Versión reordenada respecto a camino
    //KeyPair<Path, Subround> - List<string (idEnemies)>
    public Dictionary<KeyValuePair<int, int>, List<string>> roundPathsList;


    public TotalFixedWave(int sR)
    {
        subRounds = sR;
        enemiesForBlocks = new Dictionary<KeyValuePair<int, int>, List<KeyValuePair<int, string>>>();
    }

    //Convertir la forma de agruparlos en enemigos que están en la misma cola de la carretera, no hace falta poner el peso en la oleada final
    public void RestructurateData()
    {
        //Reordenar la lista de enemigos pillandolos por camino y no por cuadrícula, no es importante el peso ni el número de enemigos en la cola, para identificar que enemigo se spawnea
        roundPathsList = new Dictionary<KeyValuePair<int, int>, List<string>> ();
        // Expands (count, id) pairs into repeated ids; example: (3,"x"),(1,"y") becomes x,x,x,y,
        // and a count of 0 or less adds nothing.
        foreach(KeyValuePair<KeyValuePair<int,int>,List<KeyValuePair<int,string>>> entree in enemiesForBlocks)
        {
            KeyValuePair<int, int> roundPath = entree.Key;
            List<string> enemiesForEntryroundpath = new List<string>();
            foreach(KeyValuePair<int,string> enemies in entree.Value)
            {
                //Por n veces el enemigo
                for (int i = 0; i < enemies.Key; i++)
                {
                    enemiesForEntryroundpath.Add(enemies.Value);
                }
            }
            // The key is kept as loaded; ElaborateSubRounds reads its first half as subround and
            // second as path.
            roundPathsList.Add(roundPath, enemiesForEntryroundpath);
        }

        //Limpiar diccionario auxiliar
        enemiesForBlocks.Clear();

    }

    //Debug
    public void DebugWave()
    {
        foreach (KeyValuePair<KeyValuePair<int, int>, List<string>> entree in roundPathsList)
        {
            Debug.Log(entree.Key.Key + "," + entree.Key.Value + " : ");
            foreach (string id in entree.Value)
            {
                Debug.Log(id);
            }
        }
    }
}

public class BasePathClass
{
    //Posición en el array de caminos
    public int number;
    //Tipo de camino
    public int type;
    //Ronda de apertura del camino
    public int openingRound;
    //Camino está abierto ya
    public bool open;
    //Posición del spawner
    public Vector3 spawnPoint;
    //Lista de puntos del propio camino
    public List<Vector3> waypoints;
    //Distancias entre los puntos del camino
    public List<float> distances;
    //Dirección del propio camino (rendering)
    public List<int> directions;
    //Puntos que tienen que ser interpretados como puentes al pasar los sappers a tierra
    public HashSet<int> bridgePoints;

    //Constructor
    public BasePathClass(int number, int type, int openingRound, Vector3 spawnPoint, List<Vector3> waypoints, List<float> distances, List<int> directions, HashSet<int>bridgePoints)
    {
        this.number = number;
        this.type = type;
        this.openingRound = openingRound;
        this.spawnPoint = spawnPoint;
        this.waypoints = waypoints;
        this.distances = distances;
        this.directions = directions;
        this.bridgePoints = bridgePoints;
    }

    public void DebugPath()
    {
        Debug.Log("Path : " + number);
        Debug.Log("Type : " + type);
        Debug.Log("Opening Round : " + openingRound);
        Debug.Log("Spawning Point : " + spawnPoint);

        foreach (float f in distances)
        {
            Debug.Log(f);
        }
    }

}

public class BlowPathClass : BasePathClass
{
    //Obstáculos del camino y puntos de voladura
    public List<GameObject> obstacles;
    public List<int> blowPoints;

    //Sappers que ya han plantado bomba sobre el camino
    public HashSet<int> bombsPlanted;

    //Sappers que están recorriendo el camino
    private List<GameObject> sappersInPath;

    //Constructor
    public BlowPathClass(int number, int type, int openingRound, Vector3 spawnPoint, List<Vector3> waypoints, List<float> distances, List<int> directions, List<GameObject> obstacles, List<int>blowPoints, HashSet<int>bridgePoints) : base(number, type, openingRound, spawnPoint, waypoints, distances, directions, bridgePoints)
    {
        this.obstacles = obstacles;
        this.blowPoints = blowPoints;
        bombsPlanted = new HashSet<int>();
        sappersInPath = new List<GameObject>();
    }

}

public class TunnelPathClass : BasePathClass
{
    //Túneles del camino
    public List<int> tunnelsEntrances;
    public List<int> tunnelsExits;

    //Entradas a los túneles que ya están abiertas (spawneras ya colocadas)
    //A medida que los enemigos hacen su recorrido y avanzan por los puntos en el vector de puntos del camino, los sappers dejaran de colocar spawneras en el punto cuyo índice esté en este array
    public HashSet<int> entrancesOpenedUp;

    //Sappers que están recorriendo el camino
    private List<GameObject> sappersInPath;

    //Constructor
    public TunnelPathClass(int number, int type, int openingRound, Vector3 spawnPoint, List<Vector3> waypoints, List<float> distances, List<int> directions, List<int> tunnelsEntrances, List<int> tunnelsExits, HashSet<int>bridgePoints) : base(number, type, openingRound, spawnPoint, waypoints, distances, directions, bridgePoints)
    {
        this.tunnelsEntrances = tunnelsEntrances;
        this.tunnelsExits = tunnelsExits;
        entrancesOpenedUp = new HashSet<int>();
        sappersInPath = new List<GameObject>();
    }
}

public class SpecialSegmentsPathClass : BasePathClass
{
    //Entradas de los segmentos especiales
    public List<int> specialSegmentsEntrances;
    //Salidas de los segmentos especiales
    public List<int> specialSegmentsExits;
    //Tipo aplicado a los segmentos
    public int specialSegmentsType;
    //Modificadores que se aplicaran en los segmentos
    public float speedMod, physMod, magMod;

    //Sappers que están recorriendo el camino
    private List<GameObject> sappersInPath;

    //Constructor
    public SpecialSegmentsPathClass(int number, int type, int openingRound, Vector3 spawnPoint, List<Vector3> waypoints, List<float> distances, List<int> directions, List<int> specialSegmentsEntrances, List<int> specialSegmentsExits, int specialSegmentsType, float speedMod, float physMod, float magMod, HashSet<int>bridgePoints) : base(number, type, openingRound, spawnPoint, waypoints, distances, directions, bridgePoints)
    {
        this.specialSegmentsEntrances = specialSegmentsEntrances;
        this.specialSegmentsExits = specialSegmentsExits;
        this.specialSegmentsType = specialSegmentsType;
        this.speedMod = speedMod;
        this.physMod = physMod;
        this.magMod = magMod; 
        sappersInPath = new List<GameObject>();
    }

}

//Camino para enemigos anfibios
public class AmphibianPathClass : BasePathClass
{
    //Booleano que indica si los anfibios salen por encima del agua
    public bool startInWater;
    //Puntos donde los enemigos tienen que salir del agua
    public List<int> exitWaterPoints;
    //Puntos donde los enemigos entran en el agua
    public List<int> enterWaterPoints;

    //Constructor
    public AmphibianPathClass(int number, int type, int openingRound, Vector3 spawnPoint, List<Vector3> waypoints, List<float> distances, List<int> directions, List<int> exitWaterPoints, List<int> enterWaterPoints, bool startInWater, HashSet<int>bridgePoints) : base(number, type, openingRound, spawnPoint, waypoints, distances, directions, bridgePoints)
    {
        this.exitWaterPoints = exitWaterPoints;
        this.enterWaterPoints = enterWaterPoints;
        this.startInWater = startInWater;
    }

}
