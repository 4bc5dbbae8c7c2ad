/*
 * Gives a medic enemy a crossbow that heals allies with one dedicated healing bolt and shoots
 * enemies with pooled bolts. Start creates the healing bolt and three damage bolts. GetBolt hands
 * out an inactive bolt or grows the pool, and OnDestroy destroys the pooled damage bolts. The
 * healing amount and the damage and effect values come from the first entry in
 * onAlliesInRangeAbilities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Medic : MonoBehaviour
{
	public EnemyUnit unit;

	public GameObject healingBoltPrefab;

	public GameObject boltPrefab;

	public Transform abilityCollider;

	public Transform rangeCollider;

	public MedicBolt healingBolt;

	public List<MedicBolt> bolts;

	/// <summary>
	/// Both colliders share one offset per facing, 39 units out, rotated by 0, 90, 180 or -90
	/// degrees; other directions leave them unchanged.
	/// </summary>
	public void RotateCollider(int direction)
	{
		switch (direction)
		{
		case 0:
			this.abilityCollider.localPosition = new Vector3(39f, 6f, 0f);
			this.abilityCollider.localEulerAngles = new Vector3(0f, 0f, 0f);
			this.rangeCollider.localPosition = new Vector3(39f, 6f, 0f);
			this.rangeCollider.localEulerAngles = new Vector3(0f, 0f, 0f);
			return;
		case 2:
			this.abilityCollider.localPosition = new Vector3(0f, 39f, 0f);
			this.abilityCollider.localEulerAngles = new Vector3(0f, 0f, 90f);
			this.rangeCollider.localPosition = new Vector3(0f, 39f, 0f);
			this.rangeCollider.localEulerAngles = new Vector3(0f, 0f, 90f);
			return;
		case 4:
			this.abilityCollider.localPosition = new Vector3(-39f, 6f, 0f);
			this.abilityCollider.localEulerAngles = new Vector3(0f, 0f, 180f);
			this.rangeCollider.localPosition = new Vector3(-39f, 6f, 0f);
			this.rangeCollider.localEulerAngles = new Vector3(0f, 0f, 180f);
			return;
		case 6:
			break;
		default:
			return;
		}
		this.abilityCollider.localPosition = new Vector3(0f, -39f, 0f);
		this.abilityCollider.localEulerAngles = new Vector3(0f, 0f, -90f);
		this.rangeCollider.localPosition = new Vector3(0f, -39f, 0f);
		this.rangeCollider.localEulerAngles = new Vector3(0f, 0f, -90f);
	}

	private void Start()
	{
		// Bolts are spawned without a parent, so they are not destroyed along with the medic's own
		// hierarchy; OnDestroy removes the pooled ones.
		this.healingBolt = UnityEngine.Object.Instantiate<GameObject>(this.healingBoltPrefab).GetComponent<MedicBolt>();
		this.bolts = new List<MedicBolt>();
		this.bolts.Add(UnityEngine.Object.Instantiate<GameObject>(this.boltPrefab).GetComponent<MedicBolt>());
		this.bolts.Add(UnityEngine.Object.Instantiate<GameObject>(this.boltPrefab).GetComponent<MedicBolt>());
		this.bolts.Add(UnityEngine.Object.Instantiate<GameObject>(this.boltPrefab).GetComponent<MedicBolt>());
	}

	private void OnDestroy()
	{
		foreach (MedicBolt medicBolt in this.bolts)
		{
			if (medicBolt != null)
			{
				UnityEngine.Object.DestroyImmediate(medicBolt.gameObject);
			}
		}
	}

	/// <summary>
	/// Does a linear search for the first inactive bolt. When all bolts are busy, a new one is
	/// created and kept, so the pool only grows, e.g. a fourth shot while three bolts are in flight
	/// makes a fourth bolt.
	/// </summary>
	public MedicBolt GetBolt()
	{
		for (int i = 0; i < this.bolts.Count; i++)
		{
			if (!this.bolts[i].isActive)
			{
				return this.bolts[i];
			}
		}
		MedicBolt component = UnityEngine.Object.Instantiate<GameObject>(this.boltPrefab).GetComponent<MedicBolt>();
		this.bolts.Add(component);
		return component;
	}

	public void ShootHealingBolt(EnemyUnit target)
	{
		AudioController.Play("CrossbowShot", this.unit.unitTransform);
		// Every heal reuses the same healing bolt rather than drawing one from the pool.
		this.healingBolt.Init(this.unit, target, this.unit.unitTransform.position, this.unit.onAlliesInRangeAbilities[0].healingAmount);
	}

	public void Shoot(SoldierManager target)
	{
		MedicBolt bolt = this.GetBolt();
		AudioController.Play("CrossbowShot", this.unit.unitTransform);
		// Soldier and builder shots also pass the ability's damage and effect duration; the tower
		// and balloon shots below pass only the base damage.
		bolt.Init(this.unit, target, this.unit.unitTransform.position, this.unit.GetDamage(), 0, this.unit.onAlliesInRangeAbilities[0].damage, this.unit.onAlliesInRangeAbilities[0].effectDuration);
	}

	public void Shoot(Builder target)
	{
		MedicBolt bolt = this.GetBolt();
		AudioController.Play("CrossbowShot", this.unit.unitTransform);
		bolt.Init(this.unit, target, this.unit.unitTransform.position, this.unit.GetDamage(), 0, this.unit.onAlliesInRangeAbilities[0].damage, this.unit.onAlliesInRangeAbilities[0].effectDuration);
	}

	public void Shoot(TowerManager target)
	{
		MedicBolt bolt = this.GetBolt();
		AudioController.Play("CrossbowShot", this.unit.unitTransform);
		bolt.Init(this.unit, target, this.unit.unitTransform.position, this.unit.GetDamage(), 0);
	}

	public void Shoot(BombardierManager target)
	{
		MedicBolt bolt = this.GetBolt();
		AudioController.Play("CrossbowShot", this.unit.unitTransform);
		bolt.Init(this.unit, target, this.unit.unitTransform.position, this.unit.GetDamage(), 0);
	}
}
