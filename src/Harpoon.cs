/*
 * Draws a harpoon rope with Vectrosity from a tower's shooting position to a target enemy.
 * InitHarpoon stores the owner, damage and origin, and ShootHarpoon reads that origin, so
 * InitHarpoon has to run first. While isActive is set, FixedUpdate moves the rope's far end to the
 * target's current position on each physics step.
 */
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

public class Harpoon : MonoBehaviour
{
    public TowerManager tower;
    public EnemyUnit target;
    public Vector3 shootingPosition;
    public Transform harpoonTransform;
    public Transform spriteTransform;
    public Transform hookTransform;
    public Texture2D ropeTexture;

    public bool isActive;
    bool isAttached = false;
    VectorLine rope;
    Vector3 myProj;
    public Vector3 targetPosition;
    public bool targetReached = false;

    float offsetTime;
    float timeVal;
    float arcHeightInt;
    float bulletSpeed;

    int damage;

    Vector3 tempDir;

    public void InitHarpoon(TowerManager ownerTower, Vector3 shootingPosition, int damage)
    {
        tower                           = ownerTower;
        this.damage                     = damage;
        this.shootingPosition           = shootingPosition;
    }
    public void ShootHarpoon(EnemyUnit enemy)
    {
        target      = enemy;
        tempDir     = transform.position;
        timeVal     = 0;
        // Sets sprite depth from the grid row. For example, row 3 gives z = -3*2 - 14 = -20, so a
        // higher row number means a more negative z.
        spriteTransform.localPosition = new Vector3(0f, 0f, -GridManager.gm.GetCellByY(transform.position.y) * 2 - 14f);
        DrawRope(shootingPosition, enemy.unitTransform.position);
    }

    void Activate()
    {
        isActive    = true;
    }
    void Deactivate()
    {

    }
    void HideHarpoon()
    {
        
    }

    public void DrawRope(Vector3 start, Vector3 end)
    {
        // The previous line is destroyed before a new one is built, so repeated shots leave no
        // stale rope behind.
        if (rope != null)
        {
            VectorLine.Destroy(ref rope);
        }
        // Point 0 is the fixed origin and point 1 is the end that UpdateRope overwrites.
        rope = new VectorLine("Rope", new List<Vector3>(2) { start, end }, ropeTexture, 5f, LineType.Continuous);
        rope.continuousTexture = false;
        rope.layer = 0;
        rope.Draw3DAuto();
    }
    public void UpdateRope()
    {
        // Requires DrawRope to have run and target to be set. The end point sits one unit further
        // along z than the target.
        rope.points3[1] = target.unitTransform.position + new Vector3(0f, 0f, 1f);
        rope.Draw3D();
    }

    Vector3 GetQuadraticCoordinates(float t, Vector3 p0, Vector3 c0, Vector3 p1)
    {
        // A quadratic Bézier curve: t=0 returns p0, t=1 returns p1, and t=0.5 returns 0.25*p0 +
        // 0.5*c0 + 0.25*p1.
        return Mathf.Pow(1 - t, 2) * p0 + 2 * t * (1 - t) * c0 + Mathf.Pow(t, 2) * p1;
    }
    Vector3 middlePoint(Vector3 a, Vector3 b)
    {
        // The control point is the midpoint with z lowered by arcHeightInt, which bends the curve
        // along z.
        return new Vector3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f - arcHeightInt);
    }

    public void UpdateSpriteDepth()
    {
        // Uses an offset of 29 instead of 14. For example, row 3 gives -35.
        spriteTransform.localPosition = new Vector3(0f, 0f, -GridManager.gm.GetCellByY(transform.position.y) * 2 - 29f);
    }

    private void FixedUpdate()
    {
        if (isActive)
        {
            UpdateRope();
        }
    }
}
