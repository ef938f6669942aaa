// The start: does the engine's part for the game. It registers the level table, runs frames in real time
// until Application.Quit, and reads device input from standard input, one line each (see README).
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// The level Main starts when no command-line argument is given.
    /// </summary>
    public const string FirstLevel = "Bootstrap";

    // Level name -> the prefabs (under Assets/, without ".json") that the level holds.
    public static void RegisterLevels()
    {
        Engine.AddLevel("Bootstrap", "Levels/Bootstrap/ProgressControl", "Levels/Bootstrap/Bootstrapper");
        Engine.AddLevel("Main", "Levels/Main/GameManagerSpawner", "Levels/Main/GameObjectPoolSpawner", "Levels/Main/LocaleManagerSpawner");
        // Awake runs as each prefab is built: SceneManager's needs the cameras and "Music" before it.
        Engine.AddLevel("Base", "Levels/Base/MainCamera", "Levels/Base/UICamera", "Levels/Base/Music", "Levels/Base/SceneManager",
            "Levels/Base/PopupManager", "Levels/Base/ShopMenu", "Levels/Base/HUD", "Levels/Base/QuestManager", "Levels/Base/TutorialManager",
            "Levels/Base/FriendsMenu", "Levels/Base/SocialMenu", "Levels/Base/NonUIHitManager", "Levels/Base/VisitorManager",
            "Levels/Base/GServeManager", "Levels/Base/TapjoyInterface", "Levels/Base/AdColonyController", "Levels/Base/AdManager");
        Engine.AddLevel("TESTGServer", "Levels/TESTGServer/TESTGServer");
        Engine.AddLevel("TESTLoginFlow", "Levels/TESTLoginFlow/TESTLoginFlow");
        Engine.AddLevel("TestIAPScript", "Levels/TestIAPScript/TestIAPScript");
        Engine.AddLevel("SomeUIScript", "Levels/SomeUIScript/SomeUIScript");
        Engine.AddLevel("GGNControllerScript", "Levels/GGNControllerScript/GGNControllerScript");
    }

    public static int Main(string[] args)
    {
        RegisterLevels();
        // The first command-line argument, if any, names the starting level, for example "Main".
        Engine.Begin(args.Length > 0 ? args[0] : FirstLevel);

        // A background thread cannot keep the process alive, so a ReadLine still blocked on input
        // does not stop Main from returning.
        Thread reader = new Thread(ReadInput) { IsBackground = true };
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double last = 0;
        // Each frame gets the real seconds since the previous one; with the 15 ms sleep, a frame
        // at 0.031 s after one at 0.015 s gets a delta of 0.016.
        while (Engine.Running)
        {
            double now = clock.Elapsed.TotalSeconds;
            Engine.Frame((float)(now - last));
            last = now;
            Thread.Sleep(15);
        }
        return 0;
    }

    private static void ReadInput()
    {
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            // Splitting into at most two parts keeps the number of "wait 1.5" whole; the wait
            // sleeps only this reader thread, delaying later lines while frames keep running.
            string[] words = line.Trim().Split(' ', 2);
            if (words[0] == "wait" && words.Length > 1)
            {
                Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], CultureInfo.InvariantCulture)));
                continue;
            }
            // line is declared outside the loop and reassigned on each pass, so the lambda
            // captures this copy to see this line's text.
            string input = line;
            Engine.Post(() => Input(input));
        }
        // When input ends, quitting is posted to the engine the same way as the input lines, so
        // the frame loop in Main stops and it returns 0.
        Engine.Post(Application.Quit);
    }

    // One line of device input, as the start reads it; tests call it the same way.
    public static void Input(string line)
    {
        string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return;
        // rest is everything after the command word, used as a control path, key, click or typed
        // text.
        string rest = line.Trim().Substring(words[0].Length).Trim();
        // Every word is parsed, the command word included, so n[0] is NaN and numbers start at
        // n[1]; "tap 10 20" gives NaN, 10, 20.
        float[] n = Array.ConvertAll(words, w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN);
        switch (words[0])
        {
            case "tap":
                // Exactly two numbers mean a screen point; anything else is taken as a GameObject
                // path for UIManager.Tap.
                if (words.Length == 3 && !float.IsNaN(n[1]) && !float.IsNaN(n[2]))
                    Device.Tap(n[1], n[2]);
                else if (!UIManager.Tap(rest))
                    Console.WriteLine("no enabled control at " + rest);
                break;
            // drag and pinch read four values from n[1] to n[4]; a word that is not a number
            // arrives as NaN.
            case "drag": Device.Drag(n[1], n[2], n[3], n[4]); break;
            case "pinch": Device.Pinch(n[1], n[2], n[3], n[4]); break;
            case "key": Device.Key(rest); break;
            case "click": Device.Click(rest); break;
            case "type": Device.Type(rest); break;
            case "pause": Engine.Pause(true); break;
            case "resume": Engine.Pause(false); break;
            case "screen": Console.Write(Device.DescribeGUI() + UIManager.DescribeControls()); break;
            case "quit": Application.Quit(); break;
            default: Console.WriteLine("unknown input: " + line); break;
        }
    }
}
