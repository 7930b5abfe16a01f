/*
 * Keeps the equipment catalogue loaded from two JSON configs, plus the player's owned equipment
 * indexed three ways: by equip id, by wear slot and by quality. Init loads the configs and
 * subscribes NetLoadInfo to the player-info fetch event. NetLoadInfo rebuilds the id index from
 * the server payload, then derives the slot and quality indexes from it. Later server deltas
 * arrive through NetAboutEquip, SaleQualityEquip and AddEquipList, which edit the indexes in
 * place. The static getters read through the singleton, so GetInstance must have created it before
 * any of them is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EquipManager : BaseManager, IBaseManager
{
    /// <summary>
    /// Names handed to BJUtility.LoadJsonConfig; each loaded document is expected to hold its rows
    /// under "root".
    /// </summary>
    private const string EQUIP_CONFIG = "GameConfigEquip";
    private const string EQUIP_ATT_CONFIG = "GameConfigEquipAttrRandom";
    /// <summary>
    /// Singleton set by GetInstance; the static getters below dereference it directly, with no null
    /// check.
    /// </summary>
    protected static EquipManager instance = null;
    /// <summary>
    /// Catalogue keyed by config id and filled by InitEquipConfig; a later row with the same Id
    /// overwrites an earlier one.
    /// </summary>
    private Dictionary<int, EquipConfig> mEquipConfigById = new Dictionary<int, EquipConfig>();
    /// <summary>
    /// Attribute roll rows grouped by attribute type; GetEquipAttConfig picks the row for a quality
    /// within one group.
    /// </summary>
    private Dictionary<AttType, List<EquipAttConfig>> mEquipAttConfig = new Dictionary<AttType, List<EquipAttConfig>>();

    /// <summary>
    /// Owned equipment keyed by equipId; the slot and quality indexes hold these same EquipInfo
    /// objects, not copies.
    /// </summary>
    private Dictionary<string, EquipInfo> mEquipInfoByEquipId = new Dictionary<string, EquipInfo>();
    private Dictionary<WearPos, List<EquipInfo>> mEquipInfoByEquipPos = new Dictionary<WearPos, List<EquipInfo>>(new FastEnumIntEqualityComparer<WearPos>());
    private Dictionary<Quality, List<EquipInfo>> mEquipInfoByQuality = new Dictionary<Quality, List<EquipInfo>>();

    /// <summary>
    /// Empties only the config tables; owned equipment is emptied separately by ClearData.
    /// </summary>
    public override void Clear()
    {
        mEquipConfigById.Clear();
        mEquipAttConfig.Clear();
    }

    public override void ClearData()
    {
        mEquipInfoByEquipId.Clear();
        mEquipInfoByEquipPos.Clear();
        mEquipInfoByQuality.Clear();
    }

    public static EquipManager GetInstance()
    {
        if (instance == null)
        {
            instance = new EquipManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        InitEquipConfig();

        // Removing before adding keeps a single subscription if Init runs more than once.
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetLoadInfo);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetLoadInfo);

        // Yields once so the caller's coroutine resumes after the configs are loaded.
        yield return 1;
    }

    public void NetLoadInfo(JsonValue userJson)
    {
        // Order matters: the slot and quality rebuilds iterate the id map, so the id map has to be
        // filled first.
        InitEquipInfo(userJson);
        InitEquipPos();
        InitEquipQuality();

        BroadcastEquip();
    }

    private void InitEquipPos()
    {
        // Clearing first lets the rebuild run repeatedly; without it, each run would append every
        // item to its slot list again.
        mEquipInfoByEquipPos.Clear();

        foreach (KeyValuePair<string, EquipInfo> pair in mEquipInfoByEquipId)
        {
            EquipInfo equip = pair.Value as EquipInfo;
            NetAboutEquipWear(equip);
        }
    }

    private void InitEquipQuality()
    {
        mEquipInfoByQuality.Clear();

        foreach (KeyValuePair<string, EquipInfo> pair in mEquipInfoByEquipId)
        {
            EquipInfo equip = pair.Value as EquipInfo;
            NetAboutEquipQuality(equip);
        }
    }


    /// <summary>
    /// 处理装备信息的改动
    /// 新增装备 删除装备
    /// </summary>
    public void NetAboutEquip(JsonValue data,bool tip=false)
    {
        RewardInfo rewardInfo = new RewardInfo();
       // Batch additions ("addEquips") and a single addition ("addEquip") are both handled in one
       // payload; each new item is also filed by slot and quality.
       JsonValue obj = data.Get("addEquips");

        if (!obj.IsNull())
        {
            for (int i = 0; i < obj.GetLength(); i++)
            {
                EquipInfo info = new EquipInfo(obj.Get(i));
                mEquipInfoByEquipId[info.equipId] = info;

                NetAboutEquipWear(info);
                NetAboutEquipQuality(info);
            }
        }

        JsonValue obj1 = data.Get("addEquip");

        if (!obj1.IsNull())
        {
            EquipInfo info = new EquipInfo(obj1);
            mEquipInfoByEquipId[info.equipId] = info;

            NetAboutEquipWear(info);
            NetAboutEquipQuality(info);
        }


        // When both keys are present, the id is read from "removeEquip" and "deleteEquip" is
        // ignored.
        if (!data.Get("removeEquip").IsNull()||!data.Get("deleteEquip").IsNull())
        {
            string deleteEquipID = string.Empty;
            if (!data.Get("removeEquip").IsNull())
            {
                deleteEquipID = data.Get("removeEquip").Get("equipId").GetString();
            }
            else if (!data.Get("deleteEquip").IsNull())
            {
                deleteEquipID = data.Get("deleteEquip").Get("equipId").GetString();
            }

            EquipInfo info = mEquipInfoByEquipId[deleteEquipID];
            EquipConfig config = GetEquipConfig(info.configId);
            // The removed item is recorded as a cost of one, so the optional tip can show what
            // left the inventory.
            rewardInfo.AddCostItem(new KnapsackItem(config.Id, 1));

            List<EquipInfo> infosPos = mEquipInfoByEquipPos[config.WearPos];
            // The break straight after Remove is required: continuing a foreach over a list that
            // has just been modified throws InvalidOperationException.
            foreach (EquipInfo item in infosPos)
            {
                if (string.Equals(item.equipId, info.equipId))
                {
                    infosPos.Remove(item);
                    break;
                }
            }

            if(tip)
                WeakTip.CreateRewardAndCostTip(rewardInfo);
            mEquipInfoByEquipId.Remove(deleteEquipID);
            mEquipInfoByEquipPos[config.WearPos].Remove(info);
            mEquipInfoByQuality[config.Quiality].Remove(info);
        }

        // Runs after every delta, including one that only adds, so the "can wear" indicator
        // follows the new inventory.
        BroadcastEquip();
    }

    /// <summary>
    ///  通过品质批量处理装备
    /// </summary>
    public void SaleQualityEquip(List<EquipInfo> infos)
    {
        for (int i = 0; i < infos.Count; i++)
        {
            // The config is read with the indexer, so an item whose configId is absent from the
            // catalogue throws KeyNotFoundException.
            EquipConfig config = mEquipConfigById[infos[i].configId];
            RewardInfo rewardInfo = new RewardInfo();
            rewardInfo.AddCostItem(new KnapsackItem(config.Id, 1));
            mEquipInfoByEquipId.Remove(infos[i].equipId);
            if (mEquipInfoByEquipPos[config.WearPos].Contains(infos[i]))
            {
                mEquipInfoByEquipPos[config.WearPos].Remove(infos[i]);
            }
            if (mEquipInfoByQuality.ContainsKey(config.Quiality))
            {
                mEquipInfoByQuality.Remove(config.Quiality);
            }
        }

        BroadcastEquip();
    }


    // 根据装备穿戴规则  判别是否有可以穿戴的装备
    public void BroadcastEquip()
    {
        // The loop does not stop at the first match; the result is true as soon as any clerk has a
        // wearable item, and is then broadcast once.
        bool canWear = false;
        Dictionary<string, ClerkInfo> infos = ClerkManager.GetInstance().GetClerkInfos();
        foreach (ClerkInfo workerInfo in infos.Values)
        {
            if (isEquipDressOfType(workerInfo))
            {
                canWear = true;
            }
        }
        
        EventNotificationCenter.GetInstance().Broadcast<bool>("have_equip_can_wear", canWear);
    }

    /// <summary>
    /// Files an item under its configured wear slot, creating the slot list on first use; the
    /// catalogue must already be loaded, since the config is read with the indexer.
    /// </summary>
    public void NetAboutEquipWear(EquipInfo info)
    {
        EquipConfig config = mEquipConfigById[info.configId];
        if (!mEquipInfoByEquipPos.ContainsKey(config.WearPos))
        {
            mEquipInfoByEquipPos[config.WearPos] = new List<EquipInfo>();
        }

        mEquipInfoByEquipPos[config.WearPos].Add(info);
    }

    /// <summary>
    /// Same pattern as NetAboutEquipWear, keyed by the config's quality.
    /// </summary>
    public void NetAboutEquipQuality(EquipInfo info)
    {
        EquipConfig config = mEquipConfigById[info.configId];
        if (!mEquipInfoByQuality.ContainsKey(config.Quiality))
        {
            mEquipInfoByQuality[config.Quiality] = new List<EquipInfo>();
        }

        mEquipInfoByQuality[config.Quiality].Add(info);
    }

    /// <summary>
    /// A payload without "equipInfo" leaves the previous id map untouched; otherwise the map is
    /// replaced wholesale by the listed items.
    /// </summary>
    private void InitEquipInfo(JsonValue userJson)
    {
        if (userJson.Get("equipInfo").IsNull())
        {
            return;
        }

        JsonValue data = userJson.Get("equipInfo");

        if (data == null)
            return;

        mEquipInfoByEquipId.Clear();

        for (int i = 0; i < data.GetLength(); i++)
        {
            EquipInfo info = new EquipInfo(data.Get(i));
            mEquipInfoByEquipId[info.equipId] = info;
        }

    }

    private void InitEquipConfig()
    {
        JsonValue data = BJUtility.LoadJsonConfig(EQUIP_CONFIG);

        // If the main config is missing, the method returns here and the attribute config is not
        // loaded either.
        if (data == null || data.IsNull())
            return;

        data = data.Get("root");

        for (int i = 0; i < data.GetLength(); i++)
        {
            JsonValue obj = data.Get(i);
            EquipConfig config = new EquipConfig(obj);
            mEquipConfigById[config.Id] = config;
        }

        data = BJUtility.LoadJsonConfig(EQUIP_ATT_CONFIG);

        if (data == null || data.IsNull())
            return;

        data = data.Get("root");

        for (int i = 0; i < data.GetLength(); i++)
        {
            JsonValue obj = data.Get(i);
            EquipAttConfig config = new EquipAttConfig(obj);
            // Rows sharing an attribute type are appended in file order, which is the order
            // GetEquipAttConfig scans.
            if (mEquipAttConfig.ContainsKey(config.attrType))
            {
                mEquipAttConfig[config.attrType].Add(config);
            }
            else
            {
                mEquipAttConfig[config.attrType] = new List<EquipAttConfig>();
                mEquipAttConfig[config.attrType].Add(config);
            }

        }
    }

    //装备属性条
    public EquipAttConfig GetEquipAttConfig(AttType attType, int equipQuality)
    {
        List<EquipAttConfig> list = mEquipAttConfig[attType];

        foreach (EquipAttConfig item in list)
        {
            if (item.quality == equipQuality)
            {
                return item;
            }
        }

        return null;
    }


    //当前清单（装备）是否有某种工种可以穿戴的
    public bool isEquipDressOfType(ClerkInfo clerkInfo)
    {
        // True as soon as one owned item is allowed for this clerk's type (or for Common) and
        // clerkInfo.IsEquipOfWearPos returns false for that item's slot.
        foreach (EquipInfo item in mEquipInfoByEquipId.Values)
        {
            EquipConfig config = EquipManager.GetEquipConfig(item.configId);
            if (config.LimitWorkerType == clerkInfo.config.type
                || config.LimitWorkerType == ClerkType.Common)
            {
                if (!clerkInfo.IsEquipOfWearPos(config.WearPos))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike isEquipDressOfType, this checks only type and slot; it ignores what the clerk already
    /// wears.
    /// </summary>
    public bool isEquipDressOfWearPos(ClerkInfo clerkInfo, WearPos pos)
    {
        foreach (EquipInfo item in mEquipInfoByEquipId.Values)
        {
            EquipConfig config = EquipManager.GetEquipConfig(item.configId);
            if ((config.LimitWorkerType == clerkInfo.config.type
                || config.LimitWorkerType == ClerkType.Common)
                && config.WearPos == pos)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Compares against configId, so the argument is a catalogue id, not an equipId.
    /// </summary>
    public bool HasEquip(int type)
    {
        foreach (KeyValuePair<string, EquipInfo> pair in mEquipInfoByEquipId)
        {
            if (pair.Value.configId == type)
            {
                return true;
            }
        }
        return false;
    }


    public void AddEquipList(List<EquipInfo> list)
    {
        foreach (EquipInfo equip in list)
        {
            // Dictionary.Add throws ArgumentException if the equipId is already owned, leaving
            // items already added in this loop in place.
            mEquipInfoByEquipId.Add(equip.equipId, equip);
            
            // 按坑位排序
            EquipConfig config = EquipManager.GetEquipConfig(equip.configId);
            if (mEquipInfoByEquipPos.ContainsKey(config.WearPos))
            {
                mEquipInfoByEquipPos[config.WearPos].Add(equip);
            }
            else
            {
                List<EquipInfo> listForPos = new List<EquipInfo>();
                listForPos.Add(equip);
                mEquipInfoByEquipPos.Add(config.WearPos, listForPos);
            }

            // 按品质排序
            if (mEquipInfoByQuality.ContainsKey(config.Quiality))
            {
                mEquipInfoByQuality[config.Quiality].Add(equip);
            }
            else
            {
                List<EquipInfo> listForQuality = new List<EquipInfo>();
                listForQuality.Add(equip);
                mEquipInfoByQuality.Add(config.Quiality, listForQuality);
            }

            // Raised once per item with a fixed true, without running the per-clerk check in
            // BroadcastEquip.
            EventNotificationCenter.GetInstance().Broadcast<bool>("have_equip_can_wear", true);
        }
    }

    #region Static Method

    /// <summary>
    /// The id-based getters return null for an unknown key instead of throwing.
    /// </summary>
    public static EquipConfig GetEquipConfig(int id_)
    {
        if (!instance.mEquipConfigById.ContainsKey(id_))
        {
            return null;
        }
        return instance.mEquipConfigById[id_];
    }
    public static EquipInfo GetEquipInfo(string id_)
    {
        if (!instance.mEquipInfoByEquipId.ContainsKey(id_))
        {
            return null;
        }
        return instance.mEquipInfoByEquipId[id_];
    }

    /// <summary>
    /// Returns the live dictionary; a caller that changes it changes the manager's state.
    /// </summary>
    public static Dictionary<string, EquipInfo> GetEquipInfos()
    {
        return instance.mEquipInfoByEquipId;
    }

    /// <summary>
    /// A known slot returns the live list; an unknown slot returns a new empty list, so the caller
    /// never gets null.
    /// </summary>
    public static List<EquipInfo> GetEquipInfosByWearPos(WearPos wearPos)
    {
        if (instance.mEquipInfoByEquipPos.ContainsKey(wearPos))
        {
            return instance.mEquipInfoByEquipPos[wearPos];
        }

        return new List<EquipInfo>();
    }

    public static List<EquipInfo> GetEquipInfosByQuality(Quality quality)
    {
        if (instance.mEquipInfoByQuality.ContainsKey(quality))
        {
            return instance.mEquipInfoByQuality[quality];
        }

        return new List<EquipInfo>();
    }

    // 根据坑位和员工类型选择可以穿戴的装备
    public static List<EquipInfo> GetEquipInfosByWearPosAndWorkerType(WearPos wearPos, ClerkType type)
    {
        List<EquipInfo> list = GetEquipInfosByWearPos(wearPos);

        if (list.Count <= 0)
        {
            return new List<EquipInfo>();
        }

        // ClerkType.Common skips the filter and returns the live slot list unfiltered.
        if (type == ClerkType.Common)
        {
            return list;
        }

        List<EquipInfo> temp = new List<EquipInfo>();
        for (int i = 0; i < list.Count; i++)
        {
            EquipInfo equipInfo = list[i];
            EquipConfig equipConfig = EquipManager.GetEquipConfig(equipInfo.configId);
            if (equipConfig.LimitWorkerType == ClerkType.Common || equipConfig.LimitWorkerType == type)
            {
                temp.Add(equipInfo);
            }
        }

        if (temp.Count <= 0)
        {
            return new List<EquipInfo>();
        }

        return temp;
    }

#endregion

}
