/*
 * Runs the life of map actions between provinces: attacks, scouting, reinforcements, headquarters
 * moves and riots. An action starts when the player picks a source province with an on-map marker,
 * counts down each turn, and ends in a battle or scouting roll whose result can change who owns a
 * province. A Start…Marker method turns on one choice flag and stores targetID. While a flag is
 * on, Update moves the marker every frame, and HoverPossibleAttackProvince writes path length,
 * odds and costs into shared fields that the launch methods read next. Launched actions are stored
 * in GameDataManager and on a player province, then UpdateAttacks counts them down, aborts those
 * whose owners no longer fit and marks finished ones ready. BattleResults, Surrender and Scouting
 * apply the outcomes, with Conquer and LoseProvince switching owners.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Vectrosity;

public class AttackScoutingManager : MonoBehaviour
{


	//Variables attack
	public AttackScoutMarker attackMarker, reinforcementsMarker;
	/// <summary>
	/// Set together with targetID by StartReinforcementsMarker; SendReinforcements itself takes its
	/// target as a parameter.
	/// </summary>
	public int reinforcementsTargetProvince;
	/// <summary>
	/// Each Start…Marker method sets one of the three choice flags and clears the other two.
	/// EndMarker resets only the first one it finds on, checking scouting first, then attack, then
	/// reinforcements.
	/// </summary>
	public bool reinforcementsChoiceOn;

	public bool attackChoiceOn;
	private float attack, defense;
	/// <summary>
	/// Written on hover. For an attack it is attack minus defense, for scouting it is the success
	/// threshold 50 + espionage difference (+10 if the target is already partly scouted), and the
	/// action warning panel shows it.
	/// </summary>
	public int diffAttDef;

	public AttackScoutMarker scoutMarker;
	public bool scoutingChoiceOn;
	private float scouterEsp, scoutedEsp, diffEspEsp;
	/// <summary>
	/// Shared state between choosing and launching. HoverPossibleAttackProvince writes lenght from
	/// the hovered path, LaunchAttackScouting and SendReinforcements read it, and
	/// LaunchKrovanAttack overwrites it with its own path length.
	/// </summary>
	public int sourceID, targetID, lenght;
	public BattleCosts costs;

	/// <summary>
	/// Both dictionaries are keyed by province id and filled by BurningSettlementVisuals. RiotOver
	/// removes the entries. They stay null until InitCall runs, so any burning call made before
	/// InitCompletedEvent fails.
	/// </summary>
	public Dictionary<int, FireAndSmokeManager> burningSettlements; 
	public Dictionary<int, GameObject> parchmentBurningSettlements;

	/// <summary>
	/// Only ValidMarker and InvalidMarker write this flag, and each writes it whatever mode is
	/// active.
	/// </summary>
	public bool validMarker;


	public void Init()
	{
		// The dictionaries are created on the init-completed event, not here. Init must be called
		// before that event fires, or they are never created.
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	void InitCall(InitCompletedEvent e)
	{
		burningSettlements = new Dictionary<int, FireAndSmokeManager>();
		parchmentBurningSettlements = new Dictionary<int, GameObject>();
	}

	/// <summary>
	/// Creates a non-hostile HQ move lasting duration turns. UpdateAttacks then counts it down, or
	/// drops it and puts the HQ marker back if the target stops being owned by owner 1.
	/// </summary>
	public void StartRelocationHQ(int target, int source, int duration)
    {
		AttackScoutAction scoutAction = new AttackScoutAction();
		scoutAction.movingHQ = true;
		scoutAction.hostile = false;
		scoutAction.sourceProvince = source;
		scoutAction.targetProvince = target;
		// turnsDuration keeps the full length for display. turnsLeft is the counter that
		// UpdateAttacks decrements.
		scoutAction.turnsDuration = scoutAction.turnsLeft = duration;

		TacticalMapManager.tmm.AddNews(3, "Headquarters being relocated", "Headquarters is being moved from #A to #B. It will take #C turns",
			new string[] { ProvinceAccess.pa.GetName(source), ProvinceAccess.pa.GetName(target), duration.ToString() });

		if (TacticalGUIManager.tgm.newsUIOpen)
			TacticalGUIManager.tgm.newsUI.RefreshNews();

		// The action is always stored globally. It is attached to the source province if that
		// belongs to the player, otherwise to the target if that does, and to neither if both are
		// foreign.
		GameDataManager._gm.AddAction(scoutAction);
		if (GameDataManager._gm.IsPlayerProvince(source))
		{
			GameDataManager._gm.GetProvince(source).AddAction(scoutAction);
		}
		else if (GameDataManager._gm.IsPlayerProvince(target))
		{
			GameDataManager._gm.GetProvince(target).AddAction(scoutAction);
		}
	}

	/// <summary>
	/// True while any HQ move has not yet reached ready. The whole action list is scanned on each
	/// call.
	/// </summary>
	public bool IsRelocating()
    {
		foreach (AttackScoutAction action in GameDataManager._gm.Actions().Values)
			if (action.movingHQ && !action.ready)
				return true;
		return false;
    }

	/// <summary>
	/// Sends half of the source's attack and defense, governor excluded, as the bonus that
	/// ReinforcementsArrived later applies to the target. The travel time is the lenght left by the
	/// last hover, so this must follow HoverPossibleAttackProvince for the same source.
	/// </summary>
	public void SendReinforcements(int target, int source)
    {
		AttackScoutAction scoutAction = new AttackScoutAction();
		scoutAction.hostile = false;
		scoutAction.sendingReinforcements = true;

		scoutAction.attackModifier = Mathf.CeilToInt(ProvinceAccess.pa.GetAttackWithoutGovernor(source) / 2);
		scoutAction.defenseModifier = Mathf.CeilToInt(ProvinceAccess.pa.GetDefenseWithoutGovernor(source) / 2);

		scoutAction.sourceProvince = source;
		scoutAction.targetProvince = target;
		scoutAction.turnsDuration = scoutAction.turnsLeft = lenght;
		// Halves the source's own military for as long as the action is out; the action object is
		// passed along with the call.
		GameDataManager._gm.GetProvince(source).SetHalvedMilitary(scoutAction);

		TacticalMapManager.tmm.AddNews(3, "Reinforcements sent", "Reinforcements in route from #A to #B. Arrival in #C turns.", 
			new string[] { ProvinceAccess.pa.GetName(source), ProvinceAccess.pa.GetName(target), lenght.ToString() });

		if (TacticalGUIManager.tgm.newsUIOpen)
			TacticalGUIManager.tgm.newsUI.RefreshNews();

		// turnsToAttack on the source mirrors the travel time chosen on hover.
		GameDataManager._gm.GetProvince(source).turnsToAttack = lenght;
		GameDataManager._gm.AddAction(scoutAction);
		if (GameDataManager._gm.IsPlayerProvince(source))
		{
			GameDataManager._gm.GetProvince(source).AddAction(scoutAction);
		}
		else if (GameDataManager._gm.IsPlayerProvince(target))
		{
			GameDataManager._gm.GetProvince(target).AddAction(scoutAction);
		}

		if (GameSettings.settings.IsProvincesUIVisible())
			TacticalGUIManager.tgm.labelsUI.Show();
		if (!TacticalGUIManager.tgm.ongoingUIOpen)
			TacticalGUIManager.tgm.ongoingUI.OpenPanel();
		else
			TacticalGUIManager.tgm.ongoingUI.RefreshElements();
		TacticalGUIManager.tgm.mlm.HidePlayerLabels();
		// Ends the reinforcement choice mode, which clears reinforcementsChoiceOn, busy flags and
		// the scroll message.
		EndMarker();
    }

	/// <summary>
	/// Applies reinforcement bonuses once the action arrives. hasReinforcements is set before the
	/// try, so it stays true even when a later step throws. If any call inside the try throws, the
	/// remaining modifiers and the source's provinceReinforced link are skipped and only a log line
	/// is written.
	/// </summary>
	public void ReinforcementsArrived(AttackScoutAction elem) {
		GameDataManager._gm.GetProvince(elem.targetProvince).hasReinforcements = true;
		try
		{
			// Keyed by source province, so a second reinforcement from the same source to the same
			// target makes this Add throw, which lands in the catch.
			GameDataManager._gm.GetProvince(elem.targetProvince).reinforcementIDs.Add(elem.sourceProvince, elem.actionID);
			GameDataManager._gm.GetProvince(elem.targetProvince).AddModifier(elem.targetProvince, 4, 6, elem.actionID, elem.attackModifier,
				"Reinforcements from " + ProvinceAccess.pa.GetName(elem.sourceProvince), 1);
			GameDataManager._gm.GetProvince(elem.targetProvince).AddModifier(elem.targetProvince, 5, 6, elem.actionID, elem.defenseModifier,
				"Reinforcements from " + ProvinceAccess.pa.GetName(elem.sourceProvince), 1);
			GameDataManager._gm.GetProvince(elem.sourceProvince).provinceReinforced = elem.targetProvince;
		}
		catch
		{
			Debug.Log("Province was already reinforced");
		}
	}

	/// <summary>
	/// Builds an integer score from relations, authority, happiness, rebellion and neighbouring
	/// owners. Each of the first three stats is measured against 50: below it costs
	/// ceil((50−v)/12), at or above it gains ceil((v−50)/8). Example: relations 30 gives −2,
	/// authority 70 gives +3, happiness 50 gives 0, rebellion 20 gives −ceil(2.5)=−3. One neighbour
	/// of owner 1 and one of owner 2 add +4−3. The total is −1.
	/// </summary>
	public int RiotPercentageCalculator(int province)
    {
		int res = 0;

		if (GameDataManager._gm.Heimer().relationsWithFolks < 50)
		{
			res -= Mathf.CeilToInt((50f - GameDataManager._gm.Heimer().relationsWithFolks) / 12);
		}
		else
		{
			res += Mathf.CeilToInt((GameDataManager._gm.Heimer().relationsWithFolks - 50f) / 8);
		}

		if (ProvinceAccess.pa.GetAuthority(province) < 50)
		{
			res -= Mathf.CeilToInt((50f - ProvinceAccess.pa.GetAuthority(province)) / 12);
		}
		else
		{
			res += Mathf.CeilToInt((ProvinceAccess.pa.GetAuthority(province) - 50f) / 8);
		}

		if (ProvinceAccess.pa.GetHappiness(province) < 50)
		{
			res -= Mathf.CeilToInt((50f - ProvinceAccess.pa.GetHappiness(province)) / 12);
		}
		else
		{
			res += Mathf.CeilToInt((ProvinceAccess.pa.GetHappiness(province) - 50f) / 8);
		}

		// The 8f divisor makes this a float division, so rebellion 20 gives 2.5, which is rounded
		// up to 3.
		res -= Mathf.CeilToInt((ProvinceAccess.pa.GetRebelliousActivity(province)) / 8f);

		// Guards against a neighbour listed more than once, so each distinct neighbour changes the
		// score once.
		List<int> processProv = new List<int>();

		foreach (int prov in ProvinceAccess.pa.GetNeighbors(province))
		{
			if (!processProv.Contains(prov))
            {
				processProv.Add(prov);

				// Owner 0 costs 1, owner 2 costs 3 and owner 1 adds 4. Any other owner value
				// leaves the score unchanged.
				int own = ProvinceAccess.pa.GetOwner(prov);
				if (own == 0)
				{
					res -= 1;
				}
				else if (own == 2)
				{
					res -= 3;
				}
				else if (own == 1)
				{
					res += 4;
				}
			}
		}
		return res;
    }
    
	/// <summary>
	/// A riot is a hostile MILITARY action from a province against itself. It is marked ready at
	/// once, with no travel turns, and its percentage is the score from RiotPercentageCalculator.
	/// </summary>
	public void StartRiot(int province)
	{
		AttackScoutAction scoutAction = new AttackScoutAction();
		scoutAction.hostile = true;
		scoutAction.isRiot = true;
		scoutAction.sourceProvince = province;
		scoutAction.targetProvince = province;
		scoutAction.type = ScoutModel.ActionType.MILITARY;
		scoutAction.percentage = RiotPercentageCalculator(province);

		// Both branches post the same news; the only difference is that attacking gets set when it
		// was not already true.
		if (GameDataManager._gm.GetProvince(province).attacking)
        {
			TacticalMapManager.tmm.AddNews(3, "Riot!!", "The province of #A is aflame. Time to fight or lose it!", province,
				new string[] { ProvinceAccess.pa.GetName(province) });
		}
		else
        {
			TacticalMapManager.tmm.AddNews(3, "Riot!!", "The province of #A is aflame. Time to fight or lose it!", province,
				new string[] { ProvinceAccess.pa.GetName(province) });

		    GameDataManager._gm.GetProvince(province).attacking = true;
        }

		GameDataManager._gm.AddAction(scoutAction);
		TacticalMapManager.tmm.AddActionReady(scoutAction);
		if (TacticalGUIManager.tgm.ongoingUIOpen)
			TacticalGUIManager.tgm.ongoingUI.RefreshElements();
		else
			TacticalGUIManager.tgm.ongoingUI.OpenPanel();

		// The int overload of Random.Range excludes its upper bound, so the settlement burns for 1
		// to 3 turns.
		BurningSettlement(province, Random.Range(1, 4));
	}

	/// <summary>
	/// Starts a voluntary battle against the player's own province, ready at once with no news and
	/// no burning. BattleResults later reads voluntary and toPreventEvent to pick the dialogue.
	/// </summary>
	public void AttackYourOwnProvince(int province, bool eventPrevention)
    {
		AttackScoutAction scoutAction = new AttackScoutAction();
		scoutAction.hostile = true;
		scoutAction.sourceProvince = province;
		scoutAction.targetProvince = province;
		scoutAction.type = ScoutModel.ActionType.MILITARY;
		scoutAction.voluntary = true;
		scoutAction.toPreventEvent = eventPrevention;

		GameDataManager._gm.AddAction(scoutAction);
		TacticalMapManager.tmm.AddActionReady(scoutAction);
		
		if (TacticalGUIManager.tgm.ongoingUIOpen)
			TacticalGUIManager.tgm.ongoingUI.RefreshElements();
		else
			TacticalGUIManager.tgm.ongoingUI.OpenPanel();
	}

	/// <summary>
	/// Does nothing for a province that is already burning, so a second riot or plunder neither
	/// restarts its countdown nor spawns more effects.
	/// </summary>
	public void BurningSettlement(int province, int duration)   
	{
		if (!ProvinceAccess.pa.IsBurning(province))
        {
			ProvinceAccess.pa.Burn(province, true);
			GameDataManager._gm.GetProvince(province).burningDuration = duration;
			BurningSettlementVisuals(province);
		}
	}

	/// <summary>
	/// Rebuilds only the visuals for a province whose burning flag is already set. Neither the flag
	/// nor the duration is touched.
	/// </summary>
	public void RestoreBurningSettlement(int province)
    {
		if (ProvinceAccess.pa.IsBurning(province))
        {
			BurningSettlementVisuals(province);
		}
    }

	/// <summary>
	/// Spawns the fire effect on the map settlement and a riot marker on the scroll-map sprite
	/// looked up by province name. Each is placed one unit toward the camera on z with unit scale.
	/// </summary>
	public void BurningSettlementVisuals(int province)
    {
		GameObject fireTemp = Instantiate(Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/FireAndSmoke"),
			TacticalMapManager.tmm.provincesSettlements[province].transform);
		fireTemp.transform.localPosition = new Vector3(0f, 0f, -1f);
		fireTemp.transform.localScale = new Vector3(1f, 1f, 1f);

		// Add throws if this province already has an entry, so the visuals must not be built twice
		// without a RiotOver in between. The parchment dictionary below is guarded by ContainsKey
		// instead.
		burningSettlements.Add(province, fireTemp.GetComponent<FireAndSmokeManager>());

		GameObject fireTemp2 = Instantiate(Resources.Load<GameObject>("TacticalMap/MapManager/Settlements/RiotMarker"),
			TacticalMapManager.tmm.provinceScrollSettlementsSprites[ProvinceAccess.pa.GetName(province)].transform);
		fireTemp2.transform.localPosition = new Vector3(0f, 0f, -1f);
		fireTemp2.transform.localScale = new Vector3(1f, 1f, 1f);
		
		if (!parchmentBurningSettlements.ContainsKey(province))
			parchmentBurningSettlements.Add(province, fireTemp2);
	}

	/// <summary>
	/// Ends burning: the fire effect is destroyed if present, the duration and burning flag are
	/// cleared, and smoke is re-attached.
	/// </summary>
	public void RiotOver(int province)
    {
        if (burningSettlements.ContainsKey(province))
        {
			burningSettlements[province].Destroy();
			burningSettlements.Remove(province);
        }

		GameDataManager._gm.GetProvince(province).burningDuration = 0;
		ProvinceAccess.pa.Burn(province, false);
		TacticalMapManager.tmm.AttachSmoke(province);
		// Indexes the parchment dictionary directly, so a province without a riot marker entry
		// throws here.
		Destroy(parchmentBurningSettlements[province]);
		parchmentBurningSettlements.Remove(province);
	}

	public void WinRiot(int province) {
	}

	/// <summary>
	/// Called per province to count burning turns down; the riot ends on the call after the
	/// duration reaches 0. Example: duration 2 goes to 1, then 0, and the third call runs RiotOver.
	/// </summary>
	public void CheckBurningSettlements(int province)
	{
		if (ProvinceAccess.pa.IsBurning(province))
        {
			if (GameDataManager._gm.GetProvince(province).burningDuration <= 0)
            {
				RiotOver(province);
            }
			else
				GameDataManager._gm.GetProvince(province).burningDuration--;
		}
	}

	/// <summary>
	/// Launches the attack or scouting action prepared on hover. It reads sourceID, targetID,
	/// lenght and the map manager's currentBattleCosts, so a hover for the same pair must come
	/// first.
	/// </summary>
	public void LaunchAttackScouting(bool attack, bool hostile)
	{
			int at = ProvinceAccess.pa.GetAttack(sourceID);
			int de = ProvinceAccess.pa.GetDefense(targetID);
			AttackScoutAction scoutAction = new AttackScoutAction();
			scoutAction.sourceProvince = sourceID;
			scoutAction.targetProvince = targetID;
			scoutAction.turnsDuration = scoutAction.turnsLeft = lenght;
			scoutAction.hostile = hostile;
			scoutAction.costs = TacticalMapManager.tmm.currentBattleCosts;

			// Stores attack minus defense, negated for hostile actions. Example: attack 12,
			// defense 8 gives 4, or −4 when hostile.
			if (!hostile)
				scoutAction.percentage = at - de;
			else
				scoutAction.percentage = -(at - de);

			if (attack)
			{
					scoutAction.type = ScoutModel.ActionType.MILITARY;
			}
			else
			{
					scoutAction.type = ScoutModel.ActionType.SCOUTING;
			}

			// An attack halves the source's military and marks it attacking; scouting halves its
			// scouts and marks it scouting. AbortAttackScouting and Scouting restore these.
			if (attack)
			{
				GameDataManager._gm.GetProvince(sourceID).attacking = true;
				GameDataManager._gm.GetProvince(sourceID).SetHalvedMilitary(scoutAction);

			if (TacticalGUIManager.tgm.newsUIOpen)
				TacticalGUIManager.tgm.newsUI.RefreshNews();
			}
			else
			{
				GameDataManager._gm.GetProvince(sourceID).scouting = true;
				GameDataManager._gm.GetProvince(sourceID).SetHalvedScouts(scoutAction);

			if (TacticalGUIManager.tgm.newsUIOpen)
				TacticalGUIManager.tgm.newsUI.RefreshNews();
			}


			GameDataManager._gm.GetProvince(sourceID).turnsToAttack = lenght;
			// Same routing as the other launchers: stored globally, then attached to whichever of
			// source or target is a player province, checking source first.
			GameDataManager._gm.AddAction(scoutAction);
			if (GameDataManager._gm.IsPlayerProvince(sourceID))
			{
				GameDataManager._gm.GetProvince(sourceID).AddAction(scoutAction);
			}
			else if (GameDataManager._gm.IsPlayerProvince(targetID))
			{
				GameDataManager._gm.GetProvince(targetID).AddAction(scoutAction);
			}
	}

	/// <summary>
	/// Launches a hostile attack from sourceID on targetID with no voluntary flag. It is always
	/// attached to the target province, and lenght is left holding the travel time for
	/// StartAttack's news.
	/// </summary>
	public void LaunchKrovanAttack()
	{
			int at = ProvinceAccess.pa.GetAttack(sourceID);
			int de = ProvinceAccess.pa.GetDefense(targetID);
			AttackScoutAction scoutAction = new AttackScoutAction();
			scoutAction.sourceProvince = sourceID;
			scoutAction.targetProvince = targetID;
			try
			{
				// Travel time is the path length but never less than 3 turns.
				scoutAction.turnsDuration = scoutAction.turnsLeft = lenght = Mathf.Max(3, AttackPathsManager.apm.KrovanPathLength(sourceID, targetID));
			}
			catch (System.Exception ex)
			{
				// If path finding throws, a random 3 to 6 turns is used instead, since the int
				// Random.Range excludes 7.
				scoutAction.turnsDuration = scoutAction.turnsLeft = lenght = Random.Range(3, 7);
				Debug.Log("Failed to calculated Krovan path");
				Debug.Log(ex);
			}
			scoutAction.hostile = true;
			// Same sign rule as hostile launches in LaunchAttackScouting: defense minus attack.
			scoutAction.percentage = -(at - de);
			scoutAction.voluntary = false;

			scoutAction.type = ScoutModel.ActionType.MILITARY;

			GameDataManager._gm.GetProvince(sourceID).attacking = true;
			GameDataManager._gm.GetProvince(sourceID).SetHalvedMilitary(scoutAction);

			TacticalMapManager.tmm.AddNews(3, "Attack launched", "Troops en route from #A to #B. Contact in #C turns.",
				new string[] { ProvinceAccess.pa.GetName(sourceID), ProvinceAccess.pa.GetName(targetID), lenght.ToString() });

			if (TacticalGUIManager.tgm.newsUIOpen)
				TacticalGUIManager.tgm.newsUI.RefreshNews();

			GameDataManager._gm.GetProvince(sourceID).turnsToAttack = lenght;
			GameDataManager._gm.AddAction(scoutAction);
			GameDataManager._gm.GetProvince(targetID).AddAction(scoutAction);
	}

	/// <summary>
	/// Per-turn pass over all actions, in two phases. The first phase, run only when ready actions
	/// exist, aborts ready hostile attacks whose ownership no longer fits, clears ready actions
	/// from their source province, and empties the ready list. The second phase walks every action,
	/// aborts the same mismatches, and counts down the rest.
	/// </summary>
	public void UpdateAttacks()
	{
		List<AttackScoutAction> toAbort = new List<AttackScoutAction>();
		if (GameDataManager._gm.GetReadyActions().Count > 0)
		{
			List<int> toRemove = new List<int>();
			foreach (int action in GameDataManager._gm.GetReadyActions())
			{
				bool hasEnemyAttacks = false;
				// A hostile military action is aborted when its source is now owner 1, or when its
				// source is owner 2 and its target is owner 2 or owner 0.
				if (GameDataManager._gm.Actions()[action].type == ScoutModel.ActionType.MILITARY && GameDataManager._gm.Actions()[action].hostile)
				{
					if (ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].sourceProvince) == 1)
					{
						toAbort.Add(GameDataManager._gm.Actions()[action]);
						hasEnemyAttacks = true;
					}
					else if (ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].sourceProvince) == 2)
					{
						if (ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].targetProvince) == 2 ||
						ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].targetProvince) == 0)
						{
							toAbort.Add(GameDataManager._gm.Actions()[action]);
							hasEnemyAttacks = true;
						}
					}
				}

				// An HQ move whose target is no longer owner 1 is dropped. The HQ marker goes back
				// to the source if that is still owner 1, otherwise RelocateHQMarker is given 0.
				if (GameDataManager._gm.Actions()[action].movingHQ && ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].targetProvince) != 1)
				{
					if (ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[action].sourceProvince) == 1)
					{
						TacticalMapManager.tmm.RelocateHQMarker(GameDataManager._gm.Actions()[action].sourceProvince);
						GameDataManager._gm.GetProvince(GameDataManager._gm.Actions()[action].sourceProvince).RemoveAction(GameDataManager._gm.Actions()[action]);
						toRemove.Add(action);

						if (GameDataManager._gm.Actions()[action].isOld)
							RemoveOldAction(GameDataManager._gm.Actions()[action]);
					}
					else
					{
						TacticalMapManager.tmm.RelocateHQMarker(0);
						GameDataManager._gm.GetProvince(GameDataManager._gm.Actions()[action].sourceProvince).RemoveAction(GameDataManager._gm.Actions()[action]);
						toRemove.Add(action);

						if (GameDataManager._gm.Actions()[action].isOld)
							RemoveOldAction(GameDataManager._gm.Actions()[action]);
					}
				}

				// hasEnemyAttacks is reset for each ready action, so only an aborted action skips
				// this cleanup.
				if (!hasEnemyAttacks)
				{
					// Exceptions from a missing province or action are swallowed, so the loop goes
					// on with the next ready id.
					try
					{
					GameDataManager._gm.GetProvince(GameDataManager._gm.Actions()[action].sourceProvince).RemoveAction(GameDataManager._gm.Actions()[action]);
						toRemove.Add(action);

						if (GameDataManager._gm.Actions()[action].isOld)
							RemoveOldAction(GameDataManager._gm.Actions()[action]);
					}
					catch (System.Exception)
					{ }
				}
			}
			// Aborted ready actions leave both the ready list and the global action list.
			// AllActionsSolved(true) fires as soon as the ready list runs empty.
			foreach (AttackScoutAction elem in toAbort)
			{
				GameDataManager._gm.RemoveReadyAction(elem.actionID);
				GameDataManager._gm.Actions().Remove(elem.actionID);
				TacticalMapManager.tmm.AbortKrovanAttack(elem);
				if (GameDataManager._gm.GetReadyActions().Count <= 0)
					GameDataManager._gm.AllActionsSolved(true);
				TacticalGUIManager.tgm.UpdateNewTurnButton();
			}
			toAbort.Clear();
			foreach (int i in toRemove)
			{
				GameDataManager._gm.RemoveReadyAction(i);
				if (GameDataManager._gm.GetReadyActions().Count <= 0)
					GameDataManager._gm.AllActionsSolved(true);
				TacticalGUIManager.tgm.UpdateNewTurnButton();
			}
			// Whatever was collected, the ready list ends empty after this phase.
			GameDataManager._gm.ClearReadyActions();
			if (TacticalGUIManager.tgm.ongoingUIOpen)
			{
				// The ongoing panel closes when it holds one action or fewer, and is refreshed
				// otherwise.
				if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
					TacticalGUIManager.tgm.ongoingUI.RefreshElements();
				else
					TacticalGUIManager.tgm.ongoingUI.ClosePanel();
			}

			StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());

		}
		// Aborted actions are only gathered here and removed after the loop, because changing the
		// action collection while enumerating its Values would break the foreach.
		foreach (AttackScoutAction elem in GameDataManager._gm.Actions().Values)
		{
			bool hasEnemyAttacks = false;
			// Same HQ-move check as the first phase, but the move is aborted through toAbort
			// instead of being queued for removal from the ready list.
			if (GameDataManager._gm.Actions()[elem.actionID].movingHQ && ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[elem.actionID].targetProvince) != 1)
			{
				if (ProvinceAccess.pa.GetOwner(GameDataManager._gm.Actions()[elem.actionID].sourceProvince) == 1)
				{
					TacticalMapManager.tmm.RelocateHQMarker(GameDataManager._gm.Actions()[elem.actionID].sourceProvince);
					GameDataManager._gm.GetProvince(GameDataManager._gm.Actions()[elem.actionID].sourceProvince).RemoveAction(GameDataManager._gm.Actions()[elem.actionID]);
					toAbort.Add(elem);
					hasEnemyAttacks = true;
				}
				else
				{
					TacticalMapManager.tmm.RelocateHQMarker(0);
					GameDataManager._gm.GetProvince(GameDataManager._gm.Actions()[elem.actionID].sourceProvince).RemoveAction(GameDataManager._gm.Actions()[elem.actionID]);
					toAbort.Add(elem);
					hasEnemyAttacks = true;
				}
			}

			if (elem.type == ScoutModel.ActionType.MILITARY && elem.hostile)
			{
				if (ProvinceAccess.pa.GetOwner(elem.sourceProvince) == 1)
				{
					toAbort.Add(elem);
					hasEnemyAttacks = true;
				}
				else if (ProvinceAccess.pa.GetOwner(elem.sourceProvince) == 2)
				{
					if (ProvinceAccess.pa.GetOwner(elem.targetProvince) == 2 ||
					ProvinceAccess.pa.GetOwner(elem.targetProvince) == 0)
					{
						toAbort.Add(elem);
						hasEnemyAttacks = true;
					}
				}
			}

			if (!hasEnemyAttacks)
			{
				if (!elem.ready)
				{
					// Counts travel down. An action with turnsLeft 3 becomes ready on the third
					// call, and one created with 0 or less becomes ready on the first.
					elem.turnsLeft--;
					if (elem.turnsLeft <= 0)
					{
						TacticalMapManager.tmm.AddActionReady(elem);                    
						
                    }
                        
                    
					
				}
				else
				{
					// A ready non-military action is flagged old here. On a later call, while it
					// is still in the ready list, the first phase removes it through
					// RemoveOldAction.
					if (elem.type != ScoutModel.ActionType.MILITARY)
					{
						if (!elem.isOld)
						{
							elem.isOld = true;
						}
					}
				}
			}
		}

		// An action can be queued twice, for example as an HQ move and as a hostile attack. The
		// try keeps a second Remove from stopping the loop, but AbortKrovanAttack still runs for
		// each entry.
		foreach (AttackScoutAction elem in toAbort)
		{
			try
			{
				GameDataManager._gm.Actions().Remove(elem.actionID);
			}
			catch (System.Exception)
			{
				Debug.Log("Problem in removing action");
			}
			TacticalMapManager.tmm.AbortKrovanAttack(elem);
			
		}

		
		if (TacticalGUIManager.tgm.ongoingUIOpen)
		{
			TacticalGUIManager.tgm.ongoingUI.RefreshElements();
		}
	}

	/// <summary>
	/// Fully deletes HQ moves, reinforcements and scouting actions, both globally and from the
	/// source province. Military attacks and riots are left for battle resolution.
	/// </summary>
	public void RemoveOldAction(AttackScoutAction thisAction)
	{
		if (thisAction.movingHQ || thisAction.sendingReinforcements || 
			thisAction.type == ScoutModel.ActionType.SCOUTING)
        {
			GameDataManager._gm.RemoveAction(thisAction.actionID);
			GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);
        }
    }

	/// <summary>
	/// Refunds the stored costs by the difficulty's refund percentage, each rounded up. Example: 10
	/// gold at 25% gives ceil(2.5)=3. It then restores the halved military or espionage and clears
	/// the busy flag.
	/// </summary>
	public void AbortAttackScouting(AttackScoutAction action)
	{
		GameDataManager._gm.Gold(Mathf.CeilToInt(action.costs[0] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Wood(Mathf.CeilToInt(action.costs[1] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Stone(Mathf.CeilToInt(action.costs[2] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Iron(Mathf.CeilToInt(action.costs[3] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		TacticalGUIManager.tgm.UpdateResources();
		if (action.type == ScoutModel.ActionType.MILITARY)
		{
			GameDataManager._gm.GetProvince(action.sourceProvince).RestoreMilitary(action);
			GameDataManager._gm.GetProvince(action.sourceProvince).attacking = false;
		}
		else if (action.type == ScoutModel.ActionType.SCOUTING)
		{
			GameDataManager._gm.GetProvince(action.sourceProvince).RestoreEspionage(action);
			GameDataManager._gm.GetProvince(action.sourceProvince).scouting = false;
		}
	}

	/// <summary>
	/// Enters reinforcement choice mode. Every player province that is attacking, has troops out,
	/// is burning or already reinforced is flagged busy on its animator, and the instruction
	/// message is shown in the scroll.
	/// </summary>
	public void StartReinforcementsMarker(int targetProvince)
	{
		reinforcementsChoiceOn = true;
		scoutingChoiceOn = false;
		attackChoiceOn = false;
		reinforcementsTargetProvince = targetProvince;
		targetID = targetProvince;
		reinforcementsMarker.ActivateMarker(2);

		foreach (int prov in GameDataManager._gm.PlayerProvinces())
		{
			if (GameDataManager._gm.GetProvince(prov).attacking || GameDataManager._gm.GetProvince(prov).hasTroopsOut ||
				ProvinceAccess.pa.IsBurning(prov) || GameDataManager._gm.GetProvince(prov).hasReinforcements)
				ProvinceSpritesManager._manager.provincesSpritesAnimators[prov].SetBool("isBusy", true);
		}

		if (TacticalGUIManager.tgm.scrollUIOpen)
			TacticalGUIManager.tgm.scrollUI.SwapText("Choose the province from which to send the reinforcements. (Right click or ESC to cancel)");
		else
			TacticalGUIManager.tgm.scrollUI.OpenMessage("Choose the province from which to send the reinforcements. (Right click or ESC to cancel)");
	}
	/// <summary>
	/// Enters attack choice mode with the same busy rule, minus the reinforcement check. Unlike the
	/// other two modes, no scroll message is shown.
	/// </summary>
	public void StartAttackMarker(int targetProvince)
	{
		attackChoiceOn = true;
		scoutingChoiceOn = false;
		reinforcementsChoiceOn = false;
		targetID = targetProvince;
		attackMarker.ActivateMarker(1);
		foreach (int prov in GameDataManager._gm.PlayerProvinces())
		{
			if (GameDataManager._gm.GetProvince(prov).attacking || GameDataManager._gm.GetProvince(prov).hasTroopsOut ||
				ProvinceAccess.pa.IsBurning(prov))
				ProvinceSpritesManager._manager.provincesSpritesAnimators[prov].SetBool("isBusy", true);
		}
	}

	/// <summary>
	/// Enters scouting choice mode, where only provinces already scouting or burning are flagged
	/// busy.
	/// </summary>
	public void StartScoutMarker(int targetProvince)
	{
		attackChoiceOn = false;
		scoutingChoiceOn = true;
		reinforcementsChoiceOn = false;
		targetID = targetProvince;
		scoutMarker.ActivateMarker(0);
		foreach(int prov in GameDataManager._gm.PlayerProvinces())
        {
			if(GameDataManager._gm.GetProvince(prov).scouting || ProvinceAccess.pa.IsBurning(prov))
				ProvinceSpritesManager._manager.provincesSpritesAnimators[prov].SetBool("isBusy", true);
        }

		if (TacticalGUIManager.tgm.scrollUIOpen)
			TacticalGUIManager.tgm.scrollUI.SwapText("Select the province from which to send the scout (Right click or ESC to cancel action)");
		else
			TacticalGUIManager.tgm.scrollUI.OpenMessage("Select the province from which to send the scout (Right click or ESC to cancel action)");
	}

	/// <summary>
	/// Previews the hovered province as the source for the active mode. PathFind runs from targetID
	/// to the hovered province, and its totalLenght becomes lenght. The costs it stores are what
	/// LaunchAttackScouting and ValidForResourcesMarker read next.
	/// </summary>
	public void HoverPossibleAttackProvince(int province)
	{
		if (attackChoiceOn)
		{
			AttackPathsManager.apm.PathFind(targetID, province);
			int attackValue = ProvinceAccess.pa.GetAttack(province);
			int defenseValue = ProvinceAccess.pa.GetDefense(targetID);
			diffAttDef = attackValue - defenseValue;
			lenght = AttackPathsManager.apm.totalLenght;
			// The boolean picks the attack cost table here and the scouting table in the branch
			// below; both are priced for the path length.
			int[] costs = TacticalMapManager.tmm.battleCosts[targetID].CostsPerDuration(lenght, true);
			TacticalMapManager.tmm.currentBattleCosts = costs;
			TacticalGUIManager.tgm.actionWarningUI.ShowAttack(province, targetID, diffAttDef, lenght, costs[0], costs[1], costs[2], costs[3]);
		}
		else if (scoutingChoiceOn)
		{
			AttackPathsManager.apm.PathFind(targetID, province);
			int scouterEspionage = ProvinceAccess.pa.GetEspionage(province);
			int scoutedEspionage = ProvinceAccess.pa.GetEspionage(targetID);
			int relocated = 0;
			if (GameDataManager._gm.GetProvince(targetID).scoutingResults.scoutedStatus == 1)
            {
				relocated = 10;
            }
			// The same threshold that Scouting compares its roll against. Example: scouter 30,
			// target 25, target already partly scouted: 50+5+10=65.
			diffAttDef = 50 + (scouterEspionage - scoutedEspionage) + relocated;
			lenght = AttackPathsManager.apm.totalLenght;
			int[] costs = TacticalMapManager.tmm.battleCosts[targetID].CostsPerDuration(lenght, false);
			TacticalMapManager.tmm.currentBattleCosts = costs;
			TacticalGUIManager.tgm.actionWarningUI.ShowScouting(province, targetID, diffAttDef, lenght, costs[0], costs[1], costs[2], costs[3]);
		}
        else if (reinforcementsChoiceOn)
        {
			AttackPathsManager.apm.PathFind(targetID, province);
			// The preview shows the smaller of the two halved stats. SendReinforcements applies
			// both halves separately.
			int mod = Mathf.Min(Mathf.CeilToInt(ProvinceAccess.pa.GetAttackWithoutGovernor(province) / 2), Mathf.CeilToInt(ProvinceAccess.pa.GetDefenseWithoutGovernor(province) / 2));
			lenght = AttackPathsManager.apm.totalLenght;
			TacticalGUIManager.tgm.actionWarningUI.ShowReinforcements(province, targetID, mod, lenght);
		}
	}

	/// <summary>
	/// Leaves whichever choice mode is active: hides its marker and path arcs, clears the busy
	/// flags set on entry, and closes the scroll message. The loops assume an animator's position
	/// in provincesSpritesAnimators equals its province id.
	/// </summary>
	public void EndMarker()
	{
		if (scoutingChoiceOn)
		{
			scoutingChoiceOn = false;
			scoutMarker.DeactivateMarker();
			AttackPathsManager.apm.HideAllArcs();

			int i = 0;
			foreach (Animator anim in ProvinceSpritesManager._manager.provincesSpritesAnimators)
			{
				if (GameDataManager._gm.GetProvince(i).scouting || ProvinceAccess.pa.IsBurning(i))
					anim.SetBool("isBusy", false);
				i++;
			}

			TacticalGUIManager.tgm.scrollUI.CloseMessage();
			// Only the scouting and attack branches hide the action warning panel.
			if (TacticalGUIManager.tgm.actionWarningUIOpen)
				TacticalGUIManager.tgm.actionWarningUI.HidePanel();
		}
		else if (attackChoiceOn)
		{
			attackChoiceOn = false;
			attackMarker.DeactivateMarker();
			AttackPathsManager.apm.HideAllArcs();
			// The attack branch clears busy flags on both the provincesSprites animators and the
			// indexed animator list.
			foreach (KeyValuePair<int, GameObject> pair in TacticalMapManager.tmm.provincesSprites)
			{
				if (GameDataManager._gm.GetProvince(pair.Key).attacking || ProvinceAccess.pa.IsBurning(pair.Key) || 
					GameDataManager._gm.GetProvince(pair.Key).hasTroopsOut)
					pair.Value.GetComponent<Animator>().SetBool("isBusy", false);
			}

			int i = 0;
			foreach (Animator anim in ProvinceSpritesManager._manager.provincesSpritesAnimators)
			{
				if (GameDataManager._gm.GetProvince(i).attacking || ProvinceAccess.pa.IsBurning(i) || 
					GameDataManager._gm.GetProvince(i).hasTroopsOut)
					anim.SetBool("isBusy", false);
				i++;
			}

			TacticalGUIManager.tgm.scrollUI.CloseMessage();
			if (TacticalGUIManager.tgm.actionWarningUIOpen)
				TacticalGUIManager.tgm.actionWarningUI.HidePanel();
		}
		else if (reinforcementsChoiceOn)
        {
			reinforcementsChoiceOn = false;
			reinforcementsMarker.DeactivateMarker();
			AttackPathsManager.apm.HideAllArcs();
			foreach (KeyValuePair<int, GameObject> pair in TacticalMapManager.tmm.provincesSprites)
			{
				if (GameDataManager._gm.GetProvince(pair.Key).attacking || ProvinceAccess.pa.IsBurning(pair.Key) || 
					GameDataManager._gm.GetProvince(pair.Key).hasTroopsOut || GameDataManager._gm.GetProvince(pair.Key).hasReinforcements)
					pair.Value.GetComponent<Animator>().SetBool("isBusy", false);
			}
			int i = 0;
			foreach (Animator anim in ProvinceSpritesManager._manager.provincesSpritesAnimators)
			{
				if (GameDataManager._gm.GetProvince(i).scouting || ProvinceAccess.pa.IsBurning(i) || 
					GameDataManager._gm.GetProvince(i).hasTroopsOut || GameDataManager._gm.GetProvince(i).hasReinforcements)
					anim.SetBool("isBusy", false);
				i++;
			}

			TacticalGUIManager.tgm.scrollUI.CloseMessage();
		}
	}

	/// <summary>
	/// Prepares and launches an attack on the map manager's asm instance, but only when an owner-2
	/// province attacks an owner-1 province; any other pair does nothing. LaunchKrovanAttack must
	/// run before the news, since it sets the lenght that the message reads.
	/// </summary>
	public void StartAttack(int attacker, int defender)
	{
		TacticalMapManager.tmm.asm.sourceID = attacker;
		TacticalMapManager.tmm.asm.targetID = defender;

		if (ProvinceAccess.pa.GetOwner(attacker) == 2 && ProvinceAccess.pa.GetOwner(defender) == 1)
		{
			TacticalMapManager.tmm.asm.LaunchKrovanAttack();

			TacticalMapManager.tmm.AddNews(3, "We're under attack!", "Forces from #A will hit #B in #C turns.", defender,
			new string[] { ProvinceAccess.pa.GetName(sourceID), ProvinceAccess.pa.GetName(defender), TacticalMapManager.tmm.asm.lenght.ToString() });

			if (!TacticalGUIManager.tgm.ongoingUIOpen)
				TacticalGUIManager.tgm.ongoingUI.OpenPanel();
			else
				TacticalGUIManager.tgm.ongoingUI.RefreshElements();
		}

	}

	/// <summary>
	/// Runs every frame from Update, moving only the marker of the active mode; with no mode active
	/// it does nothing.
	/// </summary>
	public void UpdateMarker()
	{
		if (scoutingChoiceOn)
		{
			scoutMarker.UpdateMarker();
		}
		else if (attackChoiceOn)
		{
			attackMarker.UpdateMarker();
		}
		else if (reinforcementsChoiceOn) {
			reinforcementsMarker.UpdateMarker();
        }
	}
	/// <summary>
	/// Turns the active marker red and sets validMarker false even when no mode is active.
	/// </summary>
	public void InvalidMarker()
	{
		validMarker = false;
		if (attackChoiceOn)
			attackMarker.icon.color = Color.red;
		else if (scoutingChoiceOn)
			scoutMarker.icon.color = Color.red;
		else if (reinforcementsChoiceOn)
			reinforcementsMarker.icon.color = Color.red;
	}

	/// <summary>
	/// Turns the active marker white and sets validMarker true.
	/// </summary>
	public void ValidMarker()
	{
		validMarker = true;
		if (attackChoiceOn)
			attackMarker.icon.color = Color.white;
		else if (scoutingChoiceOn)
			scoutMarker.icon.color = Color.white;
		else if (reinforcementsChoiceOn)
			reinforcementsMarker.icon.color = Color.white;
	}

	/// <summary>
	/// Can only invalidate: if the current costs can be afforded the marker is left as it was, so
	/// ValidMarker must be called separately to restore it.
	/// </summary>
	public void ValidForResourcesMarker()
	{
		if (!TacticalMapManager.tmm.CheckResources(TacticalMapManager.tmm.currentBattleCosts[0], TacticalMapManager.tmm.currentBattleCosts[1], TacticalMapManager.tmm.currentBattleCosts[2], TacticalMapManager.tmm.currentBattleCosts[3]))
			InvalidMarker();
	}

	/// <summary>
	/// Returns the id of the first ready action targeting the province, in ready-list order, or −1
	/// if none does.
	/// </summary>
	public int HasActionReady(int province)
	{
		foreach (int elem in GameDataManager._gm.GetReadyActions())
		{
			if (GameDataManager._gm.GetAction(elem).targetProvince == province)
				return elem;
		}
		return -1;
	}

	/// <summary>
	/// Resolves the current battle. Its action is removed globally, from the ready set and from the
	/// source province, the panels are updated, and a result row is added. A branch on voluntary,
	/// riot or neither then picks dialogues and consequences; victory 0 selects the defeat paths.
	/// Experience is granted in every branch.
	/// </summary>
	public void BattleResults()
	{
		Battle bat = GameDataManager._gm.CurrentBattle();
		GameDataManager._gm.RemoveAction(bat.asa.actionID);
		TacticalMapManager.tmm.RemoveActionReady(bat.asa.actionID);
		GameDataManager._gm.GetProvince(bat.asa.sourceProvince).RemoveAction(bat.asa);
		if (TacticalGUIManager.tgm.ongoingUIOpen)
		{
			if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
			{
				TacticalGUIManager.tgm.ongoingUI.RefreshElements();
			}
			else
			{
				TacticalGUIManager.tgm.ongoingUI.ClosePanel();
			}
		}

		StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());

		GameDataManager._gm.AddBattleResult(bat.defendingProvince, bat.stars);

		if (bat.voluntary)
        {
			// Event-prevention battles only open a dialogue, and a defeat there reuses the
			// quelling-defeat dialogue. Quelling battles also report the result to the map
			// manager.
			if (bat.toPreventEvent)
            {
				if (bat.victory == 0)
					DialogueUIManager._manager.OpenDialogue("Gameplay/BattleToQuell_Defeat", 0);
				else
					DialogueUIManager._manager.OpenDialogue("Gameplay/BattleToPrevent_Victory", 0);
            }
			else
            {
				if (bat.victory == 0)
				{
					DialogueUIManager._manager.OpenDialogue("Gameplay/BattleToQuell_Defeat", 0);
					DialogueUIManager._manager.provinceID = bat.defendingProvince;
					TacticalMapManager.tmm.BackFromQuellingBattle(bat.defendingProvince, false);
				}
				else
				{
					DialogueUIManager._manager.OpenDialogue("Gameplay/BattleToQuell_Victory", 0);
					DialogueUIManager._manager.provinceID = bat.defendingProvince;
					TacticalMapManager.tmm.BackFromQuellingBattle(bat.defendingProvince, true);
				}
			}
        }
		else if (bat.riot)
        {
			// In the campaign, the first riot defeat shows a dialogue and keeps the province.
			// Later defeats give it to owner 0 with +10 rebellion and −10 authority, without
			// calling RiotOver. Outside the campaign the fire is ended first.
			if (CampaignManager.campaign.IsCampaignActive())
			{
				if (bat.victory == 0)
				{
					DialogueUIManager._manager.provinceID = bat.defendingProvince;
					if (!CampaignManager.campaign.FirstRiotDefeat())
                    {
						DialogueUIManager._manager.OpenDialogue("Gameplay/RiotDefeat_01", 1);
						CampaignManager.campaign.LostFirstRiot();
					}
					else
                    {
						TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, 0);
						ProvinceAccess.pa.AddToRebelliousActivity(GameDataManager._gm.CurrentBattle().defendingProvince, 10);
						ProvinceAccess.pa.AddToAuthority(GameDataManager._gm.CurrentBattle().defendingProvince, -10);
                    }
				}
				else
				{
					DialogueUIManager._manager.provinceID = bat.defendingProvince;
					if (!CampaignManager.campaign.FirstRiotVictory())
                    {
						RiotOver(bat.defendingProvince);
						DialogueUIManager._manager.OpenDialogue("Gameplay/RiotVictory_01", 1);
						CampaignManager.campaign.WonFirstRiot();
					}
					else
                    {
						RiotOver(bat.defendingProvince);
						ProvinceAccess.pa.AddToAuthority(GameDataManager._gm.CurrentBattle().defendingProvince, 5);
						ProvinceAccess.pa.AddToRebelliousActivity(GameDataManager._gm.CurrentBattle().defendingProvince, -10);

                    }
				}
			}
			else
			{
				if (bat.victory == 0)
				{
					RiotOver(bat.defendingProvince);
					TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, 0);
					ProvinceAccess.pa.AddToRebelliousActivity(GameDataManager._gm.CurrentBattle().defendingProvince, 10);
					ProvinceAccess.pa.AddToAuthority(GameDataManager._gm.CurrentBattle().defendingProvince, -10);

				}
				else
				{
					RiotOver(bat.defendingProvince);
					ProvinceAccess.pa.AddToAuthority(GameDataManager._gm.CurrentBattle().defendingProvince, 5);
					ProvinceAccess.pa.AddToRebelliousActivity(GameDataManager._gm.CurrentBattle().defendingProvince, -10);

				}
			}
        }
		else
		{
			// Non-hostile battles are the player's own attacks. A win opens the consequences
			// panel, except for the campaign's first battle, which shows its dialogue instead.
			if (!bat.hostile)
			{
				if (bat.victory == 0)
				{
					if (CampaignManager.campaign.IsCampaignActive())
					{
						if (CampaignManager.campaign.FirstDefeat())
						{
							CampaignManager.campaign.FirstDefeatDone();
							DialogueUIManager._manager.OpenDialogue("Gameplay/BattleDefeat_01", 0);
						}
					}
				}
				else
				{
					if (CampaignManager.campaign.IsCampaignActive())
					{
						if (CampaignManager.campaign.FirstBattle())
						{
							CampaignManager.campaign.FirstBattleDone();
							DialogueUIManager._manager.OpenDialogue("Gameplay/BattleVictory_01", 1);
						}
						else
						{
							TacticalGUIManager.tgm.battleConsequencesUI.OpenPanel();
						}
					}
					else
					{
						TacticalGUIManager.tgm.battleConsequencesUI.OpenPanel();
					}
				}
			}
			else
			{
				// A hostile defeat gives the province to the attacker's owner, except for the
				// campaign's first defeat, which only plays a dialogue. Nothing is done for a
				// hostile victory.
				if (bat.victory == 0)
				{
					if (CampaignManager.campaign.IsCampaignActive())
					{
						if (CampaignManager.campaign.FirstDefeat())
						{
							CampaignManager.campaign.FirstDefeatDone();
							DialogueUIManager._manager.OpenDialogue("Gameplay/BattleDefeat_01", 0);
						}
						else
						{
							TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, ProvinceAccess.pa.GetOwner(GameDataManager._gm.CurrentBattle().attackingProvince));
						}
					}
					else
                    {
						TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, ProvinceAccess.pa.GetOwner(GameDataManager._gm.CurrentBattle().attackingProvince));
					}
				}
			}
		}
		MainCharacterManager._mcm.AddExperience(bat.BattleExperience());
	}

	/// <summary>
	/// Takes a province for the player. It updates officers, applies plunder or mercy effects, adds
	/// loot and refunds, switches ownership to 1, then exposes the province and refreshes its
	/// sprites, labels and borders.
	/// </summary>
	public void Conquer(int province, bool plunder)
	{
		TacticalMapManager.tmm.officerManager.ConqueredOfficer(province);
		if (plunder)
		{
			// Each effect is 10 scaled by the difficulty's impact percent and rounded up. Example:
			// negativeImpact 25 gives authority ceil(12.5)=13 and happiness ceil(−12.5)=−12.
			// Rebellion alone is scaled by positiveImpact.
			ProvinceAccess.pa.AddToAuthority(province, Mathf.CeilToInt(10 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			ProvinceAccess.pa.AddToHappiness(province, Mathf.CeilToInt(-10 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			ProvinceAccess.pa.AddToRebelliousActivity(province, Mathf.CeilToInt(-10 * (1 + Difficulty.diff.mods.positiveImpact / 100f)));
			ProvinceAccess.pa.AddToPopulation(province, Mathf.CeilToInt(-10 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			MainCharacterManager._mcm.ModifyRelationsFolks(Mathf.CeilToInt(-10 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			MainCharacterManager._mcm.ModifyRelationsArmy(Mathf.CeilToInt(10 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			// Plunder destroys 1 to 3 random assets and sets the settlement burning for 1 or 2
			// turns; a province already burning keeps its current duration.
			ProvinceAccess.pa.DestroyRandomAssets(province, Random.Range(1, 4));
			BurningSettlement(province, Random.Range(1, 3));
			try
			{
				// Loot comes from the current battle's defending province, not from the parameter.
				// If anything throws, a fixed 50 of each resource is granted instead.
				int[] loot = GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().defendingProvince).provinceResources.Loot(true);
				GameDataManager._gm.Gold(loot[0]);
				GameDataManager._gm.Wood(loot[1]);
				GameDataManager._gm.Stone(loot[2]);
				GameDataManager._gm.Iron(loot[3]);
			}
			catch (System.Exception err)
            {
				int[] loot = new int[] { 50, 50, 50, 50 };
				GameDataManager._gm.Gold(loot[0]);
				GameDataManager._gm.Wood(loot[1]);
				GameDataManager._gm.Stone(loot[2]);
				GameDataManager._gm.Iron(loot[3]);
				Debug.Log(err);
			}
		}
		else
		{
			MainCharacterManager._mcm.ModifyRelationsFolks(Mathf.CeilToInt(5 * (1 + Difficulty.diff.mods.negativeImpact / 100f)));
			try
			{
				int[] loot = GameDataManager._gm.GetProvince(GameDataManager._gm.CurrentBattle().defendingProvince).provinceResources.Loot(false);
				GameDataManager._gm.Gold(loot[0]);
				GameDataManager._gm.Wood(loot[1]);
				GameDataManager._gm.Stone(loot[2]);
				GameDataManager._gm.Iron(loot[3]);
			}
			catch (System.Exception err)
			{
				// Without plunder the fallback loot is a fixed 20 of each resource.
				int[] loot = new int[] { 20, 20, 20, 20 };
				GameDataManager._gm.Gold(loot[0]);
				GameDataManager._gm.Wood(loot[1]);
				GameDataManager._gm.Stone(loot[2]);
				GameDataManager._gm.Iron(loot[3]);
				Debug.Log(err);
			}
		}

		// The asset dictionary must contain both keys, or the lookup throws. Mine and quarry
		// levels are added to the campaign totals, and LoseProvince subtracts the same amounts.
		if (GameDataManager._gm.Provinces()[province].assetsLevels["Iron Mine"] >= 1)
			CampaignManager.campaign.AddMine(GameDataManager._gm.Provinces()[province].assetsLevels["Iron Mine"]);

		if (GameDataManager._gm.Provinces()[province].assetsLevels["Quarry"] >= 1)
			CampaignManager.campaign.AddQuarry(GameDataManager._gm.Provinces()[province].assetsLevels["Quarry"]);

		// Refunds the current battle's costs at the difficulty refund percentage, as in
		// AbortAttackScouting.
		GameDataManager._gm.Gold(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[0] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Wood(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[1] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Stone(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[2] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		GameDataManager._gm.Iron(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[3] * (Difficulty.diff.mods.battleCostsRefunds / 100f)));
		TacticalGUIManager.tgm.UpdateResources();
		GameDataManager._gm.AddPlayerProvince(province);
		ProvinceAccess.pa.SetOwner(province, 1);
		TacticalMapManager.tmm.riotTimerManager.ConqueredProvince();
		if (!ProvinceAccess.pa.IsBurning(province))
			TacticalMapManager.tmm.AttachSmoke(province);

		TacticalMapManager.tmm.AttachSmoke(province);
		// A conquered province counts as fully scouted.
		GameDataManager._gm.GetProvince(province).scoutedStatus = 2;
		ProvinceAccess.pa.Expose(province, true);
		GameDataManager._gm.GetProvince(province).scoutingResults.Conquered();

		ProvinceSpritesManager._manager.provincesSpritesAnimators[province].SetInteger("owner", 1);
		ProvinceSpritesManager._manager.provincesSpritesAnimators[province].SetTrigger("changeOwner");
		ProvinceSpritesManager._manager.provincesSpritesAnimators3D[province].SetInteger("owner", 1);

		StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
		TacticalMapManager.tmm.RefreshBorders();
	}

	/// <summary>
	/// Puts the current battle's costs into the province's loot pool.
	/// </summary>
	public void DefeatAttacking(int province)
    {
		GameDataManager._gm.GetProvince(province).provinceResources.AddBattleLoot(GameDataManager._gm.CurrentBattle().costs);
	}

	/// <summary>
	/// Ends the current battle without fighting, cleaning up its action like BattleResults does. A
	/// hostile surrender loses the defending province, to owner 0 for riots or to the attacker's
	/// owner otherwise. A player surrender refunds half the usual refund; example: 100 gold at 50%
	/// gives ceil(25)=25.
	/// </summary>
	public void Surrender(bool hostile)
	{
		Battle bat = GameDataManager._gm.CurrentBattle();
		GameDataManager._gm.RemoveAction(bat.asa.actionID);
		TacticalMapManager.tmm.RemoveActionReady(bat.asa.actionID);
		GameDataManager._gm.GetProvince(bat.asa.sourceProvince).RemoveAction(bat.asa);
		if (TacticalGUIManager.tgm.ongoingUIOpen)
		{
			if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
			{
				TacticalGUIManager.tgm.ongoingUI.RefreshElements();
			}
			else
			{
				TacticalGUIManager.tgm.ongoingUI.ClosePanel();
			}
		}

		StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
		if (hostile)
		{
			TacticalMapManager.tmm.asm.LoseProvince(GameDataManager._gm.CurrentBattle().defendingProvince, bat.riot ? 0 : ProvinceAccess.pa.GetOwner(bat.asa.sourceProvince));
			if (bat.riot)
            {
				DialogueUIManager._manager.OpenDialogue("Gameplay/RiotDefeat_01", 1);
			}
		}
		else
		{
			GameDataManager._gm.Gold(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[0] * (Difficulty.diff.mods.battleCostsRefunds / 100f) * .5f));
			GameDataManager._gm.Wood(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[1] * (Difficulty.diff.mods.battleCostsRefunds / 100f) * .5f));
			GameDataManager._gm.Stone(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[2] * (Difficulty.diff.mods.battleCostsRefunds / 100f) * .5f));
			GameDataManager._gm.Iron(Mathf.CeilToInt(GameDataManager._gm.CurrentBattle().costs[3] * (Difficulty.diff.mods.battleCostsRefunds / 100f) * .5f));
		}
	}

	/// <summary>
	/// Hands the province to attacker, undoing its campaign mine and quarry counts and its tribute
	/// modifiers, moving the HQ if it stood there, and ending the game when no player province is
	/// left.
	/// </summary>
	public void LoseProvince(int province, int attacker)
	{
		if (GameDataManager._gm.Provinces()[province].assetsLevels["Iron Mine"] >= 1)
			CampaignManager.campaign.AddMine(-GameDataManager._gm.Provinces()[province].assetsLevels["Iron Mine"]);

		if (GameDataManager._gm.Provinces()[province].assetsLevels["Quarry"] >= 1)
			CampaignManager.campaign.AddQuarry(-GameDataManager._gm.Provinces()[province].assetsLevels["Quarry"]);

		// Removed from the player list before the HQ search, so the fallback below never picks the
		// lost province.
		GameDataManager._gm.RemovePlayerProvince(province);
		ProvinceAccess.pa.SetOwner(province, attacker);

		ProvinceAccess.pa.RemoveProvinceTributeModifiers(province);

		if (GameDataManager._gm.Provinces()[province].hasHeadQuarter)
		{
			List<int> processedProv = new List<int>();
			int transfer = -1;
			// transfer is overwritten for every owner-1 neighbour, so the HQ goes to the last one
			// in neighbour order; duplicates are skipped.
			foreach (int provNeigh in ProvinceAccess.pa.GetNeighbors(province))
			{
			if (!processedProv.Contains(provNeigh))
                {
				processedProv.Add(provNeigh);
				if (ProvinceAccess.pa.GetOwner(provNeigh) == 1)
				{
					transfer = provNeigh;
				}
				}
			}
			if (transfer != -1)
			{
				TacticalMapManager.tmm.RemoveHQ(province);
				TacticalMapManager.tmm.RelocateHQMarker(transfer);
			}
			else if (GameDataManager._gm.PlayerProvinces().Count > 0)
			{
				TacticalMapManager.tmm.RemoveHQ(province);
				TacticalMapManager.tmm.RelocateHQMarker(GameDataManager._gm.PlayerProvinces()[0]);
			}
		}

		TacticalMapManager.tmm.provincesSprites[province].GetComponent<Animator>().SetInteger("owner", attacker);
		GameDataManager._gm.GetProvince(province).scoutedStatus = 0;
		StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
		TacticalMapManager.tmm.RefreshBorders();
		TacticalMapManager.tmm.riotTimerManager.LostProvince();
		if (GameDataManager._gm.PlayerProvinces().Count < 1)
		{
			GameOver();
		}
	}

	/// <summary>
	/// Shows the game-over dialog. Its callback gets true for main menu and false for exit.
	/// </summary>
	public void GameOver()
	{
		string desc = "By losing your last outpost, you failed. How miserable. Return to main menu or exit the game?";
		TacticalGUIManager.tgm.dialogBox.InitDialog(desc, OnGameOver);
	}

	public void OnGameOver(bool mainMenu)
	{
		if (mainMenu)
		{
			TacticalMapManager.tmm.ReturnToMainMenu();
		}
		else
		{
			TacticalMapManager.tmm.ExitGame();
		}
	}

	void Update()
	{
		UpdateMarker();
	}

	/// <summary>
	/// Resolves a scouting action. It rolls 1 to 100 minus luck and subtracts the threshold 50 +
	/// espionage difference (+10 if already partly scouted). A margin above 0 fails, 0 down to −20
	/// is partial (or full if the target was already partial), and below −20 is full. Example: roll
	/// 60, luck 5, espionage 30 vs 25 gives 55−55=0, a partial result.
	/// </summary>
	public void Scouting(AttackScoutAction thisAction)
	{

		// Both espionage values are read before RestoreEspionage below gives the source back its
		// halved scouts.
		int at = ProvinceAccess.pa.GetEspionage(thisAction.sourceProvince);
		int de = ProvinceAccess.pa.GetEspionage(thisAction.targetProvince);
		int dif = at - de;
		int result = Random.Range(1, 101) - MainCharacterManager._mcm.GetLuck();
		ScoutingResults prov = GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutingResults;

		int relocated = 0;
		if (prov.scoutedStatus == 1)
        {
			relocated = 10;
        }
		int margin = result - (50 + dif + relocated);
		int percStats = 10;


		GameDataManager._gm.GetProvince(thisAction.sourceProvince).RestoreEspionage(thisAction);
		// The tutorial forces a full success. The first scouting overrides it with −150, also a
		// full success. Easy scouting lowers the margin by 25 and is checked only when it is not
		// the first scouting.
		if (HardCodeLab.TutorialMaster.TutorialMaster.tutorial.isPlaying)
			margin = -100;
		if (GameDataManager._gm.IsFirstScouting())
        {
			margin = -150;
			GameDataManager._gm.FirstScoutingDone();
		}
		else if (GameDataManager._gm.IsEasyScouting())
        {
			GameDataManager._gm.EasyScoutingDone();
			margin -= 25;
        }
			

		if (margin > 0)
		{
			thisAction.scoutingSuccess = 0;
			// The espionage penalty is a quarter of the margin, truncated by integer division.
			// Example: margin 30 gives 7, applied as −7 to the source.
			thisAction.percentage = (int)(margin / 4);
			MainCharacterManager._mcm.AddExperience(1);
			MainCharacterManager._mcm.AddExperience(1);
			TacticalMapManager.tmm.AddNews(3, "Scouting failed", "The scouting of #A failed. #B suffered a temporary #C% damage to Espionage.", thisAction.sourceProvince,
			new string[] { ProvinceAccess.pa.GetName(thisAction.targetProvince), ProvinceAccess.pa.GetName(thisAction.sourceProvince), thisAction.percentage.ToString() });
			GameDataManager._gm.GetProvince(thisAction.sourceProvince).AddModifier(thisAction.sourceProvince, 6, 2, thisAction.actionID, -thisAction.percentage, "Scouting failed", 0, 2);

		}
		else if (margin <= 0 && margin >= -20)
		{
			// A second partial success on a province that was already partial becomes a full
			// success.
			if (GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutingResults.scoutedStatus == 1)
            {
				GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutingResults.scoutedStatus = 2;
				thisAction.scoutingSuccess = 2;
				MainCharacterManager._mcm.AddExperience(Random.Range(3, 6));
				for (int i = 0; i < 9; i++)
					prov.statsScouted[i] = true;

				prov.resourcesScouted = true;
				prov.productionScouted = true;
				prov.lootScouted = true;
				prov.settlementScouted = true;
				GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutedStatus = 2;
				ProvinceAccess.pa.Expose(thisAction.targetProvince, true);
				TacticalMapManager.tmm.SwitchOnLights(thisAction.targetProvince);
				TacticalMapManager.tmm.AddNews(3, "Scouting successfull!", "The scouting of #A fully succeeded. All the information about the province has been retrieved by the scouts.", thisAction.targetProvince,
				new string[] { ProvinceAccess.pa.GetName(thisAction.targetProvince) });
			}
			else
            {
				GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutingResults.scoutedStatus = 1;
				GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutedStatus = 1;
				MainCharacterManager._mcm.AddExperience(Random.Range(2, 4));
				thisAction.scoutingSuccess = 1;
				

				prov.settlementScouted = true;
				
				// Reveals 4 to 9 distinct stats out of the 9 slots. The retry loop always ends,
				// because at most 9 indices are needed. Each stat adds 5 to a base of 10.
				List<int> selectedIndex = new List<int>();
				int nrStats = Random.Range(4, 10);
				for (int i = 0; i < nrStats; i++)
				{
					int index = 0;
					do
					{
						index = Random.Range(0, 9);
					} while (selectedIndex.Contains(index));
					selectedIndex.Add(index);
					percStats += 5;
					prov.statsScouted[index] = true;
				}
				// Loot and production each have a 50% chance and add 15 to the reported
				// percentage; resources can be revealed but add nothing. Example: 6 stats plus
				// loot gives 10+30+15=55, within the 30 to 85 range.
				if (Random.Range(1, 101) <= 50)
				{
					prov.lootScouted = true;
					percStats += 15;
				}
				if (Random.Range(1, 101) <= 50)
				{
					prov.productionScouted = true;
					percStats += 15;
				}
				if (Random.Range(1, 101) <= 50)
				{
					prov.resourcesScouted = true;
				}
				thisAction.percentage = percStats;
				ProvinceAccess.pa.Expose(thisAction.targetProvince, true);
				TacticalMapManager.tmm.AddNews(3, "Scouting partial success", "The scouting of #A partially succeeded. Approximately #B% of the information about the province has been retrieved by the scouts.", thisAction.targetProvince,
				new string[] { ProvinceAccess.pa.GetName(thisAction.targetProvince), thisAction.percentage.ToString() });
			}
			TacticalMapManager.tmm.AttachSmoke(thisAction.targetProvince);
		}
		else
		{
			// A full success reveals all 9 stats and every section, sets both scouted statuses to
			// 2 and switches on the province's lights.
			MainCharacterManager._mcm.AddExperience(Random.Range(3, 7));
			GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutingResults.scoutedStatus = 2;
			thisAction.scoutingSuccess = 2;
			for (int i = 0; i < 9; i++)
				prov.statsScouted[i] = true;

			prov.resourcesScouted = true;
			prov.productionScouted = true;
			prov.lootScouted = true;
			prov.settlementScouted = true;
			GameDataManager._gm.GetProvince(thisAction.targetProvince).scoutedStatus = 2;
			ProvinceAccess.pa.Expose(thisAction.targetProvince, true);
			TacticalMapManager.tmm.SwitchOnLights(thisAction.targetProvince);
			TacticalMapManager.tmm.AddNews(3, "Scouting successfull!", "The scouting of #A fully succeeded. All the information about the province has been retrieved by the scouts.", thisAction.targetProvince,
			new string[] { ProvinceAccess.pa.GetName(thisAction.targetProvince) });
			TacticalMapManager.tmm.AttachSmoke(thisAction.targetProvince);
		}
	}
}
