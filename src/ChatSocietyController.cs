/*
 * Society chat tab: shows a join prompt when the player has no society, otherwise the society item
 * and the message list with the newest at the top. The list reads ChatManager's society list live.
 * RefreshList refills the rows, and AddChatItems inserts new entries at the top when ChatManager
 * broadcasts add_society_chat. Listeners are re-registered on each Init and removed on destroy.
 */
using System.Collections;

using System.Collections.Generic;




using UnityEngine;



public class ChatSocietyController : MonoBehaviour

{

    private List<ChatInfo> infos { get { return ChatManager.GetInstance().GetSocietyChatList(); } }

    public UITable mParent;

    public GameObject mChild;

    public SocietyItemController mSocietyItem;

    public ChatSendController mSendPanel;

    public GameObject mHasPanel;

    public GameObject mNotPanel;

    public GameObject mSendBtn;

    /// <summary>

    /// 加入无疆按钮

    /// </summary>

    public GameObject mJoinSocietyBtn;

    public UILabel mJoinSocietyBtnLab;

    public UILabel mJoinSocietyLab;



    private ChatPanelController mControl;

    /// <summary>

    /// 初始化

    /// </summary>

    public void Init(ChatPanelController control)

    {

        mControl = control;



        bool isHas = SocietyManager.HasSociety();

        mSendBtn.SetActive(isHas);

        mHasPanel.SetActive(isHas);

        mNotPanel.SetActive(!isHas);

        mSocietyItem.gameObject.SetActive(isHas);



        mJoinSocietyBtnLab.text = GetText("join_lab");

        mJoinSocietyLab.text = GetText("pls_join_society");



        UIEventListener.Get(mJoinSocietyBtn).onClick = OnGoSociety;

        UIEventListener.Get(mSendBtn).onClick = OnSend;



        mSocietyItem.Init(SocietyManager.GetInstance().GetSocietyInfo(), 0, false);



        // Removed before adding, so repeated Init calls, one per tab change, keep one registration
        // each.
        MessageManager.Instance.RemoveListener(ChatType.SocietyChat, RefreshData);

        EventNotificationCenter.GetInstance().RemoveListener<int>

            ("add_society_chat", AddChatItems);



        MessageManager.Instance.AddListener(ChatType.SocietyChat, RefreshData);

        EventNotificationCenter.GetInstance().AddListener<int>

            ("add_society_chat", AddChatItems);

        RefreshList();



    }

    private void OnGoSociety(GameObject go)

    {

        SocietyPanelController.Create();

        mControl.GetComponent<UIComponent>().End();

    }

    private void OnSend(GameObject go)

    {

        mSendPanel.Init(RefreshData, ChatType.SocietyChat);

    }

    private void RefreshData(JsonValue json)

    {

        RefreshList();

    }





    /// <summary>
    /// Row controls in display order, with index 0 showing the newest entry.
    /// </summary>
    private List<ChatItem> mItemControls = new List<ChatItem>();

    /// <summary>

    /// 刷新显示

    /// </summary>

    private void RefreshList()

    {

        int index = 0;

        // Walks the list from its end, which holds the newest entry. Existing rows are reused by
        // position, and new rows are created only past the current count; for example, with 3
        // entries, infos[2] fills row 0 and infos[0] fills row 2.
        for (int i = infos.Count - 1; i >= 0; i--)

        {

            if (mItemControls.Count > index)

            {

                mItemControls[index].Init(infos[i]);

            }

            else

            {

                GameObject go = NGUITools.AddChild(mParent.gameObject, mChild);

                ChatItem control = go.GetComponent<ChatItem>();

                control.name = i + "";

                control.Init(infos[i]);

                mItemControls.Add(control);

            }

            index++;

        }

        GameManager.GetInstance().StartCoroutine(Reposition());

    }

    private void AddChatItems(int num)

    {

        // Entries added last sit at the end of the list, and each is inserted at the top in turn,
        // so the newest ends up first. With 10 entries and num 2, infos[8] then infos[9] go in,
        // leaving 9 above 8 at the top.
        int start = infos.Count - num;

        for (int i = start; i < infos.Count; i++)

        {

            int count = mItemControls.Count;

            // When the row count has reached the limit, the bottom row, which is the oldest, is
            // destroyed before the new one is inserted.
            if (count >= GlobalConfig.GetInstance().societyChatCount)

            {

                DestroyImmediate(mItemControls[count - 1].gameObject);

                mItemControls.RemoveAt(count - 1);

            }



            GameObject go = NGUITools.AddChild(mParent.gameObject, mChild);

            go.transform.SetAsFirstSibling();

            ChatItem control = go.GetComponent<ChatItem>();

            control.Init(infos[i]);

            mItemControls.Insert(0, control);

        }

        GameManager.GetInstance().StartCoroutine(Reposition());

    }

    /// <summary>
    /// Runs on GameManager and waits for the end of the frame so new rows are in place before the
    /// table lays them out; the null check covers a table destroyed in the meantime.
    /// </summary>
    private IEnumerator Reposition()

    {

        yield return new WaitForEndOfFrame();

        if (mParent != null)

        {

            mParent.Reposition();

        }

    }



    private string GetText(string key)

    {

        return LanguageManager.GetInstance().GetText(key);

    }

    private void OnDestroy()

    {

        MessageManager.Instance.RemoveListener(ChatType.SocietyChat, RefreshData);

        EventNotificationCenter.GetInstance().RemoveListener<int>

            ("add_society_chat", AddChatItems);

    }

}
