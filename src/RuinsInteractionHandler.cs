/*
 * Forwards pointer enter and exit events on this object to the linked ruins' highlight and
 * dehighlight methods.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class RuinsInteractionHandler : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RuinsManager ruins;

    public void OnPointerExit(PointerEventData eventData)
    {
        ruins.Dehighlight();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        ruins.Highlight();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
    }
}
