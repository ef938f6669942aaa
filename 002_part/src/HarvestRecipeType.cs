public enum HarvestRecipeType
{
    Food,
    Act
}
