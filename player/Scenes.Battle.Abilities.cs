using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// 04_BattleMap: the enemies' own abilities on their prefabs, each in the unit's list of what sets it off, with its values, the
    /// area trigger that meets its targets (soldiers, builders and towers, or the allies), and the clip of its special action.
    /// </summary>
    static void BattleAbilities()
    {
        var prefabs = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>().enemiesPrefabs;
        // The brute smashes what stands around it (its area, 40 round) every 8 s.
        var brute = prefabs["Brute"];
        var brutality = Ability(brute, "Brutality");
        brutality.onEnemyInRange = true;
        brutality.coolDownTime = 8f;
        brutality.damage = 20;
        Area(brute, "BrutalityArea", 40f).AddComponent<UnitAbilityAreaCollider>().ability = brutality;
        brute.GetComponent<EnemyUnit>().onEnemyInRangeAbilities.Add(brutality);
        // The wood witch keeps her pace in the forest, sends her ravens on a tower in her area (60 round), which stops its shooting
        // for 5 s, every 12 s, and calls a bear every 20 s.
        var prefab = prefabs["Wood Witch"];
        var witch = prefab.GetComponent<EnemyUnit>();
        var forester = Ability(prefab, "Forester");
        forester.alwaysOn = true;
        witch.passiveAbilities.Add(forester);
        var ravens = Ability(prefab, "Curse of Ravens");
        ravens.onEnemyInRange = true;
        ravens.coolDownTime = 12f;
        ravens.duration = 5f;
        Area(prefab, "RavensArea", 60f).AddComponent<UnitAbilityAreaCollider>().ability = ravens;
        witch.onEnemyInRangeAbilities.Add(ravens);
        var bear = Ability(prefab, "Master of the Wild");
        bear.onCooldown = true;
        bear.coolDownTime = 20f;
        witch.onCooldownAbilities.Add(bear);
        // The bear's frenzy is on from its start: more damage and speed.
        var frenzy = Ability(prefabs["Bear"], "Frenzy");
        frenzy.alwaysOn = true;
        frenzy.damageModifier = 0.5f;
        frenzy.speedModifier = 0.3f;
        prefabs["Bear"].GetComponent<EnemyUnit>().passiveAbilities.Add(frenzy);
        // The deserter throws his net at what enters his area (40 round), every 6 s; his throwNet clip ends the action.
        var deserter = prefabs["Koth Deserter"];
        var net = Ability(deserter, "Netfighter");
        net.onEnemyInRange = true;
        net.coolDownTime = 6f;
        Area(deserter, "NetArea", 40f).AddComponent<UnitAbilityAreaCollider>().ability = net;
        deserter.GetComponent<EnemyUnit>().onEnemyInRangeAbilities.Add(net);
        deserter.GetComponent<EnemyUnit>().unitSpriteTransform.gameObject.AddComponent<SpecialActionClips>().net = true;
        // The medic heals a wounded ally in his area (50 round, ahead of him) by 20 with a bolt every 4 s; his bolts at the
        // soldiers and builders poison them for 2 a second for 3 s. His area and range turn with him.
        prefab = prefabs["Medic"];
        var medic = prefab.GetComponent<Medic>();
        var healing = Ability(prefab, "Healing");
        healing.onAllyInRange = true;
        healing.allAllies = true;
        healing.coolDownTime = 4f;
        healing.healingAmount = 20;
        healing.damage = 2;
        healing.effectDuration = 3f;
        prefab.GetComponent<EnemyUnit>().onAlliesInRangeAbilities.Add(healing);
        medic.abilityCollider = EngineHost.CreatePrefab("AbilityCollider", prefab.transform).transform;
        Area(medic.abilityCollider.gameObject, "AlliesArea", 50f).AddComponent<AlliesAreaCollider>().ability = healing;
        medic.rangeCollider = EngineHost.CreatePrefab("Range", prefab.transform).transform;
        medic.unit.rangeCollider.transform.SetParent(medic.rangeCollider, false);
        medic.healingBoltPrefab = medic.boltPrefab = MedicBoltPrefab();
        foreach (string name in new[] { "Brute", "Wood Witch", "Medic" })
            prefabs[name].GetComponent<EnemyUnit>().unitSpriteTransform.gameObject.AddComponent<SpecialActionClips>();
    }

    /// <summary>A child trigger collider of that radius (an ability's area, a bolt's or a bomb's, a range), whose script reports what enters it.</summary>
    internal static GameObject Area(GameObject parent, string name, float radius)
    {
        var area = EngineHost.CreatePrefab(name, parent.transform);
        var trigger = area.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = radius;
        return area;
    }

    /// <summary>The medic's bolt: it flies to its target on its own transform, with its sprite and trail.</summary>
    static GameObject MedicBoltPrefab()
    {
        var prefab = EngineHost.CreatePrefab("MedicBolt");
        var bolt = prefab.AddComponent<MedicBolt>();
        bolt.thisTransform = prefab.transform;
        bolt.thisSpriteTransform = Part(prefab, "Sprite").transform;
        bolt.trail = prefab.AddComponent<TrailRenderer>();
        bolt.speed = 300f;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }
}

/// <summary>
/// An enemy's special action clip, which the engine's Animator stand-in does not play: the specialAction trigger plays it, the
/// ability's effect (SpecialAbility) midway and its end (SpecialAbilityEnd) last, events called on the sprite's UnitActions; the
/// net's clip (the throwNet trigger) sends only the end. The unit's death cuts it short.
/// </summary>
public class SpecialActionClips : MonoBehaviour
{
    const float effectTime = 0.5f, clipTime = 1f;
    public bool net;
    UnitActions events;
    float timer = -1;
    bool effect;

    void Update()
    {
        events ??= GetComponent<UnitActions>();
        var animator = events.unit.unitAnimator;
        string trigger = net ? "throwNet" : "specialAction";
        if (timer < 0 && animator.GetBool(trigger))
        {
            animator.ResetTrigger(trigger);
            timer = 0;
            effect = net;
        }
        if (timer < 0)
            return;
        if (events.unit.isDead)
        {
            timer = -1;
            return;
        }
        timer += Time.deltaTime;
        if (!effect && timer >= effectTime)
        {
            effect = true;
            events.SpecialAbility();
        }
        if (timer >= clipTime)
        {
            timer = -1;
            events.SpecialAbilityEnd();
        }
    }
}
