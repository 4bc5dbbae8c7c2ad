using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap's attacks and scouting: the ongoing actions' list, the battle panel's perks, and the short
    /// tutorial of the help button.</summary>
    static void CampaignAttacks()
    {
        SceneFiller.Sizes["OngoingActionPanelUI.actions"] = 8;
        SceneFiller.Sizes["FullBattlePanel.perksElements"] = 15;
        UI("MicroTutorial", typeof(MicroTutorial));
    }
}
