using UnityEngine;

public class Bridge : MonoBehaviour {
	
	public float shiftOnX, shiftOnY; // Será el offset entre el collider y el transform de las unidades
	public float X, Y;

	void Start () {
		shiftOnX = 8;
		shiftOnY = 4;
		X=this.transform.position.x;
		Y=this.transform.position.y;
		// Depth comes from the grid row, so lower rows sit closer to the camera; GridManager.gm
		// must exist before Start.
		this.transform.localPosition = new Vector3(X, Y, -GridManager.gm.GetCellByY(this.transform.localPosition.y)*2+1);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
