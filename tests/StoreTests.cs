using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// Ticket packs through the billing stand-in (G22), free tickets (G23) and analytics through the CFlurry stand-in (G26),
// in a resumed park, read from the shop's list, the popup, the player and the stand-ins' log.
public class StoreTests
{
    const string Pack = "com.zenmetor.circus.NOTEPAD";

    static int Tickets()
    {
        return GameManager.Instance.LocalPlayer.HardCurrency;
    }

    [Fact]
    public void TheTicketOfficeListsTheStorePacksAndAnUnpaidPurchaseFails()
    {
        Game.Park();
        Game.Tap("HUD/TicketsButton");
        foreach (ShopMenu.TicketPack pack in ShopMenu.Instance._ticketPacks)
            Assert.NotNull(GameObject.Find("ShopMenu/Shop/ScrollList/" + pack._iapId));
        ButtonIapHandler button = GameObject.Find("ShopMenu/Shop/ScrollList/" + Pack).GetComponent<ButtonIapHandler>();
        Assert.Equal("Pack 10 tickets", button.NameText.Text + " " + button.DescriptionText.Text);
        int tickets = Tickets();

        Game.Input("tap ShopMenu/Shop/ScrollList/" + Pack);
        Assert.Equal("Purchase failed", Game.Popup());
        Assert.Equal(tickets, Tickets());
    }

    [Fact]
    public void APaidPurchaseCreditsThePackTickets()
    {
        Game.Park();
        Game.Tap("HUD/TicketsButton");
        int tickets = Tickets();

        CInAppPurchase.Paid = true;
        try { Game.Input("tap ShopMenu/Shop/ScrollList/" + Pack); }
        finally { CInAppPurchase.Paid = false; }
        Assert.Equal("Thank you", Game.Popup());
        Assert.Equal(tickets + 10, Tickets());
    }

    [Fact]
    public void WithNoVideoReadyTheVideoButtonShowsItsPopup()
    {
        Game.Park();
        Game.Tap("HUD/TicketsButton");
        Game.Input("tap ShopMenu/Shop/FreeTicketsButton");
        int tickets = Tickets();

        string log = Game.Log(() => Game.Input("tap ShopMenu/FreeTickets/WatchVideoButton"));
        Assert.Contains("CFlurry: LogEvent OPEN_WATCH_VIDEO", log);
        Assert.Equal("No video", Game.Popup());
        Assert.Equal(tickets, Tickets());
    }

    [Fact]
    public void QueuedEventsAreSentTogetherOnceTwentyAreQueued()
    {
        Game.Park();
        // The queue lives as long as the process: what earlier runs left in it is sent first.
        GameAnalytics.DispatchFlurryEvents();
        Game.Tap("HUD/TicketsButton");

        // Two exchanges of a ticket for coins queue the tickets spent (summed) and the current tickets (replaced).
        string log = Game.Log(() =>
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
            log = Game.Log(() => Game.Frames(1));
        } while (!log.Contains("SPENT_HARD_CURRENCY") && counters < 20);
        Assert.Equal(20, Regex.Matches(log, @"CFlurry: LogEvent \S+ .*PlayerID=\d+ Count=\d+\n").Count);
        Assert.Matches(@"CFlurry: LogEvent SPENT_HARD_CURRENCY HardCurrency=2 PlayerID=\d+ Count=2\n", log);
        Assert.Matches(@"CFlurry: LogEvent CUR_HARDCURRENCY HardCurrency=" + Tickets() + @" PlayerID=\d+ Count=1\n", log);
        Assert.Matches(@"CFlurry: LogEvent COUNTER_0 PlayerID=\d+ Count=2\n", log);
        Assert.DoesNotContain("Count=", Game.Log(() => Game.Frames(1)));
    }
}
