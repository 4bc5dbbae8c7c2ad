/*
 * Name and integer value pair describing one effect applied by an event or a news item.
 */
using UnityEngine;

public class EffectModifier
{
   public string effectName;
   public int effectValue;

    public EffectModifier()
    {

    }

   public EffectModifier(string name, int value)
   {
        effectName = name;
        effectValue = value;     
   } 
}
