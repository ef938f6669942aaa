using UnityEngine;

/// <summary>
/// The cells a placeable covers (Width x Height, before rotation) and, per cell, the tile flags it
/// sets when placed (PlacementApply) and the tile flags it needs to be placed (PlacementCheck).
/// Each layer holds one set for all the cells of the footprint.
/// </summary>
[AddComponentMenu("Grid System/Footprint")]
public class Footprint : MonoBehaviour
{
    public int _width = 1;
    public int _height = 1;
    public PlacementApplyLayer _placementApply;
    public PlacementCheckLayer _placementCheck;

    [System.Serializable]
    public struct ApplyFlags
    {
        public TileFlags _flags;
        // The tile takes this placeable as its Placeable.
        public bool _placeable;

        public bool Placeable
        {
            get
            {
                return _placeable;
            }
        }

        public static implicit operator TileFlags(ApplyFlags applyFlags)
        {
            return applyFlags._flags;
        }
    }

    [System.Serializable]
    public class PlacementApplyLayer
    {
        [System.Serializable]
        public class Set
        {
            public ApplyFlags _applyFlags;

            public ApplyFlags ApplyFlags
            {
                get
                {
                    return _applyFlags;
                }
            }
        }

        public Set _tileSet;

        public Set GetTileSet(int x, int y)
        {
            return _tileSet;
        }
    }

    [System.Serializable]
    public class PlacementCheckLayer
    {
        [System.Serializable]
        public class Set
        {
            public TileFlags _requiredFlags;
            public TileFlags _excludedFlags;

            public TileFlags RequiredFlags
            {
                get
                {
                    return _requiredFlags;
                }
            }

            public TileFlags ExcludedFlags
            {
                get
                {
                    return _excludedFlags;
                }
            }
        }

        public Set _tileSet;

        public Set GetTileSet(int x, int y)
        {
            return _tileSet;
        }
    }

    public int Width
    {
        get
        {
            return _width;
        }
    }

    public int Height
    {
        get
        {
            return _height;
        }
    }

    public PlacementApplyLayer PlacementApply
    {
        get
        {
            return _placementApply;
        }
    }

    public PlacementCheckLayer PlacementCheck
    {
        get
        {
            return _placementCheck;
        }
    }
}
