/*
 * Serializable wrapper around the GridBounds rectangle of a terrain expansion, read through
 * Bounds.
 */
using UnityEngine;

[System.Serializable]
public class TerrainExpansionData
{
    public GridBounds _bounds;

    public TerrainExpansionData()
    {
    }

    public GridBounds Bounds
    {
        get
        {
            return _bounds;
        }
    }
}
