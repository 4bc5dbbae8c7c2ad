/*
 * Moves a marker to follow the mouse during attack or scouting actions. Start caches the GUI
 * camera and hides the marker. ActivateMarker shows the marker and passes the attack value to the
 * cursor and warning handlers. DeactivateMarker hides it and passes -1 to the warning handler.
 * Update is empty, so the marker moves only when a caller runs UpdateMarker each frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackScoutMarker : MonoBehaviour 
{
    //graphic elements
    public TextMeshProUGUI percentage;
    public TextMeshProUGUI time;
    public Image icon;

    private Camera GUICamera;
    
	void Start () 
    {
        GUICamera = GameObject.Find("GUICamera").GetComponent<Camera>();
        gameObject.SetActive(false);
	    
	}
    
    public void ActivateMarker(int attack)
    {
        gameObject.SetActive(true);
        TacticalMouseManager.tmh.HideGauntledCursor(attack);
        TacticalGUIManager.tgm.actionWarningUI.Warning(attack);
    }

    public void DeactivateMarker()
    {
        gameObject.SetActive(false);
        TacticalMouseManager.tmh.ShowGauntledCursor();
        TacticalGUIManager.tgm.actionWarningUI.Warning(-1);
    }

    public void UpdateMarker()
    {
        MoveMarker();
    }

	private void MoveMarker()
    {
        // The mouse position is converted to a viewport point and then to a world point, both
        // through the GUI camera.
        Vector3 gui = GUICamera.ScreenToViewportPoint(Input.mousePosition);
        // The depth is dropped so the marker sits at world z 0.
        transform.position = new Vector3(GUICamera.ViewportToWorldPoint(gui).x, GUICamera.ViewportToWorldPoint(gui).y, 0);
    }

    void Update () 
    {
		
	}
}
