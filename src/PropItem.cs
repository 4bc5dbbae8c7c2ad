/*
 * Registers a prop on the map grid. Init marks a rectangle of cells around the object's cell with
 * 15, snaps the object to that cell with a fixed offset, and sets its depth from its row.
 */
using UnityEngine;

public class PropItem : Tree
{
    int[] gridPosition;

    public Transform thisTransform;

    public int cellsToTheRight;
    public int cellsToTheLeft;
    public int cellsToTheTop;
    public int cellsToTheBottom;
    int maxX_g, maxY_g;

	public override void Init(){
		float[] cartCoordinateToMovePointTo = new float[2];
        gridPosition = new int[2];
        maxY_g = MapManager.mm.grid.GetUpperBound(0);
        maxX_g = MapManager.mm.grid.GetUpperBound(1);
        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPosition);
        GridManager.gm.swapGridToCoor(gridPosition[0], gridPosition[1], cartCoordinateToMovePointTo);

		// Covers rows from -bottom to top and columns from -left to right around the centre cell.
		// For example, left 1, right 1, top 1 and bottom 0 mark 3 × 2 = 6 cells.
		for (int yValue = -cellsToTheBottom; yValue <= cellsToTheTop; yValue++){
			for (int xValue = -cellsToTheLeft; xValue <= cellsToTheRight; xValue++){
				// Cells outside the grid throw and are skipped, so a prop at the map edge marks
				// only the part that fits.
				try{
					MapManager.mm.grid[gridPosition[0]+yValue, gridPosition[1]+xValue] = 15;
				}catch(System.Exception){
				}
		        
		    }
	    }
		gameObject.transform.position = new Vector2(cartCoordinateToMovePointTo[1]+8f, cartCoordinateToMovePointTo[0]-4f);
		 thisTransform.localPosition = new Vector3(this.transform.localPosition.x, this.transform.localPosition.y, -GridManager.gm.GetCellByY(this.transform.localPosition.y)*2f+Random.Range(0.05f, 0.1f)-4f);
		
		
	}
}
