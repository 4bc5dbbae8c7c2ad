/*
 * A net projectile that flies from a tower to an enemy along a quadratic curve. It then parents to
 * the enemy's sprite and either applies a new slowing net effect or refreshes the enemy's existing
 * one. Activate sets the start point and target and shows the object. FixedUpdate advances the
 * flight on each physics step until the net is within 0.1 units, then calls AttachToTarget.
 * Deactivate hides the net, resets its progress and unparents it, so the object can be activated
 * again.
 */
using UnityEngine;

public class TowerNet : MonoBehaviour, EffectOfAbility
{
    EnemyUnit enemy;
    public bool isActive;
    /// <summary>
    /// Subtracted from the z of the curve's control point in middlePoint.
    /// </summary>
    float arcHeight                 = 180f;

    TowerManager sourceTower;

    Vector3 initPosition;
    Vector3 enemyPosition;

    /// <summary>
    /// Scales elapsed time into curve progress, so the flight parameter reaches 1 after about 1/1.5
    /// ≈ 0.67 s.
    /// </summary>
    float bulletSpeed               = 1.5f;

    public Transform spriteTransform;
    bool attached;
    float timeVal;

    /// <summary>
    /// This overload starts from the net's current position and leaves sourceTower as it was.
    /// AttachToTarget reads sourceTower.
    /// </summary>
    public void Activate(EnemyUnit targetEnemy, TowerAbilityIDs ability)
    {
        enemy               = targetEnemy;
        initPosition        = transform.position;
        enemyPosition       = targetEnemy.unitTransform.position;

        transform.position  = initPosition;

        spriteTransform.localPosition = new Vector3(0f, 0f, -GridManager.gm.GetCellByY(transform.position.y) * 2f - 14f);

        isActive            = true;
        gameObject.SetActive(true);
    }
    public void Activate(TowerManager tower, EnemyUnit targetEnemy, TowerAbilityIDs ability)
    {
        // With a null target nothing is set, and the net stays hidden and inactive.
        if (targetEnemy != null)
        {
            enemy               = targetEnemy;
            sourceTower         = tower;
            initPosition        = tower.towerTransform.position;
            // The flight reads the enemy's live position on every step, so it follows a moving
            // target.
            enemyPosition       = targetEnemy.unitTransform.position;

            transform.position  = initPosition;

            spriteTransform.localPosition = new Vector3(0f, 0f, -GridManager.gm.GetCellByY(transform.position.y) * 2f - 14f);

            isActive            = true;
            gameObject.SetActive(true);
        }
    }
    public void Activate(EffectOnUnit target)
    {

    }

    public void Deactivate()
    {
        isActive            = false;
        attached            = false;
        timeVal             = 0f;
        gameObject.SetActive(false);
        transform.parent    = null;
    }

    Vector3 GetQuadraticCoordinates(float t, Vector3 p0, Vector3 c0, Vector3 p1)
    {
        return Mathf.Pow(1 - t, 2) * p0 + 2 * t * (1 - t) * c0 + Mathf.Pow(t, 2) * p1;
    }
    Vector3 middlePoint(Vector3 a, Vector3 b)
    {
        return new Vector3((a.x + b.x) / 2f, (a.y + b.y) / 2f, (a.z + b.z) / 2f - arcHeight);
    }

    void AttachToTarget()
    {
        // For an enemy that is not yet entangled, creates a new EffectOnUnit on it. Its duration
        // and speed modifier come from the tower's NETS ability, and attachedNet links the effect
        // back to this net.
        if (!enemy.isEntangled)
        {
            GameObject effect           = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, enemy.unitTransform.position, Quaternion.identity);
            effect.transform.SetParent(enemy.unitTransform);
            EffectOnUnit effectOnUnit   = effect.GetComponent<EffectOnUnit>();
            effectOnUnit.InitEffect(enemy, sourceTower, TowerAbilityIDs.NETS);
            effectOnUnit.continuousDamage   = false;
            effectOnUnit.hasDuration        = true;
            effectOnUnit.duration           = sourceTower.abilities[TowerAbilityIDs.NETS].Duration();
            effectOnUnit.speedModifier      = sourceTower.abilities[TowerAbilityIDs.NETS].ModifierToSpeed();
            effectOnUnit.noSource           = true;
            effectOnUnit.attachedNet        = this;
            effectOnUnit.ApplyModifiers();
        }
        else
        {
            // For an enemy that is already entangled, refreshes the existing net effect and hides
            // this one. If netEffect is null, this net stays attached and active.
            if (enemy.netEffect != null)
            {
                enemy.netEffect.UpdateEffect(sourceTower, TowerAbilityIDs.NETS);
                Deactivate();
            }
        }
    }

    private void FixedUpdate()
    {
        if (isActive)
        {
            // Also covers an enemy object that Unity has destroyed, since that compares equal to
            // null.
            if (enemy == null)
            {
                Deactivate();
                return;
            }
            if (!attached)
            {
                // The net attaches once it is within 0.1 units. It then returns so it does not
                // move again that step.
                if (Vector3.Distance(transform.position, enemy.unitTransform.position) <= 0.1f)
                {
                    attached = true;
                    transform.SetParent(enemy.unitSpriteTransform);
                    AttachToTarget();
                    return;
                }

                // timeVal stops growing once it reaches 1. Lerp clamps to 1 anyway, so progress is
                // min(timeVal*1.5, 1). For example, 0.4 s gives 0.6.
                if (timeVal < 1f)
                {
                    timeVal += Time.fixedDeltaTime;
                }

                Vector3 pos                 = GetQuadraticCoordinates(Mathf.Lerp(0f, 1f, timeVal * bulletSpeed), initPosition, middlePoint(initPosition, enemy.unitTransform.position), enemy.unitTransform.position);

                // Folds the curve's z into screen y and sets z to 0. For example, (2, 5, -4)
                // becomes (2, 7, 0), so the arc shows as a rise on screen.
                transform.position          = new Vector3(pos.x, pos.y - pos.z / 2f);
                spriteTransform.localPosition = new Vector3(0f, 0f, -GridManager.gm.GetCellByY(transform.position.y) * 2f - 14f);
            }
        }
    }
}
