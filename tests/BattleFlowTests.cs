using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle's resource buildings, builders, speed and camera, its exit menu and the way back from its end.</summary>
public class BattleFlowTests
{
    [Fact]
    public void ResourceBuildingsAreBuiltByTheirCellsTheirResourcesTickInAndSellingRefunds()
    {
        Battle.Load(26, 0);
        var mm = MapManager.mm;
        mm.Gold(1000);
        mm.Wood(1000);
        mm.Stone(1000);
        mm.Iron(1000);
        var menu = GUIManager.GUIMain.dynBuildMenu;
        int gold = mm.gold;
        // The lumberjack by the map's tree, the quarry and the mine by its ore, the barracks and the tent on free land.
        Battle.Place(menu.buildings0, 216, -188);
        Battle.Place(menu.buildings1, 88, 196);
        Battle.Place(menu.buildings2, -392, -124);
        Battle.Place(menu.buildings3, 0, -150);
        Battle.Place(menu.buildings4, -300, -100);
        Assert.True(mm.gold < gold);
        Player.Frames(60 * 120);
        var built = MainBuildingManager._mbm.resourceBuildings;
        Assert.Equal(new[] { "Barracks", "Builder's Tent", "Iron Mine", "Lumberjack", "Quarry" }, built.Select(b => b.buildingName).OrderBy(n => n));
        // Once the battle is on, each camp adds one to its resource's payout.
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        int wood = mm.wood;
        int tick = (int)(mm.woodAmount + BattleModifiersManager._bmm.woodBonus + TechnologyManager.techCtrl.WoodProductionBonus() + 1);
        for (int i = 0; i < 600 && mm.wood == wood; i++)
            Player.Frames(1);
        Assert.Equal(wood + tick, mm.wood);
        Assert.Equal(1, mm.stoneMapBonus);
        Assert.Equal(1, mm.ironMapBonus);
        Assert.True(mm.hasBuildersTent);
        Assert.True(mm.barracksBuilt);
        // Selling the lumberjack (a click on it, Sell, confirm) refunds half its cost and frees its cells.
        var lumberjack = built.Single(b => b.buildingName == "Lumberjack");
        int[] refund = lumberjack.ReturnSaleValue();
        Assert.True(refund[1] > 0);
        var cell = lumberjack.occupiedCells[0];
        Assert.Equal(5, GridManager.gm.grid[cell[0], cell[1]]);
        Player.Run(new[] { "point 216 -188", "click" });
        var panel = GUIManager.GUIMain.resourcesUI;
        Assert.True(panel.gameObject.activeSelf);
        wood = mm.wood;
        panel.sellButton.onClick.Invoke();
        panel.confirmButton.onClick.Invoke();
        Assert.Equal(wood + refund[1], mm.wood);
        Assert.Equal(0, mm.woodMapBonus);
        Assert.NotEqual(5, GridManager.gm.grid[cell[0], cell[1]]);
        Player.Frames(1);
        Assert.True(lumberjack == null);
        Game.NoErrors();
    }

    [Fact]
    public void TheBuildersPoolWalksAStarPathsAndAKilledBuilderRespawnsAfterEightSeconds()
    {
        Battle.Load(26, 0);
        var mm = MapManager.mm;
        var pool = SoldierUnitsManager._sum.buildersPool;
        Assert.Equal(2 + TechnologyManager.techCtrl.BuildersNumberBonus(), pool.Count);
        Assert.Equal(pool.Count, mm.FreeBuildersCount());
        Battle.Place(GUIManager.GUIMain.dynBuildMenu.towers1, -150, 100);
        Player.Frames(30);
        // The first builder walks a path of free cells from the castle's gate to the site.
        var builder = pool[0];
        Assert.True(builder.isActive);
        Assert.Equal((int)WorldBuilder.statusValues.workingAtTower, mm.buildersStatus[0]);
        int[] gate = AStarManager.asm.startBuilders;
        Assert.True(System.Math.Abs(builder.path[0].Y - gate[0]) <= 1 && System.Math.Abs(builder.path[0].X - gate[1]) <= 1);
        Assert.All(builder.path, c => Assert.Contains(c.value, new[] { 0, 1, 3, 4 }));
        // An enemy's blow kills it; at the end of its death clip the next builder takes the site over.
        builder.DealDamage(1000, 1);
        Player.Frames(64);
        Assert.Equal(1, mm.killedWorkers);
        Assert.Equal((int)WorldBuilder.statusValues.dead, mm.buildersStatus[0]);
        Assert.True(GUIManager.GUIMain.bpm.buildersIcons[0].respawning);
        Assert.True(pool[1].isActive);
        Player.Frames(60 * 7);
        Assert.True(builder.respawing);
        Player.Frames(60 * 2);
        Assert.False(builder.respawing);
        Assert.False(GUIManager.GUIMain.bpm.buildersIcons[0].respawning);
        Assert.Equal((int)WorldBuilder.statusValues.standing, mm.buildersStatus[0]);
        Game.NoErrors();
    }

    [Fact]
    public void SpeedButtonsAndKeysSetTheTimeScalePauseStopsItAndTheCameraKeysMoveAndZoomTheCamera()
    {
        Battle.Load(26, 1);
        var ui = GUIManager.GUIMain.speedUI;
        var keys = GameSettings.settings;
        ui.sp2Button.onClick.Invoke();
        Assert.Equal(3f, Time.timeScale);
        ui.pauseButton.onClick.Invoke();
        Assert.Equal(0f, Time.timeScale);
        Assert.True(SpeedManager._sm.isPaused);
        // A speed chosen while paused resumes at that speed.
        ui.sp0Button.onClick.Invoke();
        Assert.Equal(0.5f, Time.timeScale);
        Player.Run(new[] { "key " + keys.Speed1() });
        Assert.Equal(1f, Time.timeScale);
        Player.Run(new[] { "key " + keys.PauseGame() });
        Assert.Equal(0f, Time.timeScale);
        Player.Run(new[] { "key " + keys.PauseGame(), "key " + keys.Speed2() });
        Assert.Equal(3f, Time.timeScale);
        var camera = Camera.main.transform;
        var start = camera.position;
        Player.Run(new[] { "hold " + keys.MapRight(), "wait 10", "release " + keys.MapRight(), "hold " + keys.MapUp(), "wait 10", "release " + keys.MapUp() });
        Assert.True(camera.position.x > start.x);
        Assert.True(camera.position.y > start.y);
        float size = Camera.main.orthographicSize;
        Player.Run(new[] { "hold " + keys.ZoomIn(), "wait 10", "release " + keys.ZoomIn() });
        Assert.True(Camera.main.orthographicSize < size);
        Game.NoErrors();
    }

    /// <summary>A tower's settings, opened from its panel, pause play; the mode chosen in the dropdown is the tower's and lock-on toggles.</summary>
    [Fact]
    public void TheSettingsPanelSetsTheTowersShootingModeAndLockOn()
    {
        Battle.Load(26, 0);
        Battle.PlaceTower(1, -150, 100);
        Player.Frames(60 * 60);
        var tower = MapManager.mm.towersInMap.Single();
        var settings = TowerSettingsPanel._panel;
        Assert.Null(Player.Find("TowerSettingsPanel/dropdown"));
        Player.Run(new[] { "point -150 100", "click", "click towerSettingsButton" });
        Assert.True(settings.content.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(tower.lockOnTarget);
        Player.Run(new[] { "set TowerSettingsPanel/dropdown 3", "click TowerSettingsPanel/lockOnTargetButton", "click TowerSettingsPanel/closeButton" });
        Assert.Equal(3, tower.shootingMode);
        Assert.False(tower.lockOnTarget);
        Assert.False(settings.content.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Opened again, it shows the tower's mode, and lock-on toggles back.
        Player.Run(new[] { "click towerSettingsButton", "click TowerSettingsPanel/lockOnTargetButton" });
        Assert.Equal(3, settings.dropdown.value);
        Assert.True(tower.lockOnTarget);
        Game.NoErrors();
    }

    /// <summary>The social panel's button opens it with its e-mail field and its toggle reset.</summary>
    [Fact]
    public void TheSocialPanelOpensWithItsFormReset()
    {
        Battle.Load(26, 0);
        var social = GUIManager.GUIMain.victoryPanel.socialPanel;
        Player.Run(new[] { "type inputField someone@example.com", "click toggleList", "click socialButton" });
        Assert.True(social.panel.activeSelf);
        Assert.Equal(("", false), (social.inputField.text, social.toggleList.isOn));
        Game.NoErrors();
    }

    /// <summary>A new campaign's first turn, its story played up to the intro battle (as CampaignMapTests plays it).</summary>
    static GameDataManager IntroBattle()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3" });
        // A click closes the chapter's panel, whose closing starts the chapter.
        Player.Run(new[] { "press 0", "seconds 1", "key Return", "key Return", "key Return", "seconds 1", "key Return" });
        DialogueUIManager._manager.rightOpt1.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Player.Frames(180);
        return GameDataManager._gm;
    }

    [Theory]
    [InlineData("victory")]
    [InlineData("defeat")]
    [InlineData("surrender")]
    public void ACampaignBattleGoesBackToTheMapWithItsResult(string end)
    {
        var gm = IntroBattle();
        int score = CampaignScoreManager._csm.Score();
        var gui = GUIManager.GUIMain;
        // The panels open as the battle ends them (the fight itself is BattleTests').
        if (end == "victory")
        {
            gui.victoryPanel.Victory();
            // The game-over panel's controls stay off the screen.
            Assert.Null(Player.Find("backToMainMapButton"));
            Assert.True(gui.victoryPanel.toMainMapButton.gameObject.activeSelf);
            Assert.False(gui.victoryPanel.restartButton.gameObject.activeSelf);
            Assert.Equal(score + int.Parse(gui.victoryPanel.total.text), CampaignScoreManager._csm.Score());
            gui.victoryPanel.toMainMapButton.onClick.Invoke();
        }
        else if (end == "defeat")
        {
            gui.gameOver.GameOver();
            Assert.Equal(System.Math.Max(0, score - 1000), CampaignScoreManager._csm.Score());
            Assert.True(gui.gameOver.backToMainMapButton.gameObject.activeSelf);
            Player.Run(new[] { "wait 1", "click backToMainMapButton" });
        }
        else
        {
            // Esc (a first one skips the story's dialogue when it is open), Surrender, and yes.
            for (int i = 0; i < 3 && !TempExitPanel._tep.content.activeSelf; i++)
                Player.Run(new[] { "key Escape" });
            Assert.True(TempExitPanel._tep.content.activeSelf);
            TempExitPanel._tep.reboot.onClick.Invoke();
            gui.dialogBox.confirm.onClick.Invoke();
            Assert.Equal("AbandonBattle", UnityEngine.Analytics.Analytics.Events.Last().Key);
        }
        Assert.True(gm.ComingFromBattle());
        Assert.Equal(end == "victory" ? 2 : 0, gm.CurrentBattle().victory);
        if (end != "surrender")
            Assert.Equal(end == "victory" ? gui.victoryPanel.stars : -1, gm.CurrentBattle().stars);
        Assert.True(Player.WaitForScene("03_MainMap"));
        Game.NoErrors();
    }

    [Fact]
    public void EscOpensTheExitMenuToResumeChangeSettingsRestartOrQuit()
    {
        Battle.Load(26, 1);
        var exit = TempExitPanel._tep;
        Player.Run(new[] { "key Escape" });
        Assert.True(exit.content.activeSelf);
        Assert.Equal(0f, Time.timeScale);
        exit.resume.onClick.Invoke();
        Assert.False(exit.content.activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // Settings open over the menu; Esc closes them.
        Player.Run(new[] { "key Escape" });
        exit.settings.onClick.Invoke();
        Assert.True(GameSettingsPanelUI._UI.panel.activeSelf);
        Player.Run(new[] { "key Escape" });
        Assert.False(GameSettingsPanelUI._UI.panel.activeSelf);
        // Restart plays the battle anew.
        var mm = MapManager.mm;
        int gold = mm.gold;
        mm.Gold(500);
        Player.Run(new[] { "key Escape" });
        exit.restart.onClick.Invoke();
        for (int i = 0; i < 600 && MapManager.mm == mm; i++)
            Player.Frames(1);
        Player.Frames(180);
        Assert.NotSame(mm, MapManager.mm);
        Assert.Equal(gold, MapManager.mm.gold);
        // (Leaving is the campaign battles' test.) Quit closes the game.
        Player.Run(new[] { "key Escape" });
        TempExitPanel._tep.quit.onClick.Invoke();
        Assert.True(EngineHost.QuitRequested);
        Game.NoErrors();
    }

    [Fact]
    public void AfterADefeatRestartPlaysTheBattleAgainAndAnotherMapGoesBackToTheStarter()
    {
        Battle.Load(26, 1);
        var mm = MapManager.mm;
        var panel = GUIManager.GUIMain.gameOver;
        panel.GameOver();
        Assert.Equal("Defeat", UnityEngine.Analytics.Analytics.Events.Last().Key);
        Assert.True(panel.restartButton.gameObject.activeSelf && panel.pickAnotherMap.gameObject.activeSelf);
        Assert.False(panel.backToMainMapButton.gameObject.activeSelf);
        panel.restartButton.onClick.Invoke();
        for (int i = 0; i < 600 && MapManager.mm == mm; i++)
            Player.Frames(1);
        Player.Frames(180);
        Assert.False(MapManager.mm.mapEnded);
        Assert.Equal(1f, Time.timeScale);
        GUIManager.GUIMain.gameOver.GameOver();
        GUIManager.GUIMain.gameOver.pickAnotherMap.onClick.Invoke();
        Assert.True(Player.WaitForScene("NewBetaStarter"));
        Game.NoErrors();
    }
}
