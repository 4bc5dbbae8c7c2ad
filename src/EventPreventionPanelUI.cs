/*
 * Runs the report panel for a rebel event detected in a province. Init wires the hover tooltips
 * and click handlers for the three buttons and hides the panel. OpenPanel then stores the province
 * and event id, builds the description for one of three knowledge states, and shows Empathy and
 * Leadership as percentages. Either approach button records a prevention choice for that event,
 * shifts relations with the folks and the church, and closes the panel. Closing in any way removes
 * the province's detected event. Init must run before OpenPanel, and SetTooltip, ClosePanel and
 * the approaches all read the province and id stored by the last OpenPanel.
 */
using System;
using I2.Loc;
using TMPro;
using UnityEngine;

public class EventPreventionPanelUI : MonoBehaviour
{
	/// <summary>
	/// Call this once only: each call adds another set of click listeners, so the buttons would
	/// fire their actions more than once.
	/// </summary>
	public void Init()
	{
		MouserPointerHandler.mph.AddMouseTracker(approach_00_button.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(approach_01_button.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
		approach_00_button.onClick.AddListener(delegate()
		{
			this.Approach00();
		});
		approach_01_button.onClick.AddListener(delegate()
		{
			this.Approach01();
		});
		closeButton.onClick.AddListener(delegate()
		{
			this.ClosePanel();
		});
		// Centres the panel on its anchor and keeps it hidden until OpenPanel shows it.
		this.panel.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		this.panel.SetActive(false);
	}

	public void SetTooltip()
	{
		try
		{
			// Builds the localization key from the event name plus "_EFF". A missing province
			// entry or event id throws here, and the catch only logs it, so the tooltip stays as
			// it was.
			TacticalGUIManager.tgm.mmttp.SetTooltip(LocalizationManager.GetTranslation(GameDataManager._gm.GetProvince(this.province).rebelliousEvents[this.rebEvID].rebEvent.name + "_EFF", true, 0, true, false, null, null));
		}
		catch (Exception obj)
		{
			Debug.Log(obj);
		}
	}

	/// <summary>
	/// The state argument sets how much is known: 0 means only the province, 1 adds seriousness if
	/// the event is still listed, and 2 adds the event name. Any other value leaves the text empty
	/// and the seriousness widgets as the last open left them.
	/// </summary>
	public void OpenPanel(RebelliousEvent rebEv, int rebEvID, int province, int state)
	{
		AudioController.Play("SpyReport");
		// Clears any tooltip left over from the map before the overlay covers it.
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		TacticalGUIManager.tgm.evPrevUIOpen = true;
		this.darkPanel.Open();
		this.rebEv = rebEv;
		this.rebEvID = rebEvID;
		this.province = province;
		string text = "";
		switch (state)
		{
			case 0:
				// The second sentence is appended directly with no separator, so the translations
				// must carry their own spacing.
				text = LocalizationManager.GetTranslation("Rebels ready to strike in #A.", true, 0, true, false, null, null).Replace("#A", "<b>" + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province), true, 0, true, false, null, null) + "</b>") + LocalizationManager.GetTranslation("That's unfortunately all we know about it.", true, 0, true, false, null, null);
				this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Unknown", true, 0, true, false, null, null);
				this.seriousnessImage.gameObject.SetActive(false);
				break;
			case 1:
				text = LocalizationManager.GetTranslation("Rebels ready to strike in #A.", true, 0, true, false, null, null).Replace("#A", "<b>" + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province), true, 0, true, false, null, null) + "</b>");
				// Guards the lookup that state 2 skips. If the event is no longer listed, only a
				// full stop is appended and the seriousness widgets keep their previous values.
				if (GameDataManager._gm.GetProvince(province).rebelliousEvents.ContainsKey(rebEvID))
				{
					int seriousness = GameDataManager._gm.GetProvince(province).rebelliousEvents[rebEvID].rebEvent.seriousness;
					// Seriousness 0 to 3 maps to Low, Average, High and Extreme, and to the sprite
					// at the same index. Levels 2 and 3 share one sentence, and any other value
					// changes neither the label nor the image.
					if (seriousness == 0)
					{
						text += LocalizationManager.GetTranslation("Luckily it doesn't look like it's gonna be too serious.", true, 0, true, false, null, null);
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Low", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[0].Value;
						this.seriousnessImage.gameObject.SetActive(true);
					}
					else if (seriousness == 1)
					{
						text += LocalizationManager.GetTranslation("Don't underestimate it.", true, 0, true, false, null, null);
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Average", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[1].Value;
						this.seriousnessImage.gameObject.SetActive(true);
					}
					else if (seriousness == 2)
					{
						text += LocalizationManager.GetTranslation("From the few clues we have, this is gonna hurt us badly.", true, 0, true, false, null, null);
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("High", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[2].Value;
						this.seriousnessImage.gameObject.SetActive(true);
					}
					else if (seriousness == 3)
					{
						text += LocalizationManager.GetTranslation("From the few clues we have, this is gonna hurt us badly.", true, 0, true, false, null, null);
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Extreme", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[3].Value;
						this.seriousnessImage.gameObject.SetActive(true);
					}
				}
				else
				{
					text += ".";
				}
				break;
			case 2:
				// Indexes the dictionary directly, so this state requires the event to exist. The
				// event name is wrapped in a TextMesh Pro link tag with id "event".
				text = LocalizationManager.GetTranslation("#A will happen in #B during next turn. What shall we do about it?", true, 0, true, false, null, null).Replace("#A", "<b><link=\"event\">" + LocalizationManager.GetTranslation(GameDataManager._gm.GetProvince(province).rebelliousEvents[rebEvID].rebEvent.name, true, 0, true, false, null, null) + "</link></b>").Replace("#B", "<b>" + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(province), true, 0, true, false, null, null) + "</b>");
				switch (GameDataManager._gm.GetProvince(province).rebelliousEvents[rebEvID].rebEvent.seriousness)
				{
					case 0:
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Low", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[0].Value;
						this.seriousnessImage.gameObject.SetActive(true);
						break;
					case 1:
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Average", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[1].Value;
						this.seriousnessImage.gameObject.SetActive(true);
						break;
					case 2:
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("High", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[2].Value;
						this.seriousnessImage.gameObject.SetActive(true);
						break;
					case 3:
						this.seriousnessDescriptor.text = LocalizationManager.GetTranslation("Extreme", true, 0, true, false, null, null);
						this.seriousnessImage.sprite = Ico._i.eventsSeriousness[3].Value;
						this.seriousnessImage.gameObject.SetActive(true);
						break;
				}
				break;
		}
		this.description.text = text;
		// Both chances are raw stat values, so an empathy of 40 shows "Empathy: 40%".
		this.approach00_chance = MainCharacterManager._mcm.GetEmpathy();
		this.approach01_chance = MainCharacterManager._mcm.GetLeadership();
		this.approach_00_chance.text = LocalizationManager.GetTranslation("Empathy: #A%", true, 0, true, false, null, null).Replace("#A", this.approach00_chance.ToString());
		this.approach_01_chance.text = LocalizationManager.GetTranslation("Leadership: #A%", true, 0, true, false, null, null).Replace("#A", this.approach01_chance.ToString());
		this.panel.SetActive(true);
	}

	/// <summary>
	/// Clears the flag set by OpenPanel and drops the province's detected event, so dismissing the
	/// report also discards it.
	/// </summary>
	public void ClosePanel()
	{
		TacticalGUIManager.tgm.evPrevUIOpen = false;
		GameDataManager._gm.RemoveDetectedEvent(this.province);
		this.darkPanel.Close();
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		this.panel.SetActive(false);
	}

	/// <summary>
	/// Empathy approach: stores the pair ("empathy", rebEvID) as the province's prevention, then
	/// moves relations by +3 with the folks and -6 with the church.
	/// </summary>
	private void Approach00()
	{
		GameDataManager._gm.AddEventPrevention(this.province, new KeyValuePairStringInt("empathy", this.rebEvID));
		GameDataManager._gm.RemoveDetectedEvent(this.province);
		this.ClosePanel();
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		MainCharacterManager._mcm.ModifyRelationsFolks(3);
		MainCharacterManager._mcm.ModifyRelationsChurch(-6);
	}

	/// <summary>
	/// Leadership approach mirrors the empathy one: it stores ("leadership", rebEvID) and moves
	/// relations by -6 with the folks and +3 with the church.
	/// </summary>
	private void Approach01()
	{
		GameDataManager._gm.AddEventPrevention(this.province, new KeyValuePairStringInt("leadership", this.rebEvID));
		GameDataManager._gm.RemoveDetectedEvent(this.province);
		this.ClosePanel();
		TacticalGUIManager.tgm.mmttp.HideTooltip();
		MainCharacterManager._mcm.ModifyRelationsFolks(-6);
		MainCharacterManager._mcm.ModifyRelationsChurch(3);
	}

	public void OnPointerEnter(GameObject hovered)
	{
		// Chooses the tooltip by GameObject name, so the button objects must be named exactly
		// FirstButton, SecondButton and CloseButton. Any other name sets nothing, and these texts
		// are not passed through localization.
		string name = hovered.name;
		if (!(name == "FirstButton"))
		{
			if (!(name == "SecondButton"))
			{
				if (!(name == "CloseButton"))
				{
					return;
				}
				TacticalGUIManager.tgm.mmttp.SetTooltip("Don't try to prevent this and close the report");
			}
			else
			{
				TacticalGUIManager.tgm.mmttp.SetTooltip("Try to prevent this using Leadership");
			}
		}
		else
		{
			TacticalGUIManager.tgm.mmttp.SetTooltip("Try to prevent this using Empathy");
		}
	}

	public void OnPointerExit(GameObject hovered)
	{
		TacticalGUIManager.tgm.mmttp.HideTooltip();
	}

	/// <summary>
	/// Full-screen overlay opened with the panel and closed with it.
	/// </summary>
	public DarkPanelManager darkPanel;

	public GameObject panel;

	public TextMeshProUGUI description;

	public TextMeshProUGUI approach_00_chance;

	public TextMeshProUGUI approach_01_chance;

	public UnityEngine.UI.Button closeButton;

	public UnityEngine.UI.Button approach_00_button;

	public UnityEngine.UI.Button approach_01_button;

	public TextMeshProUGUI modifier_0_00;

	public TextMeshProUGUI modifier_0_01;

	public TextMeshProUGUI modifier_1_00;

	public TextMeshProUGUI modifier_1_01;

	public UnityEngine.UI.Image seriousnessImage;

	public TextMeshProUGUI seriousnessDescriptor;

	/// <summary>
	/// Copied from the character's Empathy when the panel opens.
	/// </summary>
	private int approach00_chance;

	private int approach01_chance;

	private RebelliousEvent rebEv;

	/// <summary>
	/// Province index used by SetTooltip, ClosePanel and both approaches to address the event and
	/// the prevention.
	/// </summary>
	private int province;

	/// <summary>
	/// Key into the province's rebelliousEvents dictionary, and the value stored with the chosen
	/// approach.
	/// </summary>
	private int rebEvID;
}
