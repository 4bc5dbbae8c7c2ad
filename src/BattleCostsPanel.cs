/*
 * Shows what a battle or a scouting mission costs for a province and duration. OpenPanel gets the
 * costs from the map manager and also stores them there as the current battle costs. It fills the
 * four cost fields and tints red each field that cannot be paid. Only when all four can be paid
 * does it preview them as negative temporary costs. ClosePanel undoes the opening: it closes the
 * animator, clears the open flag, resets the temporary costs and puts back the saved scroll text,
 * so it relies on an earlier OpenPanel call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BattleCostsPanel : MonoBehaviour
{
    //graphic elements
    public TextMeshProUGUI title; //preparation for battle or scouting mission
    public TextMeshProUGUI goldCost;
    public TextMeshProUGUI woodCost;
    public TextMeshProUGUI stoneCost;
    public TextMeshProUGUI ironCost;
    public Animator panelAnimator;

    /// <summary>
    /// Scroll text saved when the panel opens, restored on close.
    /// </summary>
    private string storeMsg = "";

    void Start()
    {
        // The panel registers itself with the GUI manager here, so the manager reaches it only
        // after this Start has run.
        TacticalGUIManager.tgm.battleCostsUI = this;
    }
    
    //toggles this ui element and updates and opens the respective costs
    public void OpenPanel(int province, int dur, bool attacking)
    {
        panelAnimator.SetBool("open", true);
        
        TacticalGUIManager.tgm.battleCostsOpen = true;
        
        if(attacking) { title.text = "Battle costs"; }
        else { title.text = "Scouting costs"; }

        // The indexes 0 to 3 are read below as gold, wood, stone and iron. The array is saved as
        // the current costs even when it cannot be paid.
        int[] costs = TacticalMapManager.tmm.battleCosts[province].CostsPerDuration( dur, attacking);
        TacticalMapManager.tmm.currentBattleCosts = costs;

        // True only if every resource can be paid.
        bool canPay = true;

        goldCost.text = costs[0].ToString();
        woodCost.text = costs[1].ToString();
        stoneCost.text = costs[2].ToString();
        ironCost.text = costs[3].ToString();

        if (!TacticalMapManager.tmm.CheckGold(costs[0]))
        {
            // The tint goes on the Image of the text's parent. Every branch sets a colour, so red
            // left from an earlier opening is cleared.
            goldCost.transform.parent.GetComponent<Image>().color = Color.red;
            canPay = false;
        }
        else { goldCost.transform.parent.GetComponent<Image>().color = Color.white; }

        if (!TacticalMapManager.tmm.CheckWood(costs[1]))
        {
            woodCost.transform.parent.GetComponent<Image>().color = Color.red;
            canPay = false;
        }
        else { woodCost.transform.parent.GetComponent<Image>().color = Color.white; }

        if (!TacticalMapManager.tmm.CheckStone(costs[2]))
        {
            stoneCost.transform.parent.GetComponent<Image>().color = Color.red;
            canPay = false;
        }
        else { stoneCost.transform.parent.GetComponent<Image>().color = Color.white; }

        if (!TacticalMapManager.tmm.CheckIron(costs[3]))
        {
            ironCost.transform.parent.GetComponent<Image>().color = Color.red;
            canPay = false;
        }
        else { ironCost.transform.parent.GetComponent<Image>().color = Color.white; }

        if (canPay)
        {
            // Costs are negated for the preview. For example, a gold cost of 50 is shown as -50.
            TacticalGUIManager.tgm.SetTempCosts(-costs[0], -costs[1], -costs[2], -costs[3]);
            storeMsg = TacticalGUIManager.tgm.scrollUI.storeOriginal;
            TacticalGUIManager.tgm.scrollUI.SwapText(TacticalGUIManager.tgm.scrollUI.storeOriginal);
        }
        else
        {
            // The original text is kept on both paths, so ClosePanel restores it.
            storeMsg = TacticalGUIManager.tgm.scrollUI.storeOriginal;
            TacticalGUIManager.tgm.scrollUI.SwapText("Not enough resources available");
        }
    }

    //button function to close the ui element
    public void ClosePanel()
    {
        panelAnimator.SetBool("open", false);

        TacticalGUIManager.tgm.battleCostsOpen = false;

        // The temporary costs are reset on every close, including when OpenPanel set none.
        TacticalGUIManager.tgm.ResetTempCosts();

        TacticalGUIManager.tgm.scrollUI.SwapText(storeMsg);
    }
}
