using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The campaign map's scouting, attacks, battle results, Krovan attacks, story, tutorials and score.</summary>
public class AttackTests
{
    /// <summary>A new campaign, or a sandbox game (its tutorial offer declined), on the first slot.</summary>
    static GameDataManager Campaign(bool sandbox = false, int difficulty = 1, string options = "")
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0",
            sandbox ? "call MainMenuManager.NewSandboxMode" : "call MainMenuManager.NewCampaign",
            (options == "" ? "call CampaignDifficultyPicker.StartGame " : "call CampaignDifficultyPicker.ClickToStartGame ") + difficulty });
        Player.Run(options.Split(','));
        Player.Run(new[] { "scene 03_MainMap", "seconds 3" });
        Assert.Equal("03_MainMap", SceneManager.GetActiveScene().name);
        if (sandbox)
            TacticalGUIManager.tgm.dialogBox.cancel.onClick.Invoke();
        return GameDataManager._gm;
    }

    /// <summary>Plays the open dialogue to its end, picking the first option of each choice.</summary>
    static void Talk()
    {
        var dialogue = DialogueUIManager._manager;
        for (int i = 0; i < 30 && dialogue.isDialogOpen; i++)
        {
            if (dialogue.multipleChoice)
                (dialogue.rightOpt1.gameObject.activeSelf ? dialogue.rightOpt1 : dialogue.leftOpt1).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            else
                Player.Run(new[] { "key Return" });
            Player.Frames(30);
        }
        Assert.False(dialogue.isDialogOpen);
    }

    static GameObject Province(int id) => GameObject.Find("Map3D").transform.Find(id.ToString()).gameObject;

    /// <summary>Picks the source province of a marker: the pointer enters it, then clicks it.</summary>
    static void PickSource(int province)
    {
        Player.Run(new[] { "click Map3D/" + province });
    }

    /// <summary>The game data in the slot's save file.</summary>
    static GameData Saved()
    {
        using (var reader = ES3Reader.Create(SaveLoadManager._slm.selectedSlot.saveName + ".eir", new ES3Settings(ES3.EncryptionType.AES, "ENCRYPTION_PASSWORD_PLACEHOLDER")))
            return reader.Read<GameData>("GameData");
    }

    /// <summary>A campaign's score change: the tributes' challenge adds 15% (the normal difficulty adds nothing).</summary>
    static int Points(int points) => GameDataManager._gm.hasTributes ? Mathf.CeilToInt(points * 1.15f) : points;

    static void EndTurn()
    {
        Assert.True(TacticalGUIManager.tgm.nextTurn.interactable);
        TacticalGUIManager.tgm.nextTurn.onClick.Invoke();
        Player.Frames(100);
    }

    [Fact]
    public void ScoutingRevealsTheProvince()
    {
        var gm = Campaign();
        int hq = gm.GetHQProvince();
        int target = ProvinceAccess.pa.GetNeighbors(hq).First(p => !gm.IsPlayerProvince(p));
        Player.Click(Province(target));
        Player.Frames(1);
        var panel = TacticalGUIManager.tgm.provincePanelUI;
        Assert.True(panel.gameObject.activeSelf);
        var report = TacticalGUIManager.tgm.scoutUI;
        panel.info.onClick.Invoke();
        Assert.Equal("?", report.defense.text);
        report.closeButton.onClick.Invoke();
        panel.scout.onClick.Invoke();
        Assert.True(TacticalMouseManager.tmh.scoutMarkerOn);
        int gold = gm.Gold();
        PickSource(hq);
        Assert.True(TacticalGUIManager.tgm.declareAttackOpen);
        TacticalGUIManager.tgm.dap.attackButton.onClick.Invoke();
        Assert.True(gm.Gold() < gold);
        Assert.True(gm.GetProvince(hq).scouting);
        for (int i = 0; i < 10 && gm.GetReadyActions().Count == 0; i++)
            EndTurn();
        Assert.Equal(2, gm.GetProvince(target).scoutingResults.scoutedStatus);
        // The settlements' lights shine by night in the provinces the player sees, the scouted one too, and only there.
        Assert.All(TacticalMapManager.tmm.settlementsLights, lights => Assert.All(lights.Value,
            light => Assert.Equal(!gm.IsDay() && ProvinceAccess.pa.IsExposed(lights.Key), light.pointLight.gameObject.activeSelf)));
        TacticalGUIManager.tgm.ongoingUI.actions.First(a => a.isActive && a.thisAction.type == 0).resolveButton.onClick.Invoke();
        Assert.Equal(ProvinceAccess.pa.GetDefense(target) + "%", report.defense.text);
        Assert.Equal("100%", report.effect.text);
        Game.NoErrors();
    }

    /// <summary>Sends the hq's troops against a neighbour and ends turns until they arrive; the battle panel is open.</summary>
    static int AttackArrives(GameDataManager gm)
    {
        int hq = gm.GetHQProvince();
        int target = ProvinceAccess.pa.GetNeighbors(hq).First(p => !gm.IsPlayerProvince(p));
        Player.Click(Province(target));
        Player.Frames(1);
        TacticalGUIManager.tgm.provincePanelUI.attack.onClick.Invoke();
        Assert.True(TacticalMouseManager.tmh.attackMarkerOn);
        PickSource(hq);
        TacticalGUIManager.tgm.dap.attackButton.onClick.Invoke();
        Assert.True(gm.GetProvince(hq).attacking);
        for (int i = 0; i < 10 && gm.GetReadyActions().Count == 0; i++)
            EndTurn();
        TacticalGUIManager.tgm.ongoingUI.actions.First(a => a.isActive && a.thisAction.type == 1).resolveButton.onClick.Invoke();
        Assert.True(TacticalGUIManager.tgm.fullBattlePanelOpen);
        Assert.Equal(target, gm.CurrentBattle().defendingProvince);
        return target;
    }

    [Fact]
    public void AttackLaunchesTheBattleOfTheProvince()
    {
        var gm = Campaign();
        int target = AttackArrives(gm);
        // The panel shows the hero leading from the headquarters, an empty board and the totals.
        var panel = TacticalGUIManager.tgm.fullBattlePanelUI;
        Assert.True(BattleModifiersManager._bmm.isHeimerInCommand && panel.heimerPortrait.activeSelf);
        Assert.Equal("-", panel.boardDamage.text);
        Assert.NotEqual("", panel.totalGold.text);
        Assert.NotEqual("", panel.totalDamage.text);
        panel.declareAttack.onClick.Invoke();
        Player.Frames(2);
        var bmm = BattleModifiersManager._bmm;
        int source = gm.CurrentBattle().attackingProvince;
        Assert.Equal(ProvinceAccess.pa.GetWoodProduction(source) / 50, bmm.woodBonus);
        Assert.Equal(ProvinceAccess.pa.GetIronProduction(source) / 50, bmm.ironBonus);
        Assert.Equal(gm.Provinces()[target].snow, bmm.hasSnow);
        Assert.Equal(GlobalGameManager._manager.availableMaps.Contains(target) ? target : 26, bmm.chosenMap);
        Assert.Equal(target, Saved().currentBattle.defendingProvince);
        Game.NoErrors();
        Assert.True(Player.WaitForScene("04_BattleMap"));
    }

    [Fact]
    public void AutoresolveRollsTheChanceAndTheMapAppliesTheOutcome()
    {
        var gm = Campaign();
        int target = AttackArrives(gm);
        var panel = TacticalGUIManager.tgm.fullBattlePanelUI;
        var auto = panel.autoresolveUI;
        panel.autoresolveButton.onClick.Invoke();
        Assert.True(auto.panel.activeSelf);
        var parts = new[] { auto.baseValueTMP, auto.battleModifierValueTMP, auto.researchValueTMP, auto.heimerValueTMP, auto.officersValueTMP, auto.scoutingValueTMP, auto.difficultyValueTMP };
        Assert.Equal(Mathf.Clamp(parts.Sum(t => int.Parse(t.text.TrimEnd('%'))), 5, 95) + "%", auto.victoryChanceTMP.text);
        int score = gm.data.score;
        auto.autoresolveButton.onClick.Invoke();
        Player.Run(new[] { "seconds 3" });
        auto.resultsPanel.closeButton.onClick.Invoke();
        Player.Frames(2);
        // The closed panels' buttons are off the screen.
        Assert.Null(Player.Find("AutoresolveUI/autoresolveButton") ?? Player.Find("AutoresolveResultsPanelUI/closeButton"));
        bool won = gm.CurrentBattle().victory == 2;
        Assert.False(gm.ComingFromBattle());
        Assert.True(gm.data.battleResults.ContainsKey(target));
        Assert.Equal(won ? "Gameplay/BattleVictory_01" : "Gameplay/BattleDefeat_01", DialogueUIManager._manager.dialogName);
        Assert.Equal(won ? score + Points(500) : Math.Max(0, score - Points(500)), gm.data.score);
        Assert.Empty(gm.Actions());
        Game.NoErrors();
    }

    [Fact]
    public void SurrenderCallsTheTroopsBackWithHalfTheRefund()
    {
        var gm = Campaign();
        int target = AttackArrives(gm);
        int source = gm.CurrentBattle().attackingProvince, gold = gm.Gold();
        TacticalGUIManager.tgm.fullBattlePanelUI.declareSurrender.onClick.Invoke();
        TacticalGUIManager.tgm.dialogBox.confirm.onClick.Invoke();
        Assert.False(TacticalGUIManager.tgm.fullBattlePanelOpen);
        Assert.Equal(gold + Mathf.CeilToInt(gm.CurrentBattle().costs[0] * (Difficulty.diff.mods.battleCostsRefunds / 100f) * .5f), gm.Gold());
        Assert.False(gm.GetProvince(source).attacking);
        Assert.Empty(gm.Actions());
        Assert.False(gm.IsPlayerProvince(target));
        Game.NoErrors();
    }

    [Fact]
    public void AfterAWonBattleTheProvinceIsOccupied()
    {
        var gm = Campaign(true);
        int target = AttackArrives(gm);
        TacticalGUIManager.tgm.fullBattlePanelUI.declareAttack.onClick.Invoke();
        Assert.True(Player.WaitForScene("04_BattleMap"));
        // The battle's victory panel records the result and returns to the map.
        Player.Call("WinPanel.ReturnToMainMap");
        Assert.True(Player.WaitForScene("03_MainMap"));
        Player.Run(new[] { "seconds 3" });
        Assert.False(gm.ComingFromBattle());
        Assert.Equal(2, Saved().currentBattle.victory);
        Assert.True(TacticalGUIManager.tgm.battleConsequencesUIPanelOpen);
        TacticalGUIManager.tgm.battleConsequencesUI.occupyButton.onClick.Invoke();
        Assert.True(gm.IsPlayerProvince(target));
        Assert.Equal(1, ProvinceAccess.pa.GetOwner(target));
        Game.NoErrors();
    }

    [Fact]
    public void KrovanAttacksComeAreAbortedAndTheLastProvinceLostEndsTheGame()
    {
        var gm = Campaign();
        int hq = gm.GetHQProvince();
        // Chapter five's dialogue with the major starts the Krovan attacks.
        Player.Call("DialogueUIManager.OpenDialogue", "Major/5_3", "0");
        Talk();
        Assert.True(gm.KrovanAttacksActive());
        var first = gm.Actions().Values.Single();
        Assert.True(first.hostile && first.type == 1 && first.targetProvince == hq && ProvinceAccess.pa.GetOwner(first.sourceProvince) == 2);
        // The attack is called off when its source falls to the player (and the Krovans take it back).
        ProvinceAccess.pa.SetOwner(first.sourceProvince, 1);
        EndTurn();
        Assert.DoesNotContain(first.actionID, gm.Actions().Keys);
        TacticalMapManager.tmm.asm.LoseProvince(first.sourceProvince, 2);
        // The timer brings the next one, which the player gives up: the last province is lost.
        for (int i = 0; i < 30 && gm.GetReadyActions().Count == 0; i++)
            EndTurn();
        TacticalGUIManager.tgm.ongoingUI.actions.First(a => a.isActive && a.thisAction.ready).resolveButton.onClick.Invoke();
        Assert.True(gm.CurrentBattle().hostile);
        TacticalGUIManager.tgm.fullBattlePanelUI.declareSurrender.onClick.Invoke();
        TacticalGUIManager.tgm.dialogBox.confirm.onClick.Invoke();
        Assert.Empty(gm.PlayerProvinces());
        Assert.Equal(2, ProvinceAccess.pa.GetOwner(hq));
        Game.NoErrors();
        // The game-over dialog, opened from the surrender's own dialog, stays open.
        Assert.True(TacticalGUIManager.tgm.dialogBox.isOpen);
        TacticalGUIManager.tgm.dialogBox.confirm.onClick.Invoke();
        Assert.True(Player.WaitForScene("01_MainMenu"));
    }

    /// <summary>
    /// A closed panel's controls are refused by the start and an open one's are not: with no tribute due, no battle won and no
    /// dialogue open, the tribute's Pay, the consequences' Occupy and the dialogue's texts are off the screen; a dialogue's
    /// texts are on it while it is open, and go as it closes.
    /// </summary>
    [Fact]
    public void ClosedPanelsRefuseTheirControlsAndOpenOnesAcceptThem()
    {
        Campaign();
        foreach (string line in new[] { "click payTribute", "click occupyButton", "show leftMain" })
            Assert.Contains("no active object", Game.Printed(line));
        Player.Call("DialogueUIManager.OpenDialogue", "Major/5_3", "0");
        Assert.Contains("Krovans", Game.Printed("show leftMain"));
        Talk();
        Assert.Contains("no active object", Game.Printed("show leftMain"));
        Game.NoErrors();
    }

    [Fact]
    public void TheStoryGoesFromTurnDialoguesToTheNextChapter()
    {
        Steamworks.SteamBackend.Reset();
        var gm = Campaign();
        var dialogue = DialogueUIManager._manager;
        EndTurn();
        EndTurn();
        Assert.Equal("Mathias/1_4", dialogue.dialogName);
        Talk();
        // Six tamed provinces complete the first task: Turg reports it, and Mathias closes the chapter a few turns later.
        foreach (int province in Enumerable.Range(0, 26).Where(p => ProvinceAccess.pa.GetOwner(p) == 0).Take(6 - gm.PlayerProvinces().Count))
        {
            ProvinceAccess.pa.SetOwner(province, 1);
            gm.AddPlayerProvince(province);
        }
        foreach (int province in gm.PlayerProvinces())
            ProvinceAccess.pa.AddToRebelliousActivity(province, -100);
        EndTurn();
        Assert.Equal("Turg/1_8", dialogue.dialogName);
        for (int i = 0; i < 5 && dialogue.dialogName != "Mathias/1_9"; i++)
        {
            Talk();
            EndTurn();
        }
        Assert.Equal("Mathias/1_9", dialogue.dialogName);
        int score = gm.data.score;
        Talk();
        Assert.Equal(2, CampaignManager.campaign._data.unlockedChapter);
        Assert.True(NewChapterPanel._panel.panelOpen);
        Assert.Equal(2, NewChapterPanel._panel.currentChapter);
        Assert.Equal(score + Points(1000), gm.data.score);
        Assert.Equal(gm.data.score, Steamworks.SteamBackend.Leaderboard("CAMPAIGN_LDB").Single().m_nScore);
        Player.Run(new[] { "seconds 3", "press 0" });
        Assert.False(NewChapterPanel._panel.panelOpen);
        // The chapter's first turn opens its first dialogue; its choice raises the army's relations.
        int army = gm.Heimer().relationsWithArmy;
        EndTurn();
        Assert.Equal("Turg/2_0", dialogue.dialogName);
        Talk();
        Assert.Equal(army + 5, gm.Heimer().relationsWithArmy);
        Game.NoErrors();
    }

    [Fact]
    public void TutorialsOpenAndClose()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewSandboxMode",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3" });
        // A new sandbox game offers the map's tutorial, which the tutorial player runs.
        var box = TacticalGUIManager.tgm.dialogBox;
        Assert.True(box.isOpen);
        box.confirm.onClick.Invoke();
        var tutorial = HardCodeLab.TutorialMaster.TutorialMaster.tutorial;
        Assert.True(tutorial.isPlaying);
        Assert.Equal(0, tutorial.tutorialIndex);
        Assert.True(MainMapTutorial._mmt.tutorialActive);
        // Its two stages stepped through, its end starts the governors' tutorial, whose end gives the map back.
        int step = GameDataManager._gm.data.tutorialStep;
        Player.Run(new[] { "click TutorialNextButton", "click TutorialNextButton" });
        Assert.True(tutorial.isPlaying && tutorial.tutorialIndex == 1);
        Player.Run(new[] { "click TutorialNextButton" });
        Assert.False(tutorial.isPlaying || MainMapTutorial._mmt.tutorialActive);
        Assert.Equal(step + 2, GameDataManager._gm.data.tutorialStep);
        // The help button opens the short tutorial on its first page.
        TacticalGUIManager.tgm.tutorialButton.onClick.Invoke();
        var micro = MicroTutorial.mt;
        Assert.True(micro.isOpen && micro.content.activeSelf && micro.page0.activeSelf);
        micro.nextPageButton.onClick.Invoke();
        Assert.True(micro.page1.activeSelf);
        micro.closeButton.onClick.Invoke();
        Assert.False(micro.isOpen || micro.content.activeSelf);
        Game.NoErrors();
    }

    [Fact]
    public void SandboxScoreScalesWithTheChallengesAndDifficulty()
    {
        Steamworks.SteamBackend.Reset();
        var gm = Campaign(true, 2, "set optionalRiots on,set optionalTributes on,click startButton");
        AttackArrives(gm);
        var panel = TacticalGUIManager.tgm.fullBattlePanelUI;
        panel.autoresolveButton.onClick.Invoke();
        int score = gm.data.score;
        panel.autoresolveUI.autoresolveButton.onClick.Invoke();
        Player.Run(new[] { "seconds 3" });
        panel.autoresolveUI.resultsPanel.closeButton.onClick.Invoke();
        // 500 plus 15% for each challenge, then plus 20% for the hard difficulty.
        int points = Mathf.CeilToInt(Mathf.CeilToInt(500 * (1f + 0.15f + 0.15f)) * 1.2f);
        Assert.Equal(gm.CurrentBattle().victory == 2 ? score + points : Math.Max(0, score - points), gm.data.score);
        Assert.Equal(gm.data.score, Steamworks.SteamBackend.Leaderboard("SANDBOX_LDB").Single().m_nScore);
        Game.NoErrors();
    }
}
