/*
 * One society row, used by both the search panel and the my-application panel. Start hooks the row
 * click to open the check panel for that society. When the prefab has a cancel button, Start also
 * hooks it to withdraw the application and sets all of its labels to the cancel text. Init must
 * run before any click, since both handlers read mInfo.
 */
using UnityEngine;

public class S_SearchChild : MonoBehaviour
{
    public LogoItemController mLogo;
    public SocietyItemController mSocietyItem;
    public GameObject mCheckPanel;
    public GameObject mBackObj;

    public GameObject mCancelBnt;

    bool NetEvening = false;
    SocietyInfo mInfo = null;
    S_MyApplyPanelController mController = null;

    void Start()
    {
        UIEventListener.Get(gameObject).onClick = OnCheck;
        if (mCancelBnt != null)
        {
            UIEventListener.Get(mCancelBnt).onClick = OnCancel;
            UILabel[] labels = mCancelBnt.GetComponentsInChildren<UILabel>();
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i].text = LanguageManager.GetInstance().GetText("cancel_lab");
            }
        }
    }

    /// <summary>
    /// Only the my-application panel passes tController; when it is null, a successful cancel still
    /// updates applyCount but reloads nothing.
    /// </summary>
    public void Init(SocietyInfo info, S_MyApplyPanelController tController = null)
    {
        mInfo = info;
        mController = tController;
        // Passing true shows the member count against maxSocietyMemberCount instead of as a
        // labelled number.
        mSocietyItem.Init(mInfo, mInfo.memberCount, true);
        mLogo.Init(info.logoInfo, 0.6f);
    }

    void OnCheck(GameObject go)
    {
        mCheckPanel.SetActive(true);
        S_CheckPanelController ctrl = mCheckPanel.GetComponent<S_CheckPanelController>();
        ctrl.Init(mInfo.societyId, mBackObj, false);
    }

    void OnCancel(GameObject go)
    {
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.cancelApply, CancelSuccess, Fail);
        command.AddField(JsonFieldDefine.societyId, mInfo.societyId);
        SocketDelayManager.Instance.SendDelay(command);
    }

    /// <summary>
    /// Takes applyCount from the reply, then asks the owning panel, if any, to request its list
    /// again.
    /// </summary>
    void CancelSuccess(JsonValue json)
    {
        SocietyManager.GetInstance().applyCount = json.Get(JsonFieldDefine.applySocietyCount).GetInt();
        if (mController != null)
        {
            mController.Init();
        }
    }

    /// <summary>
    /// For the forbidJoinSociety code only the error dialog appears; any other code also closes the
    /// whole society panel through its static Instance.
    /// </summary>
    void Fail(JsonValue json)
    {
        NetEvening = false;
        int sc = json.Get(JsonFieldDefine.sc).GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null);
        if (sc == ErrorCode.forbidJoinSociety)
        {
            return;
        }
        SocietyPanelController.Instance.ClosePanel();
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
