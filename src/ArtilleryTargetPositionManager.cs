/*
 * Groups the transforms and sprite renderers of a target marker, its flag and its area, with the
 * tower the marker belongs to.
 */
using UnityEngine;

public class ArtilleryTargetPositionManager : MonoBehaviour
{
    public Transform thisTransform;
    public Transform colliderTransform;
    public Transform flagTransform;
    public SpriteRenderer flagRenderer;
    public Transform areaTransform;
    public SpriteRenderer areaRenderer;
    public TowerManager sourceTower;

    public bool ValidPosition()
    {
        return false;
    }
}
