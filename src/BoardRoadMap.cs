/*
 * Keeps per-field int-to-bool tables in a Unity asset. Each item copies its dictionary into
 * parallel key and value lists before serialization and rebuilds it from them after loading, since
 * Unity does not serialize Dictionary directly. BoardRoadMap holds a list of these items and a
 * search range, and Clear resets both.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BoardRoadMapItem : ISerializationCallbackReceiver
{
    public Dictionary<int, bool> dic;
    public List<int> _keys = new List<int>();
    public List<bool> _values = new List<bool>();

    public BoardRoadMapItem(int dicSize)
    {
        dic = new Dictionary<int, bool>(dicSize);
        _keys = new List<int>();
        _values = new List<bool>();
    }

    public void OnBeforeSerialize()
    {
        _keys.Clear();
        _values.Clear();
        foreach (KeyValuePair<int, bool> kvp in dic)
        {
            _keys.Add(kvp.Key);
            _values.Add(kvp.Value);
        }
    }

    public void OnAfterDeserialize()
    {
        dic = new Dictionary<int, bool>();
        // Only as many pairs as both lists hold are restored, so extra keys or values are dropped.
        // A repeated key makes Add throw.
        for (int i = 0; i != Mathf.Min(_keys.Count, _values.Count); i++)
            dic.Add(_keys[i], _values[i]);
    }
}

[Serializable]
public class BoardRoadMap : ScriptableObject
{
    public List<BoardRoadMapItem> map;
    public int SearchRange = -1;
    public BoardRoadMap(int numberOfFields, int searchRange)
    {
        Clear(numberOfFields, searchRange);
    }


    public void Clear(int numberOfFields, int searchRange)
    {
        if (map != null)
        {
            map.Clear();
            // Capacity is set after the list is emptied, so a smaller size cannot fall below
            // Count. A negative numberOfFields throws here.
            map.Capacity = numberOfFields;
        }
        else
        {
            map = new List<BoardRoadMapItem>(numberOfFields);
        }
        SearchRange = searchRange;
    }


}
