using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Ticket packs through the billing stand-in (G22), free tickets (G23) and analytics through the CFlurry stand-in (G26),
// in a resumed park, read from the shop's list, the popup, the player and the stand-ins' log.
public class StoreTests
{
    const string Pack = "com.zenmetor.circus.NOTEPAD";

    // A new park, quit at the allow-notifications popup and started again: the park without the tutorial.
    static void Park()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => SceneManager.Instance != null && SceneManager.Instance.IsInitialized &&
            GameObject.Find("HUD/TicketsButton").GetComponent<UIButton>().controlIsEnabled));
    }

    // The title of the popup on screen, or null when there is none.
    static string Popup()
    {
        return PopupManager.Instance.isPopup ? GameObject.Find("Popup(Clone)/Title").GetComponent<SpriteText>().Text : null;
    }

    // Debug.Log output of the given work.
    static string Log(Action work)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { work(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    static int Tickets()
    {
        return GameManager.Instance.LocalPlayer.HardCurrency;
    }

    [Fact]
    public void TheTicketOfficeListsTheStorePacksAndAnUnpaidPurchaseFails()
    {
        Park();
        Game.Input("tap HUD/TicketsButton");
        foreach (ShopMenu.TicketPack pack in ShopMenu.Instance._ticketPacks)
            Assert.NotNull(GameObject.Find("ShopMenu/Shop/ScrollList/" + pack._iapId));
        ButtonIapHandler button = GameObject.Find("ShopMenu/Shop/ScrollList/" + Pack).GetComponent<ButtonIapHandler>();
        Assert.Equal("Pack 10 tickets", button.NameText.Text + " " + button.DescriptionText.Text);
        int tickets = Tickets();

        Game.Input("tap ShopMenu/Shop/ScrollList/" + Pack);
        Assert.Equal("Purchase failed", Popup());
        Assert.Equal(tickets, Tickets());
    }

    [Fact]
    public void APaidPurchaseCreditsThePackTickets()
    {
        Park();
        Game.Input("tap HUD/TicketsButton");
        int tickets = Tickets();

        CInAppPurchase.Paid = true;
        try { Game.Input("tap ShopMenu/Shop/ScrollList/" + Pack); }
        finally { CInAppPurchase.Paid = false; }
        Assert.Equal("Thank you", Popup());
        Assert.Equal(tickets + 10, Tickets());
    }

    [Fact]
    public void WithNoVideoReadyTheVideoButtonShowsItsPopup()
    {
        Park();
        Game.Input("tap HUD/TicketsButton");
        Game.Input("tap ShopMenu/Shop/FreeTicketsButton");
        int tickets = Tickets();

        string log = Log(() => Game.Input("tap ShopMenu/FreeTickets/WatchVideoButton"));
        Assert.Contains("CFlurry: LogEvent OPEN_WATCH_VIDEO", log);
        Assert.Equal("No video", Popup());
        Assert.Equal(tickets, Tickets());
    }

    [Fact]
    public void QueuedEventsAreSentTogetherOnceTwentyAreQueued()
    {
        Park();
        // The queue lives as long as the process: what earlier runs left in it is sent first.
        GameAnalytics.DispatchFlurryEvents();
        Game.Input("tap HUD/TicketsButton");

        // Two exchanges of a ticket for coins queue the tickets spent (summed) and the current tickets (replaced).
        string log = Log(() =>
        {
            Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
            Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        });
        Assert.Contains("CFlurry: LogEvent HARD_TO_SOFT_CURRENCY", log);
        Assert.DoesNotContain("SPENT_HARD_CURRENCY", log);

        // Other counters, each queued twice, up to twenty names: that frame sends each name once with the player id
        // and its count, and empties the queue.
        int counters = 0;
        do
        {
            GameAnalytics.QueueLogEvent("COUNTER_" + counters);
            GameAnalytics.QueueLogEvent("COUNTER_" + counters);
            counters++;
            log = Log(() => Game.Frames(1));
        } while (!log.Contains("SPENT_HARD_CURRENCY") && counters < 20);
        Assert.Equal(20, Regex.Matches(log, @"CFlurry: LogEvent \S+ .*PlayerID=\d+ Count=\d+\n").Count);
        Assert.Matches(@"CFlurry: LogEvent SPENT_HARD_CURRENCY HardCurrency=2 PlayerID=\d+ Count=2\n", log);
        Assert.Matches(@"CFlurry: LogEvent CUR_HARDCURRENCY HardCurrency=" + Tickets() + @" PlayerID=\d+ Count=1\n", log);
        Assert.Matches(@"CFlurry: LogEvent COUNTER_0 PlayerID=\d+ Count=2\n", log);
        Assert.DoesNotContain("Count=", Log(() => Game.Frames(1)));
    }
}
