/*
 * Routes pointer events on an upgrade or repair site to that site and its tower. Enter and click
 * are ignored while MapManager is building resources, hiring a soldier or building a tower.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UpgradeRepairSiteInteractionHandler : MonoBehaviour, IPointerClickHandler, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler
{
    public UpgradeRepairSiteManager site;

    #region Pointer Event Handlers

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        // Leaving the site keeps its highlight while the tower stays selected.
        if (!site.tower.towerSelected)
        {
            site.Dehighlight();
        }
    }
    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
        {
            site.Highlight();
            // Entering also highlights the tower sprite, but leaving only dehighlights the site.
            site.tower.towerSpriteScript.Highlight();
        }
    }
    
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
        {
            SelectionManager._sm.SelectTower(site.tower);
        }
    }

    #endregion
}
