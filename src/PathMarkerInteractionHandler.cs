/*
 * Forwards pointer events on a path marker to the main GUI: entering shows a tooltip for the
 * number after the parent name's first underscore ("Path_3" gives 3), exiting hides it, clicking
 * opens the scouts report.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PathMarkerInteractionHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public PathStartMarker psm;

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        GUIManager.GUIMain.scTtp.HideTooltip();
    }

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        GUIManager.GUIMain.scTtp.SetTooltip(int.Parse(gameObject.transform.parent.name.Split('_')[1]));
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        GUIManager.GUIMain.OpenScoutsReport();
    }
}
