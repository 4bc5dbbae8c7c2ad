using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the pools of builders and corpse visuals and tracks the soldiers and builders currently on
/// the map. Reached through the static _sum once AwakeCall has run.
/// </summary>
public class SoldierUnitsManager : MonoBehaviour
{
    public static SoldierUnitsManager _sum;

    public Dictionary<int, SoldierManager> soldiersOnPath;
    public List<Builder> buildersOnPath;
    public Dictionary<string, SoldierStats> soldiersStats;
    public List<Sprite> soldierPortraits;
    public GameObject soldierPlaceholder;
    public GameObject placeholderInstance;
    public SpriteRenderer placeholderSprite;
    public GameObject builderObject;
    public GameObject corpsePrefab;
    public GameObject soldierObject;
    public List<Builder> buildersPool = new List<Builder>();
    public List<PlayerUnitsCorpse> corpses = new List<PlayerUnitsCorpse>();
    public ResourceBuildingManager selectedBarracks;

    // Initializes the pool of builders
    public void InitBuildersPool()
    {
        // Base pool size plus the technology bonus
        int startpoolSize = 2;

        if (ArcadeTechManager._atm != null) {
            // The arcade tech manager takes precedence when present; otherwise
            // TechnologyManager.techCtrl must exist or this throws.
            startpoolSize += ArcadeTechManager._atm.BuildersNumberBonus();
        }
        else {
            startpoolSize += TechnologyManager.techCtrl.BuildersNumberBonus();
        }

        for (int i = 0; i < startpoolSize; i++)
        {
            Builder b = GameObject.Instantiate(builderObject).GetComponent<Builder>();
            buildersPool.Add(b);
            
            // IDs follow pool order, so the first builders get 0..startpoolSize-1 and later ones
            // continue from the pool count.
            b.GenerateID(i);
            b.Deactivate();
        }
    }

    // Returns an available builder from the pool. Creates a new one if all the builders are busy
    public Builder GetFreeBuilder()
    {
        Builder aux;
        // Look for a free Builder and Return it if found
        for (int i = 0; i < buildersPool.Count; i++)
        {
            // A builder that is inactive but still respawning is not free; handing it out would
            // reuse a unit mid-respawn.
            if (buildersPool[i].isActive == false && buildersPool[i].respawing == false)
            {
                return buildersPool[i];
            }
        }

        // Create a new one if all are busy
        aux = GameObject.Instantiate(builderObject).GetComponent<Builder>();
        // The new builder's ID equals the pool count before it is added, keeping IDs unique as
        // long as the pool only grows.
        aux.GenerateID(buildersPool.Count);
        buildersPool.Add(aux);
        // Returned deactivated; the caller is responsible for activating it.
        aux.Deactivate();
        
        return aux;
    }

    // Initializes the pool of unit's corpses. They are just for visuals
    public void InitUnitCorpses()
    {
        // Start with a pool of 5
        for (int i = 0; i < 5; i++)
        {
            PlayerUnitsCorpse c = GameObject.Instantiate(corpsePrefab).GetComponent<PlayerUnitsCorpse>();
            corpses.Add(c);
            
            c.Deactivate();
        }
    }

    // Returns an available unit's corpse from the pool. Instantiates a new one in case all are busy
    public PlayerUnitsCorpse GetCorpseFromPool()
    {
        PlayerUnitsCorpse aux;
        // Look for an available corpse and return it
        for (int i = 0; i < corpses.Count; i++)
        {
            if (corpses[i].isActive == false)
            {
                return corpses[i];
            }
        }

        // Instantiate a new one if all are busy
        aux = GameObject.Instantiate(corpsePrefab).GetComponent<PlayerUnitsCorpse>();
        corpses.Add(aux);
            
        // Returned inactive, so until the caller activates it the next request can hand out this
        // same corpse again.
        aux.Deactivate();
        
        return aux;
    }

    // Register to the System Manager
    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    // Startup function
    void AwakeCall(AwakenCompletedEvent e)
    {
        // The first instance to receive the awaken event becomes the singleton; any later
        // duplicate destroys its own GameObject.
        if(_sum == null)
        {
            _sum = this;
        }
        else if(_sum != this)
        {
            Destroy(gameObject);
        }
    }

    //Initialization of values
    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    void InitCall(InitCompletedEvent e)
    {
        soldiersOnPath = new Dictionary<int, SoldierManager>();
        buildersOnPath = new List<Builder>();
        soldiersStats = new Dictionary<string, SoldierStats>();

        // Stats must be loaded after soldiersStats is created here, since loading fills that
        // dictionary.
        XMLsManager._manager.LoadXMLSoldierStats();

        InitBuildersPool();
        InitUnitCorpses();
    }

    public Sprite GetRandomPortrait()
    {
        // Throws if soldierPortraits is empty; the int overload of Random.Range excludes the upper
        // bound, so every index is valid.
        return soldierPortraits[UnityEngine.Random.Range(0, soldierPortraits.Count)];
    }

    public void AddSoldier(int ID, SoldierManager soldier)
    {
        // Dictionary.Add throws on a duplicate ID, so a soldier must be removed before it is added
        // again.
        soldiersOnPath.Add(ID, soldier);
    }

    public void RemoveSoldier(int ID)
    {
        if (soldiersOnPath.ContainsKey(ID))
        {
            soldiersOnPath.Remove(ID);
        }
    }

    public void AddBuilder(Builder builder)
    {
        buildersOnPath.Add(builder);
    }

    public void RemoveBuilder(Builder builder)
    {
        if (buildersOnPath.Contains(builder))
        {
            buildersOnPath.Remove(builder);
        }
    }
}
