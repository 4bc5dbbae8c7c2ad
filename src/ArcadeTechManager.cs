/*
 * Loads the arcade technology catalogue from an XML resource into allTechs, then answers research
 * queries and applies purchases against ArcadeManager._manager._data, the save data it reads and
 * writes. Start creates and fills allTechs before starting ArcadeUIManager's CheckResearch
 * coroutine. ResearchTech checks the prerequisite and the points, deducts the cost, and picks one
 * of the Add*Update or Unlock* helpers by category and type. It then refreshes the tech tree UI
 * and saves. CleanUpResearch resets the save data to a starter set, and the many getters return
 * the accumulated modifiers and upgrade counts, or 0 when no save data exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using UnityEngine;
using UnityEngine.UI;

public class ArcadeTechManager : MonoBehaviour
{
    /// <summary>
    /// The single live instance, assigned in Awake by the first manager to wake; later copies
    /// destroy themselves.
    /// </summary>
    public static ArcadeTechManager _atm;
    /// <summary>
    /// Catalogue keyed by technology ID; looking up an ID that is not in it throws
    /// KeyNotFoundException in every method below that indexes it directly.
    /// </summary>
    public Dictionary<string, Technology> allTechs;

    /// <summary>
    /// The first instance survives scene loads; a duplicate created by reloading a scene destroys
    /// its whole GameObject, so only one manager keeps running.
    /// </summary>
    private void Awake()
    {
        if (_atm == null)
        {
            DontDestroyOnLoad(gameObject);
            _atm = this;
        }
        else if (_atm != this)
        {
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {

        // A fresh dictionary is needed because the loader uses Add, which would throw on the IDs
        // already present if the catalogue were loaded a second time into the same dictionary.
        allTechs = new Dictionary<string, Technology>();
        LoadXMLTechnologies();
        // Started only after the catalogue is loaded, so the coroutine runs with allTechs already
        // filled.
        StartCoroutine(ArcadeUIManager._manager.CheckResearch());

    }

    public void SelfDestroy()
    {
        // Destroys the whole GameObject, not just this component.
        Destroy(gameObject);
    }

    public void LoadXMLTechnologies()
    {

        // If the resource is missing, xmlData is null and reading its text below throws
        // NullReferenceException.
        TextAsset xmlData = (TextAsset)Resources.Load("Research/Technologies");

        XmlDocument xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(xmlData.text);
        // Children of the document's first node; each child named "tech" describes one technology
        // and any other child is skipped.
        XmlNodeList root = xmlDoc.FirstChild.ChildNodes;

        // id, name, descr, type, cost and intValue are not reset per technology, so an entry that
        // lacks one of these elements keeps the previous entry's value.
        string id = "", name = "", descr = "", type = "";
        float value = -100;
        int intValue = 0, cost = 0;
        string required = "";
        bool hasMoreLevels = false;
        int[] rpCosts = new int[3];
        int[] starsCosts = new int[3];

        foreach (XmlNode techTree in root)
        {
            if (techTree.Name == "tech")
            {
                XmlNodeList techList = techTree.ChildNodes;

                // Per-technology reset: -100 marks an entry without a val element, an empty
                // required means no prerequisite, and new arrays keep one entry's level costs from
                // being written into the next entry's arrays.
                value = -100;
                required = "";
                hasMoreLevels = false;
                rpCosts = new int[3];
                starsCosts = new int[3];

                foreach (XmlNode tech in techList)
                {

                    switch (tech.Name)
                    {
                        case "id":

                            id = tech.InnerText;
                            break;

                        case "name":

                            name = tech.InnerText;
                            break;

                        case "description":

                            descr = tech.InnerText;
                            break;

                        // A nested element named "tech" holds the type text that is passed to
                        // SetDescriptors.
                        case "tech":

                            type = tech.InnerText;
                            break;
                        case "rpCost":

                            // A slash marks per-level costs: "10/20/30" sets hasMoreLevels and
                            // fills rpCosts with {10, 20, 30}, while "15" sets cost to 15. Only
                            // the first three parts are read, and "10/20" throws
                            // IndexOutOfRangeException at the third part. A non-numeric part
                            // throws FormatException.
                            string[] rpSplit = tech.InnerText.Split('/');
                            if (rpSplit.Length > 1)
                            {
                                hasMoreLevels = true;
                                for (int i = 0; i < 3; i++)
                                {
                                    rpCosts[i] = int.Parse(rpSplit[i]);
                                }

                            }
                            else
                            {
                                cost = int.Parse(tech.InnerText);
                            }

                            break;

                        case "starCost":

                            // Same format as rpCost; a single value goes to intValue. A slash in
                            // either element marks the technology as levelled.
                            string[] starsSplit = tech.InnerText.Split('/');
                            if (starsSplit.Length > 1)
                            {
                                hasMoreLevels = true;
                                for (int i = 0; i < 3; i++)
                                {
                                    starsCosts[i] = int.Parse(starsSplit[i]);
                                }

                            }
                            else
                            {
                                intValue = int.Parse(tech.InnerText);

                            }

                            break;

                        case "val":

                            // float.Parse follows the current culture, so the decimal separator
                            // accepted depends on the machine's locale.
                            value = float.Parse(tech.InnerText);
                            break;

                        case "required":

                            required = tech.InnerText;
                            break;
                    }

                }

                Technology newTech = new Technology();
                newTech.AddArcadeID(id);
                newTech.hasLevels = hasMoreLevels;
                newTech.SetDescriptors(name, descr, type);
                newTech.SetRequisite(required);
                // Levelled technologies receive the three-entry cost arrays, others the single
                // rpCost and star values.
                if (hasMoreLevels)
                {
                    newTech.SetValues(value, rpCosts, starsCosts);
                }
                else
                {
                    newTech.SetValues(value, cost, intValue);
                }

                // If two entries produce the same ID, Add throws ArgumentException and the
                // remaining entries are not loaded.
                allTechs.Add(newTech.ID, newTech);


            }

           

        }


    }

    

    /// <summary>
    /// A levelled technology counts as researched once the ability level stored under its techClass
    /// is above 0. Any other technology counts as researched when its ID is in
    /// unlockedTechnologies. Returns false when there is no ArcadeManager.
    /// </summary>
    public bool IsResearched(string ID)
    {

        if (!(ArcadeManager._manager == null))
        {

            if (allTechs[ID].hasLevels)
            {

                return (CurrentTowerAbilityLevel(ID) > 0);

            }
            else
            {

                return ArcadeManager._manager._data.unlockedTechnologies.Contains(ID);

            }

        }

        return false;

    }


    /// <summary>
    /// An empty required string means no prerequisite; otherwise the prerequisite's ID must already
    /// be in unlockedTechnologies.
    /// </summary>
    public bool HasRequisites(string ID)
    {

        if (ArcadeManager._manager._data != null)
        {

            return (allTechs[ID].required == "" || ArcadeManager._manager._data.unlockedTechnologies.Contains(allTechs[ID].required));

        }

        return false;

    }

    /// <summary>
    /// Stored research points, or 0 when no save data exists.
    /// </summary>
    public int ResearchPointsStorage()
    {

        if (ArcadeManager._manager._data != null)
        {

            return ArcadeManager._manager._data.researchPoints;

        }

        return 0;

    }

    /// <summary>
    /// Reads the level that UnlockAbilityLevel keeps under the technology's techClass; 0 when that
    /// ability has never been bought.
    /// </summary>
    public int CurrentTowerAbilityLevel(string ID)
    {

        if (ArcadeManager._manager._data.unlockedAbilities.ContainsKey(allTechs[ID].techClass))
        {

            return ArcadeManager._manager._data.unlockedAbilities[allTechs[ID].techClass];

        }

        return 0;

    }

    /// <summary>
    /// The enum value indexes abilitiesStats, and that entry's abilityName is the key into
    /// unlockedAbilities.
    /// </summary>
    public int CurrentTowerAbilityLevel(TowerAbilityIDs ID)
    {


        string abName = TowerAbilitiesManager._manager.abilitiesStats[(int)ID].abilityName;

        if (ArcadeManager._manager._data.unlockedAbilities.ContainsKey(abName))
        {

            return ArcadeManager._manager._data.unlockedAbilities[abName];

        }

        return 0;

    }

    /// <summary>
    /// Category 0, 1 and 2 map to the three trees' unlocked tiers. Any other category returns -1,
    /// which fails the UnlockedTier &gt;= tier test in CheckAffordableResearch for every technology
    /// whose tier is 0 or more.
    /// </summary>
    public int UnlockedTier(int category)
    {

        switch (category)
        {

            case 0:
                return ArcadeManager._manager._data.unlockedTierCatOne;
            case 1:
                return ArcadeManager._manager._data.unlockedTierCatTwo;
            case 2:
                return ArcadeManager._manager._data.unlockedTierCatThree;

        }

        return -1;

    }

    /// <summary>
    /// True when at least one unresearched technology lies within its category's unlocked tier and
    /// costs no more than the stored points. Example: with 50 points, a tier-2 category-1
    /// technology costing 40 qualifies once unlockedTierCatTwo is 2 or more.
    /// </summary>
    public bool CheckAffordableResearch()
    {

        int rPoints = ResearchPointsStorage();

        if (rPoints <= 0)
        {

            return false;

        }

        try
        {
            // Shortcut: when every catalogue entry appears in unlockedTechnologies by count, the
            // scan is skipped. If the comparison throws, the error is logged and the full scan
            // below still runs.
            if (allTechs.Count == ArcadeManager._manager._data.unlockedTechnologies.Count)
            {

                return false;

            }

        }
        catch (System.Exception ex)
        {

            Debug.Log("Can't check unlocked techs. " + ex);
        }


        foreach (Technology t in allTechs.Values)
        {

            if (!IsResearched(t.ID) && UnlockedTier(t.category) >= t.tier && t.rpCost <= rPoints)
            {

                return true;

            }

        }

        return false;

    }

    public void ResearchTech(string ID)
    {
        // The purchase goes through only with an ArcadeManager present, the prerequisite met (the
        // same test as HasRequisites) and enough points; otherwise nothing happens.
        if (!(ArcadeManager._manager == null) && (allTechs[ID].required == "" || ArcadeManager._manager._data.unlockedTechnologies.Contains(allTechs[ID].required)) && ResearchPointsStorage() >= allTechs[ID].rpCost)
        {

            // Points are deducted before the dispatch. A category or type outside the cases below
            // still has its cost deducted, and the UI refresh and the save still run.
            ArcadeManager._manager._data.researchPoints -= allTechs[ID].rpCost;
            switch (allTechs[ID].category)
            {
                case 0:
                    switch (allTechs[ID].type)
                    {
                        case 0:
                            AddTowerUpdate(allTechs[ID]);
                            break;
                        case 1:
                            UnlockTower(allTechs[ID]);
                            break;
                        case 2:
                            // In the first tree, type 2 is split by stat. For example, a stat of 7
                            // buys a level of a tower ability, while a stat of 3 unlocks a tower
                            // named by techClass.
                            if (allTechs[ID].stat >= 5)
                            {

                                UnlockAbilityLevel(allTechs[ID]);

                            }
                            else
                            {

                                UnlockTower(allTechs[ID]);

                            }
                            break;
                    }
                    break;
                case 1:
                    switch (allTechs[ID].type)
                    {
                        case 0:
                            AddMenUpdate(allTechs[ID]);
                            break;
                        case 1:
                            UnlockCooldownAbility(allTechs[ID]);
                            break;
                        case 2:
                            UnlockTower(allTechs[ID]);
                            break;

                    }
                    break;
                case 2:
                    switch (allTechs[ID].type)
                    {
                        case 0:
                            AddBuildingsUpdate(allTechs[ID]);
                            break;
                        case 1:
                            UnlockBuilding(allTechs[ID]);
                            break;
                        case 2:
                            // In the third tree, type 2 with stat 0 unlocks a castle tier by
                            // techName, and any other stat unlocks a castle ability.
                            if (allTechs[ID].stat == 0)
                            {

                                UnlockCastle(allTechs[ID]);

                            }
                            else
                            {

                                UnlockCastleAbility(allTechs[ID]);

                            }
                            break;

                    }
                    break;
            }



            // The UI for the bought technology's category is refreshed, then the save writes the
            // deduction and the unlock together.
            TechTreeArcadeUIManager._ttUI.UpdateArcadeTechElements(allTechs[ID].category);
            ArcadeManager._manager.SaveArcadeData();

        }

    }

    /// <summary>
    /// Resets all research progress to a starter state: tiers back to 1, no points, modifiers
    /// cleared, per-tier counters zeroed and every unlock collection replaced. It then seeds the
    /// starter content. Nothing is saved here.
    /// </summary>
    public void CleanUpResearch()
    {

        ArcadeManager._manager._data.unlockedTierCatOne = 1;
        ArcadeManager._manager._data.unlockedTierCatTwo = 1;
        ArcadeManager._manager._data.unlockedTierCatThree = 1;

        ArcadeManager._manager._data.researchPoints = 0;

        ArcadeManager._manager._data.ResetAllModifiers();

        // Five counters, one per tier from 1 to 5. The Add*Update methods index them as tier - 1,
        // and tier advancement stops at 5.
        ArcadeManager._manager._data.categoryOneUnlocked = new System.Collections.Generic.List<int>(5) { 0, 0, 0, 0, 0 };
        ArcadeManager._manager._data.categoryTwoUnlocked = new System.Collections.Generic.List<int>(5) { 0, 0, 0, 0, 0 };
        ArcadeManager._manager._data.categoryThreeUnlocked = new System.Collections.Generic.List<int>(5) { 0, 0, 0, 0, 0 };

        ArcadeManager._manager._data.unlockedTechnologies = new HashSet<string>();
        ArcadeManager._manager._data.unlockedBuildings = new HashSet<string>();
        ArcadeManager._manager._data.unlockedTowers = new HashSet<string>();
        ArcadeManager._manager._data.unlockedTowerAbilities = new HashSet<string>();
        ArcadeManager._manager._data.unlockedCooldownAbilities = new HashSet<string>();
        ArcadeManager._manager._data.unlockedCastle = new HashSet<string>();
        ArcadeManager._manager._data.unlockedCastleAbilities = new HashSet<string>();
        ArcadeManager._manager._data.unlockedAbilities = new Dictionary<string, int>();

        // Starter content: each technology ID is paired with a castle, tower or building entry, so
        // the technology counts as researched and its item as unlocked.
        ArcadeManager._manager._data.unlockedTechnologies.Add("2201");
        ArcadeManager._manager._data.unlockedCastle.Add("Village");

        ArcadeManager._manager._data.unlockedTechnologies.Add("0131");
        ArcadeManager._manager._data.unlockedTowers.Add("Scouts");

        ArcadeManager._manager._data.unlockedTechnologies.Add("0201");
        ArcadeManager._manager._data.unlockedTowers.Add("Guards");

        ArcadeManager._manager._data.unlockedTechnologies.Add("0101");
        ArcadeManager._manager._data.unlockedTowers.Add("Catapult");

        ArcadeManager._manager._data.unlockedTechnologies.Add("2101");
        ArcadeManager._manager._data.unlockedBuildings.Add("Lumberjack");

    }

    public bool ResearchExists()
    {

        // Every getter below uses this check to fall back to a default when there is no save data.
        // It still requires ArcadeManager._manager itself to exist.
        return ArcadeManager._manager._data != null;

    }

    /// <summary>
    /// Each modifier getter returns a running total that the matching Add*Update method adds to,
    /// and each Upgrades getter returns how many purchases fed that total.
    /// </summary>
    public float TowerDamageModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }
            return ArcadeManager._manager._data.totalDamageMod;

    }

    public int TowerDamageUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.damageUpgrades;

    }

    public float TowerRangeModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalRangeMod;

    }

    public int TowerRangeUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.rangeUpgrades;

    }

    public float TowerFirerateModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalFireRateMod;

    }

    public int TowerFirerateUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.fireRateUpgrades;

    }

    /// <summary>
    /// An integer total, because AddTowerUpdate truncates each armor value with an int cast; a
    /// value of 2.7 adds 2.
    /// </summary>
    public int TowerArmorBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalArmorMod;

    }

    public int TowerArmorUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.armorUpgrades;

    }

    public float TowerHealthModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalHealthMod;

    }

    public int TowerHealthUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.healthUpgrades;

    }

    public float TowerBuildingCostsModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalBuildingCostsMod;

    }

    public int TowerBuildingCostseUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildingCostsUpgrades;

    }
    //Men upgrades

    public float MenDamageModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menTotalDamageMod;

    }

    public int MenDamageUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menDamageUpgrades;

    }

    public float MenHealthModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menTotalHealthMod;

    }

    public int MenHealthUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menHealthUpgrades;

    }

    public float MenSpeedModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menTotalSpeedMod;

    }

    public int MenSpeedUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menSpeedUpgrades;

    }

    public int MenArmorBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menTotalArmorMod;

    }

    public int MenArmorUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menArmorUpgrades;

    }

    public float BuildingSpeedModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menTotalBuildingSpeedMod;

    }

    public int BuildingSpeedUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.menBuildingSpeedUpgrades;

    }

    public int BuildersNumberBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildersNumbersMod;

    }

    public int BuildersNumberUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildersNumbersUpgrades;

    }

    public float BuildersRespawnModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildersRespawnTimerMod;

    }

    public int BuildersRespawnUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildersRespawnTimerUpgrades;

    }

    public int WoodProductionBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalWoodProductionMod;

    }

    public int WoodProductionUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.woodProductionUpgrades;

    }

    public int StoneProductionBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalStoneProductionMod;

    }

    public int StoneProductionUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.stoneProductionUpgrades;

    }

    public int IronProductionBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalIronProductionMod;

    }

    public int IronProductionUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.ironProductionUpgrades;

    }

    public float ResourcesTimerModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalResourcesTimerMod;

    }

    public int ResourcesTimerUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.resourcesTimerUpgrades;

    }

    public float BuildingsCostModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalbuildingsBuildingCostsMod;

    }

    public int BuildingsCostUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.buildingsBuildingCostsUpgrades;

    }

    /// <summary>
    /// The result is the research total plus one, so 1 is returned without any upgrades or save
    /// data. Two purchases each worth 1 give 3.
    /// </summary>
    public int MaxBarracksModifier()
    {

        if (!ResearchExists())
        {

            return 1;

        }

        return ArcadeManager._manager._data.totalbarracksMaxNumbeMod + 1;

    }

    public int MaxBarracksUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.barracksMaxNumberUpgrades;

    }
    // Stronghold upgrades
    public float CastleHealthModifier()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalCastleHealthMod;

    }

    public int CastleHealthUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.castleHealthUpgrades;

    }

    public int CastleArmorBonus()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.totalCastleArmorMod;

    }


    public int CastleArmorUpgrades()
    {

        if (!ResearchExists())
        {

            return 0;

        }

        return ArcadeManager._manager._data.castleArmorUpgrades;

    }


    /// <summary>
    /// No save-data check, unlike the getters above: this throws NullReferenceException when _data
    /// is null.
    /// </summary>
    public bool IsTowerUnlocked(string name)
    {

        return ArcadeManager._manager._data.unlockedTowers.Contains(name);

    }

    /// <summary>
    /// The highest tier is tested first, so owning "Fortress" returns 2 even if "Fort" was never
    /// added; neither gives 0.
    /// </summary>
    public int CastleTierUnlocked()
    {

        if (ArcadeManager._manager._data.unlockedCastle.Contains("Fortress"))
        {

            return 2;

        }
        else if (ArcadeManager._manager._data.unlockedCastle.Contains("Fort"))
        {

            return 1;

        }

        return 0;

    }

    /// <summary>
    /// Like IsTowerUnlocked, this reads _data without checking it for null.
    /// </summary>
    public bool IsBuildingUnlocked(string name)
    {

        return ArcadeManager._manager._data.unlockedBuildings.Contains(name);

    }

    /// <summary>
    /// Records the ID, then uses stat to pick which tower count to increment and which total to add
    /// the value to. A stat outside 0 to 5 only records the ID and the tier count. Afterwards it
    /// bumps the tier counter and may open the next tier of the first tree.
    /// </summary>
    public void AddTowerUpdate(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        switch (tech.stat)
        {
            case 0:
                ArcadeManager._manager._data.damageUpgrades++;
                ArcadeManager._manager._data.totalDamageMod += tech.value;
                break;
            case 1:
                ArcadeManager._manager._data.rangeUpgrades++;
                ArcadeManager._manager._data.totalRangeMod += tech.value;
                break;
            case 2:
                ArcadeManager._manager._data.fireRateUpgrades++;
                ArcadeManager._manager._data.totalFireRateMod += tech.value;
                break;
            case 3:
                ArcadeManager._manager._data.armorUpgrades++;
                ArcadeManager._manager._data.totalArmorMod += (int)tech.value;
                break;
            case 4:
                ArcadeManager._manager._data.healthUpgrades++;
                ArcadeManager._manager._data.totalHealthMod += tech.value;
                break;
            case 5:
                ArcadeManager._manager._data.buildingCostsUpgrades++;
                ArcadeManager._manager._data.totalBuildingCostsMod += tech.value;
                break;


        }

        try
        {

            // The counter index is tier - 1. A tier outside 1 to 5 (with the five-entry list from
            // CleanUpResearch) throws ArgumentOutOfRangeException, which is logged instead of
            // stopping the purchase.
            ArcadeManager._manager._data.categoryOneUnlocked[tech.tier - 1]++;

        }
        catch (System.ArgumentOutOfRangeException ex)
        {

            Debug.Log("Exception " + ex);
            Debug.Log("Throw by tier " + tech.tier + " of " + tech.techName);

        }

        // Tier advancement, for type-0 purchases only while below tier 5. Example: with
        // unlocksToNextTier at 3 and the tier at 1, the third tier-1 purchase makes the counter 3
        // and the tier becomes max(1, 2) = 2. Mathf.Max keeps a later threshold in a lower tier
        // from lowering an already higher tier.
        if (ArcadeManager._manager._data.unlockedTierCatOne < 5 && tech.type == 0)
        {
            if (ArcadeManager._manager._data.categoryOneUnlocked[tech.tier - 1] >= ArcadeManager._manager._data.unlocksToNextTier)
            {

                ArcadeManager._manager._data.unlockedTierCatOne = Mathf.Max(ArcadeManager._manager._data.unlockedTierCatOne, (tech.tier + 1));

            }

        }

    }


    /// <summary>
    /// Same pattern as AddTowerUpdate for the second tree, with stats 0 to 6 covering men and
    /// builders. Armor and builder counts are truncated to integers.
    /// </summary>
    public void AddMenUpdate(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        switch (tech.stat)
        {
            case 0:
                ArcadeManager._manager._data.menDamageUpgrades++;
                ArcadeManager._manager._data.menTotalDamageMod += tech.value;

                break;
            case 1:
                ArcadeManager._manager._data.menHealthUpgrades++;
                ArcadeManager._manager._data.menTotalHealthMod += tech.value;

                break;
            case 2:
                ArcadeManager._manager._data.menSpeedUpgrades++;
                ArcadeManager._manager._data.menTotalSpeedMod += tech.value;

                break;
            case 3:
                ArcadeManager._manager._data.menArmorUpgrades++;
                ArcadeManager._manager._data.menTotalArmorMod += (int)tech.value;


                break;
            case 4:
                ArcadeManager._manager._data.menBuildingSpeedUpgrades++;
                ArcadeManager._manager._data.menTotalBuildingSpeedMod += tech.value;
                break;
            case 5:
                ArcadeManager._manager._data.buildersNumbersUpgrades++;
                ArcadeManager._manager._data.buildersNumbersMod += (int)tech.value;
                break;
            case 6:
                ArcadeManager._manager._data.buildersRespawnTimerUpgrades++;
                ArcadeManager._manager._data.buildersRespawnTimerMod += tech.value;
                break;


        }

        // Same tier - 1 indexing and logged out-of-range handling as in AddTowerUpdate, using the
        // second tree's counters.
        try
        {

            ArcadeManager._manager._data.categoryTwoUnlocked[tech.tier - 1]++;

        }
        catch (System.ArgumentOutOfRangeException ex)
        {

            Debug.Log("Exception " + ex);
            Debug.Log("Throw by tier " + tech.tier + " of " + tech.techName);

        }

        // Same threshold and Mathf.Max rule as the first tree, applied to unlockedTierCatTwo.
        if (ArcadeManager._manager._data.unlockedTierCatTwo < 5 && tech.type == 0)
        {
            if (ArcadeManager._manager._data.categoryTwoUnlocked[tech.tier - 1] >= ArcadeManager._manager._data.unlocksToNextTier)
            {

                ArcadeManager._manager._data.unlockedTierCatTwo = Mathf.Max(ArcadeManager._manager._data.unlockedTierCatTwo, (tech.tier + 1));

            }

        }

    }

    /// <summary>
    /// Same pattern for the third tree, with stats 0 to 7 covering production, the resource timer,
    /// castle health and armor, building costs and the barracks limit. Production, armor and
    /// barracks values are truncated to integers.
    /// </summary>
    public void AddBuildingsUpdate(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        switch (tech.stat)
        {
            case 0:
                ArcadeManager._manager._data.woodProductionUpgrades++;
                ArcadeManager._manager._data.totalWoodProductionMod += (int)tech.value;
                break;
            case 1:
                ArcadeManager._manager._data.stoneProductionUpgrades++;
                ArcadeManager._manager._data.totalStoneProductionMod += (int)tech.value;
                break;
            case 2:
                ArcadeManager._manager._data.ironProductionUpgrades++;
                ArcadeManager._manager._data.totalIronProductionMod += (int)tech.value;
                break;
            case 3:
                ArcadeManager._manager._data.resourcesTimerUpgrades++;
                ArcadeManager._manager._data.totalResourcesTimerMod += tech.value;
                break;
            case 4:
                ArcadeManager._manager._data.castleHealthUpgrades++;
                ArcadeManager._manager._data.totalCastleHealthMod += tech.value;
                break;
            case 5:
                ArcadeManager._manager._data.castleArmorUpgrades++;
                ArcadeManager._manager._data.totalCastleArmorMod += (int)tech.value;
                break;
            case 6:
                ArcadeManager._manager._data.buildingsBuildingCostsUpgrades++;
                ArcadeManager._manager._data.totalbuildingsBuildingCostsMod += tech.value;
                break;
            case 7:
                ArcadeManager._manager._data.barracksMaxNumberUpgrades++;
                ArcadeManager._manager._data.totalbarracksMaxNumbeMod += (int)tech.value;
                break;


        }

        try
        {

            ArcadeManager._manager._data.categoryThreeUnlocked[tech.tier - 1]++;

        }
        catch (System.ArgumentOutOfRangeException ex)
        {

            Debug.Log("Exception " + ex);
            Debug.Log("Throw by tier " + tech.tier + " of " + tech.techName);

        }

        // Same threshold and Mathf.Max rule, applied to unlockedTierCatThree.
        if (ArcadeManager._manager._data.unlockedTierCatThree < 5 && tech.type == 0)
        {
            if (ArcadeManager._manager._data.categoryThreeUnlocked[tech.tier - 1] >= ArcadeManager._manager._data.unlocksToNextTier)
            {

                ArcadeManager._manager._data.unlockedTierCatThree = Mathf.Max(ArcadeManager._manager._data.unlockedTierCatThree, (tech.tier + 1));

            }
        }

    }

    /// <summary>
    /// Towers are keyed by techClass, which is the name IsTowerUnlocked checks. HashSet.Add ignores
    /// a repeat.
    /// </summary>
    public void UnlockTower(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        ArcadeManager._manager._data.unlockedTowers.Add(tech.techClass);

    }

    public bool HasCooldownAbility(string name)
    {

        return ArcadeManager._manager._data.unlockedCooldownAbilities.Contains(name);

    }

    /// <summary>
    /// Cooldown abilities are keyed by techClass, the name HasCooldownAbility checks.
    /// </summary>
    public void UnlockCooldownAbility(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        ArcadeManager._manager._data.unlockedCooldownAbilities.Add(tech.techClass);

    }

    /// <summary>
    /// The techName is recorded once, while the level under techClass starts at 1 and rises by one
    /// with each further purchase. After a second purchase, CurrentTowerAbilityLevel returns 2.
    /// </summary>
    public void UnlockAbilityLevel(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        if (!ArcadeManager._manager._data.unlockedTowerAbilities.Contains(tech.techName))
        {

            ArcadeManager._manager._data.unlockedTowerAbilities.Add(tech.techName);

        }

        if (!ArcadeManager._manager._data.unlockedAbilities.ContainsKey(tech.techClass))
        {

            ArcadeManager._manager._data.unlockedAbilities.Add(tech.techClass, 1);

        }
        else
        {

            ArcadeManager._manager._data.unlockedAbilities[tech.techClass]++;

        }

    }

    /// <summary>
    /// Buildings are keyed by techName, which is what IsBuildingUnlocked tests.
    /// </summary>
    public void UnlockBuilding(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        ArcadeManager._manager._data.unlockedBuildings.Add(tech.techName);

    }

    /// <summary>
    /// The castle entry is keyed by techName; CastleTierUnlocked reads these names.
    /// </summary>
    public void UnlockCastle(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        ArcadeManager._manager._data.unlockedCastle.Add(tech.techName);

    }

    /// <summary>
    /// Castle abilities are keyed by techName, the name IsCastleAbilityUnlocked checks.
    /// </summary>
    public void UnlockCastleAbility(Technology tech)
    {

        ArcadeManager._manager._data.unlockedTechnologies.Add(tech.ID);
        ArcadeManager._manager._data.unlockedCastleAbilities.Add(tech.techName);

    }

    public bool IsCastleAbilityUnlocked(string name)
    {

        return ArcadeManager._manager._data.unlockedCastleAbilities.Contains(name);

    }
}
