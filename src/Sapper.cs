using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Class containing the behavior for Tunnel Sappers.
/// </summary>
public class Sapper : MonoBehaviour 
{
    // Base enemy of this unit
    public EnemyUnit baseEnemy;

    // The path ID on which this unit has been spawned
    public int path;

    // The type of path this unit is on (1 is bombs, 2 is tunnel, 3 is special segments)
    public int pathType;

    // Did this unit open the path?
    public bool pathOpen;

    // Is this unit working on the path? helping?
    public bool working;

    // The timer it takes to dig the path or plant bombs
    public float timerDigger;

    // Placeholder for the timer duration
    public float subTimerDigger;

    // Bonus to timer for helping with blowing the bombs on the path.
    public float bonusToHelpBlowing;

    // Bonus to timer for helping with the digging the path.
    public float bonusToHelpDigging;

    // A speed for the unit to boost to when digging.
    public float speedDigging;

    // Is the sapper digging?
    public bool digging;

    // Is the sapper going to the worker of the path?
    public bool reachingWorker;

    // Did this sapper reach the start part of the path?
    public bool startReached;

    // A save space for the actual original speed of the sapper.
    public float saveSpeed;

    // Is this sapper on the part of the path that builds extra path with special behavior (like chopping trees)?
    public bool onSpecialPathSection;

    // Does this just need modifiers and nothing else?
    public bool specialModifiers;

    // In case of groups of sappers digging the path, is this sapper the main worker?
    public bool mainWorker;

    // Is the sapper currently digging on a group with some other sappers?
    public Sapper workingSapper;

    // The sprite for helping with the digging.
    public GameObject dirtPatch;

    // A subtimer for dropping the dirt in the trees path for management.
    private readonly float dropDirtTimer = 0.4f;

    // The start of the subtimer, at 0.5
    private float dropDirtSubtimer = 0.5f;

    // Is this sapper droppping the dirt pach to clear the path?
    public bool startDroppingPath;

    // A path type that is pure special segments
    SpecialSegmentsPathClass specialSegmentsPath;

    // A path type that is the 'tunnel' path
    TunnelPathClass tunnelPath;

    // A path type that is the 'bomb' path
    BlowPathClass blowPath;

    // The unit's speed on spawn
    public float originalSpeed;

    // Tells which method of the Sapper class needs to be updated (0 for the bomb, 1 for the tunnel, 2 for special segments)
    public int sapperState;

    // Tells which part of the Bomb process the unit is in.
    public int plantingExplosiveState;

    // Tells where we are in the tunnel process.
    public int tunnelState;

    // Index of current blow point in blowPath.blowPoints
    private int indexOfBlowPoint;

    // Index of the current start of tunnel path or special segments start in tunnelPath.tunnelsEntrances or specialSegmentsPath.specialSegmentsEntrances
    private int indexStart;

    // Index of the current end of tunnel path or special segments end in tunnelPath.tunnelsExits or specialSegmentsPath.specialSegmentsExits
    private int indexEnd;

    // Timer how long it takes to dig the tunnels
    public float diggingTimer;

    /// <summary>
    /// Set once the timed dig finishes; DiggingTimer only reaches zero through TunnelOpened, which
    /// sets this before any sapper enters.
    /// </summary>
    public bool tunnelOpen;

    /// <summary>
    /// True between EnterTunnel and ExitTunnel; while the path is open, DiggingTunnel only looks
    /// for an exit when this is set.
    /// </summary>
    public bool inTunnel;

    // Sounds
    public AudioObject diggingSounds;
    // Quick initialization of the unit's modifers
    public void InitSapper()
    {
        // Assign path lvl parameters:
        path = baseEnemy.path;

        // Assign PathType:
        pathType = baseEnemy.pathType;

        // Assign a save for its speed
        saveSpeed = baseEnemy.unitSpeed;

        // Buff this unit's resistance to fire
        baseEnemy.fireResistance = 3;

        // Use a switch for determining the path type the sapper is on
        switch (pathType)
        {
            // The cast assumes the manager stored a BlowPathClass for this path index; any other
            // type throws InvalidCastException here.
            case 1:
                blowPath = (BlowPathClass)EnemiesManager._enemiesManager.paths[path];
                break;

            case 2:
                tunnelPath = (TunnelPathClass)EnemiesManager._enemiesManager.paths[path];
                break;

            case 3:
                specialSegmentsPath = (SpecialSegmentsPathClass)EnemiesManager._enemiesManager.paths[path];
                break;
        }
        // Both timers start at 4 seconds; subTimerDigger keeps the start value while timerDigger
        // may be reduced.
        subTimerDigger = timerDigger = 4f;

        bonusToHelpBlowing = 0.5f;

        bonusToHelpDigging = 0.1f;

        // speed is the units speed at 30%
        speedDigging = baseEnemy.GetSpeed() * 0.30f;

        // At 4 seconds the main worker opens the tunnel after 200 fixed steps at the default 0.02
        // s step, less 0.5 s per helper who joins before that.
        diggingTimer = 4f;

        // Reset so the first dirt patch drops 0.5 s after chopping starts, later ones every 0.4 s.
        dropDirtSubtimer = 0.5f;

        startReached = false;

        onSpecialPathSection = false;

        specialModifiers = false;

        // Captured before any digging slowdown; ExitTunnel and the special-segment branches
        // restore this value, and helper speed-ups are capped at it.
        originalSpeed = baseEnemy.unitSpeed;
    }
    
    // Used for the sapper movement themes
    public bool SapperBehavior()
    {
        // The path can be opened by another sapper, so the shared manager state is polled every
        // call before choosing a branch.
        if (!pathOpen)
        {
            if (EnemiesManager._enemiesManager.IsPathOpen(path))
            {
                pathOpen = true;
            }
        }
        
        // if there is no path going on
        if (pathType == PathsTotalManager.BASE_PATH)
        {
            // pathType 0 means there is nothing to open, so the unit behaves as a normal walker.
            return false;
        }
        else
        {
            // if the path has bomb paths
            if (pathType == PathsTotalManager.BLOW_PATH)
            {
                return BlowingObstacle();
            }
            // if the path has tunnels
            else if (pathType == PathsTotalManager.TUNNEL_PATH)
            {
                return DiggingTunnel();
            }
            // if the path has special segments
            else
            {
                // Any pathType other than 0, 1 or 2 falls through to special segments, whose path
                // reference is only set for pathType 3.
                return ChoppingTrees();
            }
        }
    }
    
    // Function that instantiates and throws the bomb to clear the obstacle
    public void BombPlanted()
    {
        // Find the exact position relative to the sapper to throw the bomb.
        Vector3 pos = Vector3.zero;
        // Only the four even directions get an offset; any other direction leaves pos at the world
        // origin.
        switch (baseEnemy.unitDirection)
        {           
            case 0:
                pos = new Vector3(baseEnemy.unitTransform.position.x + 7f, baseEnemy.unitTransform.position.y, baseEnemy.unitSpriteTransform.position.z);
                break;

            case 2:
                pos = new Vector3(baseEnemy.unitTransform.position.x, baseEnemy.unitTransform.position.y + 7f, baseEnemy.unitSpriteTransform.position.z);
                break;

            case 4:
                pos = new Vector3(baseEnemy.unitTransform.position.x - 7f, baseEnemy.unitTransform.position.y, baseEnemy.unitSpriteTransform.position.z);
                break;

            case 6:
                pos = new Vector3(baseEnemy.unitTransform.position.x, baseEnemy.unitTransform.position.y - 7f, baseEnemy.unitSpriteTransform.position.z);
                break;
        }

        // Instantiate the bomb
        UnitBomb thrownBomb = Instantiate(baseEnemy.bullet, pos, Quaternion.identity).GetComponent<UnitBomb>();

        // and initiate it
        thrownBomb.Init(baseEnemy, baseEnemy.unitTransform.position, baseEnemy.unitDamage, baseEnemy.unitDamageType, baseEnemy.unitDirection, true, false);

        // If it's not dead, change the animation
        if (baseEnemy.unitAnimator != null)
        {
            if (!baseEnemy.isDead)
            {
                baseEnemy.unitAnimator.SetBool("isEnGuard", true);
                baseEnemy.unitAnimator.SetTrigger("waiting");
            }
        }
        // Recording the obstacle waypoint stops a later arrival from planting a second bomb on the
        // same obstacle.
        blowPath.bombsPlanted.Add(baseEnemy.waypoint + 1);
    }

    // Funtion for the behavior when the bomb explodes
    public void BombExploded()
    {
        // Reopen the path for the other sappers
        pathOpen = true;

        // Remove the obstacle by destroying the associated GO
        Destroy(blowPath.obstacles[indexOfBlowPoint]);
        
        // See if there are more bombs thrown, and setup the next unit so that he blows the next one
        EnemiesManager._enemiesManager.OpenNewPath(path);

        // Remove this unit from the working sappers on the path (if he was there)
        EnemiesManager._enemiesManager.workingSappers.Remove(path);

        // Change the animation of the unit accordingly
        if (!baseEnemy.isDead)
        {
            if (baseEnemy.unitAnimator != null)
            {
                if (!baseEnemy.isDead)
                {
                    baseEnemy.unitAnimator.SetBool("isEnGuard", false);
                    baseEnemy.unitAnimator.SetTrigger("walking");
                }
            }
        }
    }

    // Function for the behavior of sappers when they die
    public void DeathDetails()
    {
        // Freeing the path's worker slot lets the next sapper to arrive become the main worker
        // instead of waiting on a dead one.
        EnemiesManager._enemiesManager.FreeWorkingSlot(path, this);

        // Remove this unit from the group of working units
        EnemiesManager._enemiesManager.RemoveSapperFromPath(path, this);

        // Runs after the manager has dropped its references, so no list keeps pointing at the
        // destroyed object.
        Destroy(this.gameObject);
    }

    // Behavior of the sapper to interact with bomb path
    public bool BlowingObstacle()
    {
        // Once the path is open, sappers skip the planting logic and only undo their working
        // state.
        if (!pathOpen)
        {
            // The next waypoint is compared against blow points, so the sapper reacts one waypoint
            // before the obstacle.
            indexOfBlowPoint = blowPath.blowPoints.IndexOf(baseEnemy.waypoint + 1);
            if (indexOfBlowPoint != -1)
            {
                // If starting from a bomb (the first of this path) --> diggingBomb = 0
                if (!startReached)
                {
                    sapperState = 0;

                    // Automatically add this sapper to the the sappers on the path
                    EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                    startReached = true;
                    // All three speed fields are zeroed so the unit stops fully while it plants or
                    // waits; saveSpeed holds the speed to restore.
                    baseEnemy.unitSpeed = 0;

                    baseEnemy.ySpeed = 0;

                    baseEnemy.xSpeed = 0;

                    // If 1 or multiple sappers on the blows, and a worker was assigned
                    if (EnemiesManager._enemiesManager.WorkingCheck(path))
                    {
                        // change animations
                        if (!baseEnemy.isDead)
                        {
                            baseEnemy.unitAnimator.SetBool("isEnGuard", true);
                            baseEnemy.unitAnimator.SetTrigger("waiting");
                        }
                        working = true;
                        digging = false;
                        // A waiting helper returns true without digging; it may take over later
                        // through the check below once the worker slot frees up.
                        return true;
                    }
                    else
                    // if 0 sappers on the path and there is not a worker yet
                    {
                        // Tell the script where the Sapper worker was
                        EnemiesManager._enemiesManager.workingSappers.Add(path, this);

                        // Automatically add this sapper to the the sappers on the path
                        EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                        mainWorker = true;
                        working = true;
                        digging = true;
                        // change animations
                        if (!baseEnemy.isDead)
                            baseEnemy.unitAnimator.SetTrigger("planting");
                        return true;
                    }
                }
                // if a sapper arrives and it's not the first bomb to open so diggingBomb = 1
                if (working && !digging && !EnemiesManager._enemiesManager.WorkingCheck(path) && !blowPath.bombsPlanted.Contains(baseEnemy.waypoint + 1))
                {
                    // Takes over as main worker when the previous one is gone and this obstacle
                    // has no bomb yet; Dictionary.Add throws if the slot was filled again.
                    EnemiesManager._enemiesManager.workingSappers.Add(path, this);

                    // Automatically add this sapper to the the sappers on the path
                    EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                    mainWorker = true;
                    working = true;
                    digging = true;
                    // change animations
                    if (!baseEnemy.isDead)
                        baseEnemy.unitAnimator.SetTrigger("planting");
                    return true;
                }
                return false;
            }
            return false;
        }
        else
        {
            if (working)
            {
                // Reset the sapper's speed
                baseEnemy.SetSpeed(saveSpeed);

                // change animations
                if (!baseEnemy.isDead)
                {
                    baseEnemy.unitAnimator.SetTrigger("walking");
                    baseEnemy.unitAnimator.SetBool("isEnGuard", false);
                }
                working = false;
                digging = false;
                // Frees the worker slot so the manager's record does not outlive the opened path.
                EnemiesManager._enemiesManager.workingSappers.Remove(path);
            }
            return false;
        }
    }

    // Timer for digging tunnels
    public bool DiggingTimer()
    {
        // Uses the fixed step, so this must be called from a fixed-rate loop for the 4 second
        // timing to hold.
        diggingTimer -= Time.fixedDeltaTime;

        if (diggingTimer <= 0f)
        {
            TunnelOpened();
            // Returning false marks the end of the dig state for the caller.
            return false;
        }
        return true;
    }

    // Tunnel has been opened by the workers
    public bool TunnelOpened()
    {
        tunnelOpen = true;

        // Path get one entrance up
        tunnelPath.entrancesOpenedUp.Add(baseEnemy.waypoint + 1);

        // Instantiate a marker frow the sapper's pos and his direction
        EnemiesManager._enemiesManager.BuildTunnelAccess(this.transform.position, tunnelPath.directions[baseEnemy.waypoint + 1], true);

        // Counted before the loop because the speed bonus grows with group size, for example 3
        // sappers add 2 × 0.1 to speedDigging.
        int groupOfSappers = EnemiesManager._enemiesManager.sappersOnPaths[path].Count;
        // If a worker was assigned, alert the helpers sappers that the tunnel has been entirely dug
        if (groupOfSappers > 1)
        {
            // change the animation
            foreach (Sapper so in EnemiesManager._enemiesManager.sappersOnPaths[path])
            {
                // Entries can be null when a sapper in the list has been destroyed.
                if (so != null)
                {
                    so.EnterTunnel();
                    // Uses this sapper's speedDigging and bonus for every member, so all diggers
                    // move through the tunnel at the same speed.
                    so.baseEnemy.SetSpeed(speedDigging + (bonusToHelpDigging * (groupOfSappers - 1)));
                }
            }
        }
        // Force this to become invisible
        return EnterTunnel();
    }

    public void UpgradeHelpersSpeed(float newSpeed)
    {
        // With a single sapper there are no helpers to send.
        if (EnemiesManager._enemiesManager.sappersOnPaths[path].Count > 1)
        {
            // send every helper to the worker at the new speed
            foreach (Sapper so in EnemiesManager._enemiesManager.sappersOnPaths[path])
            {
                // Only helpers are sent; the main worker keeps its digging speed.
                if (!so.mainWorker)
                {
                    so.reachingWorker = true;
                    so.baseEnemy.SetSpeed(newSpeed);
                }
            }
        }
    }

    // Function that handles when this unit enters the tunnel
    public bool EnterTunnel()
    {
        // Tag unit as underCover
        baseEnemy.isUnderCover = true;

        // Can no longer be targeted by towers
        baseEnemy.canShoot = false;

        // Segment unit to dirt only
        baseEnemy.UnderGround(true);

        // Dead units skip animator calls.
        if (!baseEnemy.isDead)
        {
            // Inform the sprite that it is running in the dirt
            baseEnemy.unitAnimator.SetTrigger("walking");
        }

        inTunnel = true;

        // Returns false so callers can return this result directly and end the current step.
        return false;
    }

    // Function that handles when this unit exists the tunnel
    public bool ExitTunnel()
    {
        // Clear the underCover tag
        baseEnemy.isUnderCover = false;

        // Lets the unit being targeted by towers again
        baseEnemy.canShoot = true;

        // Change unit's layer to ground
        baseEnemy.UnderGround(false);

        // According to its new direction, change the animation accordingly
        if (!baseEnemy.isDead)
        {
            // The animator gets the unit's current direction so the walk animation matches its
            // heading after the tunnel.
            baseEnemy.unitAnimator.SetInteger("Direction", baseEnemy.unitDirection);
        }

        // Clears all work flags so the sapper walks normally and cannot be mistaken for a worker
        // on a later tunnel.
        working = false;
        digging = false;
        reachingWorker = false;

        // Reset the unit speed
        baseEnemy.SetSpeed(originalSpeed);

        inTunnel = false;

        return false;
    }

    // Funtion used by sappers to start open the tunnels
    public bool OpenTunnel()
    {
        // Each call advances the shared dig timer by one fixed step.
        return DiggingTimer();
    }

    // Behavior of the sapper to interact with tunnels paths
    public bool DiggingTunnel()
    {
        // Dead sappers take the open-path branch so they never claim or hold the worker slot.
        if (!pathOpen && !baseEnemy.isDead)
        {
            // Get the index of the current tunnel sequence in a row
            indexStart = tunnelPath.tunnelsEntrances.IndexOf(baseEnemy.waypoint + 1);

            // If it exists, this is the start of a new tunnel in tunnelsEntrance part
            if (indexStart != -1)
            {
                // If the unit didn't reached the start of the tunnel
                if (!startReached)
                {
                    // Automatically add this sapper to the the sappers on the path
                    EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                    // Guards the join logic so it runs once per sapper; later calls fall to the
                    // digging or helper branches.
                    startReached = true;
                    reachingWorker = false;

                    // change the modifers for this custom behavior, so that it doesn't take into account the speed of the lead directions
                    onSpecialPathSection = true;

                    // this now becomes a worker
                    working = true;
                    // State 1 marks the tunnel behaviour in sapperState.
                    sapperState = 1;

                    // The tunnel was already dug, so newcomers skip the timer and go straight
                    // underground.
                    if (tunnelPath.entrancesOpenedUp.Contains(baseEnemy.waypoint + 1))
                    {
                        // if 1 or multiple sappers on the path, and a worker was assigned
                        if (EnemiesManager._enemiesManager.WorkingCheck(path))
                        {
                            // Indexer access relies on WorkingCheck having confirmed a worker is
                            // recorded for this path.
                            workingSapper = EnemiesManager._enemiesManager.workingSappers[path];
                            reachingWorker = true;
                            mainWorker = false;
                        }
                        // if 0 sappers on the path
                        else
                        {
                            // Tell the script this sapper is now a worker for the entire group of sappers
                            EnemiesManager._enemiesManager.workingSappers.Add(path, this);

                            // Automatically add this sapper to the the sappers on the path
                            EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                            // Set up the speed of sapper
                            baseEnemy.SetSpeed(speedDigging);

                            // this is the worker
                            mainWorker = true;
                            // Register before joining the path list so helpers arriving later find
                            // this sapper as their worker.
                            working = true;
                            digging = true;

                            // change the animations accordingly
                            if (!baseEnemy.isDead)
                                baseEnemy.unitAnimator.SetTrigger("digging");

                            // Play ambient sound
                            diggingSounds = AudioController.Play("BuildingStart", baseEnemy.unitTransform);
                        }
                        // Even if the tunnel has already been opened by some workers, enter it
                        return EnterTunnel();
                    }

                    // if 1 or multiple sappers on the path, and a worker was assigned
                    if (EnemiesManager._enemiesManager.WorkingCheck(path))
                    {
                        // change the animation and the timer; close to the original value
                        workingSapper = EnemiesManager._enemiesManager.workingSappers[path];
                        // Each helper shortens the worker's remaining dig by 0.5 s; four helpers
                        // cut a 4 s dig to 2 s.
                        workingSapper.diggingTimer -= bonusToHelpBlowing;

                        // change animations
                        if (!baseEnemy.isDead)
                            baseEnemy.unitAnimator.SetTrigger("digging");

                        // Start drilling animation
                        diggingSounds = AudioController.Play("BuildingStart", baseEnemy.unitTransform);

                        // this becomes a helper
                        reachingWorker = true;
                        mainWorker = false;

                        // Helpers return false and walk to the worker; the distance check below
                        // makes them join.
                        return false;
                    }
                    // if 0 sappers on the path
                    else
                    {
                        // Tell the script this sapper is now a worker for the entire group of sappers
                        EnemiesManager._enemiesManager.workingSappers.Add(path, this);

                        // Automatically add this sapper to the the sappers on the path
                        EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                        // Set up the speed of sapper
                        baseEnemy.SetSpeed(speedDigging);

                        // this is the worker
                        mainWorker = true;
                        // This sapper owns the tunnel timer.
                        working = true;
                        digging = true;

                        // change the animations accordingly
                        if (!baseEnemy.isDead)
                            baseEnemy.unitAnimator.SetTrigger("digging");

                        // Play ambient sound
                        diggingSounds = AudioController.Play("BuildingStart", baseEnemy.unitTransform);

                        // start digging state
                        return OpenTunnel();
                    }
                    
                }
                // if that tunnel has not been opened yet, keep digging
                else if (!tunnelPath.entrancesOpenedUp.Contains(baseEnemy.waypoint + 1))
                {
                    // Only the main worker normally lands here, since helpers already had
                    // startReached set and the entrance not yet open.
                    return OpenTunnel();
                }
                else
                {
                    // Without a worker reference, the branch below recovers one or takes the role.
                    if (workingSapper != null)
                    {
                        // Helpers already beside the worker have reachingWorker cleared and just
                        // keep following.
                        if (reachingWorker)
                        {
                            // check the distance between the path worker and the helpers
                            if (Vector3.Distance(baseEnemy.unitTransform.position, workingSapper.transform.position) <= 3)
                            {
                                reachingWorker = false;
                                digging = true;
                                // Each arrival adds 0.1 to the worker's speed, for example 0.9
                                // becomes 1.0.
                                float digSpeed = workingSapper.baseEnemy.GetSpeed() + bonusToHelpDigging;

                                // if the speed is higher than the original speed of the unit, increase it
                                if (digSpeed > workingSapper.originalSpeed)
                                {
                                    workingSapper.speedDigging = workingSapper.originalSpeed;
                                    workingSapper.baseEnemy.SetSpeed(workingSapper.speedDigging);
                                    baseEnemy.SetSpeed(workingSapper.baseEnemy.GetSpeed());
                                }
                                // if not, just increase it
                                else
                                {
                                    workingSapper.speedDigging = digSpeed;
                                    workingSapper.baseEnemy.SetSpeed(workingSapper.speedDigging);
                                    baseEnemy.SetSpeed(digSpeed);
                                }
                            }
                            return false;
                        }
                        return false;
                    }
                    else
                    {
                        // if for some reason the worker is not in working sappers, set him up there
                        if (EnemiesManager._enemiesManager.workingSappers.ContainsKey(path))
                        {
                            // Recovery path: another sapper became worker before this one found
                            // it.
                            workingSapper = EnemiesManager._enemiesManager.workingSappers[path];
                        }
                        else
                        {
                            // No worker is recorded, so this sapper takes the role to keep the
                            // tunnel from stalling.
                            EnemiesManager._enemiesManager.workingSappers.Add(path, this);
                            mainWorker = true;
                        }
                        return false;
                    }
                }
            }
            else
            {
                // get the index in case there is one in which case that's the end of the tunnel
                indexEnd = tunnelPath.tunnelsExits.IndexOf(baseEnemy.waypoint + 1);
                // Exits only count when the next waypoint is a listed exit; otherwise the sapper
                // keeps walking underground.
                if (indexEnd != -1)
                {
                    // Marks the path open and asks the manager to set up the next one before
                    // clearing the worker slot.
                    pathOpen = true;

                    // Tell the Enemis manager to set the next path
                    EnemiesManager._enemiesManager.OpenNewPath(path);

                    // if this unit is the main worker on the path
                    if (mainWorker)
                    {
                        // remove him frow the trackcoll
                        EnemiesManager._enemiesManager.workingSappers.Remove(path);

                        // Instantiate a marker frow the sapper's pos and his inverse direction
                        EnemiesManager._enemiesManager.BuildTunnelAccess(this.transform.position, tunnelPath.directions[baseEnemy.waypoint + 1], false);
                        
                        // Null when this worker never started the sound.
                        if (diggingSounds != null)
                        {
                            diggingSounds.Stop();
                        }

                        
                    }

                    // Remove all the sappers on this working sappers maintrack
                    EnemiesManager._enemiesManager.sappersOnPaths[path].Clear();

                    // exit the tunnel
                    return ExitTunnel();
                }               
            }
        }
        else
        {
            // find the exits of the tunnel path
            if (inTunnel)
            {
                // get the index in case there is one in which case that's the end of the tunnel
                indexEnd = tunnelPath.tunnelsExits.IndexOf(baseEnemy.waypoint + 1);

                // Later sappers leave through the exit already built; only a main worker still
                // inside builds a marker here.
                if (indexEnd != -1)
                { 
                    // Tell the Enemis manager to delete the entence path in case the tunnel has not been done yet
                    if (mainWorker)
                    {
                        // A main worker still underground when the path opened gives up its slot
                        // before leaving.
                        EnemiesManager._enemiesManager.workingSappers.Remove(path);
                        EnemiesManager._enemiesManager.BuildTunnelAccess(this.transform.position, tunnelPath.directions[baseEnemy.waypoint + 1], true);
                    }
                    // exit the tunnel
                    return ExitTunnel();

                }

                // Inside the tunnel but not at an exit: drop the work state and return to normal
                // speed so it travels like the others.
                if (working)
                {
                    working = false;
                    digging = false;
                    reachingWorker = false;

                    // Reset the unit speed
                    baseEnemy.SetSpeed(originalSpeed);
                }
                return false;
            }
            return false;
        }
        return false;
    }

    // Behavior of the sapper to interact with Special Sections paths
    public bool ChoppingTrees()
    {
        // Base code from the DiggingTunnel class.
        if (!pathOpen)
        {
            // Get the index of the current tunnel start or end
            indexStart = specialSegmentsPath.specialSegmentsEntrances.IndexOf(baseEnemy.waypoint + 1);
            // Both indices are taken up front because the entrance and exit checks below are
            // separate ifs in the same call.
            indexEnd = specialSegmentsPath.specialSegmentsExits.IndexOf(baseEnemy.waypoint + 1);

            // If it exists, this is the start of a new special segment section in specialSegmentsEntrance part
            if (indexStart != -1)
            {
                // If the unit didn't reached the start of the tunnel
                if (!startReached)
                {
                    // One-time join for this segment; later calls fall to the helper or
                    // main-worker logic.
                    startReached = true;
                    reachingWorker = false;

                    // re-class this sapper as working
                    working = true;

                    // Tell the Update method in which state we are regarding the tunnel behaviors
                    sapperState = 2;

                    // Automatically add this sapper to the the sappers on the path
                    EnemiesManager._enemiesManager.AddSapperToPath(path, this);

                    // if 1 or multiple sappers on the path, and a worker was assigned
                    if (EnemiesManager._enemiesManager.WorkingCheck(path))
                    {
                        // Indexer is safe only because WorkingCheck reported a worker for this
                        // path.
                        workingSapper = EnemiesManager._enemiesManager.workingSappers[path];

                        // change the animation and the timer; close to the original value
                        reachingWorker = true;
                        working = true;
                        mainWorker = false;
                        // Helpers head toward the worker and join it when within 6 units.
                        return false;
                    }
                    // if 0 sappers on the path
                    else
                    {
                        // Tell the script this sapper is now a worker for the entire group of sappers
                        EnemiesManager._enemiesManager.workingSappers.Add(path, this);

                        // Set up the speed of sapper
                        baseEnemy.SetSpeed(speedDigging);

                        // this is the worker
                        mainWorker = true;
                        // The main worker leaves a dirt trail while clearing the segment.
                        working = true;

                        // Start the dirt path dropping
                        startDroppingPath = true;

                        // change the animations accordingly
                        if (!baseEnemy.isDead)
                            baseEnemy.unitAnimator.SetTrigger("chopping");

                        // Allows the tower to see the unit IN the tree path
                        baseEnemy.canShoot = false;
                        // Pushing the range collider to z 150 moves it out of the towers'
                        // detection plane while canShoot is false.
                        baseEnemy.rangeCollider.transform.position = new Vector3(baseEnemy.rangeCollider.transform.position.x, baseEnemy.rangeCollider.transform.position.y, 150f);
                        // The segment is cleared by walking slowly to the exit, not by a timer, so
                        // nothing else starts here.
                        return false;
                    }
                }
                
                // After joining, helpers go through the catch-up logic and only the main worker
                // drops dirt.
                if (!mainWorker)
                {
                    if (workingSapper != null)
                    {
                        if (reachingWorker)
                        {
                            // check the distance between the path worker and the helpers
                            if (Vector3.Distance(baseEnemy.unitTransform.position, workingSapper.transform.position) <= 6)
                            {
                                reachingWorker = false;
                                working = true;
                                // change the animation
                                if (!baseEnemy.isDead)
                                    baseEnemy.unitAnimator.SetTrigger("chopping");

                                // Allows the tower to see the unit IN the tree path
                                baseEnemy.canShoot = false;
                                baseEnemy.rangeCollider.transform.position = new Vector3(baseEnemy.rangeCollider.transform.position.x, baseEnemy.rangeCollider.transform.position.y, 150f);

                                // Same capped speed-up as the tunnel: +0.1 per helper, never above
                                // the worker's spawn speed.
                                float digSpeed = workingSapper.baseEnemy.GetSpeed() + bonusToHelpDigging;

                                // if the speed is higher than the original speed of the unit, increase it
                                if (digSpeed > workingSapper.originalSpeed)
                                {
                                    workingSapper.speedDigging = workingSapper.originalSpeed;
                                    workingSapper.baseEnemy.SetSpeed(workingSapper.speedDigging);
                                    baseEnemy.SetSpeed(workingSapper.baseEnemy.GetSpeed());
                                }
                                // if not, just increase it
                                else
                                {
                                    workingSapper.speedDigging = digSpeed;
                                    workingSapper.baseEnemy.SetSpeed(workingSapper.speedDigging);
                                    baseEnemy.SetSpeed(digSpeed);
                                }

                            }
                            return false;
                        }
                        return false;
                    }
                    else
                    {
                        // if for some reason the worker is not in working sappers, set him up there
                        if (EnemiesManager._enemiesManager.workingSappers.ContainsKey(path))
                        {
                            // Recovered worker reference; the helper still has to walk to it.
                            workingSapper = EnemiesManager._enemiesManager.workingSappers[path];
                            reachingWorker = true;
                        }
                        else
                        {
                            // No worker is recorded, so this sapper takes over and starts dropping
                            // dirt.
                            EnemiesManager._enemiesManager.workingSappers.Add(path, this);
                            reachingWorker = false;
                            working = true;

                            // Start the dirt path dropping
                            startDroppingPath = true;
                            mainWorker = true;
                        }
                        return false;
                    }
                }
                else
                {
                    if (mainWorker)
                    {
                        // Called once per update, so dirt falls at the DropPath timer rate while
                        // the worker is in the segment.
                        DropPath();
                    }
                }
                return false;
            }

            // If it exists, this is the end of the special segment section
            if (indexEnd != -1)
            {
                // if this unit is the main worker on the path
                if (mainWorker)
                {
                    // Reset the unit speed
                    baseEnemy.SetSpeed(originalSpeed);

                    // update this to remove the speed
                    pathOpen = true;

                    // Tell the Enemis manager to set the current path to open - the first parts
                    EnemiesManager._enemiesManager.OpenNewPath(path);

                    // remove him frow the trackcoll
                    EnemiesManager._enemiesManager.workingSappers.Remove(path);

                    // Stops dirt and clears the role so later segments start fresh.
                    startDroppingPath = false;
                    mainWorker = false;
                }

                // if this unit is working, reset its normal behavior
                if (working)
                {
                    // Allows the tower to see the unit IN the tree path
                    baseEnemy.canShoot = true;
                    // Returning z to 0 makes the unit visible to towers again.
                    baseEnemy.rangeCollider.transform.position = new Vector3(baseEnemy.rangeCollider.transform.position.x, baseEnemy.rangeCollider.transform.position.y, 0f);

                    // change unit back to normal animation
                    if (!baseEnemy.isDead)
                        baseEnemy.unitAnimator.SetTrigger("walking");
                    
                    working = false;
                }
                return false;
            }
        }
        else
        {
            // Sappers still flagged as working when another opened the path reset the same way a
            // segment exit does.
            if (working)
            {
                // Reset the unit speed
                baseEnemy.SetSpeed(originalSpeed);
                working = false;

                startDroppingPath = false;
                mainWorker = false;

                // Allows the tower to see the unit IN the tree path
                baseEnemy.canShoot = true;
                // Restores the collider depth set to 150 while chopping.
                baseEnemy.rangeCollider.transform.position = new Vector3(baseEnemy.rangeCollider.transform.position.x, baseEnemy.rangeCollider.transform.position.y, 0f);

                // change unit back to normal animation
                if (!baseEnemy.isDead)
                    baseEnemy.unitAnimator.SetTrigger("walking");
            }
            return false;
        }
        return false;
    }

    // Behavior to drop the dirt when cutting the path
    public void DropPath()
    {
        // The timer only runs while the flag is set, so it resumes from where it stopped.
        if (startDroppingPath)
        {
            dropDirtSubtimer -= Time.fixedDeltaTime;
            if(dropDirtSubtimer <= 0)
            {
                // progress the timer
                dropDirtSubtimer = dropDirtTimer;

                // Instantiates the clear dirt sprite
                GameObject newDirtPatch = Instantiate(dirtPatch, new Vector3(baseEnemy.unitTransform.position.x, baseEnemy.unitTransform.position.y, 1), Quaternion.identity);
                // Scale is jittered by up to ±8 on each axis so patches look irregular; small
                // prefab scales can end up negative.
                newDirtPatch.transform.localScale = new Vector3(newDirtPatch.transform.localScale.x + UnityEngine.Random.Range(-8f, 8f), newDirtPatch.transform.localScale.y + UnityEngine.Random.Range(-8f, 8f), 1);

            }
        }
    }
}
