using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: plays the engine's part for the game. Usage: Player [--data DIR] [--frames N] [--show [--egx]] [--demo] [--prerelease] [--seed N] [SCRIPT]
/// Boots the boot scene (saves and settings under DIR, ./run/data by default), then plays the script's input,
/// or idles N frames (600 by default) without one. --show boots the show build's quick battle (PreStarter) instead,
/// and --egx sets its EGX flag (Difficulty.isEGXBuild, off by default). --demo and --prerelease boot the demo's and
/// the prerelease build's boot scene, which holds its manager (DemoManager, PrereleaseManager), off by default.
/// --seed N makes the random draws the same on every run.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string data = Path.Combine("run", "data"), script = null, boot = Scenes.Boot;
        int frames = 600;
        bool egx = false, demo = false, prerelease = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data")
                data = args[++i];
            else if (args[i] == "--frames")
                frames = int.Parse(args[++i]);
            else if (args[i] == "--show")
                boot = Scenes.ShowBoot;
            else if (args[i] == "--egx")
                egx = true;
            else if (args[i] == "--demo")
                demo = true;
            else if (args[i] == "--prerelease")
                prerelease = true;
            else if (args[i] == "--seed")
                EngineHost.RandomSeed = int.Parse(args[++i]);
            else
                script = args[i];
        }
        Scenes.Demo = demo;
        Scenes.Prerelease = prerelease;
        Player.Start(data, boot);
        Scenes.Demo = Scenes.Prerelease = false;
        Difficulty.diff.isEGXBuild = egx;
        if (script != null)
            Player.Run(File.ReadAllLines(script));
        else
            Player.Frames(frames);
        Console.WriteLine("[player] stopped" + (EngineHost.QuitRequested ? " (the game quit)" : ""));
        return 0;
    }
}
