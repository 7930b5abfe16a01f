/*
 * Shows the daily report panel: today's income, visits, cures and cure rate from OverviewManager's
 * DailyReportInfo, a countdown to the next day, and three offers to buy extra patients. Create
 * loads the prefab and runs Init, which fills the fixed texts, wires the three buy buttons and
 * subscribes RefreshValue to the "refresh_daily_info" and "daily_report" events; OnDestroy removes
 * both. A buy click goes to CheckBuy, then to a knapsack cost check, then to CallAddPatient, which
 * keeps one server request in flight at a time. AddSuccess or Fail clears that flag, and
 * AddSuccess also updates the overview counts and the panel.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DailyReportController : MonoBehaviour
{
	public const string OBJ_PATH = "GuiPrefab/Panel_DailyReport";
	/// <summary>
	/// Server command id sent by CallAddPatient; its reply goes to AddSuccess or Fail.
	/// </summary>
	const short ADD_PATIENT_COMMAND = 22303;
	public UILabel titleLabel;
	public UILabel messageLabel;
	public UILabel surplusTimeLabel;
	public UILabel comPatientLabel;
	public UILabel comPatientNumLabel;
	public UILabel conMoneyLabel;
	public UILabel comMoneyNumLabel;
	public UILabel solvePatientLabel;
	public UILabel solvePatientNumLabel;
	public UILabel solvePercentLabel;
	public UILabel solvePercentNumLabel;
	public UILabel adTitle1;
	public UILabel adTitle2;
	public UILabel adTitle3;
	public UILabel adContent1;
	public UILabel adContent2;
	public UILabel adContent3;
	public UILabel adCostNum1;
	public UILabel adCostNum2;
	public UILabel adCostNum3;
	public UILabel todayRestPatientTitle;
	public UILabel todayRestPatientValue;
	public UILabel todayAddedPatientCount;
	public UILabel attSolvePatientNum;
	public GameObject norAddBtn;
	public GameObject incAddBtn;
	public GameObject dimAddBtn;

	/// <summary>
	/// True while an add-patient request awaits its reply; CallAddPatient ignores new requests
	/// while it is set, and both AddSuccess and Fail reset it.
	/// </summary>
	bool NetEvening = false;
	/// <summary>
	/// Offer id (1, 2 or 3) of the last add request; AddSuccess reads it so that only offers 1 and
	/// 2 count toward today's added patients.
	/// </summary>
	int netId = 0;

	public static DailyReportController Create()
	{
		// Resources.Load returns null for a missing prefab path, and the instance must carry this
		// component, since Init is called on it right away.
		GameObject pObj = Instantiate(Resources.Load(OBJ_PATH)) as GameObject;
		var controller = pObj.GetComponent<DailyReportController>();
		controller.Init();
		return controller;
	}

	void Init()
	{
		// Offer ids 1, 2 and 3 match the normal, increased and dim buttons; CheckBuy uses the same
		// ids.
		PatientAddConfig norConfig = OverviewManager.GetInstance().GetPatientAddConfig(1);
		PatientAddConfig incConfig = OverviewManager.GetInstance().GetPatientAddConfig(2);
		PatientAddConfig dimConfig = OverviewManager.GetInstance().GetPatientAddConfig(3);
		titleLabel.text = LanguageManager.GetInstance().GetText("dailyreport_title");
		messageLabel.text = LanguageManager.GetInstance().GetText("dailyreport_message");
		comPatientLabel.text = LanguageManager.GetInstance().GetText("com_patient_label");
		conMoneyLabel.text = LanguageManager.GetInstance().GetText("com_money_label");
		solvePatientLabel.text = LanguageManager.GetInstance().GetText("daily_solve_num");
		solvePercentLabel.text = LanguageManager.GetInstance().GetText("daily_solve_percent");

		todayRestPatientTitle.text = LanguageManager.GetInstance().GetText("daily_rest_patient");

		adTitle1.text = LanguageManager.GetInstance().GetText("adTitle1");
		adTitle2.text = LanguageManager.GetInstance().GetText("adTitle2");
		adTitle3.text = LanguageManager.GetInstance().GetText("adTitle3");
		// Offers 1 and 2 show a min–max range from their config; offer 3 uses a different text
		// with only its minimum.
		adContent1.text = string.Format(LanguageManager.GetInstance().GetText("adContent_format"), norConfig.minAddCount_, norConfig.maxAddCount_);
		adContent2.text = string.Format(LanguageManager.GetInstance().GetText("adContent_format"), incConfig.minAddCount_, incConfig.maxAddCount_);
		adContent3.text = string.Format(LanguageManager.GetInstance().GetText("adContent_forever"), dimConfig.minAddCount_);
		// Offers 1 and 2 cost coins taken from the current level config, so RefreshValue rewrites
		// these two labels when the level changes; offer 3 shows the amount of the first cost item
		// in its own config.
		adCostNum1.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost1.ToString();
		adCostNum2.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost2.ToString();
		adCostNum3.text = dimConfig.costInfo_.GetCostItems()[0].num + string.Empty;

		UIEventListener.Get(norAddBtn).onClick = OnAddNorPatient;
		UIEventListener.Get(incAddBtn).onClick = OnAddIncPatient;
		UIEventListener.Get(dimAddBtn).onClick = OnAddDimPatient;

		RefreshValue();

		EventNotificationCenter.GetInstance().AddListener("refresh_daily_info", RefreshValue);
		EventNotificationCenter.GetInstance().AddListener("daily_report", RefreshValue);

		// The coroutine runs on the GameManager rather than on this object, so destroying this
		// panel does not stop the loop.
		GameManager.GetInstance().StartCoroutine(RefreshTime());
	}

	IEnumerator RefreshTime()
	{
		while (true)
		{
			// Unity reports a destroyed label as null, so once the panel is gone the loop skips
			// its body.
			if(surplusTimeLabel != null)
			{
				surplusTimeLabel.text = Timer.GetFormatTime(GameManager.GetInstance().GetTimeSpanOfNextDay(), false);
				RefreshValue();
			}
			// Yielding a value waits one frame, so the countdown and all counters are redrawn
			// every frame.
			yield return 1;
		}
	}

	/// <summary>
	/// Reads every figure fresh from the managers each time it runs: from Init, every frame from
	/// RefreshTime, on both subscribed events and after a successful add.
	/// </summary>
	void RefreshValue()
	{
		adCostNum1.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost1.ToString();
		adCostNum2.text = PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost2.ToString();
		comMoneyNumLabel.text = OverviewManager.GetInstance().GetDailyReportInfo().income_ + string.Empty;
		comPatientNumLabel.text = OverviewManager.GetInstance().GetDailyReportInfo().patientVisitCount_ + string.Empty;
		// The rate text comes from DailyReportInfo, which divides cures by visits and gives 0 when
		// there are no visits.
		solvePercentNumLabel.text = OverviewManager.GetInstance().GetDailyReportInfo().GetCurePercent();
		solvePatientNumLabel.text = OverviewManager.GetInstance().GetDailyReportInfo().totalCureCount_ + string.Empty;
		todayRestPatientValue.text = PatientManager.GetInstance().GetLastPatientNum().ToString();
		todayAddedPatientCount.text = string.Format(LanguageManager.GetInstance().GetText("today_added_patient_num"), OverviewManager.GetInstance().totalAddedPatientCount_);
	}

	void OnAddDimPatient(GameObject go)
	{
		var type = 3;
		CheckBuy(type);
	}

	void OnAddIncPatient(GameObject go)
	{
		var type = 2;
		CheckBuy(type);
	}

	void OnAddNorPatient(GameObject go)
	{
		var type = 1;
		CheckBuy(type);
	}

	/// <summary>
	/// Offer 3 is paid with its config's cost items, and offers 1 and 2 with coins from the level
	/// config; any other id does nothing. The request is sent only from the delegate handed to the
	/// knapsack check, so KnapsackManager decides when it runs; the returned bool is not used here.
	/// </summary>
	void CheckBuy(int id)
	{
		if (id == 3)
		{
			var cost = OverviewManager.GetInstance().GetPatientAddConfig(id).costInfo_;
			if (KnapsackManager.GetInstance().IsCostInfoEnough(cost, true, delegate(GameObject go)
			{
				CallAddPatient(id);
			}))
			{

			}
		}
		else
		{
			if (id == 1)
			{
				if (KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Coin, PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost1, true, delegate(GameObject go)
				{
					CallAddPatient(id);
				}))
				{
				}
			}
			else if (id == 2)
			{
				if (KnapsackManager.GetInstance().IsItemEnough(KnapsackType.Coin, PlayerInfo.GetInstance().GetCurrentLevelConfig().patientAddCoinCost2, true, delegate(GameObject go)
				{
					CallAddPatient(id);
				}))
				{
				}
			}
		}

	}

    private void CallAddPatient(int id)
    {
        // Recorded before the busy check, and read later by AddSuccess.
        netId = id;
        if (NetEvening)
            return;
        NetEvening = true;
        var cmd = new SocketNetCommand(ADD_PATIENT_COMMAND, AddSuccess, Fail);
        cmd.AddField("id", id);
        // The reply arrives later through AddSuccess or Fail, and one of them must clear
        // NetEvening or further adds stay blocked.
        SocketDelayManager.Instance.SendDelay(cmd, true);
    }


	void AddSuccess(JsonValue json)
	{
        NetEvening = false;
		// Applies the currency change in the reply before the patient counts are updated.
		KnapsackManager.GetInstance().ProcessCurrency(json, false);
		int addedPatientCount = json.Get("addedPatientCount").GetInt();
        // Every offer adds to the lasting patient count; only offers 1 and 2 (netId below 3) also
        // add to today's count.
        OverviewManager.GetInstance().AddForeverPatient(addedPatientCount);
        if (netId < 3)
        {
            OverviewManager.GetInstance().GetDailyReportInfo().AddedTodayPatient(addedPatientCount);
        }                
		WeakTip.CreateTip(TipOffset.Center, string.Format(LanguageManager.GetInstance().GetText("add_new_patient"), addedPatientCount));
        // Redraws right away, then tells other listeners through "add_new_patient".
        RefreshValue();

        EventNotificationCenter.GetInstance().Broadcast("add_new_patient");
	}

	void Fail(JsonValue json)
	{
        NetEvening = false;
		int sc = json.Get("sc").GetInt();
		// The error text key is built from the server status code; for example, sc 5 looks up
		// "server_sc_5".
		ConfirmDlg.CreateTitleDlg(LanguageManager.GetInstance().GetText("wrong_lab"), LanguageManager.GetInstance().GetText("server_sc_" + sc), null, null, string.Empty, string.Empty, false);
	}

	/// <summary>
	/// Removes the two listeners added in Init, so the event center no longer calls RefreshValue
	/// after the panel is destroyed.
	/// </summary>
	void OnDestroy()
	{
		EventNotificationCenter.GetInstance().RemoveListener("refresh_daily_info", RefreshValue);
		EventNotificationCenter.GetInstance().RemoveListener("daily_report", RefreshValue);

	}

}
