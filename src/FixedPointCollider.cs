/*
 * Reports enemies entering and leaving this trigger to the owning ArtilleryManager, which keeps
 * the targets inside its fixed firing point.
 */
using UnityEngine;

public class FixedPointCollider : MonoBehaviour
{
    public ArtilleryManager ownerArtillery;

    void OnTriggerEnter(Collider collider)
    {
        // && binds before ||, so ground and water enemies always pass, flying ones only when the
        // tower can shoot flying, and underwater ones only when the tower object's name is neither
        // ballista name.
        if (ownerArtillery != null && collider != null && (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "WaterEnemy" || ownerArtillery.tower.canShootFlying && collider.gameObject.tag == "FlyingEnemy" || collider.gameObject.tag == "UnderwaterEnemy" && (ownerArtillery.tower.name != "Ballista" && ownerArtillery.tower.name != "Repeating Ballista")))
        {
            ownerArtillery.AddTargetToFixedPoint(collider.transform.parent.GetComponent<EnemyUnit>());
        }
    }

    /// <summary>
    /// Exit repeats the entry test, so removals go through the same filter as additions.
    /// </summary>
    void OnTriggerExit(Collider collider)
    {
        if (ownerArtillery != null && collider != null && (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "WaterEnemy" || ownerArtillery.tower.canShootFlying && collider.gameObject.tag == "FlyingEnemy" || collider.gameObject.tag == "UnderwaterEnemy" && (ownerArtillery.tower.name != "Ballista" && ownerArtillery.tower.name != "Repeating Ballista")))
        {
            ownerArtillery.RemoveTargetToFixedPoint(collider.transform.parent.GetComponent<EnemyUnit>());
        }
    }
}
