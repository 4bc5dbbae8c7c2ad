/*
 * Keeps the first GameObject with this component alive across scene loads and destroys any later
 * duplicate in Awake.
 */
using UnityEngine;

public class GenericSingleton : MonoBehaviour {
    public static GenericSingleton _manager;

    void Awake()
    {

        if (_manager == null)
        {
            _manager = this;
            DontDestroyOnLoad(gameObject);
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
            return;
        }
    }
}
