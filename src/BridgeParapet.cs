using UnityEngine;

public class BridgeParapet : MonoBehaviour {


	// Use this for initialization
	void Start () {
        //Se le da profundidad para que se superponga debidamente con el resto
        this.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.parent.position.z - 10);
	}

	// Update is called once per frame
	void Update () {
		
	}
}
