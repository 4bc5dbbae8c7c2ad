/*
 * Shows one trait modifier as an icon with a short value label, and shows the trait's description
 * as a tooltip on hover. Init registers the object with MouserPointerHandler so that hovering
 * calls OnPointerEnter and OnPointerExit. Activate stores the description and value, picks a
 * sprite from the Ico._i lookup tables by modifier id, formats the label and shows the object.
 * Deactivate hides it again. The tooltip reads the text kept by the latest Activate, so Init and
 * Activate both need to run before hovering shows anything useful.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Events;


public class TraitModifierUIElement : MonoBehaviour
{


    /// <summary>
    /// Tooltip text, set by Activate and read by OnPointerEnter.
    /// </summary>
    public string text;
    /// <summary>
    /// Raw modifier value from the latest Activate. Most ids display it as a signed percentage.
    /// </summary>
    public int modifier;

    public TextMeshProUGUI modText;

    public Image icon;

    /// <summary>
    /// Registers hover callbacks once, separately from Activate, so an element reused through
    /// repeated Activate/Deactivate calls is not registered again on each use.
    /// </summary>
    public void Init()
    {
        MouserPointerHandler.mph.AddMouseTracker(this.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// Sets icon and label for modId, then shows the element. An id not listed in the switch still
    /// updates text and modifier and activates the object, but the icon and label keep whatever the
    /// previous Activate left.
    /// </summary>
    public void Activate(string modId,string text,int modifier)
    {
        this.text = text;
        this.modifier = modifier;
        // Only positive values get an explicit "+". Negative ints already format with "-", and
        // zero gets no sign. For example, 10 gives "+10%", -5 gives "-5%" and 0 gives "0%".
        string plusOrMinus = "";
        if (modifier > 0)
        {
            plusOrMinus = "+";

        }
        // Ids map to sprites in several Ico._i tables, keyed by strings or enum values. Several
        // ids share a sprite, such as wood production and logging camp productivity.
        switch (modId)
        {
            // Ability-style ids show fixed words and ignore the modifier in the label.
            case "towerScoutAbility":
                icon.sprite = Ico._i.variousMainMap["Scouts"];
                modText.text = "Available";
                break;
            case "immuneToMoral":
                icon.sprite = Ico._i.battleStats[BattleStats.MORALE];
                modText.text = "Immune";
                break;
            case "towerUpgradeAndRepairs":
                icon.sprite = Ico._i.variousPerks[modId];
                modText.text = plusOrMinus + modifier + "%";
                break;
            // The sprite key differs from the id here, so the lookup uses "AssetsCosts" rather
            // than modId.
            case "provinceAssetsCosts":   
                icon.sprite = Ico._i.variousPerks["AssetsCosts"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "towerDamage":
                icon.sprite = Ico._i.battleStats[BattleStats.DAMAGE];
                modText.text = plusOrMinus + modifier +"%";
                break;
            case "towerDefense":
                icon.sprite = Ico._i.battleStats[BattleStats.ARMOR];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "fireDamage":
                icon.sprite = Ico._i.towerAbilities["FlamingArrows"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "chanceOfFireEvents":
                icon.sprite = Ico._i.variousMainMap["Burning"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "relationsWithChurch":
                icon.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.CHURCH];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "relationsWithArmy":
                icon.sprite = Ico._i.diplomacyLogos[DiplomacyFaction.ARMY];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "espionageModifier":
                icon.sprite = Ico._i.provinceStats["Espionage"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "woodCostModifier":
                icon.sprite = Ico._i.variousPerks["TowerWood"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "loggingCampProductivity":
                icon.sprite = Ico._i.resources["Wood"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            // A flat range bonus shown as a bare number with no sign or percent. Compare
            // rangeModifier below, which is a signed percentage.
            case "rangeOfModifier":
                icon.sprite = Ico._i.battleStats[BattleStats.RANGE];
                modText.text = modifier.ToString();
                break;
            case "woodProduction":
                icon.sprite = Ico._i.resources["Wood"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "stoneCostModifier":
                icon.sprite = Ico._i.variousPerks["TowerStone"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "quarryProductivity":
                icon.sprite = Ico._i.resources["Stone"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "stoneProduction":
                icon.sprite = Ico._i.resources["Stone"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "ironCostModifier":
                icon.sprite = Ico._i.variousPerks["TowerIron"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "mineProductivity":
                icon.sprite = Ico._i.resources["Iron"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "ironProduction":
                icon.sprite = Ico._i.resources["Iron"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "moralModifier":
                icon.sprite = Ico._i.battleStats[BattleStats.MORALE];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "authorityModifier":
                icon.sprite = Ico._i.provinceStats["Authority"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "happinessModifier":
                icon.sprite = Ico._i.provinceStats["Happiness"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "rebelliousModifier":
                icon.sprite = Ico._i.provinceStats["Rebellion"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "fireRateModifier":
                icon.sprite = Ico._i.battleStats[BattleStats.FIRERATE];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "criticalChangeModifier":
                icon.sprite = Ico._i.variousPerks["Critical"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "poisonDamageModifier":
                icon.sprite = Ico._i.towerAbilities["PoisonArrows"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "rangeModifier":
                icon.sprite = Ico._i.battleStats[BattleStats.RANGE];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "loyaltyModifier":
                icon.sprite = Ico._i.variousMainMap["Loyalty"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "goldKillsModifier":
                icon.sprite = Ico._i.resources["Gold"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "goldProduction":
                icon.sprite = Ico._i.resources["Gold"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "peacefulEventsSolvingChance":
                icon.sprite = Ico._i.variousPerks["Diplomacy"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "researchModifier":
                icon.sprite = Ico._i.provinceStats["Research"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            case "allResourcesProduction":
                icon.sprite = Ico._i.variousMainMap["Resources"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            // Reuses the assets-costs sprite.
            case "allProvincesStat":
                icon.sprite = Ico._i.variousPerks["AssetsCosts"];
                modText.text = plusOrMinus + modifier + "%";
                break;
            // Shown as a multiplier. A value of 2 gives "+(x2)".
            case "criticalMultiplier":
                icon.sprite = Ico._i.variousPerks["Critical"];
                modText.text = plusOrMinus + "(x" + modifier + ")";
                break;
            case "towerAbilitiesCost":
                icon.sprite = Ico._i.variousPerks["AbilitiesCost"];
                modText.text = plusOrMinus + modifier + "%";
                break;


        }
        // Activation happens after the label is set, so the element never appears with stale
        // contents from a previous use.
        this.gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        this.gameObject.SetActive(false);

    }

    /// <summary>
    /// Shows the description stored by the last Activate.
    /// </summary>
    public void OnPointerEnter(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.SetTooltip(text);
    }

    public void OnPointerExit(GameObject hovered)
    {
        TacticalGUIManager.tgm.mmttp.HideTooltip();

    }




    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
