using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Big Top shows (G8 G9): the side show tent bought through the shop and the park's Big Top, tapped at their screen
// positions, their banners' slots, acts and buttons tapped; read from the behaviours, the player and scene.dat.
public class BigTopTests
{
    const string Banner = "BigTopBanner(Clone)";
    const string FirstAct = Banner + "/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button";
    const string SecondAct = Banner + "/AttractionsPanel/AttractionList/ParticipantListItem(Clone)#2/Button";

    static LocalPlayer Player { get { return GameManager.Instance.LocalPlayer; } }

    // A park past the tutorial: quit at the allow-notifications popup and started again; the online sync, which
    // reloads the park, is over and the Big Top shows its balloon.
    static void Park()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized
            && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled && GameManager.Instance.SynchResult != null
            && GameObject.Find("WaitingRecipeBalloon(Clone)") != null));
    }

    // XP as if earned by play, up to the level that unlocks what a test needs; the level-up popup closed.
    static void Earn(int xp)
    {
        Reward reward = new Reward(false);
        reward.Xp = xp;
        Player.ApplyReward(reward);
        Game.Frames(8);
        Tap("LevelUp(Clone)/ContinueButton");
    }

    // Bought from a shop tab and placed where the camera, panned off the initial placeables, puts it.
    static GameObject Buy(string tab, string item)
    {
        Game.Input("drag 480 100 480 400");
        Tap("HUD/ShopButton");
        Tap("ShopMenu/Shop/Tabs/" + tab);
        Tap("ShopMenu/Shop/ScrollList/" + item);
        Tap("NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        return SceneManager.Instance.PlaceableObjects.Single(o => o.name == item + "(Clone)");
    }

    static void TapOn(GameObject building)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(building.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    static void Tap(string path)
    {
        Assert.True(UIManager.Tap(path), path);
        Game.Frames(8);
    }

    // Game time runs this many times faster than the frames' time.
    static void Speed(float multiplier)
    {
        GameManager.Instance.TimeMultiplier = multiplier;
    }

    static string Controls()
    {
        return UIManager.DescribeControls();
    }

    static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<SpriteText>().Text;
    }

    // The building's components as saved in scene.dat at a pause.
    static SaveObject Saved(string prefab)
    {
        Engine.Pause(true);
        Engine.Pause(false);
        SaveArray placeables = (SaveArray)SaveDocument.Load("scene.dat").Root["Placeables"];
        return placeables.Cast<SaveObject>().Single(p => (string)p["Prefab"] == prefab);
    }

    // Coins and XP once the reward popups have flown to the HUD by themselves.
    static int[] Paid(int coins, int xp)
    {
        Game.Until(() => false, 12);
        return new[] { Player.SoftCurrency - coins, Player.Xp - xp };
    }

    [Fact]
    public void ASequentialShowPaysItsActsUpFrontPlaysThemInTurnAndPaysItsRewardOnce()
    {
        Park();
        Earn(150);
        GameObject tent = Buy("Attractions", "SideShowTent");
        SequentialHarvestBehavior show = tent.GetComponent<SequentialHarvestBehavior>();
        Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingRecipes));
        Speed(1);
        Tap("RewardXp(Clone)");

        // A locked slot leads to the upgrades in the shop.
        TapOn(tent);
        Assert.Contains("UIButton " + Banner + "/Slots/Slot2/LockedInfo \"Locked\"\n", Controls());
        Tap(Banner + "/Slots/Slot2/LockedInfo");
        Assert.DoesNotContain(Banner, Controls());
        Assert.Equal("Tents", Text("ShopMenu/Shop/Title"));
        Tap("ShopMenu/Shop/CloseButton");

        // Close while waiting cancels the selection.
        TapOn(tent);
        Tap(Banner + "/Slots/Slot0/IdleInfo");
        Tap(FirstAct);
        Assert.Equal("20", Text(Banner + "/InfoShowBase/InfoShow/Cost"));
        Tap(Banner + "/CloseButton");
        Assert.Null(show.GetRecipeOnSlot(0));

        TapOn(tent);
        Tap(Banner + "/Slots/Slot0/IdleInfo");
        Tap(FirstAct);
        Tap(Banner + "/Slots/Slot1/IdleInfo");
        Tap(FirstAct);
        Assert.Equal(new[] { "40", "80", "20", "02:00" }, new[] { "Cost", "RewardCoins", "RewardXp", "Duration" }
            .Select(t => Text(Banner + "/InfoShowBase/InfoShow/" + t)));
        int coins = Player.SoftCurrency;
        Tap(Banner + "/PerformShowButton");
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Equal(SequentialHarvestBehavior.ProductionState.Producing, show.CurrentProductionState);
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 2\"\n", Controls());
        Assert.Contains("UIButton PerformerBalloon(Clone)/Button", Controls());

        // The acts play in turn; the speed-up costs the tickets of the acts still to play.
        Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionSlot == 1));
        Speed(1);
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 1\"\n", Controls());
        int tickets = Player.HardCurrency;
        Tap(Banner + "/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        Assert.True(Game.Until(() => show.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingCollect, 2));

        coins = Player.SoftCurrency;
        int xp = Player.Xp;
        TapOn(tent);
        Assert.Equal(new[] { 80, 20 }, Paid(coins, xp));
        Assert.Equal(SequentialHarvestBehavior.ProductionState.WaitingRecipes, show.CurrentProductionState);
        Assert.Equal(1, (int)((SaveObject)Saved("SideShowTent")["SequentialHarvestBehavior"])["NumberOfCycles"]);
    }

    [Fact]
    public void TheBigTopsSlotsPayAndPlayEachOnItsOwnAndTheEndShowPopupCollectsThemAll()
    {
        Park();
        GameObject top = SceneManager.Instance.PlaceableObjects.Single(o => o.name == "Bigtop(Clone)");
        SimultaneousHarvestBehavior show = top.GetComponent<SimultaneousHarvestBehavior>();
        TapOn(top);
        Tap(Banner + "/Slots/Slot0/IdleInfo");
        Tap(FirstAct);
        Assert.Equal(480, Player.SoftCurrency);
        Assert.Equal(new[] { SimultaneousHarvestBehavior.ProductionState.Producing, SimultaneousHarvestBehavior.ProductionState.WaitingRecipes },
            show.CurrentProductionState);
        Assert.DoesNotContain("UIButton " + Banner + "/AccelerateButton ", Controls());
        Tap(Banner + "/Slots/Slot1/IdleInfo");
        Tap(FirstAct);
        Assert.Equal(460, Player.SoftCurrency);
        Assert.All(show.CurrentProductionState, s => Assert.Equal(SimultaneousHarvestBehavior.ProductionState.Producing, s));
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 2\"\n", Controls());

        // Slot 0's own speed-up ends its show alone, in the end-show popup.
        Assert.Contains("UIButton " + Banner + "/Slots/Slot0/AccelerateButton \"1\"\n", Controls());
        Tap(Banner + "/Slots/Slot0/AccelerateButton");
        Assert.Equal(4, Player.HardCurrency);
        Assert.True(Game.Until(() => show.CurrentProductionState[0] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect, 2));
        Assert.Equal(SimultaneousHarvestBehavior.ProductionState.Producing, show.CurrentProductionState[1]);
        Assert.Equal("Tightrope", Text("EndShow(Clone)/Text"));

        Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionState[1] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect));
        Speed(1);
        int coins = Player.SoftCurrency, xp = Player.Xp;
        Tap("EndShow(Clone)/CollectButton");
        Assert.Equal(new[] { 100, 20 }, Paid(coins, xp));
        Assert.All(show.CurrentProductionState, s => Assert.Equal(SimultaneousHarvestBehavior.ProductionState.WaitingRecipes, s));
    }

    [Fact]
    public void AnActNeedsAFreePerformerOfItsKind()
    {
        Park();
        Earn(50);
        Buy("Trailers", "ClownTrailer");
        Assert.Equal(1, Player.GetTagValue("Clown"));
        GameObject top = SceneManager.Instance.PlaceableObjects.Single(o => o.name == "Bigtop(Clone)");
        SimultaneousHarvestBehavior show = top.GetComponent<SimultaneousHarvestBehavior>();

        TapOn(top);
        Tap(Banner + "/Slots/Slot0/IdleInfo");
        Assert.Contains("Clown Car | 40 | 120c, 30xp | 5m |  | 1 Available", Controls());
        int coins = Player.SoftCurrency;
        Tap(SecondAct);
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Equal("ClownCar", show.GetRecipeOnSlot(0).Name);

        // The only clown performs in slot 0: slot 1 can't have the act.
        Tap(Banner + "/Slots/Slot1/IdleInfo");
        Assert.DoesNotContain("Available", Controls());
        Tap(SecondAct);
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Null(show.GetRecipeOnSlot(1));
        Assert.Equal(SimultaneousHarvestBehavior.ProductionState.WaitingRecipes, show.CurrentProductionState[1]);
    }
}
