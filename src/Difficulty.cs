/*
 * Keeps one difficulty object alive across scenes and exposes the active modifier set through
 * mods. Whichever instance first reaches Awake, or the AwakenCompletedEvent callback after
 * RegisterToManager, becomes diff, and later instances destroy their own game objects. Init marks
 * the object initialized and, once InitCompletedEvent fires, reapplies chosenDifficulty. Any value
 * set in chosenDifficulty before then is therefore turned into mods again.
 */
using UnityEngine;

/// <summary>
/// Persistent holder of the chosen difficulty and map. mods is the modifier set of
/// chosenDifficulty (0 easy, 1 normal, 2 hard) and is set again by every SelectDifficulty.
/// </summary>
public class Difficulty : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to run Awake or AwakeCall. Any other instance that finds it
    /// already held by a different object destroys itself.
    /// </summary>
    public static Difficulty diff;

    /// <summary>
    /// Index into modifiers, so it must be 0, 1 or 2. SelectDifficulty indexes the array directly,
    /// and any other value throws IndexOutOfRangeException.
    /// </summary>
    public int chosenDifficulty = 1;
    public int chosenMap = -1;
    public bool hasSnow;
    public bool isEGXBuild = false;
    public bool initialized = false;
    /// <summary>
    /// Points at the entry of modifiers for chosenDifficulty. Only SelectDifficulty assigns it, so
    /// it stays unset until the first Awake, AwakeCall or InitCall has run.
    /// </summary>
    public DifficultyModifiers mods;

    // One set per difficulty, indexed by chosenDifficulty.
    private static readonly DifficultyModifiers[] modifiers =
    {
        //Easy
        new DifficultyModifiers
        {
            // The difficulty field repeats the entry's array position, so modifiers[d].difficulty
            // equals d for d from 0 to 2. Keep that true if entries are reordered.
            difficulty = 0,
            startingGold = 1500, startingWood = 600, startingStone = 600, startingIron = 600,
            attack = 25, defense = 25, espionage = 25, authority = 25, rebelliousActivity = 5, happiness = 30,
            populationBase = "Max", populationMod = 0,
            baseStats = 25, luck = 10, pointsPerLevel = 4,
            chanceEnemyGovernors = 25, maxRankEnemyGovernors = 0,
            battleCosts = -25, battleCostsRefunds = 75, loot = 25,
            negativeImpact = -25, positiveImpact = 25,
            officersBribingPercentage = 40, expMultiplier = 1.5f,
            battleStartResources = 1.1f, scoreModifier = 0.85f,
            timeBetweenWaves = 120, bonusToSkipWaves = 0.5f,
            enemiesHealth = 0.75f, enemiesDamage = 0.8f, enemiesRange = 0.9f,
            friendlyFireEnemies = true, friendlyFirePlayer = false,
            destroyedTowersLoseExperience = false, destroyedTowersLoseUpgrades = false
        },
        //Normal
        new DifficultyModifiers
        {
            difficulty = 1,
            startingGold = 1000, startingWood = 400, startingStone = 400, startingIron = 400,
            attack = 20, defense = 20, espionage = 20, authority = 20, rebelliousActivity = 10, happiness = 20,
            populationBase = "", populationMod = 0,
            baseStats = 20, luck = 5, pointsPerLevel = 3,
            chanceEnemyGovernors = 50, maxRankEnemyGovernors = 1,
            battleCosts = 0, battleCostsRefunds = 50, loot = 0,
            negativeImpact = 0, positiveImpact = 0,
            officersBribingPercentage = 50, expMultiplier = 1f,
            battleStartResources = 1f, scoreModifier = 1f,
            timeBetweenWaves = 90, bonusToSkipWaves = 0.65f,
            enemiesHealth = 1f, enemiesDamage = 1f, enemiesRange = 1f,
            friendlyFireEnemies = false, friendlyFirePlayer = false,
            destroyedTowersLoseExperience = false, destroyedTowersLoseUpgrades = false
        },
        //Hard
        new DifficultyModifiers
        {
            difficulty = 2,
            startingGold = 700, startingWood = 250, startingStone = 250, startingIron = 250,
            attack = 15, defense = 15, espionage = 15, authority = 15, rebelliousActivity = 15, happiness = 10,
            populationBase = "Min", populationMod = 0,
            baseStats = 15, luck = 0, pointsPerLevel = 2,
            chanceEnemyGovernors = 75, maxRankEnemyGovernors = 2,
            battleCosts = 25, battleCostsRefunds = 25, loot = -25,
            negativeImpact = 25, positiveImpact = -25,
            officersBribingPercentage = 60, expMultiplier = 0.75f,
            battleStartResources = 0.9f, scoreModifier = 1.2f,
            timeBetweenWaves = 60, bonusToSkipWaves = 0.8f,
            enemiesHealth = 1.5f, enemiesDamage = 1.25f, enemiesRange = 1.1f,
            friendlyFireEnemies = false, friendlyFirePlayer = true,
            destroyedTowersLoseExperience = true, destroyedTowersLoseUpgrades = true
        }
    };

    /// <summary>
    /// First instance persists across scenes and later copies destroy themselves.
    /// </summary>
    private void Awake()
    {
        if (diff == null)
        {
            DontDestroyOnLoad(gameObject);
            diff = this;
            // Applying the stored difficulty here sets mods as soon as the singleton exists,
            // before any InitCall.
            SelectDifficulty(chosenDifficulty);
        }
        else if (diff != this)
        {
            // Destroying the whole game object, not only this component, also removes any other
            // components the duplicate carries.
            Destroy(gameObject);
        }
    }

    public void RegisterToManager()
    {
        // AwakeCall runs the same checks as Awake. An instance that already claimed diff in Awake
        // matches neither branch and is left as it is.
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        if (diff == null)
        {
            DontDestroyOnLoad(gameObject);
            diff = this;
            SelectDifficulty(chosenDifficulty);
        }
        else if (diff != this)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // initialized becomes true at registration time, before InitCompletedEvent has fired and
        // before InitCall reapplies the difficulty.
        initialized = true;
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        SelectDifficulty(chosenDifficulty);
    }

    public void SelectDifficulty(int difficulty)
    {
        chosenDifficulty = difficulty;
        // Example: SelectDifficulty(2) sets chosenDifficulty to 2 and mods to the hard set, with
        // startingGold 700 and enemiesHealth 1.5.
        mods = modifiers[difficulty];
    }
}
