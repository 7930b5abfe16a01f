
/// <summary>
/// Holds one add-patient offer read from JSON: id, cost, minimum and maximum patients added, and
/// add type. Init sets each field only when its key is present. The daily report panel reads offers
/// 1 to 3 for their ranges and uses offer 3's cost.
/// </summary>
public class PatientAddConfig
{
    public int id_
    {
        get;
        private set;
    }

    public RewardInfo costInfo_
    {
        get;
        private set;
    }

    public int minAddCount_
    {
        get;
        private set;
    }

    public int maxAddCount_
    {
        get;
        private set;
    }

    public int addType_
    {
        get;
        private set;
    }
    
    public void Init(JsonValue data)
    {
        if (!data.Get("id").IsNull())
        {
            id_ = data.Get("id").GetInt();
        }
        if (!data.Get("costInfo").IsNull())
        {
            costInfo_ = new RewardInfo();
            // The costInfo value is turned back into text with ToString and parsed again before
            // InitCostInfo loads it.
            costInfo_.InitCostInfo(JsonUtility.ToObjectFromJS(((JsonValue)data.Get("costInfo")).ToString()));
        }
        if (!data.Get("minAddCount").IsNull())
        {
            minAddCount_ = data.Get("minAddCount").GetInt();
        }
        if (!data.Get("maxAddCount").IsNull())
        {
            maxAddCount_ = data.Get("maxAddCount").GetInt();
        }
        if (!data.Get("addType").IsNull())
        {
            addType_ = data.Get("addType").GetInt();
        }
    }

}
