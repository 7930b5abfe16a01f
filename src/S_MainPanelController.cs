/*
 * Shows the player's own society. Init requests its detail, and the reply rebuilds the member list
 * and draws one S_MainChild row per member, sorted by duty and then by level. It also handles
 * leaving the society, choosing the confirm dialog by whether the player is the sole lord, a lord
 * with other members, or an ordinary member. CallMain and CallExist share the NetEvening flag, so
 * only one of those requests can be pending at a time. Success and Fail both clear the flag, and
 * Fail also closes the parent panel. RefreshList is public so member rows and the action grid can
 * redraw after duty changes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class S_MainPanelController : MonoBehaviour
{
    public GameObject mChild;
    public UIGrid mParent;
    public SocietyItemController mSocietyItem;
    public GameObject mExistBtn;
    public UILabel mExistLab;

    List<MemberInfo> mMemberList = new List<MemberInfo>();

    SocietyPanelController mControl;
    /// <summary>
    /// True while a request from this panel is pending; CallMain and CallExist return early while
    /// it is set.
    /// </summary>
    bool NetEvening = false;

    /// <summary>
    /// 解散或者退出
    /// </summary>
    public void Init(SocietyPanelController control)
    {
        mControl = control;
        mExistLab.text = GetText("society_exist_title");
        UIEventListener.Get(mExistBtn).onClick = OnExist;
        CallMain();
    }

    /// <summary>
    /// A lord may leave only when alone in the society. A lord with other members gets a dialog
    /// with no confirm action, so nothing is sent. Every other member confirms, and CallExist
    /// follows. The cool-down shown is societyCoolDownTime divided by 60, so 3600 is shown as 60.
    /// </summary>
    void OnExist(GameObject go)
    {
        if (IsOnlyLord())
        {
            ConfirmDlg.CreateTitleDlg(GetText("society_exist_title"),
                                    string.Format(GetText("society_lord_exist_content"), GlobalConfig.GetInstance().societyCoolDownTime / 60f),
                                    (g) =>
                                    {
                                        CallExist();
                                    },
                                    null);
        }
        else if (SocietyManager.GetInstance().mMyMember.duty_ == SocietyDuty.lord)
        {
            ConfirmDlg.CreateTitleDlg(GetText("society_exist_title"),
                                     string.Format(GetText("tranform_job_vice"), GlobalConfig.GetInstance().societyCoolDownTime / 60f),
                                     null,
                                     null);
        }
        else
        {
            ConfirmDlg.CreateTitleDlg(GetText("society_exist_title"),
                                    string.Format(GetText("society_exist_content"), GlobalConfig.GetInstance().societyCoolDownTime / 60f),
                                    (g) =>
                                    {
                                        CallExist();
                                    },
                                    null);
        }
    }

    void CallExist()
    {
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.exitSociety, ExistSuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command);
    }

    /// <summary>
    /// SocietyManager is updated before the parent panel is told, so the society id is already
    /// cleared when SocietyPanelController.CallExist runs; the medical task is then hidden and its
    /// status cleared.
    /// </summary>
    void ExistSuccess(JsonValue json)
    {
        NetEvening = false;
        SocietyManager.GetInstance().CallExist(json.Get(JsonFieldDefine.societyCoolDownTime).GetLong());
        WeakTip.CreateTip(LanguageManager.GetInstance().GetText("society_quit_suceess"));
        BJDebug.LogWarning("====================退出公会=========================================");
        mControl.CallExist();
        EventNotificationCenter.GetInstance().Broadcast("medical_task_show", false);
        MedicalShipManager.GetInstance().ClearStatus();
    }

    void CallMain()
    {
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        // Passing a null id makes SearchSociety send the detail request without a societyId field.
        SocietyManager.GetInstance().SearchSociety(
            null,
            MainSuccess,
            Fail);
    }

    /// <summary>
    /// NetInit runs first so that GetSocietyInfo holds the lord and vice-lord gpids used below to
    /// set each member's duty. The list is rebuilt from scratch, and the entry whose gpid equals
    /// the player's is also stored through SetMyMemberInfo.
    /// </summary>
    void MainSuccess(JsonValue json)
    {
        NetEvening = false;
        SocietyManager.GetInstance().NetInit(json);
        mMemberList.Clear();
        for (int i = 0; i < json.Get(JsonFieldDefine.memberInfo).GetLength(); i++)
        {
            MemberInfo info = new MemberInfo(json.Get(JsonFieldDefine.memberInfo).Get(i));
            mMemberList.Add(info);
            // The lord check comes before the vice-lord list, so a gpid found in both is treated
            // as lord.
            if (info.gpid_.Equals(SocietyManager.GetInstance().GetSocietyInfo().LordGpid))
            {
                info.SetDuty(SocietyDuty.lord);
            }
            else if (SocietyManager.GetInstance().GetSocietyInfo().ViceLordsGpid.Contains(info.gpid_))
            {
                info.SetDuty(SocietyDuty.vice_lord);
            }
            else
            {
                info.SetDuty(SocietyDuty.member);
            }

            if (PlayerInfo.GetInstance().GetGpId() == info.gpid_)
            {
                SocietyManager.GetInstance().SetMyMemberInfo(info);
            }
        }
        RefreshList();
        SocietyManager.GetInstance().applyCount = json.Get(JsonFieldDefine.applySocietyCount).GetInt();
        // The header receives the number of parsed members rather than a server memberCount field.
        mSocietyItem.Init(SocietyManager.GetInstance().GetSocietyInfo(), mMemberList.Count);
    }

    /// <summary>
    /// True only when the list holds exactly one member and the player is the society's lord; it
    /// relies on mMemberList from the last MainSuccess.
    /// </summary>
    bool IsOnlyLord()
    {
        if (mMemberList.Count == 1 && PlayerInfo.GetInstance().GetGpId().Equals(SocietyManager.GetInstance().GetSocietyInfo().LordGpid))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes the member from the list without redrawing; the change shows up on the next
    /// RefreshList call.
    /// </summary>
    internal void CallEXPEL(MemberInfo info)
    {
        mMemberList.Remove(info);
    }

    /// <summary>
    /// The message key is server_sc_ followed by the server code, so code 5 reads server_sc_5; the
    /// panel closes after the dialog is created.
    /// </summary>
    void Fail(JsonValue json)
    {
        NetEvening = false;
        int sc = json.Get(JsonFieldDefine.sc).GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null);
        mControl.ClosePanel();
    }

    /// <summary>
    /// The flags patch duties locally before redrawing. isReplaceLord demotes the player's own
    /// entry through CallMember and stops at the first match. isImpeach demotes every entry still
    /// marked lord and promotes the entry matching the society's current LordGpid, which must
    /// already be updated in SocietyManager.
    /// </summary>
    public void RefreshList(bool isReplaceLord = false, bool isImpeach = false)
    {
        if (isReplaceLord)
        {
            for (int i = 0; i < mMemberList.Count; i++)
            {
                if (mMemberList[i].gpid_ == PlayerInfo.GetInstance().GetGpId())
                {
                    mMemberList[i].CallMember();
                    break;
                }
            }
        }

        if (isImpeach)
        {
            for (int i = 0; i < mMemberList.Count; i++)
            {
                if(mMemberList[i].duty_ == SocietyDuty.lord)
                {
                    mMemberList[i].CallMember();
                }
                else if (mMemberList[i].gpid_ == SocietyManager.GetInstance().GetSocietyInfo().LordGpid)
                {
                    mMemberList[i].CallLord();
                }
            }
        }

        SortByDutyAndGrade();
        // Rows are destroyed and recreated on every call, so each row is bound to the current
        // MemberInfo objects; Reposition then lays out the grid.
        NGUIUtility.ClearChildren(mParent.gameObject);
        for (int i = 0; i < mMemberList.Count; i++)
        {
            GameObject ins = NGUITools.AddChild(mParent.gameObject, mChild);
            S_MainChild ctrl = ins.GetComponent<S_MainChild>();
            ctrl.Init(mMemberList[i], this);
        }
        mParent.Reposition();
    }

    /// <summary>
    /// Sorts ascending by duty_ value, then descending by level_: with equal duties, a level 30
    /// member comes before a level 12 one.
    /// </summary>
    void SortByDutyAndGrade()
    {
        mMemberList.Sort((x, y) =>
            {
               int pos = x.duty_.CompareTo(y.duty_);
               if (pos == 0)
               {
                   pos = y.level_.CompareTo(x.level_);
               }
               return pos;
            });
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
