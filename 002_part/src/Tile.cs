/*
 * A single grid cell, known to the pathfinder, that stores its coordinates, its owning grid, any
 * occupying Placeable and a set of flags. Each flag bit keeps a reference count, so several
 * sources can add the same flag and it stays set until each of them has removed it. The flags
 * decide walkability, out-of-bounds state and a path cost modifier.
 */
using UnityEngine;

public class Tile : GridPathfinder.IPathTile
{
	private TileFlags _flags;
	/// <summary>
	/// One count per flag bit, where bit i is the flag value 1 &lt;&lt; i.
	/// </summary>
	private byte[] _flagsRefCount = new byte[(int)TileFlags.NumFlags];
	
	public Tile(Grid owner, int x, int y)
	{
		Owner = owner;
		X = x;
		Y = y;
	}
	
	public TileFlags Flags
	{
		get
		{
			return _flags;
		}
		set
		{
			// Direct assignment resets the counts: cleared bits go to 0, newly set bits go to 1,
			// and bits that were already counted keep their count.
			_flags = value;
			
			for (int i = 0; i < (int)TileFlags.NumFlags; ++i)
			{
				if ((_flags & (TileFlags)(1 << i)) == 0)
				{
					_flagsRefCount[i] = 0;
				}
				else if (_flagsRefCount[i] == 0)
				{
					_flagsRefCount[i] = 1;
				}
			}
		}
	}
	
	/// <summary>
	/// Example: AddFlags(Road) twice sets Road's count to 2; the first RemoveFlags(Road) leaves the
	/// flag set and the second clears it.
	/// </summary>
	public void AddFlags(TileFlags flags)
	{
		for (int i = 0; i < (int)TileFlags.NumFlags; ++i)
		{
			if ((flags & (TileFlags)(1 << i)) != 0)
			{
				++_flagsRefCount[i];
			}
		}
		
		_flags |= flags;
	}
	
	public void RemoveFlags(TileFlags flags)
	{
		if ((_flags & flags) != 0) // There is at least one flags
		{
			for (int i = 0; i < (int)TileFlags.NumFlags; ++i)
			{
				// Bits whose count is already 0 are skipped, so a remove can never take a count
				// below zero.
				if ((flags & (TileFlags)(1 << i)) != 0 && _flagsRefCount[i] > 0)
				{
					--_flagsRefCount[i];
					
					if (_flagsRefCount[i] == 0)
					{
						_flags &= ~(TileFlags)(1 << i);
					}
				}
			}
		}
	}
	
	public Vector3 GridCenterPosition() {
		// The tile centre offset is added in grid space before converting to world space.
		return new Vector3(X + Grid.TileCenter.x, 0, Y + Grid.TileCenter.z);
	}
	
	public Vector3 WorldCenterPosition() {
		return Owner.GridToWorld(GridCenterPosition());
	}
	
	public int X { get; protected set; }
	public int Y { get; protected set; }
	public Grid Owner { get; protected set; }
	
	public Placeable Placeable { get; set; }
	
	public bool IsWalkable()
	{
		// A tile is walkable only when neither NoSpawn nor OutOfBounds is set.
		return ((_flags & (TileFlags.NoSpawn | TileFlags.OutOfBounds)) == 0);
	}

	public bool IsOutOfBounds()
	{
		return ((_flags & TileFlags.OutOfBounds) != 0);
	}

	public float CostModifier
	{
		// Road tiles cost half as much for the pathfinder as every other tile.
		get { return ((_flags & TileFlags.Road) != 0) ? 0.5f: 1.0f; }
	}
}
