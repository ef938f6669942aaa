/*
 * Serializable reference to the prefab for a placeable item, read through Prefab.
 */
using UnityEngine;

[System.Serializable]
public class PlaceableItemData
{
    public GameObject _prefab;

    public PlaceableItemData()
    {
    }

    public GameObject Prefab
    {
        get
        {
            return _prefab;
        }
    }
}
