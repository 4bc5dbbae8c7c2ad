/*
 * Runs once after placement: it sets depth from the root's height, looks up the MapManager.mm.grid
 * value for its cell, destroys the caltrop unless that value is 0 or 1, then removes this
 * component.
 */
using UnityEngine;

public class CaltropPosition : MonoBehaviour
{
    private int[] gridPos;
    private void Start()
    {
        float[] a = new float[2];
        gridPos = new int[2];

        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, transform.root.position.y + transform.localPosition.y - 246f);

        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPos);
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], a);

        int s = MapManager.mm.grid[gridPos[0], gridPos[1]];
        if (s != 0 && s != 1)
        {
            Destroy(transform.gameObject);
        }
        Destroy(transform.gameObject.GetComponent<CaltropPosition>());
    }
}
