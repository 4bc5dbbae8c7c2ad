/*
 * Runs random events on the tactical map. Each turn, CheckEventOccurrence keeps a scheduled event
 * turn and, two turns before it, rolls whether an event is due; on the next call DetermineEvent
 * picks an unseen positive or negative template. Global events change empire-wide modifiers once
 * through ApplyGlobalRandomEvent, and CheckGlobalEvents reverses them when their duration runs
 * out. Local events attach province modifiers keyed by the event ID, and CheckLocalEvents either
 * expires them or moves them each turn. The schedule, the happened lists and the active event
 * tables all live in GameDataManager._gm, and every ApplyLocalRandomEvent on a province needs a
 * matching RemoveLocalRandomEvent.
 */
using System.Linq;
using UnityEngine;
using System.Collections.Generic;
using System;

public class RandomEventsManager : MonoBehaviour
{
	/// <summary>
	/// These bound the gap in turns between scheduled event turns. Both ends can be drawn because
	/// GenerateTurnOfNextEvent passes toRandomMax + 1 as the exclusive upper limit.
	/// </summary>
	public int toRandomMin = 4;
	public int toRandomMax = 9;
	/// <summary>
	/// Percent chances are tested with &lt;= against a draw of 0 to 100, so a value of 45 passes on
	/// 46 of the 101 possible draws.
	/// </summary>
	public int chanceOfRandomEvent = 45;
	public int chanceOfPositiveEvent = 50;
	public int randomEventModifier = 0;

	public void Init(){
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e){
	}

	/// <summary>
	/// Draws a gap of toRandomMin to toRandomMax turns and schedules the next event after it. On
	/// turn 10 with a gap of 4, the next event turn is 10 + 1 + 4 = 15.
	/// </summary>
	public void GenerateTurnOfNextEvent(){
		GameDataManager._gm.SetTurnToNext(UnityEngine.Random.Range(toRandomMin, toRandomMax + 1));
		GameDataManager._gm.SetTurnOfNextEvent(GameDataManager._gm.GetCurrentTurn() + 1 + GameDataManager._gm.GetTurnToNext());
	}

	public void CheckEventOccurrence(){
		// A ready flag set by an earlier roll fires the event now and schedules the next one.
		// Reaching the scheduled turn without the flag only reschedules, so a failed roll skips
		// that event turn.
		if(GameDataManager._gm.IsEventReady()){
			GenerateTurnOfNextEvent();
			DetermineEvent();
			GameDataManager._gm.EventReady(false);
		}else if(GameDataManager._gm.GetCurrentTurn() == GameDataManager._gm.GetTurnOfNextEvent()){
			GenerateTurnOfNextEvent();
		}
	
		// This check runs after any rescheduling, so it compares against the new turn. With the
		// next event turn at 15, the roll happens on turn 13, and on success the next call fires
		// the event.
		if(GameDataManager._gm.GetCurrentTurn() == GameDataManager._gm.GetTurnOfNextEvent() - 2){
			// The added value is the one that random_event_chance effects raise and lower through
			// RandomEventModifierRE(value).
			if(UnityEngine.Random.Range(0, 101) <= chanceOfRandomEvent + GameDataManager._gm.RandomEventModifierRE()){ 
				GameDataManager._gm.EventReady(true);
			}
		}
	}

	/// <summary>
	/// Picks positive or negative with a 0 to 100 draw; at chanceOfPositiveEvent 50, 51 of the 101
	/// values are positive. It then takes a template index not yet in that side's happened list,
	/// applies it as global or local, records the index and refreshes the events bar.
	/// </summary>
	public void DetermineEvent(){
		int occurrence = UnityEngine.Random.Range(0, 101);
		int rand       = -1; 
		int total      = 0;

		if(occurrence <= chanceOfPositiveEvent){ //positive event
			total = TacticalMapManager.tmm.positiveRandomEvents.Count();
			
			// Once every template on this side has occurred, the happened list is cleared, so at
			// least one index is unseen and the redraw loop below can end.
			if(GameDataManager._gm.AlreadyOccurredEvents(true).Count() == TacticalMapManager.tmm.positiveRandomEvents.Count()){
				GameDataManager._gm.ClearHappenedEvents(true);
			}

			if(GameDataManager._gm.AlreadyOccurredEvents(true).Count() > 0){
				// Redraws until the index is not in the happened list. These indexes are positions
				// in the template list, not event IDs.
				do{ rand = UnityEngine.Random.Range(0, total); }while(GameDataManager._gm.AlreadyHappened(rand, true));

				if(TacticalMapManager.tmm.positiveRandomEvents[rand].global){
					ApplyGlobalRandomEvent(TacticalMapManager.tmm.positiveRandomEvents[rand]);
				}else{
					InitLocalRandomEvent(TacticalMapManager.tmm.positiveRandomEvents[rand]);
				}

				GameDataManager._gm.AddHappenedEvent(rand, true);
				TacticalGUIManager.tgm.eventsBar.UpdateEvents();
			}else{
				// Nothing has happened yet on this side, so any index is accepted without
				// checking.
				rand = UnityEngine.Random.Range(0, total);

				if(TacticalMapManager.tmm.positiveRandomEvents[rand].global){
					ApplyGlobalRandomEvent(TacticalMapManager.tmm.positiveRandomEvents[rand]);
				}else{
					InitLocalRandomEvent(TacticalMapManager.tmm.positiveRandomEvents[rand]);
				}

				GameDataManager._gm.AddHappenedEvent(rand, true);
				TacticalGUIManager.tgm.eventsBar.UpdateEvents();
			}
		}else{ //negative event
			total = TacticalMapManager.tmm.negativeRandomEvents.Count();
			
			// Same reset, draw and record as the positive branch, using the negative templates and
			// the negative happened list.
			if(GameDataManager._gm.AlreadyOccurredEvents(false).Count() == TacticalMapManager.tmm.negativeRandomEvents.Count()){
				GameDataManager._gm.ClearHappenedEvents(false);
			}

			if(GameDataManager._gm.AlreadyOccurredEvents(false).Count() > 0){
				do{ rand = UnityEngine.Random.Range(0, total); }while(GameDataManager._gm.AlreadyHappened(rand, false));

				if(TacticalMapManager.tmm.negativeRandomEvents[rand].global){
					ApplyGlobalRandomEvent(TacticalMapManager.tmm.negativeRandomEvents[rand]);
				}else{
					InitLocalRandomEvent(TacticalMapManager.tmm.negativeRandomEvents[rand]);
				}

				GameDataManager._gm.AddHappenedEvent(rand, false);
				TacticalGUIManager.tgm.eventsBar.UpdateEvents();
			}else{
				rand = UnityEngine.Random.Range(0, total);

				if(TacticalMapManager.tmm.negativeRandomEvents[rand].global){
					ApplyGlobalRandomEvent(TacticalMapManager.tmm.negativeRandomEvents[rand]);
				}else{
					InitLocalRandomEvent(TacticalMapManager.tmm.negativeRandomEvents[rand]);
				}

				GameDataManager._gm.AddHappenedEvent(rand, false);
				TacticalGUIManager.tgm.eventsBar.UpdateEvents();
			}
		}
	}

	/// <summary>
	/// Puts the active global events (Events(true)) and then the active local ones (Events(false))
	/// into a new list. Changing the list leaves the tables as they were, but the event objects in
	/// it are the stored ones.
	/// </summary>
	public List<RandomEvent> AllRandomEvents(){
		List<RandomEvent> allEvents = new List<RandomEvent>();
		allEvents.AddRange(new List<RandomEvent>(GameDataManager._gm.Events(true).Values));
		allEvents.AddRange(new List<RandomEvent>(GameDataManager._gm.Events(false).Values));
		
		return allEvents;
	}

	/// <summary>
	/// Fires a local event from a template. The clone gets its own ID and province list,
	/// expansionMethod decides the target provinces, each target gets the effects, and the clone is
	/// stored as a local event with a news entry and a panel.
	/// </summary>
	public void InitLocalRandomEvent(RandomEvent ev){		
		RandomEvent rev = new RandomEvent();
		rev.Clone(ev);

		rev.provincesAffected = new List<int>();

		List<int> placesWithSpecialReq = new List<int>();

		switch(rev.expansionMethod){
		    case 0:{ //random from list
				// With a special code, the candidates are the player's provinces matching it, and
				// the affected count is capped by them: 3 requested with 2 matching provinces
				// gives 2.
				if(rev.special != -1){
					placesWithSpecialReq.AddRange(GetPlayerProvincesWith(rev.special));
					int numOfProvincesWithSpecial = placesWithSpecialReq.Count();
					int minimum = Mathf.Min(numOfProvincesWithSpecial, rev.numberOfProvincesAffected);
					rev.effectiveAffectedProvinces = minimum;
				}else{
					int minimum = Mathf.Min(GameDataManager._gm.PlayerProvinces().Count(), rev.numberOfProvincesAffected);
					rev.effectiveAffectedProvinces = minimum;
				}

				// A count of zero, as when no province matches the code, affects nothing, but the
				// event is still stored below.
				if(rev.effectiveAffectedProvinces > 0){
					for(int j = 0; j < rev.effectiveAffectedProvinces; j++){
						int province = -1;

						// Redraws until the province is new and valid. With a special code, each
						// pick is removed from placesWithSpecialReq below, so the pool shrinks and
						// draws do not repeat; plain player draws rely on the Contains check
						// instead.
						do{
							if(rev.special == -1){
								province = GetRandomPlayerProvince();
							}else{
								province = GetRandomProvinceFromSpecials(placesWithSpecialReq);
							}
						}while(rev.provincesAffected.Contains(province) || province == -1);

						// currentProvince is set only when a single province is hit. With several,
						// case 0 expiry in CheckLocalEvents walks provincesAffected instead.
						if(rev.effectiveAffectedProvinces == 1){
							rev.currentProvince = province;
						}

						ApplyLocalRandomEvent(rev, province);
						rev.provincesAffected.Add(province);

						placesWithSpecialReq.Remove(province);
					}
				}
				break;
			}

			case 1:{ //spreads
				// A spreading event starts in one province. Its count is capped by the player's
				// province count.
				rev.numberOfProvincesAffected = Mathf.Min(ev.numberOfProvincesAffected, GameDataManager._gm.PlayerProvinces().Count());
				rev.effectiveAffectedProvinces = rev.numberOfProvincesAffected;

				if(rev.special == -1){
					rev.currentProvince = GetRandomPlayerProvince();
				}else{
					// GetRandomSpecialProvince returns -1 when no player province matches the
					// code.
					rev.currentProvince = GetRandomSpecialProvince(rev.special);
				}

				ApplyLocalRandomEvent(rev, rev.currentProvince);
				rev.provincesAffected.Add(rev.currentProvince);
				break;
			}

			case 2:{ //stays put
				// The effectiveAffectedProvinces value set here is the number of draws
				// CheckLocalEvents case 2 may try each turn to find a new province.
				rev.numberOfProvincesAffected = Mathf.Min(ev.numberOfProvincesAffected, GameDataManager._gm.PlayerProvinces().Count());
				rev.effectiveAffectedProvinces = rev.numberOfProvincesAffected;

				if(rev.special == -1){
					rev.currentProvince = GetRandomPlayerProvince();
				}else{
					rev.currentProvince = GetRandomSpecialProvince(rev.special);
				}

				ApplyLocalRandomEvent(rev, rev.currentProvince);
				rev.provincesAffected.Add(rev.currentProvince);
				break;
			}
		}

		// Stored in the local table, which CheckLocalEvents walks each turn.
		GameDataManager._gm.AddEvent(rev, false);
		TacticalMapManager.tmm.AddNews(5, rev.name, new string[] {}, "#A has suddenly happened", rev.global, rev.currentProvince, rev, rev.name);	
		TacticalGUIManager.tgm.randomEventGUI.OpenPanel(rev);
	}

	/// <summary>
	/// Applies a global template's effects once and stores a clone with its own ID.
	/// RemoveGlobalRandomEvent later reverses the stored clone's effects, which hold the same
	/// entries as the template's.
	/// </summary>
	public void ApplyGlobalRandomEvent(RandomEvent rev){
		RandomEvent r = new RandomEvent();
		r.Clone(rev);
		foreach(EffectModifier item in rev.effects){
			switch(item.effectName){
			    case "governors_loyalty":{
					GameDataManager._gm.GovernorsLoyaltyModifierRE(item.effectValue);
					break;
				}

				case "random_event_chance":{
					// The chance bonus lasts as many turns as the gap GenerateTurnOfNextEvent drew
					// just before DetermineEvent ran, replacing the template's duration.
					r.duration = GameDataManager._gm.GetTurnToNext();
                    GameDataManager._gm.RandomEventModifierRE(item.effectValue);
					break;
				}
				
				case "research_global":{
					// Adds a percentage of stored research, truncated to an int: a storage of 250
					// and a value of 20 give (250 / 100) * 20 = 50 points, and an empty storage
					// gives nothing.
					TechnologyManager.techCtrl.AddResearchPoints(
						(int)((TechnologyManager.techCtrl.ResearchPointsStorage() / 100f) * item.effectValue)
					);
					break;
				}
				case "luck":
					GameDataManager._gm.LuckModifierRE(item.effectValue);
					break;

				case "leadership":
					GameDataManager._gm.LeadershipModifierRE(item.effectValue);
					break;

				case "empathy":
					GameDataManager._gm.EmpathyModifierRE(item.effectValue);
					break;

				case "selfControl":
					GameDataManager._gm.SelfControlModifierRE(item.effectValue);
					break;

				case "management":
					GameDataManager._gm.ManagementModifierRE(item.effectValue);
					break;

				// gold_once and research_global are one-time grants with no case in
				// RemoveGlobalRandomEvent, so they are not taken back.
				case "gold_once":
					GameDataManager._gm.Gold(item.effectValue);
					break;
				
			    default:
				    break;
		    }
		}

		// The clone, not the template, goes into the global table, so the duration countdown in
		// CheckGlobalEvents does not change the template.
		GameDataManager._gm.AddEvent(r, true);
		TacticalMapManager.tmm.AddNews(5, rev.name, new string[] {}, "#A happened", rev.global, rev.currentProvince, rev, rev.name);
		TacticalGUIManager.tgm.randomEventGUI.OpenPanel(r);
	}

	/// <summary>
	/// Undoes each lasting effect by applying its value negated. gold_once and research_global are
	/// left as they were.
	/// </summary>
	public void RemoveGlobalRandomEvent(RandomEvent rev){
		foreach(EffectModifier item in rev.effects){
			switch(item.effectName){
			    case "governors_loyalty":{
					GameDataManager._gm.GovernorsLoyaltyModifierRE(-item.effectValue);
					break;
				}

				case "random_event_chance":{
					GameDataManager._gm.RandomEventModifierRE(-item.effectValue);
					break;
				}

				case "luck":
					GameDataManager._gm.LuckModifierRE(-item.effectValue);
					break;

				case "leadership":
					GameDataManager._gm.LeadershipModifierRE(-item.effectValue);
					break;

				case "empathy":
					GameDataManager._gm.EmpathyModifierRE(-item.effectValue);
					break;

				case "selfControl":
					GameDataManager._gm.SelfControlModifierRE(-item.effectValue);
					break;

				case "management":
					GameDataManager._gm.ManagementModifierRE(-item.effectValue);
					break;
				
			    default:
				    break;
		    }
		}

		// After the decrement in CheckGlobalEvents, a timed event ends at 0 and gets the news. A
		// one-time event with duration -1 ends at -2 and gets none.
		if(rev.duration >= -1)
			TacticalMapManager.tmm.AddNews(5, "#A is over", new string[] {rev.name}, "#A is over", rev.name);
	}

	/// <summary>
	/// Counts each global event down by one turn. Any that reach 0 or less are reversed and
	/// collected, then deleted by ID after the loop, so the table being enumerated is not modified
	/// during the loop.
	/// </summary>
	public void CheckGlobalEvents(){
		List<RandomEvent> toRemove = new List<RandomEvent>();
		int provID = 0;
		foreach(RandomEvent rev in GameDataManager._gm.Events(true).Values){
			rev.duration--;
			
			// A one-time event (duration -1) becomes -2 on its first check and is removed then.
			if(rev.duration <= 0){
				RemoveGlobalRandomEvent(rev);
				toRemove.Add(rev);
			}
			provID++;
		}

		foreach(RandomEvent rev in toRemove){
			GameDataManager._gm.RemoveEvent(rev.ID, true);
		}

		TacticalGUIManager.tgm.eventsBar.UpdateEvents();
	}

	/// <summary>
	/// Counts each local event down by one turn. Expired events have their effects removed and are
	/// deleted after the loop. Live events either spread to a neighbor (1), jump to another
	/// unaffected province (2) or stay where they were placed (0).
	/// </summary>
	public void CheckLocalEvents(){
		List<RandomEvent> toRemove = new List<RandomEvent>();
		int provID = 0;
		foreach(RandomEvent rev in GameDataManager._gm.Events(false).Values){
			rev.duration--;
			if(rev.duration <= 0){
				switch(rev.expansionMethod){
				    case 0:{
						// Case 0 events sit in every province they hit, so each one is cleared.
						// Cases 1 and 2 remain only in currentProvince, because each move removes
						// them from the previous province.
						foreach(int item in rev.provincesAffected){
							RemoveLocalRandomEvent(rev, item);
						}
						break;
					}

				    case 1:{
						RemoveLocalRandomEvent(rev, rev.currentProvince);
						break;
					}

					case 2:{
						RemoveLocalRandomEvent(rev, rev.currentProvince);
						break;
					}
				}

				toRemove.Add(rev);
			}else{
				switch(rev.expansionMethod){
				    case 0:{ //random from list
						break;
					}

					case 1:{ //spreads
						// Makes at most as many neighbor draws as the province has neighbors,
						// stopping at the first one not yet affected. With 3 neighbors all
						// affected, three draws are made and the last one goes to the check below.
						int availableNeighbors = ProvinceAccess.pa.GetNeighbors(rev.currentProvince).Count();
						do{
							provID = GetRandomNeighbor(rev.currentProvince);
							availableNeighbors--;
						}while(rev.provincesAffected.Contains(provID) && availableNeighbors > 0);

						// When no unaffected player neighbor was drawn, a random unaffected player
						// province is picked instead; when there is none, the event stays where it is.
						if(rev.provincesAffected.Contains(provID) || !GameDataManager._gm.IsPlayerProvince(provID)){
							// The fallback pool is all player provinces, or those matching the
							// special code, minus every province already hit.
							List<int> unaffected = rev.special == -1 ? new List<int>(GameDataManager._gm.PlayerProvinces()) : GetPlayerProvincesWith(rev.special);
							unaffected.RemoveAll(p => rev.provincesAffected.Contains(p));
							if(unaffected.Count == 0){
								break;
							}
							provID = GetRandomProvinceFromSpecials(unaffected);
						}

						// The event leaves its current province before entering the new one.
						// Because provincesAffected keeps growing, a spreading event does not
						// return to an earlier province.
						RemoveLocalRandomEvent(rev, rev.currentProvince);
						if(rev.currentProvince != provID){
							rev.currentProvince = provID;
						
							ApplyLocalRandomEvent(rev, rev.currentProvince);
							rev.provincesAffected.Add(provID);

							TacticalMapManager.tmm.AddNews(5, "#A has moved", new string[] {rev.name}, "#A has moved to the province of #B", rev.global, rev.currentProvince, rev, rev.name, ProvinceAccess.pa.GetName(rev.currentProvince));
						}
						break;
					}

					case 2:{ //stays put
						// Tries up to effectiveAffectedProvinces draws for a province that is not
						// yet affected and is not -1. Running out sets provinceFound to false and
						// ends the event. With a budget of 2 and both draws landing on affected
						// provinces, the event is removed this turn.
						int counter = rev.effectiveAffectedProvinces;
						bool provinceFound = false;
						do{
							if(counter > 0){
								if(rev.special == -1){
									provID = GetRandomPlayerProvince();
									provinceFound = true;
								}else{
									provID = GetRandomSpecialProvince(rev.special);
									provinceFound = true;
								}
								counter--;
							}else{
								provinceFound = false;
								break;
							}
						}while(rev.provincesAffected.Contains(provID) || provID == -1);

						if(!provinceFound){
							RemoveLocalRandomEvent(rev, rev.currentProvince);
							toRemove.Add(rev);
							continue;
						}else{
							// Moves the event: its effects leave the old province and are applied
							// to the new one, and the move is announced.
							RemoveLocalRandomEvent(rev, rev.currentProvince);
							rev.currentProvince = provID;
							
							ApplyLocalRandomEvent(rev, rev.currentProvince);
							rev.provincesAffected.Add(provID);

							TacticalMapManager.tmm.AddNews(5, "#A has moved", new string[] {rev.name}, "#A has moved to the province of #B", rev.global, rev.currentProvince, rev, rev.name, ProvinceAccess.pa.GetName(rev.currentProvince));
						}
						break;
					}
				}
			}
		}


		// Deleted by ID after the loop, for the same reason as in CheckGlobalEvents.
		foreach(RandomEvent rev in toRemove){
			GameDataManager._gm.RemoveEvent(rev.ID, false);
		}

		TacticalGUIManager.tgm.eventsBar.UpdateEvents();
	}

	/// <summary>
	/// Marks the province with the event ID and adds the effects. Modifier entries are keyed by
	/// rev.ID and by the numeric kind passed first, and RemoveLocalRandomEvent must pass the same
	/// pair to find them.
	/// </summary>
	public void ApplyLocalRandomEvent(RandomEvent rev, int province){
		GameDataManager._gm.GetProvince(province).activeRandomEvents.Add
		(
			rev.ID
		);

		foreach(EffectModifier item in rev.effects){
			switch(item.effectName){
			    case "food":
				    GameDataManager._gm.GetProvince(province).AddModifier(province, 11, 
				        1, rev.ID, item.effectValue, 
				        rev.name, 1
					);
					break;
				// population, happiness_permanent and destruction change the province directly
				// instead of adding a modifier. happiness_permanent and destruction have no case
				// in RemoveLocalRandomEvent, so they stay after the event ends.
				case "population":
					ProvinceAccess.pa.AddToPopulation(province, item.effectValue);
				break;
				case "happiness":
					GameDataManager._gm.GetProvince(province).AddModifier(province, 9, 
				        1, rev.ID, item.effectValue, 
				        rev.name, 1
					);
				break;
				
				case "happiness_permanent":
					ProvinceAccess.pa.AddToHappiness(province, item.effectValue);
				break;
				case "gold":
				    GameDataManager._gm.GetProvince(province).AddModifier(province, 0, 
				        1, rev.ID, item.effectValue, 
				        rev.name, 1
					);
					break;
				case "authority":
					GameDataManager._gm.GetProvince(province).AddModifier(province, 7, 
				        1, rev.ID, item.effectValue, 
				        rev.name, 1
					);
					break;
				case "rebellious_activity":
					GameDataManager._gm.GetProvince(province).AddModifier(province, 8, 
				        1, rev.ID, item.effectValue, 
				        rev.name, 1
					);
					break;
				case "destruction":
					ProvinceAccess.pa.DestroyRandomAssets(province, 3);
					break;
				default:
				break;
		    }
		}

		// Circus! also places a marker prefab under the province's event position. Unity names the
		// instance Circus(Clone), which is the name RemoveLocalRandomEvent looks for.
		switch(rev.name){
			case "Circus!":{
				UnityEngine.Object.Instantiate
				(	
					UnityEngine.Resources.Load<GameObject>("TacticalMap/MapManager/RandomEvents/Circus"), 
					TacticalMapManager.tmm.provincesEventsPositions[province].transform.position, 
					Quaternion.identity
				).transform.parent = TacticalMapManager.tmm.provincesEventsPositions[province].transform;
				break;
			}

			default:
				break;
		}
	}

	/// <summary>
	/// Reverses ApplyLocalRandomEvent for one province, using the event ID and modifier kind, then
	/// posts an is-over news item for that province. Case 0 expiry therefore posts one item per
	/// affected province.
	/// </summary>
	public void RemoveLocalRandomEvent(RandomEvent rev, int province){
		GameDataManager._gm.GetProvince(province).activeRandomEvents.Remove
		(
			rev.ID
		);

		foreach(EffectModifier item in rev.effects){
			switch(item.effectName){
			    case "food":
				    GameDataManager._gm.GetProvince(province).RemoveModifier(11, 
				        1, rev.ID
					);
					break;
				
				case "population":
					GameDataManager._gm.GetProvince(province).RemoveModifier(10, 
				        1, rev.ID
					);
				break;

				case "happiness":
					GameDataManager._gm.GetProvince(province).RemoveModifier(9, 
				        1, rev.ID
					);
				break;

				case "gold":
				    GameDataManager._gm.GetProvince(province).RemoveModifier(0, 
				        1, rev.ID
					);
					break;
				case "authority":
					GameDataManager._gm.GetProvince(province).RemoveModifier(7, 
				        1, rev.ID
					);
					break;
				case "rebellious_activity":
					GameDataManager._gm.GetProvince(province).RemoveModifier(8, 
				        1, rev.ID
					);
					break;

				default:
				break;
		    }
		}

		switch(rev.name){
			case "Circus!":{
				// GetComponentsInChildren also returns the parent's own Transform, so the name
				// check keeps only the circus instances.
				foreach(Transform item in TacticalMapManager.tmm.provincesEventsPositions[province].GetComponentsInChildren<Transform>()){
					if(item.name == "Circus(Clone)")
						UnityEngine.Object.Destroy(item.gameObject);
				}
				break;
			}

			default:
			break;
		}

		TacticalMapManager.tmm.AddNews(5, "#A is over", new string[] {rev.name}, "#A is now over in the province of #B", rev.name, ProvinceAccess.pa.GetName(province));
	}

	/// <summary>
	/// Uniform pick over the player's provinces. It expects at least one.
	/// </summary>
	public int GetRandomPlayerProvince(){
		return GameDataManager._gm.PlayerProvinces()[UnityEngine.Random.Range(0, GameDataManager._gm.PlayerProvinces().Count)];
	}

	/// <summary>
	/// Only the two codes handled below add provinces. Any other code yields an empty list, which
	/// makes the affected count 0 in InitLocalRandomEvent case 0.
	/// </summary>
	public List<int> GetPlayerProvincesWith(int special){
		List<int> playerPlacesWithSpecial = new List<int>();
		foreach(int i in GameDataManager._gm.PlayerProvinces()){
			switch(special){
			    case 4: //in a Shore
				    if(GameDataManager._gm.GetProvince(i).hasWaterBodies){
						playerPlacesWithSpecial.Add(i);
					}
					break;
				
				case 6: //Military Province
					if(ProvinceAccess.pa.GetSettlementClass(i).category == "Military"){
						playerPlacesWithSpecial.Add(i);
					}
				break;
			}
		}

		return playerPlacesWithSpecial;
	}

	/// <summary>
	/// Uniform pick from the given list, also used for the unaffected fallback list in
	/// CheckLocalEvents. It expects a non-empty list.
	/// </summary>
	public int GetRandomProvinceFromSpecials(List<int> list){
		int province = -1;

		int totalAvailablePlaces = list.Count();

		province = list[UnityEngine.Random.Range(0, totalAvailablePlaces)];

		return province;
	}

	/// <summary>
	/// Any code other than the two handled returns -1, which the case 2 loop in CheckLocalEvents
	/// rejects as no province.
	/// </summary>
	public int GetRandomSpecialProvince(int special){
		int playerTotalProvinces = GameDataManager._gm.PlayerProvinces().Count();
		switch(special){
		    case 4:{ //Random Coastal Province
				int province = -1;
				// Tries as many random draws as the player has provinces, then picks from all
				// qualifying provinces; returns -1 only if none qualify.
				while(playerTotalProvinces > 0){
					province = GameDataManager._gm.PlayerProvinces()[UnityEngine.Random.Range(0, GameDataManager._gm.PlayerProvinces().Count())];
					if(GameDataManager._gm.GetProvince(province).hasWaterBodies){
						return province;
					}else{
						playerTotalProvinces--;
					}
				}
				
				List<int> withSpecial = GetPlayerProvincesWith(special);
				if(withSpecial.Count > 0){
					return GetRandomProvinceFromSpecials(withSpecial);
				}
				return -1;
			}

			case 6:{	//Military Zone
				int province = -1;
				while(playerTotalProvinces > 0){
					province = GameDataManager._gm.PlayerProvinces()[UnityEngine.Random.Range(0, GameDataManager._gm.PlayerProvinces().Count())];
					if(ProvinceAccess.pa.GetSettlementClass(province).category == "Military"){
						return province;
					}else{
						playerTotalProvinces--;
					}
				}
				
				List<int> withSpecial = GetPlayerProvincesWith(special);
				if(withSpecial.Count > 0){
					return GetRandomProvinceFromSpecials(withSpecial);
				}
				return -1;
			}

			default:
			return -1;
		}	
	}

	/// <summary>
	/// Draws neighbors until a player province comes up, for at most the neighbor count + 1 draws,
	/// so 3 neighbors allow 4. If none is a player province, the last draw is returned, and
	/// CheckLocalEvents then replaces it from its fallback pool. It expects at least one neighbor.
	/// </summary>
	public int GetRandomNeighbor(int province){
		int neighbor = -1;
		int neededRetries = GameDataManager._gm.GetProvince(province).neighbors.Count();
		do{
			neighbor = ProvinceAccess.pa.GetNeighbors(province)[UnityEngine.Random.Range(0, ProvinceAccess.pa.GetNeighbors(province).Count())];
			neededRetries--;
		}while(!GameDataManager._gm.IsPlayerProvince(neighbor) && neededRetries > -1);
		
		return neighbor;
	}
}
