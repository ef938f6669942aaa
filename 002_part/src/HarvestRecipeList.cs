/*
 * A ScriptableObject asset that holds recipes in an array and serves them by name and by
 * enumeration. Both the indexer and GetEnumerator go through RecipesDatabase, which builds a
 * name-keyed dictionary from _recipes on first use and keeps it afterwards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HarvestRecipeList : ScriptableObject, IEnumerable<HarvestRecipe>
{
    public HarvestRecipe[] _recipes;

    Dictionary<string, HarvestRecipe> _recipesDatabase;
    
    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Built lazily and only once, so later edits to _recipes are not picked up. Disabled recipes
    /// are skipped, and unnamed ones are logged and skipped. For a duplicate name, Dictionary.Add
    /// throws, the error is logged and the first recipe keeps the name.
    /// </summary>
    protected Dictionary<string, HarvestRecipe> RecipesDatabase
    {
        get
        {
            if (_recipesDatabase == null)
            {
                // Capacity is the array length, an upper bound on the entries kept.
                _recipesDatabase = new Dictionary<string, HarvestRecipe>(_recipes.GetLength(0));
                foreach (HarvestRecipe recipe in _recipes)
                {
                    if (!recipe.Enabled)
                    {
                        continue;
                    }

                    if (recipe.Name == null || recipe.Name == string.Empty)
                    {
                        Debug.LogError("Unnamed recipe found");
                        continue;
                    }

                    try
                    {
                        _recipesDatabase.Add(recipe.Name, recipe);
                    }
                    catch
                    {
                        Debug.LogError("Duplicated recipe found: " + recipe.Name);
                    }
                }
            }

            return _recipesDatabase;
        }
    }

    /// <summary>
    /// Returns null for names that are unknown, disabled or dropped as duplicates.
    /// </summary>
    public HarvestRecipe this[string name]
    {
        get
        {
            HarvestRecipe recipe;
            if (RecipesDatabase.TryGetValue(name, out recipe))
            {
                return recipe;
            }

            return null;
        }
    }

    /// <summary>
    /// Yields the indexed recipes in the dictionary's order, not the array order.
    /// </summary>
    public IEnumerator<HarvestRecipe> GetEnumerator()
    {
        return RecipesDatabase.Values.GetEnumerator();
    }
}
