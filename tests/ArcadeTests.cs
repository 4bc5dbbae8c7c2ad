using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The arcade's jobs, played from the main menu through the arcade screen's buttons and keys as a user gives them.</summary>
public class ArcadeTests
{
    static ArcadeUIManager Arcade => ArcadeUIManager._manager;

    static void Click(Component button)
    {
        Player.Click(button.gameObject);
        Player.Frames(1);
    }

    static void Keys(params KeyCode[] keys)
    {
        foreach (var key in keys)
            Input.SetKey(key, true);
        Player.Frames(1);
        foreach (var key in keys)
            Input.SetKey(key, false);
        Player.Frames(1);
    }

    /// <summary>The main menu's Arcade button, then the map list's frames.</summary>
    static void OpenArcade()
    {
        Player.Frames(1);
        Click(MainMenuManager._manager.arcadeModeButton);
        Assert.True(Player.WaitForScene("02_ArcadeMenu"));
        Player.Frames(30);
    }

    static ArcadeMapUIElement Element(int mapID) => Arcade.mapElements.Single(m => m.isActive && m.infoMap.mapID == mapID);

    /// <summary>
    /// Map 0 and easy, on to the battle; its victory (WinPanel, with the castle unharmed: 3 stars) goes back to the map
    /// list, which shows the result; the game is started again and the arcade save still holds it, then the arcade closes.
    /// </summary>
    [Fact]
    public void AWonMapUnlocksTheNextAndItsResultStaysInTheArcadeSave()
    {
        string data = Game.Boot();
        OpenArcade();
        Assert.Equal(27, Arcade.mapElements.Count(m => m.isActive));
        Assert.Equal("Kalamheir", Element(0).mapName.text);
        Assert.False(Element(0).lockedPanel.activeSelf);
        Assert.True(Element(1).lockedPanel.activeSelf);
        Game.NoErrors();

        Click(Element(0).elementButton);
        Assert.Equal("0", Arcade.mapImage.sprite.name);
        Click(Arcade.fightButton);
        Assert.True(Arcade.selector.activeSelf);
        Click(Arcade.easyButton);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Assert.Equal((0, 0), (Difficulty.diff.chosenMap, ArcadeManager._manager.mapInfo.mapID));
        string score = Win();
        Assert.True(Player.WaitForScene("02_ArcadeMenu"));
        Player.Frames(30);
        Assert.False(Element(1).lockedPanel.activeSelf);
        Assert.True(Element(0).bronzeMedal.activeSelf);

        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        OpenArcade();
        Assert.False(Element(1).lockedPanel.activeSelf);
        Assert.Equal(3, ArcadeManager._manager._data.researchPoints);
        Click(Element(0).elementButton);
        Assert.Equal((score, "1", "1"), (Arcade.bestScore.text, Arcade.easyVictories.text, Arcade.totalFights.text));
        Assert.True(Arcade.easyStars.All(star => star.activeSelf));
        Click(Arcade.closeArcadeButton);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Assert.True(ArcadeManager._manager == null);
        Game.NoErrors();
    }

    /// <summary>
    /// The battle runs, its enemies give 1000 experience (the fight itself is the battle's tests'), and it ends as EnemiesManager
    /// ends it after the last wave; the victory panel's button leaves. Gives the score shown.
    /// </summary>
    static string Win()
    {
        Player.Frames(10);
        MapManager.mm.experience = 1000;
        var panel = GUIManager.GUIMain.victoryPanel;
        int points = ArcadeManager._manager?._data.researchPoints ?? 0;
        panel.Victory();
        // The research points earned show one by one.
        Player.Run(new[] { "seconds 1" });
        Assert.Equal((ArcadeManager._manager?._data.researchPoints ?? 0) - points, panel.rps.Count(point => point.activeSelf));
        Click(panel.anotherMapButton);
        return panel.total.text;
    }

    /// <summary>Points (both Shifts and 0), then Builders, two buildings upgrades and the Fort researched in the tree; the next battle has them.</summary>
    [Fact]
    public void ResearchSpendsPointsAndChangesTheNextBattle()
    {
        string data = Game.Boot();
        OpenArcade();
        var tree = TechTreeArcadeUIManager._ttUI;
        Click(Arcade.researchButton);
        Keys(KeyCode.LeftShift, KeyCode.RightShift, KeyCode.Alpha0);
        Assert.Equal("5", tree.rpStored.text);
        // Two tier 1 upgrades of the buildings open its tier 2, where the Fort is; the Fortress (tier 3) stays closed.
        foreach (string id in new[] { "1051", "2001", "2011", "2202" })
        {
            Click(tree.techElements[id].thisButton);
            Assert.True(tree.detailsPanel.panel.activeSelf);
            Click(tree.detailsPanel.researchButton);
            Assert.False(tree.detailsPanel.panel.activeSelf);
        }
        Click(tree.techElements["2203"].thisButton);
        Assert.False(tree.detailsPanel.panel.activeSelf);
        Assert.Equal("0", tree.rpStored.text);
        Assert.Equal(1, ArcadeTechManager._atm.BuildersNumberBonus());
        Assert.Equal(1, ArcadeTechManager._atm.CastleTierUnlocked());
        Click(tree.leaveScreen);
        Game.NoErrors();

        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        OpenArcade();
        Assert.Equal(0, ArcadeManager._manager._data.researchPoints);
        Assert.True(ArcadeTechManager._atm.IsResearched("2202"));
        Assert.Equal(1, ArcadeTechManager._atm.WoodProductionBonus());
        Click(Element(0).elementButton);
        Click(Arcade.fightButton);
        Click(Arcade.hardButton);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Player.Frames(10);
        Assert.Equal((3, HQ.Fort), (MapManager.mm.freeBuilders, HQManager._manager.hqType));
    }

    /// <summary>
    /// Points (both Shifts and 0), two tower upgrades of tier 1 and two of tier 2, then the six towers that the campaign's tree
    /// unlocks, researched in the arcade's tree; in the next battle a Guards tower is upgraded to the Composite Bow.
    /// </summary>
    [Fact]
    public void TheCampaignsTowerUpgradesAreResearchedAndBuiltInTheArcade()
    {
        Game.Boot();
        OpenArcade();
        var tree = TechTreeArcadeUIManager._ttUI;
        Click(Arcade.researchButton);
        for (int i = 0; i < 3; i++)
            Keys(KeyCode.LeftShift, KeyCode.RightShift, KeyCode.Alpha0);
        foreach (string id in new[] { "0001", "0011", "0022", "0032", "0211", "0221", "0231", "0241", "0212", "0213" })
        {
            Click(tree.techElements[id].thisButton);
            Click(tree.detailsPanel.researchButton);
        }
        Assert.All(new[] { "Composite Bow", "Outpost", "Repeating Ballista", "Repeating Crossbow", "Rangers", "Sniper" },
            tower => Assert.True(ArcadeTechManager._atm.IsTowerUnlocked(tower)));
        Click(tree.leaveScreen);
        EasyBattle();
        Battle.PlaceTower(1, -150, 100);
        var tower = Built();
        Player.Click(tower.towerCollider.gameObject);
        Click(GUIManager.GUIMain.towerUI.upgradeToTowerButton_1);
        for (int i = 0; i < 120 && tower.towerBeingUpgraded; i++)
            Player.Frames(60);
        Assert.Equal("Composite Bow", tower.towerName);
        Game.NoErrors();
    }

    /// <summary>Map 0 on easy from the map list, its loading screen (a key) and its tutorial closed.</summary>
    static void EasyBattle()
    {
        Click(Element(0).elementButton);
        Click(Arcade.fightButton);
        Click(Arcade.easyButton);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Player.Run(new[] { "seconds 3", "key Space", "click MicroTutorial/closeButton" });
    }

    /// <summary>Waits for the builders to build the placed tower.</summary>
    static TowerManager Built()
    {
        for (int i = 0; i < 120 && MapManager.mm.towersInMap.Count == 0; i++)
            Player.Frames(60);
        return MapManager.mm.towersInMap.Single();
    }

    /// <summary>
    /// The feedback form (F12) open in an arcade battle: Space, Escape and a tower placed with the mouse leave the battle as it
    /// was; closed (F12), Space pauses, the mouse places the tower, which is built, and Escape opens the exit menu.
    /// </summary>
    [Fact]
    public void TheFeedbackFormKeepsTheBattlesKeysAndMouseWhileOpen()
    {
        Game.Boot();
        OpenArcade();
        EasyBattle();
        Player.Run(new[] { "key B", "click towers1", "key F12", "key Space", "key Escape", "point -150 100", "wait 10", "press 0", "wait 10" });
        Assert.False(SpeedManager._sm.isPaused || SpeedManager._sm.exitPanelOpen);
        Assert.True(MapManager.mm.buildingTower);
        Player.Run(new[] { "key F12", "key Space" });
        Assert.True(SpeedManager._sm.isPaused);
        Player.Run(new[] { "key Space", "wait 10", "press 0" });
        Assert.Equal("Guards", Built().towerName);
        // The first Escape closes the new tower's panel, the second opens the exit menu.
        Player.Run(new[] { "key Escape", "key Escape" });
        Assert.True(SpeedManager._sm.exitPanelOpen);
        Game.NoErrors();
    }

    /// <summary>A victory on map 0, back to the map list: the map's board and the arcade's board show the player's score.</summary>
    [Fact]
    public void TheMapsBoardShowsTheScoreTheArcadeUploaded()
    {
        SteamBackend.Reset();
        Game.Boot();
        OpenArcade();
        Click(Element(0).elementButton);
        Click(Arcade.fightButton);
        Click(Arcade.intermediateButton);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        string score = Win();
        Assert.True(Player.WaitForScene("02_ArcadeMenu"));
        Player.Frames(30);
        Click(Element(0).elementButton);
        Click(Arcade.leaderboardsButton);
        Player.Frames(120);
        var boards = Object.FindObjectOfType(typeof(LeaderboardsUIs)) as LeaderboardsUIs;
        Assert.NotEqual("0", score);
        Assert.Equal(score, boards.values[0].text);
        Assert.Equal(int.Parse(score), SteamBackend.Leaderboard("ARCADE_LDB").Single().m_nScore);
    }

    /// <summary>
    /// The Steam side holds 99 battles from earlier sessions: an arcade victory on hard with 3 stars makes the hundredth
    /// (A_35) and the first gold medal, and the stand-in keeps both after the game starts again.
    /// </summary>
    [Fact]
    public void AchievementsCountTheArcadeBattleAndItsGoldMedal()
    {
        SteamBackend.Reset();
        SteamBackend.Stats["numberOfBattles"] = 99;
        string data = Game.Boot();
        OpenArcade();
        Click(Element(0).elementButton);
        Click(Arcade.fightButton);
        Click(Arcade.hardButton);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Assert.False(SteamBackend.Achievements.GetValueOrDefault("A_35"));
        Win();
        Player.Frames(1);
        Assert.True(SteamBackend.Achievements["A_35"]);
        Assert.Equal(100, SteamBackend.Stats["numberOfBattles"]);

        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        OpenArcade();
        Assert.Equal(1, SteamBackend.Stats["goldMedals"]);
        Assert.True(SteamBackend.Achievements["A_35"]);
        Assert.False(SteamBackend.Achievements.GetValueOrDefault("A_37"));
    }

    /// <summary>
    /// The show build (--show): PreStarter loads NewBetaStarter, the EGX flag being off; with --egx it loads EGXBetaStarter,
    /// where P opens Heimer's dialogue, a key after a second starts the battle, and the battle's end returns to the starter.
    /// </summary>
    [Fact]
    public void ShowBuildStartsAQuickBattleFromTheStarter()
    {
        string data = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
        Player.Start(data, Scenes.ShowBoot);
        Assert.True(Player.WaitForScene("NewBetaStarter"));
        Assert.False(Difficulty.diff.isEGXBuild);

        Program.Main(new[] { "--data", data, "--show", "--egx", "--frames", "70" });
        Assert.Equal("EGXBetaStarter", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        // F9 plays the show's video, a key stops it.
        var video = (EGXVideoPlayer)Object.FindObjectOfType(typeof(EGXVideoPlayer));
        Keys(KeyCode.F9);
        Assert.True(video.isPlaying);
        Keys(KeyCode.Escape);
        Assert.False(video.isPlaying);
        Keys(KeyCode.P);
        Assert.True(BetaDialogueUIManager._manager.dialogueOpen);
        Assert.Equal("HeimerTurg_01", BetaDialogueUIManager._manager.dialogName);
        Player.Frames(60);
        Keys(KeyCode.Space);
        Assert.True(Player.WaitForScene("04_BattleMap"));
        // The battle's map (26) presets its unlocks: the build menu offers the catapult, and the towers' abilities are there.
        Player.Frames(60);
        Keys(KeyCode.B);
        Assert.True(GUIManager.GUIMain.dynBuildMenu.towers2.enabled);
        Assert.True(TechnologyManager.techCtrl._res.unlockedAbilities.ContainsKey("Flaming Arrows"));
        Win();
        Assert.True(Player.WaitForScene("EGXBetaStarter"));
    }
}

