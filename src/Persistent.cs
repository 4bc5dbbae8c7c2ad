/*
 * Keeps the first instance alive across scene loads and destroys any later duplicate GameObject in
 * Awake.
 */
using UnityEngine;

public class Persistent : MonoBehaviour
{
    public static Persistent _manager;

    void Awake()
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }
}
