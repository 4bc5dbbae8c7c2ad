/*
 * Models one recruitable officer. The constructor rolls a loyalty star count, takes a rank-based
 * pool of combat and governor stars and spreads it over the stats with GenerateStars. It then
 * derives the modifiers and base loyalty from those stars, rolls up to two feats and sets the
 * loyalty category. GetLoyalty adds the base value, the timed bribe and fear boosts, the faction
 * standing and the main character's modifiers, then clamps the sum. CheckTurn does the per-turn
 * upkeep: it rebuilds the faction term before applying governor effects, counts the boosts down,
 * and refreshes the category last. RankUp runs the same star spreading with a smaller extra pool.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using System.Linq;

/*
Officers are controlled by different modifiers. There are also generic modifiers that are not specified here when they are
not assigned to any officer.
*/

//Class of officers
public class Officer
{
    public string name;
    public string familyName;
    public string motto;
    public string faction;

    /// <summary>
    /// Filled by OfficersManager.GenerateOfficerPortrait in the generating constructor; the
    /// parameterless constructor leaves it empty.
    /// </summary>
    public List<int> portraitElements = new List<int>();

    /// <summary>
    /// Set in the generating constructor to time since level load times 10 plus a random
    /// 0..9,999,999, truncated to int; nothing here checks it against other officers.
    /// </summary>
    public int ID;
    public int rank;
    public string rankTitle;

    /// <summary>
    /// Set only by a successful FirstMeeting roll; while true, Bribe and LoyaltyFromFear also set
    /// isUpgraded.
    /// </summary>
    public bool loyaltyRevealed = false;
    public int hiringCost;

    //Characteristics
    public bool isGovernor = false;
    public bool isBoard = false;
    /// <summary>
    /// Set by FirstMeeting, Bribe, LoyaltyFromFear and RankUp; no method in this class clears it.
    /// </summary>
    public bool isUpgraded = false;

    //Modifiers given to player
    public Dictionary<int,OfficerFeat> officerFeats;
    /// <summary>
    /// Each combat star count is capped at maxStars by GenerateStars, and its modifier is copied
    /// one-to-one from the stars after distribution.
    /// </summary>
    public int damageStars;
    public int damageModifier;
    public int rangeStars;
    public int rangeModifier;
    public int fireRateStars;
    public int fireRateModifier;
    public int moralStars;
    public int moralModifier;

    //Governor Effects
    public int economyStars;
    public int economyModifier;
    public int militaryStars;
    public int militaryModifier;
    public int socialStars;
    public int socialModifier;

    //Loyalty Effects
    public int loyaltyStars;
    /// <summary>
    /// Raw base value only; GetLoyalty adds every modifier to it and clamps the total, while
    /// GoldModifierFromLoyalty reads this raw value.
    /// </summary>
    public int loyalty;
    /// <summary>
    /// Used as the province index in CheckTurn and LoyaltyEffect when isGovernor is true; -1 is the
    /// value for an officer with no province.
    /// </summary>
    public int province = -1;
    public int slotInBoard = -1;
    public string loyaltyDescriptor;
    public int loyaltyCategory; // 0-rebel, 1-dangerous, 2-unreliable, 3-acceptable, 4-reliable
    /// <summary>
    /// Rebuilt from zero by LoyaltyFromFaction at the start of every CheckTurn.
    /// </summary>
    public int factionModifier;
    /// <summary>
    /// Cache of the last GoldModifierFromLoyalty result.
    /// </summary>
    public int goldModifierFromLoyalty;
    /// <summary>
    /// Holds the last rebellion roll from LoyaltyEffect; loyalty 51..75 leaves it unchanged.
    /// </summary>
    public int modifierToRebellion;
    public int modifierToEventChance;
    /// <summary>
    /// Rank base (10, 20 or 30 at creation, 40 or 50 after RankUp) plus militaryModifier as it
    /// stood at that moment.
    /// </summary>
    public int escapeChance;
     
    public bool underInvestigation;

    //Statistics
    public int battlesFought;
    public int battlesWon;
    public int daysAsGovernor;
    public int starsCombat;
    public int starsGovernor;
    public int maxStars;
    public int turnsAsGovernor;
    public int experience;
    int numberOfDisobedience;
    int numberOfObedience;

    //Modifiers that are put into effect - Cached
    public List<int> damageModifiers = new List<int>();
    public List<int> rangeModifiers = new List<int>();
    public List<int> fireRateModifiers = new List<int>();
    public List<int> moralModifiers = new List<int>();
    /// <summary>
    /// Key is the loyalty bonus and Value is the turns left; CheckTurn decrements Value and resets
    /// both to zero once it reaches 0, so an expired boost adds nothing. Fear uses the same layout.
    /// </summary>
    public KeyValuePairIntInt loyaltyFromBribe = new KeyValuePairIntInt();
    public KeyValuePairIntInt loyaltyFromFear = new KeyValuePairIntInt();

    public bool firstMeeting = true;
    
    public KeyValuePairStringInt towerBuildingBonus = new KeyValuePairStringInt();
    public KeyValuePairStringInt woodCostModifiers = new KeyValuePairStringInt();
    public KeyValuePairStringInt ironCostModifiers = new KeyValuePairStringInt();
    public KeyValuePairStringInt stoneCostModifiers = new KeyValuePairStringInt();
    public KeyValuePairStringInt towerDamageModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt towerDefenseModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt towerFireRateModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt towerRangeModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt modifierToMoral = new KeyValuePairStringInt();
    public KeyValuePairStringInt goldFromKillsModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt specialAbilitiesCost = new KeyValuePairStringInt();
    public KeyValuePairStringInt bonusFireDamage = new KeyValuePairStringInt();
    public KeyValuePairStringInt bonusPoisonDamage = new KeyValuePairStringInt();
    public KeyValuePairStringInt bonusToOthers = new KeyValuePairStringInt();
    public KeyValuePairStringInt bonusRange = new KeyValuePairStringInt();
    public KeyValuePairStringInt modifierToCriticalChance = new KeyValuePairStringInt();
    public KeyValuePairStringInt modifierToCriticalMultiplier = new KeyValuePairStringInt();
    
    //Board-wide modifiers
    //RESOURCES
    public KeyValuePairStringInt goldModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt woodModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt stoneModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt ironModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt loggingCampModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt quarryModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt mineModifier = new KeyValuePairStringInt();

    //Surroundings
    public KeyValuePairStringInt scoutsRangeModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt lowerMagic = new KeyValuePairStringInt();
    public KeyValuePairStringInt attackModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt defenseModifer = new KeyValuePairStringInt();
    public KeyValuePairStringInt espionageModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt authorityModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt rebelliousModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt happinessModifier = new KeyValuePairStringInt();

    //RESEARCH
    public KeyValuePairStringInt researchModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt bonusAllStats = new KeyValuePairStringInt();

    //Economy
    public KeyValuePairStringInt assetsCosts = new KeyValuePairStringInt();
    public KeyValuePairStringInt chanceOfFireRelatedEvents = new KeyValuePairStringInt();

    //DIPLOMACY
    public KeyValuePairStringInt relationsChurch = new KeyValuePairStringInt();
    public KeyValuePairStringInt peacefulEventsSolvingChance = new KeyValuePairStringInt();

    //GOVERNOR
    public KeyValuePairStringInt loyaltyModifier = new KeyValuePairStringInt();
    public KeyValuePairStringInt resourcesProduction = new KeyValuePairStringInt();
    /// <summary>
    /// Order is military, social, economy, so callers must index it in that order.
    /// </summary>
    public int[] Modifiers()
    {
        return new int[] { militaryModifier,socialModifier,economyModifier };
    }
    /// <summary>
    /// One-shot check: firstMeeting is cleared whatever the outcome. Random.Range(0, 100) gives
    /// 0..99, so with empathy 20 and luck 10 the reveal succeeds on 0..30, that is 31 chances in
    /// 100. The officer card is refreshed only when the player owns this officer.
    /// </summary>
    public void FirstMeeting()

    {
        if (firstMeeting == true)
        {
            if (Random.Range(0, 100) <= MainCharacterManager._mcm.GetEmpathy() + MainCharacterManager._mcm.GetLuck())
            {
                loyaltyRevealed = true;
                if (loyaltyRevealed == true)
                {
                    isUpgraded = true;
                    if (GameDataManager._gm.IsPlayerOfficer(ID))
                    {
                        TacticalGUIManager.tgm.officersScrollUI.UpdateOfficerCO(ID);
                    }
                }

            }
            firstMeeting = false;
        }
    }
    /// <summary>
    /// Ranges: 0..10 Rebel (0), 11..30 Dangerous (1), 31..50 Unreliable (2), 51..75 Acceptable (3),
    /// 76..100 Reliable (4). For example, a total of 46 gives Unreliable.
    /// </summary>
    public void RefreshLoyalty()
    {
        int currentLoyalty = GetLoyalty();
        if (currentLoyalty <= 10)
        {
            loyaltyDescriptor = LocalizationManager.GetTranslation("Rebel");
            loyaltyCategory = 0;
        }
        else if (currentLoyalty <= 30)
        {
            loyaltyDescriptor = LocalizationManager.GetTranslation("Dangerous");
            loyaltyCategory = 1;
        }
        else if (currentLoyalty <= 50)
        {
            loyaltyDescriptor = LocalizationManager.GetTranslation("Unreliable");
            loyaltyCategory = 2;
        }
        else if (currentLoyalty <= 75)
        {
            loyaltyDescriptor = LocalizationManager.GetTranslation("Acceptable");
            loyaltyCategory = 3;
        }
        else
        {
            loyaltyDescriptor = LocalizationManager.GetTranslation("Reliable");
            loyaltyCategory = 4;
        }
    }
    /// <summary>
    /// Only the Key halves of the bribe and fear pairs count, because their Value halves are
    /// durations. The two branches differ only in skipping loyaltyModifier.Value when that field is
    /// null. Example: base 46, bribe 25 and fear -10 with all other terms 0 give 61, which is
    /// Acceptable.
    /// </summary>
    public int GetLoyalty()
    {
        if (loyaltyModifier != null)
            return Mathf.Clamp(loyalty + loyaltyModifier.Value + loyaltyFromFear.Key + loyaltyFromBribe.Key + GameDataManager._gm.GovernorsLoyaltyModifierRE() + factionModifier + MainCharacterManager._mcm.LdLoyaltyMod() + MainCharacterManager._mcm.EmLoyaltyMod(),0,100);
        else return Mathf.Clamp(loyalty + loyaltyFromFear.Key + loyaltyFromBribe.Key + GameDataManager._gm.GovernorsLoyaltyModifierRE() + factionModifier + MainCharacterManager._mcm.LdLoyaltyMod() + MainCharacterManager._mcm.EmLoyaltyMod(), 0, 100);
    }
    /// <summary>
    /// Rounds up, so a hiring cost of 250 at a 30 percent difficulty rate gives 75.
    /// </summary>
    public int GetBribe()
    {
        return Mathf.CeilToInt(hiringCost * (Difficulty.diff.mods.officersBribingPercentage / 100f));
    }
    /// <summary>
    /// Does nothing when gold is short. Repeated bribes stack: each adds 25 loyalty and 5 +
    /// ceil(leadership / 10) turns to the remaining time, so leadership 34 adds 9 turns.
    /// </summary>
    public void Bribe()
    {
        if (GameDataManager._gm.Gold() >= GetBribe())
        {
            GameDataManager._gm.Gold(-GetBribe());
            loyaltyFromBribe = new KeyValuePairIntInt(loyaltyFromBribe.Key + 25 , loyaltyFromBribe.Value + (5 + Mathf.CeilToInt(MainCharacterManager._mcm.GetLeadership() / 10f)));
            if (loyaltyRevealed)
                isUpgraded = true;
        }
    }
    /// <summary>
    /// Stacks onto any running fear effect, adding both the amount and the duration rather than
    /// replacing them.
    /// </summary>
    public void LoyaltyFromFear(int value,int duration)
    {
        loyaltyFromFear = new KeyValuePairIntInt(loyaltyFromFear.Key + value, loyaltyFromFear.Value + duration);
        if (loyaltyRevealed)
            isUpgraded = true;
    }

    //Effects behind the loyalty of the officer
    public void CheckTurn()
    {
        // Runs first so that GetLoyalty inside LoyaltyEffect sees this turn's faction standing.
        LoyaltyFromFaction();
        // LoyaltyEffect is skipped only while the tutorial is enabled and the main-map tutorial is
        // still active.
        if (!GameDataManager._gm.TutorialActivated())
            LoyaltyEffect();
        else
            if (!MainMapTutorial._mmt.tutorialActive)
                LoyaltyEffect();

        // The countdown runs after LoyaltyEffect, so a boost with N turns counts toward the
        // governor effects of N CheckTurn calls.
        if (loyaltyFromBribe.Value > 0)
        {
            loyaltyFromBribe = new KeyValuePairIntInt(loyaltyFromBribe.Key, loyaltyFromBribe.Value -1 );
            if (loyaltyFromBribe.Value <= 0)
                loyaltyFromBribe = new KeyValuePairIntInt();
        }
        if (loyaltyFromFear.Value > 0)
        {
            loyaltyFromFear = new KeyValuePairIntInt(loyaltyFromFear.Key, loyaltyFromFear.Value - 1);
            if (loyaltyFromFear.Value <= 0)
                loyaltyFromFear = new KeyValuePairIntInt();
        }
        //A governor's loyalty reduces the gold of his province
        if (isGovernor)
        {
            // The gold penalty is computed from base loyalty alone and passed negated, keyed by
            // this officer's ID.
            GameDataManager._gm.GetProvince(province).ModifyModifier(0, 6, ID, -GoldModifierFromLoyalty());
        }
        // Runs last so that the category reflects boosts that expired this turn.
        RefreshLoyalty();
    }

    /// <summary>
    /// Governors only; GetLoyalty is re-evaluated for each tier. At 10 or less: +5..10 to rebellion
    /// plus Betrayal. At 11..30: +3..7 to rebellion and an event-chance modifier of 15. At 31..50:
    /// +1..5. At 51..75 nothing is sent to the province. Above 75: 0 to -5.
    /// </summary>
    public void LoyaltyEffect()
    {
        if (isGovernor)
        {
            if (GetLoyalty() <= 10)
            {
                modifierToRebellion = Random.Range(5, 11);
                GameDataManager._gm.GetProvince(province).ModifyModifier(8, 6, ID, modifierToRebellion, "Disloyal governor");
                TacticalMapManager.tmm.officerManager.Betrayal(this);
            }
            else if (GetLoyalty() <= 30)
            {
                modifierToRebellion = Random.Range(3, 8);
                GameDataManager._gm.GetProvince(province).ModifyModifier(8, 6, ID, modifierToRebellion, "Disloyal governor");
                modifierToEventChance = 15;
            }
            else if (GetLoyalty() <= 50)
            {
                modifierToRebellion = Random.Range(1, 6);
                GameDataManager._gm.GetProvince(province).ModifyModifier(8, 6, ID, modifierToRebellion, "Disloyal governor");
            }
            else if (GetLoyalty() > 75)
            {
                modifierToRebellion = -Random.Range(0, 6);
                GameDataManager._gm.GetProvince(province).ModifyModifier(8, 6, ID, modifierToRebellion, "Loyal governor");
            }
        }
    }

    public void Investigate()
    {
    }

    public bool CheckLeadershipToHire()
    {
        // Rank 0 can always be hired, rank 1 needs leadership 30 or more, rank 2 needs 50 or more,
        // and any other rank is refused.
        switch(rank)
        {
            case 0:
                return true;
            case 1:
                if (MainCharacterManager._mcm.GetLeadership() >= 30)
                    return true;
                else return false;
            case 2:
                if (MainCharacterManager._mcm.GetLeadership() >= 50)
                    return true;
                else return false;
        }
        return false;
    }

    public void LoyaltyFromFaction()
    {
        // Reset first, so the term never builds up across turns; "None" and any unlisted faction
        // name end at 0.
        factionModifier = 0;
        if (faction != "None")
        {
            // Each faction gains a tenth of its own relation and loses a tenth of its rival's. For
            // example, Army with army relations 50 and church relations 20 gets 5 - 2 = 3.
            switch (faction)
            {
                case "Army" :
                    factionModifier += Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithArmy / 10);
                    factionModifier -= Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithChurch / 10);
                    break;
                case "Crown":
                    factionModifier += Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithCrown / 10);
                    factionModifier -= Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithFolks / 10);
                    break;
                case "Church":
                    factionModifier -= Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithArmy / 10);
                    factionModifier += Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithChurch / 10);
                    break;
                case "People":
                    factionModifier += Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithFolks / 10);
                    factionModifier -= Mathf.CeilToInt(GameDataManager._gm.Heimer().relationsWithCrown / 10);
                    break;
            }
        }
    }
    public int GoldModifierFromLoyalty()
    {
        // The penalty falls from 50 at loyalty 0 to 0 at loyalty 90 and is rounded up. Loyalty 10
        // gives 44.4, so 45; loyalty 46 gives 24.4, so 25; loyalty above 90 is clamped to 0.
        goldModifierFromLoyalty = Mathf.CeilToInt(Mathf.Clamp(50 - 0.5555556f * loyalty, 0, 50));
        return goldModifierFromLoyalty;
    }
    /// <summary>
    /// Runs no generation: stars, costs and loyalty stay at their defaults and officerFeats stays
    /// null.
    /// </summary>
    public Officer(){}
    //When creating a new officer
    public Officer(int rank, string name, string familyName, string motto, string faction)
    {

        //Personal info generating
        this.rank = rank;
        // The generating constructor sets identity and portrait, rolls loyalty stars, sets the
        // rank table, spreads stars, derives modifiers, rolls feats, and finally sets the loyalty
        // category.
        this.ID = (int)(Time.timeSinceLevelLoad * 10f + UnityEngine.Random.Range(0, 10000000));
        this.name = name;
        this.familyName = familyName;
        this.motto = motto;
        this.faction = faction;
        //Officer HISTORY
        portraitElements = OfficersManager._ofMan.GenerateOfficerPortrait();
        // Rolled before the stars; the result depends on the main character's luck through
        // LoyaltyStars.
        loyaltyStars = LoyaltyStars(rank,UnityEngine.Random.Range(0,100));

        //Officer STATS
        switch (rank)
        {
            //Novice
            case 0:
                // Each rank sets a combat pool, a governor pool, a per-stat cap and a hiring cost.
                // The caps always leave room for the pools: a novice has 4 × 3 = 12 combat slots
                // for 7 stars and 3 × 3 = 9 governor slots for 5. A rank outside 0..2 leaves the
                // pools at 0, so nothing is distributed.
                starsCombat = 7;
                starsGovernor = 5;
                maxStars = 3;
                hiringCost = 100;
                rankTitle = "Novice";
                break;
            //Soldier
            case 1:
                starsCombat = 9;
                starsGovernor = 7;
                maxStars = 4;
                hiringCost = 250;
                rankTitle = "Soldier";
                break;
            //Veteran
            case 2:
                starsCombat = 12;
                starsGovernor = 9;
                maxStars = 5;
                hiringCost = 500;
                rankTitle = "Veteran";
                break;
        }
        //Getting the total number of stars, to be distributed randomly
        int remainingStarsCombat = starsCombat;
        int remainingStarsGovernor = starsGovernor;
        List<int> randomStats = new List<int>();
        randomStats.Add(0);
        randomStats.Add(1);
        randomStats.Add(2);
        randomStats.Add(3);
        MyShuffler.Shuffle(randomStats);
        while (remainingStarsCombat > 0)
        {
            foreach (int stat in randomStats)
                GenerateStars(true, stat, ref remainingStarsCombat, ref remainingStarsGovernor, maxStars);
            MyShuffler.Shuffle(randomStats);
        }
        while (remainingStarsGovernor > 0)
        {
            foreach (int stat in randomStats)
                GenerateStars(false, stat, ref remainingStarsCombat, ref remainingStarsGovernor, maxStars);
            MyShuffler.Shuffle(randomStats);
        }

        // Derived only after both pools are spent, so the modifiers match the final star counts.
        damageModifier = damageStars;
        rangeModifier = rangeStars;
        fireRateModifier = fireRateStars;
        moralModifier = moralStars;
        militaryModifier = militaryStars * 3;
        socialModifier = socialStars * 3;
        economyModifier = economyStars * 3;

        loyalty = 10 + loyaltyStars * 18;

        // First-feat chance is 50, 75 or 90 percent by rank; escape chance starts from the rank
        // base plus the military modifier just derived.
        int chanceFeats = 0;
        switch (rank)
        {
            case 0:
                chanceFeats = 50;
                escapeChance = 10 + militaryModifier;
                break;
            case 1:
                chanceFeats = 75;
                escapeChance = 20 + militaryModifier;
                break;
            case 2:
                chanceFeats = 90;
                escapeChance = 30 + militaryModifier;
                break;
        }
        // Stays 0 for novices, and the roll is 1..100, so a novice never gets a second feat here.
        int chanceFeats2 = 0;
        switch (rank)
        {
            case 1:
                chanceFeats2 = 45;
                break;
            case 2:
                chanceFeats2 = 65;
                break;
        }
        officerFeats = new Dictionary<int, OfficerFeat>();
        // Random.Range(1, 101) gives 1..100, so a chance of 50 succeeds on exactly 50 of 100
        // rolls.
        int rollforFeat = Random.Range(1, 101);
        OfficerFeat newFeat1 = null;
        if (rollforFeat <= chanceFeats)
        {
            newFeat1 = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
            officerFeats.Add(newFeat1.featID, newFeat1);
            // Each feat applies its own modifiers to this officer as soon as it is picked, and the
            // first adds 50 to the hiring cost.
            newFeat1.ApplyModifiers(this);
            hiringCost += 50;
        }
        int rollforFeat2 = Random.Range(1, 101);
        OfficerFeat newFeat2 = null;
        if (rollforFeat2 <= chanceFeats2)
        {
            // Re-picks until the ID differs from the first feat, which keeps Dictionary.Add from
            // failing; this relies on the feat list holding at least two distinct IDs.
            if (newFeat1 != null)
            {
                do
                {
                    newFeat2 = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
                } while (newFeat2.featID == newFeat1.featID);
                officerFeats.Add(newFeat2.featID, newFeat2);
                newFeat2.ApplyModifiers(this);
            }
            else
            {
                newFeat2 = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
                officerFeats.Add(newFeat2.featID, newFeat2);
                newFeat2.ApplyModifiers(this);
            }
            // A veteran with both feats costs 500 + 50 + 150 = 700.
            hiringCost += 150;
        }
        RefreshLoyalty();
    }
    public int LoyaltyStars(int rank,int roll)
    {
        //Loyalty is between 10 and 100
        int star = 0;
        // The effective roll is roll minus luck, so higher luck shifts results toward the first
        // tier; an effective roll below 0 still falls in that tier.
        switch (rank)
        {
            //Loyalty is reverted here, loyal to disloyal, so roll of 1 is essentially 99 on a roll of 100
            //Novice
            case 0:
                // Novice: 40 or less gives 2 stars, 51..70 gives 3, 71..90 gives 1, and 41..50 or
                // above 90 give 0.
                if (roll - MainCharacterManager._mcm.GetLuck() <= 40)
                {
                    star = 2;
                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 50 && roll - MainCharacterManager._mcm.GetLuck() <= 70)
                {
                    star = 3;
                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 70 && roll - MainCharacterManager._mcm.GetLuck() <= 90)
                {
                    star = 1;
                }
                else
                    star = 0;
                break;
            //Soldier
            case 1:
                // Soldier: 40 or less gives 3, 51..70 gives 2 or 4 with equal odds, 71..90 gives
                // 1, and 41..50 or above 90 give 0.
                if (roll - MainCharacterManager._mcm.GetLuck() <= 40)
                {
                    star = 3;
                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 50 && roll - MainCharacterManager._mcm.GetLuck() <= 70)
                {
                    //Roll a 50-50 chance for 2 stars or 4 stars.
                    if (Random.Range(0,2) ==1)
                    {
                        star = 2;
                    }
                    else
                        star = 4;

                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 70 && roll - MainCharacterManager._mcm.GetLuck() <= 90)
                {
                    star = 1;
                }
                else
                    star = 0;
                break;
            //Veteran
            case 2:
                // Veteran: 40 or less gives 4, 41..80 gives 2 or 3, 81..95 gives 5, and above 95
                // keeps 0. With luck 15 and a roll of 60 the effective 45 gives 2 or 3 here but 0
                // for the lower ranks.
                if (roll - MainCharacterManager._mcm.GetLuck() <= 40)
                {
                    star = 4;
                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 40 && roll - MainCharacterManager._mcm.GetLuck() <= 80)
                {
                    switch (Random.Range(0, 2))
                    {
                        case 0:
                            star = 2;
                            break;
                        case 1:
                            star = 3;
                            break;
                    }
                }
                else if (roll - MainCharacterManager._mcm.GetLuck() > 80 && roll - MainCharacterManager._mcm.GetLuck() <= 95)
                {
                    star = 5;
                }
                break;
        }
        return star;
    }
    /// <summary>
    /// Rank 0 to 1 adds 2 stars to each pool and rank 1 to 2 adds 3, while raising the cap. At rank
    /// 2 no stars are added, but modifiers, base loyalty, hiring cost and feat rolls are still
    /// redone.
    /// </summary>
    public void RankUp()
    {
        isUpgraded = true;
        TacticalGUIManager.tgm.officersScrollUI.toBeRefreshed = true;
        int star = 0;
        if (rank == 0)
        {
            rank++;
            star += 2;
            maxStars = 4;
            rankTitle = "Soldier";
            // Uses the military modifier from before this call's redistribution.
            escapeChance = 40 + militaryModifier;
        }
        else if (rank == 1)
        {
            rank++;
            star += 3;
            maxStars = 5;
            rankTitle = "Veteran";
            escapeChance = 50 + militaryModifier;
        }
        //Getting the total number of stars, to be distributed randomly
        int remainingStarsCombat = star;
        int remainingStarsGovernor = star;
        List<int> randomStats = new List<int>();
        randomStats.Add(0);
        randomStats.Add(1);
        randomStats.Add(2);
        randomStats.Add(3);
        MyShuffler.Shuffle(randomStats);
        // The existing stars stay and only the new pool is spread; with the raised cap there is
        // room, for example 9 + 3 = 12 combat stars in 4 × 5 = 20 slots.
        while (remainingStarsCombat > 0 )
        {
            foreach (int stat in randomStats)
                GenerateStars(true, stat, ref remainingStarsCombat, ref remainingStarsGovernor, maxStars);
            MyShuffler.Shuffle(randomStats);
        }
        while (remainingStarsGovernor > 0)
        {
            foreach (int stat in randomStats)
                GenerateStars(false, stat, ref remainingStarsCombat, ref remainingStarsGovernor, maxStars);
            MyShuffler.Shuffle(randomStats);
        }

        damageModifier = damageStars;
        rangeModifier = rangeStars;
        fireRateModifier = fireRateStars;
        moralModifier = moralStars;
        militaryModifier = militaryStars * 3;
        socialModifier = socialStars * 3;
        economyModifier = economyStars * 3;

        // Resets base loyalty from the unchanged loyaltyStars, overwriting any other value in the
        // field.
        loyalty = 10 + loyaltyStars * 18;

        int chanceFeats = 0;
        switch (rank)
        {
            case 1:
                chanceFeats = 75;
                // Hiring cost returns to the rank base, so surcharges from earlier feats are
                // dropped and only feats gained in this call add to it.
                hiringCost = 250;
                break;
            case 2:
                chanceFeats = 90;
                hiringCost = 500;
                break;
        }
        int chanceFeats2 = 0;
        switch (rank)
        {
            case 1:
                chanceFeats2 = 45;
                break;
            case 2:
                chanceFeats2 = 65;
                break;
        }
        OfficerFeat newFeat = null;
        //if there's no feat, check for one. Ranking up isn't a guarantee to gain a feat
        if (officerFeats.Count == 0 && Random.Range(1,101) <= chanceFeats)
        {
            newFeat = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
            officerFeats.Add(newFeat.featID, newFeat);
            newFeat.ApplyModifiers(this);
            hiringCost += 50;
        }
        // This roll is 0..99 compared with less-than-or-equal, so a chance of 45 succeeds on 46 of
        // 100 rolls. Feats are counted after any first feat from the step above.
        int rollforFeat2 = Random.Range(0, 100);
        OfficerFeat newFeat2 = null;
        // With two feats the chance drops by 20, so a third feat is still possible; with none it
        // rises by 10.
        if (officerFeats.Count == 2)
        {
            chanceFeats2 -= 20;
        }
        else if (officerFeats.Count == 0)
        {
            chanceFeats2 += 10;
        }
        if (rollforFeat2 <= chanceFeats2)
        {
            //If he has a feat, different feat will be awarded - we aren't adding duplicates
            if (officerFeats.Count > 0 )
            {
                // Re-picks until the ID is not held at all, whatever the number of feats; this
                // needs at least one unheld ID in the list.
                do
                {
                    newFeat2 = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
                } while (officerFeats.ContainsKey(newFeat2.featID));
                officerFeats.Add(newFeat2.featID, newFeat2);
                newFeat2.ApplyModifiers(this);
                hiringCost += 150;
            }
            else
            {
                newFeat2 = OfficersManager._ofMan.feats[Random.Range(0, OfficersManager._ofMan.feats.Count)];
                officerFeats.Add(newFeat2.featID, newFeat2);
                newFeat2.ApplyModifiers(this);
                hiringCost += 150;
            }
        }
    }
    /// <summary>
    /// Console dump of identity, star counts and feat names; the "/5" suffixes are fixed text and
    /// do not read maxStars.
    /// </summary>
    public void DebugOfficer()
    {
        Debug.Log("Officer: " + name + " " + familyName);
        switch (rank)
        {
            case 0:
                Debug.Log("Rank: Novice");
                break;
            case 1:
                Debug.Log("Rank: Experienced");
                break;
            case 2:
                Debug.Log("Rank: Veteran");
                break;
        }
        Debug.Log("Gender: Male");
        Debug.Log("Faction: " + faction);
        Debug.Log("Motto: " + motto);

        Debug.Log("");
        Debug.Log("Governor stars:");
        Debug.Log("Military: " + militaryStars + "/5");
        Debug.Log("Social: " + socialStars + "/5");
        Debug.Log("Economy: " + economyStars + "/5");
        Debug.Log("Loyalty: " + loyaltyStars + "/5");
        Debug.Log("");
        Debug.Log("Battlefield stars:");
        Debug.Log("Damage: " + damageStars + "/5");
        Debug.Log("Range: " + rangeStars + "/5");
        Debug.Log("Firerate: " + fireRateStars + "/5");
        Debug.Log("Moral: " + moralStars + "/5");
        Debug.Log("");
        Debug.Log("Traits:");
        foreach (OfficerFeat d in officerFeats.Values)
        {
            Debug.Log(d.name);
        }
        
    }
    /// <summary>
    /// Gives one stat a random 0..room inclusive, where room is the smaller of the space under the
    /// cap and the stars left. With cap 3, damageStars 1 and 5 left, room is 2, so 0, 1 or 2.
    /// Governor stats map 0 to economy, 1 to military and 2 to social; any other stat is a no-op.
    /// The cap comes from the parameter, not the field.
    /// </summary>
    public void GenerateStars(bool combat, int stat, ref int remainingStarsCombat, ref int remainingStarsGovernor, int maxStars)
    {
        if (combat)
        {
            switch (stat)
            {
                case 0:
                    if (damageStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - damageStars, Mathf.Min(maxStars, remainingStarsCombat)) + 1);
                        damageStars += assignedStars;
                        remainingStarsCombat -= assignedStars;
                    }
                    break;
                case 1:
                    if (rangeStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - rangeStars, Mathf.Min(maxStars, remainingStarsCombat)) + 1);
                        rangeStars += assignedStars;
                        remainingStarsCombat -= assignedStars;
                    }
                    break;
                case 2:
                    if (fireRateStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - fireRateStars, Mathf.Min(maxStars, remainingStarsCombat)) + 1);
                        fireRateStars += assignedStars;
                        remainingStarsCombat -= assignedStars;
                    }
                    break;
                case 3:
                    if (moralStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - moralStars, Mathf.Min(maxStars, remainingStarsCombat)) + 1);
                        moralStars += assignedStars;
                        remainingStarsCombat -= assignedStars;
                    }
                    break;
            }
        }
        else
        {
            switch (stat)
            {
                case 0:
                    if (economyStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - economyStars, Mathf.Min(maxStars, remainingStarsGovernor)) + 1);
                        economyStars += assignedStars;
                        remainingStarsGovernor -= assignedStars;
                    }
                    break;
                case 1:
                    if (militaryStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - militaryStars, Mathf.Min(maxStars, remainingStarsGovernor)) + 1);
                        militaryStars += assignedStars;
                        remainingStarsGovernor -= assignedStars;
                    }
                    break;
                case 2:
                    if (socialStars < maxStars)
                    {
                        int assignedStars = Random.Range(0, Mathf.Min(maxStars - socialStars, Mathf.Min(maxStars, remainingStarsGovernor)) + 1);
                        socialStars += assignedStars;
                        remainingStarsGovernor -= assignedStars;
                    }
                    break;
            }
        }
    }
}

//CLASSES FROM HERE
[System.Serializable]
public class KeyValuePairIntNews
{
    public int Key;
    public News Value;

    public KeyValuePairIntNews() {}

    public KeyValuePairIntNews(int cat, News news)
    {
        this.Key = cat;
        this.Value = news;
    }
}

/// <summary>
/// Mutable class so that Officer can replace a single field and read Value directly; Value defaults
/// to 0, so an unset modifier adds nothing.
/// </summary>
[System.Serializable]
public class KeyValuePairStringInt
{
    public string Key = "";
    public int Value = 0;

    public KeyValuePairStringInt()
    {
    }

    public KeyValuePairStringInt(string key, int value)
    {
        this.Key = key;
        this.Value = value;
    }
}
[System.Serializable]
public class KeyValuePairStringBool
{
    public string Key = "";
    public bool Value = false;

    public KeyValuePairStringBool()
    {
    }

    public KeyValuePairStringBool(string key, bool value)
    {
        this.Key = key;
        this.Value = value;
    }
}
/// <summary>
/// In Officer, Key holds an amount and Value holds the turns left; the parameterless form zeroes
/// both, which CheckTurn uses to clear an expired boost.
/// </summary>
[System.Serializable]
public class KeyValuePairIntInt
{
    public int Key;
    public int Value;

    public KeyValuePairIntInt()
    {
        this.Key = this.Value = 0;
    }

    public KeyValuePairIntInt(int key, int value)
    {
        this.Key = key;
        this.Value = value;
    }
}
/// <summary>
/// Holds one modifier name and value alongside the name of the feat it belongs to.
/// </summary>
public class FeatDescriptor
{
    public string modName;
    public string featName;
    public int modValue;
    public FeatDescriptor(){}
    public FeatDescriptor(string modName, string featName, int modValue)
    {
        this.modName = modName;
        this.featName = featName;
        this.modValue = modValue;
    }
}
