/*
 * Moves a pooled ballista bolt from its shooting position to the edge of its tower's range ellipse
 * along a quadratic curve, then hides it. InitProjectile sets the rest position and must run
 * before ReAlignBolt and ShootBolt, which aim the shot and activate the object. FixedUpdate then
 * advances the curve each physics step until the bolt is within 0.1 of targetPosition and calls
 * Deactivate. BallistaBoltCollider calls HitTarget for each enemy touched, so one bolt can damage
 * several enemies along its path.
 */
using UnityEngine;

public class BallistaBolt : MonoBehaviour
{
    public TowerManager ownerTower;

    public bool shotToFlying;

    public Transform boltTransform;

    public Transform spriteTransform;

    float arcHeightInt;

    float originalBulletSpeed;

    int originalDamage;

    Vector3 initPosition;

    Vector3 enemyPosition;

    Vector3 tempDir;

    public TrailRenderer trail;

    float offsetTime;

    float timeVal;

    int damageType;

    float modifiedSpeed;

    int modifiedDamage;

    Vector3 myProj;

    public Vector3 targetPosition;

    public bool targetReached;

    public Vector3 tempShootingPosition;

    public void InitProjectile(Vector3 shootingPosition, TowerManager sourceTower)
    {
        timeVal = 0;
        ownerTower = sourceTower;
        // initPosition is the rest spot that Deactivate returns to, while tempShootingPosition is
        // where the next shot starts.
        tempShootingPosition = initPosition = shootingPosition;
        boltTransform.position = initPosition;

        originalBulletSpeed = modifiedSpeed = 3.2f;
        arcHeightInt = 0;

        damageType = 0;

    }

    public void ReAlignBolt(Vector3 positionModifier)
    {
        // The offset is always applied to initPosition, so repeated calls replace the previous
        // offset instead of adding to it.
        tempShootingPosition = initPosition;
        tempShootingPosition += positionModifier;
        boltTransform.position = tempShootingPosition;

    }

    public void ShootBolt(Vector3 target, TowerManager tower, int damage, bool isFlying)
    {
            originalDamage = modifiedDamage = damage;
            timeVal = 0;
            originalBulletSpeed = modifiedSpeed = 3.2f;
            shotToFlying = isFlying;
            targetReached = false;
            myProj = tempShootingPosition;
            Vector3 directionVector = (target-ownerTower.artilleryManager.artilleryPosition).normalized;
            float angle = Mathf.Atan2(directionVector.y, directionVector.x);
            float radiusX = MapManager.mm.rangeReference.x*ownerTower.towerRange*(1+ownerTower.rangeModifier)/2;
            float radiusZ = MapManager.mm.rangeReference.z*ownerTower.towerRange*(1+ownerTower.rangeModifier)/2;

            // This is the polar radius of an ellipse with semi-axes radiusX and radiusZ at this
            // angle. With radiusX 4 and radiusZ 2, it gives 4 at angle 0 and 2 at 90 degrees.
            float radius = (radiusX * radiusZ) / Mathf.Sqrt (Mathf.Pow (radiusX, 2) * Mathf.Pow (Mathf.Sin (angle), 2) + Mathf.Pow (radiusZ, 2) * Mathf.Pow (Mathf.Cos (angle), 2));
            // The bolt aims past the enemy, to where that direction meets the range ellipse around
            // the tower's area-of-effect collider.
            targetPosition = ownerTower.areaOfEffectColliderTransform.position + directionVector * radius;

            spriteTransform.localPosition = new Vector3(0, 0, -GridManager.gm.GetCellByY(boltTransform.position.y) * 2 - 12);

            gameObject.SetActive(true);

            trail.Clear();
    }

    public void HitTarget(EnemyUnit target)
    {

        // A false result from DealDamage credits the owner tower with a kill, an artillery kill
        // and the unit's experience.
        bool killed = target.DealDamage(modifiedDamage, damageType, ownerTower.penetration*(1 + ownerTower.penetrationModifier));

        if (!killed)
        {
            ownerTower.AddKill();
            ownerTower.AddArtilleryKill();
            ownerTower.GetExperience(target.unitExpValue);
        }
    }

    Vector3 GetQuadraticCoordinates (float t, Vector3 p0, Vector3 c0, Vector3 p1)
    {
        return Mathf.Pow (1 - t, 2) * p0 + 2 * t * (1 - t) * c0 + Mathf.Pow (t, 2) * p1;
    }

    Vector3 middlePoint (Vector3 a, Vector3 b)
    {
        // InitProjectile sets arcHeightInt to 0, so the control point stays on the straight line
        // between the ends.
        return new Vector3 ((a.x + b.x) / 2, (a.y + b.y) / 2, (a.z + b.z) / 2 - arcHeightInt);
    }

    void FixedUpdate()
    {
        if ((Vector3.Distance(myProj, targetPosition) <= 0.1) && !targetReached)
        {
            targetReached = true;
        } 

        if (targetReached)
        {
            Deactivate();
        }

        if (!SpeedManager._sm.isPaused)
        {
            if (timeVal < 1.0f)
            {
                timeVal += Time.fixedDeltaTime;
            }

            // Lerp clamps its parameter to 0..1. With speed 3.2 the curve parameter reaches 1 when
            // timeVal hits 0.3125 seconds, and the bolt then rests on targetPosition until the
            // distance check hides it.
            myProj = GetQuadraticCoordinates(Mathf.Lerp (0f, 1f, timeVal * modifiedSpeed), tempShootingPosition, middlePoint(tempShootingPosition, targetPosition), targetPosition);
            // Projects the 3D point onto the screen plane by lowering y by half of z and dropping
            // z to 0.
            boltTransform.position = new Vector3 (myProj.x, myProj.y - myProj.z / 2);
            
            // Turns the bolt to face along its movement since the previous step, whose position is
            // held in tempDir.
            boltTransform.localRotation = Quaternion.AngleAxis(270-  Mathf.Rad2Deg * Mathf.Atan2(boltTransform.position.x -tempDir.x, boltTransform.position.y- tempDir.y), new Vector3(0f,0f,1f));
            tempDir = boltTransform.position;
            
            // Sprite depth comes from the grid cell under the bolt, so cell 3 gives a local z of
            // -18.
            spriteTransform.localPosition = new Vector3(0, 0, -GridManager.gm.GetCellByY(boltTransform.position.y) * 2 - 12);
        }  
    }

    public void Deactivate() {
        trail.Clear();
        gameObject.SetActive(false);
        boltTransform.position = initPosition;
    }
}
