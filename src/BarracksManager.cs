using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Hires soldiers for one barracks and tracks which grid cells within range are free to deploy
/// into.
/// </summary>
public class BarracksManager : MonoBehaviour
{
    public ResourceBuildingManager resourceBuilding;
    public GameObject rangeArea;

    GameObject soldier;
    public GameObject tempSoldierPlaceholder;
    public GameObject areaPlaceholder;
    public Transform deployPoint;

    public int[] deployCell;

    /// <summary>
    /// Slots 0-2 are created as null in InitBarracks, and SellBarracks fires only the non-null
    /// entries.
    /// </summary>
    public Dictionary<int, SoldierManager> soldiers; // 3 soldiers per barracks in the specific positions
    public int selectedSoldier;

    /// <summary>
    /// range is measured in columns. Rows reach range * verticalFactor, so 10 * 1.3 gives 13 rows.
    /// </summary>
    int range = 10;
    public float deploymentRange;
    float verticalFactor = 1.3f;
    /// <summary>
    /// Each entry is a [row, col] cell, true while free and false once occupied.
    /// </summary>
    public List<KeyValuePair<int[],bool>> deploymentArea;

    /**
     * init a hiring barracks
     */
    public void InitBarracks(ResourceBuildingManager building)
    {
        // Overrides any value set on the component before InitBarracks.
        deploymentRange = 5f;
        resourceBuilding = building;

        soldiers = new Dictionary<int, SoldierManager>();
        soldiers.Add(0, null);
        soldiers.Add(1, null);
        soldiers.Add(2, null);

        rangeArea.SetActive(false);


        deploymentArea = new List<KeyValuePair<int[], bool>>();
        // The area is filled a frame later. Until then deploymentArea is empty and
        // CheckPlacementSoldier returns false for every cell.
        StartCoroutine(GenerateDeploymentArea());

        deployCell = new int[2];
        GridManager.gm.swapCoordToGrid(deployPoint.position.y, deployPoint.position.x, deployCell);
    }
    
    /**
     * start the hiring soldier process
     */
    public void HireSoldier(string name)
    {
        // check there is enough money to hire
        if (SoldierUnitsManager._sum.soldiersStats[name].goldValue <= MapManager.mm.gold)
        {
            // activate range area for the barracks
            GridManager.gm.DrawSoldierGridPosition(this);

            // create placeholder for the next soldier within the barracks
            SoldierUnitsManager._sum.placeholderInstance = Instantiate(SoldierUnitsManager._sum.soldierPlaceholder,
                new Vector2(Camera.main.ScreenToWorldPoint(Input.mousePosition).x,
                Camera.main.ScreenToWorldPoint(Input.mousePosition).y), Quaternion.identity);


            // change mouse state
            MapManager.mm.hiringSoldier = true;

            // enable grid
            GridManager.gm.gridMap.enabled = true;
            // The range area stays hidden while placing. Gold is only checked in HireSoldier and
            // is charged in DeploySoldier.
            rangeArea.gameObject.SetActive(false);

            // Pathfinding stays off until CancelHireSoldier or a successful DeploySoldier sets
            // worker back to true.
            AStarManager.asm.worker = false; // no path finding to run
        }
    }

    /// <summary>
    /// Undoes HireSoldier. Grid visibility returns to the user setting, and the building is
    /// reselected rather than deselected.
    /// </summary>
    public void CancelHireSoldier()
    {
        GridManager.gm.HideGridPositions();
        GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();
        Destroy(SoldierUnitsManager._sum.placeholderInstance); // delete the soldier placeholder
        MapManager.mm.hiringSoldier = false;
        resourceBuilding.SelectBuilding();

        AStarManager.asm.worker = true; // we allow path finding again
    }


    /**
     * send a soldier unit to a given point
     */
    public void SendSoldierToPoint(SoldierManager soldier, List<CellGrid> path, int[] destination)
    {
        soldier.destinationPoint = destination;
        soldier.pathToWalk = path;
        // Reverse works in place, so the caller's list is changed as well.
        soldier.pathToWalk.Reverse();
        // The destination is appended after the reversal, so it is the last cell walked.
        soldier.pathToWalk.Add(new CellGrid(destination[0], destination[1], 1));
    }




    /**
     * deploys a soldier in the given cell
     */
    public bool DeploySoldier(string name, List<CellGrid> path, int[] targetPoint)
    {
        // check there is enough money to hire
        if (SoldierUnitsManager._sum.soldiersStats[name].goldValue <= MapManager.mm.gold)
        {
            // create a soldier away from the player
            GameObject s = Instantiate(SoldierUnitsManager._sum.soldierObject,
                deployPoint.position, Quaternion.identity);


            // people daily wage to be paid in advance
            MapManager.mm.Gold(-SoldierUnitsManager._sum.soldiersStats[name].goldValue);
            // The tower panel refreshes after gold is deducted, so it shows the new balance.
            GUIManager.GUIMain.UpdateTowerPanel();

            // reset all
            GridManager.gm.HideGridPositions();
            GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();
            Destroy(SoldierUnitsManager._sum.placeholderInstance); // delete the soldier placeholder
            AStarManager.asm.worker = true;
            MapManager.mm.hiringSoldier = false;
            // Unlike CancelHireSoldier, this path deselects the building.
            resourceBuilding.DeselectBuilding();

            // send it to the desired point the player selected
            this.SendSoldierToPoint(s.GetComponent<SoldierManager>(), path, targetPoint);

            // init the soldier
            s.GetComponent<SoldierManager>().InitSoldier(resourceBuilding);

            return true;
        }
        // Gold is checked again because it may have changed since HireSoldier, and gold equal to
        // the price is enough. With too little gold nothing changes: placeholder, grid and hiring
        // mode stay as they are.
        return false;
    }

    /**
     * check if the given position is free for placement of a soldier
     */
    public bool CheckPlacementSoldier(int[] pos)
    {
        // Returns true only for a cell in the area that is still free. Cells outside the area
        // return false.
        foreach(KeyValuePair<int[],bool> p in deploymentArea)
        {
            if(p.Key[0] == pos[0] && p.Key[1] == pos[1])
            {
                if (p.Value)
                {
                    return true;
                }

            }

        }
        return false;
    }

    /**
     * occupy a cell in the deployment area
     */
    public bool OccupyDeploymentAreaCell(int[] pos)
    {
        for(int i = 0; i<deploymentArea.Count; ++i)
        {
            if(deploymentArea[i].Key[0] == pos[0] && deploymentArea[i].Key[1] == pos[1])
            {
                // An occupied cell is left as it is and returns false, so the caller can tell the
                // cell was taken.
                if (deploymentArea[i].Value) //only occupy if it was not occupoed before
                {
                    int[] newsize = new int[2];
                    newsize[0] = deploymentArea[i].Key[0];
                    newsize[1]= deploymentArea[i].Key[1];
                    // KeyValuePair is immutable, so the entry is replaced with a copied key and
                    // false.
                    deploymentArea[i] = new KeyValuePair<int[], bool>(newsize, false);
                    return true;
                }

            }
        }
        return false;
    }

    /**
     * frees a cell in the deployment area
     */
    public void RemoveDeploymentAreaCell(int[] pos)
    {
        for (int i = 0; i < deploymentArea.Count; ++i)
        {
            // Freeing is unconditional, so freeing a free cell changes nothing, and cells outside
            // the area are ignored.
            if (deploymentArea[i].Key[0] == pos[0] && deploymentArea[i].Key[1] == pos[1])
            {
               
                    int[] newsize = new int[2];
                    newsize[0] = deploymentArea[i].Key[0];
                    newsize[1] = deploymentArea[i].Key[1];
                    deploymentArea[i] = new KeyValuePair<int[], bool>(newsize, true);
         

            }
        }
    }

    /**
     * generate the area in which soldiers can be deployed
     */
    public IEnumerator GenerateDeploymentArea()
    {
        // Waits one frame before reading resourceBuilding.gridPos and MapManager.mm.grid.
        yield return null;

        // generate a first rows and cols that cover all grid cells including at least the position of the placed tower
        int rows_begin = Mathf.Clamp(resourceBuilding.gridPos[0] - Mathf.CeilToInt(this.range * verticalFactor), 0, 64);
        int rows_end = Mathf.Clamp(resourceBuilding.gridPos[0] + Mathf.CeilToInt(this.range * verticalFactor), 0, 64);
        int cols_begin = Mathf.Clamp(resourceBuilding.gridPos[1] - this.range, 0, 64);
        int cols_end = Mathf.Clamp(resourceBuilding.gridPos[1] + this.range, 0, 64);
        for (int r = rows_begin; r < rows_end; ++r)
        {
            for (int c = cols_begin; c < cols_end; ++c)
            {
                // if the cell is not occupied and it is under the range of the tower we mark it in the deployment area
                if (MapManager.mm.grid[r, c] == 0 && GridEuclidean(c, r, resourceBuilding.gridPos[1], resourceBuilding.gridPos[0]) <= this.range)
                {
                  
                    int[] cell = new int[2];
                    cell[0] = r; cell[1]  = c;
                    this.deploymentArea.Add(new KeyValuePair<int[], bool>(cell, true));
              
                }
            }
        }
    }

    /**
     * computes distance between 2 points in a grid
     */
    float GridEuclidean(int c1_x, int c1_y, int c2_x, int c2_y)
    {
        // The row difference is divided by verticalFactor, stretching reach along rows. A cell 13
        // rows away counts as 10, exactly the range.
        return Mathf.Sqrt(Mathf.Pow((c2_x - c1_x), 2) + Mathf.Pow(((c2_y - c1_y) / this.verticalFactor), 2));
    }


    /**
     * depending on what has been bought here, proceed with the corresponding management
     * a:soldiers -> apply fire for each existent soldier
     */
    public void SellBarracks()
    {
        // barracks
        if (soldiers[0] != null)
        {
            // Only occupied slots are fired, and null slots are skipped.
            soldiers[0].FireSoldier();
        }
        if (soldiers[1] != null)
        {
            soldiers[1].FireSoldier();
        }
        if (soldiers[2] != null)
        {
            soldiers[2].FireSoldier();
        }
    }


    /**
     * generate in each direction a matrix that determines 
     * if the cas has to be drawn to visually indicate field of view of the intelligence building
     */
    public void GenerateCellsInRange()
    {
        // min and max are positions with respect to cols and rows that determines square containing the tower
        int col_min = 100;
        int row_min = 100;
        int col_max = 0;
        int row_max = 0;

        // compute min and max rows and cols 
        foreach (int[] c in resourceBuilding.occupiedCells)
        {
            if (c[0] > col_max) { col_max = c[0]; }
            if (c[0] < col_min) { col_min = c[0]; }
            if (c[1] > row_max) { row_max = c[1]; }
            if (c[1] < row_min) { row_min = c[1]; }
        }
        

        // compute the extension of each sub-matrix at each side of these min/max values
        int left_extension = 0;
        int up_extension = 0;
        int down_extension = 0;
        int right_extension = 0;
        if (row_min - this.range > 0) { up_extension = this.range; } else { up_extension = row_min; }
        if (col_min - this.range > 0) { left_extension = this.range; } else { left_extension = col_min; }
        if (row_max + this.range < 63) { down_extension = this.range; } 
        else { down_extension = 0; }
        if (col_max + this.range < 63) { right_extension =this.range; } 
        else {  right_extension = 0; }


        // apply border of cells
        for (int r = col_min - left_extension; r <= col_max + right_extension; r++)
        {
            for (int c = row_min - up_extension; c <= row_max + down_extension; c++)
            {
                // compute position of cell in grid map
                int[] newcoord = new int[2];


                if (r > col_min || r < col_max)
                {
                    if (c > row_min || c < row_max)
                    {
                        newcoord[0] = r;
                        newcoord[1] = c;
                    }
                }
            }
        }

    }
}
