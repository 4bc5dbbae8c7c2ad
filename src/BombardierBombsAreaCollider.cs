/*
 * Feeds a bombardier's bomb target list from trigger enter and exit; only Enemy and WaterEnemy
 * tags count, so flying enemies are never added, and nothing is recorded on the enemy.
 */
using UnityEngine;

public class BombardierBombsAreaCollider : MonoBehaviour
{
    //Reference to parent
    public BombardierManager bombardier;

    //Enter area (by COLLIDER ONLY)
    private void OnTriggerEnter (Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "WaterEnemy")
            bombardier.AddTargetToBombs(collider.transform.parent.GetComponent<EnemyUnit>());
    }

    //Exit area (by COLLIDER ONLY)
    private void OnTriggerExit (Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "WaterEnemy")
            bombardier.RemoveTargetFromBombs(collider.transform.parent.GetComponent<EnemyUnit>());
    }
}
