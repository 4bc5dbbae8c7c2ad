/*
 * Passes enemies entering and leaving this trigger volume to a TowerAbility, which adds or removes
 * them as targets. Which colliders count depends on the ability's core flags: "FlyingEnemy" needs
 * affectsFlying, while "Enemy" and "WaterEnemy" need affectsGround.
 */
using UnityEngine;

public class TowerAbilityCollider : MonoBehaviour
{
    public TowerAbility ability;

    public void OnTriggerEnter(Collider col)
    {
        string targetTag = col.gameObject.tag;
        if (ability.core.affectsFlying && targetTag == "FlyingEnemy")
        {
            // The EnemyUnit is read from the collider's parent, so the trigger collider sits on a
            // child object of the enemy.
            EnemyUnit enemyUnit = col.transform.parent.GetComponent<EnemyUnit>();
            ability.AddTarget(enemyUnit);
            return;
        }
        if (ability.core.affectsGround && (targetTag == "Enemy" || targetTag == "WaterEnemy"))
        {
            EnemyUnit enemyUnit = col.transform.parent.GetComponent<EnemyUnit>();
            ability.AddTarget(enemyUnit);
        }
    }

    public void OnTriggerExit(Collider col)
    {
        string targetTag = col.gameObject.tag;
        // The same tag and flag tests as on entry decide removal, so targets leave under the rules
        // that added them.
        if (ability.core.affectsFlying && targetTag == "FlyingEnemy")
        {
            EnemyUnit enemyUnit = col.transform.parent.GetComponent<EnemyUnit>();
            ability.RemoveTarget(enemyUnit);
            return;
        }
        if (ability.core.affectsGround && (targetTag == "Enemy" || targetTag == "WaterEnemy"))
        {
            EnemyUnit enemyUnit = col.transform.parent.GetComponent<EnemyUnit>();
            ability.RemoveTarget(enemyUnit);
        }
    }
}
