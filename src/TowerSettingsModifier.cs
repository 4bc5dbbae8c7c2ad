/*
 * Fills one stat-modifier row in the UI. Activate looks up the stat's icon in Ico._i.battleStats
 * by a text key, shows the bonus or malus marker by the value's sign, writes a localized name and
 * a formatted value, and then shows the row. Deactivate hides it.
 */
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

public class TowerSettingsModifier : MonoBehaviour {
	public TextMeshProUGUI modifierName;
	public TextMeshProUGUI modifierValue;
	public GameObject bonus;
	public GameObject malus;
	public Image statIcon;

	public bool isActive;

	private void Start() {
		
	}

	public void Activate(string stat, string name, float value)
	{
		// A stat key not listed here leaves whatever icon the row showed before.
		switch(stat)
		{
			case "damage":
				statIcon.sprite = Ico._i.battleStats[BattleStats.DAMAGE];
				break;
			case "fireRate":
				statIcon.sprite = Ico._i.battleStats[BattleStats.FIRERATE];
				break;
			case "range":
				statIcon.sprite = Ico._i.battleStats[BattleStats.RANGE];
				break;
			case "morale":
				statIcon.sprite = Ico._i.battleStats[BattleStats.MORALE];
				break;
			case "health":
				statIcon.sprite = Ico._i.battleStats[BattleStats.HEALTH];
				break;
			case "armor":
				statIcon.sprite = Ico._i.battleStats[BattleStats.ARMOR];
				break;
		}

		string symbol = "";
		// Zero counts as a malus, and only positive values get an explicit plus.
		if(value > 0f)
		{
			bonus.SetActive(true);
			malus.SetActive(false);

			symbol = "+";
		}
		else
		{
			malus.SetActive(true);
			bonus.SetActive(false);

			symbol = "";
		}
			
		modifierName.text = LocalizationManager.GetTranslation(name);

		// Non-armor values are fractions shown as percentages, so 0.25 becomes "+25%", while armor
		// is a flat amount, so 3 becomes "+3".
		if (stat != "armor")
			modifierValue.text = symbol + (value * 100).ToString("#") + "%";
		else
			modifierValue.text = symbol + value.ToString("#");

		gameObject.SetActive(true);
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}
}
