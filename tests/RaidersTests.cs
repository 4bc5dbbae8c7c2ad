using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The raiders of the battle's fifth wave on the arcade's first map (map 0): the sapper, zeppelin, diver and skirmisher.</summary>
public class RaidersTests
{
    /// <summary>
    /// An easy battle on map 0 with the resources to build: guards along the tunnel's and the amphibians' path, whose ranges meet the
    /// air path's last stretch too (the sapper digs the tunnel's entrance out of their reach), a scouts'
    /// tower above the road, beyond the reach of the towers' attackers on it, whose sight meets the road from its first bend on,
    /// catapults below the tunnel's end and the castle's approach; the fight, each wave called early, up to the fifth, until the
    /// kind enters. Each second after, the check sees the unit until it dies: the towers killed it, for its gold.
    /// </summary>
    static void Raid(string kind, Action<EnemyUnit> check)
    {
        Battle.Load(0, 0);
        MapManager.mm.Gold(5000);
        MapManager.mm.Wood(5000);
        MapManager.mm.Stone(5000);
        foreach (var (button, x, y) in new[] { (1, -50f, -132f), (1, 50f, -132f), (1, 140f, -190f), (1, 200f, -140f), (1, 280f, -100f),
            (0, 64f, 228f), (2, 300f, -236f), (2, -100f, -240f) })
        {
            int count = MapManager.mm.towersInMap.Count;
            Battle.PlaceTower(button, x, y);
            for (int i = 0; i < 60 && MapManager.mm.towersInMap.Count == count; i++)
                Player.Frames(60);
        }
        var em = EnemiesManager._enemiesManager;
        var ui = GUIManager.GUIMain.lowerRightUI;
        ui.fightButton.onClick.Invoke();
        EnemyUnit unit = null;
        for (int i = 0; i < 600 && unit == null; i++)
        {
            Player.Frames(60);
            if (em.newWaveUp && em.currWave < 4)
                ui.nextButton.onClick.Invoke();
            unit = em.enemiesInMap.Values.FirstOrDefault(e => e != null && e.unitName == kind);
        }
        Assert.Equal(4, unit.wave);
        int gold = 0;
        for (int i = 0; i < 120 && unit != null && !unit.isDead; i++)
        {
            check(unit);
            gold = MapManager.mm.gold;
            Player.Frames(60);
        }
        Assert.True(unit.currentHealth <= 0);
        Assert.True(MapManager.mm.gold >= gold + unit.unitGoldValue);
        Game.NoErrors();
    }

    /// <summary>The sapper digs the tunnel's entrance (its prop left there), walks under the ground out of the towers' sight, comes out at its exit, which opens the path, and is shot.</summary>
    [Fact]
    public void TheSapperDigsATunnelAndLeavesIt()
    {
        bool under = false, left = false;
        Raid("Sapper", sapper =>
        {
            under |= sapper.sapperScript.inTunnel && !sapper.canShoot;
            left |= under && !sapper.sapperScript.inTunnel && sapper.canShoot;
        });
        Assert.True(under && left);
        Assert.Contains(2, ((TunnelPathClass)EnemiesManager._enemiesManager.paths[2]).entrancesOpenedUp);
        Assert.True(EnemiesManager._enemiesManager.IsPathOpen(2));
        Assert.NotNull(GameObject.Find("tunnel02(Clone)") ?? GameObject.Find("tunnel00(Clone)"));
    }

    /// <summary>The zeppelin, flying the air path, drops its bombs as it goes; shot down, it crashes and blows up where it fell.</summary>
    [Fact]
    public void TheZeppelinDropsBombs()
    {
        int bombs = 0;
        Zeppelin ship = null;
        Raid("Zeppelin", zeppelin =>
        {
            ship = zeppelin.zeppelinScript;
            bombs += ship.bomb0.isActive || ship.bomb1.isActive ? 1 : 0;
        });
        Assert.True(bombs > 0);
        // The wreck's blast: a bomb of its own, beside the two it drops.
        ZeppelinBomb blast = null;
        for (int i = 0; i < 180 && blast == null; i++)
        {
            Player.Frames(1);
            blast = GameObject.FindGameObjectsWithTag("Untagged").Select(go => go.GetComponent<ZeppelinBomb>())
                .FirstOrDefault(bomb => bomb != null && bomb != ship.bomb0 && bomb != ship.bomb1);
        }
        Vector3 wreck = blast.transform.position;
        Player.Frames(20);
        Assert.Equal(wreck, blast.transform.position);
    }

    /// <summary>The diver comes by the amphibians' path: under the water between its entry and exit points, out of the archers' sight; the towers shoot it.</summary>
    [Fact]
    public void TheDiverSwimsUnderTheWater()
    {
        bool swam = false;
        Raid("Diver", diver =>
        {
            Assert.Equal(5, diver.pathType);
            swam |= diver.isUnderWater && diver.unitCollider.CompareTag("UnderwaterEnemy");
        });
        Assert.True(swam);
    }

    /// <summary>The skirmisher infiltrates on its cooldown, unseen by the towers, until the scouts' tower detects it: then it shows and is shot.</summary>
    [Fact]
    public void TheSkirmisherInfiltratesUntilDetected()
    {
        bool hidden = false, detected = false;
        Raid("Skirmisher", skirmisher =>
        {
            hidden |= skirmisher.infiltrating && !skirmisher.unitDetected && skirmisher.unitSpriteRenderer.color.a < 1;
            detected |= hidden && skirmisher.infiltrating && skirmisher.unitDetected && skirmisher.unitSpriteRenderer.color.Equals(Color.white);
        });
        Assert.True(hidden && detected);
    }
}
