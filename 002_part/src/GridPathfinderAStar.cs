/*
 * Finds grid paths with A* and returns them as a short list of waypoints. Each user tile is
 * wrapped once in a PathTile that carries the search bookkeeping: G, H, F, parent, status and heap
 * index. An indexed binary heap orders the open tiles by F, then by H. SearchInternal expands one
 * tile per enumerator step and yields null in between, so the base class can spread a search over
 * many calls. Tiles are not cleared between searches; Reset bumps a generation counter, and each
 * tile's status is reset lazily the first time a search touches it. When the target is popped, or
 * the open set runs out with GetCloseAsPossible set, BuildPath follows the parent chain and drops
 * waypoints that can be passed in a straight line.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A* implementation as described at
/// http://en.wikipedia.org/wiki/A*_search_algorithm
/// using a priority queue and sets.
/// </summary>
public class GridPathfinderAStar : GridPathfinder
{
    /// <summary>
    /// PathTile objects live as long as the pathfinder and keep the G, H, parent and status of the
    /// most recent search that touched them.
    /// </summary>
    PathTile[,] _grid;
    IIndexedPriorityQueue<PathTile> _orderedOpenSet;
    /// <summary>
    /// A tile whose entry is below _touchedValue was last touched in an earlier search, so its
    /// Status is stale.
    /// </summary>
    int[,] _touchedGrid; // value is comparable to _touchedValue
    int _touchedValue;

    /// <summary>
    /// Every user tile must be non-null; the constructor throws ArgumentNullException on the first
    /// null cell it meets.
    /// </summary>
    public GridPathfinderAStar(IPathTile[,] userGrid) : base(userGrid)
    {
        _grid = new PathTile[Width, Height];
        _touchedGrid = new int[Width, Height];
        _touchedValue = 0;
        _orderedOpenSet = new IndexedPriorityQueueBinaryHeap<PathTile>(); 

        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                var userTile = userGrid[x, y];
                if (userTile == null)
                {
                    throw new System.ArgumentNullException();
                }
                _grid[x, y] = new PathTile(x, y, userGrid[x, y]);
            }
        }
    }

    /// <summary>
    /// A straight step costs 1 and a diagonal step sqrt(2) ≈ 1.414, and NeighborDistance multiplies
    /// both by the entered tile's CostModifier.
    /// </summary>
    static readonly float StraightDistance = 1;
    static readonly float DiagonalDistance = Mathf.Sqrt(2);

    /// <summary>
    /// Each row is {dx, dy}; Offsets8 lists all eight neighbours row by row from (-1,-1) to (1,1),
    /// skipping the centre.
    /// </summary>
    static readonly int[,] Offsets8 = new int[,] { { -1, -1 }, { 0, -1 }, { 1, -1 }, { -1, 0 }, { 1, 0 }, { -1, 1 }, { 0, 1 }, { 1, 1 } };
    static readonly int[,] Offsets4 = new int[,] { { 0, -1 }, { -1, 0 }, { 1, 0 }, { 0, 1 } };

    /// <summary>
    /// Reset should run as quickly as possible. Data is invalidated by 
    /// incrementing _touchedValue.
    /// </summary>
    void Reset()
    {
        // Clearing the heap and incrementing the counter marks every tile stale without visiting
        // the grid, so a reset costs the same on any grid size.
        _orderedOpenSet.Clear();
        ++_touchedValue;
    }

    /// <summary>
    /// The search process is divided into small blocks, so it can be splitted along several frames.
    /// </summary>
    protected override IEnumerator<GridPathfinder.SearchResult> SearchInternal(int startX, int startY, int endX, int endY, SearchOptions options, SearchDirections directions)
    {
        // Both coordinates must lie inside the grid, or the array access throws. An unwalkable end
        // tile is never returned as a neighbour, so such a search always ends in the fallback.
        var startTile = _grid[startX, startY];
        var endTile = _grid[endX, endY];

        // An unwalkable start fails at once, even with GetCloseAsPossible set.
        if (!startTile.IsWalkable())
        {
            yield return new SearchResult(null, false);
            yield break;
        }

        // if the start is the same as the end dont need to do anything
        if (startTile == endTile)
        {
            var path = new LinkedList<IPathTile>();
            path.AddFirst(startTile.UserTile);
            yield return new SearchResult(path, true);
            yield break;
        }

        // Reset must run before the start tile is stamped below, so that the stamp uses the new
        // _touchedValue.
        Reset();

        // F = G + H

        // Start the search from the start point 
        startTile.G = 0;
        startTile.H = Heuristic(startTile, endTile, directions);
        startTile.Parent = null;
        startTile.Status = TileStatus.Opened;

        // The start is stamped by hand because the lazy reset below only runs for neighbours.
        // Without the stamp, a neighbour check would set the start back to Unvisited and push it
        // again with a parent.
        _touchedGrid[startTile.X, startTile.Y] = _touchedValue;
        startTile.Update();
        _orderedOpenSet.Push(startTile);

        // If no tile ends up with a smaller H than the start, the fallback builds from the start
        // itself and returns an empty list rather than null.
        var closestTile = startTile;
        // One buffer of eight entries is reused for every expansion, since eight is the most
        // Offsets8 can produce; only the first numNeighbors entries are valid.
        var neighborTiles = new PathTile[8];

        while (_orderedOpenSet.Count > 0)
        {
            var currentTile = _orderedOpenSet.Pop();

            // The target is checked when it is popped, not when it is first pushed, so a cheaper
            // route found in between can still lower its G and change its parent.
            if (currentTile == endTile)
            {
                var path = BuildPath(currentTile, options, directions);
                yield return new SearchResult(path, true);
                yield break;
            }

            currentTile.Status = TileStatus.Closed;

            // keeps track of the closest tile to target, in case no path is found
            if (currentTile.H < closestTile.H)
            {
                closestTile = currentTile;
            }

            var numNeighbors = GetNeighborTiles(currentTile, neighborTiles, options, directions);
            for (int i = 0; i < numNeighbors; i++)
            {
                var neighborTile = neighborTiles[i];

                // Lazy reset
                if (_touchedGrid[neighborTile.X, neighborTile.Y] < _touchedValue)
                {
                    _touchedGrid[neighborTile.X, neighborTile.Y] = _touchedValue;
                    neighborTile.Status = TileStatus.Unvisited;
                }

                if (neighborTile.Status == TileStatus.Closed)
                    continue;

                // For example, at G = 2, a diagonal step onto a tile with CostModifier 1 gives
                // newG = 2 + 1.414 = 3.414.
                var newG = currentTile.G + NeighborDistance(currentTile, neighborTile);

                if (neighborTile.Status == TileStatus.Unvisited)
                {
                    neighborTile.Parent = currentTile;
                    neighborTile.Status = TileStatus.Opened;
                    neighborTile.G = newG;
                    neighborTile.H = Heuristic(neighborTile, endTile, directions);
                    neighborTile.Update();
                    _orderedOpenSet.Push(neighborTile);
                }
                else if (neighborTile.Status == TileStatus.Opened)
                {
                    // A cheaper route moves an open tile to a new parent. Update on the heap then
                    // re-sifts it from its stored Index, because F has changed.
                    if (newG < neighborTile.G)
                    {
                        neighborTile.G = newG;
                        neighborTile.Parent = currentTile;
                        neighborTile.Update();
                        _orderedOpenSet.Update(neighborTile);
                    }
                }
            }

            // Each null yield marks one expanded tile, which is the unit that Process counts
            // against maxIteractions.
            yield return null;
        }

        // Reaching this point means the open set emptied without popping the target, so the target
        // cannot be reached.
        if ((options & SearchOptions.GetCloseAsPossible) != 0)
        {
            var path = BuildPath(closestTile, options, directions);
            yield return new SearchResult(path, false);
            yield break;
        }

        yield return new SearchResult(null, false);
    }

    /// <summary>
    /// Checks whether a direct walking is possible from one tile to another.
    /// </summary>
    bool CanWalkStraight(PathTile fromTile, PathTile toTile, SearchOptions options, SearchDirections directions)
    {
        // Walks the cells from fromTile to toTile with an integer error term, checking that every
        // cell, both endpoints included, is walkable.
        if (fromTile == toTile)
        {
            return true;
        }

        int x = fromTile.X;
        int y = fromTile.Y;
        int tx = toTile.X;
        int ty = toTile.Y;

        int xs = Mathf.Abs(tx - x);
        int ys = Mathf.Abs(ty - y);

        // Four accepts only horizontal or vertical lines. Eight also accepts exact diagonals where
        // xs == ys. Any accepts every slope.
        switch (directions)
        {
        case SearchDirections.Four:
            if (xs != 0 && ys != 0)
            {
                return false;
            }
            break;
        case SearchDirections.Eight:
            if (xs != 0 && ys != 0 && xs != ys)
            {
                return false;
            }
            break;
        }

        int stepX = x < tx ? 1 : -1;
        int stepY = y < ty ? 1 : -1;

        // For example, from (0,0) to (2,1): xs=2, ys=1, diff=1. The first step moves x only, to
        // (1,0) with diff 0. The second step moves both, to (2,1), so the cells visited are (0,0),
        // (1,0) and (2,1).
        int diff = xs - ys;

        // previous coordinates
        int prevX = x;
        int prevY = y;

        while (true)
        {
            if (!_grid[x, y].IsWalkable())
            {
                return false;
            }

            // On a step that changes both x and y, the two cells beside the diagonal must also be
            // walkable, the same rule GetNeighborTiles applies. In the example, the step to (2,1)
            // also checks (1,1) and (2,0).
            if ((options & SearchOptions.DontCutCorners) != 0)
            {
                if (prevX != x && prevY != y)
                {
                    if (!_grid[prevX, y].IsWalkable() || !_grid[x, prevY].IsWalkable())
                    {
                        return false;
                    }
                }
            }

            if (x == tx && y == ty)
                break;

            prevX = x;
            prevY = y;

            int p = 2 * diff;
            if (p > -ys)
            {
                diff -= ys;
                x += stepX;
            }

            if (p < xs)
            {
                diff += xs;
                y += stepY;
            }
        }

        return true;
    }

    /// <summary>
    /// Follows the parent chain from the given tile towards the start, keeping lastTile as the
    /// current anchor. Parents are skipped while each can still be reached straight from the
    /// anchor. When one cannot, the last reachable tile is prepended and becomes the new anchor.
    /// The list therefore runs from the start forwards.
    /// </summary>
    LinkedList<IPathTile> BuildPath(PathTile currentTile, SearchOptions options, SearchDirections directions)
    {
        var result = new LinkedList<IPathTile>();

        var lastTile = currentTile;
        PathTile lastWalkableUserTile = null;

        currentTile = currentTile.Parent;

        // Only the start tile has no parent.
        if (currentTile == null) // start == target
        {
            return result;
        }

        result.AddFirst(lastTile.UserTile); // the end tile
        // For example, on a chain S, B, A, E where B can be reached straight from E, A is skipped
        // and the list becomes S, B, E.
        while (currentTile.Parent != null)
        {
            if (CanWalkStraight(lastTile, currentTile, options, directions))
            {
                lastWalkableUserTile = currentTile;
                currentTile = currentTile.Parent;
            }
            else
            {
                result.AddFirst(lastWalkableUserTile.UserTile);
                lastTile = lastWalkableUserTile;
            }
        }

        if (lastWalkableUserTile != null && lastWalkableUserTile != currentTile)
        {
            result.AddFirst(lastWalkableUserTile.UserTile);
        }

        result.AddFirst(currentTile.UserTile);

        return result;
    }

    /// <summary>
    /// The result is an estimate of the remaining cost and ignores CostModifier. For Eight with dx
    /// = 3 and dy = 1: d = 1 and s = 4, so 1.414 * 1 + 1 * (4 - 2) = 3.414.
    /// </summary>
    protected virtual float Heuristic(PathTile start, PathTile end, SearchDirections directions)
    {
        switch (directions)
        {
        case SearchDirections.Four:
            return StraightDistance * (Mathf.Abs(start.X - end.X) + Mathf.Abs(start.Y - end.Y)); // Manhattan
        case SearchDirections.Eight:
            float d = Mathf.Min(Mathf.Abs(start.X - end.X), Mathf.Abs(start.Y - end.Y)); // Diagonal
            float s = Mathf.Abs(start.X - end.X) + Mathf.Abs(start.Y - end.Y); // Straight
            return DiagonalDistance * d + StraightDistance * (s - 2 * d);
        case SearchDirections.Any:
            return StraightDistance * Mathf.Sqrt((start.X - end.X) * (start.X - end.X) + (start.Y - end.Y) * (start.Y - end.Y)); // Euclidean
        }

        // An unrecognised direction gives 0, which leaves only G to order the open set.
        return 0;
    }

    /// <summary>
    /// Calculate the distance from start to end, whether it is straight or diagonal.
    /// </summary>
    protected virtual float NeighborDistance(PathTile start, PathTile end)
    {
        var horz = Mathf.Abs(start.X - end.X);
        var vert = Mathf.Abs(start.Y - end.Y);
        var cost = end.UserTile.CostModifier;

        switch (horz + vert)
        {
        case 1:
            return cost;
        case 2:
            return DiagonalDistance * cost;
        case 0:
            return 0;
        default:
            throw new System.ApplicationException();
        }
    }

    /// <summary>
    /// Get walkable neighbor tiles. Return the total number of tiles returned.
    /// </summary>
    int GetNeighborTiles(PathTile aroundTile, PathTile[] neighborTiles, SearchOptions options, SearchDirections directions)
    {
        // Eight and Any both use the eight-neighbour offsets; they differ only in the heuristic
        // and in the straight-line test used by BuildPath.
        var offsets = Offsets8;
        if (directions == SearchDirections.Four)
        {
            offsets = Offsets4;
        }

        int x = aroundTile.X;
        int y = aroundTile.Y;
        int n = 0;

        for (int i = 0; i < offsets.GetLength(0); i++)
        {
            int nx = x + offsets[i, 0];
            int ny = y + offsets[i, 1];

            // Offsets that fall outside the grid are skipped, so edge tiles have fewer neighbours.
            if (nx >= 0 && ny >= 0 && nx < Width && ny < Height)
            {
                var tile = _grid[nx, ny];
                if (!tile.IsWalkable())
                {
                    continue;
                }

                // For example, a step from (x,y) to (x+1,y+1) needs both (x+1,y) and (x,y+1) to be
                // walkable when DontCutCorners is set.
                if ((options & SearchOptions.DontCutCorners) != 0 && offsets[i, 0] != 0 && offsets[i, 1] != 0)
                {
                    if (!_grid[nx, y].IsWalkable() || !_grid[x, ny].IsWalkable())
                    {
                        continue;
                    }
                }

                neighborTiles[n++] = tile; // Add neighbors
            }
        }

        return n;
    }

    /// <summary>
    /// Index is written only by the indexed heap and holds the tile's slot in it. CompareTo orders
    /// by F, and among equal F prefers lower H, which is the tile estimated to be nearer the
    /// target.
    /// </summary>
    protected class PathTile : System.IComparable<PathTile>, IIndexedObject
    {
        public int Index { get; set; }

        public PathTile(int x, int y, IPathTile userTile)
        {
            X = x;
            Y = y;
            UserTile = userTile;
        }

        public int CompareTo(PathTile other)
        {
            if (F < other.F)
                return -1; // less than

            else if (F > other.F)
                return 1; // greater than

            else
            {
                if (H < other.H)
                    return -1; // less than

                else if (H > other.H)
                    return 1; // greater than

                else return 0; // equal
            }
        }

        /// <summary>
        /// Walkability is read from the user tile on every call, so a change to it takes effect on
        /// the next lookup.
        /// </summary>
        public bool IsWalkable()
        {
            return UserTile.IsWalkable();
        }

        public IPathTile UserTile { get; internal set; }
        public TileStatus Status { get; internal set; } // open or close
        public PathTile Parent { get; internal set; }
        public float F { get; internal set; } // current known shortest path to goal (priority). (Also F=G+H)
        public float G { get; internal set; } // current known shortest path from start to this node (cost).
        public float H { get; internal set; } // estimation from this node to the goal (heuristic).
        public int X { get; internal set; }
        public int Y { get; internal set; }

        /// <summary>
        /// Must be called after G or H changes and before the tile is pushed or re-sifted, because
        /// the heap compares F.
        /// </summary>
        public void Update()
        {
            F = G + H;
        }
    }

    protected enum TileStatus
    {
        Unvisited,
        Opened,
        Closed
    };
}
