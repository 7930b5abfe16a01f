/*
 * Keeps a table of buildings keyed by uid and two running totals, green and warm, built from the
 * state values of tree and warm buildings. UpdateInfo and DelInfo adjust a total and broadcast
 * greenval_change or warmval_change. GetStateByType turns a total and the patient count into a
 * level capped at 4. GetStateVal and GetStateColor map that level to a fraction and a colour.
 * GetFixBuild gathers buildings whose cooldown has run out, SendAllRepair sends them for repair,
 * and UpdateBuild applies the reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SystemDelegate;

public class StateManager : BaseManager, IBaseManager {

    public static StateManager instance;


    /// <summary>
    /// Holds the sum of stateValue over counted tree buildings. In this class it changes only
    /// through UpdateInfo, DelInfo and ClearData.
    /// </summary>
    public float green {
        get;
        set;
    }

    public float warm {
        get;
        set;
    }

    public Dictionary<string, ServerBuildingInfo> serverbuildInfoDic = new Dictionary<string, ServerBuildingInfo>();


    public static StateManager GetInstance() {
        if (instance == null) {
            instance = new StateManager();
        }
        return instance;
    }

    public override System.Collections.IEnumerator Init() {
        InitConfig();
        yield return 1;
    }

    void OnDestroy() {
    }

    void NetLoadInfo(JsonValue userJson) {
    }

    public void InitConfig() {
    }

    public void UpdateInfo(ServerBuildingInfo info, bool isAdd) {
        if (serverbuildInfoDic.ContainsKey(info.uid)) {
            serverbuildInfoDic[info.uid] = info;
        } else {
            serverbuildInfoDic.Add(info.uid, info);
        }
        // addTriger records that the building's value is not yet counted. A total moves only when
        // the flag equals isAdd, and the flag then flips. With a stateValue of 5, an add on a true
        // flag adds 5 and clears the flag. A second add does nothing, and a removal subtracts 5
        // and sets the flag again.
        if (info.addTriger != isAdd) {
            return;
        }
        info.addTriger = !isAdd;
        float value = (isAdd ? 1 : -1) * info.config.stateValue;
        if (info.config.bulidType == (int)BuildType.TreeBuild) {
            green += value;
            EventNotificationCenter.GetInstance().Broadcast("greenval_change", info.config.bulidType);
        } else if (info.config.bulidType == (int)BuildType.WarmBuild) {
            warm += value;
            EventNotificationCenter.GetInstance().Broadcast("warmval_change", info.config.bulidType);
        }
    }

    public void DelInfo(ServerBuildingInfo info) {
       
        if (serverbuildInfoDic.ContainsKey(info.uid)) {
            serverbuildInfoDic.Remove(info.uid);
        }
        // A true flag means the value is not in the totals, so only a counted building subtracts
        // its value here. The entry leaves the table either way.
        if (info.addTriger) {
            return;
        }
        info.addTriger = true;
        float value = -1 * info.config.stateValue;
        if (info.config.bulidType == (int)BuildType.TreeBuild) {
            green += value;
            EventNotificationCenter.GetInstance().Broadcast("greenval_change", info.config.bulidType);
        } else if (info.config.bulidType == (int)BuildType.WarmBuild) {
            warm += value;
            EventNotificationCenter.GetInstance().Broadcast("warmval_change", info.config.bulidType);
        }
    }

    public bool IsShowTips() {
        bool isActive = false;
        foreach (string uid in serverbuildInfoDic.Keys) {
            // True as soon as one building is not Normal and has no cooldown left; an empty table
            // gives false.
            if (serverbuildInfoDic[uid].currentState != QuavaNixObjState.Normal && serverbuildInfoDic[uid].serverTimeCd <= 0) {
                isActive = true;
                break;
            }
        }
        return isActive;
    }

    public int GetStateByType(BuildType type) {
        int count = PatientManager.GetInstance().GetAllPatientCount();
        float val = 0;
        if (type == BuildType.TreeBuild) {
            val = green;
        } else if (type == BuildType.WarmBuild) {
            val = warm;
        }
        // With no patients no ratio can be formed: a nonzero total gives level 4, and a zero total
        // gives 1.
        if (count == 0) {
            if (val != 0) {
                return 4;
            }
            return 1;
        }
        if (type == BuildType.TreeBuild) {
            // The level is one plus the total divided by patients times the coefficient, floored
            // and capped only from above at 4. A total of 10 with 5 patients and a coefficient of
            // 2 gives floor(1 + 1) = 2.
            return Math.Min(4, Mathf.FloorToInt(1 + (float)val / ((float)count * GlobalConfig.GetInstance().patientGreenCoefficient)));
        } else if (type == BuildType.WarmBuild) {
            return Math.Min(4, Mathf.FloorToInt(1 + (float)val / ((float)count * GlobalConfig.GetInstance().patientWarmthCoefficient)));
        }
        // Any other building type reads as level 1.
        return 1;
    }

    public override void Clear() {
    }

    public override void ClearData() {
        serverbuildInfoDic.Clear();
        green = 0;
        warm = 0;
    }

    public List<ServerBuildingInfo> GetFixBuild() {
        List<ServerBuildingInfo> fixList = new List<ServerBuildingInfo>();
        foreach (string uid in serverbuildInfoDic.Keys) {
            // A building qualifies once its serverTimeCd is zero or below.
            if (serverbuildInfoDic[uid].serverTimeCd <= 0) {
                fixList.Add(serverbuildInfoDic[uid]);
            }
        }
        return fixList;
    }

    public void UpdateBuild(JsonValue json) {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);
        JsonValue buildInfo = json.Get("updateBuildingInfo");
        for (int i = 0; i < buildInfo.GetLength(); i++) {
            string buildId = buildInfo.Get(i).Get("buildId").GetString();
            if (serverbuildInfoDic.ContainsKey(buildId)) {
                serverbuildInfoDic[buildId].UpdateInfo(buildInfo.Get(i));
                serverbuildInfoDic[buildId].UpdateState(QuavaNixObjState.Normal);
            }
        }
    }

    public float GetStateVal(int stateType) {
        switch (stateType) {
            case 1:
                // Levels 1 to 4 map to quarters of a full bar, and any other value gives 0.
                return 0.25f;
            case 2:
                return 0.5f;
            case 3:
                return 0.75f;
            case 4:
                return 1f;
            default:
                return 0;
        }
    }

    public Color32 GetStateColor(int stateType) {
        switch (stateType) {
            // Level 1 is red and level 2 orange. Level 3, level 4 and any other value share the
            // same green.
            case 1:
                return new Color32(255, 46, 46, 255);
            case 2:
                return new Color32(199, 123, 49, 255);
            case 3:
                return new Color32(64, 156, 6, 255);
            case 4:
                return new Color32(64, 156, 6, 255);
            default:
                return new Color32(64, 156, 6, 255);
        }
    }

    public void SendAllRepair(List<ServerBuildingInfo> fixList) {
        JsonValue values = JsonValue.Array();
        for (int i = 0; i < fixList.Count; i++) {
            values.Add(fixList[i].uid);
        }
        // Sends the uids as one array. The reply goes to UpdateBuild, which applies currency and
        // then gives the new data and the Normal state to each returned buildId still in the
        // table.
        SocketNetCommand command = new SocketNetCommand(22015, UpdateBuild, null);
        command.AddField("repairInfo", values);
        SocketManager.GetInstance().Send(command);
    }
}
