using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the resource buildings (lumberjack, quarry, iron mine, barracks, builder's tent), their sites and
    /// placeholders; the exit menu and the camera's settings.</summary>
    static void BattleBuildings()
    {
        var buildings = (MainBuildingManager)Object.FindObjectOfType(typeof(MainBuildingManager));
        // Each building's sprites: its site, the building and its ruins.
        foreach (string sprites in new[] { "barracks", "lumberjack", "mine", "quarry", "tent" })
            SceneFiller.Sizes["MainBuildingManager." + sprites] = 3;
        buildings.constructionSiteBuildings = SitePrefab("ConstructionSiteBuildings");
        buildings.constructionSiteLumberjack = SitePrefab("ConstructionSiteLumberjack");
        buildings.constructionSiteQuarry = SitePrefab("ConstructionSiteQuarry");
        buildings.constructionSiteIronMine = SitePrefab("ConstructionSiteIronMine");
        buildings.constructionSiteBarracks = SitePrefab("ConstructionSiteBarracks");
        buildings.constructionSiteBuildersTent = SitePrefab("ConstructionSiteBuildersTent");
        buildings.lumberjackPrefab = BuildingPrefab("Lumberjack");
        buildings.quarryPrefab = BuildingPrefab("Quarry");
        buildings.minePrefab = BuildingPrefab("IronMine");
        buildings.tentPrefab = BuildingPrefab("BuildersTent");
        buildings.barracksPrefab = BuildingPrefab("Barracks", typeof(BarracksManager));
        // The ghosts shown while placing: the barracks' own and the one the other buildings share.
        buildings.barracksPlaceHolder = Add("BarracksPlaceHolder", typeof(BuildPlaceHolder));
        buildings.buildingPlaceHolder = Add("BuildingPlaceHolder", typeof(BuildPlaceHolder));
        // The menu that Esc opens, hidden until then with its controls, and the tutorial pages that an Esc closes first.
        SceneFiller.Panels.Add("TempExitPanel.content");
        var exit = Add("TempExitPanel", typeof(TempExitPanel)).GetComponent<TempExitPanel>();
        exit.content = UI(exit, "Content");
        exit.content.SetActive(false);
        Add("MicroTutorial", typeof(MicroTutorial));
        // The camera's zoom range and pan bounds (the ones MouseManager centres within), its zoom step (MouseManager's) and
        // easing, and its pan speed and bounds at the starting size.
        var camera = (CameraEffects)Object.FindObjectOfType(typeof(CameraEffects));
        camera.orthographicSizeMin = 80;
        camera.orthographicSizeMax = 410;
        camera.zoomSpeed = 15;
        camera.smoothSpeed = 0.001f;
        camera.lowerLeft = new Vector2(-383, -219);
        camera.upperRight = new Vector2(383, 219);
        camera.minScaleSpeed = 2f;
        camera.maxScaleSpeed = 8f;
        float scale = (camera.mainCamera.orthographicSize - 80) / 330;
        camera.draggingSpeed = 2f + 6f * scale;
        camera.maxLowerLeft = camera.lowerLeft * (1 - scale);
        camera.maxUpperRight = camera.upperRight * (1 - scale);
    }

    /// <summary>A resource building: its manager, its sprite, what is clicked on it and, first of its children, where builders start from a tent.</summary>
    static GameObject BuildingPrefab(string name, params System.Type[] more)
    {
        var building = EngineHost.CreatePrefab(name);
        EngineHost.CreatePrefab("BuildersStart", building.transform);
        var manager = building.AddComponent<ResourceBuildingManager>();
        manager.wholeTransform = building.transform;
        manager.spriteTransform = Part(building, "Sprite").transform;
        Interaction(building, typeof(ResourceBuildingInteractionHandler));
        foreach (var type in more)
            building.AddComponent(type);
        SceneFiller.FillPrefab(building);
        return building;
    }

    /// <summary>What is clicked on a site or a building: its click handler on a child whose 2D collider covers the footprint of
    /// 3 by 4 cells (48 by 32 world units) that most of them take.</summary>
    static void Interaction(GameObject prefab, System.Type handler)
    {
        var click = EngineHost.CreatePrefab("Interaction", prefab.transform);
        click.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-24, -16), new Vector2(24, -16), new Vector2(24, 16), new Vector2(-24, 16) };
        click.AddComponent(handler);
    }
}
