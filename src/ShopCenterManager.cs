/*
 * Holds the shop catalogue and the player's scene skins. Init loads the catalogue config into a
 * table grouped by tab and then by item id. The owned skins and the skin in use come from the
 * fetch_player_info broadcast that BaseInit subscribes to. BuyShop sends a purchase request and,
 * on reply, applies currency, shows the equipment gained and raises OnBuyEvent. Two mirror methods
 * convert skin ids between client and server numbering. Clear drops the catalogue, and ClearData
 * drops the skin state.
 */
using System.Collections.Generic;
using SystemDelegate;
using DG.Tweening;
using UnityEngine;

public class ShopCenterManager : BaseManager, IBaseManager
{
    private const string CONFIG_PATH = "GameConfigShopCenter";

    public static ShopCenterManager instance;

    private int mCurrentUseSceneSkinId;                     //当前正在使用的场景皮肤

    /// <summary>
    /// The outer key is the tab and the inner key the item id; entries sharing both keys overwrite
    /// one another in load order.
    /// </summary>
    private Dictionary<int, Dictionary<int, ShopCenterConfig>> shopCenterCfgDic = new Dictionary<int, Dictionary<int, ShopCenterConfig>>();

    private List<int> mMySceneSkinId = new List<int>();     //我拥有的场景皮肤id

    public event IntDelegate OnBuyEvent;

    public static ShopCenterManager GetInstance()
    {
        if (instance == null) {
            instance = new ShopCenterManager();
        }
        return instance;
    }

    public override void BaseInit()
    {
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("fetch_player_info", NetInit);
        // Removing before adding keeps a single subscription if BaseInit runs more than once.
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("fetch_player_info", NetInit);
    }

    //---------------------------服务器数据相关-------------------------------

    private void NetInit(JsonValue json)
    {
        // The owned list is replaced only when sceneInfo is present, so a reply without it keeps
        // the previous list. The same holds for sceneId and the skin in use.
        if (!json.Get("sceneInfo").IsNull())
        {
            JsonValue _json = json.Get("sceneInfo");
            mMySceneSkinId.Clear();

            for (int i = 0; i < _json.GetLength(); i++)
            {
                mMySceneSkinId.Add(_json.Get(i).GetInt());
            }
        }
        if (!json.Get("sceneId").IsNull())
        {
            mCurrentUseSceneSkinId = json.Get("sceneId").GetInt();
        }
    }

    /// <summary>
    /// Client ids 3, 4 and 5 map to server ids 1, 3 and 4; any other id yields 0.
    /// </summary>
    public int TransformSceneSkinClientToServer(int tSkinId)
    {
        if (tSkinId == 3)
        {
            return 1;
        }
        else if (tSkinId == 4)
        {
            return 3;
        }
        else if (tSkinId == 5)
        {
            return 4;
        }
        else
        {
            return 0;
        }
    }

    /// <summary>
    /// Reverses the client-to-server mapping: server 1, 3 and 4 become client 3, 4 and 5. Client 4
    /// goes to server 3 and back to 4, and every other id, including 0, gives 0.
    /// </summary>
    public int TransformSceneSkinServerToClient(int tSkinId)
    {
        if (tSkinId == 1)
        {
            return 3;
        }
        else if (tSkinId == 3)
        {
            return 4;
        }
        else if (tSkinId == 4)
        {
            return 5;
        }else 
        {
            return 0;
        }
    }

    public bool isExistSceneSkinOfId(int sceneSkinId)
    {
        for (int i = 0; i < mMySceneSkinId.Count; i++)
        {
            if (mMySceneSkinId[i] == sceneSkinId)
            {
                return true;
            }

        }
        return false;
    }

    public void AddNewSceneSkinOfId(int sceneSkinId)
    {
        // A duplicate is logged and ignored, so each id appears in the owned list at most once.
        if (isExistSceneSkinOfId(sceneSkinId))
        {
            BJDebug.Log("=================已拥有此场景皮肤，重复添加，逻辑是否错误了====================");
            return;
        }
        mMySceneSkinId.Add(sceneSkinId);
    }

    public int GetCurrentUseSceneSkinId()
    {
        return mCurrentUseSceneSkinId;
    }

    public void SetCurrentUseSceneSkinId(int id)
    {
        // Setting the id already in use is logged and changes nothing.
        if (mCurrentUseSceneSkinId == id)
        {
            BJDebug.Log("==================重复设置当前使用的场景皮肤id,是不是哪里出错了====================");
            return;
        }
        mCurrentUseSceneSkinId = id;
    }

    public override System.Collections.IEnumerator Init()
    {
        InitConfig();
        yield return 0;
    }

    public void InitConfig()
    {
        JsonValue json = BJUtility.LoadJsonConfig(CONFIG_PATH);
        if (json == null || json.IsNull())
        {
            return;
        }
        json = json.Get("root");
        for (int i = 0; i < json.GetLength(); i++) {
            JsonValue item = json.Get(i);
            ShopCenterConfig shopCenter = new ShopCenterConfig(item);
            if (!(shopCenterCfgDic.ContainsKey(shopCenter.tab))) {
                shopCenterCfgDic[shopCenter.tab] = new Dictionary<int, ShopCenterConfig>();
            }
            shopCenterCfgDic[shopCenter.tab][shopCenter.id] = shopCenter;
        }
    }

    /// <summary>
    /// Returns null for a tab with no loaded items.
    /// </summary>
    public Dictionary<int, ShopCenterConfig> GetDic(int tab) {
        if (shopCenterCfgDic.ContainsKey(tab)) {
            return shopCenterCfgDic[tab];
        }
        return null;
    }


    public void BuyShop(int shopId) {
        // The reply handler applies currency first. It then records each added equipment as one
        // item and plays a buy effect for it. Next it passes the reply to main line tracking, and
        // last it raises OnBuyEvent with the captured shopId.
        SocketNetCommand command = new SocketNetCommand(23003, (JsonValue json) => {
            KnapsackManager.GetInstance().ProcessCurrency(json, false);

            RewardInfo info = new RewardInfo();
            if (!json.Get("addEquips").IsNull())
            {
                JsonValue jsonEquips = json.Get("addEquips");
                for (int i = 0; i < jsonEquips.GetLength(); i++)
                {
                    EquipInfo equip = new EquipInfo(jsonEquips.Get(i));
                    info.AddRewardItem(new KnapsackItem(equip.configId, 1));
                    ShopBuyEffectController.Create(new KnapsackItem(equip.configId, 1));
                }
            }
            MainLineManager.GetInstance().AddMainLineNewEquip(json);
            if (OnBuyEvent != null) {
                OnBuyEvent(shopId);
            }
        }, null);
        command.AddField("id", shopId);
        SocketManager.GetInstance().Send(command);
    }

    public ShopCenterConfig GetCfgByGoodType(int goodType)
    {
        // Returns the first item whose shopType equals goodType, in the order the tab and id
        // dictionaries enumerate, or null when none matches.
        foreach (int tabType in shopCenterCfgDic.Keys) {
            foreach (int id in shopCenterCfgDic[tabType].Keys) {
                if ((int)shopCenterCfgDic[tabType][id].shopType == goodType) {
                    return shopCenterCfgDic[tabType][id];
                }
            }
        }
        return null;
    }
    
    public override void Clear() {
        // Only the catalogue is dropped here; the owned skins survive until ClearData.
        shopCenterCfgDic.Clear();
    }

    public override void ClearData() {
        // The skins are the logged-out player's own; the next account brings its own from the server.
        mMySceneSkinId.Clear();
        mCurrentUseSceneSkinId = 0;
    }
}
