/*
 * Runs a reusable bomb dropped by a Zeppelin. DropBomb resets and shows it at the drop point;
 * FixedUpdate moves it toward bombTarget until within 0.5 units, then Explode plays the effect and
 * sound and enables the damage area for 0.5 seconds before Deactivate hides it for reuse.
 */
using UnityEngine;
using System.Collections;

public class ZeppelinBomb : MonoBehaviour 
{
	public Zeppelin zeppelin;
	public GameObject colliderArea;
	public Transform spriteTransform;
	public Vector3 bombTarget;
	public bool isActive;
	public bool exploded;

	public void Init(Zeppelin zeppelin)
	{
		this.zeppelin = zeppelin;
		transform.position = zeppelin.transform.position;
	}

	public void DropBomb(Vector3 dropPoint, Vector3 target)
	{
		exploded = false;
		transform.position = dropPoint;
		bombTarget = target;
		gameObject.SetActive(true);
		colliderArea.gameObject.SetActive(false);
		spriteTransform.gameObject.SetActive(true);
		isActive = true;
	}

	public void Explode()
	{
		VFX explosion = VFXManager._manager.GetE1Explosion();
		explosion.SetVFX(spriteTransform.position);
		explosion.Activate();
		AudioObject obj = AudioController.Play("SapperBomb", explosion.transform);
		if(obj != null)
		{
			obj.transform.position = new Vector3(obj.transform.position.x, obj.transform.position.y, spriteTransform.position.z);
		}
		transform.position = new Vector3(transform.position.x, transform.position.y, 0);
		colliderArea.gameObject.SetActive(true);
		spriteTransform.gameObject.SetActive(false);
		StartCoroutine(ActiveDamage());
	}

	public void Deactivate()
	{
		exploded = false;
		// Restores the scale of 12 that FixedUpdate shrank during the fall.
		spriteTransform.localScale = new Vector3(12, 12, 12);
		colliderArea.gameObject.SetActive(false);
		spriteTransform.gameObject.SetActive(true);
		gameObject.SetActive(false);
		isActive = false;
	}

	public IEnumerator ActiveDamage()
	{
		yield return new WaitForSeconds(0.5f);
		Deactivate();
	}

	void FixedUpdate()
	{
		if(!exploded)
		{
			if(Vector3.Distance(transform.position, bombTarget) >= 0.5f)
			{
				// Falls at 90 units per second and shrinks by 0.992 per step; after 50 steps a
				// scale of 12 is about 8.0.
				transform.position = Vector3.MoveTowards(transform.position, bombTarget, Time.fixedDeltaTime * 90.0f);
				spriteTransform.localPosition = new Vector3(0, 0, -(GridManager.gm.GetCellByY(transform.position.y) * 2) - 4);	
				spriteTransform.localScale = spriteTransform.localScale * 0.992f;
			}
			else
			{
				Explode();
				// Set after Explode so this branch runs only once per drop.
				exploded = true;
			}
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		// Each collider that enters the active area takes the zeppelin enemy's GetDamage value
		// once per entry, with damage type 1 for soldiers, builders and towers; the castle
		// collider hits the HQ instead.
		if(collider != null)
		{
			if(collider.gameObject.tag == "Defender")
			{
				SoldierManager unit = collider.gameObject.GetComponentInParent<SoldierManager>();
				if(unit != null)
				{
					unit.TakeDamage(zeppelin.baseEnemy.GetDamage(), 1);
				}
			}
			else if(collider.gameObject.tag == "Builder")
			{
				Builder unit = collider.gameObject.GetComponentInParent<Builder>();
				if(unit != null)
				{
					unit.DealDamage(zeppelin.baseEnemy.GetDamage(), 1);
				}
			}
			else if(collider.gameObject.tag == "buildingCollider")
			{
				TowerManager tower = collider.transform.parent.GetComponent<TowerManager>();
				if(tower != null)
				{
					tower.TakeDamage(zeppelin.baseEnemy.GetDamage(), 1);
				}
			}
			else if(collider.gameObject.tag == "castleCollider")
			{
				HQManager._manager.hq.HQHit(zeppelin.baseEnemy.GetDamage());
			}
		}
	}
}
