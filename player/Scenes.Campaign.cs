using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap, the campaign map, and ProvinceHQ, the view of one province.</summary>
    static void CampaignScenes()
    {
        foreach (string slots in new[] { "ResearchQueueUI.queuedResearchesIcons", "ResearchQueueUI.queuedResearchesTimes", "ResearchQueueUI.cancelQueuedResearchesButtons" })
            SceneFiller.Sizes[slots] = 5;
        EngineHost.RegisterScene("03_MainMap", () =>
        {
            Camera();
            Add("MainMapScriptsManager", typeof(MainMapScriptsManager));
            Add("ResearchQueue", typeof(ResearchQueueManager), typeof(ResearchQueueUI));
        });
        EngineHost.RegisterScene("ProvinceHQ", () =>
        {
            Camera();
            Add("ProvinceInputManager", typeof(ProvinceInputManager), typeof(ProvinceGUIManager));
        });
    }
}
