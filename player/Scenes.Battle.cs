using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the battle; its map, towers, units and props come from asset bundles.</summary>
    static void BattleScenes()
    {
        EngineHost.RegisterScene("04_BattleMap", () =>
        {
            Camera();
            Add("MapManager", typeof(MapManager));
            Add("TowerStatsPanel", typeof(TowerStatsPanel));
            Add("BattleMapScriptsManager", typeof(BattleMapScriptsManager));
        });
    }
}
