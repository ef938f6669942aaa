/*
 * Places an object with a footprint onto a Grid. ProjectFootprint maps each footprint cell through
 * the object's position, rotation and X/Y mirroring into grid coordinates. Place and Remove add or
 * remove the footprint's tile flags and the tile's Placeable reference for those cells. The
 * rotation and flip setters broadcast messages down the object's hierarchy. Place stores the pose
 * it used in PlacedState, which Save writes out. Load sets the pose from saved data and then calls
 * Place.
 */
using UnityEngine;

using SaveData;
using System.Collections.Generic;

/// <summary>
/// Placeable MonoBehaviour - includes data of a footprint, grid
/// and various utility methods to modify and apply to tiles in a grid.
/// </summary>
[AddComponentMenu("Grid System/Placeable")]
public class Placeable : MonoBehaviour, ISaveable
{
    /// <summary>
    /// When _grid is not assigned, Awake tries the object tagged MainGrid; a missing footprint or
    /// grid is only logged.
    /// </summary>
    public Footprint _footprint;
    public Grid _grid;

    /// <summary>
    /// _placed makes Place apply the footprint at most once and makes Remove undo it only after a
    /// Place.
    /// </summary>
    bool _placed = false;
    /// <summary>
    /// The snapshot is taken only in Place, so later changes to position, rotation or flips do not
    /// reach Save until the object is placed again.
    /// </summary>
    PlaceableState _placedState;

    bool _flippedX = false, _flippedY = false;
    RotateAngle _rotation = RotateAngle.Angle0;

	/// <summary>
	/// Assigned in Awake; every method that moves or projects the object reads it.
	/// </summary>
	Transform _transform;

    public struct PlaceableState
    {
        public Vector3 Position;
        public RotateAngle Rotation;
        public bool FlippedX;
        public bool FlippedY;

        public PlaceableState(Vector3 position, RotateAngle rotation, bool flippedX, bool flippedY)
        {
            Position = position;
            Rotation = rotation;
            FlippedX = flippedX;
            FlippedY = flippedY;
        }
    }

    public Footprint Footprint
    {
        get
        {
            return _footprint;
        }
    }

    public Grid Grid
    {
        get
        {
            return _grid;
        }
    }

    public bool Placed
    {
        get
        {
            return _placed;
        }
    }    

    public bool FlippedX
    {
        // The setter only stores the value and broadcasts it, without requiring a receiver. Tiles
        // change only through Place and Remove, which project with whatever values are current at
        // that moment.
        set
        {
            _flippedX = value;
            BroadcastMessage("OnFlippedX", _flippedX, SendMessageOptions.DontRequireReceiver);
        }
        get
        {
            return _flippedX;
        }
    }

    public bool FlippedY
    {
        set
        {
            _flippedY = value;
            BroadcastMessage("OnFlippedY", _flippedY, SendMessageOptions.DontRequireReceiver);
        }
        get
        {
            return _flippedY;
        }
    }

    public RotateAngle Rotation 
    { 
        set 
        {
            _rotation = value;
            BroadcastMessage("OnRotation", _rotation, SendMessageOptions.DontRequireReceiver);
        }
        get
        {
            return _rotation;
        }
    }

    public PlaceableState PlacedState
    {
        get
        {
            return _placedState;
        }
    }

	void Awake()
    {
        if (_footprint == null)
            Debug.LogError("A footprint is required", this);

        if (_grid == null)
        {
            // try find the grid
            var gridGObj = GameObject.FindGameObjectWithTag("MainGrid");

			// When no object has the tag, _grid stays null and the error below is logged.
			if (gridGObj != null)
            	_grid = gridGObj.GetComponent<Grid>();

            if (_grid == null)
                Debug.LogError("A grid is required", this);
        }

		_transform = transform;
	}

    void OnDisable()
    {
        Remove();
    }

    /// <summary>
    /// Mark this placeable as placed and assume it has all the data
    /// it needs (like rotation, position, flipped X and Y) applied beforehand.
    /// </summary>
    public void Place()
    {
        if (_placed == false)
        {
            // The footprint is applied before reparenting. Setting Transform.parent keeps the
            // world position, so the snapshot below records the same position that was projected.
            ApplyFootprint();

            // set grid as parent
			_transform.parent = _grid.transform;

            _placed = true;

            _placedState = new PlaceableState(_transform.position, _rotation, _flippedX, _flippedY);
        }
    }

    public void SetPlaceableState(PlaceableState state)
    {
		// The rotation and flips go through their properties, so the broadcasts fire. The object
		// is not placed here.
		_transform.position = state.Position;
        
        Rotation = state.Rotation;
        FlippedX = state.FlippedX;
        FlippedY = state.FlippedY;
    }

    /// <summary>
    /// Remove this placeable from its grid, and marks it as not placed anymore.
    /// </summary>
    public void Remove()
    {
        if (_placed)
        {
            // Uses the current pose, so the cells cleared match the ones Place marked only if the
            // pose has not changed since.
            RemoveFootprint();

            // remove parent from grid
            _transform.parent = null;
            _placed = false;
        }
    }

    /// <summary>
    /// Apply footprint to grid tiles.
    /// </summary>
    void ApplyFootprint()
    {
        var placementApply = _footprint.PlacementApply;

        foreach (var projectedTile in ProjectFootprint())
        {
            // Cells for which GetTileSet returns null are skipped and leave their grid tile
            // untouched.
            var gridTile = _grid.GetTile(projectedTile.GridPos);

            var tileSet = placementApply.GetTileSet(projectedTile.X, projectedTile.Y);
            if (tileSet != null) 
            {
                gridTile.AddFlags(tileSet.ApplyFlags);

                // Only tile sets with the Placeable flag claim the tile. An occupied tile is
                // logged and then taken over by this object.
                if (tileSet.ApplyFlags.Placeable)
                {
                    if (gridTile.Placeable != null)
                        Debug.LogError("Trying to put a placeable on a occupied slot, check the footprints", this);

                    gridTile.Placeable = this;
                }
            }
        }    
    }

    /// <summary>
    /// Remove footprint to grid tiles.
    /// </summary>
    void RemoveFootprint()
    {
        var placementApply = _footprint.PlacementApply;

        foreach (var projectedTile in ProjectFootprint())
        {            
            var gridTile = _grid.GetTile(projectedTile.GridPos);

            var tileSet = placementApply.GetTileSet(projectedTile.X, projectedTile.Y);    
            if (tileSet != null)
            {
                gridTile.RemoveFlags(tileSet.ApplyFlags);

                // The tile's Placeable is cleared without checking which object it refers to.
                if (tileSet.ApplyFlags.Placeable)
                {
                    gridTile.Placeable = null;
                }
            }
        }
    }

    /// <summary>
    /// The values are degrees and are cast straight to the Y Euler angle in ProjectFootprint.
    /// </summary>
    public enum RotateAngle
    {
        Angle0 = 0,
        Angle90 = 90,
        Angle180 = 180,
        Angle270 = 270
    }

    /// <summary>
    /// X and Y index the footprint cell, and GridPos is that cell's position after
    /// Grid.WorldToGrid.
    /// </summary>
    public struct ProjectedTile
    {
        public int X, Y;
        public Vector3 GridPos;

        public ProjectedTile(int x, int y, Vector3 gridPos)
        {
            X = x;
            Y = y;
            GridPos = gridPos;
        }
    }    

    /// <summary>
    /// Project footprint to grid taking rotation and mirroring.
    /// </summary>
    public IEnumerable<ProjectedTile> ProjectFootprint()
    {
        // calculate local to world matrix
        var scale = Vector3.Scale(
            new Vector3(_flippedX ? -1 : 1, 0, _flippedY ? -1 : 1),
            _grid.TileWorldSize);

        var rotation = Quaternion.Euler(0, (int)_rotation, 0);

        // TRS applies scale, then rotation, then translation. Each offset is scaled by the tile
        // size, negated on a flipped axis and zeroed on Y, then rotated about Y and moved to the
        // object's position.
        var localToWorldScaled = Matrix4x4.TRS(_transform.position, rotation, scale);

        // For example, a width of 3 gives centre 1 and offsets -1, 0 and 1. A width of 2 gives
        // centre 0.5 and offsets -0.5 and 0.5, so even-sized footprints sit half a tile off the
        // pivot.
        var footprintCenter = new Vector2((_footprint.Width - 1) / 2.0f, (_footprint.Height - 1) / 2.0f);

        // This iterator runs only when enumerated, and each enumeration reads the transform and
        // flags as they are then.
        for (int x = 0; x < _footprint.Width; x++)
        {
            for (int y = 0; y < _footprint.Height; y++)
            {
                // apply offset and transform into world space
                var localPos = new Vector3(x - footprintCenter.x, 0, y - footprintCenter.y);
                var worldPos = localToWorldScaled.MultiplyPoint3x4(localPos);

                // transform into grid space                
                yield return new ProjectedTile(x, y, _grid.WorldToGrid(worldPos));
            }
        }
    }

    /// <summary>
    /// Save state.
    /// </summary>
    public void Save(SaveObject saveObject, SaveDocument document)
    {
        // Writes the pose captured at Place, not the live transform; an object that was never
        // placed saves a default state.
        saveObject["Position"] = SaveUtils.SaveVector3(_placedState.Position);
        saveObject["Rotation"] = SaveUtils.SaveEnum(_placedState.Rotation);
        saveObject["FlippedX"] = _placedState.FlippedX;
        saveObject["FlippedY"] = _placedState.FlippedY;
    }

    /// <summary>
    /// Load state.
    /// </summary>
    public void Load(SaveObject saveObject, SaveDocument document)
    {
        _transform.position = SaveUtils.LoadVector3(saveObject["Position"]);
        // Setting the pose through the properties fires their broadcasts. If the object is already
        // placed, Place does nothing, so the tiles are not re-marked.
        Rotation = SaveUtils.LoadEnum<RotateAngle>(saveObject["Rotation"]);
        FlippedX = (bool)saveObject["FlippedX"];
        FlippedY = (bool)saveObject["FlippedY"];

        Place();
    }
}
