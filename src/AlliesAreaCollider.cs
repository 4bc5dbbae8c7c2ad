/*
 * Forwards enemy-tagged colliders that enter or leave this trigger to the owning ability, as
 * allies coming into or out of its area. A unit counts when allAllies is set or its unitName is in
 * affectedAllies, and only while it is alive. Entries are ignored while the owner is dead, but
 * exits are still passed on.
 */
using UnityEngine;

public class AlliesAreaCollider : MonoBehaviour
{
    public EnemyUnitAbility ability;

    private void OnTriggerEnter(Collider collider)
    {
        if (!ability.unit.isDead)
        {
            if (collider.gameObject.tag == "Enemy")
            {
                if (ability.allAllies || ability.affectedAllies.Contains(collider.gameObject.GetComponentInParent<EnemyUnit>().unitName))
                {
                    EnemyUnit unit = collider.gameObject.GetComponentInParent<EnemyUnit>();

                    if (!unit.isDead)
                    {
                        // Passes every unit except a Medic whose instanceID matches the owner's,
                        // so the owner is never added to its own area.
                        if (unit.unitName != "Medic" || unit.instanceID != ability.unit.instanceID)
                        {
                            ability.AllyInArea(collider.gameObject.GetComponentInParent<EnemyUnit>());
                        }
                    }
                }
            }
        }
    }

    private void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "Enemy")
        {
            if (ability.allAllies || ability.affectedAllies.Contains(collider.gameObject.GetComponentInParent<EnemyUnit>().unitName))
            {
                if (!collider.gameObject.GetComponentInParent<EnemyUnit>().isDead)
                {
                    ability.AllyExitArea(collider.gameObject.GetComponentInParent<EnemyUnit>());
                }
            }
        }
    }
}
