using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The campaign map's province events: espionage and prevention, rebellion and riots, random events, tributes.</summary>
public class EventsTests
{
    /// <summary>A new sandbox game on the first slot with the difficulty and the challenges chosen in the picker's options.</summary>
    static void NewSandbox(int difficulty, bool riots, bool tributes)
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0",
            "call MainMenuManager.NewSandboxMode", "call CampaignDifficultyPicker.ClickToStartGame " + difficulty,
            "set optionalRiots " + (riots ? "on" : "off"), "set optionalTributes " + (tributes ? "on" : "off"), "click startButton", "scene 03_MainMap", "seconds 3" });
        Assert.Equal("03_MainMap", SceneManager.GetActiveScene().name);
    }

    /// <summary>Ends turns (the button, then the turn's frames) until the condition holds; false when the bound runs out.</summary>
    static bool TurnsUntil(Func<bool> condition, int bound = 60)
    {
        for (int turn = 0; turn < bound && !condition(); turn++)
        {
            Assert.True(TacticalGUIManager.tgm.nextTurn.interactable);
            TacticalGUIManager.tgm.nextTurn.onClick.Invoke();
            Player.Frames(100);
        }
        return condition();
    }

    [Fact]
    public void TributesBlockTheTurnArePaidOrRefusedAndTheFifthRefusalEndsTheGame()
    {
        // On Novice the first tribute, 30 turns on, is within the player's means.
        NewSandbox(0, false, true);
        var gm = GameDataManager._gm;
        var tributes = TacticalGUIManager.tgm.tributeUI;
        int hq = gm.GetHQProvince();
        Assert.True(gm.TributeActive());
        Assert.True(TurnsUntil(() => tributes.tributePanel.activeSelf));
        Assert.True(gm.TurnBlockedByTribute() && tributes.paymentMode);
        Player.Frames(100);
        Assert.False(TacticalGUIManager.tgm.nextTurn.interactable);
        int[] due = TributesManager._manager.Tribute(gm.TributeIndex(), 0);
        // The crown's modifier to the authority of the player's provinces.
        Func<int> crown = () => gm.GetProvince(hq).modifiers.GetModifiers(7)["6_25051982"].modifier;
        int gold = gm.Gold(), score = CampaignScoreManager._csm.Score(), authority = gm.GetProvince(hq).authorityModifier;
        Player.Click(tributes.payTribute.gameObject);
        Assert.Equal(gold - due[0], gm.Gold());
        Assert.Equal(authority + 5, gm.GetProvince(hq).authorityModifier);
        Assert.Equal(5, crown());
        Assert.True(CampaignScoreManager._csm.Score() > score);
        Assert.False(gm.TurnBlockedByTribute());
        for (int refusals = 1; refusals <= 5; refusals++)
        {
            tributes.ClosePanel();
            Assert.True(TurnsUntil(() => tributes.tributePanel.activeSelf && tributes.paymentMode, 31));
            score = CampaignScoreManager._csm.Score();
            Player.Click(tributes.dontPayTribute.gameObject);
            Assert.Equal(refusals, gm.FailedPayments());
            Assert.Equal(-5, crown());
            Assert.True(CampaignScoreManager._csm.Score() < score || score == 0);
        }
        Assert.True(SaveLoadManager._slm.selectedSlot.gameFailed);
        Assert.True(TacticalGUIManager.tgm.dialogBox.isOpen);
        TacticalGUIManager.tgm.dialogBox.confirm.onClick.Invoke();
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Game.NoErrors();
    }

    /// <summary>A spreading event whose only player province is already hit has nowhere to go, and stays there.</summary>
    [Fact]
    public void ASpreadingEventMovesOnlyToThePlayersProvinces()
    {
        NewSandbox(1, false, false);
        var gm = GameDataManager._gm;
        var plague = TacticalMapManager.tmm.negativeRandomEvents.First(e => e.expansionMethod == 1 && e.special == -1);
        TacticalMapManager.tmm.rem.InitLocalRandomEvent(plague);
        var ev = gm.Events(false).Values.Single(e => e.name == plague.name);
        Assert.Single(gm.PlayerProvinces());
        TacticalMapManager.tmm.rem.CheckLocalEvents();
        Assert.Contains(ev.currentProvince, gm.PlayerProvinces());
        Assert.Contains(ev.ID, gm.GetProvince(ev.currentProvince).activeRandomEvents);
        Assert.All(gm.NonPlayerProvinces(), p => Assert.DoesNotContain(ev.ID, gm.GetProvince(p).activeRandomEvents));
        Game.NoErrors();
    }

    [Fact]
    public void RandomEventsApplyTheirModifiersForTheirTurns()
    {
        NewSandbox(1, false, false);
        var gm = GameDataManager._gm;
        Func<RandomEvent> current = () => gm.Events(true).Values.Concat(gm.Events(false).Values).FirstOrDefault();
        Assert.True(TurnsUntil(() => current() != null, 100));
        var ev = current();
        var panel = TacticalGUIManager.tgm.randomEventGUI;
        Assert.True(panel.gameObject.activeSelf);
        Assert.Equal(ev.name, panel.eventName.text);
        Assert.Contains(gm.GetNews(), news => news.Key == 5 && news.Value.ranEv?.name == ev.name);
        // A global event changes the commander's stats; a local one puts its modifiers on the provinces it hits.
        Func<int, bool> applied = province => gm.GetProvince(province).activeRandomEvents.Contains(ev.ID)
            && (ev.effects.All(effect => effect.effectName == "population" || effect.effectName == "destruction")
                || Enumerable.Range(0, 13).Any(stat => gm.GetProvince(province).modifiers.GetModifiers(stat)?.ContainsKey("1_" + ev.ID) == true));
        if (ev.global)
            Assert.NotEqual(0, gm.LuckModifierRE());
        else
            Assert.All(ev.provincesAffected, province => Assert.True(applied(province)));
        var affected = ev.provincesAffected.ToList();
        // The events bar's button shows the event again.
        panel.closePanel.onClick.Invoke();
        Assert.False(panel.gameObject.activeSelf);
        TacticalGUIManager.tgm.eventsBar.activeEvents.Single(button => button.gameObject.activeSelf).thisButton.onClick.Invoke();
        Assert.True(panel.gameObject.activeSelf);
        panel.closePanel.onClick.Invoke();
        Assert.True(TurnsUntil(() => !gm.Events(ev.global).ContainsKey(ev.ID), 10));
        Assert.Equal(0, gm.LuckModifierRE());
        Assert.DoesNotContain(affected, province => applied(province));
        Game.NoErrors();
    }

    [Theory]
    [InlineData(0, "empathy")]
    [InlineData(1, "leadership")]
    public void EspionageReportsADetectedEventAndItsPreventionStopsIt(int approach, string skill)
    {
        Steamworks.SteamBackend.Reset();
        NewSandbox(1, false, false);
        var gm = GameDataManager._gm;
        int hq = gm.GetHQProvince();
        // An unruly province whose hero has full empathy and leadership: the rebels strike often and the prevention cannot fail.
        ProvinceAccess.pa.AddToRebelliousActivity(hq, 60);
        MainCharacterManager._mcm.AddToEmpathy(100);
        MainCharacterManager._mcm.AddToLeadership(100);
        Assert.True(TurnsUntil(() => gm.GetDetectedEvents().ContainsKey(hq)));
        int eventID = gm.GetDetectedEvents()[hq].Key, kind = gm.GetProvince(hq).rebelliousEvents[eventID].rebEvent.eventID;
        var espionage = TacticalGUIManager.tgm.espionageUI;
        TacticalGUIManager.tgm.turgButton.onClick.Invoke();
        var row = espionage.newsElements[0];
        Assert.True(row.gameObject.activeSelf && row.hasAction);
        Assert.Contains(ProvinceAccess.pa.GetName(hq), row.newsText.text);
        row.actionButton.onClick.Invoke();
        espionage.actionButton.onClick.Invoke();
        var prevention = TacticalGUIManager.tgm.evPrevUI;
        Assert.True(prevention.panel.activeSelf);
        Assert.True(gm.GetProvince(hq).rebelliousEvents[eventID].rebEvent.atteptingPrevention);
        (approach == 0 ? prevention.approach_00_button : prevention.approach_01_button).onClick.Invoke();
        Assert.False(prevention.panel.activeSelf);
        Assert.Equal(skill, gm.GetEventsPrevention()[hq].Key);
        Assert.False(gm.GetDetectedEvents().ContainsKey(hq));
        espionage.closeButton.onClick.Invoke();
        TacticalGUIManager.tgm.nextTurn.onClick.Invoke();
        Player.Frames(100);
        // The next report tells of the prevention.
        TacticalGUIManager.tgm.turgButton.onClick.Invoke();
        Assert.Contains(espionage.newsElements, news => news.gameObject.activeSelf && !news.hasAction && news.newsText.text.Contains(ProvinceAccess.pa.GetName(hq)));
        Assert.False(gm.GetProvince(hq).rebelliousEvents.ContainsKey(eventID));
        // Its kind may strike again: it counts as happening only while an event of that kind is under way.
        Assert.Equal(gm.GetProvince(hq).rebelliousEvents.Values.Any(e => e.rebEvent.eventID == kind), gm.GetProvince(hq).eventsHappening.Contains(kind));
        Assert.Contains(MainMapData._dataStorage.espionageNews, news => news.province == hq && news.completed && news.success);
        Assert.True(Steamworks.SteamBackend.Achievements.GetValueOrDefault("A_38"));
        Game.NoErrors();
    }

    [Fact]
    public void RebellionFiresEventsIsQuelledAndTheRiotTimerStartsARiot()
    {
        NewSandbox(0, true, false);
        var gm = GameDataManager._gm;
        var pa = ProvinceAccess.pa;
        var gui = TacticalGUIManager.tgm;
        var quell = gui.quellRebellionUI;
        int hq = gm.GetHQProvince();
        // An approach is chosen in the province panel's quelling panel, then confirmed; the province waits 8 turns for the next.
        Action<UnityEngine.UI.Button> approach = button =>
        {
            gui.provinceGUI.OpenPanel(hq);
            gui.provinceGUI.quellRebellionButton.onClick.Invoke();
            Assert.True(quell.panel.activeSelf && !quell.blockedTransform.activeSelf && button.interactable);
            button.onClick.Invoke();
            gui.dialogBox.confirm.onClick.Invoke();
            Assert.Equal(8, pa.TurnsToQuell(hq));
        };
        // The soft approach costs 200 gold: won, the province is happier; lost, its rebels grow.
        int gold = gm.Gold(), happiness = pa.GetHappiness(hq), activity = pa.GetRebelliousActivity(hq);
        approach(quell.approach_00_button);
        Assert.Equal(gold - 200, gm.Gold());
        Assert.True(pa.GetHappiness(hq) > happiness || pa.GetRebelliousActivity(hq) > activity);
        quell.ClosePanel();
        // A province in revolt: its rebels strike with events that put their effects on it for their turns.
        pa.AddToRebelliousActivity(hq, 100);
        Func<RebelliousEvent> active = () => gm.GetProvince(hq).rebelliousEvents.Values.Select(e => e.rebEvent).FirstOrDefault(e => e.activated);
        Assert.True(TurnsUntil(() => active() != null, 8));
        var ev = active();
        Assert.Contains(gm.GetNews(), news => news.Key == 1 && news.Value.rebEv == ev);
        Assert.Contains(Enumerable.Range(0, 13), stat => gm.GetProvince(hq).modifiers.GetModifiers(stat)?.ContainsKey("0_" + ev.ID) == true);
        gui.provinceGUI.OpenPanel(hq);
        gui.provinceGUI.events.First(button => button.gameObject.activeSelf && button.rebEv == ev).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        Assert.Equal(ev.name, gui.eventGUI.eventName.text);
        gui.eventGUI.ClosePanel();
        Assert.True(TurnsUntil(() => !pa.WasQuelled(hq), 8));
        // The intermediate approach always makes the province less happy.
        happiness = pa.GetHappiness(hq);
        approach(quell.approach_01_button);
        Assert.True(pa.GetHappiness(hq) < happiness);
        quell.ClosePanel();
        // The riot timer counts each turn up to a riot in one of the player's provinces, which blocks the turn, then starts again.
        Assert.Equal(gm.GetCurrentTurn(), gm.TurnsToRiot());
        Assert.True(TurnsUntil(() => gm.Actions().Values.Any(action => action.isRiot), 40));
        var riot = gm.Actions().Values.Single(action => action.isRiot);
        Assert.Equal(0, gm.TurnsToRiot());
        Assert.True(pa.IsBurning(riot.targetProvince));
        Assert.Contains(gm.GetNews(), news => news.Key == 3 && news.Value.province == riot.targetProvince);
        Player.Frames(100);
        Assert.False(gui.nextTurn.interactable);
        // Each kind of event counts as happening in the province only while one is under way.
        Assert.All(gm.GetProvince(hq).eventsHappening, kind => Assert.Contains(gm.GetProvince(hq).rebelliousEvents.Values, e => e.rebEvent.eventID == kind));
        // The hard approach, for a province still in revolt: a battle against it.
        pa.AddToRebelliousActivity(hq, 75);
        approach(quell.approach_02_button);
        var raid = gm.Actions().Values.Single(action => action.voluntary && action.targetProvince == hq);
        gui.ongoingUI.actions.Single(element => element.isActive && element.thisAction == raid).resolveButton.onClick.Invoke();
        Assert.True(gm.CurrentBattle().voluntary);
        Assert.Equal(hq, gm.CurrentBattle().defendingProvince);
        gui.fullBattlePanelUI.declareAttack.onClick.Invoke();
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Game.NoErrors();
    }

    /// <summary>A riot given up: the province goes to the rebels.</summary>
    [Fact]
    public void SurrenderingARiotGivesTheProvinceToTheRebels()
    {
        NewSandbox(0, true, false);
        var gm = GameDataManager._gm;
        var gui = TacticalGUIManager.tgm;
        Assert.True(TurnsUntil(() => gm.Actions().Values.Any(action => action.isRiot), 40));
        var riot = gm.Actions().Values.Single(action => action.isRiot);
        Player.Frames(100);
        gui.ongoingUI.actions.Single(element => element.isActive && element.thisAction == riot).resolveButton.onClick.Invoke();
        gui.fullBattlePanelUI.declareSurrender.onClick.Invoke();
        gui.dialogBox.confirm.onClick.Invoke();
        Assert.False(gm.IsPlayerProvince(riot.targetProvince));
        Assert.Equal(0, ProvinceAccess.pa.GetOwner(riot.targetProvince));
        Game.NoErrors();
    }

    /// <summary>The soft approach, tried each time the province may be quelled again until it is won: the map shows the 200 gold it takes.</summary>
    [Fact]
    public void AWonSoftApproachShowsTheGoldItTakes()
    {
        NewSandbox(0, false, false);
        var gm = GameDataManager._gm;
        var gui = TacticalGUIManager.tgm;
        var quell = gui.quellRebellionUI;
        int hq = gm.GetHQProvince();
        bool won = false;
        for (int tries = 0; tries < 20 && !won; tries++)
        {
            Assert.True(TurnsUntil(() => !ProvinceAccess.pa.WasQuelled(hq), 8));
            int gold = gm.Gold();
            gui.provinceGUI.OpenPanel(hq);
            gui.provinceGUI.quellRebellionButton.onClick.Invoke();
            quell.approach_00_button.onClick.Invoke();
            gui.dialogBox.confirm.onClick.Invoke();
            Assert.Equal((gold - 200).ToString(), gui.gold.text);
            won = quell.consequencesPanel.successImage.activeSelf;
            quell.ClosePanel();
        }
        Assert.True(won);
        Game.NoErrors();
    }
}
