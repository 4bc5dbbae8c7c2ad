/*
 * Holds two public lists, of TowerManager and ResourceBuildingManager components.
 */
using System.Collections.Generic;
using UnityEngine;

public class ElementsAlreadyInMap : MonoBehaviour
{
    public List<TowerManager> towersInMap;
    public List<ResourceBuildingManager> buildingsInMap;
}
