/*
 * Keeps one instance across scene loads: the first is stored in _sm and persists, while later
 * copies destroy their GameObject.
 */
using UnityEngine;

public class SteamworksManager : MonoBehaviour
{
    public static SteamworksManager _sm;

    void Awake() {
        if (_sm == null) {
            DontDestroyOnLoad(gameObject);
            _sm = this;
        } else if (_sm != this) {
            Destroy(gameObject);
        }
    }
}
