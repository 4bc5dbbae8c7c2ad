/*
 * Drives the tribute panel, which lists the next tribute in gold, wood, stone and iron, shows
 * whether each can be met, and lets the player pay or refuse it. OpenPanel asks TributesManager
 * for the amounts and the predicted surplus at the tribute turn. Affordable then turns either
 * current stock (payment mode) or that prediction into four flags. These flags set the message,
 * the ticks and crosses, and the button states. PayTribute and DontPayTribute record the choice in
 * GameDataManager, unblock the turn, refresh the HUD and apply the manager's modifiers. Refusing
 * often enough ends the campaign through GameOver.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Collections.Generic;
using UnityEngine.Events;
using I2.Loc;


public class TributesUIManager : MonoBehaviour
{

    public DarkPanelManager darkPanel;


    public Button closeButton;

    public Button payTribute;

    public Button dontPayTribute;

    public GameObject tributePanel;

    /// <summary>
    /// One marker per failed payment. OpenPanel indexes entries 0 to 4, so the list needs at least
    /// five.
    /// </summary>
    public List<GameObject> failedPayments;

    public GameObject t1;

    public GameObject t2;

    public GameObject t3;

    public GameObject t4;

    public GameObject goldTick;
    public GameObject goldCross;
    public TextMeshProUGUI goldTribute;
    public TextMeshProUGUI goldDiff;
    public GameObject woodTick;

    public GameObject woodCross;
    public TextMeshProUGUI woodTribute;

    public TextMeshProUGUI woodDiff;
    public GameObject stoneTick;

    public GameObject stoneCross;
    public TextMeshProUGUI stoneTribute;
    public TextMeshProUGUI stoneDiff;

    public GameObject ironTick;

    public GameObject ironCross;
    public TextMeshProUGUI ironTribute;
    public TextMeshProUGUI ironDiff;

    public TextMeshProUGUI turnsToTribute;

    public TextMeshProUGUI prediction;

    public TributesManager _manager;


    /// <summary>
    /// True only when opened on the tribute turn. It decides whether Affordable compares stock or
    /// prediction, and whether the buttons are interactable.
    /// </summary>
    public bool paymentMode;

    public TextMeshProUGUI relationsWithCrownModifier;

    /// <summary>
    /// These English sentences are passed to LocalizationManager.GetTranslation as the term names.
    /// </summary>
    private string predictionSuccessful = "You will be able to afford the next tribute.";
    private string predictionFailure = "The current economic conditions will not allow you to afford the next tribute.";
    private string affordable = "You can afford to pay the current tribute.";
    private string unaffordable = "Unfortunately you can't afford the current tribute.";



    /// <summary>
    /// These arrays are indexed gold, wood, stone, iron. They are shared with PayTribute,
    /// Affordable and the tooltip, and hold whatever the last OpenPanel computed.
    /// </summary>
    int[] nextTribute;
    int[] predictionDifference;

    bool[] afford;

    public GameObject failArea;
    public void Init()
    {
        closeButton.onClick.AddListener(delegate { ClosePanel(); });
        payTribute.onClick.AddListener(delegate { PayTribute(); });
        dontPayTribute.onClick.AddListener(delegate { DontPayTribute(); });

        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(payTribute.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(dontPayTribute.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(relationsWithCrownModifier.transform.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(failArea, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(t1, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(t2, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(t3, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(t4, OnPointerEnter, OnPointerExit);






        // Centres the panel and hides it until OpenPanel is called.
        tributePanel.transform.position = Vector2.zero;
        tributePanel.SetActive(false);
    }



    public void OpenPanel(bool mode)
    {
        paymentMode = mode;

        // The amounts depend on the current tribute index and the chosen difficulty.
        nextTribute = _manager.Tribute(GameDataManager._gm.TributeIndex(),Difficulty.diff.chosenDifficulty);
        goldTribute.text = nextTribute[0].ToString();
        woodTribute.text = nextTribute[1].ToString();
        stoneTribute.text = nextTribute[2].ToString();
        ironTribute.text = nextTribute[3].ToString();

        // Per-resource surplus (positive) or shortfall (negative) expected by the time the tribute
        // is due, given the turns remaining.
        predictionDifference = _manager.Prediction(nextTribute, GameDataManager._gm.TurnsToNextTribute());
        
        float modR = _manager.RelationsWithCrownModifier();
        // A negative value keeps its own sign, and anything else gets "+". For example, -5 gives
        // "-5%" and 0 gives "+0%".
        relationsWithCrownModifier.text = modR < 0 ? _manager.RelationsWithCrownModifier().ToString() + "%" : "+" + _manager.RelationsWithCrownModifier().ToString() + "%";

        goldTribute.text = nextTribute[0].ToString();
        woodTribute.text = nextTribute[1].ToString();
        stoneTribute.text = nextTribute[2].ToString();
        ironTribute.text = nextTribute[3].ToString();
        // Same sign rule as the crown modifier. For example, -120 gives "-120" and 0 gives "+0".
        goldDiff.text = predictionDifference[0] < 0 ? predictionDifference[0].ToString() : "+" + predictionDifference[0];
        woodDiff.text = predictionDifference[1] < 0 ? predictionDifference[1].ToString() : "+" + predictionDifference[1];
        stoneDiff.text = predictionDifference[2] < 0 ? predictionDifference[2].ToString() : "+" + predictionDifference[2];
        ironDiff.text = predictionDifference[3] < 0 ? predictionDifference[3].ToString() : "+" + predictionDifference[3];



        // Red for a shortfall, green for zero or a surplus.
        goldDiff.color = predictionDifference[0] < 0 ? (Color32)new Color32(217, 3, 3, 255) : (Color32)new Color32(14, 113, 0, 255);
        woodDiff.color = predictionDifference[1] < 0 ? (Color32)new Color32(217, 3, 3, 255) : (Color32)new Color32(14, 113, 0, 255);
        stoneDiff.color = predictionDifference[2] < 0 ? (Color32)new Color32(217, 3, 3, 255) : (Color32)new Color32(14, 113, 0, 255);
        ironDiff.color = predictionDifference[3] < 0 ? (Color32)new Color32(217, 3, 3, 255) : (Color32)new Color32(14, 113, 0, 255);

        turnsToTribute.text = GameDataManager._gm.TurnsToNextTribute().ToString();

        // Turns on the first FailedPayments() markers out of five. For example, 2 failures light
        // markers 0 and 1 and hide markers 2 to 4.
        for (int i = 0; i < 5; i++)
        {
            if (i < GameDataManager._gm.FailedPayments())
            {
                failedPayments[i].SetActive(true);
            }
            else
            {
                failedPayments[i].SetActive(false);
            }
        }

        // This must follow the assignments of paymentMode, nextTribute and predictionDifference,
        // because Affordable reads all three.
        afford = Affordable();

        // All four resources must be affordable. The message then depends on whether this is the
        // payment turn or only a prediction.
        if ((afford[0] & afford[1] & afford[3] & afford[2]))
        {
            if (paymentMode)
            {
                prediction.text = LocalizationManager.GetTranslation(affordable);
            }
            else
            {
                prediction.text = LocalizationManager.GetTranslation(predictionSuccessful);
            }
                
        }
        else
        {
            if(paymentMode)
            {
                prediction.text = LocalizationManager.GetTranslation(unaffordable);
            }
            else
            {
                prediction.text = LocalizationManager.GetTranslation(predictionFailure);
            }

        }

        // Outside payment mode both buttons are disabled. In payment mode refusing is always
        // allowed, but paying also requires all four resources.
        if (paymentMode)
        {
            dontPayTribute.interactable = true;
            if ((afford[0] & afford[1] & afford[3] & afford[2]))
            {
                payTribute.interactable = true;

            }
            else
            {
                payTribute.interactable = false;
            }
        }
        else
        {
            payTribute.interactable = false;
            dontPayTribute.interactable = false;
        }

        // Each resource shows exactly one of tick or cross.
        goldCross.SetActive(!afford[0]);
        woodCross.SetActive(!afford[1]);
        stoneCross.SetActive(!afford[2]);
        ironCross.SetActive(!afford[3]);

        goldTick.SetActive(afford[0]);
        woodTick.SetActive(afford[1]);
        stoneTick.SetActive(afford[2]);
        ironTick.SetActive(afford[3]);


        tributePanel.SetActive(true);
        darkPanel.Open();
    }

    public void PayTribute()
    {
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");
        GameDataManager._gm.PayTribute(true);
        // Spends the amounts computed by the last OpenPanel. This must come before the OpenPanel
        // below, which recomputes nextTribute.
        TacticalMapManager.tmm.SpendResources(nextTribute[0], nextTribute[1], nextTribute[2], nextTribute[3]);
        // Reopens in prediction mode, which disables both buttons and refreshes the figures from
        // the state recorded by the payment.
        OpenPanel(false);
        // Releases the block on ending the turn, then refreshes the new-turn button and the HUD
        // counter.
        GameDataManager._gm.TurnBlockedByTribute(false);
        TacticalGUIManager.tgm.UpdateNewTurnButton();
        TacticalGUIManager.tgm.tributeTimerUI.UpdateTributesCounter();
        _manager.ApplySuccessfulPaymentModifiers();

        // Score changes only when a campaign score manager exists.
        if (CampaignScoreManager._csm != null)
            CampaignScoreManager._csm.AddToScore(500);

    }

    public void DontPayTribute()
    {
        AudioController.Play("UIClick");
        GameDataManager._gm.PayTribute(false);
        // The failure is recorded first, so the count includes this refusal. For example, with
        // failedTributesToLose at 3 and 2 earlier failures, this refusal makes 3 and ends the
        // campaign.
        if (GameDataManager._gm.FailedPayments() >= _manager.failedTributesToLose)
        {
            ClosePanel();
            GameOver();
        }
        else
        {
            OpenPanel(false);
        }
        // These steps run in both branches, including after GameOver has opened its dialog.
        GameDataManager._gm.TurnBlockedByTribute(false);
        TacticalGUIManager.tgm.UpdateNewTurnButton();
        TacticalGUIManager.tgm.tributeTimerUI.UpdateTributesCounter();

        _manager.ApplyFailedPaymentModifiers();

        if (CampaignScoreManager._csm != null)
            CampaignScoreManager._csm.AddToScore(-500);
    }

    public void GameOver()
    {
        string text = "You failed Sergeant. The campaign is over and you're taken away in chains. Such a classic. Return to main menu or exit the game?";
        // The dialog reports the player's choice to OnGameOver.
        TacticalGUIManager.tgm.dialogBox.InitDialog(text, OnGameOver);
        // Marks the selected save slot as a failed campaign.
        SaveLoadManager._slm.selectedSlot.gameFailed = true;
    }

    public void OnGameOver(bool mainMenu)
    {

        // true returns to the main menu, and false exits the game.
        if(mainMenu)
        {
            TacticalMapManager.tmm.ReturnToMainMenu();
        }
        else
        {
            TacticalMapManager.tmm.ExitGame();
        }
    }

    public void ClosePanel()
    {
        AudioController.Play("UIClick");
        AudioController.Play("GenericReport");
        // Clears any tooltip left from a hovered button inside the panel.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        tributePanel.SetActive(false);
        darkPanel.Close();
    }

    #region tooltip
    public void OnPointerEnter(GameObject hovered)
    {
        string hoveredName = hovered.name;
        // Selects the tooltip by GameObject name, so scene object names must match these literals.
        // Hovered objects with other names show no tooltip.
        switch (hoveredName)
        {
            case "CloseButton":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
                break;
            case "Tribute":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Your ability to pay the next tribute, based on current province production rates.");
                break;
            case "RelationsWithCrown":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Modifier given by your relations with the Crown");
                break;
            case "PayButton":
                if (paymentMode)
                {
                    // Uses the flags from the last OpenPanel.
                    if ((afford[0] & afford[1] & afford[3] & afford[2]))
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Pay the tribute.");
                        // Previews the payment as negative temporary costs. OnPointerExit resets
                        // them.
                        TacticalGUIManager.tgm.SetTempCosts(-nextTribute[0], -nextTribute[1], -nextTribute[2], -nextTribute[3]);
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Unfortunately you can't afford the current tribute.");

                    }
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("It's not yet time to pay the tribute.");
                }
                break;
            case "DontPayButton":
                if (paymentMode)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Don't pay the tribute.");
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("It's not yet time to pay the tribute.");

                }
                break;
            case "FailedPayments":
                // "#A" is filled with the remaining allowed failures. For example, a limit of 3
                // with 1 failure shows 2.
                TacticalGUIManager.tgm.mmttp.SetTooltip("Fail #A payments more, and the campaign is over", ((_manager.failedTributesToLose - GameDataManager._gm.FailedPayments())).ToString());
                break;
        }
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        // Also clears any cost preview set while hovering the pay button.
        TacticalGUIManager.tgm.ResetTempCosts();
    }
    #endregion

    #region UTILS
    /// <summary>
    /// Returns four flags in gold, wood, stone, iron order. In payment mode current stock must be
    /// at least the tribute, so 100 gold against a 100 tribute passes. In prediction mode the
    /// surplus must be strictly positive, so a difference of 0 counts as not affordable.
    /// </summary>
    public bool[] Affordable()
    {
        bool[] affordable = new bool[4];

        if (paymentMode)
        {
            affordable[0] = GameDataManager._gm.Gold() >= nextTribute[0];
            affordable[1] = GameDataManager._gm.Wood() >= nextTribute[1];
            affordable[2] = GameDataManager._gm.Stone() >= nextTribute[2];
            affordable[3] = GameDataManager._gm.Iron() >= nextTribute[3];
        }
        else
        {
            affordable[0] = predictionDifference[0] > 0;
            affordable[1] = predictionDifference[1] > 0;
            affordable[2] = predictionDifference[2] > 0;
            affordable[3] = predictionDifference[3] > 0;
        }


        return affordable;
    }
    #endregion
}
