using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The castle and the towers' prefabs in battle (04_BattleMap): the castle's arrow towers, the ballista's bolts, a ruined tower's neighbours.</summary>
public class CastleTests
{
    /// <summary>
    /// The castle's arrow towers, researched in the arcade's tree (5 points from both Shifts and 0; two tier 1 buildings' upgrades
    /// open tier 2, where they are): in the battle on map 0, with no tower built, they kill the first wave's first enemy in their range and
    /// go on shooting the next ones.
    /// </summary>
    [Fact]
    public void TheResearchedArrowTowersOfTheCastleShootTheEnemiesInTheirRangeAfterTheirFirstKill()
    {
        Game.Boot();
        Player.Run(new[] { "click arcadeModeButton", "scene 02_ArcadeMenu", "wait 30", "click ArcadeUIManager/researchButton", "wait 1",
            "hold LeftShift", "hold RightShift", "key Alpha0", "release LeftShift", "release RightShift", "wait 1" });
        foreach (string id in new[] { "2001", "2011", "2222" })
            Player.Run(new[] { "click Tech_" + id + "/TechnologyButton", "click ArcadeTechDetailsPanel/researchButton" });
        Assert.True(ArcadeTechManager._atm.IsCastleAbilityUnlocked("Headquarters Arrow Towers"));
        Player.Run(new[] { "click leaveScreen", "wait 1", "click elementButton@1", "click fightButton", "click easyButton", "scene 04_BattleMap",
            "seconds 3", "key Space", "click MicroTutorial/closeButton", "click LowerRightUI/fightButton" });
        var towers = HQManager._manager.hq.shootingModules.GetComponent<HQShootingModule>();
        Assert.True(towers.gameObject.activeInHierarchy);
        // The dead send no exit from the towers' ranges: after the first kill the next enemies in range are shot all the same.
        var shot = new HashSet<EnemyUnit>();
        bool killed = false;
        for (int i = 0; i < 60 * 90 && shot.Count < 4; i++)
        {
            Player.Frames(1);
            var inRange = towers.enemiesInRangeTower1.Concat(towers.enemiesInRangeTower2).Where(enemy => enemy != null).ToList();
            killed |= inRange.Any(enemy => enemy.currentHealth <= 0);
            if (killed)
                shot.UnionWith(inRange.Where(enemy => enemy.currentHealth > 0 && enemy.currentHealth < enemy.unitHealth));
        }
        Assert.Equal(4, shot.Count);
        Game.NoErrors();
    }

    /// <summary>A Ballista beside the road (a catapult upgraded): its bolts fly through the first wave's enemies and damage those they pass.</summary>
    [Fact]
    public void TheBallistasBoltsDamageTheEnemiesTheyPass()
    {
        TowerTests.LoadBattle();
        var ballista = TowerTests.Build(2, -150, 100);
        TowerTests.Upgrade(ballista, GUIManager.GUIMain.towerUI.upgradeToTowerButton_1);
        Assert.Equal("Ballista", ballista.towerName);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        for (int i = 0; i < 90 && ballista.kills == 0; i++)
            Player.Frames(60);
        Assert.True(ballista.kills > 0);
        Game.NoErrors();
    }

    /// <summary>
    /// A scouts' tower beside the road's corner and a catapult 60 units behind it: the waves bring the scouts' tower to ruins, which
    /// lowers its neighbour's morale by 15%; once the enemies are gone, its repair with the repair tool gives it back.
    /// </summary>
    [Fact]
    public void ATowerFallenToRuinsLowersItsNeighboursMoraleAndItsRepairRestoresIt()
    {
        TowerTests.LoadBattle();
        var scouts = TowerTests.Build(0, -130, 20);
        var catapult = TowerTests.Build(2, -190, 20);
        var em = EnemiesManager._enemiesManager;
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        for (int i = 0; i < 600 && scouts.towerState != 3; i++)
            Player.Frames(30);
        Assert.Equal(3, scouts.towerState);
        Assert.Equal(-0.15f, catapult.modifiersExpanded["morale"]["Neighbor tower in Ruins"]);
        for (int i = 0; i < 120 && em.enemiesInMap.Count > 0; i++)
            Player.Frames(60);
        float morale = catapult.moralModifier;
        GUIManager.GUIMain.dynBuildMenu.repairButton.onClick.Invoke();
        Player.Run(new[] { "point -130 20", "click" });
        Assert.True(scouts.towerBeingRepaired);
        TowerTests.WaitRepair(scouts);
        Assert.Equal(1, scouts.towerState);
        Assert.False(catapult.modifiersExpanded["morale"].ContainsKey("Neighbor tower in Ruins"));
        Assert.Equal(morale + 0.15f, catapult.moralModifier, 3);
        Game.NoErrors();
    }
}
