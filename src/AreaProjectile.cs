/*
 * Flies an area-damage shell along a quadratic Bézier arc from a launch point to a fixed ground
 * target, and on arrival spawns a bomb object that carries the damage and area. InitProjectile
 * must run first to set the launch point and the per-type arc height and speed. Shoot then resets
 * per-shot state and activates the object. FixedUpdate advances the arc on each unpaused physics
 * tick, and an Invoke of Deactivate 0.8 s after impact hides the object and returns it to its
 * launch point for the next Shoot.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaProjectile : MonoBehaviour
{
    /// <summary>
    /// Chooses arc and speed in InitProjectile: 0 and 1 are named cases, and any other value takes
    /// the third branch.
    /// </summary>
    public int type;

    private bool isActive;

    private Vector3 initPosition;
    private Vector3 targetPosition;

    public GameObject impactEffect;
    private GameObject impact;

    public GameObject bomb;
    public Transform spriteTransform;
    public SpriteRenderer projectileSprite;

    public Transform projectileTransform;

    public List<EnemyUnit> enemiesInArea;

    private TowerManager sourceTower;

    public TrailRenderer trail;

    private int damage;
    private float areaMod;

    private bool exploding;
    private bool onImpact = false;
    private bool addingTargets = false;

    private float arcHeightInt;
    private float bulletSpeed;

    private float timeVal;
    private Vector3 myProj;

    public void InitProjectile ( Vector3 shootingPosition,
                                TowerManager sourceTower)
    {
        this.sourceTower = sourceTower;

        initPosition = shootingPosition;
        projectileTransform.position = initPosition;

        // Worked heights: type 0 gives 230, type 1 gives 10 and any other type 260; the larger the
        // value, the higher the visible arc.
        arcHeightInt = 180f;

        if ( type == 0)
        {
            arcHeightInt += 50f;
            bulletSpeed = 1.7f;
        }
        else if ( type == 1)
        {
            arcHeightInt -= 170f;
            bulletSpeed = 2.9f;
        }
        else
        {
            arcHeightInt += 80f;
            bulletSpeed = 1.3f;
        }
    }

    public void Shoot (     Vector3 target,
                            int damage,
                            float area)
    { 
        exploding = false;
        enemiesInArea = new List<EnemyUnit> ( );

        timeVal = 0f;
        myProj = initPosition;
        // Depth comes from the grid row of the current screen y and is recomputed each tick in
        // FixedUpdate, so the sprite's z follows the row it crosses; row 10 gives z -32.
        spriteTransform.localPosition = new Vector3 (   0f,
                                                        0f,
                                                        - GridManager.gm.GetCellByY ( projectileTransform.position.y) * 2 - 12f);

        targetPosition = target;
        this.damage = damage;
        areaMod = area;

        onImpact = false;
        addingTargets = false;
        isActive = true;
        projectileSprite.enabled = true;
        gameObject.SetActive ( true);
    }

    private Vector3 GetQuadraticCoordinates (   float t,
                                                Vector3 p0,
                                                Vector3 c0,
                                                Vector3 p1)
    {
        return  Mathf.Pow ( 1 - t, 2 ) * p0 +
                2 * t * (1 - t) * c0 +
                Mathf.Pow (t, 2) * p1;
    }

    /// <summary>
    /// Control point of the curve: the midpoint lowered in z by arcHeightInt. FixedUpdate maps z to
    /// screen y as y - z/2, so a negative z lifts the sprite. With both ends at z 0, the curve's z
    /// at t 0.5 is -arc/2, so a type 0 shell peaks 57.5 units above the straight line.
    /// </summary>
    private Vector3 middlePoint ( Vector3 a, Vector3 b)
    {
        return new Vector3 ( (a.x + b.x) / 2, (a.y + b.y) / 2, (a.z + b.z) / 2 - arcHeightInt);
    }

    void FixedUpdate ( )
    {
        if ( isActive)
        {
            // myProj is the curve point, not the on-screen position, so at t 1 it equals
            // targetPosition exactly and this passes on the tick after the arc ends; onImpact
            // stops a second bomb from spawning.
            if ( Vector3.Distance (myProj, targetPosition) <= 0.05f && !onImpact)
            {
                onImpact = true;
                AudioController.Play ( "Impact", transform);
                projectileSprite.enabled = false;
                addingTargets = true;


                GameObject newBomb = Instantiate (  bomb, 
                                                    transform.position, 
                                                    Quaternion.identity);

                newBomb.GetComponent<UnitBomb> ( ).Init ( sourceTower,
                                                            damage,
                                                            0,
                                                            areaMod);
                Invoke ( "Deactivate", 0.8f);
            }

            if ( ( onImpact && !addingTargets && !exploding) )
            {
                Destroy ( gameObject, 0.8f);
            }
            else
            {
                if ( !SpeedManager._sm.isPaused)
                {
                    if ( timeVal < 1f)
                        timeVal += Time.fixedDeltaTime;

                    // Lerp clamps its t to 0..1, so with speed 1.7 the shell lands once timeVal
                    // reaches about 0.59 s; every speed set here is above 1, so t reaches 1 before
                    // timeVal stops growing at 1.
                    myProj  = GetQuadraticCoordinates ( Mathf.Lerp ( 0f, 1f, timeVal * bulletSpeed),
                                                        initPosition,
                                                        middlePoint ( initPosition, targetPosition),
                                                        targetPosition);

                    projectileTransform.position = new Vector3 ( myProj.x, myProj.y - myProj.z / 2);
                    spriteTransform.localPosition = new Vector3 (   0f,
                                                                    0f,
                                                                    - GridManager.gm.GetCellByY ( projectileTransform.position.y) * 2 - 12f);
                }
                else
                    return;
            }
        }
    }

    public void Deactivate ( )
    {
        // Clears the trail so the reset to initPosition and the next flight start without the old
        // trail points.
        trail.Clear ( );
        isActive = false;
        gameObject.SetActive ( false);

        projectileTransform.position = initPosition;
    }
}
