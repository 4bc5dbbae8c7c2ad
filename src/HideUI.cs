/*
 * Scene-level singleton, not kept across loads, that polls the keyboard each frame. Holding H and
 * pressing U toggles the UI and feedback objects together. Holding Left Shift and pressing A calls
 * GUIManager.GUIMain.NewWave.
 */
using UnityEngine;

/// <summary>
/// hides the UI, maks it different to see visually the graphical results
/// </summary>
public class HideUI : MonoBehaviour {

    public static HideUI _hu;
    public GameObject UI;
    public GameObject feedback;

    void Awake()
    {
        if (_hu == null)
        {
            _hu = this;
        }
        else if (_hu != this)
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        // hides the ui
        if (Input.GetKey(KeyCode.H))
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                ToggleUI();
            }
        }

        if (Input.GetKey(KeyCode.LeftShift))
        {
            if (Input.GetKeyDown(KeyCode.A))
            {
                GUIManager.GUIMain.NewWave();
            }
        }
    }

    public void ToggleUI()
    {
        // The toggle decides only from UI's state and forces feedback to match it.
        if (UI.activeInHierarchy)
        {
            UI.SetActive(false);
            feedback.SetActive(false);
        }
        else
        {
            UI.SetActive(true);
            feedback.SetActive(true);
        }
    }
}
