using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs the start's levels with a fixed step in a fresh data folder, and gives input the way the start does.
public static class Game
{
    public const float Step = 1f / 30;

    [DllImport("libc", EntryPoint = "setenv")]
    static extern int SetNativeEnv(string name, string value, int overwrite);

    // A new data folder (GAME_DATA_PATH, seen by the game and the native stand-ins), then the level.
    public static string Start(string level)
    {
        string dir = Path.Combine(Path.GetTempPath(), "parkgame-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dir);
        SetNativeEnv("GAME_DATA_PATH", dir, 1);
        Restart(level);
        return dir;
    }

    // The level again, on the same data folder: a new run of the game, with the same random numbers each time.
    public static void Restart(string level)
    {
        Program.RegisterLevels();
        UnityEngine.Random.seed = 1;
        Engine.Begin(level);
        Frames(1);
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.Frame(Step);
    }

    // Runs frames until the condition holds (true) or the game time runs out (false).
    public static bool Until(Func<bool> condition, float seconds = 60)
    {
        for (float t = 0; t < seconds; t += Step)
        {
            if (condition())
                return true;
            Engine.Frame(Step);
        }
        return condition();
    }

    // One line of device input, then the frames it takes.
    public static void Input(string line)
    {
        Program.Input(line);
        Frames(8);
    }

    // A new park, left at the allow-notifications popup.
    public static string NewPark()
    {
        string dir = Start("Bootstrap");
        Assert.True(Until(() => Popup() == "Notifications"));
        return dir;
    }

    // Quit and started again: the park resumes without the tutorial, its HUD on; the online sync, which reloads the
    // park, is over and the Big Top shows its balloon.
    public static void Resume()
    {
        Program.Input("quit");
        Restart("Bootstrap");
        Assert.True(Until(() => InPark() && Enabled("HUD/ShopButton") && GameManager.Instance.SynchResult != null
            && GameObject.Find("WaitingRecipeBalloon(Clone)") != null));
    }

    // A park past the tutorial: a new game quit at the allow-notifications popup and started again.
    public static string Park()
    {
        string dir = NewPark();
        Resume();
        return dir;
    }

    public static bool InPark()
    {
        return Application.loadedLevelName == "Base" && SceneManager.Instance != null && SceneManager.Instance.IsInitialized;
    }

    // A tap on the EZ GUI control at that path, which must answer it, then the frames it takes.
    public static void Tap(string path)
    {
        Assert.True(UIManager.Tap(path), path);
        Frames(8);
    }

    // Where a point of the world is on the screen, as an input line gives it ("x y").
    public static string ScreenPoint(Vector3 world)
    {
        Vector3 p = Camera.main.WorldToScreenPoint(world);
        return FormattableString.Invariant($"{p.x} {p.y}");
    }

    // A device tap on the building where it is on the screen.
    public static void TapOn(GameObject building)
    {
        Input("tap " + ScreenPoint(building.transform.position));
    }

    public static void Drag(Vector3 from, Vector3 to)
    {
        Input("drag " + ScreenPoint(from) + " " + ScreenPoint(to));
    }

    // The shop's item on that tab, tapped: its purchase, or its placing begins.
    public static void Shop(string tab, string item)
    {
        Tap("HUD/ShopButton");
        Tap("ShopMenu/Shop/Tabs/" + tab);
        Tap("ShopMenu/Shop/ScrollList/" + item);
    }

    // Bought from a shop tab, dragged onto the free ground at (x, 0, z) and placed.
    public static void Buy(string tab, string item, float x, float z)
    {
        Shop(tab, item);
        Drag(SceneManager.Instance.CurrentPlaceableObject.transform.position, new Vector3(x, 0, z));
        Tap("NewPlacementBalloon(Clone)/Body/ButtonConfirm");
    }

    // The one placeable of that prefab in the park.
    public static GameObject Placed(string prefab)
    {
        return SceneManager.Instance.PlaceableObjects.Single(o => o.name == prefab + "(Clone)");
    }

    // A placeable's component as saved in scene.dat at a pause.
    public static SaveObject Saved(string prefab, string component)
    {
        Engine.Pause(true);
        Engine.Pause(false);
        SaveArray placeables = (SaveArray)SaveDocument.Load("scene.dat").Root["Placeables"];
        return (SaveObject)placeables.Cast<SaveObject>().Single(p => (string)p["Prefab"] == prefab)[component];
    }

    // Collects the reward popups that a reward left over the building.
    public static void CollectRewards()
    {
        Assert.True(Until(() => GameObject.Find("RewardXp(Clone)") != null, 3));
        foreach (string reward in new[] { "RewardCoin(Clone)", "RewardXp(Clone)", "RewardHc(Clone)" })
            while (GameObject.Find(reward) != null)
                Tap(reward);
    }

    // Game time runs this many times faster than the frames' time.
    public static void Speed(float multiplier)
    {
        GameManager.Instance.TimeMultiplier = multiplier;
    }

    // Coins and XP as the game's rewards pay them.
    public static void Pay(int coins, int xp)
    {
        Reward reward = new Reward(false);
        reward.SoftCurrency = coins;
        reward.Xp = xp;
        GameManager.Instance.LocalPlayer.ApplyReward(reward);
    }

    // Paid up to a new level, as if earned by play; the level-up popup closed.
    public static void LevelUp(int coins, int xp)
    {
        Pay(coins, xp);
        Frames(8);
        Tap("LevelUp(Clone)/ContinueButton");
    }

    public static string Controls()
    {
        return UIManager.DescribeControls();
    }

    public static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<SpriteText>().Text;
    }

    // The title of the popup on screen, or null when there is none.
    public static string Popup()
    {
        return PopupManager.Instance != null && PopupManager.Instance.isPopup ? Text("Popup(Clone)/Title") : null;
    }

    public static bool Enabled(string path)
    {
        return GameObject.Find(path).GetComponent<UIButton>().controlIsEnabled;
    }

    // Debug.Log output of the given work.
    public static string Log(Action work)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try { work(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}
