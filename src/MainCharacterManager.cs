/*
 * Reads and changes the main character's stats, which are held in GameDataManager's Heimer data.
 * The getters clamp base plus modifier to 0–100, and the Add methods clamp the stored base and
 * then refresh the matching bonuses. The prefixed method pairs read a field with no argument and
 * write it with one int. CheckOnStat rolls against the modified stats. _mcm is only set once
 * RegisterToManager has run and AwakenCompletedEvent has been triggered.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainCharacterManager : MonoBehaviour
{
	/// <summary>
	/// Stays null until AwakeCall runs, so any use before the awaken event fails.
	/// </summary>
	public static MainCharacterManager _mcm;

	private void Awake()
	{
	}

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	/// <summary>
	/// The first manager to receive the event becomes _mcm, and any other instance destroys its own
	/// GameObject. The listener is a once-listener, so this runs a single time per registration.
	/// </summary>
	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (_mcm == null)
		{
			_mcm = this;
		}
		else if (_mcm != this)
		{
			Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Only the returned sum is clamped and the stored values stay as they are. For example,
	/// empathy 90 with empathyMod 20 returns 100, and base 10 with mod -15 returns 0.
	/// </summary>
	public int GetEmpathy()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().empathy + GameDataManager._gm.Heimer().empathyMod, 0, 100);
	}

	/// <summary>
	/// The stored base is clamped, not the modified total: 95 + 10 stores 100, and 5 - 10 stores 0.
	/// The bonus refresh runs after the new base is stored.
	/// </summary>
	public void AddToEmpathy(int mod)
	{
		GameDataManager._gm.Heimer().empathy = Mathf.Clamp(GameDataManager._gm.Heimer().empathy + mod, 0, 100);
		GameDataManager._gm.Heimer().RefreshEmpathyBonuses();
	}

	public int GetLeadership()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().leadership + GameDataManager._gm.Heimer().leadershipMod, 0, 100);
	}

	public void AddToLeadership(int mod)
	{
		GameDataManager._gm.Heimer().leadership = Mathf.Clamp(GameDataManager._gm.Heimer().leadership + mod, 0, 100);
		GameDataManager._gm.Heimer().RefreshLeadershipBonuses();
	}

	public int GetTactics()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().tactics + GameDataManager._gm.Heimer().tacticsMod, 0, 100);
	}

	public void AddToTactics(int mod)
	{
		GameDataManager._gm.Heimer().tactics = Mathf.Clamp(GameDataManager._gm.Heimer().tactics + mod, 0, 100);
		GameDataManager._gm.Heimer().RefreshTacticsBonuses();
	}

	public int GetManagement()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().management + GameDataManager._gm.Heimer().managementMod, 0, 100);
	}

	public void AddToManagement(int mod)
	{
		GameDataManager._gm.Heimer().management = Mathf.Clamp(GameDataManager._gm.Heimer().management + mod, 0, 100);
		GameDataManager._gm.Heimer().RefreshManagementBonuses();
	}

	/// <summary>
	/// Luck's modifier comes from GameDataManager.LuckModifierRE, not from a field on the Heimer
	/// data.
	/// </summary>
	public int GetLuck()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().luck + GameDataManager._gm.LuckModifierRE(), 0, 100);
	}

	/// <summary>
	/// Unlike the other four Add methods, this one refreshes no bonuses.
	/// </summary>
	public void AddToLuck(int mod)
	{
		GameDataManager._gm.Heimer().luck = Mathf.Clamp(GameDataManager._gm.Heimer().luck + mod, 0, 100);
	}

	/// <summary>
	/// The setters from here on store the value as given, without clamping and without a refresh.
	/// </summary>
	public int LdMaxOfficers()
	{
		return GameDataManager._gm.Heimer().maxOfficers;
	}

	public void LdMaxOfficers(int value)
	{
		GameDataManager._gm.Heimer().maxOfficers = value;
	}

	public int LdKnightsNumber()
	{
		return GameDataManager._gm.Heimer().knightsNumber;
	}

	public void LdKnightsNumber(int value)
	{
		GameDataManager._gm.Heimer().knightsNumber = value;
	}

	public int LdAuthorityMod()
	{
		return GameDataManager._gm.Heimer().authorityMod;
	}

	public void LdAuthorityMod(int value)
	{
		GameDataManager._gm.Heimer().authorityMod = value;
	}

	public int LdShoutingMod()
	{
		return GameDataManager._gm.Heimer().shoutingMod;
	}

	public void LdShoutingMod(int value)
	{
		GameDataManager._gm.Heimer().shoutingMod = value;
	}

	public int LdLoyaltyMod()
	{
		return GameDataManager._gm.Heimer().loyaltyModLeadership;
	}

	public void LdLoyaltyMod(int value)
	{
		GameDataManager._gm.Heimer().loyaltyModLeadership = value;
	}

	public int TcKnightsDamage()
	{
		return GameDataManager._gm.Heimer().knightsDamageMod;
	}

	public void TcKnightsDamage(int value)
	{
		GameDataManager._gm.Heimer().knightsDamageMod = value;
	}

	public int TcThrowEverything()
	{
		return GameDataManager._gm.Heimer().throwEverythingMod;
	}

	public void TcThrowEverything(int value)
	{
		GameDataManager._gm.Heimer().throwEverythingMod = value;
	}

	public int TcDamageMod()
	{
		return GameDataManager._gm.Heimer().damageMod;
	}

	public void TcDamageMod(int value)
	{
		GameDataManager._gm.Heimer().damageMod = value;
	}

	public int TcMilitaryMod()
	{
		return GameDataManager._gm.Heimer().militaryMod;
	}

	public void TcMilitaryMod(int value)
	{
		GameDataManager._gm.Heimer().militaryMod = value;
	}

	public int EmLoyaltyMod()
	{
		return GameDataManager._gm.Heimer().loyaltyModEmpathy;
	}

	public void EmLoyaltyMod(int value)
	{
		GameDataManager._gm.Heimer().loyaltyModEmpathy = value;
	}

	public int EmRebellionMod()
	{
		return GameDataManager._gm.Heimer().rebellionMod;
	}

	/// <summary>
	/// This setter and the getter EmRebellionMod both use rebellionMod.
	/// </summary>
	public void EmRebellionsMod(int value)
	{
		GameDataManager._gm.Heimer().rebellionMod = value;
	}

	public int MnDoubleShiftsDuration()
	{
		return GameDataManager._gm.Heimer().doubleShiftsDurationMod;
	}

	public void MnDoubleShiftsDuration(int value)
	{
		GameDataManager._gm.Heimer().doubleShiftsDurationMod = value;
	}

	public int MnDoubleShiftsProduction()
	{
		return GameDataManager._gm.Heimer().doubleShiftsProductionMod;
	}

	public void MnDoubleShiftsProduction(int value)
	{
		GameDataManager._gm.Heimer().doubleShiftsProductionMod = value;
	}

	public int MnPocketMoneyMod()
	{
		return GameDataManager._gm.Heimer().pocketMoneyMod;
	}

	public void MnPocketMoneyMod(int value)
	{
		GameDataManager._gm.Heimer().pocketMoneyMod = value;
	}

	public int MnHQProduction()
	{
		return GameDataManager._gm.Heimer().HQProduction;
	}

	public void MnHQProduction(int value)
	{
		GameDataManager._gm.Heimer().HQProduction = value;
	}

	public int MnHQFood()
	{
		return GameDataManager._gm.Heimer().HQFood;
	}

	public void MnHQFood(int value)
	{
		GameDataManager._gm.Heimer().HQFood = value;
	}

	/// <summary>
	/// These flags come straight from the Heimer data. HasLoot reads hasLootingTheCorpses and
	/// HasThrowThem reads hasThrowEverything.
	/// </summary>
	public bool HasDoubleShifts()
	{
		return GameDataManager._gm.Heimer().hasDoubleShifts;
	}

	public bool HasShouting()
	{
		return GameDataManager._gm.Heimer().hasShouting;
	}

	public bool HasPocketMoney()
	{
		return GameDataManager._gm.Heimer().hasPocketMoney;
	}

	public bool HasLoot()
	{
		return GameDataManager._gm.Heimer().hasLootingTheCorpses;
	}

	public bool HasThrowThem()
	{
		return GameDataManager._gm.Heimer().hasThrowEverything;
	}

	public bool HasCallTheCharge()
	{
		return GameDataManager._gm.Heimer().hasCallTheCharge;
	}

	/// <summary>
	/// Holding left Shift and pressing right Shift reruns every bonus refresh. This includes
	/// RefreshMaxOfficers, which none of the Add methods call.
	/// </summary>
	private void Update()
	{
		if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.RightShift))
		{
			GameDataManager._gm.Heimer().RefreshLeadershipBonuses();
			GameDataManager._gm.Heimer().RefreshEmpathyBonuses();
			GameDataManager._gm.Heimer().RefreshMaxOfficers();
			GameDataManager._gm.Heimer().RefreshManagementBonuses();
			GameDataManager._gm.Heimer().RefreshTacticsBonuses();
		}
	}

	/// <summary>
	/// The relation is clamped after the change, so 98 + 5 stores 100.
	/// </summary>
	public void ModifyRelationsFolks(int mod)
	{
		GameDataManager._gm.Heimer().relationsWithFolks = Mathf.Clamp(GameDataManager._gm.Heimer().relationsWithFolks + mod, 0, 100);
	}

	public void ModifyRelationsArmy(int mod)
	{
		GameDataManager._gm.Heimer().relationsWithArmy = Mathf.Clamp(GameDataManager._gm.Heimer().relationsWithArmy + mod, 0, 100);
	}

	public void ModifyRelationsChurch(int mod)
	{
		GameDataManager._gm.Heimer().relationsWithChurch = Mathf.Clamp(GameDataManager._gm.Heimer().relationsWithChurch + mod, 0, 100);
	}

	public void ModifyRelationsCrown(int mod)
	{
		GameDataManager._gm.Heimer().relationsWithCrown = Mathf.Clamp(GameDataManager._gm.Heimer().relationsWithCrown + mod, 0, 100);
	}

	public void ModifyRelationsKrovan(int mod)
	{
		GameDataManager._gm.Heimer().relationsWithKrovan = Mathf.Clamp(GameDataManager._gm.Heimer().relationsWithKrovan + mod, 0, 100);
	}

	public void AddExperience(int exp)
	{
		// Heimer.AddExperience is given the rank plus the gain: rank 3 and exp 50 passes 53.
		GameDataManager._gm.Heimer().AddExperience(GameDataManager._gm.Heimer().rank + exp);
	}

	public bool CheckOnStat(string stat)
	{
		// With ints, Random.Range excludes its maximum, so the roll is 0 to 100: 101 values.
		int roll = Random.Range(0, 101);
		// A check passes when the roll minus luck is below the stat. For example, a roll of 70
		// with luck 20 against empathy 55 gives 50 < 55, which passes. A stat of 0 with luck 0 can
		// never pass. Names other than these four lowercase strings return false.
		switch (stat)
		{
		case "empathy":
			if (roll - GetLuck() < GetEmpathy())
			{
				return true;
			}
			break;
		case "leadership":
			if (roll - GetLuck() < GetLeadership())
			{
				return true;
			}
			break;
		case "tactics":
			if (roll - GetLuck() < GetTactics())
			{
				return true;
			}
			break;
		case "management":
			if (roll - GetLuck() < GetManagement())
			{
				return true;
			}
			break;
		}
		return false;
	}
}
