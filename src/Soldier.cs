/*
 * Holds a soldier's name, combat values, the four resource costs and its scene transform; the
 * constructor sets name, combat values and costs, leaving level, experience and soldierTransform
 * at their defaults.
 */
using UnityEngine;

public class Soldier {

	public string name;
	public float fireRate;
	public float damage;
	public float speed;
	public int level;
	public int experience;
	public int goldCost;
	public int woodCost;
	public int stoneCost;
	public int ironCost;
	public Transform soldierTransform;

    public Soldier(string name, float damage, float rate, float speed, int gold, int wood, int stone, int iron)
    {
		this.name = name;
        this.speed = speed;
        this.fireRate = rate;
        this.damage = damage;
        this.goldCost = gold;
        this.woodCost = wood;
        this.stoneCost = stone;
        this.ironCost = iron;
	}
}
