using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The towers in battle (04_BattleMap): upgrades, repair, sale, abilities, artillery and the bombardier's balloon.</summary>
public class TowerTests
{
    /// <summary>An easy battle on the default map, with the resources to build and upgrade.</summary>
    internal static void LoadBattle()
    {
        Battle.Load(26, 0);
        MapManager.mm.Gold(5000);
        MapManager.mm.Wood(5000);
        MapManager.mm.Stone(5000);
        MapManager.mm.Iron(5000);
    }

    /// <summary>Opens the build menu (B), places the tower at the world point with the mouse, and waits for the builders to build it.</summary>
    internal static TowerManager Build(int button, float x, float y)
    {
        Battle.PlaceTower(button, x, y);
        int count = MapManager.mm.towersInMap.Count;
        for (int i = 0; i < 120 && MapManager.mm.towersInMap.Count == count; i++)
            Player.Frames(60);
        return MapManager.mm.towersInMap.Last();
    }

    /// <summary>Clicks on the tower: its panel opens.</summary>
    static TowerUI Select(TowerManager tower)
    {
        Input.mousePosition = Camera.main.WorldToScreenPoint(tower.towerCollider.position);
        Player.Click(tower.towerCollider.gameObject);
        Player.Frames(1);
        return GUIManager.GUIMain.towerUI;
    }

    [Fact]
    public void StatUpgradesStopAtTheirLimitAndAnUpgradeSiteMakesTheAdvancedTower()
    {
        LoadBattle();
        var tower = Build(1, -150, 100);
        var ui = Select(tower);
        Assert.Same(tower, ui.ownerTower);
        float damage = tower.GetDamage(), range = tower.GetRange();
        for (int i = 0; i < 5; i++)
        {
            ui.damageUpgradeButton.onClick.Invoke();
            ui.rangeUpgradeButton.onClick.Invoke();
            ui.firerateUpgradeButton.onClick.Invoke();
        }
        Assert.Equal(3, tower.damageUpgradeLevel);
        Assert.Equal(3, tower.rangeUpgradeLevel);
        Assert.Equal(3, tower.firerateUpgradeLevel);
        Assert.True(tower.GetDamage() > damage);
        Assert.True(tower.GetRange() > range);
        int gold = MapManager.mm.gold;
        ui.upgradeToTowerButton_2.onClick.Invoke();
        Assert.Equal(gold - MainBuildingManager._mbm.TowerCost("Crossbow")[0], MapManager.mm.gold);
        Assert.True(tower.towerBeingUpgraded);
        Assert.IsType<UpgradeRepairSiteManager>(tower.towerSite);
        for (int i = 0; i < 120 && tower.towerBeingUpgraded; i++)
            Player.Frames(60);
        Assert.Equal("Crossbow", tower.towerName);
        Assert.Equal(MainBuildingManager._mbm.towerStatistics["Crossbow"].towerHealth, tower.towerHealth);
        Game.NoErrors();
    }

    /// <summary>Waits while the tower's repair runs.</summary>
    internal static void WaitRepair(TowerManager tower)
    {
        for (int i = 0; i < 120 && tower.towerBeingRepaired; i++)
            Player.Frames(60);
    }

    [Fact]
    public void RepairsPayForTheHealthBackCancelStopsThemAndASaleRefundsHalf()
    {
        LoadBattle();
        var first = Build(1, -150, 100);
        var second = Build(1, -150, 136);
        // Where the two towers overlap, a click offers both; the second one is picked.
        Input.mousePosition = Camera.main.WorldToScreenPoint(new Vector3(first.towerCollider.position.x, (first.towerCollider.position.y + second.towerCollider.position.y) / 2, 0));
        Player.Click(first.towerCollider.gameObject);
        var stack = GUIManager.GUIMain.towerStackSelector;
        var ui = GUIManager.GUIMain.towerUI;
        Assert.True(GUIManager.GUIMain.towerStackSelectorOpen);
        Assert.Equal(2, stack.towers.Count);
        stack.T2.onClick.Invoke();
        Assert.Same(stack.towers[1], ui.ownerTower);
        ui.ClosePanel();
        // A damaged tower, repaired from its panel: the builder comes and each tick is paid for.
        first.TakeDamage(70, 0);
        Assert.Equal(2, first.towerState);
        Select(first);
        int gold = MapManager.mm.gold, damage = first.towerHealth - first.currentHealth;
        Assert.True(ui.repairTowerButton.gameObject.activeSelf);
        ui.repairTowerButton.onClick.Invoke();
        Assert.True(first.towerBeingRepaired);
        WaitRepair(first);
        Assert.Equal(first.towerHealth, first.currentHealth);
        Assert.Equal(1, first.towerState);
        Assert.True(MapManager.mm.gold < gold);
        Assert.Equal(damage, MapManager.mm.totalDamageRepaired);
        // Ruins, repaired with the repair tool: hovering shows the tower can be repaired, the click starts it; cancelling leaves them ruins.
        second.TakeDamage(1000, 0);
        Assert.Equal(3, second.towerState);
        ui.ClosePanel();
        GUIManager.GUIMain.dynBuildMenu.repairButton.onClick.Invoke();
        Player.Run(new[] { System.FormattableString.Invariant($"point {second.towerCollider.position.x} {second.towerCollider.position.y + 20}") });
        Player.Click(second.towerCollider.gameObject);
        Assert.True(second.towerBeingRepaired);
        Player.Run(new[] { "press 1" });
        Assert.False(MapManager.mm.hasRepairTool);
        Player.Click(((UpgradeRepairSiteManager)second.towerSite).GetComponentInChildren<UpgradeRepairSiteInteractionHandler>().gameObject);
        Player.Frames(1);
        Assert.Same(second, ui.ownerTower);
        ui.cancelWorkButton.onClick.Invoke();
        Assert.False(second.towerBeingRepaired);
        Assert.Equal(0, second.currentHealth);
        // A sale refunds half the tower's value.
        ui.ClosePanel();
        Select(first);
        gold = MapManager.mm.gold;
        int refund = first.goldValue / 2;
        ui.sellTowerButton.onClick.Invoke();
        ui.confirmSellButton.onClick.Invoke();
        Assert.Equal(gold + refund, MapManager.mm.gold);
        Assert.DoesNotContain(first, MapManager.mm.towersInMap);
        Game.NoErrors();
    }

    /// <summary>
    /// A guards tower beside the road is shot at by the wave's enemies as they pass in range; once they are gone, its panel's
    /// repair brings its health back, each tick paid for in gold.
    /// </summary>
    [Fact]
    public void ATowerDamagedByTheEnemiesIsRepairedFromItsPanelForGold()
    {
        Battle.Load(26, 0);
        var tower = Build(1, -150, 100);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        for (int i = 0; i < 120 && (MapManager.mm.totalDamageToTowers == 0 || EnemiesManager._enemiesManager.enemiesInMap.Count > 0); i++)
            Player.Frames(60);
        Assert.True(tower.currentHealth < tower.towerHealth);
        Assert.Equal(tower.towerHealth - tower.currentHealth, MapManager.mm.totalDamageToTowers);
        // The guards cost no stone nor iron: with none in stock they are still repaired.
        MapManager.mm.Stone(-MapManager.mm.stone);
        MapManager.mm.Iron(-MapManager.mm.iron);
        Select(tower);
        int gold = MapManager.mm.gold, damage = tower.towerHealth - tower.currentHealth;
        Player.Run(new[] { "click repairTowerButton" });
        Assert.True(tower.towerBeingRepaired);
        WaitRepair(tower);
        Assert.Equal(tower.towerHealth, tower.currentHealth);
        Assert.True(MapManager.mm.gold < gold);
        Assert.Equal(damage, MapManager.mm.totalDamageRepaired);
        Game.NoErrors();
    }

    /// <summary>A catapult's pooled shell, fired again, flies to its new point before it explodes.</summary>
    [Fact]
    public void ACatapultsReusedShellFliesToItsPointAgain()
    {
        LoadBattle();
        var catapult = Build(2, -60, 110);
        var point = new Vector3(-104, 56, 0);
        catapult.ShootPosition(point, false);
        Player.Frames(600);
        Assert.Null(Object.FindObjectOfType(typeof(UnitBomb)));
        catapult.ShootPosition(point, false);
        Player.Frames(5);
        Assert.Null(Object.FindObjectOfType(typeof(UnitBomb)));
        UnitBomb bomb = null;
        for (int i = 0; i < 120 && bomb == null; i++)
        {
            Player.Frames(1);
            bomb = (UnitBomb)Object.FindObjectOfType(typeof(UnitBomb));
        }
        Assert.NotNull(bomb);
        Assert.True(Vector3.Distance(point, new Vector3(bomb.transform.position.x, bomb.transform.position.y, 0)) < 20);
        Game.NoErrors();
    }

    [Fact]
    public void AbilitiesAreBoughtAtTheirResearchLevelAndReachTheEnemies()
    {
        LoadBattle();
        var guards = Build(1, -150, 100);
        var catapult = Build(2, -60, 110);
        var ui = Select(guards);
        // Not researched (the map's preset taken away): the slot stays locked.
        TechnologyManager.techCtrl._res.unlockedAbilities.Remove("Flaming Arrows");
        int gold = MapManager.mm.gold;
        ui.abilityButton_1.onClick.Invoke();
        Assert.Equal(gold, MapManager.mm.gold);
        Assert.Empty(guards.abilities);
        foreach (var ability in TowerAbilitiesManager._manager.abilitiesStats)
            TechnologyManager.techCtrl._res.unlockedAbilities[ability.abilityName] = 2;
        // Flaming and poison arrows and iron discipline on the guards, boiling oil on the catapult, each for its cost.
        ui.abilityButton_1.onClick.Invoke();
        ui.abilityButton_2.onClick.Invoke();
        ui.abilityButton_3.onClick.Invoke();
        Select(catapult);
        ui.abilityButton_1.onClick.Invoke();
        var costs = new[] { TowerAbilityIDs.FLAMING_ARROW, TowerAbilityIDs.POISON_ARROW, TowerAbilityIDs.IRON_DISCIPLINE, TowerAbilityIDs.BOILING_OIL }
            .Select(a => TowerAbilitiesManager._manager.abilitiesStats[(int)a].abilityCost);
        Assert.Equal(gold - costs.Sum(), MapManager.mm.gold);
        Assert.All(guards.abilities.Values.Concat(catapult.abilities.Values), a => Assert.Equal(2, a.level));
        Assert.Equal(3, guards.abilities.Count);
        Assert.True(guards.hasFlamingArrows && guards.hasPoisonArrows && guards.hasMoralProtection);
        Assert.True(catapult.HasAbility(TowerAbilityIDs.BOILING_OIL));
        // The enemies passing by burn, are poisoned and oiled.
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        bool burnt = false, poisoned = false, oiled = false;
        for (int i = 0; i < 60 * 60 && !(burnt && poisoned && oiled); i++)
        {
            Player.Frames(1);
            foreach (var enemy in EnemiesManager._enemiesManager.enemiesInMap.Values)
            {
                burnt |= enemy.isBurning;
                poisoned |= enemy.isPoisoned;
                oiled |= enemy.isOiled;
            }
        }
        Assert.True(burnt);
        Assert.True(poisoned);
        Assert.True(oiled);
        Game.NoErrors();
    }

    [Fact]
    public void TheScoutsNetAndCaltropTheEnemiesTheRepeatingCrossbowFiresVolleysAndCriticalHits()
    {
        LoadBattle();
        foreach (var ability in TowerAbilitiesManager._manager.abilitiesStats)
            TechnologyManager.techCtrl._res.unlockedAbilities[ability.abilityName] = 2;
        var crossbow = Build(1, -60, 110);
        var ui = GUIManager.GUIMain.towerUI;
        Upgrade(crossbow, ui.upgradeToTowerButton_2);
        Upgrade(crossbow, ui.upgradeToTowerButton_3);
        Assert.Equal("Repeating Crossbow", crossbow.towerName);
        var scouts = Build(0, -150, 100);
        // Caltrops and nets on the scouts, barrage fire and critical hit on the repeating crossbow, each for its cost.
        int gold = MapManager.mm.gold;
        Select(scouts);
        ui.abilityButton_1.onClick.Invoke();
        ui.abilityButton_2.onClick.Invoke();
        Select(crossbow);
        ui.abilityButton_1.onClick.Invoke();
        ui.abilityButton_4.onClick.Invoke();
        var bought = new[] { TowerAbilityIDs.CALTROPS, TowerAbilityIDs.NETS, TowerAbilityIDs.BARRAGE_FIRE, TowerAbilityIDs.CRITICAL_HIT };
        Assert.Equal(gold - bought.Sum(a => TowerAbilitiesManager._manager.abilitiesStats[(int)a].abilityCost), MapManager.mm.gold);
        Assert.True(scouts.HasAbility(TowerAbilityIDs.CALTROPS) && scouts.HasAbility(TowerAbilityIDs.NETS));
        Assert.True(crossbow.HasAbility(TowerAbilityIDs.BARRAGE_FIRE) && crossbow.hasCriticalHit);
        // The enemies passing by walk on caltrops and are netted; a volley picks its shots among them; a critical hit shows its skull.
        var barrage = crossbow.abilities[TowerAbilityIDs.BARRAGE_FIRE];
        var skull = crossbow.abilities[TowerAbilityIDs.CRITICAL_HIT].abilityEffect.GetComponent<CriticalSkull>();
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        bool caltrops = false, netted = false, critical = false;
        for (int i = 0; i < 60 * 60 && !(caltrops && netted && critical && barrage.barrageFireTargets?.Count > 0); i++)
        {
            Player.Frames(1);
            critical |= skull.isActive;
            foreach (var enemy in EnemiesManager._enemiesManager.enemiesInMap.Values)
            {
                caltrops |= enemy.caltropsEffects.Count > 0;
                netted |= enemy.isEntangled;
            }
        }
        Assert.True(caltrops);
        Assert.True(netted);
        Assert.True(critical);
        Assert.Equal(barrage.BarrageShots(), barrage.barrageFireTargets.Count);
        Game.NoErrors();
    }

    [Fact]
    public void TheCannonsSmokeAndTheBallistasHarpoonReachTheFlyingEnemiesOnTheirAirPath()
    {
        LoadBattle();
        foreach (var ability in TowerAbilitiesManager._manager.abilitiesStats)
            TechnologyManager.techCtrl._res.unlockedAbilities[ability.abilityName] = 2;
        var ui = GUIManager.GUIMain.towerUI;
        var ballista = Build(2, -150, 100);
        Upgrade(ballista, ui.upgradeToTowerButton_1);
        var cannon = Build(2, -60, 110);
        Upgrade(cannon, ui.upgradeToTowerButton_2);
        Assert.Equal("Ballista", ballista.towerName);
        Assert.Equal("Cannon", cannon.towerName);
        // Cloud of smoke on the cannon, harpoon on the ballista, each for its cost.
        int gold = MapManager.mm.gold;
        Select(cannon);
        ui.abilityButton_2.onClick.Invoke();
        Select(ballista);
        ui.abilityButton_1.onClick.Invoke();
        var bought = new[] { TowerAbilityIDs.CLOUD_OF_SMOKE, TowerAbilityIDs.HARPOON };
        Assert.Equal(gold - bought.Sum(a => TowerAbilitiesManager._manager.abilitiesStats[(int)a].abilityCost), MapManager.mm.gold);
        Assert.True(cannon.HasAbility(TowerAbilityIDs.CLOUD_OF_SMOKE) && ballista.HasAbility(TowerAbilityIDs.HARPOON));
        // The second wave's gliders fly in on the air path: the smoke chokes them and the harpoon hooks one; the walkers below are left alone.
        var harpoon = ballista.abilities[TowerAbilityIDs.HARPOON].harpoonScript;
        var em = EnemiesManager._enemiesManager;
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        bool smoked = false, groundSmoked = false;
        for (int i = 0; i < 60 * 300 && !(smoked && harpoon.target != null); i++)
        {
            Player.Frames(1);
            if (em.newWaveUp)
                GUIManager.GUIMain.lowerRightUI.nextButton.onClick.Invoke();
            foreach (var enemy in em.enemiesInMap.Values)
            {
                smoked |= enemy.isInSmoke && enemy.unitType == 'F';
                groundSmoked |= enemy.isInSmoke && enemy.unitType != 'F';
            }
        }
        Assert.True(smoked);
        Assert.False(groundSmoked);
        Assert.Equal("Glider", harpoon.target.unitName);
        Assert.Equal(6, em.paths[em.wavesTotalController.FirstPathValid('F')].type);
        Game.NoErrors();
    }

    [Fact]
    public void TheCatapultTurnsToTheBarragePointSetWithTheMouseAndFiresThere()
    {
        LoadBattle();
        var catapult = Build(2, -60, 110);
        var gun = catapult.artilleryManager;
        var ui = Select(catapult);
        Assert.True(ui.barrageFireButton.gameObject.activeSelf);
        ui.barrageFireButton.onClick.Invoke();
        Assert.True(MapManager.mm.isPlacingFixedFire);
        // A point out of the tower's range is refused; one on the road in range is taken.
        Battle.ClickAt(new Vector3(400, -200, 0));
        Assert.True(MapManager.mm.isPlacingFixedFire);
        var point = new Vector3(-104, 56, 0);
        Battle.ClickAt(point);
        Assert.False(MapManager.mm.isPlacingFixedFire);
        Assert.True(gun.fixedTargetMode);
        Assert.Equal(point.x, gun.fixedTarget.x, 0);
        Assert.Equal(gun.ReturnShootingDirection(point), gun.targetDirection);
        Player.Frames(60);
        Assert.Equal(gun.targetDirection, gun.facingDirection);
        // The enemies walking through the point are shot at there.
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        for (int i = 0; i < 60 && catapult.kills == 0; i++)
            Player.Frames(60);
        Assert.True(catapult.kills > 0);
        Assert.Equal(gun.targetDirection, gun.facingDirection);
        Game.NoErrors();
    }

    /// <summary>Upgrades the selected tower through the upgrade slot and waits for the new tower.</summary>
    internal static void Upgrade(TowerManager tower, UnityEngine.UI.Button slot)
    {
        Select(tower);
        slot.onClick.Invoke();
        for (int i = 0; i < 120 && tower.towerBeingUpgraded; i++)
            Player.Frames(60);
    }

    [Fact]
    public void TheBombardiersBalloonFliesToItsTargetBombsTheEnemiesAndRefillsAtItsTower()
    {
        LoadBattle();
        var tower = Build(2, -60, 110);
        var ui = GUIManager.GUIMain.towerUI;
        Upgrade(tower, ui.upgradeToTowerButton_2);
        Assert.Equal("Cannon", tower.towerName);
        Upgrade(tower, ui.upgradeToTowerButton_2);
        Assert.Equal("Bombardier", tower.towerName);
        Player.Frames(120);
        var balloon = tower.bombardierManager;
        Assert.Equal(0, balloon.balloonState);
        // Clicked, then sent with the mouse over the road inside the tower's area.
        ui.ClosePanel();
        Player.Click(balloon.selectionCollider.gameObject);
        Assert.True(MapManager.mm.hasBalloonSelected);
        var target = new Vector3(-104, 40, 0);
        Battle.ClickAt(target);
        for (int i = 0; i < 20 && Vector3.Distance(balloon.balloonTransform.position, target) > 1; i++)
            Player.Frames(60);
        Assert.True(Vector3.Distance(balloon.balloonTransform.position, target) <= 1);
        Assert.Equal(0, balloon.balloonState);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        // The first bomb, dropped for the two enemies or more in the bombing area, takes them in its blast, switched on as it bursts.
        int caught = 0;
        BombardierBomb first = null;
        for (int i = 0; i < 3600 && (tower.kills == 0 || caught < 2); i++)
        {
            Player.Frames(1);
            first ??= GameObject.Find("BalloonBomb(Clone)")?.GetComponent<BombardierBomb>();
            if (first != null && first.exploded)
                caught = System.Math.Max(caught, first.enemyTargets.Count);
        }
        Assert.True(tower.kills > 0);
        Assert.True(caught >= 2);
        Assert.True(balloon.remainingBombs < balloon.maxBombs);
        // Let go (right click) and sent back from its tower's panel: it lands, refills its bombs and flies back to where it was.
        Player.Run(new[] { "press 1" });
        Assert.False(MapManager.mm.hasBalloonSelected);
        Select(tower);
        ui.repairRefillBalloon.onClick.Invoke();
        Assert.Equal(9, balloon.balloonState);
        for (int i = 0; i < 60 && balloon.balloonState != 3; i++)
            Player.Frames(30);
        Assert.Equal(3, balloon.balloonState);
        for (int i = 0; i < 60 && balloon.balloonState == 3; i++)
            Player.Frames(30);
        Assert.Equal(balloon.maxBombs, balloon.remainingBombs);
        for (int i = 0; i < 60 && balloon.balloonState != 0; i++)
            Player.Frames(60);
        Assert.True(Vector3.Distance(balloon.balloonTransform.position, target) <= 1);
        Game.NoErrors();
    }
}
