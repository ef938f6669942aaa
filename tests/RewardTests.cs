/*
 * Checks rewards, levels, the daily bonus, scheduled notifications and push payloads from outside
 * the game. Stand, Produce and Collect form a chain: build a hot dog stand, order one recipe, then
 * gather its output, each step waiting for the reward icons it makes. Shown counts controls by
 * path in Game.Controls' listing, so an icon counts from the frame it spawns until it is paid and
 * removed. Player reads GameManager on every access because Game.Resume replaces the local player.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Rewards, level-up, daily bonus and notifications (G11, G12, G27; G32: their texts come from the language
// database), read from the player, the popups and the ngserv stand-in's files.
public class RewardTests
{
    static LocalPlayer Player
    {
        get { return GameManager.Instance.LocalPlayer; }
    }

    // How many of the controls on screen are at that path.
    static int Shown(string path)
    {
        // Splits each listing line on spaces and compares the second field with the path; a line
        // with fewer fields gives null and never matches.
        return Game.Controls().Split('\n').Count(line => line.Split(' ').ElementAtOrDefault(1) == path);
    }

    // A hot dog stand bought, placed, and built at once for a ticket: its XP reward pops up.
    static HarvestBehavior Stand()
    {
        // The accelerate button spends one ticket to finish the building at once, and the helper
        // then waits up to 5 seconds for exactly one XP icon.
        Game.Buy("VendingStands", "HotDogStand", 37.5f, 30.5f);
        GameObject stand = Game.Placed("HotDogStand");
        Game.TapOn(stand);
        Game.Input("tap BuildingBanner(Clone)/AccelerateButton");
        Assert.True(Game.Until(() => Shown("RewardXp(Clone)") == 1, 5));
        return stand.GetComponent<HarvestBehavior>();
    }

    // Hot dogs (10 coins, one minute) ordered at the stand.
    static void Produce(HarvestBehavior stand)
    {
        Game.TapOn(stand.gameObject);
        Game.Input("tap RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        Assert.Equal(HarvestBehavior.ProductionState.Producing, stand.CurrentProductionState);
    }

    // The hot dogs made in fast time and collected: 25 coins and 5 XP pop up.
    static void Collect(HarvestBehavior stand)
    {
        // One game minute at speed 120 passes in about half a second, well inside the 5-second
        // wait.
        Game.Speed(120);
        Assert.True(Game.Until(() => stand.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect, 5));
        Game.Speed(1);
        Game.TapOn(stand.gameObject);
        Assert.True(Game.Until(() => Shown("RewardCoin(Clone)") == 1 && Shown("RewardXp(Clone)") == 1, 3));
    }

    [Fact]
    public void CollectedRewardsFlyToTheHudOnATapOrAfterTenSecondsAndArePaidOnce()
    {
        Game.Park();
        // Tickets are read before building because the one-ticket acceleration and any bonus
        // tickets both change them.
        int tickets = Player.HardCurrency;
        HarvestBehavior stand = Stand();
        // now and then a bonus ticket pops up with a reward
        int bonus = Shown("RewardHc(Clone)");

        // Tapping the XP icon pays its 10 XP and removes it, so a second tap finds nothing to hit.
        Game.Input("tap RewardXp(Clone)");
        Assert.Equal(10, Player.Xp);
        Assert.Equal(0, Shown("RewardXp(Clone)"));
        Assert.False(UIManager.Tap("RewardXp(Clone)"));

        Produce(stand);
        Collect(stand);
        bonus += Shown("RewardHc(Clone)");
        int coins = Player.SoftCurrency;
        // Left alone, the icons pay themselves within 11 seconds, each counted once: 25 coins, 10
        // + 5 = 15 XP, and tickets down one for building plus one per bonus icon seen.
        Assert.True(Game.Until(() => Shown("RewardCoin(Clone)") + Shown("RewardXp(Clone)") + Shown("RewardHc(Clone)") == 0, 11));
        Assert.Equal(coins + 25, Player.SoftCurrency);
        Assert.Equal(15, Player.Xp);
        Assert.Equal(tickets - 1 + bonus, Player.HardCurrency);
        Assert.Equal(Player.SoftCurrency.ToString(), Game.Text("HUD/Coins"));
    }

    [Fact]
    public void PendingRewardsArePaidOnceWhenTheGamePausesOrQuits()
    {
        Game.Park();
        HarvestBehavior stand = Stand();
        // Pausing pays the pending XP icon at once. After resuming, the icon is gone, and more
        // than ten seconds of frames leave XP at 10, so it is not paid twice.
        Engine.Pause(true);
        Assert.Equal(10, Player.Xp);
        Engine.Pause(false);
        Game.Frames(1);
        Assert.Equal(0, Shown("RewardXp(Clone)"));
        // 11 / Game.Step turns 11 seconds of game time into a frame count.
        Game.Frames((int)(11 / Game.Step));
        Assert.Equal(10, Player.Xp);

        Produce(stand);
        Collect(stand);
        int coins = Player.SoftCurrency;
        // A restart with coin and XP icons still up pays them for the new session, giving 25 more
        // coins and 15 XP.
        Game.Resume();
        Assert.Equal(coins + 25, Player.SoftCurrency);
        Assert.Equal(15, Player.Xp);
    }

    [Fact]
    public void CrossingALevelsXpPaysItsRewardAndShowsTheUnlockedItemsUpToTheLastLevel()
    {
        Game.Park();
        // Pay(0, 45) adds 45 XP, so the stand's 10 XP brings the total to 55 and crosses into
        // level 2. That level pays 100 coins and one ticket, which offsets the ticket spent on
        // building.
        Game.Pay(0, 45);
        int tickets = Player.HardCurrency;
        Stand();
        int coins = Player.SoftCurrency;
        Game.Input("tap RewardXp(Clone)");
        Assert.Equal(2, Player.Level);
        Assert.Equal(coins + 100, Player.SoftCurrency);
        Assert.Equal(tickets - 1 + 1, Player.HardCurrency);
        // The level-up popup shows the level reached, the tickets paid, the number of unlocked
        // items and the names of those three items.
        Assert.Equal(new[] { "2", "1", "3", "Clown Trailer", "Park Expansion", "Fountain" },
            new[] { "LevelReached", "HardCurrency", "ItemsUnlocked", "UnlockedLeft", "UnlockedCenter", "UnlockedRight" }
                .Select(child => Game.Text("LevelUp(Clone)/" + child)));
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        Assert.False(PopupManager.Instance.isPopup);
        Assert.Equal(0, Shown("LevelUp(Clone)/ContinueButton"));

        // level 6 at 800 XP, then the last level, 7, at 1200; XP stops there
        Game.Pay(0, 745);
        Assert.Equal(6, Player.Level);
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        coins = Player.SoftCurrency;
        Game.Pay(0, 500);
        Assert.Equal(new[] { 7, 1200, coins + 1000 }, new[] { Player.Level, Player.Xp, Player.SoftCurrency });
        // The level 7 popup's label is read a frame later, once it has been drawn.
        Game.Frames(1);
        Assert.Equal("7", Game.Text("LevelUp(Clone)/LevelReached"));
    }

    [Fact]
    public void AStartADayAfterTheLastDailyBonusPaysTheNextOneAndTwoDaysStartTheComboAgain()
    {
        Game.Park();
        int coins = Player.SoftCurrency;
        // Each pair is hours moved back, then coins paid. 25 h pays 50, another 25 h pays 100, 47
        // h pays 150, and 49 h, over two days, starts the combo again at 50.
        foreach (int[] days in new[] { new[] { 25, 50 }, new[] { 25, 100 }, new[] { 47, 150 }, new[] { 49, 50 } })
        {
            // Moving the last bonus time back stands in for time passing, and Resume then runs the
            // bonus check.
            Player._lastDailyBonusTime -= TimeSpan.FromHours(days[0]);
            Game.Resume();
            coins += days[1];
            Assert.Equal(coins, Player.SoftCurrency);
        }
        // 23 hours is under a day, so nothing is paid.
        Player._lastDailyBonusTime -= TimeSpan.FromHours(23);
        Game.Resume();
        Assert.Equal(coins, Player.SoftCurrency);
    }

    [Fact]
    public void NotificationsAreScheduledInTheStandInAtPauseAndCancelledOnResumeOrWhenDone()
    {
        // Game.Park returns the game's folder. The notifications file holds a header line, then
        // one line per notification with its due time in Unix seconds and its text, separated by a
        // tab.
        string notifications = Path.Combine(Game.Park(), "ngserv", "notifications");
        HarvestBehavior stand = Stand();
        Produce(stand);

        Engine.Pause(true);
        string[] lines = File.ReadAllLines(notifications).Skip(1).Select(line => line.Split('\t')[1]).ToArray();
        Assert.Equal(new[] { "Your vending stand sold out! Come back to collect your earnings!", "Return to your circus to receive your daily bonus" }, lines);
        // Resuming cancels every scheduled notification, which removes the file.
        Engine.Pause(false);
        Assert.False(File.Exists(notifications));

        // Once the output is collected, only the daily-bonus notice is left, due one day from now
        // within a minute.
        Collect(stand);
        Engine.Pause(true);
        lines = File.ReadAllLines(notifications).Skip(1).ToArray();
        Assert.Equal(new[] { "Return to your circus to receive your daily bonus" }, lines.Select(line => line.Split('\t')[1]));
        long due = DateTimeOffset.UtcNow.AddDays(1).ToUnixTimeSeconds();
        Assert.InRange(long.Parse(lines[0].Split('\t')[0]), due - 60, due);
    }

    [Fact]
    public void APushPayloadThatStartsTheGameOffersItsRewardInAPopupThatPaysIt()
    {
        string dir = Game.Park();
        // The push payload is #-separated key:value pairs giving 100 coins, 2 tickets and a text.
        // The text keeps its own colon, so only the first colon of a pair splits it.
        File.WriteAllText(Path.Combine(dir, "ngserv", "push"), "SC:100#HC:2#ShowText:Here are 100 coins: enjoy\n");
        int coins = Player.SoftCurrency, tickets = Player.HardCurrency;
        Game.Resume();
        Assert.True(Game.Until(() => PopupManager.Instance.isPopup, 2));
        Assert.Equal("Here are 100 coins: enjoy", Game.Text("Popup(Clone)/Message"));
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.False(PopupManager.Instance.isPopup);
        Assert.Equal(new[] { coins + 100, tickets + 2 }, new[] { Player.SoftCurrency, Player.HardCurrency });

        // The payload is used once: a second restart shows no popup and pays nothing more.
        Game.Resume();
        Assert.False(Game.Until(() => PopupManager.Instance.isPopup, 2));
        Assert.Equal(coins + 100, Player.SoftCurrency);
    }
}
