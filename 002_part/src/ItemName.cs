using UnityEngine;

// Names the item of the item database that a placed object was bought as.
[AddComponentMenu("Game/Item Name")]
public class ItemName : MonoBehaviour
{
    public string Name
    {
        get { return _itemName; }
        set { _itemName = value; }
    }

    public ItemData Data
    {
        get { return GameManager.Instance.ItemDatabase[_itemName]; }
    }

    [SerializeField]
    public string _itemName;
}
