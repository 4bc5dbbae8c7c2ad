/*
 * Provides a shared sprite lookup. Each closed SerializableDictionary subclass gives one key type
 * (string, int or an enum) a concrete Serializable type, and Ico holds tables of them as public
 * fields with typed getters. The static _i is claimed by the first Ico reaching Awake, or by
 * AwakeCall once RegisterToManager has subscribed it to AwakenCompletedEvent. Both paths fill
 * factionToName with names for faction numbers 0 to 2.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Each empty subclass fixes the generic arguments, so the dictionary has a concrete type carrying
/// the Serializable attribute.
/// </summary>
[System.Serializable]
public class IconsDictionary: SerializableDictionary<string, Sprite>
{
}

[System.Serializable]
public class IconsIntDictionary: SerializableDictionary<int, Sprite>
{
}

[System.Serializable]
public class SettlementDictionary: SerializableDictionary<SettlementType, Sprite>
{
}

[System.Serializable]
public class ScoutedDictionary: SerializableDictionary<ScoutedStatus, Sprite>
{
}
[System.Serializable]
public class FactionsDictionary: SerializableDictionary<Faction, Sprite>
{
}
[System.Serializable]
public class DiplomacyFactionsDictionary: SerializableDictionary<DiplomacyFaction, Sprite>
{
}
[System.Serializable]
public class RandomEventDictionary: SerializableDictionary<RandomEventType, Sprite>
{
}
[System.Serializable]
public class NaturalResourcesDictionary: SerializableDictionary<NaturalResource, Sprite>
{
}
[System.Serializable]
public class TowerImageDictionary: SerializableDictionary<string, Sprite>
{
}
[System.Serializable]
public class BattleStatsDictionary: SerializableDictionary<BattleStats, Sprite>
{
}
[System.Serializable]
public class HeimerStatsDictionary: SerializableDictionary<HeimerStats, Sprite>
{
}
public class Ico : MonoBehaviour
{
	// Sprite Manager aka "ico"
	public static Ico _i;

	public IconsDictionary newsIcons = new IconsDictionary();
	public IconsDictionary provinceStats = new IconsDictionary();
	public IconsDictionary resources = new IconsDictionary();
	public BattleStatsDictionary battleStats = new BattleStatsDictionary();
	public TowerImageDictionary towerPortraits = new TowerImageDictionary();
	public IconsDictionary variousMainMap = new IconsDictionary();
	public IconsIntDictionary eventsSeriousness = new IconsIntDictionary();
	public FactionsDictionary factions = new FactionsDictionary();
	public FactionsDictionary factionsFlags = new FactionsDictionary();
	public SettlementDictionary settlementIcon = new SettlementDictionary();
	public SettlementDictionary settlementSprites = new SettlementDictionary();
	public ScoutedDictionary scoutedStatus = new ScoutedDictionary();
	public RandomEventDictionary randomEvents = new RandomEventDictionary();
	public NaturalResourcesDictionary naturalResources = new NaturalResourcesDictionary();
	public IconsDictionary actionIcon = new IconsDictionary();
	public IconsDictionary variousPerks = new IconsDictionary();
	public IconsIntDictionary officersRank = new IconsIntDictionary();
	public DiplomacyFactionsDictionary diplomacyLogos = new DiplomacyFactionsDictionary();
	public IconsDictionary towerAbilities = new IconsDictionary();
	public IconsDictionary provinceAssets = new IconsDictionary();
	public HeimerStatsDictionary heimerStats = new HeimerStatsDictionary();
	public Sprite bonusArrow;
	public Sprite malusArrow;

	/// <summary>
	/// Maps faction numbers 0, 1 and 2 to display names; on a given instance it is null until Awake
	/// or AwakeCall fills it.
	/// </summary>
	public Dictionary<int, string> factionToName;

	/// <summary>
	/// AwakeCall runs only through this subscription, so this must be called for the
	/// AwakenCompletedEvent path to take effect.
	/// </summary>
	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	void AwakeCall(AwakenCompletedEvent e)
	{
		// A second Ico has its GameObject destroyed but still runs the rest of this method,
		// building its own factionToName.
		if (_i == null) {
			_i = this;
		} else if (_i != this) {
			Destroy (gameObject);
		}
		
		// A fresh dictionary on each call means the three Adds cannot hit duplicate keys, even
		// after Awake already filled one; the earlier dictionary is replaced.
		factionToName = new Dictionary<int, string>();
		factionToName.Add(0, "Rebels");
		factionToName.Add(1, "Koth");
		factionToName.Add(2, "Krovan");
	}

	void Awake()
	{
		// Only the first instance claims _i and builds factionToName here; later instances are
		// left for AwakeCall to destroy.
		if (_i == null) {
			_i = this;
		
			factionToName = new Dictionary<int, string>();
			factionToName.Add(0, "Rebels");
			factionToName.Add(1, "Koth");
			factionToName.Add(2, "Krovan");
		}
	}

	public Sprite TowerPortrait(string name){
		return towerPortraits [name];
	}

	public Sprite EventSeriousness(int ID){
		// Unlike the other getters, this reads .Value from what the indexer returns.
		return eventsSeriousness[ID].Value;
	}

	/// <summary>
	/// The int overloads cast to the enum without checking that the value names a defined member,
	/// so Faction(5) looks up key (Faction)5.
	/// </summary>
	public Sprite Faction(int ID){
		return factions [(Faction)ID];
	}

	public Sprite Faction(Faction ID){
		return factions [ID];
	}

	public Sprite FactionFlag(int ID){
		return factionsFlags [(Faction)ID];
	}

	public Sprite FactionFlag(Faction ID){
		return factionsFlags [ID];
	}

	public Sprite SettlementType(int ID){
		return settlementIcon[(SettlementType)ID];
	}
    public Sprite SettlementType(SettlementType ID)
    {
        return settlementIcon[ID];
    }
	public Sprite ScoutedStatus(int ID){
		return scoutedStatus [(ScoutedStatus)ID];
	}

	public Sprite ScoutedStatus(ScoutedStatus ID){
		return scoutedStatus [ID];
	}
}
