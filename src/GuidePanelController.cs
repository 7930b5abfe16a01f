/*
 * Drives a singleton NGUI overlay for the tutorial step that GuideManager reports as current.
 * RefreshData lays out dialog text for the step. For click steps, FindTarget polls each frame for
 * the target, looking first under the NGUI root and then under the UGUI root, and then places a
 * pulsing arrow and pointer over it and highlights it. A tap on the pointer, the next button, the
 * background or an animation callback goes through OnClick. OnClick undoes the highlight, forwards
 * the tap to the real target through ClickDel, and advances through GuideManager when the step's
 * action_ is 0. Create must be used to build the panel, because Init wires the buttons and sets
 * the static instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using QuavaNix;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using UnityEngine.EventSystems;

//! 新手引导窗口控制
public class GuidePanelController : MonoBehaviour
{
    //! 脚本prefab路径
    private const string PREFAB_PATH = "GuiPrefab/Guide/Panel_Guide";
    //! 脚本实例
    private static GuidePanelController instance;
    public GameObject mSkip;
    public GameObject mBG;
    public GameObject mPanelClick;
    /// <summary>
    /// Indexed by arrowPos_. Even indices sit left and indices 2 and 3 sit below, as set in
    /// InitArrowPos.
    /// </summary>
    public GameObject[] mArrowPos = new GameObject[4];
    public GameObject mClickBtn;
    public GameObject mClickOffset;
    public GameObject mPanelDialog;
    public GameObject mPanelAnimParent;
    public UILabel mContent;
    public UILabel mName;
    public GameObject mNextBtn;
    public UISprite mDialogIcon;

    /// <summary>
    /// Duration in seconds of each leg of the ping-pong tweens on the arrow and on the highlighted
    /// target.
    /// </summary>
    private float handDuringTime = 0.7f;

    /// <summary>
    /// When false, OnClick ignores a tap on an object named like mBG. Talk steps set it true, so
    /// tapping the background advances them.
    /// </summary>
    private bool mBGCanClick = false;
    /// <summary>
    /// Built by InitClickEvent to forward a guide tap to the real target; FindTarget and Clear set
    /// it to null.
    /// </summary>
    private UIEventListener.VoidDelegate ClickDel;
    /// <summary>
    /// Set true by IsSkip once a step's path is found under the NGUI root. Later steps with
    /// complete_ 1 return this value instead of searching.
    /// </summary>
    private bool skipOpen = false;
    /// <summary>
    /// Makes sure the lock-task window is created only once per controller for complete_ 3 steps.
    /// </summary>
    private bool isShowTask = false;
    /// <summary>
    /// The step offset, re-added by the follow coroutines every frame so the pointer keeps its
    /// offset while it tracks a moving target.
    /// </summary>
    private Vector3 deviation = Vector3.zero;
    /// <summary>
    /// Counts debug skip presses. Every guide tap resets it, so only three presses in a row with no
    /// guide tap between them end the guide.
    /// </summary>
    private int skipCount = 0;

    #region NGUI_UGUI兼容
    /// <summary>
    /// Records which root the current target was found under; it selects the follow, highlight and
    /// click-forwarding branches.
    /// </summary>
    private bool targetIsNgui = true;
    private Transform targetBtn;        //Ngui下是UIpanel，Ugui下是Image
    private UIPanel targetPanel;        //暂时只用于ugui
    private bool hadPanel = false;      //暂时只用于ugui
    /// <summary>
    /// False when the step's text equals what the label already shows, which suppresses the
    /// dialog's pop-in tween.
    /// </summary>
    private bool isNewDialog = true;
    #endregion

    /// <summary>
    /// Returns null until Init has run, and again after OnDestroy.
    /// </summary>
    public static GuidePanelController GetInstance()
    {
        return instance;
    }

    /// <summary>
    /// Read from GuideManager on every access, so after _NextStep it already reflects the next
    /// step, even inside running coroutines.
    /// </summary>
    private GuideStep mStep{
        get{
            return GuideManager.GetInstance().GetCureentStep();
        }
    }

    GameObject UGUI_Parent{
        get{
            return QuavaNixObjManager.instance.gameObject;
        }
    }

    GameObject NGUI_Parent{
        get{
            return UIManager.GetInstance().gameObject;
        }
    }
    #region init

    //! 创建管理类，返回类实例
    public static GuidePanelController Create()
    {
        // The instance is parented under the UI anchor and Init runs before it is returned.
        GameObject go = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());
        GuidePanelController instance = go.GetComponent<GuidePanelController>();
        instance.Init();
        return instance;
    }

    private void Init()
    {
        // Clear is registered for the guide_next_clear notification, and OnDestroy removes it
        // again. Sorting order 2 is the base that TopTargetBtn raises a target one level above.
        EventNotificationCenter.GetInstance().AddListener("guide_next_clear", Clear);
        instance = this;
        gameObject.GetComponent<UIPanel>().sortingOrder = 2;
        RefreshEmpth();

        UIEventListener.Get(mClickBtn).onClick = OnClick;
        UIEventListener.Get(mNextBtn).onClick = OnClick;
        // The skip button gets a handler only in debug mode.
        if (PlatformMetaData.Instance.isDebugMode)
        {
            UIEventListener.Get(mSkip).onClick = OnSkip;
        }
    }

    private void OnSkip(GameObject go)
    {
        // On the third consecutive press the guide is switched off in GameManager and the panel is
        // destroyed through GuideEnd.
        this.skipCount++;
        if (skipCount >= 3)
        {
            GameManager.GetInstance().openGuide = false;
            Clear();
            GuideEnd();
        }
    }

    /// <summary>
    /// 刷新，销毁所有元素
    /// </summary>
    public void RefreshEmpth()
    {
        mBGCanClick = false;
        mPanelDialog.SetActive(false);
        mPanelClick.SetActive(false);
    }

    public void ActiveBG(bool active)
    {
        if(this.mBG){
            this.mBG.SetActive(active);
        }
    }

    #endregion

    #region data

    /// <summary>
    /// do not error in property
    /// </summary>
    public void RefreshData()
    {
        // CheckSameContent must compare the text before InitContent overwrites mContent.text;
        // otherwise isNewDialog would always come out false.
        if (this.mStep != null && this.mStep != null)
        {
            CheckSameContent();
        }      
        // A complete_ 2 step processes the current task's reward each time RefreshData runs for
        // it.
        if (mStep.complete_ == 2 && GuideManager.GetInstance().GetCureentTask().rewardInfo != null)
            KnapsackManager.GetInstance().ProcessCurrency(GuideManager.GetInstance().GetCureentTask().rewardInfo, true);

        #region 引导步骤相关
        switch (mStep.cmd_)
        {
            // The target is searched for asynchronously, and the pointer panel appears only once
            // FindTarget finds it.
            case CMD.Click:
                StartCoroutine(this.FindTarget()); 
                if (!string.IsNullOrEmpty(mStep.content_)) {
                    InitContent();
                }
                this.mNextBtn.SetActive(false);
                break;
            case CMD.Talk:
            // Talk and HideNextBtn both let a background tap advance the step. HideNextBtn only
            // hides the next button.
            case CMD.HideNextBtn:
                mBGCanClick = true;
                bool needButton = mStep.cmd_ != CMD.HideNextBtn;
                this.mNextBtn.SetActive(needButton);
                if (!string.IsNullOrEmpty(mStep.content_)) {
                    InitContent();
                }
                // For complete_ 5 the target is looked up once, and only under the UGUI root. When
                // it is found, the background is hidden and made unclickable, and the arrow,
                // camera pan and highlight are set up; otherwise the step stays a plain dialog.
                if (mStep.complete_ == 5) {
                    if (UGUI_Parent.transform.Find(mStep.path_)) {
                        targetBtn = UGUI_Parent.transform.Find(mStep.path_);
                        
                        BJDebug.LogWarning("targetBtn.name:" + targetBtn.name);
                        mBG.SetActive(false);
                        mBGCanClick = false;
                        ClickDel = null;
                        InitArrowPos();
                        InitUguiPos();
                        TopTargetBtn();
                    }
                }
                break;
            case CMD.Anim:
                // The animation is spawned under mPanelAnimParent with OnClick as its callback,
                // and OnClick clears that parent before advancing. A guideAnim value with no case
                // spawns nothing.
                switch(mStep.startData_.guideAnim){
                    case GuideAnim.CreateReception:
                        GuideAnimCreateReception.Create(this.mPanelAnimParent, OnClick);
                        break;
                    case GuideAnim.CreateWorker:
                        GuideAnimCreateWorker.Create(this.mPanelAnimParent, OnClick);
                        break;
                    case GuideAnim.CreateRoom:
                        GuideAnimCreateRoom.Create(this.mPanelAnimParent, OnClick);
                        break;
                }
                break;
            case CMD.Other:
                //打开未完成任务界面
                if (mStep.complete_ == 3)
                {
                    if (!isShowTask)
                    {
                        //解锁之后如果需要打开界面改此方法，当前的解锁界面直接所有新手操作完成之后才打开
                        this.mBG.SetActive(false);
                        GameManager.GetInstance().isShowLockTask = true;
                        LockTaskController.Create();
                        isShowTask = true;
                    }
                }
                //跳转任务界面
                else if (mStep.complete_ == 4)
                {
                    // The target is looked up only under the NGUI root and raised above the panel.
                    // The task button's collider is disabled and its TaskAnim is played.
                    this.mBG.SetActive(true);
                    targetBtn = NGUI_Parent.transform.Find(mStep.path_);
                    TopTargetBtn();
                    this.mBGCanClick = false;
                    MainUIController.instance.taskBtCompelete.GetComponent<BoxCollider>().enabled = false;
                    MainUIController.instance.taskBtCompelete.GetComponent<TaskAnim>().PlayForward();
                }
                break;
        }

        // Every step except a Click step hides the pointer panel, although complete_ 5 shows it
        // again just below.
        if (mStep.cmd_ != CMD.Click)
        {
            mPanelClick.SetActive(false);
        }

        #region 任务完成 直接指向
        if (mStep.complete_ == 5)
        {
            // For complete_ 5 the pointer is visible, but its collider is off, so the pointer
            // itself cannot be tapped.
            this.mPanelClick.SetActive(true);
            this.mClickBtn.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            this.mClickBtn.GetComponent<BoxCollider>().enabled = true;
        }
        #endregion

        // The dialog opens only for non-Anim steps that have content. Its scale tween replays only
        // when the text has changed.
        bool needDialog = CheckOpenDialog();
        mPanelDialog.SetActive(needDialog);
        if (needDialog && isNewDialog)
        {
            mPanelDialog.GetComponent<TweenScale>().ResetToBeginning();
            mPanelDialog.GetComponent<TweenScale>().PlayForward();
        }

        // The background texture is hidden while GuideManager reports map drag or map events as
        // open.
        bool needHideBG = CheckHideBG();
        mBG.GetComponentInChildren<UITexture>(true).enabled = !needHideBG;
        #endregion
    }

    /// <summary>
    /// 判断步骤数据是否需要相同步骤
    /// </summary>
    private void CheckSameContent()
    {
        // Compares the localized text of the new step with the text the label currently shows.
        string newStr = LanguageManager.GetInstance().GetText(mStep.content_);
        this.isNewDialog = (this.mContent.text != newStr);
    }

    private bool CheckHideBG()
    {
        return GuideManager.GetInstance().OpenMapDrag || GuideManager.GetInstance().OpenMapEvent;
    }

    /// <summary>
    /// 任务是否有台词
    /// </summary>
    /// <returns></returns>
    private bool CheckOpenDialog()
    {
        return mStep.cmd_ != CMD.Anim && !string.IsNullOrEmpty(mStep.content_);
    }

    /// <summary>
    /// 初始化指向框的位置，跟随UI
    /// </summary>
    private void InitPos()
    {
        if (targetIsNgui)
        {
            //添加clickBtn的碰撞等同于引导目标碰撞
            mClickBtn.GetComponent<BoxCollider>().size = targetBtn.GetComponent<BoxCollider>().size;
            StartCoroutine(FollowNGUI(true));
        }
        else
        {
            Image targetImage = targetBtn.GetComponent<Image>();
            StartCoroutine(FollowUGUI(true));
            Vector3 trans = QuavaNixObjManager.instance.transform.InverseTransformPoint(targetBtn.position);
            StartCoroutine(MoveToTarget(trans));
        }

        Vector3 pos = mClickOffset.transform.localPosition;
        pos.x += mStep.offsetX_;
        pos.y += mStep.offsetY_;
        deviation.x = mStep.offsetX_;
        deviation.y = mStep.offsetY_;
        mClickOffset.transform.localPosition = pos;
    }

    /// <summary>
    /// Matches the UGUI branch of InitPos. It is used by complete_ 5 Talk steps, whose target is
    /// already known to be under the UGUI root.
    /// </summary>
    private void InitUguiPos()
    {
        StartCoroutine(FollowUGUI(true));
        Vector3 trans = QuavaNixObjManager.instance.transform.InverseTransformPoint(targetBtn.position);
        StartCoroutine(MoveToTarget(trans));
        Vector3 pos = mClickOffset.transform.localPosition;
        pos.x += mStep.offsetX_;
        pos.y += mStep.offsetY_;
        deviation.x = mStep.offsetX_;
        deviation.y = mStep.offsetY_;
        mClickOffset.transform.localPosition = pos;
    }

    /// <summary>
    /// 移动摄像机到辅导位置
    /// </summary>
    IEnumerator MoveToTarget(Vector3 targetPos)
    {
        // Each frame lerps from the camera's current position with t = elapsed time / 1 second, so
        // the motion eases out; at t = 0.5 the camera covers half of the remaining gap. The final
        // pass has t above 1, which Mathf.Lerp clamps, so the camera lands on the target.
        float time = 0;
        float duringTime = 1;
        Vector3 pos = new Vector3();
        pos.z = targetPos.z;
        while (time <= duringTime)
        {
            time += Time.deltaTime;
            pos.x = Mathf.Lerp(QuavaNixObjManager.instance.cameraParent.localPosition.x, targetPos.x, time / duringTime);
            pos.y = Mathf.Lerp(QuavaNixObjManager.instance.cameraParent.localPosition.y, targetPos.y, time / duringTime);
            QuavaNixObjManager.instance.SetCameraPos(pos);
            yield return 1f;
        }
    }

    /// <summary>
    /// 跟随ugui
    /// </summary>
    /// <returns>The NG.</returns>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    IEnumerator FollowUGUI(bool loop)
    {
        // The target's screen position is taken relative to the screen centre; on a 1280×720
        // screen, (700, 400) gives (60, 40). The loop repeats each frame until targetBtn becomes
        // null, which Clear and FindTarget both cause.
        do
        {
            Vector3 screenPos = QuavaNixObjManager.instance.mapCamera.WorldToScreenPoint(targetBtn.position) - new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0f);
            mClickOffset.transform.localPosition = new Vector3(screenPos.x, screenPos.y, mClickOffset.transform.position.z) + deviation;
            yield return 1;
        } while (loop && targetBtn != null);
    }
    /// <summary>
    /// 跟随ngui
    /// </summary>
    /// <returns>The NG.</returns>
    /// <param name="loop">If set to <c>true</c> loop.</param>
    IEnumerator FollowNGUI(bool loop)
    {
        // Works in world space instead of screen space and ends the same way as FollowUGUI.
        do
        {
            Vector3 screenPos = targetBtn.position;
            mClickOffset.transform.position = new Vector3(screenPos.x, screenPos.y, mClickOffset.transform.position.z) + deviation;
            yield return 1;
        } while (loop && targetBtn != null);
    }

    /// <summary>
    /// 显示对话框内容
    /// </summary>
    private void InitContent()
    {
        // Both texts are localization keys; an empty dialogName_ falls back to the
        // default_guide_person key.
        string str = LanguageManager.GetInstance().GetText(mStep.content_);
        mContent.text = str;
        mName.text = string.IsNullOrEmpty(mStep.dialogName_) ?
            LanguageManager.GetInstance().GetText("default_guide_person") : LanguageManager.GetInstance().GetText(mStep.dialogName_);
    }

    /// <summary>
    /// 注意新的预制大小需要修改
    /// </summary>
    private void ChangeIcon(UISprite Icon, string newIconName)
    {
        float oldScale = Icon.transform.localScale.x;
        int heightOld = Icon.height;
        Icon.gameObject.SetActive(true);
        Icon.spriteName = newIconName;
        Icon.MakePixelPerfect();
        int width = Icon.width;
        int height = Icon.height;
        float scale = 1.0f * heightOld / height;
        if (scale != 0)
        {
            Icon.width = Mathf.RoundToInt(width * scale);
            Icon.height = Mathf.RoundToInt(height * scale);
        }
        Icon.transform.localScale *= oldScale;
    }

    /// <summary>
    /// 设置动态
    /// </summary>
    private void InitArrowPos()
    {
        // Only the arrow at index arrowPos_ is shown. It starts at (±45, ±50): even indices go
        // left and indices 2 and 3 go down, so 3 gives (45, -50). It then ping-pongs toward its
        // local origin. A value outside 0 to 3 hides every arrow.
        bool left = ((int)mStep.arrowPos_) % 2 == 0;
        bool down = ((int)mStep.arrowPos_) >= 2;
        Vector2 arrowPos = new Vector2(45, 50);
        arrowPos.x *= left ? -1 : 1;
        arrowPos.y *= down ? -1 : 1;
        for (int i = 0; i < mArrowPos.Length; i++)
        {
            mArrowPos[i].SetActive((int)this.mStep.arrowPos_ == i);
            if ((int)mStep.arrowPos_ == i && mArrowPos[i].activeSelf)
            {
                mArrowPos[i].transform.localPosition = arrowPos;
                TweenPosition tween = TweenPosition.Begin(mArrowPos[i], handDuringTime, Vector2.zero);
                tween.style = UITweener.Style.PingPong;
                tween.PlayForward();
            }
        }
    }

    private void InitClickEvent()
    {
        if (!targetBtn)
            return;

        // The delegate forwards the tap to the current target. An NGUI target gets its listener's
        // onClick, its UIButton onClick list and any UIToggle change. A UGUI target gets
        // OnGuideClick and, when it has a Button, pointer-click and submit events.
        ClickDel = g =>
        {
            if (targetIsNgui)
            {
                if (targetBtn.GetComponent<UIEventListener>() != null && targetBtn.GetComponent<UIEventListener>().onClick != null)
                {
                    targetBtn.GetComponent<UIEventListener>().onClick(targetBtn.gameObject);
                }
                
                if (targetBtn.GetComponent<UIButton>() != null)
                {
                    EventDelegate.Execute(targetBtn.GetComponent<UIButton>().onClick);
                }
                if (targetBtn.GetComponent<UIToggle>() != null)
                {
                    UIToggle utoggle = targetBtn.GetComponent<UIToggle>();
                    // A toggle that allows none selected is flipped; any other toggle is only
                    // switched on.
                    if (utoggle.optionCanBeNone)
                    {
                        utoggle.value = !utoggle.value;
                    }
                    else
                    {
                        utoggle.value = true;
                    }
                }
            }
            else
            {
                if (targetBtn.GetComponent<QuavaNixEventListener>() != null)
                {
                    targetBtn.GetComponent<QuavaNixEventListener>().OnGuideClick();
                }
                if (targetBtn.GetComponent<UnityEngine.UI.Button>() != null)
                {
                    ExecuteEvents.Execute(targetBtn.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
                    ExecuteEvents.Execute(targetBtn.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);
                }
            }
        };
    }    
    //! 获取指向UI层级的事件触发
    IEnumerator FindTarget()
    {
        //排除按钮未激活的情况
        if (mStep.taskId_ == 12 && mStep.step_ == 1)
        {
            ActiveBG(true);
            while (NGUI_Parent.transform.Find(mStep.path_) == null)
            {
                yield return 1;
            }
        }
        else if (IsSkip())
        {
            GuideManager.GetInstance()._NextStep();
            yield break;
        }

        mPanelClick.SetActive(false);
        targetBtn = null;
        // Polls every frame, trying the NGUI root and then the UGUI root, and logs each miss.
        while (targetBtn == null)
        {
            targetIsNgui = true;
            targetBtn = NGUI_Parent.transform.Find(mStep.path_);
            if (targetBtn == null)
            {
                targetBtn = UGUI_Parent.transform.Find(mStep.path_);
                targetIsNgui = false;
            }

            if (targetBtn == null)
            {
                BJDebug.LogCG("GuidePathNoFind_GuideId:" + mStep.taskId_ + "  step:" + mStep.step_ + "   step path:" + mStep.path_);
            }
            else
            {
                mPanelClick.SetActive(true);
                break;
            }
            yield return 1;
        }

        BJDebug.LogWarning("targetBtn.name:" + targetBtn.name);
        // Once the target is found, background taps and any old ClickDel are cleared before the
        // arrow, pointer and highlight are placed.
        mBGCanClick = false;
        ClickDel = null;

        InitArrowPos();
        InitPos();
        TopTargetBtn();
    }

    public bool IsSkip()
    {
        // A complete_ 1 step returns skipOpen without a lookup, so it is skipped once any earlier
        // step found its target under NGUI.
        if (mStep.complete_ == 1)
        {
            return this.skipOpen;
        }

        // Otherwise the result is true only when the path resolves under neither root.
        if (NGUI_Parent.transform.Find(mStep.path_) != null)
        {
            this.skipOpen = true;
            return false;
        }
        else
        {
            if (UGUI_Parent.transform.Find(mStep.path_) != null)
            {
                return false;
            }
        }
        return true;
    }

    #endregion

    #region event

    private void OnClick(GameObject go)
    {
        // For this step, a tap is refused with a tip while the first pharmacy room is still
        // building and its end time is at most 5 ahead of the current time, or already past.
        if (mStep.taskId_ == 12 && mStep.step_ == 1)
        {
            //创建中不用指路，点击任意处则跳过创建流程
            QuavaNixBuilding building1 = (QuavaNixBuilding)QuavaNixDataManager.instance.GetObjListByType(QuavaNixObjType.PharmacyRoom)[0];
            if (building1.data.currentState == QuavaNixObjState.Build &&
                building1.data.GetBuildEndTime() - GameManager.GetInstance().GetCurrentTime() <= 5)
            {
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("build_complete_soon_tip"));
                return;
            }
        }

        // The previous highlight is undone and ClickDel is rebuilt from targetBtn before the
        // background check, so a tap that is ignored still undoes the highlight.
        ResetTargetPanel();
        InitClickEvent();
        skipCount = 0;

        // The background is recognised by GameObject name, so any object sharing mBG's name counts
        // as the background.
        if (!mBGCanClick && go.name == mBG.name)
            return;

        if (ClickDel != null)
        {
            ClickDel(go);
        }
        NGUIUtility.ClearChildren(mPanelAnimParent, 0);
        NextGuide();
    }


    private void TopTargetBtn()
    {
        if (targetBtn == null)
            return;

        BJDebug.LogWarning("top panel:" + targetBtn.name);
        if (targetIsNgui)
        {
            // An NGUI target gets a UIPanel, reused if it has one and added otherwise. The panel
            // is sorted one above this panel, so 3 over 2. The object is deactivated and
            // reactivated to re-run its enable logic under the new panel, and the panel then
            // pulses to scale 1.1.
            mClickBtn.GetComponent<UISprite>().enabled = false;
            UIPanel upanel = gameObject.GetComponent<UIPanel>();
            if (targetBtn.GetComponent<UIPanel>())
            {
                hadPanel = true;
                targetPanel = targetBtn.GetComponent<UIPanel>();
            }
            else
            {
                hadPanel = false;
                targetPanel = targetBtn.gameObject.AddComponent<UIPanel>();
            }
            if (targetPanel != null)
            {
                targetPanel.sortingOrder = upanel.sortingOrder + 1;
                targetBtn.gameObject.SetActive(false);
                targetBtn.gameObject.SetActive(true);
                TweenScale tween1 = TweenScale.Begin(targetPanel.gameObject, handDuringTime, new Vector3(1.1f, 1.1f, 1.1f));
                tween1.style = UITweener.Style.PingPong;
                tween1.PlayForward();
            }
        }
        else
        {
            // A UGUI target gets no panel; the pointer sprite is shown with a shared atlas sprite
            // and pulses in its place.
            mClickBtn.GetComponent<UISprite>().enabled = true;
            mClickBtn.GetComponent<UISprite>().atlas = Resources.Load<UIAtlas>("Atlas/GUI/NguiAndUguiCommon/NguiAndUguiCommonAtlas");
            mClickBtn.GetComponent<UISprite>().spriteName = "hospitalName";
            mClickBtn.GetComponent<UISprite>().MakePixelPerfect();
            TweenScale tween1 = TweenScale.Begin(mClickBtn.gameObject, handDuringTime, new Vector3(1.1f, 1.1f, 1.1f));
            tween1.style = UITweener.Style.PingPong;
            tween1.PlayForward();
        }

    }

    private void ResetTargetPanel()
    {
        // UGUI targets leave targetPanel null, so nothing is undone for them.
        if (!targetPanel)
            return;

        // Undoes TopTargetBtn: an added panel is destroyed, while a panel the target already had
        // returns to sorting order 0. In both cases the scale snaps back to the tween's start
        // value and the TweenScale is removed.
        if (!hadPanel)
        {
            Destroy(targetPanel);
        }
        else
        {
            targetPanel.sortingOrder = 0;
            targetBtn.gameObject.SetActive(false);
            targetBtn.gameObject.SetActive(true);
        }
        TweenScale tween2 = targetPanel.GetComponent<TweenScale>();
        targetPanel.transform.localScale = tween2.from;
        Destroy(tween2);
        targetPanel = null;
    }

    #endregion

    #region others
    /// <summary>
    ///  进入下一个新手阶段
    /// </summary>
    public void NextGuide()
    {
        // Any action_ other than 0 leaves the current step active after the tap.
        if (this.mStep.action_ == 0)
        {
            Clear();
            GuideManager.GetInstance()._NextStep();
        }
    }


    private void Clear()
    {
        // Setting targetBtn to null also ends the running follow coroutines on their next frame.
        targetBtn = null;
        ClickDel = null;
    }

    /// <summary>
    /// 引导完成
    /// </summary>
    public void GuideEnd()
    {
        // Destroy is deferred to the end of the frame, so CloseGuiding runs while this instance
        // still exists. OnDestroy then unregisters the listener and clears the singleton.
        Destroy(this.gameObject);
        GuideManager.GetInstance().CloseGuiding();
    }

    private void OnDestroy(){
        EventNotificationCenter.GetInstance().RemoveListener("guide_next_clear", Clear);
        instance = null;
    }
    #endregion
}
