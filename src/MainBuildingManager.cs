/*
 * Central store of tower and building data for a battle. It holds prefabs, sprite tables and
 * per-type cost modifiers, computes a tower's effective cost and combat stats by name, and counts
 * how many of each tower type are in the map. The static _mbm is claimed on AwakenCompletedEvent,
 * which also resets the tower counts. The dictionaries read by the cost and stat methods are
 * created only on InitCompletedEvent, so those methods fail until InitCall has run. Lookups are
 * keyed by display name, and a name missing from a table throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainBuildingManager : MonoBehaviour {
    /// <summary>
    /// Single instance claimed in AwakeCall; a second component destroys its own GameObject.
    /// </summary>
    public static MainBuildingManager _mbm;

    public List<ResourceBuildingManager> resourceBuildings;
    public int lumberjacksInMap;
    public int minesInMap;
    public int quarriesInMap;
    public int barracksInMap;

    /// <summary>
    /// Created empty in InitCall just before XMLsManager's tower loader is called; TowerCost and
    /// every TS_ method index it by tower name.
    /// </summary>
    public Dictionary<string, TowerStats> towerStatistics;
    public BalloonStats balloonStatistics;
    /// <summary>
    /// Per-tower extra cost share, seeded at 0 for Guards, Catapult, Scouts and Shrine, and moved
    /// in 0.1 steps by AddTowerInMapMod and RemoveTowerInMapMod.
    /// </summary>
    public Dictionary<string, float> towersTypesInMapMod;
    /// <summary>
    /// Per-building extra cost share, seeded at 0 for the five resource building names in InitCall.
    /// </summary>
    public Dictionary<string, float> buildingTypesInMapMod;
    public Dictionary<string, GameObject> artilleriesPrefabs;

    public GameObject builderObject;
    public GameObject constructionSite;
    public GameObject constructionSiteScouts;
    public GameObject constructionSiteArtilleries;
    public GameObject constructionSiteMagic;
    public GameObject constructionSiteBuildings;
    public GameObject constructionSiteLumberjack;
    public GameObject constructionSiteQuarry;
    public GameObject constructionSiteIronMine;
    public GameObject constructionSiteBuildersTent;
    public GameObject constructionSiteBarracks;
    public GameObject archeryUpdateRepairSite;
    public GameObject artilleryUpdateRepairSite;
    public GameObject scoutUpdateRepairSite;
    public GameObject magicUpdateRepairSite;

    public GameObject magicTowerModule;
    public GameObject scaffolding;

    public GameObject scoutsPlaceHolder;
    public GameObject guardsPlaceHolder;
    public GameObject catapultPlaceHolder;
    public GameObject magicPlaceHolder;
    public GameObject barracksPlaceHolder;
    public GameObject buildingPlaceHolder;
    public BuildPlaceHolder placeHolderScript;

    public GameObject lumberjackPrefab;
    public GameObject minePrefab;
    public GameObject quarryPrefab;
    public GameObject tentPrefab;
    public GameObject barracksPrefab;
    public GameObject towerPrefab;

    public GameObject catapultPrefab;
    public GameObject cannonPrefab;
    public GameObject bombardPrefab;
    public GameObject ballistaPrefab;
    public GameObject repeatingBallistaPrefab;

    public GameObject balloonPrefab;
    public BalloonPositionMarker balloonMarker;

    public GameObject areaBombardierTower;
    public FixedPointFireMarker fixedPointMarker;
    public GameObject fixedPositionArea;

    public RepairToolManager repairToolMarker;

    /// <summary>
    /// Keyed by name and by name plus "_Shadows". Tower keys get fresh 3-slot arrays, while
    /// resource building keys hold the same array objects as the inspector fields below.
    /// </summary>
    public Dictionary<string,Sprite[]> buildingSprites;
    public Sprite[] barracks;
    public Sprite[] barracksShadows;
    public Sprite[] lumberjack;
    public Sprite[] lumberjackShadows;
    public Sprite[] mine;
    public Sprite[] mineShadows;
    public Sprite[] quarry;
    public Sprite[] quarryShadows;
    public Sprite[] tent;
    public Sprite[] tentShadows;

    /// <summary>
    /// Tower keys get fresh 4-slot arrays; resource building keys hold the inspector-assigned
    /// prefab arrays.
    /// </summary>
    public Dictionary<string,GameObject[]> buildingSpritesPrefabs;
    public GameObject[] ironMinePrefabs;
    public GameObject[] quarryPrefabs;
    public GameObject[] barracksPrefabs;
    public GameObject[] lumberjackPrefabs;
    public GameObject[] buildersTentPrefabs;

    /// <summary>
    /// Selects which placeholder DeactivatePH hides: 0 guards, 1 scouts, 2 catapult, 3 magic.
    /// </summary>
    public int activePlaceholder;

    /// <summary>
    /// Count of built towers per name, reset to zero for seventeen names by InitTowersInMap.
    /// </summary>
    public Dictionary<string, int> towersInMap;

    public HeadQuarter hq;

	public void RegisterToManager() {
		EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
	}

	private void AwakeCall(AwakenCompletedEvent e) {
    	if(_mbm == null) {
            _mbm = this;
        }
        else if(_mbm != this) {
            Destroy(gameObject);
        }

        // Tower counts start again from zero each time this handler runs.
        InitTowersInMap();
	}

	/// <summary>
	/// Scales each cost by the raw in-map modifier, not by one plus it, so the result is only the
	/// extra share, ordered gold, wood, stone, iron. With the modifier at 0.1 after one
	/// AddTowerInMapMod, a gold cost of 25 gives 2.5, rounded up to 3. A modifier of 0 gives all
	/// zeros.
	/// </summary>
	public int[] ModifiedTowerCosts(int goldCost, int woodCost, int stoneCost, int ironCost, string towerName)
    {
        return new int[4] { Mathf.CeilToInt(goldCost * towersTypesInMapMod[towerName]), Mathf.CeilToInt(woodCost* towersTypesInMapMod[towerName]), Mathf.CeilToInt(stoneCost * towersTypesInMapMod[towerName]), Mathf.CeilToInt(ironCost * towersTypesInMapMod[towerName]) };
    }

    /// <summary>
    /// Works like ModifiedTowerCosts but reads buildingTypesInMapMod, so buildingName must be one
    /// of its five seeded keys.
    /// </summary>
    public int[] ModifiedBuildingCosts(int goldCost, int woodCost, int stoneCost, int ironCost, string buildingName)
    {
        return new int[4] { Mathf.CeilToInt(goldCost * buildingTypesInMapMod[buildingName]), Mathf.CeilToInt(woodCost * buildingTypesInMapMod[buildingName]), Mathf.CeilToInt(stoneCost * buildingTypesInMapMod[buildingName]), Mathf.CeilToInt(ironCost * buildingTypesInMapMod[buildingName]) };
    }

	/// <summary>
	/// No bound is kept: each call moves the modifier by 0.1, and more removes than adds take it
	/// below zero.
	/// </summary>
	public void AddTowerInMapMod(string towerName) {
	    towersTypesInMapMod[towerName] = towersTypesInMapMod[towerName] + 0.1f;
	}

	public void RemoveTowerInMapMod(string towerName) {
	    towersTypesInMapMod[towerName] = towersTypesInMapMod[towerName] - 0.1f;
	}

	/// <summary>
	/// Uses the same 0.1 step as the tower variants, applied to the building table.
	/// </summary>
	public void AddBuildingInMapMod(string buildingName) {
	    buildingTypesInMapMod[buildingName] = buildingTypesInMapMod[buildingName] + 0.1f;
	}

	public void RemoveBuildingInMapMod(string buildingName) {
	    buildingTypesInMapMod[buildingName] = buildingTypesInMapMod[buildingName] - 0.1f;
	}

	//Tower stat methods
	//This methods return the sum of the Tower base statistic, Arcade modifiers, Technology modifiers and Battle Modifiers
	public int[] TowerCost(string towerName)
	{
		float inmapModifierValue = 0;
		// Only towers whose stats have towerType 'B' take the in-map modifier. Any other type
		// keeps it at 0, and for those the name need not be a key of towersTypesInMapMod.
		if (towerStatistics[towerName].towerType == 'B') {
			inmapModifierValue = towersTypesInMapMod[towerName];
		}
		int[] values = new int[4];
		// Without the arcade manager, both TechnologyManager.techCtrl and
		// BattleModifiersManager._bmm are dereferenced, so both must exist. Gold takes no battle
		// modifier, while wood, stone and iron each add their own. Example: wood cost 15 with
		// in-map 0.1 and other modifiers 0 gives 16.5, rounded up to 17.
		if (ArcadeTechManager._atm == null) {
			values[0] = Mathf.CeilToInt(towerStatistics[towerName].GoldCost() * (1 + inmapModifierValue + TechnologyManager.techCtrl.TowerBuildingCostsModifier()));
	        values[1] = Mathf.CeilToInt(towerStatistics[towerName].WoodCost() * (1 + inmapModifierValue + TechnologyManager.techCtrl.TowerBuildingCostsModifier() + BattleModifiersManager._bmm.woodCostModifiers));
	        values[2] = Mathf.CeilToInt(towerStatistics[towerName].StoneCost() * (1 + inmapModifierValue + TechnologyManager.techCtrl.TowerBuildingCostsModifier() + BattleModifiersManager._bmm.stoneCostModifiers));
		    values[3] = Mathf.CeilToInt(towerStatistics[towerName].IronCost() * (1 + inmapModifierValue + TechnologyManager.techCtrl.TowerBuildingCostsModifier() + BattleModifiersManager._bmm.ironCostModifiers));
		} else {
			values[0] = Mathf.CeilToInt(towerStatistics[towerName].GoldCost() * (1 + inmapModifierValue + ArcadeTechManager._atm.TowerBuildingCostsModifier()));
	        values[1] = Mathf.CeilToInt(towerStatistics[towerName].WoodCost() * (1 + inmapModifierValue + ArcadeTechManager._atm.TowerBuildingCostsModifier()));
	        values[2] = Mathf.CeilToInt(towerStatistics[towerName].StoneCost() * (1 + inmapModifierValue + ArcadeTechManager._atm.TowerBuildingCostsModifier()));
		    values[3] = Mathf.CeilToInt(towerStatistics[towerName].IronCost() * (1 + inmapModifierValue + ArcadeTechManager._atm.TowerBuildingCostsModifier()));
		}
	    return values;
    }

    public int TS_Damage(string towerName) 
    {
        // The technology bonus comes from TechnologyManager when present, else from
        // ArcadeTechManager, else 0; the battle bonus is 0 without BattleModifiersManager. Both
        // are added to 1 before scaling: damage 10 with 0.25 and 0.5 gives 17.5, rounded up to 18.
        float technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.TowerDamageModifier() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.TowerDamageModifier() : (float)0);
        float battleModifier = (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.totalDamage : 0;
        return Mathf.CeilToInt(towerStatistics[towerName].damage * (1 + technologyModifier + battleModifier));   
    }

    public float TS_Range(string towerName) 
    {
        float technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.TowerRangeModifier() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.TowerRangeModifier() : (float)0);
        float battleModifier = (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.totalRange : 0;

        // Base range is multiplied by 13 and then by the same one-plus-modifiers factor. Range 2
        // with a technology bonus of 0.25 gives 32.5, with no rounding.
        return 13 * towerStatistics[towerName].range * (1 + technologyModifier + battleModifier);   
    }

    public float TS_Firerate(string towerName) 
    {
        float technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.TowerFirerateModifier() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.TowerFirerateModifier() : (float)0);
        float battleModifier =  (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.totalFireRate : 0;
        // Fire rate is returned as a float without rounding.
        return towerStatistics[towerName].fireRate * (1+ technologyModifier + battleModifier);   
    }

    public int TS_FireResistance(string towerName) 
    {
        // No modifiers apply; the stored value is only rounded up.
        return Mathf.CeilToInt(towerStatistics[towerName].fireResistance);   
    }
    
    public int TS_Health(string towerName) 
    {
        float technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.TowerHealthModifier() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.TowerHealthModifier() : (float)0);
        float battleModifier =  (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.healthModifier : 0;
        return Mathf.CeilToInt(towerStatistics[towerName].towerHealth * (1+ technologyModifier + battleModifier));      
    }

    public int TS_Armor(string towerName) 
    {
        int technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.TowerArmorBonus() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.TowerArmorBonus() : 0);
        // The technology armor bonus is an integer added to the base, not a multiplier.
        return towerStatistics[towerName].armor + technologyModifier;   
    }

    public int TS_Morale(string towerName) 
    {
        // Only the battle modifier affects morale; technology plays no part.
        float battleModifier =  (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.totalMorale : 0;
        return Mathf.CeilToInt(towerStatistics[towerName].moral * (1+ battleModifier));      
    }

    public float TS_BuildingTime(string towerName) 
    {
        float technologyModifier = (TechnologyManager.techCtrl != null) ? TechnologyManager.techCtrl.BuildingSpeedModifier() : ((ArcadeTechManager._atm != null) ? ArcadeTechManager._atm.BuildingSpeedModifier() : (float)0);
        float battleModifier =  (null != BattleModifiersManager._bmm) ? BattleModifiersManager._bmm.towerBuildingBonus : 0;
        // The modifier scales construction time directly, so a negative total shortens it and a
        // positive one lengthens it.
        return towerStatistics[towerName].constructionTime * (1+ technologyModifier + battleModifier);   
    }

    public int TS_Penetration(string towerName) 
    {
        // No modifiers apply; the stored value is only rounded up.
        return Mathf.CeilToInt(towerStatistics[towerName].penetration);   
    }

	//Activate the different kinds of placeholders (locations for buildings to menu)
    public void ActivateArcheryPH() {
        
    }

    public void ActivateScoutsPH() {

    }
    
    public void ActivateCatapultPH() {
        
    }
    
    public void ActivateMagicPH() {
        
    }
	
    public void ActivateBuildingPH() {

    }

    public void DeactivatePH() {
        // Values other than 0 to 3 fall to default and hide nothing.
        switch (activePlaceholder) {
            case 0:
                guardsPlaceHolder.GetComponent<BuildPlaceHolder>().Hide();
                break;
            case 1:
                scoutsPlaceHolder.GetComponent<BuildPlaceHolder>().Hide();
                break;
            case 2:
                catapultPlaceHolder.GetComponent<BuildPlaceHolder>().Hide();
                break;
            case 3:
                magicPlaceHolder.GetComponent<BuildPlaceHolder>().Hide();
                break;
            default:
                break;
        }
    }

    public void Init() {
		EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
	}

	private void InitCall(InitCompletedEvent e) {
		// Every table is rebuilt from scratch here, so a second run drops earlier contents.
		towerStatistics = new Dictionary<string, TowerStats>();
		XMLsManager._manager.LoadXMLTowers();
		
		buildingSprites = new Dictionary<string, Sprite[]>();

    resourceBuildings = new List<ResourceBuildingManager>();

    towersTypesInMapMod = new Dictionary<string, float>();
    towersTypesInMapMod.Add("Guards", 0);
    towersTypesInMapMod.Add("Catapult", 0);
    towersTypesInMapMod.Add("Scouts", 0);
    towersTypesInMapMod.Add("Shrine", 0);

    buildingTypesInMapMod = new Dictionary<string, float>();
    buildingTypesInMapMod.Add("Lumberjack", 0);
    buildingTypesInMapMod.Add("Iron Mine", 0);
    buildingTypesInMapMod.Add("Quarry", 0);
    buildingTypesInMapMod.Add("Builder's Tent", 0);
    buildingTypesInMapMod.Add("Barracks", 0);

    artilleriesPrefabs = new Dictionary<string, GameObject>();

		// Dictionary.Add throws on a repeated key, so each name may appear only once per table.
		buildingSprites.Add("Scouts", new Sprite[3]);
		buildingSprites.Add("Scouts_Shadows", new Sprite[3]);
		buildingSprites.Add("Outpost", new Sprite[3]);
		buildingSprites.Add("Outpost_Shadows", new Sprite[3]);

		buildingSprites.Add("Guards", new Sprite[3]);
		buildingSprites.Add("Guards_Shadows", new Sprite[3]);
		buildingSprites.Add("Crossbow", new Sprite[3]);
		buildingSprites.Add("Crossbow_Shadows", new Sprite[3]);

		buildingSprites.Add("Repeating Crossbow", new Sprite[3]);
		buildingSprites.Add("Repeating Crossbow_Shadows", new Sprite[3]);
		buildingSprites.Add("Sniper", new Sprite[3]);
		buildingSprites.Add("Sniper_Shadows", new Sprite[3]);

		buildingSprites.Add("Composite Bow", new Sprite[3]);
		buildingSprites.Add("Composite Bow_Shadows", new Sprite[3]);
		buildingSprites.Add("Rangers", new Sprite[3]);
		buildingSprites.Add("Rangers_Shadows", new Sprite[3]);

		buildingSprites.Add("Catapult", new Sprite[3]);
		buildingSprites.Add("Catapult_Shadows", new Sprite[3]);
		buildingSprites.Add("Ballista", new Sprite[3]);
		buildingSprites.Add("Ballista_Shadows", new Sprite[3]);

		buildingSprites.Add("Repeating Ballista", new Sprite[3]);
		buildingSprites.Add("Repeating Ballista_Shadows", new Sprite[3]);
		buildingSprites.Add("Cannon", new Sprite[3]);
		buildingSprites.Add("Cannon_Shadows", new Sprite[3]);

		buildingSprites.Add("Bombard", new Sprite[3]);
		buildingSprites.Add("Bombard_Shadows", new Sprite[3]);
		buildingSprites.Add("Bombardier", new Sprite[3]);
		buildingSprites.Add("Bombardier_Shadows", new Sprite[3]);

		buildingSprites.Add("Shrine", new Sprite[3]);
		buildingSprites.Add("Shrine_Shadows", new Sprite[3]);
		buildingSprites.Add("Temple", new Sprite[3]);
		buildingSprites.Add("Temple_Shadows", new Sprite[3]);
		buildingSprites.Add("Battle Temple", new Sprite[3]);
		buildingSprites.Add("Battle Temple_Shadows", new Sprite[3]);

        // The inspector arrays are read at this moment; assigning a new array to a field later
        // does not change the dictionary entry.
        buildingSprites.Add("Barracks", barracks);
        buildingSprites.Add("Barracks_Shadows", barracksShadows);
        buildingSprites.Add("Lumberjack", lumberjack);
        buildingSprites.Add("Lumberjack_Shadows", lumberjackShadows);
        buildingSprites.Add("Iron Mine", mine);
        buildingSprites.Add("Iron Mine_Shadows", mineShadows);
        buildingSprites.Add("Quarry", quarry);
        buildingSprites.Add("Quarry_Shadows", quarryShadows);
        buildingSprites.Add("Builder's Tent", tent);
        buildingSprites.Add("Builder's Tent_Shadows", tentShadows);

        buildingSpritesPrefabs = new Dictionary<string, GameObject[]>();
		buildingSpritesPrefabs.Add("Guards", new GameObject[4]);
		buildingSpritesPrefabs.Add("Catapult", new GameObject[4]);

		buildingSpritesPrefabs.Add("Scouts", new GameObject[4]);
		buildingSpritesPrefabs.Add("Shrine", new GameObject[4]);

		buildingSpritesPrefabs.Add("Crossbow", new GameObject[4]);
		buildingSpritesPrefabs.Add("Repeating Crossbow", new GameObject[4]);
		buildingSpritesPrefabs.Add("Sniper", new GameObject[4]);

		buildingSpritesPrefabs.Add("Composite Bow", new GameObject[4]);
		buildingSpritesPrefabs.Add("Rangers", new GameObject[4]);
		buildingSpritesPrefabs.Add("Outpost", new GameObject[4]);

		buildingSpritesPrefabs.Add("Cannon", new GameObject[4]);
		buildingSpritesPrefabs.Add("Bombard", new GameObject[4]);
		buildingSpritesPrefabs.Add("Ballista", new GameObject[4]);

		buildingSpritesPrefabs.Add("Repeating Ballista", new GameObject[4]);
		buildingSpritesPrefabs.Add("Temple", new GameObject[4]);
		buildingSpritesPrefabs.Add("Battle Temple", new GameObject[4]);
    	buildingSpritesPrefabs.Add("Bombardier", new GameObject[4]);

		buildingSpritesPrefabs.Add("Iron Mine", ironMinePrefabs);
        buildingSpritesPrefabs.Add("Quarry", quarryPrefabs);
        buildingSpritesPrefabs.Add("Lumberjack", lumberjackPrefabs);
        buildingSpritesPrefabs.Add("Builder's Tent", buildersTentPrefabs);
        buildingSpritesPrefabs.Add("Barracks", barracksPrefabs);
	}


	public void InitTowersInMap()
	{
    	// Seventeen tower names are tracked; AddTowerInMap ignores any other name.
    	towersInMap = new Dictionary<string, int>();
	    towersInMap.Add("Guards", 0);
	    towersInMap.Add("Composite Bow", 0);
	    towersInMap.Add("Rangers", 0);
	    towersInMap.Add("Crossbow", 0);
	    towersInMap.Add("Repeating Crossbow", 0);
	    towersInMap.Add("Sniper", 0);
	    towersInMap.Add("Scouts", 0);
	    towersInMap.Add("Outpost", 0);
	    towersInMap.Add("Shrine", 0);
	    towersInMap.Add("Temple", 0);
	    towersInMap.Add("Battle Temple", 0);
	    towersInMap.Add("Catapult", 0);
	    towersInMap.Add("Ballista", 0);
	    towersInMap.Add("Repeating Ballista", 0);
	    towersInMap.Add("Cannon", 0);
	    towersInMap.Add("Bombard", 0);
	    towersInMap.Add("Bombardier", 0);
	}

	public void AddTowerInMap(string tower)
	{
		if(towersInMap.ContainsKey(tower)) {
			towersInMap[tower] = towersInMap[tower] + 1;
		}
	}

	/// <summary>
	/// Returns true when the tracked count has dropped to zero or below, or when the name is not
	/// tracked. Catapult, Guards, Scouts and Shrine are never decremented and always return false.
	/// Example: Cannon at 1 becomes 0 and returns true; Cannon at 2 becomes 1 and returns false.
	/// </summary>
	public bool RemoveTowerInMap(string tower)
	{
		if(towersInMap.ContainsKey(tower)) {
	    if (tower != "Catapult" && tower != "Guards" && tower != "Scouts" && tower != "Shrine")
	    {
	      towersInMap[tower] = towersInMap[tower] - 1;
	      if (towersInMap[tower] <= 0)
	      {
	        return true;
	      }
	    }
	    return false;
	  } else {
	  	return true;
	  }
	}
	  /// <summary>
	  /// Returns false while at least one tower of that name is counted. Returns true when the
	  /// count is zero or below, or when the name is not tracked.
	  /// </summary>
	  public bool StillTowersInMap(string tower)
	  {
		  if(towersInMap.ContainsKey(tower)) {
		    if (towersInMap[tower] > 0)
		    {
		      return false;
		    }
		    return true;
		  } else {
		  	return true;
		  }
	  }
}
