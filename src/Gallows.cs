/*
 * Places a gallows on the map grid. Init finds the cell under the object and marks it 10 unless it
 * already holds 2, then snaps the object to that cell with a fixed offset. The gallows and hangman
 * share one depth with slight random jitter, and the animation speed is randomized to 0.85–1.1.
 */
using UnityEngine;

public class Gallows : Tree
{
    MapManager mainMapController;
    int[] gridPosition;

    public Transform gallow, hangman, shadow;
    int maxX_g, maxY_g;

    public Animator gallowAnimator;

	public override void Init(){
		float[] cartCoordinateToMovePointTo = new float[2];
        gridPosition = new int[2];
        maxY_g = MapManager.mm.grid.GetUpperBound(0);
        maxX_g = MapManager.mm.grid.GetUpperBound(1);
        GridManager.gm.swapCoordToGrid(transform.position.y, transform.position.x, gridPosition);
        GridManager.gm.swapGridToCoor(gridPosition[0], gridPosition[1], cartCoordinateToMovePointTo);
		if (MapManager.mm.grid[gridPosition[0], gridPosition[1]]!= 2){
	    	MapManager.mm.grid[gridPosition[0], gridPosition[1]] = 10;			
		}
		gameObject.transform.position = new Vector2(cartCoordinateToMovePointTo[1]+8f, cartCoordinateToMovePointTo[0]-4f);
		 // Depth is minus twice the value GetCellByY returns, plus 0.05–0.1, minus 4. For example,
		 // a value of 3 gives a z between -9.95 and -9.9.
		 gallow.localPosition = new Vector3(gallow.localPosition.x, gallow.localPosition.y, -GridManager.gm.GetCellByY(this.transform.localPosition.y)*2f+Random.Range(0.05f, 0.1f)-4f);
		hangman.localPosition = new Vector3(hangman.localPosition.x, hangman.localPosition.y, gallow.localPosition.z);
		shadow.transform.localPosition = new Vector3(shadow.localPosition.x, shadow.localPosition.y, 0);
		gallowAnimator.speed = 1 + Random.Range(-0.15f,0.1f);
	}
}
