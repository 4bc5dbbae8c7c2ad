/*
 * Runs subscribed callbacks from Start in a fixed order: OnManagerAwake, OnElementsAwake, then
 * OnStart, skipping any with no subscribers. A second instance removes only its own component,
 * leaving its GameObject in place.
 */
using UnityEngine;
using UnityEngine.Events;

public class ResearchScriptsManager : MonoBehaviour
{
    public UnityAction OnManagerAwake;
    public UnityAction OnElementsAwake;
    public UnityAction OnStart;
    public static ResearchScriptsManager _rsm;

    void Awake()
    {

        if (_rsm == null)
        {
            _rsm = this;
        }
        else
        {
            Destroy(this);
        }

    }

    void Start()
    {
        ManagedAwake();
        ManagedStart();
    }

    private void ManagedAwake()
    {

        if (OnManagerAwake != null)
        {

            OnManagerAwake();

        }

        if (OnElementsAwake != null)
        {

            OnElementsAwake();

        }

    }

    private void ManagedStart()
    {

        if (OnStart != null)
        {

            OnStart();

        }

    }

}
