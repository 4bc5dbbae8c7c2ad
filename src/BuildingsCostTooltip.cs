/*
 * Shows a cost tooltip for a building type that follows the mouse. UpdateTooltip fills in the
 * name, the production icon and four resource costs, and tints each cost icon red when the cost
 * exceeds the stock held by mainMapController. SetTooltip runs UpdateTooltip and then places the
 * panel according to the parent canvas's render mode. FixedUpdate keeps the panel tracking the
 * cursor while inside is true and calls HideTooltip otherwise. The shift fields are shared state:
 * UpdateTooltip sets xShift per building, the edge checks flip yShift, and HideTooltip restores
 * the defaults in the overlay and world-space modes.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;


public class BuildingsCostTooltip : MonoBehaviour {
	/// <summary>
	/// True between SetTooltip and HideTooltip; FixedUpdate uses it to choose between following the
	/// mouse and hiding the panel.
	/// </summary>
	bool inside;
	bool xShifted;
	/// <summary>
	/// Records that yShift has already been flipped during the current showing; HideTooltip clears
	/// it in the overlay and world-space modes.
	/// </summary>
	bool yShifted;

	int textLength;

	float width;
    float height;
	/// <summary>
	/// Cached once in Start and used as the bounds for the overlay clamping.
	/// </summary>
	int screenWidth, screenHeight;
	/// <summary>
	/// Parent canvas size, read in Start only when the canvas is in world space. The world-space
	/// clamps treat the canvas as centred on the origin, spanning plus or minus half of each
	/// dimension.
	/// </summary>
	float canvasWidth;
	float canvasHeight;
	float yShift;
	/// <summary>
	/// Offset subtracted from the cursor position. In the overlay, the default pair (40, -90)
	/// places the tooltip 40 units left of and 90 units above the pointer.
	/// </summary>
	float xShift;

	/// <summary>
	/// Last building passed to SetTooltip. In screen-space-camera mode, FixedUpdate re-runs
	/// UpdateTooltip with it and with newBuild.
	/// </summary>
	string building;

	int canvasMode;
	RenderMode GUIMode;

	Camera GUICamera;
    bool newBuild;

	public TextMeshProUGUI buildingName;
	public TextMeshProUGUI gold;
	public TextMeshProUGUI wood;
	public TextMeshProUGUI stone;
	public TextMeshProUGUI iron;
	public Image goldImg;
	public Image woodImg;
	public Image stoneImg;
	public Image ironImg;
	public Image production;

	ResourceBuildingManager selected;

	void Start(){
		// The camera is found by object name, and OnScreenSpaceCamera converts every position
		// through it.
		GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
		inside = false;

		screenWidth = Screen.width;
        screenHeight = Screen.height;

		xShift = 40.0f;
		yShift = -90.0f;

		xShifted = yShifted = false;

		// The render mode is read once here; every positioning branch below switches on this
		// cached value.
		GUIMode = transform.parent.GetComponent<Canvas>().renderMode;

		RectTransform[] costs = gameObject.GetComponentsInChildren<RectTransform>();

		if(GUIMode == RenderMode.WorldSpace){
			canvasWidth = transform.parent.GetComponent<RectTransform>().sizeDelta[0];
			canvasHeight = transform.parent.GetComponent<RectTransform>().sizeDelta[1];
		}
		// Registers this component with GUIManager so other code can reach it through
		// GUIMain.BCttp.
		GUIManager.GUIMain.BCttp = this;
	}

    /// <summary>
    /// With newBuilding false, the switch is skipped and the cost texts already shown are only
    /// re-tinted against current stock. A name not listed below also leaves the texts as they were.
    /// Each listed case reads the first cost row of resourcesBuildingsCosts, with indexes 0 to 3
    /// being gold, wood, stone and iron, and passes the same four numbers to
    /// ResourcesPanelUI.UpdateTempCosts.
    /// </summary>
    public void UpdateTooltip(string upgrade, bool newBuilding)
    {
        newBuild = newBuilding;
        if (newBuilding) {
        
            switch (upgrade)
            {
                case "Lumberjack":
                    // xShift differs per building here and feeds the positioning code. HideTooltip
                    // resets it to 40 only in the overlay and world-space modes.
                    xShift = 60.0f;
                    buildingName.text = LocalizationManager.GetTranslation("Lumberjack");
                    production.gameObject.SetActive(true);
                    production.sprite = Ico._i.resources["Wood"];
                    gold.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][0].ToString();
                    wood.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][1].ToString();
                    stone.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][2].ToString();
                    iron.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][3].ToString();
                    // The costs are parsed back from the label text, so the labels must hold plain
                    // integers.
                    ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                    break;
                case "Quarry":
                    xShift = 60.0f;
                    buildingName.text = LocalizationManager.GetTranslation("Quarry");
                    production.gameObject.SetActive(true);
                    production.sprite = Ico._i.resources["Stone"];
                    gold.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][0].ToString();
                    wood.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][1].ToString();
                    stone.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][2].ToString();
                    iron.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][3].ToString();
                    ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                    break;
                case "Iron Mine":
                    xShift = 0.0f;
                    buildingName.text = LocalizationManager.GetTranslation("Iron Mine");
                    production.gameObject.SetActive(true);
                    production.sprite = Ico._i.resources["Iron"];
                    gold.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][0].ToString();
                    wood.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][1].ToString();
                    stone.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][2].ToString();
                    iron.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][3].ToString();
                    ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                    break;
                case "Barracks":
                    xShift = 0.0f;
                    buildingName.text = LocalizationManager.GetTranslation("Barracks");
                    // Barracks and Builder's Tent show no production icon, so the icon object is
                    // hidden.
                    production.gameObject.SetActive(false);
                    gold.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][0].ToString();
                    wood.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][1].ToString();
                    stone.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][2].ToString();
                    iron.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][3].ToString();
                    ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                    break;
                case "Builder's Tent":
                    xShift = 0.0f;
                    buildingName.text = LocalizationManager.GetTranslation("Builder's Tent");
                    production.gameObject.SetActive(false);
                    gold.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][0].ToString();
                    wood.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][1].ToString();
                    stone.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][2].ToString();
                    iron.text = GUIManager.GUIMain.mainMapController.resourcesBuildingsCosts[upgrade][0][3].ToString();
                    ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                    break;
            }
        }

        // A cost is tinted red only when it is strictly greater than the stock. With 50 gold held,
        // a cost of 50 stays white and a cost of 51 turns red.
        if (int.Parse(gold.text) > GUIManager.GUIMain.mainMapController.gold) {
            goldImg.color = Color.red;
        } else {
            goldImg.color = Color.white;
        }
        if (int.Parse(wood.text) > GUIManager.GUIMain.mainMapController.wood) {
            woodImg.color = Color.red;
        } else {
            woodImg.color = Color.white;
        }
        if (int.Parse(stone.text) > GUIManager.GUIMain.mainMapController.stone) {
            stoneImg.color = Color.red;
        } else {
            stoneImg.color = Color.white;
        }
        if (int.Parse(iron.text) > GUIManager.GUIMain.mainMapController.iron)
        {
            ironImg.color = Color.red;
        }
        else
        {
            ironImg.color = Color.white;
        }
    }

    /// <summary>
    /// Stores the building for later refreshes, fills in the content, then positions the panel for
    /// the cached render mode. Every mode branch ends with the object active and inside set.
    /// </summary>
    public void SetTooltip(string upgrade, bool newBuilding){
        building = upgrade;
        UpdateTooltip(upgrade, newBuilding);
		if(GUIMode == RenderMode.ScreenSpaceOverlay){   //Screen Space - Overlay
			width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];
			Vector3 pos = Input.mousePosition - new Vector3(xShift, yShift, 0.0f);

			// Horizontal clamp: if the left edge is at or below 0, the panel is pushed right by
			// the overshoot, and then the right edge is pulled back inside screenWidth. For
			// example, width 200 and pos.x 60 give a left edge of -40, so pos.x becomes 100.
			float extremePos = pos.x - width/2;
			if(extremePos <= 0) pos.x -= extremePos;

			extremePos = pos.x + width/2;
			if(extremePos > screenWidth) pos.x -= (extremePos - screenWidth);

			// This is the distance from the panel's top edge to the top of the screen; zero or
			// less means the panel overflows. Only the first overflow in a showing flips yShift:
			// the default -90 becomes 115, so from the next step the tooltip sits 115 units below
			// the cursor instead of 90 above it.
			extremePos = screenHeight - pos.y - height/2;

			if(extremePos <= 0f && !yShifted){
				yShift = -yShift + 25.0f;
				pos.y += yShift * 2;
				yShifted = true;
			}

			transform.position = pos;
			gameObject.SetActive(true);
			inside = true;
		}
		else if(GUIMode == RenderMode.WorldSpace){  //World Space
			width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];
			// World space converts the cursor through Camera.main and clamps against the canvas
			// rectangle centred on the origin rather than against the screen.
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0.0f);

			float extremeXPos = pos.x - width/2;
			if(extremeXPos <= - canvasWidth/2) pos.x += - canvasWidth/2 - extremeXPos;

			extremeXPos = pos.x + width/2;
			if(extremeXPos > canvasWidth/2) pos.x -= (extremeXPos - canvasWidth/2);

			float extremeYPos = pos.y + height/2;

 			if(extremeYPos >= canvasHeight/2){
				yShift = -yShift + 25.0f;
				pos.y += yShift * 2;
				yShifted = true;
			}

			// z is forced to 0 so the panel stays in the canvas plane whatever depth
			// ScreenToWorldPoint returned.
			transform.position = new Vector3(pos.x, pos.y, 0.0f);
			gameObject.SetActive(true);
			inside = true;
		}
		else if(GUIMode == RenderMode.ScreenSpaceCamera){   //Camera
            // Placement in this mode is left entirely to OnScreenSpaceCamera, which also activates
            // the object.
            OnScreenSpaceCamera();
			gameObject.SetActive(true);
			inside = true;
		}
	}

	/// <summary>
	/// Deactivates the panel and clears inside. In the overlay and world-space modes it also
	/// restores the default shifts, clears the flip flags and moves the panel to the default
	/// offset. Screen-space-camera mode keeps xShift as UpdateTooltip last set it.
	/// </summary>
	public void HideTooltip(){
        if (GUIMode == RenderMode.ScreenSpaceOverlay){   //Screen Space - Overlay
			xShift = 40.0f;
			yShift = -90.0f;
			xShifted = yShifted = false;
			transform.position = Input.mousePosition - new Vector3(xShift, yShift, 0.0f);
			gameObject.SetActive(false);
			inside = false;
		}
		else if(GUIMode == RenderMode.WorldSpace){  //World Space
			xShift = 40.0f;
			yShift = -90.0f;
			xShifted = yShifted = false;
			transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0.0f);
			gameObject.SetActive(false);
			inside = false;
		}
		else if(GUIMode == RenderMode.ScreenSpaceCamera){   //Camera
			gameObject.SetActive(false);
			inside = false;
		}
			
	}

	/// <summary>
	/// Runs only while the object is active, and HideTooltip deactivates it. The else branch
	/// therefore hides the panel once after inside is cleared, and then FixedUpdate stops running.
	/// </summary>
	void FixedUpdate () {
		if(inside){
			if(GUIMode == RenderMode.ScreenSpaceOverlay){   //Screen Space - Overlay
				// Repeats SetTooltip's overlay clamping each physics step, reusing the width and
				// height captured there.
				Vector3 pos = Input.mousePosition - new Vector3(xShift, yShift, 0.0f);

				float extremePos = pos.x - width/2;
				if(extremePos <= 0) pos.x -= extremePos;

				extremePos = pos.x + width/2;
				if(extremePos > screenWidth) pos.x -= (extremePos - screenWidth);

				extremePos = screenHeight - pos.y - height/2;

				if(extremePos <= 0f && !yShifted){
					yShift = -yShift + 25.0f;
					pos.y += yShift * 2;
					yShifted = true;
				}

				transform.position = pos;
			}
			else if(GUIMode == RenderMode.WorldSpace){  //World Space
				Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0.0f);

				float extremeXPos = pos.x - width/2;
				if(extremeXPos <= - canvasWidth/2) pos.x += - canvasWidth/2 - extremeXPos;

				extremeXPos = pos.x + width/2;
				if(extremeXPos > canvasWidth/2) pos.x -= (extremeXPos - canvasWidth/2);

				float extremeYPos = pos.y + height/2;

				// The flip is guarded by yShifted here, so it happens at most once per showing.
				if(extremeYPos >= canvasHeight/2 && !yShifted){
					yShift = -yShift + 25.0f;
					pos.y += yShift * 2;
					yShifted = true;
				}

				transform.position = new Vector3(pos.x, pos.y, 0.0f);
			}
			else if(GUIMode == RenderMode.ScreenSpaceCamera){   //Camera
  				// Only this mode refreshes the content every step, so the red tints follow stock
  				// changes while the tooltip stays open.
  				UpdateTooltip(building, newBuild);
                OnScreenSpaceCamera();
			}
		} else {
            HideTooltip();
        }
	}

    /// <summary>
    /// The cursor is offset left by xShift and raised by half the height plus 15, so the panel sits
    /// above it, and is then turned into a viewport point. Each edge check converts to world space
    /// through GUICamera, corrects there, and converts the x or y back to a viewport value.
    /// </summary>
    public void OnScreenSpaceCamera() {
            width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];
            Vector3 pos = GUICamera.ScreenToViewportPoint(Input.mousePosition - new Vector3(xShift, -height / 2 - 15.0f, 0.0f));

            float extremePos;

            Vector3 bottomLeft = GUICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
            Vector3 topRight = GUICamera.ViewportToWorldPoint(new Vector3(1, 1, 0));

            // The right edge is pulled inside topRight with 5 extra units of margin. The left-edge
            // check runs afterwards, so it wins if the panel is wider than the view.
            extremePos = GUICamera.ViewportToWorldPoint(pos).x + width / 2;
            if (extremePos > topRight.x) {
                Vector3 diff = new Vector3(extremePos - topRight.x, 0, 0);
                Vector3 fixedPos = new Vector3(GUICamera.ViewportToWorldPoint(pos).x - diff.x - 5, pos.y, 0);
                pos.x = GUICamera.WorldToViewportPoint(fixedPos).x;

            }

            extremePos = GUICamera.ViewportToWorldPoint(pos).x - width / 2;
            if (extremePos < bottomLeft.x) {
                Vector3 diff = new Vector3(bottomLeft.x - extremePos, 0, 0);
                Vector3 fixedPos = new Vector3(GUICamera.ViewportToWorldPoint(pos).x + diff.x, pos.y, 0);
                pos.x = GUICamera.WorldToViewportPoint(fixedPos).x;

            }

            // If the top overflows, the panel drops by its height plus 15, moving it from above
            // the cursor to below it. With a height of 80, for example, it moves down 95 units.
            extremePos = GUICamera.ViewportToWorldPoint(pos).y + height / 2;

            if (extremePos > topRight.y) {
                Vector3 extraHeight = new Vector3(0, 15 + height, 0);
                Vector3 fixedPos = new Vector3(pos.x, GUICamera.ViewportToWorldPoint(pos).y - extraHeight.y, 0);
                pos.y = GUICamera.WorldToViewportPoint(fixedPos).y;
            }

            transform.position = new Vector3(GUICamera.ViewportToWorldPoint(pos).x, GUICamera.ViewportToWorldPoint(pos).y, 0.0f);

            gameObject.SetActive(true);
        }
}
