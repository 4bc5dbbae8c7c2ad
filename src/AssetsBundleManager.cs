/*
 * Loads Unity asset bundles from the streaming assets folder, records each opened bundle in a
 * dictionary under a key so later requests skip it, and hands the prefabs and sprites found in
 * them to other managers. One instance becomes the shared static reference, either when
 * AwakenCompletedEvent fires or when AwakeABM is called directly. That step must run first,
 * because it creates the bundle dictionary that every check and load uses. Init then waits for
 * InitCompletedEvent and starts a coroutine that loads the tower dependency bundle before it
 * starts the tower and artillery loads, which then run side by side. The map, HQ, props and
 * preview loaders are coroutines that callers start themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class AssetsBundleManager : MonoBehaviour
{
	/// <summary>
	/// Set by the first object to run AwakeCall or AwakeABM; any later, different instance destroys
	/// its own GameObject instead.
	/// </summary>
	public static AssetsBundleManager _abm;

	/// <summary>
	/// Filled by LoadMapsInfo with the lists returned from XMLsManager for each info-map bundle;
	/// entries are only appended here.
	/// </summary>
	public List<List<MapInfo>> infoMapping = new List<List<MapInfo>>();

	/// <summary>
	/// Parent transform for the placeholder and balloon marker objects instantiated from loaded
	/// bundles.
	/// </summary>
	public Transform activateAndDeactivate;

	/// <summary>
	/// Maps a bundle key to the opened bundle. Tower keys are lowercased with spaces removed, so
	/// "Guards" becomes "guards", and artillery keys add "artillery". HQ and map keys keep their
	/// string as is. The dictionary is null until the singleton step runs.
	/// </summary>
	public Dictionary<string, AssetBundle> assetBundles;

	/// <summary>
	/// Maps a map ID to its preview sprite. It is created by LoadMapsPreviews, so it stays null
	/// until that runs.
	/// </summary>
	public Dictionary<int, Sprite> mapPreviews;

	public void RegisterToManager()
	{
		// The singleton setup happens in AwakeCall when AwakenCompletedEvent fires, not at
		// registration.
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e)
	{
		// The first instance claims the static slot and creates the dictionary, so only one set of
		// bundle records exists.
		if (_abm == null)
		{
			_abm = this;
			assetBundles = new Dictionary<string, AssetBundle>();
		}
		else if (_abm != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	/// <summary>
	/// Same singleton step as AwakeCall, for callers that do not go through the event.
	/// </summary>
	public void AwakeABM()
	{
		if (_abm == null)
		{
			_abm = this;
			assetBundles = new Dictionary<string, AssetBundle>();
		}
		else if (_abm != this)
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	public void Init()
	{
		// InitCall runs only when InitCompletedEvent fires, and by then the dictionary must
		// already exist.
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e)
	{
		UnloadAllAssets();
		StartCoroutine(InitLoad());
	}

	private IEnumerator InitLoad()
	{
		// The shared dependency bundle is opened and its assets loaded before any tower bundle
		// starts. The five loads after it are not awaited and may finish in any order.
		yield return StartCoroutine(LoadTowerDependenciesMaterials());
		StartCoroutine(LoadTowerBuildingAssetBundle("Guards"));
		StartCoroutine(LoadTowerBuildingAssetBundle("Scouts"));
		StartCoroutine(LoadTowerBuildingAssetBundle("Catapult"));
		StartCoroutine(LoadTowerBuildingAssetBundle("Shrine"));
		StartCoroutine(LoadArtilleryAssetBundle("Catapult"));
	}

	public bool CheckIfLoaded(string name)
	{
		// Exact, case-sensitive key match, so callers must build the same key as the loader that
		// stored it.
		if (assetBundles.ContainsKey(name))
		{
			return true;
		}
		return false;
	}

	public void AddLoadedAsset(string name, AssetBundle bundle)
	{
		// Dictionary.Add throws ArgumentException on a duplicate key, so callers check with
		// CheckIfLoaded before adding.
		assetBundles.Add(name, bundle);
	}

	public void RemoveLoadedAsset(string name)
	{
		// Removing an absent key does nothing, and the bundle itself is not unloaded here.
		assetBundles.Remove(name);
	}

	public IEnumerator LoadArtillery(string artillery)
	{
		// Loads the artillery bundle only when the count stored in towersInMap for this name is
		// zero or less.
		if (MainBuildingManager._mbm.towersInMap[artillery] <= 0)
		{
			yield return StartCoroutine(LoadArtilleryAssetBundle(artillery));
		}
	}

	public void UnloadArtillery(string artillery)
	{
		if (MainBuildingManager._mbm.StillTowersInMap(artillery))
		{
			// Builds the same key LoadArtilleryAssetBundle stored, so "Catapult" gives
			// "catapultartillery".
			string key = artillery.Replace(" ", "").ToLower() + "artillery";
			if (assetBundles.ContainsKey(key))
			{
				// Unload(true) also unloads the objects already loaded from the bundle.
				assetBundles[key].Unload(true);
			}
			// Clears the prefab reference that LoadArtilleryAssetBundle added, so a later load can
			// add it again.
			MainBuildingManager._mbm.artilleriesPrefabs.Remove(artillery);
			RemoveLoadedAsset(key);
		}
	}

	public void UnloadTower(string tower)
	{
		if (MainBuildingManager._mbm.RemoveTowerInMap(tower))
		{
			// "Guards" becomes "guards", matching the key LoadTowerBuildingAssetBundle stored.
			string key = tower.Replace(" ", "").ToLower();
			if (assetBundles.ContainsKey(key))
			{
				assetBundles[key].Unload(true);
			}
			RemoveLoadedAsset(key);
		}
	}

	private IEnumerator LoadTowerDependenciesMaterials()
	{
		// Returns at once if the bundle is already recorded, so a second InitLoad does not add the
		// key twice.
		if (CheckIfLoaded("towerdependencies"))
		{
			yield break;
		}
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, "towerdependencies"));
		yield return bundleLoadRequest;
		AssetBundle assetBundle = bundleLoadRequest.assetBundle;
		// A null bundle, from a missing or unreadable file, is logged and nothing is recorded, so
		// a later call tries again.
		if (assetBundle == null)
		{
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}
		AddLoadedAsset("towerdependencies", assetBundle);
		// Loads every asset into memory. Only the bundle is recorded; the asset list is not kept.
		AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
		yield return assetLoadRequest;
	}

	public IEnumerator LoadTowerBuildingAssetBundle(string towerFullName)
	{
		// The squashed name is both the file name and the key, so "Guards" gives "guards".
		string towerName = towerFullName.Replace(" ", "").ToLower();
		if (!CheckIfLoaded(towerName))
		{
			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, towerName));
			yield return bundleLoadRequest;
			AssetBundle assetBundle = bundleLoadRequest.assetBundle;
			if (assetBundle == null)
			{
				Debug.Log("Failed to load AssetBundle!");
				yield break;
			}
			// The tower is counted in the map on a fresh load, and the else branch counts repeat
			// requests too, so each call adds once.
			MainBuildingManager._mbm.AddTowerInMap(towerFullName);
			AddLoadedAsset(towerName, assetBundle);
			AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
			yield return assetLoadRequest;
			// Each asset is tested against every name below, so one bundle can fill several slots.
			// Placeholder and AreaBombardier names are fixed; the rest are built from
			// towerFullName.
			foreach (UnityEngine.Object allAsset in assetLoadRequest.allAssets)
			{
				if (allAsset.name == "GuardsTowerPlaceHolder")
				{
					// Placeholders are instantiated under activateAndDeactivate and initialised
					// immediately. The other matches are stored as prefab or sprite references.
					MainBuildingManager._mbm.guardsPlaceHolder = UnityEngine.Object.Instantiate((GameObject)allAsset, activateAndDeactivate);
					MainBuildingManager._mbm.guardsPlaceHolder.GetComponent<BuildPlaceHolder>().Init();
				}
				if (allAsset.name == "ScoutsTowerPlaceHolder")
				{
					MainBuildingManager._mbm.scoutsPlaceHolder = UnityEngine.Object.Instantiate((GameObject)allAsset, activateAndDeactivate);
					MainBuildingManager._mbm.scoutsPlaceHolder.GetComponent<BuildPlaceHolder>().Init();
				}
				if (allAsset.name == "CatapultTowerPlaceHolder")
				{
					MainBuildingManager._mbm.catapultPlaceHolder = UnityEngine.Object.Instantiate((GameObject)allAsset, activateAndDeactivate);
					MainBuildingManager._mbm.catapultPlaceHolder.GetComponent<BuildPlaceHolder>().Init();
				}
				if (allAsset.name == "ShrinePlaceHolder")
				{
					MainBuildingManager._mbm.magicPlaceHolder = UnityEngine.Object.Instantiate((GameObject)allAsset, activateAndDeactivate);
					MainBuildingManager._mbm.magicPlaceHolder.GetComponent<BuildPlaceHolder>().Init();
				}
				if (allAsset.name == towerFullName + "_Sprite")
				{
					// Slots 1 to 3 of buildingSpritesPrefabs hold the normal, damaged and ruined
					// prefabs, and slot 0 is not set here. The entry for towerFullName must
					// already exist with at least four slots.
					MainBuildingManager._mbm.buildingSpritesPrefabs[towerFullName][1] = (GameObject)allAsset;
				}
				if (allAsset.name == towerFullName + "_Damaged_Sprite")
				{
					MainBuildingManager._mbm.buildingSpritesPrefabs[towerFullName][2] = (GameObject)allAsset;
				}
				if (allAsset.name == towerFullName + "_Ruins_Sprite")
				{
					MainBuildingManager._mbm.buildingSpritesPrefabs[towerFullName][3] = (GameObject)allAsset;
				}
				if (allAsset.name == towerFullName + "_built")
				{
					// buildingSprites slots 0 to 2 hold the built, damaged and destroyed sprites.
					// Shadow sprites go under towerFullName + "_Shadows", for example
					// "Guards_Shadows".
					MainBuildingManager._mbm.buildingSprites[towerFullName][0] = (Sprite)allAsset;
				}
				if (allAsset.name == towerFullName + "_damaged")
				{
					MainBuildingManager._mbm.buildingSprites[towerFullName][1] = (Sprite)allAsset;
				}
				if (allAsset.name == towerFullName + "_destroyed")
				{
					MainBuildingManager._mbm.buildingSprites[towerFullName][2] = (Sprite)allAsset;
				}
				if (allAsset.name == towerFullName + "_built_Shadows")
				{
					MainBuildingManager._mbm.buildingSprites[towerFullName + "_Shadows"][0] = (Sprite)allAsset;
				}
				if (allAsset.name == towerFullName + "_damaged_Shadows")
				{
					MainBuildingManager._mbm.buildingSprites[towerFullName + "_Shadows"][1] = (Sprite)allAsset;
				}
				if (allAsset.name == towerFullName + "_destroyed_Shadows")
				{
					MainBuildingManager._mbm.buildingSprites[towerFullName + "_Shadows"][2] = (Sprite)allAsset;
				}
				if (allAsset.name == "AreaBombardier")
				{
					MainBuildingManager._mbm.areaBombardierTower = (GameObject)allAsset;
				}
			}
		}
		else
		{
			MainBuildingManager._mbm.AddTowerInMap(towerFullName);
		}
	}

	public IEnumerator LoadArtilleryAssetBundle(string towerFullName)
	{
		string towerName = towerFullName.Replace(" ", "").ToLower();
		// Key and file name are the squashed name plus "artillery", so "Catapult" gives
		// "catapultartillery".
		if (CheckIfLoaded(towerName + "artillery"))
		{
			yield break;
		}
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, towerName + "artillery"));
		yield return bundleLoadRequest;
		AssetBundle assetBundle = bundleLoadRequest.assetBundle;
		if (assetBundle == null)
		{
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}
		AddLoadedAsset(towerName + "artillery", assetBundle);
		// Other bundles load only the prefab named towerFullName + "Manager", for example
		// "CatapultManager". The Bombardier bundle loads everything so its balloon marker can also
		// be instantiated.
		if (towerFullName != "Bombardier")
		{
			AssetBundleRequest assetLoadRequest = assetBundle.LoadAssetAsync<GameObject>(towerFullName + "Manager");
			yield return assetLoadRequest;
			// "as GameObject" gives null if the asset is missing or not a GameObject, and that
			// null is still added.
			MainBuildingManager._mbm.artilleriesPrefabs.Add(towerFullName, assetLoadRequest.asset as GameObject);
			yield break;
		}
		AssetBundleRequest assetLoadRequest2 = assetBundle.LoadAllAssetsAsync();
		yield return assetLoadRequest2;
		foreach (UnityEngine.Object allAsset in assetLoadRequest2.allAssets)
		{
			if (allAsset.name == "BombardierManager")
			{
				MainBuildingManager._mbm.artilleriesPrefabs.Add(towerFullName, (GameObject)allAsset);
			}
			if (allAsset.name == "BalloonPositionMarker")
			{
				GameObject marker = UnityEngine.Object.Instantiate((GameObject)allAsset, activateAndDeactivate);
				MainBuildingManager._mbm.balloonMarker = marker.GetComponent<BalloonPositionMarker>();
			}
		}
	}

	public IEnumerator LoadHQBundle(HQ type)
	{
		string hqStringName = "";
		// Maps the enum to the bundle file name, which is also the key, kept in its capitalised
		// form.
		switch (type)
		{
		case HQ.Village:
			hqStringName = "Village";
			break;
		case HQ.Fort:
			hqStringName = "Fort";
			break;
		case HQ.Fortress:
			hqStringName = "Fortress";
			break;
		}
		if (!CheckIfLoaded(hqStringName))
		{
			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, hqStringName));
			yield return bundleLoadRequest;
			AssetBundle assetBundle = bundleLoadRequest.assetBundle;
			if (assetBundle == null)
			{
				Debug.Log("Failed to load AssetBundle!");
				yield break;
			}
			AddLoadedAsset(hqStringName, assetBundle);
			AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
			foreach (UnityEngine.Object allAsset in assetLoadRequest.allAssets)
			{
				// The HQ prefab is found by the names Fortress, Fort or Village. Each match sets
				// hqPrefab and instantiates it through HQManager.
				if (allAsset.name == "Fortress" || allAsset.name == "Fort" || allAsset.name == "Village")
				{
					HQManager._manager.hqPrefab = (GameObject)allAsset;
					HQManager._manager.InstantiateHQ();
				}
			}
			yield return assetLoadRequest;
		}
	}

	public IEnumerator LoadUnitsDependenciesAssets()
	{
		if (CheckIfLoaded("unitsdependencies"))
		{
			yield break;
		}
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, "unitsdependencies"));
		yield return bundleLoadRequest;
		AssetBundle assetBundle = bundleLoadRequest.assetBundle;
		if (assetBundle == null)
		{
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}
		AddLoadedAsset("unitdependencies", assetBundle);
		AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
		yield return assetLoadRequest;
	}

	public IEnumerator LoadUnitAsset(string unitName)
	{
		yield return null;
	}

	public IEnumerator UnloadUnitAsset(string unitName)
	{
		yield return null;
	}

	public List<string> AllInfoMaps()
	{
		// Scans streamingAssets/maps and keeps files whose full path contains "infomaps" but
		// neither "manifest" nor "meta". These are substring tests on the whole path.
		FileInfo[] files = new DirectoryInfo(Application.streamingAssetsPath + "/maps").GetFiles("*.*");
		List<string> list = new List<string>();
		for (int i = 0; i < files.Length; i++)
		{
			if (files[i].FullName.Contains("infomaps") && !files[i].FullName.Contains("manifest") && !files[i].FullName.Contains("meta"))
			{
				list.Add(files[i].Name);
			}
		}
		return list;
	}

	public List<int> ListAllMaps()
	{
		FileInfo[] files = new DirectoryInfo(Application.streamingAssetsPath + "/maps").GetFiles("*.*");
		List<int> list = new List<int>();
		for (int i = 0; i < files.Length; i++)
		{
			// Every remaining file is treated as a plain integer map ID, and int.Parse throws
			// FormatException on any other name.
			if (!files[i].FullName.Contains("manifest") && !files[i].FullName.Contains("meta") && !files[i].FullName.Contains("infomaps") && !files[i].FullName.Contains("mapspreview"))
			{
				list.Add(int.Parse(files[i].Name));
			}
		}
		return list;
	}

	public IEnumerator LoadMapsInfo()
	{
		List<string> infoMaps = AllInfoMaps();
		// Info bundles are opened one after another, and a failed open stops the loop, so the
		// bundles after it stay unopened.
		foreach (string infoID in infoMaps)
		{
			if (!CheckIfLoaded(infoID))
			{
				AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath + "/maps", infoID));
				yield return bundleLoadRequest;
				AssetBundle bundle = bundleLoadRequest.assetBundle;
				if (bundle == null)
				{
					Debug.Log("Failed to load AssetBundle!");
					break;
				}
				AddLoadedAsset(infoID, bundle);
				AssetBundleRequest assetLoadRequest = bundle.LoadAllAssetsAsync();
				foreach (UnityEngine.Object asset in assetLoadRequest.allAssets)
				{
					// Each asset is cast to TextAsset and parsed by XMLsManager, and a non-text
					// asset would throw InvalidCastException.
					infoMapping.AddRange(XMLsManager._manager.LoadXMLMapsInfo((TextAsset)asset));
				}
				yield return assetLoadRequest;
			}
		}
	}

	public IEnumerator LoadMapsPreviews()
	{
		if (CheckIfLoaded("mapspreview"))
		{
			yield break;
		}
		// Created only when the preview bundle is not yet recorded.
		mapPreviews = new Dictionary<int, Sprite>();
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath + "/maps", "mapspreview"));
		yield return bundleLoadRequest;
		AssetBundle assetBundle = bundleLoadRequest.assetBundle;
		if (assetBundle == null)
		{
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}
		AddLoadedAsset("mapspreview", assetBundle);
		AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
		foreach (UnityEngine.Object allAsset in assetLoadRequest.allAssets)
		{
			// Only sprites are kept, keyed by their name parsed as an int, so a sprite named "3"
			// becomes mapPreviews[3]. A repeated ID throws from Add.
			if (allAsset.GetType() == typeof(Sprite))
			{
				mapPreviews.Add(int.Parse(allAsset.name), (Sprite)allAsset);
			}
		}
		yield return assetLoadRequest;
	}

	public void AddToInfoMapping(List<List<MapInfo>> toAdd)
	{
	}

	public IEnumerator LoadMapProps()
	{
		if (CheckIfLoaded("props"))
		{
			yield break;
		}
		AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, "props"));
		yield return bundleLoadRequest;
		AssetBundle assetBundle = bundleLoadRequest.assetBundle;
		if (assetBundle == null)
		{
			Debug.Log("Failed to load AssetBundle!");
			yield break;
		}
		AddLoadedAsset("props", assetBundle);
		AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
		yield return assetLoadRequest;
	}

	public IEnumerator LoadMap(int mapID)
	{
		// Map 12 uses file name and key "12" under streamingAssets/maps.
		string stringID = mapID.ToString();
		if (!CheckIfLoaded(stringID))
		{
			AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath + "/maps", stringID));
			yield return bundleLoadRequest;
			AssetBundle assetBundle = bundleLoadRequest.assetBundle;
			if (assetBundle == null)
			{
				Debug.Log("Failed to load AssetBundle!");
				yield break;
			}
			AddLoadedAsset(stringID, assetBundle);
			AssetBundleRequest assetLoadRequest = assetBundle.LoadAllAssetsAsync();
			foreach (UnityEngine.Object allAsset in assetLoadRequest.allAssets)
			{
				// The prefab named like the map ID is instantiated under mapHolderTransform, and
				// its MapAssetBundle component is set up immediately.
				if (allAsset.name == stringID)
				{
					LevelManager._manager.bundleMapInstance = UnityEngine.Object.Instantiate((GameObject)allAsset, LevelManager._manager.mapHolderTransform);
					LevelManager._manager._mapAssetBundle = LevelManager._manager.bundleMapInstance.GetComponent<MapAssetBundle>();
					LevelManager._manager._mapAssetBundle.AwakeMapAssetBundleSetup();
				}
			}
			yield return assetLoadRequest;
		}
	}

	public IEnumerator UnloadAllAssets()
	{
		// Unloads every open bundle along with the objects loaded from them. The assetBundles
		// dictionary is not touched.
		AssetBundle.UnloadAllAssetBundles(true);
		yield return null;
	}

	public IEnumerator UnloadAllAssetsWithoutDeleting()
	{
		// false closes the bundles but keeps the objects already loaded from them alive.
		AssetBundle.UnloadAllAssetBundles(false);
		yield return null;
	}
}
