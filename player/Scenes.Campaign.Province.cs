using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap's province panels: the province objects take the player's clicks and have military labels,
    /// the stat details list their modifier rows, the building queue has a button per asset and six queue slots, the
    /// governor's build order its four categories, the summary a row per province, and the officers' and news lists
    /// their entry prefabs.</summary>
    static void CampaignProvince()
    {
        foreach (Transform province in GameObject.Find("Map3D").transform)
            province.gameObject.AddComponent<ProvinceInteractor>();
        // The military labels, one per province (named by its id), show what a reinforcement would move.
        var military = UI("MilitaryLabels", typeof(MilitaryLabelsManager));
        for (int id = 0; id < 26; id++)
            Child(military, id.ToString()).AddComponent<MilitaryLabelsElement>().provinceID = id;
        // The province panel's tax slider: whole percents from 0 to 50, around the 25 % that leaves happiness unchanged
        // (Province.HappinessModifierFromTaxes).
        var panel = UI("ProvincePanel", typeof(ProvincePanelGUI)).GetComponent<ProvincePanelGUI>();
        panel.taxSlider = Child(panel.gameObject, "taxSlider").AddComponent<UnityEngine.UI.Slider>();
        panel.taxSlider.wholeNumbers = true;
        panel.taxSlider.maxValue = 50;
        var assets = new XmlDocument();
        assets.LoadXml(Resources.Load<TextAsset>("TacticalMap/DataFiles/Assets").text);
        var names = new List<string>();
        foreach (XmlNode name in assets.SelectNodes("//asset/name"))
            names.Add(name.InnerText);
        Icons(((Ico)UnityEngine.Object.FindObjectOfType(typeof(Ico))).provinceAssets, names);
        // Each modifier row is found by its tag, its texts and arrow by their names.
        var stats = UI("StatDetails", typeof(StatDetailsPanelUI));
        for (int i = 0; i < 12; i++)
        {
            var row = Child(stats, "Modifier" + i);
            row.tag = "Modifier";
            Child(row, "Cause").AddComponent<TMPro.TextMeshProUGUI>();
            Child(row, "Value").AddComponent<TMPro.TextMeshProUGUI>();
            Child(row, "UpIcon").AddComponent<UnityEngine.UI.Image>();
        }
        SceneFiller.Sizes["BuildingQueueUI.mods"] = SceneFiller.Sizes["BuildingQueueUI.modsValues"] = 4;
        var queue = UI("BuildingQueue", typeof(BuildingQueueUI)).GetComponent<BuildingQueueUI>();
        queue.assetsToEnqueue = new List<AssetToEnqueue>();
        foreach (string name in names)
        {
            var asset = Child(queue.gameObject, name).AddComponent<AssetToEnqueue>();
            asset.asset = name;
            queue.assetsToEnqueue.Add(asset);
        }
        queue.assetsInQueue = new List<AssetInQueue>();
        for (int i = 0; i < 6; i++)
            queue.assetsInQueue.Add(Child(queue.gameObject, "Slot" + i).AddComponent<AssetInQueue>());
        var priorities = UI("PriorityQueues", typeof(PriorityQueuesUI)).GetComponent<PriorityQueuesUI>();
        priorities.militaryPriorityUI = Priority(priorities, "Military", 0);
        priorities.genericPriorityUI = Priority(priorities, "Generic", 1);
        priorities.foodPriorityUI = Priority(priorities, "Food", 2);
        priorities.economyPriorityUI = Priority(priorities, "Economy", 3);
        priorities.militaryPriority = (RectTransform)priorities.militaryPriorityUI.transform;
        priorities.genericPriority = (RectTransform)priorities.genericPriorityUI.transform;
        priorities.foodPriority = (RectTransform)priorities.foodPriorityUI.transform;
        priorities.economyPriority = (RectTransform)priorities.economyPriorityUI.transform;
        // An officer's portrait shows one of each part (as many as OfficersManager draws from), the governor's among them.
        foreach (var parts in new[] { ("heads", 3), ("bodies", 6), ("eyes", 7), ("mouths", 3), ("noses", 3), ("scars", 4), ("hair", 13), ("facialHair", 12), ("hats", 4), ("accessories", 2) })
            SceneFiller.Sizes["OfficerPortraitManager." + parts.Item1] = parts.Item2;
        // The officers' list (a governor is picked from it) makes an entry per officer from its prefab.
        var preview = EngineHost.CreatePrefab("OfficerPreview");
        preview.AddComponent<RectTransform>();
        preview.AddComponent<OfficerPreviewPlaceholder>();
        SceneFiller.FillPrefab(preview);
        UI("OfficersScroll", typeof(OfficersScrollPanelUI)).GetComponent<OfficersScrollPanelUI>().previewPrefab = preview;
        // The provinces' summary: a row per province and a sorting arrow per column.
        SceneFiller.Sizes["ProvinceSummaryUI.arrows"] = System.Enum.GetValues(typeof(ProvinceSorting)).Length;
        var summary = UI("ProvinceSummary", typeof(ProvinceSummaryUI)).GetComponent<ProvinceSummaryUI>();
        summary.provinceEntries = new List<ProvinceSummaryUIEntry>();
        for (int id = 0; id < 26; id++)
            summary.provinceEntries.Add(Child(summary.gameObject, "Entry" + id).AddComponent<ProvinceSummaryUIEntry>());
        // The news list makes its entries from a prefab.
        var news = EngineHost.CreatePrefab("News");
        news.AddComponent<RectTransform>();
        news.AddComponent<NewsElement>();
        SceneFiller.FillPrefab(news);
        UI("News", typeof(NewsPanelManager)).GetComponent<NewsPanelManager>().newsPrefab = news;
    }

    static PriorityQueueElement Priority(PriorityQueuesUI queue, string name, int category)
    {
        var element = Child(queue.gameObject, name).AddComponent<PriorityQueueElement>();
        element.queue = queue;
        element.category = category;
        return element;
    }
}
