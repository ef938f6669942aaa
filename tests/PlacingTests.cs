using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class PlacingTests
{
    readonly ITestOutputHelper o;
    public PlacingTests(ITestOutputHelper o) { this.o = o; }

    static bool InPark()
    {
        return Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized;
    }

    static void Park()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => InPark() && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled));
    }

    static void Pay(int coins, int xp)
    {
        Reward reward = new Reward(false);
        reward.SoftCurrency = coins;
        reward.Xp = xp;
        GameManager.Instance.LocalPlayer.ApplyReward(reward);
    }

    string Inv()
    {
        SaveObject s = new SaveObject();
        GameManager.Instance.LocalPlayer.Inventory.Save(s, null);
        return string.Join(",", ((SaveArray)s["Items"]).Cast<SaveObject>().Select(i => (string)i["Name"] + "=" + (int)i["Count"]));
    }

    [Fact]
    public void Explore4()
    {
        Park();
        LocalPlayer p = GameManager.Instance.LocalPlayer;
        Pay(3000, 300);
        Game.Frames(10);
        o.WriteLine(p.Level + " " + p.SoftCurrency + " " + p.HardCurrency + " " + Inv());
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        o.WriteLine(p.Level + " " + p.SoftCurrency + " " + p.HardCurrency + " " + Inv());
        Game.Input("tap ShopMenu/Shop/Tabs/Tents");
        o.WriteLine(UIManager.DescribeControls());
        GameObject bigtop = GameObject.Find("MainGrid/Bigtop(Clone)");
        bigtop.GetComponent<Placeable>().Rotation = Placeable.RotateAngle.Angle90;
        Game.Input("tap ShopMenu/Shop/ScrollList/BigtopUpgrade");
        Game.Frames(60);
        o.WriteLine(p.Level + " " + p.SoftCurrency + " " + p.HardCurrency + " " + Inv() + " tags " + p.GetTagValue("Bigtop"));
        foreach (GameObject g in SceneManager.Instance.PlaceableObjects)
            o.WriteLine(g.name + " " + g.transform.position + " " + g.GetComponent<Placeable>().Rotation);
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/Expansions");
        o.WriteLine(UIManager.DescribeControls());
        Grid grid = SceneManager.Instance._mainGrid;
        o.WriteLine(grid.Tiles[12, 12].Flags + " " + grid.Tiles[15, 30].Flags + " " + grid.Tiles[16, 16].Flags + " " + GameObject.Find("SceneManager/Ground").transform.localScale + GameObject.Find("SceneManager/Ground").transform.position);
        Game.Input("tap ShopMenu/Shop/ScrollList/ParkExpansion1");
        o.WriteLine(grid.Tiles[12, 12].Flags + " " + grid.Tiles[15, 30].Flags + " " + grid.Tiles[11, 30].Flags + " " + GameObject.Find("SceneManager/Ground").transform.localScale + GameObject.Find("SceneManager/Ground").transform.position + SceneManager.Instance.CurrentSceneBounds.X);
        Game.Frames(30);
        o.WriteLine(GameObject.Find("SceneManager/Ground").transform.localScale + " " + GameObject.Find("SceneManager/Ground").transform.position + Camera.main.orthographicSize);
        Game.Frames(100);
        o.WriteLine(GameObject.Find("SceneManager/Ground").transform.localScale + " " + GameObject.Find("SceneManager/Ground").transform.position + Camera.main.orthographicSize);
        o.WriteLine(p.Level + " " + p.SoftCurrency + " " + p.HardCurrency + " " + Inv());
        o.WriteLine(UIManager.DescribeControls());
    }

    [Fact]
    public void Explore2()
    {
        Park();
        Camera cam = Camera.main;
        o.WriteLine(cam.transform.position + " " + cam.orthographicSize);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap 480 299");
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("drag 600 300 400 200");
        Game.Frames(60);
        o.WriteLine(cam.transform.position + " " + cam.orthographicSize);
        Game.Input("pinch 480 300 100 300");
        Game.Frames(60);
        o.WriteLine(cam.transform.position + " " + cam.orthographicSize);
        Game.Input("pinch 480 300 300 100");
        Game.Frames(60);
        o.WriteLine(cam.transform.position + " " + cam.orthographicSize);
        Game.Input("pinch 480 300 300 10");
        Game.Frames(60);
        o.WriteLine(cam.transform.position + " " + cam.orthographicSize);
    }

    [Fact]
    public void Explore3()
    {
        Park();
        GameObject bigtop = GameObject.Find("MainGrid/Bigtop(Clone)");
        Game.Input("tap HUD/RedesignButton");
        Vector3 from = Camera.main.WorldToScreenPoint(bigtop.transform.position);
        Game.Input("tap " + from.x + " " + from.y);
        o.WriteLine(UIManager.DescribeControls());
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(32, 0, 29));
        Game.Input("drag " + from.x + " " + from.y + " " + to.x + " " + to.y);
        o.WriteLine(bigtop.transform.position + " " + Camera.main.transform.position);
        Game.Input("tap ReplacementBalloon(Clone)/Body/ButtonSell");
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap Popup(Clone)/ButtonCancel");
        Game.Input("tap HUD/RedesignButton");
        o.WriteLine(bigtop.transform.position + " " + SceneManager.Instance.Placing + " " + SceneManager.Instance._mainGrid.Tiles[31, 28].Placeable + SceneManager.Instance._mainGrid.Tiles[31, 28].Flags);
        o.WriteLine(UIManager.DescribeControls());
    }

    [Fact]
    public void Explore()
    {
        Park();
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/Decorations");
        Game.Input("tap ShopMenu/Shop/ScrollList/FlowerBed");
        GameObject go = SceneManager.Instance.CurrentPlaceableObject;
        o.WriteLine(go.name + " " + go.transform.position + " " + Camera.main.WorldToScreenPoint(go.transform.position) + " size " + Camera.main.orthographicSize);
        foreach (GameObject p in SceneManager.Instance.PlaceableObjects)
            o.WriteLine(p.name + " " + p.transform.position + " " + Camera.main.WorldToScreenPoint(p.transform.position));
        o.WriteLine(UIManager.DescribeControls());
        Vector3 from = Camera.main.WorldToScreenPoint(go.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(33.5f, 0, 28.5f));
        Game.Input("drag " + from.x + " " + from.y + " " + to.x + " " + to.y);
        o.WriteLine(go.name + " " + go.transform.position + " " + Camera.main.transform.position);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonFlip");
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        o.WriteLine(go.name + " " + go.transform.position + " " + GameManager.Instance.LocalPlayer.SoftCurrency + " " + SceneManager.Instance.PlaceableObjects.Count);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
        o.WriteLine(GameManager.Instance.LocalPlayer.SoftCurrency + " " + SceneManager.Instance.PlaceableObjects.Count + " " + SceneManager.Instance.Placing);
        o.WriteLine(UIManager.DescribeControls());
    }
}
