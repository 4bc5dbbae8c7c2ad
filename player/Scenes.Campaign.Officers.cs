using UnityEngine;

public static partial class Scenes
{
    /// <summary>03_MainMap's officers, their battle board and the hero: an officer's card shows five stars a row, a
    /// row per trait and per trait modifier; the board has three seats, its perks and the manager of its totals.</summary>
    static void CampaignOfficers()
    {
        foreach (string stars in new[] { "damageStars", "rangeStars", "fireRateStars", "moralStars", "militaryStars", "socialStars", "economyStars", "loyaltyStars" })
            SceneFiller.Sizes["OfficerUIPanel." + stars] = 5;
        SceneFiller.Sizes["OfficerUIPanel.traitsElements"] = SceneFiller.Sizes["OfficerUIPanel.modifiersElements"] = 4;
        foreach (string seats in new[] { "seats", "seatOutlines", "seatOfficers" })
            SceneFiller.Sizes["OfficersBoardManagerUI." + seats] = 3;
        SceneFiller.Sizes["OfficersBoardManagerUI.perksElements"] = 6;
        if (Object.FindObjectOfType(typeof(BoardManager)) == null)
            Add("BoardManager", typeof(BoardManager));
    }
}
