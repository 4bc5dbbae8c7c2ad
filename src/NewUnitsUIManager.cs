/*
 * Shows up to five bubbles for new enemy types seen during the current wave and opens their
 * statistics. NewUnit fills the next free slot with the enemy's sprite and records its name in
 * bubblesUnits; NewWave hides the active bubbles and empties the lists, so the slot index restarts
 * at 0. Hovering a button whose parent is named u1 to u5 opens a preview popup for that slot,
 * leaving closes it, and clicking opens the full statistics panel. panelOpen records whether the
 * popup is showing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class NewUnitsUIManager : MonoBehaviour
{
    public List<Animator> newUnitsBubbles;
    public List<Image> bubblesImages;

    /// <summary>
    /// Slot indices whose bubble animator was sent "open" this wave, so NewWave hides only those.
    /// </summary>
    public HashSet<int> activeBubbles;
    /// <summary>
    /// Enemy names in slot order; a slot index is valid only below its count.
    /// </summary>
    public List<string> bubblesUnits;

    public Button u1;
    public Button u2;
    public Button u3;
    public Button u4;
    public Button u5;

    public EnemyStatisticsPopupUI popupManager; 

    public EnemyStatisticsUI enemyStatsUIManager;

    public int amountNewUnits;
    public bool panelOpen = false;

    // Start is called before the first frame update
    public void Start()
    {
        activeBubbles = new HashSet<int>();
        bubblesUnits = new List<string>();

        u1.onClick.AddListener(() => {
            OpenPanel(0);
        });
        u2.onClick.AddListener(() => {
            OpenPanel(1);
        });
        u3.onClick.AddListener(() => {
            OpenPanel(2);
        });
        u4.onClick.AddListener(() => {
            OpenPanel(3);
        });
        u5.onClick.AddListener(() => {
            OpenPanel(4);
        });

        // The hover switch matches on each button's parent name, so these buttons need parents
        // named u1 to u5.
        MouserPointerHandler.mph.AddMouseTracker(u1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(u2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(u3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(u4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(u5.gameObject, OnPointerEnter, OnPointerExit);

        // The popup is tracked too, so leaving it also hides the tooltip and closes it.
        MouserPointerHandler.mph.AddMouseTracker(popupManager.gameObject, OnPointerEnter, OnPointerExit);
    }

    private void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.transform.parent.gameObject.name) 
		{
            case "u1":
                // An already open popup blocks opening another until the pointer leaves.
                if(!panelOpen)
                {
                    OpenPopup(0);
                    GUIManager.GUIMain.ttp.SetTooltip("Click to expand"); 
                }
                break;
            case "u2":
                if (!panelOpen)
                {
                    OpenPopup(1);
                    GUIManager.GUIMain.ttp.SetTooltip("Click to expand");
                }
                break;
            case "u3":
                if (!panelOpen)
                {
                    OpenPopup(2);
                    GUIManager.GUIMain.ttp.SetTooltip("Click to expand");
                }
                break;
            case "u4":
                if (!panelOpen)
                {
                    OpenPopup(3);
                    GUIManager.GUIMain.ttp.SetTooltip("Click to expand");
                }
                break;
            case "u5":
                if (!panelOpen)
                {
                    OpenPopup(4);
                    GUIManager.GUIMain.ttp.SetTooltip("Click to expand");
                }
                break;
        }        
    }

    private void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        if (panelOpen)
            ClosePopup();
    }

    public void NewWave(){
        amountNewUnits = 0;
        foreach( int i in activeBubbles)
        {
            newUnitsBubbles[i].SetTrigger("hidden");
        }
        activeBubbles.Clear();
        bubblesUnits.Clear();
    }

    public void NewUnit(string unit){
        
        // Past the fifth new unit in a wave, further units get no bubble. newUnitsBubbles and
        // bubblesImages must have at least five entries, since the counter indexes them directly.
        if( amountNewUnits < 5 )
        {
            newUnitsBubbles[amountNewUnits].SetTrigger("open");
            activeBubbles.Add(amountNewUnits);
            bubblesImages[amountNewUnits].sprite = EnemiesManager._enemiesManager.enemiesSprites[unit];
            bubblesUnits.Add(unit);
            amountNewUnits++;
        }   
       
    }

    public void OpenPopup(int elem){
        panelOpen = true;
        // The slot must already be filled by NewUnit; an index at or past bubblesUnits.Count makes
        // the list indexer throw.
        popupManager.OpenPanel(bubblesUnits[elem]);
    }

    public void OpenPanel(int elem){
        enemyStatsUIManager.OpenPanel(bubblesUnits[elem]);
    }

    public void ClosePopup(){
        panelOpen = false;
        popupManager.ClosePanel();
    }
}
