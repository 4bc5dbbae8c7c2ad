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
        // The game-over panel holds its controls; its animator brings it on the screen as the battle is lost.
        SceneFiller.Panels.Add("GameOverPanel.panelTransform");
        // The tower's stats panel holds its texts and icons; its animator brings it on the screen while it is open.
        SceneFiller.Panels.Add("TowerStatsPanel.panelTransform");
        // The tower's settings panel holds its controls in its content, closed until a tower's settings open it.
        SceneFiller.Panels.Add("TowerSettingsPanel.content");
        // Its rows of the tower's modifiers, 39 at most.
        SceneFiller.Sizes["TowerSettingsPanel.modifiers"] = 39;
        // The tower panel holds its buttons; its animator's "open" and "close" bring it on and off the screen.
        SceneFiller.Panels.Add("TowerUI.towerUITransform");
        // The barracks panel's frame holds its buttons and its soldiers' slots; its animator brings it on the screen while it is open.
        SceneFiller.Panels.Add("BarracksUIPanel.panelFrame");
        // The units, towers, sites and their parts live in prefabs: a scene object's reference to one is set at run time.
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
            var mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            mainCamera.GetComponent<Camera>().orthographicSize = 256f;
            var effects = mainCamera.AddComponent<CameraEffects>();
            effects.mainCamera = mainCamera.GetComponent<Camera>();
            effects.isBattleMap = true;
            // The scene's own copies of the kept services (each destroys itself, or is left out, when the kept one exists).
            var gs = Add("GameSettings", typeof(GameSettings)).GetComponent<GameSettings>();
            var difficulty = Add("Difficulty", typeof(Difficulty)).GetComponent<Difficulty>();
            var xmls = Add("XMLsManager", typeof(XMLsManager)).GetComponent<XMLsManager>();
            var bmm = Add("BattleModifiersManager", typeof(BattleModifiersManager)).GetComponent<BattleModifiersManager>();
            var tech = Add("TechnologyManager", typeof(TechnologyManager)).GetComponent<TechnologyManager>();
            Add("MapManager", typeof(MapManager));
            // The battle's GUI canvas, scaled against its reference resolution.
            var gui = Add("GUIManager", typeof(Canvas), typeof(UnityEngine.UI.CanvasScaler), typeof(GUIManager)).GetComponent<GUIManager>();
            // The game-over panel's animator brings the panel on the screen as the battle is lost.
            Clips(gui.gameObject, () => gui.gameOver.animator, "gameOver", on => gui.gameOver.panelTransform.gameObject.SetActive(on));
            // The timer's animator shows the next wave's button while the next wave is offered.
            Clips(gui.gameObject, () => gui.lowerRightUI.timerAnimator, "nextWave", on => gui.lowerRightUI.nextButton.gameObject.SetActive(on));
            // Its icons of the towers, the towers' abilities and the temple's powers, by name.
            Icons(gui.towerIconsSprites, "Towers");
            Icons(gui.abilitiesIconsSprites, "TowerAbilities");
            Icons(gui.templeIconSprites, "Temple");
            // The icon atlas, as the campaign map's (the encyclopedia's resource icons), and the towers' portraits.
            var ico = Add("Ico", typeof(Ico)).GetComponent<Ico>();
            Icons(ico);
            Icons(ico.towerPortraits, "Towers");
            var stats = Add("TowerStatsPanel", typeof(TowerStatsPanel)).GetComponent<TowerStatsPanel>();
            Clips(stats.gameObject, () => stats.panelAnimator, "open", on => stats.panelTransform.gameObject.SetActive(on));
            // The tower's settings panel: its dropdown of the shooting modes sets the tower's mode, as the scene wires it.
            var settings = Add("TowerSettingsPanel", typeof(TowerSettingsPanel)).GetComponent<TowerSettingsPanel>();
            settings.dropdown = Dropdown(settings.gameObject, "dropdown");
            settings.dropdown.onValueChanged.AddListener(mode => settings.ChangeShootingMode());
            // The tower panel, which its animator's triggers open and close.
            var towerUI = Add("TowerUI", typeof(TowerUI)).GetComponent<TowerUI>();
            Triggers(towerUI.gameObject, () => towerUI.panelAnimator, "open", "close", on => towerUI.towerUITransform.gameObject.SetActive(on));
            // The barracks panel's three soldier slots, each with its hire button, in its frame.
            var barracks = Add("BarracksUIPanel", typeof(BarracksUIPanel)).GetComponent<BarracksUIPanel>();
            barracks.panelFrame = UI(barracks, "panelFrame").GetComponent<RectTransform>();
            barracks.panelFrame.gameObject.SetActive(false);
            for (int i = 0; i < 3; i++)
            {
                var slot = UI(barracks.panelFrame, "Soldier" + i).AddComponent<SoldierUIElement>();
                slot.id = i;
                typeof(BarracksUIPanel).GetField("soldier" + (i + 1)).SetValue(barracks, slot);
            }
            Clips(barracks.gameObject, () => barracks.panelAnimator, "open", on => barracks.panelFrame.gameObject.SetActive(on));
            // The victory panel's research point icons, ten at most, hidden until it reveals them.
            var victory = UI(gui, "WinPanel").AddComponent<WinPanel>();
            victory.rps = new List<GameObject>();
            for (int i = 0; i < 10; i++)
            {
                victory.rps.Add(UI(victory, "ResearchPoint" + i));
                victory.rps[i].SetActive(false);
            }
            Add("KeyboardManager", typeof(KeyboardManager));
            Add("ScoutingReportUI", typeof(ScoutingReportUI));
            Add("CombatMapManager", typeof(CombatMapManager));
            FeedbackForm();
            BattlePanels();
            var scouting = Add("ScoutingManager", typeof(ScoutingManager)).GetComponent<ScoutingManager>();
            // The hero's battle powers: each one's button, cooldown overlay, highlight and info, by name.
            var powers = Add("CooldownAbilitiesPanelUI", typeof(CooldownAbilitiesPanelUI)).GetComponent<CooldownAbilitiesPanelUI>();
            powers.iconsDictionary = new AbilitiesIcons();
            powers.overlays = new OverlaysImages();
            powers.highlights = new OverlaysImages();
            powers.abilitiesButtons = new AbilitiesButtons();
            powers.infoObjects = new InfoAbilitiesObjects();
            foreach (string power in Names("CooldownAbilities"))
            {
                powers.iconsDictionary.Add(power, new Sprite { name = power });
                powers.abilitiesButtons.Add(power, UI(powers, power, typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>());
                powers.overlays.Add(power, UI(powers, power + "Overlay").GetComponent<UnityEngine.UI.Image>());
                powers.highlights.Add(power, UI(powers, power + "Highlight").GetComponent<UnityEngine.UI.Image>());
                powers.infoObjects.Add(power, UI(powers, power + "Info"));
            }
            // The battles play the fixed waves (the pseudo-random ones have no loader).
            Add("TempPlayerManager", typeof(TempPlayerManager)).GetComponent<TempPlayerManager>().pseudoRandom = false;
            var enemies = Add("EnemiesManager", typeof(EnemiesManager)).GetComponent<EnemiesManager>();
            var buildings = Add("MainBuildingManager", typeof(MainBuildingManager)).GetComponent<MainBuildingManager>();
            var soldiers = Add("SoldierUnitsManager", typeof(SoldierUnitsManager)).GetComponent<SoldierUnitsManager>();
            var scripts = Add("BattleMapScriptsManager", typeof(BattleMapScriptsManager)).GetComponent<BattleMapScriptsManager>();
            scripts._gs = gs;
            scripts._diffManager = difficulty;
            scripts._xmlsManager = xmls;
            scripts._bmm = bmm;
            scripts._techManager = tech;
            // The scene's prefabs.
            soldiers.builderObject = UnitPrefab("Builder", typeof(Builder));
            soldiers.builderObject.GetComponent<Builder>().builderTransform = soldiers.builderObject.transform;
            soldiers.corpsePrefab = Bundles.Prefab("Corpse", typeof(PlayerUnitsCorpse));
            soldiers.soldierObject = Bundles.Prefab("Soldier", typeof(SoldierManager));
            buildings.constructionSite = SitePrefab("ConstructionSite");
            buildings.constructionSiteScouts = SitePrefab("ConstructionSiteScouts");
            buildings.constructionSiteArtilleries = SitePrefab("ConstructionSiteArtilleries");
            buildings.constructionSiteMagic = SitePrefab("ConstructionSiteMagic");
            buildings.towerPrefab = TowerPrefab();
            buildings.magicTowerModule = MagicPrefab();
            scouting.arrowPrefab = Bundles.Prefab("PathArrow", typeof(PathArrow));
            scouting.markerPrefab = Bundles.Prefab("PathStartMarker", typeof(PathStartMarker));
            enemies.coinOnDeathPrefab = Bundles.Prefab("Coin", typeof(MoneyOnDeath));
            enemies.enemiesPrefabs = new EnemiesPrefabs();
            foreach (string unit in Names("Units"))
                enemies.enemiesPrefabs.Add(unit, EnemyPrefab(unit));
            BattleBuildings();
            BattleUnits();
            BattleTowers();
            BattleFlying();
            BattleRaiders();
            BattleAbilities();
        });
    }

    /// <summary>The battle's prefabs in Resources: a path's marks, the tunnels' entrances and the effects' blank graphics.</summary>
    static GameObject BattlePrefab(string path)
    {
        if (path == "Special/PathElem" || path == "Buildings/Critical" || path.StartsWith("Buildings/SpecialAbilities/") || path.StartsWith("Maps/Props/Assets/tunnel"))
            return EngineHost.CreatePrefab(path.Substring(path.LastIndexOf('/') + 1));
        return null;
    }

    /// <summary>A construction site: its manager, its building bar of 16 slices and what is clicked on it.</summary>
    static GameObject SitePrefab(string name)
    {
        var site = EngineHost.CreatePrefab(name);
        var bar = EngineHost.CreatePrefab("BuildingBar", site.transform);
        for (int i = 0; i < 16; i++)
            EngineHost.CreatePrefab("Slice" + i.ToString("00"), bar.transform).AddComponent<SpriteRenderer>();
        bar.AddComponent<BuildingBar>();
        site.AddComponent<ConstructionSiteManager>();
        Interaction(site, typeof(ConstructionSiteInteractionHandler));
        SceneFiller.FillPrefab(site);
        return site;
    }

    /// <summary>The records' names in the XML file.</summary>
    static IEnumerable<string> Names(string xml)
    {
        var records = new System.Xml.XmlDocument();
        records.LoadXml(Resources.Load<TextAsset>("XML/" + xml).text);
        foreach (System.Xml.XmlNode name in records.SelectNodes("//name"))
            yield return name.InnerText;
    }

    /// <summary>A blank icon for each record's name of the XML file.</summary>
    static void Icons(SerializableDictionary<string, Sprite> icons, string xml)
    {
        foreach (string name in Names(xml))
            icons.Add(name, new Sprite { name = name });
    }

    /// <summary>A UI element (an image, and more) in the panel.</summary>
    static GameObject UI(Component panel, string name, params Type[] more)
    {
        var element = new GameObject(name);
        element.AddComponent<RectTransform>();
        element.AddComponent<UnityEngine.UI.Image>();
        foreach (var type in more)
            element.AddComponent(type);
        element.transform.SetParent(panel.transform, false);
        return element;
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

    /// <summary>A magic tower's module: its manager and its aura's trigger collider.</summary>
    static GameObject MagicPrefab()
    {
        var module = EngineHost.CreatePrefab("MagicTowerModule");
        var area = EngineHost.CreatePrefab("AreaOfEffect", module.transform);
        area.AddComponent<SphereCollider>().isTrigger = true;
        area.AddComponent<MagicRangeColliderManager>();
        module.AddComponent<MagicTowerManager>().areaOfEffect = area.transform;
        SceneFiller.FillPrefab(module);
        return module;
    }

    /// <summary>The special units' own behaviour, by unit name.</summary>
    static readonly Dictionary<string, Type> specialUnits = new Dictionary<string, Type> { { "Marauder", typeof(Marauder) },
        { "Hussar", typeof(Hussar) }, { "Sapper", typeof(Sapper) }, { "Glider", typeof(Glider) }, { "Zeppelin", typeof(Zeppelin) },
        { "Steam Carriage", typeof(Tank) }, { "Skirmisher", typeof(Skirmisher) },
        { "Medic", typeof(Medic) } };

    /// <summary>
    /// An enemy unit: its EnemyUnit (and its kind's behaviour), its health bar, its collider, which the towers' ranges meet, its
    /// range's trigger, which meets the towers, builders, soldiers and balloons it shoots at, and its sprite, whose attack clips
    /// hand their events to UnitActions.
    /// </summary>
    static GameObject EnemyPrefab(string name)
    {
        var unit = EngineHost.CreatePrefab(name);
        var collider = EngineHost.CreatePrefab("Collider", unit.transform);
        collider.tag = "Enemy";
        collider.AddComponent<SphereCollider>().radius = 8f;
        EngineHost.CreatePrefab("HealthBar", unit.transform).AddComponent<HealthBar>();
        var enemy = unit.AddComponent<EnemyUnit>();
        if (specialUnits.TryGetValue(name, out var special))
            unit.AddComponent(special);
        enemy.unitTransform = unit.transform;
        enemy.colliderTransform = collider.transform;
        // The range is a flat shape that the unit scales to its range (x, and z turned to the map's y), 40 deep.
        var range = EngineHost.CreatePrefab("RangeCollider", unit.transform);
        range.transform.localEulerAngles = new Vector3(90, 0, 0);
        enemy.rangeCollider = range.AddComponent<MeshCollider>();
        enemy.rangeCollider.isTrigger = true;
        range.AddComponent<UnitRangeCollider>().unit = enemy;
        var sprite = Part(unit, "Sprite");
        enemy.unitSpriteTransform = sprite.transform;
        enemy.unitSpriteRenderer = sprite.GetComponent<SpriteRenderer>();
        enemy.unitAnimator = sprite.AddComponent<Animator>();
        sprite.AddComponent<UnitActions>().unit = enemy;
        sprite.AddComponent<AttackClips>();
        enemy.bullet = BulletPrefab();
        enemy.corpsePrefab = Bundles.Prefab("Corpse", typeof(CorpseManager));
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

    /// <summary>A tower: its manager, what is clicked on it, its range's trigger collider and its sight's, which meets its neighbours.</summary>
    static GameObject TowerPrefab()
    {
        var tower = EngineHost.CreatePrefab("Tower");
        tower.tag = "Tower";
        var range = EngineHost.CreatePrefab("AreaOfEffectCollider", tower.transform);
        range.AddComponent<SphereCollider>().isTrigger = true;
        range.AddComponent<TowerRangeColliderManager>();
        EngineHost.CreatePrefab("Interaction", tower.transform).AddComponent<TowerInteractionHandler>();
        var manager = tower.AddComponent<TowerManager>();
        // The towers and soldiers within 100 units are its neighbours.
        var sight = Area(tower, "RangeOfSight", 100f);
        sight.AddComponent<TowerRangeOfSight>().ownerTower = manager;
        manager.sightRangeCollider = sight.transform;
        manager.towerTransform = tower.transform;
        manager.areaOfEffectColliderTransform = range.transform;
        manager.areaOfEffectTransform = Part(tower, "AreaOfEffect").transform;
        manager.previewAreaOfEffectTransform = Part(tower, "PreviewAreaOfEffect").transform;
        manager.healthBarScript = EngineHost.CreatePrefab("HealthBar", tower.transform).AddComponent<HealthBar>();
        // A building's bar, which the setting of the towers' bars shows or hides.
        manager.healthBarScript.type = BarType.BUILDING;
        manager.healthBar = manager.healthBarScript.transform;
        manager.arrowPrefab = Bundles.Prefab("Arrow", typeof(Arrow));
        manager.artilleryBulletPrefab = Bundles.Prefab("Boulder", typeof(AreaProjectile));
        manager.cannonballPrefab = Bundles.Prefab("Cannonball", typeof(AreaProjectile));
        manager.bombardBallPrefab = Bundles.Prefab("BombardBall", typeof(AreaProjectile));
        manager.ballistaDart = BoltPrefab();
        SceneFiller.FillPrefab(tower);
        return tower;
    }
}
