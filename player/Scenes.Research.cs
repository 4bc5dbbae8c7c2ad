using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>05_Research: the campaign's technology tree.</summary>
    static void ResearchScenes()
    {
        EngineHost.RegisterScene("05_Research", () =>
        {
            Camera();
            Add("ResearchScriptsManager", typeof(ResearchScriptsManager));
        });
    }
}
