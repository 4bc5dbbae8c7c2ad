using UnityEngine;
using UnityEngine.UI;


//The charging knight holds a collider to kill enemy units and interact with them
public class KnightCollider : MonoBehaviour
{

	public Knight knight;

	private void OnTriggerEnter(Collider collider)
	{
		if (knight.isActive && collider.gameObject.tag == "Enemy")
		{
			EnemyUnit _enemy = collider.gameObject.GetComponentInParent<EnemyUnit>();
			// A Steam Carriage stops the charge instead of taking damage; the knight plays its
			// death animation.
			if(_enemy.unitName != "Steam Carriage")
			{
				knight.DealDamage(_enemy); //SO basically you can count it as a kill ;)
			}
			else
			{
				knight.Die(); //You can count it as a kill as well though!
			}
			
		}
	}
}
