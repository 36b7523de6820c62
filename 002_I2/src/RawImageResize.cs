using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Utility use to resize a RawImage with the size of the texture with its ratio. 
/// If the descriptor has the same ratio as the RawImage, it will not be resized
/// </summary>
public class RawImageResize : MonoBehaviour {

    RectTransform m_ParentRectTransform;
    RectTransform m_RectTransform;
    RawImage m_RawImage;

	/// <summary>
	/// Needs a parent RectTransform, its own RectTransform and a RawImage. A missing or empty
	/// texture leaves the size unchanged.
	/// </summary>
	public void ResizeFromImage() 
    {
        m_ParentRectTransform = gameObject.transform.parent.GetComponent<RectTransform>();
        m_RectTransform = gameObject.GetComponent<RectTransform>();
        m_RawImage = gameObject.GetComponent<RawImage>();

        if (m_ParentRectTransform == null || m_RectTransform == null || m_RawImage == null)
        {
            Debug.LogError("RawImageResize :: ResizeFromImage. Some components needed are null");
            return;
        }

        //Resize the Image from the parent panel
        if (m_RawImage.texture != null && m_RawImage.texture.height > 0 && m_RawImage.texture.width > 0)
        {
            // A 400x200 texture at height 100 gives width 200; at width 300 it gives height 150.
            float resultImageWidth = m_RawImage.texture.width * m_RectTransform.sizeDelta.y / m_RawImage.texture.height;
            float resultImageHeight = m_RawImage.texture.height * m_RectTransform.sizeDelta.x / m_RawImage.texture.width;

            //get the biggest size to stay in the panel
            if (resultImageWidth > m_ParentRectTransform.sizeDelta.x)
            {
                // If the width that fits the height is wider than the parent, the width is kept
                // and the height follows; otherwise the width grows.
                m_RectTransform.sizeDelta = new Vector2(m_RectTransform.sizeDelta.x, resultImageHeight);
            }
            else
            {
                m_RectTransform.sizeDelta = new Vector2(resultImageWidth, m_RectTransform.sizeDelta.y);
            }
        }
    }
}
