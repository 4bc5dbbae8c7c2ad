/*
 * Drives the lower bar of the battle screen: scene changes for restarting the battle or leaving to
 * the main map, tooltips for the resource icons and the settings button, and how much of a damaged
 * tower the stored resources can repair. Start caches the general tooltip and registers this
 * component as GUIManager's lower GUI. The two-argument OnPointerEnter fetches all three tooltip
 * references and raises onElement. OnPointerExit hides every tooltip and clears the flag, but Tttp
 * and BCttp are only assigned by that enter handler. The AddEventTrigger helpers wrap actions into
 * EventTrigger entries.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Vectrosity;

public class LowerBarManager : MonoBehaviour
{
    /// <summary>
    /// True while the pointer is over an element of this bar; set on pointer enter, cleared on
    /// pointer exit.
    /// </summary>
    public bool onElement = false;
    MainMapTooltip ttp;
    TowerTooltip Tttp;
    BuildingsCostTooltip BCttp;

    bool  settingsOpen = false;

    void Start()
    {
       ttp = GUIManager.GUIMain.ttp;
       GUIManager.GUIMain.lowerGUI = this;
    }

    public void RestartLevel(){
        ttp.HideTooltip();
        MapManager.mm.audioManager.ExitAnyPlayMode();
        // The loading screen is optional, so the scene load still happens when no
        // LoadingScreensManager exists.
        if( LoadingScreensManager.lsm != null )          
            LoadingScreensManager.lsm.ScreenOn("Restarting battle");
        ScenesManager._sm.Load("04_BattleMap", 1f);
    }

    public void ReturnToMenu(){
        ttp.HideTooltip();
        // The battle is recorded as left without a win (victory 0) before the main map loads.
        GameDataManager._gm.ComingFromBattle(true);
        GameDataManager._gm.CurrentBattle().victory = 0;
        if (LoadingScreensManager.lsm != null)
            LoadingScreensManager.lsm.ScreenOn("Returning to main map");
        ScenesManager._sm.Load("03_MainMap", 1f);
    }

    // Given a tower, calculate how much health the current resources can repair (up to MAX) -> update temporal cost in consequence
    public int UpdateMaxRepairCosts(TowerManager tower, bool updateTemp = false){
        // A tower at or above full health needs no repair, so nothing is priced.
        if ( tower.currentHealth >= tower.towerHealth)
            return 0;

        // The clamp keeps a negative tower value from producing a negative price.
        float g = Mathf.Clamp((float)tower.goldValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
        float w = Mathf.Clamp((float)tower.woodValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
        float s = Mathf.Clamp((float)tower.stoneValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
        float i = Mathf.Clamp((float)tower.ironValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;

        // How many points each resource alone could pay for. A resource whose per-point price is
        // zero counts as unlimited, so it never becomes the limit.
        List<int> maxs = new List<int>();
        maxs.Add(g > 0 ? Mathf.FloorToInt(MapManager.mm.gold / g) : int.MaxValue);
        maxs.Add(w > 0 ? Mathf.FloorToInt(MapManager.mm.wood / w) : int.MaxValue);
        maxs.Add(s > 0 ? Mathf.FloorToInt(MapManager.mm.stone / s) : int.MaxValue);
        maxs.Add(i > 0 ? Mathf.FloorToInt(MapManager.mm.iron / i) : int.MaxValue);

        // The lower bound of 0 keeps the result from going negative.
        int total = Mathf.Clamp(maxs.Min(), 0, tower.towerHealth - tower.currentHealth);

        if( updateTemp )
            ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(total * g), Mathf.CeilToInt(total * w), Mathf.CeilToInt(total * s), Mathf.CeilToInt(total * i));
        return total;
    }

    void OnPointerEnter(BaseEventData dataObject)
    { }

    void OnPointerExit(){
        ttp.HideTooltip();
        Tttp.HideTooltip();
        GUIManager.GUIMain.Pttp.HideTooltip();
        BCttp.HideTooltip();
        onElement = false;
    }


    /// <summary>
    /// Tooltip references are read again on every enter, so this handler also supplies the ones
    /// OnPointerExit uses.
    /// </summary>
    void OnPointerEnter(BaseEventData dataObject, GameObject hovered)
    {
        ttp = GUIManager.GUIMain.ttp;
        Tttp = GUIManager.GUIMain.Tttp;
        BCttp = GUIManager.GUIMain.BCttp;
        onElement = true;
        // Only the names Wood, Stone, Iron and Settings show a tooltip; any other hovered object
        // only sets onElement.
        switch (hovered.name)
		{
            case "Wood":
                GUIManager.GUIMain.Pttp.SetTooltip("Wood");
                break;
            case "Stone":
                GUIManager.GUIMain.Pttp.SetTooltip("Stone");
                break;
            case "Iron":
                GUIManager.GUIMain.Pttp.SetTooltip("Iron");
                break;
            case "Settings":
                ttp.SetTooltip("Options");
                break;
            default:
                break;

        }
    }

    /// <summary>
    /// Wraps a data-taking action in a new TriggerEvent and appends it as one entry for the given
    /// event type.
    /// </summary>
    void AddEventTrigger( EventTrigger evTrig, UnityAction<BaseEventData> action, EventTriggerType triggerType )
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();

		trigger.AddListener(( BaseEventData eventData ) => { action.Invoke( eventData ); } );
		EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
		evTrig.triggers.Add( entry );
	}

    void AddPointerEnterTrigger( EventTrigger evTrig, UnityAction<BaseEventData> action, EventTriggerType triggerType )
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();

		// The registered handler passes the trigger's own GameObject, so the hover switch keys on
		// that object's name.
		AddEventTrigger( evTrig, ( BaseEventData d ) => OnPointerEnter( d, evTrig.gameObject ), EventTriggerType.PointerEnter );

        // This second entry uses the TriggerEvent made above, to which no listener was added.
        EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
		evTrig.triggers.Add( entry );
	}

    /// <summary>
    /// Overload for actions that take no arguments; the event data is dropped.
    /// </summary>
    void AddEventTrigger( EventTrigger evTrig, UnityAction action, EventTriggerType triggerType )
	{
		EventTrigger.TriggerEvent trigger = new EventTrigger.TriggerEvent();

		trigger.AddListener(( BaseEventData eventData ) => { action.Invoke(); } );
		EventTrigger.Entry entry = new EventTrigger.Entry() { callback = trigger, eventID = triggerType };
		evTrig.triggers.Add( entry );
	}
}
