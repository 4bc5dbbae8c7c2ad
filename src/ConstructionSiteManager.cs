/*
 * Runs one construction site from purchase to a finished tower or resource building. InitSite
 * checks stock and pays, then saves each footprint cell's terrain in terrainBelow, index-matched
 * to gridPlacement, before marking the cell 6. It also registers the pending structure and selects
 * the site. InitBuilding fixes a per-slice time, and FixedUpdate counts it down, advancing
 * buildingBar one slice at a time while buildingOn is true. When the bar is full the saved terrain
 * is written back, the tower or building is spawned and the site destroys itself; DismantleSite
 * instead refunds 75% and tears the site down.
 */
using System.Collections.Generic;
using UnityEngine;

public class ConstructionSiteManager : Site
{
    //Game Objects:
    public Transform siteTransform;
    public Transform frontScaffolding;
    public Transform backScaffolding;
    public Transform phaseOneTransform;
    public Transform phaseTwoTransform;
    public SpriteRenderer phaseOneRenderer, phaseTwoRenderer; //Renderers representing building phases
    public SpriteRenderer phaseOneRenderer_Shadow, phaseTwoRenderer_Shadow; //Renderers representing building phases
    public Animator buildingAnimator;
    public BuildingBar buildingBar;
    public Animator scaffoldingAnimator;
    public string siteName; //Will automatically set itself to the name of the building.
    /// <summary>
    /// Looping build sound started by InitBuilding; it is paused and resumed with the builder and
    /// stays null when AudioController returns nothing.
    /// </summary>
    private AudioObject siteSounds;

    //Logic:
    public bool isTower = true; //Default at start is tower, unless in MapManager it's otherwise stated.
    public bool buildingOn; //If there is a builder at the site.
    public bool buildingFinished; //If the building has finished.
    public bool selected; //If the site is selected.

    public List<int> terrainBelow;
    public Builder worker; //The Builder currently building the tower.
    public List<int[]> gridPlacement; //The cells that the building will eventually occupy.
    public List<CellGrid> pathToSite; //How to get to this site by land.
    public int pathNumber = 0; //The number of the path to this cite off the castle.
    /// <summary>
    /// Holds the object passed to InitSite; OnDestroy destroys it together with the site.
    /// </summary>
    public GameObject pathVisualization; //The path visualization. Needs to be referenced at all times when this site exists to delete it when the site is destroyed.
    /// <summary>
    /// Read by DisplayPath and HidePath, which do nothing while it is null; InitSite does not
    /// assign it.
    /// </summary>
    public GameObject pathVis; //The path visualization.
    private string towerToBuildName;
    private string buildingToBuildName;

    //Management:
    public int goldCost; //Cost of gold for towers.
    public int woodCost; //Cost of wood, for both towers and resource buildings.
    public int stoneCost; //Cost of stone, for both towers and resource buildings.
    public int ironCost; //Cost of iron, for towers.
    /// <summary>
    /// Spawn position from InitSite; for towers, xShift and yShift are added to it at completion.
    /// </summary>
    private float x;
    private float y;
    public int[] coords;
    //Timers:
    private float timeSlice; //How much time the builder will take to change the slice on the building bar.
    /// <summary>
    /// Total build time after modifiers; it is only used to derive timeSlice.
    /// </summary>
    private float timer;
    /// <summary>
    /// Counts down the current slice; it is left as is when the builder leaves, so resuming
    /// continues mid-slice.
    /// </summary>
    private float subTimer; //A separate timer for the loop.

    //Visual adjustments:
    public float xShift = 0, yShift = 0; //Adjusts the site when placed on the map.
    /// <summary>
    /// Passed unchanged to TowerManager.PlaceOnGrid when the tower spawns.
    /// </summary>
    public List<int[]> upperLeft_lowerRight;
    /// <summary>
    /// Unscaled build duration, kept so ReAddBuilder can restore the animator speed to 1 /
    /// duration; a zero value gives an infinite float speed.
    /// </summary>
    public float duration;

    /// <summary>
    /// Sets siteName, and for five known resource-building names also sets the two phase sprites,
    /// index 0 then index 1. Lumberjack art is scaled to 6, and Iron Mine and Quarry art to 5. Any
    /// other name only renames and activates the site. Builder's Tent also raises MapManager's
    /// hasBuildersTent, which DismantleSite clears again.
    /// </summary>
    public void SetBuilding(string buildingName)
    {
        siteName = buildingName;

        switch (buildingName)
        {
            case "Barracks":
                phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Barracks"][0];
                phaseTwoRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Barracks"][1];
                break;

            case "Lumberjack":
                phaseOneRenderer.transform.localScale = new Vector3(6-0.0f, 6-0.0f, 1);
                phaseTwoRenderer.transform.localScale = new Vector3(6-0.0f, 6-0.0f, 1);
                phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Lumberjack"][0];
                phaseTwoRenderer.sprite =  MainBuildingManager._mbm.buildingSprites["Lumberjack"][1];
                break;

            case "Iron Mine":
                phaseOneRenderer.transform.localScale = new Vector3(5-0.0f, 5-0.0f, 1);
                phaseTwoRenderer.transform.localScale = new Vector3(5-0.0f, 5-0.0f, 1);
                phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Iron Mine"][0];
                phaseTwoRenderer.sprite =  MainBuildingManager._mbm.buildingSprites["Iron Mine"][1];
                break;

            case "Quarry":
                phaseOneRenderer.transform.localScale = new Vector3(5-0.0f, 5-0.0f, 1);
                phaseTwoRenderer.transform.localScale = new Vector3(5-0.0f, 5-0.0f, 1);
                phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Quarry"][0];
                phaseTwoRenderer.sprite =  MainBuildingManager._mbm.buildingSprites["Quarry"][1];
                break;

            case "Builder's Tent":
                MapManager.mm.hasBuildersTent = true;
                phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Builder's Tent"][0];
                phaseTwoRenderer.sprite = MainBuildingManager._mbm.buildingSprites["Builder's Tent"][1];
                break;

            default:
                break;
        }
        this.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns false and changes nothing unless every cost fits the current stock; otherwise it
    /// pays, claims the grid cells, selects the site and returns true.
    /// </summary>
    public bool InitSite(int[] coord, List<int[]> occupied, GameObject pathVis, List<CellGrid> pathVal, int goldCost, int woodCost, int stoneCost, int ironCost, float x, float y, bool isTower)
    {
        // A cost may equal the stock: a cost of 100 gold against 100 in stock passes and leaves 0.
        if (goldCost <= MapManager.mm.gold && woodCost <= MapManager.mm.wood && stoneCost <= MapManager.mm.stone && ironCost <= MapManager.mm.iron)
        {
            SetDepthPosition();

            // A fresh list, so the saved terrain values line up with gridPlacement by index.
            terrainBelow = new List<int>();

            gridPlacement = occupied;
            PlaceOnGrid(gridPlacement);
            coords = coord;
            this.x = x;
            this.y = y;
            // The parameter pathVis shadows the field of the same name, so the object is stored in
            // pathVisualization and the field pathVis is left as it was.
            pathVisualization = pathVis;
            this.isTower = isTower;
            this.pathToSite = pathVal;
            this.goldCost = goldCost;
            this.woodCost = woodCost;
            this.stoneCost = stoneCost;
            this.ironCost = ironCost;

            if (isTower) //If this is a tower
            {
                // The name is kept in the site because InitBuilding and FromSiteToTower look up
                // towerStatistics with it.
                towerToBuildName = MapManager.mm.tempTowerName;
                MainBuildingManager._mbm.AddTowerInMapMod(towerToBuildName);
            }
            else //Else if it's a resource building
            {
                buildingToBuildName = MapManager.mm.resBuildingInConstruction;
                MainBuildingManager._mbm.AddBuildingInMapMod(buildingToBuildName);
            }

            // Passing negative amounts deducts each cost from the stock.
            MapManager.mm.Gold(-goldCost);
            MapManager.mm.Wood(-woodCost);
            MapManager.mm.Stone(-stoneCost);
            MapManager.mm.Iron(-ironCost);

            GUIManager.GUIMain.UpdateTowerPanel();

            // Reads siteName as it stands before SetBuilding below renames the site. The four
            // tower kinds nudge the site by their shift, which also offsets the finished tower's
            // spawn point. Other names keep a zero shift, and z is set to 0 in every case.
            switch (siteName)
            {
                case "Guards":
                    this.xShift = 23;
                    yShift = 42.5f;
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + xShift, this.gameObject.transform.position.y + yShift, 0);
                    break;
                case "Scouts":
                    this.xShift = 9;
                    yShift = 27;
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + xShift, this.gameObject.transform.position.y + yShift, 0);
                    break;
                case "Catapult":
                    this.xShift = 0.5f;
                    yShift = 17.7f;
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + xShift, this.gameObject.transform.position.y + yShift, 0);
                    break;
                case "Magic":
                    this.xShift = 0.4f;
                    yShift = 27.6f;
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x + xShift, this.gameObject.transform.position.y + yShift, 0);
                    break;
                default:
                    this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 0);
                    break;
            }

            Highlight();
            // buildingToBuildName is assigned only in the resource branch above, so for a tower it
            // can match none of SetBuilding's cases.
            SetBuilding(buildingToBuildName);
            ResourcesPanelUI._ui.CleanTempCosts();
            MapManager.mm.SelectSite(this);

            return true;
        }

        else //Else there are not enough resources to pay for it.
        {
            return false;
        }
    }

    /// <summary>
    /// Spreads the parts along z by the site's grid row, with z = −2·row plus an offset: +1 for the
    /// back scaffolding, −4 and −4.5 for the two phases and −5 for the front scaffolding. For row
    /// 10 this gives −19, −24, −24.5 and −25, and the order stays the same on every row. Both
    /// scaffolding parts are optional.
    /// </summary>
    public void SetDepthPosition()
    {
        if (backScaffolding != null)
        {
            backScaffolding.localPosition = new Vector3(backScaffolding.localPosition.x, backScaffolding.localPosition.y, (-GridManager.gm.GetCellByY(siteTransform.position.y) * 2) + 1.0f);
        }
        phaseOneTransform.localPosition = new Vector3(phaseOneTransform.localPosition.x, phaseOneTransform.localPosition.y, (-GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 4f);
        phaseTwoTransform.localPosition = new Vector3(phaseTwoTransform.localPosition.x, phaseTwoTransform.localPosition.y, (-GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 4.5f);
        if (frontScaffolding != null)
        {
            frontScaffolding.localPosition = new Vector3(frontScaffolding.localPosition.x, frontScaffolding.localPosition.y, (-GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 5.0f);
        }
    }

    public void DisplayPath()
    {
        if (pathVis != null)
        {
            foreach (SpriteRenderer i in pathVis.GetComponentsInChildren<SpriteRenderer>())
            {
                i.enabled = true;
            }
        }
    }

    public void HidePath()
    {
        if (pathVis != null)
        {
            foreach (SpriteRenderer i in pathVis.GetComponentsInChildren<SpriteRenderer>())
            {
                i.enabled = false;
            }
        }
    }

    /// <summary>
    /// Each cell's previous value is appended to terrainBelow before the cell is set to 6, so
    /// RestoreGrid and completion can undo the change in the same order.
    /// </summary>
    public void PlaceOnGrid(List<int[]> occupiedCells)
    {
        gridPlacement = occupiedCells;
        foreach (int[] i in this.gridPlacement)
        {
            terrainBelow.Add(GridManager.gm.grid[i[0], i[1]]);
            GridManager.gm.grid[i[0], i[1]] = 6;
        }
    }

    /// <summary>
    /// Writes terrainBelow back cell by cell, which relies on it matching gridPlacement in both
    /// order and count.
    /// </summary>
    public void RestoreGrid()
    {
        int iteration = 0;
        foreach (int[] i in gridPlacement)
        {
            GridManager.gm.grid[i[0], i[1]] = terrainBelow[iteration];
            iteration = iteration + 1;
        }
    }

	public void Highlight()
	{
        // The animator flag is only touched while the scaffolding object is active.
        if (this.scaffoldingAnimator.gameObject.activeSelf == true)
        {
		    this.scaffoldingAnimator.SetBool("selected", true);
        }
	}

	public void Dehighlight()
    {
        if (this.scaffoldingAnimator.gameObject.activeSelf == true)
        {
		    this.scaffoldingAnimator.SetBool("selected", false);
        }
	}

	/// <summary>
	/// Sets timer to duration, times the tower's ConstructionTimeModifier for towers only, times 1
	/// plus the building speed modifier. That modifier comes from ArcadeTechManager when one exists
	/// and from TechnologyManager otherwise. Example: duration 10, modifier 1.5 and speed −0.2 give
	/// 12, so each of the 16 slices lasts 0.75.
	/// </summary>
	public void InitBuilding(float duration)
    {
		buildingOn = true;
        if (isTower)
        {
            if (ArcadeTechManager._atm == null)
            {
                this.timer = duration * MainBuildingManager._mbm.towerStatistics[towerToBuildName].ConstructionTimeModifier() * (1 + TechnologyManager.techCtrl.BuildingSpeedModifier());
            }
            else
            {
                this.timer = duration * MainBuildingManager._mbm.towerStatistics[towerToBuildName].ConstructionTimeModifier() * (1 + ArcadeTechManager._atm.BuildingSpeedModifier());
            }
        }

        else
        {
            if (ArcadeTechManager._atm == null)
            {
                this.timer = duration * (1 + TechnologyManager.techCtrl.BuildingSpeedModifier());
            }
            else
            {
                this.timer = duration * (1 + ArcadeTechManager._atm.BuildingSpeedModifier());
            }
        }

        this.duration = duration;

        buildingAnimator.SetTrigger("build");
		timeSlice = timer / 16;
		subTimer = timeSlice;
        // The animation speed follows the unscaled duration, not timer.
        buildingAnimator.speed = 1 / duration;
        siteSounds = AudioController.Play("BuildingLoop", siteTransform);
        if (siteSounds != null)
        {
            siteSounds.transform.localPosition = new Vector3(siteTransform.position.x, siteTransform.position.y, -siteTransform.position.z);
        }
	}

	/// <summary>
	/// FixedUpdate stops counting while buildingOn is false; the sound and the animation are frozen
	/// rather than reset.
	/// </summary>
	public void RemoveBuilder()
    {
		buildingOn = false;
        if (siteSounds != null)
        {
            siteSounds.Pause();
        }
        buildingAnimator.speed = 0;
	}

	/// <summary>
	/// InitBuilding must have run first, because this reuses duration for the animator speed.
	/// </summary>
	public void ReAddBuilder()
    {
		buildingOn = true;
        if (siteSounds != null)
        {
            siteSounds.Unpause();
        }
        buildingAnimator.speed = 1 / duration;
	}

	void FixedUpdate()
    {
		if (!SpeedManager._sm.isPaused)
        {
			if (buildingOn)
            {
				if (subTimer > 0)
                {
					// Slice time drains faster with the builder modifier and, for towers only, the
					// battle bonus. With 0.5 and 0.25 it runs 1.75 times faster, so a 0.75 slice
					// takes about 0.43.
					subTimer -= Time.fixedDeltaTime * (1 + MapManager.mm.buildersWorkingModifier + (isTower? BattleModifiersManager._bmm.towerBuildingBonus : 0));
				}
                else
                {
					// Each spent slice advances the bar one step; once currentSlice reaches
					// slices.Length, the next expiry finishes the site.
					if (buildingBar.currentSlice < buildingBar.slices.Length)
                    {
						subTimer = timeSlice;
						buildingBar.UpdateBar();
					}
                    else
                    {
						buildingOn = false;
						buildingFinished = true;
                        //Building is finished!
                        for (int i = 0; i < gridPlacement.Count; i++)
                        {
                            int[] iteration = gridPlacement[i];
                            // Frees the footprint cells before the finished structure is spawned
                            // on them.
                            GridManager.gm.grid[iteration[0], iteration[1]] = terrainBelow[i];
                        }
                        if (isTower)
                        {
                            // The tower spawns at the shifted position that InitSite applied to
                            // the site.
                            FromSiteToTower(MapManager.mm.tempTowerName, x + xShift, y + yShift, gridPlacement, coords);
                        }
                        else
                        {
                            FromSiteToBuilding(buildingToBuildName, x, y, coords, gridPlacement);
                        }
                        if (selected == true)
                        {
                            GUIManager.GUIMain.constructionSiteUIPanel.ClosePanel();
                        }

                        // Destroying the site triggers OnDestroy, which removes the path
                        // visualization.
                        Destroy(this.gameObject);
                    }
				}
			}
		}
	}
    /// <summary>
    /// Spawns the tower from the prefab with the statistics stored under towerToBuildName and
    /// registers it in towersInMap. The tower then claims occupiedCells, and selection is handed
    /// over to it when the site was selected.
    /// </summary>
    public void FromSiteToTower(string name, float x, float y, List<int[]> occupiedCells, int[] coords)
    {
        //First, spawn an actual tower in that spot.
        GameObject tower = Instantiate(MainBuildingManager._mbm.towerPrefab, new Vector2(x, y), Quaternion.identity);
        tower.GetComponent<TowerManager>().InitNewTower(MainBuildingManager._mbm.towerStatistics[towerToBuildName], new Vector2(x, y), coords);
        MapManager.mm.towersInMap.Add(tower.GetComponent<TowerManager>());

        TowerManager newTowerManager = tower.GetComponent<TowerManager>();
        newTowerManager.PlaceOnGrid(occupiedCells, upperLeft_lowerRight);
        tower.gameObject.GetComponentInChildren<TowerInteractionHandler>().Init();

        if (selected == true)
        {
            MapManager.mm.SelectTower(newTowerManager);
            GUIManager.GUIMain.towerUI.OpenPanel(newTowerManager);
        }
    }

    /// <summary>
    /// MapManager creates the resource building, and selection carries over just as it does for
    /// towers.
    /// </summary>
    public void FromSiteToBuilding(string name, float x, float y, int[] coords, List<int[]> occupiedCells)
    {
        ResourceBuildingManager building = MapManager.mm.BuildResBuilding(name, x, y, coords, occupiedCells);
        if (selected == true)
        {
            building.SelectBuilding();
        }
    }

	/// <summary>
	/// Runs on both completion and dismantling, since both destroy the site.
	/// </summary>
	void OnDestroy()
    {
		Destroy(this.pathVisualization);
	}
    
    /// <summary>
    /// The refund for each resource is 75% rounded up: 50 gold gives 38 and 1 wood gives 1.
    /// DismantleSite pays these same amounts.
    /// </summary>
    public int[] SalesValues()
    {
        return new int[] { Mathf.CeilToInt(goldCost * 0.75f),
        Mathf.CeilToInt(woodCost * 0.75f),
        Mathf.CeilToInt(stoneCost * 0.75f),
        Mathf.CeilToInt(ironCost * 0.75f) };
    }

    /// <summary>
    /// Refunds the SalesValues amounts, frees the grid and clears the Builder's Tent flag.
    /// </summary>
    public void DismantleSite()
    {
        MapManager.mm.Gold(Mathf.CeilToInt(goldCost * 0.75f));
        MapManager.mm.Wood(Mathf.CeilToInt(woodCost * 0.75f));
        MapManager.mm.Stone(Mathf.CeilToInt(stoneCost * 0.75f));
        MapManager.mm.Iron(Mathf.CeilToInt(ironCost * 0.75f));

        GUIManager.GUIMain.UpdateTowerPanel();

        if (siteName == "Builder's Tent")
        {
            MapManager.mm.hasBuildersTent = false;
        }

        this.RestoreGrid();

        // Destroy takes effect at the end of the frame, so these flags keep FixedUpdate from
        // finishing the build in between.
        this.buildingFinished = true;
        this.buildingOn = false;
        // An assigned builder is told the work is cancelled; a site without one is removed from
        // MapManager's queuesSites instead.
        if (this.worker != null)
        {
            this.worker.WorkCancelled();
        }
        else
        {
            MapManager.mm.queuesSites.Remove(this);
        }
        Destroy(this.gameObject);
    } 
}
