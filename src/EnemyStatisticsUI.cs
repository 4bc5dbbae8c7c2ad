using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Panel showing one enemy's stats, portrait, description and abilities; while open it marks the
/// enemy info panel as open and pauses play through the speed manager.
/// </summary>
public class EnemyStatisticsUI : MonoBehaviour
{
	public TextMeshProUGUI unitName;    //Unit Name
	public TextMeshProUGUI damage;      //Damage Value
	public TextMeshProUGUI health;      //Health Value
	public TextMeshProUGUI armor;       //Armor Value
	public TextMeshProUGUI speed;       //Speed Value
	public TextMeshProUGUI range;       //Range Value
	public TextMeshProUGUI expValue;    //Experience Value
	public TextMeshProUGUI goldValue;   //Gold Value
	public TextMeshProUGUI description; //Description
	public TextMeshProUGUI abilities;   //Abilities

	public Button closePanel;

	public Image enemyPortrait;  //Portrait

	//Basic info
	public Image pathType;   //Path type of the enemy
	public Image damageType; //Damage type of the enemy
	public Image attackType; //Attack type of the enemy

	public Animator panelAnimator;

	public DarkPanelManager darkPanel;

	private UnitStats thisEnemy;

	public bool open;

	void Start()
	{
		//Tooltips for the panel information
		MouserPointerHandler.mph.AddMouseTracker(damage.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		// Tooltips are keyed on the parent object's name, so each value's parent must be named to
		// match a case in OnPointerEnter ("Damage", "Range", "Health" and so on).
		MouserPointerHandler.mph.AddMouseTracker(range.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(health.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(armor.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(speed.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(expValue.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
		MouserPointerHandler.mph.AddMouseTracker(goldValue.transform.parent.gameObject, OnPointerEnter, OnPointerExit);

		MouserPointerHandler.mph.AddMouseTracker(closePanel.gameObject, OnPointerEnter, OnPointerExit);

		closePanel.onClick.AddListener(() => 
		{
			ClosePanel();
		});
	}

	private void OnPointerEnter(GameObject hovered) 
	{
		// Matching is by GameObject name; renaming an object in the scene silently drops its
		// tooltip into the default case.
		switch(hovered.name) 
		{
			case "Damage":
				GUIManager.GUIMain.ttp.SetTooltip("Damage");
				break;

			case "Range":
				if(GUIManager.GUIMain.tooltipsEnabled) 
				{
					// A range of 0 marks a unit with no ranged attack, and the same test decides
					// whether the range text shows "-".
					if(thisEnemy.range != 0) 
					{
						GUIManager.GUIMain.ttp.SetTooltip("Range");
					}
					else 
					{
						GUIManager.GUIMain.ttp.SetTooltip("The unit has no ranged attacks");
					}
				}
				
				break;

			case "Health":
				GUIManager.GUIMain.ttp.SetTooltip("Health");
				break;

			case "Armor":
				GUIManager.GUIMain.ttp.SetTooltip("Armor");
				break;

			case "Speed":
				GUIManager.GUIMain.ttp.SetTooltip("Speed");
				break;

			case "Experience":
				GUIManager.GUIMain.ttp.SetTooltip("Experience value");
				break;

			case "Gold":
				GUIManager.GUIMain.ttp.SetTooltip("Gold value");
				break;

			case "CloseButton": 
				GUIManager.GUIMain.ttp.SetTooltip("Close panel");
				break;

			default:
				break;
		}
	}

	private void OnPointerExit(GameObject hovered) 
	{
		// Hides the tooltip on any exit, whatever object was left.
		GUIManager.GUIMain.ttp.HideTooltip();
	}

	//Open the panel passing the enemy that is being shown
	public void OpenPanel(string enemy) 
	{
		open = true;

		darkPanel.Open();

		//Load the enemy's statistics
		thisEnemy = EnemiesManager._enemiesManager.unitsStatistics[enemy];
		//Overpowered tanks uses a different set of statistics
		if(enemy == "Steam Carriage") 
		{
			// Campaign state only applies when a campaign manager exists; without one the tank
			// uses its normal stats.
			if(CampaignManager.campaign != null)
			{
				//In the campaign is overpowered
				if(CampaignManager.campaign.IsCampaignActive()) 
				{
					if(!CampaignManager.campaign.IsTankSabotaged()) 
					{
						//Overpower the stats of the tank as long as we have not sabotaged its engine
						thisEnemy = EnemiesManager._enemiesManager.OverpoweredTank(Difficulty.diff.chosenDifficulty, EnemiesManager._enemiesManager.unitsStatistics[enemy]);
						// The overpowered stats carry their own name, so the title is taken from
						// the returned stats, not from the key passed in.
						unitName.text = I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name);
					}
					//The tank has been sabotaged, it is back to normal
					else 
					{
						thisEnemy = EnemiesManager._enemiesManager.unitsStatistics[enemy];
						// A sabotaged tank keeps the base stats but shows its own translated
						// title.
						unitName.text = unitName.text = I2.Loc.LocalizationManager.GetTranslation("Sabotaged Steam Carriage");
					}
				}
				else 
				{
					thisEnemy = EnemiesManager._enemiesManager.unitsStatistics[enemy];
					unitName.text = I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name);
				}
			}
			else 
			{
				//In Arcade, it is back to normal
				thisEnemy = EnemiesManager._enemiesManager.unitsStatistics[enemy];
				unitName.text = I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name);
			}
		}
		else 
		{
			unitName.text = I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name);
		}
		
		//Set the portrait of the enemy
		enemyPortrait.sprite = EnemiesManager._enemiesManager.enemiesSprites[enemy];

		//Display the stats of the target enemy
		damage.text = Mathf.CeilToInt(thisEnemy.damage * Difficulty.diff.mods.enemiesDamage).ToString();
		// Damage and health are scaled by difficulty and rounded up, e.g. 10 health at a 1.25
		// modifier gives 12.5, shown as 13.
		health.text = Mathf.CeilToInt(thisEnemy.health * Difficulty.diff.mods.enemiesHealth).ToString();
		armor.text = thisEnemy.armor.ToString();
		// Speed is raised by the battle modifier as a fraction, e.g. 2 at +0.5 shows "3". The
		// "#.#" format prints at most one decimal and drops a leading zero, so 0.5 shows ".5".
		speed.text = (thisEnemy.speed * (1 + BattleModifiersManager._bmm.enemiesSpeedModifier)).ToString("#.#");
		if(thisEnemy.range != 0) 
		{
			// Range is shown as 13 times the stored value times the difficulty modifier, e.g. 2 at
			// modifier 1 shows "26".
			range.text = (13 * thisEnemy.range * Difficulty.diff.mods.enemiesRange).ToString("#.#");
		}
		else 
		{
			range.text = "-";
		}
		expValue.text = thisEnemy.expValue.ToString();
		goldValue.text = thisEnemy.goldValue.ToString();
		//Set description text for the Enemy
		description.text = I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name + "_DESC");

		//Set abilities
		abilities.text = "";
		// Ability text comes from keys "<name>_0", "<name>_1" and so on, one per entry in
		// specialAbilities, so each ability needs a translation under its index.
		for(int i = 0; i < thisEnemy.specialAbilities.Count; i++) 
		{
			abilities.text += " • " + I2.Loc.LocalizationManager.GetTranslation(thisEnemy.name + "_" + i) + "\n";
		}

		panelAnimator.SetBool("open", true);

		// The flag is set before pausing so the speed manager knows why play stopped.
		SpeedManager._sm.enemyInfoPanelOpen = true;
		SpeedManager._sm.SystemPause();
	}

	//We close the panel
	public void ClosePanel() 
	{
		// Mirrors OpenPanel: clears the flag, unpauses, hides the panel and the dark overlay, and
		// drops any tooltip still on screen.
		open = false;

		SpeedManager._sm.enemyInfoPanelOpen = false;
		SpeedManager._sm.SystemUnpause();

		panelAnimator.SetBool("open", false);

		darkPanel.Close();
		GUIManager.GUIMain.ttp.HideTooltip();
	}
}
