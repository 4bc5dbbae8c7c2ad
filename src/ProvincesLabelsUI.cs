/*
 * Keeps the map's per-province labels, flag markers, names and rebellion markers in step with game
 * state for provinces 0 to 25. Setup runs through one-shot event listeners: the awaken event makes
 * the first instance the shared _manager and destroys any later one, and the dependencies event
 * initialises every label, hides all rebellion markers, checks settings and then runs
 * RefreshLabels. The four lists are indexed by province number, so they must line up and each hold
 * at least 26 entries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProvincesLabelsUI : MonoBehaviour{
	
	public static ProvincesLabelsUI _manager;
	
	public Animator labelsAnimator;
	
	public List<ProvinceLabelUI> provinceLabels;
	public List<GameObject> provinceNames;
	public List<GameObject> provinceMarkers;
	public List<GameObject> rebelliousEventsMarkers;

	public void RegisterToManager(){
		
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>((AwakeCall));
		
    }
	
	 void AwakeCall (AwakenCompletedEvent e)
    {
		
		if (_manager == null)
        {
            //if not, set instance to this
            _manager = this;
        }

        if (_manager != this){
            Destroy(gameObject);
		}
	}
	
	public void Init(){

		
		
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>((InitCall));
		
	}
	
	void InitCall (InitCompletedEvent e)
    {
		
	}

	public void InitDependencies(){

		EventManager.Instance.AddListenerOnce<InitDependenciesEvent>((InitDependencies));
	}
	
	/// <summary>
	/// Order matters here: every label is initialised before RefreshLabels starts writing to it.
	/// </summary>
	void InitDependencies(InitDependenciesEvent e)
    {
		
		InitUI();
		TacticalGUIManager.tgm.CheckForSettings();
		StartCoroutine(RefreshLabels());
	}
	
	public void InitUI(){
		
		foreach (ProvinceLabelUI p in provinceLabels){
			
			p.InitLabel();
			
		}
		
		foreach (GameObject marker in rebelliousEventsMarkers){
			
			marker.SetActive(false);
			
		}

	}
	
	public void Show(){
		
		labelsAnimator.gameObject.SetActive(true);
		labelsAnimator.SetBool("fadeAway", false);
		
	}
	
	public void Hide(){
		
		labelsAnimator.SetBool("fadeAway", true);
		
	}
	
	/// <summary>
	/// All of the work runs before the single yield, so the whole refresh finishes in the same
	/// frame that StartCoroutine is called.
	/// </summary>
	public IEnumerator RefreshLabels(){
		
		for (int a = 0; a <= 25; a++){
			
			
			// A province is hidden when the player neither owns nor borders it, or when it is
			// locked. The lock check is ProvinceUnlocked during an active campaign and
			// IsProvinceAvailable otherwise, so an owned province that is not unlocked in an
			// active campaign is still hidden.
			if ((!ProvinceAccess.pa.BelongsToPlayer(a) && !ProvinceAccess.pa.ProvinceHasPlayerNeighbor(a)) || (CampaignManager.campaign.IsCampaignActive() ? !CampaignManager.campaign.ProvinceUnlocked(a) : !CampaignManager.campaign.IsProvinceAvailable(a) )){
			
				provinceLabels[a].ToggleLabel(false);
				provinceLabels[a].ToggleEvent(false);
				rebelliousEventsMarkers[a].SetActive(false);
				provinceMarkers[a].SetActive(false);
				provinceNames[a].SetActive(false);
			
			}
			
			else {
				
				// The owner's flag shows only if the province has been scouted, or if the player
				// owns it and it is unlocked. A visible but unscouted neighbour keeps its flag
				// hidden.
				if (GameDataManager._gm.GetProvince(a).scoutedStatus > 0 || (ProvinceAccess.pa.BelongsToPlayer(a) && (CampaignManager.campaign.IsCampaignActive() ? CampaignManager.campaign.ProvinceUnlocked(a) : CampaignManager.campaign.IsProvinceAvailable(a)))){
					
					provinceMarkers[a].GetComponent<SpriteRenderer>().sprite = Ico._i.FactionFlag(ProvinceAccess.pa.GetOwner(a));
					provinceMarkers[a].SetActive(true);
				
				}
				
				else{
			
					provinceMarkers[a].SetActive(false);
				
				}
				
				provinceLabels[a].ToggleLabel(true);
				provinceNames[a].SetActive(true);
			

		
				provinceLabels[a].UpdateLogo(ProvinceAccess.pa.GetOwner(a), GameDataManager._gm.GetProvince(a).scoutedStatus>0);
				
				provinceLabels[a].UpdateScoutedStatus(GameDataManager._gm.GetProvince(a).scoutedStatus);
				
				
				
				// Only a player-owned province with active events counts as quelling, and that one
				// flag drives the event toggle, the name blinking and the rebellion marker
				// together.
				bool isQuelling = ProvinceAccess.pa.BelongsToPlayer(a) && GameDataManager._gm.GetProvince(a).activeEvents > 0;
				
				provinceLabels[a].ToggleEvent(isQuelling);
				
				provinceNames[a].GetComponent<Animator>().SetBool("blinking", isQuelling);
				
				rebelliousEventsMarkers[a].SetActive(isQuelling);
				
				if (ProvinceAccess.pa.BelongsToPlayer(a)) {
					
					
					provinceLabels[a].UpdateSettlementType(ProvinceAccess.pa.GetSettlementType(a));
					
					provinceLabels[a].BlinkSettlement(ProvinceAccess.pa.CanUpgradeSettlement(a));
					
					// The upgrade arrows are looked up by province name rather than by index, so
					// GetName must return a key of that dictionary.
					TacticalMapManager.tmm.provinceScrollSettlementsUpgradeArrows[ProvinceAccess.pa.GetName(a)].SetBool("active", ProvinceAccess.pa.CanUpgradeSettlement(a));
				}
				
				
				
				
				else if (!GameDataManager._gm.GetProvince(a).scoutingResults.settlementScouted){
					
					provinceLabels[a].settlementIcon.gameObject.SetActive(false);
					
				}
				
				else {
					provinceLabels[a].settlementIcon.gameObject.SetActive(true);
					provinceLabels[a].UpdateSettlementType(ProvinceAccess.pa.GetSettlementType(a));
				}
				
				
			}
			
			
		}
		
		
		
		
		yield return null;
		
	}
	
}
