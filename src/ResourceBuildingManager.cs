/*
 * Manages one placed economy building, which is a lumberjack, quarry, iron mine, barracks or
 * builder's tent, from placement to sale. Init applies the weather look and runs the per-building
 * setup, which bumps map counters and computes the building's resource costs. It then records the
 * grid cells the building covers and overwrites them with a building marker, saving the old
 * values. Initialize is the path for a building already in the scene: it snaps the object to the
 * grid, builds a fixed footprint and calls Init as a barracks. SellBuilding refunds a fraction of
 * the costs, and RemoveFromMap undoes the counters, restores the saved grid values and destroys
 * the object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ResourceBuildingManager : MonoBehaviour
{
    public int buildingState = 1;

    public string buildingName;

    public int buildingArmor;
    public int buildingHealth;
    public int currentHealth;

    public int armorTempModifier = 0;


    public int[] gridPos;
    public int sizeX = 3;
    public int sizeY = 3;

    public float shiftOnY;
    public float shiftOnX = 8f;

    public int level;

    public int[] exitPosition;

    /// <summary>
    /// Cells are stored as [first grid index, second grid index]; terrainBelow holds the grid value
    /// each cell had before PlaceOnGrid, at the same list index.
    /// </summary>
    public List<int[]> occupiedCells;
    List<int> terrainBelow;

    public BarracksManager barracks;

    public GameObject buffFX;

    public GameObject grassTerrain;
    public GameObject snowTerrain;
    public GameObject snowOverlay;

    public Animator selectionAnimator;

    public int goldValue;
    public int woodValue;
    public int stoneValue;
    public int ironValue;

    public Transform wholeTransform;
    public Transform spriteTransform;

    public Vector3 buildingPosition;

    private Transform buildersStart;

    /// <summary>
    /// Fraction of each cost returned on sale, also used by ReturnSaleValue.
    /// </summary>
    public float modifier = 0.5f;

    public bool selected;

    public void WeatherLook ( bool isSnow )
    {
        if ( grassTerrain != null)
            grassTerrain.SetActive( !isSnow);
        if ( snowTerrain != null)
            snowTerrain.SetActive( isSnow);
        if ( snowOverlay != null)
            snowOverlay.SetActive ( isSnow);
    }

    public void Initialize ( )
    {
        gridPos = new int[2];
        // Grid conversion takes y before x and writes the cell into gridPos; the shifts are added
        // to the sprite's position before converting.
        GridManager.gm.swapCoordToGrid ( spriteTransform.position.y + shiftOnY,
                                        spriteTransform.position.x + shiftOnX,
                                        gridPos);

        SetOccupiedPosition ( );
        float[] pos = new float[2];

        // Converts the cell back to coordinates, with pos[0] used as y and pos[1] as x, which
        // snaps the whole building onto the cell.
        GridManager.gm.swapGridToCoor ( gridPos[0],
                                        gridPos[1],
                                        pos);

        wholeTransform.position = new Vector3 ( pos[1],
                                                pos[0],
                                                0f);

        Init ( "Barracks",
                gridPos,
                occupiedCells);
    }

    public void Init( string name,
                    int[] coord,
                    List<int[]> cells)
    {
        gridPos = coord;
        terrainBelow = new List<int> ( );

        // Weather source by priority: arcade map info first, then the difficulty settings when no
        // campaign exists, otherwise the battle modifiers.
        if ( ArcadeManager._manager != null)
        {
            WeatherLook ( ArcadeManager._manager.mapInfo.hasSnow);
        }   
        else if (CampaignManager.campaign == null)
        {   
            WeatherLook ( Difficulty.diff.hasSnow);
        }
        else
        {
            WeatherLook ( BattleModifiersManager._bmm.hasSnow);
        }

        // Each case runs its setup, which sets buildingName, then places the sprite in depth by
        // grid row; row 10 gives z -28 for a lumberjack and -24 for a quarry. The barracks sets
        // its world position instead, keeping its x and y.
        switch  ( name)
        {
            case "Lumberjack":
                InitLumberjack ( );
                spriteTransform.localPosition = new Vector3 (   0f, 
                                                                spriteTransform.localPosition.y,
                                                                -GridManager.gm.GetCellByY(spriteTransform.position.y) * 2 - 8);
                break;
            case "Quarry":
                InitQuarry ( );
                spriteTransform.localPosition = new Vector3 (   0f, 
                                                                spriteTransform.localPosition.y,
                                                                -GridManager.gm.GetCellByY(spriteTransform.position.y) * 2 - 4);
                break;
            case "Iron Mine":
                InitMine ( );
                spriteTransform.localPosition = new Vector3 (   0f, 
                                                                spriteTransform.localPosition.y,
                                                                -GridManager.gm.GetCellByY(spriteTransform.position.y) * 2 - 4);
                break;
            case "Barracks":
                InitBarracks ( );
                spriteTransform.position = new Vector3  (   spriteTransform.position.x, 
                                                            spriteTransform.position.y,
                                                            -GridManager.gm.GetCellByY(spriteTransform.position.y) * 2 - 12);
                break;
            case "Builder's Tent":
                InitBuildersTent ( );

                spriteTransform.localPosition = new Vector3 (   0f, 
                                                                spriteTransform.localPosition.y,
                                                                -GridManager.gm.GetCellByY(spriteTransform.position.y) * 2 - 4);
                break;
        }

        if ( AchievementsManager._manager != null)
            AchievementsManager._manager.AddBuiltBuilding ( name);

        // Runs after the switch so buildingName is already set; it also clears the map's
        // selected-building reference.
        DeselectBuilding ( );

        // InitOccupiedCells must come before PlaceOnGrid, and terrainBelow must already be a fresh
        // list, since PlaceOnGrid appends to it.
        InitOccupiedCells ( cells, name);
        PlaceOnGrid ( occupiedCells);

        if ( name == "Barracks")
        {
            exitPosition = new int[2];
            // With the footprint from SetOccupiedPosition, which reaches gridPos[0]+3, the exit
            // lies two cells beyond it on the first index.
            exitPosition[0] = gridPos[0] + 5;
            exitPosition[1] = gridPos[1];
        }

        selected = false;

        buildingPosition = wholeTransform.position;
        MainBuildingManager._mbm.resourceBuildings.Add ( this);
    }

    /// <summary>
    /// Builds a 5 by 4 footprint: the first index runs from gridPos[0]-1 to gridPos[0]+3 and the
    /// second from gridPos[1]-2 to gridPos[1]+1, with both upper bounds exclusive in the loops. For
    /// gridPos (10, 20) that is 20 cells, first index 9..13 and second 18..21.
    /// </summary>
    private void SetOccupiedPosition ( )
    {
        occupiedCells = new List<int[]> ( );

        int ymin = gridPos[1] - 2;
        int ymax = gridPos[1] + 2;

        int xmin = gridPos[0] - 1;
        int xmax = gridPos[0] + 4;

        for ( int i = ymin; i < ymax; i ++)
        {
            for ( int j = xmin; j < xmax; j ++)
            {
                int[] cell = new int[2];
                cell[0] = j;
                cell[1] = i;
                occupiedCells.Add ( cell);
            }
        }
    }

    /// <summary>
    /// Counts the building on the map and raises the wood bonus, both undone in RemoveFromMap.
    /// Costs come from the first entry of the cost table: gold as is, and wood, stone and iron
    /// times one plus the battle's cost modifier, rounded. A base of 100 wood with modifier -0.2
    /// becomes 80, and RoundToInt sends halves to the even integer, so 2.5 becomes 2. The other
    /// Init methods follow this pattern.
    /// </summary>
    public void InitLumberjack ( )
    {  
        buildingName = "Lumberjack";

        MainBuildingManager._mbm.lumberjacksInMap ++;
        MapManager.mm.woodMapBonus ++;

        goldValue = MapManager.mm.resourcesBuildingsCosts  ["Lumberjack"][0][0];
        woodValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Lumberjack"][0][1] * 
                                       (1 + BattleModifiersManager._bmm.woodCostModifiers) );
        stoneValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Lumberjack"][0][2] * 
                                       (1 + BattleModifiersManager._bmm.stoneCostModifiers) );
        ironValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Lumberjack"][0][3] * 
                                       (1 + BattleModifiersManager._bmm.ironCostModifiers) );
    }

    public void InitQuarry ( )
    {
        buildingName = "Quarry";

        MapManager.mm.stoneMapBonus ++;
        MainBuildingManager._mbm.quarriesInMap ++;

        goldValue = MapManager.mm.resourcesBuildingsCosts  ["Quarry"][0][0];
        woodValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Quarry"][0][1] * 
                                       (1 + BattleModifiersManager._bmm.woodCostModifiers) );
        stoneValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Quarry"][0][2] * 
                                       (1 + BattleModifiersManager._bmm.stoneCostModifiers) );
        ironValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Quarry"][0][3] * 
                                       (1 + BattleModifiersManager._bmm.ironCostModifiers) );
    }

    public void InitMine ( )
    {
        buildingName = "Iron Mine";

        MapManager.mm.ironMapBonus ++;
        MainBuildingManager._mbm.minesInMap ++;

        goldValue = MapManager.mm.resourcesBuildingsCosts  ["Iron Mine"][0][0];
        woodValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Iron Mine"][0][1] * 
                                       (1 + BattleModifiersManager._bmm.woodCostModifiers) );
        stoneValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Iron Mine"][0][2] * 
                                       (1 + BattleModifiersManager._bmm.stoneCostModifiers) );
        ironValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Iron Mine"][0][3] * 
                                       (1 + BattleModifiersManager._bmm.ironCostModifiers) );
    }

    public void InitBarracks ( )
    {
        buildingName = "Barracks";

        MainBuildingManager._mbm.barracksInMap ++;
        MapManager.mm.barracksBuilt = true;

        goldValue = MapManager.mm.resourcesBuildingsCosts  ["Barracks"][0][0];
        woodValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Barracks"][0][1] * 
                                       (1 + BattleModifiersManager._bmm.woodCostModifiers) );
        stoneValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Barracks"][0][2] * 
                                       (1 + BattleModifiersManager._bmm.stoneCostModifiers) );
        ironValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Barracks"][0][3] * 
                                       (1 + BattleModifiersManager._bmm.ironCostModifiers) );

        // Hands this building to the BarracksManager, so the barracks reference must be assigned
        // beforehand.
        barracks.InitBarracks ( this);
    }

    public void InitBuildersTent ( )
    {
        buildingName = "Builder's Tent";
        MapManager.mm.hasBuildersTent = true;

        goldValue = MapManager.mm.resourcesBuildingsCosts  ["Builder's Tent"][0][0];
        woodValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Builder's Tent"][0][1] * 
                                       (1 + BattleModifiersManager._bmm.woodCostModifiers) );
        stoneValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Builder's Tent"][0][2] * 
                                       (1 + BattleModifiersManager._bmm.stoneCostModifiers) );
        ironValue = Mathf.RoundToInt ( MapManager.mm.resourcesBuildingsCosts["Builder's Tent"][0][3] * 
                                       (1 + BattleModifiersManager._bmm.ironCostModifiers) );

        // Index 0 of GetComponentsInChildren is this object's own transform, so index 1 is the
        // first child found; its position becomes the map's starting cell for the tent.
        buildersStart = GetComponentsInChildren<Transform> ( )[1];

        int[] buildersStartGrid = new int[2];

        GridManager.gm.swapCoordToGrid (    buildersStart.position.y,
                                            buildersStart.position.x,
                                            buildersStartGrid);
    
        // Reads the cell's value from the map grid, before PlaceOnGrid runs.
        CellGrid buildersTent = new CellGrid ( buildersStartGrid[0],
                                                buildersStartGrid[1],
                                                MapManager.mm.grid[buildersStartGrid[0], buildersStartGrid[1]]);

        MapManager.mm.tentStartingPoint = buildersTent;
    }

    public void ToggleBuffFX ( bool active)
    {
        if ( buffFX != null)
        {
            if ( active)
                buffFX.SetActive ( true);
            else
                buffFX.SetActive ( false);
        }
    }

    public void InitOccupiedCells (   List<int[]> cells,
                                    string name)
    {
        occupiedCells = new List<int[]> ( );
        // Keeps the caller's list itself, not a copy; the list created on the line above is
        // discarded.
        occupiedCells = cells; 
        
        // For the tent, each covered cell is also recorded on the map with its current map-grid
        // value.
        if ( name == "Builder's Tent")
        {
            MapManager.mm.tentCellGrids = new List<CellGrid> ( );
            foreach ( int[] cell in occupiedCells)
            {
                MapManager.mm.tentCellGrids.Add( new CellGrid (   cell[0],
                                                                            cell[1],
                                                                            MapManager.mm.grid[cell[0], cell[1]]));
            }
        }
    }

    public void PlaceOnGrid ( List<int[]> occupiedCells)
    {
        foreach ( int[] cell in occupiedCells)
        {
            // Saves the old value first so RemoveFromMap can restore it by matching index;
            // barracks cells are then marked 50 and all others 5.
            terrainBelow.Add ( GridManager.gm.grid[cell[0], cell[1]] );
            
            if ( buildingName == "Barracks")
                GridManager.gm.grid[cell[0], cell[1]] = 50;
            else
                GridManager.gm.grid[cell[0], cell[1]] = 5;
        }
    }

    public void Highlight ( )
    {
        selectionAnimator.SetBool ( "selected", true);
    }
    
    public void Dehighlight ( )
    {
        // Leaves the highlight on while the building is selected, so only unselected buildings
        // lose it.
        if (!selected)
            selectionAnimator.SetBool ( "selected", false);
    }

    public void SelectBuilding ( )
    {
        // Selection is ignored while the map is in hiring, tower-building or resource-building
        // mode.
        if ( !MapManager.mm.hiringSoldier && 
            !MapManager.mm.buildingTower &&
            !MapManager.mm.buildingResources)
        {
            selected = true;
            selectionAnimator.SetBool ( "selected", true);
            MapManager.mm.selectedResourcesBuilding = this;

            if ( buildingName == "Barracks")
            {
                barracks.rangeArea.SetActive(true);
                // The range area is shown in every state, but the barracks panel opens in every
                // state except 3.
                if ( buildingState != 3)
                    GUIManager.GUIMain._barracksUI.OpenPanel ( this);
            }
            else
            {
                GUIManager.GUIMain.resourcesUI.OpenPanel ( buildingName, this);
            }
        }
    }

    public void DeselectBuilding ( )
    {
        selected = false;
        if ( selectionAnimator != null)
            selectionAnimator.SetBool ( "selected", false);

        MapManager.mm.selectedResourcesBuilding = null;

        if ( buildingName == "Barracks")
        {
            if ( barracks != null)
                barracks.rangeArea.SetActive(false);

            if ( GUIManager.GUIMain.barracksUIOpen)
                GUIManager.GUIMain._barracksUI.ClosePanel ( );
        }
    }

    public void SellBuilding ( )
    {
        // Uses the same formula as ReturnSaleValue and truncates toward zero: with modifier 0.5, a
        // wood value of 75 returns 37.
        MapManager.mm.Gold ( (int) (goldValue * modifier));
        MapManager.mm.Wood ( (int) (woodValue * modifier));
        MapManager.mm.Stone ( (int) (stoneValue * modifier));
        MapManager.mm.Iron ( (int) (ironValue * modifier));

        foreach (int[] cell in occupiedCells)
        {
            // Each covered cell is passed to AddMQCell before RemoveFromMap restores the grid
            // values.
            GridManager.gm.AddMQCell ( cell);
        }

        GUIManager.GUIMain.UpdateTowerPanel ( );

        // Barracks-specific teardown runs before RemoveFromMap destroys the object.
        if ( barracks != null)
            barracks.SellBarracks ( );

        RemoveFromMap ( );
    }

    public int[] ReturnSaleValue ( )
    {
        return new int [] {(int) (goldValue * modifier),
                                    (int) (woodValue * modifier),
                                    (int) (stoneValue * modifier),
                                    (int) (ironValue * modifier)};
    }

    public void RemoveFromMap ( )
    {
        // These decrements mirror the increments made by the matching Init method.
        switch ( buildingName)
        {
            case "Lumberjack":
                MainBuildingManager._mbm.lumberjacksInMap --;
                MapManager.mm.woodMapBonus --;
                break;
            case "Quarry":
                MapManager.mm.stoneMapBonus --;
                MainBuildingManager._mbm.quarriesInMap --;
                break;
            case "Iron Mine":
                MapManager.mm.ironMapBonus --;
                MainBuildingManager._mbm.minesInMap --;
                break;
            case "Builder's Tent":
                MapManager.mm.hasBuildersTent = false;
                break;
            case "Barracks":
                MainBuildingManager._mbm.barracksInMap --;
                MapManager.mm.barracksBuilt = false;
                break;
        }
        MapManager.mm.selectedResourcesBuilding = null;
        // Restores each cell from terrainBelow by index, which relies on PlaceOnGrid having walked
        // the same list in the same order.
        for ( int i = 0; i < occupiedCells.Count; i ++)
        {
            int[] cell  = occupiedCells[i];
            GridManager.gm.grid[cell[0], cell[1]] = terrainBelow[i];
        }
        
        if (buildingName == "Builder's Tent")
        {
            MapManager.mm.hasBuildersTent = false;
            MapManager.mm.tentCellGrids = new List<CellGrid> ( );
        }

        // Once destroyed, any reference still held elsewhere compares equal to null under Unity's
        // overloaded equality.
        Destroy ( transform.gameObject);
    }
}
