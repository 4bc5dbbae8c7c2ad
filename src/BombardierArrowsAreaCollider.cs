/*
 * Keeps a bombardier's arrow target list in step with ground, flying and water enemies entering
 * and leaving its trigger, and records on each enemy which balloons cover it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BombardierArrowsAreaCollider : MonoBehaviour
{
    //Reference to parent
    public BombardierManager bombardier;

    //Enter area (by COLLIDER ONLY)
    private void OnTriggerEnter (Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "FlyingEnemy" || collider.gameObject.tag == "WaterEnemy")
        {
            // The EnemyUnit is taken from the collider's parent, so the tagged collider must sit
            // directly under the enemy object.
            EnemyUnit script = collider.transform.parent.GetComponent<EnemyUnit>();
            bombardier.AddTargetToArrows(script);
            script.balloonsInAreaOf.Add(bombardier);
        }
    }

    //Exit area (by COLLIDER ONLY)
    private void OnTriggerExit (Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "FlyingEnemy" || collider.gameObject.tag == "WaterEnemy")
        {
            EnemyUnit script = collider.transform.parent.GetComponent<EnemyUnit>();
            bombardier.RemoveTargetFromArrows(script);
            script.balloonsInAreaOf.Remove(bombardier);
        }
    }
}
