using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The battle scene's edge pan, settings menu and modifiers panel, the builders' respawn and the tribute counter, played from the start.</summary>
public class SceneTests
{
    /// <summary>From the main menu's first frame through the arcade menu into the first map on easy, its tutorial closed.</summary>
    static readonly string[] arcadeBattle = { "click arcadeModeButton", "scene 02_ArcadeMenu", "wait 30", "click elementButton@1", "click fightButton",
        "click easyButton", "scene 04_BattleMap", "seconds 3", "key Space", "click MicroTutorial/closeButton" };

    /// <summary>A tower of the build menu's button placed at the point, its site let go with a click on the ground, then built.</summary>
    static void Build(string button, string point) =>
        Player.Run(new[] { "key B", "click " + button, "point " + point, "wait 10", "press 0", "point 0 -200", "click", "seconds 40" });

    /// <summary>
    /// With edge pan switched on in the main menu's settings, the mouse at the screen's right edge moves the camera right. The
    /// battle's settings menu toggles the bars: a tower built while the towers' bars are on shows its bar, one built after they are
    /// off hides it, and with the units' bars on the wave's enemies show theirs.
    /// </summary>
    [Fact]
    public void EdgePanMovesTheCameraAndTheSettingsMenuTogglesTheHealthBars()
    {
        Game.Boot();
        Player.Run(new[] { "click settingsButton", "click gameplaySettingsButton", "set mouseNearEdgeToggle on", "click closeSettingsButton", "mouse 960 540" });
        Player.Run(arcadeBattle);
        var camera = Camera.main.transform;
        Assert.Equal(Vector3.zero, camera.position);
        Player.Run(new[] { "mouse 1919 540", "seconds 1", "mouse 960 540" });
        Assert.True(camera.position.x > 0);
        Assert.Equal(0f, camera.position.y);
        Player.Run(new[] { "click SettingsMenuManager/settingsButton", "click SettingsMenuManager/b1" });
        Build("towers1", "-150 100");
        Player.Run(new[] { "click SettingsMenuManager/b1" });
        Build("towers0", "180 40");
        var towers = MapManager.mm.towersInMap;
        Assert.Equal(new[] { true, false }, towers.Select(t => t.healthBarScript.gameObject.activeSelf));
        // The camera shake's option switches the camera shake, and leaves the wave's speed reset as it is.
        var settings = GameSettings.settings;
        var (shake, reset) = (settings.GetCamshake(), settings.GetResetSpeed());
        Player.Run(new[] { "click SettingsMenuManager/b4" });
        Assert.Equal((!shake, reset), (settings.GetCamshake(), settings.GetResetSpeed()));
        Player.Run(new[] { "click SettingsMenuManager/b2", "click LowerRightUI/fightButton" });
        var enemies = EnemiesManager._enemiesManager.enemiesInMap.Values;
        for (int i = 0; i < 60 && enemies.Count == 0; i++)
            Player.Frames(60);
        Assert.NotEmpty(enemies);
        Assert.All(enemies, e => Assert.True(e.healthBarScript.gameObject.activeSelf));
        Game.NoErrors();
    }

    /// <summary>
    /// In a campaign battle, reached by an attack launched on the map and declared on the battle panel, the modifiers panel opens
    /// with the battle's description and its modifiers as the toggle button is clicked, tells what a row is on hover, and closes.
    /// </summary>
    [Fact]
    public void TheModifiersPanelOfACampaignBattleShowsItsModifiers()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 0", "scene 03_MainMap", "seconds 3", "press 0", "seconds 1", "click Map3D/4",
            "click ProvinceInteractionPanelUI/attack", "click Map3D/0", "click DeclareAttackPanel/attackButton" });
        for (int i = 0; i < 10 && GameDataManager._gm.GetReadyActions().Count == 0; i++)
            Player.Run(new[] { "click nextTurn", "seconds 2" });
        Player.Run(new[] { "click resolveButton", "seconds 1", "click declareAttack", "scene 04_BattleMap", "seconds 3" });
        var panel = (ModifiersPanel)Object.FindObjectOfType(typeof(ModifiersPanel));
        Assert.False(panel.moral.gameObject.activeInHierarchy);
        Player.Run(new[] { "click ModifiersButton", "wait 1" });
        var bmm = BattleModifiersManager._bmm;
        string Percent(float value) => value == 0 ? "-" : (value > 0 ? "+" : "") + value * 100 + "%";
        Assert.NotEqual("", bmm.description);
        Assert.Equal(new[] { bmm.description, Percent(bmm.moralModifier), Percent(bmm.healthModifier), Percent(bmm.enemiesSpeedModifier),
            Percent(bmm.timeBetweenWavesModifier) }, Game.Printed("show ModifiersPanel").Trim().Split('\n').Select(line => line.Split(": ")[1].Trim()));
        Assert.Contains("Allies morale", Game.Printed("click ModifiersPanel/Moral") + Game.Printed("show MainMapTooltip"));
        Player.Run(new[] { "click ModifiersButton", "wait 1" });
        Assert.False(panel.moral.gameObject.activeInHierarchy);
        Game.NoErrors();
    }

    /// <summary>
    /// A builder killed on his way to a site is hit once more after his death clip has put him away for his respawn, as an enemy's
    /// bullet in flight reaches him: back from his respawn he takes the next site and works, and the pool keeps its two builders,
    /// one icon each.
    /// </summary>
    [Fact]
    public void ABuilderHitAfterHisDeathIsBackToWorkAfterHisRespawn()
    {
        Battle.Load(0, 0);
        var pool = SoldierUnitsManager._sum.buildersPool;
        Battle.PlaceTower(1, -150, 100);
        Player.Frames(30);
        var builder = pool[0];
        builder.DealDamage(1000, 1);
        Player.Frames(64);
        Assert.False(builder.gameObject.activeSelf);
        builder.DealDamage(1, 1);
        Player.Frames(60 * 9);
        Assert.False(builder.respawing);
        Battle.PlaceTower(0, 100, 100);
        Player.Frames(60 * 3);
        Assert.True(builder.isActive);
        Assert.False(builder.respawing);
        Assert.Equal(2, pool.Count);
        Game.NoErrors();
    }

    /// <summary>
    /// The second wave's hounds outrun the rest to the castle: a site placed as one nears the gate, with the others 60 or more behind,
    /// sends a builder out into it, and the hound takes him as its melee target and bites him, which leaves its rabies on him.
    /// </summary>
    [Fact]
    public void AHoundMeetingABuilderBitesHimWithRabies()
    {
        Battle.Load(0, 0);
        GUIManager.GUIMain.lowerRightUI.fightButton.onClick.Invoke();
        var em = EnemiesManager._enemiesManager;
        bool HoundLeads()
        {
            var front = em.enemiesInMap.Values.OrderByDescending(e => e.unitTransform.position.x).FirstOrDefault();
            return front?.unitName == "Rabid Hound" && front.unitTransform.position.x > 320
                && em.enemiesInMap.Values.All(e => e.unitName == "Rabid Hound" || e.unitTransform.position.x < 260);
        }
        for (int i = 0; i < 60 * 180 && !HoundLeads(); i++)
            Player.Frames(1);
        Battle.PlaceTower(1, 250, 20);
        var builder = SoldierUnitsManager._sum.buildersPool[0];
        EnemyUnit hound = null;
        EffectOnBuilders rabies = null;
        for (int i = 0; i < 60 * 5 && rabies == null; i++)
        {
            Player.Frames(1);
            hound ??= em.enemiesInMap.Values.FirstOrDefault(e => e.attackingBuilder && e.targetBuilder == builder);
            rabies = builder.GetComponentInChildren<EffectOnBuilders>();
        }
        Assert.Equal("Rabid Hound", hound?.unitName);
        Assert.True(builder.currHealth < builder.health);
        Assert.True(rabies.causingDamage);
        Game.NoErrors();
    }

    /// <summary>With no tribute under way the tribute counter is hidden: its button is off the screen and the tribute panel stays closed.</summary>
    [Fact]
    public void TheHiddenTributeCounterRefusesItsButton()
    {
        Game.Boot();
        Player.Run(new[] { "click newCampaignButton", "call MainMenuManager.OpenNewGameOptions 0", "call MainMenuManager.NewCampaign",
            "call CampaignDifficultyPicker.StartGame 1", "scene 03_MainMap", "seconds 3", "press 0", "seconds 1" });
        Assert.False(TacticalGUIManager.tgm.tributeTimerUI.timerPanel.activeSelf);
        Player.Run(new[] { "click tributeButton", "wait 1" });
        Assert.False(TacticalGUIManager.tgm.tributeUI.tributePanel.activeSelf);
        Game.NoErrors();
    }
}
