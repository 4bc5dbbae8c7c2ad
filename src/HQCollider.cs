/*
 * Passes enemies of any of the three enemy tags that enter this trigger to the headquarters,
 * except units named Zeppelin.
 */
using UnityEngine;

public class HQCollider : MonoBehaviour {

	public HeadQuarter hq;

	public void OnTriggerEnter(Collider collider) {
		var tag = collider.gameObject.tag;
		if (tag == "Enemy" || tag == "FlyingEnemy" || tag == "WaterEnemy") {
			EnemyUnit script = collider.transform.parent.GetComponent<EnemyUnit>();
			if (script.unitName != "Zeppelin") {
				hq.CollisionWithEnemy(script);
			}
		}
	}
	
} // class
