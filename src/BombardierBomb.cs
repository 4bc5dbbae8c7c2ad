/*
 * Drops a bomb from 80 units above a start point toward a target, then deals area damage and
 * removes itself. Init or InstantExplosion places the bomb, and DropBomb sets its target.
 * FixedUpdate moves it until it is within 0.5 and then triggers Explode once. Explode shows the
 * blast, plays the sound, enables the damage collider and schedules destruction after 0.2 seconds.
 * While that collider is active, the trigger callbacks fill enemyTargets, and DamageAllTargets
 * damages that list after 0.1 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BombardierBomb : MonoBehaviour
{

    public BombardierManager bombardier;
    public GameObject colliderArea;
    public Transform spriteTransform;
    public Vector3 bombTarget;
    public List<EnemyUnit> enemyTargets;
    public bool exploded;

    public void Init(BombardierManager bombardier)
    {
        this.bombardier = bombardier;
        transform.position = bombardier.transform.position + new Vector3(0, 80f, 0);
    }

    public void InstantExplosion(BombardierManager bombardier, Vector3 position)
    {
        this.bombardier = bombardier;
        transform.position = position + new Vector3(0, 80f, 0);
    }

    public void DropBomb(Vector3 target)
    {
        bombTarget = target;
    }

    public void Explode()
    {
        VFX bombExp = VFXManager._manager.GetE1Explosion();
        bombExp.SetVFX(spriteTransform.position);
        bombExp.Activate();
        AudioObject getAudio = AudioController.Play("SapperBomb", bombExp.transform);
        if (getAudio != null)
        {
            // Keeps the sound at the sprite's depth while taking x and y from the explosion.
            getAudio.transform.position = new Vector3(getAudio.transform.position.x, getAudio.transform.position.y, spriteTransform.position.z);
        }
        colliderArea.gameObject.SetActive(true);
        spriteTransform.gameObject.SetActive(false);
        Destroy (gameObject, 0.2f);
        StartCoroutine(DamageAllTargets());
    }

    public IEnumerator DamageAllTargets()
    {
        // The wait lets the newly enabled collider report the enemies it overlaps, and it ends
        // before the 0.2-second Destroy.
        yield return new WaitForSeconds(0.1f);
        foreach (EnemyUnit target in enemyTargets)
        {
            // An entry compares equal to null once its unit's object has been destroyed.
            if (target != null)
            {
                if (!target.isDead)
                {
                    bool killed = target.DealDamage(bombardier.GetBombDamage(), 0, bombardier.bombPenetration);
                    if (!killed)
                    {
                        // Kill credit and removal from the bombardier's arrow and bomb targets
                        // happen only while a tower owns the bombardier.
                        if (bombardier.ownerTower != null)
                        {
                            bombardier.ownerTower.AddKill();
                            bombardier.ownerTower.AddArtilleryKill();
                            bombardier.ownerTower.GetExperience(target.GetExperience());
                            bombardier.RemoveTargetFromArrows(target);
                            bombardier.RemoveTargetFromBombs(target);
                        }
                    }
                }
            }
        }
    }

    void FixedUpdate()
    {
        if (!exploded)
        {
            if (Vector3.Distance (transform.position, bombTarget) >= 0.5f)
                {
                    // Moves 60 units per second, which is 1.2 units per step when fixedDeltaTime
                    // is 0.02.
                    transform.position = Vector3.MoveTowards(transform.position, bombTarget, Time.fixedDeltaTime*60);
                    spriteTransform.localPosition = new Vector3(0,0,-GridManager.gm.GetCellByY(transform.position.y) * 2 - 4);
                    // Shrinks the sprite by 1% per step, so after 50 steps it is about 0.61 of its
                    // starting size.
                    spriteTransform.localScale = spriteTransform.localScale*0.99f;
                }
            else
            {
                Explode();
                // Set after Explode so the explosion runs only once.
                exploded = true;
            }
        }
    }

    void OnTriggerEnter(Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "UnderwaterEnemy" || collider.gameObject.tag == "WaterEnemy")
        {
            // The EnemyUnit is read from the collider's parent, and flying enemies are never added
            // to the list.
            enemyTargets.Add(collider.transform.parent.GetComponent<EnemyUnit>());
        }
    }

    void OnTriggerExit(Collider collider)
    {
        if (collider.gameObject.tag == "Enemy" || collider.gameObject.tag == "UnderwaterEnemy" || collider.gameObject.tag == "WaterEnemy")
        {
            enemyTargets.Remove(collider.transform.parent.GetComponent<EnemyUnit>());
        }     
    }

}
