/*
 * Icon button for a single event, either random or rebellious. The two Init…Event calls store the
 * event, pick its icon and show the button. Clicking opens the matching event panel and hovering
 * shows the event's name as a tooltip. Init must run first to hook up the click and hover
 * handlers, and randomEvent decides which stored event every handler uses.
 */
using UnityEngine;
using UnityEngine.UI;
public class EventButton : MonoBehaviour
{
    /// <summary>
    /// Selects between ranEv and rebEv; the unselected field may still hold an earlier event.
    /// </summary>
    public bool randomEvent;
    public RebelliousEvent rebEv;
    public RandomEvent ranEv;

    public Image eventImage;

    Button thisButton;
    public void Init()
    {
        thisButton = gameObject.GetComponent<Button>();
        thisButton.onClick.AddListener(delegate { OpenEvent(); });
        MouserPointerHandler.mph.AddMouseTracker(gameObject, OnPointerEnter, OnPointerExit);
    }

    public void InitRandomEvent(RandomEvent r)
    {
        ranEv = r;
        randomEvent = true;
        // The event's positive value is cast to RandomEventType to pick the icon.
        eventImage.sprite = Ico._i.randomEvents[(RandomEventType)ranEv.positive];
        gameObject.SetActive(true);
    }

    public void InitRebelliousEvent(RebelliousEvent r)
    {
        rebEv = r;
        randomEvent = false;
        eventImage.sprite = Ico._i.eventsSeriousness[rebEv.seriousness];
        gameObject.SetActive(true);    
    }

    /// <summary>
    /// Only hides the button; the stored events are kept.
    /// </summary>
    public void NotActive()
    {
        gameObject.SetActive(false);
    }
    public void OpenEvent()
    {
        if (randomEvent)
        {
            OpenRandomEvent();
        }
        else
        {
            OpenRebelliousEvent();
        }
    }

    public void OpenRebelliousEvent()
    {
        TacticalGUIManager.tgm.eventGUI.OpenEventPanel(rebEv);
        // Hides the hover tooltip once the event panel has opened.
        OnPointerExit(gameObject);
    }
    public void OpenRandomEvent()
    {
        TacticalGUIManager.tgm.randomEventGUI.OpenPanel(ranEv);
        OnPointerExit(gameObject);
    }

    public void OnPointerEnter(GameObject hovered)
    {
        if (randomEvent)
        {
            TacticalGUIManager.tgm.mmttp.SetTooltip(ranEv.name);
        }
        else
        {
            TacticalGUIManager.tgm.mmttp.SetTooltip(rebEv.name);
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
