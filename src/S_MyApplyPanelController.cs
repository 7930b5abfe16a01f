/*
 * Lists the societies the player has applied to. Init sends one request, and the reply replaces
 * mSearchList and rebuilds one S_SearchChild row per society. Each row receives this panel, so a
 * successful cancel on a row calls Init and reloads the list. With no entries, the empty notice is
 * shown in place of the background.
 */
using UnityEngine;
using System.Collections.Generic;

public class S_MyApplyPanelController : MonoBehaviour
{
    public GameObject mChild;
    public UIGrid mParent;
    List<SocietyInfo> mSearchList = new List<SocietyInfo>();
    bool NetEvening = false;
    public SocietyPanelController mControl;
    public GameObject noneObj;
    public UILabel noneLabel;
    public GameObject bg;

    public void Init()
    {
        CallMyApply();
    }

    void CallMyApply()
    {
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.myApplyList, MyApplySuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command);
    }

    void MyApplySuccess(JsonValue json)
    {
        NetEvening = false;
        mSearchList.Clear();
        for (int i = 0; i < json.Get(JsonFieldDefine.applyInfo).GetLength(); i++)
        {
            mSearchList.Add(new SocietyInfo(json.Get(JsonFieldDefine.applyInfo).Get(i)));
        }
        RefreshList();
        // applyCount is set from the number of returned applications, whereas the other society
        // panels read the applySocietyCount field.
        SocietyManager.GetInstance().applyCount = json.Get(JsonFieldDefine.applyInfo).GetLength();
    }

    void Fail(JsonValue json)
    {
        NetEvening = false;
        int sc = json.Get(JsonFieldDefine.sc).GetInt();
        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText("server_sc_" + sc), null, null);
        mControl.ClosePanel();
    }

    void RefreshList()
    {
        NGUIUtility.ClearChildren(mParent.gameObject);
        for (int i = 0; i < mSearchList.Count; i++)
        {
            GameObject ins = NGUITools.AddChild(mParent.gameObject, mChild);
            S_SearchChild ctrl = ins.GetComponent<S_SearchChild>();
            ctrl.Init(mSearchList[i], this);
        }
        mParent.Reposition();
        // An empty list shows the no_myApple text and hides the background; any entry reverses
        // both.
        if (mSearchList.Count == 0)
        {
            noneLabel.text = LanguageManager.GetInstance().GetText("no_myApple");
            noneObj.SetActive(true);
            bg.SetActive(false);
        }
        else
        {
            bg.SetActive(true);
            noneObj.SetActive(false);
        }
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
