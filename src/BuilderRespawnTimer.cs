/*
 * Counts down a dead builder's respawn. StartRespawning marks the builder dead on the map and its
 * icon as respawning. UpdateTimer then runs the countdown, and either its last call or RespawnNow
 * stands the builder up again.
 */
using UnityEngine;


public class BuilderRespawnTimer {

	public bool respawning;
	float respawnTime;
	public float subTimer;
	public int builderID;
	
	public BuilderRespawnTimer(float respawnTime)
	{
		this.respawnTime = respawnTime;
		subTimer= respawnTime;
	}

	public void StartRespawning(int id)
	{
		respawning=true;
		builderID = id;
		// The countdown starts at 8 seconds, not at the respawnTime given to the constructor.
		subTimer = 8.0f;
		GUIManager.GUIMain.bpm.buildersIcons[id].respawning = true;
		MapManager.mm.SetBuilderStatus(builderID, (int)WorldBuilder.statusValues.dead);
	}

	public void RespawnNow(){
		respawning = false;
		GUIManager.GUIMain.bpm.buildersIcons[builderID].respawning=false;
		MapManager.mm.SetBuilderStatus(builderID,(int)WorldBuilder.statusValues.standing);
	}
	
	/// <summary>
	/// Each call takes one fixed time step off subTimer. At a 0.02 step, 8 seconds is 400 calls.
	/// The next call, with subTimer at zero or below, finishes the respawn, and only that call
	/// returns true.
	/// </summary>
	public bool UpdateTimer()
	{
		if(respawning)
		{
			if(subTimer > 0 )
			{
				subTimer -= Time.fixedDeltaTime;
				return false;
			}
			else
			{
				respawning = false;
				SoldierUnitsManager._sum.buildersPool[builderID].respawing = false;
				GUIManager.GUIMain.bpm.buildersIcons[builderID].respawning = false;
				GUIManager.GUIMain.bpm.buildersIcons[builderID].UpdateBar(1.0f);
				MapManager.mm.SetBuilderStatus(builderID, (int)WorldBuilder.statusValues.standing);
				return true;
			}
		}
		return false;
		
	}

}
