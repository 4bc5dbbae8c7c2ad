/*
 * Lets the player place an artillery tower's fixed firing point with the mouse. Activate raises
 * MapManager's placing flag, closes the tower panel and makes the marker follow the cursor each
 * frame. Placement ends through SetFirePoint, which hands the point to the tower, or through
 * AbortSettingFirePosition. Both reopen the panel, clear the flag and hide the marker.
 */
using UnityEngine;

public class FixedPointFireMarker : MonoBehaviour
{
    public TowerManager ownerTower;
    public ArtilleryManager ownerArtillery;
    public Transform markerTransform;
    public SpriteRenderer markerSprite;
    public Transform areaSpriteTransform;
    public SpriteRenderer areaSprite;
    public Transform colliderTransform;

    public bool isActive = false;
    public bool isValidPosition = false;

    public void Activate(TowerManager tower)
    {
        MapManager.mm.isPlacingFixedFire = true;
        ownerTower = tower;
        ownerArtillery = tower.artilleryManager;
        isActive = true;

        // Starts in the invalid state, red with the area sprite hidden, until ValidPosition(true)
        // is called.
        ValidPosition(false);
        gameObject.SetActive(true);
        UpdatePosition();

        GUIManager.GUIMain.towerUI.CloseWithoutDeselecting();

    }

    public void UpdatePosition()
    {
        // Keeps only the cursor's world x and y and forces z to 0, so the marker sits on the map
        // plane.
        transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 0f);
    }

    private void Update()
    {
        if (isActive)
        {
            UpdatePosition();
        }
    }

    public void ValidPosition (bool value)
    {
        if (value)
        {
            isValidPosition = true;
            markerSprite.color = new Color(0f, 1f, 0f, 0.9f);
            areaSprite.color = new Color(1f, 1f, 1f, 0.5f);
            areaSpriteTransform.gameObject.SetActive(true);
        }
        else
        {
            isValidPosition = false;
            markerSprite.color = new Color(1f, 0f, 0f, 0.9f);
            areaSprite.color = new Color(1f, 0f, 0f, 0.5f);
            areaSpriteTransform.gameObject.SetActive(false);
        }
    }

    public void SetFirePoint(Vector3 position)
    {
        ownerTower.SetFixedPointPosition(position);
        GUIManager.GUIMain.towerUI.OpenPanel(ownerTower);
        MapManager.mm.isPlacingFixedFire = false;
        isActive = false;
        gameObject.SetActive(false);
    }

    public void AbortSettingFirePosition()
    {
        // Aborting before any Activate leaves ownerTower null, so the panel is reopened only when
        // a tower was set.
        if (ownerTower != null)
        {
            GUIManager.GUIMain.towerUI.OpenPanel(ownerTower);
        }
        MapManager.mm.isPlacingFixedFire = false;
        isActive = false;
        gameObject.SetActive(false);
    }
}
