/*
 * Builds the level's path list from the map asset bundle's path descriptors and opens paths as
 * waves arrive. InitPaths must run first, since WaveOpeningPaths walks the list it creates and is
 * called by it for wave 0.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathsTotalManager : MonoBehaviour
{
    public const int BASE_PATH = 0;
    public const int BLOW_PATH = 1;
    public const int TUNNEL_PATH = 2;
    public const int FOREST_PATH = 3;
    public const int WATER_PATH = 4;
    public const int AMPH_PATH = 5;
    public const int AIR_PATH = 6;

    public List<string> pathsNames;
    public List<BasePathClass> paths;

    public void InitPaths()
    {
        paths = new List<BasePathClass>();
        foreach (PathDescriptor pathDescriptor in LevelManager._manager._mapAssetBundle.paths)
        {
            paths.Add(pathDescriptor.InitPath());
        }
        WaveOpeningPaths(0);
    }

    public void WaveOpeningPaths(int waveNumber)
    {
        foreach (BasePathClass path in paths)
        {
            if (path.openingRound <= waveNumber)
            {
                // Only base, water, amph and air paths are opened here; blow, tunnel and forest
                // paths are left as they are. A path with openingRound 2 opens on the call for
                // wave 2 or any later wave, and nothing here closes a path.
                if((path.type == BASE_PATH) || (path.type == WATER_PATH) || (path.type == AMPH_PATH) || (path.type == AIR_PATH))
                {
                    path.open = true;
                }
            }
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
