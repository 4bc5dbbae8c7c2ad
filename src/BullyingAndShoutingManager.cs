/*
 * Moves a targeting area with the mouse cursor while it is active, and collects the towers and
 * living soldiers whose colliders enter its trigger, highlighting each one. Activate must run
 * first because it creates the lists that the trigger callbacks add to. Shout passes the current
 * lists to the cooldown abilities manager. Deactivate then removes every highlight and hides the
 * area.
 */
using System.Collections.Generic;
using UnityEngine;

public class BullyingAndShoutingManager : MonoBehaviour {

    public List<TowerManager> towersInArea;
    public List<SoldierManager> soldiersInArea;
    public int targetsInArea;
    public bool isActive;

    public void Activate() {
        targetsInArea = 0;
        // Each activation gets new lists, so targets from an earlier use never carry over.
        // Deactivate only clears highlights and leaves the old lists in place.
        towersInArea = new List<TowerManager>();
        soldiersInArea = new List<SoldierManager>();

        isActive = true;

        UpdatePosition();

        gameObject.SetActive(true);
    }

    public void Deactivate() {
        isActive = false;
        gameObject.SetActive(false);

        // The null checks skip entries whose objects were destroyed while they were in the list.
        foreach (TowerManager tower in towersInArea) {
            if (tower != null) {
                tower.HighlightTower(false);
            }
        }

        foreach (SoldierManager sm in soldiersInArea) {
            if (sm != null) {
                sm.DeHighlight();
            }
        }
    }

    public void Shout() {
        CooldownAbilitiesManager._manager.Shout(towersInArea, soldiersInArea);
        Deactivate();
    }

    public void UpdatePosition() {
        // Projects the cursor into world space and sets z to 0, so the area sits on the map plane.
        transform.position = new Vector3(Camera.main.ScreenToWorldPoint(Input.mousePosition).x, Camera.main.ScreenToWorldPoint(Input.mousePosition).y, 0);
    }

    void Update() {

        if (isActive) {
            UpdatePosition();
        }
    }

    void OnTriggerEnter(Collider collider) {
        if (collider.gameObject.tag == "buildingCollider") {  
            // The tagged collider belongs to a child of the tower, so the TowerManager is read
            // from its parent.
            TowerManager tower = collider.transform.parent.GetComponent<TowerManager>();
            towersInArea.Add(tower);
            tower.HighlightTower(true);
            targetsInArea++;
        }
        else if (collider.gameObject.tag == "Defender") {
            SoldierManager sm = collider.gameObject.GetComponentInParent<SoldierManager>();

            // Dead soldiers are neither added nor highlighted.
            if (!sm.isDead) {
                soldiersInArea.Add(sm);

                sm.Highlight();
            }
        }
    }

    void OnTriggerExit(Collider collider) {
        if (collider.gameObject.tag == "buildingCollider") {
            TowerManager tower = collider.transform.parent.GetComponent<TowerManager>();
            towersInArea.Remove(tower);
            tower.HighlightTower(false);
        }
        else if (collider.gameObject.tag == "Defender") {
            SoldierManager sm = collider.gameObject.GetComponentInParent<SoldierManager>();

            if (!sm.isDead) {
                soldiersInArea.Remove(sm);

                sm.DeHighlight();
            }
        }
    }
}
