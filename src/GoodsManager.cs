/*
 * Singleton that loads goods configurations from the GameConfigResource JSON and serves them by
 * id. Init reads each entry under root into a dictionary keyed by GoodsConfig.id; lookups by int
 * or KnapsackType return null for unknown ids, and Clear empties the dictionary.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GoodsManager : BaseManager, IBaseManager
{
    protected static GoodsManager instance = null;

    private const string CONFIG_FILE_NAME = "GameConfigResource";

    //商品配置
    Dictionary<int, GoodsConfig> _goodsInfoConfig = new Dictionary<int, GoodsConfig>();

    /// <summary>
    /// Created lazily on the first call; Clear does not reset the instance.
    /// </summary>
    public static GoodsManager GetInstance()
    {
        if (instance == null)
        {
            instance = new GoodsManager();
        }
        return instance;
    }

    public override IEnumerator Init()
    {
        JsonValue jsonValue = BJUtility.LoadJsonConfig(CONFIG_FILE_NAME);
        // A missing or null config ends Init without loading anything.
        if (jsonValue == null || jsonValue.IsNull())
        {
            yield break;
        }
        jsonValue = jsonValue.Get("root");
        for (int index = 0; index < jsonValue.GetLength(); index++)
        {
            JsonValue item = jsonValue.Get(index);
            GoodsConfig goodsConfig = new GoodsConfig(item);
            // Entries with the same id overwrite earlier ones, so the last one wins.
            this._goodsInfoConfig[goodsConfig.id] = goodsConfig;
        }
        yield return 1;
    }

    public GoodsConfig GetGoodsConfigOfId(int id)
    {
        if (_goodsInfoConfig.ContainsKey(id))
        {
            return _goodsInfoConfig[id];
        }
        else
        {
            BJDebug.Log("the config'file don't have the key contain!");
            return null;
        }
    }

    public GoodsConfig GetGoodsConfigOfId(KnapsackType type)
    {
        // The enum value is used directly as the goods id.
        if(_goodsInfoConfig.ContainsKey((int)type))
        {
            return _goodsInfoConfig[(int)type];
        }
        else
        {
            BJDebug.Log("the config'file don't have the key contain!");
            return null;
        }
    }

    public override void Clear()
    {
        _goodsInfoConfig.Clear();
    }

    public override void ClearData()
    {
    }

    public List<GoodsConfig> GetGoosList()
    {
        // Returns a new list, so callers can change it without touching the dictionary.
        return new List<GoodsConfig>(_goodsInfoConfig.Values);
    }

    //获取文本
    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
