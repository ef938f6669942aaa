using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests
{
    readonly ITestOutputHelper o;
    public TutorialTests(ITestOutputHelper o) { this.o = o; }

    static TutorialManager Tutorial { get { return TutorialManager.Instance; } }

    static string State { get { return Tutorial.CurrentState < Tutorial._states.Length ? Tutorial._states[Tutorial.CurrentState].Name : "end"; } }

    static void TapOn(GameObject building)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(building.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    void Show(string what)
    {
        o.WriteLine("---- " + what + " state=" + State + " running=" + Tutorial.RunningTutorial + " speed=" + GameManager.Instance.TimeMultiplier);
        o.WriteLine(UIManager.DescribeControls());
    }

    [Fact]
    public void Explore()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.True(Game.Until(() => Tutorial.RunningTutorial, 5));
        Game.Frames(10);
        Show("welcome");
        Game.Input("tap Popup(Clone)/ButtonOne");
        Game.Frames(5);
        Show("state1");
        o.WriteLine("cam " + Camera.main.transform.position);
        Game.Input("drag 480 100 480 400");
        o.WriteLine("cam after drag " + Camera.main.transform.position);
        Game.Input("tap HUD/ShopButton");
        Game.Frames(10);
        Show("shop");
        Game.Input("tap ShopMenu/Shop/ScrollList/RingToss");
        Game.Frames(10);
        Show("placing");
        Vector3 from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(24.5f, 0, 26.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Frames(10);
        Show("placed");
        Assert.True(Game.Until(() => State == "Show hint: well done!", 10));
        GameObject toss = GameObject.Find("MainGrid/RingToss(Clone)");
        TapOn(toss);
        Assert.True(Game.Until(() => State != "Show hint: well done!", 5));
        Show("rewards");
        foreach (string r in new[] { "RewardCoin(Clone)", "RewardXp(Clone)", "RewardHc(Clone)" })
            while (GameObject.Find(r) != null) Game.Input("tap " + r);
        Game.Frames(5);
        Show("build stand");
        Game.Input("tap HUD/ShopButton");
        Game.Frames(10);
        Game.Input("tap ShopMenu/Shop/ScrollList/HotDogStand");
        Game.Frames(10);
        from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        to = Camera.main.WorldToScreenPoint(new Vector3(24.5f, 0, 30.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Frames(10);
        Show("stand placed");
        GameObject stand = GameObject.Find("MainGrid/HotDogStand(Clone)");
        TapOn(stand);
        Show("stand banner");
        Game.Input("tap BuildingBanner(Clone)/AccelerateButton");
        Game.Frames(60);
        Show("stand built");
        foreach (string r in new[] { "RewardCoin(Clone)", "RewardXp(Clone)", "RewardHc(Clone)" })
            while (GameObject.Find(r) != null) Game.Input("tap " + r);
        Game.Frames(5);
        Show("recipe");
        TapOn(stand);
        Show("recipe banner");
        Game.Input("tap RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        Game.Frames(5);
        Show("selling");
        Assert.True(Game.Until(() => State == "Collect the hot dogs", 10));
        TapOn(stand);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null, 5));
        Show("hot dog rewards");
        foreach (string r in new[] { "RewardCoin(Clone)", "RewardXp(Clone)", "RewardHc(Clone)" })
            while (GameObject.Find(r) != null) Game.Input("tap " + r);
        Game.Frames(5);
        Show("big top");
        Game.Frames(40);
        GameObject top = GameObject.Find("MainGrid/Bigtop(Clone)");
        TapOn(top);
        Game.Frames(10);
        Show("big top banner");
        Game.Input("tap BigTopBanner(Clone)/Slots/Slot0/IdleInfo");
        Game.Frames(10);
        Show("participants");
        Show("later");
    }
}
