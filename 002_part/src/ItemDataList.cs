/*
 * ScriptableObject asset holding an array of ItemData; ItemDatabase merges several of these into
 * one lookup.
 */
using UnityEngine;

public class ItemDataList : ScriptableObject
{
    public ItemData[] _items;

    public ItemDataList()
    {
    }

    public ItemData[] Items
    {
        get
        {
            return _items;
        }
    }
}
