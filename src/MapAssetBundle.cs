/*
 * Carries a loaded map's assets and scene references and hands them to the battle's global
 * managers. AwakeMapAssetBundleSetup wakes the map's A* and props managers and registers them with
 * BattleMapScriptsManager, and InitMapAssetBundleSetup publishes the headquarters position to
 * HQManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class MapAssetBundle : MonoBehaviour
{
      public TextAsset mapGrid;

      public TextAsset baseWaves;
      public TextAsset riotWaves;
      public TextAsset attackWaves;
      public TextAsset egxWaves;

      public AStarManager aStarManager;
      public PropsManager propsManager;

      public Transform headQuarterPosition;
      public List<PathDescriptor> paths;

      public void AwakeMapAssetBundleSetup()
      {
            // Both managers are woken before being stored on BattleMapScriptsManager, so they are
            // already set up when registered.
            aStarManager.AwakeDynamically();
            propsManager.AwakeDynamically();

            BattleMapScriptsManager._battleMapScriptsManager._aStarManager = aStarManager;
            BattleMapScriptsManager._battleMapScriptsManager._propsManager = propsManager;


      }

      public void InitMapAssetBundleSetup(int mapID)
      {
            HQManager._manager.hqPositionMarker = headQuarterPosition;

      }
}
