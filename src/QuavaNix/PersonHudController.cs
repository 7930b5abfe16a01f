/*
 * Floating display over a creature that shows a research countdown, or else a progress bar (or the
 * patient speed-up panel), or else a rotating set of status icons. Instances come from PoolManager
 * and are bound to a creature by ResetData. Callers' state changes are queued and applied in order
 * at the start of Update, which also advances the timers. Once nothing is shown or pending, the
 * hud recycles itself. Only the instance held in the static speedUpItem shows the speed-up panel
 * in place of its progress bar.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

namespace QuavaNix
{
    /// <summary>
    /// prefab:QuavaNixObj/Others/PersonHud
    /// </summary>
    public class PersonHudController : MonoBehaviour, EventInterface, ISoluble<QuavaNixCreature>
    {
        /// <summary>
        /// 暂时用来安抚病人速度调整
        /// </summary>
        public static PersonHudController speedUpItem;

        /// <summary>
        /// 在多元素state图标之间切换的计数
        /// </summary>
        int _currentIndex = 0;
        /// <summary>
        /// 在多元素state图标之间切换的时间计时器
        /// </summary>
        float _timeCounter = 0;
        /// <summary>
        /// Keeps the active states in display order. _currentStateSet mirrors it so that duplicate
        /// registrations are ignored; the two must always change together.
        /// </summary>
        List<PersonState> _currentStateList = new List<PersonState>();
        HashSet<PersonState> _currentStateSet = new HashSet<PersonState>();

        public GameObject stateHud;
        public Anim2DController stateImage;

        public GameObject progressObj;//进度条对象
        public Text progressText;
        public Slider progress;

        public GameObject studyTarget;
        public Image studyImage;
        public GameObject complete;
        public Text time;
        /// <summary>
        /// true:正在研究
        /// </summary>
        bool isStudy = false;
        /// <summary>
        /// 科研倒计时
        /// </summary>
        float studyTimeCounter = 0;

        /// <summary>
        /// Shared by all instances; maps each state to its "Status-icon-" sprite, loaded on first
        /// request by _GetSprite.
        /// </summary>
        static Dictionary<PersonState, Sprite> _cacheDic = new Dictionary<PersonState, Sprite>(default(FastEnumIntEqualityComparer<PersonState>));
        /// <summary>
        /// Pending operations from the public Register, Release and Clear methods, drained in
        /// Update. A change therefore shows on the next Update that is not skipped for visiting.
        /// </summary>
        Queue<BaseOperationCache> _cacheQueue = new Queue<BaseOperationCache>();

        /// <summary>
        /// 进度条进度
        /// </summary>
        float _value = -1;
        /// <summary>
        /// 进度条最大值
        /// </summary>
        int _max = 0;

        QuavaNixCreature _parentCtrl;
        /// <summary>
        /// Set by OnBackground when the app pauses, with enterBackgroundTime holding the real time
        /// at that moment, so the study countdown can catch up on resume.
        /// </summary>
        bool isBackground;
        float enterBackgroundTime;

        public PatientSpeedUpHud patientSpeedUp;
        public bool isSpeedUpCheck;//true:安抚显示状态

        /// <summary>
        /// 状态类型
        /// </summary>
        public enum PersonState
        {
            /// <summary>
            /// 困惑
            /// </summary>
            Confusion = 1,
            /// <summary>
            /// 睡眠
            /// </summary>
            Sleepy = 2,
            /// <summary>
            /// 暴虐汹涌
            /// </summary>
            Abuse = 3,
            Thirst = 4,
            Defecate = 5,
            Cold = 6,
            Angry = 7,
            Happy = 8,
            Strike = 9,
            Overwork = 10,
            Fear = 11,
            Die = 12,
            /// <summary>
            /// 快要去世了
            /// </summary>
            Dying = 13,
            Emergency = 14,
            Fired = 15,
            /// <summary>
            /// 医疗
            /// </summary>
            Medical = 16,
            NoScience = 17,
            VIP = 18,
        }

        static Sprite _GetSprite(PersonState state)
        {
            if (!_cacheDic.ContainsKey(state))
            {
                _cacheDic[state] = QuavaNixUtility.GetSprite("UI", "Status-icon-" + (int)state);
            }
            return _cacheDic[state];
        }

        /// <summary>
        /// Hands the creature and _CreateInstance to the pool; _CreateInstance instantiates the
        /// PersonHud prefab from Resources.
        /// </summary>
        public static PersonHudController Create(QuavaNixCreature parent)
        {
            return PoolManager.instance.GetOrCreateInstance<PersonHudController, QuavaNixCreature>(parent, _CreateInstance);
        }

        /// <summary>
        /// Binds a pooled hud to a new creature. It drops queued operations, states, study and
        /// progress (_value -1 means no bar), hides every part and reparents the hud under the
        /// creature. patientSpeedUp.Refresh makes the next RegisterSpeedUp reload the patient icon.
        /// </summary>
        public void ResetData(QuavaNixCreature obj)
        {
            _parentCtrl = obj;

            _cacheQueue.Clear();
            _currentStateList.Clear();
            _currentStateSet.Clear();
            isStudy = false;
            isSpeedUpCheck = false;
            patientSpeedUp.Refresh();
            _value = -1;
            gameObject.SetActive(true);
            stateHud.SetActive(false);
            progressObj.SetActive(false);
            patientSpeedUp.SetActive(false);
            studyTarget.SetActive(false);

            QuavaNixUtility.SetParent(gameObject, _parentCtrl.gameObject);

        }

        /// <summary>
        /// Reverse of ResetData: clears the creature's reference to this hud and parks it hidden,
        /// at unit scale and zero offset, under the pool's parent.
        /// </summary>
        public void ClearData()
        {
            _parentCtrl.personHud = null;
            gameObject.SetActive(false);
            transform.SetParent(PoolManager.instance.poolParent.transform);
            transform.localScale = Vector3.one;
            transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// Takes over another hud's display state. The state list, set and queue are assigned by
        /// reference, so afterwards both huds share the same collections.
        /// </summary>
        public void CloneFrom(PersonHudController others)
        {
            _currentStateList = others._currentStateList;
            _currentStateSet = others._currentStateSet;
            _currentIndex = others._currentIndex;
            _cacheQueue = others._cacheQueue;
            _timeCounter = others._timeCounter;
            isStudy = others.isStudy;
            studyTimeCounter = others.studyTimeCounter;
            _value = others._value;
            _max = others._max;
            isBackground = others.isBackground;
            enterBackgroundTime = others.enterBackgroundTime;
        }

        void Start()
        {
            HTSceneManager.GetInstance().AddBackgroundFunc(OnBackground);
        }

        void OnDestroy()
        {
            PoolManager.instance.Remove<PersonHudController>(this);
            HTSceneManager.GetInstance().RemoveBackgroundFunc(OnBackground);
        }

        //不使用count的设计为了避免不必要的冲突
        public void RegisterState(PersonState state)
        {
            var cache = new OperationCache<PersonState>(_RegisterState, state);
            _cacheQueue.Enqueue(cache);
        }

        public void RegisterState(int value, int max)
        {
            // Passing -1 as value removes the progress bar once the operation runs.
            var cache = new OperationCache<int, int>(_RegisterState, value, max);
            _cacheQueue.Enqueue(cache);
        }

        /// <summary>
        /// Moves the static speedUpItem role here and turns it off on the previous holder, so only
        /// one hud shows the speed-up panel at a time.
        /// </summary>
        public void RegisterSpeedUp()
        {
            if (speedUpItem != null)
            {
                speedUpItem.isSpeedUpCheck = false;
            }
            speedUpItem = this;
            isSpeedUpCheck = true;
            patientSpeedUp.Init();
        }

        /// <summary>
        /// 科研
        /// </summary>
        /// <param name="buildingId">建筑id</param>
        /// <param name="timeRemain">剩余时间</param>
        public void RegisterStudy(int buildingId,float timeRemain)
        {
            // Study takes over the display: state icons and progress bar are hidden, and Update
            // shows only the countdown until ReleaseStudy or ClearState.
            isStudy = true;
            studyTarget.SetActive(true);
            studyImage.sprite = QuavaNixUtility.GetSprite("BuildingLittleIcon",buildingId.ToString());
            studyTimeCounter = timeRemain;
            complete.SetActive(false);
            stateHud.SetActive(false);
            progressObj.SetActive(false);
        }

        public void ReleaseStudy()
        {
            isStudy = false;
            studyTarget.SetActive(false);
            if (_InDontNeedHud())
            {
                Recycle();
            }
        }

        public void ClearState()
        {
            // Like the other state changes, clearing waits in the queue, so it runs after anything
            // enqueued before it.
            var cache = new OperationCache(_ClearState);
            _cacheQueue.Enqueue(cache);
        }

        /// <summary>
        /// Unlike ResetData this leaves the progress bar (_value) alone, so a running bar keeps the
        /// hud alive.
        /// </summary>
        void _ClearState()
        {
            _currentStateList.Clear();
            _currentStateSet.Clear();
            isStudy = false;
            studyTarget.SetActive(false);
            if (_InDontNeedHud())
            {
                Recycle();
            }
        }

        /// <summary>
        /// True when nothing is shown or pending. Update dequeues each operation before running it,
        /// so a later pending operation keeps this false and stops recycling partway through the
        /// queue.
        /// </summary>
        bool _InDontNeedHud()
        {
            return _currentStateList.Count == 0 &&
                _currentStateSet.Count == 0 && !isStudy && _value == -1f && _cacheQueue.Count == 0;
        }

        public void Recycle()
        {
            PoolManager.instance.Recycle(this);
        }

        /// <summary>
        /// progress.maxValue is set even when value is -1 and the bar is being removed.
        /// </summary>
        void _RegisterState(int value, int max)
        {
            _value = value;
            _max = max;
            progress.maxValue = _max;
            if (_value == -1f && _InDontNeedHud())
            {
                Recycle();
            }
        }

        void _RegisterState(PersonState state)
        {
            // Duplicates are ignored, so each state appears once, in order of first registration.
            if (!_currentStateSet.Contains(state))
            {
                _currentStateSet.Add(state);
                _currentStateList.Add(state);
            }
        }

        public void ReleaseState(PersonState state)
        {
            var cache = new OperationCache<PersonState>(_ReleaseState, state);
            _cacheQueue.Enqueue(cache);
        }

        void _ReleaseState(PersonState state)
        {
            if (_currentStateSet.Contains(state))
            {
                _currentStateSet.Remove(state);
                _currentStateList.Remove(state);
            }
            if (_InDontNeedHud())
            {
                Recycle();
            }
        }

        void Update()
        {
            // While visiting, the hud is frozen: timers do not advance and queued operations stay
            // queued.
            if (FriendManager.instance.IsVisiting())
            {
                return;
            }

            //修正旋转
            transform.rotation = Quaternion.identity;
            //修正人物左右移动的缩放
            if (transform.parent.localScale.x < 0)
            {
                // The creature faces left through a negative x scale on the parent; mirroring here
                // cancels that, so text and icons are not drawn backwards.
                transform.localScale = new Vector3(-1, 1, 1);
            }
            else
            {
                transform.localScale = Vector3.one;
            }

            // All queued operations run in enqueue order before any display logic reads the state.
            while (_cacheQueue.Count > 0)
            {
                var cache = _cacheQueue.Dequeue();
                cache.Run();
            }

            if (isStudy)//如果当前正在学习
            {
                studyTimeCounter -= Time.deltaTime;
                if (studyTimeCounter > 0)//如果还在研究，显示倒计时
                {
                    var time = TimeSpan.FromSeconds(studyTimeCounter);
                    // The icon moves left to make room for the countdown text, and back to x 0
                    // once the complete mark shows.
                    studyTarget.transform.localPosition = new Vector3(-42, 65, 0);
                    this.time.gameObject.SetActive(true);
                    this.time.text = string.Format("{0:D2}:{1:D2}:{2:D2}",
                        time.Hours,
                        time.Minutes,
                        time.Seconds);
                }
                else//如果到时间了，显示完成标志
                {
                    complete.SetActive(true);
                    this.time.gameObject.SetActive(false);
                    studyTarget.transform.localPosition = new Vector3(0, 65, 0);
                }
                // Study hides everything else, so the progress and icon logic is skipped.
                return;
            }

            //骨骼动画和进度条动画只会出现其一
            //进度条状态
            if (_value != -1)
            {
                //显示进度条
                if (isSpeedUpCheck)
                {
                    //速度调整的主题在外部直接检测然后更新显示
                    if (patientSpeedUp != null)
                        patientSpeedUp.SetActive(true);
                    progressObj.SetActive(false);
                }
                else
                {
                    if (patientSpeedUp != null)
                        patientSpeedUp.SetActive(false);
                    stateHud.SetActive(false);
                    progressObj.SetActive(true);
                }
                //更新进度
                _value += Time.deltaTime;
                if (_value >= _max)
                {
                    // Reaching _max ends the bar and the speed-up mode, then recycles the hud if
                    // nothing else needs it.
                    _value = -1;
                    if (isSpeedUpCheck)
                    {
                        isSpeedUpCheck = false;
                    }

                    if (_InDontNeedHud())
                    {
                        Recycle();
                    }
                    return;
                }
                if (isSpeedUpCheck)
                {
                    if (patientSpeedUp != null)
                        patientSpeedUp.UpdateState(_value, _max);
                }
                else
                {
                    progress.value = _max - _value;
                    progressText.text = ((int)(_max - _value)).ToString();
                }
            }
            else
            {
                progressObj.SetActive(false);
                if (patientSpeedUp != null)
                    patientSpeedUp.SetActive(false);
                //状态图标切换
                if (_currentStateList.Count == 0)
                {
                    stateHud.SetActive(false);
                }
                else
                {
                    // When the icon first appears it takes the next state at once; after that it
                    // advances every debuffIconChangeSpeed seconds.
                    if (!stateHud.activeSelf)
                    {
                        stateHud.SetActive(true);

                        if (_currentIndex >= _currentStateList.Count)
                        {
                            _currentIndex = 0;
                        }
                        // Icon animations are Anim2DState values 140 above the PersonState number,
                        // e.g. Thirst (4) plays 144. _currentIndex wraps to 0 past the end, so two
                        // states alternate 0, 1, 0, 1.
                        stateImage.ChangeState((Anim2DState)_currentStateList[_currentIndex++] + 140);
                    }
                    _timeCounter += Time.deltaTime;
                    if (_timeCounter >= GlobalConfig.GetInstance().debuffIconChangeSpeed)
                    {
                        _timeCounter = 0;
                        if (_currentIndex >= _currentStateList.Count)
                        {
                            _currentIndex = 0;
                        }
                        stateImage.ChangeState((Anim2DState)_currentStateList[_currentIndex++] + 140);
                    }
                }
            }
        }

        #region 响应事件 - interface
        public void OnEventClick(GameObject obj)
        {
            if (!stateHud.activeSelf)
            {
                return;
            }
            // Removes the 140 offset to get the PersonState number of the icon on screen; 1 is
            // Confusion.
            int roleState=(int)stateImage.currentState-140;
            if (roleState == 1)
            {
                MsgNormal.Create(MsgEvent.NoDepartment, (QuavaNixPatient)_parentCtrl);
            }
            else if (roleState == 17)//NoScience
            {
                ((QuavaNixPatient)_parentCtrl).scienceItem.OnCreate(null);
            }
            else
            {
                // Other states show localized text keyed "state_tips_" plus the state number.
                WeakTip.CreateTip(LanguageManager.GetInstance().GetText("state_tips_" + roleState));
            }
        }

        public void OnEventUp(PointerEventData eventData) { }

        public void OnEventDown(PointerEventData eventData) { }
        #endregion

        public void OnEventBeginDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventBeginDrag(eventData);
        }

        public void OnEventDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventDrag(eventData);
        }

        public void OnEventEndDrag(PointerEventData eventData)
        {
            QuavaNixObjManager.instance.OnEventEndDrag(eventData);
        }

        private static PersonHudController _CreateInstance()
        {
            var obj = GameObject.Instantiate<GameObject>(Resources.Load<GameObject>("QuavaNixObj/Others/PersonHud"));
            return obj.GetComponent<PersonHudController>();
        }

        void OnBackground(bool isPause)
        {
            if (isPause)
            {
                isBackground = true;
                // realtimeSinceStartup keeps counting while the app is paused, so the difference
                // on resume is the time spent in the background.
                enterBackgroundTime = Time.realtimeSinceStartup;
            }
            else if (isBackground)
            {
                isBackground = false;

                var delta = Time.realtimeSinceStartup - enterBackgroundTime;
                if (isStudy)
                {
                    // Only the study countdown catches up. It is clamped at zero so the next
                    // Update shows the complete mark.
                    studyTimeCounter -= delta;
                    if (studyTimeCounter < 0)
                    {
                        studyTimeCounter = 0f;
                    }
                    return;
                }
            }
        }

        public List<PersonState> GetCurStateList()
        {
            // Returns the live list rather than a copy, so changes by the caller change what the
            // hud shows.
            return _currentStateList;
        }
    }
}
