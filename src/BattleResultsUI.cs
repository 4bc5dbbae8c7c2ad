using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

/// <summary>
/// Panel shown beside the battle results dialogue (dialogue mode 1): the outcome, stars, kills,
/// damage taken and experience of the battle and, after a won attack, the loot of the defending
/// province. While the player hovers the plunder answer, ShowPlunder swaps in the plunder figures.
/// The dialogue closes the panel through panelAnimator.
/// </summary>
public class BattleResultsUI : MonoBehaviour
{
    public Animator panelAnimator;
    public TextMeshProUGUI headerText;
    public List<Image> stars;
    public Sprite starFull;
    public Sprite starEmpty;
    public TextMeshProUGUI kills;
    public TextMeshProUGUI damageTaken;
    public TextMeshProUGUI experience;

    public GameObject lootPanel;
    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;
    /// <summary>
    /// Marks shown with the plunder figures, like the blood of the battle consequences panel.
    /// </summary>
    public GameObject plunderPanel;

    // Gold, wood, stone and iron; null when the battle gives no loot.
    private int[] loot;
    private int[] plunderLoot;

    public void OpenResultsPanel(Battle battle)
    {
        string outcome = battle.victory != (int)BattleOutcome.PLAYERDEFEAT ? "Victory in #A" : "Defeat in #A";
        headerText.text = LocalizationManager.GetTranslation(outcome).Replace("#A", LocalizationManager.GetTranslation(ProvinceAccess.pa.GetName(battle.defendingProvince)));
        for (int i = 0; i < stars.Count; i++)
        {
            stars[i].sprite = i < battle.stars ? starFull : starEmpty;
        }
        kills.text = battle.kills.ToString();
        damageTaken.text = battle.damageTaken.ToString();
        experience.text = "+" + battle.BattleExperience();

        // Only a won attack takes the province's stock; defending gives no loot.
        loot = plunderLoot = null;
        if (battle.victory >= (int)BattleOutcome.PLAYERVICTORY && !battle.hostile)
        {
            Province defending = GameDataManager._gm.GetProvince(battle.defendingProvince);
            if (defending.provinceResources == null)
            {
                defending.provinceResources = new ProvinceResources(battle.defendingProvince);
            }
            loot = defending.provinceResources.Loot(false);
            plunderLoot = defending.provinceResources.Loot(true);
            ShowLoot(loot);
        }
        lootPanel.SetActive(loot != null);
        plunderPanel.SetActive(false);

        gameObject.SetActive(true);
        panelAnimator.SetBool("open", true);
    }

    public void ShowPlunder()
    {
        if (plunderLoot != null)
        {
            ShowLoot(plunderLoot);
            plunderPanel.SetActive(true);
        }
    }

    public void HidePlunder()
    {
        if (loot != null)
        {
            ShowLoot(loot);
            plunderPanel.SetActive(false);
        }
    }

    private void ShowLoot(int[] booty)
    {
        gold.text = booty[0].ToString();
        wood.text = booty[1].ToString();
        stone.text = booty[2].ToString();
        iron.text = booty[3].ToString();
    }
}
