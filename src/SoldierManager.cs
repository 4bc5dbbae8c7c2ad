/*
 * Controls one deployed soldier in Unity: stats combined from a shared stats table and stacked
 * modifiers, movement cell by cell along grid paths, melee against up to three enemies, pursuit of
 * ranged attackers, regeneration, levelling and removal. InitSoldier must run first, with
 * pathToWalk and destinationPoint already set, because it builds the engagement slots and starts
 * the first walk. On each physics step FixedUpdate, when the game is not paused and the soldier is
 * alive, runs RoundCheck and RegenerateHealth, then dispatches on soldierState to Idle, Walk,
 * WalkToTarget or WalkBackToPosition. OnTriggerEnter fills the enemiesEngaged slots, RemoveEnemy
 * empties them, and totalEnemiesEngaged counts them.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoldierManager : MonoBehaviour {

	[Header("Variables")]
	public string soldierName;
	public Sprite portrait;
	/// <summary>
	/// Key under which SoldierUnitsManager registers this soldier and later removes it; InitSoldier
	/// sets it before Init registers, so the two calls must stay in that order.
	/// </summary>
	public int instanceID;
	/// <summary>
	/// Index of this soldier in sourceBarracks.soldiers; firing, dying and deserting all set that
	/// entry back to null.
	/// </summary>
	public int idInBarracks;
	public BarracksManager sourceBarracks;
	public GameObject soldierCollider;
	public GameObject soldierRangeCollider;
	/// <summary>
	/// Grid cell the soldier guards, copied from the last path cell as [0] = Y and [1] = X;
	/// ReturnToPosition compares the soldier's current cell against it in that order.
	/// </summary>
	public int[] guardGridPosition;
	/// <summary>
	/// Maps slot keys 0–2 to the transforms where engaged enemies stand; the keys match
	/// enemiesEngaged, and TurnToFaceEnemy rotates their parent so the slots lie in front of the
	/// soldier.
	/// </summary>
	public Dictionary<int, Transform> attackPositions;
	public Dictionary<int, Transform> bruteAttackPositions;
	/// <summary>
	/// Three fixed melee slots keyed 0, 1 and 2, where null means free. Keys are never removed, so
	/// the ContainsKey checks only reject keys outside 0–2, such as the -1 from AddNewEnemy or
	/// PickNewEnemy.
	/// </summary>
	public Dictionary<int, EnemyUnit> enemiesEngaged;
	/// <summary>
	/// Ranged enemies CheckIfMoveToEngage may chase; every one still listed is interrupted when the
	/// soldier is fired, dies or deserts.
	/// </summary>
	public List<EnemyUnit> shootingEnemies;
	public Transform soldierTransform;
	public Transform soldierSprite;
	public SpriteRenderer soldierSpriteRenderer;
	public Animator soldierAnimator;
	public HealthBar healthBarScript;
	public GameObject corpsePrefab;
	float spriteSizes;
	public ParticleSystem blood;
	public GameObject rotatorAttackPositions;
	public Transform ap0;
	public Transform ap1;
	public Transform ap2;
	public GameObject bruteRotatorAttackPositions;
	public Transform bap0;
	public Transform bap1;
	public Transform bap2;
	public SpriteRenderer rankItem;

	public int[] enemyUnitToEngagePosition;
	/// <summary>
	/// Ranged enemy being chased in state 4; RemoveEnemy clears it and RoundCheck re-engages it
	/// while it stays set and the soldier is standing.
	/// </summary>
	public EnemyUnit rangedEnemyEngaging;
	/// <summary>
	/// Seconds left until the next regeneration tick; RegenerateHealth counts it down and refills
	/// it from regenerationRate.
	/// </summary>
	public float healthRegenTimer;

	[Header("Status")]
	public int soldierState; //0 = idle, 2 = walking to destination, 4 = walking to ranged enemy, 5 = returning to position
	/// <summary>
	/// Slot key of the enemy being hit, or -1 once PickNewEnemy finds every slot empty; Idle checks
	/// for -1 before indexing enemiesEngaged.
	/// </summary>
	public int currentEnemyTarget;

	public int level;
	public int experience;

	int soldierDirection;

	/// <summary>
	/// Becomes true when the first walk out of the barracks ends; after that CheckIfMoveToEngage
	/// and RoundCheck send the soldier back to its post (state 5) instead of resuming that walk
	/// (state 2).
	/// </summary>
	public bool positionReached;
	/// <summary>
	/// True while standing on the guard cell; EngageRangedAttacker clears it when a chase starts,
	/// which later triggers the return trip.
	/// </summary>
	public bool soldierInPosition;
	/// <summary>
	/// Number of filled melee slots. AddNewEnemy raises it before looking for a free slot, and
	/// RemoveEnemy lowers it only when the enemy is found in a slot.
	/// </summary>
	int totalEnemiesEngaged;
	/// <summary>
	/// Guards the animator "walk" trigger so it is not fired again while a walk is already playing.
	/// </summary>
	bool walking;
	bool isAttacking;
	public bool isDead;
	public bool cursed;
	public bool hasTempleAura;
	public bool hasMoralProtection;
	public bool hasMagicProtection;
	/// <summary>
	/// With martyrdom the soldier keeps fighting at zero or negative health while more than one
	/// enemy is engaged; isMartyr records that the martyrdom effect has already been spawned, so it
	/// appears once.
	/// </summary>
	public bool hasMartyrdom;
	public bool isMartyr;

	[Header("Statistics")]
	SoldierStats coreData;

	public int damage;
	public float armor;
	public float morale;
	public float speed;
	public int health;
	public int currentHealth;
	public int goldCost;
	public int damageType; //0 = normal damage; 1 = fire; 2 = true
	public float magicResistance;
	public float fireResistance;

	/// <summary>
	/// Base seconds between regeneration ticks; Init sets it to 10.
	/// </summary>
	public float regenerationRate;

	[Header("Path-related")]
	public int[] destinationPoint;
	public List<CellGrid> pathToWalk;
	public CellGrid currentCell;
	public Vector3 thisPos;
	public Vector3 nextDest;
	/// <summary>
	/// Index in pathToWalk of the cell the soldier is heading for; every walk method restarts it at
	/// 0 with each new path.
	/// </summary>
	int currentCellIndex;
	float[] snappedCoords;
	/// <summary>
	/// World coordinates of that cell, with [0] read as y and [1] as x; nextDest is always built
	/// from them as (x + 8, y - 4, 0).
	/// </summary>
	float[] nextSnappedCoords;

	[Header("Modifiers")]
	public float damageModifier;
	public float speedModifier;
	public float healthModifier;
	public float moralModifier;
	public float armorModifier;
	public float magicResistanceModifier;
	public float armorBonus;
	public float magicBonus;

	/// <summary>
	/// Each level-up adds 0.05 to these, so at level 10 damageLevelModifier and speedLevelModifier
	/// reach 0.45.
	/// </summary>
	public float damageLevelModifier;
	public float armorLevelModifier;
	public float speedLevelModifier;
	/// <summary>
	/// Each level-up subtracts 0.02, which shortens the regeneration interval: at level 3 it is 10
	/// × (1 − 0.04) = 9.6 seconds.
	/// </summary>
	public float healthRegenRateModifier;

	public _2dxFX_Outline FX_Outline;

	/// <summary>
	/// Blood particles play only while the main camera's orthographic size is below 180, so a wide
	/// zoom shows none.
	/// </summary>
	public void PlayBloodSplash()
	{
		if (CameraEffects._cameraEffects.mainCamera.orthographicSize < 180)
		{
			blood.Play();
		}
	}	

	/// <summary>
	/// Base speed scaled by the soldier's own, level and tech speed modifiers. ArcadeTechManager
	/// supplies the tech term when it exists, otherwise TechnologyManager does. Speed 2 with 0.1 +
	/// 0.05 + 0 gives 2 × 1.15 = 2.3.
	/// </summary>
	public float GetSpeed()
	{
        if (ArcadeTechManager._atm == null)
        {
            return speed * (1 + speedModifier + speedLevelModifier + TechnologyManager.techCtrl.MenSpeedModifier());
        }
        else
        {
            return speed * (1 + speedModifier + speedLevelModifier + ArcadeTechManager._atm.MenSpeedModifier());
        }
	}	

	/// <summary>
	/// Damage scaled by all modifiers and rounded up: 10 × (1 + 0.1 + 0.05) = 11.5 becomes 12. The
	/// arcade branch leaves out the battle-wide damage total.
	/// </summary>
	public int GetDamage(){
        if (ArcadeTechManager._atm == null)
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + BattleModifiersManager._bmm.totalDamage + TechnologyManager.techCtrl.MenDamageModifier()));
        }
        else
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + ArcadeTechManager._atm.MenDamageModifier()));
        }
	}

    public int GetCurrentHealth(){
		return currentHealth;
	}

	public int GetHealth(){
		return health;
	}

	/// <summary>
	/// Morale as a float; only the non-arcade branch adds the battle-wide morale total.
	/// MoralDoubleDamage and CheckAgainstMorale roll against this value.
	/// </summary>
	public float GetMoral(){
        if(ArcadeTechManager._atm == null)
        {
            return morale * (1 + moralModifier + BattleModifiersManager._bmm.totalMorale);
        }
        else
        {
            return morale * (1 + moralModifier);
        }
	}

	public int GetArmor(){
        if (ArcadeTechManager._atm == null)
        {
            // Percentage modifiers scale the armour, the flat aura bonus is added and the sum
            // rounds up, then the flat tech bonus is added: 3 × 1.1 = 3.3, Ceil 4, plus 1 gives 5.
            return Mathf.CeilToInt(armor * (1 + armorModifier + BattleModifiersManager._bmm.towerDefenseModifier) + armorBonus) + TechnologyManager.techCtrl.MenArmorBonus();
        }
        else
        {
            // Same order of steps as the branch above, without the battle-wide tower modifier and
            // with the arcade tech armour bonus.
            return Mathf.CeilToInt(armor * (1 + armorModifier) + armorBonus) + ArcadeTechManager._atm.MenArmorBonus();
        }
	}

	/// <summary>
	/// Unlike the other getters it has no arcade branch and always reads the battle-wide
	/// lower-magic modifier.
	/// </summary>
	public float GetMagicResistance(){
		return magicResistance * (1 + magicResistanceModifier + BattleModifiersManager._bmm.lowerMagicModifier);
	}

	/// <summary>
	/// Adds to the stored modifier rather than replacing it, as each setter below does, so an
	/// effect is undone by passing the same amount negated.
	/// </summary>
	public void SetMagicResistanceModifier(float mod){
		magicResistanceModifier += mod;
	}
	
	public void SetDamageModifier(float mod){
		damageModifier += mod;
	}
	
	public void SetSpeedModifier(float mod){
		speedModifier += mod;
	}
	
	public void SetHealthModifier(float mod){
		healthModifier += mod;
	}
	
	public void SetMoralModifier(float mod){
		moralModifier += mod;
	}
	
	public void SetArmorModifier(float mod){
		armorModifier += mod;
	}

	public void SetArmorBonus(float mod){
		armorBonus += mod;
	}

	public void SetMagicBonus(float mod){
		magicBonus += mod;
	}

	/// <summary>
	/// Order matters here: the barracks slot and instanceID are set before Init registers the
	/// soldier, OccupyPosition reserves the area around destinationPoint, and StartWalkingTo reads
	/// pathToWalk[0] and [1], so the path must already hold at least two cells.
	/// </summary>
	public void InitSoldier(ResourceBuildingManager source)
    {
		sourceBarracks = source.barracks;
		sourceBarracks.soldiers[source.barracks.selectedSoldier] = this;
		idInBarracks = source.barracks.selectedSoldier;
		instanceID = this.GetInstanceID();
        // The outline starts switched off with zero alpha, the same state DeHighlight leaves it
        // in.
        FX_Outline.ActiveChange = true;
        FX_Outline.enabled = false;
        FX_Outline._Alpha = 0.0f;
		Init();
		OccupyPosition();
		StartWalkingTo(destinationPoint);
	}

	/// <summary>
	/// Resets every base stat from the "Spearman" entry of the shared stats table and creates the
	/// slot dictionaries that the combat methods index. Calling it again would reapply the health
	/// scaling in UpdateHealth on top of the fresh values.
	/// </summary>
	public void Init()
	{
		soldierName = "Spearman";
		coreData = SoldierUnitsManager._sum.soldiersStats[soldierName];

		SoldierUnitsManager._sum.AddSoldier(instanceID, this);;
		
		portrait = SoldierUnitsManager._sum.GetRandomPortrait();
		
		health = currentHealth = coreData.health;
		armor = coreData.armor;
		speed = coreData.speed;

		magicResistance = coreData.magicResistance;
		fireResistance = coreData.fireResistance;

		damage = coreData.damage;

		goldCost = coreData.goldValue;
		
		morale = coreData.morale;

		level = 1;
		experience = 0;
		UpdateSpritePosition();

		// The sprite's current x scale is stored in spriteSizes.
		spriteSizes = soldierSprite.localScale.x;

		attackPositions = new Dictionary<int, Transform>();
		attackPositions.Add(0, ap0);
		attackPositions.Add(1, ap1);
		attackPositions.Add(2, ap2);

		bruteAttackPositions = new Dictionary<int, Transform>();
		bruteAttackPositions.Add(0, bap0);
		bruteAttackPositions.Add(1, bap1);
		bruteAttackPositions.Add(2, bap2);

		enemiesEngaged = new Dictionary<int, EnemyUnit>();
		// Preset to null so that indexing keys 0–2 never throws before any enemy arrives.
		enemiesEngaged.Add(0, null);
		enemiesEngaged.Add(1, null);
		enemiesEngaged.Add(2, null);

		// The timer starts full, so the first heal comes 10 seconds after regeneration becomes
		// possible.
		healthRegenTimer = regenerationRate = 10;

		// Scales the freshly copied base health once: 20 with modifiers summing 0.25 becomes 25
		// for both maximum and current health.
		UpdateHealth();
		healthBarScript.Init();
		healthBarScript.UpdateBar((float)GetCurrentHealth() / (float)GetHealth());
	}

	/// <summary>
	/// Enters state 2 and aims at the second path cell, or at the only cell when the path has one.
	/// The guard cell becomes the last cell of the path, and Walk ends the trip there.
	/// </summary>
	public void StartWalkingTo(int[] point)
	{
		soldierState = 2;
		destinationPoint = point;
		soldierAnimator.SetInteger("direction", EvaluateDirection(pathToWalk[0], pathToWalk[1]));
		soldierAnimator.SetBool("isWalking", true);

		if (walking == false){
			soldierAnimator.SetTrigger("walk");
			
			walking = true;
		}

		currentCellIndex = 0;

		if (pathToWalk.Count > 1)
        {
			nextSnappedCoords = GridToCoord(pathToWalk[1]);
		}
		else
        {
			nextSnappedCoords = GridToCoord(pathToWalk[0]);
		}

		guardGridPosition = new int[2];
		guardGridPosition[0] = pathToWalk[pathToWalk.Count - 1].Y;
		guardGridPosition[1] = pathToWalk[pathToWalk.Count - 1].X;

		// Every walk method uses this offset from the snapped cell coordinates: coordinates (y
		// 100, x 40) give the target point (48, 96, 0).
		nextDest = new Vector3 (nextSnappedCoords[1] + 8, nextSnappedCoords[0] - 4, 0);
	}

	/// <summary>
	/// State 2 step. While any enemy is engaged it stops and switches to state 0 so Idle handles
	/// the fight. Otherwise it moves toward nextDest, and on arrival either aims at the next cell
	/// or, at the last cell, marks the post reached and takes the guard pose.
	/// </summary>
	public void Walk()
    {
        if (isDead == false)
        {
            if (totalEnemiesEngaged > 0)
            {
                soldierAnimator.SetBool("isWalking", false);

                soldierState = 0;
            }
            else
            {
                // This may switch the soldier to a ranged chase (state 4); the rest of this step
                // still runs, and FixedUpdate dispatches to WalkToTarget from the next step on.
                CheckIfMoveToEngage();

                UpdateSpritePosition();

                // Arrival is judged within 0.2 units. A step that advances to the next cell does
                // not move the soldier; the movement happens on the following step.
                if (Vector3.Distance(soldierTransform.position, nextDest) < 0.2f)
                {
                    if (pathToWalk != null && currentCellIndex < pathToWalk.Count)
                    {
                        if (currentCellIndex < pathToWalk.Count - 1)
                        {
                            CellGrid prevCell = pathToWalk[currentCellIndex];
                            currentCellIndex++;

                            nextSnappedCoords = GridToCoord(pathToWalk[currentCellIndex]);

                            nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);

                            soldierAnimator.SetInteger("direction", EvaluateDirection(prevCell, pathToWalk[currentCellIndex]));
                            soldierAnimator.SetBool("isWalking", true);
                        }
                        else
                        {
                            walking = false;
                            soldierInPosition = true;
                            positionReached = true;

                            soldierState = 0;
                            soldierAnimator.SetBool("isWalking", false);
                            soldierAnimator.SetTrigger("enGuard");

							guardGridPosition = new int[2];
                            guardGridPosition[0] = pathToWalk[pathToWalk.Count - 1].Y;
                            guardGridPosition[1] = pathToWalk[pathToWalk.Count - 1].X;

                            int[] currentGridPos = new int[2];
                            GridManager.gm.swapCoordToGrid(soldierTransform.position.y, soldierTransform.position.x, currentGridPos);
                            currentGridPos[0]++;
                        }
                    }
                }
                else
                {
                    nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);
				    // Moves by fixedDeltaTime × speed × 50 per step: 0.02 × 2.3 × 50 = 2.3 units.
				    soldierTransform.position = Vector3.MoveTowards(soldierTransform.position, nextDest, Time.fixedDeltaTime * GetSpeed() * 50);
                }

				return;
            }
        }
	}

	/// <summary>
	/// Maps one step between two cells to an animator direction: 0 is +X, 1 is +X−Y, 2 is −Y, 3 is
	/// −X−Y, 4 is −X, 5 is −X+Y, 6 is +Y and 7 is +X+Y. Two equal cells give 0. From (5,5) to (6,4)
	/// the result is 1.
	/// </summary>
	public int EvaluateDirection(CellGrid A, CellGrid B)
	{
		if (B.X > A.X)
		{
			//a la derecha
			if (B.Y < A.Y)
			{
				//...abajo
				return 1;
			}
			else if (B.Y > A.Y)
			{
				//...arriba
				return 7;
			}
			else
			{
				//...recta
				return 0;
			}
		}
		else if (B.X < A.X)
		{
			//a la izquierda
			if (B.Y < A.Y)
			{
				//...abajo
				return 3;
			}
			else if (B.Y > A.Y)
			{
				//...arriba
				return 5;
			}
			else
			{
				//...recta
				return 4;
			}
		}
		else
		{
			//recta
			if (B.Y < A.Y)
			{
				//...abajo
				return 2;
			}
			else if (B.Y > A.Y)
			{
				//...arriba
				return 6;
			}
			else
			{
				return 0;
			}
		}
	}

	/// <summary>
	/// Reserves the 5×5 block of deployment cells centred on destinationPoint (offsets −2 to 2 on
	/// both indices, 25 cells). FreePosition releases the same block, so destinationPoint must not
	/// change in between.
	/// </summary>
	public void OccupyPosition()
	{
        if (isDead == false)
        {
            for (int x = -2; x <= 2; x++)
            {
                for (int y = -2; y <= 2; y++)
                {
                    int[] targetCell = new int[2];
                    targetCell[0] = destinationPoint[0] + x;
                    targetCell[1] = destinationPoint[1] + y;

                    sourceBarracks.OccupyDeploymentAreaCell(targetCell);
                }
            }
        }
	}

	/// <summary>
	/// Has no isDead check, so Die can still release the area after it has set isDead.
	/// </summary>
	public void FreePosition()
	{
		for (int x = -2; x <= 2; x++)
		{
			for (int y = -2; y <= 2; y++)
			{
				int[] targetCell = new int[2];
				targetCell[0] = destinationPoint[0] + x;
				targetCell[1] = destinationPoint[1] + y;

				sourceBarracks.RemoveDeploymentAreaCell(targetCell);
			}
		}
	}

	/// <summary>
	/// State 4 step while chasing a ranged enemy. Unlike Walk it moves on every step, and it stops
	/// once it arrives near the second-to-last path cell, one cell short of the enemy's cell. When
	/// the target is gone or dead, CheckIfMoveToEngage chooses the next state.
	/// </summary>
	public void WalkToTarget()
	{
        if (isDead == false)
        {
            if (rangedEnemyEngaging != null)
            {
                if (!rangedEnemyEngaging.isDead)
                {
                    UpdateSpritePosition();

                    if (pathToWalk != null)
                    {
                        if (Vector3.Distance(soldierTransform.position, nextDest) < 0.2f)
                        {
                            CellGrid prevCell = pathToWalk[currentCellIndex];

                            // A path of N cells ends the chase at index N − 2; with 5 cells the
                            // soldier halts at index 3.
                            if (currentCellIndex < pathToWalk.Count - 2)
                            {
                                currentCellIndex++;

                                nextSnappedCoords = GridToCoord(pathToWalk[currentCellIndex]);

                                nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);
                                soldierAnimator.SetInteger("direction", EvaluateDirection(prevCell, pathToWalk[currentCellIndex]));
                            }
                            else
                            {
                                walking = false;

                                soldierState = 0;
                                soldierAnimator.SetBool("isWalking", false);
                                soldierAnimator.SetTrigger("enGuard");
                            }
                        }

                        soldierTransform.position = Vector3.MoveTowards(soldierTransform.position, nextDest, Time.fixedDeltaTime * GetSpeed() * 50);
                        
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    CheckIfMoveToEngage();
                }
            }
            else
            {
                CheckIfMoveToEngage();
            }
        }
	}

	/// <summary>
	/// Builds a fresh path from the soldier's current cell to guardGridPosition and starts state 5,
	/// or takes the guard pose at once when it is already on that cell or no path exists.
	/// </summary>
	public void ReturnToPosition()
	{
        if (isDead == false)
        {
            int[] currentPos = new int[2];
            GridManager.gm.swapCoordToGrid(soldierTransform.position.y, soldierTransform.position.x, currentPos);
            // The row from the position conversion is raised by one, the same adjustment the other
            // soldier-position lookups here apply.
            currentPos[0]++;
            AStarManager.asm.DestroyPath();
            if (currentPos[0] == guardGridPosition[0] && currentPos[1] == guardGridPosition[1])
            {
                // Standing on the guard cell leaves the path null, which falls through to the
                // guard pose below.
                pathToWalk = null;
            }
            else
            {
                pathToWalk = AStarManager.asm.BuildPath(currentPos, guardGridPosition, MouseManager.mm.terrainsForSoldier);
            }

            if (pathToWalk != null)
            {
                // The current cell is appended and the list reversed, so index 0 is where the
                // soldier stands and walking proceeds from there.
                pathToWalk.Add(new CellGrid(currentPos[0], currentPos[1], 1));
                pathToWalk.Reverse();

                if (pathToWalk.Count > 1)
                {
                    nextSnappedCoords = GridToCoord(pathToWalk[1]);

                    soldierAnimator.SetInteger("direction", EvaluateDirection(pathToWalk[0], pathToWalk[1]));
                }
                else
                {
                    nextSnappedCoords = GridToCoord(pathToWalk[0]);
                }

                soldierAnimator.SetBool("isWalking", true);
                soldierAnimator.SetTrigger("walk");
                currentCellIndex = 0;
                walking = true;
                nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);
                soldierState = 5;
            }
            else
            {
                soldierInPosition = true;
                walking = false;

                soldierState = 0;
                soldierAnimator.SetBool("isWalking", false);
                soldierAnimator.SetTrigger("enGuard");
            }
        }
	}

	/// <summary>
	/// State 5 step. It follows the return path like Walk but moves on every step, checks for
	/// ranged attackers first, and on the last cell sets soldierInPosition and goes to state 0.
	/// </summary>
	public void WalkBackToPosition()
	{
        if (isDead == false)
        {
            CheckIfMoveToEngage();

            UpdateSpritePosition();

            if (pathToWalk != null)
            {
                if (Vector3.Distance(soldierTransform.position, nextDest) < 0.2f)
                {
                    CellGrid prevCell = pathToWalk[currentCellIndex];
                    if (currentCellIndex < pathToWalk.Count - 1)
                    {
                        currentCellIndex++;

                        nextSnappedCoords = GridToCoord(pathToWalk[currentCellIndex]);

                        nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);

                        soldierAnimator.SetInteger("direction", EvaluateDirection(prevCell, pathToWalk[currentCellIndex]));
                    }
                    else
                    {
                        soldierInPosition = true;

                        walking = false;
                        soldierState = 0;
                        soldierAnimator.SetBool("isWalking", false);
                        soldierAnimator.SetTrigger("enGuard");
                    }
                }

                soldierTransform.position = Vector3.MoveTowards(soldierTransform.position, nextDest, Time.fixedDeltaTime * GetSpeed() * 50);
            }
            
            return;
        }
	}

    /// <summary>
    /// Chooses what to do after melee when the soldier is alive, not surrendered
    /// (surrenderToKrovans) and engages no one. A chase after the first valid ranged attacker comes
    /// first; otherwise a soldier off its post returns (state 5), and one that never reached its
    /// post resumes the first walk (state 2).
    /// </summary>
    public void CheckIfMoveToEngage()
    {
        if (isDead == false && MapManager.mm.surrenderToKrovans == false && totalEnemiesEngaged <= 0)
        {
            if ((shootingEnemies.Count > 0) && (rangedEnemyEngaging == null))
            {
                foreach (EnemyUnit shootingEnemy in shootingEnemies)
                {
                    // Skips null entries, dead enemies and units of type 'F'.
                    if (shootingEnemy != null && shootingEnemy.isDead == false && shootingEnemy.unitType != 'F')
                    {
                        EngageRangedAttacker(shootingEnemy);                       
                        // EngageRangedAttacker can remove the enemy from shootingEnemies, so the
                        // loop has to stop here; carrying on with the enumeration after the list
                        // changes would throw.
                        break;
                    }                    
                }
            }
            else
            {
                if (positionReached == true && soldierInPosition == false && walking == false && isAttacking == false)
                {
                    if (soldierState != 5)
                    {
                        // Switches to state 5 without building a path, so WalkBackToPosition
                        // follows whatever pathToWalk already holds; reading the direction needs
                        // at least two cells in it.
                        soldierState = 5;
                        if (walking == false && pathToWalk != null && soldierAnimator != null)
                        {
                            soldierAnimator.SetInteger("direction", EvaluateDirection(pathToWalk[0], pathToWalk[1]));
                            soldierAnimator.SetBool("isWalking", true);
                            soldierAnimator.SetTrigger("walk");
                            walking = true;
                        }
                    }
                }
                else if (positionReached == false && soldierState != 2)
                {
                    soldierState = 2;
                    if (walking == false && soldierAnimator != null)
                    {
                        soldierAnimator.SetInteger("direction", EvaluateDirection(pathToWalk[0], pathToWalk[1]));
                        soldierAnimator.SetBool("isWalking", true);
                        soldierAnimator.SetTrigger("walk");

                        walking = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Faces the opposite way to the enemy for the four even directions (enemy 0 → 4, 2 → 6, 4 → 0,
    /// 6 → 2) and turns both attack-position rotators to match (−90, 0, 90 and 180 degrees). Odd
    /// enemy directions leave the facing unchanged.
    /// </summary>
    public void TurnToFaceEnemy(EnemyUnit enemy)
    {
        if (isDead == false)
        {
            switch (enemy.unitDirection)
            {
                case 0:
                    soldierDirection = 4;
                    soldierAnimator.SetInteger("direction", soldierDirection);
                    rotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, -90);
                    bruteRotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, -90);
                    soldierAnimator.SetTrigger("enGuard");
                    break;
                case 2:
                    soldierDirection = 6;
                    soldierAnimator.SetInteger("direction", soldierDirection);
                    rotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 0);
                    bruteRotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 0);
                    soldierAnimator.SetTrigger("enGuard");
                    break;
                case 4:
                    soldierDirection = 0;
                    soldierAnimator.SetInteger("direction", soldierDirection);
                    rotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 90);
                    bruteRotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 90);
                    soldierAnimator.SetTrigger("enGuard");
                    break;
                case 6:
                    soldierDirection = 2;
                    soldierAnimator.SetInteger("direction", soldierDirection);
                    rotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 180);
                    bruteRotatorAttackPositions.transform.localEulerAngles = new Vector3(0, 0, 180);
                    soldierAnimator.SetTrigger("enGuard");
                    break;
                default:
                    break;
            }
        }
    }

	/// <summary>
	/// Releases every engaged and ranged enemy, clears the barracks slot and deployment area,
	/// unregisters the soldier and destroys it at once, without the death bookkeeping in Die.
	/// </summary>
	public void FireSoldier()
	{
		foreach (var enemy in enemiesEngaged.Values)
		{
			if (enemy != null)
			{
				enemy.InterruptEngagement();
			}
		}

		foreach (var shootingEnemy in shootingEnemies)
		{
			if (shootingEnemy != null)
			{
				shootingEnemy.InterruptEngagement();
			}
		}

		if (sourceBarracks != null)
		{
			sourceBarracks.soldiers[idInBarracks] = null;
		}
		FreePosition();
		
		SoldierUnitsManager._sum.RemoveSoldier(instanceID);
		Destroy(gameObject);
	}

	/// <summary>
	/// Runs first on each step. Zero or lower health kills the soldier when health is at or below
	/// minus the maximum, when there is no martyrdom, or when at most one enemy is still engaged:
	/// with maximum 30, health −30 kills even a martyr, while health −5 with two enemies engaged
	/// does not.
	/// </summary>
	public void RoundCheck(){
        if (isDead == false)
        {
            if (GetCurrentHealth() <= 0)
            {
                if (GetCurrentHealth() <= -(GetHealth()) || hasMartyrdom == false || (hasMartyrdom == true && (totalEnemiesEngaged - 1 <= 0)))
                {
                    if (hasMartyrdom == true && (totalEnemiesEngaged - 1 <= 0) && AchievementsManager._manager != null)
                    {
                        AchievementsManager._manager.MarchOfTheSaint();
                    }
                    Die();
                }
            }

            // Ends the attack pose once every slot is empty. A standing soldier that is not
            // attacking either resumes its ranged chase or, if it has left its post, returns to
            // it.
            if (isAttacking == true && walking == false)
            {
                if (totalEnemiesEngaged <= 0)
                {
                    EndAttack();
                    soldierAnimator.SetBool("isWalking", false);
                    soldierAnimator.SetTrigger("enGuard");

                    isAttacking = false;
                }
            }
            else
            {
                if (rangedEnemyEngaging != null && walking == false)
                {
                    EngageRangedAttacker(rangedEnemyEngaging);
                }
                else if (positionReached == true && soldierInPosition == false && walking == false)
                {
                    ReturnToPosition();
                }
            }
        }
	}

	/// <summary>
	/// The grid conversion takes Y before X; callers read [0] of the result as y and [1] as x.
	/// </summary>
	public float[] GridToCoord(CellGrid val)
	{
		float[] coords = new float[2];
		GridManager.gm.swapGridToCoor(val.Y, val.X, coords);
		return coords;
	}

	/// <summary>
	/// Sets the sprite's local z from the grid row under it as −(row × 2) − 4, so row 10 gives −24
	/// and sprites on different rows get different depths.
	/// </summary>
	public void UpdateSpritePosition()
	{
		soldierSprite.localPosition = new Vector3(soldierSprite.localPosition.x, soldierSprite.localPosition.y, -(GridManager.gm.GetCellByY(soldierSprite.position.y) * 2) - 4);
	}

	/// <summary>
	/// Gains experience only below level 10. Level n needs n × 15 points (level 3 needs 45), and
	/// LevelUp resets experience to 0, so points beyond the threshold are lost and a call raises at
	/// most one level.
	/// </summary>
	public void GetExperience(int experienceFromKill){
        if (isDead == false)
        {
            if (level < 10)
            {
                experience += experienceFromKill;

                if (experience >= (level * 15))
                {
                    LevelUp();
                }
            }
        }
	}

	public void LevelUp(){
        if (isDead == false)
        {
            level++;

            damageLevelModifier += 0.05f;
            armorLevelModifier += 0.05f;
            speedLevelModifier += 0.05f;
            healthRegenRateModifier -= 0.02f;

            experience = 0;

            // Adds 5 scaled by the current health modifiers, leaving the already scaled values as
            // they are.
            int healthGain = ArcadeTechManager._atm == null
                ? Mathf.CeilToInt(5 * (1 + healthModifier + BattleModifiersManager._bmm.healthModifier + TechnologyManager.techCtrl.MenHealthModifier()))
                : Mathf.CeilToInt(5 * (1 + healthModifier + ArcadeTechManager._atm.MenHealthModifier()));
            health += healthGain;
            currentHealth += healthGain;

            // Indexed by the new level, so rankIcons needs entries up to index 10.
            rankItem.sprite = GUIManager.GUIMain.rankIcons[level];
        }
	}

	/// <summary>
	/// Heals only while 0 &lt; current health &lt; maximum. The timer counts down by frame time,
	/// and each tick adds 1 or 2 health because the integer Random.Range excludes its upper bound.
	/// </summary>
	public void RegenerateHealth(){
        if (isDead == false)
        {
            if (GetCurrentHealth() > 0 && GetCurrentHealth() < GetHealth())
            {
                if (healthRegenTimer <= 0)
                {
                    currentHealth += Random.Range(1, 3);

                    healthBarScript.UpdateBar((float)GetCurrentHealth() / (float)GetHealth());

                    // Refills the interval from the level-adjusted rate: 10 × (1 − 0.02) = 9.8
                    // seconds at level 2.
                    healthRegenTimer = regenerationRate * (1 + healthRegenRateModifier);
                }
                else
                {
                    healthRegenTimer -= Time.deltaTime;
                }
            }
        }
	}

	/// <summary>
	/// Scales both maximum and current health in place by the summed health modifiers and rounds
	/// up. Each call compounds on the last, which is why Init calls it once and LevelUp adds a
	/// separately scaled gain instead.
	/// </summary>
	public void UpdateHealth(){
        if (ArcadeTechManager._atm == null)
        {
            health = Mathf.CeilToInt(health * (1 + healthModifier + BattleModifiersManager._bmm.healthModifier + TechnologyManager.techCtrl.MenHealthModifier()));
            currentHealth = Mathf.CeilToInt(currentHealth * (1 + healthModifier + BattleModifiersManager._bmm.healthModifier + TechnologyManager.techCtrl.MenHealthModifier()));
        }
        else
        {
            health = Mathf.CeilToInt(health * (1 + healthModifier + ArcadeTechManager._atm.MenHealthModifier()));
            currentHealth = Mathf.CeilToInt(currentHealth * (1 + healthModifier + ArcadeTechManager._atm.MenHealthModifier()));
        }
	}

	/// <summary>
	/// Drops the enemy from the chase target and from its slot, found by instance ID. The count
	/// falls only when a slot matches, and the return value says whether one did.
	/// </summary>
	public bool RemoveEnemy(EnemyUnit enemy)
	{
		if (rangedEnemyEngaging == enemy)
        {
			rangedEnemyEngaging = null;
		}

		// The end-of-attack check runs before the slot search, so it fires whenever the count is
		// at most 1, even for an enemy that is in no slot.
		if (totalEnemiesEngaged - 1 <= 0)
        {
			EndAttack();
			soldierAnimator.SetBool("isWalking", false);
			soldierAnimator.SetTrigger("enGuard");

			isAttacking = false;
		}

		if (enemiesEngaged[0] != null && enemiesEngaged[0].GetInstanceID() == enemy.GetInstanceID())
		{
			enemiesEngaged[0] = null;
			totalEnemiesEngaged--;
			return true;
		}
		else if (enemiesEngaged[1] != null && enemiesEngaged[1].GetInstanceID() == enemy.GetInstanceID())
		{
			enemiesEngaged[1] = null;
			totalEnemiesEngaged--;
			return true;
		}
		else if (enemiesEngaged[2] != null && enemiesEngaged[2].GetInstanceID() == enemy.GetInstanceID())
		{
			enemiesEngaged[2] = null;
			totalEnemiesEngaged--;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Type 0 subtracts armour, type 1 subtracts fireResistance and rounds up, type 2 applies the
	/// full amount, and any other type deals nothing. With 12 damage and armour 5 the hit is 7;
	/// with fire resistance 4.5 it is ceil(7.5) = 8. A zero hit skips the blood and health-bar
	/// update.
	/// </summary>
	public void TakeDamage(int amount, int type)
    {
        // The armour sound plays for normal damage before the ThorMode and death checks, so it
        // also plays when no damage is applied.
        if (soldierTransform != null && type == 0)
        {
            AudioController.Play("HitArmor", soldierTransform);
        }

        if (MapManager.mm.ThorMode == false && isDead == false)
        {
            int totalHit = 0;
            switch (type)
            {
                case 0:
                    totalHit = Mathf.Clamp(amount - GetArmor(), 0, int.MaxValue);
                    break;
                case 1:
                    totalHit = Mathf.Clamp(Mathf.CeilToInt(amount - fireResistance), 0, int.MaxValue);
                    break;
                case 2:
                    totalHit = Mathf.Clamp(amount, 0, int.MaxValue);
                    break;
            }

            if (totalHit > 0)
            {
                currentHealth -= totalHit;

                PlayBloodSplash();

                if (GetCurrentHealth() <= 0)
                {
                    healthBarScript.UpdateBar(0);

                    // The first fatal hit on a soldier with martyrdom spawns the effect on the
                    // sprite and tints it red; isMartyr stops later hits from spawning it again.
                    if (hasMartyrdom == true && isMartyr == false)
                    {
                        isMartyr = true;

                        GameObject vfx = Instantiate(GeneralMagicManager._gmm.martydomEffect, new Vector3(soldierSprite.position.x, soldierSprite.position.y, soldierSprite.position.z - 1), Quaternion.identity);
                        vfx.transform.SetParent(soldierSprite);
                        vfx.transform.localPosition = new Vector3(soldierSprite.localPosition.x, soldierSprite.localPosition.y, soldierSprite.localPosition.z + 5);
                        soldierSpriteRenderer.material.color = new Color(1, 0.6f, 0.6f, 1);
                    }
                }
                else
                {
                    healthBarScript.UpdateBar((float)((float)GetCurrentHealth() / (float)GetHealth()));
                }
            }

            if (GetCurrentHealth() <= 0)
            {
                // Same survival rule as RoundCheck, minus the negative-maximum clause, which
                // RoundCheck enforces on its next step.
                if (hasMartyrdom == false || (hasMartyrdom == true && (totalEnemiesEngaged - 1 <= 0)))
                {
                    Die();
                    return;
                }
            }
            else
            {
                AudioController.Play("UnitGrunt", soldierTransform);
            }
        }
	}

    /// <summary>
    /// Hits the current slot's enemy with damage rolled by MoralDoubleDamage, doubled against
    /// attack type 'R': 12 becomes 24. A dead target empties that slot and a new target is picked.
    /// </summary>
    public void CauseDamage()
    {
        if (totalEnemiesEngaged > 0 && enemiesEngaged.ContainsKey(currentEnemyTarget) && enemiesEngaged[currentEnemyTarget] != null)
        {
            if (!enemiesEngaged[currentEnemyTarget].isDead)
            {
                int totalDamage = 0;
                switch (MoralDoubleDamage())
                {
                    case -1:
                        totalDamage = GetHalvedDamage();
                        break;
                    case 0:
                        totalDamage = GetDamage();
                        break;
                    case 1:
                        totalDamage = GetDoubledDamage();
                        break;
                }

                if (enemiesEngaged[currentEnemyTarget].attackType == 'R')
                {
                    enemiesEngaged[currentEnemyTarget].DealDamage(totalDamage * 2, 0, 0);
                }
                else
                {
                    enemiesEngaged[currentEnemyTarget].DealDamage(totalDamage, 0, 0);
                }
            }
            else
            {
                enemiesEngaged[currentEnemyTarget] = null;
                currentEnemyTarget = PickNewEnemy();
            }
        }
    }

	/// <summary>
	/// Builds a path from the soldier's cell to the ranged enemy's cell. On success it sets the
	/// chase target and enters state 4; if no path exists, the enemy is removed from
	/// shootingEnemies so later checks stop choosing it.
	/// </summary>
	public  void EngageRangedAttacker(EnemyUnit enemy)
	{
        if (isDead == false && MapManager.mm.surrenderToKrovans == false && totalEnemiesEngaged <= 0)
        {
            enemyUnitToEngagePosition = new int[2];
            GridManager.gm.swapCoordToGrid(enemy.unitTransform.position.y, enemy.unitTransform.position.x,
                enemyUnitToEngagePosition);

            int[] currentPosition = new int[2];
            GridManager.gm.swapCoordToGrid(soldierTransform.position.y, soldierTransform.position.x, currentPosition);
            currentPosition[0]++;

            AStarManager.asm.DestroyPath();
            pathToWalk = AStarManager.asm.BuildPath(currentPosition, enemyUnitToEngagePosition,
                MouseManager.mm.terrainsForSoldier);

            if (pathToWalk != null)
            {
                rangedEnemyEngaging = enemy;

                pathToWalk.Reverse();

                currentCellIndex = 0;

                // The first target is index 0, the soldier's own cell after reversal, so the first
                // arrival happens almost at once and advances the chase to index 1.
                nextSnappedCoords = GridToCoord(pathToWalk[currentCellIndex]);
                nextDest = new Vector3((float)nextSnappedCoords[1] + 8, (float)nextSnappedCoords[0] - 4, 0);

                soldierState = 4;

                // Walking animation is set only for paths longer than one cell.
                if (soldierAnimator != null && pathToWalk.Count > 1)
                {
                    soldierAnimator.SetTrigger("walk");
                    soldierAnimator.SetInteger("direction", EvaluateDirection(pathToWalk[0], pathToWalk[1]));
                    soldierAnimator.SetBool("isWalking", true);

                    if (walking == false)
                    {
                        soldierInPosition = false;
                        soldierAnimator.SetTrigger("walk");

                        walking = true;
                    }
                }
            }
            else
            {
                shootingEnemies.Remove(enemy);
            }
        }
	}

	/// <summary>
	/// Returns the lowest filled slot key, or -1 when all three are empty or the soldier is dead.
	/// </summary>
	public int PickNewEnemy()
	{
        if (isDead == false)
        {
            for (int i = 0; i < 3; i++)
            {
                if (enemiesEngaged[i] != null)
                {
                    return i;
                }
            }

            return -1;
        }
        return -1;
	}

	public void EndAttack()
	{
		soldierAnimator.SetBool("isAttacking", false);
	}

    /// <summary>
    /// Seconds until the next attack trigger. Idle resets it to 3 after each attack and to 0 while
    /// nothing is engaged, so the first attack after a new engagement comes at once.
    /// </summary>
    public float attackTimer = 2;

    /// <summary>
    /// State 0 step. With enemies engaged it counts down and triggers attacks on a live target,
    /// otherwise it retargets. With none engaged it drops the attack pose, heads back to its post
    /// if away, and looks for a ranged attacker.
    /// </summary>
    public void Idle ()
	{
        if (isDead == false)
        {
            if (totalEnemiesEngaged > 0)
            {
                if (currentEnemyTarget != -1 && enemiesEngaged[currentEnemyTarget] != null)
                {
                    if (!enemiesEngaged[currentEnemyTarget].isDead)
                    {
                        attackTimer -= Time.deltaTime;
                        if (attackTimer <= 0)
                        {                            
                            soldierAnimator.SetTrigger("attack");
                            walking = false;
                            isAttacking = true;
							attackTimer = 3f;
                        }
                    }
                    else
                    {
                        currentEnemyTarget = PickNewEnemy();
                    }
                }
                else
                {
                    currentEnemyTarget = PickNewEnemy();
                }
            }
            else
            {
                if (isAttacking == true)
                {
                    soldierAnimator.SetBool("isWalking", false);
                    isAttacking = false;
                    soldierAnimator.SetTrigger("enGuard");
                    walking = false;
                }

                if (soldierInPosition == false)
                {
                    ReturnToPosition();
                }

                attackTimer = 0;

                CheckIfMoveToEngage();
            }
        }
    }

	/// <summary>
	/// The death sound and the "dying" flag play on every call; the rest runs only on the first
	/// call. It does not unregister or destroy the soldier, which SoldierDeath does.
	/// </summary>
	public void Die()
    {
		AudioController.Play("UnitDeath", soldierTransform);
		
		soldierAnimator.SetBool("dying", true);

        if (isDead == false)
        {
			isDead = true;
			MapManager.mm.killedSoldiers++;

			soldierAnimator.SetTrigger("death");
			soldierCollider.SetActive(false);

			if (soldierRangeCollider != null)
				soldierRangeCollider.SetActive(false);

			foreach (var enemy in enemiesEngaged.Values)
			{
				if (enemy != null)
				{
					enemy.InterruptEngagement();
				}
			}

			foreach (var shootingEnemy in shootingEnemies)
			{
				if (shootingEnemy != null)
				{
					shootingEnemy.InterruptEngagement();
				}
			}

			if (sourceBarracks != null)
			{
				sourceBarracks.soldiers[idInBarracks] = null;
			}

			FreePosition();
		}
    }

	/// <summary>
	/// Releases enemies, barracks slot and area like FireSoldier, but leaves isDead unchanged, adds
	/// no kill count and destroys the object after one second.
	/// </summary>
	public void Desert()
	{
		soldierCollider.SetActive(false);
		if (soldierRangeCollider != null)
			soldierRangeCollider.SetActive(false);

		foreach (var enemy in enemiesEngaged.Values)
		{
			if (enemy != null)
			{
				enemy.InterruptEngagement();
			}
		}

		foreach (var shootingEnemy in shootingEnemies)
		{
			if (shootingEnemy != null)
			{
				shootingEnemy.InterruptEngagement();
			}
		}

		if (sourceBarracks != null)
		{
			sourceBarracks.soldiers[idInBarracks] = null;
		}

		FreePosition();

		SoldierUnitsManager._sum.RemoveSoldier(instanceID);

		Destroy(gameObject, 1f);
	}

	/// <summary>
	/// Places a pooled corpse with the current sprite at the soldier's position, then unregisters
	/// and destroys the soldier.
	/// </summary>
	public void SoldierDeath()
    {
		SoldierUnitsManager._sum.GetCorpseFromPool().Activate(soldierSpriteRenderer.sprite, transform.position, true);

		SoldierUnitsManager._sum.RemoveSoldier(instanceID);
        Destroy(gameObject);
    }

    /// <summary>
    /// Takes an enemy into melee only while fewer than three are engaged, and only if it is visible
    /// (not infiltrating, or detected), alive, not named "Hussar" and not of type 'F'. The first
    /// enemy sets the facing, and enemies in unitState 2, or in state 5 unless their marauder state
    /// is 0, are not engaged.
    /// </summary>
    private void OnTriggerEnter(Collider collider)
    {
        if (isDead == false)
        {
            if (collider.gameObject.tag == "Enemy" && totalEnemiesEngaged < 3)
            {
                EnemyUnit currEnemy = collider.gameObject.GetComponentInParent<EnemyUnit>();
                if (currEnemy != null)
                {
                    if (currEnemy.infiltrating == false || currEnemy.unitDetected == true)
                    {
                        if (currEnemy.unitName != "Hussar" && currEnemy.isDead == false &&
                            currEnemy.unitType != 'F')
                        {
                            // A new melee contact cancels a ranged chase or a return trip.
                            if (soldierState == 4 || soldierState == 5)
                            {
                                soldierState = 0;
                            }

                            if (totalEnemiesEngaged == 0)
                            {
                                TurnToFaceEnemy(currEnemy);
                            }

                            if (currEnemy.unitState != 2)
                            {
                                if (currEnemy.unitState != 5 || (currEnemy.marauderScript != null && currEnemy.marauderScript.marauderState == 0))
                                {
                                    if (currEnemy.marauderScript != null &&
                                        currEnemy.marauderScript.marauderState == 0)
                                    {
                                        // A marauder in state 0 also gets its elusive ability
                                        // queued when it is engaged.
                                        currEnemy.marauderScript.elusive.queuedAbility = true;
                                        currEnemy.queuedAbilities.Enqueue(currEnemy.marauderScript.elusive);
                                    }

                                    int newPoint = AddNewEnemy(currEnemy);

                                    // ContainsKey rejects the -1 that AddNewEnemy returns when no
                                    // slot is free.
                                    if (enemiesEngaged.ContainsKey(newPoint))
                                    {
                                        if (totalEnemiesEngaged <= 0)
                                        {
                                            soldierState = 0;
                                            soldierAnimator.SetBool("isWalking", false);
                                            soldierAnimator.SetTrigger("enGuard");
                                            walking = false;
                                        }

                                        // Brutes use their own set of attack positions.
                                        if (currEnemy.unitName != "Brute")
                                        {
                                            enemiesEngaged[newPoint]
                                                .EnterCombat(this, attackPositions[newPoint]);
                                        }
                                        else
                                        {
                                            enemiesEngaged[newPoint].EnterCombat(this,
                                                bruteAttackPositions[newPoint]);
                                        }

                                        int[] soldierGridPosition = new int[2];
                                        GridManager.gm.swapCoordToGrid(soldierTransform.position.y,
                                            soldierTransform.position.x, soldierGridPosition);

                                        soldierGridPosition[0]++;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }

	/// <summary>
	/// Raises the engaged count before looking for a free slot and fills the lowest one, returning
	/// its key, or -1 when the soldier is dead or no slot is free.
	/// </summary>
	public int AddNewEnemy(EnemyUnit enemy)
    {        
        if (isDead == false)
        {
            totalEnemiesEngaged++;
            if (enemiesEngaged[0] == null)
            {
                enemiesEngaged[0] = enemy;
                return 0;
            }
            else if (enemiesEngaged[1] == null)
            {
                enemiesEngaged[1] = enemy;
                return 1;
            }
            else if (enemiesEngaged[2] == null)
            {
                enemiesEngaged[2] = enemy;
                return 2;
            }

            return -1;
        }
        return -1;
	}

	/// <summary>
	/// Predicts with the normal-damage rule: current health 6, damage 10 and armour 4 give 6 − 6 =
	/// 0, so the hit would kill.
	/// </summary>
	public bool HitWouldKill(int damage, int type)
	{
		return currentHealth - Mathf.Clamp((float)(damage - GetArmor()), 0, int.MaxValue) <= 0;
	}

	/// <summary>
	/// Does nothing while paused. RoundCheck runs before the state step so deaths and combat
	/// wind-down settle first; states 1 and 3 do nothing.
	/// </summary>
	private void FixedUpdate()
    {
        if (SpeedManager._sm.isPaused == false)
        {
            if (isDead == false)
            {
                RoundCheck();
                RegenerateHealth();

                switch (soldierState)
                {
                    case 0:
                        Idle();
                        break;

                    case 1:
                        break;

                    case 2:
                        Walk();
                        break;

                    case 4:
                        WalkToTarget();
                        break;

                    case 5:
                        WalkBackToPosition();
                        break;

                    default:
                        break;
                }
            }
        }
	}

	/// <summary>
	/// Returns 1 for doubled damage, −1 for halved and 0 for normal. The chance uses integer
	/// division before the float cast: morale 75 gives (75 − 50) / 2 = 12, a roll of 1–99 of at
	/// most 12, and morale 51 gives 0, so it never triggers.
	/// </summary>
	public int MoralDoubleDamage()
	{
		int valMoral = Mathf.RoundToInt(GetMoral());
		if (valMoral > 50)
		{
			if (Random.Range(1, 100) <= Mathf.CeilToInt((float)((valMoral - 50) / 2)))
				return 1;
		}
		else if (valMoral < 50)
		{
			if (Random.Range(1, 100) <= Mathf.CeilToInt((float)((50 - valMoral) / 2)))
				return -1;
		}

		return 0;
	}

	/// <summary>
	/// Passes when a roll from 1 to 99 is at most the morale: morale 60 passes 60 rolls in 99, and
	/// morale 99 or more always passes.
	/// </summary>
	public bool CheckAgainstMorale()
	{
		if (Random.Range(1, 100) <= GetMoral())
			return true;

		return false;
	}

	/// <summary>
	/// Adds the unmodified base damage to the scaled damage: base 10 scaled to 12 gives 22.
	/// </summary>
	public int GetDoubledDamage()
	{
        if (ArcadeTechManager._atm == null)
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + BattleModifiersManager._bmm.totalDamage + TechnologyManager.techCtrl.MenDamageModifier())) + damage;
        }
        else
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + ArcadeTechManager._atm.MenDamageModifier())) + damage;
        }
    }

	/// <summary>
	/// Subtracts half the base damage, rounded up, from the scaled damage: base 10 scaled to 12
	/// gives 12 − 5 = 7, and base 7 subtracts ceil(3.5) = 4.
	/// </summary>
	public int GetHalvedDamage()
	{
        if (ArcadeTechManager._atm == null)
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + BattleModifiersManager._bmm.totalDamage + TechnologyManager.techCtrl.MenDamageModifier())) - Mathf.CeilToInt((damage / 2f));
        }
        else
        {
            return Mathf.CeilToInt(damage * (1 + damageModifier + damageLevelModifier + ArcadeTechManager._atm.MenDamageModifier())) - Mathf.CeilToInt((damage / 2f));
        }
    }

	/// <summary>
	/// Shows the outline by enabling it at full alpha; DeHighlight hides it again.
	/// </summary>
	public void Highlight()
    {
        FX_Outline.enabled = true;
        FX_Outline._Alpha = 1.0f;
    }

    public void DeHighlight()
    {
        FX_Outline.enabled = false;
        FX_Outline._Alpha = 0.0f;
    }
}
