/// <summary>
/// One request to a server: the command code, its body and where it goes. The body travels zipped
/// when SetRequestZip is on, and the server zips its reply when SetResponseZip is on.
/// </summary>
public class NetRequest
{
    public short Code { get; set; }

    public string Codes { get; set; }

    public string Body { get; set; }

    public string IP { get; set; }

    public int Port { get; set; }

    public bool IsAsync { get; set; }

    private bool isRequestZip_;

    private bool isResponseZip_;

    /// <summary>SocketManager marks a debug build's request; the transport does not read it.</summary>
    public void SetDevelop(bool isDevelop)
    {
    }

    public void SetRequestZip(bool isZip)
    {
        isRequestZip_ = isZip;
    }

    public bool IsRequestZip()
    {
        return isRequestZip_;
    }

    public void SetResponseZip(bool isZip)
    {
        isResponseZip_ = isZip;
    }

    public bool IsResponseZip()
    {
        return isResponseZip_;
    }
}
