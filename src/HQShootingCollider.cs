/*
 * Range trigger for one of the headquarters' two arrow towers. Enemies with any of the three enemy
 * tags are added to that tower's list in the shooting module when they enter and removed when they
 * leave.
 */
using UnityEngine;

public class HQShootingCollider : MonoBehaviour
{
    public HQShootingModule hq_module;
    /// <summary>
    /// A value of 1 routes to tower 1, and any other value routes to tower 2.
    /// </summary>
    public int tower;

    public void OnTriggerEnter(Collider collider)
    {
        var tag = collider.gameObject.tag;
        if (tag == "Enemy" || tag == "FlyingEnemy" || tag == "WaterEnemy")
        {
            EnemyUnit script = collider.transform.parent.GetComponent<EnemyUnit>();
            // Infiltrating units are ignored unless detected. Exit uses the same test, so a unit
            // whose state has not changed is handled the same way on entry and exit.
            if (!script.infiltrating || script.unitDetected)
            {
                if (tower == 1)
                {
                    hq_module.AddEnemyTower1(script);
                }
                else
                {
                    hq_module.AddEnemyTower2(script);
                }
            }
        }
    }

    public void OnTriggerExit(Collider collider)
    {
        var tag = collider.gameObject.tag;
        if (tag == "Enemy" || tag == "FlyingEnemy" || tag == "WaterEnemy")
        {
            EnemyUnit script = collider.transform.parent.GetComponent<EnemyUnit>();
            if (!script.infiltrating || script.unitDetected)
            {
                if (tower == 1)
                {
                    hq_module.RemoveEnemyTower1(script);
                }
                else
                {
                    hq_module.RemoveEnemyTower2(script);
                }
            }
        }
    }
} // class
