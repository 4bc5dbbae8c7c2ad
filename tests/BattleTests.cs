using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle (04_BattleMap): its map from the map bundle, towers, waves, victory and defeat.</summary>
public class BattleTests
{
    [Fact]
    public void TheBattleLoadsItsMapCastleAndStartingResources()
    {
        Battle.Load(3, 2);
        Assert.True(BattleMapScriptsManager._battleMapScriptsManager.mapDataInitialized);
        Assert.Equal(3, LevelManager._manager.mapToLoad);
        Assert.Equal("3(Clone)", LevelManager._manager.bundleMapInstance.name);
        // The map's grid: its road, and the castle's cells walled around its marker.
        Assert.Equal(64, GridManager.gm.height);
        Assert.Equal(0, GridManager.gm.grid[23, 0]);
        Assert.Equal(1, GridManager.gm.grid[10, 10]);
        Assert.NotNull(HQManager._manager.hq);
        Assert.Equal((int)GridPosition.WALL_BUILT, GridManager.gm.grid[36, 58]);
        Assert.Equal(80, MapManager.mm.currentCastleHealth);
        // Hard: 170 gold and 100 of each material, times 0.9 (gold also plus the battle's gold modifier).
        Assert.Equal(Mathf.RoundToInt(170 * (0.9f + BattleModifiersManager._bmm.goldModifier)), MapManager.mm.gold);
        Assert.Equal(90, MapManager.mm.wood);
        Assert.Equal(90, MapManager.mm.iron);
        Assert.Equal(MapManager.mm.gold.ToString(), ResourcesPanelUI._ui.goldVal.text);
        // Its paths: the road (base), the flyers' air path and the sappers' tunnel path.
        Assert.Equal(new[] { 0, 6, 2 }, EnemiesManager._enemiesManager.paths.Values.Select(p => p.type));
        Game.NoErrors();
    }

    [Fact]
    public void BuildersBuildThePlacedTowersAndACancelledSiteRefundsPart()
    {
        Battle.Load(26, 0);
        MapManager.mm.Gold(200);
        MapManager.mm.Wood(100);
        var names = new[] { "Scouts", "Guards", "Catapult", "Shrine" };
        for (int i = 0; i < 4; i++)
        {
            int gold = MapManager.mm.gold, wood = MapManager.mm.wood;
            int[] cost = MainBuildingManager._mbm.TowerCost(names[i]);
            Battle.PlaceTower(i, -400 + 200 * i, 150);
            Assert.Equal(gold - cost[0], MapManager.mm.gold);
            Assert.Equal(wood - cost[1], MapManager.mm.wood);
        }
        // A site on the road is refused; a fifth site takes the last of the map's five builders; a sixth, waiting for a builder, is
        // cancelled for three quarters of its cost: a click on the ground closes the panel that placing it opened, a click on the site
        // opens it again.
        Battle.PlaceTower(1, -100, -150);
        int before = MapManager.mm.gold;
        Battle.PlaceTower(1, -300, 64);
        Assert.Equal(before, MapManager.mm.gold);
        int fifth = MainBuildingManager._mbm.TowerCost("Guards")[0];
        Battle.PlaceTower(1, -300, -150);
        var site = MapManager.mm.site.GetComponent<ConstructionSiteManager>();
        Assert.Contains(site, MapManager.mm.queuesSites);
        Player.Run(new[] { "point 0 -100", "click" });
        Assert.False(GUIManager.GUIMain.constructionSiteUIPanel.gameObject.activeSelf);
        Player.Run(new[] { "point -300 -150", "click", "click ConstructionSitePanel/abortButton", "click ConstructionSitePanel/confirmCancel" });
        Assert.Equal(before - fifth + Mathf.CeilToInt(fifth * 0.75f), MapManager.mm.gold);

        var builder = SoldierUnitsManager._sum.buildersPool[0];
        Player.Frames(60);
        Assert.True(builder.walking);
        Assert.NotEqual(HQManager._manager.hqPositionMarker.position.x, builder.transform.position.x);
        Player.Frames(60 * 120);
        Assert.Equal(names.Append("Guards").OrderBy(n => n), MapManager.mm.towersInMap.Select(t => t.towerName).OrderBy(n => n));
        Assert.DoesNotContain(site, MapManager.mm.queuesSites);
        Assert.All(MapManager.mm.towersInMap, t => Assert.All(t.gridPlacement, c => Assert.NotEqual(1, GridManager.gm.grid[c[0], c[1]])));
        Assert.All(SoldierUnitsManager._sum.buildersPool, b => Assert.False(b.isActive));
        Game.NoErrors();
    }

    [Fact]
    public void FightSpawnsTheWavesTowersShootAndEnemiesAtTheCastleDamageIt()
    {
        Battle.Load(26, 1);
        Battle.PlaceTower(1, -150, 100);
        Player.Frames(60 * 30);
        var em = EnemiesManager._enemiesManager;
        var tower = MapManager.mm.towersInMap.Single();
        var ui = GUIManager.GUIMain.lowerRightUI;
        int gold = MapManager.mm.gold;
        ui.fightButton.onClick.Invoke();
        Player.Frames(60 * 8);
        Assert.Null(Player.Find("nextButton"));
        // The first wave of the map's wave file walks in along the map's path.
        Assert.Equal(5, em.numberOfWaves);
        Assert.NotEmpty(em.enemiesInMap);
        Assert.All(em.enemiesInMap.Values, e => Assert.True(e.unitTransform.position.x < -104 && e.unitTransform.position.y > 40));
        // The gold the kills gave, before a marauder's looting at the castle.
        int most = gold;
        for (int i = 0; i < 60 && MapManager.mm.currentCastleHealth == MapManager.mm.castleHealth; i++)
        {
            Player.Frames(60);
            most = Mathf.Max(most, MapManager.mm.gold);
        }
        // The tower met the enemies in its range and killed some: gold and experience; the rest reached the castle.
        Assert.True(tower.experience > 0);
        Assert.True(MapManager.mm.totalKills > 0);
        Assert.True(MapManager.mm.experience > 0);
        Assert.True(most > gold);
        Assert.True(MapManager.mm.currentCastleHealth < MapManager.mm.castleHealth);
        // Next, once offered, calls the next wave early and pays the time left times the skip bonus.
        for (int i = 0; i < 120 && !em.newWaveUp; i++)
            Player.Frames(60);
        Assert.Equal(0, em.currWave);
        gold = MapManager.mm.gold;
        int bonus = Mathf.CeilToInt(em.waveTimer * em.bonusToSkipWaves);
        Assert.NotNull(Player.Find("nextButton"));
        ui.nextButton.onClick.Invoke();
        Assert.True(bonus > 0);
        Assert.Equal(gold + bonus, MapManager.mm.gold);
        Player.Frames(60 * 3);
        Assert.Equal(1, em.currWave);
        Game.NoErrors();
    }

    [Fact]
    public void WhenTheCastleFallsTheGameOverPanelShowsTheBattle()
    {
        Battle.Load(26, 2);
        var em = EnemiesManager._enemiesManager;
        var ui = GUIManager.GUIMain.lowerRightUI;
        ui.fightButton.onClick.Invoke();
        // No towers: every wave, each called early, reaches the castle.
        for (int i = 0; i < 600 && MapManager.mm.currentCastleHealth > 0; i++)
        {
            Player.Frames(60);
            if (em.newWaveUp)
                ui.nextButton.onClick.Invoke();
        }
        Assert.True(MapManager.mm.currentCastleHealth <= 0);
        Player.Frames(60);
        Assert.True(MapManager.mm.mapEnded);
        var panel = GUIManager.GUIMain.gameOver;
        Assert.Equal("0/80", panel.health.text);
        Assert.Equal(em.currWave + "/5", panel.wavesSurvived.text);
        Assert.True(em.currWave < 4);
        Assert.True(panel.restartButton.gameObject.activeSelf);
        Assert.Equal("Defeat", UnityEngine.Analytics.Analytics.Events.Last().Key);
        Assert.False(GUIManager.GUIMain.victoryPanel.gameObject.activeSelf);
        Game.NoErrors();
    }

    /// <summary>
    /// Easy arcade map 0 played as a new player plays it: three guards' towers bought from the starting resources, out of the
    /// infantry's reach beside the road's bend and last stretch, then a catapult from the gold of the first kills; each next wave is called
    /// as soon as the road is clear. The castle holds with half its health or more.
    /// </summary>
    [Fact]
    public void AfterTheLastWaveTheWinPanelGivesStarsFromTheCastlesHealth()
    {
        Battle.Load(0, 0);
        Battle.PlaceTower(1, -30, 20);
        Battle.PlaceTower(1, 50, -110);
        Battle.PlaceTower(1, -180, -20);
        var mm = MapManager.mm;
        var em = EnemiesManager._enemiesManager;
        var ui = GUIManager.GUIMain.lowerRightUI;
        ui.fightButton.onClick.Invoke();
        bool catapult = false;
        for (int i = 0; i < 900 && !mm.mapEnded; i++)
        {
            Player.Frames(60);
            if (!catapult && mm.gold >= 90 && mm.wood >= 60)
            {
                Battle.PlaceTower(2, -30, 130);
                catapult = true;
            }
            if (em.newWaveUp && em.enemiesInMap.Count == 0)
                ui.nextButton.onClick.Invoke();
        }
        var win = GUIManager.GUIMain.victoryPanel;
        Assert.True(MapManager.mm.mapEnded);
        Assert.Equal(4, em.currWave);
        Assert.True(win.gameObject.activeSelf);
        Assert.Null(Player.Find("nextButton"));
        int health = MapManager.mm.currentCastleHealth, full = MapManager.mm.castleHealth;
        Assert.InRange(health, full / 2, full);
        Assert.Equal(health == full ? 3 : health >= full / 2f ? 2 : 1, win.stars);
        Assert.Equal(health + "/" + full, win.health.text);
        Assert.True(int.Parse(win.total.text) > 0);
        var victory = UnityEngine.Analytics.Analytics.Events.Last();
        Assert.Equal("Victory", victory.Key);
        Assert.Equal(health, victory.Value["Health left"]);
        Game.NoErrors();
    }
}
