using UnityEngine;
using Steamworks;

public class AchievementsManager : MonoBehaviour {
	public static AchievementsManager _manager;
	
	
	/// <summary>
	/// Local mirror of one platform achievement. The achieved flag prevents repeated unlock calls.
	/// </summary>
	private class Achievement_t {
		public Achievement m_eAchievementID;
		public string m_strName;
		public string m_strDescription;
		public bool m_bAchieved;

		/// <summary>
		/// Creates an Achievement. You must also mirror the data provided here in https://partner.steamgames.com/apps/achievements/yourappid
		/// </summary>
		/// <param name="achievementID">The "API Name Progress Stat" used to uniquely identify the achievement.</param>
		/// <param name="name">The "Display Name" that will be shown to players in game and on the Steam Community.</param>
		/// <param name="desc">The "Description" that will be shown to players in game and on the Steam Community.</param>
		public Achievement_t(Achievement achievementID, string name, string desc) {
			m_eAchievementID = achievementID;
			m_strName = name;
			m_strDescription = desc;
			m_bAchieved = false;
		}
	}

	// Defining our achievements
	public enum Achievement : int {
		  A_00, //You are the king! Good for you
		  A_01, //Still hesitating  ¿?
		  A_02, //Ruin relations in Maizt
		  A_03, //Ruin relations with the Church
		  A_04, //Ruin relations with the Krovans
		  A_05, //You committed genocide! Kill the Archbishop  ¿
		  A_06, //Slight modifications: Let the Merchant Prince win  ¿?
		  A_07, //Victory at the final battle of the campaign 
		  A_08, //Sandbox: Conquer every town on the map 
		  A_09, //You found enemies to fight  ¿?
		  A_10, //You killed 100 enemies  ¿?
		  A_11, //You killed 5000 enemies  ¿?
		  A_12, //You killed 20000 enemies  ¿
		  A_13, //Sandbox: clear a map perfectly  ¿
		  A_14, //You build the basic structures  ¿¿?
		  A_15, //You discovered all the tower types  ¿¿?
		  A_16, //Artilleries were deployed! Artilleries destroyed 1000 enemies  ¿
		  A_17, //You found the right level of challenge! Finish campaign in normal mode ¡Easy!
		  A_18, //Well Played! Finish campaign in normal mode
		  A_19, //You are worthy of a hero! Finish campaign in normal mode  ¿
		  A_20, //A lot of ground between us and them: Build a Town  ¿?
		  A_21, //We should build something like that in Kuznia: Build 5 Towers in hard mode  ¿?
		  A_22, //Social and Health Insurance: unlock every technology in the resources tree  ¿
		  A_23, //Blast the enemy out of my way!: unlock every tower upgrade   ¡nepra!
		  A_24, //We don't need brains: max unlocked melee soldiers ¿?
		  A_25, //What a nice statue: every tower has destroyed at least 1 enemy  ¿?
		  A_26, //Iron Man: no losses in a battle  ¿
		  A_27, //Bard's song: save everyone in a battle helping by sofa ¿
		  A_28, //You can ride the sky! somehow destroy every cannon in 30 sec
		  A_29, //Rust in Peace: fill the cementery in a battle in less than 1 min (100 sould) ¿
		  A_30, //Knights do it better: knights get 7+ kills in a row  ¿?
		  A_31, //Beyond the realms of death: kill 30 enemies with a tower in any survival  ¿
		  A_32, //BURN: destroy 5 towers with burning arrowss ¿
		  A_33, //March of the saints:  win a battle by combining jesusmakina+ holy bullets + crusaders + relics
		  A_34, //You Are Indeed a Hero: 500 ARK deaths ¿
		  A_35, //You love ARK! over 100 battles fought ¿
		  A_36, //I'm sure we can forfeit any prisoners in combat, right?: execute every enemy officer in under 20 battles
		  A_37, //How much is that in gold pieces? 5 gold medals
		  A_38, //You are a true hero!: beat campaign in hard mode
		  A_39, //Back to Kuznia: finish tutorial
	}

	void Awake()
	{
		// Singleton: the first instance becomes the manager. Later instances destroy only this
		// component, while DontDestroyOnLoad still runs for their GameObject.
		if (_manager == null)
		{
			_manager = this;

			// Callbacks are only registered when the platform API is up. Without them no stats
			// ever arrive and m_bStatsValid stays false.
			if (SteamManager.Initialized)
			{
				// The app ID is kept so incoming callbacks can be matched to this game.
				m_GameID = new CGameID(SteamUtils.GetAppID());

				m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
				m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
				m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

				m_bRequestedStats = false;
				m_bStatsValid = false;
			}

			// These need to be reset to get the stats upon an Assembly reload in the Editor.
			
			if (!m_bRequestedStats)
			{
				// Is Steam Loaded? if no, can't get stats, done
				if (!SteamManager.Initialized)
				{
					// Marked as requested so no further request is attempted when the platform is
					// unavailable.
					m_bRequestedStats = true;
					return;
				}

				// If yes, request our stats
				bool bSuccess = SteamUserStats.RequestCurrentStats();

				// This function should only return false if we weren't logged in, and we already checked that.
				// But handle it being false again anyway, just ask again later.
				m_bRequestedStats = bSuccess;
			}
		
		} else if (_manager != this)
		{
			// Destroy(this) removes the component, not the GameObject.
			Destroy(this);
		}
		DontDestroyOnLoad(gameObject);
	}

	//special achievements
	public void ControlVolmja(bool throughAuthority)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		if (throughAuthority)
		{
			SetAchievement(Achievement.A_01); //still hesitating
		}else
		{
			SetAchievement(Achievement.A_00);
		}

	}
	public void RuinRelationsPopulation()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_02);
	}

	public void RuinRelationsChurch()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_03);
	}

	public void RuinRelationsKrovans()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_04);
	}

	public void KillTheArchbishop()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_05);
	}
	public void LetKrovanWin()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_06);
	}

	public void WinFinalBattle()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_07);
	}
	public void ConquerAllMapSandbox()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_08);
	}
	
	public void Invictus()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_13);
	}
	
	public void FinishCampaign(int difficulty)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// Higher difficulties also grant the lower difficulty achievements. For example,
		// difficulty 2 sets A_17, A_18 and A_19. Values outside 0 to 2 grant nothing.
		switch(difficulty)
		{
			case 0:
				SetAchievement(Achievement.A_17);
			break;
			case 1:
				SetAchievement(Achievement.A_17);
				SetAchievement(Achievement.A_18);
			break;
			case 2:
				SetAchievement(Achievement.A_17);
				SetAchievement(Achievement.A_18);
				SetAchievement(Achievement.A_19);
			break;

		}
	}
	public void BuildTown()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_20);
	}
	public void BuildFortress()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_21);
	}
	public void Tower100Kills()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_25);
	}
	public void IronMan()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_26);
	}
	public void BardsSong()
	{			
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_27);
	}

	public void RideTheSky()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_28);
	}
	public void RustInPeace()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_29);
	}
	public void KillWithPower()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_30);
	}
	public void BeyondTheRealmsOfDeath()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_31);
	}
	public void Burn()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_32);
	}
	public void MarchOfTheSaint()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_33);
	}
	
	public void TheBrave()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_34);
	}
	
	public void PreventEvent()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_38);
	}
	public void TutorialDone()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		SetAchievement(Achievement.A_39);
	}
	public void AddTech(int cat)
	{
		// Categories outside 0 to 2 change no counter, but still trigger a store.
		switch(cat)
		{
			case 0:
				towerTechsV++;
				break;
			case 1:
				soldiersTechsV++;
				break;
			case 2:
				resourcesTechsV++;
				break;
		}
		m_bStoreStats = true;
	}
	public void AddKill()
	{
		numberOfKills++;
		m_bStoreStats = true;
	}
	public void AddArtilleryKill()
	{
		artilleriesKills++;
		m_bStoreStats = true;
		
	}
	public void AddBattleFought()
	{
		numberOfBattles++;
		m_bStoreStats = true;
	}
	public void HangOfficer()
	{
		hangedOfficer++;
		m_bStoreStats = true;
	}
	public void ArcadeVictories(int easy, int intermediate, int hard)
	{
		// Arcade victories are high-water marks: a lower value than the stored one never decreases
		// the stat.
		arcadeVictoriesEasyMode = Mathf.Max(easy, arcadeVictoriesEasyMode);
		arcadeVictoriesIntermediateMode = Mathf.Max(intermediate, arcadeVictoriesIntermediateMode);
		arcadeVictoriesHardMode = Mathf.Max(hard, arcadeVictoriesHardMode);
		m_bStoreStats = true;
	}
	public void GoldMedals(int total)
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// Keeps the highest total reported. Unlike the counters above, this returns early when the
		// platform is not initialized.
		goldMedals = Mathf.Max(total , goldMedals);
		m_bStoreStats = true;
	}
	public void AddBuiltTower(string name)
	{
		// Names must match exactly, including case and spaces. An unknown name changes nothing but
		// still triggers a store.
		switch (name) {
			case "Guards" :
				builtGuards++;
				break;

			case "Catapult" :
				builtCatapult++;
				break;

			case "Scouts" :
				builtScouts++;
				break;

			case "Composite Bow" :
				builtCompositeBow++;
				break;

			case "Crossbow" :
				builtCrossbow++;
				break;

			case "Outpost" :
				builtOutpost++;
				break;

			case "Ballista" :
				builtBallista++;
				break;

			case "Cannon" :
				builtCannon++;
				break;

			case "Repeating Crossbow" :
				builtRepeatingCrossbow++;
				break;

			case "Sniper" :
				builtSniper++;
				break;

			case "Rangers" :
				builtRangers++;
				break;

			case "Bombard" :
				builtBombard++;
				break;

			case "Bombardier" :
				builtBombardier++;
				break;

			case "Repeating Ballista" :
				builtRepeatingBallista++;
				break;

			case "Shrine" :
				builtShrine++;
				break;

			case "Temple" :
				builtTemple++;
				break;

			case "Battle Temple" :
				builtBattleTemple++;
				break;
		}
		m_bStoreStats = true;
	}

	public void AddBuiltBuilding(string name)
	{
		switch (name) {
			case "Lumberjack" :
				builtLumberjack++;
				break;

			case "Quarry" :
				builtQuarry++;
				break;

			case "Iron Mine" :
				builtMine++;
				break;

			case "Barracks" :
				builtBarracks++;
				break;

			case "Builder's Tent" :
				builtTent++;
				break;

		}
		m_bStoreStats = true;
	}
	
	//achievements update
	void Update()
	{
		// Nothing, including the key shortcuts, runs without the platform API.
		if (!SteamManager.Initialized ) { return; }
		AchievementsAndStatsUpdate();

		//debug shortcuts
		var spaceKey = Input.GetKeyDown(KeyCode.Space);
		// In debug builds, holding A and LeftShift, then pressing J, wipes this account's stats and
		// achievements on the platform.
		if (Debug.isDebugBuild && Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.J))
		{
			ResetAccountStatsAchiev();
		}
		// In debug builds, holding Space and LeftShift, then pressing P, grants a fixed set of
		// achievements and posts a random campaign score.
		if (Debug.isDebugBuild && Input.GetKey(KeyCode.Space) && Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.P))
		{
			SetAchievement(Achievement.A_00);
			SetAchievement(Achievement.A_01);
			SetAchievement(Achievement.A_03);

			SetAchievement(Achievement.A_20);
			SetAchievement(Achievement.A_21);
			SetAchievement(Achievement.A_32);
			SetAchievement(Achievement.A_39);

			LeaderboardsManager._lm.UpdateCampaignScore(Random.Range(52003, 98442));
		}
		if (Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.S) && Input.GetKeyDown(KeyCode.K))
		{
			RuinRelationsChurch();
		}
	}
	void ResetAccountStatsAchiev()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// Passing true resets achievements as well as stats. Local counters and m_bAchieved flags
		// are not cleared, so the next store writes the local values back.
		SteamUserStats.ResetAllStats(true);
    	m_bStoreStats = true;
		Debug.LogError("Account data reset");
	}
	void AchievementsAndStatsUpdate()
	{
		if (!SteamManager.Initialized)
		{
			return;
		}
		// The same request as in Awake, repeated every frame until RequestCurrentStats returns
		// true. This covers a false return in Awake and an Editor assembly reload.
		if (!m_bRequestedStats)
		{
			// Is Steam Loaded? if no, can't get stats, done
			if (!SteamManager.Initialized)
			{
				m_bRequestedStats = true;
				return;
			}
			
			// If yes, request our stats
			bool bSuccess = SteamUserStats.RequestCurrentStats();
			
			// This function should only return false if we weren't logged in, and we already checked that.
			// But handle it being false again anyway, just ask again later.
			m_bRequestedStats = bSuccess;
		}
		
		// Until stats arrive from the platform the counters are still zero, so nothing is
		// evaluated or stored. A store at this point would push the zeros to the server.
		if (!m_bStatsValid)
			return;

		// Evaluate achievements
		foreach (Achievement_t achievement in m_Achievements) {
			if (achievement.m_bAchieved)
				continue;

			switch(achievement.m_eAchievementID)
			{
				// The kill thresholds are cumulative. For example, with 150 total kills A_09 and
				// A_10 unlock, while A_11 at 5000 and A_12 at 20000 stay locked.
				case Achievement.A_09:
					if (numberOfKills >= 1)
					{
						UnlockAchievement(achievement);
					}
					break;
				case Achievement.A_10:
					if (numberOfKills >= 100)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_11:
					if (numberOfKills >= 5000)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_12:
					if (numberOfKills >= 20000)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_14:
					if (builtLumberjack >= 1 && builtBarracks >= 1 && builtMine >= 1 && builtQuarry >= 1 && builtTent >= 1)
					{
						UnlockAchievement(achievement);
					}
					break;
				case Achievement.A_15:
					// Several tower types are tested twice, which has no effect. All seventeen
					// tower counters must be at least 1.
					if (builtGuards >= 1 && builtScouts >= 1 && builtCatapult >= 1 && builtCompositeBow >= 1 && builtCrossbow >= 1 
					&& builtCompositeBow >= 1 && builtCrossbow >= 1 && builtRangers >= 1 && builtRepeatingCrossbow >= 1 && builtSniper >= 1 
					&& builtOutpost >= 1 && builtShrine >= 1 && builtTemple >= 1 && builtBattleTemple >= 1 && builtBallista >= 1 
					&& builtShrine >= 1 && builtTemple >= 1 && builtBattleTemple >= 1 && builtRepeatingBallista >= 1 && builtBallista >= 1 
					&& builtCannon >= 1 && builtBombard >= 1 && builtBombardier >= 1 )
					{
						UnlockAchievement(achievement);
					}
					break;
				case Achievement.A_16:
					if (artilleriesKills >= 1000)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_22:
					if (resourcesTechsV >= 3)
					{
						UnlockAchievement(achievement);
					}
					break;
				case Achievement.A_23:
					if (towerTechsV >= 3)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_24:
					if (soldiersTechsV >= 25)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_29:
					if (arcadeVictoriesEasyMode >= 25)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_30:
					if (arcadeVictoriesIntermediateMode >= 25)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_31:
					if (arcadeVictoriesHardMode >= 25)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_35:
					if (numberOfBattles >= 100)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_36:
					if (hangedOfficer >= 3)
					{
						UnlockAchievement(achievement);
					}
					break;
				
				case Achievement.A_37:
					if (goldMedals >= 5)
					{
						UnlockAchievement(achievement);
					}
					break;

			}
		}

		//Store stats in the Steam database?
		if (m_bStoreStats)
		{
			// Set stats
			SteamUserStats.SetStat("numberOfBattles", numberOfBattles);
			SteamUserStats.SetStat("numberOfKills", numberOfKills);
			SteamUserStats.SetStat("buildingsBuilt", buildingsBuilt);
			SteamUserStats.SetStat("towersBuilt", towersBuilt);
			SteamUserStats.SetStat("artilleriesKills", artilleriesKills);
			SteamUserStats.SetStat("towerTechsV", towerTechsV);
			SteamUserStats.SetStat("resourcesTechsV", resourcesTechsV);
			SteamUserStats.SetStat("soldiersTechsV", soldiersTechsV);
			SteamUserStats.SetStat("maxTowerKills", maxTowerKills);
			SteamUserStats.SetStat("arcadeVictoriesIntermediateMode", arcadeVictoriesIntermediateMode);
			SteamUserStats.SetStat("arcadeVictoriesEasyMode", arcadeVictoriesEasyMode);
			SteamUserStats.SetStat("arcadeVictoriesHardMode", arcadeVictoriesHardMode);
			SteamUserStats.SetStat("killsWithKnightsCharge", killsWithKnightsCharge);
			SteamUserStats.SetStat("builtLumberjack", builtLumberjack);
			SteamUserStats.SetStat("builtMine", builtMine);
			SteamUserStats.SetStat("builtQuarry", builtQuarry);
			SteamUserStats.SetStat("builtBarracks", builtBarracks);
			SteamUserStats.SetStat("builtTent", builtTent);
			SteamUserStats.SetStat("builtGuards", builtGuards);
			SteamUserStats.SetStat("builtScouts", builtScouts);
			SteamUserStats.SetStat("builtCatapult", builtCatapult);
			SteamUserStats.SetStat("builtCompositeBow", builtCompositeBow);
			SteamUserStats.SetStat("builtCrossbow", builtCrossbow);
			SteamUserStats.SetStat("builtRangers", builtRangers);
			SteamUserStats.SetStat("builtRepeatingCrossbow", builtRepeatingCrossbow);
			SteamUserStats.SetStat("builtSniper", builtSniper);
			SteamUserStats.SetStat("builtOutpost", builtOutpost);
			SteamUserStats.SetStat("builtShrine", builtShrine);
			SteamUserStats.SetStat("builtTemple", builtTemple);
			SteamUserStats.SetStat("builtBattleTemple", builtBattleTemple);
			SteamUserStats.SetStat("builtBallista", builtBallista);
			SteamUserStats.SetStat("builtRepeatingBallista", builtRepeatingBallista);
			SteamUserStats.SetStat("builtCannon", builtCannon);
			SteamUserStats.SetStat("builtBombard", builtBombard);
			SteamUserStats.SetStat("builtBombardier", builtBombardier);
			SteamUserStats.SetStat("hangedOfficer", hangedOfficer);
			SteamUserStats.SetStat("goldMedals", goldMedals);

			// SetStat only changes the local copy. StoreStats is the call that uploads the stats
			// and any achievements set since the last store.
			bool bSuccess = SteamUserStats.StoreStats();
			// On failure the flag stays true, so the store is retried on the next frame.
			m_bStoreStats = !bSuccess;
		}
	}
	public void DebugStats()
	{
		Debug.Log("numberOfBattles:  " + numberOfBattles); 
		Debug.Log("numberOfKills:  " + numberOfKills); 
		Debug.Log("buildingsBuilt:  " + buildingsBuilt); 
		Debug.Log("towersBuilt:  " + towersBuilt); 
		Debug.Log("artilleriesKills:  " + artilleriesKills); 
		Debug.Log("towerTechsV:  " + towerTechsV); 
		Debug.Log("resourcesTechsV:  " + resourcesTechsV); 
		Debug.Log("soldiersTechsV:  " + soldiersTechsV); 
		Debug.Log("maxTowerKills:  " + maxTowerKills); 
		Debug.Log("arcadeVictoriesIntermediateMode:  " + arcadeVictoriesIntermediateMode); 
		Debug.Log("arcadeVictoriesEasyMode:  " + arcadeVictoriesEasyMode); 
		Debug.Log("arcadeVictoriesHardMode:  " + arcadeVictoriesHardMode); 
		Debug.Log("killsWithKnightsCharge:  " + killsWithKnightsCharge); 
		Debug.Log("builtLumberjack:  " + builtLumberjack); 
		Debug.Log("builtMine:  " + builtMine); 
		Debug.Log("builtQuarry:  " + builtQuarry); 
		Debug.Log("builtBarracks:  " + builtBarracks); 
		Debug.Log("builtTent:  " + builtTent); 
		Debug.Log("builtGuards:  " + builtGuards); 
		Debug.Log("builtScouts:  " + builtScouts); 
		Debug.Log("builtCatapult:  " + builtCatapult); 
		Debug.Log("builtCompositeBow:  " + builtCompositeBow); 
		Debug.Log("builtCrossbow:  " + builtCrossbow); 
		Debug.Log("builtRangers:  " + builtRangers); 
		Debug.Log("builtRepeatingCrossbow:  " + builtRepeatingCrossbow); 
		Debug.Log("builtSniper:  " + builtSniper); 
		Debug.Log("builtOutpost:  " + builtOutpost); 
		Debug.Log("builtShrine:  " + builtShrine); 
		Debug.Log("builtTemple:  " + builtTemple); 
		Debug.Log("builtBattleTemple:  " + builtBattleTemple); 
		Debug.Log("builtBallista:  " + builtBallista); 
		Debug.Log("builtRepeatingBallista:  " + builtRepeatingBallista); 
		Debug.Log("builtCannon:  " + builtCannon); 
		Debug.Log("builtBombard:  " + builtBombard); 
		Debug.Log("builtBombardier:  " + builtBombardier); 
		Debug.Log("hangedOfficer :" + hangedOfficer);
		Debug.Log("goldMedals :" + goldMedals); 
	}

	//Achievement setter
	//----------------------------------------------------------------------------------

	//Set achievements
	private void SetAchievement(Achievement ID) {
		// Marks the entry locally and on the platform, then schedules a store. An already achieved
		// ID is a no-op and does not trigger a store.
		for (int index = 0; index < m_Achievements.Length; index++) {
			if ((m_Achievements[index].m_eAchievementID == ID) && (m_Achievements[index].m_bAchieved == false))
			{
				m_Achievements[index].m_bAchieved = true;
				// The enum name is the achievement's API name, so renaming an enum member breaks
				// the link to the platform entry.
				SteamUserStats.SetAchievement(ID.ToString());

				m_bStoreStats = true;
			} 
		}
	}
	
	// Unlock this achievement in Steam
	private void UnlockAchievement(Achievement_t achievement) {
		// Only sets the achievement. The upload happens at the store step of
		// AchievementsAndStatsUpdate.
		achievement.m_bAchieved = true;
		
		// mark it down
		SteamUserStats.SetAchievement(achievement.m_eAchievementID.ToString());
		
		// Store stats end of frame
		m_bStoreStats = true;
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: We have stats data from Steam. It is authoritative, so update
	//			our data with those results now.
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		if (!SteamManager.Initialized) { return; }
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				print ("Received stats and achievements from Steam");
				
				// Threshold checks in AchievementsAndStatsUpdate stay off until this flag is set.
				// This keeps zeroed local counters from being evaluated before the real values
				// have loaded.
				m_bStatsValid = true;
				
				// load achievements
				foreach (Achievement_t ach in m_Achievements) {
					// GetAchievement writes straight into m_bAchieved, so locally set flags are
					// replaced by the platform's values. The display name and description are
					// refreshed only when the call succeeds.
					bool ret = SteamUserStats.GetAchievement(ach.m_eAchievementID.ToString(), out ach.m_bAchieved);
					if (ret) {
						ach.m_strName = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "name");
						ach.m_strDescription = SteamUserStats.GetAchievementDisplayAttribute(ach.m_eAchievementID.ToString(), "desc");
					}
				}
				
				// load stats for real

				SteamUserStats.GetStat ("numberOfBattles", out numberOfBattles);
				SteamUserStats.GetStat("numberOfKills", out numberOfKills);
				SteamUserStats.GetStat("buildingsBuilt", out buildingsBuilt);
				SteamUserStats.GetStat("towersBuilt", out towersBuilt);
				SteamUserStats.GetStat("artilleriesKills", out artilleriesKills);
				SteamUserStats.GetStat("towerTechsV", out towerTechsV);
				SteamUserStats.GetStat("resourcesTechsV", out resourcesTechsV);
				SteamUserStats.GetStat("soldiersTechsV", out soldiersTechsV);
				SteamUserStats.GetStat("maxTowerKills", out maxTowerKills);
				SteamUserStats.GetStat("arcadeVictoriesIntermediateMode", out arcadeVictoriesIntermediateMode);
				SteamUserStats.GetStat("arcadeVictoriesEasyMode", out arcadeVictoriesEasyMode);
				SteamUserStats.GetStat("arcadeVictoriesHardMode", out arcadeVictoriesHardMode);
				SteamUserStats.GetStat("killsWithKnightsCharge", out killsWithKnightsCharge);
				SteamUserStats.GetStat("builtLumberjack", out builtLumberjack);
				SteamUserStats.GetStat("builtMine", out builtMine);
				SteamUserStats.GetStat("builtQuarry", out builtQuarry);
				SteamUserStats.GetStat("builtBarracks", out builtBarracks);
				SteamUserStats.GetStat("builtTent", out builtTent);
				SteamUserStats.GetStat("builtGuards", out builtGuards);
				SteamUserStats.GetStat("builtScouts", out builtScouts);
				SteamUserStats.GetStat("builtCatapult", out builtCatapult);
				SteamUserStats.GetStat("builtCompositeBow", out builtCompositeBow);
				SteamUserStats.GetStat("builtCrossbow", out builtCrossbow);
				SteamUserStats.GetStat("builtRangers", out builtRangers);
				SteamUserStats.GetStat("builtRepeatingCrossbow", out builtRepeatingCrossbow);
				SteamUserStats.GetStat("builtSniper", out builtSniper);
				SteamUserStats.GetStat("builtOutpost", out builtOutpost);
				SteamUserStats.GetStat("builtShrine", out builtShrine);
				SteamUserStats.GetStat("builtTemple", out builtTemple);
				SteamUserStats.GetStat("builtBattleTemple", out builtBattleTemple);
				SteamUserStats.GetStat("builtBallista", out builtBallista);
				SteamUserStats.GetStat("builtRepeatingBallista", out builtRepeatingBallista);
				SteamUserStats.GetStat("builtCannon", out builtCannon);
				SteamUserStats.GetStat("builtBombard", out builtBombard);
				SteamUserStats.GetStat("builtBombardier", out builtBombardier);
				SteamUserStats.GetStat("hangedOfficer", out hangedOfficer);
				SteamUserStats.GetStat("goldMedals", out goldMedals);

			}
		}
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// No action is needed on success.
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				// All data from database is correct
			}
			else if (EResult.k_EResultInvalidParam == pCallback.m_eResult) {
				// Something is out of date between what we have and what it is.
				// One of the values we tried to write wasn't up-to-date.

				// Just refetch stats and put in our data again.
				// Usually moving on from here is just the best bet on failure.

				UserStatsReceived_t  pCallbackF = new UserStatsReceived_t();
				pCallbackF.m_eResult = EResult.k_EResultOK;
				pCallbackF.m_nGameID = (ulong)m_GameID;
				// Re-applying stats on an invalid-parameter store failure calls the received
				// handler with a synthetic OK result for this app. The handler then re-reads the
				// local copy through GetAchievement and GetStat; it does not request a fresh copy
				// from the server.
				OnUserStatsReceived(pCallbackF);
			}
		}
	}
	
	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback) {
	}

	int numberOfBattles;
	int numberOfKills;
	/// <summary>
	/// Written to and read from the platform but never incremented here. AddBuiltBuilding and
	/// AddBuiltTower update the per-type counters instead.
	/// </summary>
	int buildingsBuilt;
	int towersBuilt;
	int artilleriesKills;
	int towerTechsV; // Counts how many different towers upgrades have been unlocked in Tesla's Tower.
	int resourcesTechsV; // Counts how many different resources upgrades have been unlocked in Tesla's Tower.
	int soldiersTechsV; // Counts how many different Assassin upgrades have been unlocked.
	int maxTowerKills; // Counts how many enemies have been killed with each kind of towers.
	int arcadeVictoriesIntermediateMode;
	int arcadeVictoriesEasyMode;
	int arcadeVictoriesHardMode;
	int killsWithKnightsCharge;

	int builtLumberjack;
	int builtMine;
	int builtQuarry;
	int builtBarracks;
	int builtTent;

	int builtGuards;
	int builtScouts;
	int builtCatapult;
	int builtCompositeBow;
	int builtCrossbow;
	int builtRangers;
	int builtRepeatingCrossbow;
	int builtSniper;
	int builtOutpost;
	int builtShrine;
	int builtTemple;
	int builtBattleTemple;

	int builtBallista;
	int builtRepeatingBallista;
	int builtCannon;
	int builtBombard;
	int builtBombardier;
	int hangedOfficer;
	/// <summary>
	/// Written by the store step and read back in OnUserStatsReceived, and the same holds for
	/// hangedOfficer.
	/// </summary>
	int goldMedals;

	// Our GameID
	private CGameID m_GameID;
	
	// Did we get the stats from Steam?
	private bool m_bRequestedStats;
	private bool m_bStatsValid;
	
	// Should we store stats this frame?
	private bool m_bStoreStats;

	// Current Achievement data
	private Achievement_t[] m_Achievements = new Achievement_t[] {
		new Achievement_t(Achievement.A_00, "", ""),
		new Achievement_t(Achievement.A_01, "", ""),
		new Achievement_t(Achievement.A_02, "", ""),
		new Achievement_t(Achievement.A_03, "", ""),
		new Achievement_t(Achievement.A_04, "", ""),
		new Achievement_t(Achievement.A_05, "", ""),
		new Achievement_t(Achievement.A_06, "", ""),
		new Achievement_t(Achievement.A_07, "", ""),
		new Achievement_t(Achievement.A_08, "", ""),
		new Achievement_t(Achievement.A_09, "", ""),
		new Achievement_t(Achievement.A_10, "", ""),
		new Achievement_t(Achievement.A_11, "", ""),
		new Achievement_t(Achievement.A_12, "", ""),
		new Achievement_t(Achievement.A_13, "", ""),
		new Achievement_t(Achievement.A_14, "", ""),
		new Achievement_t(Achievement.A_15, "", ""),
		new Achievement_t(Achievement.A_16, "", ""),
		new Achievement_t(Achievement.A_17, "", ""),
		new Achievement_t(Achievement.A_18, "", ""),
		new Achievement_t(Achievement.A_19, "", ""),
		new Achievement_t(Achievement.A_20, "", ""),
		new Achievement_t(Achievement.A_21, "", ""),
		new Achievement_t(Achievement.A_22, "", ""),
		new Achievement_t(Achievement.A_23, "", ""),
		new Achievement_t(Achievement.A_24, "", ""),
		new Achievement_t(Achievement.A_25, "", ""),
		new Achievement_t(Achievement.A_26, "", ""),
		new Achievement_t(Achievement.A_27, "", ""),
		new Achievement_t(Achievement.A_28, "", ""),
		new Achievement_t(Achievement.A_29, "", ""),
		new Achievement_t(Achievement.A_30, "", ""),
		new Achievement_t(Achievement.A_31, "", ""),
		new Achievement_t(Achievement.A_32, "", ""),
		new Achievement_t(Achievement.A_33, "", ""),
		new Achievement_t(Achievement.A_34, "", ""),
		new Achievement_t(Achievement.A_35, "", ""),
		new Achievement_t(Achievement.A_36, "", ""),
		new Achievement_t(Achievement.A_37, "", ""),
		new Achievement_t(Achievement.A_38, "", ""),
		new Achievement_t(Achievement.A_39, "", ""),
	};
	
	// Steam Callbacks
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;
}
