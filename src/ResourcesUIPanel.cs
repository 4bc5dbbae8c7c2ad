/*
 * Shows a floating action panel next to a selected resource building, with sell, info, centre-view
 * and close buttons and hover tooltips. OpenPanel sets up the info button and the panel size,
 * positions the panel and activates it. Update then calls PanelPosition every frame, which
 * projects the building into the UI camera's view and pushes the panel back inside the screen
 * edges. It also shows a rotated centre button pointing toward the building when the building is
 * off screen. Selling takes two steps: the sell button reveals Confirm and Cancel, and only
 * Confirm sells the building and closes the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ResourcesUIPanel : MonoBehaviour
{
    private MapManager mainMapController;

	/// <summary>
	/// The building the panel follows and acts on; PanelPosition, Sell, CenterOnBuilding and the
	/// sell tooltip all read it, so it must be set before the panel is shown.
	/// </summary>
	private ResourceBuildingManager selectedBuilding;
    public Button closeButton;
	public Button sellButton;
    public Button infoButton;
    public Button confirmButton;
    public Button cancelButton;
	public Button centerButton;
    public Text level;
    public Image levelBubble;
    public Image upgrade;


    public RectTransform mainPanel;

	public Camera GUICamera;

	/// <summary>
	/// Panel size in the UI camera's world units, set in OpenPanel from the frame's sizeDelta times
	/// the GUI scale factor; PanelPosition uses half of each value to find the panel's edges.
	/// </summary>
	public float width;
	public float height;

	public RectTransform panelFrame;

    private float panelRealHeight;
    private float panelpRealWidth;

    /// <summary>
    /// Offsets added to the panel edges while clamping; OpenPanel resets both to zero.
    /// </summary>
    public float centerX;
    public float centerY;

	private float angleBuildingPanel;

	/// <summary>
	/// Set on each PanelPosition call: true while the building's unclamped viewport point lies
	/// outside 0..1 on either axis.
	/// </summary>
	public bool buildingOutOfScreen;

    /// <summary>
    /// Wires the buttons and hover tooltips once, then hides the panel so it only becomes visible
    /// through OpenPanel.
    /// </summary>
    void Start()
    {
        sellButton.onClick.AddListener(() => { StartSellingBuilding(); });
		centerButton.onClick.AddListener(() => { CenterOnBuilding(); });
        cancelButton.onClick.AddListener(() => { Cancel(); });
        confirmButton.onClick.AddListener(() => { Sell(); });
        closeButton.onClick.AddListener(() => { ClosePanel(); });

		// All tracked buttons share the same two handlers, which choose a tooltip by the hovered
		// object's name.
		MouserPointerHandler.mph.AddMouseTracker(sellButton.gameObject,
			delegate(GameObject hovered) { OnPointerEnter(hovered); },
			delegate(GameObject hovered) { OnPointerExit(hovered); }
			);
		MouserPointerHandler.mph.AddMouseTracker(centerButton.gameObject,
			delegate(GameObject hovered) { OnPointerEnter(hovered); },
			delegate(GameObject hovered) { OnPointerExit(hovered); }
			);
		MouserPointerHandler.mph.AddMouseTracker(cancelButton.gameObject,
			delegate(GameObject hovered) { OnPointerEnter(hovered); },
			delegate(GameObject hovered) { OnPointerExit(hovered); }
			);
		MouserPointerHandler.mph.AddMouseTracker(confirmButton.gameObject,
			delegate(GameObject hovered) { OnPointerEnter(hovered); },
			delegate(GameObject hovered) { OnPointerExit(hovered); }
			);
		MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject,
			delegate(GameObject hovered) { OnPointerEnter(hovered); },
			delegate(GameObject hovered) { OnPointerExit(hovered); }
			);

        gameObject.SetActive(false);
	}

	public void OpenPanel(string toOpen, ResourceBuildingManager rbm)
	{
        if (rbm != null)
        {
            selectedBuilding = rbm;
        }
        
		
        // From here on the panel uses whichever building MapManager currently holds as the
        // selected resource building.
        selectedBuilding = MapManager.mm.selectedResourcesBuilding;
		// Listeners are cleared first so repeated openings don't stack info handlers; only the
		// four named building types get one, and any other name leaves the info button with no
		// action.
		infoButton.onClick.RemoveAllListeners ();
		switch (toOpen) 
		{
		case "Lumberjack":
			infoButton.onClick.AddListener(() => { OpenBuildingInfo(selectedBuilding.buildingName); });
			break;
		case "Iron Mine":
			infoButton.onClick.AddListener(() => { OpenBuildingInfo(selectedBuilding.buildingName); });
			break;
		case "Quarry":
			infoButton.onClick.AddListener(() => { OpenBuildingInfo(selectedBuilding.buildingName); });
			break;
		case "Builder's Tent":
			infoButton.onClick.AddListener(() => { OpenBuildingInfo(selectedBuilding.buildingName); });
			break;
		}

		// Panel size
		height = panelRealHeight = panelFrame.sizeDelta.y * GUIManager.GUIMain.currentYScaleFactor;
		width = panelpRealWidth = panelFrame.sizeDelta.x * GUIManager.GUIMain.currentYScaleFactor;
		// We want to start centered
		centerX = 0.0f;
		centerY = 0.0f;
		// PanelPosition reads width, height and the centre offsets, so it has to run after they
		// are set above.
		PanelPosition ();

		gameObject.SetActive (true);

		// Each opening starts with the sell confirmation hidden.
		ToggleConfCanc (false);

		GUIManager.GUIMain.OpenResourcesPanel ();

	}

	public void ClosePanel()
	{
		AudioController.Play("UIClick");
		// We want to deselect the building 
		if(MapManager.mm != null)
		{
			if(selectedBuilding != null)
			{
				// We want to deselect the building we were clicking on
				selectedBuilding.DeselectBuilding ();
			}
			// We want to consider it as if there weren't any building clicked
			MapManager.mm.selectedResourcesBuilding = null;
		}

        // Closing also hides the confirm pair and every tooltip, so callers such as Sell need no
        // further cleanup.
        GUIManager.GUIMain.CloseResourcesPanel ();

		ToggleConfCanc (false);

		// Even if we closed some panels, some tooltips stayed visible, so we want to reset it
		OnPointerExit (null);

        gameObject.SetActive(false);
    }

	public void OpenBuildingInfo(string name)
	{
		AudioController.Play("UIClick");
		GUIManager.GUIMain.buildingsEnGUI.OpenResourcesPanel (name);
	}

	/// <summary>
	/// Confirm and Cancel are always shown or hidden together.
	/// </summary>
	public void ToggleConfCanc(bool val)
	{
		cancelButton.gameObject.SetActive (val);
		confirmButton.gameObject.SetActive (val);
	}

    public void StartSellingBuilding()
    {
        AudioController.Play("UIClick");
		ToggleConfCanc (true);
    }

    public void Sell()
    {
        AudioController.Play("UIClick");
		AudioController.Play("BuyCoins");
		// Selling goes through the building itself; ClosePanel then deselects it and clears
		// MapManager's selection.
		if(selectedBuilding != null)
		{
            selectedBuilding.SellBuilding();
		}
		ToggleConfCanc (false);
        ClosePanel();
    }

    public void Cancel()
    {
		ToggleConfCanc (false);
    }

	private void OnPointerEnter(GameObject hovered)
	{
		// Cases match the GameObject names in the scene, so a renamed button gets no tooltip. The
		// sell tooltip shows the building name and its ReturnSaleValue.
		switch(hovered.name)
		{
		case "SellButton":
			GUIManager.GUIMain.Cttp.SaleBuildingTooltip (selectedBuilding.buildingName, selectedBuilding.ReturnSaleValue());
			break;
		case "InfoButton":
			// The encyclopedia tooltip appears only while MapManager has a selected resource
			// building.
			if (MapManager.mm.selectedResourcesBuilding != null) 
			{
				GUIManager.GUIMain.ttp.SetTooltip ("Buildings Encyclopedia");
			}
			break;
		case "CancelButton":
			GUIManager.GUIMain.ttp.SetTooltip ("Cancel");
			break;
		case "CenterButton":
			GUIManager.GUIMain.ttp.SetTooltip ("Center view");
			break;
		case "ConfirmButton":
			GUIManager.GUIMain.ttp.SetTooltip ("Confirm");
			break;
		case "CloseButton":
			GUIManager.GUIMain.ttp.SetTooltip("Close");
			break;
		}
	}

	private void OnPointerExit(GameObject hovered)
	{
		// The hovered object is ignored: every tooltip type is hidden, each behind a null check,
		// which is what lets ClosePanel pass null.
		if(GUIManager.GUIMain.ttp != null)
		{
			GUIManager.GUIMain.ttp.HideTooltip ();
		}
		if(GUIManager.GUIMain.Cttp != null)
		{
			GUIManager.GUIMain.Cttp.HideTooltip ();
		}
		if(GUIManager.GUIMain.BCttp != null)
		{
			GUIManager.GUIMain.BCttp.HideTooltip ();
		}
	}

	void Update()
	{
		// Re-clamps on every frame while a building is selected, so the panel follows the building
		// as the camera moves.
		if(selectedBuilding != null)
		{
			PanelPosition ();
		}
	}

	public void CenterOnBuilding()
	{
		AudioController.Play("UIClick");
		// Passes the building position to MouseManager.mm and raises its centering flag; this
		// method moves nothing itself.
		MouseManager.mm.buildingPosition = selectedBuilding.buildingPosition;
		MouseManager.mm.centeringBuilding = true;
	}

	/// <summary>
	/// The building is projected with the main camera to screen space, then into the UI camera's
	/// viewport. Each clamp converts the point to UI world units, measures how far a panel edge
	/// overflows the view corner, shifts the point by that amount and converts it back to viewport
	/// space.
	/// </summary>
	public void PanelPosition()
	{
		// Screen position of the building we've selected
		Vector3 spriteScreenPosition = Camera.main.WorldToScreenPoint (selectedBuilding.buildingPosition);

		// We first get the viewport position of the building
		Vector3 viewPointBuilding = GUIManager.GUIMain.UICamera.ScreenToViewportPoint(spriteScreenPosition);
		// Unclamped copy, kept to decide whether the building itself is off screen and which way
		// the centre button points.
		Vector3 viewPointWorldBuilding = viewPointBuilding;

		Vector3 worldleftCorner       = GUIManager.GUIMain.UICamera.ViewportToWorldPoint( new Vector3( 0.0f, 0.0f, 0.0f ) );
		Vector3 worldRightCorner = GUIManager.GUIMain.UICamera.ViewportToWorldPoint( new Vector3( 1f, 1f, 0f ) );
        float rightSide = 0.0f;

		rightSide = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).x + (width/2);
		rightSide += centerX;

		// Example: a building at world x 9 with width 4, centerX 0 and the view's right edge at x
		// 10 gives an edge of 11 and an overflow of 1. The new x is 8, so the right edge lands on
		// 10.
		if (rightSide > worldRightCorner.x)
        {
            Vector3 diferences = new Vector3 (rightSide - worldRightCorner.x, 0f, 0f);
			Vector3 nuevo = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).x - diferences.x, viewPointBuilding.y, 0f);
			viewPointBuilding.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(nuevo).x;
        }

		// The left edge is checked after the right, so when the panel is wider than the view the
		// left clamp decides its place.
		rightSide = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).x - (width/2);
		rightSide += centerX;

        if (rightSide < worldleftCorner.x)
        {
			Vector3 diferences = new Vector3(worldleftCorner.x - rightSide, 0f, 0f);
			Vector3 nuevo = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).x + diferences.x, viewPointBuilding.y, 0f);
			viewPointBuilding.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(nuevo).x;
        }

		float yBottomSide = 0.0f;

		yBottomSide = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y + (height/2);
		yBottomSide += centerY;

		// The top edge is clamped against the upper-right corner's y, in the same way as the
		// horizontal clamps.
		if (yBottomSide > worldRightCorner.y) 
		{
            Vector3 diferences = new Vector3(0f, yBottomSide - worldRightCorner.y, 0f);
            Vector3 nuevo = new Vector3(viewPointBuilding.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y - diferences.y, 0f);
            viewPointBuilding.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(nuevo).y;
		}

		yBottomSide = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y - (height/2);
		yBottomSide += centerY;

		// The bottom margin depends on the clamped x: 105 world units while the point is between
		// viewport x 0.31 and 0.71, and 60 elsewhere. The shift puts the bottom edge exactly that
		// margin above the view's bottom, and because it runs last it overrides the top clamp.
		if (viewPointBuilding.x >= 0.31 && viewPointBuilding.x <= 0.71) 
		{
			if (yBottomSide < worldleftCorner.y + 105)
			{
				Vector3 diferences = new Vector3(0f, worldleftCorner.y - yBottomSide, 0f);
				Vector3 nuevo = new Vector3(viewPointBuilding.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y + diferences.y + 105, 0f);
				viewPointBuilding.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(nuevo).y;
			}
		} 
		else 
		{
			if (yBottomSide < worldleftCorner.y + 60)
			{
				Vector3 diferences = new Vector3(0f, worldleftCorner.y - yBottomSide, 0f);
				Vector3 nuevo = new Vector3(viewPointBuilding.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y + diferences.y + 60, 0f);
				viewPointBuilding.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(nuevo).y;
			}
		}

		// Only x and y come from the clamped point; z is forced to 0.
		transform.position = new Vector3 (GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).x, 
		                                  GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPointBuilding).y,
		                                  0f);

		// Example: a building projected at viewport x 1.3 sets the flag and shows the centre
		// button. Subtracting 90 from the atan2 angle turns the button's local up axis toward the
		// building, measured from the clamped panel point.
		if (viewPointWorldBuilding.x > 1.0f || viewPointWorldBuilding.x < 0.0f || 
		    viewPointWorldBuilding.y > 1.0f || viewPointWorldBuilding.y < 0.0f) 
		{
			buildingOutOfScreen = true;

			this.angleBuildingPanel = Mathf.Atan2(viewPointWorldBuilding.y - viewPointBuilding.y,
			                                      viewPointWorldBuilding.x - viewPointBuilding.x) * Mathf.Rad2Deg;
			centerButton.gameObject.SetActive(true);
			centerButton.transform.localRotation = Quaternion.AngleAxis(angleBuildingPanel - 90, new Vector3(0f, 0f, 1f));
		} 
		else 
		{
			buildingOutOfScreen = false;
			centerButton.gameObject.SetActive(false);
		}
	}
}
