/*
 * Shows the turns left until the next tribute in a small HUD panel, and opens the tribute panel
 * from its button. Init wires the button and hover tooltip and sets the panel's visibility from
 * GameDataManager. UpdateTributesCounter is called from outside, such as after a tribute is paid
 * or refused, to refresh the number.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;
using I2.Loc;


public class TributesTimerUIManager : MonoBehaviour
{



    public GameObject timerPanel;

    public Button tributeButton;

    public TextMeshProUGUI timerValue;

    


    public void Init()
    {
        // Button clicks and hover tracking are wired here, so Init must run once before the button
        // works.
        tributeButton.onClick.AddListener(delegate { OpenTributeUI(); });
        MouserPointerHandler.mph.AddMouseTracker(tributeButton.gameObject, OnPointerEnter, OnPointerExit);
        ShowTributesCounter(GameDataManager._gm.TributeActive());
    }

    public void ShowTributesCounter(bool val)
    {
        // When the game has no tributes, the panel stays hidden whatever val is.
        if (GameDataManager._gm.hasTributes == true)
        {
            timerPanel.SetActive(val);
        }
        else
        {
            timerPanel.SetActive(false);
        }

    }

    public void UpdateTributesCounter()
    {
        // While no tribute is active, the previous number is left unchanged.
        if (GameDataManager._gm.TributeActive()==true)
        {
            timerValue.text = GameDataManager._gm.TurnsToNextTribute().ToString();
        }
    }

    public void OpenTributeUI()
    {
        AudioController.Play("UIClick");
        AudioController.Play("GenericReport");
        
        // The panel opens in payment mode on the tribute turn; on any other
        // turn it only shows a prediction.
        TacticalGUIManager.tgm.tributeUI.OpenPanel(GameDataManager._gm.GetCurrentTurn() == GameDataManager._gm.TributeTurn());
    }

   public void OnPointerEnter(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.SetTooltip("Open Tributes panel.");
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }







}
