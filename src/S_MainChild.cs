/*
 * Fills one member row of the society member list from a MemberInfo and wires up its two click
 * targets. The first Init is used by S_MainPanelController. It also shows the online or offline
 * state and passes the panel's RefreshList to the member button grid, so actions taken there can
 * redraw the list. The second Init is used by S_CheckPanelController and skips both of those
 * steps. Clicking the visit button goes through OnVisit, which refuses while a challenge is
 * running or when the row is the player's own.
 */
using UnityEngine;
using DG.Tweening;

public class S_MainChild : MonoBehaviour
{

    public UILabel mLevel;
    public UILabel mVisit;
    public UILabel mCount;
    public UILabel mName;
    public UILabel mDuty;
    public UILabel mLastOnlineTime;

    public GameObject mVisitBtn;
    public GameObject OnlineBg;
    public GameObject OfflineBg;
    S_MainPanelController mControl;

    MemberInfo mInfo;
    /// <summary>
    /// Gap, in the same units as GetCurrentTime and lastOnlineTime_, beyond which a member counts
    /// as offline.
    /// </summary>
    private const int HEARTBEAT = 50;

    public void Init(MemberInfo info, S_MainPanelController control)
    {
        mControl = control;
        mInfo = info;
        mLevel.text = info.level_.ToString();
        mCount.text = info.count_.ToString();
        mName.text = (info.name_).ToString();
        mDuty.text = GlobalFormat.GetSocietyDuty(info.duty_);
        mVisit.text = LanguageManager.GetInstance().GetText("visit");
        // The label is optional in the prefab; rows without it leave the online state and both
        // backgrounds untouched.
        if (mLastOnlineTime)
        {
            // A lastOnlineTime_ of 0 counts as online. Otherwise the member is offline only when
            // more than HEARTBEAT has passed: a gap of 51 shows offline, while a gap of exactly 50
            // still shows online.
            if (info.lastOnlineTime_ != 0 && GameManager.GetInstance().GetCurrentTime() - info.lastOnlineTime_ > HEARTBEAT)
            {
                OfflineBg.SetActive(true);
                OnlineBg.SetActive(false);
                mLastOnlineTime.text = LanguageManager.GetInstance().GetText("offline") + Timer.GetOffLineTimes(info.lastOnlineTime_, true, true);
                mLastOnlineTime.color = GlobalColor.GrayColor();
            }
            else
            {
                OfflineBg.SetActive(false);
                OnlineBg.SetActive(true);
                mLastOnlineTime.text = LanguageManager.GetInstance().GetText("online");
                mLastOnlineTime.color = GlobalColor.GreenColor();
            }
        }

        UIEventListener.Get(mVisitBtn).onClick = OnVisit;
        // Clicking anywhere on the row opens the action grid at the last touch position, with the
        // panel's RefreshList as callback so a change made there redraws the whole list.
        UIEventListener.Get(gameObject).onClick = delegate(GameObject g) {
            SocietyMemberBtnGrid.Create(info, GameManager.GetInstance().mTouchPos, mControl.RefreshList);
        };
    }

    /// <summary>
    /// Variant for the check panel: mControl stays unset, the online label is not touched, and the
    /// action grid gets no refresh callback.
    /// </summary>
    public void Init(MemberInfo info, S_CheckPanelController control)
    {
        mInfo = info;
        mLevel.text = info.level_.ToString();
        mCount.text = info.count_.ToString();
        mName.text = (info.name_).ToString();
        mDuty.text = GlobalFormat.GetSocietyDuty(info.duty_);
        mVisit.text = LanguageManager.GetInstance().GetText("visit");

        UIEventListener.Get(mVisitBtn).onClick = OnVisit;
        UIEventListener.Get(gameObject).onClick = delegate(GameObject g) {
            SocietyMemberBtnGrid.Create(info, GameManager.GetInstance().mTouchPos);
        };
    }

    /// <summary>
    /// Checks run in order: an active challenge blocks first, then a visit to the player's own
    /// gpid; only when both pass is FriendManager.Visit called, passing 2 and two nulls.
    /// </summary>
    void OnVisit(GameObject go)
    {
        if (ChallengeManager.GetInstance().isChallenging)
        {
            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("already_start_challenge"));
        }
        else if (string.Equals(mInfo.gpid_, PlayerInfo.GetInstance().GetGpId()))
        {
            WeakTip.CreateTip(GetText("visit_not_myself"));
        }
        else
        {
            QuavaNix.FriendManager.Visit(mInfo.gpid_, 2, null, null);
        }
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
