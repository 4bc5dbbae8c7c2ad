/*
 * Pans the camera when the pointer sits near a screen edge. Each frame with application focus, it
 * passes the pointer's offset from the screen centre to CameraEffects, unless the middle button is
 * held, the feedback form is open or edge panning is off in settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class MouseMoverArea : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
	bool hasFocus = true;
	public void OnPointerEnter( PointerEventData eventData ) 
	{ }

	public void OnPointerExit( PointerEventData eventData ) 
	{ }

	void Update()
	{
		if (hasFocus)
		{
			if (IsPointerNearEdge () && !Input.GetMouseButton(2) && !MapManager.mm.feedbackFormOpen && GameSettings.settings.GetEdgePan())
			{
				// Offset from the screen centre, so on a 1920x1080 screen a pointer at (1915, 540)
				// gives (955, 0).
				Vector2 mouse = new Vector2(Input.mousePosition.x - (Screen.width / 2), Input.mousePosition.y - (Screen.height / 2));
				CameraEffects._cameraEffects.EdgeOfScreenPan (mouse);
			}
		}
	}

	void OnApplicationFocus(bool focus)
	{
		hasFocus = focus;
	}

	public bool IsPointerNearEdge(){
		Vector2 mousePos = Input.mousePosition;
		// The edge band is 7 pixels wide on each side.
		if ((mousePos.x < 7) || (mousePos.x > Screen.width - 7) ||
		    (mousePos.y < 7) || (mousePos.y > Screen.height - 7))
			return true;
		return false;
	}

}
