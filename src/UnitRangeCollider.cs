/*
 * Turns contacts with a unit's range trigger into changes to the EnemyUnit's target lists. While
 * the unit can shoot, defenders, builders, towers and balloons are added on entry, and they are
 * removed on exit.
 */
using UnityEngine;

public class UnitRangeCollider : MonoBehaviour
{
    public EnemyUnit unit;

    void OnTriggerEnter(Collider collider)
    {
        // When canShoot is false, entries are ignored, and this trigger does not pick those
        // targets up later while they stay inside.
        if(unit.canShoot)
        {
            if (collider.gameObject.tag == "Defender")
            {
                if (!collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
                    unit.AddRangedTarged(collider.gameObject.GetComponentInParent<SoldierManager>());
            }
            else if (collider.gameObject.tag == "Builder")
            {
                if (!collider.gameObject.GetComponentInParent<Builder>().isDead)
                    unit.AddTargetBuilder(collider.gameObject.GetComponentInParent<Builder>());
            }
            else if (collider.gameObject.tag == "buildingCollider")
            {
                TowerManager tower = collider.gameObject.GetComponentInParent<TowerManager>();
                // A tower counts if it is active or being repaired; the tower added comes from the
                // collider's direct parent, not from a search up the hierarchy.
                if (tower.towerState != TowerStates.TOWERSTATE_INACTIVE || tower.towerBeingRepaired)
                    unit.AddTargetTower(collider.transform.parent.GetComponent<TowerManager>());
            }
            else if (collider.gameObject.tag == "bombardierCollider")
            {
                // A unit of type 'F' always targets balloons, other units only when unitRange is
                // above 0.7; the manager is found by searching down from the root object.
                if (unit.unitType == 'F')
                    unit.AddTargetBalloon(collider.transform.root.GetComponentInChildren<BombardierManager>());
                else if (unit.unitRange > 0.7f)
                    unit.AddTargetBalloon(collider.transform.root.GetComponentInChildren<BombardierManager>());
            }
        }
    }

    /// <summary>
    /// Removal runs whether or not the unit can shoot, and defenders and builders both go through
    /// RemoveRangedTarget.
    /// </summary>
    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "buildingCollider")
            unit.RemoveTargetTower(collider.gameObject.GetComponentInParent<TowerManager>());

        if (collider.gameObject.tag == "Defender")
        {
            unit.RemoveRangedTarget(collider.gameObject.GetComponentInParent<SoldierManager>());
        }
        else if (collider.gameObject.tag == "Builder")
        {
            unit.RemoveRangedTarget(collider.gameObject.GetComponentInParent<Builder>());
        }
        else if (collider.gameObject.tag == "bombardierCollider")
        {
            unit.RemoveTargetBalloon(collider.transform.root.GetComponentInChildren<BombardierManager>());
        }
    }
}
