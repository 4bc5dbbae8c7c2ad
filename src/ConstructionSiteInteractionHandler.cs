/*
 * Routes pointer events on a construction site to its ConstructionSiteManager: hovering highlights
 * it and leaving removes the highlight unless the site is selected. Hover and click are ignored
 * while MapManager is placing resources, hiring a soldier or building a tower.
 */
using UnityEngine;
using UnityEngine.EventSystems;
public class ConstructionSiteInteractionHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
	public ConstructionSiteManager site;

	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		if(!site.selected)
		{
			site.Dehighlight();
		}
	}

	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if(!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
		{
			site.Highlight();
		}
	}

	void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
	{
		if(!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
		{
			// Any selected tower and any open tower panel are cleared first, so only the site ends
			// up selected.
			if(MapManager.mm.selectedTower != null)
			{
				MapManager.mm.selectedTower.DeselectTower();
			}
			if(GUIManager.GUIMain.towerUIOpen)
			{
				GUIManager.GUIMain.towerUI.ClosePanel();
			}
			MapManager.mm.SelectSite(site);
		}
	}
}
