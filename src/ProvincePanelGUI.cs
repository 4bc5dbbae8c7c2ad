/*
 * Drives the province detail panel on the tactical map. OpenPanel reads one province through
 * ProvinceAccess and GameDataManager into labels, trend arrows, building counts, resource icons
 * and event buttons, and every other handler acts on the same provinceID. The guards slider splits
 * men between authority and attack/defense. Once a split is moved but not confirmed,
 * changeConfirmed is false, and each way out of the panel (close, next, previous, enter,
 * reinforce) stores its action in closingToConfirm and waits for the confirmation dialog;
 * ConfirmChanges applies the split before running that stored action. The tax slider writes taxes
 * straight back and rebuilds the tax modifiers, while troop recall is split into RecallTroops,
 * which picks the action and sets flags, and ConfirmRecallTroops, which acts on them. Init must
 * run once before any of this, since it wires every listener and hover tracker and then hides the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Linq;
using TMPro;

/// <summary>
/// MonoBehaviour on the panel object. Init and OpenPanel dereference its inspector fields without
/// null checks, so every reference used there must be assigned in the scene.
/// </summary>
public class ProvincePanelGUI : MonoBehaviour
{
	/// <summary>
	/// Province on show. OpenPanel sets it partway through its steps. Every later handler reads it,
	/// including the click lambdas wired in Init, which read it at click time, so one set of
	/// listeners serves whichever province is open.
	/// </summary>
	public int provinceID;
	private Province thisProvince;
	public Image provinceImage;
	public TextMeshProUGUI provinceName;
	public TextMeshProUGUI provinceDescription;
	public TextMeshProUGUI provinceGold;
	public TextMeshProUGUI provinceWood;
	public TextMeshProUGUI provinceStone;
	public TextMeshProUGUI provinceIron;
	public TextMeshProUGUI provinceGoldModifier;
	public TextMeshProUGUI provinceWoodModifier;
	public TextMeshProUGUI provinceStoneModifier;
	public TextMeshProUGUI provinceIronModifier;
	public TextMeshProUGUI provinceAttack;
	public TextMeshProUGUI provinceDefense;
	public TextMeshProUGUI provinceEspionage;
	public TextMeshProUGUI provinceAuthority;
	public TextMeshProUGUI provinceRebellion;
	public TextMeshProUGUI provinceHappiness;
	public TextMeshProUGUI provinceFood;
	public TextMeshProUGUI provincePopulation;
	public TextMeshProUGUI provinceResearch;
	public TextMeshProUGUI provinceAttackModifier;
	public TextMeshProUGUI provinceDefenseModifier;
	public TextMeshProUGUI provinceEspionageModifier;
	public TextMeshProUGUI provinceAuthorityModifier;
	public TextMeshProUGUI provinceRebellionModifier;
	public TextMeshProUGUI provinceHappinessModifier;
	public TextMeshProUGUI provinceFoodModifier;
	public TextMeshProUGUI provincePopulationModifier;
	public TextMeshProUGUI provinceResearchModifier;
	public RectTransform underConstruction;
	public Button closeButton;
    public Button enterButton;
	public Button relocateButton;
	public Button sendTroopsButton;
	public Button recallTroops;
	public Button assignGovernor;
	public Button removeGovernor;
	public Button governorButton;
	public GameObject officerPortrait;
	public RectTransform eventsButtonsPanel;
	public RectTransform noRebEvText;
	public Dictionary<int, RandomEvent> ranEvButtons;
	public Dictionary<int, RebelliousEvent> rebEvButtons;
	public Dictionary<int, GameObject> eventsButtons;
	/// <summary>
	/// Tooltip texts for event buttons. OnPointerEnter looks them up by the integer it parses from
	/// a hovered object's name when that object is tagged eventButton.
	/// </summary>
	public Dictionary<int, string> eventsTooltipsText;
	/// <summary>
	/// Actions that a pending guards split can hold back. ConfirmChanges switches on the value
	/// stored in closingToConfirm after the split is committed.
	/// </summary>
	public enum CC { closing, next, previous, sendReinforcements, moveHeadquarter, enterProvince };
	public string settlement;
	public string settlementTypeName;
	/// <summary>
	/// Each stat has a triplet of markers. Up and Down are arrows toggled from a trend code (1 up,
	/// 0 down, 2 neither), and Ev is shown when the province's matching event flag is set.
	/// </summary>
	public RectTransform attackUp;
	public RectTransform attackDown;
	public RectTransform attackEv;
	public RectTransform defenceUp;
	public RectTransform defenceDown;
	public RectTransform defenceEv;
	public RectTransform espionageUp;
	public RectTransform espionageDown;
	public RectTransform espionageEv;
	public RectTransform authorityUp;
	public RectTransform authorityDown;
	public RectTransform authorityEv;
	public RectTransform rebellionUp;
	public RectTransform rebellionDown;
	public RectTransform rebellionEv;
	public RectTransform happinessUp;
	public RectTransform happinessDown;
	public RectTransform happinessEv;
	public RectTransform populationUp;
	public RectTransform populationDown;
	public RectTransform populationEv;
	public RectTransform foodUp;
	public RectTransform foodDown;
	public RectTransform foodEv;
	/// <summary>
	/// Shown by OpenPanel when food production is below the required amount.
	/// </summary>
	public RectTransform starvation;
	public RectTransform researchUp;
	public RectTransform researchDown;
	public RectTransform researchEv;
	public RectTransform goldUp;
	public RectTransform goldDown;
	public RectTransform goldEv;
	public RectTransform woodUp;
	public RectTransform woodDown;
	public RectTransform woodEv;
	public RectTransform stoneUp;
	public RectTransform stoneDown;
	public RectTransform stoneEv;
	public RectTransform ironUp;
	public RectTransform ironDown;
	public RectTransform ironEv;
	/// <summary>
	/// Opened by OpenPanel and closed by Close and by the closing case of ConfirmChanges.
	/// </summary>
	public DarkPanelManager darkPanel;
	public Button infoButton;
	/// <summary>
	/// Five icon slots for natural resources. Init and the Resource1 to Resource5 tooltips use
	/// indexes 0 to 4, so the list needs at least five entries.
	/// </summary>
	public List<RectTransform> naturalResources;
	public RectTransform provinceResPanel;
	public RectTransform provinceResBGPanel;
	public Button quellRebellionButton;
	public void OpenQuellRebellion()
    {
		// Passes the current provinceID to quellRebellionUI. Init wires this method to
		// quellRebellionButton.
		TacticalGUIManager.tgm.quellRebellionUI.OpenPanel(provinceID);
    }
	/// <summary>
	/// Building level labels, each written by OpenPanel as level/maximum, in the order of its
	/// assignments: at1 is the command post through to at17, the temple. Init registers hover
	/// tracking on their parents, and the parents' names select the building tooltip.
	/// </summary>
	public TextMeshProUGUI at1;
	public TextMeshProUGUI at2;
	public TextMeshProUGUI at3;
	public TextMeshProUGUI at4;
	public TextMeshProUGUI at5;
	public TextMeshProUGUI at6;
	public TextMeshProUGUI at7;
	public TextMeshProUGUI at8;
	public TextMeshProUGUI at9;
	public TextMeshProUGUI at10;
	public TextMeshProUGUI at11;
	public TextMeshProUGUI at12;
	public TextMeshProUGUI at13;
	public TextMeshProUGUI at14;
	public TextMeshProUGUI at15;
	public TextMeshProUGUI at16;
	public TextMeshProUGUI at17;
	public TextMeshProUGUI guardsPercentage;
	public Image guardsIcon;
	public Slider guardsSlider;
	public Button confirmGuardsButton;
	public Button cancelGuardsButton;
	public TextMeshProUGUI turnsCounter;
	/// <summary>
	/// True while no guards split is pending. UpdateSliderChanges clears it, while ResetSlider and
	/// ConfirmSliderChange set it. The navigation handlers test it together with
	/// guardsSlider.interactable.
	/// </summary>
	public bool changeConfirmed = true;
	/// <summary>
	/// Raised around slider writes made by code, so ChangeSliderValue does not treat them as moves
	/// by the player.
	/// </summary>
	private bool sliderChangeFromCode;
	/// <summary>
	/// Decides whether ConfirmChanges goes on to run closingToConfirm after applying the split.
	/// OpenPanel and CheckSliderChange clear it; CheckSliderChangeAndClose sets it.
	/// </summary>
	private bool closing;
	/// <summary>
	/// Slider position written by InitSliderOnOpen: the negated MilitaryModifier.
	/// </summary>
	private int sliderValueOnOpen;
	public CC closingToConfirm;

	public RectTransform flamePanel;
	public RectTransform riotIcon;
	public RectTransform taxPanel;
	public RectTransform troopsOut;
	public RectTransform scoutsOut;
	public Button nextProvince;
	public Button previousProvince;
	public Button summaryButton;
	/// <summary>
	/// Sets the slider range and shows the stored split. The range is capped at 25 each way and by
	/// the stats it draws from. With attack 40, defense 18 and authority 10 (all without guards),
	/// maxP is 18 and minP is 10, so the slider runs from -10 to 18 and cannot take more than the
	/// weaker stat holds.
	/// </summary>
	public void UpdateTextValues()
    {
		int matt = ProvinceAccess.pa.MilitaryModifier(provinceID);
		int mppt = ProvinceAccess.pa.GuardsModifier(provinceID);
		int maxP = Mathf.Min(25, Mathf.Min(ProvinceAccess.pa.GetAttackNoGuards(provinceID), ProvinceAccess.pa.GetDefenseNoGuards(provinceID)));
		int minP = Mathf.Min(25, ProvinceAccess.pa.GetAuthorityNoGuards(provinceID));

		guardsSlider.maxValue = maxP;
		guardsSlider.minValue = -minP;

		// Each label shows the no-guards value plus the stored modifier: authority takes mppt,
		// while attack and defense both take matt.
		provinceAuthority.text = (ProvinceAccess.pa.GetAuthorityNoGuards(provinceID) + mppt).ToString() + "%";
		provinceAttack.text = (ProvinceAccess.pa.GetAttackNoGuards(provinceID) + matt).ToString() + "%";
		provinceDefense.text = (ProvinceAccess.pa.GetDefenseNoGuards(provinceID) + matt).ToString() + "%";

		// Positive numbers get a plus sign and others keep their own sign. So matt -5 with mppt 5
		// gives -5/+5, and 0 with 0 gives 0/0.
		string showatt1 = "";
		string showatt2 = "";
		if (matt > 0)
			showatt1 = "+";
		if (mppt > 0)
			showatt2 = "+";
		guardsPercentage.text = showatt1 + matt + "/" + showatt2 + mppt;

		// The icon fill maps the slider from its range onto 0..1. With a range of -10..18, a value
		// of 4 gives (4+10)/28 = 0.5.
		guardsIcon.fillAmount = Remap(guardsSlider.value, -minP, maxP, 0, 1);

	}
	/// <summary>
	/// Puts the slider at the negated MilitaryModifier, the position that matches the confirmed
	/// split, since UpdateSliderChanges turns a slider value v into a military change of -v. The
	/// flag wraps the write because setting Slider.value raises onValueChanged when the value
	/// changes; without the flag, the reset would run UpdateSliderChanges as if the player had
	/// moved the slider.
	/// </summary>
	public void InitSliderOnOpen()
    {
		sliderValueOnOpen = -ProvinceAccess.pa.MilitaryModifier(provinceID);
		sliderChangeFromCode = true;
		guardsSlider.value = sliderValueOnOpen;
		sliderChangeFromCode = false;
	}
	/// <summary>
	/// Prepares the guards slider on each panel opening: it resets the position, texts and range,
	/// hides Confirm and Cancel, and locks the slider behind the turn counter while CanChangeGuards
	/// is false. InitSliderOnOpen runs first because UpdateTextValues computes the icon fill from
	/// the current slider value.
	/// </summary>
	public void OnOpenGuardsSlider()
    {
		InitSliderOnOpen();
		UpdateTextValues();
		confirmGuardsButton.transform.parent.gameObject.SetActive(false);
		cancelGuardsButton.transform.parent.gameObject.SetActive(false);
		if (!ProvinceAccess.pa.CanChangeGuards(provinceID))
        {
			guardsSlider.interactable = false;
			turnsCounter.transform.parent.gameObject.SetActive(true);
			turnsCounter.text = ProvinceAccess.pa.GuardsCounter(provinceID).ToString();
		}
		else
        {
			guardsSlider.interactable = true;
			turnsCounter.transform.parent.gameObject.SetActive(false);
		}
		
	}
	/// <summary>
	/// Listener on guardsSlider.onValueChanged, wired in Init. Writes made by code are filtered out
	/// here.
	/// </summary>
	public void ChangeSliderValue()
    {

		if(!sliderChangeFromCode)
			UpdateSliderChanges();
	}
	/// <summary>
	/// Previews a split from the slider. The value is rounded up, so 3.4 becomes 4, giving
	/// authority +4 and attack and defense -4 (text -4/+4); -2.6 becomes -2, giving +2/-2. The
	/// texts start from the no-guards values, so the preview replaces the stored split on screen
	/// instead of adding to it.
	/// </summary>
	public void UpdateSliderChanges()
    {
		int switchValue = -Mathf.CeilToInt(guardsSlider.value);
		int authValue = Mathf.CeilToInt(guardsSlider.value);

		string showatt1 = "";
		string showatt2 = "";
		if (switchValue > 0)
			showatt1 = "+";
		if (authValue > 0)
			showatt2 = "+";
		guardsPercentage.text = showatt1 + switchValue + "/" + showatt2 +authValue;
		// The fill uses the slider's own limits, which UpdateTextValues set from the same caps.
		guardsIcon.fillAmount = Remap(guardsSlider.value, guardsSlider.minValue, guardsSlider.maxValue, 0, 1);

		provinceAuthority.text = (ProvinceAccess.pa.GetAuthorityNoGuards(provinceID) + authValue).ToString() + "%";
		provinceAttack.text = (ProvinceAccess.pa.GetAttackNoGuards(provinceID) + switchValue).ToString() + "%";
		provinceDefense.text = (ProvinceAccess.pa.GetDefenseNoGuards(provinceID) + switchValue).ToString() + "%";
		// Confirm and Cancel appear only when the rounded slider value differs from the negated
		// MilitaryModifier. changeConfirmed is cleared only when a change is currently allowed.
		if ( Mathf.CeilToInt(guardsSlider.value) != -ProvinceAccess.pa.MilitaryModifier(provinceID) )
        {
			confirmGuardsButton.transform.parent.gameObject.SetActive(true);
			cancelGuardsButton.transform.parent.gameObject.SetActive(true);
			if (ProvinceAccess.pa.CanChangeGuards(provinceID))
				changeConfirmed = false;
		}
        else
        {
			confirmGuardsButton.transform.parent.gameObject.SetActive(false);
			cancelGuardsButton.transform.parent.gameObject.SetActive(false);
			if (ProvinceAccess.pa.CanChangeGuards(provinceID))
				changeConfirmed = true;
		}
	}
	/// <summary>
	/// Handler for the Confirm button. closing is cleared, so a yes only applies the split and the
	/// panel stays open.
	/// </summary>
	public void CheckSliderChange()
    {
		closing = false;
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you confirm the distribution of your men, Sir? It wont be possible to change it again for 6 turns! Sir", ConfirmChanges);

	}
	/// <summary>
	/// Confirm path for navigation. closing is set so ConfirmChanges then runs closingToConfirm.
	/// Callers set closingToConfirm before this.
	/// </summary>
	public void CheckSliderChangeAndClose()
	{
		// closing is set before the dialog opens, and ConfirmChanges reads it when the answer
		// comes back.
		closing = true;
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you confirm the distribution of your men, Sir? It wont be possible to change it again for 6 turns! Sir", ConfirmChanges);

	}
	/// <summary>
	/// Handler for the Cancel button and the decline path of ConfirmChanges. The write is not
	/// wrapped in sliderChangeFromCode, so when the position actually changes, UpdateSliderChanges
	/// runs and hides the buttons. UpdateTextValues then redraws the texts from the stored
	/// modifiers, and the explicit lines make the hidden buttons and changeConfirmed hold even when
	/// the value did not change.
	/// </summary>
	public void ResetSlider()
    {
		guardsSlider.value = -ProvinceAccess.pa.MilitaryModifier(provinceID);
		UpdateTextValues();
		confirmGuardsButton.transform.parent.gameObject.SetActive(false);
		cancelGuardsButton.transform.parent.gameObject.SetActive(false);
		changeConfirmed = true;
	}
	/// <summary>
	/// Commits the slider's split through ProvinceAccess.SetGuards, with the authority change first
	/// and the military change second. It then locks the slider and shows the turns left from
	/// GuardsCounter.
	/// </summary>
	public void ConfirmSliderChange()
    {

		int switchValue = -Mathf.CeilToInt(guardsSlider.value);
		int authValue = Mathf.CeilToInt(guardsSlider.value);
		ProvinceAccess.pa.SetGuards(provinceID, authValue, switchValue);
		guardsSlider.interactable = false;
		turnsCounter.transform.parent.gameObject.SetActive(true);
		turnsCounter.text = ProvinceAccess.pa.GuardsCounter(provinceID).ToString();
		changeConfirmed = true;
	}
	public void ConfirmChanges(bool confirm)
    {
		if (confirm)
        {
			// The split is committed first. That makes changeConfirmed true and the slider
			// non-interactable, so the navigation methods run below take their direct branch
			// instead of raising the dialog again.
			ConfirmSliderChange();
			confirmGuardsButton.transform.parent.gameObject.SetActive(false);
			cancelGuardsButton.transform.parent.gameObject.SetActive(false);
			if (closing)
            {
				switch (closingToConfirm)
				{
					// Same steps as Close.
					case CC.closing:
						TacticalGUIManager.tgm.provincePanelOpen = false;
						TacticalGUIManager.tgm.mmttp.HideTooltip();
						gameObject.SetActive(false);

						if (TacticalGUIManager.tgm.eventPanelOpen)
							TacticalGUIManager.tgm.eventGUI.ClosePanel();
						if (TacticalGUIManager.tgm.officersScrollUIOpen)
							TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
						darkPanel.Close();
						settlementOpen = false;
						break;
					// Next and Previous call ClosePanel, which now closes at once, and then open
					// the neighbouring province.
					case CC.next:
						Next();
						break;
					case CC.previous:
						Previous();
						break;
					case CC.sendReinforcements:
						SendReinforcements();
						break;
					case CC.moveHeadquarter:
						RelocateHQ();
						break;
					// EnterProvince now passes its check and goes on to load the province scene.
					case CC.enterProvince:
						EnterProvince();
						break;
				}
			}
			

		}
        else
        {
			// On no, the split is discarded and the stored action is not run, so the player stays
			// on this panel.
			UpdateTextValues();
			ResetSlider();
		}


	}
	/// <summary>
	/// Linear rescale of value from [from1, to1] onto [from2, to2]; values outside the first range
	/// land outside the second. For example, 0 on -10..18 mapped to 0..1 gives 10/28, about 0.36.
	/// </summary>
	public float Remap(float value, float from1, float to1, float from2, float to2)
	{
		return (value - from1) / (to1 - from1) * (to2 - from2) + from2;
	}
	/// <summary>
	/// Shows previewed modifier changes beside the stats. modifiers[0] drives attack, defense and
	/// espionage; modifiers[1] drives authority, rebellion and happiness; modifiers[2] drives the
	/// four resources. The array needs at least three entries. Positive values are green and
	/// negative ones red; zero clears the text but leaves the last color.
	/// </summary>
	public void StatsPreview(int[] modifiers)
    {
        if (modifiers[0] != 0)
        {
			provinceAttackModifier.text = (modifiers[0] > 0) ? "(+" + modifiers[0] + "%)" : "(" + modifiers[0] + "%)";
			provinceAttackModifier.color = (modifiers[0] > 0) ? new Color32(0, 120, 0, 255) : new Color32 (150, 0, 0, 255);
		}
        else
        {
			provinceAttackModifier.text = "";
		}
		if (modifiers[0] != 0)
		{
			provinceDefenseModifier.text = (modifiers[0] > 0) ? "(+" + modifiers[0] + "%)" : "(" + modifiers[0] + "%)";
			provinceDefenseModifier.color = (modifiers[0] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceDefenseModifier.text = "";
		}
		if (modifiers[0] != 0)
		{
			provinceEspionageModifier.text = (modifiers[0] > 0) ? "(+" + modifiers[0] + "%)" : "(" + modifiers[0] + "%)";
			provinceEspionageModifier.color = (modifiers[0] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceEspionageModifier.text = "";
		}

		if (modifiers[1] != 0)
		{
			provinceAuthorityModifier.text = (modifiers[1] > 0) ? "(+" + modifiers[1] + "%)" : "(" + modifiers[1] + "%)";
			provinceAuthorityModifier.color = (modifiers[1] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceAuthorityModifier.text = "";
		}
		// Rebellion reads the authority modifier with its sign flipped: 5 shows (-5%) in green and
		// -5 shows (+5%) in red. Here the color marks good or bad, not the sign shown.
		if (modifiers[1] != 0)
		{
			provinceRebellionModifier.text = (modifiers[1] > 0) ? "(-" + modifiers[1] + "%)" : "(+" + Mathf.Abs(modifiers[1]) + "%)";
			provinceRebellionModifier.color = (modifiers[1] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceRebellionModifier.text = "";
		}
		if (modifiers[1] != 0)
		{
			provinceHappinessModifier.text = (modifiers[1] > 0) ? "(+" + modifiers[1] + "%)" : "(" + modifiers[1] + "%)";
			provinceHappinessModifier.color = (modifiers[1] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceHappinessModifier.text = "";
		}

		// Resource previews drop the brackets: 5 shows +5% and -5 shows -5%.
		if (modifiers[2] != 0)
		{
			provinceGoldModifier.text = (modifiers[2] > 0) ? "+" + modifiers[2] + "%" : modifiers[2] + "%";
			provinceGoldModifier.color = (modifiers[2] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceGoldModifier.text = "";
		}
		if (modifiers[2] != 0)
		{
			provinceWoodModifier.text = (modifiers[2] > 0) ? "+" + modifiers[2] + "%" : modifiers[2] + "%";
			provinceWoodModifier.color = (modifiers[2] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceWoodModifier.text = "";
		}
		if (modifiers[2] != 0)
		{
			provinceStoneModifier.text = (modifiers[2] > 0) ? "+" + modifiers[2] + "%" : modifiers[2] + "%";
			provinceStoneModifier.color = (modifiers[2] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceStoneModifier.text = "";
		}
		if (modifiers[2] != 0)
		{
			provinceIronModifier.text = (modifiers[2] > 0) ? "+" + modifiers[2] + "%" : modifiers[2] + "%";
			provinceIronModifier.color = (modifiers[2] > 0) ? new Color32(0, 120, 0, 255) : new Color32(150, 0, 0, 255);
		}
		else
		{
			provinceIronModifier.text = "";
		}
	}
	/// <summary>
	/// Empties all thirteen preview labels, including food, population and research, which
	/// StatsPreview does not write.
	/// </summary>
	public void CleanStatsPreview()
    {
		provinceAttackModifier.text = "";
		provinceDefenseModifier.text = "";
		provinceEspionageModifier.text = "";
		provinceAuthorityModifier.text = "";
		provinceRebellionModifier.text = "";
		provinceHappinessModifier.text = "";
		provinceFoodModifier.text = "";
		provincePopulationModifier.text = "";
		provinceResearchModifier.text = "";
		provinceGoldModifier.text = "";
		provinceWoodModifier.text = "";
		provinceStoneModifier.text = "";
		provinceIronModifier.text = "";
    }
	/// <summary>
	/// One-time setup. It creates the dictionaries, registers hover callbacks and click listeners,
	/// initialises each event button and both queue panels, centres the panel and hides it.
	/// AddListener appends rather than replaces, so a second call would make each click run its
	/// handler twice.
	/// </summary>
	public void Init () 
	{
		ranEvButtons = new Dictionary<int, RandomEvent>();
		rebEvButtons = new Dictionary<int, RebelliousEvent>();
		eventsButtons = new Dictionary<int, GameObject>();
		eventsTooltipsText = new Dictionary<int, string>();

		MouserPointerHandler.mph.AddMouseTracker(nextProvince.gameObject, OnPointerEnter, OnPointerExit);
		nextProvince.onClick.AddListener(() => NextProvince());

		MouserPointerHandler.mph.AddMouseTracker(previousProvince.gameObject, OnPointerEnter, OnPointerExit);
		previousProvince.onClick.AddListener(() => PreviousProvince());

		MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
		closeButton.onClick.AddListener(() => ClosePanel());

		MouserPointerHandler.mph.AddMouseTracker(queueButton.gameObject, OnPointerEnter, OnPointerExit);
		queueButton.onClick.AddListener(() => OpenQueues());

		MouserPointerHandler.mph.AddMouseTracker(governorBuildingOrdersButton.gameObject, OnPointerEnter, OnPointerExit);
		governorBuildingOrdersButton.onClick.AddListener(() => OpenPrioritiesQueue());
		
		MouserPointerHandler.mph.AddMouseTracker(quellRebellionButton.gameObject, OnPointerEnter, OnPointerExit);
		quellRebellionButton.onClick.AddListener(() => OpenQuellRebellion());

		MouserPointerHandler.mph.AddMouseTracker(guardsSlider.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(confirmGuardsButton.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(cancelGuardsButton.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(turnsCounter.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(taxSlider.gameObject, OnPointerEnter, OnPointerExit);

		// Each stat label's parent carries both the Button and the hover name. The lambdas read
		// provinceID when clicked, so they always open details for the province on show; the
		// strings are the stat names passed to statDetailsUI.OpenStatPanel.
		MouserPointerHandler.mph.AddMouseTracker(provinceGold.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceGold.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Gold production"));

		MouserPointerHandler.mph.AddMouseTracker(provinceWood.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceWood.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Wood production"));

		MouserPointerHandler.mph.AddMouseTracker(provinceStone.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceStone.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Stone production"));

		MouserPointerHandler.mph.AddMouseTracker(provinceIron.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceIron.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Iron production"));

		MouserPointerHandler.mph.AddMouseTracker(provinceAttack.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceAttack.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Attack"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceDefense.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceDefense.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Defense"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceEspionage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceEspionage.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Espionage"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceAuthority.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceAuthority.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Authority"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceRebellion.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceRebellion.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Rebellion"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceHappiness.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceHappiness.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Happiness"));
		
		MouserPointerHandler.mph.AddMouseTracker(provincePopulation.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provincePopulation.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Population"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceFood.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceFood.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Food"));
		
		MouserPointerHandler.mph.AddMouseTracker(provinceResearch.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		provinceResearch.transform.parent.gameObject.GetComponent<Button>().onClick.AddListener(() => TacticalGUIManager.tgm.statDetailsUI.OpenStatPanel(provinceID, "Research"));

		MouserPointerHandler.mph.AddMouseTracker(troopsOut.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(scoutsOut.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(relocateButton.gameObject, OnPointerEnter, OnPointerExit);
		relocateButton.onClick.AddListener(() => RelocateHQ());

		MouserPointerHandler.mph.AddMouseTracker(recallTroops.gameObject, OnPointerEnter, OnPointerExit);
		recallTroops.onClick.AddListener(() => RecallTroops());

		MouserPointerHandler.mph.AddMouseTracker(sendTroopsButton.gameObject, OnPointerEnter, OnPointerExit);
		sendTroopsButton.onClick.AddListener(() => Reinforce());

		MouserPointerHandler.mph.AddMouseTracker(enterButton.gameObject, OnPointerEnter, OnPointerExit);
		enterButton.onClick.AddListener(() => EnterProvince());

		MouserPointerHandler.mph.AddMouseTracker(summaryButton.gameObject, OnPointerEnter, OnPointerExit);
		summaryButton.onClick.AddListener(() => GoToSummary());

		// Hover tracking only. The parent names, such as Command Post, select the building tooltip
		// in OnPointerEnter.
		MouserPointerHandler.mph.AddMouseTracker(at1.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at2.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at3.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at4.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at5.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at6.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at7.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at8.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at9.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at10.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at11.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at12.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at13.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at14.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at15.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at16.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(at17.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

		MouserPointerHandler.mph.AddMouseTracker(riotIcon.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(assignGovernor.gameObject, OnPointerEnter, OnPointerExit);
		assignGovernor.onClick.AddListener(() => StartAssignGovernor());
		MouserPointerHandler.mph.AddMouseTracker(removeGovernor.gameObject, OnPointerEnter, OnPointerExit);
		removeGovernor.onClick.AddListener(() => RemoveGovernor());
		settlementButton.onClick.AddListener(() => ToggleSettlementPanel());
		MouserPointerHandler.mph.AddMouseTracker(settlementButton.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(upgradeSettlement.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(settlementSprite.gameObject, OnPointerEnter, OnPointerExit);
		// Fixed indexes 0 to 4, so naturalResources must hold at least five slots.
		MouserPointerHandler.mph.AddMouseTracker(naturalResources[0].gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(naturalResources[1].gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(naturalResources[2].gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(naturalResources[3].gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(naturalResources[4].gameObject, OnPointerEnter, OnPointerExit);
		upgradeSettlement.onClick.AddListener(() => OpenInfoSettlement(true));
		MouserPointerHandler.mph.AddMouseTracker(upgradeSettlement.gameObject, OnPointerEnter, OnPointerExit);
		closeSettlementPanel.onClick.AddListener(() => ToggleSettlementPanel());
		MouserPointerHandler.mph.AddMouseTracker(closeSettlementPanel.gameObject, OnPointerEnter, OnPointerExit);
		infoSettlement.onClick.AddListener(() => OpenInfoSettlement(false));
		MouserPointerHandler.mph.AddMouseTracker(infoSettlement.gameObject, OnPointerEnter, OnPointerExit);
		// Passes the two fields as they stand at click time, so the view follows the province
		// opened last.
		viewSettlement.onClick.AddListener(() => ViewSettlement(this.settlement, this.settlementTypeName));
		MouserPointerHandler.mph.AddMouseTracker(viewSettlement.gameObject, OnPointerEnter, OnPointerExit);

		// The slider listeners ignore the float argument and read the slider value themselves.
		taxSlider.onValueChanged.AddListener((float a) => OnTaxSliderChanged());

		guardsSlider.onValueChanged.AddListener((float a) => ChangeSliderValue());
		confirmGuardsButton.onClick.AddListener(() => CheckSliderChange());

		cancelGuardsButton.onClick.AddListener(() => ResetSlider());

		// The events list comes from the inspector. UpdateEvents later fills these buttons by
		// position.
		foreach (EventButton ev in events)
			ev.Init();

		// Places the panel at its anchor point, whatever its position in the editor.
		GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);

		governorButton.onClick.AddListener(() => OpenGovernor());
		MouserPointerHandler.mph.AddMouseTracker(governorButton.gameObject, OnPointerEnter, OnPointerExit);
		queuePanel.Init();
		prioritiesPanel.Init();
		// The panel starts hidden, and OpenPanel activates it.
		gameObject.SetActive(false);
	}

	public void GoToSummary()
    {
		// Goes through ClosePanel, so a pending guards split is routed to the confirmation dialog.
		// OnPointerExit ignores its argument, so null only hides the tooltip before the summary
		// opens.
		ClosePanel();
		OnPointerExit(null);
		ProvinceSummaryUI._manager.Open();
    }

	public TextMeshProUGUI taxPercentage;
	public Slider taxSlider;
	public void UpdateTaxSlider()
    {
		// Writing the value raises onValueChanged when it differs from the current one. So opening
		// a province whose tax differs from the last position runs OnTaxSliderChanged, which
		// rewrites the tax and rebuilds the tax modifiers.
		taxSlider.value = (float)ProvinceAccess.pa.GetTaxes(provinceID);
	}
	public void OnTaxSliderChanged()
	{
		// The label shows the raw slider value while the stored tax is rounded up, so 24.3 would
		// show 24.3% and store 25. HappinessModifierFromTaxes is called before UpdateTaxes, which
		// reads the province's taxPercentage and taxHappinessModifier, and happiness is redrawn
		// last.
		taxPercentage.text = taxSlider.value + "%";
		ProvinceAccess.pa.SetTaxes(provinceID, Mathf.CeilToInt(taxSlider.value));
		GameDataManager._gm.GetProvince(provinceID).HappinessModifierFromTaxes();
		UpdateTaxes();
		provinceHappiness.text = ProvinceAccess.pa.GetHappiness(provinceID).ToString() + "%";
	}
	public void UpdateTaxes()
    {
		// Swaps the provincial tax modifiers. The gold-production-percent and happiness-points
		// modifiers with modifierID 0 are removed before new ones, both labelled Taxes, are added
		// from the province's current tax values.
		GameDataManager._gm.GetProvince(provinceID).RemoveModifier(PropertyType.GoldProductionPercent, EffectType.provincial, modifierID: 0);
		GameDataManager._gm.GetProvince(provinceID).RemoveModifier(PropertyType.HappinessPoints, EffectType.provincial, modifierID: 0);
		GameDataManager._gm.GetProvince(provinceID).AddModifier(provinceID, PropertyType.GoldProductionPercent, EffectType.provincial, TimeType.norm, GameDataManager._gm.GetProvince(provinceID).taxPercentage, "Taxes", 1);
		GameDataManager._gm.GetProvince(provinceID).AddModifier(provinceID, PropertyType.HappinessPoints, EffectType.provincial, TimeType.norm, GameDataManager._gm.GetProvince(provinceID).taxHappinessModifier, "Taxes", 1);

		provinceGold.text = ProvinceAccess.pa.GetGoldProduction(provinceID).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		// Happiness is colored by the sign of its modifier: green above zero, red below, white at
		// zero.
		if (ProvinceAccess.pa.GetHappinessModifier(provinceID) > 0)
			provinceHappiness.color = Color.green;
		else if (ProvinceAccess.pa.GetHappinessModifier(provinceID) < 0)
			provinceHappiness.color = Color.red;
		else
			provinceHappiness.color = Color.white;
	}
	public void StartAssignGovernor()
    {
		// Sets assignGovernor on tgm and opens officersScrollUI with 1. AssignGovernor below takes
		// the chosen officer.
		TacticalGUIManager.tgm.assignGovernor = true;
		TacticalGUIManager.tgm.officersScrollUI.OpenPanel(1);
	}
	public void AssignGovernor(Officer officer)
    {
		// Reopening on the same province rebuilds the governor section, the buttons and the stats
		// with the new governor in place.
		GameDataManager._gm.GetProvince(provinceID).AssignGovernor(officer);
		OpenPanel(provinceID);
		
	}
	public void RemoveGovernor()
    {
		// The governor's family name replaces #A in the dialog text. OpenPanel only shows the
		// remove button when a governor exists.
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you want to remove Governor #A from his position?", new string[] { ProvinceAccess.pa.GetGovernor(provinceID).familyName }, ConfirmRemoveGovernor);

	}
	public void ConfirmRemoveGovernor(bool confirm)
    {
		// On yes, the governor is removed, the portrait cleared and the whole panel rebuilt
		// through OpenPanel.
		if (confirm)
        {
			GameDataManager._gm.GetProvince(provinceID).RemoveGovernor();
			portraitManager.CloseOfficer();
			OpenPanel(provinceID);

		}
	}
	public void OpenGovernor()
    {
		TacticalGUIManager.tgm.officerUI.OpenPanel(false, ProvinceAccess.pa.GetGovernor(provinceID));
	}
	[Header("Settlement")]
	public Image settlementSprite;
	public Button settlementButton;
	public Button closeSettlementPanel;
	public Button infoSettlement;
	public Button viewSettlement;
	public Image provinceSettlment;
	public Button upgradeSettlement;
	public bool onSettlementButton;
	public string SettlementForProvince;
	/// <summary>
	/// Mirrors the animator's open bool. Close also resets it to false.
	/// </summary>
	public bool settlementOpen;
	public Animator settlementPanelAnimator;
	/// <summary>
	/// Flips settlementOpen and the animator's open bool together. It then reruns the hover handler
	/// for settlementButton, so the tooltip switches between the open and close wording while the
	/// pointer is still over it.
	/// </summary>
	public void ToggleSettlementPanel()
    {
		if (settlementOpen)
        {
			settlementOpen = false;
			settlementPanelAnimator.SetBool("open", false);
        }
		else
        {
			settlementOpen = true;
			settlementPanelAnimator.SetBool("open", true);
		}
		OnPointerEnter(settlementButton.gameObject);
	}
	/// <summary>
	/// upgrade is true when called from upgradeSettlement and false from infoSettlement. Both open
	/// settlementUI with the province's settlement type.
	/// </summary>
	public void OpenInfoSettlement(bool upgrade)
    {
		TacticalGUIManager.tgm.settlementUI.OpenPanel(ProvinceAccess.pa.GetSettlementType(provinceID), provinceID, upgrade);
	}
	/// <summary>
	/// Init passes the sprite name first and the settlement name second. Only the second argument
	/// and provinceID reach viewSettlementPanel.
	/// </summary>
	public void ViewSettlement(string settlementTypeName, string settlementName)
	{
		TacticalGUIManager.tgm.viewSettlementPanel.OpenPanel(settlementName, provinceID);
	}
	/// <summary>
	/// Event buttons filled in order by UpdateEvents. Their number caps how many events the panel
	/// can show.
	/// </summary>
	public List<EventButton> events;
	/// <summary>
	/// Recreated empty on each OpenPanel.
	/// </summary>
	public Dictionary<int, int> buttonEventIndex;
	/// <summary>
	/// Cached by OpenPanel from OfficersManager.FreeOfficers. It sets the assign button's state and
	/// picks its tooltip.
	/// </summary>
	private bool freeGovernors;
	/// <summary>
	/// OpenPanel initialises it with the governor, and ConfirmRemoveGovernor clears it.
	/// </summary>
	public OfficerPortraitManager portraitManager;

	/// <summary>
	/// Rebuilds the whole panel for a province and shows it. It is also the refresh path after
	/// governor and troop changes, so it runs while the panel is already open. Steps before
	/// provinceID is assigned use the province argument directly.
	/// </summary>
	public void OpenPanel(int province)
	{
		// A new opening never carries over an action deferred by an earlier dialog.
		closing = false;
		TacticalMapManager.tmm.selectedProvince = GameDataManager._gm.GetProvince(province);
		if (TacticalGUIManager.tgm.newsUIOpen)
			TacticalGUIManager.tgm.newsUI.ClosePanel();
		darkPanel.Open();
		CleanStatsPreview();
		freeGovernors = OfficersManager._ofMan.FreeOfficers();
		// With a governor, the portrait and remove button are shown. Without one, the assign
		// button is shown instead, greyed and disabled when no officer is free.
		if (ProvinceAccess.pa.GetGovernor(province) != null)
		{
			governorButton.enabled = true;
			officerPortrait.SetActive(true);
			assignGovernor.gameObject.SetActive(false);
			removeGovernor.gameObject.SetActive(true);
			portraitManager.Init(ProvinceAccess.pa.GetGovernor(province));
		}
		else
		{
			governorButton.enabled = false;
			officerPortrait.SetActive(false);
			assignGovernor.gameObject.SetActive(true);
			if (freeGovernors)
			{
				assignGovernor.enabled = true;
				assignGovernor.GetComponent<Image>().color = Color.white;
			}
			else
			{
				assignGovernor.enabled = false;
				assignGovernor.GetComponent<Image>().color = Color.gray;
			}
			removeGovernor.gameObject.SetActive(false);
		}
		if (TacticalGUIManager.tgm.provincePanelUIOpen)
			TacticalGUIManager.tgm.provincePanelUI.ClosePanel();

		if (TacticalGUIManager.tgm.officersScrollUIOpen)
			TacticalGUIManager.tgm.officersScrollUI.ClosePanel();

		ScoutsOut(GameDataManager._gm.GetProvince(province).hasScoutsOut);
		TroopsOut(GameDataManager._gm.GetProvince(province).hasTroopsOut);
		buttonEventIndex = new Dictionary<int, int>();
		// provinceID is set here: after the steps that take province directly, and before
		// ProvinceAccessible, UpdateResources, UpdateEvents and the sliders, which all read the
		// field.
		provinceID = province;
		settlement = ProvinceAccess.pa.GetSettlementSpriteName(province);
		settlementTypeName = ProvinceAccess.pa.GetSettlementName(province);
		ProvinceAccessible();
		if (!ProvinceAccess.pa.CanUpgradeSettlement(province) )
        {
			upgradeSettlement.gameObject.SetActive(false);
		}else
			upgradeSettlement.gameObject.SetActive(true);

		// Relocation is blocked while a relocation is under way or when the HQ already sits in
		// this province. The RelocateHQ tooltip follows the same three cases.
		if (TacticalMapManager.tmm.asm.IsRelocating() )
			relocateButton.interactable = false;
		else if(ProvinceAccess.pa.HasHQ(province))
			relocateButton.interactable = false;
		else
			relocateButton.interactable = true;

		// Sending reinforcements needs a second player province, so with one or none the button is
		// disabled and grey.
		if (GameDataManager._gm.PlayerProvinces().Count <= 1)
		{
			sendTroopsButton.enabled = false;
			sendTroopsButton.interactable = false;
			sendTroopsButton.image.color = Color.gray;
		}
		else
		{
			sendTroopsButton.enabled = true;
			sendTroopsButton.interactable = true;
			sendTroopsButton.image.color = Color.white;
		}
		// The recall button is usable only while hasTroopsOut is set; its tooltip reads
		// isActiveAndEnabled, which follows enabled here.
		if (GameDataManager._gm.GetProvince(province).hasTroopsOut)
		{
			recallTroops.enabled = true;
			recallTroops.interactable = true;
			recallTroops.image.color = Color.white;
		}
		else
		{
			recallTroops.enabled = false;
			recallTroops.interactable = false;
			recallTroops.image.color = Color.gray;
		}
		// All five icons are hidden first, so a province with fewer resources shows no stale
		// icons. Each listed resource then fills the next slot in order. A name outside the five
		// cases shows its slot with whatever sprite it last had, and the list must not exceed the
		// slot count.
		foreach (RectTransform res in naturalResources)
			res.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).naturalResources.Count > 0)
		{
			provinceResPanel.gameObject.SetActive(true);
			int resIndex = 0;
			foreach (string naturalResource in ProvinceAccess.pa.GetNaturalResources(province))
			{
				naturalResources[resIndex].gameObject.SetActive(true);
				switch (naturalResource)
				{
					case "grasslands":
						naturalResources[resIndex].GetComponent<Image>().sprite = Ico._i.naturalResources[NaturalResource.GRASSLAND];
						break;
					case "stones":
						naturalResources[resIndex].GetComponent<Image>().sprite = Ico._i.naturalResources[NaturalResource.ROCKS];
						break;
					case "water bodies":
						naturalResources[resIndex].GetComponent<Image>().sprite = Ico._i.naturalResources[NaturalResource.WATER];
						break;
					case "ore deposits":
						naturalResources[resIndex].GetComponent<Image>().sprite = Ico._i.naturalResources[NaturalResource.ORE];
						break;
					case "forests":
						naturalResources[resIndex].GetComponent<Image>().sprite = Ico._i.naturalResources[NaturalResource.FOREST];
						break;
				}
				resIndex ++;
			}
		}
		else
			provinceResPanel.gameObject.SetActive(false);
		// Each building shows level/maximum, with the maximum taken from the settlement class: 2
		// command posts in a class allowing 3 reads 2/3.
		at1.text = ProvinceAccess.pa.CommandPost(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxCommandPost;
		at2.text = ProvinceAccess.pa.GuardsPost(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxGuardsPost;
		at3.text = ProvinceAccess.pa.Barracks(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxBarracks;
		at4.text = ProvinceAccess.pa.Fortification(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFortifications;
		at5.text = ProvinceAccess.pa.ScoutsPost(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxScoutsPost;
		at6.text = ProvinceAccess.pa.Farm(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFarm;
		at7.text = ProvinceAccess.pa.Pastures(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxPastures;
		at8.text = ProvinceAccess.pa.HuntingLodge(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxHuntersLodge;
		at9.text = ProvinceAccess.pa.Fisherman(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxFisherman;
		at10.text = ProvinceAccess.pa.LoggingCamp(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxLoggingCamp;
		at11.text = ProvinceAccess.pa.Quarry(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxQuarry;
		at12.text = ProvinceAccess.pa.Mine(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxIronMine;
		at13.text = ProvinceAccess.pa.Laboratory(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxLaboratory;
		at14.text = ProvinceAccess.pa.Infrastructures(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxInfrastructures;
		at15.text = ProvinceAccess.pa.Market(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxMarket;
		at16.text = ProvinceAccess.pa.TaxOffice(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxTaxOffice;
		at17.text = ProvinceAccess.pa.Temple(province).ToString() + "/" + ProvinceAccess.pa.GetSettlementClass(province).maxTemple;

		// The large image is loaded from Resources by the path ProvinceAccess returns. The small
		// icon comes from Ico._i.settlementIcon, keyed by the settlement type cast to
		// SettlementType.
		provinceSettlment.sprite = Resources.Load<Sprite>(ProvinceAccess.pa.GetSettlementSpriteFullPath(province));
		settlementSprite.sprite = Ico._i.settlementIcon[(SettlementType) ProvinceAccess.pa.GetSettlementType(province)];
		SettlementForProvince = ProvinceAccess.pa.GetSettlementName(province);

		// Both the template and the province name are localized, and then #A is replaced with the
		// name.
		provinceName.text = LocalizationManager.GetTranslation("Province of #A").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province))); 
		UpdateResources();
		// These attack and defense texts, like authority below, are overwritten later in this
		// method by OnOpenGuardsSlider, which shows the no-guards values plus the stored split.
		provinceAttack.text = ProvinceAccess.pa.GetAttack(province).ToString() + "%";
		// Trend codes: 1 shows the up arrow, 0 the down arrow and 2 neither. Any other value
		// leaves both arrows as the previous province left them. The same pattern repeats for
		// every stat below.
		int up = ProvinceAccess.pa.GetAttackUp(province);
		switch (up)
		{
			case 1:
				attackUp.gameObject.SetActive(true);
				attackDown.gameObject.SetActive(false);
				break;
			case 0:
				attackUp.gameObject.SetActive(false);
				attackDown.gameObject.SetActive(true);
				break;
			case 2:
				attackUp.gameObject.SetActive(false);
				attackDown.gameObject.SetActive(false);
				break;
		}
		provinceDefense.text = ProvinceAccess.pa.GetDefense(province).ToString() + "%";
		up = ProvinceAccess.pa.GetDefenseUp(province);
		switch (up)
		{
			case 1:
				defenceUp.gameObject.SetActive(true);
				defenceDown.gameObject.SetActive(false);
				break;
			case 0:
				defenceUp.gameObject.SetActive(false);
				defenceDown.gameObject.SetActive(true);
				break;
			case 2:
				defenceUp.gameObject.SetActive(false);
				defenceDown.gameObject.SetActive(false);
				break;
		}
		provinceEspionage.text = ProvinceAccess.pa.GetEspionage(province).ToString() + "%";
		up = ProvinceAccess.pa.GetEspionageUp(province);
		switch (up)
		{
			case 1:
				espionageUp.gameObject.SetActive(true);
				espionageDown.gameObject.SetActive(false);
				break;
			case 0:
				espionageUp.gameObject.SetActive(false);
				espionageDown.gameObject.SetActive(true);
				break;
			case 2:
				espionageUp.gameObject.SetActive(false);
				espionageDown.gameObject.SetActive(false);
				break;
		}
		provinceAuthority.text = ProvinceAccess.pa.GetAuthority(province).ToString() + "%";
		up = ProvinceAccess.pa.GetAuthorityUp(province);
		switch (up)
		{
			case 1:
				authorityUp.gameObject.SetActive(true);
				authorityDown.gameObject.SetActive(false);
				break;
			case 0:
				authorityUp.gameObject.SetActive(false);
				authorityDown.gameObject.SetActive(true);
				break;
			case 2:
				authorityUp.gameObject.SetActive(false);
				authorityDown.gameObject.SetActive(false);
				break;
		}
		provinceRebellion.text = ProvinceAccess.pa.GetRebelliousActivity(province).ToString() + "%";
		up = ProvinceAccess.pa.GetRebellionUp(province);
		switch (up)
		{
			case 1:
				rebellionUp.gameObject.SetActive(true);
				rebellionDown.gameObject.SetActive(false);
				break;
			case 0:
				rebellionUp.gameObject.SetActive(false);
				rebellionDown.gameObject.SetActive(true);
				break;
			case 2:
				rebellionUp.gameObject.SetActive(false);
				rebellionDown.gameObject.SetActive(false);
				break;
		}
		provinceHappiness.text = ProvinceAccess.pa.GetHappiness(province).ToString() + "%";
		up = ProvinceAccess.pa.GetHappinessUp(province);
		switch (up)
		{
			case 1:
				happinessUp.gameObject.SetActive(true);
				happinessDown.gameObject.SetActive(false);
				break;
			case 0:
				happinessUp.gameObject.SetActive(false);
				happinessDown.gameObject.SetActive(true);
				break;
			case 2:
				happinessUp.gameObject.SetActive(false);
				happinessDown.gameObject.SetActive(false);
				break;
		}
		provincePopulation.text = ProvinceAccess.pa.GetPopulation(province).ToString() + "/" + ProvinceAccess.pa.GetMaxPopulation(province);
		up = ProvinceAccess.pa.GetPopulationUp(province);
		switch (up)
		{
			case 1:
				populationUp.gameObject.SetActive(true);
				populationDown.gameObject.SetActive(false);
				break;
			case 0:
				populationUp.gameObject.SetActive(false);
				populationDown.gameObject.SetActive(true);
				break;
			case 2:
				populationUp.gameObject.SetActive(false);
				populationDown.gameObject.SetActive(false);
				break;
		}
		// Food shows production with the requirement in brackets. Starvation appears only when
		// production is below the requirement, so 10 (10) shows no marker and 9 (10) shows it.
		provinceFood.text = ProvinceAccess.pa.GetFoodProduction(province) + " (" + ProvinceAccess.pa.GetRequiredFoodProduction(province) + ")";
		if (ProvinceAccess.pa.GetFoodProduction(province) >= ProvinceAccess.pa.GetRequiredFoodProduction(province))
        {
			starvation.gameObject.SetActive(false);

		}
		else
        {
			starvation.gameObject.SetActive(true);

		}
		up = ProvinceAccess.pa.GetFoodUp(province);
		switch (up)
		{
			case 1:
				foodUp.gameObject.SetActive(true);
				foodDown.gameObject.SetActive(false);
				break;
			case 0:
				foodUp.gameObject.SetActive(false);
				foodDown.gameObject.SetActive(true);
				break;
			case 2:
				foodUp.gameObject.SetActive(false);
				foodDown.gameObject.SetActive(false);
				break;
		}
		provinceResearch.text = ProvinceAccess.pa.GetResearch(province).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		up = ProvinceAccess.pa.GetResearchUp(province);
		switch (up)
		{
			case 1:
				researchUp.gameObject.SetActive(true);
				researchDown.gameObject.SetActive(false);
				break;
			case 0:
				researchUp.gameObject.SetActive(false);
				researchDown.gameObject.SetActive(true);
				break;
			case 2:
				researchUp.gameObject.SetActive(false);
				researchDown.gameObject.SetActive(false);
				break;
		}
		// Ev markers follow the province's event flag for each stat.
		if (GameDataManager._gm.GetProvince(province).attackEv)
			attackEv.gameObject.SetActive(true);
		else
			attackEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).defenseEv)
			defenceEv.gameObject.SetActive(true);
		else
			defenceEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).espionageEv)
			espionageEv.gameObject.SetActive(true);
		else
			espionageEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).authorityEv)
			authorityEv.gameObject.SetActive(true);
		else
			authorityEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).rebellionEv)
			rebellionEv.gameObject.SetActive(true);
		else
			rebellionEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).happinessEv)
			happinessEv.gameObject.SetActive(true);
		else
			happinessEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).populationEv)
			populationEv.gameObject.SetActive(true);
		else
			populationEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).foodEv)
			foodEv.gameObject.SetActive(true);
		else
			foodEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).researchEv)
			researchEv.gameObject.SetActive(true);
		else
			researchEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).goldEv)
			goldEv.gameObject.SetActive(true);
		else
			goldEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).woodEv)
			woodEv.gameObject.SetActive(true);
		else
			woodEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).stoneEv)
			stoneEv.gameObject.SetActive(true);
		else
			stoneEv.gameObject.SetActive(false);
		if (GameDataManager._gm.GetProvince(province).ironEv)
			ironEv.gameObject.SetActive(true);
		else
			ironEv.gameObject.SetActive(false);
		// Events, the tax slider, the guards slider and the building button are refreshed last.
		// CheckValidityGuards then runs before the panel is marked open and shown.
		UpdateEvents();
		UpdateTaxSlider();
		OnOpenGuardsSlider();
		UpdateBuildingButton();
		ProvinceAccess.pa.CheckValidityGuards(province);
		TacticalGUIManager.tgm.provincePanelOpen = true;
		gameObject.SetActive(true);
	}
	/// <summary>
	/// Redraws the four resource productions and their trend arrows for provinceID, using the same
	/// 1/0/2 codes as OpenPanel. It needs provinceID to be set first.
	/// </summary>
	public void UpdateResources()
    {
		provinceGold.text = ProvinceAccess.pa.GetGoldProduction(provinceID).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		int up = ProvinceAccess.pa.GetGoldUp(provinceID);
		switch (up)
		{
			case 1:
				goldUp.gameObject.SetActive(true);
				goldDown.gameObject.SetActive(false);
				break;
			case 0:
				goldUp.gameObject.SetActive(false);
				goldDown.gameObject.SetActive(true);
				break;
			case 2:
				goldUp.gameObject.SetActive(false);
				goldDown.gameObject.SetActive(false);
				break;
		}
		provinceWood.text = ProvinceAccess.pa.GetWoodProduction(provinceID).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		up = ProvinceAccess.pa.GetWoodUp(provinceID);
		switch (up)
		{
			case 1:
				woodUp.gameObject.SetActive(true);
				woodDown.gameObject.SetActive(false);
				break;
			case 0:
				woodUp.gameObject.SetActive(false);
				woodDown.gameObject.SetActive(true);
				break;
			case 2:
				woodUp.gameObject.SetActive(false);
				woodDown.gameObject.SetActive(false);
				break;
		}
		provinceStone.text = ProvinceAccess.pa.GetStoneProduction(provinceID).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		up = ProvinceAccess.pa.GetStoneUp(provinceID);
		switch (up)
		{
			case 1:
				stoneUp.gameObject.SetActive(true);
				stoneDown.gameObject.SetActive(false);
				break;
			case 0:
				stoneUp.gameObject.SetActive(false);
				stoneDown.gameObject.SetActive(true);
				break;
			case 2:
				stoneUp.gameObject.SetActive(false);
				stoneDown.gameObject.SetActive(false);
				break;
		}
		provinceIron.text = ProvinceAccess.pa.GetIronProduction(provinceID).ToString() + "/" + LocalizationManager.GetTranslation("t.");
		up = ProvinceAccess.pa.GetIronUp(provinceID);
		switch (up)
		{
			case 1:
				ironUp.gameObject.SetActive(true);
				ironDown.gameObject.SetActive(false);
				break;
			case 0:
				ironUp.gameObject.SetActive(false);
				ironDown.gameObject.SetActive(true);
				break;
			case 2:
				ironUp.gameObject.SetActive(false);
				ironDown.gameObject.SetActive(false);
				break;
		}
	}
	/// <summary>
	/// Hands off to the confirmation dialog when a split is pending. closingToConfirm is set to
	/// closing here, so confirming closes the panel.
	/// </summary>
	public void ClosePanel()
    {
		if (guardsSlider.interactable && !changeConfirmed)
		{
			closingToConfirm = CC.closing;
			CheckSliderChangeAndClose();
		}
		else
		{
			Close();
		}
		
	}
	/// <summary>
	/// Hides the panel and whatever it opened: the tooltip, the event panel, the officer list and
	/// the dark overlay. settlementOpen is reset, so the settlement tooltip starts from the closed
	/// wording next time.
	/// </summary>
	public void Close()
	{
		TacticalGUIManager.tgm.provincePanelOpen = false;
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		gameObject.SetActive(false);

		if (TacticalGUIManager.tgm.eventPanelOpen)
			TacticalGUIManager.tgm.eventGUI.ClosePanel();
		if (TacticalGUIManager.tgm.officersScrollUIOpen)
			TacticalGUIManager.tgm.officersScrollUI.ClosePanel();
		darkPanel.Close();
		settlementOpen = false;
	}
	/// <summary>
	/// While the province is burning, the flame panel and riot icon are shown and the tax panel is
	/// hidden. Otherwise the reverse holds.
	/// </summary>
	public void ProvinceAccessible()
    {

		if (!ProvinceAccess.pa.IsBurning(provinceID))
        {
			flamePanel.gameObject.SetActive(false);
			riotIcon.gameObject.SetActive(false);
			taxPanel.gameObject.SetActive(true);
		}
		else
        {
			flamePanel.gameObject.SetActive(true);
			riotIcon.gameObject.SetActive(true);
			taxPanel.gameObject.SetActive(false);
		}
    }
	public void TroopsOut(bool areOut)
    {
		if (areOut)
			troopsOut.gameObject.SetActive(true);
		else
			troopsOut.gameObject.SetActive(false);
    }
	public void ScoutsOut(bool areOut)
    {
		if (areOut)
			scoutsOut.gameObject.SetActive(true);
		else
			scoutsOut.gameObject.SetActive(false);
	}
	public void OpenNextProvince(int province)
    {
		// Both wrappers open the given province with a full rebuild.
		OpenPanel(province);
    }
	public void OpenPreviousProvince(int province)
	{
		OpenPanel(province);
	}
	public void NextProvince()
    {
		// Handler for the next button. With a pending split the move waits on the dialog;
		// otherwise it happens at once. PreviousProvince below does the same.
		if (guardsSlider.interactable && !changeConfirmed)
        {
			closingToConfirm = CC.next;
			CheckSliderChangeAndClose();
		}
		else
        {
			Next();
        }

		
	}
	public void PreviousProvince()
	{
		if (guardsSlider.interactable && !changeConfirmed)
		{
			closingToConfirm = CC.previous;
			CheckSliderChangeAndClose();
		}
		else
        {
			Previous();
		}
	}
	/// <summary>
	/// Steps to the next player province and wraps around: with three provinces, index 2 goes back
	/// to index 0. ClosePanel runs first, so the old panels and overlay are closed before OpenPanel
	/// rebuilds. With a single province, the same one reopens.
	/// </summary>
	public void Next()
    {
		int index = GameDataManager._gm.IndexOfPlayerProvince(provinceID);

		int nextID=0;
		if (index != GameDataManager._gm.PlayerProvinces().Count() - 1)
		{
			nextID = GameDataManager._gm.GetPlayerProvince(index + 1);
			ClosePanel();
			OpenNextProvince(nextID);
		}
		else
		{
			ClosePanel();
			OpenNextProvince(GameDataManager._gm.GetPlayerProvince(0));
		}
	}
	/// <summary>
	/// Mirror of Next: index 0 wraps to the last player province at Count - 1. Here nextID holds a
	/// list index, not a province ID.
	/// </summary>
	public void Previous()
	{
		int index = GameDataManager._gm.IndexOfPlayerProvince(provinceID);

		int nextID=0;
		if (index > 0)
		{
			nextID = index - 1;
			ClosePanel();
			OpenPreviousProvince(GameDataManager._gm.GetPlayerProvince(nextID));
		}
		else
		{
			ClosePanel();
			OpenPreviousProvince(GameDataManager._gm.GetPlayerProvince(GameDataManager._gm.PlayerProvinces().Count() - 1));
		}
	}

	/// <summary>
	/// Clears every event button and then fills them in order: random events first, then activated
	/// rebellious events.
	/// </summary>
	public void UpdateEvents()
    {
		foreach (EventButton ev in events)
			ev.NotActive();
		int count = 0;
		// The empty test reads the activeEvents counter plus the random event count, not the
		// rebelliousEvents dictionary. When both are zero, the method returns before the
		// dictionary is read.
		if (GameDataManager._gm.GetProvince(provinceID).activeEvents + GameDataManager._gm.GetProvince(provinceID).activeRandomEvents.Count() > 0)
        {
			noRebEvText.gameObject.SetActive(false);
		}
		else
        {
			noRebEvText.gameObject.SetActive(true);
			return;
		}
			


		foreach(int q in GameDataManager._gm.GetProvince(provinceID).activeRandomEvents)
        {
			// A failure for one event, including running past the last button, is logged and
			// skipped. count rises only on success, so the filled buttons stay packed from the
			// start.
			try
			{
				events[count].InitRandomEvent(GameDataManager._gm.Events(false)[q]);
				count++;
			}
			catch (System.Exception e)
			{
				Debug.Log("Random event went banana ");
				Debug.Log(e);
			}
		}

		foreach (int q in GameDataManager._gm.GetProvince(provinceID).rebelliousEvents.Keys)
		{
			try
			{
				RebelliousEvent rev = GameDataManager._gm.GetProvince(provinceID).rebelliousEvents[q].rebEvent;
				// Only activated rebellious events take a button.
				if (rev.activated)
				{
					events[count].InitRebelliousEvent(rev);
					count++;
				}

			}
			catch (System.Exception e)
			{
				Debug.Log("Rebellious event went banana " + q);
				Debug.Log(e);
			}
		}
	}
	public void OpenEvent(RebelliousEvent rev)
    {
		TacticalGUIManager.tgm.eventGUI.OpenEventPanel(rev);
    }
	public void OpenRandomEvent(RandomEvent ran)
	{
		TacticalGUIManager.tgm.randomEventGUI.OpenPanel(ran);
	}
	/// <summary>
	/// Hover callback registered in Init. Objects tagged eventButton are looked up in
	/// eventsTooltipsText by their name parsed as an integer, so such names must be numeric keys
	/// present in the dictionary. All others are matched by GameObject name, so renaming an object
	/// in the scene drops its tooltip without error.
	/// </summary>
	private void OnPointerEnter(GameObject hovered)
    {
		if(hovered.tag == "eventButton")
        {
			TacticalGUIManager.tgm.mmttp.SetTooltip(eventsTooltipsText[int.Parse(hovered.name)]);
			return;
        }
		switch (hovered.name)
		{

			// With no governor, the frame shows no tooltip. Loyalty figures appear only when
			// loyaltyRevealed is set.
			case "GovernorFrame":
				if (ProvinceAccess.pa.GetGovernor(provinceID) != null)
				{
					if (ProvinceAccess.pa.GetGovernor(provinceID).loyaltyRevealed)
						TacticalGUIManager.tgm.mmttp.SetTooltip("Inspect Governor #A Loyalty: #B% (#C)", ProvinceAccess.pa.GetGovernor(provinceID).familyName, ProvinceAccess.pa.GetGovernor(provinceID).GetLoyalty().ToString(), ProvinceAccess.pa.GetGovernor(provinceID).loyaltyDescriptor);
					else
						TacticalGUIManager.tgm.mmttp.SetTooltip("Inspect Governor #A Loyalty: Unknown", ProvinceAccess.pa.GetGovernor(provinceID).familyName);

				}
				break;
			case "AssignGovernor":
				// Uses freeGovernors as cached by OpenPanel, in line with the button's grey state.
				if (freeGovernors)
					TacticalGUIManager.tgm.mmttp.SetTooltip("Assign a governor to this province");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("You have no free officers to assign as governor");
				break;
			case "RemoveGovernor":
				// Reads the governor's family name; this is reached only while the remove button
				// is shown, which OpenPanel ties to a governor being present.
				TacticalGUIManager.tgm.mmttp.SetTooltip("Remove #A from his position as governor", ProvinceAccess.pa.GetGovernor(provinceID).familyName);
				break;
			case "Gold":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Gold production (Click for details)",true);
				break;
			case "Wood":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Wood production (Click for details)",true);
				break;
			case "Stone":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Stone production (Click for details)",true);
				break;
			case "Iron":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Iron production (Click for details)",true);
				break;
			case "Attack":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Attack (Click for details)",true);
				break;
			case "Defense":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Defense (Click for details)",true);
				break;
			case "Espionage":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Espionage (Click for details)",true);
				break;
			case "Authority":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Authority (Click for details)",true);
				break;
			case "Rebellion":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Rebellious Activity (Click for details)",true);
				break;
			case "Happiness":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Happiness (Click for details)",true);
				break;
			case "Population":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Population (Click for details)", true);
				break;
			case "Food":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Food (Required) (Click for details)", true);
				break;
			case "Research":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Research points (Click for details)", true);
				break;
			case "TroopsOut":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Troops are out of the province",true);
				break;
			case "ScoutsOut":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Scouts are out of the province", true);
				break;
			// Mirrors the three cases OpenPanel uses for relocateButton.interactable.
			case "RelocateHQ":
				if (TacticalMapManager.tmm.asm.IsRelocating())
					TacticalGUIManager.tgm.mmttp.SetTooltip("Headquarters already on the move! Hic!");
				else if(relocateButton.interactable)
					TacticalGUIManager.tgm.mmttp.SetTooltip("HEADQUARTERS_MOVE_0");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("Hey genius, the headquarters are already here...");
				break;
			case "RecallTroops":
				// isActiveAndEnabled follows recallTroops.enabled, which OpenPanel ties to
				// hasTroopsOut. The attacking flag then chooses between the troop and
				// reinforcement wording.
				if (recallTroops.isActiveAndEnabled)
				{
					if (GameDataManager._gm.GetProvince(provinceID).attacking)
						TacticalGUIManager.tgm.mmttp.SetTooltip("Call back the troops!");
					else
						TacticalGUIManager.tgm.mmttp.SetTooltip("Call back the reinforcements!");
				}
					
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("Your troops are already in the province.");
				break;
			case "SendTroops":
				// sendTroopsButton.enabled is false when the player holds one province or none,
				// which selects the second text.
				if (sendTroopsButton.isActiveAndEnabled)
					TacticalGUIManager.tgm.mmttp.SetTooltip("SEND_REINFORCEMENTS_0");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("...this is your only province, where would you get reinforcements from?");
				break;
			// Building tooltips pass the hovered name and a level string, each flagged true. The
			// strings go to mmttp as they are.
			case "Command Post":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[]{ hovered.name,"levelmax level" },new bool[] { true, true });
				break;
			case "Guards Post":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Barracks":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Fortifications":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Scouts Post":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Farm":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Pastures":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Hunter's Lodge":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Fisherman":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Logging Camp":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Quarry":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Iron Mine":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Laboratory":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Infrastructures":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Market":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Tax Office":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });
				break;
			case "Temple":
				TacticalGUIManager.tgm.mmttp.SetTooltip(new string[] { hovered.name, "levelmax level" }, new bool[] { true, true });

				break;
			case "SettlementButton":
				if(settlementOpen)
					TacticalGUIManager.tgm.mmttp.SetTooltip("Close settlement panel");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("Open settlement panel");
				break;
			case "SettlementIcon":
				TacticalGUIManager.tgm.mmttp.SetTooltip(SettlementForProvince);
				break;
			// The slots map to the province's naturalResources in order, matching how OpenPanel
			// filled them.
			case "Resource1":
				TacticalGUIManager.tgm.mmttp.SetTooltip(ResourceText(GameDataManager._gm.GetProvince(provinceID).naturalResources[0]));
				break;
			case "Resource2":
				TacticalGUIManager.tgm.mmttp.SetTooltip(ResourceText(GameDataManager._gm.GetProvince(provinceID).naturalResources[1]));
				break;
			case "Resource3":
				TacticalGUIManager.tgm.mmttp.SetTooltip(ResourceText(GameDataManager._gm.GetProvince(provinceID).naturalResources[2]));
				break;
			case "Resource4":
				TacticalGUIManager.tgm.mmttp.SetTooltip(ResourceText(GameDataManager._gm.GetProvince(provinceID).naturalResources[3]));
				break;
			case "Resource5":
				TacticalGUIManager.tgm.mmttp.SetTooltip(ResourceText(GameDataManager._gm.GetProvince(provinceID).naturalResources[4]));
				break;
			case "UpgradeSettlementButton":
				if (ProvinceAccess.pa.SettlementUnderConstruction(provinceID))
					TacticalGUIManager.tgm.mmttp.SetTooltip("Settlement under construction");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("You can upgrade the settlement");
				break;
			case "CloseSettlement":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Close settlement panel");
				break;
			case "InfoSettlement":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Information about the settlement");
				break;
			case "ViewSettlement":
				// settlementTypeName is compared with the literal No settlement to choose the
				// wording.
				if (settlementTypeName != "No settlement")
					TacticalGUIManager.tgm.mmttp.SetTooltip("Visit settlement");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("No settlement to visit");
				break;
			case "CloseButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
				break;
			case "TaxPercentage":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Taxes : #A%", taxPercentage.text );
				break;
			case "PreviousButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Go to previous province");
				break;
			case "NextButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Go to next province");
				break;
			case "ProvincesSummary":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Provinces overview", true);
				break;
			case "RiotIcon":
				TacticalGUIManager.tgm.mmttp.SetTooltip("The communications with the province are temporary suspended due to the riots.");
				break;
			case "EnterButton":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Province view not yet implemented.");
				break;
			// The slider tooltip names the direction: right raises authority, matching positive
			// slider values in UpdateSliderChanges. A locked slider shows the turns left instead.
			case "SliderGuards":
				if(guardsSlider.interactable)
					TacticalGUIManager.tgm.mmttp.SetTooltipBelow("Distribute your men Right: Move men to the Guards (Authority+) Left: Move men to the Army (Attack&Defense+)");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("No further distribution allowed for #A turns.",ProvinceAccess.pa.GuardsCounter(provinceID).ToString());
				break;
			case "SliderTaxes":
				TacticalGUIManager.tgm.mmttp.SetTooltipBelow("Set the province taxes. (Default value 25%)");
				break;
			case "ConfirmGuards":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Confirm");
				break;
			case "CancelGuards":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Reset men distribution");
				break;
			case "CounterGuards":
				TacticalGUIManager.tgm.mmttp.SetTooltip("You can distribute your men again in #A turns.",ProvinceAccess.pa.GuardsCounter(provinceID).ToString());
				break;
			case "RebellionSolving":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Commander, shall we act to quell the Rebellious activity in the province?");
				break;
			case "BuildingQueue":
				// Direct orders depend on the HQ being in this province.
				if(ProvinceAccess.pa.HasHQ(provinceID))
					TacticalGUIManager.tgm.mmttp.SetTooltip("Commander, give direct building orders to the province.");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("You can only give direct building orders in the province where you currently stationed your Headquarters");
				break;
			case "BuildingPriorities":
				// The priorities tooltip follows governorBuildingOrdersButton.interactable, which
				// UpdateBuildingButton sets.
				if (governorBuildingOrdersButton.interactable)
					TacticalGUIManager.tgm.mmttp.SetTooltip("Send the list of building priorities orders to the Governor");
				else
					TacticalGUIManager.tgm.mmttp.SetTooltip("Ahem. How shall we give orders to the Governor if the province has no Governor?");
				break;
		}
	}
	/// <summary>
	/// Builds a resource tooltip: a localized There are #A line with the translated resource name,
	/// then one localized line per effect. For example, forests adds the Logging Camp and Hunter's
	/// Lodge lines. Names outside the five cases get only the first line.
	/// </summary>
	public string ResourceText(string res)
    {
		string txt = LocalizationManager.GetTranslation("There are #A in the province").Replace("#A", LocalizationManager.GetTranslation(res));
		switch (res)
        {
			case "stones":
				txt += "\n" + LocalizationManager.GetTranslation("Quarry asset construction allowed.");
				break;
			case "grasslands":
				txt += "\n" + LocalizationManager.GetTranslation("+3 base food production.");
				txt += "\n" + LocalizationManager.GetTranslation("Pastures asset construction allowed.");
				break;
			case "water bodies":
				txt += "\n" + LocalizationManager.GetTranslation("+2 base food production.");
				txt += "\n" + LocalizationManager.GetTranslation("Fisherman asset construction allowed.");
				break;
			case "forests":
				txt += "\n" + LocalizationManager.GetTranslation("Logging Camp asset construction allowed.");
				txt += "\n" + LocalizationManager.GetTranslation("Hunter's Lodge asset construction allowed.");
				break;
			case "ore deposits":
				txt += "\n" + LocalizationManager.GetTranslation("Iron Mine asset construction allowed.");
				break;
		}
		return txt;
    }
	private void OnPointerExit(GameObject hovered)
	{
		// Ignores its argument, so callers may pass null.
		TacticalGUIManager.tgm.mmttp.HideTooltip();
	}
	public void EnterProvince()
    {
		// Handler for the enter button, held back by a pending split in the same way as
		// ClosePanel.
		if (guardsSlider.interactable && !changeConfirmed)
		{
			closingToConfirm = CC.enterProvince;
			CheckSliderChangeAndClose();
		}
		else
		{
			EnterTheProvince();
		}
	}
	public void EnterTheProvince()
    {
		// Camera data is stored before the scene load starts. The loading screen is shown only
		// when LoadingScreensManager.lsm exists.
		GameDataManager._gm.StoreCameraData();

		if (LoadingScreensManager.lsm != null)
			LoadingScreensManager.lsm.ScreenOn("Entering " + ProvinceAccess.pa.GetName(provinceID));
		ScenesManager._sm.Load("ProvinceHQ", 1f);
	}
	/// <summary>
	/// State handed from RecallTroops to ConfirmRecallTroops through the dialog callback: which
	/// case was found and which action to drop. RecallTroops sets both flags before every dialog it
	/// opens.
	/// </summary>
	private bool attackingTroops;
	private bool reinforcementsOnTheWay;
	private AttackScoutAction toBeRecalled;
	/// <summary>
	/// Works out what to recall and asks for confirmation. An attacking province looks for a
	/// friendly military action that is not yet ready. Otherwise it looks for a reinforcement
	/// action not yet ready, and failing that it offers to recall troops stationed in
	/// provinceReinforced.
	/// </summary>
	public void RecallTroops()
    {
        if (GameDataManager._gm.GetProvince(provinceID).attacking)
        {
			reinforcementsOnTheWay = false;
			bool found = false;
			// Each match calls InitDialog and overwrites toBeRecalled, so with several matches
			// toBeRecalled ends as the last one.
			foreach (int q in GameDataManager._gm.GetProvince(provinceID).ongoingActions)
            {
				AttackScoutAction a = GameDataManager._gm.GetAction(q);

				if (a.type == ScoutModel.ActionType.MILITARY &&!a.hostile && !a.ready )
                {
					found = true;
					attackingTroops = true;
					toBeRecalled = a;
					TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you want to abort this combat action, Sir? (Battle costs refund: #A%)", new string[] { Difficulty.diff.mods.battleCostsRefunds.ToString() }, ConfirmRecallTroops);
				}
			}
			// When nothing can be cancelled, only a notice is shown, with no callback to
			// ConfirmRecallTroops.
			if (!found)
            {
				attackingTroops = false;
				TacticalGUIManager.tgm.dialogBox.InitNotificationDialog("The troops cannot be called back as they are about to fight!");
			}

				
		}
        else
        {
			attackingTroops = false;
			bool found = false;
			foreach (int q in GameDataManager._gm.GetProvince(provinceID).ongoingActions)
			{
				AttackScoutAction a = GameDataManager._gm.GetAction(q);

				if (a.sendingReinforcements  && !a.ready)
				{
					found = true;
					reinforcementsOnTheWay = true;
					toBeRecalled = a;
					TacticalGUIManager.tgm.dialogBox.InitDialog("Do you want to call back the reinforcements before they reach the destination?", ConfirmRecallTroops);
				}
			}
			if (!found)
			{
				// If building this dialog throws, RestoreTroopsOut is called instead and the
				// recall button is greyed out and disabled.
				try
				{
					reinforcementsOnTheWay = false;
					TacticalGUIManager.tgm.dialogBox.InitDialog("Do you want to call back the reinforcements from #A?", new string[] { ProvinceAccess.pa.GetName(GameDataManager._gm.GetProvince(provinceID).provinceReinforced) }, ConfirmRecallTroops);
				}
				catch (System.Exception e)
				{
					GameDataManager._gm.GetProvince(provinceID).RestoreTroopsOut();
					recallTroops.enabled = false;
					recallTroops.interactable = false;
					recallTroops.image.color = Color.gray;
					Debug.Log(e);
				}

			}

		}
    }
	/// <summary>
	/// The branches follow the flags set by RecallTroops. The else branch below runs when
	/// neither attackingTroops nor reinforcementsOnTheWay is set.
	/// </summary>
	public void ConfirmRecallTroops(bool confirmed)
    {
		if (confirmed)
        {
            // Attack case: the action is dropped from the global and province lists, and the
            // ongoing-actions panel is refreshed, or closed when it held at most one entry. The
            // map then aborts the movement.
            if (attackingTroops)
            {
				GameDataManager._gm.RemoveAction(toBeRecalled.actionID);
				GameDataManager._gm.GetProvince(provinceID).RemoveAction(toBeRecalled);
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
                
				TacticalMapManager.tmm.asm.AbortAttackScouting(toBeRecalled);
				toBeRecalled = null;
			}

            else if (reinforcementsOnTheWay)
            {
				// Reinforcements still travelling: same removal as above, then RestoreMilitary is
				// called with the action and hasTroopsOut is cleared.
				GameDataManager._gm.RemoveAction(toBeRecalled.actionID);
				GameDataManager._gm.GetProvince(provinceID).RemoveAction(toBeRecalled);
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
				TacticalMapManager.tmm.AddNews(3, "Reinforced recalled", "Reinforcement recalled");
				GameDataManager._gm.GetProvince(provinceID).RestoreMilitary(toBeRecalled);
				GameDataManager._gm.GetProvince(provinceID).hasTroopsOut = false;
				toBeRecalled = null;
			}
			else
			{
				// Stationed reinforcements: when the reinforced province holds an entry for this
				// province in reinforcementIDs, its attack and defense modifiers with that ID are
				// removed, the same ID is passed to RestoreMilitary here, and the entry is
				// deleted. Otherwise RestoreTroopsOut is called.
				if (GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).reinforcementIDs.ContainsKey(provinceID))
				{
					GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).RemoveModifier(PropertyType.LandAttackPercentModifier, EffectType.provincial, modifierID: GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).reinforcementIDs[provinceID]);
					GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).RemoveModifier(PropertyType.LandDefensePercentModifier, EffectType.provincial, modifierID: GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).reinforcementIDs[provinceID]);
					GameDataManager._gm.GetProvince(provinceID).RestoreMilitary(GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).reinforcementIDs[provinceID]);
					GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).reinforcementIDs.Remove(provinceID);
				}
				else
                {
					GameDataManager._gm.GetProvince(provinceID).RestoreTroopsOut();

				}
				
				// Both sides are cleared: this province's hasTroopsOut and the reinforced
				// province's hasReinforcements.
				GameDataManager._gm.GetProvince(provinceID).hasTroopsOut = false;
				TacticalMapManager.tmm.AddNews(3, "Reinforced recalled", "Reinforcement recalled");
				GameDataManager._gm.GetProvince(GameDataManager._gm.GetProvince(provinceID).provinceReinforced).hasReinforcements = false;
			}
			// Reopening rebuilds the recall and send buttons from the updated hasTroopsOut.
			OpenPanel(provinceID);
		}
	

	}
	public void RelocateHQ()
    {
		// Hands the province to the map's HQ relocation marker. relocateButton is interactable
		// only when no relocation is running and the HQ is elsewhere.
		TacticalMapManager.tmm.StartRelocatingHQMarker(provinceID);
	}
	public void Reinforce()
    {
        // Handler for the send-troops button, held back by a pending split like the other exits.
        if (guardsSlider.interactable && !changeConfirmed)
        {
			closingToConfirm = CC.sendReinforcements;
			CheckSliderChangeAndClose();
		}
        else
        {
			SendReinforcements();
		}
	}
	public void SendReinforcements()
	{
		// Starts the map's reinforcement marker from this province and calls
		// ShowPlayerMilitaryLabels with 2. It hides labelsUI when the provinces UI setting is
		// visible, then closes the panel through ClosePanel.
		TacticalMapManager.tmm.asm.StartReinforcementsMarker(provinceID);
		TacticalGUIManager.tgm.mlm.ShowPlayerMilitaryLabels(2);
		if (GameSettings.settings.IsProvincesUIVisible())
			TacticalGUIManager.tgm.labelsUI.Hide();
		ClosePanel();
	}

	/// <summary>
	/// queueButton opens direct building orders, and its tooltip depends on the HQ being in this
	/// province.
	/// </summary>
	public Button queueButton;
	public Button governorBuildingOrdersButton;
	public BuildingQueueUI queuePanel;
	public PriorityQueuesUI prioritiesPanel;
	/// <summary>
	/// With a governor, the priorities button is full size and usable; without one, it is shrunk to
	/// 0.8 and not interactable. The BuildingPriorities tooltip reads the resulting interactable.
	/// </summary>
	public void UpdateBuildingButton()
    {
		if (ProvinceAccess.pa.GetGovernor(provinceID) != null)
        {
			governorBuildingOrdersButton.transform.localScale = Vector3.one;
			governorBuildingOrdersButton.interactable = true;
		}
        else
        {
			governorBuildingOrdersButton.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			governorBuildingOrdersButton.interactable = false;
		}
    }
    public void OpenQueues()
    {
		// queuePanel and prioritiesPanel are initialised by Init and opened here for provinceID.
		queuePanel.OpenPanel(provinceID);
	}
	public void OpenPrioritiesQueue()
    {
		prioritiesPanel.Open(provinceID);
    }
}
