using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;

/// <summary>
/// Panel for one selected tower: shows its portrait, morale, experience bonus or penalty, modifiers
/// and kills, and edits its shooting mode and lock-on. Play is paused for as long as it is open.
/// </summary>
public class TowerSettingsPanel : MonoBehaviour
{
    #region --VARIABLES--
    /// <summary>
    /// Single instance reached by other scripts; Awake keeps the first one and removes any later
    /// copy.
    /// </summary>
    public static TowerSettingsPanel _panel;
    public DarkPanelManager darkPanel;  // manager to open dark panel
    //variables for selecting between towers
    TowerManager selectedTower;
    public TextMeshProUGUI towerName;

    //variables to changing shootingmode between towers
    public TMP_Dropdown dropdown;           //general dropdown element 
    /// <summary>
    /// These English strings are localization keys as well as the source text. Their order must
    /// match the shooting mode index stored on the tower, because the dropdown value is that index.
    /// </summary>
    List<string> originalShootingModeOptions = new List<string>()
    {
        "closest to the castle",
        "first enemy in area",
        "fastest enemy",
        "toughest enemy",
        "flying enemy first"
    };

    // Button to open Tower Info Panel
    public Button infoButton;

    // general variables
    public GameObject content;          //variables for showing and hiding content of the panel
    public TextMeshProUGUI moraleValue, doubledValue, halvedValue, killsValue;                  //show that tower's morale, how much of the tower's exp is halved or doubled, and tower's kills
    public GameObject ticker;           // ticker, marking the lock on target status
    public Button closeButton;          // close the panel (similar to back click)
    public Button lockOnTargetButton;   // swith the lock on target status

    // The Tower main Image
    public Image towerImage;

    // Modifiers elements
    public List<TowerSettingsModifier> modifiers;       //list of all modifiers available for tower; used to show that tower's stats and also to show that each modifier goes only for a certain class like water, fire, earth, player, ...
    public GameObject nonScout;     // panel section for non scout towers
    public GameObject scout;        // panel section for scout towers

    #endregion

    public bool isOpen;
    void Awake()
    {
        if (_panel == null)
        {
            _panel = this;
        }
        else
        {
            // Removes only this component, so the GameObject of a duplicate stays in the scene.
            Destroy(this);
        }
    }
    void Start()
    {
        closeButton.onClick.AddListener(() => {
            CloseSettingsPanel();
        });

        lockOnTargetButton.onClick.AddListener(() => {
            ToggleLockOnTarget();
        });

        infoButton.onClick.AddListener(() => {
            OpenInfoPanel();
        });

        // Rebuilds the dropdown text whenever the language changes, even while the panel is
        // closed.
        I2.Loc.LocalizationManager.OnLocalizeEvent += LocalizeListShootingMode;

        content.transform.position = Vector2.zero;      //Start in the beginning of the position in the screen. 
        // Hidden until OpenSettingsPanel fills it in.
        content.SetActive(false);           //Start with context hidden; while the panel background is seen.
    }
    void OnDestroy()
    {
        I2.Loc.LocalizationManager.OnLocalizeEvent -= LocalizeListShootingMode;
    }
    public void OpenSettingsPanel(TowerManager tower)            //to open panel from tower, the towermanager needs to recall openpanel
    {
        darkPanel.Open();

        selectedTower = tower;          //receive game object to be selected_tower and refer
        // Called before the dropdown value is set below; rebuilding the options clears the list,
        // so doing it afterwards would lose the shown selection.
        LocalizeListShootingMode();

        // Putting is a special condition of Magic Tower naming
        if (tower.category == "Magic")
        {
            towerName.text = I2.Loc.LocalizationManager.GetTranslation(selectedTower.towerName);
        }
        else
        {
            towerName.text = I2.Loc.LocalizationManager.GetTranslation(selectedTower.towerName + " Tower");
        }

        //assunign ammount of morale to panel
        towerImage.sprite = Ico._i.TowerPortrait(selectedTower.towerName);
        int a = selectedTower.GetMoral();
        moraleValue.text = a.ToString();

        
        if (selectedTower.category == "Scout")      // if the tower is a scout tower, change the display of modifiers calculation
        {
            doubledValue.text = "-";
            halvedValue.text = "-";
            nonScout.SetActive(false);
            scout.SetActive(true);
        }
        else
        {
            //put the value of rouds affected
            if (a >= 50)        // expereince will be doubled, morale was more than 50%
            {
                // The percentage is the distance from the 50 mark. For example, morale 80 shows
                // 30% doubled and 0% halved, and morale 35 shows 15% halved. Morale of exactly 50
                // takes this branch and shows 0% for both.
                doubledValue.text = (a - 50).ToString() + "%";
                halvedValue.text = "0%";
            }   
            else                // experience will be halved, morale was equal or lesss than 50%
            {
                halvedValue.text = (50 - a).ToString() + "%";
                doubledValue.text = "0%";
            }

            nonScout.SetActive(true);
            scout.SetActive(false);
        }

        // Must run after selectedTower is assigned, because it reads that tower's modifiers.
        UpdateModifiers();      //update all the tower modifiers

        dropdown.value = selectedTower.GetShootingMode();        //to display the settings of shooting mode that have been set before


        if (selectedTower.lockOnTarget)      //check if it is lockedon true
        {
            ticker.SetActive(true);
        }
        else
        {
            ticker.SetActive(false);    //hide it
        }

        killsValue.text = tower.kills.ToString();

        content.SetActive(true);
        // The flag is set before SystemPause; CloseSettingsPanel clears it before unpausing, so
        // keep the two calls in this order.
        SpeedManager._sm.towerSettingsPanelOpen = true; // pause the game
        SpeedManager._sm.SystemPause();
    }
    public void UpdateModifiers()           // update all the tower modifiers
    {
        //check if the item has this modifieres; display neer one of the options
        for (int i = 0; i < modifiers.Count; i++)       //reset on every update, hide everything
        {
            modifiers[i].Deactivate();
        }
        // j counts only the non-zero entries, so visible rows are packed together with no gaps.
        // Entries beyond the limit are left out.
        int j = 0;          //index of number of modifiers currently on teh pnanel
        foreach (KeyValuePair<string, Dictionary<string, float>> outer in selectedTower.modifiersExpanded)
        {
            foreach (KeyValuePair<string, float> innerver in outer.Value)
            {
                if (innerver.Value != 0 && j < 39)      //check if there is anu damage recorded for this skill
                {
                    modifiers[j].Activate(outer.Key, innerver.Key, innerver.Value);    //activate each type of modifier
                    j++;                //go to next modifier index
                }
            }
        }
    }
    public void ToggleLockOnTarget()                    //if the lock on target status was toggled
    {
        selectedTower.lockOnTarget = !selectedTower.lockOnTarget;
        if (selectedTower.lockOnTarget)      //check if it is lockedon true
        {
            ticker.SetActive(true);
        }
        else
        {
            ticker.SetActive(false);    //hide it
        }
    }
    public void CloseSettingsPanel()                        //to close panel also resume game
    {
        darkPanel.Close();

        // Later calls that use selectedTower, such as ChangeShootingMode or ToggleLockOnTarget,
        // need the panel to be opened again first.
        selectedTower = null;               //remove all values and references to the last tower
        content.SetActive(false);
        SpeedManager._sm.towerSettingsPanelOpen = false; //Unpause the game
        SpeedManager._sm.SystemUnpause();
    }

    //shooting mode dropdown logic
    public void ChangeShootingMode()                        //selecting shooting mode and setting it into tower
    {
        selectedTower.SetShootingMode(dropdown.value);
    }

    public void LocalizeListShootingMode()
    {
        List<string> translatedList = new List<string>();                                       // Local Translation
        for (int i = 0; i < originalShootingModeOptions.Count; i++)
            translatedList.Add(I2.Loc.LocalizationManager.GetTranslation(originalShootingModeOptions[i]));

        dropdown.ClearOptions();                                                                // Clear Options Dropdown

        foreach (string s in translatedList)                                                    // Add new options dropdown
        {
            TMP_Dropdown.OptionData option = new TMP_Dropdown.OptionData();
            option.text = s;
            dropdown.options.Add(option);
        }

        // Called from the localization event while no tower is selected, so the current value is
        // kept only when a tower is open.
        if (selectedTower != null)
            dropdown.value = selectedTower.shootingMode;

        // Options were added to the list directly, so the caption is not redrawn without this
        // call.
        dropdown.RefreshShownValue();
    }

    // Tower Encyclopedia Panel
    public void OpenInfoPanel()                             // open the Tower Encyclopedia and display default info, and highlight this tower from the list
    {
        // The tower name must be a key in towerStatistics, or the dictionary lookup throws.
        GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[selectedTower.towerName]);
    }
}
