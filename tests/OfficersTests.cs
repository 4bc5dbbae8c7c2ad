using System.Linq;
using Xunit;

/// <summary>The campaign's officers, their battle board and the hero, played through their panels on the map.</summary>
public class OfficersTests
{
    static TacticalGUIManager Gui => TacticalGUIManager.tgm;

    /// <summary>A click on the button, then yes in the dialog box it opens.</summary>
    static void Confirm(UnityEngine.UI.Button button)
    {
        button.onClick.Invoke();
        Assert.True(Gui.dialogBox.isOpen);
        Gui.dialogBox.confirm.onClick.Invoke();
        Player.Frames(10);
    }

    [Fact]
    public void CandidatesAreHiredListedBribedInvestigatedFiredAndExecuted()
    {
        ResearchTests.NewCampaign(1);
        var gm = GameDataManager._gm;
        for (int turn = 0; turn < 12 && gm.turnOfficer == null; turn++)
        {
            Gui.NextTurn();
            Player.Frames(100);
        }
        var candidate = gm.turnOfficer;
        Assert.True(Gui.newOfficerButton.interactable);
        Gui.dialogBox.confirm.onClick.Invoke();
        Assert.Same(candidate, Gui.officerUI.officer);
        // Gold enough to hire him and bribe him later.
        gm.Gold(candidate.hiringCost * 2);
        int gold = gm.Gold();
        Confirm(Gui.officerUI.hireButton);
        Assert.Equal(gold - candidate.hiringCost, gm.Gold());
        Assert.Contains(candidate.ID, gm.GetPlayerOfficers());
        Assert.Null(gm.turnOfficer);
        // The officers' list shows each of them; a click on one opens his card.
        Gui.officersButton.onClick.Invoke();
        Player.Frames(10);
        var list = Gui.officersScrollUI;
        Assert.Equal(gm.GetPlayerOfficers(), list.officersPreviews.Where(p => p.isActive).Select(p => p.offId));
        var entry = list.officersPreviews[list.IDsToIndices[candidate.ID]];
        entry.thisButton.onClick.Invoke();
        Assert.Same(candidate, Gui.officerUI.officer);
        // The investigation's result comes at the next turn, with the espionage news.
        Confirm(Gui.officerUI.investigateButton);
        Assert.True(candidate.underInvestigation);
        int loyalty = candidate.loyalty;
        Gui.NextTurn();
        Player.Frames(100);
        var report = MainMapData._dataStorage.espionageNews.Single(n => n.officer == candidate);
        Assert.False(candidate.underInvestigation);
        Assert.True(report.investigationSuccess ? candidate.loyaltyRevealed : candidate.loyalty == loyalty - report.loyaltyDecrease);
        // An execution frightens the others into loyalty for a few turns; a bribe buys more.
        var executed = gm.GetOfficer(gm.GetPlayerOfficers().Last(id => id != candidate.ID));
        loyalty = candidate.GetLoyalty();
        var hero = gm.Heimer();
        int Relations() => new[] { hero.relationsWithFolks, hero.relationsWithArmy, hero.relationsWithChurch, hero.relationsWithCrown }[
            System.Array.IndexOf(new[] { "People", "Army", "Church", "Crown" }, executed.faction)];
        int relations = Relations();
        list.officersPreviews[list.IDsToIndices[executed.ID]].thisButton.onClick.Invoke();
        Confirm(Gui.officerUI.executeButton);
        Assert.DoesNotContain(executed.ID, gm.GetPlayerOfficers());
        // His faction's relations fall by what the report tells ("Relations with the Church: -7.").
        string lost = Gui.consequencesUI.mainText.text.Split(": -").Last().TrimEnd('.');
        Assert.Equal(System.Math.Max(0, relations - int.Parse(lost)), Relations());
        Assert.Equal(System.Math.Min(100, loyalty + candidate.loyaltyFromFear.Key), candidate.GetLoyalty());
        entry.thisButton.onClick.Invoke();
        loyalty = candidate.GetLoyalty();
        gold = gm.Gold();
        Confirm(Gui.officerUI.bribeButton);
        Assert.Equal(gold - candidate.GetBribe(), gm.Gold());
        Assert.Equal(System.Math.Min(100, loyalty + 25), candidate.GetLoyalty());
        Confirm(Gui.officerUI.fireButton);
        Assert.DoesNotContain(candidate.ID, gm.GetPlayerOfficers());
        Assert.Null(gm.GetOfficer(candidate.ID));
        Assert.False(entry.isActive);
        Game.NoErrors();
    }

    [Fact]
    public void TheBoardSeatsUpToThreeOfficersWhoseBonusesReachTheBattle()
    {
        ResearchTests.NewCampaign(0);
        var gm = GameDataManager._gm;
        var board = Gui.boardUI;
        var list = Gui.officersScrollUI;
        var officers = gm.GetPlayerOfficers().Select(gm.GetOfficer).ToArray();
        Assert.Equal(3, officers.Length);
        Player.Run(new[] { "click boardButton" });
        // A seat, then an officer of the list in board mode (the list's n-th entry), seats him.
        void Seat(int seat, Officer officer)
        {
            Player.Run(new[] { "click seats_" + seat, "wait 9" });
            Player.Run(new[] { "click OfficersScroll/thisButton@" + (list.IDsToIndices[officer.ID] + 1) });
        }
        Seat(0, officers[0]);
        Seat(1, officers[1]);
        // The second seat's officer is swapped for the third, then takes the last seat.
        Seat(1, officers[2]);
        Assert.False(officers[1].isBoard);
        var data = gm.GetBoardData();
        Assert.Equal(officers[0].damageModifier + officers[2].damageModifier, data.damageModifier);
        Seat(2, officers[1]);
        Assert.Equal(new[] { officers[0].ID, officers[2].ID, officers[1].ID }, gm.GetBoardOfficers());
        Assert.Equal(officers.Sum(o => o.damageModifier), data.damageModifier);
        Assert.Equal(officers.Sum(o => o.moralModifier), data.moraleModifier);
        int damage = BoardManager._bm.GetTotalDamage();
        Assert.Equal(damage > 0 ? "+" + damage + "%" : damage < 0 ? damage + "%" : "-", board.damage.text);
        Assert.Contains("[show] damage: " + board.damage.text, Game.Printed("show OfficersBoardManagerUI"));
        // The battle's modifiers and its panel show the board.
        BattleModifiersManager._bmm.UpdateBattleModifiers();
        Assert.Equal(damage / 100f + MainCharacterManager._mcm.TcDamageMod() / 100f, BattleModifiersManager._bmm.totalDamage, 4);
        Gui.fullBattlePanelUI.SetBoard();
        Assert.Equal(board.damage.text, Gui.fullBattlePanelUI.boardDamage.text);
        Assert.All(Gui.fullBattlePanelUI.boardPortraits, portrait => Assert.True(portrait.gameObject.activeSelf));
        // A seated officer fired from his card leaves the board with his bonuses; the board opens again without him.
        board.ClosePanel();
        Gui.officersButton.onClick.Invoke();
        Player.Frames(10);
        list.officersPreviews[list.IDsToIndices[officers[0].ID]].thisButton.onClick.Invoke();
        Confirm(Gui.officerUI.fireButton);
        Assert.Equal(officers[1].damageModifier + officers[2].damageModifier, data.damageModifier);
        Gui.boardButton.onClick.Invoke();
        Assert.False(board.seatOfficers[0].gameObject.activeSelf);
        Game.NoErrors();
    }

    [Fact]
    public void HeroSkillPointsRaiseTheSkillsAndRanksUnlockPowers()
    {
        ResearchTests.NewCampaign(1);
        var heimer = GameDataManager._gm.Heimer();
        var hero = MainCharacterManager._mcm;
        // Experience as hirings and investigations give it: two ranks, the second unlocking the first power, three points each.
        hero.AddExperience(2);
        hero.AddExperience(19);
        Assert.Equal(2, heimer.rank);
        Assert.True(hero.HasDoubleShifts() && !hero.HasShouting());
        Gui.heimerPanel.onClick.Invoke();
        var panel = Gui.heimerUI;
        Assert.Equal(UnityEngine.Color.white, panel.ab1.color);
        Assert.NotEqual(UnityEngine.Color.white, panel.ab2.color);
        Assert.Equal("6/6", panel.pointsToDistribute.text);
        int leadership = hero.GetLeadership(), tactics = hero.GetTactics();
        panel.plusTactics.onClick.Invoke();
        panel.minusTactics.onClick.Invoke();
        for (int i = 0; i < 6; i++)
            panel.plusLeadership.onClick.Invoke();
        Assert.Equal(leadership, hero.GetLeadership());
        Assert.Equal(leadership + 6 + "%", panel.leadership.text);
        Assert.True(panel.confirmLevelUp.gameObject.activeSelf);
        panel.confirmLevelUp.onClick.Invoke();
        Assert.Equal(leadership + 6, hero.GetLeadership());
        Assert.Equal(tactics, hero.GetTactics());
        Assert.False(heimer.levelUp);
        // Leadership's bonuses follow it: the officers' limit among them.
        Assert.Equal((leadership + 6) / 10, hero.LdAuthorityMod());
        Assert.Equal(14, hero.LdMaxOfficers());
        panel.diplomacyButton.onClick.Invoke();
        Assert.Equal(heimer.relationsWithArmy + "%", panel.relationsWithArmy.text);
        Assert.Equal(heimer.relationsWithKrovan + "%", panel.relationsWithKrovan.text);
        Game.NoErrors();
    }
}
