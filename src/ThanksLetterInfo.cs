/*
 * A thanks letter's id, patient id and rewards, read from server JSON or created locally with a
 * new GUID and the player's current thank reward.
 */
using UnityEngine;

public class ThanksLetterInfo {

    public string id { get; private set; }
    public int patientConfigId { get; private set; }
    public RewardInfo rewardInfo { get; private set; }

    public ThanksLetterInfo (JsonValue json)
    {
        id = json.Get("letterId").GetString();
        patientConfigId = json.Get("patientId").GetInt();

        rewardInfo = new RewardInfo();
        // Only reward entries are read; the letter's cost list stays empty.
        rewardInfo.InitRewardInfo(json.Get("rewardInfo"));
    }
    public ThanksLetterInfo(int patientId)
    {
        patientConfigId = patientId;
        id = PlatformUtility.GenerateGUID();
        rewardInfo = PlayerInfo.GetInstance().GetCurrentThankInfo();
    }
}
