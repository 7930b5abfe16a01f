/*
 * Sends HTTP GET and POST requests and byte downloads through coroutines on a scene singleton, and
 * hands each result to a caller delegate. Get and Post pass the reply text through
 * JsonUtility.ToObject, or pass null on a network error. Download merges concurrent requests for
 * one URL by keeping one combined delegate per URL in downloadCallback. The coroutine takes that
 * delegate out and removes it before calling it. GetHttpSign builds a signed JSON body.
 */
using SystemDelegate;
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.Collections.Generic;

public class HttpManager : MonoBehaviour
{
    public static HttpManager Instance
    {
        get
        {
            return _instance;
        }
    }

    /// <summary>
    /// Set in Awake, so Instance is null until the component has woken, and a later instance
    /// replaces the earlier one.
    /// </summary>
    private static HttpManager _instance;

    /// <summary>
    /// Maps each URL being downloaded to the combined callbacks of every caller waiting for it; a
    /// key exists only from Download until its coroutine finishes or Clear runs.
    /// </summary>
    private Dictionary<string, BytesDelegate> downloadCallback = new Dictionary<string, BytesDelegate>();

    private void Awake()
    {
        _instance = this;
    }

	/// <summary>
	/// 获取HTTP消息头签名信息
	/// </summary>
	/// <returns>带签名的请求数据</returns>
	public string GetHttpSign(JsonValue jsonData)
	{
		// The four identity fields are added to the caller's object before hashing, so the sign
		// covers them and the caller's JsonValue is changed in place.
		jsonData.Add("gpId", PlayerInfo.GetInstance().GetGpId());
		jsonData.Add("loginId", SessionManager.GetInstance().GetLoginId());
		jsonData.Add("name", SessionManager.GetInstance().GetLoginName());
		jsonData.Add("areaId", SessionManager.GetInstance().GetLastAreaId());
		
		// The sign is Md5Sum.Encode over the serialized data with the crypt sign string appended
		// after it, and both are then wrapped under root and sign.
		string sign = Md5Sum.Encode(JsonUtility.ToString(jsonData) + SeekletManager.GetInstance().GetCryptSign());
		
		JsonValue signValue = JsonValue.Object();
		signValue.Add("root", jsonData);
		signValue.Add("sign", sign);
		
		return JsonUtility.ToString(signValue);
	}

	public void Get(string url, string postDataStr, NetDelegate successFun)
	{
		if (PlatformMetaData.Instance.isDebugMode) {
			BJDebug.LogCG("HTTP GET URL: " + url + ", Content: " + postDataStr);
		}
		StartCoroutine(HttpGetCoroutine(url, postDataStr, successFun));
    }

    private IEnumerator HttpGetCoroutine(string url, string postDataStr, NetDelegate successFun)
    {
        // The separator is added only when there is data: a base URL plus x=1 gives base?x=1, and
        // an empty string leaves the URL unchanged.
        using (UnityWebRequest www = UnityWebRequest.Get(url + (string.IsNullOrEmpty(postDataStr) ? string.Empty : "?") + postDataStr))
        {
            yield return www.Send();
            // On a network error the callback is invoked with null, for GET and POST alike.
            if (www.isError)
            {
                BJDebug.Log(www.error);
                if (successFun != null) successFun(null);
            }
            else
            {
                var text = www.downloadHandler.text;
                if (PlatformMetaData.Instance.isDebugMode)
                {
                    BJDebug.LogCG("HTTP GET URL: " + url + ", Result: " + text);
                }
                if (successFun != null) successFun(JsonUtility.ToObject(text));
            }
        }
	}

	public void Post(string url, string postDataStr, NetDelegate successFun)
	{
		if (PlatformMetaData.Instance.isDebugMode) {
			BJDebug.LogCG("HTTP POST URL: " + url + ", Content: " + postDataStr);
		}
		StartCoroutine(HttpPostCoroutine(url, postDataStr, successFun));
	}

    private IEnumerator HttpPostCoroutine(string url, string postDataStr, NetDelegate successFun)
    {
        using (UnityWebRequest www = UnityWebRequest.Post(url, postDataStr))
        {
            yield return www.Send();
            if (www.isError)
            {
                BJDebug.Log(www.error);
                if (successFun != null) successFun(null);
            }
            else
            {
                var text = www.downloadHandler.text;
                if (PlatformMetaData.Instance.isDebugMode)
                {
                    BJDebug.LogCG("HTTP POST URL: " + url + ", Result: " + text);
                }
                if(successFun != null)
                    successFun(JsonUtility.ToObject(text));
            }
        }
	}

	public void Download(string url, BytesDelegate successFun)
	{
		if (PlatformMetaData.Instance.isDebugMode)
		{
			BJDebug.LogCG("HTTP Download URL: " + url);
		}
		// 宿主没有图片直接返回
		if (string.IsNullOrEmpty(url))
		{
		    if (successFun != null)
		        successFun(null);

		    return;
		}

        //如果下载队列里有这张图了，把回调加到队列里去
        if (downloadCallback.ContainsKey(url))
        {
            // A download for this URL is already running, so the callback joins it instead of
            // starting a second request, and all joined callbacks get the same bytes.
            downloadCallback[url] += successFun;
            return;
        }
        //没有的话，添加到下载队列，然后下载啦
        downloadCallback[url] = successFun;
        StartCoroutine(DownloadCoroutine(url));
    }

    private IEnumerator DownloadCoroutine(string url)
    {
        using (UnityWebRequest www = UnityWebRequest.Get(url))
        {
            yield return www.Send();
            BytesDelegate successFun = null;
            //取出回调函数
            downloadCallback.TryGetValue(url, out successFun);
            //把图片从队列里移除
            downloadCallback.Remove(url);

            if (www.isError)
            {
                BJDebug.Log(www.error);
                if(successFun != null)
                    successFun(null);
            }
            else
            {
                var content = www.downloadHandler.data;
                if(successFun != null)
                    try{//防止业务方处理图片时挂掉
                        successFun(content);
                    }
                    catch(System.Exception e){
                        BJDebug.LogCR("[HttpManager] DownloadCoroutine Callback ERROR:" + e.StackTrace);
                    }
            }
        }
    }

    public void Clear()
    {
        downloadCallback.Clear();
    }

    private void OnDestroy()
    {
        Clear();
    }
}
