using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The scenes of the build, in build order, each as the list of game components its objects hold (the engine's
/// scene files are not here). Objects the code finds by tag or by name carry that tag or name; the rest of each
/// scene's references are filled by SceneFiller.
/// </summary>
public static partial class Scenes
{
    public const string Boot = "00_Boot";

    public static void Register()
    {
        EngineHost.SceneBuilt = SceneFiller.Fill;
        EngineHost.MissingComponent = SceneFiller.MissingComponent;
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
        MenuScenes();
        CampaignScenes();
        ResearchScenes();
        BattleScenes();
        ArcadeScenes();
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
