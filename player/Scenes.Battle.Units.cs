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
        soldiers.builderObject.AddComponent<DeathClip>();
        Tagged(GameObject.Find("MainBuildingManager").GetComponent<MainBuildingManager>().towerPrefab, "buildingCollider");
        // The effects that auras, curses and slows put on their targets.
        var effects = (EnemyUnitAbilitiesManager)UnityEngine.Object.FindObjectOfType(typeof(EnemyUnitAbilitiesManager))
            ?? Add("EnemyUnitAbilitiesManager", typeof(EnemyUnitAbilitiesManager)).GetComponent<EnemyUnitAbilitiesManager>();
        effects.effectOnUnitsPrefab = Bundles.Prefab("EffectOnUnit", typeof(EffectOnUnit));
        effects.effectOnTowersPrefab = Bundles.Prefab("EffectOnTowers", typeof(EffectOnTowers));
        effects.effectOnBuildersPrefab = Bundles.Prefab("EffectOnBuilders", typeof(EffectOnBuilders));
        effects.effectOnSoldiersPrefab = Bundles.Prefab("EffectOnSoldiers", typeof(EffectOnSoldiers));
        // The marauder's elusive ability, which its behaviour queues, and the rabid hound's rabies, the first of its on-attack
        // abilities, which its bite passes on; named as the code names them, with no values (the units' data gives none).
        var prefabs = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>().enemiesPrefabs;
        prefabs["Marauder"].GetComponent<Marauder>().elusive = Ability(prefabs["Marauder"], "Elusive");
        prefabs["Rabid Hound"].GetComponent<EnemyUnit>().onAttackAbilities.Add(Ability(prefabs["Rabid Hound"], "Rabies"));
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
        var collider = EngineHost.CreatePrefab("Collider", knight.transform);
        collider.AddComponent<SphereCollider>().isTrigger = true;
        collider.GetComponent<SphereCollider>().radius = 8f;
        collider.AddComponent<KnightCollider>().knight = manager;
        SceneFiller.FillPrefab(knight);
        return knight;
    }
}

/// <summary>
/// An enemy's attack clips, which the engine's Animator stand-in does not play: the attack trigger plays the clip of the unit's
/// state, a shot (Shoot) while it shoots (state 3) or a blow (CauseDamage) in melee, each ending with EndAttack, events called
/// on the sprite's UnitActions as the engine calls animation events.
/// </summary>
public class AttackClips : MonoBehaviour
{
    const float hitTime = 0.3f, clipTime = 0.5f;
    UnitActions events;
    float timer = -1;
    bool hit;

    void Update()
    {
        events ??= GetComponent<UnitActions>();
        var animator = events.unit.unitAnimator;
        if (timer < 0 && animator.GetBool("attack"))
        {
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
            if (events.unit.unitState == 3)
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
