// Stand-in for the Unity engine's web requests (UnityEngine.Networking: UnityWebRequest, DownloadHandler,
// DownloadHandlerBuffer, DownloadHandlerScript). A request is a real HTTP exchange made with HttpClient on a
// background task; its operation completes, and its download handler is fed, on the player loop, when the
// coroutine waiting on it (or the game) next looks. Only this machine is reached (127.0.0.1, localhost, ::1)
// and file:// URLs are read from disk; any other address fails as a network error.
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	/// <summary>What came back: a network error, or a status code, the announced length and the body.</summary>
	internal sealed class WebResponse
	{
		public string error;
		public long code;
		public long contentLength = -1;
		public byte[] data = new byte[0];
	}

	internal static class WebTransport
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false })
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};

		public static Task<WebResponse> Start(string method, string url, byte[] body, string contentType)
		{
			return System.Threading.Tasks.Task.Run(() => Run(method, url, body, contentType));
		}

		static async Task<WebResponse> Run(string method, string url, byte[] body, string contentType)
		{
			var r = new WebResponse();
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
			{
				r.error = "Malformed URL";
				return r;
			}
			if (uri.IsFile)
			{
				try
				{
					r.data = File.ReadAllBytes(uri.LocalPath);
					r.contentLength = r.data.Length;
					r.code = 200;
				}
				catch (Exception e)
				{
					r.error = "Cannot read file: " + e.Message;
				}
				return r;
			}
			if (uri.Scheme != "http" && uri.Scheme != "https")
			{
				r.error = "Unsupported protocol: " + uri.Scheme;
				return r;
			}
			if (!uri.IsLoopback)
			{
				r.error = "Cannot connect to destination host (the stand-in reaches this machine only)";
				return r;
			}
			using (var msg = new HttpRequestMessage(new HttpMethod(method), uri))
			{
				if (body != null)
				{
					msg.Content = new ByteArrayContent(body);
					if (contentType != null) msg.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
				}
				try
				{
					using (HttpResponseMessage resp = await client.SendAsync(msg).ConfigureAwait(false))
					{
						r.code = (long)resp.StatusCode;
						if (resp.Content.Headers.ContentLength.HasValue) r.contentLength = resp.Content.Headers.ContentLength.Value;
						r.data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					}
				}
				catch (Exception e)
				{
					r.error = "Cannot connect to destination host: " + e.Message;
				}
			}
			return r;
		}

		/// <summary>Form encoding as the engine's escaping does it: space as '+', other reserved bytes as %xx.</summary>
		public static string Escape(string s)
		{
			return System.Web.HttpUtility.UrlEncode(s ?? "");
		}
	}

	/// <summary>The operation of a sent request; done once the response has been handed to the request.</summary>
	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }

		public override bool isDone
		{
			get
			{
				webRequest.Pump();
				return m_Done;
			}
		}
	}

	public class UnityWebRequest : IDisposable
	{
		readonly string url;
		readonly string method;
		public DownloadHandler downloadHandler;

		byte[] uploadData;
		string uploadContentType;
		Task<WebResponse> task;
		UnityWebRequestAsyncOperation op;
		WebResponse response;

		UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerBuffer() };
		}

		/// <summary>Sends postData, escaped, as a form body.</summary>
		public static UnityWebRequest Post(string uri, string postData)
		{
			var r = new UnityWebRequest(uri, "POST") { downloadHandler = new DownloadHandlerBuffer() };
			r.uploadData = System.Text.Encoding.UTF8.GetBytes(WebTransport.Escape(postData));
			r.uploadContentType = "application/x-www-form-urlencoded";
			return r;
		}

		/// <summary>Starts the request; a request is sent once.</summary>
		public UnityWebRequestAsyncOperation Send()
		{
			if (op != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its response cannot be retrieved twice.");
			op = new UnityWebRequestAsyncOperation { webRequest = this };
			task = WebTransport.Start(method, url, uploadData, uploadContentType);
			return op;
		}

		/// <summary>Hands a finished response to the download handler and completes the operation.</summary>
		internal void Pump()
		{
			if (response != null || task == null || !task.IsCompleted) return;
			response = task.IsFaulted || task.IsCanceled ? new WebResponse { error = "Request failed" } : task.Result;
			if (response.error == null && downloadHandler != null)
			{
				try
				{
					if (!downloadHandler.Feed(response)) response.error = "Request aborted";
				}
				catch (Exception e) { Debug.LogException(e); }
			}
			op.m_Done = true;
		}

		bool Done
		{
			get
			{
				Pump();
				return response != null;
			}
		}

		/// <summary>A network failure (no connection, aborted); an HTTP error status is not one.</summary>
		public bool isError { get { return Done && response.error != null; } }

		/// <summary>What went wrong in a network failure; null otherwise.</summary>
		public string error { get { return Done ? response.error : null; } }

		public void Dispose() { }
	}

	public class DownloadHandler
	{
		public byte[] data { get { return GetData(); } }
		public string text { get { return GetText(); } }

		protected virtual byte[] GetData() { return null; }

		protected virtual string GetText()
		{
			byte[] d = GetData();
			return d != null ? System.Text.Encoding.UTF8.GetString(d) : null;
		}

		protected virtual bool ReceiveData(byte[] data, int dataLength) { return true; }
		protected virtual void ReceiveContentLength(int contentLength) { }
		protected virtual void CompleteContent() { }
		protected virtual float GetProgress() { return 0f; }

		/// <summary>Chunk buffer handed to ReceiveData; a fresh one per chunk unless the handler brings its own.</summary>
		internal virtual byte[] ChunkBuffer { get { return null; } }

		/// <summary>Hands over the body; false when the handler stopped it.</summary>
		internal bool Feed(WebResponse r)
		{
			if (r.contentLength >= 0) ReceiveContentLength((int)r.contentLength);
			byte[] buffer = ChunkBuffer;
			int size = buffer != null && buffer.Length > 0 ? buffer.Length : 65536;
			for (int at = 0; at < r.data.Length; at += size)
			{
				int n = Math.Min(size, r.data.Length - at);
				byte[] chunk = buffer != null && buffer.Length > 0 ? buffer : new byte[n];
				Buffer.BlockCopy(r.data, at, chunk, 0, n);
				if (!ReceiveData(chunk, n)) return false;
			}
			CompleteContent();
			return true;
		}
	}

	/// <summary>Keeps the whole body in memory.</summary>
	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
		readonly MemoryStream received = new MemoryStream();

		protected override bool ReceiveData(byte[] data, int dataLength)
		{
			received.Write(data, 0, dataLength);
			return true;
		}

		protected override byte[] GetData() { return received.ToArray(); }
	}

	/// <summary>Base of a game-written handler: it gets the body in chunks through ReceiveData.</summary>
	public class DownloadHandlerScript : DownloadHandler
	{
		readonly byte[] preallocated;

		public DownloadHandlerScript() { }

		/// <summary>Each chunk is handed over in this buffer, up to its length.</summary>
		public DownloadHandlerScript(byte[] preallocatedBuffer) { preallocated = preallocatedBuffer; }

		internal override byte[] ChunkBuffer { get { return preallocated; } }
	}
}
