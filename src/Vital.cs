using System;

/// <summary>
/// Value type of VitalDictionary. Nothing reads a member of it yet, so it carries no data; it
/// only needs the public parameterless constructor that XML serialization uses.
/// </summary>
[Serializable]
public class Vital
{
}
