/*
 * Runs one ability of an enemy unit: it tracks which defenders, builders, towers and allies are in
 * its area and decides when and on whom the ability acts. Area triggers report targets through the
 * InArea and ExitArea methods. Always-on abilities apply a lasting effect to each arrival and
 * record it in a per-target dictionary so that exits and OnDestroy can remove it. Timed abilities
 * count down in FixedUpdate and call ActivateAbility once their trigger condition holds.
 * ActivateAbility either acts at once, starts the unit's special action (whose work
 * InitAbility(string) binds to delegateEffect), or queues itself on the unit when the unit is
 * busy. InitAbility() must run before any area callback, since it resolves the ID and creates the
 * lists and dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[Serializable]
public class EnemyUnitAbility : MonoBehaviour
{

    // DELEGATE TO SET MODIFIERS ON ENEMY UNITS ABILITIES
    public delegate void AbilityEffect();

    // THE DELEGATE CALLED EVERY TIME A SKILL IS ACHIVE TO DO EFFECT ON TARGETS
    public AbilityEffect delegateEffect;

    /// <summary>
    /// Every method reads this without a null check, so it must be set before InitAbility runs;
    /// InitAbility(string) writes unit.forester, and ID 2 calls unit.marauderScript.
    /// </summary>
    public EnemyUnit unit = null; //who has this skill

    /// <summary>
    /// The area lists are filled by the InArea callbacks without a duplicate check, so a target
    /// reported twice is listed twice; Brutality and WeTheFolks empty the soldier, builder and
    /// tower lists after they strike.
    /// </summary>
    public List<SoldierManager> soldiersInArea;
    public List<TowerManager> towersInArea;
    public List<Builder> buildersInArea;
    public List<EnemyUnit> alliesInArea;
    // EFFECTS OBJECTS
    public Dictionary<Builder, EffectOnBuilders> effectsOnBuilders;
    /// <summary>
    /// Each dictionary maps a target to the effect this ability placed on it. Dictionary.Add throws
    /// on a repeated key, so the curse and Rabies writers check first, using the target's cursed
    /// flag or ContainsKey.
    /// </summary>
    public Dictionary<SoldierManager, EffectOnSoldiers> effectsOnSoldiers;
    public Dictionary<TowerManager, EffectOnTowers> effectsOnTowers;
    public Dictionary<EnemyUnit, EffectOnUnit> effectsOnAllies;
    public Transform thisTransform;
    public Transform probeTransform; //used for steal gold flee ref point
    public int probeDirection; //for steal gold ability
    /// <summary>
    /// CallTheCharge switches this object on, and EndSpecialAction switches it off again for ID 16.
    /// </summary>
    public Transform areaColliderTransform;
    /// <summary>
    /// InitAbility(string) maps this name to abilityID, and the tower effects receive it through
    /// InitEffect.
    /// </summary>
    public string abilityName;
    public string description;
    /// <summary>
    /// The cooldown period; cooldownTimer counts down from it in CoolDown and is reset to it both
    /// on expiry and whenever the ability starts.
    /// </summary>
    public float coolDownTime;
    public float cooldownTimer = 0f;
    /// <summary>
    /// This is only written by InitAbility(string) for a recognised name, so an unrecognised name
    /// keeps the current value, which is 0 by default.
    /// </summary>
    public int abilityID = 0;
    /// <summary>
    /// Always-on abilities apply their effect when a target enters and remove it when the target
    /// leaves; FixedUpdate returns at once for them, so they never cool down.
    /// </summary>
    public bool alwaysOn = false;
    public bool isPassive;
    public bool onAttack = false;
    /// <summary>
    /// When set, FixedUpdate fires the ability as soon as the cooldown ends, whether or not
    /// anything is in range.
    /// </summary>
    public bool onCooldown = false;
    public bool onCastleImpact;
    public bool onDeathOfUnit;
    public bool onEnemyInRange = false;
    public bool onAllyInRange = false;
    public bool onSpecialCondition = false;
    /// <summary>
    /// CoolDown sets this in FixedUpdate; StartSpecialAction, StartDeployTroops and Infiltrate
    /// clear it when the ability starts.
    /// </summary>
    public bool skillReady = false;
    /// <summary>
    /// Set when ActivateAbility finds the unit busy and queues this ability; while it is true,
    /// FixedUpdate does nothing.
    /// </summary>
    public bool queuedAbility = false;

    public bool affectsScouts = false;
    public bool affectsBuilders = false;

    /// <summary>
    /// Selects the branch in EffectOnBuilder, EffectOnSoldier, EffectOnAlly and EffectOnTower.
    /// Inside a case, a local variable named effect hides this field.
    /// </summary>
    public int effect = 0;
    /// <summary>
    /// For ID 2, InitAbility passes this to marauderScript.InitElusive together with duration and
    /// speedModifier.
    /// </summary>
    public float elusiveMaxWait = 0f;
    /// <summary>
    /// Used as the length of the raven and We-the-folks tower effects and as the Rabies timer; the
    /// healing effect uses effectDuration instead.
    /// </summary>
    public float duration = 0f;
    public float effectDuration = 0f;
    /// <summary>
    /// Brutality deals this amount to each target; Rabies copies it into its damage-over-time
    /// effect together with damageRate.
    /// </summary>
    public int damage = 0; //this has the damage
    public float damageRate = 0f;
    public float damageRange = 0f; //range for bmbardment
    // 1 = normal | 2 = piercing | 3 = magic
    public int damageType;
    /// <summary>
    /// The Looter roll uses Random.Range(int, int), which excludes the upper bound, so a min of 10
    /// and a max of 20 steal between 10 and 19.
    /// </summary>
    public int minStolenGold = 0;
    public int maxStolenGold = 0;
    public float fireRateModifier = 0f;
    public float rangeModifier = 0f;
    public int healingAmount = 0;
    public float armorModifier = 0f;
    public float damageModifier = 0f;
    public float speedModifier = 0f;
    public float sizeModifier = 0f;
    public float healthModifier = 0f;
    public float attackSpeedModifier = 0f;
    public float moralModifier = 0f;


    public bool allAllies;
    public List<string> affectedAllies;

    /// <summary>
    /// Prefab for the Brutality impact and for the We-the-folks aura.
    /// </summary>
    public GameObject abilityFX;
    /// <summary>
    /// The We-the-folks aura instance; it stays until EndSpecialAction for ID 5 or OnDestroy
    /// destroys it.
    /// </summary>
    private GameObject WTF_FX;
    /// <summary>
    /// The index into alliesInArea that MedicHasValidTargets chose. MedicHealing reads it later,
    /// when the list may have changed, so it checks the index again before using it.
    /// </summary>
    private int validAllyTargetIndex;
    /// <summary>
    /// Blocks a second StartDeployTroops while a deployment is under way; DeployTroops clears it.
    /// </summary>
    public bool deploying;

    // Use this for initialization
    public void InitAbility()
    {
        // GET ABILITY PERFORMANCE AND OBJECTIVES
        InitAbility(abilityName);

        // CREATE THE AREA LISTS AND EFFECT MAPS
        buildersInArea = new List<Builder>();
        soldiersInArea = new List<SoldierManager>();
        towersInArea = new List<TowerManager>();
        alliesInArea = new List<EnemyUnit>();
        effectsOnBuilders = new Dictionary<Builder, EffectOnBuilders>();
        effectsOnSoldiers = new Dictionary<SoldierManager, EffectOnSoldiers>();
        effectsOnTowers = new Dictionary<TowerManager, EffectOnTowers>();
        effectsOnAllies = new Dictionary<EnemyUnit, EffectOnUnit>();

        // Calls ActivateAbility before the lists exist would throw, so this check must stay after
        // the allocations above.
        if (alwaysOn)
        {
            ActivateAbility();
        }

        // This comes after any always-on activation, so a timed ability waits one full cooldown
        // before its first use.
        cooldownTimer = coolDownTime;

        if (abilityID == 2)
        {
            unit.marauderScript.InitElusive(elusiveMaxWait, duration, speedModifier);
        }

    }

    /// <summary>
    /// A newcomer gets the lasting effect if the ability is always on. Otherwise a ready ability
    /// fires at once instead of waiting for the next FixedUpdate.
    /// </summary>
    public void DefenderInArea(SoldierManager defender)
    {
        soldiersInArea.Add(defender);

        if (alwaysOn)
        {
            EffectOnSoldier(defender);
        }
        else if (skillReady)
        {
            ActivateAbility();
        }
    }

    /// <summary>
    /// Call the charge (ID 16) never records the ally and always applies EffectOnAlly, which then
    /// branches on the effect field rather than on the ID.
    /// </summary>
    public void AllyInArea(EnemyUnit ally)
    {
        if (abilityID != 16)
        {
            alliesInArea.Add(ally);
        }
        if (alwaysOn || abilityID == 16)
        {
            EffectOnAlly(ally);
        }
        else if (skillReady)
        {
            // Healing (ID 17) fires only when an injured ally that qualifies is present. The
            // chosen index is saved so that MedicHealing heals that same ally.
            if (abilityID == 17)
            {
                if ((validAllyTargetIndex = MedicHasValidTargets()) != -1)
                {
                    ActivateAbility();
                }
            }
            else
            {
                ActivateAbility();
            }
        }
    }

    /// <summary>
    /// The ally is always dropped from the list. An always-on effect is removed from the
    /// dictionary, but its modifiers are stripped only when it has no duration; a timed effect is
    /// left running.
    /// </summary>
    public void AllyExitArea(EnemyUnit ally)
    {
        alliesInArea.Remove(ally);

        if (alwaysOn && effectsOnAllies.ContainsKey(ally))
        {
            EffectOnUnit itemEffect = effectsOnAllies[ally];
            effectsOnAllies.Remove(ally);
            if (itemEffect != null && !itemEffect.hasDuration)
            {
                itemEffect.RemoveModifiers();
                itemEffect.RemoveEffect();
            }
        }
    }

    /// <summary>
    /// Same pattern as AllyExitArea: an always-on effect without a duration is stripped when the
    /// defender leaves.
    /// </summary>
    public void DefenderExitArea(SoldierManager defender)
    {
        soldiersInArea.Remove(defender);

        if (alwaysOn && effectsOnSoldiers.ContainsKey(defender))
        {
            EffectOnSoldiers itemEffect = effectsOnSoldiers[defender];
            effectsOnSoldiers.Remove(defender);
            if (itemEffect != null && !itemEffect.hasDuration)
            {
                itemEffect.RemoveModifiers();
                itemEffect.RemoveEffect();
            }
        }
    }

    /// <summary>
    /// Builders follow the same pattern as defenders: a lasting effect if the ability is always on,
    /// otherwise an immediate activation when the skill is ready.
    /// </summary>
    public void BuilderInArea(Builder builder)
    {
        buildersInArea.Add(builder);

        if (alwaysOn)
        {
            EffectOnBuilder(builder);
        }
        else if (skillReady)
        {
            ActivateAbility();
        }
    }

    public void BuilderExitArea(Builder builder)
    {
        buildersInArea.Remove(builder);

        // Only always-on effects are tracked for removal here; timed effects stay in place after
        // the builder leaves.
        if (alwaysOn && effectsOnBuilders.ContainsKey(builder))
        {
            EffectOnBuilders itemEffect = effectsOnBuilders[builder];
            effectsOnBuilders.Remove(builder);
            if (itemEffect != null && !itemEffect.hasDuration)
            {
                itemEffect.RemoveModifiers();
                itemEffect.RemoveEffect();
            }
        }
    }

    /// <summary>
    /// Curse of Ravens (ID 11) does not fire on a Scout tower entering, but every tower is still
    /// added to towersInArea.
    /// </summary>
    public void TowerInArea(TowerManager tower)
    {
        towersInArea.Add(tower);

        if (alwaysOn)
        {
            EffectOnTower(tower);
        }
        else if (skillReady)
        {
            if (abilityID == 11)
            {
                if (!string.Equals(tower.category, "Scout"))
                {
                    ActivateAbility();
                }
            }
            else
            {
                ActivateAbility();
            }
        }
    }

    public void TowerExitArea(TowerManager tower)
    {
        towersInArea.Remove(tower);

        // As with the other exits, a tower effect that has a duration is unlinked but not
        // stripped.
        if (alwaysOn && effectsOnTowers.ContainsKey(tower))
        {
            EffectOnTowers itemEffect = effectsOnTowers[tower];
            effectsOnTowers.Remove(tower);
            if (itemEffect != null && !itemEffect.hasDuration)
            {
                itemEffect.RemoveModifiers();
                itemEffect.RemoveEffect();
            }
        }
    }

    /// <summary>
    /// Counts down by Time.fixedDeltaTime because FixedUpdate calls it. It returns true once per
    /// period and restarts the timer; for example, a 5-second cooldown with a 0.02 fixed step
    /// returns true on the 250th call.
    /// </summary>
    public bool CoolDown()
    {
        // INFILTRATION DOES NOT COOLDOWN WHILE INFILTRATING
        if (abilityID != 15 || !unit.infiltrating)
        {
            // Infiltration (ID 15) reaches this line only when the unit is not infiltrating, so
            // its timer is frozen during infiltration.
            cooldownTimer -= Time.fixedDeltaTime;
            if (cooldownTimer <= 0)
            {
                cooldownTimer = coolDownTime;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Effect 1 does nothing here; only effect 9 (curse) changes a builder.
    /// </summary>
    public void EffectOnBuilder(Builder builder)
    {
        switch (effect)
        {
            // DEBUFF
            case 1:

                break;

            // CURSE
            case 9:

                // The builder's cursed flag is shared with every caster, so a builder carries one
                // curse at most; the flag also keeps the dictionary Add below from meeting a
                // duplicate key.
                if (!builder.cursed && !builder.hasMagicProtection)
                {
                    GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnBuildersPrefab, builder.builderTransform.position, Quaternion.identity);
                    // Parenting the container to the builder makes the effect and its FX follow
                    // the builder.
                    effectsContainer.transform.SetParent(builder.builderTransform);

                    EffectOnBuilders effect = effectsContainer.GetComponent<EffectOnBuilders>();

                    effectsOnBuilders.Add(builder, effect);

                    effect.InitEffect(builder);

                    effect.caster = unit;

                    builder.cursed = true;
                    effect.hasDuration = false;
                    effect.isCurse = true;

                    effect.armorModifier = armorModifier;
                    effect.healthModifier = healthModifier;
                    effect.moralModifier = moralModifier;
                    effect.speedModifier = speedModifier;


                    // The debuff FX is raised 7 units above the sprite and parented to the
                    // container, so it goes wherever the container goes.
                    GameObject fx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.unitDebuffPrefab, builder.spriteTransform.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
                    fx.transform.SetParent(effectsContainer.transform);

                    // ApplyModifiers is called last, after every modifier has been copied in.
                    effect.ApplyModifiers();
                }
                break;
        }

    }

    /// <summary>
    /// Mirrors EffectOnBuilder for defenders, but also copies damageModifier into the curse.
    /// </summary>
    public void EffectOnSoldier(SoldierManager soldier)
    {
        switch (effect)
        {
            // DEBUFF
            case 1:

                break;

                // CURSE
            case 9:

                // The cursed flag is shared across casters, so a soldier holds at most one curse
                // and the Add below cannot repeat a key.
                if (!soldier.cursed && !soldier.hasMagicProtection)
                {
                    GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnSoldiersPrefab, soldier.soldierTransform.position, Quaternion.identity);
                    effectsContainer.transform.SetParent(soldier.soldierTransform);

                    EffectOnSoldiers effect = effectsContainer.GetComponent<EffectOnSoldiers>();

                    effectsOnSoldiers.Add(soldier, effect);

                    effect.InitEffect(soldier);

                    soldier.cursed = true;
                    effect.hasDuration = false;
                    effect.isCurse = true;

                    effect.caster = unit;

                    effect.damageModifier = damageModifier;
                    effect.armorModifier = armorModifier;
                    effect.healthModifier = healthModifier;
                    effect.moralModifier = moralModifier;
                    effect.speedModifier = speedModifier;

                    GameObject fx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.unitDebuffPrefab, soldier.soldierSprite.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
                    fx.transform.SetParent(effectsContainer.transform);

                    // Called after all modifiers are set, so the curse applies the full set in one
                    // step.
                    effect.ApplyModifiers();
                }
                break;
        }
    }

    public void EffectOnAlly(EnemyUnit ally)
    {
        switch (effect)
        {
            // Handler aura (effect 14): a lasting damage modifier with no duration. It is recorded
            // in effectsOnAllies so that AllyExitArea can strip it.
            case 14:

                // An ally that already has a handler nearby is skipped, so handler bonuses do not
                // stack.
                if (ally.hasHandlerInArea)
                {
                    return;
                }

                // CREATE EFFECT
                GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, ally.unitTransform.position, Quaternion.identity);
                effectsContainer.transform.SetParent(ally.unitTransform);
                EffectOnUnit allyEffect = effectsContainer.GetComponent<EffectOnUnit>();
                effectsOnAllies.Add(ally, allyEffect);

                // INIT EFFECT

                allyEffect.InitEffect(ally);

                allyEffect.castingUnit = unit;

                allyEffect.unitSource = true;

                allyEffect.hasDuration = false;
                allyEffect.isHandler = true;

                allyEffect.damageModifier = damageModifier;

                allyEffect.ApplyModifiers();

                break;

            // Effect 17 puts a timed speed and damage boost on the ally, lasting effectDuration.
            // It is not recorded in effectsOnAllies, so exits and OnDestroy leave it alone.
            case 17:
                // SKIP IF UNIT IS ALREADY CHARGING
                if (ally.isCharging)
                {
                    return;
                }

                // CREATE EFFECT
                GameObject effectsContainer2 = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, ally.unitTransform.position, Quaternion.identity);
                effectsContainer2.transform.SetParent(ally.unitTransform);
                EffectOnUnit healEffect = effectsContainer2.GetComponent<EffectOnUnit>();

                // INIT EFFECT

                healEffect.InitEffect(ally);

                healEffect.castingUnit = unit;

                healEffect.unitSource = true;

                healEffect.hasDuration = true;
                healEffect.duration = effectDuration;

                healEffect.damageModifier = damageModifier;
                healEffect.speedModifier = speedModifier;

                healEffect.ApplyModifiers();


                break;
        }
    }

    public void EffectOnTower(TowerManager tower)
    {
        // One effect per tower from this ability, and a dead caster applies nothing.
        if (effectsOnTowers.ContainsKey(tower) || unit.isDead)
        {
            return;
        }


        switch (effect)
        {
            // DEBUFF
            case 1:
            // Effects 1 and 10 to 13 put nothing on towers.
            case 10:
            case 11:
            case 12:
            case 13:

                break;

            // CURSE
            case 9:

                // isCursed is shared with other casters, so a tower carries at most one curse.
                if (tower.isCursed || tower.hasMagicProtection)
                {
                    return;
                }

                GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnTowersPrefab, tower.towerTransform.position, Quaternion.identity);
                effectsContainer.transform.SetParent(tower.towerTransform);
                EffectOnTowers effect = effectsContainer.GetComponent<EffectOnTowers>();
                effectsOnTowers.Add(tower, effect);
                effect.InitEffect(abilityName, tower);

                effect.caster = unit;

                tower.isCursed = true;
                effect.hasDuration = false;
                effect.isCurse = true;

                effect.damageModifier = damageModifier;
                effect.fireRateModifier = fireRateModifier;
                effect.rangeModifier = rangeModifier;
                effect.armorModifier = armorModifier;
                effect.moralModifier = moralModifier;

                // The FX prefab and its offset depend on the tower category. A category not listed
                // gets no FX, but the curse below still applies.
                string towerType = tower.category;
                switch (towerType)
                {
                    case "Scout":
                        GameObject scoutFx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.towerDebuffPrefab_Scout, tower.towerSprite.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
                        scoutFx.transform.SetParent(effectsContainer.transform);
                        scoutFx.transform.localPosition += new Vector3(-9f, 0f, 0f);

                        break;
                    case "Archery":
                        GameObject archeryFx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.towerDebuffPrefab_Archery, tower.towerSprite.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
                        archeryFx.transform.SetParent(effectsContainer.transform);
                        archeryFx.transform.localPosition += new Vector3(-11f, -12f, 0f);
                        break;
                    case "Artillery":
                        GameObject artilleryFx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.towerDebuffPrefab_Artillery, tower.towerSprite.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
                        artilleryFx.transform.SetParent(effectsContainer.transform);
                        break;
                    case "Magic":
                        GameObject magicFx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.towerDebuffPrefab_Magic, tower.towerSprite.position + new Vector3(5f, 3f, 0f), Quaternion.identity);
                        magicFx.transform.SetParent(effectsContainer.transform);
                        break;
                }

                effect.ApplyModifiers();

                break;
        }
    }

    /// <summary>
    /// Does nothing while the game is paused, the map has ended, the ability is queued, the unit is
    /// dead or the ability is always on.
    /// </summary>
    private void FixedUpdate()
    {
        if (SpeedManager._sm.isPaused || MapManager.mm.mapEnded || queuedAbility || unit.isDead || alwaysOn)
        {
            return;
        }

        // COOLDOWN THE SKILL
        if (!skillReady)
        {
            // The cooldown runs before the trigger checks, so the ability can fire on the same
            // step it becomes ready.
            skillReady = CoolDown();
        }

        // IF SKILL IS READY
        if (onCooldown)
        {
            if (skillReady)
            {
                ActivateAbility();
            }
            return;
        }
        else if (skillReady)
        {
            // IF HAS ENEMIES IN RANGE
            if (onEnemyInRange)
            {
                // The counts can include dead or inactive targets. For We, the folks! (ID 5),
                // WTFHasValidTargets filters these so the ability is not spent on nothing.
                if (soldiersInArea.Count > 0 || buildersInArea.Count > 0 || towersInArea.Count > 0)
                {
                    if (abilityID == 5)
                    {
                        if (WTFHasValidTargets())
                        {
                            ActivateAbility();
                        }
                    }
                    else
                    {
                        ActivateAbility();
                    }
                }
            }
            else if (onAllyInRange && alliesInArea.Count > 0)
            {
                if (abilityID == 17)
                {
                    // The found index is stored so that MedicHealing, called later through the
                    // delegate, heals the same ally; AllyInArea writes it the same way.
                    if ((validAllyTargetIndex = MedicHasValidTargets()) != -1)
                    {
                        ActivateAbility();
                    }
                }
            }
        }
    }

    /// <summary>
    /// CHECK THE ABILITY NAME TO SET THE ID AND THE DELEGATE TO THE RESPONSIBLE FUNCTION
    /// </summary>
    /// <param name="name"></param>
    public void InitAbility(string name)
    {
        // There is no ID 6, and any name not matched leaves both abilityID and delegateEffect
        // unchanged. IDs with no delegate either act directly in ActivateAbility or do nothing
        // there.
        switch (name)
        {
            // Rabies
            case "Rabies":
                abilityID = 0;
                break;

            //Looter
            case "Looter":
                abilityID = 1;
                break;

            //Elusive
            case "Elusive":
                abilityID = 2;
                break;

            //Netfighter
            case "Netfighter":
                abilityID = 3;
                break;

            //Unstoppable
            case "Unstoppable":
                abilityID = 4;
                break;

            //We, the folks!
            case "We, the folks!":
                abilityID = 5;
                delegateEffect = WeTheFolks;
                affectsScouts = false;
                affectsBuilders = false;
                break;

            //Brutality 
            case "Brutality":
                abilityID = 7;
                delegateEffect = Brutality;
                affectsScouts = true;
                affectsBuilders = true;
                break;

            //Frenzy
            case "Frenzy":
                abilityID = 8;
                break;

            //Forester
            case "Forester":
                abilityID = 9;
                // Forester and Master of the Wild both set the unit's forester flag at setup time
                // rather than on activation.
                unit.forester = true;
                break;

            //Aura of Despair
            case "Aura of Despair":
                abilityID = 10;
                break;

            //Curse of Ravens
            case "Curse of Ravens":
                abilityID = 11;
                // For the abilities that run StartSpecialAction, the delegate holds the routine
                // that does the actual work, separate from the animation trigger.
                delegateEffect = RavensSummoning;
                affectsScouts = false;
                affectsBuilders = false;
                break;

            //Master of the Wild
            case "Master of the Wild":
                abilityID = 12;
                unit.forester = true;
                delegateEffect = SummonBear;
                break;

            //Incite bear
            case "Incite bear":
                abilityID = 13;
                break;

            //Deploy troops
            case "Deploy troops":
                abilityID = 14;
                delegateEffect = StartDeployTroops;
                break;

            //Infiltration
            case "Infiltration":
                abilityID = 15;
                delegateEffect = Infiltrate;
                break;

            //Call the charge
            case "Call the charge":
                abilityID = 16;
                delegateEffect = CallTheCharge;
                break;

            //Healing
            case "Healing":
                abilityID = 17;
                delegateEffect = MedicHealing;
                break;

        }
    }

    /// <summary>
    /// CALL THE SKILL FUNCTION
    /// </summary>
    public void ActivateAbility()
    {

        // The unit must have no active ability and be alive, and it must be either a non-tank in
        // unit state 1 or a tank that is moving. In every other case the ability is queued on the
        // unit instead.
        if ((unit.activeAbility == null && unit.tankScript == null && unit.unitState == 1 && !unit.isDead) || (unit.activeAbility == null && unit.tankScript != null && unit.tankScript.tankState == TankState.MOVING && !unit.isDead))
        {

            // Always-on abilities do not claim unit.activeAbility, so they never block the unit's
            // other abilities.
            if (!alwaysOn)
            {
                // WRITE THE CURRENT ACTIVE ABILITY ON THE UNIT
                unit.activeAbility = this;
            }

            // SELECT WICH FUNCTION WILL BE CALLED IF ENEMY IS IN RANGE FOR EACH UNIT
            switch (abilityID)
            {
                // LOOTER
                case 1:

                    // If the bank holds less than the roll, the next lines cap the theft at what
                    // is left: with 7 gold and a roll of 12, goldToSteal becomes 12 + (7 - 12) =
                    // 7.
                    int goldToSteal = UnityEngine.Random.Range(minStolenGold, maxStolenGold);

                    if (MapManager.mm.gold - goldToSteal < 0)
                    {
                        goldToSteal = goldToSteal + (MapManager.mm.gold - goldToSteal);
                    }

                    MapManager.mm.Gold(-goldToSteal);

                    // The coin FX receives the negative amount at the unit's sprite position.
                    EnemiesManager._enemiesManager.CoinOnDeath(unit.unitSpriteTransform.position, -goldToSteal);
                    break;

                // ELUSIVE
                case 2:

                    unit.unitAnimator.SetTrigger("elusiveWait");
                    break;

                // NETHGHTER
                case 3:

                    unit.unitAnimator.SetTrigger("throwNet");

                    break;

                // WE, THE FOLKS
                case 5:

                    StartSpecialAction();

                    break;

                // BRUTALITY GROUP 1
                case 7:

                    StartSpecialAction();

                    break;

                // FRENZY
                case 8:

                    // INIT EFFECT
                    GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, unit.unitTransform.position, Quaternion.identity);
                    effectsContainer.transform.SetParent(unit.unitTransform);

                    EffectOnUnit effect = effectsContainer.GetComponent<EffectOnUnit>();

                    effect.InitEffect(unit);
                    effect.noSource = true;

                    effect.damageModifier = damageModifier;
                    effect.armorModifier = armorModifier;
                    effect.healthModifier = healthModifier;
                    effect.sizeModifier = sizeModifier;
                    effect.speedModifier = speedModifier;

					// CREATE THE FX
					GameObject fx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.unitDebuffPrefab, unit.unitSpriteTransform.position + new Vector3(0f, 7f, 0f), Quaternion.identity);
					fx.transform.SetParent(effectsContainer.transform);

                    effect.ApplyModifiers();
                    break;

                // AURA OF DESPAIR
                case 10:

                    break;

                // RAVENS
                case 11:
                    StartSpecialAction();
                    break;

                // FORESTER
                case 9:
                    break;

                // INCITE BEAR
                case 13:
                    break;

                // MASTER OF THE WILD
                case 12:

                    StartSpecialAction();
                    break;

                case 14:
                    // The deploying flag stops a second door-opening while a deployment is already
                    // in progress.
                    if (!deploying)
                    {
                        deploying = true;
                        StartDeployTroops();
                    }
                    break;

                case 15:
                    Infiltrate();

                    break;

                case 16:
                    StartSpecialAction();

                    break;

                case 17:
                    StartSpecialAction();

                    break;
            }
        }
        else
        {
            // The queued flag freezes this component's FixedUpdate. Running the entry in
            // unit.queuedAbilities is left to the unit.
            queuedAbility = true;
            unit.queuedAbilities.Enqueue(this);
        }
    }

    /// <summary>
    /// Begins the cast: it triggers the animation, passes 5 to unit.NewState, and restarts the
    /// cooldown from the moment of casting.
    /// </summary>
    public void StartSpecialAction()
    {  
        unit.unitAnimator.SetTrigger("specialAction");
        unit.NewState(5);
        skillReady = false;
        cooldownTimer = coolDownTime;
    }

    /// <summary>
    /// The tank equivalent of StartSpecialAction. It opens the door and restarts the cooldown;
    /// DeployTroops later spawns the unit.
    /// </summary>
    public void StartDeployTroops()
    {
        unit.tankScript.OpenDoor();
        skillReady = false;
        cooldownTimer = coolDownTime;
    }

    /// <summary>
    /// Counterpart of StartSpecialAction. Releasing activeAbility lets ActivateAbility run again
    /// for this unit, and the ID-specific cleanup removes the aura or area collider that the
    /// ability created.
    /// </summary>
    public void EndSpecialAction()
    {
        unit.RevertState();
        unit.activeAbility = null;

        if (abilityID == 5)
        {
            Destroy(WTF_FX);
        }

        if(abilityID == 16)
        {
            areaColliderTransform.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        // Strips only always-on effects. Each effect is found by searching the target's children
        // rather than through the dictionaries, and targets that are already destroyed are
        // skipped.
        if (towersInArea.Count > 0)
        {
            foreach (TowerManager outter in towersInArea)
            {
                if (alwaysOn && outter != null)
                {
                    EffectOnTowers effect = outter.gameObject.GetComponentInChildren<EffectOnTowers>();

                    if (effect != null)
                    {
                        effect.RemoveModifiers();
                        effect.RemoveEffect();
                    }
                }
            }
        }

        if (buildersInArea.Count > 0)
        {
            foreach (Builder builder in buildersInArea)
            {
                if (alwaysOn && builder != null)
                {
                    EffectOnBuilders effect = builder.gameObject.GetComponentInChildren<EffectOnBuilders>();

                    if (effect != null)
                    {
                        effect.RemoveModifiers();
                        effect.RemoveEffect();
                    }
                }
            }
        }

        if (soldiersInArea.Count > 0)
        {
            foreach (SoldierManager outter in soldiersInArea)
            {
                if (alwaysOn && outter != null)
                {
                    EffectOnSoldiers effect = outter.gameObject.GetComponentInChildren<EffectOnSoldiers>();

                    if (effect != null)
                    {
                        effect.RemoveModifiers();
                        effect.RemoveEffect();
                    }
                }
            }
        }

        // Removes the We-the-folks aura if the component is destroyed before EndSpecialAction
        // runs.
        if (WTF_FX != null)
        {
            Destroy(WTF_FX);
        }
    }


    // --------------------- REAL ABILITIES BELOW ----------------------

    public void Brutality()
    {
        // Every listed target takes the damage once, with the ability's damageType.
        foreach (SoldierManager outter in soldiersInArea)
        {
            outter.TakeDamage(damage, damageType);
        }

        foreach (Builder builder in buildersInArea)
        {
            builder.DealDamage(damage, damageType);
        }

        foreach (TowerManager outter in towersInArea)
        {
            outter.TakeDamage(damage, damageType);
        }

        // Clearing the lists means targets must re-enter the area before a later Brutality can hit
        // them.
        soldiersInArea.Clear();
        buildersInArea.Clear();
        towersInArea.Clear();

        // The impact FX appears at the unit's targetItem and is destroyed one second later.
        GameObject FX_Smash = Instantiate(abilityFX, unit.targetItem.position, Quaternion.identity);
        AudioController.Play("Impact", unit.unitTransform);
        Destroy(FX_Smash, 1f);
    }

    public void RavensSummoning()
    {
        // Only the first tower in the list is affected. The FX and raven offsets change for
        // Artillery and Magic towers; every other category uses the defaults.
        if (towersInArea.Count > 0)
        {
            TowerManager tower = towersInArea[0];
            Vector3 fxPosition = new Vector3(0f, -35f, 0f);
            Vector3 ravensPosition = new Vector3(-15f, -5f, 0f);

            if (string.Equals(tower.category, "Artillery"))
            {
                fxPosition = new Vector3(0f, -25f, 0f);
                ravensPosition = new Vector3(0f, 10f, -5f);
            }
            else if (string.Equals(tower.category, "Magic"))
            {
                fxPosition = new Vector3(0f, -15f, 0f);
                ravensPosition = new Vector3(0f, -5f, -5f);
            }

            UnityEngine.GameObject fx = UnityEngine.GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.ravensSummoning, tower.towerCenter + fxPosition, Quaternion.identity);
            fx.transform.localRotation = UnityEngine.Quaternion.AngleAxis(127f, new UnityEngine.Vector3(1f, 0f, 0f));
            UnityEngine.Object.Destroy(fx, 1f);

            // A tower with magic protection still shows the summoning FX but receives no effect.
            if (tower.hasMagicProtection)
            {
                return;
            }

            // CREATE FX
            GameObject effectsContainer = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnTowersPrefab, tower.towerTransform.position, Quaternion.identity);
            effectsContainer.transform.SetParent(tower.towerTransform);
            effectsContainer.transform.localPosition = tower.towerSprite.localPosition;
            GameObject ravens = Instantiate(EnemyUnitAbilitiesManager._manager.flockOfRavens, tower.towerSprite.position + ravensPosition, Quaternion.identity);
            ravens.transform.SetParent(effectsContainer.transform);

            // The effect stops the tower shooting for duration. It is not recorded in
            // effectsOnTowers, so the ContainsKey check in EffectOnTower does not see it.
            EffectOnTowers effect = effectsContainer.GetComponent<EffectOnTowers>();
            effect.InitEffect(abilityName, tower);
            effect.blockingShooting = true;
            effect.hasDuration = true;
            effect.isCurse = true;
            effect.duration = duration;

            AudioController.Play("Crows", ravens.transform);

            effect.ApplyModifiers();
        }
    }

    /// <summary>
    /// Spawns a Bear at the unit's targetItem, continuing on the caster's path, waypoint and
    /// direction.
    /// </summary>
    public void SummonBear()
    {
        // INSTANCE
        string enemyToSummon = "Bear";

        // WAVE PROPERTIES
        int path = unit.path;
        int waypoint = unit.waypoint;
        int direction = unit.unitDirection;
        Transform deployPosition = unit.targetItem;

        // When the unit has hasBlockMagic set, no bear is spawned, but the summoning FX below
        // still plays.
        if (!unit.hasBlockMagic)
        {
            // The wave's still-on-path count is raised before the spawn so that the new bear is
            // counted in the caster's wave.
            EnemiesManager._enemiesManager.IncreaseStillOnPathPerWave(unit.wave);

            GameObject enemyInstance = GameObject.Instantiate(EnemiesManager._enemiesManager.enemiesPrefabs[enemyToSummon], deployPosition.position, Quaternion.identity);
            EnemyUnit component = enemyInstance.GetComponentInChildren<EnemyUnit>();

            component.SummonEnemy(enemyToSummon, unit.wave, path, waypoint, direction, deployPosition.position);
        }

        Destroy(Instantiate(EnemyUnitAbilitiesManager._manager.summonBear, deployPosition.position, Quaternion.identity), 2f);
    }

    /// <summary>
    /// Only soldiers and towers are targeted; builders are cleared from the list without being
    /// affected.
    /// </summary>
    public void WeTheFolks()
    {
        foreach (SoldierManager outter in soldiersInArea)
        {
            WTFTargetSoldier(outter);
        }

        foreach (TowerManager outter in towersInArea)
        {
            WTFTargetTower(outter);
        }

        soldiersInArea.Clear();
        buildersInArea.Clear();
        towersInArea.Clear();

        Vector3 fxPosition = new Vector3(unit.unitSpriteTransform.position.x, unit.unitSpriteTransform.position.y - 12f, unit.unitSpriteTransform.position.z + 1f);

        // The aura is kept in WTF_FX so that EndSpecialAction or OnDestroy can destroy it.
        WTF_FX = GameObject.Instantiate(abilityFX, fxPosition, Quaternion.identity);
        WTF_FX.transform.localRotation = Quaternion.AngleAxis(127f, new Vector3(1f, 0f, 0f));
    }

    /// <summary>
    /// Returns true on the first living soldier or the first tower that is not inactive. Builders
    /// are ignored, so an area holding only builders does not trigger ID 5.
    /// </summary>
    public bool WTFHasValidTargets()
    {
        foreach (SoldierManager soldier in soldiersInArea)
        {
            if (soldier != null && !soldier.isDead)
            {
                return true;
            }
        }

        foreach (TowerManager tower in towersInArea)
        {
            if (tower != null && tower.towerState != TowerStates.TOWERSTATE_INACTIVE)
            {
                return true;
            }
        }

        return false;
    }

    public void WTFTargetSoldier(SoldierManager soldier)
    {
        if (!soldier.isDead && !soldier.hasMoralProtection)
        {
            // Random.Range(1, 100) returns 1 to 99. A soldier with 80 morale gives a threshold of
            // 40, so rolls of 41 to 99 make the soldier desert, which is 59 of the 99 outcomes.
            int moralResult = UnityEngine.Random.Range(1, 100);
            if (moralResult > soldier.GetMoral() / 2f)
            {
                // INSTANCE
                string enemyToSummon = "Koth Deserter";

                // WAVE PROPERTIES
                int path = unit.path;
                int waypoint = unit.waypoint;
                int direction = unit.unitDirection;
                // The deserter spawns where the soldier stands but joins the caster's wave, path,
                // waypoint and direction.
                Transform deployPosition = soldier.soldierTransform;
                EnemiesManager._enemiesManager.IncreaseStillOnPathPerWave(unit.wave);

                // INSTANTIATE ENEMY
                GameObject enemyInstance = GameObject.Instantiate(EnemiesManager._enemiesManager.enemiesPrefabs[enemyToSummon], deployPosition.position, Quaternion.identity);
                EnemyUnit deserter = enemyInstance.GetComponentInChildren<EnemyUnit>();

                //CALL THE SUMMONING METHOD
                deserter.SummonEnemy(enemyToSummon, unit.wave, path, waypoint, direction, deployPosition.position);

                GameObject fx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.weTheFolksPrefab, deserter.unitSpriteTransform.position, Quaternion.identity);
                fx.transform.SetParent(deserter.unitSpriteTransform);
                fx.transform.localPosition = new Vector3(0f, 0f, -1f);
                fx.transform.Rotate(new Vector3(0f, 0f, 180f));
                Destroy(fx, 2.5f);

                soldier.Desert();
            }
        }
    }

    public void WTFTargetTower(TowerManager targetTower)
    {
        if (!targetTower.hasMoralProtection)
        {
            int moralResult = UnityEngine.Random.Range(1, 100);
            // Same roll as for soldiers: a tower with 60 morale gives a threshold of 30, so rolls
            // of 31 to 99 stop it shooting for duration.
            if (moralResult > targetTower.GetMoral() / 2)
            {
                GameObject effectContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnTowersPrefab, targetTower.towerTransform.position, Quaternion.identity);
                effectContainer.transform.SetParent(targetTower.towerTransform);
                effectContainer.transform.localPosition = targetTower.towerSprite.localPosition;

                GameObject fx = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.weTheFolksPrefab, targetTower.towerSprite.position, Quaternion.identity);
                fx.transform.SetParent(effectContainer.transform);

                // Archery and Artillery towers get their own FX offsets; other categories keep the
                // FX at the sprite position.
                switch (targetTower.category)
                {
                    case "Archery":
                        fx.transform.localPosition = new Vector3(-16f, 14f, -35f);
                        break;
                    case "Artillery":
                        fx.transform.localPosition = new Vector3(0f, 14f, -25f);
                        break;
                }

                fx.transform.Rotate(new Vector3(0f, 0f, 180f));

                EffectOnTowers effect = effectContainer.GetComponent<EffectOnTowers>();
                effect.InitEffect(abilityName, targetTower);
                effect.blockingShooting = true;
                effect.hasDuration = true;
                effect.isCurse = false;
                effect.duration = duration;


                effect.ApplyModifiers();
            }
        }
    }

    /// <summary>
    /// Puts a timed damage-over-time effect on the soldier, at most once per soldier, as the
    /// ContainsKey check ensures. The damage type is always 2, whatever damageType holds.
    /// </summary>
    public void Rabies(SoldierManager soldier)
    {
        if (soldier != null && !effectsOnSoldiers.ContainsKey(soldier))
        {
            GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnSoldiersPrefab, soldier.soldierTransform.position, Quaternion.identity);
            effectsContainer.transform.SetParent(soldier.soldierTransform);

            EffectOnSoldiers effect = effectsContainer.GetComponent<EffectOnSoldiers>();

            effectsOnSoldiers.Add(soldier, effect);

            effect.InitEffect(soldier);

            effect.isCurse = false;
            effect.hasDuration = true;
            effect.causingDamage = true;
            effect.durationTimer = duration;
            effect.damage = damage;
            effect.damageRate = damageRate;
            effect.damageType = 2;

        }
    }

    /// <summary>
    /// The builder version of Rabies, with the same once-per-builder check and the same fixed
    /// damage type.
    /// </summary>
    public void Rabies(Builder builder)
    {
        if (!effectsOnBuilders.ContainsKey(builder))
        {
            GameObject effectsContainer = GameObject.Instantiate(EnemyUnitAbilitiesManager._manager.effectOnBuildersPrefab, builder.builderTransform.position, Quaternion.identity);
            effectsContainer.transform.SetParent(builder.builderTransform);

            EffectOnBuilders effect = effectsContainer.GetComponent<EffectOnBuilders>();

            effectsOnBuilders.Add(builder, effect);

            effect.InitEffect(builder);

            effect.isCurse = false;
            effect.hasDuration = true;
            effect.causingDamage = true;
            effect.durationTimer = duration;
            effect.damage = damage;
            effect.damageRate = damageRate;
            effect.damageType = 2;
        }
    }

    /// <summary>
    /// Spawns one unit at the tank's deploy point. On difficulty 1, rolls of 80 to 100 (21 in 100)
    /// give a Musketeer. On difficulty 2, rolls of 60 to 90 (31 in 100) give a Musketeer and 91 to
    /// 100 (10 in 100) give a Sapper. Any other difficulty always gives Infantry.
    /// </summary>
    public void DeployTroops()
    {

        string enemyToSummon = "Infantry";

        // UNIT TO DEPLOY
        switch (Difficulty.diff.chosenDifficulty)
        {
            case 1:

                if (UnityEngine.Random.Range(1, 101) >= 80)
                {
                    enemyToSummon = "Musketeer";
                }

                break;
            case 2:

                int musketeerChance = UnityEngine.Random.Range(1, 101);

                if (musketeerChance >= 60 && musketeerChance <= 90)
                {
                    enemyToSummon = "Musketeer";
                }
                else if (musketeerChance > 90)
                {
                    enemyToSummon = "Sapper";
                }

                break;
        }

        // WAVE PROPERTIES
        int path = unit.path;
        int waypoint = unit.waypoint;
        int direction = unit.unitDirection;

        // Both the per-path total and the wave's still-on-path counter are raised so that the
        // deployed unit is counted like any other enemy.
        EnemiesManager._enemiesManager.enemiesTotalOnStandardPaths[path] += 1;

        // DEPLOY POINT
        Transform deployPoint = unit.tankScript.deployPoint;

        EnemiesManager._enemiesManager.IncreaseStillOnPathPerWave(unit.wave);
        GameObject enemyInstance = GameObject.Instantiate(EnemiesManager._enemiesManager.enemiesPrefabs[enemyToSummon], deployPoint.position, Quaternion.identity);
        EnemyUnit component = enemyInstance.GetComponentInChildren<EnemyUnit>();

        component.SummonEnemy(enemyToSummon, unit.wave, path, waypoint, direction, deployPoint.position, .1f);


        // Clearing these ends the deployment, which lets another deployment start and lets
        // ActivateAbility run again for this unit.
        deploying = false;
        unit.activeAbility = null;

    }

    /// <summary>
    /// Starts infiltration and restarts the cooldown. CoolDown then stays frozen until
    /// unit.infiltrating is false.
    /// </summary>
    public void Infiltrate()
    {
        unit.skirmisherScript.EnterInfiltration();

        skillReady = false;
        cooldownTimer = coolDownTime;
    }

    public void EndInfiltrate()
    {
        unit.skirmisherScript.EndInfiltration();
    }

    /// <summary>
    /// Plays the call sound and enables the area collider; EndSpecialAction disables it for ID 16.
    /// </summary>
    public void CallTheCharge()
    {
        AudioController.Play("CallTheCharge", unit.unitTransform);
        areaColliderTransform.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns the index of the first ally that is alive, below full health and not of unitType
    /// 'V', 'F' or 'W', or -1 when there is none.
    /// </summary>
    public int MedicHasValidTargets()
    {
        for (int i = 0; i < alliesInArea.Count; i++)
        {
            if (alliesInArea[i] != null && alliesInArea[i].GetCurrentHealth() < alliesInArea[i].GetHealth() 
                && !alliesInArea[i].isDead && alliesInArea[i].unitType != 'V' && alliesInArea[i].unitType != 'F' && alliesInArea[i].unitType != 'W')
            {   
                return i;                
            }
        }
        return -1;
    }

    public void MedicHealing()
    {        
        // The index is checked again because alliesInArea can change between target selection and
        // this call; a stale or out-of-range index simply skips the heal.
        if(validAllyTargetIndex != -1  && alliesInArea.Count > validAllyTargetIndex && alliesInArea[validAllyTargetIndex] != null && !alliesInArea[validAllyTargetIndex].isDead)
        {
            unit.medicScript.ShootHealingBolt(alliesInArea[validAllyTargetIndex]);
        }       
    }
}
