using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Rewards, level-up, daily bonus and notifications (G11, G12, G27), read from the player, the popups and the
// ngserv stand-in's files.
public class RewardTests
{
    static LocalPlayer Player
    {
        get { return GameManager.Instance.LocalPlayer; }
    }

    static bool InPark()
    {
        return Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized;
    }

    // A new park, quit at the allow-notifications popup and started again: the park without the tutorial.
    static string Park()
    {
        string dir = Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Restart();
        Assert.True(Game.Until(() => GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled, 5));
        return dir;
    }

    static void Restart()
    {
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(InPark));
    }

    // How many of the controls on screen are at that path.
    static int Shown(string path)
    {
        return UIManager.DescribeControls().Split('\n').Count(line => line.Split(' ').ElementAtOrDefault(1) == path);
    }

    static void Tap(GameObject go)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(go.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    // A hot dog stand bought, placed, and built at once for a ticket: its XP reward pops up.
    static HarvestBehavior Stand()
    {
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/VendingStands");
        Game.Input("tap ShopMenu/Shop/ScrollList/HotDogStand");
        Vector3 from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(37.5f, 0, 30.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        GameObject stand = SceneManager.Instance.PlaceableObjects.First(o => o.name == "HotDogStand(Clone)");
        Tap(stand);
        Game.Input("tap BuildingBanner(Clone)/AccelerateButton");
        Assert.True(Game.Until(() => Shown("RewardXp(Clone)") == 1, 5));
        return stand.GetComponent<HarvestBehavior>();
    }

    // Hot dogs (10 coins, one minute) ordered at the stand.
    static void Produce(HarvestBehavior stand)
    {
        Tap(stand.gameObject);
        Game.Input("tap RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        Assert.Equal(HarvestBehavior.ProductionState.Producing, stand.CurrentProductionState);
    }

    // The hot dogs made in fast time and collected: 25 coins and 5 XP pop up.
    static void Collect(HarvestBehavior stand)
    {
        GameManager.Instance.TimeMultiplier = 120;
        Assert.True(Game.Until(() => stand.CurrentProductionState == HarvestBehavior.ProductionState.WaitingCollect, 5));
        GameManager.Instance.TimeMultiplier = 1;
        Tap(stand.gameObject);
        Assert.True(Game.Until(() => Shown("RewardCoin(Clone)") == 1 && Shown("RewardXp(Clone)") == 1, 3));
    }

    [Fact]
    public void CollectedRewardsFlyToTheHudOnATapOrAfterTenSecondsAndArePaidOnce()
    {
        Park();
        int tickets = Player.HardCurrency;
        HarvestBehavior stand = Stand();
        // now and then a bonus ticket pops up with a reward
        int bonus = Shown("RewardHc(Clone)");

        Game.Input("tap RewardXp(Clone)");
        Assert.Equal(10, Player.Xp);
        Assert.Equal(0, Shown("RewardXp(Clone)"));
        Assert.False(UIManager.Tap("RewardXp(Clone)"));

        Produce(stand);
        Collect(stand);
        bonus += Shown("RewardHc(Clone)");
        int coins = Player.SoftCurrency;
        Assert.True(Game.Until(() => Shown("RewardCoin(Clone)") + Shown("RewardXp(Clone)") + Shown("RewardHc(Clone)") == 0, 11));
        Assert.Equal(coins + 25, Player.SoftCurrency);
        Assert.Equal(15, Player.Xp);
        Assert.Equal(tickets - 1 + bonus, Player.HardCurrency);
        Assert.Equal(Player.SoftCurrency.ToString(), GameObject.Find("HUD/Coins").GetComponent<SpriteText>().Text);
    }

    [Fact]
    public void PendingRewardsArePaidOnceWhenTheGamePausesOrQuits()
    {
        Park();
        HarvestBehavior stand = Stand();
        Engine.Pause(true);
        Assert.Equal(10, Player.Xp);
        Engine.Pause(false);
        Game.Frames(1);
        Assert.Equal(0, Shown("RewardXp(Clone)"));
        Game.Frames((int)(11 / Game.Step));
        Assert.Equal(10, Player.Xp);

        Produce(stand);
        Collect(stand);
        int coins = Player.SoftCurrency;
        Restart();
        Assert.Equal(coins + 25, Player.SoftCurrency);
        Assert.Equal(15, Player.Xp);
    }

    [Fact]
    public void CrossingALevelsXpPaysItsRewardAndShowsTheUnlockedItemsUpToTheLastLevel()
    {
        Park();
        Reward xp = new Reward(false);
        xp.Xp = 45;
        Player.ApplyReward(xp);
        int tickets = Player.HardCurrency;
        Stand();
        int coins = Player.SoftCurrency;
        Game.Input("tap RewardXp(Clone)");
        Assert.Equal(2, Player.Level);
        Assert.Equal(coins + 100, Player.SoftCurrency);
        Assert.Equal(tickets - 1 + 1, Player.HardCurrency);
        Assert.Equal(new[] { "2", "1", "3", "Clown Trailer", "Park Expansion", "Fountain" },
            new[] { "LevelReached", "HardCurrency", "ItemsUnlocked", "UnlockedLeft", "UnlockedCenter", "UnlockedRight" }
                .Select(child => GameObject.Find("LevelUp(Clone)/" + child).GetComponent<SpriteText>().Text));
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        Assert.False(PopupManager.Instance.isPopup);
        Assert.Equal(0, Shown("LevelUp(Clone)/ContinueButton"));

        // level 6 at 800 XP, then the last level, 7, at 1200; XP stops there
        xp.Xp = 745;
        Player.ApplyReward(xp);
        Assert.Equal(6, Player.Level);
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        coins = Player.SoftCurrency;
        xp.Xp = 500;
        Player.ApplyReward(xp);
        Assert.Equal(new[] { 7, 1200, coins + 1000 }, new[] { Player.Level, Player.Xp, Player.SoftCurrency });
        Game.Frames(1);
        Assert.Equal("7", GameObject.Find("LevelUp(Clone)/LevelReached").GetComponent<SpriteText>().Text);
    }

    [Fact]
    public void AStartADayAfterTheLastDailyBonusPaysTheNextOneAndTwoDaysStartTheComboAgain()
    {
        Park();
        int coins = Player.SoftCurrency;
        foreach (int[] days in new[] { new[] { 25, 50 }, new[] { 25, 100 }, new[] { 47, 150 }, new[] { 49, 50 } })
        {
            Player._lastDailyBonusTime -= TimeSpan.FromHours(days[0]);
            Restart();
            coins += days[1];
            Assert.Equal(coins, Player.SoftCurrency);
        }
        Player._lastDailyBonusTime -= TimeSpan.FromHours(23);
        Restart();
        Assert.Equal(coins, Player.SoftCurrency);
    }

    [Fact]
    public void NotificationsAreScheduledInTheStandInAtPauseAndCancelledOnResumeOrWhenDone()
    {
        string notifications = Path.Combine(Park(), "ngserv", "notifications");
        HarvestBehavior stand = Stand();
        Produce(stand);

        Engine.Pause(true);
        string[] lines = File.ReadAllLines(notifications).Skip(1).Select(line => line.Split('\t')[1]).ToArray();
        Assert.Equal(new[] { "Your vending stand sold out! Come back to collect your earnings!", "Return to your circus to receive your daily bonus" }, lines);
        Engine.Pause(false);
        Assert.False(File.Exists(notifications));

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
        string dir = Park();
        File.WriteAllText(Path.Combine(dir, "ngserv", "push"), "SC:100#HC:2#ShowText:Here are 100 coins\n");
        int coins = Player.SoftCurrency, tickets = Player.HardCurrency;
        Restart();
        Assert.True(Game.Until(() => PopupManager.Instance.isPopup, 2));
        Assert.Equal("Here are 100 coins", GameObject.Find("Popup(Clone)/Message").GetComponent<SpriteText>().Text);
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.False(PopupManager.Instance.isPopup);
        Assert.Equal(new[] { coins + 100, tickets + 2 }, new[] { Player.SoftCurrency, Player.HardCurrency });

        Restart();
        Assert.False(Game.Until(() => PopupManager.Instance.isPopup, 2));
        Assert.Equal(coins + 100, Player.SoftCurrency);
    }
}
