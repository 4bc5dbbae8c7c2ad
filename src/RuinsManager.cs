/*
 * Places a ruins object on the grid. On Start it converts its visuals' position to a grid cell,
 * builds a footprint of cells around it and snaps the whole object to that cell. It then
 * overwrites each footprint cell with 15 and remembers the old values. RemoveFromMap writes those
 * values back in the same order and destroys the object. The other methods toggle the repair
 * visuals and the path sprites.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuinsManager : MonoBehaviour
{
    public string towerType;
    public bool selected;
    public GameObject pathVis;

    public Transform ruinsTransform;
    public Transform towerTransform;
    public Transform visualsTransform;
    public Transform wholeTransform;
    public Animator towerAnimator;
    public Animator scaffoldingAnimator;
    public Transform scaffolding;
    public Transform buildingBarTransform;
    public BuildingBar buildingBar;

    private List<int> terrainBelow;
    public int[] gridPos;
    private List<int[]> occupiedCells;

    void Start()
    {
        InitRuins();
    }

    public void InitRuins()
    {
        InitRuinsPosition();
    }

    /// <summary>
    /// Instantiate where the ruins is on the grid.
    /// </summary>
    public void InitRuinsPosition()
    {
        gridPos = new int[2];
        // The world y is passed before x, and the resulting cell is written into gridPos.
        GridManager.gm.swapCoordToGrid(visualsTransform.position.y, visualsTransform.position.x, gridPos);
        SetOccupiedPosition();
        float[] worldPos = new float[2];
        GridManager.gm.swapGridToCoor(gridPos[0], gridPos[1], worldPos);
        // The code reads worldPos[1] as x and worldPos[0] as y, and shifts x by 8.
        wholeTransform.position = new Vector3(worldPos[1] + 8f, worldPos[0], 0f);
        // terrainBelow must exist before PlaceOnGrid runs, because PlaceOnGrid appends to it.
        terrainBelow = new List<int>();
        PlaceOnGrid(occupiedCells);
    }

    public void SelectRuins()
    {

    }

    public void InitRepair()
    {
        scaffolding.gameObject.SetActive(true);
        buildingBar.gameObject.SetActive(true);
    }

    /// <summary>
    /// To be used after repair is completed/player cancels repairs.
    /// </summary>
    public void FinishRepair()
    {

    }

    public void Highlight()
    {
        
    }

    public void Dehighlight()
    {
        
    }

    private void SetOccupiedPosition()
    {
        occupiedCells = new List<int[]>();
        int yBottom, yTop, xLeft = 0, xRight = 0;

        switch (towerType)
        {
            case "Scouts":
                // Scouts cover a 3 by 3 block; other types cover 6 cells along the first grid index
                // (the rows) by 3 along the second around gridPos.
                yBottom = gridPos[1] - 1;
                yTop = gridPos[1] + 2;
                xLeft = gridPos[0] - 1;
                xRight = gridPos[0] + 2;
                break;
            default:
                yBottom = gridPos[1] - 1;
                yTop = gridPos[1] + 2;
                xLeft = gridPos[0] - 2;
                xRight = gridPos[0] + 4;
                break;
        }

        // Cells are stored as [j, i], so gridPos[0] moves with j. With gridPos (10, 20), Scouts
        // cover j 9 to 11 and i 19 to 21, which is 9 cells. Other types cover j 8 to 13 and i 19
        // to 21, which is 18 cells.
        for (int i = yBottom; i < yTop; i++)
        {
            for (int j = xLeft; j < xRight; j++)
            {
                int[] cell = new int[2];
                cell[0] = j;
                cell[1] = i;
                occupiedCells.Add(cell);
            }
        }
    }

    /// <summary>
    /// Place building on grid.
    /// </summary>
    public void PlaceOnGrid(List<int[]> occupiedCells)
    {
        foreach (int[] cell in occupiedCells)
        {
            // terrainBelow entries match occupiedCells by index only while PlaceOnGrid runs once
            // with that same list.
            terrainBelow.Add(GridManager.gm.grid[cell[0], cell[1]]);
            GridManager.gm.grid[cell[0], cell[1]] = 15;
        }
    }

    /// <summary>
    /// Remove building from grid.
    /// </summary>
    public void RemoveFromMap()
    {
        for (int i = 0; i < occupiedCells.Count; i++)
        {
            int[] cell = occupiedCells[i];
            GridManager.gm.grid[cell[0], cell[1]] = terrainBelow[i];
        }
        Destroy(transform.gameObject);
    }

    /// <summary>
    /// Set the depth filter using base's 
    /// </summary>
    private void SetDepthPosition()
    {
        // z is the world y minus 256.5, so a world y of 300 gives z 43.5.
        visualsTransform.localPosition = new Vector3(visualsTransform.localPosition.x, visualsTransform.localPosition.y,
            (wholeTransform.position.y - 256f) - 0.5f);
    }

    /// <summary>
    /// Display path
    /// </summary>
    public void DisplayPath()
    {
        if (pathVis != null)
        {
            // GetComponentsInChildren includes pathVis itself and, by default, skips inactive
            // children.
            var visibles = pathVis.GetComponentsInChildren<SpriteRenderer>();
            foreach (var item in visibles)
            {
                item.enabled = true;
            }
        }
    }

    /// <summary>
    /// Hide path
    /// </summary>
    public void HidePath()
    {
        if (pathVis != null)
        {
            var visibles = pathVis.GetComponentsInChildren<SpriteRenderer>();
            foreach (var item in visibles)
            {
                item.enabled = false;
            }
        }
    }
} // class
