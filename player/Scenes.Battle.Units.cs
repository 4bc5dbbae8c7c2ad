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
        // What the temples' auras meet: a builder's and a tower's tagged colliders.
        Tagged(soldiers.builderObject, "Builder");
        Tagged(GameObject.Find("MainBuildingManager").GetComponent<MainBuildingManager>().towerPrefab, "buildingCollider");
        // The effects that auras, curses and slows put on their targets.
        var effects = (EnemyUnitAbilitiesManager)UnityEngine.Object.FindObjectOfType(typeof(EnemyUnitAbilitiesManager))
            ?? Add("EnemyUnitAbilitiesManager", typeof(EnemyUnitAbilitiesManager)).GetComponent<EnemyUnitAbilitiesManager>();
        effects.effectOnUnitsPrefab = Bundles.Prefab("EffectOnUnit", typeof(EffectOnUnit));
        effects.effectOnTowersPrefab = Bundles.Prefab("EffectOnTowers", typeof(EffectOnTowers));
        effects.effectOnBuildersPrefab = Bundles.Prefab("EffectOnBuilders", typeof(EffectOnBuilders));
        effects.effectOnSoldiersPrefab = Bundles.Prefab("EffectOnSoldiers", typeof(EffectOnSoldiers));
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
