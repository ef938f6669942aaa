/*
 * Boots the game from its bootstrap level and checks the first run, saving and resuming, the
 * settings kept in PlayerPrefs, and how the escape key behaves. Placeables turns the park's
 * objects into one sorted string, so two parks can be compared whatever order the scene lists them
 * in. The tests restart the engine through Game.Restart and compare the player and park before and
 * after.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game from its first level (G1, G2, G28, G31), read from the game's objects, PlayerPrefs and save files.
public class BootTests
{
    static string Placeables()
    {
        // Each entry is the object name followed by its position; sorting makes the string depend
        // only on which objects stand where.
        return string.Join(" ", SceneManager.Instance.PlaceableObjects.Select(o => o.name + o.transform.position).OrderBy(s => s));
    }

    [Fact]
    public void NewGameReachesTheParkWithItsPlaceablesThePopupAndTheTutorial()
    {
        Game.Start("Bootstrap");
        Assert.True(ProgressControl.Instance._loadScreen.gameObject.active);
        Assert.Equal("Loading...", ProgressControl.Instance.StatusText);
        Assert.True(Game.Until(() => Game.Popup() == "Notifications"));
        // The load screen goes away within a limit of 1 after the notifications question appears.
        Assert.True(Game.Until(() => !ProgressControl.Instance._loadScreen.gameObject.active, 1));

        Assert.Equal("Base", Application.loadedLevelName);
        BootstrapData.MaterialMap map = Bootstrapper.Instance._data.MaterialMaps[0];
        // The material must use the texture that is loaded from its HD path.
        Assert.Same(Resources.Load(map.HdTexturePath), map.Material.mainTexture);
        Assert.NotNull(GameObjectPool.Instance);
        foreach (string name in new[] { "Music", "TapjoyInterface", "AdColonyController", "GServeManager" })
            Assert.NotNull(GameObject.Find(name));

        LocalPlayer player = GameManager.Instance.LocalPlayer;
        Assert.Equal(new[] { 1, 500, 5, 2 }, new[] { player.Level, player.SoftCurrency, player.HardCurrency, player.NumberOfWorkers });
        Assert.Equal("Bigtop(Clone)(32.0, 0.0, 32.0) FlowerBed(Clone)(28.5, 0.0, 28.5) FlowerBed(Clone)(28.5, 0.0, 35.5)", Placeables());
        foreach (GameObject placeable in SceneManager.Instance.PlaceableObjects)
            Assert.True(player.Inventory.Has(placeable.GetComponent<ItemName>().Data));
        Placeable bigtop = GameObject.Find("MainGrid/Bigtop(Clone)").GetComponent<Placeable>();
        // The Big Top, placed at (32, 0, 32), takes up the grid tile at [30, 33].
        Assert.Same(bigtop, SceneManager.Instance._mainGrid.Tiles[30, 33].Placeable);
        Assert.Equal(1, player.GetTagValue("Bigtop"));
        Assert.Equal("500", Game.Text("HUD/Coins"));

        // Yes, then the tutorial: its welcome popup, then its first step with only the shop button on.
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.True(Game.Until(() => Game.Popup() == "Welcome to Circus!", 5));
        Assert.True(TutorialManager.Instance.RunningTutorial);
        // The shop button stays off while the tutorial's welcome popup is up.
        Assert.False(Game.Enabled("HUD/ShopButton"));
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.Null(Game.Popup());
        Assert.Equal(1, TutorialManager.Instance.CurrentState);
        // Once the welcome is dismissed the tutorial is at step 1, and only the shop button is on.
        Assert.True(Game.Enabled("HUD/ShopButton"));
        Assert.False(Game.Enabled("HUD/FriendsButton"));
    }

    [Fact]
    public void TheParkIsSavedAtPauseAndQuitAndResumedADamagedSaveStartsANewGame()
    {
        string dir = Game.NewPark();
        string placeables = Placeables();

        // Adds 250 coins to the 500 of a new park; pausing saves them, so the restart comes back
        // with 750.
        Game.Pay(250, 0);
        Engine.Pause(true);
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(Game.InPark));
        Assert.Equal(750, GameManager.Instance.LocalPlayer.SoftCurrency);
        Assert.Equal(placeables, Placeables());
        Assert.Null(Game.Popup());

        Game.Pay(100, 0);
        // Quitting stops the engine and saves the park as well: the 100 coins added before it are
        // still there after the restart, giving 850.
        Program.Input("quit");
        Assert.False(Engine.Running);
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(Game.InPark));
        Assert.Equal(850, GameManager.Instance.LocalPlayer.SoftCurrency);
        Assert.Equal(placeables, Placeables());

        byte[] game = File.ReadAllBytes(Path.Combine(dir, "game.dat"));
        // XOR with 0xFF always changes the last byte, so the save no longer loads and the game
        // starts over with the notifications question, 500 coins and the same placeables.
        game[game.Length - 1] ^= 0xFF;
        File.WriteAllBytes(Path.Combine(dir, "game.dat"), game);
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Game.Popup() == "Notifications"));
        Assert.Equal(500, GameManager.Instance.LocalPlayer.SoftCurrency);
        Assert.Equal(placeables, Placeables());
    }

    [Fact]
    public void NotificationsSoundAndMusicSettingsAreKeptInPlayerPrefs()
    {
        Game.NewPark();
        Game.Input("tap Popup(Clone)/ButtonTwo");
        // Declining notifications stores 1, and the game reads that as disabled after the restart.
        Assert.Equal(1, PlayerPrefs.GetInt("PushNotificationsEnabled"));
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(Game.InPark));
        Assert.False(GameManager.Instance.PushNotificationsEnabled);

        Game.NewPark();
        Game.Input("tap Popup(Clone)/ButtonOne");
        // Accepting stores 2.
        Assert.Equal(2, PlayerPrefs.GetInt("PushNotificationsEnabled"));

        Game.NewPark();
        Game.Resume();
        Assert.True(GameManager.Instance.SFXEnabled && GameManager.Instance.MusicEnabled);
        Game.Input("tap HUD/SoundButton");
        Game.Input("tap HUD/MusicButton");
        Game.Input("tap HUD/PushButton");
        // Each toggle turns its setting off and stores 1, and the music is muted at once.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { PlayerPrefs.GetInt("SFXEnabled"), PlayerPrefs.GetInt("MusicEnabled"), PlayerPrefs.GetInt("PushNotificationsEnabled") });
        Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().mute);
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(Game.InPark));
        Assert.False(GameManager.Instance.SFXEnabled || GameManager.Instance.MusicEnabled || GameManager.Instance.PushNotificationsEnabled);
        // After the restart all three settings are off and the music stays muted.
        Assert.True(GameObject.Find("Music").GetComponent<AudioSource>().mute);
    }

    [Fact]
    public void EscapeClosesThePopupElseTheShopElseAsksToQuitAndQuitSaves()
    {
        string dir = Game.NewPark();
        Game.Input("key escape");
        // Escape leaves the notifications question up.
        Assert.Equal("Notifications", Game.Popup());

        Game.Resume();
        Game.Input("key escape");
        Assert.Equal("Would you like to exit the game?", Game.Text("Popup(Clone)/Message"));
        Game.Input("key escape");
        // A second escape closes the exit question it opened.
        Assert.Null(Game.Popup());

        Game.Input("tap HUD/ShopButton");
        Assert.True(ShopMenu.Instance.ShowingShop);
        Game.Input("key escape");
        Assert.False(ShopMenu.Instance.ShowingShop);
        Assert.Null(Game.Popup());

        Game.Input("key escape");
        Assert.Equal("Would you like to exit the game?", Game.Text("Popup(Clone)/Message"));
        // The save is deleted before confirming, so its return shows that quitting wrote it again.
        File.Delete(Path.Combine(dir, "game.dat"));
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.True(Game.Until(() => !Engine.Running, 2));
        Assert.True(File.Exists(Path.Combine(dir, "game.dat")));
    }
}
