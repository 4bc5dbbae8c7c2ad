/*
 * String-to-Sprite dictionary type marked serializable for Unity storage.
 */
using UnityEngine;

[System.Serializable]
public class EnemiesSpritesDict : SerializableDictionary<string, Sprite> { }
