using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for the tests as start/ does: one engine, one game at a time, each test
/// beginning with a fresh engine and a fresh persistent folder.
/// </summary>
public static class GameHost
{
    static GameHost()
    {
        // The tests may run from an output folder outside the clone: the game's Resources are
        // those beside this file.
        Environment.SetEnvironmentVariable("GAME_RESOURCES", Path.GetFullPath(Path.Combine(SourceDir(), "..", "..", "src", "Resources")));
    }

    private static string SourceDir([CallerFilePath] string path = "")
    {
        return Path.GetDirectoryName(path);
    }

    /// <summary>
    /// Runs the program's start, from the first scene to the loaded login scene; with keepSaved
    /// the run reads what the last one saved, as a second launch of the game does.
    /// </summary>
    public static void StartToLogin(bool keepSaved = false)
    {
        // The managers outlive the engine's objects in this one process: the last test's session
        // ends the way the game's logout ends it before a fresh start.
        if (GameModuleManager.GetInstance())
        {
            try
            {
                GameModuleManager.GetInstance().Clear();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        EngineLoop.Reset();
        // A fresh start is a fresh process: the native messages' receiver is made again at the start.
        typeof(MobileUMPSDKManager).GetField("_initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        GameServer.Server.Clock = null;
        if (!keepSaved)
        {
            string dir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("GAME_PERSISTENT_DATA", dir);
        }
        Program.BuildFirstScene();
        RunUntil(() => GameObject.Find("SystemStartup") == null);
    }

    /// <summary>
    /// The program's start to the login scene, then every manager's config loaded.
    /// </summary>
    public static void StartAndLoadConfigs()
    {
        StartToLogin();
        LoadConfigs();
    }

    /// <summary>
    /// Loads every manager's config as the login's config sync does (GameModuleManager.LoadConfigs
    /// on the shipped tables).
    /// </summary>
    public static void LoadConfigs()
    {
        bool done = false;
        GameModuleManager modules = GameModuleManager.GetInstance();
        modules.StartCoroutine(Then(modules.StartCoroutine(modules.LoadConfigs(progress => { })), () => done = true));
        RunUntil(() => done);
    }

    /// <summary>
    /// A prefab (an engine asset, not in the project: a blank template here) holding its script,
    /// as the editor would have made it.
    /// </summary>
    public static T AuthorPrefab<T>(string path) where T : Component
    {
        GameObject prefab = (GameObject)Resources.Load(path);
        T component = prefab.GetComponent<T>();
        return component != null ? component : prefab.AddComponent<T>();
    }

    private static System.Collections.IEnumerator Then(Coroutine wait, Action next)
    {
        yield return wait;
        next();
    }

    /// <summary>
    /// Runs frames until done, giving the server's replies real time (at most 10 s) to arrive.
    /// </summary>
    public static void Await(Func<bool> done, float frameSeconds = 1 / 30f)
    {
        if (frameSeconds > 1 / 30f)
        {
            // The game's time runs faster than real time: the server shares the game's clock, so
            // its replies don't set the game back to real time.
            GameServer.Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
        }
        System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        while (!done() && clock.ElapsedMilliseconds < 10000)
        {
            EngineLoop.RunFrame(frameSeconds);
            System.Threading.Thread.Sleep(2);
        }
        Assert.True(done(), "not reached within 10 s");
    }

    /// <summary>
    /// Runs frames until done; past maxFrames, a reply still on its way gets real time to arrive.
    /// </summary>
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
        Await(done);
    }
}
