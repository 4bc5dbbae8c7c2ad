using UnityEngine;


/// <summary>
/// Per-builder respawn countdown, ticked from fixed updates.
/// </summary>
public class BuilderRespawnTimer {

	public bool respawning;
	float respawnTime;
	public float subTimer;
	public int builderID;
	
	/// <summary>
	/// respawnTime is stored but StartRespawning always resets the countdown to 8 seconds instead.
	/// </summary>
	public BuilderRespawnTimer(float respawnTime)
	{
		this.respawnTime = respawnTime;
		subTimer= respawnTime;
	}

	public void StartRespawning(int id)
	{
		respawning=true;
		builderID = id;
		subTimer = 8.0f;
		// id indexes the builder icon list and status arrays, so it must be within the builder
		// count.
		GUIManager.GUIMain.bpm.buildersIcons[id].respawning = true;
		MapManager.mm.SetBuilderStatus(builderID, (int)WorldBuilder.statusValues.dead);
	}

	/// <summary>
	/// Skips the countdown; subTimer is left as it was and the pool entry's flag is not cleared
	/// here.
	/// </summary>
	public void RespawnNow(){
		respawning = false;
		GUIManager.GUIMain.bpm.buildersIcons[builderID].respawning=false;
		MapManager.mm.SetBuilderStatus(builderID,(int)WorldBuilder.statusValues.standing);
	}
	
	/// <summary>
	/// Returns true exactly once, on the tick after subTimer reaches zero or below; e.g. 8 s at
	/// 0.02 s steps is 400 ticks plus one.
	/// </summary>
	public bool UpdateTimer()
	{
		if(respawning)
		{
			if(subTimer > 0 )
			{
				// Uses fixedDeltaTime, so this must be called from FixedUpdate for real-time
				// seconds.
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


public class Tower{
	public string name;
	public int damage;
	public float range;
	public float fireRate;
	public int gold;
	public int wood;
	public int stone;
	public int iron;
	public int maxLevel;
	public char attackType;
	public bool attackFlying;
	public string category;
	public char towerType;

	public Tower(string name, int damage, float range, float fireRate, int gold, int wood, int stone, int iron, int maxLevel, char attackType, bool attackFlying, string category, char type){
		this.name = name;
		this.damage = damage;
		this.range = range;
		this.fireRate = fireRate;
		this.gold = gold;
		this.wood = wood;
		this.stone = stone;
		this.iron = iron;
		this.maxLevel = maxLevel;
		this.attackType = attackType;
		this.attackFlying = attackFlying;
		this.category = category;
		this.towerType = type;
    }
}

public class Unit{

	public string name;
	public float health;
	public int damage;
	public int exp;
	public int gold;
	public float speed;
	public float phys_res;
	public float mag_res;
	public char type;
	public int unitType;
	public char damageType;

	public Unit(string name, float health, int damage, float speed, float phys_res, float mag_res, int exp, int gold, char type){
		this.name = name;
		this.health=health;
		this.damage = damage;
		this.exp = exp;
		this.gold = gold;
		this.speed = speed;
		this.phys_res = phys_res;
		this.mag_res = mag_res;
		this.type = type;
    }

	/// <summary>
	/// Difficulty 0 is easy, 1 unchanged, 2 and 3 harder; other values leave stats untouched.
	/// Integer stats truncate: damage 10 on level 0 gives 8, exp 5 gives 2.
	/// </summary>
	public void setDiffLevel(int i){
		switch(i){
		default:
			break;
		// Easy mode leaves gold unchanged while halving experience.
		case 0:
            health *= 0.75f;
            damage  = (int)(damage * 0.8);
			phys_res *= 0.5f;
			mag_res *= 0.5f;
			exp = (int)(exp * 0.5);
			break;
		case 1:
			break;
		case 2:
            health *= 1.5f;
            damage = (int)(damage * 1.25);
			phys_res *= 1.25f;
			mag_res *= 1.25f;
			exp = (int)(exp *1.25);
			gold = (int)(gold * 1.25);
			break;
		case 3:
            health *= 2.0f;
            damage  = (int)(damage * 1.75);
			phys_res *= 1.5f;
			mag_res *= 1.5f;
			exp = (int)(exp * 1.5);
			gold = (int)(gold *1.5);
			break;
		}
		
	}

	public void debugUnit()
	{
		Debug.Log("Unit : "+name);
		Debug.Log("Health : "+health);
		Debug.Log("Damage : "+damage);
		Debug.Log("Exp : "+exp);
		Debug.Log("Gold : "+gold);
		Debug.Log("Speed : "+speed);
		Debug.Log("Phys res : "+phys_res);
		Debug.Log("Mag res : "+mag_res);
		Debug.Log("Type : "+type);
	}
	
}
