/*
 * Fills one player row of UI labels from a MiniPlayerInfo record and writes only the labels whose
 * references are assigned. It passes the society data and the overview data to their own item
 * controllers. When both a child template and a grid parent are set, it also adds one child per
 * clerk entry.
 */
using UnityEngine;

public class MiniPlayerInfoItemController : MonoBehaviour {

    public UILabel mName;
    public UILabel mMonetyTotal;
    public UILabel mScore;
    public UILabel mLikeCount;
    public UILabel mDuty;

    public SocietyItemController mSocietyItem;
    public OverviewInfoItemController mOverviewItemControl;

    public GameObject mChild;
    public UIGrid mParent;

    private MiniPlayerInfo mInfo;

    /// <summary>
    /// A level of -1 means none was given, so the record's own level_ is used. Any other value
    /// overrides it for the overview controller's worker-cap lookup.
    /// </summary>
    public void Init(MiniPlayerInfo info_, int level = -1)
    {
        mInfo = info_;
        if (level == -1)
        {
            level = info_.level_;
        }
        if (mName) 
        {
            // A name longer than 30 characters is shown as an empty label rather than cut short,
            // so a 31-character name shows nothing.
            mName.text = mInfo.name_.Length>30?string.Empty:mInfo.name_;
        }
        if (mMonetyTotal)
        {
            mMonetyTotal.text = mInfo.moneyTotal + string.Empty;
        }
        if (mScore)
        {
            mScore.text = mInfo.score + string.Empty;
        }
        if (mLikeCount)
        {
            mLikeCount.text = mInfo.likeCount + string.Empty;
        }
        if (mSocietyItem)
        {
            mSocietyItem.Init(mInfo.societyDetail_, mInfo.societyDetail_.memberCount, false);
        }
        // The duty label is filled only when society details exist. The duty value returned by
        // GetDuty, turned into a string, is itself used as a localization key.
        if (mDuty && info_.societyDetail_ != null)
        {
            mDuty.text = GlobalFormat.GetColon(GetText("duty_title"), GetText(info_.societyDetail_.GetDuty(info_.gpId_).ToString()));
        }
        if (mOverviewItemControl)
        {
            mOverviewItemControl.Init(mInfo.overviewInfo_, level);
        }

        if(mChild != null && mParent != null)
        {
            InitChild();
        }
    }

    /// <summary>
    /// Adds one copy of mChild under the grid for each clerk entry, then repositions once so all
    /// new children are laid out together. With no clerks, only the reposition runs.
    /// </summary>
    private void InitChild()
    {
        for (int i = 0; i < mInfo.clerkInfo_.Count; ++i)
        {
            GameObject go = NGUITools.AddChild(mParent.gameObject, mChild);
            ClerkInfo info = mInfo.clerkInfo_[i];
        }
        mParent.Reposition();
    }

    private string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

}
