/*
 * Extends PowerInfoPanel with an icon and a preview picture for the shown power. SetPower swaps
 * the icon through SpriteResourcesManager references under Powers/Icons. It loads the preview in a
 * coroutine that first unloads the previously loaded one, and OnDestroy unloads whatever preview
 * and icon texture remain.
 */
using System.Collections;
using FrimaEngine;
using UnityEngine;
using UnityEngine.UI;

public class PowerCollectionInfoPanel : PowerInfoPanel
{
    public Image m_PowerIcon;
    public RawImage m_PowerPreview;

    private RData m_CurLoadedPreview;
    private EPower m_CurrentPower;

	void OnDestroy()
	{
		if ( m_CurLoadedPreview != null )
		{
            UnityEngine.Resources.UnloadAsset( m_CurLoadedPreview.target );
			m_CurLoadedPreview.Dispose();
			m_CurLoadedPreview = null;
		}

		if( m_PowerIcon != null &&  m_PowerIcon.sprite != null && m_PowerIcon.sprite.texture != null )
		{
			UnityEngine.Resources.UnloadAsset(m_PowerIcon.sprite.texture);			
		}		
	}

    public override void SetPower(EPower aPower, int aIndex = -1)
    {
        // The base panel is updated on every call, even when this panel already shows that power.
        base.SetPower(aPower, aIndex);

        if (m_CurrentPower == aPower)
        {
            return;
        }

        Sprite lOldSprite = m_PowerIcon.sprite;
        m_CurrentPower = aPower;

        PowerData lPowerData = PowerUtil.GetPowerData(aPower);

        // Cancels any preview still loading for the previous power.
        StopAllCoroutines();
        if (lPowerData != null)
        {
			// The new icon reference is taken before the old one is released below.
			m_PowerIcon.sprite = SpriteResourcesManager.InstanceOrCreate.AddTextureReference("Powers/Icons/" + PowerUtil.GetPowerData(aPower).PowerNameID);
            m_PowerPreview.gameObject.SetActive(false);
            if (!string.IsNullOrEmpty(lPowerData.PowerPreviewImageTexture.path))
            {
                // Started by name. The preview stays hidden until loading finishes, and powers
                // without a preview path keep it hidden.
                StartCoroutine("ShowPowerPreview", lPowerData.PowerPreviewImageTexture);
            }
        }
        else
        {
            m_PowerPreview.gameObject.SetActive(false);
        }

        if (lOldSprite != null)
        {
			// Releases the old icon by its texture name, which must match the name it was added
			// under in Powers/Icons.
			SpriteResourcesManager.InstanceOrCreate.DeleteReference("Powers/Icons/" + lOldSprite.texture.name);
        }
    }

    private IEnumerator ShowPowerPreview(RData aPreviewTexture)
    {
        // Unloads the previous preview before loading the next one.
        if (m_CurLoadedPreview != null)
        {
            UnityEngine.Resources.UnloadAsset( m_CurLoadedPreview.target );
            m_CurLoadedPreview.Dispose();
            m_CurLoadedPreview = null;
        }

        yield return aPreviewTexture.Load();

        m_CurLoadedPreview = aPreviewTexture;

        m_PowerPreview.texture = m_CurLoadedPreview.target as Texture2D;
        m_PowerPreview.gameObject.SetActive(true);
    }
}
