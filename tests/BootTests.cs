/*
 * Boots the game into a fresh data folder and checks that the first run writes the save index and
 * the settings file, with three unused slots named s1_h to s3_h. It then changes the language,
 * resolution and display mode, saves, restarts on the same folder and checks that the menu applies
 * the saved values.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class BootTests
{
    [Fact]
    public void FirstRunWritesTheSaveIndexAndSettingsAndASecondRunReadsThem()
    {
        string data = Game.Boot();
        Game.NoErrors();
        Assert.True(File.Exists(Path.Combine(data, "gmEiR.eir")));
        Assert.True(File.Exists(Path.Combine(data, "gsEiR.eir")));
        var slots = SaveLoadManager._slm.savesManager;
        Assert.Equal(new[] { "s1_h", "s2_h", "s3_h" }, new[] { slots.slot1_game.saveName, slots.slot2_game.saveName, slots.slot3_game.saveName });
        Assert.False(slots.slot1_game.inUse);
        // The audio settings reach the audio manager, and the screen as found is kept as the video settings.
        var audio = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        Assert.Same(GameSettings.settings.soundSettings, audio.GetSaveSettings());
        Assert.Equal((1920, 1080, 0), (GameSettings.settings.data.resolutionWidth, GameSettings.settings.data.resolutionHeight, GameSettings.settings.data.displayMode));

        GameSettings.settings.data.language = "it-IT";
        GameSettings.settings.SetResolution(new Resolution { width = 1280, height = 720 });
        GameSettings.settings.SetDisplayMode(1);
        SaveLoadManager._slm.SaveSettings();
        // Player.Start is given the folder Game.Boot returned, so the second run reads the files
        // the first run wrote.
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        // One frame after the menu loads is needed before the screen size and mode are read.
        Player.Frames(1);
        Assert.Equal("it-IT", I2.Loc.LocalizationManager.CurrentLanguageCode);
        Assert.Equal((1280, 720, FullScreenMode.Windowed), (Screen.width, Screen.height, Screen.fullScreenMode));
        Game.NoErrors();
    }
}
