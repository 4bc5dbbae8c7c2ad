/*
 * Shows a tooltip near the mouse with a text block and four resource costs, tints each cost icon
 * red when the map manager's matching check fails, and keeps the box inside the GUI camera's
 * screen rectangle. An init method fixes the render mode and hides the tooltip. Each SetTooltip
 * overload fills the text, calls NewTooltip to capture screen bounds and scale factors, then
 * places the parent object through the placement method for that mode. On the next Update,
 * LayoutInit computes the box's pixel size once and starts a coroutine that makes the text and
 * background visible. While inside is true, Update re-places the box every frame so it follows the
 * mouse.
 */
using System.Collections;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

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
		// The handler is registered for a single firing of InitCompletedEvent.
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	public void InitDependencies()
	{
		EventManager.Instance.AddListenerOnce<InitDependenciesEvent>(InitDependencies);
	}

	private void InitCall(InitCompletedEvent e)
	{
		if (GUICamera == null)
		{
			GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		}
		// The Canvas is read two levels up: the direct parent is the object that gets moved and
		// toggled, and its parent holds the Canvas.
		GUIMode = base.transform.parent.parent.GetComponent<Canvas>().renderMode;
		bgImageSource = bgImage.GetComponent<Image>();
		inside = false;
		HideTooltipVisibility();
		base.transform.parent.gameObject.SetActive(false);
		// Registers this instance with TacticalGUIManager so other code can reach it through
		// mmcttp.
		TacticalGUIManager.tgm.mmcttp = this;
	}

	/// <summary>
	/// Variant that needs no event and assumes a camera-space canvas instead of reading the Canvas.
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
	/// Unlike the other init paths, GUICamera is not looked up here, yet OnScreenOverlaySpace still
	/// reads it, so it must already be assigned.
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

	public void SetTooltip(string text, int gold, int wood, int stone, int iron)
	{
		alwaysBelow = false;
		NewTooltip();
		// The text is a localization key; a literal backslash-n in the translation becomes a real
		// line break.
		thisText.text = I2.Loc.LocalizationManager.GetTranslation(text).Replace("\\n", "\n");
		this.gold.text = gold.ToString();
		this.wood.text = wood.ToString();
		this.stone.text = stone.ToString();
		this.iron.text = iron.ToString();
		// Each icon turns red when the matching TacticalMapManager check returns false and white
		// otherwise; the number is shown either way.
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
		// In any other render mode nothing is placed, and the tooltip stays inactive.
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
	/// Replaces #A to #D with values[0] to values[3] in order; more than four values are ignored,
	/// and an empty array leaves the text unchanged. Example: "Cost #A, #B" with {5, 3} becomes
	/// "Cost 5, 3". No translation is applied.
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

	public void SetTooltip(string[] texts)
	{
		// HideTooltip first deactivates the parent and zeroes the text alpha, so the old content
		// never shows while the new layout is pending.
		HideTooltip();
		NewTooltip();
		string combined = "";
		int index = 0;
		// Lines are joined with line breaks and none follows the last line; an empty array gives
		// empty text.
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

	public void SetTooltip(string text, bool test)
	{
		HideTooltip();
		NewTooltip();
		// The text is used as given, with no translation and no backslash-n conversion.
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
	/// Works in screen pixels and converts back to viewport each time. Example: on a 1920-wide
	/// screen with the mouse at x 1900, width 200 and pivot 0.5, the right edge 2000 overflows by
	/// 80, so the centre moves to 1820. The left check runs after the right one, so a box wider
	/// than the screen ends up flush with the left edge.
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
			// xShift is negative here, so subtracting it moves the position right by the overflow.
			xShift = 0f - (lowerLeft.x - x);
			Vector3 leftEdge = new Vector3(GUICamera.ViewportToScreenPoint(position).x - xShift, 0f, 0f);
			position.x = GUICamera.ScreenToViewportPoint(leftEdge).x;
		}
		float y;
		// Equals mouse y plus height times (1 - pivot.y), which is the box's top edge; with pivot
		// 0.5 and height 100 it is mouse y + 50.
		y = GUICamera.ViewportToScreenPoint(position).y - (bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y - tooltipRealHeight);
		if (alwaysBelow)
		{
			// With pivot 0.5, defaultYOffset is half the height, so the shift is -1.1 heights. The
			// code shown only ever sets alwaysBelow to false.
			yShift = defaultYOffset - tooltipRealHeight * 1.6f;
			Vector3 belowPoint = new Vector3(position.x, GUICamera.ViewportToScreenPoint(position).y + yShift, 0f);
			position.y = GUICamera.ScreenToViewportPoint(belowPoint).y;
		}
		else if (y > upperRight.y)
		{
			float overflowTop = upperRight.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			// overflowTop is negative here, so with a non-negative pivot y the else branch is
			// taken. With pivot 0.5 it moves the box down by 1.5 heights, to below the cursor.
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
		// Bottom edge is mouse y minus height times pivot.y.
		y = GUICamera.ViewportToScreenPoint(position).y - bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
		if (y < lowerLeft.y)
		{
			float overflowBottom = lowerLeft.y - y;
			yShift = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
			// With pivot 0.5 the threshold is 0.375h - h = -0.625h, while overflowBottom is
			// positive, so the box is pushed up by two heights.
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
		// A camera-space canvas needs world coordinates, so the viewport point goes through
		// ViewportToWorldPoint with z forced to 0.
		base.transform.parent.transform.position = new Vector3(GUICamera.ViewportToWorldPoint(position).x, GUICamera.ViewportToWorldPoint(position).y, 0f);
		base.transform.parent.gameObject.SetActive(true);
		// Setting inside makes Update re-run this placement every frame.
		inside = true;
	}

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
		// An overlay canvas is positioned in screen pixels, so the screen point is used directly.
		base.transform.parent.transform.position = new Vector3(GUICamera.ViewportToScreenPoint(position).x, GUICamera.ViewportToScreenPoint(position).y, 0f);
		base.transform.parent.gameObject.SetActive(true);
		inside = true;
	}

	public void HideTooltip()
	{
		// Unity's overloaded equality makes this false for a destroyed component, which avoids
		// touching its transform.
		if (this != null)
		{
			base.transform.parent.gameObject.SetActive(false);
			inside = false;
			HideTooltipVisibility();
		}
	}

	private void Update()
	{
		// Runs before the placement, so sizes measured for a new tooltip take effect from the
		// frame after SetTooltip. Until then, placement uses the sizes left from the previous
		// LayoutInit, or zero before the first one.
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

	private void LayoutInit()
	{
		if (!firstUpdate)
		{
			return;
		}
		firstUpdate = false;
		// Reference sizes are scaled to screen pixels. Example: a height of 300 at a reference
		// height of 1080 on a 1440-pixel screen gives 400.
		defaultYOffset = bgImage.sizeDelta.y * currentYScaleFactor * bgImage.pivot.y;
		defaultXOffset = bgImage.sizeDelta.x * currentXScaleFactor * bgImage.pivot.x;
		tooltipRealHeight = bgImage.sizeDelta.y * currentYScaleFactor;
		tooltipRealWidth = bgImage.sizeDelta.x * currentXScaleFactor;
		StartCoroutine(ActivateTooltipVisibility());
	}

	private void NewTooltip()
	{
		firstUpdate = true;
		// The bounds are the camera's full viewport in screen pixels.
		lowerLeft = GUICamera.ViewportToScreenPoint(new Vector3(0f, 0f, 0f));
		upperRight = GUICamera.ViewportToScreenPoint(new Vector3(1f, 1f, 0f));
		// Requires a CanvasScaler on the root object; the X and Y ratios are kept separately, so a
		// different aspect ratio scales the axes differently.
		currentYScaleFactor = (float)Screen.height / base.transform.root.GetComponent<CanvasScaler>().referenceResolution.y;
		currentXScaleFactor = (float)Screen.width / base.transform.root.GetComponent<CanvasScaler>().referenceResolution.x;
	}

	public IEnumerator ActivateTooltipVisibility()
	{
		// Resumes on a later frame even when Time.timeScale is zero.
		yield return new WaitForSecondsRealtime(0f);
		Color color = thisText.color;
		thisText.color = new Color(color.r, color.g, color.b, 1f);
		// Keeps the background's RGB and sets its alpha to 0.9.
		bgImageSource.color = new Color(bgImageSource.color.r, bgImageSource.color.g, bgImageSource.color.b, 0.9f);
		// Rebuilds the layout at once so the background is sized to the new text.
		LayoutRebuilder.ForceRebuildLayoutImmediate(bgImage);
	}

	/// <summary>
	/// Only the text alpha is cleared; the background is hidden by deactivating the parent object.
	/// </summary>
	public void HideTooltipVisibility()
	{
		Color color = thisText.color;
		thisText.color = new Color(color.r, color.g, color.b, 0f);
	}
}
