// Small enums and integer constant holders shared by the map and battle scripts. Where a value is
// cast to int, used as an index or compared with a stored number, the numbers are fixed and the
// comment above the type says what they must match.

#region Modifiers

/// <summary>
/// Codes of ModifierToStatistic. Node is the source of a modifier (the type argument of
/// Province.AddModifier), ModifierCategory the statistic it changes (the category argument, the
/// same numbering as ProvinceModifiers) and DurationType its durationMode.
/// </summary>
public static class AccessData
{
    /// <summary>
    /// Asset 0 is the source used by rebellious events and raises the stat's event marker.
    /// Battle 2 is used by the troops and scouts sent out, Article 3 by the settlement modifiers,
    /// Governor 5 by the governor's own bonuses and Event 6 by the provincial rows (taxes,
    /// headquarters, night, tributes). Rebellion is the same source as Event; its key 1 is the
    /// night modifier.
    /// </summary>
    public enum Node
    {
        Asset = 0,
        Research = 1,
        Battle = 2,
        Article = 3,
        Policy = 4,
        Governor = 5,
        Event = 6,
        Rebellion = 6
    }

    public enum ModifierCategory
    {
        Gold,
        Wood,
        Stone,
        Iron,
        Attack,
        Defense,
        Espionage,
        Authority,
        Rebellious,
        Happiness,
        Population,
        Food,
        Research
    }

    /// <summary>
    /// 0 is permanent but recoverable, 2 lasts a number of turns.
    /// </summary>
    public enum DurationType
    {
        Permanent = 0,
        Turns = 2
    }
}

/// <summary>
/// Statistic keys of StatDetailsPanelUI, passed to ProvinceModifiers.GetModifiers, so they follow
/// the ModifierCategory numbering.
/// </summary>
public enum Stat
{
    Gold,
    Wood,
    Stone,
    Iron,
    Attack,
    Defense,
    Espionage,
    Authority,
    Rebels,
    Happiness,
    Population,
    Food,
    Progress
}

/// <summary>
/// Population has no modifier dictionary (category 10).
/// </summary>
public enum StatToChange
{
    Population = 10
}

public enum TurnModifierType
{
    MilitaryGuards
}

/// <summary>
/// Indices into ScoutingResults.statsScouted: 0 attack, 1 defense, 2 espionage, 3 authority, 4
/// rebellious activity.
/// </summary>
public enum Stats
{
    defense = 1,
    rebellious = 4
}

/// <summary>
/// Source code of the provincial event rows, such as tributes.
/// </summary>
public enum ModifierType
{
    EventType = 6
}

/// <summary>
/// Category, source and key codes for Province.AddModifier and RemoveModifier, used where an int is
/// passed without a cast.
/// </summary>
public static class PropertyType
{
    public const int GoldProductionPercent = 0;
    public const int LandAttackPercentModifier = 4;
    public const int LandDefensePercentModifier = 5;
    public const int HappinessPoints = 9;
}

public static class EffectType
{
    public const int provincial = 6;
}

public static class TimeType
{
    public const int norm = 0;
}

#endregion

#region Provinces and factions

/// <summary>
/// Owner ids: 0 rebels, 1 Koth (the player), 2 Krovan. 3 is the unknown owner shown before the
/// settlement is scouted.
/// </summary>
public enum Faction
{
    REBELS = 0,
    KOTH = 1,
    PLAYER = 1,
    KROVAN = 2,
    UNKOWN = 3
}

public enum Owners
{
    Rebels = 0,
    Player = 1
}

public static class Owner
{
    public const int Player = 1;
    public const int Krovan = 2;
}

public enum DiplomacyFaction
{
    CROWN,
    ARMY,
    CHURCH,
    FOLKS,
    KROVAN
}

/// <summary>
/// Province.settlementType runs from -1 (no settlement) to 5. Both spellings are used by the
/// panels, so each name has an alias of equal value.
/// </summary>
public enum SettlementType
{
    NONE = -1,
    NoSettlement = -1,
    HAMLET = 0,
    Hamlet = 0,
    VILLAGE = 1,
    Village = 1,
    TOWN = 2,
    Town = 2,
    CAMP = 3,
    Camp = 3,
    FORT = 4,
    Fort = 4,
    FORTRESS = 5,
    Fortress = 5
}

/// <summary>
/// Province.scoutedStatus: 0 unscouted, 1 seen before but lost, 2 visible, 3 scout launched, 4
/// being attacked.
/// </summary>
public enum ScoutedStatus
{
    UNSCOUTED,
    PARTIALLY_SCOUTED,
    SCOUTED,
    SCOUTING,
    ATTACKING
}

public enum ProvinceScoutingStatus
{
    UNSCOUTED,
    PARTIALLY_SCOUTED,
    SCOUTED
}

/// <summary>
/// Indices into ScoutingResults.statsScouted, 0 to 8.
/// </summary>
public enum ProvinceScouting
{
    ATTACK,
    DEFENSE,
    ESPIONAGE,
    AUTHORITY,
    REBELLIOUSACTIVITY,
    HAPPINESS,
    POPULATION,
    FOOD,
    RESEARCH
}

/// <summary>
/// The summary columns follow the Stat order; None is the unsorted list, which shows no arrow, so
/// ProvinceSummaryUI.arrows holds one arrow per column from Gold to Research.
/// </summary>
public enum ProvinceSorting
{
    Gold,
    Wood,
    Stone,
    Iron,
    Attack,
    Defense,
    Espionage,
    Authority,
    Rebellion,
    Happiness,
    Population,
    Food,
    Research,
    None
}

public enum NaturalResource
{
    GRASSLAND,
    ROCKS,
    WATER,
    ORE,
    FOREST
}

/// <summary>
/// RandomEvent.positive: 0 negative, 1 positive, 2 mixed.
/// </summary>
public enum RandomEventType
{
    NEGATIVE,
    POSITIVE,
    MIXED
}

/// <summary>
/// RandomEvent.expansionMethod: 0 random places from the list.
/// </summary>
public enum ExpansionMethods
{
    Random = 0
}

/// <summary>
/// Lists of TacticalMapManager.rebelliousEvents, added in this order.
/// </summary>
public static class RebelliousLevelType
{
    public const int LOW = 0;
    public const int MEDIUM = 1;
    public const int HIGH = 2;
    public const int CRITICAL = 3;
}

/// <summary>
/// How much of a detected rebellious event is known; it picks the news text and the dialogue
/// variant.
/// </summary>
public enum DetectionState
{
    DETECTVAGUE,
    DETECTPRETTYGOOD,
    DETECTGOOD
}

/// <summary>
/// Values of Battle.victory.
/// </summary>
public enum BattleOutcome
{
    PLAYERDEFEAT = 0,
    PLAYERVICTORY = 2
}

/// <summary>
/// Label modes of MilitaryLabelsManager.ShowPlayerMilitaryLabels.
/// </summary>
public enum AttackScoutColorDef
{
    ATTACK,
    SCOUT
}

/// <summary>
/// Values of AttackScoutAction.type.
/// </summary>
public class ScoutModel
{
    public static class ActionType
    {
        public const int SCOUTING = 0;
        public const int MILITARY = 1;
    }
}

public enum HeimerStats
{
    LEADERSHIP,
    TACTICS,
    EMPATHY,
    MANAGEMENT,
    LUCK
}

/// <summary>
/// Values of Difficulty.chosenDifficulty.
/// </summary>
public enum DifficultyName
{
    Easy,
    Normal,
    Hard
}

#endregion

#region Battle map

/// <summary>
/// Position of each ability in TowerAbilitiesManager.abilitiesStats, which is indexed by the
/// enum's integer value, so the tower abilities data must list them in this order.
/// </summary>
public enum TowerAbilityIDs
{
    POISON_ARROW,
    FLAMING_ARROW,
    BOILING_OIL,
    AIMING_HIGH,
    IRON_DISCIPLINE,
    CALTROPS,
    CLOUD_OF_SMOKE,
    BARRAGE_FIRE,
    NETS,
    HARPOON,
    CRITICAL_HIT
}

public enum BattleStats
{
    DAMAGE,
    FIRERATE,
    RANGE,
    MORALE,
    HEALTH,
    ARMOR
}

/// <summary>
/// TowerManager.towerState: 1 intact, 2 damaged, 3 ruins. A tower in ruins is inactive.
/// </summary>
public static class TowerStates
{
    public const int TOWERSTATE_INACTIVE = 3;
}

/// <summary>
/// Castle tier, which is also the asset bundle the HQ is loaded from.
/// </summary>
public enum HQ
{
    Village,
    Fort,
    Fortress
}

/// <summary>
/// Cell value of the castle footprint in the battle grid. It differs from every other cell value
/// (0 to 6, 10, 15, 30 to 34 and 50), so the footprint is never taken for terrain or a building.
/// </summary>
public enum GridPosition
{
    WALL_BUILT = 7
}

/// <summary>
/// MapManager.buildersStatus: 0 is a builder slot not yet unlocked, 1 a free builder, 2 one at
/// work; a dead builder waits for its respawn timer.
/// </summary>
public class WorldBuilder
{
    public enum statusValues
    {
        standing = 1,
        workingAtTower = 2,
        dead = 3
    }
}

public enum TankState
{
    MOVING,
    TURNING,
    SHOOTING
}

/// <summary>
/// Unit bars follow the unit's depth; building bars stay where they were placed.
/// </summary>
public enum BarType
{
    UNIT,
    BUILDING
}

public enum BattleMode
{
}

public enum SkirmisherState
{
}

#endregion

#region Audio and leaderboards

public static class AudioEnums
{
    public enum AudioOptions
    {
        Master,
        Music,
        SFX,
        UI
    }

    /// <summary>
    /// Flags of the music pools a track may play in. BitMaskHelper unboxes the values to int.
    /// </summary>
    [System.Flags]
    public enum TypeMask
    {
        MainSlow = 1,
        BattleSlow = 2,
        BattleFast = 4
    }
}

/// <summary>
/// The map boards are found by name (board.ToString()), so each M_ value must equal a leaderboard
/// name. A map ID without a board leaves Enum.TryParse at CAMPAIGN.
/// </summary>
public enum BOARD
{
    CAMPAIGN,
    SANDBOX,
    ARCADE,
    M_0,
    M_1,
    M_2,
    M_3,
    M_4,
    M_5,
    M_6,
    M_7,
    M_8,
    M_9,
    M_10,
    M_11,
    M_12,
    M_13,
    M_14,
    M_15,
    M_16,
    M_17,
    M_18,
    M_19,
    M_20,
    M_21,
    M_22,
    M_23,
    M_24,
    M_25,
    M_27
}

public enum TYPE
{
    GLOBAL,
    FRIENDS
}

#endregion
