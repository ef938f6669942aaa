using Xunit;

public class ModelTests
{
    // The game's own start up to the session: level "Main" from the start's level table, frames until
    // GameManager has made the LocalPlayer from PlayerData.
    static LocalPlayer StartSession()
    {
        Game.Start("Main");
        Assert.True(Game.Until(() => GameManager.Instance != null && GameManager.Instance.LocalPlayer != null, 1));

        LocalPlayer player = GameManager.Instance.LocalPlayer;
        player.Level = 1;
        player.Xp = 0;
        player.SoftCurrency = 0;
        player.HardCurrency = 0;
        player.NumberOfWorkers = 0;
        return player;
    }

    [Fact]
    public void BuyingPaysTheCostUnlessShortOfCoinsOrBelowTheLevel()
    {
        LocalPlayer player = StartSession();
        ItemData stand = GameManager.Instance.ItemDatabase["HotDogStand"];   // 100 coins, level 1
        ItemData tent = GameManager.Instance.ItemDatabase["SideShowTent"];   // 500 coins, level 3
        player.SoftCurrency = 150;

        Assert.True(player.BuyItem(stand));
        Assert.Equal(50, player.SoftCurrency);
        Assert.True(player.Inventory.Has(stand));

        Assert.False(player.BuyItem(stand));
        Assert.Equal(50, player.SoftCurrency);

        player.SoftCurrency = 1000;
        Assert.False(player.BuyItem(tent));
        Assert.Equal(1000, player.SoftCurrency);
        Assert.False(player.Inventory.Has(tent));
    }

    [Fact]
    public void XpOverALevelThresholdPaysTheLevelRewardAndRaisesLevelUp()
    {
        LocalPlayer player = StartSession();
        LocalPlayer.LevelUpEventArgs levelUp = null;
        player.LevelUp += (sender, e) => levelUp = e;

        Reward xp = new Reward(false);
        xp.Xp = 60;                                                          // level 2 needs 50
        player.ApplyReward(xp);

        Assert.Equal(2, player.Level);
        Assert.Equal(100, player.SoftCurrency);                              // level 2 reward: 100 coins, 1 ticket
        Assert.Equal(1, player.HardCurrency);
        Assert.NotNull(levelUp);
        Assert.Equal(1, levelUp.OldLevel);
        Assert.Equal(2, levelUp.NewLevel);
        Assert.Contains(levelUp.UnlockedItemsList, item => item.Name == "ClownTrailer");
    }

    [Fact]
    public void PlayerAndInventorySurviveSaveAndLoad()
    {
        LocalPlayer player = StartSession();
        ItemData stand = GameManager.Instance.ItemDatabase["HotDogStand"];
        ItemData trailer = GameManager.Instance.ItemDatabase["ClownTrailer"]; // 5 tickets, 2 workers, tag Clown
        player.Level = 3;
        player.SoftCurrency = 1000;
        player.HardCurrency = 10;
        Assert.True(player.BuyItem(stand));
        Assert.True(player.BuyItem(trailer));

        SaveDocument document = new SaveDocument();
        SaveObject saved = new SaveObject();
        player.Save(saved, document);
        document.Root["LocalPlayer"] = saved;
        Assert.True(document.Save("game.dat"));

        SaveDocument read = SaveDocument.Load("game.dat");
        LocalPlayer loaded = new LocalPlayer(GameManager.Instance._playerData);
        loaded.Load(read.Root["LocalPlayer"] as SaveObject, read);

        Assert.Equal(3, loaded.Level);
        Assert.Equal(900, loaded.SoftCurrency);
        Assert.Equal(5, loaded.HardCurrency);
        Assert.Equal(2, loaded.NumberOfWorkers);
        Assert.Equal(1, loaded.GetTagValue("Clown"));
        Assert.True(loaded.Inventory.Has(stand));
        Assert.True(loaded.Inventory.Has(trailer));
        Assert.False(loaded.Inventory.Has(GameManager.Instance.ItemDatabase["SideShowTent"]));
    }
}
