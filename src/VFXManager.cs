/*
 * Pools four kinds of effect objects, small and large explosions, stone explosions and earth
 * debris, each in its own list fed by its own prefab. On the init event each pool is prefilled
 * with five objects, except the large explosion pool with three. Each getter hands back the first
 * entry whose isActive is false and, when none is free, instantiates another and appends it, so
 * pools only grow. The getters need the pools built on the init event; before it the lists are
 * null.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class VFXManager : MonoBehaviour
{
    public static VFXManager _manager;

    // Small Explosion Prefab
    public List<VFX> e1_pool;
    public GameObject e1_prefab;

    // Explosion Large Prefab
    public List<VFX> e__large_pool;
    public GameObject e_large_prefab;

    // Stone Explosion (low weight, e.g. Invader)
    public List<VFX> i1_pool;
    public GameObject i1_prefab;

    // Debris (earth)
    public List<VFX> d1_pool;
    public GameObject d1_prefab;

    public void RegisterToManager()
    {
        EventManager.Instance.AddListenerOnce<AwakenCompletedEvent>(AwakeCall);
    }

    private void AwakeCall(AwakenCompletedEvent e)
    {
        // Singleton
        if (_manager == null)
        {
            _manager = this;
        }
        else if (_manager != this)
        {
            Destroy(this.gameObject);
        }
    }

    public void Init()
    {
        EventManager.Instance.AddListenerOnce<InitCompletedEvent>(InitCall);
    }

    private void InitCall(InitCompletedEvent e)
    {
        GenerateE1Pool();
        GenerateI1Pool();
        GenerateD1Pool();
        GenerateELargePool();
    }

    public void GenerateE1Pool()
	{
		e1_pool = new List<VFX>();
		for (int i = 0; i < 5; i++)
		{
			VFX newVFX = Instantiate(e1_prefab).GetComponent<VFX>();
			e1_pool.Add(newVFX);
		}
	}

	public VFX GetE1Explosion()
    {
		// Try to find one inactive explosion
		for (int i = 0; i < e1_pool.Count; i++)
		{
			// The getter does not mark the entry active, so two calls before the caller activates
			// the first one return the same object.
			if (!e1_pool[i].isActive)
				return e1_pool[i];
		}
		// Otherwise create one to full pool
		VFX newVFX = Instantiate(e1_prefab).GetComponent<VFX>();
		// With all five starting entries active, a sixth call reaches here, and the new object is
		// appended as the sixth entry and returned.
		e1_pool.Add(newVFX);
		return newVFX;
	}

	public void GenerateELargePool()
    {
        e__large_pool = new List<VFX>();
        // The large pool starts with three objects but grows on demand like the others.
        for (int i = 0; i < 3; i++)
        {
            VFX newVFX = Instantiate(e_large_prefab).GetComponent<VFX>();
            e__large_pool.Add(newVFX);
        }
    }

    public VFX GetELargeExplosion()
    {
        // Try to find one inactive explosion
        for (int i = 0; i < e__large_pool.Count; i++)
        {
            if (!e__large_pool[i].isActive)
                return e__large_pool[i];
        }
        // Otherwise create one to full pool
        VFX newVFX = Instantiate(e_large_prefab).GetComponent<VFX>();
        e__large_pool.Add(newVFX);
        return newVFX;
    }

    public void GenerateI1Pool()
    {
	    i1_pool = new List<VFX>();
	    for (int i = 0; i < 5; i++)
	    {
		    VFX newVFX = Instantiate(i1_prefab).GetComponent<VFX>();
		    i1_pool.Add(newVFX);
	    }
    }

    public VFX GetI1Explosion()
    {
	    // Try to find one inactive explosion
	    for (int i = 0; i < i1_pool.Count; i++)
	    {
		    if (!i1_pool[i].isActive)
			    return i1_pool[i];
	    }
	    // Otherwise create one to full pool
	    VFX newVFX = Instantiate(i1_prefab).GetComponent<VFX>();
	    i1_pool.Add(newVFX);
	    return newVFX;
    }
    
    public void GenerateD1Pool()
    {
	    d1_pool = new List<VFX>();
	    for (int i = 0; i < 5; i++)
	    {
		    VFX newVFX = Instantiate(d1_prefab).GetComponent<VFX>();
		    d1_pool.Add(newVFX);
	    }
    }

    public VFX GetD1Debris()
    {
	    // Try to find one inactive debris
	    for (int i = 0; i < d1_pool.Count; i++)
	    {
		    if (!d1_pool[i].isActive)
			    return d1_pool[i];
	    }
	    // Otherwise create one to full pool
	    VFX newVFX = Instantiate(d1_prefab).GetComponent<VFX>();
	    d1_pool.Add(newVFX);
	    return newVFX;
    }
}
