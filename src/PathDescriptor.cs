/*
 * Turns a path object in the scene into a runtime path object. InitPath reads a "number_kind"
 * object name into pathNumber and a type code. BuildPath then collects the child transforms tagged
 * Waypoints, sorted by name, into waypoints, per-segment 2D distances, per-segment direction codes
 * and the indices of bridge waypoints. Those results, plus the per-type lists set in the
 * Inspector, go to the constructor of the class that matches the type code. InitPath runs
 * BuildPath before any constructor because each one reads waypoints[0].
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
 
public class PathDescriptor : MonoBehaviour
{
	//Path variables to store and pass (as needed to the enemy path class and to the GameManager Enemies Manager to make it set as paths types variables
	public int pathNumber;
	public int type;
	public int openingRound;
	public bool open = false;
	public int pathLength;
	public List<Vector3> waypoints;
	public List<float> distances;

	//Path types variables - needed for the pass to the respective path type classes
	public List<int> tunnelsEntrances;
	public List<int> tunnelsExits;
	public List<int> specialSegmentsEntrances;
	public List<int> specialSegmentsExits;
	public int specialSegmentsType;
	public float speedMod;
	public float physMod;
	public float magMod;
	public List<GameObject> obstacles;
	public List<int> blowPoints;
	public bool startInWater;
	public List<int> exitWaterPoints;
	public List<int> enterWaterPoints;

	//Path directions list
	private List<int> directionsOfPath = new List<int>();

	private BasePathClass pathClass;

	//Building
	public HashSet<int> bridgeWaypoints = new HashSet<int>();

	public BasePathClass InitPath()
	{
		// Example: an object named "3_swamp" gives pathNumber 3, type 3 and specialSegmentsType 1.
		// The name needs at least one underscore, and its first part must parse as an int. Unknown
		// kinds fall back to type 0, and types 0, 4 and 6 all get a plain BasePathClass.
		pathNumber = int.Parse(transform.name.Split('_')[0]);
		switch (transform.name.Split('_')[1])
		{
			case "base":
				type = 0;
				break;
			case "blow":
				type = 1;
				break;
			case "tunnel":
				type = 2;
				break;
			case "forest":
				type = 3;
				specialSegmentsType = 0;
				break;
			case "swamp":
				type = 3;
				specialSegmentsType = 1;
				break;
			case "water":
				type = 4;
				break;
			case "amphibian":
				type = 5;
				break;
			case "air":
				type = 6;
				break;
			default:
				type = 0;
				break;
		}
		BuildPath();
		switch (type)
		{
			case 0:
				pathClass = new BasePathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, bridgeWaypoints);
				break;
			case 1:
				pathClass = new BlowPathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, obstacles, blowPoints, bridgeWaypoints);
				break;
			case 2:
				pathClass = new TunnelPathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, tunnelsEntrances, tunnelsExits, bridgeWaypoints);
				break;
			case 3:
				pathClass = new SpecialSegmentsPathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, specialSegmentsEntrances, specialSegmentsExits,
                    specialSegmentsType, speedMod, physMod, magMod, bridgeWaypoints);
				break;
			case 4:
				pathClass = new BasePathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, bridgeWaypoints);
				break;
			case 5:
				pathClass = new AmphibianPathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, exitWaterPoints, enterWaterPoints, startInWater, bridgeWaypoints);
				break;
			case 6:
				pathClass = new BasePathClass(pathNumber, type, openingRound, waypoints[0], waypoints, distances, directionsOfPath, bridgeWaypoints);
				break;
		}
		return pathClass;
	}

	private void BuildPath()
	{
		Transform[] waypointsTransforms = gameObject.transform.GetComponentsInChildren<Transform>();
		// pathLength counts all descendants, not only those tagged Waypoints, and it bounds the
		// segment loop below.
		pathLength = waypointsTransforms.Count() - 1; // minus self
		int i = 0;
		// Names are sorted as strings, so the text order of the waypoint names sets the order of
		// the path.
		foreach (Transform currWaypoint in waypointsTransforms.Cast<Transform>().OrderBy(t => t.name))
		{
			if (currWaypoint.CompareTag("Waypoints"))
			{
				waypoints.Add(new Vector3(currWaypoint.position.x, currWaypoint.position.y, currWaypoint.position.z));
				// A waypoint whose name holds an underscore is recorded as a bridge waypoint. Its
				// recorded index counts only tagged waypoints, not all children.
				if (currWaypoint.name.Split('_').Length > 1)
				{
					bridgeWaypoints.Add(i);
				}
				i++;
			}	
		}
		for (int i2 = 0; i2 < pathLength-1; i2++)
		{
			// Distance uses only x and y; z is dropped. Entry i2 is the segment from waypoint i2
			// to waypoint i2+1, and the same pair sets the direction entry.
			distances.Add(Vector2.Distance(new Vector2(waypoints[i2].x, waypoints[i2].y), new Vector2(waypoints[i2 + 1].x, waypoints[i2 + 1].y)));
            SegmentDirection(waypoints[i2], waypoints[i2 + 1]);
		}
	}

	public void SegmentDirection(Vector3 wp, Vector3 wp2)
	{
		// The axis with the larger change wins. Example: (0,0) to (3,1) gives 0, and (0,0) to
		// (1,-3) gives 6. A move with equal x and y change, or no change, passes none of the
		// strict tests and falls through to 6.
		if (wp2.x > wp.x && Mathf.Abs(wp2.y - wp.y) < Mathf.Abs(wp2.x - wp.x))
			directionsOfPath.Add(0); // Right
		else if (wp2.x < wp.x && Mathf.Abs(wp2.y - wp.y) < Mathf.Abs(wp2.x - wp.x))
			directionsOfPath.Add(4); // Left
		else if (wp2.y > wp.y && Mathf.Abs(wp2.x - wp.x) < Mathf.Abs(wp2.y - wp.y))
			directionsOfPath.Add(2); // Up
		else
			directionsOfPath.Add(6); // Down
	}
}
