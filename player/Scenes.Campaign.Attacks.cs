using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap's attacks and scouting: the ongoing actions' list, the battle panel's perks, and the short
    /// tutorial of the help button.</summary>
    static void CampaignAttacks()
    {
        SceneFiller.Sizes["OngoingActionPanelUI.actions"] = 8;
        SceneFiller.Sizes["FullBattlePanel.perksElements"] = 15;
        // The battle's consequences (occupy or pillage) are in their content panel, closed until a won battle opens it.
        SceneFiller.Panels.Add("BattleConsequencesUI.contentPanel");
        UI("MicroTutorial", typeof(MicroTutorial));
    }
}
