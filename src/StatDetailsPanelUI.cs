/*
 * Shows a popup that breaks one province statistic into its base value, its total modifier and a
 * list of individual modifier rows. Init must run first: it builds a pool of modifier rows from
 * children tagged "Modifier", hooks up the close button and hover tooltips, and hides the panel.
 * OpenStatPanel reads the numbers through ProvinceAccess.pa and the province's stored modifiers,
 * fills the texts, sizes the modifier list and sets TacticalGUIManager.tgm.statDetailsPanelOpen.
 * ClosePanel undoes those steps, and the pointer handlers and Update drive the shared tooltip on
 * TacticalGUIManager.tgm.mmttp.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;
using System.Linq;

public class StatDetailsPanelUI : MonoBehaviour
{
    /// <summary>
    /// Dimming overlay that is opened with the panel and closed again in ClosePanel.
    /// </summary>
    public DarkPanelManager darkPanel;

    public TextMeshProUGUI statName;
    public TextMeshProUGUI statTotal;
    public TextMeshProUGUI statBasicValue;
    public TextMeshProUGUI totalModifier;
    public Image statIcon;

    /// <summary>
    /// Name of the statistic last passed to OpenStatPanel, such as "Food" or "Gold production".
    /// </summary>
    public string stat;

    public RectTransform modifiersPanel;
    /// <summary>
    /// Pool of modifier rows built once in Init; OpenStatPanel hides them all, then fills them in
    /// list order for each modifier it shows.
    /// </summary>
    public List<Modifier> modifiers;

    /// <summary>
    /// Maps display names to Stat enum values; "Rebellion" maps to Stat.Rebels and "Research" to
    /// Stat.Progress.
    /// </summary>
    public Dictionary<string, int> statIndices;

    /// <summary>
    /// Starvation warning icon, enabled only for Food when production is below the required amount.
    /// </summary>
    public Image starvation;

    public TextMeshProUGUI baseValueDef;
    public TextMeshProUGUI totalModifierDef;
    /// <summary>
    /// The two optional extra lines; OpenStatPanel shows or hides them by toggling each text's
    /// parent object.
    /// </summary>
    public TextMeshProUGUI varText01;
    public TextMeshProUGUI varText01_def;
    public TextMeshProUGUI varText02;
    public TextMeshProUGUI varText02_def;


    public TextMeshProUGUI description;

    public Button closePanel;
    public Animator closePanelAnimator;
    /// <summary>
    /// Reset to false by ClosePanel and read by Update to choose the info tooltip text.
    /// </summary>
    public bool descriptionOpen = false;
    public bool onInfoButton = false;

    /// <summary>
    /// Sets up lookups and UI references and must run before OpenStatPanel, which indexes into the
    /// modifiers list that is filled here.
    /// </summary>
    public void Init()
    {

        statIndices = new Dictionary<string, int>();
        statIndices.Add("Gold", (int)Stat.Gold);
        statIndices.Add("Wood", (int)Stat.Wood);
        statIndices.Add("Stone", (int)Stat.Stone);
        statIndices.Add("Iron", (int)Stat.Iron);
        statIndices.Add("Attack", (int)Stat.Attack);
        statIndices.Add("Defense", (int)Stat.Defense);
        statIndices.Add("Espionage", (int)Stat.Espionage);
        statIndices.Add("Authority", (int)Stat.Authority);
        statIndices.Add("Rebellion", (int)Stat.Rebels);
        statIndices.Add("Happiness", (int)Stat.Happiness);
        statIndices.Add("Population", (int)Stat.Population);
        statIndices.Add("Food", (int)Stat.Food);
        statIndices.Add("Research", (int)Stat.Progress);

        modifiers = new List<Modifier>();
        // GetComponentsInChildren returns the hierarchy in depth-first order, so rows are pooled
        // in the order they appear under the panel.
        RectTransform[] rectsInChild = gameObject.GetComponentsInChildren<RectTransform>();

        foreach (RectTransform r in rectsInChild)
        {
            if (r.gameObject.tag == "Modifier")
            {
                Modifier m = new Modifier();

                m.uiElement = r;

                // Parts of a row are found by child name; a row lacking a "Cause", "Value" or
                // "UpIcon" child keeps a null field for that part.
                RectTransform[] rects2 = r.GetComponentsInChildren<RectTransform>();
                foreach (RectTransform r2 in rects2)
                {
                    switch (r2.name)
                    {
                        case "Cause":
                            m.cause = r2.GetComponent<TextMeshProUGUI>();
                            break;
                        case "Value":
                            m.value = r2.GetComponent<TextMeshProUGUI>();
                            break;
                        case "UpIcon":
                            m.icon = r2.GetComponent<Image>();
                            break;

                    }
                }

                modifiers.Add(m);
                // Pooled rows start hidden and are only shown by OpenStatPanel for nonzero
                // modifiers.
                m.uiElement.gameObject.SetActive(false);

            }
        }
        closePanel.onClick.AddListener(() => { ClosePanel(); });

        // Both tracked objects report to the same handlers, which tell them apart by GameObject
        // name ("CloseButton" and "Starvation"), so those names must match.
        MouserPointerHandler.mph.AddMouseTracker(closePanel.gameObject, OnPointerEnter, OnPointerExit);


        MouserPointerHandler.mph.AddMouseTracker(starvation.gameObject.gameObject, OnPointerEnter, OnPointerExit);

        this.gameObject.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 42);
        // Panel stays inactive until OpenStatPanel activates it.
        gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Fills the panel for one statistic of one province; stat must equal one of the case labels,
    /// otherwise statInt and modifierValue stay 0 and the icon and totals keep their previous
    /// values.
    /// </summary>
    public void OpenStatPanel(int province, string stat)
    {


        this.stat = stat;
        gameObject.SetActive(true);
        TacticalGUIManager.tgm.statDetailsPanelOpen = true;
        statName.text  = I2.Loc.LocalizationManager.GetTranslation(stat) + ":";
        int statInt = 0;
        int modifierValue = 0;

        // The panel is reused between stats, so the optional lines, the starvation icon and the
        // two labels that Population overwrites are reset to their defaults first.
        varText01.transform.parent.gameObject.SetActive(false);
        varText02.transform.parent.gameObject.SetActive(false);
        starvation.enabled = false;
        baseValueDef.text = I2.Loc.LocalizationManager.GetTranslation("Base value:");
        totalModifierDef.text = I2.Loc.LocalizationManager.GetTranslation("Modifiers:");

        switch (stat)
        {
            case "Gold production":
                statInt = (int)Stat.Gold;
                statIcon.sprite = Ico._i.resources["Gold"];

                // Three outcomes: a governor whose loyalty is not revealed shows the fake base and
                // the modifier without corruption, a revealed governor shows the real base and the
                // modifier with corruption, and no governor shows the real base without
                // corruption.
                if (ProvinceAccess.pa.GetGovernor(province) != null)
                {

                    if (ProvinceAccess.pa.GetGovernor(province).loyaltyRevealed == false)
                    {
                        statTotal.text = ProvinceAccess.pa.GetGoldProduction(province) + "/t.";
                        statBasicValue.text = ProvinceAccess.pa.GetGoldFakeBase(province).ToString();
                        modifierValue = ProvinceAccess.pa.GetModifierGoldWithoutCorruption(province);
                        varText01.text = ProvinceAccess.pa.GetGoldFakeBase(province).ToString();
                    }
                    else
                    {
                        statTotal.text = ProvinceAccess.pa.GetGoldProduction(province) + "/t.";
                        statBasicValue.text = ProvinceAccess.pa.GetBaseGold(province).ToString();
                        modifierValue = ProvinceAccess.pa.GetModifierGoldWithCorruption(province);
                        varText01.text = ProvinceAccess.pa.GetBaseGold(province).ToString();
                    }
                }
                else
                {
                    statTotal.text = ProvinceAccess.pa.GetGoldProduction(province) + "/t.";
                    statBasicValue.text = ProvinceAccess.pa.GetBaseGold(province).ToString();
                    modifierValue = ProvinceAccess.pa.GetModifierGoldWithoutCorruption(province);
                    varText01.text = ProvinceAccess.pa.GetBaseGold(province).ToString();
                }




                varText01.transform.parent.gameObject.SetActive(true);
                varText02.transform.parent.gameObject.SetActive(true);
                varText01_def.text = I2.Loc.LocalizationManager.GetTranslation("Gold production:");
                // Gold from resources is shown in parentheses on the second extra line, next to
                // the base on the first.
                varText02.text = "(" + ProvinceAccess.pa.GetGoldFromResources(province).ToString() + ")";
                varText02_def.text = I2.Loc.LocalizationManager.GetTranslation("(From resources: )");


                break;
            case "Wood production":
                statInt = (int)Stat.Wood;
                statIcon.sprite = Ico._i.resources["Wood"];
                statTotal.text = ProvinceAccess.pa.GetWoodProduction(province) + "/t.";
                statBasicValue.text = ProvinceAccess.pa.GetBaseWoodProduction(province).ToString();
                modifierValue = ProvinceAccess.pa.GetWoodProductionModifierAsPercentage(province);
                break;
            case "Stone production":
                statInt = (int)Stat.Stone;
                statIcon.sprite = Ico._i.resources["Stone"];
                statTotal.text = ProvinceAccess.pa.GetStoneProduction(province) + "/t.";
                statBasicValue.text = ProvinceAccess.pa.GetBaseStoneProduction(province).ToString();
                modifierValue = ProvinceAccess.pa.GetStoneProductionModifierAsPercentage(province);
                break;
            case "Iron production":
                statInt = (int)Stat.Iron;
                statIcon.sprite = Ico._i.resources["Iron"];
                statTotal.text = ProvinceAccess.pa.GetIronProduction(province) + "/t.";
                statBasicValue.text = ProvinceAccess.pa.GetBaseIronProduction(province).ToString();
                modifierValue = ProvinceAccess.pa.GetIronProductionModifierAsPercentage(province);
                break;
            case "Attack":
                statInt = (int)Stat.Attack;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetAttack(province) + "%";
                statBasicValue.text = ProvinceAccess.pa.GetBaseAttack(province).ToString();
                // Attack and Defense add the governor's modifier to the province modifier;
                // Espionage takes the governor part from the province's governorEspionage field.
                modifierValue = ProvinceAccess.pa.GetAttackModifier(province) + ProvinceAccess.pa.GetGovernorAttackModifier(province);
                break;
            case "Defense":
                statInt = (int)Stat.Defense;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetDefense(province) + "%";
                statBasicValue.text = ProvinceAccess.pa.GetBaseDefense(province).ToString();
                modifierValue = ProvinceAccess.pa.GetDefenseModifier(province) + ProvinceAccess.pa.GetGovernorDefenseModifier(province);
                break;
            case "Espionage":
                statInt = (int)Stat.Espionage;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetEspionage(province) + "%";
                statBasicValue.text = ProvinceAccess.pa.GetBaseEspionage(province).ToString();
                modifierValue = ProvinceAccess.pa.GetEspionageModifier(province)+GameDataManager._gm.GetProvince(province).governorEspionage;
                break;
            case "Authority":
                statInt = (int)Stat.Authority;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetAuthority(province) + "%";
                statBasicValue.text = ProvinceAccess.pa.GetBaseAuthority(province).ToString();
                modifierValue = ProvinceAccess.pa.GetAuthorityModifier(province);
                break;
            case "Rebellion":
                statInt = (int)Stat.Rebels;
                statIcon.sprite = Ico._i.provinceStats[stat];
                // Rebellion picks the modifier with corruption whenever a governor exists, without
                // checking loyaltyRevealed as Gold does.
                if (ProvinceAccess.pa.GetGovernor(province) != null)
                {
                    statTotal.text = ProvinceAccess.pa.GetRebelliousActivity(province) + "%";
                    statBasicValue.text = ProvinceAccess.pa.GetBaseRebelliousActivity(province).ToString();
                    modifierValue = ProvinceAccess.pa.GetModifierRebelliousActivityWithCorruption(province);
                }
                else
                {
                    statTotal.text = ProvinceAccess.pa.GetRebelliousActivity(province) + "%";
                    statBasicValue.text = ProvinceAccess.pa.GetBaseRebelliousActivity(province).ToString();
                    modifierValue = ProvinceAccess.pa.GetModifierRebelliousActivityWithoutCorruption(province);
                }
                    break;
            case "Happiness":
                statInt = (int)Stat.Happiness;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetHappiness(province) + "%";
                statBasicValue.text = ProvinceAccess.pa.GetBaseHappiness(province).ToString();
                modifierValue = ProvinceAccess.pa.GetHappinessModifier(province);
                break;
            case "Population":
                statInt = (int)Stat.Population;

                // Population reuses the base and modifier lines as current population and required
                // food, and writes totalModifier itself instead of a percentage.
                baseValueDef.text = I2.Loc.LocalizationManager.GetTranslation("Current population:");
                totalModifierDef.text = I2.Loc.LocalizationManager.GetTranslation("Required food:");
                totalModifier.text = ProvinceAccess.pa.GetRequiredFoodProduction(province).ToString();

                statIcon.sprite = Ico._i.provinceStats[stat];
                // Shown as current over maximum, e.g. 120 and 200 give "120/200".
                statTotal.text = ProvinceAccess.pa.GetPopulation(province) + "/" + ProvinceAccess.pa.GetMaxPopulation(province);
                statBasicValue.text = ProvinceAccess.pa.GetPopulation(province).ToString();

                varText01.transform.parent.gameObject.SetActive(true);
                varText02.transform.parent.gameObject.SetActive(true);
                varText01_def.text = I2.Loc.LocalizationManager.GetTranslation("Minimum population:");
                varText01.text = ProvinceAccess.pa.GetMinPopulation(province).ToString();
                varText02_def.text = I2.Loc.LocalizationManager.GetTranslation("Maximum population:");
                varText02.text = ProvinceAccess.pa.GetMaxPopulation(province).ToString();

                break;
            case "Food":
                statInt = (int)Stat.Food;

                statIcon.sprite = Ico._i.provinceStats[stat];
                // Total reads as production then required amount in parentheses, e.g. 8 and 10
                // give "8(10)".
                statTotal.text = ProvinceAccess.pa.GetFoodProduction(province)+"("+ ProvinceAccess.pa.GetRequiredFoodProduction(province) + ")";
                statBasicValue.text = ProvinceAccess.pa.GetBaseFoodProduction(province).ToString();

                varText01.transform.parent.gameObject.SetActive(true);
                varText01_def.text = I2.Loc.LocalizationManager.GetTranslation("From natural resources:");
                varText01.text = ProvinceAccess.pa.GetFoodFromResources(province).ToString();
                varText02.transform.parent.gameObject.SetActive(true);
                varText02_def.text = I2.Loc.LocalizationManager.GetTranslation("Total food production:");
                varText02.text = ProvinceAccess.pa.GetBaseFoodProduction(province).ToString();


                // With those numbers 8 < 10 so the starvation icon is enabled; equal values leave
                // it off.
                if (ProvinceAccess.pa.GetFoodProduction(province) < ProvinceAccess.pa.GetRequiredFoodProduction(province)) 
                {
                    starvation.enabled = true;

                }

                modifierValue = ProvinceAccess.pa.GetFoodModifierPercentage(province);
                break;
            case "Research":
                statInt = (int)Stat.Progress;
                statIcon.sprite = Ico._i.provinceStats[stat];
                statTotal.text = ProvinceAccess.pa.GetResearch(province) + "/t.";
                statBasicValue.text = ProvinceAccess.pa.GetBaseResearch(province).ToString();
                modifierValue = ProvinceAccess.pa.GetEffectiveResearchModifier(province);
                break;
        }
        // The description text is looked up under the stat name with "_Desc" appended.
        description.text = I2.Loc.LocalizationManager.GetTranslation(stat+"_Desc");
        // For any other statInt the modifier is shown as a signed percentage; for 10 and 12
        // totalModifier is not written here.
        if (statInt != 10 && statInt != 12) // represent the two stats that are asolute and not percentages
            {
                // Negative values already carry their minus sign, so only non-negative ones get
                // "+": -5 shows "-5%", 0 shows "+0%".
                if (modifierValue < 0)
                {
                    totalModifier.text = modifierValue + "%";
                }
                else
                {
                    totalModifier.text = "+" + modifierValue + "%";
                }
            }
        int index = 0;
        foreach(Modifier m in modifiers)
        {
           
            // Every row is hidden first so rows from a previous stat do not linger.
            m.uiElement.gameObject.SetActive(false);
            // Scale is reset because the arrow flip below negates the current y scale; without
            // this a row would flip again on each opening.
            m.icon.transform.localScale = new Vector3(1, 1, 1);
        }
        // Starts empty, so stats that skip the lookup below still go through the guards step and
        // the row loop with no stored modifiers.
        Dictionary<string, ModifierToStatistic> modifiersForStatistic = new Dictionary<string, ModifierToStatistic>();

        if(statInt != (int)StatToChange.Population)
        {
            // Copies the stored modifiers for this stat into a new dictionary, so adding "Guards"
            // below does not touch the province's own collection.
            modifiersForStatistic = GameDataManager._gm.GetProvince(province).modifiers.GetModifiers(statInt).ToDictionary(x => x.Key, x => x.Value); ;
        }

        // A guards row is added only for Attack, Defense and Authority, and only when
        // GuardsModifier is nonzero.
        int gms = ProvinceAccess.pa.GuardsModifier(province);
        if(gms != 0)
        {
            if (stat == "Attack")
            {
                // Dictionary.Add throws if the key already exists, so the stored modifiers must
                // not already contain a "Guards" key for these stats.
                modifiersForStatistic.Add("Guards", new ModifierToStatistic(province, (int)Stat.Attack, (int)TurnModifierType.MilitaryGuards));
                modifiersForStatistic["Guards"].modifierText = I2.Loc.LocalizationManager.GetTranslation("Guards distribution");
                // Attack and Defense show MilitaryModifier as the guards value, while Authority
                // shows GuardsModifier.
                modifiersForStatistic["Guards"].modifier = ProvinceAccess.pa.MilitaryModifier(province);
            }
            if (stat == "Defense")
            {
                modifiersForStatistic.Add("Guards", new ModifierToStatistic(province, (int)Stat.Defense, (int)TurnModifierType.MilitaryGuards));
                modifiersForStatistic["Guards"].modifierText = I2.Loc.LocalizationManager.GetTranslation("Guards distribution");
                modifiersForStatistic["Guards"].modifier = ProvinceAccess.pa.MilitaryModifier(province);
            }

            if (stat == "Authority")
            {
                modifiersForStatistic.Add("Guards", new ModifierToStatistic(province, (int)Stat.Authority, (int)TurnModifierType.MilitaryGuards));
                modifiersForStatistic["Guards"].modifierText = I2.Loc.LocalizationManager.GetTranslation("Guards distribution");
                modifiersForStatistic["Guards"].modifier = ProvinceAccess.pa.GuardsModifier(province);
            }  
        }
        

        if (modifiersForStatistic != null)
        {
            foreach (ModifierToStatistic mod in modifiersForStatistic.Values)
            {
                // Governor rows are recognised by comparing the untranslated modifierText, so
                // these exact strings must match the stored texts.
                bool isGovernor = mod.modifierText == "Disloyal governor" || mod.modifierText == "Loyal governor";
                bool isCorruption = mod.modifierText == "Governor corruption";

                // Governor and corruption rows are hidden while the governor's loyalty is
                // unrevealed, matching the fake base shown for Gold.
                bool showCorruptionModifiers = true;
                if (isGovernor && ProvinceAccess.pa.GetGovernor(province) != null&& ProvinceAccess.pa.GetGovernor(province).loyaltyRevealed == false)
                {
                    showCorruptionModifiers = false;
                }
                if(isCorruption&& ProvinceAccess.pa.GetGovernor(province).loyaltyRevealed == false)
                {
                    showCorruptionModifiers = false;
                }

                int modifierValueToShow = mod.modifier;
                if (showCorruptionModifiers)
                {
                    // Each nonzero modifier takes the next pooled row at position index, so the
                    // shown modifiers must not outnumber the rows found in Init.
                    if (modifierValueToShow != 0)
                    {
                        modifiers[index].uiElement.gameObject.SetActive(true);
                        string sign = "";
                        string perc = "";
                        modifiers[index].cause.text = I2.Loc.LocalizationManager.GetTranslation(mod.modifierText);
                        // Rows read as percentages except for statInt 12, which uses the per-turn
                        // suffix "/t.".
                        if (statInt != 12)
                        {
                            perc = "%";
                        }
                        else
                        {
                            perc = "/t.";
                        }
                        if (modifierValueToShow > 0)
                        {
                            modifiers[index].icon.enabled = true;
                            sign = "+";
                            // For statInt 8 the arrows are swapped: a positive value gets the
                            // malus arrow flipped upside down and a negative one the bonus arrow
                            // flipped.
                            if (statInt != 8) modifiers[index].icon.sprite = Ico._i.bonusArrow;
                            else
                            {
                                modifiers[index].icon.sprite = Ico._i.malusArrow;
                                modifiers[index].icon.transform.localScale = new Vector3(1, -modifiers[index].icon.transform.localScale.y, 1);
                            }
                        }
                        else
                        {
                            modifiers[index].icon.enabled = true;
                            sign = "";
                            if (statInt != 8) modifiers[index].icon.sprite = Ico._i.malusArrow;
                            else
                            {
                                modifiers[index].icon.sprite = Ico._i.bonusArrow;
                                modifiers[index].icon.transform.localScale = new Vector3(1, -modifiers[index].icon.transform.localScale.y, 1);
                            }
                        }
                        // proportionalModifier equal to -1000 means the raw modifier is printed;
                        // any other value is printed instead, e.g. modifier 5 with -1000 on a
                        // percentage stat gives "+5%".
                        if (mod.proportionalModifier == -1000)
                        {
                            modifiers[index].value.text = sign + mod.modifier + perc;
                        }
                        else
                        {
                            modifiers[index].value.text = sign + mod.proportionalModifier + perc;
                        }

                        // Only shown rows advance index, which later sets the list height.
                        index++;
                    }
                    else
                    {
                        modifiers[index].uiElement.gameObject.SetActive(false);
                    }
                }
                
            }
        }
        

        if (index > 0)
        {
            // Each row takes 30 units plus 10 of padding: 3 rows give a height of 100; with no
            // rows the list collapses to 0.
            modifiersPanel.sizeDelta = new Vector2(modifiersPanel.sizeDelta[0], index * 30+10);
        }
        else
        {
            modifiersPanel.sizeDelta = new Vector2(modifiersPanel.sizeDelta[0], 0);
        }
        if(gameObject.GetComponent<Canvas>()!= null)
        {
            // overrideSorting makes this Canvas use its own sorting order instead of the parent
            // canvas's.
            gameObject.GetComponent<Canvas>().overrideSorting = true;
        }
        darkPanel.Open();

    }
    /// <summary>
    /// Undoes OpenStatPanel: closes the overlay, hides the tooltip, clears the open flag and
    /// deactivates the panel.
    /// </summary>
    public void ClosePanel()
    {
        darkPanel.Close();
        descriptionOpen = false;
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        TacticalGUIManager.tgm.statDetailsPanelOpen = false;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// While the pointer is on the info button, the tooltip is set again every frame so it follows
    /// changes to descriptionOpen.
    /// </summary>
    private void Update()
    {
        if (onInfoButton)
        {
            if (descriptionOpen)
            {
                TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
            }
            else
            {
                TacticalGUIManager.tgm.mmttp.SetTooltip("Open");
            }
        }


        
    }

    /// <summary>
    /// Receives hovers from the close button and starvation icon registered in Init and dispatches
    /// by GameObject name.
    /// </summary>
    private void OnPointerEnter(GameObject hovered)
    {
        string hn = hovered.name;
        if (hn == "Starvation")
        {
            TacticalGUIManager.tgm.mmttp.SetTooltip("The population is starving!!");
        }
        if (hn == "CloseButton")
        {
            TacticalGUIManager.tgm.mmttp.SetTooltip("Close");
            closePanelAnimator.SetBool("mouseOver", true);
        }

    }

    private void OnPointerExit(GameObject hovered)
    {
  

        // Hides the tooltip for any tracked object; only the close button also resets its hover
        // animation.
        TacticalGUIManager.tgm.mmttp.HideTooltip();
        string hn = hovered.name;
        if (hn == "CloseButton")
        {
            closePanelAnimator.SetBool("mouseOver", false);
        }



    }
}

/// <summary>
/// References to the parts of one pooled modifier row, filled by Init from the row's named
/// children.
/// </summary>
public class Modifier
{
    public RectTransform uiElement;
    public Image icon;
    public TextMeshProUGUI cause;
    public TextMeshProUGUI value;
}
