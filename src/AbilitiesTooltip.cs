/*
 * Fills in and places a hover tooltip for three kinds of ability: cooldown abilities, tower
 * abilities and temple abilities, each with its own SetTooltip overload. Each overload sets the
 * icon, the localized name and description, and the cost display. It picks how many of the six
 * stat rows to show through ActivateStats and ends by calling InitTooltip. InitTooltip works out
 * the tooltip's pixel size in SetupLayout, shows the panel and raises the inside flag. While that
 * flag is set, Update moves the panel to the mouse every frame through OnScreenSpaceCamera, until
 * HideTooltip clears it. Start must run first, because it caches the size and pivots that
 * SetupLayout scales.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class AbilitiesTooltip : MonoBehaviour 

{

	/// <summary>
	/// Icon, name and description targets that every SetTooltip overload overwrites.
	/// </summary>
	public Image abilityIcon;
	public TextMeshProUGUI abilityName;
	public TextMeshProUGUI abilityDescription;

	/// <summary>
	/// Written only by the main-map branch of the cooldown overload; the other paths keep whatever
	/// text it last held.
	/// </summary>
	public TextMeshProUGUI unlockLevel;

	/// <summary>
	/// Parallel lists where row i pairs statsNames[i] with statsValues[i]. ActivateStats always
	/// walks indices 0 to 5, so both lists need at least six entries.
	/// </summary>
	public List<TextMeshProUGUI> statsNames;
	public List<TextMeshProUGUI> statsValues;

	/// <summary>
	/// Shown by the tower-ability overload and hidden by the other two.
	/// </summary>
	public GameObject towerAbility;

	public GameObject star1, star2, star3;

	/// <summary>
	/// The parent object of goldCost serves as the cost container that the overloads show or hide.
	/// goldIcon is tinted red when a tower ability costs more gold than the player has.
	/// </summary>
	public TextMeshProUGUI goldCost;
	public Image goldIcon;

	/// <summary>
	/// The panel that is moved, shown and hidden. Start reads its pivot, while tooltipSize comes
	/// from this component's own RectTransform.
	/// </summary>
	public Transform tooltipTransform;

	/// <summary>
	/// Set to 2 by the cooldown overload, 0 by the tower overload and 1 by the temple overload.
	/// </summary>
	public int type = 0;

	/// <summary>
	/// Controls the per-frame repositioning in Update. InitTooltip sets it and HideTooltip clears
	/// it.
	/// </summary>
	bool inside;

	/// <summary>
	/// Size in canvas reference units, cached once in Start; SetupLayout converts it to pixels.
	/// </summary>
	Vector2 tooltipSize;

	/// <summary>
	/// Camera used for every conversion between viewport, screen and world space when placing the
	/// panel.
	/// </summary>
	public Camera GUICamera;

	/// <summary>
	/// Pixel coordinates of the camera viewport's bottom-left and top-right corners. SetupLayout
	/// refreshes them each time a tooltip is shown.
	/// </summary>
	Vector3 lowerLeft;
	Vector3 upperRight;
	/// <summary>
	/// Ratio of the screen width to the reference width of the root CanvasScaler.
	/// </summary>
	float currentScaleFactor;
	/// <summary>
	/// Tooltip size in screen pixels, equal to tooltipSize times currentScaleFactor.
	/// </summary>
	float tooltipRealHeight, tooltipRealWidth;

	/// <summary>
	/// Pixel distance from the pivot to the tooltip's bottom edge and left edge.
	/// </summary>
	float defaultYOffset;
	float defaultXOffset;

	/// <summary>
	/// Public, but Start overwrites both from tooltipTransform's pivot, so values set in the
	/// inspector are lost.
	/// </summary>
	public float xPivot, yPivot;


	/// <summary>
	/// Caches the size and pivots before any tooltip is set, then hides the panel so it starts
	/// invisible with inside false.
	/// </summary>
	void Start()
	{
		tooltipSize = this.gameObject.GetComponent<RectTransform>().sizeDelta;
		xPivot = tooltipTransform.GetComponent<RectTransform>().pivot.x;
		yPivot = tooltipTransform.GetComponent<RectTransform>().pivot.y;
		HideTooltip();
	}

	/// <summary>
	/// With isMainMap false, main-character bonuses are added only when isHeimerInCommand is set.
	/// With isMainMap true, they are always added, the base value follows in parentheses and an
	/// unlock level is shown. For example, with productionBonus 2 and MnDoubleShiftsProduction 1,
	/// the battle text with the flag set is "+3/4 s.", and the main-map text is "+3 (+2)/4s.". A
	/// name that matches no case leaves the stat rows as they were last set.
	/// </summary>
	public void SetTooltip(CooldownAbilityStats ability, bool isMainMap)
	{
		// The cost container is shown for every cooldown ability, but the gold icon stays hidden
		// unless the case is Pocket money.
		goldCost.transform.parent.gameObject.SetActive(true);
		if (!isMainMap)
        {
			// Both branches set type 2. This branch takes its icon from CooldownAbilitiesManager,
			// while the main-map branch uses the icons on heimerUI.
			type = 2;
			towerAbility.SetActive(false);
			abilityName.text = LocalizationManager.GetTranslation(ability.abilityName);
			abilityIcon.sprite = CooldownAbilitiesManager._manager.abilitiesIcons[ability.abilityName];
			abilityDescription.text = LocalizationManager.GetTranslation(ability.abilityName + "_desc");
			goldIcon.gameObject.SetActive(false);
			switch (ability.abilityName)
			{
				case "Double shifts":
					ActivateStats(3);
					// The production bonus is an int and is shown per 4 seconds; without the flag
					// only the ability's own bonus appears.
					int doubleShiftProd = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.MnDoubleShiftsProduction() + ability.productionBonus : ability.productionBonus) ;
					statsNames[0].text = LocalizationManager.GetTranslation("Production") + " :";
					statsValues[0].text = "+" + doubleShiftProd + "/4 " + LocalizationManager.GetTranslation("s.");
					float doubleShiftDur = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.MnDoubleShiftsDuration() + ability.duration : ability.duration);
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = doubleShiftDur + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
				case "Shouting and bullying":
					ActivateStats(6);
					// The same LdShoutingMod value is added to the damage, fire-rate, morale and
					// range figures. The modifiers are fractions, so they are scaled by 100 to
					// give percents: 0.15 becomes 15, or 20 with a mod of 5.
					float shoutingDmg = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdShoutingMod() + ability.damageModifier * 100 : ability.damageModifier * 100);
					statsNames[0].text = LocalizationManager.GetTranslation("Damage") + " :";
					statsValues[0].text = "+" + shoutingDmg + "%";
					float shoutingFireRate = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdShoutingMod() + ability.fireRateModifier * 100 : ability.fireRateModifier * 100);
					statsNames[1].text = LocalizationManager.GetTranslation("Fire rate") + " :";
					statsValues[1].text = "+" + shoutingFireRate + "%";
					float shoutingMorale = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdShoutingMod() + ability.moralModifier * 100 : ability.moralModifier * 100);
					statsNames[2].text = LocalizationManager.GetTranslation("Morale") + " :";
					statsValues[2].text = "+" + shoutingMorale + "%";
					float shoutingRange = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdShoutingMod() + ability.rangeEffect : ability.rangeEffect);
					statsNames[3].text = LocalizationManager.GetTranslation("Effect Range") + " :";
					// Range is multiplied by 13 for display, the same factor the tower abilities
					// use; a range of 2 reads "26".
					statsValues[3].text = (13 * shoutingRange).ToString();
					statsNames[4].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[4].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[5].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[5].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
				case "Pocket money":
					ActivateStats(5);
					// Only Pocket money shows the gold icon and writes goldCost. The other cases
					// keep whatever goldCost text was there before.
					goldIcon.gameObject.SetActive(true);
					goldCost.text = ability.goldCost.ToString();
					float pocketSpeed = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.MnPocketMoneyMod() + ability.speedModifier * 100 : ability.speedModifier * 100);
					statsNames[0].text = LocalizationManager.GetTranslation("Builders speed") + " :";
					statsValues[0].text = "+" + pocketSpeed + "%";
					float pocketBuildingTime = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.MnPocketMoneyMod() + ability.buildingTimeModifier * 100 : ability.buildingTimeModifier * 100);
					statsNames[1].text = LocalizationManager.GetTranslation("Working time") + " :";
					// Working time is reduced, so the value is prefixed with a minus sign.
					statsValues[1].text = "-" + pocketBuildingTime + "%";
					statsNames[2].text = LocalizationManager.GetTranslation("Gold cost") + " :";
					statsValues[2].text = ability.goldCost.ToString();
					statsNames[3].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[3].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[4].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[4].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
				// Loot the corpses takes no main-character bonus; a bonusLoot of 0.25 reads
				// "+25%".
				case "Loot the corpses":
					ActivateStats(3);
					statsNames[0].text = LocalizationManager.GetTranslation("Bonus loot") + " :";
					statsValues[0].text = "+" + (ability.bonusLoot * 100).ToString() + "%";
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
				case "Throw them everything you have!":
					ActivateStats(3);
					float throwEverythingFire = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.TcThrowEverything() + ability.fireRateModifier * 100 : ability.fireRateModifier * 100);
					statsNames[0].text = LocalizationManager.GetTranslation("Fire rate") + " :";
					statsValues[0].text = "+" + throwEverythingFire + "%";
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
				case "Call the charge!":
					ActivateStats(3);
					// The number of knights and their damage take bonuses from two separate
					// main-character methods.
					int nbrKnights = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.LdKnightsNumber() + ability.numberOfKnights : ability.numberOfKnights);
					statsNames[0].text = LocalizationManager.GetTranslation("Knights") + " :";
					statsValues[0].text = nbrKnights.ToString();
					int knightsDmg = (BattleModifiersManager._bmm.isHeimerInCommand ? MainCharacterManager._mcm.TcKnightsDamage() + ability.damage : ability.damage);
					statsNames[1].text = LocalizationManager.GetTranslation("Damage") + " :";
					statsValues[1].text = knightsDmg.ToString();
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					break;
			}
		}
		else
        {
			// Main-map branch: every bonus is applied unconditionally and the unmodified base
			// value is shown beside the total.
			type = 2;
			towerAbility.SetActive(false);
			abilityName.text = LocalizationManager.GetTranslation(ability.abilityName);
			abilityIcon.sprite = TacticalGUIManager.tgm.heimerUI.abilitiesIcons[ability.abilityName];
			abilityDescription.text = LocalizationManager.GetTranslation(ability.abilityName + "_desc");
			goldIcon.gameObject.SetActive(false);
			switch (ability.abilityName)
			{
				case "Double shifts":
					ActivateStats(3);
					int doubleShiftProd = MainCharacterManager._mcm.MnDoubleShiftsProduction() + ability.productionBonus;
					statsNames[0].text = LocalizationManager.GetTranslation("Production") + " :";
					// Shows the total first and then the ability's own share in parentheses.
					statsValues[0].text = "+" + doubleShiftProd + " (+" + ability.productionBonus + ")/4" + LocalizationManager.GetTranslation("s.");
					float doubleShiftDur = MainCharacterManager._mcm.MnDoubleShiftsDuration() + ability.duration;
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = doubleShiftDur + " (" + ability.duration + ")" + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					// The localized "lvl #A" template has its placeholder replaced by a fixed
					// level for each ability: 2, 4, 7, 9, 12 and 15 in case order.
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "2");
					break;
				case "Shouting and bullying":
					ActivateStats(6);
					float shoutingDmg = MainCharacterManager._mcm.LdShoutingMod() + ability.damageModifier * 100;
					statsNames[0].text = LocalizationManager.GetTranslation("Damage") + " :";
					statsValues[0].text = "+" + shoutingDmg + " (+" + ability.damageModifier * 100 + ")%";
					float shoutingFireRate = MainCharacterManager._mcm.LdShoutingMod() + ability.fireRateModifier * 100;
					statsNames[1].text = LocalizationManager.GetTranslation("Fire rate") + " :";
					statsValues[1].text = "+" + shoutingFireRate + " (+" + ability.fireRateModifier * 100 + ")%";
					float shoutingMorale = MainCharacterManager._mcm.LdShoutingMod() + ability.moralModifier * 100;
					statsNames[2].text = LocalizationManager.GetTranslation("Morale") + " :";
					statsValues[2].text = "+" + shoutingMorale + " (+" + ability.moralModifier * 100 + ")%";
					float shoutingRange = MainCharacterManager._mcm.LdShoutingMod() + ability.rangeEffect;
					statsNames[3].text = LocalizationManager.GetTranslation("Effect Range") + " :";
					// Both the total range and the base range are scaled by 13; a base of 2 with a
					// mod of 1 reads "39 (26)".
					statsValues[3].text = (13 * shoutingRange) + " (" + 13 * ability.rangeEffect + ")";
					statsNames[4].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[4].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[5].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[5].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "4");
					break;
				case "Pocket money":
					ActivateStats(5);
					goldIcon.gameObject.SetActive(true);
					goldCost.text = ability.goldCost.ToString();
					float pocketSpeed = MainCharacterManager._mcm.MnPocketMoneyMod() + ability.speedModifier * 100;
					statsNames[0].text = LocalizationManager.GetTranslation("Builders speed") + " :";
					statsValues[0].text = "+" + pocketSpeed + " (+" + ability.speedModifier * 100 + ")%";
					float pocketBuildingTime = MainCharacterManager._mcm.MnPocketMoneyMod() + ability.buildingTimeModifier * 100;
					statsNames[1].text = LocalizationManager.GetTranslation("Working time") + " :";
					statsValues[1].text = "-" + pocketBuildingTime + " (-" + ability.buildingTimeModifier * 100 + ")%";
					statsNames[2].text = LocalizationManager.GetTranslation("Gold cost") + " :";
					statsValues[2].text = ability.goldCost.ToString();
					statsNames[3].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[3].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[4].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[4].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "7");
					break;
				case "Loot the corpses":
					ActivateStats(3);
					statsNames[0].text = LocalizationManager.GetTranslation("Bonus loot") + " :";
					statsValues[0].text = "+" + (ability.bonusLoot * 100).ToString() + "%";
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "9");
					break;
				case "Throw them everything you have!":
					ActivateStats(3);
					float throwEverythingFire = MainCharacterManager._mcm.TcThrowEverything() + ability.fireRateModifier * 100;
					statsNames[0].text = LocalizationManager.GetTranslation("Fire rate") + " :";
					statsValues[0].text = "+" + throwEverythingFire + " (+" + ability.fireRateModifier * 100 + ")%";
					statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
					statsValues[1].text = ability.duration + LocalizationManager.GetTranslation("s.");
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "12");
					break;
				case "Call the charge!":
					ActivateStats(3);
					int nbrKnights = MainCharacterManager._mcm.LdKnightsNumber() + ability.numberOfKnights;
					statsNames[0].text = LocalizationManager.GetTranslation("Knights") + " :";
					statsValues[0].text = nbrKnights + " (" + ability.numberOfKnights + ")";
					int knightsDmg = MainCharacterManager._mcm.TcKnightsDamage() + ability.damage;
					statsNames[1].text = LocalizationManager.GetTranslation("Damage") + " :";
					statsValues[1].text = knightsDmg + " (" + ability.damage + ")";
					statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
					statsValues[2].text = ability.coolDownTime + LocalizationManager.GetTranslation("s.");
					unlockLevel.text = LocalizationManager.GetTranslation("lvl #A").Replace("#A", "15");
					break;
			}
		}
		// Called after all content is written, so the layout is computed and the panel shown with
		// its final text.
		InitTooltip();

	}
	
	/// <summary>
	/// The enum value doubles as an index into abilitiesStats. The per-level arrays are read at a
	/// level derived from the current research.
	/// </summary>
	public void SetTooltip(TowerAbilityIDs ID)
	{
		int towerAbilityID = (int)ID;
		type = 0;
		TowerAbilityStats ability = TowerAbilitiesManager._manager.abilitiesStats[towerAbilityID];
		towerAbility.SetActive(true);
		// The arcade tech manager is used when it exists; otherwise TechnologyManager supplies the
		// level.
		int level;
		if (ArcadeTechManager._atm == null)
		{
			// Subtracting 1 and clamping to 0..2 turns a 1-based level into an index into
			// three-entry arrays. Levels 0 and 1 both map to 0, and 5 maps to 2.
			level = Mathf.Clamp(TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ID) - 1, 0, 2);
		}
		else
		{
			level = Mathf.Clamp(ArcadeTechManager._atm.CurrentTowerAbilityLevel(ID) - 1, 0, 2);
		}
		// The tower overload always shows the gold icon, even in the branch below that hides the
		// cost container.
		goldIcon.gameObject.SetActive(true);
		abilityName.text = LocalizationManager.GetTranslation(ability.abilityName);
		abilityDescription.text = LocalizationManager.GetTranslation(ability.abilityName + "_desc");
		abilityIcon.sprite = GUIManager.GUIMain.abilitiesIconsSprites[ability.abilityName];
		// With a tower selected, the cost is hidden once that tower already owns the ability.
		// Otherwise the cost is coloured by affordability and reported to the resources panel.
		if (MapManager.mm.selectedTower != null)
		{
			if (MapManager.mm.selectedTower.HasAbility(ID))
			{
				goldCost.transform.parent.gameObject.SetActive(false);
			}
			else
			{
				goldCost.transform.parent.gameObject.SetActive(true);
				// The cost is rounded up after applying the battle modifier. For example, 45 × (1
				// + 0.1) = 49.5, which becomes 50.
				int ability_str = Mathf.CeilToInt(ability.abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost));
				// Affordable costs keep a white icon; otherwise the icon turns a translucent red.
				if(MapManager.mm.gold >= ability_str)
                {
					goldIcon.color = Color.white;
				}
				else
                {
					goldIcon.color = new Color(0.8f, 0f, 0f, 0.8f);
				}
				goldCost.text = ability_str.ToString();
				// Passes the gold cost to the resources panel, with zero for the other three
				// amounts.
				ResourcesPanelUI._ui.UpdateTempCosts(ability_str, 0, 0, 0);
			}
		}
		else
		{
			// With no tower selected, the cost is shown without affordability colouring or
			// UpdateTempCosts, so the icon keeps its last tint.
			goldCost.transform.parent.gameObject.SetActive(true);
			int ability_str = Mathf.CeilToInt(ability.abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost));
			goldCost.text = ability_str.ToString();
		}
		// Each case sets the number of visible rows and fills them from the per-level arrays at
		// index level.
		switch (ID)
		{
			case TowerAbilityIDs.CRITICAL_HIT:
				ActivateStats(3);
				statsNames[0].text = LocalizationManager.GetTranslation("Critical chance") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Damage multiplier") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Effective damage") + " :";
				// Critical chance is the per-level value plus the battle modifier, shown with a
				// percent sign.
				statsValues[0].text = (ability.criticalChance[level] + BattleModifiersManager._bmm.modifierToCriticalChance).ToString() + "%";
				// The multiplier is shown scaled by 100 and rounded up: 1.5 plus a modifier of 0.1
				// reads "x160".
				statsValues[1].text = "x" + Mathf.CeilToInt((ability.criticalDamageModifier[level] + BattleModifiersManager._bmm.modifierToCriticalMultiplier) * 100).ToString();
				// Effective damage is the multiplier times the selected tower's GetDamage times (1
				// + totalDamage / 100), for example 1.6 × 20 × 1.1 = 35.2, rounded up to 36.
				// Without a selected tower it uses the base damage of the "Sniper" entry instead.
				if(MapManager.mm.selectedTower != null)
					statsValues[2].text = Mathf.CeilToInt((ability.criticalDamageModifier[level] + BattleModifiersManager._bmm.modifierToCriticalMultiplier) * MapManager.mm.selectedTower.GetDamage() * (1 + BattleModifiersManager._bmm.totalDamage / 100f)).ToString();
				else
					statsValues[2].text = Mathf.CeilToInt((ability.criticalDamageModifier[level] + BattleModifiersManager._bmm.modifierToCriticalMultiplier) * MainBuildingManager._mbm.towerStatistics["Sniper"].damage).ToString();
				break;

			case TowerAbilityIDs.CALTROPS:
				ActivateStats(2);
				statsNames[0].text = LocalizationManager.GetTranslation("Range") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Damage per second") + " :";
				// The "#.#" format keeps at most one decimal, so 13 × 0.5 reads "6.5" and 13 × 1
				// reads "13".
				statsValues[0].text = (13 * ability.range[level]).ToString("#.#");
				statsValues[1].text = ability.damagePerSecond[level].ToString();
				break;

			case TowerAbilityIDs.NETS:
				ActivateStats(4);
				statsNames[0].text = LocalizationManager.GetTranslation("Range") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Cooldown") + " :";
				statsNames[3].text = LocalizationManager.GetTranslation("Effect on speed") + " :";
				statsValues[0].text = (13 * ability.range[level]).ToString("#.#");
				statsValues[1].text = ability.duration[level].ToString() + LocalizationManager.GetTranslation("s");
				statsValues[2].text = ability.cooldown[level].ToString() + LocalizationManager.GetTranslation("s");
				statsValues[3].text = "-" + (ability.speedMod[level] * 100).ToString("#.#") + "%";
				break;

			case TowerAbilityIDs.HARPOON:
				ActivateStats(4);
				statsNames[0].text = LocalizationManager.GetTranslation("Range") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Damage") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Duration") + " :";
				statsNames[3].text = LocalizationManager.GetTranslation("Cooldown") + " :";
				// Here the range is printed with the default float formatting rather than "#.#".
				statsValues[0].text = (13 * ability.range[level]).ToString();
				statsValues[1].text = ability.damage[level].ToString();
				statsValues[2].text = ability.duration[level].ToString() + LocalizationManager.GetTranslation("s");
				statsValues[3].text = ability.cooldown[level].ToString() + LocalizationManager.GetTranslation("s");
				break;

			case TowerAbilityIDs.BARRAGE_FIRE:
				ActivateStats(3);
				statsNames[0].text = LocalizationManager.GetTranslation("Shots") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Cooldown") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Effective damage") + " :";
				statsValues[0].text = ability.shots[level].ToString();
				statsValues[1].text = ability.cooldown[level].ToString() + LocalizationManager.GetTranslation("s");
				// With a tower selected, the value is rounded up. The fallback uses the "Repeating
				// Crossbow" statistics and is printed without rounding; both multiply by (1 +
				// totalDamage).
				if(MapManager.mm.selectedTower != null)
					statsValues[2].text = Mathf.CeilToInt(MapManager.mm.selectedTower.GetDamage() * (1 + BattleModifiersManager._bmm.totalDamage)).ToString();
				else
					statsValues[2].text = (MainBuildingManager._mbm.towerStatistics["Repeating Crossbow"].damage * (1 + BattleModifiersManager._bmm.totalDamage)).ToString();
				break;
			
			case TowerAbilityIDs.CLOUD_OF_SMOKE:
				ActivateStats(5);
				statsNames[0].text = LocalizationManager.GetTranslation("Range") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Damage per second") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Duration") + " :";
				statsNames[3].text = LocalizationManager.GetTranslation("Cooldown") + " :";
				statsNames[4].text = LocalizationManager.GetTranslation("Speed modifier") + " :";
				statsValues[0].text = (13 * ability.range[level]).ToString("#.#");
				statsValues[1].text = ability.damagePerSecond[level].ToString() + "/" + LocalizationManager.GetTranslation("s");
				statsValues[2].text = ability.duration[level].ToString("#.#") + LocalizationManager.GetTranslation("s");
				statsValues[3].text = ability.cooldown[level].ToString("#.#") + LocalizationManager.GetTranslation("s");
				statsValues[4].text = "-" + (ability.speedMod[level] * 100).ToString("#.#") + "%";
				break;

			case TowerAbilityIDs.BOILING_OIL:
				ActivateStats(5);
				statsNames[0].text = LocalizationManager.GetTranslation("Range") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Damage") + " :";
				statsNames[2].text = LocalizationManager.GetTranslation("Duration") + " :";
				statsNames[3].text = LocalizationManager.GetTranslation("Effect on speed") + " :";
				statsNames[4].text = LocalizationManager.GetTranslation("Cooldown") + " :";
				statsValues[0].text = (13 * ability.range[level]).ToString();
				statsValues[1].text = ability.damage[level].ToString();
				statsValues[2].text = ability.duration[level].ToString() + LocalizationManager.GetTranslation("s");
				statsValues[3].text = "-" + (ability.speedMod[level] * 100).ToString("#.#") + "%";
				statsValues[4].text = ability.cooldown[level].ToString() + LocalizationManager.GetTranslation("s");
				break;

			case TowerAbilityIDs.POISON_ARROW:
				ActivateStats(2);
				statsNames[0].text = LocalizationManager.GetTranslation("Damage per second") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
				// Damage per second is scaled by the poison bonus fraction and rounded up: 4 ×
				// 1.25 gives 5.
				statsValues[0].text = Mathf.CeilToInt(ability.damagePerSecond[level] * (1 + BattleModifiersManager._bmm.bonusPoisonDamage)).ToString();
				statsValues[1].text = ability.duration[level].ToString() + LocalizationManager.GetTranslation("s");
				break;

			case TowerAbilityIDs.FLAMING_ARROW:
				ActivateStats(2);
				statsNames[0].text = LocalizationManager.GetTranslation("Damage per second") + " :";
				statsNames[1].text = LocalizationManager.GetTranslation("Duration") + " :";
				// Same calculation as poison, using the fire damage bonus instead.
				statsValues[0].text = Mathf.CeilToInt(ability.damagePerSecond[level] * (1 + BattleModifiersManager._bmm.bonusFireDamage)).ToString();
				statsValues[1].text = ability.duration[level].ToString() + LocalizationManager.GetTranslation("s");
				break;

			case TowerAbilityIDs.AIMING_HIGH:
				ActivateStats(1);
				statsNames[0].text = LocalizationManager.GetTranslation("Damage") + " :";
				// bonusDamage is a fraction, so 0.2 reads "+20%".
				statsValues[0].text = "+" + (ability.bonusDamage[level] * 100).ToString() + "%";
				break;

			case TowerAbilityIDs.IRON_DISCIPLINE:
				// Shows no stat rows, so ActivateStats gives the description the taller 280
				// height.
				ActivateStats(0);
				break;
		}
		InitTooltip();
	}

	/// <summary>
	/// templeAbility indexes the list of temple ability names. That name then keys the
	/// localization, the icon dictionary and the descriptor whose Value is shown as the cost.
	/// </summary>
	public void SetTooltip(int templeAbility)
	{
		type = 1;
		towerAbility.SetActive(false);
		string abilityChar = GeneralMagicManager._gmm.templeAbilitiesNames[templeAbility];
		abilityName.text = LocalizationManager.GetTranslation(abilityChar);
		abilityDescription.text = LocalizationManager.GetTranslation(GeneralMagicManager._gmm.templeAbilitiesNames[templeAbility] + "_desc");
		abilityIcon.sprite = GeneralMagicManager._gmm.templePowersIcons[abilityChar];
		// Temple abilities show no stat rows, only the description and the cost.
		ActivateStats(0);
		goldIcon.gameObject.SetActive(true);
		goldCost.transform.parent.gameObject.SetActive(true);
		goldCost.text = GeneralMagicManager._gmm.templeSkillsDescriptors[abilityChar].Value.ToString();
		InitTooltip();
	}

	/// <summary>
	/// Rows below number are shown and the rest hidden. The loop always covers six rows, so a
	/// number above 6 shows the same six rows. The description is 280 units tall with no rows and
	/// 160 otherwise, taking the room the rows would use.
	/// </summary>
	public void ActivateStats(int number)
    {
		for(int i = 0; i < 6; ++i)
        {
			if(i < number)
            {
				statsNames[i].gameObject.SetActive(true);
				statsValues[i].gameObject.SetActive(true);
            }
			else
            {
				statsNames[i].gameObject.SetActive(false);
				statsValues[i].gameObject.SetActive(false);
			}
        }

		if (number == 0)
			abilityDescription.rectTransform.sizeDelta = new Vector2(abilityDescription.rectTransform.sizeDelta.x, 280);
		else
			abilityDescription.rectTransform.sizeDelta = new Vector2(abilityDescription.rectTransform.sizeDelta.x, 160);
	}

	/// <summary>
	/// Raises inside before showing the panel, so the next Update moves it to the mouse. The layout
	/// is recomputed on every call so it follows the current screen size.
	/// </summary>
	public void InitTooltip()
	{
		inside = true;
		SetupLayout();
		tooltipTransform.gameObject.SetActive(true);
	}

	/// <summary>
	/// Scaling uses only the width ratio. For example, a 1920-pixel screen against a 1280 reference
	/// gives 1.5, so a 400 × 300 tooltip becomes 600 × 450 pixels. This requires a CanvasScaler on
	/// the root object.
	/// </summary>
	public void SetupLayout()
    {
		lowerLeft = GUICamera.ViewportToScreenPoint(new Vector3(0f, 0f, 0f));
		upperRight = GUICamera.ViewportToScreenPoint(new Vector3(1f, 1f, 0f));

		currentScaleFactor = Screen.width / transform.root.GetComponent<CanvasScaler>().referenceResolution.x;

		tooltipRealHeight = tooltipSize.y * currentScaleFactor;
		tooltipRealWidth = tooltipSize.x * currentScaleFactor;

		defaultYOffset = tooltipSize.y * currentScaleFactor * yPivot;
		defaultXOffset = tooltipSize.x * currentScaleFactor * xPivot;
	}

	public void OnScreenSpaceCamera()
    {
		/* Using a tooltip-specific camera, we convert the tooltip into that camera's viewport space
		 * and keep it between (0,0) and (1,1) */

		Vector3 newPosition = GUICamera.ScreenToViewportPoint(Input.mousePosition);

		float xPos;
		float yOffset = 0f;
		float xOffset = 0f;

		//right bounds
		xPos = GUICamera.ViewportToScreenPoint(newPosition).x + tooltipRealWidth * xPivot;
		// The right edge is estimated as mouse x plus width times xPivot. If it passes the
		// viewport, the panel shifts left by the excess: with a right edge of 1920, mouse at 1800,
		// width 600 and pivot 0.5, the edge is 2100, the offset is -180 and x becomes 1620.
		if (xPos > upperRight.x)
		{
			xOffset = upperRight.x - xPos;
			Vector3 clampedPos = new Vector3(GUICamera.ViewportToScreenPoint(newPosition).x + xOffset, 0f, 0f);
			newPosition.x = GUICamera.ScreenToViewportPoint(clampedPos).x;
		}
		//left bounds
		xPos = GUICamera.ViewportToScreenPoint(newPosition).x - tooltipRealWidth * xPivot;
		// Tested against the position already adjusted for the right edge. xOffset is negative
		// here, so subtracting it moves the panel right: mouse at 100 gives a left edge of -200,
		// which moves x to 300.
		if (xPos < lowerLeft.x)
		{
			xOffset = -(lowerLeft.x - xPos);
			Vector3 clampedPos = new Vector3(GUICamera.ViewportToScreenPoint(newPosition).x - xOffset, 0f, 0f);
			newPosition.x = GUICamera.ScreenToViewportPoint(clampedPos).x;
		}
		//upper bounds
		xPos = GUICamera.ViewportToScreenPoint(newPosition).y - (tooltipRealHeight * yPivot - tooltipRealHeight);
		// The top edge is y + height × (1 − yPivot). When it passes the top, difference is
		// negative, so the first branch runs only if defaultYOffset is negative. Otherwise the
		// panel drops by height × 1.15 − defaultYOffset: with a height of 450 and a pivot of 0.5,
		// that is 292.5 pixels.
		if (xPos > upperRight.y)
		{
			float difference = upperRight.y - xPos;
			yOffset = tooltipRealHeight * yPivot;
			if (difference > defaultYOffset)
			{
				yOffset = difference;
			}
			else
			{
				yOffset = defaultYOffset - tooltipRealHeight * 1.15f;
			}

			Vector3 clampedPos = new Vector3(newPosition.x, GUICamera.ViewportToScreenPoint(newPosition).y + yOffset, 0f);
			newPosition.y = GUICamera.ScreenToViewportPoint(clampedPos).y;
		}

		//lower bounds
		xPos = GUICamera.ViewportToScreenPoint(newPosition).y - tooltipRealHeight * yPivot;
		// Bottom-edge test. For pivots between 0 and 1, the threshold 0.75 × defaultYOffset −
		// height is negative while difference is positive. So the panel is pushed up by 15% of its
		// height, 67.5 pixels for a height of 450.
		if (xPos < lowerLeft.y)
		{
			float difference = lowerLeft.y - xPos;
			yOffset = tooltipRealHeight * yPivot;
			if (difference < (defaultYOffset * .75) - tooltipRealHeight)
			{
				yOffset = difference;
			}
			else
			{
				yOffset = tooltipRealHeight * .15f;
			}

			Vector3 clampedPos = new Vector3(newPosition.x, GUICamera.ViewportToScreenPoint(newPosition).y + yOffset, 0f);
			newPosition.y = GUICamera.ScreenToViewportPoint(clampedPos).y;
		}

		// Converts the clamped viewport point to world space and forces z to 0.
		tooltipTransform.position = new Vector3(GUICamera.ViewportToWorldPoint(newPosition).x, GUICamera.ViewportToWorldPoint(newPosition).y, 0f);
		inside = true;

	}

	/// <summary>
	/// Hides the panel and stops the per-frame follow. The text, icon and stat rows keep their
	/// contents until the next SetTooltip.
	/// </summary>
	public void HideTooltip()
	{
		tooltipTransform.gameObject.SetActive(false);
		inside = false;
	}

	/// <summary>
	/// Runs the placement every frame while inside is set, so the panel keeps following the mouse.
	/// </summary>
	private void Update()
	{
		if (inside)
		{
			OnScreenSpaceCamera();
		}
	}
}
