/*
 * Runs a construction site on an existing tower, for either a repair or an upgrade, and sets up
 * the animated phase sprites, scaffolding and costs for each case. SetRepairSite or SetUpgradeSite
 * configures the site first. StartWorking begins the animation and loop sound when a builder
 * arrives, and ActivateWork and SuspendWork resume or freeze them. FixedUpdate advances the work
 * on each physics step unless the game is paused. An upgrade fills the building bar slice by slice
 * and then hands the target stats to the tower, while a repair buys health in small paid batches
 * until the tower is full or resources run out. CancelWork and AbortWork restore the tower and
 * destroy the site.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UpgradeRepairSiteManager : Site {
    public TowerManager tower;
    public TowerStats targetTower;
    public bool isRepair;
    public Builder worker;
    public Transform siteTransform;
    public Transform frontScaffolding;
    public Transform backScaffolding;
    public Transform phaseOneTransform;
    public Transform phaseTwoTransform;
    public Transform phaseThreeTransform;
    public SpriteRenderer phaseOneRenderer;
    public SpriteRenderer phaseTwoRenderer;
    public SpriteRenderer phaseThreeRenderer;
    public SpriteRenderer phaseOneRenderer_shadow;
    public SpriteRenderer phaseTwoRenderer_shadow;
    public SpriteRenderer phaseThreeRenderer_shadow;
    public Animator buildingAnimator;
    public BuildingBar buildingBar;
    public Transform barTransform;
    public Animator scaffoldingAnimator;

    public bool workingOn = false;
    public bool workingFinished = false;

    public List<CellGrid> pathToSite;
    public int pathNumber;
    public GameObject pathVis;

    /// <summary>
    /// Length of one building-bar slice, which is workTime divided by 16.
    /// </summary>
    private float timeSlice;
    public int[] coords;
    private float workTime;
    public bool workStarted;
    private float timer;
    /// <summary>
    /// Counts down the current bar slice during an upgrade. It starts at zero, so the first
    /// FixedUpdate fills a slice at once.
    /// </summary>
    private float subTimer;

    public int goldCost;
    public int woodCost;
    public int stoneCost;
    public int ironCost;

    /// <summary>
    /// Resources charged per health point repaired, filled by SetRepairCosts.
    /// </summary>
    public float goldCostPerHealthPoint;
    public float woodCostPerHealthPoint;
    public float stoneCostPerHealthPoint;
    public float ironCostPerHealthPoint;

    AudioObject siteSounds;

    // Repairs
    int repairPerSecond;
    /// <summary>
    /// Health bought on each repair tick. timerRepairs counts down from timeBetweenRepairUpdates to
    /// decide when a tick happens.
    /// </summary>
    int amountPerRepairUpdate;
    float totalTime;
    float timeBetweenRepairUpdates;
    float timerRepairs;

    public bool selected;

    public int valuePerBarSlice;


    /// <summary>
    /// Stores the upgrade price so that CancelWork can refund it in full.
    /// </summary>
    public void SetCosts(int g, int w, int s, int i) {
        goldCost = g;
        woodCost = w;
        stoneCost = s;
        ironCost = i;
    }

    public void SetRepairCosts() {
        // Prices each health point as the tower's value divided by its maximum health, then scales
        // it by difficulty: 0.5 at difficulty 0, 0.6 at 1 and 0.75 at 2. For example, a tower
        // worth 200 gold with 400 health costs 0.5 * 0.5 = 0.25 gold per point at difficulty 0.
        // The clamp keeps each rate from going negative, and any other difficulty leaves the rates
        // unchanged.
        switch (Difficulty.diff.chosenDifficulty) {
            case 0:
                goldCostPerHealthPoint = Mathf.Clamp(tower.goldValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.5f;
                woodCostPerHealthPoint = Mathf.Clamp(tower.woodValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.5f;
                stoneCostPerHealthPoint = Mathf.Clamp(tower.stoneValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.5f;
                ironCostPerHealthPoint = Mathf.Clamp(tower.ironValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.5f;
                break;
            case 1:
                goldCostPerHealthPoint = Mathf.Clamp(tower.goldValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.6f;
                woodCostPerHealthPoint = Mathf.Clamp(tower.woodValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.6f;
                stoneCostPerHealthPoint = Mathf.Clamp(tower.stoneValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.6f;
                ironCostPerHealthPoint = Mathf.Clamp(tower.ironValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.6f;
                break;
            case 2:
                goldCostPerHealthPoint = Mathf.Clamp(tower.goldValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
                woodCostPerHealthPoint = Mathf.Clamp(tower.woodValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
                stoneCostPerHealthPoint = Mathf.Clamp(tower.stoneValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
                ironCostPerHealthPoint = Mathf.Clamp(tower.ironValue / (float)tower.towerHealth, 0, float.MaxValue) * 0.75f;
                break;
        }
    }

    /// <summary>
    /// Base time is 5 seconds times the tower's construction modifier, shortened by the building
    /// speed modifier. That modifier comes from the arcade tech manager when it exists, and from
    /// the technology manager otherwise. The rate is maximum health over that time, rounded up. For
    /// example, 400 health, modifier 1 and a 0.2 speed bonus give 5 * 0.8 = 4 s and 100 health per
    /// second.
    /// </summary>
    public void SetRepairAmountPerSecond() {
        float constructionTime = 1;

        if (ArcadeTechManager._atm == null) {
            constructionTime = ((5 * tower.constructionTimeModifier * (1 - TechnologyManager.techCtrl.BuildingSpeedModifier())));
        }
        else {
            constructionTime = ((5 * tower.constructionTimeModifier * (1 - ArcadeTechManager._atm.BuildingSpeedModifier())));
        }

        repairPerSecond = Mathf.CeilToInt(tower.towerHealth / constructionTime);
    }

    /// <summary>
    /// Splits the per-second rate into ticks of the given length. With a 0.5 s tick and 100 per
    /// second, each tick buys 50 health. The timer starts full, so the first tick comes one
    /// interval after work begins.
    /// </summary>
    public void SetFrequencyRepairs(float rate) {
        timeBetweenRepairUpdates = rate;
        timerRepairs = timeBetweenRepairUpdates;
        amountPerRepairUpdate = Mathf.CeilToInt(repairPerSecond * rate);
    }

    public void RepairTimerUpdate() {
        // The countdown runs faster with the builders-working modifier and the battle building
        // bonus added to the base rate of 1.
        timerRepairs -= Time.deltaTime * (1 + MapManager.mm.buildersWorkingModifier + BattleModifiersManager._bmm.towerBuildingBonus);

        if (timerRepairs <= 0) {

            timerRepairs = timeBetweenRepairUpdates;
            // A partial batch is still applied when resources fall short. A result of zero means
            // nothing could be bought, which sends the site to CancelWork.
            int healthRepair = CheckResourcesForRepair(amountPerRepairUpdate);

            if (healthRepair > 0) {
                int oldHealth = tower.currentHealth;
                // Health is clamped to the maximum, and only the actual gain is added to the map's
                // total damage repaired.
                tower.currentHealth = Mathf.CeilToInt(Mathf.Clamp((float)(tower.currentHealth + healthRepair), 0, tower.towerHealth));
                MapManager.mm.totalDamageRepaired += (tower.currentHealth - oldHealth);

                if (tower.towerSelected) {
                    GUIManager.GUIMain.towerUI.UpdateHealthBar();
                    tower.UpdateHealthBar();
                }
                else {
                    tower.UpdateHealthBar();
                }

                // Full health ends the site. The tower completes the repair and loses the
                // damaged-tower morale modifier, the builder is released, and the path marker and
                // the site are destroyed.
                if (tower.currentHealth >= tower.towerHealth) {
                    // Building repaired
                    workingFinished = true;
                    tower.RepairCompleted(1);                    

                    tower.RemoveModifier("morale", "Damaged tower", -0.25f);

                    if (worker != null) {
                        worker.WorkCancelled();
                    }
                    Destroy(pathVis);
                    Destroy(gameObject);
                }
            }
            else {
                CancelWork();
            }
        }
    }

    public void Highlight() {
        scaffoldingAnimator.SetBool("selected", true);
    }

    public void Dehighlight() {
        scaffoldingAnimator.SetBool("selected", false);
    }

    public void DisplayPath() {
        if (pathVis != null) {
            pathVis.SetActive(true);
        }
    }

    public void HidePath() {
        if (pathVis != null) {
            pathVis.SetActive(false);
        }
    }

    /// <summary>
    /// Returns how much health was paid for and takes the resources for it. When every stock covers
    /// the full amount, each resource is charged its rounded-up cost and the full amount is
    /// returned.
    /// </summary>
    public int CheckResourcesForRepair(int amountToRepair) {
        bool canRepair = true;

        if (MapManager.mm.gold < Mathf.CeilToInt(goldCostPerHealthPoint * amountToRepair)) {
            canRepair = false;
        }
        if (MapManager.mm.wood < Mathf.CeilToInt(woodCostPerHealthPoint * amountToRepair)) {
            canRepair = false;
        }
        if (MapManager.mm.stone < Mathf.CeilToInt(stoneCostPerHealthPoint * amountToRepair)) {
            canRepair = false;
        }
        if (MapManager.mm.iron < Mathf.CeilToInt(ironCostPerHealthPoint * amountToRepair)) {
            canRepair = false;
        }


        if (canRepair) {
            MapManager.mm.Gold(-Mathf.CeilToInt(goldCostPerHealthPoint * amountToRepair));
            MapManager.mm.Wood(-Mathf.CeilToInt(woodCostPerHealthPoint * amountToRepair));
            MapManager.mm.Stone(-Mathf.CeilToInt(stoneCostPerHealthPoint * amountToRepair));
            MapManager.mm.Iron(-Mathf.CeilToInt(ironCostPerHealthPoint * amountToRepair));

            return amountToRepair;
        }
        else {

            // Otherwise the affordable amount is the smallest stock-divided-by-rate across
            // resources with a nonzero rate, capped at the missing health. For example, 10 gold at
            // 0.25 per point and 100 wood at 0.5 per point give min(40, 200) = 40 points, costing
            // 10 gold and 20 wood.
            List<int> minResourcesValue = new List<int>();
            if (goldCostPerHealthPoint > 0) {
                minResourcesValue.Add(Mathf.FloorToInt(MapManager.mm.gold / goldCostPerHealthPoint));
            }
            if (woodCostPerHealthPoint > 0) {
                minResourcesValue.Add(Mathf.FloorToInt(MapManager.mm.wood / woodCostPerHealthPoint));
            }
            if (stoneCostPerHealthPoint > 0) {
                minResourcesValue.Add(Mathf.FloorToInt(MapManager.mm.stone / stoneCostPerHealthPoint));
            }
            if (ironCostPerHealthPoint > 0) {
                minResourcesValue.Add(Mathf.FloorToInt(MapManager.mm.iron / ironCostPerHealthPoint));
            }

            // The lower bound of 0 keeps the result from going negative, so the caller sees either
            // a positive amount or zero.
            int healthAmount = Mathf.Clamp(minResourcesValue.Min(), 0, tower.towerHealth - tower.currentHealth);

            if (healthAmount > 0) {
                MapManager.mm.Gold(-Mathf.CeilToInt(goldCostPerHealthPoint * healthAmount));
                MapManager.mm.Wood(-Mathf.CeilToInt(woodCostPerHealthPoint * healthAmount));
                MapManager.mm.Stone(-Mathf.CeilToInt(stoneCostPerHealthPoint * healthAmount));
                MapManager.mm.Iron(-Mathf.CeilToInt(ironCostPerHealthPoint * healthAmount));


                return healthAmount;
            }
            else {
                return healthAmount;
            }
        }
    }

    /// <summary>
    /// Called when the builder starts work. For a repair, ruins get the three-step animation and
    /// state 2 gets the two-step one, both with scaffolding, while other states show no
    /// scaffolding. An upgrade first sets its phase sprites through UpgradeTower, then always uses
    /// two steps.
    /// </summary>
    public void StartWorking(Builder worker) {
        this.worker = worker;

        if (isRepair) {
            if (tower.towerState == TowerStates.TOWERSTATE_INACTIVE) {
                buildingAnimator.SetTrigger("3steps");
                ToggleScaffolding(true);
            }
            else if (tower.towerState == 2) {
                buildingAnimator.SetTrigger("2steps");
                ToggleScaffolding(true);
            }
            else {
                ToggleScaffolding(false);
            }
        }
        else {
            UpgradeTower();

            buildingAnimator.SetTrigger("2steps");
            ToggleScaffolding(true);
        }

        workingOn = true;
        workStarted = true;
        buildingAnimator.enabled = true;

        // The loop sound is kept so that ActivateWork and SuspendWork can unpause and pause it.
        siteSounds = AudioController.Play("BuildingLoop", siteTransform);
    }

    public void ActivateWork(Builder worker) {
        // A longer workTime gives a slower animator, so the build animation stretches over the
        // whole job.
        buildingAnimator.speed = (1 / workTime);

        this.worker = worker;
        workingOn = true;
        buildingAnimator.enabled = true;

        if (siteSounds != null) {
            siteSounds.Unpause();
        }
    }

    /// <summary>
    /// Freezes the animation and pauses the sound. workingOn is left unchanged here.
    /// </summary>
    public void SuspendWork() {
        // Suspend the work
        buildingAnimator.speed = 0;
        buildingAnimator.enabled = false;

        if (siteSounds != null) {
            siteSounds.Pause();
        }

    }

    /// <summary>
    /// Only repairs are aborted, and an upgrade site is left untouched. Costs paid on earlier
    /// repair ticks are not returned.
    /// </summary>
    public void AbortWork() {
        if (isRepair) {
            tower.towerBeingRepaired = false;
            tower.towerCollider.gameObject.SetActive(true);
            tower.ShowMainSprite();

            // An artillery tower that is not inactive gets back either a new balloon (a Bombardier
            // with no bombardier manager) or its artillery.
            if (tower.category == "Artillery" && tower.towerState != TowerStates.TOWERSTATE_INACTIVE) {
                if (tower.towerName == "Bombardier" && tower.bombardierManager == null) {
                    tower.SpawnBalloon();
                }
                else {
                    tower.artilleryManager.ToggleActiveArtillery(true);
                }
            }

            if (tower.towerSelected) {
                GUIManager.GUIMain.towerUI.UpdateHealthBar();
            }

            tower.UpdateHealthBar();

            // A site with a builder releases it. A site still waiting for one is removed from the
            // map's queue instead.
            if (worker != null) {
                worker.WorkCancelled();
            }
            else {
                MapManager.mm.queuesSites.Remove(this);
            }

            Destroy(pathVis);
            Destroy(gameObject);
            Destroy(this);
        }
    }

    /// <summary>
    /// Ends the site early, whether the player cancels it or RepairTimerUpdate can buy no more
    /// health. For a repair, the tower's state follows its current health. At zero it stays
    /// disabled.
    /// </summary>
    public void CancelWork() {
        if (isRepair) {
            if (tower.currentHealth <= 0) {
                // Building destroyed
                tower.ShowMainSprite();
                tower.towerBeingRepaired = false;
                tower.towerEnabled = false;
                tower.UpdateHealthBar();
            }
            else {

                // The halfway line rounds up: a tower with 101 maximum health needs more than 51
                // to return to state 1 and drop the morale modifier, and otherwise it goes to
                // state 2.
                if (tower.currentHealth <= Mathf.CeilToInt(tower.towerHealth / 2.0f)) {
                    // A tower leaving the inactive state stops applying its ruins effect to its
                    // neighbours and gets its abilities back.
                    if (tower.towerState == TowerStates.TOWERSTATE_INACTIVE) {
                        tower.RemoveRuinsEffectOnNeighbors();
                        tower.ToggleActiveAbilities(true);
                    }

                    tower.ChangeState(2);
                    tower.ShowMainSprite();
                    tower.towerBeingRepaired = false;
                    tower.towerEnabled = true;
                    tower.UpdateHealthBar();
                }
                else {
                    if (tower.towerState == TowerStates.TOWERSTATE_INACTIVE) {
                        tower.RemoveRuinsEffectOnNeighbors();
                        tower.ToggleActiveAbilities(true);
                    }

                    tower.ChangeState(1);

                    tower.RemoveModifier("morale", "Damaged tower", -0.25f);

                    tower.ShowMainSprite();
                    tower.towerBeingRepaired = false;
                    tower.towerEnabled = true;
                    tower.UpdateHealthBar();
                }

                tower.towerCollider.gameObject.SetActive(true);

                if (tower.category == "Artillery" && tower.towerState != TowerStates.TOWERSTATE_INACTIVE) {
                    if (tower.towerName == "Bombardier" && tower.bombardierManager == null) {
                        tower.SpawnBalloon();
                    }
                    else {
                        tower.artilleryManager.ToggleActiveArtillery(true);
                    }
                }

                if (tower.towerSelected) {
                    GUIManager.GUIMain.towerUI.UpdateHealthBar();
                    tower.UpdateHealthBar();
                }
            }
            tower.UpdateHealthBar();
        }
        else {
            // An upgrade refunds the full price stored by SetCosts and re-enables the tower as it
            // was.
            tower.ShowMainSprite();
            tower.towerBeingUpgraded = false;
            tower.towerEnabled = true;

            MapManager.mm.Gold(goldCost);
            MapManager.mm.Wood(woodCost);
            MapManager.mm.Stone(stoneCost);
            MapManager.mm.Iron(ironCost);

            if (tower.category == "Artillery" && tower.towerState != TowerStates.TOWERSTATE_INACTIVE) {
                if (tower.bombardierManager != null) {
                    tower.SpawnBalloon();
                }
                else {
                    tower.artilleryManager.ToggleActiveArtillery(true);
                }
            }
        }

        if (worker != null) {
            worker.WorkCancelled();
        }
        else {
            MapManager.mm.queuesSites.Remove(this);
        }

        Destroy(pathVis);
        if (gameObject != null) {
            Destroy(gameObject);
        }
        Destroy(this);
    }
    
    /// <summary>
    /// The order of calls matters. isRepair and tower must be set before SetWorkingTime, and the
    /// repair costs and per-second rate must exist before SetFrequencyRepairs uses them. The
    /// progress bar stays hidden, since repair progress shows as tower health.
    /// </summary>
    public void SetRepairSite(TowerManager tower, int[] coord) {
        isRepair = true;

        this.tower = tower;

        SetWorkingTime();
        barTransform.gameObject.SetActive(false);

        SetRepairCosts();
        SetRepairAmountPerSecond();
        SetFrequencyRepairs(0.3f);

        tower.towerSite = this;
        coords = coord;


        // The phase sprites are chosen from the tower's state at this moment. The site then stays
        // idle until a builder calls StartWorking.
        if (tower.towerState == TowerStates.TOWERSTATE_INACTIVE) {
            RepairFromRuins();
        }
        else if (tower.towerState == 2) {
            RepairFromDamaged();
        }
        else {
            RepairBasic();
        }

        workingOn = false;
        workingFinished = false;
        workStarted = false;

        ToggleScaffolding(false);

        gameObject.SetActive(true);

        if (tower.towerSelected) {
            MapManager.mm.SelectURSite(this);
        }

        Highlight();
        DisplayPath();
    }
    /// <summary>
    /// This field is private and never changed in this class, so a finished upgrade always goes
    /// through the tower.
    /// </summary>
    bool isTower = true;

    /// <summary>
    /// Unlike a repair, the progress bar is shown and the phase sprites stay hidden until
    /// StartWorking calls UpgradeTower.
    /// </summary>
    public void SetUpgradeSite(TowerManager tower, TowerStats targetTower, int[] coord) {
        isRepair = false;

        this.tower = tower;
        this.targetTower = targetTower;

        tower.towerSite = this;
        barTransform.gameObject.SetActive(true);

        SetWorkingTime();

        phaseOneRenderer.gameObject.SetActive(false);
        phaseOneRenderer_shadow.gameObject.SetActive(false);
        phaseTwoRenderer.gameObject.SetActive(false);
        phaseTwoRenderer_shadow.gameObject.SetActive(false);
        phaseThreeRenderer.gameObject.SetActive(false);
        phaseThreeRenderer_shadow.gameObject.SetActive(false);

        coords = coord;

        workingOn = false;
        workingFinished = false;
        workStarted = false;

        ToggleScaffolding(false);

        gameObject.SetActive(true);

        if (tower.towerSelected) {
            MapManager.mm.SelectURSite(this);
        }

        Highlight();
        DisplayPath();

        // The cost array is read in gold, wood, stone, iron order, matching the SetCosts
        // parameters.
        int[] cost = MainBuildingManager._mbm.TowerCost(targetTower.name);
        SetCosts(cost[0], cost[1], cost[2], cost[3]);

    }

    public void ToggleScaffolding(bool visible) {
        if (visible) {
            backScaffolding.gameObject.SetActive(true);
            frontScaffolding.gameObject.SetActive(true);
        }
        else {
            backScaffolding.gameObject.SetActive(false);
            frontScaffolding.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reads isRepair, tower and targetTower, so the setup methods assign those first.
    /// </summary>
    public void SetWorkingTime() {

        float constructionTime = (ArcadeTechManager._atm == null) ? TechnologyManager.techCtrl.BuildingSpeedModifier() : ArcadeTechManager._atm.BuildingSpeedModifier();

        if (isRepair) {
            if (tower.towerState == TowerStates.TOWERSTATE_INACTIVE) {
                // Rebuilding ruins takes 5 * modifier * (1 + speed modifier).
                workTime = 5 * tower.constructionTimeModifier * (1 + constructionTime);
                valuePerBarSlice = Mathf.CeilToInt((float)tower.towerHealth / 16);
            }
            else {
                // A damaged tower scales that time by its missing share of health. For example, 75
                // of 100 health with modifier 1 and speed 0 takes 5 * 0.25 = 1.25 s.
                workTime = 5 * tower.constructionTimeModifier * (1 - ((float)tower.currentHealth / (float)tower.towerHealth)) * (1 + constructionTime);
                valuePerBarSlice = Mathf.CeilToInt(((float)tower.currentHealth / (float)tower.towerHealth) / 16);
            }
        }
        else {
            workTime = 5 * targetTower.constructionTime;
        }

        // All three cases split their time into the same 16 bar slices.
        timeSlice = workTime / 16;
    }

    public void RepairBasic() {
        phaseOneRenderer.gameObject.SetActive(false);
        phaseOneRenderer_shadow.gameObject.SetActive(false);
        phaseTwoRenderer.gameObject.SetActive(false);
        phaseTwoRenderer_shadow.gameObject.SetActive(false);
        phaseThreeRenderer.gameObject.SetActive(false);
        phaseThreeRenderer_shadow.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows two phases: the sprite at index 1 under the full sprite at index 0. Depth comes from
    /// the site's grid row times -2, with the back scaffolding 1 behind, the phases at -10 and
    /// -10.5 and the front scaffolding at -11. This keeps the building between the two scaffolds.
    /// </summary>
    public void RepairFromDamaged() {
        phaseOneRenderer.gameObject.SetActive(true);
        phaseOneRenderer_shadow.gameObject.SetActive(true);
        phaseTwoRenderer.gameObject.SetActive(true);
        phaseTwoRenderer_shadow.gameObject.SetActive(true);
        phaseThreeRenderer.gameObject.SetActive(false);
        phaseThreeRenderer_shadow.gameObject.SetActive(false);

        if (backScaffolding != null) {
            backScaffolding.localPosition = new Vector3(backScaffolding.localPosition.x, backScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 + 1);
        }

        phaseOneTransform.localPosition = new Vector3(phaseOneTransform.localPosition.x, phaseOneTransform.localPosition.y, -(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10);
        phaseTwoTransform.localPosition = new Vector3(phaseTwoTransform.localPosition.x, phaseTwoTransform.localPosition.y, (-(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10.5f));

        if (frontScaffolding != null) {
            frontScaffolding.localPosition = new Vector3(frontScaffolding.localPosition.x, frontScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 - 11);
        }


        phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][1];
        phaseOneRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][1];

        phaseTwoRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][0];
        phaseTwoRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][0];

        buildingAnimator.speed = (1 / workTime);
    }

    /// <summary>
    /// Same layering as RepairFromDamaged, but with three phases: sprite indices 2, 1 and 0,
    /// stepping from ruins to full.
    /// </summary>
    public void RepairFromRuins() {
        phaseOneRenderer.gameObject.SetActive(true);
        phaseOneRenderer_shadow.gameObject.SetActive(true);
        phaseTwoRenderer.gameObject.SetActive(true);
        phaseTwoRenderer_shadow.gameObject.SetActive(true);
        phaseThreeRenderer.gameObject.SetActive(true);
        phaseThreeRenderer_shadow.gameObject.SetActive(true);

        if (backScaffolding != null) {
            backScaffolding.localPosition = new Vector3(backScaffolding.localPosition.x, backScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 + 1);
        }

        phaseOneTransform.localPosition = new Vector3(phaseOneTransform.localPosition.x, phaseOneTransform.localPosition.y, -(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10);
        phaseTwoTransform.localPosition = new Vector3(phaseTwoTransform.localPosition.x, phaseTwoTransform.localPosition.y, (-(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10.5f));
        phaseThreeTransform.localPosition = new Vector3(phaseThreeTransform.localPosition.x, phaseThreeTransform.localPosition.y, (-(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10.8f));
        
        if (frontScaffolding != null) {
            frontScaffolding.localPosition = new Vector3(frontScaffolding.localPosition.x, frontScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 - 11);
        }


        phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][2];
        phaseOneRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][2];

        phaseTwoRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][1];
        phaseTwoRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][1];

        phaseThreeRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][0];
        phaseThreeRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][0];

        buildingAnimator.speed = (1 / workTime);
    }
    
    /// <summary>
    /// Hides the tower's own sprite and stacks its current-state sprite (index towerState - 1)
    /// under the target tower's first sprite. The back scaffolding sits at -8 here instead of +1.
    /// </summary>
    public void UpgradeTower() {
        tower.HideMainSprite();

        phaseOneRenderer.gameObject.SetActive(true);
        phaseOneRenderer_shadow.gameObject.SetActive(true);
        phaseTwoRenderer.gameObject.SetActive(true);
        phaseTwoRenderer_shadow.gameObject.SetActive(true);
        phaseThreeRenderer.gameObject.SetActive(false);
        phaseThreeRenderer_shadow.gameObject.SetActive(false);

        backScaffolding.localPosition = new Vector3(backScaffolding.localPosition.x, backScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 - 8);

        phaseOneTransform.localPosition = new Vector3(0, 0, -(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10);
        phaseTwoTransform.localPosition = new Vector3(0, 0, (-(GridManager.gm.GetCellByY(siteTransform.position.y) * 2) - 10.5f));

        frontScaffolding.localPosition = new Vector3(frontScaffolding.localPosition.x, frontScaffolding.localPosition.y, -GridManager.gm.GetCellByY(siteTransform.position.y) * 2 - 11);

        phaseOneRenderer.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName][tower.towerState - 1];
        phaseOneRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[tower.towerName + "_Shadows"][tower.towerState - 1];

        phaseTwoRenderer.sprite = MainBuildingManager._mbm.buildingSprites[targetTower.name][0];
        phaseTwoRenderer_shadow.sprite = MainBuildingManager._mbm.buildingSprites[targetTower.name + "_Shadows"][0];

        buildingAnimator.speed = (1 / workTime);
    }

    /// <summary>
    /// Runs on the physics step and is skipped while the game is paused. An upgrade counts subTimer
    /// down at the boosted rate and fills one bar slice each time it runs out. A repair hands each
    /// step to RepairTimerUpdate instead.
    /// </summary>
    void FixedUpdate() {
        if (!SpeedManager._sm.isPaused) {
            if (workingOn) {
                if (!isRepair) {

                    if (subTimer <= 0.0f) {
                        if (buildingBar.currentSlice < buildingBar.slices.Length) {
                            subTimer = timeSlice;
                            buildingBar.UpdateBar();
                        }
                        else {
                            // Building finished

                            workingOn = false;
                            workingFinished = true;

                            // Update the tower here

                            if (isTower) {
                                if (isRepair) {
                                    tower.RepairCompleted(1);

                                    Destroy(gameObject);
                                }
                                else {
                                    StartCoroutine(WaitForUpgradeAndDestroy(targetTower));
                                }
                            }

                            // The path marker goes at once, while the site itself waits for the
                            // coroutine.
                            Destroy(pathVis);

                        }
                    }
                    else {
                        subTimer -= Time.fixedDeltaTime * (1 + MapManager.mm.buildersWorkingModifier + BattleModifiersManager._bmm.towerBuildingBonus);
                    }
                }
                else {
                    RepairTimerUpdate();
                }
            }
        }
    }
    /// <summary>
    /// Waits for the tower's upgrade coroutine to finish before destroying the site, so the site
    /// stays in place while the tower changes.
    /// </summary>
    IEnumerator WaitForUpgradeAndDestroy(TowerStats targetTower) {
        yield return StartCoroutine(tower.UpgradeToTower(targetTower));

        Destroy(this.gameObject);
    }
}
