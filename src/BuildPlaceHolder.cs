/*
 * Shows a tinted preview of a building while it is being placed. Show and Hide toggle the preview
 * object and set or clear MainBuildingManager._mbm.placeHolderScript, so that field points at this
 * instance only while it is visible. SetBuildingPlaceHolder picks the building's sprite and
 * per-building offsets. UpdatePlaceHolder colours it green or red by validity, and UpdatePosition
 * moves it with a fixed shift.
 */
using UnityEngine;

public class BuildPlaceHolder : MonoBehaviour
{
    public Transform placeHolderTransform;
    public SpriteRenderer sprite;
    public SpriteRenderer area;
    public Transform areaTransform;

    public SpriteRenderer basement;

    public bool canBeBuilt;
    /// <summary>
    /// Offset added to every position given to UpdatePosition.
    /// </summary>
    public Vector3 placeHolderShift;

    public void Init()
    {
        placeHolderTransform.gameObject.SetActive(false);
    }

    public void Show()
    {
        placeHolderTransform.gameObject.SetActive(true);
        MainBuildingManager._mbm.placeHolderScript = this;
    }

    public void Hide()
    {
        placeHolderTransform.gameObject.SetActive(false);
        MainBuildingManager._mbm.placeHolderScript = null;
    }

    public void SetBuildingPlaceHolder(string building)
    {
        // Takes the second sprite (index 1) of the building's sprite list.
        sprite.sprite = MainBuildingManager._mbm.buildingSprites[building][1];
        // Names other than these four leave the previous local position and scale untouched, so
        // the last building's layout carries over.
        switch (building)
        {
            case "Lumberjack":
                {
                    sprite.transform.localPosition = new Vector3(0, 2.7f, -2.0f);
                    sprite.transform.localScale = new Vector3(6, 6, 1);
                    break;
                }
            case "Iron Mine":
                {
                    sprite.transform.localPosition = new Vector3(0, 7.7f, -2.0f);
                    sprite.transform.localScale = new Vector3(5, 5, 1);
                    break;
                }
            case "Quarry":
                {
                    sprite.transform.localScale = new Vector3(5, 5, 1);
                    sprite.transform.localPosition = new Vector3(0, 7.7f, 0);
                    break;
                }
            case "Builder's Tent":
                {
                    sprite.transform.localScale = new Vector3(5, 5, 1);
                    sprite.transform.localPosition = new Vector3(0, 7.7f, 0);
                    break;
                }
        }
    }
    public void UpdatePlaceHolder(bool valid)
    {
        // Valid is green, invalid is red, with alpha 0.7 for the sprite, 0.6 for the area and 0.5
        // for the paler basement tint.
        if (valid)
        {
            sprite.color = new Color(0.0f, 1.0f, 0.0f, 0.7f);
            // The area is tinted only when areaTransform is set; buildings without a range area
            // leave it null.
            if (areaTransform != null)
                area.color = new Color(0.0f, 1.0f, 0.0f, 0.6f);

            basement.color = new Color(0.7f, 1.0f, 0.7f, 0.5f);
        }
        else
        {
            sprite.color = new Color(1.0f, 0.0f, 0.0f, 0.7f);
            if (areaTransform != null)
                area.color = new Color(1.0f, 0.0f, 0.0f, 0.6f);

            basement.color = new Color(1.0f, 0.7f, 0.7f, 0.5f);
        }
    }
    public void UpdatePosition(Vector3 position)
    {
        // For example, position (10,0,5) with shift (0,1,0) gives (10,1,5).
        placeHolderTransform.position = position + placeHolderShift;
    }
}
