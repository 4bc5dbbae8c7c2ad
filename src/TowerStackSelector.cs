using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Small picker shown beside two or three overlapping towers. Each button selects, repairs or
/// highlights one of them, and the picker follows the first tower while staying on screen.
/// </summary>
public class TowerStackSelector : MonoBehaviour
{
    // reference to overlapping towers
    public List<TowerManager> towers;

    // UI BRING TO FRONT VARIABLES //

    /// <summary>
    /// The exact UI position is moved relative to  the
    /// Unity is world space, so we need to move based in camera points
    /// </summary>

    public Camera UICamera;                     // camera associated to overlay canvas
    /// <summary>
    /// Not null only while the picker is open; Update tracks this tower's position each frame.
    /// </summary>
    public TowerManager ownerTower;


    // BUTTONS THINGS //
    public Animator thisAnimator;             // Animator of tower display panel
    /// <summary>
    /// Buttons map to list indices 0, 1 and 2, and their GameObject names "T1" to "T3" are matched
    /// by the hover handlers.
    /// </summary>
    public Button T1;                           //first tower, closes to castle
    public Button T2;                           //second tower, farther to castle
    public Button T3;                           //third tower, extra stacked tower; may not be filled all times
    public Image T1_image;
    public Image T2_image;
    public Image T3_image;
    public Transform childPanel;                //panel wrapper to set it on screen
    public Button closeButton;           // button to close the panel

    // width of the tower panel
    public float width, height, centerX, centerY;
    float xShift, yShift;


    // CONTROLS ON CAMERA TOWER //
    bool towerOutScreen;        // is the tower outide the gameview
    float angleTowerPanel;      // angle to point the tower point
    #region  --Start and Open Variables--

    private void Start()
    {
        T1.onClick.AddListener(() => { SelectTower(0); });
        T2.onClick.AddListener(() => { SelectTower(1); });
        T3.onClick.AddListener(() => { SelectTower(2); });

        // event triggers control
        MouserPointerHandler.mph.AddMouseTracker(T1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(T2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(T3.gameObject, OnPointerEnter, OnPointerExit);

        closeButton.onClick.AddListener(() => {ClosePanel(); });
    }
    public void OpenPanel(List<TowerManager> towersUnder)        //opening after being called by tower on clic; place all visuals
    {
        // The list must not be empty. Any count other than 2 takes the three-button branch and
        // reads towers[2], so it needs at least three entries.
        ownerTower = towersUnder[0];            // the tower is the array
        towers = towersUnder;                   // set all towers in scene view

        int towerLen = towers.Count;             // how many towers
        if (towerLen == 2)
        {
            T1.gameObject.SetActive(true);
            T2.gameObject.SetActive(true);
            T3.gameObject.SetActive(false);

            T1_image.sprite = GUIManager.GUIMain.towerIconsSprites[towers[0].towerName];
            T2_image.sprite = GUIManager.GUIMain.towerIconsSprites[towers[1].towerName];
        }
        else
        {
            T1.gameObject.SetActive(true);
            T2.gameObject.SetActive(true);
            T3.gameObject.SetActive(true);

            T1_image.sprite = GUIManager.GUIMain.towerIconsSprites[towers[0].towerName];
            T2_image.sprite = GUIManager.GUIMain.towerIconsSprites[towers[1].towerName];
            T3_image.sprite = GUIManager.GUIMain.towerIconsSprites[towers[2].towerName];
        }

        TowerPosition();
        // Positioned before the open animation starts, so the panel does not appear at its
        // previous place first.
        thisAnimator.SetBool("open", true);

        GUIManager.GUIMain.towerStackSelectorOpen = true;           // open rings in UI
    }

    
    public void SelectTower(int tower)      // press the cicrle to select tower and check which one has been selected
    {
        AudioController.Play("UIClick");
        TowerManager selectedTower = towers[tower];     // which tower ou have selected

        // A click does nothing while building, hiring or placing a tower; the picker still closes
        // at the end.
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)       // make sure not to bruid in a tower already andd the player is not hiring soldiers
        {
            // Skips the selection when the chosen tower owns the balloon bombardier currently
            // selected.
            if (!(MapManager.mm.hasBalloonSelected && MapManager.mm.selectedBombardier.ownerTower == selectedTower))        // if a bombardier is not deploying
            {

                SelectionManager._sm.DeselectBombardier();

                if (MapManager.mm.hasRepairTool)         // player has repair tool selected
                {
                    // Repair starts only on a tower that is neither being repaired nor upgraded,
                    // and only where the repair marker allows it.
                    if (MainBuildingManager._mbm.repairToolMarker.isRepairPossible && selectedTower.towerBeingRepaired == false && selectedTower.towerBeingUpgraded == false)           // it is able to repair that tower 

                    {

                        selectedTower.StartRepairing();
                        MainBuildingManager._mbm.repairToolMarker.OnTower(selectedTower);           
                    }
                }
                else
                {
                    SelectionManager._sm.SelectTower(selectedTower);            // click tower as normal
                }


            }
        } 

        // Runs on every path, so the picker always closes after a button press.
        ClosePanel();        // close the panel window after the tower was selected
    }

    public void ClosePanel()        // close panel, wrapper
    {
        //dehighlight tower renderers
        if (towers.Count > 0 && towers[0] != null) towers[0].towerSpriteScript.Dehighlight();
        if (towers.Count > 1 && towers[1] != null) towers[1].towerSpriteScript.Dehighlight();
        if (towers.Count > 2 && towers[2] != null) towers[2].towerSpriteScript.Dehighlight();

        AudioController.Play("UIClick");          // sound for closing
        // The flag is set to true here as well as on open, so closing does not clear it.
        GUIManager.GUIMain.towerStackSelectorOpen = true;     // assign when it is open (true), so it can navigate between towers
        // Clearing the owner stops Update from repositioning the picker after it closes.
        ownerTower = null;
        thisAnimator.SetBool("open", false);      // close animation open
    }

    #endregion

    #region  --Movement Update--
    void Update()       //Constantlt update the info about the tower
    {
        // Escape calls ClosePanel even when the picker is already closed, which also plays the
        // click sound.
        if (Input.GetKeyDown(KeyCode.Escape)) ClosePanel();
        if (ownerTower != null) TowerPosition();      //then match the values to the panel; position the panel somewhat above it; so it does not cover it because no getting tred on img itself
    }

    private void TowerPosition()
    {
        // Get Object in world space and convert to screen space
        Vector3 screenTower = Camera.main.WorldToScreenPoint(ownerTower.towerCenter - new Vector3(xShift, yShift, 0));
        // Convert from Screen Space to Viewport space
        Vector3 vpTower = UICamera.ScreenToViewportPoint(screenTower);

        // Keeps the unclamped viewport position so the later check can tell whether the tower
        // itself is off screen.
        Vector3 clamped = vpTower;

        Vector3 minTower = UICamera.ViewportToWorldPoint(new Vector3(0, 0, 0));
        Vector3 maxTower = UICamera.ViewportToWorldPoint(new Vector3(1f, 1f, 0));

        // Intercepts boundaries ///
        float pos;

        // X limits
        pos = UICamera.ViewportToWorldPoint(vpTower).x + (width / 2f + centerX);
        // Each clamp works in UI world units: it finds the panel edge from the half-size plus the
        // centre offset, measures how far it goes past the screen edge, and pulls the point back
        // by that amount. For example, a right edge at 12 against a limit of 10 moves the point
        // left by 2.
        if (pos > maxTower.x)
        {
            Vector3 delta = new Vector3(pos - maxTower.x, 0, 0);
            Vector3 delta2 = new Vector3(UICamera.ViewportToWorldPoint(vpTower).x - delta.x, vpTower.y, 0);
            vpTower.x = UICamera.WorldToViewportPoint(delta2).x;
        }

        pos = UICamera.ViewportToWorldPoint(vpTower).x - (width / 2f - centerX);
        if (pos < minTower.x)
        {
            Vector3 delta = new Vector3(minTower.x - pos, 0, 0);
            Vector3 delta2 = new Vector3(UICamera.ViewportToWorldPoint(vpTower).x + delta.x, vpTower.y, 0);
            vpTower.x = UICamera.WorldToViewportPoint(delta2).x;
        }

        // Y Upper
        pos = UICamera.ViewportToWorldPoint(vpTower).y + (height / 2f + centerY);
        if (pos > maxTower.y)
        {
            Vector3 delta = new Vector3(0, pos - maxTower.y, 0);
            Vector3 delta2 = new Vector3(vpTower.x, UICamera.ViewportToWorldPoint(vpTower).y - delta.y, 0);
            vpTower.y = UICamera.WorldToViewportPoint(delta2).y;
        }

        // Y lower
        pos = UICamera.ViewportToWorldPoint(vpTower).y - (height / 2f - centerY);


        // Near the horizontal middle of the screen the bottom margin is 105 units instead of 60,
        // so the panel sits higher there.
        if (vpTower.x >= 0.31f && vpTower.x <= 0.71f)
        {
            // we are in the middle
            if (pos < minTower.y + 105)                           // this is in case it is on the lowest of the view online minTower.Y is too low to see tower, so brute force bring up way to see it
            {
                Vector3 delta = new Vector3(0, minTower.y - pos, 0);
                Vector3 delta2 = new Vector3(vpTower.x, UICamera.ViewportToWorldPoint(vpTower).y + delta.y + 105, 0);
                vpTower.y = UICamera.WorldToViewportPoint(delta2).y;
            }

        }
        else
        {
            // normal height adjusting
            if (pos < minTower.y + 60)                           // this is in case it is on the lowest of the view online minTower.Y is too low to see tower, so brute force bring up way to see it
            {
                Vector3 delta = new Vector3(0, minTower.y - pos, 0);
                Vector3 delta2 = new Vector3(vpTower.x, UICamera.ViewportToWorldPoint(vpTower).y + delta.y + 60, 0);
                vpTower.y = UICamera.WorldToViewportPoint(delta2).y;
            }
        }

        childPanel.position = new Vector3(UICamera.ViewportToWorldPoint(vpTower).x, UICamera.ViewportToWorldPoint(vpTower).y, 0);


        // ADJUST HOW MUCH THE TOWER IS OUT IN ORDER TO SHOW THE ARROW; we need to check the intercept of the viewport to the view screen
        if (clamped.x < 0 || clamped.x > 1 || clamped.y < 0 || clamped.y > 1)      // Panel out of bound, then we need to point out its position
        {

            towerOutScreen = true;

            // Angle in degrees from the clamped panel position towards the off-screen tower; 0
            // points right and 90 points up.
            angleTowerPanel = Mathf.Atan2(clamped.y - vpTower.y, clamped.x - vpTower.x) * Mathf.Rad2Deg;       //to move the broken arrow; get the angle difference; difference in radians to how it is in camera
        }
        else
        {
            towerOutScreen = false;
            // Tells the mouse manager the panel has reached an on-screen position.
            MouseManager.mm.panelReached = true;       // this will allow to center the tower in camera
        }
    }

    /// <summary>
    /// Asks the mouse manager to move the camera onto the owner tower and resets the reached flag.
    /// </summary>
    void CenterTower()
    {
        // put the tower in the center of the game camera view
        MouseManager.mm.towerPosition = ownerTower.towerCenter;
        MouseManager.mm.centeringTower = true;
        MouseManager.mm.panelReached = false;       // reset the check for variables
    }

    #endregion

    #region Tower Highlighting
    /// <summary>
    /// Relies on the hovered GameObject being named "T1", "T2" or "T3". Index checks skip buttons
    /// that have no tower when only two are stacked.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)          // highlight hovered tower
    {
        switch (hovered.name)
        {
            case "T1":
                if (towers.Count > 0 && towers[0] != null)
                    towers[0].towerSpriteScript.Highlight();
                break;

            case "T2":
                if (towers.Count > 1 && towers[1] != null)
                    towers[1].towerSpriteScript.Highlight();
                break;

            case "T3":
                if (towers.Count > 2 && towers[2] != null)
                    towers[2].towerSpriteScript.Highlight();
                break;

        }
    }

    public void OnPointerExit(GameObject hovered)        // restore up
    {
        switch (hovered.name)
        {
            case "T1":
                if (towers.Count > 0 && towers[0] != null)
                    towers[0].towerSpriteScript.Dehighlight();
                break;

            case "T2":
                if (towers.Count > 1 && towers[1] != null)
                    towers[1].towerSpriteScript.Dehighlight();
                break;

            case "T3":
                if (towers.Count > 2 && towers[2] != null)
                    towers[2].towerSpriteScript.Dehighlight();
                break;

        }
    }
    #endregion
}
