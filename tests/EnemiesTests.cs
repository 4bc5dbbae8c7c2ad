using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The waves' special enemies on the first map, driven as the player gives the battle: its towers and soldiers, Fight and Next.</summary>
public class EnemiesTests
{
    /// <summary>A battle on the first map with the resources to build, the towers (the build menu's button) built at the world points.</summary>
    static void Towers(params (int button, float x, float y)[] points)
    {
        Battle.Load(0, 0);
        MapManager.mm.Gold(3000);
        MapManager.mm.Wood(3000);
        MapManager.mm.Stone(3000);
        MapManager.mm.Iron(3000);
        var menu = GUIManager.GUIMain.dynBuildMenu;
        foreach (var (button, x, y) in points)
            Battle.Place(new[] { menu.towers0, menu.towers1, menu.towers2, menu.buildings3 }[button], x, y);
        Player.Frames(60 * 150);
    }

    /// <summary>Runs the battle frame by frame (Next taken as it is offered) until the check holds, for at most the seconds.</summary>
    static void Until(System.Func<bool> done, int seconds)
    {
        var em = EnemiesManager._enemiesManager;
        for (int i = 0; i < seconds * 60 && !done() && !MapManager.mm.mapEnded; i++)
        {
            if (em.newWaveUp)
                GUIManager.GUIMain.lowerRightUI.nextButton.onClick.Invoke();
            Player.Frames(1);
        }
    }

    static EnemyUnit Enemy(string name) => EnemiesManager._enemiesManager.enemiesInMap.Values.FirstOrDefault(e => e != null && e.unitName == name && !e.isDead);

    /// <summary>
    /// The last wave's steam carriage turns at the road's bends (its turning clip ends each turn), shoots the tower by the road in
    /// front of it (its cannon's reload bar empties) and falls to the towers along the road: a kill, not a frozen unit removed.
    /// The towers by the road's first stretch fall to the waves' brutes before it comes; the guards tower facing the first bend,
    /// beyond the brutes' reach, stands in front of it.
    /// </summary>
    [Fact]
    public void TheSteamCarriageTurnsShootsATowerAndIsKilled()
    {
        Towers((1, -150, 90), (1, -250, 90), (1, -350, 90), (1, -150, 20), (1, -250, 20), (1, -350, 20), (2, 0, 0), (2, 100, 0), (2, 200, 0),
            (2, 200, -100), (2, 300, -100), (1, 0, 64));
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        Until(() => Enemy("Steam Carriage") != null, 300);
        var tank = Enemy("Steam Carriage");
        bool turned = false, shot = false;
        int experience = 0;
        for (int i = 0; i < 300 * 60 && tank != null && !tank.isDead; i++)
        {
            turned |= tank.tankScript.tankState == TankState.TURNING;
            shot |= tank.tankScript.reloadBar.localScale.x < 1;
            experience = MapManager.mm.experience;
            Player.Frames(1);
        }
        // Past both bends, killed, its experience won (a frozen unit is removed where it stands, with none).
        Assert.True(turned && shot);
        Assert.True(tank.isDead && tank.unitTransform.position.y < -30);
        Assert.True(MapManager.mm.experience >= experience + tank.unitExpValue);
        Game.NoErrors();
    }

    /// <summary>
    /// Two guards towers by the road's start: the first wave's marauder, whose probe meets a tower's range, stops and waits, then
    /// sprints on and steals gold as it hits the castle (its looter's 10 to 19); the second wave's gliders drop bombs on a tower
    /// (their attack clip's throw), and the fourth's hussars shoot one with their pistol as they ride past (their trot's shot):
    /// the scouts tower facing the first bend, beyond the brutes' reach, which outlasts the guards and shoots no marauder.
    /// </summary>
    [Fact]
    public void TheMarauderStopsSprintsAndStealsGoldTheGliderBombsATowerAndTheHussarShootsOne()
    {
        Towers((1, -150, 90), (1, -250, 90), (0, 0, 64));
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        EnemyUnit marauder = null;
        bool waited = false, sprinted = false, bombed = false, shot = false;
        int stolen = 0, gold = 0;
        var em = EnemiesManager._enemiesManager;
        for (int i = 0; i < 600 * 60 && !(bombed && shot && stolen > 0) && !MapManager.mm.mapEnded; i++)
        {
            if (em.newWaveUp && em.currWave > 0)
                GUIManager.GUIMain.lowerRightUI.nextButton.onClick.Invoke();
            if (marauder == null && stolen == 0)
                marauder = Enemy("Marauder");
            var m = marauder?.marauderScript;
            waited |= m != null && m.waiting && marauder.unitState == 5;
            sprinted |= waited && m != null && m.sprinting && marauder.unitSpeedModifier > 0;
            bombed |= em.enemiesInMap.Values.Any(e => e != null && e.unitName == "Glider" && e.gliderScript.hasThrown);
            shot |= em.enemiesInMap.Values.Any(e => e != null && e.unitName == "Hussar" && e.unitAnimator.GetBool("trotShooting") && e.isShooting);
            gold = MapManager.mm.gold;
            bool near = marauder != null && !marauder.isDead && marauder.unitTransform.position.x > 300;
            Player.Frames(1);
            if (near && marauder == null)
                stolen = gold - MapManager.mm.gold;
        }
        Assert.True(waited && sprinted);
        Assert.InRange(stolen, 10, 19);
        Assert.True(bombed && shot);
        Game.NoErrors();
    }

    /// <summary>
    /// A barracks' three spearmen placed on the road after the first wave: the second wave's rabid hounds bite them, and a bite gives
    /// rabies, which hurts the bitten soldier again a second after the bite (its damage every damageRate, for its duration).
    /// </summary>
    [Fact]
    public void TheHoundsBiteGivesRabiesWhichHurtsASoldierOverTime()
    {
        Towers((3, -150, -20), (1, 0, 0), (1, 100, 0));
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        var em = EnemiesManager._enemiesManager;
        Until(() => em.newWaveUp, 300);
        Player.Run(new[] { "point -150 -20", "click", "wait 1", "click Soldier0/respawnNowButton", "point -104 44", "wait 10", "press 0",
            "point -150 -20", "click", "click Soldier1/respawnNowButton", "point -104 20", "wait 10", "press 0",
            "point -150 -20", "click", "click Soldier2/respawnNowButton", "point -104 -4", "wait 10", "press 0" });
        var soldiers = MainBuildingManager._mbm.resourceBuildings.Single(b => b.buildingName == "Barracks").barracks.soldiers.Values;
        GUIManager.GUIMain.lowerRightUI.nextButton.onClick.Invoke();
        int ticks = 0;
        for (int i = 0; i < 120 * 60 && ticks == 0; i++)
        {
            var rabies = soldiers.Where(s => s != null && !s.isDead).SelectMany(s => s.GetComponentsInChildren<EffectOnSoldiers>()).Where(e => e.causingDamage)
                .Select(e => (effect: e, health: e.affectedSoldier.currentHealth, timer: e.damageTimer)).ToList();
            Player.Frames(1);
            ticks += rabies.Count(r => r.effect != null && r.effect.damageTimer > r.timer && r.effect.durationTimer < 4.5f
                && r.effect.affectedSoldier.currentHealth < r.health);
        }
        Assert.Equal(1, ticks);
        Game.NoErrors();
    }
}
