/*
 * Runs one defensive tower. Stats come from a TowerStats record, and bonuses live in a per-source
 * modifier table that is mirrored by summed fields the getters read. Enemies in enemiesInRange are
 * hit with pooled arrows, area projectiles or ballista bolts. InitNewTower sets up a new tower by
 * building the modifier table, sprites, pools and areas that most other members depend on. Each
 * physics step FixedUpdate ticks the reload timer, fires at a live target directly or through the
 * artillery component, or calls ChooseTarget. TakeDamage moves the tower from state 1 to 2 at half
 * health and to 3 at zero. Repairs and upgrades open a site reached by an A* path and finish in
 * RepairCompleted or UpgradeToTower.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;   
using System.Linq;
using EZCameraShake;
using UnityEngine.SceneManagement;

public class TowerManager : MonoBehaviour
{

    /// <summary>
    /// Collider half-widths for one unit of range on the x and z axes. SetAreasOfEffect overwrites
    /// both from MapManager.mm.rangeReference on every call, so these starting values only hold
    /// until it first runs.
    /// </summary>
    float baseRangeColliderRadiusX = 131f;
    float baseRangeColliderRadiusY = 98f;
    //Considered aoe size

    public float baseRangeAreaSpriteRadius = 13f;
    /// <summary>
    /// Tracks whether the health bar is shown. ToggleVisibleHealthBar flips it, and SelectTower
    /// forces it off until DeselectTower turns it back on.
    /// </summary>
    public bool isHealthVisible = true;

    /// <summary>
    /// Seconds before a Bombardier gets a new balloon. StartRespawnBalloon copies it into
    /// balloonTimer, which RespawnBalloonTimer counts down once per fixed step.
    /// </summary>
    public float balloonRespawnTime = 10f;
    private float balloonTimer = 10f;
    //Properties

    #region Tower Properties

    //General Properties
    public int towerID;
    public Transform towerTransform;
    public Vector3 towerPosition;
    /// <summary>
    /// Gates firing in FixedUpdate together with the state check. It is cleared while upgrading,
    /// while a tower outside state 1 is being repaired, and when the tower reaches state 3.
    /// </summary>
    public bool towerEnabled;
    /// <summary>
    /// While either of these flags is set, TakeDamage aborts or cancels the work on towerSite
    /// before it applies the hit.
    /// </summary>
    public bool towerBeingRepaired;
    public bool towerBeingUpgraded;
    public Vector3 towerCenter;
    public ArtilleryManager artilleryManager;
    public GameObject artillery;
    public BombardierManager bombardierManager;
    public GameObject bombardier;
    /// <summary>
    /// Repair or upgrade site tied to this tower. SelectTower and DeselectTower forward to
    /// MapManager only when it is set.
    /// </summary>
    public UpgradeRepairSiteManager towerSite;
    public MagicTowerManager magicManager;
    private bool showArea = false;
    public bool towerSelected;
    public bool isHunter;
    public Officer towerOfficer;
    public bool isCursed;
    /// <summary>
    /// While this is set, FixedUpdate skips Shoot and CheckArtilleryState, though a non-artillery
    /// tower still enters its reload cycle after each attempt.
    /// </summary>
    public bool shootingBlocked;
    public int cursesOfRavens;
    public int weTheFolks;
    public bool hasTempleAura;
    public bool hasMoralProtection;
    public bool hasMagicProtection;
    /// <summary>
    /// Flat bonuses accumulated through SetArmorBonus and SetMagicBonus, kept outside the modifier
    /// table. GetArmor and GetMagicResistance add them after the base and modifier are combined.
    /// </summary>
    public float armorBonus;
    public float magicBonus;
    //Projectiles
    public GameObject arrowPrefab;
    public GameObject artilleryBulletPrefab;
    public GameObject cannonballPrefab;
    public GameObject bombardBallPrefab;
    public GameObject ballistaDart;
    /// <summary>
    /// Reusable projectiles. InitProjectilesPool fills the list that matches towerName, and the
    /// pool getters hand out the first inactive instance, so when every instance is active no
    /// projectile is fired.
    /// </summary>
    private List<Arrow> pooledArrows = new List<Arrow>();
    private List<AreaProjectile> pooledAreaProjectiles = new List<AreaProjectile>();
    private List<BallistaBolt> pooledBolts = new List<BallistaBolt>();
    //Abilities related
    public List<SpecialAbility> towerAbilities;
    public List<int> onShootingAbilities;
    public List<GameObject> towerAbilitiesObjects;
    public List<TowerAbilityIDs> availableAbilities;
    public int maxAbilities;
    /// <summary>
    /// Owned abilities keyed by ID. Shoot reads the CRITICAL_HIT, AIMING_HIGH, POISON_ARROW and
    /// FLAMING_ARROW entries whenever the matching has* flag is set, so such a flag needs its entry
    /// here, or the lookup throws KeyNotFoundException.
    /// </summary>
    public Dictionary<TowerAbilityIDs, TowerAbility> abilities = new Dictionary<TowerAbilityIDs, TowerAbility>();
    /// <summary>
    /// Grid values saved from under the footprint, in the same order as gridPlacement, so that
    /// RemoveFromGrid can write terrainBelow[i] back to the cell gridPlacement[i].
    /// </summary>
    public List<int> terrainBelow;
    /// <summary>
    /// Occupied cells as index pairs into GridManager.gm.grid. The list is also passed to the path
    /// builders so a route can end at the tower's footprint.
    /// </summary>
    public List<int[]> gridPlacement;
    public bool hasIronDiscipline;
    /// <summary>
    /// Artillery-only area created in InitNewTower. SetFixedPointPosition moves and shows it,
    /// ChangeState hides it in ruins, and ChangeState shows it again when the tower recovers.
    /// </summary>
    public GameObject fixedPointArea;

    //AreaEffects
    public Transform areaOfEffectTransform;
    /// <summary>
    /// Range trigger whose x and z scale SetAreasOfEffect sets. ChangeState switches it off at
    /// state 3, and RepairCompleted switches it back on.
    /// </summary>
    public Transform areaOfEffectColliderTransform;
    public Transform previewAreaOfEffectTransform;
    public Transform towerCollider;

    //Stats related 
    public string towerName;
    public string category;
    public char towerType;
    public int maxRank;
    /// <summary>
    /// 1 is intact, 2 is damaged (entered at half health or below), and 3 is reached at zero
    /// health. The same number indexes the sprite prefab list for the tower's name in ChangeState.
    /// </summary>
    public int towerState;
    public enum towerStates { destroyed = 3 };
    public int towerDamage;
    /// <summary>
    /// Base seconds between shots. GetFireRate divides it by one plus the summed fire-rate
    /// modifiers.
    /// </summary>
    public float towerFireRate;
    public float towerRange;
    public int damageType; //0 is piercing, 1 bludgeoning/fire, 2 magic
    public int penetration;
    public int towerMoral;
    /// <summary>
    /// Kept within 0..towerHealth by TakeDamage and RepairDamage. towerHealth is the unmodified
    /// base, and healthModifier is applied only in GetHealth and GetCurrentHealth.
    /// </summary>
    public int currentHealth;
    public int towerHealth;
    public int towerArmor;
    public int towerFireResistance;
    public int towerMagicResistance;
    public float constructionTimeModifier;
    public List<string> availableUpgrades;
    public List<string> availableFeats;
    //Rank and experience
    public int experience;
    /// <summary>
    /// Reset to rank * 30 at each level-up, so rank 1 needs 30 and rank 3 needs 90.
    /// </summary>
    public int experienceToNext;
    public int rank;
    public bool rankReached;
    public int kills;
    //Cost from which you can get net gold from selling
    public int goldCost;
    public int woodCost;
    public int stoneCost;
    public int ironCost;

    //Value used for retun value when selling tower (sum of all upgrades added to cost etc.)
    public int goldValue;
    public int woodValue;
    public int stoneValue;
    public int ironValue;

    //Sprites and flag
    public GameObject towerSpriteObject;
    public Transform towerSprite;
    public TowerSpriteManager towerSpriteScript;
    public Animator selectionAnimator;
    public GameObject towerFlag;

    //Upgrade-related
    public int damageUpgradeLevel;
    public int maxDamageUpgradeLevel;
    public int rangeUpgradeLevel;
    public int maxRangeUpgradeLevel;
    public int firerateUpgradeLevel;
    public int maxFirerateUpgradeLevel;
    /// <summary>
    /// Fractional price changes, applied as (1 + value). UpdatesFromResearch assigns both fields
    /// from the same research figure, and the goldCost and resourcesCost modifier keys add to them.
    /// </summary>
    public float goldCostModifier;
    public float resourcesCostModifier;
    /// <summary>
    /// Share of each accumulated value returned on sale. With 0.5, a goldValue of 155 refunds
    /// (int)77.5 = 77.
    /// </summary>
    private float sellModifier = 0.5f;

    //Health bar reference
    public Transform healthBar;
    public HealthBar healthBarScript;


    /// <summary>
    /// Grid cell handed to the path builders as the destination for a repair or upgrade.
    /// </summary>
    public int[] towerCoordinates;
    public string towerBeingUpgradedTo;

    bool isRespawningBalloon = false;
    #endregion

    #region Modifiers
    //Modifiers HAVE TO BE of 0 value if there's no bonus or penalty!
    public Dictionary<string, Dictionary<string, float>> modifiersExpanded;
    /// <summary>
    /// Summed bonuses per stat. Most getters apply them as (1 + modifier), while GetArmor adds
    /// armorModifier as a flat amount.
    /// </summary>
    public float rangeModifier;
    public float damageModifier;
    public float fireRateModifier;
    public float moralModifier;
    public float healthModifier;
    public float armorModifier;
    public float penetrationModifier;
    public float fireResistanceModifier;
    public float magicResistanceModifier;
    #endregion

    #region Fight Properties
    //Shooting related
    Vector3 towerShootingPosition;
    /// <summary>
    /// Selects the ChooseTarget rule. 0 picks the smallest totalDist, 1 the first usable entry in
    /// list order, 2 the fastest, 3 the highest health, and 4 weights flyers first. Any other value
    /// leaves the target unchanged.
    /// </summary>
    public int shootingMode;
    /// <summary>
    /// Seconds left before reloading clears. ReloadTimer counts it down by Time.fixedDeltaTime.
    /// </summary>
    public float reloadTimer;
    public bool changingTarget;
    /// <summary>
    /// When false, a non-artillery tower runs ChooseTarget again after every shot instead of
    /// keeping its target until that target dies.
    /// </summary>
    public bool lockOnTarget;
    public bool reloading;

    //Prefabs
    public GameObject arrow;
    public GameObject boulder;
    GameObject bulletInstance;
    GameObject secondBulletInstance; //For the second ballista bolt

    //Internal references
    bool searchingForTarget;
    public bool canShootFlying;
    /// <summary>
    /// Targeting candidates. The pick methods remove null entries and undetected infiltrators while
    /// scanning, and ChangeState empties the list at state 3.
    /// </summary>
    public List<EnemyUnit> enemiesInRange;
    public EnemyUnit targetEnemy;
    public float arcHeight;

    /// <summary>
    /// Projectiles most recently taken from the pools, held as working fields by Shoot and
    /// ShootPosition.
    /// </summary>
    Arrow arrowInstance;
    AreaProjectile projectileInstance;
    BallistaBolt boltInstance;
    BallistaBolt secondBoltInstance;
    /// <summary>
    /// Point ShootArtillery fires at when there is no locked target and the piece already faces
    /// this point.
    /// </summary>
    public Vector3 lastInAreaPosition;
    /// <summary>
    /// Set by each firing branch of ShootArtillery. While it is true, further ShootArtillery calls
    /// return without firing.
    /// </summary>
    public bool artilleryShooting =false;
    public bool hasCriticalHit;
    public bool hasFlamingArrows;
    public bool hasPoisonArrows;
    public bool hasBonusVsFlying;
    /// <summary>
    /// The fixed-fire point is remembered so UpgradeToTower can set it again on the new artillery
    /// piece.
    /// </summary>
    bool hasFixedFireActive;
    Vector3 fixedFirePosition;

    //Ruins--neighbors effect
    public List<TowerManager> towersInSightOf;
    public List<SoldierManager> soldiersInSightOf;
    public Transform sightRangeCollider;


    /// <summary>
    /// Raised at the start of ShootPosition, in Shoot unless MapManager.mm.surrenderToKrovans is
    /// set, and when a state 1 tower drops straight to zero health.
    /// </summary>
    public event UnityEngine.Events.UnityAction OnTowerFire = null;

    #endregion

    #region Tower core methods
    /// <summary>
    /// Rounds up the modified damage. A base of 10 with damageModifier 0.15 gives ceil(11.5) = 12,
    /// and Shoot and ShootPosition both use this value.
    /// </summary>
    public int GetDamage() //For use by display functions
    {
        return Mathf.CeilToInt(towerDamage * (1 + damageModifier));
    }

    /// <summary>
    /// Scales base health for display only. TakeDamage and RepairDamage clamp currentHealth against
    /// the unscaled towerHealth.
    /// </summary>
    public int GetHealth() //For use by display functions
    {
        return Mathf.CeilToInt(towerHealth * (1 + healthModifier));
    }
    /// <summary>
    /// Applies the same scale to current health, so 45 of 90 with healthModifier 0.1 shows as
    /// ceil(49.5) = 50.
    /// </summary>
    public int GetCurrentHealth() //For use by display functions
    {
        return Mathf.CeilToInt(currentHealth * (1 + healthModifier));
    }

    /// <summary>
    /// Unrounded range, the same product SetAreasOfEffect uses to size the area. Range 3 with
    /// rangeModifier 0.1 gives 3.3.
    /// </summary>
    public float GetRange() //For use by display functions
    {
        return towerRange * (1 + rangeModifier);
    }

    /// <summary>
    /// Seconds between shots, which shrink as modifiers grow. 2.0 with fireRateModifier 0.2 and a
    /// global 0.05 gives 2.0 / 1.25 = 1.6. It also refills reloadTimer, and a divisor of exactly
    /// zero yields float infinity.
    /// </summary>
    public float GetFireRate() //For use by display functions
    {
        return towerFireRate / (1 + fireRateModifier +MapManager.mm.globalFireRateModifier);
    }
    /// <summary>
    /// Clamped to 0..100 so it can feed percentage rolls directly. 80 with moralModifier 0.3 gives
    /// ceil(104), which clamps to 100.
    /// </summary>
    public int GetMoral() //For use by display functions
    {
        return Mathf.Clamp(Mathf.CeilToInt(towerMoral * (1 + moralModifier)),0,100);
    }
    /// <summary>
    /// Adds armorModifier and armorBonus as flat amounts instead of scaling. Armor 5 with modifier
    /// 1 and bonus 0.5 gives ceil(6.5) = 7.
    /// </summary>
    public int GetArmor() //For use by display functions
    {
        return Mathf.CeilToInt(towerArmor + armorModifier+armorBonus);
    }
    /// <summary>
    /// Penetration 4 with modifier 0.3 gives ceil(5.2) = 6. Shoot passes this value to the arrow
    /// and to HitWouldKill.
    /// </summary>
    public int GetPenetration() //For use by display functions
    {
        return Mathf.CeilToInt(penetration * (1 + penetrationModifier));
    }
    /// <summary>
    /// TakeDamage computes the same product inline for its fire or bludgeoning case.
    /// </summary>
    public int GetFireResistance() //For use by display functions
    {
        return Mathf.CeilToInt(towerFireResistance * (1 + fireResistanceModifier));
    }
    /// <summary>
    /// magicBonus is added after the scaled value. TakeDamage's magic case uses the scaled value
    /// without magicBonus.
    /// </summary>
    public int GetMagicResistance() //For use by display functions
    {
        return Mathf.CeilToInt(towerMagicResistance * (1 + magicResistanceModifier)+magicBonus);
    }

    /// <summary>
    /// Counts a kill. Once kills reaches 100, the achievement call repeats on every later kill, and
    /// nothing is reported when no AchievementsManager exists.
    /// </summary>
    public void AddKill()
    {
        kills++;
        if (AchievementsManager._manager != null)
        {
            if(kills>=100)
            {
                AchievementsManager._manager.Tower100Kills();
            }
        }
    }

    /// <summary>
    /// Forwards to the achievement tracker only and leaves kills unchanged.
    /// </summary>
    public void AddArtilleryKill()
    {
        if (AchievementsManager._manager != null)
        {
            AchievementsManager._manager.AddArtilleryKill();
        }
    }
    #endregion

    #region Tower Experience & Levels
    /// <summary>
    /// Adds experience, then gives CheckLevel one chance to raise the rank.
    /// </summary>
    public void GetExperience(int exp)
    {
        experience += exp;
        CheckLevel();
    }

    /// <summary>
    /// Raises at most one rank per call, capped at maxRank. excExp is zero or negative, so
    /// subtracting it after LevelUp has zeroed experience keeps the overflow. For example, 35
    /// experience against 30 needed gives excExp -5 and ends at 5 toward the next threshold.
    /// </summary>
    public void CheckLevel()
    {
        if (rank < maxRank && experience >= experienceToNext)
        {
            int excExp = experienceToNext - experience;
            rankReached = true;
            LevelUp();
            experience -= excExp; //Add exceeding experience
        }
    }

    /// <summary>
    /// Raises rank, resets the threshold to rank * 30 and adds four bonuses under the Rank source:
    /// 2% each on even ranks and 1% on odd ones. Going from rank 1 to 4 adds 0.02 + 0.01 + 0.02 =
    /// 0.05 to damage, range, fire rate and morale. The area is then resized and the tower panel
    /// refreshed, whether or not the tower is selected.
    /// </summary>
    public void LevelUp()
    {
        rank++;
        experience = 0;
        experienceToNext = rank * 30;
        if (rank % 2 == 0)
        {
            AddNewModifier("damage", "Rank", 0.02f); //2% damage bonus
            AddNewModifier("range", "Rank", 0.02f); //2% range bonus
            AddNewModifier("fireRate", "Rank", 0.02f); //2% firerate bonus
            AddNewModifier("morale", "Rank", 0.02f); //2% morale bonus

        }
        else
        {
            AddNewModifier("damage", "Rank", 0.01f); //1% damage bonus
            AddNewModifier("range", "Rank", 0.01f); //1% range bonus
            AddNewModifier("fireRate", "Rank", 0.01f); //1% firerate bonus
            AddNewModifier("morale", "Rank", 0.01f); //1% morale bonus
        }
        towerSpriteScript.SetRank(rank);
        SetAreasOfEffect();
        GUIManager.GUIMain.UpdateTowerPanel();
    }
    #endregion

    #region Tower Health Bar

    public void ToggleVisibleHealthBar()
    {
        if (isHealthVisible)
        {
            HideHealthBar();
        }
        else
        {
            ShowHealthBar();
        }
    }

    public void ShowHealthBar()
    {
        isHealthVisible = true;
        healthBarScript.SetVisible(true);
    }

    public void HideHealthBar()
    {
        isHealthVisible = false;
        healthBarScript.SetVisible(false);
    }

    /// <summary>
    /// Sends the fill fraction currentHealth / towerHealth to the bar, for example 45 / 90 = 0.5,
    /// and refreshes the open tower panel. Any exception from either call is logged and ignored.
    /// </summary>
    public void UpdateHealthBar()
    {
        try
        {
            if (healthBarScript != null)
            {
                // Both operands are cast to float, so the ratio is not truncated to 0 or 1 by
                // integer division.
                healthBarScript.UpdateBar((float)(currentHealth) / (float)towerHealth);
            }
            if (GUIManager.GUIMain.towerUIOpen)
            {
                GUIManager.GUIMain.towerUI.UpdateHealthBar();
            }
        }
        catch (System.Exception)
        {
            UnityEngine.Debug.Log("Trying to update a destroyed health bar");
        }
    }
    #endregion

    #region Repairing and Upgrading methods
    /// <summary>
    /// Adds repaired health, clamped to towerHealth, and reports true once the tower is full. For
    /// example, 80 + 30 of 100 clamps to 100 and returns true, while 50 + 30 returns false.
    /// </summary>
    public bool RepairDamage(int repairedAmount)
    {
        currentHealth = (int)Mathf.Clamp(currentHealth + repairedAmount, 0, towerHealth);

        UpdateHealthBar();

        if (currentHealth == towerHealth)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Starts a repair. It clears temporary costs, picks a route from the A* manager's grid
    /// position to the tower, and builds the repair site. The tower collider stays off until
    /// RepairCompleted. A tower not in state 1 is also disabled and hidden for the duration.
    /// </summary>
    public void StartRepairing()
    {
        ResourcesPanelUI._ui.CleanTempCosts();
        // The start cell is copied from AStarManager.asm.gridPos, so later changes to that array
        // do not move it.
        int[] currentSite = new int[2] { AStarManager.asm.gridPos[0], AStarManager.asm.gridPos[1] };
        int[] targetCoordinates = towerCoordinates;
        towerBeingRepaired = true;
        towerCollider.gameObject.SetActive(false);
        List<CellGrid> path;
        // Without a builders tent, or with a tent but no starting point, the path runs straight to
        // the tower. With a starting point, it passes through the tent cell, given as {Y, X} to
        // match the grid's index order.
        if (!MapManager.mm.hasBuildersTent)
        {
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.BuildPathToUpgradeRepairSite(currentSite, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);

        }
        else if (MapManager.mm.tentStartingPoint != null)
        {
            int[] tentPos = new int[] { MapManager.mm.tentStartingPoint.Y, MapManager.mm.tentStartingPoint.X };
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.GetShortestPathToUpgradeRepairSite(currentSite, tentPos, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);
        }
        else
        {
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.BuildPathToUpgradeRepairSite(currentSite, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);
        }
        // The path object is built hidden and handed to the site along with the raw path and
        // AStarManager.asm.bestPath.
        GameObject displayedPath = AStarManager.asm.HiddenDisplayPath(path);

        MapManager.mm.BuildRepairSite(this, this.towerPosition, displayedPath, path, AStarManager.asm.bestPath);
        if (towerState != 1) //If the tower was destroyed, also remove visuals for repair
        {
            towerEnabled = false;
            HideMainSprite();
        }

        if (towerSelected)
        {
            GUIManager.GUIMain.towerUI.Standby(true);
        }
    }

    /// <summary>
    /// Brings the tower back to state 1 after a repair. It rebuilds the intact sprite, lifts the
    /// ruins penalty on neighbours when needed, refills health, re-enables colliders, artillery and
    /// abilities, and ends the repair standby on the panel.
    /// </summary>
    public void RepairCompleted(int newState)
    {
        // The sprite set by ChangeState is replaced with the intact one from
        // InstantiateTowerSprites, which uses prefab index 1.
        RemoveTowerSprite();
        InstantiateTowerSprites(towerName);
        towerSpriteScript.SetRank(rank);
        ShowMainSprite();
        if(magicManager != null)
        {
            magicManager.MagicInRuins(false);
        }
        // Checked before towerState is overwritten, because only a tower that was inactive applied
        // the neighbour penalty that must now be lifted.
        if (towerState == TowerStates.TOWERSTATE_INACTIVE)
        {
            RemoveRuinsEffectOnNeighbors();
        }
        towerState = 1;
        currentHealth = towerHealth;
        towerCollider.gameObject.SetActive(true);
        // A Bombardier without a balloon gets a new one, and any other artillery piece is
        // reactivated.
        if (category == "Artillery" && towerState != TowerStates.TOWERSTATE_INACTIVE)
        {
            if (towerName == "Bombardier" && bombardierManager == null)
            {
                SpawnBalloon();
            }
            else
            {
                artilleryManager.ToggleActiveArtillery(true);
            }
        }
        // Abilities were suspended when ChangeState entered state 3, so they are resumed here.
        ToggleActiveAbilities(true);
        towerSpriteScript.SetRank(rank);
        towerCollider.gameObject.SetActive(true);
        areaOfEffectColliderTransform.gameObject.SetActive(true);
        towerEnabled = true;
        towerBeingRepaired = false;
        if (towerSelected)
        {
            GUIManager.GUIMain.towerUI.UpdateHealthBar();
            GUIManager.GUIMain.towerUI.Standby(false);
        }
        UpdateHealthBar();
    }
    #endregion

    #region Tower init and stats functions

    /// <summary>
    /// Gives fresh lists and default flags and caches the transform position. It must run before
    /// PlaceOnGrid fills terrainBelow, because running it afterwards would replace the saved
    /// terrain with an empty list.
    /// </summary>
    public void EarlyInit()
    {
        towerAbilities = new List<SpecialAbility>();
        onShootingAbilities = new List<int>();
        towerAbilitiesObjects = new List<GameObject>();
        isHunter = false; //initialize as not a hunting tower, if tower is a scouting tower, override this from the outside
        hasCriticalHit = false;
        hasPoisonArrows = false;
        hasFlamingArrows = false;
        changingTarget = false;//Added for temples ablities that effect towers
        terrainBelow = new List<int>(); //Cells below and terrain type below so when the tower gets moved we can recover terrain
        enemiesInRange = new List<EnemyUnit>();
        // towerPosition feeds sprite depth, the shooting origins and the A* site position, so it
        // must be set before those are computed.
        towerPosition = towerTransform.position;
    }

    /// <summary>
    /// Sets sprite depth from the grid row under the tower: z = -row * 2 - 10, so row 5 gives z
    /// -20. SpawnBalloon places the balloon holder one unit nearer, at -row * 2 - 11, and the
    /// health bar sits 6 units nearer than the sprite.
    /// </summary>
    public void UpdateSpritePosition()
    {
        towerSprite.localPosition = new Vector3(0, 0, -GridManager.gm.GetCellByY(towerPosition.y) * 2 - 10);
    }
    //Initial creation of the tower
    public void InitNewTower(TowerStats tS, Vector3 position, int[] coord)
    {
        // Builds a freshly placed tower from its TowerStats, and the order matters. EarlyInit and
        // StatsFromData supply the name and category read later. InitModifiers must precede every
        // AddNewModifier call. towerShootingPosition must be set before InitProjectilesPool hands
        // it to each projectile. Costs, rank 1, a threshold of 30 and targeting mode 0 follow,
        // then research modifiers, areas and upgrade caps.
        MapManager.mm.builtTowers++;
        towerCoordinates = coord;
        EarlyInit(); //common early init
        StatsFromData(tS); //Parameters on ready
        if (AchievementsManager._manager != null)
        {
            AchievementsManager._manager.AddBuiltTower(towerName);
        }
        // Created before AddBattleModifiers, because AddNewModifier indexes this table by stat
        // name.
        InitModifiers();
        if (this.category == "Magic")
        {
            // Magic towers get a child module at the tower's origin. It is initialised here and
            // finished by LateInitMagicTower once the sprites exist.
            GameObject mTM = Instantiate(MainBuildingManager._mbm.magicTowerModule, Vector3.zero, Quaternion.identity, towerTransform);
            mTM.transform.localPosition = Vector3.zero;
            magicManager = mTM.GetComponent<MagicTowerManager>();
            magicManager.InitMagicTower(this);
        }
        AddBattleModifiers();
        AlignTowerCenter();//In case we need to re-align the center on certain towers thats not in the editor
        int[] cost = MainBuildingManager._mbm.TowerCost(tS.name); //Printed cost won't diminish
        // Value and cost start equal. Later upgrades raise only the value side, which
        // SellTowerValue halves.
        goldValue = goldCost = cost[0];
        woodValue = woodCost = cost[1];
        stoneValue = stoneCost = cost[2];
        ironValue = ironCost = cost[3];
        currentHealth = towerHealth;
        damageUpgradeLevel = 0;
        rangeUpgradeLevel = 0;
        firerateUpgradeLevel = 0;
        towerState = 1;//New Tower
        maxAbilities = availableAbilities.Count;
        rank = 1;
        experience = 0;
        experienceToNext = rank * 30;
        lockOnTarget = true;
        shootingMode = 0; //First
        reloading = false;
        showArea = false;
        towerSelected = false;
        InstantiateTowerSprites(towerName);
        if (category == "Artillery")
        {
            // InitArtillery replaces this reference with the component on the spawned Catapult
            // piece, so the ArtilleryManager set up next is the one on that piece.
            artilleryManager = towerSpriteObject.GetComponent<ArtilleryManager>();
            InitArtillery("Catapult");
            artilleryManager.InitArtillery(this);
            fixedPointArea = Instantiate(MainBuildingManager._mbm.fixedPositionArea, transform);
        }
        else if (category == "Magic")
        {
            magicManager.LateInitMagicTower();
        }
        if (category == "Scout")//Scouting towers revealing under fog of war
        {
            MapManager.mm.scoutTowersInMap++;
            // Only the first scout tower turns the GUI indicator on, and RemoveTower turns it off
            // when the count returns to 0.
            if (MapManager.mm.scoutTowersInMap == 1)
            {
                GUIManager.GUIMain.ScoutsTowersInMap(true);
            }
            isHunter = true;
        }
        UpdateSpritePosition();
        // Collider and health bar offsets are fixed per category, and the health bar is placed 6
        // units nearer than the sprite's z so it draws over it.
        if (category == "Artillery")
        {
            towerCollider.localPosition = new Vector3(0, -20, 0);
            healthBar.localPosition = new Vector3(-2f, 42, towerSprite.position.z - 6);
            healthBar.localScale = new Vector3(2.5f, 3, 1);
            // Ballistae fire from 20 units above towerCenter and other artillery from 10. Archers
            // fire from 15 left and 15 up of towerPosition.
            if (towerName == "Ballista" || towerName == "Repeating Ballista")
            {
                towerShootingPosition = new Vector3(towerCenter.x, towerCenter.y + 20f, towerPosition.z);
            }
            else
            {
                towerShootingPosition = new Vector3(towerCenter.x, towerCenter.y + 10f, towerPosition.z);
            }
            // The coroutine does all its work before its single yield, so StartCoroutine returns
            // with the pool already filled.
            StartCoroutine(InitProjectilesPool());
        }
        else if (category == "Archery")
        {
            healthBar.localPosition = new Vector3(-16.5f, 38, towerSprite.position.z - 6);
            healthBar.localScale = new Vector3(2, 2, 1);
            towerShootingPosition = new Vector3(towerPosition.x - 15, towerPosition.y + 15, towerPosition.z);
            StartCoroutine(InitProjectilesPool());

        }
        else if (category == "Magic")
        {
            towerCollider.localPosition = new Vector3(0f, -28, 0f);
            healthBar.localPosition = new Vector3(-1f, 17, towerSprite.position.z - 6);
            healthBar.localScale = new Vector3(2, 3, 1);
        }
        else if (category == "Scout")
        {
            towerCollider.localPosition = new Vector3(-9, -18, 0);
            towerCollider.localScale = new Vector3(25f, 25f, 5f);
            healthBar.localPosition = new Vector3(-10, 23, towerSprite.position.z - 6);
            healthBar.localScale = new Vector3(1.4f, 2, 1);
        }
        // A tower placed while the game is paused starts with its sprite and artillery paused as
        // well.
        if (SpeedManager._sm.isPaused)
        {
            towerSpriteScript.Paused(true);
            if (artilleryManager != null)
            {
                artilleryManager.PauseArtillery(true);
            }
        }

        UpdatesFromResearch();//Takes into account modifiers from research
        SetAreasOfEffect();
        towerSpriteScript.SetRank(rank);
        SetMaxUpgradeLevels(tS); //Either from profile or battle modifiers
        towersInSightOf = new List<TowerManager>(); //Empty list of close towers to gain moral bonus
        HideArea();
        towerEnabled = true;
        towerBeingRepaired = false;
        towerBeingUpgraded = false;
        reloadTimer = GetFireRate(); //Allow to Shoot inmediately
        // The health bar takes the sprite's z so it can place itself relative to the tower's
        // depth.
        healthBarScript.Init(towerSprite.position.z);
    }

    /// <summary>
    /// Copies the global pause flag to the sprite and, when present, the artillery piece.
    /// </summary>
    public void OnPausedMap()
    {
        towerSpriteScript.Paused(SpeedManager._sm.isPaused);
        if(artilleryManager!=null)
        {
            artilleryManager.PauseArtillery(SpeedManager._sm.isPaused);
        }
    }
    /// <summary>
    /// Swaps the health bar for the range display while selected, and selects the tower's repair or
    /// upgrade site if one exists. DeselectTower reverses each step and also clears the hover
    /// highlight.
    /// </summary>
    public void SelectTower()
    {
        HideHealthBar();
        ShowArea();
        towerSelected = true;
        if (towerSite != null)
        {
            MapManager.mm.SelectURSite(towerSite);
        }
    }

    public void DeselectTower()
    {
        ShowHealthBar();
        HideArea();
        towerSelected = false;
        towerSpriteScript.Dehighlight();
        if (towerSite != null)
        {
            MapManager.mm.DeselectURSite();
        }
    }

    /// <summary>
    /// Hover highlighting is ignored while the tower is selected.
    /// </summary>
    public void HighlightTower(bool val)
    {
        if (!towerSelected)
        {
            if (val)
            {
                towerSpriteScript.Highlight();
            }
            else
            {
                towerSpriteScript.Dehighlight();
            }
        }
    }
    /// <summary>
    /// Loads towers's data (name, damage, range, fire rate, etc.)
    /// </summary>
    /// <param name="tS"></param>

    public void StatsFromData(TowerStats tS)
    {
        // Copies base stats, category and lists from the record. Modifiers, rank and upgrade
        // levels are left as they are, so a tower converted by UpgradeToTower keeps its
        // accumulated bonuses on top of the new base values.
        towerName = tS.name;
        towerDamage = tS.damage;
        towerRange = tS.range;
        towerFireRate = tS.fireRate;
        damageType = tS.damageType;
        towerMoral = tS.moral;
        towerArmor = tS.armor;
        towerHealth = tS.towerHealth;
        towerFireResistance = tS.fireResistance;
        towerMagicResistance = tS.magicResistance;
        maxRank = tS.maxLevel;
        category = tS.category;
        towerType = tS.towerType;
        penetration = tS.penetration;
        constructionTimeModifier = tS.ConstructionTimeModifier();
        canShootFlying = tS.attackFlying;
        availableUpgrades = tS.upgrades;
        availableFeats = tS.feats;
        availableAbilities = tS.abilities;
    }

    /// <summary>
    /// Only Guards, Catapult, Scouts and Shrine set towerCenter here. For other names it keeps
    /// whatever value it already holds, which the artillery shooting positions and SpawnBalloon
    /// read. Catapult and Shrine also move the three area transforms down by 20 and 28.
    /// </summary>
    public void AlignTowerCenter()
    {
        switch (towerName)
        {
            case "Guards":
                towerCenter = new Vector3(towerPosition.x - 15, towerPosition.y, towerPosition.z);
                break;
            case "Catapult":
                towerCenter = new Vector3(towerPosition.x , towerPosition.y, towerPosition.z);
                previewAreaOfEffectTransform.localPosition = areaOfEffectTransform.localPosition = areaOfEffectColliderTransform.localPosition = new Vector3(0, -20, 0);
                break;
            case "Scouts":
                towerCenter = new Vector3(towerPosition.x-9, towerPosition.y, towerPosition.z);
                break;
            case "Shrine":
                towerCenter = new Vector3(towerPosition.x, towerPosition.y, towerPosition.z);
                previewAreaOfEffectTransform.localPosition = areaOfEffectTransform.localPosition = areaOfEffectColliderTransform.localPosition = new Vector3(0, -28, 0);
                break;
        }
    }

    /// <summary>
    /// Index 1 in the prefab table is the intact sprite, the same state index ChangeState uses.
    /// Snow comes from the arcade map when an ArcadeManager exists, from Difficulty when there is
    /// no campaign, and otherwise from the battle modifiers.
    /// </summary>
    public void InstantiateTowerSprites(string name)
    {
        towerSpriteObject = Instantiate(MainBuildingManager._mbm.buildingSpritesPrefabs[name][1], Vector3.zero, Quaternion.identity);
        towerSprite = towerSpriteObject.GetComponent<Transform>();
        towerSpriteScript = towerSpriteObject.GetComponent<TowerSpriteManager>();
        towerSpriteScript.tower = this;
        towerSprite.parent = transform;
        if (ArcadeManager._manager != null)
        {
            towerSpriteScript.InitSnow(ArcadeManager._manager.mapInfo.hasSnow);
        }
        else if (CampaignManager.campaign == null)
        {
            towerSpriteScript.InitSnow(Difficulty.diff.hasSnow);
        }
        else
        {
            towerSpriteScript.InitSnow(BattleModifiersManager._bmm.hasSnow);
        }
        UpdateSpritePosition();
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so the old sprite object still exists for the
    /// rest of this frame while a new one is created.
    /// </summary>
    public void RemoveTowerSprite()
    {
        Destroy(towerSpriteObject);
    }
    /// <summary>
    /// Sizes the range display and trigger from the modified range. The sprite scale is
    /// baseRangeAreaSpriteRadius * range * (1 + rangeModifier), so 13 with range 3 and 0.1 gives
    /// 42.9. The trigger uses the map's range reference on x and z with a fixed height of 40. It
    /// also resets and hides the preview, resizes a magic aura, and moves the sight trigger to
    /// match.
    /// </summary>
    public void SetAreasOfEffect()
    {
        baseRangeColliderRadiusX = MapManager.mm.rangeReference.x;
        baseRangeColliderRadiusY = MapManager.mm.rangeReference.z;
        previewAreaOfEffectTransform.localScale = areaOfEffectTransform.localScale=new Vector3(baseRangeAreaSpriteRadius * towerRange * (1 + rangeModifier), baseRangeAreaSpriteRadius * towerRange * (1 + rangeModifier), 1);
        areaOfEffectColliderTransform.localScale = new Vector3(baseRangeColliderRadiusX * towerRange * (1 + rangeModifier), 40, baseRangeColliderRadiusY * towerRange * (1+rangeModifier));
        if (towerName == "Scouts")
        {
            // Scouts place all three area transforms at a fixed offset, replacing any earlier
            // position.
            areaOfEffectColliderTransform.localPosition = areaOfEffectTransform.localPosition=previewAreaOfEffectTransform.localPosition = new Vector3(-10, -20, 0); ;
        }
        previewAreaOfEffectTransform.GetComponent<SpriteRenderer>().color = new Color(0.4117647f, 0.8f, 0, 0.7f);
        previewAreaOfEffectTransform.gameObject.SetActive(false);
        if (category == "Magic" && magicManager != null)
        {
            magicManager.ResizeAura();
        }
        sightRangeCollider.localPosition = areaOfEffectColliderTransform.localPosition;
    }

    /// <summary>
    /// Pulls tower bonuses from the campaign research controller, or from the arcade one when there
    /// is none. With neither, nothing changes. Each stat is removed and then re-added under the
    /// Research source. On the first call the removals are ignored because the source is absent,
    /// and later calls with unchanged figures leave totals the same. Both cost modifiers are
    /// assigned outright, not added.
    /// </summary>
    public void UpdatesFromResearch()
    {
        if (TechnologyManager.techCtrl != null)
        {
            RemoveModifier("damage", "Research", TechnologyManager.techCtrl.TowerDamageModifier());
            RemoveModifier("range", "Research", TechnologyManager.techCtrl.TowerRangeModifier());
            RemoveModifier("fireRate", "Research", TechnologyManager.techCtrl.TowerFirerateModifier());
            RemoveModifier("health", "Research", TechnologyManager.techCtrl.TowerHealthModifier());
            RemoveModifier("armor", "Research", TechnologyManager.techCtrl.TowerArmorBonus());

            AddNewModifier("damage", "Research", TechnologyManager.techCtrl.TowerDamageModifier());
            AddNewModifier("range", "Research", TechnologyManager.techCtrl.TowerRangeModifier());
            AddNewModifier("fireRate", "Research", TechnologyManager.techCtrl.TowerFirerateModifier());
            AddNewModifier("health", "Research", TechnologyManager.techCtrl.TowerHealthModifier());
            AddNewModifier("armor", "Research", TechnologyManager.techCtrl.TowerArmorBonus());

            goldCostModifier = TechnologyManager.techCtrl.TowerBuildingCostsModifier();
            resourcesCostModifier = TechnologyManager.techCtrl.TowerBuildingCostsModifier();
        }
        else if (ArcadeTechManager._atm != null)
        {
            RemoveModifier("damage", "Research", ArcadeTechManager._atm.TowerDamageModifier());
            RemoveModifier("range", "Research", ArcadeTechManager._atm.TowerRangeModifier());
            RemoveModifier("fireRate", "Research", ArcadeTechManager._atm.TowerFirerateModifier());
            RemoveModifier("health", "Research", ArcadeTechManager._atm.TowerHealthModifier());
            RemoveModifier("armor", "Research", ArcadeTechManager._atm.TowerArmorBonus());

            AddNewModifier("damage", "Research", ArcadeTechManager._atm.TowerDamageModifier());
            AddNewModifier("range", "Research", ArcadeTechManager._atm.TowerRangeModifier());
            AddNewModifier("fireRate", "Research", ArcadeTechManager._atm.TowerFirerateModifier());
            AddNewModifier("health", "Research", ArcadeTechManager._atm.TowerHealthModifier());
            AddNewModifier("armor", "Research", ArcadeTechManager._atm.TowerArmorBonus());

            goldCostModifier = ArcadeTechManager._atm.TowerBuildingCostsModifier();
            resourcesCostModifier = ArcadeTechManager._atm.TowerBuildingCostsModifier();
        }
    }

    /// <summary>
    /// Records the footprint, saves each cell's grid value into terrainBelow, and marks the cell
    /// with 6. terrainBelow is appended to, so the index pairing RemoveFromGrid relies on needs it
    /// empty beforehand, as EarlyInit leaves it.
    /// </summary>
    public void PlaceOnGrid(List<int[]> occupiedCells, List<int[]> upperLeftLowerRight) //At creation and when tower is moved
    {
        gridPlacement = occupiedCells;
        foreach (int[] corner in gridPlacement)
        {
            terrainBelow.Add(GridManager.gm.grid[corner[0], corner[1]]); //Store terrain values
            GridManager.gm.grid[corner[0], corner[1]] = 6;
        }
    }

    /// <summary>
    /// Restores the saved grid values pair by pair, then destroys the GameObject. That destroy is
    /// deferred to the end of the frame, so RemoveTower keeps running after this call.
    /// </summary>
    public void RemoveFromGrid()
    {
        for (int i = 0; i < gridPlacement.Count; i++)
        {
            int[] corner = gridPlacement[i];
            GridManager.gm.grid[corner[0], corner[1]] = terrainBelow[i];
        }
        Destroy(this.gameObject);
    }

    /// <summary>
    /// With a campaign research controller, the target type must be unlocked and affordable.
    /// Without one, affordability alone decides. The unmodified TowerCost is compared against stock
    /// per resource, so 100 gold needed with 99 held returns false.
    /// </summary>
    public bool CheckPossibleUpgrade(TowerStats tS)
    {

        if (TechnologyManager.techCtrl != null)
        {
            if (TechnologyManager.techCtrl._res.unlockedTowers.Contains(tS.name))
            {
                //Function to update cost
                int[] upgradeCost = MainBuildingManager._mbm.TowerCost(tS.name);
                if (upgradeCost[0] <= MapManager.mm.gold && upgradeCost[1] <= MapManager.mm.wood && upgradeCost[2] <= MapManager.mm.stone && upgradeCost[3] <= MapManager.mm.iron)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            //Function to update cost
            int[] upgradeCost = MainBuildingManager._mbm.TowerCost(tS.name);
            if (upgradeCost[0] <= MapManager.mm.gold && upgradeCost[1] <= MapManager.mm.wood && upgradeCost[2] <= MapManager.mm.stone && upgradeCost[3] <= MapManager.mm.iron)
            {
                return true;
            }
            else
            {
                return false;
            }
        }       
    }

    /// <summary>
    /// Begins converting the tower to tS. It disables the tower, plans a path to an upgrade site,
    /// charges the full TowerCost at once and puts the panel in standby. Artillery other than
    /// Bombardier has its piece hidden. UpgradeToTower performs the conversion later.
    /// </summary>
    public void StartTowerUpgrade(TowerStats tS)
    {
        towerBeingUpgradedTo = tS.name;
        int[] currentSite = new int[2] { AStarManager.asm.gridPos[0], AStarManager.asm.gridPos[1] };
        int[] targetCoordinates = towerCoordinates;
        towerEnabled = false;
        towerBeingUpgraded = true;
        List<CellGrid> path;
        // Unlike StartRepairing, the route choice here reads AStarManager.asm.bestPath: 0 means a
        // direct path, and any other value goes through the tent starting cell.
        if (!MapManager.mm.hasBuildersTent)
        {
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.BuildPathToUpgradeRepairSite(currentSite, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);
        }
        else if (AStarManager.asm.bestPath==0)
        {
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.BuildPathToUpgradeRepairSite(currentSite, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);
        }
        else
        {
           
            int[] tentPos = new int[] { MapManager.mm.tentStartingPoint.Y, MapManager.mm.tentStartingPoint.X };
            AStarManager.asm.DestroyPath();
            path = AStarManager.asm.GetShortestPathToUpgradeRepairSite(currentSite, tentPos, targetCoordinates, MouseManager.mm.terrOk, gridPlacement);
        }
        GameObject displayedPath = AStarManager.asm.HiddenDisplayPath(path);
        MapManager.mm.BuildUpgradeSite(this, tS.name, this.towerPosition, displayedPath, path,AStarManager.asm.bestPath);

        int[] cost = MainBuildingManager._mbm.TowerCost(tS.name);
        MapManager.mm.Gold(-cost[0]);
        MapManager.mm.Wood(-cost[1]);
        MapManager.mm.Stone(-cost[2]);
        MapManager.mm.Iron(-cost[3]);

        if (towerSelected)
        {
            GUIManager.GUIMain.towerUI.Standby(true);
        }

        if(category=="Artillery" && towerName != "Bombardier")//Off artillery
        {
            artillery.SetActive(false);
        }
    }

    /// <summary>
    /// Coroutine that converts the tower to tS. For artillery it first waits, checking once per
    /// frame, until the new type's prefab is loaded. It then unloads the old type's assets, loads
    /// the new stats and sprite, adds the new cost to the sell value, and rebuilds the artillery,
    /// magic or Bombardier parts. Health is refilled, the damaged-tower penalty is lifted, and
    /// research, areas and pools are refreshed.
    /// </summary>
    public IEnumerator UpgradeToTower(TowerStats tS)
    {
        // category still holds the old tower's value here because StatsFromData has not run yet,
        // so the wait applies only when upgrading from an artillery tower.
        if (category == "Artillery") {
            while (!MainBuildingManager._mbm.artilleriesPrefabs.ContainsKey(tS.name) || MainBuildingManager._mbm.artilleriesPrefabs[tS.name] == null)
            {
                yield return null;
            }
        }

        if (category == "Artillery")
        {
            // Unloading must happen before StatsFromData, because towerName still names the old
            // type at this point.
            AssetsBundleManager._abm.UnloadTower(towerName);
            AssetsBundleManager._abm.UnloadArtillery(towerName);
        }
        else
        {
            AssetsBundleManager._abm.UnloadTower(towerName);
        }
        
        // Lifts the -0.25 morale added at the damaged state. RemoveModifier ignores the call when
        // that source is absent.
        RemoveModifier("morale", "Damaged tower", -0.25f);
        StatsFromData(tS); //Make tower of new type
        SetMaxUpgradeLevels(tS);

        RemoveTowerSprite();
        if (AchievementsManager._manager != null)
        {
            AchievementsManager._manager.AddBuiltTower(towerName);
        }
        // Only the value side grows. A tower built for 100 gold and upgraded for 150 holds a
        // goldValue of 250 and sells for 125.
        int[] cost = MainBuildingManager._mbm.TowerCost(tS.name);
        goldValue += cost[0];
        woodValue += cost[1];
        stoneValue += cost[2];
        ironValue += cost[3];
        InstantiateTowerSprites(tS.name);
        towerSpriteScript.SetRank(rank);
        ShowMainSprite();
        towerState = 1;
        currentHealth = towerHealth;
        towerEnabled = true;
        towerBeingUpgraded = false;
        if (category == "Artillery" && towerName != "Bombardier")
        {
            artilleryManager = towerSpriteObject.GetComponent<ArtilleryManager>();
            InitArtillery(towerName);
            artilleryManager.InitArtillery(this);
            // The remembered fixed-fire point is applied to the new piece, so fixed targeting
            // survives the conversion.
            if (hasFixedFireActive)
            {
                SetFixedPointPosition(fixedFirePosition);

            }
            if (towerName == "Ballista" || towerName == "Repeating Ballista")
            {
                towerShootingPosition = new Vector3(towerCenter.x, towerCenter.y + 20f, towerPosition.z);
            }
        }
        // Temple and Battle Temple move the health bar and pass 1 or 2 to UpdateMagicTower.
        if(towerName=="Temple")
        {
            healthBar.localPosition = new Vector3(-1, 30, towerPosition.y - 100 - 287);
            magicManager.UpdateMagicTower(1);
        }
        else if(towerName=="Battle Temple")
        {
            healthBar.localPosition = new Vector3(-1, 63, towerPosition.y - 100 - 287);
            magicManager.UpdateMagicTower(2);
        }
        else if(towerName== "Bombardier")
        {
            if(AchievementsManager._manager!=null)
            {
                AchievementsManager._manager.RideTheSky();
            }
            //Instantiate balloon
            SpawnBalloon();
            // Destroy is deferred to the end of the frame, so reading
            // areaOfEffectTransform.localPosition on the next line still returns the old area's
            // position.
            Destroy(areaOfEffectTransform.gameObject);
            Vector3 holdPosition = areaOfEffectTransform.localPosition;
           
            GameObject aoe = Instantiate(MainBuildingManager._mbm.areaBombardierTower, transform);
            areaOfEffectTransform = aoe.transform;
            areaOfEffectTransform.localPosition = holdPosition;
            if (towerSelected)
            {
                ShowArea();
                bombardierManager.ShowAreasOfEffect();
            }
            else
            {
                HideArea();
            }
            //Destroy TowerRangeColliderManager, add BombardierTowerAreaCollider
            DestroyImmediate(areaOfEffectColliderTransform.GetComponent<TowerRangeColliderManager>());
           // The DestroyImmediate call removes the range component at once, so the
           // BombardierTowerAreaCollider added here handles the trigger from now on. It is linked
           // to the balloon SpawnBalloon just created.
           BombardierTowerAreaCollider bo= areaOfEffectColliderTransform.gameObject.AddComponent<BombardierTowerAreaCollider>();
            bo.bombardier = bombardierManager;
        }
        UpdatesFromResearch();//After nre modifiers are available
        SetAreasOfEffect();
        if (towerName == "Rangers")
        {
            isHunter = true;
        }
        //Reinit corresponding pools
        if (category == "Artillery")
        {
            // Artillery pools are destroyed and rebuilt for the new projectile type. Archer arrows
            // are kept, and InitArrow runs on each again with the current shooting position.
            DestroyProjectilesPools();
            StartCoroutine(InitProjectilesPool());
        }
        if (category == "Archery")
        {
            ReInitArrowsPool();
        }
        if (towerSelected)
        {
            GUIManager.GUIMain.towerUI.CloseAndReopenPanel();
        }
        UpdateHealthBar();
    }

    public void HideMainSprite()
    {
        towerSpriteObject.SetActive(false);
    }

    public void ShowMainSprite()
    {
        towerSpriteObject.SetActive(true);
    }

    /// <summary>
    /// Creates the balloon 15 units above towerCenter, initialises it with this tower, and sets its
    /// depth one unit nearer than the tower sprite. If the range trigger already carries a
    /// BombardierTowerAreaCollider, it is pointed at the new balloon. On the first spawn, inside
    /// UpgradeToTower, that component is added afterwards and linked there.
    /// </summary>
    public void SpawnBalloon()
    {
        //Instantiate balloon on top of tower
        Vector3 pos = new Vector3(towerCenter.x, towerCenter.y + 15, 0);
        bombardier = Instantiate(MainBuildingManager._mbm.artilleriesPrefabs["Bombardier"], pos, Quaternion.identity);
        bombardierManager = bombardier.GetComponent<BombardierManager>();
        bombardierManager.Init(this);
        bombardierManager.BalloonHolderDepthBuffer(-GridManager.gm.GetCellByY(towerPosition.y) * 2 - 11);
        //find the TowerAreaCollider and add it to the bombardier
        BombardierTowerAreaCollider areaCollider = areaOfEffectColliderTransform.gameObject.GetComponent<BombardierTowerAreaCollider>();
        if (areaCollider != null)
        {
            areaCollider.bombardier = bombardierManager;
        }
    }

    public void StartRespawnBalloon()
    {
        isRespawningBalloon = true;
        balloonTimer = balloonRespawnTime;
    }
    /// <summary>
    /// Counts down in fixed steps. With 10 seconds and a 0.02 step, the new balloon appears after
    /// 500 steps. FixedUpdate calls this only while the tower is enabled, not inactive and the game
    /// is unpaused, so the countdown stops otherwise.
    /// </summary>
    public void RespawnBalloonTimer()
    {
        if(isRespawningBalloon)
        {
            balloonTimer -= Time.fixedDeltaTime;
            if(balloonTimer<=0)
            {
                SpawnBalloon();
                isRespawningBalloon = false;
            }
        }
    }

    public void SetMaxUpgradeLevels(TowerStats tS)
    {
        maxDamageUpgradeLevel = tS.maxDamageUpgrade;
        maxRangeUpgradeLevel = tS.maxRangeUpgrade;
        maxFirerateUpgradeLevel = tS.maxFireRateUpgrade;
    }

    /// <summary>
    /// Returns 2 when the chosen line ('D', 'R' or 'F') is at its cap, 1 when the next level is
    /// affordable, 0 when it is not, and 3 for any other letter. Gold is scaled by (1 +
    /// goldCostModifier). The others are scaled by (1 + resourcesCostModifier + that resource's
    /// battle modifier), then truncated. So 100 gold at -0.1 costs 90, and 50 wood at -0.1 plus 0.2
    /// costs 55.
    /// </summary>
    public int CheckUpgradeFeasibility(char cat)
    {
        switch (cat)
        {
            case 'D':
                if(damageUpgradeLevel < maxDamageUpgradeLevel)
                {
                    // upgradesCosts is indexed by category, line letter and current level, then by
                    // resource in the order gold, wood, stone, iron.
                    int costGoldD = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][0]*(1+goldCostModifier));
                    int costWoodD = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][1]*(1+resourcesCostModifier+BattleModifiersManager._bmm.woodCostModifiers));
                    int costStoneD = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                    int costIronD = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
                    if(costGoldD<=MapManager.mm.gold && costWoodD<=MapManager.mm.wood && costStoneD<=MapManager.mm.stone && costIronD <= MapManager.mm.iron)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }                   
                }
                else
                {
                    return 2;
                }
            case 'R':
                if (rangeUpgradeLevel < maxRangeUpgradeLevel)
                {
                    int costGoldR = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][0] * (1 + goldCostModifier));
                    int costWoodR = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
                    int costStoneR = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                    int costIronR= (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
                    if (costGoldR <= MapManager.mm.gold && costWoodR <= MapManager.mm.wood && costStoneR <= MapManager.mm.stone && costIronR <= MapManager.mm.iron)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 2;
                }
            case 'F':
                if (firerateUpgradeLevel < maxFirerateUpgradeLevel)
                {
                    int costGoldF = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][0] * (1 + goldCostModifier));
                    int costWoodF = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
                    int costStoneF= (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                    int costIronF= (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
                    if (costGoldF <= MapManager.mm.gold && costWoodF <= MapManager.mm.wood && costStoneF <= MapManager.mm.stone && costIronF <= MapManager.mm.iron)
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 2;
                }
            default:
                return 3;
        }
    }

    /// <summary>
    /// Charges the next damage level with the same pricing as CheckUpgradeFeasibility, adds the
    /// paid amounts to the sell value, and grants +0.1 damage under the Upgrade source. It checks
    /// neither the cap nor the stock, so CheckUpgradeFeasibility must return 1 first.
    /// </summary>
    public void UpgradeDamage()
    {
        int costGold = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][0]*(1+ goldCostModifier));
        int costWood = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][1]*(1+resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
        int costStone = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
        int costIron = (int)(MapManager.mm.upgradesCosts[category]['D'][damageUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
        goldValue += costGold;
        woodValue += costWood;
        stoneValue += costStone;
        ironValue += costIron;
        MapManager.mm.Gold(-costGold);
        MapManager.mm.Wood(-costWood);
        MapManager.mm.Stone(-costStone);
        MapManager.mm.Iron(-costIron);
        AddNewModifier("damage", "Upgrade", 0.1f);
        // The level is raised after pricing, so the price read is for the level being bought.
        damageUpgradeLevel += 1;
        GUIManager.GUIMain.UpdateTowerPanel();
    }

    /// <summary>
    /// Same flow as UpgradeDamage for range. The tower's area and any balloon area are resized
    /// afterwards to match the new range.
    /// </summary>
    public void UpgradeRange()
    {
        int costGold = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][0] * (1 + goldCostModifier));
        int costWood = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
        int costStone = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
        int costIron = (int)(MapManager.mm.upgradesCosts[category]['R'][rangeUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
        goldValue += costGold;
        woodValue += costWood;
        stoneValue += costStone;
        ironValue += costIron;
        MapManager.mm.Gold(-costGold);
        MapManager.mm.Wood(-costWood);
        MapManager.mm.Stone(-costStone);
        MapManager.mm.Iron(-costIron);
        AddNewModifier("range", "Upgrade", 0.1f);
        rangeUpgradeLevel += 1;
        SetAreasOfEffect();
        if (bombardierManager != null)
        {
            bombardierManager.SetAreaOfEffect();
        }
        GUIManager.GUIMain.UpdateTowerPanel();
    }

    /// <summary>
    /// Same flow for fire rate. Each +0.1 shortens later reloads through GetFireRate, so 2.0
    /// seconds becomes 2.0 / 1.1, about 1.82.
    /// </summary>
    public void UpgradeFireRate()
    {

        int costGold = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][0] * (1 + goldCostModifier));
        int costWood = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
        int costStone = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
        int costIron = (int)(MapManager.mm.upgradesCosts[category]['F'][firerateUpgradeLevel][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
        goldValue += costGold;
        woodValue += costWood;
        stoneValue += costStone;
        ironValue += costIron;
        MapManager.mm.Gold(-costGold);
        MapManager.mm.Wood(-costWood);
        MapManager.mm.Stone(-costStone);
        MapManager.mm.Iron(-costIron);
        AddNewModifier("fireRate", "Upgrade", 0.1f);
        firerateUpgradeLevel += 1;
        GUIManager.GUIMain.UpdateTowerPanel();
    }

    /// <summary>
    /// Creates one empty source table for each of the eleven stat names that AddNewModifier and
    /// RemoveModifier accept. Any other name throws KeyNotFoundException in those methods.
    /// </summary>
    public void InitModifiers()
    {
        modifiersExpanded = new Dictionary<string, Dictionary<string, float>>();
        modifiersExpanded.Add("damage", new Dictionary<string, float>());
        modifiersExpanded.Add("range", new Dictionary<string, float>());
        modifiersExpanded.Add("fireRate", new Dictionary<string, float>());
        modifiersExpanded.Add("morale", new Dictionary<string, float>());
        modifiersExpanded.Add("health", new Dictionary<string, float>());
        modifiersExpanded.Add("armor", new Dictionary<string, float>());
        modifiersExpanded.Add("penetration", new Dictionary<string, float>());
        modifiersExpanded.Add("fireResistance", new Dictionary<string, float>());
        modifiersExpanded.Add("magicResistance", new Dictionary<string, float>());
        modifiersExpanded.Add("goldCost", new Dictionary<string, float>());
        modifiersExpanded.Add("resourcesCost", new Dictionary<string, float>());
    }


    /// <summary>
    /// Adds only the battle-wide bonuses that are non-zero, so zero values leave no entries. Scout
    /// range, lowered magic resistance and tower defence all use the Officer perk source, but each
    /// sits in its own stat table.
    /// </summary>
    public void AddBattleModifiers()
    {
        if (BattleModifiersManager._bmm.totalDamage != 0)
        {
            AddNewModifier("damage", "Battle modifiers", BattleModifiersManager._bmm.totalDamage);
        }
        if (BattleModifiersManager._bmm.totalRange != 0)
        {
            AddNewModifier("range", "Battle modifiers", BattleModifiersManager._bmm.totalRange);
        }
        if (BattleModifiersManager._bmm.totalFireRate != 0)
        {
            AddNewModifier("fireRate", "Battle modifiers", BattleModifiersManager._bmm.totalFireRate);
        }
        if (BattleModifiersManager._bmm.totalMorale != 0)
        {
            AddNewModifier("morale", "Battle modifiers", BattleModifiersManager._bmm.totalMorale);
        }
        if (BattleModifiersManager._bmm.healthModifier != 0)
        {
            AddNewModifier("health", "Battle modifiers", BattleModifiersManager._bmm.healthModifier);
        }

        if (category == "Scout")
        {
            if (BattleModifiersManager._bmm.scoutsRangeModifier != 0)
            {
                AddNewModifier("range", "Officer perk", BattleModifiersManager._bmm.scoutsRangeModifier);
            }
        }

        if (BattleModifiersManager._bmm.lowerMagicModifier != 0)
        {
            AddNewModifier("magicResistance", "Officer perk", (BattleModifiersManager._bmm.lowerMagicModifier));
        }

        if (BattleModifiersManager._bmm.towerDefenseModifier != 0)
        {
            AddNewModifier("armor", "Officer perk", (BattleModifiersManager._bmm.towerDefenseModifier));
        }

    }

    /// <summary>
    /// With this tower selected, holding left shift and pressing Z deals 30 piercing damage through
    /// TakeDamage.
    /// </summary>
    private void Update()
    {
        if (Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.Z))
        {
            if (towerSelected)
            {
                TakeDamage(30, 0);
            }
        }
    }
    /// <summary>
    /// Logs each non-zero source in the form stat -&gt; source:value.
    /// </summary>
    public void PrintModifiers()
    {
        foreach (KeyValuePair<string, Dictionary<string, float>> modis in modifiersExpanded)
        {
            foreach (KeyValuePair<string, float> mod in modis.Value)
            {
                if (mod.Value != 0)
                {
                    UnityEngine.Debug.Log(modis.Key + " -> " + mod.Key + ":" + mod.Value);
                }
            }
        }
    }


    /// <summary>
    /// Adds value to the stat's entry for this source, creating it if needed, and to the matching
    /// summed field. Two calls of 0.1 under Upgrade leave 0.2 in both places. Negative values are
    /// penalties and follow the same path. Range changes resize the area at once, and the stat
    /// panels refresh when the tower is selected.
    /// </summary>
    public void AddNewModifier(string name, string source, float value)
    {
        if (modifiersExpanded[name].ContainsKey(source))
        {
            modifiersExpanded[name][source] += value;
        }
        else
        {
            modifiersExpanded[name].Add(source, value);
        }
        switch (name)
        {
            case "damage":               
                damageModifier += value;
                break;
            case "range":
                rangeModifier += value;
                SetAreasOfEffect();
                break;
            case "fireRate":             
                fireRateModifier += value;
                break;
            case "morale":               
                moralModifier += value;
                break;
            case "health":             
                healthModifier += value;
                break;
            case "armor":              
                armorModifier += value;
                break;
            case "penetration":              
                penetrationModifier += value;
                break;
            case "fireResistance":              
                fireResistanceModifier += value;
                break;
            case "magicResistance":              
                magicResistanceModifier += value;
                break;
            case "goldCost":
                goldCostModifier+=value;
                break;
            case "resourcesCost":
                resourcesCostModifier += value;
                break;
        }
        if (towerSelected)
        {
            GUIManager.GUIMain.UpdateTowerPanel();
            GUIManager.GUIMain.towerStatsGUI.UpdatePanel();

        }
    }

    /// <summary>
    /// Takes value off the source entry and the summed field, and drops the entry when it reaches
    /// exactly 0. Removing -0.15 from a -0.30 neighbour entry leaves -0.15. Only the given amount
    /// is removed, so it should match what was added.
    /// </summary>
    public void RemoveModifier(string name, string source, float value)
    {
        // A source that was never added is ignored, so the flat field only drops by what was
        // actually added.
        if (!modifiersExpanded[name].ContainsKey(source))
        {
            return;
        }
        modifiersExpanded[name][source] -= value;
        if (modifiersExpanded[name][source] == 0)
        {
            modifiersExpanded[name].Remove(source);
        }
        switch (name)
        {
            case "damage":
                damageModifier -= value;
                break;
            case "range":
                rangeModifier -= value;
                SetAreasOfEffect();
                break;
            case "fireRate":
                fireRateModifier -= value;
                break;
            case "morale":
                moralModifier -= value;
                break;
            case "health":
                healthModifier -= value;
                break;
            case "armor":
                armorModifier -= value;
                break;
            case "penetration":
                penetrationModifier -= value;
                break;
            case "fireResistance":
                fireResistanceModifier -= value;
                break;
            case "magicResistance":
                magicResistanceModifier -= value;
                break;
            case "goldCost":
                goldCostModifier -= value;
                break;
            case "resourcesCost":
                resourcesCostModifier -= value;
                break;
        }
        if (towerSelected)
        {
            GUIManager.GUIMain.UpdateTowerPanel();
            GUIManager.GUIMain.towerStatsGUI.UpdatePanel();
        }
    }

    /// <summary>
    /// Clears the source table and zeroes all eleven summed fields and the three upgrade levels.
    /// InitModifiers must run again before any AddNewModifier call, as ChangeState does next.
    /// </summary>
    public void ResetModifiers()
    {
        modifiersExpanded.Clear();
        damageUpgradeLevel = rangeUpgradeLevel = firerateUpgradeLevel = 0;
        damageModifier  = rangeModifier = fireRateModifier = 0;
        moralModifier = healthModifier = armorModifier = penetrationModifier = 0;
        fireResistanceModifier = magicResistanceModifier = goldCostModifier = resourcesCostModifier = 0;
    }

    /// <summary>
    /// For each of damage, range and fire rate that has an Upgrade entry, subtracts the entry from
    /// the summed field and sets it to 0 while keeping the key. It then walks back through every
    /// bought level, taking its price off the sell value. Prices are recomputed with FloorToInt and
    /// the current cost modifiers, so two damage levels of 100 and 150 gold lower goldValue by 250.
    /// </summary>
    public void RemoveAllUpgradesModifiers()//Remove with sell value
    {
        //To know total value that was added remove only modifiers that were added from upgrades, that can be added from the sum of upgrade cost added in every level bought
        if (modifiersExpanded["damage"].ContainsKey("Upgrade"))
        {
            float v = modifiersExpanded["damage"]["Upgrade"];
            damageModifier -= v;
            modifiersExpanded["damage"]["Upgrade"] = 0;
            // Counts down from the last bought level, so two levels visit indices 1 and then 0.
            for (int i = damageUpgradeLevel - 1; i >= 0; i--)
            {
                goldValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['D'][i][0] *(1+ goldCostModifier));
                woodValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['D'][i][1] * (1 + resourcesCostModifier+BattleModifiersManager._bmm.woodCostModifiers));
                stoneValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['D'][i][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                ironValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['D'][i][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
            }
            damageUpgradeLevel = 0;
        }

        if (modifiersExpanded["range"].ContainsKey("Upgrade"))
        {
            float v = modifiersExpanded["range"]["Upgrade"];
            rangeModifier -= v;
            modifiersExpanded["range"]["Upgrade"] = 0;
            for (int i = rangeUpgradeLevel - 1; i >= 0; i--)
            {
                goldValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['R'][i][0] * (1 + goldCostModifier));
                woodValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['R'][i][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
                stoneValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['R'][i][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                ironValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['R'][i][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
            }
            rangeUpgradeLevel = 0;
        }

        if (modifiersExpanded["fireRate"].ContainsKey("Upgrade"))
        {
            float v = modifiersExpanded["fireRate"]["Upgrade"];
            fireRateModifier -= v;
            modifiersExpanded["fireRate"]["Upgrade"] = 0;
            for (int i = firerateUpgradeLevel - 1; i >= 0; i--)
            {
                goldValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['F'][i][0] * (1 + goldCostModifier));
                woodValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['F'][i][1] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.woodCostModifiers));
                stoneValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['F'][i][2] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.stoneCostModifiers));
                ironValue -= Mathf.FloorToInt(MapManager.mm.upgradesCosts[category]['F'][i][3] * (1 + resourcesCostModifier + BattleModifiersManager._bmm.ironCostModifiers));
            }
            firerateUpgradeLevel = 0;
        }
    }

    /// <summary>
    /// LevelUp always adds the four Rank entries together, so finding one under damage is taken to
    /// mean the other three exist. The entries are set to 0 and kept, and rank itself is reset by
    /// the caller.
    /// </summary>
    public void RemoveAllRankModifiers()//No cost to remove
    {
        if (modifiersExpanded["damage"].ContainsKey("Rank"))
        {
            float dmg = modifiersExpanded["damage"]["Rank"];
            float rng = modifiersExpanded["range"]["Rank"];
            float frt = modifiersExpanded["fireRate"]["Rank"];
            float mrl = modifiersExpanded["morale"]["Rank"];
            damageModifier -= dmg;
            rangeModifier -= rng;
            fireRateModifier -= frt;
            moralModifier -= mrl;
            modifiersExpanded["damage"]["Rank"] = 0;
            modifiersExpanded["range"]["Rank"] = 0;
            modifiersExpanded["fireRate"]["Rank"] = 0;
            modifiersExpanded["morale"]["Rank"] = 0;
        }
    }

    /// <summary>
    /// Adds to the running bonus. Undoing it takes a call with the opposite amount.
    /// </summary>
    public void SetArmorBonus(float mod)
    {
        armorBonus += mod;
    }

    public void SetMagicBonus(float mod)
    {
        magicBonus += mod;
    }

    /// <summary>
    /// Preview the range from tower selection panel
    /// </summary>
    /// <param name="range"></param>
    public void PreviewRange(float range)
    {
        // Scales the preview directly by the given value, so the caller passes a sprite-space
        // scale rather than a range. The Bombardier's own preview is then updated.
        previewAreaOfEffectTransform.localScale = new Vector3(range, range, 1);
        previewAreaOfEffectTransform.gameObject.SetActive(true);
        if(bombardierManager!=null)
        {
            bombardierManager.PreviewAreaUpdate();
        }
    }

    public void HidePreviewRange()
    {
        if (previewAreaOfEffectTransform != null)
        {
            previewAreaOfEffectTransform.gameObject.SetActive(false);
        }
        if (bombardierManager != null)
        {
            bombardierManager.StopPreviewAreaUpdate();
        }
    }

    /// <summary>
    /// Shows the range sprite and each ability's area, plus the magic aura unless the tower is
    /// inactive. HideArea reverses the same three steps.
    /// </summary>
    public void ShowArea()
    {
        showArea = true;
        areaOfEffectTransform.gameObject.SetActive(true);
        foreach (TowerAbility ability in abilities.Values)
        {
            ability.ShowArea();
        }
        if (magicManager != null && towerState!=TowerStates.TOWERSTATE_INACTIVE)
        {
            magicManager.ToggleAura(true);
        }
    }

    public void HideArea()
    {
        showArea = false;
        areaOfEffectTransform.gameObject.SetActive(false);
        foreach (TowerAbility ability in abilities.Values)
        {
            ability.HideArea();
        }
        if (magicManager != null && towerState != TowerStates.TOWERSTATE_INACTIVE)
        {
            magicManager.ToggleAura(false);
        }
    }

    /// <summary>
    /// Appends size new inactive arrows bound to this tower. The counter starts at the old count,
    /// so pooledArrows[i] is always the arrow just added. Growing 2 arrows by 3 fills indices 2, 3
    /// and 4.
    /// </summary>
    public void GrowArrowsPool(int size)
    {
        int oldCount = pooledArrows.Count();
        for (int i = oldCount; i < oldCount + size; i++)
        {
            GameObject a = Instantiate(arrowPrefab);
            a.SetActive(false);
            pooledArrows.Add(a.GetComponent<Arrow>());
            pooledArrows[i].InitArrow(towerShootingPosition, this);
        }
    }

    /// <summary>
    /// Destroys and removes the last size arrows. size must not exceed the pool count, or
    /// RemoveRange throws. Shrinking 5 arrows by 2 destroys indices 4 and 3.
    /// </summary>
    public void ReduceArrowsPool(int size)
    {
        for (int i = pooledArrows.Count - 1; i > pooledArrows.Count - 1 - size; i--)
        {
            Destroy(pooledArrows[i].gameObject);
        }
        pooledArrows.RemoveRange(pooledArrows.Count - size, size);
        pooledArrows.TrimExcess();
    }

    /// <summary>
    /// Runs InitArrow again on each pooled arrow with the current shooting position and this tower,
    /// as UpgradeToTower does after a type change.
    /// </summary>
    public void ReInitArrowsPool()
    {
        for (int i = 0; i <= pooledArrows.Count - 1; i++)
        {
            pooledArrows[i].InitArrow(towerShootingPosition, this);
        }
    }

    //Spawn prefabs and get references from them
    public IEnumerator InitProjectilesPool()
    {
        // Replaces the pool that matches towerName with fresh inactive instances. Archer types get
        // two arrows, Catapult, Cannon and Bombard one area projectile, Ballista one bolt and
        // Repeating Ballista two. Names not listed, such as Rangers, create nothing. Since a shot
        // only takes an inactive instance, pool size caps how many shots can be in flight.
        switch (towerName)
        {
            case "Guards":
                pooledArrows = new List<Arrow>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(arrowPrefab);
                    a.SetActive(false);
                    pooledArrows.Add(a.GetComponent<Arrow>());
                    pooledArrows[i].InitArrow(towerShootingPosition, this);
                }
                break;

            case "Catapult":
                pooledAreaProjectiles = new List<AreaProjectile>();
                for (int i = 0; i < 1; i++)
                {
                    GameObject a = Instantiate(artilleryBulletPrefab);
                    a.SetActive(false);
                    pooledAreaProjectiles.Add(a.GetComponent<AreaProjectile>());
                    pooledAreaProjectiles[i].InitProjectile(towerShootingPosition, this);
                }
                break;

            case "Cannon":
                pooledAreaProjectiles = new List<AreaProjectile>();
                for (int i = 0; i < 1; i++)
                {
                    GameObject a = Instantiate(cannonballPrefab);
                    a.SetActive(false);
                    pooledAreaProjectiles.Add(a.GetComponent<AreaProjectile>());
                    pooledAreaProjectiles[i].InitProjectile(towerShootingPosition, this);
                }
                break;

            case "Bombard":
                pooledAreaProjectiles = new List<AreaProjectile>();
                for (int i = 0; i < 1; i++)
                {
                    GameObject a = Instantiate(bombardBallPrefab);
                    a.SetActive(false);
                    pooledAreaProjectiles.Add(a.GetComponent<AreaProjectile>());
                    pooledAreaProjectiles[i].InitProjectile(towerShootingPosition, this);
                }
                break;

            case "Ballista":
                pooledBolts = new List<BallistaBolt>();
                for (int i = 0; i < 1; i++)
                {
                    GameObject a = Instantiate(ballistaDart);
                    a.SetActive(false);
                    pooledBolts.Add(a.GetComponent<BallistaBolt>());
                    pooledBolts[i].InitProjectile(towerShootingPosition, this);
                }
                break;
            
            case "Repeating Ballista":
                pooledBolts = new List<BallistaBolt>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(ballistaDart);
                    a.SetActive(false);
                    pooledBolts.Add(a.GetComponent<BallistaBolt>());
                    pooledBolts[i].InitProjectile(towerShootingPosition, this);
                }
                break;

            case "Composite Bow":
                pooledArrows = new List<Arrow>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(arrowPrefab);
                    a.SetActive(false);
                    pooledArrows.Add(a.GetComponent<Arrow>());
                    pooledArrows[i].InitArrow(towerShootingPosition, this);
                }
                break;

            case "Crossbow":
                pooledArrows = new List<Arrow>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(arrowPrefab);
                    a.SetActive(false);
                    pooledArrows.Add(a.GetComponent<Arrow>());
                    pooledArrows[i].InitArrow(towerShootingPosition, this);
                }
                break;

            case "Repeating Crossbow":
                pooledArrows = new List<Arrow>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(arrowPrefab);
                    a.SetActive(false);
                    pooledArrows.Add(a.GetComponent<Arrow>());
                    pooledArrows[i].InitArrow(towerShootingPosition, this);
                }
                break;

            case "Sniper":
                pooledArrows = new List<Arrow>();
                for (int i = 0; i < 2; i++)
                {
                    GameObject a = Instantiate(arrowPrefab);
                    a.SetActive(false);
                    pooledArrows.Add(a.GetComponent<Arrow>());
                    pooledArrows[i].InitArrow(towerShootingPosition, this);
                }
                break;
        }
        yield return null;
    }

    /// <summary>
    /// Checks arrows, then area projectiles, then bolts, and destroys only the first non-empty
    /// pool, each object after a 2 second delay.
    /// </summary>
    public void DestroyProjectilesPools()
    {
        if (pooledArrows.Count > 0)
        {
            foreach (Arrow a in pooledArrows)
            {
                Destroy(a.gameObject,2f);
            }
            pooledArrows.Clear();
        }
        else if (pooledAreaProjectiles.Count > 0)
        {
            foreach (AreaProjectile p in pooledAreaProjectiles)
            {
                Destroy(p.gameObject, 2f);
            }
            pooledAreaProjectiles.Clear();
        }
        else if(pooledBolts.Count>0)
        {
            foreach(BallistaBolt p in pooledBolts)
            {
                Destroy(p.gameObject, 2f);

            }
            pooledBolts.Clear();
        }
    }

    /// <summary>
    /// Returns the first arrow that is not active in the hierarchy, or null when all are in flight.
    /// Shoot then fires nothing for that attempt.
    /// </summary>
    public Arrow ShootFromPool()
    {
        foreach (Arrow arrow in pooledArrows)
        {
            if (!arrow.gameObject.activeInHierarchy)
            {
                return arrow;
            }
        }
        return null;
    }


    /// <summary>
    /// When this returns null, ShootPosition's call on the projectile throws, the exception is
    /// logged, and no shot is fired.
    /// </summary>
    public AreaProjectile ShootProjectileFromPool()
    {
        foreach (AreaProjectile projectile in pooledAreaProjectiles)
        {
            if (!projectile.gameObject.activeInHierarchy)
            {
                return projectile;
            }
        }
        return null;
    }


    public BallistaBolt ShootBoltFromPool()
    {
        foreach (BallistaBolt projectile in pooledBolts)
        {
            if (!projectile.gameObject.activeInHierarchy)
            {
                return projectile;
            }
        }
        return null;
    }

    /// <summary>
    /// Collects every inactive bolt, which can be more or fewer than two. ShootPosition uses the
    /// first two.
    /// </summary>
    public List<BallistaBolt> ShootTwoBoltsFromPool()
    {
        List<BallistaBolt> twoBolts = new List<BallistaBolt>();
        foreach (BallistaBolt projectile in pooledBolts)
        {
            if (!projectile.gameObject.activeInHierarchy)
            {
                twoBolts.Add(projectile);
            }
        }
        return twoBolts;
    }

    /// <summary>
    /// Counts down while reloading. On the first step at or below 0, it clears reloading and
    /// refills the timer from GetFireRate. With 1.6 seconds and a 0.02 step, that takes 80
    /// countdown steps plus the step that resets.
    /// </summary>
    void ReloadTimer()
    {
        if (reloadTimer <= 0)
        {
            reloading = false;
            reloadTimer = GetFireRate();
        }
        else
        {
            reloadTimer -= Time.fixedDeltaTime;
        }
    }

    #region Targetting

    /// <summary>
    /// Dispatches on shootingMode. An unknown mode leaves the target as it is, and any exception
    /// from a pick method is logged instead of reaching FixedUpdate.
    /// </summary>
    public void ChooseTarget()
    {
        searchingForTarget = true;
        try
        {
            switch (shootingMode)
            {
                case 0://First
                    PickFirstInPaths();
                    break;
                case 1://First Outlaw
                    PickFirstEnemy();
                    break;
                case 2://Fastest one
                    PickFastest();
                    break;
                case 3://Toughest one
                    PickToughest();
                    break;
                case 4://Flying over anything else
                    PickFlyingFirst();
                    break;
            }
        }
        catch (System.Exception e)
        {
            UnityEngine.Debug.Log("Targetting problem");
            UnityEngine.Debug.Log(e);
        }

    }

    public void SetShootingMode(int newShootingMode)
    {
        shootingMode = newShootingMode;
    }

    public int GetShootingMode()
    {
        return shootingMode;
    }

    /// <summary>
    /// Takes the first entry in list order that exists, is not an undetected infiltrator and is not
    /// dead. In fixed-target mode it must also be in the artillery's fixed area. Unlike the other
    /// pick methods, it removes nothing and leaves targetEnemy unchanged when nothing qualifies.
    /// </summary>
    void PickFirstEnemy()
    {
        if (enemiesInRange.Count > 0)
        {
            foreach (EnemyUnit ue in enemiesInRange)
            {
                if (ue != null)
                {
                    if (!ue.infiltrating || ue.unitDetected)
                    {
                        if (!ue.isDead)//If the enemy is not dead
                        {
                            //If artillery fixed target mode is on
                            if (artilleryManager == null || !artilleryManager.fixedTargetMode)
                            {
                                targetEnemy = ue;
                                changingTarget = false;
                                searchingForTarget = false;
                                break;
                            }
                            else if (artilleryManager != null && artilleryManager.fixedTargetMode)
                            {
                                if (artilleryManager.targetsInFixedArea.Contains(ue.instanceID))
                                {
                                    targetEnemy = ue;
                                    changingTarget = false;
                                    searchingForTarget = false;
                                    break;
                                }
                            }
                        }
                        else //If the enemy is dead
                        {
                            continue;

                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Finds the usable enemy with the most health, removing null entries and undetected
    /// infiltrators as it goes. Ties keep the earlier enemy. modIndex starts at 0, so if no enemy
    /// has health above 0, the first entry is used, and in fixed-target mode the closing Contains
    /// check guards that choice. An empty list clears targetEnemy.
    /// </summary>
    void PickToughest()
    {
        int maxHealth = 0; //Maximum health as of now
        int health;
        int modIndex = 0; //Temporal index

        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (enemiesInRange[i] != null && (!enemiesInRange[i].infiltrating || enemiesInRange[i].unitDetected))
            {
                //If fixed target is off   
                if (artilleryManager == null || !artilleryManager.fixedTargetMode)
                {
                    health = enemiesInRange[i].GetHealth();
                    if (health <= maxHealth)
                    {
                        continue;
                    }
                    else
                    {
                        maxHealth = health;
                        modIndex = i;
                    }
                }
                else if (artilleryManager.fixedTargetMode)//If fixed target mode is on
                {
                    if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[i].instanceID))
                    {
                        health = enemiesInRange[i].GetHealth();
                        if (health <= maxHealth)
                        {
                            continue;
                        }
                        else
                        {
                            maxHealth = health;
                            modIndex = i;
                        }
                    }
                }
            }
            else
            {
                enemiesInRange.RemoveAt(i);
                enemiesInRange.TrimExcess(); //Clean up values
            }
        }
        if (enemiesInRange.Count > 0)
        {
            if (artilleryManager != null && artilleryManager.fixedTargetMode)
            {
                if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[modIndex].instanceID))
                {
                    targetEnemy = enemiesInRange[modIndex];
                    changingTarget = false;
                    searchingForTarget = false;
                }
            }
            else
            {
                targetEnemy = enemiesInRange[modIndex];
                changingTarget = false;
                searchingForTarget = false;
            }
        }
        else
        {
            targetEnemy = null;
        }
    }

    /// <summary>
    /// Same scan by GetSpeed. The first of equally fast enemies wins, and when no speed is above 0,
    /// index 0 is used.
    /// </summary>
    void PickFastest()
    {
        float maxSpeed = 0; //Maximum speed as of now
        float speed;
        int modIndex = 0; //Temporal index
        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (enemiesInRange[i] != null && (!enemiesInRange[i].infiltrating || enemiesInRange[i].unitDetected))
            {
                if (artilleryManager == null || !artilleryManager.fixedTargetMode)
                {
                    speed = enemiesInRange[i].GetSpeed();
                    if (speed > maxSpeed)
                    {
                        maxSpeed = speed;
                        modIndex = i;
                    }
                }
                else if (artilleryManager.fixedTargetMode)
                {
                    if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[i].instanceID))
                    {
                        speed = enemiesInRange[i].GetSpeed();
                        if (speed > maxSpeed)
                        {
                            maxSpeed = speed;
                            modIndex = i;
                        }
                    }
                }
            }
            else
            {
                enemiesInRange.RemoveAt(i);
                enemiesInRange.TrimExcess(); //Clean up values
            }
        }
        if (enemiesInRange.Count > 0)
        {
            if (artilleryManager != null && artilleryManager.fixedTargetMode)
            {
                if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[modIndex].instanceID))
                {
                    targetEnemy = enemiesInRange[modIndex];
                    changingTarget = false;
                    searchingForTarget = false;
                }
            }
            else
            {
                targetEnemy = enemiesInRange[modIndex];
                changingTarget = false;
                searchingForTarget = false;
            }
        }
        else
        {
            targetEnemy = null;
        }
    }

    /// <summary>
    /// Same scan, choosing the smallest totalDist against a starting value of 100000. An enemy at
    /// 100000 or more never wins, and index 0 is used when no enemy is lower.
    /// </summary>
    void PickFirstInPaths()
    {
        float minDist = 100000; //Minimum distance as of now
        float dist;
        int modIndex = 0; //Temporal index
        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (enemiesInRange[i] != null && (!enemiesInRange[i].infiltrating || enemiesInRange[i].unitDetected))
            {

                if (artilleryManager == null || !artilleryManager.fixedTargetMode)
                {
                    dist = enemiesInRange[i].totalDist;
                    if (dist < minDist)
                    {
                        minDist = dist;
                        modIndex = i;

                    }
                }
                else if (artilleryManager.fixedTargetMode)
                {
                    if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[i].instanceID))
                    {
                        dist = enemiesInRange[i].totalDist;
                        if (dist < minDist)
                        {
                            minDist = dist;
                            modIndex = i;

                        }

                    }

                }

            }
            else //If enemy is null or hidden
            {
                enemiesInRange.RemoveAt(i);
                enemiesInRange.TrimExcess(); //Clean up values
            }
        }
        if (enemiesInRange.Count > 0)
        {
            if (artilleryManager != null && artilleryManager.fixedTargetMode)
            {
                if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[modIndex].instanceID))
                {
                    targetEnemy = enemiesInRange[modIndex];
                    changingTarget = false;
                    searchingForTarget = false;
                }
            }
            else
            {
                targetEnemy = enemiesInRange[modIndex];
                changingTarget = false;
                searchingForTarget = false;
            }
        }
        else
        {
            targetEnemy = null;
        }
    }

    /// <summary>
    /// Like PickFirstInPaths, but a flyer's totalDist is multiplied by 0.1 before comparing, so a
    /// flyer at 400 (counted as 40) beats a ground unit at 50.
    /// </summary>
    void PickFlyingFirst()
    {
        float minDist = 100000; //Minimum distance as of now
        float dist;
        int modIndex = 0; //Temporal index
        for (int i = 0; i < enemiesInRange.Count; i++)
        {
            if (enemiesInRange[i] != null && (!enemiesInRange[i].infiltrating || enemiesInRange[i].unitDetected))
            {
                if (artilleryManager == null || !artilleryManager.fixedTargetMode)
                {
                    dist = enemiesInRange[i].totalDist;
                    if (enemiesInRange[i].unitType == 'F')
                    {
                        dist *= 0.1f; //Weight towards flying if both
                    }
                    if (dist < minDist)
                    {
                        minDist = dist;
                        modIndex = i;
                    }
                }
                else if (artilleryManager.fixedTargetMode)
                {
                    if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[i].instanceID))
                    {
                        dist = enemiesInRange[i].totalDist;
                        if (enemiesInRange[i].unitType == 'F')
                        {
                            dist *= 0.1f; //Weight towards flying if both
                        }
                        if (dist < minDist)
                        {
                            minDist = dist;
                            modIndex = i;
                        }
                    }
                }
            }
            else
            {
                enemiesInRange.RemoveAt(i);
                enemiesInRange.TrimExcess(); //Clean up values            
            }
        }
        if (enemiesInRange.Count > 0)
        {
            if (artilleryManager != null && artilleryManager.fixedTargetMode)
            {
                if (artilleryManager.targetsInFixedArea.Contains(enemiesInRange[modIndex].instanceID))
                {
                    targetEnemy = enemiesInRange[modIndex];
                    changingTarget = false;
                    searchingForTarget = false;
                }
            }
            else
            {
                targetEnemy = enemiesInRange[modIndex];
                changingTarget = false;
                searchingForTarget = false;
            }
        }
        else
        {
            targetEnemy = null;
        }
    }


    /// <summary>
    /// Drops the enemy from this tower's list, from the balloon's arrow and bomb targets, and from
    /// every ability. targetEnemy is left as it is.
    /// </summary>
    public void RemoveEnemyInRange(EnemyUnit target)
    {
        enemiesInRange.Remove(target);
        if(bombardierManager!=null)
        {
            bombardierManager.RemoveTargetFromArrows(target);
            bombardierManager.RemoveTargetFromBombs(target);
        }
        foreach(TowerAbility ability in abilities.Values)
        {
            ability.RemoveTarget(target);
        }
    }
    #endregion

    /// <summary>
    /// Fires an artillery shot at a point. Catapult, Cannon and Bombard use one area projectile,
    /// Bombard at 1.8 scale. Ballista uses one bolt, and Repeating Ballista two, each offset by 5
    /// units according to the piece's facing, 0 to 7. Non-bolt shots move and play the smoke puff
    /// for that facing. Bolts also carry whether the target flies.
    /// </summary>
    public void ShootPosition(Vector3 position, bool isFlying)
    {
        if (OnTowerFire != null)
        {
            OnTowerFire();
        }

        float projScaleModifier = 1;
        bool usingBolt = false;
        switch (towerName)
        {
            case "Catapult":
               projectileInstance = ShootProjectileFromPool();
                projScaleModifier = 1;

                break;
            case "Cannon":
                projectileInstance = ShootProjectileFromPool();
                projScaleModifier = 1;
                break;
            case "Bombard":
                projectileInstance = ShootProjectileFromPool();
                projScaleModifier = 1.8f;
                break;
            case "Ballista":
                boltInstance = ShootBoltFromPool();
                usingBolt = true;
                break;
            case "Repeating Ballista":
                List<BallistaBolt> secondBolt = ShootTwoBoltsFromPool();
                // ShootTwoBoltsFromPool can return fewer than two, and then the volley is skipped.
                if (secondBolt.Count < 2)
                {
                    return;
                }
                boltInstance = secondBolt[0];
                secondBoltInstance = secondBolt[1];
                //Adjust second bolt position, if the ballista is repeating
                switch (artilleryManager.facingDirection)
                {
                    case 0:
                        boltInstance.ReAlignBolt(new Vector3(0, 5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(0, -5, 0));
                        break;
                    case 1:
                        boltInstance.ReAlignBolt(new Vector3(0, 5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(5, 0, 0));
                        break;
                    case 2:
                        boltInstance.ReAlignBolt(new Vector3(-5, 0, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(5, 0, 0));
                        break;
                    case 3:
                        boltInstance.ReAlignBolt(new Vector3(-5, 5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(5, 0, 0));
                        break;
                    case 4:
                        boltInstance.ReAlignBolt(new Vector3(0, -5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(0, 5, 0));
                        break;
                    case 5:
                        boltInstance.ReAlignBolt(new Vector3(0, -5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(0, 5, 0));
                        break;
                    case 6:
                        boltInstance.ReAlignBolt(new Vector3(5, 0, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(-5, 0, 0));
                        break;
                    case 7:
                        boltInstance.ReAlignBolt(new Vector3(0, -5, 0));
                        secondBoltInstance.ReAlignBolt(new Vector3(0, 5, 0));
                        break;
                }
                usingBolt = true;
                break;
        }

        if (!usingBolt)
        {
            // Smoke offsets are fixed per facing direction and sit one unit nearer than the piece
            // on z.
            if (artilleryManager != null && artilleryManager.smokePuff != null)
            {
                switch (artilleryManager.facingDirection)
                {
                    case 0:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(11, 20, -1);
                        break;
                    case 1:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(7, 25, -1);
                        break;
                    case 2:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(0, 27, -1);
                        break;
                    case 3:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(-7, 25, -1);
                        break;
                    case 4:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(-11, 20, -1);
                        break;
                    case 5:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(-8, 14, -1);
                        break;
                    case 6:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(-1, 12, -1);
                        break;
                    case 7:
                        artilleryManager.smokePuff.transform.localPosition = new Vector3(8, 14, -1);
                        break;
                }
                artilleryManager.smokePuff.Play();
            }
            // If no pooled projectile was free, this call throws, the exception is logged, and the
            // shot is lost.
            try
            {
                projectileInstance.Shoot(position, GetDamage(), projScaleModifier);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.Log(e);
            }
        }
        else
        {
            if (towerName == "Repeating Ballista")
            {
                boltInstance.ShootBolt(position, this, GetDamage(), isFlying);
                secondBoltInstance.ShootBolt(position, this, GetDamage(), isFlying);
            }
            else
            {
                boltInstance.ShootBolt(position, this, GetDamage(), isFlying);
            }
        }
    }

    /// <summary>
    /// Direct fire for archery and magic towers, skipped while MapManager.mm.surrenderToKrovans is
    /// set. Archers play a sound by type, take a pooled arrow, roll critical and morale effects,
    /// and add the flying bonus before firing. Magic towers slow targetEnemy, then remove it from
    /// the list and clear it so the next step chooses again. Artillery firing is not handled here.
    /// </summary>
    public void Shoot(EnemyUnit target)
    {
        if (!MapManager.mm.surrenderToKrovans)
        {
            if (OnTowerFire != null)
            {
                OnTowerFire();
            }
            if (category == "Archery")
            {
                switch (towerName)
                {
                    case "Guards":
                        AudioController.Play("BowShot", towerTransform);
                        break;
                    case "Composite Bow":
                        AudioController.Play("BowShot", towerTransform);
                        break;
                    case "Sniper":
                        AudioController.Play("SniperShot", towerTransform);
                        break;
                    case "Rangers":
                        AudioController.Play("BowShot", towerTransform);
                        break;
                    default://Crossbows
                        AudioController.Play("CrossbowShot", towerTransform);
                        break;
                }
                arrowInstance = ShootFromPool();
                //On critical hit tower, dequeue critical roll
                int critPlus = 0; //Additional damage (attack damage +critical crit)
                // critPlus is the critical hit's extra over base damage. If CriticalDamage(10)
                // returns 20, critPlus is 10, added on top of whatever damage the morale roll
                // selects.
                bool isCrit = false;
                if (hasCriticalHit && abilities[TowerAbilityIDs.CRITICAL_HIT].IsCritical())
                {
                    critPlus = abilities[TowerAbilityIDs.CRITICAL_HIT].CriticalDamage(towerDamage) - towerDamage;
                    isCrit = true;
                }
                int dmg = 0;
                // -1 uses halved damage, 0 normal and 1 doubled. With base 10, modifier 0.2 and a
                // critical extra of 10, a doubled shot deals 12 + 10 + 10 = 32.
                switch (MoralDoubleDamage())
                {
                    case -1:
                        dmg = GetHalvedDamage() + critPlus;
                        break;
                    case 0:
                        dmg = GetDamage() + critPlus;
                        break;
                    case 1:
                        dmg = GetDoubledDamage() + critPlus;
                        break;
                }
                // The flying bonus scales base damage, not modified damage. Base 10 with
                // BonusDamage 0.25 adds ceil(2.5) = 3.
                if (hasBonusVsFlying)
                {
                    if (target.unitType == 'F')
                    {
                        dmg += Mathf.CeilToInt(towerDamage * abilities[TowerAbilityIDs.AIMING_HIGH].BonusDamage());
                    }
                }
                //Hit
                if (!target.isDead && arrowInstance != null)
                {
                    arrowInstance.ShootArrow(target, dmg, GetPenetration());
                    arrowInstance.isCritical = isCrit;
                    // Poison and fire ticks are scaled by the battle bonuses and rounded up, so 4
                    // per second with a 0.5 bonus becomes 6.
                    if (hasPoisonArrows)
                    {
                        arrowInstance.PoisonArrow(Mathf.CeilToInt(abilities[TowerAbilityIDs.POISON_ARROW].DamagePerSecond() * (1 +BattleModifiersManager._bmm.bonusPoisonDamage)), abilities[TowerAbilityIDs.POISON_ARROW].Duration());
                    }
                    if (hasFlamingArrows)
                    {
                        arrowInstance.FlamingArrow(Mathf.CeilToInt(abilities[TowerAbilityIDs.FLAMING_ARROW].DamagePerSecond()*(1+BattleModifiersManager._bmm.bonusFireDamage)), abilities[TowerAbilityIDs.FLAMING_ARROW].Duration());
                    }
                    target.HitWouldKill(dmg, 0, GetPenetration()); //Then enemy dies
                }
            }
            else if (category == "Magic")//Artillery excluded, does on crash
            {
                magicManager.AttackSlowEffect(targetEnemy);
                enemiesInRange.Remove(targetEnemy);
                targetEnemy = null;
            }
        }
    }


    /// <summary>
    /// Picks an aim point in priority order: the artillery's locked target, then lastInAreaPosition
    /// if the piece already faces it, then its current facing when no enemies are in range.
    /// Otherwise only the first listed enemy is examined. It is fired at if alive and in the facing
    /// direction; if not, the piece fires along its facing. Each branch sets artilleryShooting.
    /// </summary>
    public void ShootArtillery()
    {
        if (!artilleryShooting)
        {
            
            if (artilleryManager.targetEnemyScript != null)//If there's a target, ignore rest
            {
               
                ShootPosition(artilleryManager.lockedVector, artilleryManager.targetEnemyScript.unitType == 'F');
                artilleryShooting = true;
                
            }
            else if (artilleryManager.ReturnShootingDirection(lastInAreaPosition) == artilleryManager.facingDirection)//If not, check the facing direction 
            {
                ShootPosition(lastInAreaPosition,false);
                artilleryShooting = true;
            }
            else if (enemiesInRange.Count <= 0)
            {
                artilleryManager.FireCurrentFacingDirection(); //If no targets, fire at the direction the artillery is facing   
                ShootPosition(artilleryManager.lockedVector,false);
                artilleryShooting = true;
            }
            else
            {
                bool fire = false;
                foreach (EnemyUnit target in enemiesInRange)
                {
                    
                    if (!target.isDead && artilleryManager.ReturnShootingDirection(target.targetItem.position) == artilleryManager.facingDirection)
                    {
                        if (!MapManager.mm.surrenderToKrovans)
                        {
                            ShootPosition(target.targetItem.position, target.unitType == 'F');
                        }
                        artilleryShooting = true;
                        fire = true;
                        break;
                    }
                    else if (!fire)
                    {
                        artilleryManager.FireCurrentFacingDirection(); //If no targets in between, fire at the direction we're facing
                        ShootPosition(artilleryManager.lockedVector,false);
                        artilleryShooting = true;
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Refunds half of each accumulated value, truncated, then removes the tower. The amounts match
    /// SellTowerValue.
    /// </summary>
    public void SellTower()
    {
        MapManager.mm.Gold((int)(goldValue * sellModifier));
        MapManager.mm.Wood((int)(woodValue * sellModifier));
        MapManager.mm.Stone((int)(stoneValue * sellModifier));
        MapManager.mm.Iron((int)(ironValue * sellModifier));

        RemoveTower(); //Not to revert to its prefab, to remove it entirely
    }

    /// <summary>
    /// Tears the tower down in this order: pools, the per-type map modifier (lowered by 0.1), grid
    /// cells and GameObject, selection, scout count, hunter detection, the map's tower list, the
    /// ruins penalty, the balloon and the loaded assets. The GameObject destroy is deferred, so the
    /// remaining steps still run, and DestroyImmediate then removes this component at once.
    /// </summary>
    public void RemoveTower()
    {
        towerEnabled = false;
        DestroyProjectilesPools();
        if (MainBuildingManager._mbm.towersTypesInMapMod.ContainsKey(towerName))
        {
            MainBuildingManager._mbm.towersTypesInMapMod[towerName] -= 0.1f;
        }
        RemoveFromGrid();
        MapManager.mm.selectedTower = null;
        if (category == "Scout")
        {
            MapManager.mm.scoutTowersInMap--;
            if (MapManager.mm.scoutTowersInMap == 0)
            {
                GUIManager.GUIMain.ScoutsTowersInMap(false);
            }
        }
        if (isHunter)
        {
            foreach (EnemyUnit unit in enemiesInRange)
            {
                // Enemies in range of a hunter tower are set back to undetected as it leaves.
                unit.DetectUnit(false);
            }
        }
        MapManager.mm.towersInMap.Remove(this);
        //remove towers in neighbors effect if ruined
        if (towerState == TowerStates.TOWERSTATE_INACTIVE)
        {
            RemoveRuinsEffectOnNeighbors();
        }
        if(bombardierManager!=null)
        {
            bombardierManager.TowerDestroyed();
        }
        if (category == "Artillery")
        {
            AssetsBundleManager._abm.UnloadTower(towerName);
            AssetsBundleManager._abm.UnloadArtillery(towerName);
        }
        else
        {
            AssetsBundleManager._abm.UnloadTower(towerName);
        }

        DestroyImmediate(this); //Also the method
    }

    /// <summary>
    /// Preview of the gold value of the tower.
    /// </summary>
    /// <returns>The tower value.</returns>
    public int[] SellTowerValue()
    {
        // Same truncated halves as SellTower. Values of 155, 40, 0 and 9 preview as 77, 20, 0 and
        // 4.
        return new int[] { (int)(goldValue * sellModifier), (int)(woodValue * sellModifier), (int)(stoneValue * sellModifier), (int)(ironValue * sellModifier) }; ;
    }

    /// <summary>
    /// Checks if the Tower has an Ability.
    /// </summary>
    /// <returns><c>true</c>, if ability was set, <c>false</c> otherwise.</returns>
    /// <param name="ab">Ability to check.</param>
    public bool HasAbility(TowerAbilityIDs ab)
    {
        if (abilities.ContainsKey(ab))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Adds an ability to the tower if it is researched, available and affordable.
    /// </summary>
    /// <param name="ability">Ability.</param>
    public void AddTowerAbility(TowerAbilityIDs ability)
    {
        // Adds the ability only when it is affordable, listed for this tower type, not already
        // owned, and researched to a level above 0. That level is passed to the ability. The
        // object is parented to the tower at a fixed offset, which differs for scouts. Gold is
        // charged as ceil(cost * (1 + specialAbilitiesCost)), so 40 with 0.1 costs 44. A failed
        // check does nothing.
        int isRes = TowerAbilitiesManager._manager.IsResearched(ability);
        if (MapManager.mm.CheckAbilityCost(ability) && availableAbilities.Contains(ability) && !HasAbility(ability) && isRes>0)
        {
            GameObject talentObject = Instantiate(TowerAbilitiesManager._manager.abilityPrefab);
            TowerAbility talent = talentObject.GetComponent<TowerAbility>();
            talent.InitTowerAbility(this, TowerAbilitiesManager._manager.abilitiesStats[(int)ability],isRes);
            abilities.Add(ability, talent);
       
            talentObject.transform.SetParent(this.transform);
            if (category != "Scout")
            {
                talentObject.transform.localPosition = new Vector3(-14, -37, -1);
            }
            else
            {
                talentObject.transform.localPosition = new Vector3(-10, -18, -1);
            }
            MapManager.mm.Gold(-Mathf.CeilToInt(TowerAbilitiesManager._manager.abilitiesStats[(int)ability].abilityCost*(1+BattleModifiersManager._bmm.specialAbilitiesCost)));
           
            
        }   
    }

    /// <summary>
    /// Removes the special ability.
    /// </summary>
    /// <param name="ability">Ability.</param>
    public void RemoveSpecialAbility(TowerAbilityIDs ability)
    {
        // Delegates removal to the ability itself, and the entry in abilities is left in place
        // here.
        if (HasAbility(ability))
        {
            abilities[ability].RemoveTowerAbility();
        }
    }

    /// <summary>
    /// Removes all abilities.
    /// </summary>
    public void RemoveAllAbilities()
    {
    }

    /// <summary>
    /// Toggles the active abilities.
    /// </summary>
    /// <param name="val">If set to <c>true</c> value.</param>
    public void ToggleActiveAbilities(bool val)
    {
        // ChangeState suspends every ability at state 3, and RepairCompleted reactivates them.
        foreach (TowerAbility ab in abilities.Values)
        {
            if (val)
            {
                ab.Reactivate();
            }
            else
            {
                ab.Suspend();
            }
        }
    }

    /// <summary>
    /// Applies a hit and moves the tower through its states. Any repair or upgrade in progress is
    /// aborted or cancelled first. Unless MapManager.mm.TowersThorMode is set or the tower is
    /// inactive, the matching resistance is subtracted, floored at 0, and the result is added to
    /// the map's damage total. Health is then clamped to 0..towerHealth. If the tower is selected,
    /// the open tower menu reopens to show the change.
    /// </summary>
    public void TakeDamage(int damage, int damageType)
    {
        
        if (towerBeingRepaired)
        {
            towerSite.AbortWork();
        }
        if (towerBeingUpgraded)
        {
            towerSite.CancelWork();
        }
        if (!MapManager.mm.TowersThorMode && towerState != TowerStates.TOWERSTATE_INACTIVE)
        {
            int d = 0;
            switch (damageType)
            {
                case 0://Armored or piercing
                    // The resistance matching the damage type is subtracted, and the result is
                    // never below 0. Piercing uses the armor shown by GetArmor. For example, 30
                    // piercing against armor 5 with modifier 1 and no bonus takes 6 and deals 24.
                    d = (int)Mathf.Clamp(damage - GetArmor(), 0, float.MaxValue);
                    currentHealth -= d;
                    MapManager.mm.totalDamageToTowers += d;
                    break;
                // Uses the same value as GetFireResistance. 20 fire damage against resistance 8
                // with modifier 0.25 subtracts 10 and deals 10.
                case 1://Fire or bludgeoning
                    d = (int)Mathf.Clamp(damage - Mathf.CeilToInt(towerFireResistance * (1 + fireResistanceModifier)), 0, float.MaxValue);
                    currentHealth -= d;
                    MapManager.mm.totalDamageToTowers += d;
                    break;
                // Uses the scaled magic resistance without the magicBonus that GetMagicResistance
                // adds.
                case 2://Magic
                    d = (int)Mathf.Clamp(damage - Mathf.CeilToInt(towerMagicResistance * (1 + magicResistanceModifier)), 0, float.MaxValue);
                    currentHealth -= d;
                    MapManager.mm.totalDamageToTowers += d;
                    break;
            }
        }
        currentHealth = Mathf.Clamp(currentHealth, 0, towerHealth);
        UpdateHealthBar();
        if (towerState == 1)
        {
            // The threshold is (int)(towerHealth / 2f), so a tower with 101 health becomes damaged
            // at 50 or below, provided health is still above 0.
            if (currentHealth <= (int)(towerHealth / 2f) && currentHealth > 0)
            {
                ChangeState(2);
                if (towerName == "Scouts" || towerName == "Catapult" || towerName == "Guards")
                {
                    AudioController.Play("WoodTowerCollapse", towerTransform);
                }
                else
                {
                    AudioController.Play("StoneTowerCollapse", towerTransform);
                }
                // Adds -0.25 morale under the Damaged tower source, which UpgradeToTower removes
                // again.
                AddNewModifier("morale", "Damaged tower", -0.25f);
                VFX vfx = VFXManager._manager.GetD1Debris();
                vfx.SetVFX(towerSprite.position);
                vfx.Activate();

            }
            else if (currentHealth <= 0)
            {
                // Dropping straight from state 1 to 0 skips the damaged state, so no Damaged tower
                // penalty is added, while neighbours still receive the ruins penalty.
                ChangeState(3);
                if (OnTowerFire != null)
                {
                    OnTowerFire();
                }
                if (GameSettings.settings.GetCamshake())
                {
                    CameraShaker.Instance.ShakeOnce(3f, 15f, 0.2f, 2.2f);
                }
                if (towerName == "Scouts" || towerName == "Catapult" || towerName == "Guards")
                {
                    AudioController.Play("WoodTowerCollapse", towerTransform);
                }
                else
                {
                    AudioController.Play("StoneTowerCollapse", towerTransform);
                }
                RuinsEffectOnNeighbors();
                VFX vfx = VFXManager._manager.GetD1Debris();
                vfx.SetVFX(towerSprite.position);
                vfx.Activate();

            }
        }
        else if (towerState == 2 && currentHealth <= 0)
        {
            // From state 2 the collapse changes state, shakes the camera, plays the sound and
            // applies the ruins penalty, without debris or OnTowerFire.
            ChangeState(3);
            if (GameSettings.settings.GetCamshake())
            {
                CameraShaker.Instance.ShakeOnce(3f, 15f, 0.2f, 2.2f);
            }
            if (towerName == "Scouts" || towerName == "Catapult" || towerName == "Guards")
            {
                AudioController.Play("WoodTowerCollapse", towerTransform);
            }
            else
            {
                AudioController.Play("StoneTowerCollapse", towerTransform);
            }
            RuinsEffectOnNeighbors();
        }
        //Update GUI if tower is selected
        if (towerSelected && GUIManager.GUIMain.towerUIOpen)
        {
            GUIManager.GUIMain.OpenTowerMenu();
        }
    }

    /// <summary>
    /// Stores the new state and swaps the sprite for that state's prefab, using the same depth rule
    /// and snow choice as the initial sprite. States other than 3 re-enable colliders, the rank
    /// display and the fixed-fire area. State 3 suspends abilities, clears the target and enemy
    /// list, disables the tower and its range trigger, stops artillery, and may strip upgrades and
    /// rank depending on difficulty settings.
    /// </summary>
    public void ChangeState(int newState)
    {
        towerState = newState;
        Destroy(towerSpriteObject);
        // The whole state setup below runs only when the map has a sprite prefab for this tower
        // name and state.
        if (MainBuildingManager._mbm != null && MainBuildingManager._mbm.buildingSpritesPrefabs[towerName][newState] != null)//Local safety check for specific towers
        {
            towerSpriteObject = Instantiate(MainBuildingManager._mbm.buildingSpritesPrefabs[towerName][newState], Vector3.zero, Quaternion.identity);
            towerSprite = towerSpriteObject.GetComponent<Transform>();
            towerSpriteScript = towerSpriteObject.GetComponent<TowerSpriteManager>();
            towerSpriteScript.tower = this;
            towerSprite.parent = transform;
            towerSprite.localPosition = Vector3.zero;
            towerSprite.localPosition = new Vector3(0, 0, -GridManager.gm.GetCellByY(towerPosition.y) * 2 - 10);
            if (ArcadeManager._manager != null)
            {
                towerSpriteScript.InitSnow(ArcadeManager._manager.mapInfo.hasSnow);
            }
            else if (CampaignManager.campaign == null)
            {
                towerSpriteScript.InitSnow(Difficulty.diff.hasSnow);
            }
            else
            {
                towerSpriteScript.InitSnow(BattleModifiersManager._bmm.hasSnow);
            }
            if (newState != 3)
            {
                towerCollider.gameObject.SetActive(true);
                areaOfEffectColliderTransform.gameObject.SetActive(true);
                towerSpriteScript.SetRank(rank);
                if (magicManager != null)
                {
                    magicManager.MagicInRuins(false);
                }
                if(artilleryManager!=null && !fixedPointArea.gameObject.activeSelf)
                {
                    fixedPointArea.gameObject.SetActive(true);
                }
            }
            else
            {
                ToggleActiveAbilities(false);
                targetEnemy = null;
                if (magicManager != null)
                {
                    magicManager.MagicInRuins(true);
                }
                if (towerSelected)
                {
                    GUIManager.GUIMain.towerUI.Standby(true);
                }
                if (towerSite != null)
                {
                    towerSite.AbortWork();
                }
                towerEnabled = false;
                if(bombardierManager!=null)
                {
                    bombardierManager.TowerDestroyed();
                }

                // Each enemy drops this tower from its towersInAreaOf before the list is cleared,
                // and enemies near a hunter lose detection.
                foreach (EnemyUnit unit in enemiesInRange)
                {
                    if (unit != null)
                    {
                        unit.towersInAreaOf.Remove(this);
                    }
                }
                if (isHunter)
                {
                    foreach (EnemyUnit unit in enemiesInRange)
                    {
                        unit.DetectUnit(false);
                    }
                }
                enemiesInRange.Clear();
                if (artilleryManager != null)
                {
                    fixedPointArea.gameObject.SetActive(false);
                    artilleryManager.targetsInFixedArea.Clear();
                }

                //Check Difficulties
                if (Difficulty.diff.mods.destroyedTowersLoseExperience && Difficulty.diff.mods.destroyedTowersLoseUpgrades)
                {
                    // With both loss options, upgrade and rank bonuses come off first, while the
                    // levels are still known for lowering the sell value. The modifier table is
                    // then wiped and rebuilt with only battle and research sources, which also
                    // drops others such as neighbour ruins or damaged-tower penalties. Rank
                    // returns to 1 with a threshold of 30.
                    rank = 1;
                    experience = 0;
                    experienceToNext = 30;
                    RemoveAllUpgradesModifiers();
                    RemoveAllRankModifiers();
                    ResetModifiers();
                    InitModifiers();
                    AddBattleModifiers();
                    UpdatesFromResearch();

                }

                
                else
                {
                    // With only one loss option, just that part is removed and all other sources
                    // stay.
                    if (Difficulty.diff.mods.destroyedTowersLoseUpgrades)
                    {
                          RemoveAllUpgradesModifiers();
                    }
                    if (Difficulty.diff.mods.destroyedTowersLoseExperience)
                    {
                        rank = 1;
                        experience = 0;
                        experienceToNext = 30;
                        RemoveAllRankModifiers();
                    }
                }
           
                // The area is resized because upgrade or rank range may have been removed, and the
                // trigger is then turned off while the tower is in ruins.
                SetAreasOfEffect();
                areaOfEffectColliderTransform.gameObject.SetActive(false);
                if (category == "Artillery")
                {
                    artilleryManager.ToggleActiveArtillery(false);
                }
                if (towerSelected)
                {
                    GUIManager.GUIMain.towerUI.CloseAndReopenPanel();
                    GUIManager.GUIMain.towerStatsGUI.UpdatePanel();
                }
            }
        }
    }

    /// <summary>
    /// Spawns the named artillery piece as a child, two units nearer than the tower sprite on z,
    /// and takes its ArtilleryManager. The caller must still call InitArtillery on that manager.
    /// </summary>
    public void InitArtillery(string name)
    {
        artillery = Instantiate(MainBuildingManager._mbm.artilleriesPrefabs[name], transform);
        artillery.transform.localPosition = new Vector3(towerSprite.localPosition.x, towerSprite.localPosition.y, towerSprite.localPosition.z - 2);
        artilleryManager = artillery.GetComponent<ArtilleryManager>();
        artillery.SetActive(true);
    }

    public void ToggleActiveArtillery(bool active)
    {
        artilleryManager.ToggleActiveArtillery(active);
    }

    public void StartFixedFirePositioning()
    {
        MainBuildingManager._mbm.fixedPointMarker.Activate(this);
    }

    /// <summary>
    /// Only artillery towers react. The area is moved to the point, linked to the piece and shown,
    /// and the point is remembered so UpgradeToTower can set it again on a new piece.
    /// </summary>
    public void SetFixedPointPosition(Vector3 position)
    {
        if (artilleryManager != null)//ONLY ARTILLERY
        {
            //Set fixed position in artillery
            artilleryManager.SetFixedFirePoint(position);

            fixedPointArea.transform.position = position;
            fixedPointArea.GetComponent<FixedPointCollider>().ownerArtillery = artilleryManager;
            fixedPointArea.SetActive(true);
            hasFixedFireActive = true;
            fixedFirePosition = position;
        }
    }

    /// <summary>
    /// Turns fixed-target mode off on the piece, hides the area, and clears hasFixedFireActive so
    /// an upgrade will not set the point again.
    /// </summary>
    public void CancelFixedFirePositioning()
    {
        if (artilleryManager != null)
        {
            artilleryManager.fixedTargetMode = false;
            artilleryManager.hasReachedFixedTarget = false;
            fixedPointArea.SetActive(false);
            hasFixedFireActive = false;
        }
    }

    #region Special Talents methods
    /// <summary>
    /// Checks agains damage doubling or halving from moral
    /// </summary>
    /// <returns></returns>
    public int MoralDoubleDamage()
    {
        // Rolls an integer from 1 to 99, since Random.Range excludes the upper bound. At 50 morale
        // or more, the double-damage chance is (morale - 50) / 2 with integer division, so 75
        // gives 12 in 99 and 50 gives none. Below 50, (50 - morale) / 2 is the half-damage chance,
        // so 20 gives 15 in 99.
        int curMoral = GetMoral();
        if (curMoral >= 50)
        {
            if (UnityEngine.Random.Range(1, 100) <= Mathf.CeilToInt((curMoral - 50) / 2))
            {
                return 1; //Double damage
            }
        }
        else if (curMoral < 50)
        {//Same with half rolls
            if (UnityEngine.Random.Range(1, 100) <= Mathf.CeilToInt((50 - curMoral) / 2))
            {
                return -1;//Half damage
            }
        }
        return 0; //Regular damage
    }

    /// <summary>
    /// Always passes with iron discipline. Otherwise a roll of 1 to 99 must not exceed morale, so
    /// 100 always passes, 0 never does, and 60 passes 60 times in 99.
    /// </summary>
    public bool CheckAgainstMorale()
    {
        if (hasIronDiscipline)
        {
            return true;
        }
        if (UnityEngine.Random.Range(1, 100) <= GetMoral())
        {
            return true;
        }
        else
        {
            return false;
        }

    }

    /// <summary>
    /// Adds the base damage once more to the modified damage. Base 10 with modifier 0.2 gives 12 +
    /// 10 = 22, not 24.
    /// </summary>
    public int GetDoubledDamage()
    {
        return Mathf.CeilToInt(towerDamage * (1 + damageModifier)) + towerDamage;//Damage added again (x2)
    }
    /// <summary>
    /// Subtracts half the base, rounded up. Base 10 with modifier 0.2 gives 12 - 5 = 7, and base 9
    /// gives ceil(10.8) - ceil(4.5) = 11 - 5 = 6.
    /// </summary>
    public int GetHalvedDamage()
    {
        return Mathf.CeilToInt(towerDamage * (1 + damageModifier)) - Mathf.CeilToInt(towerDamage/2f);//Damage substracted by half
    }

    /// <summary>
    /// Adds a neighbour only once. If this tower is already inactive, the newcomer gets the -0.15
    /// penalty at once, because RuinsEffectOnNeighbors only reached the towers listed earlier.
    /// </summary>
    public void AddTowerInSightOf(TowerManager tower)
    {
        if (!towersInSightOf.Contains(tower))
        {
            towersInSightOf.Add(tower);
            if (towerState == TowerStates.TOWERSTATE_INACTIVE)
            {
                tower.AddNewModifier("morale", "Neighbor tower in Ruins", -0.15f);
            }
        }
    }

    /// <summary>
    /// The check reads the other tower's state, not this one's.
    /// </summary>
    public void RemoveTowerInSightOf(TowerManager tower)
    {
        if (tower.towerState != TowerStates.TOWERSTATE_INACTIVE)//If in ruins it's already removed the negative modifier, and this is to remove the positive from this tower
        {
            towersInSightOf.Remove(tower);
        }
    }

    /// <summary>
    /// Adds a soldier only once, applying the -0.15 morale penalty at once if this tower is already
    /// inactive.
    /// </summary>
    public void AddSoldierInSightOf(SoldierManager soldier)
    {
        if (!soldiersInSightOf.Contains(soldier))
        {
            soldiersInSightOf.Add(soldier);
            if (towerState == TowerStates.TOWERSTATE_INACTIVE)
            {
                soldier.SetMoralModifier(-0.15f);
            }
        }
    }

    /// <summary>
    /// While this tower is inactive, the soldier gets its +0.15 back before leaving the list,
    /// balancing the penalty it received.
    /// </summary>
    public void RemoveSoldierInSightOf(SoldierManager soldier)
    {
        if (towerState != TowerStates.TOWERSTATE_INACTIVE)//If in ruins it's already removed the negative modifier, and this is to remove the positive from this tower
        {
            soldiersInSightOf.Remove(soldier);
        }
        else
        {
            soldier.SetMoralModifier(0.15f);//Just to be sure
            soldiersInSightOf.Remove(soldier);
        }
    }

    /// <summary>
    /// Once the tower is destroyed, apply -15% morale effect to all the ones in range
    /// </summary>
    public void RuinsEffectOnNeighbors()
    {
        // Each listed neighbour adds -0.15 under the same source, so a tower next to two ruins
        // holds -0.30. Each listed soldier also gets -0.15.
        foreach (TowerManager tower in towersInSightOf)
        {
            tower.AddNewModifier("morale", "Neighbor tower in Ruins", -0.15f);
        }
        foreach (SoldierManager soldier in soldiersInSightOf)
        {
            soldier.SetMoralModifier(-0.15f);
        }
    }

    /// <summary>
    /// Once the tower is mended, remove the -15% morale to all the ones in range
    /// </summary>
    public void RemoveRuinsEffectOnNeighbors()
    {
        // Reverses RuinsEffectOnNeighbors for the current lists, so removing one of two ruins
        // leaves a neighbour at -0.15.
        foreach (TowerManager tower in towersInSightOf)
        {
            tower.RemoveModifier("morale", "Neighbor tower in Ruins", -0.15f);
        }
        foreach (SoldierManager soldier in soldiersInSightOf)
        {
            soldier.SetMoralModifier(0.15f);
        }
    }
    #endregion
    #endregion


    /// <summary>
    /// Drives combat each physics step while unpaused, for towers that are enabled and not
    /// inactive. When not reloading, fixed-target artillery checks its state for a live target or a
    /// new target is chosen. Otherwise a live target goes to the artillery piece, or other towers
    /// shoot it directly and then start reloading. A dead or missing target triggers ChooseTarget
    /// when enemies remain. While reloading, the timer ticks and artillery still checks its state.
    /// </summary>
    void FixedUpdate()
    {
        
        if (!SpeedManager._sm.isPaused)
        {
            if (towerState != TowerStates.TOWERSTATE_INACTIVE && towerEnabled == true)//Both active and damaged towers can shoot, WHEN ENABLED
            {
                if(towerName=="Bombardier")
                {
                    // The balloon countdown runs only while the tower is allowed to fight.
                    RespawnBalloonTimer();
                }
                if (!reloading)
                {
                    if (artilleryManager != null && artilleryManager.fixedTargetMode)
                    {
                        if (targetEnemy != null)
                        {
                            if (!targetEnemy.isDead)
                            {
                                if (!shootingBlocked)
                                {
                                    artilleryManager.CheckArtilleryState();
                                }

                            }
                            else
                            {
                                ChooseTarget();
                            }
                        }
                        else if (enemiesInRange.Count > 0)
                        {
                            ChooseTarget();
                        }
                    }
                    else if (targetEnemy != null)
                    {
                        if (!targetEnemy.isDead)
                        {
                            if (artilleryManager != null)
                            {
                                if (!shootingBlocked)
                                {
                                    artilleryManager.CheckArtilleryState();
                                }
                            }
                            else
                            {
                                if (!shootingBlocked)
                                {
                                    if (!MapManager.mm.surrenderToKrovans)
                                    {
                                        Shoot(targetEnemy);
                                    }

                                    // With lockOnTarget off, the target is chosen again under the
                                    // current shooting mode after every shot.
                                    if (!lockOnTarget)
                                    {
                                        ChooseTarget();
                                    }
                                }


                                // Reloading starts even when shooting was blocked or skipped by
                                // surrender, so the next attempt waits one full fire-rate
                                // interval.
                                reloading = true; 

                            }
                        }
                        else
                        {
                            ChooseTarget();
                        }
                    }
                    else if (enemiesInRange.Count > 0)
                    {
                        ChooseTarget();
                    }
                }
                else
                {
                    //Reload
                    ReloadTimer();
                    if (artilleryManager != null && !shootingBlocked)
                    {
                        artilleryManager.CheckArtilleryState();
                    }
                }
            }
        }
    }

}
