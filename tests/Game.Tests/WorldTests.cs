using System;
using System.Collections.Generic;
using BehaviorTree;
using QuavaNix;
using UnityEngine;
using UnityEngine.UI;
using VirtualHospitalManagerSystem;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// The main scene's map as the scene holds it: the canvas object "Canvas/QuavaNix" with the
    /// map manager and its layer nodes, the hospital system and the behaviour message centre,
    /// entered after the configs are loaded and the player's data has come (plots 1 and 3 open, with
    /// the profile's fields given).
    /// </summary>
    internal static QuavaNixObjManager EnterMap(Action loggedIn = null, Newtonsoft.Json.Linq.JObject profile = null)
    {
        GameHost.StartAndLoadConfigs();
        // What the login sets before the map is entered (a test's server address).
        if (loggedIn != null)
        {
            loggedIn();
        }
        GameHost.Scene(null);
        // The player's profile as the login answer brings it: an empty hospital on plots 1 and 3, the
        // day's reset due tomorrow.
        var data = Newtonsoft.Json.Linq.JObject.Parse("{\"plotsInfo\":[1,3],\"buildingInfo\":[],\"nextResetTime\":" + (DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 86400) + "}");
        if (profile != null)
        {
            data.Merge(profile);
        }
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse(data.ToString()));
        return MainSceneContent();
    }

    /// <summary>
    /// The main scene's own objects, once the player's data has come: the hospital system, the map
    /// with its layers, the elites' prefabs and the scalper.
    /// </summary>
    internal static QuavaNixObjManager MainSceneContent()
    {
        var systems = new GameObject("HospitalSystem");
        systems.AddComponent<NetHeartBeatManager>();
        systems.AddComponent<HospitalManagerSystem>();
        systems.AddComponent<BehaviorMessageCenter>();
        EngineLoop.RunFrame();
        var canvas = new GameObject("Canvas");
        var mapGo = new GameObject("QuavaNix");
        mapGo.transform.SetParent(canvas.transform);
        // The elites waiting for hire (GameConfigWorker's isElite rows) are made from their prefabs.
        FlashMan elite = ClerkPrefab<FlashMan>(21011);
        if (elite.flashEffect == null)
        {
            elite.flashEffect = GameHost.Child(elite.gameObject, "Flash").AddComponent<Anim2DController>();
        }
        ClerkPrefab<ZenJustice>(21010);
        ClerkPrefab<HuaTuo>(21012);
        ClerkPrefab<Chopper>(21013);
        ClerkPrefab<FlorenceNightingale>(22014);
        ClerkPrefab<Oriana>(22015);
        ClerkPrefab<Mercy>(22016);
        ClerkPrefab<Ailsa>(23023);
        var map = MapManager(mapGo);
        GameHost.Child(mapGo, "BuildingFuncTip").AddComponent<BuildingFuncTipController>();
        // The scalper stands in the scene from the start.
        var scalper = new GameObject("Scalper");
        scalper.SetActive(false);
        scalper.transform.SetParent(map.objParent);
        scalper.AddComponent<Scalper>().objType = QuavaNixObjType.Scalper;
        GameHost.Child(scalper, "Body").AddComponent<Anim2DController>();
        scalper.SetActive(true);
        EngineLoop.RunFrames(2);
        return map;
    }

    /// <summary>The map manager with its layer nodes, as the main scene holds it.</summary>
    internal static QuavaNixObjManager MapManager(GameObject mapGo)
    {
        var map = mapGo.AddComponent<QuavaNixObjManager>();
        map.cameraParent = (RectTransform)GameHost.Child(mapGo, "Camera").transform;
        map.underParent = (RectTransform)GameHost.Child(mapGo, "Under").transform;
        map.shadowParent = (RectTransform)GameHost.Child(mapGo, "Shadow").transform;
        map.objParent = (RectTransform)GameHost.Child(mapGo, "Obj").transform;
        map.objTopParent = (RectTransform)GameHost.Child(mapGo, "ObjTop").transform;
        map.bgGrid = GameHost.Child(mapGo, "Bg").AddComponent<GridLayoutGroup>();
        map.lineObj = GameHost.Child(mapGo, "Line");
        map.cheatLabel = GameHost.Child(mapGo, "Cheat");
        map.mapCamera = GameHost.Child(mapGo, "MapCamera").AddComponent<Camera>();
        map.uiCamera = GameHost.Child(mapGo, "UICamera").AddComponent<Camera>();
        map.bgList = new List<Image>();
        map.wallList = new List<Image>();
        map.simple3DList = new List<Simple3DEffect>();
        return map;
    }

    /// <summary>The bubble a fixed building's tip shows once its level is reached, as its prefab holds it.</summary>
    internal static void FuncTipPrefab()
    {
        BuildingFuncTipItem item = GameHost.AuthorPrefab<BuildingFuncTipItem>("QuavaNixObj/BuildingFuncTip");
        if (item.title == null)
        {
            GameHost.Fill(item);
        }
    }

    /// <summary>
    /// Prefabs are engine assets, not in the project: a loaded prefab is a blank template, so the
    /// parts the game's creation code reads are put on it here, as the asset holds them.
    /// </summary>
    internal static T Prefab<T>(string path, QuavaNixObjType type) where T : QuavaNixCreature
    {
        var prefab = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + path);
        T obj = prefab.GetComponent<T>();
        if (obj == null)
        {
            obj = prefab.AddComponent<T>();
            obj.objType = type;
            GameHost.Child(prefab, "Body").AddComponent<Image>().gameObject.AddComponent<Anim2DController>();
        }
        return obj;
    }

    /// <summary>A clerk's prefab "Clerk/&lt;id&gt;" with the parts a clerk on the map shows.</summary>
    internal static T ClerkPrefab<T>(int id) where T : QuavaNixClerk
    {
        T clerk = Prefab<T>("Clerk/" + id, (QuavaNixObjType)id);
        if (clerk.skillEffect == null)
        {
            clerk.dragPointTip = GameHost.Child(clerk.gameObject, "DragTip").AddComponent<Image>();
            clerk.dragPointRedTip = GameHost.Child(clerk.gameObject, "DragRedTip").AddComponent<Image>();
            clerk.bottomLight = GameHost.Child(clerk.gameObject, "BottomLight");
            clerk.arrowGo = GameHost.Child(clerk.gameObject, "Arrow");
            clerk.skillEffect = GameHost.Child(clerk.gameObject, "Skill").AddComponent<Anim2DController>();
            clerk.energyEffect = GameHost.Child(clerk.gameObject, "Energy").AddComponent<Anim2DController>();
        }
        return clerk;
    }

    /// <summary>
    /// The patient prefab "Patient/&lt;type&gt;": its before- and after-cure images (each animated),
    /// the cured effect and the second-level icon.
    /// </summary>
    static void PatientPrefab(QuavaNixObjType type)
    {
        var patient = Prefab<QuavaNixPatient>("Patient/" + (int)type, type);
        if (patient.beforeCured == null)
        {
            patient.beforeCured = patient.GetComponentInChildren<Image>(true);
            patient.afterCured = GameHost.Child(patient.gameObject, "After").AddComponent<Image>();
            patient.afterCured.gameObject.AddComponent<Anim2DController>();
            patient.afterCured.gameObject.SetActive(false);
            patient.effect = GameHost.Child(patient.gameObject, "Effect");
            patient.secondTypeIcon = GameHost.Child(patient.gameObject, "SecondType");
        }
    }

    /// <summary>
    /// A patient arriving through PatientManager (the managers are static, so earlier tests' patients
    /// may still be listed).
    /// </summary>
    internal static QuavaNixPatient NewPatient(QuavaNixObjType type)
    {
        PatientPrefab(type);
        PatientManager patients = PatientManager.GetInstance();
        var before = new HashSet<string>(patients.GetPatientUIdList());
        patients.CreateAPatient(type);
        return patients.GetPatientInfoByUid(patients.GetPatientUIdList().Find(id => !before.Contains(id))).patient;
    }

    [Fact]
    public void ArrivingPatientWalksAFoundPathToItsStrollTarget()
    {
        EnterMap();
        QuavaNixPatient patient = NewPatient((QuavaNixObjType)31001);
        Vector2i born = patient.gridPos;
        Assert.Contains(born, new[] { new Vector2i(-3, -10), new Vector2i(132, -10), new Vector2i(121, 115) });

        // No department is built, so the tree falls back to strolling: a target in an unlocked
        // area, reached along an A* path of neighbouring open cells.
        GameHost.RunUntil(() => patient.curMove != null, 10);
        Assert.Equal(BehaviorType.Stroll, patient.mainAI.currentState);
        List<Vector2> path = new List<Vector2>(patient.curMove.pathList);
        Vector2i target = path[path.Count - 1];
        Assert.Equal(born, (Vector2i)path[0]);
        Assert.Contains(QuavaNixDataManager.instance.CheckPosArea(target), new[] { 1, 3 });
        for (int i = 1; i < path.Count; i++)
        {
            Vector2i step = (Vector2i)path[i] - (Vector2i)path[i - 1];
            Assert.True(Math.Abs(step.x) <= 1 && Math.Abs(step.y) <= 1 && QuavaNixDataManager.instance.IsCanPathThrough(path[i]));
        }
        GameHost.RunUntil(() => patient.gridPos == target, 20000);
        Assert.Equal(QuavaNixObjState.Stroll, patient.data.currentState);
    }

    [Fact]
    public void PatientDoneWithItsRouteGoesHomeByTheNearestExitAndTakesNoOtherOrder()
    {
        EnterMap();
        QuavaNixPatient patient = NewPatient((QuavaNixObjType)31001);
        GameHost.RunUntil(() => patient.curMove != null && patient.curMove.pathIndex > 3, 200);

        // Past its last building the patient is sent home: the stroll is dropped for the exit chain.
        patient._currentProcess = patient.data.config.buildIds.Count;
        patient.CheckNext();
        Assert.Equal(BehaviorType.Destroy, patient.mainAI.currentState);
        Assert.Equal(BehaviorType.GetNearestExit, patient.mainAI.behavior);
        Vector2i exit = QuavaNixDataManager.instance.GetNearestExit(patient.gridPos);

        // The way home takes no later order; the next frames end the stroll's walk and start
        // the walk to the exit.
        Assert.False(patient.mainAI.HandleMessage(new BehaviorMessageData(BehaviorMsgType.YOU_DIE)));
        EngineLoop.RunFrames(2);
        Assert.Equal(BehaviorType.Destroy, patient.mainAI.currentState);
        Assert.True(exit == (Vector2i)patient.curMove.pathList[patient.curMove.pathList.Count - 1], exit + " " + patient.gridPos + " " + string.Join(" ", patient.curMove.pathList));
        Vector2i last = patient.gridPos;
        GameHost.RunUntil(() =>
        {
            if (patient == null)
            {
                return true;
            }
            last = patient.gridPos;
            return false;
        }, 20000);
        Assert.Equal(exit, last);
    }

    [Fact]
    public void MapPositionsConvertBetweenScreenMapAndParentGrids()
    {
        QuavaNixObjManager map = EnterMap();
        map.ChangeCameraSize(0.5f);
        map.SetCameraPos(new Vector2(300f, 200f));
        foreach (Vector2 pos in new[] { new Vector2(0f, 0f), new Vector2(10.5f, 20.25f), new Vector2(-3f, -10f), new Vector2(121f, 115f) })
        {
            Vector2 back = QuavaNixUtility.ExchangeScreenPosToMinomexPos(QuavaNixUtility.ExchangeMinomexPosToScreenPos(pos));
            Assert.True(Vector2.Distance(pos, back) < 0.01f, pos + " came back as " + back);
        }

        // A map object stands on the nearest cell; a grid inside it counts from that cell.
        PatientPrefab((QuavaNixObjType)31001);
        QuavaNixObj obj = QuavaNixUtility.CreateObj("Patient/31001", map.objParent, new Vector2(5.4f, 2.5f));
        Assert.Equal(new Vector2i(5, 3), obj.gridPos);
        Assert.Equal(new Vector2i(6, 4), QuavaNixUtility.ExchangeAGridPosToBGridPos(obj, map, new Vector2i(1, 1)));
        Assert.Equal(new Vector2i(1, 1), QuavaNixUtility.ExchangeAGridPosToBGridPos(map, obj, new Vector2i(6, 4)));
        Assert.Equal(new Vector2(1.5f, -1f), QuavaNixUtility.ExchangeAMinomexPosToBMinomexPos(map, obj, new Vector2(6.5f, 2f)));
    }

    /// <summary>
    /// The walkable table (PathCode) holds the laid-out areas' floors and the way to the exits: a
    /// patient born at any exit walks its found path on open cells and never on a locked area's
    /// floor (areas 1 and 3 open).
    /// </summary>
    [Fact]
    public void ArrivingPatientsWalkOnlyTheWayAndTheFloorOfUnlockedAreas()
    {
        EnterMap();
        var exits = new HashSet<Vector2i>();
        for (int i = 0; i < 60 && exits.Count < 3; i++)
        {
            QuavaNixPatient patient = NewPatient((QuavaNixObjType)31001);
            GameHost.RunUntil(() => patient.curMove != null && patient.curMove.pathList != null, 10);
            exits.Add(patient.gridPos);
            foreach (Vector2 cell in patient.curMove.pathList)
            {
                Assert.True(QuavaNixDataManager.instance.IsCanPathThrough(cell), cell + " is not open");
                foreach (int locked in new[] { 2, 4, 5, 6 })
                {
                    Assert.DoesNotContain((Vector2i)cell, QuavaNixDataManager.instance.GetAvailablePathSet(locked));
                }
            }
        }
        Assert.Equal(3, exits.Count);
    }
}
