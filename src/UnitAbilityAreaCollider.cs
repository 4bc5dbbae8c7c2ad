/*
 * Reports to an EnemyUnitAbility the defenders, builders and towers that enter or leave its
 * trigger area, sorting them by collider tag and finding each with GetComponentInParent.
 */
using UnityEngine;

public class UnitAbilityAreaCollider : MonoBehaviour
{
    public EnemyUnitAbility ability; 

    void OnTriggerEnter(Collider collider)
    {
        // While the owning unit is dead, nothing is reported on entry; exits below are reported
        // either way.
        if(!ability.unit.isDead)
        {
            if (collider.gameObject.tag == "Defender")
            {
                if (!collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
                    ability.DefenderInArea(collider.gameObject.GetComponentInParent<SoldierManager>());
            }
            else if (collider.gameObject.tag == "Builder")
            {
                // A builder is passed on only when the ability affects builders.
                if (!collider.gameObject.GetComponentInParent<Builder>().isDead && ability.affectsBuilders)
                    ability.BuilderInArea(collider.gameObject.GetComponentInParent<Builder>());
            }
            else if (collider.gameObject.tag == "buildingCollider")
            {
                TowerManager tower = collider.gameObject.GetComponentInParent<TowerManager>();
                // A tower of category "Scout" counts only if the ability affects scouts, and an
                // inactive tower never counts.
                if (tower.category != "Scout" || ability.affectsScouts)
                {
                    if (tower.towerState != TowerStates.TOWERSTATE_INACTIVE)
                    {
                        ability.TowerInArea(tower);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Exits skip all the entry filters, so the ability can be told that something left which it
    /// was never told had entered.
    /// </summary>
    void OnTriggerExit(Collider collider)
    {
        if(collider.gameObject.tag == "Defender"){
            ability.DefenderExitArea(collider.gameObject.GetComponentInParent<SoldierManager>());
        }
        else if(collider.gameObject.tag == "Builder"){
            ability.BuilderExitArea(collider.gameObject.GetComponentInParent<Builder>());
        }
        else if(collider.gameObject.tag == "buildingCollider"){
            ability.TowerExitArea(collider.gameObject.GetComponentInParent<TowerManager>());
        }
    }
}
