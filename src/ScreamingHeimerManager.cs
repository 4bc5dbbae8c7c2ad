using UnityEngine;

/// <summary>
/// Marker that follows the cursor while it is active.
/// </summary>
public class ScreamingHeimerManager : MonoBehaviour {

    public bool isActive;

    public GameObject mouthMarker;


    private AudioObject curses;

    // Activates the marker
    public void ActivateMarker()
    {
        isActive = true;
        this.gameObject.SetActive(true);

        UpdatePosition();
    }

    // Deactivates the marker
    public void DeactivateMarker()
    {
        isActive = false;
        this.gameObject.SetActive(false);
    }

    void Start () {
    }
	
	// Update is called once per frame
	void Update () {

        if (isActive)
        {
            UpdatePosition();
        }
    }

    // Updates the position of this gameobject to the mouse position
    public void UpdatePosition()
    {
        Vector2 localPos;

        // Needs a RectTransform and the UI camera, in the same way as the repair marker.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.transform as RectTransform, Input.mousePosition, GUIManager.GUIMain.UICamera, out localPos);
        this.transform.position = this.transform.TransformPoint(localPos);
    }
}
