/*
 * Runs a marauder's elusive skill as a small state machine on top of its EnemyUnit. When the probe
 * reaches a tower area, the unit stops in state 0 and waits until the wait timer runs out or the
 * observed tower fires. It then moves to state 1 and sprints with a speed bonus for the set
 * duration. After that the bonus is subtracted and the unit's previous state is restored.
 * MarauderFrameLoop ticks the timer the current state needs and walks the unit while it sprints.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class Marauder : MonoBehaviour
{
	public EnemyUnit unit;

	public int marauderState;

	public EnemyUnitAbility elusive;

	public EnemyUnitAbility netFighter;

	public bool waiting;

	public float waitTime;

	public float waitTimer;

	public bool sprinting;

	public float sprintTime;

	public float sprintTimer;

	public float speedModifier;

	public TowerManager observedTower;

	public void InitElusive(float maxWait, float duration, float speedModifier)
	{
		// Stores each duration twice: once as the reset value and once as the running timer.
		this.waitTime = (this.waitTimer = maxWait);
		this.sprintTime = (this.sprintTimer = duration);
		this.speedModifier = speedModifier;
	}

	public void ProbePositiveArea(TowerManager tower)
	{
		// Triggers only while the skill is ready, the unit is neither waiting already (a second
		// tower's area met at once) nor inside any tower area, and the tower is not in state 3.
		if (this.elusive.skillReady && !this.waiting && this.unit.towersInAreaOf.Count <= 0 && tower.towerState != TowerStates.TOWERSTATE_INACTIVE)
		{
			this.MarauderEnterElusive(true);
			this.observedTower = tower;
			this.observedTower.OnTowerFire += this.InterruptWait;
		}
	}

	public void MarauderEnterElusive(bool stopFirst)
	{
		if (stopFirst)
		{
			// State 5 on the unit stops it before the wait starts; with stopFirst false, nothing
			// happens.
			this.unit.NewState(5);
			this.NewMarauderState(0);
		}
	}

	public void MarauderExitElusive()
	{
		// Subtracts the same modifier the sprint added, so the two calls must stay paired.
		this.unit.SetSpeedModifier(-this.speedModifier);
		this.unit.UpdateSpeeds();
		this.unit.RevertState();
		this.unit.unitAnimator.SetBool("elusiveSprint", false);
	}

	public void WaitTimer()
	{
		if (this.waiting)
		{
			this.waitTimer -= Time.fixedDeltaTime;
			if (this.waitTimer <= 0f)
			{
				this.waiting = false;
				this.waitTimer = this.waitTime;
				this.NewMarauderState(1);
			}
		}
	}

	public void SprintTimer()
	{
		if (this.sprinting)
		{
			this.sprintTimer -= Time.fixedDeltaTime;
			if (this.sprintTimer <= 0f)
			{
				this.sprinting = false;
				this.sprintTimer = this.sprintTime;
				this.MarauderExitElusive();
			}
		}
	}

	public void InterruptWait()
	{
		// Only acts while waiting; a shot fired after the wait has ended has no effect here.
		if (this.marauderState == 0)
		{
			this.waiting = false;
			this.waitTimer = this.waitTime;
			this.NewMarauderState(1);
			this.observedTower.OnTowerFire -= this.InterruptWait;
		}
	}

	public void InitNetFighter()
	{
	}

	public void NewMarauderState(int state)
	{
		switch (state)
		{
		case 0:
			this.marauderState = 0;
			// Animator failures are logged and end the unit through Die, or through
			// RemoveWithoutDying if Die throws too. The state change below runs either way.
			try
			{
				this.unit.unitAnimator.SetTrigger("elusiveWait");
			}
			catch (Exception ex)
			{
				Debug.Log("Marauder can't wait");
				Debug.Log(ex);
				try
				{
					this.unit.Die();
				}
				catch (Exception)
				{
					Debug.Log("Can't even die 1");
					this.unit.RemoveWithoutDying();
				}
			}
			this.waiting = true;
			this.waitTimer = this.waitTime;
			break;
		case 1:
			this.marauderState = 1;
			try
			{
				this.unit.unitAnimator.SetBool("elusiveSprint", true);
			}
			catch (Exception ex3)
			{
				Debug.Log("Marauder can't sprint");
				Debug.Log(ex3);
				try
				{
					this.unit.Die();
				}
				catch (Exception)
				{
					Debug.Log("Can't even die 2");
					this.unit.RemoveWithoutDying();
				}
			}
			this.unit.SetSpeedModifier(this.speedModifier);
			this.unit.UpdateSpeeds();
			this.sprinting = true;
			this.sprintTimer = this.sprintTime;
			// The skill is spent here, so ProbePositiveArea cannot trigger again until skillReady
			// is set again.
			this.elusive.skillReady = false;
			break;
		case 2:
			this.marauderState = 2;
			try
			{
				this.unit.unitAnimator.SetTrigger("throwNet");
			}
			catch (Exception ex5)
			{
				Debug.Log("Marauder can't throw");
				Debug.Log(ex5);
				try
				{
					this.unit.Die();
				}
				catch (Exception)
				{
					Debug.Log("Can't even die 3");
					this.unit.RemoveWithoutDying();
				}
			}
			break;
		}
	}

	/// <summary>
	/// State 2 has no timer or movement here.
	/// </summary>
	public void MarauderFrameLoop()
	{
		switch (this.marauderState)
		{
		case 0:
			this.WaitTimer();
			break;
		case 1:
			this.SprintTimer();
			this.unit.Walk();
			break;
		}
	}
}
