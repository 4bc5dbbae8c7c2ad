/*
 * Turns each gameplay data file into game objects using one loop shape. It loads the text asset,
 * walks each record's child fields by element name, parses the values and builds a stats object.
 * Fields a record omits keep the defaults set before its loop, and unknown field names are
 * ignored. Most loaders write straight into another singleton manager's collection, so that
 * manager must already exist; the rest return a new collection. Collections are filled with Add,
 * so a repeated key throws, and any parse failure stops the loader partway through its file.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Reads the gameplay XML files under Resources/XML and fills the records and managers that read
/// them. Each file is a root element whose children are the records, and each record is a list of
/// named fields; lists of values inside one field are separated by '/'.
/// </summary>
public class XMLsManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake or AwakeCall. An instance that finds it held by
    /// another object destroys itself.
    /// </summary>
    public static XMLsManager _manager;

    /// <summary>
    /// The menus load saves and map lists before any scene registers its managers, so the first
    /// instance claims the static here and survives scene loads; later copies destroy themselves.
    /// </summary>
    void Awake()
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    public void RegisterToManager()
    {
        // AwakeCall repeats the Awake checks. An instance that already holds _manager matches
        // neither branch and is left as it is.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (_manager == null)
        {
            DontDestroyOnLoad(gameObject);
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Records of Resources/XML/fileName, read as the children of the document's first node, so
    /// the files carry no declaration or comment before the root element.
    /// </summary>
    private XmlNodeList LoadXML(string fileName)
    {
        // Resources.Load returns null when Resources/XML/fileName does not exist, and the overload
        // below then throws NullReferenceException when it reads the text.
        return LoadXML(Resources.Load<TextAsset>("XML/" + fileName));
    }

    /// <summary>
    /// Accepts any TextAsset, so LoadXMLWaves and LoadXMLMapsInfo can pass assets that are not in
    /// Resources/XML.
    /// </summary>
    private XmlNodeList LoadXML(TextAsset xmlData)
    {
        XmlDocument xmlDoc = new XmlDocument();
        // With no resolver, the parser fetches no external DTD or entity that the text might
        // reference.
        xmlDoc.XmlResolver = null;
        // LoadXml throws XmlException on malformed text, which stops the calling loader before it
        // reads any record.
        xmlDoc.LoadXml(xmlData.text);
        // Whitespace between elements is dropped by default. The list therefore holds the record
        // elements plus any comment nodes inside the root, and loaders that switch on Name skip
        // those because "#comment" matches no case.
        return xmlDoc.FirstChild.ChildNodes;
    }

    private int[] IntValues(string text)
    {
        // Example: "1000/400/400/400" gives {1000, 400, 400, 400}, and text with no '/' gives a
        // single value. An empty part, as in "5//6", makes int.Parse throw FormatException.
        string[] split = text.Split('/');
        int[] values = new int[split.Length];
        for (int i = 0; i < split.Length; i++)
        {
            values[i] = int.Parse(split[i]);
        }
        return values;
    }

    private float[] FloatValues(string text)
    {
        string[] split = text.Split('/');
        float[] values = new float[split.Length];
        for (int i = 0; i < split.Length; i++)
        {
            // float.Parse follows the current culture, so the decimal separator it accepts depends
            // on the machine's settings.
            values[i] = float.Parse(split[i]);
        }
        return values;
    }

    private List<string> StringValues(string text)
    {
        // Parts are kept exactly as written, including empty ones and surrounding spaces; "a/ b"
        // gives "a" and " b".
        return new List<string>(text.Split('/'));
    }

    #region BATTLE

    /// <summary>
    /// Fills MainBuildingManager._mbm.towerStatistics by tower name and its balloonStatistics from
    /// the single balloon record.
    /// </summary>
    public void LoadXMLTowers()
    {
        // Each child of the Towers root is either the balloon record or a tower record.
        foreach (XmlNode record in LoadXML("Towers"))
        {
            // The balloon record is read through the element indexer, so every listed field must
            // be present. A missing one returns null, and reading its InnerText throws.
            if (record.Name == "balloon")
            {
                MainBuildingManager._mbm.balloonStatistics = new BalloonStats(
                    float.Parse(record["bombingRange"].InnerText),
                    float.Parse(record["bombingDamage"].InnerText),
                    int.Parse(record["bombPenetration"].InnerText),
                    int.Parse(record["bombs"].InnerText),
                    float.Parse(record["speed"].InnerText),
                    float.Parse(record["shootingRange"].InnerText),
                    int.Parse(record["arrowDamage"].InnerText),
                    int.Parse(record["arrowPenetration"].InnerText),
                    int.Parse(record["armor"].InnerText),
                    int.Parse(record["health"].InnerText),
                    int.Parse(record["fireResistance"].InnerText),
                    float.Parse(record["bombingFireRate"].InnerText),
                    float.Parse(record["arrowFireRate"].InnerText));
                // Skips the tower parsing below, so the balloon never enters towerStatistics.
                continue;
            }

            // Defaults for fields a record omits: type 'U', construction time 1, zero costs and
            // upgrade caps, and empty name, text and lists.
            string name = "", category = "", description = "";
            char type = 'U';
            int damage = 0, armor = 0, health = 0, moral = 0, fireResistance = 0, magicResistance = 0, penetration = 0, maxLevel = 0, damageType = 0;
            float range = 0, fireRate = 0, constructionTime = 1;
            bool attackFlying = false;
            int[] cost = new int[4];
            int[] maxUpgrades = new int[3];
            List<string> upgrades = new List<string>();
            List<string> notes = new List<string>();
            List<TowerAbilityIDs> abilities = new List<TowerAbilityIDs>();

            // Fields may come in any order. A repeated field overwrites the earlier value, except
            // note, which appends so that every note is kept in file order.
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": name = field.InnerText; break;
                    case "category": category = field.InnerText; break;
                    case "type": type = char.Parse(field.InnerText); break;
                    case "damage": damage = int.Parse(field.InnerText); break;
                    case "range": range = float.Parse(field.InnerText); break;
                    case "fireRate": fireRate = float.Parse(field.InnerText); break;
                    case "armor": armor = int.Parse(field.InnerText); break;
                    case "health": health = int.Parse(field.InnerText); break;
                    case "moral": moral = int.Parse(field.InnerText); break;
                    case "fireResistance": fireResistance = int.Parse(field.InnerText); break;
                    case "magicResistance": magicResistance = int.Parse(field.InnerText); break;
                    case "penetration": penetration = int.Parse(field.InnerText); break;
                    case "constructionTime": constructionTime = float.Parse(field.InnerText); break;
                    // Gold, wood, stone and iron.
                    case "cost": cost = IntValues(field.InnerText); break;
                    case "maxLevel": maxLevel = int.Parse(field.InnerText); break;
                    case "damageType": damageType = int.Parse(field.InnerText); break;
                    case "attackFlying": attackFlying = bool.Parse(field.InnerText); break;
                    case "upgrades": upgrades = StringValues(field.InnerText); break;
                    case "abilities":
                        // Each part must be an exact TowerAbilityIDs member name, such as
                        // "CRITICAL_HIT", or Enum.Parse throws ArgumentException.
                        foreach (string ability in field.InnerText.Split('/'))
                        {
                            abilities.Add((TowerAbilityIDs)Enum.Parse(typeof(TowerAbilityIDs), ability));
                        }
                        break;
                    // Damage, range and fire rate upgrade caps.
                    case "maxUpgrades": maxUpgrades = IntValues(field.InnerText); break;
                    case "description": description = field.InnerText; break;
                    case "note": notes.Add(field.InnerText); break;
                }
            }

            // cost needs at least four values here and maxUpgrades needs three below, or the
            // indexing throws IndexOutOfRangeException.
            TowerStats tower = new TowerStats(name, damage, range, fireRate, armor, health, moral, fireResistance, magicResistance, penetration, constructionTime, cost[0], cost[1], cost[2], cost[3], maxLevel, damageType, attackFlying, category, type);
            // The constructor takes the damage type but does not store it.
            tower.damageType = damageType;
            // Without description or note fields, this passes an empty description and an empty
            // notes list.
            tower.AddText(description, notes);
            // Towers always receive an empty feats list; only the upgrades come from the file.
            tower.AddUpgradesAndFeats(upgrades, new List<string>());
            tower.AddAbilities(abilities);
            tower.AddMaxUpgrades(maxUpgrades[0], maxUpgrades[1], maxUpgrades[2]);
            // A repeated tower name throws ArgumentException, which also stops every later record
            // from loading.
            MainBuildingManager._mbm.towerStatistics.Add(name, tower);
        }
    }

    /// <summary>
    /// One entry per TowerAbilityIDs value, placed at the index of its id, since the callers index
    /// the list with the enum. Per-level values are separated by '/'.
    /// </summary>
    public List<TowerAbilityStats> LoadXMLTowerAbilities()
    {
        List<TowerAbilityStats> abilities = new List<TowerAbilityStats>();

        foreach (XmlNode record in LoadXML("TowerAbilities"))
        {
            // A record without an id keeps POISON_ARROW, so it gets the poison arrow setup and
            // sorts under that id.
            TowerAbilityIDs id = TowerAbilityIDs.POISON_ARROW;
            string name = "", description = "";
            int cost = 0;
            int[] damagePerSecond = null, damage = null, shots = null, criticalChance = null;
            // Arrays a record omits stay null and are passed on as null to the setup call for its
            // id.
            float[] duration = null, range = null, cooldown = null, speedMod = null, criticalDamage = null, bonusDamage = null;

            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "id": id = (TowerAbilityIDs)Enum.Parse(typeof(TowerAbilityIDs), field.InnerText); break;
                    case "name": name = field.InnerText; break;
                    case "description": description = field.InnerText; break;
                    case "cost": cost = int.Parse(field.InnerText); break;
                    case "damagePerSecond": damagePerSecond = IntValues(field.InnerText); break;
                    case "damage": damage = IntValues(field.InnerText); break;
                    case "shots": shots = IntValues(field.InnerText); break;
                    case "criticalChance": criticalChance = IntValues(field.InnerText); break;
                    case "duration": duration = FloatValues(field.InnerText); break;
                    case "range": range = FloatValues(field.InnerText); break;
                    case "cooldown": cooldown = FloatValues(field.InnerText); break;
                    case "speedMod": speedMod = FloatValues(field.InnerText); break;
                    case "criticalDamage": criticalDamage = FloatValues(field.InnerText); break;
                    case "bonusDamage": bonusDamage = FloatValues(field.InnerText); break;
                }
            }

            // The base data takes the id as an int, which is the value the sort below compares.
            TowerAbilityStats ability = new TowerAbilityStats((int)id, name, description, cost);
            // Each id reads only its own arrays. AIMING_HIGH uses bonusDamage alone, while
            // BOILING_OIL needs damage, duration, range, speedMod and cooldown. An id without a
            // case keeps only the base data.
            switch (id)
            {
                case TowerAbilityIDs.POISON_ARROW: ability.PoisonArrows(damagePerSecond, duration); break;
                case TowerAbilityIDs.FLAMING_ARROW: ability.FlamingArrows(damagePerSecond, duration); break;
                case TowerAbilityIDs.BOILING_OIL: ability.BoilingOil(damage, duration, range, speedMod, cooldown); break;
                case TowerAbilityIDs.AIMING_HIGH: ability.AimHigh(bonusDamage); break;
                case TowerAbilityIDs.CALTROPS: ability.Caltrops(range, damagePerSecond); break;
                case TowerAbilityIDs.CLOUD_OF_SMOKE: ability.CloudOfSmoke(range, duration, damagePerSecond, speedMod, cooldown); break;
                case TowerAbilityIDs.BARRAGE_FIRE: ability.BarrageFire(shots, cooldown); break;
                case TowerAbilityIDs.NETS: ability.Nets(range, duration, cooldown, speedMod); break;
                case TowerAbilityIDs.HARPOON: ability.Harpoon(range, damage, duration, cooldown); break;
                case TowerAbilityIDs.CRITICAL_HIT: ability.CriticalHit(criticalChance, criticalDamage); break;
            }
            abilities.Add(ability);
        }

        // Sorting by ID makes file order irrelevant. The list index equals the id only when each
        // id appears exactly once and the int values run from zero without gaps.
        abilities.Sort((a, b) => a.ID.CompareTo(b.ID));
        return abilities;
    }

    /// <summary>
    /// Fills EnemiesManager._enemiesManager.unitsStatistics by unit name. attackType and type are
    /// single letters (type: G ground, S sapper, M and V path 0 only, F flying, W water, A
    /// amphibious).
    /// </summary>
    public void LoadXMLUnitsStats()
    {
        foreach (XmlNode record in LoadXML("Units"))
        {
            string name = "", description = "";
            int health = 0, damage = 0, damageType = 0, exp = 0, gold = 0;
            // Omitted letters default to attack type 'M' and unit type 'G'. char.Parse throws
            // unless the text is exactly one character.
            char attackType = 'M', type = 'G';
            float range = 0, speed = 0, armor = 0, magicResistance = 0;
            List<string> abilities = new List<string>();

            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": name = field.InnerText; break;
                    case "health": health = int.Parse(field.InnerText); break;
                    case "damage": damage = int.Parse(field.InnerText); break;
                    case "damageType": damageType = int.Parse(field.InnerText); break;
                    case "attackType": attackType = char.Parse(field.InnerText); break;
                    case "range": range = float.Parse(field.InnerText); break;
                    case "speed": speed = float.Parse(field.InnerText); break;
                    case "armor": armor = float.Parse(field.InnerText); break;
                    case "magicResistance": magicResistance = float.Parse(field.InnerText); break;
                    case "exp": exp = int.Parse(field.InnerText); break;
                    case "gold": gold = int.Parse(field.InnerText); break;
                    case "description": description = field.InnerText; break;
                    case "type": type = char.Parse(field.InnerText); break;
                    case "abilities": abilities = StringValues(field.InnerText); break;
                }
            }

            // Every unit is added under its name, so a repeated name throws ArgumentException and
            // stops the remaining units from loading.
            EnemiesManager._enemiesManager.unitsStatistics.Add(name, new UnitStats(name, health, damage, damageType, attackType, range, speed, armor, magicResistance, exp, gold, description, type, abilities));
        }
    }

    /// <summary>
    /// Fills the fixed waves of EnemiesManager._enemiesManager.wavesTotalController. The loaded map
    /// carries its own waves; a map without them uses Resources/XML/Waves/fileName. Each block is
    /// a subround, a path and "amount|unit" entries.
    /// </summary>
    public void LoadXMLWaves(string fileName)
    {
        // Reads the map asset bundle's baseWaves, so LevelManager._manager must hold a loaded map
        // before this runs.
        TextAsset wavesData = LevelManager._manager._mapAssetBundle.baseWaves;
        if (wavesData == null)
        {
            // The fallback reads from the Waves subfolder, unlike the LoadXML(string) path.
            wavesData = Resources.Load<TextAsset>("XML/Waves/" + fileName);
        }

        // Each record is one wave. subRounds, and each block's subRound and path, must be present,
        // because the indexer returns null for a missing element.
        foreach (XmlNode record in LoadXML(wavesData))
        {
            TotalFixedWave wave = new TotalFixedWave(int.Parse(record["subRounds"].InnerText));
            // SelectNodes("block") matches only direct children named block; deeper ones are not
            // read.
            foreach (XmlNode block in record.SelectNodes("block"))
            {
                // The block's key pairs subRound with path. Example: subRound 2 on path 0 gives
                // the key (2, 0).
                KeyValuePair<int, int> roundPath = new KeyValuePair<int, int>(int.Parse(block["subRound"].InnerText), int.Parse(block["path"].InnerText));
                List<KeyValuePair<int, string>> enemies = new List<KeyValuePair<int, string>>();
                foreach (XmlNode unit in block.SelectNodes("unit"))
                {
                    // Example: "5|Goblin" gives the entry (5, "Goblin"). Text without '|' leaves
                    // split with one part, and split[1] throws IndexOutOfRangeException.
                    string[] split = unit.InnerText.Split('|');
                    enemies.Add(new KeyValuePair<int, string>(int.Parse(split[0]), split[1]));
                }
                wave.enemiesForBlocks.Add(roundPath, enemies);
            }
            // Called only after every block of this wave is in enemiesForBlocks, so it works on
            // the whole wave.
            wave.RestructurateData();
            // Waves are appended in file order.
            EnemiesManager._enemiesManager.wavesTotalController.fixedWaves.Add(wave);
        }
    }

    /// <summary>
    /// Fills SoldierUnitsManager._sum.soldiersStats by soldier name.
    /// </summary>
    public void LoadXMLSoldierStats()
    {
        foreach (XmlNode record in LoadXML("SoldierStats"))
        {
            string name = "", description = "";
            int health = 0, damage = 0, damageType = 0, gold = 0;
            float speed = 0, armor = 0, magicResistance = 0, fireResistance = 0, moral = 0;

            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": name = field.InnerText; break;
                    case "health": health = int.Parse(field.InnerText); break;
                    case "damage": damage = int.Parse(field.InnerText); break;
                    case "damageType": damageType = int.Parse(field.InnerText); break;
                    case "speed": speed = float.Parse(field.InnerText); break;
                    case "armor": armor = float.Parse(field.InnerText); break;
                    case "magicResistance": magicResistance = float.Parse(field.InnerText); break;
                    case "fireResistance": fireResistance = float.Parse(field.InnerText); break;
                    case "gold": gold = int.Parse(field.InnerText); break;
                    case "description": description = field.InnerText; break;
                    case "moral": moral = float.Parse(field.InnerText); break;
                }
            }

            // Soldiers are keyed by name like units. A duplicate name throws, and numbers the
            // record omits stay 0.
            SoldierUnitsManager._sum.soldiersStats.Add(name, new SoldierStats(name, health, damage, damageType, speed, armor, magicResistance, fireResistance, gold, description, moral));
        }
    }

    /// <summary>
    /// Fills GeneralMagicManager._gmm: templePowers by temple level (0 shrine, 1 temple, 2 battle
    /// temple) and templeSkillsDescriptors by power name, in the order the towers' power slots use.
    /// </summary>
    public void LoadXMLTempleData()
    {
        foreach (XmlNode record in LoadXML("Temple"))
        {
            // Records with any other element name are ignored.
            switch (record.Name)
            {
                case "power":
                    // type is parsed twice, once for the key and once for the constructor, so the
                    // key always equals the power's type. A repeated type throws.
                    GeneralMagicManager._gmm.templePowers.Add(int.Parse(record["type"].InnerText), new TemplePower(
                        int.Parse(record["type"].InnerText),
                        float.Parse(record["moral"].InnerText),
                        float.Parse(record["defense"].InnerText),
                        float.Parse(record["slow"].InnerText),
                        float.Parse(record["slowDuration"].InnerText)));
                    break;
                // A skill is stored as its description paired with its integer cost, keyed by its
                // name.
                case "skill":
                    GeneralMagicManager._gmm.templeSkillsDescriptors.Add(record["name"].InnerText,
                        new KeyValuePair<string, int>(record["description"].InnerText, int.Parse(record["cost"].InnerText)));
                    break;
            }
        }
    }

    /// <summary>
    /// Fills the cooldown abilities by name: the character panel's on the main map, the battle
    /// manager's otherwise. Their order is the order of the powers' availability flags.
    /// </summary>
    public void LoadXMLCooldownAbilities(bool mainMap)
    {
        // The target is taken from TacticalGUIManager.tgm or CooldownAbilitiesManager._manager,
        // depending on the flag, so only the chosen manager must exist.
        Dictionary<string, CooldownAbilityStats> cooldownAbilities = mainMap ? TacticalGUIManager.tgm.heimerUI.cooldownAbilities : CooldownAbilitiesManager._manager.cooldownAbilities;

        foreach (XmlNode record in LoadXML("CooldownAbilities"))
        {
            // A fresh object for each record. Fields the record omits keep the values
            // CooldownAbilityStats starts with.
            CooldownAbilityStats ability = new CooldownAbilityStats();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": ability.abilityName = field.InnerText; break;
                    case "description": ability.abilityDescription = field.InnerText; break;
                    case "cooldown": ability.coolDownTime = float.Parse(field.InnerText); break;
                    case "hasDuration": ability.hasDuration = bool.Parse(field.InnerText); break;
                    case "duration": ability.duration = float.Parse(field.InnerText); break;
                    case "isLocal": ability.isLocal = bool.Parse(field.InnerText); break;
                    case "requiresHeimer": ability.requiresHeimer = bool.Parse(field.InnerText); break;
                    case "knights": ability.numberOfKnights = int.Parse(field.InnerText); break;
                    case "damage": ability.damage = int.Parse(field.InnerText); break;
                    case "range": ability.rangeEffect = float.Parse(field.InnerText); break;
                    case "damageModifier": ability.damageModifier = float.Parse(field.InnerText); break;
                    case "fireRateModifier": ability.fireRateModifier = float.Parse(field.InnerText); break;
                    case "moralModifier": ability.moralModifier = float.Parse(field.InnerText); break;
                    case "productionBonus": ability.productionBonus = int.Parse(field.InnerText); break;
                    case "speedModifier": ability.speedModifier = float.Parse(field.InnerText); break;
                    case "buildingTimeModifier": ability.buildingTimeModifier = float.Parse(field.InnerText); break;
                    case "gold": ability.goldCost = int.Parse(field.InnerText); break;
                    case "bonusLoot": ability.bonusLoot = float.Parse(field.InnerText); break;
                }
            }
            // Keyed by abilityName, so names must be unique within the file.
            cooldownAbilities.Add(ability.abilityName, ability);
        }
    }

    /// <summary>
    /// Fills BattleModifiersManager._bmm.battleModifiers by modifier class, -3 to 3.
    /// </summary>
    public void LoadXmlBattleModifiers()
    {
        foreach (XmlNode record in LoadXML("BattleModifiers"))
        {
            // The indexer reads need all six fields: class, description, moral, health,
            // timeBetweenWaves and enemiesSpeed.
            BattleModifier modifier = new BattleModifier(
                int.Parse(record["class"].InnerText),
                record["description"].InnerText,
                float.Parse(record["moral"].InnerText),
                float.Parse(record["health"].InnerText),
                float.Parse(record["timeBetweenWaves"].InnerText),
                float.Parse(record["enemiesSpeed"].InnerText));
            // Keyed by the object's modifierClass, so two records of the same class throw on Add.
            BattleModifiersManager._bmm.battleModifiers.Add(modifier.modifierClass, modifier);
        }
    }

    /// <summary>
    /// Regions of maps, in menu order, from one map info package.
    /// </summary>
    public List<List<MapInfo>> LoadXMLMapsInfo(TextAsset mapsInfo)
    {
        List<List<MapInfo>> regions = new List<List<MapInfo>>();

        // The root's children are regions and each region's children are map records, which gives
        // a list of lists in file order.
        foreach (XmlNode region in LoadXML(mapsInfo))
        {
            List<MapInfo> maps = new List<MapInfo>();
            foreach (XmlNode record in region.ChildNodes)
            {
                // Fields a map omits keep the defaults of a new MapInfo.
                MapInfo map = new MapInfo();
                foreach (XmlNode field in record.ChildNodes)
                {
                    switch (field.Name)
                    {
                        case "id": map.mapID = int.Parse(field.InnerText); break;
                        case "name": map.mapName = field.InnerText; break;
                        case "description": map.mapDescription = field.InnerText; break;
                        case "snow": map.hasSnow = bool.Parse(field.InnerText); break;
                        case "chapter": map.chapter = int.Parse(field.InnerText); break;
                        case "order": map.orderInChapter = int.Parse(field.InnerText); break;
                    }
                }
                maps.Add(map);
            }
            regions.Add(maps);
        }

        return regions;
    }

    #endregion BATTLE

    #region MAINMAP

    /// <summary>
    /// Settlement classes by type, -1 (no settlement) to 5.
    /// </summary>
    public Dictionary<int, SettlementClass> LoadSettlementsXMLData()
    {
        Dictionary<int, SettlementClass> settlements = new Dictionary<int, SettlementClass>();

        foreach (XmlNode record in LoadXML("Settlements"))
        {
            SettlementClass settlement = new SettlementClass();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "type": settlement.type = int.Parse(field.InnerText); break;
                    case "name": settlement.name = field.InnerText; break;
                    case "category": settlement.category = field.InnerText; break;
                    case "description": settlement.description = field.InnerText; break;
                    case "buildingTime": settlement.buildingTime = int.Parse(field.InnerText); break;
                    case "cost":
                        // Four values in the order gold, wood, stone, iron; fewer throw
                        // IndexOutOfRangeException.
                        int[] cost = IntValues(field.InnerText);
                        settlement.goldCost = cost[0];
                        settlement.woodCost = cost[1];
                        settlement.stoneCost = cost[2];
                        settlement.ironCost = cost[3];
                        break;
                    case "population":
                        // Two values, minimum then maximum. Example: "100/500" gives minPopulation
                        // 100 and maxPopulation 500.
                        int[] population = IntValues(field.InnerText);
                        settlement.minPopulation = population[0];
                        settlement.maxPopulation = population[1];
                        break;
                    case "maxFarm": settlement.maxFarm = int.Parse(field.InnerText); break;
                    case "maxPastures": settlement.maxPastures = int.Parse(field.InnerText); break;
                    case "maxFisherman": settlement.maxFisherman = int.Parse(field.InnerText); break;
                    case "maxHuntersLodge": settlement.maxHuntersLodge = int.Parse(field.InnerText); break;
                    case "maxCommandPost": settlement.maxCommandPost = int.Parse(field.InnerText); break;
                    case "maxFortifications": settlement.maxFortifications = int.Parse(field.InnerText); break;
                    case "maxGuardsPost": settlement.maxGuardsPost = int.Parse(field.InnerText); break;
                    case "maxBarracks": settlement.maxBarracks = int.Parse(field.InnerText); break;
                    case "maxScoutsPost": settlement.maxScoutsPost = int.Parse(field.InnerText); break;
                    case "maxLaboratory": settlement.maxLaboratory = int.Parse(field.InnerText); break;
                    case "maxQuarry": settlement.maxQuarry = int.Parse(field.InnerText); break;
                    case "maxLoggingCamp": settlement.maxLoggingCamp = int.Parse(field.InnerText); break;
                    case "maxIronMine": settlement.maxIronMine = int.Parse(field.InnerText); break;
                    case "maxMarket": settlement.maxMarket = int.Parse(field.InnerText); break;
                    case "maxInfrastructures": settlement.maxInfrastructures = int.Parse(field.InnerText); break;
                    case "maxTaxOffice": settlement.maxTaxOffice = int.Parse(field.InnerText); break;
                    case "maxTemple": settlement.maxTemple = int.Parse(field.InnerText); break;
                    // Percent modifiers in the order gold, wood, stone, iron, authority, attack,
                    // defense.
                    case "modifiers":
                        // Needs at least seven values, and any extra ones are ignored.
                        int[] modifiers = IntValues(field.InnerText);
                        settlement.settlementGoldModifier = modifiers[0];
                        settlement.settlementWoodModifier = modifiers[1];
                        settlement.settlementStoneModifier = modifiers[2];
                        settlement.settlementIronModifier = modifiers[3];
                        settlement.settlementAuthorityModifier = modifiers[4];
                        settlement.settlementAttackModifier = modifiers[5];
                        settlement.settlementDefenseModifier = modifiers[6];
                        break;
                }
            }
            // Keyed by the parsed type, so a repeated type throws.
            settlements.Add(settlement.type, settlement);
        }

        return settlements;
    }

    /// <summary>
    /// Maps each record's integer id to its description text.
    /// </summary>
    public Dictionary<int, string> LoadXMLStatsDescription()
    {
        Dictionary<int, string> descriptions = new Dictionary<int, string>();

        foreach (XmlNode record in LoadXML("StatsDescriptions"))
        {
            // Both the id and description children are required, and a repeated id throws.
            descriptions.Add(int.Parse(record["id"].InnerText), record["description"].InnerText);
        }

        return descriptions;
    }

    /// <summary>
    /// Fills TacticalMapManager.tmm.battleCosts by province id.
    /// </summary>
    public void LoadXmlBattleCosts()
    {
        foreach (XmlNode record in LoadXML("BattleCosts"))
        {
            // The cost text needs four values, which are passed in order to BattleCosts.
            int[] cost = IntValues(record["cost"].InnerText);
            // Keyed by province id, so a repeated province throws.
            TacticalMapManager.tmm.battleCosts.Add(int.Parse(record["province"].InnerText), new BattleCosts(cost[0], cost[1], cost[2], cost[3]));
        }
    }

    /// <summary>
    /// Adds every province to the game data. The terrain flags and settlement are set before
    /// InitProvince, which reads them for the food production and builds the empty lists that the
    /// natural resources then fill; the neighbours come from the map's attack arcs.
    /// </summary>
    public void LoadXmlProvinces()
    {
        foreach (XmlNode record in LoadXML("Provinces"))
        {
            Province province = new Province();
            // Starts empty, so a province without a resources field gets every terrain flag false.
            List<string> naturalResources = new List<string>();

            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "id": province.provinceID = int.Parse(field.InnerText); break;
                    case "name": province.provinceName = field.InnerText; break;
                    case "description": province.provinceDescription = field.InnerText; break;
                    case "cluster": province.cluster = int.Parse(field.InnerText); break;
                    case "settlement": province.settlementType = int.Parse(field.InnerText); break;
                    case "snow": province.snow = bool.Parse(field.InnerText); break;
                    // The names the province panel shows: grasslands, stones, water bodies, ore
                    // deposits and forests.
                    case "resources": naturalResources = StringValues(field.InnerText); break;
                }
            }

            // Contains matches whole entries exactly and case-sensitively, so "Forests" or "
            // forests" leaves hasForests false.
            province.hasGreenland = naturalResources.Contains("grasslands");
            province.hasStones = naturalResources.Contains("stones");
            province.hasWaterBodies = naturalResources.Contains("water bodies");
            province.hasOreDeposits = naturalResources.Contains("ore deposits");
            province.hasForests = naturalResources.Contains("forests");
            // TacticalMapManager.tmm.settlementsStats must already be filled when this runs; it is
            // indexed with the settlementType read from the record.
            province.settlementClass = TacticalMapManager.tmm.settlementsStats[province.settlementType];

            province.InitProvince(province.provinceID);
            province.naturalResources.AddRange(naturalResources);
            // Provinces are added in file order.
            GameDataManager._gm.AddProvince(province);
        }
    }

    /// <summary>
    /// Rebuilds TechnologyManager.techCtrl.allTechs with the campaign costs per tier; techs with
    /// levels take an "a/b/c" research cost.
    /// </summary>
    public void LoadXMLTechnologies()
    {
        // Replacing the dictionary means a second call starts from an empty set instead of
        // throwing on repeated ids.
        TechnologyManager.techCtrl.allTechs = new Dictionary<string, Technology>();

        foreach (XmlNode record in LoadXML("Technologies"))
        {
            string id = "", name = "", description = "", techClass = "", required = "";
            // A technology without a val field gets -100.
            float value = -100;
            bool hasLevels = false;
            int[] rpCosts = new int[3];
            // starCosts is never filled from the file, so leveled techs always pass three zero
            // star costs.
            int[] starCosts = new int[3];

            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "id": id = field.InnerText; break;
                    case "name": name = field.InnerText; break;
                    case "description": description = field.InnerText; break;
                    case "tech": techClass = field.InnerText; break;
                    case "rpCost":
                        // Only the presence of rpCost marks a tech as leveled. Example: "10/20/40"
                        // gives three research costs.
                        hasLevels = true;
                        rpCosts = IntValues(field.InnerText);
                        break;
                    case "val": value = float.Parse(field.InnerText); break;
                    case "required": required = field.InnerText; break;
                }
            }

            Technology tech = new Technology();
            tech.AddID(id);
            tech.hasLevels = hasLevels;
            tech.SetDescriptors(name, description, techClass);
            tech.SetRequisite(required);
            if (hasLevels)
            {
                tech.SetValues(value, rpCosts, starCosts);
            }
            else
            {
                // Techs without levels pass back the rpCost and starCost that the new Technology
                // already holds.
                tech.SetValues(value, tech.rpCost, tech.starCost);
            }
            // Keyed by tech.ID as set by AddID, so ids must be unique.
            TechnologyManager.techCtrl.allTechs.Add(tech.ID, tech);
        }
    }

    /// <summary>
    /// Adds each rebellious event to TacticalMapManager.tmm.rebelliousEvents under its seriousness
    /// (0 low to 3 critical). An event acts only through a "duration" effect.
    /// </summary>
    public void LoadXmlEvents(string fileName)
    {
        foreach (XmlNode record in LoadXML(fileName))
        {
            // A fresh event for each record; fields it omits keep their RebelliousEvent defaults.
            RebelliousEvent ev = new RebelliousEvent();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "id": ev.eventID = int.Parse(field.InnerText); break;
                    case "name": ev.name = field.InnerText; break;
                    case "seriousness": ev.seriousness = int.Parse(field.InnerText); break;
                    case "description": ev.description = field.InnerText; break;
                    case "effectsDescription": ev.effectsDescription = field.InnerText; break;
                    case "instant": ev.instantEvent = bool.Parse(field.InnerText); break;
                    // effect may repeat, and each one adds an EffectModifier in file order.
                    case "effect": ev.effects.Add(Effect(field)); break;
                }
            }
            // seriousness must be a valid index into rebelliousEvents, or the indexing throws.
            TacticalMapManager.tmm.rebelliousEvents[ev.seriousness].Add(ev);
        }
    }

    /// <summary>
    /// Adds each random event to TacticalMapManager.tmm.positiveRandomEvents when positive is 1 and
    /// to negativeRandomEvents otherwise (0 negative, 2 mixed).
    /// </summary>
    public void LoadXmlRandomEvents(string fileName)
    {
        foreach (XmlNode record in LoadXML(fileName))
        {
            RandomEvent ev = new RandomEvent();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "identifier": ev.identifier = int.Parse(field.InnerText); break;
                    case "name": ev.name = field.InnerText; break;
                    case "description": ev.description = field.InnerText; break;
                    case "effectsDescription": ev.effectsDescription = field.InnerText; break;
                    case "global": ev.global = bool.Parse(field.InnerText); break;
                    case "special": ev.special = int.Parse(field.InnerText); break;
                    case "provinces": ev.numberOfProvincesAffected = int.Parse(field.InnerText); break;
                    case "duration": ev.duration = int.Parse(field.InnerText); break;
                    // 0 random places from the list, 1 spreads, 2 stays put.
                    case "expansion": ev.expansionMethod = int.Parse(field.InnerText); break;
                    case "instant": ev.instantEvent = bool.Parse(field.InnerText); break;
                    case "positive": ev.positive = int.Parse(field.InnerText); break;
                    case "permanent": ev.isPermanent = bool.Parse(field.InnerText); break;
                    case "effect": ev.effects.Add(Effect(field)); break;
                }
            }

            // Only 1 counts as positive. 0, 2 and any other value go to the negative list.
            if (ev.positive == 1)
            {
                TacticalMapManager.tmm.positiveRandomEvents.Add(ev);
            }
            else
            {
                TacticalMapManager.tmm.negativeRandomEvents.Add(ev);
            }
        }
    }

    private EffectModifier Effect(XmlNode effect)
    {
        // An effect element needs name and value children, and value must be an integer.
        return new EffectModifier(effect["name"].InnerText, int.Parse(effect["value"].InnerText));
    }

    /// <summary>
    /// Fills the name, surname, faction and motto pools that OfficersManager._ofMan draws new
    /// officers from.
    /// </summary>
    public void LoadXMLOfficers()
    {
        // Fresh lists on every call, so reloading does not duplicate entries.
        OfficersManager._ofMan.officersMaleNames = new List<string>();
        OfficersManager._ofMan.officersSurnames = new List<string>();
        OfficersManager._ofMan.officersFactions = new List<string>();
        OfficersManager._ofMan.officersMottos = new List<string>();

        foreach (XmlNode record in LoadXML("Officers"))
        {
            // The record's element name picks the pool and its whole inner text becomes the entry;
            // other names are ignored.
            switch (record.Name)
            {
                case "name": OfficersManager._ofMan.officersMaleNames.Add(record.InnerText); break;
                case "surname": OfficersManager._ofMan.officersSurnames.Add(record.InnerText); break;
                case "faction": OfficersManager._ofMan.officersFactions.Add(record.InnerText); break;
                case "motto": OfficersManager._ofMan.officersMottos.Add(record.InnerText); break;
            }
        }
    }

    /// <summary>
    /// Fills OfficersManager._ofMan.feats keyed 0 to count - 1 in file order, since officers draw a
    /// random key below the count.
    /// </summary>
    public void LoadXMLFeats()
    {
        // Rebuilt on every call, so keys always start again at 0.
        OfficersManager._ofMan.feats = new Dictionary<int, OfficerFeat>();

        foreach (XmlNode record in LoadXML("Feats"))
        {
            OfficerFeat feat = new OfficerFeat();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": feat.name = field.InnerText; break;
                    case "description": feat.description = field.InnerText; break;
                    case "modifier":
                        // Uses feat.name as it stands when this modifier is read. A name placed
                        // after a modifier in the record is not seen by that descriptor.
                        feat.intModifiers.Add(new FeatDescriptor(field["stat"].InnerText, feat.name, int.Parse(field["value"].InnerText)));
                        break;
                }
            }
            // The count before each Add gives keys 0, 1, 2 and so on in file order. Example: three
            // feats get keys 0, 1 and 2.
            OfficersManager._ofMan.feats.Add(OfficersManager._ofMan.feats.Count, feat);
        }
    }

    /// <summary>
    /// The campaign chapters in order, each with its provinces and task descriptions.
    /// </summary>
    public List<Chapter> LoadXMLChapters()
    {
        List<Chapter> chapters = new List<Chapter>();

        foreach (XmlNode record in LoadXML("Chapters"))
        {
            Chapter chapter = new Chapter();
            // tasksDescr starts empty so task elements can append. provinces stays unset when the
            // record has no provinces field.
            chapter.tasksDescr = new List<string>();
            foreach (XmlNode field in record.ChildNodes)
            {
                switch (field.Name)
                {
                    case "name": chapter.chapterName = field.InnerText; break;
                    case "subtitle": chapter.chapterSubtitle = field.InnerText; break;
                    case "description": chapter.chapterDescription = field.InnerText; break;
                    // Example: "3/4/7" gives provinces 3, 4 and 7.
                    case "provinces": chapter.provinces = new List<int>(IntValues(field.InnerText)); break;
                    case "task": chapter.tasksDescr.Add(field.InnerText); break;
                }
            }
            chapters.Add(chapter);
        }

        return chapters;
    }

    #endregion MAINMAP
}
