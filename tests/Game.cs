using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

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

    // The level again, on the same data folder: a new run of the game.
    public static void Restart(string level)
    {
        Program.RegisterLevels();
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
}
