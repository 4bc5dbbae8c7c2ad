/*
 * Declares a string-keyed Sprite dictionary type marked Serializable for Unity.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class AbilitiesIcons : SerializableDictionary<string, Sprite> { }
