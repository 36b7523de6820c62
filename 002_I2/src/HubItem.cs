using FrimaEngine;
using I2.Loc;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUB item
/// </summary>
public class HubItem : MonoBehaviour
{
    private const string VIDEO_ERROR_TITLE = "Error/VideoPlayBack/Title";
    private const string VIDEO_INTERNET_ERROR_TITLE = "Error/InternetConnection/Title";
    private const string VIDEO_ERROR_DESC = "Error/VideoPlayBack/Desc";
    private const string VIDEO_INTERNET_ERROR_DESC = "Error/InternetConnection/Desc";

    /// <summary>
    /// Text UI used to display title
    /// </summary>
    public Text m_TextTitle;

    /// <summary>
    /// Text UI used to display desctiption
    /// </summary>
    public Text m_TextDescription;

    /// <summary>
    /// Image UI used to display
    /// </summary>
    public RawImage m_Image;

    /// <summary>
    /// GameObject that can play video
    /// </summary>
    public GameObject m_VideoButton;

    /// <summary>
    /// Video URL
    /// </summary>
    private string m_VideoUrl;

    /// <summary>
    /// Video Fallback when playing from url didn't work
    /// </summary>
    private string m_VideoFallbackUrl;

    /// <summary>
    /// True if video fallback already started
    /// </summary>
    private bool m_VideoFallbackStarted;

    private void Awake()
    {
        if (m_Image != null)
        {
            // Each item gets its own RGB24 texture, sized like the one assigned in the editor, so
            // downloaded images never write into a shared asset. m_Image must have a texture at
            // Awake.
            m_Image.texture = new Texture2D(m_Image.texture.width, m_Image.texture.height, TextureFormat.RGB24, false);
        }
    }

    private void OnDestroy()
    {
        if(m_Image != null)
        {
            if (m_Image.texture != null)
            {
                // Destroys whatever texture is assigned at this point, including one passed in
                // through ImageTexture.
                m_Image.texture.Destroy();
                Resources.UnloadAsset(m_Image.texture);
            }
            m_Image.Destroy();
        }
    }

    /// <summary>
    /// Hub item data
    /// </summary>
    public HubItemData Data
    {
        set
        {
            Title = value.m_Title;
            Text = value.m_Text;
            // ImageUrl only starts a download. LoadImage reads m_Image.texture after the download
            // finishes, so it writes into whatever texture is assigned by then, including one set
            // by ImageTexture below.
            ImageUrl = value.m_ImageUrl;
            ImageTexture = value.m_ImageTexture;
            VideoUrl = value.m_VideoUrl;
            VideoFallbackUrl = value.m_VideoFallbackUrl;
        }
    }

    /// <summary>
    /// title
    /// </summary>
    public string Title
    {
        set
        {
            if (m_TextTitle != null)
                m_TextTitle.text = value;
        }
    }

    /// <summary>
    /// description
    /// </summary>
    public string Text
    { 
        set
        {
            if (m_TextDescription != null)
                m_TextDescription.text = value;
        }
    }

    /// <summary>
    /// Url of the image to use
    /// </summary>
    public string ImageUrl
    {
        set
        {
            if (m_Image != null && !string.IsNullOrEmpty(value))
                StartCoroutine(LoadImage(value));
        }
    }

    /// <summary>
    /// Texture to set directly without url.
    /// </summary>
    public Texture ImageTexture
    {
        set
        {
            if(m_Image != null && value != null)
                m_Image.texture = value;
        }
    }

    /// <summary>
    /// Url of the video to open when clicked
    /// </summary>
    public string VideoUrl
    {
        set
        {
            m_VideoUrl = value;
            // The video button is shown only when a URL is present. Null or empty hides it.
            if (m_VideoButton != null)
                m_VideoButton.gameObject.SetActive(!string.IsNullOrEmpty(value));
        }
    }

    /// <summary>
    /// Url of the video to open when clicked
    /// </summary>
    public string VideoFallbackUrl
    {
        set
        {
            m_VideoFallbackUrl = value;
        }
    }

    /// <summary>
    /// Callend when clicked on the video button
    /// </summary>
    public void OnClickVideo()
    {
        if(!string.IsNullOrEmpty(m_VideoUrl))
        {
            // Every click starts again from the main URL, so an earlier fallback attempt does not
            // carry over.
            m_VideoFallbackStarted = false;
            PlayVideo(m_VideoUrl);
        }
    }

    /// <summary>
    /// Load an image into the texture from web
    /// </summary>
    /// <param name="aImageUrl">URL of the image to load</param>
    /// <returns>Waiting for image loading before texture changing</returns>
    private IEnumerator LoadImage(string aImageUrl)
    {
        if (!string.IsNullOrEmpty(aImageUrl))
        {
            WWW request = new WWW(aImageUrl + MonoSingleton<WebRequestManager>.Instance.CacheInvalidationParam);
            yield return request;

            if (string.IsNullOrEmpty(request.error))
            {
                // The download is written into the texture already on m_Image rather than a new
                // one, so its cast to Texture2D must hold.
                request.LoadImageIntoTexture((Texture2D)m_Image.texture);
                RawImageResize resizeComponent = m_Image.transform.gameObject.GetComponent<RawImageResize>();

                if (resizeComponent != null)
                {
                    resizeComponent.ResizeFromImage();
                }
            }
            else
                Debug.LogWarning("Error loading HubItem image : " + aImageUrl);

            // The request is disposed on both success and error.
            request.Dispose();
        }
    }
    
    /// <summary>
    /// Start video playback of given URL
    /// </summary>
    /// <param name="aVideoUrl">video URL</param>
    private void PlayVideo(string aVideoUrl)
    {
        VideoPlaybackManager vManager = MonoSingleton<VideoPlaybackManager>.Instance;
        // Listeners are added on every play. Each callback removes them first, so a fallback
        // replay does not register them twice.
        vManager.OnVideoPlaybackCompleted += OnVideoPlaybackCompleted;
        vManager.OnVideoPlaybackStop += OnVideoPlaybackStop;
        vManager.OnVideoPlaybackError += OnVideoPlaybackError;

        vManager.PlayVideo(aVideoUrl, true);
    }

    /// <summary>
    /// callback when video playback is completed
    /// </summary>
    /// <param name="aVideoPath">video URL or path</param>
    private void OnVideoPlaybackCompleted(string aVideoPath)
    {
        UnregisterVideoPlaybackListeners();
    }

    /// <summary>
    /// callback when video playback is stopped
    /// </summary>
    private void OnVideoPlaybackStop()
    {
        UnregisterVideoPlaybackListeners();
    }

    /// <summary>
    /// callback when video playback has error
    /// </summary>
    /// <param name="aVideoPath">video URL or path</param>
    private void OnVideoPlaybackError(string aVideoPath)
    {
        string title = string.Empty;
        string message = string.Empty;
        // Listeners are removed before any replay, because PlayVideo adds them again.
        UnregisterVideoPlaybackListeners();

        // The first failure with a fallback set plays the fallback. A failure with no fallback, or
        // of the fallback itself, shows the error popup and resets the flag for the next click.
        if (string.IsNullOrEmpty(m_VideoFallbackUrl) || m_VideoFallbackStarted)//no fallback video or fallback video already failed
        {
            title = LocalizationManager.GetTermTranslation(VIDEO_ERROR_TITLE, false);
            message = string.Format(LocalizationManager.GetTermTranslation(VIDEO_ERROR_DESC, false), 4);
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, message + "\n" + aVideoPath);
            m_VideoFallbackStarted = false;
        }
        else if (!m_VideoFallbackStarted)
        {
            m_VideoFallbackStarted = true;
            PlayVideo(m_VideoFallbackUrl);
        }
        else
        {
            title = LocalizationManager.GetTermTranslation(VIDEO_INTERNET_ERROR_TITLE, false);
            message = string.Format(LocalizationManager.GetTermTranslation(VIDEO_INTERNET_ERROR_DESC, false), 4);
            MonoSingleton<PopupManagerGame>.Instance.ShowInfoPopup(title, message + "\n" + aVideoPath);
        }
    }

    private void UnregisterVideoPlaybackListeners()
    {
        VideoPlaybackManager vManager = MonoSingleton<VideoPlaybackManager>.Instance;
        vManager.OnVideoPlaybackCompleted -= OnVideoPlaybackCompleted;
        vManager.OnVideoPlaybackStop -= OnVideoPlaybackStop;
        vManager.OnVideoPlaybackError -= OnVideoPlaybackError;
    }
}
