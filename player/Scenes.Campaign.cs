using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The attack paths of the campaign map, "from-to" (each path's travel time is one turn).</summary>
    const string AttackPaths = "0-1 0-4 0-6 1-2 1-3 2-3 2-7 3-4 3-10 4-5 4-6 5-6 5-7 5-17 7-9 7-16 8-9 8-15 8-22 9-16 10-11 10-14 "
        + "11-12 12-13 12-17 13-14 14-15 15-22 16-17 18-19 18-21 18-23 19-24 19-25 20-21 20-25 22-23 23-24";

    /// <summary>03_MainMap, the campaign map, and ProvinceHQ, the view of one province.</summary>
    static void CampaignScenes()
    {
        foreach (string slots in new[] { "ResearchQueueUI.queuedResearchesIcons", "ResearchQueueUI.queuedResearchesTimes", "ResearchQueueUI.cancelQueuedResearchesButtons" })
            SceneFiller.Sizes[slots] = 5;
        SceneFiller.Sizes["FullBattlePanel.boardPortraits"] = 3;
        // The chapter panel's texts are on its animated panel, the autoresolve's results in their content panel.
        SceneFiller.Panels.Add("NewChapterPanel.chapterAnimator");
        SceneFiller.Panels.Add("AutoresolveResultsPanelUI.contentPanel");
        // The research queue's content panel holds its controls; the queue's button on the map shows the current research.
        SceneFiller.Panels.Add("ResearchQueueUI.contentPanel");
        SceneFiller.Outside.Add("ResearchQueueUI.currentResearch");
        SceneFiller.Sizes["ProvincePanelGUI.naturalResources"] = 5;
        SceneFiller.Sizes["AbilitiesTooltip.statsNames"] = SceneFiller.Sizes["AbilitiesTooltip.statsValues"] = 6;
        SceneFiller.Sizes["ObjectivesPanelUI.entries"] = 12;
        SceneFiller.Sizes["RandomEventPanelUI.effects"] = SceneFiller.Sizes["RandomEventPanelUI.effectsTexts"] = 6;
        foreach (string provinces in new[] { "TacticalMapManager.hqPositions", "ProvincesLabelsUI.provinceNames", "ProvincesLabelsUI.provinceMarkers", "ProvincesLabelsUI.rebelliousEventsMarkers" })
            SceneFiller.Sizes[provinces] = 26;
        var resources = EngineHost.ResourceProvider;
        EngineHost.ResourceProvider = (path, type) => CampaignPrefab(path) ?? resources?.Invoke(path, type);
        EngineHost.RegisterScene("03_MainMap", () =>
        {
            Camera();
            var mainCamera = GameObject.FindGameObjectWithTag("MainCamera");
            mainCamera.AddComponent<CameraEffects>().mainCamera = mainCamera.GetComponent<UnityEngine.Camera>();
            Add("MainMapScriptsManager", typeof(MainMapScriptsManager));
            Add("ResearchQueue", typeof(ResearchQueueManager), typeof(ResearchQueueUI));
            Add("TechnologyManager", typeof(TechnologyManager));
            var map = Add("TacticalMapManager", typeof(TacticalMapManager)).GetComponent<TacticalMapManager>();
            map.feedbackForm = FeedbackForm();
            // The HQ marker's clips show and hide it as its animator's "open" turns on and off.
            Clips(map.gameObject, () => map.hqMarker.GetComponent<Animator>(), "open", on => map.hqMarker.SetActive(on));
            // The campaign's managers that the battle reads sit under one kept object, and the UI kept with them under
            // another; the map destroys both when the campaign closes.
            map.handlersObject = Add("Handlers", typeof(PersistentManagersHandler));
            foreach (var type in new[] { typeof(PlayerManager), typeof(BattleModifiersManager), typeof(MainCharacterManager), typeof(MainMapData) })
                Child(map.handlersObject, type.Name).AddComponent(type);
            map.persistentUIObjects = Add("PersistentUI", typeof(Persistent));
            map.persistentUIObjects.tag = "persistent";
            // The map: each province (an object named by its id, with its sprite, animators and a 3D twin) has an event
            // position and a settlement.
            map.map3DObject = new GameObject("Map3D");
            var sprites = Add("ProvinceSprites", typeof(ProvinceSpritesManager)).GetComponent<ProvinceSpritesManager>();
            sprites.provinceElements = new List<GameObject>();
            sprites.provincesSpritesAnimators = new List<Animator>();
            sprites.provincesSpritesAnimators3D = new List<Animator>();
            for (int id = 0; id < 26; id++)
            {
                var province = Child(map.map3DObject, id.ToString());
                var graphics = province.AddComponent<ProvinceGraphicsHandler>();
                graphics.provinceRenderer = province.AddComponent<SpriteRenderer>();
                sprites.provinceElements.Add(province);
                sprites.provincesSpritesAnimators.Add(province.AddComponent<Animator>());
                sprites.provincesSpritesAnimators3D.Add(Child(province, "3D").AddComponent<Animator>());
                Child(province, "EventPosition").tag = "EventPosition";
                var settlement = Child(province, "Settlement");
                settlement.tag = "regionSettlement";
                settlement.AddComponent<SpriteRenderer>();
                graphics.settlement = settlement;
            }
            // The settlements on the map's scroll, one per province name, each with its upgrade arrow.
            map.scrollSettlementsContainer = new GameObject("ScrollSettlements");
            var provinces = new System.Xml.XmlDocument();
            provinces.LoadXml(Resources.Load<TextAsset>("XML/Provinces").text);
            foreach (System.Xml.XmlNode name in provinces.SelectNodes("//province/name"))
            {
                var scroll = Child(map.scrollSettlementsContainer, name.InnerText);
                scroll.tag = "ScrollSettlement";
                var arrow = Child(scroll, "UpgradeArrow");
                arrow.tag = "UpgradeArrow";
                arrow.AddComponent<Animator>();
            }
            UI("NewChapterPanel", typeof(NewChapterPanel), typeof(ChapterClips));
            Tutorials();
            // The dialogues' notifications: an icon and a text.
            var notification = EngineHost.CreatePrefab("Notification");
            var element = notification.AddComponent<NotificationElement>();
            element.icon = EngineHost.CreatePrefab("Icon", notification.transform).AddComponent<UnityEngine.UI.Image>();
            element.notification = EngineHost.CreatePrefab("Text", notification.transform).AddComponent<TMPro.TextMeshProUGUI>();
            // The dialogues go on in the research scene, so their manager is kept with the map's persistent UI; its content
            // holds the speakers, their texts and options, closed until a dialogue opens.
            SceneFiller.Panels.Add("DialogueUIManager.content");
            var dialogues = Child(map.persistentUIObjects, "DialogueUIManager").AddComponent<DialogueUIManager>();
            dialogues.notificationPrefab = notification;
            Add("MissionManager", typeof(MissionManager));
            // The panels that end the demo and the prerelease build.
            Add("DemoUI", typeof(DemoUI));
            Icons(Add("Ico", typeof(Ico)).GetComponent<Ico>());
            var labels = Add("ProvincesLabels", typeof(ProvincesLabelsUI)).GetComponent<ProvincesLabelsUI>();
            labels.provinceLabels = new List<ProvinceLabelUI>();
            for (int id = 0; id < 26; id++)
            {
                var label = Child(labels.gameObject, id.ToString()).AddComponent<ProvinceLabelUI>();
                label.ID = id;
                labels.provinceLabels.Add(label);
            }
            // The attack arcs: an arrow and the travel time's label, whose parent is hidden.
            var paths = UI("AttackPaths");
            foreach (string path in AttackPaths.Split(' '))
            {
                var arc = Child(paths, path);
                arc.tag = "AttackArc";
                Child(arc, "Arrow");
                Child(Child(arc, "Label"), "Value").AddComponent<TMPro.TextMeshProUGUI>().text = "1";
            }
            paths.AddComponent<AttackPathsManager>();
            CampaignEvents();
            CampaignProvince();
            CampaignAttacks();
            CampaignOfficers();
        });
        EngineHost.RegisterScene("ProvinceHQ", () =>
        {
            Camera();
            Add("ProvinceInputManager", typeof(ProvinceInputManager), typeof(ProvinceGUIManager));
        });
    }

    /// <summary>
    /// The map's tutorials, whose stages the player steps through with the tutorial's Next button. The map's (0): the
    /// map, then the provinces' stats, whose stage closes their details window as it ends; its end closes it and starts the
    /// governors' tutorial (1), whose end closes it and marks the tutorial done.
    /// </summary>
    static void Tutorials()
    {
        var tutorials = Add("MainMapTutorial", typeof(MainMapTutorial)).GetComponent<MainMapTutorial>();
        var master = new HardCodeLab.TutorialMaster.TutorialMaster();
        var map = Tutorial(master, 2);
        map.stages[1].AddListener(tutorials.CloseStatsDetailWindow);
        map.end.AddListener(tutorials.CloseTutorial);
        map.end.AddListener(tutorials.StartGovernorTutorial);
        var governors = Tutorial(master, 1);
        governors.end.AddListener(tutorials.CloseTutorial);
        governors.end.AddListener(() => AchievementsManager._manager.TutorialDone());
        HardCodeLab.TutorialMaster.TutorialMaster.tutorial = master;
        UI("TutorialNextButton", typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button)).GetComponent<UnityEngine.UI.Button>().onClick.AddListener(master.Next);
    }

    static HardCodeLab.TutorialMaster.Tutorial Tutorial(HardCodeLab.TutorialMaster.TutorialMaster master, int stages)
    {
        var tutorial = new HardCodeLab.TutorialMaster.Tutorial();
        for (int i = 0; i < stages; i++)
            tutorial.stages.Add(new UnityEngine.Events.UnityEvent());
        master.tutorials.Add(tutorial);
        return tutorial;
    }

    /// <summary>The campaign map's prefabs with the components the code takes from them: smoke and fireworks are particles,
    /// a settlement light holds a point light, a burning settlement its fire and smoke.</summary>
    static GameObject CampaignPrefab(string path)
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        switch (path)
        {
            case "TacticalMap/MapManager/Settlements/WhiteSmoke":
            case "TacticalMap/MapManager/Settlements/FireWorks":
                var particles = EngineHost.CreatePrefab(name);
                particles.AddComponent<ParticleSystem>();
                return particles;
            case "TacticalMap/MapManager/Settlements/SettlementLight":
                var light = EngineHost.CreatePrefab(name);
                light.AddComponent<SettlementLight>().pointLight = EngineHost.CreatePrefab("PointLight", light.transform).AddComponent<Light>();
                return light;
            case "TacticalMap/MapManager/Settlements/FireAndSmoke":
                var fire = EngineHost.CreatePrefab(name);
                var manager = fire.AddComponent<FireAndSmokeManager>();
                manager.blackSmoke = EngineHost.CreatePrefab("BlackSmoke", fire.transform).AddComponent<ParticleSystem>();
                manager.whiteSmoke = EngineHost.CreatePrefab("WhiteSmoke", fire.transform).AddComponent<ParticleSystem>();
                manager.fire1 = EngineHost.CreatePrefab("Fire1", fire.transform).AddComponent<ParticleSystem>();
                manager.fire2 = EngineHost.CreatePrefab("Fire2", fire.transform).AddComponent<ParticleSystem>();
                manager.fire3 = EngineHost.CreatePrefab("Fire3", fire.transform).AddComponent<ParticleSystem>();
                manager.pointLight = EngineHost.CreatePrefab("PointLight", fire.transform).AddComponent<Light>();
                return fire;
        }
        return null;
    }

    /// <summary>The map's icon atlas: a blank icon for each key the code looks up (by key, or by position for the
    /// seriousness, rank and news category lists).</summary>
    static void Icons(Ico ico)
    {
        Icons(ico.factions, All<Faction>());
        Icons(ico.factionsFlags, All<Faction>());
        Icons(ico.settlementIcon, All<SettlementType>());
        Icons(ico.settlementSprites, All<SettlementType>());
        Icons(ico.scoutedStatus, All<ScoutedStatus>());
        Icons(ico.randomEvents, All<RandomEventType>());
        Icons(ico.naturalResources, All<NaturalResource>());
        Icons(ico.diplomacyLogos, All<DiplomacyFaction>());
        Icons(ico.battleStats, All<BattleStats>());
        Icons(ico.heimerStats, All<HeimerStats>());
        Icons(ico.eventsSeriousness, new[] { 0, 1, 2, 3 });
        Icons(ico.officersRank, new[] { 0, 1, 2 });
        Icons(ico.newsIcons, new[] { "0", "1", "2", "3", "4", "5", "6" });
        Icons(ico.resources, new[] { "Gold", "Wood", "Stone", "Iron" });
        Icons(ico.provinceStats, new[] { "Gold", "Wood", "Stone", "Iron", "Attack", "Defense", "Espionage", "Authority", "Rebellion", "Happiness", "Population", "Food", "Research" });
        Icons(ico.actionIcon, new[] { "Heimer", "Military", "Reinforcements", "Scouts" });
        Icons(ico.variousMainMap, new[] { "BuildingOff", "BuildingOn", "Burning", "DestroyAssets", "DestroyLumberjack", "DestroyMine", "DestroyQuarry", "HQ", "Loyalty", "RandomEvent", "Resources", "Scouts" });
        Icons(ico.variousPerks, new[] { "AbilitiesCost", "AssetsCosts", "Critical", "Diplomacy", "TowerIron", "TowerStone", "TowerWood" });
        Icons(ico.towerAbilities, new[] { "FlamingArrows", "PoisonArrows" });
    }

    static IEnumerable<T> All<T>() => (T[])Enum.GetValues(typeof(T));

    static void Icons<TKey>(SerializableDictionary<TKey, Sprite> icons, IEnumerable<TKey> keys)
    {
        foreach (TKey key in new HashSet<TKey>(keys))
            icons.Add(key, Sprite.Create(new Texture2D(1, 1) { name = key.ToString() }, new Rect(0, 0, 1, 1), Vector2.zero));
    }

    /// <summary>A root UI object of the scene.</summary>
    static GameObject UI(string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    /// <summary>A UI child object of the scene.</summary>
    static GameObject Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        child.AddComponent<RectTransform>();
        child.transform.SetParent(parent.transform, false);
        return child;
    }
}

/// <summary>
/// The chapter panel's animation clips, which the engine's Animator stand-in does not play: the opening clip shows the
/// panel, the closing clip hides it and its event calls NewChapterPanel.StartChapter as the panel closes.
/// </summary>
public class ChapterClips : MonoBehaviour
{
    NewChapterPanel panel;
    bool open;

    void Update()
    {
        panel ??= GetComponent<NewChapterPanel>();
        if (open != panel.panelOpen)
            panel.chapterAnimator.gameObject.SetActive(panel.panelOpen);
        if (open && !panel.panelOpen)
            panel.StartChapter();
        open = panel.panelOpen;
    }
}
