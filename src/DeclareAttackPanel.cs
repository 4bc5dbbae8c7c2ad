/*
 * Runs a modal panel that confirms either an attack or a scouting mission from one province to
 * another. Start registers the panel with TacticalGUIManager, wires its buttons and hover
 * tooltips, and hides it. OpenPanel fills the title, names, logos, timer and modifier from
 * GameDataManager province data and the attack flag. The panel is left through ClosePanel, or
 * through LaunchAttack, which dispatches the action and marks it launched so ClosePanel skips
 * restarting the targeting marker, then spends the battle costs. The hover handlers read the
 * defending province, so they rely on OpenPanel having run.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DG.Tweening;
using UnityEngine.EventSystems;

public class DeclareAttackPanel : MonoBehaviour
{
    /// <summary>
    /// Looked up by OpenPanel from the IDs it is given.
    /// </summary>
    Province attacking;
    Province defending;
    public TextMeshProUGUI title;
    public TextMeshProUGUI attackerName;
    public TextMeshProUGUI defenderName;
    public Image attackerLogo;
    public Image defenderLogo;
    public TextMeshProUGUI timer;
    public TextMeshProUGUI modifier;
    public Button closeButton;
    public Button attackButton;
    public DarkPanelManager darkPanel;
    public Image scoutedStatus;
    public Image attackArrowBubble;
    public Image attackModBubble;

    /// <summary>
    /// True for a fight and false for scouting; it picks the tooltips, the title, the modifier
    /// format and which marker ClosePanel restarts.
    /// </summary>
    bool attack;
    /// <summary>
    /// Reset by each OpenPanel and set by LaunchAttack before it calls ClosePanel.
    /// </summary>
    bool actionLaunched;

    // Use this for initialization
    void Start ()
    {
        // Lets other code reach this panel through TacticalGUIManager.tgm.dap.
        TacticalGUIManager.tgm.dap = this;

        closeButton.onClick.AddListener(() =>
        {
            ClosePanel();
        });

        attackButton.onClick.AddListener(() =>
        {
            LaunchAttack();
        });

        // OnPointerEnter switches on the hovered object's name, so these objects must be named
        // Close, Attack, ScoutedStatus, AttackTotal or TurnsToReach to get a tooltip.
        MouserPointerHandler.mph.AddMouseTracker(closeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(attackButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(scoutedStatus.gameObject, OnPointerEnter, OnPointerExit);
        // The hover areas are the grandparents of the modifier and timer texts, not the texts
        // themselves.
        MouserPointerHandler.mph.AddMouseTracker(modifier.transform.parent.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(timer.transform.parent.parent.gameObject, OnPointerEnter, OnPointerExit);

        transform.position = new Vector2(0, 55);
        // Setup runs once; after that the panel stays hidden until OpenPanel activates it.
        gameObject.SetActive(false);
    }
    public void OnPointerEnter(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Close":
                closeButton.GetComponent<Animator>().SetBool("hover", true);
                if (attack)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Abort combat action");
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Call back the scouts!");
                }
                break;
            case "Attack":
                if (attack)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Fight!");
                }
                else
                {
                    // Status 2 is the fully scouted state, matching the ScoutedStatus tooltips
                    // below.
                    if (defending.scoutedStatus != 2)
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Send the scouts!");
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Province already scouted");
                    }
                }
                break;
            case "ScoutedStatus":
                switch (defending.scoutedStatus)
                {
                    case 0:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Unscouted province");
                        break;
                    case 1:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Partially scouted province");
                        break;
                    case 2:
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Scouted province");
                        break;
                }
                break;
            case "AttackTotal":
                if (attack)
                {
                    // Element 1 of statsScouted decides whether the combat modifier has any
                    // intelligence behind it.
                    if (defending.scoutingResults.statsScouted[1])
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Combat modifier");
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("No intelligence available yet");
                    }
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Scout's chance of success");
                }
                break;
            case "TurnsToReach":
                TacticalGUIManager.tgm.mmttp.SetTooltip("Turns until contact with the enemy");
                break;
        }
    }
    public void OnPointerExit(GameObject hovered)
    {
        switch (hovered.name)
        {
            case "Close":
                closeButton.GetComponent<Animator>().SetBool("hover", false);
                break;
        }
        // The tooltip is hidden for every hovered object; only Close also has an animator to
        // reset.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }


    /// <summary>
    /// Opens the Declare Attack Panel for a new attack declaration.
    /// </summary>
    /// <param name="attacker">ID of the Attacking Province.</param>
    /// <param name="defender">ID of the Defending Province.</param>
    /// <param name="time">Time (in turns) the attacker has to arrive on the defender.</param>
    /// <param name="mod">Combat modifier for the final value of a single attack.</param>
    public void OpenPanel(int attacker, int defender, int time, int mod, bool attack)
    {
        AudioController.Play("BattleReport");
        actionLaunched = false;

        // Ends the current marker and stores this pair so the later launch or re-arm acts on it.
        TacticalMapManager.tmm.asm.EndMarker();
        TacticalMapManager.tmm.asm.sourceID = attacker;
        TacticalMapManager.tmm.asm.targetID = defender;

        this.attack = attack;

        attacking = GameDataManager._gm.GetProvince(attacker);
        defending = GameDataManager._gm.GetProvince(defender);

        attackerName.text = I2.Loc.LocalizationManager.GetTranslation(attacking.provinceName);
        defenderName.text = I2.Loc.LocalizationManager.GetTranslation(defending.provinceName);

        timer.text = time.ToString();

        if (attack)
        {
            if (ProvinceAccess.pa.ProvinceDefenseScouted(defender))
            {
                // In attack mode, 15 shows "+15%", -10 shows "-10%" and 0 shows "0%"; in scouting
                // mode the chance is shown without a plus sign.
                if (mod > 0)
                {
                    modifier.text = "+" + mod.ToString() + "%";
                }
                else
                {
                    modifier.text = mod.ToString() + "%";
                }
            }
            else
            {
                // The attack modifier stays hidden until the defender's defense has been scouted.
                modifier.text = "?";
            }

        }
        else
        {
            modifier.text = mod.ToString() + "%";
        }
        

        scoutedStatus.sprite = Ico._i.ScoutedStatus(defending.scoutedStatus);

        if (attack)
        {
            title.text = I2.Loc.LocalizationManager.GetTranslation("Fight for the province");
        }
        else
        {
            title.text = I2.Loc.LocalizationManager.GetTranslation("Scout the province");
        }

        attackerLogo.sprite = Ico._i.Faction(attacking.provinceOwner);

        if (defending.scoutingResults.settlementScouted)
        {
            defenderLogo.sprite = Ico._i.Faction(defending.provinceOwner);
        }
        else
        {
            // Until the settlement is scouted, faction icon 3 is shown in place of the real
            // owner's logo.
            defenderLogo.sprite = Ico._i.Faction(3);
        }

        TacticalGUIManager.tgm.declareAttackOpen = true;
        gameObject.SetActive(true);
        darkPanel.Open();
    }


    /// <summary>
    /// Closes Declare Attack Panel.
    /// </summary>
    public void ClosePanel()
    {
        gameObject.SetActive(false);

        TacticalGUIManager.tgm.declareAttackOpen = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        darkPanel.Close();

        // Closing without launching restarts the attack or scout marker at the defending province,
        // depending on the mode.
        if (!actionLaunched)
        {
            if (attack)
            {
                TacticalMapManager.tmm.asm.StartAttackMarker(defending.provinceID);
            }
            else
            {
                TacticalMapManager.tmm.asm.StartScoutMarker(defending.provinceID);
            }
        }
    }

    public void LaunchAttack()
    {
        TacticalMapManager.tmm.asm.LaunchAttackScouting(attack, false);
        // Set before ClosePanel so that closing does not restart the marker.
        actionLaunched = true;
        ClosePanel();
        TacticalGUIManager.tgm.provincePanelUI.ClosePanel();

        // Opens the ongoing-actions UI, or refreshes it if it is already open.
        if (!TacticalGUIManager.tgm.ongoingUIOpen)
        {
            TacticalGUIManager.tgm.ongoingUI.OpenPanel();
        }
        else
        {
            TacticalGUIManager.tgm.ongoingUI.RefreshElements();
        }

        TacticalGUIManager.tgm.mlm.HidePlayerLabels();

        // Four entries are read, so currentBattleCosts must hold at least four values.
        int[] cost = TacticalMapManager.tmm.currentBattleCosts;

        TacticalMapManager.tmm.SpendResources(cost[0], cost[1], cost[2], cost[3]);
    }
}
