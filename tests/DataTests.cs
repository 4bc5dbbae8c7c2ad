/*
 * Boots once and walks through the menu, the arcade, a new campaign and a battle, checking after
 * each step that the shipped data was read. This covers translations in every offered language,
 * leaderboard names matching the arcade's maps, the campaign's provinces, settlements, events,
 * chapters and techs, dialogue texts resolved through the language source, and the battle's
 * towers, abilities, enemies and costs.
 */
using System;
using System.Linq;
using I2.Loc;
using UnityEngine;
using Xunit;

/// <summary>The data that ships with the game: each file read by its own reader fills the records that the jobs index.</summary>
public class DataTests
{
    [Fact]
    public void EachShippedFileFillsTheRecordsItsReaderIndexes()
    {
        Game.Boot();
        // The language source: a column for each language the settings offer, with the terms the screens build.
        foreach (string code in GameSettings.settings.availableLanguages.Values)
        {
            LocalizationManager.CurrentLanguageCode = code;
            Assert.Equal(code, LocalizationManager.CurrentLanguageCode);
            // The terms are ones the screens build descriptions from; each must come back
            // different from its own key in every language.
            foreach (string term in new[] { "Guards Tower_DESC", "Infantry_DESC", "Gold production_Desc", "Village_DESC", "Good Harvest_EFF" })
                Assert.NotEqual(term, LocalizationManager.GetTranslation(term));
            // The equality checks both directions: only the zh-CN code may select the language
            // named Chinese (Simplified).
            Assert.Equal(code == "zh-CN", LocalizationManager.CurrentLanguage == "Chinese (Simplified)");
        }
        // English is set again so that the dialogue texts checked later are read in it.
        LocalizationManager.CurrentLanguageCode = "en";

        // The arcade's maps carry the leaderboards' names; its tree holds every tower ability in levels.
        Player.Run(new[] { "click arcadeModeButton", "scene 02_ArcadeMenu", "wait 30" });
        var names = GameObject.Find("LeaderboardsCanvas").GetComponent<LeaderboardsUIs>().provinceNames;
        // Each region's maps are flattened, and each map's name must equal the leaderboards'
        // province name at its mapID.
        Assert.All(AssetsBundleManager._abm.infoMapping.SelectMany(region => region), map => Assert.Equal(names[map.mapID], map.mapName));
        // The sorted names of the levelled arcade techs are kept to compare with the battle's
        // tower abilities further down.
        var levelled = ArcadeTechManager._atm.allTechs.Values.Where(tech => tech.hasLevels).Select(tech => tech.techClass).OrderBy(n => n).ToList();
        Player.Click(ArcadeUIManager._manager.closeArcadeButton.gameObject);

        Player.Run(new[] { "scene 01_MainMenu", "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 2" });
        Game.NoErrors();
        var map = TacticalMapManager.tmm;
        // The first 26 leaderboard names must equal the campaign's province names for indices 0 to
        // 25.
        Assert.Equal(names.Take(26), Enumerable.Range(0, 26).Select(ProvinceAccess.pa.GetName));
        // Range(-1, 7) yields the seven keys -1 through 5, the exact set the settlement stats must
        // hold.
        Assert.Equal(Enumerable.Range(-1, 7), map.settlementsStats.Keys.OrderBy(k => k));
        Assert.Equal(Enumerable.Range(0, 26), map.battleCosts.Keys.OrderBy(k => k));
        Assert.Equal(4, map.rebelliousEvents.Count);
        Assert.All(map.rebelliousEvents, level => Assert.NotEmpty(level));
        Assert.NotEmpty(map.positiveRandomEvents);
        Assert.NotEmpty(map.negativeRandomEvents);
        Assert.Equal(10, map.statsDescriptions.Count);
        Assert.Equal(7, BattleModifiersManager._bmm.battleModifiers.Count);
        Assert.NotEmpty(map.am.assets);
        Assert.NotEmpty(map.cM.texts);
        Assert.NotEmpty(map.audioManager.trackInfoList);
        Assert.Equal(5, TacticalGUIManager.tgm.skillsDescriptions.Count);
        Assert.True(OfficersManager._ofMan.feats.Count >= 2);
        Assert.NotEmpty(OfficersManager._ofMan.officersMaleNames);
        Assert.Equal(5, CampaignManager.campaign.chapters.Count);
        Assert.Contains("0101", TechnologyManager.techCtrl.allTechs.Keys);
        // A dialogue's lines and choices are read from the language source.
        foreach (string dialogue in new[] { "Major/5_3", "Archbishop/4_7" })
        {
            var entries = MissionManager.mm.LoadDialogue(dialogue).entries.Select(entry => entry.Value);
            var texts = entries.Select(entry => entry.fixedEntry).Concat(entries.SelectMany(entry => entry.possibleChoices.Select(choice => choice.Key)));
            // No line or choice may still contain the dialogue's part after the slash followed by
            // an underscore; for Major/5_3 that is the text 5_3_.
            Assert.All(texts, text => Assert.DoesNotContain(dialogue.Split('/')[1] + "_", text));
        }

        // A battle is loaded so that the battle scene's managers checked below have read their
        // files.
        Battle.Load(26, 1);
        Game.NoErrors();
        // The shipped tower table may hold more than these four entries, but not fewer.
        Assert.Superset(new[] { "Scouts", "Guards", "Catapult", "Shrine" }.ToHashSet(), MainBuildingManager._mbm.towerStatistics.Keys.ToHashSet());
        Assert.Equal(Enum.GetValues(typeof(TowerAbilityIDs)).Length, TowerAbilitiesManager._manager.abilitiesStats.Count);
        // Every tower ability must be a levelled tech in the arcade tree, and the reverse,
        // compared as sorted name lists.
        Assert.Equal(TowerAbilitiesManager._manager.abilitiesStats.Select(ability => ability.abilityName).OrderBy(n => n), levelled);
        Assert.NotEmpty(GUIManager.GUIMain.towersDescriptions);
        Assert.NotEmpty(GUIManager.GUIMain.resourcesDescriptions);
        Assert.NotEmpty(GUIManager.GUIMain.abilityDetails);
        Assert.NotEmpty(EnemiesManager._enemiesManager.unitsStatistics);
        Assert.NotEmpty(EnemiesManager._enemiesManager.wavesTotalController.fixedWaves);
        Assert.Equal(6, CooldownAbilitiesManager._manager.cooldownAbilities.Count);
        Assert.Equal(3, GeneralMagicManager._gmm.templePowers.Count);
        Assert.Contains("Spearman", SoldierUnitsManager._sum.soldiersStats.Keys);
        Assert.Superset(new[] { "Archery", "Artillery", "Scout", "Magic" }.ToHashSet(), MapManager.mm.upgradesCosts.Keys.ToHashSet());
        Assert.Equal(5, MapManager.mm.resourcesBuildingsCosts.Count);
    }
}
