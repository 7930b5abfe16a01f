/*
 * Drives one entry in the build panel, which shows either a building from a BuildingConfig or a
 * rune item from a GoodsConfig. The static Create overloads clone the template, link the entry to
 * its SetUpPanelController, name it by config id and call Refresh, which fills labels, cost, lock
 * state and red dot; cached entries are refilled later through the same Refresh. A click plays a
 * short animation, then either places a new building and closes the panel, or asks to use an owned
 * rune or to buy one with diamonds and then use it. Rune use runs as two server commands chained
 * through their success callbacks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建设面板Item功能脚本
/// </summary>
public class SetUpItemController : MonoBehaviour
{
    /// <summary>
    /// 锁的物体
    /// </summary>
    public GameObject lockObj;
    /// <summary>
    /// 锁的文字说明
    /// </summary>
    public UILabel lockLabel;
    /// <summary>
    /// 背景Sprite
    /// </summary>
    public UISprite bgSprite;
    /// <summary>
    /// 背景下面的Sprite
    /// </summary>
    public UISprite bgDownSprite;
    /// <summary>
    /// Item的Sprite
    /// </summary>
    public UISprite itemSprite;
    /// <summary>
    /// Item的名字
    /// </summary>
    public UILabel itemName;
    /// <summary>
    /// Item的介绍信息
    /// </summary>
    public UILabel itemDesc;
    /// <summary>
    /// 时间的物体
    /// </summary>
    public GameObject timeObj;
    /// <summary>
    /// Item需要的时间
    /// </summary>
    public UILabel itemBuildTime;
    /// <summary>
    /// 需要消耗品的图片
    /// </summary>
    public UISprite itemCostSprite;
    /// <summary>
    /// 需要消耗消耗品的数量
    /// </summary>
    public UILabel itemCostMoney;
    /// <summary>
    /// 消耗品的物体
    /// </summary>
    public Transform moneyObj;

    /// <summary>
    /// 动画文件
    /// </summary>
    public AnimationClip anim;
    /// <summary>
    /// 动画的字段
    /// </summary>
    private const string _clipName = "anim";

    /// <summary>
    /// 动画
    /// </summary>
    private Animation _anim;
    /// <summary>
    /// 建筑的配置表
    /// </summary>
    private BuildingConfig _config;
    /// <summary>
    /// 通用配置表
    /// </summary>
    private GoodsConfig _gConfig;
    /// <summary>
    /// 建设编辑面板脚本
    /// </summary>
    private SetUpPanelController _parentCtrl;
    /// <summary>
    /// 是否为建设
    /// </summary>
    private bool isBuilding;
    /// <summary>
    /// 是否解锁
    /// </summary>
    private bool isUnLocked;
    /// <summary>
    /// 是否正在点击
    /// </summary>
    private bool isClick;
    /// <summary>
    /// 花费
    /// </summary>
    private KnapsackItem costItem;

    /// <summary>
    /// 红点提示
    /// </summary>
    public GameObject redTip;
    /// <summary>
    /// Shows the owned count for rune items; hidden for buildings and for runes with none owned.
    /// </summary>
    public UILabel wareHouseLab;

    /// <summary>
    /// 创建Item
    /// </summary>
    /// <param name="preItem">预设的Item</param>
    /// <param name="parentCtrl">父类物体</param>
    /// <param name="parent">父类</param>
    /// <param name="config">Item的配置表</param>
    /// <returns></returns>
    public static SetUpItemController Create(GameObject preItem, SetUpPanelController parentCtrl,
        GameObject parent, BuildingConfig config)
    {
        // The template is switched on only for cloning and off again below, so the clone starts
        // active while the template stays hidden.
        preItem.SetActive(true);
        GameObject obj = Instantiate(preItem) as GameObject;
        NGUIUtility.SetParent(obj, parent);

        SetUpItemController ctrl = obj.GetComponent<SetUpItemController>();
        // The parent link is set before Refresh and _Init because clicks read
        // _parentCtrl.isPlaying and call Close on it.
        ctrl._parentCtrl = parentCtrl;
        obj.name = config.id + "";
        ctrl.Refresh(config);
        ctrl._Init();

        preItem.SetActive(false);

        return ctrl;
    }


    /// <summary>
    /// 创建Item
    /// </summary>
    /// <param name="preItem">预设的Item</param>
    /// <param name="parentCtrl">父类物体</param>
    /// <param name="parent">父类</param>
    /// <param name="config">Item的配置表</param>
    /// <returns></returns>
    public static SetUpItemController Create(GameObject preItem, SetUpPanelController parentCtrl, 
        GameObject parent, GoodsConfig config)
    {
        // Same steps as the building overload, but Refresh takes the goods path, which marks the
        // entry as a rune item.
        preItem.SetActive(true);
        GameObject obj = Instantiate(preItem) as GameObject;
        NGUIUtility.SetParent(obj, parent);

        SetUpItemController ctrl = obj.GetComponent<SetUpItemController>();
        ctrl._parentCtrl = parentCtrl;
        obj.name = config.id + "";
        ctrl.Refresh(config);
        ctrl._Init();

        preItem.SetActive(false);

        return ctrl;
    }

    /// <summary>
    /// 开始方法
    /// </summary>
    void Start()
    {
        // The red dot follows the can_build_new event while the entry exists; OnDestroy removes
        // the listener.
        EventNotificationCenter.GetInstance().AddListener("can_build_new", _RefreshRed);
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("can_build_new", _RefreshRed);
    }

    /// <summary>
    /// 刷新建筑Item
    /// </summary>
    /// <param name="config">建筑Item的配置表</param>
    public void Refresh(BuildingConfig config)
    {
        _config = config;
        // isBuilding decides which path _RefreshRed, _SetState and Click take; a cached entry can
        // switch between building and rune on each Refresh.
        isBuilding = true;

        itemName.text = config.name;
        itemDesc.text = config.desc;

        itemSprite.spriteName = config.id + "";
        itemSprite.MakePixelPerfect();

        // A study room costs the first-build price only until one has been built; later ones cost
        // the first item of the global extra cost.
        if (config.type == QuavaNixObjType.StudyRoom)
        {
            if (!BuildingManager.GetInstance().CheckBuildHasBuild(config.type))
            {
                //首次建筑的花费
                costItem = config.GetFirstCostInfo();
            }
            else
            {
                //自习室不是第一次
                costItem = GlobalConfig.GetInstance().studyRoomExtraCost.GetCostItems()[0];
            }
        }
        else
        {
            costItem = config.GetFirstCostInfo();
        }

        // When costItem is null, the cost sprite and number are left unchanged.
        if (costItem != null)
        {
            itemCostSprite.gameObject.SetActive(true);
            itemCostMoney.gameObject.SetActive(true);

            itemCostSprite.spriteName = GlobalFormat.GetKnapSprName((int) costItem.type);
            itemCostMoney.text = costItem.num + "";
            itemCostSprite.MakePixelPerfect();
            // Coin costs are drawn green, every other currency blue.
            itemCostMoney.color = (costItem.type == KnapsackType.Coin) ?
                new Color32(64, 156, 6, 255) : new Color32(61, 137, 239, 255);
        }
        
        wareHouseLab.gameObject.SetActive(false);

        // _SetState gets the inverse, so a locked building is drawn gray with the lock shown.
        isUnLocked = BuildingManager.GetInstance().IsBuildingUnlocked(_config);
        _SetState(!isUnLocked);

        if (isUnLocked)
        {
            itemBuildTime.text = MyGUIUtility.ExchangeSecondsToLabelText(_config.GetFirstCostTime());

            // When the formatter returns an empty string, the time row is hidden and the cost
            // block is moved to local zero.
            if (MyGUIUtility.ExchangeSecondsToLabelText(_config.GetFirstCostTime()) == string.Empty)
            {
                timeObj.SetActive(false);
                moneyObj.transform.localPosition = new Vector3(0, 0, 0);
            }
        }
        else
        {
            // Locked entries show the first unlock level through the xxlevel_format template
            // instead of a build time.
            lockLabel.text = string.Format(LanguageManager.GetInstance().GetText("xxlevel_format"), _config.GetFirstUnlockLevel());
        }

        _RefreshRed();
    }

    /// <summary>
    /// Only building entries can show the red dot, and only while BuildingManager reports their
    /// type as new; rune entries always hide it.
    /// </summary>
    void _RefreshRed()
    {
        if (isBuilding && _config != null)
        {
            redTip.SetActive(BuildingManager.GetInstance().CheckBuildIsNew(_config.type));
        }
        else
        {
            redTip.SetActive(false);
        }
    }

    /// <summary>
    /// 刷新道具Item
    /// </summary>
    /// <param name="config">道具Item的配置表</param>
    public void Refresh(GoodsConfig config)
    {
        _gConfig = config;
        isBuilding = false;

        itemName.text = config.name;
        itemDesc.text = config.desc;

        itemDesc.color = new Color(113.0f/255, 113.0f/255, 113.0f/255);

        itemSprite.spriteName = config.id + "";
        itemSprite.MakePixelPerfect();
        
        // An owned rune shows its stock instead of a price; otherwise the price is costNum with
        // the sprite for knapsack type 102, drawn blue.
        if (KnapsackManager.GetInstance().GetItemNum(config.id) > 0)
        {
            itemCostSprite.gameObject.SetActive(false);
            itemCostMoney.gameObject.SetActive(false);
            wareHouseLab.gameObject.SetActive(true);
            wareHouseLab.text = string.Format(LanguageManager.GetInstance().GetText("warehouse_num"), KnapsackManager.GetInstance().GetItemNum(config.id));
        }
        else
        {
            itemCostSprite.gameObject.SetActive(true);
            itemCostMoney.gameObject.SetActive(true);
            wareHouseLab.gameObject.SetActive(false);

            itemCostSprite.spriteName = GlobalFormat.GetKnapSprName(102);
            itemCostSprite.MakePixelPerfect();
            itemCostMoney.text = config.costNum + "";
            itemCostMoney.color = new Color32(61, 137, 239, 255);
        }

        // Rune entries are never locked; the second argument switches the icon to the resource
        // atlas.
        isUnLocked = true;
        _SetState(!isUnLocked, true);

        itemBuildTime.text = MyGUIUtility.ExchangeSecondsToLabelText(_gConfig.effectTime);

        // An empty effect-time text hides the time row; unlike the building path, the cost block
        // is not moved here.
        if (MyGUIUtility.ExchangeSecondsToLabelText(_gConfig.effectTime) == string.Empty)
        {
            timeObj.SetActive(false);
        }

        _RefreshRed();
    }

    /// <summary>
    /// 设置状态
    /// </summary>
    /// <param name="isGray">是否为灰色状态</param>
    void _SetState(bool isGray, bool isRune = false)
    {
        lockObj.SetActive(isGray);
        bgSprite.spriteName = isGray ? "CJ-Floor-gary" : "CJ-Floor-blue";
        bgDownSprite.spriteName = isGray ? "Floor-gray2(half)" : "Floor-blue(half)";

        // Rune icons always come from the resource atlas; building icons use the gray or the
        // colored atlas by lock state.
        if (isRune)
        {
            itemSprite.atlas = Resources.Load<UIAtlas>("Atlas/GUI/resource/resourceAtlas");
        }
        else
        {
            itemSprite.atlas = Resources.Load<UIAtlas>(isGray ? "Atlas/GUI/BuildingIcon/BuildingIconGrayAtlas" : "Atlas/GUI/BuildingIcon/BuildingIconAtlas");
        }
        itemSprite.MakePixelPerfect();

        // Buildings are reset to unit scale after pixel-perfect sizing; other entries are sized
        // pixel-perfect again.
        if (isBuilding)
        {
            itemSprite.transform.localScale = Vector3.one;
        }
        else
        {
            itemSprite.MakePixelPerfect();
        }

        itemName.color = isGray ? new Color32(82, 82, 82, 255) : new Color32(199, 123, 49, 255);
        // This turns the time row back on for every unlocked refresh; Refresh hides it afterwards
        // if the time text is empty, which is why that check comes after _SetState.
        timeObj.SetActive(!isGray);
        // Locked entries put the cost block at x -12.5, unlocked ones at x 40.
        moneyObj.localPosition = isGray ? new Vector3(-12.5f, 0f, 0f) : new Vector3(40.0f, 0f, 0f);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    void _Init()
    {
        _BindEvent();
    }

    /// <summary>
    /// 绑定事件
    /// </summary>
    void _BindEvent()
    {
        UIEventListener.Get(gameObject).onClick = _ClickFunc;
    }

    /// <summary>
    /// 点击事件
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    void _ClickFunc(GameObject noUse)
    {
        // Clicks are ignored while the panel's list animation runs or while this entry's own click
        // is still being handled.
        if (_parentCtrl.isPlaying || isClick)
        {
            return;
        }
        isClick = true;
        // The Animation component is added on first click and reused, with the clip registered
        // under a fixed name.
        if (_anim == null)
        {
            _anim = gameObject.AddComponent<Animation>();
            _anim.AddClip(anim, _clipName);
        }
        StartCoroutine(Click());
    }

    /// <summary>
    /// 点击以后运行的方法
    /// </summary>
    /// <returns></returns>
    IEnumerator Click()
    {
        _anim.Play(_clipName);
        // Waiting the clip's length lets the press animation finish before any tip, dialog or
        // panel close happens.
        yield return new WaitForSeconds(anim.length);
        
        if (isBuilding)
        {
            // 这个是建筑
            if (!isUnLocked)
            {
                // A locked building only shows a tip with its unlock level.
                BasicWidgetFactory.GetInstance().CreateWeakTip(
                    string.Format(LanguageManager.GetInstance().GetText("science_unlock_tip"), _config.GetFirstUnlockLevel()), true);
            }
            else if (QuavaNix.QuavaNixHUDManager.instance.locker)
            {
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("hud_locked"), true);
            }
            else
            {
                QuavaNix.QuavaNixBuilding build;
                // If creating the building throws, a fixed tip is shown; the panel is closed
                // either way.
                try
                {
                    build = BuildingManager.GetInstance().CreateNewBuilding(_config.type);
                }
                catch 
                {
                    BasicWidgetFactory.GetInstance().CreateWeakTip("这个建筑的资源还没加入", true);
                }

                _parentCtrl.Close();

            }
        }
        else
        {
            // 这个是道具
            if (RuneManager.instance.HasRune(_gConfig.effectType))
            {
                // When a rune with the same effect type is already running, using another is
                // refused with a tip.
                BasicWidgetFactory.GetInstance().CreateWeakTip(LanguageManager.GetInstance().GetText("has_rune_runing"), true);
            }
            else if (KnapsackManager.GetInstance().GetItemNum(_gConfig.id) > 0)
            {
                // An owned rune is used after confirmation; the dialog text includes its name and
                // owned count.
                BasicWidgetFactory.GetInstance().CreateConfirmDlg(_OnUseRune, null,
                    string.Format(LanguageManager.GetInstance().GetText("rune_use_confirm"), _gConfig.name, KnapsackManager.GetInstance().GetItemNum(_gConfig.id)));
            }
            else
            {
                // With none owned, confirming buys one for costNum and then uses it.
                BasicWidgetFactory.GetInstance().CreateConfirmDlg(_OnBuyAndUseRune, null,
                    string.Format(LanguageManager.GetInstance().GetText("rune_cost_use_confirm"), _gConfig.costNum, _gConfig.name));
            }
        }
        // isClick is cleared only after all branches, so a second click during the animation wait
        // is ignored.
        isClick = false;
    }

    /// <summary>
    /// 使用符文
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    void _OnUseRune(GameObject noUse)
    {
        // Command 23001 sends the goods id as type; on success _UseSuccess applies the result.
        SocketNetCommand nc = new SocketNetCommand(23001, _UseSuccess, null);
        nc.AddField("type", _gConfig.id);
        SocketDelayManager.Instance.SendDelay(nc);
    }

    /// <summary>
    /// 购买并使用符文
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    void _OnBuyAndUseRune(GameObject noUse)
    {
        // Diamonds are checked locally before sending; when short, a tip names the diamond item
        // and nothing is sent.
        bool enough = KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, _gConfig.costNum);
        if (!enough)
        {
            BasicWidgetFactory.GetInstance().CreateWeakTip(
                string.Format(LanguageManager.GetInstance().GetText("some_cost_not_enough"),
                             KnapsackManager.GetInstance().GetItemName(KnapsackType.Diamond)), true);
            return;
        }
        // Command 23000 buys by shopId; its success callback deducts the cost and then sends the
        // use command.
        SocketNetCommand nc = new SocketNetCommand(23000, _OnBuySuccess, null);
        nc.AddField("id", _gConfig.shopId);
        SocketDelayManager.Instance.SendDelay(nc);
    }

    /// <summary>
    /// 购买成功
    /// </summary>
    /// <param name="json">服务端返回的数据</param>
    void _OnBuySuccess(JsonValue json)
    {
        // The deduction is built locally from costNum, not from the response, and then use is
        // requested through _OnUseRune.
        RewardInfo info = new RewardInfo();
        info.AddCostItem(new KnapsackItem(KnapsackType.Diamond, _gConfig.costNum));
        KnapsackManager.GetInstance().ProcessCurrency(info);
        _OnUseRune(null);
    }

    /// <summary>
    /// 消耗成功
    /// </summary>
    /// <param name="json">服务端返回的数据</param>
    void _UseSuccess(JsonValue json)
    {
        // Applies currency changes from the response, advances the RuneBook main-line value,
        // registers the rune and closes the panel.
        KnapsackManager.GetInstance().ProcessCurrency(json);
        MainLineManager.GetInstance().AddMainLineValue((int)MainLineEnum.RuneBook);
        RuneManager.instance.AddARune(_gConfig);
        _parentCtrl.Close();
    }
}
