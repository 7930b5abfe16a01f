using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Process-wide store of the donate box log (steals and donations), newest first, persisted per
/// player under the "_MsgDonate" key. New entries are fetched from the server since the last
/// fetched time kept in SessionManager (donateLogTime).
/// </summary>
public class MsgRecordDonate
{
	private static MsgRecordDonate instance;

	public List<DonateMsgRecordItem> mDonateRecord = new List<DonateMsgRecordItem>();

	private SystemDelegate.VoidDelegate mCallBack;

	public static MsgRecordDonate GetInstance()
	{
		if (instance == null)
		{
			instance = new MsgRecordDonate();
		}
		return instance;
	}

	/// <summary>
	/// Asks the server for the entries newer than the last fetched time; callBack runs once they
	/// are stored, or at once with the stored ones if the request fails.
	/// </summary>
	public void isRequestNewLog(SystemDelegate.VoidDelegate callBack)
	{
		mCallBack = callBack;
		SocketNetCommand command = new SocketNetCommand(NetProtocol.DONATE_RECORD, OnLogSuccess, OnLogFail);
		command.AddField("time", SessionManager.GetInstance().GetDonateLogTime());
		SocketDelayManager.Instance.SendDelay(command, true);
	}

	private void OnLogSuccess(JsonValue json)
	{
		JsonValue logs = json.Get("logInfo");
		long newest = SessionManager.GetInstance().GetDonateLogTime();
		for (int i = 0; i < logs.GetLength(); i++)
		{
			DonateMsgRecordItem item = new DonateMsgRecordItem(logs.Get(i));
			mDonateRecord.Insert(0, item);
			newest = Math.Max(newest, item.stealTime);
		}
		SessionManager.GetInstance().SetDonateLogTime(newest);
		SaveDonateRecord();
		OnLogFail(json);
	}

	private void OnLogFail(JsonValue json)
	{
		if (mCallBack != null)
		{
			mCallBack();
		}
	}

	public void ResetUser()
	{
		mDonateRecord.Clear();
		BJUtility.RemoveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgDonate");
	}

	/// <summary>
	/// Only the newest record_max entries are written.
	/// </summary>
	public void SaveDonateRecord()
	{
		JsonValue saveRoot = new JsonValue();
		JsonValue logs = JsonValue.Array();
		int count = Mathf.Min(GlobalConfig.GetInstance().record_max, mDonateRecord.Count);
		for (int i = 0; i < count; i++)
		{
			logs.Add(mDonateRecord[i].ToJson());
		}
		saveRoot.Add("donateRecord", logs);
		BJUtility.SaveBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgDonate", saveRoot);
	}

	public void LoadRecord()
	{
		mDonateRecord.Clear();
		JsonValue json = BJUtility.LoadBattleLog(PlayerInfo.GetInstance().GetGpId() + "_MsgDonate");
		if (json == null || json.IsNull())
		{
			return;
		}
		JsonValue logs = json.Get("donateRecord");
		for (int i = 0; i < logs.GetLength(); i++)
		{
			mDonateRecord.Add(new DonateMsgRecordItem(logs.Get(i)));
		}
	}
}
