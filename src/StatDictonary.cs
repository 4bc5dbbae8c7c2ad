/*
 * Serializable string-to-float dictionary with a named XML root element for XmlSerializer.
 */
using UnityEngine;
using System.Xml.Serialization;

[System.Serializable]
[XmlRoot("DictionaryOfKeyAndValue")]
public class StatDictonary : SerializableDictionary<string, float>
{

}
