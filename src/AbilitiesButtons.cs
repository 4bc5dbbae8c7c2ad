/*
 * Declares a string-keyed Button dictionary type marked Serializable for Unity.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AbilitiesButtons : SerializableDictionary<string, Button> { }
