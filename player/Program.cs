using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the game. Usage: Player [--data DIR] [--frames N] [SCRIPT]
/// Boots the boot scene (saves and settings under DIR, ./run/data by default), then plays the script's input,
/// or idles N frames (600 by default) without one.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine("run", "data"), script = null;
        int frames = 600;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data")
                data = args[++i];
            else if (args[i] == "--frames")
                frames = int.Parse(args[++i]);
            else
                script = args[i];
        }
        Player.Start(data);
        if (script != null)
            Player.Run(File.ReadAllLines(script));
        else
            Player.Frames(frames);
        Console.WriteLine("[player] stopped" + (EngineHost.QuitRequested ? " (the game quit)" : ""));
        return 0;
    }
}
