/*
 * Handles the trigger events of a tower's sight collider and tells the owning tower which other
 * towers and living defender soldiers are in view. Building colliders are resolved to their
 * parent's TowerManager, and the owner's own building collider is skipped.
 */
using UnityEngine;

public class TowerRangeOfSight : MonoBehaviour {

	public TowerManager ownerTower;

	void OnTriggerEnter(Collider collider)
	{
		if(collider.gameObject.tag == "buildingCollider")
		{
			//Verify that the tower is not us
			if(collider.gameObject.GetComponentInParent<TowerManager>() != ownerTower )
			{
				ownerTower.AddTowerInSightOf(collider.transform.parent.GetComponent<TowerManager>());
			}

		}
		else if(collider.gameObject.tag == "Defender" && !collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
		{
            ownerTower.AddSoldierInSightOf(collider.gameObject.GetComponentInParent<SoldierManager>());
		}
	}

	void OnTriggerExit(Collider collider)
	{
		if(collider.gameObject.tag == "buildingCollider")
		{
			//Verify that the tower is not us
			if(collider.gameObject.GetComponentInParent<TowerManager>() != ownerTower )
			{
				ownerTower.RemoveTowerInSightOf(collider.transform.parent.GetComponent<TowerManager>());
			}
		}

		else if(collider.gameObject.tag == "Defender" && !collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
		{
            ownerTower.RemoveSoldierInSightOf(collider.gameObject.GetComponentInParent<SoldierManager>());
		}
	}


}
