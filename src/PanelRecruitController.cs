/*
 * Runs the recruit panel: it fetches candidate lists from the server, keeps them per category, and
 * shows the selected category's candidates as pooled rows under a countdown to the next server
 * refresh. Create builds the panel and calls _Init, which fills static text, binds buttons and
 * sends the first request. The first, timed and paid requests all reply to _NetSuccess, which
 * rebuilds _dataCache, resets the countdown and redraws. Update drives the countdown, OnBackground
 * subtracts time spent paused, and the category toggles only swap which cached list is drawn. Rows
 * read isAnim to ignore recruit clicks during the fade-in.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using DG.Tweening;

public class PanelRecruitController : MonoBehaviour {
	public const string OBJ_PATH = "GuiPrefab/Panel_Recruit";
    /// <summary>
    /// None is never assigned here; the toggles only choose among the other three values.
    /// </summary>
    private enum Category
    {
        None,
        Doctor,
        Nurse,
        Cleaner,
    }
    /// <summary>
    /// One candidate; isRecruit is true when the JSON field isRecruited is above zero, and a row
    /// sets it to true after a successful hire, which also changes the entry in _dataCache because
    /// the row holds the same object.
    /// </summary>
    public class RecruitData
    {
        public ClerkInfo info;
        public bool isRecruit;

        public RecruitData(JsonValue json)
        {
            this.info = new ClerkInfo(json);
            this.isRecruit = json.Get("isRecruited").GetInt() > 0 ? true : false;
        }
    }

    public UILabel doctorToggleUnSelectLabel;
    public UILabel doctorToggleSelectLabel;
    public UILabel nurseToggleUnSelectLabel;
    public UILabel nurseToggleSelectLabel;
    public UILabel cleanerToggleUnSelectLabel;
    public UILabel cleanerToggleSelectLabel;
    public UISlider refreshTime;
    public UILabel timeLabel;
    public UILabel refreshCostLabel;
    public UILabel refreshLabel;
    public GameObject RefreshBtn;
    public GameObject infoBtn;
    public GameObject closeBtn;

    public GameObject doctorToggle;
    public GameObject nurseToggle;
    public GameObject cleanerToggle;

    public GameObject attrDesPanel;
    public GameObject attrDesBnt;
    /// <summary>
    /// Mirrors whether attrDesPanel is shown; OnEventDes1 flips both together, and _InitStaticPart
    /// hides the panel at start to match false.
    /// </summary>
    private bool isOpenAttrDesPanel = false;
    // 属性二级描述界面
    public UILabel aAbilityTitile;
    public UILabel aAbilityDes;
    public UILabel aCharmTitle;
    public UILabel aCharmDes;
    public UILabel aEfficTitle;
    public UILabel aEfficDes;
    public UILabel aEnergyTitle;
    public UILabel aEnergyDes;
    public UILabel aMasteryDes;


    public GameObject preItem;
    public UIGrid itemGrid;
    public UIPanel gridPanel;
    /// <summary>
    /// Number of pooled rows used by the current draw; rows at this index and beyond are hidden.
    /// </summary>
    private int _cacheIndex;
    /// <summary>
    /// Row pool; it only grows, and rows a category does not need are deactivated rather than
    /// destroyed.
    /// </summary>
    private List<RecruitItemController> _itemCache = new List<RecruitItemController>();
    /// <summary>
    /// A key exists only for a category whose server list had at least one entry.
    /// </summary>
    private Dictionary<Category, List<RecruitData>> _dataCache = new Dictionary<Category, List<RecruitData>>();

    private Tweener tween;
	/// <summary>
	/// True from the start of the fade-in until it completes; rows read it to ignore recruit
	/// clicks.
	/// </summary>
	public bool isAnim;
    /// <summary>
    /// Seconds until the server list refreshes; the starting -1 makes the first Update request
    /// data.
    /// </summary>
    private float _refreshTimeLeft = -1;
    private Category recruitCategory = Category.Doctor;
    private bool isBackground;
    private float enterBackgroundTime;
    /// <summary>
    /// Set once a timed request is sent, so Update stops ticking until _NetSuccess clears it.
    /// </summary>
    private bool isEnd;

    /// <summary>
    /// Loads the prefab at OBJ_PATH, instantiates it and runs _Init, so a panel made this way has
    /// already sent its first request.
    /// </summary>
    public static PanelRecruitController Create() {
        GameObject goPanel = UnityEngine.GameObject.Instantiate( Resources.Load(OBJ_PATH) as GameObject ) as GameObject;
        PanelRecruitController comp = goPanel.GetComponent<PanelRecruitController>();
        comp._Init();
        return comp;
    }
    void Start() {
        // Start and OnDestroy add and remove OnBackground as a pair, so the scene manager does not
        // keep calling a destroyed panel.
        HTSceneManager.GetInstance().AddBackgroundFunc(OnBackground);
    }
    void OnDestroy() {
        HTSceneManager.GetInstance().RemoveBackgroundFunc(OnBackground);
    }
	void Update(){
        if(isEnd) {
            return;
        }
        // A negative countdown means the period has ended: the flag stops further ticks and one
        // request fetches the new list.
        if(_refreshTimeLeft < 0) {
            isEnd = true;
            _NetInit();
            return;
        }
        _refreshTimeLeft -= UnityEngine.Time.deltaTime;
        // Fill is the fraction of the full period left, e.g. 1800 left of 3600 gives 0.5.
        refreshTime.value = _refreshTimeLeft / GlobalConfig.GetInstance().workerRecruitRefreshTime;
        TimeSpan timeSpan = TimeSpan.FromSeconds(_refreshTimeLeft);
        // 3725 seconds shows as 01:02:05; TimeSpan.Hours is only the hour component, so whole days
        // are not shown.
        timeLabel.text = String.Format("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
	}
    /// <summary>
    /// Time.deltaTime does not cover time spent paused, so pausing records the real clock and
    /// resuming subtracts the gap. Example: 100 seconds left and 130 seconds away gives -30,
    /// clamped to 0; Update then ticks it below zero and requests new data on the following frame.
    /// </summary>
    private void OnBackground(bool isPause) {
        if(isPause) {
            isBackground = true;
            enterBackgroundTime = UnityEngine.Time.realtimeSinceStartup;
        }else if(isBackground) {
            isBackground = false;
            _refreshTimeLeft -= (UnityEngine.Time.realtimeSinceStartup - enterBackgroundTime);
            if(_refreshTimeLeft < 0) {
                _refreshTimeLeft = 0;
            }
        }
    }

    public void OnClose(){
        GetComponent<UIComponent>().End();
    }

    void _Init(){
        _InitStaticPart();
        _BindEvent();
        // Returns at once because recruitCategory already starts as Doctor; rows appear only when
        // _NetSuccess draws them.
        OnDoctorClick(null);
        _NetInit();
    }
    void _InitStaticPart() {
        attrDesPanel.SetActive(false);
        LanguageManager lm = LanguageManager.GetInstance();

        doctorToggleSelectLabel.text = doctorToggleUnSelectLabel.text = lm.GetText("doctor");
        nurseToggleSelectLabel.text = nurseToggleUnSelectLabel.text = lm.GetText("nurse");
        cleanerToggleUnSelectLabel.text = cleanerToggleSelectLabel.text = lm.GetText("cleaner");

        refreshCostLabel.text = GlobalConfig.GetInstance().workerRecruitRefreshCost.ToString();
        refreshLabel.text = lm.GetText("refresh_label");

        aAbilityTitile.text = lm.GetText("attr_type_1");
        aCharmTitle.text = lm.GetText("attr_type_3");
        aEfficTitle.text = lm.GetText("attr_type_2");
        aEnergyTitle.text = lm.GetText("energy");

        aAbilityDes.text = lm.GetText("ability_des");
        aCharmDes.text = lm.GetText("charm_des");
        aEfficDes.text = lm.GetText("efficiency_des");
        aEnergyDes.text = lm.GetText("energy_des");
        aMasteryDes.text = lm.GetText("mastery_des");
    }
    void _BindEvent() {
        // The info button and attrDesBnt share OnEventDes1, so either one toggles the same
        // description panel.
        UIEventListener.Get(RefreshBtn).onClick = OnResreshClick;
        UIEventListener.Get(infoBtn).onClick = OnEventDes1;
        UIEventListener.Get(doctorToggle).onClick = OnDoctorClick;
        UIEventListener.Get(nurseToggle).onClick = OnNurseClick;
        UIEventListener.Get(cleanerToggle).onClick = OnCleanerClick;
        UIEventListener.Get(attrDesBnt).onClick = OnEventDes1;
        UIEventListener.Get(closeBtn).onClick = OnCloseBtn;
    }
    private void OnCloseBtn(GameObject go){
        this.GetComponent<UIComponent>().End();
    }

    private void OnEventDes1(GameObject go)
    {
        if (isOpenAttrDesPanel)
        {
            attrDesPanel.SetActive(false);
            isOpenAttrDesPanel = false;
        }
        else
        {
            attrDesPanel.SetActive(true);
            isOpenAttrDesPanel = true;
        }
    }
    void OnResreshClick(GameObject noUse){
        // Refresh is refused when 5 seconds or fewer remain, including after the countdown has run
        // out.
        if(_refreshTimeLeft <= 5) {
            return;
        }
        // Only the diamond balance is checked here for the tip; nothing is spent, and the confirm
        // dialog calls OnRefresh.
        if(!KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Diamond, GlobalConfig.GetInstance().workerRecruitRefreshCost)) {
            BasicWidgetFactory.GetInstance().CreateWeakTip(string.Format(LanguageManager.GetInstance().GetText("some_cost_not_enough"), KnapsackManager.GetInstance().GetItemName(KnapsackType.Diamond)), true);
            return;
        }
        BasicWidgetFactory.GetInstance().CreateConfirmDlg(OnRefresh, null, string.Format(LanguageManager.GetInstance().GetText("recruit_refresh_confirm"), GlobalConfig.GetInstance().workerRecruitRefreshCost));
    }
    void OnRefresh(GameObject noUse) {
        // Checked again because the countdown keeps running while the confirm dialog is open.
        if(_refreshTimeLeft <= 5) {
            return;
        }
        // The paid refresh reply goes to the same _NetSuccess as the timed and first requests.
        SocketNetCommand netCmd = new SocketNetCommand(22101, _NetSuccess);
        SocketDelayManager.Instance.SendDelay(netCmd);
    }
    void _NetInit(){
        SocketNetCommand netCmd = new SocketNetCommand(22100, _NetSuccess);
        SocketDelayManager.Instance.SendDelay(netCmd);
    }
    /// <summary>
    /// This replaces every cached list with the server's lists. A category that comes back with
    /// zero entries gets no key, and _RefreshItemByCurrentState then hides every row.
    /// </summary>
    void _NetSuccess(JsonValue json) {
        // Clearing isEnd lets Update tick the new countdown.
        isEnd = false;
        KnapsackManager.GetInstance().ProcessCurrency(json);
        _dataCache.Clear();
        JsonValue recruitJson = json.Get("recruitInfo");
        JsonValue doctorJson = recruitJson.Get("doctorInfo");
        for(int i = 0; i < doctorJson.GetLength(); ++i) {
            RecruitData recruit = new RecruitData(doctorJson.Get(i));
            if(_dataCache.ContainsKey(Category.Doctor)) {
                _dataCache[Category.Doctor].Add(recruit);
            }else {
                List<RecruitData> list = new List<RecruitData>();
                list.Add(recruit);
                _dataCache[Category.Doctor] = list;
            }
        }
        JsonValue nurseJson = recruitJson.Get("nurseInfo");
        for(int i = 0; i < nurseJson.GetLength(); ++i) {
            RecruitData recruit = new RecruitData(nurseJson.Get(i));
            if(_dataCache.ContainsKey(Category.Nurse)) {
                _dataCache[Category.Nurse].Add(recruit);
            }else {
                List<RecruitData> list = new List<RecruitData>();
                list.Add(recruit);
                _dataCache[Category.Nurse] = list;
            }
        }
        JsonValue cleanerJson = recruitJson.Get("cleanerInfo");
        for(int i = 0; i < cleanerJson.GetLength(); ++i) {
            RecruitData recruit = new RecruitData(cleanerJson.Get(i));
            if(_dataCache.ContainsKey(Category.Cleaner)) {
                _dataCache[Category.Cleaner].Add(recruit);
            }else {
                List<RecruitData> list = new List<RecruitData>();
                list.Add(recruit);
                _dataCache[Category.Cleaner] = list;
            }
        }
        // The countdown is the server's next refresh time minus the current game time, e.g. 1000
        // and 400 give 600; if the result is already negative, the next Update requests again.
        _refreshTimeLeft = recruitJson.Get("nextRefreshTime").GetInt() - GameManager.GetInstance().GetCurrentTime();
        _RefreshItemByCurrentState();
    }
   
    /// <summary>
    /// Fills pooled rows in list order and hides the rest, e.g. with 5 pooled rows and 3
    /// candidates, rows 0 to 2 are refreshed and rows 3 to 4 hidden. The grid is repositioned and
    /// the fade played only when the category has data.
    /// </summary>
    void _RefreshItemByCurrentState() {
        if(!_dataCache.ContainsKey(recruitCategory)) {
            _cacheIndex = 0;
            _HideUselessItem();
            return;
        }
        _cacheIndex = 0;
        List<RecruitData> list = _dataCache[recruitCategory];
        for(int i = 0; i < list.Count; ++i) {
            _CreateAndGetCacheItem(list[i], i);
        }
        _HideUselessItem();
        itemGrid.repositionNow = true;
        _PlayAlphaAnim();
    }
    /// <summary>
    /// index only names a newly made row; a reused row keeps its earlier name, which matches its
    /// slot because rows are appended in order.
    /// </summary>
    RecruitItemController _CreateAndGetCacheItem(RecruitData data, int index) {
        RecruitItemController rtnRecruit;
        if(_cacheIndex < _itemCache.Count) {
            rtnRecruit = _itemCache[ _cacheIndex ];
            rtnRecruit.Refresh(data);
            _cacheIndex++;
        } else {
            rtnRecruit = RecruitItemController.Create(preItem, itemGrid.gameObject, this, data);
            rtnRecruit.name = index + "";
            _itemCache.Add(rtnRecruit);
            _cacheIndex++;
        }
        rtnRecruit.gameObject.SetActive(true);
        return rtnRecruit;
    }
    void _HideUselessItem() {
        for(int i = _cacheIndex; i < _itemCache.Count; ++i) {
            _itemCache[i].gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Any running fade is killed first so two tweens do not set alpha at once; alpha then goes
    /// from 0 to 1 over 0.5 seconds.
    /// </summary>
    void _PlayAlphaAnim() {
        if(null != tween) {
            tween.Kill();
        }
        gridPanel.alpha = 0;
        gridPanel.gameObject.SetActive(true);
		isAnim = true;
        tween = DOTween.To(() => {
            return gridPanel.alpha;
        }, (float r) => {
            gridPanel.alpha = r;
        }, 1, 0.5f);
        tween.OnComplete(() => {
			isAnim = false;
        });
        tween.Play();
    }

    /// <summary>
    /// Each toggle handler does nothing if its category is already selected; otherwise it redraws
    /// from the cache without a network call.
    /// </summary>
    void OnDoctorClick(GameObject toggleBtn){
        if(recruitCategory == Category.Doctor){
            return;
        }
        recruitCategory = Category.Doctor;
        _RefreshItemByCurrentState();
    }
	
    void OnNurseClick(GameObject toggleBtn){
        if(recruitCategory == Category.Nurse) {
            return;
        }
        recruitCategory = Category.Nurse;
        _RefreshItemByCurrentState();
    }
	
    void OnCleanerClick(GameObject toggleBtn) {
        if(recruitCategory == Category.Cleaner) {
            return;
        }
        recruitCategory = Category.Cleaner;
        _RefreshItemByCurrentState();
    }

}
