// Stand-in for Unity's web requests (WWW; UnityEngine.Experimental.Networking's UnityWebRequest, UploadHandler(Raw), DownloadHandler(Buffer)): real HTTP through HttpClient, finished while the loop polls isDone.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	// One HTTP exchange run on the thread pool. HttpClient takes the proxy from the http_proxy variable.
	internal class HttpJob
	{
		// HttpClient's own limit of 100 s ends a request that hangs.
		static readonly HttpClient Client = new HttpClient();
		readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		volatile bool _done, _aborted;
		public long code;
		public string reason, error;
		public byte[] data;
		public bool done { get { return _done; } }

		public HttpJob(string method, string url, byte[] body, Dictionary<string, string> headers)
		{
			HttpRequestMessage msg;
			try { msg = new HttpRequestMessage(new HttpMethod(method), url); }
			catch (Exception e) { error = e.Message; _done = true; return; }
			if (body != null) msg.Content = new ByteArrayContent(body);
			if (headers != null)
				foreach (KeyValuePair<string, string> h in headers)
					if (!msg.Headers.TryAddWithoutValidation(h.Key, h.Value) && msg.Content != null)
					{
						msg.Content.Headers.Remove(h.Key);
						msg.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
					}
			Task.Run(() => Run(msg));
		}

		async Task Run(HttpRequestMessage msg)
		{
			try
			{
				using (HttpResponseMessage response = await Client.SendAsync(msg, _cancel.Token))
				{
					data = await response.Content.ReadAsByteArrayAsync(_cancel.Token);
					reason = response.ReasonPhrase;
					code = (long)response.StatusCode;
				}
			}
			catch (OperationCanceledException) { error = _aborted ? "Request aborted" : "Request timeout"; code = 0; }
			catch (Exception e) { error = e.GetBaseException().Message; code = 0; }
			finally { msg.Dispose(); _done = true; }
		}

		public void Abort() { if (!_done) { _aborted = true; _cancel.Cancel(); } }
	}

	// An HTTP GET; also a yield instruction that waits until it is done. Unlike UnityWebRequest, an HTTP error status is an error too.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly HttpJob _job;

		public WWW(string url) { _job = new HttpJob("GET", url, null, null); }

		// No cache here: the bundle is downloaded every time.
		public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }

		internal override bool keepWaiting { get { return !isDone; } }
		bool isDone { get { return _job.done; } }
		public float progress { get { return isDone ? 1f : 0f; } }
		public string error { get { return !isDone ? null : _job.error ?? (_job.code >= 400 ? _job.code + " " + _job.reason : null); } }
		byte[] bytes { get { return isDone && _job.data != null ? _job.data : new byte[0]; } }
		// Images are not decoded: a blank texture stands for the downloaded picture.
		public Texture2D texture { get { return new Texture2D(); } }
		public AssetBundle assetBundle { get { return error == null ? AssetBundle.LoadFromMemory(bytes) : null; } }
		public void Dispose() { _job.Abort(); }
	}
}

namespace UnityEngine.Experimental.Networking
{
	public class UploadHandler
	{
		internal byte[] payload;
	}

	public class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data) { payload = data; }
	}

	public class DownloadHandler
	{
		internal byte[] received;
		public string text { get { return received == null ? null : System.Text.Encoding.UTF8.GetString(received); } }
	}

	public class DownloadHandlerBuffer : DownloadHandler { }

	// The operation that Send returns: done when the request is.
	class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal UnityWebRequest webRequest;
		internal override bool isDone { get { return webRequest.isDone; } }
		public override float progress { get { return webRequest.isDone ? 1f : 0f; } }
	}

	// isError is only for transport failures (no connection, timeout, abort); an HTTP error status shows in responseCode.
	public class UnityWebRequest : IDisposable
	{
		readonly Dictionary<string, string> _headers = new Dictionary<string, string>();
		readonly string _url, _method;
		HttpJob _job;
		public UploadHandler uploadHandler;
		public DownloadHandler downloadHandler;

		public UnityWebRequest(string url, string method) { _url = url; _method = method; }

		public void SetRequestHeader(string name, string value) { _headers[name] = value; }

		public AsyncOperation Send()
		{
			if (_job == null) _job = new HttpJob(_method, _url, uploadHandler != null ? uploadHandler.payload : null, _headers);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		public bool isDone
		{
			get
			{
				if (_job == null || !_job.done) return false;
				if (downloadHandler != null && downloadHandler.received == null) downloadHandler.received = _job.data ?? new byte[0];
				return true;
			}
		}
		public bool isError { get { return isDone && _job.error != null; } }
		public string error { get { return isDone ? _job.error : null; } }
		public long responseCode { get { return isDone ? _job.code : 0; } }
		// Unity aborts a request still running when it is disposed.
		public void Dispose() { if (_job != null) _job.Abort(); }
	}
}
