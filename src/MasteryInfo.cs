/*
 * MasteryItem holds one building type's experience and level, with the level derived from
 * ClerkManager's skill-level table. MasteryInfo keeps a list of these items keyed by buildId and
 * supports lookup, add, remove and deep copy. Items are loaded from a JSON array, or created fresh
 * at level 0 with the level-0 experience.
 */
using UnityEngine;
using System.Collections.Generic;


public class MasteryItem
{
    public QuavaNixObjType buildId { get; private set; }

    int _exp;

    public int exp
    {
        get { return _exp; }
        set
        {
          
            // The config for the next level is looked up. If there is none, as at the top level,
            // the assigned value is ignored and exp and level are pinned to the current level's
            // config.
            SkillLevelConfig  dd = ClerkManager.GetInstance().GetSkillLevelConfig(_level + 1);
            SkillLevelConfig  ddd= ClerkManager.GetInstance().GetSkillLevelConfig(_level );
            if (dd == null)
            {
                _exp = ddd.exp;
                _level = ddd.level ;
                return;
            }
            // An assignment raises the level by at most one. With thresholds of 100 at level 1 and
            // 250 at level 2, setting 300 from level 0 gives level 1, and a later assignment is
            // needed to reach level 2.
            if (value >= dd.exp)
            {
                _exp = value;
                _level++;
            }
            else
            {
                _exp = value;
            }
        }
    }

   

    int _level;

    public int level
    {

        get { return _level; }
        // The setter is empty, so level only changes through exp, the constructors or Copy.
        private set { }
    }

    public MasteryItem()
    {

    }

    public MasteryItem(QuavaNixObjType id)
    {
        buildId = id;
        // A new item starts at the level-0 experience threshold, not at zero.
        _exp = ClerkManager.GetInstance().GetSkillLevelConfig(0).exp;
        _level = 0;
    }

    public MasteryItem(JsonValue js)
    {
        buildId = (QuavaNixObjType)js.Get("buildId").GetInt();
        _exp = js.Get("exp").GetInt();
        // The level is recomputed from the stored experience rather than read from the JSON.
        _level = ClerkManager.GetInstance().GetSkillLevelOfExps(_exp);
    }

    public MasteryItem Copy()
    {
        // Copy writes the backing fields directly, so it bypasses the exp setter and its level-up
        // check.
        MasteryItem item = new MasteryItem();
        item.buildId = buildId;
        item._exp = _exp;
        item._level = _level;

        return item;
    }
}

public class MasteryInfo
{
    protected List<MasteryItem> _masteryArr = new List<MasteryItem>();

    public MasteryInfo()
    {

    }

    public void InitMasteryInfo(JsonValue masteryInfo)
    {
        // A null or JSON-null argument leaves the list unchanged. Entries are appended, so loading
        // twice adds them twice.
        if (masteryInfo != null && (!masteryInfo.IsNull()))
        {
            for (int i = 0; i < masteryInfo.GetLength(); i++)
            {
                JsonValue tempValue = masteryInfo.Get(i);
                _masteryArr.Add(new MasteryItem(tempValue));
            }
        }
    }

    public List<MasteryItem> GetMasteryInfoIsArr()
    {
        return _masteryArr;
    }

    //是否存在此技能修练
    public bool IsExistMasteryItem(QuavaNixObjType type)
    {
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            if (_masteryArr[i].buildId == type)
            {
                return true;
            }
        }
        return false;
    }

    public int GetMasteryItemIndex(QuavaNixObjType type)
    {
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            if (_masteryArr[i].buildId == type)
            {
                return i;
            }
        }
        return -1;
    }

    public int AddMasteryItem(QuavaNixObjType type)
    {
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            if (_masteryArr[i].buildId == type)
            {
                // An existing type returns 0 rather than its index; a new item returns its index
                // at the end of the list.
                return 0;
            }
        }
        _masteryArr.Add(new MasteryItem(type));
        return _masteryArr.Count - 1;
    }

    public void RemoveMasteryItem(QuavaNixObjType type)
    {
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            if (_masteryArr[i].buildId == type)
            {
                _masteryArr.RemoveAt(i);
                // Logs each removal.
                BJDebug.Log("----------------------移除技能-----------------------");
            }
        }
    }

    public MasteryItem GetMasteryItem(QuavaNixObjType type)
    {
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            if (_masteryArr[i].buildId == type)
            {
                return _masteryArr[i];
            }
        }
        return null;
    }

    public MasteryItem GetMasteryItem(int index)
    {
        // Indices past the end of the list return null.
        if ((_masteryArr.Count - 1) >= index)
        {
            return _masteryArr[index];
        }
        return null;
    }

    public MasteryInfo Copy()
    {
        MasteryInfo m = new MasteryInfo();
        // Each item is copied, so changing the copy does not touch the original's items.
        List<MasteryItem> masteryArr = new List<MasteryItem>();
        for (int i = 0; i < _masteryArr.Count; i++)
        {
            masteryArr.Add(_masteryArr[i].Copy());
        }
        m._masteryArr = masteryArr;
        return m;
    }
}
