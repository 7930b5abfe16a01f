/*
 * Builds the action menu shown when a society member is tapped, and runs the chosen action against
 * the server. Create decides the buttons from the viewer's duty and the target's duty, stores the
 * target and the refresh callback in static fields, and opens a BtnGridPanel. The button handlers
 * read those statics, so each new menu replaces the target for any later action. Duty changes,
 * expulsion and impeachment send socket commands whose success handlers update local member data,
 * call the refresh callback and, for some, end the menu.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class SocietyMemberBtnGrid
{
    public delegate void SocietyRefreshDel(bool isReplaceLord, bool isImpeach);

    /// <summary>
    /// Set only by the three-argument Create; the success handlers that call it are reached only
    /// from buttons that this overload adds.
    /// </summary>
    static SocietyRefreshDel mRefresh = null;
    /// <summary>
    /// Target of the last opened menu, read by every handler.
    /// </summary>
    static MemberInfo memberInfo = null;

    /// <summary>
    /// Ended by some success handlers, which check it for null first.
    /// </summary>
    public static BtnGridPanel btnPanel;

    public SocietyMemberBtnGrid()
    {

    }

    public static void Create(MemberInfo other, Vector3 worldPos, SocietyRefreshDel refreshDel)
    {
        // No menu is opened for the viewer's own entry; this overload reads myInfo without a null
        // check, unlike the two-argument one.
        MemberInfo myInfo = SocietyManager.GetInstance().GetMyMemberInfo();
        if (other.gpid_ == myInfo.gpid_)
            return;

        mRefresh = refreshDel;

        memberInfo = other;
        SocietyDuty myDuty = myInfo.duty_;
        bool isLord = myDuty == SocietyDuty.lord;
        bool isViceLord = myDuty == SocietyDuty.vice_lord;
        // Compares the duty enum values; when the viewer's value is lower than the target's, an
        // expel button is added.
        bool isLowDuty = myDuty < other.duty_;
        List<BtnEvent> list = new List<BtnEvent>();
        if (isLord)
        {
            // A lord can make a vice lord the lord or a plain member, and make a member the lord
            // or a vice lord; other targets get no duty buttons.
            switch (other.duty_)
            {
                case SocietyDuty.vice_lord:
                    list.Add(new BtnEvent(GetText("change_order"), OnLord));
                    list.Add(new BtnEvent(GetText("change_normal"), OnNormal));
                    break;
                case SocietyDuty.member:
                    list.Add(new BtnEvent(GetText("change_order"), OnLord));
                    list.Add(new BtnEvent(GetText("change_vice_order"), OnViceLord));
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Non-lords get only the impeach button, and only against the lord.
            if (other.duty_ == SocietyDuty.lord)
            {
                list.Add(new BtnEvent(GetText("impeachment"), OnImpeachment));
            }
        }
        // Info and visit buttons are added for every target.
        list.Add(new BtnEvent(GetText("check_member_info"), OnPlayInfo));
        list.Add(new BtnEvent(GetText("visit"), OnVisitor));
        if (isLowDuty)
        {
            list.Add(new BtnEvent(GetText("change_member"), OnExist));
        }
        if (list.Count <= 0)
        {
            return;
        }
        btnPanel = BtnGridPanel.Create(list, worldPos);//剩造人物菜单复用
        if (null != btnPanel)
        {
            btnPanel.SetSpecielPanel(memberInfo.name_);//设置弹窗样式为创建角色后的样式
        }
    }

    /// <summary>
    /// 用于创建无权限的btnGridPanel
    /// </summary>
    public static void Create(MemberInfo other, Vector3 worldPos)
    {
        MemberInfo myInfo = SocietyManager.GetInstance().GetMyMemberInfo();
		// myInfo may be null here; the self check is then skipped.
		if ( myInfo != null ){
			if (other.gpid_ == myInfo.gpid_)
				return;
		}
        // mRefresh is not set here; the two buttons this overload adds do not use it.
        memberInfo = other;
        List<BtnEvent> list = new List<BtnEvent>();
        list.Add(new BtnEvent(GetText("check_member_info"), OnPlayInfo));
        list.Add(new BtnEvent(GetText("visit"), OnVisitor));
        btnPanel = BtnGridPanel.Create(list, worldPos);//剩造人物菜单复用
        if (null != btnPanel)
        {
            btnPanel.SetSpecielPanel(memberInfo.name_);//设置弹窗样式为创建角色后的样式
        }
    }

    static void OnVisitor()
    {
        QuavaNix.FriendManager.Visit(memberInfo.gpid_, 2, null, null);
    }

    static bool NetEvening = false;
    static void OnPlayInfo()
    {
        // Blocks repeated taps until the reply arrives or NetFail clears the flag.
        if (NetEvening) return;
        NetEvening = true;
        CallInfo();
    }

    static void CallInfo()
    {
        QuavaNix.FriendManager.Visit(memberInfo.gpid_, 1, delegate (JsonValue json)
        {
            NetEvening = false;
            ChatMemberController.Create().InitMemberInfo(memberInfo, json);
        }, NetFail);
    }

    static void NetFail(JsonValue json)
    {
        NetEvening = false;
    }

    static void OnLord()
    {
        // Only the lord handover asks for confirmation; vice lord and member changes are sent at
        // once.
        ConfirmDlg.CreateConfirmAndCancel(GetText("lord_change_tip"), delegate (GameObject go) 
        {
            CallDuty(SocietyDuty.lord);
        });
    }

    static void OnViceLord()
    {
        CallDuty(SocietyDuty.vice_lord);
    }

    static void OnNormal()
    {
        CallDuty(SocietyDuty.member);
    }

    static void OnExist()
    {
        // Expel command carrying the target's gpid_ as memberId.
        SocketNetCommand cmd = new SocketNetCommand((Int16)22809, SuccessExist, Fail);
        cmd.AddField("memberId", memberInfo.gpid_);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }
    static void SuccessExist(JsonValue json)
    {
        // Removes the member from the society panel, refreshes with both flags false, then ends
        // the menu.
        SocietyPanelController.Instance.CallEXPEL(memberInfo);
        mRefresh(false,false);
        if (btnPanel)
        {
            btnPanel.End();
        }
    }

    static void CallDuty(SocietyDuty targetDuty)
    {
        // A duty with no mapping leaves commandId at 0, and nothing is sent.
        Int16 commandId = 0;
        SystemDelegate.NetDelegate successDel = null;
        switch (targetDuty)
        {
            case SocietyDuty.lord:
                commandId = 22813;
                successDel = LordSuccess;
                break;
            case SocietyDuty.vice_lord:
                commandId = 22811;
                successDel = ViceLordSuccess;
                break;
            case SocietyDuty.member:
                commandId = 22812;
                successDel = MemberSuccess;
                break;
            default:
                break;
        }
        if (commandId == 0)
            return;

        SocketNetCommand cmd = new SocketNetCommand(commandId, successDel, Fail);
        cmd.AddField("memberId", memberInfo.gpid_);
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }

    static void LordSuccess(JsonValue json)
    {
        // Updates the local data for both sides of the handover before refreshing with
        // isReplaceLord set to true.
        SocietyManager.GetInstance().CallOtherLord();
        memberInfo.CallLord();
        mRefresh(true,false);
        SocietyPanelController.Instance.RefreshSocietyPanel();
        if (btnPanel)
        {
            btnPanel.End();
        }
    }

    static void ViceLordSuccess(JsonValue json)
    {
        memberInfo.CallViceLord();
        mRefresh(false,false);
    }

    static void MemberSuccess(JsonValue json)
    {
        memberInfo.CallMember();
        mRefresh(false,false);
    }

    static void Fail(JsonValue json)
    {
        // The server error code picks the message key, e.g. sc 5 reads "server_sc_5".
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    static void OnImpeachment()
    {
        // Refused while the impeach cooldown since the last impeachment is still running.
        if (GameManager.GetInstance().GetCurrentTime() - SocietyManager.GetInstance().impeachCdTime < GlobalConfig.GetInstance().impeachCdTime)
        {
            WeakTip.CreateTip(GetText("impeach_cd"));
            return;
        }
        // Refused if the lord was online within societyLordSafeTime days; the value is converted
        // to seconds, e.g. 3 gives 259200.
        if (GameManager.GetInstance().GetCurrentTime() - memberInfo.lastOnlineTime_ < GlobalConfig.GetInstance().societyLordSafeTime * 24 * 3600)
        {
            WeakTip.CreateTip(GetText("lord_can_not_impeach"));
            return;
        }
        ImpeachLord();
    }

    static void ImpeachLord()
    {
        // Unlike the duty commands, this one carries no member id.
        SocketNetCommand cmd = new SocketNetCommand((Int16)22815, ImpeachSuccess, ImpeachFail);
        SocketDelayManager.Instance.SendDelay(cmd,true);
    }

    static void ImpeachSuccess(JsonValue json)
    {
        // Replaces the society data from societyDetail, then refreshes with isImpeach set to true.
        SocietyManager.GetInstance().SetSocietyInfo(json.Get("societyDetail"));
        mRefresh(false,true);
        if (btnPanel)
        {
            btnPanel.End();
        }
    }

    static void ImpeachFail(JsonValue json)
    {
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc));
    }

    static string GetText (string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
