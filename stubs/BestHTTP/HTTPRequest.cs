// Stand-in for the BestHTTP plug-in (BestHTTP): HTTPRequest/HTTPResponse doing real streamed GET downloads through System.Net.Http.
// The transfer runs on a worker task; its callbacks (the callback for streamed fragments and the end, OnProgress) are queued and
// delivered on the player-loop thread by HTTPManager.OnUpdate(), which a hidden HTTPUpdateDelegator component calls each frame
// and the request's own MoveNext calls when it is yielded (StartCoroutine(request)).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
	public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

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
		private static readonly TimeSpan CONNECT_TIMEOUT = TimeSpan.FromSeconds(20);
		private static readonly TimeSpan TIMEOUT = TimeSpan.FromSeconds(60);
		private readonly Uri mUri;
		public bool DisableCache;
		public int StreamFragmentSize = 4 * 1024;
		private OnRequestFinishedDelegate mCallback;
		public OnDownloadProgressDelegate OnProgress;

		private CancellationTokenSource mCancel;
		private volatile bool mProgressQueued;
		private volatile bool mFragmentsQueued;
		private int mDownloaded;
		private int mDownloadLength = -1;

		public HTTPRequestStates State { get; internal set; }
		public HTTPResponse Response { get; private set; }

		public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
		{
			mUri = uri;
			mCallback = callback;
			State = HTTPRequestStates.Initial;
		}

		public HTTPRequest Send()
		{
			if (State != HTTPRequestStates.Initial && State < HTTPRequestStates.Finished)
				return this;
			State = HTTPRequestStates.Queued;
			Response = null;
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
			HTTPManager.Post(() => { if (mCallback != null) mCallback(this, null); });
		}

		public void Clear()
		{
			Response = null;
		}

		public void Dispose()
		{
			if (State < HTTPRequestStates.Finished && mCancel != null)
				mCancel.Cancel();
			mCallback = null;
			OnProgress = null;
		}

		#region IEnumerator
		public object Current { get { return null; } }

		public bool MoveNext()
		{
			// Unlike BestHTTP, whose MoveNext only reports whether the request is still running,
			// this stub also delivers the queued callbacks here. A request yielded from a
			// coroutine can therefore get its callbacks during the coroutine's own step, as well
			// as in the delegator's Update.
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
					total.CancelAfter(TIMEOUT);
					connect.CancelAfter(CONNECT_TIMEOUT);
					HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, mUri);
					if (DisableCache)
						message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
					HTTPManager.Post(() => { if (State == HTTPRequestStates.Queued) State = HTTPRequestStates.Processing; });
					using (HttpResponseMessage reply = await HTTPManager.Client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, connect.Token))
					{
						connected = true;
						response = new HTTPResponse((int)reply.StatusCode);
						HTTPResponse posted = response;
						HTTPManager.Post(() => { if (State < HTTPRequestStates.Finished) Response = posted; });
						long? length = reply.Content.Headers.ContentLength;
						mDownloadLength = length.HasValue ? (int)length.Value : -1;
						using (Stream stream = await reply.Content.ReadAsStreamAsync(total.Token))
							await Read(stream, response, total.Token);
					}
				}
				response.IsStreamingFinished = true;
				Complete(HTTPRequestStates.Finished, response);
			}
			catch (OperationCanceledException)
			{
				if (!aToken.IsCancellationRequested)
					Complete(connected ? HTTPRequestStates.TimedOut : HTTPRequestStates.ConnectionTimedOut, null);
			}
			catch (Exception)
			{
				Complete(HTTPRequestStates.Error, null);
			}
		}

		private async Task Read(Stream aStream, HTTPResponse aResponse, CancellationToken aToken)
		{
			int size = Math.Max(1, StreamFragmentSize);
			byte[] fragment = new byte[size];
			int filled = 0;
			int read;
			while ((read = await aStream.ReadAsync(fragment, filled, size - filled, aToken)) > 0)
			{
				filled += read;
				mDownloaded += read;
				if (filled == size)
				{
					Flush(aResponse, fragment, filled);
					filled = 0;
				}
				QueueProgress();
			}
			if (filled > 0)
				Flush(aResponse, fragment, filled);
		}

		private void Flush(HTTPResponse aResponse, byte[] aBuffer, int aCount)
		{
			byte[] copy = new byte[aCount];
			Buffer.BlockCopy(aBuffer, 0, copy, 0, aCount);
			aResponse.AddStreamedFragment(copy);
			if (mFragmentsQueued)
				return;
			mFragmentsQueued = true;
			HTTPManager.Post(() =>
			{
				mFragmentsQueued = false;
				if (State < HTTPRequestStates.Finished && mCallback != null && aResponse.HasStreamedFragments)
					mCallback(this, aResponse);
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

		// Ends the request on the main thread: the state is set, then mCallback runs once.
		private void Complete(HTTPRequestStates aState, HTTPResponse aResponse)
		{
			HTTPManager.Post(() =>
			{
				if (State >= HTTPRequestStates.Finished)
					return;
				State = aState;
				if (aResponse != null)
					Response = aResponse;
				if (aState == HTTPRequestStates.Finished && OnProgress != null)
					OnProgress(this, mDownloaded, mDownloadLength < 0 ? mDownloaded : mDownloadLength);
				if (mCallback != null)
					mCallback(this, aResponse);
			});
		}
		#endregion
	}

	public class HTTPResponse : IDisposable
	{
		private readonly object mLock = new object();
		private List<byte[]> mFragments = new List<byte[]>();

		private readonly int mStatusCode;
		public bool IsStreamingFinished { get; internal set; }

		public bool IsSuccess { get { return (mStatusCode >= 200 && mStatusCode < 300) || mStatusCode == 304; } }

		internal HTTPResponse(int aStatusCode)
		{
			mStatusCode = aStatusCode;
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
		}
	}
}
