/*
 * Shows the world chat channel as a table of ChatItem rows, newest on top, with the player's name
 * and level beside an input button. Init wires the button and subscribes full refreshes
 * (RefreshData to RefreshList) and incremental "add_world_chat" events (AddChatItems), and
 * OnDestroy removes both subscriptions. mItemControls mirrors the table's top-to-bottom row order,
 * and each change ends with a deferred Reposition.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ChatWorldController : MonoBehaviour
{
    public UITable mParent;
    public GameObject mChild;

    public GameObject mInputBtn;
    public ChatSendController mSendControl;
    public UILabel mName;
    public UILabel mLv;

    private List<ChatItem> mItemControls = new List<ChatItem>();

    bool NetEvening = false;
    /// <summary>
    /// Read from ChatManager on every access, so loop bounds always see the current list.
    /// </summary>
    List<ChatInfo> infos { get { return ChatManager.GetInstance().GetWorldChatList(); } }

    public void Init()
    {
        mInputBtn.SetActive(true);

        mName.text = PlayerInfo.GetInstance().GetName();
        mLv.text = GlobalFormat.GetDot(GetText("lv_lab"), PlayerInfo.GetInstance().GetLevel() + string.Empty);

        UIEventListener.Get(mInputBtn).onClick = OnInput;

#region Add Event
        // Removing first keeps a repeated Init from registering each handler twice.
        MessageManager.Instance.RemoveListener(ChatType.WorldChat, RefreshData);
        EventNotificationCenter.GetInstance().RemoveListener<int>("add_world_chat", AddChatItems);

        MessageManager.Instance.AddListener(ChatType.WorldChat, RefreshData);
        EventNotificationCenter.GetInstance().AddListener<int>("add_world_chat", AddChatItems);
#endregion

        RefreshList();
    }

    void OnInput(GameObject go)
    {
        mSendControl.Init(RefreshData, ChatType.WorldChat);
    }

    void RefreshList()
    {
        int index = 0;
        // Walks backwards so the last entry fills row 0, reusing existing rows and instantiating
        // only the missing ones.
        for (int i = infos.Count - 1; i >= 0; i--)
        {
            if (mItemControls.Count > index)
            {
                mItemControls[index].Init(infos[i]);
            }
            else
            {
                GameObject obj = NGUITools.AddChild(mParent.gameObject, mChild);
                ChatItem item = obj.GetComponent<ChatItem>();
                obj.name = i + "";
                item.Init(infos[i]);
                mItemControls.Add(item);
            }
            index++;
        }

        GameManager.GetInstance().StartCoroutine(Reposition());
    }

    void AddChatItems(int num)
    {
        // With 10 entries and num 2, entries 8 then 9 are each put on top, leaving entry 9 in row
        // 0 as RefreshList would.
        int index = infos.Count - num;
        for (int i = index; i < infos.Count; i++)
        {
            int itemNum = mItemControls.Count;
            // At the cap, the bottom row is destroyed immediately so it is gone before the table
            // repositions.
            if (itemNum >= GlobalConfig.GetInstance().worldChatCount)
            {
                DestroyImmediate(mItemControls[itemNum - 1].gameObject);
                mItemControls.RemoveAt(itemNum - 1);
            }
            GameObject obj = NGUITools.AddChild(mParent.gameObject, mChild);
            obj.transform.SetAsFirstSibling();
            ChatItem item = obj.GetComponent<ChatItem>();
            item.Init(infos[i]);
            mItemControls.Insert(0, item);
        }

        GameManager.GetInstance().StartCoroutine(Reposition());
    }

    IEnumerator Reposition()
    {
        // Waiting lets rows added this frame exist before the table arranges them.
        yield return new WaitForEndOfFrame();

        if (mParent != null)
        {
            mParent.Reposition();
        }
    }

    string GetText(string key)
    {
        return LanguageManager.GetInstance().GetText(key);
    }

    void RefreshData(JsonValue json)
    {
        RefreshList();
    }

    void OnDestroy()
    {
        MessageManager.Instance.RemoveListener(ChatType.WorldChat, RefreshData);
        EventNotificationCenter.GetInstance().RemoveListener<int>("add_world_chat", AddChatItems);
    }
}
