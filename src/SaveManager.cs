/*
 * Tracks buildings of the save type, keyed by uid, and runs them against the game clock. An entry
 * whose serverTime is at or before the current time counts as free, and a later one as busy.
 * SavePatient picks a free building, and SendSaveCmd marks it busy locally before the request goes
 * out. The reply to SendSpeedUp is applied through UpdateBuild(JsonValue). ActiveAllHud switches
 * the HUD of busy buildings, and ClearData empties the table.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using QuavaNix;
using DG.Tweening;
using SystemDelegate;


public class SaveManager : BaseManager, IBaseManager {

    /// <summary>
    /// Created lazily by GetInstance; every method below works on this one shared table.
    /// </summary>
    public static SaveManager instance;

    public Dictionary<string, SaveBuildingInfo> savebuildInfoDic = new Dictionary<string, SaveBuildingInfo>();

    public static SaveManager GetInstance() {
        if (instance == null) {
            instance = new SaveManager();
        }
        return instance;
    }

    public override System.Collections.IEnumerator Init() {
        InitConfig();
        yield return 1;
	}

    void OnDestroy() {
    }

    public void InitConfig() {
    }

    public void UpdateInfo(SaveBuildingInfo info) {
        // Indexer assignment adds a new uid or replaces the stored entry, so a repeated update
        // never throws on a duplicate key.
        savebuildInfoDic[info.uid] = info;
    }

    public void DelInfo(SaveBuildingInfo info) {
        if (savebuildInfoDic.ContainsKey(info.uid)) {
            savebuildInfoDic.Remove(info.uid);
        }
    }

    public bool IsHaveSaveBuilding() {
        foreach (string uid in savebuildInfoDic.Keys) {
            // Returns at the first free building; an empty table gives false.
            if (savebuildInfoDic[uid].serverTime <= GameManager.GetInstance().GetCurrentTime()) {
                return true;
            }
        }
        return false;
    }

    public void SavePatient(string patientId, string configId) {
        foreach (string uid in savebuildInfoDic.Keys) {
            // Only one building takes the patient: the first free one the dictionary enumeration
            // yields. Nothing is sent when none is free.
            if (savebuildInfoDic[uid].serverTime <= GameManager.GetInstance().GetCurrentTime()) {
                SendSaveCmd(uid, patientId, configId);
                break;
            }
        }
    }

    public void ActiveAllHud(string withoutId = "") {
        if (FriendManager.instance.IsVisiting()) {
            return;
        }
        foreach (string uid in savebuildInfoDic.Keys) {
            SaveBuilding saveBuilding = (SaveBuilding)(savebuildInfoDic[uid].building);
            // Free buildings are left untouched. Only busy ones get their HUD switched: off for
            // withoutId and on for every other uid.
            if ((uid != withoutId && savebuildInfoDic[uid].serverTime > GameManager.GetInstance().GetCurrentTime())) {
                saveBuilding.ActiveHud(true);
            } else if (uid == withoutId && savebuildInfoDic[uid].serverTime > GameManager.GetInstance().GetCurrentTime()) {
                saveBuilding.ActiveHud(false);
            }
        }
    }

    public override void Clear() {
    }


    public override void ClearData() {
        savebuildInfoDic.Clear();
    }

    public void UpdateBuild(JsonValue json) {
        string buildId = string.Empty;
        KnapsackManager.GetInstance().ProcessCurrency(json, false);
        JsonValue building = json.Get("updateBuilding");
        buildId = building.Get("buildId").GetString();
        if (savebuildInfoDic.ContainsKey(buildId)) {
            savebuildInfoDic[buildId].UpdateInfo(building);
        }
    }

    public void UpdateBuild(string buildId, string SavePatientId, long operaTime) {
        if (savebuildInfoDic.ContainsKey(buildId)) {
            // The value passed is the start time plus the building's cure duration; an operaTime
            // of 1000 and a cure time of 300 pass 1300.
            savebuildInfoDic[buildId].UpdateInfo(operaTime + savebuildInfoDic[buildId].GetCureNeedTime(), SavePatientId);
        }
    }


    public void SendSaveCmd(string buildId, string patientId, string configId) {
        long operaTime = GameManager.GetInstance().GetCurrentTime();
        // The local entry is updated before the request is queued, so the building reads as busy
        // at once rather than after the server answers.
        UpdateBuild(buildId, configId, operaTime);
        SocketNetCommand _command = new SocketNetCommand(22312, null, null);
        _command.AddField("buildId", buildId);
        _command.AddField("patientId", patientId);
        _command.AddField("operaTime", operaTime);

        SocketDelayManager.Instance.SendDelay(_command, false);
    }

    public void SendSpeedUp(string buildId) {
        // The reply goes to UpdateBuild(JsonValue), which applies currency and then the
        // updateBuilding object, but only to a buildId still in the table.
        SocketNetCommand _command = new SocketNetCommand(22313, UpdateBuild, null);
        _command.AddField("buildId", buildId);
        _command.AddField("operaTime", GameManager.GetInstance().GetCurrentTime());
        SocketDelayManager.Instance.SendDelay(_command, true);
    }
}
