/*
 * Reports whether the balloon marker is inside this area: entering marks the position valid and
 * leaving marks it invalid, but only while this area's bombardier is the selected one.
 */
using UnityEngine;

public class BombardierTowerAreaCollider : MonoBehaviour
{
	private void OnTriggerEnter(Collider collider)
	{
		if (collider.gameObject.tag == "markerBalloon" && MapManager.mm.selectedBombardier == this.bombardier)
		{
			MainBuildingManager._mbm.balloonMarker.ValidPosition(true);
		}
	}

	private void OnTriggerExit(Collider collider)
	{
		if (collider.gameObject.tag == "markerBalloon" && MapManager.mm.selectedBombardier == this.bombardier)
		{
			MainBuildingManager._mbm.balloonMarker.ValidPosition(false);
		}
	}

	public BombardierManager bombardier;
}
