/*
 * Turns game StatType events into GamePlatform stat or pay-confirm calls carrying a JSON snapshot
 * of session and role data, through a lazily created singleton. The isLogin_ flag is set by
 * LoginServer, CreateRole, RoleLevelUp and LoginGame and cleared by LogoutGame. It decides whether
 * CreateRoleData adds role, currency and guild fields. Exceptions inside OnStat are logged and not
 * rethrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatManager
{
	private static StatManager instance_;
	
	public StatManager()
	{
	}
	
	public static StatManager GetInstance()
	{
		if (instance_ == null) {
			instance_ = new StatManager();
			instance_.Init();
		}
		return instance_;
	}
	
	private void Init()
	{
	}
	
	private bool isLogin_ = false;

	private Dictionary<StatType, int> kaopuStatDic_ = new Dictionary<StatType, int>(default(FastEnumIntEqualityComparer<StatType>));

	/// <summary>
	/// Set from outside to supply guild JSON; a null delegate or a JsonNull result leaves the guild
	/// fields out.
	/// </summary>
	public delegate JsonValue GetguildInfo();
	public GetguildInfo getguildinfo;
	public void OnStat(StatType t, JsonValue json = null)
	{
		try {
			switch (t) {
			// Register, GameReady and TutorialCompletion leave isLogin_ unchanged, so their
			// snapshot carries role fields only if an earlier event set it.
			case StatType.Register:
				HandleStat(SdkType.StatRegister, CreateRoleData());
				break;
			case StatType.LoginServer:
				isLogin_ = true;
				HandleStat(SdkType.StatLoginServer, CreateRoleData());
				break;
			case StatType.CreateRole:
				isLogin_ = true;
				HandleStat(SdkType.StatCreateRole, CreateRoleData());
				break;
			case StatType.RoleLevelUp:
				isLogin_ = true;
				HandleStat(SdkType.StatRoleLevelup, CreateRoleData());
				break;
			case StatType.GameReady:
				HandleStat(SdkType.StatGameReady, CreateRoleData());
				break;
			case StatType.TutorialCompletion:
				HandleStat(SdkType.StatTutorialCompletion, CreateRoleData());
				break;
			// Caller-supplied JSON is used as is; without it, the role snapshot is sent, and
			// HandlePayConfirm reads orderId, itemId and price from it.
			case StatType.PayConfirm:
				if( json == null ){
					json = CreateRoleData();
				}
				HandlePayConfirm(json);
				break;
			// Only flips the flag; no stat is sent.
			case StatType.LoginGame:
				isLogin_ = true;
				break;
			case StatType.LogoutGame:
				isLogin_ = false;
				break;
			default:
				break;
			}
		} catch (Exception e) {
			BJDebug.Log(e.ToString());
		}
	}
	
	private bool HandlePayConfirm(JsonValue json){
		GamePlatform.GetInstance().PayConfirm(
				json.Get("orderId").GetString(), 
				json.Get("itemId").GetString(), 
				json.Get("price").GetDouble(),
				JsonUtility.ToString(json));
		return true;
	}

	/// <summary>
	/// Serializes the JSON and delegates to the string overload.
	/// </summary>
	public void HandleStat(int sdkType, JsonValue json)
	{
		HandleStat(sdkType, JsonUtility.ToString(json));
	}

	public void HandleStat(int sdkType, string data)
	{
		GamePlatform.GetInstance().Stat(sdkType, data);
	}

	/// <summary>
	/// Session fields are always added. The role, time, currency, level and guild block is added
	/// only while isLogin_ is true, and the guild delegate is invoked once per field read.
	/// </summary>
	public JsonValue CreateRoleData()
	{
		var json = JsonValue.Object ();
		json.Add("loginId", SessionManager.GetInstance().GetLoginId());
		json.Add("serverId", SessionManager.GetInstance().GetLastAreaId());
		json.Add("serverName", SessionManager.GetInstance().GetCurrentServerName());
		if( isLogin_ ){
			if( PlayerInfo.GetInstance() != null ){
				json.Add("roleId", PlayerInfo.GetInstance().GetGpId());
				json.Add("roleName", PlayerInfo.GetInstance().GetName());
				json.Add("vipLevel", PlayerInfo.GetInstance().GetVipLevel());
				json.Add("roleCTime", PlayerInfo.GetInstance().GetCreateTime());

			}
			json.Add("roleLevelMTime", GameManager.GetInstance().GetCurrentTime());
			if( KnapsackManager.GetInstance() != null ){
				json.Add("coin", KnapsackManager.GetInstance().GetItemNum(101));
				json.Add("money", KnapsackManager.GetInstance().GetItemNum(102));
			}
			if( PlayerInfo.GetInstance() != null ){
				if( PlayerInfo.GetInstance().GetLevel().ToString() != null )
				{
					json.Add("roleLevel", PlayerInfo.GetInstance().GetLevel());
				}
			}
			if(getguildinfo != null && !getguildinfo().IsNull())
			{
				json.Add("guildId", getguildinfo().Get("id").GetString());
				json.Add("guildName", getguildinfo().Get("name").GetString());
				json.Add("guildLeader", getguildinfo().Get("lordGpId").GetString());
				json.Add("guildLevel", getguildinfo().Get("guildLevel").GetString());
			}
		}
		return json;
	}
}
