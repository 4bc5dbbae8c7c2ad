/*
 * Unity component exposing public integer width and height, editable in the Inspector.
 */
using UnityEngine;

public class MapDecor : MonoBehaviour {
	public int width;
	public int height;
	public void AlignOnStart()
	{
	}
}
