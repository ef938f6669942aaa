using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BehaviourTests
{
    ITestOutputHelper _out;
    public BehaviourTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void Explore()
    {
        var sw = new StringWriter(); var old = Console.Out; Console.SetOut(sw);
        try { Explore1(); } finally { Console.SetOut(old); foreach (var l in sw.ToString().Split('\n')) if ((l.Contains("Exception") || l.Contains("Error") || l.Contains("   at ")) && !l.Contains("OnPlaceableIntersect")) _out.WriteLine("LOG " + l); }
    }
    void Explore1()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup, 60));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled, 60));
        Camera cam = Camera.main;
        _out.WriteLine("cam " + cam.transform.position + " " + cam.transform.eulerAngles + " ortho " + cam.orthographicSize);
        Ray ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.3f, 0));
        float d; SceneManager.Instance._mainGrid.Plane.Raycast(ray, out d);
        _out.WriteLine("spawn " + ray.GetPoint(d));
        foreach (GameObject o in SceneManager.Instance.PlaceableObjects)
            _out.WriteLine(o.name + " " + o.transform.position + " screen " + cam.WorldToScreenPoint(o.transform.position));
        Game.Input("drag 480 100 480 400");
        _out.WriteLine("cam " + cam.transform.position);
        ray = cam.ViewportPointToRay(new Vector3(0.5f, 0.3f, 0));
        SceneManager.Instance._mainGrid.Plane.Raycast(ray, out d);
        _out.WriteLine("spawn " + ray.GetPoint(d));
        _out.WriteLine("bounds " + SceneManager.Instance.CurrentSceneBounds);
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/VendingStands");
        Game.Input("tap ShopMenu/Shop/ScrollList/HotDogStand");
        Game.Frames(10);
        _out.WriteLine(UIManager.DescribeControls());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Frames(10);
        foreach (GameObject o in SceneManager.Instance.PlaceableObjects)
            _out.WriteLine(o.name + " " + o.transform.position + " screen " + cam.WorldToScreenPoint(o.transform.position));
        _out.WriteLine(UIManager.DescribeControls());
        _out.WriteLine("coins " + GameManager.Instance.LocalPlayer.SoftCurrency);
        GameObject stand = SceneManager.Instance.PlaceableObjects.First(o => o.name == "HotDogStand(Clone)");
        HarvestBehavior hb = stand.GetComponent<HarvestBehavior>();
        _out.WriteLine("state " + hb.CurrentBuildingState + " " + hb.CurrentProductionState);
        TapOn(stand);
        _out.WriteLine(UIManager.DescribeControls());
        Game.Input("tap BuildingBanner(Clone)/AccelerateButton");
        _out.WriteLine("tickets " + GameManager.Instance.LocalPlayer.HardCurrency + " " + hb.CurrentBuildingState);
        Game.Frames(40);
        _out.WriteLine("state " + hb.CurrentBuildingState + " " + hb.CurrentProductionState);
        _out.WriteLine(UIManager.DescribeControls());
        TapOn(stand);
        _out.WriteLine(UIManager.DescribeControls());
    }

    void TapOn(GameObject o)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }
}
