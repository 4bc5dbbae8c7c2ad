using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>01_MainMenu: the menu, its three save slots and the panels it opens.</summary>
    static void MenuScenes()
    {
        // The friends' top three of each board on the menu.
        foreach (string mode in new[] { "Campaign", "Sandbox", "Arcade", "Map" })
            foreach (string rows in new[] { "ranks", "names", "scores" })
                SceneFiller.Sizes["LeaderboardSummaryUI." + rows + mode] = 3;
        foreach (string mode in new[] { "campaign", "sandbox", "arcade", "map" })
            SceneFiller.Sizes["LeaderboardSummaryUI." + mode + "Medals"] = 3;
        EngineHost.RegisterScene("01_MainMenu", () =>
        {
            Camera();
            var menu = Add("MainMenuManager", typeof(MainMenuManager)).GetComponent<MainMenuManager>();
            menu.saveSlots = new List<SaveSlotUIElement>();
            for (int i = 0; i < 3; i++)
                menu.saveSlots.Add(Add("SaveSlot_" + i, typeof(SaveSlotUIElement)).GetComponent<SaveSlotUIElement>());
            // The optional challenges start ticked, as the picker's own flags do.
            menu.cdp = Add("CampaignDifficultyPicker", typeof(CampaignDifficultyPicker)).GetComponent<CampaignDifficultyPicker>();
            menu.cdp.optionalRiots = Ticked(menu.cdp.gameObject, "optionalRiots");
            menu.cdp.optionalTributes = Ticked(menu.cdp.gameObject, "optionalTributes");
            // The demo's welcome panel is hidden until the demo opens it.
            menu.demoUI = Add("DemoUI", typeof(DemoUIMainMenu)).GetComponent<DemoUIMainMenu>();
            menu.demoUI.panel = new GameObject("panel");
            menu.demoUI.panel.transform.SetParent(menu.demoUI.transform, false);
            menu.demoUI.panel.SetActive(false);
            Add("LeaderboardSummary", typeof(LeaderboardSummaryUI));
            Add("PrivacyButton", typeof(Image), typeof(Button), typeof(OptOutHandler));
        });
    }

    static Toggle Ticked(GameObject parent, string name)
    {
        var toggle = new GameObject(name).AddComponent<Toggle>();
        toggle.transform.SetParent(parent.transform, false);
        toggle.isOn = true;
        return toggle;
    }
}
