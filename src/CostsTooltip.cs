/*
 * Shows a tooltip near the mouse that lists gold, wood, stone and iron amounts for a tower
 * upgrade, a tower or building sale, or an aborted construction. UpdateTooltip reads upgrade costs
 * for the selected tower from MapManager, while the sale and cancel methods take the amounts
 * directly and set selling so no icon is tinted. On the cost path, an icon turns red when its
 * amount exceeds the player's stock in mainMapController, and Update rechecks this every frame.
 * Every show also pushes the amounts to ResourcesPanelUI, and HideTooltip clears them and resets
 * the offsets. Positioning depends on the parent canvas render mode read in Start: SetTooltip and
 * FixedUpdate follow the mouse and clamp to the screen or canvas, while ScreenSpaceCamera goes
 * through OnScreenSpaceCamera.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Vectrosity;
using Debug = UnityEngine.Debug;
using I2.Loc;

public class CostsTooltip : MonoBehaviour
{
    // Parameters of tooltip

    // private
    private Text text;
    /// <summary>
    /// While true, FixedUpdate keeps moving the tooltip after the mouse; it is set by every show
    /// method and cleared by HideTooltip.
    /// </summary>
    private bool inside;
    /// <summary>
    /// yShifted records that the tooltip was already flipped away from the top edge, so the flip
    /// happens once until HideTooltip resets it.
    /// </summary>
    private bool xShifted, yShifted;
    private int textLength;
    /// <summary>
    /// Cached from the tooltip's RectTransform in SetTooltip or OnScreenSpaceCamera and reused by
    /// FixedUpdate, so a size change made while the tooltip is shown is not picked up.
    /// </summary>
    private float width;
    private float height;
    /// <summary>
    /// Captured once in Start, so the overlay clamping uses the resolution from that moment.
    /// </summary>
    private int screenWidth;
    private int screenHeight;
    /// <summary>
    /// Set only when the canvas is WorldSpace; the world-space clamping treats the canvas as
    /// spanning minus to plus half of these values around the origin.
    /// </summary>
    private float canvasWidth;
    private float canvasHeight;
    /// <summary>
    /// Subtracted from the mouse position, so the defaults (40, -90) put the tooltip centre 40 left
    /// of and 90 above the cursor.
    /// </summary>
    private float yShift;
    private float xShift;
    private int canvasMode;
    /// <summary>
    /// Render mode of the parent canvas, read once in Start; it selects the positioning branch in
    /// SetTooltip, HideTooltip and FixedUpdate.
    /// </summary>
    RenderMode GUIMode;
    /// <summary>
    /// Used only by OnScreenSpaceCamera for viewport and world conversions.
    /// </summary>
    private Camera GUICamera;

    // variables renferens
    public TextMeshProUGUI tooltipName;
    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;
    public Image goldImg;
    public Image woodImg;
    public Image stoneImg;
    public Image ironImg;

    /// <summary>
    /// True while sale or cancel amounts are shown, which keeps every icon white; only HideTooltip
    /// sets it back to false.
    /// </summary>
    private bool selling;

    // Use this for initialization
    void Start()
    {
        // Looks the camera up by object name, so a scene without an object named GUICamera fails
        // here.
        GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
        inside = false;
        // Screen parameters
        screenWidth = Screen.width;
        screenHeight = Screen.height;

        // Canvas parameters
        xShift = 40;
        yShift = -90;

        xShifted = yShifted = false;

        // The parent must carry a Canvas, and its render mode is read only here.
        GUIMode = transform.parent.GetComponent<Canvas>().renderMode;
        gameObject.GetComponentsInChildren<RectTransform>();
        if (GUIMode == RenderMode.WorldSpace)
        {
            // sizeDelta index 0 is the width and index 1 the height of the parent canvas.
            canvasWidth = transform.parent.GetComponent<RectTransform>().sizeDelta[0];
            canvasHeight = transform.parent.GetComponent<RectTransform>().sizeDelta[1];
        }

        selling = false;
        // Registers this instance with GUIManager so other code can reach it; the object is then
        // hidden until a show method activates it.
        GUIManager.GUIMain.Cttp = this;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The upgrade key selects a letter, 'D', 'R' or 'F', and the tower's current level for that
    /// stat, and upgradesCosts[category][letter][level] gives an array whose indices 0 to 3 hold
    /// gold, wood, stone and iron; any other key leaves the texts as they were but still recolours
    /// the icons.
    /// </summary>
    public void UpdateTooltip(string upgrade)
    {
        TowerManager tm;
        switch (upgrade)
        {
            case "UpgradeDamage":
                // Upgrade tooltips sit 120 units left of the cursor instead of the default 40.
                xShift = 120;
                tooltipName.text = LocalizationManager.GetTranslation("Damage upgrade");
                tm = MapManager.mm.selectedTower;
                gold.text = MapManager.mm.upgradesCosts[tm.category]['D'][tm.damageUpgradeLevel][0].ToString();
                wood.text = MapManager.mm.upgradesCosts[tm.category]['D'][tm.damageUpgradeLevel][1].ToString();
                stone.text = MapManager.mm.upgradesCosts[tm.category]['D'][tm.damageUpgradeLevel][2].ToString();
                iron.text = MapManager.mm.upgradesCosts[tm.category]['D'][tm.damageUpgradeLevel][3].ToString();
                // The texts are parsed back to integers so the resources panel can preview these
                // amounts as pending costs.
                ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                break;

            case "UpgradeRange":
                xShift = 120;
                tooltipName.text = LocalizationManager.GetTranslation("Range upgrade");
                tm = MapManager.mm.selectedTower;
                gold.text = MapManager.mm.upgradesCosts[tm.category]['R'][tm.rangeUpgradeLevel][0].ToString();
                wood.text = MapManager.mm.upgradesCosts[tm.category]['R'][tm.rangeUpgradeLevel][1].ToString();
                stone.text = MapManager.mm.upgradesCosts[tm.category]['R'][tm.rangeUpgradeLevel][2].ToString();
                iron.text = MapManager.mm.upgradesCosts[tm.category]['R'][tm.rangeUpgradeLevel][3].ToString();
                ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                break;

            case "UpgradeFireRate":
                xShift = 120;
                tooltipName.text = LocalizationManager.GetTranslation("Fire rate upgrade");
                tm = MapManager.mm.selectedTower;
                gold.text = MapManager.mm.upgradesCosts[tm.category]['F'][tm.firerateUpgradeLevel][0].ToString();
                wood.text = MapManager.mm.upgradesCosts[tm.category]['F'][tm.firerateUpgradeLevel][1].ToString();
                stone.text = MapManager.mm.upgradesCosts[tm.category]['F'][tm.firerateUpgradeLevel][2].ToString();
                iron.text = MapManager.mm.upgradesCosts[tm.category]['F'][tm.firerateUpgradeLevel][3].ToString();
                ResourcesPanelUI._ui.UpdateTempCosts(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
                break;
            default:
                break;
        }

        // A sale refunds resources rather than spending them, so affordability does not apply.
        if (selling)
        {
            goldImg.color = Color.white;
            woodImg.color = Color.white;
            stoneImg.color = Color.white;
            ironImg.color = Color.white;
        }
        else
        {
            // For example, an upgrade costing 150 gold while the player holds 100 makes the gold
            // icon red, and holding 150 keeps it white.
            if (int.Parse(gold.text) > GUIManager.GUIMain.mainMapController.gold)
            {
                goldImg.color = Color.red;
            }
            else
            {
                goldImg.color = Color.white;
            }

            if (int.Parse(wood.text) > GUIManager.GUIMain.mainMapController.wood)
            {
                woodImg.color = Color.red;
            }
            else
            {
                woodImg.color = Color.white;
            }

            if (int.Parse(stone.text) > GUIManager.GUIMain.mainMapController.stone)
            {
                stoneImg.color = Color.red;
            }
            else
            {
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
    }

    /// <summary>
    /// The three names listed are translated as they stand, while any other tower name has " Tower"
    /// appended to form the translation key; values must hold at least four entries in gold, wood,
    /// stone, iron order.
    /// </summary>
    public void SaleTooltip(string tower, int[] values)
    {
        selling = true;
        if (tower == "Shrine" || tower == "Temple" || tower == "Battle Temple")
        {
            // The translated template carries the placeholder #A, which is replaced by the
            // translated tower name.
            tooltipName.text = LocalizationManager.GetTranslation("Sell #A for:").Replace("#A", LocalizationManager.GetTranslation(tower));
        }
        else
        {
            tooltipName.text = LocalizationManager.GetTranslation("Sell #A for:").Replace("#A", LocalizationManager.GetTranslation(tower + " Tower"));
        }        

        gold.text = values[0].ToString();
        wood.text = values[1].ToString();
        stone.text = values[2].ToString();
        iron.text = values[3].ToString();

        goldImg.color = Color.white;
        woodImg.color = Color.white;
        stoneImg.color = Color.white;
        ironImg.color = Color.white;
        gameObject.SetActive(true);
        inside = true;

        // These amounts go to the panel as a pending sale rather than as costs.
        ResourcesPanelUI._ui.UpdateTempSale(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
        // Positions through the camera-based routine whatever the canvas render mode is, so
        // GUICamera must be valid here.
        OnScreenSpaceCamera();
    }

    public void SaleBuildingTooltip(string building, int[] values)
    {
        tooltipName.text = LocalizationManager.GetTranslation("Sell #A for:").Replace("#A", LocalizationManager.GetTranslation(building));
        selling = true;
        gold.text = values[0].ToString();
        wood.text = values[1].ToString();
        stone.text = values[2].ToString();
        iron.text = values[3].ToString();

        goldImg.color = Color.white;
        woodImg.color = Color.white;
        stoneImg.color = Color.white;
        ironImg.color = Color.white;
        gameObject.SetActive(true);
        inside = true;

        ResourcesPanelUI._ui.UpdateTempSale(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
        OnScreenSpaceCamera();
    }

    /// <summary>
    /// Shows the refund for aborting a build under a fixed title and treats it like a sale, so all
    /// icons stay white.
    /// </summary>
    public void CancelBuildingTooltip(string building, int[] values)
    {
        tooltipName.text = LocalizationManager.GetTranslation("Abort construction");
        selling = true;
        gold.text = values[0].ToString();
        wood.text = values[1].ToString();
        stone.text = values[2].ToString();
        iron.text = values[3].ToString();

        goldImg.color = Color.white;
        woodImg.color = Color.white;
        stoneImg.color = Color.white;
        ironImg.color = Color.white;
        gameObject.SetActive(true);
        inside = true;

        ResourcesPanelUI._ui.UpdateTempSale(int.Parse(gold.text), int.Parse(wood.text), int.Parse(stone.text), int.Parse(iron.text));
        OnScreenSpaceCamera();
    }

    /// <summary>
    /// When towerUpgrade is true, the texts are not refreshed here and must already have been
    /// filled by the caller before the tooltip is placed and shown.
    /// </summary>
    public void SetTooltip(string upgrade, bool towerUpgrade)
    {
        if (!towerUpgrade)
        {
            UpdateTooltip(upgrade);
        }

        if (GUIMode == RenderMode.ScreenSpaceOverlay)
        {
            // Height and width of the current tooltip
            width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];
            // Screen pixels: with the default offsets, a cursor at (500, 300) gives a centre of
            // (460, 390).
            Vector3 pos = Input.mousePosition - new Vector3(xShift, yShift, 0);

            // Pos shift if it is out of the Canvas
            // left limit of canvas
            float l = (pos.x - width / 2f);
            // Treats pos as the tooltip centre; for example, a cursor x of 50 with xShift 40 and
            // width 200 gives pos.x 10 and l of -90, so pos.x becomes 100 and the left edge sits
            // at 0.
            if (l <= 0)
            {
                pos.x += -l;
            }
            // right limit of canvas
            l = (pos.x + width / 2f);
            if (l > screenWidth)
            {
                pos.x -= (l - screenWidth);
            }
            // upper limit of canvas
            l = (screenHeight - pos.y - height / 2f);
            // Trace: yShift goes from -90 to 115 and pos.y gains 230 for this placement; later
            // frames subtract the new yShift, so the tooltip sits 115 below the cursor.
            if ((l <= 0) && (!yShifted))
            {
                yShift = -yShift + 25f;
                pos.y += yShift * 2;
                yShifted = true;
            }

            transform.position = pos;
            gameObject.SetActive(true);
            inside = true;
        }

        else if (GUIMode == RenderMode.WorldSpace)
        {
            width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];
            // Uses Camera.main, not GUICamera, to turn the mouse into world units before the
            // offsets are applied.
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0f);
            float l = (pos.x - width / 2f);
            if (l <= -canvasWidth / 2f)
            {
                pos.x += -canvasWidth / 2f - l;
            }
            l = (pos.x + width / 2f);
            if (l > canvasWidth / 2f)
            {
                pos.x -= (l - canvasWidth / 2f);
            }
            l = (pos.y + height / 2f);
            // Compares the tooltip's top edge with the canvas top at half its height.
            if (l >= canvasHeight / 2f)
            {
                yShift = -yShift + 25f;
                pos.y += yShift * 2;
                yShifted = true;
            }
            // Forces z to 0 so the tooltip stays in the canvas plane.
            transform.position = new Vector3(pos.x, pos.y, 0);
            gameObject.SetActive(true);
            inside = true;
        }
        else if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            // Only shows the tooltip; FixedUpdate then places it through OnScreenSpaceCamera.
            gameObject.SetActive(true);
            inside = true;
        }
    }

    public void HideTooltip()
    {
        // Clears the pending cost or sale preview on the resources panel for every render mode.
        ResourcesPanelUI._ui.CleanTempCosts();
        selling = false;
        if (GUIMode == RenderMode.ScreenSpaceOverlay)
        {
            // Restores the default offsets and flip flags so the next show starts from the same
            // placement, even after an upgrade tooltip set xShift to 120.
            xShift = 40f;
            yShift = -90f;
            xShifted = yShifted = false;
            transform.position = Input.mousePosition - new Vector3(xShift, yShift, 0);
            gameObject.SetActive(false);
            inside = false;
        }
        else if (GUIMode == RenderMode.WorldSpace)
        {
            xShift = 40f;
            yShift = -90f;
            xShifted = yShifted = false;
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0);
            gameObject.SetActive(false);
            inside = false;
        }
        else if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            gameObject.SetActive(false);
            inside = false;
        }
    }

    /// <summary>
    /// Runs on the physics tick, so the tooltip follows the mouse at the fixed timestep rather than
    /// every rendered frame, using the width and height cached at show time.
    /// </summary>
    void FixedUpdate()
    {
        if (inside)
        {
            if (GUIMode == RenderMode.ScreenSpaceOverlay)
            {
                Vector3 pos = Input.mousePosition - new Vector3(xShift, yShift, 0);

                // Pos shift if it is out of the Canvas
                // left limit of canvas
                float l = (pos.x - width / 2f);
                if (l <= 0)
                {
                    pos.x += -l;
                }
                // right limit of canvas
                l = (pos.x + width / 2f);
                if (l > screenWidth)
                {
                    pos.x -= (l - screenWidth);
                }
                // upper limit of canvas
                l = (screenHeight - pos.y - height / 2f);
                if ((l <= 0) && (!yShifted))
                {
                    yShift = -yShift + 25f;
                    pos.y += yShift * 2;
                    yShifted = true;
                }
                transform.position = pos;
            }

            else if (GUIMode == RenderMode.WorldSpace)
            {
                Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0f);
                float l = (pos.x - width / 2f);
                if (l <= -canvasWidth / 2f)
                {
                    pos.x += -canvasWidth / 2f - l;
                }
                l = (pos.x + width / 2f);
                if (l > canvasWidth / 2f)
                {
                    pos.x -= (l - canvasWidth / 2f);
                }
                l = (pos.y + height / 2f);
                // Unlike SetTooltip's world-space branch, this check also requires that no flip
                // has happened yet.
                if ((l >= canvasHeight / 2f) && (!yShifted))
                {
                    yShift = -yShift + 25f;
                    pos.y += yShift * 2;
                    yShifted = true;
                }
                transform.position = new Vector3(pos.x, pos.y, 0);
            }
            else if (GUIMode == RenderMode.ScreenSpaceCamera)
            {
                OnScreenSpaceCamera();
            }
        }
    }

    /// <summary>
    /// Runs only while the object is active, so it keeps the red tint current as the player's
    /// resources change; it relies on the four texts holding integers.
    /// </summary>
    void Update()
    {
        // Skips tinting until the battle map data is ready, since it reads the player's stock from
        // mainMapController.
        if (BattleMapScriptsManager._battleMapScriptsManager.mapDataInitialized) {
            if (selling) {
                goldImg.color = Color.white;
                woodImg.color = Color.white;
                stoneImg.color = Color.white;
                ironImg.color = Color.white;
            }
            else {
				if (int.Parse(gold.text) > GUIManager.GUIMain.mainMapController.gold) {
					goldImg.color = Color.red;
				}
				else {
					goldImg.color = Color.white;
				}

				if (int.Parse(wood.text) > GUIManager.GUIMain.mainMapController.wood) {
					woodImg.color = Color.red;
				}
				else {
					woodImg.color = Color.white;
				}

				if (int.Parse(stone.text) > GUIManager.GUIMain.mainMapController.stone) {
					stoneImg.color = Color.red;
				}
				else {
					stoneImg.color = Color.white;
				}

				if (int.Parse(iron.text) > GUIManager.GUIMain.mainMapController.iron) {
					ironImg.color = Color.red;
				}
				else {
					ironImg.color = Color.white;
				}

			}
		}
    }

    /// <summary>
    /// Places the tooltip for a ScreenSpaceCamera canvas: it takes the offset mouse position into
    /// viewport space, checks the edges against the camera's world-space view corners, and writes
    /// the result back as a world position.
    /// </summary>
    public void OnScreenSpaceCamera()
    {
        // Height and width of the current tooltip
        width = transform.GetComponent<RectTransform>().sizeDelta[0];
        height = transform.GetComponent<RectTransform>().sizeDelta[1];
        // The y part of the subtracted offset is -height/2 - 15, so the tooltip centre starts half
        // its height plus 15 pixels above the cursor.
        Vector3 pos = GUICamera.ScreenToViewportPoint(Input.mousePosition - new Vector3(xShift, - height / 2f - 15, 0));

        // Pos shift if it is out of the Canvas
        // right limit of canvas
        float l;
        // The world positions of the viewport's bottom-left (0,0) and top-right (1,1) corners give
        // the edges used by the checks below.
        Vector3 ubi1 = GUICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 ubi2 = GUICamera.ViewportToWorldPoint(new Vector3(1, 1, 0));
        l = (GUICamera.ViewportToWorldPoint(pos).x + width / 2f);
        // If the right edge passes the view, the tooltip moves left by the overflow plus a further
        // 5 units.
        if (l > ubi2.x) {
            Vector3 shift = new Vector3(l - ubi2.x, 0, 0);
            Vector3 newPos = new Vector3(GUICamera.ViewportToWorldPoint(pos).x - shift.x - 5, pos.y, 0);
            pos.x = GUICamera.WorldToViewportPoint(newPos).x;
        }
        // left limit of canvas
        l = (GUICamera.ViewportToWorldPoint(pos).x - width / 2f);
        // The left check runs after the right one, so when the tooltip is wider than the view, the
        // left edge wins.
        if (l < ubi1.x) {
            Vector3 shift = new Vector3(ubi1.x - l, 0, 0);
            Vector3 newPos = new Vector3(GUICamera.ViewportToWorldPoint(pos).x + shift.x, pos.y, 0);
            pos.x = GUICamera.WorldToViewportPoint(newPos).x;
        }
        // upper limit of canvas
        l = (GUICamera.ViewportToWorldPoint(pos).y + height / 2f);
        // If the top edge passes the view, the tooltip drops by its height plus 15 units, below
        // the cursor.
        if (l > ubi2.y) {
            Vector3 shift = new Vector3(0, 15 + height, 0);
            Vector3 newPos = new Vector3(pos.x, GUICamera.ViewportToWorldPoint(pos).y - shift.y, 0);
            pos.y = GUICamera.WorldToViewportPoint(newPos).y;
        }

        // Drops z so the tooltip lies in the camera's z = 0 plane.
        transform.position = new Vector3(GUICamera.ViewportToWorldPoint(pos).x, GUICamera.ViewportToWorldPoint(pos).y, 0);
        gameObject.SetActive(true);
        inside = true;
    }
}
