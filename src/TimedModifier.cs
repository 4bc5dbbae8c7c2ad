/*
 * Key of category, type and id that the four-argument InitModifier registers on a province.
 */
using UnityEngine;

public class TimedModifier
{
    public int category;
    public int type;
    public int id;
    public TimedModifier()
    {}
    public TimedModifier(int cat, int type, int id)
    {
        category = cat;
        this.type = type;
        this.id = id;
    }
}
