/*
 * Input box for sending a world or society chat line. It checks the text, enforces a cooldown
 * stored on GameManager and sends the message Base64-encoded. On success it hands the server's
 * echoed text to ChatManager.AddSelfChat. Init must run before sending to set the chat type and
 * the success callback.
 */
using UnityEngine;

using System.Text;






public class ChatSendController : MonoBehaviour

{

    public UILabel mInputValue;//输入的字符

    public UIInput mInputBtn;//输入框

    public GameObject mSendBtn;//发送

    public UIComponent parentUICom;



    private SystemDelegate.NetDelegate SuccessDel;



    private ChatType mType;

    private bool NetEvening;



    private SystemDelegate.NetDelegate CallBack;

    private bool mInit = true;

    public void Init(SystemDelegate.NetDelegate del, ChatType type)

    {

        if (mInit)

        {

            mInit = false;



            UIEventListener.Get(mSendBtn).onClick = OnSend;

        }



        // The caller's callback runs on success before the own message is added, so a list refresh
        // it triggers does not yet include that message.
        CallBack = SuccessDel = del;

        gameObject.SetActive(true);

        mType = type;

        mInputBtn.value = mInputValue.text = string.Empty;

        mInputBtn.isSelected = true;



        if (LanguageManager.GetInstance().IsChinese())

        {

            // The input box allows 75 characters for Chinese and 150 otherwise; CheckContent then
            // also applies chatContentMaxCount.
            mInputBtn.characterLimit = 75;

        }

        else

        {

            mInputBtn.characterLimit = 150;

        }

    }

    /// <summary>

    /// 发送

    /// </summary>

    private void OnSend(GameObject go)

    {

        if (CheckContent())

        {

            // A positive countdown blocks the send and shows the remaining seconds rounded up; for
            // example, 2.3 shows as 3.
            if (GameManager.GetInstance().chatCountDown <= 0)

            {

                CallSend();

            }

            else

            {

                WeakTip.CreateTip(string.Format(

                  LanguageManager.GetInstance().GetText("chat_send_cooling_tip"),

                  Mathf.CeilToInt(GameManager.GetInstance().chatCountDown)));

            }

        }

    }

    /// <summary>

    /// 检查内容

    /// </summary>

    private bool CheckContent()

    {

        string content = mInputBtn.value;



        // Only spaces are stripped for the emptiness check, so text made only of spaces counts as
        // empty and also hides the input.
        bool isEmpty = string.IsNullOrEmpty(content.Replace(" ", string.Empty));

        if (isEmpty)

        {

            WeakTip.CreateTip(GetText("cant_send_empty"));

            gameObject.SetActive(false);

            return false;

        }



        bool isTooLong = content.ToCharArray().Length > GlobalConfig.GetInstance().chatContentMaxCount;

        if (isTooLong)

        {

            WeakTip.CreateTip(string.Format(GetText("chat_too_long"), GlobalConfig.GetInstance().chatContentMaxCount));

            return false;

        }



        return true;

    }

    /// <summary>

    /// 调用发送

    /// </summary>

    private void CallSend()

    {

        string msg = mInputBtn.value;

        string gpId = PlayerInfo.GetInstance().GetGpId();



        short code = 0;

        // Any type other than world is sent with the society command code.
        if (mType == ChatType.WorldChat)

        {

            code = 21242;

        }

        else

        {

            code = 21244;

        }

        SocketNetCommand cmd = new SocketNetCommand(code,

            SendSuccess, Fail);

        cmd.AddField("msg", BJUtility.EncodeBase64(msg));

        SocketDelayManager.Instance.SendDelay(cmd, true);



        // The cooldown starts when the request is queued, not when the reply arrives.
        GameManager.GetInstance().chatCountDown =

            GlobalConfig.GetInstance().chatTimeCountDown;

    }

    /// <summary>

    /// 请求发送成功

    /// </summary>

    private void SendSuccess(JsonValue json)

    {

        NetEvening = false;

        if (SuccessDel != null)

        {

            SuccessDel(json);

        }



        gameObject.SetActive(false);

        // Uses the msg field from the reply, not the text in the input box.
        ChatManager.GetInstance().AddSelfChat(json.Get("msg").GetString(), mType);

    }

    /// <summary>

    /// 请求发送失败

    /// </summary>

    private void Fail(JsonValue json)

    {

        NetEvening = false;



        int sc = json.Get("sc").GetInt();

        ConfirmDlg.CreateTitleDlg(GetText("wrong_lab"), GetText(@"server_sc_" + sc),

            null, null, string.Empty, string.Empty, false);

    }



    public string GetText(string key)

    {

        return LanguageManager.GetInstance().GetText(key);

    }

}
