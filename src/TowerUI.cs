/*
 * Drives the floating control panel for whichever tower the player has selected. OpenPanel stores
 * the tower in ownerTower and rebuilds every button, icon, lock and pip from that tower's state.
 * Update then repositions the panel each frame while a tower is held, and ClosePanel clears it.
 * Button clicks call into the tower and the shared game managers, then refresh the affected part
 * of the panel. Hover callbacks, registered with the pointer tracker in Start, show or hide
 * tooltips and cost previews. They choose what to show by matching the hovered GameObject's name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Every public Button, Image, Animator and list field must be assigned in the scene before Start
/// runs, because Start dereferences all of them to attach click listeners and pointer trackers.
/// </summary>
public class TowerUI : MonoBehaviour
{
    /// <summary>
    /// Clicking this runs ClosePanel, which also deselects the tower on the map, unlike
    /// CloseWithoutDeselecting.
    /// </summary>
    public Button closePanelButton; //x

    /// <summary>
    /// Shown only while the tower is being repaired or upgraded. Both Standby and UpdateRepair
    /// toggle it, and a click calls CancelWork.
    /// </summary>
    public Button cancelWorkButton; 

    //Tower mechanisms
    public Button barrageFireButton;
    public Button stopBarrageFireButton;

    //Balloon
    public Button repairRefillBalloon;
    public Button cancelRepairRefillBalloon;

    //Upgrade buttons
    public Button damageUpgradeButton;
    public Button rangeUpgradeButton;
    public Button firerateUpgradeButton;

    //Abilities button
    public Button specialAbilitiesButton;

    //Sell Buttons
    public Button sellTowerButton;
    public Button confirmSellButton;
    public Button cancelSellButton;

    //Panel buttons
    public Button repairTowerButton;
    /// <summary>
    /// Three upgrade slots. When the tower has one possible upgrade only slot 3 is shown, and it
    /// reads possibleUpgrades[0]. When it has two, slots 1 and 2 are shown and read indices 0 and
    /// 1.
    /// </summary>
    public Button upgradeToTowerButton_1;
    public Button upgradeToTowerButton_2;
    public Button upgradeToTowerButton_3;

    /// <summary>
    /// Icon images inside the upgrade slots. They are tinted together with the slot's own button
    /// image: white when affordable, dark red when not, grey 0.4 when locked.
    /// </summary>
    public Image upgradeToTowerButton_1_image;
    public Image upgradeToTowerButton_2_image;
    public Image upgradeToTowerButton_3_image;

    public Button upgradeToTowerInfoButton_1;
    public Button upgradeToTowerInfoButton_2;
    public Button upgradeToTowerInfoButton_3;
    public Button towerSettingsButton;
    public Button officerPanelButton;

    public Button compassButton;

    //Upgrades GUI
    public List<GameObject> damageUpgrades;
    public List<GameObject> rangeUpgrades;
    public List<GameObject> fireRateUpgrades;


    //Animators
    public Animator panelAnimator;
    public Animator specialAbilitiesAnimator;
    public Animator compassAnimator;
    public Animator confirmCancelSellAnimator;

    //Tower's health
    public RectTransform healthBarTransform;

    // Tower's Abilities
    public List<KeyValuePair<Button, Image>> abilitiesAndLockets;
    public Button abilityButton_1;
    public Button abilityButton_2;
    public Button abilityButton_3;
    public Button abilityButton_4;
    public Button abilityButton_5;

    public Image ability_1_locket;
    public Image ability_2_locket;
    public Image ability_3_locket;
    public Image ability_4_locket;
    public Image ability_5_locket;

    //GUI tower panel
    public RectTransform towerUITransform;
    /// <summary>
    /// Camera for the UI layer. TowerPosition converts between its viewport and world space to keep
    /// the panel inside the visible area.
    /// </summary>
    public Camera UICamera;

    //Tower we are editing
    public TowerManager ownerTower;
    /// <summary>
    /// Fill of the health bar. UpdateHealthBar writes currentHealth / towerHealth into BarProgress.
    /// </summary>
    public _2dxFX_EnergyBar energyBar;

    /// <summary>
    /// Set both by ToggleAbilities and by AbilitiesPanel, so it follows the last open or close
    /// request.
    /// </summary>
    public bool abilitiesOpen;

    /// <summary>
    /// Tower type names the selected tower can upgrade into, taken from
    /// ownerTower.availableUpgrades in UpdateUpgradesToTowers. Click handlers and tooltips index it
    /// by slot, and it stays null until a panel has been opened.
    /// </summary>
    private List<string> possibleUpgrades;

    /// <summary>
    /// Written by UpgradeButtons and read by OnPointerEnter. They pick between the "maximum
    /// reached" tooltip and the cost tooltip for each stat upgrade button, and OpenPanel resets all
    /// six to false.
    /// </summary>
    private bool noResourcesForDamage;
    private bool maxDamageReached;
    private bool noResourcesForRange;
    private bool maxRangeReached;
    private bool noResourcesForFireRate;
    private bool maxFireRateReached;

    /// <summary>
    /// Public, but Start overwrites both with the panel's scaled size in UI world units, which
    /// TowerPosition uses for edge clamping.
    /// </summary>
    public float width, height;

    /// <summary>
    /// Offsets of the panel's visible rectangle from its pivot. They are added to the half-size on
    /// one side and subtracted on the other when TowerPosition tests the screen edges.
    /// </summary>
    public float centerX, centerY;

    /// <summary>
    /// Subtracted from the tower's world centre before projecting it to the screen.
    /// </summary>
    private float xShift, yShift;
    /// <summary>
    /// Set by TowerPosition each frame: true when the tower itself lies outside the viewport.
    /// </summary>
    private bool towerOutScreen;
    private float angleTowerPanel;

    /// <summary>
    /// True while the pointer is over the repair button on an enabled tower. UpdateRepair uses it
    /// to choose the argument passed to UpdateMaxRepairCosts.
    /// </summary>
    private bool onRepairButton;

    /// <summary>
    /// Wires the panel once: builds the ability pairs, measures the panel, attaches click
    /// listeners, hides the balloon buttons, and registers every hoverable control with the shared
    /// pointer tracker.
    /// </summary>
    private void Start()
    {
        // Order matters: the list position is the slot index used by UpdateAbilities and
        // ClickOnAbility.
        abilitiesAndLockets = new List<KeyValuePair<Button, Image>>();
        abilitiesAndLockets.Add(new KeyValuePair<Button, Image>(abilityButton_1, ability_1_locket));
        abilitiesAndLockets.Add(new KeyValuePair<Button, Image>(abilityButton_2, ability_2_locket));
        abilitiesAndLockets.Add(new KeyValuePair<Button, Image>(abilityButton_3, ability_3_locket));
        abilitiesAndLockets.Add(new KeyValuePair<Button, Image>(abilityButton_4, ability_4_locket));
        abilitiesAndLockets.Add(new KeyValuePair<Button, Image>(abilityButton_5, ability_5_locket));

        // The scaled size of the panel. For example, a sizeDelta of 400 by 300 at scale 0.01 gives
        // width 4 and height 3 in UI world units.
        width = towerUITransform.sizeDelta[0] * towerUITransform.localScale.x;
        height = towerUITransform.sizeDelta[1] * towerUITransform.localScale.y;
        //Balloon functionalities
        repairRefillBalloon.onClick.AddListener(() => { StartBalloonRefillReturn(); });
        cancelRepairRefillBalloon.onClick.AddListener(() => { CancelBalloonRefillReturn(); });

        //Artillery unique features
        barrageFireButton.onClick.AddListener(() => { SetBarrageFirePoint(); });
        stopBarrageFireButton.onClick.AddListener(() => { CancelBarrageFirePoint(); });

        closePanelButton.onClick.AddListener(() => { ClosePanel(); });

        cancelWorkButton.onClick.AddListener(() => { CancelWork(); });

        repairTowerButton.onClick.AddListener(() => { StartRepairTower(); });

        specialAbilitiesButton.onClick.AddListener(() => { ToggleAbilities(); });

        compassButton.onClick.AddListener(() => { CenterTower(); });

        repairRefillBalloon.gameObject.SetActive(false);
        cancelRepairRefillBalloon.gameObject.SetActive(false);

        sellTowerButton.onClick.AddListener(() => { SellTower(); });
        confirmSellButton.onClick.AddListener(() => { ConfirmSellTower(); });
        cancelSellButton.onClick.AddListener(() => { CancelSellTower(); });

        damageUpgradeButton.onClick.AddListener(() => { UpgradeDamage(); });
        rangeUpgradeButton.onClick.AddListener(() => { UpgradeRange(); });
        firerateUpgradeButton.onClick.AddListener(() => { UpgradeFireRate(); });

        // Info button 3 and upgrade button 3 use index 0 because slot 3 is only shown when there
        // is a single possible upgrade, which sits at index 0.
        upgradeToTowerInfoButton_1.onClick.AddListener(() => { TowerEncyclopedia(0); });
        upgradeToTowerInfoButton_2.onClick.AddListener(() => { TowerEncyclopedia(1); });
        upgradeToTowerInfoButton_3.onClick.AddListener(() => { TowerEncyclopedia(0); });

        upgradeToTowerButton_1.onClick.AddListener(() => { UpgradeToTower(0); });
        upgradeToTowerButton_2.onClick.AddListener(() => { UpgradeToTower(1); });
        upgradeToTowerButton_3.onClick.AddListener(() => { UpgradeToTower(0); });

        // Each button passes its slot number 0 to 4. That number indexes availableAbilities for
        // normal towers, or selects the temple power for Magic towers.
        abilityButton_1.onClick.AddListener(() => { ClickOnAbility(0); });
        abilityButton_2.onClick.AddListener(() => { ClickOnAbility(1); });
        abilityButton_3.onClick.AddListener(() => { ClickOnAbility(2); });
        abilityButton_4.onClick.AddListener(() => { ClickOnAbility(3); });
        abilityButton_5.onClick.AddListener(() => { ClickOnAbility(4); });

        towerSettingsButton.onClick.AddListener(() => { OpenSettings(); });

        // Tooltips activation
        MouserPointerHandler.mph.AddMouseTracker(repairRefillBalloon.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelRepairRefillBalloon.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(barrageFireButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(stopBarrageFireButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(damageUpgradeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(firerateUpgradeButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rangeUpgradeButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(closePanelButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(specialAbilitiesButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sellTowerButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(repairTowerButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerButton_1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerButton_2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerButton_3.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerInfoButton_1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerInfoButton_2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(upgradeToTowerInfoButton_3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(towerSettingsButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(officerPanelButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(compassButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(confirmSellButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelSellButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(healthBarTransform.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(closePanelButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(cancelWorkButton.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(abilityButton_1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(abilityButton_2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(abilityButton_3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(abilityButton_4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(abilityButton_5.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// Entry point for showing the panel for a tower. A null tower is ignored except that an open
    /// stack selector still gets closed. The refresh calls run in a set order, so that Standby and
    /// the second busy check get the last word on which buttons are usable.
    /// </summary>
    public void OpenPanel(TowerManager tower)
    {
        // The stack selector and this panel are not shown together.
        if (GUIManager.GUIMain.towerStackSelectorOpen)
            GUIManager.GUIMain.towerStackSelector.ClosePanel();
        if (tower != null)
        {
            // Clears the upgrade tooltip flags left over from a previously selected tower before
            // UpgradeButtons sets them again.
            noResourcesForRange = noResourcesForDamage = noResourcesForFireRate = false;
            maxDamageReached = maxFireRateReached = maxRangeReached = false;

            ownerTower = tower;

            UpdateAbilities();

            // Hidden up front. TowerPosition, called below, shows it again if the tower is off
            // screen.
            compassButton.gameObject.SetActive(false);

            // Artillery towers other than Bombardier get the barrage pair, chosen by
            // fixedTargetMode. Bombardier hides that pair and lets BalloonTowerUpdates decide the
            // balloon buttons. Every other category hides both pairs.
            if (ownerTower.category == "Artillery")
            {
                if (ownerTower.towerName != "Bombardier")
                {
                    if (ownerTower.artilleryManager.fixedTargetMode)
                    {
                        barrageFireButton.gameObject.SetActive(false);
                        stopBarrageFireButton.gameObject.SetActive(true);
                    }
                    else
                    {
                        barrageFireButton.gameObject.SetActive(true);
                        stopBarrageFireButton.gameObject.SetActive(false);
                    }

                    repairRefillBalloon.gameObject.SetActive(false);
                    cancelRepairRefillBalloon.gameObject.SetActive(false);
                }
                else
                {
                    barrageFireButton.gameObject.SetActive(false);
                    stopBarrageFireButton.gameObject.SetActive(false);
                    BalloonTowerUpdates();
                }
            }
            else
            {
                barrageFireButton.gameObject.SetActive(false);
                stopBarrageFireButton.gameObject.SetActive(false);
                repairRefillBalloon.gameObject.SetActive(false);
                cancelRepairRefillBalloon.gameObject.SetActive(false);
            }
            
            // Placement runs before UpdateUpgradesToTowers, and the upgrade-to-tower slots must be
            // filled before UpdateData. UpgradeTowerUpgradesButtons, which UpdateData calls, reads
            // the possibleUpgrades list cached there.
            GUIManager.GUIMain.towerStatsGUI.OpenPanel(ownerTower);
            TowerPosition();
            UpdateUpgradesToTowers();

            // UpgradeLevels also enables range and fire-rate buttons based only on level against
            // maximum. UpgradeButtons runs afterwards through UpdateData and again directly, and
            // re-applies the resource check.
            UpgradeLevels('D');
            UpgradeLevels('R');
            UpgradeLevels('F');

            UpdateData();
            UpgradeButtons();
            UpdateRepairButton();
            UpdateHealthBar();

            // Disabled towers go into standby, which locks most buttons. Enabled towers get their
            // buttons restored.
            if (tower.towerEnabled)
            {
                Standby(false);
            }
            else
            {
                Standby(true);
            }

            MainPanel(true);

            // A tower can be enabled yet still busy. This second call makes sure a repair or
            // upgrade in progress still shows the cancel button and locks the rest, overriding the
            // Standby(false) above.
            if (tower.towerBeingRepaired || tower.towerBeingUpgraded)
            {
                Standby(true);
            }

            // Tells the shared GUI manager the tower menu is open, after the panel has been
            // filled.
            GUIManager.GUIMain.OpenTowerMenu();
        }
    }

    /// <summary>
    /// Chooses which balloon button shows for a Bombardier from its manager's balloonState. With no
    /// bombardier manager both buttons are hidden.
    /// </summary>
    public void BalloonTowerUpdates()
    {
        if (ownerTower.bombardierManager != null)
        {
            switch (ownerTower.bombardierManager.balloonState)
            {
                // In states 0 and 1 the refill button appears when bombs or balloon health are
                // below maximum. For example, 3 of 5 bombs left shows it even at full health. When
                // both are full, both buttons are hidden. The cancel button is left as it was when
                // the refill button is shown.
                case 0:
                case 1:
                    if (ownerTower.bombardierManager.remainingBombs < ownerTower.bombardierManager.maxBombs
                        || ownerTower.bombardierManager.balloonHealth < ownerTower.bombardierManager.maxHealth)
                    {
                        repairRefillBalloon.gameObject.SetActive(true);
                    }
                    else
                    {
                        repairRefillBalloon.gameObject.SetActive(false);
                        cancelRepairRefillBalloon.gameObject.SetActive(false);

                    }
                    break;
                // State 9 shows the cancel button only when the player sent the balloon back by
                // hand, which is recorded by StartBalloonRefillReturn.
                case 9:
                    if (ownerTower.bombardierManager.manuallySentToRefill)
                    {
                        cancelRepairRefillBalloon.gameObject.SetActive(true);
                    }
                    else
                    {
                        cancelRepairRefillBalloon.gameObject.SetActive(false);
                    }
                    break;

                // Any other state hides both balloon buttons.
                default:
                    repairRefillBalloon.gameObject.SetActive(false);
                    cancelRepairRefillBalloon.gameObject.SetActive(false);

                    break;

            }

        }
        else
        {
            repairRefillBalloon.gameObject.SetActive(false);
            cancelRepairRefillBalloon.gameObject.SetActive(false);

        }
    }

    /// <summary>
    /// Hides the panel and its sub-panels but keeps ownerTower and the map selection. Because
    /// ownerTower stays set, Update keeps repositioning the hidden panel.
    /// </summary>
    public void CloseWithoutDeselecting()
    {
        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        GUIManager.GUIMain.ttp.HideTooltip();
        GUIManager.GUIMain.towerStatsGUI.ClosePanel();
        GUIManager.GUIMain.Cttp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();

        MainPanel(false);

        GUIManager.GUIMain.towerUIOpen = false;
    }

    /// <summary>
    /// Full close: drops the tower reference, deselects it on the map, closes sub-panels and
    /// tooltips, and tells the GUI manager the tower menu is closed.
    /// </summary>
    public void ClosePanel()
    {
        // Clearing ownerTower first stops Update from calling TowerPosition. It also makes later
        // UpdateData calls route back here.
        ownerTower = null;
        MapManager.mm.DeselectTower();

        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        GUIManager.GUIMain.ttp.HideTooltip();
        GUIManager.GUIMain.towerStatsGUI.ClosePanel();
        GUIManager.GUIMain.Cttp.HideTooltip();
        GUIManager.GUIMain.Tttp.HideTooltip();
        GUIManager.GUIMain.attp.HideTooltip();

        MainPanel(false);

        GUIManager.GUIMain.CloseTowerMenu();

        // Resets the repair-hover flag so the next tower's repair button is not judged as if
        // hovered.
        onRepairButton = false;
    }

    /// <summary>
    /// Rebuilds the whole panel for the same tower by closing the sub-panels and running OpenPanel
    /// again. If ownerTower is null, OpenPanel does nothing beyond closing an open stack selector.
    /// </summary>
    public void CloseAndReopenPanel()
    {
        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        MainPanel(false);
        OpenPanel(ownerTower);
    }

    /// <summary>
    /// Periodic refresh of the parts that depend on resources and tower state. It only does work
    /// for an enabled tower, and it closes the panel if the tower reference is gone.
    /// </summary>
    public void UpdateData()
    {
        if (ownerTower != null)
        {
            if (ownerTower.towerEnabled)
            {
                UpgradeButtons();
                UpgradeTowerUpgradesButtons();
                UpdateAbilities();
                UpdateRepairButton();
            }
        }
        else
        {
            ClosePanel();
        }
    }

    /// <summary>
    /// Locks or unlocks the panel while a tower cannot act. Locked buttons get enabled = false and
    /// a red tint. Unlocking re-derives the stat and upgrade buttons from current resources rather
    /// than blindly enabling them.
    /// </summary>
    public void Standby(bool isStandby)
    {
        if (isStandby)
        {
            ConfirmCancelSell(false);
            AbilitiesPanel(false);
            
            // Busy with repair or upgrade: the cancel button replaces the upgrade-to-tower slots,
            // and the repair button is refreshed, which also disables it while busy.
            if (ownerTower.towerBeingUpgraded || ownerTower.towerBeingRepaired)
            {
                cancelWorkButton.gameObject.SetActive(true);

                upgradeToTowerInfoButton_1.gameObject.SetActive(false);
                upgradeToTowerInfoButton_2.gameObject.SetActive(false);
                upgradeToTowerInfoButton_3.gameObject.SetActive(false);

                upgradeToTowerButton_1.gameObject.SetActive(false);
                upgradeToTowerButton_2.gameObject.SetActive(false);
                upgradeToTowerButton_3.gameObject.SetActive(false);

                UpdateRepairButton();
            }
            else
            {
                // Idle but disabled: the slots are rebuilt so their icons show, then all three are
                // forced to red and disabled regardless of affordability.
                cancelWorkButton.gameObject.SetActive(false);
                UpdateUpgradesToTowers();

                upgradeToTowerButton_1.enabled = false;
                upgradeToTowerButton_2.enabled = false;
                upgradeToTowerButton_3.enabled = false;

                upgradeToTowerButton_1.image.color = Color.red;
                upgradeToTowerButton_2.image.color = Color.red;
                upgradeToTowerButton_3.image.color = Color.red;

                upgradeToTowerButton_1_image.color = Color.red;
                upgradeToTowerButton_2_image.color = Color.red;
                upgradeToTowerButton_3_image.color = Color.red;
            }

            // Applied in both standby cases: stat upgrades, sell, settings, officer and barrage
            // buttons are all disabled and tinted red.
            damageUpgradeButton.enabled = false;
            rangeUpgradeButton.enabled = false;
            firerateUpgradeButton.enabled = false;

            damageUpgradeButton.image.color = Color.red;
            rangeUpgradeButton.image.color = Color.red;
            firerateUpgradeButton.image.color = Color.red;

            sellTowerButton.enabled = false;
            towerSettingsButton.enabled = false;
            officerPanelButton.enabled = false;

            sellTowerButton.image.color = Color.red;
            towerSettingsButton.image.color = Color.red;
            officerPanelButton.image.color = Color.red;

            barrageFireButton.enabled = false;
            stopBarrageFireButton.enabled = false;

            barrageFireButton.image.color = Color.red;
            stopBarrageFireButton.image.color = Color.red;
        }
        else
        {
            

            // Leaving standby: UpdateUpgradesToTowers and UpgradeButtons set the upgrade-to-tower
            // and stat buttons from current resources. The rest are re-enabled and tinted white,
            // and the cancel button is hidden.
            UpdateUpgradesToTowers();
            UpgradeButtons();

            sellTowerButton.enabled = true;
            towerSettingsButton.enabled = true;
            officerPanelButton.enabled = true;

            barrageFireButton.enabled = true;
            stopBarrageFireButton.enabled = true;

            cancelWorkButton.gameObject.SetActive(false);

            sellTowerButton.image.color = Color.white;
            towerSettingsButton.image.color = Color.white;
            officerPanelButton.image.color = Color.white;

            barrageFireButton.image.color = Color.white;
            stopBarrageFireButton.image.color = Color.white;
        }
    }

    /// <summary>
    /// Hands the selected tower to the tower settings panel.
    /// </summary>
    private void OpenSettings()
    {
        AudioController.Play("UIClick");
        TowerSettingsPanel._panel.OpenSettingsPanel(ownerTower);
    }

    /// <summary>
    /// The repair button is shown only while current health is below maximum, and UpdateRepair then
    /// decides whether it can be clicked.
    /// </summary>
    public void UpdateRepairButton()
    {
        if (ownerTower.currentHealth < ownerTower.towerHealth)
        {
            repairTowerButton.gameObject.SetActive(true);
            UpdateRepair();
        }
        else
        {
            repairTowerButton.gameObject.SetActive(false);
        }
    }    

    /// <summary>
    /// Uses float division so the ratio is not truncated. For example, 30 out of 120 health gives
    /// 0.25, where integer division would give 0. It also refreshes the stats panel's health if
    /// that panel is open, and re-checks the repair button.
    /// </summary>
    public void UpdateHealthBar()
    {
        float val = (float)ownerTower.currentHealth / (float)ownerTower.towerHealth;
        energyBar.BarProgress = val;

        if (GUIManager.GUIMain.towerStatsPanelOpen) 
            GUIManager.GUIMain.towerStatsGUI.UpdateHealth();

        UpdateRepairButton();
    }

    /// <summary>
    /// Closes the sub-panels, then asks the tower to start repairing. Any exception from the repair
    /// call is logged, and the general tooltip is hidden either way.
    /// </summary>
    public void StartRepairTower()
    {
        AudioController.Play("UIClick");

        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        try
        {
            ownerTower.StartRepairing();
            GUIManager.GUIMain.Tttp.HideTooltip();
            UpdateRepair();
        }
        catch (System.Exception exception)
        {
            Debug.Log(exception);
        }

        // Passing null hides only the general tooltip.
        OnPointerExit(null);
    }

    /// <summary>
    /// Sets whether the repair button can be clicked. While the tower is repairing or upgrading it
    /// is disabled and the cancel button is shown. Otherwise it is enabled when
    /// UpdateMaxRepairCosts returns at least 1.
    /// </summary>
    public void UpdateRepair()
    {
        if (ownerTower.towerBeingRepaired || ownerTower.towerBeingUpgraded)
        {
            repairTowerButton.image.color = Color.red;
            repairTowerButton.enabled = false;
            cancelWorkButton.gameObject.SetActive(true);

            return;
        }

        cancelWorkButton.gameObject.SetActive(false);

        // The flag, true only while the pointer is over the repair button, is passed as
        // UpdateMaxRepairCosts's second argument. Both branches enable on a result of at least 1
        // and disable below that.
        if (onRepairButton)
            if (GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, true) >= 1)
            {
                repairTowerButton.image.color = Color.white;
                repairTowerButton.enabled = true;
            }else
            {
                repairTowerButton.image.color = Color.red;
                repairTowerButton.enabled = false;
            }
        else
            if (GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, false) >= 1)
            {
                repairTowerButton.image.color = Color.white;
                repairTowerButton.enabled = true;
            }else
            {
                repairTowerButton.image.color = Color.red;
                repairTowerButton.enabled = false;
            }
            
    }
    /// <summary>
    /// Flips the abilities sub-panel between open and closed.
    /// </summary>
    public void ToggleAbilities()
    {
        AudioController.Play("UIClick");

        if (abilitiesOpen)
        {
            AbilitiesPanel(false);
            abilitiesOpen = false;
        }
        else
        {
            AbilitiesPanel(true);
            abilitiesOpen = true;
        }
    }

    /// <summary>
    /// Fills the five ability slots. Normal towers use their availableAbilities list with research
    /// and ownership state. Magic towers use the temple powers, gated by templeType. The ability
    /// button turns red and disabled when there is nothing to offer.
    /// </summary>
    public void UpdateAbilities()
    {
        if (ownerTower.category != "Magic")
        {
            if (ownerTower.availableAbilities.Count == 0)
            {
                specialAbilitiesButton.image.color = Color.red;
                specialAbilitiesButton.enabled = false;
            }
            else
            {
                specialAbilitiesButton.image.color = Color.white;
                specialAbilitiesButton.enabled = true;

                // num walks availableAbilities and abilitiesAndLockets in step, so a tower may
                // list at most five abilities.
                int num = 0;
                foreach (TowerAbilityIDs ability in ownerTower.availableAbilities)
                {
                    // The icon is looked up by the ability's name, taken from abilitiesStats
                    // indexed by the ability ID cast to int.
                    abilitiesAndLockets[num].Key.image.sprite = GUIManager.GUIMain.abilitiesIconsSprites[TowerAbilitiesManager._manager.abilitiesStats[(int)ability].abilityName];

                    // Researched abilities show the lock until owned. A slot that is not owned is
                    // white if the cost check passes and red if not. Owned slots hide the lock and
                    // turn white.
                    if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[num]) > 0)
                    {
                        if (ownerTower.HasAbility(ability))
                        {
                            abilitiesAndLockets[num].Value.gameObject.SetActive(false);
                            abilitiesAndLockets[num].Key.image.color = Color.white;
                        }
                        else
                        {
                            abilitiesAndLockets[num].Value.gameObject.SetActive(true);

                            if (MapManager.mm.CheckAbilityCost(ability))
                            {
                                abilitiesAndLockets[num].Key.image.color = Color.white;
                            }
                            else
                            {
                                abilitiesAndLockets[num].Key.image.color = Color.red;
                            }
                        }
                    }
                    else
                    {
                        // Abilities that have not been researched keep the lock and a dark grey
                        // tint of 0.2.
                        abilitiesAndLockets[num].Value.gameObject.SetActive(true);
                        abilitiesAndLockets[num].Key.image.color = new Color(0.2f, 0.2f, 0.2f);
                    }
                    num++;
                }
            }
        }
        else
        {
            // A templeType of 0 offers no temple powers. Any other value fills all five slots
            // here, although AbilitiesPanel opens only three slots for type 1.
            if(ownerTower.magicManager.templeType == 0)
            {
                specialAbilitiesButton.image.color = Color.red;
                specialAbilitiesButton.enabled = false;
            }
            else
            {
                specialAbilitiesButton.image.color = Color.white;
                specialAbilitiesButton.enabled = true;

                // Slot i takes its icon from templeAbilitiesNames[i], and its owned flag from the
                // switch below, in the fixed order the switch lists.
                for (int i = 0; i < 5; i++)
                {
                    abilitiesAndLockets[i].Key.image.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[i]];

                    bool powerOwned = false;
                    switch (i)
                    {
                        case 0:
                            powerOwned = ownerTower.magicManager.hasBlockMagic;
                        break;
                        case 1:
                            powerOwned = ownerTower.magicManager.hasEnhanceGold;
                        break;
                        case 2:
                            powerOwned = ownerTower.magicManager.hasRevealEnemies;
                        break;
                        case 3:
                            powerOwned = ownerTower.magicManager.hasMartyrdom;
                        break;
                        case 4:
                            powerOwned = ownerTower.magicManager.hasMoralProtection;
                        break;
                    }

                    if (powerOwned)
                    {
                        abilitiesAndLockets[i].Value.gameObject.SetActive(false);
                        abilitiesAndLockets[i].Key.image.color = Color.white;
                    }
                    else
                    {
                        abilitiesAndLockets[i].Value.gameObject.SetActive(true);

                        // Not-owned powers are tinted by comparing current gold with the power's
                        // cost from templeSkillsDescriptors.
                        if (MapManager.mm.gold >= GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[i]].Value)
                        {
                            abilitiesAndLockets[i].Key.image.color = Color.white;
                        }
                        else
                        {
                            abilitiesAndLockets[i].Key.image.color = Color.red;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Buys the ability in the clicked slot if it is not owned and is affordable, then refreshes
    /// the slots. For normal towers the tower adds the ability itself. For Magic towers the gold is
    /// deducted here.
    /// </summary>
    public void ClickOnAbility(int ability)
    {
        AudioController.Play("UIClick");

        if (ownerTower.category != "Magic")
        {
            // Nothing happens on clicks for owned or unaffordable abilities.
            if (!ownerTower.HasAbility(ownerTower.availableAbilities[ability]))
            {
                if (MapManager.mm.CheckAbilityCost(ownerTower.availableAbilities[ability]))
                {
                    ownerTower.AddTowerAbility(ownerTower.availableAbilities[ability]);
                    UpdateAbilities();
                }
            }
        }
        else
        {
            // Each case checks its own owned flag. Cases 0 to 4 follow the same order as the
            // switch in UpdateAbilities, so a slot's icon and its purchase always match.
            switch (ability)
            {
                case 0:
                    if (!ownerTower.magicManager.hasBlockMagic)
                    {
                        // The cost comes from the temple skill descriptor for this slot. For
                        // example, with 200 gold and a cost of 150 the power is added and
                        // Gold(-150) is applied.
                        int cost = GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[ability]].Value;
                        if (MapManager.mm.gold >= cost)
                        {
                            ownerTower.magicManager.AddPower(ability);
                            UpdateAbilities();
                            MapManager.mm.Gold(-cost);
                        }
                    }
                break;
                case 1:
                    if (!ownerTower.magicManager.hasEnhanceGold)
                    {
                        int cost = GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[ability]].Value;
                        if (MapManager.mm.gold >= cost)
                        {
                            ownerTower.magicManager.AddPower(ability);
                            UpdateAbilities();
                            MapManager.mm.Gold(-cost);
                        }
                    }
                break;
                case 2:
                    if (!ownerTower.magicManager.hasRevealEnemies)
                    {
                        int cost = GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[ability]].Value;
                        if (MapManager.mm.gold >= cost)
                        {
                            ownerTower.magicManager.AddPower(ability);
                            UpdateAbilities();
                            MapManager.mm.Gold(-cost);
                        }
                    }
                break;
                case 3:
                    if (!ownerTower.magicManager.hasMartyrdom)
                    {
                        int cost = GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[ability]].Value;
                        if (MapManager.mm.gold >= cost)
                        {
                            ownerTower.magicManager.AddPower(ability);
                            UpdateAbilities();
                            MapManager.mm.Gold(-cost);
                        }
                    }
                break;
                case 4:
                    if (!ownerTower.magicManager.hasMoralProtection)
                    {
                        int cost = GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[ability]].Value;
                        if (MapManager.mm.gold >= cost)
                        {
                            ownerTower.magicManager.AddPower(ability);
                            UpdateAbilities();
                            MapManager.mm.Gold(-cost);
                        }
                    }
                break;
            }
        }
    }

    /// <summary>
    /// Caches the tower's upgrade targets and lays out the upgrade-to-tower slots by count. One
    /// target uses slot 3, two use slots 1 and 2, and zero or more than two hide every slot. Each
    /// shown slot is grey when locked, white when affordable and dark red when not.
    /// </summary>
    public void UpdateUpgradesToTowers()
    {
        possibleUpgrades = ownerTower.availableUpgrades;

        // A single target goes in the middle slot 3, which is why its click and info handlers read
        // index 0.
        if(possibleUpgrades.Count == 1)
        {
            upgradeToTowerInfoButton_1.gameObject.SetActive(false);
            upgradeToTowerInfoButton_2.gameObject.SetActive(false);
            upgradeToTowerInfoButton_3.gameObject.SetActive(true);

            upgradeToTowerButton_1.gameObject.SetActive(false);
            upgradeToTowerButton_2.gameObject.SetActive(false);
            upgradeToTowerButton_3.gameObject.SetActive(true);

            upgradeToTowerButton_3_image.sprite = GUIManager.GUIMain.towerIconsSprites[possibleUpgrades[0]];

            // Unlock state comes from TechnologyManager.techCtrl when it exists and from
            // ArcadeTechManager otherwise. A locked target is greyed out and its info button
            // hidden.
            if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
            {
                upgradeToTowerButton_3.enabled = false;
                upgradeToTowerButton_3.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerButton_3_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerInfoButton_3.gameObject.SetActive(false);

                // Returning here skips the affordability tint, so a locked single target stays
                // grey.
                return;
            }

            // CheckPossibleUpgrade is given the target tower's statistics, looked up by name. Its
            // result decides the white or dark red tint.
            if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[0]]))
            {
                upgradeToTowerButton_3.image.color = Color.white;
                upgradeToTowerButton_3_image.color = Color.white;
                upgradeToTowerButton_3.enabled = true;
            }else
            {
                upgradeToTowerButton_3.image.color = new Color(0.8f, 0, 0, 1f);
                upgradeToTowerButton_3_image.color = new Color(0.8f, 0, 0, 1f);
                upgradeToTowerButton_3.enabled = false;
            }
        }else if (possibleUpgrades.Count == 2)
        {
            // With two targets, each slot is checked on its own, so one can be locked while the
            // other is affordable.
            upgradeToTowerInfoButton_1.gameObject.SetActive(true);
            upgradeToTowerInfoButton_2.gameObject.SetActive(true);
            upgradeToTowerInfoButton_3.gameObject.SetActive(false);

            upgradeToTowerButton_1.gameObject.SetActive(true);
            upgradeToTowerButton_2.gameObject.SetActive(true);
            upgradeToTowerButton_3.gameObject.SetActive(false);

            upgradeToTowerButton_1_image.sprite = GUIManager.GUIMain.towerIconsSprites[possibleUpgrades[0]];
            upgradeToTowerButton_2_image.sprite = GUIManager.GUIMain.towerIconsSprites[possibleUpgrades[1]];

            if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
            {
                upgradeToTowerButton_1.enabled = false;
                upgradeToTowerButton_1.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerButton_1_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerInfoButton_1.gameObject.SetActive(false);
            }else
            {
                if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[0]]))
                {
                    upgradeToTowerButton_1.image.color = Color.white;
                    upgradeToTowerButton_1_image.color = Color.white;
                    upgradeToTowerButton_1.enabled = true;
                }else
                {
                    upgradeToTowerButton_1.image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_1_image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_1.enabled = false;
                }
            }

            if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[1]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[1]))
            {
                upgradeToTowerButton_2.enabled = false;
                upgradeToTowerButton_2.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerButton_2_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                upgradeToTowerInfoButton_2.gameObject.SetActive(false);
            }
            else
            {
                if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[1]]))
                {
                    upgradeToTowerButton_2.image.color = Color.white;
                    upgradeToTowerButton_2_image.color = Color.white;
                    upgradeToTowerButton_2.enabled = true;
                }else
                {
                    upgradeToTowerButton_2.image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_2_image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_2.enabled = false;
                }
            }
        }else
        {
            // Any other count, including zero, hides all three slots and their info buttons.
            upgradeToTowerInfoButton_1.gameObject.SetActive(false);
            upgradeToTowerInfoButton_2.gameObject.SetActive(false);
            upgradeToTowerInfoButton_3.gameObject.SetActive(false);

            upgradeToTowerButton_1.gameObject.SetActive(false);
            upgradeToTowerButton_2.gameObject.SetActive(false);
            upgradeToTowerButton_3.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the encyclopedia entry for the target in the given index of possibleUpgrades. It does
    /// nothing before any panel has cached the list.
    /// </summary>
    public void TowerEncyclopedia(int button)
    {
        AudioController.Play("UIClick");

        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        if (possibleUpgrades != null)
            GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[button]]);
    }

    /// <summary>
    /// Starts the upgrade toward the target at this index and loads the assets it needs. The index
    /// must be valid for the cached possibleUpgrades list.
    /// </summary>
    public void UpgradeToTower(int button)
    {
        AudioController.Play("UIClick");

        AbilitiesPanel(false);
        ConfirmCancelSell(false);

        ownerTower.StartTowerUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[button]]);
        GUIManager.GUIMain.Tttp.HideTooltip();

        //Load dependencies
        if (ownerTower.category == "Artillery")
        {
            // Artillery targets also need their artillery bundle. CancelWork unloads the same
            // bundles for the target name.
            StartCoroutine(AssetsBundleManager._abm.LoadTowerBuildingAssetBundle(possibleUpgrades[button]));
            StartCoroutine(AssetsBundleManager._abm.LoadArtillery(possibleUpgrades[button]));
        }
        else
        {
            StartCoroutine(AssetsBundleManager._abm.LoadTowerBuildingAssetBundle(possibleUpgrades[button]));
        }
    }

    /// <summary>
    /// Cancels an active repair or upgrade through the tower's site, then restores the panel state.
    /// It does nothing if the tower is not busy.
    /// </summary>
    public void CancelWork()
    {
        AudioController.Play("UIClick");
        if (ownerTower.towerBeingRepaired || ownerTower.towerBeingUpgraded)
        {
            ownerTower.towerSite.CancelWork();
            cancelWorkButton.gameObject.SetActive(false);

            // After cancelling, a tower whose state is TOWERSTATE_INACTIVE stays in standby, while
            // any other state unlocks the panel.
            if (ownerTower.towerState != TowerStates.TOWERSTATE_INACTIVE) //3 is Broken 
                Standby(false);
            else
                Standby(true);

            UpdateRepairButton();
            OnPointerExit(cancelWorkButton.gameObject);

            // Read after the site's CancelWork call, so the unload runs only if towerBeingUpgraded
            // is still true at this point. For artillery the artillery object is reactivated
            // before both bundles are unloaded.
            if (ownerTower.towerBeingUpgraded)
            {
                if (ownerTower.category == "Artillery")
                {
                    ownerTower.artillery.SetActive(true);
                    AssetsBundleManager._abm.UnloadTower(ownerTower.towerBeingUpgradedTo);
                    AssetsBundleManager._abm.UnloadArtillery(ownerTower.towerBeingUpgradedTo);
                }
                else
                {
                    AssetsBundleManager._abm.UnloadTower(ownerTower.towerBeingUpgradedTo);
                }
            }
        }
    }

    /// <summary>
    /// Sets each stat upgrade button from level against maximum and from CheckResourcesUpgrade, and
    /// records the reason in the tooltip flags. Scout towers hide the damage and fire-rate groups
    /// entirely. Range is always evaluated.
    /// </summary>
    public void UpgradeButtons()
    {
        // Hides the whole parent group so the button and its pips disappear together.
        if(ownerTower.category == "Scout")
        {
            damageUpgradeButton.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            damageUpgradeButton.transform.parent.gameObject.SetActive(true);
            // The level cap is checked first. For example, level 3 of max 3 sets maxDamageReached.
            // Level 2 of 3 with too few resources sets noResourcesForDamage, and both cases tint
            // the button 0.8 red at 0.8 alpha.
            if (ownerTower.maxDamageUpgradeLevel > ownerTower.damageUpgradeLevel)
            {
                if (MapManager.mm.CheckResourcesUpgrade('D'))
                {
                    noResourcesForDamage = false;
                    damageUpgradeButton.enabled = true;
                    damageUpgradeButton.image.color = Color.white;
                    maxDamageReached = false;
                }
                else
                {
                    damageUpgradeButton.enabled = false;
                    damageUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
                    noResourcesForDamage = true;
                }
            }
            else
            {
                damageUpgradeButton.enabled = false;
                damageUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
                maxDamageReached = true;
            }
        }
        
        // Same rules as damage, using the 'R' resource check and the range level fields.
        if (ownerTower.maxRangeUpgradeLevel > ownerTower.rangeUpgradeLevel)
        {
            if (MapManager.mm.CheckResourcesUpgrade('R'))
            {
                noResourcesForRange = false;
                rangeUpgradeButton.enabled = true;
                rangeUpgradeButton.image.color = Color.white;
                maxRangeReached = false;
            }
            else
            {
                rangeUpgradeButton.enabled = false;
                rangeUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
                noResourcesForRange = true;
            }
        }
        else
        {
            rangeUpgradeButton.enabled = false;
            rangeUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
            maxRangeReached = true;
        }

        if(ownerTower.category == "Scout")
        {
            firerateUpgradeButton.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            firerateUpgradeButton.transform.parent.gameObject.SetActive(true);
            if (ownerTower.maxFirerateUpgradeLevel > ownerTower.firerateUpgradeLevel)
            {
                if (MapManager.mm.CheckResourcesUpgrade('F'))
                {
                    noResourcesForFireRate = false;
                    firerateUpgradeButton.enabled = true;
                    firerateUpgradeButton.image.color = Color.white;
                    maxFireRateReached = false;
                }
                else
                {
                    firerateUpgradeButton.enabled = false;
                    firerateUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
                    noResourcesForFireRate = true;
                }
            }
            else
            {
                firerateUpgradeButton.enabled = false;
                firerateUpgradeButton.image.color = new Color(0.8f, 0, 0, 0.8f);
                maxFireRateReached = true;
            }
        }

        
    }

    /// <summary>
    /// Re-tints the existing upgrade-to-tower slots from current unlock and resource state without
    /// changing which slots are visible. It relies on possibleUpgrades cached by
    /// UpdateUpgradesToTowers and does nothing before that.
    /// </summary>
    public void UpgradeTowerUpgradesButtons()
    {
        if (possibleUpgrades != null)
        {
            if (possibleUpgrades.Count == 1)
            {
                // Unlike UpdateUpgradesToTowers, this also re-shows the info button once a target
                // is unlocked.
                if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
                {
                    upgradeToTowerButton_3.enabled = false;
                    upgradeToTowerButton_3.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerButton_3_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerInfoButton_3.gameObject.SetActive(false);

                    return;
                }
                else
                    upgradeToTowerInfoButton_3.gameObject.SetActive(true);

                if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[0]]))
                {
                    upgradeToTowerButton_3.image.color = Color.white;
                    upgradeToTowerButton_3_image.color = Color.white;
                    upgradeToTowerButton_3.enabled = true;
                }
                else
                {
                    upgradeToTowerButton_3.image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_3_image.color = new Color(0.8f, 0, 0, 1f);
                    upgradeToTowerButton_3.enabled = false;
                }
            }
            else if (possibleUpgrades.Count == 2)
            {
                if( TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
                {
                    upgradeToTowerButton_1.enabled = false;
                    upgradeToTowerButton_1.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerButton_1_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerInfoButton_1.gameObject.SetActive(false);
                }else
                {
                    upgradeToTowerInfoButton_1.gameObject.SetActive(true);
                    if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[0]]))
                    {
                        upgradeToTowerButton_1.image.color = Color.white;
                        upgradeToTowerButton_1_image.color = Color.white;
                        upgradeToTowerButton_1.enabled = true;
                    }
                    else
                    {
                        upgradeToTowerButton_1.image.color = new Color(0.8f, 0, 0, 1f);
                        upgradeToTowerButton_1_image.color = new Color(0.8f, 0, 0, 1f);
                        upgradeToTowerButton_1.enabled = false;
                    }
                }

                if (TechnologyManager.techCtrl != null ? !TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[1]) : !ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[1]))
                {
                    upgradeToTowerButton_2.enabled = false;
                    upgradeToTowerButton_2.image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerButton_2_image.color = new Color(0.4f, 0.4f, 0.4f, 1);
                    upgradeToTowerInfoButton_2.gameObject.SetActive(false);
                }
                else
                {
                    upgradeToTowerInfoButton_2.gameObject.SetActive(true);
                    if (ownerTower.CheckPossibleUpgrade(MainBuildingManager._mbm.towerStatistics[possibleUpgrades[1]]))
                    {
                        upgradeToTowerButton_2.image.color = Color.white;
                        upgradeToTowerButton_2_image.color = Color.white;
                        upgradeToTowerButton_2.enabled = true;
                    }
                    else
                    {
                        upgradeToTowerButton_2.image.color = new Color(0.8f, 0, 0, 1f);
                        upgradeToTowerButton_2_image.color = new Color(0.8f, 0, 0, 1f);
                        upgradeToTowerButton_2.enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Refreshes damage, range and fire-rate pips in that order.
    /// </summary>
    public void AllUpgradeLevels()
    {
        UpgradeLevels('D');
        UpgradeLevels('R');
        UpgradeLevels('F');
    }

    /// <summary>
    /// Shows the upgrade pips for one stat, with 'D', 'R' or 'F' selecting damage, range or fire
    /// rate. Any other character does nothing.
    /// </summary>
    public void UpgradeLevels(char cat)
    {
        int level;
        switch (cat)
        {
            case 'D':
                level = ownerTower.damageUpgradeLevel;
                if (level > 0)
                {
                    // The first level entries are shown and the rest hidden. For example, level 2
                    // activates entries 0 and 1 and hides 2 to 4.
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < level)
                        {
                            damageUpgrades[i].SetActive(true);
                        }
                        else
                        {
                            damageUpgrades[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    foreach (GameObject obj in damageUpgrades)
                    {
                        obj.SetActive(false);
                    }
                }
                break;
            case 'R':
                level = ownerTower.rangeUpgradeLevel;

                // Only the level cap is checked here, not resources. Callers run UpgradeButtons
                // afterwards so the resource check decides the final state.
                if (ownerTower.maxRangeUpgradeLevel > level)
                {
                    rangeUpgradeButton.enabled = true;
                    rangeUpgradeButton.image.color = Color.white;
                }
                else
                {
                    rangeUpgradeButton.enabled = false;
                    rangeUpgradeButton.image.color = Color.red;
                }

                if (level > 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < level)
                        {
                            rangeUpgrades[i].SetActive(true);
                        }
                        else
                        {
                            rangeUpgrades[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    foreach (GameObject obj in rangeUpgrades)
                    {
                        obj.SetActive(false);
                    }
                }
                break;
            case 'F':
                level = ownerTower.firerateUpgradeLevel;

                if (ownerTower.maxFirerateUpgradeLevel > level)
                {
                    firerateUpgradeButton.enabled = true;
                    firerateUpgradeButton.image.color = Color.white;
                }
                else
                {
                    firerateUpgradeButton.enabled = false;
                    firerateUpgradeButton.image.color = Color.red;
                }

                if (level > 0)
                {
                    for (int i = 0; i < 5; i++)
                    {
                        if (i < level)
                        {
                            fireRateUpgrades[i].SetActive(true);
                        }
                        else
                        {
                            fireRateUpgrades[i].SetActive(false);
                        }
                    }
                }
                else
                {
                    foreach (GameObject obj in fireRateUpgrades)
                    {
                        obj.SetActive(false);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Applies one damage upgrade only when CheckUpgradeFeasibility('D') returns 1. It then
    /// refreshes stats, pips and buttons. Any exception is logged and leaves the panel as it was.
    /// </summary>
    public void UpgradeDamage()
    {
        ConfirmCancelSell(false);
        try
        {
            if (ownerTower.CheckUpgradeFeasibility('D') == 1)
            {
                AudioController.Play("UIClick");

                ownerTower.UpgradeDamage();

                GUIManager.GUIMain.towerStatsGUI.UpdateDamage(ownerTower);
                UpgradeLevels('D');
                UpgradeButtons();

                // Exiting and re-entering the hovered button rebuilds its tooltip and temporary
                // stat preview for the next level's cost.
                OnPointerExit(damageUpgradeButton.gameObject);
                OnPointerEnter(damageUpgradeButton.gameObject);
            }
        }
        catch (System.Exception a)
        {
            Debug.Log("Robin's bug " + a);
        }
    }

    /// <summary>
    /// Same flow as UpgradeDamage for range. The exit and enter also redraw the range preview
    /// circle.
    /// </summary>
    public void UpgradeRange()
    {
        ConfirmCancelSell(false);
        try
        {
            if (ownerTower.CheckUpgradeFeasibility('R') == 1)
            {
                AudioController.Play("UIClick");

                ownerTower.UpgradeRange();

                GUIManager.GUIMain.towerStatsGUI.UpdateRange(ownerTower);
                UpgradeLevels('R');
                UpgradeButtons();

                OnPointerExit(rangeUpgradeButton.gameObject);
                OnPointerEnter(rangeUpgradeButton.gameObject);
            }
        }
        catch (System.Exception a)
        {
            Debug.Log("Robin's bug " + a);
        }
    }

    /// <summary>
    /// Same flow as UpgradeDamage for fire rate.
    /// </summary>
    public void UpgradeFireRate()
    {
        ConfirmCancelSell(false);
        try
        {
            if (ownerTower.CheckUpgradeFeasibility('F') == 1)
            {
                AudioController.Play("UIClick");

                ownerTower.UpgradeFireRate();

                GUIManager.GUIMain.towerStatsGUI.UpdateFireRate(ownerTower);
                UpgradeLevels('F');
                UpgradeButtons();

                OnPointerExit(firerateUpgradeButton.gameObject);
                OnPointerEnter(firerateUpgradeButton.gameObject);
            }
        }
        catch (System.Exception a)
        {
            Debug.Log("Robin's bug " + a);
        }
    }

    /// <summary>
    /// Places the panel near the tower in UI space and keeps it fully on screen, then shows a
    /// compass pointing at the tower if the tower is off screen. Update calls this every frame
    /// while a tower is held.
    /// </summary>
    private void TowerPosition()
    {
        // Projects the tower from world to screen with the main camera, then to the UI camera's
        // viewport, where 0 to 1 spans the visible area. OG keeps this unclamped position for the
        // off-screen test.
        Vector3 pos = Camera.main.WorldToScreenPoint(ownerTower.towerCenter - new Vector3(xShift, yShift, 0));
        Vector3 pos2 = UICamera.ScreenToViewportPoint(pos);

        Vector3 OG = pos2;

        // World coordinates of the UI camera's bottom-left and top-right corners, the bounds the
        // panel edges are tested against.
        Vector3 minUI = UICamera.ViewportToWorldPoint(new Vector3(0,0,0));
        Vector3 maxUI = UICamera.ViewportToWorldPoint(new Vector3(1,1,0));

        // Right edge test. For example, with maxUI.x 10, panel centre 9, width 4 and centerX 0,
        // the edge is at 11. The panel is moved left by 1 to centre 8, and the shift is converted
        // back to viewport x.
        float tempvar = UICamera.ViewportToWorldPoint(pos2).x + (width / 2 + centerX);
        if (tempvar > maxUI.x)
        {
            Vector3 dif = new Vector3(tempvar - maxUI.x, 0, 0);
            Vector3 res = new Vector3(UICamera.ViewportToWorldPoint(pos2).x - dif.x, pos2.y, 0);
            pos2.x = UICamera.WorldToViewportPoint(res).x;
        }
        // Left edge test with the mirrored sign on centerX. A shift to the right is applied when
        // the edge falls below minUI.x.
        tempvar = UICamera.ViewportToWorldPoint(pos2).x - (width / 2 - centerX);
        if (tempvar < minUI.x)
        {
            Vector3 dif = new Vector3(minUI.x - tempvar, 0, 0);
            Vector3 res = new Vector3(UICamera.ViewportToWorldPoint(pos2).x + dif.x, pos2.y, 0);
            pos2.x = UICamera.WorldToViewportPoint(res).x;
        }
        // Top edge test against maxUI.y, pushing the panel down by the overflow.
        tempvar = UICamera.ViewportToWorldPoint(pos2).y + (height / 2 + centerY);
        if (tempvar > maxUI.y)
        {
            Vector3 dif = new Vector3(0, tempvar - maxUI.y, 0);
            Vector3 res = new Vector3(pos2.x, UICamera.ViewportToWorldPoint(pos2).y - dif.y, 0);
            pos2.y = UICamera.WorldToViewportPoint(res).y;
        }
        tempvar = UICamera.ViewportToWorldPoint(pos2).y - (height / 2 - centerY);
        // The bottom edge keeps a margin above minUI.y: 105 units while the viewport x is between
        // 0.31 and 0.71, and 60 elsewhere. For example, a bottom edge 20 units under minUI.y in
        // the middle band moves the panel up by 20 + 105.
        if (pos2.x >= 0.31 && pos2.x <= 0.71)
        {
            if (tempvar < minUI.y + 105)
            {
            Vector3 dif = new Vector3(0, minUI.y - tempvar, 0);
            Vector3 res = new Vector3(pos2.x, UICamera.ViewportToWorldPoint(pos2).y + dif.y + 105f, 0);
            pos2.y = UICamera.WorldToViewportPoint(res).y;
            
            }
        }
        else
        {
            if (tempvar < minUI.y + 60)
            {
                Vector3 dif = new Vector3(0, minUI.y - tempvar, 0);
                Vector3 res = new Vector3(pos2.x, UICamera.ViewportToWorldPoint(pos2).y + dif.y + 60f, 0);
                pos2.y = UICamera.WorldToViewportPoint(res).y;

            }
        }


        // The clamped viewport point is turned back into UI world space, with z fixed at 0.
        transform.position = new Vector3(UICamera.ViewportToWorldPoint(pos2).x, UICamera.ViewportToWorldPoint(pos2).y, 0);

        // Uses the unclamped point, so the compass appears as soon as the tower itself leaves the
        // viewport, even if the panel still fits.
        if (OG.x < 0 || OG.x > 1 || OG.y < 0 || OG.y > 1)
        {
            towerOutScreen = true;
            // Angle in degrees from the clamped panel point to the tower's viewport point. For a
            // tower straight to the right the angle is 0, so the compass is rotated by -90 about
            // z.
            angleTowerPanel = Mathf.Atan2(OG.y - pos2.y, OG.x - pos2.x) * Mathf.Rad2Deg;
            compassButton.gameObject.SetActive(true);

            compassButton.transform.localRotation = Quaternion.AngleAxis(angleTowerPanel - 90, new Vector3(0, 0, 1));
        }
        else
        {
            // With the tower on screen, panelReached is set true. This answers the false that
            // CenterTower sets when it starts centring.
            towerOutScreen = false;
            compassButton.gameObject.SetActive(false);
            MouseManager.mm.panelReached = true;
        }
    }

    /// <summary>
    /// Hands the tower position to MouseManager, which is told to centre on it. panelReached is
    /// cleared until TowerPosition sees the tower on screen again.
    /// </summary>
    private void CenterTower()
    {
        MouseManager.mm.towerPosition = ownerTower.towerCenter;
        MouseManager.mm.centeringTower = true;
        MouseManager.mm.panelReached = false;
    }

    /// <summary>
    /// Only opens the confirm and cancel pair. The sale happens in ConfirmSellTower.
    /// </summary>
    public void SellTower()
    {
        ConfirmCancelSell(true);
        AudioController.Play("UIClick");
    }

    public void CancelSellTower()
    {
        ConfirmCancelSell(false);
        AudioController.Play("UIClick");
    }

    /// <summary>
    /// Sells the tower and then closes the panel. ClosePanel clears ownerTower and deselects the
    /// tower, so nothing later touches the sold tower through this panel.
    /// </summary>
    public void ConfirmSellTower()
    {
        AudioController.Play("UIClick");
        AudioController.Play("BuyCoins");

        GUIManager.GUIMain.ttp.HideTooltip();
        ownerTower.SellTower();

        ClosePanel();
    }

    /// <summary>
    /// Starts fixed-point positioning on the tower and swaps the visible barrage button for the
    /// stop button.
    /// </summary>
    public void SetBarrageFirePoint()
    {
        AudioController.Play("UIClick");
        ownerTower.StartFixedFirePositioning();
        barrageFireButton.gameObject.SetActive(false);
        GUIManager.GUIMain.ttp.HideTooltip();
        stopBarrageFireButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// Reverses SetBarrageFirePoint: cancels positioning and swaps the buttons back.
    /// </summary>
    public void CancelBarrageFirePoint()
    {
        AudioController.Play("UIClick");
        ownerTower.CancelFixedFirePositioning();
        barrageFireButton.gameObject.SetActive(true);
        GUIManager.GUIMain.ttp.HideTooltip();
        stopBarrageFireButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Orders the balloon home and records that it was sent by hand. BalloonTowerUpdates reads that
    /// flag in state 9 to keep the cancel button visible.
    /// </summary>
    public void StartBalloonRefillReturn()
    {
        AudioController.Play("UIClick");
        ownerTower.bombardierManager.InitReturnToTower();
        repairRefillBalloon.gameObject.SetActive(false);
        cancelRepairRefillBalloon.gameObject.SetActive(true);
        ownerTower.bombardierManager.manuallySentToRefill = true;
    }

    /// <summary>
    /// Sends the balloon back to its position and swaps the buttons back. manuallySentToRefill is
    /// left as it is.
    /// </summary>
    public void CancelBalloonRefillReturn()
    {
        AudioController.Play("UIClick");
        ownerTower.bombardierManager.InitMovingBackToPosition();
        repairRefillBalloon.gameObject.SetActive(true);
        cancelRepairRefillBalloon.gameObject.SetActive(false);
    }

    #region Tooltips
    /// <summary>
    /// Hover handler shared by every tracked control. It picks the tooltip by GameObject name.
    /// There are two tables: one for a disabled tower, mostly explaining why actions are blocked,
    /// and one for an enabled tower. Any exception is logged so a bad index does not break
    /// hovering.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        try
        {
            if (ownerTower != null && hovered != null)
            {
                // For a disabled tower only the names listed here get their own text. Any other
                // tracked control falls to the default message.
                if (!ownerTower.towerEnabled)
                {
                    switch (hovered.name)
                    {
                        // Info tooltips here depend on the info button's Behaviour.enabled, not on
                        // tooltipsEnabled.
                        case "InfoUpgrade_1":
                            if (upgradeToTowerInfoButton_1.enabled)
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0]);
                            }
                            break;
                        case "InfoUpgrade_2":
                            if (upgradeToTowerInfoButton_2.enabled)
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[1]);
                            }
                            break;
                        case "InfoUpgrade_3":
                            if (upgradeToTowerInfoButton_3.enabled)
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0]);
                            }
                            break;
                        case "HealthBar":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Tower health: #A#B", ownerTower.currentHealth.ToString(), ownerTower.towerHealth.ToString());
                            break;
                        case "Repair":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.towerBeingRepaired)
                                    GUIManager.GUIMain.ttp.SetTooltip("Tower is already being repaired");
                                else if(GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, true) >= 1)
                                    GUIManager.GUIMain.ttp.SetTooltip("Repair up to #A#B damage", GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, true).ToString(), (ownerTower.towerHealth - ownerTower.currentHealth).ToString());
                                else
                                    GUIManager.GUIMain.ttp.SetTooltip("Not enough resources to repair tower");
                            }
                            break;
                        case "CancelWork":
                            if(ownerTower.towerBeingRepaired)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.ttp.SetTooltip("Cancel");
                            }
                            else if (ownerTower.towerBeingUpgraded)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.ttp.SetTooltip("Cancel");
                            }
                            break;
                        case "CloseButton":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Close");
                            break;
                        // For other controls, a tower in TOWERSTATE_INACTIVE says repair comes
                        // first, and any other disabled tower reports being busy.
                        default:
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.towerState == TowerStates.TOWERSTATE_INACTIVE)
                                    GUIManager.GUIMain.ttp.SetTooltip("Tower in ruins." +
                                                                      "Repair first.");
                                else
                                    GUIManager.GUIMain.ttp.SetTooltip("Tower already busy");
                            }
                            break;
                    }
                }
                else
                {
                    // Tooltips for an enabled tower. Texts use #A and #B as slots filled by the
                    // extra arguments.
                    switch (hovered.name)
                    {
                        case "Repair":
                            // Set before the tooltipsEnabled check, so UpdateRepair switches its
                            // cost mode even when tooltips are turned off.
                            onRepairButton = true;
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.towerBeingRepaired)
                                    GUIManager.GUIMain.ttp.SetTooltip("Tower is already being repaired");
                                else if (GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, true) >= 1)
                                    GUIManager.GUIMain.ttp.SetTooltip("Repair up to #A#B damage", GUIManager.GUIMain.lowerGUI.UpdateMaxRepairCosts(ownerTower, true).ToString(), (ownerTower.towerHealth - ownerTower.currentHealth).ToString());
                                else
                                    GUIManager.GUIMain.ttp.SetTooltip("Not enough resources to repair tower");
                            }
                            break;
                        case "BarrageFire":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Bombard fixed point");
                            break;
                        case "ReturnRefill":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Return Balloon to refill bombs and repair");
                            break;
                        case "CancelReturnRefill":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Cancel balloon return");
                            break;
                        case "StopBarrageFire":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Stop bombarding fixed point");
                            break;
                        case "CloseButton":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Close");
                            break;
                        case "HealthBar":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Tower health: #A#B", ownerTower.currentHealth.ToString(), ownerTower.towerHealth.ToString());
                            break;
                        case "Upgrade_1":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                            // An unlocked target gets the tower detail tooltip. A locked one gets
                            // a plain message, whose wording for Magic towers depends on the game
                            // mode.
                            if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
                                {
                                    GUIManager.GUIMain.Tttp.SetTooltip(possibleUpgrades[0], true);
                                }
                                else
                                {
                                    if (ownerTower.category != "Magic")
                                    {
                                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                    }
                                    else
                                    {
                                        // && binds tighter than ||, so this reads: arcade manager
                                        // present, or a campaign that exists and is not active.
                                        // Otherwise the religious-buildings message is shown.
                                        if(ArcadeManager._manager != null || CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive())
                                            GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Religious buildings not yet available");
                                    }
                                }
                            }
                            break;
                        case "Upgrade_2":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[1]) : ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[1]))
                                {
                                    GUIManager.GUIMain.Tttp.SetTooltip(possibleUpgrades[1], true);
                                }
                                else
                                {
                                    if (ownerTower.category != "Magic")
                                    {
                                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                    }
                                    else
                                    {
                                        if (ArcadeManager._manager != null || CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive())
                                            GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Religious buildings not yet available");
                                    }
                                }
                            }
                            break;
                        case "Upgrade_3":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (TechnologyManager.techCtrl != null ? TechnologyManager.techCtrl.IsTowerUnlocked(possibleUpgrades[0]) : ArcadeTechManager._atm.IsTowerUnlocked(possibleUpgrades[0]))
                                {
                                    GUIManager.GUIMain.Tttp.SetTooltip(possibleUpgrades[0], true);
                                }
                                else
                                {
                                    if (ownerTower.category != "Magic")
                                    {
                                        GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                    }
                                    else
                                    {
                                        if (ArcadeManager._manager != null || CampaignManager.campaign != null && !CampaignManager.campaign.IsCampaignActive())
                                            GUIManager.GUIMain.ttp.SetTooltip("Visit Research to unlock this tower");
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Religious buildings not yet available");
                                    }
                                }
                            }
                            break;
                        case "InfoUpgrade_1":
                            // Non-Magic names get " Tower" appended. These info tooltips ignore
                            // tooltipsEnabled.
                            if (ownerTower.category != "Magic")
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0] + " Tower");
                            }
                            else
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0]);
                            }
                            break;
                        case "InfoUpgrade_2":
                            if (ownerTower.category != "Magic")
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[1] + " Tower");
                            }
                            else
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[1]);
                            }

                            break;
                        case "InfoUpgrade_3":
                            if (ownerTower.category != "Magic")
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0] + " Tower");
                            }
                            else
                            {
                                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia: #A", possibleUpgrades[0]);
                            }

                            break;
                        case "SpecialAbilities":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (specialAbilitiesButton.enabled == true)
                                {
                                    GUIManager.GUIMain.ttp.SetTooltip("Towers abilities");
                                }
                                else
                                {
                                    GUIManager.GUIMain.ttp.SetTooltip("The tower has no special abilities");
                                }
                            }
                            break;
                        case "SellTower":
                            // The sale tooltip is always shown, whatever tooltipsEnabled says. It
                            // takes the tower name and its SellTowerValue result.
                            GUIManager.GUIMain.Cttp.SaleTooltip(ownerTower.towerName, ownerTower.SellTowerValue());
                            break;
                        case "Settings":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Tower Settings Panel");
                            break;
                        case "DamageButton":
                            // The at-maximum case shows the level text. Otherwise the cost tooltip
                            // and temporary damage preview are shown. In the affordable case they
                            // are shown even with tooltips off.
                            if (maxDamageReached)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.ttp.SetTooltip("Maximum upgrade reached: #A#B", ownerTower.damageUpgradeLevel.ToString(), ownerTower.maxDamageUpgradeLevel.ToString());
                            }

                            else if (noResourcesForDamage)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.Cttp.SetTooltip("UpgradeDamage", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempDamage(ownerTower);
                            }
                            else
                            {
                                GUIManager.GUIMain.Cttp.SetTooltip("UpgradeDamage", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempDamage(ownerTower);
                            }
                            break;
                        case "RangeButton":
                            if (maxRangeReached)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.ttp.SetTooltip("Maximum upgrade reached: #A#B", ownerTower.rangeUpgradeLevel.ToString(), ownerTower.rangeUpgradeLevel.ToString());
                            }
                            else if (noResourcesForRange)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.Cttp.SetTooltip("UpgradeRange", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempRange(ownerTower);
                            }
                            else
                            {
                                GUIManager.GUIMain.Cttp.SetTooltip("UpgradeRange", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempRange(ownerTower);
                                // The preview radius is base radius times range times one plus the
                                // modifier plus 0.1. For example, 1 × 5 × (1 + 0.2 + 0.1) = 6.5.
                                // OnPointerExit hides it again.
                                ownerTower.PreviewRange(ownerTower.baseRangeAreaSpriteRadius * ownerTower.towerRange * (1 + ownerTower.rangeModifier + 0.1f));
                            }
                            break;
                        case "FireRateButton":
                            if (maxFireRateReached)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.ttp.SetTooltip("Maximum upgrade reached: #A#B", ownerTower.firerateUpgradeLevel.ToString(), ownerTower.firerateUpgradeLevel.ToString());
                            }
                            else if (noResourcesForFireRate)
                            {
                                if (GUIManager.GUIMain.tooltipsEnabled)
                                    GUIManager.GUIMain.Cttp.SetTooltip("UpgradeFireRate", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempFireRate(ownerTower);
                            }
                            else
                            {
                                GUIManager.GUIMain.Cttp.SetTooltip("UpgradeFireRate", false);
                                GUIManager.GUIMain.towerStatsGUI.UpdateTempFireRate(ownerTower);
                            }
                            break;
                        case "DamageUpgrades":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Damage upgrades: #A#B", ownerTower.damageUpgradeLevel.ToString(), ownerTower.maxDamageUpgradeLevel.ToString());
                            break;
                        case "RangeUpgrades":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Range upgrades: #A#B", ownerTower.rangeUpgradeLevel.ToString(), ownerTower.maxRangeUpgradeLevel.ToString());
                            break;
                        case "FireRateUpgrades":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Firerate upgrades: #A#B", ownerTower.firerateUpgradeLevel.ToString(), ownerTower.maxFirerateUpgradeLevel.ToString());
                            break;
                        case "Confirm":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Sell Tower");
                            // Passes the first four entries of SellTowerValue to the resources
                            // panel as a temporary sale preview. OnPointerExit clears it for
                            // "Confirm".
                            int[] saleValues = ownerTower.SellTowerValue();
                            ResourcesPanelUI._ui.UpdateTempSale(saleValues[0], saleValues[1], saleValues[2], saleValues[3]);
                            break;
                        case "Cancel":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Cancel");
                            break;
                        case "Compass":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                                GUIManager.GUIMain.ttp.SetTooltip("Click to center on Tower");
                            break;
                        case "Ability_1":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                // Slot 1 is resolved through availableAbilities[0]. Researched
                                // abilities show the ability tooltip and a temporary cost, while
                                // abilities that are not researched show a research hint.
                                if (ownerTower.availableAbilities != null && ownerTower.availableAbilities.Count >= 0)
                                {
                                    if(ownerTower.category != "Magic")
                                    {
                                        if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[0]) > 0)
                                        {
                                            TowerAbilityIDs val = ownerTower.availableAbilities[0];
                                            GUIManager.GUIMain.attp.SetTooltip(val);
                                            // The cost is scaled by the battle modifier and
                                            // rounded up. For example, 100 × (1 + 0.125) = 112.5,
                                            // which becomes 113.
                                            ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)val].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)));
                                        }
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Research this ability to unlock it.");
                                    }
                                    else
                                    {
                                        // Magic towers pass the slot index to the ability tooltip
                                        // and preview the temple power's gold cost from its
                                        // descriptor.
                                        GUIManager.GUIMain.attp.SetTooltip(0);
                                        ResourcesPanelUI._ui.UpdateTempCosts(GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[0]].Value);
                                    }
                                }
                            }
                            break;
                        case "Ability_2":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.availableAbilities != null && ownerTower.availableAbilities.Count >= 0)
                                {
                                    if(ownerTower.category != "Magic")
                                    {
                                        if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[1]) > 0)
                                        {
                                            TowerAbilityIDs val = ownerTower.availableAbilities[1];
                                            GUIManager.GUIMain.attp.SetTooltip(val);
                                            ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)val].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)));
                                        }
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Research this ability to unlock it.");
                                    }
                                    else
                                    {
                                        GUIManager.GUIMain.attp.SetTooltip(1);
                                        ResourcesPanelUI._ui.UpdateTempCosts(GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[1]].Value);
                                    }
                                }
                            }
                            break;
                        case "Ability_3":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.availableAbilities != null && ownerTower.availableAbilities.Count >= 0)
                                {
                                    if(ownerTower.category != "Magic")
                                    {
                                        if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[2]) > 0)
                                        {
                                            TowerAbilityIDs val = ownerTower.availableAbilities[2];
                                            GUIManager.GUIMain.attp.SetTooltip(val);
                                            ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)val].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)));
                                        }
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Research this ability to unlock it.");
                                    }
                                    else
                                    {
                                        GUIManager.GUIMain.attp.SetTooltip(2);
                                        ResourcesPanelUI._ui.UpdateTempCosts(GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[2]].Value);
                                    }
                                }
                            }
                            break;
                        case "Ability_4":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                // Slots 4 and 5 are entered only when the list has at least four
                                // entries or the tower is Magic. The inner count checks then guard
                                // the indexed read of the ability ID.
                                if (ownerTower.availableAbilities != null && (ownerTower.availableAbilities.Count >= 4 || ownerTower.category == "Magic"))
                                {
                                    if(ownerTower.category != "Magic")
                                    {
                                        if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[3]) > 0)
                                        {
                                            if (ownerTower.availableAbilities.Count >= 4)
                                            {
                                                TowerAbilityIDs val = ownerTower.availableAbilities[3];
                                                GUIManager.GUIMain.attp.SetTooltip(val);
                                                ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)val].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)));
                                            }
                                        }
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Research this ability to unlock it.");
                                    }
                                    else
                                    {
                                        GUIManager.GUIMain.attp.SetTooltip(3);
                                        ResourcesPanelUI._ui.UpdateTempCosts(GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[3]].Value);
                                    }
                                }
                            }
                            break;
                        case "Ability_5":
                            if (GUIManager.GUIMain.tooltipsEnabled)
                            {
                                if (ownerTower.availableAbilities != null && (ownerTower.availableAbilities.Count >= 4 || ownerTower.category == "Magic"))
                                {
                                    if(ownerTower.category != "Magic")
                                    {
                                        if (TowerAbilitiesManager._manager.IsResearched(ownerTower.availableAbilities[4]) > 0)
                                        {
                                            if (ownerTower.availableAbilities.Count >= 5)
                                            {
                                                TowerAbilityIDs val = ownerTower.availableAbilities[4];
                                                GUIManager.GUIMain.attp.SetTooltip(val);
                                                ResourcesPanelUI._ui.UpdateTempCosts(Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)val].abilityCost * (1f + BattleModifiersManager._bmm.specialAbilitiesCost)));
                                            }
                                        }
                                        else
                                            GUIManager.GUIMain.ttp.SetTooltip("Research this ability to unlock it.");
                                    }
                                    else
                                    {
                                        GUIManager.GUIMain.attp.SetTooltip(4);
                                        ResourcesPanelUI._ui.UpdateTempCosts(GeneralMagicManager._gmm.templeSkillsDescriptors[GeneralMagicManager._gmm.templeAbilitiesNames[4]].Value);
                                    }
                                }
                            }
                            break;

                    }
                }
            }
        }
        catch (System.Exception a)
        {
            Debug.Log("Bug on point enter of the tower");
            Debug.Log(a);
        }
    }

    /// <summary>
    /// Undoes what OnPointerEnter showed for the named control: tooltips, stat previews, range
    /// circle and temporary costs.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        // A null argument hides just the general tooltip. StartRepairTower relies on this.
        if (hovered == null)
        {
            GUIManager.GUIMain.ttp.HideTooltip();
        }
        else
        {
            if (ownerTower != null)
            {
                // For a disabled tower every exit hides only the general tooltip and returns,
                // matching the simpler texts OnPointerEnter shows in that case.
                if (!ownerTower.towerEnabled)
                {
                    GUIManager.GUIMain.ttp.HideTooltip();
                    return;
                }

                switch (hovered.name)
                {
                    case "ReturnRefill":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "CancelReturnRefill":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "BarrageFire":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "StopBarrageFire":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "CloseButton":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "HealthBar":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Upgrade_1":
                        GUIManager.GUIMain.Tttp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Upgrade_2":
                        GUIManager.GUIMain.Tttp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Upgrade_3":
                        GUIManager.GUIMain.Tttp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "InfoUpgrade_1":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "InfoUpgrade_2":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "InfoUpgrade_3":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "SpecialAbilities":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "SellTower":
                        GUIManager.GUIMain.Cttp.HideTooltip();
                        break;
                    case "Settings":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Officers":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "DamageButton":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        GUIManager.GUIMain.Cttp.HideTooltip();
                        GUIManager.GUIMain.towerStatsGUI.ClearTempUpdateDamage();
                        break;
                    case "RangeButton":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        GUIManager.GUIMain.Cttp.HideTooltip();
                        GUIManager.GUIMain.towerStatsGUI.ClearTempUpdateRange();
                        // Removes the circle drawn by PreviewRange on enter.
                        ownerTower.HidePreviewRange();
                        break;
                    case "FireRateButton":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        GUIManager.GUIMain.Cttp.HideTooltip();
                        GUIManager.GUIMain.towerStatsGUI.ClearTempUpdateFireRate();
                        break;
                    case "DamageUpgrades":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "RangeUpgrades":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "FireRateUpgrades":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Confirm":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Cancel":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Compass":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "CancelWork":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        break;
                    case "Ability_1":
                        GUIManager.GUIMain.attp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Ability_2":
                        GUIManager.GUIMain.attp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Ability_3":
                        GUIManager.GUIMain.attp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Ability_4":
                        GUIManager.GUIMain.attp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Ability_5":
                        GUIManager.GUIMain.attp.HideTooltip();
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        break;
                    case "Repair":
                        GUIManager.GUIMain.ttp.HideTooltip();
                        ResourcesPanelUI._ui.CleanTempCosts();
                        // Ends the hover state that makes UpdateRepair pass true to
                        // UpdateMaxRepairCosts.
                        onRepairButton = false;
                        break;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Opens or closes the sell confirmation pair through animator triggers.
    /// </summary>
    private void ConfirmCancelSell(bool val)
    {
        if (val)
        {
            confirmCancelSellAnimator.SetTrigger("open");
        }
        else
        {
            confirmCancelSellAnimator.SetTrigger("close");
        }
    }

    /// <summary>
    /// Opens or closes the abilities sub-panel. On open, the "abilities" integer tells the animator
    /// how many slots to show before the open trigger fires.
    /// </summary>
    private void AbilitiesPanel(bool val)
    {
        if (val)
        {
            abilitiesOpen = true;
            if (ownerTower.category != "Magic")
            {
                specialAbilitiesAnimator.SetInteger("abilities", ownerTower.availableAbilities.Count);
            }
            else
            {
                // Temple type 0 opens zero slots, 1 opens three and 2 opens five. Any other value
                // leaves the integer unchanged.
                if(ownerTower.magicManager.templeType == 0)
                    specialAbilitiesAnimator.SetInteger("abilities", 0);
                else if (ownerTower.magicManager.templeType == 1)
                    specialAbilitiesAnimator.SetInteger("abilities", 3);
                else if (ownerTower.magicManager.templeType == 2)
                    specialAbilitiesAnimator.SetInteger("abilities", 5);
            }
            specialAbilitiesAnimator.SetTrigger("open");
        }
        else
        {
            abilitiesOpen = false;
            specialAbilitiesAnimator.SetTrigger("close");
        }
    }

    /// <summary>
    /// Opens or closes the main panel through animator triggers.
    /// </summary>
    private void MainPanel(bool val)
    {
        if (val)
        {
            panelAnimator.SetTrigger("open");
        }
        else
        {
            panelAnimator.SetTrigger("close");
        }
    }

    /// <summary>
    /// Runs TowerPosition every frame while a tower is held, so the panel follows the tower as the
    /// camera moves.
    /// </summary>
    void Update()
    {
        if (ownerTower != null)
            TowerPosition();
    }
}
