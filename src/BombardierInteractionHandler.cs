/*
 * Routes pointer events on a balloon to its manager: hovering highlights it and makes it
 * transparent, leaving restores it, and a click selects it; entering and clicking do nothing while
 * any of MapManager's building or hiring flags is set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BombardierInteractionHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    //Reference to balloon
    public BombardierManager balloon;

    //Mouse UI functions
    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        // A selected balloon keeps its highlight after the pointer leaves; transparency is reset
        // either way.
        if (!balloon.isSelected)
        {
            balloon.DeHighlight();
        }
        balloon.SetTransparency(false);
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
        {
            balloon.Highlight();
            balloon.SetTransparency(true);
        }
    }

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        if (!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
            SelectionManager._sm.SelectBombardier(balloon);
    }
}
