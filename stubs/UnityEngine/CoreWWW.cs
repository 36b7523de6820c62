// Stand-in for the Unity engine (UnityEngine): WWW and WWWForm (real HTTP through System.Net.Http; file:// read from disk).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> mFields = new List<KeyValuePair<string, string>>();
		public void AddField(string aName, string aValue) { mFields.Add(new KeyValuePair<string, string>(aName, aValue ?? "")); }
		public void AddField(string aName, int aValue) { AddField(aName, aValue.ToString()); }
		public byte[] data { get { return Encoding.UTF8.GetBytes(string.Join("&", mFields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value)))); } }
		public Dictionary<string, string> headers { get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; } }
	}

	// Started on construction; isDone turns true when the answer (or the error) is in. Yieldable in a coroutine.
	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient sClient = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };
		readonly string mUrl;
		volatile bool mDone;
		byte[] mBytes = new byte[0];
		string mError;

		public WWW(string aUrl) : this(aUrl, null, null) { }
		public WWW(string aUrl, WWWForm aForm) : this(aUrl, aForm.data, aForm.headers) { }
		public WWW(string aUrl, byte[] aPostData) : this(aUrl, aPostData, null) { }
		public WWW(string aUrl, byte[] aPostData, Dictionary<string, string> aHeaders)
		{
			mUrl = aUrl;
			Task.Run(() => Fetch(aPostData, aHeaders));
		}

		async Task Fetch(byte[] aPostData, Dictionary<string, string> aHeaders)
		{
			try
			{
				if (mUrl.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string lPath = LocalPath;
					if (File.Exists(lPath)) mBytes = File.ReadAllBytes(lPath);
					else if (!Directory.Exists(lPath)) mError = "Couldn't open file " + lPath;
					return;
				}
				var lRequest = new HttpRequestMessage(aPostData != null ? HttpMethod.Post : HttpMethod.Get, mUrl);
				if (aPostData != null) lRequest.Content = new ByteArrayContent(aPostData);
				if (aHeaders != null)
					foreach (var h in aHeaders)
						if (!lRequest.Headers.TryAddWithoutValidation(h.Key, h.Value) && lRequest.Content != null)
						{
							lRequest.Content.Headers.Remove(h.Key);
							lRequest.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
						}
				using (HttpResponseMessage r = await sClient.SendAsync(lRequest).ConfigureAwait(false))
				{
					mBytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!r.IsSuccessStatusCode) mError = (int)r.StatusCode + " " + r.ReasonPhrase;
				}
			}
			catch (Exception ex) { mError = ex.InnerException != null ? ex.InnerException.Message : ex.Message; }
			finally { mDone = true; }
		}

		string LocalPath { get { return Uri.UnescapeDataString(new Uri(mUrl).LocalPath); } }
		public string url { get { return mUrl; } }
		public bool isDone { get { return mDone; } }
		/// <summary>
		/// Progress jumps from 0 to 1 when the request ends, while Unity reports fractional
		/// download progress.
		/// </summary>
		public float progress { get { return mDone ? 1f : 0f; } }
		public string error { get { return mDone ? mError : null; } }
		public byte[] bytes { get { return mDone ? mBytes : new byte[0]; } }
		public string text { get { return mDone ? new UTF8Encoding(false).GetString(mBytes).TrimStart('\uFEFF') : ""; } }
		public override bool keepWaiting { get { return !mDone; } }

		public void LoadImageIntoTexture(Texture2D aTexture) { if (mDone && mError == null) aTexture.LoadImage(mBytes); }

		/// <summary>
		/// Disposing does nothing here, so a running request keeps going, while Unity aborts the
		/// request and frees it.
		/// </summary>
		public void Dispose() { }
		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? "").Replace("%20", "+"); }
	}
}
