/// <summary>
/// Kinds of item; Validate and the shop's purchase each branch on them.
/// </summary>
public enum ItemType
{
    Placeable,
    TerrainExpansion,
    PlaceableUpgrade,
    CurrencyExchange
}
