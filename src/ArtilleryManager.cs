/*
 * Aims and fires an eight-direction artillery piece that belongs to a tower. A target, either the
 * tower's current enemy or a fixed point, becomes a compass index measured from the tower's
 * centre; the piece then turns the shorter way through animator triggers and shoots once
 * facingDirection matches. An integer state (0 ready, 1 rotating, 2 shooting, 3 reloading) gates
 * the work: CheckArtilleryState acts only in the ready and rotating states, and the Rotate, Shoot
 * and Reload methods move it out of ready. InitArtillery must run first, since it stores the tower
 * and creates the ID set that fixed-target mode uses to pick enemies.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArtilleryManager : MonoBehaviour
{
    //Animator
    public Animator artilleryAnimator;

    //Sprite
    public SpriteRenderer artillerySprite;

    //Reference to tower
    public TowerManager tower;

    //Direction
    public GameObject thisArtillery;
    /// <summary>
    /// Indices grow counterclockwise in 45-degree steps, so adding one turns the piece 45 degrees
    /// counterclockwise; the shorter-turn choice in the rotation code depends on this order.
    /// </summary>
    public int facingDirection; //0-7 E NE N NW W SW S SE
    public int targetDirection; //0-7 E NE N NW W SW S SE

    //Position
    public Vector3 artilleryPosition;

    //Target the one follows
    public int lockedTargetID;
    /// <summary>
    /// World point the current shot is aimed at: Shoot sets it to the enemy's position and
    /// FireCurrentFacingDirection to a point on the range edge, while StopAction resets it to zero
    /// and lockedTargetID to -1.
    /// </summary>
    public Vector3 lockedVector;

    //Target stats
    public GameObject targetEnemy;
    /// <summary>
    /// Once set, this enemy keeps being acted on even if the tower's own target changes; in this
    /// class only RemoveTargetToFixedPoint clears it.
    /// </summary>
    public EnemyUnit targetEnemyScript;

    //Flags
    //Moke animator effect
    public ParticleSystem smokePuff;
    //Rotation animator flag
    public bool rotating;
    public bool clockWise;
    //Reload animator flag
    public bool reloading;
    //Shooting animator flag
    public bool shooting;
    //Biocannon state flag
    public bool fixedTargetMode;
    public bool hasReachedFixedTarget;
    public Vector3 fixedTarget;
    //Items collider which are in fixed area
    public HashSet<int> targetsInFixedArea;

    //State - Performing tasks
    public int state;
    //0 - Nothing is going on
    //1 - Is rotating
    //2 - Is shooting
    //3 - Is reloading
    public static class TowerState { public const int Ready = 0; }

    
    /// <summary>
    /// Must run before CheckArtilleryState or the fixed-area methods, because it stores the tower
    /// they read and creates targetsInFixedArea; the piece starts facing index 0 with fixed-target
    /// mode off.
    /// </summary>
    public void InitArtillery(TowerManager tower)
    {
        //Facing direction
        facingDirection = 0;
        //Position
        artilleryPosition = tower.towerCenter;
        //Flags
        fixedTargetMode = false;
        state = TowerState.Ready;
        rotating = reloading = shooting = false;

        lockedTargetID = -1;
        lockedVector = Vector3.zero;

        this.tower = tower;
        targetsInFixedArea = new HashSet<int>();
    }

    public void PauseArtillery (bool val)
    {
        // Pausing freezes the animator where it is and fades the sprite to 60% opacity; unpausing
        // restores both.
        if (val)
        {
            artilleryAnimator.enabled = false;
            artillerySprite.color = new Color(1f, 1f, 1f, 0.6f);
        }
        else
        {
            artilleryAnimator.enabled = true;
            artillerySprite.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    public void ToggleActiveArtillery (bool val)
    {
        if (val)
        {
            thisArtillery.SetActive(true);
        }
        else
        {
            thisArtillery.SetActive(false);
        }
    }

    //Direction to look at
    public int ReturnShootingDirection(Vector3 target)
    {
        // Measured from the tower's centre, not from artilleryPosition; a target exactly on the
        // centre gives a zero vector, Atan2(0, 0) is 0, and the result is 0.
        Vector3 shootingVector = (target - tower.towerCenter).normalized;
        float angle = Mathf.Atan2(shootingVector.y, shootingVector.x) * Mathf.Rad2Deg;

        // Each index covers a 45-degree sector centred on its direction, with the angle running
        // from -180 to 180 counterclockwise from east; a target up and to the left at (-1, 1)
        // gives 135 degrees and index 3. An angle of exactly -22.5 matches no check and falls
        // through to the final return 0.
        if (angle > -22.5f && angle <= 22.5f)
            return 0;
        if (angle > 22.5f && angle <= 67.5f)
            return 1;
        if (angle > 67.5f && angle <= 112.5f)
            return 2;
        if (angle > 112.5f && angle <= 157.5f)
            return 3;
        if (angle > 157.5f || angle <= -157.5f)
            return 4;
        if (angle < -22.5f && angle >= -67.5f)
            return 7;
        if (angle < -67.5f && angle >= -112.5f)
            return 6;
        if (angle < -112.5f && angle > -157.5f)
            return 5;

        return 0;
    }

    public void CheckArtilleryState()
    {
        switch (state)
        {
            //Nothing is going on
            //Check surrendering
            case TowerState.Ready:
                //If in fixed target mode, the artillery has to maintain its direction
                if (fixedTargetMode)
                {
                    // Until the fixed direction is reached, each ready call restarts the turn with
                    // the same shorter-way choice as ActOnTarget, which sets state to 1.
                    if (!hasReachedFixedTarget)
                    {
                        //Rotate the cannon to the direction
                        if (facingDirection - targetDirection > 0)
                        {
                            if (Mathf.Abs(facingDirection - targetDirection) > 4)
                                RotateCounterClockWise();
                            else
                                RotateClockWise();
                        }
                        else
                        {
                            if (Mathf.Abs(facingDirection - targetDirection) < 4)
                                RotateCounterClockWise();
                            else
                                RotateClockWise();
                        }
                    }

                    if (tower.targetEnemy != null)
                    {
                        if (targetEnemyScript == null)
                        {
                            // With no held target, the tower's target is taken only if its ID is
                            // in the fixed-area set, so enemies outside that area are ignored in
                            // this mode.
                            if (targetsInFixedArea.Contains(tower.targetEnemy.instanceID))
                            {
                                targetEnemyScript = tower.targetEnemy;
                                ActOnTarget(targetEnemyScript);
                            }
                        }
                        else
                        {
                            // A held target whose ID has left the set is kept but not acted on.
                            if (targetsInFixedArea.Contains(targetEnemyScript.instanceID))
                                ActOnTarget(targetEnemyScript);
                        }
                    }

                    else
                    {
                        if (!fixedTargetMode || hasReachedFixedTarget)
                            StopAction();
                    }
                }

                //If not in fixed target mode, normal target logic
                else
                {
                    if (tower.targetEnemy != null)
                    {
                        if (targetEnemyScript == null)
                        {
                            targetEnemyScript = tower.targetEnemy;
                            ActOnTarget(targetEnemyScript);
                        }
                        else
                        {
                            ActOnTarget(targetEnemyScript);
                        }
                    }
                    else
                    {
                        if (fixedTargetMode && !hasReachedFixedTarget)
                            break;

                        StopAction();
                    }
                }
                break;


            //Performing action
            //Rotating
            case 1:
                // In fixed mode the turn ends as soon as facingDirection equals targetDirection;
                // in normal mode it ends early only when the tower loses its target, otherwise
                // state stays 1 until PositionReached runs.
                if (fixedTargetMode)
                {
                    if (facingDirection == targetDirection && !hasReachedFixedTarget)
                    {
                        hasReachedFixedTarget = true;
                        state = TowerState.Ready;
                        artilleryAnimator.SetBool("rotating", false);
                    }
                }
                else if (tower.targetEnemy == null)
                {
                    state = TowerState.Ready;
                    artilleryAnimator.SetBool("rotating", false);
                }
                break;

            //Performing action
            //Shooting
            case 2:
                break;

            //Performing action
            //Reloading
            case 3:
                break;
        }
    }

    public void ActOnTarget(EnemyUnit target)
    {
        if (!MapManager.mm.surrenderToKrovans)
        {
            //Figure out where the target is
            targetDirection = ReturnShootingDirection(target.targetItem.position);

            //If we need to shoot
            if (facingDirection == targetDirection)
            {
                // Fires only while the tower is not reloading; after the shot, unless the tower is
                // locked on its target, the tower picks a target again.
                if (!tower.reloading)
                {
                    Shoot();
                    if (!tower.lockOnTarget)
                    {
                        tower.ChooseTarget();
                    }
                }
            }
            //If we need to rotate
            else
            {
                // Picks the shorter way round the eight directions. A positive difference turns
                // clockwise unless it exceeds 4, when counterclockwise through the 7-to-0 wrap is
                // shorter: facing 6, target 1 gives 5, so it turns 6, 7, 0, 1. A negative
                // difference mirrors this: facing 0, target 6 gives -6, so it turns clockwise 0,
                // 7, 6. A difference of exactly 4 or -4 turns clockwise.
                if (facingDirection - targetDirection > 0)
                {
                    if (Mathf.Abs(facingDirection - targetDirection) > 4)
                        RotateCounterClockWise();
                    else
                        RotateClockWise();
                }
                else
                {
                    if (Mathf.Abs(facingDirection - targetDirection) < 4)
                        RotateCounterClockWise();
                    else
                        RotateClockWise();
                }
            }
        }
    }

    public void FireCurrentFacingDirection()
    {
        // Computes the point straight ahead of the piece at the edge of its range. The diagonal
        // vectors are not unit length but are normalized below; a facingDirection outside 0-7
        // keeps the zero vector, so lockedVector ends at the collider's position.
        Vector3 vectorOfFacingDirection = Vector3.zero;

        switch (facingDirection)
        {
            case 0:
                vectorOfFacingDirection = new Vector3(1, 0, 0);
                break;
            case 1:
                vectorOfFacingDirection = new Vector3(1, 1, 0);
                break;
            case 2:
                vectorOfFacingDirection = new Vector3(0, 1, 0);
                break;
            case 3:
                vectorOfFacingDirection = new Vector3(-1, 1, 0);
                break;
            case 4:
                vectorOfFacingDirection = new Vector3(-1, 0, 0);
                break;
            case 5:
                vectorOfFacingDirection = new Vector3(-1, -1, 0);
                break;
            case 6:
                vectorOfFacingDirection = new Vector3(0, -1, 0);
                break;
            case 7:
                vectorOfFacingDirection = new Vector3(1, -1, 0);
                break;
        }

        float angle = Mathf.Rad2Deg * Mathf.Atan2(vectorOfFacingDirection.y, vectorOfFacingDirection.x);

        // Semi-axes of the range ellipse: rangeReference.x scales the horizontal axis and
        // rangeReference.z the vertical one, each times the modified tower range, halved; 2 × 100
        // × (1 + 0.5) / 2 gives a = 150.
        float a = MapManager.mm.rangeReference.x * tower.towerRange * (1 + tower.rangeModifier) / 2;
        float b = MapManager.mm.rangeReference.z * tower.towerRange * (1 + tower.rangeModifier) / 2;
        // At 0 degrees R = a and at 90 degrees R = b. The facing vector is normalized, so the
        // point lands R away in every direction.
        float R = (float)(a * b / Mathf.Sqrt(Mathf.Pow(a, 2) * Mathf.Pow(Mathf.Sin(angle * Mathf.Deg2Rad), 2) + Mathf.Pow(b, 2) * Mathf.Pow(Mathf.Cos(angle * Mathf.Deg2Rad), 2)));
        // With a = 200, b = 100 and facing NE (45 degrees), sin² and cos² are 0.5, so R = 20000 /
        // √25000 ≈ 126.5 units out along the diagonal from the area-of-effect collider's centre.
        lockedVector = tower.areaOfEffectColliderTransform.position + vectorOfFacingDirection.normalized * R;
    }

    public void StopAction()
    {
        // Does nothing unless a rotating, reloading or shooting flag is set; otherwise it points
        // targetDirection back at facingDirection, syncs the animator and drops the lock. state
        // itself is not changed here.
        if (rotating || reloading || shooting)
        {
            targetDirection = facingDirection;
            artilleryAnimator.SetInteger("direction", facingDirection);
            artilleryAnimator.SetInteger("targetDirection", targetDirection);
            rotating = shooting = reloading = false;
            artilleryAnimator.SetBool("rotating", false);
            lockedTargetID = -1;
            lockedVector = Vector3.zero;
        }
    }


    //Action methods
    public void RotateClockWise()
    {
        // Both Rotate methods only pass the current and wanted direction and a trigger to the
        // animator and set state to 1; facingDirection is not changed by them.
        state = 1;
        artilleryAnimator.SetInteger("direction", facingDirection);
        artilleryAnimator.SetInteger("targetDirection", targetDirection);
        clockWise = true;
        artilleryAnimator.SetTrigger("rotateCW");
    }

    public void RotateCounterClockWise()
    {
        state = 1;
        artilleryAnimator.SetInteger("direction", facingDirection);
        artilleryAnimator.SetInteger("targetDirection", targetDirection);
        clockWise = false;
        artilleryAnimator.SetTrigger("rotateCCW");
    }

    public void Reload()
    {
        // The guard stops the reload trigger firing again while already reloading; tower.reloading
        // is what ActOnTarget checks before shooting.
        if (state != 3)
        {
            state = 3;
            tower.reloading = true;
            artilleryAnimator.SetTrigger("reload");
        }
    }

    public void Shoot()
    {
        // Reads targetEnemyScript rather than ActOnTarget's argument; in this class both are the
        // same object. The aim point is the enemy's targetItem position when unitState is 6 or 1,
        // else its transform position, and state 2 blocks further shots until it is changed.
        if (state != 2 && !MapManager.mm.surrenderToKrovans)
        {
            lockedTargetID = targetEnemyScript.instanceID;
            if (targetEnemyScript.unitState == 6 || targetEnemyScript.unitState == 1)
                lockedVector = targetEnemyScript.targetItem.position;
            else
                lockedVector = targetEnemyScript.unitTransform.position;

            state = 2;
            artilleryAnimator.SetTrigger("attack");
        }
    }

    public void PositionReached()
    {
        // Ends a turn; in fixed mode the fixed point counts as reached only when the turn ended on
        // targetDirection, otherwise the ready state turns again.
        artilleryAnimator.SetInteger("direction", facingDirection);
        state = TowerState.Ready;
        artilleryAnimator.SetBool("rotating", false);

        //Keep track if the artillery has reached fixed position direction
        if (fixedTargetMode)
        {
            if (facingDirection == targetDirection)
                hasReachedFixedTarget = true;
        }
    }

    public bool TargetIsInArea(int id)
    {
        return targetsInFixedArea.Contains(id);
    }

    //Fixed fire methods
    public void SetFixedFirePoint(Vector3 target)
    {
        StopAction();
        fixedTargetMode = true;
        fixedTarget = target;

        targetDirection = ReturnShootingDirection(fixedTarget);

        if (facingDirection == targetDirection)
        {
            hasReachedFixedTarget = true;
            return;
        }

        if (facingDirection - targetDirection > 0)
        {
            if (Mathf.Abs(facingDirection - targetDirection) > 4)
                RotateCounterClockWise();
            else
                RotateClockWise();
        }

        else
        {
            if (Mathf.Abs(facingDirection - targetDirection) < 4)
                RotateCounterClockWise();
            else
                RotateClockWise();
        }
    }

    public void AddTargetToFixedPoint(EnemyUnit target)
    {
        targetsInFixedArea.Add(target.instanceID);
    }

    public void RemoveTargetToFixedPoint(EnemyUnit target)
    {
        // If the leaving enemy is the tower's current target, the tower's and this piece's target
        // references are cleared too, so the next ready call takes a fresh target; any other enemy
        // only leaves the set, and an absent ID is ignored.
        if (target == tower.targetEnemy)
        {
            StopAction();
            targetsInFixedArea.Remove(target.instanceID);
            tower.targetEnemy = null;
            targetEnemy = null;
            targetEnemyScript = null;
        }
        else
            targetsInFixedArea.Remove(target.instanceID);
    }
}
