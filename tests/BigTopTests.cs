using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BigTopTests
{
    readonly ITestOutputHelper o;
    public BigTopTests(ITestOutputHelper o) { this.o = o; }

    [Fact]
    public void Explore()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup, 60));
        o.WriteLine("tutorial " + TutorialManager.Instance.RunningTutorial);
        o.WriteLine(UIManager.DescribeControls());
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized, 60));
        Game.Frames(30);
        o.WriteLine("tutorial " + TutorialManager.Instance.RunningTutorial);
        foreach (GameObject p in SceneManager.Instance.PlaceableObjects)
            o.WriteLine(p.name + " " + p.transform.position + " " + Camera.main.WorldToScreenPoint(p.transform.position));
        GameObject top = SceneManager.Instance.PlaceableObjects.First(p => p.name == "Bigtop(Clone)");
        var sim = top.GetComponent<SimultaneousHarvestBehavior>();
        o.WriteLine("state " + sim.CurrentBuildingState + " " + string.Join(",", sim.CurrentProductionState));
        TapOn(top);
        o.WriteLine(UIManager.DescribeControls());
    }

    [Fact]
    public void Explore2()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup, 60));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled, 60));
        LocalPlayer lp = GameManager.Instance.LocalPlayer;
        Reward r = new Reward(false); r.Xp = 150; r.SoftCurrency = 1000;
        lp.ApplyReward(r);
        Game.Frames(30);
        o.WriteLine("level " + lp.Level + " coins " + lp.SoftCurrency + " workers " + lp.NumberOfIdleWorkers);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/Attractions");
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap ShopMenu/Shop/ScrollList/SideShowTent");
        Game.Frames(10);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Frames(10);
        foreach (GameObject p in SceneManager.Instance.PlaceableObjects)
            o.WriteLine(p.name + " " + p.transform.position + " " + Camera.main.WorldToScreenPoint(p.transform.position));
        o.WriteLine("coins " + lp.SoftCurrency);
    }

    void TapOn(GameObject g)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }
}
