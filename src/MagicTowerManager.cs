/*
 * Runs a temple tower's aura: builders, soldiers and towers passed to the Add methods get a
 * blessing effect that carries moral, defense and protection settings, and enemies get a curse
 * when one of the enemy powers concerns them. An Add call applies the effect at once unless the
 * target is already flagged as under a temple aura or curse; such targets wait in the pending
 * lists until FixedUpdate sees the flag cleared. Each applied effect is kept in a dictionary keyed
 * by its target, so the Remove methods, UpdateMagicTower, AddPower and ClearStructures can reach
 * it later. InitMagicTower must run before anything else, because it creates these collections and
 * loads the stats from GeneralMagicManager's templePowers table. SlowEffect separately casts timed
 * slows on entries of unitsInArea.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MagicTowerManager : MonoBehaviour
{
    public TowerManager tower;
    public GameObject powerFX;
    public GameObject slowEffectFX;
    public GameObject blessEffectOnUnit;
    public GameObject blessEffectOnEnemy;
    public GameObject blessEffectOnTower;
    public GameObject lightningBoltEffect;
    public Transform start;
    public Transform end;
    public GameObject templeAura;
    /// <summary>
    /// These are defaults only: InitMagicTower and UpdateMagicTower overwrite slowEffect,
    /// slowDuration, moralBonus and armorAndResistanceBonus from templePowers[templeType].
    /// </summary>
    private float slowEffect = -0.15f;
    private float slowDuration = 8f;
    private float moralBonus = 0.1f;
    private float armorAndResistanceBonus = 1f;
    private float goldBonus = 0.5f;

    /// <summary>
    /// Pending targets are the ones already flagged as under a temple aura or curse when they were
    /// added. FixedUpdate rechecks them every step and moves each one into the effect dictionaries
    /// once its flag is clear.
    /// </summary>
    public List<TowerManager> towersInArea;
    public List<SoldierManager> soldiersInArea;
    public List<Builder> buildersInArea;
    public List<EnemyUnit> unitsInArea;

    /// <summary>
    /// Targets this manager currently affects, mapped to the effect component created for them. The
    /// Remove methods look here first and fall back to the pending lists.
    /// </summary>
    public Dictionary<Builder, EffectOnBuilders> buildersEffectsInArea;
    public Dictionary<EnemyUnit, EffectOnUnit> enemiesEffectsInArea;
    public Dictionary<SoldierManager, EffectOnSoldiers> soldiersEffectsInArea;
    public Dictionary<TowerManager, EffectOnTowers> towersEffectsInArea;

    /// <summary>
    /// Power flags set by AddPower. They are copied into every effect when it is configured, so
    /// effects created later pick them up without further work.
    /// </summary>
    public bool hasRevealEnemies;
    public bool hasBlockMagic;
    public bool hasEnhanceGold;
    public bool hasMartyrdom;
    public bool hasMoralProtection;

    public ParticleSystem auraParticles_1;
    public ParticleSystem auraParticles_2;
    public ParticleSystem auraParticles_3;
    public ParticleSystem auraParticles_4;

    public Transform areaOfEffect;
    /// <summary>
    /// Base sizes that ResizeAura multiplies by the tower's effective range.
    /// </summary>
    private float baseShapeRadius = 65f;
    private float particlesSize = 19f;

    public bool immunityMagic;
    public bool immunityMoralAttacks;
    public int templeType = 0;
    public bool auraVisible;

    /// <summary>
    /// Binds the manager to its tower and creates the pending lists and effect dictionaries.
    /// FixedUpdate and every Add, Remove and Clear method read these, so they would throw if this
    /// had not run yet.
    /// </summary>
    public void InitMagicTower(TowerManager ownerTower)
    {
        tower = ownerTower;
        // Gives the range collider's manager the same owner tower.
        areaOfEffect.GetComponent<MagicRangeColliderManager>().tower = tower;
        templeType = 0;

        buildersInArea = new List<Builder>();
        buildersEffectsInArea = new Dictionary<Builder, EffectOnBuilders>();

        soldiersInArea = new List<SoldierManager>();
        soldiersEffectsInArea = new Dictionary<SoldierManager, EffectOnSoldiers>();

        unitsInArea = new List<EnemyUnit>();
        enemiesEffectsInArea = new Dictionary<EnemyUnit, EffectOnUnit>();

        towersInArea = new List<TowerManager>();
        towersEffectsInArea = new Dictionary<TowerManager, EffectOnTowers>();

        // The manager always starts as temple type 0; UpdateMagicTower later switches the row of
        // templePowers it reads.
        slowEffect = GeneralMagicManager._gmm.templePowers[templeType].slowEffect;
        slowDuration = GeneralMagicManager._gmm.templePowers[templeType].slowDuration;

        moralBonus = GeneralMagicManager._gmm.templePowers[templeType].auraMoralModifier;
        armorAndResistanceBonus = GeneralMagicManager._gmm.templePowers[templeType].auraDefenseBonus;
    }

    /// <summary>
    /// Runs InitFX, which reads tower.towerName and tower.towerSprite, so both must be set by the
    /// time this is called.
    /// </summary>
    public void LateInitMagicTower()
    {
        InitFX();
    }

    /// <summary>
    /// Scales all the aura visuals and the range collider by the effective range, which is
    /// towerRange * (1 + rangeModifier).
    /// </summary>
    public void ResizeAura()
    {
        ParticleSystem.ShapeModule sModule = auraParticles_1.shape;
        // For example, towerRange 1.2 and rangeModifier 0.25 give a factor of 1.5, so the shape
        // radius becomes 65 * 1.5 = 97.5 and the particle start sizes below become 19 * 1.5 =
        // 28.5.
        sModule.radius = baseShapeRadius * tower.towerRange * (1f + tower.rangeModifier);

        ParticleSystem.MainModule mModule = auraParticles_2.main;
        mModule.startSize = particlesSize * tower.towerRange * (1f + tower.rangeModifier);

        ParticleSystem.MainModule mModule2 = auraParticles_3.main;
        mModule2.startSize =particlesSize * tower.towerRange * (1f + tower.rangeModifier);

        ParticleSystem.MainModule mModule3 = auraParticles_4.main;
        mModule3.startSize = particlesSize * tower.towerRange * (1f + tower.rangeModifier);
        // The map's rangeReference gives the footprint for a range of 1. It scales the collider's
        // x and z, while the height stays fixed at 40.
        var w = MapManager.mm.rangeReference.x;
        var h = MapManager.mm.rangeReference.z;

        areaOfEffect.localScale = new Vector3(w * tower.towerRange * (1f + tower.rangeModifier), 40f, h * tower.towerRange * (1f + tower.rangeModifier));
    }

    /// <summary>
    /// Switches to another temple type's stats and reconfigures every allied effect already
    /// applied. Each effect first has its current modifiers removed and is then configured and
    /// applied again, so the old bonuses are replaced rather than stacked. Entries in the effect
    /// dictionaries are not touched.
    /// </summary>
    public void UpdateMagicTower(int type)
    {
        templeType = type;
        slowEffect = GeneralMagicManager._gmm.templePowers[templeType].slowEffect;
        slowDuration = GeneralMagicManager._gmm.templePowers[templeType].slowDuration;
        moralBonus = GeneralMagicManager._gmm.templePowers[templeType].auraMoralModifier;
        armorAndResistanceBonus = GeneralMagicManager._gmm.templePowers[templeType].auraDefenseBonus;

        foreach(EffectOnBuilders es in buildersEffectsInArea.Values){
            if(es != null){
                es.RemoveModifiers();
                AuraEffectOnBuilder(es);
            }
        }
        foreach(EffectOnSoldiers es in soldiersEffectsInArea.Values)
        {
            if(es != null){
                es.RemoveModifiers();
                AuraEffectOnSoldier(es);
            }
        }
        foreach (EffectOnTowers es in towersEffectsInArea.Values)
        {
            if (es != null)
            {
                es.RemoveModifiers();
                AuraEffectOnTower(es);
            }
        }
        // The tower's name may differ after an upgrade, so the effects are placed and sized again.
        InitFX();
    }


    /// <summary>
    /// A builder with no temple aura gets the blessing at once. A builder that already has one
    /// waits in buildersInArea until FixedUpdate finds its flag clear. AddDefender and AddTower
    /// follow the same pattern.
    /// </summary>
    public void AddBuilder(Builder target)
    {
        if (!target.hasTempleAura)
        {
            AuraOnBuilder(target); 
            return;
        }
        buildersInArea.Add(target);
    }

    public void AddDefender(SoldierManager target)
    {
        if (!target.hasTempleAura)
        {
            AuraOnSoldier(target);
            return;
        }
        soldiersInArea.Add(target);
    }

    public void AddTower(TowerManager target)
    {
        if (!target.hasTempleAura)
        {
            AuraOnTower(target);
            return;
        }
        towersInArea.Add(target);
    }

    public void AddEnemy(EnemyUnit target)
    {
        // An enemy is handled only if at least one enemy power applies to it: enhanced gold
        // applies to every enemy, magic blocking only to units named "Wood Witch", and reveal only
        // to units that can hide.
        bool test = false;
        if (hasEnhanceGold == true)
        {
            test = true;
        }
        if(hasBlockMagic == true && target.unitName == "Wood Witch")
        {
            test = true;
        }
        if(hasRevealEnemies == true && target.canHide == true)
        {
            test = true;
        }
        if(test == true){
            // Uncursed enemies are cursed right away. Enemies already carrying a temple curse wait
            // in unitsInArea for FixedUpdate.
            if (!target.hasTempleCurse)
            {
                AuraOnEnemy(target);
                return;
            }
            unitsInArea.Add(target);
        }
        
    }



    /// <summary>
    /// Drops the builder from this manager. A tracked aura is taken off at once, and a builder that
    /// was only pending is simply removed from the list.
    /// </summary>
    public void RemoveBuilder(Builder target)
    {
        if (buildersEffectsInArea.ContainsKey(target)){
            EffectOnBuilders script = buildersEffectsInArea[target];
            buildersEffectsInArea.Remove(target);

            // Aura effects are created with hasDuration false, so they end when the target leaves.
            // Timed effects are left to run out on their own.
            if (script.hasDuration == false){
                script.RemoveModifiers();
                script.RemoveEffect();
            }
        }else{
            buildersInArea.Remove(target);
        }


    }

    public void RemoveDefender(SoldierManager target)
    {
        if (soldiersEffectsInArea.ContainsKey(target))
        {
            EffectOnSoldiers script = soldiersEffectsInArea[target];
            soldiersEffectsInArea.Remove(target);

            if (script.hasDuration == false)
            {
                script.RemoveModifiers();
                script.RemoveEffect();
            }
        }
        else
        {
            soldiersInArea.Remove(target);
        }
    }

    /// <summary>
    /// Same handling as RemoveBuilder, for towers.
    /// </summary>
    public void RemoveTower(TowerManager target)
    {
        if (towersEffectsInArea.ContainsKey(target))
        {
            EffectOnTowers script = towersEffectsInArea[target];
            towersEffectsInArea.Remove(target);

            if (script.hasDuration == false && script != null)
            {
                script.RemoveModifiers();
                script.RemoveEffect();
            }
        }
        else
        {
            towersInArea.Remove(target);
        }
    }

    /// <summary>
    /// Same handling as RemoveBuilder, for enemies and their curses.
    /// </summary>
    public void RemoveEnemy(EnemyUnit target)
    {
        if (enemiesEffectsInArea.ContainsKey(target))
        {
            EffectOnUnit script = enemiesEffectsInArea[target];
            enemiesEffectsInArea.Remove(target);

            if (script.hasDuration == false)
            {
                script.RemoveModifiers();
                script.RemoveEffect();
            }
        }
        else
        {
            unitsInArea.Remove(target);
        }
    }

    /// <summary>
    /// Places the power FX, the lightning start point and the range collider for the three named
    /// tower variants, then resizes the aura. Any other towerName leaves positions and sizes
    /// unchanged.
    /// </summary>
    public void InitFX()
    {

        switch (tower.towerName)
        {
            case "Shrine":
                // The depth is the sprite's world z minus 2, which keeps the effect in front of
                // the tower sprite.
                powerFX.transform.localPosition = new Vector3(4f,-10f, tower.towerSprite.transform.position.z-2f);
                templeAura.transform.localPosition = new Vector3(0f, -28f, tower.towerSprite.transform.position.z - 2f);
                start.transform.localPosition = new Vector3(4f, -10f, tower.towerSprite.transform.position.z-2f);
                areaOfEffect.localPosition = new Vector3(0f, -28f, 0f);
                ResizeAura();
                break;
            case "Temple":
                powerFX.transform.localPosition = new Vector3(-1f, 13f, tower.towerSprite.transform.position.z - 2f);
                start.transform.localPosition = new Vector3(-1f, 13f, tower.towerSprite.transform.position.z-2f);
                areaOfEffect.localPosition = new Vector3(0f, -28f, 0f);
                ResizeAura();
                break;
            case "Battle Temple":
                powerFX.transform.localPosition = new Vector3(-1f, 52f, tower.towerSprite.transform.position.z - 2f);
                start.transform.localPosition = new Vector3(-1f, 52f, tower.towerSprite.transform.position.z-2f);
                areaOfEffect.localPosition = new Vector3(0f, -28f, 0f);
                ResizeAura();
                break;
        }
        
    }

    /// <summary>
    /// Turns on one power by number. Powers 0 and 4 also push the change into the allied effects
    /// already applied, while 1 to 3 only set flags that later effects read. Numbers outside 0 to 4
    /// do nothing.
    /// </summary>
    public void AddPower(int power)
    {
        switch (power)
        {
            //ENEMIES
            case 0: //immunity to magic
                hasBlockMagic = true;
                tower.hasMagicProtection = true;
                // Existing blessings get magic blocking right away. New blessings get it through
                // the hasBlockMagic flag in the AuraEffectOn methods.
                foreach (EffectOnSoldiers es in soldiersEffectsInArea.Values)
                {
                    es.AddBlockMagic();
                }
                foreach (EffectOnTowers es in towersEffectsInArea.Values)
                {
                    es.AddBlockMagic();
                }
                foreach (EffectOnBuilders es in buildersEffectsInArea.Values)
                {
                    es.AddBlockMagic();
                }
                break;
            case 1: //enhance gold
                // Enemy power flags are read by AddEnemy when it filters enemies and by
                // AuraEffectOnEnemy. Curses that already exist keep their earlier settings.
                hasEnhanceGold = true;
                break;
            case 2: //reveal enemies
                hasRevealEnemies = true;
                break;


            //MORAL
            case 3: //martyrdom
                // Martyrdom is pushed to soldiers only. Builder and tower effects never receive
                // it.
                hasMartyrdom = true;
                foreach (EffectOnSoldiers es in soldiersEffectsInArea.Values)
                {
                    es.AddMartyrDom();
                }
                break;
            case 4: //immunity to moral attacks
                hasMoralProtection = true;
                tower.hasMoralProtection = true;
                foreach (EffectOnSoldiers es in soldiersEffectsInArea.Values)
                {
                    es.AddBlockMoral();
                }
                foreach (EffectOnTowers es in towersEffectsInArea.Values)
                {
                    es.AddBlockMoral();
                }
                foreach (EffectOnBuilders es in buildersEffectsInArea.Values)
                {
                    es.AddBlockMoral();
                }
                break;
        }
    }

    /// <summary>
    /// Shows or hides the temple aura visual and records the state in auraVisible.
    /// </summary>
    public void ToggleAura(bool val)
    {
        if (val)
        {
            auraVisible = true;
            templeAura.gameObject.SetActive(true);
        }
        else
        {
            auraVisible = false;
            templeAura.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that sets powerFX active after the delay. It is started twice in a row, once to
    /// show and once to hide, to make a timed flash.
    /// </summary>
    public IEnumerator TogglePowerFX(bool val, float delay)
    {
        yield return new WaitForSeconds(delay);
        powerFX.gameObject.SetActive(val);
    }

    public IEnumerator ToggleLightning(bool val, float delay)
    {
        yield return new WaitForSeconds(delay);
        lightningBoltEffect.gameObject.SetActive(val);
    }

    /// <summary>
    /// Temple types 0 and 1 strike only the first entry of unitsInArea. Any other type strikes
    /// every entry, and each strike starts its own FX coroutines.
    /// </summary>
    public void SlowEffect()
    {
        if (templeType == 0 || templeType == 1)
        {
            if (unitsInArea != null && unitsInArea.Count > 0)
            {
                AttackSlowEffect(unitsInArea[0]);
            }
        }
        else
        {
            if (unitsInArea != null && unitsInArea.Count > 0)
            {
                foreach(EnemyUnit unit in unitsInArea)
                {
                    AttackSlowEffect(unit);
                }
            }
        }
    }

    /// <summary>
    /// Casts one timed slow. It flashes the power FX for 1.5 s and a lightning bolt for 0.15 s,
    /// aimed at the target's sprite, then attaches a slow effect to the target.
    /// </summary>
    public void AttackSlowEffect(EnemyUnit target)
    {
        
        StartCoroutine(TogglePowerFX(true, 0f));
        StartCoroutine(TogglePowerFX(false, 1.5f));

        // "Krovan Glider" units are drawn through gliderScript.spriteTransform, so every position
        // and parent in this method uses that transform for them.
        if (target.unitName != "Krovan Glider")
        {
            end.position = target.unitSpriteTransform.position;
        }
        else
        {
            end.position = target.gliderScript.spriteTransform.position;
        }

        StartCoroutine(ToggleLightning(true, 0f));
        StartCoroutine(ToggleLightning(false, .15f));

        GameObject instanceEffect = null;
        if (target.unitName == "Krovan Glider")
        {
            instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, target.gliderScript.spriteTransform.position, Quaternion.identity);
            instanceEffect.transform.SetParent(target.gliderScript.spriteTransform);
        }
        else
        {
            instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, target.unitSpriteTransform.position, Quaternion.identity);
            instanceEffect.transform.SetParent(target.unitSpriteTransform);
        }
 
        // The effect is timed and is never stored in enemiesEffectsInArea. RemoveEnemy and
        // ClearStructures therefore leave it alone, and it ends only when its duration runs out.
        EffectOnUnit instanceScript = instanceEffect.GetComponent<EffectOnUnit>();

        instanceScript.InitEffect(target);

        // slowEffect is a negative speed modifier; the default -0.15 lowers the speed modifier by
        // 0.15 for slowDuration seconds.
        instanceScript.speedModifier = slowEffect;
        instanceScript.duration = slowDuration;
        instanceScript.hasDuration = true;
        instanceScript.castingTower = tower;

        GameObject effectFront = null;
        if (target.unitName != "Krovan Glider")
        {
            // The slow visual sits below the unit: 7 units for ground units and 15 for gliders. It
            // is parented to the effect so it goes away with it.
            effectFront = Instantiate(slowEffectFX, target.unitTransform.position + new Vector3(0f, -7f, 0f), Quaternion.identity);
        }
        else
        {
            effectFront = Instantiate(slowEffectFX, target.gliderScript.spriteTransform.position + new Vector3(0f, -15f, 0f), Quaternion.identity);
        }
        effectFront.transform.SetParent(instanceEffect.transform);
        effectFront.transform.localRotation = Quaternion.AngleAxis(50f, new Vector3(1f, 0f, 0f));

        // Modifiers are applied only after every field above has been set, so they use the final
        // slow values.
        instanceScript.ApplyModifiers();
    }


    /// <summary>
    /// Creates a blessing effect on the builder's sprite, records it in the builder's own effects
    /// list and in buildersEffectsInArea, and adds the bless visual.
    /// </summary>
    public void AuraOnBuilder(Builder target)
    {
        GameObject instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnBuildersPrefab, target.builderTransform.position, Quaternion.identity);
        instanceEffect.transform.SetParent(target.spriteTransform);

        EffectOnBuilders instanceScript = instanceEffect.GetComponent<EffectOnBuilders>();
        instanceScript.InitEffect(target);
        target.effects.Add(instanceScript);

        AuraEffectOnBuilder(instanceScript);

        // An existing entry for this builder is replaced with the new effect. A plain Add would
        // fail if the builder were already a key.
        if (buildersEffectsInArea.ContainsKey(target))
        {
            buildersEffectsInArea[target] = instanceScript;
        }
        else
        {
            buildersEffectsInArea.Add(target, instanceScript);
        }

        // The bless visual gets a small offset and a -140 degree tilt around x. The soldier and
        // enemy versions use the same values.
        var fxObj = Instantiate(blessEffectOnUnit, target.spriteTransform.position + new Vector3(1.5f, -0.8f, -1f), Quaternion.identity);
        fxObj.transform.SetParent(instanceEffect.transform);
        fxObj.transform.localRotation = Quaternion.AngleAxis(-140f, new Vector3(1f, 0f, 0f));
    }

    /// <summary>
    /// Configures a blessing as an untimed temple aura using the current bonuses and power flags,
    /// then applies it. The soldier and tower versions below do the same, and only the soldier one
    /// also passes martyrdom.
    /// </summary>
    public void AuraEffectOnBuilder(EffectOnBuilders script)
    {
        script.hasDuration = false;

        script.moralModifier = moralBonus;
        script.defenseBonus = armorAndResistanceBonus;
        script.isTempleAura = true;

        script.moralProtection = hasMoralProtection;
        script.magicProtection = hasBlockMagic;

        script.ApplyModifiers();
    }

    /// <summary>
    /// Same as AuraOnBuilder, for soldiers. It uses Dictionary.Add, so the soldier must not already
    /// have an entry in soldiersEffectsInArea.
    /// </summary>
    public void AuraOnSoldier(SoldierManager target)
    {
        GameObject instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnSoldiersPrefab, target.soldierTransform.position, Quaternion.identity);
        instanceEffect.transform.SetParent(target.soldierSprite);

        EffectOnSoldiers instanceScript = instanceEffect.GetComponent<EffectOnSoldiers>();
        instanceScript.InitEffect(target);

        AuraEffectOnSoldier(instanceScript);

        soldiersEffectsInArea.Add(target, instanceScript);

        var fxObj = Instantiate(blessEffectOnUnit, target.soldierSprite.position + new Vector3(1.5f, -0.8f, -1f), Quaternion.identity);
        fxObj.transform.SetParent(instanceEffect.transform);
        fxObj.transform.localRotation = Quaternion.AngleAxis(-140f, new Vector3(1f, 0f, 0f));

    }

    public void AuraEffectOnSoldier(EffectOnSoldiers script)
    {
        script.hasDuration = false;

        script.moralModifier = moralBonus;
        script.defenseBonus = armorAndResistanceBonus;
        script.isTempleAura = true;

        script.moralProtection = hasMoralProtection;
        script.magicProtection = hasBlockMagic;
        script.hasMartyrdom = hasMartyrdom;

        script.ApplyModifiers();
    }

    /// <summary>
    /// Blesses a tower unless it already has an entry, so a repeated call is ignored.
    /// </summary>
    public void AuraOnTower(TowerManager target)
    {
        if (!towersEffectsInArea.ContainsKey(target))
        {
            // The effect is spawned at the casting tower, then parented to the target and moved to
            // local zero, which places it on the target.
            GameObject instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnTowersPrefab, tower.towerTransform.position, Quaternion.identity);
            instanceEffect.transform.SetParent(target.towerTransform);
            instanceEffect.transform.localPosition = Vector3.zero;

            EffectOnTowers instanceScript = instanceEffect.GetComponent<EffectOnTowers>();
            instanceScript.InitEffect("Aura of Kaer", target);

            AuraEffectOnTower(instanceScript);

            towersEffectsInArea.Add(target, instanceScript);


            GameObject fxObj = null;
            // The bless visual's offset depends on the target's category. For Scout towers the
            // particle mesh scale is also set to 33.
            if (target.category == "Artillery")
            {
                fxObj = Instantiate(blessEffectOnTower, target.towerSprite.position + new Vector3(0f, -6f, -2f), Quaternion.identity);

            }
            else if (target.category == "Archery")
            {
                fxObj = Instantiate(blessEffectOnTower, target.towerSprite.position + new Vector3(-13f, -7f, -2f), Quaternion.identity);
            }
            else if (target.category == "Scout")
            {
                fxObj = Instantiate(blessEffectOnTower, target.towerSprite.position + new Vector3(-9f, 0f, -2f), Quaternion.identity);
                ParticleSystem.ShapeModule sModule = fxObj.GetComponentInChildren<ParticleSystem>().shape;
                sModule.meshScale = 33f;
            }
            fxObj.transform.SetParent(instanceEffect.transform);
            fxObj.transform.localRotation = Quaternion.AngleAxis(-140f, new Vector3(1f, 0f, 0f));

            
        }
    }

    public void AuraEffectOnTower(EffectOnTowers script)
    {
        script.hasDuration = false;

        script.moralModifier = moralBonus;
        script.defenseBonus = armorAndResistanceBonus;
        script.isTempleAura = true;

        script.moralProtection = hasMoralProtection;
        script.magicProtection = hasBlockMagic;

        script.ApplyModifiers();
    }

    /// <summary>
    /// Curses an enemy with an untimed effect carrying this manager's enemy power flags. It uses
    /// Dictionary.Add, so the enemy must not already have an entry.
    /// </summary>
    public void AuraOnEnemy(EnemyUnit target)
    {
        GameObject instanceEffect = Instantiate(EnemyUnitAbilitiesManager._manager.effectOnUnitsPrefab, target.unitSpriteTransform.position, Quaternion.identity);
        instanceEffect.transform.SetParent(target.unitSpriteTransform);

        EffectOnUnit instanceScript = instanceEffect.GetComponent<EffectOnUnit>();
        instanceScript.InitEffect(target);

        AuraEffectOnEnemy(instanceScript);

        enemiesEffectsInArea.Add(target, instanceScript);

        var fxObj = Instantiate(blessEffectOnEnemy, target.unitSpriteTransform.position + new Vector3(1.5f, -0.8f, -1f), Quaternion.identity);
        fxObj.transform.SetParent(instanceEffect.transform);
        fxObj.transform.localRotation = Quaternion.AngleAxis(-140f, new Vector3(1f, 0f, 0f));

    }

    public void AuraEffectOnEnemy(EffectOnUnit script)
    {
        script.hasDuration = false;

        script.isTempleCurse = true;
        script.castingTower = tower;

        script.hasEnhancedGoldOnDeath = hasEnhanceGold;
        script.hasRevealHiddenEnemy = hasRevealEnemies;
        script.hasBlockMagic = hasBlockMagic;

        script.ApplyModifiers();
    }

    /// <summary>
    /// Rechecks the pending targets every physics step. Each target whose aura or curse flag is now
    /// clear gets this manager's effect and leaves its pending list.
    /// </summary>
    private void FixedUpdate()
    {
        if (buildersInArea.Count > 0)
        {
            // The loop runs backward so that RemoveAt does not shift entries that have not been
            // checked yet.
            for (int i = buildersInArea.Count-1; i >= 0 ; i-- )
            {
                if (!buildersInArea[i].hasTempleAura)
                {
                    AuraOnBuilder(buildersInArea[i]);
                    buildersInArea.RemoveAt(i);
                }
            }
        }
        if (soldiersInArea.Count > 0)
        {
            for (int i = soldiersInArea.Count - 1; i >= 0; i--)
            {
                if (!soldiersInArea[i].hasTempleAura)
                {
                    AuraOnSoldier(soldiersInArea[i]);
                    soldiersInArea.RemoveAt(i);
                }
            }
        }

        if (towersInArea.Count > 0)
        {
            for (int i = towersInArea.Count - 1; i >= 0; i--)
            {
                if (!towersInArea[i].hasTempleAura)
                {
                    AuraOnTower(towersInArea[i]);
                    towersInArea.RemoveAt(i);
                }
            }
        }

        if (unitsInArea.Count > 0)
        {
            for (int i = unitsInArea.Count - 1; i >= 0; i--)
            {
                if (!unitsInArea[i].hasTempleCurse)
                {
                    AuraOnEnemy(unitsInArea[i]);
                    unitsInArea.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Takes every aura and curse off its target before this object goes away.
    /// </summary>
    private void OnDestroy()
    {
        ClearStructures();
    }

    /// <summary>
    /// A ruined tower hides its range, aura and power FX and drops every effect and pending target.
    /// When restored, the range comes back, and the aura is shown only if the tower is selected.
    /// </summary>
    public void MagicInRuins(bool val)
    {
        if (val)
        {
            areaOfEffect.gameObject.SetActive(false);
            templeAura.gameObject.SetActive(false);
            powerFX.gameObject.SetActive(false);
            ClearStructures();
        }
        else
        {
            areaOfEffect.gameObject.SetActive(true);
            if (tower.towerSelected)
            {
                templeAura.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Removes the modifiers and the effect for every tracked target, then empties all the
    /// dictionaries and pending lists.
    /// </summary>
    public void ClearStructures()
    {
        //  builders
        foreach (EffectOnBuilders es in buildersEffectsInArea.Values)
        {
            // Effects whose objects have already been destroyed compare equal to null in Unity, so
            // they are skipped.
            if (es != null)
            {
                es.RemoveModifiers();
                es.RemoveEffect();
            }
        }
        foreach (EffectOnSoldiers es in soldiersEffectsInArea.Values)
        {
            if (es != null)
            {
                es.RemoveModifiers();
                es.RemoveEffect();
            }
        }
        foreach (EffectOnUnit es in enemiesEffectsInArea.Values)
        {
            if (es != null)
            {
                es.RemoveModifiers();
                es.RemoveEffect();
            }
        }
        foreach (EffectOnTowers es in towersEffectsInArea.Values)
        {
            if (es != null)
            {
                es.RemoveModifiers();
                es.RemoveEffect();
            }
        }
        // The dictionaries are cleared only after all the loops above have finished, because a
        // dictionary cannot be changed while it is being enumerated.
        buildersEffectsInArea.Clear();
        soldiersEffectsInArea.Clear();
        enemiesEffectsInArea.Clear();
        towersEffectsInArea.Clear();

        buildersInArea.Clear();
        soldiersInArea.Clear();
        unitsInArea.Clear();
        towersInArea.Clear();
    }
}
