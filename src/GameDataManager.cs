/*
 * Keeps one GameDataManager alive across scene loads, reachable through the static _gm, and routes
 * reads and writes of the current game state through the single GameData object in data. The
 * instance registers itself in Awake, in ExternalAwake or, after RegisterToManager, when
 * AwakenCompletedEvent arrives; any later copy destroys itself. data is created by ExternalInit,
 * or by InitCall once Init has subscribed it to InitCompletedEvent. Almost every other method
 * reads data without a null check, so that creation has to happen first. Per-turn routines such as
 * PassRiotTurn, CheckTurnForKrovanAttack and UpdateTurnTributes move their timers one step per
 * call and reach into the tactical map when a timer runs out. Collection getters hand back the
 * stored collections themselves, so edits made through them change the game state directly.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class GameDataManager : MonoBehaviour
{
    /// <summary>
    /// The one registered instance, set by the first object to run any of the three awake routines;
    /// other code reaches the game state through it.
    /// </summary>
    public static GameDataManager _gm;
    /// <summary>
    /// All game state lives here, so replacing this object resets everything below except
    /// turnOfficer, which is kept on the component itself.
    /// </summary>
    public GameData data;
    /// <summary>
    /// Set to true each time a fresh GameData is built in ExternalInit or InitCall.
    /// </summary>
    public bool alreadyInitialized;
    public Officer turnOfficer;
    public bool hasTributes;
    public bool hasRiots = true;

    public void Awake()
    {
        // The same register-or-destroy check appears in Awake, ExternalAwake and AwakeCall, so
        // whichever runs first on the first instance wins and every later copy removes itself.
        if (_gm == null)
        {
            // Keeping the object when a new scene loads is what lets data outlive scene changes.
            DontDestroyOnLoad(this.gameObject);
            _gm = this;
        }else
        if (_gm != this)
        {
            // A second manager would hold a separate GameData, so the duplicate is destroyed and
            // the registered instance stays the only source of state.
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Lets other code run the registration on demand instead of waiting for Unity to call Awake.
    /// </summary>
    public void ExternalAwake()
    {
        if (_gm == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _gm = this;
        }
        else
            if (_gm != this)
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// Unlike InitCall, this always discards any existing data and starts a new game state, with no
    /// check of the first-loading flag.
    /// </summary>
    public void ExternalInit()
    {
        data = new GameData();
        alreadyInitialized = true;
        InitResources();
        // The slot is written through _gm, so it ends up in this object's data only when this
        // object is the registered instance; SaveLoadManager._slm must already exist here, because
        // it is read without a null check.
        _gm.SetUsedSaveSlot(SaveLoadManager._slm.selectedSlot.slot);
    }

    public void RegisterToManager()
    {
        // Registration is delayed until AwakenCompletedEvent is raised, and AwakeCall then runs
        // the same singleton check as Awake.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    //Awake
    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_gm == null)
        {
            DontDestroyOnLoad(this.gameObject);
            _gm = this;
        }
        else
        if (_gm != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // Data creation is delayed until InitCompletedEvent is raised, and InitCall decides
        // whether fresh data is needed.
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    //Init
    private void InitCall(InitCompletedEvent e)
    {
        // Only builds new data when none exists or the stored flag still marks a first load. The
        // flag then marks a first load, which the tactical map reads to set up its provinces.
        if (data == null || FirstLoading())
        {
            // The null test comes first in the condition, so FirstLoading(), which reads data, is
            // reached only when data already exists.
            data = new GameData();
            alreadyInitialized = true;
            // Must run after the new GameData exists, because it writes the starting stock
            // straight into it.
            InitResources();
            FirstLoading(true);
            //the first slot has been used by default
            if(SaveLoadManager._slm != null)
                _gm.SetUsedSaveSlot(SaveLoadManager._slm.selectedSlot.slot);
        }
    }

    #region General Purpose Methods

    // Returns the difficulty level of the game
    public int GetDifficulty()
    {
        return data.difficulty;
    }
    // Sets the difficulty level of the game
    public void SetDifficulty(int val)
    {
        data.difficulty = val;
    }

    // Returns the used save slot
    public int GetUsedSaveSlot()
    {
        return data.saveSlot;
    }
    // Sets the used save slot to use
    public void SetUsedSaveSlot(int val)
    {
        data.saveSlot = val;
    }

    // Returns if this is the first dialog
    public bool IsFirstdialog()
    {
        return data.isFirstDialogue;
    }
    // Set if this is the first dialog
    public void IsFirstdialog(bool val)
    {
        data.isFirstDialogue = val;
    }

    // Returns if coming from the battle scene
    public bool ComingFromBattle()
    {
        return data.comingFromBattle;
    }
    // Set if coming from the battle scene
    public void ComingFromBattle(bool val)
    {
        data.comingFromBattle = val;
    }

    #endregion
    #region Save&Load

    public void SaveGameData()
    {
        // The camera is captured before saving so that the position and zoom in data match the
        // view at save time; this step runs even when no SaveLoadManager is present and nothing
        // gets written.
        StoreCameraData();
        if(SaveLoadManager._slm != null)
            SaveLoadManager._slm.SaveGame(data.saveSlot);
    }

    //save and load
    public void SaveGameDataWithBackup()
    {
        // Same order as SaveGameData: store the camera first, then let the save manager write the
        // slot along with its backup.
        StoreCameraData();
        if(SaveLoadManager._slm != null)
            SaveLoadManager._slm.SaveGameWithBackup(data.saveSlot);
    }

    #endregion

    #region Turn&Victory

    //Turn and victory
    public void IncreaseCurrentTurn()
    {
        data.currentTurn++;
    }

    public int GetCurrentTurn()
    {
        return data.currentTurn;
    }

    public void SetHQProvince(int provinceID)
    {
        data.HQProvince = provinceID;
    }

    public int GetHQProvince()
    {
        // When the stored HQ province is no longer owned by the player, for example after it has
        // been captured, 0 is returned and the stored ID is left unchanged.
        if (ProvinceAccess.pa.GetOwner(data.HQProvince) != Owner.Player)
            return 0;
        return data.HQProvince ;
    }

    #endregion

    #region Day and Night cycle

    public bool IsDay()
    {
        return data.isDay;
    }

    public void SetDay(bool val)
    {
        data.isDay = val;
    }

    #endregion

    #region First Loading

    public bool FirstLoading()
    {
        return data.firstLoading;
    }

    public void FirstLoading(bool val)
    {
        data.firstLoading = val;
    }

    #endregion

    #region Battle

    public Battle CurrentBattle()
    {
        return data.currentBattle;
    }

    public void CurrentBattle(Battle newBattle)
    {
            data.currentBattle = newBattle;
    }

    #endregion

    #region Resources

    //Resources
    public void InitResources()
    {
        // Without a Difficulty instance the four resources keep whatever values the new GameData
        // already holds.
        if (Difficulty.diff != null)
        {
            data.gold = Difficulty.diff.mods.startingGold;
            data.wood = Difficulty.diff.mods.startingWood;
            data.stone = Difficulty.diff.mods.startingStone;
            data.iron = Difficulty.diff.mods.startingIron;
        }
    }

    public int Gold()
    {
        return data.gold;
    }
    public int Wood()
    {
        return data.wood;
    }
    public int Stone()
    {
        return data.stone;
    }
    public int Iron()
    {
        return data.iron;
    }

    public void Gold(int value)
    {
        // The delta is added first and then clamped at zero, so overspending never leaves a
        // negative stock: 50 gold plus -80 gives -30, which becomes 0. The sum is plain int
        // arithmetic, so 1 added to int.MaxValue wraps to a negative number before the clamp and
        // the result is 0.
        data.gold = Mathf.Clamp(data.gold + value, 0, int.MaxValue);
    }
    public void Wood(int value)
    {
        data.wood = Mathf.Clamp(data.wood + value, 0, int.MaxValue);
    }
    public void Stone(int value)
    {
        data.stone = Mathf.Clamp(data.stone + value, 0, int.MaxValue);
    }
    public void Iron(int value)
    {
        data.iron = Mathf.Clamp(data.iron + value, 0, int.MaxValue);
    }

    #endregion

    #region Officers
    // Officers
    public Officer GetOfficer(int ID)
    {
        // A missing ID returns null instead of throwing, so callers must handle null.
        if (data.officers.ContainsKey(ID))
        {
            return data.officers[ID];
        }
        return null;
    }

    public void AddOfficer(Officer newOfficer)
    {
        // An officer whose ID is already stored is ignored, and the first stored object for that
        // ID stays.
        if (!data.officers.ContainsKey(newOfficer.ID))
        {
            data.officers.Add(newOfficer.ID, newOfficer);
        }
    }

    public void RemoveOfficer(int ID)
    {
        if (data.officers.ContainsKey(ID))
        {
            data.officers.Remove(ID);
        }
    }

    // Player Officers

    public void AddOfficerToPlayer(int ID)
    {
        // A plain list add, so calling it twice with the same ID stores the ID twice, and
        // RemoveOfficerFromPlayer then removes only one copy.
        data.playerOfficersIDs.Add(ID);
    }

    public void RemoveOfficerFromPlayer(int ID) {
        if (data.playerOfficersIDs.Contains(ID))
        {
            data.playerOfficersIDs.Remove(ID);
        }
    }

    public bool IsPlayerOfficer(int ID)
    {
        return data.playerOfficersIDs.Contains(ID);
    }

    public List<int> GetPlayerOfficers()
    {
        // Returns the stored list itself; callers that change it change the player's roster.
        return data.playerOfficersIDs;
    }

    // Battle Board Officers

    public void AddOfficerToBoard(int ID)
    {
        data.battleBoardIDs.Add(ID);
    }

    public void AddOfficerToBoardInPosition(int index, int ID)
    {
        // An index inside the list overwrites that slot. Any other index appends at the end
        // instead of at the requested position: with 2 slots, index 5 fills slot 2. A negative
        // index throws from the list indexer.
        if(index < data.battleBoardIDs.Count)
        {
            data.battleBoardIDs[index] = ID;
        }
        else
        {
            data.battleBoardIDs.Add(ID);
        }
    }

    public void RemoveOfficerFromBoard(int slot) {
        // The slot is marked empty with -1 instead of being removed, so the list keeps its length
        // and later slots keep their positions; a slot outside the list throws.
        if(data.battleBoardIDs[slot] != -1)
            data.battleBoardIDs[slot] = -1;    
    }

    public bool IsBoardOfficer(int ID)
    {
        // Because empty slots hold -1, asking for ID -1 returns true whenever any slot is empty.
        return data.battleBoardIDs.Contains(ID);
    }

    public List<int> GetBoardOfficers()
    {
        return data.battleBoardIDs;
    }

    public BoardData GetBoardData()
    {
        return data.boardData;
    }

    // Enemy Officers

    public void AddOfficerToEnemy(int ID)
    {
        // The enemy IDs are kept in a HashSet, so adding an ID that is already present has no
        // effect.
        data.enemyOfficersIDs.Add(ID);
    }

    public void RemoveOfficerFromEnemy(int ID)
    {
        if (data.enemyOfficersIDs.Contains(ID))
        {
            data.enemyOfficersIDs.Remove(ID);
        }
    }

    public bool IsEnemyOfficer(int ID)
    {
        return data.enemyOfficersIDs.Contains(ID);
    }

    public HashSet<int> GetEnemyOfficers()
    {
        return data.enemyOfficersIDs;
    }

    // Officers under investigations

    public void AddOfficerToUnderInvestigation(int ID)
    {
        // A list add with no duplicate check; ClearUnderInvestigation empties the whole list at
        // once.
        data.officersUnderInvestigationsIDs.Add(ID);
    }

    public void RemoveOfficerFromUnderInvestigation(int ID)
    {
        if (data.officersUnderInvestigationsIDs.Contains(ID))
        {
            data.officersUnderInvestigationsIDs.Remove(ID);
        }
    }

    public bool IsUnderInvestigation(int ID)
    {
        return data.officersUnderInvestigationsIDs.Contains(ID);
    }

    public List<int> GetOfficersUnderInvestigation()
    {
        return data.officersUnderInvestigationsIDs;
    }

    public void ClearUnderInvestigation()
    {
        data.officersUnderInvestigationsIDs.Clear();
    }

    #endregion

    #region News

    public List<KeyValuePairIntNews> GetNews()
    {
        return data.turnNews;
    }

    public void AddNews(KeyValuePairIntNews news)
    {
        data.turnNews.Add(news);
    }

    public void ClearNews()
    {
        data.turnNews.Clear();
    }

    public List<News> GetNewsFromCategory(int cat)
    {
        List<News> results = new List<News>();
        // Each stored news item carries its category as the key. This scan keeps insertion order
        // and returns an empty list when nothing matches: with keys [2, 1, 2], asking for category
        // 2 yields the first and third items.
        foreach (KeyValuePairIntNews pair in data.turnNews)
        {
            if (pair.Key == cat)
                results.Add(pair.Value);
        }

        return results;
    }

    #endregion

    #region Units

    public void AddUnitAlreadyAppeared(string unitName)
    {
        data.unitsAlreadyAppeared.Add(unitName);
    }

    public bool UnitAlreadyAppeared(string unitName)
    {
        return data.unitsAlreadyAppeared.Contains(unitName);
    }

    public void AddNewUnit(string unitName)
    {
        data.newUnitsThisRound.Add(unitName);
    }

    public void ClearNewUnits()
    {
        data.newUnitsThisRound.Clear();
    }

    #endregion

    #region Provinces

    public Dictionary<int, Province> Provinces()
    {
            return data.provinces;
    }

    public void AddProvince(Province newProvince)
    {

            // Dictionary.Add throws when a province with the same ID is already stored.
            data.provinces.Add(newProvince.provinceID, newProvince);
    }

    public Province GetProvince(int ID)
    {
        // The dictionary indexer throws for an unknown ID instead of returning null.
        return data.provinces[ID];
    }

    public int IndexOfPlayerProvince(int ID)
    {
        // An ID that is not in the list also yields 0, the same value returned for the first
        // entry, so callers cannot tell the two cases apart from the result alone.
        if (data.playerProvinces.Contains(ID))
        {
            return data.playerProvinces.IndexOf(ID);
        }
        return 0;
    }

    public int GetPlayerProvince(int index)
    {
        return data.playerProvinces[index];
    }

    public List<int> PlayerProvinces()
    {
        return data.playerProvinces;
    }

    public List<int> SortedPlayerProvinces(ProvinceSorting sort, bool descending)
    {
        // Sorting a copy leaves the stored order of player provinces unchanged.
        List<int> sortedData = new List<int>(data.playerProvinces);
        ProvincesListSort(sortedData, sort);
        // The sort is ascending and stable, so reversing it gives descending order with ties in
        // the reverse of their stored order: IDs [4, 7] with equal gold come back as [7, 4].
        if (descending)
            sortedData.Reverse();
        return sortedData;
    }

    public void ProvincesListSort(List<int> sourceData, ProvinceSorting sort)
    {
        // Each case runs the same insertion sort on a different statistic read from
        // ProvinceAccess.pa, moving an ID left while its value is strictly lower than its
        // neighbour's. Equal values never swap, so ties keep their input order: gold values [5, 3,
        // 5] end as [3, 5, 5], with the two 5s in their original order. A sort value with no case
        // leaves the list untouched.
        switch (sort)
        {
            case ProvinceSorting.Gold:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    // The values are fetched again on every comparison, so the result reflects the
                    // province data at the moment of sorting.
                    while (index2 > 0 && ProvinceAccess.pa.GetGoldProduction(sourceData[index2]) < ProvinceAccess.pa.GetGoldProduction(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Wood:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetWoodProduction(sourceData[index2]) < ProvinceAccess.pa.GetWoodProduction(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Stone:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetStoneProduction(sourceData[index2]) < ProvinceAccess.pa.GetStoneProduction(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Iron:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetIronProduction(sourceData[index2]) < ProvinceAccess.pa.GetIronProduction(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Attack:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetAttack(sourceData[index2]) < ProvinceAccess.pa.GetAttack(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Defense:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetDefense(sourceData[index2]) < ProvinceAccess.pa.GetDefense(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Espionage:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetEspionage(sourceData[index2]) < ProvinceAccess.pa.GetEspionage(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Authority:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetAuthority(sourceData[index2]) < ProvinceAccess.pa.GetAuthority(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Rebellion:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetRebelliousActivity(sourceData[index2]) < ProvinceAccess.pa.GetRebelliousActivity(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Happiness:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetHappiness(sourceData[index2]) < ProvinceAccess.pa.GetHappiness(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;

            case ProvinceSorting.Population:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetPopulation(sourceData[index2]) < ProvinceAccess.pa.GetPopulation(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;
            case ProvinceSorting.Food:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetFoodProduction(sourceData[index2]) < ProvinceAccess.pa.GetFoodProduction(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;
            case ProvinceSorting.Research:
                for (int index = 1; index < sourceData.Count; index++)
                {
                    int index2 = index;
                    while (index2 > 0 && ProvinceAccess.pa.GetResearch(sourceData[index2]) < ProvinceAccess.pa.GetResearch(sourceData[index2 - 1]))
                    {
                        Exchange(sourceData, index2, index2 - 1);
                        index2--;
                    }
                }
                break;
        }

    }

    /// <summary>
    /// Swaps two entries in place; both indices must lie inside the list.
    /// </summary>
    public static void Exchange(List<int> data, int index1, int index2)
        {
            int temp = 0;
            temp = data[index1];
            data[index1] = data[index2];
            data[index2] = temp;
        }

    public List<int> NonPlayerProvinces()
    {
        List<int> result = new List<int>();

        // Returns every stored province ID that is not owned by the player, in the dictionary's
        // enumeration order.
        foreach(int id in data.provinces.Keys)
        {
            if (!data.playerProvinces.Contains(id))
            {
                result.Add(id);
            }
        }

        return result;
    }

    public bool IsPlayerProvince(int ID)
    {
        return data.playerProvinces.Contains(ID);
    }

    public void AddPlayerProvince(int ID)
    {
        // Duplicates are refused, so each province appears in the player list at most once and a
        // single Remove clears it.
        if (!data.playerProvinces.Contains(ID))
        {
            data.playerProvinces.Add(ID);
        }
    }

    public void RemovePlayerProvince(int ID)
    {
        if (data.playerProvinces.Contains(ID))
        {
            data.playerProvinces.Remove(ID);
        }
    }

    #endregion

    #region Random Events

    // Random Events
    public void AddEvent(RandomEvent ev, bool global)
    {
        if (global)
        {
            // Both event tables use Dictionary.Add, so an event ID already present in the chosen
            // table throws.
            data.globalRandomEvents.Add(ev.ID, ev);
        }else
        {
            data.localRandomEvents.Add(ev.ID, ev);
        }
    }

    public void RemoveEvent(int ID, bool global)
    {
        // Removing an ID that is not present simply does nothing.
        if (global)
            data.globalRandomEvents.Remove(ID);
        else
            data.localRandomEvents.Remove(ID);
    }

    public Dictionary<int, RandomEvent> Events(bool global)
    {
        if (global)
            return data.globalRandomEvents;
        else
            return data.localRandomEvents;
    }
    // Already Occurred Events
    public bool AlreadyHappened(int ID, bool positive)
    {
        if (positive)
            return data.alreadyOccurredPositiveEvents.Contains(ID);
        else
            return data.alreadyOccurredNegativeEvents.Contains(ID);
    }

    public void AddHappenedEvent(int ID, bool positive)
    {
        if (positive)
            data.alreadyOccurredPositiveEvents.Add(ID);
        else
            data.alreadyOccurredNegativeEvents.Add(ID);
    }

    public void ClearHappenedEvents(bool positive)
    {
        if (positive)
            data.alreadyOccurredPositiveEvents.Clear();
        else
            data.alreadyOccurredNegativeEvents.Clear();
    }

    public List<int> AlreadyOccurredEvents(bool positive)
    {
        if (positive)
            return data.alreadyOccurredPositiveEvents;
        else
            return data.alreadyOccurredNegativeEvents;
    }

    // Totals and more
    public void SetTurnToNext(int val)
    {
        data.turnToNext = val;
    }

    public int GetTurnToNext()
    {
        return data.turnToNext;
    }

    public void SetTurnOfNextEvent(int val)
    {
        data.turnOfNextEvent = val;
    }

    public int GetTurnOfNextEvent()
    {
        return data.turnOfNextEvent;
    }

    public void EventReady(bool val)
    {
        data.randomEventReady = val;
    }

    public bool IsEventReady()
    {
        return data.randomEventReady;
    }

    // Modifiers
    public int RandomEventModifierRE()
    {
        return data.randomEventModifierRE;
    }

    public void RandomEventModifierRE(int val)
    {
        // The setter overloads of these modifiers add to the stored value instead of replacing it:
        // RandomEventModifierRE(3) followed by RandomEventModifierRE(-1) leaves a net +2.
        data.randomEventModifierRE += val;
    }

    public int GovernorsLoyaltyModifierRE()
    {
        return data.governorsLoyaltyModifierRE;
    }

    public void GovernorsLoyaltyModifierRE(int val)
    {
        data.governorsLoyaltyModifierRE += val;
    }

    public int LuckModifierRE()
    {
        return data.luckModifierRE;
    }

    public void LuckModifierRE(int val)
    {
        data.luckModifierRE += val;
    }

    public int LeadershipModifierRE()
    {
        return data.leadershipModifierRE;
    }

    public void LeadershipModifierRE(int val)
    {
        data.leadershipModifierRE += val;
    }

    public int EmpathyModifierRE()
    {
        return data.empathyModifierRE;
    }

    public void EmpathyModifierRE(int val)
    {
        data.empathyModifierRE += val;
    }

    public int SelfControlModifierRE()
    {
        return data.selfControlModifierRE;
    }

    public void SelfControlModifierRE(int val)
    {
        data.selfControlModifierRE += val;
    }

    public int ManagementModifierRE()
    {
        return data.managementModifierRE;
    }

    public void ManagementModifierRE(int val)
    {
        data.managementModifierRE += val;
    }

    public Dictionary<int, KeyValuePairIntInt> GetDetectedEvents()
    {
        return data.detectedIncomingEvents;
    }

    public void AddDetectedEvent(int ID, KeyValuePairIntInt detection)
    {
        // Dictionary.Add throws when the event ID has already been detected; RemoveDetectedEvent
        // and ClearDetectedEvents are the ways to drop entries.
        data.detectedIncomingEvents.Add(ID, detection);
    }

    public void RemoveDetectedEvent(int ID)
    {
        data.detectedIncomingEvents.Remove(ID);
    }

    public void ClearDetectedEvents()
    {
        data.detectedIncomingEvents.Clear();
    }

    public Dictionary<int, KeyValuePairStringInt> GetEventsPrevention()
    {
        return data.eventsPrevention;
    }

    public void AddEventPrevention(int ID, KeyValuePairStringInt prevention)
    {
        // Entries are keyed by ID, so adding a second prevention for the same ID throws;
        // RemoveProvincePrevention removes from this same table.
        data.eventsPrevention.Add(ID, prevention);
    }

    public void RemoveProvincePrevention(int ID)
    {
        data.eventsPrevention.Remove(ID);
    }

    public bool FirstPreventionDone()
    {
        return data.firstPreventionDone;
    }

    public void FirstPreventionDone(bool val)
    {
        data.firstPreventionDone = val;
    }

    #endregion

    #region Attack and Scout actions
 
    public AttackScoutAction GetAction(int ID)
    {
        if (data.attackScoutActions.ContainsKey(ID))
        {
            return data.attackScoutActions[ID];
        }
        return null;
    }

    public Dictionary<int, AttackScoutAction> Actions()
    {
        return data.attackScoutActions;
    }

    public void AddAction(AttackScoutAction asa)
    {
        // An action whose actionID is already stored is ignored, so the first registered object
        // stays in place.
        if (!data.attackScoutActions.ContainsKey(asa.actionID))
        {
            data.attackScoutActions.Add(asa.actionID, asa);
        }
    }

    public void RemoveAction(int ID)
    {
        if (data.attackScoutActions.ContainsKey(ID))
        {
            data.attackScoutActions.Remove(ID);
        }
    }

        public HashSet<int> GetReadyActions()
        {
            return data.readyActions;
        }

        public void ClearReadyActions()
        {
            data.readyActions.Clear();
        }

        public void AddReadyAction(int ID)
        {
            // The ready set is a HashSet, so marking the same action ready twice has no extra
            // effect.
            data.readyActions.Add(ID);
        }

        public void RemoveReadyAction(int ID)
        {
            if (data.readyActions.Contains(ID))
            {
                data.readyActions.Remove(ID);
            }
        }

        public bool AllActionsSolved()
        {
            return data.allActionsSolved ;
        }

        public void AllActionsSolved(bool val)
        {
            data.allActionsSolved = val;
        }
    #endregion

    #region Tutorial

    public bool IsFirstTutorial()
    {
        return data.isFirstTutorialBattle;
    }

    public void IsFirstTutorial(bool val)
    {
        data.isFirstTutorialBattle = val;
    }

    public bool TutorialActivated()
    {
        return data.tutorialActivated;
    }

    public void TutorialActivated(bool val)
    {
        data.tutorialActivated = val;
    }

    public int TutorialStep()
    {
        return data.tutorialStep;
    }

    public void IncreaseTutorialStep()
    {
        data.tutorialStep++;
    }

    public bool GovernorTutorialStarted()
    {
        return data.governorTutorialStarted;
    }

    public void GovernorTutorialStarted(bool val)
    {
        data.governorTutorialStarted = val;
    }

    #endregion


    #region Heimer and Krovan relations

    public Heimer Heimer()
    {
        return data.heimerData;
    }

    #endregion

    #region Camera Position

    public void StoreCameraData()
    {
        // Reads the camera held by CameraEffects._cameraEffects, so that object and its camera
        // must exist whenever a save is made.
        data.cameraPosition = CameraEffects._cameraEffects.mainCamera.transform.position;
        data.orthographicSize = CameraEffects._cameraEffects.mainCamera.orthographicSize;
    }

    public Vector3 GetCameraPosition()
    {
        return data.cameraPosition;
    }

    public float GetCameraSize()
    {
        return data.orthographicSize;
    }

    #endregion

    #region Civil Unrest

    public bool IsRiotTimerActive()
    {
        return data.riotTimerActive;
    }

    public void ActivateRiotTimer()
    {
        data.riotTimerActive = true;
    }

    public int TurnsToRiot()
    {
        return data.turnsToRiot;
    }

    public int TimerTurns()
    {
        return data.timerDuration;
    }

    public void TimerTurns(int turns)
    {
        // turnsToRiot counts elapsed turns, so subtracting moves the next riot further away. The
        // result is clamped to 0 and the difficulty cap: on Normal, 10 minus 4 gives 6, and 10
        // minus -20 gives 30, which is cut to 25. Any other difficulty value leaves the count
        // unchanged.
        switch (Difficulty.diff.chosenDifficulty)
        {
            case (int)DifficultyName.Easy: data.turnsToRiot = Mathf.Clamp(data.turnsToRiot - turns, 0, 35); break;
            case (int)DifficultyName.Normal: data.turnsToRiot = Mathf.Clamp(data.turnsToRiot - turns, 0, 25); break;
            case (int)DifficultyName.Hard: data.turnsToRiot = Mathf.Clamp(data.turnsToRiot - turns, 0, 20); break;
        }
        
    }

    public int TotalTimerTurns()
    {
        switch (Difficulty.diff.chosenDifficulty)
        {
            // The riot threshold is the base duration plus the modifier, capped per difficulty: on
            // Hard, 15 plus 8 gives 23, which is cut to 20. There is no lower bound, so a negative
            // modifier can bring the threshold down to zero or below. Unlisted difficulties always
            // use 10.
            case (int)DifficultyName.Easy: return Mathf.Min(data.timerDuration + ModifierToTurns(), 35);
            case (int)DifficultyName.Normal: return Mathf.Min(data.timerDuration + ModifierToTurns(), 25);
            case (int)DifficultyName.Hard: return Mathf.Min(data.timerDuration + ModifierToTurns(), 20);
            default: return 10;
        }

    }

    public int ModifierToTurns()
    {
        return data.modifierToTurns;
    }

    public void SetModifierToTurns(int modifier)
    {
        data.modifierToTurns = modifier;
    }

    public void AddToModifierToTurns(int mod)
    {
        data.modifierToTurns += mod;
    }

    public void PassRiotTurn()
    {
        // Nothing advances until ActivateRiotTimer has been called.
        if (data.riotTimerActive)
        {
            // One call counts as one turn; when the count reaches the threshold from
            // TotalTimerTurns, a riot starts. Example on Normal with a duration of 20 and a
            // modifier of 0: the count goes from 19 to 20 and a riot starts.
            data.turnsToRiot++;
            switch (Difficulty.diff.chosenDifficulty)
            {
                case (int)DifficultyName.Easy: if (TotalTimerTurns() - data.turnsToRiot > 35) data.turnsToRiot = 35; break;
                case (int)DifficultyName.Normal: if (TotalTimerTurns() - data.turnsToRiot > 25) data.timerDuration = 25; break;
                case (int)DifficultyName.Hard: if (TotalTimerTurns() - data.turnsToRiot > 20) data.timerDuration = 20; break;
            }
            

            if (data.turnsToRiot >= TotalTimerTurns())
            {
                //stop rioting ambient sound
                AudioController.Play("RiotAmbient").FadeOut(5);
                // Random.Range with int arguments excludes its upper bound, so any player province
                // can be chosen; with no player provinces the range is 0 to 0 and the list indexer
                // throws.
                int provID = PlayerProvinces()[UnityEngine.Random.Range(0, PlayerProvinces().Count)];
                TacticalMapManager.tmm.asm.StartRiot(provID);
                switch (Difficulty.diff.chosenDifficulty)
                {
                    // With the exclusive upper bound, the next duration falls in 27 to 31 on Easy,
                    // 17 to 22 on Normal and 10 to 16 on Hard.
                    case (int)DifficultyName.Easy: data.timerDuration = UnityEngine.Random.Range(27, 32); break;
                    case (int)DifficultyName.Normal: data.timerDuration = UnityEngine.Random.Range(17, 23); break;
                    case (int)DifficultyName.Hard: data.timerDuration = UnityEngine.Random.Range(10, 17); break;
                }
                
                // Resetting the count after rerolling the duration starts the countdown to the
                // next riot.
                data.turnsToRiot = 0;
            }
        }
    }

    #endregion

    #region Krovan Attacks

    public bool KrovanAttacksActive()
    {
        return data.krovanAttacksActive;
    }

    public void ActivateKrovanAttacks()
    {
        data.krovanAttacksActive = true;
    }

    public void CheckTurnForKrovanAttack()
    {
        if (KrovanAttacksActive())
        {
            // The countdown moves before the check, so a timer of 1 or less fires on the very next
            // call.
            data.krovanTimerDuration--;

            if (data.krovanTimerDuration <= 0)
            {
                // The next countdown is set before the attack is launched, so the attack setup
                // always has a fresh timer in place.
                KrovanAttacksSetTimerToNext();
                int origin = DetermineKrovanAttackSource();
                int target = DetermineKrovanAttackTarget();
                LaunchKrovanAttack(origin, target);
            }
        }
    }

    public void KrovanAttacksSetTimerToNext()
    {
        int modifier = 0;
        // Relations below 30 shorten the gap between attacks and relations above 30 lengthen it,
        // by one turn per 10 points: relations of 10 give -2, and relations of 60 give +3.
        if(Heimer().relationsWithKrovan < 30)
        {
            modifier -= Mathf.FloorToInt((30 - Heimer().relationsWithKrovan) / 10);
        }
        else
        {
            modifier += Mathf.CeilToInt((Heimer().relationsWithKrovan - 30) / 10);
        }

        switch (Difficulty.diff.chosenDifficulty)
        {
            // Base gaps are 7 to 9 turns on Easy, 5 to 7 on Normal and 3 to 5 on Hard, before the
            // modifier is added. On Hard with relations of 0 the total is 0 to 2, and any value of
            // 1 or less means an attack on the next check.
            case (int)DifficultyName.Easy: data.krovanTimerDuration =  UnityEngine.Random.Range(7, 10) + modifier; break;
            case (int)DifficultyName.Normal: data.krovanTimerDuration = UnityEngine.Random.Range(5, 8) + modifier; break;
            case (int)DifficultyName.Hard: data.krovanTimerDuration = UnityEngine.Random.Range(3, 6) + modifier; break;
        }

    }

    public int DetermineKrovanAttackSource()
    {
        List<int> possibleSources = new List<int>();

        // Any province owned by Krovan can be the source; if Krovan holds none, the list is empty
        // and the indexer throws.
        foreach (Province prov in _gm.Provinces().Values)
        {
            if (prov.provinceOwner == Owner.Krovan)
            {
                possibleSources.Add(prov.provinceID);
            }
        }

        // The upper bound is exclusive, so every collected province can be picked with equal
        // chance.
        int random = UnityEngine.Random.Range(0, possibleSources.Count);

        return possibleSources[random];
    }

    public int DetermineKrovanAttackTarget()
    {
        List<int> possibleSources = new List<int>();

        // Check for Krovan provinces bordering the Player
        foreach (Province prov in _gm.Provinces().Values)
        {
            if (prov.provinceOwner == Owner.Krovan)
            {
                // A player province is added once for every Krovan neighbour it has, so a province
                // bordering two Krovan provinces is twice as likely to be picked as one that
                // borders a single Krovan province.
                foreach (int id in ProvinceAccess.pa.GetNeighbors(prov.provinceID))
                {
                    if (ProvinceAccess.pa.GetOwner(id) == Owner.Player)
                    {
                        possibleSources.Add(id);
                    }
                }
            }
        }

        // get a random Player province
        if (possibleSources.Count > 0)
        {
            int random = UnityEngine.Random.Range(0, possibleSources.Count);

            return possibleSources[random];
        }
        // 0 is returned when no player province borders Krovan, and that value is passed on to
        // LaunchKrovanAttack as the target.
        return 0;
    }

    public void LaunchKrovanAttack(int source, int target)
    {
        TacticalMapManager.tmm.asm.StartAttack(source, target);
    }

    #endregion

    #region Scouting
    public bool IsFirstScouting()
    {
        return data.isFirstScouting;
    }

    public void FirstScoutingDone()
    {
        data.isFirstScouting = false;
    }

    public bool IsEasyScouting()
    {
        // EasyScoutingDone decrements without a floor, so the counter can go negative, and this
        // keeps returning false once it reaches 0.
        return data.easyScoutingsLeft > 0;
    }

    public void EasyScoutingDone()
    {
        data.easyScoutingsLeft--;
    }


    #endregion


    #region TurnOfficer

    public void StoreTurnOfficer(Officer newOfficer)
    {
        // Held on the component rather than in data, so creating a new GameData does not clear it;
        // only EmptyTurnOfficer resets it.
        turnOfficer = newOfficer;
    }

    public void EmptyTurnOfficer()
    {
        turnOfficer = null;
    }

    #endregion

    #region Rebellions & Battles Results

    public void AddBattleResult(int province, int result)
    {
        if(data.battleResults.ContainsKey(province))
        {
            data.battleResults[province].Add(result);
        }
        else
        {
            // The first result for a province creates its list, and later results are appended in
            // the order they are reported.
            data.battleResults.Add(province, new List<int>());
            data.battleResults[province].Add(result);
        }
    }

    public int BattleResultsModifier(int province)
    {
        float modifier = 0;
        if (data.battleResults != null && data.battleResults.ContainsKey(province))
        {
            foreach (int value in data.battleResults[province])
            {
                // Each result of -1 subtracts 2, each 1 or 2 adds 5, and each 3 adds 10; any other
                // value is ignored. Results [1, -1, 3] give 5 - 2 + 10 = 13.
                if (value == -1)
                {
                    modifier -= 2.0f;
                }else if(value == 1 || value == 2)
                {
                    modifier += 5.0f;
                }else if(value == 3)
                {
                    modifier += 10.0f;
                }
            }
        }

        // Every step is a whole number, so rounding up never changes the sum; a province with no
        // recorded results, or no results table at all, gives 0.
        return Mathf.CeilToInt(modifier);
    }
    #endregion

    #region Player Tributes

    public int TurnsToNextTribute()
    {
        return data.turnsToNextTribute;
    }

    public int TributeIndex()
    {
        return data.currentTotalTributeIndex;
    }

    public void PayTribute(bool paid)
    {
        // Marked on every call, paid or not, so after the first call the first payment always
        // counts as made.
        data.firstPaymentMade = true;
        if (paid)
        {
            data.successfullTributePayments++;
            data.currentTotalTributeIndex++;
            data.lastTributePaid = true;
        }
        else
        {
            // A missed payment is recorded as a failure, but it still moves to the next tribute in
            // the sequence, just as a paid one does.
            FailedPayment();
            data.currentTotalTributeIndex++;
        }

        // Both outcomes schedule the next tribute 30 turns from now: at turn 12 it falls on turn
        // 42. This also replaces the identical schedule that FailedPayment has already set.
        data.turnNextTribute = GetCurrentTurn() + 30;
        data.turnsToNextTribute = 30;
    }

    public void FailedPayment()
    {
        // Called on its own, this records a failure and pushes the deadline back 30 turns without
        // advancing the tribute index, unlike PayTribute(false).
        data.failedTributePayments++;
        data.lastTributePaid = false;
        data.turnNextTribute = GetCurrentTurn() + 30;
        data.turnsToNextTribute = 30;
    }

    public int FailedPayments()
    {
        return data.failedTributePayments;
    }

    public bool TributeActive()
    {
        return data.tributesActive ;
    }

    public int TributeTurn()
    {
        return data.turnNextTribute;
    }

    public void ActivateTribute()
    {
        // The start turn is passed to GameData, which holds the tribute activation state itself.
        data.ActivateTributes(GetCurrentTurn());
    }

    public bool UpdateTurnTributes()
    {
        // Each call counts one turn down. The countdown is not reset here, so once it reaches 0
        // every later call keeps returning true until PayTribute or FailedPayment sets it back to
        // 30. Starting from 30, the thirtieth call is the first to return true.
        data.turnsToNextTribute--;

        return data.turnsToNextTribute <= 0;
    }

    public void TurnBlockedByTribute(bool val)
    {
        data.tributeTurnBlockOn = val;
    }

    public bool TurnBlockedByTribute()
    {
        return data.tributeTurnBlockOn;
    }

    #endregion
}
