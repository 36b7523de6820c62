// Stand-in for the Easy Movie Texture video player plug-in (MediaPlayerCtrl): loads, plays nothing, reports ready, end and errors.
// Load(path) is handled on the next frame: a missing local file (a plain path under StreamingAssets, an absolute path or a file:// URL)
// raises OnVideoError(MEDIA_ERROR_IO); a streamed http(s) URL is asked of its server first, and an answer other than success (or none)
// raises the same error once it comes; anything else becomes ready (OnReady) and, with m_bAutoPlay, plays. Playing advances the seek
// position with the frame time over StandInDurationMs, then raises OnEnd (or starts over with m_bLoop).
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public enum MEDIAPLAYER_STATE { NOT_READY, READY, END, PLAYING, PAUSED, STOPPED, ERROR }

	public delegate void VideoEnd();
	public delegate void VideoReady();
	public delegate void VideoError(int errorCode);

	public const int MEDIA_ERROR_IO = -1004;

	// The length that every loaded video has in this stand-in.
	public static int StandInDurationMs = 1000;

	public string m_strFileName;
	public bool m_bAutoPlay = true;
	public bool m_bLoop;

	public event VideoEnd OnEnd;
	public event VideoReady OnReady;
	public event VideoError OnVideoError;

	private static readonly HttpClient sHttp = new HttpClient();

	private MEDIAPLAYER_STATE mState = MEDIAPLAYER_STATE.NOT_READY;
	private bool mLoadPending;
	private Task<bool> mStreamAnswer;
	private float mPositionMs;
	private float mVolume = 1f;


	public void Load(string strFileName)
	{
		m_strFileName = strFileName;
		mState = MEDIAPLAYER_STATE.NOT_READY;
		mPositionMs = 0;
		mLoadPending = true;
		mStreamAnswer = IsStreamed(strFileName) ? AskServer(strFileName) : null;
	}

	public void UnLoad()
	{
		mLoadPending = false;
		mPositionMs = 0;
		mState = MEDIAPLAYER_STATE.NOT_READY;
	}

	public void Play()
	{
		if (mState == MEDIAPLAYER_STATE.READY || mState == MEDIAPLAYER_STATE.PAUSED || mState == MEDIAPLAYER_STATE.STOPPED || mState == MEDIAPLAYER_STATE.END)
		{
			if (mState != MEDIAPLAYER_STATE.PAUSED)
				mPositionMs = 0;
			mState = MEDIAPLAYER_STATE.PLAYING;
		}
	}

	public void Pause()
	{
		if (mState == MEDIAPLAYER_STATE.PLAYING)
			mState = MEDIAPLAYER_STATE.PAUSED;
	}

	public void Stop()
	{
		if (mState == MEDIAPLAYER_STATE.PLAYING || mState == MEDIAPLAYER_STATE.PAUSED)
			mState = MEDIAPLAYER_STATE.STOPPED;
		mPositionMs = 0;
	}

	public void SeekTo(int iSeek)
	{
		if (IsLoaded)
			mPositionMs = Mathf.Clamp(iSeek, 0, StandInDurationMs);
	}

	public int GetSeekPosition() { return (int)mPositionMs; }
	public int GetDuration() { return IsLoaded ? StandInDurationMs : 0; }
	public void SetVolume(float fVolume) { mVolume = fVolume; }

	private bool IsLoaded { get { return mState != MEDIAPLAYER_STATE.NOT_READY && mState != MEDIAPLAYER_STATE.ERROR; } }

	void Update()
	{
		if (mLoadPending)
		{
			if (mStreamAnswer != null && !mStreamAnswer.IsCompleted)
				return;
			mLoadPending = false;
			if (mStreamAnswer != null ? !mStreamAnswer.Result : !IsAvailable(m_strFileName))
			{
				mState = MEDIAPLAYER_STATE.ERROR;
				if (OnVideoError != null)
					OnVideoError(MEDIA_ERROR_IO);
				return;
			}
			mState = MEDIAPLAYER_STATE.READY;
			if (OnReady != null)
				OnReady();
			if (m_bAutoPlay && mState == MEDIAPLAYER_STATE.READY)
				Play();
			return;
		}
		if (mState != MEDIAPLAYER_STATE.PLAYING)
			return;
		mPositionMs += Time.deltaTime * 1000f;
		if (mPositionMs < StandInDurationMs)
			return;
		if (m_bLoop)
		{
			mPositionMs = 0;
			return;
		}
		mPositionMs = StandInDurationMs;
		mState = MEDIAPLAYER_STATE.END;
		if (OnEnd != null)
			OnEnd();
	}

	private static bool IsStreamed(string aPath)
	{
		return aPath != null && (aPath.StartsWith("http://") || aPath.StartsWith("https://"));
	}

	// The player's first request for the stream: only its answer's status is read.
	private static async Task<bool> AskServer(string aUrl)
	{
		try
		{
			using (HttpResponseMessage lAnswer = await sHttp.GetAsync(aUrl, HttpCompletionOption.ResponseHeadersRead))
				return lAnswer.IsSuccessStatusCode;
		}
		catch (HttpRequestException) { return false; }
		catch (TaskCanceledException) { return false; }
	}

	private static bool IsAvailable(string aPath)
	{
		if (string.IsNullOrEmpty(aPath))
			return false;
		if (aPath.StartsWith("file://"))
		{
			aPath = aPath.Substring("file://".Length);
			while (aPath.StartsWith("//"))
				aPath = aPath.Substring(1);
		}
		else if (!Path.IsPathRooted(aPath))
			aPath = Path.Combine(Application.streamingAssetsPath, aPath);
		return File.Exists(aPath);
	}
}
