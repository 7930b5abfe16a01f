/*
 * Shows the list of players asking to join. Init empties the grid and the cached list, then
 * requests the applications from the server. Each entry in the reply becomes a MemberInfo, and
 * RefreshList creates one S_ApplyChild row per entry, passing its list index. A failed request
 * shows the server error and closes the whole panel through mControl.
 */
using System.Collections.Generic;
using UnityEngine;

public class S_ApplyPanelController : MonoBehaviour {
    public GameObject mChild;
    public UIGrid mParent;
    public GameObject mNotApplyObj;

    private bool NetEvening = false;
    private List<MemberInfo> mMemberList = new List<MemberInfo>();

    /// <summary>
    /// 社团控制器
    /// </summary>
    public SocietyPanelController mControl;

    public void Init() {
        NGUIUtility.ClearChildren(mParent.gameObject, 0);
        mMemberList.Clear();
        CallMemberApply();
    }

    private void RefreshList() {
        // With no entries the placeholder message is shown instead. Rows are only added here and
        // never cleared, so the grid must be cleared before each load, as Init does.
        if (mMemberList.Count <= 0) {
            mNotApplyObj.SetActive(true);
            mNotApplyObj.GetComponentInChildren<UILabel>(true).text = GetText("society_not_apply");
        }
        else {
            mNotApplyObj.SetActive(false);
        }
        for (int i = 0; i < mMemberList.Count; i++) {
            GameObject socialChild = NGUITools.AddChild(mParent.gameObject, mChild);
            socialChild.GetComponent<S_ApplyChild>().Init(mMemberList[i], i);
        }
        mParent.Reposition();
    }

    private void CallMemberApply() {
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)NetProtocol.LOAD_APPLY, MemberSuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void MemberSuccess(JsonValue json) {
        NetEvening = false;
        // Appends to mMemberList, which Init cleared just before sending the request.
        for (int i = 0; i < json.Get("applyInfo").GetLength(); i++) {
            mMemberList.Add(new MemberInfo(json.Get("applyInfo").Get(i)));
        }
        RefreshList();
    }

    private void Fail(JsonValue json) {
        NetEvening = false;
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
        mControl.ClosePanel();
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
