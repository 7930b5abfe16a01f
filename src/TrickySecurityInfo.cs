/*
 * Snapshot of the player's security statistics parsed from a server JSON object: two rates kept as
 * the strings the server sent, plus theft, duty and catch counts.
 */
using UnityEngine;

public class TrickySecurityInfo
{
	public TrickySecurityInfo(JsonValue json)
	{
		catchSuccessRate = json.Get("catchSuccessRate").GetString();
		redeemLossRate = json.Get("redeemLossRate").GetString();
		stolenCount = json.Get("stolenCount").GetInt();
		onDutyCount = json.Get("onDutyCount").GetInt();
		catchCount = json.Get("catchCount").GetInt();
	}

	public string catchSuccessRate { get; private set; }
	public string redeemLossRate { get; private set; }
	public int stolenCount { get; private set; }
	public int onDutyCount { get; private set; }
	public int catchCount { get; private set; }
}
