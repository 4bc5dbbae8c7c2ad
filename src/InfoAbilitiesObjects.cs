/*
 * Declares a string-keyed GameObject dictionary type marked Serializable for Unity.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class InfoAbilitiesObjects : SerializableDictionary<string, GameObject> { }
