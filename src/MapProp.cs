using UnityEngine;

public class MapProp : MonoBehaviour {
	
	private MapManager mainMapController;
	private int[] gridPos;
	public float shiftOnY;
    public float shiftXSprite;
    public float shiftYSprite;
    public float shiftOnX = -13;
	private int maxX;
	private int maxY;
	private bool smallTree;

	public void Init()
	{
		//Aqui busco el tipo de elemento que es, para restar el offset
		if(this.gameObject.tag == "SmallTree")
		{
			smallTree = true;
		}
		else
		{
			smallTree = false;
		}

		float [] gridToCoord = new float[2];

        if (!smallTree) {
            shiftOnX = 15;
            shiftOnY = 4;
            shiftXSprite = 9;
            shiftYSprite = -4;    
        }
        else {
            //Solo el trigger y la rotura, no el sprite
            shiftOnX = 8;
            shiftOnY = 18;
            shiftXSprite = shiftYSprite = 0;
        }
        

		gridPos = new int[2];
		maxY = MapManager.mm.grid.GetUpperBound(0);
		maxX = MapManager.mm.grid.GetUpperBound(1);

	    // Offsets are subtracted before snapping so the trigger point, not the transform, picks
	    // the cell; coordinates are passed as y,x.
	    GridManager.gm.swapCoordToGrid(this.transform.position.y-shiftOnY,this.transform.position.x-shiftOnX,gridPos);
		GridManager.gm.swapGridToCoor(gridPos[0],gridPos[1],gridToCoord);
		if(!smallTree)
		{
			// Large trees mark the cell one row further along, matching the lumberjack cell added
			// for them below.
			MapManager.mm.grid[gridPos[0]+1,gridPos[1]]+=10;
		}
		else
		{
			MapManager.mm.grid[gridPos[0],gridPos[1]]+=10;
		}
		// The snapped cell is converted back and offsets added, so the prop lands on the grid with
		// its sprite shift.
		this.gameObject.transform.position = new Vector2(gridToCoord[1]+shiftOnX+shiftXSprite,gridToCoord[0]+shiftOnY+shiftYSprite);

		//El arbol se renderiza al revés
		this.transform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, this.transform.localPosition.y-265);
		addLumberjackCells(gridPos[0],gridPos[1]);
	}

	public void addLumberjackCells(int yGrid, int xGrid)
	{
		int [] newGrid = new int[2];
		//añadir a la lista de casillas que cortan árboles
		//añado casilla y casillas adyacentes:

		//Eliminar la propia casilla del árbol de la lista de Lumberjack
		GridManager.gm.TrimTrees(yGrid, xGrid);
		
		//Estos arboles son grandes, van 3x3 casillas, los pequeños van 1x1
		if(!smallTree)
		{
			newGrid[0]=yGrid+1;
			newGrid[1]=xGrid;
			MapManager.mm.lumberJackBuilding.Add(newGrid);
		}
		else
		{
			newGrid[0]=yGrid;
			newGrid[1]=xGrid;
			MapManager.mm.lumberJackBuilding.Add(newGrid);
		}

		// Adds cells within 2 of the tree whose grid value is exactly 1, skipping a border of 3
		// cells on each edge of the grid.
		for(int i = yGrid-2;i<yGrid+3;i++)
		{
			if( i >= 3 && i < maxY - 3)
			{
				for(int j = xGrid-2;j<xGrid+3;j++)
				{
					if(j>=3 && j <maxX - 3 && MapManager.mm.grid[i,j]==1)
					{
						newGrid = new int[2];
						newGrid[0]=i;
						newGrid[1]=j;
						MapManager.mm.lumberJackBuilding.Add(newGrid);
					}
				}
			}
		}
	} 

	void Update () {
		
	}
}
