/*
 * Starts new campaigns through scripted menu steps and checks the map they land on: 26 provinces
 * with the headquarters among the player's, an officer count that falls as difficulty rises, and a
 * save file holding the same provinces and headquarters. Further tests press the next-turn button
 * until news appear, follow the first turn's chapter panel and dialogues into the intro battle,
 * and start a seeded demo sandbox to order a scout of a neighbour.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The campaign map: a new campaign's start and the end of its turns.</summary>
public class CampaignMapTests
{
    /// <summary>
    /// Shared setup: the menu steps end with a wait for the map scene and three seconds, and the
    /// scene assert stops the test here if the start failed.
    /// </summary>
    static void NewCampaign(int difficulty)
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame " + difficulty, "scene 03_MainMap", "seconds 3" });
        Assert.Equal("03_MainMap", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Each row pairs a difficulty with the expected officer count: 0 gives 3, 1 gives 2 and 2
    /// gives 1.
    /// </summary>
    [Theory]
    [InlineData(0, 3)]
    [InlineData(1, 2)]
    [InlineData(2, 1)]
    public void NewCampaignSetsUpTheMapAndSaves(int difficulty, int officers)
    {
        NewCampaign(difficulty);
        var gm = GameDataManager._gm;
        int hq = gm.GetHQProvince();
        Assert.Equal(26, gm.Provinces().Count);
        Assert.Contains(hq, gm.PlayerProvinces());
        Assert.True(ProvinceAccess.pa.HasHQ(hq));
        Assert.Equal(officers, gm.GetPlayerOfficers().Count);
        Assert.Equal(26, TacticalMapManager.tmm.provincesSettlements.Count);
        Assert.NotEmpty(ProvinceAccess.pa.GetNeighbors(hq));
        // The slot's file, named from the selected slot's saveName plus .eir, is read back with
        // AES settings, so the provinces and headquarters are checked as written to disk.
        using (var reader = ES3Reader.Create(SaveLoadManager._slm.selectedSlot.saveName + ".eir", new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER")))
        {
            var saved = reader.Read<GameData>("GameData");
            Assert.Equal(26, saved.provinces.Count);
            Assert.Equal(hq, saved.HQProvince);
        }
        Game.NoErrors();
    }

    [Fact]
    public void EndTurnAdvancesProducesAndReportsNews()
    {
        NewCampaign(1);
        var gm = GameDataManager._gm;
        var research = TechnologyManager.techCtrl._res;
        var button = TacticalGUIManager.tgm.nextTurn;
        int gold = gm.Gold(), wood = gm.Wood(), stone = gm.Stone(), iron = gm.Iron(), points = research.researchPoints;
        bool news = false;
        // Production comes by day and research by night; news (random events, food) come every few turns.
        for (int turn = 1; turn <= 100 && !(news && turn > 4); turn++)
        {
            Assert.True(button.interactable);
            button.onClick.Invoke();
            Assert.False(button.interactable);
            Assert.Equal(turn, gm.GetCurrentTurn());
            Player.Frames(100);
            news |= gm.GetNews().Count > 0;
        }
        Assert.True(news);
        Assert.True(gm.Gold() > gold && gm.Wood() > wood && gm.Stone() > stone && gm.Iron() > iron);
        Assert.True(research.researchPoints > points);
        Game.NoErrors();
    }

    [Fact]
    public void FirstTurnOpensTheStoryAndLaunchesTheIntroBattle()
    {
        NewCampaign(1);
        var dialogues = DialogueUIManager._manager;
        Assert.True(NewChapterPanel._panel.panelOpen);
        Assert.Contains("[show] chapterTitle: Chapter 1", Game.Printed("show"));
        // The panel's closing animation hides it and starts the chapter.
        Player.Run(new[] { "press 0", "seconds 1" });
        Assert.DoesNotContain("[show] chapterTitle", Game.Printed("show"));
        Assert.Equal("Turg/1_0", dialogues.dialogName);
        // Four Return presses with a one-second pause step through the first dialogue's lines into
        // the next speaker's multiple-choice entry.
        Player.Run(new[] { "key Return", "key Return", "key Return", "seconds 1", "key Return" });
        Assert.Equal("Ludolf/1_1", dialogues.dialogName);
        Assert.True(dialogues.multipleChoice);
        // Its two options end the dialogue, so they are picked by a click: the key of an option it doesn't show picks nothing.
        Player.Run(new[] { "key Alpha3" });
        Assert.True(dialogues.multipleChoice && dialogues.currentEntry == 1);
        Game.NoErrors();
        dialogues.rightOpt1.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Assert.True(GameDataManager._gm.IsFirstTutorial());
        Assert.True(GameDataManager._gm.CurrentBattle().riot);
        // A key closes the loading screen once the battle is loaded: its closing clip takes it off the screen.
        Player.Run(new[] { "seconds 3", "key Space", "seconds 1" });
        Assert.DoesNotContain("[show] loadingText", Game.Printed("show"));
    }

    [Fact]
    public void DemoSandboxStartsInAProvinceFromWhichANeighbourIsScouted()
    {
        // A demo run on a new temporary data folder with seed 3, so the sandbox map and its
        // neighbours come out the same each run.
        Program.Main(new[] { "--data", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), "--demo", "--seed", "3", "--frames", "1" });
        Player.Run(new[] { "scene 01_MainMenu", "wait 1", "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewSandboxMode",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3", "click cancel", "seconds 1" });
        var gm = GameDataManager._gm;
        int hq = gm.GetHQProvince();
        int target = ProvinceAccess.pa.GetNeighbors(hq).First(CampaignManager.campaign.IsProvinceAvailable);
        // Scouting is ordered from the target's panel, the headquarters is then picked as the
        // source, and the attack button confirms the order.
        Player.Run(new[] { "click Map3D/" + target, "click ProvinceInteractionPanelUI/scout", "click Map3D/" + hq, "click DeclareAttackPanel/attackButton" });
        Assert.True(gm.GetProvince(hq).scouting);
        Game.NoErrors();
    }
}
