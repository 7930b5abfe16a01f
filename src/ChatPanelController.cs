/*
 * Hosts the chat window with a world tab and a society tab, each of which fills its own controller
 * when its toggle changes. While the window exists it polls the server for chat through
 * ChatManager at a configured interval. ShowDetail fetches a player preview and opens a
 * ChatMemberController for it.
 */
using System;


using System.Collections;

using System.Collections.Generic;


using UnityEngine;



public class ChatPanelController : MonoBehaviour

{

    private const string PREFAB_PATH = "GuiPrefab/Chat/Chat";

    public static ChatPanelController Instance;

    /// <summary>

    /// 获得实例

    /// </summary>

    public static ChatPanelController Create()

    {

        GameObject go = UnityEngine.Object.Instantiate(Resources.Load(PREFAB_PATH)) as GameObject;

        NGUIUtility.SetParent(go, UIManager.GetInstance().GetUIAnchor());

        ChatPanelController control = go.GetComponent<ChatPanelController>();

        control.Init();

        return control;

    }

    /// <summary>

    /// 界面初始化

    /// </summary>

    private void Init()

    {

        // The static Instance points at the most recently created panel.
        Instance = this;



        UILabel[] worldLab = mW_Tog.GetComponentsInChildren<UILabel>(true);

        UILabel[] societyLab = mS_Tog.GetComponentsInChildren<UILabel>(true);



        // Each toggle needs at least two child labels, and both get the same text.
        worldLab[0].text = worldLab[1].text = GetText("world_lab");

        societyLab[0].text = societyLab[1].text = GetText("building_name_-4");



        mW_Chat.gameObject.SetActive(false);

        mS_Chat.gameObject.SetActive(false);



        EventDelegate.Add(mW_Tog.onChange, OnWorld);

        EventDelegate.Add(mS_Tog.onChange, OnSociety);



        for (int i = 0; i < mCloseBtns.Length; i++)

        {

            UIEventListener.Get(mCloseBtns[i]).onClick = OnClose;

        }

        mW_Tog.value = true;



        StartCoroutine(ChatRevSync());

    }

    /// <summary>

    /// 聊天模块，定时发送请求

    /// </summary>

    private IEnumerator ChatRevSync()

    {

        // The interval is read once, so later config changes do not affect a running loop. The
        // first poll waits one frame, then polls repeat until the coroutine stops with this
        // object.
        float requestInterval = GlobalConfig.GetInstance().chatRequestInterval;



        yield return 1;

        while (true)

        {

            ChatManager.GetInstance().CallRevChat();

            yield return new WaitForSeconds(requestInterval);

        }

    }

    /// <summary>

    /// 聊天UI

    /// </summary>

    public ChatWorldController mW_Chat;

    public ChatSocietyController mS_Chat;



    public UIToggle mW_Tog;

    public UIToggle mS_Tog;

    public GameObject[] mCloseBtns;



    private bool NetEvening;

    public void ShowDetail(ChatInfo info)

    {

        // The target is stored even while a request is pending, so the reply opens the card for
        // the latest entry tapped. NetEvening allows one request at a time, and both success and
        // failure clear it.
        mTargetInfo = info;

        if (NetEvening) return;

        NetEvening = true;

        CallInfo();

    }



    private ChatInfo mTargetInfo;

    private void CallInfo()

    {

        QuavaNix.FriendManager.Visit(mTargetInfo.gpId_, VisitFriSociType.preview, delegate(JsonValue json)

        {

            NetEvening = false;

            ChatMemberController.Create().InitChatInfo(mTargetInfo, json);           

        }, NetFail);

    }

    private void NetFail(JsonValue json)

    {

        NetEvening = false;

    }



    private void OnClose(GameObject go)

    {

        GetComponent<UIComponent>().End();

    }

    /// <summary>

    /// 点击世界打开

    /// </summary>

    private void OnWorld()

    {

        mW_Chat.Init();

    }

    /// <summary>

    /// 点击无疆打开

    /// </summary>

    private void OnSociety()

    {

        mS_Chat.Init(this);



    }

    private string GetText(string key)

    {

        return LanguageManager.GetInstance().GetText(key);

    }

}
