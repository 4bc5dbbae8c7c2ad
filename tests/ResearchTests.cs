using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The campaign's research: the technology tree of 05_Research, its queue, and the turns that complete it.</summary>
public class ResearchTests
{
    /// <summary>A new campaign on the map, as the menu starts it; its data folder.</summary>
    public static string NewCampaign(int difficulty)
    {
        string data = Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame " + difficulty, "scene 03_MainMap", "seconds 3" });
        Assert.Equal("03_MainMap", SceneManager.GetActiveScene().name);
        return data;
    }

    /// <summary>A click on the technology, then on its details panel's research button.</summary>
    static void Research(string id)
    {
        TechTreeUIManager._ttUI.techElements[id].thisButton.onClick.Invoke();
        TechTreeUIManager._ttUI.detailsPanel.researchButton.onClick.Invoke();
        Player.Frames(1);
    }

    [Fact]
    public void ResearchedAndQueuedTechnologiesUnlockOverTheTurnsAndAreSaved()
    {
        string data = NewCampaign(1);
        TacticalGUIManager.tgm.researchButton.onClick.Invoke();
        Assert.True(Player.WaitForScene("05_Research"));
        Player.Frames(30);
        var tree = TechTreeUIManager._ttUI;
        var research = TechnologyManager.techCtrl;
        var queue = GameDataManager._gm.data.researchQueue;
        // Damage II needs Damage first: its panel offers no research.
        tree.techElements["0004"].thisButton.onClick.Invoke();
        Assert.False(tree.detailsPanel.researchButton.gameObject.activeSelf);
        // The first is researched, the next ones queued; one of them is taken off the queue.
        Research("0001");
        Research("2011");
        Research("0101");
        Research("2101");
        Assert.Equal("0001", research.CurrentResearch());
        Assert.Equal(new[] { "2011", "0101", "2101" }, queue.ToArray());
        tree.researchQueueButton.onClick.Invoke();
        ResearchQueueUI._manager.cancelQueuedResearchesButtons[0].onClick.Invoke();
        Assert.Equal(new[] { "0101", "2101" }, queue.ToArray());
        tree.leaveScreen.onClick.Invoke();
        Assert.True(Player.WaitForScene("03_MainMap"));
        Player.Frames(100);
        Game.NoErrors();
        // The night's research points complete the upgrade, then the queued tower and building.
        for (int turn = 0; turn < 60 && !research.IsBuildingUnlocked("Lumberjack"); turn++)
        {
            TacticalGUIManager.tgm.NextTurn();
            Player.Frames(100);
        }
        Assert.True(research.IsResearched("0001") && research.IsTowerUnlocked("Catapult") && research.IsBuildingUnlocked("Lumberjack"));
        Assert.False(research.IsResearched("2011"));
        Assert.Equal(0.1f, research._res.totalDamageMod);
        Assert.Contains(GameDataManager._gm.GetNewsFromCategory(6), news => news.newsText.Contains("Lumberjack"));
        // The next start loads the research saved on leaving.
        Player.Call("TacticalMapManager.ReturnToMainMenu");
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Player.Frames(1);
        Player.Click(MainMenuManager._manager.loadCampaignButton.gameObject);
        Player.Frames(1);
        Player.Click(MainMenuManager._manager.saveSlots[0].slotButton.gameObject);
        Assert.True(Player.WaitForScene("03_MainMap"));
        Player.Frames(60);
        research = TechnologyManager.techCtrl;
        Assert.True(research.IsTowerUnlocked("Catapult") && research.IsBuildingUnlocked("Lumberjack"));
        Assert.Equal(0.1f, research._res.totalDamageMod);
        Game.NoErrors();
    }
}
