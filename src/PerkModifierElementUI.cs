/*
 * Turns one perk modifier id and value into an icon, a signed value label and a tooltip string.
 * Init picks the sprite from Ico._i's lookup tables and the text format by id, and hides the
 * object for ids it does not recognise. SetPointerHandler must be called separately for hovers to
 * show tooltipText through TacticalGUIManager's tooltip and hide it again.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using TMPro;

public class PerkModifierElementUI : MonoBehaviour
{
    public Image icon;
    public TextMeshProUGUI modText;
    public int modifier;
    public string modName;

    /// <summary>
    /// Set by Init and shown on hover. An unrecognised id leaves whatever value it held before.
    /// </summary>
    public string tooltipText;


    // Start is called before the first frame update
    void Awake()
    {
        
    }

    /// <summary>
    /// Registers hover callbacks with the shared pointer handler. Init does not do this, so an
    /// element needs this call once for its tooltip to work.
    /// </summary>
    public void SetPointerHandler()
    {
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, (hovered) => OnPointerEnter(hovered), (hovered) => OnPointerExit(hovered));

    }

    /// <summary>
    /// Only positive values get a "+" prefix. Negative values carry their own minus from integer
    /// formatting and zero gets none, so 15 gives "+15%", -10 gives "-10%" and 0 gives "0%".
    /// </summary>
    public void Init(string modId, int modifier)
    {
        string symbol = "";
        this.modifier = modifier;
        
        if (modifier > 0)
        {
            symbol = "+";
        }
        

        // Most ids render as a percentage. The three productivity ids render per four seconds, and
        // criticalMultiplier renders as a multiplier in brackets.
        switch (modId)
        {
            // The perk id itself is the key into variousPerks here, unlike the other cases, which
            // use fixed keys.
            case "towerUpgradeAndRepairs":
                this.icon.sprite = Ico._i.variousPerks[modId];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Builders speed";
                break;
            case "towerDamage":
                this.icon.sprite = Ico._i.battleStats[BattleStats.DAMAGE]; //it is a dictionary! just it is easier to modify like that, you don't need to save sprites.
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Towers Damage";


                break;

            case "towerDefense":
                this.icon.sprite = Ico._i.battleStats[BattleStats.ARMOR];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Towers Armor";


                break;

            // This case uses the flaming-arrows ability icon but the same tooltip text as
            // towerDamage.
            case "fireDamage":
                this.icon.sprite = Ico._i.towerAbilities["FlamingArrows"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Towers Damage";

                break;

            case "woodCostModifier":

                this.icon.sprite = Ico._i.variousPerks["TowerWood"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Wood cost";

                break;

            case "stoneCostModifier":
                this.icon.sprite = Ico._i.variousPerks["TowerStone"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Stone cost";

                break;

            case "ironCostModifier":
                this.icon.sprite = Ico._i.variousPerks["TowerIron"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Iron cost";

                break;

            // Productivity bonuses read as an amount per four seconds, so 2 gives "+2/4 s.".
            case "loggingCampProductivity":

                this.icon.sprite = Ico._i.resources["Wood"];
                this.modText.text = symbol + modifier + "/4 s.";
                this.tooltipText = "Wood bonus to production";

                break;

            case "quarryProductivity":
                this.icon.sprite = Ico._i.resources["Stone"];
                this.modText.text = symbol + modifier + "/4 s.";
                this.tooltipText = "Stone bonus to production";

                break;

            case "mineProductivity":
                this.icon.sprite = Ico._i.resources["Iron"];
                this.modText.text = symbol + modifier + "/4 s.";
                this.tooltipText = "Iron bonus to production";

                break;

            case "moralModifier":

                this.icon.sprite = Ico._i.battleStats[BattleStats.MORALE];
                this.modText.text = symbol + modifier +"%";
                this.tooltipText = "Morale";

                break;

            case "fireRateModifier":

                this.icon.sprite = Ico._i.battleStats[BattleStats.FIRERATE];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText = "Towers Fire rate";

                break;

            // This case shares the Critical icon and tooltip with criticalMultiplier; only the
            // text format tells them apart.
            case "criticalChangeModifier":
                this.icon.sprite = Ico._i.variousPerks["Critical"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Critical Hit";

                break;

            case "poisonDamageModifier":
                this.icon.sprite = Ico._i.towerAbilities["PoisonArrows"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Poison Arrows";


                break;

            case "rangeModifier":
                this.icon.sprite = Ico._i.battleStats[BattleStats.RANGE];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Towers Range";

                break;

            case "scoutsRange":
                this.icon.sprite = Ico._i.variousMainMap["Scouts"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Scouts Tower";

                break;

            case "goldKillsModifier":
                this.icon.sprite = Ico._i.resources["Gold"];
                this.modText.text = symbol + modifier + "%";
                this.tooltipText =  "Gold";

                break;

            // The sign goes outside the brackets, so 2 gives "+(x2)".
            case "criticalMultiplier":
                this.icon.sprite = Ico._i.variousPerks["Critical"];
                this.modText.text = symbol + "(x" + modifier + ")";
                this.tooltipText = "Critical Hit";

                break;

            case "towerAbilitiesCost":
                this.icon.sprite = Ico._i.variousPerks["AbilitiesCost"];
                this.modText.text = symbol + modifier + "%";

                tooltipText =  "Towers abilities";

                break;


            // Unrecognised ids hide the element instead of throwing, and icon and text keep
            // whatever they held before.
            default:
                this.gameObject.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Shows the text chosen by the last Init.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.SetTooltip(tooltipText);
    }

    /// <summary>
    /// Hides the shared tooltip whatever text it currently holds.
    /// </summary>
    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();
    }
}
