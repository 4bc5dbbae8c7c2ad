using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Boots the game through the start's own scene list into a fresh data folder, as the README's start command does.</summary>
public static class Game
{
    public static string Boot()
    {
        string data = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        // The same random draws on every run, so that a test repeats itself.
        EngineHost.RandomSeed = 1;
        Player.Start(data);
        Assert.True(Player.WaitForScene("01_MainMenu"));
        // The menu's first frame wires its buttons.
        Player.Frames(1);
        return data;
    }

    public static void NoErrors() => Assert.Empty(EngineHost.Exceptions);

    /// <summary>What the start prints for the script line (the screen, for `show`).</summary>
    public static string Printed(string line)
    {
        var output = Console.Out;
        var printed = new StringWriter();
        Console.SetOut(printed);
        try
        {
            Player.Run(new[] { line });
        }
        finally
        {
            Console.SetOut(output);
        }
        return printed.ToString();
    }
}
