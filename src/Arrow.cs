/*
 * Flies a single-target arrow along a quadratic Bézier arc to the spot its target stood on when
 * fired, then applies optional poison or fire effects, a critical-hit icon and direct damage to
 * that target. One of the Init methods sets the launch point and arc shape. ShootArrow fixes the
 * target and resets per-shot state, after which FlamingArrow or PoisonArrow may arm the shot.
 * FixedUpdate moves and rotates the arrow on each unpaused tick and resolves the hit on arrival,
 * and Deactivate hides it at its launch point so the same object can be shot again.
 */
using UnityEngine;

public class Arrow : MonoBehaviour
{
    private bool isActive;

    private Vector3 initPosition;
    private Vector3 enemyPosition;

    private Vector3 tempDir;

    public Transform spriteTransform;
    public Transform arrowTransform;

    private Transform enemy;
    private EnemyUnit targetEnemyScript;
    private TowerManager sourceTower;

    public bool fromHQ;

    private SpriteRenderer enemySprite;

    public TrailRenderer arrowTrail;

    private int damage;
    private int penetration;
    private int damageType;

    public SpriteRenderer arrowSprite;

    public float arcHeightInt;
    public float bulletSpeed;

    private float timeVal;

    /// <summary>
    /// ShootArrow clears both flags, so FlamingArrow and PoisonArrow only take effect when called
    /// after it.
    /// </summary>
    private bool poisoned;
    private bool flaming;

    private Vector3 maxSize;
    private Vector3 minSize;
    private Vector3 currSize;
    private float sizeIncr;

    private Vector3 myProj;

    public bool isCritical;
    public bool isHunter;

    /// <summary>
    /// Shared by both effect kinds: if one arrow is armed with both, the last arming call sets the
    /// damage and duration used for each effect.
    /// </summary>
    private int damagePerSecond;
    private float duration;

    public void FlamingArrow ( int fireDamage, float duration)
    {
        flaming = true;
        damagePerSecond = fireDamage;
        this.duration = duration;

        arrowTrail.material = TowerAbilitiesManager._manager.flameTrail;
    }

    public void PoisonArrow ( int fireDamage, float duration)
    {
        poisoned = true;
        damagePerSecond = fireDamage;
        this.duration = duration;

        arrowTrail.material = TowerAbilitiesManager._manager.poisonTrail;
    }

    public void InitArrow ( TowerManager sourceTower)
    {
        // The launch point stays at the origin until DynamicShootingPosition supplies one, which
        // must happen before ShootArrow copies it into the flight state.
        InitArrow ( Vector3.zero, sourceTower);
    }

    public void InitArrow ( Vector3 shootingPosition,
                            TowerManager sourceTower)
    {
        fromHQ = false;
        this.sourceTower = sourceTower;

        initPosition = shootingPosition;
        arrowTransform.position = initPosition;

        // The base arc of 120 is adjusted per tower. Crossbow gives 40 with speed 4, so its flight
        // ends after 0.25 s, while any Artillery tower gives 170 with speed 2 and ends after 0.5
        // s. A tower name not listed keeps whatever bulletSpeed the field already holds.
        arcHeightInt = 120f;
        damageType = 0;

        if ( sourceTower.category == "Artillery")
        {
            arcHeightInt += 50f;
            bulletSpeed = 2f;
        }
        else
        {
            switch (sourceTower.towerName)
            {
                case "Guards":
                    bulletSpeed = 2.8f;
                    break;
                case "Composite Bow":
                    arcHeightInt += 40f;
                    bulletSpeed = 2.5f;
                    break;
                case "Crossbow":
                    arcHeightInt -= 80f;
                    bulletSpeed = 4f;
                    break;
                case "Repeating Crossbow":
                    arcHeightInt -= 100f;
                    bulletSpeed = 4.5f;
                    break;
                case "Sniper":
                    arcHeightInt -= 100f;
                    bulletSpeed = 5f;
                    break;
                case "Rangers":
                    bulletSpeed = 3f;
                    break;
                case "Bombardier":
                    arcHeightInt += 40f;
                    bulletSpeed = 2.5f;
                    break;
            }
        }
    }

    public void InitHQArrow ( Vector3 shootingPosition)
    {
        // Marks the shot as coming from the HQ and uses a fixed arc of 120 at speed 2.8; no source
        // tower is assigned here.
        fromHQ = true;

        initPosition = shootingPosition;
        arrowTransform.position = initPosition;

        arcHeightInt = 120f;
        bulletSpeed = 2.8f;
    }

    public void ShootArrow (    EnemyUnit targetScript,
                                int damage, 
                                int penetration)
    {
        // The target's position is sampled once: the arrow flies to this fixed point, and the hit
        // lands on the target object wherever it is by then.
        enemyPosition = targetScript.targetItem.position;
        targetEnemyScript = targetScript;

        // Seeds the previous position used for rotation, so the first tick's heading is measured
        // from the launch point.
        tempDir = arrowTransform.position;

        timeVal = 0f;
        myProj = initPosition;

        spriteTransform = arrowSprite.transform;
        spriteTransform.localPosition = new Vector3 (   0f,
                                                        0f,
                                                        - GridManager.gm.GetCellByY ( arrowTransform.position.y) * 2f - 14f);

        this.damage = damage;
        targetEnemyScript = targetScript;
        this.penetration = penetration;

        enemySprite = targetScript.unitSpriteRenderer;

        poisoned = false;
        flaming = false;
        isActive = true;

        gameObject.SetActive ( true);
    }

    public void DynamicShootingPosition ( Vector3 newPosition)
    {
        // This also moves the curve's start during flight, since FixedUpdate reads initPosition on
        // every tick.
        initPosition = newPosition;
        arrowTransform.position = initPosition;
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

    private Vector3 middlePoint ( Vector3 a, Vector3 b)
    {
        return new Vector3 ( (a.x + b.x) / 2, (a.y + b.y) / 2, (a.z + b.z) / 2 - arcHeightInt);
    }

    void FixedUpdate ( )
    {
        if ( isActive)
        {
            // Unity's overloaded equality treats a destroyed target as null, so an arrow whose
            // enemy was removed mid-flight vanishes without effects or damage.
            if ( targetEnemyScript == null)
            {
                Deactivate ( );
            }
            else
            {
                // myProj equals enemyPosition exactly once the clamped t reaches 1, so this passes
                // on the tick after the flight ends.
                if ( Vector3.Distance ( myProj, enemyPosition) <= 0.1f)
                {
                    if ( poisoned)
                    {   
                        // The three listed unit names are never poisoned; every other unit can be.
                        if ( targetEnemyScript.unitName != "Krovan Steam Carriage" &&
                            targetEnemyScript.unitName != "Krovan Zeppeling" &&
                            targetEnemyScript.unitName != "Krovan Paddle Boat")
                        {
                            // One poison effect per unit: a new EffectOnUnit is parented to the
                            // unit only when it is not already poisoned; otherwise the existing
                            // effect, if the unit holds one, is refreshed with this tower and
                            // ability.
                            if ( !targetEnemyScript.isPoisoned)
                            {
                                GameObject effect = Instantiate (   EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab,
                                                                    targetEnemyScript.unitTransform.position,
                                                                    Quaternion.identity);

                                effect.transform.SetParent ( targetEnemyScript.unitTransform);

                                EffectOnUnit effectOnUnitScript = effect.GetComponent <EffectOnUnit> ( );

                                effectOnUnitScript.InitEffect ( targetEnemyScript,
                                                                sourceTower,
                                                                TowerAbilityIDs.POISON_ARROW);

                                // Fields are filled after InitEffect and before ApplyModifiers;
                                // the flaming branch below follows the same order with damage type
                                // 1 instead of 3.
                                effectOnUnitScript.continuousDamage = true;
                                effectOnUnitScript.damage = damagePerSecond;
                                effectOnUnitScript.hasDuration = true;
                                effectOnUnitScript.duration = duration;
                                effectOnUnitScript.damageType = 3;
                                effectOnUnitScript.noSource = true;

                                effectOnUnitScript.ApplyModifiers ( );
                            }
                            else
                            {
                                if ( targetEnemyScript.poisonedEffect != null)
                                    targetEnemyScript.poisonedEffect.UpdateEffect ( sourceTower,
                                                                                    TowerAbilityIDs.POISON_ARROW);
                            }
                        }
                    }

                    if ( flaming)
                    {
                        if ( !targetEnemyScript.isBurning)
                        {
                            GameObject effect = Instantiate (   EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab,
                                                                targetEnemyScript.unitTransform.position,
                                                                Quaternion.identity);

                            effect.transform.SetParent ( targetEnemyScript.unitTransform);

                            EffectOnUnit effectOnUnitScript = effect.GetComponent <EffectOnUnit> ( );

                            effectOnUnitScript.InitEffect ( targetEnemyScript,
                                                            sourceTower,
                                                            TowerAbilityIDs.FLAMING_ARROW);

                            effectOnUnitScript.continuousDamage = true;
                            effectOnUnitScript.damage = damagePerSecond;
                            effectOnUnitScript.hasDuration = true;
                            effectOnUnitScript.duration = duration;
                            effectOnUnitScript.damageType = 1;
                            effectOnUnitScript.noSource = true;

                            effectOnUnitScript.ApplyModifiers ( );
                        }
                        else
                        {
                            if ( targetEnemyScript.burningEffect != null)
                                targetEnemyScript.burningEffect.UpdateEffect ( sourceTower,
                                                                                TowerAbilityIDs.FLAMING_ARROW);
                        }
                    }

                    if ( isCritical)
                    {
                        // The icon is placed 1 unit lower in z than the enemy sprite's world
                        // position.
                        sourceTower.abilities [TowerAbilityIDs.CRITICAL_HIT].ShowCriticalHitIcon ( new Vector3 ( targetEnemyScript.unitSpriteTransform.position.x,
                                                                                                                targetEnemyScript.unitSpriteTransform.position.y,
                                                                                                                targetEnemyScript.unitSpriteTransform.position.z - 1f));
                    }

                    // Deactivate only changes the arrow itself, so the target reference is still
                    // usable for the damage step below.
                    Deactivate ( );
                
                    if (!targetEnemyScript.isDead)
                    {
                        // A false return from DealDamage is handled as a kill: the tower gains a
                        // kill and the enemy's experience, drops the enemy from its range list and
                        // clears its current target. Without a source tower the damage still
                        // lands, but nothing is credited.
                        if ( !targetEnemyScript.DealDamage ( damage, damageType, penetration))
                        {
                            if ( sourceTower != null)
                            {
                                sourceTower.AddKill ( );

                                sourceTower.GetExperience ( targetEnemyScript.GetExperience ( ));
                                sourceTower.RemoveEnemyInRange ( targetEnemyScript);
                                sourceTower.targetEnemy = null;

                                sourceTower.enemiesInRange.TrimExcess ( );
                            }
                        }
                    }
                }
                else
                {
                    if ( !SpeedManager._sm.isPaused)
                    {
                        if ( timeVal < 1f)
                            timeVal += Time.fixedDeltaTime;

                        // Lerp clamps t to 0..1. The curve runs from initPosition through a
                        // control point raised by arcHeightInt to enemyPosition, and z is folded
                        // into screen y as y - z/2.
                        myProj  = GetQuadraticCoordinates ( Mathf.Lerp ( 0f, 1f, timeVal * bulletSpeed),
                                                        initPosition,
                                                        middlePoint ( initPosition, enemyPosition),
                                                        enemyPosition);

                        arrowTransform.position = new Vector3 ( myProj.x, myProj.y - myProj.z / 2);
                        // Heading runs from the previous position to the current one. Atan2(dx,
                        // dy) measures from +y, so moving right (dx > 0, dy 0) gives 270 - 90 =
                        // 180 degrees, and moving straight up gives 270.
                        arrowTransform.localRotation = Quaternion.AngleAxis ( 270 - Mathf.Rad2Deg * Mathf.Atan2 ( arrowTransform.position.x - tempDir.x, arrowTransform.position.y - tempDir.y), new Vector3 ( 0, 0, 1));
                        tempDir = arrowTransform.position;
                        // Row-based depth as in ShootArrow; row 10 gives z -34.
                        spriteTransform.localPosition = new Vector3 (   0f,
                                                                        0f,
                                                                        - GridManager.gm.GetCellByY ( arrowTransform.position.y) * 2f - 14f);
                    }
                    else
                        return;
                }
            }
        }
    }

    public void Deactivate ( )
    {
        arrowTrail.Clear ( );
        isActive = false;

        gameObject.SetActive ( false);

        // Returning to initPosition leaves the arrow at its launch point for the next ShootArrow,
        // which reads this transform to seed tempDir.
        arrowTransform.position = initPosition;
    }
}
