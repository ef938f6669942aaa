using System.Linq;
using UnityEngine;
using Xunit;

// G14: the tutorial of Assets/Levels/Base/TutorialManager.json on a new game, played through the start's input; read from
// TutorialManager, the controls on screen, the buildings' behaviours and scene.dat.
public class TutorialTests
{
    static TutorialManager Tutorial { get { return TutorialManager.Instance; } }

    static string State
    {
        get { return Tutorial.CurrentState < Tutorial._states.Length ? Tutorial._states[Tutorial.CurrentState].Name : "end"; }
    }

    static string Tip
    {
        get { return Game.Text("MessageBar(Clone)/ButtonMessage/Message"); }
    }

    // The HUD buttons that answer a tap.
    static string EnabledHud()
    {
        return string.Join(" ", GameObject.Find("HUD").GetComponentsInChildren<UIButton>().Where(b => b.controlIsEnabled).Select(b => b.name));
    }

    // The park of a restarted game, its tutorial loaded and started.
    static void Resume()
    {
        Program.Input("quit");
        Game.Restart("Bootstrap");
        Assert.True(Game.Until(() => Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized
            && Tutorial.RunningTutorial && GameObject.Find("MessageBar(Clone)") != null));
        Game.Frames(8);
    }

    static void TapOn(string building)
    {
        Game.TapOn(GameObject.Find("MainGrid/" + building));
    }

    // A new game: notifications answered, the welcome popup closed; authored, if given, changes the steps before.
    static void NewGame(System.Action authored = null)
    {
        Game.Start("Bootstrap");
        Assert.True(Game.Until(() => UIManager.Tap("Popup(Clone)/ButtonOne")));
        Assert.True(Game.Until(() => PopupManager.Instance.isPopup && Tutorial.RunningTutorial, 5));
        Assert.Equal("Welcome to Circus!", Game.Text("Popup(Clone)/Title"));
        Assert.Equal("Welcome", State);
        Assert.Equal("", EnabledHud());
        Game.Frames(8);
        if (authored != null)
            authored();
        Game.Tap("Popup(Clone)/ButtonOne");
        Assert.Equal("First text and enable shop icon", State);
    }

    // Shop icon, the only item listed, placed by a drag onto free ground at (x, 0, z) and confirmed.
    static void BuyFromShop(string item, float x, float z)
    {
        Game.Tap("HUD/ShopButton");
        Game.Frames(8);
        Assert.Equal(new[] { item }, GameObject.Find("ShopMenu/Shop/ScrollList").GetComponentsInChildren<ItemButton>().Select(b => b.name));
        Assert.False(UIManager.Tap("ShopMenu/Shop/CloseButton"));
        Assert.False(UIManager.Tap("ShopMenu/Shop/Tabs/Decorations"));
        Assert.Equal("", EnabledHud());
        Game.Tap("ShopMenu/Shop/ScrollList/" + item);
        Game.Frames(8);
        Assert.False(UIManager.Tap("NewPlacementBalloon(Clone)/Body/ButtonCancel"));
        Game.Drag(SceneManager.Instance.CurrentPlaceableObject.transform.position, new Vector3(x, 0, z));
        Game.Tap("NewPlacementBalloon(Clone)/Body/ButtonConfirm");
        Assert.NotNull(GameObject.Find("MainGrid/" + item + "(Clone)"));
    }

    static void AwaitState(string state, float seconds)
    {
        Assert.True(Game.Until(() => State == state, seconds), "in " + State + ", not " + state);
        Game.Frames(2);
    }

    [Fact]
    public void ANewGamePlaysTheTutorialFromTheShopToTheBigTopShowAndEndsWithEveryButtonEnabled()
    {
        NewGame();
        Assert.Equal("ShopButton", EnabledHud());
        Assert.Equal("This is your circus! Tap the shop to build your first attraction.", Tip);
        Assert.False(UIManager.Tap("HUD/FriendsButton"));
        Assert.NotNull(GameObject.Find("TutorialArrow(Clone)"));

        // The Ring Toss: bought, placed, built and run at the tutorial's speed, then collected.
        BuyFromShop("RingToss", 24.5f, 26.5f);
        CollectBehavior toss = GameObject.Find("MainGrid/RingToss(Clone)").GetComponent<CollectBehavior>();
        Assert.Null(GameObject.Find("TutorialArrow(Clone)"));
        Assert.Equal("Build the Ring Toss", State);
        Assert.Equal(10, GameManager.Instance.TimeMultiplier);
        AwaitState("Ring Toss open", 4);                                       // 30 s of building
        Assert.Equal(60, GameManager.Instance.TimeMultiplier);
        AwaitState("Show hint: well done!", 3);                                 // 2 min of production
        Assert.Equal(1, GameManager.Instance.TimeMultiplier);
        Assert.Equal(CollectBehavior.ProductionState.WaitingCollect, toss.CurrentProductionState);
        TapOn("Bigtop(Clone)");
        Assert.DoesNotContain("BigTopBanner(Clone)", Game.Controls());
        TapOn("RingToss(Clone)");
        AwaitState("Collect the Ring Toss rewards", 2);
        Game.CollectRewards();

        // The vending stand: the camera does not pan, the stand is bought, sped up for a ticket, its reward collected,
        // hot dogs picked, produced at the tutorial's speed and collected.
        Assert.Equal("Build a vending stand", State);
        Assert.NotNull(GameObject.Find("TutorialCollider(Clone)"));
        Vector3 camera = Camera.main.transform.position;
        Game.Input("drag 480 100 480 400");
        Assert.Equal(camera, Camera.main.transform.position);
        BuyFromShop("HotDogStand", 24.5f, 30.5f);
        Assert.Equal("Popup building - speed up", State);
        Assert.Null(GameObject.Find("TutorialCollider(Clone)"));
        TapOn("HotDogStand(Clone)");
        int tickets = GameManager.Instance.LocalPlayer.HardCurrency;
        Game.Tap("BuildingBanner(Clone)/AccelerateButton");
        Assert.Equal(tickets - 1, GameManager.Instance.LocalPlayer.HardCurrency);
        AwaitState("Collect the stand's reward", 2);
        Game.CollectRewards();
        Assert.Equal("Choose a recipe", State);
        TapOn("HotDogStand(Clone)");
        Assert.Equal(new[] { true, false }, GameObject.Find("RecipesBanner(Clone)/ScrollList")
            .GetComponentsInChildren<RecipesListItemHandler>().Select(item => item.Button.controlIsEnabled));
        Game.Tap("RecipesBanner(Clone)/ScrollList/RecipeButton(Clone)/Button");
        Assert.Equal("Selling hot dogs", State);
        AwaitState("Collect the hot dogs", 2);                                  // 1 min of production
        TapOn("HotDogStand(Clone)");
        Assert.Equal("Collect the hot dog rewards", State);
        Game.CollectRewards();

        // The magician: the trailer bought from the trailers tab for coins and placed, a Magician performer.
        Assert.Equal("We're almost done", State);
        int coins = GameManager.Instance.LocalPlayer.SoftCurrency;
        BuyFromShop("MagicianTrailer", 28.5f, 26.5f);
        Assert.Equal(coins - 50, GameManager.Instance.LocalPlayer.SoftCurrency);
        Assert.Equal(1, GameManager.Instance.LocalPlayer.GetTagValue("Magician"));

        // The Big Top: the first slot, the magician's act, the show at the tutorial's speed, its earnings.
        Assert.Equal("Show Big Top", State);
        TapOn("Bigtop(Clone)");
        Assert.Equal("Select slot 1", State);
        Game.Frames(8);
        Assert.False(UIManager.Tap("BigTopBanner(Clone)/CloseButton"));
        Assert.False(UIManager.Tap("BigTopBanner(Clone)/Slots/Slot1/IdleInfo"));
        Game.Tap("BigTopBanner(Clone)/Slots/Slot0/IdleInfo");
        Assert.Equal("Select Participant", State);
        Assert.Equal(new[] { false, false, true }, GameObject.Find("BigTopBanner(Clone)/AttractionsPanel/AttractionList")
            .GetComponentsInChildren<ParticipantListItemHandler>().Select(item => item.Button.controlIsEnabled));
        Game.Tap("BigTopBanner(Clone)/AttractionsPanel/AttractionList/ParticipantListItem(Clone)#3/Button");
        Assert.Equal("Perform Show", State);
        Assert.Equal("MagicShow", GameObject.Find("MainGrid/Bigtop(Clone)").GetComponent<SimultaneousHarvestBehavior>().GetRecipeOnSlot(0).Name);
        AwaitState("Collect the show", 3);                                      // 2 min of show
        TapOn("Bigtop(Clone)");
        AwaitState("Collect the show rewards", 2);
        Game.CollectRewards();

        // The end: every HUD button and the shop's buttons answer again; the save keeps the tutorial off.
        Assert.Equal("Done", State);
        Assert.True(Game.Until(() => !Tutorial.RunningTutorial, 5));
        Assert.Equal(GameObject.Find("HUD").GetComponentsInChildren<UIButton>().Length, EnabledHud().Split(' ').Length);
        Assert.True(Game.Enabled("HUD/FriendsButton"));
        Game.Tap("HUD/ShopButton");
        Game.Tap("ShopMenu/Shop/Tabs/Decorations");
        Assert.True(UIManager.Tap("ShopMenu/Shop/CloseButton"));
        Engine.Pause(true);
        SaveObject saved = (SaveObject)SaveDocument.Load("scene.dat").Root["Tutorial"];
        Assert.False((bool)saved["TutorialEnabled"]);
        Assert.Equal(Tutorial._states.Length, (int)saved["TutorialState"]);
    }

    [Fact]
    public void AQuitTutorialResumesAtItsSavedStepAndAStepOnAnOpenMenuResumesAtTheStepBefore()
    {
        NewGame();

        // Quit with the shop open: that step is not saved, the game resumes at the shop icon.
        Game.Tap("HUD/ShopButton");
        Assert.Equal("Shop menu, select CT", State);
        Resume();
        Assert.Equal("First text and enable shop icon", State);
        Assert.Equal("ShopButton", EnabledHud());
        Assert.Null(GameObject.Find("Popup(Clone)/Title"));

        // Quit while the Ring Toss is being built: the game resumes at that step, which runs on to its end.
        BuyFromShop("RingToss", 24.5f, 26.5f);
        Assert.Equal("Build the Ring Toss", State);
        Resume();
        Assert.Equal("Build the Ring Toss", State);
        Assert.Equal("Building takes a while. Let's hurry it up!", Tip);
        Assert.Equal("", EnabledHud());
        Assert.Equal(10, GameManager.Instance.TimeMultiplier);
        AwaitState("Ring Toss open", 4);
    }

    [Fact]
    public void ASkippedTutorialGivesBackEveryButtonTheZoomAndTheGameSpeed()
    {
        NewGame();
        BuyFromShop("RingToss", 24.5f, 26.5f);
        Assert.Equal(10, GameManager.Instance.TimeMultiplier);
        Tutorial.SkipTutorial();
        Game.Frames(2);
        Assert.False(Tutorial.RunningTutorial);
        Assert.Equal(1, GameManager.Instance.TimeMultiplier);
        Assert.True(Game.Enabled("HUD/FriendsButton"));
        Game.Input("pinch 480 300 100 300");
        Game.Frames(30);
        Assert.Equal(3, Camera.main.orthographicSize, 2);
    }

    [Fact]
    public void AStepWhoseNamedObjectsAreMissingStillRunsAndAdvances()
    {
        // The arrow linked to a placeable not built yet is placed at its offset; the step also advances on a tap on the
        // Ring Toss, not built yet, and the shop's own method is the script to invoke at the step's end.
        NewGame(() =>
        {
            TutorialAction arrow = Tutorial._states[1]._actions[5];
            arrow._linkToPlaceable = true;
            arrow._positionRelativeTo = "MainGrid/RingToss(Clone)";
            TutorialAction toss = new TutorialAction { _actionType = ActionType.ActionChangeStateOnClick, _targetName = "RingToss(Clone)" };
            Tutorial._states[1]._actions = Tutorial._states[1]._actions.Concat(new[] { toss }).ToArray();
        });
        Assert.Equal(new Vector3(0, 60, -10), GameObject.Find("TutorialArrow(Clone)").transform.position);
        Tutorial.SetScript(GameObject.Find("HUD").GetComponent<HudManager>());
        Tutorial.SetScriptMethod("OpenShop");
        Game.Tap("HUD/ShopButton");
        Assert.Equal("Shop menu, select CT", State);
    }
}
