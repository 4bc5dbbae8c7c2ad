using System.Xml;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>04_BattleMap: the flying units (type F in Units.xml), whose colliders the towers' flying checks meet, and the glider's bombs.</summary>
    static void BattleFlying()
    {
        var enemies = GameObject.Find("EnemiesManager").GetComponent<EnemiesManager>();
        var units = new XmlDocument();
        units.LoadXml(Resources.Load<TextAsset>("XML/Units").text);
        foreach (XmlNode name in units.SelectNodes("//unit[type='F']/name"))
            enemies.enemiesPrefabs[name.InnerText].GetComponent<EnemyUnit>().colliderTransform.tag = "FlyingEnemy";
        // The glider drops a bomb on what it flies over, and bursts where it crashes.
        var prefab = enemies.enemiesPrefabs["Glider"];
        var glider = prefab.GetComponent<Glider>();
        // It flies drawn above its shadow: each is a sprite that plays the glider's animations.
        glider.spriteTransform = Part(prefab, "Sprite").transform;
        glider.spriteAnimator = glider.spriteTransform.gameObject.AddComponent<Animator>();
        // The sprite's attack clip throws its bomb (UnitActions.Shoot), then ends the attack.
        glider.spriteTransform.gameObject.AddComponent<UnitActions>().unit = glider.baseEnemy;
        glider.spriteTransform.gameObject.AddComponent<AttackClips>().shot = true;
        glider.shadowTransform = Part(prefab, "Shadow").transform;
        glider.shadowAnimator = glider.shadowTransform.gameObject.AddComponent<Animator>();
        glider.bomb = BombPrefab();
        glider.baseEnemy.bullet = glider.bomb;
    }
}
