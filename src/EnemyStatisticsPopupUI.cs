using TMPro;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

/// <summary>
/// Popup that shows one enemy's stats, scaled by the current difficulty and battle modifiers, and
/// opened and closed through an animator bool.
/// </summary>
public class EnemyStatisticsPopupUI : MonoBehaviour
{
    // REFERENCES

    public TextMeshProUGUI unitName;
    public TextMeshProUGUI damage;
    public TextMeshProUGUI health;
    public TextMeshProUGUI armor;
    public TextMeshProUGUI speed;
    public TextMeshProUGUI expValue;
    public TextMeshProUGUI goldValue;
    public TextMeshProUGUI range;
    public RectTransform popupTransform;
    public Animator popupAnimator;


    // Start is called before the first frame update
    void Start()
    {
     
    }

    /// <summary>
    /// Method that fills popup panel with enemy information and opens it.
    /// </summary>
    /// <param name="enemy">Enemy we will show</param>
    public void OpenPanel(string enemy)
    {
        // Throws if the enemy key is not in unitsStatistics.
        UnitStats us = EnemiesManager._enemiesManager.unitsStatistics[enemy];

        unitName.text = LocalizationManager.GetTranslation(us.name);

        // Rounded up, so a damage of 10 at ×1.15, which is 11.5, shows as 12.
        damage.text = Mathf.CeilToInt(us.damage * Difficulty.diff.mods.enemiesDamage).ToString();
        health.text = Mathf.CeilToInt(us.health * Difficulty.diff.mods.enemiesHealth).ToString();
        armor.text = us.armor.ToString();

        if(us.range != 0) {
            // The range is scaled by 13 and not rounded. A range of 0 marks a melee unit and shows
            // "-".
            range.text = (13 * us.range * Difficulty.diff.mods.enemiesRange).ToString();
        } else {
            range.text = "-";
        }

        // The modifier is additive to 1. A modifier of 0.2 turns a speed of 3 into 3.6. The "#.#"
        // format shows zero as an empty string.
        speed.text = (us.speed * (1 + BattleModifiersManager._bmm.enemiesSpeedModifier)).ToString("#.#");
        expValue.text = us.expValue.ToString();
        goldValue.text = us.goldValue.ToString();

        popupAnimator.SetBool("open", true);
    }

    /// <summary>
    /// Method that closes popup panel.
    /// </summary>
    public void ClosePanel()
    {
        popupAnimator.SetBool("open", false);
    }
}
