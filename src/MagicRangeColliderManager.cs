/*
 * Tracks what is inside a magic tower's range trigger. Each collider that enters or leaves is
 * dispatched by its tag to the matching add or remove method on MagicTowerManager, which holds the
 * builders, towers, defenders and enemies in range. Entry and exit use the same tag mapping, so
 * each add has a matching remove. Colliders with any other tag are ignored.
 */
using UnityEngine;

public class MagicRangeColliderManager : MonoBehaviour
{
    public TowerManager tower;
    public MagicTowerManager magicManager;

    void OnTriggerEnter(Collider collider)
    {
        switch (collider.gameObject.tag)
        {
            case "Builder":
                // The component is looked up from the hierarchy root, so it may sit on any object
                // of the unit, not only the one carrying the collider.
                magicManager.AddBuilder(collider.transform.root.GetComponentInChildren<Builder>());
                break;
            case "buildingCollider":
                // Towers whose category is "Magic" are not added, so magic towers do not register
                // one another through this path.
                if (collider.transform.root.GetComponentInChildren<TowerManager>().category != "Magic")
                {
                    magicManager.AddTower(collider.transform.root.GetComponentInChildren<TowerManager>());
                }
                break;
            case "Defender":
                magicManager.AddDefender(collider.transform.root.GetComponentInChildren<SoldierManager>());
                break;
            // All four enemy tags, including flying and underwater, reach the same AddEnemy with
            // no check on movement type, unlike the artillery fixed-point filter.
            case "Enemy":
                magicManager.AddEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "FlyingEnemy":
                magicManager.AddEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "UnderwaterEnemy":
                magicManager.AddEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "WaterEnemy":
                magicManager.AddEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        switch (collider.gameObject.tag)
        {
            case "Builder":
                magicManager.RemoveBuilder(collider.transform.root.GetComponentInChildren<Builder>());
                break;
            case "buildingCollider":
                // Repeats the Magic check from entry, keeping removals in step with what was
                // added.
                if (collider.transform.root.GetComponentInChildren<TowerManager>().category != "Magic")
                {
                    magicManager.RemoveTower(collider.transform.root.GetComponentInChildren<TowerManager>());
                }
                break;
            case "Defender":
                magicManager.RemoveDefender(collider.transform.root.GetComponentInChildren<SoldierManager>());
                break;
            case "Enemy":
                magicManager.RemoveEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "FlyingEnemy":
                magicManager.RemoveEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "UnderwaterEnemy":
                magicManager.RemoveEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
            case "WaterEnemy":
                magicManager.RemoveEnemy(collider.transform.root.GetComponentInChildren<EnemyUnit>());
                break;
        }
    }
}
