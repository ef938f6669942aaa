using System;
using System.Linq;
using UnityEngine;
using Xunit;

// G13: quests from Assets/Data/Quests.json, shown by QuestManager, counted by the game's events, kept in quest.dat.
public class QuestTests
{
    static Quest Q(string name)
    {
        return QuestManager.Instance._questLists[0].Items.First(q => q.QuestName == name);
    }

    // The title of the quest popup of that kind on screen (Word, Reach, Send, Sending, Reward), or null.
    static string Shown(string kind)
    {
        GameObject title = GameObject.Find("QuestPopup" + kind + "(Clone)/Title");
        return title != null ? title.GetComponent<SpriteText>().Text : null;
    }

    static void Await(string kind, string title)
    {
        Assert.True(Game.Until(() => Shown(kind) == title, 15));
    }

    static string Notifications()
    {
        return string.Join(" ", GameObject.Find("QuestManager/QuestPanel/ScrollList").GetComponentsInChildren<ItemButton>().Select(b => b.name));
    }

    static bool InPark()
    {
        return Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized
            && GameObject.Find("HUD/ShopButton").GetComponent<UIButton>().controlIsEnabled;
    }

    // A new park left before the tutorial, started again: the quests tick from the saved quest.dat.
    static void Park()
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => PopupManager.Instance != null && PopupManager.Instance.isPopup));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(InPark));
    }

    static void Pay(int xp)
    {
        Reward reward = new Reward(false);
        reward.Xp = xp;
        GameManager.Instance.LocalPlayer.ApplyReward(reward);
    }

    static string PopupTitle()
    {
        return PopupManager.Instance.isPopup ? GameObject.Find("Popup(Clone)/Title").GetComponent<SpriteText>().Text : null;
    }

    static void TapOn(GameObject building)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(building.transform.position);
        Game.Input(FormattableString.Invariant($"tap {p.x} {p.y}"));
    }

    // Game time runs faster until the stand reaches the state.
    static void Speed(GameObject stand, HarvestBehavior.ProductionState state)
    {
        GameManager.Instance.TimeMultiplier = 61;
        Assert.True(Game.Until(() => stand.GetComponent<HarvestBehavior>().CurrentProductionState == state));
        GameManager.Instance.TimeMultiplier = 1;
    }

    static void PlaceFlowerBed()
    {
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/Decorations");
        Game.Input("tap ShopMenu/Shop/ScrollList/FlowerBed");
        Vector3 from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(33.5f, 0, 28.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonCancel");
    }

    [Fact]
    public void AQuestAppearsCountsABuildingPaysItsRewardAndIsKeptAcrossARestart()
    {
        Park();
        LocalPlayer player = GameManager.Instance.LocalPlayer;
        Await("Word", "Welcome");
        Assert.Equal("Welcome to your circus! Finish quests to earn coins and XP.", GameObject.Find("QuestPopupWord(Clone)/Message").GetComponent<SpriteText>().Text);
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Assert.Equal(Quest.QuestStates.Finished, Q("Welcome").QuestState);

        Await("Reach", "Flower Garden");
        Assert.Equal("50", GameObject.Find("QuestPopupReach(Clone)/Reward/Soft").GetComponent<SpriteText>().Text);
        Game.Input("tap QuestPopupReach(Clone)/ButtonOne");
        Assert.Null(Shown("Reach"));
        Assert.Contains("QuestButtonBuild(Clone)", Notifications());

        int coins = player.SoftCurrency;
        PlaceFlowerBed();
        Assert.Equal(1, Q("Flower Garden").CurrentEventCount);
        Await("Reward", "Flower Garden");
        Game.Input("tap QuestPopupReward(Clone)/ButtonOne");
        Assert.Equal(coins - 20 + 50, player.SoftCurrency);
        Assert.Equal(10, player.Xp);
        Assert.Equal(new[] { "Welcome", "Flower Garden" }, QuestManager.Instance.Tags);
        Assert.DoesNotContain("QuestButtonBuild(Clone)", Notifications());

        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(InPark));
        Assert.Equal(Quest.QuestStates.Finished, Q("Flower Garden").QuestState);
        Assert.Equal(1, Q("Flower Garden").CurrentEventCount);
        Assert.Equal(new[] { "Welcome", "Flower Garden" }, QuestManager.Instance.Tags);
        Assert.False(Game.Until(() => Shown("Word") != null || Shown("Reward") != null, 15));
    }

    [Fact]
    public void QuestsUnlockByLevelAndTagAndAFinishedQuestWaitsForTheOneAlreadyDelayed()
    {
        Park();
        Await("Word", "Welcome");
        Assert.Equal(Quest.QuestStates.Inactive, Q("Flower Garden").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Clown Delivery").QuestState);
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Await("Reach", "Flower Garden");
        Game.Input("tap QuestPopupReach(Clone)/ButtonOne");

        Pay(60);
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        Assert.Equal(Quest.QuestStates.DelayDisplay, Q("Clown Delivery").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Rising Star").QuestState);
        PlaceFlowerBed();
        Assert.Equal(Quest.QuestStates.WaitingDisplay, Q("Flower Garden").QuestState);
        Await("Send", "Clown Delivery");
        Game.Input("tap QuestPopupSend(Clone)/ButtonCancel");
        Await("Reward", "Flower Garden");
        Assert.Equal(Quest.QuestStates.Background, Q("Clown Delivery").QuestState);
        Assert.Equal(Quest.QuestStates.Inactive, Q("Rising Star").QuestState);
    }

    [Fact]
    public void PurchasesBuildingsAndCollectedProductionsCountTheQuestsOfTheirNameOnly()
    {
        Park();
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/VendingStands");
        Game.Input("tap ShopMenu/Shop/ScrollList/HotDogStand");
        Vector3 from = Camera.main.WorldToScreenPoint(SceneManager.Instance.CurrentPlaceableObject.transform.position);
        Vector3 to = Camera.main.WorldToScreenPoint(new Vector3(24.5f, 0, 30.5f));
        Game.Input(FormattableString.Invariant($"drag {from.x} {from.y} {to.x} {to.y}"));
        Game.Input("tap NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        GameObject stand = GameObject.Find("MainGrid/HotDogStand(Clone)");
        Speed(stand, HarvestBehavior.ProductionState.WaitingRecipe);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { "Flower Garden", "Hot Dogs", "Ticket Office" }.Select(q => Q(q).CurrentEventCount));
        Game.Input("tap HUD/ShopButton");
        Game.Input("tap ShopMenu/Shop/Tabs/TicketOffice");
        Game.Input("tap ShopMenu/Shop/ScrollList/TicketsToCoins");
        Game.Input("key escape");
        Assert.Equal(1, Q("Ticket Office").CurrentEventCount);

        for (int i = 1; i <= 2; i++)
        {
            TapOn(stand);
            Game.Input("tap RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
            Speed(stand, HarvestBehavior.ProductionState.WaitingCollect);
            TapOn(stand);
            Assert.True(Game.Until(() => Q("Hot Dogs").CurrentEventCount == i, 2));
        }
        Assert.Equal(Quest.QuestStates.Inactive, Q("Hot Dogs").QuestState);
        Assert.Equal(0, Q("Flower Garden").CurrentEventCount);
    }

    // A park at level 2 with Clown Delivery's send popup on screen.
    static LocalPlayer SendPopup()
    {
        Park();
        Pay(60);
        Game.Input("tap LevelUp(Clone)/ContinueButton");
        Await("Word", "Welcome");
        Game.Input("tap QuestPopupWord(Clone)/ButtonOne");
        Await("Send", "Clown Delivery");
        Assert.Equal("0:2:0", GameObject.Find("QuestPopupSend(Clone)/SendTime").GetComponent<SpriteText>().Text);
        return GameManager.Instance.LocalPlayer;
    }

    [Fact]
    public void ASendQuestWantsAnIdleWorkerRunsItsTimerAcrossARestartAndCanBeFinishedForATicket()
    {
        LocalPlayer player = SendPopup();
        player.NumberOfActiveWorkers = player.NumberOfWorkers;
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Assert.Equal("You need one idle worker!", GameObject.Find("Popup(Clone)/Message").GetComponent<SpriteText>().Text);
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.False(Q("Clown Delivery").SendQuestbegin);
        player.NumberOfActiveWorkers = 0;
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        Assert.Equal("Clown Delivery", Shown("Send"));
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Assert.Null(Shown("Send"));
        Assert.True(Q("Clown Delivery").SendQuestbegin);

        // kept across a restart; the sending popup counts down; the time runs out and it pays
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(InPark));
        player = GameManager.Instance.LocalPlayer;
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        Assert.Equal("Clown Delivery", Shown("Sending"));
        Assert.StartsWith("0:1:", GameObject.Find("QuestPopupSending(Clone)/SendTime").GetComponent<SpriteText>().Text);
        GameManager.Instance.TimeMultiplier = 100;
        Game.Frames(30);
        Assert.StartsWith("0:0:", GameObject.Find("QuestPopupSending(Clone)/SendTime").GetComponent<SpriteText>().Text);
        Await("Reward", "Clown Delivery");
        GameManager.Instance.TimeMultiplier = 1;
        int coins = player.SoftCurrency, tickets = player.HardCurrency;
        Game.Input("tap QuestPopupReward(Clone)/ButtonOne");
        Assert.Equal(new[] { coins + 80, tickets }, new[] { player.SoftCurrency, player.HardCurrency });
        Assert.Equal(Quest.QuestStates.Finished, Q("Clown Delivery").QuestState);

        // finished early: not without a ticket, then for one
        player = SendPopup();
        Game.Input("tap QuestPopupSend(Clone)/ButtonOne");
        Game.Input("tap QuestManager/QuestPanel/ScrollList/QuestButtonSend(Clone)");
        Cost all = new Cost(false);
        all.HardCurrency = player.HardCurrency;
        player.ApplyCost(all);
        Game.Input("tap QuestPopupSending(Clone)/ButtonTwo");
        Assert.Equal("Not enough tickets", PopupTitle());
        Assert.Equal("Clown Delivery", Shown("Sending"));
        Game.Input("tap Popup(Clone)/ButtonCancel");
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
