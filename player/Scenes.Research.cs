using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>05_Research: the campaign's technology tree.</summary>
    static void ResearchScenes()
    {
        foreach (string tabs in new[] { "TechTreeUIManager.tiersLines", "TechTreeUIManager.categoryCanvas", "TechTreeUIManager.tabElements" })
            SceneFiller.Sizes[tabs] = 3;
        SceneFiller.Sizes["TechTreeUIManager.tickedHalos"] = 1;
        SceneFiller.Sizes["TechTreeUIManager.techsMaterials"] = 2;
        SceneFiller.Unset.Add("TechElement.nextInLine");
        EngineHost.RegisterScene("05_Research", () =>
        {
            Camera();
            var tree = UI("TechTree", typeof(TechTreeUIManager)).GetComponent<TechTreeUIManager>();
            tree.linesTextures.Add(new Texture2D(1, 1) { name = "Line" });
            // Each technology of the tree is a button; lines lead from it to the ones that require it.
            var technologies = new XmlDocument();
            technologies.LoadXml(Resources.Load<TextAsset>("XML/Technologies").text);
            var elements = new Dictionary<string, TechElement>();
            var benefits = new HashSet<string>();
            foreach (XmlNode tech in technologies.SelectNodes("technologies/tech"))
            {
                var element = Child(tree.gameObject, "Tech_" + tech["id"].InnerText).AddComponent<TechElement>();
                element.ID = tech["id"].InnerText;
                element.nextOnesInLine = new List<TechElement>();
                elements.Add(element.ID, element);
                if (tech["val"] != null)
                    benefits.Add(tech["tech"].InnerText);
            }
            foreach (XmlNode tech in technologies.SelectNodes("technologies/tech[required]"))
                elements[tech["required"].InnerText].nextOnesInLine.Add(elements[tech["id"].InnerText]);
            // The benefit icons of the technologies that improve a statistic.
            tree.icons = new ResearchIconsStats();
            Icons(tree.icons, benefits);
            // The panels set themselves up on the scripts manager's events, to which they subscribe in their Start: it comes last.
            UI("TechDetailsPanel", typeof(TechDetailsPanel));
            UI("DialogBox", typeof(DialogBoxUI));
            FeedbackForm();
            Add("ResearchScriptsManager", typeof(ResearchScriptsManager));
        });
    }
}
