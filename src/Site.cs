/*
 * Empty MonoBehaviour base class; ConstructionSiteManager derives from it.
 */
using UnityEngine;

public class Site : MonoBehaviour {
}
