/*
 * Fills one row of an officer list with the officer's name, faction logo, rank icon and star rows
 * for eight stats, and wires up hover tooltips and click actions. InitOfficer must run before any
 * interaction, because it stores the officer and a province index that sets the row's mode. With
 * an index other than -1, clicking the whole row asks through a dialog whether to make the officer
 * governor of that province, and ConfirmAssign applies the answer. With -1, only the inspect
 * button is shown, and it opens the officer panel. Hover callbacks choose a tooltip by the name of
 * the hovered object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class OfficersUIScrollPanel : MonoBehaviour{
	public Button openOfficer, wholeButton;
	public Text officerName;
	public Image rank;
	public Image faction;
	public RectTransform damage, range, fireRate, moral, military, social, economy, loyalty;

	public List<Image> damageStars;
	public List<Image> rangeStars;
	public List<Image> fireRateStars;
	public List<Image> moralStars;
	public List<Image> militaryStars;
	public List<Image> socialStars;
	public List<Image> economyStars;
	public List<Image> loyaltyStars;

	/// <summary>
	/// Shown in place of the loyalty stars while the officer's loyalty is not revealed.
	/// </summary>
	public RectTransform loyaltyUnknown;

	/// <summary>
	/// Both sprites are reloaded from Resources in InitOfficer, so values set in the inspector are
	/// replaced.
	/// </summary>
	public Sprite starFull; public Sprite starEmpty;

	Officer officer;

	/// <summary>
	/// -1 puts the row in inspect mode; any other value is the province the row offers to assign
	/// the officer to.
	/// </summary>
	public int provinceToAssign;

	public void InitOfficer(Officer newOfficer, int provinceToAssign){
		this.provinceToAssign = provinceToAssign;
		starFull = Resources.Load<Sprite>("UI/StarFull");
		starEmpty = Resources.Load<Sprite>("UI/StarEmpty");
		officer = newOfficer;
		officerName.text = officer.name+" "+officer.familyName;

		MouserPointerHandler.mph.AddMouseTracker(faction.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(rank.gameObject, OnPointerEnter, OnPointerExit);
		if(provinceToAssign != -1){
			MouserPointerHandler.mph.AddMouseTracker(wholeButton.gameObject, OnPointerEnter, OnPointerExit);
			// A sitting governor still gets the hover tracker, so the tooltip can say which
			// province he governs, but gets no click listener.
			if(!officer.isGovernor){
				wholeButton.onClick.AddListener(()=>{AssignToProvince();});
				wholeButton.enabled = true;
			}
			// In assign mode the row itself is the button, so the separate inspect button is
			// hidden.
			openOfficer.gameObject.SetActive(false);
		}
		else{
			MouserPointerHandler.mph.AddMouseTracker(openOfficer.gameObject, OnPointerEnter, OnPointerExit);
			openOfficer.onClick.AddListener(()=>{OpenOfficer();});
			wholeButton.enabled = false;
			openOfficer.gameObject.SetActive(true);
		}
		MouserPointerHandler.mph.AddMouseTracker(military.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(social.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(economy.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(loyalty.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(damage.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(range.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(fireRate.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(moral.gameObject, OnPointerEnter, OnPointerExit);

		// The logo is switched back on first because only the "None" case hides it. A faction
		// string matching no case keeps whatever sprite the Image already had.
		faction.gameObject.SetActive(true);
		switch(officer.faction){
		case "Crown":
			faction.sprite = Resources.Load<Sprite>("UI/Logos/Crown");
		break;
		case "Army":
			faction.sprite = Resources.Load<Sprite>("UI/Logos/Army");
		break;
		case "Church":
			faction.sprite = Resources.Load<Sprite>("UI/Logos/Church");
		break;
		case "People":
			faction.sprite = Resources.Load<Sprite>("UI/Logos/Population");
		break;
		case "Krovan":
			faction.sprite = Resources.Load<Sprite>("UI/Logos/Krovan");
		break;
		case "None":
			faction.gameObject.SetActive(false);
		break;
		}
		// Rank values other than 0, 1 or 2 leave the current rank sprite unchanged.
		switch(officer.rank){
			case 0:
				rank.sprite = Resources.Load<Sprite>("UI/RankNovice");
			break;
			case 1:
				rank.sprite = Resources.Load<Sprite>("UI/RankSoldier");
			break;
			case 2:
				rank.sprite = Resources.Load<Sprite>("UI/RankVeteran");
			break;
		}

		int i;

		// Each star list must hold at least five Images. Stars below maxStars are shown and filled
		// up to the stat's count; the rest are hidden. Example: with maxStars 3 and damageStars 2,
		// stars 0 and 1 are full, star 2 is empty, and stars 3 and 4 are hidden.
		for(i = 0; i < 5; i++){
			if(i < officer.maxStars){
				damageStars[i].gameObject.SetActive(true);
				if(officer.damageStars > i){
					damageStars[i].sprite = starFull;
				}
				else{
					damageStars[i].sprite = starEmpty;
				}
			}
			else{
				damageStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				rangeStars[i].gameObject.SetActive(true);
				if(officer.rangeStars > i){
					rangeStars[i].sprite = starFull;
				}
				else{
					rangeStars[i].sprite = starEmpty;
				}
			}
			else{
				rangeStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				fireRateStars[i].gameObject.SetActive(true);
				if(officer.fireRateStars > i){
					fireRateStars[i].sprite = starFull;
				}
				else{
					fireRateStars[i].sprite = starEmpty;
				}
			}
			else{
				fireRateStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				moralStars[i].gameObject.SetActive(true);
				if(officer.moralStars > i){
					moralStars[i].sprite = starFull;
				}
				else{
					moralStars[i].sprite = starEmpty;
				}
			}
			else{
				moralStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				militaryStars[i].gameObject.SetActive(true);
				if(officer.militaryStars > i){
					militaryStars[i].sprite = starFull;
				}
				else{
					militaryStars[i].sprite = starEmpty;
				}
			}
			else{
				militaryStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				economyStars[i].gameObject.SetActive(true);
				if(officer.economyStars > i){
					economyStars[i].sprite = starFull;
				}
				else{
					economyStars[i].sprite = starEmpty;
				}
			}
			else{
				economyStars[i].gameObject.SetActive(false);
			}
			if(i < officer.maxStars){
				socialStars[i].gameObject.SetActive(true);
				if(officer.socialStars > i){
					socialStars[i].sprite = starFull;
				}
				else{
					socialStars[i].sprite = starEmpty;
				}
			}
			else{
				socialStars[i].gameObject.SetActive(false);
			}
			// Unrevealed loyalty hides all five loyalty stars rather than showing empty ones, and
			// the unknown marker below takes their place.
			if(officer.loyaltyRevealed){
				if(i < officer.maxStars){
					loyaltyStars[i].gameObject.SetActive(true);
					if(officer.loyaltyStars > i){
						loyaltyStars[i].sprite = starFull;
					}
					else{
						loyaltyStars[i].sprite = starEmpty;
					}
				}
				else{
					loyaltyStars[i].gameObject.SetActive(false);
				}
			}
			else{
				loyaltyStars[i].gameObject.SetActive(false);
			}
		}
		if(!officer.loyaltyRevealed){
			loyaltyUnknown.gameObject.SetActive(true);
		}
		else{
			loyaltyUnknown.gameObject.SetActive(false);
		}
	}

	public void OpenOfficer(){
		TacticalGUIManager.tgm.officerUI.OpenPanel(false, officer);
	}

	public void AssignToProvince(){
		// #A and #B are filled from the array in order, here the family name and the province
		// name. ConfirmAssign receives the player's answer.
		TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, do you want to assign officer #A as governor of the province of #B?",new string[]{officer.familyName, ProvinceAccess.pa.GetName(provinceToAssign)},ConfirmAssign);
	}

	/// <summary>
	/// Only a confirmed answer assigns the governor and clears the manager's assignGovernor flag; a
	/// refusal changes nothing.
	/// </summary>
	public void ConfirmAssign(bool confirm){
		if(confirm){
			TacticalGUIManager.tgm.provinceGUI.AssignGovernor(officer);
			TacticalGUIManager.tgm.assignGovernor = false;
		}
	}

	/// <summary>
	/// The case labels must match the GameObject names in the row prefab; the economy row is named
	/// "Management". A "+" is prefixed only to positive values, while negatives already carry their
	/// minus sign. For example, damageModifier 15 shows "+15%", -10 shows "-10%", and 0 shows "0%".
	/// </summary>
	void OnPointerEnter(GameObject o){
		string s = "";
		switch(o.name){
			case "Rank":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Rank: #A", new string[]{officer.rankTitle});
				break;
			case "Faction":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Faction: #A", new string[]{officer.faction});
				break;
			case "Damage":
				if(officer.damageModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Damage modifier: #A", new string[]{s+officer.damageModifier+"%"});
				break;
			case "Range":
				if(officer.rangeModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Range modifier: #A", new string[]{s+officer.rangeModifier+"%"});
				break;
			case "FireRate":
				if(officer.fireRateModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Fire rate modifier: #A", new string[]{s+officer.fireRateModifier+"%"});
				break;
			case "Moral":
				if(officer.moralModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Morale modifier: #A", new string[]{s+officer.moralModifier+"%"});
				break;
			case "Military":
				if(officer.militaryModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Military modifier: #A", new string[]{s+officer.militaryModifier+"%"});
				break;
			case "Social":
				if(officer.socialModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Social modifier: #A", new string[]{s+officer.socialModifier+"%"});
				break;
			case "Management":
				if(officer.economyModifier > 0){
					s = "+";
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Economy modifier: #A", new string[]{s+officer.economyModifier+"%"});
				break;
			case "Loyalty":
				// GetLoyalty runs before loyaltyRevealed is read, so hovering may change the
				// revealed state that the tooltip then reports.
				officer.GetLoyalty();
				if(officer.loyaltyRevealed){
					if(officer.loyalty > 0){
						s = "+";
					}
					TacticalGUIManager.tgm.mmttp.SetTooltip("Officer loyalty: #A", new string[]{s+officer.loyalty+"%"});
				}
				else{
					TacticalGUIManager.tgm.mmttp.SetTooltip("Officer loyalty unknown");
				}
				break;
			case "OpenOfficer":
				TacticalGUIManager.tgm.mmttp.SetTooltip("Inspect officer");
				break;
			// This is the row's root object. In inspect mode no tracker is registered for it and
			// no tooltip is set.
			case "Officer(Clone)":
				if(provinceToAssign != -1){
					if(officer.isGovernor){
						// For an existing governor, the tooltip names the province he already
						// holds (officer.province), not the province being filled.
						TacticalGUIManager.tgm.mmttp.SetTooltip("Officer #A is already governor of #B",new string[]{officer.familyName, ProvinceAccess.pa.GetName(officer.province)});
					}
					else{
						TacticalGUIManager.tgm.mmttp.SetTooltip("Assign #A as governor for #B?",new string[]{officer.familyName, ProvinceAccess.pa.GetName(provinceToAssign)});
					}
				}
				break;
		}
	}

	/// <summary>
	/// When the pointer leaves a child element it is usually back over the row, so the row's own
	/// tooltip is shown again through OnPointerEnter. In inspect mode that call sets no tooltip,
	/// leaving it hidden.
	/// </summary>
	void OnPointerExit(GameObject o){
		if(o.name == "Officer(Clone)"){
			TacticalGUIManager.tgm.mmttp.HideTooltip();
		}
		else{
			TacticalGUIManager.tgm.mmttp.HideTooltip();
			OnPointerEnter(wholeButton.gameObject);
		}
	}

	void Update(){

	}
}
