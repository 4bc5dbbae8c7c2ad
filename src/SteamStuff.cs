/*
 * Keeps its GameObject alive across scene loads; it has no other behaviour.
 */
using UnityEngine;

public class SteamStuff : MonoBehaviour
{
    private void Awake() {
        DontDestroyOnLoad(gameObject);
    }
}
