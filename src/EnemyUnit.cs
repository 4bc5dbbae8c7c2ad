/*
 * Runs one enemy unit from spawn to removal. InitEnemy or SummonEnemy copies a UnitStats entry,
 * applies difficulty and battle modifiers, places the unit on a path's waypoints and raises the
 * EnemiesManager and MapManager counts. For each activated unit, FixedUpdate runs the stuck and
 * death timers and the integer state machine in FrameLoop. That state machine walks waypoints,
 * runs melee or ranged engagements, or defers to per-type helper components picked by unitName.
 * DealDamage leads to Die and the last waypoint leads to RemoveUnit; both end in Destroy, and
 * OnDestroy undoes the registrations. Stat getters add fractional modifiers to 1, and the setters
 * accumulate those modifiers.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyUnit : MonoBehaviour
{
    /// <summary>
    /// Top-level state read by FrameLoop: 0 runs Die, 1 walks (or lets a sapper act), 2 is melee
    /// combat, 3 is ranged combat, 4 does nothing and 5 hands each step to marauderScript. NewState
    /// saves the previous value on oldUnitStates so RevertState can return to it, and starting at 1
    /// means a fresh unit walks.
    /// </summary>
    public int unitState = 1;

    public string unitName;
    public float unitSpeed;
    public int unitHealth;
    public int unitDamage;
    public int unitDamageType;
    public char attackType;
    public float unitRange;
    public float unitArmor;
    public float unitMagicResistance;
    public int unitGoldValue;
    public int unitExpValue;
    /// <summary>
    /// Compared against 'S' throughout: sappers get their own walking branch, throw bombs instead
    /// of bullets, and free a working slot when destroyed.
    /// </summary>
    public char unitType; //M = melee, R = ranged, S = sappers
    public List<string> specialAbilities;

    /// <summary>
    /// Each modifier is a fraction that the matching getter adds to 1, and the Set...Modifier
    /// methods add to it, so +0.2 followed by -0.2 returns to neutral. A speed value of 0.5 makes
    /// GetSpeed return 1.5 times unitSpeed before path effects.
    /// </summary>
    public float unitSpeedModifier = 0f;
    public float unitHealthModifier = 0f;
    public float unitDamageModifier = 0f;
    public float unitRangeModifier = 0f;
    public float unitArmorModifier = 0f;
    public float unitMagicResistanceModifier = 0f;
    public float unitGoldValueModifier = 0f;
    public float unitExpValueModifier = 0f;
    public float sizeModifier = 0f;

    /// <summary>
    /// Abilities grouped by trigger. InitAbilities initialises every entry and raises the matching
    /// has... flag, so each list must be non-null before that call. In this class only
    /// onDeathOfUnitAbilities and the first onAttackAbilities entry are triggered directly.
    /// </summary>
    public List<EnemyUnitAbility> passiveAbilities;
    public List<EnemyUnitAbility> onAttackAbilities;
    public List<EnemyUnitAbility> onCooldownAbilities;
    public List<EnemyUnitAbility> onCastleHitAbilities;
    public List<EnemyUnitAbility> onDeathOfUnitAbilities;
    public List<EnemyUnitAbility> onEnemyInRangeAbilities;
    public List<EnemyUnitAbility> onAlliesInRangeAbilities;
    public List<EnemyUnitAbility> onSpecialActivationAbilities;

    /// <summary>
    /// Set to true by InitAbilities when the matching list has entries; InitAbilities does not set
    /// them back to false.
    /// </summary>
    public bool hasPassiveAbilities;
    public bool hasOnAttackAbilities;
    public bool hasOnCooldownAbilities;
    public bool hasCastleHitAbilities;
    public bool hasOnDeathOfUnitAbilities;
    public bool hasOnEnemyInRangeAbilities;
    public bool hasOnSpecialAbilities;
    public bool hasAlliesInRangeAbilities;

    /// <summary>
    /// While queuedAbilities holds entries, the walking state does not move. On each step in which
    /// activeAbility is null, FrameLoop dequeues one ability and clears its queuedAbility flag.
    /// </summary>
    public EnemyUnitAbility activeAbility;
    public Queue<EnemyUnitAbility> queuedAbilities;

    private float modDamage;
    private float modArmor;
    private float modMagicResistance;

    //the unit instance's ID, which should be different for each instantiated unit
    public int instanceID;
    public bool hasHandlerInArea;
    public bool isCharging;
    public int handlers;
    public bool infiltrating;
    /// <summary>
    /// Number of hunter areas currently covering this unit, kept by DetectUnit; unitDetected stays
    /// true until this count drops back to zero or below.
    /// </summary>
    public int huntersInAreaOf;
    public bool unitDetected;
    /// <summary>
    /// History of unitState values pushed by NewState and popped by RevertState; InitEnemy and
    /// SummonEnemy recreate it empty.
    /// </summary>
    public Stack<int> oldUnitStates;

    /// <summary>
    /// Sub-state within states 2 and 3. Value 0 waits on attackTimer in Idle, and 1 means an attack
    /// is under way and is watched by CheckIfToInterrupt. Value 2 walks to the melee position in
    /// state 2 and does nothing in state 3.
    /// </summary>
    public int unitCombatState = 0;
    public Stack<int> oldCombatStates;

    /// <summary>
    /// Stored without unitHealthModifier; GetCurrentHealth applies the modifier when read, while
    /// DealDamage and Heal change this raw value.
    /// </summary>
    public float currentHealth;

    public Sapper sapperScript;
    public Glider gliderScript;
    public Zeppelin zeppelinScript;
    public Marauder marauderScript;
    public Tank tankScript;
    public Skirmisher skirmisherScript;
    public Hussar hussarScript;
    public Medic medicScript;

    public bool isDead;

    public bool isPoisoned;
    public EffectOnUnit poisonedEffect;

    public bool isBurning;
    public EffectOnUnit burningEffect;

    public bool isOiled;
    public EffectOnUnit oiledEffect;

    public bool isEntangled;
    public EffectOnUnit netEffect;

    public Dictionary<int, EffectOnUnit> caltropsEffects = new Dictionary<int, EffectOnUnit>();
    public bool isInCaltrops;

    public bool isInSmoke;
    public EffectOnUnit smokeEffect;

    public bool isUnderCover;
    /// <summary>
    /// Cleared by UnderGround; RangedAttack and Shoot do nothing while it is false.
    /// </summary>
    public bool canShoot;

    /// <summary>
    /// While this bound unit is dead, FrameLoop fires onDeathOfUnitAbilities on every step for as
    /// long as hasOnDeathOfUnitAbilities is set.
    /// </summary>
    public EnemyUnit unitBoundTo;

    public Vector3 unitPosition;
    public Transform unitTransform;
    public Transform unitSpriteTransform;
    public SpriteRenderer unitSpriteRenderer;
    public float spriteSizes;
    public float barSizeX;
    public float barSizeY;

    public Transform colliderTransform;

    /// <summary>
    /// nextWaypointPosition is the path waypoint shifted by a random offset, except on bridge
    /// points, so units spread across the path. Reached measures against this shifted point rather
    /// than the exact waypoint.
    /// </summary>
    public Vector3 waypointPosition;
    public Vector3 nextWaypointPosition;

    public bool forester;

    /// <summary>
    /// waypoint is the index last passed and nextWaypoint is one more. PickNewWaypoint advances
    /// both together and ends the route when nextWaypoint reaches the path's waypoint count.
    /// </summary>
    public int waypoint;
    public int nextWaypoint;
    public int numberOfWaypoints;

    /// <summary>
    /// xSpeed and ySpeed split GetSpeed by the share of the remaining horizontal and vertical gap
    /// to nextWaypointPosition. That share is recorded in xPercent and yPercent, which add to 100
    /// when the gap is non-zero.
    /// </summary>
    public float currentSpeed;
    public float ySpeed;
    public float xSpeed;
    public float yPercent;
    public float xPercent;

    //the time after death at which to destroy the unit, if it hasn't been removed yet
    public float timerDeathCheck = 3f;

    //the time at which to check whether the unit has been frozen for 2 grid matches, and destroy it in that case
    public float frozenUnitTimer = 20f;

    //the speed modifier of the creature
    public float modSpeed;
    //the speed modifier applied by the path segment, should a path segment have one
    public float specModSpeed;
    //physical armor added by the path
    public float specModPhys;
    //magical resistance added by the path
    public float specModMag;

    /// <summary>
    /// totalDist is the straight-line distance to the next waypoint plus the summed path distances
    /// from that waypoint onward, so smaller values mean the unit is further along its route.
    /// </summary>
    public float totalDist;
    public float distanceFromCheckpoint;
    public float distanceFromCastle;

    /// <summary>
    /// Offset of targetItem from the unit in its facing direction, used by PositionTargetItem
    /// before any per-unit extra distance is added.
    /// </summary>
    public float targetIdemDistance = 15f;
    public int unitDirection;

    public int path;
    public int pathType;
    public int wave = 0;

    public ParticleSystem blood;
    public Animator unitAnimator;
    public float animationSpeed;

    /// <summary>
    /// Waypoint indices at which AmphibianCheckpoint switches the unit into or out of water;
    /// InitEnemy copies them from the AmphibianPathClass.
    /// </summary>
    public List<int> waterExitPoints;
    public List<int> waterEntryPoints;
    /// <summary>
    /// While true, UpdateSpriteDepthPosition draws the sprite at depth 0, and Die or RemoveUnit
    /// destroy a Diver at once instead of playing its death animation.
    /// </summary>
    public bool isUnderWater;

    public MeshCollider unitCollider;

    public MeshCollider rangeCollider;

    public Transform targetItem;
    public Transform artilleryTargetItem;
    public GameObject corpsePrefab;
    public Transform barTransform;
    public HealthBar healthBarScript;

    public float zBuffModifier;

    public SpecialSegmentsPathClass specialSegmentsPath;
    public TunnelPathClass tunnelPath;

    public Transform target;
    /// <summary>
    /// Cleared after each melee swing in AttackToIdle; CauseDamage hits a soldier only while it is
    /// false.
    /// </summary>
    public bool damageDealt;
    public GameObject bullet;
    public UnitBullet bulletScript;

    public bool hasTempleCurse;
    public bool hasRevealHidden;
    public bool hasEnhancedGoldOnDeath;
    public bool hasBlockMagic;
    public bool canHide;

    public List<TowerManager> towersInAreaOf;
    public List<BombardierManager> balloonsInAreaOf;
    public float poisonResistance;
    public float fireResistance;

    public int oldDirection;

    /// <summary>
    /// Guards RemoveWithoutDying so its counter increment and Destroy run once per instance.
    /// </summary>
    private bool beingRemoved;

    /// <summary>
    /// Added, together with a base 0.01, to the sprite's alpha on each unpaused fixed step while
    /// the unit is summoning.
    /// </summary>
    public float summoningSpeed;
    /// <summary>
    /// False during summoning; FixedUpdate runs movement, combat and timers only for activated
    /// units.
    /// </summary>
    public bool activated;
    public bool unitPaused;
    public bool attackCompleted;

    /// <summary>
    /// Results of IndexOf on the tunnel or forest entrance and exit lists; -1 means the upcoming
    /// waypoint is not a segment boundary.
    /// </summary>
    public int indexStartSpecialPath;
    public int indexEndSpecialPath;
    public bool onSpecialPathSegment;
    public bool specialSegmentStarted;
    public bool specialSegmentEnded;

    public bool unitInWave;

    /// <summary>
    /// Once deathCheckStarted is set, it starts DeathCheck's countdown. positionSaved is the
    /// reference point for FrozenSafetyCheck's 20-second movement test.
    /// </summary>
    public bool deathCheckStarted;
    public Vector3 positionSaved;

    public GameObject bonusSprite;
    public GameObject malusSprite;

    public bool summoning;

    /// <summary>
    /// Idle, CheckIfToInterrupt and Shoot each test the engagement flags in their own order and act
    /// on the first one that is set. InterruptEngagement clears the three shooting flags and every
    /// target except targetBalloon, and it leaves attackingBuilder unchanged.
    /// </summary>
    public SoldierManager targetEnemy;
    private Transform targetEnemyAttackPosition;
    public Builder targetBuilder;
    public TowerManager targetTower;
    public ResourceBuildingManager targetBuilding;
    public bool engagedInMelee;
    public bool engagedInRanged;
    /// <summary>
    /// Waiting soldier targets for ranged units. When the current target dies, Idle, CauseDamage
    /// and Shoot take the next one from here instead of ending the engagement.
    /// </summary>
    public Queue<SoldierManager> enemiesListed;
    public Builder builderTarget;
    public bool shootingBuilder;
    public bool shootingBuilding;
    public BombardierManager targetBalloon;
    public bool shootingBalloon;
    public bool attackingBuilder;

    /// <summary>
    /// Example: unitSpeed 10, unitSpeedModifier 0.2 and a forest specModSpeed of -0.5 give 10 * 0.7
    /// = 7. unitSpeed already includes the battle speed modifier applied in InitEnemy or
    /// SummonEnemy.
    /// </summary>
    public float GetSpeed()
    {
        return unitSpeed * (1+ unitSpeedModifier + specModSpeed);
    }

    /// <summary>
    /// Ceiling of the raw currentHealth scaled by unitHealthModifier; for example, 40.2 health with
    /// a +0.25 modifier reads as ceil(50.25) = 51.
    /// </summary>
    public int GetCurrentHealth()
    {
        return Mathf.CeilToInt(currentHealth * (1 + unitHealthModifier));
    }

    /// <summary>
    /// Maximum health after the health modifier, rounded up: unitHealth 100 with -0.15 gives 85.
    /// </summary>
    public int GetHealth()
    {
        return Mathf.CeilToInt(unitHealth * (1 + unitHealthModifier));
    }

    /// <summary>
    /// Clamps the raw health between 0 and GetHealth, so a negative amount can lower health but
    /// never below zero. For example, 90 health healed by 20 against a maximum of 100 ends at 100.
    /// The bar is then redrawn from the ratio of the two modified values.
    /// </summary>
    public void Heal(int amount)
    {
        currentHealth = Mathf.Clamp(currentHealth + amount , 0, GetHealth());
        healthBarScript.UpdateBar(((float)GetCurrentHealth())/((float)GetHealth()));
    }

    /// <summary>
    /// Rounded up: unitDamage 7 with +0.3 gives ceil(9.1) = 10.
    /// </summary>
    public int GetDamage()
    {
        return Mathf.CeilToInt(unitDamage * (1 + unitDamageModifier));
    }

    /// <summary>
    /// Left unrounded because UpdateRangeCollider multiplies it directly into the collider scale.
    /// </summary>
    public float GetRange()
    {
        return unitRange * (1 + unitRangeModifier);
    }

    /// <summary>
    /// Includes the path's specModPhys as well as unitArmorModifier and rounds up; HitWouldKill
    /// relies on this value. For example, armor 4 with 0.3 in total gives ceil(5.2) = 6.
    /// </summary>
    public int GetArmor()
    {
        return Mathf.CeilToInt(unitArmor * (1 + unitArmorModifier + specModPhys));
    }

    public float GetMagicResistance()
    {
        return unitMagicResistance * (1 + unitMagicResistanceModifier + specModMag);
    }

    /// <summary>
    /// Adds the map-wide MapManager.mm.goldLootModifier to the unit's own modifier before rounding
    /// up; Die then scales this result again by the battle gold modifier.
    /// </summary>
    public int GetGold()
    {
        return Mathf.CeilToInt(unitGoldValue * (1 + unitGoldValueModifier + MapManager.mm.goldLootModifier));
    }

    public int GetExperience()
    {
        return Mathf.CeilToInt(unitExpValue * (1 + unitExpValueModifier));
    }

    /// <summary>
    /// Modifiers accumulate, so callers undo an effect by passing the negated value, as
    /// AmphibianCheckpoint does with +0.25 and -0.25. UpdateSpeeds runs straight away so the x and
    /// y movement speeds follow the new total; only ModifyAnimationSpeed changes the animator
    /// speed.
    /// </summary>
    public void SetSpeedModifier(float modifier)
    {
        unitSpeedModifier += modifier;
        UpdateSpeeds();
    }
    /// <summary>
    /// Only changes the modifier; GetHealth and GetCurrentHealth apply it when read, so the stored
    /// health values stay as they are.
    /// </summary>
    public void SetHealthModifier(float modifier)
    {
        unitHealthModifier = unitHealthModifier + modifier;
    }
    public void SetDamageModifier(float modifier)
    {
        unitDamageModifier += modifier;
    }
    public void SetRangeModifier(float modifier)
    {
        // The range collider keeps its size until UpdateRangeCollider runs again.
        unitRangeModifier += modifier;
    }
    public void SetArmorModifier(float modifier)
    {
        unitArmorModifier += modifier;
    }
    public void SetMagicResistanceModifier(float modifier)
    {
        unitMagicResistanceModifier += modifier;
    }
    public void SetGoldValueModifier(float modifier)
    {
        unitGoldValueModifier += modifier;
    }

    public void SetExperienceModifier(float modifier)
    {
        unitExpValueModifier += modifier;
    }



    /// <summary>
    /// Has a visible effect only once UpdateSpriteSize is called.
    /// </summary>
    public void SetSizeModifier(float modifier)
    {
        sizeModifier = sizeModifier + modifier;
    }



    /// <summary>
    /// Resets the queue and the active ability. Then, for each trigger list that has entries, it
    /// calls InitAbility on every entry and raises the matching has... flag. InitEnemy and
    /// SummonEnemy call it last, after stats and modifiers are in place. Count is read without a
    /// null check, so every list must exist.
    /// </summary>
    public void InitAbilities()
    {
        queuedAbilities = new Queue<EnemyUnitAbility>();
        activeAbility = null;

        if(passiveAbilities.Count > 0)
        {
            foreach(EnemyUnitAbility ability in passiveAbilities)
            {
                ability.InitAbility();
            }

            hasPassiveAbilities = true;
        }


        if(onAttackAbilities.Count > 0)
        {

            foreach (EnemyUnitAbility ability in onAttackAbilities)
            {
                ability.InitAbility();
            }

            hasOnAttackAbilities = true;
        }


        if(onCooldownAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onCooldownAbilities)
            {
                ability.InitAbility();
            }

            hasOnCooldownAbilities = true;
        }


        if (onCastleHitAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onCastleHitAbilities)
            {
                ability.InitAbility();
            }

            hasCastleHitAbilities = true;
        }

        if (onDeathOfUnitAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onDeathOfUnitAbilities)
            {
                ability.InitAbility();
            }

            hasOnDeathOfUnitAbilities = true;
        }

        if (onEnemyInRangeAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onEnemyInRangeAbilities)
            {
                ability.InitAbility();
            }

            hasOnEnemyInRangeAbilities = true;
        }

        if (onSpecialActivationAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onSpecialActivationAbilities)
            {
                ability.InitAbility();
            }

            hasOnSpecialAbilities = true;
        }

        if (onAlliesInRangeAbilities.Count > 0)
        {
            foreach (EnemyUnitAbility ability in onAlliesInRangeAbilities)
            {
                ability.InitAbility();
            }

            hasAlliesInRangeAbilities = true;
        }
    }

    /// <summary>
    /// Counts hunters: true adds one and false removes one. Detection switches on with the first
    /// hunter and off only when the count is back at zero, and skirmisher infiltration is suspended
    /// and resumed on those two edges. Example: two hunters enter (count 2), one leaves (1, still
    /// detected), the second leaves (0, undetected).
    /// </summary>
    public void DetectUnit(bool value)
    {
        if (value)
        {
            huntersInAreaOf += 1;
            if (!unitDetected)
            {
                unitDetected = true;
                if (infiltrating)
                {
                    skirmisherScript.SuspendInfiltration();
                }
            }
        }
        else
        {
       
            huntersInAreaOf -= 1;
            if (unitDetected)
            {
                if(huntersInAreaOf <= 0)
                {
                    unitDetected = false;
                    if (infiltrating)
                    {
                        skirmisherScript.UnsuspendInfiltration();
                    }

                }      
            }
        }                     
    }

    /// <summary>
    /// Plays the blood particles only while the main camera's orthographic size is below 180.
    /// </summary>
    public void PlayBloodSplash()
    {
        if (CameraEffects._cameraEffects.mainCamera.orthographicSize < 180f)
        {
            blood.Play();
        }
    }

    /// <summary>
    /// Spawns a unit at the first waypoint of the given path. numberEnemiesInMap is raised before
    /// the NaN check; a rejected unit goes through RemoveWithoutDying, and its OnDestroy lowers the
    /// count again. Stats are copied from UnitStats and then scaled by difficulty. Abilities are
    /// initialised last, after tags, colliders and modifiers.
    /// </summary>
    public void InitEnemy(int path, int wave, UnitStats stats)
    {

        EnemiesManager._enemiesManager.numberEnemiesInMap += 1;
        MapManager.mm.totalEnemies += 1;

        if (float.IsNaN(unitTransform.position.x) || float.IsNaN(unitTransform.position.y) || float.IsNaN(unitTransform.position.z))
        {
            Debug.Log("Removing NaN instantiated unit");
            RemoveWithoutDying();
            return;
        }

        unitName = stats.name;

        //Assign base values from scriptable object, disregard values setup in the inspector
        unitSpeed = stats.speed * (1+BattleModifiersManager._bmm.enemiesSpeedModifier);
        unitHealth = stats.health;
        unitDamage = stats.damage;
        unitDamageType = stats.damageType;
        attackType = stats.attackType;
        unitRange = stats.range;
        unitArmor = stats.armor;
        unitMagicResistance = stats.magicResistance;
        unitGoldValue = stats.goldValue;
        unitExpValue = stats.expValue;
        unitType = stats.unitType;
        this.wave = wave;

        // Difficulty scaling multiplies the freshly copied health, damage and range, so it must
        // come after the assignments above or the copies would overwrite it.
        if (Difficulty.diff != null)
        {
            SetDiffLevel();
        }

        // unitInWave marks that this unit is counted in its wave. Each removal path checks and
        // clears it, so RemoveUnitFromWave runs once per unit.
        unitInWave = true;
        EnemiesManager._enemiesManager.AddUnitToWave(wave);        


        // Starts fully transparent; SetVisible restores alpha after 0.1 seconds.
        unitSpriteRenderer.color = new Color(1f,1f,1f,0f);

        gameObject.SetActive(true);
        this.path = path;

        pathType = EnemiesManager._enemiesManager.paths[path].type;

        unitTransform.name = unitName;
        currentSpeed = GetSpeed();
        currentHealth = GetHealth();

        // The initial facing comes from the path's first direction entry.
        unitDirection = EnemiesManager._enemiesManager.paths[path].directions[0];
        oldDirection = unitDirection;

        if (hussarScript != null)
        {
            if (oldDirection != unitDirection)
            {
                hussarScript.RestoreGallop();
            }
        }
        unitAnimator.SetInteger("Direction", unitDirection);
        animationSpeed = unitAnimator.speed;

        // Gliders and zeppelins draw through their own sprites, so direction changes go to their
        // helper scripts as well as to the shared animator.
        if (unitName == "Glider")
        {
            gliderScript.ChangeSpriteDirection(unitDirection);
        }
        else if(unitName == "Zeppelin")
        {
            zeppelinScript.ChangeSpriteDirection(unitDirection);
        }
        if (tankScript != null)
        {
            tankScript.ChangeDirection(unitDirection);
        }
        if (hussarScript != null)
        {
            hussarScript.RotateCollider(unitDirection);
        }
        if (medicScript != null)
        {
            medicScript.RotateCollider(unitDirection);
        }

        this.StartCoroutine(SetVisible());

        waypoint = 0;
        nextWaypoint = 1;
        waypointPosition = EnemiesManager._enemiesManager.paths[path].waypoints[0];
        nextWaypointPosition = EnemiesManager._enemiesManager.paths[path].waypoints[1];
        // Random.Range with int arguments excludes the maximum, so the next waypoint moves by -4
        // to 3 on each of x and y. For instance, (100, 50) can become (97, 53).
        nextWaypointPosition = new Vector3(nextWaypointPosition.x + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.y + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.z);
        numberOfWaypoints = EnemiesManager._enemiesManager.paths[path].waypoints.Count;

        // Base sprite scale captured before any size modifier; UpdateSpriteSize and the corpse
        // both use it.
        spriteSizes = unitSpriteTransform.localScale.x;
        

        // Casts the shared path object to its subtype so the tunnel or forest segment lists can be
        // read when waypoints are reached.
        if (pathType == PathsTotalManager.TUNNEL_PATH)
        {
            tunnelPath = (TunnelPathClass)EnemiesManager._enemiesManager.paths[path];
        }
        else if(pathType == PathsTotalManager.FOREST_PATH)
        {
            specialSegmentsPath = (SpecialSegmentsPathClass)EnemiesManager._enemiesManager.paths[path];
        }
        else if (pathType == PathsTotalManager.AMPH_PATH)
        {
            waterEntryPoints = ((AmphibianPathClass)EnemiesManager._enemiesManager.paths[path]).enterWaterPoints;
            waterExitPoints = ((AmphibianPathClass)EnemiesManager._enemiesManager.paths[path]).exitWaterPoints;
            // A path that starts in water puts the unit straight into its underwater setup, as
            // AmphibianCheckpoint does at an entry point. That setup is +0.25 speed, no range
            // collider, the underwater tag, and a hit collider re-enabled 0.1 seconds later.
            if(((AmphibianPathClass)EnemiesManager._enemiesManager.paths[path]).startInWater)
            {
                unitAnimator.SetBool("enteringWater", true);
                isUnderWater = true;
                SetSpeedModifier(0.25f);
                rangeCollider.gameObject.SetActive(false);
                gameObject.tag = "UnderwaterEnemy";
                unitCollider.tag = "UnderwaterEnemy";
                unitCollider.enabled = false;
                this.StartCoroutine(UpdateCollider());
            }
        }


        UpdateSpeeds();

        // Placed on the exact first waypoint, while nextWaypointPosition carries the random
        // offset.
        unitTransform.position = waypointPosition;
        PositionTargetItem();
        healthBarScript.Init();

        isDead = false;
        isPoisoned = false;

        isBurning = false;

        isOiled = false;

        isEntangled = false;

        isInSmoke = false;

        isUnderCover = false;

        canShoot = true;

        oldUnitStates = new Stack<int>();

        oldCombatStates = new Stack<int>();

        enemiesListed = new Queue<SoldierManager>();

        // UpdateRangeCollider skips the Steam Carriage, so its collider keeps the prefab size.
        if(rangeCollider != null)
        {
            UpdateRangeCollider();
        }

        activated = true;

        attackTimer = 0f;

        // Unity's instance ID is the key OnDestroy uses to remove the unit from enemiesInMap, and
        // towers compare it to recognise their current target.
        instanceID = GetInstanceID();

        if (unitType == 'S')
        {
            sapperScript.InitSapper();
        }

        if (unitName == "Glider")
        {
            gliderScript.InitGlider();
            gliderScript.spriteAnimator.SetInteger("Direction", unitDirection);
        }
        else if(unitName == "Zeppelin")
        {
            zeppelinScript.InitZeppelin();
        }
        else if (unitName == "Rabid Hound")
        {
            AudioController.Play("HoundsHowl", unitTransform.position, null);
        }

        
        // The first sighting of a unit name shows the new-unit panel once. Campaign data is used
        // when GameDataManager._gm exists, and arcade data otherwise when ArcadeManager._manager
        // exists; with neither, nothing is recorded.
        if(GameDataManager._gm != null)
        {
            if (!GameDataManager._gm.UnitAlreadyAppeared(unitName))
            {
                GUIManager.GUIMain.ShowNewUnit(unitName);
                GameDataManager._gm.AddNewUnit(unitName);
                GameDataManager._gm.AddUnitAlreadyAppeared(unitName);
            }
        }
        else if(ArcadeManager._manager != null)
        {
            if (!ArcadeManager._manager._data.unitsAlreadyMet.Contains(unitName))
            {
                GUIManager.GUIMain.ShowNewUnit(unitName);
                ArcadeManager._manager._data.unitsAlreadyMet.Add(unitName);
            }
        }
        


        // Fresh lists for the towers and balloons whose areas contain the unit; OnDestroy walks
        // them to detach the unit.
        towersInAreaOf = new List<TowerManager>();
        balloonsInAreaOf = new List<BombardierManager>();

        CheckMalusAndBonus();

        InitAbilities();

    }

    /// <summary>
    /// Stores the fade-in rate and delegates; the shorter overload leaves summoningSpeed at
    /// whatever value it already holds.
    /// </summary>
    public void SummonEnemy(string unit, int wave, int path, int currentWaypoint, int currentDirection, Vector3 summoningPosition, float summoningSpeed)
    {
        this.summoningSpeed = summoningSpeed;
        SummonEnemy(unit, wave, path, currentWaypoint, currentDirection, summoningPosition);
    }

    /// <summary>
    /// Places a unit mid-path at currentWaypoint and summoningPosition, facing currentDirection.
    /// Unlike InitEnemy, it leaves the unit inactive with summoning set, so FixedUpdate fades it in
    /// through SetGraduallyActive before it moves. The map counts are raised only at the end, and
    /// currentWaypoint + 1 must be a valid waypoint index.
    /// </summary>
    public void SummonEnemy(string unit, int wave, int path, int currentWaypoint, int currentDirection, Vector3 summoningPosition)
    {
        UnitStats stats = EnemiesManager._enemiesManager.unitsStatistics[unit];
        unitName = stats.name;

        unitSpeed = stats.speed * (1 + BattleModifiersManager._bmm.enemiesSpeedModifier);
        unitHealth = stats.health;
        unitDamage = stats.damage;
        unitDamageType = stats.damageType;
        attackType = stats.attackType;
        unitRange = stats.range;
        unitArmor = stats.armor;
        unitMagicResistance = stats.magicResistance;
        unitGoldValue = stats.goldValue;
        unitExpValue = stats.expValue;
        unitType = stats.unitType;

        if (Difficulty.diff != null)
        {
            SetDiffLevel();
        }


        this.wave = wave;

        unitSpriteRenderer.color = new Color(1f, 1f, 1f, 0f);

        gameObject.SetActive(true);
        this.path = path;

        pathType = EnemiesManager._enemiesManager.paths[path].type;

        unitInWave = true;
        EnemiesManager._enemiesManager.AddUnitToWave(wave);

        unitTransform.name = unitName;
        currentSpeed = GetSpeed();
        currentHealth = GetHealth();

        unitDirection = currentDirection;
        unitAnimator.SetInteger("Direction", currentDirection);
        animationSpeed = unitAnimator.speed;

        // activated stays false until the fade-in finishes, so no movement, stuck check or combat
        // runs in the meantime.
        summoning = true;
        activated = false;

        waypoint = currentWaypoint;
        nextWaypoint = currentWaypoint + 1;
        waypointPosition = EnemiesManager._enemiesManager.paths[path].waypoints[currentWaypoint];
        nextWaypointPosition = EnemiesManager._enemiesManager.paths[path].waypoints[currentWaypoint + 1];
        nextWaypointPosition = new Vector3(nextWaypointPosition.x + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.y + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.z);
        numberOfWaypoints = EnemiesManager._enemiesManager.paths[path].waypoints.Count;


        if (pathType == PathsTotalManager.TUNNEL_PATH)
        {
            tunnelPath = (TunnelPathClass)EnemiesManager._enemiesManager.paths[path];
        }
        else if (pathType == PathsTotalManager.FOREST_PATH)
        {
            specialSegmentsPath = (SpecialSegmentsPathClass)EnemiesManager._enemiesManager.paths[path];
        }

        UpdateSpeeds();

        unitTransform.position = summoningPosition;
        PositionTargetItem();
        healthBarScript.Init();

        spriteSizes = unitSpriteTransform.localScale.x;


        isDead = false;
        isPoisoned = false;

        isOiled = false;
        isEntangled = false;
        isBurning = false;
        isInSmoke = false;
        isUnderCover = false;

        canShoot = true;

        oldUnitStates = new Stack<int>();
        oldCombatStates = new Stack<int>();
        enemiesListed = new Queue<SoldierManager>();

        if (rangeCollider != null)
        {
            UpdateRangeCollider();
        }

        activated = false;

        attackTimer = 0f;

        instanceID = GetInstanceID();

        if (unitType == 'S')
        {
            sapperScript.InitSapper();
        }

        if (unitName == "Glider")
        {
            gliderScript.InitGlider();
            gliderScript.spriteAnimator.SetInteger("Direction", unitDirection);
        }
        else if (unitName == "Zeppelin")
        {
            zeppelinScript.InitZeppelin();
        }

        // Outside campaign play, the sighting is recorded on TempPlayerManager.tPM, including
        // newUnitsThisRound.
        if (GameDataManager._gm != null)
        {
            if (!GameDataManager._gm.UnitAlreadyAppeared(unitName))
            {
                GUIManager.GUIMain.ShowNewUnit(unitName);
                GameDataManager._gm.AddNewUnit(unitName);
                GameDataManager._gm.AddUnitAlreadyAppeared(unitName);
            }
        }
        else
        {
            if (!TempPlayerManager.tPM.unitsAlreadyAppeared.Contains(unitName))
            {
                GUIManager.GUIMain.ShowNewUnit(unitName);
                TempPlayerManager.tPM.unitsAlreadyAppeared.Add(unitName);
                TempPlayerManager.tPM.newUnitsThisRound.Add(unitName);
            }
        }

        towersInAreaOf = new List<TowerManager>();
        balloonsInAreaOf = new List<BombardierManager>();

        CheckMalusAndBonus();

        InitAbilities();

        MapManager.mm.totalEnemies += 1;
        EnemiesManager._enemiesManager.numberEnemiesInMap += 1;
    }

    /// <summary>
    /// For an active unit, a NaN position removes it at once; otherwise the stuck check always
    /// runs, and the rest runs only when the game is neither paused nor the map ended. Gliders and
    /// Steam Carriages are driven entirely by their own FrameLoop. Every other unit runs its
    /// optional helper hooks and then the shared FrameLoop, while inactive units only advance the
    /// summoning fade-in.
    /// </summary>
    private void FixedUpdate()
    {
        if (activated)
        {

            if (float.IsNaN(unitTransform.position.x) || float.IsNaN(unitTransform.position.y) || float.IsNaN(unitTransform.position.z))
            {
                Debug.Log("Removing NaN unit on update");
                RemoveWithoutDying();
                return;
            }

            // Runs outside the pause check below, but a pause sets timeScale to 0, which stops the
            // fixed steps, so a pause does not count toward the 20-second stuck timer.
            FrozenSafetyCheck();
         

            if (!SpeedManager._sm.isPaused && !MapManager.mm.mapEnded)
            {
                ShootingSafetyTimer();
                DeathCheck();
                // Restores the animator speed saved at pause time, once, guarded by unitPaused; a
                // speed set by ModifyAnimationSpeed therefore survives a pause.
                if (unitAnimator != null)
                {
                    if (unitPaused == true)
                    {
                        unitAnimator.speed = animationSpeed;
                        unitPaused = false;

                        if(unitName == "Glider")
                        {
                            gliderScript.UnpauseGlider();
                        }
                    }
                }

                if (unitName == "Glider")
                {
                    gliderScript.FrameLoop();
                }
                else if(unitName == "Steam Carriage")
                {
                    tankScript.FrameLoop();
                }
                else
                {
                    if (skirmisherScript != null)
                    {
                        skirmisherScript.FrameLoop();
                    }
                    if (hussarScript != null)
                    {
                        hussarScript.UpdateCooldown();
                    }
                    if (zeppelinScript != null)
                    {
                        zeppelinScript.FrameLoop();
                    }


                    FrameLoop();
                }
            }
            else
            {
                // Saves the current animator speed before zeroing it; the unitPaused flag stops a
                // second paused step from overwriting the saved value with 0.
                if (unitAnimator != null)
                {
                    if (unitPaused == false)
                    {
                        animationSpeed = unitAnimator.speed;
                        unitAnimator.speed = 0f;
                        unitPaused = true;

                        if (unitName == "Glider")
                        {
                            gliderScript.PauseGlider();
                        }
                    }
                }
            }
            
        }
        else
        {
            if (summoning)
            {
                if (!SpeedManager._sm.isPaused && !MapManager.mm.mapEnded)
                {
                    // Alpha rises on each step; at the default summoningSpeed of 0 the fade takes
                    // about 100 steps, and at 0.04 about 20.
                    if (SetGraduallyActive())
                    {
                        summoning = false;
                        activated = true;
                    }
                }
            }
        }
 
    }

    //self-sufficient update for the unit's state machines
    private void FrameLoop()
    {

        // Dead units skip the state machine; only a dead zeppelin keeps moving, at double speed.
        if (isDead == false)
        {
            // Fires on every step while the bound unit is dead, not just once.
            if(hasOnDeathOfUnitAbilities && unitBoundTo != null && unitBoundTo.isDead)
            {
                foreach(EnemyUnitAbility ability in onDeathOfUnitAbilities)
                {
                    ability.ActivateAbility();
                }
            }
            switch (unitState)
            {
                case 0:
                    if (!isDead)
                    {
                        Die();
                    }
                    break;
                // Walking state. A non-sapper with queued abilities stands still and releases one
                // queued ability per step when none is active; it resumes walking only when the
                // queue is empty. A sapper walks only when SapperBehavior returns false.
                case 1:
                    if (unitType != 'S')
                    {
                        if(queuedAbilities.Count > 0)
                        {
                            if(activeAbility == null)
                            {
                                queuedAbilities.Dequeue().queuedAbility = false;
                            }
                            break;
                        }
                        Walk();
                    }
                    else
                    {
                        if (sapperScript.SapperBehavior())
                        {
                            break;
                        }
                        else
                        {
                            Walk();
                        }
                    }

                    break;
                // Melee: combat sub-state 2 walks to the attack position set by EnterCombat.
                case 2:
                    switch (unitCombatState)
                    {
                        case 0:
                            Idle();
                            break;
                        case 1:
                            CheckIfToInterrupt();
                            break;
                        case 2:
                            WalkToAttackPosition();
                            break;
                    }
                    break;
                // Ranged: sub-state 2 does nothing here; shots arrive through Shoot.
                case 3:
                    switch (unitCombatState)
                    {
                        case 0:
                            Idle();
                            break;
                        case 1:
                            CheckIfToInterrupt();
                            break;
                        case 2:
                            //shoot on command
                            break;
                    }
                    break;
                case 4:
                    //sit on passive thumbs
                    break;
                // State 5 is left entirely to marauderScript; a unit without one stands still.
                case 5:
                    if (marauderScript != null)
                    {
                        marauderScript.MarauderFrameLoop();
                    }
                    break;
            }
        }
        else
        {
            if (zeppelinScript != null)//is a special kind of dead
            {
                DoubleSpeedWalk();
            }
        }
    }

    /// <summary>
    /// Runs while an attack is under way (combat sub-state 1) and ends the engagement as soon as
    /// its target is missing or finished. Finished means a dead builder, an inactive tower, a dead
    /// soldier or a balloon in state 5. Each interruption returns, so only the first failing check
    /// acts.
    /// </summary>
    public void CheckIfToInterrupt()
    {
        if (shootingBuilder == true)
        {
            if (targetBuilder == null || targetBuilder.isDead)
            {
                InterruptEngagement();
                return;
            }
        }

        if (shootingBuilding == true)
        {
            if (targetTower == null || targetTower.towerState == TowerStates.TOWERSTATE_INACTIVE)
            {
                InterruptEngagement();
                return;
            }
        }

        if (engagedInRanged == true)
        {
            if (targetEnemy == null || targetEnemy.isDead)
            {
                InterruptEngagement();
                return;
            }
        }
        if (engagedInMelee == true)
        {
            if (targetEnemy == null || targetEnemy.isDead)
            {
                InterruptEngagement();
                return;
            }
        }
        if(shootingBalloon == true)
        {
            if (targetBalloon == null || targetBalloon.balloonState == 5)
            {
                InterruptEngagement();
            }
            return;
        }
    }

    /// <summary>
    /// State 0 is accepted even for dead units and is set without saving history. Any other state
    /// is ignored once the unit is dead; otherwise the current state is pushed first. Example: a
    /// walking unit (1) receiving NewState(3) has [1] on the stack and unitState 3. Entering 1 also
    /// clears the en-guard pose.
    /// </summary>
    public void NewState(int state)
    {
        if (isDead == false || state == 0)
        {
            if (state == 0)
            {
                unitState = state;
            }
            else
            {
                if (isDead == false)
                {
                    oldUnitStates.Push(unitState);
                    unitState = state;
                    if(state == 1)
                    {
                        if(unitAnimator != null)
                        {
                            unitAnimator.SetBool("isEnGuard", false);
                        }

                    }
                }
                else
                {
                    return;
                }
            }

        }
    }

    /// <summary>
    /// Pops the last saved state; with an empty stack, the current state is kept. Returning to
    /// walking clears the en-guard and attacking animator flags.
    /// </summary>
    public void RevertState()
    {
        if (isDead == false)
        {
            if (oldUnitStates.Count > 0)
            {
                
                try
                {
                    unitState = oldUnitStates.Pop();
                }
                catch(System.Exception e)
                {
                    unitState = 1;
                }
            }

            if (unitState == 1)
            {
                if (unitAnimator != null)
                {
                    unitAnimator.SetBool("isEnGuard", false);
                    unitAnimator.SetBool("isAttacking", false);
                }
            }
        }
    }

    /// <summary>
    /// Acts only in states 2 and 3; in any other state, the call changes nothing. The sub-state
    /// also drives the animator: 0 raises en guard, 1 fires the attack trigger and 2 clears both
    /// flags. Melee attacks by Bear, Rabid Hound and Musketeer also play a sound.
    /// </summary>
    public void NewCombatState(int state)
    {
        if (isDead == false)
        {
            if (unitState == 2)
            {
                oldCombatStates.Push(unitState);
                unitCombatState = state;

                switch (state)
                {
                    case 0:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetBool("isEnGuard", true);
                            unitAnimator.SetBool("isAttacking", false);
                        }
                        break;
                    case 1:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetTrigger("attack");
                            unitAnimator.SetBool("isAttacking", true);
                            switch (unitName)
                            {
                                case "Bear":
                                    AudioController.Play("BearAtk", unitTransform);
                                    break;
                                case "Rabid Hound":
                                    AudioController.Play("HoundsAtk", unitTransform);
                                    break;
                                case "Musketeer":
                                    AudioController.Play("MusketShot", unitTransform);
                                    break;
                                default:
                                    break;
                            }
                        }
                        break;
                    case 2:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetBool("isAttacking", false);
                            unitAnimator.SetBool("isEnGuard", false);
                        }
                        break;
                }
            }

            if (unitState == 3)
            {
                oldCombatStates.Push(unitState);
                unitCombatState = state;


                switch (state)
                {
                    case 0:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetBool("isEnGuard", true);
                            unitAnimator.SetBool("isAttacking", false);
                        }
                        break;
                    case 1:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetTrigger("attack");
                            unitAnimator.SetBool("isAttacking", true);
                        }
                        break;
                    case 2:
                        if (unitAnimator != null)
                        {
                            unitAnimator.SetBool("isAttacking", false);
                            unitAnimator.SetBool("isEnGuard", false);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Ends one attack, clears the shot-timer state and lets a glider finish its throw. A single
    /// shot at a builder, tower or balloon ends the engagement, and a melee hit on a builder
    /// reverts to the earlier state. Any other attack returns to sub-state 0, so Idle waits for the
    /// next attackTimer cycle. ShootingSafetyTimer calls this if isShooting is still set one second
    /// after a shot.
    /// </summary>
    public void AttackToIdle()
    {
        if(isDead == false)
        {
            isShooting = false;
            endOfShotTimer = 0f;
            if (unitName == "Glider")
            {
                gliderScript.spriteAnimator.SetBool("isAttacking", false);
                gliderScript.shadowAnimator.SetBool("isAttacking", false);
                gliderScript.attacking = false;
                gliderScript.hasThrown = true;
                return;
            }


            if (shootingBuilder == true)
            {
                InterruptEngagement();
            }
            else if (shootingBuilding == true)
            {
                InterruptEngagement();
            }
            else if (attackingBuilder == true)
            {
                damageDealt = false;
                attackingBuilder = false;
                RevertState();
            }
            else if(shootingBalloon == true)
            {
                InterruptEngagement();
            }
            else
            {
                damageDealt = false;
                NewCombatState(0);
            }
        }
    }


    /// <summary>
    /// Moves toward the jittered next waypoint by (ySpeed * 0.75 + xSpeed) * (1 + modSpeed +
    /// specModSpeed) * fixedDeltaTime * 30. Example: ySpeed 6, xSpeed 2, no modifiers and a 0.02
    /// timestep give 6.5 * 0.6 = 3.9 units per step. A NaN result removes the unit without rewards,
    /// and on arrival the next waypoint is picked instead of moving.
    /// </summary>
    public void Walk()
    {
        if (!Reached())
        {
            Vector3 nextPosition = Vector3.MoveTowards(unitTransform.position, nextWaypointPosition + new Vector3(0.01f, 0.01f, 0f), (ySpeed * 0.75f + xSpeed) * (1 + modSpeed + specModSpeed) * Time.fixedDeltaTime * 30.0f);
            if (!float.IsNaN(nextPosition[0]))
            {
                unitTransform.position = nextPosition;
                totalDist = distanceFromCastle + distanceFromCheckpoint;
                UpdateSpriteDepthPosition();
            }
            else
            {
                Debug.Log("Removing NaN unit on walking");
                RemoveWithoutDying();
            }
            
        }
        else
        {
            PickNewWaypoint();
        }

    }

    /// <summary>
    /// The same step as Walk, doubled and without the small target offset; a NaN step is skipped
    /// rather than removing the unit.
    /// </summary>
    public void DoubleSpeedWalk()
    {
        if (!Reached())
        {
            Vector3 nextPosition = Vector3.MoveTowards(unitTransform.position, nextWaypointPosition, (ySpeed * 0.75f + xSpeed) * (1 + modSpeed + specModSpeed) * Time.fixedDeltaTime * 30.0f * 2);
            if (!float.IsNaN(nextPosition[0]))
            {
                unitTransform.position = nextPosition;
                totalDist = distanceFromCastle + distanceFromCheckpoint;
                UpdateSpriteDepthPosition();
            }
        }
        else
        {
            PickNewWaypoint();
        }

    }
    /// <summary>
    /// Measures only x and y, ignoring depth, and stores the result in distanceFromCheckpoint for
    /// totalDist; arrival means closer than 0.1.
    /// </summary>
    bool Reached()
    {
        distanceFromCheckpoint = Vector2.Distance(new Vector2(unitTransform.position[0], unitTransform.position[1]), new Vector2(nextWaypointPosition[0], nextWaypointPosition[1]));
        if (distanceFromCheckpoint < 0.1f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Advances to the next segment and picks and jitters its end point. It takes the new facing
    /// from directions[waypoint] and refreshes the helper scripts, target marker, remaining
    /// distance and speed split. It then checks for tunnel or forest boundaries. Once nextWaypoint
    /// runs past the last waypoint, the unit has finished its route: RemoveUnit removes it with no
    /// gold or experience, and it is set to state 0.
    /// </summary>
    void PickNewWaypoint()
    {
        waypoint += 1;
        nextWaypoint += 1;
        if (nextWaypoint < EnemiesManager._enemiesManager.paths[path].waypoints.Count)
        {

            nextWaypointPosition = EnemiesManager._enemiesManager.paths[path].waypoints[nextWaypoint];

            // Bridge waypoints stay exact, without the random offset.
            if (EnemiesManager._enemiesManager.paths[path].bridgePoints.Contains(nextWaypoint) == false)
            {
                nextWaypointPosition = new Vector3(nextWaypointPosition.x + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.y + UnityEngine.Random.Range(-4, 4), nextWaypointPosition.z);
            }

            // oldDirection lets the hussar restore its gallop only when the facing actually
            // changes.
            oldDirection = unitDirection;
            unitDirection = EnemiesManager._enemiesManager.paths[path].directions[waypoint];
            if(hussarScript != null)
            {
                if(oldDirection != unitDirection)
                {
                    hussarScript.RestoreGallop();
                }
            }
            // PositionTargetItem handles only 0, 2, 4 and 6; any other value is logged here.
            if(unitDirection != 0 && unitDirection != 2 && unitDirection != 4 && unitDirection != 6)
            {
                Debug.Log("Error in direction: " + unitDirection);
            }
            unitAnimator.SetInteger("Direction", unitDirection);

            if (unitName == "Glider")
            {
                gliderScript.ChangeSpriteDirection(unitDirection);
            }
            else if (unitName == "Zeppelin")
            {
                Debug.Log("Change dir " + unitDirection);
                zeppelinScript.ChangeSpriteDirection(unitDirection);
            }
            else if(unitName == "Steam Carriage")
            {
                tankScript.ChangeDirection(unitDirection);
            }
            else if (hussarScript != null)
            {
                hussarScript.RotateCollider(unitDirection);
            }
            else if (medicScript != null)
            {
                medicScript.RotateCollider(unitDirection);
            }
                PositionTargetItem();
           
            

            // Diver is the only unit name checked here for water entry and exit.
            if(unitName == "Diver")
            {
                AmphibianCheckpoint();
            }

            // Remaining distance from the next waypoint onward. For example, with 5 waypoints and
            // nextWaypoint 2, it sums distances[2] and distances[3].
            distanceFromCastle = DistanceOnWaypoint(false);

            totalDist = distanceFromCheckpoint + distanceFromCastle;

            UpdateSpeeds();
            
            // Sappers check segments only once sapperScript.pathOpen is set; other units check
            // only on tunnel and forest paths.
            if(unitType != 'S')
            {
                if (pathType == PathsTotalManager.TUNNEL_PATH || pathType == PathsTotalManager.FOREST_PATH)
                {
                    CheckNewSegmentForSpecial();
                }
            }
            else
            {
                if(sapperScript.pathOpen == true)
                {
                    CheckNewSegmentForSpecial();
                }
            }
            
        }
        else
        {
            // isDead is set before RemoveUnit, so later FrameLoop steps take the dead branch.
            isDead = true;
            RemoveUnit();
            NewState(0);
        }
    }

    /// <summary>
    /// Both lists are searched for waypoint + 1, which equals nextWaypoint after PickNewWaypoint's
    /// increment, so effects start as the segment toward that waypoint begins. If one waypoint is
    /// both an entrance and an exit, entry is applied first and exit second.
    /// </summary>
    public void CheckNewSegmentForSpecial()
    {
        if (pathType == PathsTotalManager.TUNNEL_PATH)
        {
            indexStartSpecialPath = tunnelPath.tunnelsEntrances.IndexOf(waypoint + 1);
            indexEndSpecialPath = tunnelPath.tunnelsExits.IndexOf(waypoint + 1);
        }
        else if (pathType == PathsTotalManager.FOREST_PATH)
        {
            indexStartSpecialPath = specialSegmentsPath.specialSegmentsEntrances.IndexOf(waypoint + 1);
            indexEndSpecialPath = specialSegmentsPath.specialSegmentsExits.IndexOf(waypoint + 1);

        }

        if (indexStartSpecialPath != -1)
        {
            EnterSpecialSegment();
        }

        if (indexEndSpecialPath != -1)
        {
            ExitSpecialSegment();
        }
    }

    /// <summary>
    /// Tunnels hide the unit. Forests set path armor and magic bonuses for every unit but slow only
    /// non-sappers that are not foresters.
    /// </summary>
    public void EnterSpecialSegment()
    {
        if (pathType == PathsTotalManager.TUNNEL_PATH)
        {
            UnderGround(true);
            isUnderCover = true;

        }
        else if (pathType == PathsTotalManager.FOREST_PATH)
        {
            if (unitType != 'S')
            {
                if (!forester)
                {
                    specModSpeed = specialSegmentsPath.speedMod;
                }
            }
            specModPhys = specialSegmentsPath.physMod;
            specModMag = specialSegmentsPath.magMod;
        }
    }
    /// <summary>
    /// On any non-tunnel path, all three path modifiers are reset to zero.
    /// </summary>
    public void ExitSpecialSegment()
    {
        if (pathType == PathsTotalManager.TUNNEL_PATH)
        {
            UnderGround(false);
            isUnderCover = false;
        }
        else
        {
            specModSpeed = 0f;
            specModPhys = 0f;
            specModMag = 0f;
        }
    }

    /// <summary>
    /// Undoes the spawn-time registrations: map count, enemiesInMap entry, wave membership (once,
    /// guarded by unitInWave), sapper work slot, per-wave path count and base-path totals. Each
    /// tower with the unit in range drops it, and a tower aiming at it stores the last position and
    /// chooses a new target. Balloons drop the unit from their arrow and bomb lists.
    /// </summary>
    private void OnDestroy()
    {
        EnemiesManager._enemiesManager.numberEnemiesInMap -= 1;

        try
        {
            EnemiesManager._enemiesManager.enemiesInMap.Remove(instanceID);
        }
        catch (System.Exception e)
        {
            Debug.Log("Had trouble removing");
        }

        if (unitInWave == true)
        {
            unitInWave = false;
            EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
        }


        if (unitType == 'S')
        {
            EnemiesManager._enemiesManager.FreeWorkingSlot(path, sapperScript);
        }
        EnemiesManager._enemiesManager.DecreaseStillOnPathPerWave(wave);
        if (EnemiesManager._enemiesManager.paths[path].type == PathsTotalManager.BASE_PATH)
        {
            EnemiesManager._enemiesManager.enemiesTotalOnStandardPaths[path] -= 1;
        }

        if (towersInAreaOf.Count > 0)
        {
            foreach (TowerManager tower in towersInAreaOf)
            {
                tower.RemoveEnemyInRange(this);

                if (tower != null)
                {
                    if (tower.targetEnemy != null)
                    {
                        if (instanceID == tower.targetEnemy.instanceID)
                        {
                            tower.lastInAreaPosition = unitTransform.position;
                            tower.targetEnemy = null;
                            tower.changingTarget = true;
                            tower.ChooseTarget();
                        }
                    }
                }

            }
        }
        foreach(BombardierManager balloon in balloonsInAreaOf)
        {
            balloon.RemoveTargetFromArrows(this);
            balloon.RemoveTargetFromBombs(this);
        }
    }

    /// <summary>
    /// Scales the range collider's x and z by MapManager.mm.rangeReference times GetRange and keeps
    /// y at 40; for example, a range of 2 with a reference x of 10 gives an x scale of 20.
    /// </summary>
    public void UpdateRangeCollider()
    {
        if (unitName != "Steam Carriage")
        {
            rangeCollider.transform.localScale = new Vector3((float)(MapManager.mm.rangeReference.x * GetRange()), 40f, (float)(MapManager.mm.rangeReference.z * GetRange()));
        }
    }

    /// <summary>
    /// Multiplies both stored health values by 1 + unitHealthModifier and rounds up, so each call
    /// scales them again: 100 with 0.2 becomes 120, then 144 on a second call.
    /// </summary>
    public void UpdateHealth()
    {
        unitHealth = Mathf.CeilToInt(unitHealth * (1 + unitHealthModifier));
        currentHealth = Mathf.CeilToInt(currentHealth * (1 + unitHealthModifier));        
    }

    /// <summary>
    /// If the unit still exists three seconds of unpaused fixed time after isDead is first seen, it
    /// is turned into a corpse and destroyed. The timer is reset before UnitDeath, and wave
    /// membership is released if it is still held.
    /// </summary>
    public void DeathCheck()
    {
        if(isDead == true && deathCheckStarted == false)
        {
            deathCheckStarted = true;
        }

        if (deathCheckStarted)
        {
            timerDeathCheck -= Time.fixedDeltaTime;
            if (timerDeathCheck <= 0f)
            {
                Debug.Log("Death by death check");
                deathCheckStarted = false;
                timerDeathCheck = 3f;
                if (unitInWave == true)
                {
                    unitInWave = false;
                    EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
                }
                UnitDeath();
            }
        }
    }

    /// <summary>
    /// Every 20 seconds of fixed time, compares the position with the one saved at the previous
    /// check. A unit that moved 0.2 or less and is not in melee state 2 is removed without rewards;
    /// otherwise the timer and saved position are renewed.
    /// </summary>
    public void FrozenSafetyCheck()
    {
        frozenUnitTimer -= Time.fixedDeltaTime;
        if(frozenUnitTimer <= 0f)
        {
            if (Vector3.Distance(unitTransform.position, positionSaved) <= 0.2f && unitState != 2)
            {
                if (unitInWave == true)
                {
                    unitInWave = false;
                    EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
                }
                RemoveWithoutDying();
                Debug.Log("Frozen unit Delete " + unitName) ;
            }
            else
            {
                frozenUnitTimer = 20f;
                positionSaved = unitTransform.position;
            }


        }
    }

    /// <summary>
    /// Shows the bonus sprite if any of the speed, damage, magic resistance, range, armor or health
    /// modifiers is positive, and the malus sprite if any is negative. It stops once both are on,
    /// and gold, experience and size modifiers are not considered. Example: speed +0.1 and armor
    /// -0.2 show both sprites.
    /// </summary>
    public void CheckMalusAndBonus()
    {
        bool greenState = false;
        bool redState = false;

        bonusSprite.gameObject.SetActive(false);
        malusSprite.gameObject.SetActive(false);

        if (unitSpeedModifier != 0f)
        {
            if (unitSpeedModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            if(greenState && redState)
            {
                return;
            }
        }

        if (unitDamageModifier != 0f)
        {
            if (unitDamageModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            if (greenState && redState)
            {
                return;
            }
        }

        if (unitMagicResistanceModifier != 0f)
        {
            if (unitMagicResistanceModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            if (greenState && redState)
            {
                return;
            }
        }

        if (unitRangeModifier != 0f)
        {
            if (unitRangeModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            if (greenState && redState)
            {
                return;
            }
        }

        if (unitArmorModifier != 0f)
        {
            if (unitArmorModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            if (greenState && redState)
            {
                return;
            }
        }

        if (unitHealthModifier != 0f)
        {
            if (unitHealthModifier > 0f)
            {
                if (!greenState)
                {
                    bonusSprite.gameObject.SetActive(true);
                    greenState = true;
                }
            }
            else
            {
                if (!redState)
                {
                    malusSprite.gameObject.SetActive(true);
                    redState = true;
                }
            }
            return;
        }        
    }

    /// <summary>
    /// Predicts whether a hit ends the unit: armor after penetration is floored at zero and
    /// subtracted from damage. Example: armor 5, penetration 2 and damage 10 remove 7, so a unit at
    /// 7 health or less returns true.
    /// </summary>
    public bool HitWouldKill(int damage, int type, int penetration)
    {
        if (currentHealth - (damage - Mathf.Clamp(GetArmor() - penetration, 0, int.MaxValue)) <= 0)
        {
            return true;
        }
        return false;                
    }

    /// <summary>
    /// Spawns the coin pickup at the sprite's position rather than at the root transform.
    /// </summary>
    public void CoinsOnDeath(int value)
    {
        EnemiesManager._enemiesManager.CoinOnDeath(unitSpriteTransform.position, value);
    }

    /// <summary>
    /// Underground units are invisible, cannot shoot and have the collider moved to z 150;
    /// surfacing restores all three, with z back at 0.
    /// </summary>
    public void UnderGround(bool isUnderground)
    {
        if(isUnderground)
        {
            unitSpriteRenderer.enabled = false;
            canShoot = false;
            unitCollider.transform.position = new Vector3(unitCollider.transform.position.x, unitCollider.transform.position.y, 150f);
        }
        else
        {
            unitSpriteRenderer.enabled = true;
            canShoot = true;
            unitCollider.transform.position = new Vector3(unitCollider.transform.position.x, unitCollider.transform.position.y, 0f);
        }
    }


    /// <summary>
    /// Replaces the base speed and recomputes the x and y split as UpdateSpeeds does, but without
    /// its exception handling.
    /// </summary>
    public void SetSpeed(float saveSpeed)
    {
        unitSpeed = saveSpeed;

        yPercent = 100 / (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y))
            + Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)))
            * (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y)));

        xPercent = 100 / (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y))
           + Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)))
           * (Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)));

        ySpeed = GetSpeed() * (yPercent / 100);
        xSpeed = GetSpeed() * (xPercent / 100);
    }

    /// <summary>
    /// Rounds the scaled size up to a whole number: 10 with sizeModifier 0.25 gives 13.
    /// </summary>
    public void UpdateSpriteSize()
    {
        unitSpriteTransform.transform.localScale = new Vector3((float)Mathf.CeilToInt(spriteSizes * (1f + sizeModifier)), (float)Mathf.CeilToInt(spriteSizes * (1f + sizeModifier)), 1f);
    }

    /// <summary>
    /// Health and damage are rounded up after scaling, but range is not; for example, health 50 at
    /// 1.3 gives 65.
    /// </summary>
    public void SetDiffLevel()
    {
        unitHealth = Mathf.CeilToInt(unitHealth * Difficulty.diff.mods.enemiesHealth);
        unitDamage = Mathf.CeilToInt(unitDamage * Difficulty.diff.mods.enemiesDamage);
        unitRange = unitRange * Difficulty.diff.mods.enemiesRange;
    }

    /// <summary>
    /// Waits 0.1 seconds, then makes the unit opaque. Gliders instead get their own sprite opaque
    /// and their shadow at half alpha, and the main renderer stays transparent.
    /// </summary>
    IEnumerator SetVisible()
    {
        yield return new WaitForSeconds(0.1f);

        if (unitName == "Glider")
        {
            gliderScript.spriteTransform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
            gliderScript.shadowTransform.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.5f);
        }
        else
        {
            unitSpriteRenderer.color = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Adds 0.01 + summoningSpeed to alpha and returns true once alpha reaches 1.
    /// </summary>
    public bool SetGraduallyActive()
    {
        unitSpriteRenderer.color = unitSpriteRenderer.color + new Color(0f, 0f, 0f, (0.01f + summoningSpeed));
        if(unitSpriteRenderer.color.a < 1f)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Sums the path's distances entries from index 0 (total) or from nextWaypoint up to
    /// numberOfWaypoints - 2, so a unit already on the last segment gets 0.
    /// </summary>
    public float DistanceOnWaypoint(bool total)
    {

        float distance = 0f;

        for (int i = (total) ? 0 : nextWaypoint; i < numberOfWaypoints - 1; i++)
        {
            distance += EnemiesManager._enemiesManager.paths[path].distances[i];
        }

        return distance;
    }

    /// <summary>
    /// Splits GetSpeed by the share of the remaining vertical and horizontal gap to
    /// nextWaypointPosition. Example: gaps of 30 vertical and 10 horizontal give yPercent 75 and
    /// xPercent 25, so speed 8 becomes ySpeed 6 and xSpeed 2. Any exception while reading positions
    /// is logged, and the old speeds are kept.
    /// </summary>
    public void UpdateSpeeds()
    {
        try
        {
            yPercent = 100 / (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y))
            + Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)))
            * (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y)));

            xPercent = 100 / (Mathf.Abs(Mathf.Abs(nextWaypointPosition.y) - Mathf.Abs(gameObject.transform.position.y))
           + Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)))
           * (Mathf.Abs(Mathf.Abs(nextWaypointPosition.x) - Mathf.Abs(gameObject.transform.position.x)));

            ySpeed = GetSpeed() * (yPercent / 100);
            xSpeed = GetSpeed() * (xPercent / 100);
        }
        catch (System.Exception e)
        {
            Debug.Log("Can't change unit speed");
            Debug.Log(e);
        }
    }

    /// <summary>
    /// Sets animator playback to 1 + unitSpeedModifier, for example 0.7 for a -0.3 slow; gliders
    /// update their sprite and shadow animators too.
    /// </summary>
    public void ModifyAnimationSpeed()
    {
        unitAnimator.speed = 1f + unitSpeedModifier;
        if (gliderScript != null)
        {
            gliderScript.spriteAnimator.speed = 1f + unitSpeedModifier;
            gliderScript.shadowAnimator.speed = 1f + unitSpeedModifier;
        }
    }

    /// <summary>
    /// Uses the index just reached. At an entry point, the unit gains 0.25 speed, takes the
    /// underwater tag and loses its range collider; its hit collider stays off until UpdateCollider
    /// re-enables it 0.1 seconds later. An exit point reverses each change, so a full dive nets
    /// zero speed change.
    /// </summary>
    public void AmphibianCheckpoint()
    {
        if (waterEntryPoints.Contains(waypoint))
        {
            unitAnimator.SetBool("enteringWater", true);
            SetSpeedModifier(0.25f);
            gameObject.tag = "UnderwaterEnemy";
            unitCollider.enabled = false;
            unitCollider.tag = "UnderwaterEnemy";
            rangeCollider.gameObject.SetActive(false);
            this.StartCoroutine(UpdateCollider());
            isUnderWater = true;
        }
        else if (waterExitPoints.Contains(waypoint))
        {
            unitAnimator.SetBool("enteringWater", false);
            SetSpeedModifier(-0.25f);
            gameObject.tag = "Enemy";
            unitCollider.enabled = false;
            unitCollider.tag = "Enemy";
            rangeCollider.gameObject.SetActive(true);
            this.StartCoroutine(UpdateCollider());
            isUnderWater = false;
        }


        CheckMalusAndBonus();
    }

    /// <summary>
    /// Turns the hit collider back on 0.1 seconds after the tag change made by the caller.
    /// </summary>
    public IEnumerator UpdateCollider()
    {
        yield return new WaitForSeconds(0.1f);
        unitCollider.enabled = true;
    }

    /// <summary>
    /// Puts targetItem ahead of the unit: direction 0 along +x, 2 along +y, 4 along -x and 6 along
    /// -y. The offset is targetIdemDistance plus 8 for Brute or 10 for Marauder; for example, a
    /// Brute facing 4 gets x = -23. Gliders and zeppelins place their own marker, and other
    /// direction values leave it where it was.
    /// </summary>
    public void PositionTargetItem()
    {
        float addedDistance = 0f;
        switch (unitName)
        {
            case "Brute":
                addedDistance = 8f;
                break;
            case "Marauder":
                addedDistance = 10f;
                break;
        }

        if(unitName == "Glider")
        {
            gliderScript.PositionTargetItem();
            return;
        }
        else if(unitName == "Zeppelin")
        {
            zeppelinScript.PositionTargetItem();
            return;
        }
        switch (unitDirection)
        {
            case 0:
                targetItem.localPosition = new Vector3(targetIdemDistance + addedDistance, unitSpriteTransform.localPosition.y, 0f);
                break;
            case 2:
                targetItem.localPosition = new Vector3(unitSpriteTransform.localPosition.x, targetIdemDistance + addedDistance, 0f);
                break;
            case 4:
                targetItem.localPosition = new Vector3(-targetIdemDistance - addedDistance, unitSpriteTransform.localPosition.y, 0f);
                break;
            case 6:
                targetItem.localPosition = new Vector3(unitSpriteTransform.localPosition.x, - targetIdemDistance - addedDistance, 0f);
                break;
        }
    }

    /// <summary>
    /// Removes the unit without gold or experience, though totalKills still rises, and beingRemoved
    /// makes repeat calls do nothing. Unity's Destroy takes effect at the end of the frame, so
    /// callers return right after, and OnDestroy does the remaining bookkeeping.
    /// </summary>
    public void RemoveWithoutDying()
    {
        if(beingRemoved == false)
        {
            MapManager.mm.totalKills++;
            beingRemoved = true;
            isDead = true;
            if (unitInWave == true)
            {
                unitInWave = false;
                EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
            }
            if (targetEnemy != null)
            {
                targetEnemy.RemoveEnemy(this);
            }
            try
            {
                Destroy(gameObject);
            }
            catch (System.Exception e)
            {
                Debug.Log("Was already destroyed");
            }

        }       
    }

    /// <summary>
    /// Pays rewards and starts the death visuals. The soldier being fought gets the raw
    /// unitExpValue, and gold is GetGold times 1 + the battle gold modifier, or 1.5 + it with
    /// hasEnhancedGoldOnDeath. Example: GetGold 12 with modifier 0.1 and enhanced gold gives
    /// ceil(19.2) = 20. Zeppelins return before the collider is disabled, gliders keep theirs, and
    /// an underwater Diver is destroyed at once.
    /// </summary>
    public void Die()
    {
        isDead = true;
        if (unitInWave == true)
        {
            unitInWave = false;
            EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
        }
        if (targetEnemy != null)
        {
            targetEnemy.GetExperience(unitExpValue);
            targetEnemy.RemoveEnemy(this);
        }
        int toGive;
        if (hasEnhancedGoldOnDeath)
        {
            toGive = Mathf.CeilToInt(GetGold() * (1.5f + BattleModifiersManager._bmm.goldFromKillsModifier));
        }
        else
        {
            toGive = Mathf.CeilToInt(GetGold() * (1f + BattleModifiersManager._bmm.goldFromKillsModifier));
        }

        // AddKill receives the raw unitExpValue and the final gold amount after all multipliers.
        EnemiesManager._enemiesManager.AddKill(unitName, unitExpValue, toGive);       

        CoinsOnDeath(toGive);
        barTransform.gameObject.SetActive(false);
        if (unitName != "Diver")
        {
            unitAnimator.SetTrigger("death");
            if (unitName == "Glider")
            {
                gliderScript.Die();                
            }
            if (unitName == "Zeppelin")
            {
                zeppelinScript.Die();
                return;
            }
            if (unitName == "Bear")
            {
                AudioController.Play("BearDeath", unitTransform.position, null);
            }
            else if(unitName == "Rabid Hound")
            {
                AudioController.Play("HoundsDeath", unitTransform.position, null);
            }
            if (unitName != "Glider")
            {
                unitCollider.enabled = false;
            }
        }
        else
        {
            if (!isUnderWater)
            {
                unitAnimator.SetTrigger("death");
            }
            else
            {
                Destroy(gameObject);
            }
        }       
    }

    /// <summary>
    /// The same visual ending as Die, but with no kill record, rewards or coins; PickNewWaypoint
    /// uses it when a unit finishes its path.
    /// </summary>
    public void RemoveUnit()
    {
        isDead = true;
        if (unitInWave == true)
        {
            unitInWave = false;
            EnemiesManager._enemiesManager.RemoveUnitFromWave(wave);
        }
        barTransform.gameObject.SetActive(false);
        if (unitName != "Diver")
        {
            unitAnimator.SetTrigger("death");
            if (unitName == "Glider")
            {
                gliderScript.Die();                
            }
            if (unitName == "Zeppelin")
            {
                zeppelinScript.Die();
                return;
            }
            if (unitName == "Bear")
            {
                AudioController.Play("BearDeath", unitTransform.position, null);
            }
            else if (unitName == "Rabid Hound")
            {
                AudioController.Play("HoundsDeath", unitTransform.position, null);
            }
            unitCollider.enabled = false;
        }
        else
        {
            if (!isUnderWater)
            {
                unitAnimator.SetTrigger("death");
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Leaves a corpse with the current sprite frame and the base sprite size, then destroys the
    /// unit.
    /// </summary>
    public void UnitDeath()
    {
        GameObject corpse = Instantiate(corpsePrefab, unitSpriteTransform.position, Quaternion.identity);
        corpse.GetComponent<CorpseManager>().InitCorpse(unitSpriteRenderer.sprite, spriteSizes, true);
        Destroy(gameObject);
    }

    /// <summary>
    /// Sets sprite depth from the grid row of the unit's y. Ground units get -(row * 2) - 4, so row
    /// 10 gives -24, and gliders and zeppelins get -(row * 2) - 54. Higher rows therefore get more
    /// negative z, and underwater units sit at z 0.
    /// </summary>
    public void UpdateSpriteDepthPosition()
    {

        if (gliderScript != null)
        {
            unitSpriteTransform.localPosition = new Vector3(unitSpriteTransform.localPosition.x, unitSpriteTransform.localPosition.y, -(GridManager.gm.GetCellByY(unitTransform.position.y) * 2) - 54f);
            gliderScript.SpriteDepthPosition();
        }
        else if(zeppelinScript != null)
        {
            unitSpriteTransform.localPosition = new Vector3(unitSpriteTransform.localPosition.x, unitSpriteTransform.localPosition.y, -(GridManager.gm.GetCellByY(unitTransform.position.y) * 2) - 54f);
            zeppelinScript.SpriteDepthPosition();
        }
        else
        {
            if (!isUnderWater)
            {
                unitSpriteTransform.localPosition = new Vector3(0, unitSpriteTransform.localPosition.y, -GridManager.gm.GetCellByY(unitTransform.position.y) * 2 - 4);
                
            }
            else
            {
               
                unitSpriteTransform.localPosition = new Vector3(0, unitSpriteTransform.localPosition.y, 0);
            }
        }
    }

    /// <summary>
    /// Returns false only when this hit takes health to zero or below; a hit on a unit already dead
    /// or in state 0 changes nothing and returns true. Physical damage is reduced by unitArmor,
    /// raised by up to 100% from the armor and path bonuses minus penetration; magical damage is
    /// reduced the same way by magic resistance. Fire and poison damage lose a flat resistance, and
    /// a hit that does not exceed its reduction does nothing. Example: 20 physical damage against
    /// armor 5, path bonus 0.5 and penetration 0.2 removes 13.5.
    /// </summary>
    public bool DealDamage(float damage, int type, float penetration)
    { /*
       * type 0 physical
       * type 1 fire
       * type 4 artillery
       * type 2 magical
       * type 3 poison
       */

        switch (unitName)
        {
            case "Wood Witch":
                break;
            case "Rabid Hound":
                break;
            case "Bear":
                break;
            case "Steam Carriage":
                AudioController.Play("HitArmor", unitTransform);
                break;
            case "Zeppelin":
                AudioController.Play("HitArmor", unitTransform);
                break;
            default:
                if (unitTransform != null)
                {
                    // The int overload excludes 11, so 6 of the 11 values from 0 to 10 play a
                    // grunt.
                    int random = UnityEngine.Random.Range(0, 11);
                    if (random <= 5)
                    {
                        AudioController.Play("UnitGrunt", unitTransform);
                    }
                }

                break;
        }

        if (!isDead && unitState != 0)
        {
            switch (type)
            {
                case 0:
                    if (damage - unitArmor * (1 + Mathf.Clamp((modArmor + specModPhys) - penetration, 0 , 1)) > 0)
                    {
                        currentHealth -= (damage - unitArmor * (1 + Mathf.Clamp((modArmor + specModPhys) - penetration, 0, 1)));
                        if (unitName != "Steam Carriage" && unitName != "Zeppelin")
                        {
                            PlayBloodSplash();
                        }
                        // currentHealth is a float, so the bar ratio is computed in floating point
                        // rather than integer division.
                        healthBarScript.UpdateBar(currentHealth / unitHealth);
                    }
                    break;
                case 4:
                    if (damage - unitArmor * (1 + Mathf.Clamp((modArmor - penetration), 0, 1)) > 0)
                    {
                        currentHealth -= damage - unitArmor * (1 + Mathf.Clamp(modArmor - penetration, 0, 1)); //no need for armor modifiers as cannons don't penetrate armor, adding for TD modifications
                        if (unitName != "Glider")
                        {
                            PlayBloodSplash();
                        }
                        else
                        {
                            PlayBloodSplash();
                        }
                        healthBarScript.UpdateBar(currentHealth / unitHealth);
                    }
                    break;
                case 2:
                    if (damage - unitMagicResistance * (1 + Mathf.Clamp((modMagicResistance - penetration), 0, 1)) > 0)
                    {
                        currentHealth -= damage - (unitMagicResistance * (1 + Mathf.Clamp((modMagicResistance - penetration), 0, 1)));
                        if (unitName != "Glider")
                        {
                            PlayBloodSplash();
                        }
                        else
                        {
                            PlayBloodSplash();
                        }
                        healthBarScript.UpdateBar(currentHealth / unitHealth);
                    }
                    break;
                case 1:
                    if (damage - fireResistance > 0)
                    {
                        currentHealth -= damage - fireResistance;
                        healthBarScript.UpdateBar(currentHealth / unitHealth);
                    }
                    break;
                case 3:
                    if (damage - poisonResistance > 0)
                    {
                        currentHealth -= damage - poisonResistance;
                        healthBarScript.UpdateBar(currentHealth / unitHealth);
                    }
                    break;
            }
            // A killing hit runs Die once and sets state 0; the caller sees false only on that
            // hit.
            if (currentHealth <= 0)
            {
                if (isDead == false)
                {
                    isDead = true;
                    Die();
                    NewState(0);
                }
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Starts a melee engagement: state 2 with sub-state 2 makes WalkToAttackPosition bring the
    /// unit to attackPosition before Idle starts timing attacks.
    /// </summary>
    public void EnterCombat(SoldierManager enemy, Transform attackPosition)
    {
        if (isDead == false)
        {
            oldCombatStates = new Stack<int>();
            targetEnemy = enemy;
            targetEnemyAttackPosition = attackPosition;
            NewState(2);
            NewCombatState(2);
            engagedInMelee = true;
        }
    }

    /// <summary>
    /// Arriving within 0.1 of the attack position switches to sub-state 0, and a missing target
    /// reverts the state instead. Movement uses the same speed formula as Walk.
    /// </summary>
    public void WalkToAttackPosition()
    {
        if (isDead == false)
        {
            if (targetEnemy != null)
            {
                if (Vector3.Distance(unitTransform.position, targetEnemyAttackPosition.position) <= 0.1d)
                {
                    NewCombatState(0);
                }
                else
                {
                    unitTransform.position = Vector3.MoveTowards(unitTransform.position, targetEnemyAttackPosition.position, (ySpeed * 0.75f + xSpeed) * (1 + modSpeed + specModSpeed) * Time.fixedDeltaTime * 30.0f);

                    UpdateSpriteDepthPosition();
                }
            }
            else
            {
                if (isDead == false)
                {
                    this.StartCoroutine(DelayedRevertState());
                }
            }
        }
    }

    bool CheckAttackCompleted()
    {
        return attackCompleted;
    }

    /// <summary>
    /// Code before the first yield runs during the StartCoroutine call, so RevertState happens
    /// immediately; the coroutine then ends on a later frame.
    /// </summary>
    public IEnumerator DelayedRevertState()
    {
        if(isDead == false)
        {
            RevertState();
        }
        yield return new WaitForSeconds(0f);
        
    }

    /// <summary>
    /// Clears the shooting flags and targets, empties the ranged queue and reverts state. An
    /// engaged melee or ranged unit reverts twice, popping up to two saved states. With a history
    /// of [1], the first pop returns to walking, and the second finds the stack empty and keeps
    /// state 1.
    /// </summary>
    public void InterruptEngagement()
    {
        if (isDead == false)
        {
            shootingBuilder = shootingBuilding = shootingBalloon = false;
            targetEnemy = null;
            targetBuilder = null;
            targetTower = null;
            targetBuilding = null;

            if (engagedInRanged == true)
            {
                enemiesListed.Clear();
                engagedInRanged = false;
                attackTimer = 0f;
                if (isDead == false)
                {
                    RevertState();
                }
            }
            else if (engagedInMelee == true)
            {
                engagedInMelee = false;
                attackTimer = 0f;
                enemiesListed.Clear();
                engagedInRanged = false;
                if (isDead == false)
                {
                    RevertState();
                }
            }

            if (isDead == false)
            {
                RevertState();
            }
        }
    }

    /// <summary>
    /// Seconds until the next attack; Idle counts it down and resets it to 2 after each attack. At
    /// 0, the next Idle step starts an attack.
    /// </summary>
    public float attackTimer;
    /// <summary>
    /// Counts down the attack timer and, while the current target remains valid, starts an attack
    /// (sub-state 1) every 2 seconds. Inside FixedUpdate, Time.deltaTime returns the fixed
    /// timestep. For ranged units, a dead soldier target is replaced by the next queued enemy, and
    /// any other missing or finished target ends the engagement.
    /// </summary>
    public void Idle()
    {
        if (isDead == false)
        {
            attackTimer -= Time.deltaTime;
            if (attackingBuilder == true)
            {
                if (targetBuilder != null)
                {
                    if(targetBuilder.isDead == false)
                    {
                        if (attackTimer <= 0)
                        {
                            NewCombatState(1);
                            attackTimer = 2f;
                        }
                    }
                    else
                    {
                        InterruptEngagement();
                    }
                }
                else
                {
                    InterruptEngagement();
                }

            }
            else if (shootingBuilder == true)
            {
                if (targetBuilder == null)
                {
                    InterruptEngagement();
                }
            }
            else if (shootingBalloon == true)
            {
                if (targetBalloon == null || targetBalloon.balloonState == 5)
                {
                    InterruptEngagement();
                }
            }
            else if (shootingBuilding == true)
            {
                if (targetTower == null || targetTower.towerState == TowerStates.TOWERSTATE_INACTIVE)
                {                  
                    InterruptEngagement();
                }
            }
            else
            {
                if (targetEnemy != null)
                {
                    if (targetEnemy.isDead == false)
                    {
                        if (attackTimer <= 0)
                        {
                            NewCombatState(1);
                            attackTimer = 2f;
                        }
                    }
                    else
                    {
                        if (engagedInRanged == true && enemiesListed.Count >= 1)
                        {
                            targetEnemy = enemiesListed.Dequeue();
                        }
                        else
                        {
                            InterruptEngagement();
                        }

                    }
                }
                else
                {
                    InterruptEngagement();
                }
            }
        }
    }

    /// <summary>
    /// Causes damage to the enemy targetted
    /// </summary>
    public void CauseDamage()
    {
        
        // Applies one hit. Builders take GetDamage, and soldiers take unitDamage while damageDealt
        // is false. A Rabid Hound also applies its first on-attack ability to the target, so
        // hounds need an entry in that list. If the soldier dies, a ranged unit moves to its next
        // queued target; otherwise the engagement ends.
        if (isDead == false)
        {
            if (attackingBuilder == true)
            {
                if (targetBuilder != null)
                {
                    if (targetBuilder.isDead == false)
                    {
                        targetBuilder.DealDamage(GetDamage(), unitDamageType);
                        AudioController.Play("HitShield", unitTransform);
                        if (unitName == "Rabid Hound")
                        {
                            onAttackAbilities[0].Rabies(targetBuilder);
                        }
                    }
                }
            }
            else
            {
                if (targetEnemy != null && damageDealt == false)
                {
                    targetEnemy.TakeDamage(unitDamage, unitDamageType);
                    AudioController.Play("HitArmor", unitTransform);
                    if (unitName == "Rabid Hound")
                    {
                        onAttackAbilities[0].Rabies(targetEnemy);
                    }
                    if(targetEnemy != null)
                    {
                        if (targetEnemy.isDead == true)
                        {
                            if (engagedInRanged == true && enemiesListed.Count >= 1)
                            {
                                targetEnemy = enemiesListed.Dequeue();

                            }
                            else
                            {
                                InterruptEngagement();
                            }

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Adds a new target to the ranged units queue
    /// </summary>
    /// <param name="newTarget"></param>
    public void AddRangedTarged(SoldierManager newTarget)
    {
        // Gliders and Steam Carriages manage their own target lists. Other units queue the
        // soldier, and only the first queued target starts RangedAttack; later ones wait in
        // enemiesListed.
        if (isDead == false)
        {
            if(unitName == "Glider")
            {
                gliderScript.AddRangedTarget(newTarget);
                return;
            }
            else if(unitName == "Steam Carriage")
            {
                tankScript.AddTarget(newTarget);
                return;
            }

            enemiesListed.Enqueue(newTarget);
            if (enemiesListed.Count == 1)
            {
                oldCombatStates = new Stack<int>();
                RangedAttack(newTarget);
            }
        }
    }

    /// <summary>
    /// Removes a target from the ranged units queue
    /// </summary>
    /// <param name="target"></param>
    public void RemoveRangedTarget(SoldierManager target)
    {
        // Only gliders and Steam Carriages hold a separate list; for other units this call has no
        // effect.
        if (unitName == "Glider")
        {
            gliderScript.RemoveRangedTarget(target);
            return;
        }
        else if (unitName == "Steam Carriage")
        {
            tankScript.RemoveTarget(target);
            return;
        }
    }

    public void RemoveRangedTarget(Builder target)
    {
        if (unitName == "Glider")
        {
            gliderScript.RemoveRangedTarget(target);
            return;
        }
        else if (unitName == "Steam Carriage")
        {
            tankScript.RemoveTarget(target);
            return;
        }
    }

    /// <summary>
    /// Adds a new target to the ranged units targeting a builder object
    /// </summary>
    /// <param name="newTarget"></param>
    public void AddTargetBuilder(Builder newTarget)
    {
        // Accepted only when the unit is in no melee, ranged, builder-shooting or
        // builder-attacking engagement, and a working sapper ignores it. The state is reverted
        // first and then set to 3 with sub-state 1, so the shot begins at once without waiting on
        // attackTimer.
        if (isDead == false)
        {
            if (engagedInMelee == false)
            {
                if (engagedInRanged == false)
                {
                    if (shootingBuilder == false)
                    {
                        if (attackingBuilder == false)
                        {
                            if (unitName == "Glider")
                            {
                                gliderScript.AddRangedTarget(newTarget);
                            }
                            else if(unitName == "Steam Carriage")
                            {
                                tankScript.AddTarget(newTarget);
                            }
                            else if (unitName == "Sapper")
                            {
                                if (sapperScript.working == false)
                                {
                                    shootingBuilder = true;
                                    targetBuilder = newTarget;
                                    RevertState();
                                    NewState(3);
                                    NewCombatState(1);
                                }
                            }
                            else
                            {
                                shootingBuilder = true;
                                targetBuilder = newTarget;
                                RevertState();
                                NewState(3);
                                NewCombatState(1);                                
                            }
                        }
                    }
                }
            }


        }
    }

    /// <summary>
    /// Unlike the builder and tower variants, this checks no engagement flags; Steam Carriages and
    /// sappers ignore balloons.
    /// </summary>
    public void AddTargetBalloon(BombardierManager newTarget)
    {
        if(isDead == false)
        {
            if(unitName == "Glider")
            {
                gliderScript.AddBalloonTarget(newTarget);
            }
            else if(unitName != "Steam Carriage" && unitType != 'S')
            {
                shootingBalloon = true;
                targetBalloon = newTarget;
                 
                NewState(3);
                NewCombatState(1);
            }
        }
    }

    /// <summary>
    /// Only clears targetBalloon and leaves shootingBalloon set, so the next Idle or
    /// CheckIfToInterrupt step ends the engagement.
    /// </summary>
    public void RemoveTargetBalloon(BombardierManager newTarget)
    {
        if(isDead == false)
        {
            if (unitName == "Glider")
            {
                gliderScript.RemoveBalloonTarget(newTarget);

            }
            targetBalloon = null;
        }
    }

    /// <summary>
    /// Adds a new target to the ranged units targeting tower objects
    /// </summary>
    /// <param name="newTarget"></param>
    public void AddTargetTower(TowerManager newTarget)
    {
        // Non-helper units switch to state 3 and fire at once, and a sapper does so only when not
        // working. Shoot ends a tower engagement after a single shot.
        if (isDead == false)
        {
            if (unitName == "Glider")
            {
                gliderScript.AddTowerTarget(newTarget);
            }
            else if(unitName == "Steam Carriage")
            {
                tankScript.AddTarget(newTarget);
            }
            else if (unitName == "Sapper")
            {
                if (sapperScript.working == false)
                {
                    shootingBuilding = true;
                    targetTower = newTarget;
                    NewState(3);
                    NewCombatState(1);
                }
            }
            else
            {
                shootingBuilding = true;
                targetTower = newTarget;        
                NewState(3);
                NewCombatState(1);
  
            }
        }
    }

    public void RemoveTargetTower(TowerManager tower)
    {
        if(isDead == false)
        {
            if(unitName == "Glider")
            {
                gliderScript.RemoveRangedTarget(tower);
            }
            else if (unitName == "Steam Carriage")
            {
                tankScript.RemoveTarget(tower);
            }
            else
            {
                targetTower = null;
            }
        }
    }

    /// <summary>
    /// Starts a melee attack on a builder only when the unit is free of other engagements and not
    /// in marauder state 5. It must also be either not infiltrating or already detected. If the
    /// last saved state is a combat state, that entry is popped first, and the unit then enters
    /// state 2 with an immediate attack.
    /// </summary>
    public void AttackBuilder(Builder newTarget)
    {

        if (isDead == false)
        {
                if (engagedInRanged == false)
                {
                    if (engagedInMelee == false)
                    {
                        if (attackingBuilder == false)
                        {
                            if (unitState != 5)
                            {
                                if(infiltrating == false || (infiltrating == true && unitDetected == true))
                                {
                                    
                                    if (newTarget != null)
                                    {
                                        oldCombatStates = new Stack<int>();
                                        attackingBuilder = true;
                                        targetBuilder = newTarget;
                                        if (oldUnitStates.Count >= 1)
                                        {
                                            if (oldUnitStates.Peek() == 2 || oldUnitStates.Peek() == 3)
                                            {
                                                RevertState();
                                            }
                                        }
                                        NewState(2);
                                        NewCombatState(1);
                                    }
                                   
                                }
                                
                            }
                        }
                    }
                }

        }
    }

    /// <summary>
    /// Sets an enemy as a new target and moves to the ranged attack combat state
    /// </summary>
    /// <param name="targetEnemy"></param>
    public void RangedAttack(SoldierManager targetEnemy)
    {
        // Ignored while canShoot is false or the unit is already engaged. Registers the unit in
        // the soldier's shootingEnemies and enters state 3, sub-state 0, where Idle times the
        // shots.
        if(isDead == false && canShoot == true)
        {
            if (engagedInRanged == false)
            {
                if (engagedInMelee == false)
                {
                    if (attackingBuilder == false)
                    {
                        engagedInRanged = true;
                        this.targetEnemy = targetEnemy;
                        targetEnemy.shootingEnemies.Add(this);
                        NewState(3);
                        NewCombatState(0);
                    }
                }
            }
        }
    }

    private float endOfShotTimer = 0f;
    /// <summary>
    /// Counts fixed time from Shoot. If AttackToIdle has not cleared isShooting within one second,
    /// this resets the attack trigger and calls AttackToIdle itself.
    /// </summary>
    private void ShootingSafetyTimer()
    {
        if (isShooting == true)
        {
            endOfShotTimer += Time.fixedDeltaTime;
            if (endOfShotTimer >= 1f)
            {
                isShooting = false;
                endOfShotTimer = 0f;
                unitAnimator.ResetTrigger("attack");
                AttackToIdle();
            }
        }

        
    }

    /// <summary>
    /// Set by Shoot and cleared by AttackToIdle or ShootingSafetyTimer.
    /// </summary>
    public bool isShooting;

    /// <summary>
    /// Launches a Bullet or Bomb object depending on the unit type
    /// </summary>
    public void Shoot()
    {
        // Non-helper units pick the target by flag, in the order builder, tower, balloon, soldier.
        // Sappers throw a UnitBomb at the target's position instead of a bullet, and a sapper shot
        // at a builder or tower ends the engagement. Tower shots end it for every unit, and medics
        // fire through medicScript.
        if (isDead == false)
        {
            if (canShoot == true)
            {
                isShooting = true;
                if (unitName == "Musketeer" || unitName == "Diver")
                {
                    AudioController.Play("MusketShot", unitTransform);
                }
                else if(unitName == "Steam Carriage")
                {
                    tankScript.Shot();
                    AudioController.Play("CannonShot", unitTransform);
                }



                if (unitName == "Glider")
                {
                    gliderScript.DropBomb();
                }
                else if(unitName == "Steam Carriage")
                {
                    tankScript.Shoot();
                }
                else
                {
                    if (shootingBuilder == true)
                    {
                        if (targetBuilder != null)
                        {
                            if (targetBuilder.isDead == false)
                            {
                                if (unitType != 'S')
                                {
                                    if(medicScript != null)
                                    {
                                        medicScript.Shoot(targetBuilder);
                                    }
                                    else
                                    {
                                        Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBullet>().Init(this, targetBuilder, unitDamage, unitDamageType, unitDirection);
                                    }
                                }
                                else
                                {
           
                                    Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this, targetBuilder.builderTransform.position, unitDamage, unitDamageType, unitDirection, false, false);
                                    InterruptEngagement();
                                }
                            }
                        }
                        else
                        {
                            InterruptEngagement();
                        }
                    }
                    else if(shootingBuilding == true)
                    {
                        if(targetTower != null)
                        {
                            if (targetTower.towerState != TowerStates.TOWERSTATE_INACTIVE)
                            {
                                if (unitType != 'S')
                                {
                                    if(medicScript != null)
                                    {
                                        medicScript.Shoot(targetTower);
                                        InterruptEngagement();
                                    }
                                    else
                                    {
                                        Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBullet>().Init(this, targetTower, unitDamage, unitDamageType, unitDirection);
                                        InterruptEngagement();
                                    }
                                    
                                }
                                else
                                {
                                    Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this, targetTower.towerTransform.position, unitDamage, unitDamageType, unitDirection, false, false);
                                    InterruptEngagement();
                                }
                            }
                            else
                            {
                                InterruptEngagement();
                            }
                        }
                    }
                    else if (shootingBalloon == true)
                    {
                        if(targetBalloon != null)
                        {
                            if (targetBalloon.balloonState != 5)
                            {
                                if(medicScript != null)
                                {
                                    medicScript.Shoot(targetBalloon);
                                }
                                else
                                {
                                    Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBullet>().Init(this, targetBalloon, unitDamage, unitDamageType, unitDirection);
                                }
                            }
                        }                        
                    }
                    else
                    {
                        if (targetEnemy != null)
                        {
                            if (targetEnemy.isDead == false)
                            {
                                if (unitType != 'S')
                                {
                                    if (medicScript != null)
                                    {
                                        medicScript.Shoot(targetEnemy);
                                    }
                                    else
                                    {
                                        Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBullet>().Init(this, targetEnemy, unitDamage, unitDamageType, unitDirection);
                                    }
                                }
                                else
                                {
                                    Instantiate(bullet, unitTransform.position, Quaternion.identity).GetComponent<UnitBomb>().Init(this, targetEnemy.soldierTransform.position, unitDamage, unitDamageType, unitDirection, false, false);
                                    
                                }

                                // Retargets as soon as this shot is predicted to be lethal, before
                                // the projectile lands, so this unit does not fire again at a
                                // soldier the shot will kill.
                                if(targetEnemy.HitWouldKill(unitDamage, unitDamageType))
                                {
                                    if (engagedInRanged == true && enemiesListed.Count >= 1)
                                    {
                                        targetEnemy = enemiesListed.Dequeue();
                                    }
                                    else
                                    {
                                        InterruptEngagement();
                                    }
                                }
                            }
                            else
                            {
                                if (engagedInRanged == true && enemiesListed.Count >= 1)
                                {
                                    targetEnemy = enemiesListed.Dequeue();
                                }
                                else
                                {
                                    InterruptEngagement();
                                }
                            }
                        }
                        else
                        {
                            if (engagedInRanged == true && enemiesListed.Count >= 1)
                            {
                                targetEnemy = enemiesListed.Dequeue();
                            }
                            else
                            {
                                InterruptEngagement();
                            }

                        }
                    }
                }
            }
        }
    }



}
