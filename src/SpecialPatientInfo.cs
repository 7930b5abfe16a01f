/*
 * Holds one special patient offer: its notice id, patient type, buff configs keyed by buff type, a
 * reward level equal to the sum of the buff levels, and a JSON array of type and level pairs. One
 * constructor builds it from configs and writes that array. The other reads the array back and
 * looks each config up through PatientManager, so both keep buffConfig and buffInfo in step.
 */
using System.Collections.Generic;
using System;

public class SpecialPatientInfo
{
    /// <summary>
    /// The dictionary passed in is stored by reference, not copied, so later changes made by the
    /// caller show up here.
    /// </summary>
    public SpecialPatientInfo(string id_, Dictionary<PatientBuffType, PatientBuffConfig> buffConfig_, QuavaNixObjType type)
    {
        noticeId = id_;
        buffConfig = buffConfig_;
        patientType_ = type;
        rewardLevel_ = 0;
        buffInfo = JsonValue.Array();
        foreach (var buff in buffConfig.Values)
        {
            JsonValue buffInfo_ = new JsonValue();
            buffInfo_.Add("type", (int)buff.type);
            buffInfo_.Add("level", buff.level);
            buffInfo.Add(buffInfo_);
            // For buffs of levels 2 and 3, rewardLevel_ ends at 5.
            rewardLevel_ += buff.level;
        }
    }

    public SpecialPatientInfo(JsonValue json)
    {
        noticeId = json.Get("noticeId").GetString();
        patientType_ = (QuavaNixObjType)json.Get("patientId").GetInt();
        buffConfig = new Dictionary<PatientBuffType, PatientBuffConfig>(new FastEnumIntEqualityComparer<PatientBuffType>());
        rewardLevel_ = 0;
        buffInfo = json.Get("buffInfo");
        for (var i = 0; i < buffInfo.GetLength(); i++)
        {
            JsonValue buff = buffInfo.Get(i);
            PatientBuffConfig buffConfig_ = PatientManager.GetInstance().GetBuffConfig((PatientBuffType)buff.Get("type").GetInt(), buff.Get("level").GetInt());
            // Keyed by the looked-up config's type; Dictionary.Add throws if the array holds the
            // same buff type twice.
            buffConfig.Add(buffConfig_.type, buffConfig_);
            rewardLevel_ += buffConfig_.level;
        }
    }

    public string noticeId { get; private set; }
    public Dictionary<PatientBuffType, PatientBuffConfig> buffConfig { get; private set; }
    public int rewardLevel_ { get; private set; }
    public QuavaNixObjType patientType_ { get; private set; }
    public JsonValue buffInfo { get; private set; }

    public bool HasBuff(PatientBuffType type)
    {
        return buffConfig.ContainsKey(type);
    }

    /// <summary>
    /// Both lookups throw KeyNotFoundException for a type that is not present, so check HasBuff
    /// first.
    /// </summary>
    public int GetBuffFactor(PatientBuffType type)
    {
        return buffConfig[type].factor;
    }

    public PatientBuffConfig GetBuffConfig(PatientBuffType type)
    {
        return buffConfig[type];
    }
}
