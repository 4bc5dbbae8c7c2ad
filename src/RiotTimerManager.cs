/*
 * Runs the riot countdown. It advances the countdown each turn, lengthens it when a province is
 * won and shortens it when one is lost. It then recomputes a turn modifier from folk relations
 * and, during an active campaign, from progress on the current chapter's objectives. All counter
 * state lives in GameDataManager._gm; this class only changes it and then pushes the remaining and
 * total turns to riotTimerUI. Every timer change is followed by CalculateModifier and then the UI
 * update, so the display shows the values after the change. ModifierFromObjectives and
 * ModifierFromFolks recompute the same two parts separately and return them without storing
 * anything, using different weights.
 */
using UnityEngine;

public class RiotTimerManager : MonoBehaviour
{
    /// <summary>
    /// Receives the remaining and total turn counts after each timer change; it must be assigned,
    /// since every gated update path calls it.
    /// </summary>
    public RiotTimerUI riotTimerUI;
    /// <summary>
    /// Reads the remaining turns straight from the game data manager, without the riot or campaign
    /// checks the other methods apply.
    /// </summary>
    public int TurnsToRiot()
    {
        return GameDataManager._gm.TurnsToRiot();
    }

    /// <summary>
    /// Advances the timer by one turn only when riots are enabled and a campaign manager exists.
    /// With a campaign running, it also requires that the campaign's riots are not yet over. If any
    /// check fails, nothing changes and the UI is not refreshed.
    /// </summary>
    public void NewTurn()
    {
        if (GameDataManager._gm.hasRiots && CampaignManager.campaign != null)
        {
            if (!CampaignManager.campaign.IsCampaignActive())
            {
                // Passing the turn first means the modifier and the UI both see the reduced count.
                GameDataManager._gm.PassRiotTurn();
                CalculateModifier();
                riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(), GameDataManager._gm.TotalTimerTurns());
            }
            else
            {
                if (!CampaignManager.campaign._data.riotsAreOver)
                {
                    GameDataManager._gm.PassRiotTurn();
                    CalculateModifier();
                    riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(), GameDataManager._gm.TotalTimerTurns());
                }
            }
        }
    }

    /// <summary>
    /// Delays the next riot by an amount that shrinks with difficulty: 12 turns at 0, 9 at 1 and 6
    /// at 2. The riot and campaign checks are the same ones NewTurn uses.
    /// </summary>
    public void ConqueredProvince()
    {
        if (GameDataManager._gm.hasRiots)
        {
            // Ends up true when no campaign is active, or when an active campaign's riots are not
            // over; a missing campaign manager skips everything below.
            bool valid = false;
            if (CampaignManager.campaign != null)
            {
                if (!CampaignManager.campaign.IsCampaignActive())
                {
                    valid = true;
                }
                else
                {
                    if (!CampaignManager.campaign._data.riotsAreOver)
                    {
                        valid = true;
                    }
                    else
                    {
                        valid = false;
                    }
                }

                if (valid)
                {
                    // A difficulty value other than 0, 1 or 2 matches no case, so the timer and
                    // news stay unchanged, but the modifier is still recomputed and the UI
                    // refreshed.
                    switch (Difficulty.diff.chosenDifficulty)
                    {
                        case 0:
                            GameDataManager._gm.TimerTurns(12);
                            // The headline and body both carry a #A marker, and each string array
                            // repeats the same count given to TimerTurns, so the news text matches
                            // the applied change; keep them in step when editing an amount.
                            TacticalMapManager.tmm.AddNews(3, "Next riot delayed by #A turns", new string[] { "12" },
                                                           "Due to the new province conquered, the occurrence of the next riot has been delayed by #A turns", new string[] { "12" });
                            break;
                        case 1:
                            GameDataManager._gm.TimerTurns(9);
                            TacticalMapManager.tmm.AddNews(3, "Next riot delayed by #A turns", new string[] { "9" },
                                                          "Due to the new province conquered, the occurrence of the next riot has been delayed by #A turns", new string[] { "9" });
                            break;
                        case 2:
                            
                            GameDataManager._gm.TimerTurns(6);
                            TacticalMapManager.tmm.AddNews(3, "Next riot delayed by #A turns", new string[] { "6" }, 
                                                           "Due to the new province conquered, the occurrence of the next riot has been delayed by #A turns", new string[] { "6" });
                            break;
                    }

                    // Recomputed after the timer change so the stored modifier reflects the new
                    // state before the UI reads the totals.
                    CalculateModifier();
                    riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(), GameDataManager._gm.TotalTimerTurns());
                }
            }
        }
    }

    /// <summary>
    /// Mirrors ConqueredProvince with negative amounts, so harder settings cost more time: 2 turns
    /// at 0, 4 at 1 and 5 at 2. The news reports the magnitude as a positive number.
    /// </summary>
    public void LostProvince()
    {
        if (GameDataManager._gm.hasRiots)
        {
            bool valid = false;
            if (CampaignManager.campaign != null)
            {
                if (!CampaignManager.campaign.IsCampaignActive())
                {
                    valid = true;
                }
                else
                {
                    if (!CampaignManager.campaign._data.riotsAreOver)
                    {
                        valid = true;
                    }
                    else
                    {
                        valid = false;
                    }
                }

                if (valid)
                {
                    switch (Difficulty.diff.chosenDifficulty)
                    {
                        case 0:
                            // A negative argument to TimerTurns is how the countdown gets shorter.
                            GameDataManager._gm.TimerTurns(-2);
                            TacticalMapManager.tmm.AddNews(3, "Time to next riot shortened by #A turns", new string[] { "2" },
                                                          "Having lost a province, the occurrence time of the next riot has been shortened by #A turns", new string[] { "2" });
                            break;
                        case 1:
                            GameDataManager._gm.TimerTurns(-4);
                            TacticalMapManager.tmm.AddNews(3, "Time to next riot shortened by #A turns", new string[] { "4" },
                                                          "Having lost a province, the occurrence time of the next riot has been shortened by #A turns", new string[] { "4" });
                            break;
                        case 2:
                            GameDataManager._gm.TimerTurns(-5);
                            TacticalMapManager.tmm.AddNews(3, "Time to next riot shortened by #A turns", new string[] { "5" },
                                                          "Having lost a province, the occurrence time of the next riot has been shortened by #A turns", new string[] { "5" });
                            break;
                    }

                    CalculateModifier();
                    riotTimerUI.UpdateTurn(GameDataManager._gm.TurnsToRiot(), GameDataManager._gm.TotalTimerTurns());
                }
                
            }
        }
    }

    /// <summary>
    /// Builds a modifier from two parts, a folk-relations part and, while a campaign is active, an
    /// objective-progress part, and hands the sum to the game data manager instead of returning it.
    /// </summary>
    public void CalculateModifier()
    {
        int modifier = 0;
        // Folk relations below 50 give a penalty and 50 or more gives a bonus, one step per 10
        // points away from 50.
        if(GameDataManager._gm.Heimer().relationsWithFolks < 50)
        {
            // Floor on the penalty side rounds the magnitude down: relations 23 gives (50 - 23) /
            // 10 = 2.7, floored to 2, so the modifier is -2. Relations 49 gives 0.1, floored to 0,
            // so no penalty.
            modifier -= Mathf.FloorToInt((50f - GameDataManager._gm.Heimer().relationsWithFolks) / 10f);
        }
        else
        {
            // Ceiling on the bonus side rounds up: relations 67 gives 1.7, which becomes +2, and
            // relations 51 already gives +1. Exactly 50 gives 0.
            modifier += Mathf.CeilToInt((GameDataManager._gm.Heimer().relationsWithFolks - 50f) / 10f);
        }

        // Without an active campaign only the folk part is used.
        if (CampaignManager.campaign.IsCampaignActive())   //If the campaign is running, we use specific objective requirements to calculate the modifier
        {
            // The unlocked chapter selects the checklist; in each case totalValues must equal the
            // number of checks that can add to partial, or the ratio below is skewed.
            int chapter = CampaignManager.campaign.UnlockedChapter();
            int totalValues = 0;
            int partial = 0;

            switch (chapter)
            {
                // Each of the six provinces can score twice, once for being held by owner 1 and
                // again if it is also held with rebellious activity under 10.
                case 1: //6 provinces + their unrest * 2 = 12 values
                    totalValues = 12;
        
                    // Owner value 1 is the ownership test used by every province check in this
                    // method.
                    if (ProvinceAccess.pa.GetOwner(0) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(0) == 1 && ProvinceAccess.pa.GetRebelliousActivity(0) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(6) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(6) == 1 && ProvinceAccess.pa.GetRebelliousActivity(6) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(4) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(4) == 1 && ProvinceAccess.pa.GetRebelliousActivity(4) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(3) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(3) == 1 && ProvinceAccess.pa.GetRebelliousActivity(3) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(1) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(1) == 1 && ProvinceAccess.pa.GetRebelliousActivity(1) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(2) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(2) == 1 && ProvinceAccess.pa.GetRebelliousActivity(2) < 10)
                        partial++;

                    break;

                // Five province holdings, at least 3 quarries, at least 3 mines, and one
                // conditional point.
                case 2:
                    totalValues = 8; // 5 provinces + 3 objectives

                    if (ProvinceAccess.pa.GetOwner(5) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(7) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(9) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(16) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(17) == 1)
                        partial++;

                    if (CampaignManager.campaign.Quarries() >= 3)
                        partial++;

                    if (CampaignManager.campaign.Mines() >= 3)
                        partial++;

                    // The point from province 16 can only be earned after this dialogue. The
                    // ruling choice decides whether its authority without guards or its happiness
                    // must reach 50.
                    if(CampaignManager.campaign.DialogAboutGriselda())
                    {
                        if(CampaignManager.campaign.RuleThroughAuthority())
                        {
                            if(ProvinceAccess.pa.GetAuthorityNoGuards(16) >= 50)
                            {
                                partial++;
                            }
                        }
                        else
                        {
                            if(ProvinceAccess.pa.GetHappiness(16) >= 50)
                            {
                                partial++;
                            }
                        }
                    }

                    break;
                case 3:
                    // Chapter 3 counts five provinces, three building thresholds and one point
                    // that depends on a decision.
                    totalValues = 9; // 5 provinces + alliance decision + farm + pasture + command post

                    if (ProvinceAccess.pa.GetOwner(10) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(11) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(12) == 1)
                        partial++;

                    if(ProvinceAccess.pa.GetOwner(13) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(14) == 1)
                        partial++;

                    if (CampaignManager.campaign.FarmLevels() >= 5) 
                        partial++;

                    if (CampaignManager.campaign.PastureLevels() >= 5)
                        partial++;

                    if (CampaignManager.campaign.MaxCommandPostLevel() >= 3)
                        partial++;

                    // Same pattern as chapter 2, but using averages across provinces and only
                    // after this decision has been taken.
                    if(CampaignManager.campaign.DecitionWithRebelTaken())
                    {
                        if(CampaignManager.campaign.RuleThroughAuthority())
                        {
                            if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 50)
                            {
                                partial++;
                            }
                        }
                        else
                        {
                            if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 50)
                            {
                                partial++;
                            }
                        }
                    }
                    break;

                case 4:
                    // Chapter 4 has no gating decision; the ruling choice alone picks which
                    // average must reach 60.
                    totalValues = 8; // 5 provinces + 3 province defends and misc

                    if (ProvinceAccess.pa.GetOwner(8) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(15) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(22) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(23) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(24) == 1)
                        partial++;

                    if (CampaignManager.campaign.FortificationLevelsInBlockFour() >= 7)
                        partial++;

                    if(CampaignManager.campaign.RuleThroughAuthority())
                    {
                        if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 60)
                        {
                            partial++;
                        }
                    }
                    else
                    {
                        if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 60)
                        {
                            partial++;
                        }
                    }

                    // Inclusive limit: an average rebellious activity of exactly 10 still earns
                    // the point.
                    if(ProvinceAccess.pa.GetAverageRebelliousActivity() <= 10)
                    {
                        partial++;
                    }

                    break;
                case 5:
                    // The fifth chapter: four provinces, an average defense of at least 50, and
                    // one combined condition.
                    totalValues = 6; // 4 provinces + 2 objectives

                    if (ProvinceAccess.pa.GetOwner(19) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(20) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(21) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(22) == 1)
                        partial++;

                    if(CampaignManager.campaign.GetAverageDefenseBlockFive() >= 50)
                        partial++;

                    // Both conditions must hold; the infrastructure level is read from index 21 of
                    // the game data manager's province list.
                    if (CampaignManager.campaign.TankMet() && GameDataManager._gm.Provinces()[21].infrastructuresLvl >= 2)
                        partial++;

                    break;
            }

            // Share of objectives met, for example 4 of 9 is about 0.44. For a chapter outside 1
            // to 5, totalValues stays 0, and 0 / 0 in float is NaN. Every comparison below is then
            // false, so no objective bonus is added.
            float result = (float)partial / (float)totalValues;

            // Bands: under 0.25 adds nothing, 0.25 to 0.5 adds 2, above 0.5 up to 0.75 adds 3, and
            // above 0.75 adds 5. So 6 of 8 (0.75) adds 3, while 7 of 8 adds 5.
            if (result >= 0.25f && result <= 0.5f)
            {
                modifier += 2;
            }
            else if (result > 0.5f && result <= 0.75f)
            {
                modifier += 3;
            }
            else if (result > 0.75f)
            {
                modifier += 5;
            }
        }

        // Stores the combined modifier; nothing is returned, so callers read the effect through
        // the game data manager.
        GameDataManager._gm.SetModifierToTurns(modifier);
    }

    /// <summary>
    /// Repeats the objective checklist from CalculateModifier but returns only that part, stores
    /// nothing and ignores folk relations. A change to a chapter's checks has to be made in both
    /// methods to keep them agreeing.
    /// </summary>
    public int ModifierFromObjectives()
    {
        int modifier = 0;
        // With no active campaign the result is 0.
        if (CampaignManager.campaign.IsCampaignActive())   //If the campaign is running, we use specific objective requirements to calculate the modifier
        {
            int chapter = CampaignManager.campaign.UnlockedChapter();
            int totalValues = 0;
            int partial = 0;

            switch (chapter)
            {
                case 1: //6 provinces + their unrest * 2 = 12 values
                    totalValues = 12;

                    if (ProvinceAccess.pa.GetOwner(0) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(0) == 1 && ProvinceAccess.pa.GetRebelliousActivity(0) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(6) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(6) == 1 && ProvinceAccess.pa.GetRebelliousActivity(6) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(4) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(4) == 1 && ProvinceAccess.pa.GetRebelliousActivity(4) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(3) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(3) == 1 && ProvinceAccess.pa.GetRebelliousActivity(3) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(1) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(1) == 1 && ProvinceAccess.pa.GetRebelliousActivity(1) < 10)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(2) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(2) == 1 && ProvinceAccess.pa.GetRebelliousActivity(2) < 10)
                        partial++;

                    break;

                case 2:
                    totalValues = 8; // 5 provinces + 3 objectives

                    if (ProvinceAccess.pa.GetOwner(5) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(7) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(9) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(16) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(17) == 1)
                        partial++;

                    if (CampaignManager.campaign.Quarries() >= 3)
                        partial++;

                    if (CampaignManager.campaign.Mines() >= 3)
                        partial++;

                    if (CampaignManager.campaign.DialogAboutGriselda())
                    {
                        if (CampaignManager.campaign.RuleThroughAuthority())
                        {
                            if (ProvinceAccess.pa.GetAuthorityNoGuards(16) >= 50)
                            {
                                partial++;
                            }
                        }
                        else
                        {
                            if (ProvinceAccess.pa.GetHappiness(16) >= 50)
                            {
                                partial++;
                            }
                        }
                    }

                    break;
                case 3:
                    totalValues = 9; // 5 provinces + alliance decision + farm + pasture + command post

                    if (ProvinceAccess.pa.GetOwner(10) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(11) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(12) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(13) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(14) == 1)
                        partial++;

                    if (CampaignManager.campaign.FarmLevels() >= 5)
                        partial++;

                    if (CampaignManager.campaign.PastureLevels() >= 5)
                        partial++;

                    if (CampaignManager.campaign.MaxCommandPostLevel() >= 3)
                        partial++;

                    if (CampaignManager.campaign.DecitionWithRebelTaken())
                    {
                        if (CampaignManager.campaign.RuleThroughAuthority())
                        {
                            if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 50)
                            {
                                partial++;
                            }
                        }
                        else
                        {
                            if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 50)
                            {
                                partial++;
                            }
                        }
                    }
                    break;

                case 4:
                    totalValues = 8; // 5 provinces + 3 province defends and misc

                    if (ProvinceAccess.pa.GetOwner(8) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(15) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(22) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(23) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(24) == 1)
                        partial++;

                    if (CampaignManager.campaign.FortificationLevelsInBlockFour() >= 7)
                        partial++;

                    if (CampaignManager.campaign.RuleThroughAuthority())
                    {
                        if (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 60)
                        {
                            partial++;
                        }
                    }
                    else
                    {
                        if (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 60)
                        {
                            partial++;
                        }
                    }

                    if (ProvinceAccess.pa.GetAverageRebelliousActivity() <= 10)
                    {
                        partial++;
                    }

                    break;
                case 5:
                    totalValues = 6; // 4 provinces + 2 objectives

                    if (ProvinceAccess.pa.GetOwner(19) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(20) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(21) == 1)
                        partial++;

                    if (ProvinceAccess.pa.GetOwner(22) == 1)
                        partial++;

                    if (CampaignManager.campaign.GetAverageDefenseBlockFive() >= 50)
                        partial++;

                    if (CampaignManager.campaign.TankMet() && GameDataManager._gm.Provinces()[21].infrastructuresLvl >= 2)
                        partial++;

                    break;
            }

            // The same ratio and NaN behaviour as in CalculateModifier.
            float result = (float)partial / (float)totalValues;

            if (result >= 0.25f && result <= 0.5f)
            {
                modifier += 2;
            }
            else if (result > 0.5f && result <= 0.75f)
            {
                modifier += 3;
            }
            else if (result > 0.75f)
            {
                // The top band adds 4 here, while CalculateModifier adds 5 for the same ratio, so
                // the two can differ when more than three quarters of the objectives are met.
                modifier += 4;
            }

            
        }

        // Returns 0, 2, 3 or 4.
        return modifier;
    }

    /// <summary>
    /// Computes the folk-relations part alone, with steps of 8 points instead of the 10 used in
    /// CalculateModifier, and returns it without storing it.
    /// </summary>
    public int ModifierFromFolks()
    {
        int modifier = 0;
        if (GameDataManager._gm.Heimer().relationsWithFolks < 50)
        {
            // Relations 30 gives 20 / 8 = 2.5, floored to 2, so -2.
            modifier -= Mathf.FloorToInt((50f - GameDataManager._gm.Heimer().relationsWithFolks) / 8f);
        }
        else
        {
            // Relations 75 gives 25 / 8 = 3.125, rounded up to +4, where CalculateModifier would
            // give 2.5 rounded up to +3.
            modifier += Mathf.CeilToInt((GameDataManager._gm.Heimer().relationsWithFolks - 50f) / 8f);
        }

        return modifier;
    }
}
