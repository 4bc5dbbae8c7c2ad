/*
 * Repeating countdown: each UpdateTimer call subtracts Time.fixedDeltaTime, and at zero it refills
 * and returns true.
 */
using Vectrosity;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TowerAbilityTimer {

	float totalTime;
	float timer;

	public TowerAbilityTimer(float time)
	{
		totalTime = time;
		timer = totalTime;
	}

	public bool UpdateTimer()
	{
		timer -= Time.fixedDeltaTime;
		if (timer <= 0f) {
			timer = totalTime;
			return true;
		} else
			return false;
	}

}
