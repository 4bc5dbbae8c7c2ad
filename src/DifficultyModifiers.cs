/// <summary>
/// Modifiers of one difficulty level. Percentages are added to 100% (0 leaves a value as it is),
/// except battleCostsRefunds and officersBribingPercentage, which are the whole share; multipliers
/// are neutral at 1.
/// </summary>
[System.Serializable]
public class DifficultyModifiers
{
    //0 easy, 1 normal, 2 hard
    public int difficulty;

    //CAMPAIGN START
    public int startingGold;
    public int startingWood;
    public int startingStone;
    public int startingIron;
    //stats of the start province
    public int attack;
    public int defense;
    public int espionage;
    public int authority;
    public int rebelliousActivity;
    public int happiness;
    //"Max" or "Min" resets a province's population to that end of its settlement range, plus populationMod
    public string populationBase;
    public int populationMod;
    //Heimer
    public int baseStats;
    public int luck;
    public int pointsPerLevel;
    //enemy governors
    public int chanceEnemyGovernors;
    public int maxRankEnemyGovernors;

    //CAMPAIGN EFFECTS (percentages)
    public int battleCosts;
    public int battleCostsRefunds;
    public int loot;
    public float negativeImpact;
    public float positiveImpact;
    public int officersBribingPercentage;
    public float expMultiplier;

    //BATTLE
    public float battleStartResources;
    public float scoreModifier;
    public float timeBetweenWaves;
    public float bonusToSkipWaves;
    public float enemiesHealth;
    public float enemiesDamage;
    public float enemiesRange;
    public bool friendlyFireEnemies;
    public bool friendlyFirePlayer;
    public bool destroyedTowersLoseExperience;
    public bool destroyedTowersLoseUpgrades;
}
