/*
 * Keeps the local player's world, society and festival chat lists. It fills them from a per-player
 * record saved on the device and from server polls, and writes the world and society lists back
 * after each change. A fetch_player_info event sets the translation language, reloads the saved
 * record and sends the first poll. Each poll reply goes through LoadChat, which sorts entries into
 * the lists with AddChat, hands every other entry to MessageManager, and broadcasts add_world_chat
 * or add_society_chat with the number added. MessageManager calls back here for mainline and
 * society-join messages, which update mainline, society and championship state.
 */
using UnityEngine;


using System;

using System.Text;

using System.Collections;

using System.Collections.Generic;



/// <summary>
/// Lazily created singleton. The three lists are returned by reference, so callers see later
/// additions and trims without asking again.
/// </summary>
public class ChatManager : BaseManager, IBaseManager

{

    private static ChatManager instance;

    /// <summary>
    /// Translation language passed to every ChatInfo built from server or saved data. It is set
    /// only in NetLoadInfo, so it stays null until fetch_player_info has fired.
    /// </summary>
    private string curLang;



    /// <summary>
    /// The world and society lists run oldest first: new entries are appended, and the entry at
    /// index 0 is dropped once the count reaches the configured limit.
    /// </summary>
    private List<ChatInfo> mWorldChatList = new List<ChatInfo>();

    private List<ChatInfo> mSocietyChatList = new List<ChatInfo>();

    /// <summary>
    /// Festival entries are only appended, never trimmed, and SaveChatRecord does not write them;
    /// ClearData is the place shown that empties this list.
    /// </summary>
    private List<ChatInfo> mFestivalList = new List<ChatInfo>();

    public List<string> reportGpIds = new List<string>();

    public List<string> shieldGpIds = new List<string>();

    public static ChatManager GetInstance()

    {

        if (instance == null)

        {

            instance = new ChatManager();

        }

        return instance;

    }

    public List<ChatInfo> GetFestivalList()

    {

        return mFestivalList;

    }

    public List<ChatInfo> GetWorldChatList()

    {

        return mWorldChatList;

    }

    public List<ChatInfo> GetSocietyChatList()

    {

        return mSocietyChatList;

    }

    public override void Clear()

    {

    

    }

    /// <summary>
    /// Empties all three lists in memory; the saved record stays as it is until the next
    /// SaveChatRecord.
    /// </summary>
    public override void ClearData()

    {

        mWorldChatList.Clear();

        mSocietyChatList.Clear();

        mFestivalList.Clear();

    }

    /// <summary>
    /// Each listener is removed before it is added, so running Init again leaves one registration
    /// instead of two.
    /// </summary>
    public override IEnumerator Init()

    {

        EventNotificationCenter.GetInstance().RemoveListener<JsonValue>

            ("fetch_player_info", NetLoadInfo);

        EventNotificationCenter.GetInstance().AddListener<JsonValue>

            ("fetch_player_info", NetLoadInfo);



        MessageManager.Instance.RemoveListener(ChatType.MainlineMsg, ReFreshMainLine);

        MessageManager.Instance.RemoveListener(ChatType.SocietyJoin, ReFreshSociety);



        MessageManager.Instance.AddListener(ChatType.MainlineMsg, ReFreshMainLine);

        MessageManager.Instance.AddListener(ChatType.SocietyJoin, ReFreshSociety);



        yield return 0;



    }

    void ReFreshMainLine(JsonValue chatData)

    {

        // Each field is applied only when present, so a message may carry the mainline id, the
        // target value, both or neither.
        if (chatData.Get("mainlineId") != null)

        {

            MainLineManager.SetCurMainline(chatData.Get("mainlineId").GetInt());

        }

        if (chatData.Get("mainlineValue") != null)

        {

            MainLineManager.SetCurMainlineTarget(chatData.Get("mainlineValue").GetInt());

        }

    }

    void ReFreshSociety(JsonValue chatData)

    {

        // When a society detail is present, the player's society info is replaced. Then op picks
        // the tip: 1 joined, 2 made vice lord, 3 lost vice lord, 4 made lord. Any other op value
        // refreshes the panel but shows no tip.
        if (!chatData.Get("societyDetail").IsNull())

        {

            SocietyManager.GetInstance().SetSocietyInfo(

                chatData.Get("societyDetail"));

            if (!chatData.Get("op").IsNull())

            {

                if (SocietyPanelController.Instance != null)

                {

                    SocietyPanelController.Instance.RefreshSocietyPanel();

                }

                int op = chatData.Get("op").GetInt();

                if (op == 1)

                {

                    WeakTip.CreateTip(TipOffset.Center,

                        LanguageManager.GetInstance().GetText("you_join_societyed"));

                }

                else if (op == 2)

                {

                    WeakTip.CreateTip(TipOffset.Center,

                        LanguageManager.GetInstance().GetText("you_get_vice_lords"));

                }

                else if (op == 3)

                {

                    WeakTip.CreateTip(TipOffset.Center,

                        LanguageManager.GetInstance().GetText("you_loss_vice_lords"));

                }

                else if (op == 4)

                {

                    WeakTip.CreateTip(TipOffset.Center,

                        LanguageManager.GetInstance().GetText("you_get_lord"));

                }

            }

        }

        else if (!chatData.Get("societyId").IsNull() && chatData.Get("societyId").GetString() == string.Empty)

        {

            // A present but empty societyId with no detail means the player has left the society:
            // society state is reset, any open society panel is closed and a tip is shown.
            SocietyManager.GetInstance().CallExist(0);



            if (SocietyPanelController.Instance != null)

            {

                SocietyPanelController.Instance.ClosePanel();

            }

            WeakTip.CreateTip(LanguageManager.GetInstance().GetText("you_out_societyed"));

        }

        // The championship fields are checked independently of the society branch, and MainUIShow
        // runs on every society-join message, even one with neither field.
        if (!chatData.Get("championshipInfo").IsNull())

        {

            MedicalShipManager.GetInstance().SetChampionshipInfo(chatData);

        }

        if (!chatData.Get("championshipStageRewardList").IsNull())

        {

            MedicalShipManager.GetInstance().SetRewardList(chatData);

        }

        MedicalShipManager.GetInstance().MainUIShow();

    }

    void AddNewChat(JsonValue chatData)

    {

        // Wraps the single entry in a one-element array so it takes the same path as a poll reply.
        JsonValue json = JsonValue.Array();

        json.Add(chatData);

        LoadChat(json);

    }

    /// <summary>

    /// 网络请求玩家数据

    /// </summary>

    void NetLoadInfo(JsonValue arg1)

    {

        // Enum.Parse throws if the language name is not a Language member. curLang has to be set
        // here, before LoadChatRecord builds ChatInfo objects from the record.
        curLang = LanguageType.GetLangByType((Language)Enum.Parse(typeof(Language),

            LanguageManager.GetInstance().GetLanguage())).GetTranlateLang();



        LoadChatRecord();

        CallRevChat();

    }

    /// <summary>

    /// 加载聊天记录

    /// </summary>

    private void LoadChatRecord()

    {

        // Only the world and society lists are reset; the festival list keeps its entries across
        // reloads.
        mWorldChatList.Clear();

        mSocietyChatList.Clear();

        try

        {

            // The record is stored under the player's gpId plus _ChatRecord, so each account on
            // the device keeps its own history.
            JsonValue chatJson = BJUtility.LoadBattleLog(//从本地

            PlayerInfo.GetInstance().GetGpId() + "_ChatRecord");



            if (chatJson != null && !chatJson.IsNull())

            {

                JsonValue wChat = chatJson.Get("worldChatRecord");//世界聊天记录

                JsonValue sChat = chatJson.Get("societyChatRecord");//军团聊天记录



                for (int i = 0; i < wChat.GetLength(); i++)

                {

                    ChatInfo info = new ChatInfo(wChat.Get(i), curLang, true);

                    mWorldChatList.Add(info);

                }

                for (int i = 0; i < sChat.GetLength(); i++)

                {

                    ChatInfo info = new ChatInfo(sChat.Get(i), curLang, true);

                    mSocietyChatList.Add(info);

                }

            }

            else

            {

                // With no saved record, this writes one from the just-cleared lists, which creates
                // an empty record for this player.
                SaveChatRecord();

            }

        }

        catch (Exception ex)

        {

            // Outside debug mode errors are swallowed, and whatever entries were read before the
            // failure stay in the lists.
            if (PlatformMetaData.Instance.isDebugMode)

            {

                throw ex;

            }

        }

    }

    /// <summary>

    /// 保存聊天记录到本地

    /// </summary>

    public void SaveChatRecord()

    {

        JsonValue record = new JsonValue();

        JsonValue wChatRecord = JsonValue.Array();

        JsonValue sChatRecord = JsonValue.Array();





        // Writes from index 0, the oldest entry, capped at the configured count; for example, 30
        // world entries with a limit of 50 write all 30.
        int length = Mathf.Min(mWorldChatList.Count, GlobalConfig.GetInstance().worldChatCount);

        for (int i = 0; i < length; i++)

        {

            wChatRecord.Add(mWorldChatList[i].ToJson());

        }

        length = Mathf.Min(mSocietyChatList.Count, GlobalConfig.GetInstance().societyChatCount);

        for (int i = 0; i < length; i++)

        {

            sChatRecord.Add(mSocietyChatList[i].ToJson());

        }



        record.Add("worldChatRecord", wChatRecord);

        record.Add("societyChatRecord", sChatRecord);



        BJUtility.SaveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_ChatRecord", record);

    }

    /// <summary>

    /// 调用请求聊天消息

    /// </summary>

    public void CallRevChat()

    {

        // Polls for new chat with only a success handler; the reply goes to LoadChat through
        // RevChatSuccess.
        SocketNetCommand cmd = new SocketNetCommand(21250,

            new SystemDelegate.NetDelegate(RevChatSuccess),

            null);

        cmd.SetNoBlock();

        SocketManager.GetInstance().SendAsyncCMD(cmd);

    }

    /// <summary>

    /// 接收请求成功

    /// </summary>

    private void RevChatSuccess(JsonValue json)

    {

        LoadChat(json.Get("chatInfo"));

    }

    /// <summary>

    /// 请求失败

    /// </summary>

    private void Fail(JsonValue json)

    {

        // Maps the server status code to a text key; for example, sc 5 reads server_sc_5.
        int sc = json.Get("sc").GetInt();

        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText(@"server_sc_" + sc),

           null, null, string.Empty, string.Empty, false);

    }

    /// <summary>

    /// 加载聊天

    /// </summary>

    public void LoadChat(JsonValue chatData)

    {

        int worldNum = 0;

        int societyNum = 0;



        // Example: a reply holds a world message from another player, the player's own world
        // message and a festival message. worldNum ends at 1. The own message, returned as None,
        // and the festival entry each go to MessageManager.OnMessage as one-element arrays.
        for (int i = 0; i < chatData.GetLength(); i++)

        {

            ChatType ct = AddChat(chatData.Get(i));

            if (ct == ChatType.WorldChat)

            {

                worldNum++;

            }

            else if (ct == ChatType.SocietyChat)

            {

                societyNum += 1;

            }

            else

            {

                JsonValue message = JsonValue.Array();

                message.Add(chatData.Get(i));

                MessageManager.Instance.OnMessage(message);

            }



        }

        // Listeners get one event per batch carrying its count, not one event per entry.
        if (worldNum > 0)

        {

            EventNotificationCenter.GetInstance().Broadcast<int>

                ("add_world_chat", worldNum);

        }

        if (societyNum > 0)

        {

            EventNotificationCenter.GetInstance().Broadcast<int>

                ("add_society_chat", societyNum);

        }

        // The record is written only when a world or society entry was added; festival and
        // forwarded entries alone do not trigger a save.
        if (worldNum != 0 || societyNum != 0)

        {

            SaveChatRecord();

        }

    }

    /// <summary>

    /// 自己聊天信息

    /// </summary>

    public void AddSelfChat(string content, ChatType type)

    {

        // Builds the entry from the text the server echoed back after a successful send in
        // ChatSendController.SendSuccess.
        ChatInfo info = new ChatInfo(content, type);



        if (type == ChatType.WorldChat)

        {

            mWorldChatList.Add(info);

            // The trim happens after the add: with a limit of 50 and 49 entries, the add makes 50,
            // the oldest is removed, and 49 remain.
            if (mWorldChatList.Count >= GlobalConfig.GetInstance().worldChatCount)

            {

                mWorldChatList.RemoveAt(0);

            }

            EventNotificationCenter.GetInstance().Broadcast<int>

                ("add_world_chat", 1);

        }

        else if (type == ChatType.SocietyChat)

        {

            mSocietyChatList.Add(info);

            if (mSocietyChatList.Count >= GlobalConfig.GetInstance().societyChatCount)

            {

                mSocietyChatList.RemoveAt(0);

            }

            EventNotificationCenter.GetInstance().Broadcast<int>

                ("add_society_chat", 1);

        }

        // Saves on every call, including for types other than world and society, which add
        // nothing.
        SaveChatRecord();           

    }

    /// <summary>

    /// 解析聊天信息

    /// </summary>

    private ChatType AddChat(JsonValue chat)

    {

        // Entries from the local player return None. They reach the lists through AddSelfChat
        // after a send, so skipping them here keeps each from being listed twice.
        ChatInfo chatInfo = new ChatInfo(chat, curLang, false);



        if (chatInfo.gpId_ != PlayerInfo.GetInstance().GetGpId())

        {

            switch (chatInfo.type_)

            {

                case ChatType.WorldChat:

                    // World entries whose sender gpId is 10000 are not stored and come back as
                    // None, which makes LoadChat forward them to MessageManager.
                    if (chatInfo.gpId_ == @"10000")

                    {

                        return ChatType.None;



                    }

                    mWorldChatList.Add(chatInfo);

                    if (mWorldChatList.Count >= GlobalConfig.GetInstance().worldChatCount)

                    {

                        mWorldChatList.RemoveAt(0);

                    }

                    break;

                // These types are not stored but still return their own type, so LoadChat forwards
                // them to MessageManager.
                case ChatType.PrivateChat:

                    break;

                case ChatType.BuyMsg:

                    break;

                case ChatType.NewGift:

                    break;

                case ChatType.Festival:

                    mFestivalList.Add(chatInfo);

                    break;

                case ChatType.SocietyJoin:

                    break;

                case ChatType.SocietyChat:

                    mSocietyChatList.Add(chatInfo);

                    if (mSocietyChatList.Count >= GlobalConfig.GetInstance().societyChatCount)

                    {

                        mSocietyChatList.RemoveAt(0);

                    }

                    break;

                default:

                    break;

            }

        }

        else

        {

            return ChatType.None;

        }

        return chatInfo.type_;



    }

    public string GetText(string key)

    {

        return LanguageManager.GetInstance().GetText(key);

    }

}
