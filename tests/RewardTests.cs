using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class RewardTests
{
    ITestOutputHelper _out;
    public RewardTests(ITestOutputHelper o) { _out = o; }

    [Fact]
    public void Explore()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup, 60));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled, 60));
        LocalPlayer p = GameManager.Instance.LocalPlayer;
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/VendingStands");
        Game.Input("tap ShopMenu/Shop/ScrollList/HotDogStand");
        GameObject go = SceneManager.Instance.CurrentPlaceableObject;
        Vector3 from = Camera.main.WorldToScreenPoint(go.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(37.5f, 0, 30.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency}");
        GameObject stand = SceneManager.Instance.PlaceableObjects.First(o => o.name == "HotDogStand(Clone)");
        HarvestBehavior hb = stand.GetComponent<HarvestBehavior>();
        _out.WriteLine("state " + hb.CurrentBuildingState);
        TapOn(stand);
        _out.WriteLine(UIManager.DescribeControls());
        Game.Input("tap BuildingBanner(Clone)/AccelerateButton");
        Game.Frames(60);
        _out.WriteLine("state " + hb.CurrentBuildingState);
        _out.WriteLine(UIManager.DescribeControls());
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency}");
        Game.Input("tap RewardXp(Clone)");
        _out.WriteLine(UIManager.DescribeControls());
        _out.WriteLine($"lvl {p.Level} xp {p.Xp} sc {p.SoftCurrency} hc {p.HardCurrency}");
    }

    void TapOn(GameObject o)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(o.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }
}
