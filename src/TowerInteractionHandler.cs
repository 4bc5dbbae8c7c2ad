/*
 * Handles pointer hover and left clicks on a tower, using the global mode flags on MapManager.mm
 * to decide what happens. Hovering highlights the tower and updates the repair tool marker and the
 * balloon marker, and leaving undoes these. A click finds every tower under the cursor. With one
 * or none it selects or repairs this tower, and with several it opens a stack selector listing
 * them. thisTower is looked up again from the root object on each event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TowerInteractionHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
  public TowerManager thisTower;

  public MapManager mainMapController;

  public SelectionManager selectionController;

  void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
  {
    // The TowerManager is looked up again here, so the field is current even if Init was never
    // called.
    this.thisTower = base.transform.root.GetComponent<TowerManager>();
    if (this.thisTower != null)
    {
      // A selected tower stays highlighted after the pointer leaves, and so does any tower while
      // shouting.
      if (!this.thisTower.towerSelected && !MapManager.mm.isShouting)
      {
        this.thisTower.towerSpriteScript.Dehighlight();
      }
      if (MapManager.mm.hasRepairTool)
      {
        MainBuildingManager._mbm.repairToolMarker.OffTower();
      }
      if (MapManager.mm.hasBalloonSelected && MapManager.mm.selectedBombardier.ownerTower == this.thisTower)
      {
        MainBuildingManager._mbm.balloonMarker.SetBalloonMarker(true);
      }
    }
  }

  void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
  {
    // Hover does nothing while building, placing resources, hiring or placing fixed fire.
    if (!MapManager.mm.buildingTower && !MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.isPlacingFixedFire)
    {
      this.thisTower = base.transform.root.GetComponent<TowerManager>();
      if (this.thisTower != null)
      {
        // isShouting is tested only here, so in shouting mode the markers still update but the
        // tower is not highlighted.
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower && !MapManager.mm.isPlacingFixedFire && !MapManager.mm.isShouting)
        {
          this.thisTower.towerSpriteScript.Highlight();
        }
        // The repair marker only appears on towers that are not already being repaired or
        // upgraded.
        if (MapManager.mm.hasRepairTool && !this.thisTower.towerBeingRepaired && !this.thisTower.towerBeingUpgraded)
        {
          MainBuildingManager._mbm.repairToolMarker.OnTower(this.thisTower);
        }
        if (MapManager.mm.hasBalloonSelected && MapManager.mm.selectedBombardier.ownerTower == this.thisTower)
        {
          // The marker gets false when the selected balloon is below its maximum bombs or health.
          // For example, 2 of 3 bombs gives false, and full bombs and health give true.
          if (MapManager.mm.selectedBombardier.remainingBombs < MapManager.mm.selectedBombardier.maxBombs || MapManager.mm.selectedBombardier.balloonHealth < MapManager.mm.selectedBombardier.maxHealth)
          {
            MainBuildingManager._mbm.balloonMarker.SetBalloonMarker(false);
            return;
          }
          MainBuildingManager._mbm.balloonMarker.SetBalloonMarker(true);
          return;
        }
        else if (MainBuildingManager._mbm.balloonMarker != null)
        {
          MainBuildingManager._mbm.balloonMarker.SetBalloonMarker(true);
        }
      }
    }
  }

  public void OnPointerClick(PointerEventData eventData)
  {
    if (!MapManager.mm.buildingTower && !MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.isShouting && eventData.button == PointerEventData.InputButton.Left)
    {
      Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
      // A zero direction makes RaycastAll return every 2D collider at the cursor point.
      RaycastHit2D[] source = Physics2D.RaycastAll(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero);
      List<TowerManager> list = new List<TowerManager>();
      foreach (RaycastHit2D raycastHit2D in source)
      {
        if (raycastHit2D.collider.name == "TowerClickCollider")
        {
          list.Add(raycastHit2D.transform.root.gameObject.GetComponent<TowerManager>());
        }
      }
      // With zero or one tower hit, the click acts on this tower alone. Two overlapping towers
      // give a count of 2 and open the stack panel instead.
      if (list.Count <= 1)
      {
        this.thisTower = base.transform.root.GetComponent<TowerManager>();
        // Clicking the tower that owns the selected balloon does nothing here.
        if (this.thisTower != null && !MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower && (!MapManager.mm.hasBalloonSelected || MapManager.mm.selectedBombardier.ownerTower != this.thisTower))
        {
          SelectionManager._sm.DeselectBombardier();
          if (MapManager.mm.hasRepairTool)
          {
            // After repair starts, OnTower updates the marker for this tower's new repairing
            // state.
            if (MainBuildingManager._mbm.repairToolMarker.isRepairPossible && !this.thisTower.towerBeingRepaired && !this.thisTower.towerBeingUpgraded)
            {
              this.thisTower.StartRepairing();
              MainBuildingManager._mbm.repairToolMarker.OnTower(this.thisTower);
              return;
            }
          }
          else
          {
            SelectionManager._sm.SelectTower(this.thisTower);
            return;
          }
        }
      }
      else
      {
        // Selections are cleared before the panel opens, so the player picks one tower from the
        // stack.
        SelectionManager._sm.DeselectAll();
        GUIManager.GUIMain.towerStackSelector.OpenPanel(list);
      }
    }
  }

  private void Start()
  {
  }

  public void Init()
  {
    // Init and InitNew both cache the root object's TowerManager in the same way.
    this.thisTower = base.transform.root.GetComponent<TowerManager>();
  }

  public void InitNew()
  {
    this.thisTower = base.transform.root.GetComponent<TowerManager>();
  }

  private void Update()
  {
  }
}
