/*
 * Makes an enemy that touches this builder's trigger attack the builder, unless the enemy is a
 * Hussar or already has a target.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuilderCollider : MonoBehaviour
{

	public Builder builder;

	private void OnTriggerEnter(Collider collider)
	{

		if (collider.gameObject.tag == "Enemy")
		{
			EnemyUnit foe = collider.gameObject.GetComponentInParent<EnemyUnit>();
            // An enemy already in melee or already targeting a builder or an enemy keeps its
            // current target.
            if (!foe.engagedInMelee && foe.targetBuilder== null && foe.targetEnemy == null && foe.unitName != "Hussar")
            {
                foe.AttackBuilder(builder);
            }
		}
	}
}
