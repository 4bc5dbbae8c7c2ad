/*
 * Attaches pointer callbacks to UI objects through Unity's EventTrigger component, reusing one
 * that is already present or adding a new one. AddEnterExitPointerTriggers registers an enter
 * callback and an exit callback. Both go through AddPointerTrigger, which wraps the action so it
 * receives the trigger's GameObject, and then through AddEventTrigger, which appends an entry for
 * the event type.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class EventTriggerManager : MonoBehaviour {

    public static EventTriggerManager etm;

    void Awake() {
        if (etm == null) {
            etm = this;
        } else {
            if (etm != this) {
                Destroy(this.gameObject);
            }
        }
    }

    public void AddEnterExitPointerTriggers(GameObject uiItem, UnityAction<GameObject> OnPointerEnter, UnityAction<GameObject> OnPointerExit) {
        // Check if the UI item has an EventTrigger component, if it doesnt add one
        EventTrigger uiTrigger = uiItem.GetComponent<EventTrigger>();
        if (uiTrigger == null) {
            uiTrigger = uiItem.AddComponent<EventTrigger>();
        }
        AddPointerTrigger(uiTrigger, OnPointerEnter, EventTriggerType.PointerEnter);
        AddPointerTrigger(uiTrigger, OnPointerExit, EventTriggerType.PointerExit);
    }

    public void AddPointerTrigger(EventTrigger evTrig, UnityAction<GameObject> action, EventTriggerType triggerType) {
        EventTrigger.TriggerEvent trgger = new EventTrigger.TriggerEvent();
        // The wrapper ignores the event data and passes evTrig.gameObject instead, so one handler
        // can tell which UI item fired.
        AddEventTrigger(evTrig, (eventData) => {
            action(evTrig.gameObject);
        }, triggerType);
        EventTrigger.Entry En = new EventTrigger.Entry() {
            callback = trgger,
            eventID = triggerType
        };
        evTrig.triggers.Add(En);
    }

    public void AddEventTrigger(EventTrigger evTrig, UnityAction<BaseEventData> action, EventTriggerType triggerType) {
        EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();
        trigger.AddListener((eventData) => {
            action((BaseEventData)eventData);
        }
        );
        EventTrigger.Entry entry = new EventTrigger.Entry() {
            callback = trigger,
            eventID = triggerType,
        };
        // Entries are only appended and never replaced, so registering the same action twice makes
        // it fire twice per event.
        evTrig.triggers.Add(entry);
    }
}
