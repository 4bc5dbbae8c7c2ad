using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The campaign map's provinces: their panels, buildings, settlement, governor, troops, headquarters, the province
/// view, the marketplace, the lists of news, objectives and ongoing actions, and leaving the map.</summary>
public class ProvinceTests
{
    static GameDataManager gm => GameDataManager._gm;
    static TacticalGUIManager gui => TacticalGUIManager.tgm;
    static ProvincePanelGUI panel => TacticalGUIManager.tgm.provinceGUI;

    [Fact]
    public void InspectOwnAndForeignProvinces()
    {
        int hq = NewCampaign();
        ClickProvince(hq);
        Assert.True(gui.provincePanelOpen);
        Assert.Equal(25, ProvinceAccess.pa.GetTaxes(hq));
        Assert.Equal(ProvinceAccess.pa.GetAuthority(hq) + "%", panel.provinceAuthority.text);
        Assert.Equal(ProvinceAccess.pa.GetFoodProduction(hq) + " (" + ProvinceAccess.pa.GetRequiredFoodProduction(hq) + ")", panel.provinceFood.text);
        // The authority's details list the headquarters' bonus among its modifiers.
        Click(panel.provinceAuthority.transform.parent.GetComponent<Button>());
        Assert.True(gui.statDetailsPanelOpen);
        Assert.Contains("Headquarters", Rows(gui.statDetailsUI));
        Assert.Equal(ProvinceAccess.pa.GetAuthority(hq) + "%", gui.statDetailsUI.statTotal.text);
        gui.statDetailsUI.ClosePanel();
        // The summary lists the player's province and its unexplored neighbours.
        Click(panel.summaryButton);
        Player.Frames(20);
        var entries = ProvinceSummaryUI._manager.provinceEntries;
        Assert.Equal(1 + ProvinceAccess.pa.GetNeighbors(hq).Count, entries.Count(e => e.active));
        Assert.Equal(ProvinceAccess.pa.GetGoldProduction(hq).ToString(), entries[0].gold.text.Split('/')[0]);
        ProvinceSummaryUI._manager.Close();
        // A neighbour not yet scouted: the floating panel, then a report of unknown values.
        int foreign = ProvinceAccess.pa.GetNeighbors(hq)[0];
        ClickProvince(foreign);
        Assert.True(gui.provincePanelUIOpen);
        Click(gui.provincePanelUI.info);
        Assert.True(gui.scoutReportOpen);
        Assert.Contains(ProvinceAccess.pa.GetName(foreign), gui.scoutUI.reportTitle.text);
        Assert.Equal("?", gui.scoutUI.attack.text);
        Assert.Equal(25, ProvinceAccess.pa.GetTaxes(hq));
        Game.NoErrors();
    }

    [Fact]
    public void QueueBuildingsBuyCancelAndFinishThem()
    {
        int hq = NewCampaign();
        var province = gm.GetProvince(hq);
        ClickProvince(hq);
        Click(panel.queueButton);
        var queue = panel.queuePanel;
        AssetToEnqueue Asset(string name) => queue.assetsToEnqueue.First(a => a.asset == name);
        Assert.False(Asset("Quarry").thisButton.interactable); // no rocks here
        int farm = province.AssetCurrent("Farm"), barracks = province.AssetCurrent("Barracks"), food = ProvinceAccess.pa.GetFoodProduction(hq);
        foreach (string name in new[] { "Farm", "Barracks", "Market" })
            Click(Asset(name).thisButton);
        Assert.Equal("Farm", province.beingBuilt.name);
        Assert.Equal("2/5", queue.queueStatus.text);
        // The market leaves the queue; the farm is bought at once, for five times its cost.
        Click(queue.assetsInQueue[2].cancelBuildingButton, confirm: true);
        Assert.Equal(new[] { "Barracks" }, province.buildingQueue.Select(a => a.name));
        int gold = gm.Gold(), wood = gm.Wood();
        Click(queue.assetsInQueue[0].instantBuyButton);
        Assert.Equal(farm + 1, province.AssetCurrent("Farm"));
        Assert.True(ProvinceAccess.pa.GetFoodProduction(hq) > food);
        Assert.Equal(gold - 5 * province.AssetFromClass(TacticalMapManager.tmm.am.assets["Farm"], farm).goldCost, gm.Gold());
        Assert.True(gm.Wood() < wood);
        Assert.Equal("Barracks", province.beingBuilt.name);
        Assert.False(queue.assetsInQueue[0].instantBuyButton.interactable); // one a turn
        // The governor's build order: the military category moves down.
        Click(panel.governorBuildingOrdersButton);
        int military = ProvinceAccess.pa.PriorityQueue(hq).IndexOf(0);
        Click(military == 3 ? panel.prioritiesPanel.militaryPriorityUI.up : panel.prioritiesPanel.militaryPriorityUI.down);
        Assert.NotEqual(military, ProvinceAccess.pa.PriorityQueue(hq).IndexOf(0));
        // The barracks are paid by the province's production over the turns, and raise its attack.
        int attack = ProvinceAccess.pa.GetAttack(hq);
        for (int turn = 0; turn < 40 && province.AssetCurrent("Barracks") == barracks; turn++)
            EndTurns(1);
        Assert.Equal(barracks + 1, province.AssetCurrent("Barracks"));
        Assert.True(ProvinceAccess.pa.GetAttack(hq) > attack);
        Game.NoErrors();
    }

    [Fact]
    public void UpgradeTheSettlement()
    {
        // A hamlet next to the headquarters grows until it is full with food to spare.
        int hamlet = SecondProvince(NewCampaign());
        for (int turn = 0; turn < 80 && !ProvinceAccess.pa.CanUpgradeSettlement(hamlet); turn++)
            EndTurns(1);
        int type = ProvinceAccess.pa.GetSettlementType(hamlet), gold = gm.Gold(), maxPopulation = ProvinceAccess.pa.GetMaxPopulation(hamlet);
        ClickProvince(hamlet);
        Assert.True(panel.upgradeSettlement.gameObject.activeSelf);
        Click(panel.upgradeSettlement);
        Assert.True(gui.settlementUI.confirmUpgrade.interactable);
        Click(gui.settlementUI.confirmUpgrade);
        Assert.True(ProvinceAccess.pa.SettlementUnderConstruction(hamlet));
        Assert.True(gm.Gold() < gold);
        // Starvation takes the hamlet down a level during the build; the village paid for is built all the same,
        // and the settlement's panel, left open over the turns, shows it.
        TacticalMapManager.tmm.InitSettlement(hamlet, type - 1, false);
        for (int turn = 0; turn < 10 && ProvinceAccess.pa.SettlementUnderConstruction(hamlet); turn++)
            EndTurns(1);
        Assert.Equal(type + 1, ProvinceAccess.pa.GetSettlementType(hamlet));
        string settlement = TacticalMapManager.tmm.settlementsStats[type + 1].name;
        Assert.Equal("Upgrade to " + settlement, gui.settlementUI.settlementName.text);
        Assert.Equal(settlement, ProvinceAccess.pa.GetSettlementName(hamlet));
        Assert.Contains(gm.GetProvince(hamlet).modifiers.GetModifiers(0).Values, m => m.modifierText == settlement);
        Assert.True(ProvinceAccess.pa.GetMaxPopulation(hamlet) > maxPopulation);
        Game.NoErrors();
    }

    [Fact]
    public void AssignAndRemoveAGovernor()
    {
        int hq = NewCampaign();
        ClickProvince(hq);
        Click(panel.assignGovernor);
        Assert.True(gui.officersScrollUIOpen);
        var entry = gui.officersScrollUI.officersPreviews.First(p => p.isActive);
        var officer = gm.GetOfficer(entry.offId);
        Click(entry.thisButton, confirm: true);
        Assert.Same(officer, ProvinceAccess.pa.GetGovernor(hq));
        Assert.True(officer.isGovernor);
        Assert.True(panel.removeGovernor.gameObject.activeSelf);
        // His bonuses are modifiers of the province's statistics.
        Assert.True(GovernorModifiers(hq));
        Click(panel.removeGovernor, confirm: true);
        Assert.Null(ProvinceAccess.pa.GetGovernor(hq));
        Assert.False(officer.isGovernor);
        Assert.False(GovernorModifiers(hq));
        Game.NoErrors();
    }

    [Fact]
    public void GarrisonReinforceAndRecallTroops()
    {
        int hq = NewCampaign(), other = SecondProvince(hq);
        // A tenth of the men move from the army to the guards: attack down, authority up, locked for turns.
        ClickProvince(hq);
        int attack = ProvinceAccess.pa.GetAttack(hq), authority = ProvinceAccess.pa.GetAuthority(hq);
        panel.guardsSlider.value = 10;
        Click(panel.confirmGuardsButton, confirm: true);
        Assert.Equal(-10, ProvinceAccess.pa.MilitaryModifier(hq));
        Assert.Equal(attack - 10, ProvinceAccess.pa.GetAttack(hq));
        Assert.Equal(authority + 10, ProvinceAccess.pa.GetAuthority(hq));
        Assert.False(panel.guardsSlider.interactable);
        // Reinforce the other province: its panel's button, then a click on the source.
        ClickProvince(other);
        int otherAttack = ProvinceAccess.pa.GetAttack(other);
        Click(panel.sendTroopsButton);
        Assert.True(TacticalMouseManager.tmh.reinforcementsMarkerOn);
        ClickProvince(hq);
        Assert.True(gm.GetProvince(hq).hasTroopsOut);
        Assert.Single(gm.Actions().Values, a => a.sendingReinforcements && a.targetProvince == other);
        EndTurns(2);
        Assert.Empty(gm.Actions());
        Assert.True(gm.GetProvince(other).hasReinforcements);
        Assert.True(ProvinceAccess.pa.GetAttack(other) > otherAttack);
        // Called back, they leave the other province's attack as it was.
        ClickProvince(hq);
        Click(panel.recallTroops, confirm: true);
        Assert.False(gm.GetProvince(hq).hasTroopsOut);
        Assert.False(gm.GetProvince(other).hasReinforcements);
        Assert.Equal(otherAttack, ProvinceAccess.pa.GetAttack(other));
        Game.NoErrors();
    }

    [Fact]
    public void RelocateTheHeadquarters()
    {
        int hq = NewCampaign(), other = SecondProvince(hq);
        ClickProvince(other);
        // Refused, the move leaves the marker on the headquarters.
        Click(panel.relocateButton);
        Click(gui.dialogBox.cancel);
        Assert.True(TacticalMapManager.tmm.hqMarker.GetComponent<Animator>().GetBool("open"));
        Click(panel.relocateButton, confirm: true);
        Assert.False(ProvinceAccess.pa.HasHQ(hq));
        Assert.Single(gm.Actions().Values, a => a.movingHQ);
        EndTurns(2);
        Assert.Equal(other, gm.GetHQProvince());
        Assert.True(ProvinceAccess.pa.HasHQ(other));
        Assert.Equal(other.ToString(), TacticalMapManager.tmm.hqMarker.transform.parent.name);
        Game.NoErrors();
    }

    [Fact]
    public void EnterTheProvinceAndComeBack()
    {
        int hq = NewCampaign();
        ClickProvince(hq);
        Click(panel.enterButton);
        Assert.True(Player.WaitForScene("ProvinceHQ"));
        Player.Frames(10);
        var view = (ProvinceGUIManager)UnityEngine.Object.FindObjectOfType(typeof(ProvinceGUIManager));
        Assert.Equal(ProvinceAccess.pa.GetName(hq), view.provinceName.text);
        Assert.Equal(ProvinceAccess.pa.GetAttack(hq) + "%", view.attack.text);
        Click(view.leaveProvinceButton);
        Assert.True(Player.WaitForScene("03_MainMap"));
        Player.Frames(60);
        Assert.Equal(hq, gm.GetHQProvince());
        ClickProvince(hq);
        Assert.True(gui.provincePanelOpen);
        Game.NoErrors();
    }

    [Fact]
    public void TradeAtTheMarketplace()
    {
        int hq = NewCampaign();
        Assert.False(gui.marketplaceButton.interactable);
        // A market, bought at once.
        ClickProvince(hq);
        Click(panel.queueButton);
        Click(panel.queuePanel.assetsToEnqueue.First(a => a.asset == "Market").thisButton);
        Click(panel.queuePanel.assetsInQueue[0].instantBuyButton);
        Assert.True(gui.marketplaceButton.interactable);
        Click(gui.marketplaceButton);
        var market = gui.marketplacePanelUI;
        float ratio = market.CalculateRatio();
        int gold = gm.Gold(), stone = gm.Stone(), wood = gm.Wood();
        Click(market.buy_stone_100);
        Assert.Equal(stone + 100, gm.Stone());
        Assert.Equal(gold - Mathf.CeilToInt(100 * ratio), gm.Gold());
        Click(market.sell_wood_100);
        Assert.Equal(wood - 100, gm.Wood());
        Assert.Equal(gold - Mathf.CeilToInt(100 * ratio) + Mathf.CeilToInt(100 / ratio), gm.Gold());
        Game.NoErrors();
    }

    [Fact]
    public void ListObjectivesOngoingActionsAndNews()
    {
        int hq = NewCampaign(), other = SecondProvince(hq);
        // The first chapter's tasks: the two provinces held are ticked, the others not.
        Click(gui.objectivesButton);
        var tasks = gui.objectivesPanel.entries;
        Assert.True(tasks[0].tick.activeSelf && tasks[8].tick.activeSelf);
        Assert.False(tasks[2].tick.activeSelf);
        gui.objectivesPanel.ClosePanel();
        // Moving the headquarters is listed, then aborted from the list.
        ClickProvince(other);
        Click(panel.relocateButton, confirm: true);
        var listed = gui.ongoingUI.actions.Where(a => a.isActive).ToList();
        Assert.Single(listed);
        Assert.True(listed[0].thisAction.movingHQ);
        Click(listed[0].abortAction, confirm: true);
        Assert.Empty(gm.Actions());
        Assert.Equal(hq, gm.GetHQProvince());
        Assert.True(ProvinceAccess.pa.HasHQ(hq));
        // The turn's news, each in its category, which can be hidden.
        for (int turn = 0; turn < 20 && gm.GetNews().Count == 0; turn++)
            EndTurns(1);
        Assert.NotEmpty(gm.GetNews());
        Click(gui.newsButton);
        var news = gui.newsUI;
        Assert.Equal(gm.GetNews().Count, news.newsElements.Count(e => e.isActive));
        int category = gm.GetNews()[0].Key;
        news.ToggleCategory(category);
        Assert.Equal(gm.GetNews().Count(n => n.Key != category), news.newsElements.Count(e => e.isActive));
        Game.NoErrors();
    }

    [Theory]
    [InlineData("ReturnToMainMenu")]
    [InlineData("ExitGame")]
    public void LeavingTheMapSavesFirst(string leave)
    {
        int hq = NewCampaign();
        EndTurns(1);
        ClickProvince(hq);
        Click(panel.queueButton);
        Click(panel.queuePanel.assetsToEnqueue.First(a => a.asset == "Farm").thisButton);
        string save = SaveLoadManager._slm.selectedSlot.saveName + ".eir";
        Player.Call("TacticalMapManager." + leave);
        Assert.True(leave == "ExitGame" ? EngineHost.QuitRequested : Player.WaitForScene("01_MainMenu"));
        using (var reader = ES3Reader.Create(save, new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER")))
        {
            var saved = reader.Read<GameData>("GameData");
            Assert.Equal(1, saved.currentTurn);
            Assert.Equal("Farm", saved.provinces[hq].beingBuilt.name);
        }
        Game.NoErrors();
    }

    [Fact]
    public void AssetsOfATownStopAtTheThirdTier()
    {
        // The sandbox on this seed starts in a Town.
        Program.Main(new[] { "--data", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N")), "--seed", "3", "--frames", "1" });
        Player.Run(new[] { "scene 01_MainMenu", "wait 1", "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewSandboxMode",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3", "click cancel" });
        int hq = gm.GetHQProvince();
        Assert.Equal("Town", ProvinceAccess.pa.GetSettlementName(hq));
        ClickProvince(hq);
        Click(panel.queueButton);
        Assert.All(panel.queuePanel.assetsToEnqueue, a => Assert.InRange(a.maxTier, 0, 3));
        var farm = panel.queuePanel.assetsToEnqueue.First(a => a.asset == "Farm");
        for (int i = 0; i < 5 && farm.thisButton.interactable; i++)
            Click(farm.thisButton);
        Assert.Equal("3/3", farm.tierText.text);
        Game.NoErrors();
    }

    /// <summary>
    /// A province's modifiers take back what they added: a recovering one, -7 on espionage taking back 3 a turn, gives back the 1
    /// left of it on its last turn; a rebel event's happiness, which stays out of the totals, takes nothing back as it ends.
    /// </summary>
    [Fact]
    public void ModifiersTakeBackWhatTheyAdded()
    {
        int hq = NewCampaign();
        var province = gm.GetProvince(hq);
        var (espionage, happiness) = (province.espionageModifier, province.happinessModifier);
        province.AddModifier(hq, 6, 2, 0, -7, "Scouting failed", 0, 3);
        EndTurns(3);
        Assert.Equal(espionage, province.espionageModifier);
        province.AddModifier(hq, 9, 0, 0, 10, "Riots", 1);
        province.RemoveModifier(9, 0, 0);
        Assert.Equal(happiness, province.happinessModifier);
        Game.NoErrors();
    }

    /// <summary>A new campaign on normal difficulty; returns the headquarters' province.</summary>
    static int NewCampaign()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3" });
        return gm.GetHQProvince();
    }

    /// <summary>A click on the province on the map.</summary>
    static void ClickProvince(int province)
    {
        Player.Click(GameObject.Find("Map3D").transform.Find(province.ToString()).gameObject);
        Player.Frames(2);
    }

    static void Click(Button button, bool confirm = false)
    {
        button.onClick.Invoke();
        Player.Frames(2);
        if (confirm)
            Click(gui.dialogBox.confirm);
    }

    static void EndTurns(int turns)
    {
        for (int i = 0; i < turns; i++)
        {
            Click(gui.nextTurn);
            Player.Frames(100);
        }
    }

    /// <summary>A neighbour of the headquarters becomes the player's, as a won battle makes it.</summary>
    static int SecondProvince(int hq)
    {
        int other = ProvinceAccess.pa.GetNeighbors(hq)[0];
        gm.AddPlayerProvince(other);
        ProvinceAccess.pa.SetOwner(other, 1);
        return other;
    }

    static bool GovernorModifiers(int province) =>
        Enumerable.Range(0, 13).Any(stat => gm.GetProvince(province).modifiers.GetModifiers(stat)?.Values.Any(m => m.modifierText == "Governor") == true);

    static string[] Rows(StatDetailsPanelUI details) => details.modifiers.Where(m => m.uiElement.gameObject.activeSelf).Select(m => m.cause.text).ToArray();
}
