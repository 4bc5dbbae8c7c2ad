/*
 * Lets the player pick one of three ways to quell rebels in a province and reports the result.
 * Init wires the buttons once and hides the panel. OpenPanel stores the province, enables
 * approaches according to its rebellious activity, fills in the empathy and leadership percentages
 * and shows a cooldown overlay if the province was already quelled. Each approach button opens a
 * confirmation dialog whose callback calls the matching TacticalMapManager quell method and then
 * shows the cooldown overlay; the soft and intermediate callbacks also open the consequences panel
 * and reopen the province panel.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class QuellRebellionPanelUI : MonoBehaviour {

	public DarkPanelManager darkPanel;
	public GameObject panel;
	
	public TextMeshProUGUI approach_00_chance;
	public TextMeshProUGUI approach_01_chance;

	public Button closeButton;
	public Button approach_00_button;
	public Button approach_01_button;
	public Button approach_02_button;
	
	public TextMeshProUGUI modifier_0_00;
	public TextMeshProUGUI modifier_0_01;
	public TextMeshProUGUI modifier_0_02;
	public TextMeshProUGUI modifier_0_03;
	public TextMeshProUGUI modifier_0_04;
	public TextMeshProUGUI modifier_0_05;
	
	public TextMeshProUGUI modifier_1_00;
	public TextMeshProUGUI modifier_1_01;
	public TextMeshProUGUI modifier_1_02;
	public TextMeshProUGUI modifier_1_03;
	public TextMeshProUGUI modifier_1_04;
	
	public TextMeshProUGUI modifier_2_00;
	public TextMeshProUGUI modifier_2_01;
	public TextMeshProUGUI modifier_2_02;
	public TextMeshProUGUI modifier_2_03;
	public TextMeshProUGUI modifier_2_04;
	public TextMeshProUGUI modifier_2_05;
	public TextMeshProUGUI modifier_2_06;
	
	/// <summary>
	/// These hold the empathy and leadership values read when the panel opens, which are shown as
	/// the two approaches' percentages.
	/// </summary>
	int approach00_chance;
	int approach01_chance;
	
	int rebelliousActivityProvince;
	/// <summary>
	/// The province index is saved by OpenPanel and used by every confirm callback, so OpenPanel
	/// must run before any approach is chosen.
	/// </summary>
	int province;

	public GameObject blockedTransform;

	public TextMeshProUGUI turnsLeft;

	public TextMeshProUGUI daysLeftText;

	public Image goldImage;

	public QuellRebellionConsequencePanelUI consequencesPanel;

	public void Init(){
		
		MouserPointerHandler.mph.AddMouseTracker(approach_00_button.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(approach_01_button.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(approach_02_button.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
		
		approach_00_button.onClick.AddListener(() => {Approach00();});
		approach_01_button.onClick.AddListener(() => {Approach01();});
		approach_02_button.onClick.AddListener(() => {Approach02();});
		
		closeButton.onClick.AddListener(() => {ClosePanel();});
		
		// The panel starts centred and hidden; only OpenPanel makes it visible.
		panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		panel.SetActive(false);
		
	}
	
	public void OpenPanel(int province){
		
		AudioController.Play("SpyReport");
		
		TacticalGUIManager.tgm.quellRebellionPanelOpen = true;
		
		darkPanel.Open();
		
		this.province = province;

		rebelliousActivityProvince = ProvinceAccess.pa.GetRebelliousActivity(province);
		
		// This class never makes approach 01 non-interactable, so it stays available at every
		// activity level.
		approach_01_button.enabled = true;
		
		// Activity bands: up to 50 allows only the soft approach, and only with at least 200 gold,
		// with the gold icon turned red otherwise. 75 or more allows only the punitive raid, and
		// 51 to 74 leaves both off. goldImage is recoloured only in the first band and keeps its
		// last colour in the others.
		if (rebelliousActivityProvince <= 50){

			if (GameDataManager._gm.Gold() >= 200){
				
				approach_00_button.interactable = true;
				
				goldImage.color = Color.white;
			}
			
			else{
				
				approach_00_button.interactable = false;
				
				goldImage.color = Color.red;
				
			}
			
			approach_02_button.interactable = false;
			
		}
		
		else if (rebelliousActivityProvince >= 75){
			
			approach_00_button.interactable = false;
			
			approach_02_button.interactable = true;
			
			
		}
		
		else{
			
			approach_00_button.interactable = false;
			
			approach_02_button.interactable = false;
			
			
		}
		
		
		
		approach00_chance = MainCharacterManager._mcm.GetEmpathy();
		approach01_chance = MainCharacterManager._mcm.GetLeadership();
		
		
		
		// The template's #A is replaced by the raw number, so an empathy of 40 gives "Empathy:
		// 40%" in the key's language.
		approach_00_chance.text = LocalizationManager.GetTranslation("Empathy: #A%").Replace("#A", approach00_chance.ToString());
		
		approach_01_chance.text = LocalizationManager.GetTranslation("Leadership: #A%").Replace("#A", approach01_chance.ToString());

		if (ProvinceAccess.pa.WasQuelled(province)){
			
			blockedTransform.SetActive(true);
			
			// Days are the remaining turns halved and rounded up; for example, 3 turns shows as 2
			// days and 3 turns.
			daysLeftText.text = LocalizationManager.GetTranslation("Sir, we can't try to quell the rebels again before the next #A days(#B turns ) have passed, Sir!").Replace("#A", Mathf.CeilToInt((ProvinceAccess.pa.TurnsToQuell(province)/2f)).ToString()).Replace("#B", ProvinceAccess.pa.TurnsToQuell(province).ToString());
			
			turnsLeft.text = ProvinceAccess.pa.TurnsToQuell(province).ToString();
			
		}
		
		else{
			blockedTransform.SetActive(false);
		}
		
		panel.SetActive(true);
		
	}
	
	public void ClosePanel(){
		
		TacticalGUIManager.tgm.quellRebellionPanelOpen = false;
		
		darkPanel.Close();
		
		panel.SetActive(false);
		
	}
	
	void Approach00(){
		
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are we gonna try a soft approach? There might be negative consequences if we fail, but none too serious...We won't be able to try again for another 4 days, Sir.", ConfirmApproach00);
	}
	
	/// <summary>
	/// A false answer from the dialog does nothing. The cooldown text is read after the quell call,
	/// so it reflects the state that call leaves behind, and the province panel is reopened to
	/// redraw it.
	/// </summary>
	void ConfirmApproach00(bool val){
		
		if (val){
			
			if (TacticalMapManager.tmm.QuellProvinceRebellionSoft(province)){
				
				consequencesPanel.OpenSuccess(true);
				
			}
			
			else{
				
				consequencesPanel.OpenFailure(true);
				
			}
			
			TacticalGUIManager.tgm.provinceGUI.OpenPanel(province);
			
			blockedTransform.SetActive(true);
			
			daysLeftText.text = LocalizationManager.GetTranslation("Sir, we can't try to quell the rebels again before the next #A days(#B turns ) have passed, Sir!").Replace("#A", Mathf.CeilToInt((ProvinceAccess.pa.TurnsToQuell(province)/2f)).ToString()).Replace("#B", ProvinceAccess.pa.TurnsToQuell(province).ToString());
			
			turnsLeft.text = ProvinceAccess.pa.TurnsToQuell(province).ToString();
			
		}
		
	}
	
	void Approach01(){
		
		
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are we gonna try a hard approach? There might be negative consequences if we fail...Moreover, we won't be able to try again for another 4 days, Sir.", ConfirmApproach01);
	}
	
	void ConfirmApproach01(bool val){
		
		if (val){

			if (TacticalMapManager.tmm.QuellProvinceRebellionIntermediate(province)){
				
				consequencesPanel.OpenSuccess(false);
				
			}
			
			else{
				
				consequencesPanel.OpenFailure(false);
				
			}
			
			TacticalGUIManager.tgm.provinceGUI.OpenPanel(province);
			
			blockedTransform.SetActive(true);
			
			daysLeftText.text = LocalizationManager.GetTranslation("Sir, we can't try to quell the rebels again before the next #A days(#B turns ) have passed, Sir!").Replace("#A", Mathf.CeilToInt((ProvinceAccess.pa.TurnsToQuell(province)/2f)).ToString()).Replace("#B", ProvinceAccess.pa.TurnsToQuell(province).ToString());
			
			turnsLeft.text = ProvinceAccess.pa.TurnsToQuell(province).ToString();
		}
		
	}
	
	void Approach02(){
		
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are we gonna launch a punitive raid? There will be negative consequences shall we fail. Serious ones...Moreover, we won't be able to try again for another 4 days, Sir.", ConfirmApproach02);
		
	}
	
	/// <summary>
	/// The raid's result is not used here, so no consequences panel opens and the province panel is
	/// not reopened.
	/// </summary>
	void ConfirmApproach02(bool val){
		
		if (val){

			
			TacticalMapManager.tmm.QuellProvinceRebellionHard(province);

			blockedTransform.SetActive(true);
			
			daysLeftText.text = LocalizationManager.GetTranslation("Sir, we can't try to quell the rebels again before the next #A days(#B turns ) have passed, Sir!").Replace("#A", Mathf.CeilToInt((ProvinceAccess.pa.TurnsToQuell(province)/2f)).ToString()).Replace("#B", ProvinceAccess.pa.TurnsToQuell(province).ToString());
			
			turnsLeft.text = ProvinceAccess.pa.TurnsToQuell(province).ToString();
			
		}
	}
	
	/// <summary>
	/// Both handlers are registered as hover callbacks in Init but have no effect.
	/// </summary>
	public void OnPointerEnter(GameObject hovered){
		//do nothing
	}
	
	public void OnPointerExit(GameObject hovered){


		
	}
	
}
