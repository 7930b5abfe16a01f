/*
 * Lazy singleton holding the third-party account of the current login: its id, user name, SDK type
 * and image URL. Login and IsLogined pass straight to GamePlatform. PostLogin stores the account
 * and, if its id is not blank, marks the platform as logged in and copies the id and type into
 * SessionManager. BindAccount sends the stored account with the session login id to the SLB. On
 * success it copies the account into SessionManager and saves the session. InitAnzhiParam fills
 * anzhiParam from a JSON reply.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class DorberioAccountManager
{
    private string thirdId;
    private string userName;
    private int sdkType;
    private string imageURL;
    private static DorberioAccountManager instance;

	/// <summary>
	/// InitAnzhiParam sets its cptoken, deviceId and exurl keys, overwriting any earlier values.
	/// </summary>
	public Dictionary<string, string> anzhiParam = new Dictionary<string, string>();
	
    /// <summary>
    /// Set only through SetDoBind and read by IsBindAccount; BindAccount clears it before sending.
    /// </summary>
    private bool isDoBind = false;
    private bool isSocialSDKType = false;
    public static DorberioAccountManager GetInstance()
    {
        if (instance == null)
        {
            instance = new DorberioAccountManager();
        }
        return instance;
    }

    public void Init()
    {
    }

    /// <summary>
    /// 進行登入
    /// </summary>
    public void Login()
    {
        GamePlatform.GetInstance().Login();
    }

    /// <summary>
    /// 是否登入過
    /// </summary>
    public bool IsLogined()
    {
        return GamePlatform.GetInstance().IsLogined();
    }

    /// <summary>
    /// 每次點擊進入登入遊戲
    /// </summary>
    /// <param name="thirdId"></param>
    public void PostLogin(string thirdId, string userName, int sdkType)
    {
        this.thirdId = thirdId;
        this.userName = userName;
        this.sdkType = sdkType;

        // SDK types 102, 108 and 220 count as social; the flag is worked out again on every
        // PostLogin.
        isSocialSDKType = this.sdkType == 102
            || this.sdkType == 108
            || this.sdkType == 220;
        // A blank or whitespace-only id still stores the values here but leaves platform state and
        // session untouched.
        if (HasThirdId())
        {
            GamePlatform.GetInstance().SetLoginState(true);

            SessionManager.GetInstance().SetThirdId(GetThirdId());
            SessionManager.GetInstance().SetAccountType(GetSDKType());
        }
    }

    public void SetImageURL(string url)
    {
        this.imageURL = url;
    }
    public string GetImageURL()
    {
        return imageURL;
    }
    public bool IsSocialSDKType()
    {
        return isSocialSDKType;
    }
    public bool HasThirdId()
    {
        // IsNullOrEmpty guards the Trim call; the second test rejects ids made only of spaces.
        return !string.IsNullOrEmpty(thirdId) && !string.IsNullOrEmpty(thirdId.Trim());
    }

    public void SetThirdId(string id)
    {
        thirdId = id;
    }

    public string GetThirdId()
    {
        return thirdId;
    }

    public string GetUserName()
    {
        return userName;
    }

    public int GetSDKType()
    {
        return sdkType;
    }


    public void SetDoBind(bool val)
    {
        isDoBind = val;
    }

    public bool IsBindAccount()
    {
        return isDoBind;
    }

    public void BindAccount()
    {
        BJDebug.Log("[GalrotraAccountManager] BindAccount...");

        SetDoBind(false);
        // Goes to the SLB address held by SocketManager; the bind flag has already been cleared,
        // whatever the outcome.
        SocketNetCommand cmd = new SocketNetCommand((short)451, BindSuccess, BindFail);
        cmd.SetHost(SocketManager.GetInstance().GetSLBIPAddress());
        cmd.SetPort(SocketManager.GetInstance().GetSLBPort());
        cmd.SetNoBlock();
        cmd.UnAddGID();
        cmd.AddField("uid", SessionManager.GetInstance().GetLoginId());
        cmd.AddField("account", thirdId);
        cmd.AddField("accountType", sdkType);
        SocketManager.GetInstance().Send(cmd);
    }

    void BindSuccess(JsonValue json)
    {
        BJDebug.Log("[GalrotraAccountManager] BindAccount BindSuccess");

        // The session changes only once the server confirms, and is then saved; BindFail only
        // logs, leaving the session as it was.
        SessionManager.GetInstance().SetThirdId(thirdId);
        SessionManager.GetInstance().SetAccountType(sdkType);

        SessionManager.GetInstance().Save();
    }

    void BindFail(JsonValue json)
    {
        BJDebug.Log("[GalrotraAccountManager] BindAccount BindFail");
    }

	public void InitAnzhiParam (JsonValue json)
    {
        string cptoken = string.Empty;
        string deviceId = string.Empty;
        string exurl = string.Empty;

        // Each field that JsonValue.IsNull reports as null becomes an empty string, so these three
        // keys never hold null.
        if (!JsonValue.IsNull(json.Get("cptoken")))
        {
            cptoken = json.Get("cptoken").GetString();
        }

        if (!JsonValue.IsNull(json.Get("deviceId")))
        {
            deviceId = json.Get("deviceId").GetString();
        }

        if (!JsonValue.IsNull(json.Get("exurl")))
        {
            exurl = json.Get("exurl").GetString();
        }

        anzhiParam["cptoken"] = cptoken;
        anzhiParam["deviceId"] = deviceId;
        anzhiParam["exurl"] = exurl;

    }
}
