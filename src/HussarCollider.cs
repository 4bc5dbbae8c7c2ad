/*
 * Feeds trigger contacts to the Hussar attack logic when the unit is alive and its Hussar is
 * ready. A ranged collider reacts only to tower colliders, giving the pistol to a tower that is
 * active or being repaired. Other colliders hand live defenders or builders to the sword.
 */
using UnityEngine;

public class HussarCollider : MonoBehaviour
{
	public bool ranged;

	public EnemyUnit unit;

	private void OnTriggerEnter(Collider collider)
	{
		if (!this.unit.isDead)
		{
			// A ranged collider that is not ready falls through to the later branches, but they
			// also need ready and so do nothing. A ready ranged collider never reaches them.
			if (this.ranged && this.unit.hussarScript.ready)
			{
				if (collider.gameObject.tag == "buildingCollider")
				{
					// An inactive tower still counts while it is being repaired.
					if (collider.gameObject.GetComponentInParent<TowerManager>().towerState != TowerStates.TOWERSTATE_INACTIVE || collider.gameObject.GetComponentInParent<TowerManager>().towerBeingRepaired)
					{
						TowerManager component = collider.gameObject.GetComponentInParent<TowerManager>();
						this.unit.hussarScript.SwitchToPistol(component);
					}
				}
			}
			else if (collider.gameObject.tag == "Defender" && this.unit.hussarScript.ready)
			{
				if (!collider.gameObject.GetComponentInParent<SoldierManager>().isDead)
				{
					this.unit.hussarScript.SwitchToSword(collider.gameObject.GetComponentInParent<SoldierManager>());
				}
			}
			else if (collider.gameObject.tag == "Builder" && this.unit.hussarScript.ready && !collider.gameObject.GetComponentInParent<Builder>().isDead)
			{
				this.unit.hussarScript.SwitchToSword(collider.gameObject.GetComponentInParent<Builder>());
			}
		}
	}

	private void OnTriggerExit(Collider collider)
	{
	}
}
