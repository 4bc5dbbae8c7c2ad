/*
 * Runs the headquarters' two arrow towers, each with its own list of enemies in range, a pool of
 * three arrows and a reload timer. Colliders report enemies through the Add and Remove methods,
 * and an entering enemy is shot at once if its tower is not reloading. FixedUpdate advances both
 * reload timers; when one expires, that tower drops dead or destroyed entries and shoots the first
 * enemy left. The pool needs HQManager._manager and its arrowPrefab to exist when Start runs.
 */
using System.Collections.Generic;
using UnityEngine;


public class HQShootingModule : MonoBehaviour
{
    private List<Arrow> tower1_pooledArrows = new List<Arrow>();
    private List<Arrow> tower2_pooledArrows = new List<Arrow>();

    public float tower1_reloadTimer, tower1_reloadRate;
    public bool tower1_isReloading;
    public Transform tower1_shootingPoint;
    public List<EnemyUnit> enemiesInRangeTower1;

    public float tower2_reloadTimer, tower2_reloadRate;
    public bool tower2_isReloading;
    public Transform tower2_shootingPoint;
    public List<EnemyUnit> enemiesInRangeTower2;

    public int damage;
    public int damageType;

    void Start()
    {
        InitShootingModule();
    }

    /// <summary>
    /// Prepares a pool of arrows for each HQ tower.
    /// </summary>
    public void InitArrowsPool()
    {
        // Each tower gets three arrows, aimed from its own shooting point and created inactive so
        // the getters below can hand them out.
        int poolSize = 3;

        for (int x = 0; x < poolSize; x++)
        {
            var instance = Instantiate(HQManager._manager.arrowPrefab);
            tower1_pooledArrows.Add(instance.GetComponent<Arrow>());
            tower1_pooledArrows[x].InitHQArrow(tower1_shootingPoint.position);
            instance.SetActive(false);
        }

        for (int x = 0; x < poolSize; x++)
        {
            var instance = Instantiate(HQManager._manager.arrowPrefab);
            tower2_pooledArrows.Add(instance.GetComponent<Arrow>());
            tower2_pooledArrows[x].InitHQArrow(tower2_shootingPoint.position);
            instance.SetActive(false);
        }
    }

    public Arrow GetArrowTower1()
    {
        // Returns the first arrow that is not active in the hierarchy, or null when all three of
        // this tower's arrows are active.
        foreach (Arrow arrow in tower1_pooledArrows)
        {
            if (!arrow.gameObject.activeInHierarchy)
            {
                return arrow;
            }
        }

        return null;
    }

    public Arrow GetArrowTower2()
    {
        foreach (Arrow arrow in tower2_pooledArrows)
        {
            if (!arrow.gameObject.activeInHierarchy)
            {
                return arrow;
            }
        }

        return null;
    }


    void FixedUpdate()
    {
        ReloadTower1();
        ReloadTower2();
    }


    public void InitShootingModule()
    {
        enemiesInRangeTower1 = new List<EnemyUnit>();
        enemiesInRangeTower2 = new List<EnemyUnit>();
        InitArrowsPool();
    }

    public void AddEnemyTower1(EnemyUnit enemy)
    {
        // Null, dead or already listed enemies are ignored, so repeated enter events add no
        // duplicates and fire no extra shots.
        if (enemy != null && !enemiesInRangeTower1.Contains(enemy) && !enemy.isDead)
        {
            enemiesInRangeTower1.Add(enemy);
            if (!tower1_isReloading) ShootTower1(enemy);
        }
    }

    public void RemoveEnemyTower1(EnemyUnit enemy)
    {
        // Removing an enemy that is not listed has no effect.
        if (enemiesInRangeTower1.Contains(enemy))
        {
            enemiesInRangeTower1.Remove(enemy);
        }
    }

    public void AddEnemyTower2(EnemyUnit enemy)
    {
        if (enemy != null && !enemiesInRangeTower2.Contains(enemy) && !enemy.isDead)
        {
            enemiesInRangeTower2.Add(enemy);
            if (!tower2_isReloading) ShootTower2(enemy);
        }
    }

    public void RemoveEnemyTower2(EnemyUnit enemy)
    {
        if (enemiesInRangeTower2.Contains(enemy))
        {
            enemiesInRangeTower2.Remove(enemy);
        }

    }

    public void ReloadTower1()
    {
        if (tower1_isReloading)
        {
            // With a reloadRate of 1 second and the default fixed step of 0.02 seconds, the tower
            // is ready again after about 50 physics steps.
            tower1_reloadTimer += Time.fixedDeltaTime;
            if (tower1_reloadTimer >= tower1_reloadRate)
            {
                tower1_isReloading = false;
                tower1_reloadTimer = 0.0f;
                // After reloading, fires only at the first enemy in range; with nobody in range
                // the tower stays ready until the next entry. The dead send no exit, so they leave here.
                enemiesInRangeTower1.RemoveAll(e => e == null || e.isDead);
                if (enemiesInRangeTower1.Count > 0 && enemiesInRangeTower1[0] != null) ShootTower1(enemiesInRangeTower1[0]);
            }
        }

    }

    public void ShootTower1(EnemyUnit target)
    {
        // A shot starts the reload, and shots happen only while the tower is not reloading, so
        // each tower fires at most one arrow per reload period.
        GetArrowTower1().ShootArrow(target, damage, damageType);
        tower1_isReloading = true;
        AudioController.Play("BowShot", tower1_shootingPoint);
    }

    public void ReloadTower2()
    {
        if (tower2_isReloading)
        {
            tower2_reloadTimer += Time.fixedDeltaTime;
            if (tower2_reloadTimer >= tower2_reloadRate)
            {
                tower2_isReloading = false;
                tower2_reloadTimer = 0.0f;
                // Tower 2 follows the same rule as tower 1: purge the dead, then shoot the first
                // enemy in the list.
                enemiesInRangeTower2.RemoveAll(e => e == null || e.isDead);
                if (enemiesInRangeTower2.Count > 0 && enemiesInRangeTower2[0] != null) ShootTower2(enemiesInRangeTower2[0]);
            }
        }
    }

    public void ShootTower2(EnemyUnit target)
    {
        GetArrowTower2().ShootArrow(target, damage, damageType);
        tower2_isReloading = true;
        AudioController.Play("BowShot", tower2_shootingPoint);
    }
} // class
