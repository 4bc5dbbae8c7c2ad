/*
 * Builds and shows the scouting report panel from ScoutingManager's detected units and paths.
 * Awake keeps one instance in _srUI, and Start registers hover tooltips and button actions, then
 * hides the panel. BuildUpTables clears every row, fills one report element per detected unit type
 * and shows a count row per path type, while ShowUnit fills the stats block from EnemiesManager's
 * statistics. Opening the panel pauses the game through SpeedManager and closing it unpauses.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;
using UnityEngine.Events;

public class ScoutingReportUI : MonoBehaviour
{
    public static ScoutingReportUI _srUI;

    public EnemyStatisticsUI enemyStatsUIManager;
    public DarkPanelManager darkPanel;
    public GameObject reportPanel;
    public TextMeshProUGUI reportTitle;
    public RectTransform scrollPanel;

    /// <summary>
    /// Rows filled in order by BuildUpTables; there must be at least as many as detected unit
    /// types, or indexing past the end throws.
    /// </summary>
    public List<ReportElement> enemiesScouted;

    //Scout report paths values
    public GameObject groundPaths;
    public TextMeshProUGUI groundPathsNumber;
    public GameObject sapperPaths;
    public TextMeshProUGUI sapperPathsNumber;
    public GameObject waterPaths;
    public TextMeshProUGUI waterPathsNumber;
    public GameObject airPaths;
    public TextMeshProUGUI airPathsNumber;
    public GameObject amphibianPaths;
    public TextMeshProUGUI amphibianPathsNumber;

    public GameObject warningUnscoutedPaths;

    public Button closeButton;
    public Button remapButton;

    public bool scoutingOver = false;

    //Unit stats values
    public GameObject enemyStatsBlock;

    public TextMeshProUGUI unitName;
    public TextMeshProUGUI unitDamage;
    public TextMeshProUGUI unitSpeed;
    public TextMeshProUGUI unitHealth;
    public TextMeshProUGUI unitArmor;
    public TextMeshProUGUI unitMagicResistance;
    public TextMeshProUGUI unitXPValue;
    public TextMeshProUGUI unitGoldValue;
    public TextMeshProUGUI unitRange;

    void Awake()
    {
        // The first instance becomes _srUI; a later one removes only this component, leaving its
        // GameObject in place.
        if (_srUI == null)
            _srUI = this;
        else
            Destroy(this);
    }

    void Start ()
    {
        // Each tracker passes the hovered object to OnPointerEnter and OnPointerExit, where its
        // name picks the tooltip.
        MouserPointerHandler.mph.AddMouseTracker(groundPaths, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sapperPaths, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(waterPaths, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(airPaths, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(amphibianPaths, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(remapButton.gameObject, OnPointerEnter, OnPointerExit);

        closeButton.onClick.AddListener(() => ClosePanel());
        //Remap button
        remapButton.onClick.AddListener(() => Remap());

        reportPanel.transform.position = new Vector2(0, 42);
        reportPanel.SetActive(false);
    }

    public void BuildUpTables(bool allDetected)
    {
        // Everything is hidden first, so rows from an earlier report don't stay visible when fewer
        // units or paths are found.
        EmptyAll();
        int iterator = 0;

        //Unscouted paths checking
        if (!allDetected)
            warningUnscoutedPaths.SetActive(true);
        else
            warningUnscoutedPaths.SetActive(false);

        //Check what units have been detected
        if (ScoutingManager._sm.totalUnitsDetected.Count > 0)
        {
            // Rows are filled in the dictionary's enumeration order with unit name and count;
            // three unit types fill rows 0, 1 and 2 and leave the rest hidden.
            foreach (KeyValuePair<string, int> unit in ScoutingManager._sm.totalUnitsDetected)
            {
                enemiesScouted[iterator].SetElement( unit.Key, unit.Value);
                iterator++;
            }
        }

        //Check what paths have been detected
        if (ScoutingManager._sm.totalPathsDetected.Count > 0)
        {
            foreach (KeyValuePair<int, int> paths in ScoutingManager._sm.totalPathsDetected)
            {
                // Path keys 0, 1, 4, 5 and 6 each switch on one row with a count such as "x2"; any
                // other key is skipped.
                switch (paths.Key)
                {
                    //Ground paths
                    case 0:
                        groundPaths.gameObject.SetActive(true);
                        groundPathsNumber.text = "x" + paths.Value.ToString();
                        break;
                    //Sapper paths
                    case 1:
                        sapperPaths.gameObject.SetActive(true);
                        sapperPathsNumber.text = "x" + paths.Value.ToString();
                        break;
                    //Air paths
                    case 6:
                        airPaths.gameObject.SetActive(true);
                        airPathsNumber.text = "x" + paths.Value.ToString();
                        break;
                    //Water paths
                    case 4:
                        waterPaths.gameObject.SetActive(true);
                        waterPathsNumber.text = "x" + paths.Value.ToString();
                        break;
                    //Amphibian paths
                    case 5:
                        amphibianPaths.gameObject.SetActive(true);
                        amphibianPathsNumber.text = "x" + paths.Value.ToString();
                        break;
                }
            }
        }
        // The stats block stays hidden until ShowUnit is called for a unit.
        HideUnit();
        scoutingOver = true;
    }

    public void EmptyAll()
    {
        foreach (ReportElement element in enemiesScouted)
        {
            element.HideElement();
        }
        groundPaths.gameObject.SetActive(false);
        sapperPaths.gameObject.SetActive(false);
        airPaths.gameObject.SetActive(false);
        waterPaths.gameObject.SetActive(false);
        amphibianPaths.gameObject.SetActive(false);
    }

    public void ShowUnit(string unit)
    {
        try
        {
            // Any exception in this block is only logged with the unit key; if the lookup fails,
            // no field has changed yet.
            UnitStats stats = EnemiesManager._enemiesManager.unitsStatistics[unit];
            //Unit name
            unitName.text = LocalizationManager.GetTranslation(unit);

            //Unit damage
            unitDamage.text = stats.damage.ToString();

            //Unit speed
            unitSpeed.text = stats.speed.ToString();

            //Unit health
            unitHealth.text = stats.health.ToString();

            //Unit armor
            unitArmor.text = stats.armor.ToString();

            //Unit magic resistance
            unitMagicResistance.text = stats.magicResistance.ToString();

            //Unit EXP
            unitXPValue.text = stats.expValue.ToString();

            //Unit gold
            unitGoldValue.text = stats.goldValue.ToString();

            //Unit range
            if (stats.attackType == 1)
            {
                // The range row, the text's parent, is shown only when attackType is 1.
                unitRange.gameObject.transform.parent.gameObject.SetActive(true);
                unitRange.text = stats.range.ToString();
            }
            else
            {
                unitRange.gameObject.transform.parent.gameObject.SetActive(false);
            }
            //End
            enemyStatsBlock.SetActive(true);
        }
        catch
        {
            Debug.Log("Problem with showing report unit.");
            Debug.Log(unit);
        }
    }

    public void HideUnit()
    {
        enemyStatsBlock.SetActive(false);
    }

    public void Remap()
    {
        // Calls EnemiesManager's Shower, then closes the panel and hides the tooltip left from
        // hovering the button.
        EnemiesManager._enemiesManager.Shower();
        ClosePanel();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void OpenPanel()
    {
        // scoutingPanelOpen and the pause are both undone by ClosePanel.
        SpeedManager._sm.scoutingPanelOpen = true;
        SpeedManager._sm.SystemPause();
        // "#A" is replaced after translation by currWave + 1, so wave index 0 shows as 1.
        reportTitle.text = LocalizationManager.GetTranslation("Scouting report, Wave #A").Replace("#A", (EnemiesManager._enemiesManager.currWave + 1).ToString());
        reportPanel.SetActive(true);
        darkPanel.Open();
    }

    public void ClosePanel()
    {
        SpeedManager._sm.scoutingPanelOpen = false;
        SpeedManager._sm.SystemUnpause();
        reportPanel.SetActive(false);
        darkPanel.Close();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // The tooltip is chosen by object name, so an object whose name matches no case shows
        // none; the object named "Button" gets the close tooltip.
        switch (hovered.name)
        {
            case "GroundPaths":
                GUIManager.GUIMain.ttp.SetTooltip("Used ground paths");
                break;

            case "WaterPaths":
                GUIManager.GUIMain.ttp.SetTooltip("Used water paths");
                break;

            case "AirPaths":
                GUIManager.GUIMain.ttp.SetTooltip("Used air paths");
                break;

            case "AmphibianPaths":
                GUIManager.GUIMain.ttp.SetTooltip("Used amphibian paths");
                break;

            case "SapperPaths":
                GUIManager.GUIMain.ttp.SetTooltip("Used sapper paths");
                break;

            case "Button":
                GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;

            case "RemapButton":
                GUIManager.GUIMain.ttp.SetTooltip("Show paths again");
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        // Leaving any tracked object hides whatever tooltip is shown.
        GUIManager.GUIMain.ttp.HideTooltip();
    }
}
