/*
 * Passes each live enemy or flying enemy that the bolt's trigger touches to
 * BallistaBolt.HitTarget, at most once per enabled period.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class must be on the bolt's collider
/// </summary>
public class BallistaBoltCollider : MonoBehaviour
{

    public BallistaBolt boltScript;

    public HashSet<int> alreadyHitTargets;

    void Awake()
    {
        alreadyHitTargets = new HashSet<int>();
    }

    void OnEnable()
    {
        // The set is cleared on every enable, so a reused bolt can hit again the enemies it struck
        // on an earlier flight.
        alreadyHitTargets = new HashSet<int>();
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "FlyingEnemy")
        {
            if (!collider.gameObject.GetComponentInParent<EnemyUnit>().isDead)
            {
                if (!alreadyHitTargets.Contains(collider.gameObject.GetComponentInParent<EnemyUnit>().instanceID))
                {
                    boltScript.HitTarget(collider.gameObject.GetComponentInParent<EnemyUnit>());
                    alreadyHitTargets.Add(collider.gameObject.GetComponentInParent<EnemyUnit>().instanceID);
                }
            }
        }
    }

    void OnTriggerExit(Collider collider)
    {
    }
}
