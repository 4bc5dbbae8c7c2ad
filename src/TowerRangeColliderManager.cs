/*
 * Handles the trigger events of a tower's range collider and keeps the tower's enemy list and each
 * enemy's list of covering towers in step. Entering adds an enemy to both lists; exiting removes
 * it from both, and if it was the current target, records its last position and makes the tower
 * choose a new target. Hunter towers also reveal path arrows and detect skirmisher units, and for
 * the selected artillery tower the fixed-point marker is flagged valid or invalid. Scout towers
 * track no enemies here.
 */
using System.Collections.Generic;
using UnityEngine;

public class TowerRangeColliderManager: MonoBehaviour {

	public TowerManager tower;

    void OnTriggerEnter(Collider collider)
    {
	    // Scouting effects apply only while the hunter tower is enabled and not destroyed; the
	    // enemy-list updates further down have no such check.
	    if(tower.isHunter && tower.towerEnabled && tower.towerState != (int)TowerManager.towerStates.destroyed)
	    {
		    if(collider.gameObject.tag == "pathElement")
		    {
			    PathArrow newElement = collider.gameObject.GetComponent<PathArrow>();
			    if(newElement!=null)
			    {
				    newElement.EnterScoutingArea();
			    }
		    }
		    else if(collider.gameObject.tag == "Enemy")
		    {
			    // Enemy colliders sit on a child object, so the EnemyUnit is fetched from the
			    // parent; only enemies with a skirmisher script are detected.
			    EnemyUnit ourEnemy = collider.transform.parent.GetComponent<EnemyUnit>();
			    if(ourEnemy.skirmisherScript!=null)
			    {
				    ourEnemy.DetectUnit(true);
			    }
		    }
	    }
	    // The fixed-point marker is only validated against the selected tower, and exit
	    // invalidates it only for that tower as well.
	    if(tower.category == "Artillery" && collider.gameObject.tag == "markerFixedPoint" && MapManager.mm.selectedTower == tower)
	    {
		    MainBuildingManager._mbm.fixedPointMarker.ValidPosition(true);
	    }
        // Every non-Scout tower reports probe arrival, whatever enemy tags it can hit.
        if(tower.category != "Scout"){
            string collTag = collider.gameObject.tag;
            if (collTag == "marauderProbe")
            {
                collider.gameObject.GetComponent<MarauderProbeCollider>().AreaReached(tower);
            }
            // Ground and water enemies are tracked by every attacking tower; flying ones only when
            // canShootFlying is set, and underwater ones only when it is not.
            if(tower.canShootFlying){
                if(collTag == "Enemy" || collTag == "FlyingEnemy" || collTag == "WaterEnemy"){
                    EnemyUnit enemy = collider.transform.parent.GetComponent<EnemyUnit>();
                    // The link is stored on both sides, and the exit handler must remove both to
                    // keep them consistent.
                    tower.enemiesInRange.Add(enemy);
                    enemy.towersInAreaOf.Add(tower);
                }
            } else {
                if(collTag == "Enemy" || collTag == "UnderwaterEnemy" || collTag == "WaterEnemy"){
                    EnemyUnit enemy = collider.transform.parent.GetComponent<EnemyUnit>();
                    tower.enemiesInRange.Add(enemy);
                    enemy.towersInAreaOf.Add(tower);
                }
            }
        }
	}
		
	void OnTriggerExit(Collider collider)
	{
		if(tower.isHunter && tower.towerEnabled && tower.towerState != (int)TowerManager.towerStates.destroyed)
		{
			if(collider.gameObject.tag == "pathElement")
			{
				PathArrow newElement = collider.gameObject.GetComponent<PathArrow>();
				if(newElement!=null)
				{
					newElement.ExitScoutingArea();
				}
			}
			else if(collider.gameObject.tag == "Enemy")
			{
				EnemyUnit ourEnemy = collider.transform.parent.GetComponent<EnemyUnit>();
				if(ourEnemy.skirmisherScript!=null)
				{
					ourEnemy.DetectUnit(false);
				}
			}
		}
		if(tower.category == "Artillery" && collider.gameObject.tag == "markerFixedPoint" && MapManager.mm.selectedTower == tower)
		{
			MainBuildingManager._mbm.fixedPointMarker.ValidPosition(false);
		}
		// Path arrows are excluded here, and marauder probes get no exit handling.
		if(tower.category != "Scout" && collider.gameObject.tag != "pathElement"){
			string collTag = collider.gameObject.tag;
			if(tower.canShootFlying){
				if(collTag == "Enemy" || collTag == "FlyingEnemy" || collTag == "WaterEnemy"){
					EnemyUnit enemy = collider.transform.parent.GetComponent<EnemyUnit>();
					tower.enemiesInRange.Remove(enemy);
					enemy.towersInAreaOf.Remove(tower);
					tower.enemiesInRange.TrimExcess();
					// The target is matched by instanceID, and its position is saved before
					// targetEnemy is cleared, because it is read through targetEnemy;
					// changingTarget is set before ChooseTarget runs.
					if(tower.targetEnemy != null && enemy.instanceID == tower.targetEnemy.instanceID){
						tower.lastInAreaPosition = tower.targetEnemy.unitTransform.position;
						tower.targetEnemy = null;
						tower.changingTarget = true;
						tower.ChooseTarget();
					}
				}
			} else {
				if(collTag == "Enemy" || collTag == "UnderwaterEnemy" || collTag == "WaterEnemy"){
					EnemyUnit enemy = collider.transform.parent.GetComponent<EnemyUnit>();
					tower.enemiesInRange.Remove(enemy);
					enemy.towersInAreaOf.Remove(tower);
					tower.enemiesInRange.TrimExcess();
					if(tower.targetEnemy != null && enemy.instanceID == tower.targetEnemy.instanceID){
						tower.lastInAreaPosition = tower.targetEnemy.unitTransform.position;
						tower.targetEnemy = null;
						// Artillery towers keep their own target reference, which is cleared too
						// so it no longer points at the departed enemy.
						if(tower.artilleryManager != null){
							tower.artilleryManager.targetEnemyScript = null;
						}
						tower.changingTarget = true;
						tower.ChooseTarget();
					}
				}
			}
		}
	}


}
