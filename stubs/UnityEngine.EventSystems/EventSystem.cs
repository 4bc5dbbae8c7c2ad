// Stand-in for Unity's EventSystem, UIBehaviour, BaseEventData, PointerEventData and RaycastResult.
// Nothing is ray cast: the host lists the objects under the pointer in EventSystem.objectsUnderPointer.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        // Filled by the host, topmost first; RaycastAll reports these objects. Empty by default.
        public static readonly List<GameObject> objectsUnderPointer = new List<GameObject>();

        public EventSystem()
        {
            systems.Add(this);
        }

        // The first active event system, or a new one when the scene holds none.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(es => es == null);
                foreach (EventSystem es in systems)
                    if (es.isActiveAndEnabled)
                        return es;
                return new GameObject("EventSystem").AddComponent<EventSystem>();
            }
        }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
        }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (GameObject go in objectsUnderPointer)
                raycastResults.Add(new RaycastResult { gameObject = go });
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
        public Vector2 position { get; set; }
    }
}
