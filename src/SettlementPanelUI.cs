/*
 * Drives a modal settlement panel with two views: a read-only summary of a province's settlement,
 * and an upgrade preview of the next settlement level. OpenPanel fills every text, sprite and cost
 * field from TacticalMapManager.tmm.settlementsStats and ProvinceAccess.pa, and picks the view
 * from its upgrade flag. A province with a build in progress always gets the read-only view. The
 * settlementType, settlementProvinceID and upgradeMode fields that OpenPanel sets are shared
 * state: the button handlers read them, and so does OnPointerEnter when it builds hover tooltips.
 * Start wires the buttons and hides the panel; UpgradeSettlement starts a build and reopens the
 * panel; ClosePanel removes the overlay, the cost preview and any tooltip.
 */
using UnityEngine;
using I2.Loc;

/// <summary>
/// Panel component whose fields are assigned in the inspector; none of them are looked up at
/// runtime, so each must be set before Start runs or the first AddMouseTracker call on it throws.
/// </summary>
public class SettlementPanelUI : MonoBehaviour
{
	public TMPro.TextMeshProUGUI settlementName;
	public UnityEngine.UI.Image settlementPortrait;
	public UnityEngine.UI.Image settlementIcon;
	public TMPro.TextMeshProUGUI settlementDescription;
	/// <summary>
	/// True while the panel shows the upgrade preview; OpenPanel sets it and may force it back to
	/// false, and OnPointerEnter reads it to pick between upgrade and read-only tooltip text.
	/// </summary>
	public bool upgradeMode;
	public RectTransform underConstruction;
	/// <summary>
	/// Holds the remaining build turns from ProvinceAccess.pa.BuildingTimeLeft, shown inside the
	/// underConstruction frame.
	/// </summary>
	public TMPro.TextMeshProUGUI turnsLeft;
	/// <summary>
	/// Index into settlementsStats for the level being shown; upgrade mode reads index
	/// settlementType + 1 for the next level, so that entry must exist whenever upgradeMode is
	/// true. The same int is cast to SettlementType to look up sprites.
	/// </summary>
	public int settlementType;
	/// <summary>
	/// Province whose settlement the panel currently describes; UpgradeSettlement and the
	/// UnderConstruction tooltip read it after OpenPanel has returned.
	/// </summary>
	public int settlementProvinceID;
	/// <summary>
	/// Shown only in upgrade mode; its click starts the build via UpgradeSettlement.
	/// </summary>
	public UnityEngine.UI.Button confirmUpgrade;
	/// <summary>
	/// Shown only in upgrade mode and routed to ClosePanel, the same handler as closeButton.
	/// </summary>
	public UnityEngine.UI.Button cancelUpgrade;
	/// <summary>
	/// Shown only in the read-only view, where it replaces the confirm and cancel pair.
	/// </summary>
	public UnityEngine.UI.Button closeButton;
	/// <summary>
	/// Overlay opened by every OpenPanel call and closed by ClosePanel, so the two calls must stay
	/// paired.
	/// </summary>
	public DarkPanelManager darkPanel;

	/// <summary>
	/// Shows a building time; its parent object is the one hovered under the name TimerFrame.
	/// </summary>
	public TMPro.TextMeshProUGUI timerText;

	/// <summary>
	/// Each cost has an icon and a number; in upgrade mode both are tinted red when the matching
	/// Check call fails and white otherwise.
	/// </summary>
	public UnityEngine.UI.Image goldCostImg;
	public TMPro.TextMeshProUGUI goldCost;
	public UnityEngine.UI.Image woodCostImg;
	public TMPro.TextMeshProUGUI woodCost;
	public UnityEngine.UI.Image stoneCostImg;
	public TMPro.TextMeshProUGUI stoneCost;
	public UnityEngine.UI.Image ironCostImg;
	public TMPro.TextMeshProUGUI ironCost;

	/// <summary>
	/// In the read-only view each of these shows built/maximum for one building kind; in upgrade
	/// mode it shows the change in maximum, as +(n). Each text's parent object is what gets hover
	/// tracking, and that parent's name selects the tooltip.
	/// </summary>
	public TMPro.TextMeshProUGUI commandPostText;
	public TMPro.TextMeshProUGUI guardsPostText;
	public TMPro.TextMeshProUGUI barracksText;
	public TMPro.TextMeshProUGUI fortificationsText;
	public TMPro.TextMeshProUGUI scoutsPostText;
	public TMPro.TextMeshProUGUI farmText;
	public TMPro.TextMeshProUGUI pasturesText;
	public TMPro.TextMeshProUGUI huntersLodgeText;
	public TMPro.TextMeshProUGUI fishermanText;
	public TMPro.TextMeshProUGUI loggingCampText;
	public TMPro.TextMeshProUGUI quarryText;
	public TMPro.TextMeshProUGUI mineText;
	public TMPro.TextMeshProUGUI laboratoryText;
	public TMPro.TextMeshProUGUI infrastructuresText;
	public TMPro.TextMeshProUGUI marketText;
	public TMPro.TextMeshProUGUI taxOfficeText;
	public TMPro.TextMeshProUGUI templeText;

	/// <summary>
	/// Percentage modifiers: in the read-only view these show the current level's values, and in
	/// upgrade mode they show the difference to the next level.
	/// </summary>
	public TMPro.TextMeshProUGUI authorityMod;
	public TMPro.TextMeshProUGUI attackMod;
	public TMPro.TextMeshProUGUI defenseMod;
	public TMPro.TextMeshProUGUI goldMod;
	public TMPro.TextMeshProUGUI woodMod;
	public TMPro.TextMeshProUGUI stoneMod;
	public TMPro.TextMeshProUGUI ironMod;

	// Use this for initialization
	void Start ()
	{
		// Every tracker below sends enter and exit to the same two handlers; OnPointerEnter tells
		// the objects apart only by GameObject name, so the scene names must match its switch
		// cases.
		MouserPointerHandler.mph.AddMouseTracker(confirmUpgrade.gameObject, OnPointerEnter, OnPointerExit);
		confirmUpgrade.onClick.AddListener(() => {UpgradeSettlement();});

		MouserPointerHandler.mph.AddMouseTracker(cancelUpgrade.gameObject, OnPointerEnter, OnPointerExit);
		cancelUpgrade.onClick.AddListener(() => {ClosePanel();});

		MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
		closeButton.onClick.AddListener(() => {ClosePanel();});

		// The parent of each text is tracked rather than the text itself, so hovering anywhere on
		// the frame raises the tooltip.
		MouserPointerHandler.mph.AddMouseTracker(goldCost.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(woodCost.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(stoneCost.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(ironCost.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(timerText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

		MouserPointerHandler.mph.AddMouseTracker(commandPostText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(barracksText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(guardsPostText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(fortificationsText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(scoutsPostText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(farmText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(pasturesText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(huntersLodgeText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(fishermanText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(loggingCampText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(quarryText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(mineText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(laboratoryText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(infrastructuresText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(marketText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(taxOfficeText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(templeText.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

		// The panel starts hidden once the listeners are in place; OpenPanel is what shows it.
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Starts building the next level, then redraws the panel. The build is started first so that
	/// OpenPanel, the province panel refresh and the cost reset all read the province state after
	/// the call.
	/// </summary>
	public void UpgradeSettlement()
	{
		// Requests the level one above the one currently shown, the same index the preview costs
		// were drawn from.
		TacticalMapManager.tmm.StartBuildingSettlement(settlementProvinceID, settlementType+1);
		// The confirm button is usually still under the pointer, so its tooltip is hidden here
		// before the panel content changes; the handler ignores its argument, so null is accepted.
		OnPointerExit(null);
		// Reopens in read-only mode for the same province; if the province now reports a build in
		// progress, OpenPanel switches to the level being built and shows the turns-left frame.
		OpenPanel(settlementType, settlementProvinceID, false);
		// Refreshes the separate province panel so it reflects the new build too.
		TacticalGUIManager.tgm.provinceGUI.OpenPanel(settlementProvinceID);
		// Clears the negative cost preview that upgrade mode set through SetTempCosts; it runs
		// after OpenPanel because the read-only view does not clear it itself.
		TacticalGUIManager.tgm.ResetTempCosts();
	}

	/// <summary>
	/// Fills every field for one province and shows the panel. type is the current level index and
	/// must be valid in settlementsStats; with upgrade true, type + 1 must be valid as well. The
	/// view is chosen from upgrade, but a build in progress always wins.
	/// </summary>
	public void OpenPanel(int type, int province, bool upgrade)
	{
		// Fields are stored before the checks below, because the later branches and the hover
		// handlers read them rather than the parameters.
		upgradeMode = upgrade;
		darkPanel.Open();
		settlementProvinceID = province;
		// Flag on TacticalGUIManager that stays true until ClosePanel clears it.
		TacticalGUIManager.tgm.settlementPanelOpen = true;
		settlementType = type;

		// A province with a build running cannot be upgraded again from here, so the upgrade
		// request is dropped and only the close button is offered.
		if (ProvinceAccess.pa.SettlementUnderConstruction(province))
		{
			upgradeMode = false;
			confirmUpgrade.gameObject.SetActive(false);
			cancelUpgrade.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(true);
		}

		if (upgradeMode)
		{
			
			// The localized template has #A replaced by the localized name of the next level; for
			// example, with settlementType 1 the name comes from settlementsStats[2].
			settlementName.text = LocalizationManager.GetTranslation("Upgrade to #A").Replace("#A", LocalizationManager.GetTranslation(TacticalMapManager.tmm.settlementsStats[settlementType + 1].name));
			settlementPortrait.sprite = Ico._i.settlementSprites[(SettlementType)(settlementType + 1)];
			settlementIcon.sprite = Ico._i.settlementIcon[(SettlementType)(settlementType + 1)];

			// The description key is the level name with _DESC appended, so each level's name
			// needs a matching localization entry.
			settlementDescription.text = LocalizationManager.GetTranslation(TacticalMapManager.tmm.settlementsStats[settlementType + 1].name + "_DESC");

			// CheckSettlementCost decides whether the confirm button works. Disabling both the
			// component and interactable blocks clicks and shows the greyed state, while the hover
			// tracker on its GameObject still lets the "Not enough resources" tooltip appear.
			if (TacticalMapManager.tmm.CheckSettlementCost(settlementType + 1))
			{
				confirmUpgrade.enabled = true;
				confirmUpgrade.interactable = true;
			}
			else
			{
				confirmUpgrade.enabled = false;
				confirmUpgrade.interactable = false;
			}
		}
		else
		{
			if (ProvinceAccess.pa.SettlementUnderConstruction(province))
			{
				// While a build is running the panel shows the level being built, so
				// settlementType is set to it. The field keeps this value until the next OpenPanel
				// call, and the hover handlers read it too.
				settlementType = GameDataManager._gm.GetProvince(province).settlementTypeUnderConstruction;
				// The portrait comes from the built-in sprite table for the level under
				// construction, not from the province's sprite path.
				settlementPortrait.sprite = Ico._i.settlementSprites[(SettlementType)settlementType];
			}
			else
			{
				// The sprite is loaded from Resources at the province's path; Unity returns null
				// for a path it cannot find, which leaves the image without a sprite.
				settlementPortrait.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(province));
			}

			settlementIcon.sprite = Ico._i.settlementIcon[(SettlementType)settlementType];
			settlementIcon.sprite = Ico._i.settlementIcon[(SettlementType)settlementType];
			settlementName.text = LocalizationManager.GetTranslation("Upgrade to #A").Replace("#A", LocalizationManager.GetTranslation(TacticalMapManager.tmm.settlementsStats[settlementType].name));
			settlementDescription.text = LocalizationManager.GetTranslation(TacticalMapManager.tmm.settlementsStats[settlementType].name + "_DESC");
		}

		// Holds the sign prefix for each modifier in the read-only view; it is reassigned before
		// every use.
		string resultAccessory = "";

		if (upgradeMode)
		{
			// Each building line shows how much the maximum grows from this level to the next. For
			// example, a maxFarm of 2 now and 4 at the next level gives +(2); the prefix is fixed,
			// so a smaller maximum would read +(-1).
			commandPostText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxCommandPost - TacticalMapManager.tmm.settlementsStats[settlementType].maxCommandPost) + ")";
			guardsPostText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxGuardsPost - TacticalMapManager.tmm.settlementsStats[settlementType].maxGuardsPost) + ")";
			barracksText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxBarracks - TacticalMapManager.tmm.settlementsStats[settlementType].maxBarracks) + ")";
			fortificationsText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxFortifications - TacticalMapManager.tmm.settlementsStats[settlementType].maxFortifications) + ")";
			scoutsPostText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxScoutsPost - TacticalMapManager.tmm.settlementsStats[settlementType].maxScoutsPost) + ")";
			farmText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxFarm - TacticalMapManager.tmm.settlementsStats[settlementType].maxFarm) + ")";
			pasturesText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxPastures - TacticalMapManager.tmm.settlementsStats[settlementType].maxPastures) + ")";
			huntersLodgeText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxHuntersLodge - TacticalMapManager.tmm.settlementsStats[settlementType].maxHuntersLodge) + ")";
			fishermanText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxFisherman - TacticalMapManager.tmm.settlementsStats[settlementType].maxFisherman) + ")";
			loggingCampText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxLoggingCamp - TacticalMapManager.tmm.settlementsStats[settlementType].maxLoggingCamp) + ")";
			quarryText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxQuarry - TacticalMapManager.tmm.settlementsStats[settlementType].maxQuarry) + ")";
			mineText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxIronMine - TacticalMapManager.tmm.settlementsStats[settlementType].maxIronMine) + ")";
			laboratoryText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxLaboratory - TacticalMapManager.tmm.settlementsStats[settlementType].maxLaboratory) + ")";
			infrastructuresText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxInfrastructures - TacticalMapManager.tmm.settlementsStats[settlementType].maxInfrastructures) + ")";
			marketText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxMarket - TacticalMapManager.tmm.settlementsStats[settlementType].maxMarket) + ")";
			taxOfficeText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxTaxOffice - TacticalMapManager.tmm.settlementsStats[settlementType].maxTaxOffice) + ")";
			templeText.text = "+(" + (TacticalMapManager.tmm.settlementsStats[settlementType + 1].maxTemple - TacticalMapManager.tmm.settlementsStats[settlementType].maxTemple) + ")";

			// The seven modifier differences are computed in the same way, as next minus current;
			// for example, a gold modifier of 5 now and 15 next gives +(10%).
			int authorityResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementAuthorityModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementAuthorityModifier;
			int attackResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementAttackModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementAttackModifier;
			int defenseResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementDefenseModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementDefenseModifier;
			int goldResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementGoldModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementGoldModifier;
			int woodResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementWoodModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementWoodModifier;
			int stoneResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementStoneModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementStoneModifier;
			int ironResult = TacticalMapManager.tmm.settlementsStats[settlementType + 1].settlementIronModifier - TacticalMapManager.tmm.settlementsStats[settlementType].settlementIronModifier;

			authorityMod.text = "+(" + authorityResult + "%)";
			attackMod.text = "+(" + attackResult + "%)";
			defenseMod.text = "+(" + defenseResult + "%)";
			goldMod.text = "+(" + goldResult + "%)";
			woodMod.text = "+(" + woodResult + "%)";
			stoneMod.text = "+(" + stoneResult + "%)";
			ironMod.text = "+(" + ironResult + "%)";

			// Costs shown are those of the next level, since that is what confirming will pay.
			goldCost.text = TacticalMapManager.tmm.settlementsStats[settlementType + 1].goldCost.ToString();

			// Each resource is checked on its own so the player can see which one is short;
			// CheckSettlementCost above decides the button state as a whole.
			if (!TacticalMapManager.tmm.CheckSettlementGold(settlementType + 1))
			{
				goldCostImg.color = Color.red;
				goldCost.color = Color.red;
			}
			else
			{
				goldCostImg.color = Color.white;
				goldCost.color = Color.white;
			}

			woodCost.text = TacticalMapManager.tmm.settlementsStats[settlementType + 1].woodCost.ToString();

			if (!TacticalMapManager.tmm.CheckSettlementWood(settlementType + 1))
			{
				woodCostImg.color = Color.red;
				woodCost.color = Color.red;
			}
			else
			{
				woodCostImg.color = Color.white;
				woodCost.color = Color.white;
			}

			stoneCost.text = TacticalMapManager.tmm.settlementsStats[settlementType + 1].stoneCost.ToString();

			if (!TacticalMapManager.tmm.CheckSettlementStone(settlementType + 1))
			{
				stoneCostImg.color = Color.red;
				stoneCost.color = Color.red;
			}
			else
			{
				stoneCostImg.color = Color.white;
				stoneCost.color = Color.white;
			}

			ironCost.text = TacticalMapManager.tmm.settlementsStats[settlementType + 1].ironCost.ToString();

			if (!TacticalMapManager.tmm.CheckSettlementIron(settlementType + 1))
			{
				ironCostImg.color = Color.red;
				ironCost.color = Color.red;
			}
			else
			{
				ironCostImg.color = Color.white;
				ironCost.color = Color.white;
			}

			// Costs are sent negated as a temporary preview on TacticalGUIManager; ResetTempCosts
			// in ClosePanel and UpgradeSettlement removes them.
			TacticalGUIManager.tgm.SetTempCosts(-TacticalMapManager.tmm.settlementsStats[settlementType + 1].goldCost, -TacticalMapManager.tmm.settlementsStats[settlementType + 1].woodCost,
					-TacticalMapManager.tmm.settlementsStats[settlementType + 1].stoneCost, -TacticalMapManager.tmm.settlementsStats[settlementType + 1].ironCost);

			// Shows the build time of the next level, the one confirming would start.
			timerText.text = TacticalMapManager.tmm.settlementsStats[settlementType + 1].buildingTime.ToString();

			// The turns-left frame is shown only while the province reports a build in progress.
			if (ProvinceAccess.pa.SettlementUnderConstruction(settlementProvinceID))
			{
				underConstruction.gameObject.SetActive(true);
				turnsLeft.text = ProvinceAccess.pa.BuildingTimeLeft(settlementProvinceID).ToString();
			}
			else
			{
				underConstruction.gameObject.SetActive(false);
			}

			// Upgrade mode offers confirm and cancel and hides the plain close button; the
			// read-only branch below does the reverse.
			confirmUpgrade.gameObject.SetActive(true);
			cancelUpgrade.gameObject.SetActive(true);
			closeButton.gameObject.SetActive(false);
		}
		else
		{
			// Read-only lines pair the province's current count with the maximum from its
			// settlement class; for example, 1 barracks out of 3 shows as 1/3.
			commandPostText.text = ProvinceAccess.pa.CommandPost(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxCommandPost;
			guardsPostText.text = ProvinceAccess.pa.GuardsPost(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxGuardsPost;
			barracksText.text = ProvinceAccess.pa.Barracks(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxBarracks;
			fortificationsText.text = ProvinceAccess.pa.Fortification(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFortifications;
			scoutsPostText.text = ProvinceAccess.pa.ScoutsPost(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxScoutsPost;
			farmText.text = ProvinceAccess.pa.Farm(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFarm;
			pasturesText.text = ProvinceAccess.pa.Pastures(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxPastures;
			huntersLodgeText.text = ProvinceAccess.pa.HuntingLodge(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxHuntersLodge;
			fishermanText.text = ProvinceAccess.pa.Fisherman(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFisherman;
			loggingCampText.text = ProvinceAccess.pa.LoggingCamp(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxLoggingCamp;
			quarryText.text = ProvinceAccess.pa.Quarry(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxQuarry;
			mineText.text = ProvinceAccess.pa.Mine(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxIronMine;
			laboratoryText.text = ProvinceAccess.pa.Laboratory(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxLaboratory;
			infrastructuresText.text = ProvinceAccess.pa.Infrastructures(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxInfrastructures;
			marketText.text = ProvinceAccess.pa.Market(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxMarket;
			taxOfficeText.text = ProvinceAccess.pa.TaxOffice(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxTaxOffice;
			templeText.text = ProvinceAccess.pa.Temple(province) + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxTemple;

			// Only positive values get a + prefix; zero shows as 0% and a negative value carries
			// its own minus sign, so 5 gives +5% and -3 gives -3%.
			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementAuthorityModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			authorityMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementAuthorityModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementAttackModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			attackMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementAttackModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementDefenseModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			defenseMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementDefenseModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementGoldModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			goldMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementGoldModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementWoodModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			woodMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementWoodModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementStoneModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			stoneMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementStoneModifier + "%";

			if (TacticalMapManager.tmm.settlementsStats[settlementType].settlementIronModifier > 0)
			{
				resultAccessory = "+";
			}
			else
			{
				resultAccessory = "";
			}

			ironMod.text = resultAccessory + TacticalMapManager.tmm.settlementsStats[settlementType].settlementIronModifier + "%";

			// Costs and build time here come from the current level's stats, not the next one, and
			// no colour check is made, so the tints keep whatever the last upgrade view set.
			goldCost.text = TacticalMapManager.tmm.settlementsStats[settlementType].goldCost.ToString();
			woodCost.text = TacticalMapManager.tmm.settlementsStats[settlementType].woodCost.ToString();
			stoneCost.text = TacticalMapManager.tmm.settlementsStats[settlementType].stoneCost.ToString();
			ironCost.text = TacticalMapManager.tmm.settlementsStats[settlementType].ironCost.ToString();

			timerText.text = TacticalMapManager.tmm.settlementsStats[settlementType].buildingTime.ToString();

			// While a build runs this frame shows the turns left, and the UnderConstruction
			// tooltip reads the same value.
			if (ProvinceAccess.pa.SettlementUnderConstruction(settlementProvinceID))
			{
				underConstruction.gameObject.SetActive(true);
				turnsLeft.text = ProvinceAccess.pa.BuildingTimeLeft(settlementProvinceID).ToString();
			}
			else
			{
				underConstruction.gameObject.SetActive(false);
			}

			confirmUpgrade.gameObject.SetActive(false);
			cancelUpgrade.gameObject.SetActive(false);
			closeButton.gameObject.SetActive(true);
		}

		// Resets the panel to its anchor position every time it opens, so any earlier movement is
		// undone.
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		gameObject.SetActive(true);
	}

	/// <summary>
	/// Undoes what OpenPanel set up: overlay, open flag, cost preview and any visible tooltip, then
	/// hides the panel. Both cancel and close reach this method.
	/// </summary>
	public void ClosePanel()
	{
		darkPanel.Close();
		TacticalGUIManager.tgm.settlementPanelOpen = false;
		TacticalGUIManager.tgm.ResetTempCosts();
		OnPointerExit(null);
		gameObject.SetActive(false);
	}

	// Update is called once per frame
	void Update ()
	{

	}

	/// <summary>
	/// Hides whatever tooltip is showing, whichever object was left; the argument is never read.
	/// </summary>
	void OnPointerExit(GameObject hovered)
	{
		TacticalGUIManager.tgm.mmttp.HideTooltip();
	}

	/// <summary>
	/// Builds a tooltip from the hovered object's name. Names not listed here show nothing, so
	/// renaming a tracked object in the scene removes its tooltip.
	/// </summary>
	void OnPointerEnter(GameObject hovered)
	{
		// Matching is by exact string, so a case such as Iron Mine must match the scene object
		// name, not the field name.
		switch(hovered.name)
		{
			case "Command Post":
				// Each building case sends the object name as the title with the same two lines of
				// text. upgradeMode picks the text that matches what the panel is showing: maximum
				// growth in upgrade mode, count over maximum otherwise.
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] {});
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Barracks":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Guards Post":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Fortifications":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Scouts Post":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Farm":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Pastures":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Hunter's Lodge":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Fisherman":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Logging Camp":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Quarry":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Iron Mine":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Laboratory":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Infrastructures":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Market":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Tax Office":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			case "Temple":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "new max levelold max level" }, new bool[] { true, true }, new string[] { });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true }, new string[] { });
				}
				break;
			// Cost frames get a fixed label; the number itself is already on the panel.
			case "GoldCost":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Gold cost");
				break;
			case "WoodCost":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Wood cost");
				break;
			case "StoneCost":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Stone cost");
				break;
			case "IronCost":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Iron cost");
				break;
			// Checks again against the next level's costs at hover time, so the message follows
			// resources that changed after the panel opened.
			case "ConfirmButton":
				if (TacticalMapManager.tmm.CheckSettlementCost(settlementType + 1))
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Confirm");
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Not enough resources to upgrade");
				}
				break;
			case "CancelButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Cancel");
				break;
			case "CloseButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
				break;
			// The timer tooltip follows the same index as the panel: the next level in upgrade
			// mode and the shown level otherwise, with the build time passed as the value for #A.
			case "TimerFrame":
				if (upgradeMode)
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Settlement building time: #A t.", new string[] { TacticalMapManager.tmm.settlementsStats[settlementType + 1].buildingTime.ToString() });
				}
				else
				{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Settlement building time: #A t.", new string[] { TacticalMapManager.tmm.settlementsStats[settlementType].buildingTime.ToString() });
				}
				break;
			// Reads the turns left again from ProvinceAccess.pa for the stored province, rather
			// than reusing the text set when the panel opened.
			case "UnderConstruction":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Settlement under construction, turns left: #A t.", new string[] { ProvinceAccess.pa.BuildingTimeLeft(settlementProvinceID).ToString()});
				break;
		}
	}
}
