/*
 * Holds build and runtime settings in a ScriptableObject loaded from the Resources asset named
 * PLATFORM_METADATA_NAME, falling back to a fresh instance with these field defaults when no asset
 * is found. Other code reads the server endpoint, SDK flags and language through the lazily
 * created static Instance.
 */
using System;
using UnityEngine;

public class PlatformMetaData : ScriptableObject
{
	public const string PLATFORM_METADATA_NAME = "PlatformMetaData";

	public const string ASSET_EXTENSION= ".asset";

	[SerializeField]
	public int versionCode = 22;

	[SerializeField]
	public bool isDebugMode;
	[SerializeField]
	public bool isSimpleChinese;
	
	[SerializeField]
	public SystemLanguage language = SystemLanguage.Chinese;
	[SerializeField]
	public bool isFixedLanguage = true;

	[Serializable]
	public class BuildConfig
	{
		[SerializeField]
		public bool isSpecialChannel;

		[SerializeField]
		public string channelName = "galrotra";
	}

	[SerializeField]
	public PlatformMetaData.BuildConfig buildConfig = new BuildConfig ();
	
	[SerializeField]
	public PlatformType platformType;
	
	[SerializeField]
	public int SdkType;

	[SerializeField]
	public bool isThirdSDK = true;
	
	[SerializeField]
	public bool isErrorTip;
	[SerializeField]
	public bool moveSpeedUp;

	public bool isEnableLog = true;

	[SerializeField]
	public bool onlyDisplayChineseServer;

	public string topSLBHost = "slb.game.example";

	public int topSLBPort = 13234;

	public bool IsThirdSDK ()
	{
		return isThirdSDK;
	}

	private static PlatformMetaData instance;

	public static PlatformMetaData Instance {
		get {
			if (instance == null) {
				instance = Resources.Load(PLATFORM_METADATA_NAME) as PlatformMetaData;
				if( instance == null ){
					instance = ScriptableObject.CreateInstance<PlatformMetaData>();
				}
			}
			return instance;
		}
	}
	
	/// <summary>
	/// Error tips need both flags: with isDebugMode false the result is false whatever isErrorTip
	/// holds.
	/// </summary>
	public bool IsErrorTip(){
		if( !isDebugMode ){
			return false;
		}
		return Instance.isErrorTip;
	}

	/// <summary>
	/// With isFixedLanguage true, which is the default, the configured language wins over the
	/// device's Application.systemLanguage.
	/// </summary>
	public SystemLanguage GetLanguage(){
		if(isFixedLanguage){
			return language;
		}

		return Application.systemLanguage;
	}
}
