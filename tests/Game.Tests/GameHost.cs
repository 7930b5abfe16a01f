using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for the tests as start/ does: one engine, one game at a time, each test
/// beginning with a fresh engine and a fresh persistent folder.
/// </summary>
public static class GameHost
{
    /// <summary>
    /// Runs the program's start, from the first scene to the loaded login scene.
    /// </summary>
    public static void StartToLogin()
    {
        EngineLoop.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir);
        Program.BuildFirstScene();
        RunUntil(() => GameObject.Find("SystemStartup") == null);
    }

    public static void RunUntil(Func<bool> done, int maxFrames = 900)
    {
        for (int i = 0; i < maxFrames; i++)
        {
            if (done())
            {
                return;
            }
            EngineLoop.RunFrame();
        }
        Assert.True(done(), "not reached within " + maxFrames + " frames");
    }
}
