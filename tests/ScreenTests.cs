/*
 * Starts each test scene by name with Game.Start, clicks its IMGUI controls by label, and reads
 * what was drawn from Device.DescribeGUI, where each line is one control as kind and text. Results
 * are also read from the files the ngserv service writes under the game's folder. See waits for a
 * control line, Type queues texts for the next fields, and Friends writes the friend list before
 * login. The login-flow tests share process-wide state, so LoginFlow resets it before each start.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

// The test screens (T1-T8), each through its level from the start's level table and IMGUI clicks, read
// from the labels drawn (Device.DescribeGUI) and from the files of the ngserv stand-in.
public class ScreenTests
{
    /// <summary>
    /// Bound from the native library so a test can call a method on a scene object by name, as
    /// native code does.
    /// </summary>
    [DllImport("UnitySendMessage")]
    static extern void UnitySendMessage(string obj, string method, string msg);

    // Runs frames until the last frame drew a control with this text (kind and text, e.g. "Button: Start").
    static void See(string text, float seconds = 10)
    {
        // On failure the message lists every control drawn, so the differing text can be seen.
        Assert.True(Game.Until(() => Shown(text), seconds), "not shown: " + text + "\n" + Device.DescribeGUI());
    }

    static bool Shown(string text)
    {
        // Array.IndexOf compares whole lines, so the text must match one drawn line exactly, kind
        // included.
        return Array.IndexOf(Device.DescribeGUI().Split('\n'), text) >= 0;
    }

    // Typed texts go to the next text fields drawn, in order, in one frame.
    static void Type(params string[] texts)
    {
        // Each text is queued as a separate input, then 8 frames run so the fields take them.
        foreach (string text in texts)
            Program.Input("type " + text);
        Game.Frames(8);
    }

    // The stand-in's friends.json (format at the top of stubs/native/ngserv.c), read at login; returns the
    // stand-in's server folder of the local user (client id 1).
    static string Friends(string dir, string json)
    {
        // CreateDirectory does nothing if the folder exists, so the file can be written before the
        // service makes it.
        Directory.CreateDirectory(Path.Combine(dir, "ngserv"));
        File.WriteAllText(Path.Combine(dir, "ngserv", "friends.json"), json);
        return Path.Combine(dir, "ngserv", "server", "1");
    }

    // ---------------------------------------------------------------- T1 TESTGServer

    static void GServerLogin()
    {
        // Waits for the Login Facebook button, clicks it, then waits for Logout Facebook, which
        // shows the login went through.
        See("Button: Login Facebook");
        Game.Input("click Login Facebook");
        See("Button: Logout Facebook");
    }

    [Fact]
    public void GServerLogsInAndOutOfEachNetwork()
    {
        Game.Start("TESTGServer");
        // A fresh start shows client id -1 before any login.
        See("Label: ClientID: -1, AvatarID: -1");

        // After all four logins there is one client id, and each network label lists one account
        // id.
        foreach (string network in new[] { "GameCenter", "Facebook", "Twitter", "MySpace" })
            Game.Input("click Login " + network);
        See("Label: ClientID: 1, AvatarID: -1");
        See("Button: Logout MySpace");
        Assert.True(Shown("Button: Logout GameCenter") && Shown("Button: Logout Facebook") && Shown("Button: Logout Twitter"));
        Assert.True(Shown("Label: NickName: Player"));
        Assert.True(Shown("Label: GameCenter: [500001]") && Shown("Label: Facebook: [200001]") && Shown("Label: Twitter: [300001]") && Shown("Label: MySpace: [400001]"));

        // Logging out of two networks empties their id lists and sets the handler label, while
        // MySpace stays logged in.
        Game.Input("click Logout Facebook");
        Game.Input("click Logout Twitter");
        See("Button: Login Twitter");
        Assert.True(Shown("Button: Login Facebook") && Shown("Label: Facebook: []") && Shown("Label: Twitter: []"));
        Assert.True(Shown("Label: logged out") && Shown("Label: Handle User Logout: 3"));
        Assert.True(Shown("Button: Logout MySpace"));
    }

    [Fact]
    public void GServerSendsAGiftAndAMessageThatTheGiftTabLists()
    {
        string dir = Game.Start("TESTGServer");
        // Cid has no id, so the friends list counts only Me and Ann (2), while Friends All lists
        // all three.
        string server = Friends(dir, "[{\"id\":1,\"name\":\"Me\"},{\"id\":2,\"name\":\"Ann\"},{\"name\":\"Cid\"}]");
        GServerLogin();

        Game.Input("click Friends");
        See("Label: Friends List Count: 2");
        Assert.True(Shown("Button: Me:2") && Shown("Button: Ann:2"));
        Game.Input("click Load All Selected Friends Data");
        See("Label: loaded");
        Assert.DoesNotContain("Label: idle", Device.DescribeGUI());

        Game.Input("click Friends All");
        See("Box: Facebook: [3]");
        Assert.True(Shown("Button: Ann") && Shown("Button: Cid"));

        // Me is the local user itself (client id 1), so what is sent reaches this user's own inbox.
        Game.Input("click Friends ZENMETOR");
        Game.Input("click Me:2");
        See("Button: Send Gift");
        Game.Input("click Send Gift");
        Game.Input("click Send Message Hello");

        Game.Input("click Gift/Message");
        Game.Input("click Check Envelopes From Server");
        // The gift and the message come back as two envelope buttons with tags of their own.
        See("Button: [40][Player]Test Gift,Soft:10,Hard:5,Exp:100");
        See("Button: [20][Player]Hello");

        // Clicking the gift envelope accepts it, removing it from the list and from the inbox file
        // while the message stays.
        Game.Input("click [40][Player]Test Gift,Soft:10,Hard:5,Exp:100");
        Assert.False(Shown("Button: [40][Player]Test Gift,Soft:10,Hard:5,Exp:100"));
        Assert.True(Shown("Button: [20][Player]Hello"));
        Assert.DoesNotContain("Test Gift", File.ReadAllText(Path.Combine(server, "inbox")));
    }

    [Fact]
    public void GServerInvitesAFriendForAnIncentive()
    {
        string dir = Game.Start("TESTGServer");
        string server = Friends(dir, "[{\"id\":2,\"name\":\"Ann\"},{\"name\":\"Cid\"}]");
        GServerLogin();

        // The offer appears only after Update Offers. The friend list then marks Ann, who has an
        // id, as Playing and Cid as Available.
        Game.Input("click Incentives");
        Assert.False(Shown("Button: Invite your friends"));
        Game.Input("click Update Offers");
        See("Button: Invite your friends");
        See("Box: Friend List - Selected Offer: Invite your friends");
        Assert.Contains("Button: Ann\nLabel: Playing\nButton: Cid\nLabel: Available\n", Device.DescribeGUI());

        // Inviting Cid and then claiming the incentive writes a tab-separated record to the
        // invites file.
        Game.Input("click Cid");
        See("Label: Invited");
        Game.Input("click Get Incentive");
        Assert.Contains("2\tCid\t1", File.ReadAllText(Path.Combine(server, "invites")));
    }

    [Fact]
    public void GServerProfileShowsTheDataAndItsLocalAndServerCopies()
    {
        string dir = Game.Start("TESTGServer");
        GServerLogin();
        Game.Input("click Profile");
        Game.Input("click Load Data");
        // The three texts fill the name, level and score fields in the order they are drawn.
        Type("Zed", "7", "300");
        Game.Input("click Save Local&Server Data");
        See("Label: [Data] name:Zed,level:7,score:300, status:PDSS_SERVER");
        See("Label: Ready");

        // After a local-only save, Load Data shows the new local copy and no server temp data.
        Type("Zed", "8", "400");
        Game.Input("click Save Local Data");
        See("Label: [Data] name:Zed,level:8,score:400, status:PDSS_LOCAL");
        Game.Input("click Load Data");
        See("Label: [Local Temp] name:Zed,level:8,score:400, status:PDSS_LOCAL");
        Assert.True(Shown("Label: [Server Temp] name:,level:0,score:0, status:PDSS_NO_DATA"));

        // Another device: no local file, so Load takes the copy on the server.
        Directory.Delete(Path.Combine(dir, "ngserv", "1"), true);
        // Restart runs the scene again in the same folder, so the server files are kept.
        Game.Restart("TESTGServer");
        GServerLogin();
        Game.Input("click Profile");
        Game.Input("click Load Data");
        See("Label: [Server Temp] name:Zed,level:7,score:300, status:PDSS_SERVER");
        Assert.True(Shown("Label: [Data] name:Zed,level:7,score:300, status:PDSS_SERVER"));
        Assert.True(Shown("Label: [Local Temp] name:,level:0,score:0, status:PDSS_NO_DATA"));
    }

    [Fact]
    public void GServerContentDownloadAndAboutTabs()
    {
        string dir = Game.Start("TESTGServer");
        GServerLogin();
        // Uploaded content is stored by file name in a content folder under the user's server
        // folder.
        string file = Path.Combine(dir, "ngserv", "server", "1", "content", "test.file");

        Game.Input("click Content");
        Type("test.file", "Hello content");
        Game.Input("click Upload Content File");
        See("Label: Content File Upload Successful");
        Assert.Equal("Hello content", File.ReadAllText(file));

        // Get reads the stored copy by name, so the changed text typed here does not appear.
        Type("test.file", "changed");
        Game.Input("click Get Content File");
        See("TextArea: Hello content");
        Game.Input("click Delete Content File");
        See("Label: Content File Delete Successful");
        Assert.False(File.Exists(file));
        Game.Input("click Get Content File");
        See("Label: Content File Download Failed!");

        // Add to Queue puts one file in the queued list, ahead of the completed list.
        Game.Input("click Download");
        Game.Input("click Add to Queue");
        See("Box: Queued List");
        Assert.Contains("Box: Queued List\nButton: file_0001.jpg\nBox: Completed List", Device.DescribeGUI());

        Game.Input("click About");
        See("Label: Test Game ID: 42");
        Assert.True(Shown("Label: gServe Plugin Verson: ngserv stand-in 1.0") && Shown("Label: Test Client Version: 1.0.0"));
        Game.Input("click Quit App");
        // Quit App stops the engine.
        Assert.False(Engine.Running);
    }

    // ---------------------------------------------------------------- T2-T5 TESTLoginFlow

    // Start, the Facebook login dialog answered "Login", into the in-game menu, or into the Gift List over it when
    // gifts wait in the player's inbox (format at the top of ngserv.c). The layers, the flow and the service's
    // poll period (TESTGServer sets 0) are kept by the process: an earlier test's go first.
    static string LoginFlow(string friends, string inbox = null)
    {
        // The poll period is set back to 120000 because TESTGServer sets 0.
        SimpleGuiLayer.DestoryAll();
        CNGSLoginFlow.Reset();
        CNGS.SetMessagePollPeriod(120000);
        string dir = Game.Start("TESTLoginFlow");
        string server = Friends(dir, friends);
        // The inbox is written before Start so the gifts are already waiting at login.
        if (inbox != null)
        {
            Directory.CreateDirectory(server);
            File.WriteAllText(Path.Combine(server, "inbox"), inbox);
        }
        See("Label: Login Flow Idle...");
        Game.Input("click Start");
        See("Box: Login to Facebook");
        Game.Input("click Login");
        See(inbox == null ? "Button: Friends View" : "Box: Gift List");
        return server;
    }

    [Fact]
    public void LoginFlowRunsToTheMenuWhoseSaveAboutAndRestartWork()
    {
        // An empty friends list is enough for the flow to reach the menu.
        string server = LoginFlow("[]");
        Assert.True(Shown("Label: Facebook: 200001") && Shown("Label: GServe: 1"));
        Assert.True(CNGSLoginFlow.IsFinished());
        Assert.True(Shown("Label: [Local Temp] name:,level:0,score:0, status:PDSS_NO_DATA"));

        // This screen has four fields: the file text first, then name, level and score.
        Type("file text", "Zed", "7", "300");
        Game.Input("click Save Data");
        See("Label: [Memory Data] name:Zed,level:7,score:300, status:PDSS_SERVER");
        // The score appears in the server's profile record, and the file data in a content file
        // named after its collection with a .dat.B suffix.
        Assert.Contains("TESTATTRIBUTEDATA_SCORE\t7\t1001\t300", File.ReadAllText(Path.Combine(server, "profile")));
        Assert.True(File.Exists(Path.Combine(server, "content", "TESTFILEDATA.dat.B")));

        Game.Input("click About");
        See("Box: About ...");
        Assert.Contains("Game ID: 42", Device.DescribeGUI());
        Game.Input("click OK");

        // The flow again: the profile now loads from the device file, and the flow goes on past it.
        Game.Input("click Force Restart");
        See("Label: [Local Temp] name:Zed,level:7,score:300, status:PDSS_SERVER");
        Assert.True(CNGSLoginFlow.IsFinished());
        Assert.Equal(LoginFlowSetup.GameState.InGame, LoginFlowSetup.gameState);
        Assert.True(Shown("Button: Save Data"));
    }

    // A second file-backed collection beside the screen's TESTFILEDATA, as a game may register.
    class SecondFileData : TESTFileData
    {
        /// <summary>
        /// It differs from the TESTFILEDATA it extends only by its own collection type and name,
        /// and the name becomes its content file's name.
        /// </summary>
        public SecondFileData() { m_collectionType = BASE_COLLECTION_TYPE + 3; }
        public override string getCollectionName() { return "SECONDFILEDATA"; }
    }

    [Fact]
    public void SaveDataEndsWithTwoFileBackedCollectionsAndWhenTheServiceRefusesTheUpload()
    {
        string server = LoginFlow("[]");
        // The ngserv folder is two levels up from the user's server folder.
        string ngserv = Path.GetDirectoryName(Path.GetDirectoryName(server));
        // A new instance is passed for each of the three arguments.
        CNGS.ProfileManager.RegisterSaveRestoreInterface(new SecondFileData(), new SecondFileData(), new SecondFileData());
        Type("file text", "Zed", "7", "300");
        Game.Input("click Save Data");
        See("Label: [Memory Data] name:Zed,level:7,score:300, status:PDSS_SERVER");
        // The saving dialog has closed by the time the memory-data label shows.
        Assert.False(Shown("Box: Saving Game Data"));
        Assert.True(File.Exists(Path.Combine(server, "content", "SECONDFILEDATA.dat.B")));

        // Another device loads both files from the service, and the flow goes on past the load.
        Directory.Delete(Path.Combine(ngserv, "1"), true);
        Game.Input("click Force Restart");
        See("Label: [Memory Data] name:Zed,level:7,score:300, status:PDSS_SERVER");
        Assert.True(CNGSLoginFlow.IsFinished());

        // An upload that fails to start: the save fails at once, its dialog closes and the content manager is free.
        File.WriteAllText(Path.Combine(ngserv, "upload_refused"), "");
        Game.Input("click Save Data");
        Assert.False(Shown("Box: Saving Game Data"));
        Assert.Equal(CNGSContentManager.ContentManagerStatus.CMS_IDLE, CNGSContentManager.GetContentManagerStatus());
    }

    [Fact]
    public void GiftsWaitingAtLoginOpenTheGiftViewAndTheFriendsViewShowsFriendDataAndSendsAGift()
    {
        // The service announces the waiting gifts once the flow has ended; Accept acknowledges one by its id.
        string server = LoginFlow("[{\"id\":1,\"name\":\"Me\"},{\"id\":2,\"name\":\"Ann\"}]",
            "101\t40\t5\t2\tAnn\tBirthday Gift\t10\t0\t0\t0\t0\n102\t40\t5\t3\tBob\tWelcome Gift\t0\t2\t50\t0\t0\n");
        // Each inbox line shows as one gift label with its sender, name and amounts.
        Assert.True(Shown("Label: From Ann [ GIFT ] , Birthday Gift ,Soft:10,Hard:0,Exp:0"));
        Assert.True(Shown("Label: From Bob [ GIFT ] , Welcome Gift ,Soft:0,Hard:2,Exp:50"));
        Game.Input("click Accept");
        See("Box: Accept Gift");
        string inbox = File.ReadAllText(Path.Combine(server, "inbox"));
        // Accept removes the first gift from the inbox, and Welcome Gift still waits.
        Assert.DoesNotContain("Birthday Gift", inbox);
        Assert.Contains("Welcome Gift", inbox);
        Game.Input("click OK");
        // X closes the gift list and returns to the menu.
        Game.Input("click X");

        Type("my file", "Zed", "7", "300");
        Game.Input("click Save Data");
        See("Label: [Memory Data] name:Zed,level:7,score:300, status:PDSS_SERVER");

        Game.Input("click Friends View");
        // Friends View shows each friend's saved attributes, and Me, the local user, shows the
        // data just saved.
        See("Label: string: Zed, level: 7, score: 300");
        Assert.True(Shown("Label: ID:1") && Shown("Label: ID:2"));
        Game.Input("click Me");
        See("Box: Me's Data");
        Assert.Contains("string: Zed, level: 7, score: 300\nContent File Data:\n\nmy file", Device.DescribeGUI());
        Game.Input("click OK");

        // The first Gift opens the send dialog for Me and the second sends it. Since Me is the
        // local user, the gift lands in this inbox.
        Game.Input("click Gift");
        See("Box: Send gift to Me");
        Game.Input("click Gift");
        See("Box: Send Gift Success");
        Assert.Contains("Test Gift", File.ReadAllText(Path.Combine(server, "inbox")));
    }

    [Fact]
    public void InviteFriendsInvitesAFriendAndRewardsTheInvitation()
    {
        LoginFlow("[{\"id\":2,\"name\":\"Ann\"},{\"name\":\"Cid\"}]");
        Game.Input("click Invite Friends");
        See("Box: Friends Invite Rewards");
        // Before any invite, the rewards dialog counts no incentives.
        Assert.Contains("Receive Incentives: 0", Device.DescribeGUI());
        Game.Input("click OK");
        See("Box: Invite Friends");
        Assert.Contains("Label: Ann\nLabel: Playing\nLabel: Cid\nButton: Invite Now\n", Device.DescribeGUI());

        // Inviting Cid changes his row from a button to an Invited label.
        Game.Input("click Invite Now");
        See("Box: Sending Invite Successful");
        Game.Input("click OK");
        Assert.Contains("Label: Cid\nLabel: Invited\n", Device.DescribeGUI());
        Game.Input("click X");

        Game.Input("click Invite Friends");
        See("Box: Friends Invite Rewards");
        // After the invitation one incentive is counted, credited from Cid.
        Assert.Contains("Receive Incentives: 1", Device.DescribeGUI());
        Assert.Contains("5 coins From Cid", Device.DescribeGUI());
    }

    // ---------------------------------------------------------------- T6-T8

    [Fact]
    public void IAPScriptCallsReachTheBillingStandInAndTheDelegateLogsTheAnswers()
    {
        // The scene runs four frames while Paid is false. The billing module logs that it is
        // available, that there is no transaction, the product data, and a failed purchase.
        string log = Game.Log(() => { Game.Start("TestIAPScript"); Game.Frames(4); });
        Assert.Contains("InAppPurchase is available", log);
        Assert.Contains("There is NOT any transaction yet", log);
        Assert.Contains("RequestProductData() succedded, productIdentifiers:", log);
        Assert.Contains("com.zenmetor.bounty.SOFT_CASH_02", log);
        Assert.Contains("BuyProduct() failed", log);

        // With Paid true the purchase succeeds. The finally block sets it back so other tests
        // still see the failure.
        CInAppPurchase.Paid = true;
        try { log = Game.Log(() => { Game.Start("TestIAPScript"); Game.Frames(4); }); }
        finally { CInAppPurchase.Paid = false; }
        Assert.Contains("BuyProduct() succedded, productIdentifier: android.test.purchased", log);
    }

    [Fact]
    public void SomeUIScriptButtonsDriveTheBannerAdManager()
    {
        Game.Start("SomeUIScript");
        See("Button: Show Ads");
        // On start the scene sets a 15000 rotation time and a male gender target.
        Assert.Equal(15000u, CAdManagerConfig.AdRotationTime);
        Assert.Equal("male", CAdManagerConfig.AdTargetingParams[CAdManagerConfig.TARGETING_PARAM_GENDER]);

        // Show twice and then Hide leaves the ads hidden.
        Game.Input("click Show Ads");
        Game.Input("click Show Ads");
        Game.Input("click Hide Ads");
        Assert.False(CAdManager.IsVisible());
        // Each click toggles testing mode, and the button's label swaps to match.
        Game.Input("click Test disabled");
        See("Button: Test enabled");
        Assert.True(CAdManagerConfig.AdMarvelTestingEnabled);
        Game.Input("click Test enabled");
        See("Button: Test disabled");
        Assert.False(CAdManagerConfig.AdMarvelTestingEnabled);
    }

    [Fact]
    public void GGNButtonOpensThePublishersStoreAndTheReturnIsLogged()
    {
        // The log must hold the store address that was opened and the line written when OnExitGGN
        // is called, once two frames have run.
        string log = Game.Log(() =>
        {
            Game.Start("GGNControllerScript");
            Game.Input("tap GGNControllerScript/Button");
            UnitySendMessage("GGNControllerScript", "OnExitGGN", "");
            Game.Frames(2);
        });
        Assert.Contains("OpenURL: https://market.android.com/search?q=pub:%22Zenmetor%20Mobile%22", log);
        Assert.Contains("GGN returned control", log);
    }
}
