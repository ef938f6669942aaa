/*
 * Serializable description of a recipe: display texts, type, requirements, the cost to start it
 * and the cost to accelerate it, its reward, production and rot durations, image prefabs, an order
 * value and an enabled switch. Most values are exposed read-only. Name, Text, Description and the
 * notification text also have setters.
 */
using UnityEngine;

[System.Serializable]
public class HarvestRecipe
{
    /// <summary>
    /// Lookup key in HarvestRecipeList; recipes with empty or repeated names are left out of its
    /// index.
    /// </summary>
    public string _name;
    public string _text;
    public string _description;
    public HarvestRecipeType _recipeType;
    public Requirements _requirements;
    public Cost _cost;
    public Cost _costToAccelerate;
    public Reward _reward;
    /// <summary>
    /// Durations are stored as TimeSpanWrapper; the TimeToProduce and TimeToRot getters rely on a
    /// conversion from that type to System.TimeSpan.
    /// </summary>
    public TimeSpanWrapper _timeToProduce;
    public TimeSpanWrapper _timeToRot;
    public GameObject _thumbImagePrefab;
    public GameObject _largeImagePrefab;
    public int _order;
    /// <summary>
    /// Recipes with this set to false are skipped when HarvestRecipeList builds its index.
    /// </summary>
    public bool _enabled = true;
    /// <summary>
    /// Default text for LocalNotificationCompletionText; the property setter can replace it at
    /// runtime.
    /// </summary>
    public string _localNotificationCompletionText = "Recipe done!";

    public HarvestRecipe()
    {
    }

    public string LocalNotificationCompletionText
    {
        get
        {
            return _localNotificationCompletionText;
        }

        set
        {
            _localNotificationCompletionText = value;
        }
    }

    public GameObject LargeImagePrefab
    {
        get
        {
            return _largeImagePrefab;
        }
    }

    public HarvestRecipeType RecipeType
    {
        get
        {
            return _recipeType;
        }
    }

    public GameObject ThumbImagePrefab
    {
        get
        {
            return _thumbImagePrefab;
        }
    }

    public Cost Cost
    {
        get
        {
            return _cost;
        }
    }

    public Cost CostToAccelerate
    {
        get
        {
            return _costToAccelerate;
        }
    }

    public string Description
    {
        set
        {
            _description = value;
        }

        get
        {
            return _description;
        }
    }

    public string Name
    {
        get
        {
            return _name;
        }

        set
        {
            _name = value;
        }
    }

    public Requirements Requirements
    {
        get
        {
            return _requirements;
        }
    }

    public Reward Reward
    {
        get
        {
            return _reward;
        }
    }

    public string Text
    {
        get
        {
            return _text;
        }

        set
        {
            _text = value;
        }
    }

    public System.TimeSpan TimeToProduce
    {
        get
        {
            return _timeToProduce;
        }
    }

    public System.TimeSpan TimeToRot
    {
        get
        {
            return _timeToRot;
        }
    }

    public int Order
    {
        get
        {
            return _order;
        }
    }

    public bool Enabled
    {
        get
        {
            return _enabled;
        }
    }
}
