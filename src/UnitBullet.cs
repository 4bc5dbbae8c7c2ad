/*
 * Moves a single-target projectile from an enemy unit toward a soldier, builder, tower, resource
 * building or balloon and applies damage on arrival. Each Init overload records one target, sets
 * its matching flag and the transform to chase; FixedUpdate then calls Move each fixed step until
 * Hit damages the target and destroys the bullet.
 */
using UnityEngine;

public class UnitBullet : MonoBehaviour
{
	int damage;
	int damageType;
	int direction;
	public Transform thisTransform;
	public Transform thisSpriteTransform;
	Transform enemyTransform;
	EnemyUnit sourceUnit;
	SoldierManager targetEnemy;
	Builder targetBuilder;
	TowerManager targetTower;
	ResourceBuildingManager targetBuilding;
	BombardierManager targetBalloon;
	/// <summary>
	/// One of these flags is set per bullet by its Init overload, and Hit checks them in order.
	/// </summary>
	bool shootingSoldier;
	bool shootingBuilder;
	bool shootingTower;
	bool shootingBuilding;
	bool shootingBalloon;
	public Animator bulletAnimator;

	public float speed;
	/// <summary>
	/// Every overload also passes direction to the animator when one is assigned.
	/// </summary>
	public void Init(EnemyUnit sourceUnit, SoldierManager targetEnemy, int damage, int damageType, int direction)
	{
		shootingSoldier = true;
		this.sourceUnit = sourceUnit;
		this.targetEnemy = targetEnemy;
		enemyTransform = targetEnemy.soldierTransform;
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		if(bulletAnimator != null)
		{
			bulletAnimator.SetInteger("direction", direction);
		}
	}

	public void Init(EnemyUnit sourceUnit, Builder targetBuilder, int damage, int damageType, int direction)
	{
		shootingBuilder = true;
		this.sourceUnit = sourceUnit;
		this.targetBuilder = targetBuilder;
		enemyTransform = targetBuilder.builderTransform;
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		if(bulletAnimator != null)
		{
			bulletAnimator.SetInteger("direction", direction);
		}
	}

	public void Init(EnemyUnit sourceUnit, TowerManager targetTower, int damage, int damageType, int direction)
	{
		shootingTower = true;
		this.sourceUnit = sourceUnit;
		this.targetTower = targetTower;
		enemyTransform = targetTower.towerTransform;
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		if(bulletAnimator != null)
		{
			bulletAnimator.SetInteger("direction", direction);
		}
	}

	public void Init(EnemyUnit sourceUnit, ResourceBuildingManager targetBuilding, int damage, int damageType, int direction)
	{
		shootingBuilding = true;
		this.sourceUnit = sourceUnit;
		this.targetBuilding = targetBuilding;
		enemyTransform = targetBuilding.wholeTransform;
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		if(bulletAnimator != null)
		{
			bulletAnimator.SetInteger("direction", direction);
		}
	}

	public void Init(EnemyUnit sourceUnit, BombardierManager targetBalloon, int damage, int damageType, int direction)
	{
		shootingBalloon = true;
		this.sourceUnit = sourceUnit;
		this.targetBalloon = targetBalloon;
		enemyTransform = targetBalloon.ballonHolder.transform;
		this.direction = direction;
		this.damage = damage;
		this.damageType = damageType;
		if(bulletAnimator != null)
		{
			bulletAnimator.SetInteger("direction", direction);
		}
	}

	public void Move()
	{
		// Within 0.5 units of the target the bullet hits; otherwise it advances speed *
		// fixedDeltaTime toward it.
		if(Vector3.Distance(thisTransform.position, enemyTransform.position) >= 0.5f)
		{
			thisTransform.position = Vector3.MoveTowards(thisTransform.position, enemyTransform.position, Time.fixedDeltaTime * speed);
			// Sprite z comes from the grid cell of the world y: cell 10 gives -31.
			thisSpriteTransform.localPosition = new Vector3(0, 0, -(GridManager.gm.GetCellByY(thisTransform.position.y) * 2) - 11);
		}
		else
		{
			Hit();
		}
	}

	public void Hit()
	{
		if(shootingSoldier)
		{
			if(!targetEnemy.isDead)
			{
				// The kill check runs before damage so the shooter's engagement is interrupted by
				// the shot that kills.
				if(targetEnemy.HitWouldKill(damage, damageType))
				{
					sourceUnit.InterruptEngagement();
				}
				targetEnemy.TakeDamage(damage, damageType);
			}
		}
		else if(shootingBuilder)
		{
			if(!targetBuilder.isDead)
			{
				if(targetBuilder.HitWouldKill(damage, damageType))
				{
					sourceUnit.InterruptEngagement();
				}
				targetBuilder.DealDamage(damage, damageType);
			}
		}
		else if(shootingTower)
		{
			targetTower.TakeDamage(damage, damageType);
			// A Krovan Steam Carriage drops a tower from its targets once that tower's health is
			// zero or below.
			if(targetTower.GetCurrentHealth() <= 0)
			{
				if(sourceUnit.unitName == "Krovan Steam Carriage")
				{
					sourceUnit.RemoveTargetTower(targetTower);
				}
			}
		}
		else if(shootingBalloon)
		{
			targetBalloon.TakeDamage(damage, damageType);
		}
		Destroy(gameObject);
	}

	void FixedUpdate()
	{
		// Unity's null check also treats a destroyed target transform as null, which ends the
		// bullet.
		if(enemyTransform != null)
		{
			if(shootingSoldier)
			{
				// Destroy takes effect at the end of the frame, so Move still runs once on this
				// step.
				if(targetEnemy.isDead)
				{
					Destroy(gameObject);
				}
			}
			else if(shootingBuilder)
			{
				if(targetBuilder.isDead)
				{
					Destroy(gameObject);
				}
			}
			Move();
		}
		else
		{
			Destroy(gameObject);
		}
	}
}
