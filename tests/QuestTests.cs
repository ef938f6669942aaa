/*
 * Drives the quest system end to end through the running game. Each test starts a fresh park with
 * Game.Park and waits for quest popups by reading the title of their cloned prefab. It taps their
 * buttons through Game.Input and checks each quest's state and event count in the first quest list
 * of QuestManager. The helpers keep no state of their own and only read live scene objects, so a
 * popup must be on screen before its buttons are tapped. After Game.Resume, quests and the player
 * are looked up again because the restart replaces them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// G13: quests from Assets/Data/Quests.json, shown by QuestManager, counted by the game's events, kept in quest.dat.
public class QuestTests
{
    static Quest Q(string name)
    {
        // Looks only in the first quest list and matches the exact name; First throws when no
        // quest has that name, so a misspelt name fails the test instead of giving null.
        return QuestManager.Instance._questLists[0].Items.First(q => q.QuestName == name);
    }

    // The title of the quest popup of that kind on screen (Word, Reach, Send, Sending, Reward), or null.
    static string Shown(string kind)
    {
        // GameObject.Find only returns active objects, so a hidden or destroyed popup gives null,
        // which the tests read as "not shown".
        GameObject title = GameObject.Find("QuestPopup" + kind + "(Clone)/Title");
        return title != null ? title.GetComponent<SpriteText>().Text : null;
    }

    /// <summary>
    /// Fails unless the popup of that kind shows this exact title within 15 seconds; the same kind
    /// of popup with another title does not count.
    /// </summary>
    static void Await(string kind, string title)
    {
        Assert.True(Game.Until(() => Shown(kind) == title, 15));
    }

    static string Notifications()
    {
        // Joins the object names of the ItemButtons under the quest panel's list, so a Contains
        // check on a name like QuestButtonBuild(Clone) tells whether that kind of quest button is
        // listed.
        return string.Join(" ", GameObject.Find("QuestManager/QuestPanel/ScrollList").GetComponentsInChildren<ItemButton>().Select(b => b.name));
    }

    // Game time runs faster until the stand reaches the state.
    static void Speed(GameObject stand, HarvestBehavior.ProductionState state)
    {
        // Speed 61 lets a production finish within Until's default wait; the speed goes back to 1
        // afterwards so later steps run in normal time.
        Game.Speed(61);
        Assert.True(Game.Until(() => stand.GetComponent<HarvestBehavior>().CurrentProductionState == state));
        Game.Speed(1);
    }

    [Fact]
    public void AQuestAppearsCountsABuildingPaysItsRewardAndIsKeptAcrossARestart()
    {
        Game.Park();
        LocalPlayer player = GameManager.Instance.LocalPlayer;
        // Welcome is a word popup with one button, and tapping it finishes the quest at once.
        Await("Word", "Welcome");
        Assert.Equal("Welcome to your circus! Finish quests to earn coins and XP.", Game.Text("QuestPopupWord(Clone)/Message"));
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Assert.Equal(Quest.QuestStates.Finished, Q("Welcome").QuestState);

        // Flower Garden is shown only after Welcome is closed, and its reach popup shows the
        // 50-coin reward before the quest is taken.
        Await("Reach", "Flower Garden");
        Assert.Equal("50", Game.Text("QuestPopupReach(Clone)/Reward/Soft"));
        Game.Input("tap QuestPopupReach(Clone)/ButtonOne");
        Assert.Null(Shown("Reach"));
        // Taking the quest leaves a build button in the quest panel, which stays until the reward
        // is paid.
        Assert.Contains("QuestButtonBuild(Clone)", Notifications());

        // Coins are read before buying because the flower bed costs 20 and the reward adds 50;
        // from 100 coins, for example, the player ends with 100 - 20 + 50 = 130.
        int coins = player.SoftCurrency;
        Game.Buy("Decorations", "FlowerBed", 33.5f, 28.5f);
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
        Assert.Equal(1, Q("Flower Garden").CurrentEventCount);
        Await("Reward", "Flower Garden");
        Game.Input("tap QuestPopupReward(Clone)/ButtonOne");
        Assert.Equal(coins - 20 + 50, player.SoftCurrency);
        // The player has 10 XP here because this reward is the only XP earned since the park
        // started.
        Assert.Equal(10, player.Xp);
        Assert.Equal(new[] { "Welcome", "Flower Garden" }, QuestManager.Instance.Tags);
        Assert.DoesNotContain("QuestButtonBuild(Clone)", Notifications());

        // Resume restarts from the save, so the state, the count and the tags must come back from
        // quest.dat. Within 15 seconds no Welcome or reward popup may show again.
        Game.Resume();
        Assert.Equal(Quest.QuestStates.Finished, Q("Flower Garden").QuestState);
        Assert.Equal(1, Q("Flower Garden").CurrentEventCount);
        Assert.Equal(new[] { "Welcome", "Flower Garden" }, QuestManager.Instance.Tags);
        Assert.False(Game.Until(() => Shown("Word") != null || Shown("Reward") != null, 15));
    }

    [Fact]
    public void QuestsUnlockByLevelAndTagAndAFinishedQuestWaitsForTheOneAlreadyDelayed()
    {
        Game.Park();
        Await("Word", "Welcome");
        Assert.Equal(Quest.QuestStates.Inactive, Q("Flower Garden").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Clown Delivery").QuestState);
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Await("Reach", "Flower Garden");
        Game.Input("tap QuestPopupReach(Clone)/ButtonOne");

        // LevelUp(0, 60) lifts the player to level 2, which moves Clown Delivery into DelayDisplay
        // while Rising Star stays Inactive.
        Game.LevelUp(0, 60);
        Assert.Equal(Quest.QuestStates.DelayDisplay, Q("Clown Delivery").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Rising Star").QuestState);
        Game.Buy("Decorations", "FlowerBed", 33.5f, 28.5f);
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
        // Flower Garden finishes while Clown Delivery is already delayed, so it goes to
        // WaitingDisplay and its reward popup comes only after the send popup.
        Assert.Equal(Quest.QuestStates.WaitingDisplay, Q("Flower Garden").QuestState);
        Await("Send", "Clown Delivery");
        // Cancelling the send popup leaves Clown Delivery running in Background, not finished.
        Game.Input("tap QuestPopupSend(Clone)/ButtonCancel");
        Await("Reward", "Flower Garden");
        Assert.Equal(Quest.QuestStates.Background, Q("Clown Delivery").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Rising Star").QuestState);
    }

    [Fact]
    public void PurchasesBuildingsAndCollectedProductionsCountTheQuestsOfTheirNameOnly()
    {
        Game.Park();
        // The stand purchase counts no quest of another name. Flower Garden, Hot Dogs and Ticket
        // Office all read zero once the stand waits for a recipe.
        Game.Buy("VendingStands", "HotDogStand", 24.5f, 30.5f);
        GameObject stand = GameObject.Find("MainGrid/HotDogStand(Clone)");
        Speed(stand, HarvestBehavior.ProductionState.WaitingRecipe);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { "Flower Garden", "Hot Dogs", "Ticket Office" }.Select(q => Q(q).CurrentEventCount));
        // Exchanging tickets for coins in the shop's ticket office tab raises the Ticket Office
        // count by one.
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/TicketOffice");
        Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        Game.Input("key escape");
        Assert.Equal(1, Q("Ticket Office").CurrentEventCount);

        // Each round orders a recipe, runs fast until the output can be collected, and collects
        // it. The Hot Dogs count must reach the round number i within 2 seconds.
        for (int i = 1; i <= 2; i++)
        {
            Game.TapOn(stand);
            Game.Input("tap RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
            Speed(stand, HarvestBehavior.ProductionState.WaitingCollect);
            Game.TapOn(stand);
            Assert.True(Game.Until(() => Q("Hot Dogs").CurrentEventCount == i, 2));
        }
        // Hot Dogs counted twice while still Inactive, so counting does not depend on the quest
        // being shown.
        Assert.Equal(Quest.QuestStates.Inactive, Q("Hot Dogs").QuestState);
        Assert.Equal(0, Q("Flower Garden").CurrentEventCount);
    }

    [Fact]
    public void AQuestPopupWithoutAnXpLabelOrACancelButtonShowsItsCoins()
    {
        Game.Park();
        // The popup at index 5, held here as reward, loses its XP label and cancel button before
        // any quest is shown. Its popup code must then run with both fields null.
        QuestPopupControl reward = QuestManager.Instance._popups[5].PopupWindow.GetComponent<QuestPopupControl>();
        reward._rewardLabelXp = null;
        reward._buttonCancel = null;
        Await("Word", "Welcome");
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Await("Reach", "Flower Garden");
        Game.Input("tap QuestPopupReach(Clone)/ButtonOne");
        // Game.Log collects the log while the purchase is made and the reward popup opens; no
        // exception text may appear, and the coin label must still read 50.
        string log = Game.Log(() =>
        {
            Game.Buy("Decorations", "FlowerBed", 33.5f, 28.5f);
            Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
            Await("Reward", "Flower Garden");
        });
        Assert.DoesNotContain("Exception", log);
        Assert.Equal("50", Game.Text("QuestPopupReward(Clone)/Reward/Soft"));
    }

    // A park at level 2 with Clown Delivery's send popup on screen.
    static LocalPlayer SendPopup()
    {
        // Levelling up before Welcome is closed makes Clown Delivery's send popup the next one
        // shown; SendTime shows the full time before anything is sent.
        Game.Park();
        Game.LevelUp(0, 60);
        Await("Word", "Welcome");
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Await("Send", "Clown Delivery");
        Assert.Equal("0:2:0", Game.Text("QuestPopupSend(Clone)/SendTime"));
        return GameManager.Instance.LocalPlayer;
    }

    [Fact]
    public void ASendQuestWantsAnIdleWorkerRunsItsTimerAcrossARestartAndCanBeFinishedForATicket()
    {
        LocalPlayer player = SendPopup();
        // Making every worker active leaves none idle, so ButtonOne shows the idle-worker popup
        // and the quest does not begin.
        player.NumberOfActiveWorkers = player.NumberOfWorkers;
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Assert.Equal("You need one idle worker!", Game.Text("Popup(Clone)/Message"));
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.False(Q("Clown Delivery").SendQuestbegin);
        // With workers freed, the send button in the quest panel opens the send popup again.
        player.NumberOfActiveWorkers = 0;
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        Assert.Equal("Clown Delivery", Shown("Send"));
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Assert.Null(Shown("Send"));
        Assert.True(Q("Clown Delivery").SendQuestbegin);

        // kept across a restart; the sending popup counts down; the time runs out and it pays
        Game.Resume();
        // Resume creates a new local player, so the reference is read again.
        player = GameManager.Instance.LocalPlayer;
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        Assert.Equal("Clown Delivery", Shown("Sending"));
        // After the restart the timer is already below its starting value. At speed 100, 30 frames
        // bring it under a minute, and it then runs out and pays 80 coins and no tickets.
        Assert.StartsWith("0:1:", Game.Text("QuestPopupSending(Clone)/SendTime"));
        Game.Speed(100);
        Game.Frames(30);
        Assert.StartsWith("0:0:", Game.Text("QuestPopupSending(Clone)/SendTime"));
        Await("Reward", "Clown Delivery");
        Game.Speed(1);
        int coins = player.SoftCurrency, tickets = player.HardCurrency;
        Game.Input("tap QuestPopupReward(Clone)/ButtonOne");
        Assert.Equal(new[] { coins + 80, tickets }, new[] { player.SoftCurrency, player.HardCurrency });
        Assert.Equal(Quest.QuestStates.Finished, Q("Clown Delivery").QuestState);

        // finished early: not without a ticket, then for one
        player = SendPopup();
        // This time the send goes through at once, and the panel's send button opens the sending
        // popup with its countdown.
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        // A Cost holding all the player's tickets brings HardCurrency to 0, so ButtonTwo, which
        // finishes the send early, is refused.
        Cost all = new Cost(false);
        all.HardCurrency = player.HardCurrency;
        player.ApplyCost(all);
        Game.Input("tap QuestPopupSending(Clone)/ButtonTwo");
        Assert.Equal("Not enough tickets", Game.Popup());
        Assert.Equal("Clown Delivery", Shown("Sending"));
        Game.Input("tap Popup(Clone)/ButtonCancel");
        // One ticket is exactly the price. After finishing, HardCurrency is back to 0 and the
        // reward still pays 80 coins.
        player.ApplyReward(new Reward(false) { HardCurrency = 1 });
        coins = player.SoftCurrency;
        Game.Input("tap QuestPopupSending(Clone)/ButtonTwo");
        Assert.Equal("Clown Delivery", Shown("Reward"));
        Assert.Equal(0, player.HardCurrency);
        Game.Input("tap QuestPopupReward(Clone)/ButtonOne");
        Assert.Equal(coins + 80, player.SoftCurrency);
        Assert.Equal(Quest.QuestStates.Finished, Q("Clown Delivery").QuestState);
    }
}
