/*
 * Passes a tower area reached by the probe on to the unit's Marauder script.
 */
using UnityEngine;

public class MarauderProbeCollider : MonoBehaviour
{
	public EnemyUnit unit;

	public void AreaReached(TowerManager tower)
	{
		this.unit.marauderScript.ProbePositiveArea(tower);
	}
}
