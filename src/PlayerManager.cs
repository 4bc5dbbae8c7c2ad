/*
 * Hooks one-shot EventManager listeners: on the awaken event the first instance takes the static
 * slot and any other instance destroys its GameObject; on the init event the tutorial flag may be
 * set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// 用来初始化player的class
/// </summary>
public class PlayerManager : MonoBehaviour {
	public static PlayerManager playerControl;
	public void RegisterToManager(){
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}
	void AwakeCall(AwakenCompletedEvent e){
		if(playerControl == null){
			playerControl = this;
		}
		else if(playerControl != this){//there shouldn't be two instance existing.
			Destroy(gameObject);
		}
	}
	public void Init(){
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}
	void InitCall(InitCompletedEvent e){
		// The flag is set only when a campaign object exists and is inactive; a null campaign
		// skips it.
		if(CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive()){
			GameDataManager._gm.IsFirstTutorial(true);
		}
	}
}
