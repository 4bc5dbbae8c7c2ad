using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap's province events: espionage, rebellion and quelling, random events and the tributes.</summary>
    static void CampaignEvents()
    {
        // The tribute panel's five failed payment markers.
        SceneFiller.Sizes["TributesUIManager.failedPayments"] = 5;
        // The tribute panel holds its buttons, closed until a tribute is due or predicted.
        SceneFiller.Panels.Add("TributesUIManager.tributePanel");
        // The tribute counter's panel holds its button and its value, hidden while no tribute is under way.
        SceneFiller.Panels.Add("TributesTimerUIManager.timerPanel");
        // The espionage report's rows: a turn's detected events (at most one a province) and its spy news.
        SceneFiller.Sizes["EspionagePanelUI.newsElements"] = 30;
        // The province panel's event buttons: its random events, then its rebels' events (one of each kind at a time).
        SceneFiller.Sizes["ProvincePanelGUI.events"] = 8;
        // The bar of the random events under way.
        SceneFiller.Sizes["RandomEventsBarUI.activeEvents"] = 5;
    }
}
