using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Facade over the hero record returned by GameDataManager._gm.Heimer(). The skill getters add the
/// matching modifier and clamp the sum to 0..100. The Ld/Tc/Em/Mn pairs read and write the raw
/// fields without clamping.
/// </summary>
public class MainCharacterManager : MonoBehaviour
{
	public static MainCharacterManager _mcm;

	private void Awake()
	{
	}

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	/// <summary>
	/// Singleton by first registration. The first instance to receive AwakenCompletedEvent becomes
	/// _mcm, and any later instance destroys its own GameObject. Before that event fires, _mcm is
	/// still null.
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
	/// Both the base value and the modifier count here. Example: empathy 90 and empathyMod 25 give
	/// 115, which clamps to 100. A negative modifier can pull the result down to 0 but never below.
	/// </summary>
	public int GetEmpathy()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().empathy + GameDataManager._gm.Heimer().empathyMod, 0, 100);
	}

	/// <summary>
	/// Only the base value is clamped and stored, not the modifier. So GetEmpathy can still differ
	/// from the stored empathy by empathyMod.
	/// </summary>
	public void AddToEmpathy(int mod)
	{
		int value = Mathf.Clamp(GameDataManager._gm.Heimer().empathy + mod, 0, 100);
		GameDataManager._gm.Heimer().empathy = value;
		GameDataManager._gm.Heimer().RefreshEmpathyBonuses();
	}

	public int GetLeadership()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().leadership + GameDataManager._gm.Heimer().leadershipMod, 0, 100);
	}

	public void AddToLeadership(int mod)
	{
		int value = Mathf.Clamp(GameDataManager._gm.Heimer().leadership + mod, 0, 100);
		GameDataManager._gm.Heimer().leadership = value;
		GameDataManager._gm.Heimer().RefreshLeadershipBonuses();
	}

	public int GetTactics()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().tactics + GameDataManager._gm.Heimer().tacticsMod, 0, 100);
	}

	public void AddToTactics(int mod)
	{
		int value = Mathf.Clamp(GameDataManager._gm.Heimer().tactics + mod, 0, 100);
		GameDataManager._gm.Heimer().tactics = value;
		GameDataManager._gm.Heimer().RefreshTacticsBonuses();
	}

	public int GetManagement()
	{
		return Mathf.Clamp(GameDataManager._gm.Heimer().management + GameDataManager._gm.Heimer().managementMod, 0, 100);
	}

	public void AddToManagement(int mod)
	{
		int value = Mathf.Clamp(GameDataManager._gm.Heimer().management + mod, 0, 100);
		GameDataManager._gm.Heimer().management = value;
		GameDataManager._gm.Heimer().RefreshManagementBonuses();
	}

	public int GetLuck()
	{
		// The luck modifier comes from GameDataManager.LuckModifierRE() rather than from a field
		// on the hero. The total is clamped like the skills.
		return Mathf.Clamp(GameDataManager._gm.Heimer().luck + GameDataManager._gm.LuckModifierRE(), 0, 100);
	}

	public void AddToLuck(int mod)
	{
		// AddToLuck refreshes no bonuses, unlike the skill adders.
		GameDataManager._gm.Heimer().luck = Mathf.Clamp(GameDataManager._gm.Heimer().luck + mod, 0, 100);
	}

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

	private void Update()
	{
		// Holding LeftShift and pressing RightShift recomputes every bonus group at once.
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
	/// Each relation is kept within 0..100, so a large negative mod bottoms out at 0.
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
		GameDataManager._gm.Heimer().AddExperience(GameDataManager._gm.Heimer().rank + exp);
	}

	/// <summary>
	/// Skill check. The roll is 0..100 inclusive, because the int overload of Random.Range excludes
	/// its maximum. Luck is subtracted from the roll, so higher luck makes success easier. Example:
	/// luck 20 and empathy 50 succeed when the roll is below 70, which covers rolls 0..69 (70 of
	/// 101 outcomes). Any stat name outside the four cases returns false.
	/// </summary>
	public bool CheckOnStat(string stat)
	{
		int roll = Random.Range(0, 101);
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
/// <summary>
/// Cost tooltip that follows the mouse and is pushed back inside the GUI camera's viewport. Sizes
/// are measured one frame after NewTooltip, in LayoutInit, and the text stays transparent until the
/// coroutine makes it visible.
/// </summary>
public class MainMapCostTooltip : MonoBehaviour
{
	public int horizontalPadding;

	public int verticalPadding;

	public TextMeshProUGUI thisText;

	public RectTransform bgImage;

	private Image bgImageSource;

	private bool firstUpdate;

	private bool inside;

	private int canvasMode;

	private RenderMode GUIMode;

	public Camera GUICamera;

	private Vector3 lowerLeft;

	private Vector3 upperRight;

	private float currentYScaleFactor;

	private float currentXScaleFactor;

	private float defaultYOffset;

	private float defaultXOffset;

	private float tooltipRealHeight;

	private float tooltipRealWidth;

	public bool mainMap;

	private bool alwaysBelow;

	public TextMeshProUGUI gold;

	public TextMeshProUGUI wood;

	public TextMeshProUGUI stone;

	public TextMeshProUGUI iron;

	public Image goldImage;

	public Image woodImage;

	public Image stoneImage;

	public Image ironImage;

	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	public void InitDependencies()
	{
		EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
	}

	/// <summary>
	/// Event-driven setup. The render mode is read from the canvas two levels up, and the tooltip's
	/// parent starts inactive and hidden. It also registers itself as the tactical GUI's cost
	/// tooltip.
	/// </summary>
	private void InitCall(InitCompletedEvent e)
	{
		if (GUICamera == null)
		{
			GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		}
		GUIMode = base.transform.parent.parent.GetComponent<Canvas>().renderMode;
		bgImageSource = bgImage.GetComponent<Image>();
		inside = false;
		HideTooltipVisibility();
		base.transform.parent.gameObject.SetActive(false);
		TacticalGUIManager.tgm.mmcttp = this;
	}

	/// <summary>
	/// Manual setup for use without the event. It assumes a camera-space canvas instead of reading
	/// the canvas.
	/// </summary>
	public void InitCall()
	{
		if (GUICamera == null)
		{
			GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		}
		GUIMode = RenderMode.ScreenSpaceCamera;
		bgImageSource = bgImage.GetComponent<Image>();
		inside = false;
		HideTooltipVisibility();
		base.transform.parent.gameObject.SetActive(false);
	}

	/// <summary>
	/// Overlay setup. It does not look up GUICamera, yet placement still calls GUICamera, so the
	/// field must already be assigned.
	/// </summary>
	public void InitScreenSpace()
	{
		GUIMode = RenderMode.ScreenSpaceOverlay;
		bgImageSource = bgImage.GetComponent<Image>();
		inside = false;
		HideTooltipVisibility();
		base.transform.parent.gameObject.SetActive(false);
	}

	private void InitDependencies(InitDependenciesEvent e)
	{
		TacticalGUIManager.tgm.mmcttp = this;
	}

	/// <summary>
	/// The text is a localization key. A literal backslash-n sequence in the translation becomes a
	/// real line break. Each resource icon turns red when TacticalMapManager reports the amount as
	/// unaffordable, and white otherwise. Zero costs are shown as "0".
	/// </summary>
	public void SetTooltip(string text, int gold, int wood, int stone, int iron)
	{
		alwaysBelow = false;
		NewTooltip();
		thisText.text = I2.Loc.LocalizationManager.GetTranslation(text).Replace("\\n", "\n");
		this.gold.text = gold.ToString();
		this.wood.text = wood.ToString();
		this.stone.text = stone.ToString();
		this.iron.text = iron.ToString();
		if (!TacticalMapManager.tmm.CheckGold(gold))
		{
			goldImage.color = Color.red;
		}
		else
		{
			goldImage.color = Color.white;
		}
		if (!TacticalMapManager.tmm.CheckWood(wood))
		{
			woodImage.color = Color.red;
		}
		else
		{
			woodImage.color = Color.white;
		}
		if (!TacticalMapManager.tmm.CheckStone(stone))
		{
			stoneImage.color = Color.red;
		}
		else
		{
			stoneImage.color = Color.white;
		}
		if (!TacticalMapManager.tmm.CheckIron(iron))
		{
			ironImage.color = Color.red;
		}
		else
		{
			ironImage.color = Color.white;
		}
		switch (GUIMode)
		{
		case RenderMode.ScreenSpaceOverlay:
			OnScreenOverlaySpace();
			break;
		case RenderMode.ScreenSpaceCamera:
			OnScreenSpaceCamera();
			break;
		}
	}

	public void UpdateText(string text)
	{
		thisText.text = text.Replace("\\n", "\n");
	}

	/// <summary>
	/// Replaces #A..#D with the first four values in order. Extra values are ignored, and an empty
	/// array leaves the text unchanged apart from line breaks. The patterns hold no regex
	/// metacharacters, so they match literally.
	/// </summary>
	public void UpdateText(string text, int[] values)
	{
		string result = text;
		if (values.Length > 0)
		{
			for (int i = 0; i < values.Length; i++)
			{
				if (i == 0)
				{
					result = Regex.Replace(result, "#A", values[0].ToString());
				}
				if (i == 1)
				{
					result = Regex.Replace(result, "#B", values[1].ToString());
				}
				if (i == 2)
				{
					result = Regex.Replace(result, "#C", values[2].ToString());
				}
				if (i == 3)
				{
					result = Regex.Replace(result, "#D", values[3].ToString());
				}
			}
		}
		thisText.text = result.Replace("\\n", "\n");
	}

	/// <summary>
	/// Joins the lines with newlines, with no leading newline before the first. An empty array
	/// yields empty text.
	/// </summary>
	public void SetTooltip(string[] texts)
	{
		HideTooltip();
		NewTooltip();
		string combined = "";
		int index = 0;
		foreach (string line in texts)
		{
			if (index == 0)
			{
				combined += line.Replace("\\n", "\n");
			}
			else
			{
				combined = combined + "\n" + line.Replace("\\n", "\n");
			}
			index++;
		}
		thisText.text = combined;
		RenderMode renderMode = GUIMode;
		if (renderMode != RenderMode.ScreenSpaceOverlay)
		{
			if (renderMode == RenderMode.ScreenSpaceCamera)
			{
				OnScreenSpaceCamera();
			}
		}
		else
		{
			OnScreenOverlaySpace();
		}
	}

	/// <summary>
	/// The text is shown as given, with no localization and no line-break conversion. The test flag
	/// is not read.
	/// </summary>
	public void SetTooltip(string text, bool test)
	{
		HideTooltip();
		NewTooltip();
		thisText.text = text;
		switch (GUIMode)
		{
		case RenderMode.ScreenSpaceOverlay:
			OnScreenOverlaySpace();
			break;
		case RenderMode.ScreenSpaceCamera:
			OnScreenSpaceCamera();
			break;
		}
	}

	/// <summary>
	/// Coordinates move between viewport and screen space so the edge checks can use pixels.
	/// Horizontal: if the right half-width passes upperRight.x, the tooltip shifts left by the
	/// overflow. Then it is checked again on the left side. Example: mouse at x 1900, width 400,
	/// pivot 0.5 and screen right edge 1920 gives 2100. That shifts left by 180 to 1720.
	/// </summary>
	public void OnScreenSpaceCamera()
	{
		Vector3 position = GUICamera.ScreenToViewportPoint(Input.mousePosition);
		float xShift = 0f;
		float yShift = 0f;
		float x;
		x = GUICamera.ViewportToScreenPoint(position).x + tooltipRealWidth * bgImage.pivot.x;
		if (x > upperRight.x)
		{
			xShift = upperRight.x - x;
			Vector3 rightEdge = new Vector3(GUICamera.ViewportToScreenPoint(position).x + xShift, 0f, 0f);
			position.x = GUICamera.ScreenToViewportPoint(rightEdge).x;
		}
		x = GUICamera.ViewportToScreenPoint(position).x - tooltipRealWidth * bgImage.pivot.x;
		if (x < lowerLeft.x)
		{
			xShift = 0f - (lowerLeft.x - x);
			Vector3 leftEdge = new Vector3(GUICamera.ViewportToScreenPoint(position).x - xShift, 0f, 0f);
			position.x = GUICamera.ScreenToViewportPoint(leftEdge).x;
		}
		float y;
		// This test subtracts half-height minus full height, so it triggers before the box itself
		// reaches the top edge.
		y = GUICamera.ViewportToScreenPoint(position).y - (bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y - tooltipRealHeight);
		// alwaysBelow skips the top test and always drops the box by 1.6 tooltip heights below the
		// default offset.
		if (alwaysBelow)
		{
			yShift = defaultYOffset - tooltipRealHeight * 1.6f;
			Vector3 belowPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(belowPoint).y;
		}
		else if (y > upperRight.y)
		{
			float overflowTop = upperRight.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			// A large overflow is applied directly. A small one flips the box downward by about
			// two heights.
			if (overflowTop > defaultYOffset * 0.75f)
			{
				yShift = overflowTop;
			}
			else
			{
				yShift = defaultYOffset - tooltipRealHeight * 2f;
			}
			Vector3 topPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(topPoint).y;
		}
		y = GUICamera.ViewportToScreenPoint(position).y - bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
		// A bottom overflow is pushed up by exactly the overflow when small, otherwise by two
		// heights.
		if (y < lowerLeft.y)
		{
			float overflowBottom = lowerLeft.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			if (overflowBottom < defaultYOffset * 0.75f - tooltipRealHeight)
			{
				yShift = overflowBottom;
			}
			else
			{
				yShift = tooltipRealHeight * 2f;
			}
			Vector3 bottomPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(bottomPoint).y;
		}
		// Camera-space canvases need world coordinates, so the final point goes through
		// ViewportToWorldPoint with z forced to 0.
		base.transform.parent.transform.position = new Vector3(GUICamera.ViewportToWorldPoint(position).x, GUICamera.ViewportToWorldPoint(position).y, 0f);
		base.transform.parent.gameObject.SetActive(true);
		inside = true;
	}

	/// <summary>
	/// Same as the camera version, minus the alwaysBelow branch. The final position is written in
	/// screen pixels, as overlay canvases expect.
	/// </summary>
	public void OnScreenOverlaySpace()
	{
		Vector3 position = GUICamera.ScreenToViewportPoint(Input.mousePosition);
		float xShift = 0f;
		float yShift = 0f;
		float x;
		x = GUICamera.ViewportToScreenPoint(position).x + tooltipRealWidth * bgImage.pivot.x;
		if (x > upperRight.x)
		{
			xShift = upperRight.x - x;
			Vector3 rightEdge = new Vector3(GUICamera.ViewportToScreenPoint(position).x + xShift, 0f, 0f);
			position.x = GUICamera.ScreenToViewportPoint(rightEdge).x;
		}
		x = GUICamera.ViewportToScreenPoint(position).x - tooltipRealWidth * bgImage.pivot.x;
		if (x < lowerLeft.x)
		{
			xShift = 0f - (lowerLeft.x - x);
			Vector3 leftEdge = new Vector3(GUICamera.ViewportToScreenPoint(position).x - xShift, 0f, 0f);
			position.x = GUICamera.ScreenToViewportPoint(leftEdge).x;
		}
		float y;
		y = GUICamera.ViewportToScreenPoint(position).y - (bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y - tooltipRealHeight);
		if (y > upperRight.y)
		{
			float overflowTop = upperRight.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			if (overflowTop > defaultYOffset * 0.75f)
			{
				yShift = overflowTop;
			}
			else
			{
				yShift = defaultYOffset - tooltipRealHeight * 2f;
			}
			Vector3 topPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(topPoint).y;
		}
		y = GUICamera.ViewportToScreenPoint(position).y - bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
		if (y < lowerLeft.y)
		{
			float overflowBottom = lowerLeft.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			if (overflowBottom < defaultYOffset * 0.75f - tooltipRealHeight)
			{
				yShift = overflowBottom;
			}
			else
			{
				yShift = tooltipRealHeight * 2f;
			}
			Vector3 bottomPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(bottomPoint).y;
		}
		base.transform.parent.transform.position = new Vector3(GUICamera.ViewportToScreenPoint(position).x, GUICamera.ViewportToScreenPoint(position).y, 0f);
		base.transform.parent.gameObject.SetActive(true);
		inside = true;
	}

	public void HideTooltip()
	{
		// Unity's equality treats a destroyed component as null, so a call after destruction does
		// nothing.
		if (this != null)
		{
			base.transform.parent.gameObject.SetActive(false);
			inside = false;
			HideTooltipVisibility();
		}
	}

	/// <summary>
	/// LayoutInit runs every frame but only does work once per NewTooltip. While inside, the
	/// tooltip is repositioned each frame to track the mouse.
	/// </summary>
	private void Update()
	{
		LayoutInit();
		if (inside)
		{
			if (GUIMode == RenderMode.ScreenSpaceCamera)
			{
				OnScreenSpaceCamera();
			}
			else if (GUIMode == RenderMode.ScreenSpaceOverlay)
			{
				OnScreenOverlaySpace();
			}
		}
	}

	/// <summary>
	/// Measures after the layout has had a frame to size bgImage. Example: a sizeDelta.y of 100
	/// with a Y scale of 1.5 gives a real height of 150, and with pivot 0.5 a default Y offset of
	/// 75.
	/// </summary>
	private void LayoutInit()
	{
		if (!firstUpdate)
		{
			return;
		}
		firstUpdate = false;
		defaultYOffset = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
		defaultXOffset = bgImage.sizeDelta.x * currentXScaleFactor * bgImage.pivot.x;
		tooltipRealHeight = bgImage.sizeDelta.y * currentYScaleFactor;
		tooltipRealWidth = bgImage.sizeDelta.x * currentXScaleFactor;
		StartCoroutine(ActivateTooltipVisibility());
	}

	/// <summary>
	/// The screen bounds and scale factors are captured per tooltip, so resolution changes apply on
	/// the next show. The scale is the screen size over the CanvasScaler reference, for example
	/// 1080 / 720 = 1.5. The root must carry a CanvasScaler.
	/// </summary>
	private void NewTooltip()
	{
		firstUpdate = true;
		lowerLeft = GUICamera.ViewportToScreenPoint(new Vector3(0f, 0f, 0f));
		upperRight = GUICamera.ViewportToScreenPoint(new Vector3(1f, 1f, 0f));
		currentYScaleFactor = (float)Screen.height / base.transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
		currentXScaleFactor = (float)Screen.width / base.transform.root.GetComponent<CanvasScaler>().referenceResolution.x;
	}

	public IEnumerator ActivateTooltipVisibility()
	{
		// A zero-second realtime wait still defers to a later frame and ignores timeScale. The
		// text is then made opaque, and the background is set to 0.9 alpha before the forced
		// layout rebuild.
		yield return new WaitForSecondsRealtime(0f);
		Color color = thisText.color;
		thisText.color = new Color(color.r, color.g, color.b, 1f);
		bgImageSource.color = new Color(bgImageSource.color.r, bgImageSource.color.g, bgImageSource.color.b, 0.9f);
		LayoutRebuilder.ForceRebuildLayoutImmediate(bgImage);
	}

	/// <summary>
	/// Only the text alpha is cleared. The background keeps its color.
	/// </summary>
	public void HideTooltipVisibility()
	{
		Color color = thisText.color;
		thisText.color = new Color(color.r, color.g, color.b, 0f);
	}
}
/// <summary>
/// Scene-persistent store for main-map camera state and scouting data. The same singleton rule
/// applies: the first instance keeps _dataStorage, and duplicates destroy themselves.
/// </summary>
public class MainMapData : MonoBehaviour
{
	public static MainMapData _dataStorage;

	public Vector3 cameraPosition;

	public float orthographicSize;

	public bool allActionsSolved = true;

	public List<EspionageNews> espionageNews;

	public Dictionary<int, KeyValuePair<int, int>> detectedIncomingEvents;

	public Dictionary<int, KeyValuePair<int, string>> eventsPrevention;

	public List<AttackScoutAction> attackScoutActions;

	public List<AttackScoutAction> readyActions;

	public void RegisterToManager()
	{
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e)
	{
		if (_dataStorage == null)
		{
			_dataStorage = this;
		}
		else if (_dataStorage != this)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void Init()
	{
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	/// <summary>
	/// The collections stay null until InitCompletedEvent fires, and this handler replaces any
	/// existing contents with empty ones.
	/// </summary>
	private void InitCall(InitCompletedEvent e)
	{
		espionageNews = new List<EspionageNews>();
		attackScoutActions = new List<AttackScoutAction>();
		readyActions = new List<AttackScoutAction>();
		detectedIncomingEvents = new Dictionary<int, KeyValuePair<int, int>>();
		eventsPrevention = new Dictionary<int, KeyValuePair<int, string>>();
	}

	/// <summary>
	/// Snapshots the main camera's position and zoom so they can be restored later. Requires
	/// CameraEffects._cameraEffects to be set.
	/// </summary>
	public void StoreCameraData()
	{
		cameraPosition = CameraEffects._cameraEffects.mainCamera.transform.position;
		orthographicSize = CameraEffects._cameraEffects.mainCamera.orthographicSize;
	}

	private void Update()
	{
	}
}
