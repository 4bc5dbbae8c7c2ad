/*
 * Opens or closes a panel by setting the animator's "open" bool, leaving the transition itself to
 * the animator.
 */
using UnityEngine;

public class DarkPanelManager : MonoBehaviour {
    public Animator panelAnimator;

    public void Open() {
        panelAnimator.SetBool("open", true);
    }

    public void Close() {
        panelAnimator.SetBool("open", false);
    }
}
