/*
 * Writes a snapshot of game state into the feedback report when the form is submitted, and raises
 * or lowers a per-scene flag while the form is open. `FormSubmitted` reads
 * `ScenesManager._sm.currentScene` and picks one of three sections: battle, main map or research.
 * It creates that section in `Form.CurrentReport` if needed, then appends "Label: value" lines
 * taken from the scene's singleton managers. `ReportSection` holds a title, a sort order and a
 * `StringBuilder` body, and renders as a Markdown H3 heading followed by the body.
 */
using System.Text;
using UnityEngine;

namespace EasyFeedback
{
  /// <summary>
  /// A form field that contributes no input of its own; its work is done in the open, close and
  /// submit callbacks.
  /// </summary>
  internal class PlayerInfoCollector : FormField
  { // This formfield is used to add information about the player in the report
    /// <summary>
    /// Closing and opening route to the same helper, so the scene flag is cleared on close exactly
    /// as it was set on open.
    /// </summary>
    public override void FormClosed() { SetFormOpen(false); }
    public override void FormOpened() { SetFormOpen(true); }
    // The scene's flag keeps the game's keys and mouse away while the form is open.
    void SetFormOpen(bool open)
    {
      // Only the battle scene and the main map scene have such a flag; in any other scene,
      // including "05_Research", the call changes nothing.
      if (ScenesManager._sm.currentScene == "04_BattleMap") {
        MapManager.mm.feedbackFormOpen = open;
      } else if (ScenesManager._sm.currentScene == "03_MainMap") {
        TacticalMapManager.tmm.feedbackFormOpen = open;
      }
    }
    /// <summary>
    /// The branch is chosen by exact scene name; a scene other than the three listed adds no
    /// section and no lines.
    /// </summary>
    public override void FormSubmitted()
    {
      if (ScenesManager._sm.currentScene == "04_BattleMap") {
        // The section is created only when missing, so a report that already has "Battle Info"
        // gets these lines appended after its existing text.
        if(!Form.CurrentReport.HasSection("Battle Info")) {
          // The field's own `SortOrder` is passed on, so the section is placed where this field is
          // ordered.
          Form.CurrentReport.AddSection("Battle Info", SortOrder);
        }
        // Prints True when a `DemoManager.demo` instance exists, and False otherwise.
        Form.CurrentReport["Battle Info"].AppendLine("Demo: " + (DemoManager.demo != null).ToString());
        // When an arcade manager exists, the map comes from its `mapInfo`. Otherwise `mapToLoad`
        // is shown as the number and is also used as the index into `Provinces()` to fetch the
        // name.
        if(ArcadeManager._manager != null ) {
          Form.CurrentReport["Battle Info"].AppendLine("Map number: " + ArcadeManager._manager.mapInfo.mapID);
          Form.CurrentReport["Battle Info"].AppendLine("Map name: " + ArcadeManager._manager.mapInfo.mapName);
        } else {
          Form.CurrentReport["Battle Info"].AppendLine("Map number: " + LevelManager._manager.mapToLoad);
          Form.CurrentReport["Battle Info"].AppendLine("Map name: " + GameDataManager._gm.Provinces()[LevelManager._manager.mapToLoad].provinceName);
        }
        // `currWave` is shown plus one, so a `currWave` of 0 prints "Current wave: 1". The raw
        // value still indexes `emptiedWaves` below.
        Form.CurrentReport["Battle Info"].AppendLine("Current wave: " + (EnemiesManager._enemiesManager.currWave +1));
        // Shows `numberEnemiesInMap` against the number of entries in `enemiesInMap`. For example,
        // 3 counted and 5 entries gives "Enemies in map: 3/5".
        Form.CurrentReport["Battle Info"].AppendLine("Enemies in map: " + EnemiesManager._enemiesManager.numberEnemiesInMap + "/" + EnemiesManager._enemiesManager.enemiesInMap.Count);
        Form.CurrentReport["Battle Info"].AppendLine("Emptied (Current): " + EnemiesManager._enemiesManager.emptiedWaves[EnemiesManager._enemiesManager.currWave].ToString() );
        // This guard keeps the index `currWave - 1` from going negative; on the first wave only
        // the current entry is printed.
        if(EnemiesManager._enemiesManager.currWave > 0) {
          Form.CurrentReport["Battle Info"].AppendLine("Emptied (Previous): " + EnemiesManager._enemiesManager.emptiedWaves[EnemiesManager._enemiesManager.currWave - 1].ToString() );
        }
        // One line is written per non-null unit. The instance ID tells apart units that share a
        // name.
        if (EnemiesManager._enemiesManager.numberEnemiesInMap > 0) {
          foreach (EnemyUnit enemyUnit in EnemiesManager._enemiesManager.enemiesInMap.Values) {
            if (enemyUnit != null) {
              // A unit named "Sapper" with a sapper script also reports its sapper state and dead
              // flag. Every other unit, or a Sapper without the script, gets only its unit state.
              if (enemyUnit.unitName == "Sapper" && enemyUnit.sapperScript != null) {
                Form.CurrentReport["Battle Info"].AppendLine(enemyUnit.unitName + "/" + enemyUnit.gameObject.GetInstanceID() + "(" + enemyUnit.unitState + ") - SapperState: " + enemyUnit.sapperScript.sapperState + ", Dead: " + enemyUnit.isDead);
              } else {
                Form.CurrentReport["Battle Info"].AppendLine(enemyUnit.unitName + "/" + enemyUnit.gameObject.GetInstanceID() + " - State: " + enemyUnit.unitState);
              }
            }
          }
        }
        // Current castle health over maximum, e.g. "Health: 40/100".
        Form.CurrentReport["Battle Info"].AppendLine("Health: " + MapManager.mm.currentCastleHealth + "/" + MapManager.mm.castleHealth);
        Form.CurrentReport["Battle Info"].AppendLine("Difficulty: " + Difficulty.diff.chosenDifficulty);
        // The timer is rounded up, so 4.2 seconds left prints 5 and 0.0 prints 0.
        Form.CurrentReport["Battle Info"].AppendLine("Time to next wave: " + Mathf.CeilToInt(EnemiesManager._enemiesManager.waveTimer));
        // An arcade manager takes precedence. A campaign manager prints whether the campaign is
        // active. When neither exists, the mode is still labelled "Arcade Mode".
        if (ArcadeManager._manager != null) {
          Form.CurrentReport["Battle Info"].AppendLine("Arcade Mode");
        } else if(CampaignManager.campaign != null) {
          Form.CurrentReport["Battle Info"].AppendLine("Campaign Mode: " + CampaignManager.campaign.IsCampaignActive());
        } else {
          Form.CurrentReport["Battle Info"].AppendLine("Arcade Mode");
        }
      } else if (ScenesManager._sm.currentScene == "03_MainMap") {
                // Same create-once pattern as the battle section, under "Main Map Info".
                if(!Form.CurrentReport.HasSection("Main Map Info")) {
          Form.CurrentReport.AddSection("Main Map Info", SortOrder);
        }
        Form.CurrentReport["Main Map Info"].AppendLine("Demo: " + (DemoManager.demo != null).ToString());
        Form.CurrentReport["Main Map Info"].AppendLine("Difficulty: " + Difficulty.diff.chosenDifficulty);
        Form.CurrentReport["Main Map Info"].AppendLine("Campaign active: " + CampaignManager.campaign.IsCampaignActive());
        Form.CurrentReport["Main Map Info"].AppendLine("Current turn: " + GameDataManager._gm.GetCurrentTurn());
        Form.CurrentReport["Main Map Info"].AppendLine("Provinces Owned: " + GameDataManager._gm.PlayerProvinces().Count);
        // Chapter details are added only for an active campaign. An unlocked chapter outside 2 to
        // 5 matches no case and adds nothing beyond the general lines above.
        if(CampaignManager.campaign.IsCampaignActive()) {
          switch (CampaignManager.campaign.UnlockedChapter()) {
            // Each chapter lists its fixed set of province numbers. Indented lines start with ". "
            // followed by spaces, so they read as children of the chapter heading line.
            case 2:
            Form.CurrentReport["Main Map Info"].AppendLine("Chapter 2");
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 5 owned: " + ProvinceAccess.pa.GetOwner(5));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 7 owned: " + ProvinceAccess.pa.GetOwner(7));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 9 owned: " + ProvinceAccess.pa.GetOwner(9));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 16 owned: " + ProvinceAccess.pa.GetOwner(16));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 17 owned: " + ProvinceAccess.pa.GetOwner(17));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Quarries: " + CampaignManager.campaign.Quarries());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Mines: " + CampaignManager.campaign.Mines());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Spoke about Griselda: " + CampaignManager.campaign.DialogAboutGriselda());
            // Province 16 is queried by number for both authority and happiness.
            Form.CurrentReport["Main Map Info"].AppendLine(".     Authority in Volmja : " + ProvinceAccess.pa.GetAuthorityNoGuards(16));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Happiness in Volmja : " + ProvinceAccess.pa.GetHappiness(16));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Spoke with General: " + CampaignManager.campaign.DialogWithGeneral());
            break;

            case 3:
            Form.CurrentReport["Main Map Info"].AppendLine("Chapter 3");
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 10 owned: " + ProvinceAccess.pa.GetOwner(10));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 11 owned: " + ProvinceAccess.pa.GetOwner(11));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 12 owned: " + ProvinceAccess.pa.GetOwner(12));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 13 owned: " + ProvinceAccess.pa.GetOwner(13));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 14 owned: " + ProvinceAccess.pa.GetOwner(14));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Farm levels: " + CampaignManager.campaign.FarmLevels());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Pasture levels: " + CampaignManager.campaign.PastureLevels());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Command Post level: " + CampaignManager.campaign.MaxCommandPostLevel());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Decision taken: " + CampaignManager.campaign.DecitionWithRebelTaken());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Rule through authority: " + CampaignManager.campaign.RuleThroughAuthority());
            // Authority and happiness here are averages over the player's provinces, not values
            // for a single province.
            Form.CurrentReport["Main Map Info"].AppendLine(".     Authority: " + ProvinceAccess.pa.GetAveragePlayerAuthority());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Happiness: " + ProvinceAccess.pa.GetAveragePlayerHappiness());
            break;

            case 4:
            Form.CurrentReport["Main Map Info"].AppendLine("Chapter 4");
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 8 owned: " + ProvinceAccess.pa.GetOwner(8));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 15 owned: " + ProvinceAccess.pa.GetOwner(15));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 22 owned: " + ProvinceAccess.pa.GetOwner(22));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 23 owned: " + ProvinceAccess.pa.GetOwner(23));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 24 owned: " + ProvinceAccess.pa.GetOwner(24));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Fortification Block 4: " + CampaignManager.campaign.FortificationLevelsInBlockFour());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Rule through authority: " + CampaignManager.campaign.RuleThroughAuthority());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Authority: " + ProvinceAccess.pa.GetAveragePlayerAuthority());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Happiness: " + ProvinceAccess.pa.GetAveragePlayerHappiness());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Rebellion: " + ProvinceAccess.pa.GetAverageRebelliousActivity());
            break;

            case 5:
            Form.CurrentReport["Main Map Info"].AppendLine("Chapter 5");
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 19 owned: " + ProvinceAccess.pa.GetOwner(19));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 18 owned: " + ProvinceAccess.pa.GetOwner(18));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 21 owned: " + ProvinceAccess.pa.GetOwner(21));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Province 20 owned: " + ProvinceAccess.pa.GetOwner(20));
            Form.CurrentReport["Main Map Info"].AppendLine(".     Defense Block 5: " + CampaignManager.campaign.GetAverageDefenseBlockFive());
            Form.CurrentReport["Main Map Info"].AppendLine(".     Tanks met: " + CampaignManager.campaign.TankMet());
            // Unlike the `GetOwner` calls, this reads index 21 of `Provinces()` directly.
            Form.CurrentReport["Main Map Info"].AppendLine(".     Infrastructures Rumpiltz: " + GameDataManager._gm.Provinces()[21].infrastructuresLvl);
            Form.CurrentReport["Main Map Info"].AppendLine(".     Stiplitz unlocked: " + CampaignManager.campaign.IsStiplitzUnlocked());
            break;
          }
        }
      } else if(ScenesManager._sm.currentScene == "05_Research") {
        // Same create-once pattern, under "Research Info".
        if(!Form.CurrentReport.HasSection("Research Info")) {
          Form.CurrentReport.AddSection("Research Info", SortOrder);
        }
        Form.CurrentReport["Research Info"].AppendLine("Demo: " + (DemoManager.demo != null).ToString());
        Form.CurrentReport["Research Info"].AppendLine("Difficulty: " + Difficulty.diff.chosenDifficulty);
        Form.CurrentReport["Research Info"].AppendLine("Current research: " + TechnologyManager.techCtrl.CurrentResearch());
        Form.CurrentReport["Research Info"].AppendLine("Current research progress: " + TechnologyManager.techCtrl.CurrentResearchProgress());
        Form.CurrentReport["Research Info"].AppendLine("Research Points per turn: " + TechnologyManager.techCtrl.ResearchProduction());
        Form.CurrentReport["Research Info"].AppendLine("Research Points storage: " + TechnologyManager.techCtrl.ResearchPointsStorage());
        // The number of entries in the research data's `unlockedTechnologies` collection.
        Form.CurrentReport["Research Info"].AppendLine("Total unlocked technologies: " + TechnologyManager.techCtrl._res.unlockedTechnologies.Count);
        // Tiers are reported for categories 0, 1 and 2, one line each.
        Form.CurrentReport["Research Info"].AppendLine("Unlocked tier (cat 0): " + TechnologyManager.techCtrl.UnlockedTier(0));
        Form.CurrentReport["Research Info"].AppendLine("Unlocked tier (cat 1): " + TechnologyManager.techCtrl.UnlockedTier(1));
        Form.CurrentReport["Research Info"].AppendLine("Unlocked tier (cat 2): " + TechnologyManager.techCtrl.UnlockedTier(2));
      }
    }
  }
  /// <summary>
  /// A ReportSection represents a portion of the total report -- a "section" that has a title and text.  A ReportSection can be
  /// added to a Report by using Report.AddSection
  /// </summary>
  public class ReportSection
  {
    private string title;
    /// <summary>
    /// The body text. `SetText` replaces this builder, while `Append` and `AppendLine` add to it.
    /// </summary>
    private StringBuilder sectionText;

    /// <summary>
    /// Carried with the section so the report can order its sections; it defaults to 0.
    /// </summary>
    public int SortOrder;

    public string Title
    {
      get
      {
        return title;
      }
    }

    public ReportSection(string title, int sortOrder = 0)
    {
      this.title = title;
      this.SortOrder = sortOrder;

      sectionText = new StringBuilder();
    }

    /// <summary>
    /// Seeds the body with `text`. `SortOrder` is not set here, so it keeps the field default of 0.
    /// </summary>
    public ReportSection(string title, string text)
    {
      this.title = title;
      sectionText = new StringBuilder(text);
    }

    public void Append(string text)
    {
      sectionText.Append(text);
    }

    public void AppendLine(string line)
    {
      sectionText.AppendLine(line);
    }

    /// <summary>
    /// Discards everything appended so far and starts again from `text`.
    /// </summary>
    public void SetText(string text)
    {
      sectionText = new StringBuilder(text);
    }

    /// <summary>
    /// Renders as the H3 heading of the title, then the body. When the body was built with
    /// `AppendLine` it already ends in a newline, so the extra newline leaves a blank line after
    /// the section.
    /// </summary>
    public override string ToString()
    {
      StringBuilder outText = new StringBuilder();
      outText.AppendLine(Markdown.H3(title));
      outText.AppendLine(sectionText.ToString());
      return outText.ToString();
    }
    
  }
}
