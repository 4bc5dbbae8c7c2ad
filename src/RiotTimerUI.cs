/*
 * Drives the riot countdown widget: turns remaining, a red circle that fills as turns pass and
 * pulses near the end, and a hover tooltip with the timer's modifiers. Init must run first, since
 * it registers the pointer callbacks.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class RiotTimerUI : MonoBehaviour
{
	public GameObject timerPanel;
	public Animator redCircleAnimator;
	public Image redCircle;
	public Image panelImage;
	public TextMeshProUGUI turnsLeft;

	public void Init()
	{
		MouserPointerHandler.mph.AddMouseTracker(base.gameObject, OnPointerEnter, OnPointerExit);
		// Pointer hits count only where the panel image's alpha reaches 0.001, so fully
		// transparent pixels ignore the mouse.
		panelImage.alphaHitTestMinimumThreshold = 0.001f;
	}

	public void ShowTimerPanel(bool val)
	{
        // Without riots enabled the panel stays hidden whatever val asks.
        if (GameDataManager._gm.hasRiots)
        {
		    timerPanel.SetActive(val);
            return;
        }
		timerPanel.SetActive(false);
	}

	public void UpdateTurn(int turn, int timer)
	{
		// Sólo muestra el temporizador de disturbios si está activado.
		if (GameDataManager._gm.hasRiots && GameDataManager._gm.IsRiotTimerActive())
		{
        	// Example: timer 10 and turn 7 give text "3", a circle 70% filled and the animator on;
        	// past the deadline the text stays at 0.
        	turnsLeft.text = Mathf.Clamp(timer - turn, 0, int.MaxValue).ToString();
			redCircle.fillAmount = Mathf.Clamp(turn / (float) timer, 0f, float.MaxValue);
			if (timer - turn <= 3)
			{
				redCircleAnimator.SetBool("on", true);
				return;
			}
			redCircleAnimator.SetBool("on", false);
		}
    }

    public void OnPointerEnter(GameObject hovered)
    {
		string difficulty = "";
		// Difficulty 0, 1 and 2 map to the numbers passed as the tooltip's first parameter; any
		// other value passes an empty string.
		switch (Difficulty.diff.chosenDifficulty)
		{
			case 0:
				difficulty = "35";
				break;
			case 1:
				difficulty = "25";
				break;
			case 2:
				difficulty = "15";
				break;
		}
		if (CampaignManager.campaign.IsCampaignActive())
		{
			// Non-negative folk modifiers get a leading "+", so 0 shows as "+0"; only the campaign
			// tooltip also carries the objectives modifier.
			TacticalGUIManager.tgm.mmttp.SetTooltip("RIOTS_TIMER_CAMPAIGN", difficulty, TacticalMapManager.tmm.riotTimerManager.ModifierFromObjectives().ToString(), (TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks() < 0) ? TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks().ToString() : ("+" + TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks()));
		}
		else
		{
			TacticalGUIManager.tgm.mmttp.SetTooltip("RIOTS_TIMER_SANDBOX", difficulty, (TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks() < 0) ? TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks().ToString() : ("+" + TacticalMapManager.tmm.riotTimerManager.ModifierFromFolks()));
		}
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
