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
    public void QueuedEventsAreSentAMinuteAfterTheLastIsQueued()
    {
        Game.Park();
        // The queue lives as long as the process: what earlier runs left in it is sent first.
        GameAnalytics.DispatchFlurryEvents();
        Game.Tap("HUD/TicketsButton");

        // Exchanges of a ticket for coins queue the tickets spent (summed) and the current tickets (replaced); two tries
        // with no ticket left queue the lack of funds (no values), their popups cancelled. A minute after the last,
        // each name is sent once with the player id and its count, and the queue is empty.
        string log = Game.Log(() =>
        {
            for (int i = 0; i < 5; i++)
                Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
            for (int i = 0; i < 2; i++)
            {
                Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
                Game.Tap("Popup(Clone)/ButtonTwo");
            }
            Game.Frames((int)(59 / Game.Step));
        });
        Assert.Contains("CFlurry: LogEvent HARD_TO_SOFT_CURRENCY", log);
        Assert.DoesNotContain("SPENT_HARD_CURRENCY", log);
        log = Game.Log(() => Game.Frames((int)(2 / Game.Step)));
        Assert.Matches(@"CFlurry: LogEvent SPENT_HARD_CURRENCY HardCurrency=5 PlayerID=\d+ Count=5\n", log);
        Assert.Matches(@"CFlurry: LogEvent CUR_HARDCURRENCY HardCurrency=0 PlayerID=\d+ Count=1\n", log);
        Assert.Matches(@"CFlurry: LogEvent INSUFFICIENT_FUNDS_BUY_OPTION PlayerID=\d+ Count=2\n", log);
        Assert.DoesNotContain("Count=", Game.Log(() => Game.Frames(1)));
    }
}
