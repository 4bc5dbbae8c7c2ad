/*
 * Keeps the map's cell grid and turns it into placement overlays and coordinate lookups. After the
 * singleton is claimed on the awaken event, InitCall or InitDynamic loads the grid text from the
 * level's asset bundle, sets the map's half extents and picks the overlay alpha from the snow flag
 * and rockyMaps. BuildMineQuarryCells then scans for cells holding 4 and collects nearby cells
 * holding 1 into mineQuarryCells, which other code trims as cells are used. Each Draw method
 * paints one red or green block per cell into a fresh 1024 by 512 texture and shows it as a sprite
 * on colorGrid, after releasing the previous texture.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class GridManager : MonoBehaviour
{
	public static GridManager gm;

	public SpriteRenderer gridMap;

	/// <summary>
	/// Indexed [row, column]. It is allocated by a header line in LoadMapGrid, so it stays null
	/// until a grid has been loaded.
	/// </summary>
	public int[,] grid;

	/// <summary>
	/// Row count, read from the grid header.
	/// </summary>
	public int height;

	/// <summary>
	/// Column count, read from the grid header.
	/// </summary>
	public int width;

	/// <summary>
	/// Pixel size of one cell in the overlay texture. It is read from the header as a float and
	/// truncated to int wherever pixels are written.
	/// </summary>
	private float cellHeight;

	private float cellWidth;

	/// <summary>
	/// Half the map's extent in world units. These are zero until InitCall or InitDynamic sets them
	/// to 256 and 512, and the overlay size and the coordinate conversions both depend on them.
	/// </summary>
	private float mapHalfHeigth;

	private float mapHalfWidth;

	/// <summary>
	/// When true, the overlay uses alpha 0.5 instead of colorGridOpacity. It is set for snowy maps
	/// and for map IDs in rockyMaps.
	/// </summary>
	public bool needsEnhancedColors;

	/// <summary>
	/// Each entry is a two-element [row, column] array. The same cell can appear more than once,
	/// because Seeker windows overlap.
	/// </summary>
	public List<int[]> mineQuarryCells;

    public HashSet<int> rockyMaps = new HashSet<int> { 5, 7, 9, 16, 17 };

	/// <summary>
	/// Per-cell pixel buffers of cellWidth * cellHeight colors. They are rebuilt at the start of
	/// every Draw method and passed whole to SetPixels.
	/// </summary>
	public Color[] greenCell;

	public Color[] redCell;

	/// <summary>
	/// Texture behind the current overlay sprite. This class owns it, and ReleaseOccupied destroys
	/// it before each redraw.
	/// </summary>
	public Texture2D occupied;

	/// <summary>
	/// Object whose SpriteRenderer shows the overlay built by the Draw methods.
	/// </summary>
	public GameObject colorGrid;

	private float colorGridOpacity = 0.3f;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// A second GridManager destroys its own GameObject and leaves gm pointing at the first one.
    /// </summary>
    void AwakeCall(AwakenCompletedEvent e)
    {
        if (gm == null)
        {
            gm = this;
        }
        else if (gm != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Only subscribes. The grid is loaded when InitCompletedEvent fires, so grid and the half
    /// extents stay unset until then.
    /// </summary>
    public void Init()
	{
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

    /// <summary>
    /// Coroutine variant of InitCall for a map chosen by ID. All the work runs on the first step,
    /// and the single yield only lets the caller wait one frame. The rocky check uses mapID in all
    /// three modes, while InitCall reads the ID from each mode's own manager.
    /// </summary>
    public IEnumerator InitDynamic(int mapID)
    {
        LoadMapGrid(mapID + "_grid");
        gridMap.color = new Color(1f, 1f, 1f, 0.6f);
        GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();
        mapHalfWidth = 512f;
        mapHalfHeigth = 256f;
        mineQuarryCells = new List<int[]>();
        // The snow flag comes from the arcade map info if an arcade manager exists, otherwise from
        // Difficulty when no campaign is running, otherwise from the battle modifiers.
        if (ArcadeManager._manager != null)
        {
            needsEnhancedColors = ArcadeManager._manager.mapInfo.hasSnow || rockyMaps.Contains(mapID);
        }
        else if (CampaignManager.campaign == null)
        {
            needsEnhancedColors = Difficulty.diff.hasSnow || rockyMaps.Contains(mapID);
        }
        else
        {
            needsEnhancedColors = (BattleModifiersManager._bmm.hasSnow || rockyMaps.Contains(mapID));
        }
        yield return null;
    }

	void InitCall(InitCompletedEvent e)
	{
		LoadMapGrid(Application.loadedLevelName + "_grid");
        // The grid sprite is tinted to 60% alpha and is shown only if the grid setting is on.
        gridMap.color = new Color(1f, 1f, 1f, 0.6f);
        GridManager.gm.gridMap.enabled = GameSettings.settings.GetGridOn();
		mapHalfWidth = 512f;
		mapHalfHeigth = 256f;
        mineQuarryCells = new List<int[]>();
        // Early returns pick exactly one source for the snow flag and map ID, in the same order as
        // InitDynamic.
        if (ArcadeManager._manager != null)
        {
            needsEnhancedColors = ArcadeManager._manager.mapInfo.hasSnow || rockyMaps.Contains(ArcadeManager._manager.mapInfo.mapID);
            return;
        }
        if (CampaignManager.campaign == null)
        {
            needsEnhancedColors = Difficulty.diff.hasSnow || rockyMaps.Contains(Difficulty.diff.chosenMap);
            return;
        }
        needsEnhancedColors = (BattleModifiersManager._bmm.hasSnow || rockyMaps.Contains(BattleModifiersManager._bmm.chosenMap));
	}

    /// <summary>
    /// Needs grid, height and width loaded and mineQuarryCells created by init. It appends without
    /// clearing the list, so a second call adds every entry again.
    /// </summary>
    public void BuildMineQuarryCells()
    {
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                if (grid[i, j] == 4)
                {
                    AddMQCells(i, j);
                }
            }
        }
    }

    /// <summary>
    /// Checks a 2 by 2 block (rows yGrid - 1 and yGrid, columns xGrid - 1 and xGrid), skipping the
    /// outer border. If any cell there holds 1, Seeker runs around (yGrid, xGrid). The break leaves
    /// only the column loop, so Seeker can run once for each of the two rows. Every path returns
    /// false.
    /// </summary>
    public bool AddMQCells(int yGrid, int xGrid)
    {
        for (int i = yGrid - 1; i < yGrid + 1; i++)
        {
            if (i >= 1 && i < height - 1)
            {
                for (int j = xGrid - 1; j < xGrid + 1; j++)
                {
                    if (j >= 1 && j < width - 1 && grid[i, j] == 1)
                    {
                        Seeker(yGrid, xGrid);
                        break;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Adds every cell holding 1 in a 10 by 10 window, ignoring cells within 5 of any edge. The
    /// window spans rows yGrid - 5 to yGrid + 4 and columns xGrid - 5 to xGrid + 4, so (20, 30)
    /// covers rows 15 to 24 and columns 25 to 34.
    /// </summary>
    public void Seeker(int yGrid, int xGrid)
    {
        int[] intCoord = new int[2];
        for (int i = yGrid - 5; i < yGrid + 5; i++)
        {
            if (i >= 5 && i < height - 5)
            {
                for (int j = xGrid - 5; j < xGrid + 5; j++)
                {
                    if (j >= 5 && j < width - 5 && grid[i, j] == 1)
                    {
                        // Each hit gets its own array, because the list stores references and
                        // reusing one array would make every entry the same cell.
                        intCoord = new int[2];
                        intCoord[0] = i;
                        intCoord[1] = j;
                        mineQuarryCells.Add(intCoord);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Removes every entry matching the given [row, column]. It walks backwards so RemoveAt never
    /// shifts unvisited items, and TrimExcess then shrinks the list's capacity.
    /// </summary>
    public void RemoveMineQuarryCell(int[] intCoord)
    {
        for (int i = (mineQuarryCells.Count - 1); i >= 0; i--)
        {
            if (mineQuarryCells[i][0] == intCoord[0] && mineQuarryCells[i][1] == intCoord[1])
            {
                mineQuarryCells.RemoveAt(i);
            }
        }
        mineQuarryCells.TrimExcess();
    }

    /// <summary>
    /// Stores the array reference as given, so later changes to that array change the entry too.
    /// </summary>
    public void AddMQCell(int[] intCoord)
    {
        mineQuarryCells.Add(intCoord);
    }

    /// <summary>
    /// Removes every entry at (y, x). Stepping i back after RemoveAt rechecks the slot that the
    /// next item moved into.
    /// </summary>
    public void TrimTrees(int y, int x)
    {
        for (int i = 0; i < mineQuarryCells.Count; i++)
        {
            if (mineQuarryCells[i][0] == y && mineQuarryCells[i][1] == x)
            {
                mineQuarryCells.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// Only hides the renderer. The texture and sprite stay alive until the next draw releases
    /// them.
    /// </summary>
    public void HideGridPositions()
    {
        colorGrid.GetComponent<SpriteRenderer>().GetComponent<Renderer>().enabled = false;
    }

    /// <summary>
    /// Textures and sprites made at runtime are not freed by garbage collection. Each redraw
    /// therefore destroys the previous sprite, when it still wraps occupied, and then the texture
    /// itself.
    /// </summary>
    private void ReleaseOccupied()
    {
        if (occupied == null)
        {
            return;
        }
        SpriteRenderer spriteRenderer = colorGrid.GetComponent<SpriteRenderer>();
        if (spriteRenderer.sprite != null && spriteRenderer.sprite.texture == occupied)
        {
            Destroy(spriteRenderer.sprite);
        }
        Destroy(occupied);
    }

    /// <summary>
    /// Paints every cell red, then repaints green each deploymentArea key whose value is true. Keys
    /// are [row, column] arrays.
    /// </summary>
    public void DrawSoldierGridPosition(BarracksManager barracks)
    {
        ReleaseOccupied();
        greenCell = new Color[(int)(cellWidth * cellHeight)];
        redCell = new Color[(int)(cellWidth * cellHeight)];
        for (int i = 0; i < (int)(cellWidth * cellHeight); i++)
        {
            if (needsEnhancedColors)
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, 0.5f);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, 0.5f);//Red
            }
            else
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, colorGridOpacity);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, colorGridOpacity);//Red
            }
        }

        // The texture is 1024 by 512 pixels once the half extents are set. Cell (i, j) fills the
        // block starting at pixel (j * cellWidth, i * cellHeight).
        occupied = new Texture2D((int)(mapHalfWidth * 2f), (int)(mapHalfHeigth * 2f), TextureFormat.ARGB32, false);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, redCell);
            }
        }

        foreach (KeyValuePair<int[], bool> entry in barracks.deploymentArea)
        {
            if (entry.Value)
            {
                occupied.SetPixels(entry.Key[1] * (int)cellWidth, entry.Key[0] * (int)cellHeight, (int)cellWidth, (int)cellHeight, greenCell);
            }
        }

        // Apply uploads the pixel changes. The sprite is then built over the whole texture with a
        // centred pivot.
        occupied.Apply();
        colorGrid.GetComponent<SpriteRenderer>().GetComponent<Renderer>().enabled = true;
        colorGrid.GetComponent<SpriteRenderer>().sprite = Sprite.Create(occupied, new Rect(0, 0, mapHalfWidth * 2f, mapHalfHeigth * 2f), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// type must match one of the literal names exactly. For the three resource buildings, every
    /// cell starts red and only candidate cells turn green. For Barracks and Builder's Tent, cells
    /// are green where MapManager's grid (not this class's grid) holds 1. Any other type writes no
    /// cell pixels.
    /// </summary>
    public void DrawGridResourcesPositionLand(string type)
    {
        ReleaseOccupied();
        greenCell = new Color[(int)(cellWidth * cellHeight)];
        redCell = new Color[(int)(cellWidth * cellHeight)];
        for (int i = 0; i < (int)(cellWidth * cellHeight); i++)
        {
            if (needsEnhancedColors)
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, 0.5f);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, 0.5f);//Red
            }
            else
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, colorGridOpacity);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, colorGridOpacity);//Red
            }
        }

        occupied = new Texture2D((int)(mapHalfWidth * 2f), (int)(mapHalfHeigth * 2f), TextureFormat.ARGB32, false);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                if(type == "Lumberjack" || type == "Quarry" || type == "Iron Mine")
                {
                    occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, redCell);
                }
                if (type == "Barracks" || type == "Builder's Tent")
                {
                    if(MapManager.mm.grid[i, j] == 1)
                    {
                        occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, greenCell);
                    }
                    else
                    {
                        occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, redCell);
                    }
                }
            }
        }

        if (type == "Lumberjack")
        {
            foreach (int[] item in MapManager.mm.lumberJackBuilding)
            {
                // Cells holding 5 or 6 in MapManager's grid stay red even when they are listed.
                if (MapManager.mm.grid[item[0], item[1]] != 5 && MapManager.mm.grid[item[0], item[1]] != 6)
                {
                    occupied.SetPixels(item[1] * (int)cellWidth, item[0] * (int)cellHeight, (int)cellWidth, (int)cellHeight, greenCell);
                }
            }
        }

        // Quarry and Iron Mine share the candidate cells gathered by BuildMineQuarryCells.
        if (type == "Quarry" || type == "Iron Mine")
        {
            foreach (int[] item in mineQuarryCells)
            {
                if (MapManager.mm.grid[item[0], item[1]] != 5 && MapManager.mm.grid[item[0], item[1]] != 6)
                {
                    occupied.SetPixels(item[1] * (int)cellWidth, item[0] * (int)cellHeight, (int)cellWidth, (int)cellHeight, greenCell);
                }
            }
        }

        occupied.Apply();
        colorGrid.GetComponent<SpriteRenderer>().GetComponent<Renderer>().enabled = true;
        colorGrid.GetComponent<SpriteRenderer>().sprite = Sprite.Create(occupied, new Rect(0, 0, mapHalfWidth * 2f, mapHalfHeigth * 2f), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// General placement overlay: green where this class's grid holds 1, red everywhere else.
    /// </summary>
    public void DrawGridPositionsLand()
    {
        ReleaseOccupied();
        greenCell = new Color[(int)(cellWidth * cellHeight)];
        redCell = new Color[(int)(cellWidth * cellHeight)];
        for (int i = 0; i < (int)(cellWidth * cellHeight); i++)
        {
            if (needsEnhancedColors)
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, 0.5f);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, 0.5f);//Red
            }
            else
            {
                greenCell[i] = new Color(0f, 150f / 255f, 0f, colorGridOpacity);//Green
                redCell[i] = new Color(150f / 255f, 0f, 0f, colorGridOpacity);//Red
            }
        }

        occupied = new Texture2D((int)(mapHalfWidth * 2f), (int)(mapHalfHeigth * 2f), TextureFormat.ARGB32, false);
        for (int i = 0; i < height; i++)
        {
            for (int j = 0; j < width; j++)
            {
                if (grid[i, j] == 1)
                {
                    occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, greenCell);
                }
                else
                {
                    occupied.SetPixels(j * (int)cellWidth, i * (int)cellHeight, (int)cellWidth, (int)cellHeight, redCell);
                }
            }
        }

        occupied.Apply();
        colorGrid.GetComponent<SpriteRenderer>().GetComponent<Renderer>().enabled = true;
        colorGrid.GetComponent<SpriteRenderer>().sprite = Sprite.Create(occupied, new Rect(0, 0, mapHalfWidth * 2f, mapHalfHeigth * 2f), new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Lines starting with '#' are headers of the form "#|height|width|cellHeight|cellWidth" and
    /// allocate the grid, so a header must come before any data rows. Each other line is one
    /// comma-separated row. An empty line throws on line[0], and a value that is not an integer
    /// throws in int.Parse.
    /// </summary>
    public void LoadMapGrid(string fileName)
    {
        // row is never reset, so data lines after a second header continue at the old row index in
        // the newly allocated array.
        int row = 0;
        string[] lines = LevelManager._manager._mapAssetBundle.mapGrid.text.Split(new char[]
        {
            '\n'
        });
        foreach (string line in lines)
        {
            // A line with more values than width, or more data lines than height, throws
            // IndexOutOfRangeException. A trailing carriage return is accepted, because int.Parse
            // allows trailing white space.
            if (line[0] != '#')
            {
                string[] cells = line.Split(new char[]
                {
                    ','
                });
                int column = 0;
                foreach (string value in cells)
                {
                    grid[row, column] = int.Parse(value);
                    column++;
                }
                row++;
            }
            else
            {
                string[] header = line.Split(new char[]
                {
                    '|'
                });
                height = int.Parse(header[1]);
                width = int.Parse(header[2]);
                cellHeight = float.Parse(header[3]);
                cellWidth = float.Parse(header[4]);
                grid = new int[height, width];
            }
        }
    }

    /// <summary>
    /// Row first, then column. There is no bounds check, so indices outside height by width throw.
    /// </summary>
    public int GetGridOn(int y, int x)
	{
		return this.grid[y, x];
	}

	public void SetGridOn(int y, int x, int newvalue)
	{
		this.grid[y, x] = newvalue;
	}

	/// <summary>
	/// Truncates number toward zero and drops the remainder: 37.9 with 8 gives 32, or 40 when upper
	/// is set. upper adds XValue even to an exact multiple, so 16 with 16 gives 32. Negative inputs
	/// round toward zero, so -3.5 with 8 gives 0.
	/// </summary>
	private float RoundToX(float number, int XValue, bool upper)
	{
		int remainder = (int)number % XValue;
		int roundedDown = (int)number - remainder;
		int result;
		if (!upper)
		{
			result = roundedDown;
		}
		else
		{
			result = roundedDown + XValue;
		}
		return (float)result;
	}

	/// <summary>
	/// Converts a world position to a fixed 64 by 64 grid of 8-unit rows and 16-unit columns,
	/// independent of cellHeight, cellWidth, height and width. Rows count down from the top: y =
	/// 255 gives 511, rounded to 504, band 63, row 0, while y = -256 gives row 63. x = 0 gives
	/// column 512 / 16 = 32. Both results are clamped to 0..63.
	/// </summary>
	public void swapCoordToGrid(float y, float x, int[] resIndex)
	{
		resIndex[0] = Mathf.Clamp(64 - (int)(this.RoundToX(y + this.mapHalfHeigth, 8, false) / 8f) - 1, 0, 63);
		resIndex[1] = Mathf.Clamp((int)(this.RoundToX(x + this.mapHalfWidth, 16, false) / 16f), 0, 63);
    }

    /// <summary>
    /// Same row formula without the clamp, so y of 256 or more gives a negative row.
    /// </summary>
    public int GetCellByY(float y){
        return 64 - (int)(this.RoundToX(y + this.mapHalfHeigth, 8, false) / 8f) - 1;
  }

    /// <summary>
    /// Returns a new [row, column] array using the unclamped formulas of swapCoordToGrid, so edge
    /// positions can fall outside 0..63.
    /// </summary>
    public int[] GetCell(float y, float x)
    {
        return new int[] {64 - (int)(this.RoundToX(y + this.mapHalfHeigth, 8, false) / 8f) - 1,
            (int)(this.RoundToX(x + this.mapHalfWidth, 16, false) / 16f)};
	}

	/// <summary>
	/// Converts the other way with the same 8 and 16 unit steps. With mapHalfHeigth at 256, row y
	/// maps to 256 - 8 * y and column x maps to 16 * x - 512, so (0, 0) gives (256, -512).
	/// </summary>
	public void swapGridToCoor(int y, int x, float[] resCoord)
	{
		resCoord[0] = 512f - (float)(y * 8) - this.mapHalfHeigth;
		resCoord[1] = (float)(x * 16) - this.mapHalfWidth;
	}

	/// <summary>
	/// Editor outline of every cell, starting from the top-left corner (-512, 256) with rows going
	/// down. Values 0 to 4 each get their own color and z depth, with 3 and 4 sharing -1.6. Any
	/// other value, including negatives, is drawn yellow at -2.8.
	/// </summary>
	private void OnDrawGizmos()
	{
		float left = -512f;
		float top = 256f;
		if (this.grid != null)
		{
			for (int i = 0; i < this.height; i++)
			{
				for (int j = 0; j < this.width; j++)
				{
					Vector3 topLeft;
					Vector3 bottomLeft;
					Vector3 bottomRight;
					Vector3 topRight;
					if (this.grid[i, j] == 0)
					{
						Gizmos.color = Color.red;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -1f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -1f);
					}
					else if (this.grid[i, j] == 1)
					{
						Gizmos.color = Color.green;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -1.2f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.2f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.2f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -1.2f);
					}
					else if (this.grid[i, j] == 2)
					{
						Gizmos.color = Color.blue;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -1.4f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.4f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.4f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -1.4f);
					}
					else if (this.grid[i, j] == 3)
					{
						Gizmos.color = Color.magenta;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -1.6f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.6f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.6f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -1.6f);
					}
					else if (this.grid[i, j] == 4)
					{
						Gizmos.color = Color.gray;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -1.6f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.6f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -1.6f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -1.6f);
					}
					else
					{
						Gizmos.color = Color.yellow;
						topLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight, -2.8f);
						bottomLeft = new Vector3(left + (float)j * this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -2.8f);
						bottomRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight - this.cellHeight, -2.8f);
						topRight = new Vector3(left + (float)j * this.cellWidth + this.cellWidth, top - (float)i * this.cellHeight, -2.8f);
					}
					Gizmos.DrawLine(topLeft, bottomLeft);
					Gizmos.DrawLine(bottomLeft, bottomRight);
					Gizmos.DrawLine(bottomRight, topRight);
					Gizmos.DrawLine(topRight, topLeft);
				}
			}
		}
	}
}
