/*
 * Builds the arcade map list and decides which entries are locked. Init loads arcade data, then
 * map previews, then the list, and each step waits for the previous coroutine. ReInit skips the
 * data load and clears research first. InitArcadeModeList walks AssetsBundleManager.infoMapping
 * region by region and activates one ArcadeUIManager element for each available map, or only for
 * the demo IDs when a demo is running. Each element is unlocked from the result of the map before
 * it. CleanArcadeMode hides every element and unloads the bundle assets, so a following ReInit
 * fills the list from the first slot again.
 */
using I2.Loc;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ArcadeMenuManager : MonoBehaviour
{
    /// <summary>
    /// IDs from ListAllMaps, refreshed on each list build. A map missing from it gets no element.
    /// </summary>
    List<int> availableMaps;
    public void Init()
    {
        StartCoroutine(InitArcadeMode());
    }

    public void ReInit()
    {
        StartCoroutine(ReinitArcadeMode());
    }

    public IEnumerator InitArcadeMode()
    {
        yield return StartCoroutine(ArcadeManager._manager.InitArcadeData());
        yield return StartCoroutine(LoadMapsPreviews());
        yield return StartCoroutine(InitArcadeModeList());
    }

    public IEnumerator ReinitArcadeMode()
    {
        ArcadeTechManager._atm.CleanUpResearch();
        yield return StartCoroutine(LoadMapsPreviews());
        yield return StartCoroutine(InitArcadeModeList());
    }

    public IEnumerator LoadMapsPreviews()
    {
        yield return StartCoroutine(AssetsBundleManager._abm.LoadMapsPreviews());
    }

    public void CleanArcadeMode()
    {
        for (int i = 0; i < ArcadeUIManager._manager.mapElements.Count; i ++)
        {
            ArcadeUIManager._manager.mapElements[i].Deactivate();
        }

        CleanManager();
    }

    /// <summary>
    /// Tests membership in a fixed set of IDs that is rebuilt on every call. Here it is consulted
    /// only when DemoManager.demo is set.
    /// </summary>
    public bool IsDemo(int mapID)
    {
        HashSet<int> demoMaps = new HashSet<int>();
        demoMaps.Add(0);
        demoMaps.Add(1);
        demoMaps.Add(2);
        demoMaps.Add(3);
        demoMaps.Add(4);
        demoMaps.Add(26);
        return demoMaps.Contains(mapID);
    }

    public IEnumerator InitArcadeModeList()
    {
        availableMaps = AssetsBundleManager._abm.ListAllMaps();
        yield return StartCoroutine(AssetsBundleManager._abm.LoadMapsInfo());

        // Counts the elements activated so far. ActivateMapElement takes the first inactive
        // element, so the nth activated map lands in mapElements[n], the index Unlock uses below.
        // This holds only if every element was inactive when the build started.
        int mapListLenght = 0;
        int regionCounter = 0;
        // Position (region, index) of the last map placed in the list. It is the fallback
        // predecessor when the entry just before the current map is not shown.
        KeyValuePair<int, int> previousMap = new KeyValuePair<int, int>(0, 0);

        foreach (List<MapInfo> list in AssetsBundleManager._abm.infoMapping)
        {
            int mapCounter = 0;
            foreach(MapInfo infoMap in list)
            {
                // Maps in infoMapping that are not available are skipped. mapCounter still advances
                // for them, as it is the map's index in its region's list.
                if (availableMaps.Contains(infoMap.mapID))
                {
                    if (DemoManager.demo != null) {
                        if (IsDemo(infoMap.mapID)) {
                            ArcadeUIManager._manager.ActivateMapElement(infoMap);
                            KeyValuePair<int, int> prevMap = new KeyValuePair<int, int>(0, 0);
                            // The predecessor is the previous entry in the same region, or the
                            // last entry of the previous region for a region's first map. The very
                            // first entry keeps (0, 0), which is itself. Example: region 1, index
                            // 0, with region 0 holding 5 maps, gives (0, 4).
                            if (mapCounter == 0)
                            {
                                if (regionCounter != 0)
                                {
                                    prevMap = new KeyValuePair<int, int>(regionCounter - 1, AssetsBundleManager._abm.infoMapping[regionCounter - 1].Count - 1);
                                }
                            }
                            else
                            {
                                prevMap = new KeyValuePair<int, int>(regionCounter, mapCounter - 1);
                            }

                            if (mapListLenght > 0)
                            {
                                // In a demo the predecessor counts only if it is also a demo map;
                                // otherwise the last shown map is used.
                                if (availableMaps.Contains(AssetsBundleManager._abm.infoMapping[prevMap.Key][prevMap.Value].mapID) && IsDemo(AssetsBundleManager._abm.infoMapping[prevMap.Key][prevMap.Value].mapID))
                                {
                                    // The element is unlocked when the predecessor has been won or
                                    // this map was unlocked directly. Unlock(false) shows the lock
                                    // overlay.
                                    ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[prevMap.Key][prevMap.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                                    previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                                }
                                else
                                {
                                    ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[previousMap.Key][previousMap.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                                    previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                                }
                            }
                            else
                            {
                                // For the first shown map, the entry computed above decides
                                // whether or not that entry is itself shown.
                                ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[prevMap.Key][prevMap.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                                previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                            }
                            mapListLenght++;
                        }
                    } else {
                        ArcadeUIManager._manager.ActivateMapElement(infoMap);
                        KeyValuePair<int, int> previousMapInfo = new KeyValuePair<int, int>(0, 0);
                        if (mapCounter == 0)
                        {
                            if (regionCounter != 0)
                            {
                                previousMapInfo = new KeyValuePair<int, int>(regionCounter - 1, AssetsBundleManager._abm.infoMapping[regionCounter - 1].Count - 1);
                            }
                        }
                        else
                        {
                            previousMapInfo = new KeyValuePair<int, int>(regionCounter, mapCounter - 1);
                        }

                        if (mapListLenght > 0)
                        {
                            // Outside demo mode only the predecessor's availability matters.
                            if (availableMaps.Contains(AssetsBundleManager._abm.infoMapping[previousMapInfo.Key][previousMapInfo.Value].mapID))
                            {
                                ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[previousMapInfo.Key][previousMapInfo.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                                previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                            }
                            else
                            {
                                ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[previousMap.Key][previousMap.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                                previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                            }
                        }
                        else
                        {
                            ArcadeUIManager._manager.mapElements[mapListLenght].Unlock(ArcadeManager._manager.IsMapWon(AssetsBundleManager._abm.infoMapping[previousMapInfo.Key][previousMapInfo.Value].mapID) || ArcadeManager._manager.IsMapUnlocked(infoMap.mapID));
                            previousMap = new KeyValuePair<int, int>(regionCounter, mapCounter);
                        }
                        mapListLenght++;
                    }
                }
                mapCounter++;
            }

            // regionCounter is the index of the current list in infoMapping and is used to look up
            // the previous region.
            regionCounter++;
        }
    }

    public void CleanManager()
    {
        // Called both before a battle is loaded and from CleanArcadeMode.
        AssetsBundleManager._abm.UnloadAllAssets();
    }
}
