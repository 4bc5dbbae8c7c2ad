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

        GameSettings.settings.data.language = "it-IT";
        SaveLoadManager._slm.SaveSettings();
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        Assert.Equal("it-IT", I2.Loc.LocalizationManager.CurrentLanguageCode);
        Game.NoErrors();
    }
}
