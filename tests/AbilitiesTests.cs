using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The enemies' own abilities in battle (04_BattleMap): the brute's smash, the wood witch's ravens and bear, the bear's frenzy, the deserter's net, the medic's healing.</summary>
public class AbilitiesTests
{
    /// <summary>The enemies of that kind on the map.</summary>
    static IEnumerable<EnemyUnit> Enemies(string kind) =>
        GameObject.FindGameObjectsWithTag("Enemy").Select(c => c.GetComponentInParent<EnemyUnit>()).Where(e => e != null && e.unitName == kind);

    /// <summary>
    /// An easy battle on the first map with towers (the first ones of the list) built along the road, fought (each next wave called
    /// once offered) until the check holds at a step, or the castle falls; what the start printed meanwhile is returned.
    /// </summary>
    static string Fight(Func<bool> check, int towers = 12)
    {
        Battle.Load(0, 0);
        MapManager.mm.Gold(5000);
        MapManager.mm.Wood(5000);
        MapManager.mm.Stone(5000);
        foreach (var (button, x, y) in new[] { (1, -400f, 100f), (2, -300f, 100f), (1, -200f, 100f), (2, -150f, 20f), (1, -60f, 20f), (1, 0f, -80f), (2, 100f, -80f), (1, 200f, -80f), (2, -100f, -90f), (2, 50f, -100f), (2, 150f, -100f), (1, 0f, 0f) }.Take(towers))
        {
            Battle.PlaceTower(button, x, y);
            int count = MapManager.mm.towersInMap.Count;
            for (int i = 0; i < 60 && MapManager.mm.towersInMap.Count == count; i++)
                Player.Frames(60);
        }
        var em = EnemiesManager._enemiesManager;
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        string printed = "";
        for (int i = 0; i < 60 * 30 && !MapManager.mm.mapEnded && !check(); i++)
        {
            printed += Game.Printed("wait 6");
            if (em.newWaveUp)
                GUIManager.GUIMain.lowerRightUI.nextButton.onClick.Invoke();
        }
        Assert.True(check());
        return printed;
    }

    /// <summary>Killed by the towers (not at the castle): its gold was given.</summary>
    static bool Killed(EnemyUnit unit) => unit.isDead && unit.currentHealth <= 0;

    /// <summary>
    /// A brute passing a tower by the road smashes it (the Brutality area's special action, whose clip's effect hurts the tower), then
    /// walks on, and the towers kill one for its gold.
    /// </summary>
    [Fact]
    public void TheBruteSmashesTheTowerBesideItsPathAndWalksOn()
    {
        EnemyUnit brute = null;
        TowerManager tower = null;
        float health = 0, smashed = -1;
        bool walked = false, killed = false;
        string printed = Fight(() =>
        {
            if (brute == null && (brute = Enemies("Brute").FirstOrDefault(b => b.unitState == 5)) != null)
            {
                tower = brute.onEnemyInRangeAbilities[0].towersInArea.FirstOrDefault();
                health = tower?.currentHealth ?? 0;
                if (tower == null)
                    brute = null;
            }
            else if (brute != null && smashed < 0 && brute.unitState == 1)
                smashed = tower.currentHealth;
            walked |= smashed >= 0 && !brute.isDead && brute.unitState == 1 && brute.activeAbility == null;
            killed |= Enemies("Brute").Any(Killed);
            return walked && killed;
        });
        Assert.True(smashed >= 0 && smashed <= health - 10);
        Assert.DoesNotContain("Frozen unit", printed);
        Game.NoErrors();
    }

    /// <summary>
    /// The wood witch sends her ravens on a tower in her area (it stops shooting) and calls a bear, whose frenzy is on; the towers
    /// kill a witch and a bear for their gold.
    /// </summary>
    [Fact]
    public void TheWoodWitchSendsRavensOnATowerAndCallsAFrenziedBear()
    {
        var seen = new HashSet<EnemyUnit>();
        bool ravens = false, called = false, killed = false, bear = false;
        string printed = Fight(() =>
        {
            ravens |= MapManager.mm.towersInMap.Any(t => t.GetComponentsInChildren<EffectOnTowers>().Any(e => e.blockingShooting));
            // A bear first seen away from the path's start is the witch's; its frenzy is on.
            called |= Enemies("Bear").Any(b => seen.Add(b) && b.unitTransform.position.x > -400 && Math.Abs(b.unitDamageModifier - 0.5f) < 1e-5f);
            killed = Enemies("Wood Witch").Any(Killed) || killed;
            bear = Enemies("Bear").Any(Killed) || bear;
            return ravens && called && killed && bear;
        });
        Assert.DoesNotContain("Frozen unit", printed);
        Game.NoErrors();
    }

    /// <summary>A deserter throws his net at a tower that enters his area; the towers kill one for his gold.</summary>
    [Fact]
    public void TheKothDeserterThrowsHisNet()
    {
        bool net = false, placed = false;
        string printed = Fight(() =>
        {
            // Fresh towers by the road's start as the wave before his comes.
            if (!placed && (placed = EnemiesManager._enemiesManager.currWave == 3))
            {
                Battle.PlaceTower(1, -450, 100);
                Battle.PlaceTower(1, -450, 28);
            }
            net |= Enemies("Koth Deserter").Any(d => d.activeAbility?.abilityName == "Netfighter");
            return net && Enemies("Koth Deserter").Any(Killed);
        });
        Assert.DoesNotContain("Frozen unit", printed);
        Game.NoErrors();
    }

    /// <summary>Before a few towers, the medic's healing bolt gives a wounded ally met in his area health back; the towers kill him for his gold.</summary>
    [Fact]
    public void TheMedicHealsAWoundedAlly()
    {
        var health = new Dictionary<EnemyUnit, float>();
        var allies = new HashSet<EnemyUnit>();
        bool healed = false, placed = false;
        string printed = Fight(() =>
        {
            // Fresh towers further down the road as his wave comes.
            if (!placed && (placed = EnemiesManager._enemiesManager.currWave == 2))
            {
                Battle.PlaceTower(1, -60, 20);
                Battle.PlaceTower(1, 0, -80);
            }
            allies.UnionWith(Enemies("Medic").SelectMany(m => m.onAlliesInRangeAbilities[0].alliesInArea));
            foreach (var enemy in GameObject.FindGameObjectsWithTag("Enemy").Select(c => c.GetComponentInParent<EnemyUnit>()).Where(e => e != null))
            {
                healed |= allies.Contains(enemy) && health.TryGetValue(enemy, out float before) && enemy.currentHealth > before;
                health[enemy] = enemy.currentHealth;
            }
            return healed && Enemies("Medic").Any(Killed);
        }, 3);
        Assert.DoesNotContain("Frozen unit", printed);
        Game.NoErrors();
    }
}
