/*
 * Passes a deactivate request on to the assigned loading screens manager.
 */
using UnityEngine;

public class CloseLoadingScreen : MonoBehaviour {
    public LoadingScreensManager lsm;

    public void Deactivate() {
        lsm.DeactivateObject();
    }
}
