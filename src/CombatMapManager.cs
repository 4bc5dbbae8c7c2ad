/*
 * Holds one battle's resource counters and the corpses of enemies. The static cmm points at the
 * first instance. The Add methods accept any sign with no bounds. CorpseManager appends enemy
 * corpses, and FadeCorpses fades them all and starts a fresh list.
 */
using System.Collections.Generic;
using UnityEngine;

public class CombatMapManager : MonoBehaviour
{
    public static CombatMapManager cmm;
    
    int gold = 0;
    int wood = 0;
    int stone = 0;

    int iron = 0;

    /// <summary>
    /// Null until Start runs.
    /// </summary>
    public List<CorpseManager> corpses;

    void Awake()
    {
        if (cmm == null)
        {
            cmm = this;
        }
        else
        {
            Destroy(this);
        }
    }

    public int GetGold()
    {
        return gold;
    }
    public int GetWood()
    {
        return wood;
    }
    public int GetStone()
    {
        return stone;
    }
    public int GetIron()
    {
        return iron;
    }
    public void AddGold(int mod)
    {
        gold += mod;
    }
    public void AddWood(int mod)
    {
        wood += mod;
    }
    public void AddStone(int mod)
    {
        stone += mod;
    }
    public void AddIron(int mod)
    {
        iron += mod;
    }

    public void InitMap()
    {
    }
    private void Start()
    {

        corpses = new List<CorpseManager>();
    }

    public void FadeCorpses()
    {
        foreach(var c in corpses)
        {
            c.Fade();
        }
        // Replaced rather than cleared, so the faded corpses are no longer tracked here.
        corpses = new List<CorpseManager>();
    }
}
