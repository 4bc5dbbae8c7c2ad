/*
 * Handles map mouse input on the tactical screen: wheel zoom, middle-button drag, and right-click
 * cancelling of an active attack, scout or reinforcement marker. Three flags record which marker
 * is active. HideGauntledCursor sets one of them and hides the OS cursor, and ShowGauntledCursor
 * clears one and shows it again. Update runs the input handlers only while no feedback form,
 * dialogue, new-chapter panel or dark screen is open. The singleton is assigned in AwakeCall,
 * which runs only after RegisterToManager has subscribed it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class TacticalMouseManager : MonoBehaviour
{

    public bool attackMarkerOn;
    public bool scoutMarkerOn;
    public bool reinforcementsMarkerOn;

    /// <summary>
    /// Set by AwakeCall; a null value before that event means other code cannot reach this manager
    /// yet.
    /// </summary>
    public static TacticalMouseManager tmh;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// The first instance to receive the event becomes tmh, and any later instance destroys its own
    /// GameObject.
    /// </summary>
    public void AwakeCall(AwakenCompletedEvent e)
    {
        if (tmh == null)
        {
            tmh = this;
        }
        else if (tmh != this)
        {
            Destroy(base.gameObject);
        }
        
    }


    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }
    /// <summary>
    /// Registered by Init but has no body, so the init event currently changes nothing here.
    /// </summary>
    private void InitCall(InitCompletedEvent e)
    {

    }




    /// <summary>
    /// Unity passes false when the window loses focus. In that case, any active marker flag is
    /// re-applied, which keeps the cursor hidden. With no marker active, the cursor is shown.
    /// </summary>
    private void OnApplicationFocus(bool pauseState)
    {
        if (pauseState == false)
        {
            if (scoutMarkerOn == true || attackMarkerOn == true || reinforcementsMarkerOn == true)
            {
               if (scoutMarkerOn == true)
                {
                    HideGauntledCursor(0);
                }
                if (attackMarkerOn == true)
                {
                    HideGauntledCursor(1);
                }
                if (reinforcementsMarkerOn == true)
                {
                    HideGauntledCursor(2);
                }
            }
            else
            {
                ShowGauntledCursor();
            }
        }
    }

    /// <summary>
    /// Only the first active flag in the order scout, attack, reinforcements is cleared. If two
    /// were set, one stays on after this call.
    /// </summary>
    public void ShowGauntledCursor()
    {   
        Cursor.visible = true;

        if (scoutMarkerOn)
        {
            scoutMarkerOn = false;
        }
        else if (attackMarkerOn)
        {
            attackMarkerOn = false;
        }
        else if (reinforcementsMarkerOn)
        {
            reinforcementsMarkerOn = false;
        }
    }

    /// <summary>
    /// Raycasts through every EventSystem raycaster at the mouse position and reports true if any
    /// hit object is on the layer named "UI". It needs EventSystem.current to be set.
    /// </summary>
    public static bool IsPointerOverUIObject()
    {
        PointerEventData eventDataCurrentPosition = new PointerEventData(EventSystem.current);
        eventDataCurrentPosition.position = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventDataCurrentPosition, results);
        foreach(RaycastResult r in results)
        {
            if(r.gameObject.layer == LayerMask.NameToLayer("UI"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 0 selects scout, 1 attack and 2 reinforcements. Any other value hides the cursor without
    /// setting a flag, so ShowGauntledCursor has nothing to clear.
    /// </summary>
    public void HideGauntledCursor(int attack)
    {
        Cursor.visible = false;

        switch(attack)
        {
            case 0:
                scoutMarkerOn = true;
                break;
            case 1:
                attackMarkerOn = true;
                break;
            case 2:
                reinforcementsMarkerOn = true;
                break;
        }
    }



    void ZoomWheel()
    {
        // Zooming is skipped during a tutorial or while the pointer is over UI, so scrolling lists
        // do not also zoom the map.
        if (HardCodeLab.TutorialMaster.TutorialMaster.tutorial.isPlaying == false && IsPointerOverUIObject() == false)
        {
            // A negative wheel axis zooms out and a positive one zooms in; zero does nothing.
            if (Input.GetAxis("Mouse ScrollWheel") < 0)
            {
                CameraEffects._cameraEffects.ZoomOut();
            }
            if (Input.GetAxis("Mouse ScrollWheel") > 0 )
            {
                CameraEffects._cameraEffects.ZoomIn();
            }
        }
    }

    void DragMap()
    {
        if (HardCodeLab.TutorialMaster.TutorialMaster.tutorial.isPlaying == false)
        {
            // Button 2 is the middle mouse button; dragging continues every frame it is held.
            if (Input.GetMouseButton(2))
            {
                CameraEffects._cameraEffects.DragMap();
            }
        }
    }

    void MouseSelection()
    {
        if (HardCodeLab.TutorialMaster.TutorialMaster.tutorial.isPlaying == false)
        {
            // A right click cancels the active marker through asm.EndMarker and reopens a panel
            // for asm.targetID. Attack and scout markers return to the province panel.
            if (Input.GetMouseButtonDown(1))
            {
                if (attackMarkerOn == true)
                {
                    TacticalMapManager.tmm.asm.EndMarker();
                    TacticalGUIManager.tgm.provincePanelUI.OpenPanel(TacticalMapManager.tmm.asm.targetID);
                    TacticalGUIManager.tgm.mlm.HidePlayerLabels();
                }
                else if (scoutMarkerOn == true)
                {
                    TacticalMapManager.tmm.asm.EndMarker();
                    TacticalGUIManager.tgm.provincePanelUI.OpenPanel(TacticalMapManager.tmm.asm.targetID);
                    TacticalGUIManager.tgm.mlm.HidePlayerLabels();
                }
                else if (reinforcementsMarkerOn == true)
                {
                    TacticalMapManager.tmm.asm.EndMarker();

                    // Reinforcements return to provinceGUI instead, and province labels are shown
                    // again only if the game setting has them visible.
                    TacticalGUIManager.tgm.provinceGUI.OpenPanel(TacticalMapManager.tmm.asm.targetID);
                    TacticalGUIManager.tgm.mlm.HidePlayerLabels();
                    if(GameSettings.settings.IsProvincesUIVisible())
                    {
                        TacticalGUIManager.tgm.labelsUI.Show();
                    }
                }
            }
        }
    }



    // Update is called once per frame
    void Update()
    {
        // All three handlers share one gate, so any open modal screen blocks clicks, zoom and drag
        // together.
        if (TacticalMapManager.tmm.feedbackFormOpen == false && DialogueUIManager._manager.isDialogOpen == false 
            && NewChapterPanel._panel.panelOpen == false && TacticalGUIManager.tgm.IsDarkScreenOn() ==false)
        {
            MouseSelection();
            ZoomWheel();
            DragMap();
        }
    }
}
