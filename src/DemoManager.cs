/*
 * Keeps one DemoManager alive across scene loads and destroys later copies; justOpened starts true
 * on that first instance.
 */
using UnityEngine;

public class DemoManager : MonoBehaviour {
    public bool justOpened = true;

    public static DemoManager demo;

    void Awake() {
        if (demo == null) {
            DontDestroyOnLoad(this.gameObject);
            demo = this;
        } else {
            if (demo != this) {
                Destroy(this.gameObject);
            }
        }
    }
}
