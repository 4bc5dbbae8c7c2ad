using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the soldiers, the hero's knights, the scouting and the new units' bubbles.</summary>
    static void BattleUnits()
    {
        // The barracks' soldier, its ghost while it is placed, and the portraits it draws one from.
        var soldiers = GameObject.Find("SoldierUnitsManager").GetComponent<SoldierUnitsManager>();
        soldiers.soldierObject = SoldierPrefab();
        soldiers.soldierPlaceholder = EngineHost.CreatePrefab("SoldierPlaceHolder");
        Part(soldiers.soldierPlaceholder, "Sprite");
        SceneFiller.Sizes["SoldierUnitsManager.soldierPortraits"] = 3;
        // What the temples' auras and the enemies' ranges meet: a builder's and a tower's tagged colliders; the builder's is off
        // while it is dead, and its death clip ends with BuilderActions.Death.
        var builder = soldiers.builderObject.GetComponent<Builder>();
        builder.colliderObject = Tagged(soldiers.builderObject, "Builder");
        soldiers.builderObject.AddComponent<BuilderActions>().builder = builder;
        // A free enemy that meets the builder (its trigger, off with the collider while he is dead) strikes him.
        Area(builder.colliderObject, "BuilderCollider", 8f).AddComponent<BuilderCollider>().builder = builder;
        soldiers.builderObject.AddComponent<DeathClip>();
        Tagged(GameObject.Find("MainBuildingManager").GetComponent<MainBuildingManager>().towerPrefab, "buildingCollider");
        // The effects that auras, curses and slows put on their targets.
        var effects = (EnemyUnitAbilitiesManager)UnityEngine.Object.FindObjectOfType(typeof(EnemyUnitAbilitiesManager))
            ?? Add("EnemyUnitAbilitiesManager", typeof(EnemyUnitAbilitiesManager)).GetComponent<EnemyUnitAbilitiesManager>();
        effects.effectOnUnitsPrefab = Bundles.Prefab("EffectOnUnit", typeof(EffectOnUnit));
        effects.effectOnTowersPrefab = Bundles.Prefab("EffectOnTowers", typeof(EffectOnTowers));
        effects.effectOnBuildersPrefab = Bundles.Prefab("EffectOnBuilders", typeof(EffectOnBuilders));
        effects.effectOnSoldiersPrefab = Bundles.Prefab("EffectOnSoldiers", typeof(EffectOnSoldiers));
        var prefabs = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>().enemiesPrefabs;
        // The marauder's probe, a sphere around it that the towers' ranges meet before its collider; its elusive ability, which
        // the probe sets off (a special activation: it stops, waits for the tower's shot or its wait's end, then sprints), and
        // its looter ability, which steals gold as it hits the castle. The abilities' values are the prefab's (the units' data
        // gives none).
        var marauder = prefabs["Marauder"].GetComponent<EnemyUnit>();
        var probe = Tagged(marauder.gameObject, "marauderProbe");
        probe.GetComponent<SphereCollider>().radius = 32f;
        probe.AddComponent<MarauderProbeCollider>().unit = marauder;
        var elusive = Ability(marauder.gameObject, "Elusive");
        elusive.elusiveMaxWait = 3f;
        elusive.duration = 4f;
        elusive.speedModifier = 0.5f;
        marauder.marauderScript.elusive = elusive;
        marauder.onSpecialActivationAbilities.Add(elusive);
        var looter = Ability(marauder.gameObject, "Looter");
        looter.minStolenGold = 10;
        looter.maxStolenGold = 20;
        marauder.onCastleHitAbilities.Add(looter);
        // The rabid hound's rabies, the first of its on-attack abilities, which its bite (its attack clip) passes on: damage every
        // second for a while.
        var hound = prefabs["Rabid Hound"].GetComponent<EnemyUnit>();
        var rabies = Ability(hound.gameObject, "Rabies");
        rabies.duration = 5f;
        rabies.damage = 2;
        rabies.damageRate = 1f;
        hound.onAttackAbilities.Add(rabies);
        hound.unitSpriteTransform.GetComponent<AttackClips>().shot = false;
        // A bite reaches no further than the hound: its range trigger is off, and it meets builders and soldiers through their triggers.
        hound.rangeCollider.enabled = false;
        // The steam carriage's cannon range and front bumper, which its turns place and size; its attack clip is the cannon's
        // shot, and its turning clip ends the turn.
        var tank = prefabs["Steam Carriage"].GetComponent<Tank>();
        var cannon = TriggerBox<UnitRangeCollider>(tank.gameObject, "ShootingCollider", Vector3.one);
        cannon.unit = tank.thisEnemy;
        tank.shootingCollider = cannon.GetComponent<BoxCollider>();
        var bumper = TriggerBox<TankBumper>(tank.gameObject, "BumperCollider", Vector3.one);
        bumper.tank = tank;
        tank.bumperCollider = bumper.GetComponent<BoxCollider>();
        tank.thisEnemy.unitSpriteTransform.GetComponent<AttackClips>().shot = true;
        tank.thisEnemy.unitSpriteTransform.gameObject.AddComponent<TurnClip>();
        // The hussar's pistol range and sword reach ahead of it, which its turns place, and the clips of its trot's shot and slash.
        var hussar = prefabs["Hussar"].GetComponent<Hussar>();
        var pistol = TriggerBox<HussarCollider>(hussar.gameObject, "ShootingCollider", new Vector3(100, 50, 40));
        pistol.ranged = true;
        pistol.unit = hussar.thisEnemy;
        hussar.shootingCollider = pistol.transform;
        var sword = TriggerBox<HussarCollider>(hussar.gameObject, "SwordCollider", new Vector3(40, 30, 40));
        sword.unit = hussar.thisEnemy;
        hussar.swordCollider = sword.transform;
        var sprite = hussar.thisEnemy.unitSpriteTransform.gameObject;
        var shooting = sprite.AddComponent<AttackClips>();
        shooting.state = "trotShooting";
        shooting.shot = true;
        var slashing = sprite.AddComponent<AttackClips>();
        slashing.state = "trotSlashing";
        slashing.shot = false;
        // The knights of the hero's charge.
        var powers = Add("CooldownAbilitiesManager", typeof(CooldownAbilitiesManager)).GetComponent<CooldownAbilitiesManager>();
        powers.knightPrefab = KnightPrefab();
        // The bubbles of the wave's new units (five at most), each (named u1 to u5, as its button's hover reads it) with the
        // unit's portrait and its button, hidden until its animator's "open" and after its "hidden"; the enemies' portraits, by name.
        var bubbles = Add("NewUnitsUIManager", typeof(NewUnitsUIManager)).GetComponent<NewUnitsUIManager>();
        bubbles.newUnitsBubbles = new List<Animator>();
        bubbles.bubblesImages = new List<UnityEngine.UI.Image>();
        for (int i = 0; i < 5; i++)
        {
            var bubble = UI(bubbles, "u" + (i + 1), typeof(Animator));
            bubble.SetActive(false);
            var animator = bubble.GetComponent<Animator>();
            bubbles.newUnitsBubbles.Add(animator);
            bubbles.bubblesImages.Add(UI(bubble.transform, "Portrait").GetComponent<UnityEngine.UI.Image>());
            typeof(NewUnitsUIManager).GetField("u" + (i + 1)).SetValue(bubbles, UI(bubble.transform, "Button", typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>());
            Triggers(bubbles.gameObject, () => animator, "open", "hidden", on => bubble.SetActive(on));
        }
        Icons(GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>().enemiesSprites, "Units");
        // The scouts' arrows along the paths, and the paths' icons by path type (0 to 6).
        GameObject.Find("ScoutingManager").GetComponent<ScoutingManager>().arrowPrefab = ArrowPrefab();
        SceneFiller.Sizes["ScoutingManager.pathIcons"] = 7;
        // The paths shower's marker, which it names PathMarker_N by its path: a click on its icon opens the scouts' report.
        var marker = EngineHost.CreatePrefab("PathMarker");
        EngineHost.CreatePrefab("Marker", marker.transform).AddComponent<UnityEngine.UI.Image>().gameObject.AddComponent<PathMarkerInteractionHandler>();
        SceneFiller.FillPrefab(marker);
        Add("PathsShower", typeof(PathsShower)).GetComponent<PathsShower>().pathMarkerPrefab = marker;
        // The scouting report's rows, one for each kind of unit, in its panel.
        SceneFiller.Panels.Add("ScoutingReportUI.reportPanel");
        SceneFiller.Sizes["ScoutingReportUI.enemiesScouted"] = Names("Units").Count();
    }

    /// <summary>An enemy's ability of that name, on the unit's prefab.</summary>
    static EnemyUnitAbility Ability(GameObject unit, string name)
    {
        var ability = unit.AddComponent<EnemyUnitAbility>();
        ability.unit = unit.GetComponent<EnemyUnit>();
        ability.abilityName = name;
        SceneFiller.FillPrefab(unit);
        return ability;
    }

    /// <summary>A trigger box of that size, a child of the prefab, with the script that takes its messages.</summary>
    static T TriggerBox<T>(GameObject prefab, string name, Vector3 size) where T : Component
    {
        var box = EngineHost.CreatePrefab(name, prefab.transform).AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return box.gameObject.AddComponent<T>();
    }

    /// <summary>An enemy's bullet: it flies to its target on its own transform, with its sprite.</summary>
    static GameObject BulletPrefab()
    {
        var prefab = EngineHost.CreatePrefab("Bullet");
        var bullet = prefab.AddComponent<UnitBullet>();
        bullet.thisTransform = prefab.transform;
        bullet.thisSpriteTransform = Part(prefab, "Sprite").transform;
        bullet.speed = 300f;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }

    /// <summary>A collider with the tag, a child of the prefab, that the triggers of auras and enemies meet.</summary>
    static GameObject Tagged(GameObject prefab, string tag)
    {
        var collider = EngineHost.CreatePrefab("Collider" + tag, prefab.transform);
        collider.tag = tag;
        collider.AddComponent<SphereCollider>().radius = 8f;
        return collider;
    }

    /// <summary>A soldier: it walks on its own transform, its trigger engages the enemies that come near, its tagged collider is met.</summary>
    static GameObject SoldierPrefab()
    {
        var soldier = EngineHost.CreatePrefab("Soldier");
        var range = soldier.AddComponent<SphereCollider>();
        range.isTrigger = true;
        range.radius = 24f;
        var manager = soldier.AddComponent<SoldierManager>();
        manager.soldierTransform = soldier.transform;
        manager.soldierRangeCollider = soldier;
        manager.soldierCollider = Tagged(soldier, "Defender");
        // Its sprite plays the animations, whose events (the blow, the end of the attack, the death) SoldierActions hands on.
        var sprite = Part(soldier, "Sprite");
        manager.soldierSpriteRenderer = sprite.GetComponent<SpriteRenderer>();
        manager.soldierSprite = sprite.transform;
        manager.soldierAnimator = sprite.AddComponent<Animator>();
        sprite.AddComponent<SoldierActions>().soldier = manager;
        manager.healthBarScript = EngineHost.CreatePrefab("HealthBar", soldier.transform).AddComponent<HealthBar>();
        SceneFiller.FillPrefab(soldier);
        return soldier;
    }

    /// <summary>A path arrow (or probe): hidden until sent, its sprite, and the collider that a scout tower's range meets.</summary>
    static GameObject ArrowPrefab()
    {
        var arrow = EngineHost.CreatePrefab("PathArrow");
        arrow.tag = "pathElement";
        arrow.AddComponent<SphereCollider>().radius = 4f;
        arrow.AddComponent<PathArrow>().arrowSprite = arrow.AddComponent<SpriteRenderer>();
        SceneFiller.FillPrefab(arrow);
        arrow.SetActive(false);
        return arrow;
    }

    /// <summary>A knight: it walks on its own transform, with its sprite and the trigger that meets the enemies.</summary>
    static GameObject KnightPrefab()
    {
        var knight = EngineHost.CreatePrefab("Knight");
        var manager = knight.AddComponent<Knight>();
        manager.unitTransform = knight.transform;
        manager.spriteTransform = Part(knight, "Sprite").transform;
        Area(knight, "Collider", 8f).AddComponent<KnightCollider>().knight = manager;
        SceneFiller.FillPrefab(knight);
        return knight;
    }
}

/// <summary>
/// An enemy's attack clips, which the engine's Animator stand-in does not play: the attack trigger of the sprite's animator plays
/// the clip of the unit's state, a shot (Shoot) while it shoots (state 3) or a blow (CauseDamage) in melee, where the unit's kind
/// has one attack (the steam carriage's cannon and the glider's bomb are shots, the rabid hound's bite a blow); a state's bool
/// (the hussar's trotShooting, trotSlashing) plays its own clip, a shot or a blow, while it is on. Each ends with EndAttack,
/// events called on the sprite's UnitActions as the engine calls animation events.
/// </summary>
public class AttackClips : MonoBehaviour
{
    const float hitTime = 0.3f, clipTime = 0.5f;
    /// <summary>The bool whose state plays the clip (the attack trigger where none), and whether its hit is a shot where the state does not tell it.</summary>
    public string state;
    public bool? shot;
    UnitActions events;
    float timer = -1;
    bool hit;

    void Update()
    {
        events ??= GetComponent<UnitActions>();
        var animator = GetComponent<Animator>();
        if (timer < 0 && animator.GetBool(state ?? "attack"))
        {
            if (state == null)
                animator.ResetTrigger("attack");
            timer = 0;
            hit = false;
        }
        if (timer < 0)
            return;
        timer += Time.deltaTime;
        if (!hit && timer >= hitTime)
        {
            hit = true;
            if (shot ?? events.unit.unitState == 3)
                events.Shoot();
            else
                events.CauseDamage();
        }
        if (timer >= clipTime)
        {
            timer = -1;
            events.EndAttack();
        }
    }
}

/// <summary>The steam carriage's turning clip, which the engine's Animator stand-in does not play: while it turns, the clip plays and ends with UnitActions.EndOfRotation.</summary>
public class TurnClip : MonoBehaviour
{
    const float clipTime = 1f;
    UnitActions events;
    float timer;

    void Update()
    {
        events ??= GetComponent<UnitActions>();
        if (events.unit.tankScript.tankState != TankState.TURNING)
            timer = 0;
        else if ((timer += Time.deltaTime) >= clipTime)
        {
            timer = 0;
            events.EndOfRotation();
        }
    }
}

/// <summary>A builder's death clip, which the engine's Animator stand-in does not play: the death trigger ends, after the clip, with BuilderActions.Death.</summary>
public class DeathClip : MonoBehaviour
{
    const float clipTime = 1f;
    BuilderActions events;
    float timer = -1;

    void Update()
    {
        events ??= GetComponent<BuilderActions>();
        var animator = events.builder.builderAnimator;
        if (timer < 0 && animator.GetBool("death"))
        {
            animator.ResetTrigger("death");
            timer = 0;
        }
        if (timer >= 0 && (timer += Time.deltaTime) >= clipTime)
        {
            timer = -1;
            events.Death();
        }
    }
}
