/*
 * Reads a player's id, name, icon, level and online flag from a server JSON object into read-only
 * properties.
 */
using UnityEngine;

public class TrickyPlayerInfo
{
	//Developer / Apple账号Id或Android上googleplay账号Id
	public string gpId { get; private set; }				
	
	public string name { get; private set; }			//玩家昵称
	public string icon { get; private set; }			//玩家上传的自定义头像
	public int level { get; private set; }				//玩家等级
	public bool isOnline { get; private set; }							//是否在线

	public void Init(JsonValue json)
	{
		gpId = json.Get("gpId").GetString();
		name = json.Get("name").GetString();
		icon = json.Get("icon").GetString();
		// Names longer than 30 characters are replaced by the localized default name; a name of
		// exactly 30 is kept.
		if(name.Length > 30)
			name = LanguageManager.GetInstance().GetText("default_name");

		level = json.Get("level").GetInt();
		// Only a value of 1 counts as online.
		isOnline = (json.Get("online").GetInt()) == 1;
	}
}
