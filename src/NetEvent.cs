/// <summary>
/// Holds a single string constant, RESPONSE_EVENT, whose value equals its name.
/// </summary>
public class NetEvent
{
	public const string RESPONSE_EVENT = "RESPONSE_EVENT";
}
