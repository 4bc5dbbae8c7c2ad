using System;
using System.Linq;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The data that ships with the game: each file read by its own reader fills the records that the jobs index.</summary>
public class DataTests
{
    [Fact]
    public void TheCampaignsFilesFillTheRecordsItsReadersIndex()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 2" });
        Game.NoErrors();
        var map = TacticalMapManager.tmm;
        Assert.Equal(Enumerable.Range(-1, 7), map.settlementsStats.Keys.OrderBy(k => k));
        Assert.Equal(Enumerable.Range(0, 26), map.battleCosts.Keys.OrderBy(k => k));
        Assert.Equal(4, map.rebelliousEvents.Count);
        Assert.All(map.rebelliousEvents, level => Assert.NotEmpty(level));
        Assert.NotEmpty(map.positiveRandomEvents);
        Assert.NotEmpty(map.negativeRandomEvents);
        Assert.True(OfficersManager._ofMan.feats.Count >= 2);
        Assert.NotEmpty(OfficersManager._ofMan.officersMaleNames);
        Assert.Equal(5, CampaignManager.campaign.chapters.Count);
        Assert.Contains("0101", TechnologyManager.techCtrl.allTechs.Keys);
    }

    [Fact]
    public void TheBattlesFilesFillTheRecordsItsReadersIndex()
    {
        Battle.Load(26, 1);
        Game.NoErrors();
        Assert.Superset(new[] { "Scouts", "Guards", "Catapult", "Shrine" }.ToHashSet(), MainBuildingManager._mbm.towerStatistics.Keys.ToHashSet());
        Assert.Equal(Enum.GetValues(typeof(TowerAbilityIDs)).Length, TowerAbilitiesManager._manager.abilitiesStats.Count);
        Assert.NotEmpty(EnemiesManager._enemiesManager.unitsStatistics);
        Assert.NotEmpty(EnemiesManager._enemiesManager.wavesTotalController.fixedWaves);
        Assert.Equal(6, CooldownAbilitiesManager._manager.cooldownAbilities.Count);
        Assert.Equal(3, GeneralMagicManager._gmm.templePowers.Count);
        Assert.Contains("Spearman", SoldierUnitsManager._sum.soldiersStats.Keys);
        Assert.Superset(new[] { "Archery", "Artillery", "Scout", "Magic" }.ToHashSet(), MapManager.mm.upgradesCosts.Keys.ToHashSet());
        Assert.Equal(5, MapManager.mm.resourcesBuildingsCosts.Count);
    }
}
