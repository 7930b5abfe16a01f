/// <summary>
/// A server's reply to one NetRequest; SpanTime is the round trip in milliseconds.
/// </summary>
public class NetResponse
{
    public short Code { get; set; }

    public string Body { get; set; }

    public int SpanTime { get; set; }
}
