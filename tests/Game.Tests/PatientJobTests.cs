using System.Collections.Generic;
using GameServer;
using Newtonsoft.Json.Linq;
using QuavaNix;
using UnityEngine;
using Xunit;

public class PatientJobTests
{
    static Server hospitalServer;

    /// <summary>
    /// The map as WorldTests enters it, the game pointed at the server stand-in with the player's
    /// id as the login gives it (and the profile's fields given).
    /// </summary>
    static Player EnterHospital(JObject profile = null)
    {
        var server = hospitalServer = new Server(0);
        server.Start();
        // A player as the server makes one (its id a number, as the game parses it).
        Player player = Handlers.NewPlayer(server, "1001", "patients", Handlers.AREA_ID);
        WorldTests.EnterMap(() =>
        {
            // The managers hold the previous session's player until the return to the login clears them.
            GameModuleManager.GetInstance().ClearData();
            PlatformMetaData.Instance.topSLBPort = server.Port;
            SocketManager.GetInstance().SetIPAddress("127.0.0.1", server.Port);
        }, profile);
        // The player's id, which the login's profile brings (the map's own profile has none).
        PlayerInfo.GetInstance().SetGpId(player.gpId);
        GameHost.Scene(server);
        // The map's HUD, which takes each new building (its parts filled in, as the scene holds them).
        var hud = new GameObject("HUD");
        hud.SetActive(false);
        GameHost.Fill(hud.AddComponent<QuavaNixHUDManager>());
        hud.SetActive(true);
        // The person HUD prefab (state icons over a patient's head) and the ghost rising from a patient who dies.
        GameHost.AuthorPrefab("QuavaNixObj/Others/PersonHud", typeof(PersonHudController));
        GameHost.AuthorPrefab("QuavaNixObj/Ghost", typeof(Ghost));
        return player;
    }

    /// <summary>A department placed on the map (its prefab authored as the asset holds it).</summary>
    static QuavaNixUsefulBuilding Department(int type, Vector2 position)
    {
        var prefab = (GameObject)Resources.Load("QuavaNixObj/Building/" + type);
        if (prefab.GetComponent<QuavaNixUsefulBuilding>() == null)
        {
            prefab.AddComponent<QuavaNixUsefulBuilding>().objType = (QuavaNixObjType)type;
            GameHost.Fill(prefab.GetComponent<QuavaNixUsefulBuilding>());
        }
        var room = (QuavaNixUsefulBuilding)BuildingManager.GetInstance().CreateNewBuilding((QuavaNixObjType)type, position);
        // Put down where it stands, as the HUD's confirm does.
        room.ConfirmDrag();
        return room;
    }

    /// <summary>
    /// A patient arrives, waits for its department, is cured there and pays: the building's service
    /// share of the patient's coin plus the level's earning goes into the bag, the patient leaves the
    /// hospital's list and the server hears the cure.
    /// </summary>
    [Fact]
    public void ArrivingPatientIsCuredInItsDepartmentAndPays()
    {
        Player player = EnterHospital();
        QuavaNixUsefulBuilding room = Department(11002, new Vector2(20, 20));
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);
        GameHost.Await(() => player.data["patients"] != null && ((JObject)player.data["patients"]).ContainsKey(patient.data.uId));
        Assert.Equal((QuavaNixObjType)11002, patient.currentProcess);
        int coins = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin);

        patient.mBuilding = room;
        patient.data.cureProcess = patient.data.value;
        patient._currentProcess = patient.data.config.buildIds.Count;
        patient.data.UpdateState(QuavaNixObjState.CureEnd);
        Assert.Equal(coins + 50 * 60 / 100 + 50, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(QuavaNixObjState.CureSuccess, patient.data.currentState);
        Assert.DoesNotContain(patient.data.uId, PatientManager.GetInstance().GetPatientUIdList());
        GameHost.Await(() => ((JObject)player.data["patients"]).Count == 0);
    }

    /// <summary>Cures the patient's last step in the room with the given progress, as the room's operation ends it.</summary>
    static void EndCure(QuavaNixPatient patient, QuavaNixUsefulBuilding room, int progress)
    {
        patient.mBuilding = room;
        patient.data.cureProcess = progress;
        patient._currentProcess = patient.data.config.buildIds.Count;
        patient.data.UpdateState(QuavaNixObjState.CureEnd);
    }

    /// <summary>
    /// A patient registering is told when its department is missing, and when every room of it is
    /// full so that waiting is in vain.
    /// </summary>
    [Fact]
    public void RegistrationTellsOfAMissingDepartmentAndOfFullRooms()
    {
        EnterHospital();
        var noRoom = new List<QuavaNixPatient>();
        var full = new List<QuavaNixPatient>();
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>(MsgEvent.NoDepartment, p => noRoom.Add(p));
        EventNotificationCenter.GetInstance().AddListener<QuavaNixPatient>(MsgType.queue_max.ToString(), p => full.Add(p));
        QuavaNixPatient first = WorldTests.NewPatient((QuavaNixObjType)31001);
        EngineLoop.RunFrames(2);
        Assert.Equal(new[] { first }, noRoom);

        // A room that takes no one yet (no operator, no places) is full.
        Department(11002, new Vector2(20, 20));
        QuavaNixPatient second = WorldTests.NewPatient((QuavaNixObjType)31001);
        EngineLoop.RunFrames(2);
        Assert.Equal(new[] { first }, noRoom);
        Assert.Contains(second, full);
    }

    /// <summary>
    /// A cure that cannot succeed ends by its reason: without the patient's science it leaves (the
    /// room is still paid), an emergency patient dies instead, and one whose mood runs out leaves angry;
    /// each is reported to the server and leaves the hospital's list.
    /// </summary>
    [Fact]
    public void FailedCuresEndByTheirReason()
    {
        Player player = EnterHospital();
        QuavaNixUsefulBuilding room = Department(11002, new Vector2(20, 20));
        var leaves = new List<LeaveReason>();
        EventNotificationCenter.GetInstance().AddListener<LeaveReason, int>(MsgType.PatientLeave.ToString(), (reason, id) => leaves.Add(reason));

        QuavaNixPatient noScience = WorldTests.NewPatient((QuavaNixObjType)31002);
        GameHost.Await(() => player.data["patients"] != null && ((JObject)player.data["patients"]).Count == 1);
        int coins = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin);
        EndCure(noScience, room, noScience.data.value);
        Assert.Equal(QuavaNixObjState.CureFailed, noScience.data.currentState);
        Assert.Equal(PatientInfo.CureFailedReason.Technology, noScience.data.GetCureFailedReason());
        Assert.Equal(new[] { LeaveReason.CureFailByScience }, leaves);
        Assert.Equal(coins + 50 * 60 / 100 + 50, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        GameHost.Await(() => ((JObject)player.data["patients"]).Count == 0);

        QuavaNixPatient angry = WorldTests.NewPatient((QuavaNixObjType)31001);
        GameHost.RunUntil(() => angry.data.currentState == QuavaNixObjState.Stroll, 20);
        angry.data.mood.current = 0;
        EngineLoop.RunFrames(2);
        Assert.Equal(PatientInfo.CureFailedReason.Angry, angry.data.GetCureFailedReason());
        Assert.Equal(LeaveReason.Angry, leaves[leaves.Count - 1]);
        Assert.DoesNotContain(angry.data.uId, PatientManager.GetInstance().GetPatientUIdList());
    }

    /// <summary>
    /// Each emergency patient called takes one of the wave's remaining places; the wave is over once
    /// its cures and deaths together reach its total, an emergency patient whose cure fails dying.
    /// </summary>
    [Fact]
    public void EmergencyWaveCountsItsPlacesCuresAndDeaths()
    {
        EnterHospital();
        QuavaNixUsefulBuilding room = Department(11002, new Vector2(20, 20));
        PatientManager patients = PatientManager.GetInstance();
        patients.emergencyInfo.RefreshCurrent(JsonValue.Parse("{\"patientId\":31001,\"restCount\":2,\"totalCount\":2,\"cureCount\":0,\"endTime\":0,\"deathCount\":0}"));
        int over = 0;
        patients.emergencyInfo.currentInfo.emergencyTaskOver = () => over++;
        WorldTests.NewPatient((QuavaNixObjType)31001);
        var before = new HashSet<string>(patients.GetPatientUIdList());
        patients.CreateEmergencyPatient();
        patients.CreateEmergencyPatient();
        Assert.Equal(0, patients.emergencyInfo.currentInfo.restCount);
        Assert.Equal(2, patients.GetEmergencyPatient().Count);
        Assert.All(patients.GetEmergencyPatient(), p => Assert.DoesNotContain(p.uId, before));

        EndCure(patients.GetEmergencyPatient()[0].patient, room, 100000);
        Assert.Equal(1, patients.emergencyInfo.currentInfo.cureCount);
        Assert.Equal(0, over);
        PatientInfo dying = patients.GetEmergencyPatient()[1];
        EndCure(dying.patient, room, 0);
        Assert.Equal(QuavaNixObjState.Dead, dying.healthInfo.currentState);
        Assert.Equal(1, patients.emergencyInfo.currentInfo.deathCount);
        Assert.Equal(1, over);
    }

    /// <summary>
    /// A patient's first level is always open; a higher one is open once unlocked up to it (from the
    /// login's records or unlocked in play), and a type arrives at the level chosen for it, with that
    /// level's row.
    /// </summary>
    [Fact]
    public void PatientLevelsUnlockAndArriveAtTheChosenLevel()
    {
        EnterHospital();
        PatientManager patients = PatientManager.GetInstance();
        var phone = (QuavaNixObjType)31001;
        Assert.True(patients.IsPatientUnlock(phone, 1));
        Assert.False(patients.IsPatientUnlock(phone, 2));
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse("{\"unlockPatientInfo\":[{\"id\":31001,\"level\":2,\"current\":1}]}"));
        Assert.True(patients.IsPatientUnlock(phone, 2));
        Assert.False(patients.IsPatientUnlock(phone, 3));
        patients.UnlockPatient((QuavaNixObjType)31002, 1);
        Assert.False(patients.IsPatientUnlock((QuavaNixObjType)31002, 2));

        Assert.Equal(100, WorldTests.NewPatient(phone).data.value);
        patients.ChangePatientCurrentLevel(phone, 2);
        QuavaNixPatient second = WorldTests.NewPatient(phone);
        Assert.Equal(2, second.data.config.level);
        Assert.Equal(200, second.data.value);
    }

    /// <summary>
    /// Arrivals stop once the day's recruits reach the level's number plus those added (bought), or
    /// when the map holds the level's upper limit; each arrival counts as a recruit.
    /// </summary>
    [Fact]
    public void ArrivalsStopAtTheDaysNumberPlusAddedPatients()
    {
        EnterHospital();
        PatientManager patients = PatientManager.GetInstance();
        // Level 1: 10 a day, 25 on the map at most.
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse("{\"recruitedPatientCount\":9,\"addedPatientCount\":1}"));
        Assert.Equal(2, patients.GetLastPatientNum());
        WorldTests.NewPatient((QuavaNixObjType)31001);
        Assert.False(patients.CheckPatientMax());
        WorldTests.NewPatient((QuavaNixObjType)31001);
        Assert.Equal(0, patients.GetLastPatientNum());
        Assert.True(patients.CheckPatientMax());
        OverviewManager.GetInstance().AddForeverPatient(30);
        Assert.False(patients.CheckPatientMax());
        while (patients.GetAllPatientCount() < 25)
        {
            WorldTests.NewPatient((QuavaNixObjType)31001);
        }
        Assert.True(patients.CheckPatientMax());
    }

    /// <summary>
    /// A special patient offer goes to the server and is kept by its notice with up to one distinct
    /// buff per type; at the level's cap no further offer goes out; a taken offer arrives carrying its
    /// buffs and the server drops the notice; serious illness raises the value by the buff's factor.
    /// </summary>
    [Fact]
    public void SpecialPatientOffersAreCappedAndArriveWithTheirBuffs()
    {
        Player player = EnterHospital();
        PatientManager patients = PatientManager.GetInstance();
        patients.CreateSpecialPatientMsg();
        GameHost.Await(() => patients.GetBuffNoticeDic().Count == 1);
        // Level 1 allows one offer at a time.
        patients.CreateSpecialPatientMsg();
        EngineLoop.RunFrames(30);
        Assert.Single(patients.GetBuffNoticeDic());
        Assert.Single((JObject)player.data["specialPatients"]);

        SpecialPatientInfo offer = new List<SpecialPatientInfo>(patients.GetBuffNoticeDic().Values)[0];
        Assert.Equal((QuavaNixObjType)31001, offer.patientType_);
        Assert.InRange(offer.buffConfig.Count, 1, 3);
        // The type's prefab authored (one already on the map), and the buff icon over the head.
        var buffIcon = Resources.Load<GameObject>("QuavaNixObj/Buff");
        if (buffIcon.GetComponent<QuavaNixBuffObj>() == null)
        {
            GameHost.Fill(buffIcon.AddComponent<QuavaNixBuffObj>());
        }
        var before = new HashSet<string>(patients.GetPatientUIdList()) { WorldTests.NewPatient(offer.patientType_).data.uId };
        patients.CreateSpecialPatient(offer);
        PatientInfo arrived = patients.GetPatientInfoByUid(patients.GetPatientUIdList().Find(id => !before.Contains(id)));
        Assert.Same(offer, arrived._specialInfo);
        GameHost.Await(() => ((JObject)player.data["specialPatients"]).Count == 0);

        // An offer kept from before (the login's notices) with serious illness (factor 50).
        EventNotificationCenter.GetInstance().Broadcast("fetch_player_info", JsonValue.Parse("{\"specialPatientCount\":1,\"buffNoticeInfo\":[{\"noticeId\":\"n1\",\"patientId\":31001,\"buffInfo\":[{\"type\":1,\"level\":1}]}],\"buffRewardInfo\":[]}"));
        before = new HashSet<string>(patients.GetPatientUIdList());
        patients.CreateSpecialPatient(patients.GetBuffNoticeDic()["n1"]);
        Assert.Equal(150, patients.GetPatientInfoByUid(patients.GetPatientUIdList().Find(id => !before.Contains(id))).value);
    }

    /// <summary>
    /// Unlocking a type's second level on the patient map keeps it arriving at its first level until
    /// that level is activated there, and switching back brings the first again.
    /// </summary>
    [Fact]
    public void UnlockedSecondLevelArrivesOnlyOnceActivated()
    {
        EnterHospital();
        PatientManager patients = PatientManager.GetInstance();
        var phone = (QuavaNixObjType)31001;
        patients.UnlockPatient(phone, 2);
        Assert.True(patients.IsPatientUnlock(phone, 2));
        Assert.Equal(100, WorldTests.NewPatient(phone).data.value);
        patients.ChangePatientCurrentLevel(phone, 2);
        Assert.Equal(200, WorldTests.NewPatient(phone).data.value);
        patients.ChangePatientCurrentLevel(phone, 1);
        Assert.Equal(100, WorldTests.NewPatient(phone).data.value);
    }

    /// <summary>
    /// Random arrivals are drawn from the types whose unlock level the player's exp has reached,
    /// each as often as its weight; when exp passes the next type's step the pool is drawn afresh.
    /// </summary>
    [Fact]
    public void RandomArrivalsFollowTheExpSteps()
    {
        EnterHospital();
        PatientManager patients = PatientManager.GetInstance();
        var pool = typeof(PatientManager).GetField("_randomList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        // Both types' prefabs authored (one of each already on the map).
        WorldTests.NewPatient((QuavaNixObjType)31001);
        WorldTests.NewPatient((QuavaNixObjType)31002);
        patients.CreatePatientRandom();
        Assert.Equal(new[] { 31001, 31001 }, ((List<PatientConfig>)pool.GetValue(patients)).ConvertAll(c => c.id));
        // Level 2's total exp unlocks 31002 (weight 1).
        KnapsackManager.GetInstance().AddItem(KnapsackType.Exp, 100 - KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp));
        patients.CreatePatientRandom();
        var ids = ((List<PatientConfig>)pool.GetValue(patients)).ConvertAll(c => c.id);
        ids.Sort();
        Assert.Equal(new[] { 31001, 31001, 31002 }, ids);
    }

    /// <summary>
    /// The room's doctor ends the last cure step as the clerk does (CURE_END to the patient), a
    /// CureCoinAdd rune in force since the login: the client is paid the room's share times the rune's
    /// effectValue and the server, told of the step (22319) and the cure (22320), pays the same, with
    /// the same drops; the player's numeric id seeds the cure's roll.
    /// </summary>
    [Fact]
    public void ACuresLastStepUnderARunePaysTheServerAsItPaysTheClient()
    {
        JArray runes = new JArray(new JObject { ["id"] = 43001, ["expireAt"] = Server.Now() + 3600 });
        Player player = EnterHospital(new JObject { ["runeInfo"] = runes });
        player.data["rune"] = runes;
        QuavaNixUsefulBuilding room = Department(11002, new Vector2(20, 20));
        QuavaNixPatient patient = WorldTests.NewPatient((QuavaNixObjType)31001);
        // The room as the server keeps it (a wall room is sent once its door is chosen).
        player.buildings.Add(new JObject { ["buildId"] = room.data.uid, ["configId"] = 11002, ["info"] = new JObject { ["level"] = 0 } });
        GameHost.Await(() => player.data["patients"] != null && ((JObject)player.data["patients"]).ContainsKey(patient.data.uId));
        var doctor = new GameObject("Doctor").AddComponent<QuavaNixClerk>();
        doctor.data = new ClerkInfo(JsonValue.Parse("{\"workerId\":\"w1\",\"configId\":21001,\"name\":1}"));
        var operators = typeof(QuavaNixUsefulBuilding).GetField("_operators", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        ((List<QuavaNixCreature>)operators.GetValue(room)).Add(doctor);
        doctor.mBuilding = room;
        patient.mBuilding = room;
        patient.mainAI.Parm = new Dictionary<string, object> { ["targetBuilding"] = room };
        patient._currentProcess = patient.data.config.buildIds.Count - 1;
        // The floating cure number, coins and goods prefabs.
        foreach (Component part in new Component[] { GameHost.AuthorPrefab<QuavaNixCureObj>("QuavaNixObj/CureObj"),
            GameHost.AuthorPrefab<QuavaNixMoneyObj>("QuavaNixObj/Earn"), GameHost.AuthorPrefab<QuavaNixGoodsObj>("QuavaNixObj/GoodsObj") })
        {
            GameHost.Fill(part);
        }
        long client = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin), server = player.Count(Player.COIN);

        BehaviorTree.BehaviorMessageCenter.instance.SendMessage(patient, new BehaviorTree.BehaviorMessageData(BehaviorTree.BehaviorMsgType.CURE_END, 1, patient.data.value, 0, 0UL, 100), true);
        Assert.Equal(QuavaNixObjState.CureSuccess, patient.data.currentState);
        GameHost.Await(() => ((JObject)player.data["patients"]).Count == 0);
        Settle();
        Assert.InRange(KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) - client, (50 * 60 / 100 + 50) * 3 / 2, (50 * 60 / 100 + 50) * 3 / 2 + 100);
        Assert.Equal(KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) - client, player.Count(Player.COIN) - server);
        Assert.Equal(1, (int)player.data["overview"]["overviewInfo"]["totalCureCount"]);
    }

    /// <summary>
    /// The daily report's first offer (22303) costs the level's patientAddCoinCost1 on the server as
    /// on the client and adds today's patients within its GameConfigPatientAdd row; an offer the
    /// server's purse can't pay is refused and the client keeps its coins.
    /// </summary>
    [Fact]
    public void BoughtPatientsAreChargedOnTheServerAndRefusedWhenItCantPay()
    {
        Server server = ChallengeJobTests.Login();
        Player player = server.players["p1"];
        GameHost.Fill(GameHost.AuthorPrefab<DailyReportController>(DailyReportController.OBJ_PATH));
        DailyReportController report = DailyReportController.Create();
        SceneContent.Click(report.norAddBtn);
        GameHost.Await(() => OverviewManager.GetInstance().totalAddedPatientCount_ == 1);
        Assert.Equal(900, player.Count(Player.COIN));
        Assert.Equal(900, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(1, OverviewManager.GetInstance().GetDailyReportInfo().todayAddedPatientCount);

        // The server's purse short of the second offer's 300, which the client thinks it can pay.
        player.Add(Player.COIN, -800);
        SceneContent.AuthorDialogPrefab();
        SceneContent.Click(report.incAddBtn);
        Settle();
        Assert.Equal(100, player.Count(Player.COIN));
        Assert.Equal(900, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(1, OverviewManager.GetInstance().totalAddedPatientCount_);
        ChallengeJobTests.Logout(server);
    }

    /// <summary>Until the server has answered what was sent so far (it answers in order).</summary>
    static void Settle()
    {
        bool answered = false;
        SocketDelayManager.Instance.SendDelay(new SocketNetCommand(20007, json => answered = true, json => answered = true));
        GameHost.Await(() => answered);
    }

    /// <summary>
    /// An ambulance wave of the login's list starts (22304) from its row's start button; its patient's
    /// arrival (22306) and cure (22320) count on the server, and the wave's end panel (22307) pays the
    /// level's emergencyCoin and emergencyExp for the cure to both.
    /// </summary>
    [Fact]
    public void AnAmbulanceWavePaysItsCuresOnTheServerAsOnTheClient()
    {
        Player player = EnterHospital();
        QuavaNixUsefulBuilding room = Department(11002, new Vector2(20, 20));
        WorldTests.NewPatient((QuavaNixObjType)31001);
        PatientManager patients = PatientManager.GetInstance();
        // The login's waves (the map's own profile has none).
        JObject login = hospitalServer.handlers[20002](null, new JObject { ["loginId"] = player.loginId, ["areaId"] = player.areaId });
        patients.emergencyInfo.RefreshList(JsonValue.Parse(login["gameProfile"].ToString()));
        // The hospital open to patients, as its settings set it.
        OverviewManager.GetInstance().PatientLevelSettingChange(PatientLevel.patient_control_2);
        var wave = SceneContent.Build<RescueTaskItemController>();
        wave.Init(patients.emergencyInfo.listInfo[0]);
        SceneContent.Click(wave.startBtn);
        GameHost.Await(() => patients.emergencyInfo.currentInfo.patientId == 31001);
        Assert.Equal(3, patients.emergencyInfo.currentInfo.restCount);

        patients.CreateEmergencyPatient();
        PatientInfo sick = patients.GetEmergencyPatient()[0];
        GameHost.Await(() => ((JObject)player.data["patients"]).ContainsKey(sick.uId));
        EndCure(sick.patient, room, 100000);
        GameHost.Await(() => (int)player.data["emergency"]["current"]["cureCount"] == 1);
        Settle();
        long coins = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin), serverCoins = player.Count(Player.COIN);
        GameHost.AuthorPrefab<UIComponent>(RescueTaskOverPanelController.OBJ_PATH);
        GameHost.Fill(GameHost.AuthorPrefab<RescueTaskOverPanelController>(RescueTaskOverPanelController.OBJ_PATH));
        patients.OpenEmergencyEndPanel();
        var end = GameObject.Find(Resources.Load(RescueTaskOverPanelController.OBJ_PATH).name + "(Clone)").GetComponent<RescueTaskOverPanelController>();
        SceneContent.Click(end.confirmBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp) == 10);
        Assert.Equal(coins + 100, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin));
        Assert.Equal(serverCoins + 100, player.Count(Player.COIN));
        Assert.Equal(10, player.Count(Player.EXP));
    }

    /// <summary>
    /// A type's second level is unlocked (22323) from the patient map once the player's level meets its
    /// condition: the server keeps it and pays its unlockReward as the client shows it, and the level
    /// activated there (22324) is the one the next login brings.
    /// </summary>
    [Fact]
    public void ThePatientMapUnlocksASecondLevelOnTheServerAndActivatesIt()
    {
        Server server = ChallengeJobTests.Login(p => p.bag[Player.EXP] = 300);
        Player player = server.players["p1"];
        PatientMapInfoController prefab = GameHost.AuthorPrefab<PatientMapInfoController>(PatientMapInfoController.GUI_PATH);
        GameHost.Fill(prefab);
        if (prefab.conditionItemPre.GetComponent<PatientUnlockItem>() == null)
        {
            GameHost.Fill(prefab.conditionItemPre.AddComponent<PatientUnlockItem>());
            prefab.departementItemPre.AddComponent<UISprite>();
            GameHost.Child(prefab.departementItemPre, "New").AddComponent<UILabel>();
        }
        var influenza = (QuavaNixObjType)31002;
        PatientMapInfoController map = PatientMapInfoController.Create(PatientManager.GetInstance().GetPatientConfig(influenza, 1));
        SceneContent.Click(map.unlockBtn);
        GameHost.Await(() => PatientManager.GetInstance().IsPatientUnlock(influenza, 2));
        Assert.Equal(10, player.Count(Player.DIAMOND));
        Assert.Equal(10, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Diamond));

        map.normalToggle.value = false;
        SceneContent.Click(map.activateBtn);
        GameHost.Await(() => PatientManager.GetInstance().GetUnlockPatientInfo(influenza).current == 2);
        JObject login = server.handlers[20002](null, new JObject { ["loginId"] = "jc", ["areaId"] = 0 });
        Assert.Equal(2, (int)login["gameProfile"]["unlockPatientInfo"][0]["current"]);
        ChallengeJobTests.Logout(server);
    }
}
