/*
 * A left click on this object calls SelectionManager's DeselectAll; other mouse buttons do
 * nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Vectrosity;
using UnityEngine.UI;

public class TerrainInteractionHandler : MonoBehaviour, IPointerClickHandler
{
    public void OnPointerClick(PointerEventData eventData)
    {
        
        if (eventData.button == PointerEventData.InputButton.Left)
        {
            SelectionManager._sm.DeselectAll();
        }
    }

    private void Start()
    {
    }

    private void Update()
    {
           
    }
}
