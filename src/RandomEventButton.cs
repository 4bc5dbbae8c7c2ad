/*
 * A map button for a random event. Activate stores the event, picks its icon by casting the
 * event's positive field to RandomEventType, and shows the button. Clicking opens the event panel,
 * and hovering shows the event's name as a tooltip. Init wires the click and hover handlers once
 * and starts the button hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomEventButton : MonoBehaviour
{

	public Button thisButton;
	public Image thisImage;




	bool active;


	RandomEvent ranEv;

	public void Init()
	{

		thisButton.onClick.AddListener(() => { OpenEvent(); });

		MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);

		Deactivate();
	}

	public void Activate(RandomEvent ev)
	{

		ranEv = ev;
		//SPRITES IN DICTIONARY
		thisImage.sprite = Ico._i.randomEvents[(RandomEventType)ranEv.positive];


		active = true;

		this.gameObject.SetActive(true);
	}

	public void Deactivate()
	{


		active = false;

		this.gameObject.SetActive(false);
	}

	public void OpenEvent(){
		
		TacticalGUIManager.tgm.randomEventGUI.OpenPanel(ranEv);
		
		OnPointerExit(this.gameObject);
	}

	public void OnPointerEnter(GameObject hovered)
	{
		
		
		TacticalGUIManager.tgm.mmttp.SetTooltip(ranEv.name);
	}

	public void OnPointerExit(GameObject hovered)
	{

		TacticalGUIManager.tgm.mmttp.HideTooltip();


	}
}
