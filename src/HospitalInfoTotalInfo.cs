/*
 * Holds ten integer hospital statistics and converts them to and from a JsonValue. The JsonValue
 * constructor reads each field under the same key that ToJson writes, so a ToJson result passed
 * back to that constructor yields the same values. Keys such as rommNum and curePercen must keep
 * their spelling on both sides.
 */
using UnityEngine;
using Newtonsoft.Json;

public class HospitalInfoTotalInfo
{
    public int score;
    public int rommNum;
    public int workerNum;
    public int cashAdd;
    public int curePercen;
    public int visitorNum;
    public int deadNum;
    public int cureNum;
    public int level;
    public int getAway;

    /// <summary>
    /// Leaves every field at 0.
    /// </summary>
    public HospitalInfoTotalInfo()
    { 
    
    }
    
    /// <summary>
    /// Reads each key with Get(...).GetInt(); the result for a missing key is whatever JsonValue
    /// returns.
    /// </summary>
    public HospitalInfoTotalInfo(JsonValue data)
    {
        score = data.Get("score").GetInt();
        rommNum = data.Get("rommNum").GetInt();
        workerNum = data.Get("workerNum").GetInt();
        cashAdd = data.Get("cashAdd").GetInt();
        curePercen = data.Get("curePercen").GetInt();
        visitorNum = data.Get("visitorNum").GetInt();
        deadNum = data.Get("deadNum").GetInt();
        cureNum = data.Get("cureNum").GetInt();
        level = data.Get("level").GetInt();
        getAway = data.Get("getAway").GetInt();
    }

    public void InitData(JsonValue userJson)
    { 

    }
    public JsonValue ToJson() 
    { 
        JsonValue json = new JsonValue();
        json.Add("score", score);
        json.Add("rommNum", rommNum);
        json.Add("workerNum", workerNum);
        json.Add("cashAdd", cashAdd);
        json.Add("curePercen", curePercen);
        json.Add("visitorNum", visitorNum);
        json.Add("deadNum", deadNum);
        json.Add("cureNum", cureNum);
        json.Add("level", level);
        json.Add("getAway", getAway);
        return json;
    }
}
