/*
 * Drives a hot dog stand and a ring toss through building, speed-up, production, rot, cleaning,
 * breakdown and repair by tapping through the running game. The static helpers build on each
 * other: Buy places an item, ReadyStand waits out its build and takes the XP reward, and Cycle
 * runs one full recipe round on top of that. Each test starts from Game.Park and checks the
 * outcome three ways: the behaviour's state, the player's coins, tickets and XP, and the record
 * that Game.Saved reads back. Game.Speed raises the clock only around the waits for a state change
 * and is always set back to 1 before the next tap.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Building behaviours (G5 G6 G7 G10): buildings bought through the shop, tapped at their screen position, their banners'
// buttons tapped; read from the behaviours, the player's currencies, scene.dat and the scheduled notifications.
public class BehaviourTests
{
    /// <summary>
    /// Read through GameManager on every access, so it always returns whichever local player is
    /// current at that moment.
    /// </summary>
    static LocalPlayer Player { get { return GameManager.Instance.LocalPlayer; } }

    // Bought from a shop tab, dragged onto the free ground at (x, 0, z) and placed.
    static GameObject Buy(string tab, string item, float x, float z)
    {
        // Game.Buy does the shopping and placing, and Game.Placed then looks the new object up by
        // its item name.
        Game.Buy(tab, item, x, z);
        return Game.Placed(item);
    }

    /// <summary>
    /// Used to set up a shortage: it takes exactly the given coins and tickets from the player.
    /// </summary>
    static void Spend(int coins, int tickets)
    {
        Cost cost = new Cost(false);
        cost.SoftCurrency = coins;
        cost.HardCurrency = tickets;
        // The test fails here unless the player could pay the whole cost, so callers must ask for
        // no more than the player holds.
        Assert.True(Player.ApplyCost(cost));
    }

    // Taps the stand and picks hot dogs, the first recipe of its banner (sorted by time to produce).
    static void PickHotDogs(GameObject stand)
    {
        Game.TapOn(stand);
        // Checking the name before tapping makes the test fail at this point if the recipe order
        // changes, rather than later with the wrong recipe running.
        Assert.Equal("Hot Dogs", Game.Text("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Name"));
        Game.Tap("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
    }

    // A hot dog stand built over its time, its ready reward collected, waiting for a recipe.
    static GameObject ReadyStand()
    {
        GameObject stand = Buy("VendingStands", "HotDogStand", 34.5f, 27.5f);
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        // Speed is raised only while waiting for the build to finish and is put back to 1 before
        // the reward is collected, so later steps run at normal pace.
        Game.Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe));
        Game.Speed(1);
        // Collects the build's XP reward, which is 10 XP by the first test.
        Game.CollectRewards();
        return stand;
    }

    // One cycle of hot dogs: picked, produced over its time, collected, its coins collected.
    static void Cycle(GameObject stand)
    {
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        PickHotDogs(stand);
        Game.Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect));
        Game.Speed(1);
        Game.TapOn(stand);
        // The coin reward spawns after the tap, so the wait for it must come before CollectRewards
        // or there would be nothing to collect.
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null));
        Game.CollectRewards();
    }

    [Fact]
    public void ABuildingBuildsOverItsTimeShowsItsBannerSpeedsUpForATicketAndOffersItsReward()
    {
        Game.Park();
        GameObject stand = Buy("VendingStands", "HotDogStand", 34.5f, 27.5f);
        BehaviorBase behavior = stand.GetComponent<BehaviorBase>();
        // Expected values are coins, tickets and XP right after the purchase; the building is
        // still under construction, so no XP has been paid yet.
        Assert.Equal(new[] { 400, 5, 0 }, new[] { Player.SoftCurrency, Player.HardCurrency, Player.Xp });
        Assert.Equal(BehaviorBase.BuildingState.Building, behavior.CurrentBuildingState);

        Game.TapOn(stand);
        Assert.Contains("UIButton BuildingBanner(Clone)/AccelerateButton \"x1\"\n", Game.Controls());
        // Running at speed 31 for 15 frames and then one frame at normal speed should leave the
        // build about halfway done, which the next three checks test in the behaviour, the
        // progress bar (0.4 to 0.6) and the time label.
        Game.Speed(31);
        Game.Frames(15);
        Game.Speed(1);
        Game.Frames(1);
        Assert.Equal(BehaviorBase.BuildingState.Building, behavior.CurrentBuildingState);
        Assert.InRange(GameObject.Find("BuildingBanner(Clone)/ProgressBar").GetComponent<UIProgressBar>().Value, 0.4f, 0.6f);
        Assert.Matches("^00:1[0-5]$", Game.Text("BuildingBanner(Clone)/TimeRemaining"));
        // The save record has to show the in-progress state too, not just the live behaviour.
        Assert.Equal("Building", (string)Game.Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        // One speed-up costs one ticket, so tickets go from 5 to 4.
        Game.Tap("BuildingBanner(Clone)/AccelerateButton");
        Assert.Equal(4, Player.HardCurrency);
        // Once the build has been sped up, the accelerate button no longer accepts a tap, so a
        // second ticket cannot be spent.
        Assert.False(UIManager.Tap("BuildingBanner(Clone)/AccelerateButton"));
        Assert.True(Game.Until(() => behavior.CurrentBuildingState == BehaviorBase.BuildingState.Ready, 2));
        // Two more frames let the banner close before the controls are listed.
        Game.Frames(2);
        Assert.DoesNotContain("BuildingBanner(Clone)", Game.Controls());
        Assert.Contains("UIButton RewardXp(Clone) \"XP\"", Game.Controls());
        Assert.Equal(0, Player.Xp);
        // The XP is paid only when its reward button is tapped: 0 before and 10 after.
        Game.Tap("RewardXp(Clone)");
        Assert.Equal(10, Player.Xp);
        Assert.Equal("Ready", (string)Game.Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        // Short of tickets the speed-up is refused with the need-tickets popup.
        GameObject toss = Buy("Attractions", "RingToss", 28.5f, 32.5f);
        // Takes every ticket the player has, so the ring toss's one-ticket speed-up can't be paid
        // for.
        Spend(0, Player.HardCurrency);
        Game.TapOn(toss);
        Game.Tap("BuildingBanner(Clone)/AccelerateButton");
        Assert.Equal("Not enough tickets", Game.Popup());
        // A refused speed-up changes nothing: the toss keeps building and is not marked as
        // accelerated.
        Assert.Equal(BehaviorBase.BuildingState.Building, toss.GetComponent<BehaviorBase>().CurrentBuildingState);
        Assert.False(toss.GetComponent<BehaviorBase>().AcceleratedBuild);
    }

    [Fact]
    public void AStandProducesThePickedRecipeSpeedsUpForATicketAndPaysItsRewardWhenCollected()
    {
        Game.Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        Assert.Equal(new[] { 400, 10 }, new[] { Player.SoftCurrency, Player.Xp });

        // Popcorn needs level 2: its button is locked.
        Game.TapOn(stand);
        // The banner lists each recipe as name, cost, rewards and duration; Popcorn's button is
        // disabled, so only hot dogs can be picked at this level.
        Assert.Contains("UIScrollList RecipesBanner(Clone)/ScrollList \"Hot Dogs | 10 | 25c, 5xp | 01:00 | Locked | Popcorn | 30 | 80c, 15xp | 05:00 | Locked\" scroll 0.000\n"
            + "UIButton RecipesBanner(Clone)/CloseButton \"Close\"\n"
            + "UIButton RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button \"\"\n"
            + "UIButton RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)#2/Button \"\" (disabled)\n", Game.Controls());
        Game.Tap("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        // Picking hot dogs charges its cost of 10 at once, taking 400 down to 390.
        Assert.Equal(390, Player.SoftCurrency);
        Assert.Equal(HarvestBehavior.ProductionState.Producing, behavior.CurrentProductionState);
        Assert.Equal("HotDogs", behavior.ProductionRecipe.Name);
        Assert.DoesNotContain("RecipesBanner(Clone)", Game.Controls());

        Game.TapOn(stand);
        Assert.Contains("UIButton ProductionBanner(Clone)/AccelerateButton \"x1\"\n", Game.Controls());
        int tickets = Player.HardCurrency;
        Game.Tap("ProductionBanner(Clone)/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        // The one-ticket speed-up finishes production within a limit of 2 instead of the recipe's
        // 01:00.
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect, 2));
        Game.Frames(2);
        Assert.DoesNotContain("ProductionBanner(Clone)", Game.Controls());
        Assert.Contains("WaitingCollectBalloon(Clone)", Game.Controls());
        SaveObject saved = Game.Saved("HotDogStand", "HarvestBehavior");
        Assert.Equal(new[] { "WaitingCollect", "HotDogs" }, new[] { (string)saved["ProductionState"], (string)saved["ProductionRecipe"] });

        Game.TapOn(stand);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null, 2));
        // Tapping the stand collects at once and puts it back to waiting for a recipe, but the
        // coins and XP arrive only with CollectRewards.
        Assert.Equal(HarvestBehavior.ProductionState.WaitingRecipe, behavior.CurrentProductionState);
        Assert.Equal(new[] { 390, 10 }, new[] { Player.SoftCurrency, Player.Xp });
        Game.CollectRewards();
        // The payout is the recipe's reward: 390 + 25 = 415 coins and 10 + 5 = 15 XP.
        Assert.Equal(new[] { 415, 15 }, new[] { Player.SoftCurrency, Player.Xp });
        saved = Game.Saved("HotDogStand", "HarvestBehavior");
        // The saved record clears the recipe to an empty string and counts one finished cycle.
        Assert.Equal(new[] { "WaitingRecipe", "" }, new[] { (string)saved["ProductionState"], (string)saved["ProductionRecipe"] });
        Assert.Equal(1, (int)saved["NumberOfCycles"]);
    }

    [Fact]
    public void AStandLeftPastItsRotTimeNeedsCleaningAndPaysNothing()
    {
        Game.Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        PickHotDogs(stand);
        Game.Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect));
        // At speed 1801, 15 frames are not yet enough to pass the rot time, so the stand is
        // checked to still be waiting for collection before the wait for cleanup begins.
        Game.Speed(1801);
        Game.Frames(15);
        Assert.Equal(HarvestBehavior.ProductionState.WaitingCollect, behavior.CurrentProductionState);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCleanup, 2));
        Game.Speed(1);
        Game.Frames(2);
        Assert.Contains("WaitingCleanupBalloon(Clone)", Game.Controls());
        Assert.Equal("WaitingCleanup", (string)Game.Saved("HotDogStand", "HarvestBehavior")["ProductionState"]);

        Game.TapOn(stand);
        // A rotted stand goes from waiting for cleanup to cleaning as soon as it is tapped.
        Assert.Equal(HarvestBehavior.ProductionState.Cleaning, behavior.CurrentProductionState);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe, 2));
        Game.Frames(30);
        Assert.Null(GameObject.Find("RewardCoin(Clone)"));
        // Only the recipe's 10 coins were spent and the 25-coin reward was never paid, so the
        // player is left at 390 coins and 10 XP.
        Assert.Equal(new[] { 390, 10 }, new[] { Player.SoftCurrency, Player.Xp });
        // A rotted round still counts as a cycle toward the stand's breakdown.
        Assert.Equal(1, (int)Game.Saved("HotDogStand", "HarvestBehavior")["NumberOfCycles"]);
    }

    [Fact]
    public void ShortOfCoinsTheRecipeIsRefusedWithTheNeedMoneyPopup()
    {
        Game.Park();
        GameObject stand = ReadyStand();
        // Leaves 400 − 395 = 5 coins, less than the 10 that hot dogs cost.
        Spend(395, 0);
        PickHotDogs(stand);
        Assert.Equal("Not enough coins", Game.Popup());
        // The refused recipe takes no coins and leaves the stand waiting for a recipe.
        Assert.Equal(5, Player.SoftCurrency);
        Assert.Equal(HarvestBehavior.ProductionState.WaitingRecipe, stand.GetComponent<HarvestBehavior>().CurrentProductionState);
    }

    [Fact]
    public void AnAttractionProducesByItselfShowsItsBalloonAndPaysWhenCollected()
    {
        Game.Park();
        GameObject toss = Buy("Attractions", "RingToss", 28.5f, 32.5f);
        CollectBehavior behavior = toss.GetComponent<CollectBehavior>();
        Game.Speed(61);
        // An attraction needs no recipe: once built it goes straight into producing.
        Assert.True(Game.Until(() => behavior.CurrentProductionState == CollectBehavior.ProductionState.Producing));
        Game.Speed(1);
        Game.CollectRewards();
        // Values after the ring toss purchase and its 10 XP build reward.
        Assert.Equal(new[] { 350, 10 }, new[] { Player.SoftCurrency, Player.Xp });

        Game.TapOn(toss);
        Assert.Contains("SpriteText CollectProductionBalloon(Clone)/Back/Text \"Producing\"", Game.Controls());
        Game.Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == CollectBehavior.ProductionState.WaitingCollect));
        Game.Speed(1);
        Game.Frames(2);
        Assert.DoesNotContain("CollectProductionBalloon(Clone)", Game.Controls());
        Assert.Contains("WaitingCollectBalloon(Clone)", Game.Controls());
        Assert.Equal("WaitingCollect", (string)Game.Saved("RingToss", "CollectBehavior")["ProductionState"]);

        Game.TapOn(toss);
        Assert.True(Game.Until(() => GameObject.Find("RewardCoin(Clone)") != null, 2));
        // Unlike a stand, collecting sends the attraction straight back into producing.
        Assert.Equal(CollectBehavior.ProductionState.Producing, behavior.CurrentProductionState);
        Game.CollectRewards();
        // Each cycle pays 30 coins and 5 XP: 350 + 30 = 380 and 10 + 5 = 15.
        Assert.Equal(new[] { 380, 15 }, new[] { Player.SoftCurrency, Player.Xp });
        Assert.Equal(1, (int)Game.Saved("RingToss", "CollectBehavior")["NumberOfCycles"]);
    }

    [Fact]
    public void AfterItsCyclesAStandBreaksAndIsRepairedOverItsTimeOrForATicket()
    {
        Game.Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        // Four full cycles still leave the stand working; the fifth breaks it.
        for (int i = 0; i < 4; i++)
            Cycle(stand);
        Assert.Equal(BehaviorBase.BuildingState.Ready, behavior.CurrentBuildingState);
        Cycle(stand);
        Assert.Equal(BehaviorBase.BuildingState.WaitingRepair, behavior.CurrentBuildingState);
        Assert.Contains("BrokenBalloon(Clone)", Game.Controls());
        // Each of the five cycles costs 10 and pays 25 coins and 5 XP, so 400 + 5 × 15 = 475 coins
        // and 10 + 5 × 5 = 35 XP.
        Assert.Equal(new[] { 475, 35 }, new[] { Player.SoftCurrency, Player.Xp });
        Assert.Equal("WaitingRepair", (string)Game.Saved("HotDogStand", "HarvestBehavior")["BuildingState"]);

        Game.TapOn(stand);
        // Tapping a broken stand starts the repair straight away and takes away its broken
        // balloon.
        Assert.Equal(BehaviorBase.BuildingState.Repairing, behavior.CurrentBuildingState);
        Assert.DoesNotContain("BrokenBalloon(Clone)", Game.Controls());
        Assert.Contains("UIButton RepairBanner(Clone)/AccelerateButton \"x1\"\n", Game.Controls());
        // The same halfway check as for the build, over 30 frames at speed 31 instead of 15.
        Game.Speed(31);
        Game.Frames(30);
        Game.Speed(1);
        Game.Frames(1);
        Assert.Equal(BehaviorBase.BuildingState.Repairing, behavior.CurrentBuildingState);
        Assert.InRange(GameObject.Find("RepairBanner(Clone)/ProgressBar").GetComponent<UIProgressBar>().Value, 0.4f, 0.6f);
        int tickets = Player.HardCurrency;
        Game.Tap("RepairBanner(Clone)/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        // The repair sped up for one ticket ends with the building ready and the stand waiting for
        // a recipe, both within the limit.
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe, 2));
        Assert.Equal(BehaviorBase.BuildingState.Ready, behavior.CurrentBuildingState);
        Game.Frames(2);
        Assert.DoesNotContain("RepairBanner(Clone)", Game.Controls());
        SaveObject saved = Game.Saved("HotDogStand", "HarvestBehavior");
        Assert.Equal("Ready", (string)saved["BuildingState"]);
        // A finished repair resets the cycle count to 0, so the next breakdown takes another five
        // cycles.
        Assert.Equal(0, (int)saved["NumberOfCycles"]);
    }

    // The repair's notification is dropped when the repair ends, so the next production schedules its own.
    [Fact]
    public void AProductionAfterARepairSchedulesItsNotification()
    {
        string dir = Game.Park();
        GameObject stand = ReadyStand();
        HarvestBehavior behavior = stand.GetComponent<HarvestBehavior>();
        // Five cycles break the stand, and the tap after them starts its repair.
        for (int i = 0; i < 5; i++)
            Cycle(stand);
        Game.TapOn(stand);
        // This time the repair is left to finish over its own time, not sped up.
        Game.Speed(61);
        Assert.True(Game.Until(() => behavior.CurrentProductionState == HarvestBehavior.ProductionState.WaitingRecipe));
        Game.Speed(1);

        PickHotDogs(stand);
        // The notifications file is read only after the engine is paused, at which point the test
        // expects it to hold the scheduled notifications.
        Engine.Pause(true);
        string notifications = File.ReadAllText(Path.Combine(dir, "ngserv", "notifications"));
        Assert.Contains("Your vending stand sold out! Come back to collect your earnings!", notifications);
        // The finished repair's notification must be gone while the new production's notification
        // is there.
        Assert.DoesNotContain("Repair is done!", notifications);
    }
}
