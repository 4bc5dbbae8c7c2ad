/*
 * Shows the active battle modifiers read from BattleModifiersManager as signed percentages and
 * runs a slide-in panel through an animator. Start fills the texts once, wires the toggle and
 * close buttons, and registers hover tracking on each modifier row and both buttons. panelOpen
 * mirrors the last trigger sent, so TogglePanel picks the opposite one. Hovering shows a tooltip
 * chosen by the hovered object's name, and leaving hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ModifiersPanel : MonoBehaviour
{
    public Text description;
    public Animator panelAnimator;

    public Text moral;
    public Text health;
    public Text speed;
    public Text timer;

    public Button togglePanelButton;
    public Button closePanelButton;

    bool panelOpen = false;
    // Start is called before the first frame update
    void Start()
    {
        description.text = BattleModifiersManager._bmm.description;
        // Each modifier is a fraction: 0.25 shows "+25%", -0.5 shows "-50%", and exactly 0 shows
        // "-". Only positive values get an explicit plus sign, since negatives already print their
        // minus.
        if( BattleModifiersManager._bmm.moralModifier != 0 ){
            if( BattleModifiersManager._bmm.moralModifier > 0 )
                moral.text = "+" + (BattleModifiersManager._bmm.moralModifier * 100) + "%";
            else
                moral.text = (BattleModifiersManager._bmm.moralModifier * 100) + "%";
        } else {
            moral.text = "-";
        }

        if( BattleModifiersManager._bmm.healthModifier != 0){
            if( BattleModifiersManager._bmm.healthModifier > 0 )
                health.text = "+" + (BattleModifiersManager._bmm.healthModifier * 100) + "%";
            else
                health.text = (BattleModifiersManager._bmm.healthModifier * 100) + "%";
        } else {
            health.text = "-";
        }

        if( BattleModifiersManager._bmm.enemiesSpeedModifier != 0){
            if( BattleModifiersManager._bmm.enemiesSpeedModifier > 0 )
                speed.text = "+" + (BattleModifiersManager._bmm.enemiesSpeedModifier * 100) + "%";
            else
                speed.text = (BattleModifiersManager._bmm.enemiesSpeedModifier * 100) + "%";
        } else {
            speed.text = "-";
        }

        if( BattleModifiersManager._bmm.timeBetweenWavesModifier != 0){
            if( BattleModifiersManager._bmm.timeBetweenWavesModifier > 0 )
                timer.text = "+" + (BattleModifiersManager._bmm.timeBetweenWavesModifier * 100) + "%";
            else
                timer.text = (BattleModifiersManager._bmm.timeBetweenWavesModifier * 100) + "%";
        } else {
            timer.text = "-";
        }

        togglePanelButton.onClick.AddListener(() => {
            TogglePanel();
        });

        closePanelButton.onClick.AddListener(() => {
            ClosePanel();
        });

        // Tracking is set on each text's parent, so the tooltip switch matches the row names
        // "Moral", "Health", "Speed" and "Timer", not the text objects.
        MouserPointerHandler.mph.AddMouseTracker(moral.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(health.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(speed.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(timer.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closePanelButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(togglePanelButton.gameObject, OnPointerEnter, OnPointerExit);
    }
    
    /// <summary>
    /// Relies on panelOpen only being changed by OpenPanel and ClosePanel, so it stays in step with
    /// the animator trigger last set.
    /// </summary>
    public void TogglePanel(){
        if( panelOpen ) ClosePanel();
        else OpenPanel();
    }

    public void OpenPanel(){
        panelOpen = true;
        
        panelAnimator.SetTrigger("open");
        
    }

    public void ClosePanel(){
        panelOpen = false;
        panelAnimator.SetTrigger("close");
    }
    
    private void OnPointerEnter(GameObject hovered)
    {
        // "ModifiersButton" and "Button" are the names of the toggle and close buttons; any other
        // name shows nothing.
        switch(hovered.name)
		{
			case "Moral": 
                GUIManager.GUIMain.ttp.SetTooltip("Allies morale");
                break;
            case "Health": 
                GUIManager.GUIMain.ttp.SetTooltip("Towers health");
                break;
            case "Timer": 
                GUIManager.GUIMain.ttp.SetTooltip("Time between waves");
                break;
            case "Speed": 
                GUIManager.GUIMain.ttp.SetTooltip("Enemies speed");
                break;
            case "ModifiersButton": 
                GUIManager.GUIMain.ttp.SetTooltip("Toggle modifiers panel");
                break;
            case "Button": 
                GUIManager.GUIMain.ttp.SetTooltip("Close panel");
                break;
        }
    }
            
    private void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.ttp.HideTooltip();
    }
}
