/*
 * Fills an on-screen stats panel from one TowerManager and keeps it current while it is open.
 * OpenPanel stores the tower, sets the shared GUIManager.GUIMain.towerStatsPanelOpen flag and
 * calls UpdatePanel, which writes each stat text along a Scout, Magic or other-category path and
 * splits values into two parts when a bombardierManager exists. InitPanel must run before any of
 * this: it registers hover callbacks and builds abilitiesList, which UpdateAbilities indexes.
 * While the flag is set, Update refreshes the experience bar and rank icon each frame, and after a
 * rank-up it rewrites the affected stats once. Hover callbacks choose tooltip text by the hovered
 * object's name.
 */
using I2.Loc;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TowerStatsPanel : MonoBehaviour
{
    public RectTransform panelTransform;
    public Animator panelAnimator;
    /// <summary>
    /// Assigned only in OpenPanel; UpdatePanel, Update, the hover callbacks, the info-button
    /// listener and UpdateArmor, UpdateMoral and UpdateHealth all read it, so OpenPanel has to run
    /// before any of them.
    /// </summary>
    TowerManager tower;
    public Image sk1;
    public Image sk2;
    public Image sk3;
    public Image sk4;
    public Image sk5;
    /// <summary>
    /// Built in InitPanel in the order sk1 to sk5; UpdateAbilities fills slots from index 0, so
    /// this order sets which icon shows which ability.
    /// </summary>
    public List<Image> abilitiesList;

    public Dictionary<int, char> indexToAbility;

    public TextMeshProUGUI towerName;
    public Image rankVar;
    public Image category;
    public Image rank;

    public Image damage;
    public Image range;
    public Image firerate;
    public Image armor;
    public Image health;
    public Image moral;
    public Image fireresistance;
    public Image buildingTime;

    /// <summary>
    /// Each Var text holds the current value, and each VarMod text holds a bracketed preview from
    /// the matching UpdateTemp method; only damage, range and fire rate have a preview text.
    /// </summary>
    public TextMeshProUGUI damageVar;
    public TextMeshProUGUI damageVarMod;
    public TextMeshProUGUI rangeVar;
    public TextMeshProUGUI rangeVarMod;
    public TextMeshProUGUI fireRateVar;
    public TextMeshProUGUI fireRateVarMod;
    public TextMeshProUGUI armorVar;
    public TextMeshProUGUI armorVarMod;
    public TextMeshProUGUI healthVar;
    public TextMeshProUGUI healthVarMod;
    public TextMeshProUGUI moralVar;
    public TextMeshProUGUI moralVarMod;
    public TextMeshProUGUI fireresistanceVar;
    public TextMeshProUGUI buildingtimeVar;

    public Image penetration;
    public Image bleeding;
    public Image bar;

    public Button infoButton;


    public void InitPanel()
    {
        // Each tracker hands the hovered GameObject to OnPointerEnter, which switches on its name,
        // so scene object names must match the case labels there; an object matching no label gets
        // no tooltip on enter, yet exit still hides the tooltip.
        MouserPointerHandler.mph.AddMouseTracker(damage.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(range.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(firerate.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(armor.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(health.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(moral.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(fireresistance.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(buildingTime.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(infoButton.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(category.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(rank.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(bar.gameObject, OnPointerEnter, OnPointerExit);

        MouserPointerHandler.mph.AddMouseTracker(sk1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sk2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sk3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sk4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(sk5.gameObject, OnPointerEnter, OnPointerExit);

        // The lambda reads the tower field when clicked, not when registered, so it opens the
        // entry for whichever tower is shown at that moment.
        infoButton.onClick.AddListener(() => TowerEncyclopedia(tower.towerName));

        // A new list on each call; five slots, so UpdateAbilities can show at most five abilities.
        abilitiesList = new List<Image>();
        abilitiesList.Add(sk1);
        abilitiesList.Add(sk2);
        abilitiesList.Add(sk3);
        abilitiesList.Add(sk4);
        abilitiesList.Add(sk5);
    }

    public void TowerEncyclopedia(string name)
    {
        // Looks up the tower's statistics by its towerName and hands them to the encyclopedia
        // panel.
        GUIManager.GUIMain.towerEnGUI.OpenTowerEncyclopediaPanel(MainBuildingManager._mbm.towerStatistics[name]);
    }

    public void OpenPanel(TowerManager ownerTower)
    {
        
        // The tower is stored before UpdatePanel because UpdatePanel reads it, and the flag is
        // raised so Update starts polling; the animator bool "open" then plays the show state.
        tower = ownerTower;        
        GUIManager.GUIMain.towerStatsPanelOpen = true;
        UpdatePanel();
        panelAnimator.SetBool("open", true);
    }

    public void UpdatePanel()
    {
        //Set tower name
        if (tower.category != "Magic"){ towerName.text = LocalizationManager.GetTranslation(tower.towerName + " Tower"); }
        else {towerName.text = LocalizationManager.GetTranslation(tower.towerName);}


        // Rank is 1-based here: rank 1 uses rankIcons[0], and a rank of 0 would index -1 and
        // throw.
        rankVar.sprite = GUIManager.GUIMain.rankIcons[(tower.rank - 1)];
        // A category matching no case leaves the previous sprite in place; note that "Scout" loads
        // the sprite named "Scouts".
        switch (tower.category) {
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
                break;
        }

        // Three layouts: Scout towers show no damage or fire rate, Magic towers show no damage,
        // and all other towers show every stat.
        if (tower.category != "Scout") {
            
            if(tower.category != "Magic")
            {
                if (tower.bombardierManager == null)
                {
                    damageVar.text = tower.GetDamage().ToString();
                }
                else
                {
                    // A tower with a bombardierManager shows bomb damage and arrow damage joined
                    // by " - ".
                    damageVar.text = tower.bombardierManager.GetBombDamage() + " - " + tower.bombardierManager.GetArrowDamage();
                }
            }
            else
            {
                damageVar.text = "-";
            }
            
            if (tower.bombardierManager == null)
            {
                // The panel shows the reciprocal of GetFireRate per second: 0.5 gives 2 and prints
                // "2"; 0.8 gives 1.25 and prints "1.25". With "#.##" a value below 1 prints
                // without a leading zero, so 2.5 gives 0.4 and prints ".4".
                fireRateVar.text = (1 / tower.GetFireRate()).ToString("#.##") + "/" + LocalizationManager.GetTranslation("s.");
                                

                // The displayed range is the sprite radius scaled by GetRange: a radius of 2 and a
                // range of 3.25 give "6.5".
                rangeVar.text = (tower.baseRangeAreaSpriteRadius * tower.GetRange()).ToString("#.#");
                // The "/-" suffix keeps the same layout as the two-part bombardier text.
                armorVar.text = tower.GetArmor() + "/" + "-";
                healthVar.text = tower.GetCurrentHealth() + "/" + tower.GetHealth();
                fireresistanceVar.text = tower.GetFireResistance().ToString() + "/" + "-";                
                
                                
                // When no ArcadeTechManager instance exists, the speed modifier comes from
                // TechnologyManager. Build time is 5 × constructionTimeModifier × (1 + modifier):
                // 1.2 and 0.5 give 9, printed "9 Sec." after translation.
                if (ArcadeTechManager._atm == null)
                {
                    buildingtimeVar.text = (5 * tower.constructionTimeModifier * (1 + TechnologyManager.techCtrl.BuildingSpeedModifier())).ToString("#.#") + " " + LocalizationManager.GetTranslation("Sec.");
                }
                else
                {
                    buildingtimeVar.text = (5 * tower.constructionTimeModifier * (1 + ArcadeTechManager._atm.BuildingSpeedModifier())).ToString("#.#") + " " + LocalizationManager.GetTranslation("Sec.");
                }
            }
            else
            {
                // The bomb value is the reciprocal of GetBombsFireRate, while the arrow value is
                // GetArrowsFireRate printed as returned.
                fireRateVar.text = (1/tower.bombardierManager.GetBombsFireRate()).ToString("#.##") + "/" + LocalizationManager.GetTranslation("s.") + " - " + tower.bombardierManager.GetArrowsFireRate().ToString("#.##") + "/" + LocalizationManager.GetTranslation("s.");
                // bombingRange is printed unscaled, while the arrow range is multiplied by
                // baseRangeAreaSpriteRadius as on the other paths.
                rangeVar.text = tower.bombardierManager.bombingRange.ToString("#.#") + " - " + (tower.baseRangeAreaSpriteRadius * tower.bombardierManager.GetArrowsRange()).ToString("#.#");
                armorVar.text = tower.GetArmor().ToString() + " - " + tower.bombardierManager.GetArmor().ToString();
                // Tower health and balloon health each show as current/max, joined by " - ".
                healthVar.text = tower.GetCurrentHealth() + "/" + tower.GetHealth() + " - " + tower.bombardierManager.balloonHealth + "/" + tower.bombardierManager.maxHealth;
                fireresistanceVar.text = tower.GetFireResistance().ToString() + " - " + tower.bombardierManager.GetFireResistance();
                
                if (ArcadeTechManager._atm == null)
                {
                    // Bombardier build time adds balloonRespawnTime after " - " and uses the "s."
                    // unit instead of "Sec."; the ArcadeTechManager check works the same as in the
                    // single-value path.
                    buildingtimeVar.text = ((float)(5 * tower.constructionTimeModifier ) * (1 + TechnologyManager.techCtrl.BuildingSpeedModifier())).ToString("#.#") + "/" + LocalizationManager.GetTranslation("s.") + " - " + tower.balloonRespawnTime + "/" + LocalizationManager.GetTranslation("s.");
                }
                else
                {
                    buildingtimeVar.text = ((float)(5 * tower.constructionTimeModifier) * (1 + ArcadeTechManager._atm.BuildingSpeedModifier())).ToString("#.#") + "/" + LocalizationManager.GetTranslation("s.") + " - " + tower.balloonRespawnTime + "/" + LocalizationManager.GetTranslation("s.");
                }
            }
            
            // Morale is written the same way on both non-Scout paths.
            moralVar.text = tower.GetMoral().ToString();
        }
        else {
            damageVar.text = "-";
            // Scout range is computed from the raw range fields with the same formula as
            // UpdateRange, not through GetRange.
            rangeVar.text = (tower.baseRangeAreaSpriteRadius * tower.towerRange * (1 + tower.rangeModifier)).ToString("#.#");
            fireRateVar.text = "-";
            armorVar.text = tower.GetArmor() + "/" + "-";
            healthVar.text = tower.GetCurrentHealth() + "/" + tower.GetHealth();
            moralVar.text = tower.GetMoral().ToString();
            fireresistanceVar.text = tower.GetFireResistance().ToString() + "/" + "-";
            
            if (ArcadeTechManager._atm == null)
            {
                buildingtimeVar.text = (5 * tower.constructionTimeModifier * (1 + TechnologyManager.techCtrl.BuildingSpeedModifier())).ToString("#.#") + " " + LocalizationManager.GetTranslation("Sec.");
            }
            else
            {
                buildingtimeVar.text = (5 * tower.constructionTimeModifier * (1 + ArcadeTechManager._atm.BuildingSpeedModifier())).ToString("#.#") + " " + LocalizationManager.GetTranslation("Sec.");
            }
        }
        // The casts keep the division in floating point; 30 experience of 120 fills the bar to
        // 0.25.
        bar.fillAmount = (float)((float)tower.experience / (float)tower.experienceToNext);

        UpdateAbilities();

        // Previews are cleared after every full refresh so stale bracketed values never sit beside
        // new numbers.
        ClearTempUpdateDamage();
        ClearTempUpdateRange();
        ClearTempUpdateFireRate();
    }

    public void ClosePanel()
    {
        // Clearing the flag stops Update's polling; the tower field keeps its last value.
        GUIManager.GUIMain.towerStatsPanelOpen = false;
        panelAnimator.SetBool("open", false);
    }   

    public void UpdateAbilities()
    {
        // Reads MapManager.mm.selectedTower rather than the tower field; when nothing is selected,
        // the icons keep their previous state.
        if (MapManager.mm.selectedTower != null)
        {
            foreach (Image abbilityImage in abilitiesList)
            {
                // Hiding every slot first means unused slots stay hidden: three abilities show sk1
                // to sk3 and leave sk4 and sk5 off. More than five abilities would index past the
                // list and throw.
                abbilityImage.enabled = false;
            }

            int i = 0;
            foreach (TowerAbilityIDs ab in MapManager.mm.selectedTower.availableAbilities)
            {
                abilitiesList[i].enabled = true;
                // The ability enum value, cast to int, indexes abilitiesStats, and that entry's
                // abilityName is the key for the icon sprite.
                abilitiesList[i].sprite = GUIManager.GUIMain.abilitiesIconsSprites[TowerAbilitiesManager._manager.abilitiesStats[(int)ab].abilityName];
                i++;
            }
        }
    }

    public void UpdateDamage(TowerManager tower)
    {
        // The int cast truncates: damage 17 with modifier 0.25 gives 21.25 and prints "21".
        damageVar.text = ((int)(tower.towerDamage * (1 + tower.damageModifier))).ToString();
    }

    public void UpdateTempDamage(TowerManager tower)
    {
        // The preview adds 0.1 to the damage modifier: damage 20 with modifier 0.5 gives 20 × 1.6
        // = 32, shown as "(32)".
        damageVarMod.text = "(" + ((int)(tower.towerDamage * (1 + tower.damageModifier + 0.1f))).ToString() + ")";
    }

    public void ClearTempUpdateDamage()
    {
        damageVarMod.text = "";
    }

    public void UpdateRange(TowerManager tower)
    {
        // Same formula as the Scout path of UpdatePanel: radius 2, range 3 and modifier 0.1 give
        // 6.6, shown as "6.6".
        rangeVar.text = (tower.baseRangeAreaSpriteRadius * tower.towerRange * (1 + tower.rangeModifier)).ToString("#.#");
    }

    public void UpdateTempRange(TowerManager tower)
    {
        // The preview adds 0.1 to the range modifier, so radius 2, range 3 and modifier 0.1 give
        // 7.2, shown as "(7.2)".
        rangeVarMod.text = "(" + (tower.baseRangeAreaSpriteRadius * tower.towerRange * (1 + tower.rangeModifier + 0.1f)).ToString("#.#") + ")";
    }

    public void ClearTempUpdateRange()
    {
        rangeVarMod.text = "";
    }

    public void UpdateFireRate(TowerManager tower)
    {
        fireRateVar.text = (1/tower.GetFireRate()).ToString("#.##") + "/" + LocalizationManager.GetTranslation("s.");
    }

    public void UpdateTempFireRate(TowerManager tower)
    {
        // The preview divides the fire rate value by 1.1 before taking the reciprocal, so the
        // per-second figure rises by 10%: 0.55 becomes 0.5 and prints "(2/s.)" after translation.
        fireRateVarMod.text = "(" + (1/(tower.GetFireRate()/1.1f)).ToString("#.##") + "/" + LocalizationManager.GetTranslation("s.") + ")";
    }

    public void ClearTempUpdateFireRate()
    {
        fireRateVarMod.text = "";
    }

    public void UpdateArmor()
    {
        // Unlike the methods that take a tower argument, these three read the stored tower field.
        // The "#" format rounds to a whole number and prints an empty string for 0.
        armorVar.text = (tower.towerArmor + tower.armorModifier).ToString("#");
    }

    public void UpdateMoral()
    {
        // Base morale scaled by (1 + moralModifier), rounded by "#": 10 with 0.25 gives 12.5,
        // which "#" rounds.
        moralVar.text = (tower.towerMoral * (1 + tower.moralModifier)).ToString("#");
    }

    public void UpdateHealth()
    {
        // Reads the raw currentHealth and towerHealth fields, not GetCurrentHealth and GetHealth
        // as UpdatePanel does.
        healthVar.text = tower.currentHealth + "/" + tower.towerHealth;
    }

    void OnPointerEnter(GameObject hovered)
    {
        // The hovered object's name selects the tooltip; the names must match those registered in
        // InitPanel.
        string name = hovered.name;
        switch (name)
        {
            case "CatIcon":
                // The category tooltip uses the plural "Scouts" for Scout towers, as the category
                // sprite path does.
                if (tower.category == "Scout")
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Category: #A", new string[] { "Scouts" });
                }
                else
                {
                    GUIManager.GUIMain.ttp.SetTooltip("Category: #A", new string[] { tower.category });
                }
                break;
            case "RankIcon":
                // The array values fill the #A and #B placeholders in order: current rank, then
                // maximum rank.
                GUIManager.GUIMain.ttp.SetTooltip("Rank: #A#B", new string[] {tower.rank.ToString(), tower.maxRank.ToString() });
                break;
            case "InfoButton":
                GUIManager.GUIMain.ttp.SetTooltip("Towers Encyclopedia");
                break;
            case "DamageIcon":
                // Most stat tooltips appear only when tooltips are enabled in GameSettings; the
                // category, rank, info, morale and bar tooltips always appear.
                if (GameSettings.settings.GetTooltipActive())
                {
                    // The Bombardier case is detected by towerName here, whereas UpdatePanel
                    // decides by whether bombardierManager is null.
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Damage");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Damage (Bombs - Arrows)");
                    }
                }
                break;
            case "RangeIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Range");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Range (Bombs - Arrows)");
                    }
                }
                break;
            case "FireRateIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Fire Rate");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Fire Rate (Bombs - Arrows)");
                    }
                }
                break;
            case "ArmorIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Armor");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Armor (Tower - Balloon)");
                    }
                }
                break;
            case "HealthIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Health");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Health (Tower - Balloon)");                        
                    }
                }
                break;
            case "MoralIcon":
                GUIManager.GUIMain.ttp.SetTooltip("Morale");
                break;
            case "FireResistanceIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Fire resistance");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Fire resistance (Tower - Balloon)");
                    }
                }
                break;
            case "BuildingTimeIcon":
                if (GameSettings.settings.GetTooltipActive())
                {
                    if (tower.towerName != "Bombardier")
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Construction time");
                    }
                    else
                    {
                        GUIManager.GUIMain.ttp.SetTooltip("Construction time (Tower - Balloon)");
                    }
                }
                break;
            case "Bar":
                // Shows current experience and the experience needed for the next rank through the
                // #A and #B placeholders.
                GUIManager.GUIMain.ttp.SetTooltip("Current experience: #A#B", new string[] { tower.experience.ToString(), tower.experienceToNext.ToString() });
                break;
        }

    }

    void OnPointerExit(GameObject hovered)
    {
        // Any exit hides the tooltip, including objects that showed none.
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    void Update()
    {
        // Polling stops once rank reaches maxRank, so at maximum rank the bar and rank icon keep
        // the values from the last full update.
        if (GUIManager.GUIMain.towerStatsPanelOpen && tower.rank < tower.maxRank)
        {
            bar.fillAmount = (float)((float)tower.experience / (float)tower.experienceToNext);
            rankVar.sprite = GUIManager.GUIMain.rankIcons[(tower.rank - 1)];
            // The rankReached flag is reset here, so each rank-up rewrites the stats once. The
            // conditions follow UpdatePanel's layouts: damage only for towers that are neither
            // Scout, Magic nor bombardier, fire rate for any non-Scout tower without a bombardier,
            // and range for any tower without a bombardier.
            if (tower.rankReached)
            {
                if (tower.category != "Scout" && tower.category != "Magic" && tower.bombardierManager == null) UpdateDamage(tower);
                if (tower.category != "Scout" && tower.bombardierManager == null) UpdateFireRate(tower);
                if (tower.bombardierManager == null) UpdateRange(tower);

                tower.rankReached = false;
            }
        }
    }
}
