/*
 * Builds a name-keyed lookup of ItemData from several ItemDataList assets, once, in the
 * constructor, and then serves items by name or by enumeration.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemDatabase : IEnumerable<ItemData>
{
    Dictionary<string, ItemData> _database;

    /// <summary>
    /// Lists are read in array order. Items that are disabled or fail Validate are skipped. When a
    /// name repeats, even across different lists, Dictionary.Add throws, the error is logged and
    /// the first item keeps the name.
    /// </summary>
    public ItemDatabase(ItemDataList[] itemDataLists)
    {
        _database = new Dictionary<string, ItemData>();
        
        foreach (ItemDataList itemDataList in itemDataLists)
        {
            foreach (ItemData item in itemDataList.Items)
            {
                if (!item.Enabled)
                {
                    continue;
                }
                
                if (!item.Validate())
                {
                    continue;
                }

                try
                {
                    _database.Add(item.Name, item);
                }
                catch
                {
                    Debug.LogError("Duplicated item found in database: " + item.Name);
                }
            }
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Returns null when no kept item has that name.
    /// </summary>
    public ItemData this[string name]
    {
        get
        {
            ItemData item;
            if (_database.TryGetValue(name, out item))
            {
                return item;
            }

            return null;
        }
    }

    /// <summary>
    /// Enumerates only the kept items, in the dictionary's order.
    /// </summary>
    public IEnumerator<ItemData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }
}
