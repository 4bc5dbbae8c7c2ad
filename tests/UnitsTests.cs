using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle's soldiers and builders against the waves, temple magic, hero powers, scouting and encyclopedia, driven as the player gives them.</summary>
public class UnitsTests
{
    /// <summary>A key pressed and released.</summary>
    static void Key(KeyCode key)
    {
        Input.SetKey(key, true);
        Player.Frames(1);
        Input.SetKey(key, false);
        Player.Frames(1);
    }

    /// <summary>A click on the tower, as the player selects it.</summary>
    static void Select(TowerManager tower)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(tower.towerTransform.position);
        Player.Click(tower.GetComponentInChildren<TowerInteractionHandler>().gameObject);
        Player.Frames(1);
    }

    /// <summary>A soldier's path to the cell he stands on, as to a shooter in his own cell, is that cell.</summary>
    [Fact]
    public void APathToTheCellItStartsOnIsThatCell()
    {
        Battle.Load(3, 2);
        int[] cell = { 10, 10 };
        AStarManager.asm.DestroyPath();
        var path = AStarManager.asm.BuildPath(cell, cell, new System.Collections.Generic.HashSet<int>(MouseManager.mm.terrainsForSoldier));
        Assert.Single(path);
        Assert.Equal((10, 10), (path[0].Y, path[0].X));
        // A new search forgets the last one's scores: the same search again leaves no more of them behind.
        int Scores() => ((System.Collections.IDictionary)typeof(AStarManager).GetField("gScore", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance).GetValue(AStarManager.asm)).Count;
        int[] far = { 10, 16 };
        AStarManager.asm.DestroyPath();
        Assert.NotNull(AStarManager.asm.BuildPath(cell, far, new System.Collections.Generic.HashSet<int>(MouseManager.mm.terrainsForSoldier)));
        int scores = Scores();
        AStarManager.asm.DestroyPath();
        AStarManager.asm.BuildPath(cell, far, new System.Collections.Generic.HashSet<int>(MouseManager.mm.terrainsForSoldier));
        Assert.Equal(scores, Scores());
        Game.NoErrors();
    }

    /// <summary>
    /// The build menu's info buttons open the encyclopedia of a tower (its stats from the towers' data) and of a building (its
    /// costs); a built tower, clicked, shows its own stats in TowerStatsPanel, and its upgrade's encyclopedia from TowerUI.
    /// </summary>
    [Fact]
    public void TheEncyclopediaAndTheStatsPanelShowATowersOrBuildingsData()
    {
        Battle.Load(26, 0);
        var menu = GUIManager.GUIMain.dynBuildMenu;
        var en = GUIManager.GUIMain.towerEnGUI;
        Player.Run(new[] { "key B" });
        menu.infoTower2.onClick.Invoke();
        Assert.True(en.gameObject.activeSelf);
        Assert.Equal(("Catapult Tower", MainBuildingManager._mbm.TS_Damage("Catapult").ToString()), (en.towerName.text, en.damageVar.text));
        Assert.Equal(MainBuildingManager._mbm.towerStatistics["Catapult"].upgrades.Count > 0, en.upgrade1.gameObject.activeSelf);
        en.ClosePanel();
        menu.infoBuilding0.onClick.Invoke();
        var building = GUIManager.GUIMain.buildingsEnGUI;
        Assert.Equal(("Lumberjack", GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts["Lumberjack"][0][0].ToString()),
            (building.buildingName.text, building.goldVar.text));
        Assert.Same(Ico._i.resources["Wood"], building.production.sprite);
        building.ClosePanel();

        Battle.PlaceTower(1, -150, 100);
        Player.Frames(60 * 30);
        var tower = MapManager.mm.towersInMap.Single();
        SelectionManager._sm.DeselectAll();
        Select(tower);
        var stats = GUIManager.GUIMain.towerStatsGUI;
        Assert.Same(tower, MapManager.mm.selectedTower);
        Assert.True(GUIManager.GUIMain.towerStatsPanelOpen);
        Assert.Equal(("Guards Tower", tower.GetDamage().ToString()), (stats.towerName.text, stats.damageVar.text));
        GUIManager.GUIMain.towerUI.TowerEncyclopedia(0);
        Assert.Equal(MainBuildingManager._mbm.towerStatistics["Guards"].upgrades[0] + " Tower", en.towerName.text);
        Game.NoErrors();
    }

    /// <summary>
    /// An arcade battle whose save has two powers researched (as the arcade research records them): only their buttons show,
    /// each is ready once its cooldown ran from the fight's start, a key fires it for its time, a locked one's key does nothing;
    /// Pocket money costs gold and speeds the builders for its duration, the charge's knights ride the enemies' path and kill.
    /// </summary>
    [Fact]
    public void KeysFireTheUnlockedHeroPowersForTheirTimeAndTheChargeSpawnsKnights()
    {
        Game.Boot();
        Player.Click(MainMenuManager._manager.arcadeModeButton.gameObject);
        Assert.True(Player.WaitForScene("02_ArcadeMenu"));
        Player.Frames(30);
        var data = ArcadeManager._manager._data;
        // The arcade's battle tutorial was seen before.
        data.tutorialDone = true;
        data.unlockedCooldownAbilities.Add("Pocket money");
        data.unlockedCooldownAbilities.Add("Call the charge!");
        var arcade = ArcadeUIManager._manager;
        foreach (var button in new Component[] { arcade.mapElements.First(m => m.isActive).elementButton, arcade.fightButton, arcade.easyButton })
        {
            Player.Click(button.gameObject);
            Player.Frames(1);
        }
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Player.Frames(120);
        var powers = CooldownAbilitiesManager._manager;
        Assert.Equal(new[] { "Pocket money", "Call the charge!" },
            GUIManager.GUIMain.cooldownAbilitiesUI.abilitiesButtons.Where(b => b.Value.gameObject.activeSelf).Select(b => b.Key));
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        Player.Frames(60 * 71);
        int gold = MapManager.mm.gold;
        Key(KeyCode.Alpha1);
        Key(KeyCode.Alpha3);
        Assert.Equal((2, 1), (powers.abilitiesStates["Double shifts"], powers.abilitiesStates["Pocket money"]));
        Assert.Equal((gold - 50, 0.3f), (MapManager.mm.gold, MapManager.mm.speedModifierBuilders));
        Player.Frames(60 * 26);
        Assert.Equal((2, 0f), (powers.abilitiesStates["Pocket money"], MapManager.mm.speedModifierBuilders));
        Player.Frames(60 * 80);
        Assert.Equal(0, powers.abilitiesStates["Call the charge!"]);
        int kills = MapManager.mm.totalKills;
        // Pressed twice while paused, the charge starts once.
        GUIManager.GUIMain.speedUI.pauseButton.onClick.Invoke();
        Key(KeyCode.Alpha6);
        Assert.Equal(2, powers.abilitiesStates["Call the charge!"]);
        Key(KeyCode.Alpha6);
        GUIManager.GUIMain.speedUI.pauseButton.onClick.Invoke();
        Player.Frames(60 * 5);
        var knight = GameObject.Find("Knight(Clone)").GetComponent<Knight>();
        Assert.Equal(EnemiesManager._enemiesManager.paths[knight.path].waypoints.Last(), knight.pathWaypoints[0]);
        Assert.True(powers.killedByCharge > 0);
        Assert.True(MapManager.mm.totalKills >= kills + powers.killedByCharge);
        Assert.Equal(2, powers.abilitiesStates["Call the charge!"]);
        Game.NoErrors();
    }

    /// <summary>
    /// A scout tower by the road: Fight sends the probes, which find the path in its range; the arrows walk the path, its
    /// start gets its marker, and the report lists the wave's units and paths. A unit's row opens its statistics, as the
    /// new units' bubbles do.
    /// </summary>
    [Fact]
    public void ScoutsShowTheWavesPathsAndUnitsAndTheirStatistics()
    {
        Battle.Load(26, 0);
        Battle.PlaceTower(0, -150, 100);
        Player.Frames(60 * 30);
        Assert.True(MapManager.mm.towersInMap.Single().isHunter);
        var scouting = ScoutingManager._sm;
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        Player.Frames(60);
        Assert.Equal(new[] { 0 }, scouting.pathsDetected);
        Assert.False(scouting.scoutingDone);
        for (int i = 0; i < 60 && !scouting.scoutingDone; i++)
            Player.Frames(60);
        Assert.True(scouting.allDetected);
        Assert.True(scouting.markersPool[0].gameObject.activeSelf);
        var units = EnemiesManager._enemiesManager.amountOfUnitsPerPath[0];
        Assert.Equal(units, scouting.totalUnitsDetected);
        // A click on a path marker opens the report.
        Player.Run(new[] { "click PathStartMarker(Clone)/button" });
        var report = ScoutingReportUI._srUI;
        Assert.True(report.reportPanel.activeSelf);
        Assert.Equal(units.Select(u => u.Key + "x" + u.Value), report.enemiesScouted.Where(e => e.gameObject.activeSelf).Select(e => e.unitName + e.unitAmount.text));
        Assert.Equal("x1", report.groundPathsNumber.text);
        Assert.False(report.warningUnscoutedPaths.activeSelf);
        report.enemiesScouted[0].elementButton.onClick.Invoke();
        var stats = report.enemyStatsUIManager;
        var unit = EnemiesManager._enemiesManager.unitsStatistics[units.First().Key];
        Assert.True(stats.open);
        Assert.Equal((unit.name, unit.goldValue.ToString()), (stats.unitName.text, stats.goldValue.text));
        Game.NoErrors();
    }

    /// <summary>
    /// A shrine beside a guards tower and the road: its aura blesses the tower (temple level 0's defence), a temple power bought
    /// from its panel (Enhance Gold) curses the enemies in its area, and its lightning slows the enemies it strikes.
    /// </summary>
    [Fact]
    public void TheShrinesAuraBlessesTowersItsPowerCursesAndItsLightningSlowsEnemies()
    {
        Battle.Load(26, 0);
        MapManager.mm.Gold(400);
        MapManager.mm.Stone(100);
        Battle.PlaceTower(3, -150, 100);
        Battle.PlaceTower(1, -150, 20);
        Player.Frames(60 * 60);
        var shrine = MapManager.mm.towersInMap.Single(t => t.category == "Magic");
        var guards = MapManager.mm.towersInMap.Single(t => t.towerName == "Guards");
        var level0 = GeneralMagicManager._gmm.templePowers[0];
        Assert.True(guards.hasTempleAura);
        Assert.Equal(level0.auraDefenseBonus, guards.armorBonus);
        Select(shrine);
        int gold = MapManager.mm.gold;
        GUIManager.GUIMain.towerUI.ClickOnAbility(1);
        Assert.True(shrine.magicManager.hasEnhanceGold);
        Assert.Equal(gold - GeneralMagicManager._gmm.templeSkillsDescriptors["Enhance Gold"].Value, MapManager.mm.gold);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        var enemies = EnemiesManager._enemiesManager.enemiesInMap.Values;
        for (int i = 0; i < 60 && !(enemies.Any(e => e.hasTempleCurse) && enemies.Any(e => e.unitSpeedModifier < 0)); i++)
            Player.Frames(30);
        Assert.All(enemies.Where(e => e.hasTempleCurse), e => Assert.True(e.hasEnhancedGoldOnDeath));
        Assert.Contains(enemies, e => e.hasTempleCurse);
        Assert.Contains(enemies, e => System.Math.Abs(e.unitSpeedModifier - level0.slowEffect) < 1e-5f);
        Game.NoErrors();
    }

    /// <summary>
    /// A barracks built by the road; its panel hires a spearman, placed with the mouse on the road: he is paid, walks his path
    /// from the barracks and holds the cell; the wave's enemies meet him and his blow (the attack animation's event) hurts
    /// them. Selling the barracks refunds part of its cost and dismisses him.
    /// </summary>
    [Fact]
    public void ABarracksHiresASoldierWhoWalksToHisPostAndFightsAndSellingItDismissesHim()
    {
        Battle.Load(26, 0);
        MapManager.mm.Gold(1000);
        MapManager.mm.Wood(1000);
        MapManager.mm.Stone(1000);
        MapManager.mm.Iron(1000);
        Player.Run(new[] { "key B" });
        GUIManager.GUIMain.dynBuildMenu.buildings3.onClick.Invoke();
        Battle.ClickAt(-150, -20);
        Player.Frames(60 * 120);
        var building = MainBuildingManager._mbm.resourceBuildings.Single(b => b.buildingName == "Barracks");
        var barracks = building.barracks;
        Player.Click(building.GetComponentInChildren<ResourceBuildingInteractionHandler>().gameObject);
        var panel = GUIManager.GUIMain._barracksUI;
        Assert.True(GUIManager.GUIMain.barracksUIOpen);
        int gold = MapManager.mm.gold;
        panel.soldier1.respawnNowButton.onClick.Invoke();
        Assert.True(MapManager.mm.hiringSoldier);
        Battle.ClickAt(-120, 56);
        Assert.False(MapManager.mm.hiringSoldier);
        Assert.Equal(gold - SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue, MapManager.mm.gold);
        var soldier = barracks.soldiers[0];
        Assert.Equal(2, soldier.soldierState);
        Assert.True(Vector3.Distance(barracks.deployPoint.position, soldier.soldierTransform.position) < 4);
        Player.Frames(60 * 3);
        float[] post = new float[2];
        GridManager.gm.swapGridToCoor(soldier.destinationPoint[0], soldier.destinationPoint[1], post);
        Assert.Equal((0, post[1] + 8), (soldier.soldierState, soldier.soldierTransform.position.x));

        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        for (int i = 0; i < 90 && soldier.enemiesEngaged.Values.All(e => e == null); i++)
            Player.Frames(30);
        Player.Frames(60);
        var enemy = soldier.enemiesEngaged[soldier.currentEnemyTarget];
        float health = enemy.currentHealth;
        soldier.GetComponentInChildren<SoldierActions>().CauseDamage();
        Assert.True(enemy.currentHealth < health);

        Player.Click(building.GetComponentInChildren<ResourceBuildingInteractionHandler>().gameObject);
        gold = MapManager.mm.gold;
        int refund = building.ReturnSaleValue()[0];
        panel.sellButton.onClick.Invoke();
        panel.confirmSell.onClick.Invoke();
        Assert.Equal(gold + refund, MapManager.mm.gold);
        Player.Frames(60);
        Assert.False(MapManager.mm.barracksBuilt);
        Assert.True(building == null && soldier == null);
        Game.NoErrors();
    }

    /// <summary>
    /// Three spearmen hired from a barracks by the road of the first map, a guards tower behind them: the first wave's marauder,
    /// met by one of them, is engaged (its elusive ability is queued), with nothing thrown.
    /// </summary>
    [Fact]
    public void ASpearmanEngagesTheMarauderWhoQueuesItsElusiveAbility()
    {
        Battle.Load(0, 0);
        Player.Run(new[] { "key B" });
        GUIManager.GUIMain.dynBuildMenu.buildings3.onClick.Invoke();
        Battle.ClickAt(-150, -20);
        Battle.PlaceTower(1, -150, 100);
        Player.Frames(60 * 90);
        // The barracks, clicked, opens its panel (its slots' hire buttons are wired on their first frame), whose slots each hire a
        // spearman placed with the mouse.
        Player.Run(new[] { "point -150 -20", "click", "wait 1", "click Soldier0/respawnNowButton", "point -104 44", "wait 10", "press 0",
            "point -150 -20", "click", "click Soldier1/respawnNowButton", "point -104 20", "wait 10", "press 0",
            "point -150 -20", "click", "click Soldier2/respawnNowButton", "point -104 -4", "wait 10", "press 0" });
        var building = MainBuildingManager._mbm.resourceBuildings.Single(b => b.buildingName == "Barracks");
        var soldiers = building.barracks.soldiers.Values;
        Assert.Equal(3, soldiers.Count(s => s != null));
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        EnemyUnit marauder = null;
        for (int i = 0; i < 120 && marauder == null; i++)
        {
            Player.Frames(30);
            marauder = soldiers.Where(s => s != null).SelectMany(s => s.enemiesEngaged.Values).FirstOrDefault(e => e != null && e.unitName == "Marauder");
        }
        Assert.NotNull(marauder);
        Game.NoErrors();
    }

    /// <summary>
    /// A tower placed by the castle as the first map's wave nears it: the wave's enemies kill the builders on their way to it, and
    /// the site waits for the first to be back after its respawn time, which takes it over and builds it.
    /// </summary>
    [Fact]
    public void TheWaveKillsTheBuildersOnTheirWayAndTheSiteWaitsForTheirRespawn()
    {
        Battle.Load(0, 0);
        Battle.PlaceTower(1, -150, 100);
        Player.Frames(60 * 50);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        Player.Frames(60 * 47);
        Battle.PlaceTower(1, 216, 120);
        var mm = MapManager.mm;
        int dead = (int)WorldBuilder.statusValues.dead;
        for (int i = 0; i < 60 && mm.buildersStatus.Values.Count(s => s == dead) < 2; i++)
            Player.Frames(10);
        Assert.Equal(2, mm.killedWorkers);
        var site = (ConstructionSiteManager)mm.queuesSites.Single();
        Player.Frames(60 * 8);
        Assert.Empty(mm.queuesSites);
        Assert.Equal((int)WorldBuilder.statusValues.workingAtTower, mm.buildersStatus[0]);
        Assert.Same(SoldierUnitsManager._sum.buildersPool[0], site.worker);
        for (int i = 0; i < 60 && mm.towersInMap.Count < 2; i++)
            Player.Frames(60);
        Assert.Equal(2, mm.towersInMap.Count);
        Game.NoErrors();
    }
}
