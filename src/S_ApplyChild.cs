/*
 * One row of the pending join-request list. Init fills the labels from a MemberInfo and wires the
 * agree and refuse buttons. A click sends an audit request for that member. On success the
 * decision is recorded and the buttons are replaced by a result label; on failure an error dialog
 * is shown. NetEvening stays true while a request is in flight.
 */
using UnityEngine;

public class S_ApplyChild : MonoBehaviour {
    public UILabel mName;
    public UILabel mNameFin;
    public UILabel mResult;
    public GameObject mAgreeBtn;
    public GameObject mRefuseBtn;
    public UILabel mLevel;

    private bool NetEvening = false;
    private MemberInfo mInfo;
    private bool mAgree;
    /// <summary>
    /// Position of this row in the parent list; it is passed to MemberInfo.AgreeMember on success.
    /// </summary>
    private int mIndex;

    public void Init(MemberInfo info, int index) {
        mInfo = info;
        mIndex = index;
        mResult.text = string.Empty;
        mName.text = info.name_.ToString();
        mLevel.text = info.level_.ToString();
        mNameFin.text = GetText("society_apply_fin");
        mAgreeBtn.GetComponentInChildren<UILabel>().text = GetText("agree_lab");
        mRefuseBtn.GetComponentInChildren<UILabel>().text = GetText("refuse_lab");
        UIEventListener.Get(mAgreeBtn).onClick = OnAgree;
        UIEventListener.Get(mRefuseBtn).onClick = OnRefuse;
    }

    private void OnRefuse(GameObject go) {
        mAgree = false;
        CallAgree(mAgree);
    }

    private void OnAgree(GameObject go) {
        mAgree = true;
        CallAgree(mAgree);
    }

    private void CallAgree(bool agree) {
        // Drops the click while an earlier request is still unanswered; both reply handlers clear
        // the flag.
        if (NetEvening)
            return;

        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)(NetProtocol.AUDIT_MEMBER), AgreeSuccess, Fail);
        command.AddField("memberId", mInfo.gpid_);
        // The type field comes from mAgree, which the click handler sets just before the call: 2
        // for agree, 1 for refuse.
        command.AddField("type", mAgree ? 2 : 1);
        SocketDelayManager.Instance.SendDelay(command, true);
    }

    private void AgreeSuccess(JsonValue json) {
        NetEvening = false;
        mInfo.AgreeMember(mAgree, mIndex);
        RefreshUI(mAgree);
    }

    private void RefreshUI(bool mAgree) {
        mResult.text = mAgree ? GetText("agree_lab") : GetText("refuse_lab");

        mAgreeBtn.SetActive(false);
        mRefuseBtn.SetActive(false);
    }

    private void Fail(JsonValue json) {
        NetEvening = false;
        int sc = json.Get("sc").GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
    }

    private string GetText(string key) {
        return LanguageManager.GetInstance().GetText(key);
    }
}
