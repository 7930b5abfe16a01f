/*
 * Finds societies to join. With no search text it requests the hot list; otherwise it searches by
 * name. Both replies go through one success handler that fills mSearchList and redraws the rows.
 * NetEvening allows one request at a time, and searchTxt holds the last name searched, so
 * repeating the same name sends nothing. After each redraw the scroll view is reset one frame
 * later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class S_SearchPanelController : MonoBehaviour
{
    public GameObject mChild;
    public UIScrollView mScrollView;
    public UIGrid mParent;
    public UIInput mSearchInput;
    public UILabel mSearchDefault;
    public GameObject mSearchBtn;
    List<SocietyInfo> mSearchList = new List<SocietyInfo>();
    bool NetEvening = false;
    public SocietyPanelController mControl;
    string searchTxt = string.Empty;

    public void Init()
    {
        mSearchDefault.text = GetText("please_input_society_name");
        // Loads the recommended list once, before the search button is hooked.
        OnSearch(null);
        UIEventListener.Get(mSearchBtn).onClick = OnSearch;
    }

    void OnSearch(GameObject go)
    {
        // The trimmed text is written back, so the field itself loses leading and trailing spaces.
        mSearchInput.value = mSearchInput.value.Trim();
        // The branch depends on the default label: while its text still equals the prompt, the hot
        // list is requested and searchTxt is cleared, so the next typed name is always sent.
        if (mSearchDefault.text == GetText("please_input_society_name"))
        {
            searchTxt = string.Empty;
            CallRecommand();
        }
        else
        {
            // A name equal to the last one sent returns here; searching abc twice in a row sends
            // only one request.
            if (searchTxt == mSearchInput.value)
                return;

            CallSearch(mSearchInput.value);
        }
    }

    void CallRecommand()
    {
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.getHotSocietyList, SearchOrRecommandSuccess, Fail);
        SocketDelayManager.Instance.SendDelay(command);
    }

    void CallSearch(string name)
    {
        if (NetEvening)
        {
            return;
        }
        NetEvening = true;
        // searchTxt is set before any reply, so a failed search still counts as the last name.
        searchTxt = name;
        SocketNetCommand command = new SocketNetCommand((short)SocietyDefins.searchSocietyByName, SearchOrRecommandSuccess, Fail);
        command.AddField(JsonFieldDefine.name, name);
        SocketDelayManager.Instance.SendDelay(command);
        // Redraws the current list straight away, before the reply arrives; the success handler
        // redraws again with the new results.
        RefreshList();
    }

    void SearchOrRecommandSuccess(JsonValue json)
    {
        NetEvening = false;
        mSearchList.Clear();
        for (int i = 0; i < json.Get(JsonFieldDefine.societyInfo).GetLength(); i++)
        {
            mSearchList.Add(new SocietyInfo(json.Get(JsonFieldDefine.societyInfo).Get(i)));
        }
        RefreshList();
        SocietyManager.GetInstance().applyCount = json.Get(JsonFieldDefine.applySocietyCount).GetInt();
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
            ctrl.Init(mSearchList[i]);
        }
        mParent.Reposition();
        StartCoroutine(DelayResetScrollView());
    }

    /// <summary>
    /// yield return 1 waits one frame, so ResetPosition runs a frame after the rows were added and
    /// the grid was repositioned.
    /// </summary>
    IEnumerator DelayResetScrollView()
    {
        yield return 1;
        mScrollView.ResetPosition();
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }
}
