/// <summary>
/// A socket request built on NetCommand that carries its own fields, status-handler table and reply
/// policy. Init registers the success callback for status 0, plus a -2000 network-error handler
/// chosen by the block type. GetSignContent serializes the outgoing envelope once and caches it.
/// Response takes the parsed reply through time sync, SocketManager's global handling, the
/// per-status table and the default fail callback. Setters decide which extras are added, whether
/// global handling runs, the retry limit and any host override. After a network error the command
/// can resend itself through SocketManager.SendWithoutFilter.
/// </summary>
public class SocketNetCommand : NetCommand
{
    /// <summary>
    /// When false, Response skips both SocketManager global checks and goes straight to the status
    /// handler table.
    /// </summary>
    protected bool isDoGlobalHandle_ = true;

    protected bool isCloseConnection_ = true;

    private bool isAddGID_ = true;

    private bool isAddMac_ = true;

    private bool isAddToken_ = true;

    private bool isSyncTime_ = true;

    private bool isSyncDayData_ = true;

    /// <summary>
    /// Decides which -2000 handler ResetNetErrorHandler installs. Change it through SetBlockType so
    /// the handler follows.
    /// </summary>
    protected BlockType mBlockType;

    private bool isSign_ = false;

    /// <summary>
    /// Maps status codes to callbacks, and Init puts the success callback at code 0. SetHandler
    /// replaces the whole table, including the entries added by Init and UseSign.
    /// </summary>
    protected NetStatusHandler statusHandler_ = new NetStatusHandler();

    private bool mIsSendDelay = false;

    public SystemDelegate.NetDelegate defaultFailFunc_;

    public SystemDelegate.NetDelegate successFunc;

    /// <summary>
    /// Cached serialized request. Once it is non-empty, GetSignContent returns it unchanged, so
    /// fields added later are not included.
    /// </summary>
    public string remainContent = string.Empty;

    /// <summary>
    /// Last -2000 reply seen by OnNetError; SendCancle hands it to the fail callback.
    /// </summary>
    protected JsonValue errorJson_;

    protected bool isAssignHost_ = false;

    protected string host_;

    protected int port_ = 0;

    protected bool isDestroy_ = false;

    /// <summary>
    /// With these defaults, a blocking command resends silently up to 3 times after a network error
    /// before a dialog appears.
    /// </summary>
    private bool tryWhenNetError = true;

    private int tryTimesWhenNetError = 3;

    /// <summary>
    /// True when the command was built with a MonoBehaviour. The reply to such a command is then
    /// ignored once that MonoBehaviour compares equal to null.
    /// </summary>
    protected bool isPageRequest_ = false;

    protected UnityEngine.MonoBehaviour mono_;

    protected bool isConfigRequest_ = false;

    /// <summary>
    /// Set on any reply whose "sc" is not -2000, so a network-error reply leaves it false.
    /// </summary>
    public bool isDone;

    /// <summary>
    /// Shared by all instances. Response passes each server "tc" value to it as a double.
    /// </summary>
    private static SystemDelegate.FloatDelegate _timeCheatChecker;

    /// <summary>
    /// Count of silent resends made so far. OnNetError resets it to 0 when it shows the dialog.
    /// </summary>
    private int tryTimes;

    public SocketNetCommand(UnityEngine.MonoBehaviour mono, short code, SystemDelegate.NetDelegate successFun, SystemDelegate.NetDelegate errorFun = null)
    {
        this.Init(mono, code, successFun, errorFun, true);
    }

    /// <summary>
    /// Not tied to a MonoBehaviour, so IsInvalid never rejects its reply.
    /// </summary>
    public SocketNetCommand(short code, SystemDelegate.NetDelegate successFun = null, SystemDelegate.NetDelegate errorFun = null)
    {
        this.Init(null, code, successFun, errorFun, false);
    }

    public static void AddTimeCheatChecker(SystemDelegate.FloatDelegate checker)
    {
        SocketNetCommand._timeCheatChecker += checker;
    }

    public static void RemoveTimeCheatChecker(SystemDelegate.FloatDelegate checker)
    {
        SocketNetCommand._timeCheatChecker -= checker;
    }

    /// <summary>
    /// The success entry for status 0 goes into the table before ResetNetErrorHandler adds the
    /// -2000 entry. The error handler picked here follows mBlockType's current value, and
    /// SetBlockType installs it again later.
    /// </summary>
    private void Init(UnityEngine.MonoBehaviour mono, short code, SystemDelegate.NetDelegate successFun, SystemDelegate.NetDelegate defaultFailFunc, bool isPageRequest)
    {
        this.mono_ = mono;
        this.code_ = code;
        this.isPageRequest_ = isPageRequest;
        NetStatusItemHandler item = new NetStatusItemHandler(0, false, null, successFun, null);
        this.statusHandler_.AddItemHandler(item);
        this.successFunc = successFun;
        this.defaultFailFunc_ = defaultFailFunc;
        this.ResetNetErrorHandler();
        this.isAddGID_ = true;
        this.isAddMac_ = true;
        this.isAddToken_ = true;
    }

    private bool IsInvalid()
    {
        return this.isPageRequest_ && this.mono_ == null;
    }

    private void FakeSc(JsonValue jsonData)
    {
        if (SocketManager.GetInstance().IsUseFakeSc())
        {
            jsonData.Add("sc", SocketManager.GetInstance().GetFakeSc());
        }
    }

    public override void Response(string recvStr)
    {
        JsonValue jsonValue = JsonUtility.ToObject(recvStr);
        int @int = jsonValue.Get("sc").GetInt();
        if (@int != -2000)
        {
            this.isDone = true;
        }
        this.FakeSc(jsonValue);
        EventNotificationCenter.GetInstance().Broadcast<JsonValue>("RESPONSE_EVENT", jsonValue);
        // The RESPONSE_EVENT broadcast above still happens for destroyed or invalid commands; only
        // the steps below are skipped.
        if (this.IsDestroy() || this.IsInvalid())
        {
            UnityEngine.Debug.Log("[SocketNetCommand] Invalid SocketNetCommand");
            return;
        }
        // Each of "d", "tc", "timeZone" and "dayOfWeek" is applied to GameManager only when
        // present in the reply. UnSyncTime turns this whole block off.
        if (this.isSyncTime_)
        {
            if (!jsonValue.Get("d").IsNull())
            {
                int day = jsonValue.Get("d").GetInt();
                GameManager.GetInstance().SetDay(day);
            }
            if (!jsonValue.Get("tc").IsNull())
            {
                long @long = jsonValue.Get("tc").GetLong();
                GameManager.GetInstance().SetCurrentTime(@long);
                if (SocketNetCommand._timeCheatChecker != null)
                {
                    SocketNetCommand._timeCheatChecker((double)@long);
                }
            }
            if (!jsonValue.Get("timeZone").IsNull())
            {
                int int2 = jsonValue.Get("timeZone").GetInt();
                GameManager.GetInstance().SetTimeZone(int2);
            }
            if (!jsonValue.Get("dayOfWeek").IsNull())
            {
                int int3 = jsonValue.Get("dayOfWeek").GetInt();
                GameManager.GetInstance().SetWeekDay(int3);
            }
        }
        // When MustGlobalHandle returns true, no callback of this command runs, not even the fail
        // callback. When GlobalHandle returns true, only the fail callback runs.
        if (this.isDoGlobalHandle_ && SocketManager.GetInstance().MustGlobalHandle(jsonValue, this))
        {
            return;
        }
        if (this.isDoGlobalHandle_ && SocketManager.GetInstance().GlobalHandle(jsonValue))
        {
            if (this.defaultFailFunc_ != null)
            {
                this.defaultFailFunc_(jsonValue);
            }
            return;
        }
        // The fail callback is considered only when the status table reports that no item handled
        // the reply.
        bool flag = this.statusHandler_.Response(jsonValue);
        if (!flag && this.defaultFailFunc_ != null)
        {
            // Chooses what the fail callback receives. If "rsp" has 3 entries, rsp[2] is examined.
            // If rsp[2]'s "command" is not a key in ServerManager's handlerDict, the callback gets
            // rsp[2]; otherwise it gets the whole reply. With length 0, the whole reply is passed.
            int length = jsonValue.Get("rsp").GetLength();
            JsonValue jsonValue2 = jsonValue;
            if (length != 0)
            {
                jsonValue2 = ((length < 1) ? jsonValue.Get("rsp") : jsonValue.Get("rsp").Get(length - 1));
            }
            int int4 = jsonValue2.Get("command").GetInt();
            if (this.defaultFailFunc_ != null)
            {
                if (length != 0 && ServerManager.Instance != null && !ServerManager.Instance.handlerDict.ContainsKey((short)int4))
                {
                    this.defaultFailFunc_(jsonValue.Get("rsp").Get(length - 1));
                }
                else
                {
                    this.defaultFailFunc_(jsonValue);
                }
            }
        }
        // Day-data sync and the chat broadcast run after the callbacks, whether or not any of them
        // handled the reply. They are skipped only by the early returns above.
        if (this.isSyncDayData_ && !jsonValue.Get("d").IsNull())
        {
            SocketManager.GetInstance().SyncDayData(jsonValue.Get("d").GetInt());
        }
        if (!jsonValue.Get("chat").IsNull())
        {
            EventNotificationCenter.GetInstance().Broadcast<JsonValue>("fetch_chat_info", jsonValue);
        }
        // Only logs: codes listed in SocketManager's global handlers, and -2000, are written out.
        if (SocketManager.GetInstance().globalHandlerList.ContainsKey(@int) || @int == -2000)
        {
            BJDebug.LogCG("--------SocketNetCommand Server Time out--------" + @int);
        }
    }

    /// <summary>
    /// Dropping gpId also clears the token flag.
    /// </summary>
    public void UnAddGID()
    {
        this.isAddGID_ = false;
        this.UnAddToken();
    }

    public bool IsAddGID()
    {
        return this.isAddGID_;
    }

    public void UnAddMac()
    {
        this.isAddMac_ = false;
    }

    public void UnSyncTime()
    {
        this.isSyncTime_ = false;
    }

    public bool IsAddMac()
    {
        return this.isAddMac_;
    }

    public void UnAddToken()
    {
        this.isAddToken_ = false;
    }

    /// <summary>
    /// Returns false whatever UnAddToken has set.
    /// </summary>
    public bool IsAddToken()
    {
        return false;
    }

    /// <summary>
    /// Adds a "sign" field with SocketManager's stored value for this command code, and routes
    /// status 1003 to OnDataNew. Call it before GetSignContent caches the payload, or the field is
    /// not sent.
    /// </summary>
    public void UseSign()
    {
        this.isSign_ = true;
        this.AddField("sign", SocketManager.GetInstance().GetSign(this.GetCommandCode()));
        this.AddItemHandler(1003, new SystemDelegate.NetDelegate(this.OnDataNew));
    }

    /// <summary>
    /// For a signed command, stores the server's new "sign" for this command code. The reply is
    /// then still reported to the fail callback.
    /// </summary>
    public void OnDataNew(JsonValue jsonData)
    {
        if (this.isSign_ && !jsonData.Get("sign").IsNull())
        {
            SocketManager.GetInstance().AddSign(this.GetCommandCode(), jsonData.Get("sign").GetString());
        }
        if (this.defaultFailFunc_ != null)
        {
            this.defaultFailFunc_(jsonData);
        }
    }

    public void SetHandler(NetStatusHandler statusHandler)
    {
        this.statusHandler_ = statusHandler;
    }

    public NetStatusHandler GetHandler()
    {
        return this.statusHandler_;
    }

    private void AddItemHandler(int statusCode, SystemDelegate.NetDelegate fun)
    {
        this.statusHandler_.AddItemHandler(new NetStatusItemHandler(statusCode, false, string.Empty, fun, null));
    }

    /// <summary>
    /// Serializes only the raw fields, without the envelope that GetSignContent adds.
    /// </summary>
    public string GetContent()
    {
        return JsonUtility.ToString(this.fieldMap_);
    }

    /// <summary>
    /// Codes &gt;= 20000 or 0 get an envelope with device, player, store, version and language,
    /// plus the current time except for code 20006. For example, code 20010 with an object
    /// fieldMap_ gets "command" and an opId added, is wrapped as a one-element "root" array, and
    /// its "sign" is the MD5 of that array's JSON plus "&amp;" plus the crypt sign. Other codes
    /// send fieldMap_ as "root" with "command" and a sign computed over fieldMap_ alone.
    /// </summary>
    public string GetSignContent()
    {
        if (!string.IsNullOrEmpty(this.remainContent))
        {
            return this.remainContent;
        }
        JsonValue jsonValue = JsonValue.Object();
        if (this.code_ >= 20000 || this.code_ == 0)
        {
            jsonValue.Add("mac", SessionManager.GetInstance().GetMacAddr());
            if (PlayerInfo.GetInstance() != null && !string.IsNullOrEmpty(PlayerInfo.GetInstance().GetGpId()) && this.isAddGID_)
            {
                jsonValue.Add("gpId", PlayerInfo.GetInstance().GetGpId());
            }
            jsonValue.Add("p", GamePlatform.GetInstance().GetStoreValue());
            jsonValue.Add("versionCode", PlatformMetaData.Instance.versionCode);
            jsonValue.Add("lang", LanguageManager.GetInstance().GetLanguage());
            if (this.code_ != 20006)
            {
                jsonValue.Add("tc", GameManager.GetInstance().GetCurrentTime());
            }
            if (this.fieldMap_.IsArray())
            {
                jsonValue.Add("sign", Md5Sum.Encode(JsonUtility.ToString(this.fieldMap_) + "&" + SeekletManager.GetInstance().GetCryptSign()));
                jsonValue.Add("root", this.fieldMap_);
            }
            else
            {
                // This branch adds "command" and "opId" to fieldMap_ itself, so GetContent and
                // GetRootContent show them afterwards.
                JsonValue jsonValue2 = JsonValue.Array();
                this.AddField("command", this.code_);
                this.AddField("opId", PlatformUtility.GenerateGUID());
                jsonValue2.Add(this.fieldMap_);
                jsonValue.Add("root", jsonValue2);
                jsonValue.Add("sign", Md5Sum.Encode(JsonUtility.ToString(jsonValue2) + "&" + SeekletManager.GetInstance().GetCryptSign()));
            }
            // The envelope gets its own GUID, separate from the per-entry opId.
            jsonValue.Add("opId", PlatformUtility.GenerateGUID());
        }
        else
        {
            jsonValue.Add("sign", Md5Sum.Encode(JsonUtility.ToString(this.fieldMap_) + "&" + SeekletManager.GetInstance().GetCryptSign()));
            jsonValue.Add("command", this.code_);
            jsonValue.Add("root", this.fieldMap_);
        }
        this.remainContent = JsonUtility.ToString(jsonValue);
        return this.remainContent;
    }

    /// <summary>
    /// For a non-zero code, each call adds "command" and, unless UnAddGID was called, "gpId" to
    /// fieldMap_. With code 0 the fields are returned untouched.
    /// </summary>
    public JsonValue GetRootContent()
    {
        if (this.code_ != 0)
        {
            this.fieldMap_.Add("command", this.code_);
            if (this.isAddGID_)
            {
                this.fieldMap_.Add("gpId", PlayerInfo.GetInstance().GetGpId());
            }
        }
        return this.fieldMap_;
    }

    public bool IsBlock()
    {
        return this.mBlockType != BlockType.NoBlock;
    }

    public bool IsBlockAndMask()
    {
        return this.mBlockType == BlockType.BlockAndMask;
    }

    public bool IsBlockNoMask()
    {
        return this.mBlockType == BlockType.BlockNoMask;
    }

    /// <summary>
    /// Reinstalls the -2000 handler so that it matches the new type. Blocking types get the
    /// retry-or-dialog path; NoBlock gets the direct fail callback.
    /// </summary>
    public void SetBlockType(BlockType blockType)
    {
        this.mBlockType = blockType;
        this.ResetNetErrorHandler();
    }

    public BlockType GetBlockType()
    {
        return this.mBlockType;
    }

    public void SetNoBlock()
    {
        this.SetBlockType(BlockType.NoBlock);
    }

    public void SetBlockNoMask()
    {
        this.SetBlockType(BlockType.BlockNoMask);
    }

    private void ResetNetErrorHandler()
    {
        if (this.IsBlock())
        {
            this.AddItemHandler(-2000, new SystemDelegate.NetDelegate(this.OnNetError));
        }
        else
        {
            this.AddItemHandler(-2000, new SystemDelegate.NetDelegate(this.OnNetErrorWithNoBlock));
        }
    }

    public void SetDoGlobalHandle(bool doGlobalHandle)
    {
        this.isDoGlobalHandle_ = doGlobalHandle;
    }

    public void SetIsCloseConnection(bool isCloseConnection)
    {
        this.isCloseConnection_ = isCloseConnection;
    }

    public bool IsCloseConnection()
    {
        return this.isCloseConnection_;
    }

    /// <summary>
    /// Marks the host as explicitly assigned. SetPort does not set that flag.
    /// </summary>
    public void SetHost(string host)
    {
        this.host_ = host;
        this.isAssignHost_ = true;
    }

    public void SetPort(int port)
    {
        this.port_ = port;
    }

    public string GetHost()
    {
        return this.host_;
    }

    public int GetPort()
    {
        return this.port_;
    }

    public bool IsAssignHost()
    {
        return this.isAssignHost_;
    }

    public bool IsSendDelay()
    {
        return this.mIsSendDelay;
    }

    public void SetSendDelay(bool delay)
    {
        this.mIsSendDelay = delay;
    }

    public void SetDestroy(bool val)
    {
        this.isDestroy_ = val;
    }

    public bool IsDestroy()
    {
        return this.isDestroy_;
    }

    public void SetIsSyncDayData(bool isSyncDayData)
    {
        this.isSyncDayData_ = isSyncDayData;
    }

    public void SetIsConfigRequest(bool val)
    {
        this.isConfigRequest_ = val;
    }

    public bool IsConfigRequest()
    {
        return this.isConfigRequest_;
    }

    /// <summary>
    /// Enables retries. The default count of -1 keeps the current limit; any other count becomes
    /// the new limit.
    /// </summary>
    public void TryMoreTime(int count = -1)
    {
        this.tryWhenNetError = true;
        if (count != -1)
        {
            this.tryTimesWhenNetError = count;
        }
    }

    public bool IsTryWhenNetError()
    {
        return this.tryWhenNetError;
    }

    /// <summary>
    /// With a limit of 3, tryTimes 0, 1 and 2 still allow a retry, and at 3 this becomes true.
    /// </summary>
    public bool IsTryTimeOver()
    {
        return this.tryTimes >= this.tryTimesWhenNetError;
    }

    /// <summary>
    /// Blocking -2000 handler. A config request resends on every error with no limit. Other
    /// commands resend silently while under the retry limit, then reset the counter and show an
    /// info dialog. The dialog's text is looked up from the reply's "errorMsg", and its button
    /// calls SendAgain.
    /// </summary>
    private void OnNetError(JsonValue json)
    {
        this.errorJson_ = json;
        if (this.IsConfigRequest())
        {
            this.SendAgain(null);
        }
        else if (this.tryWhenNetError && !this.IsTryTimeOver())
        {
            BJDebug.LogCR("[SocketNetCommand Net Error - Block]: try " + this.tryTimes);
            this.tryTimes++;
            this.SendAgain(null);
        }
        else
        {
            this.tryTimes = 0;
            BasicWidgetFactory.GetInstance().CreateInfoDlg(new UIEventListener.VoidDelegate(this.SendAgain), LanguageManager.GetInstance().GetText(json.Get("errorMsg").GetString()));
        }
    }

    /// <summary>
    /// The GameObject parameter lets this method serve as the dialog's VoidDelegate; its value is
    /// not read.
    /// </summary>
    public void SendAgain(UnityEngine.GameObject go)
    {
        BJDebug.LogCR("SendAgain Delay " + this.code_);
        SocketManager.GetInstance().SendWithoutFilter(this);
    }

    public SystemDelegate.NetDelegate GetDefaultFailFun()
    {
        return this.defaultFailFunc_;
    }

    /// <summary>
    /// Hands the stored network-error reply to the fail callback.
    /// </summary>
    private void SendCancle()
    {
        if (this.defaultFailFunc_ != null)
        {
            this.defaultFailFunc_(this.errorJson_);
        }
    }

    /// <summary>
    /// Non-blocking -2000 handler: there is no retry, and the fail callback gets the reply at once.
    /// </summary>
    private void OnNetErrorWithNoBlock(JsonValue jsonData)
    {
        if (this.defaultFailFunc_ != null)
        {
            this.defaultFailFunc_(jsonData);
        }
    }

    private static int GetStatusCode(JsonValue jsonData)
    {
        return jsonData.Get("sc").GetInt();
    }
}
