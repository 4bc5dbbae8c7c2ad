/*
 * Builds the objective list for the current chapter from live campaign and province state each
 * time it opens. OpenPanel stops the objectives blinking, opens the dark backdrop and writes the
 * chapter's translated name and subtitle. It then hides every ObjectiveEntry and re-activates only
 * the rows that chapter defines, each marked done or not by ownership, rebellion, building-level
 * or average-stat checks. Finally it flags the panel as open on TacticalGUIManager and shows the
 * content, and ClosePanel undoes the backdrop, the content and the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ObjectivesPanelUI : MonoBehaviour
{
    public TextMeshProUGUI chapterName, chapterSubtitle;

    public DarkPanelManager darkPanel;
    public RectTransform contentPanel;
    public Button closePanel;

    /// <summary>
    /// Rows are addressed by index, and chapter 1 fills twelve of them, so the list must hold at
    /// least twelve entries or the indexer throws.
    /// </summary>
    public List<ObjectiveEntry> entries;

    

    // Start is called before the first frame update
    void Start()
    {

        // The close button is wired once here and OpenPanel adds no listeners, so reopening does
        // not stack handlers.
        closePanel.onClick.AddListener(() => ClosePanel()); 
    }


    /// <summary>
    /// currentChapter is 1-based: chapters is indexed with currentChapter - 1 while the subtitle
    /// key uses the number as is, so chapter 2 reads chapters[1] and the key "CH_2_SUB". The
    /// chapters lookup runs before the switch, so the value must be a valid chapter index even
    /// though numbers outside 1 to 5 would otherwise just leave every row hidden.
    /// </summary>
    public void OpenPanel(int currentChapter)
    {
        // Blinking is switched off on every open, whatever the chapter.
        TacticalGUIManager.tgm.BlinkingObjectives(false);
        darkPanel.Open();

        chapterName.text =  I2.Loc.LocalizationManager.GetTranslation(CampaignManager.campaign.chapters[currentChapter - 1].chapterName);
        chapterSubtitle.text = I2.Loc.LocalizationManager.GetTranslation("CH_" + currentChapter + "_SUB");

        // Every row is hidden first so rows from a previously shown chapter, or conditional tasks
        // not yet revealed, do not linger.
        foreach(ObjectiveEntry o in entries)
        {
            o.Deactivate();
        }


        switch(currentChapter)
        {
            // Tasks come in pairs per province. The first is done when GetOwner returns 1, and the
            // second also needs rebellious activity below 10, so the second row of a pair can only
            // be ticked once the first is. For example, owner 1 with activity 12 ticks row 0 but
            // not row 1.
            case 1:
                entries[0].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[0], (ProvinceAccess.pa.GetOwner(0) == 1));
                entries[1].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[1], (ProvinceAccess.pa.GetOwner(0) == 1 ) && (ProvinceAccess.pa.GetRebelliousActivity(0) < 10));
                entries[2].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[2], (ProvinceAccess.pa.GetOwner(6) == 1));
                entries[3].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[3], (ProvinceAccess.pa.GetOwner(6) == 1 ) && (ProvinceAccess.pa.GetRebelliousActivity(6) < 10));
                entries[4].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[4], (ProvinceAccess.pa.GetOwner(4) == 1) );
                entries[5].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[5], (ProvinceAccess.pa.GetOwner(4) == 1) && (ProvinceAccess.pa.GetRebelliousActivity(4) < 10));
                entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[6], (ProvinceAccess.pa.GetOwner(3) == 1));
                entries[7].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[7], (ProvinceAccess.pa.GetOwner(3) == 1) && (ProvinceAccess.pa.GetRebelliousActivity(3) < 10));
                entries[8].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[8], (ProvinceAccess.pa.GetOwner(1) == 1 ) );
                entries[9].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[9], (ProvinceAccess.pa.GetOwner(1) == 1 )  && (ProvinceAccess.pa.GetRebelliousActivity(1) < 10));
                entries[10].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[10], (ProvinceAccess.pa.GetOwner(2) == 1));
                entries[11].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[11], (ProvinceAccess.pa.GetOwner(2) == 1) && (ProvinceAccess.pa.GetRebelliousActivity(2) < 10));

                break;

            // Five ownership checks are followed by two counters shown as progress such as "
            // (2/3)" and ticked at 3 or more. Row 7 appears only after DialogAboutGriselda returns
            // true.
            case 2:
                entries[0].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[0], (ProvinceAccess.pa.GetOwner(5) == 1));
                entries[1].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[1], (ProvinceAccess.pa.GetOwner(7) == 1));
                entries[2].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[2], (ProvinceAccess.pa.GetOwner(9) == 1));
                entries[3].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[3], (ProvinceAccess.pa.GetOwner(16) == 1));
                entries[4].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[4], (ProvinceAccess.pa.GetOwner(17) == 1));
                entries[5].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[5]  , " (" + CampaignManager.campaign.Quarries() + "/3)", (CampaignManager.campaign.Quarries() >=3));
                entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[6], " (" + CampaignManager.campaign.Mines() + "/3)",  (CampaignManager.campaign.Mines() >= 3));
                // Row 7 keeps the same description in both branches. Only the measured stat for
                // province 16 changes, authority without guards or happiness, and both need at
                // least 50.
                if(CampaignManager.campaign.DialogAboutGriselda() == true) //we don't display this task until the dialog about Griselda has not appeared
                {
                    if(CampaignManager.campaign.RuleThroughAuthority() == true) //condition depends if the player is governing througth authority or happiness and on the task desription
                    {

                        entries[7].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[7], (ProvinceAccess.pa.GetAuthorityNoGuards(16) >= 50));
                    }
                    else
                    {
                        entries[7].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[7], (ProvinceAccess.pa.GetHappiness(16) >= 50));

                    }



                }

                break;


            // Farm and pasture levels need 5 and the highest command post level needs 3. The
            // progress text shows the current value over that target.
            case 3:
                entries[0].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[0], (ProvinceAccess.pa.GetOwner(10) == 1));
                entries[1].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[1], (ProvinceAccess.pa.GetOwner(11) == 1));
                entries[2].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[2], (ProvinceAccess.pa.GetOwner(12) == 1));
                entries[3].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[3], (ProvinceAccess.pa.GetOwner(13) == 1));
                entries[4].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[4], (ProvinceAccess.pa.GetOwner(14) == 1));
                entries[5].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[5], " (" + CampaignManager.campaign.FarmLevels() + "/5)", (CampaignManager.campaign.FarmLevels() >= 5));
                entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[6], " (" + CampaignManager.campaign.PastureLevels() + "/5)",  (CampaignManager.campaign.PastureLevels() >= 5));
                entries[7].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[7], " (" + CampaignManager.campaign.MaxCommandPostLevel() + "/3)", (CampaignManager.campaign.MaxCommandPostLevel() >= 3));
                if(CampaignManager.campaign.DecitionWithRebelTaken() == true) //we don't display this task until we have not taken the decion, we have a method which retuns a bool if we havetaken it
                {


                    // Only one of rows 8 and 9 is shown. The authority branch fills row 8 with a
                    // 50% target, and the happiness branch fills row 9 with a 40% target, each
                    // with its own description index.
                    if (CampaignManager.campaign.RuleThroughAuthority() == true)
                    {
                        entries[8].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[8], " (" + ProvinceAccess.pa.GetAveragePlayerAuthority() + "%)", (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 50));

                    }
                    else
                    {

                        entries[9].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[9], " (" + ProvinceAccess.pa.GetAveragePlayerHappiness() + "%)", (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 40));
                    }

                }



                break;
            // Row 5 tracks fortification levels toward 6. Row 6 switches both stat and
            // description: authority needs 60% with description 6, and happiness needs 40% with
            // description 7. Row 7 reads description 8 and is ticked when average rebellious
            // activity is 10 or lower.
            case 4:
                entries[0].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[0], (ProvinceAccess.pa.GetOwner(8) == 1));
                entries[1].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[1], (ProvinceAccess.pa.GetOwner(15) == 1));
                entries[2].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[2], (ProvinceAccess.pa.GetOwner(22 ) == 1));
                entries[3].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[3], (ProvinceAccess.pa.GetOwner(23) == 1));
                entries[4].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[4], (ProvinceAccess.pa.GetOwner(24) == 1));
                entries[5].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[5], " (" + CampaignManager.campaign.FortificationLevelsInBlockFour() + "/6)", (CampaignManager.campaign.FortificationLevelsInBlockFour() >= 6));
                if(CampaignManager.campaign.RuleThroughAuthority() == true)
                {
                    entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[6], " (" + ProvinceAccess.pa.GetAveragePlayerAuthority() + "%)", (ProvinceAccess.pa.GetAveragePlayerAuthority() >= 60));

                }
                else
                {
                    entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[7], " (" + ProvinceAccess.pa.GetAveragePlayerHappiness() + "%)", (ProvinceAccess.pa.GetAveragePlayerHappiness() >= 40)); //new descr pos
                }
                
                entries[7].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[8], " (" + ProvinceAccess.pa.GetAverageRebelliousActivity() + "%)", (ProvinceAccess.pa.GetAverageRebelliousActivity() <= 10));
                

                break;

            // The block-five defense average needs 50%. Row 5 shows infrastructuresLvl of
            // GameDataManager's province entry 21 out of 2 and is done only when that province is
            // also owned. Row 6 is always shown as not accomplished once IsStiplitzUnlocked
            // returns true.
            case 5:
                entries[0].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[0], (ProvinceAccess.pa.GetOwner(19) == 1));
                entries[1].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[1], (ProvinceAccess.pa.GetOwner(18) == 1));
                entries[2].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[2], (ProvinceAccess.pa.GetOwner(21) == 1));
                entries[3].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[3], (ProvinceAccess.pa.GetOwner(20) == 1));
                entries[4].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[4], " (" + CampaignManager.campaign.GetAverageDefenseBlockFive() + "%)",  (CampaignManager.campaign.GetAverageDefenseBlockFive() >= 50));
                if(CampaignManager.campaign.TankMet() == true ) //when we meet the tanks we can add this new objective
                {
                    entries[5].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[5], " (" + GameDataManager._gm.Provinces()[21].infrastructuresLvl + "/2)", ((ProvinceAccess.pa.GetOwner(21) == 1) && (GameDataManager._gm.Provinces()[21].infrastructuresLvl >= 2)));

                }

                if(CampaignManager.campaign.IsStiplitzUnlocked() == true)
                {
                    entries[6].Activate(CampaignManager.campaign.chapters[currentChapter - 1].tasksDescr[6], false);

                }
                break;
        }

        // The anchored position is zeroed before showing, so the scroll content starts at its
        // origin on every open.
        TacticalGUIManager.tgm.objectivesPanelOpen = true;
        contentPanel.anchoredPosition = Vector2.zero;
        contentPanel.gameObject.SetActive(true);
    }

    /// <summary>
    /// Rows are left active here; the next OpenPanel hides and rebuilds them.
    /// </summary>
    public void ClosePanel()
    {
        darkPanel.Close();
        contentPanel.gameObject.SetActive(false);
        TacticalGUIManager.tgm.objectivesPanelOpen = false;
    }
}
