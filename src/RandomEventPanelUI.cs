/*
 * Shows a modal panel describing one random event: its localized name, description and effect
 * text, an optional picture, a positive or negative icon, its duration, where it applies, and an
 * icon-and-value slot for each recognised effect. Start hides the panel, wires the close button
 * and registers the component with TacticalGUIManager.tgm as randomEventGUI so other code can
 * reach it. OpenPanel fills every widget from the given RandomEvent, then sets the shared
 * randomEventPanelOpen flag, opens the dark overlay and shows itself; ClosePanel undoes those
 * three steps. Localization keys are built from the event's name, so each name needs entries both
 * as-is and with the _DESC and _EFF suffixes.
 */
using I2.Loc;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RandomEventPanelUI : MonoBehaviour
{
	public TextMeshProUGUI eventName;
	public DarkPanelManager darkPanel;
	public Image positivityIcon;
	public Button closePanel;
	public TextMeshProUGUI effectsDescription;
	public TextMeshProUGUI eventDescription;
	public TextMeshProUGUI duration;
	/// <summary>
	/// Container of the province line; OpenPanel hides it for global events and shows it otherwise.
	/// </summary>
	public RectTransform CurrentPanel;
	public TextMeshProUGUI currentProvince;
	[Header("Effects Panel")]
	public RectTransform effectsPanel;
	public Image ef1;
	public Image ef2;
	public Image ef3;
	public Image ef4;
	public Image ef5;
	public Image ef6;
	public TextMeshProUGUI ef1_txt;
	public TextMeshProUGUI ef2_txt;
	public TextMeshProUGUI ef3_txt;
	public TextMeshProUGUI ef4_txt;
	public TextMeshProUGUI ef5_txt;
	public TextMeshProUGUI ef6_txt;
    /// <summary>
    /// Parallel slot lists: effects[i] and effectsTexts[i] are the icon and the value label of the
    /// same effect slot.
    /// </summary>
    public List<Image> effects;
    public List<TextMeshProUGUI> effectsTexts;
	public Image eventImage;

    void Start()
    {
        // Starts hidden and reset to its anchor position; OpenPanel is what makes it visible.
        gameObject.SetActive(false);
		gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
		closePanel.onClick.AddListener(delegate
		{
			ClosePanel();
		});
		// Registers this instance as the shared random event panel, so callers going through
		// TacticalGUIManager.tgm depend on Start having run.
		TacticalGUIManager.tgm.randomEventGUI = this;
    }

    public void OpenPanel(RandomEvent rev)
    {
        RandomEvent param = rev;
		eventName.text = LocalizationManager.GetTranslation(param.name, FixForRTL: true, 0, applyParameters: true);
		// Hides every effect slot first so slots filled by a previously opened event do not linger
		// when this event has fewer effects.
		foreach (Image effect in effects)
        {
            effect.gameObject.SetActive(false);
        }
		// Carga la imagen del evento.
		Sprite _img = Resources.Load<Sprite>("RandomEvents/" + param.identifier.ToString());
		if (_img != null)
		{
			eventImage.sprite = _img;
			eventImage.gameObject.SetActive(true);
		}
		else
		{
			eventImage.gameObject.SetActive(false);
		}
		// The positive field is cast to RandomEventType and used as the key into the icon
		// dictionary, so every value it takes needs an entry there.
		positivityIcon.sprite = Ico._i.randomEvents[(RandomEventType)param.positive];
		eventDescription.text = LocalizationManager.GetTranslation(param.name + "_DESC", FixForRTL: true, 0, applyParameters: true);
		effectsDescription.text = LocalizationManager.GetTranslation(param.name + "_EFF", FixForRTL: true, 0, applyParameters: true);
		// Instant events have no duration, so the duration text's whole parent row is hidden
		// instead of just the number.
		if (!param.instantEvent)
		{
			duration.transform.parent.gameObject.SetActive(true);
			duration.text = param.duration.ToString();
		}
		else
		{
			duration.transform.parent.gameObject.SetActive(false);
		}
		if (!param.global)
		{
			CurrentPanel.gameObject.SetActive(true);
			if (param.expansionMethod == 0)
			{
				// With more than one affected province the label lists the first two and a count
				// of the rest, so provincesAffected must hold at least two entries here.
				if (param.effectiveAffectedProvinces > 1)
				{
					if (param.expansionMethod == 0)
					{
						string text = "";
						for (int i = 0; i < 2; i++)
						{
							if (i == 1)
							{
								text = text + ", " + LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(param.provincesAffected[i]), FixForRTL: true, 0, applyParameters: true);
							}
							else
							{
								text += LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(param.provincesAffected[i]), FixForRTL: true, 0, applyParameters: true);
							}
						}
						// Example: with effectiveAffectedProvinces = 5 and first two provinces A
						// and B, the label reads "A, B,... (3)".
						currentProvince.text = text + ",... (" + (param.effectiveAffectedProvinces - 2) + ")";
					}
					else
					{
						currentProvince.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(param.currentProvince), FixForRTL: true, 0, applyParameters: true);
					}
				}
				else
				{
					currentProvince.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(param.currentProvince), FixForRTL: true, 0, applyParameters: true);
				}
                // When special is 0 to 6, the province text set above is replaced by a localized
                // category label; any other value keeps it.
                switch (rev.special)
                {
					case 0:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with grasslands", FixForRTL: true, 0, applyParameters: true);
						break;
                    case 1:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with stones", FixForRTL: true, 0, applyParameters: true);
                        break;
                    case 2:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with forests", FixForRTL: true, 0, applyParameters: true);
                        break;
                    case 3:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with ore deposits", FixForRTL: true, 0, applyParameters: true);
                        break;
                    case 4:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with water bodies", FixForRTL: true, 0, applyParameters: true);
                        break;
                    case 5:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with civilian settlements", FixForRTL: true, 0, applyParameters: true);
						break;
                    case 6:
						currentProvince.text = LocalizationManager.GetTranslation("All provinces with military settlements", FixForRTL: true, 0, applyParameters: true);
						break;
				}
			}
			else
			{
                // With any other expansion method the label names only the event's current
                // province.
                currentProvince.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(param.currentProvince), FixForRTL: true, 0, applyParameters: true);
            }
		}
		else
		{
			CurrentPanel.gameObject.SetActive(false);
		}
		// sign is reset for each effect below; only positive values get an explicit "+", since
		// negative numbers already carry their own "-".
		string sign = "";
		int effectCounter = 0;
        // effectCounter counts filled slots, so effects and effectsTexts must each have at least as many
        // entries as recognised effects on one event, or indexing throws. Unrecognised effect
        // names take no slot.
        foreach (EffectModifier effect in param.effects)
        {
            // Example: 10 shows as "+10%", -5 as "-5%" and 0 as "0%".
            if (effect.effectValue > 0)
            {
                sign = "+";
            }
            else
            {
                sign = "";
            }
            switch (effect.effectName)
            {
                case "food":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Food"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "authority":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Authority"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "population":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Population"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "governors_loyalty":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.variousMainMap["Loyalty"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "random_event_chance":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.variousMainMap["RandomEvent"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "happiness":
                case "happiness_permanent":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Happiness"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "gold":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.resources["Gold"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "rebellious_activity":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Rebellion"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "research_global":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.provinceStats["Research"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "luck":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.heimerStats[HeimerStats.LUCK];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "leadership":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.heimerStats[HeimerStats.LEADERSHIP];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "empathy":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.heimerStats[HeimerStats.EMPATHY];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "management":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.heimerStats[HeimerStats.MANAGEMENT];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                case "tactics":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.heimerStats[HeimerStats.TACTICS];
                    effectsTexts[effectCounter].text = sign + effect.effectValue + "%";
                    effectCounter++;
                    break;
                // Destruction is the one effect shown without a percent sign, so a value of 2
                // reads "+2".
                case "destruction":
                    effects[effectCounter].gameObject.SetActive(true);
                    effects[effectCounter].sprite = Ico._i.variousMainMap["DestroyAssets"];
                    effectsTexts[effectCounter].text = sign + effect.effectValue;
                    effectCounter++;
                    break;
            }
        }
		// The open flag is set before the overlay and panel appear; ClosePanel clears it after
		// hiding both.
		TacticalGUIManager.tgm.randomEventPanelOpen = true;
		darkPanel.Open();
		gameObject.SetActive(value: true);


    }

	/// <summary>
	/// Hooked to the close button in Start; hides the overlay and the panel and clears the shared
	/// open flag.
	/// </summary>
	public void ClosePanel()
	{
        darkPanel.Close();
        gameObject.SetActive(false);
		TacticalGUIManager.tgm.randomEventPanelOpen = false;
	}

}
