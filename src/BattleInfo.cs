/*
 * Holds a battle's wave count together with the full enemy list and the per-wave enemy lists given
 * to its constructor.
 */
using System.Collections.Generic;

public class BattleInfo
{
    public int numberOfWaves;
    private List<string> enemiesInBattle;
    private List<List<string>> enemiesPerWaves;

    public BattleInfo(int nWaves, List<string> allEnemies, List<List<string>> tenWaves)
    {
        numberOfWaves = nWaves;
        enemiesInBattle = allEnemies;
        enemiesPerWaves = tenWaves;
    }
}
