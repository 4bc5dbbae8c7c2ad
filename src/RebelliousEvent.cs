/*
 * Describes a rebellious event with its seriousness, texts, duration and a list of named effect
 * modifiers. EventContains looks up an effect by name, and Clone fills this instance from a
 * template event.
 */
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class RebelliousEvent 
{
    public int eventID;
    public string name = "";
    public int seriousness;
    public string description = "";
    public string effectsDescription = "";
    public int ID;
    public int duration;

    public bool instantEvent = true;

    public bool atteptingPrevention;

    public bool isOver;
    public bool activated;

    public List<EffectModifier> effects;
    
    
    public RebelliousEvent()
    {
        effects = new List<EffectModifier>();   
    }

    /// <summary>
    /// Returns the index of the first effect whose name matches, or -1 when none does or the list
    /// is empty.
    /// </summary>
    public int EventContains(string name)
    {
        foreach(EffectModifier em in effects)
        {
            if( em.effectName == name)
            {
                return effects.IndexOf(em);
            }
        }

        return -1;
    }

    /// <summary>
    /// Copies fields from rev and appends its effects to this list without clearing it, so cloning
    /// twice duplicates effects; ID is not copied.
    /// </summary>
    public void Clone(RebelliousEvent rev)
    {
        eventID = rev.eventID;
        name = rev.name;
        seriousness = rev.seriousness;
        description = rev.description;
        effectsDescription = rev.effectsDescription;
        duration = rev.duration;
        isOver = rev.isOver;
        activated = rev.activated;
        instantEvent = rev.instantEvent;

        // The same EffectModifier objects are added, so the clone and the source share them.
        // atteptingPrevention is not copied either.
        foreach(EffectModifier EM in rev.effects)
            effects.Add(EM);

    } 
}
