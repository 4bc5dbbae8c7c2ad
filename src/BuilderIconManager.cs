/*
 * Drives one builder's portrait in the builder panel: a health bar whose fill and colour follow a
 * ratio, a red overlay that fills while the builder respawns, and a hover tooltip. Init must run
 * after the panel has filled its name list, because it draws the name from that list and registers
 * the hover callbacks with the mouse tracker. Status and respawn timers are read by builderID from
 * MapManager.mm, so builderID must be a valid index into its per-builder arrays.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuilderIconManager : MonoBehaviour {

	public int builderID;
    public Image redOverlay;
    public Image healthBar;
	public GameObject workingIcon;
	public string workerName = "Franz";
    public bool respawning = false;
	public BuilderPanelManager bpm;

	public void Init(BuilderPanelManager bpm){

		this.bpm = bpm;
		redOverlay.fillAmount = 0f;
		// Starts at full health, which also turns the bar green through UpdateBar.
		UpdateBar(1f);
		this.workerName = bpm.NewName();
		this.workingIcon.SetActive(false);
		MouserPointerHandler.mph.AddMouseTracker(this.gameObject,this.OnPointerEnter,this.OnPointerExit);
	}

	public void Hide(){
		this.gameObject.SetActive(false);
	}
	
	void OnPointerEnter(GameObject hovered){
		// The respawning flag is checked before the status array; a status other than standing or
		// workingAtTower sets no tooltip.
		if(this.respawning){
			GUIManager.GUIMain.ttp.SetTooltip("#A is currently dead. Try again later.",new string[]{this.workerName});
		} else {
			switch(MapManager.mm.buildersStatus[builderID]){
			case (int)WorldBuilder.statusValues.standing:
				GUIManager.GUIMain.ttp.SetTooltip("#A is available",new string[]{this.workerName});
				break;
			case (int)WorldBuilder.statusValues.workingAtTower:
				GUIManager.GUIMain.ttp.SetTooltip("#A is out working",new string[]{this.workerName});
				break;
			}
		}
	}

	void OnPointerExit(GameObject hovered){
		GUIManager.GUIMain.ttp.HideTooltip();
	}

	void InstantRespawn(){
		// Acts only on a builder whose status is dead; the bar and overlay are reset directly, and
		// the hover handler is re-run to refresh the tooltip.
		if(MapManager.mm.buildersStatus[builderID]==(int)WorldBuilder.statusValues.dead){
			MapManager.mm.buildersRespawnTimers[builderID].RespawnNow();
			this.UpdateBar(1f);
			redOverlay.fillAmount = 0f;
			this.OnPointerEnter(this.gameObject);
		}
	}

	void Update(){
		if(respawning){
			// The overlay fill is the ratio of the timer's subTimer to buildersRespawnTime, so it
			// grows as the timer advances.
			redOverlay.fillAmount = MapManager.mm.buildersRespawnTimers[builderID].subTimer / MapManager.mm.buildersRespawnTime;
		}
	}

	public void Colorize(int color){
		switch(color){
		// Any code other than 0, 1 or 2 leaves the current colour unchanged.
		default:
			break;
		case 0: //GREEN
			healthBar.color = new Color((float)0,(float)0.65,(float)0.16,(float)1);
			break;
		case 1:	//YELLOW
			healthBar.color = new Color((float)0.98,(float)0.89,(float)0,(float)1);
			break;
		case 2:	//RED
			healthBar.color = new Color((float)0.87,(float)0,(float)0,(float)1);
			break;
		}
	}

	public void UpdateBar(float ratio){
        // A negative ratio clamps the fill to zero but still colours red; the thresholds are
        // strict, so 0.8 is green, exactly 0.75 is yellow and exactly 0.5 is red.
        if (ratio >= 0)
        {
            healthBar.fillAmount = ratio;
        }
        else
        {
            healthBar.fillAmount = 0.0f;
        }
        if (ratio > 0.75f)
        {
            Colorize(0);
        }
        else if (ratio > 0.5f)
        {
            Colorize(1);
        }
        else
        {
            Colorize(2);
        }
        
	}


}
