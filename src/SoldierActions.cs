using UnityEngine;
using UnityEngine.UI;

//Notifying the soldiers in the battlefield of their actions and calling the suppplementary functions
public class SoldierActions : MonoBehaviour
{
	public SoldierManager soldier;

	/// <summary>
	/// Animation event hooks forwarding each stage of a soldier's attack and death to its manager.
	/// </summary>
	public void Death()
	{
		soldier.SoldierDeath();
	}

	public void IsAttacking()
	{
		soldier.soldierAnimator.SetBool("isAttacking", true);
	}

	public void CauseDamage()
	{
		soldier.CauseDamage();
	}

	public void EndAttack()
	{
		soldier.EndAttack();
	}
}
