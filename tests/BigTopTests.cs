/*
 * Runs shows in two kinds of tent through their banners. The side show tent queues its acts in
 * slots, charges them all when the show starts, plays them one after another and pays one reward.
 * The Big Top charges each slot as soon as its act is picked, runs the slots side by side, and
 * pays them all together from an end-show popup. Paid measures rewards against a baseline taken
 * before the collecting tap, after waiting for the reward popups to reach the HUD.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Big Top shows (G8 G9): the side show tent bought through the shop and the park's Big Top, tapped at their screen
// positions, their banners' slots, acts and buttons tapped; read from the behaviours, the player and scene.dat.
public class BigTopTests
{
    const string Banner = "BigTopBanner(Clone)";
    /// <summary>
    /// The second list item of the same name has a #2 suffix in its path; the first has none.
    /// </summary>
    const string FirstAct = Banner + "/AttractionsPanel/AttractionList/ParticipantListItem(Clone)/Button";
    const string SecondAct = Banner + "/AttractionsPanel/AttractionList/ParticipantListItem(Clone)#2/Button";

    static LocalPlayer Player { get { return GameManager.Instance.LocalPlayer; } }

    // Bought from a shop tab and placed where the camera, panned off the initial placeables, puts it.
    static GameObject Buy(string tab, string item)
    {
        // Pans the camera before shopping, so the confirmed placement lands wherever the panned
        // view puts it, away from the starting placeables.
        Game.Input("drag 480 100 480 400");
        Game.Shop(tab, item);
        Game.Tap("NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        return Game.Placed(item);
    }

    // Coins and XP once the reward popups have flown to the HUD by themselves.
    static int[] Paid(int coins, int xp)
    {
        // The condition is never true, so this just runs out the full limit of 12 and lets the
        // reward popups reach the HUD on their own.
        Game.Until(() => false, 12);
        // Returns the coins and XP gained since the baseline passed in, e.g. Paid(coins, xp) equal
        // to {80, 20} means 80 coins and 20 XP came in.
        return new[] { Player.SoftCurrency - coins, Player.Xp - xp };
    }

    [Fact]
    public void ASequentialShowPaysItsActsUpFrontPlaysThemInTurnAndPaysItsRewardOnce()
    {
        Game.Park();
        Game.LevelUp(0, 150);
        GameObject tent = Buy("Attractions", "SideShowTent");
        SequentialHarvestBehavior show = tent.GetComponent<SequentialHarvestBehavior>();
        Game.Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingRecipes));
        Game.Speed(1);
        Game.Tap("RewardXp(Clone)");

        // A locked slot leads to the upgrades in the shop.
        Game.TapOn(tent);
        // A slot the tent hasn't unlocked shows a Locked button in place of its idle info.
        Assert.Contains("UIButton " + Banner + "/Slots/Slot2/LockedInfo \"Locked\"\n", Game.Controls());
        Game.Tap(Banner + "/Slots/Slot2/LockedInfo");
        Assert.DoesNotContain(Banner, Game.Controls());
        Assert.Equal("Tents", Game.Text("ShopMenu/Shop/Title"));
        Game.Tap("ShopMenu/Shop/CloseButton");

        // Close while waiting cancels the selection.
        Game.TapOn(tent);
        Game.Tap(Banner + "/Slots/Slot0/IdleInfo");
        Game.Tap(FirstAct);
        // A single act costs 20, shown before the show starts.
        Assert.Equal("20", Game.Text(Banner + "/InfoShowBase/InfoShow/Cost"));
        Game.Tap(Banner + "/CloseButton");
        // Closing the banner before performing throws away the picked act, so the slot is empty
        // again.
        Assert.Null(show.GetRecipeOnSlot(0));

        Game.TapOn(tent);
        Game.Tap(Banner + "/Slots/Slot0/IdleInfo");
        Game.Tap(FirstAct);
        Game.Tap(Banner + "/Slots/Slot1/IdleInfo");
        Game.Tap(FirstAct);
        // With the act in both slots the show totals are summed: cost 2 × 20 = 40, 80 coins, 20 XP
        // and 02:00.
        Assert.Equal(new[] { "40", "80", "20", "02:00" }, new[] { "Cost", "RewardCoins", "RewardXp", "Duration" }
            .Select(t => Game.Text(Banner + "/InfoShowBase/InfoShow/" + t)));
        int coins = Player.SoftCurrency;
        Game.Tap(Banner + "/PerformShowButton");
        // The tent charges the whole show when it starts, not as each act is picked.
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Equal(SequentialHarvestBehavior.ProductionState.Producing, show.CurrentProductionState);
        // The speed-up price is one ticket for each act not yet played: 2 before the first act
        // ends.
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 2\"\n", Game.Controls());
        Assert.Contains("UIButton PerformerBalloon(Clone)/Button", Game.Controls());

        // The acts play in turn; the speed-up costs the tickets of the acts still to play.
        Game.Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionSlot == 1));
        Game.Speed(1);
        // Once the first act is done the price falls to 1.
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 1\"\n", Game.Controls());
        int tickets = Player.HardCurrency;
        Game.Tap(Banner + "/AccelerateButton");
        Assert.Equal(tickets - 1, Player.HardCurrency);
        Assert.True(Game.Until(() => show.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingCollect, 2));

        coins = Player.SoftCurrency;
        int xp = Player.Xp;
        Game.TapOn(tent);
        // Tapping the finished tent pays the show's reward once, 80 coins and 20 XP, and sends it
        // back to waiting for acts.
        Assert.Equal(new[] { 80, 20 }, Paid(coins, xp));
        Assert.Equal(SequentialHarvestBehavior.ProductionState.WaitingRecipes, show.CurrentProductionState);
        Assert.Equal(1, (int)Game.Saved("SideShowTent", "SequentialHarvestBehavior")["NumberOfCycles"]);

        // Played through without a speed-up, the show ends with its last act.
        Game.TapOn(tent);
        Game.Tap(Banner + "/Slots/Slot0/IdleInfo");
        Game.Tap(FirstAct);
        Game.Tap(Banner + "/PerformShowButton");
        Game.Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionState == SequentialHarvestBehavior.ProductionState.WaitingCollect));
        // Without a speed-up, the show ends with its last act at 100% and the one produced slot
        // saved.
        Assert.Equal(1f, show.CurrentRecipePercentage);
        Assert.Equal(1, (int)Game.Saved("SideShowTent", "SequentialHarvestBehavior")["NumProducedSlots"]);
    }

    [Fact]
    public void TheBigTopsSlotsPayAndPlayEachOnItsOwnAndTheEndShowPopupCollectsThemAll()
    {
        Game.Park();
        GameObject top = Game.Placed("Bigtop");
        SimultaneousHarvestBehavior show = top.GetComponent<SimultaneousHarvestBehavior>();
        Game.TapOn(top);
        Game.Tap(Banner + "/Slots/Slot0/IdleInfo");
        Game.Tap(FirstAct);
        // The Big Top charges 20 as soon as an act goes into a slot.
        Assert.Equal(480, Player.SoftCurrency);
        Assert.Equal(new[] { SimultaneousHarvestBehavior.ProductionState.Producing, SimultaneousHarvestBehavior.ProductionState.WaitingRecipes },
            show.CurrentProductionState);
        // The whole-show speed-up shows only once both slots are playing, and then costs 2.
        Assert.DoesNotContain("UIButton " + Banner + "/AccelerateButton ", Game.Controls());
        Game.Tap(Banner + "/Slots/Slot1/IdleInfo");
        Game.Tap(FirstAct);
        Assert.Equal(460, Player.SoftCurrency);
        Assert.All(show.CurrentProductionState, s => Assert.Equal(SimultaneousHarvestBehavior.ProductionState.Producing, s));
        Assert.Contains("UIButton " + Banner + "/AccelerateButton \"Speed up | 2\"\n", Game.Controls());

        // Slot 0's own speed-up ends its show alone, in the end-show popup.
        Assert.Contains("UIButton " + Banner + "/Slots/Slot0/AccelerateButton \"1\"\n", Game.Controls());
        Game.Tap(Banner + "/Slots/Slot0/AccelerateButton");
        // The slot's own speed-up costs 1 ticket and finishes only that slot; slot 1 keeps
        // producing.
        Assert.Equal(4, Player.HardCurrency);
        Assert.True(Game.Until(() => show.CurrentProductionState[0] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect, 2));
        Assert.Equal(SimultaneousHarvestBehavior.ProductionState.Producing, show.CurrentProductionState[1]);
        // The end-show popup names the finished act.
        Assert.Equal("Tightrope", Game.Text("EndShow(Clone)/Text"));

        Game.Speed(61);
        Assert.True(Game.Until(() => show.CurrentProductionState[1] == SimultaneousHarvestBehavior.ProductionState.WaitingCollect));
        Game.Speed(1);
        int coins = Player.SoftCurrency, xp = Player.Xp;
        // The popup's collect button pays every finished slot at once and sends all the slots back
        // to waiting.
        Game.Tap("EndShow(Clone)/CollectButton");
        Assert.Equal(new[] { 100, 20 }, Paid(coins, xp));
        Assert.All(show.CurrentProductionState, s => Assert.Equal(SimultaneousHarvestBehavior.ProductionState.WaitingRecipes, s));
    }

    [Fact]
    public void AnActNeedsAFreePerformerOfItsKind()
    {
        Game.Park();
        // The level-up makes the clown trailer available, and buying it gives the player one
        // clown.
        Game.LevelUp(0, 50);
        Buy("Trailers", "ClownTrailer");
        Assert.Equal(1, Player.GetTagValue("Clown"));
        GameObject top = Game.Placed("Bigtop");
        SimultaneousHarvestBehavior show = top.GetComponent<SimultaneousHarvestBehavior>();

        Game.TapOn(top);
        Game.Tap(Banner + "/Slots/Slot0/IdleInfo");
        // The list shows the act's cost, rewards, duration and how many of its performers are
        // free.
        Assert.Contains("Clown Car | 40 | 120c, 30xp | 5m |  | 1 Available", Game.Controls());
        int coins = Player.SoftCurrency;
        Game.Tap(SecondAct);
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Equal("ClownCar", show.GetRecipeOnSlot(0).Name);

        // The only clown performs in slot 0: slot 1 can't have the act.
        Game.Tap(Banner + "/Slots/Slot1/IdleInfo");
        // With the only clown taken by slot 0, no act in slot 1's list shows a free performer.
        Assert.DoesNotContain("Available", Game.Controls());
        Game.Tap(SecondAct);
        // Tapping the act charges nothing and leaves slot 1 empty and waiting.
        Assert.Equal(coins - 40, Player.SoftCurrency);
        Assert.Null(show.GetRecipeOnSlot(1));
        Assert.Equal(SimultaneousHarvestBehavior.ProductionState.WaitingRecipes, show.CurrentProductionState[1]);
    }
}
