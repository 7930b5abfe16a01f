/*
 * Drives one item in the medical ship task list, shown in one of four kinds: open, Unopen,
 * openSelf (the player's own task) or other (a task someone else is running). Create clones a
 * template under a parent, and _Init stores the owning panel, both info objects and the CD flag,
 * then calls Refresh. Refresh shows exactly one of the four state roots, fills its sprite and
 * label, and copies mTaskId and uId from the matching info. A click passes the item back to the
 * panel through SetTaskIdSelect, or SetTaskIdCurrentSelect for the other kind, so the panel can
 * track the selection.
 */
using UnityEngine;
using enums;

public class MedicalShipTopItemController : MonoBehaviour
{
    public GameObject mOpen;            //开放状态  可抢 可匹配
    public GameObject mUnopen;          //未开放状态 可匹配
    public GameObject mOpenSelf;        //开放自身状态 可手术
    public GameObject mOpenOther;       //其他状态 手术中 不可匹配
    public GameObject mOpenNeedTime;    //需要倒计时
    public GameObject mOpenGet;          //不需要倒计时
    public GameObject mItemSelect;      //选中的标志

    public UISprite mOpenShowSpr;          //展示的图片
    public UISprite mOpenShowPatientSpr;   //展示的图片   77
    public UILabel mOpenShowLab;           //展示的Label

    public UISprite mUnOpenShowSpr;       //未解锁    
    public UISprite mUnOpenShowPatientSpr;//未解锁   77
    public UILabel mUnOpenShowLab;        //未解锁    
          
    public UISprite mOpenSelfShowSpr;     //自己存在时的进度展示    
    public UISprite mOpenSelfShowPatientSpr;//自己存在时的进度   77  
    public UILabel mOpenSelgShowLab;       //自己存在时的进度
   
    public UILabel mOpenOtherShowLab;       
    public UILabel mOpenOtherLvShowLab;    


    /// <summary>
    /// 此任务唯一ID
    /// </summary>
    /// <returns>The I.</returns>
    public int mTaskId {
        // Set only in Refresh: from mInfo for the open, Unopen and openSelf kinds, and from
        // mCurrentInfo for the other kind.
        get;
        private set;
    }
    /// <summary>
    /// 此任务唯一ID
    /// </summary>
    public string uId {
        get;
        private set;
    }

    //CD标志
    private bool mIsCd;
    //状态种类
    private MedicalTaskkind mKind;
    //正常
    private MedicakShipTaskInfo mInfo;
    //其他人正在匹配的
    private MedicakShipCurrentTaskInfo mCurrentInfo;

    /// <summary>
    /// Owning panel that receives click selections; set once in _Init.
    /// </summary>
    private MedicalShipTaskPanelController mTaskPanel;

    /// <summary>
    /// The template is made active before cloning, so the clone starts active. It is made inactive
    /// again afterward, so the template stays hidden.
    /// </summary>
    public static MedicalShipTopItemController Create(GameObject preItem, GameObject parent,  MedicalShipTaskPanelController taskPanel, MedicakShipTaskInfo info, MedicakShipCurrentTaskInfo currentInfo, MedicalTaskkind kind, bool isCd = false)
    {
        preItem.SetActive(true);
        GameObject objItem = (GameObject)GameObject.Instantiate(preItem);
        NGUIUtility.SetParent(objItem, parent);
        MedicalShipTopItemController item = objItem.GetComponent<MedicalShipTopItemController>();
        // _Init runs before the item is returned, so callers get an item that is already drawn and
        // clickable.
        item._Init(taskPanel, info, currentInfo, kind, isCd);
        preItem.SetActive(false);
        return item;
    }

    /// <summary>
    /// mCurrentInfo is not taken from the currentInfo argument here; the other kind draws from
    /// whatever _Init stored.
    /// </summary>
    public void Refresh(MedicalTaskkind kind, MedicakShipTaskInfo info, MedicakShipCurrentTaskInfo currentInfo, bool isCd) {
        mKind = kind;
        mInfo = info;
        mIsCd = isCd;
        //开放状态  可抢 可匹配
        if (kind == MedicalTaskkind.open) {
            if (mInfo != null) {
                mOpen.SetActive (true);
                mUnopen.SetActive (false);
                mOpenSelf.SetActive (false);
                mOpenOther.SetActive (false);
                // In CD only the countdown root is shown, and SetSpriteAndText is skipped, so the
                // open sprite and reward label keep their earlier values.
                if (mIsCd)
                {
                    mOpenNeedTime.SetActive (true);
                    mOpenGet.SetActive (false);
                }
                else
                {
                    mOpenNeedTime.SetActive(false);
                    mOpenGet.SetActive(true);
                    SetSpriteAndText(mOpenShowSpr, mOpenShowPatientSpr, mOpenShowLab);
                }
                mTaskId = mInfo.mTaskId;
                uId = mInfo.uId;
            }
        } else if (kind == MedicalTaskkind.Unopen) {
            if (mInfo != null)
            {
                mOpen.SetActive (false);
                mUnopen.SetActive (true);
                mOpenSelf.SetActive (false);
                mOpenOther.SetActive (false);
                SetSpriteAndText(mUnOpenShowSpr, mUnOpenShowPatientSpr, mUnOpenShowLab);
                mTaskId = mInfo.mTaskId;
                uId = mInfo.uId;
            }
        } else if (kind == MedicalTaskkind.openSelf) {
            if (mInfo != null) {
                mOpen.SetActive (false);
                mUnopen.SetActive (false);
                mOpenSelf.SetActive (true);
                mOpenOther.SetActive (false);
                SetSpriteAndText(mOpenSelfShowSpr, mOpenSelfShowPatientSpr, mOpenSelgShowLab);
                mTaskId = mInfo.mTaskId;
                uId = mInfo.uId;
            } 
        } else if (kind == MedicalTaskkind.other) {
            if (mCurrentInfo != null) {
                mOpen.SetActive (false);
                mUnopen.SetActive (false);
                mOpenSelf.SetActive (false);
                mOpenOther.SetActive (true);
                mOpenOtherShowLab.text = mCurrentInfo.mName;
                // Fills the level format text with the other player's mLevel; the name label gets
                // mName directly.
                mOpenOtherLvShowLab.text = string.Format(LanguageManager.GetInstance().GetText("medical_ship_top_item_other_lv"), mCurrentInfo.mLevel);
                mTaskId = mCurrentInfo.mTaskId;
                uId = mCurrentInfo.uId;
            }
        }
    }

    /// <summary>
    /// Needs mInfo to be non-null; every caller checks this first. Patient and getPatient task
    /// types use the patient sprite, which is sized pixel-perfect and then scaled by 0.7 on each
    /// axis, e.g. a localScale of (1,1,1) becomes (0.7,0.7,0.7). Other types use the plain sprite
    /// at its set size. The label always shows the config's mRewardPoints.
    /// </summary>
    private void SetSpriteAndText(UISprite showSpr, UISprite showSprPatient, UILabel lab) {
        if (MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mType == (int) MedicalTaskType.patient ||
        MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mType == (int) MedicalTaskType.getPatient)
        {
            showSprPatient.gameObject.SetActive(true);
            showSpr.gameObject.SetActive(false);
            showSprPatient.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(mInfo.mTaskId);
            showSprPatient.MakePixelPerfect();
            showSprPatient.GetComponent<Transform>().localScale = new Vector3(showSprPatient.GetComponent<Transform>().localScale.x * 0.7f, showSprPatient.GetComponent<Transform>().localScale.y * 0.7f, showSprPatient.GetComponent<Transform>().localScale.z * 0.7f);
        } else {
            showSprPatient.gameObject.SetActive(false);
            showSpr.gameObject.SetActive(true);
            showSpr.spriteName = MedicalShipManager.GetInstance().GetTaskSpriteName(mInfo.mTaskId);
        }

        
        lab.text = MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mRewardPoints.ToString();
    }
    /// <summary>
    /// The fields must be stored before Refresh, because its other kind reads mCurrentInfo rather
    /// than the argument. The click handler is bound to the item's own object last.
    /// </summary>
    public void _Init(MedicalShipTaskPanelController taskPanel, MedicakShipTaskInfo info, MedicakShipCurrentTaskInfo currentInfo, MedicalTaskkind kind, bool isCd) {
        mTaskPanel = taskPanel;
        mInfo = info;
        mCurrentInfo = currentInfo;
        mIsCd = isCd;
        _InitStaticPart();
        _BindEvent();
        Refresh(kind, mInfo, mCurrentInfo, isCd);
        UIEventListener.Get(gameObject).onClick = OnClickNow;
    }

    /// <summary>
    /// Acts on the kind from the last Refresh; a null info for that kind makes the click do
    /// nothing.
    /// </summary>
    private void OnClickNow (GameObject go) {

        if (mKind == MedicalTaskkind.open) {
            if (mInfo != null) {
                mTaskPanel.SetTaskIdSelect (this, mInfo, mKind);   
            }
        }else if (mKind == MedicalTaskkind.Unopen) {
            if (mInfo != null){
                // A locked task still shows a tip with the config's mUnlockLevel and is then
                // selected, like an open one.
                WeakTip.CreateTip(string.Format(LanguageManager.GetInstance().GetText("medical_ship_top_item_unOpen"), MedicalShipManager.GetInstance().GetMedicakShipConfigById(mInfo.mTaskId).mUnlockLevel));
                mTaskPanel.SetTaskIdSelect (this, mInfo, mKind);
            }
        } else if (mKind == MedicalTaskkind.openSelf) {
            if (mInfo != null)
            {
                mTaskPanel.SetTaskIdSelect (this, mInfo, mKind);   
            }
        } else if (mKind == MedicalTaskkind.other) {
            if (mCurrentInfo != null) {
                BJDebug.Log ("mCurrentInfo： " + mCurrentInfo.mTaskId);
                mTaskPanel.SetTaskIdCurrentSelect (this, mCurrentInfo, mKind);   
            }
        }    
    }

    /// <summary>
    /// Toggles the selection marker; the panel calls this, so the item itself never clears the
    /// marker.
    /// </summary>
    public void SetSelectSpr (bool isTrue) {
        mItemSelect.SetActive (isTrue);
    }

    public MedicakShipTaskInfo GetInfo () {
        return mInfo;
    }

    public MedicakShipCurrentTaskInfo GetCurrentInfo () {
        return mCurrentInfo;
    }

    private void _InitStaticPart () {

    }
    private void _BindEvent () {

    }

    public MedicalTaskkind GetKind () {
        return mKind;
    }

    public void OnRecruitClick (GameObject go) { 
    }
}
