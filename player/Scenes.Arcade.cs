using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>02_ArcadeMenu, and the show build's starter scenes.</summary>
    static void ArcadeScenes()
    {
        EngineHost.RegisterScene("02_ArcadeMenu", () =>
        {
            Camera();
            Add("ArcadeUIManager", typeof(ArcadeUIManager));
        });
        foreach (string starter in new[] { "EGXBetaStarter", "NewBetaStarter" })
            EngineHost.RegisterScene(starter, () =>
            {
                Camera();
                Add("BetaStarter", typeof(BetaStarter));
            });
    }
}
