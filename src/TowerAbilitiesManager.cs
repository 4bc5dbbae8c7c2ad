/*
 * Holds the prefabs, materials and stat list that TowerAbility instances read through the static
 * _manager, and reports research levels. Setup takes two event-driven steps. RegisterToManager
 * waits for AwakenCompletedEvent before it claims the static slot. Init waits for
 * InitCompletedEvent before it loads abilitiesStats from XML.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using UnityEngine.EventSystems;

public class TowerAbilitiesManager : MonoBehaviour {
	public static TowerAbilitiesManager _manager;
	
	/// <summary>
	/// Set in InitCall, so once the event has fired, a later Init call adds no new listener.
	/// </summary>
	bool alreadyInitialized = false;
	
	public GameObject PA_Prefab;
	public Material poisonTrail;
	
	public GameObject FA_Prefab;
	public Material flameTrail;
	
	public GameObject BO_Prefab, BO_Effect_Prefab;

	public GameObject C_Prefab;
	
	public GameObject H_HarpoonThrower_Prefab, H_Harpoon_Prefab;
	public Texture2D Rope_Texture;
	
	public GameObject N_Prefab;
	
	public GameObject COS_Prefab, COS_Chimney_Prefab;
	
	public GameObject CH_Prefab;
	
	public GameObject abilityPrefab;
	
	public List<TowerAbilityStats> abilitiesStats;
	
	public void RegisterToManager() {
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}
	
	/// <summary>
	/// The first instance to get the event becomes _manager, and any other instance destroys its
	/// own GameObject.
	/// </summary>
	private void AwakeCall(AwakenCompletedEvent e) {
		if(_manager==null) {
			_manager = this;
		} else if(_manager!=this) {
			GameObject.Destroy(this.gameObject);
		}
	}
	
	public void Init() {
		if(!alreadyInitialized) {
			EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
		}
	}
	
	private void InitCall(InitCompletedEvent e) {
		alreadyInitialized = true;
		StartCoroutine(InitAbilities());
	}
   
	public IEnumerator InitAbilities() {
		abilitiesStats = XMLsManager._manager.LoadXMLTowerAbilities();
		
		yield return null;
	}
	
	/// <summary>
	/// Arcade mode, shown by a non-null ArcadeTechManager._atm, takes precedence over the regular
	/// TechnologyManager.
	/// </summary>
	public int IsResearched(TowerAbilityIDs ability) {
		if(ArcadeTechManager._atm==null) {
			return (TechnologyManager.techCtrl.CurrentTowerAbilityLevel(ability));
		} else {
			return (ArcadeTechManager._atm.CurrentTowerAbilityLevel(ability));
		}
	}
}
