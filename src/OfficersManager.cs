/*
 * Creates, hires, removes and judges the player's officers, and works on shared game state held by
 * GameDataManager, ProvinceAccess, MainCharacterManager and the tactical GUI. Random rolls decide
 * several things: a new recruit's rank, whether a conquered governor asks to join, whether a
 * betrayal or an execution succeeds, and whether an investigation succeeds. Recruitment and
 * conquest work in two steps. First a dialog opens with a callback, and the pending officer is
 * kept in the candidate or formerEnemy field until that callback reads it. Removal always clears
 * governorship, the player list, the board seat and the registry, each by officer ID.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class OfficersManager : MonoBehaviour
{

    /// <summary>
    /// Singleton reference that Awake sets and that the other managers read.
    /// </summary>
    public static OfficersManager _ofMan;
    /// <summary>
    /// Feat definitions keyed by integer ID; InitOfficersStructures fills them through the XML
    /// loader.
    /// </summary>
    public Dictionary<int, OfficerFeat> feats;
    /// <summary>
    /// The four string pools below feed GenerateRandomOfficer. Each must hold at least one entry,
    /// because it is indexed with a random value from 0 up to its Count.
    /// </summary>
    public List<string> officersMaleNames;
    public List<string> officersSurnames;
    public List<string> officersFactions;
    public List<string> officersMottos;
    /// <summary>
    /// The conquered governor waiting for the dialog answer. ConqueredOfficer sets it and
    /// SeeConqueredOfficer reads it.
    /// </summary>
    public Officer formerEnemy;
    /// <summary>
    /// The province the pending conquered governor came from; the dialog callback needs it to clear
    /// that governorship.
    /// </summary>
    public int formerProvince;

    //Number of Different Officer Layers
    private int numBodies = 6;
    /// <summary>
    /// Each count is the exclusive upper bound for Random.Range in GenerateOfficerPortrait, so a
    /// layer index runs from 0 to count minus one.
    /// </summary>
    private int numHeads = 3;
    private int numEyes = 7;
    private int numMouths = 3;
    private int numNoses = 3;
    private int numScars = 4;
    private int numHair = 13;
    private int numFacialHair = 12;
    private int numHats = 4;
    private int numAccessories = 2;

    /// <summary>
    /// The last recruit rolled by NewOfficerShowsUp, kept so that SeeCandidateOfficer can open it
    /// after the dialog closes.
    /// </summary>
    private Officer candidate;

    private void Awake()
    {
        // When a second instance wakes up, only this component is destroyed, so the first instance
        // stays the shared reference.
        if (_ofMan == null)
        {
            _ofMan = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public void InitOfficersStructures()
    {
        // Feats are loaded before officers.
        XMLsManager._manager.LoadXMLFeats();
        XMLsManager._manager.LoadXMLOfficers();
    }

    // Generates random officer upon request - for officers pool
    public Officer GenerateRandomOfficer(int rank)
    {
        // The integer Random.Range excludes its upper bound, so every index stays inside its list.
        string name = officersMaleNames[Random.Range(0, officersMaleNames.Count)];
        string surname = officersSurnames[Random.Range(0, officersSurnames.Count)];

        //Calculate faction;
        string faction = officersFactions[Random.Range(0, officersFactions.Count)];
        string motto = officersMottos[Random.Range(0, officersMottos.Count)];

        // The portrait is not set here; GenerateOfficerPortrait is a separate call.
        return new Officer(rank, name, surname, motto, faction);
    }

    //Generates random portrait values
    public List<int> GenerateOfficerPortrait()
    {
        //Fixed ones
        int body = Random.Range(0, numBodies);
        // The fixed layers always get an index. The optional layers below start at -1, which
        // stands for an absent layer.
        int head = Random.Range(0, numHeads);
        int eyes = Random.Range(0, numEyes);
        int mouths = Random.Range(0, numMouths);
        int nose = Random.Range(0, numNoses);
        int scar = -1;
        int hair = -1;
        int facialHair = -1;
        int hat = -1;
        int accessory = -1;


        // Range(0,100) gives 0 to 99, and "<= 90" accepts 91 of those values, so hair and facial
        // hair each appear 91% of the time.
        if (Random.Range(0, 100) <= 90)
            hair = Random.Range(0, numHair);

        if (Random.Range(0, 100) <= 90)
            facialHair = Random.Range(0, numFacialHair);

        // With "<= 20" this gives a 21% chance of a scar; the hat and accessory checks below use
        // "<= 10", which gives 11% each.
        if (Random.Range(0, 100) <= 20)
            scar = Random.Range(0, numScars);

        if (Random.Range(0, 100) <= 10)
            hat = Random.Range(0, numHats);

        if (Random.Range(0, 100) <= 10)
            accessory = Random.Range(0, numAccessories);

        // The list starts with head and then body, which is not the order the locals are declared
        // in. Code that reads the list must use this index order.
        List<int> codifiedOfficer = new List<int>() { head, body, eyes, mouths, nose, scar, hair, facialHair, hat, accessory };
        return codifiedOfficer;
    }

    public void ConqueredOfficer(int province)
    {
        // Nothing happens when the province has no governor.
        if (ProvinceAccess.pa.GetGovernor(province) != null)
        {
            formerProvince = province;

            // The roll runs from 1 to 100 and must be below the threshold. For example, leadership
            // 30 and empathy 20 give ceil(30 + 10) = 40, so rolls 1 to 39 succeed, a 39% chance.
            if (UnityEngine.Random.Range(1, 101) < Mathf.CeilToInt(MainCharacterManager._mcm.GetLeadership() + (MainCharacterManager._mcm.GetEmpathy() / 2)))
            {
                formerEnemy = ProvinceAccess.pa.GetGovernor(formerProvince);
                // The governor is stored as the officer for this turn before the dialog opens, and
                // the dialog answer is handled later in SeeConqueredOfficer.
                GameDataManager._gm.StoreTurnOfficer(formerEnemy);

                TacticalGUIManager.tgm.ActivateNewOfficer();
                TacticalGUIManager.tgm.dialogBox.InitDialog("The conquered province governor requested a meeting with you, Sir. Shall we let him in?", SeeConqueredOfficer);
            }
            else
            {
                // If the governor does not come forward, he is simply removed from the province.
                GameDataManager._gm.GetProvince(province).RemoveGovernor();
            }
        }
    }

    public void NewOfficerShowsUp()
    {
        // Range(1,100) yields 1 to 99. Rolls 94 to 99 (6 values) give rank 2, rolls 75 to 93 (19
        // values) give rank 1, and rolls 1 to 74 give rank 0.
        int randChance = Random.Range(1, 100);

        if (randChance >= 94)
        {
            candidate = GenerateRandomOfficer(2);
            GameDataManager._gm.StoreTurnOfficer(candidate);
        }
        else if (randChance >= 75)
        {
            candidate = GenerateRandomOfficer(1);
            GameDataManager._gm.StoreTurnOfficer(candidate);
        }
        else
        {
            candidate = GenerateRandomOfficer(0);
            GameDataManager._gm.StoreTurnOfficer(candidate);
        }

        TacticalGUIManager.tgm.ActivateNewOfficer();
        TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, a man asks to join our ranks. Shall I let him in, Sir?", SeeCandidateOfficer);
    }

    /// <summary>
    /// Dialog callback. On yes it opens the stored candidate in the officer panel; on no the
    /// candidate is dropped.
    /// </summary>
    public void SeeCandidateOfficer(bool confirm)
    {
        if (confirm)
        {
            TacticalGUIManager.tgm.officerUI.OpenPanel(true, candidate);
        }
    }

    /// <summary>
    /// The former governor loses the province whatever the answer is. Only on yes does the panel
    /// open, marked as a former enemy and given the province.
    /// </summary>
    public void SeeConqueredOfficer(bool confirm)
    {
        if (confirm)
        {
            GameDataManager._gm.GetProvince(formerProvince).RemoveGovernor();
            if (formerEnemy != null)
            {
                TacticalGUIManager.tgm.officerUI.OpenPanel(true, formerEnemy);
                TacticalGUIManager.tgm.officerUI.formerEnemy = true;
                TacticalGUIManager.tgm.officerUI.formerProvince = formerProvince;
            }
        }
        else
        {
            GameDataManager._gm.GetProvince(formerProvince).RemoveGovernor();
        }
    }

    public void Betrayal(Officer officer)
    {

        // A governor's betrayal costs a riot in his province plus a flat sum. Any other officer
        // takes a percentage of the treasury.
        if (officer.isGovernor)
        {

            TacticalMapManager.tmm.asm.StartRiot(officer.province);
            // The flat sum is 15 to 199, capped at the current gold, so the treasury cannot go
            // below zero from this step.
            int moneyTaken = Mathf.Min(GameDataManager._gm.Gold(),UnityEngine.Random.Range(15, 200));
            GameDataManager._gm.Gold(-moneyTaken);

            // The news is built before FireOfficer runs, while the officer still holds his
            // province for the name lookup.
            TacticalMapManager.tmm.AddNews(1, "Governor #A betrayed you!", new string[] { officer.familyName }, "Governo #A betrayed you, caused a riot in #B and run with #C gold", new string[] { officer.familyName, ProvinceAccess.pa.GetName(officer.province), moneyTaken.ToString() });

            TacticalMapManager.tmm.cM.Betrayal(officer, moneyTaken);
            FireOfficer(officer);
            // Actions are marked as not all solved and the turn button is refreshed, because the
            // riot just started.
            GameDataManager._gm.AllActionsSolved(false);
            TacticalGUIManager.tgm.UpdateNewTurnButton();
        }
        else
        {
            // This takes 5 to 10 percent, rounded up. For example, 250 gold with a roll of 7 gives
            // ceil(17.5) = 18.
            int moneyTaken = Mathf.CeilToInt(GameDataManager._gm.Gold() * (UnityEngine.Random.Range(5, 11) / 100f));
            GameDataManager._gm.Gold(-moneyTaken);
            TacticalGUIManager.tgm.UpdateResources();
            TacticalMapManager.tmm.cM.Betrayal(officer, moneyTaken);
            FireOfficer(officer);

            TacticalMapManager.tmm.AddNews(1, "Officer #A betrayed you!", new string[] { officer.familyName }, "Officer #A betrayed you and run with #B gold", new string[] { officer.familyName, moneyTaken.ToString() });
        }
       
    }

    /// <summary>
    /// Returns true as soon as one player officer exists in the registry and is not a governor. IDs
    /// that resolve to null are skipped.
    /// </summary>
    public bool FreeOfficers()
    {
        foreach (int officer in GameDataManager._gm.GetPlayerOfficers())
        {
            if (GameDataManager._gm.GetOfficer(officer) != null)
            {
                if (!GameDataManager._gm.GetOfficer(officer).isGovernor)
                    return true;
            }
        }

        return false;
    }

    public void HireOfficer(Officer officer)
    {
        // When there is not enough gold, nothing happens and the caller gets no signal.
        if(GameDataManager._gm.Gold() >= officer.hiringCost)
        {
            GameDataManager._gm.Gold(-officer.hiringCost);
            TacticalGUIManager.tgm.UpdateResources();
            AddOfficerToRanks(officer);
            MainCharacterManager._mcm.AddExperience(2);
        }
    }

    public void AddOfficerToRanks(Officer officer)
    {
        // The officer is registered globally first, then his ID is attached to the player.
        GameDataManager._gm.AddOfficer(officer);
        GameDataManager._gm.AddOfficerToPlayer(officer.ID);
    }

    public void AddOfficerToBoard(Officer officer)
    {
        GameDataManager._gm.AddOfficerToBoard(officer.ID);
    }

    public void RemoveOfficerFromBoard(Officer officer)
    {
        // Removal uses the board slot, while adding uses the officer ID.
        GameDataManager._gm.RemoveOfficerFromBoard(officer.slotInBoard);
    }

    public void FireOfficer(Officer officer)
    {
        // The steps run in order. If one throws, the later ones are skipped and only the error is
        // logged.
        try
        {
            TacticalGUIManager.tgm.officersScrollUI.RemoveOfficer(officer.ID);
            if (officer.isGovernor)
            {
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
            }
            GameDataManager._gm.RemoveOfficerFromPlayer(officer.ID);
            if (officer.isBoard)
            {
                // The board removal needs both the ID and the slot the officer held.
                BoardManager._bm.RemoveOfficer(officer.ID, officer.slotInBoard);
            }
            GameDataManager._gm.RemoveOfficer(officer.ID);
        }
        catch (System.Exception)
        {
            Debug.LogError("Please use F11 to report a problem with this officer");
        }
    }

    /// <summary>
    /// Same teardown as FireOfficer, and it also removes the ID from the enemy's officers, so it
    /// works for officers on either side.
    /// </summary>
    public void OfficerDeath(Officer officer, bool battle)
    {
        try
        {
            TacticalGUIManager.tgm.officersScrollUI.RemoveOfficer(officer.ID);
            if (officer.isGovernor)
            {
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
            }
            GameDataManager._gm.RemoveOfficerFromPlayer(officer.ID);
            if (officer.isBoard)
            {
                BoardManager._bm.RemoveOfficer(officer.ID, officer.slotInBoard);
            }
            GameDataManager._gm.RemoveOfficerFromEnemy(officer.ID);
            GameDataManager._gm.RemoveOfficer(officer.ID);
        }
        catch (System.Exception)
        {
            Debug.LogError("Please use F11 to report a problem with this officer");
        }
    }

    public void StartInvestigation(Officer off)
    {
        // The ID is queued here; CheckUnderInvestigation resolves it at the next check.
        GameDataManager._gm.AddOfficerToUnderInvestigation(off.ID);
        off.underInvestigation = true;
    }

    /// <summary>
    /// Applies the same fear bonus and duration to every ID in the player list.
    /// </summary>
    public void LoyaltyFromFear(int val, int duration)
    {
        foreach (int officer in GameDataManager._gm.GetPlayerOfficers())
        {
            GameDataManager._gm.GetOfficer(officer).LoyaltyFromFear(val, duration);
        }
    }

    public bool TryAndHangGovernor(Officer officer)
    {
        if (officer != null)
        {
            // The officer escapes on a roll of 0 to 99 at or below escapeChance plus luck. For
            // example, 20 + 5 means rolls 0 to 25 escape, a 26% chance.
            if (Random.Range(0, 100) <= (officer.escapeChance + MainCharacterManager._mcm.GetLuck()))
            {
                // The province loses its governor in both outcomes.
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
                TacticalMapManager.tmm.AddNews(2, "Officer escaped", "Sir, unfortunately the officer managed to escape before we hanged him!", new string[0]);
                return false;
            }
            else
            {
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
                GameDataManager._gm.RemoveOfficerFromPlayer(officer.ID);
                TacticalMapManager.tmm.AddNews(2, "Officer hanged", "Officer hanged, loyalty temporarily increased among the other officers", new string[0]);

                if (AchievementsManager._manager != null)
                    AchievementsManager._manager.HangOfficer();
                return true;
            }
        }
        // A null officer counts as not hanged.
        return false;
    }

    public void ExecuteOfficer(Officer officer)
    {
        // This roll runs from 1 to 99, and escape needs it below escapeChance minus luck, so here
        // luck works against escape. For example, 20 - 5 gives rolls 1 to 14, which is 14 of 99.
        int escapeChance = Random.Range(1, 100);
        TacticalGUIManager.tgm.officersScrollUI.RemoveOfficer(officer.ID);
        if (escapeChance < officer.escapeChance - MainCharacterManager._mcm.GetLuck())
        {
            if (officer.isGovernor)
            {
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
            }
            GameDataManager._gm.RemoveOfficerFromPlayer(officer.ID);
            if (officer.isBoard)
            {
                BoardManager._bm.RemoveOfficer(officer.ID, officer.slotInBoard);
            }
            GameDataManager._gm.RemoveOfficer(officer.ID);
            TacticalMapManager.tmm.cM.Execution(officer, false, 0);
            MainCharacterManager._mcm.AddExperience(2);
        }
        else
        {
            if (AchievementsManager._manager != null)
                AchievementsManager._manager.HangOfficer();

            MainCharacterManager._mcm.AddExperience(Random.Range(3, 5));
            if (officer.isGovernor)
            {
                GameDataManager._gm.GetProvince(officer.province).RemoveGovernor();
            }
            GameDataManager._gm.RemoveOfficerFromPlayer(officer.ID);
            if (officer.isBoard)
            {
                BoardManager._bm.RemoveOfficer(officer.ID, officer.slotInBoard);
            }
            // This runs after the officer has left the player list, so he is not part of the fear
            // bonus. Both values scale with the difficulty's positiveImpact percentage; for
            // example, a roll of 10 with 50 gives ceil(15) = 15.
            LoyaltyFromFear(Mathf.CeilToInt(Random.Range(1, 20) * (1f + Difficulty.diff.mods.positiveImpact / 100f)), Mathf.CeilToInt(Random.Range(1, 5) * (1f + Difficulty.diff.mods.positiveImpact / 100f)));
            // Standing loss is 3 to 7, scaled up by negativeImpact percent and rounded up.
            int standingPoints = Mathf.CeilToInt(Random.Range(3, 8) * (1f + Difficulty.diff.mods.negativeImpact / 100f));
            // A faction name outside these four changes no relation, but standingPoints is still
            // passed to Execution.
            switch (officer.faction)
            {
                case "People":
                    MainCharacterManager._mcm.ModifyRelationsFolks(-standingPoints);
                    break;
                case "Army":
                    MainCharacterManager._mcm.ModifyRelationsArmy(-standingPoints);
                    break;
                case "Church":
                    MainCharacterManager._mcm.ModifyRelationsChurch(-standingPoints);
                    break;
                case "Crown":
                    MainCharacterManager._mcm.ModifyRelationsCrown(-standingPoints);
                    break;
            }
            TacticalMapManager.tmm.cM.Execution(officer, true, standingPoints);
        }
    }

    public int InvestigationSuccessChance(Officer officer)
    {
        // Base chance is 10, and null returns just that.
        int chance = 10;
        if (officer != null)
        {
            if (officer.isGovernor)
            {
                // For a governor, the province's espionage counts minus his own modifier, plus
                // half the empathy rounded up. For example, 30 - 5 and empathy 9 give 10 + 25 + 5
                // = 40. A large modifier can push the total below zero.
                chance += ProvinceAccess.pa.GetEspionage(officer.province) - officer.espionageModifier.Value;
                chance += Mathf.CeilToInt((MainCharacterManager._mcm.GetEmpathy() / 2f));
            }
            else
            {
                chance += MainCharacterManager._mcm.GetEmpathy();
            }
        }
        return chance;
    }

    public void InvestigateOfficer(Officer officer, EspionageNews news)
    {

        // Success needs a roll of 0 to 99 at or below the chance plus luck, so a total of 40
        // accepts 41 values.
        if (UnityEngine.Random.Range(0, 100) <= InvestigationSuccessChance(officer) + MainCharacterManager._mcm.GetLuck())
        {
            // On success the loyalty is revealed and the officer is marked upgraded. The news
            // object passed in is filled for the caller to store.
            officer.loyaltyRevealed = true;
            TacticalMapManager.tmm.cM.Investigate(officer, 0);
            MainCharacterManager._mcm.AddExperience(Random.Range(3,6));
            officer.underInvestigation = false;
            officer.isUpgraded = true;
            news.investigationSuccess = true;

            if (CampaignScoreManager._csm != null)
                CampaignScoreManager._csm.AddToScore(100);
        }
        else
        {
            MainCharacterManager._mcm.AddExperience(2);
            int loyaltyLost = Random.Range(1, 6);
            // On failure the officer learns of the investigation and loses 1 to 5 loyalty.
            officer.loyalty -= loyaltyLost;
            officer.underInvestigation = false;
            TacticalMapManager.tmm.cM.Investigate(officer, loyaltyLost);
            news.loyaltyDecrease = loyaltyLost;
            news.investigationSuccess = false;
        }
    }

    public void CheckUnderInvestigation()
    {

        foreach (int officer in GameDataManager._gm.GetOfficersUnderInvestigation())
        {
            // Each officer is handled in its own try, so a failure with one ID does not stop the
            // others.
            try
            {
                Officer off = GameDataManager._gm.GetOfficer(officer);
                EspionageNews news = new EspionageNews();
                // The chance is written into the news before the roll, so the report shows the
                // odds that were used.
                news.investigationChance = TacticalMapManager.tmm.officerManager.InvestigationSuccessChance(off);
                news.officer = off;
                TacticalMapManager.tmm.officerManager.InvestigateOfficer(off, news);
                MainMapData._dataStorage.espionageNews.Add(news);
                if (news.investigationSuccess)
                {
                    TacticalMapManager.tmm.AddNews(2, "Investigation successful", "Investigations on officer #A were successful", new string[] { off.familyName });
                }
                else
                {
                    TacticalMapManager.tmm.AddNews(2, "Investigation failed", "Investigations on officer #A failed. The loyalty of the officer decreased when he found out about it.", new string[] { off.familyName });
                }
                TacticalGUIManager.tgm.BlinkingSpy(true);
            }
            catch (System.Exception)
            {
                Debug.Log("Caught officer exception ");
            }
        }
        // The queue is cleared after the loop, so every queued ID is dropped whatever its outcome.
        GameDataManager._gm.ClearUnderInvestigation();
    }

    public void RemovePlayerOfficersDuplicates()
    {
        List<int> limit = new List<int>();
        List<int> toDelete = new List<int>();
        // The first pass only collects, so the player list is not changed while it is being
        // enumerated.
        foreach (int officer in GameDataManager._gm.GetPlayerOfficers())
        {
            if (limit.Contains(officer))
            {
                // Each extra copy gets its own entry, so every Remove call below takes out one
                // surplus copy and leaves the first one.
                toDelete.Add(officer);
            }
            else
            {
                limit.Add(officer);
            }
        }

        foreach (int officer in toDelete)
        {
            GameDataManager._gm.GetPlayerOfficers().Remove(officer);
        }
    }



}

//Listshuffler
static class MyShuffler
{
    private static System.Random rng = new System.Random();

    /// <summary>
    /// Fisher–Yates shuffle in place. Each step swaps position n with a random index from 0 to n,
    /// so the tail fills from the back.
    /// </summary>
    public static void Shuffle<T>(this IList<T> list)
    {
        int n = list.Count;
        while (n > 1)
        {
            n--;
            // Next(n + 1) returns 0 to n, so an element can stay where it is, which keeps every
            // order equally likely.
            int k = rng.Next(n + 1);
            T value = list[k];
            list[k] = list[n];
            list[n] = value;
        }
    }
}
