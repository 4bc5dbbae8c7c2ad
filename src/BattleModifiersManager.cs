/*
 * Holds the battle-wide modifiers that other code reads: a per-map BattleModifier chosen by class,
 * plus totals gathered from the board, the main character and the game data. After
 * RegisterToManager and Init subscribe their handlers, AwakeCall makes the first instance the
 * static _bmm, and InitCall resets the wave modifiers, rebuilds the dictionary and triggers the
 * XML load. InitModifier then copies one BattleModifier into the live fields.
 * UpdateBattleModifiers recomputes the bonus totals, turning most percent values into fractions.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleModifiersManager : MonoBehaviour
{
	/// <summary>
	/// Static instance set by AwakeCall; any later instance destroys its own GameObject.
	/// </summary>
	public static BattleModifiersManager _bmm;
	
	public bool isInitialized;
	
	public int chosenMap = -1;
	
	/// <summary>
	/// Keyed by modifier class; InitModifier indexes it directly, so a missing key throws
	/// KeyNotFoundException.
	/// </summary>
	public Dictionary<int, BattleModifier> battleModifiers;
	public bool hasSnow;
	public string description = "";
	
	public int modifierClass;
	public float goldModifier;
	public int woodBonus;
	public int stoneBonus;
	public int ironBonus;
	public float moralModifier;
	public float healthModifier;
	public float timeBetweenWavesModifier;
	public float enemiesSpeedModifier;
	
	public float totalDamage;
	public float totalRange;
	public float totalFireRate;
	public float totalMorale;
	
	public bool isHeimerInCommand;
	
	public int knightsNumberMod;
	public int knightsDamageMod;
	public int shoutingMod;
	public int throwEverythingMod;
	public int doubleShiftsDurationMod;
	public int doubleShiftsDurationProd;
	public int pocketMoneyMod;
	
	
	public float lowerMagicModifier;
	public float scoutsRangeModifier;
	public float towerBuildingBonus;
	public float towerDefenseModifier;
	public float bonusFireDamage;
	public float woodCostModifiers;
	public float loggingCampModifier;
	public float stoneCostModifiers;
	public float quarryModifier;
	public float ironCostModifiers;
	public float mineModifier;
	public float modifierToCriticalChance;
	public float bonusPoisonDamage;
	public float goldFromKillsModifier;
	public float modifierToCriticalMultiplier;
	public float specialAbilitiesCost;
	
	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}
	
	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);	
	}
	
	/// <summary>
	/// The first instance to get the awaken event claims _bmm; any other instance removes its whole
	/// GameObject.
	/// </summary>
	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (_bmm == null)
		{
			_bmm = this;
		}
		else if (_bmm != this)
		{
			Destroy(gameObject);
		}
	}
	
	
	private void InitCall(InitCompletedEvent e)
	{
		isInitialized = true;
		
		moralModifier = 0;
		healthModifier = 0;
		timeBetweenWavesModifier = 0 ;
		enemiesSpeedModifier = 0;
		description = "";
		
		// Created empty just before the XML load call, so InitModifier reads only the entries that
		// exist once that call returns.
		battleModifiers = new Dictionary<int, BattleModifier>();
		
		XMLsManager._manager.LoadXmlBattleModifiers();
		// With no player control present, class 0 is applied as the default modifier.
		if (PlayerManager.playerControl == null)
		{
			InitModifier(0);
		}
	}
	
	/// <summary>
	/// Copies the class, the four morale, health, wave and speed modifiers and the description from
	/// the chosen entry; the gold and resource fields are left as they are.
	/// </summary>
	public void InitModifier(int modifierClass)
	{
		BattleModifier mod = battleModifiers[modifierClass];
		this.modifierClass = mod.modifierClass;
		moralModifier = mod.moralModifier;
		healthModifier = mod.healthModifier;
		timeBetweenWavesModifier = mod.timeBetweenWavesModifier;
		enemiesSpeedModifier = mod.enemiesSpeedModifier;
		description = mod.description;
	}
	
	
	/// <summary>
	/// Recomputes the totals from BoardManager, MainCharacterManager and GameDataManager, turning
	/// percent inputs into fractions: board damage 20 plus character damage 5 gives totalDamage
	/// 0.25.
	/// </summary>
	public void UpdateBattleModifiers()
	{
		//damage bonus
		totalDamage = BoardManager._bm.GetTotalDamage() / 100f + MainCharacterManager._mcm.TcDamageMod() / 100f;
		
		//range bonus
		totalRange = BoardManager._bm.GetTotalRange()/100f;
		
		//fire rate bonus
		totalFireRate = BoardManager._bm.GetTotalFireRate()/100f;
		
		//morale bonus
		totalMorale = BoardManager._bm.GetTotalMorale() / 100f + MainCharacterManager._mcm.LdAuthorityMod()/100f + moralModifier;
		
		// Tribute changes morale only after the first payment: +0.1 if the last tribute was paid,
		// otherwise -0.1. For example, board morale 20, authority 5 and moralModifier 0 give 0.25,
		// then 0.35 or 0.15.
		if(GameDataManager._gm.TributeActive() && GameDataManager._gm.data.firstPaymentMade)
		{
			if(GameDataManager._gm.data.lastTributePaid)
			{
				totalMorale += 0.1f;
			}
			else
			{
				totalMorale -= 0.1f;
			}
		}		
		
		
		//wood bonus
		woodBonus += (int)GameDataManager._gm.GetBoardData().loggingCampModifier;
		// Like woodBonus, the stone and iron bonuses are incremented rather than assigned, so
		// repeated calls keep adding the board modifiers.
		stoneBonus += (int)GameDataManager._gm.GetBoardData().quarryModifier;
		ironBonus += (int)GameDataManager._gm.GetBoardData().mineModifier;
		
		// Board values are percents scaled to fractions, so 15 becomes 0.15.
		lowerMagicModifier = GameDataManager._gm.GetBoardData().lowerMagicModifier / 100f;
		scoutsRangeModifier = GameDataManager._gm.GetBoardData().scoutsRangeModifier / 100f;
		towerBuildingBonus = GameDataManager._gm.GetBoardData().towerBuildingBonus / 100f;
		towerDefenseModifier = GameDataManager._gm.GetBoardData().towerDefenseModifier / 100f;
		bonusFireDamage = GameDataManager._gm.GetBoardData().bonusFireDamage / 100f;
		woodCostModifiers = GameDataManager._gm.GetBoardData().woodCostModifiers / 100f;
		stoneCostModifiers = GameDataManager._gm.GetBoardData().stoneCostModifiers / 100f;
		ironCostModifiers = GameDataManager._gm.GetBoardData().ironCostModifiers / 100f;
		// Critical chance and critical multiplier are copied without scaling, unlike the fields
		// around them.
		modifierToCriticalChance = GameDataManager._gm.GetBoardData().modifierToCriticalChance;
		bonusPoisonDamage = GameDataManager._gm.GetBoardData().bonusPoisonDamage / 100f;
		goldFromKillsModifier = GameDataManager._gm.GetBoardData().goldFromKillsModifier / 100f;
		modifierToCriticalMultiplier = GameDataManager._gm.GetBoardData().modifierToCriticalMultiplier;
		specialAbilitiesCost = GameDataManager._gm.GetBoardData().specialAbilitiesCost / 100f;
		
		// The seven character skill modifiers apply only while isHeimerInCommand is set; otherwise
		// all of them are zeroed.
		if(isHeimerInCommand)
		{
			knightsNumberMod = MainCharacterManager._mcm.LdKnightsNumber();
			knightsDamageMod = MainCharacterManager._mcm.TcKnightsDamage();
			shoutingMod = MainCharacterManager._mcm.LdShoutingMod();
			throwEverythingMod = MainCharacterManager._mcm.TcThrowEverything();
			doubleShiftsDurationMod = MainCharacterManager._mcm.MnDoubleShiftsDuration();
			doubleShiftsDurationProd = MainCharacterManager._mcm.MnDoubleShiftsProduction();
			pocketMoneyMod = MainCharacterManager._mcm.MnPocketMoneyMod();
		}
		else
		{
			knightsNumberMod = 0;
			knightsDamageMod = 0;
			shoutingMod = 0;
			throwEverythingMod = 0;
			doubleShiftsDurationMod = 0;
			doubleShiftsDurationProd = 0;
			pocketMoneyMod = 0;
		}
	}
}

/// <summary>
/// Plain data for one map modifier entry, stored under its modifierClass in the manager's
/// dictionary.
/// </summary>
public class BattleModifier
{
	public int modifierClass;
	public float moralModifier;
	public float healthModifier;
	public float timeBetweenWavesModifier;
	public float enemiesSpeedModifier;
	public string description;
	
	public BattleModifier(int modifierClass,
	                      string description,
	                      float moral,
	                      float health,
	                      float timeBetweenWaves,
	                      float enemiesSpeed) 
	{
		this.modifierClass = modifierClass;
		this.description = description;
		this.moralModifier = moral;
		this.healthModifier = health;
		this.timeBetweenWavesModifier = timeBetweenWaves;
		this.enemiesSpeedModifier = enemiesSpeed;
	}
}
