/*
 * Serializable dictionary from string keys to Vital values, given a named XML root element.
 */
using System;
using UnityEngine;
using System.Xml.Serialization;


[Serializable]
[XmlRoot("DictionaryOfStringKeyAndVitalValue")]
public class VitalDictionary : SerializableDictionary<string, Vital> {

}
