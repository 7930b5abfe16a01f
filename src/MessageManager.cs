/*
 * Routes server message arrays to EventNotificationCenter listeners keyed by PROTOCOL_MSG_ plus
 * the message type number, so type 3 uses PROTOCOL_MSG_3. AddListener and RemoveListener build the
 * same key from a ChatType cast to short or from a raw short, so both share one key space.
 */
using UnityEngine;

public class MessageManager : MonoBehaviour {
	public static MessageManager Instance{ get; private set; }
	private const string PREFIX_MSG_TYPE = "PROTOCOL_MSG_";

	private void Awake() {
		Instance = this;
	}

	public void AddListener (ChatType worldChat, EventNotificationCenter.Callback<JsonValue> onMessage)
    {
		EventNotificationCenter.GetInstance ().AddListener (PREFIX_MSG_TYPE+(short)worldChat, onMessage);
    }

	public void RemoveListener(short msgType, EventNotificationCenter.Callback<JsonValue> onMessage) {
	    // Removal is done only when eventTable already holds the key.
	    if(EventNotificationCenter.GetInstance().eventTable.ContainsKey(PREFIX_MSG_TYPE + msgType)){
	        EventNotificationCenter.GetInstance().RemoveListener(PREFIX_MSG_TYPE + msgType, onMessage);
        }
	}

	public void RemoveListener (ChatType worldChat, EventNotificationCenter.Callback<JsonValue> onMessage)
	{
        if (EventNotificationCenter.GetInstance().eventTable.ContainsKey(PREFIX_MSG_TYPE + (short)worldChat))
        {
            EventNotificationCenter.GetInstance().RemoveListener(PREFIX_MSG_TYPE + (short)worldChat, onMessage);
		}
    }

	public bool OnMessage(JsonValue json) {
		for (int i = 0; i < json.GetLength (); i++) {
			short msgType = (short)json.Get (i).Get ("type").GetInt ();
			JsonValue msg = json.Get (i);
			EventNotificationCenter.GetInstance ().Broadcast (PREFIX_MSG_TYPE + msgType, msg);

		    // Every element is broadcast twice, first under its type key and then under
		    // system_message.
		    EventNotificationCenter.GetInstance().Broadcast("system_message", json.Get(i));
        }

		return !json.IsNull() && json.GetLength () != 0;
	}
}
