using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class VisitorTests
{
    static VisitorManager Manager
    {
        get { return (VisitorManager)Object.FindObjectOfType(typeof(VisitorManager)); }
    }

    static int Visitors
    {
        get { return Manager.transform.childCount; }
    }

    // A new game up to the park, with the notifications question answered.
    static void StartPark()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => SceneManager.Instance != null && SceneManager.Instance.IsInitialized, 30));
        Assert.True(Game.Until(() => UIManager.Tap("Popup(Clone)/ButtonTwo"), 5));
        // The tutorial begins with its welcome.
        Assert.True(Game.Until(() => Game.Controls().Contains("\"OK\"") && UIManager.Tap("Popup(Clone)/ButtonOne"), 5));
        Game.Frames(8);
    }

    // Redesign, tap the building on the screen, sell it and confirm.
    static void Sell(GameObject building)
    {
        SceneManager.Instance.EnterRedesign(); // what HUD/RedesignButton does (the tutorial keeps the HUD disabled)
        Game.TapOn(building);
        Game.Tap("ReplacementBalloon(Clone)/Body/ButtonSell");
        Game.Tap("Popup(Clone)/ButtonTwo"); // "Yes"
        SceneManager.Instance.ExitRedesign();
    }

    static bool Holds(System.Func<bool> condition, float seconds)
    {
        for (float t = 0; t < seconds; t += Game.Step)
        {
            if (!condition())
                return false;
            Game.Frames(1);
        }
        return true;
    }

    [Fact]
    public void VisitorCountFollowsTheAttractions()
    {
        StartPark();

        // The initial park: a Big Top (5) and two flower beds (1 each).
        Assert.Equal(7, Manager.ComputeVisitorAttraction());
        Assert.True(Game.Until(() => Visitors == 7, 30), "visitors: " + Visitors);
        Assert.True(Holds(() => Visitors == 7, 10), "visitors: " + Visitors);

        foreach (GameObject bed in SceneManager.Instance.PlaceableObjects.Where(o => o.name.StartsWith("FlowerBed")).ToList())
            Sell(bed);

        Assert.Equal(5, Manager.ComputeVisitorAttraction());
        Assert.True(Game.Until(() => Visitors == 5, 10), "visitors: " + Visitors);
        Assert.True(Holds(() => Visitors == 5, 10), "visitors: " + Visitors);
    }

    class Walk
    {
        public Tile Start;
        public Tile Target;
        public bool Reached;
    }

    [Fact]
    public void VisitorsWalkAroundBuildingsToTheirTargets()
    {
        StartPark();
        Grid grid = SceneManager.Instance._mainGrid;
        GridPathfinder pathfinder = SceneManager.Instance.Pathfinder;
        var queue = (LinkedList<GridPathfinder.SearchParams>)typeof(GridPathfinder).GetField("_searchQueue", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(pathfinder);

        var walks = new Dictionary<Character, Walk>();
        var seen = new HashSet<GridPathfinder.SearchParams>();
        int aroundBuildings = 0;
        int reached = 0;

        bool enough = Game.Until(() =>
        {
            // A visitor asks the pathfinder for each walk: its request names the target.
            foreach (GridPathfinder.SearchParams request in queue.Where(r => seen.Add(r)).ToList())
            {
                var visitor = (Character)request.ResultCallback.Target;
                Walk last;
                // Its previous walk has ended: it stands on that walk's target.
                if (walks.TryGetValue(visitor, out last) && last.Reached)
                {
                    Assert.Same(last.Target, grid.GetTileAtWorldPosition(visitor.transform.position));
                    reached++;
                    if (!StraightLineWalkable(grid, last.Start, last.Target))
                        aroundBuildings++;
                }

                var walk = new Walk { Start = grid.Tiles[request.StartX, request.StartY], Target = grid.Tiles[request.EndX, request.EndY] };
                walks[visitor] = walk;
                GridPathfinder.SearchResultCallback answer = request.ResultCallback;
                request.ResultCallback = result => { walk.Reached = result.ReachedTarget; answer(result); };
            }

            // Every frame, each walking visitor stands on a tile that the pathfinder allows.
            foreach (Character visitor in walks.Keys.Where(v => v != null))
            {
                Tile tile = grid.GetTileAtWorldPosition(visitor.transform.position);
                Assert.True(tile != null && tile.IsWalkable(), "visitor on a blocked tile at " + visitor.transform.position);
            }

            return aroundBuildings >= 3;
        }, 300);

        Assert.True(enough, "walks that reached their target: " + reached + ", around a building: " + aroundBuildings);
    }

    // Whether the straight line between two tile centres crosses no unwalkable tile.
    static bool StraightLineWalkable(Grid grid, Tile from, Tile to)
    {
        Vector3 a = from.WorldCenterPosition();
        Vector3 b = to.WorldCenterPosition();
        for (float f = 0; f <= 1; f += 0.01f)
        {
            if (!grid.GetTileAtWorldPosition(Vector3.Lerp(a, b, f)).IsWalkable())
                return false;
        }
        return true;
    }
}
