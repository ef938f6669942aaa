using System;
using System.Collections.Generic;

// How many of each item the player owns, by item name.
public class Inventory
{
    public Inventory()
    {
    }

    public bool Has(ItemData item)
    {
        return GetCount(item) > 0;
    }

    private int GetCount(ItemData item)
    {
        int count = 0;
        _items.TryGetValue(item.Name, out count);
        return count;
    }

    public void Add(ItemData item, int count)
    {
        _items[item.Name] = GetCount(item) + count;
        OnChanged();
    }

    public void Remove(ItemData item, int count)
    {
        int left = GetCount(item) - count;
        if (left > 0)
        {
            _items[item.Name] = left;
        }
        else
        {
            _items.Remove(item.Name);
        }
        OnChanged();
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveArray itemsArray = new SaveArray();
        foreach (KeyValuePair<string, int> itemPair in _items)
        {
            SaveObject itemObject = new SaveObject();
            itemObject["Name"] = itemPair.Key;
            itemObject["Count"] = itemPair.Value;
            itemsArray.Add(itemObject);
        }
        saveObject["Items"] = itemsArray;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _items.Clear();
        SaveArray itemsArray = saveObject["Items"] as SaveArray;
        foreach (SaveObject itemObject in itemsArray)
        {
            _items.Add((string)itemObject["Name"], (int)itemObject["Count"]);
        }
        OnChanged();
    }

    protected void OnChanged()
    {
        if (Changed != null)
        {
            Changed(this, EventArgs.Empty);
        }
    }

    private Dictionary<string, int> _items = new Dictionary<string, int>();

    public event EventHandler Changed;
}
