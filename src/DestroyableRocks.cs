/*
 * Unity component whose OnDestroy callback Unity invokes when the object is destroyed.
 */
using UnityEngine;

public class DestroyableRocks : MonoBehaviour {

	void OnDestroy()
	{
	}

}
