/*
 * Holds the id of the map to load and drives map loading through event listeners. On
 * AwakenCompletedEvent it claims the static _manager slot and picks the map id. On
 * InitCompletedEvent it starts the bundle load coroutine and sets up the map bundle. Which steps
 * run depends on which of RegisterToManager, PreInit and Init were called.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LevelManager : MonoBehaviour {

	public static LevelManager _manager;

	public int mapToLoad = 26;
	public GameObject bundleMapInstance;
	public Transform mapHolderTransform;
	public MapAssetBundle _mapAssetBundle;

	public void RegisterToManager() {
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e) {
		if(_manager == null) {
			_manager = this;
		}
		else if(_manager != this) {
			Destroy(this.gameObject);
		}
		// A chosenMap of -1 means no choice was made. The battle modifiers' choice wins and
		// returns before Difficulty is consulted.
		if(BattleModifiersManager._bmm != null){
			if(BattleModifiersManager._bmm.chosenMap != -1){
				mapToLoad = BattleModifiersManager._bmm.chosenMap;
				return;
			}
		}
		if(Difficulty.diff != null) {
			if(Difficulty.diff.chosenMap != -1) {
				mapToLoad = Difficulty.diff.chosenMap;
			}
		}
	}

	public void PreInit() {
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(PreInitCall);
	}

	private void PreInitCall(InitCompletedEvent e) {
		StartCoroutine(AssetsBundleManager._abm.LoadMap(mapToLoad));
	}

	public void Init() {
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e) {
		_mapAssetBundle.InitMapAssetBundleSetup(mapToLoad);
	}
}
