using UnityEngine;
using UnityEngine.Events;

public class MouserPointerHandler : MonoBehaviour
{

    public static MouserPointerHandler mph;

    /// <summary>
    /// The first instance persists across scenes; later ones destroy their whole GameObject, not
    /// just the component.
    /// </summary>
    public void Awake()
    {
        
        // First we check if there are any other instances conflicting
        if (mph == null)
        {
            // Sets itself as a persisting component, among scenes

            DontDestroyOnLoad(gameObject);
            mph = this;

        }
        else
        {
            if (mph != this)
            {
                // If that is the case, we destroy other instances
                Destroy(gameObject);
            }
        }
    }

    /// <summary>
    /// Must be called for AwakeCall to run; the listener fires at most once.
    /// </summary>
    public void RegisterToManager()
    {
        
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// Repeats the singleton check for the case where mph was cleared after Awake.
    /// </summary>
    public void AwakeCall(AwakenCompletedEvent e)
    {
        if (mph == null)
        {
            mph = this;

        }
        else
        {
            if (mph != this)
            {
                // If that is the case, we destroy other instances
                Destroy(gameObject);
            }
        }
    }

    public void Start()
    {
        
        // Subscribes only if that manager exists when Start runs; one created later is never
        // hooked.
        if (ResearchScriptsManager._rsm != null)
        {
            ResearchScriptsManager._rsm.OnManagerAwake += ManagedAwake;
        }
        
    }

    public void ManagedAwake()
    {
        if (mph == null)
        {
            mph = this;

        }
        else
        {
            if (mph != this)
            {
                // If that is the case, we destroy other instances
                Destroy(gameObject);
            }
        }
    }

    //METODO QUE AÑADE EL TRACKEO AL OBJETO QUE RECIBE
    public void AddMouseTracker(GameObject uiItem, UnityAction<GameObject> OnPointerEnter, UnityAction<GameObject> OnPointerExit)
    {
        UIPointerTrigger uiPointer = uiItem.GetComponent<UIPointerTrigger>();

        if (uiPointer == null)
        {
            uiPointer = uiItem.AddComponent<UIPointerTrigger>();
        }

        // Reuses an existing trigger so repeated calls don't stack components; the callbacks it
        // holds are replaced by InitCallBacks.
        uiPointer.InitCallBacks(OnPointerEnter, OnPointerExit);

    }

    //METODO QUE ELIMINA EL TRACKEO AL OBJETO QUE RECIBE
    public void RemoveMouseTracker(GameObject uiItem)
    {
        UIPointerTrigger uiPointer = uiItem.GetComponent<UIPointerTrigger>();

        if (uiPointer != null)
        {
            // Destroy takes effect at the end of the frame, so the trigger can still fire during
            // this frame.
            Destroy(uiPointer);
        }
    }
}
