using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The battle's asset bundles (StreamingAssets): the engine's prefabs are not here, so each asset the game asks a
/// bundle for is built as a prefab holding the game components the code reads from it. A map bundle is the plain
/// file StreamingAssets/maps/&lt;id&gt;: lines "hq X Y" (the castle), "builders X Y" (where builders set out, at its
/// gate), "path NAME X,Y X,Y ..." (an enemy path and its waypoints; NAME is "N_kind", as "2_tunnel"), then its marked
/// waypoints by index in a line named after the path's list ("tunnelsEntrances NAME I ...", "tunnelsExits", "enterWaterPoints",
/// "exitWaterPoints"), "tree X Y" and "rock X Y" (its props:
/// lumberjacks stand by trees), then the grid that GridManager reads (a "#|height|width|cellHeight|cellWidth"
/// header and rows).
/// </summary>
public static class Bundles
{
    static readonly string[] hqs = { "Village", "Fort", "Fortress" };

    public static void Register()
    {
        EngineHost.BundleAsset = Asset;
        EngineHost.BundleAssetNames = Names;
    }

    static string[] Names(string bundlePath)
    {
        string bundle = Path.GetFileName(bundlePath);
        if (Map(bundlePath) != null)
            return new[] { bundle };
        if (hqs.Contains(bundle))
            return new[] { bundle };
        if (bundle.Contains("infomaps") && File.Exists(InMaps(bundle)))
            return new[] { "MapsInfo" };
        if (bundle == "mapspreview" && File.Exists(InMaps(bundle)))
            return File.ReadAllLines(InMaps(bundle)).Where(l => l.Trim().Length > 0).ToArray();
        if (bundle == "bombardierartillery")
            return new[] { "BombardierManager", "BalloonPositionMarker" };
        string tower = Tower(bundle);
        if (tower != null)
            return new[] { PlaceHolder(tower), tower + "_Sprite", tower + "_Damaged_Sprite", tower + "_Ruins_Sprite" }.Concat(tower == "Bombardier" ? new[] { "AreaBombardier" } : new string[0]).ToArray();
        return new string[0];
    }

    static UnityEngine.Object Asset(string bundlePath, string name, Type type)
    {
        string bundle = Path.GetFileName(bundlePath);
        string map = Map(bundlePath);
        if (map != null && name == bundle)
            return MapPrefab(name, File.ReadAllText(map));
        if (hqs.Contains(bundle) && name == bundle)
        {
            // The castle, its footprint (rows and columns on each side of its cell) and the trigger that meets the enemies at its gate.
            var hq = EngineHost.CreatePrefab(name);
            var gate = EngineHost.CreatePrefab("Collider", hq.transform);
            gate.AddComponent<SphereCollider>().isTrigger = true;
            gate.GetComponent<SphereCollider>().radius = 64f;
            gate.AddComponent<HQCollider>();
            var castle = hq.AddComponent<HeadQuarter>();
            castle.height = 4;
            castle.width = 3;
            // Its two arrow towers, switched on by their research: 6 damage an arrow, one every 1.2 s, from each tower's shooting
            // point at the castle's corners, whose trigger (160 units around it) meets the enemies in its range.
            castle.shootingModules = EngineHost.CreatePrefab("ShootingModules", hq.transform);
            var towers = castle.shootingModules.AddComponent<HQShootingModule>();
            towers.damage = 6;
            towers.tower1_reloadRate = towers.tower2_reloadRate = 1.2f;
            for (int i = 1; i <= 2; i++)
            {
                var point = Scenes.Area(castle.shootingModules, "Tower" + i, 160f);
                point.transform.localPosition = new Vector3(i == 1 ? -40 : 40, 24, 0);
                var range = point.AddComponent<HQShootingCollider>();
                range.hq_module = towers;
                range.tower = i;
                typeof(HQShootingModule).GetField("tower" + i + "_shootingPoint").SetValue(towers, point.transform);
            }
            SceneFiller.FillPrefab(hq);
            return hq;
        }
        if (bundle.Contains("infomaps"))
            return new TextAsset(File.ReadAllText(InMaps(bundle))) { name = name };
        if (bundle == "mapspreview")
            return new Sprite { name = name };
        string tower = Tower(bundle);
        if (tower != null && name == PlaceHolder(tower))
            return Prefab(name, typeof(BuildPlaceHolder));
        if (tower != null && name.StartsWith(tower + "_") && name.EndsWith("_Sprite"))
            return Prefab(name, typeof(TowerSpriteManager));
        if (bundle == "bombardierartillery")
            return name == "BombardierManager" ? Scenes.BalloonPrefab(name) : Scenes.BalloonMarkerPrefab(name);
        if (tower == "Bombardier" && name == "AreaBombardier")
            return Prefab(name, typeof(SpriteRenderer));
        if (bundle.EndsWith("artillery") && name.EndsWith("Manager"))
            return Prefab(name, typeof(TowerSpriteManager), typeof(ArtilleryManager), typeof(CatapultActions), typeof(ArtilleryClips));
        return null;
    }

    /// <summary>The tower whose bundle has that name (its name without spaces, in lower case).</summary>
    static string Tower(string bundle) => MainBuildingManager._mbm?.buildingSpritesPrefabs?.Keys.FirstOrDefault(t => t.Replace(" ", "").ToLower() == bundle);

    static string PlaceHolder(string tower) => tower == "Shrine" ? "ShrinePlaceHolder" : tower + "TowerPlaceHolder";

    /// <summary>The map file of a bundle path StreamingAssets/maps/&lt;id&gt; (the folder's name is compared ignoring case).</summary>
    static string Map(string bundlePath)
    {
        string folder = Path.Combine(EngineHost.StreamingAssetsPath, "maps");
        if (!string.Equals(Path.GetFileName(Path.GetDirectoryName(bundlePath)), "maps", StringComparison.OrdinalIgnoreCase) || !Directory.Exists(folder))
            return null;
        string file = Path.Combine(folder, Path.GetFileName(bundlePath));
        return int.TryParse(Path.GetFileName(bundlePath), out _) && File.Exists(file) ? file : null;
    }

    /// <summary>
    /// The arcade's bundles beside the maps: "infomaps" is the maps' info XML (one text asset), "mapspreview" lists
    /// the map IDs that have a preview sprite, one a line.
    /// </summary>
    static string InMaps(string bundle) => Path.Combine(EngineHost.StreamingAssetsPath, "maps", bundle);

    /// <summary>A prefab holding the components, its other references filled as a scene's are.</summary>
    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = EngineHost.CreatePrefab(name);
        foreach (var type in components)
            go.AddComponent(type);
        SceneFiller.FillPrefab(go);
        return go;
    }

    static GameObject MapPrefab(string id, string text)
    {
        var go = EngineHost.CreatePrefab(id);
        var map = go.AddComponent<MapAssetBundle>();
        var lines = text.Replace("\r", "").Split('\n');
        int grid = Array.FindIndex(lines, l => l.StartsWith("#|"));
        map.mapGrid = new TextAsset(string.Join("\n", lines.Skip(grid)).TrimEnd('\n')) { name = id + "_grid" };
        map.propsManager = EngineHost.CreatePrefab("Props", go.transform).AddComponent<PropsManager>();
        map.headQuarterPosition = EngineHost.CreatePrefab("HeadQuarterPosition", go.transform).transform;
        map.aStarManager = EngineHost.CreatePrefab("AStarManager", go.transform).AddComponent<AStarManager>();
        map.paths = new List<PathDescriptor>();
        // The ground under the whole map, behind what stands on it (at a greater z): a click on it clears the selection.
        var ground = EngineHost.CreatePrefab("Terrain", go.transform);
        ground.transform.localPosition = new Vector3(0, 0, 10);
        ground.AddComponent<PolygonCollider2D>().points = new[] { new Vector2(-512, -256), new Vector2(512, -256), new Vector2(512, 256), new Vector2(-512, 256) };
        ground.AddComponent<TerrainInteractionHandler>();
        foreach (var words in lines.Take(grid).Select(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
        {
            if (words.Length == 3 && words[0] == "hq")
                map.headQuarterPosition.position = new Vector3(Number(words[1]), Number(words[2]), 0);
            else if (words.Length == 3 && words[0] == "builders")
                map.aStarManager.transform.position = new Vector3(Number(words[1]), Number(words[2]), 0);
            else if (words.Length == 3 && (words[0] == "tree" || words[0] == "rock"))
                EngineHost.CreatePrefab(words[0], map.propsManager.transform).AddComponent(words[0] == "tree" ? typeof(Tree) : typeof(Rock))
                    .transform.position = new Vector3(Number(words[1]), Number(words[2]), 0);
            else if (words.Length > 2 && words[0] == "path")
            {
                var path = EngineHost.CreatePrefab(words[1], go.transform).AddComponent<PathDescriptor>();
                for (int i = 2; i < words.Length; i++)
                {
                    var point = EngineHost.CreatePrefab((i - 2).ToString("00"), path.transform);
                    point.tag = "Waypoints";
                    var xy = words[i].Split(',');
                    point.transform.position = new Vector3(Number(xy[0]), Number(xy[1]), 0);
                }
                map.paths.Add(path);
            }
            else if (words.Length > 2 && typeof(PathDescriptor).GetField(words[0])?.FieldType == typeof(List<int>))
                typeof(PathDescriptor).GetField(words[0]).SetValue(map.paths.Find(p => p.name == words[1]), words.Skip(2).Select(int.Parse).ToList());
        }
        SceneFiller.FillPrefab(go);
        return go;
    }

    static float Number(string text) => float.Parse(text, CultureInfo.InvariantCulture);
}
