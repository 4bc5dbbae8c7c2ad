/*
 * Keeps one persistent research state (a Research object) and a dictionary of Technology
 * definitions keyed by ID, and advances research turn by turn. AddTechToResearch starts a tech
 * once its prerequisite is unlocked and pours stored points into its progress. NewTurn adds the
 * turn's buffered points, and when the cost is met it dispatches on category and type to an apply
 * method. That method records the unlock, adds to the cumulative modifiers and tier counters, and
 * posts a localized news item. NewTurn also adjusts the autoresolve bonuses and then starts the
 * next ID from the game data's research queue. The static techCtrl is set by whichever of Awake,
 * AwakeCall or ExternalAwake runs first while it is null, and any other instance that reaches one
 * of them destroys its game object.
 */
using UnityEngine;
using I2.Loc;
using System;
using System.Collections.Generic;
using EventsNamespace;

public class TechnologyManager : MonoBehaviour {

	/// <summary>
	/// Assigned by the first awake path to run while it is still null; a second instance compares
	/// against it and destroys itself.
	/// </summary>
	public static TechnologyManager techCtrl;

	/// <summary>
	/// Created empty in each awake path. Every method that indexes it with an ID throws
	/// KeyNotFoundException if that ID is absent.
	/// </summary>
	public Dictionary<string,Technology> allTechs;

	/// <summary>
	/// Most methods guard against null here, but CurrentTowerAbilityLevel, GetSkillCostPerLevel,
	/// the apply and unlock methods, and the IsXUnlocked queries use it directly.
	/// </summary>
	public Research _res;

	public void SelfDestroy()
    {
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Does nothing unless the tech's required ID is empty or already unlocked. It first cancels
	/// the current research, so with a non-empty queue the halved old progress is carried into this
	/// tech.
	/// </summary>
	public void AddTechToResearch(string ID)
    {
		if (_res != null) 
		{
			if (allTechs [ID].required == "" || _res.unlockedTechnologies.Contains (allTechs [ID].required)) 
			{
				RemoveTechFromResearch ();
				_res.beingResearchedID = ID;
				// Stored points are moved into progress, capped at the cost. For example, with
				// progress 0, 5 stored points and rpCost 8, progress becomes 5 and the stored
				// points drop to 0.
				_res.alreadyResearched = Mathf.Clamp (_res.alreadyResearched + _res.researchPoints, 0, allTechs [ID].rpCost);
				// With 10 stored points and rpCost 8, progress clamps to 8 and 2 points stay
				// stored. The completion itself is applied by the next NewTurn, which sees
				// progress at full cost.
				if (_res.alreadyResearched >= allTechs [ID].rpCost) 
				{
					_res.researchPoints -= allTechs[ID].rpCost;
					_res.researchPoints = Mathf.Clamp(_res.researchPoints, 0, _res.maxResearchPoints);
					return;
				}

				// Not enough to finish, so every stored point was spent on progress.
				_res.researchPoints = 0;
				_res.researchPoints = Mathf.Clamp(_res.researchPoints, 0, _res.maxResearchPoints);
			}
		}
	}

	/// <summary>
	/// Only acts when something is being researched. If the queue has entries, progress is floored
	/// to half and kept for the next AddTechToResearch. Otherwise half is refunded to stored
	/// points, capped at the maximum, and progress resets. For example, progress 7 becomes 3.
	/// </summary>
	public void RemoveTechFromResearch()
    {
		if (_res != null && _res.beingResearchedID != "") 
		{	
			_res.beingResearchedID = "";
			if (GameDataManager._gm.data.researchQueue.Count > 0)
				_res.alreadyResearched = Mathf.FloorToInt (_res.alreadyResearched / 2f);
			else 
			{
				_res.researchPoints = Mathf.Clamp (Mathf.FloorToInt (_res.alreadyResearched / 2f), 0, _res.maxResearchPoints);
				_res.alreadyResearched = 0;
			}
		}
	}

	/// <summary>
	/// Techs with levels count as researched once their techClass has an ability level above zero.
	/// Other techs are checked against unlockedTechnologies.
	/// </summary>
	public bool IsResearched(string ID)
    {
		if (_res != null) 
		{
			if (allTechs [ID].hasLevels) 
			{
				return CurrentTowerAbilityLevel (ID) > 0;
			}

			return _res.unlockedTechnologies.Contains (ID);
		}
		return false;
	}

	/// <summary>
	/// Uses the same prerequisite test as AddTechToResearch, and returns false when no Research
	/// exists.
	/// </summary>
	public bool HasRequisites(string ID)
	{
		if (_res != null) 
		{
			if (allTechs [ID].required == "" || _res.unlockedTechnologies.Contains (allTechs [ID].required))
				return true;
		}
			return false;

	}

	public string CurrentResearch()
    {
		if (_res != null)
			return _res.beingResearchedID;

		return "";
	}

	/// <summary>
	/// Returns -1 rather than 0 when no Research exists, so callers can tell a missing state from
	/// zero progress.
	/// </summary>
	public int CurrentResearchProgress()
    {
		if (_res != null)
			return _res.alreadyResearched;

		return -1;
	}

	public int ResearchProduction()
    {
		if (_res != null)
			return _res.researchPointsProduction;

		return -1;
	}

	public int ResearchPointsStorage()
	{
		if (_res != null)
			return _res.researchPoints;

		return 0;
	}

	/// <summary>
	/// Ability levels are stored per techClass in unlockedAbilities and raised by
	/// UnlockAbilityLevel. A class never unlocked reads as level 0.
	/// </summary>
	public int CurrentTowerAbilityLevel(string ID)
    {
		if (_res.unlockedAbilities.ContainsKey (allTechs [ID].techClass)) 
		{
			return _res.unlockedAbilities [allTechs [ID].techClass];
		}
		return 0;
	}

	/// <summary>
	/// The enum's integer value indexes abilitiesStats to get a name. That name only matches when
	/// it equals the techClass used as the key by UnlockAbilityLevel.
	/// </summary>
	public int CurrentTowerAbilityLevel(TowerAbilityIDs ID)
	{
		string abilityName = TowerAbilitiesManager._manager.abilitiesStats[(int)ID].abilityName;

		if (_res.unlockedAbilities.ContainsKey (abilityName)) 
		{
			return _res.unlockedAbilities [abilityName];
		}
		return 0;
	}

	/// <summary>
	/// Gives the cost of the next level by indexing rpCosts with the current level: level 0 reads
	/// rpCosts[0] and level 2 reads rpCosts[2]. rpCosts therefore needs an entry for every level
	/// reached.
	/// </summary>
	public int GetSkillCostPerLevel(string ID)
    {
		if (_res.unlockedAbilities.ContainsKey (allTechs [ID].techClass)) 
		{
			return allTechs[ID].rpCosts[_res.unlockedAbilities [allTechs [ID].techClass]];
		}
		return allTechs[ID].rpCosts[0];
	}

	public void SetResearchProduction(int value)
    {
		if (ResearchExists ())
			_res.researchPointsProduction = value;	
	}

	/// <summary>
	/// Adds to the per-turn buffer without clamping. NewTurn later spends the buffer on progress or
	/// moves it into storage.
	/// </summary>
	public void AddResearchPointsPerTurn(int value)
	{
		if (ResearchExists ())		
			_res.researchPointsTempBuffer += value;		
	}

	/// <summary>
	/// Overwrites both the buffer and the stored points with clamp(buffer + value, 0, max). For
	/// example, buffer 3 and value 4 with max 5 set both to 5.
	/// </summary>
	public void AddResearchPoints(int value)
    {
		if (ResearchExists ())		
			_res.researchPointsTempBuffer = _res.researchPoints = Mathf.Clamp (_res.researchPointsTempBuffer + value, 0, _res.maxResearchPoints);		
	}

	/// <summary>
	/// Moves the buffer into storage capped at the maximum, and any excess is lost. For example, 4
	/// stored, 3 buffered and max 5 give 5 stored and an empty buffer.
	/// </summary>
	public void EmptyResearchPointsBuffer()
    {
		if (ResearchExists ())
		{
			_res.researchPoints = Mathf.Clamp (_res.researchPoints + _res.researchPointsTempBuffer, 0, _res.maxResearchPoints);
			_res.researchPointsTempBuffer = 0;
		}
	}

	/// <summary>
	/// Unlocks add a tier-specific amount to unlocksBattleBonus, and upgrades add one to
	/// upgradesBattleBonus. Any tier outside 0 to 4 leaves _temp at 0, so the sum is unchanged.
	/// </summary>
	public void UpdateAutoresolveValues(bool unlock, int tier)
	{
		float _temp = 0f;

		if (unlock)
		{
			switch (tier)
			{
				case 0: _temp = 0.2857143f; break;
				case 1: _temp = 0.5f; break;
				case 2: _temp = 0.5f; break;
				case 3: _temp = 0.85714287f; break;
				case 4: _temp = 3f; break;
			}

			// The return keeps an unlock from also adding to the upgrade bonus.
			_res.unlocksBattleBonus += _temp;
			return;
		}

		switch (tier)
		{
			case 0: _temp = 0.21428572f; break;
			case 1: _temp = 0.2f; break;
			case 2: _temp = 0.30769232f; break;
			case 3: _temp = 0.33333334f; break;
			case 4: _temp = 0.29411766f; break;		
		}

		_res.upgradesBattleBonus += _temp;
	}

	public bool ResearchExists()
    {
		return _res != null;
	}
		
	/// <summary>
	/// Runs one turn of research. With nothing being researched, the buffer simply goes into
	/// storage.
	/// </summary>
	public void NewTurn()
	{
		if (ResearchExists ()) 
		{
			string res = CurrentResearch ();
			if (res != "")
			{
				// The remaining cost is taken before the buffer is added, so that the leftover can
				// be computed after completion.
				int tempRP = allTechs [res].rpCost - _res.alreadyResearched;
				// For example, with rpCost 10, progress 6 and buffer 7, tempRP is 4 and progress
				// clamps to 10, which completes the tech.
				_res.alreadyResearched = Mathf.Clamp (_res.alreadyResearched + _res.researchPointsTempBuffer, 0, allTechs [res].rpCost);
				if (_res.alreadyResearched >= allTechs [res].rpCost) 
				{
                    // Each completion adds 50 to the campaign score, and only tier 5 techs report
                    // their category to achievements.
                    if (CampaignScoreManager._csm != null)
                        CampaignScoreManager._csm.AddToScore(50);

					if (AchievementsManager._manager != null)					
						if (allTechs[res].tier == 5)
							AchievementsManager._manager.AddTech(allTechs[res].category);
					
					_res.alreadyResearched = 0;
					// Continuing the example, the leftover is 7 - 4 = 3, capped at the maximum,
					// and it becomes both the buffer and the stored points.
					_res.researchPointsTempBuffer = Mathf.Clamp (_res.researchPointsTempBuffer - tempRP, 0, _res.maxResearchPoints);;
					_res.researchPoints = Mathf.Clamp(_res.researchPointsTempBuffer, 0, _res.maxResearchPoints);

					// Each apply method clears beingResearchedID, so a category or type with no
					// case here applies nothing and leaves that ID set.
					switch (allTechs [res].category) 
					{
					case 0: //TOWERS
						switch (allTechs[res].type)
								{
								case 0: //Update
									AddTowerUpdate (allTechs [res]);
									// Stat upgrades feed the upgrade bonus, and every unlock path
									// feeds the unlock bonus.
									UpdateAutoresolveValues (false, allTechs [res].tier);
									break;
								case 1: //Unlock
									UnlockTower (allTechs [res]);
									UpdateAutoresolveValues (true, allTechs [res].tier);
									break;
								case 2:
								// Type 2 tower techs with a stat of 5 or more raise an ability
								// level. Lower stats unlock a tower.
								if (allTechs [res].stat >= 5)
                                {
									UnlockAbilityLevel (allTechs [res]);
									UpdateAutoresolveValues (true, allTechs [res].tier);
								}
                                else
                                {
									UnlockTower (allTechs [res]);
									UpdateAutoresolveValues (true, allTechs [res].tier);
								}
									break;							
								}				
						break;
					case 1: //MEN
								AddMenUpdate (allTechs [res]);
								UpdateAutoresolveValues (false, allTechs [res].tier);
						break;
					case 2: //BUILDINGS
						switch (allTechs[res].type)
								{
								case 0: //Update
									AddBuildingsUpdate (allTechs [res]);
									UpdateAutoresolveValues (false, allTechs [res].tier);
									break;
								case 1: //Bulding unlock
									UnlockBuilding (allTechs [res]);
									UpdateAutoresolveValues (true, allTechs [res].tier);
									break;
								case 2: //Castle upgrade unlock
									// A stat of 0 unlocks a castle tier, and any other stat
									// unlocks a castle ability.
									if (allTechs [res].stat == 0)
                                    {
										UnlockCastle (allTechs [res]);
										UpdateAutoresolveValues (true, allTechs [res].tier);
									}
                                    else
                                    {
										UnlockCastleAbility (allTechs [res]);
										UpdateAutoresolveValues (true, allTechs [res].tier);
									}									
									break;							
								}				
						break;
					}

					// Because beingResearchedID is already empty, AddTechToResearch does no
					// halving here. If the dequeued ID's prerequisite is missing, it is dropped
					// and nothing is being researched.
					if (GameDataManager._gm.data.researchQueue.Count > 0) 
					{
						string tempSting = GameDataManager._gm.data.researchQueue.Dequeue ();
						AddTechToResearch (tempSting);
					}					
				} 
				else
                {
					// The whole buffer went into progress, so nothing is left to store.
					_res.researchPointsTempBuffer = 0;
					_res.researchPoints = 0;
				}
			} 
			else 
			{
				EmptyResearchPointsBuffer ();
			}
		} 
	}

	/// <summary>
	/// Adds tech.value to the total for its stat and counts the upgrade. Armor is truncated to int,
	/// so 1.7 adds 1.
	/// </summary>
	public void AddTowerUpdate(Technology tech)
    {
		_res.unlockedTechnologies.Add (tech.ID);
		switch (tech.stat) 
		{
		case 0: //DAMAGE
			_res.damageUpgrades ++;
			_res.totalDamageMod += tech.value; 
			break;
		case 1: //RANGE
			_res.rangeUpgrades ++;
			_res.totalRangeMod += tech.value; 
			break;
		case 2: //FIRERATE
			_res.fireRateUpgrades ++;
			_res.totalFireRateMod += tech.value;
			break;
		case 3: //ARMOR
			_res.armorUpgrades ++;
			_res.totalArmorMod += (int)tech.value; 
			break;
		case 4: //HEALTH
			_res.healthUpgrades ++;
			_res.totalHealthMod += tech.value; 
			break;
		case 5: //BUILDING COST
			_res.buildingCostsUpgrades++;
			_res.totalBuildingCostsMod += tech.value;
			break;
		}

		try
        {
			// Research starts each list with five zeros, so tiers 1 to 5 map to slots 0 to 4. Any
			// other tier is logged and skipped here.
			_res.categoryOneUnlocked [tech.tier - 1]++;
		}
        catch (ArgumentOutOfRangeException e)
        {
			Debug.Log ("Exception " + e);
			Debug.Log ("Throw by tier " + tech.tier + " of " + tech.techName);
		}

		if (_res.unlockedTierCatOne < 5) 
		{			
			// Only stat upgrades (type 0) advance tiers. With unlocksToNextTier 2, a second tier-1
			// upgrade opens tier 2, and Max keeps the tier from dropping.
			if (tech.type == 0 && _res.categoryOneUnlocked [tech.tier - 1] >= _res.unlocksToNextTier)			
				_res.unlockedTierCatOne = Mathf.Max (_res.unlockedTierCatOne, tech.tier + 1);			
		}

		// Clearing the ID marks the research finished, so later calls see nothing in progress.
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	/// <summary>
	/// Follows the same pattern as AddTowerUpdate for the men category, using the category-two
	/// counters. Armor and builder counts are truncated to int.
	/// </summary>
	public void AddMenUpdate(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		switch (tech.stat) 
		{
		case 0: //DAMAGE
			_res.menDamageUpgrades ++;
			_res.menTotalDamageMod += tech.value; 
			break;
		case 1: //HEALTH
			_res.menHealthUpgrades ++;
			_res.menTotalHealthMod += tech.value; 
			break;
		case 2: //SPEED
			_res.menSpeedUpgrades ++;
			_res.menTotalSpeedMod += tech.value; 
			break;
		case 3: //ARMOR
			_res.menArmorUpgrades ++;
			_res.menTotalArmorMod += (int)tech.value; 
			break;
		case 4: //BUILDING SPEED
			_res.menBuildingSpeedUpgrades ++;
			_res.menTotalBuildingSpeedMod += tech.value; 
			break;
		case 5: //BUILDERS NUMBERS
			_res.buildersNumbersUpgrades++;
			_res.buildersNumbersMod += (int)tech.value;
			break;
		case 6: //BUILDERS RESPAWN
			_res.buildersRespawnTimerUpgrades++;
			_res.buildersRespawnTimerMod += tech.value;
			break;
		}

		try{
			_res.categoryTwoUnlocked[tech.tier - 1]++;
		}
        catch (ArgumentOutOfRangeException e)
        {
			Debug.Log ("Exception " + e);
			Debug.Log ("Throw by tier " + tech.tier + " of " + tech.techName);
		}

		if (_res.unlockedTierCatTwo < 5) 
		{			
			if (tech.type == 0 && _res.categoryTwoUnlocked [tech.tier - 1] >= _res.unlocksToNextTier)			
				_res.unlockedTierCatTwo = Mathf.Max (_res.unlockedTierCatTwo, tech.tier + 1);			
		}

		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	/// <summary>
	/// Follows the same pattern for buildings, using the category-three counters. Production,
	/// castle armor and barracks values are truncated to int.
	/// </summary>
	public void AddBuildingsUpdate(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		switch (tech.stat) 
		{
		case 0: //WOOD  PRODUCTION
			_res.woodProductionUpgrades ++;
			_res.totalWoodProductionMod += (int)tech.value; 
			break;
		case 1: //STONE PRODUCTION
			_res.stoneProductionUpgrades ++;
			_res.totalStoneProductionMod += (int)tech.value; 
			break;
		case 2: //IRON PRODUCTION
			_res.ironProductionUpgrades ++;
			_res.totalIronProductionMod += (int)tech.value;
			break;
		case 3: //RESOURCES TIMER
			_res.resourcesTimerUpgrades ++;
			_res.totalResourcesTimerMod += tech.value; 
			break;
		case 4: //CASTLE HP
			_res.castleHealthUpgrades ++;
			_res.totalCastleHealthMod += tech.value;
			break;
		case 5: //CASTLE ARMOR
			_res.castleArmorUpgrades ++;
			_res.totalCastleArmorMod += (int)tech.value;
			break;
		case 6: //BUILDING COST
			_res.buildingsBuildingCostsUpgrades ++;
			_res.totalbuildingsBuildingCostsMod += tech.value;
			break;
		case 7: //MAX BARRACKS
			_res.barracksMaxNumberUpgrades ++;
			_res.totalbarracksMaxNumbeMod += (int)tech.value;
			break;
		}

		try{
			_res.categoryThreeUnlocked [tech.tier - 1]++;
		}
        catch (ArgumentOutOfRangeException e)
        {
			Debug.Log ("Exception " + e);
			Debug.Log ("Throw by tier " + tech.tier + " of " + tech.techName);
		}

		if (_res.unlockedTierCatThree < 5) 
		{			
			if (tech.type == 0 && _res.categoryThreeUnlocked [tech.tier - 1] >= _res.unlocksToNextTier)			
				_res.unlockedTierCatThree = Mathf.Max (_res.unlockedTierCatThree, tech.tier + 1);			
		}

		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	/// <summary>
	/// Towers are recorded by techClass, which is the name IsTowerUnlocked checks.
	/// </summary>
	public void UnlockTower(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		_res.unlockedTowers.Add (tech.techClass);
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	/// <summary>
	/// The tech name is recorded once, while the level keyed by techClass starts at 1 and rises on
	/// each completion. CurrentTowerAbilityLevel and GetSkillCostPerLevel read this level.
	/// </summary>
	public void UnlockAbilityLevel(Technology tech)
    {
		_res.unlockedTechnologies.Add (tech.ID);

		if (!_res.unlockedTowerAbilities.Contains(tech.techName))
			_res.unlockedTowerAbilities.Add(tech.techName);

		if (!_res.unlockedAbilities.ContainsKey (tech.techClass))
			_res.unlockedAbilities.Add (tech.techClass, 1);
		else
			_res.unlockedAbilities [tech.techClass] ++;
	
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	public void UnlockBuilding(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		_res.unlockedBuildings.Add (tech.techName);
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	/// <summary>
	/// The names recorded here are what CastleTierUnlocked checks.
	/// </summary>
	public void UnlockCastle(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		_res.unlockedCastle.Add (tech.techName);
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	public void UnlockCastleAbility(Technology tech)
	{
		_res.unlockedTechnologies.Add (tech.ID);
		_res.unlockedCastleAbilities.Add (tech.techName);
		_res.beingResearchedID = ""; 
		AddResearchCompletedNews (tech);
	}

	public bool IsCastleAbilityUnlocked(string name)
	{
		return _res.unlockedCastleAbilities.Contains (name);
	}

	/// <summary>
	/// Builds a global news item of category 6, replacing #A in the translated text with the
	/// translated tech name. It is posted under key 6 when a GameDataManager exists.
	/// </summary>
	public void AddResearchCompletedNews(Technology tech)
	{
		News n = new News ();
		n.newsTitle = LocalizationManager.GetTranslation("Research completed"); 
		n.category = 6;
		n.global = true;
		n.newsText = LocalizationManager.GetTranslation ("The research on #A has been successfully completed").Replace("#A", LocalizationManager.GetTranslation(tech.techName));

		if (GameDataManager._gm != null) {
			GameDataManager._gm.AddNews(new KeyValuePairIntNews(6, n));
		}

		if (TacticalGUIManager.tgm != null) 
		{
			TacticalGUIManager.tgm.BlinkingNews (true);	
			// The research indicator blinks only when nothing is queued to start next.
			if (GameDataManager._gm.data.researchQueue.Count <= 0)
            {
				TacticalGUIManager.tgm.BlinkingResearch (true);
			}
		}
	}

	/// <summary>
	/// Each getter from here to CastleArmorUpgrades returns an accumulated total or counter, or 0
	/// when no Research exists.
	/// </summary>
	public float TowerDamageModifier()
    {
		if (!ResearchExists())
			return 0f;
		return _res.totalDamageMod;
	}

	public int TowerDamageUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.damageUpgrades;
	}

	public float TowerRangeModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.totalRangeMod;
	}

	public int TowerRangeUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.rangeUpgrades;
	}

	public float TowerFirerateModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.totalFireRateMod;
	}

	public int TowerFirerateUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.fireRateUpgrades;
	}

	public int TowerArmorBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalArmorMod;
	}

	public int TowerArmorUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.armorUpgrades;
	}

	public float TowerHealthModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.totalHealthMod;
	}

	public int TowerHealthUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.healthUpgrades;
	}

	public float TowerBuildingCostsModifier()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalBuildingCostsMod;
	}

	public int TowerBuildingCostseUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.buildingCostsUpgrades;
	}

	public float MenDamageModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.menTotalDamageMod;
	}

	public int MenDamageUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.menDamageUpgrades;
	}

	public float MenHealthModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.menTotalHealthMod;
	}

	public int MenHealthUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.menHealthUpgrades;
	}

	public float MenSpeedModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.menTotalSpeedMod;
	}

	public int MenSpeedUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.menSpeedUpgrades;
	}

	public int MenArmorBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.menTotalArmorMod;
	}

	public int MenArmorUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.menArmorUpgrades;
	}

	public float BuildingSpeedModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.menTotalBuildingSpeedMod;
	}

	public int BuildingSpeedUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.menBuildingSpeedUpgrades;
	}

	public int BuildersNumberBonus()
	{
		if (!ResearchExists ())
			return 0;
		return _res.buildersNumbersMod;
	}

	public int BuildersNumberUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.buildersNumbersUpgrades;
	}

	public float BuildersRespawnModifier()
	{
		if (!ResearchExists ())
			return 0;
		return _res.buildersRespawnTimerMod;
	}

	public int BuildersRespawnUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.buildersRespawnTimerUpgrades;
	}

	public int WoodProductionBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalWoodProductionMod;
	}

	public int WoodProductionUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.woodProductionUpgrades;
	}

	public int StoneProductionBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalStoneProductionMod;
	}

	public int StoneProductionUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.stoneProductionUpgrades;
	}

	public int IronProductionBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalIronProductionMod;
	}

	public int IronProductionUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.ironProductionUpgrades;
	}

	public float ResourcesTimerModifier()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalResourcesTimerMod;
	}

	public int ResourcesTimerUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.resourcesTimerUpgrades;
	}

	public float BuildingsCostModifier()
	{
		if (!ResearchExists())
			return 0f;
		return _res.totalbuildingsBuildingCostsMod;
	}

	public int BuildingsCostUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.buildingsBuildingCostsUpgrades;
	}

	public int MaxBarracksModifier()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalbarracksMaxNumbeMod;
	}

	public int MaxBarracksUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.barracksMaxNumberUpgrades;
	}

	public float CastleHealthModifier()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalCastleHealthMod;
	}

	public int CastleHealthUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.castleHealthUpgrades;
	}

	public int CastleArmorBonus()
	{
		if (!ResearchExists())
			return 0;
		return _res.totalCastleArmorMod;
	}

	public int CastleArmorUpgrades()
	{
		if (!ResearchExists())
			return 0;
		return _res.castleArmorUpgrades;
	}

	/// <summary>
	/// Tower names come from techClass values, plus the starting Scouts and Guards.
	/// </summary>
	public bool IsTowerUnlocked(string name)
    {
		return _res.unlockedTowers.Contains (name);
	}

	/// <summary>
	/// The highest tier is checked first, so Fortress gives 2 even when Fort is also present. A
	/// castle with neither, such as the starting Village, gives 0.
	/// </summary>
	public int CastleTierUnlocked()
	{
		if (_res.unlockedCastle.Contains ("Fortress"))
			return 2;
		if (_res.unlockedCastle.Contains ("Fort"))
			return 1;

		return 0;
	}

	public bool IsBuildingUnlocked(string name)
	{
		return _res.unlockedBuildings.Contains (name);
	}

	/// <summary>
	/// Categories 0 to 2 match NewTurn's tower, men and buildings categories. Any other value
	/// returns -1.
	/// </summary>
	public int UnlockedTier(int category)
    {
		switch (category)
		{
			case 0: return _res.unlockedTierCatOne;
			case 1: return _res.unlockedTierCatTwo;
			case 2: return _res.unlockedTierCatThree;
		}
		return -1;
	}

	/// <summary>
	/// Registers AwakeCall for AwakenCompletedEvent through AddListenerOnce.
	/// </summary>
	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	/// <summary>
	/// Does the same as Awake: the first instance persists across scene loads and gets a fresh
	/// empty dictionary and Research.
	/// </summary>
	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (techCtrl == null)
		{
			DontDestroyOnLoad(this.gameObject);
			techCtrl = this;
			allTechs = new Dictionary<string, Technology> ();
			_res = new Research();
		} 
		else if (techCtrl != this)
		{
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Works like Awake but without DontDestroyOnLoad, so this instance stays tied to its scene.
	/// </summary>
	public void ExternalAwake()
    {
		if (techCtrl == null)
        {
			techCtrl = this;
			allTechs = new Dictionary<string, Technology> ();
			_res = new Research();
		} 
		else if (techCtrl != this)
        {
			Destroy(this.gameObject);
		}
	}

	void Awake()
    {
		if (techCtrl == null)
        {
			DontDestroyOnLoad(this.gameObject);
			techCtrl = this;
			allTechs = new Dictionary<string, Technology> ();
			_res = new Research();
		} 
		else if (techCtrl != this)
        {
			Destroy(this.gameObject);
		}
	}

	/// <summary>
	/// Resets only the unlock sets and ability levels to the starting entries that the Research
	/// constructor adds. Points, progress, modifiers and tier counters keep their values.
	/// </summary>
	public void CleanUpResearch()
	{
		_res.unlockedTechnologies = new HashSet<string> ();

		_res.unlockedBuildings = new HashSet<string> ();		
		_res.unlockedTowers = new HashSet<string> ();
		_res.unlockedTowerAbilities = new HashSet<string> ();

		_res.unlockedBuildings = new HashSet<string> ();

		_res.unlockedCastle = new HashSet<string> ();
		_res.unlockedCastleAbilities = new HashSet<string> ();

		_res.unlockedAbilities = new Dictionary<string, int> ();

		_res.unlockedTechnologies.Add ("0131");
		_res.unlockedTowers.Add ("Scouts");
		_res.unlockedTechnologies.Add ("0201");
		_res.unlockedTowers.Add ("Guards");
		_res.unlockedTechnologies.Add ("2201");
		_res.unlockedCastle.Add ("Village");
	}

}

/// <summary>
/// Holds the research state that TechnologyManager mutates: points, buffer and progress, per-tier
/// counts and unlocked tiers for three categories, the unlock sets, and the cumulative stat
/// modifiers.
/// </summary>
public class Research
{
	public int researchPoints;
	/// <summary>
	/// This is the cap used by every clamp on stored points and the buffer leftover. It starts at
	/// 5.
	/// </summary>
	public int maxResearchPoints;
	/// <summary>
	/// Collects points during a turn. NewTurn spends it on progress or moves it into storage.
	/// </summary>
	public int researchPointsTempBuffer;
	public int researchPointsProduction;
	public float unlocksBattleBonus;
	public float upgradesBattleBonus;
	/// <summary>
	/// This is the number of type 0 completions in one tier needed to open the next tier. It starts
	/// at 2.
	/// </summary>
	public int unlocksToNextTier;
	public Sprite beingResearchedImage;
	/// <summary>
	/// An empty string means nothing is being researched.
	/// </summary>
	public string beingResearchedID;
	/// <summary>
	/// Progress toward the current tech's rpCost. AddTechToResearch and NewTurn always clamp it to
	/// that cost.
	/// </summary>
	public int alreadyResearched;
	/// <summary>
	/// Counts completions per tier, with tier N at index N - 1.
	/// </summary>
	public List<int> categoryOneUnlocked;
	public int unlockedTierCatOne;
	public List<int> categoryTwoUnlocked;
	public int unlockedTierCatTwo;
	public List<int> categoryThreeUnlocked;
	public int unlockedTierCatThree;
	public HashSet<string> unlockedTechnologies;
	/// <summary>
	/// Maps a techClass to its ability level.
	/// </summary>
	public Dictionary<string, int> unlockedAbilities;
	public HashSet<string> unlockedTowers;
	public HashSet<string> unlockedTowerAbilities;
	public int damageUpgrades;
	public float totalDamageMod;
	public int fireRateUpgrades;
	public float totalFireRateMod;
	public int rangeUpgrades;
	public float totalRangeMod;
	public int armorUpgrades;
	public int totalArmorMod;
	public int healthUpgrades;
	public float totalHealthMod;
	public int buildingCostsUpgrades;
	public float totalBuildingCostsMod;
	//MEN UPGRADES
	public int menDamageUpgrades;
	public float menTotalDamageMod;
	public int menHealthUpgrades;
	public float menTotalHealthMod;
	public int menSpeedUpgrades;
	public float menTotalSpeedMod;
	public int menArmorUpgrades;
	public int menTotalArmorMod;
	public int menBuildingSpeedUpgrades;
	public float menTotalBuildingSpeedMod;
	public int buildersNumbersUpgrades;
	public int buildersNumbersMod;
	public int buildersRespawnTimerUpgrades;
	public float buildersRespawnTimerMod;
	// BUILDINGS UPGRADES
	public HashSet<string> unlockedBuildings;
	public HashSet<string> unlockedCastle;
	public HashSet<string> unlockedCastleAbilities;
	public int woodProductionUpgrades;
	public int totalWoodProductionMod;
	public int stoneProductionUpgrades;
	public int totalStoneProductionMod;
	public int ironProductionUpgrades;
	public int totalIronProductionMod;
	public int resourcesTimerUpgrades;
	public float totalResourcesTimerMod;
	public int buildingsBuildingCostsUpgrades;
	public float totalbuildingsBuildingCostsMod;
	public int barracksMaxNumberUpgrades;
	public int totalbarracksMaxNumbeMod;
	public int castleHealthUpgrades;
	public float totalCastleHealthMod;
	public int castleArmorUpgrades;
	public int totalCastleArmorMod;

	/// <summary>
	/// Starts every category at tier 1 with five zero counters, a production of 10, no stored
	/// points, and the fixed starting unlocks that CleanUpResearch also restores.
	/// </summary>
	public Research()
	{
		maxResearchPoints = 5;
		unlocksToNextTier = 2;
		beingResearchedID = "";
		categoryOneUnlocked = new List<int> (5) { 0, 0, 0, 0, 0 };
		unlockedTierCatOne = 1;
		categoryTwoUnlocked = new List<int> (5) { 0, 0, 0, 0, 0 };
		unlockedTierCatTwo = 1;
		categoryThreeUnlocked = new List<int> (5) { 0, 0, 0, 0, 0 };
		unlockedTierCatThree = 1;
		researchPoints = 0;
		researchPointsProduction = 10;
		unlockedTechnologies = new HashSet<string> ();

		unlockedBuildings = new HashSet<string> ();
		unlockedTowers = new HashSet<string> ();
		unlockedTowerAbilities = new HashSet<string> ();

		unlockedBuildings = new HashSet<string> ();

		unlockedCastle = new HashSet<string> ();
		unlockedCastleAbilities = new HashSet<string> ();

		unlockedAbilities = new Dictionary<string, int> ();

		unlockedTechnologies.Add ("0131");
		unlockedTowers.Add ("Scouts");
		unlockedTechnologies.Add ("0201");
		unlockedTowers.Add ("Guards");
		unlockedTechnologies.Add ("2201");
		unlockedCastle.Add ("Village");
	}
}
