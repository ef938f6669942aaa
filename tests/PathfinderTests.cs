using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PathfinderTests
{
    class Cell : GridPathfinder.IPathTile
    {
        public int X, Y;
        public bool Walkable = true;
        public float CostModifier { get { return 1; } }
        public bool IsWalkable() { return Walkable; }
    }

    [Fact]
    public void SearchGoesAroundBlockedTiles()
    {
        // A wall at x = 2 with a single gap at the top row.
        var cells = new Cell[5, 5];
        for (int x = 0; x < 5; x++)
            for (int y = 0; y < 5; y++)
                cells[x, y] = new Cell { X = x, Y = y, Walkable = x != 2 || y == 4 };

        var result = new GridPathfinderAStar(cells).Search(0, 0, 4, 0, GridPathfinder.SearchOptions.Default, GridPathfinder.SearchDirections.Four);

        Assert.True(result.ReachedTarget);
        var path = result.Path.Cast<Cell>().ToList();
        Assert.All(path, c => Assert.True(c.Walkable));
        // Its waypoints lead through the gap: up the left side, along the top row, down the right side.
        Assert.Contains(path, c => c.X < 2 && c.Y == 4);
        Assert.Contains(path, c => c.X > 2 && c.Y == 4);
    }
}
