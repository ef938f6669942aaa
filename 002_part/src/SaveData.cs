// Placeable.cs imports this namespace; the save classes themselves are in the global namespace like their callers.
namespace SaveData
{
}
