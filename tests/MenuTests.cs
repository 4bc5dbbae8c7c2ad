/*
 * Drives the main menu as a player would, through Player clicks, value sets and key presses, and
 * checks what each job leaves in the slots, settings, screen and files. NewGame and PlayedGame are
 * the shared starts. The first picks slot one, a mode, a difficulty and the challenges, then waits
 * for the map. The second plays one turn, returns to the menu and restarts on the same data
 * folder, so the tests that use it see only what was saved. Leaderboard scores are seeded into
 * SteamBackend before boot, and opened links and quit requests are read from EngineHost.
 */
using System;
using System.IO;
using System.Linq;
using Steamworks;
using UnityEngine;
using Xunit;

/// <summary>The main menu's jobs, played through the menu's buttons, slots and panels as a user gives them.</summary>
public class MenuTests
{
    /// <summary>
    /// A property, not a field, so it reads MainMenuManager._manager at each use rather than once.
    /// </summary>
    static MainMenuManager Menu => MainMenuManager._manager;

    /// <summary>
    /// Each click is followed by one frame, so the UI's response is in place before the next
    /// assertion.
    /// </summary>
    static void Click(Component button)
    {
        Player.Click(button.gameObject);
        Player.Frames(1);
    }

    /// <summary>New Game, the first slot, a mode, a difficulty, the challenges (tributes unticked) and Start, on to the map.</summary>
    static void NewGame(bool sandbox, int difficulty)
    {
        Click(Menu.newCampaignButton);
        Click(Menu.saveSlots[0].slotButton);
        Click(sandbox ? Menu.sandboxButton : Menu.campaignButton);
        // The difficulty indexes the three buttons: 0 picks diff0 and 2 picks diff2.
        Click(new[] { Menu.cdp.diff0, Menu.cdp.diff1, Menu.cdp.diff2 }[difficulty]);
        // One click leaves tributes unticked; the campaign test reads this back as hasTributes
        // false, with riots still on.
        Click(Menu.cdp.optionalTributes);
        Click(Menu.cdp.startButton);
        Game.NoErrors();
        Assert.True(Player.WaitForScene("03_MainMap"));
    }

    [Fact]
    public void NewCampaignMarksTheSlotAndLoadsTheMap()
    {
        Game.Boot();
        NewGame(false, 2);
        var slot = SaveLoadManager._slm.savesManager.slot1_game;
        Assert.True(slot.hasData);
        Assert.Equal(2, slot.difficulty);
        Assert.False(slot.isSandbox);
        Assert.True(GlobalGameManager._manager.hasRiots);
        Assert.False(GlobalGameManager._manager.hasTributes);
        Assert.False(GlobalGameManager._manager.isSandbox);
        Assert.Equal(2, Difficulty.diff.chosenDifficulty);
    }

    [Fact]
    public void NewSandboxMarksTheSlotAsSandbox()
    {
        Game.Boot();
        NewGame(true, 0);
        Assert.True(SaveLoadManager._slm.savesManager.slot1_game.isSandbox);
        Assert.True(GlobalGameManager._manager.isSandbox);
    }

    [Fact]
    public void SettingsAreSavedAndReadBackAtTheNextStart()
    {
        string data = Game.Boot();
        var ui = GameSettingsPanelUI._UI;
        Click(Menu.settingsButton);
        Assert.True(ui.panel.activeSelf);
        Player.Set(ui.musicSlider.gameObject, "0.5");
        Click(ui.SFXToggle);
        Assert.True(GameSettings.settings.soundSettings[AudioEnums.AudioOptions.SFX].isMute);

        // A resolution left unconfirmed for 60 seconds is reverted; a confirmed one stays.
        Click(ui.videoSettingsButton);
        Player.Set(ui.resolutionDropDown.gameObject, "0");
        Assert.Equal(2560, Screen.width);
        Player.Frames(61 * 60);
        Assert.Equal(1920, Screen.width);
        Assert.False(ui.confirmDialog.activeSelf);
        // Option 3 of the list is 1280 wide, and confirming it keeps it.
        Player.Set(ui.resolutionDropDown.gameObject, "3");
        Click(ui.confirmChangesButton);
        Assert.Equal(1280, Screen.width);
        Player.Set(ui.displayModeDropDown.gameObject, "1");
        Player.Set(ui.texturesResolutionDropDown.gameObject, "1");

        Click(ui.gameplaySettingsButton);
        Click(ui.camshakeToggle);
        Click(ui.upKey);
        Input.SetKey(KeyCode.I, true);
        Player.Frames(1);
        Input.SetKey(KeyCode.I, false);
        Assert.Equal(KeyCode.I, GameSettings.settings.MapUp());
        // A key bound to another action is refused.
        Click(ui.leftKey);
        Input.SetKey(KeyCode.S, true);
        Player.Frames(1);
        Input.SetKey(KeyCode.S, false);
        Assert.True(ui.keyInUse.activeSelf);
        // The refusal shows the key-in-use notice and leaves MapLeft on A.
        Assert.Equal(KeyCode.A, GameSettings.settings.MapLeft());
        // Option 2 sets the language that is read back below as it-IT and is seen at once in the
        // slot's Italian text.
        Player.Set(ui.languageDropdown.gameObject, "2");
        Click(ui.closeSettingsButton);
        // The closed panel's controls are off the screen.
        Assert.Null(Player.Find("closeSettingsButton"));
        Click(Menu.newCampaignButton);
        Assert.Equal("<Clicca per iniziare una nuova partita>", Menu.saveSlots[0].clickForNewText.text);
        Game.NoErrors();

        // The second start reads the settings file, and every value chosen above must come back:
        // SFXOn is false after the toggle muted it, and fullResTextures is false after texture
        // option 1.
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        var read = GameSettings.settings.data;
        Assert.Equal((0.5f, false, 1280, 1, false), (read.musicVolume, read.SFXOn, read.resolutionWidth, read.displayMode, read.fullResTextures));
        Assert.Equal((false, KeyCode.I, "it-IT"), (read.hasCamshake, read.upMovement, read.language));
        Assert.Equal("it-IT", I2.Loc.LocalizationManager.CurrentLanguageCode);
        // The menu's first frame applies the saved resolution.
        Player.Frames(1);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Game.NoErrors();
    }

    [Fact]
    public void LeaderboardsListTheUploadedScores()
    {
        // The backend is reset and seeded before boot with a named friend at 900 and the local
        // user at 400, so the menu's summary ranks the friend first.
        SteamBackend.Reset();
        var friend = new CSteamID(76561197960265730UL);
        SteamBackend.Friends.Add(friend);
        SteamBackend.PersonaNames[friend] = "Hilde";
        SteamBackend.Upload("CAMPAIGN_LDB", friend, 900, true);
        SteamBackend.Upload("CAMPAIGN_LDB", SteamBackend.User, 400, true);
        Game.Boot();
        // 120 frames give the leaderboard requests time to return before the summary is read.
        Player.Frames(120);
        var summary = LeaderboardSummaryUI._ldb;
        Assert.Equal(new[] { "Hilde", "900" }, new[] { summary.namesCampaign[0].text, summary.scoresCampaign[0].text });
        Assert.Equal("400", summary.scoresCampaign[1].text);

        // The extras screen shows the full board with ranks: the friend first and the user second,
        // whose name is not checked.
        Click(Menu.extraAndCreditsButton);
        Player.Frames(120);
        var boards = Menu.leaderboardsUIs;
        Assert.True(boards.boards.activeSelf);
        Assert.Equal(new[] { "1", "Hilde", "900" }, new[] { boards.ranks[0].text, boards.users[0].text, boards.values[0].text });
        Assert.Equal(new[] { "2", "400" }, new[] { boards.ranks[1].text, boards.values[1].text });
        Game.NoErrors();
    }

    [Fact]
    public void LinksOpenTheirAddressesAndExitEndsTheRun()
    {
        Game.Boot();
        Click(Menu.discordButton);
        // The store link is the demo's: its button is hidden here.
        Click(Menu.steamButton);
        Assert.Equal(new[] { "https://discord.gg/example" }, EngineHost.OpenedUrls);
        Player.Click(GameObject.Find("PrivacyButton"));
        Assert.Equal(2, EngineHost.OpenedUrls.Count);
        Assert.EndsWith("privacy.html", EngineHost.OpenedUrls[1]);
        // Exit shows up as EngineHost.QuitRequested, and the run still has to pass Game.NoErrors
        // after it.
        Click(Menu.exitGameButton);
        Assert.True(EngineHost.QuitRequested);
        Game.NoErrors();
    }

    [Fact]
    public void DemoPanelAndStoreLinkShowOnlyInTheDemo()
    {
        // The full build hides the demo text, the store button and the welcome panel.
        Game.Boot();
        Assert.False(Menu.demoText.activeSelf);
        Assert.False(Menu.steamButton.gameObject.activeSelf);
        Assert.False(Menu.demoUI.panel.activeSelf);

        // The demo build (--demo): the welcome panel shows once, with the store link, and the arcade lists the demo's maps.
        Program.Main(new[] { "--data", Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")), "--demo", "--frames", "1" });
        Assert.True(Player.WaitForScene("01_MainMenu"));
        // One frame lets the menu open the welcome panel before it is read.
        Player.Frames(1);
        Assert.True(Menu.demoText.activeSelf);
        Assert.True(Menu.demoUI.panel.activeSelf);
        Assert.Equal(I2.Loc.LocalizationManager.GetTranslation("DEMO_0"), Menu.demoUI.text.text);
        Click(Menu.steamButton);
        Assert.Equal(new[] { "http://bit.ly/example" }, EngineHost.OpenedUrls);
        Click(Menu.arcadeModeButton);
        Assert.True(Player.WaitForScene("02_ArcadeMenu"));
        Player.Frames(30);
        // The demo arcade activates exactly six map entries.
        Assert.Equal(6, ArcadeUIManager._manager.mapElements.Count(m => m.isActive));
        Click(ArcadeUIManager._manager.closeArcadeButton);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Player.Frames(1);
        // Coming back from the arcade does not reopen the welcome panel.
        Assert.False(Menu.demoUI.panel.activeSelf);
        Game.NoErrors();
    }

    /// <summary>A new campaign on the first slot: one turn played on the map, then back to the menu and a second run of the game.</summary>
    static string PlayedGame()
    {
        string data = Game.Boot();
        NewGame(false, 1);
        // The frames between steps let the map settle and the ended turn resolve before the player
        // leaves.
        Player.Frames(120);
        Click(TacticalGUIManager.tgm.nextTurn);
        Player.Frames(300);
        Player.Call("TacticalMapManager.ReturnToMainMenu");
        Assert.True(Player.WaitForScene("01_MainMenu"));
        // Restarting on the same folder means the slot checks that follow read the saved index,
        // not state left in memory.
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Player.Frames(1);
        return data;
    }

    [Fact]
    public void AutosaveWritesTheSlotFileAndItsEntryInTheIndex()
    {
        // The start time is taken a second early, so a save stamped within the same second still
        // falls inside the range.
        var started = DateTime.Now.AddSeconds(-1);
        string data = PlayedGame();
        Assert.True(File.Exists(Path.Combine(data, "s1_h.eir")));
        var slot = SaveLoadManager._slm.savesManager.slot1_game;
        Assert.Equal((1, 1), (slot.turn, slot.chapter));
        Assert.InRange(slot.saveDate, started, DateTime.Now);
        // The play time stored in the slot as days, hours, minutes and seconds must be no longer
        // than the time the test has run.
        Assert.InRange(new TimeSpan(slot.days, slot.hours, slot.minutes, slot.seconds), TimeSpan.Zero, DateTime.Now - started);
        Game.NoErrors();
    }

    [Fact]
    public void LoadingASlotRestoresTheSavedGameOnTheMap()
    {
        PlayedGame();
        Click(Menu.loadCampaignButton);
        Assert.Equal("1", Menu.saveSlots[0].turnValue.text);
        // Slot two holds no save, so its button is disabled.
        Assert.False(Menu.saveSlots[1].slotButton.enabled);
        Click(Menu.saveSlots[0].slotButton);
        Game.NoErrors();
        Assert.True(Player.WaitForScene("03_MainMap"));
        Player.Frames(60);
        Assert.Equal(1, GameDataManager._gm.GetCurrentTurn());
        Assert.Equal("1", TacticalGUIManager.tgm.currentTurn.text);
        Assert.True(CampaignManager.campaign.IsCampaignActive());
        Assert.False(GlobalGameManager._manager.isSandbox);
        // The challenges chosen at the start (riots, no tributes) come back with the slot.
        Assert.True(GameDataManager._gm.hasRiots);
        Assert.False(GameDataManager._gm.hasTributes);
        // The research point earned on the played turn comes back from the file.
        Assert.Equal(1, TechnologyManager.techCtrl.ResearchPointsStorage());
        Assert.Equal(1, Difficulty.diff.chosenDifficulty);
    }

    [Fact]
    public void DeletingASlotEmptiesItAndRemovesItsFile()
    {
        string data = PlayedGame();
        Click(Menu.loadCampaignButton);
        // The slot's cancel button asks for deletion; confirming the dialog removes s1_h.eir and
        // empties the slot.
        Click(Menu.saveSlots[0].cancelButton);
        Click(Menu.dialogBox.confirm);
        Assert.False(File.Exists(Path.Combine(data, "s1_h.eir")));
        Assert.False(Menu.saveSlots[0].slotButton.enabled);
        // After a restart, the index still names the slot s1_h but shows no data and turn 0.
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        var slot = SaveLoadManager._slm.savesManager.slot1_game;
        Assert.Equal(("s1_h", false, 0), (slot.saveName, slot.hasData, slot.turn));
        Game.NoErrors();
    }

    [Fact]
    public void FeedbackAddsTheActiveScenesSection()
    {
        Game.Boot();
        NewGame(false, 1);
        Player.Frames(120);
        // F12 opens the feedback form, and the submitted report must carry the map scene's section
        // with turn 0, since no turn was ended.
        Player.Run(new[] { "key F12", "click SubmitFeedbackButton" });
        string report = EasyFeedback.FeedbackForm.Submitted.Last().ToString();
        Assert.Contains("### Main Map Info", report);
        Assert.Contains("Current turn: 0", report);
    }
}
