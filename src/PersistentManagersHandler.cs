/*
 * Keeps one instance alive across scene loads: the first to wake claims _manager, and later copies
 * destroy themselves.
 */
using UnityEngine;

public class PersistentManagersHandler : MonoBehaviour
{
    public static PersistentManagersHandler _manager;

   
    private void Awake()
    {
        if (_manager == null)
        {
            _manager = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }
}
