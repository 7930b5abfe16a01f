
/// <summary>
/// 网络数据的数据协议
/// </summary>
public class NetCommand
{
    ///<summary>
    ///cmd的类型
    ///</summary>
	protected short code_;
    /// <summary>
    /// Holds the request body; SetField replaces it outright, while AddField adds to the current
    /// one.
    /// </summary>
    protected JsonValue fieldMap_ = new JsonValue();

    public string Codes
    {
        get;
        set;
    }

    public int SpanTime
    {
        get;
        set;
    }

    /// <summary>
    /// 设置HTTP消息体
    /// </summary>
    /// <param name="fields">数据对象</param>
    public void SetField(JsonValue fields)
    {
        fieldMap_ = fields;
	}

    /// <summary>
    /// 获取Http消息体
    /// </summary>
    public JsonValue FieldMap
    {
        get
        {
            return fieldMap_;
        }
    }

    /// <summary>
    /// 提交Http消息体某Key值的数据
    /// </summary>
    /// <param name="key">键</param>
    /// <param name="value">值</param>
    public void AddField<T>(string key, T value)
    {
        fieldMap_.Add(key, value);
    }

    /// <summary>
    /// 获取命令的cmd值
    /// </summary>
    public short GetCommandCode()
    {
        return code_;
    }

	public virtual void Response(string recvStr)
	{
	}

    /// <summary>
    /// 是否使用2进制乱码如果发送
    /// </summary>
    /// <returns></returns>
    public virtual bool IsUseBinary()
    {
        return false;
    }
}
