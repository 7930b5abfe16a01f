using System.Collections.Generic;

/// <summary>
/// One row of the player level table (GameConfigPlayerLevel). totalExp is the exp a player needs
/// to reach this level; currentExp, filled by RefreshCurrentExp once every level is loaded, is the
/// exp from this level to the next.
/// </summary>
public class PlayerLevelConfig
{
    public int level { get; private set; }

    public int totalExp { get; private set; }

    public int currentExp { get; private set; }

    //病人来的间隔
    public int patientSpace { get; private set; }

    public int maxPatientNum { get; private set; }

    public int patientUpperLimit { get; private set; }

    public int specialPatientMax { get; private set; }

    public int maxWorkerNum { get; private set; }

    public int workerReward { get; private set; }

    public int emergencyCoin { get; private set; }

    public int emergencyExp { get; private set; }

    public int patientAddCoinCost1 { get; private set; }

    public int patientAddCoinCost2 { get; private set; }

    //升到这一级的奖励
    public RewardInfo rewardInfo { get; private set; }

    //感谢信的奖励
    public RewardInfo thankReward { get; private set; }

    //这一级解锁的建筑id
    public List<int> unlockBuilding { get; private set; }

    //这一级解锁的科技
    public TechnologyInfo unlockTechnology { get; private set; }

    public PlayerLevelConfig(JsonValue json)
    {
        level = json.Get("level").GetInt();
        totalExp = json.Get("totalExp").GetInt();
        patientSpace = json.Get("patientSpace").GetInt();
        maxPatientNum = json.Get("maxPatientNum").GetInt();
        patientUpperLimit = json.Get("patientUpperLimit").GetInt();
        specialPatientMax = json.Get("specialPatientMax").GetInt();
        maxWorkerNum = json.Get("maxWorkerNum").GetInt();
        workerReward = json.Get("workerReward").GetInt();
        emergencyCoin = json.Get("emergencyCoin").GetInt();
        emergencyExp = json.Get("emergencyExp").GetInt();
        patientAddCoinCost1 = json.Get("patientAddCoinCost1").GetInt();
        patientAddCoinCost2 = json.Get("patientAddCoinCost2").GetInt();

        // The list fields are JSON strings inside the record, as in the other tables.
        rewardInfo = new RewardInfo();
        rewardInfo.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("rewardInfo").GetString()));
        thankReward = new RewardInfo();
        thankReward.InitRewardInfo(JsonUtility.ToObjectFromJS(json.Get("thankReward").GetString()));

        unlockBuilding = new List<int>();
        JsonValue buildings = JsonUtility.ToObjectFromJS(json.Get("unlockBuilding").GetString());
        if (buildings != null && !buildings.IsNull())
        {
            JsonUtility.CopyJsonToIntList(buildings, unlockBuilding);
        }

        // Rows of {"id": science type, "level": n}; only configDic is filled, nothing here is
        // levelling up.
        unlockTechnology = new TechnologyInfo();
        JsonValue techs = JsonUtility.ToObjectFromJS(json.Get("unlockTechnology").GetString());
        if (techs != null && !techs.IsNull())
        {
            for (int i = 0; i < techs.GetLength(); i++)
            {
                TechInfo tech = new TechInfo(techs.Get(i));
                unlockTechnology.configDic[tech.Id] = tech;
            }
        }
    }

    /// <summary>
    /// Zero at the top level, where no next level exists.
    /// </summary>
    public void RefreshCurrentExp()
    {
        int nextTotal = PlayerInfo.GetInstance().GetTotalExpByLevel(level + 1);
        currentExp = nextTotal > totalExp ? nextTotal - totalExp : 0;
    }
}
