/*
 * Drives the tactical-map panel that previews a pending scout, attack or reinforcement order
 * before it is confirmed. Warning chooses which of three warning markers is visible. Each Show
 * method fills the text fields, opens the panel through the animator's "open" flag and sets
 * TacticalGUIManager.tgm.actionWarningUIOpen to true. The scout and attack views also start
 * CostsBlinker, which flags resources the player cannot pay and pushes the costs into the GUI
 * manager as a temporary preview. HidePanel undoes all of this: it stops the blinking, clears the
 * temporary costs, closes the panel and clears the open flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using I2.Loc;
using UnityEngine.UI;

public class ActionWarningPanelUI : MonoBehaviour
{
    public GameObject battleWarning;
    public GameObject scoutWarning;
    public GameObject reinforcementsWarning;

    public Animator panelAnimator;
    public GameObject attackDetailsText;
    public GameObject scoutingDetailsText;

    public GameObject attackScoutingPanel;
    public GameObject reinforcementsPanel;

    public TextMeshProUGUI sourceProvince;
    public TextMeshProUGUI chance;
    public TextMeshProUGUI turns;

    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;

    string storeMsg = "";
    public Animator goldAnimator;
    public Animator woodAnimator;
    public Animator stoneAnimator;
    public Animator ironAnimator;

    public TextMeshProUGUI sourceProvinceReinforcements;
    public TextMeshProUGUI valueReinforcements;
    public TextMeshProUGUI turnsReinforcements;

    /// <summary>
    /// Shows at most one marker: -1 hides all three, 0 shows the scout marker, 1 the battle marker
    /// and 2 the reinforcements marker; any other value leaves the current markers as they are.
    /// </summary>
    public void Warning(int value)
    {
        switch (value)
        {
            default:
                break;

            case -1:
                battleWarning.SetActive(false);
                scoutWarning.SetActive(false);
                reinforcementsWarning.SetActive(false);
                break;

            case 0:
                battleWarning.SetActive(false);
                scoutWarning.SetActive(true);
                reinforcementsWarning.SetActive(false);
                break;

            case 1:
                battleWarning.SetActive(true);
                scoutWarning.SetActive(false);
                reinforcementsWarning.SetActive(false);
                break;

            case 2:
                battleWarning.SetActive(false);
                scoutWarning.SetActive(false);
                reinforcementsWarning.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Scouting view of the shared attack/scouting panel; targetProvince is not read here. The
    /// chance is printed as given, so 40 becomes "40%", and the cost labels are reset to black
    /// before the blinker re-evaluates them.
    /// </summary>
    public void ShowScouting(int sourceProvince, int targetProvince, int chance, int turns, int gold, int wood, int stone, int iron)
    {
        attackDetailsText.SetActive(false);
        scoutingDetailsText.SetActive(true);

        this.sourceProvince.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(sourceProvince));
        this.chance.text = chance + "%";
        this.turns.text = turns + " " + LocalizationManager.GetTranslation("turns");

        panelAnimator.SetBool("open", true);

        attackScoutingPanel.SetActive(true);
        reinforcementsPanel.SetActive(false);

        this.gold.text = gold.ToString();
        this.wood.text = wood.ToString();
        this.stone.text = stone.ToString();
        this.iron.text = iron.ToString();

        this.gold.color = Color.black;
        this.wood.color = Color.black;
        this.stone.color = Color.black;
        this.iron.color = Color.black;

        StartCoroutine(CostsBlinker(gold, wood, stone, iron));

        TacticalGUIManager.tgm.actionWarningUIOpen = true;
    }

    /// <summary>
    /// Attack view of the same panel. The turn label uses the singular key for any value up to 1,
    /// so 3 gives "3 turns" and 1 gives "1 turn".
    /// </summary>
    public void ShowAttack(int sourceProvince, int targetProvince, int chance, int turns, int gold, int wood, int stone, int iron)
    {
        attackDetailsText.SetActive(true);
        scoutingDetailsText.SetActive(false);

        this.sourceProvince.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(sourceProvince));

        if(turns > 1)
            this.turns.text = turns + " " + LocalizationManager.GetTranslation("turns");
        else this.turns.text = turns + " " + LocalizationManager.GetTranslation("turn");

        // The odds are only revealed once the target's defense has been scouted. A positive value
        // gets an explicit sign, so 15 shows "+15%", while 0 shows "0%" and -10 shows "-10%".
        if (ProvinceAccess.pa.ProvinceDefenseScouted(targetProvince))
        {
            if (chance <= 0)
                this.chance.text = chance + "%";
            else this.chance.text = "+" + chance + "%";
        }
        else this.chance.text = LocalizationManager.GetTranslation("Unscouted");
        panelAnimator.SetBool("open", true);

        attackScoutingPanel.SetActive(true);
        reinforcementsPanel.SetActive(false);

        this.gold.text = gold.ToString();
        this.wood.text = wood.ToString();
        this.stone.text = stone.ToString();
        this.iron.text = iron.ToString();

        this.gold.color = Color.black;
        this.wood.color = Color.black;
        this.stone.color = Color.black;
        this.iron.color = Color.black;

        StartCoroutine(CostsBlinker(gold, wood, stone, iron));

        TacticalGUIManager.tgm.actionWarningUIOpen = true;
    }

    /// <summary>
    /// After a 0.1 second delay, each resource animator blinks when TacticalMapManager reports that
    /// the matching amount cannot be paid, and stops blinking otherwise.
    /// </summary>
    IEnumerator CostsBlinker(int gold, int wood, int stone, int iron)
    {
        yield return new WaitForSeconds(0.1f);

        if (!TacticalMapManager.tmm.CheckGold(gold))
        {
            goldAnimator.SetBool("blink", true);
        }
        else goldAnimator.SetBool("blink", false);

        if (!TacticalMapManager.tmm.CheckWood(wood))
        {
            woodAnimator.SetBool("blink", true);
        }
        else woodAnimator.SetBool("blink", false);

        if (!TacticalMapManager.tmm.CheckStone(stone))
        {
            stoneAnimator.SetBool("blink", true);
        }
        else stoneAnimator.SetBool("blink", false);

        if (!TacticalMapManager.tmm.CheckIron(iron))
        {
            ironAnimator.SetBool("blink", true);
        }
        else ironAnimator.SetBool("blink", false);

        // Costs are passed negated, so a preview of 50 gold is registered as -50; HidePanel clears
        // it through ResetTempCosts.
        TacticalGUIManager.tgm.SetTempCosts(-gold, -wood, -stone, -iron);
    }

    /// <summary>
    /// Reinforcement view: hides the attack/scouting section and shows the reinforcement one. The
    /// bonus always gets a "+" sign, so 20 becomes "+20%". No costs are previewed here.
    /// </summary>
    public void ShowReinforcements(int sourceProvince, int targetProvince, int value, int turns)
    {
        this.sourceProvinceReinforcements.text = LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(sourceProvince));
        this.valueReinforcements.text = "+" + value + "%";

        if(turns > 1)
            this.turnsReinforcements.text = turns + " " + LocalizationManager.GetTranslation("turns");
        else this.turnsReinforcements.text = turns + " " + LocalizationManager.GetTranslation("turn");
        
        panelAnimator.SetBool("open", true);

        attackScoutingPanel.SetActive(false);
        reinforcementsPanel.SetActive(true);

        TacticalGUIManager.tgm.actionWarningUIOpen = true;
    }

    /// <summary>
    /// Closing counterpart to the three Show methods; it leaves the blink animators off, the
    /// temporary costs reset and the open flag cleared.
    /// </summary>
    public void HidePanel()
    {
        goldAnimator.SetBool("blink", false);
        woodAnimator.SetBool("blink", false);
        stoneAnimator.SetBool("blink", false);
        ironAnimator.SetBool("blink", false);

        TacticalGUIManager.tgm.ResetTempCosts();
        TacticalGUIManager.tgm.scrollUI.SwapText(storeMsg);
        panelAnimator.SetBool("open", false);
        TacticalGUIManager.tgm.actionWarningUIOpen = false;
    }
}
