/*
 * Declares a battle start method that takes a province and a mode. Also declares BattleResults, a
 * plain data holder for one battle's province, mode, difficulty, two sides, damage figures,
 * losses, castle health left and gathered resources.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BattleManager : MonoBehaviour
{

    public void StartBattle(int provinceID, BattleMode mode)
    {

    }

}

public class BattleResults
{

    public int provinceID;
    public BattleMode mode;
    public int difficulty;

    public int attackerID;
    public int defenderID;

    public int damageDealt;
    public int damageTaken;
    public int damageRepaired;
    public int towerBuilt;
    public int enemiesKilled;
    public int deadWorkers;
    public int deadSoldiers;
    public int castleHealthLeft;
    public int goldGathered;
    public int woodGathered;
    public int stoneGathered;
    public int ironGathered;
}
