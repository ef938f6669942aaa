/*
 * Describes one shop item as editor-serialized fields behind read-only properties, and checks with
 * Validate whether it can be used. Validate requires a non-empty name and, for each of the four
 * item types, the data block that type needs with its prefab or bounds set. Data blocks belonging
 * to other types are not looked at. Cost, sell cost, requirements, tags and worker count are only
 * stored here and read by other code such as the shop.
 */
using UnityEngine;

[System.Serializable]
public class ItemData
{
    public string _name;
    public string _text;
    public string _category;
    public bool _enabled = true;
    /// <summary>
    /// Defaults to Placeable, the first ItemType member, so an item whose type was never set must
    /// carry placeable data to pass Validate.
    /// </summary>
    public ItemType _itemType;
    public Cost _cost;
    public Cost _sellCost;
    public Requirements _requirements;
    public bool _cantBeSold;
    public int _addWorkers;
    public string[] _applyTags;
    public string[] _removeTags;
    public bool _allowContinuousBuying;
    public CurrencyExchangeData _currencyExchangeData;
    public TerrainExpansionData _terrainExpansionData;
    public PlaceableItemData _placeableData;
    public PlaceableUpgradeData _placeableUpgradeData;

    /// <summary>
    /// Leaves each field at its default; only _enabled starts true.
    /// </summary>
    public ItemData()
    {
    }

    // An item is usable when it is named and carries the data its type needs.
    public bool Validate()
    {
        // A null or empty name fails at once, before the type check, and logs its own error
        // instead of the missing-data one.
        if (_name == null || _name == string.Empty)
        {
            Debug.LogError("Unnamed item found");
            return false;
        }

        // Starts true so that a type with no case below would pass; each case overwrites it with
        // its own check.
        bool valid = true;
        switch (_itemType)
        {
            case ItemType.Placeable:
                // The && stops at a missing data block before Prefab is read.
                valid = _placeableData != null && _placeableData.Prefab != null;
                break;
            case ItemType.TerrainExpansion:
                valid = _terrainExpansionData != null && _terrainExpansionData.Bounds != null;
                break;
            case ItemType.PlaceableUpgrade:
                // An upgrade needs its data block with both Prefab and NewPrefab set; either one
                // null fails the item.
                valid = _placeableUpgradeData != null && _placeableUpgradeData.Prefab != null && _placeableUpgradeData.NewPrefab != null;
                break;
            case ItemType.CurrencyExchange:
                valid = _currencyExchangeData != null;
                break;
        }

        if (!valid)
        {
            // The log names the item and its type so the bad entry can be found in the data.
            Debug.LogError("Item " + _name + " misses the data of its type " + _itemType);
        }

        return valid;
    }

    public string Name
    {
        get
        {
            return _name;
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }
    }

    public string Category
    {
        get
        {
            return _category;
        }
    }

    public bool Enabled
    {
        get
        {
            return _enabled;
        }
    }

    public ItemType ItemType
    {
        get
        {
            return _itemType;
        }
    }

    public Cost Cost
    {
        get
        {
            return _cost;
        }
    }

    public Cost SellCost
    {
        get
        {
            return _sellCost;
        }
    }

    public Requirements Requirements
    {
        get
        {
            return _requirements;
        }
    }

    public bool CantBeSold
    {
        get
        {
            return _cantBeSold;
        }
    }

    public int AddWorkers
    {
        get
        {
            return _addWorkers;
        }
    }

    public string[] ApplyTags
    {
        get
        {
            return _applyTags;
        }
    }

    public string[] RemoveTags
    {
        get
        {
            return _removeTags;
        }
    }

    public bool AllowContinuousBuying
    {
        get
        {
            return _allowContinuousBuying;
        }
    }

    public CurrencyExchangeData CurrencyExchangeData
    {
        get
        {
            return _currencyExchangeData;
        }
    }

    public TerrainExpansionData TerrainExpansionData
    {
        get
        {
            return _terrainExpansionData;
        }
    }

    public PlaceableItemData PlaceableData
    {
        get
        {
            return _placeableData;
        }
    }

    public PlaceableUpgradeData PlaceableUpgradeData
    {
        get
        {
            return _placeableUpgradeData;
        }
    }
}
