/*
 * Gives a mounted enemy two attacks chosen by its trigger colliders: a pistol shot at towers and a
 * sword slash at defenders or builders. A SwitchTo method stores the target, sets a trot animation
 * flag and clears ready. DealDamage and ShootTower then act on the stored target and fall back to
 * RestoreGallop when it is gone. UpdateCooldown brings ready back after 5 seconds, and
 * RotateCollider keeps both colliders in front of the current facing.
 */
using System;
using UnityEngine;

public class Hussar : MonoBehaviour
{
	public Transform shootingCollider;

	public Transform swordCollider;

	public EnemyUnit thisEnemy;

	public bool ready = true;

	public float timerCooldown = 5f;

	private TowerManager target;

	private SoldierManager soldierTarget;

	private Builder builderTarget;

	private bool targetIsSoldier;

	/// <summary>
	/// Counts down only while not ready, and the reset happens on the call after the timer drops to
	/// zero or below, e.g. 5 s at 0.02 s per step takes 250 decrements plus one more call.
	/// </summary>
	public void UpdateCooldown()
	{
		if (!this.ready)
		{
			if (this.timerCooldown > 0f)
			{
				this.timerCooldown -= Time.fixedDeltaTime;
			}
			else
			{
				this.timerCooldown = 5f;
				this.ready = true;
			}
		}
	}

	public void ChangeDirection(int direction)
	{
		this.RotateCollider(direction);
	}

	/// <summary>
	/// Directions 0, 2, 4 and 6 place the pistol collider further out than the sword collider and
	/// rotate both by 0, 90, 180 or -90 degrees; any other value leaves them unchanged.
	/// </summary>
	public void RotateCollider(int direction)
	{
		switch (direction)
		{
		case 0:
			this.shootingCollider.localPosition = new Vector3(63f, 15f, 0f);
			this.shootingCollider.localEulerAngles = new Vector3(0f, 0f, 0f);
			this.swordCollider.localPosition = new Vector3(37f, 10f, 0f);
			this.swordCollider.localEulerAngles = new Vector3(0f, 0f, 0f);
			return;
		case 2:
			this.shootingCollider.localPosition = new Vector3(3f, 71f, 0f);
			this.shootingCollider.localEulerAngles = new Vector3(0f, 0f, 90f);
			this.swordCollider.localPosition = new Vector3(3f, 43f, 0f);
			this.swordCollider.localEulerAngles = new Vector3(0f, 0f, 90f);
			return;
		case 4:
			this.shootingCollider.localPosition = new Vector3(-63f, 15f, 0f);
			this.shootingCollider.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.swordCollider.localPosition = new Vector3(-37f, 10f, 0f);
			this.swordCollider.localEulerAngles = new Vector3(0f, 0f, 180f);
			return;
		case 6:
			break;
		default:
			return;
		}
		this.shootingCollider.localPosition = new Vector3(3f, -71f, 0f);
		this.shootingCollider.localEulerAngles = new Vector3(0f, 0f, -90f);
		this.swordCollider.localPosition = new Vector3(3f, -43f, 0f);
		this.swordCollider.localEulerAngles = new Vector3(0f, 0f, -90f);
	}

	/// <summary>
	/// Picks the target by the flag set in the last SwitchToSword call; RestoreGallop does not
	/// clear that flag.
	/// </summary>
	public void DealDamage()
	{
		if (this.targetIsSoldier)
		{
			this.DealDamageSoldier();
			return;
		}
		this.DealDamageBuilder();
	}

	public void DealDamageSoldier()
	{
		AudioController.Play("HitArmor", this.thisEnemy.unitTransform);
		if (this.soldierTarget != null)
		{
			// A sword hit deals twice the unit's current damage.
			this.soldierTarget.TakeDamage(this.thisEnemy.GetDamage() * 2, 0);
			return;
		}
		this.RestoreGallop();
	}

	public void DealDamageBuilder()
	{
		AudioController.Play("HitShield", this.thisEnemy.unitTransform);
		if (this.builderTarget != null)
		{
			this.builderTarget.DealDamage(this.thisEnemy.GetDamage() * 2, 0);
			return;
		}
		this.RestoreGallop();
	}

	public void ShootTower()
	{
		if (this.target != null)
		{
			// The bullet starts at the unit's transform and is aimed at the stored tower.
			UnityEngine.Object.Instantiate<GameObject>(this.thisEnemy.bullet, this.thisEnemy.transform.position, Quaternion.identity).GetComponent<UnitBullet>().Init(this.thisEnemy, this.target, this.thisEnemy.unitDamage, this.thisEnemy.unitDamageType, this.thisEnemy.unitDirection);
			return;
		}
		this.RestoreGallop();
	}

	public void SwitchToSword(SoldierManager soldier)
	{
		this.targetIsSoldier = true;
		this.soldierTarget = soldier;
		this.thisEnemy.unitAnimator.SetBool("trotSlashing", true);
		this.ready = false;
	}

	public void SwitchToSword(Builder builder)
	{
		this.targetIsSoldier = false;
		this.builderTarget = builder;
		this.thisEnemy.unitAnimator.SetBool("trotSlashing", true);
		this.ready = false;
	}

	public void SwitchToPistol(TowerManager target)
	{
		this.target = target;
		this.ready = false;
		this.thisEnemy.unitAnimator.SetBool("trotShooting", true);
	}

	/// <summary>
	/// Clears every stored target and both trot flags. Ready is left as it is, so a new attack
	/// still waits for UpdateCooldown.
	/// </summary>
	public void RestoreGallop()
	{
		this.target = null;
		this.soldierTarget = null;
		this.builderTarget = null;
		this.thisEnemy.unitAnimator.SetBool("trotShooting", false);
		this.thisEnemy.unitAnimator.SetBool("trotSlashing", false);
	}

	public void RestoreSpeed()
	{
	}
}
