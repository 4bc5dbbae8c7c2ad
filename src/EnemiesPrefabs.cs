/*
 * String-to-GameObject dictionary type marked serializable for Unity storage.
 */
using UnityEngine;

[System.Serializable]
public class EnemiesPrefabs : SerializableDictionary<string, GameObject> { }
