/*
 * Shows a tooltip panel for a tower type, with its localized name, four resource costs, stats,
 * upgrade deltas and up to five ability icons, and keeps it next to the mouse. Start reads the
 * parent Canvas render mode, registers the component with GUIManager.GUIMain.Tttp and deactivates
 * the object, so it stays hidden until SetTooltip is called. SetTooltip activates the panel, fills
 * it through UpdateTooltip (which calls UpdateCosts) and positions it for the render mode.
 * FixedUpdate then follows the cursor while inside is true and retints the cost icons. HideTooltip
 * resets the offsets and deactivates the panel. The xShift/yShift offsets, the yShifted flag and
 * the cached width/height are shared by all of these placement paths.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// Needs a parent with a Canvas component. Positioning branches on that canvas's render mode, which
/// is read once in Start.
/// </summary>
public class TowerTooltip : MonoBehaviour
{
    private Text text;
    public TextMeshProUGUI nameLabel;
    public TextMeshProUGUI gold;
    public TextMeshProUGUI wood;
    public TextMeshProUGUI stone;
    public TextMeshProUGUI iron;

    public TextMeshProUGUI damage;
    public TextMeshProUGUI range;
    public TextMeshProUGUI firerate;
    public TextMeshProUGUI armor;
    public TextMeshProUGUI health;
    public TextMeshProUGUI moral;
    public TextMeshProUGUI damage_mod;
    public TextMeshProUGUI range_mod;
    public TextMeshProUGUI firerate_mod;
    public TextMeshProUGUI armor_mod;
    public TextMeshProUGUI health_mod;
    public TextMeshProUGUI moral_mod;

    public Image category;
    public Image goldImg, woodImg, stoneImg, ironImg;

    /// <summary>
    /// Found among the children in Start. Only the ScreenSpaceCamera path uses it.
    /// </summary>
    private CanvasGroup thisCG;
    private bool inside;
    /// <summary>
    /// Once yShifted is set, the vertical offset is not flipped again. Only HideTooltip clears it,
    /// in the Overlay and WorldSpace modes.
    /// </summary>
    private bool xShifted, yShifted;
    private int textLength;
    /// <summary>
    /// Taken from the RectTransform sizeDelta in SetTooltip. FixedUpdate reuses these cached values
    /// in Overlay and WorldSpace mode rather than reading them again.
    /// </summary>
    private float width, height;
    /// <summary>
    /// Captured once in Start. A later change in resolution does not reach the clamping code.
    /// </summary>
    private int screenWidth, screenHeight;
    /// <summary>
    /// Set only when the canvas is WorldSpace. They are the bounds for the horizontal and vertical
    /// clamping in that mode.
    /// </summary>
    private float canvasWidth, canvasHeight;
    /// <summary>
    /// Subtracted from the mouse position. With Start's values (-140, -150), the panel centre sits
    /// 140 right of and 150 above the cursor. HideTooltip changes them to (40, -80): 40 left and 80
    /// above.
    /// </summary>
    private float yShift, xShift;
    private int canvasMode;
    private RenderMode GUIMode;

    public Camera GUICamera;
    public Image sk1, sk2, sk3, sk4, sk5;
    public List<Image> abilitiesList;
    /// <summary>
    /// Keys are index strings "0" to "4", built in Start. They point at the same five icons as
    /// abilitiesList, so index.ToString() in UpdateTooltip activates the icon at the same slot.
    /// </summary>
    private Dictionary<string, RectTransform> specialAbilities;
    /// <summary>
    /// Tower modifiers fetched from whichever tech manager exists. They are fields but are refilled
    /// on every UpdateTooltip call.
    /// </summary>
    float damageMod, rangeMod, rateMod, healthMod;
    int armorMod;

    void Start()
    {
        inside = false;
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        xShift = -140f;
        yShift = -150f;
        xShifted = yShifted = false;
        // GetComponent returns null if the parent has no Canvas, and reading renderMode then
        // throws.
        GUIMode = transform.parent.GetComponent<Canvas>().renderMode;

        specialAbilities = new Dictionary<string, RectTransform>();
        // The five fixed slots cap the number of ability icons. A tower with a sixth ability would
        // index past both collections.
        specialAbilities.Add("0", sk1.rectTransform);
        specialAbilities.Add("1", sk2.rectTransform);
        specialAbilities.Add("2", sk3.rectTransform);
        specialAbilities.Add("3", sk4.rectTransform);
        specialAbilities.Add("4", sk5.rectTransform);
        abilitiesList = new List<Image>();
        abilitiesList.Add(sk1);
        abilitiesList.Add(sk2);
        abilitiesList.Add(sk3);
        abilitiesList.Add(sk4);
        abilitiesList.Add(sk5);


        // The canvas rect size is needed only for WorldSpace clamping, which checks against plus
        // or minus half of these sizes.
        if (GUIMode == RenderMode.WorldSpace)
        {
            canvasWidth = transform.parent.GetComponent<RectTransform>().sizeDelta[0];
            canvasHeight = transform.parent.GetComponent<RectTransform>().sizeDelta[1];
        }

        // Registers before deactivating, so the GUI manager holds a reference to the hidden
        // tooltip and can later call SetTooltip on it.
        GUIManager.GUIMain.Tttp = this;
        thisCG = gameObject.GetComponentInChildren<CanvasGroup>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The four costs come back as an array in the order gold, wood, stone, iron. Each label gets
    /// the number, and its icon is tinted translucent dark red when the cost exceeds the player's
    /// stock, otherwise opaque white. For example, a gold cost of 120 with 100 gold gives a red
    /// gold icon.
    /// </summary>
    public void UpdateCosts(string tower, bool upgrade)
    {
        int[] costs = MainBuildingManager._mbm.TowerCost(tower);
        int goldCost = costs[0], woodCost = costs[1], stoneCost = costs[2], ironCost = costs[3];
        gold.text = goldCost.ToString();
        if (goldCost > MapManager.mm.gold)
            goldImg.color = new Color(0.8f, 0, 0, 0.8f);
        else
            goldImg.color = new Color(1, 1, 1, 1f);
        
        wood.text = woodCost.ToString();
        if (woodCost > MapManager.mm.wood)
            woodImg.color = new Color(0.8f, 0, 0, 0.8f);
        else
            woodImg.color = new Color(1, 1, 1, 1f);

        stone.text = stoneCost.ToString();
        if (stoneCost > MapManager.mm.stone)
            stoneImg.color = new Color(0.8f, 0, 0, 0.8f);
        else
            stoneImg.color = new Color(1, 1, 1, 1f);

        iron.text = ironCost.ToString();
        if (ironCost > MapManager.mm.iron)
            ironImg.color = new Color(0.8f, 0, 0, 0.8f);
        else
            ironImg.color = new Color(1, 1, 1, 1f);

        // Passes the same four costs to the resources panel. HideTooltip clears them with
        // CleanTempCosts unless a tower or resource is being placed.
        ResourcesPanelUI._ui.UpdateTempCosts(goldCost, woodCost, stoneCost, ironCost);
    }

    /// <summary>
    /// With state false, it builds the build-menu view for one of four hard-coded names. With state
    /// true, it compares the tower named by tower against MapManager.mm.selectedTower. In the false
    /// branch, any other name only hides the icons and clears the delta labels, and the remaining
    /// labels keep their previous text.
    /// </summary>
    public void UpdateTooltip(string tower, bool state)
    {
        //hiding special Abilities icons, so we can show those that are used
        sk1.gameObject.SetActive(false);
        sk2.gameObject.SetActive(false);
        sk3.gameObject.SetActive(false);
        sk4.gameObject.SetActive(false);
        sk5.gameObject.SetActive(false);

        // Delta labels only make sense for an upgrade comparison, so they are blanked for a plain
        // build tooltip.
        if (state == false)
        {
            damage_mod.text = "";
            range_mod.text = "";
            firerate_mod.text = "";
            armor_mod.text = "";
            moral_mod.text = "";
            health_mod.text = "";
            
            switch (tower)
            {
                case "Guards":
                    nameLabel.text = I2.Loc.LocalizationManager.GetTranslation("Guards Tower");
                    UpdateCosts(tower, state);
                    // When no TechnologyManager controller exists, the ArcadeTechManager singleton
                    // supplies the same five modifiers.
                    if (TechnologyManager.techCtrl != null)
                    {
                        damageMod = TechnologyManager.techCtrl.TowerDamageModifier();
                        rangeMod = TechnologyManager.techCtrl.TowerRangeModifier();
                        rateMod = TechnologyManager.techCtrl.TowerFirerateModifier();
                        healthMod = TechnologyManager.techCtrl.TowerHealthModifier();
                        armorMod = TechnologyManager.techCtrl.TowerArmorBonus();
                    }
                    else
                    {
                        damageMod = ArcadeTechManager._atm.TowerDamageModifier();
                        rangeMod = ArcadeTechManager._atm.TowerRangeModifier();
                        rateMod = ArcadeTechManager._atm.TowerFirerateModifier();
                        healthMod = ArcadeTechManager._atm.TowerHealthModifier();
                        armorMod = ArcadeTechManager._atm.TowerArmorBonus();
                    }
                    // Tech and battle modifiers are added together before scaling. For example, a
                    // base damage of 10 with damageMod 0.2 and totalDamage 0.1 gives 10 * 1.3 =
                    // 13. No format is applied, so the float prints in full.
                    damage.text = $"{MainBuildingManager._mbm.towerStatistics["Guards"].damage * (1 + damageMod + BattleModifiersManager._bmm.totalDamage)}";
                    // The stored range is multiplied by 13 for display. For example, a range of
                    // 1.5 with no modifiers shows as 19.5.
                    range.text = $"{13f * MainBuildingManager._mbm.towerStatistics["Guards"].range * (1 + rangeMod + BattleModifiersManager._bmm.totalRange):#.#}";
                    // The stored fireRate is inverted to get shots per second, and the modifiers
                    // scale that result. For example, a fireRate of 0.5 with 0.1 total modifier
                    // gives 2 * 1.1 = 2.2, shown as "2.2/s.".
                    firerate.text = $"{1 / MainBuildingManager._mbm.towerStatistics["Guards"].fireRate * (1 + rateMod + BattleModifiersManager._bmm.totalFireRate):#.##}" + "/" + I2.Loc.LocalizationManager.GetTranslation("s.");
                    // Armor is scaled by the battle defense modifier, and the tech armor bonus is
                    // then added as a flat amount. For example, 4 * 1.5 + 2 = 8.
                    armor.text = $"{MainBuildingManager._mbm.towerStatistics[tower].armor* (1+BattleModifiersManager._bmm.towerDefenseModifier) + armorMod }";
                    // Morale uses only the battle morale modifier, with no tech term, and is
                    // rounded to an int.
                    moral.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].moral * (1 + BattleModifiersManager._bmm.totalMorale))}";
                    
                    // Health combines the tech and battle health modifiers and is rounded. For
                    // example, 100 * (1 + 0.1 + 0.05) shows as 115.
                    health.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].towerHealth * (1 + healthMod + BattleModifiersManager._bmm.healthModifier))}";
                    // The sprite is loaded from Resources on every call. Guards and Catapult fill
                    // no ability icons, so all five stay hidden.
                    category.sprite = Resources.Load<Sprite>("Categories/Archery");
                    break;
                case "Catapult":
                    nameLabel.text = I2.Loc.LocalizationManager.GetTranslation("Catapult Tower");
                    UpdateCosts(tower, state);
                    if (TechnologyManager.techCtrl != null)
                    {
                        damageMod = TechnologyManager.techCtrl.TowerDamageModifier();
                        rangeMod = TechnologyManager.techCtrl.TowerRangeModifier();
                        rateMod = TechnologyManager.techCtrl.TowerFirerateModifier();
                        healthMod = TechnologyManager.techCtrl.TowerHealthModifier();
                        armorMod = TechnologyManager.techCtrl.TowerArmorBonus();
                    }
                    else
                    {
                        damageMod = ArcadeTechManager._atm.TowerDamageModifier();
                        rangeMod = ArcadeTechManager._atm.TowerRangeModifier();
                        rateMod = ArcadeTechManager._atm.TowerFirerateModifier();
                        healthMod = ArcadeTechManager._atm.TowerHealthModifier();
                        armorMod = ArcadeTechManager._atm.TowerArmorBonus();
                    }
                    damage.text = $"{MainBuildingManager._mbm.towerStatistics["Catapult"].damage * (1 + damageMod + BattleModifiersManager._bmm.totalDamage)}";
                    range.text = $"{13f * MainBuildingManager._mbm.towerStatistics["Catapult"].range * (1 + rangeMod + BattleModifiersManager._bmm.totalRange):#.#}";
                    firerate.text = $"{1 / MainBuildingManager._mbm.towerStatistics["Catapult"].fireRate * (1 + rateMod + BattleModifiersManager._bmm.totalFireRate):#.##}" + "/" + I2.Loc.LocalizationManager.GetTranslation("s.");
                    armor.text = $"{MainBuildingManager._mbm.towerStatistics[tower].armor* (1 + BattleModifiersManager._bmm.towerDefenseModifier) + armorMod }";
                    moral.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].moral * (1 + BattleModifiersManager._bmm.totalMorale))}";
                    health.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].towerHealth * (1 + healthMod + BattleModifiersManager._bmm.healthModifier))}";
                    category.sprite = Resources.Load<Sprite>("Categories/Artillery");
                    break;

                // Scouts and Shrine share this branch. Damage shows "-", and only range and fire
                // rate differ between them.
                case "Scouts":
                case "Shrine": //Scouts or Shrine, which don't do damage
                    if (TechnologyManager.techCtrl != null)
                    {
                        damageMod = TechnologyManager.techCtrl.TowerDamageModifier();
                        rangeMod = TechnologyManager.techCtrl.TowerRangeModifier();
                        rateMod = TechnologyManager.techCtrl.TowerFirerateModifier();
                        healthMod = TechnologyManager.techCtrl.TowerHealthModifier();
                        armorMod = TechnologyManager.techCtrl.TowerArmorBonus();
                    }
                    else
                    {
                        damageMod = ArcadeTechManager._atm.TowerDamageModifier();
                        rangeMod = ArcadeTechManager._atm.TowerRangeModifier();
                        rateMod = ArcadeTechManager._atm.TowerFirerateModifier();
                        healthMod = ArcadeTechManager._atm.TowerHealthModifier();
                        armorMod = ArcadeTechManager._atm.TowerArmorBonus();
                    }
                    if (tower == "Scouts")
                    {
                        nameLabel.text = I2.Loc.LocalizationManager.GetTranslation("Scouts Tower");
                        category.sprite = Resources.Load<Sprite>("Categories/Scouts");
                        firerate.text = "-";
                        // Scouts add scoutsRangeModifier on top of the common range modifiers.
                        // Their fire rate is shown as "-".
                        range.text = $"{13f * MainBuildingManager._mbm.towerStatistics[tower].range * (1 + rangeMod + BattleModifiersManager._bmm.totalRange + BattleModifiersManager._bmm.scoutsRangeModifier):#.#}";
                    }
                    else
                    {
                        nameLabel.text = I2.Loc.LocalizationManager.GetTranslation("Shrine");
                        category.sprite = Resources.Load<Sprite>("Categories/Magic");
                        // The Shrine fire rate is 1/fireRate with no modifiers applied.
                        firerate.text = $"{1 / MainBuildingManager._mbm.towerStatistics[tower].fireRate:#.##}" + "/" + I2.Loc.LocalizationManager.GetTranslation("s.");
                        range.text = $"{13f * MainBuildingManager._mbm.towerStatistics[tower].range * (1 + rangeMod + BattleModifiersManager._bmm.totalRange):#.#}";
                    }
                    
                    UpdateCosts(tower, state);
                    damage.text = "-";
                    armor.text = $"{MainBuildingManager._mbm.towerStatistics[tower].armor* (1 + BattleModifiersManager._bmm.towerDefenseModifier) + armorMod }";
                    moral.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].moral * (1 + BattleModifiersManager._bmm.totalMorale))}";
                    health.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].towerHealth * (1 + healthMod + BattleModifiersManager._bmm.healthModifier))}";
                    
                    // Icons are filled from slot 0 in the order of the tower's ability list. The
                    // ContainsKey check on abilitiesPerTowerType decides whether any icons are
                    // shown at all.
                    int index = 0;
                    if (MapManager.mm.abilitiesPerTowerType.ContainsKey(tower))
                    {
                        foreach (TowerAbilityIDs ability in MainBuildingManager._mbm.towerStatistics[tower].abilities)
                        {
                            // The enum is cast to int and then to char, because abilitiesNames is
                            // keyed by that char. Its name then selects the sprite from
                            // GUIManager's icon table.
                            char abID = (char)(int)ability;

                            abilitiesList[index].sprite = GUIManager.GUIMain.abilitiesIconsSprites[MapManager.mm.abilitiesNames[abID]];
                            // Resets the icon to opaque white so that no earlier tint carries
                            // over.
                            abilitiesList[index].color = new Color(1f, 1f, 1f, 1f);
                            specialAbilities[index.ToString()].gameObject.SetActive(true);
                            index = index + 1;
                        }
                    }
                    break;
            }
        }
        else
        {
            // In upgrade mode, tower is the name of the target and sttTower is the tower currently
            // selected on the map.
            TowerManager sttTower = MapManager.mm.selectedTower;
            TowerStats tSelectedTower = MainBuildingManager._mbm.towerStatistics[tower];
            // Magic-category names are translated as they are. Other categories get " Tower"
            // appended before lookup.
            if (tSelectedTower.category != "Magic")
            {
                nameLabel.text = I2.Loc.LocalizationManager.GetTranslation(tSelectedTower.name + " Tower");
            }
            else
            {
                nameLabel.text = I2.Loc.LocalizationManager.GetTranslation(tSelectedTower.name);
            }

            UpdateCosts(tower, state);

            if (TechnologyManager.techCtrl != null)
            {
                damageMod = TechnologyManager.techCtrl.TowerDamageModifier();
                rangeMod = TechnologyManager.techCtrl.TowerRangeModifier();
                rateMod = TechnologyManager.techCtrl.TowerFirerateModifier();
                healthMod = TechnologyManager.techCtrl.TowerHealthModifier();
                armorMod = TechnologyManager.techCtrl.TowerArmorBonus();
            }
            else
            {
                damageMod = ArcadeTechManager._atm.TowerDamageModifier();
                rangeMod = ArcadeTechManager._atm.TowerRangeModifier();
                rateMod = ArcadeTechManager._atm.TowerFirerateModifier();
                healthMod = ArcadeTechManager._atm.TowerHealthModifier();
                armorMod = ArcadeTechManager._atm.TowerArmorBonus();
            }
            
            // Each delta is the target's TS_ value minus the current tower's. Positive results get
            // a "+" and zero or negative ones print as they are. For example, 15 − 12 gives "(+3)"
            // and 12 − 12 gives "(0)".
            int damagePrev = MainBuildingManager._mbm.TS_Damage(tower) - MainBuildingManager._mbm.TS_Damage(sttTower.towerName);
            damage_mod.text = damagePrev > 0 ? $"(+{damagePrev})" : $"({damagePrev})";
            float rangePrev = MainBuildingManager._mbm.TS_Range(tower) - MainBuildingManager._mbm.TS_Range(sttTower.towerName);
            // Range deltas are rounded to two decimals. Non-positive values use "F", so −0.5
            // prints "(-0.50)" while +0.5 prints "(+0.5)".
            range_mod.text = rangePrev > 0 ? $"(+{System.Math.Round(rangePrev, 2)})" : $"({System.Math.Round(rangePrev, 2).ToString("F")})";
            // Compares shots per second by subtracting the reciprocals of the two fire rates. For
            // example, fire rates of 0.5 and 1 give 2 − 1 = "(+1)".
            float firerPrev = (1 / MainBuildingManager._mbm.TS_Firerate(tower)) - (1 / MainBuildingManager._mbm.TS_Firerate(sttTower.towerName));
            firerate_mod.text = firerPrev > 0 ? $"(+{System.Math.Round(firerPrev, 2)})" : $"({System.Math.Round(firerPrev, 2).ToString("F")})";
            int armorPrev = MainBuildingManager._mbm.TS_Armor(tower) - MainBuildingManager._mbm.TS_Armor(sttTower.towerName);
            armor_mod.text = armorPrev > 0 ? $"(+{armorPrev})" : $"({armorPrev})";
            int moralPrev = MainBuildingManager._mbm.TS_Morale(tower) - MainBuildingManager._mbm.TS_Morale(sttTower.towerName);
            moral_mod.text = moralPrev > 0 ? $"(+{moralPrev})" : $"({moralPrev})";
            int healthPrev = MainBuildingManager._mbm.TS_Health(tower) - MainBuildingManager._mbm.TS_Health(sttTower.towerName);
            health_mod.text = healthPrev > 0 ? $"(+{healthPrev})" : $"({healthPrev})";

            // Absolute values in upgrade mode apply the selected tower instance's own modifiers to
            // the target's base stats, not the global tech or battle totals.
            range.text = $"{13f * tSelectedTower.range * (1 + sttTower.rangeModifier):#.#}";

            // Scout and Magic categories show "-" for damage and fire rate here. The Magic case in
            // the switch below then writes its fire rate back.
            if (MainBuildingManager._mbm.towerStatistics[tower].category != "Scout" && MainBuildingManager._mbm.towerStatistics[tower].category != "Magic")
            {
                // Dividing fireRate by (1 + modifier) and then inverting gives (1 + modifier) /
                // fireRate. For example, a fireRate of 0.5 with modifier 0.2 gives 2.4/s.
                firerate.text = $"{1 / (MainBuildingManager._mbm.towerStatistics[tower].fireRate / (1 + sttTower.fireRateModifier)):#.##}" +
                                "/" + I2.Loc.LocalizationManager.GetTranslation("s.");
                damage.text = $"{MainBuildingManager._mbm.towerStatistics[tower].damage * (1 + sttTower.damageModifier):#.#}";
            }
            else
            {
                firerate.text = "-";
                damage.text = "-";
            }
            // Armor here adds only the flat tech bonus, with no battle defense multiplier.
            armor.text = $"{MainBuildingManager._mbm.towerStatistics[tower].armor + armorMod }";
            moral.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].moral * (1 + sttTower.moralModifier))}";
            health.text = $"{Mathf.RoundToInt(MainBuildingManager._mbm.towerStatistics[tower].towerHealth * (1 + sttTower.healthModifier))}";

            // Categories other than these four leave the previous category sprite in place.
            switch (MainBuildingManager._mbm.towerStatistics[tower].category)
            {
                case "Archery":
                    category.sprite = Resources.Load<Sprite>("Categories/Archery");
                    break;
                case "Artillery":
                    category.sprite = Resources.Load<Sprite>("Categories/Artillery");
                    break;
                case "Scout":
                    category.sprite = Resources.Load<Sprite>("Categories/Scouts");
                    break;
                case "Magic":
                    category.sprite = Resources.Load<Sprite>("Categories/Magic");
                    // Overwrites the "-" set above, so Magic towers show a fire rate while Scout
                    // towers keep "-".
                    firerate.text = $"{1 / (MainBuildingManager._mbm.towerStatistics[tower].fireRate / (1 + sttTower.fireRateModifier)):#.##}" +
                                "/" + I2.Loc.LocalizationManager.GetTranslation("s.");
                    break;
            }

            // Ability names here come from TowerAbilitiesManager's stats list, indexed by the
            // enum's int value, not from MapManager's char-keyed names.
            int index = 0;
            if (MapManager.mm.abilitiesPerTowerType.ContainsKey(tower))
            {
                foreach (TowerAbilityIDs ability in MainBuildingManager._mbm.towerStatistics[tower].abilities)
                {
                    //display UI icons of the tower special abilities
                    abilitiesList[index].sprite = GUIManager.GUIMain.abilitiesIconsSprites[TowerAbilitiesManager._manager.abilitiesStats[(int)ability].abilityName];
                    abilitiesList[index].color = new Color(1f, 1f, 1f, 1f);
                    specialAbilities[index.ToString()].gameObject.SetActive(true);
                    index = index + 1;
                }
            }
        }
    }

    /// <summary>
    /// The object is activated before the content is filled and positioned. Overlay and WorldSpace
    /// modes also cache width and height here for FixedUpdate.
    /// </summary>
    public void SetTooltip(string tower, bool towerUpgrade)
    {
        gameObject.SetActive(true);


        UpdateTooltip(tower, towerUpgrade);
        
        if (GUIMode == RenderMode.ScreenSpaceOverlay)
        {
            width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];

            Vector3 newPos = Input.mousePosition - new Vector3(xShift, yShift, 0);

            // Horizontal clamping assumes a centred pivot, with half the width on each side. For
            // example, with a width of 300 on a 1920-wide screen and the cursor at 1850, the
            // centre 1990 has its right edge at 2140, so it moves left by 220 to 1770.
            float diff = newPos.x - width / 2f;
            if (diff <= 0)
            {
                newPos[0] += -diff;
            }
            diff = newPos.x + width / 2f;
            if (diff > screenWidth)
            {
                newPos[0] -= (diff - screenWidth);
            }

            // When the top edge would pass the screen top, yShift is flipped. From −150 it becomes
            // 175, so FixedUpdate then places the panel 175 below the cursor. yShifted stops it
            // from flipping back.
            diff = screenHeight - newPos.y - height / 2f;
            if (diff <= 0 && yShifted == false)
            {
                yShift = -yShift + 25f;
                newPos[1] += yShift * 2;
                yShifted = true;
            }

            transform.position = newPos;
            gameObject.SetActive(true);
            inside = true;
        }
        else if (GUIMode == RenderMode.WorldSpace)
        {
            width = transform.GetComponent<RectTransform>().sizeDelta[0];
            height = transform.GetComponent<RectTransform>().sizeDelta[1];

            // Clamps against plus or minus half the canvas size, which treats the canvas as
            // centred on the world origin.
            Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0);

            float diff = newPos.x - width / 2f;
            if (diff <= -canvasWidth/2)
            {
                newPos.x += -canvasWidth / 2 - diff;
            }
            
            diff = newPos.x + width / 2f;
            if (diff > canvasWidth / 2)
            {
                newPos.x -= (diff - canvasWidth / 2);
            }

            diff = newPos.y + height/2f;
            if (diff >= canvasHeight/2)
            {
                yShift = -yShift + 25f;
                newPos.y += yShift * 2;
                yShifted = true;
            }

            // z is forced to 0, so the panel stays in the canvas plane whatever depth
            // ScreenToWorldPoint returns.
            transform.position = new Vector3(newPos.x, newPos.y, 0);
            gameObject.SetActive(true);
            inside = true;
        }
        else if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            // The canvas group stops being interactable and blocking raycasts, so the panel under
            // the cursor does not catch pointer events.
            thisCG.interactable = false;
            thisCG.blocksRaycasts = false;
            OnScreenSpaceCamera();
            gameObject.SetActive(true);
            inside = true;
        }
    }

    /// <summary>
    /// Preview costs stay on the resources panel while a tower or resource placement is in
    /// progress, and are cleared otherwise.
    /// </summary>
    public void HideTooltip()
    {
        if (!MapManager.mm.buildingTower && !MapManager.mm.buildingResources)
        {
            ResourcesPanelUI._ui.CleanTempCosts();
        }

        if (GUIMode == RenderMode.ScreenSpaceOverlay)
        {
            // The offsets are reset to (40, −80) and yShifted is cleared, so the next SetTooltip
            // starts from these offsets rather than Start's.
            xShift = 40f;
            yShift = -80f;
            xShifted = yShifted = false;
            transform.position = Input.mousePosition - new Vector3(xShift, yShift, 0);
            gameObject.SetActive(false);
            inside = false;
        }
        else if (GUIMode == RenderMode.WorldSpace)
        {
            xShift = 40f;
            yShift = -80f;
            xShifted = yShifted = false;
            transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0);
            gameObject.SetActive(false);
            inside = false;
        }
        else if (GUIMode == RenderMode.ScreenSpaceCamera)
        {
            // ScreenSpaceCamera mode resets no offsets, because OnScreenSpaceCamera computes its
            // own vertical offset from the panel height.
            gameObject.SetActive(false);
            inside = false;
        }

    }

    /// <summary>
    /// Unity calls this only while the object is active. It repeats the SetTooltip placement for
    /// the current cursor using the cached size, and also refreshes the cost tints.
    /// </summary>
    private void FixedUpdate()
    {
        if (inside)
        {
            if (GUIMode == RenderMode.ScreenSpaceOverlay)
            {
                Vector3 newPos = Input.mousePosition - new Vector3(xShift, yShift, 0);

                float diff = newPos.x - width / 2f;
                if (diff <= 0)
                {
                    newPos[0] += -diff;
                }
                diff = newPos.x + width / 2f;
                if (diff > screenWidth)
                    newPos[0] -= (diff - screenWidth);

                diff = screenHeight - newPos.y - height / 2f;
                if (diff <= 0 && yShifted == false)
                {
                    yShift = -yShift + 25f;
                    newPos[1] += yShift * 2;
                    yShifted = true;
                }

                transform.position = newPos;
            }
            else if (GUIMode == RenderMode.WorldSpace)
            {
                Vector3 newPos = Camera.main.ScreenToWorldPoint(Input.mousePosition) - new Vector3(xShift, yShift, 0);

                float diff = newPos.x - width / 2f;
                if (diff <= -canvasWidth / 2)
                {
                    newPos.x += -canvasWidth / 2 - diff;
                }

                diff = newPos.x + width / 2f;
                if (diff > canvasWidth / 2)
                {
                    newPos.x -= (diff - canvasWidth / 2);
                }

                diff = newPos.y + height / 2f;
                // Unlike SetTooltip's WorldSpace branch, this flip is guarded by yShifted, so it
                // happens once per show.
                if (diff >= canvasHeight / 2 && yShifted == false)
                {
                    yShift = -yShift + 25f;
                    newPos.y += yShift * 2;
                    yShifted = true;
                }

                transform.position = new Vector3(newPos.x, newPos.y, 0);
            }
            else if (GUIMode == RenderMode.ScreenSpaceCamera)
            {
                // Recomputes size and position on every step, so ScreenSpaceCamera mode tracks
                // size changes that the other modes ignore.
                OnScreenSpaceCamera();
                gameObject.SetActive(true);
                inside = true;
            }
        }

        // Parses the cost labels back to ints, so they must hold integers. UpdateCosts writes
        // int.ToString() into them. This pure red or white replaces UpdateCosts' translucent tint
        // on each step, even when inside is false.
        if (int.Parse(gold.text) > MapManager.mm.gold)
            goldImg.color = Color.red;
        else
            goldImg.color = Color.white;
        if (int.Parse(wood.text) > MapManager.mm.wood)
            woodImg.color = Color.red;
        else
            woodImg.color = Color.white;
        if (int.Parse(stone.text) > MapManager.mm.stone)
            stoneImg.color = Color.red;
        else
            stoneImg.color = Color.white;
        if (int.Parse(iron.text) > MapManager.mm.iron)
            ironImg.color = Color.red;
        else
            ironImg.color = Color.white;

    }

    /// <summary>
    /// Raises the cursor point by height/2 + 15 so the panel bottom sits 15 above the cursor, then
    /// converts it to viewport coordinates. The panel edges in world space are then checked against
    /// the camera corners at viewport (0,0) and (1,1).
    /// </summary>
    public void OnScreenSpaceCamera()
    {
        width = transform.GetComponent<RectTransform>().sizeDelta[0];
        height = transform.GetComponent<RectTransform>().sizeDelta[1];
        Vector3 newPos = GUICamera.ScreenToViewportPoint(Input.mousePosition - new Vector3(xShift, -height/2f - 15f, 0));

        Vector3 CornerLow = GUICamera.ViewportToWorldPoint(new Vector3(0,0,0));
        Vector3 CornerHigh = GUICamera.ViewportToWorldPoint(new Vector3(1,1,0));
        float diff;

        diff = GUICamera.ViewportToWorldPoint(newPos).x + width / 2f;
        // On right overflow, the panel moves left by the overflow plus a 5-unit margin, converted
        // back to a viewport x.
        if (diff > CornerHigh.x)
        {
            Vector3 deviation = new Vector3(diff - CornerHigh.x, 0, 0);
            Vector3 worldView = new Vector3( GUICamera.ViewportToWorldPoint(newPos).x - deviation.x - 5f, newPos.y, 0);
            newPos.x = GUICamera.WorldToViewportPoint(worldView).x;
        }

        diff = GUICamera.ViewportToWorldPoint(newPos).x - width / 2f;
        // On left overflow, the panel moves right by exactly the overflow, with no extra margin.
        if (diff < CornerLow.x)
        {
            Vector3 deviation = new Vector3(CornerLow.x - diff, 0, 0);
            Vector3 worldView = new Vector3( GUICamera.ViewportToWorldPoint(newPos).x + deviation.x, newPos.y, 0);
            newPos.x = GUICamera.WorldToViewportPoint(worldView).x;
        }

        diff = GUICamera.ViewportToWorldPoint(newPos).y + height / 2f;
        // On top overflow, the panel drops by its height plus 15 in world units.
        if (diff > CornerHigh.y)
        {
            Vector3 deviation = new Vector3(0, 15f+height, 0);
            Vector3 worldView = new Vector3( newPos.x, GUICamera.ViewportToWorldPoint(newPos).y - deviation.y, 0);
            newPos.y = GUICamera.WorldToViewportPoint(worldView).y;
        }

        // The viewport point is converted back to world space, and z is set to 0.
        transform.position = new Vector3(GUICamera.ViewportToWorldPoint(newPos).x, GUICamera.ViewportToWorldPoint(newPos).y, 0);

        gameObject.SetActive(true);
        inside = true;
    }
}
