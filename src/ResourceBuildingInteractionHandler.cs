/*
 * Passes pointer events on a resource building to SelectionManager for the building in rbm. A left
 * click selects it and hovering highlights it, but only while no resource building, soldier hire
 * or tower placement is in progress.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class ResourceBuildingInteractionHandler : MonoBehaviour,IPointerClickHandler,IPointerEnterHandler,IPointerExitHandler {

	public ResourceBuildingManager rbm;
	
	/**
	 * Select the corresponding building when clicked
	 */
	public void OnPointerClick(PointerEventData eventData)
	{
		if(eventData.button == PointerEventData.InputButton.Left)
		{
			if(!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier && !MapManager.mm.buildingTower)
			{
				
				SelectionManager._sm.SelectBuilding (rbm);
			} 
			else
			{
				// A blocked click is only logged, with the three mode flags in the order they were
				// checked.
				Debug.Log("Can't select now: " + MapManager.mm.buildingResources+","+ MapManager.mm.hiringSoldier+","+ 
				MapManager.mm.buildingTower);
			}
		}
	}
	
	void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
	{
		if(!MapManager.mm.buildingResources && !MapManager.mm.hiringSoldier  && !MapManager.mm.buildingTower)
		{
			
			SelectionManager._sm.HighlightBuilding (rbm);
		} 
	}
	
	
	void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
	{
		
		// Dehighlight has no mode check, so leaving always clears the highlight.
		SelectionManager._sm.DehighlightBuilding (rbm);
	}
	
	
	
}
