/*
 * Keeps a local folder of video files in step with an HTTP asset server and shows download
 * progress on a preloader screen. Init fixes the local folder under persistent data and waits for
 * a camera so the aspect-ratio server folder can be chosen. ValidateVideoCache waits for that
 * choice and builds the server folder. It then lists videos that are absent or left with a .tmp
 * marker and downloads them one at a time. Streaming callbacks append bytes to the target file and
 * refresh a shared last-progress time, which a watchdog coroutine uses to abort stalled requests.
 * OnVideoCachingCompleted is raised at the end whether or not anything was downloaded.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using FrimaEngine;
using EnumMapper;

using I2.Loc;
using BestHTTP;

/// <summary>
/// The caching manager is only active in the App and connects to the cdn
/// to ensure the cache is up to date.
/// </summary>
public class VideoCachingManager : MonoSingleton<VideoCachingManager>
{
    // ------------- //
    // SUB CLASS
    // ------------- //

    private enum EVideoCachingResult
    {
        /// <summary>
        /// PROCESSING is the reset state before each request. ValidateHTTPRequestStatus later turns
        /// it into COMPLETED or DOWNLOAD_ERROR, while any other value set during streaming is kept.
        /// </summary>
        PROCESSING = 0,
        COMPLETED,
        DOWNLOAD_ERROR,
        CONNECTION_TIMEOUT_ERROR,
        FILE_SAVE_ERROR,
    }

	// ------------- //
	// VARIABLES
	// ------------- //

    private const float                         STREAMING_TIMEOUT       = 20f;
    /// <summary>
    /// Used for local and server paths alike as folder, file name and extension. For example,
    /// folder ".../Videos", name "Intro_EN" and extension "mp4" give ".../Videos/Intro_EN.mp4".
    /// </summary>
    private const string                        VIDEO_PATH_FORMAT       = "{0}/{1}.{2}";
    /// <summary>
    /// Server subfolders picked from the device aspect ratio in
    /// GetServerFolderNameBaseOnDeviceResolution.
    /// </summary>
    private const string                        VIDEO_4_3_FOLDER_NAME   = "4_3";
    private const string                        VIDEO_16_9_FOLDER_NAME  = "16_9";
    private const string                        VIDEO_SD_FOLDER_NAME    = "SD";
    private const string                        VIDEO_HD_FOLDER_NAME    = "HD";

    public event Action                         OnVideoCachingCompleted = delegate { };

    public VideoCachingData[]                   m_CachingDataList;
    public string                               m_VideoExtension        = "mp4";
    public string                               m_TmpFileExtension      = "tmp";
    /// <summary>
    /// Holds the inspector value until ValidateVideoCache replaces it with the full server URL; the
    /// inspector value is kept in m_InitialServerCachingPath.
    /// </summary>
    public string                               m_ServerCachingPath;
    /// <summary>
    /// Relative folder name in the inspector; Init turns it into an absolute path under
    /// Application.persistentDataPath.
    /// </summary>
    public string                               m_LocalCachingPath;
    public LocalizationID                       m_PreloadingVideoText;

    private string                              m_LocalVideoPath;
    /// <summary>
    /// Marker for the video being downloaded. It exists only while that download runs, so finding
    /// it later means the matching video is incomplete.
    /// </summary>
    private string                              m_LocalVideoTmpFilePath;
    private string                              m_ServerVideoPath;
    /// <summary>
    /// Share of the whole batch that is finished, counting only completed videos; m_PercentByVideo
    /// is one video's part of it.
    /// </summary>
    private float                               m_VideoDownloadProgression;
    private float                               m_PercentByVideo;
    private float                               m_CurrentDownloadedVideoProgression;
    /// <summary>
    /// Names, without extension, of videos to fetch. HasMissingVideoInCache fills the list and
    /// DownloadVideoIntoCache reads it.
    /// </summary>
    private List<string>                        m_MissingVideoInCacheList               = new List<string>();
    private string                              m_ServerResolutionVideoFolder;
    private PreloaderScreen                     m_PreloaderScreen;
    private bool                                m_IsPathSetFromDeviceResolution         = false;
    /// <summary>
    /// The single request in flight, read by the streaming callbacks, the watchdog and the status
    /// check, so downloads run one at a time.
    /// </summary>
    private HTTPRequest                         m_CurrentRequest;
    private EVideoCachingResult                 m_CurrentCachingResult                  = EVideoCachingResult.PROCESSING;
    private bool                                m_IsErrorPopupClosed                    = false;
    /// <summary>
    /// Real time of the last streaming or progress callback; the watchdog measures stalls from this
    /// moment.
    /// </summary>
    private float                               m_LastDownloadProgressTime              = 0;
    private string                              m_InitialServerCachingPath;

	// ------------- //
	// FUNCTIONS
	// ------------- //
	
	protected override void Init ()
	{
        // Runs once per singleton, so the prefix is applied a single time; LocalVideoPath returns
        // this absolute folder.
        m_LocalCachingPath          = Application.persistentDataPath + "/" + m_LocalCachingPath;
        m_InitialServerCachingPath  = m_ServerCachingPath;

        // The server folder depends on aspect ratio, which is read only after a camera exists.
        StartCoroutine(WaitForDeviceResolution());
    }

    public string LocalVideoPath
    {
        // Returns the caching folder, not a single file; VideoPlaybackManager adds the name and
        // extension.
        get { return m_LocalCachingPath; }
    }

    private IEnumerator WaitForDeviceResolution()
    {
        // Polls once per frame until a current or main camera exists, then sets the flag that
        // ValidateVideoCache waits on.
        while (Camera.current == null && Camera.main == null)
        {
            yield return new WaitForEndOfFrame();
        }
        
        m_ServerResolutionVideoFolder       = GetServerFolderNameBaseOnDeviceResolution(DeviceUtil.GetDeviceAspectRatio());
        m_IsPathSetFromDeviceResolution     = true;
    }

    private string GetServerFolderNameBaseOnDeviceResolution(EDeviceAspectRatio aDeviceAspectRation)
    {
        // 16:10 and 16:9 map to "16_9"; 3:2, 4:3 and any other ratio fall through to "4_3".
        switch(aDeviceAspectRation)
        {
            case EDeviceAspectRatio.Ratio_16_10:
            case EDeviceAspectRatio.Ratio_16_9:
                return VIDEO_16_9_FOLDER_NAME;

            case EDeviceAspectRatio.Ratio_3_2:
            case EDeviceAspectRatio.Ratio_4_3:
            default:
                return VIDEO_4_3_FOLDER_NAME;
        }
    }

    public IEnumerator ValidateVideoCache()
    {
        // Required to set server path depending on aspect ratio
        while (m_IsPathSetFromDeviceResolution == false)
        {
            yield return new WaitForEndOfFrame();
        }

        // Rebuilt from m_InitialServerCachingPath each call, so repeated calls do not stack
        // segments. For example, asset URL U, initial folder F, "16_9" and resolution name R give
        // U/F/16_9/R.
        m_ServerCachingPath                 = MonoSingleton<Where2GoManager>.Instance.AssetServerURL + "/" + m_InitialServerCachingPath + "/" + m_ServerResolutionVideoFolder;
        m_ServerCachingPath                 = m_ServerCachingPath + "/" + ResolutionManager.BestResolution.m_ResolutionNameInEnum;
        // Also deletes partial files and refills m_MissingVideoInCacheList, which the download
        // step below depends on.
        bool hasMissionVideoInCache = HasMissingVideoInCache();

        if (hasMissionVideoInCache)
        {
            // The preloader appears only when something must be downloaded;
            // UpdateProgressionDisplay reaches it through m_PreloaderScreen.
            Coroutine<UIScreen> coroutine = ScreenManager.Instance.ShowAndGetScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
            yield return coroutine;
            m_PreloaderScreen = coroutine.Value as PreloaderScreen;
            m_PreloaderScreen.StartPreLoader(m_PreloadingVideoText.Text, false, false);
            UpdateProgressionDisplay(0);

            // Download videos via HTTP
            yield return StartCoroutine(DownloadVideoIntoCache());

            ScreenManager.Instance.HideScreen(EScreenMap.Value[EScreen.Preloader].m_Screen);
        }

        // Trigger the OnVideoCachingCompleted for not to get stuck in a loading state #27557
        OnVideoCachingCompleted();
        // With the reference cleared, later UpdateProgressionDisplay calls do nothing.
        m_PreloaderScreen = null;
    }

    private bool HasMissingVideoInCache()
    {
        bool hasMissingVideo    = false;
        string localVideoPath   = null;
        string tmpVidPath       = null;
        string currentLocale    = MonoSingleton<LegoIdManager>.Instance.GetCurrentCultureName();

        // Cleared on every call so a later validation lists only what is missing at that time.
        m_MissingVideoInCacheList.Clear();

        // Check if all the current culture video are there!
        foreach (VideoCachingData data in m_CachingDataList)
        {
            
            // Localized entries add the current language suffix, e.g. "Intro" becomes "Intro_EN",
            // so only the current language's file is checked.
            string fileName     = (data.m_IsLocalized) ? VideoPlaybackManager.GetLocalizedVideoName(data.m_CachingPath) : data.m_CachingPath;
            localVideoPath      = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, fileName, m_VideoExtension);
            tmpVidPath          = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, fileName, m_TmpFileExtension);;
            
            bool doesTmpVidExist = File.Exists(tmpVidPath);
            bool doesVidExist = File.Exists(localVideoPath);
            
            // A leftover .tmp marker means a download was cut off, so the video counts as missing
            // even if a partial .mp4 exists. Both files are removed so the next download appends
            // to a fresh file.
            if (doesVidExist == false || doesTmpVidExist == true)
            {
                DeleteFile(tmpVidPath);
                DeleteFile(localVideoPath);
                m_MissingVideoInCacheList.Add(fileName);
                hasMissingVideo = true;
            }
        }

        return hasMissingVideo;
    }

    private IEnumerator DownloadVideoIntoCache()
    {
        int     completedDownloads  = 0;
        int     totalDownloads      = m_MissingVideoInCacheList.Count;

        // Only reached when HasMissingVideoInCache found at least one video, so totalDownloads is
        // at least 1. For example, 4 videos give 0.25 per video.
        m_PercentByVideo            = 1f / totalDownloads;
        m_VideoDownloadProgression  = 0f;

        // The folder must exist before the streaming callback opens files in it in Append mode.
        ValidateIfCachingFolderExists();

        for(int i = 0; i < m_MissingVideoInCacheList.Count; ++i)
        {
            // Waits until the request finishes, is aborted or times out.
            yield return StartCoroutine(DoVideoDownloadHTTPRequest(m_MissingVideoInCacheList[i]));

            // The status is read before cleanup because cleanup disposes the response that the
            // status check reads.
            ValidateHTTPRequestStatus();
            CleanupHTTPRequest();
            
            StopCoroutine(VideoDownloadTimeoutValidation());
            
            if(m_CurrentCachingResult == EVideoCachingResult.DOWNLOAD_ERROR ||
               m_CurrentCachingResult == EVideoCachingResult.CONNECTION_TIMEOUT_ERROR)
            {
                yield return StartCoroutine(ShowVideoDowloadErrorMessage());
                DeleteFile(m_LocalVideoTmpFilePath);
                DeleteFile(m_LocalVideoPath);
                // Decrementing i retries the same video after the popup closes. There is no retry
                // limit, so the loop only moves on after a success or a save error.
                i--;
            }
            else if(m_CurrentCachingResult == EVideoCachingResult.FILE_SAVE_ERROR)
            {
                // A failed write is handled as a full disk: the player sees the popup, then the
                // app quits and break leaves the loop.
                yield return StartCoroutine(ShowDeviceSpaceMissingErrorMessage());
                Application.Quit();
                break;
            }
            else
            {
                // Removing the marker only after success is what marks the .mp4 as complete for
                // HasMissingVideoInCache.
                DeleteFile(m_LocalVideoTmpFilePath);
                completedDownloads++;
            }

            // For example, 2 of 4 done gives 0.5; a failed attempt leaves the value unchanged.
            m_VideoDownloadProgression  = (float)completedDownloads / (float)totalDownloads;
            UpdateProgressionDisplay(m_VideoDownloadProgression);
            yield return ApplicationManager.ForceMemoryCleanup();
        }

        m_CurrentRequest = null;
    }

    private void ValidateIfCachingFolderExists()
    {
        if (Directory.Exists(m_LocalCachingPath) == false)
        {
            Directory.CreateDirectory(m_LocalCachingPath);
        }
    }

    private IEnumerator DoVideoDownloadHTTPRequest(string aVideoPath)
    {
        // Paths are kept in shared fields because the callbacks, the cleanup of failed files and
        // the error log read them later.
        m_LocalVideoPath    = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, aVideoPath, m_VideoExtension);
        m_ServerVideoPath   = string.Format(VIDEO_PATH_FORMAT, m_ServerCachingPath, aVideoPath, m_VideoExtension);
        // The two handlers receive streamed data and progress, and both refresh the stall timer.
        m_CurrentRequest    = HTTPRequestUtil.CreateStreamingDownloadHTTPRequest( m_ServerVideoPath + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam,
                                                                                    OnVideoRequestStreamingUpdate,
                                                                                    OnDowloadProgress);

        Debug.Log("Downloading video: " + m_ServerVideoPath);

        // Reset before sending so a result left from the previous video is not read.
        m_CurrentCachingResult  = EVideoCachingResult.PROCESSING;
        // The marker is written before the request starts so an interrupted download leaves it
        // behind.
        CreateTmpFile(aVideoPath);

        m_CurrentRequest.Send();
        // The timer starts at send time, so a server that never answers still hits the 20-second
        // limit.
        m_LastDownloadProgressTime = Time.realtimeSinceStartup;
        StartCoroutine(VideoDownloadTimeoutValidation());

        // An HTTPRequest can be yielded on in BestHTTP, so this waits until the request ends.
        yield return StartCoroutine(m_CurrentRequest);
    }

    private IEnumerator VideoDownloadTimeoutValidation()
    {
        float elapsedTime   = 0;
        // Skips one frame before the first state check.
        yield return null;

        // States before Finished are the in-flight ones; any end state, such as finished, error,
        // aborted or timed out, stops the watch.
        while (m_CurrentRequest.State < HTTPRequestStates.Finished)
        {
            elapsedTime   = Time.realtimeSinceStartup - m_LastDownloadProgressTime;
            
            // Only stalls count. Every callback pushes m_LastDownloadProgressTime forward, so a
            // slow but steady download is not aborted here.
            if (elapsedTime >= STREAMING_TIMEOUT)
            {
                m_CurrentRequest.Abort();
                // ValidateHTTPRequestStatus keeps any result other than PROCESSING, so this
                // becomes a download error and the loop retries.
                m_CurrentCachingResult  = EVideoCachingResult.DOWNLOAD_ERROR;
				Debug.LogError("Video download timeout!!! " + m_CurrentDownloadedVideoProgression);
                break;
            }

            yield return null;
        }
    }

    private void CreateTmpFile(string aVideoPath)
    {
        m_LocalVideoTmpFilePath = string.Format(VIDEO_PATH_FORMAT, m_LocalCachingPath, aVideoPath, m_TmpFileExtension);

        try
        {
            // Any old marker is replaced with an empty file. Failures are only logged, so the
            // download goes on without a marker.
            DeleteFile(m_LocalVideoTmpFilePath);
            File.WriteAllText(m_LocalVideoTmpFilePath, string.Empty);
        }
        catch(Exception exception)
        {
            Debug.LogError("Error creating tmp file for download progress: " + m_LocalVideoTmpFilePath + "\n" + exception.Message);
        }
    }

    private void OnVideoRequestStreamingUpdate(HTTPRequest aRequest, HTTPResponse aResponse)
    {
        // Any streamed data counts as activity for the watchdog.
        m_LastDownloadProgressTime = Time.realtimeSinceStartup;

        if(aResponse != null)
        {
            List<byte[]> videoResponseFragments = aResponse.GetStreamedFragments();

            if(videoResponseFragments != null)
            {
                // A failed write sets FILE_SAVE_ERROR and aborts the request, which leads the
                // download loop to the disk-space popup and quit.
                if(SaveVideoStreamedDataToFile(videoResponseFragments) == false)
                {
                    m_CurrentCachingResult  = EVideoCachingResult.FILE_SAVE_ERROR;
                    m_CurrentRequest.Abort();
                }
            }
        }
    }

    private void OnDowloadProgress(HTTPRequest aRequest, int aDownloadedSize, int aContentLength)
    {
        m_LastDownloadProgressTime              = Time.realtimeSinceStartup;
        // For example, 3 of 12 MB gives 0.25; with 2 of 4 videos done the display shows 0.5 + 0.25
        // × 0.25 = 0.5625.
        m_CurrentDownloadedVideoProgression     = (float)aDownloadedSize / (float)aContentLength;
        UpdateProgressionDisplay(m_VideoDownloadProgression + (m_PercentByVideo * m_CurrentDownloadedVideoProgression));
        Debug.Log("Current video download progression: " + m_CurrentDownloadedVideoProgression);
    }

    private bool SaveVideoStreamedDataToFile(List<byte[]> aVideoDataFragments)
    {
        bool saveSucceeded  = true;

        try
        {
            if(aVideoDataFragments != null)
            {
                // Append mode adds each batch of fragments after the previous ones, which is why
                // stale files are deleted before a download starts.
                using (FileStream fileStream = new FileStream(m_LocalVideoPath, System.IO.FileMode.Append))
                {
                    foreach (byte[] videoBuffer in aVideoDataFragments)
                    {
                        fileStream.Write(videoBuffer, 0, videoBuffer.Length);
                    }

                    fileStream.Close();
                    fileStream.Dispose();
                }
            }
        }
        catch(Exception exception)
        {
            Debug.LogError("VideoCachingManager: Unable to write streamed data for video " + m_LocalVideoPath + "\n" + exception.Message);
            saveSucceeded = false;
        }

        // Returns false whenever EnableMissingSpaceOnDiskErrorDebug is on, even after a good
        // write, which drives the disk-space error path.
        return saveSucceeded && ApplicationManager.Instance.EnableMissingSpaceOnDiskErrorDebug == false;
    }

    private void ValidateHTTPRequestStatus()
    {
        HTTPResponse httpResponse   = m_CurrentRequest.Response;

        // Only a result still at PROCESSING is decided here; save errors and watchdog errors set
        // earlier are kept.
        if(m_CurrentCachingResult == EVideoCachingResult.PROCESSING)
        {
            if(m_CurrentRequest.State == HTTPRequestStates.Finished)
            {
                // A Finished response that failed or did not finish streaming is a download
                // error.
                if (httpResponse.IsSuccess && httpResponse.IsStreamingFinished)
                {
                    m_CurrentCachingResult = EVideoCachingResult.COMPLETED;
                }
                else
                {
                    m_CurrentCachingResult = EVideoCachingResult.DOWNLOAD_ERROR;
                }
            }
            else if (m_CurrentCachingResult == EVideoCachingResult.PROCESSING)
            {
                m_CurrentCachingResult = EVideoCachingResult.DOWNLOAD_ERROR;
            }
        }

        // A TimedOut request overrides whatever was set above, including FILE_SAVE_ERROR, so that
        // video goes to the retry branch.
        if(m_CurrentRequest.State == HTTPRequestStates.TimedOut)
        {
            m_CurrentCachingResult = EVideoCachingResult.CONNECTION_TIMEOUT_ERROR;
            Debug.LogError("HTTP request timeout!!!");
        }
    }

    private void CleanupHTTPRequest()
    {
        m_CurrentRequest.OnProgress     = null;

        if(m_CurrentRequest.Response != null)
        {
            m_CurrentRequest.Response.Dispose();
        }

        m_CurrentRequest.Clear();
        m_CurrentRequest.Dispose();
    }

    private void UpdateProgressionDisplay(float aProgressionPercent)
    {
        // Null outside the preloader phase of ValidateVideoCache, so progress updates are dropped
        // then.
        if(m_PreloaderScreen != null)
        {
            m_PreloaderScreen.UpdateProgressionData(aProgressionPercent);
        }
    }

    private IEnumerator ShowVideoDowloadErrorMessage()
    {
        string popupTitle   = LocalizationManager.GetTermTranslation("Error/DownloadVideo/Title");
        string popupDesc    = string.Format(LocalizationManager.GetTermTranslation("Error/DownloadVideo/Desc"), 6);

        MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(popupTitle, popupDesc, OnErrorPopupClosed);
        m_IsErrorPopupClosed = false;
        
		Debug.LogError("Unable to download video: " + m_ServerVideoPath);

        // Polled each frame until OnErrorPopupClosed sets the flag; the download loop waits here
        // before retrying.
        while (m_IsErrorPopupClosed == false)
        {
            yield return null;
        }
    }

    private IEnumerator ShowDeviceSpaceMissingErrorMessage()
    {
        string popupTitle   = LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Title");
        string popupDesc    = string.Format(LocalizationManager.GetTermTranslation("Error/NotEnoughSpace/Desc"), 8);

        MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(popupTitle, popupDesc, OnErrorPopupClosed);
        m_IsErrorPopupClosed = false;

        // The app quits only after the player closes this popup.
        while (m_IsErrorPopupClosed == false)
        {
            yield return null;
        }
    }

    private void OnErrorPopupClosed()
    {
        m_IsErrorPopupClosed = true;
    }

    private bool DeleteFile(string aFilePath)
    {
        bool result = true;

        try
        {
            // A missing file only logs a warning and still returns true; false means the delete
            // threw.
            if(File.Exists(aFilePath))
            {
                File.Delete(aFilePath);
            }
            else
            {
                Debug.LogWarning("Trying to delete a file that doesn't exist: " + aFilePath);
            }
        }
        catch(Exception exception)
        {
            Debug.LogError("Error deleting file: " + aFilePath + "\n" + exception.Message);
            result = false;
        }

        return result;
    }
}
