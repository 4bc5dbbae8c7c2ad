using I2.Loc;
using System.Xml.Serialization;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// UIPointerTrigger.cs:
//
// This script registers pointer enter and exit event for any UI button or image that has it attached to it.
// Use InitCallBacks to set the functions that occur when a pointer enters or exits the GameObject position
//

public class UIPointerTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private UnityAction<GameObject> OnPointerEnter;
    private UnityAction<GameObject> OnPointerExit;

    /// <summary>
    /// Must be called before any pointer event reaches this object; the handlers invoke the
    /// callbacks without a null check.
    /// </summary>
    public void InitCallBacks(UnityAction<GameObject> Enter, UnityAction<GameObject> Exit)
    {
        OnPointerEnter = Enter;
        OnPointerExit = Exit;
    }


    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        OnPointerEnter(this.gameObject);

    }

    void IPointerExitHandler.OnPointerExit(PointerEventData eventData)
    {
        OnPointerExit(this.gameObject);
    }
}
