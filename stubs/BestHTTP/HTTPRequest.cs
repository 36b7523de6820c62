// Stand-in for the BestHTTP plug-in (BestHTTP): HTTPRequest/HTTPResponse doing real downloads through System.Net.Http.
// The transfer runs on a worker task; its callbacks (Callback for streamed fragments and the end, OnProgress) are queued and
// delivered on the player-loop thread by HTTPManager.OnUpdate(), which a hidden HTTPUpdateDelegator component calls each frame
// and the request's own MoveNext calls when it is yielded (StartCoroutine(request)).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

	public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch }

	public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);
	public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, int downloaded, int downloadLength);

	public static class HTTPManager
	{
		internal static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		private static readonly ConcurrentQueue<Action> mPending = new ConcurrentQueue<Action>();
		private static HTTPUpdateDelegator mDelegator;

		internal static void Post(Action aAction)
		{
			mPending.Enqueue(aAction);
		}

		internal static void CheckDelegator()
		{
			if (mDelegator != null)
				return;
			GameObject go = new GameObject("HTTP Update Delegator");
			UnityEngine.Object.DontDestroyOnLoad(go);
			mDelegator = go.AddComponent<HTTPUpdateDelegator>();
		}

		// Delivers the queued callbacks; main thread only.
		public static void OnUpdate()
		{
			Action action;
			while (mPending.TryDequeue(out action))
			{
				try { action(); }
				catch (Exception e) { UnityEngine.Debug.LogException(e); }
			}
		}
	}

	public class HTTPUpdateDelegator : MonoBehaviour
	{
		void Update()
		{
			HTTPManager.OnUpdate();
		}
	}

	public class HTTPRequest : IEnumerator, IDisposable
	{
		public Uri Uri;
		public HTTPMethods MethodType;
		public bool IsKeepAlive = true;
		public bool DisableCache;
		public bool UseStreaming;
		public int StreamFragmentSize = 4 * 1024;
		public TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);
		public TimeSpan Timeout = TimeSpan.FromSeconds(60);
		public byte[] RawData;
		public OnRequestFinishedDelegate Callback;
		public OnDownloadProgressDelegate OnProgress;

		private CancellationTokenSource mCancel;
		private volatile bool mProgressQueued;
		private volatile bool mFragmentsQueued;
		private int mDownloaded;
		private int mDownloadLength = -1;

		public HTTPRequestStates State { get; internal set; }
		public HTTPResponse Response { get; private set; }
		public Exception Exception { get; private set; }

		public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, true, false, null) { }
		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, true, false, callback) { }
		public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback) : this(uri, methodType, true, false, callback) { }
		public HTTPRequest(Uri uri, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback) : this(uri, HTTPMethods.Get, isKeepAlive, disableCache, callback) { }

		public HTTPRequest(Uri uri, HTTPMethods methodType, bool isKeepAlive, bool disableCache, OnRequestFinishedDelegate callback)
		{
			Uri = uri;
			MethodType = methodType;
			IsKeepAlive = isKeepAlive;
			DisableCache = disableCache;
			Callback = callback;
			State = HTTPRequestStates.Initial;
		}

		public HTTPRequest Send()
		{
			if (State != HTTPRequestStates.Initial && State < HTTPRequestStates.Finished)
				return this;
			State = HTTPRequestStates.Queued;
			Response = null;
			Exception = null;
			mDownloaded = 0;
			mDownloadLength = -1;
			mCancel = new CancellationTokenSource();
			HTTPManager.CheckDelegator();
			CancellationToken token = mCancel.Token;
			Task.Run(() => Run(token));
			return this;
		}

		public void Abort()
		{
			if (State >= HTTPRequestStates.Finished || State == HTTPRequestStates.Initial)
				return;
			if (mCancel != null)
				mCancel.Cancel();
			State = HTTPRequestStates.Aborted;
			HTTPManager.Post(() => { if (Callback != null) Callback(this, null); });
		}

		public void Clear()
		{
			RawData = null;
			Response = null;
			Exception = null;
		}

		public void Dispose()
		{
			if (State < HTTPRequestStates.Finished && mCancel != null)
				mCancel.Cancel();
			Callback = null;
			OnProgress = null;
		}

		#region IEnumerator
		public object Current { get { return null; } }

		public bool MoveNext()
		{
			HTTPManager.OnUpdate();
			return State < HTTPRequestStates.Finished;
		}

		public void Reset()
		{
			throw new NotImplementedException();
		}
		#endregion

		#region Transfer (worker task)
		private async Task Run(CancellationToken aToken)
		{
			bool connected = false;
			HTTPResponse response = null;
			try
			{
				using (CancellationTokenSource total = CancellationTokenSource.CreateLinkedTokenSource(aToken))
				using (CancellationTokenSource connect = CancellationTokenSource.CreateLinkedTokenSource(total.Token))
				{
					total.CancelAfter(Timeout);
					connect.CancelAfter(ConnectTimeout);
					HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
					if (DisableCache)
						message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
					if (RawData != null)
						message.Content = new ByteArrayContent(RawData);
					HTTPManager.Post(() => { if (State == HTTPRequestStates.Queued) State = HTTPRequestStates.Processing; });
					using (HttpResponseMessage reply = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, connect.Token))
					{
						connected = true;
						response = new HTTPResponse((int)reply.StatusCode, reply.ReasonPhrase, UseStreaming);
						HTTPResponse posted = response;
						HTTPManager.Post(() => { if (State < HTTPRequestStates.Finished) Response = posted; });
						long? length = reply.Content.Headers.ContentLength;
						mDownloadLength = length.HasValue ? (int)length.Value : -1;
						using (Stream stream = await reply.Content.ReadAsStreamAsync(total.Token))
							await Read(stream, response, total.Token);
					}
				}
				response.IsStreamingFinished = true;
				Complete(HTTPRequestStates.Finished, response, null);
			}
			catch (OperationCanceledException e)
			{
				if (!aToken.IsCancellationRequested)
					Complete(connected ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut, null, e);
			}
			catch (Exception e)
			{
				Complete(HTTPRequestStates.Error, null, e);
			}
		}

		private async Task Read(Stream aStream, HTTPResponse aResponse, CancellationToken aToken)
		{
			int size = UseStreaming ? Math.Max(1, StreamFragmentSize) : 64 * 1024;
			byte[] fragment = new byte[size];
			int filled = 0;
			MemoryStream whole = UseStreaming ? null : new MemoryStream();
			int read;
			while ((read = await aStream.ReadAsync(fragment, filled, size - filled, aToken)) > 0)
			{
				filled += read;
				mDownloaded += read;
				if (filled == size)
				{
					Flush(aResponse, whole, fragment, filled);
					filled = 0;
				}
				QueueProgress();
			}
			if (filled > 0)
				Flush(aResponse, whole, fragment, filled);
			if (whole != null)
				aResponse.Data = whole.ToArray();
		}

		private void Flush(HTTPResponse aResponse, MemoryStream aWhole, byte[] aBuffer, int aCount)
		{
			if (aWhole != null)
			{
				aWhole.Write(aBuffer, 0, aCount);
				return;
			}
			byte[] copy = new byte[aCount];
			Buffer.BlockCopy(aBuffer, 0, copy, 0, aCount);
			aResponse.AddStreamedFragment(copy);
			if (mFragmentsQueued)
				return;
			mFragmentsQueued = true;
			HTTPManager.Post(() =>
			{
				mFragmentsQueued = false;
				if (State < HTTPRequestStates.Finished && Callback != null && aResponse.HasStreamedFragments)
					Callback(this, aResponse);
			});
		}

		private void QueueProgress()
		{
			if (mProgressQueued)
				return;
			mProgressQueued = true;
			HTTPManager.Post(() =>
			{
				mProgressQueued = false;
				if (State < HTTPRequestStates.Finished && OnProgress != null)
					OnProgress(this, mDownloaded, mDownloadLength);
			});
		}

		// Ends the request on the main thread: the state is set, then Callback runs once.
		private void Complete(HTTPRequestStates aState, HTTPResponse aResponse, Exception aException)
		{
			HTTPManager.Post(() =>
			{
				if (State >= HTTPRequestStates.Finished)
					return;
				State = aState;
				Exception = aException;
				if (aResponse != null)
					Response = aResponse;
				if (aState == HTTPRequestStates.Finished && OnProgress != null)
					OnProgress(this, mDownloaded, mDownloadLength < 0 ? mDownloaded : mDownloadLength);
				if (Callback != null)
					Callback(this, aResponse);
			});
		}
		#endregion
	}

	public class HTTPResponse : IDisposable
	{
		private readonly object mLock = new object();
		private List<byte[]> mFragments = new List<byte[]>();

		public int StatusCode { get; private set; }
		public string Message { get; private set; }
		public bool IsStreamed { get; private set; }
		public bool IsStreamingFinished { get; internal set; }
		public byte[] Data { get; internal set; }

		public bool IsSuccess { get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; } }
		public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }

		internal HTTPResponse(int aStatusCode, string aMessage, bool aIsStreamed)
		{
			StatusCode = aStatusCode;
			Message = aMessage;
			IsStreamed = aIsStreamed;
		}

		internal bool HasStreamedFragments { get { lock (mLock) return mFragments != null && mFragments.Count > 0; } }

		internal void AddStreamedFragment(byte[] aFragment)
		{
			lock (mLock)
			{
				if (mFragments != null)
					mFragments.Add(aFragment);
			}
		}

		// The fragments received since the last call, or null when there are none.
		public List<byte[]> GetStreamedFragments()
		{
			lock (mLock)
			{
				if (mFragments == null || mFragments.Count == 0)
					return null;
				List<byte[]> result = mFragments;
				mFragments = new List<byte[]>();
				return result;
			}
		}

		public void Dispose()
		{
			lock (mLock)
				mFragments = null;
			Data = null;
		}
	}
}
