using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Hospital gates (关卡): a row of levels, each with a few tasks (GateItemConfig) counted like the
/// main line. The server sends the current gate as "missionId" and its task progress as
/// "missionInfo" ([{id, value}], id being a GateItemConfig id); KnapsackManager keeps both from the
/// player data. Task ids are GateKind values, patient config ids and 2000 + challenge level id.
/// </summary>
public class GateManager : BaseManager, IBaseManager
{
    private const string GATE_CONFIG = "GameConfigGate";
    private const string GATE_ITEM_CONFIG = "GameConfigGateItem";

    protected static GateManager instance;

    private Dictionary<int, GateConfig> mGateConfigById = new Dictionary<int, GateConfig>();
    private Dictionary<int, GateItemConfig> mGateItemConfigById = new Dictionary<int, GateItemConfig>();

    private int mGateId;
    /// <summary>
    /// Progress of the current gate's tasks, keyed by GateItemConfig id.
    /// </summary>
    private Dictionary<int, int> mGateValue = new Dictionary<int, int>();

    public static GateManager GetInstance()
    {
        if (null == instance)
        {
            instance = new GateManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        InitConfig();
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);
        yield return 1;
    }

    public override void Clear()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        mGateConfigById.Clear();
        mGateItemConfigById.Clear();
    }

    public override void ClearData()
    {
        mGateId = 0;
        mGateValue.Clear();
    }

    private void InitConfig()
    {
        mGateConfigById.Clear();
        mGateItemConfigById.Clear();
        JsonValue data = BJUtility.LoadJsonConfig(GATE_CONFIG);
        if (null != data && !data.IsNull())
        {
            data = data.Get("root");
            for (int i = 0; i < data.GetLength(); i++)
            {
                GateConfig config = new GateConfig();
                config.Init(data.Get(i));
                mGateConfigById[config.mId] = config;
            }
        }
        data = BJUtility.LoadJsonConfig(GATE_ITEM_CONFIG);
        if (null != data && !data.IsNull())
        {
            data = data.Get("root");
            for (int i = 0; i < data.GetLength(); i++)
            {
                GateItemConfig config = new GateItemConfig();
                config.Init(data.Get(i));
                mGateItemConfigById[config.mId] = config;
            }
        }
    }

    private void NetLoadInfo(JsonValue userJson)
    {
        SetGateInfo(KnapsackManager.GetInstance().GetGateIdJson(), KnapsackManager.GetInstance().GetGateInfoJson());
    }

    /// <summary>
    /// Takes the current gate and its task progress as the server sends them.
    /// </summary>
    public void SetGateInfo(JsonValue gateId, JsonValue gateInfo)
    {
        if (gateId != null && !gateId.IsNull())
        {
            mGateId = gateId.GetInt();
        }
        if (gateInfo != null && !gateInfo.IsNull())
        {
            mGateValue.Clear();
            for (int i = 0; i < gateInfo.GetLength(); i++)
            {
                mGateValue[gateInfo.Get(i).Get("id").GetInt()] = gateInfo.Get(i).Get("value").GetInt();
            }
        }
        ShowIsMainLineCompelete();
    }

    public int GetGateId()
    {
        return mGateId;
    }

    public GateConfig GetGateConfig(int id)
    {
        GateConfig config;
        mGateConfigById.TryGetValue(id, out config);
        return config;
    }

    public Dictionary<int, GateConfig> GetGateConfigs()
    {
        return mGateConfigById;
    }

    public GateItemConfig GetGateItemConfig(int id)
    {
        GateItemConfig config;
        mGateItemConfigById.TryGetValue(id, out config);
        return config;
    }

    /// <summary>
    /// The current gate's task ids (GateItemConfig ids).
    /// </summary>
    public List<int> GetGateItemIds()
    {
        return new List<int>(mGateValue.Keys);
    }

    public int GetGateItemValue(int itemId)
    {
        int value;
        mGateValue.TryGetValue(itemId, out value);
        return value;
    }

    /// <summary>
    /// One more event for every current task with this task id.
    /// </summary>
    public void AddGateValue(int taskId)
    {
        foreach (int itemId in GetGateItemIds())
        {
            GateItemConfig config = GetGateItemConfig(itemId);
            if (config != null && config.mTaskId == taskId)
            {
                mGateValue[itemId] += 1;
            }
        }
        ShowIsMainLineCompelete();
    }

    /// <summary>
    /// A level, count or rate for every current task with this task id: a cumulative task (isCount
    /// 1) keeps the best value seen, any other takes the latest.
    /// </summary>
    public void AddGateValue(int taskId, int level)
    {
        foreach (int itemId in GetGateItemIds())
        {
            GateItemConfig config = GetGateItemConfig(itemId);
            if (config != null && config.mTaskId == taskId)
            {
                if (config.mCount != 1 || mGateValue[itemId] < level)
                {
                    mGateValue[itemId] = level;
                }
            }
        }
        ShowIsMainLineCompelete();
    }

    /// <summary>
    /// True when the current gate has tasks and every one has reached its target.
    /// </summary>
    public bool IsGateComplete()
    {
        if (mGateValue.Count == 0)
        {
            return false;
        }
        foreach (KeyValuePair<int, int> pair in mGateValue)
        {
            GateItemConfig config = GetGateItemConfig(pair.Key);
            if (config == null || pair.Value < config.mTargetValue)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Tells the main UI whether to show the gate badge, and open gate panels to redraw.
    /// </summary>
    public void ShowIsMainLineCompelete()
    {
        EventNotificationCenter.GetInstance().Broadcast<bool>("gate_main_ui_compelete", IsGateComplete());
        EventNotificationCenter.GetInstance().Broadcast(SceneEvent.GATE_ITEM_REFRESH);
    }

    /// <summary>
    /// Claims the current gate's reward; the reply carries the currency and the next gate.
    /// </summary>
    public void GetGateReward(SystemDelegate.VoidDelegate onSuccess)
    {
        if (!IsGateComplete())
        {
            return;
        }
        SocketNetCommand command = new SocketNetCommand(NetProtocol.ON_GET_GATE_REV, delegate (JsonValue json)
        {
            KnapsackManager.GetInstance().ProcessCurrency(json, true);
            SetGateInfo(json.Get("missionId"), json.Get("missionInfo"));
            if (onSuccess != null)
            {
                onSuccess();
            }
        }, null);
        command.AddField("missionId", mGateId);
        SocketDelayManager.Instance.SendDelay(command, true);
    }
}
