using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    public const string ShowBoot = "00_ShowBoot";

    /// <summary>02_ArcadeMenu, and the show build's starter scenes.</summary>
    static void ArcadeScenes()
    {
        // The stars of each difficulty and the tech tree's tabs (the leaderboard summary's rows are the main menu's).
        foreach (string list in new[] { "easyStars", "intermediateStars", "hardcoreStars" })
            SceneFiller.Sizes["ArcadeUIManager." + list] = 3;
        foreach (string list in new[] { "tiersLines", "categoryCanvas", "tabElements" })
            SceneFiller.Sizes["TechTreeArcadeUIManager." + list] = 3;
        SceneFiller.Sizes["TechTreeArcadeUIManager.linesTextures"] = 1;
        SceneFiller.Sizes["TechTreeArcadeUIManager.tickedHalos"] = 1;
        SceneFiller.Sizes["TechTreeArcadeUIManager.techsMaterials"] = 2;
        // The tree draws no arrows between its technologies.
        SceneFiller.Unset.Add("ArcadeTechElement.nextInLine");

        EngineHost.RegisterScene("02_ArcadeMenu", () =>
        {
            Camera();
            // The arcade save and the arcade research live as long as the arcade screen and its battles.
            Add("ArcadeManager", typeof(ArcadeManager));
            Add("ArcadeTechManager", typeof(ArcadeTechManager));
            var ui = Add("ArcadeUIManager", typeof(ArcadeUIManager), typeof(ArcadeMenuManager), typeof(AssetsBundleManager)).GetComponent<ArcadeUIManager>();
            // The map list's pooled rows, one for each map the arcade knows (IDs 0 to 27).
            ui.contentPanelTransform = Add("MapsContent").transform;
            ui.mapElements = new List<ArcadeMapUIElement>();
            for (int i = 0; i < 28; i++)
            {
                var element = Add("MapElement_" + i, typeof(ArcadeMapUIElement));
                element.transform.SetParent(ui.contentPanelTransform, false);
                ui.mapElements.Add(element.GetComponent<ArcadeMapUIElement>());
            }
            ui.mapElementPrefab = EngineHost.CreatePrefab("MapElement");
            ui.mapElementPrefab.AddComponent<ArcadeMapUIElement>();

            // The research screen: one element per technology of the tree, each with its button and halo.
            var tree = Add("ArcadeResearchCanvas", typeof(TechTreeArcadeUIManager)).GetComponent<TechTreeArcadeUIManager>();
            foreach (string id in TechIDs)
            {
                var element = Add("Tech_" + id, typeof(ArcadeTechElement));
                element.transform.SetParent(tree.transform, false);
                element.GetComponent<ArcadeTechElement>().ID = id;
                Add("TechnologyButton", typeof(Image), typeof(Button)).transform.SetParent(element.transform, false);
                Add("ResearchedHalo", typeof(Image)).transform.SetParent(element.transform, false);
            }
            foreach (string benefit in new[] { "TowerDamage", "TowerRange", "TowerFireRate", "TowerArmor", "TowerHealth", "TowerBuildingCosts", "BuildersNumber", "WoodProduction", "StoneProduction", "IronProduction", "CastleHealth" })
                tree.icons.Add(benefit, new Sprite { name = benefit });
        });
        // The show build's mailing-list form: the social panel's EGX panel holds its e-mail field, the list's toggle and its buttons.
        foreach (string control in new[] { "inputField", "toggleList", "confirmButton", "closeEGXPanel" })
            SceneFiller.Within["SocialPanel." + control] = "SocialPanel.EGXpanel";
        // The show build: PreStarter and the persistent services, then a starter whose key press (or dialogue) starts a battle,
        // and whose keys play the show's videos.
        EngineHost.RegisterScene(ShowBoot, () =>
        {
            BootScene(typeof(PreStarter));
            // SaveLoadManager reaches the audio manager through the full boot's starter, which here stays switched off.
            Add("AlphaStarter", typeof(AlphaStarter)).GetComponent<AlphaStarter>().enabled = false;
        });
        foreach (string starter in new[] { "EGXBetaStarter", "NewBetaStarter" })
            EngineHost.RegisterScene(starter, () =>
            {
                Camera();
                Add("BetaStarter", typeof(BetaStarter));
                Add("BetaDialogueUIManager", typeof(BetaDialogueUIManager));
                Add("EGXVideoPlayer", typeof(EGXVideoPlayer));
            });
    }

    /// <summary>The technologies the arcade research screen shows (Research/Technologies).</summary>
    static readonly string[] TechIDs =
    {
        "0001", "0011", "0022", "0032", "0043", "0053", "0004", "0014", "0101", "0111", "0121", "0131", "0141", "0151", "0161", "0171", "0181", "0191", "0201", "0211", "0221", "0231", "0241", "0212", "0213", "0251", "0252", "0262", "0253", "0273", "0283", "0293", "0264", "0274", "0284", "0265",
        "1051", "1101", "1111", "1121", "1131", "1141", "1151",
        "2001", "2011", "2022", "2042", "2101", "2111", "2121", "2131", "2141", "2201", "2202", "2203", "2212", "2222",
    };
}
