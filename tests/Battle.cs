using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Drives a battle (04_BattleMap) as the player does: loaded as ArcadeUIManager.StartBattle loads it, then the mouse and the build menu.</summary>
public static class Battle
{
    /// <summary>A battle on the map and at the difficulty that the arcade menu picks.</summary>
    public static void Load(int map, int difficulty)
    {
        Game.Boot();
        Difficulty.diff.chosenDifficulty = difficulty;
        Difficulty.diff.chosenMap = map;
        Difficulty.diff.SelectDifficulty(difficulty);
        ScenesManager._sm.Load("04_BattleMap");
        Assert.True(Player.WaitForScene("04_BattleMap"));
        Player.Frames(180);
    }

    /// <summary>Moves the mouse onto the world point and clicks there.</summary>
    public static void ClickAt(Vector3 point) =>
        Player.Run(new[] { System.FormattableString.Invariant($"point {point.x} {point.y}"), "wait 9", "press 0" });

    public static void ClickAt(float x, float y) => ClickAt(new Vector3(x, y, 0));

    /// <summary>Opens the build menu (B), picks the building and clicks on the world point.</summary>
    public static void Place(Button button, float x, float y)
    {
        Player.Run(new[] { "key B" });
        button.onClick.Invoke();
        ClickAt(x, y);
    }

    /// <summary>Places the tower of the build menu's button (Scouts, Guards, Catapult, Shrine) at the world point.</summary>
    public static void PlaceTower(int button, float x, float y)
    {
        var menu = GUIManager.GUIMain.dynBuildMenu;
        Place(new[] { menu.towers0, menu.towers1, menu.towers2, menu.towers3 }[button], x, y);
    }
}
