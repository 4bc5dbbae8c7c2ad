/*
 * Holds one shared instance of the temple-power data. When the awaken event fires, it claims the
 * static slot, creates empty power and descriptor tables, and asks the XML manager to load temple
 * data. It then copies the descriptor keys into a name list. TemplePower is a plain record of a
 * temple type and its aura and slow values.
 */
using UnityEngine;
using System.Collections.Generic;

public class GeneralMagicManager : MonoBehaviour
{
    public static GeneralMagicManager _gmm;

	public AbilitiesIconsDict templePowersIcons;

	public Dictionary<int, TemplePower> templePowers; 

	public Dictionary<string, KeyValuePair<string, int>> templeSkillsDescriptors;

	public GameObject blessEffectOnUnit;

	public GameObject blessEffectOnEnemy;

	public GameObject blessEffectOnTower;

	public GameObject flockOfRavens;

	public GameObject ravensSummoning;

	public GameObject summonBear;

	public GameObject martydomEffect;

    public List<string> templeAbilitiesNames;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    /// <summary>
    /// Runs once per registration, since RegisterToManager subscribes with AddListenerOnce. A
    /// duplicate instance still runs the rest of this method, because Destroy only takes effect at
    /// the end of the frame.
    /// </summary>
    void AwakeCall(AwakenCompletedEvent e)
    {
        if (_gmm == null) //if not, set instance to this
        {
            _gmm = this;
        }
        //If instance already exists and it's not this:
        else if (_gmm != this)
        {
            //Destroy this, this enforces our singleton pattern so there can only be one instance of GeneralMagicManager.
            Destroy(gameObject);
        }

        templePowers = new Dictionary<int, TemplePower>();
        templeSkillsDescriptors = new Dictionary<string, KeyValuePair<string, int>>();
        XMLsManager._manager.LoadXMLTempleData();
        templeAbilitiesNames = new List<string>();
        // Built after the load call, so it lists whatever keys the descriptor table holds at that
        // point, in the dictionary's enumeration order.
        foreach(string k in templeSkillsDescriptors.Keys)
        {
            templeAbilitiesNames.Add(k);
        }
    }
}

public class TemplePower
{
	public int templeType;

	public float auraMoralModifier;

	public float auraDefenseBonus;

	public float slowEffect;

	public float slowDuration;

	public TemplePower(int t, float m, float d, float s, float sd)
	{
		this.templeType = t;
		this.auraMoralModifier = m;
		this.auraDefenseBonus = d;
		this.slowEffect = s;
		this.slowDuration = sd;
	}
}
