/*
 * Moves a pooled arrow along one enemy path's waypoints in FixedUpdate, in one of two modes. As a
 * probe (StartAsProbe) it races ahead. EnterScoutingArea turns it into a report of a detected path
 * to ScoutingManager, while reaching the end undetected just counts the probe off. As a normal
 * arrow (StartArrow) it is tinted by path type and shown only inside the scouting area. On
 * reaching the last waypoint it reports the path as fully scouted. In both modes it clears
 * isActive and hides itself, so the pool can hand it out again.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PathArrow : MonoBehaviour
{
    /// <summary>
    /// Index of the waypoint being approached; it starts at 1 because the arrow is placed on
    /// waypoint 0.
    /// </summary>
    private int nextWaypointIndex = 1;
    /// <summary>
    /// ScoutingManager's pool reuses only arrows whose isActive is false, so every path that hides
    /// the object also clears this.
    /// </summary>
    public bool isActive;
    private bool isProbe;
    public bool isLast;
    private int path;
    private Vector3 nextWaypoint;
    public SpriteRenderer arrowSprite;
    public Animator arrowAnimator;
    public int arrowID;

    private void Awake()
    {
        arrowID = gameObject.GetInstanceID();
    }
    
    public void StartArrow(int path, Vector3 position, int type)
    {
        nextWaypointIndex = 1;
        // Colour by path type: 0 red, 1 to 3 yellow, 4 and 5 green, 6 blue; any other type keeps
        // whatever colour this pooled sprite last had.
        switch (type)
        {
            case 0:
                arrowSprite.color = Color.red;
                break;
            case 1:
            case 2:
            case 3:
                arrowSprite.color = Color.yellow;
                break;
            case 4:
            case 5:
                arrowSprite.color = Color.green;
                break;
            case 6:
                arrowSprite.color = Color.blue;
                break;
        }

        transform.position = position;
        nextWaypoint = EnemiesManager._enemiesManager.paths[path].waypoints[nextWaypointIndex];
        this.path = path;
        Rotate();
        isActive = true;
        gameObject.SetActive(true);

    }

    public void EnterScoutingArea()
    {
        if (!isProbe)
        {
            ToggleVisibility(true);
        }
        else
        {
            Probe();
        }
    }

    public void ExitScoutingArea()
    {
        ToggleVisibility(false);
    }

    public void ToggleVisibility(bool visible)
    {
        
        if (visible)
        {
            arrowAnimator.SetBool("visible", true);
        }
        else
        {
            arrowAnimator.SetBool("visible", false);
        }
    }

    public void StartAsProbe(int path, Vector3 position)
    {
        nextWaypointIndex = 1;
        isProbe = true;
        transform.position = position + new Vector3(0f, 0f, -5f);
        this.path = path;
        nextWaypoint = EnemiesManager._enemiesManager.paths[path].waypoints[nextWaypointIndex] + new Vector3(0f, 0f, -5f);
        isActive = true;
        gameObject.SetActive(true);
    }

    public void Probe()
    {
        ScoutingManager._sm.AddDetectedPath(path);
        isProbe = false;
        ToggleVisibility(false);
        isActive = false;
        gameObject.SetActive(false);
    }

    private void FixedUpdate()
    {
        if (SpeedManager._sm.isPaused)
        {
            return;
        }
        if (isActive)
        {
            Move();
        }
    }

    public void Move()
    {
        // Within 0.1 units counts as arrived. Speeds are units per second: 150 while
        // repathingPause is set, 140 otherwise, 1000 for a probe; at a 0.02 s step a normal arrow
        // moves 2.8 units.
        if (Vector3.Distance(transform.position, nextWaypoint) > 0.1f)
        {
            if (!isProbe)
            {
                if (ScoutingManager._sm.repathingPause)
                {
                    transform.position = Vector3.MoveTowards(transform.position,
                        nextWaypoint, Time.fixedDeltaTime * 150f);
                }
                else
                {
                    transform.position = Vector3.MoveTowards(transform.position,
                        nextWaypoint, Time.fixedDeltaTime * 140f);
                }
            }
            else
            {
                transform.position = Vector3.MoveTowards(transform.position,
                    nextWaypoint, Time.fixedDeltaTime * 1000f);
            }
        }
        else
        {
            PickNextWaypoint();
        }
    }

    public void PickNextWaypoint()
    {
        // Advances while a later waypoint exists; with 5 waypoints the index runs 1 to 4, and
        // arriving at index 4 deactivates the arrow.
        if (nextWaypointIndex < EnemiesManager._enemiesManager.paths[path].waypoints.Count - 1)
        {
            nextWaypointIndex++;
            nextWaypoint = EnemiesManager._enemiesManager.paths[path].waypoints[nextWaypointIndex] + new Vector3(0f, 0f, -5f);
            Rotate();
        }
        else
        {
            Deactivate();
        }
    }

    public void Rotate()
    {
        Vector3 offset = EnemiesManager._enemiesManager.paths[path].waypoints[nextWaypointIndex - 1];
        Vector3 target = nextWaypoint;

        // Heading in degrees from the previous waypoint to the next, using only x and y so the z
        // offset has no effect; subtracting 90 maps a straight-up segment (atan2 gives 90) to zero
        // rotation.
        float angle = Mathf.Atan2(target.y - offset.y, target.x - offset.x) * Mathf.Rad2Deg;

        transform.localRotation = Quaternion.AngleAxis(angle - 90f, Vector3.forward);
    }

    private void Deactivate()
    {
        // Every normal arrow calls PathFullyScouted on arrival, but the manager acts only for the
        // first, since it removes the path from its list.
        if (!isProbe)
        {
            isLast = false;
            ScoutingManager._sm.PathFullyScouted(path);
        }

        if (isProbe)
        {
            ScoutingManager._sm.DeactivateProbe();
            isProbe = false;
        }
        
        ToggleVisibility(false);
        isActive = false;
        gameObject.SetActive(false);
    }
}
