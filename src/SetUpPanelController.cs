/*
 * Runs the build panel: five tab buttons choose a building group or the rune list, and one pooled
 * grid of SetUpItemController entries shows the chosen set. Create instantiates the prefab and
 * binds the tabs; Start opens the tab stored in BuildingManager and subscribes the tab badges to
 * can_build_new. Switching tabs stores the new state, fills the grid by reusing cached entries in
 * order, hides the rest and starts an entrance animation. isPlaying, read by the entries, blocks
 * item clicks while that animation runs, and entries call Close when their action is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 建设面板功能脚本
/// </summary>
public class SetUpPanelController : MonoBehaviour
{
    #region //内部枚举
    /// <summary>
    /// Tab states, stored in BuildingManager as ints and read back in Start; None opens the
    /// diagnosis tab.
    /// </summary>
    public enum State
    {
        None = 0,
        DiagnosisRoom, //诊疗室
        TreatmentRoom, //功能室
        AncillaryFacilities, //辅助设施
        Commodity, //商店
        Rune //符文
    }

    /// <summary>
    /// A counter badge: tipObj toggles visibility and numObj, when set, shows the count.
    /// </summary>
    [System.Serializable]
    public class NumRed
    {
        public GameObject tipObj;
        public UILabel numObj;

        public void SetActive(bool value, int num = 0)
        {
            tipObj.SetActive(value);
            // numObj may be left unset for badges without a number.
            if (numObj != null)
            {
                numObj.text = num.ToString();
            }
        }
    }
    #endregion

    /// <summary>
    /// 预制物的物体
    /// </summary>
    public const string OBJ_PATH = "GuiPrefab/Panel_SetUp";

    /// <summary>
    /// 诊疗室 选中的lable
    /// </summary>
    public UILabel diagnosisRoomSelectLabel;
    /// <summary>
    /// 诊疗室 未选中的lable
    /// </summary>
    public UILabel diagnosisRoomUnselectLabel;
    /// <summary>
    /// 诊疗室的按钮
    /// </summary>
    public GameObject diagnosisRoomBtn;
    /// <summary>
    /// 功能室 选中的lable
    /// </summary>
    public UILabel treatmentRoomSelectLabel;
    /// <summary>
    /// 功能室 未选中的lable
    /// </summary>
    public UILabel treatmentRoomUnselectLabel;
    /// <summary>
    /// 功能室的按钮
    /// </summary>
    public GameObject treatmentRoomBtn;
    /// <summary>
    /// 辅助设施 选中的lable
    /// </summary>
    public UILabel ancillaryFacilitiesSelectLabel;
    /// <summary>
    /// 辅助设施 未选中的lable
    /// </summary>
    public UILabel ancillaryFacilitiesUnselectLabel;
    /// <summary>
    /// 辅助设施的按钮
    /// </summary>
    public GameObject ancillaryFacilitiesBtn;
    /// <summary>
    /// 商品 选中的lable
    /// </summary>
    public UILabel commoditySelectLabel;
    /// <summary>
    /// 商品 未选中的lable
    /// </summary>
    public UILabel commodityUnselectLabel;
    /// <summary>
    /// 商品 按钮
    /// </summary>
    public GameObject commodityBtn;
    /// <summary>
    /// 符文 选中的lable
    /// </summary>
    public UILabel runeSelectLabel;
    /// <summary>
    /// 符文 未选中的lable
    /// </summary>
    public UILabel runeUnselectLabel;
    /// <summary>
    /// 符文 按钮
    /// </summary>
    public GameObject runeBtn;
    /// <summary>
    /// 展示Grid
    /// </summary>
    public UIGrid itemGrid;
    /// <summary>
    /// 可滑动的列表
    /// </summary>
    public UIScrollView itemScroller;
    /// <summary>
    /// 预设的Item
    /// </summary>
    public GameObject preItem;

    /// <summary>
    /// 不能继续点击的物体
    /// </summary>
    public GameObject mNoClick;

    /// <summary>
    /// 播放动画的数量
    /// </summary>
    private const int _playCount = 5;

    /// <summary>
    /// 播放协程
    /// </summary>
    private Coroutine _animCoroutine;
    /// <summary>
    /// Item的缓冲池
    /// </summary>
    private List<SetUpItemController> _itemCache = new List<SetUpItemController>();
    /// <summary>
    /// 缓冲池的记数
    /// </summary>
    private int _cacheIndex;
    /// <summary>
    /// 面板的状态
    /// </summary>
    private State _panelState;
    /// <summary>
    /// 动画组
    /// </summary>
    private List<int> _tweenList = new List<int>();

    /// <summary>
    /// Each building group has a badge on its selected and its unselected tab label, both set by
    /// _RefreshRed; the commodity and rune tabs have none.
    /// </summary>
    public NumRed diagnosisRed;
    public NumRed unselectDRed;
    public NumRed treatmentRed;
    public NumRed unselectTRed;
    public NumRed ancillaryRed;
    public NumRed unselectARed;

    /// <summary>
    /// 是否是第一次播放
    /// </summary>
    public bool isFirstPlay = true;

    /// <summary>
    /// 是否正在播放动画
    /// </summary>
    public bool isPlaying
    {
        // Set by _PlayAnim while the list enters; entries read it to refuse clicks.
        get;
        private set;
    }

    /// <summary>
    /// 排序标志位
    /// </summary>
    private int _sorted = 0;

    /// <summary>
    /// 创建具体物体
    /// </summary>
    /// <returns></returns>
    public static SetUpPanelController Create()
    {
        // _Init fills labels and binds tabs immediately; opening a tab waits until Start.
        GameObject obj = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;

        SetUpPanelController ctrl = obj.GetComponent<SetUpPanelController>();
        ctrl._Init();
        return ctrl;
    }

    /// <summary>
    /// Entries call this after placing a building or using a rune.
    /// </summary>
    public void Close()
    {
        GetComponent<UIComponent>().End();
    }

    void Start()
    {
        // Restores the tab last stored through SetPanelState; _panelState is still None here, so
        // the chosen handler does not return early.
        OnOpenSelect((State)(BuildingManager.GetInstance().GetPanelState()));

        EventNotificationCenter.GetInstance().AddListener("can_build_new", _RefreshRed);
    }

    /// <summary>
    /// 初始化
    /// </summary>
    private void _Init()
    {
        _InitStaticPart();
        _BindEvent();
    }

    void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("can_build_new", _RefreshRed);
    }

    /// <summary>
    /// None falls through to the diagnosis tab; each handler does nothing when its tab is already
    /// current, and the toggles are synced afterwards.
    /// </summary>
    public void OnOpenSelect(State panelState)
    {
        switch (panelState)
        {
            case State.None:
            case State.DiagnosisRoom:
                _OnDiagnosisClick(null);
                break;
            case State.AncillaryFacilities:
                _AncillaryFacilitiesClick(null);
                break;
            case State.Commodity:
                _CommodityClick(null);
                break;
            case State.Rune:
                _RuneClick(null);
                break;
            case State.TreatmentRoom:
                _OnTreatmentClick(null);
                break;
        }
        RefrashToggle();
    }

    /// <summary>
    /// Turns on only the toggle for _panelState; in the None state all five are off.
    /// </summary>
    private void RefrashToggle()
    {
        diagnosisRoomBtn.GetComponent<UIToggle>().value = _panelState == State.DiagnosisRoom;
        treatmentRoomBtn.GetComponent<UIToggle>().value = _panelState == State.TreatmentRoom;
        ancillaryFacilitiesBtn.GetComponent<UIToggle>().value = _panelState == State.AncillaryFacilities;
        commodityBtn.GetComponent<UIToggle>().value = _panelState == State.Commodity;
        runeBtn.GetComponent<UIToggle>().value = _panelState == State.Rune;
    }

    void _RefreshRed()
    {
        // Counts buildable types per group from GetCanBuildSet; for example two buildable
        // diagnosis types and none elsewhere show 2 on both diagnosis badges and hide the
        // treatment and ancillary ones.
        int diagNum = 0;
        int treatNum = 0;
        int ancillaryNum = 0;
        foreach (QuavaNixObjType type in BuildingManager.GetInstance().GetCanBuildSet())
        {
            if (BuildingManager.GetInstance().GetBuildingConfig(type).groupType == BuildGroupType.DiagnosisRoom)
            {
                diagNum += 1;
            }
            else if (BuildingManager.GetInstance().GetBuildingConfig(type).groupType == BuildGroupType.TreatmentRoom)
            {
                treatNum += 1;
            }
            else if (BuildingManager.GetInstance().GetBuildingConfig(type).groupType == BuildGroupType.AncillaryFacilities)
            {
                ancillaryNum += 1;
            }
        }
        diagnosisRed.SetActive(diagNum > 0, diagNum);
        unselectDRed.SetActive(diagNum > 0, diagNum);
        treatmentRed.SetActive(treatNum > 0, treatNum);
        unselectTRed.SetActive(treatNum > 0, treatNum);
        ancillaryRed.SetActive(ancillaryNum > 0, ancillaryNum);
        unselectARed.SetActive(ancillaryNum > 0, ancillaryNum);

    }

    /// <summary>
    /// Badges are computed once here and again on each can_build_new event; each label pair shares
    /// one localized string.
    /// </summary>
    private void _InitStaticPart()
    {
        _RefreshRed();

        diagnosisRoomSelectLabel.text = diagnosisRoomUnselectLabel.text = LanguageManager.GetInstance().GetText("diagnosis_room");
        treatmentRoomSelectLabel.text = treatmentRoomUnselectLabel.text = LanguageManager.GetInstance().GetText("treatment_room");
        ancillaryFacilitiesSelectLabel.text = ancillaryFacilitiesUnselectLabel.text = LanguageManager.GetInstance().GetText("ancillary_facilities");
        commoditySelectLabel.text = commodityUnselectLabel.text = LanguageManager.GetInstance().GetText("commodity");
        runeSelectLabel.text = runeUnselectLabel.text = LanguageManager.GetInstance().GetText("rune");
    }

    /// <summary>
    /// 绑定事件
    /// </summary>
    private void _BindEvent()
    {
        UIEventListener.Get(diagnosisRoomBtn).onClick = _OnDiagnosisClick;
        UIEventListener.Get(treatmentRoomBtn).onClick = _OnTreatmentClick;
        UIEventListener.Get(ancillaryFacilitiesBtn).onClick = _AncillaryFacilitiesClick;
        UIEventListener.Get(commodityBtn).onClick = _CommodityClick;
        UIEventListener.Get(runeBtn).onClick = _RuneClick;
    }

    /// <summary>
    /// 点击诊疗室时触发的方法
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    private void _OnDiagnosisClick(GameObject noUse)
    {
        // Re-clicking the current tab is ignored, so the list is not rebuilt or re-animated.
        if (_panelState == State.DiagnosisRoom)
        {
            return;
        }

        _panelState = State.DiagnosisRoom;
        // Storing the tab lets the next opened panel start on it.
        BuildingManager.GetInstance().SetPanelState((int)_panelState);

        _CreateBuildingList(_GetAndSortList(BuildGroupType.DiagnosisRoom));
    }

    /// <summary>
    /// 点击治疗室时触发的方法
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    private void _OnTreatmentClick(GameObject noUse)
    {
        if (_panelState == State.TreatmentRoom)
        {
            return;
        }

        _panelState = State.TreatmentRoom;
        BuildingManager.GetInstance().SetPanelState((int)_panelState);
        _CreateBuildingList(_GetAndSortList(BuildGroupType.TreatmentRoom));
    }

    /// <summary>
    /// 点击辅助设施时触发的方法
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    private void _AncillaryFacilitiesClick(GameObject noUse)
    {
        if (_panelState == State.AncillaryFacilities)
        {
            return;
        }

        _panelState = State.AncillaryFacilities;
        BuildingManager.GetInstance().SetPanelState((int)_panelState);
        _CreateBuildingList(_GetAndSortList(BuildGroupType.AncillaryFacilities));
    }

    /// <summary>
    /// 点击商品时触发的方法
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    private void _CommodityClick(GameObject noUse)
    {
        if (_panelState == State.Commodity)
        {
            return;
        }

        _panelState = State.Commodity;
        BuildingManager.GetInstance().SetPanelState((int)_panelState);
        _CreateBuildingList(_GetAndSortList(BuildGroupType.Commodity));
    }

    /// <summary>
    /// 点击符文时触发的方法
    /// </summary>
    /// <param name="noUse">使用的参数</param>
    private void _RuneClick(GameObject noUse)
    {
        if (_panelState == State.Rune)
        {
            return;
        }

        _panelState = State.Rune;
        BuildingManager.GetInstance().SetPanelState((int)_panelState);
        // The rune tab lists goods from GoodsManager instead of building configs.
        _CreateRuneList(GoodsManager.GetInstance().GetGoosList());
    }

    /// <summary>
    /// Create建筑列表
    /// </summary>
    /// <param name="config">需要Create的物体列表</param>
    private void _CreateBuildingList(List<BuildingConfig> config)
    {
        // Resetting the index makes the fill reuse cached entries from the front; entries past the
        // new count are hidden afterwards.
        _cacheIndex = 0;
        for (int i = 0; i < config.Count; i++)
        {
            _CreateAndGetCacheItem(config[i]);
        }
        _HideUselessItem();
        StartCoroutine(_PlayAnim());
    }

    /// <summary>
    /// Create符文列表
    /// </summary>
    /// <param name="config">需要Create的物体列表</param>
    private void _CreateRuneList(List<GoodsConfig> config)
    {
        _cacheIndex = 0;
        for (int i = 0; i < config.Count; i++)
        {
            // Goods with no effect type get no entry.
            if (config[i].effectType == GoodsEffectType.None)
            {
                continue;
            }
            _CreateAndGetCacheItem(config[i]);
        }
        _HideUselessItem();
        StartCoroutine(_PlayAnim());
    }

    private List<BuildingConfig> _GetAndSortList(BuildGroupType type)
    {
        List<BuildingConfig> list = BuildingManager.GetInstance().GetGroupList(type);

        // Each group is sorted at most once per panel: bit (type - 1) of _sorted marks it, so
        // group value 3 sets bit 2, value 4.
        if ((_sorted & (1 << ((int)type-1))) == 0)
        {
            // Order is higher rank first, then lower first unlock level, then lower id; for equal
            // ranks with unlock levels 5 and 3, the level-3 building comes first.
            list.Sort((BuildingConfig a, BuildingConfig b) =>
            {
                if (a.rank > b.rank) return -1;
                else if (a.rank < b.rank) return 1;
                if (a.GetFirstUnlockLevel() < b.GetFirstUnlockLevel()) return -1;
                else if (a.GetFirstUnlockLevel() > b.GetFirstUnlockLevel()) return 1;
                if (a.id < b.id) return -1;
                else if (a.id > b.id) return 1;
                return 0;
            });
            _sorted |= 1 << ((int)type - 1);
        }
        return list;
    }

    /// <summary>
    /// Create符文的缓冲池
    /// </summary>
    /// <param name="config">需要Create的物体</param>
    /// <returns></returns>
    private SetUpItemController _CreateAndGetCacheItem(GoodsConfig config)
    {
        SetUpItemController ctrl;

        // Reuses the cached entry at _cacheIndex when one exists and refreshes it with the new
        // config; otherwise clones a new entry and appends it, so the cache only grows.
        if (_cacheIndex < _itemCache.Count)
        {
            ctrl = _itemCache[_cacheIndex];
            ctrl.Refresh(config);
            _cacheIndex++;
        }
        else
        {
            ctrl = SetUpItemController.Create(preItem, this, itemGrid.gameObject, config);
            _itemCache.Add(ctrl);
            _cacheIndex++;
        }

        // Activation is needed because _HideUselessItem may have hidden this entry for an earlier,
        // shorter list.
        ctrl.gameObject.SetActive(true);
        return ctrl;
    }

    /// <summary>
    /// Create 建筑的缓冲池
    /// </summary>
    /// <param name="config">需要Create的物体</param>
    /// <returns></returns>
    private SetUpItemController _CreateAndGetCacheItem(BuildingConfig config)
    {
        // Building counterpart of the goods overload, with the same pool rules.
        SetUpItemController ctrl;

        if (_cacheIndex < _itemCache.Count)
        {
            ctrl = _itemCache[_cacheIndex];
            ctrl.Refresh(config);
            _cacheIndex++;
        }
        else
        {
            ctrl = SetUpItemController.Create(preItem, this, itemGrid.gameObject, config);
            _itemCache.Add(ctrl);
            _cacheIndex++;
        }

        ctrl.gameObject.SetActive(true);
        return ctrl;
    }

    /// <summary>
    /// 隐藏没有用的物体
    /// </summary>
    private void _HideUselessItem()
    {
        // With 8 cached entries and 5 filled, indices 5 to 7 are hidden but kept for reuse.
        for (int i = _cacheIndex; i < _itemCache.Count; i++)
        {
            _itemCache[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// 播放会的动画
    /// </summary>
    /// <returns></returns>
    private IEnumerator _PlayAnim()
    {
        // isPlaying blocks item clicks for the length of the animation.
        isPlaying = true;
        // Yielding an int waits a single frame, not five, before the grid is laid out.
        yield return _playCount;

        itemGrid.Reposition();
        itemScroller.ResetPosition();
        // Only the first run plays the UIListAnim entrance.
        if (isFirstPlay)
        {
            itemGrid.GetComponent<UIListAnim>().StartAnim(0f);
        }
        // Scrolling is off during the tweens and back on at the end.
        itemScroller.enabled = false;
        // Tweens from an earlier, unfinished run are cancelled so they do not fight the new ones.
        for (int i = 0; i < _tweenList.Count; i++)
        {
            LeanTween.cancel(_tweenList[i]);
        }
        List<Transform> animList = new List<Transform>();
        // Only the first _playCount (5) filled entries are animated; each is set to local y -25
        // and tweened to y 0 over 0.15 s, started 0.02 s apart.
        for (int i = 0; i < _cacheIndex && i < _playCount; i++)
        {
            animList.Add(_itemCache[i].transform);
        }
        for (int i = 0; i < animList.Count; i++)
        {
            Vector3 v = animList[i].transform.localPosition;
            v.y = -25.0f;
            animList[i].transform.localPosition = v;
        }
        _tweenList.Clear();
        for (int i = 0; i < animList.Count; i++)
        {
            int id = LeanTween.moveLocalY(animList[i].gameObject, 0f, 0.15f).setEase(LeanTweenType.easeInOutQuad).id;
            _tweenList.Add(id);
            yield return new WaitForSeconds(0.02f);
        }
        // On the first run isPlaying is cleared at once, and scrolling then waits 1 s plus
        // itemDelay per animated entry; 5 entries with itemDelay 0.1 wait 1.5 s.
        if (isFirstPlay)
        {
            isPlaying = false;
            isFirstPlay = false;
            yield return new WaitForSeconds(1f + itemGrid.GetComponent<UIListAnim>().itemDelay * animList.Count);
        }
        isPlaying = false;
        itemScroller.enabled = true;
        // Hides mNoClick once the animation is done.
        mNoClick.SetActive(false);
    }
}
