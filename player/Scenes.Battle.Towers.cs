using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// 04_BattleMap: what the towers' work needs: the upgrade and repair sites, the abilities' prefabs, the artillery's
    /// barrage marker and bursting projectiles, the effects' pools, and the tower's click collider that the stack selector finds.
    /// </summary>
    static void BattleTowers()
    {
        // The panel's five pips of each stat's upgrade levels.
        foreach (string stat in new[] { "damage", "range", "fireRate" })
            SceneFiller.Sizes["TowerUI." + stat + "Upgrades"] = 5;
        // The balloon's ten bomb icons.
        SceneFiller.Sizes["BombardierManager.availableBombsUI"] = 10;
        // The explosions' and debris' effects, pooled by the VFX manager.
        var vfx = Add("VFXManager", typeof(VFXManager)).GetComponent<VFXManager>();
        vfx.e1_prefab = Bundles.Prefab("Explosion", typeof(VFX));
        vfx.e_large_prefab = Bundles.Prefab("ExplosionLarge", typeof(VFX));
        vfx.i1_prefab = Bundles.Prefab("StoneExplosion", typeof(VFX));
        vfx.d1_prefab = Bundles.Prefab("Debris", typeof(VFX));
        var buildings = (MainBuildingManager)Object.FindObjectOfType(typeof(MainBuildingManager));
        buildings.archeryUpdateRepairSite = UpgradeRepairSitePrefab("ArcheryUpdateRepairSite");
        buildings.artilleryUpdateRepairSite = UpgradeRepairSitePrefab("ArtilleryUpdateRepairSite");
        buildings.scoutUpdateRepairSite = UpgradeRepairSitePrefab("ScoutUpdateRepairSite");
        buildings.magicUpdateRepairSite = UpgradeRepairSitePrefab("MagicUpdateRepairSite");
        // The towers' special abilities: each one's object on its tower, and the effects and props they make.
        var abilities = Add("TowerAbilitiesManager", typeof(TowerAbilitiesManager)).GetComponent<TowerAbilitiesManager>();
        abilities.abilityPrefab = AbilityPrefab();
        abilities.PA_Prefab = Bundles.Prefab("PoisonArrow", typeof(FlamePoisonVisuals));
        abilities.FA_Prefab = Bundles.Prefab("FlamingArrow", typeof(FlamePoisonVisuals));
        abilities.BO_Effect_Prefab = Bundles.Prefab("BoilingOilOnUnit", typeof(FlamePoisonVisuals));
        abilities.BO_Prefab = Bundles.Prefab("BoilingOil");
        abilities.C_Prefab = Bundles.Prefab("Caltrops");
        abilities.COS_Prefab = Bundles.Prefab("CloudOfSmoke");
        abilities.COS_Chimney_Prefab = Bundles.Prefab("Chimney");
        abilities.N_Prefab = Bundles.Prefab("Net", typeof(TowerNet));
        abilities.H_HarpoonThrower_Prefab = Bundles.Prefab("HarpoonThrower");
        abilities.H_Harpoon_Prefab = Bundles.Prefab("Harpoon", typeof(Harpoon));
        abilities.CH_Prefab = Bundles.Prefab("CriticalSkull", typeof(CriticalSkull));
        // The artillery's barrage point: the marker that follows the mouse (valid inside the tower's range) and the area fired at.
        var marker = Add("FixedPointFireMarker", typeof(FixedPointFireMarker)).GetComponent<FixedPointFireMarker>();
        marker.markerSprite = Child(marker, "Marker").AddComponent<SpriteRenderer>();
        marker.markerTransform = marker.markerSprite.transform;
        marker.areaSprite = Child(marker, "Area").AddComponent<SpriteRenderer>();
        marker.areaSpriteTransform = marker.areaSprite.transform;
        marker.colliderTransform = Child(marker, "Collider").transform;
        marker.colliderTransform.gameObject.tag = "markerFixedPoint";
        marker.colliderTransform.gameObject.AddComponent<SphereCollider>().radius = 4f;
        marker.gameObject.SetActive(false);
        buildings.fixedPointMarker = marker;
        buildings.fixedPositionArea = EngineHost.CreatePrefab("FixedPositionArea");
        var area = buildings.fixedPositionArea.AddComponent<SphereCollider>();
        area.isTrigger = true;
        area.radius = 40f;
        buildings.fixedPositionArea.AddComponent<FixedPointCollider>();
        var tower = buildings.towerPrefab.GetComponent<TowerManager>();
        // The castle's arrow towers shoot the towers' arrows.
        Add("HQManager", typeof(HQManager)).GetComponent<HQManager>().arrowPrefab = tower.arrowPrefab;
        // The artillery's projectiles fly as a whole and burst on landing: a charge whose trigger collider meets the enemies around it.
        var bomb = BombPrefab();
        foreach (var prefab in new[] { tower.artilleryBulletPrefab, tower.cannonballPrefab, tower.bombardBallPrefab })
        {
            var projectile = prefab.GetComponent<AreaProjectile>();
            projectile.projectileTransform = prefab.transform;
            projectile.bomb = bomb;
        }
        // A click on a tower meets its click collider, a unit square scaled to its base (the scouts' smaller tower sets its own scale).
        var click = tower.towerTransform.Find("Interaction").gameObject;
        click.name = "TowerClickCollider";
        click.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-1, -1), new Vector2(1, -1), new Vector2(1, 1), new Vector2(-1, 1) };
        click.transform.localScale = new Vector3(24, 24, 5);
        tower.towerCollider = click.transform;
    }

    /// <summary>A tower's upgrade and repair site: its manager, the phases it shows, its scaffolding and its building bar of 16 slices.</summary>
    static GameObject UpgradeRepairSitePrefab(string name)
    {
        var site = EngineHost.CreatePrefab(name);
        var bar = EngineHost.CreatePrefab("BuildingBar", site.transform);
        for (int i = 0; i < 16; i++)
            EngineHost.CreatePrefab("Slice" + i.ToString("00"), bar.transform).AddComponent<SpriteRenderer>();
        var manager = site.AddComponent<UpgradeRepairSiteManager>();
        manager.siteTransform = site.transform;
        manager.buildingBar = bar.AddComponent<BuildingBar>();
        manager.barTransform = bar.transform;
        manager.phaseOneRenderer = Part(site, "PhaseOne").GetComponent<SpriteRenderer>();
        manager.phaseTwoRenderer = Part(site, "PhaseTwo").GetComponent<SpriteRenderer>();
        manager.phaseThreeRenderer = Part(site, "PhaseThree").GetComponent<SpriteRenderer>();
        manager.phaseOneTransform = manager.phaseOneRenderer.transform;
        manager.phaseTwoTransform = manager.phaseTwoRenderer.transform;
        manager.phaseThreeTransform = manager.phaseThreeRenderer.transform;
        EngineHost.CreatePrefab("Interaction", site.transform).AddComponent<UpgradeRepairSiteInteractionHandler>().site = manager;
        SceneFiller.FillPrefab(site);
        return site;
    }

    /// <summary>A charge that bursts where it is made: it is its own area's trigger collider, and its sprite a child.</summary>
    static GameObject BombPrefab()
    {
        var prefab = EngineHost.CreatePrefab("Bomb");
        prefab.AddComponent<SphereCollider>().isTrigger = true;
        var bomb = prefab.AddComponent<UnitBomb>();
        bomb.colliderObject = prefab;
        bomb.thisTransform = prefab.transform;
        bomb.thisSpriteTransform = Part(prefab, "Sprite").transform;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }

    /// <summary>A ballista's bolt: it flies as a whole, with its sprite, and its trigger collider meets the enemies it passes.</summary>
    static GameObject BoltPrefab()
    {
        var prefab = EngineHost.CreatePrefab("BallistaDart");
        var bolt = prefab.AddComponent<BallistaBolt>();
        bolt.boltTransform = prefab.transform;
        bolt.spriteTransform = Part(prefab, "Sprite").transform;
        Area(prefab, "Collider", 8f).AddComponent<BallistaBoltCollider>().boltScript = bolt;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }

    /// <summary>
    /// The bombardier's balloon (the "bombardierartillery" bundle's BombardierManager): its manager and clips, its arrows' and
    /// bombs' ranges (trigger colliders that meet the enemies), what is clicked on it, its health bar, its bombs and arrows.
    /// </summary>
    internal static GameObject BalloonPrefab(string name)
    {
        var prefab = EngineHost.CreatePrefab(name);
        var balloon = prefab.AddComponent<BombardierManager>();
        prefab.AddComponent<BombardierActionsManager>()._manager = balloon;
        prefab.AddComponent<BalloonClips>();
        balloon.balloonTransform = prefab.transform;
        balloon.ballonHolder = EngineHost.CreatePrefab("BalloonHolder", prefab.transform).transform;
        var arrows = EngineHost.CreatePrefab("ArrowsArea", prefab.transform);
        arrows.AddComponent<SphereCollider>().isTrigger = true;
        arrows.AddComponent<BombardierArrowsAreaCollider>().bombardier = balloon;
        balloon.arrowsAreaOfEffectCollider = arrows.transform;
        var bombs = EngineHost.CreatePrefab("BombsArea", prefab.transform);
        bombs.AddComponent<SphereCollider>().isTrigger = true;
        bombs.AddComponent<BombardierBombsAreaCollider>().bombardier = balloon;
        balloon.bombsAreaOfEffectCollider = bombs.transform;
        foreach (string area in new[] { "arrowsAreaOfEffectSprite", "arrowsAreaOfEffectPreview", "bombsAreaOfEffectSprite", "bombsAreaOfEffectPreview" })
            typeof(BombardierManager).GetField(area).SetValue(balloon, Part(prefab, area).transform);
        var click = EngineHost.CreatePrefab("SelectionCollider", prefab.transform);
        balloon.selectionCollider = click.AddComponent<PolygonCollider2D>();
        balloon.selectionCollider.points = new[] { new Vector2(-16, -16), new Vector2(16, -16), new Vector2(16, 16), new Vector2(-16, 16) };
        click.AddComponent<BombardierInteractionHandler>().balloon = balloon;
        balloon.balloonCollider = EngineHost.CreatePrefab("BalloonCollider", prefab.transform).AddComponent<BoxCollider>();
        balloon.balloonHealthBar = EngineHost.CreatePrefab("HealthBar", prefab.transform).AddComponent<HealthBar>();
        balloon.arrowPrefab = Bundles.Prefab("Arrow", typeof(Arrow));
        balloon.bombPrefab_01 = balloon.bombPrefab_02 = BalloonBombPrefab();
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }

    /// <summary>
    /// A balloon's bomb: it falls to its target and bursts; its blast, a child trigger collider whose messages reach the bomb, is
    /// off until the burst, and its sprite a child.
    /// </summary>
    static GameObject BalloonBombPrefab()
    {
        var prefab = EngineHost.CreatePrefab("BalloonBomb");
        var bomb = prefab.AddComponent<BombardierBomb>();
        bomb.colliderArea = EngineHost.CreatePrefab("BlastArea", prefab.transform);
        var blast = bomb.colliderArea.AddComponent<SphereCollider>();
        blast.isTrigger = true;
        // The blast is the balloon's bombing area, the same shape scaled as the balloon scales it: the map's range reference
        // (130, 40, 100) times the bombing range (1.5), 40 deep.
        blast.transform.localScale = new Vector3(1.5f * 130, 40, 1.5f * 100);
        bomb.colliderArea.AddComponent<ChildTrigger>();
        bomb.colliderArea.SetActive(false);
        bomb.spriteTransform = Part(prefab, "Sprite").transform;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }

    /// <summary>The marker that places the selected balloon: shown while one is selected, it follows the mouse, valid inside its tower's area (tag "markerBalloon").</summary>
    internal static GameObject BalloonMarkerPrefab(string name)
    {
        var prefab = EngineHost.CreatePrefab(name);
        var marker = prefab.AddComponent<BalloonPositionMarker>();
        marker.balloonRenderer = Part(prefab, "Balloon").GetComponent<SpriteRenderer>();
        marker.balloonMarker = marker.balloonRenderer.transform;
        marker.flagRenderer = Part(prefab, "Flag").GetComponent<SpriteRenderer>();
        marker.flagMarker = marker.flagRenderer.transform;
        var collider = EngineHost.CreatePrefab("Collider", prefab.transform);
        collider.tag = "markerBalloon";
        collider.AddComponent<SphereCollider>().radius = 4f;
        SceneFiller.FillPrefab(prefab);
        // Hidden until a balloon is selected.
        prefab.SetActive(false);
        return prefab;
    }

    /// <summary>A child object of the scene object.</summary>
    static GameObject Child(Component parent, string name)
    {
        var child = new GameObject(name);
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    /// <summary>A tower's ability: its manager, the trigger collider of its area that meets the enemies, and the area's marker.</summary>
    static GameObject AbilityPrefab()
    {
        var prefab = EngineHost.CreatePrefab("TowerAbility");
        var ability = prefab.AddComponent<TowerAbility>();
        ability.areaCollider = EngineHost.CreatePrefab("AreaCollider", prefab.transform);
        ability.areaCollider.AddComponent<SphereCollider>().isTrigger = true;
        ability.areaCollider.AddComponent<TowerAbilityCollider>().ability = ability;
        // The barrage's targets are met in the reach of the repeating crossbow, the tower that offers it (range 3 of the map's range
        // reference); area abilities scale the collider to their own range.
        ability.areaCollider.transform.localScale = new Vector3(3 * 130, 40, 3 * 100);
        ability.areaOfEffect = Part(prefab, "AreaOfEffect");
        ability.areaRenderer = ability.areaOfEffect.GetComponent<SpriteRenderer>();
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }
}

/// <summary>
/// The rigid body that a prefab's child trigger collider belongs to, which the engine's physics stand-in does not have: the
/// child's trigger messages go to the scripts of its parent too, as the engine sends them to the body's object.
/// </summary>
public class ChildTrigger : MonoBehaviour
{
    void OnTriggerEnter(Collider other) => Forward("OnTriggerEnter", other);

    void OnTriggerExit(Collider other) => Forward("OnTriggerExit", other);

    void Forward(string message, Collider other)
    {
        foreach (var script in transform.parent.GetComponentsInChildren<MonoBehaviour>())
            if (script.gameObject == transform.parent.gameObject)
                script.GetType().GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)?.Invoke(script, new object[] { other });
    }
}

/// <summary>
/// The artillery's animation clips, which the engine's Animator stand-in does not play: each clip's events, called on the
/// gun's CatapultActions as the engine calls animation events (by name). A turn steps the gun one direction at a time
/// (PointA/PointB) until it faces its target direction, an attack fires and ends the shot (Fire, ShotDone), a reload
/// ends with ReloadDone.
/// </summary>
public class ArtilleryClips : MonoBehaviour
{
    const float turnTime = 0.15f, fireTime = 0.3f, shotTime = 0.5f, reloadTime = 1f;
    ArtilleryManager gun;
    CatapultActions events;
    int playing = -1;
    float timer, turnTimer;
    bool fired, turning;

    void Update()
    {
        gun ??= GetComponent<ArtilleryManager>();
        events ??= GetComponent<CatapultActions>();
        if (gun.state == 1 && !turning)
        {
            turning = true;
            turnTimer = 0;
        }
        if (turning && (turnTimer += Time.deltaTime) >= turnTime)
        {
            turnTimer = 0;
            Event(gun.clockWise ? "PointA" : "PointB", (gun.facingDirection + (gun.clockWise ? 7 : 1)) % 8);
            turning = gun.facingDirection != gun.targetDirection;
        }
        if (gun.state != playing)
        {
            playing = gun.state;
            timer = 0;
            fired = false;
        }
        timer += Time.deltaTime;
        if (playing == 2 && !fired && timer >= fireTime)
        {
            fired = true;
            Event("Fire");
        }
        if (playing == 2 && timer >= shotTime || playing == 3 && timer >= reloadTime)
        {
            Event(playing == 2 ? "ShotDone" : "ReloadDone");
            playing = -1;
        }
    }

    void Event(string name, params object[] args) =>
        typeof(CatapultActions).GetMethod(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic).Invoke(events, args);
}

/// <summary>
/// The balloon's animation clips, which the engine's Animator stand-in does not play: the inflation (the first take-off)
/// ends with BombardierActionsManager.TakeOffCompleted, a later take-off from the tower with BombardierManager.TakeOffFinished,
/// a landing with BombardierActionsManager.LandingCompleted.
/// </summary>
public class BalloonClips : MonoBehaviour
{
    const float clipTime = 1f;
    BombardierManager balloon;
    int playing = -1;
    float timer;
    bool inflated;

    void Update()
    {
        balloon ??= GetComponent<BombardierManager>();
        if (balloon.balloonState != playing)
        {
            playing = balloon.balloonState;
            timer = 0;
        }
        if ((playing == 7 || playing == 8) && (timer += Time.deltaTime) >= clipTime)
        {
            playing = -1;
            if (balloon.balloonState == 7)
                GetComponent<BombardierActionsManager>().LandingCompleted();
            else if (inflated)
                balloon.TakeOffFinished();
            else
            {
                inflated = true;
                GetComponent<BombardierActionsManager>().TakeOffCompleted();
            }
        }
    }
}

