/*
 * Loads icon images by URL with a disk cache under the writable IconData folder, where each file
 * is named by the MD5 of its URL plus .png. A cached file is read back directly. Otherwise the
 * bytes come from socket command 202 on QQ web or from HttpManager.Download, and they are saved
 * when not null before the callback gets them. SetIconTexture turns the bytes into a texture on a
 * UITexture, falling back to a default texture loaded once from Resources.
 */
using System;
using System.IO;
using SystemDelegate;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class IconManager
{
	private const string ICON_PATH = "IconData/{0}";
	private const string ICON_FOLDER = "IconData/";
	private static Texture DefaultIcon;

	private static IconManager _instance = new IconManager();

	public static IconManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public void LoadIcon(string iconURL, BytesDelegate callback)
	{
		string icon = GetIconName(iconURL);

		// An empty URL gives an empty name, whose path is the IconData folder itself. File.Exists
		// is false for a folder, so the request goes to a fetch, and on the HTTP path Download
		// then calls back with null.
		if (!HasIcon(icon))
		{
			if (GamePlatform.GetInstance().IsQQWeb())
			{
				GetQQICON(iconURL, callback);
				return;
			}

			HttpManager.Instance.Download(iconURL, delegate(byte[] bytes) {
				Debug.Log("[IconManager] Finish Download ICON: " + icon);
				if (bytes != null)
					SaveIcon(icon, bytes);
				if (callback != null) {
					callback(bytes);
				}
				return;
			});
		}
		else if (callback != null)
		{
			callback(GetIcon(icon));
		}
	}

	private void GetQQICON(string iconURL, BytesDelegate callback)
	{
	    SocketNetCommand command = new SocketNetCommand((short)202, delegate(JsonValue json) {
	        GetQQICONSuccess(json, iconURL, callback);
	    }, delegate(JsonValue json) {
	        GetQQICONFail(json, callback);
	    });
		command.SetHost(PlatformMetaData.Instance.topSLBHost);
		command.SetPort(PlatformMetaData.Instance.topSLBPort);
		command.SetNoBlock();
		command.UnAddGID();
		
		command.AddField("url", iconURL);
		SocketManager.GetInstance().SendAsyncCMD(command);
		
	}
	
	private void GetQQICONSuccess(JsonValue jsonData, string iconURL, BytesDelegate callback)
	{
		string name = GetIconName(iconURL);
		// The callback runs only when the reply has an icon key; text that is not valid Base64
		// leaves icon null, so nothing is saved and the callback gets null.
		if (jsonData.HasKey("icon"))
		{
		    byte[] icon = null;
		    try
		    {
		        icon = Convert.FromBase64String(jsonData.Get("icon").GetString());
		    }
		    catch (Exception){}
		    if (icon != null)
            {
                SaveIcon(name, icon);
            }
			if (callback != null) {
				callback(icon);
			}
		}

	}
	
	private void GetQQICONFail(JsonValue jsonData, BytesDelegate callback)
	{
		if (callback != null) {
			callback(null);
		}
	}

	private string GetIconName(string iconURL)
	{
		return String.IsNullOrEmpty(iconURL) ? String.Empty : Md5Sum.Encode(iconURL) + ".png";
	}

	public void SetDefaultIcon(UITexture texture)
	{
		texture.mainTexture = GetDefaultIcon();
	}

	public bool SetIconTexture(UITexture texture, byte[] iconData, int width, int height, bool isSetDefaultIcon = true)
	{
		if (iconData == null || iconData.Length <= 0)
		{
			BJDebug.LogCG("[IconManager] Set ICON fail, icon data is null");

			if(isSetDefaultIcon)
				SetDefaultIcon(texture);

			return false;
		}

		// Width and height only size the texture before LoadImage, which resizes it to the decoded
		// image.
		Texture2D icontex = new Texture2D(width, height, TextureFormat.RGB24, false);
		icontex.LoadImage(iconData);

		texture.mainTexture = icontex;
		
		return true;
	}

	private Texture GetDefaultIcon() {
		// Loaded on first use and kept in a static field shared by all callers.
		if (DefaultIcon == null)
		{
			DefaultIcon = Resources.Load<Texture> ("GUI/texture/ZJM_persona5");
		}
		return DefaultIcon;
	}
	
	private bool HasIcon(string filename) {
		string path = BJUtility.GetWritablePath(string.Format(ICON_PATH, filename));
		return File.Exists(path);
	}

	private void SaveIcon(string filename, byte[] bytes) {
		if (bytes == null || bytes.Length <= 0)
			return;

		string path = BJUtility.GetWritablePath(ICON_FOLDER);
		if (!Directory.Exists(path)){
			Directory.CreateDirectory(path);
		}
		BJUtility.WriteBytesToFile(bytes, string.Format(ICON_PATH, filename));
	}

	private byte[] GetIcon(string filename) {
		return ReadAllBytes(BJUtility.GetWritablePath(string.Format(ICON_PATH, filename)));
	}

	public byte[] ReadAllBytes(string path)
	{
		byte[] bytes = null;
		// Returns null when the file is missing.
		if (File.Exists(path))
		{
			using (FileStream sourceFs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
			{
				bytes = new byte[sourceFs.Length];
				sourceFs.Read(bytes, 0, (int)sourceFs.Length);
			} 
		}
		return bytes;
	}
}
