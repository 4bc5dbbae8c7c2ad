/*
 * Drives one soldier slot of the barracks panel, addressed by id into
 * barracksPanel.barracks.soldiers. Open sets the portrait, rank and buttons for an empty or filled
 * slot. Hover callbacks registered in Start show tooltips, a cost preview or the info panel, and
 * clicking the respawn button hires a Spearman into an empty slot when gold allows.
 */
using UnityEngine;
using UnityEngine.UI;


public class SoldierUIElement : MonoBehaviour
{
    public SoldierManager thisSoldier;
    public BarracksUIPanel barracksPanel;

    public int id;
    public bool hasSoldier;

    public Image portrait;
    public RectTransform healthBarTransform;
    public Image healthBar;
    public Button infoButton;
    public Button respawnNowButton;
    public Sprite hireImage;
    public Image rankImage;

    void Start()
    {
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(respawnNowButton.gameObject, OnPointerEnter, OnPointerExit);
        respawnNowButton.onClick.AddListener(delegate { HireNewSoldier(); });
    }


    /// <summary>
    /// -1 shows the hire image and hides the info button and health bar; 0, 1 and 2 show portrait
    /// and rank and call Activate, but do not turn the health bar back on; other values only hide
    /// the rank.
    /// </summary>
    public void Open(int index) 
    {
        // Hidden first, so ranks that ShowRank ignores stay hidden.
        rankImage.gameObject.SetActive(false);

        switch (index)
        {
            case -1:
                portrait.sprite = hireImage;

                infoButton.gameObject.SetActive(false);
                healthBarTransform.gameObject.SetActive(false);
                hasSoldier = false;
                
                break;
            
            case 0:
                portrait.sprite = barracksPanel.barracks.soldiers[id].portrait;

                infoButton.gameObject.SetActive(true);
                ShowRank(barracksPanel.barracks.soldiers[id].level);
                hasSoldier = true;
                Activate();
                break;

            case 1:
                portrait.sprite = barracksPanel.barracks.soldiers[id].portrait;

                infoButton.gameObject.SetActive(true);
                ShowRank(barracksPanel.barracks.soldiers[id].level);
                hasSoldier = true;
                Activate();
                break;

            case 2:
                portrait.sprite = barracksPanel.barracks.soldiers[id].portrait;

                infoButton.gameObject.SetActive(true);
                ShowRank(barracksPanel.barracks.soldiers[id].level);
                hasSoldier = true;
                Activate();
                break;
        }
    }

    public void HireNewSoldier()
    {
        // Hires only into an empty slot whose Spearman cost the gold covers: a cost of 50 with 50
        // gold hires, with 49 gold nothing happens.
        if (barracksPanel.barracks.soldiers[id] == null && SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue <= MapManager.mm.gold)
        {
            barracksPanel.building.barracks.selectedSoldier = id;
            barracksPanel.barracks.HireSoldier("Spearman");
            barracksPanel.ClosePanel();
        }
    }

    public void Deactivate()
    {
        // Disabling the Button component stops clicks, and OnPointerEnter reads this flag to
        // choose its tooltip text.
        respawnNowButton.image.color = Color.red;
        respawnNowButton.enabled = false;
    }

    public void Activate()
    {
        respawnNowButton.image.color = Color.white;
        respawnNowButton.enabled = true;
    }

    public void OnPointerEnter(GameObject hovered)
    {
        // Only an object named "InfoButton" opens the info panel, and only one named "Portrait"
        // reaches the tooltip logic; any other name returns at once.
        switch (hovered.name)
        {
            case "InfoButton":
                barracksPanel.OpenInfoPanel(barracksPanel.barracks.soldiers[id], id);
                return;
            case "Portrait":
                break;
            default:
                return;
        }

        if (barracksPanel.barracks.soldiers[id] != null)
        {
            GUIManager.GUIMain.ttp.SetTooltip("Spearman, Level: #A", barracksPanel.barracks.soldiers[id].level.ToString());
        }
        else
        {
            if (respawnNowButton.enabled)
            {
                GUIManager.GUIMain.ttp.SetTooltip("Hire Spearman for #A gold", SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue.ToString());
                ResourcesPanelUI._ui.UpdateTempCosts(SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue, 0, 0, 0);
            }
            else
            {
                GUIManager.GUIMain.ttp.SetTooltip("#A gold needed", SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue.ToString());
                ResourcesPanelUI._ui.UpdateTempCosts(SoldierUnitsManager._sum.soldiersStats["Spearman"].goldValue, 0, 0, 0);
            }
        }
    }


    public void OnPointerExit(GameObject hovered)
    {
        // The cost preview stays while a hire is in progress; the info panel and tooltip close on
        // every exit.
        if (!MapManager.mm.hiringSoldier)
        {
            ResourcesPanelUI._ui.CleanTempCosts();
        }

        barracksPanel.CloseInfoPanel();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    private void ShowRank(int rank)
    {
        // Rank 0 hides the icon; ranks 1-5 index rankIcons directly, so it needs at least six
        // entries; other ranks leave the image unchanged.
        switch (rank)
        {
            case 0:
                rankImage.gameObject.SetActive(false);
                break;
            case 1:
            case 2:
            case 3:
            case 4:
            case 5:
                rankImage.sprite = GUIManager.GUIMain.rankIcons[rank];
                rankImage.gameObject.SetActive(true);
                break;

        }
    }
}
