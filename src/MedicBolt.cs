/*
 * Flies a projectile from an enemy unit toward a target that may be moving, then heals an allied
 * unit or damages a soldier, builder, tower, resource building or balloon. Each Init overload
 * places the projectile, sets one mode flag, stores the target and the transform to chase, and
 * activates the object. Deactivate clears every flag, and the next Init relies on this because it
 * sets only its own flag. While active, FixedUpdate hides the projectile if the chased transform
 * is gone or a soldier or builder target has died. Otherwise it calls Move, which steps toward the
 * target and calls Hit once within 0.5 units.
 */
using UnityEngine;

public class MedicBolt : MonoBehaviour {
    public bool isActive;
    int damage;
    int damageType;
    public Transform thisTransform, thisSpriteTransform;
    Transform enemyTransform;
    EnemyUnit sourceUnit, targetAlly;
    SoldierManager targetEnemy;
    Builder targetBuilder;
    TowerManager targetTower;
    ResourceBuildingManager targetBuilding;
    BombardierManager targetBalloon;

    public TrailRenderer trail;

    /// <summary>
    /// These are the mode flags. Hit tests healingAlly on its own, then acts on the first set flag
    /// in the order soldier, builder, tower, building, balloon.
    /// </summary>
    bool healingAlly, shootingSoldier, shootingBuilder, shootingTower, shootingBuilding, shootingBalloon;

    /// <summary>
    /// Speed is in units per second toward the target, and Move scales it by fixedDeltaTime.
    /// </summary>
    public float speed;

    int healingAmount, poisonDamage;
    float poisonDuration;

    public void Init (EnemyUnit sourceUnit, EnemyUnit targetAlly, Vector3 sourcePosition, int healingAmount) {
        thisTransform.position = sourcePosition;

        healingAlly = true;

        this.sourceUnit = sourceUnit;
        this.targetAlly = targetAlly;
        enemyTransform = targetAlly.unitTransform;

        this.healingAmount = healingAmount;

        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    /// <summary>
    /// Soldier mode also carries poison, which Hit applies as a timed effect after the direct
    /// damage.
    /// </summary>
    public void Init(EnemyUnit sourceUnit, SoldierManager targetEnemy, Vector3 sourcePosition, int damage, int damageType, int poisonDamage, float poisonDuration)
    {   
        thisTransform.position = sourcePosition;

        shootingSoldier = true;

        this.sourceUnit = sourceUnit;
        this.targetEnemy = targetEnemy;
        enemyTransform = targetEnemy.soldierTransform;

        this.damage = damage;
        this.damageType = damageType;
        this.poisonDamage = poisonDamage;
        this.poisonDuration = poisonDuration;

        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    public void Init(EnemyUnit sourceUnit, Builder targetBuilder, Vector3 sourcePosition, int damage, int damageType, int poisonDamage, float poisonDuration)
    {   
        thisTransform.position = sourcePosition;

        shootingBuilder = true;

        this.sourceUnit = sourceUnit;
        this.targetBuilder = targetBuilder;
        enemyTransform = targetBuilder.builderTransform;

        this.damage = damage;
        this.damageType = damageType;
        this.poisonDamage = poisonDamage;
        this.poisonDuration = poisonDuration;

        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    /// <summary>
    /// Tower, building and balloon modes carry only direct damage, with no poison.
    /// </summary>
    public void Init(EnemyUnit sourceUnit, TowerManager targetTower, Vector3 sourcePosition, int damage, int damageType)
    {   
        thisTransform.position = sourcePosition;

        shootingTower = true;

        this.sourceUnit = sourceUnit;
        this.targetTower = targetTower;
        enemyTransform = targetTower.towerTransform;

        this.damage = damage;
        this.damageType = damageType;
        
        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    public void Init(EnemyUnit sourceUnit, ResourceBuildingManager targetBuilding, Vector3 sourcePosition, int damage, int damageType)
    {   
        thisTransform.position = sourcePosition;

        shootingBuilding = true;

        this.sourceUnit = sourceUnit;
        this.targetBuilding = targetBuilding;
        enemyTransform = targetBuilding.wholeTransform;

        this.damage = damage;
        this.damageType = damageType;
        
        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    public void Init(EnemyUnit sourceUnit, BombardierManager targetBalloon, Vector3 sourcePosition, int damage, int damageType)
    {   
        thisTransform.position = sourcePosition;

        shootingBalloon = true;

        this.sourceUnit = sourceUnit;
        this.targetBalloon = targetBalloon;
        // The projectile chases the balloon holder's transform.
        this.enemyTransform = targetBalloon.ballonHolder.transform;

        this.damage = damage;
        this.damageType = damageType;
        
        thisTransform.gameObject.SetActive (true);
        isActive = true;
        trail.Clear();
    }

    /// <summary>
    /// Every flag is cleared because each Init sets only its own, and a leftover flag would send
    /// the next Hit to the wrong target.
    /// </summary>
    public void Deactivate () {
        isActive = false;
        healingAlly = false;
        shootingSoldier = false;
        shootingBuilder = false;
        shootingTower = false;
        shootingBuilding = false;
        shootingBalloon = false;

        gameObject.SetActive (false);
    }

    public void Move () {
          // The target's current position is read on every step, so the projectile follows a
          // moving target.
          if (Vector3.Distance (thisTransform.position, enemyTransform.position) >= 0.5f) {
              thisTransform.position = Vector3.MoveTowards (thisTransform.position, enemyTransform.position, Time.fixedDeltaTime * speed);
              // Sprite depth follows height, so at y 100 the local z is -256.
              thisSpriteTransform.localPosition = new Vector3 (0, 0, thisTransform.position.y - 356);
            }
          else {
              // FixedUpdate can deactivate the projectile and still call Move in the same step,
              // and this guard stops Hit from running after that.
              if (isActive)
              {
                Hit ();  
              }  
          }
      }

    public void Hit()
    {
        if (healingAlly)
        {
            if (!targetAlly.isDead)
            {
                // The heal amount comes from the source unit's first on-allies-in-range ability,
                // so that list must hold at least one entry.
                targetAlly.Heal(sourceUnit.onAlliesInRangeAbilities[0].healingAmount);
            }
            // Deactivating here clears every flag, so the chain below does nothing after a heal.
            Deactivate();
        }
        if (shootingSoldier)
        {
            if (!targetEnemy.isDead)
            {
                // This check runs before the damage is applied, while the soldier is still alive.
                // The source unit ends its engagement when this hit will kill the soldier.
                if (targetEnemy.HitWouldKill(damage,damageType))
                {
                    sourceUnit.InterruptEngagement();
                }
                targetEnemy.TakeDamage(damage, damageType);
                // The effect is parented to the soldier and fully configured before
                // ApplyModifiers. It is set to deal poisonDamage at damageRate 1.0 for
                // poisonDuration, with the source unit recorded as caster.
                GameObject pearlMaidenSoldierEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnSoldiersPrefab, targetEnemy.soldierTransform.position, Quaternion.identity);
                pearlMaidenSoldierEffect.transform.SetParent(targetEnemy.soldierTransform);
                EffectOnSoldiers soldierEffect = pearlMaidenSoldierEffect.GetComponent<EffectOnSoldiers>();
                soldierEffect.InitEffect(targetEnemy);
                soldierEffect.caster = sourceUnit;
                soldierEffect.hasDuration = true;
                soldierEffect.durationTimer = poisonDuration;
                soldierEffect.causingDamage = true;
                soldierEffect.damage = poisonDamage;
                soldierEffect.damageRate = 1.0f;
                Debug.Log(poisonDuration);

                GameObject getUnitPoison = Instantiate(EnemyUnitAbilitiesManager._manager.unitPoisonPrefab, targetEnemy.soldierTransform.position + new Vector3(0,7,0), Quaternion.identity);
                // The poison visual sits 7 units above and is parented to the effect, so it moves
                // with the effect and is destroyed along with it.
                getUnitPoison.transform.SetParent(pearlMaidenSoldierEffect.transform);

                soldierEffect.ApplyModifiers();

                // Hit deactivates only after damaging a live soldier, and FixedUpdate deactivates
                // the projectile when a soldier target has died.
                Deactivate();
            }
        }
        else if (shootingBuilder)
        {
            if (!targetBuilder.isDead)
            {
                if (targetBuilder.HitWouldKill(damage,damageType))
                {
                    sourceUnit.InterruptEngagement();
                }
                
                targetBuilder.DealDamage(damage, damageType);

                GameObject pearlMaidenSoldierEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnBuildersPrefab, targetBuilder.builderTransform.position, Quaternion.identity);
                pearlMaidenSoldierEffect.transform.SetParent(targetBuilder.builderTransform);
                EffectOnBuilders builderEffect = pearlMaidenSoldierEffect.GetComponent<EffectOnBuilders>();
                builderEffect.InitEffect(targetBuilder);
                builderEffect.caster = sourceUnit;
                builderEffect.hasDuration = true;
                builderEffect.causingDamage = true;
                builderEffect.durationTimer = poisonDuration;
                builderEffect.damage = poisonDamage;
                builderEffect.damageRate = 1.0f;

                // The builder's poison visual is placed from its sprite transform rather than its
                // root transform.
                GameObject getUnitPoison = Instantiate(EnemyUnitAbilitiesManager._manager.unitPoisonPrefab, targetBuilder.spriteTransform.position + new Vector3(0,7,0), Quaternion.identity);
                getUnitPoison.transform.SetParent(pearlMaidenSoldierEffect.transform);

                builderEffect.ApplyModifiers();

                Deactivate();
            }
        }
        else if (shootingTower)
        {
            targetTower.TakeDamage(damage, damageType);
            
            // A tower at 0 health or less is removed from the source unit's target list only for
            // the one unit name tested here.
            if (targetTower.GetCurrentHealth() <= 0)
            {
                if (sourceUnit.unitName == "Krovan Steam Carriage")
                {
                    sourceUnit.RemoveTargetTower(targetTower);
                }
            }
            Deactivate();
        }
        else if (shootingBalloon)
        {
            targetBalloon.TakeDamage(damage, damageType);
            Deactivate();
        }
    }

    void FixedUpdate()
    {
        if (isActive)
        {
            // For a destroyed Unity object the null comparison is also true, so a target removed
            // from the scene ends the flight.
            if (enemyTransform != null)
            {
                if (shootingSoldier)
                {
                    // If the soldier dies before the hit, the projectile deactivates. Move still
                    // runs this step, but its isActive check blocks Hit.
                    if (targetEnemy.isDead)
                    {
                        Deactivate();
                    }
                }
                else if (shootingBuilder && targetBuilder.isDead)
                {
                    Deactivate();
                }

                Move ();
            }
            else
            {
                Deactivate();
            }
        }
    }
}
