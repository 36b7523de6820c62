/*
 * Minimap popup that places the player icon from m_Fortrex's relative position and closes on the
 * back button or a close click.
 */
using UnityEngine;
using UnityEngine.UI;
using FrimaEngine;

public class WorldMinimapPopup : UIScreen 
{	
	public ImageIgloo m_PlayerIcon;
	public ImageIgloo m_Map;

	private void Start()
	{
		Vector2 aPosRatio = WorldMapManager.Instance.Get2DRelativePosBetweenBoundaries(WorldMapManager.Instance.m_Fortrex.gameObject);
		SetPlayerIconPosInMap(m_PlayerIcon, aPosRatio);

		InputManager.Instance.OnBackButtonPressed += OnClickClose;
	}

	/// <summary>
	/// Unsubscribing here keeps the input manager from calling back into a destroyed popup.
	/// </summary>
	protected override void OnDestroy()
	{
		InputManager.Instance.OnBackButtonPressed -= OnClickClose;

		base.OnDestroy();
	}

	private void SetPlayerIconPosInMap(ImageIgloo aImage, Vector2 aPctPos)
	{
		// The ratio scales the map's size, e.g. (0.25, 0.5) on a 400 by 200 map gives an anchored
		// position of (100, 100).
		aImage.rectTransform.anchoredPosition = new Vector2(
			aPctPos.x * m_Map.rectTransform.rect.width,
			aPctPos.y * m_Map.rectTransform.rect.height);
	}

    public void OnClickClose()
    {
        if(OnClickCloseEvent != null)
        {
            OnClickCloseEvent(); 
        }
        UnityScreenManagerGame.Instance.HideWidgetScreen(this);
    }
	
    public event System.Action OnClickCloseEvent;
}
