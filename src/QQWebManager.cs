/*
 * Keeps web-login credentials and VIP flags in a lazily created singleton's string-keyed map, and
 * sends the commands that refresh VIP state, push it to the game server and start a VIP purchase.
 * Credentials stored through AddParam are read back into the RefreshQQVIP and BuyYellowVIP
 * requests, so those calls depend on the params being set first; missing keys go out as empty
 * strings. A refresh success overwrites the four VIP values and then chains PushVIPToServer.
 */
using System.Collections.Generic;
using UnityEngine;

public class QQWebManager 
{
	private static QQWebManager instance;
	public const string OPENID = "openid";
	public const string OPENKEY = "openkey";
	public const string PF = "pf";
	public const string PFKEY = "pfkey";
	public const string IS_YELLOW_VIP = "is_yellow_vip";
	public const string IS_YELLOW_YEAR_VIP = "is_yellow_year_vip";
	public const string YELLOW_VIP_LEVEL = "yellow_vip_level";
	public const string IS_YELLOW_HIGH_VIP = "is_yellow_high_vip";
	public const string TOKENTYPE = "tokentype";
	public const string DISCOUNTID = "discountid";

	private const short CMD_REFRESH_QQ_YELLOW_INFO = 203;
	private const short CMD_BUY_YELLOW_VIP = 204;
	private const short CMD_PUSH_TO_SERVER = 30003;

	/// <summary>
	/// Values are boxed string or int depending on the AddParam overload used. GetParam casts to
	/// string and GetParamInt casts to int, so reading a key with the other getter throws
	/// InvalidCastException.
	/// </summary>
	private Dictionary<string, object> _params = new Dictionary<string, object>();

	public static QQWebManager GetInstance()
	{
		if( instance == null )
		{
			instance = new QQWebManager();
		}
		return instance;
	}

	public void Init()
	{
	}
	
	public void AddParam(string key, string val){
		_params[key] = val;
	}

	public void AddParam(string key, int val){
		_params[key] = val;
	}

	public string GetParam(string key)
	{
		if (_params.ContainsKey(key))
			return (string)_params[key];
		else
			return string.Empty;
	}

	/// <summary>
	/// A missing key reads as 0, so IsQQYellowVIP and IsQQYellowYearVIP are false until a login or
	/// refresh stores the flags.
	/// </summary>
	public int GetParamInt(string key)
	{
		if (_params.ContainsKey(key))
			return (int)_params[key];
		else
			return 0;
	}

	public bool HasParam(string key)
	{
		return _params.ContainsKey(key);
	}
	
	public bool IsQQYellowVIP()
	{
		return GetParamInt(IS_YELLOW_VIP) > 0;
	}
	
	public bool IsQQYellowYearVIP()
	{
		return GetParamInt(IS_YELLOW_YEAR_VIP) > 0;
	}

	/// <summary>
	/// Targets the endpoint from PlatformMetaData rather than SocketManager's SLB address, and the
	/// refreshed values are stored only on success; a failure leaves the old flags in place.
	/// </summary>
	public void RefreshQQVIP()
	{
		SocketNetCommand command = new SocketNetCommand(CMD_REFRESH_QQ_YELLOW_INFO, RefreshQQVIPSuccess, RefreshQQVIPFail);
		command.SetHost( PlatformMetaData.Instance.topSLBHost );
		command.SetPort( PlatformMetaData.Instance.topSLBPort );
		command.SetNoBlock();
		command.UnAddGID();
		command.AddField(OPENID, GetParam(OPENID));
		command.AddField(OPENKEY, GetParam(OPENKEY));
		command.AddField(PF, GetParam(PF));
		command.AddField(PFKEY, GetParam(PFKEY));
		command.AddField("storeId", GamePlatform.GetInstance().GetDevice());
		command.AddField("channelId", GamePlatform.GetInstance().GetChannelName());
		SocketManager.GetInstance().SendAsyncCMD(command);
	}
	
	private void RefreshQQVIPSuccess(JsonValue jsonData){
		AddParam(IS_YELLOW_VIP, jsonData.Get(IS_YELLOW_VIP).GetInt());
		AddParam(IS_YELLOW_YEAR_VIP, jsonData.Get(IS_YELLOW_YEAR_VIP).GetInt());
		AddParam(YELLOW_VIP_LEVEL, jsonData.Get(YELLOW_VIP_LEVEL).GetInt());
		AddParam(IS_YELLOW_HIGH_VIP, jsonData.Get(IS_YELLOW_HIGH_VIP).GetInt());
		PushVIPToServer();
	}
	
	private void RefreshQQVIPFail(JsonValue jsonData){}
	
	/// <summary>
	/// Sends the values RefreshQQVIPSuccess has just stored, without setting a host, unlike the
	/// refresh and purchase commands.
	/// </summary>
	private void PushVIPToServer(){
		SocketNetCommand command = new SocketNetCommand(CMD_PUSH_TO_SERVER, PushVIPToServerSuccess, PushVIPToServerFail);
		command.SetNoBlock();
		command.AddField(IS_YELLOW_VIP, GetParamInt(IS_YELLOW_VIP));
		command.AddField(IS_YELLOW_YEAR_VIP, GetParamInt(IS_YELLOW_YEAR_VIP));
		command.AddField(YELLOW_VIP_LEVEL, GetParamInt(YELLOW_VIP_LEVEL));
		command.AddField(IS_YELLOW_HIGH_VIP, GetParamInt(IS_YELLOW_HIGH_VIP));
		SocketManager.GetInstance().SendAsyncCMD(command);
	}
	
	private void PushVIPToServerSuccess(JsonValue jsonData){}
	
	private void PushVIPToServerFail(JsonValue jsonData){}
	
	public void BuyYellowVIP()
	{
		SocketNetCommand command = new SocketNetCommand(CMD_BUY_YELLOW_VIP, BuyYellowVIPSuccess, BuyYellowVIPFail);
		command.SetHost( PlatformMetaData.Instance.topSLBHost );
		command.SetPort( PlatformMetaData.Instance.topSLBPort );
		command.SetNoBlock();
		command.UnAddGID();
		command.AddField(OPENID, GetParam(OPENID));
		command.AddField(OPENKEY, GetParam(OPENKEY));
		command.AddField(PF, GetParam(PF));
		command.AddField(PFKEY, GetParam(PFKEY));
		command.AddField("storeId", GamePlatform.GetInstance().GetDevice());
		command.AddField("channelId", GamePlatform.GetInstance().GetChannelName());
		SocketManager.GetInstance().SendAsyncCMD(command);
	}
	
	/// <summary>
	/// Passes the whole server response, serialized to a string, to the SDK method id BuyYellowVIP.
	/// </summary>
	private void BuyYellowVIPSuccess(JsonValue jsonData){
		MobileSDK.InvokeSDKMethod(SdkType.BuyYellowVIP, JsonUtility.ToString(jsonData));
	}
	
	private void BuyYellowVIPFail(JsonValue jsonData){}
}
