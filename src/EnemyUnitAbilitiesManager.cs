/*
 * Keeps one scene-wide instance that holds prefab references for enemy ability effects, plus a
 * string-keyed ability table. The first instance to run Awake claims the static slot, and any
 * later instance removes its own component.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnemyUnitAbilitiesManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run. Other scripts can reach the prefabs through it.
    /// </summary>
    public static EnemyUnitAbilitiesManager _manager;
    public Dictionary<string, GameObject> availableAbilities;

    public GameObject effectOnSoldiersPrefab;
    public GameObject effectOnBuildersPrefab;
    public GameObject effectOnTowersPrefab;
    public GameObject effectOnUnitsPrefab;

    public GameObject unitPoisonPrefab;
    public GameObject unitHealingPrefab;
    public GameObject unitDebuffPrefab;
    public GameObject unitBuffPrefab;

    public GameObject towerDebuffPrefab_Scout;
    public GameObject towerBuffPrefab_Scout;
    public GameObject towerDebuffPrefab_Archery;
    public GameObject towerBuffPrefab_Archery;
    public GameObject towerDebuffPrefab_Artillery;
    public GameObject towerBuffPrefab_Artillery;
    public GameObject towerDebuffPrefab_Magic;
    public GameObject towerBuffPrefab_Magic;

    public GameObject brutalityEffectPrefab;

    public GameObject flockOfRavens;
    public GameObject ravensSummoning;

    public GameObject summonBear;

    public GameObject weTheFolksPrefab;

    private void Awake()
    {
        if (_manager == null)
        {
            _manager = this;
        }
        else
        {
            // Destroy(this) removes only this component, not its GameObject, so any other
            // components on a duplicate object stay in place.
            Destroy(this);
        }
    }
}
