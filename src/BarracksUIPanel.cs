/*
 * Drives the panel for a selected barracks, which shows three soldier slots, the building's health
 * bar and its action buttons. OpenPanel binds the panel to a building, fills each slot and its
 * hire state, and sets the animator's "open" flag, while Start wires the button handlers and hover
 * tooltips. Every frame, Update places the panel beside the building's screen position, keeps it
 * inside the UI camera's view, and turns the center button into an arrow toward the building when
 * it is off screen. Selling takes two clicks: SellBarracks reveals confirm and cancel, and
 * ConfirmSell sells and closes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BarracksUIPanel : MonoBehaviour
{
    public ResourceBuildingManager building;
    public BarracksManager barracks;

    public Animator panelAnimator;

    public Button closeButton;
    public Button centerButton;
    public Button sellButton;
    public Button repairButton;
    public Button confirmSell;
    public Button cancelSell;
    public Button infoButton;

    public SoldierUIElement soldier1;
    public SoldierUIElement soldier2;
    public SoldierUIElement soldier3;

    public Image healthBar;

    public RectTransform panelFrame;
    public RectTransform contents;
    public RectTransform positionMarker;

    /// <summary>
    /// Frame size scaled once in Start; the positioning code reads only the public height and width
    /// copies, and both use the GUI's Y scale factor.
    /// </summary>
    private float panelRealHeight;
    private float panelpRealWidth;

    public RectTransform infoPanel;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI health;
    public TextMeshProUGUI armor;
    public TextMeshProUGUI speed;
    public TextMeshProUGUI fireResistance;
    public TextMeshProUGUI level;

    /// <summary>
    /// Anchored positions for the info panel, one per soldier slot index 0 to 2; Start overwrites
    /// any values set in the inspector.
    /// </summary>
    public Vector2 panelPosition0;
    public Vector2 panelPosition1;
    public Vector2 panelPosition2;

    public float width;
    public float height;
    public float centerX;
    public float centerY;

    /// <summary>
    /// Angle in degrees from the clamped panel to the off-screen building, used to rotate the
    /// center button.
    /// </summary>
    private float angleBuildingPanel;
    /// <summary>
    /// Recomputed every frame by BarracksPosition; true while the building's unclamped viewport
    /// point lies outside 0 to 1 on either axis.
    /// </summary>
    public bool buildingOutOfScreen;

    private void Start()
    {
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        sellButton.onClick.AddListener(delegate { SellBarracks(); });
        centerButton.onClick.AddListener(delegate { CenterOnBarracks(); });
        repairButton.onClick.AddListener(delegate { RepairBuilding(); });
        confirmSell.onClick.AddListener(delegate { ConfirmSell(); });
        cancelSell.onClick.AddListener(delegate { CancelSell(); });
        infoButton.onClick.AddListener(delegate { OpenEncyclopedia(); });
        // Computed only here, so positioning keeps using the scale factor in effect at Start.
        height = panelRealHeight = panelFrame.sizeDelta.y * GUIManager.GUIMain.currentYScaleFactor;
        width = panelpRealWidth = panelFrame.sizeDelta.x * GUIManager.GUIMain.currentYScaleFactor;
        // Offset of the position marker, added into every edge test in BarracksPosition.
        centerX = positionMarker.anchoredPosition.x;
        centerY = positionMarker.anchoredPosition.y;
        panelPosition0 = new Vector2(0f, 0f);
        panelPosition1 = new Vector2(23f, -55f);
        panelPosition2 = new Vector2(0f, -110f);

        // All buttons share one enter and exit handler pair; OnPointerEnter switches on the
        // GameObject name, so these objects' names must match its case labels.
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sellButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(centerButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(repairButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(confirmSell.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelSell.gameObject, OnPointerEnter, OnPointerExit);
        infoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Requires rbm.barracks to be set; the repair button is shown only while current health
    /// differs from full health.
    /// </summary>
    public void OpenPanel(ResourceBuildingManager rbm)
    {
        building = rbm;
        barracks = building.barracks;

        if (rbm.currentHealth == rbm.buildingHealth)
        {
            repairButton.gameObject.SetActive(false);
        }
        else
        {
            repairButton.gameObject.SetActive(true);
        }

        GUIManager.GUIMain.barracksUIOpen = true;
        GUIManager.GUIMain.OpenBarracksPanel();

        // A slot receives its own index when that soldier exists and -1 when empty;
        // barracks.soldiers needs at least three entries.
        if (barracks.soldiers[0] != null)
        {
            soldier1.Open(0);
        }
        else { soldier1.Open(-1); }

        if (barracks.soldiers[1] != null)
        {
            soldier2.Open(1);
        }
        else { soldier2.Open(-1); }

        if (barracks.soldiers[2] != null)
        {
            soldier3.Open(2);
        }
        else { soldier3.Open(-1); }

        // Run after the slots are opened so empty slots are enabled or disabled against current
        // gold.
        UpdateHirability();

        panelAnimator.SetBool("open", true);
        // Hidden on every open so a confirmation left pending from an earlier opening does not
        // reappear.
        confirmSell.gameObject.SetActive(false);
        cancelSell.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the stat texts and moves the info panel next to the given slot; an index outside 0 to
    /// 2 leaves its position unchanged.
    /// </summary>
    public void OpenInfoPanel(SoldierManager soldier, int index)
    {
        level.text = soldier.level.ToString();
        damage.text = soldier.GetDamage().ToString();
        health.text = soldier.GetCurrentHealth().ToString() + "/" + soldier.GetHealth().ToString();
        armor.text = soldier.GetArmor().ToString() + "/" + "-";
        speed.text = soldier.GetSpeed().ToString();
        fireResistance.text = soldier.fireResistance.ToString() + "/" + "-";
        switch (index)
        {
            case 0: infoPanel.anchoredPosition = panelPosition0; break;
            case 1: infoPanel.anchoredPosition = panelPosition1; break;
            case 2: infoPanel.anchoredPosition = panelPosition2; break;
        }
        infoPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only empty slots change; each is compared with the Spearman gold cost, and gold equal to the
    /// cost counts as affordable, so cost 50 with 50 gold activates while 49 gold deactivates.
    /// </summary>
    public void UpdateHirability()
    {
        int spearmanGold = SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue;

        if (!soldier1.hasSoldier)
        {
            if (spearmanGold > MapManager.mm.gold) { soldier1.Deactivate(); }
            else { soldier1.Activate(); }
        }
        if (!soldier2.hasSoldier)
        {
            if (spearmanGold > MapManager.mm.gold) { soldier2.Deactivate(); }
            else { soldier2.Activate(); }
        }
        if (!soldier3.hasSoldier)
        {
            if (spearmanGold > MapManager.mm.gold) { soldier3.Deactivate(); }
            else { soldier3.Activate(); }
        }
    }

    public void CloseInfoPanel()
    {
        infoPanel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Names without a tooltip case, or with an empty one, show nothing.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "CloseButton":
                GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
            case "Health":
                break;
            case "Armor":
                break;
            case "AlignToBarracks":
                GUIManager.GUIMain.ttp.SetTooltip("Center view on building");
                break;
            case "BarracksInfo":
                GUIManager.GUIMain.ttp.SetTooltip("Buildings Encyclopedia: Barracks");
                break;
            case "RepairButton":

                break;
            case "SellButton":
                GUIManager.GUIMain.ttp.SetTooltip("Sell");
                break;
            case "CancelButton":
                GUIManager.GUIMain.ttp.SetTooltip("Cancel");
                break;
            case "ConfirmButton":
                GUIManager.GUIMain.ttp.SetTooltip("Sell barracks  (All units hired will be fired)");
                // Refund preview: each resource value times the building's modifier, truncated by
                // the int cast, so goldValue 100 with modifier 0.5 gives 50 and woodValue 15 gives
                // 7.
                ResourcesPanelUI._ui.UpdateTempSale((int)(barracks.resourceBuilding.goldValue * barracks.resourceBuilding.modifier), (int)(barracks.resourceBuilding.woodValue * barracks.resourceBuilding.modifier), (int)(barracks.resourceBuilding.stoneValue * barracks.resourceBuilding.modifier), (int)(barracks.resourceBuilding.ironValue * barracks.resourceBuilding.modifier));
                break;
        }
    }

    /// <summary>
    /// Runs for every tracked button, so it also clears a refund preview left by the confirm
    /// button.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        ResourcesPanelUI._ui.CleanTempCosts();
    }

    public void SellBarracks()
    {
        confirmSell.gameObject.SetActive(true);
        cancelSell.gameObject.SetActive(true);
    }

    /// <summary>
    /// The preview is cleared before the sale, and the panel closes afterwards.
    /// </summary>
    public void ConfirmSell()
    {
        confirmSell.gameObject.SetActive(false);
        cancelSell.gameObject.SetActive(false);
        ResourcesPanelUI._ui.CleanTempCosts();
        barracks.resourceBuilding.SellBuilding();
        ClosePanel();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void CancelSell()
    {
        confirmSell.gameObject.SetActive(false);
        cancelSell.gameObject.SetActive(false);
    }

    public void OpenEncyclopedia()
    {
        GUIManager.GUIMain.buildingsEnGUI.OpenResourcesPanel("Barracks");
    }

    /// <summary>
    /// Needs a building bound by OpenPanel; the building stays selected while a soldier hire is in
    /// progress.
    /// </summary>
    public void ClosePanel()
    {
        GUIManager.GUIMain.barracksUIOpen = false;
        panelAnimator.SetBool("open", false);
        if (!MapManager.mm.hiringSoldier)
        {
            building.DeselectBuilding();
        }
    }

    /// <summary>
    /// Hands the building's position to MouseManager and raises its centering flag.
    /// </summary>
    public void CenterOnBarracks()
    {
        MouseManager.mm.barracksPosition = building.buildingPosition;
        MouseManager.mm.centeringBarracks = true;
    }

    public void RepairBuilding()
    {

    }

    /// <summary>
    /// Tracking starts once OpenPanel has bound a building.
    /// </summary>
    private void Update()
    {
        if (building != null)
        {
            BarracksPosition();
        }
    }

    /// <summary>
    /// Maps the building from the main camera's screen space to the UI camera's viewport, then
    /// clamps right, left, up and down in turn; each edge works in UI world units and converts back
    /// to viewport, so later checks see earlier shifts.
    /// </summary>
    private void BarracksPosition()
    {
        Vector3 buildingPosition = Camera.main.WorldToScreenPoint(building.buildingPosition); //Returns the buildin's screen position
        Vector3 viewPort = GUIManager.GUIMain.UICamera.ScreenToViewportPoint(buildingPosition); // Returns the buildin's viewport position on the UI camera
        // Unclamped copy kept for the off-screen test and the arrow angle.
        Vector3 v3 = viewPort;
        float calculateSum;
        Vector3 viewPointMin = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 viewPointMax = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(1, 1, 0));

        // Right edge is the center plus half the width plus centerX; with viewPointMax.x 10,
        // center 9, width 4 and centerX 0 the edge is 11, so the center moves left by 1 to 8.
        calculateSum = (GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).x + ((width / 2) + centerX)); //Right
        if (calculateSum > viewPointMax.x)
        {
            Vector3 difference = new Vector3(calculateSum - viewPointMax.x, 0, 0);
            Vector3 e = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).x - difference.x, viewPort.y, 0);
            viewPort.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(e).x;
        }

        // Left edge subtracts width/2 - centerX, so the marker offset moves both horizontal edges
        // the same way.
        calculateSum = (GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).x - (width / 2 - centerX)); //Left
        if (calculateSum < viewPointMin.x)
        {
            Vector3 difference = new Vector3(viewPointMin.x - calculateSum, 0, 0);
            Vector3 e = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).x + difference.x, viewPort.y, 0);
            viewPort.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(e).x;
        }

        // Applied before the bottom check, so if the panel is taller than the view the bottom
        // margin takes precedence.
        calculateSum = (GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y + ((height / 2) + centerY));      //Up
        if (calculateSum > viewPointMax.y)
        {
            Vector3 difference = new Vector3(0, calculateSum - viewPointMax.y, 0);
            Vector3 e = new Vector3(viewPort.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y - difference.y, 0);
            viewPort.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(e).y;
        }

        calculateSum = (GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y - ((height / 2) - centerY));      //Down
        // Bottom margin depends on horizontal position: between 0.31 and 0.71 of the viewport
        // width the panel's lower edge is kept 105 units above the bottom, elsewhere 60.
        if (viewPort.x >= 0.31 && viewPort.x <= 0.71)
        {
            if (calculateSum < viewPointMin.y + 105)
            {
                // Shift is the distance from the minimum plus the margin, so a lower edge at -20
                // with minimum 0 moves up 125 and lands at 105.
                Vector3 difference = new Vector3(0, viewPointMin.y - calculateSum, 0);
                Vector3 e = new Vector3(viewPort.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y + difference.y + 105, 0);
                viewPort.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(e).y;
            }
        }
        else
        {
            if (calculateSum < viewPointMin.y + 60)
            {
                Vector3 difference = new Vector3(0, viewPointMin.y - calculateSum, 0);
                Vector3 e = new Vector3(viewPort.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y + difference.y + 60, 0);
                viewPort.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(e).y;
            }
        }

        // Both axes come from the clamped viewport point, with z fixed at 0.
        this.transform.position = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(viewPort).y, 0f);
        //Se activa si el edificio está fuera de pantalla.
        if (v3.x < 0 || v3.x > 1 || v3.y < 0 || v3.y > 1)
        {
            buildingOutOfScreen = true;
            // Uses viewport coordinates of the unclamped building point and the clamped panel
            // point; subtracting 90 leaves the button unrotated when the building lies straight
            // above the panel.
            angleBuildingPanel = Mathf.Atan2(v3.y - viewPort.y, v3.x - viewPort.x) * Mathf.Rad2Deg;
            centerButton.gameObject.SetActive(true);
            centerButton.transform.localRotation = Quaternion.AngleAxis(angleBuildingPanel - 90, new Vector3(0, 0, 1));
        }
        else
        {
            buildingOutOfScreen = false;
            centerButton.gameObject.SetActive(false);
        }
    }
}
