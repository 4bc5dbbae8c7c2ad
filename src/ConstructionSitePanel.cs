/*
 * Drives the panel for a selected construction site. OpenPanel records the site and the scaled
 * panel size, and Update then calls PanelPosition every frame to keep the panel at the site's
 * screen position, clamped inside the UI camera's view. The buttons close the panel, centre the
 * view on the site, or start a two-step dismantle: the confirm and cancel buttons are revealed
 * first, and ConfirmCancel dismantles the site and closes. Hovering any button shows a tooltip
 * through GUIManager, and leaving it hides both tooltip kinds.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConstructionSitePanel : MonoBehaviour
{
    public ConstructionSiteManager constructionSite;

    public Button closeButton;
    public Button abortButton;
    public Button confirmCancel;
    public Button abortCancel;
    public Button centerButton;

    public RectTransform panelFrame;

    /// <summary>
    /// Panel size in the UI camera's world units: the frame's size delta multiplied by the current
    /// Y scale factor.
    /// </summary>
    private float panelRealHeight, panelpRealWidth;

    public Camera GUICamera;

    public float width;
    public float height;
    /// <summary>
    /// Offsets added to the half-size in each edge check; OpenPanel sets both to 0.
    /// </summary>
    public float centerX;
    public float centerY;

    private float angleBuildingPanel;

    /// <summary>
    /// True when the site's viewport position lies outside 0 to 1 on either axis; the centre button
    /// is shown only in that case.
    /// </summary>
    public bool buildingOutOfScreen;

    void Start()
    {
        centerButton.onClick.AddListener(delegate { CenterOnBuilding(); });
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        abortButton.onClick.AddListener(delegate { StartCancellingBuilding(); });
        confirmCancel.onClick.AddListener(delegate { ConfirmCancel(); });
        abortCancel.onClick.AddListener(delegate { Cancel(); });

        // Hover callbacks are routed by GameObject name in OnPointerEnter, so the button objects'
        // names must match the cases there.
        MouserPointerHandler.mph.AddMouseTracker(abortButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(centerButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(confirmCancel.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(abortCancel.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);

        ToggleConfCanc(false);
        // The panel starts hidden, with the confirm pair already collapsed, until OpenPanel is
        // called.
        gameObject.SetActive(false);
    }
    public void OpenPanel(ConstructionSiteManager toOpen)
    {
        constructionSite = toOpen;
        // Both dimensions are scaled by the Y scale factor.
        height = panelRealHeight = panelFrame.sizeDelta.y * GUIManager.GUIMain.currentYScaleFactor;
        width = panelpRealWidth = panelFrame.sizeDelta.x * GUIManager.GUIMain.currentYScaleFactor;
        centerX = 0.0f;
        centerY = 0.0f;
        GUIManager.GUIMain.OpenConstructionSitePanel();
        PanelPosition();
        gameObject.SetActive(true);

    }

    /// <summary>
    /// constructionSite stays set after closing. Update stops running once the object is inactive,
    /// so positioning stops anyway.
    /// </summary>
    public void ClosePanel()
    {
        GUIManager.GUIMain.CloseConstructionSitePanel();
        MapManager.mm.DeselectSite();
        if (GUIManager.GUIMain.ttp != null) {
            GUIManager.GUIMain.ttp.HideTooltip();
        }
        if (GUIManager.GUIMain.Cttp != null) {
            GUIManager.GUIMain.Cttp.HideTooltip();
        }
        gameObject.SetActive(false);
    }

    private void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Abort":
                // The Abort button uses the cost tooltip, given the site name and SalesValues();
                // the other buttons use the plain text tooltip.
                GUIManager.GUIMain.Cttp.CancelBuildingTooltip(constructionSite.siteName, constructionSite.SalesValues());
                break;
            case "CancelButton":
                GUIManager.GUIMain.ttp.SetTooltip("Cancel");
                break;
            case "CenterButton":
                GUIManager.GUIMain.ttp.SetTooltip("Center view on building");
                break;
            case "ConfirmButton":
                GUIManager.GUIMain.ttp.SetTooltip("Confirm cancel");
                break;
            case "CloseButton":
                GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
        }
    }

    /// <summary>
    /// Both tooltips are hidden, each null-checked, because the pointer can leave a button
    /// whichever kind of tooltip was shown.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        if (GUIManager.GUIMain.ttp != null) {
            GUIManager.GUIMain.ttp.HideTooltip();
        }
        if (GUIManager.GUIMain.Cttp != null)
        {
            GUIManager.GUIMain.Cttp.HideTooltip();
        }
    }



    public void StartCancellingBuilding()
    {
        ToggleConfCanc(true);
        AudioController.Play("UIClick");
        if (GUIManager.GUIMain.ttp != null)
        {
            GUIManager.GUIMain.ttp.HideTooltip();
        }
        if (GUIManager.GUIMain.Cttp != null)
        {
            GUIManager.GUIMain.Cttp.HideTooltip();
        }
    }

    public void ConfirmCancel()
    {
        // The site is dismantled first; the tooltips and the confirm pair are then cleared, and
        // ClosePanel deselects the site.
        constructionSite.DismantleSite();
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");
        if (GUIManager.GUIMain.ttp != null)
        {
            GUIManager.GUIMain.ttp.HideTooltip();
        }
        if (GUIManager.GUIMain.Cttp != null)
        {
            GUIManager.GUIMain.Cttp.HideTooltip();
        }
        ToggleConfCanc(false);
        ClosePanel();
    }

    public void Cancel()
    {
        
        AudioController.Play("UIClick");
        ToggleConfCanc(false);
    }

    public void ToggleConfCanc(bool val)
    {
        confirmCancel.gameObject.SetActive(val);
        abortCancel.gameObject.SetActive(val);
    }

    /// <summary>
    /// Only records the site position and raises the centring flag on MouseManager; nothing in this
    /// method moves the camera.
    /// </summary>
    public void CenterOnBuilding()
    {
        AudioController.Play("UIClick");
        MouseManager.mm.buildingPosition = constructionSite.transform.position;
        MouseManager.mm.centeringBuilding = true;
    }

    public void PanelPosition()
    {

        // The site's world position goes to screen pixels through the main camera, then to a
        // viewport point of the UI camera. unmodifiedPos keeps that unclamped point for the
        // off-screen test below.
        Vector3 unclampedPositionViewport = Camera.main.WorldToScreenPoint(constructionSite.transform.position);
        Vector3 pos = GUIManager.GUIMain.UICamera.ScreenToViewportPoint(unclampedPositionViewport);
        Vector3 unmodifiedPos = pos;

        float extremePos;

        Vector3 bottomLeft = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 topRight = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(new Vector3(1, 1, 0));

        // The right, left and top edges are each pulled inside the UI camera's view rectangle,
        // using half the panel size plus centerX or centerY.
        extremePos = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).x + (width / 2 + centerX);
        if (extremePos > topRight.x)
        {
            Vector3 diff = new Vector3(extremePos - topRight.x, 0, 0);
            Vector3 fixedPos = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).x - diff.x, pos.y, 0);
            pos.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(fixedPos).x;

        }

        extremePos = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).x - (width / 2 - centerX);
        if (extremePos < bottomLeft.x)
        {
            Vector3 diff = new Vector3(bottomLeft.x - extremePos, 0, 0);
            Vector3 fixedPos = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).x + diff.x, pos.y, 0);
            pos.x = GUIManager.GUIMain.UICamera.WorldToViewportPoint(fixedPos).x;

        }

        extremePos = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y + (height / 2 + centerY);

        if (extremePos > topRight.y)
        {
            Vector3 diff = new Vector3(0, extremePos - topRight.y, 0);
            Vector3 fixedPos = new Vector3(pos.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y - diff.y, 0);
            pos.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(fixedPos).y;
        }

        // The bottom margin depends on horizontal placement: 105 units when the panel's viewport x
        // is within 0.31 to 0.71, otherwise 60. The panel is raised so its bottom edge lands at
        // that margin. For example, a bottom edge 20 below bottomLeft.y in the middle band moves
        // up by 125.
        extremePos = GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y - (height / 2 - centerY);
        if (pos.x >=  0.31 && pos.x <= 0.71) {
            if (extremePos < bottomLeft.y + 105.0f) {
                Vector3 diff = new Vector3(0, bottomLeft.y - extremePos, 0);
                Vector3 fixedPos = new Vector3(pos.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y + diff.y + 105.0f, 0);
                pos.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(fixedPos).y;
            }
        }
        else if (extremePos < bottomLeft.y + 60.0f) {
            Vector3 diff = new Vector3(0, bottomLeft.y - extremePos, 0);
            Vector3 fixedPos = new Vector3(pos.x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y + diff.y + 60.0f, 0);
            pos.y = GUIManager.GUIMain.UICamera.WorldToViewportPoint(fixedPos).y;
        }

        transform.position = new Vector3(GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).x, GUIManager.GUIMain.UICamera.ViewportToWorldPoint(pos).y, 0.0f);

        if (unmodifiedPos.x < 0.0f || unmodifiedPos.x > 1.0f || unmodifiedPos.y < 0.0f || unmodifiedPos.y > 1.0f)
        {
            buildingOutOfScreen = true;
            
            // Angle from the clamped panel to the real site, in viewport units. Subtracting 90
            // gives zero rotation when the site is straight above, and a site directly to the
            // right (angle 0) rotates the button by -90 degrees.
            angleBuildingPanel = Mathf.Atan2((unmodifiedPos.y - pos.y),(unmodifiedPos.x - pos.x)) * Mathf.Rad2Deg;

            centerButton.gameObject.SetActive(true);
            centerButton.transform.localRotation = Quaternion.AngleAxis(angleBuildingPanel - 90.0f, new Vector3(0, 0, 1));
        }
        else
        {
            buildingOutOfScreen = false;
            centerButton.gameObject.SetActive(false);
        }

        
    }

    /// <summary>
    /// Repositions the panel every frame while a site is set, so it keeps up with camera movement.
    /// </summary>
    private void Update()
    {
        if(constructionSite != null) {
            PanelPosition();
        }
    }
}
