/*
 * Lists in-progress scouting and military actions as rows and animates the panel open or shut.
 * Start registers the panel with TacticalGUIManager, resets every row and opens the panel when
 * GameDataManager reports ready actions. RefreshElements rebuilds the rows from GameDataManager's
 * action table, filtered by the two visibility flags, and OpenPanel animates in only when at least
 * one row was filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OngoingActionPanelUI : MonoBehaviour
{
    public Animator closeButtonAnimator;

    public Button closeButton;

    public RectTransform contentPanel;

    public Animator panelAnimator;

    public List<AttackActionProgressElement> actions;

    int elemToDisplay; //number of elements to display!
    public bool attacksVisible = true, scoutsVisible = true; //just in case the player wants to hide them.

    /// <summary>
    /// Returns the index of the first row whose isActive is false, or -1 when every row is busy or
    /// the list is empty.
    /// </summary>
    public int FirstFreeAction()
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i].isActive == false) return i;
        }

        return -1;
    }

    // Start is called before the first frame update
    void Start()
    {
        MouserPointerHandler.mph.AddMouseTracker(this.closeButton.gameObject, (hovered) => OnPointerEnter(hovered), (hovered) => OnPointerExit(hovered));
        closeButton.onClick.AddListener(() => ClosePanel());

        TacticalGUIManager.tgm.ongoingUI = this;
        attacksVisible = true;
        scoutsVisible = true;
        
        foreach(AttackActionProgressElement a in actions)
        {
            a.Init();
            a.Deactivate();

        }

        if (GameDataManager._gm.GetReadyActions().Count > 0)
        {
            OpenPanel();
            TacticalGUIManager.tgm.BlinkingAttack(true);
        }
    }

    /// <summary>
    /// elemToDisplay is set by RefreshElements, which has already closed the panel when the count
    /// is zero.
    /// </summary>
    public void OpenPanel()
    {
        RefreshElements();

        if(elemToDisplay > 0)
        {
            panelAnimator.SetBool("opening", true);
            TacticalGUIManager.tgm.ongoingUIOpen = true;
        }
    }

    /// <summary>
    /// Rows are cleared first, then action IDs are collected in the dictionary's enumeration order,
    /// each counted once because an action has a single type. IDs are handed to rows by position.
    /// If an exception occurs it is logged, and rows filled before it stay visible. With nothing to
    /// show, the panel is closed.
    /// </summary>
    public void RefreshElements()
    {
        ClearPanel();
        elemToDisplay = 0;


        List<int> acts = new List<int>();

        foreach(AttackScoutAction a in GameDataManager._gm.Actions().Values)
        {
            if (a.type == ScoutModel.ActionType.SCOUTING && scoutsVisible) { acts.Add(a.actionID); elemToDisplay++; }
            if (a.type == ScoutModel.ActionType.MILITARY && attacksVisible) { acts.Add(a.actionID); elemToDisplay++; }
   
        }
        
        if (elemToDisplay > 0)
        {

            try
            {
                int i = 0;

                foreach (int k in acts)
                {

                    actions[i].Activate(GameDataManager._gm.GetAction(k));
                    i++;

                }
            }
            catch (System.Exception e)
            {
                Debug.Log("Please report this minor bug with F11. You can continue playing thereafter");
                Debug.Log(e);
            }
        

            contentPanel.gameObject.SetActive(true);
        }
        else
        {
            ClosePanel();
        }
    }

    public void ClearPanel()
    {
        foreach (AttackActionProgressElement a in actions)
        {
            a.Deactivate();
        }

        contentPanel.gameObject.SetActive(false);

    }

    public void ClosePanel()
    {
        panelAnimator.SetBool("opening", false);
        TacticalGUIManager.tgm.ongoingUIOpen = false;
    }

    public void OnPointerEnter(GameObject hovered)
    {
    }

    public void OnPointerExit(GameObject hovered)
    {
    }

}
