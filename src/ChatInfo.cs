/*
 * Holds one chat message, built from server or saved JSON or from the player's own text, and
 * written back to JSON for saving. The body stays Base64 encoded in msg and is decoded only when
 * message_ is read. A translation is held in tsLangType_ and tsMsg, and counts only while
 * tsLangType_ equals curLang.
 */
using UnityEngine;


public class ChatInfo {

	public string gpId_ { get; private set; }
	public string icon_   { get; private set; }
	public string name_ { get; private set; }
	public int level_ { get; private set; }
    public long time_ { get; private set; }
	

	private string msg;
	public string message_
	{
		get
		{
			return BJUtility.DecodeBase64(msg);
		}
	}

	private string tsMsg = string.Empty;

	public string tsLangType_ { get; private set; }
	public string tsMessage_
	{
		get
		{
			return tsMsg;
		}
	}

    public ChatType type_ { get; private set; }
	public SocietyInfo societyInfo_ { get; private set; }

	public ChatInfo(JsonValue data, string curLang_, bool isLocal = false)
	{
		curLang = curLang_;
		societyInfo_ = new SocietyInfo();
		Refresh(data,isLocal);
	}

	/// <summary>
	/// curLang is not set here, so isTranslated stays false for a message the player writes.
	/// </summary>
	public ChatInfo(string content, ChatType type)
	{
		societyInfo_ = new SocietyInfo();
		gpId_ = PlayerInfo.GetInstance().GetGpId();
		icon_ = PlayerInfo.GetInstance().GetIcon();
		name_ = PlayerInfo.GetInstance().GetName() + string.Empty;
		level_ = PlayerInfo.GetInstance().GetLevel();
		time_ = GameManager.GetInstance().GetCurrentTime();
		// Stored encoded so msg matches the "message" field that Refresh reads and ToJson writes.
		msg = BJUtility.EncodeBase64(content);
		tsLangType_ = string.Empty;
		tsMsg = string.Empty;

		if (SocietyManager.HasSociety())
		{
			societyInfo_ = SocietyManager.GetInstance().GetSocietyInfo();
		}
		type_ = type;
	}

	public JsonValue ToJson()
	{
		JsonValue json = new JsonValue();
		json.Add("gpId", gpId_);
		json.Add("icon", icon_);
		json.Add("name", name_);
		json.Add("level", level_);
		json.Add("time", time_);
		json.Add("message", msg);
		json.Add("type", (int)type_);

		// Translation fields are saved only when they match the current language.
		if (isTranslated)
		{
			json.Add("tsLangType", tsLangType_);
			json.Add("tsMessage", tsMsg);
		}

		if (!societyInfo_.IsNull())
		{
			json.Add("societyInfo", societyInfo_.ToJson());
		}

		return json;

	}

	public void Refresh(JsonValue data, bool isLocal)
	{
		gpId_ = data.Get("gpId").GetString();
		icon_ = data.Get("icon").GetString();
		name_ = data.Get("name").GetString();
		level_ = data.Get("level").GetInt();
		// Saved records already hold seconds from ToJson; server times are divided by 1000, e.g.
		// 5000 becomes 5.
		if (isLocal)
		{
			time_ = data.Get("time").GetLong();
		}
		else
		{
			time_ = data.Get("time").GetLong() / 1000;
		}
		
		msg = data.Get("message").GetString();
		type_ = (ChatType)data.Get("type").GetInt();

		if (data.HasKey("tsLangType"))
		{
			tsLangType_ = data.Get("tsLangType").GetString();
		}
		else
		{
			tsLangType_ = string.Empty;
		}

		// When the key is missing, tsMsg keeps its previous value.
		if (data.HasKey("tsMessage"))
		{
			tsMsg = data.Get("tsMessage").GetString();
		}

		if (!data.Get("societyInfo").IsNull())
		{
			societyInfo_ = new SocietyInfo(data.Get("societyInfo"));
		}
	}

	public bool isShowTs = false;
	public bool isTranslated { get { return tsLangType_ == curLang; } }
	public string curLang { get; private set; }

	public void SetIsTranslated()
	{
		tsLangType_ = curLang;
	}

	public void SetTSContent(string str)
	{
		tsMsg = str;
	}
}
