/*
 * Places a rock on the map grid and dims or restores its sprite. Init converts the world position
 * to a grid cell, writes 15 into that cell of MapManager's grid, removes the cell from
 * GridManager's mine-quarry cells and snaps the object to the cell's coordinates. Destroying the
 * rock removes it from PropsManager's rocks list.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Rock : MonoBehaviour
{
    private int[] gridPos;
    private int maxX;
    private int maxY;
    public SpriteRenderer sprite;

    public void Init()
    {
        var coor = new float[2];
        gridPos = new int[2];
        maxY = MapManager.mm.grid.GetUpperBound(0);
        maxX = MapManager.mm.grid.GetUpperBound(1);

        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPos);
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], coor);
        MapManager.mm.grid[gridPos[0], gridPos[1]] = 15;
        GridManager.gm.RemoveMineQuarryCell(gridPos);
        gameObject.transform.position = new Vector2(coor[1] + 8, coor[0] - 4);
        // Depth comes from the grid row; example: row 5 gives z = -5 * 2 - 4 = -14.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, (-GridManager.gm.GetCellByY(transform.position.y) * 2) - 4);
    }

    public void Toggle(bool value)
    {
        try
        {
            if (value)
            {
                sprite.color = new Color(1f, 1f, 1f, 1f);
            }
            else
            {
                sprite.color = new Color(1f, 1f, 1f, 0.4f);
            }
        }
        catch (System.NullReferenceException e)
        {
            Debug.Log("Logging " + e.Message + " at " + GetInstanceID() + " time " + Time.time);
        }
    }

    private void OnDestroy()
    {
        PropsManager.pm.rocks.Remove(this);
    }
}
