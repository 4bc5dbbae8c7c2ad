using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Base of the dictionaries filled in the inspector. Entries are stored as two parallel lists, so
/// they keep the order in which they were entered and enumerate in that order. A key lookup with no
/// entry throws KeyNotFoundException, like a Dictionary. The int indexer reads the entry at a
/// position instead of by key, and it is the one chosen for an int argument even when TKey is int.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : IEnumerable<KeyValuePair<TKey, TValue>>, IXmlSerializable
{
    [SerializeField]
    private List<TKey> keys = new List<TKey>();
    [SerializeField]
    private List<TValue> values = new List<TValue>();

    /// <summary>
    /// Position of each key in the lists. It is not serialized and is rebuilt whenever the lists
    /// were filled by a deserializer rather than through Add.
    /// </summary>
    private Dictionary<TKey, int> positions;
    private int indexedCount = -1;

    /// <summary>
    /// One stored entry. It converts to its value, so it can be assigned where a TValue is
    /// expected.
    /// </summary>
    public struct Entry
    {
        public TKey Key;
        public TValue Value;

        public Entry(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public static implicit operator TValue(Entry entry)
        {
            return entry.Value;
        }
    }

    public TValue this[TKey key]
    {
        get { return values[Positions()[key]]; }
    }

    public Entry this[int position]
    {
        get { return new Entry(keys[position], values[position]); }
    }

    /// <summary>
    /// A key that is already present throws ArgumentException, like Dictionary.Add.
    /// </summary>
    public void Add(TKey key, TValue value)
    {
        Positions().Add(key, keys.Count);
        keys.Add(key);
        values.Add(value);
        indexedCount = keys.Count;
    }

    private Dictionary<TKey, int> Positions()
    {
        if (positions == null || indexedCount != keys.Count)
        {
            positions = new Dictionary<TKey, int>();
            // A key entered twice in the inspector resolves to its first entry.
            for (int i = 0; i < keys.Count; i++)
            {
                if (!positions.ContainsKey(keys[i]))
                {
                    positions.Add(keys[i], i);
                }
            }
            indexedCount = keys.Count;
        }
        return positions;
    }

    public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
    {
        for (int i = 0; i < keys.Count; i++)
        {
            yield return new KeyValuePair<TKey, TValue>(keys[i], values[i]);
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The entries in their stored order.
    /// </summary>
    public List<KeyValuePair<TKey, TValue>> ToList()
    {
        return new List<KeyValuePair<TKey, TValue>>(this);
    }

    #region XML

    public XmlSchema GetSchema()
    {
        return null;
    }

    /// <summary>
    /// Reads the entries written by WriteXml: one Entry element per pair, holding a Key and a
    /// Value element, each serialized with the XmlSerializer of its type.
    /// </summary>
    public void ReadXml(XmlReader reader)
    {
        XmlSerializer keyReader = new XmlSerializer(typeof(TKey));
        XmlSerializer valueReader = new XmlSerializer(typeof(TValue));

        bool isEmpty = reader.IsEmptyElement;
        reader.ReadStartElement();
        if (isEmpty)
        {
            return;
        }

        reader.MoveToContent();
        while (reader.NodeType == XmlNodeType.Element)
        {
            reader.ReadStartElement("Entry");
            reader.ReadStartElement("Key");
            TKey key = (TKey)keyReader.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadStartElement("Value");
            TValue value = (TValue)valueReader.Deserialize(reader);
            reader.ReadEndElement();
            reader.ReadEndElement();
            Add(key, value);
            reader.MoveToContent();
        }
        reader.ReadEndElement();
    }

    public void WriteXml(XmlWriter writer)
    {
        XmlSerializer keyWriter = new XmlSerializer(typeof(TKey));
        XmlSerializer valueWriter = new XmlSerializer(typeof(TValue));

        for (int i = 0; i < keys.Count; i++)
        {
            writer.WriteStartElement("Entry");
            writer.WriteStartElement("Key");
            keyWriter.Serialize(writer, keys[i]);
            writer.WriteEndElement();
            writer.WriteStartElement("Value");
            valueWriter.Serialize(writer, values[i]);
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }

    #endregion
}
