using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the raiders' own parts: the sapper's charges and clips, the zeppelin's bombs and clips, the skirmisher's infiltration.</summary>
    static void BattleRaiders()
    {
        var prefabs = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>().enemiesPrefabs;
        // The sapper's and diver's hit collider (16 wide) is the one their code hides in a tunnel and retags in the water.
        foreach (string name in new[] { "Sapper", "Diver" })
        {
            var enemy = prefabs[name].GetComponent<EnemyUnit>();
            Object.DestroyImmediate(enemy.colliderTransform.GetComponent<SphereCollider>());
            enemy.unitCollider = enemy.colliderTransform.gameObject.AddComponent<MeshCollider>();
            enemy.unitCollider.size = new Vector3(16, 16, 16);
        }
        // The sapper throws a bomb on an obstacle (its bullet) and blows itself up as it dies: its sprite's SapperActions holds
        // the charge, and its clips end the planting and the death with their events.
        var sapper = prefabs["Sapper"].GetComponent<EnemyUnit>();
        sapper.bullet = BombPrefab();
        var actions = sapper.unitSpriteTransform.gameObject.AddComponent<SapperActions>();
        actions.unit = sapper;
        actions.bomb = BombPrefab();
        sapper.unitSpriteTransform.gameObject.AddComponent<SapperClips>();
        // The zeppelin is drawn above its shadow, with its reload bar; it drops its bombs every few seconds, and its sprite's
        // death clip blows it up.
        var prefab = prefabs["Zeppelin"];
        var zeppelin = prefab.GetComponent<Zeppelin>();
        zeppelin.spriteTransform = zeppelin.baseEnemy.unitSpriteTransform;
        zeppelin.spriteAnimator = zeppelin.baseEnemy.unitAnimator;
        zeppelin.shadowTransform = Part(prefab, "Shadow").transform;
        zeppelin.shadowAnimator = zeppelin.shadowTransform.gameObject.AddComponent<Animator>();
        zeppelin.reloadBar = Part(prefab, "ReloadBar").transform;
        zeppelin.bombPrefab = ZeppelinBombPrefab();
        zeppelin.spriteTransform.gameObject.AddComponent<ZeppelinClips>();
        // The skirmisher infiltrates on its cooldown, 5 seconds.
        var skirmisher = prefabs["Skirmisher"];
        var infiltration = Ability(skirmisher, "Infiltration");
        infiltration.onCooldown = true;
        infiltration.coolDownTime = 5f;
        skirmisher.GetComponent<EnemyUnit>().onCooldownAbilities.Add(infiltration);
    }

    /// <summary>A zeppelin's bomb: its sprite falls to the ground, where its blast's trigger (24 wide) meets what stands there.</summary>
    static GameObject ZeppelinBombPrefab()
    {
        var prefab = EngineHost.CreatePrefab("ZeppelinBomb");
        var bomb = prefab.AddComponent<ZeppelinBomb>();
        bomb.colliderArea = Area(prefab, "ColliderArea", 24f);
        bomb.colliderArea.AddComponent<ChildTrigger>();
        bomb.spriteTransform = Part(prefab, "Sprite").transform;
        SceneFiller.FillPrefab(prefab);
        return prefab;
    }
}

/// <summary>
/// The sapper's clips, which the engine's Animator stand-in does not play: the planting ends with PlantingCompleted (the bomb
/// thrown), the death with Explosion (its blast), events called on the sprite's SapperActions as the engine calls animation events.
/// </summary>
public class SapperClips : MonoBehaviour
{
    const float plantingTime = 1f, deathTime = 1f;
    SapperActions events;
    bool death;
    float timer = -1;

    void Update()
    {
        events ??= GetComponent<SapperActions>();
        var animator = events.unit.unitAnimator;
        if (!death && animator.GetBool("death"))
        {
            animator.ResetTrigger("death");
            death = true;
            timer = 0;
        }
        else if (timer < 0 && animator.GetBool("planting"))
        {
            animator.ResetTrigger("planting");
            timer = 0;
        }
        if (timer < 0 || (timer += Time.deltaTime) < (death ? deathTime : plantingTime))
            return;
        timer = -1;
        if (death)
            events.Explosion();
        else
            events.PlantingCompleted();
    }
}

/// <summary>
/// The zeppelin's death clip, which the engine's Animator stand-in does not play: its sprite's death trigger crashes it, then
/// ZeppelinExplosion and, at the clip's end, ZeppelinDeath, events called on the sprite's UnitActions.
/// </summary>
public class ZeppelinClips : MonoBehaviour
{
    const float explosionTime = 1f, clipTime = 1.5f;
    UnitActions events;
    float timer = -1;

    void Update()
    {
        events ??= GetComponent<UnitActions>();
        var animator = events.unit.zeppelinScript.spriteAnimator;
        if (timer < 0 && animator.GetBool("death"))
        {
            animator.ResetTrigger("death");
            timer = 0;
        }
        if (timer < 0)
            return;
        float before = timer;
        timer += Time.deltaTime;
        if (before < explosionTime && timer >= explosionTime)
            events.ZeppelinExplosion();
        if (timer >= clipTime)
        {
            timer = -1;
            events.ZeppelinDeath();
        }
    }
}
