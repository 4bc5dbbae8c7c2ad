/*
 * Places a tree on the map grid and records nearby cells for lumberjack buildings. Init snaps the
 * tree to its grid cell, marks the cell 10 unless it holds 2 and sets a depth. It then calls
 * AddLumberjackCells, which trims trees through GridManager and appends the tree's cell and nearby
 * cells holding 1 to MapManager.mm.lumberJackBuilding. Toggle shows or hides the whole object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Tree : MonoBehaviour
{
    private int[] gridPos;
    private int maxX;
    private int maxY;
    public bool onGround = false;
    public SpriteRenderer sprite;

    public virtual void Init()
    {
        var coor = new float[2];
        gridPos = new int[2];
        maxY = MapManager.mm.grid.GetUpperBound(0);
        maxX = MapManager.mm.grid.GetUpperBound(1);

        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPos);
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], coor);
        if(MapManager.mm.grid[gridPos[0], gridPos[1]] != 2)
        {
            MapManager.mm.grid[gridPos[0], gridPos[1]] = 10;
        }
        gameObject.transform.position = new Vector2(coor[1] + 8, coor[0] - 4);
        if (!onGround)
        {
            // Depth comes from the grid row plus a random 0.05 to 0.1 offset. Example: row 5 gives
            // about -10 + 0.07 - 4 = -13.93. Trees with onGround set get z 0 instead.
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, (-GridManager.gm.GetCellByY(transform.localPosition.y) * 2f) + Random.Range(0.05f * 1, 0.05f * 2) - 4);
        }
        else
        {
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);
        }

        AddLumberjackCells(gridPos[0], gridPos[1]);
    }

    public void AddLumberjackCells(int yGrid, int xGrid)
    {
        int[] lumberjackCell = new int[2];

        GridManager.gm.TrimTrees(yGrid, xGrid);

        lumberjackCell[0] = yGrid;
        lumberjackCell[1] = xGrid;
        MapManager.mm.lumberJackBuilding.Add(lumberjackCell);

        // Scans the 5 by 5 block centred on the tree, keeping rows from 3 to maxY-4 and columns
        // from 3 to maxX-4. Example: a tree at (10,10) checks rows and columns 8 to 12 and adds
        // each cell whose value is 1.
        for (int i = yGrid - 2; i < yGrid + 3; i++)
        {
            if (i >= 3 && i < maxY - 3)
            {
                for (int j = xGrid - 2; j < xGrid + 3; j++)
                {
                    if (j >= 3 && j < maxX - 3 && MapManager.mm.grid[i, j] == 1)
                    {
                        lumberjackCell = new int[2];
                        lumberjackCell[0] = i;
                        lumberjackCell[1] = j;
                        MapManager.mm.lumberJackBuilding.Add(lumberjackCell);
                    }

                }
            }
        }
    }

    public void Toggle(bool value)
    {
        try
        {
            if (value)
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(true);
                }
            }
            else
            {
                if (gameObject != null)
                {
                    gameObject.SetActive(false);
                }
            }
        }
        catch (System.NullReferenceException e)
        {
            Debug.Log(e.Message + ":" + Time.time);
        }

        
    }
}
