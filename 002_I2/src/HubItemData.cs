using UnityEngine;

/// <summary>
/// Data describing a HUB item
/// </summary>
[System.Serializable]
public class HubItemData
{
    /// <summary>
    /// Any field may be null. HubItem skips empty image and video URLs.
    /// </summary>
    public string m_Title;
    public string m_Text;
    public string m_ImageUrl;
    public Texture m_ImageTexture;
    public string m_VideoUrl;
    public string m_VideoFallbackUrl;
}
