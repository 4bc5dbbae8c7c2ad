using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scenes of the build, in build order, each as the list of game components its objects hold (the engine's
/// scene files are not here). Objects the code finds by tag or by name carry that tag or name; the rest of each
/// scene's references are filled by SceneFiller.
/// </summary>
public static partial class Scenes
{
    public const string Boot = "00_Boot";

    /// <summary>The demo's and the prerelease build's managers, which their boot scenes hold (the start's --demo and --prerelease).</summary>
    public static bool Demo, Prerelease;

    public static void Register()
    {
        EngineHost.SceneBuilt = SceneFiller.Fill;
        EngineHost.MissingComponent = SceneFiller.MissingComponent;
        // The leaderboard screen's rows: the top five, a divider and five around the player.
        foreach (string rows in new[] { "ranks", "users", "values" })
            SceneFiller.Sizes["LeaderboardsUIs." + rows] = 11;
        // AlphaStarter first: its Start prepares the settings that SaveLoadManager.Start reads.
        EngineHost.RegisterScene(Boot, () => BootScene(typeof(AlphaStarter)));
        MenuScenes();
        CampaignScenes();
        ResearchScenes();
        BattleScenes();
        ArcadeScenes();
    }

    /// <summary>A boot scene: its starter, then the services that persist across scenes.</summary>
    static void BootScene(Type starter)
    {
        Add(starter.Name, starter);
        Add("AudioManager", typeof(AudioManager)).tag = "AudioManager";
        var persistent = Add("PersistentManagers", typeof(GenericSingleton), typeof(ScenesManager),
            typeof(SaveLoadManager), typeof(GameSettings), typeof(GlobalGameManager), typeof(Difficulty), typeof(XMLsManager),
            typeof(LoadingScreensManager), typeof(CloseLoadingScreen), typeof(TempLoadingScreen), typeof(MouserPointerHandler), typeof(LanguageManager),
            typeof(SteamManager), typeof(SteamworksManager), typeof(SteamStuff), typeof(AchievementsManager),
            typeof(LeaderboardsManager), typeof(CampaignScoreManager));
        // The loading screen's canvas holds it; its closing clip ends with its event, which hides the canvas.
        SceneFiller.Panels.Add("LoadingScreensManager.canvas");
        var loading = persistent.GetComponent<LoadingScreensManager>();
        Clips(persistent, () => loading.loadingAnimator, "load", on => { if (!on) persistent.GetComponent<CloseLoadingScreen>().Deactivate(); });
        if (Demo)
            Add("DemoManager", typeof(DemoManager));
        if (Prerelease)
            Add("PrereleaseManager", typeof(PrereleaseManager));
        // The settings' dropdowns show their choice in a caption label.
        var settings = Add("SettingsCanvas", typeof(GameSettingsPanelUI)).GetComponent<GameSettingsPanelUI>();
        settings.resolutionDropDown = Dropdown(settings.gameObject, "resolutionDropDown");
        settings.displayModeDropDown = Dropdown(settings.gameObject, "displayModeDropDown");
        settings.texturesResolutionDropDown = Dropdown(settings.gameObject, "texturesResolutionDropDown");
        settings.languageDropdown = Dropdown(settings.gameObject, "languageDropdown");
        // The new resolution's confirmation dialog, closed until a change asks for it, holds its countdown and its buttons.
        settings.confirmDialog = new GameObject("confirmDialog");
        settings.confirmDialog.transform.SetParent(settings.transform, false);
        settings.confirmDialog.SetActive(false);
        settings.timer = new GameObject("timer").AddComponent<TMPro.TextMeshProUGUI>();
        settings.timer.transform.SetParent(settings.confirmDialog.transform, false);
        settings.confirmChangesButton = ChildButton(settings.confirmDialog, "confirmChangesButton");
        settings.cancelChangesButton = ChildButton(settings.confirmDialog, "cancelChangesButton");
        // Each key binding's button shows its key in a label.
        foreach (string key in new[] { "upKey", "leftKey", "downKey", "rightKey", "zoomInKey", "zoomOutKey", "pauseKey", "speed1Key", "speed2Key", "speed3Key" })
        {
            var button = ChildButton(settings.gameObject, key);
            new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>().transform.SetParent(button.transform, false);
            typeof(GameSettingsPanelUI).GetField(key).SetValue(settings, button);
        }
        Add("LeaderboardsCanvas", typeof(LeaderboardsUIs));
    }

    /// <summary>The scene's cameras: the main one and the GUI camera that tooltips look up by name.</summary>
    static void Camera()
    {
        Add("Main Camera", typeof(Camera)).tag = "MainCamera";
        Add("GUICamera", typeof(Camera));
    }

    /// <summary>The feedback form: the hint that F12 opens it, its panel (hidden until then) with its send button, and the
    /// player's information that it adds to the report.</summary>
    static EasyFeedback.FeedbackForm FeedbackForm()
    {
        var feedback = Add("FeedbackForm", typeof(EasyFeedback.FeedbackForm)).GetComponent<EasyFeedback.FeedbackForm>();
        feedback.F12toSubmit = Child(feedback.gameObject, "F12toSubmit");
        feedback.Form = Child(feedback.gameObject, "FeedbackPanel");
        var send = Child(feedback.Form, "SubmitFeedbackButton").AddComponent<Image>().gameObject.AddComponent<Button>();
        send.onClick.AddListener(feedback.Submit);
        feedback.Form.SetActive(false);
        Child(feedback.gameObject, "PlayerInfo").AddComponent(typeof(MainMenuManager).Assembly.GetType("EasyFeedback.PlayerInfoCollector"));
        return feedback;
    }

    static Button ChildButton(GameObject parent, string name)
    {
        var button = new GameObject(name).AddComponent<Image>().gameObject.AddComponent<Button>();
        button.transform.SetParent(parent.transform, false);
        return button;
    }

    static TMPro.TMP_Dropdown Dropdown(GameObject parent, string name)
    {
        var dropdown = new GameObject(name).AddComponent<TMPro.TMP_Dropdown>();
        dropdown.transform.SetParent(parent.transform, false);
        var caption = new GameObject("Label").AddComponent<TMPro.TextMeshProUGUI>();
        caption.transform.SetParent(dropdown.transform, false);
        dropdown.captionText = caption;
        return dropdown;
    }

    /// <summary>Plays the clips of the animator's bool on the object: each time it turns on or off, what that state's clip does.</summary>
    static void Clips(GameObject go, Func<Animator> animator, string state, Action<bool> play)
    {
        var clips = go.AddComponent<StateClips>();
        clips.animator = animator;
        clips.state = state;
        clips.play = play;
    }

    /// <summary>Plays the clips of the animator's triggers on the object: as the opening or the closing one is set, what its clip does.</summary>
    static void Triggers(GameObject go, Func<Animator> animator, string open, string close, Action<bool> play)
    {
        var clips = go.AddComponent<TriggerClips>();
        clips.animator = animator;
        clips.open = open;
        clips.close = close;
        clips.play = play;
    }

    public static GameObject Add(string name, params Type[] components)
    {
        var go = new GameObject(name);
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }
}

/// <summary>
/// An animator's clips, which the engine's Animator stand-in does not play: as the animator's bool turns on or off, the
/// clip of that state plays (it shows or hides what the state shows, or ends with the clip's event).
/// </summary>
public class StateClips : MonoBehaviour
{
    public Func<Animator> animator;
    public string state;
    public Action<bool> play;
    bool? on;

    void Update()
    {
        bool now = animator().GetBool(state);
        if (now != on)
            play(now);
        on = now;
    }
}

/// <summary>
/// An animator's clips played by its triggers, which the engine's Animator stand-in keeps set: a set trigger is taken, as
/// its transition takes it, and the clip it leads to plays (the closing one first, so that a panel closed and opened
/// again in one frame ends open).
/// </summary>
public class TriggerClips : MonoBehaviour
{
    public Func<Animator> animator;
    public string open, close;
    public Action<bool> play;

    void Update()
    {
        foreach (string trigger in new[] { close, open })
            if (animator().GetBool(trigger))
            {
                animator().ResetTrigger(trigger);
                play(trigger == open);
            }
    }
}
