using System.Collections.Generic;
using System.Reflection;
using BehaviorTree;
using QuavaNix;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Job 16, hospital events, on the map the world tests build.
/// </summary>
public class HospitalEventTests
{
    [Fact]
    public void StrollingPatientDropsLitterThatBlocksBuildingUntilItIsCleaned()
    {
        WorldTests.EnterMap();
        // The litter prefab "Building/16000": the Garbage with its image.
        var litter = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Building/16000");
        if (litter.GetComponent<Garbage>() == null)
        {
            litter.AddComponent<Garbage>().objType = QuavaNixObjType.Garbage;
            litter.GetComponent<Garbage>().garbageImage = GameHost.Child(litter, "Image").AddComponent<Image>();
        }
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);

        // Every rubbishTime seconds on open ground the patient may drop litter where it stands.
        GameHost.RunUntil(() => QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) != null, 30000);
        var garbage = (Garbage)QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage)[0];
        Assert.Equal(QuavaNixObjState.Normal, garbage.data.currentState);
        Assert.True(QuavaNixDataManager.instance.CheckPosIsAble(garbage.gridPos));
        Assert.False(QuavaNixDataManager.instance.SimpleCheckCanBuild(garbage));

        // The cleaner's work ends in the Delete state: the litter leaves the map.
        garbage.data.UpdateState(QuavaNixObjState.Delete);
        EngineLoop.RunFrames(2);
        Assert.True(garbage == null);
        Assert.Null(QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage));
    }

    /// <summary>
    /// A server building's prefab: its working and disabled looks and its repair button.
    /// </summary>
    static void ServerBuildingPrefab(int id)
    {
        var prefab = Resources.Load<GameObject>(QuavaNixUtility.MY_RESOURCE_PATH + "Building/" + id);
        if (prefab.GetComponent<ServerBuilding>() == null)
        {
            GameHost.Fill(prefab.AddComponent<ServerBuilding>()).objType = (QuavaNixObjType)id;
        }
    }

    static JsonValue Placed(string buildId, int configId, int x, int life)
    {
        return JsonValue.Parse("{\"buildId\":\"" + buildId + "\",\"configId\":" + configId + ",\"isCollect\":0,\"isCompleted\":1,\"buildEndTime\":0,"
            + "\"position\":{\"x\":" + x + ",\"y\":20},\"info\":{\"level\":0,\"levelUpEndTime\":0,\"life\":" + life + ",\"updateTime\":0}}");
    }

    /// <summary>
    /// A wishing tree gives green and a bath warmth (GameConfigBuildingInfo's stateValue) while in
    /// service; the state bar level is 1 + value / (patients * coefficient), at most 4. A building
    /// whose service time runs out stops giving it until repaired; one deleted gives it no more.
    /// </summary>
    [Fact]
    public void TreesAndBathsGiveGreenAndWarmthWhileInService()
    {
        WorldTests.EnterMap();
        // The managers hold the previous session's hospital until the return to the login clears them.
        StateManager.GetInstance().ClearData();
        PatientManager.GetInstance().ClearData();
        if (QuavaNixHUDManager.instance == null)
        {
            var hud = new GameObject("HUD");
            hud.SetActive(false);
            GameHost.Fill(hud.AddComponent<QuavaNixHUDManager>());
            hud.SetActive(true);
        }
        ServerBuildingPrefab(14201);
        ServerBuildingPrefab(14301);
        JsonValue buildings = JsonValue.Array();
        buildings.Add(Placed("tree", 14201, 20, 100));
        buildings.Add(Placed("bath", 14301, 30, 1));
        buildings.Add(Placed("oldTree", 14201, 40, 0));
        BuildingManager.GetInstance().ResetBuildingInfoJson(buildings, JsonValue.Array());
        BuildingManager.GetInstance().InitNetBuilding();
        EngineLoop.RunFrame();
        StateManager states = StateManager.GetInstance();
        Assert.Equal(1f, states.green);
        Assert.Equal(20f, states.warm);
        Assert.Equal(QuavaNixObjState.Disable, BuildingManager.GetInstance().GetMyBuildingInfo("oldTree").currentState);
        // With no patients any green is the top level.
        Assert.Equal(4, states.GetStateByType(BuildType.TreeBuild));
        WorldTests.NewPatient((QuavaNixObjType)31001);
        WorldTests.NewPatient((QuavaNixObjType)31001);
        // Two patients at coefficient 0.5: green 1 gives 1 + 1 = 2; warmth 20 gives 21, capped at 4.
        Assert.Equal(2, states.GetStateByType(BuildType.TreeBuild));
        Assert.Equal(4, states.GetStateByType(BuildType.WarmBuild));

        // The bath's second of service runs out: its warmth goes, and the repair prompt shows.
        var bath = (ServerBuildingInfo)BuildingManager.GetInstance().GetMyBuildingInfo("bath");
        GameHost.RunUntil(() => bath.currentState == QuavaNixObjState.Disable, 200);
        Assert.Equal(0f, states.warm);
        Assert.True(states.IsShowTips());
        Assert.Equal(2, states.GetFixBuild().Count);
        // The repair answer (coins charged, with the reward tip) puts it back in service.
        GameHost.AuthorTipPanel();
        states.UpdateBuild(JsonValue.Parse("{\"updateBuildingInfo\":[{\"buildId\":\"bath\",\"info\":{\"life\":600,\"updateTime\":0}}]}"));
        Assert.Equal(20f, states.warm);
        Assert.Equal(600f, bath.serverTimeCd);

        // The tree deleted: its green is taken off once, and a second stop changes nothing.
        var tree = (ServerBuildingInfo)BuildingManager.GetInstance().GetMyBuildingInfo("tree");
        states.DelInfo(tree);
        states.UpdateInfo(tree, false);
        Assert.Equal(0f, states.green);
        Assert.Equal(1, states.GetStateByType(BuildType.TreeBuild));
    }

    /// <summary>
    /// The troublemaker (BadGuy, 31011) counts down on open ground and, on most rolls, sets a fire
    /// where it stands (the hint 3 shown). The fire does not block the way; clicked, it is put out
    /// for the length of its quench animation and leaves; one left alone burns out after
    /// flameBurningTime.
    /// </summary>
    [Fact]
    public void TroublemakerSetsFiresThatArePutOutOrBurnOut()
    {
        WorldTests.EnterMap();
        BadGuy prefabGuy = WorldTests.Prefab<BadGuy>("Patient/31011", QuavaNixObjType.BadGuy);
        if (prefabGuy.fireObj == null)
        {
            prefabGuy.fireObj = GameHost.Child(prefabGuy.gameObject, "FireTip");
            prefabGuy.fireTime = GameHost.Child(prefabGuy.gameObject, "FireTime").AddComponent<Text>();
        }
        var firePrefab = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Building/16001");
        if (firePrefab.GetComponent<Fire>() == null)
        {
            Fire prefabFire = firePrefab.AddComponent<Fire>();
            prefabFire.objType = QuavaNixObjType.Fire;
            prefabFire.topBtn = GameHost.Child(firePrefab, "Top");
            prefabFire.quenchFire = GameHost.Child(firePrefab, "Quench").AddComponent<Anim2DController>();
            var quench = new Anim2DData { state = Anim2DState.Action, frameTime = 0.1f };
            quench.frameImage.AddRange(new Sprite[12]);
            prefabFire.quenchFire.animList = new List<Anim2DData> { quench };
        }
        var hints = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int>("show_point_out", hints.Add);
        WorldTests.NewPatient(QuavaNixObjType.BadGuy);

        GameHost.RunUntil(() => QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Fire) != null, 30000);
        var fire = (Fire)QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Fire)[0];
        Assert.Contains(3, hints);
        Assert.True(QuavaNixDataManager.instance.HasFire(fire.gridPos));
        Assert.True(QuavaNixDataManager.instance.IsCanPathThrough(fire.gridPos));

        // Clicked: 12 frames of 0.1 s put it out; a second click meanwhile changes nothing.
        fire.topBtn.GetComponent<QuavaNixEventListener>().onClick(fire.topBtn);
        Assert.True(fire._isDeleting);
        Assert.False(QuavaNixDataManager.instance.HasFire(fire.gridPos));
        fire.topBtn.GetComponent<QuavaNixEventListener>().onClick(fire.topBtn);
        EngineLoop.RunFrames(30);
        Assert.True(fire != null);
        EngineLoop.RunFrames(10);
        Assert.True(fire == null);

        // The next fire, left alone, is gone flameBurningTime (60 s) after it started.
        GameHost.RunUntil(() => QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Fire) != null, 30000);
        fire = (Fire)QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Fire)[0];
        Vector2i burnt = fire.gridPos;
        EngineLoop.RunFrames(59 * 30);
        Assert.True(fire != null);
        EngineLoop.RunFrames(31);
        Assert.True(fire == null);
        Assert.False(QuavaNixDataManager.instance.HasFire(burnt));
        EventNotificationCenter.GetInstance().RemoveListener<int>("show_point_out", hints.Add);
    }

    /// <summary>
    /// The inspector's visit as the car brings it: the car drives in and lays the carpet, the
    /// inspector walks four rounds, judging greenery, warmth, litter and idle patients (a good or
    /// bad reaction each; with no patients the last is skipped), hands in its score, walks back
    /// and leaves; the carpet rolls up and the car drives off.
    /// </summary>
    [Fact]
    public void InspectorJudgesFourThingsThenLeavesWithCarpetAndCar()
    {
        WorldTests.EnterMap();
        PatientManager.GetInstance().ClearData();
        StateManager.GetInstance().ClearData();
        var server = new GameServer.Server(0);
        server.Start();
        PlatformMetaData.Instance.topSLBPort = server.Port;
        SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        // The map's first commands went out before there was a server: the player confirms the
        // retry dialog (its prefab is not in the project), which sends the waiting one again.
        var waiting = (Queue<SocketNetCommand>)typeof(SocketManager).GetField("commands", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(SocketManager.GetInstance());
        if (waiting.Count > 0)
        {
            waiting.Peek().SendAgain(null);
        }
        GameHost.AuthorTipPanel();
        var result = (GameObject)Resources.Load(InspectorResultController.OBJ_PATH);
        if (result.GetComponent<InspectorResultController>() == null)
        {
            GameHost.Fill(result.AddComponent<InspectorResultController>());
        }
        var carPrefab = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Others/InspectorCar");
        if (carPrefab.GetComponent<InspectorCar>() == null)
        {
            GameHost.Fill(carPrefab.AddComponent<InspectorCar>()).objType = QuavaNixObjType.None;
            var carpet = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Carpet");
            GameHost.Fill(carpet.AddComponent<InspectorCarpet>());
            Inspector prefab = WorldTests.Prefab<Inspector>("Others/Inspector", QuavaNixObjType.Inspector);
            prefab.headTip.gameObject = GameHost.Child(prefab.gameObject, "HeadTip");
            prefab.headTip.anim2DCtrl = prefab.headTip.gameObject.AddComponent<Anim2DController>();
        }
        InspectorCar.Create(false);
        GameHost.RunUntil(() => GameObject.Find("Inspector") != null, 300);
        var inspector = GameObject.Find("Inspector").GetComponent<Inspector>();
        Assert.NotNull(InspectorCarpet.instance);
        Assert.True(Inspector.isStartCalculate);
        Assert.False(Inspector.CreateInspector());

        var reactions = new List<Anim2DState>();
        bool reacting = false;
        GameHost.RunUntil(() =>
        {
            if (inspector.isExamAnim && !reacting)
            {
                reactions.Add(inspector.headTip.anim2DCtrl.currentState);
            }
            reacting = inspector.isExamAnim;
            return inspector.mainAI.currentState == BehaviorType.Destroy;
        }, 60000);
        // No trees or baths: greenery and warmth are judged bad; no litter is good.
        Assert.Equal(new[] { Anim2DState.ActionLeft, Anim2DState.ActionLeft, Anim2DState.ActionRight }, reactions);
        Assert.False(Inspector.isStartCalculate);
        // The score handed in: a quarter of greenery's and warmth's 2 each (level 1), litter's full 2,
        // none for cures, the full 1 for no deaths and 2 for no one leaving: 6.0, shown on the result
        // and added to the hospital's extra score.
        GameHost.RunUntil(() => OverviewManager.GetInstance().GetOverviewInfo().extraScore_ == 6, 300);
        InspectorResultController shown = GameObject.Find(result.name + "(Clone)").GetComponent<InspectorResultController>();
        Assert.Equal("6.0", shown.score.text);
        Assert.Equal("+6", shown.addBadge.text);
        GameHost.RunUntil(() => inspector == null, 20000);
        GameHost.RunUntil(() => InspectorCarpet.instance == null && InspectorCar.instance == null, 300);
        server.Stop();
    }

    /// <summary>
    /// A theft report (the "be attacked" view) sounds the alarm: the overlay pulses its alpha
    /// 0 to 1 and back each second at speed 2, with the hint 6; a second report shares the one
    /// alarm (the hint again); closing the reports stops it, and the next report starts a new one.
    /// The player's own attack result sounds none.
    /// </summary>
    [Fact]
    public void TheftReportSoundsOneAlarmUntilClosed()
    {
        GameHost.StartAndLoadConfigs();
        var alarmPrefab = (GameObject)Resources.Load(AlarmPanelController.GUI_PATH);
        if (alarmPrefab.GetComponent<AlarmPanelController>() == null)
        {
            GameHost.Fill(alarmPrefab.AddComponent<AlarmPanelController>());
            var report = (GameObject)Resources.Load(MsgThief.PREFAB_PATH);
            report.AddComponent<UIComponent>();
            GameHost.Fill(report.AddComponent<MsgThief>());
            GameHost.AuthorTipPanel();
            // The "forgiven" tip line shown when a report is closed.
            GameHost.AuthorTipLine();
        }
        var hints = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int>("show_point_out", hints.Add);
        var coins = new RewardInfo();
        coins.AddRewardItem(new KnapsackItem(KnapsackType.Coin, 300));

        MsgThief first = MsgThief.Create(new ThiefAttackInfo("Thief", coins, 1));
        AlarmPanelController alarm = AlarmPanelController.instance;
        EngineLoop.RunFrame(0.25f);
        EngineLoop.RunFrame(0.5f);
        Assert.Equal(0.5f, alarm.alarmSpr.alpha, 3);
        EngineLoop.RunFrame(0.25f);
        Assert.Equal(0.5f, alarm.alarmSpr.alpha, 3);
        MsgThief second = MsgThief.Create(new ThiefAttackInfo("Thief", coins, 1));
        Assert.Same(alarm, AlarmPanelController.instance);
        Assert.Equal(new[] { 6, 6 }, hints);

        UIEventListener.Get(first.cancelBtn).onClick(first.cancelBtn);
        UIEventListener.Get(second.cancelBtn).onClick(second.cancelBtn);
        EngineLoop.RunFrames(2);
        Assert.True(alarm == null && AlarmPanelController.instance == null);
        MsgThief.Create(new ThiefAttackInfo("Thief", coins, 1));
        Assert.NotNull(AlarmPanelController.instance);
        MsgThief.Create(new ThiefAttackInfo("Me", coins, 1), true);
        Assert.Equal(new[] { 6, 6, 6 }, hints);
        EventNotificationCenter.GetInstance().RemoveListener<int>("show_point_out", hints.Add);
    }

    /// <summary>
    /// Death called (as the challenge's timer does, with no hint) turns on the patients' position
    /// record it scans; finding no strolling patient for deathLingerTime (60 s) it vanishes and,
    /// the last Death gone, the record goes off.
    /// </summary>
    [Fact]
    public void DeathWithNoVictimLeavesAfterLingering()
    {
        WorldTests.EnterMap();
        PatientManager.GetInstance().ClearData();
        WorldTests.Prefab<Death>("Others/Death", QuavaNixObjType.Death);
        PatientManager.GetInstance().deathState._DeathComing(false);
        EngineLoop.RunFrame();
        var death = GameObject.Find("Death").GetComponent<Death>();
        Assert.True(QuavaNixPatient.posRecorderState);
        EngineLoop.RunFrames(55 * 30);
        Assert.True(death != null);
        GameHost.RunUntil(() => death == null, 30 * 30);
        Assert.False(QuavaNixPatient.posRecorderState);
    }

    /// <summary>
    /// The UFO, once bought (special guest 4), comes when more than ufoAppearGarbageCount (20)
    /// pieces of litter lie about (hint 13): it flies to the nearest piece, wipes it, and goes on
    /// until none is left; then it flies out and leaves.
    /// </summary>
    [Fact]
    public void BoughtUfoComesForTooMuchLitterWipesItAllAndLeaves()
    {
        WorldTests.EnterMap();
        var litter = (GameObject)Resources.Load(QuavaNixUtility.MY_RESOURCE_PATH + "Building/16000");
        if (litter.GetComponent<Garbage>() == null)
        {
            litter.AddComponent<Garbage>().objType = QuavaNixObjType.Garbage;
            litter.GetComponent<Garbage>().garbageImage = GameHost.Child(litter, "Image").AddComponent<Image>();
        }
        UFO prefab = WorldTests.Prefab<UFO>("Others/UFO", QuavaNixObjType.UFO);
        if (prefab.gasAnim == null)
        {
            prefab.gasAnim = GameHost.Child(prefab.gameObject, "Gas").AddComponent<Anim2DController>();
            GameHost.Child(GameHost.Child(prefab.gameObject, "GameObject"), "24004").AddComponent<Anim2DController>();
        }
        var hints = new List<int>();
        EventNotificationCenter.GetInstance().AddListener<int>("show_point_out", hints.Add);
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);
        for (int i = 0; i < 22; i++)
        {
            patient.ThrownGarbage();
        }
        // Not bought: no UFO however much litter there is.
        Assert.Null(UFO.instance);
        ShopManager.GetInstance().SetSprcialGuest((int)SpecialGuest.UFO);
        for (int i = 0; i < 2; i++)
        {
            patient.ThrownGarbage();
        }
        UFO ufo = UFO.instance;
        Assert.NotNull(ufo);
        Assert.Equal(new[] { 13 }, hints);
        EventNotificationCenter.GetInstance().RemoveListener<int>("show_point_out", hints.Add);

        GameHost.RunUntil(() => QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage) == null
            || QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.Garbage).Count == 0, 60000);
        Assert.True(ufo != null);
        GameHost.RunUntil(() => ufo == null, 60000);
        Assert.True(UFO.instance == null);
    }

    /// <summary>
    /// The guard (Police, in the scene) patrols between (87,39) and (87,55) while the security
    /// time the player paid for runs (TrickyManager.securityCdTime ahead of the game's clock);
    /// when it runs out he walks to his post at (87,49) and hides.
    /// </summary>
    [Fact]
    public void GuardPatrolsWhileSecurityRunsThenHidesAtHisPost()
    {
        QuavaNixObjManager map = WorldTests.EnterMap();
        TrickyManager.GetInstance().securityCdTime = (int)GameManager.GetInstance().GetCurrentTime() + 40;
        var go = new GameObject("Police");
        go.SetActive(false);
        go.transform.SetParent(map.objParent);
        Police police = go.AddComponent<Police>();
        police.objType = QuavaNixObjType.Police;
        GameHost.Child(go, "Body").AddComponent<Anim2DController>();
        police.minomexPos = new Vector2(87, 49);
        go.SetActive(true);

        var visited = new List<Vector2i>();
        GameHost.RunUntil(() =>
        {
            if (visited.Count == 0 || visited[visited.Count - 1] != police.gridPos)
            {
                visited.Add(police.gridPos);
            }
            return police.mainAI.currentState == BehaviorType.Rest;
        }, 60 * 30);
        Assert.Contains(new Vector2i(87, 39), visited);
        Assert.Contains(new Vector2i(87, 55), visited);
        Assert.True(visited.IndexOf(new Vector2i(87, 39)) < visited.IndexOf(new Vector2i(87, 55)));
        Assert.True(GameManager.GetInstance().GetCurrentTime() >= TrickyManager.GetInstance().securityCdTime);
        GameHost.RunUntil(() => police.animCtrl.currentState == Anim2DState.Hide, 30 * 30);
        Assert.Equal(new Vector2i(87, 49), police.gridPos);
    }

    /// <summary>
    /// A famous doctor not yet hired (FlashMan, GameConfigWorker's elite row) stands at the elite
    /// spawn cell (26,44) without strolling. Asked to line up for the hiring view he walks to his
    /// place below the assist marker (the last in line at the marker itself) and becomes clickable
    /// (a collider 0.3 s after he is sent); the view closed, the collider goes at once and he walks
    /// back to the spawn cell.
    /// </summary>
    [Fact]
    public void UnhiredFamousDoctorLinesUpForHiringAndWalksBack()
    {
        QuavaNixObjManager map = WorldTests.EnterMap();
        QuavaNixClerk elite = ClerkManager.GetInstance().GetNotRecruitClerkByType(QuavaNixObjType.FlashMan);
        var marker = new GameObject("Assist");
        marker.transform.SetParent(map.objParent);
        map.assistObj = marker.AddComponent<QuavaNixObj>();
        map.assistObj.minomexPos = new Vector2(60, 40);
        EngineLoop.RunFrames(60);
        Assert.Equal(new Vector2i(26, 44), elite.gridPos);
        Assert.Equal(BehaviorType.NullBehavior, elite.mainAI.currentState);

        ClerkManager.GetInstance().AskEliteClerkMoveForChoose();
        GameHost.RunUntil(() => elite.gridPos == new Vector2i(60, 40) && elite.GetComponent<BoxCollider>() != null, 3000);
        ClerkManager.GetInstance().AskEliteClerkReturnToBornPos();
        Assert.Null(elite.GetComponent<BoxCollider>());
        GameHost.RunUntil(() => elite.gridPos == new Vector2i(26, 44), 3000);
    }

    /// <summary>
    /// The scalper hired (22321) for a patient kind calls over a waiting patient of that kind,
    /// walks up and hands them a ticket: the patient becomes a VIP and is let go. Stopped (22322), his hire ends and he walks back to his stand at (81,-9).
    /// </summary>
    [Fact]
    public void HiredScalperMakesWaitingPatientsVipsUntilStopped()
    {
        var server = new GameServer.Server(0);
        WorldTests.EnterMap(() =>
        {
            server.Start();
            SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
            GameManager.GetInstance().SetCurrentTime(System.DateTimeOffset.UtcNow.ToUnixTimeSeconds());
            GameServer.Server.Clock = () => GameManager.GetInstance().GetCurrentTime();
        });
        GameHost.AuthorPrefab("QuavaNixObj/Others/PersonHud", typeof(PersonHudController));
        Scalper scalper = Scalper.instance;
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);
        bool hired = false;
        scalper.OnHireScalper(new List<QuavaNixObjType> { (QuavaNixObjType)31001 }, 1, json => hired = true);
        GameHost.RunUntil(() => hired, 300);
        Assert.True(scalper.data.isWorking);

        GameHost.RunUntil(() => patient.isVip, 30000);
        Assert.Null(scalper.target);
        Assert.Null(patient.myFollower);

        bool stopped = false;
        scalper.OnStopScalper(json => stopped = true);
        GameHost.RunUntil(() => stopped, 300);
        Assert.False(scalper.data.isWorking);
        GameHost.RunUntil(() => scalper.gridPos == new Vector2i(81, -9), 30000);
        server.Stop();
    }

    /// <summary>
    /// A patient who dies lets out a ghost over its head: never shown mirrored with its (turned)
    /// body, it rises and fades for 1.8 s, then is gone.
    /// </summary>
    [Fact]
    public void DeadPatientsGhostRisesUnmirroredAndGoesAfterItsFade()
    {
        WorldTests.EnterMap();
        var prefab = (GameObject)Resources.Load("QuavaNixObj/Ghost");
        if (prefab.GetComponent<Ghost>() == null)
        {
            GameHost.Fill(prefab.AddComponent<Ghost>());
        }
        GameHost.AuthorPrefab("QuavaNixObj/Others/PersonHud", typeof(PersonHudController));
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);
        patient.IMDead();
        Ghost ghost = patient.GetComponentInChildren<Ghost>();
        patient.transform.localScale = new Vector3(-1, 1, 1);
        EngineLoop.RunFrame();
        Assert.Equal(-1f, ghost.transform.localScale.x);
        patient.transform.localScale = Vector3.one;
        EngineLoop.RunFrames(50);
        Assert.Equal(1f, ghost.transform.localScale.x);
        Assert.True(ghost.transform.localPosition.y > 0);
        EngineLoop.RunFrames(5);
        Assert.True(ghost == null);
    }
}
