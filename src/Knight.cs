using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


//Unlike the MAN MARCH, Called Waves have high speed and don't have HEALTH
public class Knight : MonoBehaviour
{

	public float speed;
	public int damage;

	public int path;
	public List<Vector3> pathWaypoints;
	public int direction;
	public List<int> pathDirections;
	public Animator knightAnimator;

	public Transform spriteTransform;
	public Transform unitTransform;

	public float ySpeed;
	public float xSpeed;
	public float yPercent;
	public float xPercent;

	public Vector3 waypointPosition;
	public Vector3 nextWaypointPosition;
	public int waypoint;
	public int nextWaypoint;
	public int numberOfWaypoints;

	public float animatorSpeed;

	public bool isActive;

	/// <summary>
	/// Knights walk the enemy path backwards, from the last waypoint towards the first, so the path
	/// needs at least two waypoints.
	/// </summary>
	public void InitKnight(int path)
	{
		speed = 3; //I dont think its necessary for the player to tune these values.


		if (ArcadeManager._manager != null)
			damage = CooldownAbilitiesManager._manager.cooldownAbilities["Call the charge!"].damage;
		else
			damage = BattleModifiersManager._bmm.isHeimerInCommand ? (MainCharacterManager._mcm.TcKnightsDamage() + CooldownAbilitiesManager._manager.cooldownAbilities["Call the charge!"].damage) :CooldownAbilitiesManager._manager.cooldownAbilities["Call the charge!"].damage;

		pathWaypoints = new List<Vector3>(EnemiesManager._enemiesManager.paths[path].waypoints);
		pathWaypoints.Reverse();
		numberOfWaypoints = pathWaypoints.Count;

		pathDirections = new List<int>(EnemiesManager._enemiesManager.paths[path].directions);
		pathDirections.Reverse();

		animatorSpeed = knightAnimator.speed;

		waypoint = 0;
		nextWaypoint = 1;
		waypointPosition = pathWaypoints[0];
		nextWaypointPosition = pathWaypoints[1];
		unitTransform.position = waypointPosition;
		isActive = true;

		UpdateSpeeds();
		UpdateSpriteDepthPosition();

		direction = pathDirections[0];

		// The enemy directions are flipped for the reversed walk: 0 and 4 swap, 2 and 6 swap;
		// other values stay as they are.
		switch (direction)
		{
			case 0:
				direction = 4;
				break;
			case 2:
				direction = 6;
				break;
			case 4:
				direction = 0;
				break;
			case 6:
				direction = 2;
				break;
		}
		knightAnimator.SetInteger("direction", direction);
	}
	//Lets move bro!
	public void Move()
	{
		//Keep moving on the direct line to the waypoint
		if (!Reached())
		{
			// Diagonal legs move slower: the vertical share of speed is cut by a quarter, so a
			// purely vertical leg runs at 0.75 of speed.
			unitTransform.position = Vector3.MoveTowards(unitTransform.position, nextWaypointPosition, (ySpeed * 0.75f + xSpeed) * Time.fixedDeltaTime * 30);
			UpdateSpriteDepthPosition();
		}
		else
		{
			PickNewWaypoint();
		}
	}
	//Update speed to percentages according to direction of waypoints, depending where they are supposed to go to
	public void UpdateSpeeds()
	{
		// Splits speed by the share of each axis in the Manhattan distance: dx 3, dy 1 gives
		// xPercent 75, yPercent 25.
		yPercent = 100 / (Mathf.Abs((nextWaypointPosition - unitTransform.position).y) + Mathf.Abs((nextWaypointPosition - unitTransform.position).x)) * Mathf.Abs((nextWaypointPosition - unitTransform.position).y);
		xPercent = 100 / (Mathf.Abs((nextWaypointPosition - unitTransform.position).y) + Mathf.Abs((nextWaypointPosition - unitTransform.position).x)) * Mathf.Abs((nextWaypointPosition - unitTransform.position).x);

		ySpeed = speed * (yPercent / 100);
		xSpeed = speed * (xPercent / 100);
	}
	//Keeping the layering organized and functional in the battlefield
	public void UpdateSpriteDepthPosition()
	{
		spriteTransform.localPosition = new Vector3(0, 0, -GridManager.gm.GetCellByY(unitTransform.position.y)*2-4);
	}
	//Have we reached current destination?
	private bool Reached()
	{
		if (Vector2.Distance(new Vector2(unitTransform.position.x, unitTransform.position.y), new Vector2(nextWaypointPosition.x, nextWaypointPosition.y)) < 0.1)
		{
			return true;
		}
		return false;
	}
	//Then the next waypoint destination has to be picked
	private void PickNewWaypoint()
	{
		//We are obliterated from existence when we reach the end!
		if (nextWaypoint >= numberOfWaypoints - 1)
		{
			Destroy(gameObject);
		}
		else
		{
			waypoint += 1;
			nextWaypoint += 1;
			nextWaypointPosition = pathWaypoints[nextWaypoint];
			nextWaypointPosition = new Vector3(nextWaypointPosition.x, nextWaypointPosition.y, nextWaypointPosition.z);


			direction = pathDirections[waypoint];

			switch (direction)
			{
				case 0:
					direction = 4;
					break;
				case 2:
					direction = 6;
					break;
				case 4:
					direction = 0;
					break;
				case 6:
					direction = 2;
					break;
			}
			knightAnimator.SetInteger("direction", direction);
			UpdateSpeeds();
		}
	}

	public void PauseKnight()
	{
		// Stores the animator speed before zeroing it so unpausing restores the same value.
		animatorSpeed = knightAnimator.speed;
		knightAnimator.speed = 0;
	}

	public void UnpauseKnight()
	{
		knightAnimator.speed = animatorSpeed;
	}

	public void Die()
	{
        spriteTransform.localPosition = new Vector3(0, 0, 0);
        knightAnimator.SetTrigger("die");
		isActive = false;
	}

	public void Destroy()
	{
		Destroy(gameObject);
	}
	private void FixedUpdate()
	{
		if (isActive && !SpeedManager._sm.isPaused)
		{
			Move();
		}
	}
	//The abilities of certain heroes can take advantage if we are certain they'll go for the chargers (like killing the knights or counting them)
	public void DealDamage(EnemyUnit target)
	{
		// A kill is counted only when the target reports it died from this hit.
		if (!target.DealDamage(damage, 0,0))
		{
			CooldownAbilitiesManager._manager.AddChargeKill();
		}
	}
}
