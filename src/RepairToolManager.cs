/*
 * A repair marker that follows the cursor. Activating it sets MapManager.hasRepairTool, and while
 * it is active Update moves the marker to the mouse every frame. Hovering calls OnTower or
 * OffTower, which ask the lower GUI how much can be repaired and then switch the outline colour,
 * the hammer's valid flag and the tooltip to match.
 */
using UnityEngine;

public class RepairToolManager : MonoBehaviour {

    // Management
    public _2dxFX_Outline markerOutline;
    public TowerManager hoveredTower;

    public Animator hammerAnimator;

    // Logic
    public bool isActive;
    public bool isOnTower = false;
    public bool isRepairPossible = false;

    #region Activation
    // Activates the repair marker
    public void ActivateRepairMarker()
    {
        isActive = true;
        MapManager.mm.hasRepairTool = true;
        this.gameObject.SetActive(true);

        // The marker starts red until a repairable tower is hovered.
        RepairPossible(false);

        UpdatePosition();
    }

    // Deactivates the repair marker
    public void DeactivateRepairMarker()
    {
        isActive = false;
        MapManager.mm.hasRepairTool = false;
        this.gameObject.SetActive(false);

        GUIManager.GUIMain.ttp.HideTooltip();
        hammerAnimator.SetBool("valid", false);
        LowerLeftUI._ui.repairIsActive = false;
    }
    #endregion

    #region Mouse Events
    public void OnTower(TowerManager tower)
    {
        hoveredTower = tower;
        int amountToRepair = GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(hoveredTower, true);
        // Repair is offered only when UpdateMaxRepairCosts reports a positive amount and the tower
        // is not already being repaired.
        if (amountToRepair > 0 && !hoveredTower.towerBeingRepaired)
        {
            isOnTower = true;
            isRepairPossible = true;
            RepairPossible(true);

            // #A takes the repairable amount and #B the missing health; for example, 100 maximum
            // and 60 current health give 40.
            GUIManager.GUIMain.ttp.SetTooltip("Repair up to #A#B damage", amountToRepair.ToString(), (hoveredTower.towerHealth - hoveredTower.currentHealth).ToString());
        }
        else
        {
            isOnTower = true;
            isRepairPossible = false;
            RepairPossible(false);

            GUIManager.GUIMain.ttp.HideTooltip();
        }
    }

    public void OffTower()
    {
        hoveredTower = null;
        isOnTower = false;
        RepairPossible(false);

        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void RepairPossible(bool val)
    {
        if (val)
        {
            markerOutline._ColorX = Color.green;
            hammerAnimator.SetBool("valid", true);
        }
        else
        {
            markerOutline._ColorX = Color.red;
            hammerAnimator.SetBool("valid", false);
        }
    }

    // Updates the position of this gameobject to the mouse position
    public void UpdatePosition()
    {
        Vector2 localPos;

        // Maps the mouse position into this RectTransform's local space through the UI camera,
        // then back into world space.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, Input.mousePosition, GUIManager.GUIMain.UICamera, out localPos);
        this.transform.position = this.transform.TransformPoint(localPos);
    }

    #endregion

    #region Updates
    void Update () {

        if (isActive)
        {
            UpdatePosition();
        }
	}
    #endregion
}
