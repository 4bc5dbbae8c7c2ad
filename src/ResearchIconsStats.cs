/*
 * Declares a serializable dictionary that maps string keys to Sprite images.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



[System.Serializable]
public class ResearchIconsStats : SerializableDictionary<string, Sprite> { }
