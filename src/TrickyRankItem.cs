/*
 * Fills one row of the mischief ranking from a server entry and its 1-based rank. Its button opens
 * the send-thief panel for that row's player.
 */
using UnityEngine;

public class TrickyRankItem : MonoBehaviour
{
	public UISprite rankBg;
	public UISprite mHead;
	public UILabel mPlayerLevel;
	public UILabel mPlayerName;
	public UILabel mTimes;
	public GameObject mTrickyBtn;
	public UILabel mTrickyLabel;
	public GameObject mFirst;
	public GameObject mSecond;
	public GameObject mThird;
	public UILabel mOther;
	public int times;
	public string gpId;
	
	public void Init(JsonValue json,int ranking)
	{
		times = json.Get("count").GetInt();
		gpId = json.Get("gpId").GetString();
		mPlayerName.text = json.Get("name").GetString();
		mPlayerLevel.text = json.Get("level").GetString();
		mTimes.text = string.Format(LanguageManager.GetInstance().GetText("tricky_times"),times);
		mTrickyLabel.text = LanguageManager.GetInstance().GetText("tricky");
		//显示排名
		mFirst.SetActive(ranking == 1);
		mSecond.SetActive(ranking == 2);
		mThird.SetActive(ranking == 3);
		if(ranking != 1 && ranking != 2 && ranking != 3)
		{
			mOther.text = ranking.ToString();
		}
		else
		{
			mOther.gameObject.SetActive(false);
		}
		//背景
		if(ranking == 1)
		{
			// Each of the top three ranks gets its own background sprite, and all lower ranks
			// share one.
			rankBg.spriteName = "PHB-floor-y";
		}
		else if(ranking == 2)
		{
			rankBg.spriteName = "PHB-floor-b";
		}
		else if(ranking == 3)
		{
			rankBg.spriteName = "PHB-floor-g";
		}
		else
		{
			rankBg.spriteName = "PHB-floor-gr";
		}
		
		// Assigning onClick replaces any earlier handler, so the button targets the gpId stored by
		// the latest Init.
		UIEventListener.Get(mTrickyBtn).onClick = OnTricky;
	}
	
	//选择偷哪个人
	void OnTricky(GameObject go)
	{	
		TrickyManager.GetInstance().CreateSendThiefPanel(gpId);
	}	
}
