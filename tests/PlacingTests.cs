/*
 * Drives a park through the Game helpers (Park, Shop, Drag, Input, LevelUp) and checks the outcome
 * against live state: the local player's currencies and inventory, the scene's placeables, the
 * grid's tiles and flags, the ground visual and the camera. Each test starts a new park, acts, and
 * often calls Resume to start the game again on the same data folder and check that the result was
 * saved. The private helpers only read state, so a test can call them at any point. The tests
 * share the game's singletons, and the assembly runs its tests one at a time.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Shop, placing, redesign, camera and taps, expansion, upgrade and exchange (G3 G4 G16 G17 G18 G19), given through the HUD,
// the shop, the placing balloon and the screen, read from the player, the scene's placeables and the grid's tiles.
public class PlacingTests
{
    /// <summary>
    /// Read through GameManager.Instance on every access, never cached, so after Resume it reaches
    /// the player of the new run.
    /// </summary>
    static LocalPlayer Player
    {
        get { return GameManager.Instance.LocalPlayer; }
    }

    /// <summary>
    /// Also looked up on each access, so it follows the scene manager of the current run.
    /// </summary>
    static Grid Grid
    {
        get { return SceneManager.Instance._mainGrid; }
    }

    // The same data folder, a new run.
    static void Resume()
    {
        Game.Restart("Bootstrap");
        // Waits up to the default 60 seconds of game time for the Base scene to be initialized.
        // Unlike Game.Resume, it waits for neither the HUD nor the online sync.
        Assert.True(Game.Until(Game.InPark));
    }

    static int Count(string item)
    {
        // The inventory is written into a blank save object and read back from there. Every entry
        // with that name adds its Count, so entries of 2 and 1 give 3, and a missing item gives 0.
        SaveObject inventory = new SaveObject();
        Player.Inventory.Save(inventory, null);
        return ((SaveArray)inventory["Items"]).Cast<SaveObject>().Where(i => (string)i["Name"] == item).Select(i => (int)i["Count"]).Sum();
    }

    static Tile TileAt(Vector3 world)
    {
        return Grid.GetTileAtWorldPosition(world);
    }

    static GameObject Placed(string prefab)
    {
        // SingleOrDefault gives null when the prefab is absent and throws when there are two. This
        // lets the upgrade test check that the old Big Top is gone.
        return SceneManager.Instance.PlaceableObjects.SingleOrDefault(o => o.name == prefab + "(Clone)");
    }

    // The colour each footprint tile of the object being placed shows: valid or invalid.
    static bool[] TilesShowValid()
    {
        // One entry per TileVisual under the grid, in hierarchy order. A flower bed covers one
        // tile, so the tests expect a single value.
        return Grid.GetComponentsInChildren<TileVisual>().Select(t => t.GetComponent<SpriteRoot>().color == t._validColor).ToArray();
    }

    static byte[] Bytes(SaveValue value)
    {
        // The value is wrapped under one key in a new document and encoded. Values taken from two
        // saves can then be compared by their encoded bytes.
        SaveObject root = new SaveObject();
        root["Value"] = value;
        return new SaveDocument(root).GetRawBytes();
    }

    [Fact]
    public void BuyingPlacesTheBuildingWhereItsFootprintFitsPaysAndSaves()
    {
        Game.Park();
        Game.Shop("Decorations", "FlowerBed");
        GameObject bed = SceneManager.Instance.CurrentPlaceableObject;
        Assert.Equal("FlowerBed(Clone)", bed.name);

        // It comes in over the Big Top: refused.
        Assert.Equal("Bigtop(Clone)", TileAt(bed.transform.position).Placeable.name);
        // While over the Big Top, the one footprint tile shows the invalid colour.
        Assert.Equal(new[] { false }, TilesShowValid());
        Assert.False(Game.Enabled("NewPlacementBalloon(Clone)/Body/ButtonConfirm"));

        Vector3 free = new Vector3(33.5f, 0, 28.5f);
        Game.Drag(bed.transform.position, free);
        Assert.Equal(free, bed.transform.position);
        Assert.Equal(new[] { true }, TilesShowValid());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonFlip");
        // Flip turns the bed by 90 degrees. Resume later checks that the rotation was saved.
        Assert.Equal(Placeable.RotateAngle.Angle90, bed.GetComponent<Placeable>().Rotation);
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");

        // The park starts with 500 coins (the sale test ends at 510 after a 10-coin sale), so the
        // bed cost 20.
        Assert.Equal(480, Player.SoftCurrency);
        // The two starting beds plus the new one.
        Assert.Equal(3, Count("FlowerBed"));
        Assert.Contains(bed, SceneManager.Instance.PlaceableObjects);
        Assert.Same(bed.GetComponent<Placeable>(), TileAt(free).Placeable);
        // A placed building marks its tiles so that nothing spawns or is built there.
        Assert.Equal(TileFlags.NoSpawn | TileFlags.NoBuild, TileAt(free).Flags);

        // Flower beds are bought one after another: the next one, zoomed out and dragged off the park, is refused; cancel pays nothing.
        GameObject next = SceneManager.Instance.CurrentPlaceableObject;
        // Confirming starts the placing of the next bed at once, as a separate object.
        Assert.NotSame(bed, next);
        // In the camera test, a pinch whose last two numbers fall, as 300 to 50 here, zooms out.
        // That makes room to drag the bed off the park.
        Game.Input("pinch 480 400 300 50");
        Game.Frames(30);
        // The target screen point, 20 60, lies near a corner and outside the park's bounds.
        Game.Input("drag " + Game.ScreenPoint(next.transform.position) + " 20 60");
        Assert.True(TileAt(next.transform.position).IsOutOfBounds());
        Assert.Equal(new[] { false }, TilesShowValid());
        Assert.False(Game.Enabled("NewPlacementBalloon(Clone)/Body/ButtonConfirm"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
        Assert.False(SceneManager.Instance.Placing);
        Assert.Equal(480, Player.SoftCurrency);
        Assert.Equal(3, Count("FlowerBed"));
        // The Big Top, the two starting beds and the new bed. The cancelled bed adds nothing.
        Assert.Equal(4, SceneManager.Instance.PlaceableObjects.Count);

        Resume();
        Assert.Equal("FlowerBed(Clone)", TileAt(free).Placeable.name);
        Assert.Equal(Placeable.RotateAngle.Angle90, TileAt(free).Placeable.Rotation);
        Assert.Equal(480, Player.SoftCurrency);
        Assert.Equal(3, Count("FlowerBed"));
    }

    [Fact]
    public void APlacementNoLongerPaidForLeavesTheTilesFreeAndLogsNoPurchase()
    {
        Game.Park();
        Game.Shop("Decorations", "FlowerBed");
        GameObject bed = SceneManager.Instance.CurrentPlaceableObject;
        Vector3 free = new Vector3(33.5f, 0, 28.5f);
        Game.Drag(bed.transform.position, free);

        // The coins are spent before the confirm: the bed is not bought.
        Cost all = new Cost(false);
        all.SoftCurrency = Player.SoftCurrency;
        // The cost equals the whole balance, so it succeeds and leaves 0 coins for the confirm.
        Assert.True(Player.ApplyCost(all));
        string log = Game.Log(() => Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm"));
        Assert.Contains("Can't buy item FlowerBed", log);
        Assert.DoesNotContain("BUY_ITEM", log);
        Assert.DoesNotContain("PURCHASE_SUCC", log);
        Assert.False(SceneManager.Instance.Placing);
        // Only the two starting beds remain, and the tile under the bed keeps no placeable and no
        // flags.
        Assert.Equal(2, Count("FlowerBed"));
        Assert.Null(TileAt(free).Placeable);
        Assert.Equal(TileFlags.None, TileAt(free).Flags);
    }

    [Fact]
    public void RedesignMovesABuildingAndSellsItButNotOneThatCantBeSold()
    {
        Game.Park();
        GameObject bigtop = Placed("Bigtop");
        // The starting bed at (28.5, 0, 28.5), picked by position, since both beds share the
        // prefab.
        GameObject bed = SceneManager.Instance.PlaceableObjects.Single(o => o.transform.position == new Vector3(28.5f, 0, 28.5f));
        Game.Input("tap HUD/RedesignButton");

        // In redesign, tapping a building selects it for moving.
        Game.TapOn(bigtop);
        Vector3 to = new Vector3(32, 0, 29);
        Game.Drag(bigtop.transform.position, to);
        Game.Input("tap ReplacementBalloon(Clone)/Body/ButtonSell");
        Assert.Equal("Can't sell this item", Game.Text("Popup(Clone)/Title"));
        Game.Input("tap Popup(Clone)/ButtonCancel");

        // The next tap leaves the Big Top where it was dragged.
        Game.TapOn(bed);
        Assert.Equal(to, bigtop.transform.position);
        // The Big Top now covers (30.5, 27.5), and its tile at (30.5, 33.5) is freed, flags
        // included.
        Assert.Same(bigtop.GetComponent<Placeable>(), TileAt(new Vector3(30.5f, 0, 27.5f)).Placeable);
        Assert.Null(TileAt(new Vector3(30.5f, 0, 33.5f)).Placeable);
        Assert.Equal(TileFlags.None, TileAt(new Vector3(30.5f, 0, 33.5f)).Flags);

        Game.Input("tap ReplacementBalloon(Clone)/Body/ButtonSell");
        Assert.Equal("Do you really want to sell this building for 10 coins?", Game.Text("Popup(Clone)/Message"));
        Game.Input("tap Popup(Clone)/ButtonTwo");
        // 500 coins plus the 10 from the sale.
        Assert.Equal(510, Player.SoftCurrency);
        Assert.Equal(1, Count("FlowerBed"));
        Assert.DoesNotContain(bed, SceneManager.Instance.PlaceableObjects);
        Assert.Null(TileAt(new Vector3(28.5f, 0, 28.5f)).Placeable);
        Assert.Equal(TileFlags.None, TileAt(new Vector3(28.5f, 0, 28.5f)).Flags);
        // Selling a bed leaves the Big Top tag and the Big Top item untouched.
        Assert.Equal(1, Player.GetTagValue("Bigtop"));
        Assert.Equal(1, Count("Bigtop"));

        // A second tap on the redesign button leaves redesign mode.
        Game.Input("tap HUD/RedesignButton");
        Assert.False(SceneManager.Instance.Redesigning);
        Resume();
        Assert.Equal(to, Placed("Bigtop").transform.position);
        // The Big Top and the one bed left.
        Assert.Equal(2, SceneManager.Instance.PlaceableObjects.Count);
        Assert.Equal(510, Player.SoftCurrency);
    }

    [Fact]
    public void DragsPanPinchesZoomWithinLimitsAndATapReachesTheBuilding()
    {
        Game.Park();
        Transform camera = Camera.main.transform;
        Vector3 start = camera.position;

        // Dragged to the left, the view moves right along the screen.
        Game.Input("drag 600 240 400 240");
        // Thirty frames pass before the camera's movement is measured.
        Game.Frames(30);
        Vector3 moved = camera.position - start;
        Assert.True(Vector3.Dot(moved, camera.right) > 1);
        // The movement along the camera's up axis must be zero to three decimals, so the drag
        // moved the view sideways only.
        Assert.Equal(0, Vector3.Dot(moved, camera.up), 3);

        Game.Frames(60);
        start = camera.position;
        Game.Input("pinch 480 300 100 300");
        Game.Frames(30);
        // Spreading from 100 to 300 zooms in to a size of 3. Two pinches from 300 to 10 both end
        // at 10, so 10 is the upper limit.
        Assert.Equal(3, Camera.main.orthographicSize, 2);
        Game.Input("pinch 480 300 300 10");
        Game.Frames(30);
        Assert.Equal(10, Camera.main.orthographicSize, 2);
        Game.Input("pinch 480 300 300 10");
        Game.Frames(30);
        Assert.Equal(10, Camera.main.orthographicSize, 2);
        // Pinches change only the size, never the position.
        Assert.True(Vector3.Distance(start, camera.position) < 0.01f);

        Assert.Null(GameObject.Find("BigTopBanner(Clone)"));
        Game.TapOn(Placed("Bigtop"));
        Assert.True(GameObject.Find("BigTopBanner(Clone)").active);
    }

    [Fact]
    public void ATerrainExpansionGrowsTheBoundsAndAnimatesTheGround()
    {
        Game.Park();
        // 1000 coins and 50 XP take the player from level 1 to 2, as the expansion asks.
        Game.LevelUp(1000, 50);
        Assert.Equal(2, Player.Level);
        int coins = Player.SoftCurrency;
        Transform ground = SceneManager.Instance._groundBoundsVisual.transform;
        Assert.True(Grid.Tiles[12, 12].IsOutOfBounds() && Grid.Tiles[15, 30].IsOutOfBounds());
        Assert.Equal(new Vector3(16, 0, 16), ground.position);

        Game.Shop("Expansions", "ParkExpansion1");
        // The expansion costs 1000 coins and is applied at purchase, with no placing.
        Assert.Equal(coins - 1000, Player.SoftCurrency);
        GridBounds bounds = SceneManager.Instance.CurrentSceneBounds;
        // Bounds from tile 12 to 52 on both axes, 40 tiles wide.
        Assert.Equal(new[] { 12, 12, 40, 40 }, new[] { bounds.X, bounds.Y, bounds.Width, bounds.Height });
        // Every tile of the grid must be out of bounds exactly when it lies outside the new
        // bounds.
        for (int x = 0; x < Grid.Width; x++)
            for (int y = 0; y < Grid.Height; y++)
                Assert.Equal(!bounds.IsInside(x, y), Grid.Tiles[x, y].IsOutOfBounds());

        // The ground grows one tile a step after a second, while the camera zooms out.
        Assert.Equal(new Vector3(16, 0, 16), ground.position);
        Assert.True(Game.Until(() => ground.position == new Vector3(15, 0, 15), 1));
        // The ground's scale is its width over 64: 34 tiles when its corner is at 15.
        Assert.Equal(34 / 64f, ground.localScale.x);
        Assert.True(Game.Until(() => ground.position == new Vector3(12, 0, 12), 1));
        // At the final corner, 12, the width is the bounds' 40 tiles.
        Assert.Equal(40 / 64f, ground.localScale.x);
        Assert.Equal(10, Camera.main.orthographicSize, 2);

        Resume();
        Assert.Equal(12, SceneManager.Instance.CurrentSceneBounds.X);
        Assert.False(Grid.Tiles[12, 12].IsOutOfBounds());
        Assert.Equal(new Vector3(12, 0, 12), SceneManager.Instance._groundBoundsVisual.transform.position);
    }

    [Fact]
    public void AnUpgradeReplacesTheBuildingKeepingItsStateAndTheInventoryFollows()
    {
        Game.Park();
        // 2000 coins and 300 XP reach level 4, where the upgrade is offered.
        Game.LevelUp(2000, 300);
        Assert.Equal(4, Player.Level);

        // Turned in redesign first, so that its saved pose is not the prefab's.
        GameObject bigtop = Placed("Bigtop");
        Game.Input("tap HUD/RedesignButton");
        Game.TapOn(bigtop);
        Game.Input("tap ReplacementBalloon(Clone)/Body/ButtonFlip");
        Game.Input("tap HUD/RedesignButton");
        Assert.Equal(Placeable.RotateAngle.Angle90, bigtop.GetComponent<Placeable>().Rotation);
        SaveObject state = new SaveObject();
        // A snapshot of the Big Top's components, taken before the upgrade, to compare with the
        // Deluxe.
        SaveUtils.SaveComponents(bigtop, state, null);
        int coins = Player.SoftCurrency;

        Game.Shop("Tents", "BigtopUpgrade");
        Assert.Equal(coins - 2000, Player.SoftCurrency);
        // The replacement appears within 3 seconds. The two further frames let it finish setting
        // up before it is read.
        Assert.True(Game.Until(() => Placed("BigtopDeluxe") != null, 3));
        Game.Frames(2);
        GameObject deluxe = Placed("BigtopDeluxe");
        Assert.Null(Placed("Bigtop"));
        // The Deluxe and the two starting beds.
        Assert.Equal(3, SceneManager.Instance.PlaceableObjects.Count);
        SaveObject kept = new SaveObject();
        SaveUtils.SaveComponents(deluxe, kept, null);
        // The pose, including the 90-degree turn, carries over byte for byte. So do the four
        // harvest fields below.
        Assert.Equal(Bytes(state["Placeable"]), Bytes(kept["Placeable"]));
        foreach (string key in new[] { "BuildingState", "NumberOfCycles", "LastBrokenCycle", "Repair" })
            Assert.Equal(Bytes(((SaveObject)state["SimultaneousHarvestBehavior"])[key]), Bytes(((SaveObject)kept["SimultaneousHarvestBehavior"])[key]));
        Assert.Same(deluxe.GetComponent<Placeable>(), TileAt(new Vector3(31.5f, 0, 31.5f)).Placeable);

        // No refund for the old one; the new one is owned, and is the park's Big Top: no second one in the shop.
        Assert.Equal(coins - 2000, Player.SoftCurrency);
        Assert.Equal(0, Count("Bigtop"));
        Assert.Equal(1, Count("BigtopDeluxe"));
        Assert.Equal(1, Player.GetTagValue("Bigtop"));
        // Owning the Deluxe fills the Big Top tag, so a plain Big Top can't be bought.
        Assert.False(Player.CanBuyItem(GameManager.Instance.ItemDatabase["Bigtop"]));

        Resume();
        Assert.NotNull(Placed("BigtopDeluxe"));
        Assert.Equal(Placeable.RotateAngle.Angle90, Placed("BigtopDeluxe").GetComponent<Placeable>().Rotation);
        Assert.Equal(1, Count("BigtopDeluxe"));
    }

    [Fact]
    public void ExchangingTicketsForCoinsPaysCreditsAndSavesUntilTheTicketsRunOut()
    {
        Game.Park();
        Game.Input("tap HUD/ShopButton");
        Assert.Equal("TicketOffice", Game.Text("ShopMenu/Shop/Title"));
        Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        // One exchange turns 500 coins and 5 tickets into 600 and 4: 100 coins per ticket.
        Assert.Equal(new[] { 600, 4 }, new[] { Player.SoftCurrency, Player.HardCurrency });

        Resume();
        Assert.Equal(new[] { 600, 4 }, new[] { Player.SoftCurrency, Player.HardCurrency });
        Game.Input("tap HUD/ShopButton");
        for (int i = 0; i < 5; i++)
            Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        Assert.Equal("Not enough tickets", Game.Text("Popup(Clone)/Title"));
        // 600 plus 4 times 100 coins, and no tickets left.
        Assert.Equal(new[] { 1000, 0 }, new[] { Player.SoftCurrency, Player.HardCurrency });
    }
}
