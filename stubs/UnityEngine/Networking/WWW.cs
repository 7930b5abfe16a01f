// Stand-in for the Unity engine (UnityEngine): WWW, the older web download. It goes through the same transport
// as UnityWebRequest (a real request on a background task, this machine and file:// URLs only) and is done as
// soon as the response is in, so a busy-wait on isDone ends. A coroutine yielding it waits until then.
using System;
using System.Collections;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : IEnumerator, IDisposable
	{
		readonly Task<WebResponse> task;

		public WWW(string url)
		{
			task = WebTransport.Start("GET", url, null, null);
		}

		public bool isDone { get { return task.IsCompleted; } }

		WebResponse Response
		{
			get { return task.IsCompleted && !task.IsFaulted && !task.IsCanceled ? task.Result : null; }
		}

		/// <summary>Null on success; the failure, or the HTTP status of an error answer, otherwise.</summary>
		public string error
		{
			get
			{
				if (!isDone) return null;
				WebResponse r = Response;
				if (r == null) return "Request failed";
				if (r.error != null) return r.error;
				return r.code >= 400 ? r.code + " " + (System.Net.HttpStatusCode)r.code : null;
			}
		}

		public byte[] bytes
		{
			get
			{
				WebResponse r = Response;
				return r != null ? r.data : new byte[0];
			}
		}

		public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }

		public static string EscapeURL(string s) { return WebTransport.Escape(s); }

		public void Dispose() { }

		object IEnumerator.Current { get { return null; } }
		bool IEnumerator.MoveNext() { return !isDone; }
		void IEnumerator.Reset() { }
	}
}
