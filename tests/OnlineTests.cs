using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The game online (G20, G21, G29) from its first level through the ngserv stand-in, whose files (formats at
// the top of stubs/native/ngserv.c) the tests write and read, as the game's own objects and files.
public class OnlineTests
{
    static string dir;

    // A file of the stand-in's service, under ngserv/server/<client id>/ (the player is client 1).
    static string Server(string path)
    {
        return Path.Combine(dir, "ngserv", "server", path);
    }

    static void Write(string path, string text)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
    }

    static bool Shown(string path)
    {
        GameObject go = GameObject.Find(path);
        return go != null && go.active;
    }

    static bool Synchronized()
    {
        return GameManager.Instance != null && GameManager.Instance.SynchResult != null;
    }

    static bool InPark()
    {
        return Game.InPark() && Game.Enabled("HUD/HomeButton");
    }

    static int Coins()
    {
        return GameManager.Instance.LocalPlayer.SoftCurrency;
    }

    // A new park whose player has a friend who plays (Ann, client 2), quit at its first popup once synchronized
    // with the service; then the service's files are set up and the game starts again, past the tutorial.
    static void Park(Action setUp)
    {
        dir = Game.Start("Bootstrap");
        Write(Path.Combine(dir, "ngserv", "friends.json"), "[{\"id\":2,\"name\":\"Ann\"}, {\"name\":\"Cid\"}]");
        Assert.True(Game.Until(() => Game.Popup() == "Notifications" && Synchronized()));
        Program.Input("quit");
        setUp();
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => InPark() && Synchronized()));
    }

    // The player's circus on the service replaced by the same circus with other coins, as from another device.
    static void SaveElsewhere(int coins)
    {
        SaveDocument other = SaveDocument.Load(GServeManager.LocalDataFilename);
        ((SaveObject)other.Root["LocalPlayer"])["SoftCurrency"] = coins;
        other.Save("other.dat");
        File.Copy(Path.Combine(dir, "other.dat"), Server("1/content/circus.dat"), true);
    }

    // G29: login and the friend list, an invitation's incentive paid through its popup, the profile saved and
    // the circus uploaded as the local data; when the online circus has changed elsewhere the conflict popup
    // shows both, and the online one, chosen, replaces the device's saves and is played.
    [Fact]
    public void TheGameLogsInPaysAnIncentiveUploadsItsCircusAndOffersTheOnlineOneOnAConflict()
    {
        Park(() => Write(Server("1/invites"), "2\t200002\t0\n"));
        Assert.Equal(GServeBootstrapFlow.SynchResult.Synchronized, GameManager.Instance.SynchResult);
        Assert.True(GServeManager.Instance.Connected);
        CNGSRemoteUserList friends = CNGS.LocalUser.GetFriendList();
        Assert.Equal(new[] { 2 }, Enumerable.Range(0, friends.Size()).Select(i => friends.GetElementAt(i).GetClientID()));

        Assert.True(Game.Until(() => Game.Popup() == "Congratulations"));
        int coins = Coins();
        Game.Input("tap Popup(Clone)/ButtonOne");
        Assert.Equal(coins + 5, Coins());
        Assert.Equal("2\t200002\t1", File.ReadAllLines(Server("1/invites"))[1]);

        Assert.Contains("LOCALUSERDATA_LEVEL\t7\t1000\t1", File.ReadAllText(Server("1/profile")));
        Assert.Equal(File.ReadAllBytes(Path.Combine(dir, GServeManager.LocalDataFilename)), File.ReadAllBytes(Server("1/content/circus.dat")));

        SaveElsewhere(1234);
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Shown("Conflict(Clone)")));
        Assert.Equal(new[] { (coins + 5).ToString(), "1234", "1", "1" },
            new[] { Game.Text("Conflict(Clone)/Device/Coins"), Game.Text("Conflict(Clone)/Online/Coins"), Game.Text("Conflict(Clone)/Device/Level"), Game.Text("Conflict(Clone)/Online/Level") });
        Assert.Null(GameManager.Instance.SynchResult);

        Game.Input("tap Conflict(Clone)/Online/Button");
        Assert.True(Game.Until(() => InPark() && Synchronized()));
        Assert.Equal(1234, Coins());
        Assert.Equal(File.ReadAllBytes(Server("1/content/circus.dat")), File.ReadAllBytes(Path.Combine(dir, GServeManager.LocalDataFilename)));
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => InPark() && Synchronized()));
        Assert.Equal(1234, Coins());
        Assert.False(Shown("Conflict(Clone)"));
    }

    // G29: the device's circus, kept on a conflict, is uploaded over the online one.
    [Fact]
    public void TheDevicesCircusKeptOnAConflictReplacesTheOnlineOne()
    {
        Park(() => { });
        int coins = Coins();
        SaveElsewhere(1234);
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Shown("Conflict(Clone)")));

        Game.Input("tap Conflict(Clone)/Device/Button");
        Assert.True(Game.Until(Synchronized));
        Assert.Equal(coins, Coins());
        SaveDocument online = SaveDocument.Load("ngserv/server/1/content/circus.dat");
        Assert.Equal(coins, (int)((SaveObject)online.Root["LocalPlayer"])["SoftCurrency"]);
    }

    // G29: a version that the service answers invalid shows the update popup, whose button opens the store
    // page; the run ends there, before the circus is synchronized.
    [Fact]
    public void AnInvalidVersionShowsTheUpdatePopupAndEndsTheRun()
    {
        Park(() => Write(Path.Combine(dir, "ngserv", "version_invalid"), ""));
        Assert.Equal(GServeBootstrapFlow.SynchResult.UpdateAvailable, GameManager.Instance.SynchResult);
        Assert.Equal("New update is available!", Game.Popup());
        Assert.Equal(GServeManager.DownloadState.Idle, GServeManager.Instance.CurrentDownloadState);

        Assert.Contains("OpenURL: " + ProjectSettings.AppleStoreAppLink, Game.Log(() => Game.Input("tap Popup(Clone)/ButtonOne")));
        Assert.Null(Game.Popup());
    }

    // G20: the friends menu lists the friend with their level; a visit opens their downloaded circus beside the
    // player's own files, a tap on their Big Top's gift balloon sends them a gift, and Home returns.
    [Fact]
    public void AFriendsParkIsVisitedAGiftSentFromTheirBigTopAndThePlayerReturnsHome()
    {
        Park(() =>
        {
            Write(Server("2/profile"), File.ReadAllText(Server("1/profile")).Replace("LEVEL\t7\t1000\t1", "LEVEL\t7\t1000\t7"));
            SaveDocument circus = SaveDocument.Load(GServeManager.LocalDataFilename);
            ((SaveObject)circus.Root["LocalPlayer"])["SoftCurrency"] = 777;
            circus.Save("ann.dat");
            Directory.CreateDirectory(Server("2/content"));
            File.Copy(Path.Combine(dir, "ann.dat"), Server("2/content/circus.dat"));
        });
        byte[] own = File.ReadAllBytes(Path.Combine(dir, GServeManager.LocalDataFilename));

        Game.Input("tap HUD/FriendsButton");
        string item = "FriendsMenu/Friends/ScrollList/FriendsListItem(Clone)";
        Assert.True(Game.Until(() => Shown(item)));
        Assert.Equal(new[] { "Ann", "7" }, new[] { Game.Text(item + "/PlayerName"), Game.Text(item + "/Level") });

        Game.Input("tap " + item + "/VisitButton");
        Assert.True(Game.Until(() => InPark() && !SceneManager.Instance.IsLocalPlayerScene && Shown("SendGiftBalloon(Clone)")));
        Assert.Equal(2, GServeManager.Instance.FriendVisit.GetClientID());
        Assert.Equal(File.ReadAllBytes(Path.Combine(dir, "ann.dat")), File.ReadAllBytes(Path.Combine(dir, GServeManager.FriendDataFilename)));
        Assert.Equal(own, File.ReadAllBytes(Path.Combine(dir, GServeManager.LocalDataFilename)));

        Game.Input("tap SendGiftBalloon(Clone)/Button");
        Assert.True(Game.Until(() => Game.Popup() == "Success"));
        Assert.Contains("\t40\t5\t1\tPlayer\tCoins\t100\t0\t0\t0\t0", File.ReadAllText(Server("2/inbox")));
        Assert.False(GameManager.Instance.CanSendGift);

        Game.Input("tap Popup(Clone)/ButtonOne");
        Game.Input("tap HUD/HomeButton");
        Assert.True(Game.Until(() => InPark() && SceneManager.Instance.IsLocalPlayerScene));
        Assert.NotEqual(777, Coins());
    }

    // G21: the gifts that the service holds for the player (not their other messages) open the inbox with each
    // sender and their coins; accepting acknowledges each by its message id and pays the sum.
    [Fact]
    public void GiftsHeldForThePlayerOpenTheInboxAndAcceptingThemPaysTheirCoins()
    {
        Park(() => Write(Server("1/inbox"), "105\t40\t5\t2\tAnn\tCoins\t100\t0\t0\t0\t0\n"
            + "106\t20\t3\t2\tAnn\tHello\t0\t0\t0\t0\t0\n107\t40\t5\t3\tBob\tCoins\t50\t0\t0\t0\t0\n"));
        Assert.True(Game.Until(() => Shown("ReceivedGift(Clone)")));
        Assert.Equal(new long[] { 105, 107 }, GServeRemoteUserManager.Instance.GiftList.Cast<GServeGiftData>().Select(g => g.messageId));
        Transform list = GameObject.Find("ReceivedGift(Clone)/ScrollList").transform;
        Assert.Equal("Ann 100 coins, Bob 50 coins", string.Join(", ", Enumerable.Range(0, list.childCount).Select(i => list.GetChild(i))
            .Select(t => t.FindChild("FriendName").GetComponent<SpriteText>().Text + " " + t.FindChild("Reward").GetComponent<SpriteText>().Text)));
        Assert.Contains("150 coins", Game.Text("ReceivedGift(Clone)/Description"));

        int coins = Coins();
        Game.Input("tap ReceivedGift(Clone)/AcceptButton");
        Assert.Equal(coins + 150, Coins());
        Assert.False(PopupManager.Instance.isPopup);
        Assert.Equal(new[] { "106" }, File.ReadAllLines(Server("1/inbox")).Skip(1).Select(l => l.Split('\t')[0]));
    }
}
