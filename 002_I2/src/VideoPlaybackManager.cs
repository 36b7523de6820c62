/*
 * Plays full-screen videos through a MediaPlayerCtrl player prefab loaded once at start. A video
 * comes either from the local video cache or from a relative name under the Video folder. While it
 * runs, game audio is paused and a blocker screen is shown; completion, stop or error undoes both
 * and hides the player. mIsPlaying and mIsPaused gate the stop, pause and resume methods and
 * PlayVideo, so a call in the wrong state is ignored. Callers can register a one-shot and a
 * repeatable playback-percent listener, which Update polls each frame.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

using FrimaEngine;
using I2.Loc;

public class VideoPlaybackManager : MonoSingleton<VideoPlaybackManager> 
{
    // ------------- //
	// VARIABLES
	// ------------- //

    private const string                        VIDEO_FOLDER_PATH           = "Video";
    /// <summary>
    /// Relative names given to PlayVideo resolve to Video/&lt;name&gt;.mp4.
    /// </summary>
    private const string                        VIDEO_EXTENSION             = "mp4";
    private const string                        STREAMING_ASSETS_VIDEO_PATH_FORMAT      = "{0}/{1}.{2}";
    private const string                        APP_PERSISTENT_DATA_VIDEO_PATH_FORMAT   = "{0}/{1}.{2}";
    /// <summary>
    /// Turns an absolute cached path into a file URL for the player; PlayVideo passes any path
    /// containing "://" through unchanged.
    /// </summary>
    private const string                        PLAYBACK_VIDEO_PATH_FORMAT  = "file:///{0}";
    
    /// <summary>
    /// Asset reference for the player prefab, disposed right after instantiation in
    /// LoadMoviePlayer.
    /// </summary>
    public RData                                MoviePlayerData;

    public float                                DebugMovieDuration      = 2f;
    
    private float                               mDebugCurrentVideoTime;
    private string                              mCurrentVideoPath       = string.Empty;
    private RData                               mVideoTextureRessource;

    private bool                                mIsPlaying;
    private bool                                mIsPaused;
    private bool                                mIsVideoLoaded          = false;
    private GameObject                          mVideoPlayerGo;
    private MediaPlayerCtrl 					mVideoController;
    private VideoPlaybackControllerScreen       m_VideoControllerUI;

    private bool                                mHasReachPlaybackListeningSeekPosition;
    /// <summary>
    /// -1 means no listener, and Update skips the check then.
    /// </summary>
    private int                                 mPlaybackListeningSeekPositionPercent   = -1;
    private Action<int>                         mDesiredPlaybackSeekPositionReachCallback;

    /// <summary>
    /// Set when the repeatable listener fires and kept until ResetLoopCondition or
    /// AddPlaybackSeekLoopPositionListener clears it.
    /// </summary>
    private bool                                m_HasReachPlaybackListeningSeekLoopPosition;
    private int                                 m_PlaybackListeningSeekLoopPositionPercent      = -1;
    private Action<int>                         m_DesiredPlaybackSeekLoopPositionReachCallback;

    public event Action<string>                 OnVideoPlaybackCompleted        = delegate { };
    public event Action<string>                 OnVideoPlaybackError            = delegate { };
    public event Action                         OnVideoPlaybackStop             = delegate { };
    public event Action                         OnVideoPlaybackPause            = delegate { };
    public event Action                         OnVideoPlaybackResume           = delegate { };
    public event Action<int>                    OnPlaybackReachSeekPosition     = delegate { };
    public event Action<int>                    OnPlaybackReachSeekLoopPosition = delegate { };

    /// <summary>
    /// True only between PauseGame and UnpauseGame, so extra UnpauseGame calls have no effect.
    /// </summary>
    private bool                                m_HasPausedGame         = false;
    private bool                                m_VideoFromCache        = false;

    private static string                       LOCALIZED_VIDEO_FORMAT  = "{0}_{1}";
    /// <summary>
    /// Shared with VideoCachingManager so cached and played names match. For example, base "Intro"
    /// with language code "en" gives "Intro_EN".
    /// </summary>
    public  static string                       GetLocalizedVideoName(string aBaseVideoName)
    {
        return string.Format(LOCALIZED_VIDEO_FORMAT, aBaseVideoName, LocalizationManager.CurrentLanguageCode.ToUpper());
    }

    public bool IsPlaying
    {
        get { return mIsPlaying; }
    }

    public bool IsPaused
    {
        get { return mIsPaused; }
    }

    /// <summary>
    /// Reading this property clears the loop flag and always returns false, which lets the loop
    /// listener fire again on a later pass.
    /// </summary>
    public bool ResetLoopCondition
    {
        get
        {
            m_HasReachPlaybackListeningSeekLoopPosition = false;
            return m_HasReachPlaybackListeningSeekLoopPosition;
        }
    }

    /// <summary>
    /// Passes the value to the controller's SeekTo and also stores it in mDebugCurrentVideoTime.
    /// </summary>
    public void SeekPosition(int aSeek)
    {
        mVideoController.SeekTo(aSeek);
        SetSeekPercentPosition(aSeek);
    }

	// ------------- //
	// FUNCTIONS
	// ------------- //
	
	protected override void Init ()
	{
        // Loads the player only if none exists; until the coroutine ends, PlayVideo returns false.
        if (mVideoController == null)
        {
            StartCoroutine(LoadMoviePlayer());
        }       
	}

    /// <summary>
    /// On app pause the controller is paused without touching mIsPaused. On return it plays again
    /// only if the video was not paused through PauseVideo, and the volume is re-read from the
    /// music option.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus)
		{
			if (IsPlaying)
				mVideoController.Pause();
		}
		else if (IsPlaying && !IsPaused && mVideoController != null){
			mVideoController.Play();
			mVideoController.SetVolume(OptionsManager.Instance.Options.MusicVolume);
		}
	}
	
    private IEnumerator LoadMoviePlayer()
    {
        // Load the movie data
        yield return MoviePlayerData.Load();
        
        mVideoPlayerGo      = Instantiate(MoviePlayerData.target) as GameObject;
        MoviePlayerData.Dispose();

        mVideoController                = mVideoPlayerGo.GetComponentInChildren<MediaPlayerCtrl>();
        // Looping is off so OnEnd fires at the end. Autoplay is on, so Load starts playback
        // without a separate Play call.
        mVideoController.m_bLoop        = false;
        mVideoController.m_bAutoPlay    = true;
        mVideoController.OnEnd          += OnPlaybackCompleted;
        mVideoController.OnReady        += OnVideoReady;
        mVideoController.OnVideoError   += OnPlaybackError;

        m_VideoControllerUI         = mVideoPlayerGo.GetComponentInChildren<VideoPlaybackControllerScreen>();
        // The player and its control bar start hidden until PlayHandheldVideo and PlayVideo turn
        // them on.
        mVideoPlayerGo.SetActive(false);
        m_VideoControllerUI.gameObject.SetActive(false);

        // Keeps the player object alive across scene loads.
        DontDestroyOnLoad(mVideoPlayerGo);
    }

    /// <summary>
    /// Depth of the player's camera, or 10 before the player is loaded.
    /// </summary>
    public float    VideoCameraDepth
    {
        get
        {
            if(mVideoPlayerGo != null)
            {
                return mVideoPlayerGo.GetComponent<Camera>().depth;
            }
            
            return 10f;
        }
    }

    public bool PlayVideoFromDeviceCache(string aVideoName, bool aShowVideoControllerBar = false, bool aIsLocalized = false)
    {
        m_VideoFromCache    = false;

        m_VideoFromCache    = true;
            
        // Localized names get the language suffix so they match the file the cache stored.
        aVideoName = (aIsLocalized) ? GetLocalizedVideoName(aVideoName) : aVideoName; 
        
        // Uses the same folder/name.extension layout as the cache, under VideoCachingManager's
        // absolute folder.
        string videoPathInDevice    = string.Format(STREAMING_ASSETS_VIDEO_PATH_FORMAT, MonoSingleton<VideoCachingManager>.Instance.LocalVideoPath, aVideoName, VIDEO_EXTENSION);
        string playbackVideoPath    = string.Format(PLAYBACK_VIDEO_PATH_FORMAT, videoPathInDevice);
        // Stored before the existence check so the error event below reports this path.
        mCurrentVideoPath           = playbackVideoPath;

        if (File.Exists(videoPathInDevice))
        {
            return PlayVideo(playbackVideoPath, aShowVideoControllerBar);
        }
        else
        {
            // IM_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_VideoTransaction);
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(mCurrentVideoPath);
            // A missing file is reported through the error path with int.MinValue. That code is
            // not the -38 in-progress code, so playback state is reset, OnVideoPlaybackError fires
            // and the method returns false.
            OnPlaybackError(-2147483648);
            return false;
        }
    }

	public bool PlayVideo(string aVideoPath, bool aShowVideoControllerBar = false)
	{
        // Refuses while a video plays or before LoadMoviePlayer has found the controller UI; the
        // return value tells the caller whether playback began.
        bool shouldPlayVideo    = !mIsPlaying && m_VideoControllerUI != null;

        if (shouldPlayVideo)
        {
            mIsPlaying              = true;
            
            // Paths with a scheme, such as the file URL built by PlayVideoFromDeviceCache, pass
            // through; bare names become Video/<name>.mp4.
            if (aVideoPath.Contains("://"))
            {
                mCurrentVideoPath = aVideoPath;
            }
            else
            {
                mCurrentVideoPath = string.Format(STREAMING_ASSETS_VIDEO_PATH_FORMAT, VIDEO_FOLDER_PATH, aVideoPath, VIDEO_EXTENSION);
            }
            
            // IM_CRITTERCISM
            MonoSingleton<CrittercismManager>.Instance.BeginTransaction(MonoSingleton<CrittercismManager>.Instance.m_VideoTransaction);
            MonoSingleton<CrittercismManager>.Instance.LoggingBreadcrumbs(mCurrentVideoPath);
            
            // Game audio is paused and the blocker shown before loading. Completion, stop and any
            // error other than -38 undo this through UnpauseGame.
            PauseGame();
            
            m_VideoControllerUI.gameObject.SetActive(aShowVideoControllerBar);
            PlayHandheldVideo(mCurrentVideoPath);
        }
        else
			Debug.Log("VideoPlaybackManager : PlayVideo warning : Video already playing or player not loaded");
 
        return shouldPlayVideo;
	}
	
	public void StopVideo()
    {
        if(mIsPlaying)
            {
                
			// State is reset and the player hidden here through OnPlaybackStop, not in a
			// controller callback.
			if (this.mVideoController != null)
			{
				this.mVideoController.Stop();
			}
			
			OnPlaybackStop();
		}
    }
	
	public void PauseVideo()
	{
		// Ignored unless a video is playing and not already paused.
		if(mIsPlaying && !mIsPaused)
		{
			if (this.mVideoController != null)
			{
				this.mVideoController.Pause();
			}
			
			OnPlaybackPaused();
		}
	}
	
	public void ResumeVideo()
	{
		// Volume is re-applied from the music option when playback resumes.
		if(mIsPlaying && mIsPaused)
        {
			if (this.mVideoController != null)
			{
				this.mVideoController.Play();
				this.mVideoController.SetVolume(OptionsManager.Instance.Options.MusicVolume);
			}
			OnPlaybackResumed();
		}
	}

    public void AddPlaybackSeekPositionListener(int aPercentToReach, Action<int> aCallback)
    {
        // Unsubscribes the previous one-shot callback first, so at most one stays attached; a null
        // callback only resets the target.
        if (mPlaybackListeningSeekPositionPercent != -1 && mDesiredPlaybackSeekPositionReachCallback != null)
        {
            OnPlaybackReachSeekPosition -= mDesiredPlaybackSeekPositionReachCallback;
        }

        // Clearing the reached flag makes Update check the new target from the next frame.
        mPlaybackListeningSeekPositionPercent           = aPercentToReach;
        mHasReachPlaybackListeningSeekPosition          = false;
        mDesiredPlaybackSeekPositionReachCallback       = aCallback;

        if (mDesiredPlaybackSeekPositionReachCallback != null)
        {
            OnPlaybackReachSeekPosition += mDesiredPlaybackSeekPositionReachCallback;
        }
    }

    public void AddPlaybackSeekLoopPositionListener(int aPercentToReach, Action<int> aCallback)
    {
        // Same replacement rule for the loop listener. Unlike the one-shot listener, its callback
        // stays attached after firing.
        if (m_PlaybackListeningSeekLoopPositionPercent != -1 && m_DesiredPlaybackSeekLoopPositionReachCallback != null)
        {
            OnPlaybackReachSeekLoopPosition -= m_DesiredPlaybackSeekLoopPositionReachCallback;
        }

        m_PlaybackListeningSeekLoopPositionPercent      = aPercentToReach;
        m_HasReachPlaybackListeningSeekLoopPosition     = false;
        m_DesiredPlaybackSeekLoopPositionReachCallback  = aCallback;

        if (m_DesiredPlaybackSeekLoopPositionReachCallback != null)
        {
            OnPlaybackReachSeekLoopPosition += m_DesiredPlaybackSeekLoopPositionReachCallback;
        }
    }

    private void PlayHandheldVideo(string aVideoPath)
    {
        if(mVideoController != null)
        {
            mVideoPlayerGo.SetActive(true);
            // Load starts playback because autoplay is on; OnVideoReady later sets the loaded flag
            // and the volume.
            mVideoController.Load(aVideoPath);
			mVideoController.SetVolume(OptionsManager.Instance.Options.MusicVolume);
        }
    }
    
    private IEnumerator CompleteVideoHackNotOnDevice()
    {
        mDebugCurrentVideoTime = 0;
        
        while (mDebugCurrentVideoTime < DebugMovieDuration && mIsPlaying)
        {
            yield return new WaitForEndOfFrame();
            
            if (!mIsPaused)
            {
                mDebugCurrentVideoTime += Time.deltaTime;
            }
        }

        if (mIsPlaying)
        {
            OnPlaybackCompleted();
        }
    }

    private IEnumerator MonitorVideoPlayBack()
    {
        while (mIsPlaying)
        {
            int progression = GetSeekPercentPosition();
            
            yield return new WaitForSeconds(1f);
        }
    }

    void Update()
    {
        // Both listeners are polled every frame, but only while a video plays and the controller
        // exists.
        if (mVideoController != null && mIsPlaying)
        {
            if(mHasReachPlaybackListeningSeekPosition == false && mPlaybackListeningSeekPositionPercent != -1)
            {
                ValidateSeekPositionReached();
            }

            if (m_HasReachPlaybackListeningSeekLoopPosition == false && m_PlaybackListeningSeekLoopPositionPercent != -1)
            {
                ValidateSeekLoopPositionReached();
            }
        }
    }

    public int  GetSeekPercentPosition()
    {
        if (mVideoController != null)
        {
            // Integer percent, truncated; for example, position 4500 of duration 9000 gives 50.
            return (int)(((float)mVideoController.GetSeekPosition() / (float)mVideoController.GetDuration()) * 100);
        }

        return 0;
    }

    public void SetSeekPercentPosition(int aSeek)
    {
        // Only stores the value in mDebugCurrentVideoTime; no seek happens here.
        mDebugCurrentVideoTime = aSeek;
    }

    private void ValidateSeekPositionReached()
    {
        int seekPosition    = GetSeekPercentPosition();
        Debug.Log("Video seekPercent: " + seekPosition);

        // Compares with >= so a jump past the target still fires, e.g. from 40 straight to 60 with
        // a target of 50.
        if(seekPosition >= mPlaybackListeningSeekPositionPercent)
        {
            mHasReachPlaybackListeningSeekPosition  = true;

            if(OnPlaybackReachSeekPosition != null)
            {
                OnPlaybackReachSeekPosition(seekPosition);
            }

            // After firing, the callback is removed and the reached flag stops further checks,
            // while the percent stays set.
            ClearSeekPositionListener();
        }
    }

    private void ValidateSeekLoopPositionReached()
    {
        int seekPosition        = GetSeekPercentPosition();
        Debug.Log("Video seekLoopPercent: " + seekPosition);

        // The flag blocks refiring, but the callback stays subscribed, so clearing the flag lets
        // it fire again when the position is next reached.
        if (seekPosition >= m_PlaybackListeningSeekLoopPositionPercent)
        {
            m_HasReachPlaybackListeningSeekLoopPosition     = true;

            if (OnPlaybackReachSeekLoopPosition != null)
            {
                OnPlaybackReachSeekLoopPosition(seekPosition);
            }
        }
    }

    private void ClearSeekPositionListener()
    {
        if(mDesiredPlaybackSeekPositionReachCallback != null)
        {
            OnPlaybackReachSeekPosition -= mDesiredPlaybackSeekPositionReachCallback;
            mDesiredPlaybackSeekPositionReachCallback = null;
        }
    }

    private void PauseGame()
    {
        m_HasPausedGame     = true;
        AudioManager.Instance.PauseAll(0.5f);
        UnityScreenManagerGame.Instance.ShowWidgetScreen(EScreen.GameBlocker);
    }

    private void UnpauseGame()
    {
        if (m_HasPausedGame)
        {
            m_HasPausedGame     = false;
            AudioManager.Instance.UnPauseAll(0.5f);
            UnityScreenManagerGame.Instance.HideWidgetScreen(EScreen.GameBlocker);
        }
    }
    
    // Video callback
    private void OnPlaybackCompleted()
    {
        // State is cleared before the event is raised, so handlers see the manager as idle and can
        // start another video.
        mIsPlaying  = false;
        mIsPaused   = false;
        UnpauseGame();
        HideVideoController();

        // The event carries the path or URL stored by PlayVideo or PlayVideoFromDeviceCache.
        OnVideoPlaybackCompleted(mCurrentVideoPath);

        // IM_CRITTERCISM
        MonoSingleton<CrittercismManager>.Instance.EndTransaction(MonoSingleton<CrittercismManager>.Instance.m_VideoTransaction);
    }

    private void OnVideoReady()
    {
       mIsVideoLoaded = true;
       mVideoController.SetVolume(OptionsManager.Instance.Options.MusicVolume);
    }

    private void OnPlaybackStop()
    {
        mIsPlaying = false;
        mIsPaused = false;
        UnpauseGame();
        HideVideoController();

        OnVideoPlaybackStop();
    }

    private void OnPlaybackPaused()
    {
        mIsPaused = true;

        OnVideoPlaybackPause();
    }

    private void OnPlaybackResumed()
    {
        mIsPaused = false;

        OnVideoPlaybackResume();
    }

    private void OnPlaybackError(int aCode = -2147483648)
    {
        bool isVideoInProgress = aCode == -38;  // EINPROGRESS in iOS equals -38
        // A -38 code leaves the playing state, the game pause and the player untouched; any other
        // code resets and hides them. The second UnpauseGame does nothing because m_HasPausedGame
        // is already false.
        if (isVideoInProgress == false)
        {
            mIsPlaying = false;
            UnpauseGame();
        }
        
        if (isVideoInProgress == false)
        {
            UnpauseGame();
            HideVideoController();
        }

        // The error event fires for every code, including -38.
        OnVideoPlaybackError(mCurrentVideoPath);

        // IM_CRITTERCISM
        MonoSingleton<CrittercismManager>.Instance.FailTransaction(MonoSingleton<CrittercismManager>.Instance.m_VideoTransaction);
    }

    /// <summary>
    /// Unloads the clip and hides the player and its bar; does nothing before LoadMoviePlayer has
    /// set the controller.
    /// </summary>
    private void HideVideoController()
    {
        if (mVideoController != null)
        {
            mVideoController.UnLoad();
            mIsVideoLoaded = false;
            mVideoPlayerGo.SetActive(false);
            m_VideoControllerUI.gameObject.SetActive(false);
        }
    }
}
