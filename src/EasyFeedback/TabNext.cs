/*
 * Lets Tab and Shift+Tab move keyboard focus between linked input fields, by polling the keyboard
 * every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyFeedback
{
public class TabNext : MonoBehaviour {
    public InputField Next;
    public InputField Previous;

    /// <summary>
    /// Update is called once per frame
    /// </summary>
    void Update () {
        // Tab without either Shift key moves focus to `Next`, but only while this field is
        // focused.
        if (Next != null && GetComponent<InputField>().isFocused == true && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.RightShift) && Input.GetKeyDown(KeyCode.Tab)) {
            GetComponent<InputField> ().DeactivateInputField ();
            Next.Select ();
            Next.ActivateInputField ();
        } else if (Previous != null && GetComponent<InputField>().isFocused == true) {
            if (Input.GetKey (KeyCode.LeftShift) || Input.GetKey (KeyCode.RightShift)) {
                if (Input.GetKeyDown (KeyCode.Tab)) {
                    GetComponent<InputField> ().DeactivateInputField ();
                    Previous.Select ();
                    Previous.ActivateInputField ();
                }
            }
        }
    }
}
}
