/*
 * A UI row on the tactical map for one pending action: an attack, scouting, HQ move or
 * reinforcement. It shows the two provinces, their owner faction icons, a progress bar with a
 * marker, and the turns left. Init wires hover tracking and the resolve click. Activate fills the
 * row from an AttackScoutAction and stores it in thisAction, which every later handler reads, so
 * Activate must run before any click or hover reaches the row. Aborting goes through a
 * confirmation dialog to ConfirmAbort, which removes the action and undoes its map effect.
 * ResolveAction either finishes a move, starts a battle or opens the scout report.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;
using HardCodeLab.TutorialMaster;
using I2.Loc;

public class AttackActionProgressElement : MonoBehaviour
{
    public TextMeshProUGUI title;
    /// <summary>
    /// Set true by Activate and false by Deactivate, so it tracks whether the row is shown.
    /// </summary>
    public bool isActive = false;
    public Image attacker, defender;
    public Image progressMarker;
    public Image progressBar;
    public Image progressBarFrame;
    /// <summary>
    /// Copied from the action in Activate to draw the bar; the tooltips read thisAction directly
    /// instead.
    /// </summary>
    public int turnsTotal, turnsLeft;
    public TextMeshProUGUI duration;
    public Button abortAction;
    public bool attack;
    public AttackScoutAction thisAction;
    public Button resolveButton;
    public RectTransform darkerPanel;
    bool animInit;
    bool movingHQ;
    /// <summary>
    /// Filled by CalculateEconomyModifiers and then copied into BattleModifiersManager just before
    /// a battle opens.
    /// </summary>
    public float goldModifier;
    public int woodBonus, stoneBonus, ironBonus;

    /// <summary>
    /// Registers each element with the pointer handler so hovering calls OnPointerEnter and
    /// OnPointerExit with that GameObject. Those handlers switch on the object's name, so scene
    /// object names must match their case labels. Init should run once per row, since each call
    /// adds another resolve listener.
    /// </summary>
    public void Init()
    {
        MouserPointerHandler.mph.AddMouseTracker(abortAction.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(progressMarker.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(progressBar.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(progressBarFrame.gameObject, OnPointerEnter, OnPointerExit);
        // The duration text's grandparent is tracked, not the text itself, so hovering anywhere on
        // that container triggers the tooltip.
        MouserPointerHandler.mph.AddMouseTracker(duration.transform.parent.parent.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(attacker.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(defender.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(resolveButton.gameObject, OnPointerEnter, OnPointerExit);

        resolveButton.onClick.AddListener(delegate { ResolveAction(); });
    }

    /// <summary>
    /// Rebuilds every visual from the given action, so one row can be reused for different actions.
    /// Each branch sets both the active and inactive states for that reason.
    /// </summary>
    public void Activate(AttackScoutAction input)
    {
        thisAction = input;
        if (input.movingHQ || input.sendingReinforcements)
        {
            title.text = LocalizationManager.GetTranslation("#A vs #B").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(input.sourceProvince))).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(input.targetProvince)));
        }
        else
        {
            title.text = LocalizationManager.GetTranslation("#A vs #B").Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(input.sourceProvince))).Replace("#B", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(input.targetProvince)));
        }
        // Owner ids 0, 1 and 2 choose the faction icon. Any other id leaves the sprite from the
        // previous Activate in place.
        switch (ProvinceAccess.pa.GetOwner(input.sourceProvince))
        {
            case 0:
                attacker.sprite = Ico._i.Faction(Faction.REBELS);
                break;
            case 1:
                attacker.sprite = Ico._i.Faction(Faction.KOTH);
                break;
            case 2:
                attacker.sprite = Ico._i.Faction(Faction.KROVAN);
                break;
        }
        switch (ProvinceAccess.pa.GetOwner(input.targetProvince))
        {
            case 0:
                defender.sprite = Ico._i.Faction(Faction.REBELS);
                break;
            case 1:
                defender.sprite = Ico._i.Faction(Faction.KOTH);
                break;
            case 2:
                defender.sprite = Ico._i.Faction(Faction.KROVAN);
                break;
        }
        turnsTotal = input.turnsDuration;
        turnsLeft = input.turnsLeft;

        // Shows the remaining turns followed by the translated suffix, for example "3 t.".
        duration.text = turnsLeft + " " + LocalizationManager.GetTranslation("t.");
        if (input.isRiot)
        {
            progressMarker.gameObject.SetActive(false);
        }
        else
        {
            progressMarker.gameObject.SetActive(true);
        }
        // Clears the runtime listener from any earlier Activate, so a reused row runs AbortAction
        // once per click.
        abortAction.onClick.RemoveAllListeners();
        abortAction.onClick.AddListener(delegate { AbortAction(); });
        // Fills the bar by the elapsed fraction. With 4 turns total and 1 left, the fill is (4 −
        // 1) / 4 = 0.75. The float casts keep the division from truncating to 0.
        progressBar.fillAmount = (float)(turnsTotal - turnsLeft) / (float)turnsTotal;
        // Hostile actions are started by the other side, so the player gets no abort button for
        // them.
        if (input.hostile)
        {
            abortAction.gameObject.SetActive(false);
        }
        else
        {
            abortAction.gameObject.SetActive(true);
        }

        // Marker icon priority is HQ move, then reinforcements, then action type. Every type other
        // than SCOUTING gets the military icon.
        if (input.movingHQ)
        {
            progressMarker.sprite = Ico._i.actionIcon["Heimer"];
        }
        else if (input.sendingReinforcements)
        {
            progressMarker.sprite = Ico._i.actionIcon["Reinforcements"];
        }
        else
        {
            if (input.type == ScoutModel.ActionType.SCOUTING)
            {
                progressMarker.sprite = Ico._i.actionIcon["Scouts"];
            }
            else
            {
                progressMarker.sprite = Ico._i.actionIcon["Military"];
            }
        }
        // Places the marker at the end of the filled part of the bar. A bar 200 wide at fill 0.75
        // puts it at x = 150. This depends on fillAmount having been set above.
        progressMarker.rectTransform.anchoredPosition = new Vector2(progressBar.rectTransform.sizeDelta.x * progressBar.fillAmount, 0f);
        // A ready action dims the row and shows the resolve button. The button's icon checks
        // MILITARY explicitly, and any other type falls through to the scouts icon.
        if (input.ready)
        {
            darkerPanel.gameObject.SetActive(true);
            resolveButton.gameObject.SetActive(true);
            if (input.movingHQ)
            {
                resolveButton.image.sprite = Ico._i.actionIcon["Heimer"];
            }
            else if (input.sendingReinforcements)
            {
                resolveButton.image.sprite = Ico._i.actionIcon["Reinforcements"];
            }
            else if (input.type == ScoutModel.ActionType.MILITARY)
            {
                resolveButton.image.sprite = Ico._i.actionIcon["Military"];

                // While a tutorial plays, the resolve button is handed to MainMapTutorial as its
                // runtime target.
                if (TutorialMaster.tutorial.isPlaying)
                    MainMapTutorial._mmt.runtimeObject = resolveButton.gameObject;
            }
            else
            {
                resolveButton.image.sprite = Ico._i.actionIcon["Scouts"];

                if (TutorialMaster.tutorial.isPlaying)
                    MainMapTutorial._mmt.runtimeObject = resolveButton.gameObject;
            }
        }
        else
        {
            darkerPanel.gameObject.SetActive(false);
            resolveButton.gameObject.SetActive(false);
        }
        // Runs after the riot check, so this is what finally decides the marker's visibility: 0 or
        // fewer turns left hides it.
        if (turnsLeft <= 0)
        {
            progressMarker.gameObject.SetActive(false);
        }
        else
        {
            progressMarker.gameObject.SetActive(true);
        }
        // The row is shown only after all fields are filled.
        gameObject.SetActive(true);
        isActive = true;
        
    }

    /// <summary>
    /// Hides the row but keeps thisAction, so it must be activated again before use.
    /// </summary>
    public void Deactivate()
    {
        isActive = false;
        gameObject.SetActive(false);
    }
    /// <summary>
    /// Picks the dialog text with the same priority as Activate: HQ move, reinforcements, military,
    /// then scouting. Only the military and scouting texts fill #A with the difficulty's battle
    /// cost refund. Every branch routes the answer to ConfirmAbort.
    /// </summary>
    public void AbortAction()
    {
        if (thisAction.movingHQ)
        {
            TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you wanna go back to the starting province, Sir?", ConfirmAbort);
        }
        else if (thisAction.sendingReinforcements)
        {
            TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you wanna call back the reinforcements, Sir?", ConfirmAbort);
        }
        else if (thisAction.type == ScoutModel.ActionType.MILITARY)
        {
            TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you want to abort this combat action, Sir? (Battle costs refund: #A%)", new string[] { Difficulty.diff.mods.battleCostsRefunds.ToString() }, ConfirmAbort);
        }
        else
        {
            TacticalGUIManager.tgm.dialogBox.InitDialog("Sir, are you sure you want to call back the scouts, Sir? (Battle costs refund: #A%)", new string[] { Difficulty.diff.mods.battleCostsRefunds.ToString() }, ConfirmAbort);

        }
    }
    /// <summary>
    /// A declined dialog does nothing.
    /// </summary>
    public void ConfirmAbort(bool confirm)
    {
        if (confirm)
        {
            // The action is removed both from the global list, by id, and from its source
            // province's own list.
            GameDataManager._gm.RemoveAction(thisAction.actionID);
            
            GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);
            // The ongoing-actions panel stays open only while its list has more than one entry;
            // otherwise it closes.
            if (TacticalGUIManager.tgm.ongoingUIOpen)
            {
                if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
                    TacticalGUIManager.tgm.ongoingUI.RefreshElements();
                else
                    TacticalGUIManager.tgm.ongoingUI.ClosePanel();

            }
            // Undoes the action's map effect by kind. The HQ marker returns to the source
            // province, reinforcement troops are restored there, and any other kind is handed to
            // AbortAttackScouting.
            if (thisAction.movingHQ)
            {
                TacticalMapManager.tmm.RelocateHQMarker(thisAction.sourceProvince);
            }
            else if (thisAction.sendingReinforcements)
            {
                GameDataManager._gm.GetProvince(thisAction.sourceProvince).RestoreTroopsOut();
            }
            else
            {
                TacticalMapManager.tmm.asm.AbortAttackScouting(thisAction);
            }
        }

    }
    /// <summary>
    /// Called by the resolve button. HQ moves and reinforcements finish here. Military actions open
    /// the battle panel, and scouting opens the report.
    /// </summary>
    public void ResolveAction()
    {
        if (thisAction.movingHQ)
        {
            // The HQ move branch opens the target province's panel and removes the action from
            // game data, from the ready list and from the source province. It then refreshes the
            // ongoing panel the same way ConfirmAbort does.
            StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
            TacticalGUIManager.tgm.provinceGUI.OpenPanel(thisAction.targetProvince);
            GameDataManager._gm.RemoveAction(thisAction.actionID);
            TacticalMapManager.tmm.RemoveActionReady(thisAction.actionID);
            GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);
            if (TacticalGUIManager.tgm.ongoingUIOpen)
            {
                if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
                    TacticalGUIManager.tgm.ongoingUI.RefreshElements();
                else
                    TacticalGUIManager.tgm.ongoingUI.ClosePanel();
            }
            // Passing null only hides the tooltip and skips the province blink reset.
            OnPointerExit(null);
            return;
        }

        // This branch is step for step the same as the HQ move branch above.
        if (thisAction.sendingReinforcements)
        {
            StartCoroutine(ProvincesLabelsUI._manager.RefreshLabels());
            TacticalGUIManager.tgm.provinceGUI.OpenPanel(thisAction.targetProvince);
            GameDataManager._gm.RemoveAction(thisAction.actionID);
            TacticalMapManager.tmm.RemoveActionReady(thisAction.actionID);
            GameDataManager._gm.GetProvince(thisAction.sourceProvince).RemoveAction(thisAction);
            if (TacticalGUIManager.tgm.ongoingUIOpen)
            {
                if (TacticalGUIManager.tgm.ongoingUI.actions.Count > 1)
                    TacticalGUIManager.tgm.ongoingUI.RefreshElements();
                else
                    TacticalGUIManager.tgm.ongoingUI.ClosePanel();
            }
            OnPointerExit(null);

            return;
        }
        // Copies the action's settings into a new Battle. Whether the leader is in command comes
        // from BattleModifiersManager's current state, and the action's percentage becomes the
        // battle modifier. Unlike the move branches, this branch does not remove the action.
        if (thisAction.type == ScoutModel.ActionType.MILITARY)
        {
            Battle b = new Battle();
            b.asa = thisAction;
            b.costs = thisAction.costs;
            b.heimerIsLeading = BattleModifiersManager._bmm.isHeimerInCommand;
            b.voluntary = thisAction.voluntary;
            b.toPreventEvent = thisAction.toPreventEvent;
            b.attackingProvince = thisAction.sourceProvince;
            b.defendingProvince = thisAction.targetProvince;
            b.hostile = thisAction.hostile;
            b.riot = thisAction.isRiot;
            b.modifier = thisAction.percentage;

            // The economy modifiers must be written to BattleModifiersManager before CurrentBattle
            // and OpenPanel, so the battle starts with this province's bonuses.
            CalculateEconomyModifiers(b.attackingProvince);
            BattleModifiersManager._bmm.goldModifier = goldModifier;
            BattleModifiersManager._bmm.woodBonus = woodBonus;
            BattleModifiersManager._bmm.stoneBonus = stoneBonus;
            BattleModifiersManager._bmm.ironBonus = ironBonus;

            GameDataManager._gm.CurrentBattle(b);
            TacticalGUIManager.tgm.fullBattlePanelUI.OpenPanel();
            

        }
        else
        {
            // The action is passed along so the scout panel can work with it. The row itself
            // removes nothing here.
            TacticalGUIManager.tgm.scoutUI.OpenPanel(thisAction.targetProvince, true, thisAction);
            OnPointerExit(null);
        }
    }
    public void CancelAction()
    {

    }

    /// <summary>
    /// Converts the source province's production into battle modifiers. Wood, stone and iron use
    /// integer division, so each full 50 adds 1: 120 wood gives 2, and 49 gives 0. Gold is divided
    /// by 50 and then by 100, so 250 gold gives 0.05.
    /// </summary>
    public void CalculateEconomyModifiers(int source)
    {

        goldModifier = (ProvinceAccess.pa.GetGoldProduction(source) / 50) / 100f;

        woodBonus = ProvinceAccess.pa.GetWoodProduction(source) / 50;

        stoneBonus = ProvinceAccess.pa.GetStoneProduction(source) / 50;

        ironBonus = (ProvinceAccess.pa.GetIronProduction(source)) / 50;
    }
    /// <summary>
    /// Chooses the tooltip by the hovered object's name. Names with no matching case show nothing.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {

        switch (hovered.name)
        {
            case "AbortAttack":
                if (thisAction.movingHQ)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("I changed my mind, let's head back to #A", new string[] { ProvinceAccess.pa.GetName(thisAction.sourceProvince) });
                }
                else if (thisAction.sendingReinforcements)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Call back those damned reinforcements, now!");
                }
                else
                {
                    if (thisAction.type == ScoutModel.ActionType.MILITARY)
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Abort attack, now!!");
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Call back those damned scouts!");
                    }

                }
                break;
            case "Attacker":
                TacticalGUIManager.tgm.mmttp.SetTooltip(ProvinceAccess.pa.GetName(thisAction.sourceProvince));
                // Makes the source province blink on the map; OnPointerExit clears the flag for
                // the same name.
                TacticalMapManager.tmm.provincesSprites[thisAction.sourceProvince].GetComponent<Animator>().SetBool("blinkRed", true);
                break;
            case "Defender":
                TacticalGUIManager.tgm.mmttp.SetTooltip(ProvinceAccess.pa.GetName(thisAction.targetProvince));
                TacticalMapManager.tmm.provincesSprites[thisAction.targetProvince].GetComponent<Animator>().SetBool("blinkRed", true);
                break;
            case "Marker":
                if (thisAction.turnsLeft > 0)
                {
                    // Shows the share of turns already spent. With 1 of 4 turns left, this is 100
                    // − 25 = 75. The result is clamped to 0–100.
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Action progress: #A%", new string[] { Mathf.Clamp((int)(100f - (float)thisAction.turnsLeft / (float)thisAction.turnsDuration * 100f), 0, 100).ToString() });
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Action completed");
                }
                break;
            case "TimerIcon":
                if (thisAction.movingHQ || thisAction.sendingReinforcements)
                {
                    // Both the turns left and the total are passed, to fill #A and #B.
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Turns until arrival: #A#B", new string[] { thisAction.turnsLeft.ToString(), thisAction.turnsDuration.ToString() });
                }
                else
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Turns until contact with enemy: #A#B", new string[] { thisAction.turnsLeft.ToString(), thisAction.turnsDuration.ToString() });
                }
                //turns left of travel - contact with enemy
                break;

            case "ResolveButton":
                if (thisAction.movingHQ || thisAction.sendingReinforcements)
                {
                    TacticalGUIManager.tgm.mmttp.SetTooltip("Go to province.");
                }
                else
                {
                    if (thisAction.type == ScoutModel.ActionType.MILITARY)
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Fight!");
                    }
                    else
                    {
                        TacticalGUIManager.tgm.mmttp.SetTooltip("Get the scouts report.");
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Always hides the tooltip. Only Attacker and Defender need extra cleanup, because only they
    /// started a blink in OnPointerEnter.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        if (hovered != null)
        {
            switch (hovered.name)
            {
                case "Attacker":
                    TacticalMapManager.tmm.provincesSprites[thisAction.sourceProvince].GetComponent<Animator>().SetBool("blinkRed", false);
                    break;
                case "Defender":
                    TacticalMapManager.tmm.provincesSprites[thisAction.targetProvince].GetComponent<Animator>().SetBool("blinkRed", false);
                    break;
            }
        }

    }
}
