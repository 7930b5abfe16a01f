/*
 * Runs a staff info panel for three clerk kinds (doctor, nurse, cleaner): Create loads the prefab
 * under the UI anchor, stores an optional clerk uid to preselect, binds click handlers and two
 * notification listeners, then fills fixed captions and opens a tab. Opening a tab sorts that
 * kind's clerks with getClerkDataOfType, CreateItems builds one list entry per uid not seen
 * before, and RefreshClerkInfo paints the detail side for one clerk and moves the mood and energy
 * listeners onto it. The public RefreshCur overloads change the shown clerk, remember it per kind
 * and move the tilt animation to the new entry. Lock and unlock go through server commands whose
 * success handlers take isLocked from the reply. Bonus, kick-out and check hand off to
 * ClerkManager or scene focusing, and ClosePanel detaches every listener before ending the UI
 * component.
 */
using UnityEngine;
using System.Collections.Generic;//泛型引用
using System.Collections;
using System;
using DG.Tweening;

public class ClerkInfoController : MonoBehaviour
{
  /// <summary>
  /// Resources path loaded by Create. The prefab root must carry this component, because Create
  /// fetches it with GetComponent on the instantiated object.
  /// </summary>
  private const string PREFAB_PATH = "GuiPrefab/Panel_Clerk";

  /// <summary>
  /// Fixed captions set once in InitInfo from LanguageManager. The attribute captions get a
  /// trailing colon, and ability, efficiency and charm use keys attr_type_1, attr_type_2 and
  /// attr_type_3 in that order.
  /// </summary>
  public UILabel s_abilityLab;
  public UILabel s_charmLab;
  public UILabel s_efficLab;
  public UILabel s_maxEnerLab;
  public UILabel s_maxMoodLab;

  /// <summary>
  /// Each tab has a selected and a normal caption, and InitInfo gives both the same localized text.
  /// </summary>
  public UILabel s_button_selected_doctor;
  public UILabel s_button_normal_doctor;
  public UILabel s_button_selected_nurse;
  public UILabel s_button_normal_nurse;
  public UILabel s_button_selected_cleaner;
  public UILabel s_button_normal_cleaner;
  public UILabel s_button_bonus;
  public UILabel s_button_kickOut;
  public UILabel s_button_check;
  public UILabel s_NotTypeClerk;

  public GameObject closeBt;
  public GameObject tabDoctor;
  public GameObject tabNurse;
  public GameObject tabCleaner;

  public UIGrid doctorGrid;
  public UIGrid nurGrid;
  public UIGrid cleanGrid;

  /// <summary>
  /// Template object that InitInfo hides and that ClerkInfoItem.Create receives for every list
  /// entry.
  /// </summary>
  public GameObject clerkInfoPreItem;
  public UILabel PageLabel;


  /// <summary>
  /// Detail area and its empty placeholder. CreateItems shows exactly one of them, depending on
  /// whether the current kind's list is empty.
  /// </summary>
  public GameObject clerkInfoItem;
  public GameObject clerkInfoNot;

  /// <summary>
  /// Mood/energy help popup. isOpenMePanel mirrors its active state, and OnEventDes1 and
  /// OnEventDes2 keep at most one of the two help popups open.
  /// </summary>
  public GameObject moodEnergyDesGo;
  public GameObject moodEnergyDesBnt;
  private bool isOpenMePanel = false;
  public UILabel meMoodTitle;
  public UILabel meMoodDes;
  public UILabel meEnergyTitle;
  public UILabel meEnergyDes;

  /// <summary>
  /// Attribute help popup, with isOpenAttrDesPanel mirroring its active state.
  /// </summary>
  public GameObject attrDesPanel;
  public GameObject attrDesBnt;
  private bool isOpenAttrDesPanel = false;
  public UILabel aAbilityTitile;
  public UILabel aAbilityDes;
  public UILabel aCharmTitle;
  public UILabel aCharmDes;
  public UILabel aEfficTitle;
  public UILabel aEfficDes;
  public UILabel aEnergyTitle;
  public UILabel aEnergyDes;
  public UILabel aMasteryDes;

  /// <summary>
  /// Shown by ShowComplete when "mainline_complete_tip" is raised, and hidden again by the TaskAnim
  /// finish callback.
  /// </summary>
  public GameObject taskBtCompelete;

  public GameObject lockBt;

  public UISprite roleSp;
  public GameObject lockRoleSp;

  /// <summary>
  /// Each stat has a base label and an "extral" bonus label. A bonus label is hidden when its extra
  /// value is 0 or less, but its text is still written.
  /// </summary>
  public UILabel abilityLab;
  public UILabel extralAbilityLab;
  public UILabel charmLab;
  public UILabel extralCharmLab;
  public UILabel efficLab;
  public UILabel extralEfficLab;
  public UILabel maxEngreLab;
  public UILabel extralMaxEngerLab;
  public UILabel maxMoodLab;
  public UILabel extralMaxMoodLab;
  public UILabel curMoodLab;
  public UILabel curEnerLab;
  public UIProgressBar moodProgress;
  public UIProgressBar enerProgress;
  /// <summary>
  /// Its ClerkEquipEnter children are collected once in InitInfo. Child i is refreshed as WearPos i
  /// + 1.
  /// </summary>
  public GameObject EquipSelectBtnParent;

  public GameObject desBt1;
  public GameObject desBt2;

  public GameObject bonusBt;
  public GameObject kickoutBt;
  public GameObject checkBt;

  /// <summary>
  /// Four fixed mastery slots, filled in list order from GetMasteryInfoIsArr. Slot k is visible
  /// only when at least k masteries exist.
  /// </summary>
  public GameObject skill_1_bt;
  public UISprite skill_1_icon;
  public UILabel skill_1_exp;
  public GameObject skill_2_bt;
  public UISprite skill_2_icon;
  public UILabel skill_2_exp;
  public GameObject skill_3_bt;
  public UISprite skill_3_icon;
  public UILabel skill_3_exp;
  public GameObject skill_4_bt;
  public UISprite skill_4_icon;
  public UILabel skill_4_exp;

  /// <summary>
  /// Last clerk chosen on each tab, stored by RefreshCur(ClerkInfo). The tab handlers re-show it
  /// when returning to that tab, and fall back to the first clerk of that kind when it is null.
  /// </summary>
  private ClerkInfo _curDoc;
  private ClerkInfo _curNur;
  private ClerkInfo _curClean;
  /// <summary>
  /// List entry whose tilt animation is playing. RefreshCur(ClerkInfoItem) kills its tween and
  /// resets its rotation before replacing it.
  /// </summary>
  private ClerkInfoItem _curAnim;

  /// <summary>
  /// Every list entry created on any tab. Entries are never removed here, so refreshes, OpenAnim
  /// and ClosePanel walk all tabs' entries together.
  /// </summary>
  private List<ClerkInfoItem> _cacheClerkInfoItem = new List<ClerkInfoItem>();

  private long _fireTime = 0;
  private int _fireLv = 0;

  /// <summary>
  /// Sorted clerks of the tab last opened, replaced on each SwitchTab; RefreshInfo searches it.
  /// </summary>
  private List<ClerkInfo> _clerkListDatas;
  private int _curPage = 1;
  /// <summary>
  /// Uids that already have a list entry. CreateItems skips them, so reopening a tab reuses
  /// existing entries and does not re-run their selection logic.
  /// </summary>
  private List<string> _clerkUidList;
  private bool isStart = true;
  public GameObject totalPanel;

  public UISlider skill_1_slider;
  public UISlider skill_2_slider;
  public UISlider skill_3_slider;
  public UISlider skill_4_slider;

  public UILabel skill_1_level;
  public UILabel skill_2_level;
  public UILabel skill_3_level;
  public UILabel skill_4_level;

  /// <summary>
  /// Tab currently shown. The tab handlers return early when the clicked tab already equals it, so
  /// repeated clicks do not rebuild anything.
  /// </summary>
  private ClerkType tabState;

  /// <summary>
  /// Uid to preselect. While it is set, getClerkDataOfType sorts that clerk first, and CreateItems
  /// clears it once it has selected the clerk.
  /// </summary>
  private string _curSelectedClerkUId = null;

  /// <summary>
  /// Clerk in the detail view, and the target of the lock, bonus, kick-out, check and skill
  /// buttons.
  /// </summary>
  private ClerkInfo _curClerkInfo;
  private ClerkEquipEnter[] equipEnters;

  /// <summary>
  /// The uid must be stored before Init, because InitInfo reads it to choose which tab and clerk to
  /// open.
  /// </summary>
  public static ClerkInfoController Create(String uid = null)
  {
    GameObject obj = GameObject.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;
    NGUIUtility.SetParent(obj, UIManager.GetInstance().GetUIAnchor());

    ClerkInfoController ctrl = obj.GetComponent<ClerkInfoController>();
    ctrl._curSelectedClerkUId = uid;
    ctrl.Init();

    return ctrl;
  }

  /// <summary>
  /// Handlers and listeners are bound before InitInfo opens a tab and fills the detail view.
  /// </summary>
  private void Init()
  {
    BindEvent();
    InitInfo();
  }

  /// <summary>
  /// desBt1 and attrDesBnt share one handler, as do desBt2 and moodEnergyDesBnt. The two
  /// notification listeners added at the end are removed again in ClosePanel.
  /// </summary>
  private void BindEvent()
  {
    UIEventListener.Get(closeBt).onClick = OnClickClose;
    UIEventListener.Get(tabDoctor).onClick = this.OnEventTabDoctor;
    UIEventListener.Get(tabNurse).onClick = this.OnEventTabNurse;
    UIEventListener.Get(tabCleaner).onClick = this.OnEventTabCleaner;
    UIEventListener.Get(lockBt).onClick = this.OnEventLock;
    UIEventListener.Get(bonusBt).onClick = this.OnEventBonus;
    UIEventListener.Get(kickoutBt).onClick = this.OnEventKickout;
    UIEventListener.Get(checkBt).onClick = this.OnEventCheck;

    UIEventListener.Get(desBt1).onClick = this.OnEventDes1;
    UIEventListener.Get(attrDesBnt).onClick = this.OnEventDes1;
    UIEventListener.Get(desBt2).onClick = this.OnEventDes2;
    UIEventListener.Get(moodEnergyDesBnt).onClick = this.OnEventDes2;

    UIEventListener.Get(skill_1_bt).onClick = this.OnEventSkill1;
    UIEventListener.Get(skill_2_bt).onClick = this.OnEventSkill2;
    UIEventListener.Get(skill_3_bt).onClick = this.OnEventSkill3;
    UIEventListener.Get(skill_4_bt).onClick = this.OnEventSkill4;

    EventNotificationCenter.GetInstance().AddListener<ClerkInfo>("prize_person", this.RefreshAllClerkInfo);
    EventNotificationCenter.GetInstance().AddListener("mainline_complete_tip", this.ShowComplete);
  }

  /// <summary>
  /// Plays the task-complete badge and hides it when the animation reports it has finished.
  /// </summary>
  private void ShowComplete()
  {
    taskBtCompelete.SetActive(true);
    TaskAnim anim = taskBtCompelete.GetComponent<TaskAnim>();
    anim.Play(HideTaskBt);
  }

  private void HideTaskBt()
  {
    taskBtCompelete.SetActive(false);
  }

  /// <summary>
  /// Hides the template and both help popups, fills the localized captions, then opens a tab. If
  /// the preselected uid resolves to a clerk, tabState is set to that clerk's kind and SwitchTab
  /// runs directly. This bypasses the tab handler, so CreateItems fills the detail view when it
  /// meets the selected uid. A missing uid or an unknown clerk opens the doctor tab instead.
  /// </summary>
  private void InitInfo()
  {
    this.clerkInfoPreItem.SetActive(false);
    attrDesPanel.SetActive(false);
    moodEnergyDesGo.SetActive(false);
    _clerkUidList = new List<string>();

    LanguageManager lm = LanguageManager.GetInstance();
    this.s_button_selected_doctor.text = lm.GetText("doctor");
    this.s_button_normal_doctor.text = lm.GetText("doctor");
    this.s_button_selected_nurse.text = lm.GetText("nurse");
    this.s_button_normal_nurse.text = lm.GetText("nurse");
    this.s_button_selected_cleaner.text = lm.GetText("cleaner");
    this.s_button_normal_cleaner.text = lm.GetText("cleaner");
    this.s_button_bonus.text = lm.GetText("give_bonus");
    this.s_button_kickOut.text = lm.GetText("kick_out");
    this.s_button_check.text = lm.GetText("check");
    this.s_NotTypeClerk.text = lm.GetText("not_type_clerk");


    s_abilityLab.text = lm.GetText("attr_type_1") + ":";
    s_charmLab.text = lm.GetText("attr_type_3") + ":";
    s_efficLab.text = lm.GetText("attr_type_2") + ":";
    s_maxEnerLab.text = lm.GetText("attr_type_4") + ":";
    s_maxMoodLab.text = lm.GetText("attr_type_5") + ":";



    aAbilityTitile.text = lm.GetText("attr_type_1") ;
    aCharmTitle.text = lm.GetText("attr_type_3");
    aEfficTitle.text = lm.GetText("attr_type_2");
    aEnergyTitle.text= lm.GetText("energy");
    meMoodTitle.text = lm.GetText("mood");
    meEnergyTitle.text = lm.GetText("energy");

    aAbilityDes.text= lm.GetText("ability_des");
    aCharmDes.text = lm.GetText("charm_des");
    aEfficDes.text = lm.GetText("efficiency_des");
    aEnergyDes.text = lm.GetText("energy_des");
    aMasteryDes.text = lm.GetText("mastery_des");
    meMoodDes.text = lm.GetText("mood_des");
    meEnergyDes.text = lm.GetText("energy_des");

    // Collected once in hierarchy order, and that order is what maps children to WearPos values in
    // RefreshClerkInfo.
    equipEnters = EquipSelectBtnParent.GetComponentsInChildren<ClerkEquipEnter>();

 

    if (_curSelectedClerkUId != null)
    {
      ClerkInfo cInfo =  ClerkManager.GetInstance().GetClerkInfo(_curSelectedClerkUId);
      if (cInfo != null)
      {
        int page = 1;
        List<ClerkInfo> doData =  getClerkDataOfType(cInfo.config.type);
        for (int i = 0; i < doData.Count; i++)
        {
          if (string.Equals(doData[i].uId, cInfo.uId))
          {
            // Page of five entries holding the clerk, e.g. index 6 gives ceil(7 / 5) = 2.
            page = Mathf.CeilToInt(1f * (i + 1) / 5);
            break;
          }
        }
        this.tabState = cInfo.config.type;
        this.SwitchTab(cInfo.config.type);
      }
      else
      {
        DefaultOpenTab();
      }
    }
    else
    {
      DefaultOpenTab();
    }


  }
  /// <summary>
  /// Goes through the doctor tab's click handler, which does nothing if tabState is already Doctor.
  /// </summary>
  private void DefaultOpenTab()
  {
    OnEventTabDoctor(tabDoctor);
  }

  /// <summary>
  /// Passed to MasteryInfoController as its callback. It re-renders the detail view and then the
  /// first list entry whose uid matches the current clerk.
  /// </summary>
  private void RemoveSkillCallback()
  {
    RefreshClerkInfo(_curClerkInfo);
    for (int i = 0; i < _cacheClerkInfoItem.Count; i++)
    {
      if (string.Equals(_curClerkInfo.uId, _cacheClerkInfoItem[i].mClerkInfo.uId))
      {
        _cacheClerkInfoItem[i].Refresh(_curClerkInfo);
        break;
      }
    }
  }

  /// <summary>
  /// Listener for "prize_person". The detail view switches to the clerk named in the notification,
  /// and the matching list entry is refreshed.
  /// </summary>
  private void RefreshAllClerkInfo(ClerkInfo clerkInfo)
  {
    RefreshClerkInfo(clerkInfo);
    for (int i = 0; i < _cacheClerkInfoItem.Count; i++)
    {
      if (string.Equals(clerkInfo.uId, _cacheClerkInfoItem[i].mClerkInfo.uId))
      {
        _cacheClerkInfoItem[i].Refresh(clerkInfo);
        break;
      }
    }
  }

  /// <summary>
  /// Toggles the attribute help popup and always closes the mood/energy popup.
  /// </summary>
  private void OnEventDes1(GameObject go)
  {
    if (isOpenAttrDesPanel)
    {
      attrDesPanel.SetActive(false);
      isOpenAttrDesPanel = false;
    }
    else{
      attrDesPanel.SetActive(true);
      isOpenAttrDesPanel = true;
    }

    if (isOpenMePanel){
      moodEnergyDesGo.SetActive(false);
      isOpenMePanel = false;
    }
    
  }

  /// <summary>
  /// Toggles the mood/energy help popup and always closes the attribute popup.
  /// </summary>
  private void OnEventDes2(GameObject go)
  {
    if (isOpenMePanel)
    {
      moodEnergyDesGo.SetActive(false);
      isOpenMePanel = false;
    }else{
      moodEnergyDesGo.SetActive(true);
      isOpenMePanel = true;
    }

    if (isOpenAttrDesPanel){
      attrDesPanel.SetActive(false);
      isOpenAttrDesPanel = false;
    }


  }
  /// <summary>
  /// The four skill buttons pass slot indices 0 to 3 and the current clerk to
  /// MasteryInfoController.Create.
  /// </summary>
  private void OnEventSkill1(GameObject go)
  {
    MasteryInfoController.Create(0, _curClerkInfo, new EventDelegate.Callback(this.RemoveSkillCallback));
  }

  private void OnEventSkill2(GameObject go)
  {
    MasteryInfoController.Create(1, _curClerkInfo, new EventDelegate.Callback(this.RemoveSkillCallback));
  }
  private void OnEventSkill3(GameObject go)
  {
    MasteryInfoController.Create(2, _curClerkInfo, new EventDelegate.Callback(this.RemoveSkillCallback));
  }
  private void OnEventSkill4(GameObject go)
  {
    MasteryInfoController.Create(3, _curClerkInfo, new EventDelegate.Callback(this.RemoveSkillCallback));
  }

  /// <summary>
  /// A locked clerk gets an unlock request (command 22109). Otherwise, locking needs at least one
  /// Lock item in the knapsack: with none, a "goods_lack" tip is shown and nothing is sent. With
  /// one or more, command 22108 is sent. Both requests carry the clerk uid as workerId.
  /// </summary>
  private void OnEventLock(GameObject go)
  {
    if (_curClerkInfo.isLocked)
    {
      SocketNetCommand cmd = new SocketNetCommand(22109, this.UnlockClerkSucced, this.LockClerkFail);
      cmd.AddField("workerId", this._curClerkInfo.uId);
      SocketDelayManager.Instance.SendDelay(cmd, true);
    }
    else
    {
      int itemNum = KnapsackManager.GetInstance().GetItemNum(KnapsackType.Lock);
      if (itemNum <= 0)
      {
        WeakTip.CreateTip(LanguageManager.GetInstance().GetText("goods_lack"));
        return;
      }
      SocketNetCommand cmd = new SocketNetCommand(22108, this.LockClerkSucced, this.LockClerkFail);
      cmd.AddField("workerId", this._curClerkInfo.uId);
      SocketDelayManager.Instance.SendDelay(cmd, true);
    }

  }
  /// <summary>
  /// Applies currency changes from the reply, then sets isLocked from updateWorker.isLocked, where
  /// any value above 0 counts as locked. This way the view follows the server rather than the
  /// request.
  /// </summary>
  private void UnlockClerkSucced(JsonValue json)
  {
    KnapsackManager.GetInstance().ProcessCurrency(json, false);
    int locked = json.Get("updateWorker").Get("isLocked").GetInt();
    this._curClerkInfo.isLocked = locked > 0;
    this.RefreshClerkInfo(this._curClerkInfo);
  }

  /// <summary>
  /// Same handling as the unlock reply. The lock item spent is reflected through ProcessCurrency.
  /// </summary>
  private void LockClerkSucced(JsonValue json)
  {
    KnapsackManager.GetInstance().ProcessCurrency(json, false);

    int locked = json.Get("updateWorker").Get("isLocked").GetInt();
    this._curClerkInfo.isLocked = locked > 0;
    this.RefreshClerkInfo(this._curClerkInfo);
  }

  /// <summary>
  /// Shared failure handler for both lock and unlock, always showing the "goods_lack" tip.
  /// </summary>
  private void LockClerkFail(JsonValue json)
  {
    WeakTip.CreateTip(LanguageManager.GetInstance().GetText("goods_lack"));
  }

  /// <summary>
  /// Delegates the bonus to ClerkManager. The panel re-renders when a "prize_person" notification
  /// arrives.
  /// </summary>
  private void OnEventBonus(GameObject go)
  {
    ClerkManager.GetInstance().PrizeClerk(this._curClerkInfo);
  }
  /// <summary>
  /// Clerk that currently holds this panel's mood and energy listeners. It is swapped in
  /// RefreshClerkInfo and cleared in ClosePanel.
  /// </summary>
  private ClerkInfo mLastClerkInfo;
  /// <summary>
  /// Asks for confirmation first. On confirm, it picks the clerk one position earlier in
  /// GetClerkInfoList order as the next preselect, but only when the fired clerk sits at index 2 or
  /// later. For example, index 3 picks the uid at index 2, while index 0 or 1 leaves null. It then
  /// fires the clerk and closes the panel.
  /// </summary>
  private void OnEventKickout(GameObject go)
  {
    ConfirmDlg.CreateConfirmAndCancel(LanguageManager.GetInstance().GetText("cant_back"), (GameObject goj) => {
      _curSelectedClerkUId = null;
      List<ClerkInfo> clerks = ClerkManager.GetInstance().GetClerkInfoList(this.tabState);
      for (int i = 0; i < clerks.Count; i++)
      {
        if (string.Equals(clerks[i].uId, _curClerkInfo.uId) && i >= 2 )
        {
          _curSelectedClerkUId = clerks[i - 1].uId;
          break;
        }
      }
      ClerkManager.GetInstance().FireClerk(this._curClerkInfo);
      this.ClosePanel();
    }, null);
  }

  /// <summary>
  /// Coroutine that waits one frame, then reopens the preselected clerk's tab if that uid still
  /// resolves to a clerk, and otherwise the current tabState.
  /// </summary>
  IEnumerator DelayTime()
  {
    yield return 1;
    //检查是否选中
    if (_curSelectedClerkUId != null)
    {
      ClerkInfo cInfo = ClerkManager.GetInstance().GetClerkInfo(_curSelectedClerkUId);
      if (cInfo != null)
      {
        int page = 1;
        List<ClerkInfo> doData = getClerkDataOfType(cInfo.config.type);
        for (int i = 0; i < doData.Count; i++)
        {
          if (string.Equals(doData[i].uId, cInfo.uId))
          {
            page = Mathf.CeilToInt(1f * (i + 1) / 5);
            break;
          }
        }
        this.SwitchTab(cInfo.config.type);
      }
      else
      {
        this.SwitchTab(tabState);
      }
    }
    else
    {
      this.SwitchTab(tabState);
    }

  }

  /// <summary>
  /// Focuses the camera object on the clerk's scene object, shows its arrow, then closes the panel.
  /// </summary>
  private void OnEventCheck(GameObject go)
  {
    QuavaNix.QuavaNixObjManager.instance.FocusObj(this._curClerkInfo.clerk);
    this._curClerkInfo.clerk.ShowArrow();
    OnClickClose(null);
  }
  private int mKickOutClickCounts;

  private void OnClickClose(GameObject go)
  {
    this.ClosePanel();
  }

  /// <summary>
  /// Detaches item and mood/energy listeners before ending the panel so callbacks do not reach a
  /// destroyed UI. The prize_person listener added in BindEvent is removed here too.
  /// </summary>
  public void ClosePanel()
  {
    for (int i = 0; i < _cacheClerkInfoItem.Count; i++)
    {
      _cacheClerkInfoItem[i].ClearClerkInfoListener();
    }

    if (mLastClerkInfo != null)
    {
      mLastClerkInfo.RemoveMoodListener(this.OnEventMoodChange);
      mLastClerkInfo.RemoveEnergyListener(this.OnEventEnergyChange);
    }

    EventNotificationCenter.GetInstance().RemoveListener("mainline_complete_tip", this.ShowComplete);
    EventNotificationCenter.GetInstance().RemoveListener<ClerkInfo>("prize_person", this.RefreshAllClerkInfo);
    GetComponent<UIComponent>().End();
  }

  /// <summary>
  /// tabState is set before SwitchTab so a repeated click returns early. After the list is built,
  /// the remembered doctor is shown again, or else the first doctor in the sorted list. This can
  /// repeat the fill that CreateItems already did for the first entry.
  /// </summary>
  private void OnEventTabDoctor(GameObject go)
  {
    if (tabState == ClerkType.Doctor)
    {
      return;
    }
    tabState = ClerkType.Doctor;
    this.SwitchTab(ClerkType.Doctor);

    if (_curDoc == null)
    {
      this.RefreshInfo(ClerkType.Doctor);
    }
    else
    {
      this.RefreshClerkInfo(_curDoc);
    }
  }

  /// <summary>
  /// Same flow as the doctor tab, using the remembered nurse.
  /// </summary>
  private void OnEventTabNurse(GameObject go)
  {
    if (tabState == ClerkType.Nurse)
    {
      return;
    }
    tabState = ClerkType.Nurse;
    this.SwitchTab(ClerkType.Nurse);
    if (_curNur == null)
    {
      this.RefreshInfo(ClerkType.Nurse);
    }
    else
    {
      this.RefreshClerkInfo(_curNur);
    }
  }

  /// <summary>
  /// Same flow as the doctor tab, using the remembered cleaner.
  /// </summary>
  private void OnEventTabCleaner(GameObject go)
  {
    if (tabState == ClerkType.Cleaner)
    {
      return;
    }
    tabState = ClerkType.Cleaner;
    this.SwitchTab(ClerkType.Cleaner);
    if (_curClean == null)
    {
      this.RefreshInfo(ClerkType.Cleaner);
    }
    else
    {
      this.RefreshClerkInfo(_curClean);
    }
  }

  /// <summary>
  /// Checks the matching tab toggle, replaces _clerkListDatas with the sorted clerks of that kind,
  /// adds entries for new uids, and starts the tilt on the checked entry. Any other kind still
  /// loads its list but checks no tab.
  /// </summary>
  private void SwitchTab(ClerkType selectTab)
  {
    if (selectTab == ClerkType.Doctor)
    {
      this.tabDoctor.GetComponent<UIToggle>().Set(true,true);
    } 
    else if (selectTab == ClerkType.Nurse)
    {
      this.tabNurse.GetComponent<UIToggle>().Set(true, true);
    }
    else if (selectTab == ClerkType.Cleaner)
    {
      this.tabCleaner.GetComponent<UIToggle>().Set(true, true);
    }

    this._clerkListDatas = getClerkDataOfType(selectTab);
    this.CreateItems();
    this.OpenAnim();
  }

  /// <summary>
  /// Sorts in place the list GetClerkInfoList returns, and returns that same list. The preselected
  /// uid comes first. After that come higher levels, then elite (isElite &gt; 0) before non-elite.
  /// Within equal elite status the keys are base plus extra ability, then effective, then charm,
  /// then maxEnergy plus extra, then exp, each descending. For example, two non-elite level-3
  /// clerks with ability 10 + 2 and 11 + 0 order the 12 first. A full tie returns 0, and List.Sort
  /// is unstable, so tied clerks may come out in any order.
  /// </summary>
  private List<ClerkInfo> getClerkDataOfType(ClerkType selectTab)
  {
    List<ClerkInfo> data = ClerkManager.GetInstance().GetClerkInfoList(selectTab);
    data.Sort((a, b) =>
    {
      if (b.uId == _curSelectedClerkUId)
      {
        return 1;
      }
      if (a.uId == _curSelectedClerkUId)
      {
        return -1;
      }

      if (a.level < b.level)
      {
        return 1;
      }
      else if (a.level > b.level)
      {
        return -1;
      }
      if (a.config.isElite > 0 && b.config.isElite > 0)
      {
        if (a.ability + a.extraAbility > b.ability + b.extraAbility)
        {
          return -1;
        }
        else if (a.ability + a.extraAbility < b.ability + b.extraAbility)
        {
          return 1;
        }

        if (a.effective + a.extraEffective > b.effective + b.extraEffective)
        {
          return -1;
        }
        else if (a.effective + a.extraEffective < b.effective + b.extraEffective)
        {
          return 1;
        }

        if (a.charm + a.extraCharm > b.charm + b.extraCharm)
        {
          return -1;
        }
        else if (a.charm + a.extraCharm < b.charm + b.extraCharm)
        {
          return 1;
        }

        if (a.config.maxEnergy + a.extraEnergy > b.config.maxEnergy + b.extraEnergy)
        {
          return -1;
        }
        else if (a.config.maxEnergy + a.extraEnergy < b.config.maxEnergy + b.extraEnergy)
        {
          return 1;
        }

        if (a.exp > b.exp)
        {
          return -1;
        }
        else if (a.exp < b.exp)
        {
          return 1;
        }

      }
      else if (a.config.isElite > 0 && b.config.isElite <= 0)
      {
        return -1;
      }
      else if (a.config.isElite <= 0 && b.config.isElite > 0)
      {
        return 1;
      }
      else if (a.config.isElite <= 0 && b.config.isElite <= 0)
      {
        if (a.ability + a.extraAbility > b.ability + b.extraAbility)
        {
          return -1;
        }
        else if (a.ability + a.extraAbility < b.ability + b.extraAbility)
        {
          return 1;
        }

        if (a.effective + a.extraEffective > b.effective + b.extraEffective)
        {
          return -1;
        }
        else if (a.effective + a.extraEffective < b.effective + b.extraEffective)
        {
          return 1;
        }

        if (a.charm + a.extraCharm > b.charm + b.extraCharm)
        {
          return -1;
        }
        else if (a.charm + a.extraCharm < b.charm + b.extraCharm)
        {
          return 1;
        }

        if (a.config.maxEnergy + a.extraEnergy > b.config.maxEnergy + b.extraEnergy)
        {
          return -1;
        }
        else if (a.config.maxEnergy + a.extraEnergy < b.config.maxEnergy + b.extraEnergy)
        {
          return 1;
        }

        if (a.exp > b.exp)
        {
          return -1;
        }
        else if (a.exp < b.exp)
        {
          return 1;
        }
      }
      else
      {
        return 0;
      }
      return 0;
    });

    return data;
  }

  /// <summary>
  /// Renders the detail view for one clerk and makes it the target of the action buttons. The lock
  /// button sprite and the lock overlay follow isLocked.
  /// </summary>
  public void RefreshClerkInfo(ClerkInfo clerkInfo)
  {
    mKickOutClickCounts = 0;
    this._curClerkInfo = clerkInfo;

    roleSp.spriteName = clerkInfo.config.icon + "";
    roleSp.MakePixelPerfect();

    if (clerkInfo.isLocked)
    {
      lockBt.GetComponent<UISprite>().spriteName = "100004";
      lockRoleSp.SetActive(true);
    }
    else
    {
      lockBt.GetComponent<UISprite>().spriteName = "100004_1";
      lockRoleSp.SetActive(false);
    }
    this.abilityLab.text = clerkInfo.ability.ToString();
    this.charmLab.text = clerkInfo.charm.ToString();
    this.efficLab.text = clerkInfo.effective.ToString() + "%";

    // Mood is truncated to an int before display. For example, current 37.8 with max 100 and
    // extraMax 20 gives a bar of 37 / 120 ≈ 0.308 and the label "37/120", while maxMoodLab shows
    // 100 and the bonus label shows "+20".
    float curMood = (int)clerkInfo.mood.current;
    float maxMood = clerkInfo.mood.max + clerkInfo.mood.extraMax;

    float curEner = clerkInfo.energy;
    // Total energy cap is config.maxEnergy plus extraEnergy. The max label subtracts the extra
    // again, so it shows only the configured base.
    int maxEner = clerkInfo.config.maxEnergy + clerkInfo.extraEnergy;

    this.maxEngreLab.text = (maxEner - clerkInfo.extraEnergy).ToString();
    this.maxMoodLab.text = (maxMood - clerkInfo.mood.extraMax).ToString();
    this.moodProgress.value = 1f * curMood / maxMood;
    this.curMoodLab.text = Mathf.FloorToInt(curMood) + "/" + maxMood.ToString();
    this.enerProgress.value = 1f * curEner / maxEner;
    this.curEnerLab.text = Mathf.FloorToInt(curEner) + "/" + maxEner.ToString();

    this.extralAbilityLab.gameObject.SetActive(clerkInfo.extraAbility > 0);
    this.extralAbilityLab.text = "+" + clerkInfo.extraAbility.ToString();

    this.extralCharmLab.gameObject.SetActive(clerkInfo.extraCharm > 0);
    this.extralCharmLab.text = "+" + clerkInfo.extraCharm.ToString();

    this.extralEfficLab.gameObject.SetActive(clerkInfo.extraEffective > 0);
    this.extralEfficLab.text = "+" + clerkInfo.extraEffective.ToString() + "%";

    this.extralMaxEngerLab.gameObject.SetActive(clerkInfo.extraEnergy > 0);
    this.extralMaxEngerLab.text = "+" + clerkInfo.extraEnergy.ToString();

    this.extralMaxMoodLab.gameObject.SetActive(clerkInfo.mood.extraMax > 0);
    this.extralMaxMoodLab.text = "+" + clerkInfo.mood.extraMax.ToString();

    // Child i of EquipSelectBtnParent shows the item worn at WearPos i + 1, so the first child
    // covers position 1.
    for (int i = 0; i < equipEnters.Length; i++)
    {
      equipEnters[i].Refresh((WearPos)(i + 1), _curClerkInfo);
    }

    List<MasteryItem> masterys = clerkInfo.skillInfo.GetMasteryInfoIsArr();

    // One pass per fixed slot. Slot i is filled from masterys[i] when the list has more than i
    // entries, and otherwise its button, exp label, slider and level badge are hidden.
    for (int i = 0; i < 4; i++)
    {
      if (i == 0)
      {
        if (masterys.Count >= 1)
        {
          MasteryItem mastery = masterys[i];
          skill_1_bt.SetActive(true);
          skill_1_icon.spriteName = (int)mastery.buildId + "";
          skill_1_icon.MakePixelPerfect();

          skill_1_exp.gameObject.SetActive(true);
          skill_1_level.text = mastery.level + "";
          skill_1_level.transform.parent.gameObject.SetActive(true);

          skill_1_slider.gameObject.SetActive(true);


          // The code treats a level's config exp as the total needed to reach that level. Progress
          // is therefore exp above that threshold over the gap to the next level. For example,
          // threshold 100, next 250 and exp 160 give "60/150" and a slider of 0.4. When there is
          // no next-level config, the slot shows "Max/Max" with a full bar.
          int preExp = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level).exp;
          int curExp = mastery.exp - preExp;
          SkillLevelConfig sconfig = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level + 1);
          if (sconfig == null)
          {
             skill_1_exp.text = "Max/Max";
            skill_1_slider.value = 1;
          }
          else
          {
            skill_1_exp.text = curExp + "/" + (sconfig.exp - preExp);
             skill_1_slider.value = 1f * (float)curExp / (sconfig.exp - preExp);
          }
        }
        else
        {
          skill_1_bt.SetActive(false);
          skill_1_exp.gameObject.SetActive(false);
          skill_1_slider.gameObject.SetActive(false);
          skill_1_level.transform.parent.gameObject.SetActive(false);
        }


      }
      else if (i == 1)
      {

        if (masterys.Count >= 2)
        {
          MasteryItem mastery = masterys[i];
          skill_2_bt.SetActive(true);
          skill_2_icon.spriteName = (int)mastery.buildId + "";
          skill_2_icon.MakePixelPerfect();
          skill_2_exp.gameObject.SetActive(true);
          skill_2_level.text = mastery.level + "";
          skill_2_level.transform.parent.gameObject.SetActive(true);
          skill_2_slider.gameObject.SetActive(true);

          int preExp = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level).exp;
          int curExp = mastery.exp - preExp;
          SkillLevelConfig sconfig = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level + 1);
          if (sconfig == null)
          {
             skill_2_exp.text = "Max/Max";
            skill_2_slider.value = 1;
          }
          else
          {
            skill_2_exp.text = curExp + "/" + (sconfig.exp - preExp);
             skill_2_slider.value = 1f * (float)curExp / (sconfig.exp - preExp);
          }
        }
        else
        {
          skill_2_bt.SetActive(false);
          skill_2_exp.gameObject.SetActive(false);
          skill_2_slider.gameObject.SetActive(false);
          skill_2_level.transform.parent.gameObject.SetActive(false);
        }


      }
      else if (i == 2)
      {

        if (masterys.Count >= 3)
        {
          MasteryItem mastery = masterys[i];
          skill_3_bt.SetActive(true);
          skill_3_icon.spriteName = (int)mastery.buildId + "";
          skill_3_icon.MakePixelPerfect();
          skill_3_exp.gameObject.SetActive(true);
          skill_3_level.text = mastery.level + "";
          skill_3_level.transform.parent.gameObject.SetActive(true);
          skill_3_slider.gameObject.SetActive(true);
          int preExp = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level).exp;
          int curExp = mastery.exp - preExp;
          SkillLevelConfig sconfig = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level + 1);
          if (sconfig == null)
          {
             skill_3_exp.text = "Max/Max";
            skill_3_slider.value = 1;
          }
          else
          {
            skill_3_exp.text = curExp + "/" + (sconfig.exp - preExp);
            skill_3_slider.value = 1f * (float)curExp / (sconfig.exp - preExp);
          }

        }
        else
        {
          skill_3_bt.SetActive(false);
          skill_3_exp.gameObject.SetActive(false);
          skill_3_slider.gameObject.SetActive(false);
          skill_3_level.transform.parent.gameObject.SetActive(false);
        }


      }
      else if (i == 3)
      {

        if (masterys.Count >= 4)
        {
          MasteryItem mastery = masterys[i];
          skill_4_bt.SetActive(true);
          skill_4_icon.spriteName = (int)mastery.buildId + "";
          skill_4_icon.MakePixelPerfect();
          skill_4_exp.gameObject.SetActive(true);
          skill_4_level.text = mastery.level + "";
          skill_4_level.transform.parent.gameObject.SetActive(true);
          skill_4_slider.gameObject.SetActive(true);
          int preExp = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level).exp;
          int curExp = mastery.exp - preExp;
          SkillLevelConfig sconfig = ClerkManager.GetInstance().GetSkillLevelConfig(mastery.level + 1);
          if (sconfig == null)
          {

            skill_4_exp.text = "Max/Max";
            skill_4_slider.value = 1;
          }
          else
          {
            skill_4_exp.text = curExp + "/" + (sconfig.exp - preExp);
            skill_4_slider.value =  (float)curExp / (sconfig.exp - preExp);
          }

        }
        else
        {
          skill_4_bt.SetActive(false);
          skill_4_exp.gameObject.SetActive(false);
          skill_4_slider.gameObject.SetActive(false);
          skill_4_level.transform.parent.gameObject.SetActive(false);
        }

      }

    }

    // The listeners are removed from the previous clerk before being added to the new one. This
    // keeps mood and energy updates coming only from the clerk on display.
    if (mLastClerkInfo != null)
    {
      mLastClerkInfo.RemoveMoodListener(this.OnEventMoodChange);
      mLastClerkInfo.RemoveEnergyListener(this.OnEventEnergyChange);

      _curClerkInfo.AddMoodListener(this.OnEventMoodChange);
      _curClerkInfo.AddEnergyListener(this.OnEventEnergyChange);
      mLastClerkInfo = _curClerkInfo;
    }
    else
    {
      mLastClerkInfo = _curClerkInfo;
      _curClerkInfo.AddMoodListener(this.OnEventMoodChange);
      _curClerkInfo.AddEnergyListener(this.OnEventEnergyChange);
    }

  }

  /// <summary>
  /// Recomputes only the mood bar and label, using the same truncation and total-max rule as
  /// RefreshClerkInfo.
  /// </summary>
  private void OnEventMoodChange()
  {
    float curMood = (int)_curClerkInfo.mood.current;
    float maxMood = _curClerkInfo.mood.max + _curClerkInfo.mood.extraMax;
    this.moodProgress.value = 1f * curMood / maxMood;
    this.curMoodLab.text = Mathf.FloorToInt(curMood) + "/" + maxMood.ToString();
  }

  /// <summary>
  /// Recomputes only the energy bar and label against config.maxEnergy plus extraEnergy.
  /// </summary>
  private void OnEventEnergyChange()
  {
    float curEner = _curClerkInfo.energy;
    int maxEner = _curClerkInfo.config.maxEnergy + _curClerkInfo.extraEnergy;
    this.enerProgress.value = 1f * curEner / maxEner;
    this.curEnerLab.text = Mathf.FloorToInt(curEner) + "/" + maxEner.ToString();
  }

  /// <summary>
  /// Calls Refresh with null on every cached entry, across all tabs, instead of passing clerk data.
  /// </summary>
  public void RefreshItemRedPoint()
  {
    for (int i = 0; i < _cacheClerkInfoItem.Count; i++)
    {
      _cacheClerkInfoItem[i].Refresh(null);
    }
  }

  /// <summary>
  /// Creates an entry under its kind's grid, with a -1 degree tilt and toggle group 2, 3 or 4, so a
  /// checked entry is exclusive only within its own grid. If a preselect uid is set, that entry is
  /// checked, tilted -3, shown in detail, and the uid is cleared, leaving later entries unchecked.
  /// Without a preselect uid, the first clerk in the list is checked and shown.
  /// </summary>
  private void CreateItems()
  {
    for (int i = 0; i < _clerkListDatas.Count; i++)
    {
      ClerkInfoItem clerkInfoItem = null;
      if (_clerkUidList.Contains(_clerkListDatas[i].uId))
      {
        continue;
      }
      if (_clerkListDatas[i].config.type == ClerkType.Doctor)
      {
        clerkInfoItem = ClerkInfoItem.Create(this.clerkInfoPreItem, this.doctorGrid.gameObject, _clerkListDatas[i]);
        clerkInfoItem.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -1);
        clerkInfoItem.GetComponent<UIToggle>().group = 2;
        _cacheClerkInfoItem.Add(clerkInfoItem);
        _clerkUidList.Add(_clerkListDatas[i].uId);
      }
      else if (_clerkListDatas[i].config.type == ClerkType.Nurse)
      {
        clerkInfoItem = ClerkInfoItem.Create(this.clerkInfoPreItem, this.nurGrid.gameObject, _clerkListDatas[i]);
        clerkInfoItem.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -1);
        clerkInfoItem.GetComponent<UIToggle>().group = 3;
        _cacheClerkInfoItem.Add(clerkInfoItem);
        _clerkUidList.Add(_clerkListDatas[i].uId);
      }
      else if (_clerkListDatas[i].config.type == ClerkType.Cleaner)
      {
        clerkInfoItem = ClerkInfoItem.Create(this.clerkInfoPreItem, this.cleanGrid.gameObject, _clerkListDatas[i]);
        clerkInfoItem.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -1);
        clerkInfoItem.GetComponent<UIToggle>().group = 4;
        _cacheClerkInfoItem.Add(clerkInfoItem);
        _clerkUidList.Add(_clerkListDatas[i].uId);
      }

      if (_curSelectedClerkUId != null)
      {
        if (string.Equals(this._curSelectedClerkUId, _clerkListDatas[i].uId))
        {
          clerkInfoItem.GetComponent<UIToggle>().Set(true,true);
          clerkInfoItem.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -3);
          this.RefreshClerkInfo(_clerkListDatas[i]);

          _curSelectedClerkUId = null;
        }
        else
        {
          clerkInfoItem.GetComponent<UIToggle>().Set(false, true);
        }
      }
      else if (i == 0)
      {
        clerkInfoItem.GetComponent<UIToggle>().Set(true, true);
        clerkInfoItem.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -3);
        this.RefreshClerkInfo(_clerkListDatas[i]);
      }
      else{
        clerkInfoItem.GetComponent<UIToggle>().Set(false, true);
      }
      clerkInfoItem.gameObject.SetActive(true);
    }

    // An empty list for this kind hides the detail area and shows the "not_type_clerk"
    // placeholder.
    if (_clerkListDatas.Count <= 0)
    {
      this.clerkInfoItem.SetActive(false);
      clerkInfoNot.SetActive(true);
    }
    else
    {
      this.clerkInfoItem.SetActive(true);
      clerkInfoNot.SetActive(false);
    }

    // All three grids are repositioned, since entries may have been added to any of them.
    this.doctorGrid.Reposition();
    this.nurGrid.Reposition();
    this.cleanGrid.Reposition();
  }

  /// <summary>
  /// Shows the first clerk of the given kind in the current sorted list, and does nothing if there
  /// is none.
  /// </summary>
  private void RefreshInfo(ClerkType type)
  {
    for (int i = 0; i < _clerkListDatas.Count; i++)
    {
      if (_clerkListDatas[i].config.type == type)
      {
        this.RefreshClerkInfo(_clerkListDatas[i]);
        return;
      }
    }
  }

  /// <summary>
  /// Remembers the clerk as the last choice for its own tab, so switching tabs later can restore
  /// it.
  /// </summary>
  public void RefreshCur(ClerkInfo info)
  {
    if (info.config.type == ClerkType.Doctor)
    {
      _curDoc = info;
    }
    else if (info.config.type == ClerkType.Nurse)
    {
      _curNur = info;
    }
    else if (info.config.type == ClerkType.Cleaner)
    {
      _curClean = info;
    }
  }

  /// <summary>
  /// Ignored when the entry is already current. Otherwise it fills the detail view and remembers
  /// the clerk. It then kills the previous entry's tweens without completing them, resets that
  /// entry's tilt to -1, and plays the animation on the new entry.
  /// </summary>
  public void RefreshCur(ClerkInfoItem item)
  {
    if (_curAnim == item)
    {
      return;
    }

    this.RefreshClerkInfo(item.mClerkInfo);
    this.RefreshCur(item.mClerkInfo);

    DOTween.Kill(_curAnim.mAnim.transform, false);
    _curAnim.mAnim.transform.localRotation = Quaternion.Euler(0, 0, -1);
    _curAnim = item;

    item.Anim();
  }

  /// <summary>
  /// Makes the first cached entry with a checked toggle, in creation order, the animated one.
  /// Because the cache spans all tabs, an entry checked on an earlier-built tab can be found first.
  /// </summary>
  private void OpenAnim()
  {
    for (int i = 0; i < _cacheClerkInfoItem.Count; i++)
    {
      if (_cacheClerkInfoItem[i].GetComponent<UIToggle>().value == true)
      {
        this._curAnim = _cacheClerkInfoItem[i];
        _cacheClerkInfoItem[i].Anim();
        break;
      }

    }
  }

  private enum PageState
  {
    NextPage = 1,
    LastPage = 2
  }
}
