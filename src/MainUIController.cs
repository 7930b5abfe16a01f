/*
 * Runs the main screen HUD: a prefab instance made by Create fills its counters in Start, then
 * either hands over to the new-map guide or calls Init, which wires button clicks and subscribes
 * to game events that keep the labels current. Each frame Update drives the emergency-patient
 * countdown and a row of rune icons in topTable, using a bitmask of what is showing to decide when
 * the table must be repositioned. The nested EmergencyObj, RuneObj and NumRed classes wrap groups
 * of widgets assigned in the inspector. The main-line and gate completion badges share the
 * mIsShowCom and mIsShowGK flags, and the events that raise one badge hide the other.
 * Subscriptions made in Init are paired with removals in OnDestroy.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using QuavaNix;

public class MainUIController : MonoBehaviour {
    /// <summary>
    /// Assigned in Start rather than on creation, so until this object's first frame it still holds
    /// null or an earlier instance; RuneObj.Create reads isNewRune through it.
    /// </summary>
    public static MainUIController instance { get; private set; }
    /// <summary>
    /// Groups the widgets of the emergency-patient countdown; Update shows it and calls Refresh
    /// every frame while PatientManager reports an emergency patient, and hides it otherwise.
    /// </summary>
    [Serializable]
    public class EmergencyObj
    {
        public UILabel time;
        public UILabel process;
        public UIProgressBar bar;
        public GameObject obj;
        public void SetActive(bool value)
        {
            obj.SetActive(value);
        }
        /// <summary>
        /// Keeps no state of its own and rereads the current emergency entry on every call; Update
        /// calls it only while that entry has a non-zero patientId, which GetPatientConfig is
        /// looked up from.
        /// </summary>
        public void Refresh()
        {
            float leftTime = PatientManager.GetInstance().emergencyInfo.currentInfo.endTime - GameManager.GetInstance().GetCurrentTime();
            var span = TimeSpan.FromSeconds(leftTime);
            // Hours, minutes and seconds are shown with two digits each, so 3725 seconds left
            // gives 01:02:05.
            time.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);

            // The bar is the remaining share of the emergencyTime configured for this patient type
            // at level 1: 300 seconds left of 600 gives 0.5, and it drains toward empty as the end
            // time nears.
            bar.value = leftTime / PatientManager.GetInstance().GetPatientConfig((QuavaNixObjType)PatientManager.GetInstance().emergencyInfo.currentInfo.patientId, 1).emergencyTime;
            // Shows cured patients over the total, for example 2/5.
            process.text = PatientManager.GetInstance().emergencyInfo.currentInfo.cureCount + "/" + PatientManager.GetInstance().emergencyInfo.currentInfo.totalCount;
        }
    }

    /// <summary>
    /// Wraps one rune icon in the top table. The instance set in the inspector as runeObj acts as a
    /// template whose preItem Create clones; the RuneObj objects Create returns wrap the clones and
    /// are the ones kept in _runeTypeSet.
    /// </summary>
    [Serializable]
    public class RuneObj
    {
        /// <summary>
        /// Only the template has this set; objects built by the GameObject constructor leave it
        /// null, so Create has to be called on the template.
        /// </summary>
        public GameObject preItem;
        public GameObject gameObj;
        public UISprite runeIcon;
        public UISprite runeIconBg;
        public UISprite mCD_Icon;
        public UILabel remainTime;
        /// <summary>
        /// Set by Refresh; Update reads endTime and config.effectTime from it, so Refresh has to
        /// run before the first Update, as Create ensures.
        /// </summary>
        private RuneInfo _info;
        public RuneObj() { }
        /// <summary>
        /// Finds widgets by child order, inactive ones included: the first UISprite is the icon,
        /// the second its background and the first UILabel the remaining time, so reordering the
        /// prefab's children changes which widget is which.
        /// </summary>
        public RuneObj(GameObject obj) {
            runeIcon = obj.GetComponentsInChildren<UISprite>(true)[0];
            runeIconBg = obj.GetComponentsInChildren<UISprite>(true)[1];
            remainTime = obj.GetComponentInChildren<UILabel>(true);
            // The cooldown sprite is the UISprite on the same object as the first BoxCollider
            // below obj; Update's needActiveSort block also reads a UIToggle from that object.
            mCD_Icon = obj.GetComponentInChildren<BoxCollider>(true).GetComponent<UISprite>();
        }

        /// <summary>
        /// Clones preItem under parent, wraps the clone, fills the icon from info and records the
        /// clone in gameObj so SetAcitve can toggle it later.
        /// </summary>
        public RuneObj Create(GameObject parent, RuneInfo info) {
            var newItem = UnityEngine.Object.Instantiate(preItem);
            newItem.SetActive(true);
            NGUIUtility.SetParent(newItem, parent);
            RuneObj runeItem = new RuneObj(newItem);
            runeItem.Refresh(info);
            runeItem.gameObj = newItem;
            // While isNewRune is set on the main UI, fresh icons start transparent through
            // SetVisible rather than deactivated, so they still take their slot in the table.
            if (MainUIController.instance.isNewRune)
            {
                runeItem.SetVisible(false);
            }
            return runeItem;
        }
        public void Refresh(RuneInfo info) {
            _info = info;
            // The sprite name is the rune config id as text; the 0.35 scale is applied after
            // MakePixelPerfect so the icon ends at 35% of the size that call gives it.
            runeIcon.spriteName = info.config.id.ToString();
            runeIcon.MakePixelPerfect();
            runeIcon.transform.localScale = new Vector3(0.35f, 0.35f, 0.35f);
        }
        /// <summary>
        /// Called every frame by MainUIController.Update while the rune is present; the timer text
        /// and the cooldown fill both come from the time left until _info.endTime.
        /// </summary>
        public void Update() {
            float leftTime = _info.endTime - GameManager.GetInstance().GetCurrentTime();
            var span = TimeSpan.FromSeconds(leftTime);
            // remainTime and mCD_Icon are tested before use because the constructor's child
            // lookups return null when no such widget exists in the clone.
            if (remainTime) {
                remainTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", span.Hours, span.Minutes, span.Seconds);
            }
            // Fill is the elapsed share of effectTime: 60 seconds left of 240 gives 1 - 0.25 =
            // 0.75; when more time is left than effectTime the value drops below zero and is held
            // at 0.
            float value = 1-(leftTime / _info.config.effectTime);
            if (mCD_Icon) {
                mCD_Icon.fillAmount = value < 0 ? 0 : value;
            }
        }
        /// <summary>
        /// Toggles the whole cloned item; Update hides an item this way when its rune goes away
        /// instead of destroying it, so the same RuneObj is reused if the rune returns.
        /// </summary>
        public void SetAcitve(bool value) {
            gameObj.SetActive(value);
        }
        /// <summary>
        /// Hides or shows by alpha only, so the item keeps its place in the table; the cooldown
        /// overlay comes back at 123/255, about 0.48 opacity, rather than fully opaque.
        /// </summary>
        public void SetVisible(bool visible)
        {
            float flag = visible ? 1 : 0;
            runeIcon.alpha = flag;
            runeIconBg.alpha = flag;
            mCD_Icon.alpha = visible?123f/255f:0;
        }
    }

    /// <summary>
    /// A tip object with an optional count label; buildRed uses it for the number of buildings that
    /// can be built.
    /// </summary>
    [Serializable]
    public class NumRed
    {
        public GameObject tipObj;
        public UILabel numObj;
        public NumRed() { }
        /// <summary>
        /// The label is written even when hiding, so with the default num it reads 0; numObj may be
        /// left unassigned in the inspector.
        /// </summary>
        public void SetActive(bool value,int num = 0)
        {
            tipObj.SetActive(value);
            if (numObj != null)
            {
                numObj.text = "" + num;
            }
        }
    }
    /// <summary>
    /// Seconds that OpenOffilineMode waits before opening the offline-mode panel.
    /// </summary>
    public float time = 2f;
    public GameObject userInfo;
    public GameObject addBuilder;
    public GameObject chatBt;
    public GameObject menuSet;
    public GameObject notice;
    public GameObject taskBt;
    public GameObject taskBtCompelete;
    public GameObject taskGkCompelete;
    public GameObject coinBt;
    public GameObject goldBt;
    public GameObject mailBt;
    public GameObject giftBag;
    public GameObject workergift;
    public GameObject clerkBt;
    public GameObject clerkTip;
    public GameObject recruitBt;
    public GameObject createBt;
    public GameObject repairBt;
    public GameObject PointOutObj;
    public GameObject MedicalShipTaskObj;
    public GameObject buffRewardBox;
    public GameObject mainLineTip;
    public GameObject fbFriendBt;
    public GameObject socialFriendBt;
    public GameObject tempWarehouseBt;
    /// <summary>
    /// Repositioned after repairBt or tempWarehouseBt change visibility, so the remaining buttons
    /// close the gap.
    /// </summary>
    public UIGrid rightBottomGrid;

    public UIProgressBar progressBar;
    public UILabel flowerCounts;
    public UILabel extolCounts;
    public UILabel builderCounts;
    public UILabel lvLabel;
    public UILabel coinLabel;
    public UILabel goldLabel;
    public UILabel taskBtCompeleteLab;
    public UILabel taskGkCompeleteLab;
    public UILabel pointOutLab;
    public UILabel buffRewardBoxNum;
    private bool isTaskLight = true;

    /// <summary>
    /// Point-out types waiting to be shown; the one on screen stays at the front until AddShowPoint
    /// dequeues it, so a non-empty queue means that coroutine is running.
    /// </summary>
    private Queue<int> mPointOutQueue = new Queue<int>();
    public UISprite cjLabelSprite;
    public UISprite rwLabelSprite;
    public UISprite tzLabelSprite;
    public UISprite zmLabelSprite;
    public UISprite zyLabelSprite;

    public UISprite pointOutSprite;

    public GameObject leftUIPanel;
    public GameObject rightUIPanel;

    public GameObject pingObj;

    public MsgPanelController msgCenter;
    public GameObject msgSign;
    public UILabel workerCdTime;
    public GameObject workerPromote;

    /// <summary>
    /// Total builders; nowBuilderCount below is that total minus the buildings in progress, that is
    /// the idle builders.
    /// </summary>
    public int builderCount = 0;
    public int nowBuilderCount = 0;

    /// <summary>
    /// mIsShowCom and mIsShowGK record that the main-line or gate completion badge was raised by an
    /// event and not yet cleared by a click or by ShowBtCompelete or ShowGkCompelete.
    /// </summary>
    public bool mIsShowCom = false;
    public GameObject mailBtTip = null;
    public bool mIsShowGK = false;
    /// <summary>
    /// The coin value currently shown in coinLabel, which CoinAddAnim moves step by step toward the
    /// knapsack count.
    /// </summary>
    private int curCoinNum;

    /// <summary>
    /// Read by RuneObj.Create to decide whether new rune icons start hidden.
    /// </summary>
    public bool isNewRune;
    public GameObject newSprite;

    public UISprite pingSprite;
    public UILabel pingLabel;

    public PlacardTipAnim mPlacardTipAnim;
    public UILabel mPlacardInfo;
    public UITexture playerIcon;

    public NumRed buildRed;


    /// <summary>
    /// Rune items already created, keyed by effect type; Update never removes entries, it only
    /// deactivates their items.
    /// </summary>
    private Dictionary<GoodsEffectType, RuneObj> _runeTypeSet = new Dictionary<GoodsEffectType, RuneObj>(new FastEnumIntEqualityComparer<GoodsEffectType>());
    /// <summary>
    /// Every GoodsEffectType value, fetched once so Update can loop over them each frame without
    /// asking the enum again.
    /// </summary>
    private Array _runeType = Enum.GetValues(typeof(GoodsEffectType));

    /// <summary>
    /// Loads the Panel_Main prefab from Resources, places it under the UI anchor and returns its
    /// controller; Unity then calls Start before the object's first Update.
    /// </summary>
    public static MainUIController Create()
    {
        GameObject UIObj = UnityEngine.Object.Instantiate(Resources.Load("GuiPrefab/Panel_Main")) as GameObject;
        NGUIUtility.SetParent(UIObj, UIManager.GetInstance().GetUIAnchor());
        MainUIController controller = UIObj.GetComponent<MainUIController>();
        return controller;
    }

    // Use this for initialization
    void Start()
    {
        instance = this;

        // Set before the guide check below, so the warehouse button is right even when the new-map
        // guide means Init is not called.
        RefreshTempWarehouseBtn(BuildingManager.GetInstance().hasTempBuilding);

        // The bar is mapped into the range 0.066 to 0.926 rather than 0 to 1, so the fill never
        // sits at either end of the sprite. For example, 50 of 200 experience gives 0.86 × 0.25 +
        // 0.066 = 0.281; at the top level the bar is full. UpdateExp repeats this formula, so change
        // both together.
        progressBar.value = PlayerInfo.GetInstance().IsLevelMax() ? 0.926f : 0.86f * PlayerInfo.GetInstance().GetCurrentStepExp() / (float)PlayerInfo.GetInstance().GetCurTotalExp() + 0.066f;
        flowerCounts.text = OverviewManager.GetInstance().GetOverviewInfo().score_ + "";
        extolCounts.text = PlayerInfo.GetInstance().GetLikeCount().ToString();
        
        // With 5 builders and 2 buildings in progress the label reads 3/5.
        builderCount = PlayerInfo.GetInstance().GetBuilderCount();
        nowBuilderCount = PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding;
        builderCounts.text = nowBuilderCount.ToString() + "/" + builderCount.ToString();

        lvLabel.text = PlayerInfo.GetInstance().GetLevel().ToString();
        // curCoinNum starts at the real count so the first coin change animates from the value
        // shown here.
        curCoinNum = KnapsackManager.GetInstance().GetItemNum(101);
        coinLabel.text = curCoinNum.ToString();
        goldLabel.text = KnapsackManager.GetInstance().GetItemNum(102) + "";
        taskBtCompeleteLab.text = LanguageManager.GetInstance().GetText("main_ui_rw_compelete_lab");
        taskGkCompeleteLab.text = LanguageManager.GetInstance().GetText("main_ui_gk_compelete_lab");

        repairBt.SetActive(StateManager.GetInstance().IsShowTips());

        // msgSign starts from the same rest pose that PlayMailAnim returns it to at the end of
        // each cycle.
        msgSign.transform.localPosition = Vector3.zero;
        msgSign.transform.localEulerAngles = Vector3.zero;

        // Each caption sprite name gets the current language suffix, and the MakePixelPerfect
        // calls below resize the sprites to the swapped art.
        cjLabelSprite.spriteName = "ZJM-CJ" + LanguageManager.GetInstance().GetLanguageSuffix();
        rwLabelSprite.spriteName = "ZJM-RW" + LanguageManager.GetInstance().GetLanguageSuffix();
        tzLabelSprite.spriteName = "ZJM-TZ" + LanguageManager.GetInstance().GetLanguageSuffix();
        zmLabelSprite.spriteName = "ZJM-ZM" + LanguageManager.GetInstance().GetLanguageSuffix();
        zyLabelSprite.spriteName = "ZJM-ZY" + LanguageManager.GetInstance().GetLanguageSuffix();
        cjLabelSprite.MakePixelPerfect();
        rwLabelSprite.MakePixelPerfect();
        tzLabelSprite.MakePixelPerfect();
        zmLabelSprite.MakePixelPerfect();
        zyLabelSprite.MakePixelPerfect();
        RefreshNum();

        RefreshBuildRed();

        // Only one of the two friend buttons is shown, but both lead to OnFBFriend, which branches
        // on platform and login state itself.
        if(SessionManager.GetInstance().IsChinaServer())
        {
            NGUITools.SetActive(socialFriendBt, true);
            NGUITools.SetActive(fbFriendBt, false);
            UIEventListener.Get(socialFriendBt).onClick = OnFBFriend;
        }
        else
        {
            NGUITools.SetActive(socialFriendBt, false);
            NGUITools.SetActive(fbFriendBt, true);
            UIEventListener.Get(fbFriendBt).onClick = OnFBFriend;
        }

        PlayMainBGM();

        // During the new-map guide Start does not call Init, so no click handlers or event
        // listeners are attached here; the guide panel is opened instead.
        if (GameManager.GetInstance().isPlayNewMapGuide)
        {
            OverviewManager.GetInstance().PatientLevelSettingChange(PatientLevel.patient_control_0);

            QuavaNixObjManager.instance.RefreshClosedSign(true);

            NewMapGuidePanelController.Create();
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// Skipped while FriendManager reports a visit; otherwise the mainScene1 clip is passed as a
    /// one-item list to Audio2DManager.PlayBGM.
    /// </summary>
    public void PlayMainBGM()
    {
        if (!FriendManager.instance.IsVisiting())
        {
            AudioClip audioClip = Resources.Load<AudioClip>("Audio/music/mainScene1");
            List<Audio2DData> audioList = new List<Audio2DData>();
            Audio2DData audioData = new Audio2DData(audioClip, true);
            audioList.Add(audioData);
            Audio2DManager.instance.PlayBGM(audioList, false);
        }
    }

    /// <summary>
    /// Attaches click handlers and event listeners, then sets up tips, animations and panels that
    /// depend on tutorial, level and emergency state; Start calls it only outside the new-map
    /// guide.
    /// </summary>
    public void Init()
    {
        UIEventListener.Get(userInfo).onClick = OnUserInfo;
        UIEventListener.Get(addBuilder).onClick = OnAddBuilder;
        UIEventListener.Get(chatBt).onClick = OnChatBt;
        UIEventListener.Get(menuSet).onClick = OnMenuSet;
        UIEventListener.Get(notice).onClick = OnNotice;
        UIEventListener.Get(taskBt).onClick = OnTaskBt;
        UIEventListener.Get(taskBtCompelete).onClick = OnTaskCompeleteBt;
        UIEventListener.Get(taskGkCompelete).onClick = OnTaskCompeleteGk;
        UIEventListener.Get(coinBt).onClick = OnCoinBt;
        UIEventListener.Get(goldBt).onClick = OnGoldBt;
        UIEventListener.Get(mailBt).onClick = OnMailBt;
        UIEventListener.Get(giftBag).onClick = OnGiftBag;
        UIEventListener.Get(workergift).onClick = OnWorkerGiftBag;
        UIEventListener.Get(clerkBt).onClick = OnClerkBt;
        UIEventListener.Get(recruitBt).onClick = ORecruitBt;
        UIEventListener.Get(createBt).onClick = OnCreateBt;
        UIEventListener.Get(repairBt).onClick = OnRepair;
        UIEventListener.Get(buffRewardBox).onClick = OnBuffRewardBox;
        UIEventListener.Get(tempWarehouseBt).onClick = OnTempWarehouse;

        // Each AddListener here has a matching RemoveListener in OnDestroy with the same event
        // name and type arguments; keep the two lists in step when adding events.
        EventNotificationCenter.GetInstance().AddListener("exp_changed", UpdateExp);
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", UpdateLv);
        EventNotificationCenter.GetInstance().AddListener<int>("user_info_flower", UpdateFlower);
        EventNotificationCenter.GetInstance().AddListener<int>("user_info_extol", UpdateExtol);
        EventNotificationCenter.GetInstance().AddListener<int, int>("user_info_builder", UpdateBuilder);
        EventNotificationCenter.GetInstance().AddListener<int>("coin_changed", UpdateUserCoin);
        EventNotificationCenter.GetInstance().AddListener<int>("diamond_changed", UpdateUserGold);
        EventNotificationCenter.GetInstance().AddListener("main_line_compelete", MainLineCompeleteEvent);
        EventNotificationCenter.GetInstance().AddListener<bool>("gate_main_ui_compelete", GateCompeleteEvent);
        // upgrade_level has two handlers: UpdateLv refreshes the label and ShowLevelUpReward
        // grants or shows the reward.
        EventNotificationCenter.GetInstance().AddListener("upgrade_level", ShowLevelUpReward);
        EventNotificationCenter.GetInstance().AddListener("patient_log", ShowMailTip);
        EventNotificationCenter.GetInstance().AddListener("hospital_log", ShowMailTip);
        EventNotificationCenter.GetInstance().AddListener<int>("greenval_change", RefreshTip);
        EventNotificationCenter.GetInstance().AddListener<int>("warmval_change", RefreshTip);
        EventNotificationCenter.GetInstance().AddListener("can_build_new", RefreshBuildRed);
        EventNotificationCenter.GetInstance().AddListener<bool>("open_superelite_panel", RefreshPanel);
        EventNotificationCenter.GetInstance().AddListener<int>("show_point_out", ShowPointOut);
        // This listener is registered with QuavaNixDataManager rather than
        // EventNotificationCenter.
        QuavaNixDataManager.instance.AddProcessBuildingChangeListener(RefreshBuiderCount);
        EventNotificationCenter.GetInstance().AddListener<bool>("have_equip_can_wear", RefreshClerkEquipTip);
        EventNotificationCenter.GetInstance().AddListener<bool>("medical_task_show", ShowOrHideMedicalTask);
        EventNotificationCenter.GetInstance().AddListener<bool>("main_line_get_reward", RefreshMainLineTip);
        EventNotificationCenter.GetInstance().AddListener<JsonValue>("system_message", GetMessage);
        EventNotificationCenter.GetInstance().AddListener<string>("refresh_player_icon", RefreshIcon);
        msgCenter.Init();

        mailBtTip.SetActive(false);
        TechnologyManager.GetInstance().InitTip();
        TechnologyManager.instance.ActiveTip();
        ShopManager.GetInstance().InitTip();

        // The gift button is offered only until the promotion has been bought, and ActiveGiftBag
        // also hides it below the configured level.
        ActiveGiftBag(!ShopManager.GetInstance().IsHaveBuyPromote());
        // With the default delay of 0 the worker gift check still runs through a Timer rather than
        // inline.
        CheckActiveWorker();

        // Starts an endless bounce loop on workerPromote; it is started only here.
        PlayWorkAnim();

        taskBt.GetComponent<DailyAnim>().SetAnimSwitch(true);
        GuideManager.GetInstance()._NextTask();
        GuideManager.GetInstance().SpeedUpCheck();

        // Outside the tutorial the activity panel opens on entry once the player reaches the
        // activity building's open level and at least one activity config exists.
        if (!GuideManager.GetInstance().IsGuiding())
        {
            int openActivityLv = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Activity).openLevel_;
            if (PlayerInfo.GetInstance().GetLevel() >= openActivityLv)
            {
                if (ActivityManager.GetInstance().GetConfigDic().Count > 0)
                {
                    ActivityPanelController.Create();
                }
            }
        }

        // Early tutorial tasks, with id 10 or lower, hide the task button entirely.
        if (GuideManager.GetInstance().IsGuiding())
        {
            if (GuideManager.GetInstance().GetCureentTask().taskId_ <= 10)
            {
                taskBt.SetActive(false);
            }
            GameManager.GetInstance().isShowLockTask = false;
        }
        if (!GuideManager.GetInstance().IsGuiding())
        {
            // The offline-mode panel is delayed by time seconds; when it is due, the main-line and
            // gate completion checks in the else branch are not run here.
            if (OffilineModeManager.GetInstance().GetIsShow())
            {
                StartCoroutine(OpenOffilineMode());
            }

            else
            {
                MainLineManager.GetInstance().ShowIsMainLineCompelete();
                GateManager.GetInstance().ShowIsMainLineCompelete();
            }

            MedicalShipManager.GetInstance().MainUIShow();
        }

        // An emergency that has already run out, or has no patients left, gets its end panel at
        // once; otherwise OpenEmergencyEndPanel is stored as the emergencyTaskOver callback, which
        // is also stored when there is no emergency.
        if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0)
        {
            if (PatientManager.GetInstance().emergencyInfo.currentInfo.endTime <= GameManager.GetInstance().GetCurrentTime()
                || PatientManager.GetInstance().emergencyInfo.currentInfo.restCount == 0)
            {
                PatientManager.GetInstance().OpenEmergencyEndPanel();
            }
            else
            {
                PatientManager.GetInstance().emergencyInfo.currentInfo.emergencyTaskOver = PatientManager.GetInstance().OpenEmergencyEndPanel;
            }
        }
        else
        {
            PatientManager.GetInstance().emergencyInfo.currentInfo.emergencyTaskOver = PatientManager.GetInstance().OpenEmergencyEndPanel;
        }

        // newSprite is hidden when taskAnimViewCount is below the current main-line config id;
        // OnTaskBt repeats this check.
        if (GlobalConfig.GetInstance().taskAnimViewCount < MainLineManager.GetCurConfig().mId)
        {
            newSprite.SetActive(false);
        }

        EquipManager.GetInstance().BroadcastEquip();
        RefreshBuffReward();
        // The ping display shows only when PlatformMetaData reports debug mode, but UpdataP is
        // registered either way and called once now so the label starts filled.
        pingObj.SetActive(PlatformMetaData.Instance.isDebugMode);
        NetPingManager.GetInstance().SetDelegate(UpdataP);
        UpdataP(NetPingManager.GetInstance().GetP());
        // 登录游戏后刷新玩家头像
        RefreshIcon(PlayerInfo.GetInstance().GetIcon());
        TrickyManager.GetInstance().InitMsgThief();
        //初始化动态消息
        SocietyManager.GetInstance().ShowMsg();
    }
    /// <summary>
    /// Null, empty or "0" urls are skipped and the icon keeps its current texture; otherwise the
    /// loaded bytes are applied to playerIcon at 93 by 93 in the LoadIcon callback.
    /// </summary>
    private void RefreshIcon(string url)
    {
        if(!string.IsNullOrEmpty(url) && url != "0")
        {
            IconManager.Instance.LoadIcon(url, (bytes) => 
            {
                IconManager.Instance.SetIconTexture(playerIcon, bytes, 93, 93);
            });
        }
    }
    /// <summary>
    /// Colours sprite and label by p: 80 gives green, 150 yellow, and 300 or more red; the label
    /// shows p followed by ms.
    /// </summary>
    private void UpdataP(int p)
    {
        if (p < 100)
        {
            pingSprite.color = Color.green;
            pingLabel.color = Color.green;
        }
        else if (p < 300)
        {
            pingSprite.color = Color.yellow;
            pingLabel.color = Color.yellow;
        }
        else
        {
            pingSprite.color = Color.red;
            pingLabel.color = Color.red;
        }

        pingLabel.text = p + "ms";
    }

    /// <summary>
    /// Started from Init; waits time seconds, 2 by default, before creating the offline-mode panel.
    /// </summary>
    IEnumerator OpenOffilineMode()
    {
        yield return new WaitForSeconds(time);
        OffilineModePanelController.Create(false);
    }

    public void RefreshMainLineTip(bool isActive)
    {
        mainLineTip.SetActive(isActive);
    }

    /// <summary>
    /// Below the clerk building's open level the tip is left as it is, neither shown nor hidden.
    /// </summary>
    private void RefreshClerkEquipTip(bool isHaveEquip)
    {
        int openlevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Clerk).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() >= openlevel)
        {
            clerkTip.SetActive(isHaveEquip);
        }
    }


    /// <summary>
    /// Hides the side panels and three buttons by scaling them to zero rather than deactivating
    /// them, so their objects stay active and keep their state while hidden.
    /// </summary>
    private void RefreshPanel(bool isOpen)
    {
        leftUIPanel.transform.localScale = isOpen ? Vector3.zero : Vector3.one;
        rightUIPanel.transform.localScale = isOpen ? Vector3.zero : Vector3.one;

        mailBt.transform.localScale = isOpen ? Vector3.zero : Vector3.one;
        giftBag.transform.localScale = isOpen ? Vector3.zero : Vector3.one;
        workergift.transform.localScale = isOpen ? Vector3.zero : Vector3.one;
    }

    // 获取跑马灯消息
    public void GetMessage(JsonValue json)
    {
        // Walks the message array and shows every entry whose lang matches the current language;
        // with several matches each one overwrites mPlacardInfo and calls Play again.
        for (int i = 0; i < json.Get("message").GetLength(); i++)
        {
            if (json.Get("message").Get(i).Get("lang").ToString() == LanguageManager.GetInstance().GetLanguage())
            {
                PlacardTip(json.Get("message").Get(i).Get("value").ToString());
            }
        }
    }
    public void PlacardTip(string info)
    {
        mPlacardInfo.text = info;
        mPlacardTipAnim.Play();
    }

    /// <summary>
    /// Below openPromoteGiftLevel the button is hidden whatever Active says.
    /// </summary>
    public void ActiveGiftBag(bool Active)
    {
        if (PlayerInfo.GetInstance().GetLevel() < GlobalConfig.GetInstance().openPromoteGiftLevel)
        {
            giftBag.SetActive(false);
            return;
        }
        giftBag.SetActive(Active);
    }

    public void ActiveWorkerGiftBag(bool Active)
    {
        workergift.SetActive(Active);
    }

    /// <summary>
    /// Runs InitWorkerGift after delayTime seconds through a Timer attached to this object.
    /// </summary>
    public void CheckActiveWorker(float delayTime = 0)
    {
        Timer timer = Timer.Create(this.gameObject, InitWorkerGift, delayTime);
        timer.StartTimer();
    }

    /// <summary>
    /// Shows the worker gift button with the promotion's remaining time, endTime minus the current
    /// time, formatted by Timer.GetFormatTime; the text is written once here and not ticked down.
    /// </summary>
    public void InitWorkerGift(float ts)
    {
        if (WorkerSaleManager.GetInstance().IsHavePromote())
        {
            ActiveWorkerGiftBag(true);
            long endTime = WorkerSaleManager.GetInstance().GetPromoteInfo().endTime;
            long lettime = endTime - GameManager.GetInstance().GetCurrentTime();
            workerCdTime.text = Timer.GetFormatTime(lettime);
        }
        else
        {
            ActiveWorkerGiftBag(false);
        }
    }

    /// <summary>
    /// GetCanBuildCount is read twice; the tip shows while it is above zero, with the same count on
    /// its label.
    /// </summary>
    private void RefreshBuildRed()
    {
        buildRed.SetActive(BuildingManager.GetInstance().GetCanBuildCount() > 0, BuildingManager.GetInstance().GetCanBuildCount());
    }

    /// <summary>
    /// Green and warm value changes both recheck whether repairBt should show, then re-lay out the
    /// grid so the buttons close up.
    /// </summary>
    private void RefreshTip(int type)
    {
        repairBt.SetActive(StateManager.GetInstance().IsShowTips());
        rightBottomGrid.Reposition();
    }

    /// <summary>
    /// Raised by patient_log and hospital_log; the tip stays on until the mail button is clicked.
    /// </summary>
    private void ShowMailTip()
    {
        mailBtTip.SetActive(true);
        PlayMailAnim();
    }

    /// <summary>
    /// True while a PlayMailAnim chain is running, so repeated calls do not start overlapping
    /// tweens on msgSign.
    /// </summary>
    bool animActive = false;

    private void PlayMailAnim()
    {
        if (animActive == true)
        {
            return;
        }
        animActive = true;
        float moveSpeed = 0.2f;
        // One cycle: up 15 units, back down, tilt to -15 degrees, swing to +15 in twice the time,
        // then level, 0.2 s per step or 1.2 s in all. At the end the pose is reset exactly and the
        // cycle repeats only while CheckOpenMsgAndTipActive holds.
        LeanTween.moveLocal(msgSign, new Vector2(0f, 15f), moveSpeed).onComplete = () => 
        {
            LeanTween.moveLocal(msgSign, new Vector2(0f, 0f), moveSpeed).onComplete = () => 
            {
                LeanTween.rotateLocal(msgSign, new Vector3(0f, 0f, -15f), moveSpeed).onComplete = () => 
                {
                    LeanTween.rotateLocal(msgSign, new Vector3(0f, 0f, 15f), moveSpeed * 2).onComplete = () => 
                    {
                        LeanTween.rotateLocal(msgSign, new Vector3(0f, 0f, 0f), moveSpeed).onComplete = ()=> 
                        {
                            msgSign.transform.localPosition = Vector3.zero;
                            msgSign.transform.localEulerAngles = Vector3.zero;
                            // 是否持续跳动
                            if (CheckOpenMsgAndTipActive())
                            {
                                animActive = false;
                                PlayMailAnim();
                            }
                            else
                            {
                                animActive = false;
                            }
                        };


                    };
                };
            };
        };
    }

    /// <summary>
    /// Moves and tilts workerPromote in three tweened steps of 0.2, 0.4 and 0.2 seconds and
    /// restarts from the last step's onComplete, so it loops for the object's lifetime.
    /// </summary>
    private void PlayWorkAnim()
    {
        float moveSpeed = 0.2f;
        LeanTween.moveLocal(workerPromote, new Vector2(0f, 28f), moveSpeed);
        LeanTween.rotateLocal(workerPromote, new Vector3(0f, 0f, -15f), moveSpeed).onComplete = () => 
        {
            LeanTween.moveLocal(workerPromote, new Vector2(0f, 35f), moveSpeed * 2);
            LeanTween.rotateLocal(workerPromote, new Vector3(0f, 0f, 8f), moveSpeed * 2).onComplete = () => 
            {
                LeanTween.rotateLocal(workerPromote, new Vector3(0, 0f, 0f), moveSpeed);
                LeanTween.moveLocal(workerPromote, new Vector2(0f, 25f), moveSpeed).onComplete = ()=> 
                {
                    PlayWorkAnim();
                };
            };
        };
    }

    /// <summary>
    /// True when the message panel is closed while its tip object is active, which is what keeps
    /// the mail bounce repeating.
    /// </summary>
    private bool CheckOpenMsgAndTipActive()
    {
        if (msgCenter.gameObject.activeSelf == false && msgCenter.mTip.activeSelf == true)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the same flower and extol values Start does; the flower and extol events later update
    /// them from their arguments.
    /// </summary>
    void RefreshNum()
    {
        flowerCounts.text = OverviewManager.GetInstance().GetOverviewInfo().score_ + "";
        extolCounts.text = PlayerInfo.GetInstance().GetLikeCount().ToString();
    }

    /// <summary>
    /// Does nothing while the new-map guide plays. tableTrigerAssist is rebuilt as a bitmask, bit 0
    /// for the emergency bar and bit n for a rune whose GoodsEffectType value is n; comparing it
    /// with tableTriger, the mask at the last reposition, tells when topTable contents changed.
    /// </summary>
    void Update()
    {
        if (GameManager.GetInstance().isPlayNewMapGuide)
        {
            return;
        }

        if (PatientManager.GetInstance().emergencyInfo.currentInfo.patientId != 0)
        {
            tableTrigerAssist |= 1;
            emergencyObj.SetActive(true);
            emergencyObj.Refresh();
            // The end panel is requested on every frame in which the end time has passed and the
            // patientId is still set.
            if (PatientManager.GetInstance().emergencyInfo.currentInfo.endTime <= GameManager.GetInstance().GetCurrentTime())
            {
                PatientManager.GetInstance().OpenEmergencyEndPanel();
            }
        }
        else
        {
            // 2046 has every bit from 1 to 10 set, so this clears bit 0 and any bit above 10.
            tableTrigerAssist &= (2046);
            emergencyObj.SetActive(false);
        }

        bool needActiveSort = false;
        for (int i = 0, Len = _runeType.Length; i < Len; i++)
        {
            GoodsEffectType key = (GoodsEffectType)_runeType.GetValue(i);
            if (RuneManager.instance.HasRune(key))
            {
                tableTrigerAssist |= 1 << (int)key;
                //如果符文不在Set中，则创建
                if (_runeTypeSet.ContainsKey(key))
                {
                    // 数据发生改变时才执行刷新
                    if (tableTriger != tableTrigerAssist)
                    {
                        // Existing items are reactivated and given fresh rune data only on frames
                        // where the mask built so far differs from the last repositioned mask;
                        // their timer and fill still update every frame.
                        _runeTypeSet[key].SetAcitve(true);
                        _runeTypeSet[key].Refresh(RuneManager.instance.GetRune(key));
                    }
                    _runeTypeSet[key].Update();
                }
                else
                {
                    // A new rune type gets an item cloned from the runeObj template into topTable;
                    // its own Update starts on a later frame, once the key is in the set.
                    RuneObj item = runeObj.Create(topTable.gameObject, RuneManager.instance.GetRune(key));
                    _runeTypeSet[key] = item;
                    //实时排序
                    needActiveSort = true;
                }
            }
            else
            {
                // 2047 - (1 << key) has bits 0 to 10 set except the rune's own bit, so key 3 gives
                // 2039 and clears bit 3.
                tableTrigerAssist &= (2047 - (1 << (int)key));
                //如果符文在Set中，则去掉
                if (_runeTypeSet.ContainsKey(key))
                {
                    _runeTypeSet[key].SetAcitve(false);
                }
            }
        }
        // After any new icon is created, every rune's cooldown toggle is set to false.
        if (needActiveSort)
        {
            foreach (KeyValuePair<GoodsEffectType, RuneObj> item in _runeTypeSet)
            {
                item.Value.mCD_Icon.GetComponent<UIToggle>().value = false;
            }
        }
        //触发UITable Reposition
        if (tableTriger != tableTrigerAssist)
        {
            // Storing the mask here means the table repositions once per change rather than every
            // frame.
            tableTriger = tableTrigerAssist;
            topTable.repositionNow = true;
        }
    }

    /// <summary>
    /// Returns the dictionary Update works on, not a copy, so callers see the same entries.
    /// </summary>
    public Dictionary<GoodsEffectType, RuneObj> GetRuntTypeSet()
    {
        return _runeTypeSet;
    }

    public UITable topTable;
    public EmergencyObj emergencyObj;
    public RuneObj runeObj;
    /// <summary>
    /// tableTriger is the mask when topTable was last repositioned; tableTrigerAssist is the mask
    /// being built this frame and carried into the next.
    /// </summary>
    private int tableTriger;
    private int tableTrigerAssist;
    public GameObject challengeProgress;

    /// <summary>
    /// Recomputes idle builders from the in-progress count; a negative result leaves the label
    /// unchanged, and the total shown is builderCount as last stored.
    /// </summary>
    private void RefreshBuiderCount()
    {
        nowBuilderCount = PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding;
        if (nowBuilderCount >= 0)
        {
            builderCounts.text = nowBuilderCount.ToString() + "/" + builderCount.ToString();
        }
    }

    /// <summary>
    /// Starts AddShowPoint only when the queue was empty; otherwise the type is appended unless it
    /// is already waiting or on screen, so duplicates are dropped.
    /// </summary>
    void ShowPointOut(int poinType)
    {
        if (mPointOutQueue.Count == 0)
        {
            mPointOutQueue.Enqueue(poinType);
            StartCoroutine(AddShowPoint());
        }
        else
        {
            if (!mPointOutQueue.Contains(poinType))
            {
                mPointOutQueue.Enqueue(poinType);
            }
        }
    }

    /// <summary>
    /// Shows the front type's sprite and localized text, slides in, holds for pointOutTime, slides
    /// out over a second, then dequeues; types queued meanwhile are shown in turn by the same loop.
    /// </summary>
    IEnumerator AddShowPoint()
    {
        while (mPointOutQueue.Count > 0)
        {
            PointOutObj.SetActive(true);
            pointOutSprite.spriteName = mPointOutQueue.Peek().ToString();
            pointOutLab.text = LanguageManager.GetInstance().GetText("special_tips_" + mPointOutQueue.Peek());
            PointOutObj.GetComponent<TweenPosition>().PlayForward();
            yield return new WaitForSeconds(GlobalConfig.GetInstance().pointOutTime);
            PointOutObj.GetComponent<TweenPosition>().PlayReverse();
            yield return new WaitForSeconds(1);
            PointOutObj.SetActive(false);
            mPointOutQueue.Dequeue();
        }
    }

    /// <summary>
    /// Removes the EventNotificationCenter listeners added in Init, with the same names and type
    /// arguments.
    /// </summary>
    protected void OnDestroy()
    {
        EventNotificationCenter.GetInstance().RemoveListener("exp_changed", UpdateExp);
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", UpdateLv);
        EventNotificationCenter.GetInstance().RemoveListener<int>("user_info_flower", UpdateFlower);
        EventNotificationCenter.GetInstance().RemoveListener<int>("user_info_extol", UpdateExtol);
        EventNotificationCenter.GetInstance().RemoveListener<int, int>("user_info_builder", UpdateBuilder);
        EventNotificationCenter.GetInstance().RemoveListener<int>("coin_changed", UpdateUserCoin);
        EventNotificationCenter.GetInstance().RemoveListener<int>("diamond_changed", UpdateUserGold);
        EventNotificationCenter.GetInstance().RemoveListener("main_line_compelete", MainLineCompeleteEvent);
        EventNotificationCenter.GetInstance().RemoveListener<bool>("gate_main_ui_compelete", GateCompeleteEvent);
        EventNotificationCenter.GetInstance().RemoveListener("upgrade_level", ShowLevelUpReward);
        EventNotificationCenter.GetInstance().RemoveListener("patient_log", ShowMailTip);
        EventNotificationCenter.GetInstance().RemoveListener("hospital_log", ShowMailTip);
        EventNotificationCenter.GetInstance().RemoveListener<int>("greenval_change", RefreshTip);
        EventNotificationCenter.GetInstance().RemoveListener<int>("warmval_change", RefreshTip);
        EventNotificationCenter.GetInstance().RemoveListener("can_build_new", RefreshBuildRed);
        EventNotificationCenter.GetInstance().RemoveListener<bool>("open_superelite_panel", RefreshPanel);
        EventNotificationCenter.GetInstance().RemoveListener<int>("show_point_out", ShowPointOut);
        EventNotificationCenter.GetInstance().RemoveListener<bool>("have_equip_can_wear", RefreshClerkEquipTip);
        EventNotificationCenter.GetInstance().RemoveListener<bool>("medical_task_show", ShowOrHideMedicalTask);
        EventNotificationCenter.GetInstance().RemoveListener<bool>("main_line_get_reward", RefreshMainLineTip);
        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>("system_message", GetMessage);
        EventNotificationCenter.GetInstance().RemoveListener<string>("refresh_player_icon", RefreshIcon);
    }

    #region data refresh
    void UpdateExp()
    {
        progressBar.value = PlayerInfo.GetInstance().IsLevelMax() ? 0.926f : 0.86f * PlayerInfo.GetInstance().GetCurrentStepExp() / (float)PlayerInfo.GetInstance().GetCurTotalExp() + 0.066f;
    }

    void UpdateLv()
    {
        lvLabel.text = PlayerInfo.GetInstance().GetLevel().ToString();
    }

    void UpdateFlower(int count)
    {
        flowerCounts.text = count.ToString();
    }
    void UpdateExtol(int count)
    {
        extolCounts.text = count.ToString();
    }
    void UpdateBuilder(int count, int totalCount)
    {
        builderCounts.text = count.ToString() + "/" + totalCount.ToString();
    }
    /// <summary>
    /// The main-line progress and the animation both use the knapsack count directly; any running
    /// CoinAddAnim is stopped so the new run starts from the value already on screen.
    /// </summary>
    void UpdateUserCoin(int count)
    {
        MainLineManager.GetInstance().AddMainLineValue(MainLineType.CoinUpperLimit_14, KnapsackManager.GetInstance().GetItemNum(101));
        StopCoroutine("CoinAddAnim");
        StartCoroutine("CoinAddAnim");
    }

    /// <summary>
    /// Steps curCoinNum toward the knapsack count in at most 30 steps, 0.05 s apart, writing each
    /// step to coinLabel.
    /// </summary>
    IEnumerator CoinAddAnim()
    {
        int newCoinNum = KnapsackManager.GetInstance().GetItemNum(101);
        bool isAdd = newCoinNum - curCoinNum > 0;
        int increment = Mathf.Abs(newCoinNum - curCoinNum);
        // From 100 to 1000 coins the increment is 900, giving 30 steps of 30; a change of 7 takes
        // 7 steps of 1. The last step is clamped to the target, so an overshoot is never shown.
        int loopCount = increment > 30 ? 30 : increment;
        int incrementRate = Mathf.CeilToInt(1.0f * increment / loopCount);
        if (isAdd)
        {
            while (true)
            {
                curCoinNum += incrementRate;
                if (curCoinNum >= newCoinNum)
                {
                    curCoinNum = newCoinNum;
                    coinLabel.text = curCoinNum.ToString();
                    break;
                }
                coinLabel.text = curCoinNum.ToString();
                yield return new WaitForSeconds(0.05f);
            }
        }
        else
        {
            while (true)
            {
                curCoinNum -= incrementRate;
                if (curCoinNum <= newCoinNum)
                {
                    curCoinNum = newCoinNum;
                    coinLabel.text = curCoinNum.ToString();
                    break;
                }
                coinLabel.text = curCoinNum.ToString();
                yield return new WaitForSeconds(0.05f);
            }
        }
    }

    /// <summary>
    /// Reads the knapsack count rather than the event argument.
    /// </summary>
    void UpdateUserGold(int count)
    {
        goldLabel.text = KnapsackManager.GetInstance().GetItemNum(102) + "";
    }

    /// <summary>
    /// Raises the main-line badge only when the main-line building is open and neither badge flag
    /// is set; its tween is skipped during the tutorial, and mainline_complete_tip is broadcast.
    /// </summary>
    void MainLineCompeleteEvent()
    {
        int openMainLineLv = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MainLine).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openMainLineLv)
        {
            return;
        }
        if (!mIsShowGK && !mIsShowCom)
        {
            mIsShowCom = true;
            taskGkCompelete.SetActive(false);
            taskBtCompelete.SetActive(true);
            taskBtCompelete.GetComponent<BoxCollider>().enabled = true;

            if (!GuideManager.GetInstance().IsGuiding())
            {
                taskBtCompelete.GetComponent<TaskAnim>().PlayForward();
            }

            EventNotificationCenter.GetInstance().Broadcast("mainline_complete_tip");
        }

    }

    /// <summary>
    /// isClick true raises the gate badge and hides the main-line one, unless the gate badge is
    /// already flagged; false lowers it and clears the flag. Below the gate building's open level
    /// nothing changes.
    /// </summary>
    void GateCompeleteEvent(bool isClick)
    {
        int openGateLv = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Gate).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openGateLv)
        {
            return;
        }
        if (isClick && !mIsShowGK)
        {
            mIsShowGK = true;
            taskBtCompelete.SetActive(false);
            taskGkCompelete.SetActive(true);
            taskGkCompelete.GetComponent<BoxCollider>().enabled = true;
            taskGkCompelete.GetComponent<TaskAnim>().PlayForward();
        }
        else if (!isClick)
        {
            mIsShowGK = false;
            taskGkCompelete.SetActive(false);
        }
    }
    /// <summary>
    /// 关卡完成动画显示
    /// </summary>
    /// <param name="endFun">动画播放结束执行回调函数</param>
    public void ShowGkCompelete(SystemDelegate.VoidDelegate endFun = null)
    {
        mIsShowGK = false;
        taskGkCompelete.SetActive(true);
        // The collider is disabled so the badge cannot be clicked while it plays out in reverse.
        taskGkCompelete.GetComponent<BoxCollider>().enabled = false;
        taskGkCompelete.GetComponent<TaskAnim>().PlayReverse(endFun);
    }

    /// <summary>
    /// 世界任务完成动画显示
    /// </summary>
    /// <param name="endFun">动画播放结束执行回调函数</param>
    public void ShowBtCompelete(SystemDelegate.VoidDelegate endFun = null)
    {
        mIsShowCom = false;
        taskBtCompelete.SetActive(true);
        taskBtCompelete.GetComponent<BoxCollider>().enabled = false;
        taskBtCompelete.GetComponent<TaskAnim>().PlayReverse(endFun);
    }

    /// <summary>
    /// Builds the medical ship task view inside MedicalShipTaskObj only when asked to show and the
    /// ship status is 3; every other case clears that container's children.
    /// </summary>
    private void ShowOrHideMedicalTask(bool isShow)
    {
        if (isShow && MedicalShipManager.GetInstance().GetStatus() == 3)
        {
            MedicalShipMainUIController.Create(MedicalShipTaskObj);
        }
        else
        {
            BJUtility.PurgeChildren(MedicalShipTaskObj, true, false);
        }
    }

    #endregion 

    #region event handling
    void OnUserInfo(GameObject go)
    {
        HospitalInfoPanelController.Create(HospitalInfoPanelController.HospitalPanel.Total);
    }

    void OnAddBuilder(GameObject go)
    {
        BJDebug.Log("OnAddBuilder");
        BuilderAddController.Create(this);
    }

    /// <summary>
    /// In the callback given to the diamond check, command 22013 is sent through SocketDelayManager
    /// with Success as the reply handler, and the dialog on go is ended through its UIComponent.
    /// </summary>
    public void OnBuyBuildWorker(GameObject go, int costNum)
    {
        KnapsackManager.GetInstance().IsItemEnough(new KnapsackItem(KnapsackType.Diamond, costNum), true, (g) =>
        {

            SocketNetCommand command = new SocketNetCommand(22013, Success);
            SocketDelayManager.Instance.SendDelay(command);

            go.GetComponent<UIComponent>().End();
        });
    }

    /// <summary>
    /// Applies the currency change from the reply, stores the new builder total, recomputes idle
    /// builders, broadcasts add_builder with the total and updates the label.
    /// </summary>
    void Success(JsonValue json)
    {
        KnapsackManager.GetInstance().ProcessCurrency(json, true);

        builderCount = json.Get("builderCount").GetInt();
        nowBuilderCount = PlayerInfo.GetInstance().GetBuilderCount() - QuavaNixDataManager.instance.currenPorcessBuilding;
        EventNotificationCenter.GetInstance().Broadcast("add_builder", builderCount);
        UpdateBuilder(nowBuilderCount, builderCount);
        // Writes the same label again from the same values, but leaves it alone when the idle
        // count is negative.
        RefreshBuiderCount();
    }

    void OnChatBt(GameObject go)
    {
        ChatPanelController.Create();
    }

    void OnMenuSet(GameObject go)
    {
        MenuController.Create();
    }

    /// <summary>
    /// With no messages the panel is forced closed and a tip shown; otherwise the click toggles it.
    /// PlayMailAnim then runs one bounce, which repeats only while the panel is closed and its tip
    /// active.
    /// </summary>
    void OnNotice(GameObject go)
    {
        BJDebug.Log("OnNotice");
        if (msgCenter.GetChildCount() <= 0)
        {
            msgCenter.gameObject.SetActive(false);
            WeakTip.CreateTip(TipOffset.Bottom, GetText("no_msg_now"));
        }
        else
        {
            msgCenter.gameObject.SetActive(!msgCenter.gameObject.activeSelf);
        }
        PlayMailAnim();
    }

    /// <summary>
    /// Below the main-line open level only a tip is shown. Opening the panel clears the main-line
    /// badge, and the gate manager is asked to recheck, so a pending gate badge can appear next.
    /// </summary>
    void OnTaskBt(GameObject go)
    {
        int openMainLineLv = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.MainLine).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openMainLineLv)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"),
                        openMainLineLv, GlobalFormat.GetBuildingName(-7, false)));
            return;
        }
        MainLinePanelController.Create();

        if (GlobalConfig.GetInstance().taskAnimViewCount < MainLineManager.GetCurConfig().mId)
        {
            newSprite.SetActive(false);
        }

        if (mIsShowCom)
        {
            mIsShowCom = false;
            taskBtCompelete.SetActive(false);
        }

        GateManager.GetInstance().ShowIsMainLineCompelete();
    }

    void OnTaskCompeleteBt(GameObject go)
    {
        mIsShowCom = false;
        MainLinePanelController.Create();
        taskBtCompelete.SetActive(false);
        GateManager.GetInstance().ShowIsMainLineCompelete();
    }

    /// <summary>
    /// Counterpart of OnTaskCompeleteBt: clears the gate badge, opens the current gate's panel and
    /// asks MainLineManager to recheck, so a pending main-line badge can follow.
    /// </summary>
    void OnTaskCompeleteGk(GameObject go)
    {
        mIsShowGK = false;
        GateItemPanelController.Create(GateManager.GetInstance().GetGateId());
        taskGkCompelete.SetActive(false);

        MainLineManager.GetInstance().ShowIsMainLineCompelete();
    }

    void OnCoinBt(GameObject go)
    {
        BJDebug.Log("OnCoinBt");
        CoinShopController.Create(false);
    }

    void OnGoldBt(GameObject go)
    {
        BJDebug.Log("OnGoldBt");
        DiamondShopController.Create(false, null, null);
    }

    void OnMailBt(GameObject go)
    {
        LogPanelController.Create();
        mailBtTip.SetActive(false);
    }

    void OnGiftBag(GameObject go)
    {
        BJDebug.Log("OnGiftBag");
        PromoteShopController.Create();
    }

    void OnWorkerGiftBag(GameObject go)
    {
        BJDebug.Log("OnWorkerGiftBag");
        WorkerSaleController.Create();
    }

    /// <summary>
    /// Shows a level tip instead of the clerk panel until the clerk building is open.
    /// </summary>
    void OnClerkBt(GameObject go)
    {
        int openlevel = BuildingManager.GetInstance().GetFixBuilding(FixBuildingType.Clerk).openLevel_;
        if (PlayerInfo.GetInstance().GetLevel() < openlevel)
        {
            WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("building_level_not_enough"),
                        openlevel, GlobalFormat.GetBuildingName(-8, false)));
            return;
        }
        ClerkInfoController.Create(null);
    }

    //获救病人
    void ORecruitBt(GameObject go)
    {
        BJDebug.Log("ORecruitBt");
        PanelRecruitController.Create();
    }

    void OnCreateBt(GameObject go)
    {
        SetUpPanelController.Create();
    }

    void OnRepair(GameObject go)
    {
        StateRepairController.Create();
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    /// <summary>
    /// The stat event is sent either way; during the tutorial the level's reward goes straight to
    /// the knapsack with no panel, otherwise the level-up reward panel is opened.
    /// </summary>
    void ShowLevelUpReward()
    {
        StatManager.GetInstance().OnStat(StatType.RoleLevelUp, null);
        if (GuideManager.GetInstance().IsGuiding())
        {
            RewardInfo info = PlayerInfo.GetInstance().GetLevelConfigByLevel(PlayerInfo.GetInstance().GetLevel()).rewardInfo;
            KnapsackManager.GetInstance().ProcessCurrency(info, false);
        }
        else
        {
            HospitalLevelUpRewardPanelController.Create();
        }
    }

    #endregion

    public void ShowChallengeProgress(ChallengeConfig config)
    {
        challengeProgress.SetActive(true);
        challengeProgress.GetComponent<ChallengeProgressControl>().Init(config);
    }

    public void HideChallengeProgress()
    {
        challengeProgress.GetComponent<ChallengeProgressControl>().InitPos();
        challengeProgress.SetActive(false);
    }

    public void RefreshChallengeStartTime(long time)
    {
        challengeProgress.GetComponent<ChallengeProgressControl>().SetStartTime(time);
    }

    /// <summary>
    /// Shows the reward box with its count when PatientManager has any buff rewards and hides it
    /// otherwise; Init calls it once on entry.
    /// </summary>
    public void RefreshBuffReward()
    {
        int rewardCount = PatientManager.GetInstance().GetBuffRewardCount();
        if (rewardCount > 0)
        {
            buffRewardBoxNum.text = rewardCount + "";
            buffRewardBox.SetActive(true);
        }
        else
        {
            buffRewardBox.SetActive(false);
        }
    }

    /// <summary>
    /// Opens the panel for the last reward in the list; an empty list does nothing.
    /// </summary>
    private void OnBuffRewardBox(GameObject go)
    {
        List<BuffRewardInfo> rewardList = PatientManager.GetInstance().GetBuffRewardList();
        if (rewardList.Count > 0)
        {
            SpecialPatientRewardPanelController.Create(rewardList[rewardList.Count - 1]);
        }
    }

    // FB好友
    private void OnFBFriend(GameObject go)
    {
        // Domestic platforms other than Haoyou open the friend panel directly. Otherwise a
        // logged-out player is sent to login first; off the China server the method stops there,
        // while on it the friend panel opens right after the login call.
        if (GamePlatform.GetInstance().IsDomesticPlayform() && !GamePlatform.GetInstance().IsHaoyou())
        {
            FriendController.Create();
            return;
        }

        if (MobileSDK.IsLogined() == false)
        {
            SocialManager.GetInstance().Login();      
            if (SessionManager.GetInstance().IsChinaServer() == false) // 如果是国服不能使用登陆的方法，登陆方法会在游戏内绘制一个UI来实现登陆（为了解决某些平台上无登录界面的问题）
            {
                return;
            }
        }

        FriendController.Create();
    }

    private void OnTempWarehouse(GameObject go)
    {
        BuildWarehouseController.Create(true);
    }

    /// <summary>
    /// Start calls this with BuildingManager's hasTempBuilding; the grid reposition closes the gap
    /// when the button hides.
    /// </summary>
    public void RefreshTempWarehouseBtn(bool isActive)
    {
        tempWarehouseBt.SetActive(isActive);
        rightBottomGrid.Reposition();
    }

    /// <summary>
    /// Hides the whole panel by alpha only, so it stays active and its Update keeps running.
    /// </summary>
    public void HidePanel(bool isHide)
    {
        this.GetComponent<UIPanel>().alpha = isHide ? 0 : 1f;
    }
}
