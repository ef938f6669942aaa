/*
 * Serializable pair of prefabs for a placeable upgrade, exposed read-only as Prefab and NewPrefab.
 */
using UnityEngine;

[System.Serializable]
public class PlaceableUpgradeData
{
    public GameObject _prefab;
    public GameObject _newPrefab;

    public PlaceableUpgradeData()
    {
    }

    public GameObject Prefab
    {
        get
        {
            return _prefab;
        }
    }

    public GameObject NewPrefab
    {
        get
        {
            return _newPrefab;
        }
    }
}
