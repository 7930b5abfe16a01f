/*
 * Builds the inspection result popup. Create instantiates the prefab, and _Init fills the labels
 * from a reward, a badge score change and a score. The score is shown to one decimal and mapped to
 * one of four localized conclusions. Coin and diamond totals are net of the reward's cost items.
 * The popup also stamps the current game date and a localized signature, and Close ends it through
 * its UIComponent.
 */
using System;
using UnityEngine;

public class InspectorResultController : MonoBehaviour {
	public const string OBJ_PATH = "GuiPrefab/Panel_InspectorResult";
	public UILabel title;
	public UILabel score;
	public UILabel conclusion;
	public UILabel addBadge;
	public UILabel addCoin;
	public UILabel addDiamond;
	public UILabel time;
	public UILabel sign;

	public static InspectorResultController Create(RewardInfo reward, int extraScore, float mScore) {
		GameObject obj = (GameObject)Instantiate(Resources.Load(OBJ_PATH));
		var script = obj.GetComponent<InspectorResultController>();
		script._Init (reward, extraScore, mScore);
		return script;
	}

	void _Init(RewardInfo reward, int extraScore, float mScore){
		title.text = LanguageManager.GetInstance ().GetText ("inspector_title_label");
		score.text = mScore.ToString("f1");
		conclusion.text = _GetConclusion (mScore);
		addBadge.text = extraScore.ToString();
		// Non-negative values get a "+", so 0 shows "+0" while -3 keeps the "-" from ToString and
		// shows "-3".
		if (extraScore >= 0) {
			addBadge.text = "+" + addBadge.text;
		}

		int coin = 0;
		int diamond = 0;


		// Costs are subtracted and rewards added, so spending 100 coins and receiving 250 shows
		// "+150". Item types other than coin and diamond don't affect either total.
		if (reward.hasCost) {
			var costItems = reward.GetCostItems ();
			for (int i = 0; i < costItems.Count; i++) {
				if (costItems [i].type == KnapsackType.Coin) {
					coin -= costItems [i].num;
				} else if (costItems [i].type == KnapsackType.Diamond) {
					diamond -= costItems [i].num;
				}
			}
		}
		{
			var items = reward.GetItems ();
			for (int i = 0; i < items.Count; i++) {
				if (items [i].type == KnapsackType.Coin) {
					coin += items [i].num;
				} else if (items [i].type == KnapsackType.Diamond) {
					diamond += items [i].num;
				}
			}
		}



		addCoin.text = coin.ToString();
		addDiamond.text = diamond.ToString();
		// Same sign rule as the badge: a net of zero shows "+0".
		if (coin >= 0) {
			addCoin.text = "+" + addCoin.text;
		}
		if (diamond >= 0) {
			addDiamond.text = "+" + addDiamond.text;
		}

		// Converts the game's current time in seconds to a DateTime. The date is written as
		// year/month/day without zero padding, so month 3 shows as "3".
		System.DateTime mRealTime = BJUtility.ToDataTimeSec(GameManager.GetInstance().GetCurrentTime());
		time.text = LanguageManager.GetInstance().GetText("time_label") 
			+ ": " + string.Format("{0}/{1}/{2}", mRealTime.Year, mRealTime.Month, mRealTime.Day);
		sign.text = LanguageManager.GetInstance().GetText("sign_label") 
			+ ": " + LanguageManager.GetInstance().GetText("inspector_name");
	}
	/// <summary>
	/// Each threshold is an exclusive upper bound: below 5 gives the first conclusion, below 7 the
	/// second, below 9 the third, and anything else the fourth. For example, 7.0 falls in the third
	/// band.
	/// </summary>
	private string _GetConclusion(float mScore){
		if (mScore < 5) {
			return LanguageManager.GetInstance().GetText("inspector_conclusion_1");
		}
		if (mScore < 7) {
			return LanguageManager.GetInstance().GetText("inspector_conclusion_2");
		}
		if (mScore < 9) {
			return LanguageManager.GetInstance().GetText("inspector_conclusion_3");
		}
		return LanguageManager.GetInstance().GetText("inspector_conclusion_4");
	}

	public void Close() {
		GetComponent<UIComponent>().End();
	}
}
