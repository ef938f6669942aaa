using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Building behaviours (G5 G6 G7 G10): buildings bought through the shop, tapped at their screen position, their banners'
// buttons tapped; read from the behaviours, the player's currencies, scene.dat and the scheduled notifications.
public class BehaviourTests
{
    static LocalPlayer Player { get { return GameManager.Instance.LocalPlayer; } }

    // A park past the tutorial: quit at the allow-notifications popup and started again.
    static string Park()
    {
        string dir = Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized
            && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled));
        return dir;
    }

    // Bought from a shop tab, dragged onto the free ground at (x, 0, z) and placed.
    static GameObject Buy(string tab, string item, float x, float z)
    {
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/" + tab);
        Game.Input("tap ShopMenu/Shop/ScrollList/" + item);
        Vector3 from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(x, 0, z));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Assert.True(UIManager.Tap("NewPlacementBalloon(Clone)/Body/ButtonConfirm"));
        Game.Frames(8);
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

    static string Popup()
    {
        return PopupManager.Instance.isPopup ? Text("Popup(Clone)/Title") : null;
    }

    static void Spend(int coins, int tickets)
    {
        Cost cost = new Cost(false);
        cost.SoftCurrency = coins;
        cost.HardCurrency = tickets;
        Assert.True(Player.ApplyCost(cost));
    }

    // The building's behaviour as saved in scene.dat at a pause.
    static SaveObject Saved(string prefab, string behaviour)
    {
        Engine.Pause(true);
        Engine.Pause(false);
        SaveArray placeables = (SaveArray)SaveDocument.Load("scene.dat").Root["Placeables"];
        return (SaveObject)placeables.Cast<SaveObject>().Single(p => (string)p["Prefab"] == prefab)[behaviour];
    }

    // Taps the stand and picks hot dogs, the first recipe of its banner (sorted by time to produce).
    static void PickHotDogs(GameObject stand)
    {
        TapOn(stand);
        Assert.Equal("Hot Dogs", Text("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Name"));
        Tap("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
    }

    // Collects the reward popups that a reward left over the building.
    static void CollectRewards()
    {
        foreach (string reward in new[] { "RewardCoin(Clone)", "RewardXp(Clone)", "RewardHc(Clone)" })
            while (GameObject.Find(reward) != null)
                Tap(reward);
    }

    // A hot dog stand built over its time, its ready reward collected, waiting for a recipe.
    static GameObject ReadyStand()
    {
        GameObject stand = Buy("VendingStands", "HotDogStand", 34.5f, 27.5f);
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe));
        Speed(1);
        CollectRewards();
        return stand;
    }

    // One cycle of hot dogs: picked, produced over its time, collected, its coins collected.
    static void Cycle(GameObject stand)
    {
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        PickHotDogs(stand);
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect));
        Speed(1);
        TapOn(stand);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null));
        CollectRewards();
    }

    [Fact]
    public void ABuildingBuildsOverItsTimeShowsItsBannerSpeedsUpForATicketAndOffersItsReward()
    {
        Park();
        GameObject stand = Buy("VendingStands", "HotDogStand", 34.5f, 27.5f);
        BehaviorBase behavior = stand.GetComponent<BehaviorBase>();
        Assert.Equal(new[] { 400, 5, 0 }, new[] { Player.SoftCurrency, Player.HardCurrency, Player.Xp });
        Assert.Equal(BehaviorBase.BuildingState.Building, behavior.CurrentBuildingState);

        TapOn(stand);
        Assert.Contains("UIButton BuildingBanner(Clone)/AccelerateButton \"x1\"\n", Controls());
        Speed(31);
        Game.Frames(15);
        Speed(1);
        Game.Frames(1);
        Assert.Equal(BehaviorBase.BuildingState.Building, behavior.CurrentBuildingState);
        Assert.InRange(GameObject.Find("BuildingBanner(Clone)/ProgressBar").GetComponent<UIProgressBar>().Value, 0.4f, 0.6f);
        Assert.Matches("^00:1[0-5]$", Text("BuildingBanner(Clone)/TimeRemaining"));
        Assert.Equal("Building", (string)Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        Tap("BuildingBanner(Clone)/AccelerateButton");
        Assert.Equal(4, Player.HardCurrency);
        Assert.False(UIManager.Tap("BuildingBanner(Clone)/AccelerateButton"));
        Assert.True(Game.Until(() => behavior.CurrentBuildingState == BehaviorBase.BuildingState.Ready, 2));
        Game.Frames(2);
        Assert.DoesNotContain("BuildingBanner(Clone)", Controls());
        Assert.Contains("UIButton RewardXp(Clone) \"XP\"", Controls());
        Assert.Equal(0, Player.Xp);
        Tap("RewardXp(Clone)");
        Assert.Equal(10, Player.Xp);
        Assert.Equal("Ready", (string)Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        // Short of tickets the speed-up is refused with the need-tickets popup.
        GameObject toss = Buy("Attractions", "RingToss", 28.5f, 32.5f);
        Spend(0, 4);
        TapOn(toss);
        Tap("BuildingBanner(Clone)/AccelerateButton");
        Assert.Equal("Not enough tickets", Popup());
        Assert.Equal(BehaviorBase.BuildingState.Building, toss.GetComponent<BehaviorBase>().CurrentBuildingState);
        Assert.False(toss.GetComponent<BehaviorBase>().AcceleratedBuild);
    }

    [Fact]
    public void AStandProducesThePickedRecipeSpeedsUpForATicketAndPaysItsRewardWhenCollected()
    {
        Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        Assert.Equal(new[] { 400, 10 }, new[] { Player.SoftCurrency, Player.Xp });

        // Popcorn needs level 2: its button is locked.
        TapOn(stand);
        Assert.Contains("UIScrollList RecipesBanner(Clone)/ScrollList \"Hot Dogs | 10 | 25c, 5xp | 01:00 | Locked | Popcorn | 30 | 80c, 15xp | 05:00 | Locked\"\n"
            + "UIButton RecipesBanner(Clone)/CloseButton \"Close\"\n"
            + "UIButton RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button \"\"\n"
            + "UIButton RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)#2/Button \"\" (disabled)\n", Controls());
        Tap("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        Assert.Equal(390, Player.SoftCurrency);
        Assert.Equal(HarvestBehavior.ProductionState.Producing, behavior.CurrentProductionState);
        Assert.Equal("HotDogs", behavior.ProductionRecipe.Name);
        Assert.DoesNotContain("RecipesBanner(Clone)", Controls());

        TapOn(stand);
        Assert.Contains("UIButton ProductionBanner(Clone)/AccelerateButton \"x1\"\n", Controls());
        int tickets = Player.HardCurrency;
        Tap("ProductionBanner(Clone)/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect, 2));
        Game.Frames(2);
        Assert.DoesNotContain("ProductionBanner(Clone)", Controls());
        Assert.Contains("WaitingCollectBalloon(Clone)", Controls());
        SaveObject saved = Saved("HotDogStand", "HarvestBehavior");
        Assert.Equal(new[] { "WaitingCollect", "HotDogs" }, new[] { (string)saved["ProductionState"], (string)saved["ProductionRecipe"] });

        TapOn(stand);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null, 2));
        Assert.Equal(HarvestBehavior.ProductionState.WaitingRecipe, behavior.CurrentProductionState);
        Assert.Equal(new[] { 390, 10 }, new[] { Player.SoftCurrency, Player.Xp });
        CollectRewards();
        Assert.Equal(new[] { 415, 15 }, new[] { Player.SoftCurrency, Player.Xp });
        saved = Saved("HotDogStand", "HarvestBehavior");
        Assert.Equal(new[] { "WaitingRecipe", "" }, new[] { (string)saved["ProductionState"], (string)saved["ProductionRecipe"] });
        Assert.Equal(1, (int)saved["NumberOfCycles"]);
    }

    [Fact]
    public void AStandLeftPastItsRotTimeNeedsCleaningAndPaysNothing()
    {
        Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        PickHotDogs(stand);
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect));
        Speed(1801);
        Game.Frames(15);
        Assert.Equal(HarvestBehavior.ProductionState.WaitingCollect, behavior.CurrentProductionState);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCleanup, 2));
        Speed(1);
        Game.Frames(2);
        Assert.Contains("WaitingCleanupBalloon(Clone)", Controls());
        Assert.Equal("WaitingCleanup", (string)Saved("HotDogStand", "HarvestBehavior")["ProductionState"]);

        TapOn(stand);
        Assert.Equal(HarvestBehavior.ProductionState.Cleaning, behavior.CurrentProductionState);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe, 2));
        Game.Frames(30);
        Assert.Null(GameObject.Find("RewardCoin(Clone)"));
        Assert.Equal(new[] { 390, 10 }, new[] { Player.SoftCurrency, Player.Xp });
        Assert.Equal(1, (int)Saved("HotDogStand", "HarvestBehavior")["NumberOfCycles"]);
    }

    [Fact]
    public void ShortOfCoinsTheRecipeIsRefusedWithTheNeedMoneyPopup()
    {
        Park();
        GameObject stand = ReadyStand();
        Spend(395, 0);
        PickHotDogs(stand);
        Assert.Equal("Not enough coins", Popup());
        Assert.Equal(5, Player.SoftCurrency);
        Assert.Equal(HarvestBehavior.ProductionState.WaitingRecipe, stand.GetComponent<HarvestBehavior>().CurrentProductionState);
    }

    [Fact]
    public void AnAttractionProducesByItselfShowsItsBalloonAndPaysWhenCollected()
    {
        Park();
        GameObject toss = Buy("Attractions", "RingToss", 28.5f, 32.5f);
        CollectBehavior behavior = toss.GetComponent<CollectBehavior>();
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == CollectBehavior.ProductionState.Producing));
        Speed(1);
        CollectRewards();
        Assert.Equal(new[] { 350, 10 }, new[] { Player.SoftCurrency, Player.Xp });

        TapOn(toss);
        Assert.Contains("SpriteText CollectProductionBalloon(Clone)/Back/Text \"Producing\"", Controls());
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == CollectBehavior.ProductionState.WaitingCollect));
        Speed(1);
        Game.Frames(2);
        Assert.DoesNotContain("CollectProductionBalloon(Clone)", Controls());
        Assert.Contains("WaitingCollectBalloon(Clone)", Controls());
        Assert.Equal("WaitingCollect", (string)Saved("RingToss", "CollectBehavior")["ProductionState"]);

        TapOn(toss);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null, 2));
        Assert.Equal(CollectBehavior.ProductionState.Producing, behavior.CurrentProductionState);
        CollectRewards();
        Assert.Equal(new[] { 380, 15 }, new[] { Player.SoftCurrency, Player.Xp });
        Assert.Equal(1, (int)Saved("RingToss", "CollectBehavior")["NumberOfCycles"]);
    }

    [Fact]
    public void AfterItsCyclesAStandBreaksAndIsRepairedOverItsTimeOrForATicket()
    {
        Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        for (int i = 0; i < 4; i++)
            Cycle(stand);
        Assert.Equal(BehaviorBase.BuildingState.Ready, behavior.CurrentBuildingState);
        Cycle(stand);
        Assert.Equal(BehaviorBase.BuildingState.WaitingRepair, behavior.CurrentBuildingState);
        Assert.Contains("BrokenBalloon(Clone)", Controls());
        Assert.Equal(new[] { 475, 35 }, new[] { Player.SoftCurrency, Player.Xp });
        Assert.Equal("WaitingRepair", (string)Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        TapOn(stand);
        Assert.Equal(BehaviorBase.BuildingState.Repairing, behavior.CurrentBuildingState);
        Assert.DoesNotContain("BrokenBalloon(Clone)", Controls());
        Assert.Contains("UIButton RepairBanner(Clone)/AccelerateButton \"x1\"\n", Controls());
        Speed(31);
        Game.Frames(30);
        Speed(1);
        Game.Frames(1);
        Assert.Equal(BehaviorBase.BuildingState.Repairing, behavior.CurrentBuildingState);
        Assert.InRange(GameObject.Find("RepairBanner(Clone)/ProgressBar").GetComponent<UIProgressBar>().Value, 0.4f, 0.6f);
        int tickets = Player.HardCurrency;
        Tap("RepairBanner(Clone)/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe, 2));
        Assert.Equal(BehaviorBase.BuildingState.Ready, behavior.CurrentBuildingState);
        Game.Frames(2);
        Assert.DoesNotContain("RepairBanner(Clone)", Controls());
        SaveObject saved = Saved("HotDogStand", "HarvestBehavior");
        Assert.Equal("Ready", (string)saved["BuildingState"]);
        Assert.Equal(0, (int)saved["NumberOfCycles"]);
    }

    // The repair's notification is dropped when the repair ends, so the next production schedules its own.
    [Fact]
    public void AProductionAfterARepairSchedulesItsNotification()
    {
        string dir = Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        for (int i = 0; i < 5; i++)
            Cycle(stand);
        TapOn(stand);
        Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe));
        Speed(1);

        PickHotDogs(stand);
        Engine.Pause(true);
        string notifications = File.ReadAllText(Path.Combine(dir, "ngserv", "notifications"));
        Assert.Contains("Your vending stand sold out! Come back to collect your earnings!", notifications);
        Assert.DoesNotContain("Repair is done!", notifications);
    }
}
