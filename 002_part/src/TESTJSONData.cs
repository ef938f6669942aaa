/*
 * Applies JSON override values from CNGSJSONData to a store item. The static constructor sets the
 * data paths and download location before the first use of TESTJSONData, so Load and OverrideItem
 * run with them set. OverrideItem looks up each CStoreItem.Attribute name under one fixed item key
 * and overwrites a field only when its lookup succeeds.
 */
using UnityEngine;

public class CStoreItem
{
	/// <summary>
	/// Index order matters: 0 feeds CommonCurrency, 1 feeds RareCurrency and 2 feeds Level in
	/// OverrideItem.
	/// </summary>
	public static string[] Attribute = {"coins", "bucks", "level"};

    public ushort Level;
    public ulong  CommonCurrency;   // coins
    public ulong  RareCurrency;     // bucks

    public CStoreItem()
    {
        Level = 0;
        CommonCurrency = 0;
        RareCurrency = 0;
    }

    public override string ToString()
    {
        return "CStoreItem: " + Level + "," + CommonCurrency + "," + RareCurrency;
    }
}

public class TESTJSONData
{
	static TESTJSONData()
	{
		CNGSJSONData.SetUpPath("configure.dat", "override.json", "override");
		CNGSJSONData.SetDownloadServerURL("http://cdn.example/override/");
	}

	public static void Load()
	{
		CNGSJSONData.Load();
	}

    public static void OverrideItem(ref CStoreItem storeItem)
    {
        ulong value = 0;
        // Concatenation gives the key "2520451_2".
        string itemUuid = 2520451 + "_" + 2;

        if (CNGSJSONData.FindIntAttribute(itemUuid, CStoreItem.Attribute[0], ref value))
            storeItem.CommonCurrency = value;
        if (CNGSJSONData.FindIntAttribute(itemUuid, CStoreItem.Attribute[1], ref value))
            storeItem.RareCurrency = value;
        if (CNGSJSONData.FindIntAttribute(itemUuid, CStoreItem.Attribute[2], ref value))
            storeItem.Level = (ushort)value;
    }

} // TESTJSONData
