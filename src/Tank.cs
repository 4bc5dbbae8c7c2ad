/*
 * Drives a tank enemy on top of its EnemyUnit. Each FrameLoop call advances the cannon reload and,
 * while the tank is MOVING, walks the unit and looks for targets. Targets arrive in three lists
 * (towers, builders, defenders) through AddTarget and RemoveTarget, are pruned in ShootingCheck,
 * and the shell goes to the first live entry, towers before defenders before builders. ValidTarget
 * starts a shot cycle with the SHOOTING state and the attack animation, and Shot ends it by
 * emptying the reload bar and returning to MOVING. ChangeDirection re-places the smoke, health
 * bar, colliders, shooting point and deploy point for directions 0, 2, 4 and 6, and can hold the
 * tank in TURNING until RotationOver.
 */
using System.Collections.Generic;
using UnityEngine;

public class Tank : MonoBehaviour
{
    public Animator doorAnimator;
    public EnemyUnit thisEnemy;

    /// <summary>
    /// Only its x scale changes, to show reload progress; Start records its x scale as the full
    /// width in reloadBarFullSize.
    /// </summary>
    public Transform reloadBar;
    float reloadBarFullSize;
    public Transform tankCollider;
    public BoxCollider shootingCollider;
    public Transform blackSmokeTransform;
    public ParticleSystem smokeSystem;
    /// <summary>
    /// In MOVING, FrameLoop walks and searches for targets; in SHOOTING and TURNING it only
    /// advances the reload.
    /// </summary>
    public TankState tankState;
    public BoxCollider bumperCollider;

    /// <summary>
    /// Local offsets of the black smoke for each facing; ChangeDirection picks one for direction 0,
    /// 2, 4 or 6.
    /// </summary>
    Vector3 smokeInZero = new Vector3(-1.32f, 1.14f, -6);
    Vector3 smokeInTwo = new Vector3(0, 0, -6);
    Vector3 smokeInFour = new Vector3(1.3f, 1.1f, -6);
    Vector3 smokeInSix = new Vector3(0, 2.1f, -6);

    /// <summary>
    /// Local positions for thisEnemy.barTransform for each facing, applied in ChangeDirection.
    /// </summary>
    Vector3 healthBarInZero = new Vector3(-11.6f, -1.8f, -1);
    Vector3 healthBarInTwo = new Vector3(-2.5f, 0, -1);
    Vector3 healthBarInFour = new Vector3(8, -3.5f, -1);
    Vector3 healthBarInSix = new Vector3(-2.5f, 4.5f, -1);


    /// <summary>
    /// Centre and size of the shooting trigger box for each facing: for 0 the box lies toward +x,
    /// for 4 toward -x, and the boxes for 2 and 6 have the same size turned onto the y axis.
    /// </summary>
    Vector3 shootingColliderPositionZero = new Vector3(75, 5, 0);
    Vector3 shootingColliderSizeZero = new Vector3(130, 60, 10);
    Vector3 shootingColliderPositionTwo = new Vector3(-0.6f, 87, 0);
    Vector3 shootingColliderSizeTwo = new Vector3(60, 130, 10);
    Vector3 shootingColliderPositionFour = new Vector3(-75, 5, 0);
    Vector3 shootingColliderSizeFour = new Vector3(130, 60, 10);
    Vector3 shootingColliderPositionSix = new Vector3(-0.6f, -82.1f, 0);
    Vector3 shootingColliderSizeSix = new Vector3(60, 130, 10);

    /// <summary>
    /// Bumper box for each facing: a slab 10 units thick on the axis of that facing, placed about
    /// 24 to 25 units from the centre.
    /// </summary>
    Vector3 bumperColliderPositionZero = new Vector3(24, -3, 0);
    Vector3 bumperColliderSizeZero = new Vector3(10, 30, 10);
    Vector3 bumperColliderPositionTwo = new Vector3(-0.5f, 25, 0);
    Vector3 bumperColliderSizeTwo = new Vector3(30, 10, 10);
    Vector3 bumperColliderPositionFour = new Vector3(-25, -3, 0);
    Vector3 bumperColliderSizeFour = new Vector3(10, 30, 10);
    Vector3 bumperColliderPositionSix = new Vector3(-0.5f, -25, 0);
    Vector3 bumperColliderSizeSix = new Vector3(30, 10, 10);




    /// <summary>
    /// Spawn position for shells; ChangeDirection switches it to one of shooting0, shooting2,
    /// shooting4 or shooting6.
    /// </summary>
    public Transform shootingPoint;
    public Transform shooting0;
    public Transform shooting2;
    public Transform shooting4;
    public Transform shooting6;

    /// <summary>
    /// Switched with the facing in the same way as shootingPoint, to one of deploy0, deploy2,
    /// deploy4 or deploy6.
    /// </summary>
    public Transform deployPoint;
    public Transform deploy0;
    public Transform deploy2;
    public Transform deploy4;
    public Transform deploy6;

    /// <summary>
    /// Module handle; in Unity, setting x and y through a particle module writes to the live
    /// smokeSystem.
    /// </summary>
    ParticleSystem.ForceOverLifetimeModule smokeForce;


    /// <summary>
    /// Muzzle flash effects for each facing, played by ShotMuzzleVFX.
    /// </summary>
    public ParticleSystem cm00;
    public ParticleSystem cm02;
    public ParticleSystem cm04;
    public ParticleSystem cm06;

    /// <summary>
    /// cannonReady and shooting together gate ShootingCheck: a new attack starts only when the
    /// cannon has reloaded and no shot cycle is running.
    /// </summary>
    bool	cannonReady = true;
    /// <summary>
    /// Reload length in seconds, counted down by cannonTimer.
    /// </summary>
    float	cannonReloadTime = 10.0f;
    bool	shooting = false;
    float	cannonTimer;
    /// <summary>
    /// Set by TankDoor.SetDoorOpen and SetDoorClosed; ForceCloseDoor sends the close trigger only
    /// while this is true.
    /// </summary>
    public bool	doorOpen = false;


    /// <summary>
    /// AddTarget does not check membership, so a list can hold duplicates, and List.Remove deletes
    /// only the first match.
    /// </summary>
    public List<TowerManager> towerTargets = new List<TowerManager>();
    public List<Builder> builderTargets = new List<Builder>();
    public List<SoldierManager> defenderTargets = new List<SoldierManager>();


    // Start is called before the first frame update
    void Start()
    {
        // Records the full width so that CannonReloadTimer can scale the bar to a fraction of it.
        reloadBarFullSize = reloadBar.localScale.x;
        // cannonReady already starts true, so the first attack needs no wait; this value sets the
        // length of the first reload after a shot.
        cannonTimer = cannonReloadTime;
    }

    /// <summary>
    /// No null or duplicate check here; ShootingCheck later drops null entries.
    /// </summary>
    public void AddTarget(TowerManager target) { towerTargets.Add(target); }
    public void AddTarget(Builder target) { builderTargets.Add(target); }
    public void AddTarget(SoldierManager target) { defenderTargets.Add(target); }

    public void RemoveTarget(TowerManager target) { towerTargets.Remove(target); }
    public void RemoveTarget(Builder target) { builderTargets.Remove(target); }
    public void RemoveTarget(SoldierManager target) { defenderTargets.Remove(target); }


    /// <summary>
    /// Prunes all three lists, then starts an attack through ValidTarget if the cannon is ready, no
    /// shot is running and any list has an entry.
    /// </summary>
    public void ShootingCheck()
    {
        // The loop runs backwards so that RemoveAt does not shift entries not yet visited; the ==
        // null test also catches destroyed Unity objects, because UnityEngine.Object overloads ==.
        for (int i = defenderTargets.Count - 1; i >= 0; i--)
        {
            if (defenderTargets[i] == null || defenderTargets[i].isDead)
                defenderTargets.RemoveAt(i);
        }

        for (int i = builderTargets.Count - 1; i >= 0; i--)
        {
            // A builder leaves the list when it is destroyed, dead or no longer active.
            if (builderTargets[i] == null || builderTargets[i].isDead || !builderTargets[i].isActive)
                builderTargets.RemoveAt(i);
        }

        for (int i = towerTargets.Count - 1; i >= 0; i--)
        {
            // A tower leaves the list once it is INACTIVE, even while it is being repaired.
            if (towerTargets[i] == null || towerTargets[i].towerState == TowerStates.TOWERSTATE_INACTIVE)
                towerTargets.RemoveAt(i);
        }

        // Checked in the order towers, defenders, builders; every branch starts the same attack,
        // and Shoot later picks the list that gets the shell.
        if (cannonReady && towerTargets.Count >= 1 && !shooting)
        {
            ValidTarget();
            return;
        }

        if (cannonReady && defenderTargets.Count >= 1 && !shooting)
        {
            ValidTarget();
            return;
        }

        if (cannonReady && builderTargets.Count >= 1 && !shooting)
        {
            ValidTarget();
        }
    }

    /// <summary>
    /// Width is full × (1 − remaining / total), set before the decrement. Example: with a full
    /// width of 2 and cannonTimer at 7.5 of 10, the width is 2 − 2 × 0.75 = 0.5.
    /// </summary>
    public void CannonReloadTimer()
    {
        if (!cannonReady)
        {
            reloadBar.localScale = new Vector3(reloadBarFullSize - (reloadBarFullSize * (cannonTimer / cannonReloadTime)), reloadBar.localScale.y, reloadBar.localScale.z);
            // Counts down by Time.fixedDeltaTime on each call, so the reload lasts
            // cannonReloadTime seconds only if this runs once per physics step.
            cannonTimer -= Time.fixedDeltaTime;
            // When the timer runs out, the cannon becomes ready, the timer is refilled and the bar
            // is set to full, because the last width computed was one step short.
            if (cannonTimer <= 0)
            {
                cannonReady = true;
                cannonTimer = cannonReloadTime;
                reloadBar.localScale = new Vector3(reloadBarFullSize, reloadBar.localScale.y, reloadBar.localScale.z);
            }
        }
    }

    /// <summary>
    /// Ends a TURNING phase by showing the exhaust smoke again and resuming walking;
    /// UnitActions.EndOfRotation calls it through unit.tankScript.
    /// </summary>
    public void RotationOver()
    {
        blackSmokeTransform.gameObject.SetActive(true);
        tankState = TankState.MOVING;
    }

    /// <summary>
    /// A dir that differs from thisEnemy.oldDirection puts the tank in TURNING and hides the smoke
    /// until RotationOver; the same dir keeps it MOVING.
    /// </summary>
    public void ChangeDirection(int dir)
    {
        if (thisEnemy.oldDirection != dir)
        {
            tankState = TankState.TURNING;
            blackSmokeTransform.gameObject.SetActive(false);
        }
        else
        {
            tankState = TankState.MOVING;
        }
        // Set for every dir; a value other than 0, 2, 4 or 6 still updates the state and the
        // animator but matches no case, so all placements stay as they were.
        doorAnimator.SetInteger("direction", dir);
        switch (dir)
        {
            case 0:
                blackSmokeTransform.localPosition = smokeInZero;
                thisEnemy.barTransform.localPosition = healthBarInZero;
                // Sets the exhaust drift: x = −1 here, x = +1 for 4, y = 1.5 for 2 and y = −1 for
                // 6.
                smokeForce = smokeSystem.forceOverLifetime;
                smokeForce.x = -1.0f;
                smokeForce.y = 0;
                // Runs in every facing case and does nothing unless doorOpen is true.
                ForceCloseDoor();
                // tankCollider is resized through its Transform scale, while the shooting and
                // bumper boxes are resized through BoxCollider.size.
                tankCollider.localPosition = new Vector3(-5, -12, 0);
                tankCollider.localScale = new Vector3(30, 20, 1);

                shootingCollider.transform.localPosition = shootingColliderPositionZero;
                shootingCollider.size = shootingColliderSizeZero;
                // Later calls to Shoot spawn their shells at this point.
                shootingPoint = shooting0;
                deployPoint = deploy0;
                bumperCollider.transform.localPosition = bumperColliderPositionZero;
                bumperCollider.size = bumperColliderSizeZero;

                break;
            case 2:
                blackSmokeTransform.localPosition = smokeInTwo;
                thisEnemy.barTransform.localPosition = healthBarInTwo;
                smokeForce = smokeSystem.forceOverLifetime;
                smokeForce.x = 0;
                smokeForce.y = 1.5f;
                ForceCloseDoor();
                tankCollider.localPosition = new Vector3(0, -30, 0);
                tankCollider.localScale = new Vector3(15, 30, 1);

                shootingCollider.transform.localPosition = shootingColliderPositionTwo;
                shootingCollider.size = shootingColliderSizeTwo;
                shootingPoint = shooting2;
                deployPoint = deploy2;
                bumperCollider.transform.localPosition = bumperColliderPositionTwo;
                bumperCollider.size = bumperColliderSizeTwo;
                break;
            case 4:
                blackSmokeTransform.localPosition = smokeInFour;
                thisEnemy.barTransform.localPosition = healthBarInFour;
                smokeForce = smokeSystem.forceOverLifetime;
                smokeForce.x = 1.0f;
                smokeForce.y = 0;
                ForceCloseDoor();
                tankCollider.localPosition = new Vector3(8, -15, 0);
                tankCollider.localScale = new Vector3(30, 20, 1);

                shootingCollider.transform.localPosition = shootingColliderPositionFour;
                shootingCollider.size = shootingColliderSizeFour;
                shootingPoint = shooting4;
                deployPoint = deploy4;
                bumperCollider.transform.localPosition = bumperColliderPositionFour;
                bumperCollider.size = bumperColliderSizeFour;
                break;
            case 6:
                blackSmokeTransform.localPosition = smokeInSix;
                thisEnemy.barTransform.localPosition = healthBarInSix;
                smokeForce = smokeSystem.forceOverLifetime;
                smokeForce.x = 0;
                smokeForce.y = -1.0f;
                ForceCloseDoor();
                tankCollider.localPosition = new Vector3(0, -20, 0);
                tankCollider.localScale = new Vector3(15, 35, 1);

                shootingCollider.transform.localPosition = shootingColliderPositionSix;
                shootingCollider.size = shootingColliderSizeSix;
                shootingPoint = shooting6;
                deployPoint = deploy6;
                bumperCollider.transform.localPosition = bumperColliderPositionSix;
                bumperCollider.size = bumperColliderSizeSix;
                break;
        }
    }

    /// <summary>
    /// Starts a shot cycle: shooting = true blocks further attacks from ShootingCheck, and SHOOTING
    /// stops walking in FrameLoop until Shot resets both.
    /// </summary>
    public void ValidTarget()
    {
        shooting = true;
        tankState = TankState.SHOOTING;
        thisEnemy.unitAnimator.SetTrigger("attack");
        thisEnemy.unitAnimator.SetBool("isAttacking", true);
    }

    /// <summary>
    /// Fires at the first entry of the first non-empty list, towers before defenders before
    /// builders, for twice unitDamage. If that entry is no longer a valid target, it is removed and
    /// nothing fires on this call; TrimExcess then shrinks the list's capacity.
    /// </summary>
    public void Shoot()
    {
        if (towerTargets.Count > 0)
        {
            if (towerTargets[0] != null)
            {
                // An inactive tower still draws fire while it is being repaired.
                if (towerTargets[0].towerState != TowerStates.TOWERSTATE_INACTIVE || towerTargets[0].towerBeingRepaired)
                {
                    GameObject shot = Instantiate(thisEnemy.bullet, shootingPoint.position, Quaternion.identity);
                    shot.GetComponent<UnitBullet>().Init(thisEnemy, towerTargets[0], thisEnemy.unitDamage * 2, thisEnemy.unitDamageType, thisEnemy.unitDirection);
                    ShotMuzzleVFX();
                }
                else
                {
                    towerTargets.RemoveAt(0);
                    towerTargets.TrimExcess();
                }
            }
        }
        else if(defenderTargets.Count > 0)
        {
            if (defenderTargets[0] != null)
            {
                if (!defenderTargets[0].isDead)
                {
                    GameObject shot = Instantiate(thisEnemy.bullet, shootingPoint.position, Quaternion.identity);
                    shot.GetComponent<UnitBullet>().Init(thisEnemy, defenderTargets[0], thisEnemy.unitDamage * 2, thisEnemy.unitDamageType, thisEnemy.unitDirection);
                    ShotMuzzleVFX();
                }
                else
                {
                    defenderTargets.RemoveAt(0);
                    defenderTargets.TrimExcess();
                }
            }
        }
        else if (builderTargets.Count > 0)
        {
            if (builderTargets[0] != null)
            {
                if (!builderTargets[0].isDead)
                {
                    GameObject shot = Instantiate(thisEnemy.bullet, shootingPoint.position, Quaternion.identity);
                    shot.GetComponent<UnitBullet>().Init(thisEnemy, builderTargets[0], thisEnemy.unitDamage * 2, thisEnemy.unitDamageType, thisEnemy.unitDirection);
                    ShotMuzzleVFX();
                }
                else
                {
                    builderTargets.RemoveAt(0);
                    builderTargets.TrimExcess();
                }
            }
        }
    }

    /// <summary>
    /// Ends a shot cycle: the cannon has to reload, walking resumes, the attack animation flag
    /// clears and the reload bar starts again from zero width.
    /// </summary>
    public void Shot()
    {
        cannonReady = false;
        shooting = false;
        tankState = TankState.MOVING;
        thisEnemy.unitAnimator.SetBool("isAttacking", false);
        reloadBar.localScale = new Vector3(0, reloadBar.localScale.y, reloadBar.localScale.z);
    }

    /// <summary>
    /// Plays the flash that matches thisEnemy.unitDirection; any other value plays nothing.
    /// </summary>
    public void ShotMuzzleVFX()
    {
        switch (thisEnemy.unitDirection)
        {
            case 0:
                cm00.Play();
                break;
            case 2:
                cm02.Play();
                break;
            case 4:
                cm04.Play();
                break;
            case 6:
                cm06.Play();
                break;
        }
    }

    /// <summary>
    /// Sends only the trigger; doorOpen changes later through TankDoor.
    /// </summary>
    public void OpenDoor()
    {
        doorAnimator.SetTrigger("open");
    }

    public void ForceCloseDoor()
    {
        if (doorOpen)
        {
            doorAnimator.SetTrigger("close");
        }
    }

    /// <summary>
    /// Contact damage is plain unitDamage for a builder, while a soldier takes twice unitDamage.
    /// </summary>
    public void TrampleTarget(Builder builder)
    {
        if (builder != null && !builder.isDead)
        {
            builder.DealDamage(thisEnemy.unitDamage, thisEnemy.unitDamageType);
        }
    }
    public void TrampleTarget(SoldierManager target)
    {
        if(target != null && !target.isDead)
        {
            target.TakeDamage(thisEnemy.unitDamage * 2, thisEnemy.unitDamageType);
        }
    }

    /// <summary>
    /// The reload always advances on each call, but walking and target search run only while
    /// MOVING.
    /// </summary>
    public void FrameLoop()
    {
        CannonReloadTimer();
        switch (tankState)
        {
            case TankState.MOVING:
                if(thisEnemy.queuedAbilities.Count > 0)
                {
                    thisEnemy.Walk();
                    ShootingCheck();
                    // When no ability is active, the next queued one is dequeued and its
                    // queuedAbility flag cleared; while one is active, the queue is left alone.
                    if (thisEnemy.activeAbility == null)
                    {
                        EnemyUnitAbility newActive = thisEnemy.queuedAbilities.Dequeue();
                        newActive.queuedAbility = false;
                    }
                }
                else
                {
                    thisEnemy.Walk();
                    ShootingCheck();
                }
                break;
            case TankState.SHOOTING:
                break;
            case TankState.TURNING:
                break;
        }
    }

    private void FixedUpdate()
    {
    }


    void Update()
    {
        // Pressing L starts the door opening animation, with no other conditions.
        if (Input.GetKeyDown(KeyCode.L))
        {
            OpenDoor();
        }
           
    }

    public void MisfireChange()
    {
    }
}
