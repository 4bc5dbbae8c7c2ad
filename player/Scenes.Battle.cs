using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the battle; its map, towers, units and props come from asset bundles.</summary>
    static void BattleScenes()
    {
        Bundles.Register();
        // Set when the map bundle is loaded: the scene holds none of them.
        foreach (string field in new[] { "LevelManager._mapAssetBundle", "LevelManager.bundleMapInstance",
            "BattleMapScriptsManager._aStarManager", "BattleMapScriptsManager._propsManager", "MapManager.pathfinderManager",
            "MouseManager.pathfinderManager" })
            SceneFiller.Unset.Add(field);
        SceneFiller.Sizes["BuilderPanelManager.buildersIcons"] = 5;
        // The rank icons up to the soldiers' rank 10.
        SceneFiller.Sizes["GUIManager.rankIcons"] = 11;
        // The units, towers, sites and their parts are prefabs (most come from the bundles), never scene objects.
        foreach (var type in new[] { typeof(EnemyUnit), typeof(EnemyUnitAbility), typeof(EffectOnUnit), typeof(Glider), typeof(Hussar),
            typeof(Marauder), typeof(Medic), typeof(MedicBolt), typeof(Sapper), typeof(Skirmisher), typeof(Tank), typeof(Zeppelin),
            typeof(ZeppelinBomb), typeof(SoldierManager), typeof(TowerManager), typeof(TowerNet), typeof(TowerSpriteManager),
            typeof(ArtilleryManager), typeof(BombardierManager), typeof(MagicTowerManager), typeof(Builder), typeof(ConstructionSiteManager),
            typeof(UpgradeRepairSiteManager), typeof(ResourceBuildingManager), typeof(BarracksManager), typeof(HeadQuarter),
            typeof(BuildPlaceHolder), typeof(BalloonPositionMarker), typeof(FixedPointFireMarker), typeof(HealthBar) })
            SceneFiller.Prefabs.Add(type);
        var resources = EngineHost.ResourceProvider;
        EngineHost.ResourceProvider = (path, type) => BattlePrefab(path) ?? resources?.Invoke(path, type);
        EngineHost.RegisterScene("04_BattleMap", () =>
        {
            Camera();
            // The camera shows the whole map (1024 by 512 around the origin).
            GameObject.FindGameObjectWithTag("MainCamera").GetComponent<Camera>().orthographicSize = 256f;
            // The scene's own copies of the kept services (each destroys itself, or is left out, when the kept one exists).
            var gs = Add("GameSettings", typeof(GameSettings)).GetComponent<GameSettings>();
            var difficulty = Add("Difficulty", typeof(Difficulty)).GetComponent<Difficulty>();
            var xmls = Add("XMLsManager", typeof(XMLsManager)).GetComponent<XMLsManager>();
            var bmm = Add("BattleModifiersManager", typeof(BattleModifiersManager)).GetComponent<BattleModifiersManager>();
            var tech = Add("TechnologyManager", typeof(TechnologyManager)).GetComponent<TechnologyManager>();
            Add("MapManager", typeof(MapManager));
            // The battle's GUI canvas, scaled against its reference resolution.
            var gui = Add("GUIManager", typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler), typeof(GUIManager)).GetComponent<GUIManager>();
            // Its icons of the towers, the towers' abilities and the temple's powers, by name.
            Icons(gui.towerIconsSprites, "Towers");
            Icons(gui.abilitiesIconsSprites, "TowerAbilities");
            Icons(gui.templeIconSprites, "Temple");
            Add("TowerStatsPanel", typeof(TowerStatsPanel));
            Add("KeyboardManager", typeof(KeyboardManager));
            // The battles play the fixed waves (the pseudo-random ones have no loader).
            Add("TempPlayerManager", typeof(TempPlayerManager)).GetComponent<TempPlayerManager>().pseudoRandom = false;
            var buildings = Add("MainBuildingManager", typeof(MainBuildingManager)).GetComponent<MainBuildingManager>();
            var units = Add("SoldierUnitsManager", typeof(SoldierUnitsManager)).GetComponent<SoldierUnitsManager>();
            var scripts = Add("BattleMapScriptsManager", typeof(BattleMapScriptsManager)).GetComponent<BattleMapScriptsManager>();
            scripts._gs = gs;
            scripts._diffManager = difficulty;
            scripts._xmlsManager = xmls;
            scripts._bmm = bmm;
            scripts._techManager = tech;
            // The scene's prefabs.
            units.builderObject = UnitPrefab("Builder", typeof(Builder));
            units.builderObject.GetComponent<Builder>().builderTransform = units.builderObject.transform;
            units.corpsePrefab = Bundles.Prefab("Corpse", typeof(PlayerUnitsCorpse));
            units.soldierObject = Bundles.Prefab("Soldier", typeof(SoldierManager));
            buildings.constructionSite = SitePrefab("ConstructionSite");
            buildings.constructionSiteScouts = SitePrefab("ConstructionSiteScouts");
            buildings.constructionSiteArtilleries = SitePrefab("ConstructionSiteArtilleries");
            buildings.constructionSiteMagic = SitePrefab("ConstructionSiteMagic");
            buildings.towerPrefab = TowerPrefab();
            buildings.magicTowerModule = Bundles.Prefab("MagicTowerModule", typeof(MagicTowerManager));
        });
    }

    /// <summary>The battle's prefabs in Resources: a path's marks and the effects' blank graphics.</summary>
    static GameObject BattlePrefab(string path)
    {
        if (path == "Special/PathElem" || path == "Buildings/Critical" || path.StartsWith("Buildings/SpecialAbilities/"))
            return EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        return null;
    }

    /// <summary>A construction site: its manager and its building bar of 16 slices.</summary>
    static GameObject SitePrefab(string name)
    {
        var site = EngineHost.CreatePrefab(name);
        var bar = EngineHost.CreatePrefab("BuildingBar", site.transform);
        for (int i = 0; i < 16; i++)
            EngineHost.CreatePrefab("Slice" + i.ToString("00"), bar.transform).AddComponent<SpriteRenderer>();
        bar.AddComponent<BuildingBar>();
        site.AddComponent<ConstructionSiteManager>();
        SceneFiller.FillPrefab(site);
        return site;
    }

    /// <summary>A blank icon for each record's name of the XML file.</summary>
    static void Icons(SerializableDictionary<string, Sprite> icons, string xml)
    {
        var records = new System.Xml.XmlDocument();
        records.LoadXml(Resources.Load<TextAsset>("XML/" + xml).text);
        foreach (System.Xml.XmlNode name in records.SelectNodes("//name"))
            icons.Add(name.InnerText, new Sprite { name = name.InnerText });
    }

    /// <summary>A unit: its components and its health bar above it.</summary>
    static GameObject UnitPrefab(string name, params Type[] components)
    {
        var unit = EngineHost.CreatePrefab(name);
        EngineHost.CreatePrefab("HealthBar", unit.transform).AddComponent<HealthBar>();
        foreach (var type in components)
            unit.AddComponent(type);
        SceneFiller.FillPrefab(unit);
        return unit;
    }

    /// <summary>A drawn part of a prefab.</summary>
    static GameObject Part(GameObject prefab, string name)
    {
        var part = EngineHost.CreatePrefab(name, prefab.transform);
        part.AddComponent<SpriteRenderer>();
        return part;
    }

    /// <summary>A tower: its manager, what is clicked on it, and its range's trigger collider.</summary>
    static GameObject TowerPrefab()
    {
        var tower = EngineHost.CreatePrefab("Tower");
        tower.tag = "Tower";
        var range = EngineHost.CreatePrefab("AreaOfEffectCollider", tower.transform);
        range.AddComponent<SphereCollider>().isTrigger = true;
        range.AddComponent<TowerRangeColliderManager>();
        EngineHost.CreatePrefab("Interaction", tower.transform).AddComponent<TowerInteractionHandler>();
        var manager = tower.AddComponent<TowerManager>();
        manager.towerTransform = tower.transform;
        manager.areaOfEffectColliderTransform = range.transform;
        manager.areaOfEffectTransform = Part(tower, "AreaOfEffect").transform;
        manager.previewAreaOfEffectTransform = Part(tower, "PreviewAreaOfEffect").transform;
        manager.healthBarScript = EngineHost.CreatePrefab("HealthBar", tower.transform).AddComponent<HealthBar>();
        manager.healthBar = manager.healthBarScript.transform;
        manager.arrowPrefab = Bundles.Prefab("Arrow", typeof(Arrow));
        manager.artilleryBulletPrefab = Bundles.Prefab("Boulder", typeof(AreaProjectile));
        manager.cannonballPrefab = Bundles.Prefab("Cannonball", typeof(AreaProjectile));
        manager.bombardBallPrefab = Bundles.Prefab("BombardBall", typeof(AreaProjectile));
        manager.ballistaDart = Bundles.Prefab("BallistaDart", typeof(BallistaBolt));
        SceneFiller.FillPrefab(tower);
        return tower;
    }
}
