using System.Collections;
using Xunit;

/// <summary>
/// Job 13, messages: MsgCenter turns the hospital's events into entries of the message record,
/// each kind held back for its cooldown, and replays the player's thank-you letters.
/// </summary>
public class MessageJobTests
{
    /// <summary>
    /// A session for the player: configs loaded, the last session's messages cleared as the logout
    /// does, and the player's data given as the login gives it.
    /// </summary>
    static MsgCenter Login(string profile)
    {
        TaskScene.Enter();
        MsgCenter center = MsgCenter.GetInstance();
        // Tests share one process: every earlier session's listeners go, as each one's logout takes them.
        while (EventNotificationCenter.GetInstance().eventTable.ContainsKey(MsgType.CureLow.ToString()))
        {
            center.Clear();
        }
        IEnumerator init = center.Init();
        while (init.MoveNext())
        {
        }
        GameManager.GetInstance().SetCurrentTime(1000);
        TaskScene.GiveProfile(profile);
        center.SetNoNewHospitalLog();
        return center;
    }

    [Fact]
    public void AHospitalEventIsLoggedOncePerCooldownAndKeptForTheNextSession()
    {
        MsgCenter center = Login("'thanksInfo':[]");
        MsgRecord record = MsgRecord.GetInstance();
        int before = record.mBobiRecord.Count;

        EventNotificationCenter.GetInstance().Broadcast(MsgType.CureLow.ToString());
        EventNotificationCenter.GetInstance().Broadcast(MsgType.CureLow.ToString());
        Assert.Equal(before + 1, record.mBobiRecord.Count);
        Assert.True(center.HasNewHospitalMsg());
        Assert.Equal(LanguageManager.GetInstance().GetText("log_low_cure"), record.mBobiRecord[0].GetResult());

        // The shipped cooldown is 60 s.
        GameManager.GetInstance().SetCurrentTime(1061);
        EventNotificationCenter.GetInstance().Broadcast(MsgType.CureLow.ToString());
        Assert.Equal(before + 2, record.mBobiRecord.Count);

        record.LoadRecord();
        Assert.Equal(before + 2, record.mBobiRecord.Count);
        Assert.Equal(1061, record.mBobiRecord[0].operaTime_);
    }

    [Fact]
    public void ADeathIsLoggedForThePatientAndTheHospital()
    {
        Login("'thanksInfo':[]");
        MsgRecord record = MsgRecord.GetInstance();
        int hospital = record.mBobiRecord.Count;
        int patients = record.mPatientRecord.Count;

        EventNotificationCenter.GetInstance().Broadcast(MsgType.PatientDead.ToString(), DeadReason.NoCureDead, 31001);
        Assert.Equal(hospital + 1, record.mBobiRecord.Count);
        Assert.Equal(patients + 1, record.mPatientRecord.Count);
        Assert.Equal("31001", record.mPatientRecord[0].mIcon);
        Assert.Contains(LanguageManager.GetInstance().GetText("log_not_cure_over"), record.mPatientRecord[0].GetReason());
    }

    [Fact]
    public void TheLogKeepsTheNewestRecordMaxEntries()
    {
        Login("'thanksInfo':[]");
        MsgRecord record = MsgRecord.GetInstance();
        int max = GlobalConfig.GetInstance().record_max;
        for (int i = 0; i <= max + 2; i++)
        {
            record.Log_NeedWater();
        }
        Assert.Equal(max, record.mBobiRecord.Count);
    }

    [Fact]
    public void NothingIsLoggedAfterTheLogout()
    {
        MsgCenter center = Login("'thanksInfo':[]");
        MsgRecord record = MsgRecord.GetInstance();
        int before = record.mBobiRecord.Count;
        center.Clear();

        EventNotificationCenter.GetInstance().Broadcast(MsgType.HighTemperature.ToString());
        EventNotificationCenter.GetInstance().Broadcast(MsgType.CureLow.ToString());
        Assert.Equal(before, record.mBobiRecord.Count);
    }

    [Fact]
    public void ThePlayersThankYouLettersAreShownOnce()
    {
        MsgCenter center = Login("'thanksInfo':[{'letterId':'a','patientId':31001,'rewardInfo':[{'type':101,'num':50}]},"
            + "{'letterId':'b','patientId':31002,'rewardInfo':[]}]");
        int shown = 0;
        EventNotificationCenter.Callback<ThanksLetterInfo> onLetter = letter => shown++;
        EventNotificationCenter.GetInstance().AddListener(MsgEvent.LetterOfThans, onLetter);
        try
        {
            center.CallSaveThanks();
            center.CallSaveThanks();
            Assert.Equal(2, shown);
        }
        finally
        {
            EventNotificationCenter.GetInstance().RemoveListener(MsgEvent.LetterOfThans, onLetter);
        }
    }

    /// <summary>
    /// A popup asking for a patient's missing department, once closed with its wait button, is done
    /// with that patient: the patient leaving later raises nothing from the closed popup and the
    /// leave is counted in the overview.
    /// </summary>
    [Fact]
    public void APatientLeavingAfterItsDepartmentPopupIsClosedIsCountedWithoutError()
    {
        Login("'thanksInfo':[],'overviewInfo':{},'todayTreatInfo':{}");
        QuavaNix.QuavaNixPatient patient = new UnityEngine.GameObject("Patient").AddComponent<QuavaNix.QuavaNixPatient>();
        patient.objType = (QuavaNixObjType)31001;
        patient.InitMyInfo(new IsOtherPatient { level = 1 }, null);
        GameHost.AuthorPanel<MsgNormal>("GuiPrefab/MsgCenter/MsgNormal");

        MsgNormal popup = MsgNormal.Create(MsgEvent.NoDepartment, patient);
        SceneContent.Click(popup.mWaitBtn);
        GameHost.RunUntil(() => popup == null);
        OverviewManager.GetInstance().CallCure(PatientState.Leave, patient, false);
        Assert.Equal(1, OverviewManager.GetInstance().GetOverviewInfo().leaveCount_);
    }

    /// <summary>A thank-you letter's panel, as its prefab holds it.</summary>
    internal static void AuthorThanksPanel()
    {
        GameHost.AuthorPrefab<UIComponent>("GuiPrefab/MsgCenter/MsgThanks");
        MsgThanks prefab = GameHost.AuthorPrefab<MsgThanks>("GuiPrefab/MsgCenter/MsgThanks");
        if (prefab.mCoinBtn == null)
        {
            GameHost.Fill(prefab);
            GameHost.Fill(prefab.mCoinBtn.AddComponent<KnapsackItemController>());
            GameHost.Fill(prefab.mExpBtn.AddComponent<KnapsackItemController>());
        }
    }

    /// <summary>
    /// A letter the server kept from a cure comes with the login; its coin button (22311) pays the
    /// letter's coins on the server as on the client, and the same letter taken again is refused.
    /// </summary>
    [Fact]
    public void ALettersCoinsArePaidOnceOnTheServerAsOnTheClient()
    {
        GameServer.Server server = ChallengeJobTests.Login(p => GameServer.MessageHandlers.AddLetter(p, "L1", 31001));
        GameServer.Player player = server.players["p1"];
        ThanksLetterInfo letter = null;
        EventNotificationCenter.Callback<ThanksLetterInfo> onLetter = one => letter = one;
        EventNotificationCenter.GetInstance().AddListener(MsgEvent.LetterOfThans, onLetter);
        MsgCenter.GetInstance().CallSaveThanks();
        EventNotificationCenter.GetInstance().RemoveListener(MsgEvent.LetterOfThans, onLetter);
        AuthorThanksPanel();

        MsgThanks panel = MsgThanks.Create(letter, 0);
        SceneContent.Click(panel.mCoinBtn);
        GameHost.Await(() => KnapsackManager.GetInstance().GetItemNum(KnapsackType.Coin) == 1050);
        Assert.Equal(1050, player.Count(GameServer.Player.COIN));

        SceneContent.AuthorDialogPrefab();
        SceneContent.Click(MsgThanks.Create(letter, 0).mExpBtn);
        bool answered = false;
        SocketDelayManager.Instance.SendDelay(new SocketNetCommand(20007, json => answered = true, json => answered = true));
        GameHost.Await(() => answered);
        Assert.Equal(0, KnapsackManager.GetInstance().GetItemNum(KnapsackType.Exp));
        Assert.Equal(0, player.Count(GameServer.Player.EXP));
        ChallengeJobTests.Logout(server);
    }
}
