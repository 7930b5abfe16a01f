using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Executors;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the host's part for the tests as start/ does: one engine, one game at a time, each test
/// beginning with a fresh engine and a fresh persistent folder; and builds the scene and prefab
/// content (engine assets, not in the project) the tests need.
/// </summary>
public static class GameHost
{
    /// <summary>The real time a server reply is given to arrive.</summary>
    static readonly TimeSpan ReplyTime = TimeSpan.FromMinutes(1);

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
        // The last test's replies are handed back before its engine goes.
        RunUntil(() => !ReplyDue(), 0);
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
        // The managers on the GameManager object (PlayerInfo, RuneManager, TipManager) live for the
        // game's whole run; the fresh start here destroys them, and a new process would not hear
        // their listeners either.
        EngineLoop.Reset();
        // A fresh start is a fresh process: the native messages' receiver is made again at the start.
        typeof(MobileUMPSDKManager).GetField("_initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
        Dictionary<string, Delegate> events = EventNotificationCenter.GetInstance().eventTable;
        foreach (string name in new List<string>(events.Keys))
        {
            foreach (Delegate listener in events[name].GetInvocationList())
            {
                UnityEngine.Object owner = listener.Target as UnityEngine.Object;
                if ((object)owner != null && owner == null)
                {
                    events[name] = Delegate.Remove(events[name], listener);
                }
            }
            if (events[name] == null)
            {
                events.Remove(name);
            }
        }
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
    /// Configs loaded, the scene content every command and reward needs (Scene), a server stand-in
    /// holding the player, the game pointed at it, and the player's profile (with the extra fields
    /// given, after setUp, which may add players and fields) handed to the managers as the login
    /// does ("fetch_player_info").
    /// </summary>
    public static GameServer.Server LogIn(GameServer.Player player, JObject extra = null, Action<GameServer.Server> setUp = null)
    {
        StartToLogin();
        // The managers are plain singletons that outlive a test's engine: they are cleared as the
        // game's logout clears them before the next login loads the configs again.
        GameModuleManager.GetInstance().Clear();
        LoadConfigs();
        var server = new GameServer.Server(0);
        server.Start();
        Scene(server);
        server.players[player.gpId] = player;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        if (setUp != null)
        {
            setUp(server);
        }
        JObject profile = player.Profile();
        if (extra != null)
        {
            profile.Merge(extra);
        }
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(profile.ToString()));
        return server;
    }

    /// <summary>
    /// What the scenes hold for commands and rewards, and the game's server address (the SLB's)
    /// pointing at the stand-in: the first scene's signing keys (scene data; the stand-in does not
    /// check the sign), the main scene's item-group ranges, the loading mask, the
    /// reward tip panel and its line.
    /// </summary>
    public static void Scene(GameServer.Server server)
    {
        if (SeekletManager.GetInstance() == null)
        {
            var keys = new GameObject("SeekletManager");
            keys.SetActive(false);
            keys.AddComponent<SeekletManager>().ysArray = new[] { new SeekletManager.SeekletPair { keyName = "cryptSign", value = "test" } };
            UnityEngine.Object.DontDestroyOnLoad(keys);
            keys.SetActive(true);
        }
        if (GameObject.Find("KnapsackTools") == null)
        {
            // Inspector data: equipment ids 5xxxx as in GameConfigEquip, cards 42xxx as in KnapsackType.
            var tools = new GameObject("KnapsackTools");
            tools.SetActive(false);
            tools.AddComponent<KnapsackTools>().Group = new List<KnapsackGroup>
            {
                new KnapsackGroup { type = KnapGroup.Equip, id = 50000, maxId = 59999 },
                new KnapsackGroup { type = KnapGroup.Card, id = 42001, maxId = 42003 },
            };
            UnityEngine.Object.DontDestroyOnLoad(tools);
            tools.SetActive(true);
        }
        AuthorPrefab<UIPanel>("Prefab/LoadingMaskLayer");
        AuthorPrefab<LoadingMaskLayerController>("Prefab/LoadingMaskLayer");
        AuthorTipPanel();
        AuthorTipLine();
        if (server != null)
        {
            PlatformMetaData.Instance.topSLBPort = server.Port;
        }
    }

    /// <summary>The reward tip panel every server reward shows, as its prefab holds it.</summary>
    public static WeakTip AuthorTipPanel()
    {
        AuthorPrefab<UIPanel>("GuiPrefab/Tip/TipPanel");
        WeakTip tip = AuthorPrefab<WeakTip>("GuiPrefab/Tip/TipPanel");
        if (tip.mOffsetTop == null)
        {
            Fill(tip, 0);
            tip.mOffsetTop.AddComponent<UIGrid>();
        }
        return tip;
    }

    /// <summary>The line a weak tip shows, as its prefab holds it.</summary>
    public static TipChildController AuthorTipLine()
    {
        AuthorPrefab<UIPanel>("GuiPrefab/Tip/TipChild");
        AuthorPrefab<TipOpenAnim>("GuiPrefab/Tip/TipChild");
        TipChildController line = AuthorPrefab<TipChildController>("GuiPrefab/Tip/TipChild");
        if (line.mContent == null)
        {
            Fill(line, 0);
        }
        return line;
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

    /// <summary>A prefab holding the given scripts, each with its parts (Fill).</summary>
    public static GameObject AuthorPrefab(string path, params Type[] scripts)
    {
        var prefab = (GameObject)Resources.Load(path);
        foreach (Type type in scripts)
        {
            if (Array.Find(prefab.GetComponents<Component>(), c => c.GetType() == type) == null)
            {
                Fill(prefab.AddComponent(type));
            }
        }
        return prefab;
    }

    /// <summary>
    /// A panel prefab as the code expects it: the panel script on the root with its UIComponent,
    /// its parts filled with each object carrying a label, as the buttons do.
    /// </summary>
    public static T AuthorPanel<T>(string path) where T : MonoBehaviour
    {
        var prefab = (GameObject)Resources.Load(path);
        T panel = prefab.GetComponent<T>();
        if (panel == null)
        {
            prefab.AddComponent<UIComponent>();
            panel = prefab.AddComponent<T>();
            Fill(panel, 1, true);
        }
        return panel;
    }

    /// <summary>A new object under the parent (a part of a prefab or of a scene object).</summary>
    public static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Gives a scene or prefab script its unset public parts, as the editor's references hold them:
    /// each object a child of its own (carrying a label, with labelled), each array of objects as many
    /// children, each engine or widget component a child holding it, the game's own serializable
    /// data made and filled; the game's scripts in fields are made and filled depth levels down.
    /// </summary>
    public static T Fill<T>(T component, int depth = 1, bool labelled = false) where T : Component
    {
        Fill(component, component.gameObject, depth, labelled);
        return component;
    }

    public static void Fill(object owner, GameObject go, int depth = 1, bool labelled = false)
    {
        Assembly game = typeof(GameManager).Assembly;
        foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
        {
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)))
            {
                continue;
            }
            Type type = field.FieldType;
            object value = field.GetValue(owner);
            if (value is UnityEngine.Object ? (bool)(UnityEngine.Object)value : value != null && !(value is GameObject[]))
            {
                continue;
            }
            if (type == typeof(GameObject))
            {
                GameObject child = Child(go, field.Name);
                if (labelled)
                {
                    child.AddComponent<UILabel>();
                }
                field.SetValue(owner, child);
            }
            else if (type == typeof(GameObject[]))
            {
                var array = (GameObject[])value ?? new GameObject[2];
                for (int i = 0; i < array.Length; i++)
                {
                    array[i] = array[i] ?? Child(go, field.Name + i);
                }
                field.SetValue(owner, array);
            }
            else if (type == typeof(Transform))
            {
                field.SetValue(owner, Child(go, field.Name).transform);
            }
            else if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && (type.Assembly != game || depth > 0))
            {
                Component sub = Child(go, field.Name).AddComponent(type);
                field.SetValue(owner, sub);
                if (type.Assembly == game)
                {
                    Fill(sub, sub.gameObject, depth - 1, labelled);
                }
            }
            else if (type.IsClass && type.Assembly == game && !type.IsAbstract && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object part = Activator.CreateInstance(type);
                Fill(part, Child(go, field.Name), depth, labelled);
                field.SetValue(owner, part);
            }
        }
    }

    private static System.Collections.IEnumerator Then(Coroutine wait, Action next)
    {
        yield return wait;
        next();
    }

    /// <summary>True while a command sent to the server has not had its reply handled.</summary>
    private static bool ReplyDue()
    {
        return ExecutionManager.GetInstance().HasTask() || AsyncExecutionManager.GetInstance().HasTask();
    }

    /// <summary>
    /// Runs frames of frameSeconds each until done, at most maxFrames of them. While a command is
    /// out, the game's clock stands still and the reply gets real time (a minute) to come back, so a
    /// reply comes at the same game time on any machine; past maxFrames, a reply still to come
    /// gets real time too. With frames longer than the default the server shares the game's clock,
    /// so its replies don't set the game back to real time.
    /// </summary>
    public static void RunUntil(Func<bool> done, int maxFrames = 900, float frameSeconds = EngineLoop.DefaultDelta)
    {
        if (frameSeconds > EngineLoop.DefaultDelta)
        {
            GameServer.Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
        }
        var waited = new System.Diagnostics.Stopwatch();
        int frames = 0;
        while (!done())
        {
            if (frames < maxFrames && !ReplyDue())
            {
                EngineLoop.RunFrame(frameSeconds);
                frames++;
                waited.Reset();
                continue;
            }
            Assert.True(waited.Elapsed < ReplyTime, frames < maxFrames ? "no reply within a minute" : "not reached within " + maxFrames + " frames");
            waited.Start();
            System.Threading.Thread.Yield();
            EngineLoop.RunFrame(0f);
        }
    }

    /// <summary>Runs frames until a server's reply has done what is awaited (RunUntil).</summary>
    public static void Await(Func<bool> done)
    {
        RunUntil(done);
    }

    /// <summary>Runs the game a second a frame, for at most maxSeconds, until the condition holds.</summary>
    public static void RunGameTimeUntil(Func<bool> done, int maxSeconds = 3600)
    {
        RunUntil(done, maxSeconds, 1f);
    }
}
