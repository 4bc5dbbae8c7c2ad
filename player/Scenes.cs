using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes of the build, in build order, each as the list of game components its objects hold (the engine's
/// scene files are not here). Objects the code finds by tag or by name carry that tag or name; the rest of each
/// scene's references are filled by SceneFiller.
/// </summary>
public static class Scenes
{
    public const string Boot = "00_Boot";

    public static void Register()
    {
        EngineHost.SceneBuilt = SceneFiller.Fill;
        EngineHost.MissingComponent = SceneFiller.MissingComponent;
        foreach (string slots in new[] { "ResearchQueueUI.queuedResearchesIcons", "ResearchQueueUI.queuedResearchesTimes", "ResearchQueueUI.cancelQueuedResearchesButtons" })
            SceneFiller.Sizes[slots] = 5;
        EngineHost.RegisterScene(Boot, () =>
        {
            // AlphaStarter first: its Start prepares the settings that SaveLoadManager.Start reads.
            Add("AlphaStarter", typeof(AlphaStarter));
            Add("AudioManager", typeof(AudioManager)).tag = "AudioManager";
            Add("Persistent", typeof(Persistent)).tag = "persistent";
            Add("PersistentManagers", typeof(PersistentManagersHandler), typeof(GenericSingleton), typeof(ScenesManager),
                typeof(SaveLoadManager), typeof(GameSettings), typeof(GlobalGameManager), typeof(Difficulty), typeof(XMLsManager),
                typeof(LoadingScreensManager), typeof(TempLoadingScreen), typeof(MouserPointerHandler), typeof(LanguageManager),
                typeof(SteamManager), typeof(SteamworksManager), typeof(SteamStuff), typeof(AchievementsManager),
                typeof(LeaderboardsManager), typeof(CampaignScoreManager));
            Add("SettingsCanvas", typeof(GameSettingsPanelUI));
            Add("LeaderboardsCanvas", typeof(LeaderboardsUIs));
        });
        EngineHost.RegisterScene("01_MainMenu", () =>
        {
            Camera();
            var menu = Add("MainMenuManager", typeof(MainMenuManager)).GetComponent<MainMenuManager>();
            menu.saveSlots = new List<SaveSlotUIElement>();
            for (int i = 0; i < 3; i++)
                menu.saveSlots.Add(Add("SaveSlot_" + i, typeof(SaveSlotUIElement)).GetComponent<SaveSlotUIElement>());
        });
        EngineHost.RegisterScene("02_ArcadeMenu", () =>
        {
            Camera();
            Add("ArcadeUIManager", typeof(ArcadeUIManager));
        });
        EngineHost.RegisterScene("03_MainMap", () =>
        {
            Camera();
            Add("MainMapScriptsManager", typeof(MainMapScriptsManager));
            Add("ResearchQueue", typeof(ResearchQueueManager), typeof(ResearchQueueUI));
        });
        EngineHost.RegisterScene("04_BattleMap", () =>
        {
            Camera();
            Add("MapManager", typeof(MapManager));
            Add("TowerStatsPanel", typeof(TowerStatsPanel));
            Add("BattleMapScriptsManager", typeof(BattleMapScriptsManager));
        });
        EngineHost.RegisterScene("05_Research", () =>
        {
            Camera();
            Add("ResearchScriptsManager", typeof(ResearchScriptsManager));
        });
        EngineHost.RegisterScene("ProvinceHQ", () =>
        {
            Camera();
            Add("ProvinceInputManager", typeof(ProvinceInputManager), typeof(ProvinceGUIManager));
        });
        foreach (string starter in new[] { "EGXBetaStarter", "NewBetaStarter" })
            EngineHost.RegisterScene(starter, () =>
            {
                Camera();
                Add("BetaStarter", typeof(BetaStarter));
            });
    }

    /// <summary>The scene's cameras: the main one and the GUI camera that tooltips look up by name.</summary>
    static void Camera()
    {
        Add("Main Camera", typeof(Camera)).tag = "MainCamera";
        Add("GUICamera", typeof(Camera));
    }

    public static GameObject Add(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }
}
