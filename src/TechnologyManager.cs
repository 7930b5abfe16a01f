/*
 * Manages research. It holds the technology config grouped by science type and level, the player's
 * progress in mTechInfo, and a visited player's progress in mVisitInfo. Init loads the config and
 * subscribes to the player-info and level-up broadcasts. Player info fills mTechInfo; CheckUnlock
 * then requests any science now reachable, and CheckLevelUp starts a one-second poll that
 * announces finished upgrades. Unlock, upgrade and speed-up requests reload mTechInfo from their
 * replies, and ActiveTip refreshes the tip controller once InitTip has been called.
 */
using System.Collections.Generic;
using SystemDelegate;
using System.Collections;
using UnityEngine;
using System;


public class TechnologyManager : BaseManager, IBaseManager {

    private const string TECHNOLOGY_CONFIG = "GameConfigTechnology";

    public static TechnologyManager instance;
    /// <summary>
    /// Gate for ActiveTip. It stays false until InitTip is called, and tip refreshes before then
    /// are dropped.
    /// </summary>
    public bool IsInitTip;
    /// <summary>
    /// Set when player technology data has loaded and reset by ClearData; CheckUnlock does nothing
    /// while it is false.
    /// </summary>
    private bool isInit;
    /// <summary>
    /// Handle of the running level-up poll, kept so CheckLevelUp can stop it before starting
    /// another.
    /// </summary>
    Coroutine cor;
    private Dictionary<ScienceType, Dictionary<int, TechnologyConfig>> technologyConfigDic = new Dictionary<ScienceType, Dictionary<int, TechnologyConfig>>(new FastEnumIntEqualityComparer<ScienceType>());
    public TechnologyInfo mTechInfo = new TechnologyInfo();
    public TechnologyInfo mVisitInfo = new TechnologyInfo();

    public event IntDelegate OnUpgradeEvent;

    public static TechnologyManager GetInstance() {
        if (instance == null) {
            instance = new TechnologyManager();
        }
        return instance;
    }

    public override IEnumerator Init() {
        InitConfig();
        // Listeners are removed before being added, so a repeated Init leaves one subscription
        // each.
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", CheckUnlock);
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", CheckUnlock);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);

        yield return 1;
    }

    public void InitTip() {
        IsInitTip = true;
    }

    void NetLoadInfo(JsonValue userJson) {
        JsonValue techInfo = userJson.Get("technologyInfo");
        if (techInfo == null) {
            return;
        }
        mTechInfo.Clear();
        mTechInfo.Load(techInfo);
        isInit = true;
        CheckUnlock();
        CheckLevelUp();
    }

    public void InitConfig() {
        JsonValue json = BJUtility.LoadJsonConfig(TECHNOLOGY_CONFIG);
        if (json == null || json.IsNull()) {
            return;
        }
        json = json.Get("root");
        for (int i = 0; i < json.GetLength(); i++) {
            JsonValue item = json.Get(i);
            TechnologyConfig info = new TechnologyConfig(item);
            if (!technologyConfigDic.ContainsKey(info.id)) {
                technologyConfigDic[info.id] = new Dictionary<int, TechnologyConfig>();
            }
            // The outer key is the science id and the inner key the level; a repeated pair keeps
            // the last entry loaded.
            technologyConfigDic[info.id][info.level] = info;
        }
    }
    
    IEnumerator _CheckLevel() {
        // Runs while any upgrade is recorded. Every second it broadcasts study_science and records
        // the main line value (science id plus 1000) for each upgrade whose end time has passed.
        // It then calls CleanLevelList before waiting.
        while (IsHaveLevelUpInfo()) {
            foreach (ScienceType id in mTechInfo.levelUpDic.Keys) {
                if (mTechInfo.levelUpDic[id].levelUpEndTime <= GameManager.GetInstance().GetCurrentTime()) {
                    EventNotificationCenter.GetInstance().Broadcast("study_science", (int)id, mTechInfo.levelUpDic[id].level);
                    BJDebug.LogWarning("科技升级完成啦！id:" + mTechInfo.levelUpDic[id].Id + "level:" + mTechInfo.levelUpDic[id].level);
                    MainLineManager.GetInstance().AddMainLineValue((int)id + 1000, mTechInfo.levelUpDic[id].level);
                }
            }
            mTechInfo.CleanLevelList();
            yield return new WaitForSeconds(1);
        }
    }

    public TechInfo GetLevelUpInfo() {
        if (IsHaveLevelUpInfo()) {
            foreach (ScienceType id in mTechInfo.levelUpDic.Keys) {
                // Returns an upgrade whose end time is still ahead, or null when there is none.
                if (mTechInfo.levelUpDic[id].levelUpEndTime > GameManager.GetInstance().GetCurrentTime()) {
                    return mTechInfo.levelUpDic[id];
                }
            }
        }
        return null;
    }

    public void GetVisitInfo(JsonValue json) {
        if (json == null) {
            return;
        }
        // Loads into mVisitInfo without clearing it first, unlike NetLoadInfo.
        mVisitInfo.Load(json);
    }

    public List<int> GetPatientIds(ScienceType type, int level) {
        List<int> patientIds = new List<int>();
        
        Dictionary<int,TechnologyConfig> dic = GetDicByType(type);
        // Joins the patient ids of every level up to the given one, so level 2 joins the lists of
        // levels 1 and 2. The break at the first larger key relies on levels enumerating in
        // ascending order.
        foreach (int val in dic.Keys) {
            if (val > level) {
                break;
            }
            int length = dic[val].patientIds.Count;
            for (int i = 0; i < length; i++) {
                patientIds.Add(dic[val].patientIds[i]);
            }
        }
        return patientIds;
    }

    public void CheckLevelUp() {
        if (cor != null) {
            // Stopping the old coroutine first keeps a single poller when several replies restart
            // it.
            GameManager.GetInstance().StopCoroutine(cor);
        }
        cor = GameManager.GetInstance().StartCoroutine(_CheckLevel());
    }

    public bool IsHaveLevelUpInfo() {
        return !(mTechInfo.levelUpDic.Count == 0);
    }

    public override void Clear() {
        technologyConfigDic.Clear();
    }

    public override void ClearData() {
        isInit = false;
    }

    public TechnologyConfig GetTechConfig(ScienceType type, int level) {
        TechnologyConfig info;
        if (!technologyConfigDic.ContainsKey(type) || !technologyConfigDic[type].TryGetValue(level, out info)) {
            return null;
        }
        return info;
    }

    public void CheckUnlock() {
        if (!isInit) {
            return;
        }
        foreach (ScienceType id in technologyConfigDic.Keys) {
            foreach (int level in technologyConfigDic[id].Keys) {
                // Only level-1 entries count here. A science the player lacks whose unlock level
                // the player has reached triggers an unlock request.
                if (level == 1 && !mTechInfo.Contains(id) && technologyConfigDic[id][level].unlockLevel <= PlayerInfo.GetInstance().GetLevel()) {
                    OnUnlockScience((int)id);
                }
            }
        }
        ActiveTip();
    }

    public Dictionary<int, TechnologyConfig> GetDicByType(ScienceType type) {
        if (technologyConfigDic.ContainsKey(type)) {
            return technologyConfigDic[type];
        }
        return null;
    }

    public Dictionary<ScienceType, Dictionary<int, TechnologyConfig>> GetDicData() {
        return technologyConfigDic;
    }

    public TechnologyConfig GetCurTechConfig(ScienceType type) {
        TechnologyConfig info;
        if (mTechInfo.configDic.ContainsKey(type)) {
            // While an upgrade runs, the stored level is not yet in effect, so the previous
            // level's config is used. A stored level of 3 still upgrading yields level 2, and a
            // science not owned yields level 1.
            int level = mTechInfo.configDic[type].IsLevelUpEnd() ? mTechInfo.configDic[type].level : mTechInfo.configDic[type].level - 1;
            info = GetTechConfig(type, level);
        } else {
            info = GetTechConfig(type, 1);
        }
        return info;
    }

    public void ActiveTip() {
        if (!IsInitTip) {
            return;
        }
        // The upgrade tip shows only when nothing is upgrading and some level can be bought.
        // Otherwise the cooldown view shows the running upgrade.
        TechnologyTipController.Instance.Show(!IsHaveLevelUpInfo() && IsCanUpgrade());
        if (IsHaveLevelUpInfo()) {
            TechnologyTipController.Instance.ShowCD(true, GetLevelUpInfo());
        } else {
            TechnologyTipController.Instance.ShowCD(false, null);
        }
    }

    public bool IsCanUpgrade() {
        bool isActive = false;
        foreach (ScienceType id in technologyConfigDic.Keys) {
            foreach (int level in technologyConfigDic[id].Keys) {
                // Any level above 1 that the player lacks but has reached the unlock level for
                // makes this true. The break leaves only the inner loop, but the result is already
                // fixed.
                if (level != 1 && !IsHaveTechnology(id, level) && PlayerInfo.GetInstance().GetLevel() >= technologyConfigDic[id][level].unlockLevel) {
                    isActive = true;
                    break;
                }
            }
        }
        return isActive;
    }

    public bool CheckHasThisTechonolgy(NeedTechonolgyInfo info) {
        if (info == null) {
            return true;
        }
        return IsContainsTechnology(info.NeedTechList);
    }

    public bool IsContainsTechnology(List<NeedTechonolgyItem> NeedList) {
        // Starting at true lets an empty requirement list pass; the loop stops at the first
        // missing technology.
        bool isHave = true;
        for (int i = 0; i < NeedList.Count; i++) {
            isHave = IsHaveTechnology(NeedList[i].needId, NeedList[i].needLevel);
            if (!isHave) {
                break;
            }
        }
        return isHave;
    }

    public bool IsHaveTechnology(ScienceType id, int level) {
        if (mTechInfo != null && mTechInfo.configDic.ContainsKey(id)) {
            // A level counts as owned when it is below the stored level, or equal to it once the
            // upgrade has finished. With a stored level of 3 still upgrading, level 2 is owned and
            // level 3 is not.
            if (mTechInfo.configDic[id].level - 1 >= level ||
                (mTechInfo.configDic[id].level >= level && mTechInfo.configDic[id].IsLevelUpEnd()) ) {
                return true;
            }
        }
        return false;
    }

    public void OnUnlockScience(int id) {
        SocketNetCommand command = new SocketNetCommand(22400,
            (JsonValue json) => {
                // On reply, progress reloads and the science is reported at level 1 both to the
                // main line (id plus 1000) and to the study_science broadcast.
                KnapsackManager.GetInstance().ProcessCurrency(json, false);
                mTechInfo.Load(json.Get("technologyInfo"));
                MainLineManager.GetInstance().AddMainLineValue(id + 1000, 1);
                EventNotificationCenter.GetInstance().Broadcast("study_science", id, 1);
            }, null);
        command.AddField("configId", id);
        SocketManager.GetInstance().Send(command);
    }

    public void OnUpScience(int id) {
        SocketNetCommand command = new SocketNetCommand(22401,
            (JsonValue json) => {
                KnapsackManager.GetInstance().ProcessCurrency(json, true);
                mTechInfo.Load(json.Get("technologyInfo"));
                // Restarting the poll picks up the new upgrade's end time, so its completion gets
                // announced.
                CheckLevelUp();
                if (OnUpgradeEvent != null) {
                    OnUpgradeEvent(id);
                }
                ActiveTip();
            }, null);
        command.AddField("id", id);
        SocketManager.GetInstance().Send(command);
    }

    public void OnSpeedScience(int id, VoidDelegate OnSuccess = null) {
        SocketNetCommand command = new SocketNetCommand(22402,
            (JsonValue json) => {
                KnapsackManager.GetInstance().ProcessCurrency(json, true);
                mTechInfo.Load(json.Get("technologyInfo"));
                if (OnSuccess != null) {
                    OnSuccess();
                }
                CheckLevelUp();
                // The stored level is broadcast and recorded here directly rather than left to the
                // poll.
                EventNotificationCenter.GetInstance().Broadcast("study_science", id, (int)mTechInfo.configDic[(ScienceType)id].level);
                MainLineManager.GetInstance().AddMainLineValue(id + 1000, (int)mTechInfo.configDic[(ScienceType)id].level);
                ActiveTip();
            }, null);
        command.AddField("id", id);
        SocketManager.GetInstance().Send(command);
    }
}
