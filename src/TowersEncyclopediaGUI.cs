/*
 * Shows a read-only sheet for one TowerStats and pauses the game while it is up. Start wires the
 * close and upgrade buttons, registers the stat, cost, skill and upgrade images with
 * MouserPointerHandler for hover tooltips, registers the panel with GUIManager and hides it.
 * OpenTowerEncyclopediaPanel fills the icons, localized text, stats, costs and skill slots, but
 * pauses and darkens the background only when the panel is not already open. An upgrade button
 * re-enters the same method with that upgrade's stats. ClosePanel undoes the pause and the dark
 * background, and the hover handlers choose a tooltip from the hovered object's name.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using UnityEngine.EventSystems;


//THIS SCRIPT CONTROLS THE TOWER ENCYCLOPEDIA PANEL
public class TowersEncyclopediaGUI : MonoBehaviour {

    public bool tooltipIn;
    public bool tooltipOut;
    public string tooltipName;

    //CONTROL FOR THE DARK PANEL ON THE BACKGROUND
    public DarkPanelManager darkPanel;

    [Header("TOWER EN REFERENCES")]
    [SerializeField] public Image sk1;
    /// <summary>
    /// The five skill slots are filled in index order and hidden again on every open.
    /// </summary>
    [SerializeField] public Image sk2;
    [SerializeField] public Image sk3;
    [SerializeField] public Image sk4;
    [SerializeField] public Image sk5;
    [SerializeField] public Image portrait;
    [SerializeField] public Image category;
    [SerializeField] public Image maxRank;
    [SerializeField] public Image maxUpgrade;
    [SerializeField] public Image damage;
    [SerializeField] public Image range;
    [SerializeField] public Image firerate;
    [SerializeField] public Image fireResistance;
    [SerializeField] public Image penetration;
    [SerializeField] public Image health;
    [SerializeField] public Image armor;
    [SerializeField] public Image buildingTime;
    [SerializeField] public Image moral;
    [SerializeField] public Image gold;
    [SerializeField] public Image wood;
    [SerializeField] public Image stone;
    [SerializeField] public Image iron;

    public Button closePanel;

    public TextMeshProUGUI towerName;
    public TextMeshProUGUI description;
    public TextMeshProUGUI notes;
    public TextMeshProUGUI maxRankVar;
    public TextMeshProUGUI maxUpgradeVar;
    public TextMeshProUGUI damageVar;
    public TextMeshProUGUI rangeVar;
    public TextMeshProUGUI firerateVar;
    public TextMeshProUGUI armorVar;
    public TextMeshProUGUI healthVar;
    public TextMeshProUGUI fireResistanceVar;
    public TextMeshProUGUI buildingTimeVar;
    public TextMeshProUGUI moralVar;
    public TextMeshProUGUI penetrationVar;
    public TextMeshProUGUI goldVar;
    public TextMeshProUGUI woodVar;
    public TextMeshProUGUI stoneVar;
    public TextMeshProUGUI ironVar;

    public Button upgrade1;
    public Button upgrade2;

    public Image upgrade1_img;
    public Image upgrade2_img;

    /// <summary>
    /// Its order sk1..sk5 must match the slot index used when filling skills and the numeric names
    /// "0".."4" that the hover handler parses.
    /// </summary>
    public List<Image> abilitiesList;
    /// <summary>
    /// Maps each slot index to the ability shown there. It is cleared on every open and refilled
    /// only for non-Magic towers, so for Magic towers it stays empty.
    /// </summary>
    private Dictionary<int, TowerAbilityIDs> indexAbilities;
    private Dictionary<string, RectTransform> specialAbilities;

    /// <summary>
    /// Upgrade names from the last opened tower, used as keys into
    /// MainBuildingManager._mbm.towerStatistics and the icon sprite tables. The buttons read index
    /// 0 and 1.
    /// </summary>
    public List<string> towerUpgrades;
    /// <summary>
    /// Both this field and ownerTower hold the last opened tower. Upgrade tooltips read this one
    /// and skill tooltips read ownerTower.
    /// </summary>
    public TowerStats tower;
    public TowerStats ownerTower;

    /// <summary>
    /// True while shown. It stops a second pause and a second dark panel when an upgrade is opened
    /// from inside the panel.
    /// </summary>
    public bool open;

    /// <summary>
    /// Clearing open here makes the next OpenTowerEncyclopediaPanel pause the game and open the
    /// dark panel again.
    /// </summary>
    public void ClosePanel()
    {
        GUIManager.GUIMain.ttp.HideTooltip();
        gameObject.SetActive(false);
        darkPanel.Close();
        SpeedManager._sm.towerEncyclopediaPanelOpen = false;
        SpeedManager._sm.SystemUnpause();
        open = false;
    }

    private void Start()
    {
        // Puts the panel at a fixed offset from its anchor.
        gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 35f);
        specialAbilities = new Dictionary<string, RectTransform>();

        closePanel.onClick.AddListener(() => {
            ClosePanel();
        });

        towerUpgrades = new List<string>();

        // The lambdas read towerUpgrades at click time, not at registration, so they follow the
        // tower that was last opened. Each button is visible only when its index exists.
        upgrade1.onClick.AddListener(() => {
            OpenUpgrade(MainBuildingManager._mbm.towerStatistics[this.towerUpgrades[0]]);
        });

        upgrade2.onClick.AddListener(() => {
            OpenUpgrade(MainBuildingManager._mbm.towerStatistics[this.towerUpgrades[1]]);
        });

        abilitiesList = new List<Image>();
        abilitiesList.Add(this.sk1);
        abilitiesList.Add(this.sk2);
        abilitiesList.Add(this.sk3);
        abilitiesList.Add(this.sk4);
        abilitiesList.Add(this.sk5);

        indexAbilities = new Dictionary<int, TowerAbilityIDs>();

        // Start runs only once the object has been active, so this registration and the hide that
        // follows happen the first time the panel is enabled.
        GUIManager.GUIMain.towerEnGUI = this;
        gameObject.SetActive(false);

        // The hover handler picks its tooltip by each tracked object's name, so renaming these
        // scene objects changes which case they hit.
        MouserPointerHandler.mph.AddMouseTracker(this.damage.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.firerate.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.range.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.fireResistance.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.armor.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.health.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.penetration.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.moral.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.buildingTime.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.maxRank.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.maxUpgrade.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.gold.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.wood.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.stone.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.iron.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.sk1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.sk2.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.sk3.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.sk4.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.sk5.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.upgrade1.gameObject, OnPointerEnter, OnPointerExit);
        MouserPointerHandler.mph.AddMouseTracker(this.upgrade2.gameObject, OnPointerEnter, OnPointerExit);
    }

    /// <summary>
    /// Re-fills the same panel with the upgrade's stats. Because open is already true, this adds no
    /// second pause and no second dark panel.
    /// </summary>
    public void OpenUpgrade(TowerStats tower)
    {
        this.OpenTowerEncyclopediaPanel(tower);
    }

    public void OpenTowerEncyclopediaPanel(TowerStats tower)
    {
        this.tower = tower;
        // Clears any tooltip left over from the previous tower. The exit handler ignores its
        // argument, so null is accepted.
        this.OnPointerExit(null);

        gameObject.SetActive(true);

        ownerTower = tower;

        towerUpgrades = tower.upgrades;

        //UPGRADES DISPLAY & STATISTICS
        if (towerUpgrades.Count == 0)
        {
            // With zero upgrades both buttons are hidden, with one only the first is shown, and
            // with two or more only the first two get buttons.
            upgrade1.gameObject.SetActive(false);
            upgrade2.gameObject.SetActive(false);
        }
        else if(towerUpgrades.Count == 1)
        {
            upgrade1.gameObject.SetActive(true);
            upgrade1_img.sprite  = GUIManager.GUIMain.towerIconsSprites[towerUpgrades[0]];
            upgrade2.gameObject.SetActive(false);
        }
        else
        {
            upgrade1.gameObject.SetActive(true);
            upgrade2.gameObject.SetActive(true);
            upgrade1_img.sprite = GUIManager.GUIMain.towerIconsSprites[towerUpgrades[0]];
            upgrade2_img.sprite = GUIManager.GUIMain.towerIconsSprites[towerUpgrades[1]];
        }

        //TOWER STATISTICS DISPLAY

        portrait.sprite = GUIManager.GUIMain.towerIconsSprites[tower.name];

        // All slots are hidden first so a tower with fewer skills does not keep icons from the
        // tower shown before.
        sk1.gameObject.SetActive(false);
        sk2.gameObject.SetActive(false);
        sk3.gameObject.SetActive(false);
        sk4.gameObject.SetActive(false);
        sk5.gameObject.SetActive(false);

        // Non-Magic towers use localization keys with " Tower" added, so a tower named X reads "X
        // Tower", "X Tower_DESC" and notes "X Tower_0", "X Tower_1". Magic towers use the bare
        // name. Only the count of tower.notes is used, and the text comes from localization.
        string notesText = "";
        if (tower.category != "Magic")
        {
            towerName.text = LocalizationManager.GetTranslation(tower.name + " Tower");
            description.text = LocalizationManager.GetTranslation(tower.name + " Tower_DESC");
            for (int i = 0; i < tower.notes.Count; i++)
            {
                notesText = notesText + " • " + LocalizationManager.GetTranslation(tower.name + " Tower" + "_" + i) + "\n";
            }
        }
        else
        {
            towerName.text = LocalizationManager.GetTranslation(tower.name);
            description.text = LocalizationManager.GetTranslation(tower.name + "_DESC");
            for (int i = 0; i < tower.notes.Count; i++)
            {
                notesText = notesText + " • " + LocalizationManager.GetTranslation(tower.name + "_" + i) + "\n";
            }
        }
        notes.text = notesText;

        // Every stat stays 0 unless MapManager.mm exists. Only then are the values fetched from
        // MainBuildingManager, and otherwise an error is logged and the zeros are shown.
        int damageValue = 0;
        float rangeValue = 0;
        float fireRateValue = 0;
        int fireResistanceValue = 0;
        int armorValue = 0;
        int healthValue = 0;
        int moralValue = 0;
        float buildingTimeValue = 0;
        int penetrationValue = 0;

        if(MapManager.mm != null)
        {
            damageValue = MainBuildingManager._mbm.TS_Damage(tower.name);
            rangeValue = MainBuildingManager._mbm.TS_Range(tower.name);
            fireRateValue = MainBuildingManager._mbm.TS_Firerate(tower.name);
            fireResistanceValue = MainBuildingManager._mbm.TS_FireResistance(tower.name);
            armorValue = MainBuildingManager._mbm.TS_Armor(tower.name);
            healthValue = MainBuildingManager._mbm.TS_Health(tower.name);
            moralValue = MainBuildingManager._mbm.TS_Morale(tower.name);
            buildingTimeValue = MainBuildingManager._mbm.TS_BuildingTime(tower.name);
            penetrationValue = MainBuildingManager._mbm.TS_Penetration(tower.name);
        }
        else
        {
            Debug.LogError("Need to integrate the tech modifiers into the encyclopedia when not in battle");
        }

        // The fire-rate value is treated as the time between shots and shown inverted, so 0.5
        // displays as "2/s". Scouts show "-" for both damage and fire rate.
        if(tower.category != "Scout")
        {
            damageVar.text = damageValue.ToString("#");
            firerateVar.text = (1 / fireRateValue).ToString("#.##") + "/s";
        }
        else
        {
            damageVar.text = "-";
            firerateVar.text = "-";
        }

        // Overrides the damage text set just above, while Magic towers keep their fire-rate
        // number.
        if(tower.category == "Magic")
        {
            damageVar.text = "-";
        }

        rangeVar.text = rangeValue.ToString("#.#");
        fireResistanceVar.text = fireResistanceValue.ToString();

        // The base tower.penetration decides whether the stat appears, but the text shows the
        // fetched penetrationValue.
        if(tower.penetration == 0)
        {
            penetrationVar.text = "-";
        }
        else
        {
            penetrationVar.text = penetrationValue.ToString();
        }

        armorVar.text = armorValue + "/-";
        healthVar.text = healthValue.ToString();
        moralVar.text = moralValue.ToString();
        // The displayed time is five times the fetched value, so 2.4 becomes "12".
        buildingTimeVar.text = (5 * buildingTimeValue).ToString("#.#");

        // In battle the costs come from the MainBuildingManager array in the order gold, wood,
        // stone, iron. Otherwise each base cost is scaled by one plus a modifier from
        // TechnologyManager, or from ArcadeTechManager when that is absent, so 100 gold with a
        // modifier of -0.2 shows 80.
        if (MapManager.mm != null)
        {
            int[] towerCost = MainBuildingManager._mbm.TowerCost(tower.name);
            goldVar.text = towerCost[0].ToString();
            woodVar.text = towerCost[1].ToString();
            stoneVar.text = towerCost[2].ToString();
            ironVar.text = towerCost[3].ToString();
        }
        else if(TechnologyManager.techCtrl != null)
        {
            goldVar.text = (tower.GoldCost() * (1 + TechnologyManager.techCtrl.TowerBuildingCostsModifier ())).ToString();
            woodVar.text = (tower.WoodCost() * (1 + TechnologyManager.techCtrl.TowerBuildingCostsModifier ())).ToString();
            stoneVar.text = (tower.StoneCost() * (1 + TechnologyManager.techCtrl.TowerBuildingCostsModifier ())).ToString();
            ironVar.text = (tower.IronCost() * (1 + TechnologyManager.techCtrl.TowerBuildingCostsModifier ())).ToString();
        } else{
            goldVar.text = (tower.GoldCost() * (1 + ArcadeTechManager._atm.TowerBuildingCostsModifier ())).ToString();
            woodVar.text = (tower.WoodCost() * (1 + ArcadeTechManager._atm.TowerBuildingCostsModifier ())).ToString();
            stoneVar.text = (tower.StoneCost() * (1 + ArcadeTechManager._atm.TowerBuildingCostsModifier ())).ToString();
            ironVar.text = (tower.IronCost() * (1 + ArcadeTechManager._atm.TowerBuildingCostsModifier ())).ToString();
        }

        // Loads the category icon from Resources. The Scout category uses the path
        // "Categories/Scouts", and an unknown category keeps the previous sprite. The hover
        // handler later uses this sprite's name as a tooltip key.
        switch (tower.category)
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
                break;
            default:
                break;
        }

        //MAX TOWER RANK & UPGRADE LEVEL
        switch (tower.towerType)
        {
            // The towerType letter sets fixed maxima. 'B' gives rank 3 and upgrades 2 (5 for
            // Scouts), 'I' gives rank 5 and upgrades 4, and 'A' gives rank 10 and upgrades 5. Any
            // other letter leaves the previous text.
            case 'B':
                if (tower.name == "Scouts")
                {
                    maxUpgradeVar.text = "5";
                }
                else
                {
                    maxUpgradeVar.text = "2";
                }
                maxRankVar.text = "3";
                break;
            case 'I':
                maxUpgradeVar.text = "4";
                maxRankVar.text = "5";
                break;
            case 'A':
                maxUpgradeVar.text = "5";
                maxRankVar.text = "10";
                break;
            default:
                break;
        }

        //VISIBLE TOWER SKILLS
        indexAbilities.Clear();
        int index = 0;

        // Among Magic towers only Temple (two slots) and Battle Temple (five slots) show skills,
        // taken in order from GeneralMagicManager's temple ability names. No indexAbilities
        // entries are added, so their tooltips use the raw slot number.
        if (tower.category == "Magic")
        {
            if (tower.name == "Temple")
            {
                sk1.gameObject.SetActive(true);
                sk1.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[0]];
                sk2.gameObject.SetActive(true);
                sk2.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[1]];
            }

            if (tower.name == "Battle Temple")
            {
                sk1.gameObject.SetActive(true);
                sk1.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[0]];
                sk2.gameObject.SetActive(true);
                sk2.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[1]];
                sk3.gameObject.SetActive(true);
                sk3.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[2]];
                sk4.gameObject.SetActive(true);
                sk4.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[3]];
                sk5.gameObject.SetActive(true);
                sk5.sprite = GUIManager.GUIMain.templeIconSprites[GeneralMagicManager._gmm.templeAbilitiesNames[4]];
            }
        }
        else
        {
            // Abilities fill slots from 0 upward in list order. Each icon is found through the
            // ability's name in TowerAbilitiesManager stats, indexed by the enum's integer value,
            // and the slot color is reset to opaque white.
            foreach (TowerAbilityIDs ability in tower.abilities)
            {
                indexAbilities.Add(index, ability);
                abilitiesList[index].sprite = GUIManager.GUIMain.abilitiesIconsSprites[TowerAbilitiesManager._manager.abilitiesStats[(int)ability].abilityName];
                abilitiesList[index].color = new Color(1, 1, 1, 1f);
                abilitiesList[index].gameObject.SetActive(true);
                index += 1;
            }
        }

        // The flag is set on every open, but the pause and the dark panel happen only when the
        // panel was closed.
        SpeedManager._sm.towerEncyclopediaPanelOpen = true;
        if(!open)
            SpeedManager._sm.SystemPause();

        if (!open)
            darkPanel.Open();
        open = true;
    }

    private void OnPointerEnter(BaseEventData dataObject)
    {

    }

    /// <summary>
    /// Hides both tooltip kinds whichever object was left.
    /// </summary>
    private void OnPointerExit(GameObject hovered)
    {
        GUIManager.GUIMain.attp.HideTooltip();
        GUIManager.GUIMain.ttp.HideTooltip();
    }

    /// <summary>
    /// Names not listed here do nothing. Stat, cost and limit objects pass fixed tooltip keys to
    /// ttp, and "Category" passes the current category sprite's name.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        string name = hovered.name;
        switch (name)
        {
            case "Damage":
                GUIManager.GUIMain.ttp.SetTooltip("Damage");
                break;
            case "Range":
                GUIManager.GUIMain.ttp.SetTooltip("Range");
                break;
            case "FireRate":
                GUIManager.GUIMain.ttp.SetTooltip("Fire Rate");
                break;
            case "Armor":
                GUIManager.GUIMain.ttp.SetTooltip("Armor");
                break;
            case "Health":
                GUIManager.GUIMain.ttp.SetTooltip("Health");
                break;
            case "BuildingTime":
                GUIManager.GUIMain.ttp.SetTooltip("Construction time");
                break;
            case "Penetration":
                GUIManager.GUIMain.ttp.SetTooltip("Penetration");
                break;
            case "FireResistance":
                GUIManager.GUIMain.ttp.SetTooltip("Fire resistance");
                break;
            case "Moral":
                GUIManager.GUIMain.ttp.SetTooltip("Morale");
                break;
            case "Category":
                GUIManager.GUIMain.ttp.SetTooltip(category.sprite.name);
                break;
            case "Rank":
                GUIManager.GUIMain.ttp.SetTooltip("Maximum tower rank");
                break;
            case "Upgrade":
                GUIManager.GUIMain.ttp.SetTooltip("Maximum upgrades level");
                break;
            case "Gold":
                GUIManager.GUIMain.ttp.SetTooltip("Gold cost");
                break;
            case "Wood":
                GUIManager.GUIMain.ttp.SetTooltip("Wood cost");
                break;
            case "Stone":
                GUIManager.GUIMain.ttp.SetTooltip("Stone cost");
                break;
            case "Iron":
                GUIManager.GUIMain.ttp.SetTooltip("Iron cost");
                break;
            case "Upgrade1":
                // Only the two upgrade cases check tooltipsEnabled. Their keys follow the same "
                // Tower" naming rule as the localized title.
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if(tower.category != "Magic")
                        GUIManager.GUIMain.ttp.SetTooltip(towerUpgrades[0] + " Tower");
                    else
                        GUIManager.GUIMain.ttp.SetTooltip(towerUpgrades[0]);
                }
                break;
            case "Upgrade2":
                if (GUIManager.GUIMain.tooltipsEnabled)
                {
                    if(tower.category != "Magic")
                        GUIManager.GUIMain.ttp.SetTooltip(towerUpgrades[1] + " Tower");
                    else
                        GUIManager.GUIMain.ttp.SetTooltip(towerUpgrades[1]);
                }
                break;
            case "1":
            case "2":
            case "3":
            case "4":
            case "0":
                // Skill slots parse their own object name as a slot index. Non-Magic towers look
                // the ability up in indexAbilities, and Magic towers pass the index straight to
                // attp.
                if (ownerTower.category != "Magic")
                    GUIManager.GUIMain.attp.SetTooltip(indexAbilities[int.Parse(hovered.name)]);
                else
                    GUIManager.GUIMain.attp.SetTooltip(int.Parse(hovered.name));
                break;
            case "CloseButton":
                GUIManager.GUIMain.ttp.SetTooltip("Close");
                break;
        }
    }

    private void Update()
    {
    }
}
