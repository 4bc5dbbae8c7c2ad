/*
 * Holds one enemy's stats, scales them in place for a difficulty level, and prints them to the
 * Unity console through debugUnit.
 */
using UnityEngine;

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

	/// <summary>
	/// Parameters run health, damage, speed, both resistances, then exp and gold, which differs
	/// from the field order. unitType and damageType are left at 0 and the null character.
	/// </summary>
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
		// Each call multiplies the current values, so repeated calls compound. On level 2, health
		// 100 becomes 150 after one call and 225 after a second.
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
            // Results are truncated after scaling: damage 10 gives 12, exp 5 gives 6 and gold 7
            // gives 8.
            damage = (int)(damage * 1.25);
			phys_res *= 1.25f;
			mag_res *= 1.25f;
			exp = (int)(exp *1.25);
			gold = (int)(gold * 1.25);
			break;
		case 3:
            health *= 2.0f;
            // Damage 10 gives 17 and gold 7 gives 10, since 17.5 and 10.5 are truncated.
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
