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
        GameObject top = SceneManager.Instance.PlaceableObjects.First(p => p.name == "Bigtop(Clone)");
        var sim = top.GetComponent<SimultaneousHarvestBehavior>();
        o.WriteLine("tutorial " + TutorialManager.Instance.RunningTutorial + " co " + CountCo(sim));
        Game.Input("tap Popup(Clone)/ButtonTwo");
        Game.Frames(30);
        o.WriteLine("tutorial " + TutorialManager.Instance.RunningTutorial + " co " + CountCo(sim));
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap Popup(Clone)/ButtonOne");
        Game.Frames(30);
        o.WriteLine(UIManager.DescribeControls());
        o.WriteLine("state " + sim.CurrentBuildingState + " " + string.Join(",", sim.CurrentProductionState) + " co " + CountCo(sim));
        TapOn(top);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap BigTopBanner(Clone)/Slots/Slot0/IdleInfo");
        Game.Input("tap BigTopBanner(Clone)/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button");
        o.WriteLine("co " + CountCo(sim) + " coins " + GameManager.Instance.LocalPlayer.SoftCurrency);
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
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        o.WriteLine("bounds " + SceneManager.Instance.CurrentSceneBounds);
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/Attractions");
        Game.Input("tap ShopMenu/Shop/ScrollList/SideShowTent");
        GameObject go = SceneManager.Instance.CurrentPlaceableObject;
        Vector3 from = Camera.main.WorldToScreenPoint(go.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(37.5f, 0, 30.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        o.WriteLine(go.name + " " + go.transform.position);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Frames(10);
        foreach (GameObject p in SceneManager.Instance.PlaceableObjects)
            o.WriteLine(p.name + " " + p.transform.position + " " + Camera.main.WorldToScreenPoint(p.transform.position));
        o.WriteLine("coins " + lp.SoftCurrency);
        GameObject tent = SceneManager.Instance.PlaceableObjects.First(p => p.name == "SideShowTent(Clone)");
        var seq = tent.GetComponent<SequentialHarvestBehavior>();
        GameManager.Instance.TimeMultiplier = 600;
        Assert.True(Game.Until(() => seq.CurrentBuildingState == BehaviorBase.BuildingState.Ready, 30));
        GameManager.Instance.TimeMultiplier = 1;
        Game.Frames(60);
        o.WriteLine("state " + seq.CurrentBuildingState + " " + seq.CurrentProductionState + " coins " + lp.SoftCurrency + " xp " + lp.Xp);
        o.WriteLine(UIManager.DescribeControls());
        Game.Input("tap RewardXp(Clone)");
        TapOn(tent);
        Game.Input("tap BigTopBanner(Clone)/Slots/Slot0/IdleInfo");
        Game.Input("tap BigTopBanner(Clone)/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button");
        o.WriteLine(UIManager.DescribeControls());
        o.WriteLine("coroutines before close " + CountCo(seq));
        Game.Input("tap BigTopBanner(Clone)/CloseButton");
        o.WriteLine("coroutines " + CountCo(seq));
        o.WriteLine("after close " + seq.CurrentProductionState + " filled " + seq.NumFilledSlots);
        TapOn(tent);
        Game.Input("tap BigTopBanner(Clone)/Slots/Slot0/IdleInfo");
        Game.Input("tap BigTopBanner(Clone)/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button");
        Game.Input("tap BigTopBanner(Clone)/Slots/Slot1/IdleInfo");
        Game.Input("tap BigTopBanner(Clone)/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button");
        o.WriteLine(UIManager.DescribeControls());
        int coins = lp.SoftCurrency;
        Game.Input("tap BigTopBanner(Clone)/PerformShowButton");
        o.WriteLine("coroutines after perform " + CountCo(seq));
        o.WriteLine("perform paid " + (coins - lp.SoftCurrency) + " state " + seq.CurrentProductionState + " slot " + seq.CurrentProductionSlot);
        o.WriteLine(UIManager.DescribeControls());
        GameManager.Instance.TimeMultiplier = 60;
        Game.Frames(40);
        GameManager.Instance.TimeMultiplier = 1;
        o.WriteLine("state " + seq.CurrentProductionState + " slot " + seq.CurrentProductionSlot + " remaining " + seq.CurrentRemaining);
        TapOn(tent);
        o.WriteLine(UIManager.DescribeControls());
        GameManager.Instance.TimeMultiplier = 60;
        Assert.True(Game.Until(() => seq.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingCollect, 10));
        GameManager.Instance.TimeMultiplier = 1;
        o.WriteLine(UIManager.DescribeControls());
        coins = lp.SoftCurrency; int xp = lp.Xp;
        o.WriteLine("coroutines waitcollect " + CountCo(seq));
        TapOn(tent);
        o.WriteLine("coroutines collecting " + CountCo(seq));
        Game.Frames(60);
        o.WriteLine("coroutines after " + CountCo(seq));
        o.WriteLine(UIManager.DescribeControls());
        o.WriteLine("coins shown " + UnityEngine.Object.FindObjectsOfType(typeof(UIButton)).Count(b => ((UIButton)b).name == "RewardCoin(Clone)"));
        while (UIManager.Tap("RewardCoin(Clone)") | UIManager.Tap("RewardXp(Clone)")) Game.Frames(8);
        o.WriteLine("collected " + (lp.SoftCurrency - coins) + " xp " + (lp.Xp - xp) + " state " + seq.CurrentProductionState);
    }

    static string CountCo(MonoBehaviour b)
    {
        string names = "";
        var f = typeof(Engine).GetField("coroutines", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        var list = (System.Collections.IList)f.GetValue(null);
        int n = 0;
        foreach (var c in list) {
            var owner = c.GetType().GetField("owner", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
            var done = (bool)c.GetType().GetField("done", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c);
            if (owner == (object)b && !done) { n++; names += " " + c.GetType().GetField("routine", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(c).GetType().Name; }
        }
        return n + names;
    }

    void TapOn(GameObject g)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(g.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }
}
