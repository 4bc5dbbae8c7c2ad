/*
 * One entry of the scouting report, showing a unit's sprite and count. Hovering previews the unit
 * in ScoutingReportUI with a hint tooltip, and clicking opens that unit's stats panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ReportElement : MonoBehaviour
{
    public Button elementButton;
    public Image unitImage;
    public TextMeshProUGUI unitAmount;
    public string unitName;

    private void Start()
    {
        elementButton.onClick.AddListener(delegate { OpenEncyclopedia(unitName); });
        MouserPointerHandler.mph.AddMouseTracker(elementButton.gameObject, OnPointerEnter,
            OnPointerExit);
    }

    public void SetElement(string unit, int amount)
    {
        unitName = unit;
        // The sprite is looked up by unit name, so a name missing from enemiesSprites throws
        // KeyNotFoundException.
        unitImage.sprite = EnemiesManager._enemiesManager.enemiesSprites[unit];
        unitAmount.text = "x" + amount;

        gameObject.SetActive(true);
    }

    public void HideElement()
    {
        gameObject.SetActive(false);
    }
    
    public void OnPointerEnter(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.SetTooltip("Click for unit details.");
        ScoutingReportUI._srUI.ShowUnit(unitName);
    }

    public void OnPointerExit(GameObject hovered)
    {
        ScoutingReportUI._srUI.HideUnit();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    public void OpenEncyclopedia(string unit)
    {
        try
        {
            // An empty name means no unit is set, so nothing opens; any exception from the panel
            // is logged, not rethrown.
            if (unit != "")
            {
                ScoutingReportUI._srUI.enemyStatsUIManager.OpenPanel(unit);
            }
        }
        catch(Exception e)
        {
            Debug.Log("Caught bug " + e);
        }
    }
}
