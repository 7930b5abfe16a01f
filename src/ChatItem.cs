/*
 * Renders one chat entry and switches it between original and translated text. Init fills name,
 * level, time and society badge, shows the translate button only for other players' messages, and
 * refreshes the relative time once a minute. A tap flips between stored texts when a translation
 * for the current language exists. Otherwise Translate treats a message made only of #...# tags as
 * its own translation, or queries a web translation service while the button spins. Each text
 * change resizes the label, and the parent UITable is asked to reposition.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;

public class ChatItem : ChatItemController 
{

    public UILabel mLevel;
    public SocietyItemController mSociety;
    public GameObject mTSBtn;
    public UILabel mTSLab;
	
	private ChatInfo mInfo;

    string originTextStr;
    string translatedTextStr;

	/// <summary>
	/// Set while a tap is handled or a request is in flight, so further taps are ignored.
	/// </summary>
	private bool isOnClickTranslate = false;
	public float rorateSpeed = 5.0f;
	private string hadTranslateCon = string.Empty;

	public void Init(ChatInfo info)
	{
		mInfo = info;

		// Names longer than 30 characters are shown blank.
		mName.text = info.name_.Length > 30 ? string.Empty : info.name_;
		mLevel.text = info.level_ + string.Empty;
		mTime.text = Timer.GetRecordTimes(info.time_, true);
        mSociety.Init(info.societyInfo_, 0, false);
        mSociety.gameObject.SetActive(!string.IsNullOrEmpty(info.societyInfo_.societyName));


        originTextStr = LanguageManager.GetInstance().GetText("chat_origin_tip");
        translatedTextStr = LanguageManager.GetInstance().GetText("chat_translated_tip");

		if (mInfo.gpId_ != PlayerInfo.GetInstance().GetGpId())
		{
			mTSBtn.SetActive(true);
			UIEventListener.Get(mTSBtn).onClick = OnTranslate;
			if (mInfo.isShowTs)
			{
                SetLabel(mInfo.tsMessage_);
                mTSLab.text = translatedTextStr;
			}
			else
			{
                SetLabel(mInfo.message_);
                mTSLab.text = originTextStr;
			}
           
		}
		else
		{
            SetLabel(mInfo.message_);
			mTSBtn.SetActive(false);
            mTSLab.text = string.Empty;
		}

		UIEventListener.Get(gameObject).onClick = OnEvents;

        // Runs on GameManager, and the loop ends once mTime has been destroyed because Unity's
        // object check turns false.
        GameManager.GetInstance().StartCoroutine(TimeMove());
	}

    void SetLabel(string content) 
    {
        mContent.text = content;
        string str, text;
        mContent.Wrap(mContent.text, out str);
        text = str;
        string[] strL = text.Split('\n');
        // Height is ceil(fontSize + 2 * spacingY) per wrapped line, e.g. 20 + 2 * 2.5 = 25 for 3
        // lines gives 75.
        mContent.height = Mathf.CeilToInt(mContent.fontSize + mContent.floatSpacingY + mContent.floatSpacingY) * strL.Length;
    }

    IEnumerator TimeMove()
    {
        yield return 1;
        while (mTime)
        {
            mTime.text = Timer.GetRecordTimes(mInfo.time_, true);
            yield return new WaitForSeconds(60f);
        }
    }

    void OnEvents(GameObject go)
    {
        ChatItemBtnGrid.Create(mInfo);
    }

    void OnTranslate(GameObject go) 
    {
        if (mInfo.gpId_ == PlayerInfo.GetInstance().GetGpId())
        {
            return;
        } 

        if (isOnClickTranslate)
        {
            return;
        }

        isOnClickTranslate = true;

        // An existing translation only toggles stored text; no request is made.
        if (mInfo.isTranslated)
        {
            if (mInfo.isShowTs)
            {
                mInfo.isShowTs = false;
                SetLabel(mInfo.message_);
                mTSLab.text = originTextStr;
            }
            else
            {
                mInfo.isShowTs = true;
                SetLabel(mInfo.tsMessage_);
                mTSLab.text = translatedTextStr;
            }
            isOnClickTranslate = false;
            StartCoroutine(delayReposition());
            return;
        }

        Translate();
    }

    IEnumerator delayReposition()
    {
        yield return 1;
        // Waits one frame so the new label height is in place before the table lays out.
        transform.parent.GetComponent<UITable>().repositionNow = true;
    }

    void TranslateAnimPlay()
    {
        mTSBtn.GetComponent<BoxCollider>().enabled = false;
        // Started by name so TranslateAnimStop can stop it by name; the disabled collider blocks
        // taps while spinning.
        StartCoroutine("TranslateAnim");
    }

    void TranslateAnimStop()
    {
        StopCoroutine("TranslateAnim");
        mTSBtn.GetComponent<BoxCollider>().enabled = true;
        mTSBtn.transform.localRotation = Quaternion.Euler(Vector3.zero);
    }

    IEnumerator TranslateAnim()
    {
        while (true) 
        {
            yield return 1;
            // Subtracts rorateSpeed degrees of z rotation each frame.
            mTSBtn.transform.localRotation = Quaternion.Euler(0, 0, mTSBtn.transform.localRotation.eulerAngles.z - rorateSpeed);
        }
    }

    void Translate()
    {
        string content = mInfo.message_;
        // Strips "$" and then every #hex# token; if nothing remains, the message needs no
        // translation request.
        string tempStr = content.Replace("$", string.Empty);

        string translateStr = content.Replace("$", string.Empty);

        Regex keyPattern = new Regex(@"(\#[0-9a-fA-F_]*\#)");

        MatchCollection mc1 = keyPattern.Matches(tempStr);
        foreach (Match match in mc1)
        {
            // Each pass removes the first remaining token, once per match found, e.g. "#ff00#hi"
            // becomes "hi".
            translateStr = keyPattern.Replace(translateStr, string.Empty, 1);
        }

        if (string.IsNullOrEmpty(translateStr))
        {
            mInfo.isShowTs = true;
            mInfo.SetIsTranslated();
            mInfo.SetTSContent(content);

            mTSLab.text = translatedTextStr;
            isOnClickTranslate = false;

            ChatManager.GetInstance().SaveChatRecord();
            return;
        }
        else
        {
            TranslateAnimPlay();
            // The target language is the reader's curLang.
            StartCoroutine(showWWW(mInfo.curLang, content));
        }
    }

    //翻译接口
    IEnumerator showWWW(string param, string content)
    {
        BJDebug.Log("showWWW");
        string appId = "YOUR_TRANSLATOR_APP_ID";
        string urlEncode = "http://api.microsofttranslator.com/v2/Http.svc/Translate?appId=" + appId + "&text=" + ToUrlEncode(content)
            + "&from=" + string.Empty + "&to=" + param + string.Empty;
        // The logged URL has the app id masked.
        BJDebug.Log("showWWW urlEncode:" + urlEncode.Replace(appId, "***"));

        WWW www = new WWW(urlEncode);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            string ss = www.text;
            www.Dispose();

            // The greedy pattern spans from the first ">" to the last "<", e.g.
            // "<string>Hola</string>" yields ">Hola<", and the brackets are then stripped to
            // "Hola".
            string  pattern = @">([\S\s]*)<";
            Regex sr = new Regex(pattern);

            if (sr.IsMatch(ss))
            {
                Match n = sr.Match(ss);
                hadTranslateCon = n.Groups[0] + string.Empty;
                hadTranslateCon = hadTranslateCon.Replace("<", string.Empty);
                hadTranslateCon = hadTranslateCon.Replace(">", string.Empty);

                mInfo.isShowTs = true;
                mInfo.SetIsTranslated();
                mInfo.SetTSContent(hadTranslateCon);

                SetLabel(hadTranslateCon);
                mTSLab.text = translatedTextStr;

                StartCoroutine(delayReposition());
                ChatManager.GetInstance().SaveChatRecord();

            }
            isOnClickTranslate = false;
        }
        else
        {
            isOnClickTranslate = false;
            BJDebug.Log("@@@@@@@string.IsNullOrEmpty (www.error)");
        }

        // Reached on both success and error, so the spinner always stops and the button is
        // re-enabled.
        TranslateAnimStop();
    }


    //url转化
    public string ToUrlEncode(string strCode)
    {
        // Percent-encodes per UTF-8 byte: letters and digits stay, other bytes become "%" plus
        // lowercase hex, e.g. a space gives "%20" and "é" gives "%c3%a9".
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        byte[] byStr = System.Text.Encoding.UTF8.GetBytes(strCode); //默认是System.Text.Encoding.Default.GetBytes(str)
        Regex regKey = new Regex("^[A-Za-z0-9]+$");

        for (int i = 0; i < byStr.Length; i++)
        {
            // Each byte becomes the char with that code, so bytes of non-ASCII characters never
            // match the letter/digit pattern.
            string strBy = System.Convert.ToChar(byStr[i]) + string.Empty;
            if (regKey.IsMatch(strBy))
            {
                sb.Append(strBy);
            }
            else
            {
                sb.Append("%" + System.Convert.ToString(byStr[i], 16));
            }
        }

        return (sb + string.Empty);
    }
	
}
