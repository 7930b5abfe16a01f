/*
 * Fills one row of the theft log from a server entry, choosing the layout by how the theft ended.
 * Its button lets the player send a thief back at the listed player.
 */
using UnityEngine;

public class TrickyRecordItem : MonoBehaviour {

	/// <summary>
	/// The values match the integer mischiefResult sent by the server, which Init casts straight to
	/// this type.
	/// </summary>
	public enum Result
	{
		PoliceLazy = 1,		//耽误，怠情
		Escape = 2,			//逃跑
		BeCaught = 3		//没有逃掉，被抓住了
	}

	public UISprite mPlayerIcon;
	public UILabel mPlayerLevel;

	public UILabel mInfo;
	public UILabel mDesc;
	public UILabel mNum;

	public GameObject mTrickyBtn;
	public UILabel mTrickyLabel;
	public UISprite mMoneyIcon;
	public string gpId;
	public UILabel mOtherInfo;
	private JsonValue info;
	public Result type { get; private set; }
	public void Init(JsonValue _info)
	{
		info = _info;
		JsonValue stealInfo = info.Get("stealInfo");
		gpId = stealInfo.Get("gpId").GetString();
		// The text template receives the formatted record time and the thief's name from
		// stealInfo.
		mInfo.text = string.Format(LanguageManager.GetInstance().GetText("tricky_record_info"), Timer.GetRecordTimes(info.Get("time").GetInt(),false,false),stealInfo.Get("name"));
		mTrickyLabel.text = LanguageManager.GetInstance().GetText("mTricky_record_btn");
		mPlayerLevel.text = info.Get("level").GetString();
		// A value outside 1 to 3 matches none of the branches below, so the row's widgets stay as
		// the prefab set them.
		type = (Result)stealInfo.Get("mischiefResult").GetInt();
		//防止节点下的东西需要移动位置或者被显示
		if(type == Result.PoliceLazy)
		{
			// Both results other than being caught show the stolen coins; they differ only in the
			// description text.
			mNum.text =stealInfo.Get("coins").GetString();
			mDesc.text = LanguageManager.GetInstance().GetText("tricky_record_desc");
		}
		else if(type == Result.Escape)
		{
			mNum.text = stealInfo.Get("coins").GetString();			
			mDesc.text = LanguageManager.GetInstance().GetText("tricky_befind");
		}
		else if(type == Result.BeCaught)
		{
			// When the thief was caught, the coin icon, count and description are hidden and a
			// single message label is shown instead.
			mMoneyIcon.gameObject.SetActive(false);
			mNum.gameObject.SetActive(false);
			mDesc.gameObject.SetActive(false);
			mOtherInfo.gameObject.SetActive(true);
			mOtherInfo.text = LanguageManager.GetInstance().GetText("tricky_becaught");
		}

		UIEventListener.Get(mTrickyBtn).onClick = OnTricky;
	}

	void OnTricky(GameObject go)
	{
		TrickyManager.GetInstance().CreateSendThiefPanel(gpId);

	}
}
